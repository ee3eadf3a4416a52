using System;
using SBCustomCrypto;
using SBHashFunction;
using SBKMIPAttributes;
using SBKMIPCommon;
using SBKMIPOperations;
using SBKMIPServer;
using SBPublicKeyCrypto;
using SBSymmetricCrypto;
using SBX509;
using static SBUtils.__Global;
using static SBKMIPCommon.__Global;
using K = SBKMIPConstants.__Global;
using A = SBConstants.__Global;

namespace SBKMIPBuiltInServer
{
	/// <summary>
	/// Hash, MAC, signature, random-number and validation operations of the built-in server. Hash,
	/// MAC and sign/verify may run in parts: Init Indicator starts an operation kept under a new
	/// correlation value (FSavingHashList / FSavingSignList), Final Indicator ends it.
	/// </summary>
	public partial class TElKMIPBuiltInServer
	{
		/// <summary>The hash a KMIP Digital Signature Algorithm uses (0 when it names none).</summary>
		protected internal static int KMIPSignatureHashAlgorithm(int DigitalSignatureAlgorithm)
		{
			switch (DigitalSignatureAlgorithm)
			{
				case K.SB_KMIP_DIGITAL_SIGNATURE_ALGORITHM_MD2_RSA: return K.SB_KMIP_HASHING_ALGORITHM_MD2;
				case K.SB_KMIP_DIGITAL_SIGNATURE_ALGORITHM_MD5_RSA: return K.SB_KMIP_HASHING_ALGORITHM_MD5;
				case K.SB_KMIP_DIGITAL_SIGNATURE_ALGORITHM_SHA1_RSA:
				case K.SB_KMIP_DIGITAL_SIGNATURE_ALGORITHM_DSA_SHA1:
				case K.SB_KMIP_DIGITAL_SIGNATURE_ALGORITHM_ECDSA_SHA1: return K.SB_KMIP_HASHING_ALGORITHM_SHA1;
				case K.SB_KMIP_DIGITAL_SIGNATURE_ALGORITHM_SHA224_RSA:
				case K.SB_KMIP_DIGITAL_SIGNATURE_ALGORITHM_DSA_SHA224:
				case K.SB_KMIP_DIGITAL_SIGNATURE_ALGORITHM_ECDSA_SHA224: return K.SB_KMIP_HASHING_ALGORITHM_SHA224;
				case K.SB_KMIP_DIGITAL_SIGNATURE_ALGORITHM_SHA256_RSA:
				case K.SB_KMIP_DIGITAL_SIGNATURE_ALGORITHM_DSA_SHA256:
				case K.SB_KMIP_DIGITAL_SIGNATURE_ALGORITHM_ECDSA_SHA256: return K.SB_KMIP_HASHING_ALGORITHM_SHA256;
				case K.SB_KMIP_DIGITAL_SIGNATURE_ALGORITHM_SHA384_RSA:
				case K.SB_KMIP_DIGITAL_SIGNATURE_ALGORITHM_ECDSA_SHA384: return K.SB_KMIP_HASHING_ALGORITHM_SHA384;
				case K.SB_KMIP_DIGITAL_SIGNATURE_ALGORITHM_SHA512_RSA:
				case K.SB_KMIP_DIGITAL_SIGNATURE_ALGORITHM_ECDSA_SHA512: return K.SB_KMIP_HASHING_ALGORITHM_SHA512;
				default: return 0;
			}
		}

		/// <summary>The library's HMAC algorithm for a KMIP HMAC Cryptographic Algorithm, or unknown.</summary>
		protected internal static int HMACAlgorithmFromKMIP(int KMIPAlgorithm)
		{
			int[] Candidates = new int[] { A.SB_ALGORITHM_MAC_HMACSHA1, A.SB_ALGORITHM_MAC_HMACSHA224, A.SB_ALGORITHM_MAC_HMACSHA256,
				A.SB_ALGORITHM_MAC_HMACSHA384, A.SB_ALGORITHM_MAC_HMACSHA512, A.SB_ALGORITHM_MAC_HMACMD5 };
			foreach (int C in Candidates)
				if (KMIPHMACAlgorithm(C) == KMIPAlgorithm)
					return C;
			return A.SB_ALGORITHM_UNKNOWN;
		}

		/// <summary>
		/// The checks every multi-part operation shares: a correlation value only without Init, Final
		/// only with one. Answers the failure itself.
		/// </summary>
		private bool CheckParts(TElKMIPRequestBatchItem Request, byte[] CorrelationValue, bool InitIndicator, bool FinalIndicator)
		{
			bool HasCorrelation = CorrelationValue != null && CorrelationValue.Length > 0;
			if ((HasCorrelation && InitIndicator) || (!HasCorrelation && FinalIndicator))
			{
				FailureResponse(Request.Operation, K.SB_KMIP_RESULT_REASON_INVALID_MESSAGE, "Incorrect parameters", Request.UniqueID, null);
				return false;
			}
			return true;
		}

		private static byte[] NewCorrelationValue()
		{
			return BytesOfString(SBRandom.__Global.SBRndString(10));
		}

		/// <summary>
		/// Runs one step of a hash-list operation (hash or MAC): a new function from Create, or the
		/// saved one of the correlation value. Returns false after answering a failure; Digest is set
		/// on the last step, CorrelationOut while parts remain.
		/// </summary>
		private bool HashStep(TElKMIPRequestBatchItem Request, byte[] CorrelationValue, bool InitIndicator, bool FinalIndicator, byte[] Data,
			Func<TElHashFunction> Create, ref byte[] Digest, ref byte[] CorrelationOut)
		{
			if (!CheckParts(Request, CorrelationValue, InitIndicator, FinalIndicator))
				return false;
			TElHashFunction H;
			int Saved = -1;
			if (CorrelationValue != null && CorrelationValue.Length > 0)
			{
				Saved = FSavingHashList.Find(CorrelationValue);
				if (Saved == -1)
				{
					FailureResponse(Request.Operation, K.SB_KMIP_RESULT_REASON_ITEM_NOT_FOUND, "No outstanding operation with the specified Correlation Value exists", Request.UniqueID, null);
					return false;
				}
				H = FSavingHashList[Saved];
			}
			else
			{
				H = Create();
				if (H == null)
					return false;
			}
			if (Data != null && Data.Length > 0)
				H.Update(Data, 0, Data.Length);
			if (InitIndicator)
			{
				CorrelationOut = NewCorrelationValue();
				FSavingHashList.Add(CorrelationOut, H);
			}
			else if (Saved != -1 && !FinalIndicator)
				CorrelationOut = CorrelationValue;
			else
			{
				Digest = H.Finish();
				if (Saved != -1)
					FSavingHashList.Remove(Saved);
			}
			return true;
		}

		protected internal override void DoHash(TElKMIPHashRequest RequestOperation, ref bool Success)
		{
			Success = false;
			byte[] Digest = null;
			byte[] Correlation = null;
			Func<TElHashFunction> Create = () =>
			{
				int Algorithm = (RequestOperation.CryptographicParameters != null) ? HashAlgorithmFromKMIP(RequestOperation.CryptographicParameters.HashingAlgorithm) : A.SB_ALGORITHM_UNKNOWN;
				if (Algorithm == A.SB_ALGORITHM_UNKNOWN)
				{
					FailureResponse(RequestOperation.Operation, K.SB_KMIP_RESULT_REASON_INVALID_FIELD, __Global.SIllegalHashAlgorithm, RequestOperation.UniqueID, null);
					return null;
				}
				return new TElHashFunction(Algorithm, (SBCryptoProv.TElCustomCryptoProvider)null);
			};
			try
			{
				if (!HashStep(RequestOperation, RequestOperation.CorrelationValue, RequestOperation.InitIndicator, RequestOperation.FinalIndicator, RequestOperation.Data, Create, ref Digest, ref Correlation))
					return;
			}
			catch (Exception E)
			{
				FailureResponse(RequestOperation.Operation, K.SB_KMIP_RESULT_REASON_CRYPTOGRAPHIC_FAILURE, E.Message, RequestOperation.UniqueID, null);
				return;
			}
			Hash(0, Digest, Correlation, RequestOperation.UniqueID, null, null);
			Success = true;
		}

		/// <summary>
		/// The HMAC function for a stored symmetric key that allows the given usage: algorithm from the
		/// request's parameters, else from the key's Cryptographic Algorithm.
		/// </summary>
		private TElHashFunction CreateMAC(TElKMIPRequestBatchItem Request, string UniqueIdentifier, TElKMIPCryptographicParameters Params, int Usage, ref string ID)
		{
			short Kind = 0;
			int Index = FindRequestObject(Request, UniqueIdentifier, true, ref ID, ref Kind);
			if (Index == -1)
				return null;
			if (Kind != TElKMIPObjectKinds.okKey || !(StoredKey(Index) is TElSymmetricKeyMaterial) || (ObjectIntegerAttribute(Kind, Index, "Cryptographic Usage Mask", 0) & Usage) == 0)
			{
				FailureResponse(Request.Operation, K.SB_KMIP_RESULT_REASON_PERMISSION_DENIED, "Object specified is not able to be used for MAC", Request.UniqueID, null);
				return null;
			}
			int Algorithm = HMACAlgorithmFromKMIP((Params != null && Params.CryptographicAlgorithm > 0) ? Params.CryptographicAlgorithm : ObjectIntegerAttribute(Kind, Index, "Cryptographic Algorithm", 0));
			if (Algorithm == A.SB_ALGORITHM_UNKNOWN)
			{
				FailureResponse(Request.Operation, K.SB_KMIP_RESULT_REASON_INVALID_FIELD, __Global.SIllegalHMACAlgorithm, Request.UniqueID, null);
				return null;
			}
			TElHMACKeyMaterial Key = new TElHMACKeyMaterial((SBCryptoProv.TElCustomCryptoProvider)null);
			Key.Key = ((TElSymmetricKeyMaterial)StoredKey(Index)).Key;
			return new TElHashFunction(Algorithm, Key);
		}

		/// <summary>The identifier a continued operation answers with (the request's, or the placeholder).</summary>
		private string ContinuedID(string UniqueIdentifier)
		{
			return (UniqueIdentifier == "" && FCanUseIDPlaceholder) ? FIDPlaceholder : UniqueIdentifier;
		}

		protected internal override void DoMAC(TElKMIPMACRequest RequestOperation, ref bool Success)
		{
			Success = false;
			string ID = ContinuedID(RequestOperation.UniqueIdentifier);
			byte[] Digest = null;
			byte[] Correlation = null;
			try
			{
				if (!HashStep(RequestOperation, RequestOperation.CorrelationValue, RequestOperation.InitIndicator, RequestOperation.FinalIndicator, RequestOperation.Data,
					() => CreateMAC(RequestOperation, RequestOperation.UniqueIdentifier, RequestOperation.CryptographicParameters, K.SB_KMIP_CRYPTOGRAPHIC_USAGE_MASK_MAC_GENERATE, ref ID),
					ref Digest, ref Correlation))
					return;
			}
			catch (Exception E)
			{
				FailureResponse(RequestOperation.Operation, K.SB_KMIP_RESULT_REASON_CRYPTOGRAPHIC_FAILURE, E.Message, RequestOperation.UniqueID, null);
				return;
			}
			MAC(0, ID, Digest, Correlation, RequestOperation.UniqueID, null, null);
			Success = true;
		}

		protected internal override void DoMACVerify(TElKMIPMACVerifyRequest RequestOperation, ref bool Success)
		{
			Success = false;
			string ID = ContinuedID(RequestOperation.UniqueIdentifier);
			byte[] Digest = null;
			byte[] Correlation = null;
			try
			{
				if (!HashStep(RequestOperation, RequestOperation.CorrelationValue, RequestOperation.InitIndicator, RequestOperation.FinalIndicator, RequestOperation.Data,
					() => CreateMAC(RequestOperation, RequestOperation.UniqueIdentifier, RequestOperation.CryptographicParameters, K.SB_KMIP_CRYPTOGRAPHIC_USAGE_MASK_MAC_VERIFY, ref ID),
					ref Digest, ref Correlation))
					return;
			}
			catch (Exception E)
			{
				FailureResponse(RequestOperation.Operation, K.SB_KMIP_RESULT_REASON_CRYPTOGRAPHIC_FAILURE, E.Message, RequestOperation.UniqueID, null);
				return;
			}
			int Validity = 0;
			if (Digest != null)
				Validity = CompareContent(Digest, RequestOperation.MacData) ? K.SB_KMIP_VALIDITY_INDICATOR_VALID : K.SB_KMIP_VALIDITY_INDICATOR_INVALID;
			MACVerify(0, ID, Validity, Correlation, RequestOperation.UniqueID, null, null);
			Success = true;
		}

		/// <summary>
		/// The public-key operation for a stored key of the given object type (a certificate's key
		/// for verification) and its hash function: hash from the parameters' digital signature
		/// algorithm, else their hashing algorithm, else SHA-256.
		/// </summary>
		private TElPublicKeyCrypto CreateSigner(TElKMIPRequestBatchItem Request, string UniqueIdentifier, TElKMIPCryptographicParameters Params, bool Signing, ref string ID, ref TElHashFunction Hash)
		{
			short Kind = 0;
			int Index = FindRequestObject(Request, UniqueIdentifier, true, ref ID, ref Kind);
			if (Index == -1)
				return null;
			int ObjectType = ObjectIntegerAttribute(Kind, Index, "Object Type", 0);
			int Usage = ObjectIntegerAttribute(Kind, Index, "Cryptographic Usage Mask", 0);
			TElPublicKeyMaterial Key = null;
			if (Kind == TElKMIPObjectKinds.okKey)
				Key = StoredKey(Index) as TElPublicKeyMaterial;
			else if (Kind == TElKMIPObjectKinds.okCertificate && !Signing)
				Key = FStorage[Index].KeyMaterial;
			bool TypeFits = Signing ? ObjectType == K.SB_KMIP_OBJECT_TYPE_PRIVATE_KEY : (ObjectType == K.SB_KMIP_OBJECT_TYPE_PUBLIC_KEY || ObjectType == K.SB_KMIP_OBJECT_TYPE_CERTIFICATE);
			int Needed = Signing ? K.SB_KMIP_CRYPTOGRAPHIC_USAGE_MASK_SIGN : K.SB_KMIP_CRYPTOGRAPHIC_USAGE_MASK_VERIFY;
			if (Key == null || !TypeFits || (Usage & Needed) == 0)
			{
				FailureResponse(Request.Operation, K.SB_KMIP_RESULT_REASON_PERMISSION_DENIED, Signing ? "Object specified is not able to be used for signing" : "Object specified is not able to be used for signature verification", Request.UniqueID, null);
				return null;
			}
			int Hashing = 0;
			if (Params != null)
			{
				Hashing = KMIPSignatureHashAlgorithm(Params.DigitalSignatureAlgorithm);
				if (Hashing == 0)
					Hashing = Params.HashingAlgorithm;
			}
			int HashAlgorithm = (Hashing > 0) ? HashAlgorithmFromKMIP(Hashing) : A.SB_ALGORITHM_DGST_SHA256;
			if (HashAlgorithm == A.SB_ALGORITHM_UNKNOWN)
			{
				FailureResponse(Request.Operation, K.SB_KMIP_RESULT_REASON_INVALID_FIELD, __Global.SIllegalHashAlgorithm, Request.UniqueID, null);
				return null;
			}
			TElPublicKeyCryptoFactory Factory = new TElPublicKeyCryptoFactory((SBCryptoProv.TElCustomCryptoProvider)null);
			TElPublicKeyCrypto Crypto;
			try
			{
				Crypto = Factory.CreateInstance(Key.Algorithm);
			}
			finally
			{
				object Tmp = Factory;
				FreeAndNil(ref Tmp);
			}
			if (Crypto == null)
			{
				FailureResponse(Request.Operation, K.SB_KMIP_RESULT_REASON_INVALID_FIELD, __Global.SIllegalCryptoAlgorithm, Request.UniqueID, null);
				return null;
			}
			Crypto.KeyMaterial = Key;
			Crypto.HashAlgorithm = HashAlgorithm;
			Crypto.InputIsHash = true;
			Hash = new TElHashFunction(HashAlgorithm, (SBCryptoProv.TElCustomCryptoProvider)null);
			return Crypto;
		}

		/// <summary>
		/// One step of a sign or verify operation over FSavingSignList; Digest is set on the last step,
		/// Crypto is the operation to finish with.
		/// </summary>
		private bool SignStep(TElKMIPRequestBatchItem Request, byte[] CorrelationValue, bool InitIndicator, bool FinalIndicator, byte[] Data,
			string UniqueIdentifier, TElKMIPCryptographicParameters Params, bool Signing, ref string ID, ref TElPublicKeyCrypto Crypto, ref byte[] Digest, ref byte[] CorrelationOut)
		{
			if (!CheckParts(Request, CorrelationValue, InitIndicator, FinalIndicator))
				return false;
			TElHashFunction H = null;
			int Saved = -1;
			if (CorrelationValue != null && CorrelationValue.Length > 0)
			{
				Saved = FSavingSignList.Find(CorrelationValue);
				if (Saved == -1)
				{
					FailureResponse(Request.Operation, K.SB_KMIP_RESULT_REASON_ITEM_NOT_FOUND, "No outstanding operation with the specified Correlation Value exists", Request.UniqueID, null);
					return false;
				}
				Crypto = (TElPublicKeyCrypto)FSavingSignList[Saved];
				H = FSavingSignList.get_Hashes(Saved);
			}
			else
			{
				Crypto = CreateSigner(Request, UniqueIdentifier, Params, Signing, ref ID, ref H);
				if (Crypto == null)
					return false;
			}
			if (Data != null && Data.Length > 0)
				H.Update(Data, 0, Data.Length);
			if (InitIndicator)
			{
				CorrelationOut = NewCorrelationValue();
				FSavingSignList.Add(CorrelationOut, Crypto, H);
			}
			else if (Saved != -1 && !FinalIndicator)
				CorrelationOut = CorrelationValue;
			else
			{
				Digest = H.Finish();
				if (Saved != -1)
					FSavingSignList.Remove(Saved);
			}
			return true;
		}

		protected internal override void DoSign(TElKMIPSignRequest RequestOperation, ref bool Success)
		{
			Success = false;
			string ID = ContinuedID(RequestOperation.UniqueIdentifier);
			TElPublicKeyCrypto Crypto = null;
			byte[] Digest = null;
			byte[] Correlation = null;
			byte[] Signature = null;
			try
			{
				if (!SignStep(RequestOperation, RequestOperation.CorrelationValue, RequestOperation.InitIndicator, RequestOperation.FinalIndicator, RequestOperation.Data,
					RequestOperation.UniqueIdentifier, RequestOperation.CryptographicParameters, true, ref ID, ref Crypto, ref Digest, ref Correlation))
					return;
				if (Digest != null)
				{
					int Size = 0;
					Crypto.SignDetached(Digest, 0, Digest.Length, ref Signature, 0, ref Size);
					Signature = new byte[Size];
					Crypto.SignDetached(Digest, 0, Digest.Length, ref Signature, 0, ref Size);
					SetLength(ref Signature, Size);
				}
			}
			catch (Exception E)
			{
				FailureResponse(RequestOperation.Operation, K.SB_KMIP_RESULT_REASON_CRYPTOGRAPHIC_FAILURE, E.Message, RequestOperation.UniqueID, null);
				return;
			}
			Sign(0, ID, Signature, Correlation, RequestOperation.UniqueID, null, null);
			Success = true;
		}

		protected internal override void DoSignatureVerify(TElKMIPSignatureVerifyRequest RequestOperation, ref bool Success)
		{
			Success = false;
			string ID = ContinuedID(RequestOperation.UniqueIdentifier);
			TElPublicKeyCrypto Crypto = null;
			byte[] Digest = null;
			byte[] Correlation = null;
			int Validity = 0;
			try
			{
				if (!SignStep(RequestOperation, RequestOperation.CorrelationValue, RequestOperation.InitIndicator, RequestOperation.FinalIndicator, RequestOperation.Data,
					RequestOperation.UniqueIdentifier, RequestOperation.CryptographicParameters, false, ref ID, ref Crypto, ref Digest, ref Correlation))
					return;
				if (Digest != null)
				{
					byte[] Sig = RequestOperation.SignatureData ?? new byte[0];
					Validity = (Crypto.VerifyDetached(Digest, 0, Digest.Length, Sig, 0, Sig.Length) == TSBPublicKeyVerificationResult.pkvrSuccess)
						? K.SB_KMIP_VALIDITY_INDICATOR_VALID : K.SB_KMIP_VALIDITY_INDICATOR_INVALID;
				}
			}
			catch (Exception E)
			{
				FailureResponse(RequestOperation.Operation, K.SB_KMIP_RESULT_REASON_CRYPTOGRAPHIC_FAILURE, E.Message, RequestOperation.UniqueID, null);
				return;
			}
			SignatureVerify(0, ID, Validity, null, Correlation, RequestOperation.UniqueID, null, null);
			Success = true;
		}

		protected internal override void DoRNGRetrieve(TElKMIPRNGRetrieveRequest RequestOperation, ref bool Success)
		{
			Success = false;
			if (RequestOperation.DataLength <= 0)
			{
				FailureResponse(RequestOperation.Operation, K.SB_KMIP_RESULT_REASON_INVALID_FIELD, "Data length is not set", RequestOperation.UniqueID, null);
				return;
			}
			byte[] Data = new byte[RequestOperation.DataLength];
			SBRandom.__Global.SBRndGenerate(Data, 0, Data.Length);
			RNGRetrieve(0, Data, RequestOperation.UniqueID, null, null);
			Success = true;
		}

		/// <summary>The seed is mixed into the library's generator; all of it is reported as taken.</summary>
		protected internal override void DoRNGSeed(TElKMIPRNGSeedRequest RequestOperation, ref bool Success)
		{
			Success = false;
			if (RequestOperation.Data == null || RequestOperation.Data.Length == 0)
			{
				FailureResponse(RequestOperation.Operation, K.SB_KMIP_RESULT_REASON_INVALID_FIELD, "Data is not set", RequestOperation.UniqueID, null);
				return;
			}
			SBRandom.__Global.SBRndSeed(RequestOperation.Data);
			RNGSeed(0, RequestOperation.Data.Length, RequestOperation.UniqueID, null, null);
			Success = true;
		}

		/// <summary>
		/// Validates the chain of the given certificates followed by the stored ones named: each within
		/// its validity at the Validity Date (now when unset) and signed by the next; the last one
		/// self-signed or signed by the CA certificate. A chain that ends elsewhere is Unknown.
		/// </summary>
		protected internal override void DoValidate(TElKMIPValidateRequest RequestOperation, ref bool Success)
		{
			Success = false;
			System.Collections.Generic.List<TElX509Certificate> Chain = new System.Collections.Generic.List<TElX509Certificate>();
			System.Collections.Generic.List<TElX509Certificate> Owned = new System.Collections.Generic.List<TElX509Certificate>();
			try
			{
				try
				{
					if (RequestOperation.Certificates != null)
						for (int i = 0; i < RequestOperation.Certificates.Count; i++)
						{
							TElX509Certificate C = new TElX509Certificate();
							Owned.Add(C);
							C.LoadFromBuffer(RequestOperation.Certificates[i].CertificateValue);
							Chain.Add(C);
						}
				}
				catch (Exception E)
				{
					FailureResponse(RequestOperation.Operation, K.SB_KMIP_RESULT_REASON_INVALID_FIELD, E.Message, RequestOperation.UniqueID, null);
					return;
				}
				for (int i = 0; i < RequestOperation.UniqueIdentifiersCount; i++)
				{
					short Kind = 0;
					int Index = FindObject(RequestOperation[i], ref Kind);
					if (Index == -1 || Kind != TElKMIPObjectKinds.okCertificate)
					{
						FailureResponse(RequestOperation.Operation, K.SB_KMIP_RESULT_REASON_ITEM_NOT_FOUND, "Object not found", RequestOperation.UniqueID, null);
						return;
					}
					Chain.Add(FStorage[Index]);
				}
				if (Chain.Count == 0)
				{
					FailureResponse(RequestOperation.Operation, K.SB_KMIP_RESULT_REASON_MISSING_DATA, "No certificates to validate", RequestOperation.UniqueID, null);
					return;
				}
				DateTime At = IsEmptyDateTime(RequestOperation.ValidityDate) ? DateTimeNow() : RequestOperation.ValidityDate;
				int Validity = K.SB_KMIP_VALIDITY_INDICATOR_VALID;
				for (int i = 0; i < Chain.Count && Validity == K.SB_KMIP_VALIDITY_INDICATOR_VALID; i++)
				{
					TElX509Certificate C = Chain[i];
					if (DateTimeAfter(C.ValidFrom, At) || DateTimeAfter(At, C.ValidTo))
						Validity = K.SB_KMIP_VALIDITY_INDICATOR_INVALID;
					else if (i + 1 < Chain.Count)
					{
						if (!C.ValidateWithCA(Chain[i + 1]))
							Validity = K.SB_KMIP_VALIDITY_INDICATOR_INVALID;
					}
					else if (C.SelfSigned)
					{
						if (!C.ValidateWithCA(C))
							Validity = K.SB_KMIP_VALIDITY_INDICATOR_INVALID;
					}
					else if (FCACertificate != null)
					{
						if (!C.ValidateWithCA(FCACertificate))
							Validity = K.SB_KMIP_VALIDITY_INDICATOR_INVALID;
					}
					else
						Validity = K.SB_KMIP_VALIDITY_INDICATOR_UNKNOWN;
				}
				Validate(0, Validity, RequestOperation.UniqueID, null, null);
				Success = true;
			}
			catch (Exception E)
			{
				FailureResponse(RequestOperation.Operation, K.SB_KMIP_RESULT_REASON_CRYPTOGRAPHIC_FAILURE, E.Message, RequestOperation.UniqueID, null);
			}
			finally
			{
				foreach (TElX509Certificate C in Owned)
				{
					object Tmp = C;
					FreeAndNil(ref Tmp);
				}
			}
		}
	}
}
