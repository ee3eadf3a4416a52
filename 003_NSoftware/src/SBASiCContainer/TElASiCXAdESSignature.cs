/*
 * Models one XAdES signature in an ASiC container: a list of per-signer entries plus an optional
 * XML document. Adding an entry either takes an explicit signature method and hash algorithm or
 * derives both from the certificate. Each add invalidates any signature already computed through
 * UpdateSignature.
 */
using System;

using SBLists;
using SBUtils;
using SBX509;
using SBXMLCore;
using SBXMLSec;
using SBCustomCertStorage;

#pragma warning disable 1573
#pragma warning disable 1591

namespace SBASiCContainer
{

	public class TElASiCXAdESSignature : TElASiCSignature
	{
		protected internal ArrayList FSignatureEntries;

		/// <summary>
		/// Starts null with no setter here; it is freed in Destroy only when set.
		/// </summary>
		protected internal TElXMLDOMDocument FXMLDocument;

		/// <summary>
		/// Out-of-range indexes give null.
		/// </summary>
		protected internal TElASiCXAdESSignatureEntry GetSignatureEntries(int Index)
		{
			TElASiCXAdESSignatureEntry Result;

			if ((Index >= 0) && (Index < FSignatureEntries.Count))
				Result = (TElASiCXAdESSignatureEntry)((TElASiCXAdESSignatureEntry)FSignatureEntries[Index]);
			else
				Result = null;
			return Result;
		}

		protected internal int GetSignatureEntryCount()
		{
			int Result;

			Result = FSignatureEntries.Count;
			return Result;
		}

		protected internal void ClearSignatureEntries()
		{
			int i;
			int stop;

			stop = FSignatureEntries.Count - 1;
			for (i = 0; i <= stop; i++)
				((TElASiCXAdESSignatureEntry)((TElASiCXAdESSignatureEntry)FSignatureEntries[i])).Free();
			FSignatureEntries.Clear();
		}

		public TElASiCXAdESSignature() : base()
		{
			FSignatureType = TSBASiCSignatureType.astXAdES;
			FSignatureEntries = new ArrayList();
			FXMLDocument = null;
		}

		public override void Destroy()
		{
			object o;
			ClearSignatureEntries();
			o = FSignatureEntries; SBUtils.__Global.FreeAndNil(ref o); FSignatureEntries = (ArrayList)o;
			if (FXMLDocument != null)
			{
				o = FXMLDocument; SBUtils.__Global.FreeAndNil(ref o); FXMLDocument = (TElXMLDOMDocument)o;
			}

			base.Destroy();
		}

		/// <summary>
		/// Picks a signature method for the certificate, then takes the digest method that this
		/// signature method implies and turns it into a hash algorithm, so the method and hash
		/// always stay consistent.
		/// </summary>
		public int AddSignatureEntry(TElX509Certificate Certificate, TElCustomCertStorage Chain = null)
		{
			int Result;
			short SignatureMethod;

			SignatureMethod = SBASiCContainer.__Global.ChooseSignatureMethod(Certificate, 0x7101);
			Result = AddSignatureEntry(Certificate, Chain, SignatureMethod, 
				SBXMLSec.__Global.DigestMethodToHashAlgorithm(SBXMLSec.__Global.GetDigestMethodFromSignatureMethod(SignatureMethod)));
			return Result;
		}

		/// <summary>
		/// Entries begin with no references; callers add them on the returned entry through
		/// AddReference.
		/// </summary>
		public int AddSignatureEntry(TElX509Certificate Certificate, TElCustomCertStorage Chain, short SignatureMethod, 
			int HashAlgorithm)
		{
			int Result;
			TElASiCXAdESSignatureEntry Entry;

			Entry = new TElASiCXAdESSignatureEntry();
			Entry.SigningCertificate = Certificate;
			Entry.SigningCertificateChain = Chain;
			Entry.SignatureMethod = SignatureMethod;
			Entry.HashAlgorithm = HashAlgorithm;
			Result = FSignatureEntries.Add(Entry);
			// Clears any computed contents and removes the old signature file from the archive.
			UpdateSignature();
			return Result;
		}

		public int SignatureEntryCount { get { return this.GetSignatureEntryCount();} }

		[System.Runtime.CompilerServices.IndexerName("SignatureEntries")]
		public TElASiCXAdESSignatureEntry this[int Index] { get { return this.GetSignatureEntries(Index);} }

		public TElXMLDOMDocument XMLDocument { get { return FXMLDocument;} }
	}

}
