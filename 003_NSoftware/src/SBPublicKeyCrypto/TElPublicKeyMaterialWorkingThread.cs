/*
 * Generates key material for a TElPublicKeyMaterial owner on a worker thread. Execute calls the
 * owner's InternalGenerate with Bits and sets Success if it returns, or stores the message on a
 * handled error. It then calls the owner's OnThreadTerminate with itself.
 */
using SBThreading;
using System;
using SBUtils;

namespace SBPublicKeyCrypto
{
	internal class TElPublicKeyMaterialWorkingThread : TElThread
	{
		internal bool FSuccess { get; set; }

		internal int FBits { get; set; }

		internal int FQBits { get; set; }

		internal TElPublicKeyMaterial FOwner { get; set; }

		internal string FErrorMessage { get; set; }

		internal void ProgressHandler(long Total, long Current, object Data, ref bool Cancel)
		{
			Cancel = Terminated;
		}

		protected override void Execute()
		{
			FSuccess = false;
			try
			{
				// A DSA owner with QBits set takes the two-size path, so Bits 2048 and QBits 256
				// call InternalGenerate(2048, 256). QBits 0, or any other key type, calls
				// InternalGenerate(Bits) and ignores QBits.
				if ((FOwner is TElDSAKeyMaterial) && (FQBits != 0))
				{
					((TElDSAKeyMaterial)FOwner).InternalGenerate(FBits, FQBits);
				}
				else
				{
					FOwner.InternalGenerate(FBits);
				}
				FSuccess = true;
			}
			catch (Exception E)
			{
				// A rethrow here skips OnThreadTerminate, so the owner is not notified of this
				// run.
				if (SBBaseClasses.__Global.DefaultExceptionHandler(E, ""))
				{
					throw;
				}
				FErrorMessage = E.Message;
			}
			FOwner.OnThreadTerminate(this);
		}

		public TElPublicKeyMaterialWorkingThread(bool CreateSuspended) : base(CreateSuspended)
		{
			FSuccess = false;
			FBits = 0;
			FQBits = 0;
			FErrorMessage = "";
			FOwner = null;
		}

		/// <summary>
		/// Chains with CreateSuspended true, letting Bits and QBits be set before the thread
		/// starts.
		/// </summary>
		public TElPublicKeyMaterialWorkingThread(TElPublicKeyMaterial Owner) : this(true)
		{
			FOwner = Owner;
		}

		public bool Success
		{
			get { return FSuccess; }
		}

		public int Bits
		{
			get { return FBits; }
			set { FBits = value; }
		}

		public int QBits
		{
			get { return FQBits; }
			set { FQBits = value; }
		}

		public string ErrorMessage
		{
			get { return FErrorMessage; }
		}

		public override SBThreading.TElThread.MetaClass GetMetaClass()
		{
			return TElPublicKeyMaterialWorkingThread.MetaClass.Instance;
		}

		public new class MetaClass : TElThread.MetaClass
		{
			public static readonly TElPublicKeyMaterialWorkingThread.MetaClass Instance;

			static MetaClass()
			{
				Instance = new TElPublicKeyMaterialWorkingThread.MetaClass();
			}

			protected MetaClass() : base()
			{}

			public override System.Type ActualType()
			{
				return typeof(TElPublicKeyMaterialWorkingThread);
			}

			public override object @new(bool CreateSuspended)
			{
				return new TElPublicKeyMaterialWorkingThread(CreateSuspended);
			}

			public object @new(TElPublicKeyMaterial Owner)
			{
				return new TElPublicKeyMaterialWorkingThread(Owner);
			}
		}
	}
}
