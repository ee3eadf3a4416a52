using System;
using System.IO;

using SBConstants;
using SBPKCS7;
using SBPKCS7Utils;
using SBX509;
using SBBaseClasses;
using SBCustomCertStorage;

namespace SBMessages
{
	/// <summary>
	/// Makes CMS/PKCS#7 SignedData: one SignerInfo per certificate of CertStorage that holds a private
	/// key; signed attributes contentType, messageDigest and signingTime (plus the caller's); the signature
	/// is PKCS#1 v1.5 over the DER SET of signed attributes, made with the certificate's key material.
	/// </summary>
	public partial class TElMessageSigner : TElMessageProcessor
	{
		private const int ERROR_NO_CERTIFICATE = 8194;
		private const int ERROR_BUFFER_TOO_SMALL = 8196;
		private const int ERROR_UNSUPPORTED_ALGORITHM = 8200;
		private const int ERROR_INTERNAL = 8214;

		private TElCustomCertStorage FCertStorage;
		private int FHashAlgorithm;
		private bool FIncludeCertificates;
		private bool FUseUndefSize;
		private DateTime FSigningTime;
		private byte[] FContentType;
		private TElPKCS7Attributes FAuthenticatedAttributes;
		private TElPKCS7Attributes FUnauthenticatedAttributes;
		private short FSigningOptions;
		private int FDigestEncryptionAlgorithm;
		private int FExtraSpace;
		private bool FIncludeChain;
		private int FMacAlgorithm;
		private TElCustomCertStorage FRecipientCerts;
		private TSBMessageSignatureType FSignatureType;
		private SBTSPClient.TElCustomTSPClient FTSPClient;
		private bool FUsePSS;
		private bool FInputIsHash;

		private const short SO_IGNORE_TIMESTAMP_FAILURE = 2;
		private const short SO_FULL_TIMESTAMP = 32;
		private const int ERROR_TIMESTAMP_FAILED = 8218; // the verifier's invalid-timestamp code

		public TElMessageSigner(Component AOwner) : base(AOwner)
		{
			FHashAlgorithm = SBConstants.__Global.SB_ALGORITHM_DGST_SHA1;
			FIncludeCertificates = true;
			FUseUndefSize = true;
			FSigningTime = DateTime.MinValue;
			FContentType = SBUtils.__Global.CloneArray((byte[])SBConstants.__Global.SB_OID_PKCS7_DATA);
			FAuthenticatedAttributes = new TElPKCS7Attributes();
			FUnauthenticatedAttributes = new TElPKCS7Attributes();
			FDigestEncryptionAlgorithm = SBConstants.__Global.SB_ALGORITHM_UNKNOWN;
			FSignatureType = TSBMessageSignatureType.mstPublicKey;
		}

		public TElMessageSigner() : this(null)
		{
		}

		public override void Destroy()
		{
			object o = FAuthenticatedAttributes;
			SBUtils.__Global.FreeAndNil(ref o);
			FAuthenticatedAttributes = null;
			o = FUnauthenticatedAttributes;
			SBUtils.__Global.FreeAndNil(ref o);
			FUnauthenticatedAttributes = null;
			base.Destroy();
		}

		private static void AddAttribute(TElPKCS7Attributes Attrs, byte[] OID, byte[] Value)
		{
			int i = Attrs.Count;
			Attrs.Count = i + 1;
			Attrs[i] = OID;
			Attrs.get_Values(i).Add(Value);
		}

		/// <summary>
		/// True when the caller's AuthenticatedAttributes already hold an attribute of this type; the
		/// signer then writes the caller's value and none of its own (one messageDigest per signer).
		/// </summary>
		private bool CallerSetsAttribute(byte[] OID)
		{
			for (int i = 0; i < FAuthenticatedAttributes.Count; i++)
				if (SBUtils.__Global.CompareContent(FAuthenticatedAttributes[i], OID))
					return true;
			return false;
		}

		/// <summary>
		/// Signs InBuffer. With OutSize smaller than the message, OutSize is set to the size needed and
		/// ERROR_BUFFER_TOO_SMALL (8196) is returned; 0 on success. Detached leaves the content out.
		/// </summary>
		public virtual int Sign(byte[] InBuffer, ref byte[] OutBuffer, ref int OutSize, bool Detached = false)
		{
			SBUtils.__Global.CheckLicenseKey();
			FErrorInfo = "";
			if (FCertStorage == null)
				return ERROR_NO_CERTIFICATE;
			// AuthenticatedData (a MAC for RecipientCerts) is not written here.
			if (FSignatureType != TSBMessageSignatureType.mstPublicKey)
				return ERROR_UNSUPPORTED_ALGORITHM;
			byte[] hashOID = SBConstants.__Global.GetOIDByHashAlgorithm(FHashAlgorithm);
			if (hashOID == null || hashOID.Length == 0)
				return ERROR_UNSUPPORTED_ALGORITHM;
			int inSize = InBuffer != null ? InBuffer.Length : 0;
			TElPKCS7Message msg = new TElPKCS7Message();
			try
			{
				msg.ContentType = TSBPKCS7ContentType.ctSignedData;
				msg.UseUndefSize = FUseUndefSize;
				TElPKCS7SignedData sd = msg.SignedData;
				sd.Version = 1;
				sd.ContentType = SBUtils.__Global.CloneArray(FContentType);
				// With InputIsHash the input is already the content digest and the content stays out.
				if (!Detached && !FInputIsHash)
					sd.SetContent(SBUtils.__Global.CloneArray(InBuffer));
				byte[] digest = FInputIsHash ? SBUtils.__Global.CloneArray(InBuffer) : CalculateDigest(InBuffer, 0, inSize, FHashAlgorithm);
				if (digest == null || digest.Length == 0)
					return ERROR_INTERNAL;
				DateTime signingTime = FSigningTime == DateTime.MinValue ? DateTime.UtcNow : FSigningTime;
				int signers = 0;
				for (int c = 0; c < FCertStorage.Count; c++)
				{
					TElX509Certificate cert = FCertStorage[c];
					if (!cert.PrivateKeyExists)
						continue;
					if (FIncludeCertificates)
						IncludeCertificate(sd, cert);
					if (SBX509.__Global.CertAlgorithmId(cert.PublicKeyAlgorithm) != SBConstants.__Global.SB_CERT_ALGORITHM_ID_RSA_ENCRYPTION)
						return ERROR_UNSUPPORTED_ALGORITHM;
					TElPKCS7Signer signer = sd.GetSigner(sd.AddSigner());
					signer.Version = 1;
					signer.Issuer.IssuerType = TSBPKCS7IssuerType.itIssuerAndSerialNumber;
					signer.Issuer.Issuer.Assign(cert.IssuerRDN);
					signer.Issuer.SerialNumber = SBUtils.__Global.CloneArray(cert.SerialNumber);
					signer.DigestAlgorithm = SBUtils.__Global.CloneArray(hashOID);
					signer.DigestEncryptionAlgorithm = SignatureAlgorithmOID();
					if (FUsePSS)
					{
						signer.DigestEncryptionAlgorithm = SBUtils.__Global.CloneArray((byte[])SBConstants.__Global.SB_OID_RSAPSS);
						signer.DigestEncryptionAlgorithmParams = SBPublicKeyCrypto.TElRSAKeyMaterial.MetaClass.Instance.WritePSSParams(FHashAlgorithm, digest.Length, SBConstants.__Global.SB_ALGORITHM_MGF1, 1);
					}
					TElPKCS7Attributes auth = signer.AuthenticatedAttributes;
					if (!CallerSetsAttribute((byte[])SBConstants.__Global.SB_OID_CONTENT_TYPE))
						AddAttribute(auth, (byte[])SBConstants.__Global.SB_OID_CONTENT_TYPE, SBASN1.__Global.WriteOID(FContentType));
					// RFC 5652 11.3: UTCTime for 1950-2049, GeneralizedTime otherwise or when asked for.
					if (!CallerSetsAttribute((byte[])SBConstants.__Global.SB_OID_SIGNING_TIME))
					{
						if ((FSigningOptions & SO_FULL_TIMESTAMP) == SO_FULL_TIMESTAMP || signingTime.Year < 1950 || signingTime.Year >= 2050)
							AddAttribute(auth, (byte[])SBConstants.__Global.SB_OID_SIGNING_TIME,
								SBASN1.__Global.WritePrimitive(SBASN1Tree.__Global.SB_ASN1_GENERALIZEDTIME, SBUtils.__Global.BytesOfString(SBUtils.__Global.DateTimeToGeneralizedTime(signingTime))));
						else
							AddAttribute(auth, (byte[])SBConstants.__Global.SB_OID_SIGNING_TIME,
								SBASN1.__Global.WriteUTCTime(SBUtils.__Global.DateTimeToUTCTime(signingTime)));
					}
					if (!CallerSetsAttribute((byte[])SBConstants.__Global.SB_OID_MESSAGE_DIGEST))
						AddAttribute(auth, (byte[])SBConstants.__Global.SB_OID_MESSAGE_DIGEST, SBASN1.__Global.WriteOctetString(digest));
					for (int i = 0; i < FAuthenticatedAttributes.Count; i++)
						for (int j = 0; j < FAuthenticatedAttributes.get_Values(i).Count; j++)
							AddAttribute(auth, FAuthenticatedAttributes[i], FAuthenticatedAttributes.get_Values(i)[j]);
					FUnauthenticatedAttributes.Copy(signer.UnauthenticatedAttributes);
					// DER orders the SET OF attributes; the signed encoding and the written one are the same.
					signer.RecalculateAuthenticatedAttributes(true);
					byte[] attrs = signer.AuthenticatedAttributesPlain;
					byte[] attrsDigest = CalculateDigest(attrs, 0, attrs != null ? attrs.Length : 0, FHashAlgorithm);
					byte[] signature = null;
					if (FUsePSS ? !SignRSAPSS(cert, attrsDigest, digest.Length, ref signature) : !SignRSA(cert, attrsDigest, hashOID, ref signature))
						return ERROR_INTERNAL;
					signer.EncryptedDigest = signature;
					if (FTSPClient != null)
					{
						int err = TimestampSignature(signer);
						if (err != 0 && (FSigningOptions & SO_IGNORE_TIMESTAMP_FAILURE) == 0)
							return err;
					}
					signers++;
				}
				if (signers == 0)
					return ERROR_NO_CERTIFICATE;
				byte[] encoded = null;
				int size = 0;
				msg.SaveToBuffer(ref encoded, ref size);
				SBUtils.__Global.SetLength(ref encoded, size);
				if (!msg.SaveToBuffer(ref encoded, ref size))
					return ERROR_INTERNAL;
				if (OutSize < size || OutBuffer == null || OutBuffer.Length < size)
				{
					// ExtraSpace is added to the size asked for (room for a later, larger signature).
					OutSize = size + FExtraSpace;
					return ERROR_BUFFER_TOO_SMALL;
				}
				Array.Copy(encoded, 0, OutBuffer, 0, size);
				OutSize = size;
				return 0;
			}
			finally
			{
				object o = msg;
				SBUtils.__Global.FreeAndNil(ref o);
			}
		}

		private void IncludeCertificate(TElPKCS7SignedData sd, TElX509Certificate cert)
		{
			if (sd.Certificates.IndexOf(cert) < 0)
				sd.Certificates.Add(cert, false);
			if (!FIncludeChain)
				return;
			// The issuers of cert that CertStorage holds, up to a self-signed one.
			TElX509Certificate current = cert;
			for (int depth = 0; depth < 16 && !current.SelfSigned; depth++)
			{
				TElX509Certificate issuer = null;
				for (int i = 0; i < FCertStorage.Count; i++)
					if (FCertStorage[i] != current && SBRDN.__Global.CompareRDN(FCertStorage[i].SubjectRDN, current.IssuerRDN))
					{
						issuer = FCertStorage[i];
						break;
					}
				if (issuer == null || sd.Certificates.IndexOf(issuer) >= 0)
					break;
				sd.Certificates.Add(issuer, false);
				current = issuer;
			}
		}

		/// <summary>rsaEncryption, or the OID of DigestEncryptionAlgorithm when that names an RSA signature algorithm.</summary>
		private byte[] SignatureAlgorithmOID()
		{
			if (FDigestEncryptionAlgorithm != SBConstants.__Global.SB_ALGORITHM_UNKNOWN && FDigestEncryptionAlgorithm != SBConstants.__Global.SB_ALGORITHM_PK_RSA)
			{
				byte[] oid = SBConstants.__Global.GetOIDBySigAlgorithm(FDigestEncryptionAlgorithm);
				if (oid != null && oid.Length > 0)
					return oid;
			}
			return SBUtils.__Global.CloneArray((byte[])SBConstants.__Global.SB_OID_RSAENCRYPTION);
		}

		/// <summary>RSASSA-PSS (RFC 8017 8.1) over Digest: salt of the hash length, MGF1 with the same hash, trailer 1.</summary>
		private bool SignRSAPSS(TElX509Certificate cert, byte[] Digest, int SaltSize, ref byte[] Signature)
		{
			SBPublicKeyCrypto.TElRSAPublicKeyCrypto crypto = new SBPublicKeyCrypto.TElRSAPublicKeyCrypto(FCryptoProviderManager, (SBCryptoProv.TElCustomCryptoProvider)null);
			try
			{
				crypto.KeyMaterial = cert.KeyMaterial;
				crypto.CryptoType = SBPublicKeyCrypto.TSBRSAPublicKeyCryptoType.rsapktPSS;
				crypto.HashAlgorithm = FHashAlgorithm;
				crypto.SaltSize = SaltSize;
				crypto.MGFAlgorithm = SBConstants.__Global.SB_ALGORITHM_MGF1;
				crypto.TrailerField = 1;
				crypto.InputIsHash = true;
				int size = 0;
				crypto.SignDetached(Digest, 0, Digest.Length, ref Signature, 0, ref size);
				SBUtils.__Global.SetLength(ref Signature, size);
				crypto.SignDetached(Digest, 0, Digest.Length, ref Signature, 0, ref size);
				SBUtils.__Global.SetLength(ref Signature, size);
				return size > 0;
			}
			catch (Exception E)
			{
				if (SBBaseClasses.__Global.DefaultExceptionHandler(E, InternalObjectID))
					throw;
				return false;
			}
			finally
			{
				crypto.Free();
			}
		}

		/// <summary>
		/// RFC 3161 appendix A: a time-stamp token over the signature value, from TSPClient, added as
		/// the unsigned attribute id-aa-timeStampToken. 0 on success.
		/// </summary>
		private int TimestampSignature(TElPKCS7Signer signer)
		{
			byte[] sig = signer.EncryptedDigest;
			byte[] imprint = CalculateDigest(sig, 0, sig != null ? sig.Length : 0, FTSPClient.HashAlgorithm);
			int serverResult = 0;
			int failureInfo = 0;
			byte[] reply = null;
			int err = FTSPClient.Timestamp(imprint, ref serverResult, ref failureInfo, ref reply);
			if (err != 0)
				return err;
			if (reply == null || reply.Length == 0)
				return ERROR_TIMESTAMP_FAILED;
			AddAttribute(signer.UnauthenticatedAttributes, (byte[])SBConstants.__Global.SB_OID_TIMESTAMP_TOKEN, reply);
			signer.RecalculateAuthenticatedAttributes(true);
			return 0;
		}

		/// <summary>Signs InSize octets of InBuffer from InStartIndex into OutBuffer at OutStartIndex (OutSize as in the array form).</summary>
		public int Sign(byte[] InBuffer, int InStartIndex, int InSize, byte[] OutBuffer, int OutStartIndex, ref int OutSize, bool Detached)
		{
			byte[] input = SBUtils.__Global.CloneArray(InBuffer, InStartIndex, InSize);
			byte[] output = null;
			int size = 0;
			int err = Sign(input, ref output, ref size, Detached);
			if (err == ERROR_BUFFER_TOO_SMALL)
			{
				output = new byte[size];
				err = Sign(input, ref output, ref size, Detached);
			}
			if (err != 0)
				return err;
			if (OutSize < size || OutBuffer == null || OutBuffer.Length - OutStartIndex < size)
			{
				OutSize = size + FExtraSpace;
				return ERROR_BUFFER_TOO_SMALL;
			}
			Array.Copy(output, 0, OutBuffer, OutStartIndex, size);
			OutSize = size;
			return 0;
		}

		/// <summary>Signs InCount octets of InStream (0: to its end) and writes the message to OutStream.</summary>
		public virtual int Sign(Stream InStream, Stream OutStream, bool Detached = false, long InCount = 0)
		{
			MemoryStream data = new MemoryStream();
			if (InCount == 0)
				InStream.CopyTo(data);
			else
			{
				byte[] chunk = new byte[65536];
				long left = InCount;
				while (left > 0)
				{
					int read = InStream.Read(chunk, 0, (int)Math.Min(chunk.Length, left));
					if (read <= 0)
						break;
					data.Write(chunk, 0, read);
					left -= read;
				}
			}
			byte[] input = data.ToArray();
			byte[] output = null;
			int size = 0;
			int err = Sign(input, ref output, ref size, Detached);
			if (err == ERROR_BUFFER_TOO_SMALL)
			{
				output = new byte[size];
				err = Sign(input, ref output, ref size, Detached);
			}
			if (err == 0)
				OutStream.Write(output, 0, size);
			return err;
		}

		/// <summary>Bit 2: a failed time-stamp request leaves the signature untimestamped; bit 32: signingTime as GeneralizedTime.</summary>
		public short SigningOptions
		{
			get { return FSigningOptions; }
			set { FSigningOptions = value; }
		}

		/// <summary>SB_ALGORITHM_* of the signature: unset or PK_RSA gives rsaEncryption, an RSA signature id its own OID.</summary>
		public int DigestEncryptionAlgorithm
		{
			get { return FDigestEncryptionAlgorithm; }
			set { FDigestEncryptionAlgorithm = value; }
		}

		/// <summary>Octets added to the size reported when the output buffer is too small.</summary>
		public int ExtraSpace
		{
			get { return FExtraSpace; }
			set { FExtraSpace = value; }
		}

		/// <summary>With IncludeCertificates: also the issuers of each signing certificate found in CertStorage.</summary>
		public bool IncludeChain
		{
			get { return FIncludeChain; }
			set { FIncludeChain = value; }
		}

		/// <summary>MAC algorithm of AuthenticatedData (SignatureType mstMAC, not written by Sign).</summary>
		public int MacAlgorithm
		{
			get { return FMacAlgorithm; }
			set { FMacAlgorithm = value; }
		}

		/// <summary>Recipients of AuthenticatedData (SignatureType mstMAC, not written by Sign).</summary>
		public TElCustomCertStorage RecipientCerts
		{
			get { return FRecipientCerts; }
			set { FRecipientCerts = value; }
		}

		/// <summary>mstPublicKey (SignedData); mstMAC is refused with 8200.</summary>
		public TSBMessageSignatureType SignatureType
		{
			get { return FSignatureType; }
			set { FSignatureType = value; }
		}

		/// <summary>When set, each signature gets a time-stamp token (RFC 3161) as an unsigned attribute.</summary>
		public SBTSPClient.TElCustomTSPClient TSPClient
		{
			get { return FTSPClient; }
			set { FTSPClient = value; }
		}

		/// <summary>RSASSA-PSS signatures instead of PKCS#1 v1.5.</summary>
		public bool UsePSS
		{
			get { return FUsePSS; }
			set { FUsePSS = value; }
		}

		/// <summary>The input is the content digest (of HashAlgorithm); the content is not included.</summary>
		public bool InputIsHash
		{
			get { return FInputIsHash; }
			set { FInputIsHash = value; }
		}

		/// <summary>Signing certificates (those with a private key); with IncludeCertificates they are included.</summary>
		public TElCustomCertStorage CertStorage
		{
			get { return FCertStorage; }
			set { FCertStorage = value; }
		}

		public int HashAlgorithm
		{
			get { return FHashAlgorithm; }
			set { FHashAlgorithm = value; }
		}

		public bool IncludeCertificates
		{
			get { return FIncludeCertificates; }
			set { FIncludeCertificates = value; }
		}

		public bool UseUndefSize
		{
			get { return FUseUndefSize; }
			set { FUseUndefSize = value; }
		}

		/// <summary>signingTime attribute (UTC); left unset, the time of the Sign call is written.</summary>
		public DateTime SigningTime
		{
			get { return FSigningTime; }
			set { FSigningTime = value; }
		}

		public byte[] ContentType
		{
			get { return FContentType; }
			set { FContentType = SBUtils.__Global.CloneArray(value); }
		}

		public TElPKCS7Attributes AuthenticatedAttributes
		{
			get { return FAuthenticatedAttributes; }
		}

		public TElPKCS7Attributes UnauthenticatedAttributes
		{
			get { return FUnauthenticatedAttributes; }
		}
	}
}
