using System;
using SBOffice;
using SBOfficeBinaryCore;
using SBOfficeCommon;
using SBCompoundFile;
using SBX509;
using SBCustomCertStorage;
using SBPublicKeyCrypto;
using SBCryptoProv;

namespace SBOfficeSecurity
{
	/// <summary>
	/// CryptoAPI signatures of binary Office documents: one CertificateInfo of the "_signatures" stream
	/// (the document reads and writes the stream). The signed hash covers the document's streams and
	/// storages in directory order, recursively, without the excluded entries (the signature stream,
	/// DRM content, data spaces; the Workbook stream without its WriteAccess payload), followed by the
	/// two time fields as the CertificateInfo stores them (ExpireTime, then SignTime, each a FILETIME
	/// with its halves swapped). The value is an RSA PKCS#1 v1.5 signature; the CertificateInfo keeps
	/// it in CryptoAPI (little-endian) order.
	/// </summary>
	public class TElOfficeBinaryCryptoAPISignatureHandler : TElOfficeBinaryCustomSignatureHandler
	{
		private const int CALG_MD5 = 0x8003;
		private const int CALG_SHA1 = 0x8004;
		private const int CALG_SHA_256 = 0x800C;
		private const int CALG_SHA_384 = 0x800D;
		private const int CALG_SHA_512 = 0x800E;

		private TElX509Certificate FCertificate;
		private bool FOwnCertificate;
		private TElCustomCertStorage FCertStorage;
		private TElX509Certificate FSignerCertificate;
		private DateTime FSignTime;
		private DateTime FExpireTime;
		private int FHashAlgorithm;
		private byte[] FSignature;
		private byte[] FHash;

		public TElOfficeBinaryCryptoAPISignatureHandler(SBBaseClasses.TSBComponentBase Owner) : base(Owner)
		{
			FHashAlgorithm = SBConstants.__Global.SB_ALGORITHM_DGST_SHA1;
		}

		public TElOfficeBinaryCryptoAPISignatureHandler() : this(null)
		{
		}

		public override void Destroy()
		{
			ReleaseCertificate();
			base.Destroy();
		}

		private void ReleaseCertificate()
		{
			if (FOwnCertificate && FCertificate != null)
			{
				object o = FCertificate;
				SBUtils.__Global.FreeAndNil(ref o);
			}
			FCertificate = null;
			FOwnCertificate = false;
		}

		protected internal override TElOfficeCustomSecurityHandler NewInstance()
		{
			return new TElOfficeBinaryCryptoAPISignatureHandler();
		}

		public override string GetName()
		{
			return "CryptoAPI Binary Signature Handler";
		}

		protected internal override bool IsSignatureTypeSupported(string SigType, TSBOfficeDocumentFormat DocumentFormat)
		{
			return DocumentFormat == TSBOfficeDocumentFormat.Binary && SigType == SBOfficeConstants.__Global.SB_OFFICE_BINARY_SIGNATURE_HANDLER_TYPE_CRYPTOAPI;
		}

		// Drops the signature state (and a certificate loaded from a document); a certificate, times
		// and hash algorithm the caller set stay.
		public override void Reset()
		{
			base.Reset();
			if (FOwnCertificate)
				ReleaseCertificate();
			FSignerCertificate = null;
			FSignature = null;
			FHash = null;
		}

		private static int HashAlgorithmToAlgID(int Alg)
		{
			if (Alg == SBConstants.__Global.SB_ALGORITHM_DGST_MD5) return CALG_MD5;
			if (Alg == SBConstants.__Global.SB_ALGORITHM_DGST_SHA1) return CALG_SHA1;
			if (Alg == SBConstants.__Global.SB_ALGORITHM_DGST_SHA256) return CALG_SHA_256;
			if (Alg == SBConstants.__Global.SB_ALGORITHM_DGST_SHA384) return CALG_SHA_384;
			if (Alg == SBConstants.__Global.SB_ALGORITHM_DGST_SHA512) return CALG_SHA_512;
			throw new EElOfficeSecurityError(733474, "Unsupported hash algorithm");
		}

		private static int AlgIDToHashAlgorithm(int AlgID)
		{
			switch (AlgID)
			{
				case CALG_MD5: return SBConstants.__Global.SB_ALGORITHM_DGST_MD5;
				case 0:
				case CALG_SHA1: return SBConstants.__Global.SB_ALGORITHM_DGST_SHA1;
				case CALG_SHA_256: return SBConstants.__Global.SB_ALGORITHM_DGST_SHA256;
				case CALG_SHA_384: return SBConstants.__Global.SB_ALGORITHM_DGST_SHA384;
				case CALG_SHA_512: return SBConstants.__Global.SB_ALGORITHM_DGST_SHA512;
				default: throw new EElOfficeSecurityError(733474, "Unsupported hash algorithm");
			}
		}

		private static long ToFileTime(DateTime Value)
		{
			return Value <= DateTime.FromFileTimeUtc(0) ? 0 : Value.ToFileTimeUtc();
		}

		private static DateTime FromFileTime(long Value)
		{
			return Value <= 0 ? DateTime.MinValue : DateTime.FromFileTimeUtc(Value);
		}

		private static bool IsExcluded(TElCompoundFileCustomEntry Entry)
		{
			string[] names = Entry is TElCompoundFileStorageEntry ? __Global.EXCLUDE_CRYPTOAPI_SIG_STORAGE_ENTRIES : __Global.EXCLUDE_CRYPTOAPI_SIG_STREAM_ENTRIES;
			for (int i = 0; i < names.Length; i++)
				if (SBCompoundFile.__Global.CompareDirectoryEntryNames(names[i], Entry.Name) == 0)
					return true;
			return false;
		}

		private void HashStorage(TElCompoundFileStorageEntry Storage, bool IsRoot, SBHashFunction.TElHashFunction H)
		{
			TElCompoundFileCustomEntry entry = Storage.GetFirstChild();
			while (entry != null)
			{
				if (!IsExcluded(entry))
				{
					if (entry is TElCompoundFileStorageEntry)
						HashStorage((TElCompoundFileStorageEntry)entry, false, H);
					else if (entry is TElCompoundFileStreamEntry)
					{
						TElCompoundFileVirtualStream stream = ((TElCompoundFileStreamEntry)entry).Stream;
						try
						{
							stream.Position = 0;
							if (IsRoot && SBCompoundFile.__Global.CompareDirectoryEntryNames("Workbook", entry.Name) == 0)
								__Global.UpdateDigestForWorkbookStream(stream, H);
							else
								H.UpdateStream(stream, 0L);
						}
						finally
						{
							stream.Close();
						}
					}
				}
				entry = Storage.GetNextEntry(entry);
			}
		}

		/// <summary>The hash the signature value is made over (see the class summary).</summary>
		protected internal byte[] CalculateHash(int HashAlgorithm, long ExpireTime, long SignTime)
		{
			if (FStorage == null)
				throw new EElOfficeSecurityError(733205, "The signature handler is not attached to a document");
			SBHashFunction.TElHashFunction H = new SBHashFunction.TElHashFunction(HashAlgorithm, (TElCPParameters)null, FCryptoProviderManager, null);
			try
			{
				HashStorage(FStorage.RootEntry, true, H);
				byte[] times = new byte[16];
				BitConverter.GetBytes(SBOfficeBinaryCore.__Global.SwapTimeEncoding(ExpireTime)).CopyTo(times, 0);
				BitConverter.GetBytes(SBOfficeBinaryCore.__Global.SwapTimeEncoding(SignTime)).CopyTo(times, 8);
				if (!BitConverter.IsLittleEndian)
				{
					Array.Reverse(times, 0, 8);
					Array.Reverse(times, 8, 8);
				}
				H.Update(times, 0, 16);
				return H.Finish();
			}
			finally
			{
				object o = H;
				SBUtils.__Global.FreeAndNil(ref o);
			}
		}

		private void PrepareSigning()
		{
			if (IsCalculated)
				throw new EElOfficeSecurityError(733473, "Cannot sign (signature already calculated)");
			if (FStorage == null)
				throw new EElOfficeSecurityError(733205, "The signature handler is not attached to a document");
			if (FSignTime == DateTime.MinValue)
				FSignTime = DateTime.UtcNow;
			if (FExpireTime == DateTime.MinValue)
				FExpireTime = FSignTime;
			FHash = CalculateHash(FHashAlgorithm, ToFileTime(FExpireTime), ToFileTime(FSignTime));
		}

		/// <summary>Signs the document with Certificate (RSA, with its private key).</summary>
		public void Sign()
		{
			if (FCertificate == null)
				throw new EElOfficeSecurityError(733471, "No certificate");
			if (!FCertificate.PrivateKeyExists || !(FCertificate.KeyMaterial is TElRSAKeyMaterial))
				throw new EElOfficeSecurityError(733472, "The certificate has no RSA private key");
			PrepareSigning();
			TElRSAPublicKeyCrypto crypto = new TElRSAPublicKeyCrypto(FCryptoProviderManager, (TElCustomCryptoProvider)null);
			try
			{
				crypto.KeyMaterial = FCertificate.KeyMaterial;
				crypto.CryptoType = TSBRSAPublicKeyCryptoType.rsapktPKCS1;
				crypto.InputIsHash = true;
				crypto.HashAlgorithm = FHashAlgorithm;
				crypto.UseAlgorithmPrefix = true;
				byte[] sig = null;
				int len = 0;
				crypto.SignDetached(FHash, 0, FHash.Length, ref sig, 0, ref len);
				SBUtils.__Global.SetLength(ref sig, len);
				crypto.SignDetached(FHash, 0, FHash.Length, ref sig, 0, ref len);
				SBUtils.__Global.SetLength(ref sig, len);
				FSignature = sig;
			}
			finally
			{
				object o = crypto;
				SBUtils.__Global.FreeAndNil(ref o);
			}
			FSignerCertificate = FCertificate;
			FCalculated = true;
		}

		/// <summary>
		/// Starts a remote signature: the state asks the signing service for a PKCS#1 signature over the
		/// document hash; CompleteAsyncSign puts the answer in.
		/// </summary>
		public SBDC.TElDCAsyncState InitiateAsyncSign(SBDCSec.TElDCParameters Pars, byte[] AdditionalData)
		{
			PrepareSigning();
			string transactionID = null;
			return SBDCDef.__Global.DefaultDCRequestFactory().CreatePKCS1SignRequest("MainOperation", SBUtils.__Global.CloneArray(FHash), FHashAlgorithm, true,
				AdditionalData ?? SBUtils.__Global.EmptyArray(), Pars, ref transactionID);
		}

		public SBDC.TElDCAsyncState InitiateAsyncSign(SBDCSec.TElDCParameters Pars)
		{
			return InitiateAsyncSign(Pars, SBUtils.__Global.EmptyArray());
		}

		public override void CompleteAsyncSign(SBDC.TElDCAsyncState State)
		{
			if (IsCalculated || FHash == null)
				throw new EElOfficeSecurityError(733475, "No asynchronous signing in progress");
			if (State == null)
				throw new EElOfficeSecurityError(733476, "Bad asynchronous state");
			SBDC.TElDCOperationResponseMessage response = null;
			for (int i = 0; i < State.Messages.Count; i++)
			{
				if (State.Messages[i] is SBDC.TElDCErrorMessage)
					throw new EElOfficeSecurityError(733476, ((SBDC.TElDCErrorMessage)State.Messages[i]).ErrorMessage);
				SBDC.TElDCOperationResponseMessage r = State.Messages[i] as SBDC.TElDCOperationResponseMessage;
				if (r != null && r.Operation == SBDC.TSBDCOperation.dcRawSign)
				{
					response = r;
					break;
				}
			}
			if (response == null || response.OperationResult == null || response.OperationResult.Length == 0)
				throw new EElOfficeSecurityError(733476, "Bad asynchronous state");
			if (FCertificate == null)
			{
				TElX509Certificate cert = __Global.ExtractCertificateFromAsyncState(State);
				if (cert == null)
					throw new EElOfficeSecurityError(733471, "No certificate");
				FCertificate = cert;
				FOwnCertificate = true;
			}
			FSignature = SBUtils.__Global.CloneArray(response.OperationResult);
			FSignerCertificate = FCertificate;
			FCalculated = true;
		}

		protected internal override TElOfficeCertificateInfo CreateCertificateInfo()
		{
			if (!IsCalculated || FCertificate == null)
				return null;
			TElOfficeCertificateInfo info = new TElOfficeCertificateInfo();
			info.SignerName = FCertificate.SubjectName.CommonName ?? "";
			info.IssuerName = FCertificate.IssuerName.CommonName ?? "";
			info.ExpireTime = ToFileTime(FExpireTime);
			info.SignTime = ToFileTime(FSignTime);
			info.AlgIDHash = HashAlgorithmToAlgID(FHashAlgorithm);
			info.Signature = FSignature;
			info.EncodedCertificate = FCertificate.CertificateBinary;
			// CryptoAPI keeps integers little-endian.
			byte[] serial = SBUtils.__Global.CloneArray(FCertificate.SerialNumber);
			Array.Reverse(serial);
			info.SerialNumber = serial;
			info.IssuerBlob = FCertificate.WriteIssuer();
			return info;
		}

		protected internal override void LoadFromCertificateInfo(TElOfficeCertificateInfo CertInfo, TElCompoundFileStreamEntry StreamEntry)
		{
			base.LoadFromCertificateInfo(CertInfo, StreamEntry);
			FHashAlgorithm = AlgIDToHashAlgorithm(CertInfo.AlgIDHash);
			FSignTime = FromFileTime(CertInfo.SignTime);
			FExpireTime = FromFileTime(CertInfo.ExpireTime);
			FSignature = SBUtils.__Global.CloneArray(CertInfo.Signature);
			byte[] der = CertInfo.EncodedCertificate;
			if (der != null && der.Length > 0)
			{
				TElX509Certificate cert = new TElX509Certificate(null);
				try
				{
					cert.LoadFromBuffer(der, 0, der.Length);
				}
				catch (Exception)
				{
					object o = cert;
					SBUtils.__Global.FreeAndNil(ref o);
					throw;
				}
				FCertificate = cert;
				FOwnCertificate = true;
			}
		}

		private bool VerifyWith(TElX509Certificate Cert, byte[] Hash)
		{
			if (Cert == null || !(Cert.KeyMaterial is TElRSAKeyMaterial) || FSignature == null || FSignature.Length == 0)
				return false;
			TElRSAPublicKeyCrypto crypto = new TElRSAPublicKeyCrypto(FCryptoProviderManager, (TElCustomCryptoProvider)null);
			try
			{
				crypto.KeyMaterial = Cert.KeyMaterial;
				crypto.CryptoType = TSBRSAPublicKeyCryptoType.rsapktPKCS1;
				crypto.InputIsHash = true;
				crypto.HashAlgorithm = FHashAlgorithm;
				crypto.UseAlgorithmPrefix = true;
				return crypto.VerifyDetached(Hash, 0, Hash.Length, FSignature, 0, FSignature.Length) == TSBPublicKeyVerificationResult.pkvrSuccess;
			}
			finally
			{
				object o = crypto;
				SBUtils.__Global.FreeAndNil(ref o);
			}
		}

		/// <summary>
		/// Checks the signature value against the document: with the embedded certificate, else with a
		/// certificate of CertStorage or of the document's intermediate certificates that verifies it.
		/// </summary>
		public TSBOfficeBinarySignatureValidationStatus Validate()
		{
			SBUtils.__Global.CheckLicenseKey();
			if (SBUtils.__Global.SwSLicenseKeySet() && !SBUtils.__Global.SwSPackageIncluded(21))
				throw new SBBaseClasses.EElLicenseError("Your SecureBlackbox license key doesn't enable the requested functionality. Please check if you have a license for the components that you are trying to use.");
			FSignerCertificate = null;
			if (!IsCalculated)
				return TSBOfficeBinarySignatureValidationStatus.Unknown;
			byte[] hash = CalculateHash(FHashAlgorithm, ToFileTime(FExpireTime), ToFileTime(FSignTime));
			if (FCertificate != null)
			{
				if (!VerifyWith(FCertificate, hash))
					return TSBOfficeBinarySignatureValidationStatus.InvalidSignature;
				FSignerCertificate = FCertificate;
				return TSBOfficeBinarySignatureValidationStatus.Valid;
			}
			TElCustomCertStorage[] stores = new TElCustomCertStorage[] { FCertStorage, FIntermediateCertificatesStorage };
			bool any = false;
			foreach (TElCustomCertStorage store in stores)
			{
				if (store == null)
					continue;
				for (int i = 0; i < store.Count; i++)
				{
					any = true;
					if (VerifyWith(store[i], hash))
					{
						FSignerCertificate = store[i];
						return TSBOfficeBinarySignatureValidationStatus.Valid;
					}
				}
			}
			return any ? TSBOfficeBinarySignatureValidationStatus.InvalidSignature : TSBOfficeBinarySignatureValidationStatus.NoCertificate;
		}

		/// <summary>The signing certificate: set before signing; after loading, the embedded one.</summary>
		public TElX509Certificate Certificate
		{
			get { return FCertificate; }
			set
			{
				ReleaseCertificate();
				FCertificate = value;
			}
		}

		/// <summary>Certificates Validate may find the signer among when none is embedded.</summary>
		public TElCustomCertStorage CertStorage
		{
			get { return FCertStorage; }
			set { FCertStorage = value; }
		}

		/// <summary>The document's intermediate certificates (written into "_signatures" with the signatures).</summary>
		public TElCustomCertStorage IntermediateCertificatesStorage
		{
			get { return FIntermediateCertificatesStorage; }
		}

		/// <summary>The certificate the last Sign or Validate found the signature made with.</summary>
		public TElX509Certificate SignerCertificate
		{
			get { return FSignerCertificate; }
		}

		public DateTime SignTime
		{
			get { return FSignTime; }
			set { FSignTime = value; }
		}

		public DateTime ExpireTime
		{
			get { return FExpireTime; }
			set { FExpireTime = value; }
		}

		/// <summary>SB_ALGORITHM_DGST_* of the signed hash (SHA-1 by default).</summary>
		public int HashAlgorithm
		{
			get { return FHashAlgorithm; }
			set
			{
				HashAlgorithmToAlgID(value);
				FHashAlgorithm = value;
			}
		}

		public override TElOfficeCustomSecurityHandler.MetaClass GetMetaClass()
		{
			return TElOfficeBinaryCryptoAPISignatureHandler.MetaClass.Instance;
		}

		public new class MetaClass : TElOfficeBinaryCustomSignatureHandler.MetaClass
		{
			public static new readonly MetaClass Instance = new MetaClass();

			protected MetaClass()
			{
			}

			public override Type ActualType()
			{
				return typeof(TElOfficeBinaryCryptoAPISignatureHandler);
			}

			public override object @new(SBBaseClasses.TSBComponentBase Owner)
			{
				return new TElOfficeBinaryCryptoAPISignatureHandler(Owner);
			}

			public override object @new()
			{
				return new TElOfficeBinaryCryptoAPISignatureHandler();
			}
		}
	}
}
