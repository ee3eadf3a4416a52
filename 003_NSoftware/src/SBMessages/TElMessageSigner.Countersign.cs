using System;
using System.IO;

using SBPKCS7;
using SBPKCS7Utils;
using SBX509;

namespace SBMessages
{
	/// <summary>
	/// Countersigning (RFC 5652 11.4), called by the message signer core (sbx200c7.cs): every signature of a SignedData
	/// message gets, from each certificate of CertStorage that holds a private key, a countersignature: a SignerInfo over
	/// the signature value (its digest in the signed attribute messageDigest, with signingTime and the caller's signed
	/// attributes; no contentType), kept as the unsigned attribute countersignature of the signature it signs. The rest of
	/// the message stays as it is. As Sign: RSA keys (PKCS#1 v1.5 or PSS), the licence check first.
	/// </summary>
	public partial class TElMessageSigner
	{
		private const int ERROR_INVALID_FORMAT = 8198;

		/// <summary>Countersigns the signed message of InStream (InCount octets, 0: to its end) into OutStream; 0 on success.</summary>
		public int Countersign(Stream InStream, Stream OutStream, long InCount = 0)
		{
			SBUtils.__Global.CheckLicenseKey();
			FErrorInfo = "";
			if (FCertStorage == null)
				return ERROR_NO_CERTIFICATE;
			byte[] hashOID = SBConstants.__Global.GetOIDByHashAlgorithm(FHashAlgorithm);
			if (hashOID == null || hashOID.Length == 0)
				return ERROR_UNSUPPORTED_ALGORITHM;
			byte[] input = ReadInput(InStream, InCount);
			TElPKCS7Message msg = new TElPKCS7Message();
			try
			{
				if (msg.LoadFromBuffer(input) != 0 || msg.ContentType != TSBPKCS7ContentType.ctSignedData)
				{
					FErrorInfo = "Not a signed message";
					return ERROR_INVALID_FORMAT;
				}
				TElPKCS7SignedData sd = msg.SignedData;
				if (sd.SignerCount == 0)
				{
					FErrorInfo = "The message holds no signature";
					return ERROR_INVALID_FORMAT;
				}
				DateTime signingTime = FSigningTime == DateTime.MinValue ? DateTime.UtcNow : FSigningTime;
				int countersigners = 0;
				for (int c = 0; c < FCertStorage.Count; c++)
				{
					TElX509Certificate cert = FCertStorage[c];
					if (!cert.PrivateKeyExists)
						continue;
					if (SBX509.__Global.CertAlgorithmId(cert.PublicKeyAlgorithm) != SBConstants.__Global.SB_CERT_ALGORITHM_ID_RSA_ENCRYPTION)
						return ERROR_UNSUPPORTED_ALGORITHM;
					if (FIncludeCertificates)
						IncludeCertificate(sd, cert);
					for (int s = 0; s < sd.SignerCount; s++)
					{
						TElPKCS7Signer parent = sd.GetSigner(s);
						byte[] value = null;
						int err = MakeCountersignature(cert, parent.EncryptedDigest, hashOID, signingTime, ref value);
						if (err != 0)
							return err;
						AddAttribute(parent.UnauthenticatedAttributes, (byte[])SBConstants.__Global.SB_OID_COUNTER_SIGNATURE, value);
						parent.RecalculateAuthenticatedAttributes(true);
					}
					countersigners++;
				}
				if (countersigners == 0)
					return ERROR_NO_CERTIFICATE;
				byte[] encoded = null;
				if (!SaveMessage(msg, ref encoded))
					return ERROR_INTERNAL;
				OutStream.Write(encoded, 0, encoded.Length);
				return 0;
			}
			finally
			{
				object o = msg;
				SBUtils.__Global.FreeAndNil(ref o);
			}
		}

		/// <summary>The DER SignerInfo of cert countersigning the signature value Signed (the countersignature attribute's value).</summary>
		private int MakeCountersignature(TElX509Certificate cert, byte[] Signed, byte[] hashOID, DateTime signingTime, ref byte[] Value)
		{
			byte[] digest = CalculateDigest(Signed, 0, Signed != null ? Signed.Length : 0, FHashAlgorithm);
			if (digest == null || digest.Length == 0)
				return ERROR_INTERNAL;
			TElPKCS7Signer signer = new TElPKCS7Signer();
			SBASN1Tree.TElASN1ConstrainedTag tag = SBASN1Tree.TElASN1ConstrainedTag.CreateInstance();
			try
			{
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
				// RFC 5652 11.4: messageDigest is required, contentType must not be present.
				TElPKCS7Attributes auth = signer.AuthenticatedAttributes;
				if (!CallerSetsAttribute((byte[])SBConstants.__Global.SB_OID_SIGNING_TIME))
				{
					if ((FSigningOptions & SO_FULL_TIMESTAMP) == SO_FULL_TIMESTAMP || signingTime.Year < 1950 || signingTime.Year >= 2050)
						AddAttribute(auth, (byte[])SBConstants.__Global.SB_OID_SIGNING_TIME,
							SBASN1.__Global.WritePrimitive(SBASN1Tree.__Global.SB_ASN1_GENERALIZEDTIME, SBUtils.__Global.BytesOfString(SBUtils.__Global.DateTimeToGeneralizedTime(signingTime))));
					else
						AddAttribute(auth, (byte[])SBConstants.__Global.SB_OID_SIGNING_TIME,
							SBASN1.__Global.WriteUTCTime(SBUtils.__Global.DateTimeToUTCTime(signingTime)));
				}
				AddAttribute(auth, (byte[])SBConstants.__Global.SB_OID_MESSAGE_DIGEST, SBASN1.__Global.WriteOctetString(digest));
				for (int i = 0; i < FAuthenticatedAttributes.Count; i++)
				{
					if (SBUtils.__Global.CompareContent(FAuthenticatedAttributes[i], (byte[])SBConstants.__Global.SB_OID_CONTENT_TYPE)
						|| SBUtils.__Global.CompareContent(FAuthenticatedAttributes[i], (byte[])SBConstants.__Global.SB_OID_MESSAGE_DIGEST))
						continue;
					for (int j = 0; j < FAuthenticatedAttributes.get_Values(i).Count; j++)
						AddAttribute(auth, FAuthenticatedAttributes[i], FAuthenticatedAttributes.get_Values(i)[j]);
				}
				signer.RecalculateAuthenticatedAttributes(true);
				byte[] attrs = signer.AuthenticatedAttributesPlain;
				byte[] attrsDigest = CalculateDigest(attrs, 0, attrs != null ? attrs.Length : 0, FHashAlgorithm);
				byte[] signature = null;
				if (FUsePSS ? !SignRSAPSS(cert, attrsDigest, digest.Length, ref signature) : !SignRSA(cert, attrsDigest, hashOID, ref signature))
					return ERROR_INTERNAL;
				signer.EncryptedDigest = signature;
				SBPKCS7.__Global.SaveSignerInfo(tag, signer);
				int size = 0;
				Value = null;
				tag.SaveToBuffer(ref Value, ref size);
				if (size <= 0 || !tag.SaveToBuffer(ref Value, ref size))
					return ERROR_INTERNAL;
				return 0;
			}
			finally
			{
				object o = tag;
				SBUtils.__Global.FreeAndNil(ref o);
				o = signer;
				SBUtils.__Global.FreeAndNil(ref o);
			}
		}
	}
}
