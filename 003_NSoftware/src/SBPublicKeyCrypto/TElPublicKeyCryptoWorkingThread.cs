/*
 * Runs one public key operation of a TElPublicKeyCrypto owner on a worker thread. Before the run,
 * the caller fills Operation and StreamInput, plus InStream, OutStream or SigStream with Count and
 * SigCount for stream work. Execute calls the owner's matching Internal method and keeps the
 * verification result for verify operations. It then sets Success or ErrorMessage and hands itself
 * back through the owner's OnThreadTerminate. ProgressHandler copies Terminated into Cancel, so a
 * termination request shows up as cancellation.
 */
using SBThreading;
using System;
using SBUtils;
using System.IO;

namespace SBPublicKeyCrypto
{
	internal class TElPublicKeyCryptoWorkingThread : TElThread
	{
		internal bool FSuccess { get; set; }

		internal TElPublicKeyCrypto FOwner { get; set; }

		internal TSBPublicKeyOperation FOperation { get; set; }

		internal Stream FInStream { get; set; }

		internal Stream FOutStream { get; set; }

		internal Stream FSigStream { get; set; }

		internal int FCount { get; set; }

		internal int FSigCount { get; set; }

		internal TSBPublicKeyVerificationResult FVerificationResult { get; set; }

		internal bool FStreamInput { get; set; }

		internal string FErrorMessage { get; set; }

		internal void ProgressHandler(long Total, long Current, object Data, ref bool Cancel)
		{
			Cancel = Terminated;
		}

		protected override void Execute()
		{
			// Both outcome fields are cleared first, so a run that throws leaves Success false and
			// carries only this run's message.
			FSuccess = false;
			FErrorMessage = "";
			try
			{
				// Without stream input, the owner's parameterless Internal methods are used,
				// working on state held by the owner.
				if (!FStreamInput)
				{
					if (FOperation == TSBPublicKeyOperation.kpoEncrypt)
					{
						FOwner.InternalEncrypt();
					}
					else
					{
						if (FOperation == TSBPublicKeyOperation.kpoDecrypt)
						{
							FOwner.InternalDecrypt();
						}
						else
						{
							if (FOperation == TSBPublicKeyOperation.kpoSign)
							{
								FOwner.InternalSign();
							}
							else
							{
								if (FOperation == TSBPublicKeyOperation.kpoSignDetached)
								{
									FOwner.InternalSignDetached();
								}
								else
								{
									// Only the two verify operations write FVerificationResult;
									// other operations leave it at its previous value.
									if (FOperation == TSBPublicKeyOperation.kpoVerify)
									{
										FVerificationResult = FOwner.InternalVerify();
									}
									else
									{
										if (FOperation == TSBPublicKeyOperation.kpoVerifyDetached)
										{
											FVerificationResult = FOwner.InternalVerifyDetached();
										}
									}
								}
							}
						}
					}
				}
				else
				{
					// Stream mode passes FInStream with FCount; detached verify instead pairs the
					// data stream with FSigStream and FSigCount and does not use FOutStream.
					if (FOperation == TSBPublicKeyOperation.kpoEncrypt)
					{
						FOwner.InternalEncrypt(FInStream, FOutStream, FCount);
					}
					else
					{
						if (FOperation == TSBPublicKeyOperation.kpoDecrypt)
						{
							FOwner.InternalDecrypt(FInStream, FOutStream, FCount);
						}
						else
						{
							if (FOperation == TSBPublicKeyOperation.kpoSign)
							{
								FOwner.InternalSign(FInStream, FOutStream, FCount);
							}
							else
							{
								if (FOperation == TSBPublicKeyOperation.kpoSignDetached)
								{
									FOwner.InternalSignDetached(FInStream, FOutStream, FCount);
								}
								else
								{
									if (FOperation == TSBPublicKeyOperation.kpoVerify)
									{
										FVerificationResult = FOwner.InternalVerify(FInStream, FOutStream, FCount);
									}
									else
									{
										if (FOperation == TSBPublicKeyOperation.kpoVerifyDetached)
										{
											FVerificationResult = FOwner.InternalVerifyDetached(FInStream, FSigStream, FCount, FSigCount);
										}
									}
								}
							}
						}
					}
				}
				FSuccess = true;
			}
			catch (Exception E)
			{
				// When the handler asks for a rethrow, the exception leaves Execute here and
				// OnThreadTerminate below is not called for this run.
				if (SBBaseClasses.__Global.DefaultExceptionHandler(E, ""))
				{
					throw;
				}
				FErrorMessage = E.Message;
			}
			// Reached after success and after a handled failure alike, so the owner can read
			// Success, ErrorMessage and VerificationResult from this object.
			FOwner.OnThreadTerminate(this);
		}

		/// <summary>
		/// Count, SigCount and Operation are not set here and start at their type defaults, zero
		/// and the enum's zero value.
		/// </summary>
		public TElPublicKeyCryptoWorkingThread(bool CreateSuspended) : base(CreateSuspended)
		{
			FOwner = null;
			FInStream = null;
			FOutStream = null;
			FSigStream = null;
			FStreamInput = false;
			FSuccess = false;
			FErrorMessage = "";
		}

		/// <summary>
		/// Chains with CreateSuspended set to true, so the properties below can be filled before
		/// the thread starts.
		/// </summary>
		public TElPublicKeyCryptoWorkingThread(TElPublicKeyCrypto Owner) : this(true)
		{
			FOwner = Owner;
		}

		public Stream InStream
		{
			get { return FInStream; }
			set { FInStream = value; }
		}

		public Stream OutStream
		{
			get { return FOutStream; }
			set { FOutStream = value; }
		}

		public Stream SigStream
		{
			get { return FSigStream; }
			set { FSigStream = value; }
		}

		public int Count
		{
			get { return FCount; }
			set { FCount = value; }
		}

		public int SigCount
		{
			get { return FSigCount; }
			set { FSigCount = value; }
		}

		public TSBPublicKeyOperation Operation
		{
			get { return FOperation; }
			set { FOperation = value; }
		}

		public TSBPublicKeyVerificationResult VerificationResult
		{
			get { return FVerificationResult; }
		}

		public bool StreamInput
		{
			get { return FStreamInput; }
			set { FStreamInput = value; }
		}

		public string ErrorMessage
		{
			get { return FErrorMessage; }
		}

		public bool Success
		{
			get { return FSuccess; }
		}

		public override SBThreading.TElThread.MetaClass GetMetaClass()
		{
			return TElPublicKeyCryptoWorkingThread.MetaClass.Instance;
		}

		public new class MetaClass : TElThread.MetaClass
		{
			public static readonly TElPublicKeyCryptoWorkingThread.MetaClass Instance;

			static MetaClass()
			{
				Instance = new TElPublicKeyCryptoWorkingThread.MetaClass();
			}

			protected MetaClass() : base()
			{}

			public override System.Type ActualType()
			{
				return typeof(TElPublicKeyCryptoWorkingThread);
			}

			public override object @new(bool CreateSuspended)
			{
				return new TElPublicKeyCryptoWorkingThread(CreateSuspended);
			}

			public object @new(TElPublicKeyCrypto Owner)
			{
				return new TElPublicKeyCryptoWorkingThread(Owner);
			}
		}
	}
}
