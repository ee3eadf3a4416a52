using System;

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

		public TElMessageSigner(Component AOwner) : base(AOwner)
		{
			FHashAlgorithm = SBConstants.__Global.SB_ALGORITHM_DGST_SHA1;
			FIncludeCertificates = true;
			FUseUndefSize = true;
			FSigningTime = DateTime.MinValue;
			FContentType = SBUtils.__Global.CloneArray((byte[])SBConstants.__Global.SB_OID_PKCS7_DATA);
			FAuthenticatedAttributes = new TElPKCS7Attributes();
			FUnauthenticatedAttributes = new TElPKCS7Attributes();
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
		/// Signs InBuffer. With OutSize smaller than the message, OutSize is set to the size needed and
		/// ERROR_BUFFER_TOO_SMALL (8196) is returned; 0 on success. Detached leaves the content out.
		/// </summary>
		public int Sign(byte[] InBuffer, ref byte[] OutBuffer, ref int OutSize, bool Detached)
		{
			SBUtils.__Global.CheckLicenseKey();
			FErrorInfo = "";
			if (FCertStorage == null)
				return ERROR_NO_CERTIFICATE;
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
				if (!Detached)
					sd.SetContent(SBUtils.__Global.CloneArray(InBuffer));
				byte[] digest = CalculateDigest(InBuffer, 0, inSize, FHashAlgorithm);
				if (digest == null || digest.Length == 0)
					return ERROR_INTERNAL;
				DateTime signingTime = FSigningTime == DateTime.MinValue ? DateTime.UtcNow : FSigningTime;
				int signers = 0;
				for (int c = 0; c < FCertStorage.Count; c++)
				{
					TElX509Certificate cert = FCertStorage[c];
					if (FIncludeCertificates)
						sd.Certificates.Add(cert, false);
					if (!cert.PrivateKeyExists)
						continue;
					if (SBX509.__Global.CertAlgorithmId(cert.PublicKeyAlgorithm) != SBConstants.__Global.SB_CERT_ALGORITHM_ID_RSA_ENCRYPTION)
						return ERROR_UNSUPPORTED_ALGORITHM;
					TElPKCS7Signer signer = sd.GetSigner(sd.AddSigner());
					signer.Version = 1;
					signer.Issuer.IssuerType = TSBPKCS7IssuerType.itIssuerAndSerialNumber;
					signer.Issuer.Issuer.Assign(cert.IssuerRDN);
					signer.Issuer.SerialNumber = SBUtils.__Global.CloneArray(cert.SerialNumber);
					signer.DigestAlgorithm = SBUtils.__Global.CloneArray(hashOID);
					signer.DigestEncryptionAlgorithm = SBUtils.__Global.CloneArray((byte[])SBConstants.__Global.SB_OID_RSAENCRYPTION);
					TElPKCS7Attributes auth = signer.AuthenticatedAttributes;
					AddAttribute(auth, (byte[])SBConstants.__Global.SB_OID_CONTENT_TYPE, SBASN1.__Global.WriteOID(FContentType));
					AddAttribute(auth, (byte[])SBConstants.__Global.SB_OID_SIGNING_TIME,
						SBASN1.__Global.WriteUTCTime(SBUtils.__Global.DateTimeToUTCTime(signingTime)));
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
					if (!SignRSA(cert, attrsDigest, hashOID, ref signature))
						return ERROR_INTERNAL;
					signer.EncryptedDigest = signature;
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
					OutSize = size;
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

		/// <summary>Certificates to sign with (those with a private key) and to include.</summary>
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
