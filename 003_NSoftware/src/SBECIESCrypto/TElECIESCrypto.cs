/*
 * Implements elliptic-curve integrated encryption. Encryption generates an ephemeral key pair on
 * the recipient's curve and agrees a shared secret with the recipient's public point. A
 * counter-hash KDF turns that secret into a CBC cipher key and a MAC key, and the output is the
 * ephemeral public key, then the ciphertext, then a trailing MAC tag. Decryption first collects
 * the leading FPubKeySize bytes as the sender's key and derives the same keys from the private D,
 * while always holding back the last FTagSize bytes seen as the tag. Both directions run
 * Initialize, Update, Finalize over shared state (FPubKey, FMAC, FMacKey, FSymmetricCrypto,
 * FHashFunction), so one instance carries one message at a time.
 */
using System;
using System.IO;
using SBBaseClasses;
using SBCryptoProv;
using SBCustomCrypto;
using SBECCommon;
using SBECMath;
using SBEncoding;
using SBHashFunction;
using SBMath;
using SBPublicKeyCrypto;
using SBStrUtils;
using SBSymmetricCrypto;
using SBTypes;
using SBUtils;

namespace SBECIESCrypto {
	[PopulateAsyncMethods(true)]
	public partial class TElECIESCrypto: TElCustomCrypto {
		/// <summary>
		/// Recipient's EC key: its public point is used when encrypting and its D when decrypting,
		/// and its curve settings are copied into the working key material in KeyAgreement and
		/// InitializeEncryption.
		/// </summary>
		internal TElECKeyMaterial FKeyMaterial;
		internal TSBProgressEvent FOnProgress;
		internal TElCustomCryptoProvider FCryptoProvider;
		internal TElCustomCryptoProviderManager FCryptoProviderManager;
		internal TSBSymmetricCipherPadding FPadding;
		internal Int32 FEncAlgorithm;
		internal Int32 FHashAlgorithm;
		internal Int32 FMACAlgorithm;
		/// <summary>
		/// Chooses which bytes of the agreed point KeyAgreement returns as the shared secret.
		/// </summary>
		internal TSBECIESKAType FKAType;
		internal TSBECIESKDFType FKDFType;
		internal TSBECIESKDFInterpretation FKDFInterpretation;
		/// <summary>
		/// Number of KDF output bytes used as the MAC key; it defaults to the tag size but is
		/// stored separately.
		/// </summary>
		internal Int32 FMACKeySize;
		/// <summary>
		/// Tag length in bytes, also the number of trailing input bytes that decryption keeps back
		/// as the tag candidate.
		/// </summary>
		internal Int32 FTagSize;
		internal Byte[] FKDFOptionalInfo;
		internal Byte[] FMACOptionalInfo;
		internal Boolean FUseCofactor;
		internal Boolean FBCCompatible;
		internal TSBSymmetricCryptoEncoding FInputEncoding;
		internal TSBSymmetricCryptoEncoding FOutputEncoding;
		/// <summary>
		/// Base64 state used while decoding ciphertext input during decryption.
		/// </summary>
		internal TSBBase64Context FInB64Ctx;
		/// <summary>
		/// Base64 state used while encoding output during encryption, reset in
		/// InitializeEncryption.
		/// </summary>
		internal TSBBase64Context FOutB64Ctx;
		/// <summary>
		/// Ephemeral public key bytes: during encryption the generated key, emitted once by the
		/// first output call and then emptied; during decryption the sender's key, filled chunk by
		/// chunk.
		/// </summary>
		internal Byte[] FPubKey;
		/// <summary>
		/// Length the incoming public key must reach in DecryptUpdate before keys are derived and
		/// decryption starts.
		/// </summary>
		internal Int32 FPubKeySize;
		/// <summary>
		/// During decryption, the last bytes received so far (at most FTagSize), compared with the
		/// computed MAC in FinalizeDecryption.
		/// </summary>
		internal Byte[] FMAC;
		/// <summary>
		/// MAC key cut from the KDF output; InitializeMAC reads it, so it must be set before that
		/// call.
		/// </summary>
		internal Byte[] FMacKey;
		/// <summary>
		/// Symmetric cipher for the current message, created by key setup and freed when the
		/// message is finalized.
		/// </summary>
		internal TElSymmetricCrypto FSymmetricCrypto;
		/// <summary>
		/// MAC instance for the current message, created by InitializeMAC and freed by FinalizeMAC.
		/// </summary>
		internal TElHashFunction FHashFunction;
		/// <summary>
		/// Preset IV; empty means a zero-filled IV of the cipher block length is used.
		/// </summary>
		internal Byte[] FIV;

		internal void SetKDFOptionalInfo(Byte[] Value) {
			FKDFOptionalInfo = SBUtils.__Global.CloneArray(Value);
		}

		internal void SetMACOptionalInfo(Byte[] Value) {
			FMACOptionalInfo = SBUtils.__Global.CloneArray(Value);
		}

		internal void SetIV(Byte[] Value) {
			FIV = SBUtils.__Global.CloneArray(Value);
		}

		/// <summary>
		/// Returns false only when a handler sets the cancel flag; with no handler attached it
		/// returns true. The stream and buffer methods throw when it returns false.
		/// </summary>
		protected Boolean DoProgress(Int64 Total, Int64 Current) {
			Boolean cancel = false;
			Boolean result = default(Boolean);
			cancel = false;
			if (FOnProgress != null) {
				FOnProgress(this, Total, Current, ref cancel);
			}
			result = !cancel;
			return result;
		}
		protected void SetKeyMaterial(TElECKeyMaterial Material) {
			FKeyMaterial = Material;
		}
		/// <summary>
		/// Multiplies the point (QX, QY) by the scalar D on the curve of FKeyMaterial and turns the
		/// resulting point into the shared secret selected by FKAType. Encryption passes the
		/// ephemeral D with the recipient's point, decryption passes the recipient's D with the
		/// sender's ephemeral point, so both sides reach the same point. The nested try/finally
		/// blocks pair every LCreate with its LDestroy even if a later step throws.
		/// </summary>
		protected Byte[] KeyAgreement(Byte[] D, Byte[] QX, Byte[] QY) {
			SBMath.TLInt lD = null;
			SBMath.TLInt lQX = null;
			SBMath.TLInt lQY = null;
			SBMath.TLInt lA = null;
			SBMath.TLInt lB = null;
			SBMath.TLInt lDCopy = null;
			SBMath.TLInt lP = null;
			SBMath.TLInt lRX = null;
			SBMath.TLInt lRY = null;
			Int32 xSize = 0;
			Int32 ySize = 0;
			Int32 index = 0;
			Byte[] xBuf = null;
			Byte[] yBuf = null;
			TElECKeyMaterial keyMaterial = null;
			TElHashFunction hashFunction = null;
			Byte[] result = SBUtils.__Global.EmptyArray();
			SBMath.__Global.LCreate(out lD);
			try {
				SBMath.__Global.LCreate(out lQX);
				try {
					SBMath.__Global.LCreate(out lQY);
					try {
						SBMath.__Global.LCreate(out lA);
						try {
							SBMath.__Global.LCreate(out lB);
							try {
								SBMath.__Global.LCreate(out lDCopy);
								try {
									SBMath.__Global.LCreate(out lP);
									try {
										SBMath.__Global.LCreate(out lRX);
										try {
											SBMath.__Global.LCreate(out lRY);
											try {
												keyMaterial = new TElECKeyMaterial();
												try {
													// With Curve 25088 all settings are copied from
													// FKeyMaterial by Assign; any other value is copied
													// alone as Curve.
													if (FKeyMaterial.Curve != 25088) {
														keyMaterial.Curve = FKeyMaterial.Curve;
													} else {
														keyMaterial.Assign(FKeyMaterial);
													}
													if (keyMaterial.FieldType == 24577) {
														// Coordinate byte length from the bit count of P,
														// rounded up: a 256-bit P gives (256 + 7) >> 3 = 32
														// bytes.
														xSize = (SBUtils.__Global.BufferBitCount(keyMaterial.P, 0, (keyMaterial.P == null ? 0 :  keyMaterial.P.Length)) + 7) >> 3;
													} else {
														// For the other field type one bit is dropped before
														// rounding up: a 164-bit P gives (164 + 7 - 1) >> 3
														// = 21 bytes.
														xSize = (SBUtils.__Global.BufferBitCount(keyMaterial.P, 0, (keyMaterial.P == null ? 0 :  keyMaterial.P.Length)) + 7 - 1) >> 3;
													}
													ySize = xSize;
													SBUtils.__Global.PointerToLInt(ref lP, keyMaterial.P, (keyMaterial.P == null ? 0 :  keyMaterial.P.Length));
													SBECCommon.__Global.BufferToFieldElement(D, ref lD, lP);
													SBECCommon.__Global.BufferToFieldElement(QX, ref lQX, lP);
													SBECCommon.__Global.BufferToFieldElement(QY, ref lQY, lP);
													SBECCommon.__Global.BufferToFieldElement(keyMaterial.A, ref lA, lP);
													SBECCommon.__Global.BufferToFieldElement(keyMaterial.B, ref lB, lP);
													// With the cofactor option, D becomes D times H by
													// adding the saved copy H - 1 more times; for H = 4
													// the loop runs for index 2, 3 and 4 and leaves D +
													// D + D + D.
													if (UseCofactor && keyMaterial.H > 1) {
														SBMath.__Global.LCopy(ref lDCopy, lD);
														for (index = 2; index <= keyMaterial.H; index++) {
															SBMath.__Global.LAdd(lD, lDCopy, ref lD);
														}
													}
													// The scalar multiplication routine is picked by
													// field type, each writing the result point into lRX
													// and lRY.
													if (keyMaterial.FieldType == 24577) {
														SBECMath.__Global.ECPFpExpJA(lQX, lQY, lP, lA, lD, ref lRX, ref lRY, keyMaterial.Field);
													} else if (keyMaterial.FieldType == 24578) {
														SBECMath.__Global.ECPF2mPExpLDA(lQX, lQY, lA, lB, lP, lD, ref lRX, ref lRY, keyMaterial.Field);
													}
													// The size is passed by reference to
													// LIntToPointerTrunc, so xSize and ySize can change
													// to the length it reports.
													SBUtils.__Global.SetLength(ref xBuf, xSize);
													SBUtils.__Global.LIntToPointerTrunc(lRX, ref xBuf, ref xSize);
													SBUtils.__Global.SetLength(ref yBuf, ySize);
													SBUtils.__Global.LIntToPointerTrunc(lRY, ref yBuf, ref ySize);
													// katPoint gives X followed by Y and katCoordinate
													// gives X alone; the two hash variants digest those
													// same bytes with the fixed algorithm 28929, not
													// FHashAlgorithm.
													switch (FKAType) {
														case TSBECIESKAType.katPoint: {
																result = SBUtils.__Global.SBConcatArrays(xBuf, yBuf);
																break;
															}
														case TSBECIESKAType.katCoordinate: {
																result = SBUtils.__Global.CloneArray(xBuf);
																break;
															}
														case TSBECIESKAType.katHashPoint: {
																hashFunction = new TElHashFunction(28929, (TElCustomCryptoProvider)null);
																hashFunction.Reset();
																hashFunction.Update(SBUtils.__Global.SBConcatArrays(xBuf, yBuf), 0, (SBUtils.__Global.SBConcatArrays(xBuf, yBuf) == null ? 0 :  SBUtils.__Global.SBConcatArrays(xBuf, yBuf).Length));
																result = hashFunction.Finish();
																break;
															}
														case TSBECIESKAType.katHashCoordinate: {
																hashFunction = new TElHashFunction(28929, (TElCustomCryptoProvider)null);
																hashFunction.Reset();
																hashFunction.Update(xBuf, 0, (xBuf == null ? 0 :  xBuf.Length));
																result = hashFunction.Finish();
																break;
															}
													}
													// In compatible mode FPubKey is put in front of the
													// secret. It holds the generated key while
													// encrypting and the received key while decrypting,
													// so both sides prepend the same bytes.
													if (FBCCompatible) {
														result = SBUtils.__Global.SBConcatArrays(FPubKey, result);
													}
												} finally {
													{
														object keyObject = keyMaterial;
														SBUtils.__Global.FreeAndNil(ref keyObject);
														keyMaterial = (TElECKeyMaterial) keyObject;
													}
												}
											} finally {
												SBMath.__Global.LDestroy(ref lRY);
											}
										} finally {
											SBMath.__Global.LDestroy(ref lRX);
										}
									} finally {
										SBMath.__Global.LDestroy(ref lP);
									}
								} finally {
									SBMath.__Global.LDestroy(ref lDCopy);
								}
							} finally {
								SBMath.__Global.LDestroy(ref lB);
							}
						} finally {
							SBMath.__Global.LDestroy(ref lA);
						}
					} finally {
						SBMath.__Global.LDestroy(ref lQY);
					}
				} finally {
					SBMath.__Global.LDestroy(ref lQX);
				}
			} finally {
				SBMath.__Global.LDestroy(ref lD);
				SBUtils.__Global.ReleaseArrays(ref xBuf, ref yBuf);
			}
			return result;
		}
		/// <summary>
		/// Expands SharedSecret to Size bytes by hashing SharedSecret, a four-byte counter from
		/// GetBytes32 and FKDFOptionalInfo for consecutive counter values and concatenating the
		/// digests. KDF1 counts from 0 and the other type from 1, with the same number of blocks
		/// either way.
		/// </summary>
		protected Byte[] DeriveKeyKDF(Byte[] SharedSecret, Int32 Size) {
			Int32 counter = 0;
			Int32 digestSize = 0;
			Int32 blockCount = 0;
			TElHashFunction hashFunction = null;
			Byte[] block = null;
			Byte[] output = null;
			Byte[] result = null;
			if (IsHashAlgorithmSupported(FHashAlgorithm)) {
				hashFunction = new TElHashFunction(FHashAlgorithm, (TElCustomCryptoProvider)null);
				try {
					try {
						// Digest size in bytes, rounded up: 160 bits gives ((160 - 1) >> 3) + 1 =
						// 20.
						digestSize = ((TElHashFunction.GetDigestSizeBits(FHashAlgorithm, null) - 1) >> 3) + 1;
						// Blocks needed, rounded up: Size 36 with a 20-byte digest gives 35 / 20 +
						// 1 = 2.
						blockCount = (Size - 1) / digestSize + 1;
						// KDF1 shifts the range to 0..blockCount-1, the other type keeps
						// 1..blockCount; in the example both hash two blocks for 40 bytes.
						if (FKDFType == TSBECIESKDFType.ktKDF1) {
							counter = 0;
							blockCount--;
						} else {
							counter = 1;
						}
						SBUtils.__Global.SetLength(ref output, 0);
						for (; counter <= blockCount; counter++) {
							block = SBUtils.__Global.SBConcatArrays(SharedSecret, SBUtils.__Global.GetBytes32((UInt32) counter), FKDFOptionalInfo);
							hashFunction.Reset();
							hashFunction.Update(block, 0, (block == null ? 0 :  block.Length));
							output = SBUtils.__Global.SBConcatArrays(output, hashFunction.Finish());
						}
						// The concatenated digests are cut to exactly Size bytes, 40 down to 36 in
						// the example.
						SBUtils.__Global.SetLength(ref output, Size);
						result = SBUtils.__Global.CloneArray(output);
					} finally {
						{
							object hashObject = hashFunction;
							SBUtils.__Global.FreeAndNil(ref hashObject);
							hashFunction = (TElHashFunction) hashObject;
						}
						SBUtils.__Global.ReleaseArrays(ref block, ref output);
					}
				} catch (Exception exception) {
					if (SBBaseClasses.__Global.DefaultExceptionHandler(exception, InternalObjectID)) {
						throw;
					}
					throw new EElECIESCryptoError(exception.Message);
				}
			} else {
				throw new EElECIESCryptoError(String.Format("Unsupported hash algorithm {0}", SBStrUtils.__Global.IntToStr(FHashAlgorithm)));
			}
			return result;
		}
		/// <summary>
		/// Replaces any earlier MAC instance with a new keyed hash of FMACAlgorithm over FMacKey.
		/// It runs right after the KDF split in InitializeEncryption and in DecryptUpdate, so
		/// FMacKey already holds the current key.
		/// </summary>
		protected void InitializeMAC() {
			TElHMACKeyMaterial keyMaterial = null;
			if (FHashFunction != null) {
				{
					object hashObject = FHashFunction;
					SBUtils.__Global.FreeAndNil(ref hashObject);
					FHashFunction = (TElHashFunction) hashObject;
				}
			}
			keyMaterial = new TElHMACKeyMaterial(null);
			keyMaterial.Key = FMacKey;
			try {
				FHashFunction = new TElHashFunction(FMACAlgorithm, keyMaterial, FCryptoProviderManager, null);
			} catch (Exception exception) {
				if (SBBaseClasses.__Global.DefaultExceptionHandler(exception, InternalObjectID)) {
					throw;
				}
			}
		}
		/// <summary>
		/// Feeds bytes to the current MAC instance; the callers in this class pass only ciphertext,
		/// never the public key or the tag.
		/// </summary>
		protected void UpdateMAC(Byte[] Mes, Int32 MesIndex, Int32 MesSize) {
			FHashFunction.Update(Mes, MesIndex, MesSize);
		}
		/// <summary>
		/// After the ciphertext, appends FMACOptionalInfo and, in compatible mode, eight zero
		/// bytes, then returns the tag. FHashFunction is freed afterwards, so the next message
		/// needs InitializeMAC again.
		/// </summary>
		protected Byte[] FinalizeMAC() {
			Byte[] zeroes = null;
			Byte[] result = null;
			FHashFunction.Update(FMACOptionalInfo, 0, (FMACOptionalInfo == null ? 0 :  FMACOptionalInfo.Length));
			if (FBCCompatible) {
				SBUtils.__Global.SetLength(ref zeroes, 8);
				FHashFunction.Update(zeroes, 0, (zeroes == null ? 0 :  zeroes.Length));
			}
			result = SBUtils.__Global.CloneArray(FHashFunction.Finish());
			{
				object hashObject = FHashFunction;
				SBUtils.__Global.FreeAndNil(ref hashObject);
				FHashFunction = (TElHashFunction) hashObject;
			}
			return result;
		}
		/// <summary>
		/// The tag trails the ciphertext and the end of input is not known in advance, so the last
		/// FTagSize bytes received so far stay in FMAC and only the bytes before them are MACed and
		/// decrypted. With FTagSize 20, an FMAC of 20 bytes and a Mes of 30, joined is 50: the
		/// first 30 are decrypted and the last 20 become the new FMAC.
		/// </summary>
		protected void InnerDecryptUpdate(Byte[] Mes, ref Byte[] OutBuffer, Int32 OutIndex, ref Int32 OutSize) {
			Byte[] joined = null;
			Int32 dataSize = 0;
			try {
				joined = SBUtils.__Global.SBConcatMultipleArrays(FMAC, Mes);
				// While no more than FTagSize bytes have arrived in total, all of them are stored
				// as the tag candidate and nothing is output.
				if ((joined == null ? 0 :  joined.Length) <= FTagSize) {
					SBUtils.__Global.SetLength(ref FMAC, (joined == null ? 0 :  joined.Length));
					SBUtils.__Global.SBMove(joined, 0, FMAC, 0, (joined == null ? 0 :  joined.Length));
					OutSize = 0;
					return;
				}
				dataSize = (joined == null ? 0 :  joined.Length) - FTagSize;
				SBUtils.__Global.SetLength(ref Mes, dataSize);
				SBUtils.__Global.SBMove(joined, 0, Mes, 0, dataSize);
				SBUtils.__Global.SetLength(ref FMAC, FTagSize);
				SBUtils.__Global.SBMove(joined, dataSize, FMAC, 0, FTagSize);
				UpdateMAC(Mes, 0, (Mes == null ? 0 :  Mes.Length));
				FSymmetricCrypto.DecryptUpdate(Mes, 0, (Mes == null ? 0 :  Mes.Length), ref OutBuffer, OutIndex, ref OutSize);
			} finally {
				SBUtils.__Global.ReleaseArrays(ref Mes, ref joined);
			}
		}
		/// <summary>
		/// Returns the bit length of Buf, its byte count times 8, as the bytes of an Int64 from
		/// GetByteArrayFromInt64BE; a null or empty Buf gives 0.
		/// </summary>
		protected Byte[] GetLengthTag(Byte[] Buf) {
			Byte[] result = null;
			result = SBUtils.__Global.GetByteArrayFromInt64BE((Int64) ((Buf == null ? 0 :  Buf.Length) * 8));
			return result;
		}
		/// <summary>
		/// ORs together the XOR of each byte pair over Count bytes, so every byte is visited no
		/// matter where the first mismatch is; both arrays must hold at least Count bytes.
		/// </summary>
		private static Boolean TagsEqual(Byte[] A, Byte[] B, Int32 Count) {
			Int32 index = 0;
			Int32 diff = 0;
			for (index = 0; index < Count; index++) {
				diff |= A[index] ^ B[index];
			}
			return diff == 0;
		}
		/// <summary>
		/// Rejects any algorithm ID missing from the MetaClass lists before storing it, then sets
		/// defaults: tag and MAC key size equal to the MAC digest size in bytes, PKCS5 padding,
		/// katCoordinate, KDF1, cipher key first in the KDF output, empty optional info, public
		/// key, MAC key and IV, cofactor and compatible mode off, and binary encodings.
		/// </summary>
		public TElECIESCrypto(Int32 EncAlgID, Int32 HashAlgID, Int32 MACAlgID, TElCustomCryptoProvider CryptoProvider = null)
			 : base() {
			FCryptoProvider = CryptoProvider;
			if (!IsEncAlgorithmSupported(EncAlgID)) {
				throw new EElECIESCryptoError(String.Format("Unsupported encryption algorithm {0}", EncAlgID));
			}
			if (!IsHashAlgorithmSupported(HashAlgID)) {
				throw new EElECIESCryptoError(String.Format("Unsupported hash algorithm {0}", HashAlgID));
			}
			if (!IsMACAlgorithmSupported(MACAlgID)) {
				throw new EElECIESCryptoError(String.Format("Unsupported MAC algorithm {0}", MACAlgID));
			}
			FEncAlgorithm = EncAlgID;
			FHashAlgorithm = HashAlgID;
			FMACAlgorithm = MACAlgID;
			// Digest bits divided by 8, truncated: a 160-bit MAC gives a 20-byte tag.
			FTagSize = TElHashFunction.GetDigestSizeBits(FMACAlgorithm, null) >> 3;
			FMACKeySize = FTagSize;
			FPadding = TSBSymmetricCipherPadding.cpPKCS5;
			FKAType = TSBECIESKAType.katCoordinate;
			FKDFType = TSBECIESKDFType.ktKDF1;
			FKDFInterpretation = TSBECIESKDFInterpretation.kiEncMac;
			FKDFOptionalInfo = SBUtils.__Global.EmptyArray();
			FMACOptionalInfo = SBUtils.__Global.EmptyArray();
			FUseCofactor = false;
			FBCCompatible = false;
			FInputEncoding = TSBSymmetricCryptoEncoding.skeBinary;
			FOutputEncoding = TSBSymmetricCryptoEncoding.skeBinary;
			FPubKey = SBUtils.__Global.EmptyArray();
			FMacKey = SBUtils.__Global.EmptyArray();
			FIV = SBUtils.__Global.EmptyArray();
		}
		/// <summary>
		/// Uses MAC algorithm 29441 by default.
		/// </summary>
		public TElECIESCrypto(Int32 EncAlgID, Int32 HashAlgID, TElCustomCryptoProvider CryptoProvider = null)
			 : this(EncAlgID, HashAlgID, 29441, CryptoProvider) {
		}
		/// <summary>
		/// Uses hash algorithm 28929 and MAC algorithm 29441 by default.
		/// </summary>
		public TElECIESCrypto(Int32 EncAlgID, TElCustomCryptoProvider CryptoProvider = null)
			 : this(EncAlgID, 28929, 29441, CryptoProvider) {
		}
		/// <summary>
		/// Uses the fixed IDs 28675, 28929 and 29441 for cipher, hash and MAC.
		/// </summary>
		public TElECIESCrypto(TElCustomCryptoProvider CryptoProvider = null)
			 : this(28675, 28929, 29441, CryptoProvider) {
		}
		/// <summary>
		/// Same checks and defaults as the provider-only constructor, and also stores the provider
		/// manager used later by the cipher factory, the key material and the MAC.
		/// </summary>
		public TElECIESCrypto(Int32 EncAlgID, Int32 HashAlgID, Int32 MACAlgID, TElCustomCryptoProviderManager Manager, TElCustomCryptoProvider CryptoProvider)
			 : base() {
			FCryptoProvider = CryptoProvider;
			FCryptoProviderManager = Manager;
			if (!IsEncAlgorithmSupported(EncAlgID)) {
				throw new EElECIESCryptoError(String.Format("Unsupported encryption algorithm {0}", EncAlgID));
			}
			if (!IsHashAlgorithmSupported(HashAlgID)) {
				throw new EElECIESCryptoError(String.Format("Unsupported hash algorithm {0}", HashAlgID));
			}
			if (!IsMACAlgorithmSupported(MACAlgID)) {
				throw new EElECIESCryptoError(String.Format("Unsupported MAC algorithm {0}", MACAlgID));
			}
			FEncAlgorithm = EncAlgID;
			FHashAlgorithm = HashAlgID;
			FMACAlgorithm = MACAlgID;
			FTagSize = TElHashFunction.GetDigestSizeBits(FMACAlgorithm, null) >> 3;
			FMACKeySize = FTagSize;
			FPadding = TSBSymmetricCipherPadding.cpPKCS5;
			FKAType = TSBECIESKAType.katCoordinate;
			FKDFType = TSBECIESKDFType.ktKDF1;
			FKDFInterpretation = TSBECIESKDFInterpretation.kiEncMac;
			FKDFOptionalInfo = SBUtils.__Global.EmptyArray();
			FMACOptionalInfo = SBUtils.__Global.EmptyArray();
			FUseCofactor = false;
			FBCCompatible = false;
			FInputEncoding = TSBSymmetricCryptoEncoding.skeBinary;
			FOutputEncoding = TSBSymmetricCryptoEncoding.skeBinary;
			FPubKey = SBUtils.__Global.EmptyArray();
			FMacKey = SBUtils.__Global.EmptyArray();
			FIV = SBUtils.__Global.EmptyArray();
		}
		/// <summary>
		/// Defaults the MAC algorithm to 29441.
		/// </summary>
		public TElECIESCrypto(Int32 EncAlgID, Int32 HashAlgID, TElCustomCryptoProviderManager Manager, TElCustomCryptoProvider CryptoProvider)
			 : this(EncAlgID, HashAlgID, 29441, Manager, CryptoProvider) {
		}
		/// <summary>
		/// Defaults the hash to 28929 and the MAC to 29441.
		/// </summary>
		public TElECIESCrypto(Int32 EncAlgID, TElCustomCryptoProviderManager Manager, TElCustomCryptoProvider CryptoProvider)
			 : this(EncAlgID, 28929, 29441, Manager, CryptoProvider) {
		}
		/// <summary>
		/// Uses the fixed IDs 28675, 28929 and 29441.
		/// </summary>
		public TElECIESCrypto(TElCustomCryptoProviderManager Manager, TElCustomCryptoProvider CryptoProvider)
			 : this(28675, 28929, 29441, Manager, CryptoProvider) {
		}
		/// <summary>
		/// Releases the byte arrays held for the current settings and message before the base class
		/// teardown.
		/// </summary>
		public override void Destroy() {
			SBUtils.__Global.ReleaseArrays(ref FKDFOptionalInfo, ref FMACOptionalInfo, ref FPubKey, ref FMacKey, ref FIV);
			base.Destroy();
		}
		/// <summary>
		/// Each of the three static checks delegates to MetaClass.Instance, which scans a global
		/// list of accepted IDs.
		/// </summary>
		public static Boolean IsEncAlgorithmSupported(Int32 AlgID) {
			return MetaClass.Instance.IsEncAlgorithmSupported(AlgID);
		}
		public static Boolean IsHashAlgorithmSupported(Int32 AlgID) {
			return MetaClass.Instance.IsHashAlgorithmSupported(AlgID);
		}
		public static Boolean IsMACAlgorithmSupported(Int32 AlgID) {
			return MetaClass.Instance.IsMACAlgorithmSupported(AlgID);
		}
		/// <summary>
		/// Prepares one message. It generates an ephemeral key on the recipient's curve and stores
		/// its public point in FPubKey, then derives the cipher and MAC keys from the ephemeral D
		/// and the recipient's point. Finally it starts CBC encryption and the MAC. Call it before
		/// EncryptUpdate; both Encrypt overloads call it themselves.
		/// </summary>
		public void InitializeEncryption() {
			Int32 keyLen = 0;
			Int32 blockLen = 0;
			Int32 size = 0;
			Int32 index = 0;
			Byte[] sharedSecret = null;
			Byte[] derived = null;
			Byte[] xBuf = null;
			Byte[] yBuf = null;
			Byte[] iv = null;
			Byte[] key = null;
			TElECKeyMaterial ephemeralKey = null;
			TElSymmetricKeyMaterial keyMaterial = null;
			TElSymmetricCryptoFactory factory = null;
			if (FKeyMaterial == null) {
				throw new EElECIESCryptoError("Key material is not set");
			}
			// A cipher left from an earlier message is freed before a new one is built.
			if (FSymmetricCrypto != null) {
				{
					object cryptoObject = FSymmetricCrypto;
					SBUtils.__Global.FreeAndNil(ref cryptoObject);
					FSymmetricCrypto = (TElSymmetricCrypto) cryptoObject;
				}
			}
			ephemeralKey = new TElECKeyMaterial(FCryptoProvider);
			factory = new TElSymmetricCryptoFactory();
			try {
				factory.CryptoProvider = FCryptoProvider;
				factory.CryptoProviderManager = FCryptoProviderManager;
				factory.GetDefaultKeyAndBlockLengths(FEncAlgorithm, ref keyLen, ref blockLen);
				// A preset IV must match the cipher block length exactly; without one, a
				// zero-filled IV of block length is used.
				if (((FIV == null ? 0 :  FIV.Length) > 0)) {
					if ((FIV == null ? 0 :  FIV.Length) != blockLen) {
						throw new EElECIESCryptoError("Wrong IV length");
					}
					iv = SBStrUtils.__Global.SBCopy(FIV);
				} else {
					SBUtils.__Global.SetLength(ref iv, blockLen);
					for (index = 0; index <= blockLen - 1; index += 1) {
						iv[index] = 0;
					}
				}
				// Curve 25088 copies every setting from the recipient's material; any other curve
				// value is copied alone before Generate.
				if (FKeyMaterial.Curve == 25088) {
					ephemeralKey.Assign(FKeyMaterial);
				} else {
					ephemeralKey.Curve = FKeyMaterial.Curve;
				}
				ephemeralKey.Generate();
				// Same coordinate size rule as KeyAgreement, so X and Y are encoded at one fixed
				// length.
				if (ephemeralKey.FieldType == 24577) {
					size = (SBUtils.__Global.BufferBitCount(ephemeralKey.P, 0, (ephemeralKey.P == null ? 0 :  ephemeralKey.P.Length)) + 7) >> 3;
				} else {
					size = (SBUtils.__Global.BufferBitCount(ephemeralKey.P, 0, (ephemeralKey.P == null ? 0 :  ephemeralKey.P.Length)) + 7 - 1) >> 3;
				}
				SBUtils.__Global.SetLength(ref xBuf, size);
				// QX is right-aligned in xBuf and the leading bytes are zeroed, so a shorter
				// coordinate keeps its value: 31 bytes in a 32-byte buffer leave xBuf[0] = 0.
				SBUtils.__Global.SBMove(ephemeralKey.QX, 0, xBuf, size - (ephemeralKey.QX == null ? 0 :  ephemeralKey.QX.Length), (ephemeralKey.QX == null ? 0 :  ephemeralKey.QX.Length));
				for (index = 0; index <= size - (ephemeralKey.QX == null ? 0 :  ephemeralKey.QX.Length) - 1; index++) {
					xBuf[index] = 0;
				}
				SBUtils.__Global.SetLength(ref yBuf, size);
				// QY is padded the same way as QX.
				SBUtils.__Global.SBMove(ephemeralKey.QY, 0, yBuf, size - (ephemeralKey.QY == null ? 0 :  ephemeralKey.QY.Length), (ephemeralKey.QY == null ? 0 :  ephemeralKey.QY.Length));
				for (index = 0; index <= size - (ephemeralKey.QY == null ? 0 :  ephemeralKey.QY.Length) - 1; index++) {
					yBuf[index] = 0;
				}
				// FPubKey is byte 4, then X, then Y: 1 + 2 * size bytes, 65 for size 32.
				// DecryptUpdate rejects a key whose first byte is not 4.
				FPubKey = SBUtils.__Global.SBConcatMultipleArrays(SBUtils.__Global.GetByteArrayFromByte(4), xBuf, yBuf);
				sharedSecret = KeyAgreement(ephemeralKey.D, FKeyMaterial.QX, FKeyMaterial.QY);
				// Derives keyLen + FMACKeySize bytes, for example 16 + 20 = 36. kiEncMac takes the
				// cipher key from the front and the MAC key after it; any other interpretation
				// reverses the order.
				derived = DeriveKeyKDF(sharedSecret, keyLen + FMACKeySize);
				SBUtils.__Global.SetLength(ref key, keyLen);
				SBUtils.__Global.SetLength(ref FMacKey, FMACKeySize);
				if (FKDFInterpretation == TSBECIESKDFInterpretation.kiEncMac) {
					SBUtils.__Global.SBMove(derived, 0, key, 0, keyLen);
					SBUtils.__Global.SBMove(derived, keyLen, FMacKey, 0, FMACKeySize);
				} else {
					SBUtils.__Global.SBMove(derived, 0, FMacKey, 0, FMACKeySize);
					SBUtils.__Global.SBMove(derived, FMACKeySize, key, 0, keyLen);
				}
				keyMaterial = new TElSymmetricKeyMaterial(FCryptoProviderManager, null);
				keyMaterial.Key = key;
				keyMaterial.IV = iv;
				// The mode is always CBC. Input Base64 is left to the symmetric cipher, while
				// output Base64 is done in this class so the MAC covers raw ciphertext.
				FSymmetricCrypto = factory.CreateInstance(FEncAlgorithm, TSBSymmetricCryptoMode.cmCBC);
				FSymmetricCrypto.Padding = FPadding;
				FSymmetricCrypto.KeyMaterial = keyMaterial;
				FSymmetricCrypto.InputEncoding = FInputEncoding;
				FSymmetricCrypto.InitializeEncryption();
				InitializeMAC();
			} finally {
				{
					object factoryObject = factory;
					SBUtils.__Global.FreeAndNil(ref factoryObject);
					factory = (TElSymmetricCryptoFactory) factoryObject;
				}
				{
					object keyMaterialObject = keyMaterial;
					SBUtils.__Global.FreeAndNil(ref keyMaterialObject);
					keyMaterial = (TElSymmetricKeyMaterial) keyMaterialObject;
				}
				{
					object ephemeralKeyObject = ephemeralKey;
					SBUtils.__Global.FreeAndNil(ref ephemeralKeyObject);
					ephemeralKey = (TElECKeyMaterial) ephemeralKeyObject;
				}
				SBUtils.__Global.ReleaseArrays(ref sharedSecret, ref iv, ref derived, ref key, ref xBuf, ref yBuf);
			}
			// Base64 output state is reset per message and then used by EncryptUpdate and
			// FinalizeEncryption.
			if (FOutputEncoding == TSBSymmetricCryptoEncoding.skeBase64) {
				SBEncoding.__Global.B64InitializeEncoding(ref FOutB64Ctx, 0, TSBEOLMarker.emNone, false);
			}
		}
		/// <summary>
		/// Encrypts from the current position to the end of InStream in reads of at most 16384
		/// bytes, writing each update's output and reporting progress after setup, after each read
		/// and at the end.
		/// </summary>
		public void Encrypt(Stream InStream, Stream OutStream) {
			Int32 readCount = 0;
			Int32 bufSize = 0;
			Int32 outSize = 0;
			Int64 processed = 0;
			Int64 remaining = 0;
			Byte[] inBuf = null;
			Byte[] outBuf = null;
			try {
				remaining = InStream.Length - InStream.Position;
				processed = 0;
				SBUtils.__Global.SetLength(ref inBuf, 16384);
				InitializeEncryption();
				if (!DoProgress((remaining + processed), processed)) {
					throw new EElSymmetricCryptoError("Operation interrupted by user");
				}
				while (remaining > 0) {
					readCount = InStream.Read(inBuf, 0, (Int32) SBUtils.__Global.Min(16384L, remaining));
					remaining -= readCount;
					// Output room per read is the pending public key plus a full read, scaled for
					// Base64. With a 65-byte key and Base64 output, 16449 becomes ((16449 + 2) /
					// 3) << 2 = 21932.
					bufSize = (FPubKey == null ? 0 :  FPubKey.Length) + 16384;
					if (FInputEncoding == TSBSymmetricCryptoEncoding.skeBase64) {
						bufSize = ((bufSize + 3) * 3) >> 2;
					}
					if (FOutputEncoding == TSBSymmetricCryptoEncoding.skeBase64) {
						bufSize = ((bufSize + 2) / 3) << 2;
					}
					outSize = bufSize;
					SBUtils.__Global.SetLength(ref outBuf, outSize);
					EncryptUpdate(inBuf, 0, readCount, ref outBuf, 0, ref outSize);
					OutStream.Write(outBuf, 0, outSize);
					processed += readCount;
					if (!DoProgress((remaining + processed), processed)) {
						throw new EElSymmetricCryptoError("Operation interrupted by user");
					}
				}
				// bufSize keeps the value from the last loop pass. With empty input it is still 0,
				// so FinalizeEncryption is first asked for the size it needs.
				if (bufSize == 0) {
					outSize = 0;
					FinalizeEncryption(ref outBuf, 0, ref outSize);
					bufSize = outSize;
				}
				// FinalizeEncryption writes the last cipher block, the public key if no update
				// sent it yet, and the tag.
				outSize = bufSize;
				SBUtils.__Global.SetLength(ref outBuf, outSize);
				FinalizeEncryption(ref outBuf, 0, ref outSize);
				if (outSize > 0) {
					OutStream.Write(outBuf, 0, outSize);
				}
				if (!DoProgress(processed, processed)) {
					throw new EElSymmetricCryptoError("Operation interrupted by user");
				}
			} finally {
				inBuf = null;
				outBuf = null;
			}
		}
		/// <summary>
		/// Encrypts a whole buffer. OutSize 0 is a size query answered with EstimatedOutputSize, a
		/// nonzero OutSize below that estimate throws, and the input is fed in chunks of at most
		/// 65536 bytes.
		/// </summary>
		public void Encrypt(Byte[] InBuffer, Int32 InIndex, Int32 InSize, ref Byte[] OutBuffer, Int32 OutIndex, ref Int32 OutSize) {
			Int32 estimate = 0;
			Int32 chunkSize = 0;
			Int32 chunkOutSize = 0;
			Int32 inIndex = 0;
			Int32 outIndex = 0;
			Int32 total = 0;
			if (FKeyMaterial == null) {
				throw new EElECIESCryptoError("Key material is not set");
			}
			estimate = EstimatedOutputSize(InSize, true);
			if (OutSize == 0) {
				OutSize = estimate;
				return;
			}
			if (OutSize < estimate) {
				throw new EElSymmetricCryptoError("Output buffer too small");
			}
			InitializeEncryption();
			inIndex = InIndex;
			outIndex = OutIndex;
			total = InSize;
			// Tag space is withheld during the chunk loop so updates cannot use it, and restored
			// before FinalizeEncryption.
			OutSize -= FTagSize;
			while (InSize > 0) {
				chunkSize = (Int32) SBUtils.__Global.Min(65536L, (Int64) InSize);
				chunkOutSize = OutSize;
				EncryptUpdate(InBuffer, inIndex, chunkSize, ref OutBuffer, outIndex, ref chunkOutSize);
				inIndex += chunkSize;
				outIndex += chunkOutSize;
				InSize -= chunkSize;
				OutSize -= chunkOutSize;
				if (!DoProgress(total, total - InSize)) {
					throw new EElSymmetricCryptoError("Operation interrupted by user");
				}
			}
			OutSize += FTagSize;
			FinalizeEncryption(ref OutBuffer, outIndex, ref OutSize);
			outIndex += OutSize;
			// OutSize is returned as the total number of bytes written from OutIndex.
			OutSize = outIndex - OutIndex;
		}
		/// <summary>
		/// Encrypts one chunk and MACs the ciphertext it produces. The first call after
		/// InitializeEncryption puts FPubKey in front of the output and then empties it, so later
		/// calls emit ciphertext only.
		/// </summary>
		public void EncryptUpdate(Byte[] InBuffer, Int32 InIndex, Int32 InSize, ref Byte[] OutBuffer, Int32 OutIndex, ref Int32 OutSize) {
			Int32 estimate = 0;
			Int32 cipherSize = 0;
			Byte[] output = null;
			Byte[] joined = null;
			Byte[] cipher = null;
			if (InSize == 0) {
				OutSize = 0;
				return;
			}
			// A null buffer or OutSize 0 asks for the needed size: the cipher's own estimate plus
			// any pending key, Base64-expanded if needed. A zero estimate is reported as 1 so that
			// passing the answer back is not read as another query.
			if ((OutBuffer == null) || (OutSize == 0)) {
				estimate = 0;
				FSymmetricCrypto.EncryptUpdate(InBuffer, InIndex, InSize, ref OutBuffer, OutIndex, ref estimate);
				estimate += (FPubKey == null ? 0 :  FPubKey.Length);
				if (estimate == 0) {
					OutSize = 1;
				} else if (FOutputEncoding == TSBSymmetricCryptoEncoding.skeBase64) {
					OutSize = ((estimate + 2) / 3) << 2;
				} else {
					OutSize = estimate;
				}
				return;
			}
			if ((FPubKey == null ? 0 :  FPubKey.Length) > 0) {
				// The cipher writes into a temporary buffer sized to what is left after the key;
				// then key and ciphertext are joined and optionally Base64-encoded into OutBuffer.
				cipherSize = OutSize - (FPubKey == null ? 0 :  FPubKey.Length);
				SBUtils.__Global.SetLength(ref cipher, cipherSize);
				FSymmetricCrypto.EncryptUpdate(InBuffer, InIndex, InSize, ref cipher, 0, ref cipherSize);
				SBUtils.__Global.SetLength(ref cipher, cipherSize);
				UpdateMAC(cipher, 0, (cipher == null ? 0 :  cipher.Length));
				joined = SBUtils.__Global.SBConcatMultipleArrays(FPubKey, cipher);
				if (FOutputEncoding == TSBSymmetricCryptoEncoding.skeBase64) {
					SBUtils.__Global.SetLength(ref output, OutSize);
					SBEncoding.__Global.B64Encode(ref FOutB64Ctx, joined, 0, (joined == null ? 0 :  joined.Length), ref output, 0, ref OutSize);
					SBUtils.__Global.SetLength(ref output, OutSize);
				} else {
					output = SBUtils.__Global.CloneArray(joined);
				}
				OutSize = (Int32) (output == null ? 0 :  output.Length);
				SBUtils.__Global.SBMove(output, 0, OutBuffer, OutIndex, OutSize);
				SBUtils.__Global.SetLength(ref FPubKey, 0);
				SBUtils.__Global.ReleaseArrays(ref cipher, ref output);
			} else if (FOutputEncoding == TSBSymmetricCryptoEncoding.skeBase64) {
				cipherSize = OutSize;
				SBUtils.__Global.SetLength(ref cipher, cipherSize);
				FSymmetricCrypto.EncryptUpdate(InBuffer, InIndex, InSize, ref cipher, 0, ref cipherSize);
				SBUtils.__Global.SetLength(ref cipher, cipherSize);
				UpdateMAC(cipher, 0, (cipher == null ? 0 :  cipher.Length));
				SBEncoding.__Global.B64Encode(ref FOutB64Ctx, cipher, 0, (cipher == null ? 0 :  cipher.Length), ref OutBuffer, OutIndex, ref OutSize);
			} else {
				// Binary output: ciphertext goes straight into OutBuffer and is MACed there.
				FSymmetricCrypto.EncryptUpdate(InBuffer, InIndex, InSize, ref OutBuffer, OutIndex, ref OutSize);
				UpdateMAC(OutBuffer, OutIndex, OutSize);
			}
		}
		/// <summary>
		/// Flushes the cipher's last block and completes the MAC. It writes FPubKey, the last block
		/// and the tag; FPubKey is non-empty only when no update emitted it, as with empty input.
		/// FSymmetricCrypto is freed at the end, whether or not the writing succeeds.
		/// </summary>
		public void FinalizeEncryption(ref Byte[] OutBuffer, Int32 OutIndex, ref Int32 OutSize) {
			Int32 remaining = 0;
			Int32 encodedSize = 0;
			Byte[] lastBlock = null;
			Byte[] mac = null;
			Byte[] joined = null;
			Byte[] output = null;
			// OutSize 0 is a size query: final cipher bytes plus pending key plus tag, and for
			// Base64 the encoded length plus 4 more characters plus the EOL size when the context
			// has a trailing EOL.
			if (OutSize == 0) {
				FSymmetricCrypto.FinalizeEncryption(ref lastBlock, 0, ref OutSize);
				OutSize += (Int32) (FPubKey == null ? 0 :  FPubKey.Length) + FTagSize;
				if (FOutputEncoding == TSBSymmetricCryptoEncoding.skeBase64) {
					OutSize = (((OutSize + 2) / 3) << 2) + 4;
					if (FOutB64Ctx.TrailingEol) {
						OutSize += FOutB64Ctx.EOLSize;
					}
				}
				return;
			}
			// Space for the last cipher block after reserving the tag; a negative value means
			// OutSize is smaller than the tag.
			remaining = OutSize - FTagSize;
			if (remaining < 0) {
				throw new EElECIESCryptoError(88080, "Output buffer is too small");
			}
			SBUtils.__Global.SetLength(ref lastBlock, remaining);
			FSymmetricCrypto.FinalizeEncryption(ref lastBlock, 0, ref remaining);
			SBUtils.__Global.SetLength(ref lastBlock, remaining);
			try {
				UpdateMAC(lastBlock, 0, (lastBlock == null ? 0 :  lastBlock.Length));
				mac = FinalizeMAC();
				joined = SBUtils.__Global.SBConcatMultipleArrays(FPubKey, lastBlock, mac);
				if (FOutputEncoding == TSBSymmetricCryptoEncoding.skeBase64) {
					SBUtils.__Global.SetLength(ref output, OutSize);
					encodedSize = OutSize;
					SBEncoding.__Global.B64Encode(ref FOutB64Ctx, joined, 0, (joined == null ? 0 :  joined.Length), ref output, 0, ref encodedSize);
					OutSize -= encodedSize;
					// The closing Base64 characters are written after the encoded bytes at offset
					// encodedSize, with OutSize reduced to the room left, and the total is
					// restored afterwards.
					SBEncoding.__Global.B64FinalizeEncoding(ref FOutB64Ctx, ref output, encodedSize, ref OutSize);
					OutSize += encodedSize;
					SBUtils.__Global.SetLength(ref output, OutSize);
				} else {
					output = SBUtils.__Global.CloneArray(joined);
				}
				OutSize = (Int32) (output == null ? 0 :  output.Length);
				SBUtils.__Global.SBMove(output, 0, OutBuffer, OutIndex, OutSize);
			} finally {
				{
					object cryptoObject = FSymmetricCrypto;
					SBUtils.__Global.FreeAndNil(ref cryptoObject);
					FSymmetricCrypto = (TElSymmetricCrypto) cryptoObject;
				}
				SBUtils.__Global.ReleaseArrays(ref lastBlock, ref mac, ref output);
			}
		}
		/// <summary>
		/// Decrypts InCount bytes, or everything up to the end of InStream when InCount is 0,
		/// capped at what the stream holds, and returns the tag check from FinalizeDecryption.
		/// </summary>
		public Boolean Decrypt(Stream InStream, Stream OutStream, Int32 InCount = 0) {
			Int32 readCount = 0;
			Int32 bufSize = 0;
			Int32 outSize = 0;
			Int64 processed = 0;
			Int64 remaining = 0;
			Byte[] inBuf = null;
			Byte[] outBuf = null;
			Boolean result = default(Boolean);
			try {
				if (InCount == 0) {
					remaining = InStream.Length - InStream.Position;
				} else {
					remaining = SBUtils.__Global.Min((Int64) InCount, InStream.Length - InStream.Position);
				}
				SBUtils.__Global.SetLength(ref inBuf, 16384);
				processed = 0;
				InitializeDecryption();
				if (!DoProgress((remaining + processed), processed)) {
					throw new EElSymmetricCryptoError("Operation interrupted by user");
				}
				while (remaining > 0) {
					readCount = InStream.Read(inBuf, 0, (Int32) SBUtils.__Global.Min(16384L, remaining));
					remaining -= readCount;
					// Same per-read buffer sizing as Encrypt(Stream).
					bufSize = (FPubKey == null ? 0 :  FPubKey.Length) + 16384;
					if (FInputEncoding == TSBSymmetricCryptoEncoding.skeBase64) {
						bufSize = ((bufSize + 3) * 3) >> 2;
					}
					if (FOutputEncoding == TSBSymmetricCryptoEncoding.skeBase64) {
						bufSize = ((bufSize + 2) / 3) << 2;
					}
					outSize = bufSize;
					SBUtils.__Global.SetLength(ref outBuf, outSize);
					DecryptUpdate(inBuf, 0, readCount, ref outBuf, 0, ref outSize);
					OutStream.Write(outBuf, 0, outSize);
					processed += readCount;
					if (!DoProgress((remaining + processed), processed)) {
						throw new EElSymmetricCryptoError("Operation interrupted by user");
					}
				}
				// bufSize keeps the value from the last loop pass; with no input it stays 0, which
				// FinalizeDecryption handles as a size query.
				outSize = bufSize;
				SBUtils.__Global.SetLength(ref outBuf, outSize);
				result = FinalizeDecryption(ref outBuf, 0, ref outSize);
				if (outSize > 0) {
					OutStream.Write(outBuf, 0, outSize);
				}
				if (!DoProgress(processed, processed)) {
					throw new EElSymmetricCryptoError("Operation interrupted by user");
				}
			} finally {
				inBuf = null;
				outBuf = null;
			}
			return result;
		}
		/// <summary>
		/// Decrypts a whole buffer with one DecryptUpdate and then finalizes right after that
		/// update's output. OutSize 0 returns EstimatedOutputSize and true without decrypting
		/// anything.
		/// </summary>
		public Boolean Decrypt(Byte[] InBuffer, Int32 InIndex, Int32 InSize, ref Byte[] OutBuffer, Int32 OutIndex, ref Int32 OutSize) {
			Int32 estimate = 0;
			Int32 updateSize = 0;
			Boolean result = false;
			result = true;
			estimate = EstimatedOutputSize(InSize, false);
			if (OutSize == 0) {
				OutSize = estimate;
				return result;
			}
			if (OutSize < estimate) {
				throw new EElSymmetricCryptoError("Output buffer too small");
			}
			InitializeDecryption();
			updateSize = (Int32) OutSize;
			DecryptUpdate(InBuffer, InIndex, InSize, ref OutBuffer, OutIndex, ref updateSize);
			// The finalize step gets only the space the update left, and OutSize is then set back
			// to the combined total.
			OutSize -= updateSize;
			result = FinalizeDecryption(ref OutBuffer, OutIndex + updateSize, ref OutSize);
			OutSize += updateSize;
			return result;
		}
		/// <summary>
		/// Consumes one chunk of ciphertext. Input first fills FPubKey until it holds FPubKeySize
		/// bytes; at that point keys are derived from FKeyMaterial.D and the sender's point, and
		/// decryption starts. Bytes after the key go to InnerDecryptUpdate, which keeps the
		/// trailing tag back.
		/// </summary>
		public void DecryptUpdate(Byte[] InBuffer, Int32 InIndex, Int32 InSize, ref Byte[] OutBuffer, Int32 OutIndex, ref Int32 OutSize) {
			Int32 estimate = 0;
			Int32 pubKeyLen = 0;
			Int32 offset = 0;
			Int32 dataSize = 0;
			Int32 coordSize = 0;
			Int32 decodedSize = 0;
			Int32 index = 0;
			Int32 keyLen = 0;
			Int32 blockLen = 0;
			Byte[] decoded = null;
			Byte[] sharedSecret = null;
			Byte[] derived = null;
			Byte[] key = null;
			Byte[] iv = null;
			Byte[] qx = null;
			Byte[] qy = null;
			Byte[] payload = null;
			TElSymmetricKeyMaterial keyMaterial = null;
			TElSymmetricCryptoFactory factory = null;
			if (InSize == 0) {
				OutSize = 0;
				return;
			}
			// Estimated plaintext bytes: input not taken by the key, plus held-back tag bytes,
			// minus the tag. With FPubKeySize 65, empty FPubKey and FMAC, InSize 100 and tag 20
			// this is 100 - 65 - 20 = 15; a negative result is clamped to 0.
			if ((FPubKey == null ? 0 :  FPubKey.Length) < FPubKeySize) {
				dataSize = (Int32) (((Int32) (InSize - SBUtils.__Global.Min((Int64) InSize, (Int64) (FPubKeySize - (FPubKey == null ? 0 :  FPubKey.Length))))) + (FMAC == null ? 0 :  FMAC.Length) - FTagSize);
			} else {
				dataSize = (Int32) InSize + (FMAC == null ? 0 :  FMAC.Length) - FTagSize;
			}
			if (dataSize < 0) {
				dataSize = 0;
			}
			// Size query. Before the cipher exists the estimate is rounded down to whole blocks,
			// so 15 with 16-byte blocks gives 0, which is reported as 1 so the answer is not read
			// as another query.
			if ((OutBuffer == null) || (OutSize == 0)) {
				estimate = 0;
				if (FSymmetricCrypto != null) {
					if (FInputEncoding == TSBSymmetricCryptoEncoding.skeBase64) {
						decodedSize = ((dataSize + 3) * 3) >> 2;
					} else {
						decodedSize = dataSize;
					}
					SBUtils.__Global.SetLength(ref payload, decodedSize);
					FSymmetricCrypto.DecryptUpdate(payload, 0, (payload == null ? 0 :  payload.Length), ref OutBuffer, OutIndex, ref estimate);
				} else {
					factory = new TElSymmetricCryptoFactory();
					try {
						factory.CryptoProvider = FCryptoProvider;
						factory.CryptoProviderManager = FCryptoProviderManager;
						factory.GetDefaultKeyAndBlockLengths(FEncAlgorithm, ref keyLen, ref blockLen);
						estimate = dataSize - (dataSize % blockLen);
					} finally {
						{
							object factoryObject = factory;
							SBUtils.__Global.FreeAndNil(ref factoryObject);
							factory = (TElSymmetricCryptoFactory) factoryObject;
						}
					}
				}
				if (FOutputEncoding == TSBSymmetricCryptoEncoding.skeBase64) {
					estimate = ((estimate + 2) / 3) << 2;
				}
				if (estimate == 0) {
					OutSize = 1;
				} else {
					OutSize = estimate;
				}
				return;
			}
			// The first B64Decode call, with decodedSize 0, only asks for the decoded length; the
			// second decodes into a buffer of that length.
			if (FInputEncoding == TSBSymmetricCryptoEncoding.skeBase64) {
				decodedSize = 0;
				SBEncoding.__Global.B64Decode(ref FInB64Ctx, InBuffer, InIndex, InSize, ref decoded, 0, ref decodedSize);
				SBUtils.__Global.SetLength(ref decoded, decodedSize);
				if (decodedSize > 0) {
					if (!SBEncoding.__Global.B64Decode(ref FInB64Ctx, InBuffer, InIndex, InSize, ref decoded, 0, ref decodedSize)) {
						throw new EElSymmetricCryptoError("Invalid Base-64 encoding");
					}
				}
			} else {
				decodedSize = InSize;
				SBUtils.__Global.SetLength(ref decoded, decodedSize);
				SBUtils.__Global.SBMove(InBuffer, InIndex, decoded, 0, decodedSize);
			}
			// Only as many bytes as the key still lacks are taken from this chunk.
			if ((FPubKey == null ? 0 :  FPubKey.Length) < FPubKeySize) {
				pubKeyLen = (Int32) (FPubKey == null ? 0 :  FPubKey.Length);
				dataSize = (Int32) SBUtils.__Global.Min((Int64) decodedSize, (Int64) (FPubKeySize - pubKeyLen));
				SBUtils.__Global.SetLength(ref FPubKey, pubKeyLen + dataSize);
				SBUtils.__Global.SBMove(decoded, 0, FPubKey, pubKeyLen, dataSize);
				// Once the key is complete its first byte must be 4, the byte InitializeEncryption
				// puts in front of the point.
				if ((FPubKey == null ? 0 :  FPubKey.Length) == FPubKeySize) {
					if (FPubKey[0] != 4) {
						throw new EElECIESCryptoError(88098, "Invalid public key");
					}
					factory = new TElSymmetricCryptoFactory();
					try {
						factory.CryptoProvider = FCryptoProvider;
						factory.CryptoProviderManager = FCryptoProviderManager;
						factory.GetDefaultKeyAndBlockLengths(FEncAlgorithm, ref keyLen, ref blockLen);
						if (((FIV == null ? 0 :  FIV.Length) > 0)) {
							if ((FIV == null ? 0 :  FIV.Length) != blockLen) {
								throw new EElECIESCryptoError("Wrong IV length");
							}
							iv = SBStrUtils.__Global.SBCopy(FIV);
						} else {
							SBUtils.__Global.SetLength(ref iv, blockLen);
							for (index = 0; index <= blockLen - 1; index += 1) {
								iv[index] = 0;
							}
						}
						// The bytes after the first split evenly into X and Y: a 65-byte key gives
						// coordinates of (65 - 1) >> 1 = 32 bytes.
						coordSize = ((FPubKeySize - 1) >> 1);
						SBUtils.__Global.SetLength(ref qx, coordSize);
						SBUtils.__Global.SBMove(FPubKey, 1, qx, 0, coordSize);
						SBUtils.__Global.SetLength(ref qy, coordSize);
						SBUtils.__Global.SBMove(FPubKey, 1 + coordSize, qy, 0, coordSize);
						// Same derivation and key split as InitializeEncryption, but with the
						// recipient's D and the sender's point.
						sharedSecret = KeyAgreement(FKeyMaterial.D, qx, qy);
						derived = DeriveKeyKDF(sharedSecret, keyLen + FMACKeySize);
						SBUtils.__Global.SetLength(ref key, keyLen);
						SBUtils.__Global.SetLength(ref FMacKey, FMACKeySize);
						if (FKDFInterpretation == TSBECIESKDFInterpretation.kiEncMac) {
							SBUtils.__Global.SBMove(derived, 0, key, 0, keyLen);
							SBUtils.__Global.SBMove(derived, keyLen, FMacKey, 0, FMACKeySize);
						} else {
							SBUtils.__Global.SBMove(derived, 0, FMacKey, 0, FMACKeySize);
							SBUtils.__Global.SBMove(derived, FMACKeySize, key, 0, keyLen);
						}
						keyMaterial = new TElSymmetricKeyMaterial(FCryptoProviderManager, null);
						keyMaterial.Key = key;
						keyMaterial.IV = iv;
						FSymmetricCrypto = factory.CreateInstance(FEncAlgorithm, TSBSymmetricCryptoMode.cmCBC);
						FSymmetricCrypto.Padding = FPadding;
						FSymmetricCrypto.KeyMaterial = keyMaterial;
						// When decrypting, the symmetric cipher handles output Base64; input
						// Base64 was already decoded above.
						FSymmetricCrypto.OutputEncoding = FOutputEncoding;
						FSymmetricCrypto.InitializeDecryption();
						InitializeMAC();
					} finally {
						{
							object factoryObject = factory;
							SBUtils.__Global.FreeAndNil(ref factoryObject);
							factory = (TElSymmetricCryptoFactory) factoryObject;
						}
						{
							object keyMaterialObject = keyMaterial;
							SBUtils.__Global.FreeAndNil(ref keyMaterialObject);
							keyMaterial = (TElSymmetricKeyMaterial) keyMaterialObject;
						}
						SBUtils.__Global.ReleaseArrays(ref key, ref iv, ref sharedSecret, ref qx, ref qy);
					}
				}
				// Bytes of this chunk after the key become the payload; it is empty when the chunk
				// ended inside the key.
				offset = dataSize;
				dataSize = decodedSize - dataSize;
				SBUtils.__Global.SetLength(ref payload, dataSize);
				SBUtils.__Global.SBMove(decoded, offset, payload, 0, dataSize);
			} else {
				SBUtils.__Global.SetLength(ref payload, decodedSize);
				SBUtils.__Global.SBMove(decoded, 0, payload, 0, decodedSize);
			}
			try {
				InnerDecryptUpdate(payload, ref OutBuffer, OutIndex, ref OutSize);
			} finally {
				SBUtils.__Global.ReleaseArrays(ref payload, ref derived);
			}
		}
		/// <summary>
		/// Flushes the remaining decoded input and the cipher's final block. It returns true only
		/// when the held-back FMAC is exactly FTagSize bytes and matches the computed MAC; a size
		/// query (OutSize 0) reports a size and returns false.
		/// </summary>
		public Boolean FinalizeDecryption(ref Byte[] OutBuffer, Int32 OutIndex, ref Int32 OutSize) {
			Byte[] joined = null;
			Byte[] decoded = null;
			Byte[] output = null;
			Byte[] mac = null;
			Int32 decodedSize = 0;
			Int32 updateSize = 0;
			Int32 finalSize = 0;
			try {
				if (FInputEncoding == TSBSymmetricCryptoEncoding.skeBase64) {
					decodedSize = 0;
					SBEncoding.__Global.B64FinalizeDecoding(ref FInB64Ctx, ref decoded, 0, ref decodedSize);
					// Base64 size query: pending decoded bytes beyond the tag go through the
					// cipher's size query, and that result is added to its final-block size.
					if (OutSize == 0) {
						updateSize = 0;
						SBUtils.__Global.SetLength(ref output, updateSize);
						if (decodedSize > 0) {
							SBUtils.__Global.SetLength(ref decoded, decodedSize);
							joined = SBUtils.__Global.SBConcatMultipleArrays(FMAC, decoded);
							if ((joined == null ? 0 :  joined.Length) > FTagSize) {
								decodedSize = (joined == null ? 0 :  joined.Length) - FTagSize;
								FSymmetricCrypto.DecryptUpdate(decoded, 0, decodedSize, ref output, 0, ref updateSize);
							}
						}
						FSymmetricCrypto.FinalizeDecryption(ref OutBuffer, OutIndex, ref OutSize);
						OutSize += updateSize;
						return false;
					}
					// Leftover Base64 bytes go through InnerDecryptUpdate, so the tag is still
					// kept back from them.
					SBUtils.__Global.SetLength(ref decoded, decodedSize);
					if (!SBEncoding.__Global.B64FinalizeDecoding(ref FInB64Ctx, ref decoded, 0, ref decodedSize)) {
						throw new EElSymmetricCryptoError("Invalid Base-64 encoding");
					}
					updateSize = 0;
					if (decodedSize > 0) {
						updateSize = OutSize;
						SBUtils.__Global.SetLength(ref output, updateSize);
						InnerDecryptUpdate(decoded, ref output, 0, ref updateSize);
					}
					finalSize = (Int32) OutSize;
					SBUtils.__Global.SetLength(ref output, finalSize);
					// The final block is written after the update output in the same temporary
					// buffer, and the whole result is then copied to OutBuffer.
					FSymmetricCrypto.FinalizeDecryption(ref output, updateSize, ref finalSize);
					OutSize = updateSize + finalSize;
					SBUtils.__Global.SBMove(output, 0, OutBuffer, OutIndex, OutSize);
				} else {
					if (OutSize == 0) {
						FSymmetricCrypto.FinalizeDecryption(ref OutBuffer, OutIndex, ref OutSize);
						return false;
					}
					FSymmetricCrypto.FinalizeDecryption(ref OutBuffer, OutIndex, ref OutSize);
				}
			} catch (Exception) {
				throw;
			}
			try {
				// The MAC is finalized and compared with FMAC, and FSymmetricCrypto is freed
				// whether the comparison succeeds or throws.
				mac = FinalizeMAC();
				return ((FMAC == null ? 0 :  FMAC.Length) == FTagSize) && ((mac == null ? 0 :  mac.Length) >= FTagSize) && TagsEqual(FMAC, mac, FTagSize);
			} finally {
				{
					object cryptoObject = FSymmetricCrypto;
					SBUtils.__Global.FreeAndNil(ref cryptoObject);
					FSymmetricCrypto = (TElSymmetricCrypto) cryptoObject;
				}
				SBUtils.__Global.ReleaseArray(ref mac);
			}
		}
		public Int32 EncryptionAlgorithm {
			get {
				return FEncAlgorithm;
			}
		}
		public Int32 HashAlgorithm {
			get {
				return FHashAlgorithm;
			}
		}
		public Int32 MACAlgorithm {
			get {
				return FMACAlgorithm;
			}
		}
		/// <summary>
		/// Set at construction from the MAC digest size and never changed; MACKeySize is separate
		/// and only sets how many KDF bytes form the MAC key.
		/// </summary>
		public Int32 TagSize {
			get {
				return FTagSize;
			}
		}
		public TSBSymmetricCipherPadding Padding {
			get {
				return FPadding;
			}
			set {
				FPadding = value;
			}
		}
		/// <summary>
		/// Read when a message starts: an empty value gives a zero-filled IV, otherwise its length
		/// must equal the cipher block length.
		/// </summary>
		public Byte[] IV {
			get {
				return FIV;
			}
			set {
				SetIV(value);
			}
		}
		/// <summary>
		/// Changing this changes the KDF output length and the position of the cipher key when the
		/// MAC key comes first.
		/// </summary>
		public Int32 MACKeySize {
			get {
				return FMACKeySize;
			}
			set {
				FMACKeySize = value;
			}
		}
		/// <summary>
		/// Selects how KeyAgreement turns the agreed point into the shared secret.
		/// </summary>
		public TSBECIESKAType KeyAgreementType {
			get {
				return FKAType;
			}
			set {
				FKAType = value;
			}
		}
		/// <summary>
		/// KDF1 counts hash blocks from 0; any other value counts from 1.
		/// </summary>
		public TSBECIESKDFType KDFType {
			get {
				return FKDFType;
			}
			set {
				FKDFType = value;
			}
		}
		/// <summary>
		/// Decides whether the cipher key or the MAC key is taken from the front of the KDF output.
		/// </summary>
		public TSBECIESKDFInterpretation KDFInterpretation {
			get {
				return FKDFInterpretation;
			}
			set {
				FKDFInterpretation = value;
			}
		}
		public Byte[] KDFOptionalInfo {
			get {
				return FKDFOptionalInfo;
			}
			set {
				SetKDFOptionalInfo(value);
			}
		}
		public Byte[] MACOptionalInfo {
			get {
				return FMACOptionalInfo;
			}
			set {
				SetMACOptionalInfo(value);
			}
		}
		/// <summary>
		/// For encryption this must carry the recipient's curve and public point; for decryption it
		/// must also hold the private D.
		/// </summary>
		public TElECKeyMaterial KeyMaterial {
			get {
				return FKeyMaterial;
			}
			set {
				SetKeyMaterial(value);
			}
		}
		public TElCustomCryptoProvider CryptoProvider {
			get {
				return FCryptoProvider;
			}
			set {
				FCryptoProvider = value;
			}
		}
		public TElCustomCryptoProviderManager CryptoProviderManager {
			get {
				return FCryptoProviderManager;
			}
			set {
				FCryptoProviderManager = value;
			}
		}
		/// <summary>
		/// When set and the curve's H is above 1, KeyAgreement multiplies D by H before the point
		/// multiplication.
		/// </summary>
		public Boolean UseCofactor {
			get {
				return FUseCofactor;
			}
			set {
				FUseCofactor = value;
			}
		}
		/// <summary>
		/// When set, FPubKey is prepended to the shared secret and eight zero bytes are added to
		/// the MAC input.
		/// </summary>
		public Boolean BouncyCastleCompatible {
			get {
				return FBCCompatible;
			}
			set {
				FBCCompatible = value;
			}
		}
		/// <summary>
		/// Base64 input is decoded by the symmetric cipher when encrypting and by DecryptUpdate and
		/// FinalizeDecryption when decrypting.
		/// </summary>
		public TSBSymmetricCryptoEncoding InputEncoding {
			get {
				return FInputEncoding;
			}
			set {
				FInputEncoding = value;
			}
		}
		/// <summary>
		/// Base64 output is produced by this class when encrypting and by the symmetric cipher when
		/// decrypting.
		/// </summary>
		public TSBSymmetricCryptoEncoding OutputEncoding {
			get {
				return FOutputEncoding;
			}
			set {
				FOutputEncoding = value;
			}
		}
		/// <summary>
		/// Handlers get total and current byte counts and can set the cancel flag to stop Encrypt
		/// or Decrypt with an exception.
		/// </summary>
		public event TSBProgressEvent OnProgress {
			add {
				FOnProgress += value;
			}
			remove {
				FOnProgress -= value;
			}
		}
		public virtual MetaClass GetMetaClass() {
			return MetaClass.Instance;
		}
		/// <summary>
		/// Shared instance with factory methods mirroring each constructor, plus the algorithm
		/// checks used by the static methods.
		/// </summary>
		public class MetaClass {
			public readonly static MetaClass Instance = new MetaClass();

			protected MetaClass() {
			}
			public virtual Type ActualType() {
				return typeof(TElECIESCrypto);
			}
			public object @new(Int32 EncAlgID, Int32 HashAlgID, Int32 MACAlgID, TElCustomCryptoProvider CryptoProvider) {
				return new TElECIESCrypto(EncAlgID, HashAlgID, MACAlgID, CryptoProvider);
			}
			public object @new(Int32 EncAlgID, Int32 HashAlgID, TElCustomCryptoProvider CryptoProvider) {
				return new TElECIESCrypto(EncAlgID, HashAlgID, CryptoProvider);
			}
			public object @new(Int32 EncAlgID, TElCustomCryptoProvider CryptoProvider) {
				return new TElECIESCrypto(EncAlgID, CryptoProvider);
			}
			public object @new(TElCustomCryptoProvider CryptoProvider) {
				return new TElECIESCrypto(CryptoProvider);
			}
			public object @new(Int32 EncAlgID, Int32 HashAlgID, Int32 MACAlgID, TElCustomCryptoProviderManager Manager, TElCustomCryptoProvider CryptoProvider) {
				return new TElECIESCrypto(EncAlgID, HashAlgID, MACAlgID, Manager, CryptoProvider);
			}
			public object @new(Int32 EncAlgID, Int32 HashAlgID, TElCustomCryptoProviderManager Manager, TElCustomCryptoProvider CryptoProvider) {
				return new TElECIESCrypto(EncAlgID, HashAlgID, Manager, CryptoProvider);
			}
			public object @new(Int32 EncAlgID, TElCustomCryptoProviderManager Manager, TElCustomCryptoProvider CryptoProvider) {
				return new TElECIESCrypto(EncAlgID, Manager, CryptoProvider);
			}
			public object @new(TElCustomCryptoProviderManager Manager, TElCustomCryptoProvider CryptoProvider) {
				return new TElECIESCrypto(Manager, CryptoProvider);
			}
			/// <summary>
			/// Linear scan of the global list of accepted IDs; a null list accepts none.
			/// </summary>
			public virtual Boolean IsEncAlgorithmSupported(Int32 AlgID) {
				Int32 index = 0;
				Boolean result = false;
				result = false;
				if (__Global.SB_ENC_ALGORITHMS != null) {
					for (index = 0; index <= (__Global.SB_ENC_ALGORITHMS == null ? 0 :  __Global.SB_ENC_ALGORITHMS.Length) - 1; index++) {
						if (AlgID == __Global.SB_ENC_ALGORITHMS[index]) {
							result = true;
							break;
						}
					}
				}
				return result;
			}
			/// <summary>
			/// Same scan over the global hash algorithm list.
			/// </summary>
			public virtual Boolean IsHashAlgorithmSupported(Int32 AlgID) {
				Int32 index = 0;
				Boolean result = false;
				result = false;
				if (__Global.SB_HASH_ALGORITHMS != null) {
					for (index = 0; index <= (__Global.SB_HASH_ALGORITHMS == null ? 0 :  __Global.SB_HASH_ALGORITHMS.Length) - 1; index++) {
						if (AlgID == __Global.SB_HASH_ALGORITHMS[index]) {
							result = true;
							break;
						}
					}
				}
				return result;
			}
			/// <summary>
			/// Same scan over the global MAC algorithm list.
			/// </summary>
			public virtual Boolean IsMACAlgorithmSupported(Int32 AlgID) {
				Int32 index = 0;
				Boolean result = false;
				result = false;
				if (__Global.SB_MAC_ALGORITHMS != null) {
					for (index = 0; index <= (__Global.SB_MAC_ALGORITHMS == null ? 0 :  __Global.SB_MAC_ALGORITHMS.Length) - 1; index++) {
						if (AlgID == __Global.SB_MAC_ALGORITHMS[index]) {
							result = true;
							break;
						}
					}
				}
				return result;
			}
		}
	}
}
