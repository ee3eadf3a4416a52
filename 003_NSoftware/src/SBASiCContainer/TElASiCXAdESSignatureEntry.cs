/*
 * Holds the settings and processing objects for one signer in an XAdES signature: the certificate
 * and chain, signature method and hash algorithm, the data object references it covers, and a
 * lazily created XAdES signer plus an optional verifier. Reading XAdESProcessor or setting
 * SigningCertificate creates the signer on first use. That signer takes its digest methods and
 * signing time from the entry's state at that moment, so calls made before that point shape it.
 * The entry owns and frees its references, verifier and processor.
 */
using System;

using SBLists;
using SBUtils;
using SBArcZip;
using SBX509;
using SBBaseClasses;
using SBXMLSec;
using SBXMLSig;
using SBXMLAdESIntf;
using SBCustomCertStorage;

#pragma warning disable 1573
#pragma warning disable 1591

namespace SBASiCContainer
{

	public class TElASiCXAdESSignatureEntry : TSBDisposableBase
	{
		protected internal ArrayList FReferences;

		protected internal TElX509Certificate FSigningCertificate;

		protected internal TElCustomCertStorage FSigningCertificateChain;

		protected internal short FSignatureMethod;

		protected internal int FHashAlgorithm;

		protected internal TSBASiCSignatureValidity FValidity;

		/// <summary>
		/// Starts null and has no setter here; it is freed in Destroy if set.
		/// </summary>
		protected internal TElXMLVerifier FVerifier;

		protected internal TElXAdESProcessor FXAdESProcessor;

		protected internal int GetReferenceCount()
		{
			int Result;

			Result = FReferences.Count;
			return Result;
		}

		protected internal TElASiCDataObjectReference GetReferences(int Index)
		{
			TElASiCDataObjectReference Result;

			if ((Index >= 0) && (Index < FReferences.Count))
				Result = (TElASiCDataObjectReference)((TElASiCDataObjectReference)FReferences[Index]);
			else
				Result = null;
			return Result;
		}

		/// <summary>
		/// Lazy creation: the first call builds a TElXAdESSigner, and later calls return the same
		/// object. Its three digest methods are all derived from FHashAlgorithm as it is at that
		/// moment, so a later HashAlgorithm change does not reach an existing signer.
		/// </summary>
		protected internal TElXAdESProcessor GetXAdESProcessor()
		{
			TElXAdESProcessor Result;

			if (FXAdESProcessor == null)
			{
				TElXAdESSigner Signer = new TElXAdESSigner((Component)null);
				FXAdESProcessor = Signer;
				Signer.XAdESVersion = 3;
				Signer.XAdESForm = 3;
				// The signing time is fixed when the signer is created, not when a signature is
				// produced.
				Signer.SigningTime = SBUtils.__Global.UTCNow();
				Signer.SigningCertificates = new TElMemoryCertStorage((Component)null);
				// The signer owns the memory storage it was given.
				Signer.OwnSigningCertificates = true;
				Signer.SigningCertificatesDigestMethod = SBXMLSec.__Global.HashAlgorithmToDigestMethod(FHashAlgorithm);
				Signer.SignedPropertiesReferenceDigestMethod = Signer.SigningCertificatesDigestMethod;
				Signer.ValidationDataRefsDigestMethod = Signer.SigningCertificatesDigestMethod;
			}

			Result = FXAdESProcessor;
			return Result;
		}

		/// <summary>
		/// Assigning the same certificate again does nothing. Otherwise, going through the
		/// XAdESProcessor property first creates the signer if needed, then replaces its signing
		/// certificates with just this one.
		/// </summary>
		protected internal void SetSigningCertificate(TElX509Certificate Value)
		{
			if (FSigningCertificate == Value)
				return;

			if (this.XAdESProcessor is TElXAdESSigner)
			{
				((TElXAdESSigner)((TElXAdESSigner)FXAdESProcessor)).SigningCertificates.Clear();
				((TElXAdESSigner)((TElXAdESSigner)FXAdESProcessor)).SigningCertificates.Add(Value, false);
			}

			FSigningCertificate = Value;
		}

		protected internal void ClearReferences()
		{
			int i;
			int stop;

			stop = FReferences.Count - 1;
			for (i = 0; i <= stop; i++)
				((TElASiCDataObjectReference)((TElASiCDataObjectReference)FReferences[i])).Free();
			FReferences.Clear();
		}

		public TElASiCXAdESSignatureEntry() : base()
		{
			FReferences = new ArrayList();
			FSigningCertificate = null;
			FSigningCertificateChain = null;
			// The hash algorithm and signature method defaults are used unless the caller
			// overrides them, including when XAdESProcessor is first read.
			FSignatureMethod = 2;
			FHashAlgorithm = 0x7101;
			FValidity = TSBASiCSignatureValidity.asvUnknown;
			FVerifier = null;
			FXAdESProcessor = null;
		}

		public override void Destroy()
		{
			object o;
			// References are owned here and freed. The certificate and chain are not freed.
			ClearReferences();
			o = FReferences; SBUtils.__Global.FreeAndNil(ref o); FReferences = (ArrayList)o;
			if (FVerifier != null)
			{
				o = FVerifier; SBUtils.__Global.FreeAndNil(ref o); FVerifier = (TElXMLVerifier)o;
			}

			if (FXAdESProcessor != null)
			{
				o = FXAdESProcessor; SBUtils.__Global.FreeAndNil(ref o); FXAdESProcessor = (TElXAdESProcessor)o;
			}

			base.Destroy();
		}

		/// <summary>
		/// The reference takes the entry's current HashAlgorithm. Unlike the manifest, no media
		/// type is set, so it stays empty.
		/// </summary>
		public int AddReference(TElZipArchiveDirectoryEntry Entry)
		{
			int Result;
			TElASiCDataObjectReference NewRef;

			NewRef = new TElASiCDataObjectReference();
			NewRef.Entry = Entry;
			NewRef.HashAlgorithm = this.HashAlgorithm;
			Result = FReferences.Add(NewRef);
			return Result;
		}

		public TElXMLVerifier Verifier { get { return FVerifier;} }

		public TElXAdESProcessor XAdESProcessor { get { return this.GetXAdESProcessor();} }

		public int ReferenceCount { get { return this.GetReferenceCount();} }

		[System.Runtime.CompilerServices.IndexerName("References")]
		public TElASiCDataObjectReference this[int Index] { get { return this.GetReferences(Index);} }

		public TElX509Certificate SigningCertificate
		{
			get { return FSigningCertificate;}
			set { this.SetSigningCertificate(value);}
		}

		public TElCustomCertStorage SigningCertificateChain
		{
			get { return FSigningCertificateChain;}
			set { FSigningCertificateChain = value;}
		}

		/// <summary>
		/// Not read by anything here; changing it does not update an existing signer.
		/// </summary>
		public short SignatureMethod
		{
			get { return FSignatureMethod;}
			set { FSignatureMethod = value;}
		}

		public int HashAlgorithm
		{
			get { return FHashAlgorithm;}
			set { FHashAlgorithm = value;}
		}

		public TSBASiCSignatureValidity Validity
		{
			get { return FValidity;}
			set { FValidity = value;}
		}
	}

}
