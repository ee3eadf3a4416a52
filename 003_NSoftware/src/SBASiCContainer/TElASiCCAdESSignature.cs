/*
 * Models one CAdES signature in an ASiC container: it wraps a single signed CMS message and keeps
 * one entry object per signer, each tied to one signature slot inside that message. Adding an
 * entry creates the CMS slot first and then records its index and object on the entry, so entries
 * and CMS signatures are created and cleared together. Every add calls UpdateSignature, which
 * empties the computed contents and detaches the stored file entry, so a signature computed
 * earlier must be calculated again.
 */
using System;

using SBLists;
using SBUtils;
using SBX509;
using SBCMS;
using SBCustomCertStorage;

#pragma warning disable 1573
#pragma warning disable 1591

namespace SBASiCContainer
{

	public class TElASiCCAdESSignature : TElASiCSignature
	{
		/// <summary>
		/// Owned by this object: created in the constructor and freed in Destroy, which is why
		/// ClearSignatureEntries must run before it is released.
		/// </summary>
		protected internal TElSignedCMSMessage FCMSMessage;

		/// <summary>
		/// Holds TElASiCCAdESSignatureEntry objects that this class frees; positions here are the
		/// indexes returned by AddSignatureEntry.
		/// </summary>
		protected internal ArrayList FSignatureEntries;

		protected internal int GetSignatureEntryCount()
		{
			int Result;

			Result = FSignatureEntries.Count;
			return Result;
		}

		/// <summary>
		/// An out-of-range index, negative or at least Count, gives null rather than an exception.
		/// </summary>
		protected internal TElASiCCAdESSignatureEntry GetSignatureEntries(int Index)
		{
			TElASiCCAdESSignatureEntry Result;

			if ((Index >= 0) && (Index < FSignatureEntries.Count))
				Result = (TElASiCCAdESSignatureEntry)((TElASiCCAdESSignatureEntry)FSignatureEntries[Index]);
			else
				Result = null;
			return Result;
		}

		/// <summary>
		/// Frees every entry, then empties the CMS message's signatures too, so the Signature
		/// objects that entries pointed to are gone as well.
		/// </summary>
		protected internal void ClearSignatureEntries()
		{
			int i;
			int stop;

			stop = FSignatureEntries.Count - 1;
			for (i = 0; i <= stop; i++)
				((TElASiCCAdESSignatureEntry)((TElASiCCAdESSignatureEntry)FSignatureEntries[i])).Free();
			FSignatureEntries.Clear();
			FCMSMessage.ClearSignatures();
		}

		public TElASiCCAdESSignature() : base()
		{
			FCMSMessage = new TElSignedCMSMessage();
			FSignatureEntries = new ArrayList();
			FSignatureType = TSBASiCSignatureType.astCAdES;
		}

		public override void Destroy()
		{
			object o;
			// Runs before FCMSMessage is freed because ClearSignatureEntries calls ClearSignatures
			// on it.
			ClearSignatureEntries();
			o = FCMSMessage; SBUtils.__Global.FreeAndNil(ref o); FCMSMessage = (TElSignedCMSMessage)o;
			o = FSignatureEntries; SBUtils.__Global.FreeAndNil(ref o); FSignatureEntries = (ArrayList)o;
			base.Destroy();
		}

		/// <summary>
		/// Local-signing entry: the returned value is the entry's position in FSignatureEntries,
		/// while the CMS slot index is kept separately in FSignatureIdx.
		/// </summary>
		public int AddSignatureEntry(TElX509Certificate Certificate, TElCustomCertStorage Chain = null)
		{
			int Result;
			TElASiCCAdESSignatureEntry Entry;

			Entry = new TElASiCCAdESSignatureEntry();
			Entry.FSignatureIdx = FCMSMessage.AddSignature();
			Entry.Signature = FCMSMessage[Entry.FSignatureIdx];
			Entry.SigningCertificate = Certificate;
			Entry.SigningCertificateChain = Chain;
			Entry.RemoteSign = false;
			// Only this local overload turns on the commitment type indication with proof of
			// origin and proof of creation; the remote overload leaves it as the new signature has
			// it.
			Entry.Signature.CommitmentTypeIndication.Included = true;
			Entry.Signature.CommitmentTypeIndication.ProofOfOrigin = true;
			Entry.Signature.CommitmentTypeIndication.ProofOfCreation = true;
			Result = FSignatureEntries.Add(Entry);
			// Adding a signer invalidates any signature already computed, so Contents becomes
			// empty and IsCalculated becomes false.
			UpdateSignature();
			return Result;
		}

		/// <summary>
		/// Remote-signing entry: the callback and its parameter are stored on the entry for later
		/// use, and nothing is signed here.
		/// </summary>
		public int AddSignatureEntry(TElX509Certificate Certificate, TSBCMSRemoteSignCallback SignCallback, object Param, 
			TElCustomCertStorage Chain = null)
		{
			int Result;
			TElASiCCAdESSignatureEntry Entry;

			Entry = new TElASiCCAdESSignatureEntry();
			Entry.FSignatureIdx = FCMSMessage.AddSignature();
			Entry.Signature = FCMSMessage[Entry.FSignatureIdx];
			Entry.SigningCertificate = Certificate;
			Entry.SigningCertificateChain = Chain;
			Entry.RemoteSign = true;
			Entry.RemoteSignCallback = SignCallback;
			Entry.RemoteSignParam = Param;
			Result = FSignatureEntries.Add(Entry);
			UpdateSignature();
			return Result;
		}

		public TElSignedCMSMessage CMSMessage { get { return FCMSMessage;} }

		public int SignatureEntryCount { get { return this.GetSignatureEntryCount();} }

		[System.Runtime.CompilerServices.IndexerName("SignatureEntries")]
		public TElASiCCAdESSignatureEntry this[int Index] { get { return this.GetSignatureEntries(Index);} }
	}

}
