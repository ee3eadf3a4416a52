/*
 * Handles a KMIP Decrypt request against a stored key, either in one shot or as a multi-part
 * operation tracked by a correlation value. The request is checked in order: identifier, object
 * lookup, archive state, usage mask, indicator combination. Then a crypto object is built from the
 * request's and the stored object's cryptographic parameters, or a saved one is reused for a
 * continuation call. Multi-part state lives in FSavingEncryptList, which holds the seed, IV,
 * crypto object and accumulated plaintext for each outstanding operation until the final call
 * removes it. The result is sent through Decrypt, or an error through FailureResponse, and Success
 * becomes true only when the method reaches its end.
 */
using System;
using System.Collections.Generic;
using SBKMIPServer;
using SBKMIPOperations;
using SBKMIPAttributes;
using SBDumper;
using SBUtils;
using SBRandom;
using SBSymmetricCrypto;
using SBCustomCrypto;
using SBPublicKeyCrypto;

namespace SBKMIPBuiltInServer
{
	public partial class TElKMIPBuiltInServer : TElKMIPBaseServer
	{
		// KMIP messages handling
		#region DoDecrypt
		protected internal override void DoDecrypt(TElKMIPDecryptRequest RequestOperation, ref bool Success)
		{
			// Source label passed to every dumper call so log lines can be traced to this handler.
			const string sSource = "DoDecrypt";

			// Logging runs only when a dumper exists and its level is not ddlNone. Payload bytes
			// are written at trace level, while IV, correlation value and flags are written at
			// debug level.
			if((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone))
			{
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPBuiltInServer", "TElKMIPBuiltInServer", sSource, "Execution of the request to perform a decryption operation on the provided data using a Managed Cryptographic Object as the key for the decryption operation");
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPBuiltInServer", "TElKMIPBuiltInServer", sSource, @"UniqueIdentifier: " + RequestOperation.UniqueIdentifier);
				SBKMIPAttributes.__Global.DumperKMIPCryptographicParameters(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPBuiltInServer", "TElKMIPBuiltInServer", sSource, RequestOperation.CryptographicParameters);
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, InternalObjectID, "KMIPServer", "SBKMIPBuiltInServer", "TElKMIPBuiltInServer", sSource, @"Data:");
				SBDumper.__Global.Dumper.WriteBinary(SBDumper.TSBDumperDetailLevel.ddlTrace, InternalObjectID, "KMIPServer", "SBKMIPBuiltInServer", "TElKMIPBuiltInServer", sSource, RequestOperation.Data, 0, (RequestOperation.Data != null) ? ((Array)(RequestOperation.Data)).Length : 0);
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPBuiltInServer", "TElKMIPBuiltInServer", sSource, @"IV/Counter/Nonce:");
				SBDumper.__Global.Dumper.WriteBinary(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPBuiltInServer", "TElKMIPBuiltInServer", sSource, RequestOperation.IVCounterNonce, 0, (RequestOperation.IVCounterNonce != null) ? ((Array)(RequestOperation.IVCounterNonce)).Length : 0);
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPBuiltInServer", "TElKMIPBuiltInServer", sSource, @"Correlation Value:");
				SBDumper.__Global.Dumper.WriteBinary(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPBuiltInServer", "TElKMIPBuiltInServer", sSource, RequestOperation.CorrelationValue, 0, (RequestOperation.CorrelationValue != null) ? ((Array)(RequestOperation.CorrelationValue)).Length : 0);
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPBuiltInServer", "TElKMIPBuiltInServer", sSource, @"Init Indicator: " + SBUtils.__Global.SBBoolToStr(RequestOperation.InitIndicator));
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPBuiltInServer", "TElKMIPBuiltInServer", sSource, @"Final Indicator: " + SBUtils.__Global.SBBoolToStr(RequestOperation.FinalIndicator));
			}

			int lObjectIndex;
			string lID;

			// Cleared first so that every early return after a FailureResponse leaves the caller
			// with false.
			Success = false;

			short lStorageIndex = 0;
			byte[] Seed = null;
			byte[] lOutput = null;
			byte[] lSizeBuffer = null;
			// Holds the IV for non-AEAD modes: it comes from the saved entry, the request, or a
			// generated buffer, and stays empty when nothing sets it.
			byte[] ResVal;
			SBCustomCrypto.TElCustomCrypto lCrypt = null;

			lID = RequestOperation.UniqueIdentifier;
			// An empty identifier is replaced by the placeholder ID only when the server allows
			// it. Otherwise the empty check below rejects the request.
			if ((lID == "") && (FCanUseIDPlaceholder))
			{
				lID = FIDPlaceholder;
			}

			if (lID == "")
			{
				FailureResponse(RequestOperation.Operation, 1, "UniqueIdentifier is empty", RequestOperation.UniqueID, null);
				return;
			}

			// FindObject also returns the storage slot through lStorageIndex, and every attribute
			// lookup below uses it. A result of -1 means no match.
			lObjectIndex = FindObject(lID, ref lStorageIndex);
			if (lObjectIndex == -1)
			{
				FailureResponse(RequestOperation.Operation, 1, "Object not found", RequestOperation.UniqueID, null);
				return;
			}
			else if (ObjectIsArchived(lStorageIndex, lObjectIndex))
			{
				FailureResponse(RequestOperation.Operation, 13, "Object is archived", RequestOperation.UniqueID, null);
				return;
			}
			
			int lObjectType;
			try
			{
				// If reading the attribute throws, the type becomes 0. No case in the switches
				// below accepts 0, so such an object is rejected as unusable for decryption.
				lObjectType = GetIntegerValue(GetAttributeValue(lStorageIndex, lObjectIndex, "Object Type", 0));
			}
			catch (Exception)
			{
				lObjectType = 0;
			}
			
			int lCryptoUsageMask;
			try
			{
				// A failed read gives a mask of 0, which fails the bit test below the same way as
				// a mask without bit 8.
				lCryptoUsageMask = GetIntegerValue(GetAttributeValue(lStorageIndex, lObjectIndex, "Cryptographic Usage Mask", 0));
			}
			catch (Exception)
			{
				lCryptoUsageMask = 0;
			}
			
			// The object must have bit value 8 set in its usage mask. For example, a mask of 12
			// (8|4) passes and a mask of 4 fails.
			if ((lCryptoUsageMask & 8) == 0)
			{
				FailureResponse(RequestOperation.Operation, 12, "Object specified is not able to be used for decryption", RequestOperation.UniqueID, null);
				return;
			}

			// A correlation value may not come with InitIndicator, and FinalIndicator needs a
			// correlation value. Because of this, Init and Final can never both be honoured in one
			// request, and a final call always refers to a saved entry.
			if (((((RequestOperation.CorrelationValue != null) ? ((Array)(RequestOperation.CorrelationValue)).Length : 0) > 0) && RequestOperation.InitIndicator) || ((((RequestOperation.CorrelationValue != null) ? ((Array)(RequestOperation.CorrelationValue)).Length : 0) == 0) && RequestOperation.FinalIndicator))
			{
				FailureResponse(RequestOperation.Operation, 4, "Incorrect parameters", RequestOperation.UniqueID, null);
				return;
			}

			ResVal = SBUtils.__Global.EmptyArray();
			object lTmp;
			// These default to -1 so that, when a request omits a field, the stored attribute can
			// fill it through the "<= 0" checks below.
			int lSavedEncryptIndex = -1, lBlockCipherMode = -1, lTagLength = -1, lPaddingMethod = -1;
			int lCryptoAlgorithm;
			bool lRandomIV = false, lIsSetRandomIV = false;
			SBSymmetricCrypto.TSBSymmetricCryptoMode lSymmetricCryptoMode;
			Exception lE;

			// Continuation path: parameter resolution is skipped, and the crypto object and IV
			// saved by the Init call are reused. An unknown correlation value is rejected.
			if (((RequestOperation.CorrelationValue != null) ? ((Array)(RequestOperation.CorrelationValue)).Length : 0) > 0)
			{
				lSavedEncryptIndex = FSavingEncryptList.Find(RequestOperation.CorrelationValue);
				if (lSavedEncryptIndex == -1)
				{
					FailureResponse(RequestOperation.Operation, 1, "No outstanding operation with the specified Correlation Value exists", RequestOperation.UniqueID, null);
					return;
				}
				Seed = RequestOperation.CorrelationValue;
				ResVal = FSavingEncryptList.IVs[lSavedEncryptIndex];
				lCrypt = FSavingEncryptList[lSavedEncryptIndex];
			}
			else
			{
				// Request parameters take precedence. The stored Cryptographic Parameters
				// attribute only fills fields that the request left at zero or below, and RandomIV
				// only when the request did not set it.
				if (RequestOperation.CryptographicParameters != null)
				{
					lBlockCipherMode = RequestOperation.CryptographicParameters.BlockCipherMode;
					lTagLength = RequestOperation.CryptographicParameters.TagLength;
					lPaddingMethod = RequestOperation.CryptographicParameters.PaddingMethod;
					lIsSetRandomIV = RequestOperation.CryptographicParameters.IsSetRandomIV;
					if (lIsSetRandomIV)
						lRandomIV = RequestOperation.CryptographicParameters.RandomIV;

					// The attribute object is released in the finally block once its fields have
					// been copied into locals.
					lTmp = AttributeWithMinIndex(lStorageIndex, lObjectIndex, "Cryptographic Parameters");
					if (lTmp != null)
					{
						try
						{
							if (lBlockCipherMode <= 0)
								lBlockCipherMode = ((SBKMIPAttributes.TElKMIPCryptographicParametersAttribute)(lTmp)).BlockCipherMode;
							if (lTagLength <= 0)
								lTagLength = ((SBKMIPAttributes.TElKMIPCryptographicParametersAttribute)(lTmp)).TagLength;
							if (lPaddingMethod <= 0)
								lPaddingMethod = ((SBKMIPAttributes.TElKMIPCryptographicParametersAttribute)(lTmp)).PaddingMethod;
							if (!lIsSetRandomIV)
								lRandomIV = ((SBKMIPAttributes.TElKMIPCryptographicParametersAttribute)(lTmp)).RandomIV;
						}
						finally
						{
							SBUtils.__Global.FreeAndNil(ref lTmp);
						}
					}
				}
				else
				{
					// Without request parameters, the stored attribute is required. If neither
					// source exists, the request fails with code 7.
					lTmp = AttributeWithMinIndex(lStorageIndex, lObjectIndex, "Cryptographic Parameters");
					if (lTmp != null)
					{
						try
						{
							lBlockCipherMode = ((SBKMIPAttributes.TElKMIPCryptographicParametersAttribute)(lTmp)).BlockCipherMode;
							lTagLength = ((SBKMIPAttributes.TElKMIPCryptographicParametersAttribute)(lTmp)).TagLength;
							lPaddingMethod = ((SBKMIPAttributes.TElKMIPCryptographicParametersAttribute)(lTmp)).PaddingMethod;
							lRandomIV = ((SBKMIPAttributes.TElKMIPCryptographicParametersAttribute)(lTmp)).RandomIV;
						}
						finally
						{
							SBUtils.__Global.FreeAndNil(ref lTmp);
						}
					}
					else
					{
						FailureResponse(RequestOperation.Operation, 7, "Cryptographic parameters not set", RequestOperation.UniqueID, null);
						return;
					}
				}
				
				// For object types 2, 4 and 1 a crypto object is built here, and any other type
				// fails at once. Type 2 is treated as a symmetric key.
				switch (lObjectType)
				{
					case 2:
						{
							SBSymmetricCrypto.TElSymmetricCryptoFactory lFactory = new SBSymmetricCrypto.TElSymmetricCryptoFactory();

							try
							{
								// The block cipher mode value picks the symmetric mode. Any value
								// without a case, including the -1 left when no source supplied
								// one, falls back to cmDefault.
								switch (lBlockCipherMode)
								{
									case 1:
										lCrypt = lFactory.CreateInstance(((SBUniversalKeyStorage.TElUniversalKeyStorage)FStorage)[lObjectIndex].Algorithm, SBSymmetricCrypto.TSBSymmetricCryptoMode.cmCBC);
										break;
									case 2:
										lCrypt = lFactory.CreateInstance(((SBUniversalKeyStorage.TElUniversalKeyStorage)FStorage)[lObjectIndex].Algorithm, SBSymmetricCrypto.TSBSymmetricCryptoMode.cmECB);
										break;
									case 4:
										lCrypt = lFactory.CreateInstance(((SBUniversalKeyStorage.TElUniversalKeyStorage)FStorage)[lObjectIndex].Algorithm, SBSymmetricCrypto.TSBSymmetricCryptoMode.cmCFB8);
										break;
									case 6:
										lCrypt = lFactory.CreateInstance(((SBUniversalKeyStorage.TElUniversalKeyStorage)FStorage)[lObjectIndex].Algorithm, SBSymmetricCrypto.TSBSymmetricCryptoMode.cmCTR);
										break;
									case 8:
										lCrypt = lFactory.CreateInstance(((SBUniversalKeyStorage.TElUniversalKeyStorage)FStorage)[lObjectIndex].Algorithm, SBSymmetricCrypto.TSBSymmetricCryptoMode.cmCCM);
										break;
									case 9:
										lCrypt = lFactory.CreateInstance(((SBUniversalKeyStorage.TElUniversalKeyStorage)FStorage)[lObjectIndex].Algorithm, SBSymmetricCrypto.TSBSymmetricCryptoMode.cmGCM);
										break;
									default:
										lCrypt = lFactory.CreateInstance(((SBUniversalKeyStorage.TElUniversalKeyStorage)FStorage)[lObjectIndex].Algorithm, SBSymmetricCrypto.TSBSymmetricCryptoMode.cmDefault);
										break;
								}
								
								// The mode is read back from the crypto object instead of the
								// switch value, so the AEAD setup follows whatever mode the
								// factory actually produced.
								lSymmetricCryptoMode = ((SBSymmetricCrypto.TElSymmetricCrypto)(lCrypt)).Mode;
								if ((lSymmetricCryptoMode == SBSymmetricCrypto.TSBSymmetricCryptoMode.cmCCM) || (lSymmetricCryptoMode == SBSymmetricCrypto.TSBSymmetricCryptoMode.cmGCM))
								{
									// For CCM and GCM a non-empty request nonce is applied, and
									// the tag size comes from the resolved tag length.
									if (((RequestOperation.IVCounterNonce != null) ? ((Array)(RequestOperation.IVCounterNonce)).Length : 0) > 0)
										((SBSymmetricCrypto.TElSymmetricCrypto)(lCrypt)).Nonce = RequestOperation.IVCounterNonce;

									((SBSymmetricCrypto.TElSymmetricCrypto)(lCrypt)).TagSize = lTagLength;
									((SBSymmetricCrypto.TElSymmetricCrypto)(lCrypt)).AssociatedData = false;
									// CCM needs the plaintext size in advance, computed as data
									// length minus tag length. For example, 48 bytes of data with
									// a 16-byte tag gives a payload of 32.
									if (((SBSymmetricCrypto.TElSymmetricCrypto)(lCrypt)).Mode == SBSymmetricCrypto.TSBSymmetricCryptoMode.cmCCM)
										((SBSymmetricCrypto.TElSymmetricCrypto)(lCrypt)).PayloadSize = ((RequestOperation.Data != null) ? ((Array)(RequestOperation.Data)).Length : 0) - lTagLength;
								}
								else
								{
									// Non-AEAD modes take the IV from the request when one is
									// given. Otherwise a buffer one block long is created, filled
									// with random bytes when RandomIV is set and with zeros when
									// it is not. For example, a 16-byte-block cipher without
									// RandomIV gets 16 zero bytes.
									int lKeyLength = 0;
									int lBlockLength = 0;

									lFactory.GetDefaultKeyAndBlockLengths(((SBUniversalKeyStorage.TElUniversalKeyStorage)FStorage)[lObjectIndex].Algorithm, ref lKeyLength, ref lBlockLength);
									if (((RequestOperation.IVCounterNonce != null) ? ((Array)(RequestOperation.IVCounterNonce)).Length : 0) > 0)
										ResVal = RequestOperation.IVCounterNonce;
									else
									{
										SBUtils.__Global.SetLength(ref ResVal, lBlockLength);
										if (lRandomIV)
											SBRandom.__Global.SBRndGenerate(ResVal, 0, lBlockLength);
										else
											SBUtils.__Global.FillChar(ResVal, lBlockLength, 0, 0);
									}
								}
								
								// Only padding values 3 and 6 are mapped. Every other value leaves
								// the crypto object's own padding setting unchanged.
								switch (lPaddingMethod)
								{
									case 3:
										((SBSymmetricCrypto.TElSymmetricCrypto)(lCrypt)).Padding = SBSymmetricCrypto.TSBSymmetricCipherPadding.cpPKCS5;
										break;
									case 6:
										((SBSymmetricCrypto.TElSymmetricCrypto)(lCrypt)).Padding = SBSymmetricCrypto.TSBSymmetricCipherPadding.cpANSIX923;
										break;
								}
							}
							catch (Exception E)
							{
								// Any exception while building or configuring the symmetric object
								// is reported with code 10 and its message.
								lE = E;
								FailureResponse(RequestOperation.Operation, 10, lE.Message, RequestOperation.UniqueID, null);
								return;
							}
							finally
							{
								// The factory goes through lTmp because FreeAndNil takes an object
								// reference by ref.
								lTmp = lFactory;
								SBUtils.__Global.FreeAndNil(ref lTmp);
								lFactory = (SBSymmetricCrypto.TElSymmetricCryptoFactory)(lTmp);
							}
						}
						break;

					case 4:
						try
						{
							// Type 4 proceeds only when the stored algorithm value is 4, and then
							// an RSA crypto object is used. A failed read gives 0 and is rejected.
							lCryptoAlgorithm = GetIntegerValue(GetAttributeValue(lStorageIndex, lObjectIndex, "Cryptographic Algorithm", 0));
						}
						catch (Exception)
						{
							lCryptoAlgorithm = 0;
						}
						
						if (lCryptoAlgorithm != 4)
						{
							FailureResponse(RequestOperation.Operation, 12, "Object specified is not able to be used for decryption", RequestOperation.UniqueID, null);
							return;
						}
						
						lCrypt = new SBPublicKeyCrypto.TElRSAPublicKeyCrypto();
						break;

					case 1:
						try
						{
							// Type 1 makes the same algorithm check as type 4 and also builds an
							// RSA crypto object.
							lCryptoAlgorithm = GetIntegerValue(GetAttributeValue(lStorageIndex, lObjectIndex, "Cryptographic Algorithm", 0));
						}
						catch (Exception)
						{
							lCryptoAlgorithm = 0;
						}
						
						if (lCryptoAlgorithm != 4)
						{
							FailureResponse(RequestOperation.Operation, 12, "Object specified is not able to be used for decryption", RequestOperation.UniqueID, null);
							return;
						}
						
						lCrypt = new SBPublicKeyCrypto.TElRSAPublicKeyCrypto();
						break;
					
					default:
						FailureResponse(RequestOperation.Operation, 12, "Object specified is not able to be used for decryption", RequestOperation.UniqueID, null);
						return;
				}
			}

			try
			{
				switch (lObjectType)
				{
					case 2:
						{
							// The type attribute and the stored key material must agree. A type-2
							// object whose material is not symmetric is rejected with code 10.
							if (!(((SBUniversalKeyStorage.TElUniversalKeyStorage)FStorage)[lObjectIndex] is SBSymmetricCrypto.TElSymmetricKeyMaterial))
							{
								FailureResponse(RequestOperation.Operation, 10, "Object type does not match type of cryptographic object provided", RequestOperation.UniqueID, null);
								return;
							}
							
							try
							{
								((SBSymmetricCrypto.TElSymmetricCrypto)(lCrypt)).KeyMaterial = ((SBSymmetricCrypto.TElSymmetricKeyMaterial)(((SBUniversalKeyStorage.TElUniversalKeyStorage)FStorage)[lObjectIndex]));
								// On continuation calls the saved object is given the key material
								// and the saved IV again before any further data is processed.
								if (((ResVal != null) ? ((Array)(ResVal)).Length : 0) > 0)
									((SBSymmetricCrypto.TElSymmetricCrypto)(lCrypt)).KeyMaterial.IV = ResVal;
								
								// InitIndicator starts a multi-part operation. CCM is refused
								// because its payload size must be known for the whole message.
								if (RequestOperation.InitIndicator)
								{
									if (((SBSymmetricCrypto.TElSymmetricCrypto)(lCrypt)).Mode == SBSymmetricCrypto.TSBSymmetricCryptoMode.cmCCM)
									{
										FailureResponse(RequestOperation.Operation, 8, "Multi-part decryption in CCM mode not supported", RequestOperation.UniqueID, null);
										return;
									}

									// The correlation value is ten random characters converted to
									// bytes. It becomes the key of the new list entry, which takes
									// over the crypto object and IV.
									Seed = SBUtils.__Global.BytesOfString(SBRandom.__Global.SBRndString(10));
									lSavedEncryptIndex = FSavingEncryptList.Add(Seed, ResVal, lCrypt);
									((SBSymmetricCrypto.TElSymmetricCrypto)(lCrypt)).InitializeDecryption();
								}
								
								if (((RequestOperation.Data != null) ? ((Array)(RequestOperation.Data)).Length : 0) > 0)
								{
									// One-shot decryption calls Decrypt twice. The first call
									// passes the empty lSizeBuffer so that the required size is
									// returned in lBlockCipherMode, which here serves as the size
									// counter. The second call fills lOutput, and the buffer is
									// then trimmed to the count actually written.
									if (lSavedEncryptIndex == -1)
									{
										lBlockCipherMode = 0;
										((SBSymmetricCrypto.TElSymmetricCrypto)(lCrypt)).Decrypt(RequestOperation.Data, 0, (RequestOperation.Data != null) ? ((Array)(RequestOperation.Data)).Length : 0, ref lSizeBuffer, 0, ref lBlockCipherMode);

										SBUtils.__Global.SetLength(ref lOutput, lBlockCipherMode);
										((SBSymmetricCrypto.TElSymmetricCrypto)(lCrypt)).Decrypt(RequestOperation.Data, 0, (RequestOperation.Data != null) ? ((Array)(RequestOperation.Data)).Length : 0, ref lOutput, 0, ref lBlockCipherMode);

										if (lBlockCipherMode > 0)
											SBUtils.__Global.SetLength(ref lOutput, lBlockCipherMode);
										else
											SBUtils.__Global.SetLength(ref lOutput, 0);
									}
									else
									{
										// Multi-part updates use the same size-then-fill pattern
										// with DecryptUpdate. The output is not returned to the
										// client yet; it is appended to the entry's accumulated
										// data.
										lBlockCipherMode = 0;
										((SBSymmetricCrypto.TElSymmetricCrypto)(lCrypt)).DecryptUpdate(RequestOperation.Data, 0, (RequestOperation.Data != null) ? ((Array)(RequestOperation.Data)).Length : 0, ref lSizeBuffer, 0, ref lBlockCipherMode);
										SBUtils.__Global.SetLength(ref lOutput, lBlockCipherMode);

										((SBSymmetricCrypto.TElSymmetricCrypto)(lCrypt)).DecryptUpdate(RequestOperation.Data, 0, (RequestOperation.Data != null) ? ((Array)(RequestOperation.Data)).Length : 0, ref lOutput, 0, ref lBlockCipherMode);
										SBUtils.__Global.SetLength(ref lOutput, lBlockCipherMode);
										FSavingEncryptList.Datas[lSavedEncryptIndex] = SBUtils.__Global.SBConcatArrays(FSavingEncryptList.Datas[lSavedEncryptIndex], lOutput);
									}
								}
								else
									lOutput = SBUtils.__Global.EmptyArray();
								
								// Final always has a saved entry here because of the indicator
								// check earlier. The finalization output is appended to everything
								// accumulated so far, and the entry is then removed from the list.
								if (RequestOperation.FinalIndicator)
								{
									lBlockCipherMode = 0;
									((SBSymmetricCrypto.TElSymmetricCrypto)(lCrypt)).FinalizeDecryption(ref lSizeBuffer, 0, ref lBlockCipherMode);
									if (lBlockCipherMode > 0)
									{
										SBUtils.__Global.SetLength(ref lOutput, lBlockCipherMode);
										((SBSymmetricCrypto.TElSymmetricCrypto)(lCrypt)).FinalizeDecryption(ref lOutput, 0, ref lBlockCipherMode);
										SBUtils.__Global.SetLength(ref lOutput, lBlockCipherMode);
										lOutput = SBUtils.__Global.SBConcatArrays(FSavingEncryptList.Datas[lSavedEncryptIndex], lOutput);
									}
									else
										lOutput = SBUtils.__Global.CloneArray(FSavingEncryptList.Datas[lSavedEncryptIndex]);

									FSavingEncryptList.Remove(lSavedEncryptIndex);
								}
							}
							catch (Exception E)
							{
								lE = E;
								// An error during an Init or Final call drops the list entry. An
								// error in a middle update call leaves the entry in place for the
								// client.
								if ((lSavedEncryptIndex != -1) && (RequestOperation.InitIndicator || RequestOperation.FinalIndicator))
									FSavingEncryptList.Remove(lSavedEncryptIndex);
								FailureResponse(RequestOperation.Operation, 10, lE.Message, RequestOperation.UniqueID, null);
								return;
							}
						}
						break;

					case 4:
						// Type 4 needs public-key material in storage. Otherwise the request fails
						// with code 10, the same as the symmetric mismatch.
						if (!(((SBUniversalKeyStorage.TElUniversalKeyStorage)FStorage)[lObjectIndex] is SBPublicKeyCrypto.TElPublicKeyMaterial))
						{
							FailureResponse(RequestOperation.Operation, 10, "Object type does not match type of cryptographic object provided", RequestOperation.UniqueID, null);
							return;
						}
						
						try
						{
							((SBPublicKeyCrypto.TElRSAPublicKeyCrypto)(lCrypt)).KeyMaterial = ((SBPublicKeyCrypto.TElPublicKeyMaterial)(((SBUniversalKeyStorage.TElUniversalKeyStorage)FStorage)[lObjectIndex]));
							// The key is assigned before the InitIndicator check, so a multi-part
							// request with a type-4 key is refused with code 8 and its crypto
							// object is still freed in the outer finally.
							if (RequestOperation.InitIndicator)
							{
								FailureResponse(RequestOperation.Operation, 8, "Multi-part decryption with private key not supported", RequestOperation.UniqueID, null);
								return;
							}

							// RSA decryption also runs twice. The first call returns the needed
							// size in lBlockCipherMode, and the second fills the resized buffer.
							lBlockCipherMode = 0;
							((SBPublicKeyCrypto.TElRSAPublicKeyCrypto)(lCrypt)).Decrypt(RequestOperation.Data, 0, (RequestOperation.Data != null) ? ((Array)(RequestOperation.Data)).Length : 0, ref lOutput, 0, ref lBlockCipherMode);

							SBUtils.__Global.SetLength(ref lOutput, lBlockCipherMode);
							((SBPublicKeyCrypto.TElRSAPublicKeyCrypto)(lCrypt)).Decrypt(RequestOperation.Data, 0, (RequestOperation.Data != null) ? ((Array)(RequestOperation.Data)).Length : 0, ref lOutput, 0, ref lBlockCipherMode);
							SBUtils.__Global.SetLength(ref lOutput, lBlockCipherMode);
						}
						catch (Exception E)
						{
							lE = E;
							FailureResponse(RequestOperation.Operation, 10, lE.Message, RequestOperation.UniqueID, null);
							return;
						}
						break;

					case 1:
						try
						{
							((SBPublicKeyCrypto.TElRSAPublicKeyCrypto)(lCrypt)).KeyMaterial = FStorage[lObjectIndex].KeyMaterial;
							if (RequestOperation.InitIndicator)
							{
								FailureResponse(RequestOperation.Operation, 8, "Multi-part decryption with private key not supported", RequestOperation.UniqueID, null);
								return;
							}

							lBlockCipherMode = 0;
							((SBPublicKeyCrypto.TElRSAPublicKeyCrypto)(lCrypt)).Decrypt(RequestOperation.Data, 0, (RequestOperation.Data != null) ? ((Array)(RequestOperation.Data)).Length : 0, ref lOutput, 0, ref lBlockCipherMode);

							SBUtils.__Global.SetLength(ref lOutput, lBlockCipherMode);
							((SBPublicKeyCrypto.TElRSAPublicKeyCrypto)(lCrypt)).Decrypt(RequestOperation.Data, 0, (RequestOperation.Data != null) ? ((Array)(RequestOperation.Data)).Length : 0, ref lOutput, 0, ref lBlockCipherMode);
							SBUtils.__Global.SetLength(ref lOutput, lBlockCipherMode);
						}
						catch (Exception E)
						{
							lE = E;
							FailureResponse(RequestOperation.Operation, 10, lE.Message, RequestOperation.UniqueID, null);
							return;
						}
						break;

					default:
						FailureResponse(RequestOperation.Operation, 12, "Object specified is not able to be used for decryption", RequestOperation.UniqueID, null);
						return;
				}
			}
			finally
			{
				// The crypto object is freed only when it does not belong to a list entry. Objects
				// saved for multi-part operations stay alive between requests.
				if (lSavedEncryptIndex == -1)
				{
					lTmp = lCrypt;
					SBUtils.__Global.FreeAndNil(ref lTmp);
					lCrypt = (SBCustomCrypto.TElCustomCrypto)(lTmp);
				}
			}
			
			// One-shot and final calls return the plaintext with an empty correlation value. Init
			// and middle calls return empty data with the correlation value, so the client can
			// send the next part.
			if ((lSavedEncryptIndex == -1) || RequestOperation.FinalIndicator)
				Decrypt(0, lID, lOutput, SBUtils.__Global.EmptyArray(), RequestOperation.UniqueID, null, null);
			else
				Decrypt(0, lID, SBUtils.__Global.EmptyArray(), Seed, RequestOperation.UniqueID, null, null);
			
			// Reached only after a response has been sent through Decrypt. Every failure path
			// returns earlier with Success still false.
			Success = true;
		}
		#endregion
	}
}
