/*
 * Produces and checks JSON Web Signatures in compact form (header.payload.signature) and in JSON
 * form, for a single key or for every key in a key set. Signing resolves the algorithm, writes it
 * into a copy of the header, base64url-encodes header and payload, and signs "header.payload" by
 * dispatching on the algorithm family to RSA, ECDSA or HMAC helpers. Validation parses the input,
 * finds candidate keys by kid, algorithm key type and bit size, verifies through the matching
 * helper, then copies the decoded headers, algorithm and payload back into the object's state. The
 * FEncoded* fields carry intermediate strings between these steps and are released by each public
 * entry point before it returns.
 */
#pragma warning disable 1591

using System;

using SBConstants;
using SBDumper;
using SBPublicKeyCrypto;
using SBJSON;
using SBStrUtils;

namespace SBJWCrypto
{
	/// <summary>
	/// JSON Web Signature
	/// </summary>
	public class TElJWSignature : TElJWCryptoBase
	{
		/// <summary>
		/// Algorithm to sign with; jwsalUnknown means resolve it from the header or key. After a
		/// validation it holds the algorithm that was read.
		/// </summary>
		protected internal TSBJWSignAlgorithm FAlgorithm;
		/// <summary>
		/// When true, signing leaves the payload out of the output; validation sets it when the
		/// parsed payload is empty and then takes the payload from FData.
		/// </summary>
		protected internal bool FDetachedContent;
		/// <summary>
		/// One header object per signature, used by multi-key signing and filled by validation of a
		/// JSON input with more than one signature.
		/// </summary>
		protected internal TElJsonArray FProtectedHeaders;
		protected internal TElJsonArray FUnprotectedHeaders;
		/// <summary>
		/// When false, an input whose algorithm is "none" makes validation throw; when true, it
		/// yields jwvrNotSigned and counts as success.
		/// </summary>
		protected internal bool FAcceptNotSigned;
		/// <summary>
		/// Per-signature outcomes of the last Validate call; null until one has run.
		/// </summary>
		protected internal TSBJWValidationResult[] FResults;
		/// <summary>
		/// Algorithm of the signature most recently checked in multi-signature mode; ValidateJSON
		/// compares the collected values to set FAlgorithm.
		/// </summary>
		protected internal TSBJWSignAlgorithm FActualAlgorithm;
		/// <summary>
		/// Base64url text of the protected header, payload and signature, shared between Sign or
		/// parsing and the routines that build or check the signing input.
		/// </summary>
		protected internal string FEncodedHeader;
		protected internal string FEncodedPayload;
		protected internal string FEncodedSignature;

		/// <summary>
		/// Maps one outcome to pass or fail: success passes, not-signed passes only when
		/// FAcceptNotSigned is set, and every other value fails.
		/// </summary>
		protected internal bool IsValidationSuccess(TSBJWValidationResult AResult) 
		{
			bool result;

			switch ( AResult ) 
			{
				case TSBJWValidationResult.jwvrSuccess : 
				{
					result = true;
					break;
				}
				case TSBJWValidationResult.jwvrNotSigned : 
				{
					result = FAcceptNotSigned;
					break;
				}
				default: 
				{
					result = false;
					break;
				}
			}

			return result;
		}
		
		
		/// <summary>
		/// Passes when the array is non-empty and at least one entry passes. For example
		/// [jwvrFailure, jwvrSuccess] passes, while a null or empty array fails.
		/// </summary>
		protected internal bool IsValidationSuccess(TSBJWValidationResult[] Results) 
		{
			int i;
			bool result = (Results != null ? Results.Length : 0) > 0;

			if (result) 
			{
				result = false;

				if (Results != null)
					for (i = 0; i < Results.Length; i++)
						if (IsValidationSuccess(Results[i])) 
						{
							result = true;
							break;
						}
			}

			return result;
		}


		/// <summary>
		/// Copies the given array's contents into the owned array rather than keeping the caller's
		/// reference.
		/// </summary>
		protected internal void SetProtectedHeaders(SBJSON.TElJsonArray Value)
		{
			FProtectedHeaders.Assign(Value);
		}


		protected internal void SetUnprotectedHeadersHeaders(SBJSON.TElJsonArray Value)
		{
			FUnprotectedHeaders.Assign(Value);
		}


		/// <summary>
		/// Fills FEncodedHeader, FEncodedPayload and FEncodedSignature. ProtectedHeader is copied
		/// so the caller's object is left unchanged, while UnprotectedHeader is written to
		/// directly, so callers pass a copy.
		/// </summary>
		protected internal void Sign(TElJsonObject ProtectedHeader, TElJsonObject UnprotectedHeader, TElJWKey Key)
		{
			TElJsonObject lHeader = new TElJsonObject();
			string lS = null;
			
			try
			{
				lHeader.Assign(ProtectedHeader);

				// Algorithm resolution order: the configured FAlgorithm, then an "alg" already in
				// the headers, then the key's own algorithm, and finally "none".
				TSBJWSignAlgorithm lAlg = FAlgorithm;

				if (lAlg == TSBJWSignAlgorithm.jwsalUnknown)
					lAlg = __Global.ParseSignAlgorithm(GetStringValueFromHeaders(lHeader, UnprotectedHeader, null, false, "alg", SBStrUtils.__Global.EmptyString));

				if (lAlg == TSBJWSignAlgorithm.jwsalUnknown && Key != null)
					lAlg = Key.GetSignAlgorithm();

				if (lAlg == TSBJWSignAlgorithm.jwsalUnknown)
					lAlg = TSBJWSignAlgorithm.jwsalNone;

				// The resolved name is written before and again after UpdateHeadersFromKey, so
				// that whatever that call writes, "alg" ends up as the resolved value.
				SetStringValueInHeaders(lHeader, UnprotectedHeader, null, "alg", __Global.SSignAlgorithmValues[(int)(lAlg)]);
				
				UpdateHeadersFromKey(lHeader, UnprotectedHeader, null, Key);

				SetStringValueInHeaders(lHeader, UnprotectedHeader, null, "alg", __Global.SSignAlgorithmValues[(int)(lAlg)]);
				
				// An empty header encodes to an empty string, so the signing input then begins
				// with the dot.
				if (lHeader.Count > 0)
					FEncodedHeader = __Global.Base64UrlEncode(lHeader.Write());
				else
					FEncodedHeader = SBStrUtils.__Global.EmptyString;

				FEncodedPayload = __Global.Base64UrlEncodeBytes(FData);
				lS = FEncodedHeader + "." + FEncodedPayload;
				// The signing input is the two base64url parts joined by a dot, for example
				// "eyJhbGciOi..." + "." + "SGVsbG8".
				FEncodedSignature = SignCalc(lS, lAlg, Key);
			}
			finally
			{
				SBUtils.__Global.ReleaseString(ref lS);
				object lObj = lHeader;
				SBUtils.__Global.FreeAndNil(ref lObj);
				lHeader = null;
			}
		}


		/// <summary>
		/// Converts the signing input to bytes, dispatches by algorithm family and returns the raw
		/// signature as base64url text. For "none" it returns an empty string and does not touch
		/// the key.
		/// </summary>
		protected internal string SignCalc(string SigningInput, TSBJWSignAlgorithm Algorithm, TElJWKey Key)
		{
			string result;
			byte[] lSigned = null;

			if (Algorithm != TSBJWSignAlgorithm.jwsalNone) 
			{
				byte[] lB = SBUtils.__Global.BytesOfString(SigningInput);
				
				try
				{
					switch (Algorithm) 
					{
						case TSBJWSignAlgorithm.jwsalRS256 :
						case TSBJWSignAlgorithm.jwsalRS384 :
						case TSBJWSignAlgorithm.jwsalRS512 :
						case TSBJWSignAlgorithm.jwsalPS256 :
						case TSBJWSignAlgorithm.jwsalPS384 :
						case TSBJWSignAlgorithm.jwsalPS512 :
						{
							lSigned = SignCalcRSASSA(lB, Algorithm, Key);
							break;
						}
						case TSBJWSignAlgorithm.jwsalES256 :
						case TSBJWSignAlgorithm.jwsalES384 :
						case TSBJWSignAlgorithm.jwsalES512 :
						case TSBJWSignAlgorithm.jwsalBP256R1 :
						case TSBJWSignAlgorithm.jwsalBP384R1 :
						case TSBJWSignAlgorithm.jwsalBP512R1 :
						{
							lSigned = SignCalcECDSA(lB, Algorithm, Key);
							break;
						}
						case TSBJWSignAlgorithm.jwsalHS256 :
						case TSBJWSignAlgorithm.jwsalHS384 :
						case TSBJWSignAlgorithm.jwsalHS512 :
						{
							lSigned = SignCalcHMACSHA(lB, Algorithm, Key);
							break;
						}
					}
				}
				finally
				{
					SBUtils.__Global.ReleaseArray(ref lB);
				}

				// The signature is first standard Base64 and then converted to the URL-safe
				// alphabet that the compact and JSON forms use.
				result = SBEncoding.__Global.Base64ToBase64Url(SBEncoding.__Global.Base64EncodeArray(lSigned, false));
				SBUtils.__Global.ReleaseArray(ref lSigned);
			}
			else
				result = SBStrUtils.__Global.EmptyString;

			return result;
		}


		/// <summary>
		/// Loads the key as private material (second argument false) into EC key material and signs
		/// with the hash chosen by SetupECDSA.
		/// </summary>
		protected internal byte[] SignCalcECDSA(byte[] SigningInput, TSBJWSignAlgorithm Algorithm, TElJWKey Key)
		{
			int lLen;
			object lObj;
			TElECKeyMaterial lKeyMaterial = new TElECKeyMaterial(GetCPM(), null);

			byte[] result = null;
			try
			{
				Key.SaveToKeyMaterial(lKeyMaterial, false);

				TElECDSAPublicKeyCrypto lSigner = new TElECDSAPublicKeyCrypto(SBConstants.__Global.SB_OID_ECDSA_PLAIN_SHA256, null);
				try
				{
					lSigner.KeyMaterial = lKeyMaterial;

					SetupECDSA(lSigner, Algorithm);

					// The first SignDetached call, made with an empty buffer and a zero length,
					// reports the needed size in lLen; the buffer is then sized, signed into, and
					// trimmed to the length the second call reports.
					lLen = 0;
					SBUtils.__Global.SetLength(ref result, 0);
					lSigner.SignDetached(SigningInput, 0, (SigningInput != null ? SigningInput.Length : 0), ref result, 0, ref lLen);
					SBUtils.__Global.SetLength(ref result, lLen);
					lSigner.SignDetached(SigningInput, 0, (SigningInput != null ? SigningInput.Length : 0), ref result, 0, ref lLen);
					SBUtils.__Global.SetLength(ref result, lLen);
				}
				finally
				{
					lObj = lSigner;
					SBUtils.__Global.FreeAndNil(ref lObj);
					lSigner = null;
				}
			}
			finally
			{
				lObj = lKeyMaterial;
				SBUtils.__Global.FreeAndNil(ref lObj);
				lKeyMaterial = null;
			}


			return result;
		}


		/// <summary>
		/// Selects a numeric HMAC identifier per HS variant; any other algorithm falls back to the
		/// HS256 value. The key's raw KeyValue bytes are the HMAC secret.
		/// </summary>
		protected internal byte[] SignCalcHMACSHA(byte[] SigningInput, TSBJWSignAlgorithm Algorithm, TElJWKey Key)
		{
			int lAlg;
			
			switch (Algorithm) 
			{
				case TSBJWSignAlgorithm.jwsalHS256 :
				{
					lAlg = 29443;
					break;
				}
				case TSBJWSignAlgorithm.jwsalHS384 :
				{
					lAlg = 29444;
					break;
				}
				case TSBJWSignAlgorithm.jwsalHS512 :
				{
					lAlg = 29445;
					break;
				}
				default:
				{
					lAlg = 29443;
					break;
				}
			}

			byte[] result = CalcHMACSHA(lAlg, Key.KeyValue, SigningInput);

			return result;
		}


		/// <summary>
		/// Same two-pass sizing as the ECDSA path, with RSA key material and the padding settings
		/// chosen by SetupRSASSA.
		/// </summary>
		protected internal byte[] SignCalcRSASSA(byte[] SigningInput, TSBJWSignAlgorithm Algorithm, TElJWKey Key)
		{
			int lLen;
			object lObj;
			TElRSAKeyMaterial lKeyMaterial = new TElRSAKeyMaterial(GetCPM(), null);

			byte[] result = null;
			try
			{
				Key.SaveToKeyMaterial(lKeyMaterial, false);
				
				TElRSAPublicKeyCrypto lSigner = new TElRSAPublicKeyCrypto(GetCPM(), null);
				try
				{
					lSigner.KeyMaterial = lKeyMaterial;

					SetupRSASSA(lSigner, Algorithm);

					lLen = 0;
					SBUtils.__Global.SetLength(ref result, 0);
					lSigner.SignDetached(SigningInput, 0, (SigningInput != null ? SigningInput.Length : 0), ref result, 0, ref lLen);
					SBUtils.__Global.SetLength(ref result, lLen);
					
					lSigner.SignDetached(SigningInput, 0, (SigningInput != null ? SigningInput.Length : 0), ref result, 0, ref lLen);
					SBUtils.__Global.SetLength(ref result, lLen);
				}
				finally
				{
					lObj = lSigner;
					SBUtils.__Global.FreeAndNil(ref lObj);
					lSigner = null;
				}
			}
			finally
			{
				lObj = lKeyMaterial;
				SBUtils.__Global.FreeAndNil(ref lObj);
				lKeyMaterial = null;
			}


			return result;
		}


		/// <summary>
		/// ES and BP variants of the same size share a digest: 256 to SHA-256, 384 to SHA-384, 512
		/// to SHA-512. Other algorithms leave the crypto object as it is.
		/// </summary>
		protected internal static void SetupECDSA(TElECDSAPublicKeyCrypto Crypto, TSBJWSignAlgorithm Algorithm)
		{
			switch (Algorithm) 
			{
				case TSBJWSignAlgorithm.jwsalES256 :
				case TSBJWSignAlgorithm.jwsalBP256R1 :
				{
					Crypto.HashAlgorithm = SBConstants.__Global.SB_ALGORITHM_DGST_SHA256;
					break;
				}
				case TSBJWSignAlgorithm.jwsalES384 :
				case TSBJWSignAlgorithm.jwsalBP384R1 :
				{
					Crypto.HashAlgorithm = SBConstants.__Global.SB_ALGORITHM_DGST_SHA384;
					break;
				}
				case TSBJWSignAlgorithm.jwsalES512 :
				case TSBJWSignAlgorithm.jwsalBP512R1 :
				{
					Crypto.HashAlgorithm = SBConstants.__Global.SB_ALGORITHM_DGST_SHA512;
					break;
				}
			}
		}


		/// <summary>
		/// Sets the digest from the size suffix, then the padding: RS uses PKCS#1 with no MGF,
		/// while PS uses PSS with a salt whose size equals the digest output in bytes, 32, 48 or
		/// 64.
		/// </summary>
		protected internal static void SetupRSASSA(TElRSAPublicKeyCrypto Crypto, TSBJWSignAlgorithm Algorithm)
		{
			switch (Algorithm) 
			{
				case TSBJWSignAlgorithm.jwsalRS256 :
				case TSBJWSignAlgorithm.jwsalPS256 :
				{
					Crypto.HashAlgorithm = SBConstants.__Global.SB_ALGORITHM_DGST_SHA256;
					break;
				}
				case TSBJWSignAlgorithm.jwsalRS384 :
				case TSBJWSignAlgorithm.jwsalPS384 :
				{
					Crypto.HashAlgorithm = SBConstants.__Global.SB_ALGORITHM_DGST_SHA384;
					break;
				}
				case TSBJWSignAlgorithm.jwsalRS512 :
				case TSBJWSignAlgorithm.jwsalPS512 :
				{
					Crypto.HashAlgorithm = SBConstants.__Global.SB_ALGORITHM_DGST_SHA512;
					break;
				}
			}

			switch (Algorithm) 
			{
				case TSBJWSignAlgorithm.jwsalRS256 :
				case TSBJWSignAlgorithm.jwsalRS384 :
				case TSBJWSignAlgorithm.jwsalRS512 :
				{
					Crypto.CryptoType = TSBRSAPublicKeyCryptoType.rsapktPKCS1;
					Crypto.MGFAlgorithm = 0;
					break;
				}
				case TSBJWSignAlgorithm.jwsalPS256 :
				case TSBJWSignAlgorithm.jwsalPS384 :
				case TSBJWSignAlgorithm.jwsalPS512 :
				{
					Crypto.CryptoType = TSBRSAPublicKeyCryptoType.rsapktPSS;

					switch (Algorithm) 
					{
						case TSBJWSignAlgorithm.jwsalPS256 :
						{
							Crypto.MGFAlgorithm = 516;
							Crypto.SaltSize = 32;
							break;
						}
						case TSBJWSignAlgorithm.jwsalPS384 :
						{
							Crypto.MGFAlgorithm = 517;
							Crypto.SaltSize = 48;
							break;
						}
						case TSBJWSignAlgorithm.jwsalPS512 :
						{
							Crypto.MGFAlgorithm = 518;
							Crypto.SaltSize = 64;
							break;
						}
					}
					break;
				}
			}
		}


		/// <summary>
		/// Verifies the signing input with the helper for the algorithm's family and maps the
		/// library result to a JWS result through the VerificationResults table indexed by the
		/// enum's ordinal. Algorithms with no case, which includes "none", map from pkvrSuccess.
		/// </summary>
		protected internal TSBJWValidationResult ValidateCalc(string SigningInput, byte[] Signature, TSBJWSignAlgorithm Algorithm, TElJWKey Key)
		{
			byte[] lB = SBUtils.__Global.BytesOfString(SigningInput);
			TSBPublicKeyVerificationResult lResult;
			
			try
			{
				switch (Algorithm) 
				{
					case TSBJWSignAlgorithm.jwsalRS256 :
					case TSBJWSignAlgorithm.jwsalRS384 :
					case TSBJWSignAlgorithm.jwsalRS512 :
					case TSBJWSignAlgorithm.jwsalPS256 :
					case TSBJWSignAlgorithm.jwsalPS384 :
					case TSBJWSignAlgorithm.jwsalPS512 :
					{
						lResult = ValidateCalcRSASSA(lB, Signature, Algorithm, Key);
						break;
					}
					case TSBJWSignAlgorithm.jwsalES256 :
					case TSBJWSignAlgorithm.jwsalES384 :
					case TSBJWSignAlgorithm.jwsalES512 :
					case TSBJWSignAlgorithm.jwsalBP256R1 :
					case TSBJWSignAlgorithm.jwsalBP384R1 :
					case TSBJWSignAlgorithm.jwsalBP512R1 :
					{
						lResult = ValidateCalcECDSA(lB, Signature, Algorithm, Key);
						break;
					}
					case TSBJWSignAlgorithm.jwsalHS256 :
					case TSBJWSignAlgorithm.jwsalHS384 :
					case TSBJWSignAlgorithm.jwsalHS512 :
					{
						lResult = ValidateCalcHMACSHA(lB, Signature, Algorithm, Key);
						break;
					}
					default:
					{
						lResult = TSBPublicKeyVerificationResult.pkvrSuccess;
						break;
					}
				}
			}
			finally
			{
				SBUtils.__Global.ReleaseArray(ref lB);
			}

			return __Global.VerificationResults[(int)(lResult)];
		}


		/// <summary>
		/// Loads the key as public material (second argument true) and checks the signature with
		/// the digest chosen by SetupECDSA.
		/// </summary>
		protected internal TSBPublicKeyVerificationResult ValidateCalcECDSA(byte[] SigningInput, byte[] Signature, TSBJWSignAlgorithm Algorithm, TElJWKey Key)
		{
			TElECDSAPublicKeyCrypto lVerifier;
			object lObj;
			TElECKeyMaterial lKeyMaterial = new TElECKeyMaterial(GetCPM(), null);

			TSBPublicKeyVerificationResult result;
			try
			{
				Key.SaveToKeyMaterial(lKeyMaterial, true);

				lVerifier = new TElECDSAPublicKeyCrypto(SBConstants.__Global.SB_OID_ECDSA_PLAIN_SHA256, GetCPM(), null);
				try
				{
					lVerifier.KeyMaterial = lKeyMaterial;

					SetupECDSA(lVerifier, Algorithm);

					result = lVerifier.VerifyDetached(SigningInput, 0, (SigningInput != null ? SigningInput.Length : 0), Signature, 0, (Signature != null ? Signature.Length : 0));
				}
				finally
				{
					lObj = lVerifier;
					SBUtils.__Global.FreeAndNil(ref lObj);
					lVerifier = null;
				}
			}
			finally
			{
				lObj = lKeyMaterial;
				SBUtils.__Global.FreeAndNil(ref lObj);
				lKeyMaterial = null;
			}


			return result;
		}


		/// <summary>
		/// Recomputes the HMAC over the signing input and compares it whole against the supplied
		/// signature; any difference in length or content gives pkvrInvalidSignature.
		/// </summary>
		protected internal TSBPublicKeyVerificationResult ValidateCalcHMACSHA(byte[] SigningInput, byte[] Signature, TSBJWSignAlgorithm Algorithm, TElJWKey Key)
		{
			byte[] lSig = SignCalcHMACSHA(SigningInput, Algorithm, Key);

			TSBPublicKeyVerificationResult result;

			if (SBUtils.__Global.CompareArrays(Signature, lSig) == 0) 
			{
				result = TSBPublicKeyVerificationResult.pkvrSuccess;
			}
			else 
			{
				result = TSBPublicKeyVerificationResult.pkvrInvalidSignature;
			}

			return result;
		}
		
		
		/// <summary>
		/// Public-key RSA check with the same PKCS#1 or PSS settings the signing path uses for that
		/// algorithm.
		/// </summary>
		protected internal TSBPublicKeyVerificationResult ValidateCalcRSASSA(byte[] SigningInput, byte[] Signature, TSBJWSignAlgorithm Algorithm, TElJWKey Key)
		{
			TElRSAPublicKeyCrypto lVerifier;
			object lObj;
			TElRSAKeyMaterial lKeyMaterial = new TElRSAKeyMaterial(GetCPM(), null);

			TSBPublicKeyVerificationResult result;
			try
			{
				Key.SaveToKeyMaterial(lKeyMaterial, true);
				
				lVerifier = new TElRSAPublicKeyCrypto(GetCPM(), null);
				try
				{
					lVerifier.KeyMaterial = lKeyMaterial;

					SetupRSASSA(lVerifier, Algorithm);

					result = lVerifier.VerifyDetached(SigningInput, 0, (SigningInput != null ? SigningInput.Length : 0), Signature, 0, (Signature != null ? Signature.Length : 0));
				}
				finally
				{
					lObj = lVerifier;
					SBUtils.__Global.FreeAndNil(ref lObj);
					lVerifier = null;
				}
			}
			finally
			{
				lObj = lKeyMaterial;
				SBUtils.__Global.FreeAndNil(ref lObj);
				lKeyMaterial = null;
			}


			return result;
		}


		/// <summary>
		/// Splits compact text on dots into header, payload and the rest. Empty tokens are kept, so
		/// detached "h..s" gives an empty payload; any further dots stay inside the signature part.
		/// </summary>
		protected internal TSBJWValidationResult[] ValidateCompact(string Source, TElJWKey Key, TElJWKeySet KeySet)
		{
			byte[] lS;
			SBStringList.TElStringTokenizer lST;
			TSBJWValidationResult[] result = new TSBJWValidationResult[1];

			result[0] = TSBJWValidationResult.jwvrFailure;

			lST = new SBStringList.TElStringTokenizer();
			try
			{
				lST.Delimiters = ".";
				lST.TrimSpaces = true;
				lST.ReturnEmptyTokens = true;
				lST.SourceString = Source;
			
				// Fewer than three parts means the input is not compact JWS, so parsing stops with
				// an error.
				if (!(lST.GetNext(ref FEncodedHeader) && lST.GetNext(ref FEncodedPayload) && lST.GetRest(ref FEncodedSignature)))
					throw new EElJWCryptoError("Invalid compact encoded signed JSON");

				// An empty signature part, as produced for "none", becomes an empty byte array
				// rather than being base64-decoded.
				if (SBStrUtils.__Global.StringIsEmpty(FEncodedSignature))
					lS = SBUtils.__Global.EmptyArray();
				else
					lS = SBEncoding.__Global.Base64DecodeArray(SBEncoding.__Global.Base64UrlToBase64(FEncodedSignature));

				// The compact form has no unprotected header and only one signature, so null is
				// passed for the header arrays and ValidateParsed updates the single-header state.
				result[0] = ValidateParsed(lS, null, Key, KeySet, null, null);

				SBUtils.__Global.ReleaseArray(ref lS);
				SBUtils.__Global.ReleaseString(ref FEncodedHeader);
				SBUtils.__Global.ReleaseString(ref FEncodedPayload);
				SBUtils.__Global.ReleaseString(ref FEncodedSignature);
				return result;
			}
			finally
			{
				object lObj = lST;
				SBUtils.__Global.FreeAndNil(ref lObj);
				lST = null;
			}
		}
		
		
		/// <summary>
		/// Handles both JSON layouts: a "signatures" array for the general form, or a flattened
		/// object that holds "protected", "header" and "signature" itself. The shared "payload" is
		/// read once at the top level.
		/// </summary>
		protected internal TSBJWValidationResult[] ValidateJSON(TElJsonObject Source, TElJWKey Key, TElJWKeySet KeySet)
		{
			int i;
			object lObj;
			TElJsonArray lSignatures, lOldProtHdrs, lOldUnprotHdrs;
			TSBJWSignAlgorithm[] lAlgList = new TSBJWSignAlgorithm[0];

			TSBJWValidationResult[] result = new TSBJWValidationResult[0];

			FEncodedPayload = __Global.GetJSONValueIfExists(Source, "payload", SBStrUtils.__Global.EmptyString);
			lSignatures = Source.GetArrayIfExists("signatures");

			if (lSignatures != null) 
			{
				// With several signatures, each is checked in turn while its headers are collected
				// into temporary arrays and its algorithm into lAlgList, so the object's state is
				// replaced only if at least one passes.
				if (lSignatures.Length > 1) 
				{
					lObj = result;
					SBUtils.__Global.SetLength(ref lObj, lSignatures.Length);
					result = (TSBJWValidationResult[])lObj;
					lObj = lAlgList;
					SBUtils.__Global.SetLength(ref lObj, lSignatures.Length);
					lAlgList = (TSBJWSignAlgorithm[])lObj;

					lOldProtHdrs = new TElJsonArray();
					try
					{
						lOldUnprotHdrs = new TElJsonArray();

						try
						{
							for (i = 0; i <= lSignatures.Length - 1; i++)
							{
								result[i] = ValidateParsedJSON(lSignatures.GetObject(i), Key, KeySet, lOldProtHdrs, lOldUnprotHdrs);
								lAlgList[i] = FActualAlgorithm;
							}

							if (IsValidationSuccess(result)) 
							{
								// FActualAlgorithm still holds the last signature's algorithm, so
								// the loop reports Unknown unless all agree; for example RS256,
								// RS256, ES256 gives jwsalUnknown.
								for (i = 0; i <= lSignatures.Length - 1; i++)
									if (lAlgList[i] != FActualAlgorithm) 
									{
										FActualAlgorithm = TSBJWSignAlgorithm.jwsalUnknown;
										break;
									}

								FAlgorithm = FActualAlgorithm;
									
								// The single-header objects are cleared and the per-signature
								// arrays take the collected headers, matching the layout
								// SignToJSON(KeySet) reads from.
								FProtectedHeader.Clear();
								FProtectedHeaders.Assign(lOldProtHdrs);

								FUnprotectedHeader.Clear();
								FUnprotectedHeaders.Assign(lOldUnprotHdrs);
							}
						}
						finally
						{
							lObj = lOldUnprotHdrs;
							SBUtils.__Global.FreeAndNil(ref lObj);
							lOldUnprotHdrs = null;
						}
					}
					finally
					{
						lObj = lOldProtHdrs;
						SBUtils.__Global.FreeAndNil(ref lObj);
						lOldProtHdrs = null;
					}
				}
				else
				{
					lObj = result;
					SBUtils.__Global.SetLength(ref lObj, 1);
					result = (TSBJWValidationResult[])lObj;
					// A one-entry array is handled like the flattened form, and GetObject(0) is
					// used directly with no length check.
					result[0] = ValidateParsedJSON(lSignatures.GetObject(0), Key, KeySet, null, null);
				}
			}
			else
			{
				lObj = result;
				SBUtils.__Global.SetLength(ref lObj, 1);
				result = (TSBJWValidationResult[])lObj;
				result[0] = ValidateParsedJSON(Source, Key, KeySet, null, null);
			}

			SBUtils.__Global.ReleaseString(ref FEncodedPayload);
			return result;
		}
		
		
		/// <summary>
		/// Decodes the protected header, reads "alg" and "kid", finds keys and verifies the
		/// signature. It then stores the headers either in the per-signature arrays (when both
		/// arrays are given) or in the single-header fields, and decodes the payload into FData
		/// unless it is detached.
		/// </summary>
		protected internal TSBJWValidationResult ValidateParsed(byte[] Signature, TElJsonObject UnprotectedHeader, TElJWKey Key, TElJWKeySet KeySet, TElJsonArray ProtectedHeaders, TElJsonArray UnprotectedHeaders)
		{
			int lKeyNum;
			string lKid;
			TElJWKey lK, lKeyFound;
			TElJsonObject lH;
			TSBJWSignAlgorithm lAlg;

			TSBJWValidationResult result = TSBJWValidationResult.jwvrFailure;

			if (!SBStrUtils.__Global.StringIsEmpty(FEncodedHeader)) 
			{
				try
				{
					lH = __Global.GetJSONObject(TElJsonEntity.Read(__Global.Base64UrlDecode(FEncodedHeader)), true);
				}
				catch (Exception rExc)
				{
					// The parse failure is logged to the dumper when one is active, then reported
					// as an EElJWCryptoError so callers see one error type.
					if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlNone)
						SBDumper.__Global.Dumper.WriteException(TSBDumperDetailLevel.ddlError, InternalObjectID, "Base", "SBJWCrypto", "TElJWSignature", "ValidateParsed", rExc);

					throw new EElJWCryptoError("Invalid encoded JSON signing/encryption header");
				}
			}
			else
				lH = new TElJsonObject();

			try
			{
				lAlg = __Global.ParseSignAlgorithm(GetStringValueFromHeaders(lH, UnprotectedHeader, null, true, "alg", SBStrUtils.__Global.EmptyString));

				// An algorithm name that cannot be parsed, including a missing "alg", is an error,
				// not a failed result.
				if (lAlg == TSBJWSignAlgorithm.jwsalUnknown)
					throw new EElJWCryptoError("Unknown signing algorithm");

				if (lAlg != TSBJWSignAlgorithm.jwsalNone) 
				{
					lKid = GetStringValueFromHeaders(lH, UnprotectedHeader, null, false, "kid", SBStrUtils.__Global.EmptyString);

					// An empty payload means detached content, so the signing input is rebuilt
					// from the data already held in FData.
					if (SBStrUtils.__Global.StringIsEmpty(FEncodedPayload)) 
					{
						FDetachedContent = true;
						FEncodedPayload = __Global.Base64UrlEncodeBytes(FData);
					}
					else
						FDetachedContent = false;

					lK = Key;
					lKeyNum = 0;

					// Key search. Without a key set there is one attempt. With a key set, a failed
					// check first drops the explicit key, so the next call searches only the set,
					// and after that steps lKeyNum through its matches. The loop ends on the first
					// pass or when no further key is found.
					while (true) 
					{
						lKeyFound = GetKey(lKid, __Global.SignAlgKeys[((int)lAlg)], __Global.SignAlgBits[((int)lAlg)], lKeyNum, lK, KeySet);

						if (lKeyFound != null) 
						{
							result = ValidateCalc(FEncodedHeader + "." + FEncodedPayload, Signature, lAlg, lKeyFound);

							if (IsValidationSuccess(result))
								break;
							
							if (KeySet != null) 
							{
								if (lK == null) 
								{
									lKeyNum++;
								}
								else 
								{
									lK = null;
								}
							}
						}
						else 
						{
							// No key found at index zero gives jwvrKeyNotFound; once some keys
							// were tried, the last failure result is kept.
							if (lKeyNum == 0)
								result = TSBJWValidationResult.jwvrKeyNotFound;

							break;
						}

						if (KeySet == null)
							break;
					}
				}
				else 
				{
					if (!FAcceptNotSigned)
						throw new EElJWCryptoError("Signing algorithm \"none\" does not allowed");

					result = TSBJWValidationResult.jwvrNotSigned;
				}

				// Multi-signature mode keeps clones of each signature's headers, so the temporary
				// lH freed below does not invalidate them.
				if (ProtectedHeaders != null && UnprotectedHeaders != null) 
				{
					FActualAlgorithm = lAlg;
					ProtectedHeaders.Append(lH.Clone());

					if (UnprotectedHeader != null) 
					{
						UnprotectedHeaders.Append((TElJsonEntity)UnprotectedHeader.Clone());
					}
					else 
					{
						UnprotectedHeaders.Append(new TElJsonObject());
					}
				}
				else 
				{
					// Single-signature mode copies the parsed headers into the object and clears
					// the per-signature arrays so no stale entries remain.
					FAlgorithm = lAlg;
					FProtectedHeader.Assign(lH);
					
					if (UnprotectedHeader != null) 
					{
						FUnprotectedHeader.Assign(UnprotectedHeader);
					}
					else 
					{
						FUnprotectedHeader.Clear();
					}
					
					FProtectedHeaders.Clear();
					FUnprotectedHeaders.Clear();
				}

				// For attached content the decoded payload replaces FData; detached content leaves
				// the caller-supplied data untouched.
				if (!FDetachedContent)
					FData = SBEncoding.__Global.Base64DecodeArray(SBEncoding.__Global.Base64UrlToBase64(FEncodedPayload));
			}
			finally
			{
				object lObj = lH;
				SBUtils.__Global.FreeAndNil(ref lObj);
				lH = null;
			}

			return result;
		}
		
		
		/// <summary>
		/// Pulls "protected", the base64url "signature" and the optional "header" object from one
		/// signature entry and passes them to ValidateParsed.
		/// </summary>
		protected internal TSBJWValidationResult ValidateParsedJSON(TElJsonObject Source, TElJWKey Key, TElJWKeySet KeySet, TElJsonArray ProtectedHeaders, TElJsonArray UnprotectedHeaders)
		{
			FEncodedHeader = __Global.GetJSONValueIfExists(Source, "protected", SBStrUtils.__Global.EmptyString);
			byte[] lSig = __Global.GetJSONByteArrayUrl(Source, "signature", false);
			TElJsonObject lHdr = Source.GetObjectIfExists("header");

			TSBJWValidationResult result = ValidateParsed(lSig, lHdr, Key, KeySet, ProtectedHeaders, UnprotectedHeaders);

			SBUtils.__Global.ReleaseArray(ref lSig);
			SBUtils.__Global.ReleaseString(ref FEncodedHeader);
			return result;
		}


		/// <summary>
		/// Any '{' in the text marks it as JSON; otherwise it is parsed as compact dot-separated
		/// text.
		/// </summary>
		protected internal TSBJWValidationResult[] ValidateString(string Source, TElJWKey Key, TElJWKeySet Keys)
		{
			TElJsonObject lJO;
			TSBJWValidationResult[] result;
			
			if (SBStrUtils.__Global.StringIndexOf(Source, '{') >= 0) 
			{
				lJO = __Global.GetJSONObject(TElJsonEntity.Read(Source), true);
				
				try
				{
					result = ValidateJSON(lJO, Key, Keys);
				}
				finally
				{
					object lObj = lJO;
					SBUtils.__Global.FreeAndNil(ref lObj);
					lJO = null;
				}
			}
			else 
			{
				result = ValidateCompact(Source, Key, Keys);
			}

			return result;
		}
		
		
		/// <summary>
		/// Signing defaults to resolving the algorithm from the header or key, and unsigned input
		/// is refused during validation until AcceptNotSigned is set.
		/// </summary>
		public TElJWSignature()
			: base()
		{
			FAlgorithm = TSBJWSignAlgorithm.jwsalUnknown;
			FProtectedHeaders = new TElJsonArray();
			FUnprotectedHeaders = new TElJsonArray();

			FAcceptNotSigned = false;
		}


		/// <summary>
		/// Frees the two owned header arrays before the base class cleanup.
		/// </summary>
		public override void Destroy()
		{
			object lObj = FProtectedHeaders;
			SBUtils.__Global.FreeAndNil(ref lObj);
			FProtectedHeaders = null;
			lObj = FUnprotectedHeaders;
			SBUtils.__Global.FreeAndNil(ref lObj);
			FUnprotectedHeaders = null;
			base.Destroy();
		}


		/// <summary>
		/// Signs with the protected header only, since the compact form cannot carry an unprotected
		/// one. Detached content gives "header..signature".
		/// </summary>
		public string SignToCompact(TElJWKey Key)
		{
			Sign(FProtectedHeader, null, Key);

			string result;

			if (FDetachedContent)
				result = FEncodedHeader + ".." + FEncodedSignature;
			else
				result = FEncodedHeader + "." + FEncodedPayload + "." + FEncodedSignature;

			SBUtils.__Global.ReleaseString(ref FEncodedHeader);
			SBUtils.__Global.ReleaseString(ref FEncodedPayload);
			SBUtils.__Global.ReleaseString(ref FEncodedSignature);

			return result;
		}


		/// <summary>
		/// Builds the flattened JSON form. A copy of FUnprotectedHeader becomes the "header"
		/// member, and empty members are left out.
		/// </summary>
		public TElJsonObject SignToJSON(TElJWKey Key)
		{
			TElJsonObject lH;
			object lObj;

			TElJsonObject result = new TElJsonObject();

			try
			{
				lH = new TElJsonObject();

				try
				{
					lH.Assign(FUnprotectedHeader);
					Sign(FProtectedHeader, lH, Key);
					
					// A detached payload is left out of the object, so the verifier must supply
					// the data.
					if (!FDetachedContent)
						result.SetStringValue("payload", FEncodedPayload);

					if (!SBStrUtils.__Global.StringIsEmpty(FEncodedHeader))
						result.SetStringValue("protected", FEncodedHeader);

					if (lH.Count > 0)
						result.SetObject("header", lH);

					if (!SBStrUtils.__Global.StringIsEmpty(FEncodedSignature))
						result.SetStringValue("signature", FEncodedSignature);
				}
				finally
				{
					lObj = lH;
					SBUtils.__Global.FreeAndNil(ref lObj);
					lH = null;
				}
			}
			catch
			{
				lObj = result;
				SBUtils.__Global.FreeAndNil(ref lObj);
				result = null;
				throw;
			}

			SBUtils.__Global.ReleaseString(ref FEncodedHeader);
			SBUtils.__Global.ReleaseString(ref FEncodedPayload);
			SBUtils.__Global.ReleaseString(ref FEncodedSignature);

			return result;
		}


		/// <summary>
		/// Builds the general JSON form with one "signatures" entry per key. An empty key set is
		/// refused before anything is allocated.
		/// </summary>
		public TElJsonObject SignToJSON(TElJWKeySet KeySet)
		{
			if (KeySet.Count == 0)
				throw new EElJWCryptoError("Cannot perform the operation with empty key set");

			TElJsonObject lEntry;
			TElJsonArray lSignatures;
			TElJsonObject lProtHeader, lUnprotHeader;
			object lObj;

			TElJsonObject result = new TElJsonObject();

			try
			{
				if (!FDetachedContent) 
				{
					FEncodedPayload = __Global.Base64UrlEncodeBytes(FData);
					result.SetStringValue("payload", FEncodedPayload);
				}

				lSignatures = new TElJsonArray();

				try
				{
					for (int i = 0; i <= KeySet.Count - 1; i++)
						{
							lEntry = new TElJsonObject();

							try
							{
								// Headers for signature i come from the per-signature arrays when
								// an object exists at that index, otherwise from the single
								// protected or unprotected header.
								if (i < FProtectedHeaders.Length)
									lProtHeader = FProtectedHeaders.GetObjectIfExists(i);
								else
									lProtHeader = null;

								if (lProtHeader == null)
									lProtHeader = FProtectedHeader;

								if (i < FUnprotectedHeaders.Length)
									lUnprotHeader = FUnprotectedHeaders.GetObjectIfExists(i);
								else
									lUnprotHeader = null;

								if (lUnprotHeader == null)
									lUnprotHeader = FUnprotectedHeader;

								lEntry.Assign(lUnprotHeader);
								Sign(lProtHeader, lEntry, KeySet.GetKey(i));

								TElJsonObject lSignature = new TElJsonObject();

								try
								{
									if (!SBStrUtils.__Global.StringIsEmpty(FEncodedHeader))
										lSignature.SetStringValue("protected", FEncodedHeader);

									if (lEntry.Count > 0)
										lSignature.SetObject("header", lEntry);

									if (!SBStrUtils.__Global.StringIsEmpty(FEncodedSignature))
										lSignature.SetStringValue("signature", FEncodedSignature);

									lSignatures.Append(lSignature);
								}
								catch
								{
									lObj = lSignature;
									SBUtils.__Global.FreeAndNil(ref lObj);
									lSignature = null;
									throw;
								}
							}
							finally
							{
								lObj = lEntry;
								SBUtils.__Global.FreeAndNil(ref lObj);
								lEntry = null;
							}

							// Per-signature strings are released after each entry, while
							// FEncodedPayload stays in use until every key has signed.
							SBUtils.__Global.ReleaseString(ref FEncodedHeader);
							SBUtils.__Global.ReleaseString(ref FEncodedSignature);
						}

					result.SetArray("signatures", lSignatures);
				}
				finally
				{
					lObj = lSignatures;
					SBUtils.__Global.FreeAndNil(ref lObj);
					lSignatures = null;
				}

				SBUtils.__Global.ReleaseString(ref FEncodedPayload);
			}
			catch
			{
				lObj = result;
				SBUtils.__Global.FreeAndNil(ref lObj);
				result = null;
				throw;
			}

			return result;
		}


		/// <summary>
		/// Convenience wrapper that serializes the flattened JSON object to text and frees it.
		/// </summary>
		public string SignToJSONString(TElJWKey Key)
		{
			TElJsonObject lJSON = SignToJSON(Key);

			try
			{
				return lJSON.GetText();
			}
			finally
			{
				object lObj = lJSON;
				SBUtils.__Global.FreeAndNil(ref lObj);
				lJSON = null;
			}
		}


		/// <summary>
		/// Same as the single-key wrapper but for the general form signed by every key in the set.
		/// </summary>
		public string SignToJSONString(TElJWKeySet KeySet)
		{
			TElJsonObject lJSON = SignToJSON(KeySet);

			try
			{
				return lJSON.GetText();
			}
			finally
			{
				object lObj = lJSON;
				SBUtils.__Global.FreeAndNil(ref lObj);
				lJSON = null;
			}
		}


		/// <summary>
		/// Stores the per-signature results in ValidationResults and returns true when at least one
		/// passes under the AcceptNotSigned rule.
		/// </summary>
		public bool Validate(string Source, TElJWKey Key)
		{
			FResults = ValidateString(Source, Key, null);

			bool result = IsValidationSuccess(FResults);
			return result;
		}


		public bool Validate(string Source, TElJWKeySet KeySet)
		{
			FResults = ValidateString(Source, null, KeySet);
			
			bool result = IsValidationSuccess(FResults);
			return result;
		}


		public bool Validate(TElJsonObject Source, TElJWKey Key)
		{
			FResults = ValidateJSON(Source, Key, null);
			
			bool result = IsValidationSuccess(FResults);
			return result;
		}


		public bool Validate(TElJsonObject Source, TElJWKeySet KeySet)
		{
			FResults = ValidateJSON(Source, null, KeySet);
			
			bool result = IsValidationSuccess(FResults);
			return result;
		}


		public byte[] Payload
		{
			get 
			{
				return GetData();
			}
			set
			{
				SetData(value);
			}
		}


		public TElJsonObject PayloadAsJSON
		{
			get 
			{
				return GetDataAsJSON();
			}
			set
			{
				SetDataAsJSON(value);
			}
		}


		public string PayloadAsString
		{
			get 
			{
				return GetDataAsString();
			}
			set
			{
				SetDataAsString(value);
			}
		}


		/// <summary>
		/// The getter returns the owned array itself; the setter copies contents through
		/// SetProtectedHeaders.
		/// </summary>
		public TElJsonArray ProtectedHeaders
		{
			get 
			{
				return FProtectedHeaders;
			}
			set
			{
				SetProtectedHeaders(value);
			}
		}


		public TElJsonArray UnprotectedHeaders
		{
			get 
			{
				return FUnprotectedHeaders;
			}
			set
			{
				SetUnprotectedHeadersHeaders(value);
			}
		}


		/// <summary>
		/// Filled by each Validate call, one entry per signature checked.
		/// </summary>
		public TSBJWValidationResult[] ValidationResults
		{
			get 
			{
				return FResults;
			}
		}


		public TSBJWSignAlgorithm Algorithm
		{
			get 
			{
				return FAlgorithm;
			}
			set
			{
				FAlgorithm = value;
			}
		}


		public bool DetachedContent
		{
			get 
			{
				return FDetachedContent;
			}
			set
			{
				FDetachedContent = value;
			}
		}


		public bool AcceptNotSigned
		{
			get 
			{
				return FAcceptNotSigned;
			}
			set
			{
				FAcceptNotSigned = value;
			}
		}
	}
}
