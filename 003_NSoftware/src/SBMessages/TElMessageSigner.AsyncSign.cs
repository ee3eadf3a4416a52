using System;
using System.IO;

using SBPKCS7;
using SBPKCS7Utils;
using SBX509;
using SBDC;
using SBDCSec;

namespace SBMessages
{
	/// <summary>
	/// Asynchronous (remote) signing and time-stamping of the message signer. InitiateAsyncSign writes a
	/// pre-signature and returns a DC state that asks a signing service either for a raw PKCS#1 signature
	/// over the digest of the signed attributes (asmPKCS1) or for a whole PKCS#7 message over the content
	/// digest (asmPKCS7); CompleteAsyncSign puts the service's answer into the pre-signature. The state
	/// carries the caller's additional data packed with an identifier of the pending signature, in the
	/// form the CMS signature uses (an unsigned attribute of the pending SignerInfo holds the same id).
	/// </summary>
	public partial class TElMessageSigner
	{
		private const int ERROR_BAD_ASYNC_STATE = 131073;
		private const int ERROR_BAD_ASYNC_DATA = 131074;

		/// <summary>InitiateAsyncSign with the default service parameters, asking for a PKCS#1 signature.</summary>
		public int InitiateAsyncSign(byte[] InBuffer, int InStartIndex, int InSize, ref byte[] OutBuffer, int OutStartIndex, ref int OutSize, bool Detached, ref TElDCAsyncState State)
		{
			return InitiateAsyncSign(InBuffer, InStartIndex, InSize, ref OutBuffer, OutStartIndex, ref OutSize, Detached, null, TSBDCAsyncSignMethod.asmPKCS1, SBUtils.__Global.EmptyArray(), ref State);
		}

		/// <summary>
		/// Starts a remote signature of InSize octets of InBuffer. The pre-signature goes to OutBuffer at
		/// OutStartIndex (with OutSize too small: OutSize is set to the size needed plus ExtraSpace and 8196
		/// is returned); State receives the request for the signing service. 0 on success.
		/// </summary>
		public int InitiateAsyncSign(byte[] InBuffer, int InStartIndex, int InSize, ref byte[] OutBuffer, int OutStartIndex, ref int OutSize, bool Detached,
			TElDCParameters DCPars, TSBDCAsyncSignMethod AsyncSignMethod, byte[] AdditionalData, ref TElDCAsyncState State)
		{
			SBUtils.__Global.CheckLicenseKey();
			FErrorInfo = "";
			if (FSignatureType != TSBMessageSignatureType.mstPublicKey)
				return ERROR_UNSUPPORTED_ALGORITHM;
			byte[] hashOID = SBConstants.__Global.GetOIDByHashAlgorithm(FHashAlgorithm);
			if (hashOID == null || hashOID.Length == 0)
				return ERROR_UNSUPPORTED_ALGORITHM;
			byte[] input = SBUtils.__Global.CloneArray(InBuffer, InStartIndex, InSize);
			byte[] digest = FInputIsHash ? SBUtils.__Global.CloneArray(input) : CalculateDigest(input, 0, input.Length, FHashAlgorithm);
			if (digest == null || digest.Length == 0)
				return ERROR_INTERNAL;
			DateTime signingTime = FSigningTime == DateTime.MinValue ? DateTime.UtcNow : FSigningTime;
			byte[] sigID = SBUtils.__Global.BytesOfString(SBUtils.__Global.GenerateGUID());
			byte[] customData = SBCMS.TElCMSSignature.EncodeAsyncData(sigID, AdditionalData ?? SBUtils.__Global.EmptyArray());
			string transactionID = null;
			TElDCAsyncState newState;
			TElPKCS7Message msg = new TElPKCS7Message();
			try
			{
				msg.ContentType = TSBPKCS7ContentType.ctSignedData;
				msg.UseUndefSize = FUseUndefSize;
				TElPKCS7SignedData sd = msg.SignedData;
				sd.Version = 1;
				sd.ContentType = SBUtils.__Global.CloneArray(FContentType);
				if (!Detached && !FInputIsHash)
					sd.SetContent(SBUtils.__Global.CloneArray(input));
				if (AsyncSignMethod == TSBDCAsyncSignMethod.asmPKCS7)
				{
					// The service makes the whole message over the content digest; the pre-signature
					// holds the content (if any) and no SignerInfo, the completion replaces it.
					SBDCDef.TElDCPKCS7SignParameters pars = new SBDCDef.TElDCPKCS7SignParameters();
					try
					{
						pars.IncludeCertsToSgnData = FIncludeCertificates;
						pars.IncludeCertChain = FIncludeChain;
						pars.InsertMessageDigests = true;
						pars.InsertSigningTime = true;
						pars.InsertContentType = true;
						pars.UseGeneralizedTimeFormat = (FSigningOptions & SO_FULL_TIMESTAMP) == SO_FULL_TIMESTAMP;
						pars.IgnoreTimestampFailure = (FSigningOptions & SO_IGNORE_TIMESTAMP_FAILURE) == SO_IGNORE_TIMESTAMP_FAILURE;
						pars.Timestamp = false;
						pars.SigningTime = signingTime;
						pars.ContentType = SBUtils.__Global.CloneArray(FContentType);
						pars.UseUndefSize = FUseUndefSize;
						pars.UsePSS = FUsePSS;
						// The service inserts contentType and messageDigest itself (the latter over Source); a
						// messageDigest the caller set (a precomputed digest it signs) becomes the Source.
						byte[] source = digest;
						for (int i = 0; i < FAuthenticatedAttributes.Count; i++)
						{
							byte[] oid = FAuthenticatedAttributes[i];
							if (SBUtils.__Global.CompareContent(oid, (byte[])SBConstants.__Global.SB_OID_MESSAGE_DIGEST))
							{
								if (FAuthenticatedAttributes.get_Values(i).Count > 0)
								{
									int tag;
									byte[] given = SBASN1Tree.__Global.UnformatAttributeValue(FAuthenticatedAttributes.get_Values(i)[0], out tag);
									if (given != null && given.Length > 0)
										source = given;
								}
								continue;
							}
							if (SBUtils.__Global.CompareContent(oid, (byte[])SBConstants.__Global.SB_OID_CONTENT_TYPE))
								continue;
							for (int j = 0; j < FAuthenticatedAttributes.get_Values(i).Count; j++)
								AddAttribute(pars.CustomSignedAttributes, oid, FAuthenticatedAttributes.get_Values(i)[j]);
						}
						FUnauthenticatedAttributes.Copy(pars.CustomUnsignedAttributes);
						newState = SBDCDef.__Global.DefaultDCRequestFactory().CreatePKCS7SignRequest("MainOperation", source, FHashAlgorithm, pars, customData, DCPars, ref transactionID);
					}
					finally
					{
						object o = pars;
						SBUtils.__Global.FreeAndNil(ref o);
					}
				}
				else
				{
					// The SignerInfo is made here with its signed attributes; the service signs their
					// digest (PKCS#1) and names the signing certificate in its answer. A certificate
					// of CertStorage, if set, gives the issuer fields now.
					TElX509Certificate cert = null;
					if (FCertStorage != null && FCertStorage.Count > 0)
					{
						for (int c = 0; c < FCertStorage.Count && cert == null; c++)
							if (FCertStorage[c].PrivateKeyExists)
								cert = FCertStorage[c];
						if (cert == null)
							cert = FCertStorage[0];
					}
					TElPKCS7Signer signer = sd.GetSigner(sd.AddSigner());
					signer.Version = 1;
					signer.Issuer.IssuerType = TSBPKCS7IssuerType.itIssuerAndSerialNumber;
					if (cert != null)
					{
						if (FIncludeCertificates)
							IncludeCertificate(sd, cert);
						signer.Issuer.Issuer.Assign(cert.IssuerRDN);
						signer.Issuer.SerialNumber = SBUtils.__Global.CloneArray(cert.SerialNumber);
					}
					signer.DigestAlgorithm = SBUtils.__Global.CloneArray(hashOID);
					SBDCDef.TElDCX509SignParameters pars = new SBDCDef.TElDCX509SignParameters();
					try
					{
						pars.UsePSS = FUsePSS;
						if (FUsePSS)
						{
							pars.SaltSize = digest.Length;
							pars.MGFAlgorithm = SBConstants.__Global.SB_ALGORITHM_MGF1;
							pars.TrailerField = 1;
							pars.FixedPSSParams = true;
							signer.DigestEncryptionAlgorithm = SBUtils.__Global.CloneArray((byte[])SBConstants.__Global.SB_OID_RSAPSS);
							signer.DigestEncryptionAlgorithmParams = SBPublicKeyCrypto.TElRSAKeyMaterial.MetaClass.Instance.WritePSSParams(FHashAlgorithm, digest.Length, SBConstants.__Global.SB_ALGORITHM_MGF1, 1);
						}
						else
							signer.DigestEncryptionAlgorithm = SignatureAlgorithmOID();
						FillSignedAttributes(signer.AuthenticatedAttributes, digest, signingTime);
						FUnauthenticatedAttributes.Copy(signer.UnauthenticatedAttributes);
						AddAttribute(signer.UnauthenticatedAttributes, (byte[])SBCMS.__Global.SB_OID_MIVAZO_PKI_CMS_ASYNCID,
							SBASN1Tree.__Global.FormatAttributeValue(19 /* PrintableString */, sigID));
						signer.RecalculateAuthenticatedAttributes(true);
						byte[] attrs = signer.AuthenticatedAttributesPlain;
						byte[] attrsDigest = CalculateDigest(attrs, 0, attrs != null ? attrs.Length : 0, FHashAlgorithm);
						newState = SBDCDef.__Global.DefaultDCRequestFactory().CreatePKCS1SignRequest("MainOperation", attrsDigest, FHashAlgorithm, pars, true, customData, DCPars, ref transactionID);
						// A zero value of the key's size stands in for the signature, so the pre-signature is
						// as long as the finished one (callers reserve room from its size); 2048 bits when the
						// key is not known yet.
						signer.EncryptedDigest = new byte[cert != null && cert.GetPublicKeySize() > 0 ? (cert.GetPublicKeySize() + 7) >> 3 : 256];
					}
					finally
					{
						object o = pars;
						SBUtils.__Global.FreeAndNil(ref o);
					}
				}
				byte[] encoded = null;
				if (!SaveMessage(msg, ref encoded))
				{
					object so = newState;
					SBUtils.__Global.FreeAndNil(ref so);
					return ERROR_INTERNAL;
				}
				State = newState;
				return CopyOut(encoded, ref OutBuffer, OutStartIndex, ref OutSize);
			}
			finally
			{
				object o = msg;
				SBUtils.__Global.FreeAndNil(ref o);
			}
		}

		/// <summary>
		/// Finishes a signature started with InitiateAsyncSign: PreSig is the pre-signature, State the
		/// state holding the service's answer. The finished message goes to OutBuffer (size rules as in
		/// InitiateAsyncSign). 0 on success; an error message of the service is returned with its code.
		/// </summary>
		public int CompleteAsyncSign(byte[] InBuffer, int InStartIndex, int InSize, ref byte[] OutBuffer, int OutStartIndex, ref int OutSize, TElDCAsyncState AsyncState)
		{
			SBUtils.__Global.CheckLicenseKey();
			FErrorInfo = "";
			if (AsyncState == null)
				return ERROR_BAD_ASYNC_STATE;
			bool pkcs1 = AsyncState.SubtypePresent("pkcs1sig");
			bool pkcs7 = AsyncState.SubtypePresent("pkcs7sig");
			if (SBStrUtils.__Global.LowerCase(AsyncState.StateType) != "standard" || (!pkcs1 && !pkcs7))
			{
				FErrorInfo = "Bad asynchronous state";
				return ERROR_BAD_ASYNC_STATE;
			}
			TElDCOperationResponseMessage response = null;
			for (int i = 0; i < AsyncState.Messages.Count; i++)
			{
				TElDCOperationResponseMessage r = AsyncState.Messages[i] as TElDCOperationResponseMessage;
				if (r != null && ((pkcs1 && r.Operation == TSBDCOperation.dcRawSign) || (pkcs7 && r.Operation == TSBDCOperation.dcPKCS7Sign)))
				{
					response = r;
					break;
				}
				TElDCErrorMessage e = AsyncState.Messages[i] as TElDCErrorMessage;
				if (e != null)
				{
					FErrorInfo = e.ErrorMessage;
					return e.Code != 0 ? e.Code : ERROR_BAD_ASYNC_DATA;
				}
			}
			byte[] data = SBDCDef.__Global.DefaultDCRequestFactory().ExtractAdditionalData(AsyncState);
			if (response == null || data == null || data.Length == 0 || response.OperationResult == null || response.OperationResult.Length == 0)
			{
				FErrorInfo = "Bad asynchronous data";
				return ERROR_BAD_ASYNC_DATA;
			}
			byte[] asyncID = null;
			byte[] userData = null;
			SBCMS.TElCMSSignature.DecodeAsyncData(data, ref asyncID, ref userData);
			TElPKCS7Message msg = new TElPKCS7Message();
			try
			{
				if (pkcs1)
				{
					byte[] preSig = SBUtils.__Global.CloneArray(InBuffer, InStartIndex, InSize);
					if (msg.LoadFromBuffer(preSig) != 0 || msg.ContentType != TSBPKCS7ContentType.ctSignedData)
					{
						FErrorInfo = "Bad pre-signature";
						return ERROR_BAD_ASYNC_DATA;
					}
					TElPKCS7SignedData sd = msg.SignedData;
					TElPKCS7Signer signer = null;
					for (int s = 0; s < sd.SignerCount && signer == null; s++)
					{
						TElPKCS7Attributes ua = sd.GetSigner(s).UnauthenticatedAttributes;
						for (int a = 0; a < ua.Count; a++)
						{
							if (!SBUtils.__Global.CompareContent(ua[a], (byte[])SBCMS.__Global.SB_OID_MIVAZO_PKI_CMS_ASYNCID) || ua.get_Values(a).Count == 0)
								continue;
							int tag;
							byte[] stored = SBASN1Tree.__Global.UnformatAttributeValue(ua.get_Values(a)[0], out tag);
							if (stored != null && stored.Length > 0 && SBUtils.__Global.CompareContent(stored, asyncID))
							{
								signer = sd.GetSigner(s);
								ua.Remove(a);
								break;
							}
						}
					}
					if (signer == null)
					{
						// The answer belongs to another pending signature.
						FErrorInfo = "Bad asynchronous data";
						return ERROR_BAD_ASYNC_DATA;
					}
					signer.EncryptedDigest = SBUtils.__Global.CloneArray(response.OperationResult);
					int err = TakeResponseCertificates(sd, signer, response);
					if (err != 0)
						return err;
					if (FTSPClient != null)
					{
						err = TimestampSignature(signer);
						if (err != 0 && (FSigningOptions & SO_IGNORE_TIMESTAMP_FAILURE) == 0)
							return err;
					}
				}
				else
				{
					// The service's answer is the whole message.
					if (msg.LoadFromBuffer(SBUtils.__Global.CloneArray(response.OperationResult)) != 0 || msg.ContentType != TSBPKCS7ContentType.ctSignedData)
					{
						FErrorInfo = "Bad asynchronous data";
						return ERROR_BAD_ASYNC_DATA;
					}
					if (FTSPClient != null)
					{
						for (int s = 0; s < msg.SignedData.SignerCount; s++)
						{
							int err = TimestampSignature(msg.SignedData.GetSigner(s));
							if (err != 0 && (FSigningOptions & SO_IGNORE_TIMESTAMP_FAILURE) == 0)
								return err;
						}
					}
				}
				byte[] encoded = null;
				if (!SaveMessage(msg, ref encoded))
					return ERROR_INTERNAL;
				return CopyOut(encoded, ref OutBuffer, OutStartIndex, ref OutSize);
			}
			finally
			{
				object o = msg;
				SBUtils.__Global.FreeAndNil(ref o);
				SBUtils.__Global.ReleaseArray(ref asyncID);
			}
		}

		/// <summary>The caller's additional data that InitiateAsyncSign packed into the state.</summary>
		public static byte[] ExtractAdditionalDataFromAsyncState(TElDCAsyncState State)
		{
			return SBCMS.TElCMSSignature.ExtractAdditionalDataFromAsyncState(State);
		}

		/// <summary>
		/// Time-stamps every signature of the signed message in InBuffer (RFC 3161 appendix A, through
		/// TSPClient) and writes the message to OutBuffer (size rules as in InitiateAsyncSign). 0 on success.
		/// </summary>
		public int Timestamp(byte[] InBuffer, int InStartIndex, int InSize, ref byte[] OutBuffer, int OutStartIndex, ref int OutSize)
		{
			SBUtils.__Global.CheckLicenseKey();
			FErrorInfo = "";
			if (FTSPClient == null)
			{
				FErrorInfo = "No TSP client";
				return ERROR_TIMESTAMP_FAILED;
			}
			TElPKCS7Message msg = new TElPKCS7Message();
			try
			{
				if (msg.LoadFromBuffer(SBUtils.__Global.CloneArray(InBuffer, InStartIndex, InSize)) != 0 || msg.ContentType != TSBPKCS7ContentType.ctSignedData)
				{
					FErrorInfo = "Not a signed message";
					return ERROR_INTERNAL;
				}
				if (msg.SignedData.SignerCount == 0)
					return ERROR_NO_CERTIFICATE;
				for (int s = 0; s < msg.SignedData.SignerCount; s++)
				{
					int err = TimestampSignature(msg.SignedData.GetSigner(s));
					if (err != 0)
						return err;
				}
				byte[] encoded = null;
				if (!SaveMessage(msg, ref encoded))
					return ERROR_INTERNAL;
				return CopyOut(encoded, ref OutBuffer, OutStartIndex, ref OutSize);
			}
			finally
			{
				object o = msg;
				SBUtils.__Global.FreeAndNil(ref o);
			}
		}

		/// <summary>Stream form of InitiateAsyncSign (PKCS#1 request): InCount octets of InStream (0: to its end).</summary>
		public int InitiateAsyncSign(Stream InStream, Stream OutStream, bool Detached, TElDCParameters DCPars, byte[] AdditionalData, ref TElDCAsyncState State, long InCount = 0)
		{
			byte[] input = ReadInput(InStream, InCount);
			byte[] output = null;
			int size = 0;
			int err = InitiateAsyncSign(input, 0, input.Length, ref output, 0, ref size, Detached, DCPars, TSBDCAsyncSignMethod.asmPKCS1, AdditionalData, ref State);
			if (err == ERROR_BUFFER_TOO_SMALL)
			{
				output = new byte[size];
				err = InitiateAsyncSign(input, 0, input.Length, ref output, 0, ref size, Detached, DCPars, TSBDCAsyncSignMethod.asmPKCS1, AdditionalData, ref State);
			}
			if (err == 0)
				OutStream.Write(output, 0, size);
			return err;
		}

		/// <summary>Stream form of CompleteAsyncSign: the pre-signature is read from InStream.</summary>
		public int CompleteAsyncSign(Stream InStream, Stream OutStream, TElDCAsyncState AsyncState, long InCount = 0)
		{
			byte[] input = ReadInput(InStream, InCount);
			byte[] output = null;
			int size = 0;
			int err = CompleteAsyncSign(input, 0, input.Length, ref output, 0, ref size, AsyncState);
			if (err == ERROR_BUFFER_TOO_SMALL)
			{
				output = new byte[size];
				err = CompleteAsyncSign(input, 0, input.Length, ref output, 0, ref size, AsyncState);
			}
			if (err == 0)
				OutStream.Write(output, 0, size);
			return err;
		}

		/// <summary>Stream form of Timestamp.</summary>
		public int Timestamp(Stream InStream, Stream OutStream, long InCount = 0)
		{
			byte[] input = ReadInput(InStream, InCount);
			byte[] output = null;
			int size = 0;
			int err = Timestamp(input, 0, input.Length, ref output, 0, ref size);
			if (err == ERROR_BUFFER_TOO_SMALL)
			{
				output = new byte[size];
				err = Timestamp(input, 0, input.Length, ref output, 0, ref size);
			}
			if (err == 0)
				OutStream.Write(output, 0, size);
			return err;
		}

		/// <summary>
		/// contentType, signingTime and messageDigest (unless the caller's AuthenticatedAttributes hold
		/// them already: a caller that signs a precomputed digest puts its own messageDigest there), then
		/// the caller's attributes.
		/// </summary>
		private void FillSignedAttributes(TElPKCS7Attributes auth, byte[] digest, DateTime signingTime)
		{
			if (!HasAttribute(FAuthenticatedAttributes, (byte[])SBConstants.__Global.SB_OID_CONTENT_TYPE))
				AddAttribute(auth, (byte[])SBConstants.__Global.SB_OID_CONTENT_TYPE, SBASN1.__Global.WriteOID(FContentType));
			if (!HasAttribute(FAuthenticatedAttributes, (byte[])SBConstants.__Global.SB_OID_SIGNING_TIME))
			{
				if ((FSigningOptions & SO_FULL_TIMESTAMP) == SO_FULL_TIMESTAMP || signingTime.Year < 1950 || signingTime.Year >= 2050)
					AddAttribute(auth, (byte[])SBConstants.__Global.SB_OID_SIGNING_TIME,
						SBASN1.__Global.WritePrimitive(SBASN1Tree.__Global.SB_ASN1_GENERALIZEDTIME, SBUtils.__Global.BytesOfString(SBUtils.__Global.DateTimeToGeneralizedTime(signingTime))));
				else
					AddAttribute(auth, (byte[])SBConstants.__Global.SB_OID_SIGNING_TIME,
						SBASN1.__Global.WriteUTCTime(SBUtils.__Global.DateTimeToUTCTime(signingTime)));
			}
			if (!HasAttribute(FAuthenticatedAttributes, (byte[])SBConstants.__Global.SB_OID_MESSAGE_DIGEST))
				AddAttribute(auth, (byte[])SBConstants.__Global.SB_OID_MESSAGE_DIGEST, SBASN1.__Global.WriteOctetString(digest));
			for (int i = 0; i < FAuthenticatedAttributes.Count; i++)
				for (int j = 0; j < FAuthenticatedAttributes.get_Values(i).Count; j++)
					AddAttribute(auth, FAuthenticatedAttributes[i], FAuthenticatedAttributes.get_Values(i)[j]);
		}

		private static bool HasAttribute(TElPKCS7Attributes Attrs, byte[] OID)
		{
			for (int i = 0; i < Attrs.Count; i++)
				if (SBUtils.__Global.CompareContent(Attrs[i], OID))
					return true;
			return false;
		}

		/// <summary>
		/// The signing certificate the service named gives the issuer fields (and is included with
		/// IncludeCertificates, the others it sent with IncludeChain); without one the issuer fields set
		/// at initiation must stand, else the first certificate of the message gives them.
		/// </summary>
		private int TakeResponseCertificates(TElPKCS7SignedData sd, TElPKCS7Signer signer, TElDCOperationResponseMessage response)
		{
			TElX509Certificate signing = null;
			for (int i = 0; i < response.KeysRDN.Count; i++)
			{
				byte[] oid = response.KeysRDN.get_OIDs(i);
				bool isSigning = SBUtils.__Global.CompareContent(oid, (byte[])SBDCPKIConstants.__Global.SB_OID_DC_SIGNING_CERTIFICATE);
				bool isOther = SBUtils.__Global.CompareContent(oid, (byte[])SBDCPKIConstants.__Global.SB_OID_DC_CERTIFICATE);
				if (!isSigning && !isOther)
					continue;
				TElX509Certificate cert = new TElX509Certificate(null);
				byte[] der = response.KeysRDN.GetValues(i);
				cert.LoadFromBuffer(der, 0, der.Length);
				if (isSigning && signing == null)
				{
					signing = cert;
					if (FIncludeCertificates && sd.Certificates.IndexOf(cert) < 0)
						sd.Certificates.Add(cert, true);
				}
				else if (FIncludeCertificates && FIncludeChain && sd.Certificates.IndexOf(cert) < 0)
					sd.Certificates.Add(cert, true);
			}
			if (signing != null)
			{
				signer.Issuer.IssuerType = TSBPKCS7IssuerType.itIssuerAndSerialNumber;
				signer.Issuer.Issuer.Assign(signing.IssuerRDN);
				signer.Issuer.SerialNumber = SBUtils.__Global.CloneArray(signing.SerialNumber);
				return 0;
			}
			if (signer.Issuer.SerialNumber != null && signer.Issuer.SerialNumber.Length > 0)
				return 0;
			if (sd.Certificates.Count > 0)
			{
				signer.Issuer.Issuer.Assign(sd.Certificates[0].IssuerRDN);
				signer.Issuer.SerialNumber = SBUtils.__Global.CloneArray(sd.Certificates[0].SerialNumber);
				return 0;
			}
			FErrorInfo = "No signing certificate available";
			return ERROR_NO_CERTIFICATE;
		}

		private static bool SaveMessage(TElPKCS7Message msg, ref byte[] encoded)
		{
			int size = 0;
			msg.SaveToBuffer(ref encoded, ref size);
			SBUtils.__Global.SetLength(ref encoded, size);
			if (!msg.SaveToBuffer(ref encoded, ref size))
				return false;
			SBUtils.__Global.SetLength(ref encoded, size);
			return true;
		}

		private int CopyOut(byte[] encoded, ref byte[] OutBuffer, int OutStartIndex, ref int OutSize)
		{
			int size = encoded.Length;
			if (OutSize < size || OutBuffer == null || OutBuffer.Length - OutStartIndex < size)
			{
				OutSize = size + FExtraSpace;
				return ERROR_BUFFER_TOO_SMALL;
			}
			Array.Copy(encoded, 0, OutBuffer, OutStartIndex, size);
			OutSize = size;
			return 0;
		}

		private static byte[] ReadInput(Stream InStream, long InCount)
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
			return data.ToArray();
		}
	}
}
