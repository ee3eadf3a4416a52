/*
 * Holds the parameters of an SSH key (RSA, DSS, ECDSA or Ed25519), its comment, format and public
 * blob, and in this part reads a PuTTY private key file from text into those fields.
 * ParsePuttyPrivateKey walks the buffer one named field at a time with KLRead and HSKLRead. Each
 * read returns the bytes it consumed, so Index advances and Size shrinks in step, and the fields
 * must appear in the fixed order the code reads them. The public lines are Base64-decoded, parsed
 * per algorithm and re-encoded into FPublicKeyBlob. The private lines are decoded, decrypted with
 * AES when the file asks for it, and checked against an HMAC computed over all the fields.
 * TrimParams passes the RSA and DSS parameter arrays through TrimParam.
 */
using System;
using SBASN1;
using SBASN1Tree;
using SBBaseClasses;
using SBConstants;
using SBCryptoProv;
using SBDSAcommon;
using SBECC;
using SBECCCommon;
using SBECCCommon;
using SBMath;
using SBPublicKeyCrypto;
using SBPublicKeyCrypto;
using SBRTTI;
using SBSharedResource;
using SBSSHCommon;
using SBSSHConstants;
using SBSSHKeyStorage;
using SBSSHUtils;
using SBStringList;
using SBStrUtils;
using SBStrUtils;
using SBTypes;
using SBUtils;
using SBUtils;
using SBX509;

namespace SBSSHKeyStorage
{
	[SBTypes.PopulateAsyncMethods(true)]
	public partial class TElSSHKey : TSBDisposableBase
	{
		/// <summary>
		/// Algorithm code set by the PuTTY parser: 0 for the RSA name, 1 for DSS, 2 for the ECDSA
		/// prefix and 3 for Ed25519.
		/// </summary>
		protected internal int FAlgorithm;
		protected internal byte[] FKeyBlob;
		/// <summary>
		/// Public key as rebuilt after parsing: the RSA encoding, an ASN.1 INTEGER holding DSS Y,
		/// the Ed25519 public bytes, or an uncompressed ECDSA point.
		/// </summary>
		protected internal byte[] FPublicKeyBlob;
		
		/// <summary>
		/// Set only at the very end of a successful parse, after the private part has decoded and
		/// its MAC has matched.
		/// </summary>
		protected internal bool FIsPrivate;
		
		/// <summary>
		/// Set as soon as the public part parses, so a later failure leaves this true while
		/// FIsPrivate stays unchanged.
		/// </summary>
		protected internal bool FIsPublic;
		
		/// <summary>
		/// Raw comment bytes from the file; the MAC check reads this field back, so it must hold
		/// the file's exact bytes.
		/// </summary>
		protected internal byte[] FComment;
		protected internal byte[] FSubject;
		
		protected internal TElStringList FHeaders;
		
		protected internal TSBSSHKeyFormat FKeyFormat;
		
		protected internal byte[] FRSAPublicExponent;
		protected internal byte[] FRSAPrivateExponent;
		protected internal byte[] FRSAPublicModulus;
		protected internal byte[] FRSAIQMP;
		protected internal byte[] FRSAP;
		protected internal byte[] FRSAQ;

		protected internal byte[] FDSSP;
		protected internal byte[] FDSSQ;
		protected internal byte[] FDSSG;
		protected internal byte[] FDSSY;
		protected internal byte[] FDSSX;

		/// <summary>
		/// Index into SSH2CurveIdentifierStrings for ECDSA keys; the parser sets 12 for Ed25519 and
		/// -1 while no curve has matched.
		/// </summary>
		protected internal int FCurveID;
		protected internal byte[] FECCD;
		protected internal byte[] FECCQX;
		protected internal byte[] FECCQY;

		protected internal byte[] FECEdPublic;
		protected internal byte[] FECEdPrivate;
		
		protected internal TElX509Certificate FCert;
		protected internal byte[] FSSHKeyBlob;
		protected internal TElPublicKeyMaterial FKeyMaterial;
		protected internal int FKeyProtectionAlgorithm;
		protected internal bool FUsePlatformKeyGeneration;
		protected internal TElCustomCryptoProviderManager FCryptoProviderManager;
		protected internal int FKDFRounds;
		protected internal int FPrivKeyOffset;
		protected internal bool FPreserveLoadedKeyParams;
		protected internal byte[] FKDFSalt;
		protected internal uint FEncryptionCheckInt;


		/// <summary>
		/// Only the RSA exponents and modulus and the five DSS values pass through TrimParam; RSA
		/// P, Q, IQMP and the ECC fields are left as they are.
		/// </summary>
		protected internal void TrimParams()
		{
			TrimParam(ref FRSAPublicExponent);
			TrimParam(ref FRSAPrivateExponent);
			TrimParam(ref FRSAPublicModulus);
			TrimParam(ref FDSSP);
			TrimParam(ref FDSSQ);
			TrimParam(ref FDSSG);
			TrimParam(ref FDSSY);
			TrimParam(ref FDSSX);
		}


		/// <summary>
		/// Returns 0 on success, 3330 when a field is missing or malformed, 3333 for an unknown
		/// algorithm or encryption name, and 3337 when the passphrase is empty, decryption fails or
		/// the MAC differs. IDFieldName names the first field, and it also selects the version 3
		/// rules.
		/// </summary>
		protected internal int ParsePuttyPrivateKey(byte[] Buffer, int Index, int Size, string Passphrase, byte[] IDFieldName)
		{
			int Num = 0;
			int LastCurve = 0;
			int  XOffset = 0;
			int PrivKeyBlobSize = 0;
			byte[] Val = null;
			byte[] p = null;
			bool Encryption;
			bool VerifyMAC;
			byte[] PrivateKeyBlob = null;
			byte[] MAC = null;
			TMessageDigest160 IdealMAC;
			TMessageDigest160 ComputedMAC;
			TMessageDigest256 IdealMAC256;
			TMessageDigest256 ComputedMAC256;
			int SavedSize;
			int X;
			TElASN1SimpleTag Tag1 = null;
			TElRSAKeyMaterial RSAKeyMaterial = null;
			string KDFAlg;
			uint ArgonType = 0;
			int ArgonSeqLen = 0;
			int ArgonPasses = 0;
			int ArgonParallelism = 0;
			byte[] ArgonSalt = null;
			byte[] DerivedKey = null;
			byte[] KeyEncKey = null;
			byte[] KeyMACKey = null;
			KDFAlg = "";
			IdealMAC = new TMessageDigest160();
			IdealMAC256 = new TMessageDigest256();
			// The version 3 layout adds key-derivation fields and uses a 256-bit MAC; every later
			// branch on PPK3 depends on this comparison.
			bool PPK3 = SBUtils.__Global.CompareArrays(IDFieldName, SBSSHConstants.__Global.PUTTYKEY_ID_V3) == 0;
			try
			{
				// KLRead returns how many bytes it consumed and returns 0 when the named field is
				// absent, so 0 always ends the parse.
				X = KLRead(Buffer, Index, Size, IDFieldName, ref Val);
				if (X == 0)
				{
					return 3330;
				}
				if ((Val != null ? Val.Length : 0) == SBUtils.__Global.ConstLength(SBSSHConstants.__Global.PUTTYKEY_ALG_RSA) && SBUtils.__Global.CompareMem(Val, SBUtils.__Global.BytesOfString(SBSSHConstants.__Global.PUTTYKEY_ALG_RSA)))
					FAlgorithm = 0;
				else  if ((Val != null ? Val.Length : 0) == SBUtils.__Global.ConstLength(SBSSHConstants.__Global.PUTTYKEY_ALG_DSS) && SBUtils.__Global.CompareMem(Val, SBUtils.__Global.BytesOfString(SBSSHConstants.__Global.PUTTYKEY_ALG_DSS)))
					FAlgorithm = 1;
				else  if ((Val != null ? Val.Length : 0) == SBUtils.__Global.ConstLength(SBSSHConstants.__Global.PUTTYKEY_ALG_ED25519) && SBUtils.__Global.CompareMem(Val, SBUtils.__Global.BytesOfString(SBSSHConstants.__Global.PUTTYKEY_ALG_ED25519)))
				{
					FAlgorithm = 3;
					FCurveID = 12;
				}
				else  if ((Val != null ? Val.Length : 0) > SBUtils.__Global.ConstLength(SBSSHConstants.__Global.PUTTYKEY_ALG_ECDSA) && SBUtils.__Global.CompareMem(Val, 0, SBSSHConstants.__Global.PUTTYKEY_ALG_ECDSA, 0, SBUtils.__Global.ConstLength(SBSSHConstants.__Global.PUTTYKEY_ALG_ECDSA)))
				{
					FAlgorithm = 2;
					FCurveID = -1;
					// Tries indexes 0 to 13 inclusive; LastCurve is raised to 14 so the do-while
					// stops after 13. If the text after the prefix begins with the string at index
					// 5, FCurveID becomes 5.
					LastCurve = 13;
					Num = 0;
					if (Num <= LastCurve)
					{
						LastCurve++;
						do
						{
							byte[] TempArray = SBUtils.__Global.BytesOfString(SBSSHConstants.__Global.SSH2CurveIdentifierStrings[Num]);
							if (SBUtils.__Global.CompareMem(Val, SBUtils.__Global.ConstLength(SBSSHConstants.__Global.PUTTYKEY_ALG_ECDSA), TempArray, 0, (TempArray == null) ? 0 : TempArray.Length))
							{
								FCurveID = Num;
								break;
							}
							Num++;
						} while (!(Num == LastCurve));
					}
					if (FCurveID == -1)
					{
						return 3333;
					}
				}
				else
				{
					return 3333;
				}
				Index = Index + X;
				Size = Size - X;
				// Only the AES name and the none name are accepted; anything else returns 3333
				// before any key data is read.
				X = KLRead(Buffer, Index, Size, SBSSHConstants.__Global.PUTTYKEY_FIELD_ENCRYPTION, ref Val);
				if (X == 0)
				{
					return 3330;
				}
				if ((Val != null ? Val.Length : 0) == SBUtils.__Global.ConstLength(SBSSHConstants.__Global.PUTTYKEY_ENCRYPTION_AES) && SBUtils.__Global.CompareMem(Val, SBUtils.__Global.BytesOfString(SBSSHConstants.__Global.PUTTYKEY_ENCRYPTION_AES)))
					Encryption = true;
				else  if ((Val != null ? Val.Length : 0) == SBUtils.__Global.ConstLength(SBSSHConstants.__Global.PUTTYKEY_ENCRYPTION_NONE) && SBUtils.__Global.CompareMem(Val, SBUtils.__Global.BytesOfString(SBSSHConstants.__Global.PUTTYKEY_ENCRYPTION_NONE)))
					Encryption = false;
				else
				{
					return 3333;
				}
				Index = Index + X;
				Size = Size - X;
				X = KLRead(Buffer, Index, Size, SBSSHConstants.__Global.PUTTYKEY_FIELD_COMMENT, ref Val);
				if (X == 0)
				{
					return 3330;
				}
				FComment = SBStrUtils.__Global.SBCopy(Val);
				Index = Index + X;
				Size = Size - X;
				X = KLRead(Buffer, Index, Size, SBSSHConstants.__Global.PUTTYKEY_FIELD_PUBLICLINES, ref Val);
				if (X == 0)
				{
					return 3330;
				}
				Index = Index + X;
				Size = Size - X;
				// Converts the Public-Lines text to an integer; X comes back nonzero when the text
				// is not a valid number. XOffset then holds the line count passed to HSKLRead.
				SBUtils.__Global.Val(SBUtils.__Global.StringOfBytes(Val), ref XOffset, ref X);
				if (X != 0)
				{
					return 3330;
				}
				X = HSKLRead(Buffer, Index, Size, XOffset, ref Val);
				if (X == 0)
				{
					return 3330;
				}
				Index = Index + X;
				Size = Size - X;
				// Two-pass decode: the first call, with X at 0, reports the needed length, the
				// buffer is sized to it, and the second call fills it.
				X = 0;
				SBEncoding.__Global.Base64Decode(Val, ref p, ref X);
				SBUtils.__Global.SetLength(ref p, X);
				if (SBEncoding.__Global.Base64Decode(Val, ref p, ref X) != 0)
				{
					return 3330;
				}
				SBUtils.__Global.SetLength(ref p, X);
				object tempObj;
				if (this.FAlgorithm == 0)
				{
					// Each algorithm's parser fills its own parameter fields from the decoded blob
					// before FPublicKeyBlob is built from them.
					if (!ParsePublicKeyRSA(p, (p != null ? p.Length : 0)))
					{
						return 3330;
					}
					SavedSize = 0;
					RSAKeyMaterial = new TElRSAKeyMaterial();
					try
					{
						// Same two-pass pattern: the first call sets SavedSize, the array is
						// resized, and the second call writes the encoding.
						RSAKeyMaterial.EncodePublicKey(FRSAPublicModulus, FRSAPublicExponent, SBUtils.__Global.EmptyArray(), ref FPublicKeyBlob, ref SavedSize, true);
						SBUtils.__Global.SetLength(ref FPublicKeyBlob, SavedSize);
						RSAKeyMaterial.EncodePublicKey(FRSAPublicModulus, FRSAPublicExponent, SBUtils.__Global.EmptyArray(), ref FPublicKeyBlob, ref SavedSize, true);
						SBUtils.__Global.SetLength(ref FPublicKeyBlob, SavedSize);
					} 
					finally
					{
						tempObj = (Object)RSAKeyMaterial;
						SBUtils.__Global.FreeAndNil(ref tempObj);
						RSAKeyMaterial = (TElRSAKeyMaterial)tempObj;
					}
				}
				else  if (FAlgorithm == 1)
				{
					if (!ParsePublicKeyDSS(p, (p != null ? p.Length : 0)))
					{
						return 3330;
					}
					Tag1 = TElASN1SimpleTag.CreateInstance();
					try
					{
						// Tag 2 is the ASN.1 INTEGER type, so the DSS public blob is Y encoded as
						// a single INTEGER.
						Tag1.TagId = 2;
						Tag1.Content = FDSSY;
						X = 0;
						Tag1.SaveToBuffer(ref FPublicKeyBlob, ref X);
						SBUtils.__Global.SetLength(ref FPublicKeyBlob, X);
						Tag1.SaveToBuffer(ref FPublicKeyBlob, ref X);
					} 
					finally
					{
						tempObj = (Object)Tag1;
						SBUtils.__Global.FreeAndNil(ref tempObj);
						Tag1 = (TElASN1SimpleTag)tempObj;
					}
				}
				else  if ((FAlgorithm == 3 || FAlgorithm == 2))
				{
					if (!ParsePublicKeyECDSA(p, (p != null ? p.Length : 0)))
					{
						return 3330;
					}
					if (FAlgorithm == 3)
						FPublicKeyBlob = SBStrUtils.__Global.SBCopy(FECEdPublic);
					else if (FAlgorithm == 2)
						FPublicKeyBlob = SBUtils.__Global.SBConcatMultipleArrays(new byte[][] { SBUtils.__Global.GetByteArrayFromByte((byte)4), FECCQX, FECCQY });
				}
				if (PPK3)
					FKeyFormat = TSBSSHKeyFormat.kfPuTTY3;
				else
					FKeyFormat = TSBSSHKeyFormat.kfPuTTY;
				FIsPublic = true;
				// Encrypted version 3 files carry the KDF name, memory, passes, parallelism and
				// salt, in that order, between the public and private lines.
				if ((PPK3 && Encryption))
				{
					X = KLRead(Buffer, Index, Size, SBSSHConstants.__Global.PUTTYKEY_FIELD_KEYDERIVE, ref Val);
					if (X == 0)
					{
						return 3330;
					}
					Index = Index + X;
					Size = Size - X;
					KDFAlg = SBUtils.__Global.StringOfBytes(Val);
					// Matching ignores case; Argon2id maps to 2, Argon2i to 1 and Argon2d to 0,
					// and any other name returns 3330.
					if (SBStrUtils.__Global.StringEqualsIgnoreCase(KDFAlg, "Argon2id"))
					{
						ArgonType = 2;
					}
					else if (SBStrUtils.__Global.StringEqualsIgnoreCase(KDFAlg, "Argon2i"))
					{
						ArgonType = 1;
					}
					else if (SBStrUtils.__Global.StringEqualsIgnoreCase(KDFAlg, "Argon2d"))
					{
						ArgonType = 0;
					}
					else
					{
						return 3330;
					}
					X = KLRead(Buffer, Index, Size, SBSSHConstants.__Global.PUTTYKEY_FIELD_ARGON2MEMORY, ref Val);
					if (X == 0)
					{
						return 3330;
					}
					Index = Index + X;
					Size = Size - X;
					SBUtils.__Global.Val(SBUtils.__Global.StringOfBytes(Val), ref ArgonSeqLen, ref X);
					if (X != 0)
					{
						return 3330;
					}
					X = KLRead(Buffer, Index, Size, SBSSHConstants.__Global.PUTTYKEY_FIELD_ARGON2PASSES, ref Val);
					if (X == 0)
					{
						return 3330;
					}
					Index = Index + X;
					Size = Size - X;
					SBUtils.__Global.Val(SBUtils.__Global.StringOfBytes(Val), ref ArgonPasses, ref X);
					if (X != 0)
					{
						return 3330;
					}
					X = KLRead(Buffer, Index, Size, SBSSHConstants.__Global.PUTTYKEY_FIELD_ARGON2PARALLELISM, ref Val);
					if (X == 0)
					{
						return 3330;
					}
					Index = Index + X;
					Size = Size - X;
					SBUtils.__Global.Val(SBUtils.__Global.StringOfBytes(Val), ref ArgonParallelism, ref X);
					if (X != 0)
					{
						return 3330;
					}
					X = KLRead(Buffer, Index, Size, SBSSHConstants.__Global.PUTTYKEY_FIELD_ARGON2SALT, ref Val);
					if (X == 0)
					{
						return 3330;
					}
					Index = Index + X;
					Size = Size - X;
					X = 0;
					// Two-pass conversion of the salt text into bytes, sized by the first call.
					SBUtils.__Global.StringToBinary(SBUtils.__Global.StringOfBytes(Val), ref ArgonSalt, ref X);
					SBUtils.__Global.SetLength(ref ArgonSalt, X);
					SBUtils.__Global.StringToBinary(SBUtils.__Global.StringOfBytes(Val), ref ArgonSalt, ref X);
					SBUtils.__Global.SetLength(ref ArgonSalt, X);
				}
				X = KLRead(Buffer, Index, Size, SBSSHConstants.__Global.PUTTYKEY_FIELD_PRIVATELINES, ref Val);
				if (X == 0)
				{
					return 3330;
				}
				Index = Index + X;
				Size = Size - X;
				// Private-Lines gives the line count for the private blob, parsed the same way as
				// Public-Lines.
				SBUtils.__Global.Val(SBUtils.__Global.StringOfBytes(Val), ref PrivKeyBlobSize, ref X);
				if (X != 0)
				{
					return 3330;
				}
				X = HSKLRead(Buffer, Index, Size, PrivKeyBlobSize, ref Val);
				if (X == 0)
				{
					return 3330;
				}
				Index = Index + X;
				Size = Size - X;
				X = 0;
				SBEncoding.__Global.Base64Decode(Val, ref PrivateKeyBlob, ref X);
				SBUtils.__Global.SetLength(ref PrivateKeyBlob, X);
				if (SBEncoding.__Global.Base64Decode(Val, ref PrivateKeyBlob, ref X) != 0)
				{
					return 3330;
				}
				SBUtils.__Global.SetLength(ref PrivateKeyBlob, X);
				if (Encryption)
				{
					// An encrypted blob must be a whole number of 16-byte AES blocks; 40 bytes,
					// for example, fails here with 3330.
					if (X % 16 > 0)
					{
						return 3330;
					}
					if ((Passphrase == null || Passphrase.Length == 0))
					{
						return 3337;
					}
					if (PPK3)
					{
						// The derived output is split into bytes 0–31 for the AES key, 32–47
						// passed as the second AES argument, and 48–79 kept as the HMAC key.
						Val = __Global.PuTTYDeriveKeyV3(Passphrase, ArgonType, ArgonPasses, ArgonSeqLen, ArgonParallelism, ArgonSalt);
						KeyEncKey = SBUtils.__Global.CloneArray(Val, 0, 32);
						KeyMACKey = SBUtils.__Global.CloneArray(Val, 32, 16);
						DerivedKey = SBUtils.__Global.CloneArray(Val, 48, 32);
					}
					else
					{
						// Older files take the AES key from the passphrase alone and pass 16 zero
						// bytes as the second argument.
						KeyEncKey = __Global.PuTTYDeriveKey(Passphrase);
						KeyMACKey = SBUtils.__Global.ZeroArray(16);
					}
					if (!AESCBCDecryptPuTTY(PrivateKeyBlob, 0, X, KeyEncKey, KeyMACKey))
					{
						return 3337;
					}
				}
				// Its result is not checked; parsing continues to the MAC field regardless.
				HSKValidate(PrivateKeyBlob, 0, X);
				X = KLRead(Buffer, Index, Size, SBSSHConstants.__Global.PUTTYKEY_FIELD_PRIVATEMAC, ref Val);
				if (X == 0)
				{
					return 3330;
				}
				VerifyMAC = true;
				if (PPK3)
				{
					X = 0;
					// The version 3 MAC text is converted to bytes and must load into a 256-bit
					// digest, otherwise the parse fails with 3330.
					SBUtils.__Global.StringToBinary(SBUtils.__Global.StringOfBytes(Val), ref MAC, ref X);
					SBUtils.__Global.SetLength(ref MAC, X);
					SBUtils.__Global.StringToBinary(SBUtils.__Global.StringOfBytes(Val), ref MAC, ref X);
					SBUtils.__Global.SetLength(ref MAC, X);
					if (!SBUtils.__Global.ByteArrayToDigest256(MAC, 0, ref IdealMAC256))
					{
						return 3330;
					}
				}
				else
				{
					if (!SBUtils.__Global.StrToDigest160(SBUtils.__Global.StringOfBytes(Val), ref IdealMAC))
					{
						return 3330;
					}
				}
				if (VerifyMAC)
				{
					// The MAC input is rebuilt from the algorithm name, encryption name, comment,
					// public blob and decrypted private blob in file order. Each blob carries a
					// 32-bit length prefix, so any change to these fields makes the comparison
					// fail.
					Val = SBUtils.__Global.EmptyArray();
					if (FAlgorithm == 0)
						Val = SBSSHUtils.__Global.WriteString(SBSSHConstants.__Global.PUTTYKEY_ALG_RSA, false);
					else  if (FAlgorithm == 1)
						Val = SBSSHUtils.__Global.WriteString(SBSSHConstants.__Global.PUTTYKEY_ALG_DSS, false);
					else  if (FAlgorithm == 3)
						 Val = SBSSHUtils.__Global.WriteString(SBSSHConstants.__Global.PUTTYKEY_ALG_ED25519, false);
					else  if (FAlgorithm == 2)
						 Val = SBSSHUtils.__Global.WriteString(SBUtils.__Global.SBConcatArrays(SBSSHConstants.__Global.PUTTYKEY_ALG_ECDSA, SBUtils.__Global.BytesOfString(SBSSHConstants.__Global.SSH2CurveIdentifierStrings[FCurveID])), false);
					if (Encryption)
						Val = SBUtils.__Global.SBConcatArrays(Val, SBSSHUtils.__Global.WriteString(SBSSHConstants.__Global.PUTTYKEY_ENCRYPTION_AES, false));
					else
						Val = SBUtils.__Global.SBConcatArrays(Val, SBSSHUtils.__Global.WriteString(SBSSHConstants.__Global.PUTTYKEY_ENCRYPTION_NONE, false));
					Val = SBUtils.__Global.SBConcatArrays(Val, SBSSHUtils.__Global.WriteString(FComment, false));
					Val = SBUtils.__Global.SBConcatArrays(Val, SBUtils.__Global.GetBytes32((uint)(p != null ? p.Length : 0)));
					X = (Val != null ? Val.Length : 0);
					SBUtils.__Global.SetLength(ref Val, X + (p != null ? p.Length : 0));
					SBUtils.__Global.SBMove(p, 0, Val, X, (p != null ? p.Length : 0));
					Val = SBUtils.__Global.SBConcatArrays(Val, SBUtils.__Global.GetBytes32((uint)(PrivateKeyBlob != null ? PrivateKeyBlob.Length : 0)));
					X = (Val != null ? Val.Length : 0);
					SBUtils.__Global.SetLength(ref Val, X + (PrivateKeyBlob != null ? PrivateKeyBlob.Length : 0));
					SBUtils.__Global.SBMove(PrivateKeyBlob, 0, Val, X, (PrivateKeyBlob != null ? PrivateKeyBlob.Length : 0));
					// The MAC array is reused to hold the assembled input for the HMAC call.
					SBUtils.__Global.SetLength(ref MAC, (Val != null ? Val.Length : 0));
					SBUtils.__Global.SBMove(Val, 0, MAC, 0, (Val != null ? Val.Length : 0));
					if (PPK3)
					{
						ComputedMAC256 = __Global.PuTTYHMACSimpleV3(DerivedKey, MAC);
						if (!SBUtils.__Global.CompareMD256(ComputedMAC256, IdealMAC256))
						{
							return 3337;
						}
					}
					else
					{
						if (!Encryption)
						{
							// Unencrypted older files are authenticated with an empty passphrase,
							// so the MAC still detects changes to any field.
							ComputedMAC = __Global.PuTTYHMACSimple("", MAC);
						}
						else
						{
							ComputedMAC = __Global.PuTTYHMACSimple(Passphrase, MAC);
						}
						if (!SBUtils.__Global.CompareMD160(ComputedMAC, IdealMAC))
						{
							return 3337;
						}
					}
				}
			}
			finally
			{
				// Runs on every return path, including the early error returns, and releases the
				// temporary buffers that held key material.
				SBUtils.__Global.ReleaseArray(ref Val);
				SBUtils.__Global.ReleaseArrays(ref p, ref PrivateKeyBlob, ref MAC, ref ArgonSalt, ref KeyEncKey, ref KeyMACKey);
			}
			// Reached only when every read, decryption and MAC comparison has succeeded.
			FIsPrivate = true;
			return 0;
		}
	}
}
