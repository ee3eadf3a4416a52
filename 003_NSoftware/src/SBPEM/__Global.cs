/*
 * Wraps and unwraps binary data in PEM text blocks, with optional passphrase encryption. On the
 * encoding side, Encode and the first EncodeEx overload fill in defaults and pass everything to
 * the full EncodeEx, which builds the begin line, the optional Proc-Type/DEK-Info headers, the
 * Base64 body and the end line. On the decoding side, Decode reverses these steps and reports the
 * outcome as one of the PEM_DECODE_RESULT codes, which RaisePEMError can turn into exceptions.
 * DeriveKey turns a passphrase and salt into a key on both sides, so encrypted output can be
 * decoded only with the same passphrase.
 */
using System;
namespace SBPEM
{
	public partial class __Global
	{
		/// <summary>
		/// Decode returns these codes; RaisePEMError throws an EElPEMError for each of the four
		/// nonzero ones.
		/// </summary>
		public const int PEM_DECODE_RESULT_OK = 0;
		
		public const int PEM_DECODE_RESULT_INVALID_FORMAT = 7425;
		
		public const int PEM_DECODE_RESULT_INVALID_PASSPHRASE = 7426;
		
		public const int PEM_DECODE_RESULT_NOT_ENOUGH_SPACE = 7427;
		
		public const int PEM_DECODE_RESULT_UNKNOWN_CIPHER = 7428;
		
		public static readonly SBConstants.TByteArrayConst PEM_BEGIN_CERTIFICATE_LINE = (SBConstants.TByteArrayConst) "-----BEGIN CERTIFICATE-----";

		public static readonly SBConstants.TByteArrayConst PEM_END_CERTIFICATE_LINE = (SBConstants.TByteArrayConst) "-----END CERTIFICATE-----";

		/// <summary>
		/// Decode searches for this marker to find the header line that names the cipher and
		/// carries the hex salt.
		/// </summary>
		internal static readonly SBConstants.TByteArrayConst PEM_BUFFER_DEK_INFO = (SBConstants.TByteArrayConst) "DEK-Info:";

		/// <summary>
		/// RaisePEMError uses these four messages, one for each nonzero decode result code.
		/// </summary>
		internal const string sInvalidPEMFormat = "Invalid file format (possibly not a PEM?)";

		internal const string sIncorrectPassphrase = "Incorrect password";

		internal const string sNotEnoughBufferSpace = "Not enough buffer space";

		internal const string sUnknownCipher = "Unsupported data encryption method";
		/// <summary>
		/// With Encrypt set, the data is encrypted under algorithm 28675, which EncodeEx labels
		/// DES-EDE3-CBC; without it, 28682 is used, which EncodeEx copies unencrypted. The result
		/// and the OutSize contract are those of EncodeEx.
		/// </summary>
		public static bool Encode(byte[] InBuffer, ref byte[] OutBuffer, ref int OutSize, string Header, bool Encrypt, string PassPhrase)
		{
			int EncryptionAlgorithm;
			if (Encrypt)
				EncryptionAlgorithm = 28675;
			else
				EncryptionAlgorithm = 28682;
			
			bool Result = SBPEM.__Global.EncodeEx(InBuffer, ref OutBuffer, ref OutSize, Header, 
				EncryptionAlgorithm, PassPhrase);
			
			return Result;
		}
		
		/// <summary>
		/// Uses CBC mode for the given algorithm and otherwise behaves exactly like the full
		/// overload.
		/// </summary>
		public static bool EncodeEx(byte[] InBuffer, ref byte[] OutBuffer, ref int OutSize, string Header, 
			int EncryptionAlgorithm, string PassPhrase)
		{
			
			bool EncodeEx_result = SBPEM.__Global.EncodeEx(InBuffer, ref OutBuffer, ref OutSize, 
				Header, EncryptionAlgorithm, 
				SBSymmetricCrypto.TSBSymmetricCryptoMode.cmCBC, PassPhrase);
			return EncodeEx_result;
		}
		
		/// <summary>
		/// Returns true and the PEM text in OutBuffer, with its length in OutSize. It returns false
		/// on an unsupported algorithm and mode, a cipher that cannot be created, a Base64 failure
		/// or too small a buffer.
		/// </summary>
		public static bool EncodeEx(byte[] InBuffer, ref byte[] OutBuffer, ref int OutSize, string Header, 
			int EncryptionAlgorithm, SBSymmetricCrypto.TSBSymmetricCryptoMode EncryptionMode, 
			string PassPhrase)
		{
			byte[] ProcHeader, EncHeader;
			SBSymmetricCrypto.TElSymmetricCrypto Cipher;
			SBSymmetricCrypto.TElSymmetricKeyMaterial KMaterial;
			SBSymmetricCrypto.TElSymmetricCryptoFactory Factory;
			byte[] Crypted = null;
			byte[] B64 = null;
			byte[] DerivedKey;
			byte[] DerivationSalt = null;
			int I, OutLength, CryptedSize;
			string CipherName = null;
			byte[] Prefix;
			byte[] Suffix;
			bool result = false;
			DerivedKey = SBUtils.__Global.EmptyArray();
			ProcHeader = SBUtils.__Global.EmptyArray();
			EncHeader = SBUtils.__Global.EmptyArray();
			try
			{
				if (EncryptionMode == SBSymmetricCrypto.TSBSymmetricCryptoMode.cmDefault)
					EncryptionMode = SBSymmetricCrypto.TSBSymmetricCryptoMode.cmCBC;
				
				// 28682 is the plain case handled in the else branch; every other value must match
				// one of the names below.
				if (EncryptionAlgorithm != 28682)
				{
					// CBC mode takes five algorithm ids and CFB8 takes only 28675. Any other
					// combination returns false with OutSize set to 0.
					if (EncryptionMode == SBSymmetricCrypto.TSBSymmetricCryptoMode.cmCBC)
					{
						if (EncryptionAlgorithm == 28674)
							CipherName = "DEK-Info: DES-CBC,";
						else if (EncryptionAlgorithm == 28675)
							CipherName = "DEK-Info: DES-EDE3-CBC,";
						else if (EncryptionAlgorithm == 28677)
							CipherName = "DEK-Info: AES-128-CBC,";
						else if (EncryptionAlgorithm == 28678)
							CipherName = "DEK-Info: AES-192-CBC,";
						else if (EncryptionAlgorithm == 28679)
							CipherName = "DEK-Info: AES-256-CBC,";
						else
						{
							OutSize = 0;
							result = false;
							return result;
						}
					}
					else if (EncryptionMode == SBSymmetricCrypto.TSBSymmetricCryptoMode.cmCFB8)
					{
						if (EncryptionAlgorithm == 28675)
							CipherName = "DEK-Info: DES-EDE3-CFB,";
						else
						{
							OutSize = 0;
							result = false;
							return result;
						}
					}
					else
					{
						OutSize = 0;
						result = false;
						return result;
					}
					
					// The factory is freed in the finally block whether or not creation succeeds.
					// The cipher it returned is freed separately after encryption.
					Factory = new SBSymmetricCrypto.TElSymmetricCryptoFactory();
					try
					{
						try
						{
							Cipher = Factory.CreateInstance(EncryptionAlgorithm, EncryptionMode);
						}
						catch (System.Exception E)
						{
							// When DefaultExceptionHandler returns true the exception is rethrown;
							// otherwise the failure is reported as false with OutSize 0.
							if (SBBaseClasses.__Global.DefaultExceptionHandler(E, ""))
								throw;
							OutSize = 0;
							result = false;
							return result;
						}
					}
					finally
					{
						object FactoryObj = Factory;
						SBUtils.__Global.FreeAndNil(ref FactoryObj);
						Factory = (SBSymmetricCrypto.TElSymmetricCryptoFactory) FactoryObj;
					}
					
					// The random salt is one cipher block long. It keys DeriveKey and also serves
					// as the IV, so Decode can rebuild both from the hex in the DEK-Info line.
					SBUtils.__Global.SetLength(ref DerivationSalt, Cipher.BlockSize);
					
					SBRandom.__Global.SBRndGenerate(DerivationSalt, 0, DerivationSalt != null ? DerivationSalt.Length : 0);
					
					DerivedKey = DeriveKey(SBUtils.__Global.BytesOfString(PassPhrase), DerivationSalt, Cipher.KeySize);
					
					KMaterial = new SBSymmetricCrypto.TElSymmetricKeyMaterial((SBCryptoProv.TElCustomCryptoProvider) null);
					KMaterial.Key = DerivedKey;
					KMaterial.IV = DerivationSalt;
					Cipher.KeyMaterial = KMaterial;
					
					// CBC output is padded to whole blocks, and Decode strips that padding by
					// hand. CFB8 works byte by byte and needs no padding.
					if (EncryptionMode == SBSymmetricCrypto.TSBSymmetricCryptoMode.cmCBC)
						Cipher.Padding = SBSymmetricCrypto.TSBSymmetricCipherPadding.cpPKCS5;
					else
						Cipher.Padding = SBSymmetricCrypto.TSBSymmetricCipherPadding.cpNone;
					try
					{
						// The first Encrypt call runs while Crypted is still null, only to learn
						// the output size in CryptedSize. Crypted is then sized, and the second
						// call writes the ciphertext.
						CryptedSize = 0;
						Cipher.Encrypt(InBuffer, 0, InBuffer != null ? InBuffer.Length : 0, ref Crypted, 0, ref CryptedSize);
						SBUtils.__Global.SetLength(ref Crypted, CryptedSize);
						Cipher.Encrypt(InBuffer, 0, InBuffer != null ? InBuffer.Length : 0, ref Crypted, 0, ref CryptedSize);
						SBUtils.__Global.SetLength(ref Crypted, CryptedSize);
					}
					finally
					{
						object CipherObj = Cipher;
						SBUtils.__Global.FreeAndNil(ref CipherObj);
						Cipher = (SBSymmetricCrypto.TElSymmetricCrypto) CipherObj;
						object KMaterialObj = KMaterial;
						SBUtils.__Global.FreeAndNil(ref KMaterialObj);
						KMaterial = (SBSymmetricCrypto.TElSymmetricKeyMaterial) KMaterialObj;
					}
					
					// The result is "Proc-Type: 4,ENCRYPTED", a CRLF and the DEK-Info text, which
					// already ends with a comma ready for the salt hex.
					Prefix = SBUtils.__Global.BytesOfString("Proc-Type: 4,ENCRYPTED\r\n");
					Suffix = SBUtils.__Global.BytesOfString(CipherName);
					EncHeader = SBUtils.__Global.SBConcatArrays(Prefix, Suffix);
					SBUtils.__Global.ReleaseArray(ref Prefix);
					SBUtils.__Global.ReleaseArray(ref Suffix);
					// Each salt byte is added as two uppercase hex digits, so 0x0A becomes "0A"
					// and an 8-byte salt becomes 16 characters.
					if (DerivationSalt != null)
					{
						for (I = 0; I < DerivationSalt.Length; I++)
						{
							Prefix = EncHeader;
							Suffix = SBUtils.__Global.BytesOfString(DerivationSalt[I].ToString("X2"));
							EncHeader = SBUtils.__Global.SBConcatArrays(Prefix, Suffix);
							SBUtils.__Global.ReleaseArray(ref Prefix);
							SBUtils.__Global.ReleaseArray(ref Suffix);
						}
					}
					
					Prefix = EncHeader;
					// The blank line after the headers is what Decode looks for to separate the
					// headers from the Base64 body.
					EncHeader = SBUtils.__Global.SBConcatArrays(EncHeader, (byte[]) SBConstants.__Global.CRLFCRLFByteArray);
					SBUtils.__Global.ReleaseArray(ref Prefix);
				}
				else
				{
					// Unencrypted data is copied unchanged and no encryption headers are written.
					SBUtils.__Global.SetLength(ref Crypted, InBuffer != null ? InBuffer.Length : 0);
					SBUtils.__Global.SBMove(InBuffer, 0, Crypted, 0, Crypted != null ? Crypted.Length : 0);
					EncHeader = SBUtils.__Global.EmptyArray();
				}
				
				// The same size-query pattern as Encrypt is used: the first call gets the Base64
				// length and the second fills the resized buffer. Only the second call's result is
				// checked.
				CryptedSize = 0;
				SBEncoding.__Global.Base64Encode(Crypted, ref B64, ref CryptedSize, true);
				SBUtils.__Global.SetLength(ref B64, CryptedSize);
				
				if (!SBEncoding.__Global.Base64Encode(Crypted, ref B64, ref CryptedSize, true))
				{
					result = false;
					return result;
				}
				
				SBUtils.__Global.SetLength(ref B64, CryptedSize);
				
				Prefix = SBUtils.__Global.BytesOfString(Header);
				// ProcHeader holds the begin-line bytes, the caller's Header label, five dashes, a
				// CRLF and any encryption headers.
				ProcHeader = SBUtils.__Global.SBConcatMultipleArrays(new byte[][]{(byte[]) SBConstants.__Global.BeginLineByteArray, Prefix, (byte[]) SBConstants.__Global.FiveDashesByteArray, (byte[]) SBConstants.__Global.CRLFByteArray, EncHeader});
				SBUtils.__Global.ReleaseArray(ref Prefix);
				
				Prefix = SBUtils.__Global.BytesOfString(Header);
				// The trailer starts with a CR and the end-line bytes, then repeats the same
				// label, five dashes and a CRLF.
				EncHeader = SBUtils.__Global.SBConcatMultipleArrays(new byte[][]{(byte[]) SBConstants.__Global.CRByteArray, (byte[]) SBConstants.__Global.LFEndLineByteArray, Prefix, (byte[]) SBConstants.__Global.FiveDashesByteArray, (byte[]) SBConstants.__Global.CRLFByteArray});
				SBUtils.__Global.ReleaseArray(ref Prefix);
				
				int ProcHeaderLength = ProcHeader != null ? ProcHeader.Length : 0;
				int EncHeaderLength = EncHeader != null ? EncHeader.Length : 0;
				// The body length used here is CryptedSize, which the second Base64Encode call
				// left holding the encoded length.
				OutLength = ProcHeaderLength + EncHeaderLength + CryptedSize;
				// On entry OutSize is the caller's capacity, or -1 to have OutBuffer sized here.
				// Too small a capacity stores the required length in OutSize and returns false, so
				// a caller can pass 0 to query the size and then call again.
				if (OutSize < OutLength && OutSize != -1)
				{
					OutSize = OutLength;
					result = false;
					return result;
				}
				
				if (OutSize == -1)
					SBUtils.__Global.SetLength(ref OutBuffer, OutLength);
				
				int B64Length = B64 != null ? B64.Length : 0;
				// The output is laid out as the begin part, then the Base64 body, then the end
				// part.
				SBUtils.__Global.SBMove(ProcHeader, 0, OutBuffer, 0, ProcHeaderLength);
				
				SBUtils.__Global.SBMove(B64, 0, OutBuffer, ProcHeaderLength, B64Length);
				
				SBUtils.__Global.SBMove(EncHeader, 0, OutBuffer, ProcHeaderLength + B64Length, EncHeaderLength);
				
				OutSize = OutLength;
				result = true;
			}
			finally
			{
				// Temporary buffers, including the derived key and salt, are released on every
				// exit path.
				SBUtils.__Global.ReleaseArray(ref Crypted);
				SBUtils.__Global.ReleaseArray(ref B64);
				SBUtils.__Global.ReleaseArray(ref DerivedKey);
				SBUtils.__Global.ReleaseArray(ref DerivationSalt);
			}
			
			return result;
		}
		
		/// <summary>
		/// Finds the first begin line, returns its label in Header and decodes the body into
		/// OutBuffer, decrypting it when a Proc-Type header is present. On entry OutSize is the
		/// capacity for decoded bytes, and on success it is set to the data length.
		/// </summary>
		public static int Decode(byte[] InBuffer, ref byte[] OutBuffer, string PassPhrase, ref int OutSize, ref string Header)
		{
			int result = 0;
			byte[] Salt = null;
			byte[] DerivedKey = null;
			byte[] Buffer = null;
			byte[] Data = null;
			byte[] Part = null;
			int I, Index1, R, EncryptionAlgorithm, Index2, Limit;
			SBSymmetricCrypto.TElSymmetricCrypto Cipher;
			SBSymmetricCrypto.TElSymmetricCryptoFactory Factory;
			SBSymmetricCrypto.TElSymmetricKeyMaterial KMaterial;
			int NumSpaces, DSize;
			byte[] EncryptedData = null;
			SBSymmetricCrypto.TSBSymmetricCryptoMode CipherMode;
			byte[] B64 = null;
			int BufferSize, InBuffer_length;
			try
			{
				InBuffer_length = InBuffer != null ? InBuffer.Length : 0;
				// Working on a copy leaves the caller's InBuffer untouched while Buffer is cut
				// down step by step.
				SBUtils.__Global.SetLength(ref Buffer, InBuffer_length);
				SBUtils.__Global.SBMove(InBuffer, 0, Buffer, 0, InBuffer_length);
				Index2 = SBStrUtils.__Global.SBPos(SBConstants.__Global.BeginLineByteArray, Buffer, 0);
				if (Index2 < 0)
				{
					result = PEM_DECODE_RESULT_INVALID_FORMAT;
					return result;
				}
				
				// The five dashes that close the begin line must come after it. Everything between
				// them becomes Header.
				Index1 = SBStrUtils.__Global.SBPos(SBConstants.__Global.FiveDashesByteArray, Buffer, Index2 + SBUtils.__Global.ConstLength(SBConstants.__Global.BeginLineByteArray));
				if (Index1 < 0)
				{
					result = PEM_DECODE_RESULT_INVALID_FORMAT;
					return result;
				}
				
				// Spaces, tabs, CRs and LFs after the begin line are counted so that Buffer starts
				// right at the first header or Base64 character.
				NumSpaces = 0;
				BufferSize = Buffer != null ? Buffer.Length : 0;
				Limit = Index1 + SBUtils.__Global.ConstLength(SBConstants.__Global.FiveDashesByteArray);
				while (Limit < BufferSize)
				{
					byte Current = Buffer[Limit];
					if (Current != 32 && Current != 9 && Current != 13 && Current != 10)
						break;
					NumSpaces = NumSpaces + 1;
					Limit = Limit + 1;
				}
				
				Header = SBUtils.__Global.StringOfBytes(SBStrUtils.__Global.SBCopy(Buffer, Index2 + SBUtils.__Global.ConstLength(SBConstants.__Global.BeginLineByteArray), Index1 - Index2 - SBUtils.__Global.ConstLength(SBConstants.__Global.BeginLineByteArray)));
				
				Buffer = SBStrUtils.__Global.SBCopy(Buffer, Index1 + SBUtils.__Global.ConstLength(SBConstants.__Global.FiveDashesByteArray) + NumSpaces, Buffer != null ? Buffer.Length : 0);
				// Only a Proc-Type header at the very start of the body selects the encrypted
				// path. Anything else is treated as plain Base64.
				if (SBStrUtils.__Global.SBPos(SBUtils.__Global.BytesOfString("Proc-Type"), Buffer, 0) == 0)
				{
					// The blank line ending the headers is tried as CR CR LF twice, then LF LF,
					// then CR LF CR LF. Index2 keeps its position for locating the Base64 body
					// later.
					Index2 = SBStrUtils.__Global.SBPos(SBConstants.__Global.CRCRLFCRCRLFByteArray, Buffer, 0);
					if (Index2 < 0)
					{
						Index2 = SBStrUtils.__Global.SBPos(SBConstants.__Global.LFLFByteArray, Buffer, 0);
						if (Index2 < 0)
							Index2 = SBStrUtils.__Global.SBPos(SBConstants.__Global.CRLFCRLFByteArray, Buffer, 0);
					}
					
					Data = SBStrUtils.__Global.Copy(Buffer, 0, Index2);
					
					// While DEK-Info appears after position 0, the first line up to and including
					// its LF is dropped. The loop stops when DEK-Info begins Data, or when it is
					// absent.
					while (SBStrUtils.__Global.SBPos(PEM_BUFFER_DEK_INFO, Data, 0) > 0)
					{
						Index1 = SBStrUtils.__Global.SBPos(SBConstants.__Global.LFByteArray, Data, 0);
						Part = Data;
						Data = SBStrUtils.__Global.Copy(Data, Index1 + 1, Data != null ? Data.Length : 0);
						SBUtils.__Global.ReleaseArray(ref Part);
					}
					
					// Without a DEK-Info line the cipher and salt are unknown, so the block is
					// reported as invalid format.
					if (SBStrUtils.__Global.SBPos(PEM_BUFFER_DEK_INFO, Data, 0) == 0)
					{
						Index1 = SBStrUtils.__Global.SBPos(SBConstants.__Global.LFByteArray, Data, 0);
						if (Index1 >= 0)
						{
							Part = Data;
							Data = SBStrUtils.__Global.Copy(Data, 0, Index1 - 0);
							SBUtils.__Global.ReleaseArray(ref Part);
						}
						
						// Cutting at the first space turns "DEK-Info: AES-128-CBC,00FF…" into
						// "AES-128-CBC,00FF…". The comma then splits the cipher name from the hex
						// salt.
						Index1 = SBStrUtils.__Global.SBPos(SBConstants.__Global.SpaceByteArray, Data, 0);
						Part = Data;
						Data = SBStrUtils.__Global.Copy(Data, Index1 + 1, Data != null ? Data.Length : 0);
						SBUtils.__Global.ReleaseArray(ref Part);
						
						Index1 = SBStrUtils.__Global.SBPos(SBConstants.__Global.CommaByteArray, Data, 0);
						Part = SBStrUtils.__Global.Copy(Data, 0, Index1 - 0);
						// Every name except DES-EDE3-CFB uses CBC mode. An unlisted name gives
						// PEM_DECODE_RESULT_UNKNOWN_CIPHER.
						CipherMode = SBSymmetricCrypto.TSBSymmetricCryptoMode.cmCBC;
						if (SBUtils.__Global.CompareContent(SBUtils.__Global.BytesOfString("DES-CBC"), Part))
							EncryptionAlgorithm = 28674;
						else if (SBUtils.__Global.CompareContent(SBUtils.__Global.BytesOfString("DES-EDE3-CBC"), Part))
							EncryptionAlgorithm = 28675;
						else if (SBUtils.__Global.CompareContent(SBUtils.__Global.BytesOfString("DES-EDE3-CFB"), Part))
						{
							EncryptionAlgorithm = 28675;
							CipherMode = SBSymmetricCrypto.TSBSymmetricCryptoMode.cmCFB8;
						}
						else if (SBUtils.__Global.CompareContent(SBUtils.__Global.BytesOfString("AES-128-CBC"), Part))
							EncryptionAlgorithm = 28677;
						else if (SBUtils.__Global.CompareContent(SBUtils.__Global.BytesOfString("AES-192-CBC"), Part))
							EncryptionAlgorithm = 28678;
						else if (SBUtils.__Global.CompareContent(SBUtils.__Global.BytesOfString("AES-256-CBC"), Part))
							EncryptionAlgorithm = 28679;
						else
						{
							result = PEM_DECODE_RESULT_UNKNOWN_CIPHER;
							return result;
						}
						
						Part = SBStrUtils.__Global.SBCopy(Data, Index1 + 1, Data != null ? Data.Length : 0);
						
						Salt = HexBufferToBuffer(Part);
						SBUtils.__Global.ReleaseArray(ref Part);
						
						// EncryptedData is sized to the caller's OutSize, so Base64Decode reports
						// a shortage through its return value.
						SBUtils.__Global.SetLength(ref EncryptedData, OutSize);
						
						Index1 = SBStrUtils.__Global.SBPos(SBConstants.__Global.LFEndLineByteArray, Buffer, 0);
						if (Index1 < 0)
							Index1 = SBStrUtils.__Global.SBPos(SBConstants.__Global.CREndLineByteArray, Buffer, 0);
						if (Index1 >= 0)
						{
							// The Base64 body starts two bytes past the start of the blank-line
							// separator and runs up to the end-line marker.
							SBUtils.__Global.SetLength(ref B64, Index1 - Index2 - 2);
							SBUtils.__Global.SBMove(Buffer, Index2 + 2, B64, 0, Index1 - Index2 - 2);
						}
						
						// A return of 0 means success, 3 not enough space and 1 bad format. For 0,
						// OutSize becomes the ciphertext length.
						R = SBEncoding.__Global.Base64Decode(B64, ref EncryptedData, ref OutSize);
						
						if (R == 0)
						{
							// DSize carries the ciphertext length into Decrypt and holds the
							// plaintext length afterwards.
							SBUtils.__Global.SetLength(ref OutBuffer, OutSize);
							DSize = OutSize;
							Factory = new SBSymmetricCrypto.TElSymmetricCryptoFactory();
							try
							{
								try
								{
									Cipher = Factory.CreateInstance(EncryptionAlgorithm, CipherMode);
								}
								catch (System.Exception E)
								{
									if (SBBaseClasses.__Global.DefaultExceptionHandler(E, ""))
										throw;
									result = PEM_DECODE_RESULT_UNKNOWN_CIPHER;
									return result;
								}
							}
							finally
							{
								object FactoryObj = Factory;
								SBUtils.__Global.FreeAndNil(ref FactoryObj);
								Factory = (SBSymmetricCrypto.TElSymmetricCryptoFactory) FactoryObj;
							}
							
							KMaterial = new SBSymmetricCrypto.TElSymmetricKeyMaterial((SBCryptoProv.TElCustomCryptoProvider) null);
							try
							{
								// The key is derived the same way as in EncodeEx, so a wrong
								// passphrase gives a wrong key rather than an error at this point.
								DerivedKey = DeriveKey(SBUtils.__Global.BytesOfString(PassPhrase), Salt, Cipher.KeySize);
								I = Cipher.BlockSize;
								if ((Salt != null ? Salt.Length : 0) != I)
								{
									result = PEM_DECODE_RESULT_INVALID_FORMAT;
									return result;
								}
								KMaterial.Key = DerivedKey;
								KMaterial.IV = Salt;
								Cipher.KeyMaterial = KMaterial;
								// Padding is turned off here so that the CBC padding can be
								// checked and stripped by hand below.
								Cipher.Padding = SBSymmetricCrypto.TSBSymmetricCipherPadding.cpNone;
								Cipher.Decrypt(EncryptedData, 0, OutSize, ref OutBuffer, 0, ref DSize);
							}
							finally
							{
								object CipherObj = Cipher;
								SBUtils.__Global.FreeAndNil(ref CipherObj);
								Cipher = (SBSymmetricCrypto.TElSymmetricCrypto) CipherObj;
								object KMaterialObj = KMaterial;
								SBUtils.__Global.FreeAndNil(ref KMaterialObj);
								KMaterial = (SBSymmetricCrypto.TElSymmetricKeyMaterial) KMaterialObj;
							}
							
							// block cipher: cut the trailer out
							if (CipherMode == SBSymmetricCrypto.TSBSymmetricCryptoMode.cmCBC)
							{
								// The last plaintext byte gives the pad length. A value above the
								// block size can only come from a wrong key, so it is reported as
								// a bad passphrase.
								if (OutBuffer[DSize - 1] > I)
								{
									result = PEM_DECODE_RESULT_INVALID_PASSPHRASE;
									return result;
								}
								// Example: with DSize 32 and a last byte of 5, OutSize becomes 27
								// and OutBuffer is cut to that length.
								OutSize = DSize - OutBuffer[DSize - 1];
								SBUtils.__Global.SetLength(ref OutBuffer, OutSize);
							}
							else
								OutSize = DSize;
							
							if (OutSize < 0)
							{
								result = PEM_DECODE_RESULT_INVALID_PASSPHRASE;
								return result;
							}
							
							result = 0;
						}
						else
						{
							// Other nonzero Base64Decode codes fall through and return result,
							// which is still 0.
							if (R == 3)
							{
								result = PEM_DECODE_RESULT_NOT_ENOUGH_SPACE;
								return result;
							}
							else if (R == 1)
							{
								result = PEM_DECODE_RESULT_INVALID_FORMAT;
								return result;
							}
						}
					}
					else
					{
						result = PEM_DECODE_RESULT_INVALID_FORMAT;
						return result;
					}
				}
				else
				{
					// Without encryption headers the whole body up to the end-line marker is
					// Base64. If no marker is found, B64 stays null.
					Index1 = SBStrUtils.__Global.SBPos(SBConstants.__Global.LFEndLineByteArray, Buffer, 0);
					if (Index1 < 0)
						Index1 = SBStrUtils.__Global.SBPos(SBConstants.__Global.CREndLineByteArray, Buffer, 0);
					if (Index1 >= 0)
					{
						SBUtils.__Global.SetLength(ref B64, Index1);
						SBUtils.__Global.SBMove(Buffer, 0, B64, 0, Index1);
					}
					// Any code other than 0 or 3 is mapped to invalid format. OutBuffer is cut to
					// OutSize whatever the code.
					R = SBEncoding.__Global.Base64Decode(B64, ref OutBuffer, ref OutSize, true);
					SBUtils.__Global.SetLength(ref OutBuffer, OutSize);
					if (R == 0)
						result = 0;
					else if (R == 3)
						result = PEM_DECODE_RESULT_NOT_ENOUGH_SPACE;
					else
						result = PEM_DECODE_RESULT_INVALID_FORMAT;
				}
			}
			finally
			{
				SBUtils.__Global.ReleaseArray(ref Salt);
				SBUtils.__Global.ReleaseArray(ref DerivedKey);
				SBUtils.__Global.ReleaseArray(ref Buffer);
				SBUtils.__Global.ReleaseArray(ref Data);
				SBUtils.__Global.ReleaseArray(ref Part);
				SBUtils.__Global.ReleaseArray(ref EncryptedData);
				SBUtils.__Global.ReleaseArray(ref B64);
			}
			
			return result;
		}
		
		public static bool IsBase64UnicodeSequence(byte[] Buffer, int StartIndex, int Size)
		{
			int I, NumPads;
			bool result = true;
			NumPads = 0;
			I = 0;
			while (I < Size)
			{
				// The high byte is read before the low byte is checked, so Size must be even and
				// the buffer must reach StartIndex + Size.
				if (Buffer[StartIndex + I + 1] != 0)
				{
					result = false;
					return result;
				}
				
				char Current = (char) Buffer[StartIndex + I];
				if (Current >= 'A' && Current <= 'Z' || Current >= 'a' && Current <= 'z' || Current >= '0' && Current <= '9' || Current == '+' || Current == '/')
				{
					// A letter after any '=' means data follows padding, so the sequence is
					// rejected.
					if (NumPads == 0)
						I = I + 2;
					else
					{
						result = false;
						break;
					}
				}
				else
				{
					switch (Current)
					{
						case  '\0':
							// string terminator
							if (NumPads > 0)
								I = I + 2;
							else
							{
								result = false;
								return result;
							}
							break;

						case  '\r':
						case  '\n':
							// skip EOL markers
							I = I + 2;
							break;

						case  '=':
							// '=' can be used up to 2 times
							if (NumPads < 2)
							{
								NumPads = NumPads + 1;
								I = I + 2;
							}
							else
							{
								result = false;
								return result;
							}
							break;

						default: 
							// not a valid Base64 sequence
							result = false;
							return result;
					}
				}
			}
			
			return result;
		}
		
		/// <summary>
		/// The single-byte counterpart of IsBase64UnicodeSequence, with the same rules on letters,
		/// CR/LF, up to two '=' and terminators that are valid only after padding.
		/// </summary>
		public static bool IsBase64Sequence(byte[] Buffer, int StartIndex, int Size)
		{
			int I;
			bool result = true;
			int NumPads = 0;
			int Stop = Size - 1;
			for (I = 0; I <= (Stop);I++)
			{
				// Each byte is read as a character. A data character after padding breaks out of
				// the loop with false.
				char Current = (char) Buffer[StartIndex + I];
				if (Current >= 'A' && Current <= 'Z' || Current >= 'a' && Current <= 'z' || Current >= '0' && Current <= '9' || Current == '+' || Current == '/')
				{
					if (NumPads == 0)
						continue;
					result = false;
					break;
				}
				
				switch (Current)
				{
					case  '\0':
						// string terminator
						if (NumPads > 0)
							continue;
						result = false;
						return result;
					
					case  '\r':
					case  '\n':
						// skip EOL markers
						continue;
						
					case  '=':
						// '=' can be used up to 2 times
						if (NumPads < 2)
						{
							NumPads = NumPads + 1;
							continue;
						}
						result = false;
						return result;
						
					default: 
						// not a valid Base64 sequence
						result = false;
						return result;
				}
			}
			
			return result;
		}
		
		/// <summary>
		/// Returns true only when the buffer is at least 11 bytes long and starts with "-----BEGIN
		/// ". It does not check the rest of the block.
		/// </summary>
		public static bool IsPEMSequence(byte[] Buffer)
		{
			byte[] PEM_TEST = SBUtils.__Global.EmptyArray();
			bool result;
			try
			{
				result = false;
				
				if ((Buffer != null ? Buffer.Length : 0) < 11)
				{
					result = false;
					return result;
				}
				
				PEM_TEST = SBUtils.__Global.BytesOfString("-----BEGIN ");
				result = SBUtils.__Global.CompareMem(PEM_TEST, 0, Buffer, 0, 11);
			}
			finally
			{
				SBUtils.__Global.ReleaseArray(ref PEM_TEST);
			}
			
			return result;
		}
		
		/// <summary>
		/// Codes other than the four decode errors, including PEM_DECODE_RESULT_OK, return without
		/// throwing.
		/// </summary>
		public static void RaisePEMError(int ErrorCode)
		{
			switch (ErrorCode)
			{
				
				case 7425: 
					throw new EElPEMError(ErrorCode, sInvalidPEMFormat);
				
				case 7426: 
					throw new EElPEMError(ErrorCode, sIncorrectPassphrase);
				
				case 7427: 
					throw new EElPEMError(ErrorCode, sNotEnoughBufferSpace);
				
				case 7428: 
					throw new EElPEMError(ErrorCode, sUnknownCipher);
			}
		}
		/// <summary>
		/// Builds Needed key bytes by hashing the previous digest (none in the first round), then
		/// the passphrase and the first 8 salt bytes, and keeps appending digests until the key is
		/// full.
		/// </summary>
		internal static byte[] DeriveKey(byte[] Passphrase, byte[] Salt, int Needed)
		{
			SBHashFunction.TElHashFunction Hash;
			byte[] Result = null;
			byte[] H = null;
			Hash = new SBHashFunction.TElHashFunction(28930, (SBCryptoProv.TElCustomCryptoProvider) null);
			SBUtils.__Global.SetLength(ref Result, Needed);
			SBUtils.__Global.SetLength(ref H, 0);
			int Offset = 0;
			int I;
			byte[] ReturnValue;
			try
			{
				// Example: for a 16-byte digest and Needed 24, the first round supplies 16 bytes
				// and the second round, which starts from the first digest, supplies the last 8.
				while (Offset < Needed)
				{
					if ((H != null ? H.Length : 0) > 0)
						Hash.Update(H, 0, H.Length);
					
					Hash.Update(Passphrase, 0, Passphrase != null ? Passphrase.Length : 0);
					
					// Only 8 salt bytes enter the hash whatever the salt's length. An empty or
					// null salt is skipped.
					if ((Salt != null ? Salt.Length : 0) > 0)
						Hash.Update(Salt, 0, 8);
					
					// Reset clears the hash state so each round starts fresh, with only H linking
					// it to the one before.
					H = Hash.Finish();
					Hash.Reset();
					I = 0;
					// Copying stops at Needed, so the surplus bytes of the last digest are
					// dropped.
					while (Offset < Needed && I < (H != null ? H.Length : 0))
					{
						Result[Offset] = H[I];
						Offset = Offset + 1;
						I = I + 1;
					}
				}
				ReturnValue = Result;
				
				object HashObj = Hash;
				SBUtils.__Global.FreeAndNil(ref HashObj);
				Hash = (SBHashFunction.TElHashFunction) HashObj;
			}
			finally
			{
				SBUtils.__Global.ReleaseArray(ref H);
			}
			
			return ReturnValue;
		}
	}
}
