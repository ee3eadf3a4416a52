/*
 * Runs an encryption request against a stored key object and answers it either through Encrypt or
 * through FailureResponse. The method first resolves the identifier and checks the object's
 * archive state, usage mask and indicator flags. It then picks a cipher and its parameters,
 * encrypts the data and frees the cipher. For multi-part work, a request with InitIndicator saves
 * the cipher, IV and a random correlation value in FSavingEncryptList, and later requests find
 * them again by that value. Ciphertext builds up in the list's Datas until the request with
 * FinalIndicator returns all of it and removes the entry. Public-key objects use RSA and allow
 * only single-shot requests.
 */
namespace SBKMIPBuiltInServer {
	using System;
	
	using SBKMIP;
	using SBKMIPCommon;
	using SBUtils;
    using System.Numerics;
    using SBKMIPServer;
    using SBUniversalCertStorage;
	
	public partial class TElKMIPBuiltInServer : TElKMIPBaseServer {
		/// <summary>
		/// Success starts false and becomes true only on the last line, after a reply has been sent
		/// through Encrypt. Every early return sends a FailureResponse first and leaves Success
		/// false.
		/// </summary>
		protected internal override void DoEncrypt(SBKMIPOperations.TElKMIPEncryptRequest RequestOperation, ref bool Success) {
			// The request is logged only when a dumper exists and its level is not ddlNone. The
			// raw data is written at trace level, while the IV, correlation value and flags are
			// written at debug level.
			if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone)) {
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPBuiltInServer", "TElKMIPBuiltInServer", "DoEncrypt", "Execution of the request to perform an encryption operation on the provided data using a Managed Cryptographic Object as the key for the encryption operation");
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPBuiltInServer", "TElKMIPBuiltInServer", "DoEncrypt", "UniqueIdentifier: " + RequestOperation.UniqueIdentifier);
				SBKMIPAttributes.__Global.DumperKMIPCryptographicParameters(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPBuiltInServer", "TElKMIPBuiltInServer", "DoEncrypt", RequestOperation.CryptographicParameters);
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, InternalObjectID, "KMIPServer", "SBKMIPBuiltInServer", "TElKMIPBuiltInServer", "DoEncrypt", "Data:");
				SBDumper.__Global.Dumper.WriteBinary(SBDumper.TSBDumperDetailLevel.ddlTrace, InternalObjectID, "KMIPServer", "SBKMIPBuiltInServer", "TElKMIPBuiltInServer", "DoEncrypt", RequestOperation.Data, 0, (RequestOperation.Data != null) ? RequestOperation.Data.Length : 0);
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPBuiltInServer", "TElKMIPBuiltInServer", "DoEncrypt", "IV/Counter/Nonce:");
				SBDumper.__Global.Dumper.WriteBinary(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPBuiltInServer", "TElKMIPBuiltInServer", "DoEncrypt", RequestOperation.IVCounterNonce, 0, (RequestOperation.IVCounterNonce != null) ? RequestOperation.IVCounterNonce.Length : 0);
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPBuiltInServer", "TElKMIPBuiltInServer", "DoEncrypt", "Correlation Value:");
				SBDumper.__Global.Dumper.WriteBinary(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPBuiltInServer", "TElKMIPBuiltInServer", "DoEncrypt", RequestOperation.CorrelationValue, 0, (RequestOperation.CorrelationValue != null) ? RequestOperation.CorrelationValue.Length : 0);
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPBuiltInServer", "TElKMIPBuiltInServer", "DoEncrypt", "Init Indicator: " + SBUtils.__Global.SBBoolToStr(RequestOperation.InitIndicator));
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPBuiltInServer", "TElKMIPBuiltInServer", "DoEncrypt", "Final Indicator: " + SBUtils.__Global.SBBoolToStr(RequestOperation.FinalIndicator));
			}
			int outLen = 0;
			int objectType = 0;
			int usageMask = 0;
			int algorithm = 0;
			int blockCipherMode = 0;
			int tagLength = 0;
			int paddingMethod = 0;
			SBKMIPAttributes.TElKMIPAttribute paramsAttr = null;
			byte[] correlationValue = null, iv = null, encOut = null, encryptedData = null;
			short listIndex = 0;
			SBSymmetricCrypto.TElSymmetricCryptoFactory factory = null;
			SBCustomCrypto.TElCustomCrypto crypto = null;
			byte[] endBuffer = null;
			object freed = null;
			// Success is reset here so that each early return below reports failure without having
			// to set it again.
			Success = false;
			string uid = RequestOperation.UniqueIdentifier;
			// An empty identifier falls back to FIDPlaceholder only when FCanUseIDPlaceholder
			// allows it. If the placeholder is empty too, the next check still rejects the
			// request.
			if ((uid == "") && FCanUseIDPlaceholder) {
				uid = FIDPlaceholder;
			}
			if (uid == "") {
				FailureResponse(RequestOperation.Operation, 1, "UniqueIdentifier is empty", RequestOperation.UniqueID, null);
				return ;
			}
			// FindObject also fills listIndex, and every later attribute lookup for this object
			// needs both listIndex and objectIndex.
			int objectIndex = FindObject(uid, ref listIndex);
			if (objectIndex == -1) {
				FailureResponse(RequestOperation.Operation, 1, "Object not found", RequestOperation.UniqueID, null);
				return ;
			}
			if (ObjectIsArchived(listIndex, objectIndex)) {
				FailureResponse(RequestOperation.Operation, 13, "Object is archived", RequestOperation.UniqueID, null);
				return ;
			}
			// If an attribute is missing or cannot be read, the value becomes 0. An object type of
			// 0 ends in the default branch of the switch, and a usage mask of 0 fails the bit test
			// below.
			try {
				objectType = GetIntegerValue(GetAttributeValue(listIndex, objectIndex, "Object Type", 0));
			}
			catch (System.Exception) {
				objectType = 0;
			}
			try {
				usageMask = GetIntegerValue(GetAttributeValue(listIndex, objectIndex, "Cryptographic Usage Mask", 0));
			}
			catch (System.Exception) {
				usageMask = 0;
			}
			// The request is rejected unless the object's usage mask has the bit with value 4 set.
			// For example, a mask of 12 passes and a mask of 8 fails.
			if ((usageMask & 4) == 0) {
				FailureResponse(RequestOperation.Operation, 12, "Object specified is not able to be used for encryption", RequestOperation.UniqueID, null);
				return ;
			}
			// These two checks mean InitIndicator and FinalIndicator can never both be true.
			// Starting a sequence must not carry a correlation value, and finishing one must carry
			// it.
			if ((((RequestOperation.CorrelationValue != null) ? RequestOperation.CorrelationValue.Length : 0) > 0) && (RequestOperation.InitIndicator)) {
				FailureResponse(RequestOperation.Operation, 4, "Incorrect parameters", RequestOperation.UniqueID, null);
				return ;
			}
			if (((((RequestOperation.CorrelationValue != null) ? RequestOperation.CorrelationValue.Length : 0) == 0) && (RequestOperation.FinalIndicator))) {
				FailureResponse(RequestOperation.Operation, 4, "Incorrect parameters", RequestOperation.UniqueID, null);
				return ;
			}
			// By default encOut is empty. It becomes non-empty only when this method generates an
			// IV, and it is sent back in the reply as the IV.
			encOut = SBUtils.__Global.EmptyArray();
			iv = SBUtils.__Global.EmptyArray();
			int encDataIndex = -1;
			// A correlation value marks a continuing multi-part request. For those, the saved
			// cipher and IV are reused, and this request's cryptographic parameters are not read.
			if (((RequestOperation.CorrelationValue != null) ? RequestOperation.CorrelationValue.Length : 0) > 0) {
				encDataIndex = FSavingEncryptList.Find(RequestOperation.CorrelationValue);
				if (encDataIndex == -1) {
					FailureResponse(RequestOperation.Operation, 1, "No outstanding operation with the specified Correlation Value exists", RequestOperation.UniqueID, null);
					return ;
				}
				else {
					correlationValue = RequestOperation.CorrelationValue;
					iv = FSavingEncryptList.IVs[encDataIndex];
					crypto = FSavingEncryptList[encDataIndex];
				}
			}
			else {
				// -1 marks each value as not yet chosen. Any value of 0 or below is later filled
				// in from the object's attribute, if the object has one.
				blockCipherMode = -1;
				tagLength = -1;
				paddingMethod = -1;
				bool varIVIsSet = false;
				bool varRandomIV = false;
				// Values given in the request take priority. Only those that are 0 or below, and
				// RandomIV when the request did not set it, are taken from the object's
				// Cryptographic Parameters attribute. If the request has parameters but the object
				// has none, the request's values are used as they are.
				if (RequestOperation.CryptographicParameters != null) {
					blockCipherMode = RequestOperation.CryptographicParameters.BlockCipherMode;
					tagLength = RequestOperation.CryptographicParameters.TagLength;
					paddingMethod = RequestOperation.CryptographicParameters.PaddingMethod;
					varIVIsSet = RequestOperation.CryptographicParameters.IsSetRandomIV;
					if (varIVIsSet)
						varRandomIV = RequestOperation.CryptographicParameters.RandomIV;
					// The attribute that AttributeWithMinIndex returns is freed in the finally
					// block right after its fields are read, so no reference to it outlives this
					// block.
					paramsAttr = AttributeWithMinIndex(listIndex, objectIndex, "Cryptographic Parameters");
					if (paramsAttr != null) {
						try {
							if (blockCipherMode <= 0) {
								blockCipherMode = (paramsAttr as SBKMIPAttributes.TElKMIPCryptographicParametersAttribute).BlockCipherMode; // BlockCipherMode
							}
							if (tagLength <= 0) {
								tagLength = (paramsAttr as SBKMIPAttributes.TElKMIPCryptographicParametersAttribute).TagLength; // TagLength
							}
							if (paddingMethod <= 0) {
								paddingMethod = (paramsAttr as SBKMIPAttributes.TElKMIPCryptographicParametersAttribute).PaddingMethod; // PaddingMethod
							}
							if (!varIVIsSet)
								varRandomIV = (paramsAttr as SBKMIPAttributes.TElKMIPCryptographicParametersAttribute).RandomIV;
						}
						finally {
							freed = paramsAttr;
							SBUtils.__Global.FreeAndNil(ref freed);
							paramsAttr = (SBKMIPAttributes.TElKMIPAttribute)freed;
						}
					}
				}
				else {
					// With no parameters in the request, the object's attribute is the only source
					// of the cipher settings. If the object has no such attribute either, the
					// request fails.
					paramsAttr = AttributeWithMinIndex(listIndex, objectIndex, "Cryptographic Parameters");
					if (paramsAttr != null) {
						try {
							blockCipherMode = (paramsAttr as SBKMIPAttributes.TElKMIPCryptographicParametersAttribute).BlockCipherMode; // BlockCipherMode
							tagLength = (paramsAttr as SBKMIPAttributes.TElKMIPCryptographicParametersAttribute).TagLength; // TagLength
							paddingMethod = (paramsAttr as SBKMIPAttributes.TElKMIPCryptographicParametersAttribute).PaddingMethod; // PaddingMethod
							varRandomIV = (paramsAttr as SBKMIPAttributes.TElKMIPCryptographicParametersAttribute).RandomIV;
						}
						finally {
							freed = paramsAttr;
							SBUtils.__Global.FreeAndNil(ref freed);
							paramsAttr = (SBKMIPAttributes.TElKMIPAttribute)freed;
						}
					}
					else {
						FailureResponse(RequestOperation.Operation, 7, "Cryptographic parameters not set", RequestOperation.UniqueID, null);
						return ;
					}
				}
				// For a new operation, the object type decides which cipher is built. The second
				// switch further down uses the same type to attach key material and run the
				// encryption.
				switch (objectType) {
					case 2:
						/* Create encrypt op encryptor. */
						factory = new SBSymmetricCrypto.TElSymmetricCryptoFactory();
						try {
							// The block cipher mode values are mapped to the library's modes here.
							// Any other value, including the -1 "not set" value, uses cmDefault
							// for the key's algorithm.
							switch (blockCipherMode) {
								case 1:
									crypto = factory.CreateInstance(((SBUniversalKeyStorage.TElUniversalKeyStorage)FStorage)[objectIndex].Algorithm, SBSymmetricCrypto.TSBSymmetricCryptoMode.cmCBC);
									break;
								case 2:
									crypto = factory.CreateInstance(((SBUniversalKeyStorage.TElUniversalKeyStorage)FStorage)[objectIndex].Algorithm, SBSymmetricCrypto.TSBSymmetricCryptoMode.cmECB);
									break;
								case 4:
									crypto = factory.CreateInstance(((SBUniversalKeyStorage.TElUniversalKeyStorage)FStorage)[objectIndex].Algorithm, SBSymmetricCrypto.TSBSymmetricCryptoMode.cmCFB8);
									break;
								case 6:
									crypto = factory.CreateInstance(((SBUniversalKeyStorage.TElUniversalKeyStorage)FStorage)[objectIndex].Algorithm, SBSymmetricCrypto.TSBSymmetricCryptoMode.cmCTR);
									break;
								case 8:
									crypto = factory.CreateInstance(((SBUniversalKeyStorage.TElUniversalKeyStorage)FStorage)[objectIndex].Algorithm, SBSymmetricCrypto.TSBSymmetricCryptoMode.cmCCM);
									break;
								case 9:
									crypto = factory.CreateInstance(((SBUniversalKeyStorage.TElUniversalKeyStorage)FStorage)[objectIndex].Algorithm, SBSymmetricCrypto.TSBSymmetricCryptoMode.cmGCM);
									break;
								default:
									crypto = factory.CreateInstance(((SBUniversalKeyStorage.TElUniversalKeyStorage)FStorage)[objectIndex].Algorithm, SBSymmetricCrypto.TSBSymmetricCryptoMode.cmDefault);
									break;
							}
							// CCM and GCM take their nonce and tag size straight from the request
							// and never use the iv variable. That keeps iv empty, so the IV
							// assignment further down is skipped for these modes.
							if ((crypto as SBSymmetricCrypto.TElSymmetricCrypto).Mode == SBSymmetricCrypto.TSBSymmetricCryptoMode.cmCCM || (crypto as SBSymmetricCrypto.TElSymmetricCrypto).Mode == SBSymmetricCrypto.TSBSymmetricCryptoMode.cmGCM) {
								if (((RequestOperation.IVCounterNonce != null) ? RequestOperation.IVCounterNonce.Length : 0) > 0) {
									(crypto as SBSymmetricCrypto.TElSymmetricCrypto).Nonce = RequestOperation.IVCounterNonce;
								}
								(crypto as SBSymmetricCrypto.TElSymmetricCrypto).TagSize = tagLength;
								(crypto as SBSymmetricCrypto.TElSymmetricCrypto).AssociatedData = false;
								// CCM needs the total payload size up front, so it is set to this
								// request's data length. For the same reason, multi-part CCM is
								// refused further down.
								if ((crypto as SBSymmetricCrypto.TElSymmetricCrypto).Mode == SBSymmetricCrypto.TSBSymmetricCryptoMode.cmCCM) {
									(crypto as SBSymmetricCrypto.TElSymmetricCrypto).PayloadSize = (RequestOperation.Data != null) ? RequestOperation.Data.Length : (int)0;
								}
							}
							else {
								// Only the block length is used here, to size an IV that this
								// method makes itself when the request supplies none.
								int keyLength = 0, blockLength = 0;
								factory.GetDefaultKeyAndBlockLengths(((SBUniversalKeyStorage.TElUniversalKeyStorage)FStorage)[objectIndex].Algorithm, ref keyLength, ref blockLength);
								if (((RequestOperation.IVCounterNonce != null) ? RequestOperation.IVCounterNonce.Length : 0) > 0) {
									iv = RequestOperation.IVCounterNonce;
								}
								else {
									// For example, if the algorithm reports a block length of 16,
									// a 16-byte IV is created. It holds random bytes when RandomIV
									// is true and zeros otherwise. It is kept in encOut so that
									// the reply can return it.
									SBUtils.__Global.SetLength(ref encOut, blockLength);
									if (varRandomIV) {
										SBRandom.__Global.SBRndGenerate(encOut, 0, blockLength);
									}
									else {
										SBUtils.__Global.FillChar(encOut, blockLength, (byte) 0, 0);
									}
									iv = encOut;
								}
							}
							// Padding method 3 selects PKCS5 and 6 selects ANSI X9.23. Any other
							// value leaves the cipher's own padding setting unchanged.
							switch (paddingMethod) {
								case 3:
									(crypto as SBSymmetricCrypto.TElSymmetricCrypto).Padding = SBSymmetricCrypto.TSBSymmetricCipherPadding.cpPKCS5;
									break;
								case 6:
									(crypto as SBSymmetricCrypto.TElSymmetricCrypto).Padding = SBSymmetricCrypto.TSBSymmetricCipherPadding.cpANSIX923;
									break;
							}
						}
						catch (System.Exception ec) {
							// Any failure while building or configuring the cipher is reported
							// with the exception's message.
							FailureResponse(RequestOperation.Operation, 10, ec.Message, RequestOperation.UniqueID, null);
							return ;
						}
						finally {
							// The factory is needed only to build the cipher, and it is freed on
							// every path out of this block.
							freed = factory;
							SBUtils.__Global.FreeAndNil(ref freed);
							factory = (SBSymmetricCrypto.TElSymmetricCryptoFactory)freed;
						}
						break;
					// Object types 3 and 1 both require the stored algorithm attribute to equal 4.
					// Otherwise the request is refused before any RSA cipher is created.
					case 3:
						try {
							algorithm = GetIntegerValue(GetAttributeValue(listIndex, objectIndex, "Cryptographic Algorithm", 0));
						}
						catch (System.Exception) {
							algorithm = 0;
						}
						if (algorithm != 4) {
							FailureResponse(RequestOperation.Operation, 12, "Object specified is not able to be used for encryption", RequestOperation.UniqueID, null);
							return ;
						}
						crypto = new SBPublicKeyCrypto.TElRSAPublicKeyCrypto();
						break;
					case 1:
						try {
							algorithm = GetIntegerValue(GetAttributeValue(listIndex, objectIndex, "Cryptographic Algorithm", 0));
						}
						catch (System.Exception) {
							algorithm = 0;
						}
						if (algorithm != 4) {
							FailureResponse(RequestOperation.Operation, 12, "Object specified is not able to be used for encryption", RequestOperation.UniqueID, null);
							return ;
						}
						crypto = new SBPublicKeyCrypto.TElRSAPublicKeyCrypto();
						break;
					default:
						FailureResponse(RequestOperation.Operation, 12, "Object specified is not able to be used for encryption", RequestOperation.UniqueID, null);
						return ;
				}
			}
			// The finally block at the end frees the cipher only for single-shot requests. For
			// multi-part requests the cipher belongs to FSavingEncryptList and must stay alive
			// between requests.
			try {
				switch (objectType) {
					case 2:
						// The stored object must really hold symmetric key material. Otherwise the
						// cast below would give null.
						if (!((((SBUniversalKeyStorage.TElUniversalKeyStorage)FStorage)[objectIndex]) is SBSymmetricCrypto.TElSymmetricKeyMaterial)) {
							FailureResponse(RequestOperation.Operation, 10, "Object type does not match type of cryptographic object provided", RequestOperation.UniqueID, null);
							return ;
						}
						try {
							(crypto as SBSymmetricCrypto.TElSymmetricCrypto).KeyMaterial = (((SBUniversalKeyStorage.TElUniversalKeyStorage)FStorage)[objectIndex] as SBSymmetricCrypto.TElSymmetricKeyMaterial);
                            // Key material and IV are assigned again for both new and continuing
                            // operations. On a continuing request, iv is the one saved in
                            // FSavingEncryptList.
                            if (((iv != null) ? iv.Length : 0) > 0) {
								(crypto as SBSymmetricCrypto.TElSymmetricCrypto).KeyMaterial.IV = iv;
							}
							// A new multi-part sequence gets a correlation value made from 10
							// random characters. The sequence is saved together with its IV and
							// cipher, and encryption is initialised before any data arrives.
							if (RequestOperation.InitIndicator) {
								if ((crypto as SBSymmetricCrypto.TElSymmetricCrypto).Mode == SBSymmetricCrypto.TSBSymmetricCryptoMode.cmCCM) {
									FailureResponse(RequestOperation.Operation, 8, "Multi-part encryption in CCM mode not supported", RequestOperation.UniqueID, null);
									return ;
								}
								correlationValue = SBUtils.__Global.BytesOfString(SBRandom.__Global.SBRndString(10));
								encDataIndex = FSavingEncryptList.Add(correlationValue, iv, crypto);
								(crypto as SBSymmetricCrypto.TElSymmetricCrypto).InitializeEncryption();
							}
							// A request without data still runs the init and final steps. Its own
							// ciphertext part is then empty.
							if (((RequestOperation.Data != null) ? RequestOperation.Data.Length : 0) > 0) {
								if (encDataIndex == -1) {
									// encDataIndex is -1 only for single-shot requests, which are
									// encrypted in one call. The first Encrypt call, made with the
									// unallocated endBuffer, is used to learn the output length in
									// outLen. That length sizes encryptedData for the second call,
									// and the array is then trimmed to the length actually
									// written.
									outLen = 0;
	                                (crypto as SBSymmetricCrypto.TElSymmetricCrypto).Encrypt(RequestOperation.Data, 0, (RequestOperation.Data != null) ? RequestOperation.Data.Length : 0, ref endBuffer, 0, ref outLen);
									SBUtils.__Global.SetLength(ref encryptedData, outLen);
                                    (crypto as SBSymmetricCrypto.TElSymmetricCrypto).Encrypt(RequestOperation.Data, 0, (RequestOperation.Data != null) ? RequestOperation.Data.Length : 0, ref encryptedData, 0, ref outLen);
									if (outLen > 0) {
										SBUtils.__Global.SetLength(ref encryptedData, outLen);
									}
									else {
										SBUtils.__Global.SetLength(ref encryptedData, 0);
									}
								}
								else {
									// In a multi-part sequence, each piece of ciphertext is
									// appended to the entry's Datas and is not sent back yet. The
									// same two-call sizing is used as in the single-shot branch.
									outLen = 0;
	                                (crypto as SBSymmetricCrypto.TElSymmetricCrypto).EncryptUpdate(RequestOperation.Data, 0, (RequestOperation.Data != null) ? RequestOperation.Data.Length : 0, ref endBuffer, 0, ref outLen);
									SBUtils.__Global.SetLength(ref encryptedData, outLen);
									(crypto as SBSymmetricCrypto.TElSymmetricCrypto).EncryptUpdate(RequestOperation.Data, 0, (RequestOperation.Data != null) ? RequestOperation.Data.Length : 0, ref encryptedData, 0, ref outLen);
									SBUtils.__Global.SetLength(ref encryptedData, outLen);	
									FSavingEncryptList.Datas[encDataIndex] = SBUtils.__Global.SBConcatArrays(FSavingEncryptList.Datas[encDataIndex],encryptedData);
								}
							}
							else {
								// encryptedData is set to an empty array here so that a later
								// concatenation or reply never handles a null array.
								encryptedData = SBUtils.__Global.EmptyArray();
							}
							if (RequestOperation.FinalIndicator) {
								// Finalizing can produce a last block, for example padding. If it
								// does, that block is appended to everything gathered so far. If
								// not, a copy of the gathered data is returned. In both cases the
								// entry is then removed from the list.
								outLen = 0;
								(crypto as SBSymmetricCrypto.TElSymmetricCrypto).FinalizeEncryption(ref endBuffer, 0, ref outLen);
								if (outLen > 0) {
									SBUtils.__Global.SetLength(ref encryptedData, outLen);
									(crypto as SBSymmetricCrypto.TElSymmetricCrypto).FinalizeEncryption(ref encryptedData, 0, ref outLen);
									SBUtils.__Global.SetLength(ref encryptedData, outLen);
									encryptedData = SBUtils.__Global.SBConcatArrays(FSavingEncryptList.Datas[encDataIndex],encryptedData);
								}
								else {
									encryptedData = SBUtils.__Global.CloneArray(FSavingEncryptList.Datas[encDataIndex]);
								}
								FSavingEncryptList.Remove(encDataIndex);
							}
						}
						catch (System.Exception ef) {
							// On an error, the saved entry is removed only when this request had
							// InitIndicator or FinalIndicator set. A failing middle request leaves
							// its entry in the list.
							if ((encDataIndex != -1) && (RequestOperation.InitIndicator || RequestOperation.FinalIndicator))
								FSavingEncryptList.Remove(encDataIndex);
							FailureResponse(RequestOperation.Operation, 10, ef.Message, RequestOperation.UniqueID, null);
							return ;
						}
						break;
					case 3:
						// Object type 3 must hold public key material. The RSA cipher then
						// encrypts the whole input in one call, using the same two-call sizing as
						// above.
						if (!((((SBUniversalKeyStorage.TElUniversalKeyStorage)FStorage)[objectIndex]) is SBPublicKeyCrypto.TElPublicKeyMaterial)) {
							FailureResponse(RequestOperation.Operation, 10, "Object type does not match type of cryptographic object provided", RequestOperation.UniqueID, null);
							return ;
						}
						try {
							(crypto as SBPublicKeyCrypto.TElRSAPublicKeyCrypto).KeyMaterial = (((SBUniversalKeyStorage.TElUniversalKeyStorage)FStorage)[objectIndex] as SBPublicKeyCrypto.TElPublicKeyMaterial);
							// The key material is attached before this check, but refusing here
							// still returns through the finally block, which frees the RSA cipher.
							if (RequestOperation.InitIndicator) {
								FailureResponse(RequestOperation.Operation, 8, "Multi-part encryption with public key not supported", RequestOperation.UniqueID, null);
								return ;
							}
							outLen = 0;
                            (crypto as SBPublicKeyCrypto.TElRSAPublicKeyCrypto).Encrypt(RequestOperation.Data, 0, (RequestOperation.Data != null) ? RequestOperation.Data.Length : 0, ref encryptedData, 0, ref outLen);
							SBUtils.__Global.SetLength(ref encryptedData, outLen);
                            (crypto as SBPublicKeyCrypto.TElRSAPublicKeyCrypto).Encrypt(RequestOperation.Data, 0, (RequestOperation.Data != null) ? RequestOperation.Data.Length : 0, ref encryptedData, 0, ref outLen);
							SBUtils.__Global.SetLength(ref encryptedData, outLen);
						}
						catch (System.Exception eg) {
							FailureResponse(RequestOperation.Operation, 10, eg.Message, RequestOperation.UniqueID, null);
							return ;
						}
						break;
					case 1:
						try {
							(crypto as SBPublicKeyCrypto.TElRSAPublicKeyCrypto).KeyMaterial = FStorage[objectIndex].KeyMaterial;
							if (RequestOperation.InitIndicator) {
								FailureResponse(RequestOperation.Operation, 8, "Multi-part encryption with public key not supported", RequestOperation.UniqueID, null);
								return ;
							}
							outLen = 0;
                            (crypto as SBPublicKeyCrypto.TElRSAPublicKeyCrypto).Encrypt(RequestOperation.Data, 0, (RequestOperation.Data != null) ? RequestOperation.Data.Length : 0, ref encryptedData, 0, ref outLen);
							SBUtils.__Global.SetLength(ref encryptedData, outLen);
                            (crypto as SBPublicKeyCrypto.TElRSAPublicKeyCrypto).Encrypt(RequestOperation.Data, 0, (RequestOperation.Data != null) ? RequestOperation.Data.Length : 0, ref encryptedData, 0, ref outLen);
							SBUtils.__Global.SetLength(ref encryptedData, outLen);
						}
						catch (System.Exception eh) {
							FailureResponse(RequestOperation.Operation, 10, eh.Message, RequestOperation.UniqueID, null);
							return ;
						}
						break;
					default:
						FailureResponse(RequestOperation.Operation, 12, "Object specified is not able to be used for encryption", RequestOperation.UniqueID, null);
						return ;
				}
			}
			finally {
				// encDataIndex is still -1 for single-shot requests and for a CCM request refused
				// at init. In those cases the cipher was never handed to FSavingEncryptList, so it
				// is freed here.
				if (encDataIndex == -1) {
					freed = crypto;
					SBUtils.__Global.FreeAndNil(ref freed);
					crypto = (SBCustomCrypto.TElCustomCrypto)freed;
				}
			}
			// Single-shot and final requests send back the ciphertext, with encOut as the IV and
			// an empty correlation value. Init and middle requests send back no data, only the
			// correlation value the client needs for its next request.
			if (encDataIndex == -1 || (RequestOperation.FinalIndicator)) {
                Encrypt(0, uid, encryptedData, encOut, SBUtils.__Global.EmptyArray(), RequestOperation.UniqueID, null, null);
			}
			else {
                Encrypt(0, uid, SBUtils.__Global.EmptyArray(), encOut, correlationValue, RequestOperation.UniqueID, null, null);
			}
			// Success is reached only after a reply has been built through Encrypt.
			Success = true;
		}
	}
	
}
