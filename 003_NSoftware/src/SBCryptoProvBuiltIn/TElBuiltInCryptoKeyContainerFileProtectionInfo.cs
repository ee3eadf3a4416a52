/*
 * Manages the password protection record of an element in a built-in key container file, and
 * derives the keys that encrypt that element. It has three protection kinds: 0 means none and is
 * written as an ASN.1 NULL, 1 defers to an inherited protection object, and 2 is password-based.
 * For kind 2, a random 64-byte master key is encrypted under keys derived from a password
 * (LockPassword) and recovered by UnlockPassword. Per-element keys then come from that master key
 * through GetKey. Both layers use the same KDF2 derivation and the same
 * EncryptContent/DecryptContent envelope, which adds a MAC and uses CBC mode. LoadFromTag and
 * SaveToTag turn the record into an ASN.1 SEQUENCE holding the kind and its data, and owner
 * callbacks supply passwords when needed.
 */
using System;
using SBBaseClasses;
using SBCryptoProv;
using SBCryptoProvBuiltInHash;
using SBCryptoProvBuiltInSym;
using SBASN1Tree;
using SBConstants;
using SBUtils;
using SBPKCS7Utils;
using SBStrUtils;

namespace SBCryptoProvBuiltIn
{
	public class TElBuiltInCryptoKeyContainerFileProtectionInfo : TSBDisposableBase
	{
		
		
		/// <summary>
		/// Protection kind. 0 means no protection, 1 means the object defers to
		/// FInheritedProtection, and 2 means password-based. Every public method branches on this
		/// value.
		/// </summary>
		protected internal int FProtType;
		
		/// <summary>
		/// Parameters used to derive the key that wraps the master key from the password, with the
		/// labels "masterkey" and "mastermdc".
		/// </summary>
		protected internal TElBuiltInCryptoKeyContainerFileProtectionS2KParams FPrimaryS2KParams;
		
		/// <summary>
		/// Parameters used to derive per-element keys from the decrypted master key in GetKey, with
		/// the labels "encryption" and "mdc".
		/// </summary>
		protected internal TElBuiltInCryptoKeyContainerFileProtectionS2KParams FSecondaryS2KParams;
		
		/// <summary>
		/// OID of the CBC cipher, used both for wrapping the master key and for per-element keys.
		/// Key and IV lengths are the defaults the symmetric factory reports for this algorithm.
		/// </summary>
		protected internal byte[] FEncryptionAlgorithm;
		
		protected internal byte[] FEncryptionAlgorithmParams;
		
		/// <summary>
		/// OID of the hash that sets the MDC/MAC length and keys the content MAC. In InitPassword
		/// the PRFs in the S2K params are the HMAC form of this hash.
		/// </summary>
		protected internal byte[] FHashAlgorithm;
		
		/// <summary>
		/// Holds the master key wrapped by the password, together with the salt used to wrap it.
		/// Empty encrypted data means the protection has not been locked since the master key was
		/// created.
		/// </summary>
		protected internal TElBuiltInCryptoKeyContainerFileProtectedData FEncryptedMasterKey;
		
		protected internal string FPasswordHint;
		
		/// <summary>
		/// Plaintext master key for kind 2. A non-empty value is what IsUnlocked treats as
		/// unlocked, and Forget clears it.
		/// </summary>
		protected internal byte[] FDecryptedMasterKey;
		
		/// <summary>
		/// Protection that kind 1 delegates to. Assign, LoadFromTag and InitImplicit store only the
		/// reference, and Destroy does not free it.
		/// </summary>
		protected internal TElBuiltInCryptoKeyContainerFileProtectionInfo FInheritedProtection;
		
		protected internal SBCryptoProv.TElCustomCryptoProvider FCryptoProvider;
		
		/// <summary>
		/// Receives the password and retry callbacks. When it is null, the Request* methods return
		/// false, so any unlock that needs a prompt fails.
		/// </summary>
		protected internal TElBuiltInCryptoKeyContainerFile FOwner;
		
		/// <summary>
		/// Passed back to the owner's callbacks so they can tell which element is asking. Both
		/// constructors set it to null.
		/// </summary>
		protected internal TElBuiltInCryptoKeyContainerFileEncapsulatedElement FOwnerElement;



		/// <summary>
		/// Thin wrapper that reorders the arguments for DeriveKeyKDF2. The label keeps outputs
		/// apart when they come from the same secret and salt, such as "masterkey" and "mastermdc".
		/// </summary>
		protected internal byte[] DeriveKeyMaterial(TElBuiltInCryptoKeyContainerFileProtectionS2KParams S2KParams, byte[] MasterKey, int BytesNeeded, string Lbl, byte[] Salt)
		{
			TElBuiltInCryptoKeyContainerFileProtectionInfo _ = this;
			return _.DeriveKeyKDF2(S2KParams, MasterKey, Lbl, Salt, BytesNeeded);
		}

		/// <summary>
		/// Recovers FDecryptedMasterKey from the password. The loop tries ImplicitPassword first if
		/// TryImplicit is set, then asks the owner for passwords. A failed decrypt or MAC check
		/// asks the owner whether to retry, and throws "Invalid password" if it declines. If the
		/// owner supplies no password, the loop breaks and the same error is thrown.
		/// </summary>
		protected internal void UnlockPassword(string ImplicitPassword, bool TryImplicit)
		{
			TElBuiltInCryptoKeyContainerFileProtectionInfo _ = this;
			string Password = null;
			byte[] EncPassword = null, DKM = null;
			int KLen = 0, ILen = 0;
			int MDLen;
			bool OK;
			TElBuiltInSymmetricCryptoFactory Fact = new TElBuiltInSymmetricCryptoFactory(TSBHardwareCryptoUsePolicy.hcupAuto);
			try
			{
				// KLen and ILen are the cipher's default key length and IV length. They decide how
				// many KDF bytes are split into key and IV below.
				if (!Fact.GetDefaultKeyAndBlockLengths(SBConstants.__Global.GetAlgorithmByOID(FEncryptionAlgorithm, false), ref KLen, ref ILen))
				{
					throw new EElBuiltInCryptoKeyContainerFileError(88081, string.Format("Unsupported algorithm ({0})", SBStrUtils.__Global.OIDToStr(FEncryptionAlgorithm)));
				}
			}
			finally
			{
				object Obj = Fact;
				SBUtils.__Global.FreeAndNil(ref Obj);
			}
			// Digest size in bytes, for example 256 >> 3 = 32 for a 256-bit hash. It is the length
			// of the MDC key and of the MAC appended inside the envelope.
			MDLen = TElBuiltInHashFunction.GetDigestSizeBits(FHashAlgorithm) >> 3;
			OK = false;
			do
			{
				if (TryImplicit)
				{
					Password = ImplicitPassword;
					// Cleared so a wrong implicit password is tried only once, and later rounds go
					// to the owner callback.
					TryImplicit = false;
				}
				else
				{
					if (!_.RequestUnprotectionPassword(ref Password))
					{
						break;
					}
				}
				try
				{
					try
					{
						EncPassword = SBStrUtils.__Global.StrToUTF8(Password);
						// Must use the same labels and the stored salt that LockPassword used, or
						// the derived key will not match and DecryptContent will fail its checks.
						DKM = _.DeriveKeyMaterial(FPrimaryS2KParams, EncPassword, KLen + ILen, "masterkey", FEncryptedMasterKey.FSalt);
						// The first KLen bytes of the derived material form the cipher key and the
						// next ILen bytes form the IV. For example, with KLen 32 and ILen 16,
						// bytes 0..31 are the key and 32..47 are the IV.
						byte[] encKey = SBUtils.__Global.CloneArray(DKM, 0, KLen);
						byte[] encIV = SBUtils.__Global.CloneArray(DKM, KLen, ILen);
						byte[] mdcKey = _.DeriveKeyMaterial(FPrimaryS2KParams, EncPassword, MDLen, "mastermdc", FEncryptedMasterKey.FSalt);
						FDecryptedMasterKey = _.DecryptMasterKey(encKey, encIV, mdcKey);
						OK = true;
					}
					finally
					{
						// The UTF-8 password bytes and the combined derived material are released
						// on both success and failure.
						SBUtils.__Global.ReleaseArray(ref EncPassword, true);
						SBUtils.__Global.ReleaseArray(ref DKM, true);
					}
				}
				catch (System.Exception E)
				{
					if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != 0)
					{
						SBDumper.__Global.Dumper.WriteException(SBDumper.TSBDumperDetailLevel.ddlDebug, _.InternalObjectID, "Base", "SBCryptoProvBuiltIn", "TElBuiltInCryptoKeyContainerFileProtectionInfo", "UnlockPassword", E);
					}
					if (!_.RequestAnotherUnprotectionAttempt())
					{
						throw new EElBuiltInCryptoKeyContainerFileError(88139, "Invalid password");
					}
				}
			}
			while(!OK);
			// Reached only after the loop breaks because no password was supplied.
			if (!OK)
			{
				throw new EElBuiltInCryptoKeyContainerFileError(88139, "Invalid password");
			}
		}

		/// <summary>
		/// Wraps the current FDecryptedMasterKey under the given password. Each call draws a new
		/// 16-byte random salt, so locking twice with the same password gives different encrypted
		/// data. The salt is stored next to the ciphertext so that UnlockPassword can reproduce the
		/// key.
		/// </summary>
		protected internal void LockPassword(string Password, string PasswordHint)
		{
			TElBuiltInCryptoKeyContainerFileProtectionInfo _ = this;
			byte[] EncPassword = null, DKM = null;
			try
			{
				EncPassword = SBStrUtils.__Global.StrToUTF8(Password);
				// Calculate derived key, MDC key and IV
				TElBuiltInSymmetricCryptoFactory Fact = new TElBuiltInSymmetricCryptoFactory(TSBHardwareCryptoUsePolicy.hcupAuto);
				int KLen = 0, ILen = 0;
				try
				{
					if (!Fact.GetDefaultKeyAndBlockLengths(SBConstants.__Global.GetAlgorithmByOID(FEncryptionAlgorithm, false), ref KLen, ref ILen))
					{
						throw new EElBuiltInCryptoKeyContainerFileError(88081, string.Format("Unsupported algorithm ({0})", SBStrUtils.__Global.OIDToStr(FEncryptionAlgorithm)));
					}
				}
				finally
				{
					object Obj = Fact;
					SBUtils.__Global.FreeAndNil(ref Obj);
				}
				int MDLen = TElBuiltInHashFunction.GetDigestSizeBits(FHashAlgorithm) >> 3;
				byte[] salt = null;
				SBUtils.__Global.SetLength(ref salt, 16);
				SBRandom.__Global.SBRndGenerate(salt, 0, SBUtils.__Global.Length(salt));
				DKM = _.DeriveKeyMaterial(FPrimaryS2KParams, EncPassword, KLen + ILen, "masterkey", salt);
				byte[] encKey = SBUtils.__Global.CloneArray(DKM, 0, KLen);
				byte[] encIV = SBUtils.__Global.CloneArray(DKM, KLen, ILen);
				byte[] mdcKey = _.DeriveKeyMaterial(FPrimaryS2KParams, EncPassword, MDLen, "mastermdc", salt);
				// The encrypted data and the salt are assigned together only after encryption
				// succeeds, so a failure leaves the previous wrapped key unchanged.
				FEncryptedMasterKey.FEncryptedData = _.EncryptMasterKey(encKey, encIV, mdcKey);
				FEncryptedMasterKey.FSalt = salt;
				FPasswordHint = PasswordHint;
			}
			finally
			{
				SBUtils.__Global.ReleaseArray(ref EncPassword, true);
				SBUtils.__Global.ReleaseArray(ref DKM, true);
			}
		}

		/// <summary>
		/// Asks the owner for a new password and hint while locking. It returns false when there is
		/// no owner or the owner declines.
		/// </summary>
		protected internal bool RequestProtectionPassword(ref string Password, ref string PasswordHint)
		{
			if (FOwner != null)
			{
				return FOwner.RequestProtectionPassword(FOwnerElement, this, ref Password, ref PasswordHint);
			}
			else
			{
				return false;
			}
		}
		
		protected internal bool RequestUnprotectionPassword(ref string Password)
		{
			if (FOwner != null)
			{
				return FOwner.RequestUnprotectionPassword(FOwnerElement, this, ref Password);
			}
			else
			{
				return false;
			}
		}

		/// <summary>
		/// Asks the owner whether to try another password after a failed unlock. When there is no
		/// owner, the answer is no, so the first failure ends the attempt.
		/// </summary>
		protected internal bool RequestAnotherUnprotectionAttempt()
		{
			if (FOwner != null)
			{
				return FOwner.RequestAnotherUnprotectionAttempt(FOwnerElement, this);
			}
			else
			{
				return false;
			}
		}

		/// <summary>
		/// Opens the stored wrapped master key with the key, IV and MDC key derived from the
		/// password.
		/// </summary>
		protected internal byte[] DecryptMasterKey(byte[] Key, byte[] IV, byte[] MDCKey)
		{
			TElBuiltInCryptoKeyContainerFileProtectionInfo _ = this;
			return _.DecryptContent(FEncryptedMasterKey.FEncryptedData, Key, IV, MDCKey);
		}

		/// <summary>
		/// Seals the plaintext master key. The caller must have made sure FDecryptedMasterKey is
		/// present.
		/// </summary>
		protected internal byte[] EncryptMasterKey(byte[] Key, byte[] IV, byte[] MDCKey)
		{
			TElBuiltInCryptoKeyContainerFileProtectionInfo _ = this;
			return _.EncryptContent(FDecryptedMasterKey, Key, IV, MDCKey);
		}

		/// <summary>
		/// Reverses EncryptContent. It decrypts in CBC mode with PKCS#5 padding, splits off the
		/// trailing MAC of MDLen bytes, recomputes the keyed hash over the rest, and compares the
		/// two. It then skips the random prefix up to and including its zero byte, and reads a
		/// big-endian 64-bit length followed by that many data bytes. Every failure gives the same
		/// error 88130, so a wrong key and corrupted data look the same.
		/// </summary>
		protected internal byte[] DecryptContent(byte[] Data, byte[] EncKey, byte[] EncIV, byte[] MDCKey)
		{
			byte[] Result = null;
			byte[] Tmp = null;
			TElBuiltInCryptoKeyContainerFileProtectionInfo _ = this;
			try
			{
				TElBuiltInSymmetricCryptoFactory Fact = new TElBuiltInSymmetricCryptoFactory(TSBHardwareCryptoUsePolicy.hcupAuto);
				TElBuiltInSymmetricCrypto sc;
				try
				{
					sc = Fact.CreateInstance(FEncryptionAlgorithm, TSBBuiltInSymmetricCryptoMode.cmCBC);
					if (sc == null)
					{
						throw new EElBuiltInCryptoKeyContainerFileError(88081, string.Format("Unsupported algorithm ({0})", SBStrUtils.__Global.OIDToStr(FEncryptionAlgorithm)));
					}
				}
				finally
				{
					object Obj = Fact;
					SBUtils.__Global.FreeAndNil(ref Obj);
				}
				try
				{
					TElBuiltInSymmetricCryptoKey KC = new TElBuiltInSymmetricCryptoKey(FCryptoProvider);
					try
					{
						KC.Value = EncKey;
						KC.IV = EncIV;
						sc.KeyMaterial = KC;
						sc.Padding = TSBBuiltInSymmetricCipherPadding.cpPKCS5;
						int DstSize = 0;
						// The call is made twice. After the first, Tmp is resized to the size
						// reported in DstSize, and the second call fills that buffer. The final
						// SetLength trims the buffer to the size actually produced.
						sc.Decrypt(Data, 0, SBUtils.__Global.Length(Data), ref Tmp, 0, ref DstSize);
						SBUtils.__Global.SetLength(ref Tmp, DstSize);
						sc.Decrypt(Data, 0, SBUtils.__Global.Length(Data), ref Tmp, 0, ref DstSize);
						SBUtils.__Global.SetLength(ref Tmp, DstSize);
					}
					finally
					{
						object Obj = KC;
						SBUtils.__Global.FreeAndNil(ref Obj);
					}
				}
				finally
				{
					object Obj = sc;
					SBUtils.__Global.FreeAndNil(ref Obj);
				}
			}
			catch(System.Exception E)
			{
				if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != 0)
				{
					SBDumper.__Global.Dumper.WriteException(SBDumper.TSBDumperDetailLevel.ddlDebug, _.InternalObjectID, "Base", "SBCryptoProvBuiltIn", "TElBuiltInCryptoKeyContainerFileProtectionInfo", "DecryptContent", E);
				}
				throw new EElBuiltInCryptoKeyContainerFileError(88130, "Element unprotection failed");
			}
			int MDLen = TElBuiltInHashFunction.GetDigestSizeBits(FHashAlgorithm) >> 3;
			// The plaintext must be at least MDLen bytes long, or there is no room for the MAC.
			if (MDLen > SBUtils.__Global.Length(Tmp))
			{
				throw new EElBuiltInCryptoKeyContainerFileError(88130, "Element unprotection failed");
			}
			byte[] MyData = SBUtils.__Global.CloneArray(Tmp, 0, SBUtils.__Global.Length(Tmp)- MDLen);
			byte[] MyMD = SBUtils.__Global.CloneArray(Tmp, SBUtils.__Global.Length(Tmp)- MDLen, MDLen);
			TElBuiltInMACKey MK = new TElBuiltInMACKey(FCryptoProvider);
			try
			{
				MK.Value = MDCKey;
				// A hash function built with a MAC key computes a keyed digest with MDCKey,
				// matching the one EncryptContent appended.
				TElBuiltInHashFunction HF = new TElBuiltInHashFunction(FHashAlgorithm, ((FCryptoProvider as TElBuiltInCryptoProvider).Options as TElBuiltInCryptoProviderOptions).HardwareCryptoUsePolicy, null, MK);
				try
				{
					HF.Update(MyData, 0, SBUtils.__Global.Length(MyData));
					Tmp = HF.Finish();
				}
				finally
				{
					object Obj = HF;
					SBUtils.__Global.FreeAndNil(ref Obj);
				}
			}
			finally
			{
				object Obj = MK;
				SBUtils.__Global.FreeAndNil(ref Obj);
			}
			if (!SBUtils.__Global.CompareContent(Tmp, MyMD))
			{
				throw new EElBuiltInCryptoKeyContainerFileError(88130, "Element unprotection failed");
			}
			// Finds the zero byte that ends the random prefix S1. EncryptContent makes every other
			// S1 byte non-zero, so the first zero marks the boundary.
			int Pos = 0;
			while (Pos < SBUtils.__Global.Length(MyData) && MyData[Pos] != 0)
			{
				Pos++;
			}
			if (Pos >= SBUtils.__Global.Length(MyData))
			{
				throw new EElBuiltInCryptoKeyContainerFileError(88130, "Element unprotection failed");
			}
			Pos++;
			// After skipping the zero byte, at least eight more bytes must follow for the length
			// field.
			if (Pos >= SBUtils.__Global.Length(MyData) - 8)
			{
				throw new EElBuiltInCryptoKeyContainerFileError(88130, "Element unprotection failed");
			}
			// Worked example: with a 10-byte S1 (nine non-zero bytes and a zero), Pos stops at 9
			// and becomes 10. The length is read from bytes 10..17, and the data starts at byte
			// 18.
			long Len = SBUtils.__Global.GetInt64BEFromByteArray(MyData, Pos);
			if (Len > SBUtils.__Global.Length(MyData) - 8)
			{
				throw new EElBuiltInCryptoKeyContainerFileError(88130, "Element unprotection failed");
			}
			// Lengths above 8388608 bytes (8 MiB) are rejected before anything is allocated.
			if (Len > 8388608)
			{
				throw new EElBuiltInCryptoKeyContainerFileError(88130, "Element unprotection failed");
			}
			SBUtils.__Global.SetLength(ref Result, (int)Len);
			// Anything after the data is the random suffix S2, and it is ignored.
			SBUtils.__Global.SBMove(MyData, Pos + 8, Result, 0, (int)Len);
			return Result;
		}

		/// <summary>
		/// Builds the envelope S1 || len || Data || S2 || MAC and encrypts it in CBC mode with
		/// PKCS#5 padding. S1 has 8 + SBRndGenerate(32) random bytes, all made non-zero except a
		/// final zero that acts as a terminator. len is the data length as a big-endian 64-bit
		/// value, and S2 is random with a length drawn the same way. The random-length padding on
		/// both sides changes the ciphertext length from call to call even for the same data.
		/// </summary>
		protected internal byte[] EncryptContent(byte[] Data, byte[] EncKey, byte[] EncIV, byte[] MDCKey)
		{
			byte[] S1 = null, S2 = null;
			int Len1 = 8 + (int)(SBRandom.__Global.SBRndGenerate(32));
			int Len2 = 8 + (int)(SBRandom.__Global.SBRndGenerate(32));
			SBUtils.__Global.SetLength(ref S1, Len1);
			SBRandom.__Global.SBRndGenerate(S1, 0, SBUtils.__Global.Length(S1));
			// Fill with non-zero random (except for the last element).
			int i;
			if (S1 != null)
			{
				for (i = 0; i < S1.Length; i++)
				{
				// Zero bytes are replaced with 1 so that DecryptContent's scan for the first zero
				// cannot stop inside S1.
				if (S1[i] == 0)
				{
					S1[i] = 1;
				}
				}
			}
			S1[SBUtils.__Global.Length(S1)- 1] = 0;
			SBUtils.__Global.SetLength(ref S2, Len2);
			SBRandom.__Global.SBRndGenerate(S2, 0, SBUtils.__Global.Length(S2));
			byte[] DataLen = SBUtils.__Global.GetByteArrayFromInt64BE(SBUtils.__Global.Length(Data));
			// Concatenate S1, to-be-encrypted data length, to-be-encrypted data, and S2 into one chunk.
			byte[] TempData = SBUtils.__Global.SBConcatArrays(SBUtils.__Global.SBConcatArrays(S1, DataLen, Data), S2);
			// Calculate a MAC over this chunk.
			int MDLen = TElBuiltInHashFunction.GetDigestSizeBits(FHashAlgorithm) >> 3;
			TElBuiltInMACKey KC = new TElBuiltInMACKey(FCryptoProvider);
			byte[] MAC;
			try
			{
				KC.Value = MDCKey;
				TElBuiltInHashFunction HF = new TElBuiltInHashFunction(FHashAlgorithm, ((FCryptoProvider as TElBuiltInCryptoProvider).Options as TElBuiltInCryptoProviderOptions).HardwareCryptoUsePolicy, null, KC);
				try
				{

					HF.Update(TempData, 0, SBUtils.__Global.Length(TempData));
					MAC = HF.Finish();
				}
				finally
				{
					object Obj = HF;
					SBUtils.__Global.FreeAndNil(ref Obj);
				}
			}
			finally
			{
				object Obj = KC;
				SBUtils.__Global.FreeAndNil(ref Obj);
			}
			// The MAC covers both padding blocks, the length and the data, and is added after
			// them. DecryptContent therefore takes the last MDLen bytes as the MAC.
			TempData = SBUtils.__Global.SBConcatArrays(TempData, MAC);
			// Encrypt the chunk with the session key.
			TElBuiltInSymmetricCryptoFactory Fact = new TElBuiltInSymmetricCryptoFactory(TSBHardwareCryptoUsePolicy.hcupAuto);
			TElBuiltInSymmetricCrypto sc;
			try
			{
				sc = Fact.CreateInstance(FEncryptionAlgorithm, TSBBuiltInSymmetricCryptoMode.cmCBC);
				if (sc == null)
				{
					throw new EElBuiltInCryptoKeyContainerFileError(88081, string.Format("Unsupported algorithm ({0})", SBStrUtils.__Global.OIDToStr(FEncryptionAlgorithm)));
				}
			}
			finally
			{
				object Obj = Fact;
				SBUtils.__Global.FreeAndNil(ref Obj);
			}
			byte[] Buf = null;
			try
			{
				TElBuiltInSymmetricCryptoKey KS = new TElBuiltInSymmetricCryptoKey(FCryptoProvider);
				try
				{
					KS.Value = EncKey;
					KS.IV = EncIV;
					sc.KeyMaterial = KS;
					sc.Padding = TSBBuiltInSymmetricCipherPadding.cpPKCS5;
					int OutSize = 0;
					// The same two-call pattern as in DecryptContent: the first call reports the
					// output size, Buf is resized, and the second call encrypts into it.
					sc.Encrypt(TempData, 0, SBUtils.__Global.Length(TempData), ref Buf, 0, ref OutSize);
					SBUtils.__Global.SetLength(ref Buf, OutSize);
					sc.Encrypt(TempData, 0, SBUtils.__Global.Length(TempData), ref Buf, 0, ref OutSize);
					SBUtils.__Global.SetLength(ref Buf, OutSize);
				}
				finally
				{
					object Obj = KS;
					SBUtils.__Global.FreeAndNil(ref Obj);
				}
			}
			finally
			{
				object Obj = sc;
				SBUtils.__Global.FreeAndNil(ref Obj);
			}
			return Buf;
		}

		protected internal byte[] DeriveKeyKDF2(TElBuiltInCryptoKeyContainerFileProtectionS2KParams Pars, byte[] EncPassword, string Lbl, byte[] Salt, int Size)
		{
			TElBuiltInCryptoKeyContainerFileProtectionInfo _ = this;
			int HLen, N, I, J;
			byte[] Tmp1 = null, Tmp2 = null, Seed, Result = null;
			try
			{
				// HLen is the digest length, in bytes, of the PRF in the S2K params, which can
				// differ from FHashAlgorithm.
				HLen = TElBuiltInHashFunction.GetDigestSizeBits(Pars.FS2KPRF) >> 3;
				// Ceiling division. For example, Size 48 with HLen 32 gives (47 / 32) + 1 = 2
				// blocks, or 64 bytes, which SetLength then cuts to 48.
				N = ((Size - 1) / HLen + 1);
				// The seed is the salt stored in the params, then the UTF-8 label, then the
				// caller's salt. Changing any one of the three changes every derived byte.
				Seed = SBUtils.__Global.SBConcatArrays(Pars.FS2KSalt, SBStrUtils.__Global.StrToUTF8(Lbl), Salt);
				SBUtils.__Global.SetLength(ref Result, 0);
				
				for (I = 1; I <= N; I++)
				{
					SBUtils.__Global.SetLength(ref Tmp2, HLen);
					// The accumulator starts at zero for each block. With an iteration count of 0,
					// the block stays all zeros.
					SBUtils.__Global.FillChar(Tmp2, HLen, (byte)0, 0);
					Tmp1 = SBUtils.__Global.SBConcatArrays(Seed, SBUtils.__Global.GetBytes32((uint)I));
					for (J = 0; J <= Pars.FS2KIterationCount- 1; J++)
					{
						Tmp1 = _.KDF2PRF(Pars, EncPassword, Tmp1);
						// XORs as many bytes as the PRF output holds. This equals HLen because
						// both come from the same FS2KPRF.
						for (int __index0 = 0; __index0 <= SBUtils.__Global.Length(Tmp1)- 1 + 0; __index0++)
						{
							Tmp2[__index0] = (byte)((int)Tmp2[__index0] ^ (int)Tmp1[__index0]);
						}
					}
					Result = SBUtils.__Global.SBConcatArrays(Result, Tmp2);
				}
				SBUtils.__Global.SetLength(ref Result, Size);
			}
			finally
			{
				SBUtils.__Global.ReleaseArrays(ref Tmp1, ref Tmp2);
			}
			return Result;
		}

		/// <summary>
		/// One PRF step: a keyed digest over Salt, computed with the algorithm in Pars.FS2KPRF and
		/// keyed with the password or master key bytes.
		/// </summary>
		protected internal byte[] KDF2PRF(TElBuiltInCryptoKeyContainerFileProtectionS2KParams Pars, byte[] EncPassword, byte[] Salt)
		{
			TElBuiltInMACKey KC = new TElBuiltInMACKey(FCryptoProvider);
			byte[] Result;
			try
			{
				KC.Value = EncPassword;
				TElBuiltInHashFunction HF = new TElBuiltInHashFunction(Pars.FS2KPRF, ((FCryptoProvider as TElBuiltInCryptoProvider).Options as TElBuiltInCryptoProviderOptions).HardwareCryptoUsePolicy, null, KC);
				try
				{
					HF.Update(Salt, 0, SBUtils.__Global.Length(Salt));
					Result = HF.Finish();
				}
				finally
				{
					object Obj = HF;
					SBUtils.__Global.FreeAndNil(ref Obj);
				}
			}
			finally
			{
				object Obj = KC;
				SBUtils.__Global.FreeAndNil(ref Obj);
			}
			return Result;
		}

		/// <summary>
		/// The sub-objects are created before Reset, because Reset calls their own Reset methods.
		/// </summary>
		public TElBuiltInCryptoKeyContainerFileProtectionInfo(SBCryptoProv.TElCustomCryptoProvider CryptoProv, TElBuiltInCryptoKeyContainerFile Owner)
		{
			TElBuiltInCryptoKeyContainerFileProtectionInfo _ = this;
			FCryptoProvider = CryptoProv;
			FOwner = Owner;
			FOwnerElement = null;
			FEncryptedMasterKey = new TElBuiltInCryptoKeyContainerFileProtectedData();
			FPrimaryS2KParams = new TElBuiltInCryptoKeyContainerFileProtectionS2KParams();
			FSecondaryS2KParams = new TElBuiltInCryptoKeyContainerFileProtectionS2KParams();
			_.Reset();
		}

		/// <summary>
		/// FInheritedProtection is assigned after Reset, because Reset sets it to null.
		/// </summary>
		public TElBuiltInCryptoKeyContainerFileProtectionInfo(SBCryptoProv.TElCustomCryptoProvider CryptoProv, TElBuiltInCryptoKeyContainerFile Owner, TElBuiltInCryptoKeyContainerFileProtectionInfo InheritedProtection)
		{
			TElBuiltInCryptoKeyContainerFileProtectionInfo _ = this;
			FCryptoProvider = CryptoProv;
			FOwner = Owner;
			FOwnerElement = null;
			FEncryptedMasterKey = new TElBuiltInCryptoKeyContainerFileProtectedData();
			FPrimaryS2KParams = new TElBuiltInCryptoKeyContainerFileProtectionS2KParams();
			FSecondaryS2KParams = new TElBuiltInCryptoKeyContainerFileProtectionS2KParams();
			_.Reset();
			FInheritedProtection = InheritedProtection;
		}

		/// <summary>
		/// Reset clears the state first, and then the three objects this instance created are
		/// freed. The inherited protection is only a reference and is left alone.
		/// </summary>
		public override void Destroy()
		{
			TElBuiltInCryptoKeyContainerFileProtectionInfo _ = this;
			_.Reset();
			object Obj = FEncryptedMasterKey;
			SBUtils.__Global.FreeAndNil(ref Obj);
			FEncryptedMasterKey = (TElBuiltInCryptoKeyContainerFileProtectedData)Obj;
			Obj = FPrimaryS2KParams;
			SBUtils.__Global.FreeAndNil(ref Obj);
			FPrimaryS2KParams = (TElBuiltInCryptoKeyContainerFileProtectionS2KParams)Obj;
			Obj = FSecondaryS2KParams;
			SBUtils.__Global.FreeAndNil(ref Obj);
			FSecondaryS2KParams = (TElBuiltInCryptoKeyContainerFileProtectionS2KParams)Obj;
			base.Destroy();
		}
		
		/// <summary>
		/// Copies the full state, including the plaintext master key, so the copy is unlocked if
		/// the source was. The byte arrays are cloned, while the inherited protection reference is
		/// shared.
		/// </summary>
		public void Assign(TElBuiltInCryptoKeyContainerFileProtectionInfo Source)
		{
			TElBuiltInCryptoKeyContainerFileProtectionInfo _ = this;
			_.Reset();
			FProtType = Source.FProtType;
			FPrimaryS2KParams.Assign(Source.FPrimaryS2KParams);
			FSecondaryS2KParams.Assign(Source.FSecondaryS2KParams);
			FEncryptionAlgorithm = SBUtils.__Global.CloneArray(Source.FEncryptionAlgorithm);
			FEncryptionAlgorithmParams = SBUtils.__Global.CloneArray(Source.FEncryptionAlgorithmParams);
			FHashAlgorithm = SBUtils.__Global.CloneArray(Source.FHashAlgorithm);
			FPasswordHint = Source.FPasswordHint;
			FEncryptedMasterKey.Assign(Source.FEncryptedMasterKey);
			FDecryptedMasterKey = SBUtils.__Global.CloneArray(Source.FDecryptedMasterKey);
			FInheritedProtection = Source.FInheritedProtection;
		}
		
		/// <summary>
		/// Returns the object to kind 0 with empty algorithms, an empty hint, an empty master key
		/// and no inheritance. The sub-objects are reset rather than replaced.
		/// </summary>
		public void Reset()
		{
			FProtType = 0;
			FPrimaryS2KParams.Reset();
			FSecondaryS2KParams.Reset();
			FEncryptionAlgorithm = SBUtils.__Global.EmptyArray();
			FEncryptionAlgorithmParams = SBUtils.__Global.EmptyArray();
			FHashAlgorithm = SBUtils.__Global.EmptyArray();
			FEncryptedMasterKey.Reset();
			FPasswordHint = "";
			FDecryptedMasterKey = SBUtils.__Global.EmptyArray();
			FInheritedProtection = null;
		}
		
		/// <summary>
		/// Reads an ASN.1 SEQUENCE of an INTEGER kind and a protection-data field. Kind 2 requires
		/// a SEQUENCE of at least five SEQUENCEs plus an optional UTF8String hint. Kind 0 requires
		/// NULL. Kind 1 is accepted only when InheritedProtection is given, and its data field is
		/// not inspected. Anything else raises an error.
		/// </summary>
		public void LoadFromTag(TElASN1ConstrainedTag Tag, TElBuiltInCryptoKeyContainerFileProtectionInfo InheritedProtection)
		{
			TElBuiltInCryptoKeyContainerFileProtectionInfo _ = this;
			TElASN1ConstrainedTag T;
			byte[] Algorithm = null, Params = null;
			_.Reset();
			// 0x02 is the universal INTEGER tag. A tag with more or fewer than two fields is
			// rejected before the kind is read.
			if ((Tag.Count != 2) || 
				/* Protection protType */ !Tag.GetField(0).CheckType((int)(0x02 | 0x00), false))
			{
				throw new EElBuiltInCryptoKeyContainerFileError(88125, "Unsupported container format");
			}
			FProtType = SBASN1Tree.__Global.ASN1ReadInteger(Tag.GetField(0));
			if (FProtType == 0x2)
			{
				/* Protection protData */
				if (!Tag.GetField(1).CheckType((int)(0x20 | 0x10), true))
				{
					throw new EElBuiltInCryptoKeyContainerFileError(88125, "Unsupported container format");
				}
				T = Tag.GetField(1) as TElASN1ConstrainedTag;
				if ((T.Count < 5) || 
					/* ProtectionPasswordBasedData primaryS2KParams */ !T.GetField(0).CheckType((int)(0x20 | 0x10), true) || 
					/* ProtectionPasswordBasedData secondaryS2KParams */ !T.GetField(1).CheckType((int)(0x20 | 0x10), true) || 
					/* ProtectionPasswordBasedData encryptionAlgorithm */ !T.GetField(2).CheckType((int)(0x20 | 0x10), true) || 
					/* ProtectionPasswordBasedData hashAlgorithm */ !T.GetField(3).CheckType((int)(0x20 | 0x10), true) || 
					/* ProtectionPasswordBasedData encryptedMasterKey */ !T.GetField(4).CheckType((int)(0x20 | 0x10), true))
				{
					throw new EElBuiltInCryptoKeyContainerFileError(88125, "Unsupported container format");
				}
				FPrimaryS2KParams.LoadS2KParams(T.GetField(0) as TElASN1ConstrainedTag);
				FSecondaryS2KParams.LoadS2KParams(T.GetField(1) as TElASN1ConstrainedTag);
				// ProcessAlgorithmIdentifier returns 0 on success. The algorithm parameters are
				// kept for the cipher, while those read with the hash are not stored.
				if (SBPKCS7Utils.__Global.ProcessAlgorithmIdentifier(T.GetField(2), ref Algorithm, ref Params, false) != 0)
				{
					throw new EElBuiltInCryptoKeyContainerFileError(88125, "Unsupported container format");
				}
				FEncryptionAlgorithm = Algorithm;
				FEncryptionAlgorithmParams = Params;
				if (SBPKCS7Utils.__Global.ProcessAlgorithmIdentifier(T.GetField(3), ref Algorithm, ref Params, false) != 0)
				{
					throw new EElBuiltInCryptoKeyContainerFileError(88125, "Unsupported container format");
				}
				FHashAlgorithm = Algorithm;
				FEncryptedMasterKey.LoadFromTag(T.GetField(4) as TElASN1ConstrainedTag);
				// The password hint is optional. A sixth field that is not a UTF8String (0x0C) is
				// ignored.
				if ((T.Count >= 6) && 
					/* ProtectionPasswordBasedData passwordHint */ T.GetField(5).CheckType((int)(0x0C | 0x00), false))
				{
					FPasswordHint = SBStrUtils.__Global.UTF8ToStr(((T.GetField(5) as TElASN1SimpleTag)).Content);
				}
			}
			else if (FProtType == 0x0)
			{
				/* Protection protData */
				if (!Tag.GetField(1).CheckType((int)(0x05 | 0x00), false))
				{
					throw new EElBuiltInCryptoKeyContainerFileError(88125, "Unsupported container format");
				}
			}
			else if ((FProtType == 0x1) && (InheritedProtection != null))
			{
				FInheritedProtection = InheritedProtection;
			}
			else
			{
				throw new EElBuiltInCryptoKeyContainerFileError(88126, "Unsupported protection");
			}
		}
		
		/// <summary>
		/// Writes the structure that LoadFromTag reads. For kind 2 it needs a wrapped master key,
		/// and if none exists it locks first when the owner's AutoLockProtections is set, which may
		/// prompt for a password through the owner. Kinds 0 and 1 both write NULL data, so an
		/// inherited link is recorded only through the kind value.
		/// </summary>
		public void SaveToTag(TElASN1ConstrainedTag Tag)
		{
			TElBuiltInCryptoKeyContainerFileProtectionInfo _ = this;
			Tag.Clear();
			Tag.TagId = (byte)((uint)0x20 | (uint)0x10);	/* Protection */
			TElASN1SimpleTag T = Tag.GetField(Tag.AddField(false)) as TElASN1SimpleTag;
			SBASN1Tree.__Global.ASN1WriteInteger(T, FProtType);
			if (FProtType == 0x2)	/* Protection protData */
			{
				if (SBUtils.__Global.Length(FEncryptedMasterKey.FEncryptedData)== 0)
				{
					if (FOwner.AutoLockProtections)
					{
						_.Lock();
					}
					else
					{
						throw new EElBuiltInCryptoKeyContainerFileError(88135, "Protection not locked");
					}
				}
				TElASN1ConstrainedTag TT = (TElASN1ConstrainedTag)Tag.GetField(Tag.AddField(true));
				TT.TagId = (byte)((uint)0x20 | (uint)0x10);	/* ProtectionPasswordBasedData */
				TElASN1ConstrainedTag SubT = (TElASN1ConstrainedTag)TT.GetField(TT.AddField(true));
				SubT.TagId = (byte)((uint)0x20 | (uint)0x10);	/* ProtectionPasswordBasedData primaryS2KParams */
				FPrimaryS2KParams.SaveS2KParams(SubT);
				SubT = (TElASN1ConstrainedTag)TT.GetField(TT.AddField(true));
				SubT.TagId = (byte)((uint)0x20 | (uint)0x10);	/* ProtectionPasswordBasedData secondaryS2KParams */
				FSecondaryS2KParams.SaveS2KParams(SubT);
				SubT = (TElASN1ConstrainedTag)TT.GetField(TT.AddField(true));
				SubT.TagId = (byte)((uint)0x20 | (uint)0x10);	/* ProtectionPasswordBasedData encryptionAlgorithm */
				SBPKCS7Utils.__Global.SaveAlgorithmIdentifier(SubT, FEncryptionAlgorithm, FEncryptionAlgorithmParams, 0, true);
				SubT = (TElASN1ConstrainedTag)TT.GetField(TT.AddField(true));
				SubT.TagId = (byte)((uint)0x20 | (uint)0x10);	/* ProtectionPasswordBasedData hashAlgorithm */
				// The hash AlgorithmIdentifier is written with empty parameters, whatever
				// parameters were read when loading.
				SBPKCS7Utils.__Global.SaveAlgorithmIdentifier(SubT, FHashAlgorithm, SBUtils.__Global.EmptyArray(), 0, true);
				SubT = (TElASN1ConstrainedTag)TT.GetField(TT.AddField(true));
				SubT.TagId = (byte)((uint)0x20 | (uint)0x10);	/* ProtectionPasswordBasedData encryptedMasterKey */
				FEncryptedMasterKey.SaveToTag(SubT);
				if (SBUtils.__Global.Length(FPasswordHint)> 0)
				{
					T = TT.GetField(TT.AddField(false)) as TElASN1SimpleTag;
					T.TagId = (byte)((uint)0x0C | (uint)0x00);	/* ProtectionPasswordBasedData passwordHint */
					T.Content = SBStrUtils.__Global.StrToUTF8(FPasswordHint);
				}
			}
			else if ((FProtType == 0x0) || 
				(FProtType == 0x1))	/* Protection protData */
			{
				T = Tag.GetField(Tag.AddField(false)) as TElASN1SimpleTag;
				T.TagId = (byte)((uint)0x05 | (uint)0x00);
			}
		}

		/// <summary>
		/// Produces the element's cipher key, IV and MDC key from the master key, the secondary S2K
		/// params and the caller's salt. Kind 0 returns three empty arrays, kind 1 delegates to the
		/// inherited protection, and kind 2 requires an unlocked master key.
		/// </summary>
		public void GetKey(byte[] Salt, ref byte[] EncKey, ref byte[] EncIV, ref byte[] MDCKey)
		{
			TElBuiltInCryptoKeyContainerFileProtectionInfo _ = this;
			int KLen = 0, ILen = 0;
			EncKey = SBUtils.__Global.EmptyArray();
			EncIV = SBUtils.__Global.EmptyArray();
			MDCKey = SBUtils.__Global.EmptyArray();
			if (FProtType == 0x0)
			{
				return;
			}
			else if (FProtType == 0x1)
			{
				if (FInheritedProtection != null)
				{
					FInheritedProtection.GetKey(Salt, ref EncKey, ref EncIV, ref MDCKey);
				}
				else
				{
					throw new EElBuiltInCryptoKeyContainerFileError(88128, "Protection information is not available");
				}
			}
			else if (FProtType == 0x2)
			{
				if (!_.IsUnlocked())
				{
					throw new EElBuiltInCryptoKeyContainerFileError(88129, "Protection locked");
				}
				TElBuiltInSymmetricCryptoFactory Fact = new TElBuiltInSymmetricCryptoFactory(TSBHardwareCryptoUsePolicy.hcupAuto);
				try
				{
					if (!Fact.GetDefaultKeyAndBlockLengths(SBConstants.__Global.GetAlgorithmByOID(FEncryptionAlgorithm, false), ref KLen, ref ILen))
					{
						throw new EElBuiltInCryptoKeyContainerFileError(88081, string.Format("Unsupported algorithm ({0})", SBStrUtils.__Global.OIDToStr(FEncryptionAlgorithm)));
					}
				}
				finally
				{
					object Obj = Fact;
					SBUtils.__Global.FreeAndNil(ref Obj);
				}
				int MDLen = TElBuiltInHashFunction.GetDigestSizeBits(FHashAlgorithm) >> 3;
				// The labels "encryption" and "mdc" keep the per-element keys apart from each
				// other and from the "masterkey"/"mastermdc" material derived from the password.
				byte[] DKM = _.DeriveKeyMaterial(FSecondaryS2KParams, FDecryptedMasterKey, KLen + ILen, "encryption", Salt);
				EncKey = SBUtils.__Global.CloneArray(DKM, 0, KLen);
				EncIV = SBUtils.__Global.CloneArray(DKM, KLen, ILen);
				MDCKey = _.DeriveKeyMaterial(FSecondaryS2KParams, FDecryptedMasterKey, MDLen, "mdc", Salt);
			}
			else
			{
				throw new EElBuiltInCryptoKeyContainerFileError(88126, "Unsupported protection");
			}
		}
		
		/// <summary>
		/// Returns a copy for kind 2, so callers cannot change the stored master key. Kind 0 yields
		/// an empty array, and kind 1 asks the inherited protection.
		/// </summary>
		public byte[] GetMasterKey()
		{
			TElBuiltInCryptoKeyContainerFileProtectionInfo _ = this;
			byte[] _result;
			if (!_.IsUnlocked())
			{
				throw new EElBuiltInCryptoKeyContainerFileError(88129, "Protection locked");
			}
			if (FProtType == 0x0)
			{
				_result = SBUtils.__Global.EmptyArray();
			}
			else if (FProtType == 0x1)
			{
				_result = FInheritedProtection.GetMasterKey();
			}
			else
			{
				_result = SBUtils.__Global.CloneArray(FDecryptedMasterKey);
			}
			return _result;
		}
		
		public void InitNull()
		{
			TElBuiltInCryptoKeyContainerFileProtectionInfo _ = this;
			_.Reset();
			FProtType = 0x0;
		}
		
		/// <summary>
		/// Configures fresh password protection. Only the S2K identifier 29266 is accepted,
		/// together with a symmetric cipher and a hash. The primary and secondary S2K params differ
		/// only in their third Init argument, 8192 versus 16. The result is unlocked, with a new
		/// random 64-byte master key, but has no wrapped form until Lock runs.
		/// </summary>
		public void InitPassword(int S2KAlgorithm, int EncryptionAlgorithm, int HashAlgorithm)
		{
			TElBuiltInCryptoKeyContainerFileProtectionInfo _ = this;
			int KLen = 0, ILen = 0;
			byte[] Params = null;
			_.Reset();
			if (S2KAlgorithm != 29266)
			{
				throw new EElBuiltInCryptoKeyContainerFileError(88126, "Unsupported protection");
			}
			if (!SBConstants.__Global.IsSymmetricKeyAlgorithm(EncryptionAlgorithm))
			{
				throw new EElBuiltInCryptoKeyContainerFileError(88126, "Unsupported protection");
			}
			if (!SBConstants.__Global.IsHashAlgorithm(HashAlgorithm))
			{
				throw new EElBuiltInCryptoKeyContainerFileError(88126, "Unsupported protection");
			}
			FProtType = 0x2;
			FEncryptionAlgorithm = SBConstants.__Global.GetOIDByAlgorithm(EncryptionAlgorithm);
			FHashAlgorithm = SBConstants.__Global.GetOIDByAlgorithm(HashAlgorithm);
			FPrimaryS2KParams.Init(S2KAlgorithm, 16, 8192, SBConstants.__Global.GetHMACAlgorithmByHashAlgorithm(HashAlgorithm));
			FSecondaryS2KParams.Init(S2KAlgorithm, 16, 16, SBConstants.__Global.GetHMACAlgorithmByHashAlgorithm(HashAlgorithm));
			TElBuiltInSymmetricCryptoFactory Fact = new TElBuiltInSymmetricCryptoFactory(TSBHardwareCryptoUsePolicy.hcupAuto);
			try
			{
				if (!Fact.GetDefaultKeyAndBlockLengths(EncryptionAlgorithm, ref KLen, ref ILen))
				{
					throw new EElBuiltInCryptoKeyContainerFileError(88081, string.Format("Unsupported algorithm ({0})", SBStrUtils.__Global.IntToStr(EncryptionAlgorithm)));
				}
			}
			finally
			{
				object Obj = Fact;
				SBUtils.__Global.FreeAndNil(ref Obj);
			}
			SBUtils.__Global.SetLength(ref Params, ILen);
			SBUtils.__Global.FillChar(Params, 0, (byte)SBUtils.__Global.Length(Params), 0);
			// The cipher parameters are DER-encoded as an OCTET STRING (tag 0x04) of ILen bytes.
			FEncryptionAlgorithmParams = SBUtils.__Global.SBConcatArrays(SBASN1Tree.__Global.ASN1WriteTagAndLength(0x04, ILen), Params);
			SBUtils.__Global.SetLength(ref FDecryptedMasterKey, 64);
			SBRandom.__Global.SBRndGenerate(FDecryptedMasterKey, 0, SBUtils.__Global.Length(FDecryptedMasterKey));
		}
		
		/// <summary>
		/// Reuses the template's algorithms and params but draws new S2K salts and a new master
		/// key. The wrapped key is cleared, so the object must be locked again before it can be
		/// saved, unless the owner auto-locks.
		/// </summary>
		public void InitPassword(TElBuiltInCryptoKeyContainerFileProtectionInfo Template)
		{
			TElBuiltInCryptoKeyContainerFileProtectionInfo _ = this;
			if (Template.ProtType != 0x2)
			{
				throw new EElBuiltInCryptoKeyContainerFileError(88126, "Unsupported protection");
			}
			if (Template != this)
			{
				_.Assign(Template);
			}
			FPrimaryS2KParams.RegenerateSalt();
			FSecondaryS2KParams.RegenerateSalt();
			SBUtils.__Global.SetLength(ref FDecryptedMasterKey, 64);
			SBRandom.__Global.SBRndGenerate(FDecryptedMasterKey, 0, SBUtils.__Global.Length(FDecryptedMasterKey));
			FEncryptedMasterKey.Reset();
		}
		
		public void InitImplicit(TElBuiltInCryptoKeyContainerFileProtectionInfo InheritedProtection)
		{
			TElBuiltInCryptoKeyContainerFileProtectionInfo _ = this;
			_.Reset();
			TElBuiltInCryptoKeyContainerFileProtectionInfo P = InheritedProtection;
			if (P == null)
			{
				throw new EElBuiltInCryptoKeyContainerFileError(88128, "Protection information is not available");
			}
			FInheritedProtection = P;
			FProtType = 0x1;
		}
		
		/// <summary>
		/// When CopySecurityParameters is true, the template is copied as-is, including its master
		/// key and salts, and only the wrapped key is dropped. Otherwise the object is rebuilt as
		/// the same kind of protection with fresh secrets.
		/// </summary>
		public void Init(TElBuiltInCryptoKeyContainerFileProtectionInfo Template, bool CopySecurityParameters)
		{
			TElBuiltInCryptoKeyContainerFileProtectionInfo _ = this;
			if (CopySecurityParameters)
			{
				if (Template != this)
				{
					_.Assign(Template);
				}
				FEncryptedMasterKey.Reset();
			}
			else if (Template.FProtType == 0x0)
			{
				_.InitNull();
			}
			else if (Template.FProtType == 0x1)
			{
				_.InitImplicit(Template.FInheritedProtection);
			}
			else if (Template.FProtType == 0x2)
			{
				_.InitPassword(Template);
			}
			else
			{
				throw new EElBuiltInCryptoKeyContainerFileError(88126, "Unsupported protection");
			}
		}
		
		/// <summary>
		/// Re-wraps the master key under a password obtained from the owner. Kind 0 does nothing,
		/// kind 1 locks the shared inherited protection, and every kind requires the protection to
		/// be unlocked first.
		/// </summary>
		public void Lock()
		{
			TElBuiltInCryptoKeyContainerFileProtectionInfo _ = this;
			string Password = null, PasswordHint = null;
			if (!_.IsUnlocked())
			{
				throw new EElBuiltInCryptoKeyContainerFileError(88129, "Protection locked");
			}
			if (FProtType == 0x0)
			{
			}
			else if (FProtType == 0x1)
			{
				if (FInheritedProtection != null)
				{
					FInheritedProtection.Lock();
				}
				else
				{
					throw new EElBuiltInCryptoKeyContainerFileError(88128, "Protection information is not available");
				}
			}
			else if (FProtType == 0x2)
			{
				if (_.RequestProtectionPassword(ref Password, ref PasswordHint))
				{
					_.LockPassword(Password, PasswordHint);
				}
				else
				{
					throw new EElBuiltInCryptoKeyContainerFileError(88131, "No password");
				}
			}
			else
			{
				throw new EElBuiltInCryptoKeyContainerFileError(88126, "Unsupported protection");
			}
		}
		
		/// <summary>
		/// Same as Lock() but with a given password. Unlike Lock(), kind 0 is not accepted here and
		/// raises "Unsupported protection".
		/// </summary>
		public void Lock(string Password, string PasswordHint)
		{
			TElBuiltInCryptoKeyContainerFileProtectionInfo _ = this;
			if (!_.IsUnlocked())
			{
				throw new EElBuiltInCryptoKeyContainerFileError(88129, "Protection locked");
			}
			if (FProtType == 0x1)
			{
				if (FInheritedProtection != null)
				{
					FInheritedProtection.Lock(Password, PasswordHint);
				}
				else
				{
					throw new EElBuiltInCryptoKeyContainerFileError(88128, "Protection information is not available");
				}
			}
			else if (FProtType == 0x2)
			{
				_.LockPassword(Password, PasswordHint);
			}
			else
			{
				throw new EElBuiltInCryptoKeyContainerFileError(88126, "Unsupported protection");
			}
		}
		
		/// <summary>
		/// Does nothing if the protection is already unlocked, which is always true for kind 0. For
		/// kind 2 it relies only on the owner's password prompt.
		/// </summary>
		public void Unlock()
		{
			TElBuiltInCryptoKeyContainerFileProtectionInfo _ = this;
			if (_.IsUnlocked())
			{
				return;
			}
			if (FProtType == 0x1)
			{
				if (FInheritedProtection != null)
				{
					FInheritedProtection.Unlock();
				}
				else
				{
					throw new EElBuiltInCryptoKeyContainerFileError(88128, "Protection information is not available");
				}
			}
			else if (FProtType == 0x2)
			{
				_.UnlockPassword("", false);
			}
			else
			{
				throw new EElBuiltInCryptoKeyContainerFileError(88126, "Unsupported protection");
			}
		}
		
		/// <summary>
		/// Tries the given password first and, if it fails, falls back to the owner's prompt and
		/// retry callbacks.
		/// </summary>
		public void Unlock(string Password)
		{
			TElBuiltInCryptoKeyContainerFileProtectionInfo _ = this;
			if (_.IsUnlocked())
			{
				return;
			}
			if (FProtType == 0x1)
			{
				if (FInheritedProtection != null)
				{
					FInheritedProtection.Unlock(Password);
				}
				else
				{
					throw new EElBuiltInCryptoKeyContainerFileError(88128, "Protection information is not available");
				}
			}
			else if (FProtType == 0x2)
			{
				_.UnlockPassword(Password, true);
			}
			else
			{
				throw new EElBuiltInCryptoKeyContainerFileError(88126, "Unsupported protection");
			}
		}
		
		/// <summary>
		/// Discards the plaintext master key so that kind 2 reads as locked again. It acts only
		/// when the protection is both a guarding kind and currently unlocked. For kind 1 the
		/// inherited object forgets its key, which affects every element that shares it.
		/// </summary>
		public void Forget()
		{
			TElBuiltInCryptoKeyContainerFileProtectionInfo _ = this;
			if (!_.IsLocked() || !_.IsUnlocked())
			{
				return;
			}
			if (FProtType == 0x1)
			{
				if (FInheritedProtection != null)
				{
					FInheritedProtection.Forget();
				}
				else
				{
					throw new EElBuiltInCryptoKeyContainerFileError(88128, "Protection information is not available");
				}
			}
			else
			{
				SBUtils.__Global.SetLength(ref FDecryptedMasterKey, 0);
			}
		}
		
		/// <summary>
		/// True unless the protection is kind 0, or kind 1 inheriting from kind 0. It reports
		/// whether a password guards the data, not whether the key is currently absent.
		/// </summary>
		public bool IsLocked()
		{
			bool _result = (FProtType != 0x0) && 
				!((FProtType == 0x1) && (FInheritedProtection.ProtType == 0x0));
			return _result;
		}
		
		/// <summary>
		/// Kind 0 is always unlocked, kind 1 follows the inherited object, and kind 2 is unlocked
		/// exactly when the plaintext master key is non-empty.
		/// </summary>
		public bool IsUnlocked()
		{
			bool _result;
			if (FProtType == 0x0)
			{
				_result = true;
			}
			else if (FProtType == 0x1)
			{
				if (FInheritedProtection != null)
				{
					_result = FInheritedProtection.IsUnlocked();
				}
				else
				{
					throw new EElBuiltInCryptoKeyContainerFileError(88128, "Protection information is not available");
				}
			}
			else if (FProtType == 0x2)
			{
				_result = SBUtils.__Global.Length(FDecryptedMasterKey)> 0;
			}
			else
			{
				throw new EElBuiltInCryptoKeyContainerFileError(88126, "Unsupported protection");
			}
			return _result;
		}
		
		/// <summary>
		/// The reverse of IsLocked: true for kind 0, and for kind 1 whose inherited protection is
		/// kind 0.
		/// </summary>
		public bool IsNull()
		{
			bool _result = (FProtType != 0x0) ? ((FProtType == 0x1) && 
				(FInheritedProtection.FProtType == 0x0)) : true;
			return _result;
		}
		
		public int ProtType
		{
			get { return FProtType; }
		}
		
		public TElBuiltInCryptoKeyContainerFileProtectionS2KParams PrimaryS2KParams
		{
			get { return FPrimaryS2KParams; }
		}
		
		public TElBuiltInCryptoKeyContainerFileProtectionS2KParams SecondaryS2KParams
		{
			get { return FSecondaryS2KParams; }
		}
		
		public byte[] EncryptionAlgorithm
		{
			get { return FEncryptionAlgorithm; }
		}
		
		public byte[] HashAlgorithm
		{
			get { return FHashAlgorithm; }
		}
		
		public TElBuiltInCryptoKeyContainerFileProtectionInfo InheritedProtection
		{
			get { return FInheritedProtection; }
		}
	}
}
