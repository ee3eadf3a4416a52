using System;
using System.IO;
using SBASN1Tree;
using SBCertValidator;
using SBCMSUtils;
using SBCustomCertStorage;
using SBHashFunction;
using SBPKCS7;
using SBPKICommon;
using SBPublicKeyCrypto;
using SBSymmetricCrypto;
using SBX509;

namespace SBCMS
{
	public partial class __Global
	{
		// RFC 5126 5.8.1: signature policy qualifiers id-spq-ets-uri / id-spq-ets-unotice.
		public static readonly SBConstants.TByteArrayConst SB_OID_SPQ_URI = new SBConstants.TByteArrayConst(new byte[] { 0x2A, 0x86, 0x48, 0x86, 0xF7, 0x0D, 0x01, 0x09, 0x10, 0x05, 0x01 });
		public static readonly SBConstants.TByteArrayConst SB_OID_SPQ_UNOTICE = new SBConstants.TByteArrayConst(new byte[] { 0x2A, 0x86, 0x48, 0x86, 0xF7, 0x0D, 0x01, 0x09, 0x10, 0x05, 0x02 });
		// RFC 8017: md4WithRSAEncryption (1.2.840.113549.1.1.3).
		public static readonly SBConstants.TByteArrayConst SB_OID_MD4_RSAENCRYPTION = new SBConstants.TByteArrayConst(new byte[] { 0x2A, 0x86, 0x48, 0x86, 0xF7, 0x0D, 0x01, 0x01, 0x03 });
	}

	public partial class TElCMSSignature
	{
		/// <summary>State of SignSubject shared with the digest-encryption helpers.</summary>
		internal struct abs
		{
			public TElCMSSignature fzv;
			public TElX509Certificate Cert;
			public int Alg;
			public TElPublicKeyCrypto Crypto;
			public bool ForcePSS;
			public byte[] EncDigest;
		}

		/// <summary>State of AdjustAttributes shared with the signed-attribute helpers.</summary>
		internal struct abt
		{
			public TElCMSSignature fzw;
			public int OldCount;
		}

		/// <summary>The handlers DoItemValidated and FindCRL read during a chain check.</summary>
		internal struct abu
		{
			public TElCMSSignature fzx;
			public TSBCMSItemValidatedEvent ItemValidatedHandler;
			public TSBCMSCRLNeededEvent CRLNeededHandler;
		}

		private static abu ItemContext(ref ValidationContext a)
		{
			abu Result = default(abu);
			Result.fzx = a.Owner;
			Result.ItemValidatedHandler = a.ItemValidatedHandler;
			Result.CRLNeededHandler = a.CRLNeededHandler;
			return Result;
		}

		/// <summary>Tells the validation handler about a checked chain item; it may change Valid.</summary>
		private static void NotifyItemValidated(ref ValidationContext a, TSBCMSItemType ItemType, object Item, ref bool Valid)
		{
			abu Context = ItemContext(ref a);
			DoItemValidated(ref Context, ItemType, Item, ref Valid);
		}

		/// <summary>The CRL a revocation reference names: embedded values first, then the handler.</summary>
		private static SBCRL.TElAbstractCRL FindCRL(ref ValidationContext a, TElCMSCRLValidatedID ID, TElX509Certificate CheckedCert)
		{
			abu Context = ItemContext(ref a);
			return FindCRL(ref Context, ID, CheckedCert);
		}

		/// <summary>
		/// The first certificate of Storage that the signer identifier of this signature names
		/// (issuer and serial number, or subject key identifier); null when none does.
		/// </summary>
		protected internal TElX509Certificate FindCertificateInStorage(TElCustomCertStorage Storage)
		{
			if (Storage == null || FPKCS7Signer == null)
				return null;
			for (int i = 0; i < Storage.Count; i++)
			{
				TElX509Certificate Cert = Storage[i];
				if (Cert != null && SBMessages.__Global.CertCorrespondsToIssuer(Cert, FPKCS7Signer.Issuer))
					return Cert;
			}
			return null;
		}

		/// <summary>
		/// Checks the chain of Cert (the signer's when CmsSignatureChain) with the handlers and
		/// option bits of the running validation, or through Validator when one is given.
		/// </summary>
		protected internal TSBCMSAdvancedSignatureValidity ValidateCertificate(TElX509CertificateValidator Validator,
			TElX509Certificate Cert, bool CmsSignatureChain, int RevRefIndex, DateTime TimeToCheck, int Options,
			TSBCMSCertificateNeededEvent CertNeededHandler, TSBCMSCertificateTrustedEvent CertTrustHandler,
			TSBCMSCRLNeededEvent CRLNeededHandler, TSBCMSOCSPResponseNeededEvent OCSPResponseNeededHandler,
			TSBCMSItemValidatedEvent ItemValidatedHandler)
		{
			ValidationContext a = default(ValidationContext);
			a.Owner = this;
			a.Options = Options;
			a.CertNeededHandler = CertNeededHandler;
			a.CertTrustHandler = CertTrustHandler;
			a.CRLNeededHandler = CRLNeededHandler;
			a.OCSPResponseNeededHandler = OCSPResponseNeededHandler;
			a.ItemValidatedHandler = ItemValidatedHandler;
			a.Validator = Validator;
			return ValidateCertificateChain(ref a, Cert, CmsSignatureChain, RevRefIndex, TimeToCheck);
		}

		/// <summary>
		/// Feeds one attribute (OID, then its value in a SET) into HashFunc, or into Func when
		/// HashFunc is null; the attribute's current value is used when Attribute is given.
		/// </summary>
		protected internal void CalculateTimestampAttributeValue(TElHashFunction Func, TElCMSProperty Attribute, byte[] OID,
			byte[] Value, string DumpFName, TElHashFunction HashFunc, bool IncludeInBuggyHashCalculation)
		{
			HashContext a = default(HashContext);
			a.Owner = this;
			a.Func = Func;
			a.HashAlgorithm = Func.Algorithm;
			HashAttribute(ref a, Attribute, OID, Value, DumpFName, HashFunc, IncludeInBuggyHashCalculation);
		}

		/// <summary>The ATS hash index (ETSI EN 319 122-1 5.5.3) of Signer in Msg, hashed with Func's algorithm.</summary>
		protected internal byte[] CalculateATSv3HashIndex(TElHashFunction Func, TElSignedCMSMessage Msg, SBPKCS7.TElPKCS7Signer Signer)
		{
			HashContext a = default(HashContext);
			a.Owner = this;
			a.Func = Func;
			a.HashAlgorithm = Func.Algorithm;
			return BuildATSHashIndex(ref a, Msg, Signer);
		}

		/// <summary>True when every hash ATSHashIndex lists stands among the objects of Msg and Signer.</summary>
		protected internal bool ValidateATSv3HashIndex(TElHashFunction Func, TElSignedCMSMessage Msg, SBPKCS7.TElPKCS7Signer Signer, byte[] ATSHashIndex)
		{
			HashContext a = default(HashContext);
			a.Owner = this;
			a.Func = Func;
			a.HashAlgorithm = Func.Algorithm;
			return VerifyATSHashIndex(ref a, Msg, Signer, ATSHashIndex);
		}
	}

	public partial class TElSignedAndEnvelopedCMSMessage
	{
		internal static readonly uint[] RC2Identifiers2KeyLength = SBMessages.__Global.RC2Identifiers2KeyLength;

		/// <summary>
		/// RC2-CBC parameters (RFC 8018 B.2.3): SEQUENCE { rc2ParameterVersion INTEGER, iv OCTET STRING }
		/// for a key of KeyLength octets (all its bits effective).
		/// </summary>
		protected internal byte[] FillRC2Params(int KeyLength, byte[] IV)
		{
			int Bits = KeyLength * 8;
			int Version = Bits;
			if (Bits < 256)
			{
				for (int i = 0; i < RC2Identifiers2KeyLength.Length; i++)
					if (RC2Identifiers2KeyLength[i] == (uint)Bits)
					{
						Version = i;
						break;
					}
			}
			byte[] VersionBytes;
			if (Version < 0x80)
				VersionBytes = new byte[] { (byte)Version };
			else if (Version < 0x100)
				VersionBytes = new byte[] { 0, (byte)Version };
			else if (Version < 0x8000)
				VersionBytes = new byte[] { (byte)(Version >> 8), (byte)Version };
			else
				VersionBytes = new byte[] { 0, (byte)(Version >> 16), (byte)(Version >> 8), (byte)Version };
			TElASN1ConstrainedTag Tag = TElASN1ConstrainedTag.CreateInstance();
			try
			{
				Tag.TagId = SBASN1Tree.__Global.SB_ASN1_SEQUENCE;
				TElASN1SimpleTag F = (TElASN1SimpleTag)Tag.GetField(Tag.AddField(false));
				F.TagId = SBASN1Tree.__Global.SB_ASN1_INTEGER;
				F.Content = VersionBytes;
				F = (TElASN1SimpleTag)Tag.GetField(Tag.AddField(false));
				F.TagId = SBASN1Tree.__Global.SB_ASN1_OCTETSTRING;
				F.Content = IV;
				byte[] Result = null;
				int Size = 0;
				Tag.SaveToBuffer(ref Result, ref Size);
				SBUtils.__Global.SetLength(ref Result, Size);
				Tag.SaveToBuffer(ref Result, ref Size);
				SBUtils.__Global.SetLength(ref Result, Size);
				return Result;
			}
			finally
			{
				Tag.Free();
			}
		}

		/// <summary>
		/// Decrypts the content of the signed-and-enveloped data with the recovered content key (raw
		/// Key, or the provider's MaterialKey) and, as PKCS #7 10.2 prescribes for this type, each
		/// signer's encrypted digest with the same key and parameters. Sets FContent, Algorithm and
		/// BitsInKey. 0 on success; 9248 for an unsupported algorithm or parameters; 9267 when
		/// decryption fails.
		/// </summary>
		protected internal int DecryptContentAndSignersDigest(byte[] Key, TElSymmetricKeyMaterial MaterialKey)
		{
			TElPKCS7SignedAndEnvelopedData Data = FMessage.SignedAndEnvelopedData;
			TElPKCS7EncryptedContent Content = Data.EncryptedContent;
			FAlgorithm = SBConstants.__Global.GetAlgorithmByOID(Content.ContentEncryptionAlgorithm);
			if (FAlgorithm == SBConstants.__Global.SB_ALGORITHM_UNKNOWN)
				return 9248;
			int KeyBytes = MaterialKey != null ? (MaterialKey.Key == null ? 0 : MaterialKey.Key.Length) : (Key == null ? 0 : Key.Length);
			FBitsInKey = KeyBytes * 8;
			byte[] IV = SBUtils.__Global.EmptyArray();
			byte[] Params = Content.ContentEncryptionAlgorithmParams;
			if (FAlgorithm == 28707)
			{
				byte[] ParamSet = null;
				if (!ExtractGOSTKeyParameters(Content, ref ParamSet, ref IV))
					return 9248;
				FGOSTParamSet = ParamSet;
			}
			else if (Params != null && Params.Length > 0)
			{
				TElASN1ConstrainedTag Tag = TElASN1ConstrainedTag.CreateInstance();
				try
				{
					if (!Tag.LoadFromBuffer(Params) || Tag.Count != 1)
						return 9248;
					TElASN1CustomTag Field = Tag.GetField(0);
					if (Field.CheckType(SBASN1Tree.__Global.SB_ASN1_OCTETSTRING, false))
						IV = ((TElASN1SimpleTag)Field).Content;
					else if (Field.CheckType(SBASN1Tree.__Global.SB_ASN1_SEQUENCE, true) && FAlgorithm == SBConstants.__Global.SB_ALGORITHM_CNT_RC2)
					{
						TElASN1ConstrainedTag Seq = (TElASN1ConstrainedTag)Field;
						int Index = 0;
						if (Seq.Count == 2 && Seq.GetField(0).CheckType(SBASN1Tree.__Global.SB_ASN1_INTEGER, false))
						{
							FBitsInKey = (int)GetRC2KeyLengthByIdentifier(((TElASN1SimpleTag)Seq.GetField(0)).Content);
							Index = 1;
						}
						if (Seq.Count != Index + 1 || !Seq.GetField(Index).CheckType(SBASN1Tree.__Global.SB_ASN1_OCTETSTRING, false))
							return 9248;
						IV = ((TElASN1SimpleTag)Seq.GetField(Index)).Content;
						// The cipher takes the effective key length from the key itself.
						if (FBitsInKey != KeyBytes * 8)
							return 9248;
					}
					else if (!Field.CheckType(SBASN1Tree.__Global.SB_ASN1_NULL, false))
						return 9248;
				}
				finally
				{
					Tag.Free();
				}
			}

			byte[] Plain = DecryptBlock(Content.EncryptedContent, Key, MaterialKey, IV);
			if (Plain == null)
				return 9267;
			for (int i = 0; i < Data.SignerCount; i++)
			{
				SBPKCS7.TElPKCS7Signer Signer = Data.get_Signers(i);
				byte[] Digest = DecryptBlock(Signer.EncryptedDigest, Key, MaterialKey, IV);
				if (Digest == null)
					return 9267;
				Signer.EncryptedDigest = Digest;
			}
			if (FContent == null)
				FContent = new TElCMSContent();
			FContent.Init(Plain, 0, Plain.Length);
			return 0;
		}

		private byte[] DecryptBlock(byte[] Encrypted, byte[] Key, TElSymmetricKeyMaterial MaterialKey, byte[] IV)
		{
			bool Block = IV != null && IV.Length > 0;
			TElSymmetricCryptoFactory Factory = new TElSymmetricCryptoFactory();
			TElSymmetricCrypto Crypto;
			try
			{
				Factory.CryptoProviderManager = FCryptoProviderManager;
				Crypto = Factory.CreateInstance(FAlgorithm, Block ? TSBSymmetricCryptoMode.cmCBC : TSBSymmetricCryptoMode.cmDefault);
			}
			finally
			{
				SBUtils.__Global.FreeAndNil(ref Factory);
			}
			if (Crypto == null)
				return null;
			TElSymmetricKeyMaterial KeyMaterial = MaterialKey;
			bool OwnKey = KeyMaterial == null;
			try
			{
				if (OwnKey)
				{
					KeyMaterial = new TElSymmetricKeyMaterial(null);
					KeyMaterial.Key = Key;
				}
				KeyMaterial.IV = IV;
				Crypto.KeyMaterial = KeyMaterial;
				if (Block)
					Crypto.Padding = TSBSymmetricCipherPadding.cpPKCS5;
				MemoryStream Source = new MemoryStream(Encrypted ?? SBUtils.__Global.EmptyArray(), false);
				MemoryStream Output = new MemoryStream();
				Crypto.Decrypt(Source, Output, (int)Source.Length);
				return Output.ToArray();
			}
			catch (Exception E)
			{
				if (SBBaseClasses.__Global.DefaultExceptionHandler(E, InternalObjectID))
					throw;
				return null;
			}
			finally
			{
				if (OwnKey && KeyMaterial != null)
					KeyMaterial.Free();
				Crypto.Free();
			}
		}
	}
}
