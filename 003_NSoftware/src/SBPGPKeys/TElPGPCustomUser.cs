/*
 * Holds the signatures and trust data attached to a PGP user entry, and owns every signature
 * object it stores. New signatures go through AddSignature, which either merges into a stored
 * signature that compares equal or keeps a private copy. Assign and Update both feed the list this
 * way. Revocation status is worked out on demand by scanning the signatures.
 */
using System;

using SBLists;
using SBPGPExceptions;
using SBUtils;
using SBBaseClasses;

namespace SBPGPKeys
{
	public partial class TElPGPCustomUser : TSBDisposableBase
	{
		/// <summary>
		/// Owned list of TElPGPSignature objects; ClearSignatures and RemoveSignature free the
		/// entries before removing them.
		/// </summary>
		protected internal SBLists.TSBDisposableObjectList FSignatures;
		protected internal TElPGPTrust FTrust;
		protected internal bool FReadOnly;

		/// <summary>
		/// Acceptance hook checked by AddSignature; the base accepts every signature.
		/// </summary>
		protected internal virtual bool IsValidSignature(TElPGPSignature Signature)
		{
			bool Result = true;
			return Result;
		}

		protected internal void ClearLists()
		{
			TElPGPCustomUser _this = this;
			_this.ClearSignatures();
		}

		protected internal virtual bool Compare(TElPGPCustomUser Source)
		{
			bool Result = false;
			return Result;
		}

		/// <summary>
		/// Merges the source signatures through AddSignature, so matching ones update existing
		/// entries instead of duplicating them. Trust is copied only when the source trust flags
		/// are nonzero.
		/// </summary>
		protected internal virtual void Update(TElPGPCustomUser Source)
		{
			TElPGPCustomUser _this = this;
			int i = 0;
			{
				int stop = Source.FSignatures.Count - 1;
				if (i <= stop)
					do
					{
						_this.AddSignature(Source[i]);
						i++;
					}
					while (i != stop + 1);
			}
			if (Source.FTrust.FTrust.Flags != 0)
				FTrust.Assign(Source.FTrust);
		}

		/// <summary>
		/// Stops at the first signature that is a user revocation; an empty list yields false.
		/// </summary>
		protected internal bool GetRevoked()
		{
			TElPGPCustomUser _this = this;
			int i = 0;
			bool Result = false;
			{
				int stop = _this.SignatureCount - 1;
				if (i <= stop)
					do
					{
						if (_this[i].IsUserRevocation())
						{
							Result = true;
							break;
						}
						i++;
					}
					while (i != stop + 1);
			}
			return Result;
		}

		protected internal int GetSignatureCount()
		{
			int Result = FSignatures.Count;
			return Result;
		}

		/// <summary>
		/// Out-of-range indexes, including negative ones, return null instead of throwing.
		/// </summary>
		public TElPGPSignature GetSignatures(int Index)
		{
			TElPGPSignature Result;
			if ((Index >= 0) && (Index < FSignatures.Count))
				Result = FSignatures[Index] as TElPGPSignature;
			else
				Result = null;
			return Result;
		}

		public TElPGPCustomUser() : base()
		{
			FSignatures = new TSBDisposableObjectList();
			FTrust = new TElPGPTrust();
			FReadOnly = false;
		}
		/// <summary>
		/// ClearLists frees each signature before the list itself is freed. FreeAndNil works
		/// through an object local, and the cast back leaves both fields null.
		/// </summary>
		public override void Destroy()
		{
			TElPGPCustomUser _this = this;
			_this.ClearLists();
			object o = FSignatures;
			SBUtils.__Global.FreeAndNil(ref o);
			FSignatures = (TSBDisposableObjectList)(o);
			o = FTrust;
			SBUtils.__Global.FreeAndNil(ref o);
			FTrust = (TElPGPTrust)(o);
			base.Destroy();
		}

		/// <summary>
		/// Appends a fresh copy of every source signature to the current list, then copies trust
		/// and the read-only flag.
		/// </summary>
		public virtual void Assign(TElPGPCustomUser Source)
		{
			if (!(Source is TElPGPCustomUser))
				throw new EElPGPInvalidTypeCastException("Invalid type cast");
			int i = 0;
			TElPGPSignature sig;
			{
				int stop = Source.FSignatures.Count - 1;
				if (i <= stop)
					do
					{
						sig = new TElPGPSignature();
						sig.Assign(Source.FSignatures[i] as TElPGPSignature);
						FSignatures.Add(sig);
						i++;
					}
					while (i != stop + 1);
			}
			sig = null;
			FTrust.Assign(Source.FTrust);
			FReadOnly = Source.FReadOnly;
		}

		public virtual void AssignTo(TElPGPCustomUser Dest)
		{
			if (!(Dest is TElPGPCustomUser))
				throw new EElPGPInvalidTypeCastException("Invalid type cast");
			Dest.Assign(this);
		}

		/// <summary>
		/// Returns -1 when IsValidSignature rejects the input. Otherwise the first stored signature
		/// that Compare matches is updated in place and its index returned. With no match a copy is
		/// appended, so with three stored signatures the result is 3. The caller keeps the object
		/// it passed in.
		/// </summary>
		public int AddSignature(TElPGPSignature Signature)
		{
			TElPGPCustomUser _this = this;
			int Result = -1;
			if (IsValidSignature(Signature))
			{
				TElPGPSignature tempsig;
				int i = 0;
				{
					int stop = FSignatures.Count - 1;
					if (i <= stop)
						do
						{
							if (Signature.Compare(_this[i]))
							{
								_this[i].Update(Signature);
								Result = i;
								return Result;
							}
							i++;
						}
						while (i != stop + 1);
				}
				tempsig = new TElPGPSignature();
				tempsig.Assign(Signature);
				Result = FSignatures.Add(tempsig);
				tempsig = null;
			}
			return Result;
		}

		public void ClearSignatures()
		{
			int i = 0;
			{
				int stop = FSignatures.Count - 1;
				if (i <= stop)
					do
					{
						(FSignatures[i] as TElPGPSignature).Free();
						i++;
					}
					while (i != stop + 1);
			}
			FSignatures.Clear();
		}

		/// <summary>
		/// Returns false for out-of-range indexes, such as the -1 that IndexOf gives for an absent
		/// signature.
		/// </summary>
		public bool RemoveSignature(int Index)
		{
			bool Result = (Index >= 0) && (Index < FSignatures.Count);
			if (Result)
			{
				if (FSignatures[Index] != null)
					(FSignatures[Index] as TElPGPSignature).Free();
				FSignatures.RemoveAt(Index);
			}
			return Result;
		}

		public bool RemoveSignature(TElPGPSignature Signature)
		{
			TElPGPCustomUser _this = this;
			int Index = FSignatures.IndexOf(Signature);
			bool Result = _this.RemoveSignature(Index);
			return Result;
		}

		[System.Runtime.CompilerServices.IndexerName("Signatures")]
		public TElPGPSignature this[int Index]
		{
			get
			{
				TElPGPCustomUser _this = this;
				return _this.GetSignatures(Index);
			}
		}

		public int SignatureCount
		{
			get
			{
				TElPGPCustomUser _this = this;
				return _this.GetSignatureCount();
			}
		}

		public bool Revoked
		{
			get
			{
				TElPGPCustomUser _this = this;
				return _this.GetRevoked();
			}
		}
	}
}
