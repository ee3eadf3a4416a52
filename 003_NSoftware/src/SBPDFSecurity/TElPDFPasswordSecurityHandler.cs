using System;
using System.Text;

using SBTypes;
using SBUtils;
using SBConstants;
using SBSHA2;
using SBRandom;
using SBHashFunction;
using SBCryptoProv;
using SBSymmetricCrypto;
using SBPDF;
using SBPDFUtils;
using SBPDFCore;

namespace SBPDFSecurity
{
	public partial class TElPDFPasswordSecurityHandler : TElPDFSecurityHandler
	{
		
		static TElPDFPasswordSecurityHandler()
		{
			SBPDF.__Global.RegisterSecurityHandler(MetaClass.Instance);
		}
		
		private int FRevNumber;
		
		private byte[] FOwnerUserPasswordInfo;
		
		private byte[] FUserPasswordInfo;
		
		private byte[] FOwnerUserPasswordInfoEncryptionKey;
		
		private byte[] FUserPasswordInfoEncryptionKey;
		
		private byte[] FEncryptionKey;
		
		private byte[] FPermissionsEncrypted;
		
		private byte[] FGenOwnerUserPasswordInfo;
		
		private byte[] FGenUserPasswordInfo;
		
		private uint FPermissions;
		
		private int FLength;
		
		private int FAlgorithm;
		
		private TElPDFPermissions FPerms;
		
		private string FUserPassword;
		
		private string FOwnerPassword;
		
		private byte[] FOwnerUserPassword;

		private TElPDFFile FPDFFile;
		
		private static void ReleaseObject<T>(ref T Obj) where T : class
		{
			object O = Obj;
			SBUtils.__Global.FreeAndNil(ref O);
			Obj = (T)O;
		}
		
		private bool AltIsUserPasswordValid(byte[] UserPasswordData)
		{
			TElPDFPasswordSecurityHandler Result = this;
			byte[] PasswordInfo = null;
			SBUtils.__Global.SetLength(ref PasswordInfo, 0);
			bool res;
			if (FRevNumber == 5 || FRevNumber == 6)
			{
				res = Result.ValidatePasswordExt(Result.EncodePassword(UserPasswordData), FUserPasswordInfo, SBUtils.__Global.EmptyArray());
				return res;
			}
			
			PasswordInfo = Result.GenerateUserPasswordInfo(Result.AddPadding(UserPasswordData));
			if ((FUserPasswordInfo != null ? ((Array)FUserPasswordInfo).Length : 0) > 0)
			{
				// This comparison uses the same 16-byte rule as IsUserPasswordValid. It takes raw
				// password bytes so it can check the password recovered from the owner entry.
				res = SBUtils.__Global.CompareMem(PasswordInfo, 0, FUserPasswordInfo, 0, 16);
			}
			else
			{
				res = true;
			}
			SBUtils.__Global.ReleaseArray(ref PasswordInfo);
			return res;
		}
		
		private void RecalculatePasswordInfos()
		{
			TElPDFPasswordSecurityHandler t = this;
			
			// For revision 5 and 6 a new random 32-byte document key is created. The password
			// entries are only derived from it when the document is saved.
			if (FRevNumber == 5 || FRevNumber == 6)
			{
				SBUtils.__Global.SetLength(ref FEncryptionKey, 32);
				SBRandom.__Global.SBRndGenerate(FEncryptionKey, 0, 32);
			}
			else
			{
				FGenOwnerUserPasswordInfo = t.GenerateOwnerUserPasswordInfo();
				FGenUserPasswordInfo = t.GenerateUserPasswordInfo(t.AddPadding(FUserPassword));
			}
			
			// FPermissions is rebuilt from FPerms here. Changing FPerms later has no effect until
			// this method runs again.
			FPermissions = FPerms.Save(FRevNumber, false);
		}
		
		private void SetUserPassword(string Value)
		{
			TElPDFPasswordSecurityHandler t = this;
			
			FUserPassword = Value;
			
			// Password infos are recalculated only while no U or O entries are held, meaning
			// before loading or after Reset. For a loaded document, setting a password only
			// records it for validation.
			if ((FOwnerUserPasswordInfo != null ? ((Array)FOwnerUserPasswordInfo).Length : 0) == 0 && (FUserPasswordInfo != null ? ((Array)FUserPasswordInfo).Length : 0) == 0)
				t.RecalculatePasswordInfos();
		}
		
		private void SetOwnerPassword(string Value)
		{
			TElPDFPasswordSecurityHandler t = this;
			
			FOwnerPassword = Value;
			
			if ((FOwnerUserPasswordInfo != null ? ((Array)FOwnerUserPasswordInfo).Length : 0) == 0 && (FUserPasswordInfo != null ? ((Array)FUserPasswordInfo).Length : 0) == 0)
				t.RecalculatePasswordInfos();
		}
		
		private void SetRevisionNumber(int Value)
		{
			FRevNumber = Value;
		}
		
		protected internal override void LoadCustomEncryptionProps(TElPDFDictionary Dict)
		{
			TElPDFPasswordSecurityHandler t = this;
			
			try
			{
				FRevNumber = SBPDFCore.__Global.GetIntObjectFromDictionary(Dict, "R", 0, true);
				if (FRevNumber == 5 || FRevNumber == 6)
				{
					FOwnerUserPasswordInfo = SBPDFCore.__Global.GetStringObjectFromDictionary(Dict, "O", true);
					FUserPasswordInfo = SBPDFCore.__Global.GetStringObjectFromDictionary(Dict, "U", true);
					FOwnerUserPasswordInfoEncryptionKey = SBPDFCore.__Global.GetStringObjectFromDictionary(Dict, "OE", true);
					FUserPasswordInfoEncryptionKey = SBPDFCore.__Global.GetStringObjectFromDictionary(Dict, "UE", true);
					FPermissionsEncrypted = SBPDFCore.__Global.GetStringObjectFromDictionary(Dict, "Perms", true);
				}
				else
				{
					FOwnerUserPasswordInfo = SBPDFCore.__Global.GetStringObjectFromDictionary(Dict, "O", true);
					FUserPasswordInfo = SBPDFCore.__Global.GetStringObjectFromDictionary(Dict, "U", true);
				}
				// P is read as a signed integer and stored as its unsigned bit pattern. Example:
				// -4 becomes 0xFFFFFFFC.
				FPermissions = (uint)SBPDFCore.__Global.GetIntObjectFromDictionary(Dict, "P", 0, true);
				// Length defaults to 40 bits when it is absent.
				FLength = SBPDFCore.__Global.GetIntObjectFromDictionary(Dict, "Length", 40, false);
				FAlgorithm = SBPDFCore.__Global.GetIntObjectFromDictionary(Dict, "V", 0, false);
				if (FAlgorithm == 4 || FAlgorithm == 5)
				{
					FEncryptMetadata = SBPDFCore.__Global.GetBooleanObjectFromDictionary(Dict, "EncryptMetadata", true, false);
				}
			}
			catch (Exception E)
			{
				// If the default handler does not rethrow, any parsing failure is reported as a
				// single invalid-information error.
				if (SBBaseClasses.__Global.DefaultExceptionHandler(E, t.InternalObjectID))
				{
					throw;
				}
				else
				{
					throw new EElPDFPasswordSecurityHandlerError(721187, "Invalid security handler information");
				}
			}
			
			// FPerms is loaded outside the try, so it is only reached once every entry has been
			// read.
			FPerms.Load(FPermissions, FRevNumber, false);
		}
		
		protected internal override void LoadCustomCipherInfo(TElPDFDictionary Dict, string StreamEncHandlerName, string StringEncHandlerName)
		{
			// Only V 4 and 5 carry separate cipher information. Meeting it with a lower V is
			// treated as an error.
			if (FAlgorithm < 4)
			{
				throw new EElPDFPasswordSecurityHandlerError(721194, "Unexpected cipher info");
			}
		}
		
		protected internal override void LoadCustomDocumentInfo(TElPDFFile F)
		{
			FPDFFile = F;
		}
		
		protected internal override void SaveCustomEncryptionProps(TElPDFDictionary Dict)
		{
			TElPDFPasswordSecurityHandler t = this;
			
			// The dictionary is cleared first, so only the entries written below remain in it.
			Dict.Clear();
			SBPDFCore.__Global.AddIntObjectToDictionary(Dict, "R", FRevNumber);
			if (FRevNumber == 5 || FRevNumber == 6)
			{
				// Every save draws fresh salts, so the U, UE, O and OE values differ between saves
				// even when the passwords have not changed.
				FUserPasswordInfo = t.GeneratePasswordInfoExt(t.EncodePassword(FUserPassword), SBUtils.__Global.EmptyArray(), ref FUserPasswordInfoEncryptionKey);
				SBPDFCore.__Global.AddStringObjectToDictionary(Dict, "U", FUserPasswordInfo, TPDFStringEncoding.seBinary);
				SBPDFCore.__Global.AddStringObjectToDictionary(Dict, "UE", FUserPasswordInfoEncryptionKey, TPDFStringEncoding.seBinary);
				
				// The owner entry hashes in the 48-byte user entry. The user entry must therefore
				// be generated first and must not change afterwards.
				FOwnerUserPasswordInfo = t.GeneratePasswordInfoExt(t.EncodePassword(FOwnerPassword), FUserPasswordInfo, ref FOwnerUserPasswordInfoEncryptionKey);
				SBPDFCore.__Global.AddStringObjectToDictionary(Dict, "O", FOwnerUserPasswordInfo, TPDFStringEncoding.seBinary);
				SBPDFCore.__Global.AddStringObjectToDictionary(Dict, "OE", FOwnerUserPasswordInfoEncryptionKey, TPDFStringEncoding.seBinary);
				FPermissionsEncrypted = t.EncryptPermissions();
				SBPDFCore.__Global.AddStringObjectToDictionary(Dict, "Perms", FPermissionsEncrypted, TPDFStringEncoding.seBinary);
			}
			else
			{
				FOwnerUserPasswordInfo = t.GenerateOwnerUserPasswordInfo();
				SBPDFCore.__Global.AddStringObjectToDictionary(Dict, "O", FOwnerUserPasswordInfo, TPDFStringEncoding.seBinary);
				FUserPasswordInfo = t.GenerateUserPasswordInfo(t.AddPadding(FUserPassword));
				SBPDFCore.__Global.AddStringObjectToDictionary(Dict, "U", FUserPasswordInfo, TPDFStringEncoding.seBinary);
			}
			SBPDFCore.__Global.AddIntObjectToDictionary(Dict, "P", (int)FPermissions);
			SBPDFCore.__Global.AddIntObjectToDictionary(Dict, "Length", FLength);
			SBPDFCore.__Global.AddIntObjectToDictionary(Dict, "V", FAlgorithm);
			if (FFilterV == 4 || FFilterV == 5)
			{
				TElPDFBoolean B;
				B = new TElPDFBoolean(FPDFFile);
				B.Bool = FEncryptMetadata;
				Dict.Add(SBUtils.__Global.BytesOfString("EncryptMetadata"), B);
			}
		}
		
		protected internal override void SaveCustomCipherInfo(TElPDFDictionary Dict, TSBPDFEncryptionSubject Subject, ref string FilterName)
		{
		}
		
		protected internal override int GetEncryptionAdobeExtensionLevel()
		{
			int Result;
			if (FStreamEncryptionAlgorithm == SBConstants.__Global.SB_ALGORITHM_CNT_AES256)
			{
				// A revision 6 AES-256 document reports extension level 8 and a revision 5 one
				// reports 3. Documents not using AES-256 report -1.
				if (FRevNumber == 6)
				{
					Result = 8;
				}
				else
				{
					Result = 3;
				}
			}
			else
			{
				Result = -1;
			}
			return Result;
		}
		
		protected internal override void InitializeEncryption(TElPDFFile F)
		{
			TElPDFPasswordSecurityHandler t = this;
			
			base.InitializeEncryption(F);
			FPDFFile = F;
			// The revision is derived from V: 1 gives 2, 2 gives 3, 4 gives 4, and 5 gives 5 or 6.
			// Any other V keeps the revision that was already set.
			FAlgorithm = FFilterV;
			FLength = FFilterLength;
			if (FAlgorithm == 1)
			{
				FRevNumber = 2;
			}
			else if (FAlgorithm == 2)
			{
				FRevNumber = 3;
			}
			else if (FAlgorithm == 4)
			{
				if ((FStreamEncryptionAlgorithm != SBConstants.__Global.SB_ALGORITHM_CNT_RC4) && (FStreamEncryptionAlgorithm != SBConstants.__Global.SB_ALGORITHM_CNT_AES128))
				{
					throw new EElPDFPasswordSecurityHandlerError(721159, "Unsupported algorithm: {0}", FStreamEncryptionAlgorithm);
				}
				
				if ((FStringEncryptionAlgorithm != SBConstants.__Global.SB_ALGORITHM_CNT_RC4) && (FStringEncryptionAlgorithm != SBConstants.__Global.SB_ALGORITHM_CNT_AES128))
				{
					throw new EElPDFPasswordSecurityHandlerError(721159, "Unsupported algorithm: {0}", FStringEncryptionAlgorithm);
				}
				
				FRevNumber = 4;
			}
			else if (FAlgorithm == 5)
			{
				if (FStreamEncryptionAlgorithm != SBConstants.__Global.SB_ALGORITHM_CNT_AES256)
				{
					throw new EElPDFPasswordSecurityHandlerError(721159, "Unsupported algorithm: {0}", FStreamEncryptionAlgorithm);
				}
				
				if (FStringEncryptionAlgorithm != SBConstants.__Global.SB_ALGORITHM_CNT_AES256)
				{
					throw new EElPDFPasswordSecurityHandlerError(721159, "Unsupported algorithm: {0}", FStringEncryptionAlgorithm);
				}
				
				// An explicitly chosen revision 6 is kept, and anything else under V 5 becomes
				// revision 5.
				if (FRevNumber != 6)
					FRevNumber = 5;
			}
			// Calling the setters again here recomputes password infos now that the revision and
			// key length are settled.
			t.SetUserPassword(FUserPassword);
			t.SetOwnerPassword(FOwnerPassword);
		}
		
		protected internal override bool IsEncryptionFormatSupported(string Format)
		{
			bool Result = false;
			return Result;
		}
		
		protected internal override bool IsSignatureFormatSupported(string Format)
		{
			bool Result = false;
			return Result;
		}
		
		protected internal override byte[] GenerateEncryptionKey()
		{
			TElPDFPasswordSecurityHandler t = this;
			
			byte[] Result;
			// A cached key, either set when the revision 5 or 6 key was created or derived
			// earlier, short-circuits all password checks.
			if ((FEncryptionKey != null ? ((Array)FEncryptionKey).Length : 0) > 0)
			{
				Result = SBUtils.__Global.CloneArray(FEncryptionKey);
				return Result;
			}
			
			if (FRevNumber == 5 || FRevNumber == 6)
			{
				// The user password is tried first. The owner entry is only used if the user
				// password fails, and it hashes the user entry in as well.
				if (t.IsUserPasswordValid())
				{
					t.DecryptEncryptionKey(t.EncodePassword(FUserPassword), FUserPasswordInfo, FUserPasswordInfoEncryptionKey, SBUtils.__Global.EmptyArray());
				}
				else if (t.IsOwnerPasswordValid())
				{
					t.DecryptEncryptionKey(t.EncodePassword(FOwnerPassword), FOwnerUserPasswordInfo, FOwnerUserPasswordInfoEncryptionKey, FUserPasswordInfo);
				}
				else
				{
					throw new EElPDFPasswordSecurityHandlerError(721191, "Invalid password");
				}
				
				// After the key is unwrapped, it must also decrypt the Perms entry back to the
				// stored P value. Otherwise key generation fails even though the password matched.
				if (!t.VerifyPermissions())
				{
					throw new EElPDFPasswordSecurityHandlerError(721195, "Failed to verify permissions");
				}
				
				Result = SBUtils.__Global.CloneArray(FEncryptionKey);
			}
			else
			{
				if (t.IsUserPasswordValid())
				{
					Result = t.GeneratePasswordBasedKey(t.AddPadding(FUserPassword));
				}
				else if (t.IsOwnerPasswordValid())
				{
					Result = t.GeneratePasswordBasedKey(t.AddPadding(FOwnerUserPassword));
				}
				else
				{
					throw new EElPDFPasswordSecurityHandlerError(721191, "Invalid password");
				}
				
				FEncryptionKey = SBUtils.__Global.CloneArray(Result);
			}
			return Result;
		}
		
		protected internal override void BeginEncryption(TElPDFObject Obj)
		{
			throw new EElPDFPasswordSecurityHandlerError(720898, "Not implemented");
		}
		
		protected internal override bool EncryptBlock(byte[] InBuffer, int InStartIndex, int InCount, ref byte[] OutBuffer, int OutStartIndex, ref int OutCount)
		{
			bool Result = false;
			return Result;
		}
		
		protected internal override bool EndEncryption(ref byte[] OutBuffer, int OutStartIndex, ref int OutCount)
		{
			bool Result = false;
			return Result;
		}
		
		protected internal override void BeginDecryption(TElPDFObject Obj)
		{
		}
		
		protected internal override bool DecryptBlock(byte[] InBuffer, int InStartIndex, int InCount, ref byte[] OutBuffer, int OutStartIndex, ref int OutCount)
		{
			bool Result = false;
			return Result;
		}
		
		protected internal override bool EndDecryption(ref byte[] OutBuffer, int OutStartIndex, ref int OutCount)
		{
			bool Result = false;
			return Result;
		}
		
		protected internal byte[] EncodePassword(string Password)
		{
			byte[] Result;
			if (!SBStrUtils.__Global.StringIsEmpty(Password))
			{
				Result = Encoding.UTF8.GetBytes(Password);
			}
			else
			{
				Result = SBUtils.__Global.EmptyArray();
			}
			
			// Passwords are cut to at most 127 bytes. Example: a 200-byte UTF-8 password hashes as
			// its first 127 bytes, which may split a multi-byte character.
			if ((Result != null ? ((Array)Result).Length : 0) > 127)
			{
				SBUtils.__Global.SetLength(ref Result, 127);
			}
			return Result;
		}
		
		protected internal byte[] EncodePassword(byte[] PasswordData)
		{
			byte[] Result = SBUtils.__Global.CloneArray(PasswordData);
			if ((Result != null ? ((Array)Result).Length : 0) > 127)
			{
				SBUtils.__Global.SetLength(ref Result, 127);
			}
			return Result;
		}
		
		protected internal byte[] HashPasswordRev5(byte[] EncodedPassword, byte[] Salt, int SaltIndex, byte[] UserInfo)
		{
			TSHA256Context Ctx = default(TSHA256Context);
			TMessageDigest256 H;
			
			// Salt must hold at least 8 bytes from SaltIndex. UserInfo must be either empty, in
			// which case it is not hashed, or at least 48 bytes, of which exactly 48 are hashed.
			if ((Salt != null ? ((Array)Salt).Length : 0) < SaltIndex + 8 || (UserInfo != null && ((Array)UserInfo).Length > 0 && ((Array)UserInfo).Length < 48))
			{
				throw new EElPDFPasswordSecurityHandlerError(721192, "Invalid password info");
			}
			
			SBSHA2.__Global.InitializeSHA256(ref Ctx);
			SBSHA2.__Global.HashSHA256(ref Ctx, EncodedPassword, 0, (uint)(EncodedPassword != null ? ((Array)EncodedPassword).Length : 0));
			SBSHA2.__Global.HashSHA256(ref Ctx, Salt, SaltIndex, 8);
			if ((UserInfo != null ? ((Array)UserInfo).Length : 0) > 0)
			{
				SBSHA2.__Global.HashSHA256(ref Ctx, UserInfo, 0, 48);
			}
			H = SBSHA2.__Global.FinalizeSHA256(ref Ctx);
			byte[] Result = SBUtils.__Global.DigestToByteArray256(H);
			return Result;
		}
		
		protected internal byte[] GeneratePasswordBasedKey(byte[] PaddedPassword)
		{
			TElPDFPasswordSecurityHandler t = this;
			
			if ((t.Document == null))
			{
				throw new EElPDFPasswordSecurityHandlerError(721155, "Security handler is not bound to PDF document");
			}
			TElPDFObject ID;
			byte[] OwnerUserPassword;
			// The owner entry read from the file takes priority. The freshly generated one is used
			// only when nothing was loaded, and it is generated lazily here if it is still empty.
			if ((FOwnerUserPasswordInfo != null ? ((Array)FOwnerUserPasswordInfo).Length : 0) != 0)
			{
				OwnerUserPassword = SBStrUtils.__Global.SBCopy(FOwnerUserPasswordInfo);
			}
			else
			{
				if ((FGenOwnerUserPasswordInfo != null ? ((Array)FGenOwnerUserPasswordInfo).Length : 0) == 0)
				{
					t.RecalculatePasswordInfos();
				}
				OwnerUserPassword = SBStrUtils.__Global.SBCopy(FGenOwnerUserPasswordInfo);
			}
			byte[] DataToHash = null;
			uint P_f;
			int l;
			TElHashFunction HF = new TElHashFunction(SBConstants.__Global.SB_ALGORITHM_DGST_MD5, (TElCustomCryptoProvider)null);
			try
			{
				HF.Update(PaddedPassword);
				HF.Update(OwnerUserPassword);
				// The permission value is hashed as four bytes in the byte order IntToByteArray
				// produces for the true flag. Reading and writing must use the same order.
				DataToHash = SBPDFUtils.__Global.IntToByteArray((int)(FPermissions), true);
				HF.Update(DataToHash);
				SBUtils.__Global.ReleaseArray(ref DataToHash);
				if (t.Document.DocumentID != null && t.Document.DocumentID.Count > 0)
				{
					ID = t.Document.DocumentID[0];
					if (ID is TElPDFString)
					{
						DataToHash = ((TElPDFString)(ID)).BinaryValue;
					}
					else
					{
						DataToHash = t.Document.DocumentID[0].Data;
					}
					HF.Update(DataToHash);
				}
				// For revision 3 and later, when metadata is left unencrypted and the document has
				// metadata, four 0xFF bytes are hashed in as well. Skipping this step would
				// produce a different key than the one used when writing.
				if (FRevNumber >= 3 && (FEncryptMetadata == false) && (FMetadata != null))
				{
					P_f = 0xFFFFFFFF;
					DataToHash = SBPDFUtils.__Global.IntToByteArray((int)(P_f), true);
					HF.Update(DataToHash);
					SBUtils.__Global.ReleaseArray(ref DataToHash);
				}
				DataToHash = HF.Finish();
				if (FRevNumber >= 3)
				{
					// Each of the 50 rehash rounds hashes only the first key-length bytes of the
					// previous digest, capped at 16. Example: with Length 128, l = 16; with Length
					// 40, l = 5.
					l = (int)(SBUtils.__Global.Min((FLength >> 3), 16));
					for (int I = 0, stop = (50 - 1); I <= stop; I++)
					{
						HF.Reset();
						HF.Update(DataToHash, 0, l);
						SBUtils.__Global.ReleaseArray(ref DataToHash);
						DataToHash = HF.Finish();
					}
				}
			}
			finally
			{
				ReleaseObject(ref HF);
			}
			int len;
			if (FRevNumber == 2)
			{
				// Revision 2 always uses a 5-byte key whatever Length says. Other revisions use
				// Length/8 bytes, for example 16 bytes for 128.
				len = 5;
			}
			else
			{
				len = (FLength >> 3);
			}
			byte[] result = null;
			SBUtils.__Global.SetLength(ref result, len);
			SBUtils.__Global.SBMove(DataToHash, 0, result, 0, len);
			return result;
		}
		
		protected internal byte[] GenerateOwnerUserPasswordInfo()
		{
			TElPDFPasswordSecurityHandler t = this;
			
			byte[] UsePassword;
			byte[] PaddedPassword = null, ID_Data = null;
			int Offset, OutCount;
			byte[] MaskedKey = null;
			byte[] EncryptionKey = null;
			// An empty owner password falls back to the user password when the RC4 key is derived.
			if (FOwnerPassword != null && FOwnerPassword.Length != 0)
			{
				UsePassword = t.AddPadding(FOwnerPassword);
			}
			else
			{
				UsePassword = t.AddPadding(FUserPassword);
			}
			TElHashFunction HF = new TElHashFunction(SBConstants.__Global.SB_ALGORITHM_DGST_MD5, (TElCustomCryptoProvider)null);
			try
			{
				HF.Update(UsePassword);
				EncryptionKey = HF.Finish();
				if (FRevNumber >= 3)
				{
					int l = (int)(SBUtils.__Global.Min((FLength >> 3), 16));
					for (int I = 0, stop = (50 - 1); I <= stop; I++)
					{
						HF.Reset();
						HF.Update(EncryptionKey, 0, l);
						SBUtils.__Global.ReleaseArray(ref EncryptionKey);
						EncryptionKey = HF.Finish();
					}
				}
				if (FRevNumber == 2)
				{
					Offset = 5;
				}
				else
				{
					Offset = (FLength >> 3);
				}
				SBUtils.__Global.SetLength(ref MaskedKey, Offset);
				SBUtils.__Global.SBMove(EncryptionKey, 0, MaskedKey, 0, Offset);
				TElSymmetricCryptoFactory SCF = new TElSymmetricCryptoFactory();
				TElSymmetricCrypto CurCrypto;
				try
				{
					SCF.CryptoProviderManager = FCryptoProviderManager;
					CurCrypto = SCF.CreateInstance(SBConstants.__Global.SB_ALGORITHM_CNT_RC4, TSBSymmetricCryptoMode.cmDefault);
				}
				finally
				{
					ReleaseObject(ref SCF);
				}
				TElSymmetricKeyMaterial KeyMaterial = new TElSymmetricKeyMaterial(FCryptoProviderManager, (TElCustomCryptoProvider)null);
				try
				{
					KeyMaterial.Key = MaskedKey;
					CurCrypto.KeyMaterial = KeyMaterial;
					// The value encrypted is always the padded user password, whichever password
					// supplied the key.
					UsePassword = t.AddPadding(FUserPassword);
					OutCount = UsePassword != null ? ((Array)UsePassword).Length : 0;
					SBUtils.__Global.SetLength(ref PaddedPassword, OutCount);
					CurCrypto.Encrypt(UsePassword, 0, OutCount, ref PaddedPassword, 0, ref OutCount);
					if (FRevNumber >= 3)
					{
						// Revision 3 and later add nineteen more RC4 passes over the previous
						// output, with indexes 1 to 19. The first pass already used the unmodified
						// key, so there are twenty passes in all. Each pass keys with every byte
						// of the full MD5 result XORed with the pass index. Example: key byte 0x3A
						// on pass 5 becomes 0x3F.
						for (int I = 1, stop = (20 - 1); I <= stop; I++)
						{
							// The previous ciphertext becomes the next plaintext. Both arrays are
							// 32 bytes long because AddPadding always returns 32 bytes.
							SBUtils.__Global.SBMove(PaddedPassword, 0, UsePassword, 0, (PaddedPassword != null ? ((Array)PaddedPassword).Length : 0));
							SBUtils.__Global.SetLength(ref ID_Data, EncryptionKey != null ? ((Array)EncryptionKey).Length : 0);
							if (ID_Data != null)
							{
								for (OutCount = 0; OutCount < ID_Data.Length; OutCount++)
								{
									ID_Data[OutCount] = (byte)((uint)EncryptionKey[OutCount] ^ (byte)I);
								}
							}
							KeyMaterial.Key = ID_Data;
							SBUtils.__Global.ReleaseArray(ref ID_Data);
							OutCount = UsePassword != null ? ((Array)UsePassword).Length : 0;
							CurCrypto.Encrypt(UsePassword, 0, OutCount, ref PaddedPassword, 0, ref OutCount);
						}
					}
				}
				finally
				{
					ReleaseObject(ref CurCrypto);
					ReleaseObject(ref KeyMaterial);
				}
				return SBStrUtils.__Global.SBCopy(PaddedPassword);
			}
			finally
			{
				ReleaseObject(ref HF);
				SBUtils.__Global.ReleaseArray(ref UsePassword);
				SBUtils.__Global.ReleaseArray(ref PaddedPassword);
				SBUtils.__Global.ReleaseArray(ref EncryptionKey);
				SBUtils.__Global.ReleaseArray(ref ID_Data);
			}
		}
		
		protected internal byte[] GenerateUserPasswordInfo(byte[] PaddedPassword)
		{
			TElPDFPasswordSecurityHandler t = this;
			
			byte[] EncryptionKey;
			byte[] PaddedEncodedPassword = null, ID_Data = null, OwnerUserPassword = null, DocumentIDData = null;
			TElPDFObject ID;
			int OutCount;
			byte[] UserPassword = SBUtils.__Global.EmptyArray(), MaskedKey = SBUtils.__Global.EmptyArray();
			if ((t.Document == null))
			{
				throw new EElPDFPasswordSecurityHandlerError(721155, "Security handler is not bound to PDF document");
			}
			EncryptionKey = t.GeneratePasswordBasedKey(PaddedPassword);
			TElSymmetricCryptoFactory SCF = new TElSymmetricCryptoFactory();
			TElSymmetricCrypto Crypto;
			TElSymmetricKeyMaterial KeyMaterial = null;
			try
			{
				try
				{
					// The padding string alone, meaning the padding of an empty password, is what
					// gets encrypted or hashed into the user entry.
					PaddedEncodedPassword = t.AddPadding("");
					SCF.CryptoProviderManager = FCryptoProviderManager;
					Crypto = SCF.CreateInstance(SBConstants.__Global.SB_ALGORITHM_CNT_RC4, TSBSymmetricCryptoMode.cmDefault);
				}
				finally
				{
					ReleaseObject(ref SCF);
				}
				try
				{
					KeyMaterial = new TElSymmetricKeyMaterial(FCryptoProviderManager, (TElCustomCryptoProvider)null);
					KeyMaterial.Key = EncryptionKey;
					Crypto.KeyMaterial = KeyMaterial;
					if (FRevNumber == 2)
					{
						OutCount = PaddedEncodedPassword != null ? ((Array)PaddedEncodedPassword).Length : 0;
						SBUtils.__Global.SetLength(ref MaskedKey, OutCount);
						Crypto.Encrypt(PaddedEncodedPassword, 0, OutCount, ref MaskedKey, 0, ref OutCount);
						UserPassword = SBStrUtils.__Global.SBCopy(MaskedKey);
					}
					else if (FRevNumber >= 3)
					{
						TElHashFunction HF = new TElHashFunction(SBConstants.__Global.SB_ALGORITHM_DGST_MD5, (TElCustomCryptoProvider)null);
						try
						{
							HF.Update(PaddedEncodedPassword);
							if (t.Document.DocumentID != null && t.Document.DocumentID.Count > 0)
							{
								ID = t.Document.DocumentID[0];
								if (ID is TElPDFString)
								{
									DocumentIDData = ((TElPDFString)(ID)).BinaryValue;
								}
								else
								{
									DocumentIDData = t.Document.DocumentID[0].Data;
								}
								HF.Update(DocumentIDData);
							}
							OwnerUserPassword = HF.Finish();
						}
						finally
						{
							ReleaseObject(ref HF);
						}
						OutCount = 16;
						SBUtils.__Global.SetLength(ref MaskedKey, OutCount);
						Crypto.Encrypt(OwnerUserPassword, 0, OutCount, ref MaskedKey, 0, ref OutCount);
						SBUtils.__Global.SetLength(ref PaddedEncodedPassword, MaskedKey != null ? ((Array)MaskedKey).Length : 0);
						// This is the same nineteen-pass XOR-keyed RC4 chain as in the owner
						// entry, here applied to the 16-byte MD5 of the padding string and the
						// document ID.
						for (int I = 1, stop = (20 - 1); I <= stop; I++)
						{
							SBUtils.__Global.SBMove(MaskedKey, 0, PaddedEncodedPassword, 0, (PaddedEncodedPassword != null ? ((Array)PaddedEncodedPassword).Length : 0));
							SBUtils.__Global.SetLength(ref ID_Data, EncryptionKey != null ? ((Array)EncryptionKey).Length : 0);
							if (ID_Data != null)
							{
								for (OutCount = 0; OutCount < ID_Data.Length; OutCount++)
								{
									ID_Data[OutCount] = (byte)((uint)EncryptionKey[OutCount] ^ (byte)I);
								}
							}
							KeyMaterial.Key = ID_Data;
							SBUtils.__Global.ReleaseArray(ref ID_Data);
							OutCount = PaddedEncodedPassword != null ? ((Array)PaddedEncodedPassword).Length : 0;
							Crypto.Encrypt(PaddedEncodedPassword, 0, OutCount, ref MaskedKey, 0, ref OutCount);
						}
						// Only the first 16 bytes of the 32-byte user entry are meaningful. The
						// other 16 are random, which is why the checks compare only 16 bytes.
						SBUtils.__Global.SetLength(ref UserPassword, 32);
						SBUtils.__Global.SBMove(MaskedKey, 0, UserPassword, 0, 16);
						// The random tail makes each generated user entry differ from call to
						// call. Comparing the whole 32 bytes would therefore never match.
						SBRandom.__Global.SBRndGenerate(UserPassword, 16, 16);
					}
					else
					{
						throw new EElPDFPasswordSecurityHandlerError(721196, "Unsupported revision: {0}", FRevNumber);
					}
				}
				finally
				{
					ReleaseObject(ref Crypto);
					ReleaseObject(ref KeyMaterial);
				}
			}
			finally
			{
				SBUtils.__Global.ReleaseArray(ref EncryptionKey);
				SBUtils.__Global.ReleaseArray(ref PaddedEncodedPassword);
				SBUtils.__Global.ReleaseArray(ref ID_Data);
				SBUtils.__Global.ReleaseArray(ref OwnerUserPassword);
			}
			return UserPassword;
		}
		
		protected internal byte[] GeneratePasswordInfoExt(byte[] EncodedPassword, byte[] UserInfo, ref byte[] EncryptedKey)
		{
			TElPDFPasswordSecurityHandler t = this;
			
			byte[] PasswordInfo = null;
			if ((t.Document == null))
			{
				throw new EElPDFPasswordSecurityHandlerError(721155, "Security handler is not bound to PDF document");
			}
			if (FRevNumber != 5 && FRevNumber != 6)
			{
				throw new EElPDFPasswordSecurityHandlerError(721196, "Unsupported revision: {0}", FRevNumber);
			}
			
			byte[] ValidationSalt = null, KeySalt = null, HashBytes = null, IV = null;
			int OutCount;
			SBUtils.__Global.SetLength(ref ValidationSalt, 8);
			SBUtils.__Global.SetLength(ref KeySalt, 8);
			try
			{
				SBRandom.__Global.SBRndGenerate(ValidationSalt, 0, 8);
				SBRandom.__Global.SBRndGenerate(KeySalt, 0, 8);
				if (FRevNumber == 5)
				{
					HashBytes = t.HashPasswordRev5(EncodedPassword, ValidationSalt, 0, UserInfo);
				}
				else
				{
					HashBytes = t.HashPasswordRev6(EncodedPassword, ValidationSalt, 0, UserInfo);
				}
				
				// The 48-byte entry is laid out as a 32-byte hash, then the 8-byte validation salt
				// at offset 32, then the 8-byte key salt at offset 40. ValidatePasswordExt reads
				// the salt from offset 32 and DecryptEncryptionKey reads it from offset 40.
				SBUtils.__Global.SetLength(ref PasswordInfo, 48);
				SBUtils.__Global.SBMove(HashBytes, 0, PasswordInfo, 0, 32);
				SBUtils.__Global.SBMove(ValidationSalt, 0, PasswordInfo, 32, 8);
				SBUtils.__Global.SBMove(KeySalt, 0, PasswordInfo, 40, 8);
				
				// A second hash, this time over the key salt, becomes the AES key that wraps
				// FEncryptionKey into the UE or OE value.
				if (FRevNumber == 5)
				{
					HashBytes = t.HashPasswordRev5(EncodedPassword, KeySalt, 0, UserInfo);
				}
				else
				{
					HashBytes = t.HashPasswordRev6(EncodedPassword, KeySalt, 0, UserInfo);
				}
				TElAESSymmetricCrypto Crypto = new TElAESSymmetricCrypto(SBConstants.__Global.SB_ALGORITHM_CNT_AES256, TSBSymmetricCryptoMode.cmCBC, FCryptoProviderManager, (TElCustomCryptoProvider)null);
				try
				{
					TElSymmetricKeyMaterial KeyMaterial = new TElSymmetricKeyMaterial((TElCustomCryptoProvider)null);
					try
					{
						KeyMaterial.Key = HashBytes;
						// The IV is all zeros and padding is off. FEncryptionKey must therefore be
						// a whole number of 16-byte blocks, which the 32 bytes from
						// RecalculatePasswordInfos satisfy.
						SBUtils.__Global.SetLength(ref IV, 16);
						KeyMaterial.IV = IV;
						Crypto.KeyMaterial = KeyMaterial;
						
						Crypto.Padding = TSBSymmetricCipherPadding.cpNone;
						
						SBUtils.__Global.SetLength(ref EncryptedKey, FEncryptionKey != null ? ((Array)FEncryptionKey).Length : 0);
						OutCount = EncryptedKey != null ? ((Array)EncryptedKey).Length : 0;
						Crypto.Encrypt(FEncryptionKey, 0, (FEncryptionKey != null ? ((Array)FEncryptionKey).Length : 0), ref EncryptedKey, 0, ref OutCount);
					}
					finally
					{
						ReleaseObject(ref KeyMaterial);
					}
				}
				finally
				{
					ReleaseObject(ref Crypto);
				}
			}
			finally
			{
				SBUtils.__Global.ReleaseArray(ref ValidationSalt);
				SBUtils.__Global.ReleaseArray(ref KeySalt);
				SBUtils.__Global.ReleaseArray(ref HashBytes);
				SBUtils.__Global.ReleaseArray(ref IV);
			}
			return PasswordInfo;
		}
		
		protected internal bool ValidatePasswordExt(byte[] EncodedPassword, byte[] PasswordInfo, byte[] UserInfo)
		{
			TElPDFPasswordSecurityHandler t = this;
			
			bool result;
			byte[] Hash = null;
			if (FRevNumber != 5 && FRevNumber != 6)
			{
				throw new EElPDFPasswordSecurityHandlerError(721196, "Unsupported revision: {0}", FRevNumber);
			}
			
			// An entry shorter than 48 bytes, or a user entry of 1 to 47 bytes, is reported as a
			// mismatch rather than an error.
			if ((PasswordInfo != null ? ((Array)PasswordInfo).Length : 0) < 48 || (UserInfo != null && ((Array)UserInfo).Length > 0 && ((Array)UserInfo).Length < 48))
			{
				result = false;
				return result;
			}
			try
			{
				if (FRevNumber == 5)
				{
					Hash = t.HashPasswordRev5(EncodedPassword, PasswordInfo, 32, UserInfo);
				}
				else
				{
					Hash = t.HashPasswordRev6(EncodedPassword, PasswordInfo, 32, UserInfo);
				}
				
				result = SBUtils.__Global.CompareMem(Hash, 0, PasswordInfo, 0, 32);
			}
			catch (Exception E)
			{
				if (SBBaseClasses.__Global.DefaultExceptionHandler(E, t.InternalObjectID))
				{
					throw;
				}
				else
				{
					result = false;
				}
			}
			SBUtils.__Global.ReleaseArray(ref Hash);
			return result;
		}
		
		protected internal void DecryptEncryptionKey(byte[] EncodedPassword, byte[] PasswordInfo, byte[] PasswordInfoEncryptionKey, byte[] UserInfo)
		{
			TElPDFPasswordSecurityHandler t = this;
			
			byte[] Hash = null;
			if (FRevNumber != 5 && FRevNumber != 6)
			{
				throw new EElPDFPasswordSecurityHandlerError(721196, "Unsupported revision: {0}", FRevNumber);
			}
			
			// The wrapped key must be exactly 32 bytes so that it decrypts, without padding, into
			// a 32-byte AES-256 key.
			if ((PasswordInfo != null ? ((Array)PasswordInfo).Length : 0) < 48 || (PasswordInfoEncryptionKey != null ? ((Array)PasswordInfoEncryptionKey).Length : 0) != 32 || (UserInfo != null && ((Array)UserInfo).Length > 0 && ((Array)UserInfo).Length < 48))
			{
				throw new EElPDFPasswordSecurityHandlerError(721192, "Invalid password info");
			}
			if (FRevNumber == 5)
			{
				Hash = t.HashPasswordRev5(EncodedPassword, PasswordInfo, 40, UserInfo);
			}
			else
			{
				Hash = t.HashPasswordRev6(EncodedPassword, PasswordInfo, 40, UserInfo);
			}
			
			TElAESSymmetricCrypto Crypto = new TElAESSymmetricCrypto(SBConstants.__Global.SB_ALGORITHM_CNT_AES256, TSBSymmetricCryptoMode.cmCBC, FCryptoProviderManager, (TElCustomCryptoProvider)null);
			TElSymmetricKeyMaterial KeyMaterial = new TElSymmetricKeyMaterial((TElCustomCryptoProvider)null);
			try
			{
				KeyMaterial.Key = Hash;
				byte[] empty_iv = null;
				SBUtils.__Global.SetLength(ref empty_iv, 16);
				KeyMaterial.IV = empty_iv;
				Crypto.KeyMaterial = KeyMaterial;
				
				Crypto.Padding = TSBSymmetricCipherPadding.cpNone;
				
				// The unwrapped key is written straight into FEncryptionKey. Once it is there,
				// GenerateEncryptionKey returns it as a copy without checking the password again.
				SBUtils.__Global.SetLength(ref FEncryptionKey, PasswordInfoEncryptionKey != null ? ((Array)PasswordInfoEncryptionKey).Length : 0);
				int OutCount = PasswordInfoEncryptionKey != null ? ((Array)PasswordInfoEncryptionKey).Length : 0;
				Crypto.Decrypt
				(PasswordInfoEncryptionKey, 0, (PasswordInfoEncryptionKey != null ? ((Array)PasswordInfoEncryptionKey).Length : 0), ref FEncryptionKey, 0, ref OutCount);
			}
			finally
			{
				ReleaseObject(ref KeyMaterial);
				ReleaseObject(ref Crypto);
				SBUtils.__Global.ReleaseArray(ref Hash);
			}
		}
		
		protected internal byte[] EncryptPermissions()
		{
			// The 16-byte Perms block is built from the permission bytes, four 0xFF filler bytes,
			// a metadata flag byte, three fixed marker bytes and four random bytes. It is
			// encrypted as one AES-256 ECB block with the document key.
			byte[] Result = SBPDFUtils.__Global.IntToByteArray((int)(FPermissions), true);
			SBUtils.__Global.SetLength(ref Result, 16);
			Result[4] = 255 /* $FF */;
			Result[5] = 255 /* $FF */;
			Result[6] = 255 /* $FF */;
			Result[7] = 255 /* $FF */;
			if (FEncryptMetadata)
			{
				Result[8] = 84;
			}
			else
			{
				Result[8] = 70;
			}
			Result[9] = 97;
			Result[10] = 100;
			Result[11] = 98;
			SBRandom.__Global.SBRndGenerate(Result, 12, 4);
			TElAESSymmetricCrypto Crypto = new TElAESSymmetricCrypto(SBConstants.__Global.SB_ALGORITHM_CNT_AES256, TSBSymmetricCryptoMode.cmECB, FCryptoProviderManager, (TElCustomCryptoProvider)null);
			TElSymmetricKeyMaterial KeyMaterial = new TElSymmetricKeyMaterial((TElCustomCryptoProvider)null);
			try
			{
				KeyMaterial.Key = FEncryptionKey;
				byte[] IV = null;
				SBUtils.__Global.SetLength(ref IV, 16);
				KeyMaterial.IV = IV;
				Crypto.KeyMaterial = KeyMaterial;
				
				Crypto.Padding = TSBSymmetricCipherPadding.cpNone;
				
				byte[] EncryptedData = null;
				SBUtils.__Global.SetLength(ref EncryptedData, Result != null ? ((Array)Result).Length : 0);
				int OutCount = Result != null ? ((Array)Result).Length : 0;
				Crypto.Encrypt(Result, 0, (Result != null ? ((Array)Result).Length : 0), ref EncryptedData, 0, ref OutCount);
				return EncryptedData;
			}
			finally
			{
				ReleaseObject(ref KeyMaterial);
				ReleaseObject(ref Crypto);
				SBUtils.__Global.ReleaseArray(ref Result);
			}
		}
		
		protected internal bool VerifyPermissions()
		{
			bool result;
			
			if ((FPermissionsEncrypted != null ? ((Array)FPermissionsEncrypted).Length : 0) != 16 || (FEncryptionKey != null ? ((Array)FEncryptionKey).Length : 0) != 32)
			{
				result = false;
				return result;
			}
			
			TElAESSymmetricCrypto Crypto = new TElAESSymmetricCrypto(SBConstants.__Global.SB_ALGORITHM_CNT_AES256, TSBSymmetricCryptoMode.cmECB, FCryptoProviderManager, (TElCustomCryptoProvider)null);
			TElSymmetricKeyMaterial KeyMaterial = new TElSymmetricKeyMaterial((TElCustomCryptoProvider)null);
			byte[] DecryptedData = null;
			int OutCount;
			byte[] IV = null;
			try
			{
				KeyMaterial.Key = FEncryptionKey;
				SBUtils.__Global.SetLength(ref IV, 16);
				KeyMaterial.IV = IV;
				Crypto.KeyMaterial = KeyMaterial;
				
				Crypto.Padding = TSBSymmetricCipherPadding.cpNone;
				
				SBUtils.__Global.SetLength(ref DecryptedData, FPermissionsEncrypted != null ? ((Array)FPermissionsEncrypted).Length : 0);
				OutCount = FPermissionsEncrypted != null ? ((Array)FPermissionsEncrypted).Length : 0;
				Crypto.Decrypt
				(FPermissionsEncrypted, 0, (FPermissionsEncrypted != null ? ((Array)FPermissionsEncrypted).Length : 0), ref DecryptedData, 0, ref OutCount);
			}
			finally
			{
				ReleaseObject(ref KeyMaterial);
				ReleaseObject(ref Crypto);
				SBUtils.__Global.ReleaseArray(ref IV);
			}
			// The first four decrypted bytes must equal the P value in the same byte order used by
			// EncryptPermissions.
			result = SBUtils.__Global.CompareMem(SBPDFUtils.__Global.IntToByteArray((int)(FPermissions), true), 0, DecryptedData, 0, 4);
			if ((FMetadata != null) && FEncryptMetadata && (DecryptedData[8] != 84) || !FEncryptMetadata && (DecryptedData[8] != 70))
			{
				result = false;
			}
			// These bytes must match the fixed marker bytes written by EncryptPermissions.
			if ((DecryptedData[9] != 97) || (DecryptedData[10] != 100) || (DecryptedData[11] != 98))
			{
				result = false;
			}
			SBUtils.__Global.ReleaseArray(ref DecryptedData);
			return result;
		}
		
		protected internal byte[] AddPadding(string Password)
		{
			TElPDFPasswordSecurityHandler t = this;
			
			// This overload converts the string with BytesOfString, not with the UTF-8 path used
			// by EncodePassword for revisions 5 and 6.
			byte[] Data = SBUtils.__Global.BytesOfString(Password);
			try
			{
				return t.AddPadding(Data);
			}
			finally
			{
				SBUtils.__Global.ReleaseArray(ref Data);
			}
		}
		
		protected internal byte[] AddPadding(byte[] PasswordData)
		{
			byte[] Padding = { (byte)40, (byte)191, (byte)78, (byte)94, (byte)78, (byte)117, (byte)138, (byte)65, (byte)100, (byte)0, (byte)78, (byte)86, (byte)255 /* $FF */, (byte)250, (byte)1, (byte)8, (byte)46, (byte)46, (byte)0, (byte)182, (byte)208, (byte)104, (byte)62, (byte)128, (byte)47, (byte)12, (byte)169, (byte)254 /* $FE */, (byte)100, (byte)83, (byte)105, (byte)122 };
			int PasswordLength;
			byte[] Result = null;
			SBUtils.__Global.SetLength(ref Result, 32);
			// Passwords longer than 32 bytes are cut to 32, and shorter ones are filled up to 32
			// from the start of the fixed padding string. Example: a 5-byte password takes padding
			// bytes 0 to 26.
			PasswordLength = (int)(SBUtils.__Global.Min((PasswordData != null ? ((Array)PasswordData).Length : 0), 32));
			SBUtils.__Global.SBMove(PasswordData, 0, Result, 0, PasswordLength);
			SBUtils.__Global.SBMove(Padding, 0, Result, PasswordLength, (32 - PasswordLength));
			return Result;
		}
		
		protected internal override void Initialize()
		{
			base.Initialize();
			// FPerms must exist before Reset because Reset calls DisableAll on it.
			FPerms = new TElPDFPermissions();
			Reset();
		}
		
		protected internal override void FinalizeHandler()
		{
			ReleaseObject(ref FPerms);
			SBUtils.__Global.ReleaseArray(ref FOwnerUserPasswordInfo);
			SBUtils.__Global.ReleaseArray(ref FUserPasswordInfo);
			SBUtils.__Global.ReleaseArray(ref FOwnerUserPasswordInfoEncryptionKey);
			SBUtils.__Global.ReleaseArray(ref FUserPasswordInfoEncryptionKey);
			// The key material and passwords are released with the true flag, unlike the public
			// entries.
			SBUtils.__Global.ReleaseArray(ref FEncryptionKey, true);
			SBUtils.__Global.ReleaseArray(ref FPermissionsEncrypted);
			SBUtils.__Global.ReleaseArray(ref FGenOwnerUserPasswordInfo, true);
			SBUtils.__Global.ReleaseArray(ref FGenUserPasswordInfo, true);
			SBUtils.__Global.ReleaseString(ref FUserPassword, true);
			SBUtils.__Global.ReleaseString(ref FOwnerPassword, true);
			SBUtils.__Global.ReleaseArray(ref FOwnerUserPassword, true);
			base.FinalizeHandler();
		}
		
		protected internal override bool IsSignatureHandler()
		{
			bool Result = false;
			return Result;
		}
		
		protected internal override bool IsEncryptionHandler()
		{
			bool Result = true;
			return Result;
		}
		
		public override void Reset()
		{
			base.Reset();
			// The defaults after Reset are revision 3, V 2 and a 128-bit key, with all permissions
			// disabled and metadata encrypted.
			FRevNumber = 3;
			FOwnerUserPasswordInfo = SBUtils.__Global.EmptyArray();
			FUserPasswordInfo = SBUtils.__Global.EmptyArray();
			FOwnerUserPasswordInfoEncryptionKey = SBUtils.__Global.EmptyArray();
			FUserPasswordInfoEncryptionKey = SBUtils.__Global.EmptyArray();
			FEncryptionKey = SBUtils.__Global.EmptyArray();
			FPermissionsEncrypted = SBUtils.__Global.EmptyArray();
			FGenOwnerUserPasswordInfo = SBUtils.__Global.EmptyArray();
			FGenUserPasswordInfo = SBUtils.__Global.EmptyArray();
			FPermissions = 0;
			FLength = 128;
			FAlgorithm = 2;
			FPerms.DisableAll();
			FUserPassword = SBStrUtils.__Global.EmptyString;
			FOwnerPassword = SBStrUtils.__Global.EmptyString;
			FOwnerUserPassword = SBUtils.__Global.EmptyArray();
			FEncryptMetadata = true;
		}

		public bool IsUserPasswordValid()
		{
			TElPDFPasswordSecurityHandler t = this;
			
			byte[] PasswordInfo = null;
			SBUtils.__Global.SetLength(ref PasswordInfo, 0);
			bool res;
			if (FRevNumber == 5 || FRevNumber == 6)
			{
				res = t.ValidatePasswordExt(t.EncodePassword(FUserPassword), FUserPasswordInfo, SBUtils.__Global.EmptyArray());
				return res;
			}
			
			PasswordInfo = t.GenerateUserPasswordInfo(t.AddPadding(FUserPassword));
			if ((FUserPasswordInfo != null ? ((Array)FUserPasswordInfo).Length : 0) > 0)
			{
				// Only the first 16 bytes are compared, because from revision 3 on the remaining
				// bytes are random.
				res = SBUtils.__Global.CompareMem(PasswordInfo, 0, FUserPasswordInfo, 0, 16);
			}
			else
			{
				res = true;
			}
			SBUtils.__Global.ReleaseArray(ref PasswordInfo);
			return res;
		}
		
		public bool IsOwnerPasswordValid()
		{
			TElPDFPasswordSecurityHandler t = this;
			
			byte[] EncryptionKey = null, ID_Data = null, UserPassword = null, PaddedPassword = null, MaskedKey = null, UsePassword = null;
			int Offset, OutCount;
			bool res = false;
			SBUtils.__Global.SetLength(ref ID_Data, 0);
			// With no stored owner entry there is nothing to compare against, so any owner
			// password is accepted.
			if ((FOwnerUserPasswordInfo == null || FOwnerUserPasswordInfo != null && ((Array)FOwnerUserPasswordInfo).Length == 0))
			{
				res = true;
				return res;
			}
			
			if (FRevNumber == 5 || FRevNumber == 6)
			{
				res = t.ValidatePasswordExt(t.EncodePassword(FOwnerPassword), FOwnerUserPasswordInfo, FUserPasswordInfo);
				return res;
			}
			
			if (FOwnerPassword != null && FOwnerPassword.Length != 0)
			{
				UsePassword = t.AddPadding(FOwnerPassword);
			}
			else
			{
				UsePassword = t.AddPadding(FUserPassword);
			}
			TElHashFunction HF = new TElHashFunction(SBConstants.__Global.SB_ALGORITHM_DGST_MD5, (TElCustomCryptoProvider)null);
			try
			{
				HF.Update(UsePassword);
				EncryptionKey = HF.Finish();
				if (FRevNumber >= 3)
				{
					int l = (int)(SBUtils.__Global.Min((FLength >> 3), 16));
					for (int I = 0, stop = (50 - 1); I <= stop; I++)
					{
						HF.Reset();
						HF.Update(EncryptionKey, 0, l);
						SBUtils.__Global.ReleaseArray(ref EncryptionKey);
						EncryptionKey = HF.Finish();
					}
				}
				if (FRevNumber == 2)
				{
					Offset = 5;
				}
				else
				{
					Offset = (FLength >> 3);
				}
				SBUtils.__Global.SetLength(ref MaskedKey, Offset);
				SBUtils.__Global.SBMove(EncryptionKey, 0, MaskedKey, 0, Offset);
				
				TElSymmetricCryptoFactory SCF = new TElSymmetricCryptoFactory();
				TElSymmetricCrypto Crypto;
				try
				{
					SCF.CryptoProviderManager = FCryptoProviderManager;
					Crypto = SCF.CreateInstance(SBConstants.__Global.SB_ALGORITHM_CNT_RC4, TSBSymmetricCryptoMode.cmDefault);
				}
				finally
				{
					ReleaseObject(ref SCF);
				}
				TElSymmetricKeyMaterial KeyMaterial = new TElSymmetricKeyMaterial(FCryptoProviderManager, (TElCustomCryptoProvider)null);
				try
				{
					KeyMaterial.Key = MaskedKey;
					Crypto.KeyMaterial = KeyMaterial;
					if (FRevNumber == 2)
					{
						OutCount = FOwnerUserPasswordInfo != null ? ((Array)FOwnerUserPasswordInfo).Length : 0;
						SBUtils.__Global.SetLength(ref PaddedPassword, OutCount);
						Crypto.Decrypt(FOwnerUserPasswordInfo, 0, OutCount, ref PaddedPassword, 0, ref OutCount);
					}
					else if (FRevNumber >= 3)
					{
						SBUtils.__Global.SetLength(ref PaddedPassword, FOwnerUserPasswordInfo != null ? ((Array)FOwnerUserPasswordInfo).Length : 0);
						SBUtils.__Global.SBMove(FOwnerUserPasswordInfo, 0, PaddedPassword, 0, (PaddedPassword != null ? ((Array)PaddedPassword).Length : 0));
						SBUtils.__Global.SetLength(ref UserPassword, PaddedPassword != null ? ((Array)PaddedPassword).Length : 0);
						// The owner entry for revision 3 and later is unwound by running the
						// twenty RC4 passes in reverse order, from key index 19 down to 0. Each
						// pass decrypts with the base key XORed byte-wise with the pass index. The
						// result of each pass is copied back into PaddedPassword so the next pass
						// starts from it.
						for (int I = 19; I >= 0; I -= 1)
						{
							SBUtils.__Global.SetLength(ref ID_Data, (EncryptionKey != null ? ((Array)EncryptionKey).Length : 0));
							if (ID_Data != null)
							{
								for (OutCount = 0; OutCount < ID_Data.Length; OutCount++)
								{
									ID_Data[OutCount] = (byte)((uint)EncryptionKey[OutCount] ^ (byte)I);
								}
							}
							KeyMaterial.Key = ID_Data;
							SBUtils.__Global.ReleaseArray(ref ID_Data);
							OutCount = PaddedPassword != null ? ((Array)PaddedPassword).Length : 0;
							Crypto.Decrypt(PaddedPassword, 0, OutCount, ref UserPassword, 0, ref OutCount);
							SBUtils.__Global.SBMove(UserPassword, 0, PaddedPassword, 0, (UserPassword != null ? ((Array)UserPassword).Length : 0));
						}
					}
					else
					{
						res = false;
						return res;
						
					}
				}
				finally
				{
					ReleaseObject(ref Crypto);
					ReleaseObject(ref KeyMaterial);
				}
				// The recovered padded user password is kept in FOwnerUserPassword.
				// GenerateEncryptionKey uses it to derive the older-scheme key when only the owner
				// password matched, so this method must run before that derivation.
				FOwnerUserPassword = SBUtils.__Global.CloneArray(PaddedPassword);
				// An owner password counts as valid only if the user password recovered from the
				// owner entry passes the user-password check.
				res = t.AltIsUserPasswordValid(PaddedPassword);
			}
			finally
			{
				ReleaseObject(ref HF);
				SBUtils.__Global.ReleaseArray(ref EncryptionKey);
				SBUtils.__Global.ReleaseArray(ref UserPassword);
				SBUtils.__Global.ReleaseArray(ref PaddedPassword);
				SBUtils.__Global.ReleaseArray(ref MaskedKey);
				SBUtils.__Global.ReleaseArray(ref UsePassword);
			}
			return res;
		}
		
		public override string GetName()
		{
			string Result = "Standard";
			return Result;
		}
		
		public override string GetDescription()
		{
			string Result = "Adobe password-based encryption";
			return Result;
		}
		
		public string UserPassword
		{
			get
			{
				return FUserPassword;
			}
			set
			{
				TElPDFPasswordSecurityHandler t = this;
				t.SetUserPassword(value);
			}
		}
		
		public string OwnerPassword
		{
			get
			{
				return FOwnerPassword;
			}
			set
			{
				TElPDFPasswordSecurityHandler t = this;
				t.SetOwnerPassword(value);
			}
		}
		
		public TElPDFPermissions Permissions
		{
			get
			{
				return FPerms;
			}
		}
		
		public int RevisionNumber
		{
			get
			{
				return FRevNumber;
			}
			set
			{
				TElPDFPasswordSecurityHandler t = this;
				t.SetRevisionNumber(value);
			}
		}

		public override TElPDFSecurityHandler.MetaClass GetMetaClass()
		{
			return MetaClass.Instance;
		}

		/// <summary>
		/// This is the class registered in the static constructor. It lets the document code create
		/// the handler by type.
		/// </summary>
		public class MetaClass: TElPDFSecurityHandler.MetaClass
		{
            public static readonly MetaClass Instance = new MetaClass();

            protected MetaClass()
			{
			}
			
			public override object @new()
			{
				return new TElPDFPasswordSecurityHandler();
			}

			public override Type ActualType()
			{
				return typeof(TElPDFPasswordSecurityHandler);
			}
		}	
	}
}
