/*
 * Writes a certificate and its private key into byte buffers and streams in several encodings: the
 * stored certificate bytes, PEM text, PFX and SPC containers, and for keys the raw secret, PEM, MS
 * blob, PVK, PKCS8 or the bare private value. Most buffer methods take a ref Size, and when the
 * buffer is too short they store the needed length in Size and return false or a nonzero code.
 * Callers therefore call once with Size 0, resize to the reported Size, call again and trim. The
 * out and stream overloads wrap that two-pass pattern. The PEM, MS, PVK and PKCS8 key writers all
 * start from the raw secret produced by SaveKeyToBuffer(ref, ref).
 */
using System;
using System.IO;

namespace SBX509
{
	public partial class TElX509Certificate
	{
		/// <summary>
		/// Copies the FAllSize stored certificate bytes from FPData, but only when Size is at least
		/// FAllSize; otherwise nothing is copied and Size reports the need, e.g. FAllSize 900 with
		/// Size 512 gives Size 900 and false.
		/// </summary>
		public bool SaveToBuffer(ref byte[] Buffer, ref int Size)
		{
			bool result = true;
			if (Size < FAllSize)
			{
				Size = FAllSize;
				result = false;
			}
			else
			{
				Size = FAllSize;
				SBUtils.__Global.SBMove(FPData, 0, Buffer, 0, FAllSize);
			}
			return result;
		}

		/// <summary>
		/// Dispatches on Format: 1 gives the stored bytes, 2 gives PEM, 3 gives PFX and 4 gives
		/// SPC; any other value throws EElX509Error. The returned array is trimmed to the written
		/// length.
		/// </summary>
		public byte[] SaveToBuffer(string Password, int Format)
		{
			byte[] result = {};
			int DestSize;
			switch (Format)
			{
				case 1:
				{
					// Size 0 makes the first call only report the length, the array is grown to
					// that, the second call fills it, and the last SetLength trims to what was
					// written.
					DestSize = 0;
					SaveToBuffer(ref result, ref DestSize);
					SBUtils.__Global.SetLength(ref result, DestSize);
					SaveToBuffer(ref result, ref DestSize);
					SBUtils.__Global.SetLength(ref result, DestSize);
					break;
				}
				case 2:
				{
					DestSize = 0;
					SaveToBufferPEM(ref result, ref DestSize, Password);
					SBUtils.__Global.SetLength(ref result, DestSize);
					SaveToBufferPEM(ref result, ref DestSize, Password);
					SBUtils.__Global.SetLength(ref result, DestSize);
					break;
				}
				case 3:
				{
					DestSize = 0;
					// Each call to this overload runs a full PFX encoding, so the probe and the
					// fill encode the PFX twice.
					SaveToBufferPFX(ref result, 0, ref DestSize, Password);
					SBUtils.__Global.SetLength(ref result, DestSize);
					SaveToBufferPFX(ref result, 0, ref DestSize, Password);
					SBUtils.__Global.SetLength(ref result, DestSize);
					break;
				}
				case 4:
				{
					DestSize = 0;
					SaveToBufferSPC(ref result, ref DestSize);
					SBUtils.__Global.SetLength(ref result, DestSize);
					SaveToBufferSPC(ref result, ref DestSize);
					SBUtils.__Global.SetLength(ref result, DestSize);
					break;
				}
				default:
				{
					throw new EElX509Error("Unsupported certificate format");
				}
			}
			return result;
		}

		public bool SaveKeyToBuffer(out byte[] Buffer)
		{
			// A Size of -1 selects the self-sizing branch of the overload below, which allocates
			// Buffer itself.
			Buffer = null;
			int Dummy = -1;
			bool result = SaveKeyToBuffer(ref Buffer, ref Dummy);
			return result;
		}

		/// <summary>
		/// Returns false with Size untouched when there is no key material. Size -1 means "allocate
		/// Buffer for me"; any other value is the capacity of Buffer, and on return Size always
		/// holds the length the secret needs.
		/// </summary>
		public bool SaveKeyToBuffer(ref byte[] Buffer, ref int Size)
		{
			int TmpSize;
			byte[] SizeProbe = null;
			bool result;
			try
			{
				if (FKeyMaterial != null)
				{
					if (Size != -1)
					{
						TmpSize = 0;
						// Raw store format is set before probing, so the reported length matches
						// what is later written.
						FKeyMaterial.StoreFormat = SBPublicKeyCrypto.TSBKeyStoreFormat.ksfRaw;
						// The probe writes into a separate null array with a zero size, so the
						// caller's Buffer is not touched when it turns out to be too short.
						FKeyMaterial.SaveSecret(ref SizeProbe, 0, ref TmpSize);
						// A secret of exactly Size bytes fits; a longer one leaves Buffer
						// unchanged and returns false.
						if (TmpSize <= Size)
						{
							FKeyMaterial.SaveSecret(ref Buffer, 0, ref TmpSize);
							result = true;
						}
						else
							result = false;
						Size = TmpSize;
					}
					else
					{
						TmpSize = 0;
						FKeyMaterial.SaveSecret(ref Buffer, 0, ref TmpSize);
						SBUtils.__Global.SetLength(ref Buffer, TmpSize);
						FKeyMaterial.SaveSecret(ref Buffer, 0, ref TmpSize);
						SBUtils.__Global.SetLength(ref Buffer, TmpSize);
						Size = TmpSize;
						result = true;
					}
				}
				else
					result = false;
			}
			catch (Exception E)
			{
                // The global handler decides whether the exception propagates; if it does not, the
                // failure is reported as false.
                if (SBBaseClasses.__Global.DefaultExceptionHandler(E, InternalObjectID))
                    throw;
               
				result = false;
			}
			return result;
		}

		/// <summary>
		/// Key formats 1, 2, 4, 5 and 6 are accepted, so 3 falls through to the exception like any
		/// unknown value. Format 4 always requests strong PVK encryption.
		/// </summary>
		public byte[] SaveKeyToBuffer(string Password, int Format)
		{
			byte[] result = {};
			int DestSize;
			switch (Format)
			{
				case 1:
				{
					DestSize = 0;
					// With DestSize 0 the first call takes the capacity branch of SaveKeyToBuffer,
					// so it only reports the length.
					SaveKeyToBuffer(ref result, ref DestSize);
					SBUtils.__Global.SetLength(ref result, DestSize);
					SaveKeyToBuffer(ref result, ref DestSize);
					SBUtils.__Global.SetLength(ref result, DestSize);
					break;
				}
				case 2:
				{
					DestSize = 0;
					SaveKeyToBufferPEM(ref result, ref DestSize, Password);
					SBUtils.__Global.SetLength(ref result, DestSize);
					SaveKeyToBufferPEM(ref result, ref DestSize, Password);
					SBUtils.__Global.SetLength(ref result, DestSize);
					break;
				}
				case 4:
				{
					DestSize = 0;
					SaveKeyToBufferPVK(ref result, ref DestSize, Password, true);
					SBUtils.__Global.SetLength(ref result, DestSize);
					SaveKeyToBufferPVK(ref result, ref DestSize, Password, true);
					SBUtils.__Global.SetLength(ref result, DestSize);
					break;
				}
				case 5:
				{
					DestSize = 0;
					SaveKeyToBufferNET(ref result, ref DestSize);
					SBUtils.__Global.SetLength(ref result, DestSize);
					SaveKeyToBufferNET(ref result, ref DestSize);
					SBUtils.__Global.SetLength(ref result, DestSize);
					break;
				}
				case 6:
				{
					DestSize = 0;
					SaveKeyToBufferPKCS8(ref result, ref DestSize, Password);
					SBUtils.__Global.SetLength(ref result, DestSize);
					SaveKeyToBufferPKCS8(ref result, ref DestSize, Password);
					SBUtils.__Global.SetLength(ref result, DestSize);
					break;
				}
				default:
				{
					throw new EElX509Error("Unsupported private key format");
				}
			}
			return result;
		}

		/// <summary>
		/// Passes a null buffer and a size of -1 straight into the sized PEM overload, so the
		/// outcome rests on how SBPEM Encode treats those values.
		/// </summary>
		public bool SaveToBufferPEM(out byte[] Buffer, string PassPhrase)
		{
			Buffer = null;
			int Dummy = -1;
			bool result = SaveToBufferPEM(ref Buffer, ref Dummy, PassPhrase);
			return result;
		}

		/// <summary>
		/// Copies the stored certificate into a temporary array of exactly FAllSize bytes, so that
		/// copy always fits. It then PEM-encodes the copy under the "CERTIFICATE" label, encrypting
		/// only when PassPhrase is non-empty. Size comes back as whatever the encoder reports.
		/// </summary>
		public bool SaveToBufferPEM(ref byte[] Buffer, ref int Size, string PassPhrase)
		{
			byte[] FBuf = {};
			SBUtils.__Global.SetLength(ref FBuf, FAllSize);
			int FBufSize = FAllSize;
			SaveToBuffer(ref FBuf, ref FBufSize);
			bool CheckPassKey = !SBStrUtils.__Global.StringIsEmpty(PassPhrase);
			int RealSize = Size;
			bool result = SBPEM.__Global.Encode(FBuf, ref Buffer, ref RealSize, "CERTIFICATE", CheckPassKey, PassPhrase);
			Size = RealSize;
			SBUtils.__Global.ReleaseArray(ref FBuf);
			return result;
		}

		/// <summary>
		/// Buffer stays null unless the probe reports a nonzero size and the second encode
		/// succeeds. For example, a certificate without key material makes the probe report Size 0,
		/// and false is returned.
		/// </summary>
		public bool SaveKeyToBufferPEM(out byte[] Buffer, string PassPhrase)
		{
			Buffer = null;
			int Size = 0;
			bool result = false;
			byte[] ResBuf = {};
			Size = 0;
			result = SaveKeyToBufferPEM(ref ResBuf, ref Size, PassPhrase);
			if (Size > 0)
			{
				SBUtils.__Global.SetLength(ref ResBuf, Size);
				result = SaveKeyToBufferPEM(ref ResBuf, ref Size, PassPhrase);
				if (result)
				{
					SBUtils.__Global.SetLength(ref ResBuf, Size);
					Buffer = ResBuf;
				}
			}
			return result;
		}

		/// <summary>
		/// Picks one of two algorithm constants depending on whether PassPhrase is empty, always in
		/// CBC mode.
		/// </summary>
		public bool SaveKeyToBufferPEM(ref byte[] Buffer, ref int Size, string PassPhrase)
		{
			int CryptoAlgorithm = 0;
			if (!SBStrUtils.__Global.StringIsEmpty(PassPhrase))
			{
				CryptoAlgorithm = 28675;
			}
			else
			{
				CryptoAlgorithm = 28682;
			}
			bool result = SaveKeyToBufferPEM(ref Buffer, ref Size, CryptoAlgorithm, SBSymmetricCrypto.TSBSymmetricCryptoMode.cmCBC, PassPhrase);
			return result;
		}

		/// <summary>
		/// Same probe-then-fill pattern as above with a caller-chosen algorithm and mode; Buffer
		/// keeps its incoming value when encoding fails.
		/// </summary>
		public bool SaveKeyToBufferPEM(ref byte[] Buffer, int EncryptionAlgorithm, SBSymmetricCrypto.TSBSymmetricCryptoMode EncryptionMode, string PassPhrase)
		{
			int Size = 0;
			bool result = false;
			byte[] ResBuf = {};
			Size = 0;
			result = SaveKeyToBufferPEM(ref ResBuf, ref Size, EncryptionAlgorithm, EncryptionMode, PassPhrase);
			if (Size > 0)
			{
				SBUtils.__Global.SetLength(ref ResBuf, Size);
				result = SaveKeyToBufferPEM(ref ResBuf, ref Size, EncryptionAlgorithm, EncryptionMode, PassPhrase);
				if (result)
				{
					SBUtils.__Global.SetLength(ref ResBuf, Size);
					Buffer = ResBuf;
				}
			}
			return result;
		}

		/// <summary>
		/// Builds the key PEM from the raw secret. It optionally puts an EC parameters block first,
		/// encodes the key under a label chosen by algorithm, and places the two blocks back to
		/// back in Buffer.
		/// </summary>
		public bool SaveKeyToBufferPEM(ref byte[] Buffer, ref int Size, int EncryptionAlgorithm, SBSymmetricCrypto.TSBSymmetricCryptoMode EncryptionMode, string PassPhrase)
		{
			byte[] BinKeyEntry = {};
			int KeySize = 0;
			SBUtils.__Global.SetLength(ref BinKeyEntry, 0);
			// KeySize 0 makes the first call only measure the secret; the second fills the resized
			// array.
			SaveKeyToBuffer(ref BinKeyEntry, ref KeySize);
			SBUtils.__Global.SetLength(ref BinKeyEntry, KeySize);
			SaveKeyToBuffer(ref BinKeyEntry, ref KeySize);
			// No key material or an empty secret yields false with Size 0.
			if (KeySize == 0)
			{
				Size = 0;
				return false;
			}

			byte[] psStr = SBUtils.__Global.EmptyArray();
			// The parameters block is added only when FSaveECParameters is set and the key is an
			// EC key whose CurveOID is non-empty.
			bool needECParameters = FSaveECParameters && (KeyMaterial is SBPublicKeyCrypto.TElECKeyMaterial) && ((((SBPublicKeyCrypto.TElECKeyMaterial)KeyMaterial).CurveOID == null ? 0 : ((SBPublicKeyCrypto.TElECKeyMaterial)KeyMaterial).CurveOID.Length) > 0);
			if (needECParameters)
			{
				// The block is a begin line, the curve OID run through FormatAttributeValue and
				// Base64, and an end line, each followed by CRLF.
				psStr = SBUtils.__Global.SBConcatMultipleArrays(new byte[][] { SBX509Ext.__Global.PEM_EC_PARAMETERS_BEGIN_LINE , SBConstants.__Global.CRLFByteArray 
					, SBStrUtils.__Global.StrToUTF8(SBEncoding.__Global.Base64EncodeArray(SBASN1Tree.__Global.FormatAttributeValue(6, ((SBPublicKeyCrypto.TElECKeyMaterial)KeyMaterial).CurveOID), true)), SBConstants.__Global.CRLFByteArray 
					, SBX509Ext.__Global.PEM_EC_PARAMETERS_END_LINE  , SBConstants.__Global.CRLFByteArray  });
			}
			
			int genKeyOffset = psStr == null ? 0 : psStr.Length;
			// The room left for the key after the prefix: Size 1000 with an 80-byte prefix leaves
			// 920 for the encoded key.
			int EncodeSize = Size - genKeyOffset;
			string keyKind;
			// Algorithm ids 0, 11 and 12 share the RSA label; ids 4, 6 and 21 get their own
			// labels; anything else falls back to the generic "PRIVATE KEY".
			if (SBX509.__Global.CertAlgorithmId(FtbsCertificate.FSubjectPublicKeyInfo.PublicKeyAlgorithm) == 0 || SBX509.__Global.CertAlgorithmId(FtbsCertificate.FSubjectPublicKeyInfo.PublicKeyAlgorithm) == 11 || SBX509.__Global.CertAlgorithmId(FtbsCertificate.FSubjectPublicKeyInfo.PublicKeyAlgorithm) == 12)
			{
				keyKind = "RSA PRIVATE KEY";
			}
			else if (SBX509.__Global.CertAlgorithmId(FtbsCertificate.FSubjectPublicKeyInfo.PublicKeyAlgorithm) == 4)
			{
				keyKind = "DSA PRIVATE KEY";
			}
			else if (SBX509.__Global.CertAlgorithmId(FtbsCertificate.FSubjectPublicKeyInfo.PublicKeyAlgorithm) == 6)
			{
				keyKind = "DH PRIVATE KEY";
			}
			else if (SBX509.__Global.CertAlgorithmId(FtbsCertificate.FSubjectPublicKeyInfo.PublicKeyAlgorithm) == 21)
			{
				keyKind = "EC PRIVATE KEY";
			}
			else
			{
				keyKind = "PRIVATE KEY";
			}
			byte[] EncodedKey = null;
			SBUtils.__Global.SetLength(ref EncodedKey, EncodeSize);
			bool result = SBPEM.__Global.EncodeEx(BinKeyEntry, ref EncodedKey, ref EncodeSize, keyKind, EncryptionAlgorithm, EncryptionMode, PassPhrase);
			// Nothing is copied into Buffer unless encoding succeeded and produced bytes, and then
			// the prefix goes first with the key right after it.
			if (result && EncodeSize > 0)
			{
				if (genKeyOffset > 0)
				{
					SBUtils.__Global.SBMove(psStr, 0, Buffer, 0, genKeyOffset);
				}
				SBUtils.__Global.SBMove(EncodedKey, 0, Buffer, genKeyOffset, EncodeSize);
			}
			// The reported size always includes the prefix, so on a short buffer the caller learns
			// the full length, e.g. an 80-byte prefix plus 1700 reported by EncodeEx gives 1780.
			Size = EncodeSize + genKeyOffset;
			return result;
		}

		/// <summary>
		/// Starts with a 4096-byte array but passes Size 0. On 7956, the code the StartIndex
		/// overload below returns for a too-short target, it resizes to the reported Size and
		/// retries; on 0 it trims to Size.
		/// </summary>
		public int SaveToBufferPFX(out byte[] Buffer, string Password, int KeyEncryptionAlgorithm, int CertEncryptionAlgorithm)
		{
			Buffer = null;
			int Size = 0;
			SBUtils.__Global.SetLength(ref Buffer, 4096);
			int result = SaveToBufferPFX(ref Buffer, ref Size, Password, KeyEncryptionAlgorithm, CertEncryptionAlgorithm);
			if (result == 7956)
			{
				SBUtils.__Global.SetLength(ref Buffer, Size);
				result = SaveToBufferPFX(ref Buffer, ref Size, Password, KeyEncryptionAlgorithm, CertEncryptionAlgorithm);
			}
			else if (result == 0)
			{
				SBUtils.__Global.SetLength(ref Buffer, Size);
			}
			return result;
		}

		public int SaveToBufferPFX(ref byte[] Buffer, ref int Size, string Password, int KeyEncryptionAlgorithm, int CertEncryptionAlgorithm)
		{
			// Supplies a fixed default for the PBES2 encryption algorithm.
			int result = SaveToBufferPFX(ref Buffer, ref Size, Password, KeyEncryptionAlgorithm, CertEncryptionAlgorithm, 28679);
			return result;
		}

		public int SaveToBufferPFX(ref byte[] Buffer, ref int Size, string Password, int KeyEncryptionAlgorithm, int CertEncryptionAlgorithm, int PBESEncryptionAlgorithm)
		{
			// FKeyMaterial is dereferenced before anything else, so this overload needs key
			// material to be present.
			FKeyMaterial.StoreFormat = SBPublicKeyCrypto.TSBKeyStoreFormat.ksfRaw;
			SBPKCS12.TElPKCS12Message Msg = new SBPKCS12.TElPKCS12Message();
			// The PKCS12 message uses 2048 iterations and the caller's algorithms; the certificate
			// is added with the ExportKey setting. The message is freed in finally whatever
			// SaveToBuffer returns.
			Msg.Iterations = 2048;
			Msg.KeyEncryptionAlgorithm = KeyEncryptionAlgorithm;
			Msg.CertEncryptionAlgorithm = CertEncryptionAlgorithm;
			Msg.PBES2EncryptionAlgorithm = PBESEncryptionAlgorithm;
			Msg.CryptoProviderManager = FCryptoProviderManager;
			Msg.Password = Password;
			try
			{
				Msg.Certificates.Add(this, ExportKey);
				int result = Msg.SaveToBuffer(ref Buffer, ref Size);
				return result;
			}
			finally
			{
				object tempObj = Msg;
				SBUtils.__Global.FreeAndNil(ref tempObj);
				Msg = (SBPKCS12.TElPKCS12Message)tempObj;
			}
		}

		/// <summary>
		/// Encodes into a private array with fixed key and certificate algorithm values, then
		/// copies it to Buffer at StartIndex. Size is compared with the whole encoded length; when
		/// it is shorter, Size gets that length, 7956 is returned and nothing is copied.
		/// </summary>
		public int SaveToBufferPFX(ref byte[] Buffer, int StartIndex, ref int Size, string Password)
		{
			byte[] buf = {};
			int result = SaveToBufferPFX(out buf, Password, 29187, 29189);
			if (result == 0)
			{
				if (((buf == null ? 0 : buf.Length) > Size))
				{
					Size = (buf == null ? 0 : buf.Length);
					result = 7956;
				}
				else
				{
					Size = (buf == null ? 0 : buf.Length);
					SBUtils.__Global.SBMove(buf, 0, Buffer, StartIndex, Size);
				}
			}
			SBUtils.__Global.ReleaseArray(ref buf);
			return result;
		}

		/// <summary>
		/// Two-pass wrapper; only the result of the filling call is returned.
		/// </summary>
		public int SaveToBufferSPC(out byte[] Buffer)
		{
			Buffer = null;
			int Size = 0;
			SaveToBufferSPC(ref Buffer, ref Size);
			SBUtils.__Global.SetLength(ref Buffer, Size);
			int result = SaveToBufferSPC(ref Buffer, ref Size);
			SBUtils.__Global.SetLength(ref Buffer, Size);
			return result;
		}

		/// <summary>
		/// Wraps this certificate alone in a version 1 PKCS7 signed-data message. A successful save
		/// gives 0, and any other outcome gives 20487. The message is always freed.
		/// </summary>
		public int SaveToBufferSPC(ref byte[] Buffer, ref int Size)
		{
			int result = 0;
			SBPKCS7.TElPKCS7Message Msg = new SBPKCS7.TElPKCS7Message();
			try
			{
				Msg.ContentType = SBPKCS7.TSBPKCS7ContentType.ctSignedData;
				Msg.SignedData.Version = 1;
				Msg.SignedData.Certificates.Add(this, true);
				if (Msg.SaveToBuffer(ref Buffer, ref Size))
				{
					result = 0;
				}
				else
				{
					result = 20487;
				}
			}
			finally
			{
				object tempObj = Msg;
				SBUtils.__Global.FreeAndNil(ref tempObj);
				Msg = (SBPKCS7.TElPKCS7Message)tempObj;
			}
			return result;
		}

		public int SaveKeyToBufferMS(out byte[] Buffer)
		{
			// Passes a null buffer and Size -1 to the sized overload, so sizing is left to
			// WriteMSKeyBlob.
			Buffer = null;
			int Size = -1;
			int result = SaveKeyToBufferMS(ref Buffer, ref Size);
			return result;
		}

		/// <summary>
		/// Writes the raw secret as an MS key blob, with type 1 for algorithm id 0 and type 2 for
		/// id 4. No raw secret gives 8453, another algorithm gives 8454, and both paths release the
		/// secret in finally.
		/// </summary>
		public int SaveKeyToBufferMS(ref byte[] Buffer, ref int Size)
		{
			byte[] binKeyEntry = {};
			int result;
			try
			{
				bool BufferHasEnoughSpace;
				int OldSize;
				if (SaveKeyToBuffer(out binKeyEntry) == false)
				{
					result = 8453;
				}
				else
				{
					OldSize = Size;
					if (SBX509.__Global.CertAlgorithmId(PublicKeyAlgorithm) == 0)
					{
						BufferHasEnoughSpace = SBMSKeyBlob.__Global.WriteMSKeyBlob(binKeyEntry, ref Buffer, ref Size, 1);
					}
					else if (SBX509.__Global.CertAlgorithmId(PublicKeyAlgorithm) == 4)
					{
						BufferHasEnoughSpace = SBMSKeyBlob.__Global.WriteMSKeyBlob(binKeyEntry, ref Buffer, ref Size, 2);
					}
					else
					{
						result = 8454;
						return result;
					}

					// A short buffer is told apart by whether the blob writer raised Size: a
					// growth means "retry with Size" (8452), and no growth means another failure
					// (8450).
					if (BufferHasEnoughSpace)
					{
						result = 0;
					}
					else if (OldSize < Size)
					{
						result = 8452;
					}
					else
					{
						result = 8450;
					}
				}
			}
			finally
			{
				SBUtils.__Global.ReleaseArray(ref binKeyEntry);
			}
			return result;
		}

		public int SaveKeyToBufferNET(out byte[] Buffer)
		{
			Buffer = null;
			int result = -1;
			return result;
		}

		public int SaveKeyToBufferNET(ref byte[] Buffer, ref int Size)
		{
			int result = -1;
			return result;
		}

		/// <summary>
		/// Two-pass wrapper; the last SetLength trims Buffer to the written PVK length.
		/// </summary>
		public int SaveKeyToBufferPVK(out byte[] Buffer, string Password, bool UseStrongEncryption = true)
		{
			Buffer = null;
			int Size = 0;
			SaveKeyToBufferPVK(ref Buffer, ref Size, Password, UseStrongEncryption);
			SBUtils.__Global.SetLength(ref Buffer, Size);
			int result = SaveKeyToBufferPVK(ref Buffer, ref Size, Password, UseStrongEncryption);
			SBUtils.__Global.SetLength(ref Buffer, Size);
			return result;
		}

		/// <summary>
		/// Lays out a PVK image as header, salt (16 bytes or none) and the MS key blob. When a
		/// password is given, every blob byte after the first eight is encrypted.
		/// </summary>
		public unsafe int SaveKeyToBufferPVK(ref byte[] Buffer, ref int Size, string Password, bool UseStrongEncryption = true)
		{
			byte[] binKeyEntry = {};
			byte[] keyBlob = null;
			int origKeyLen = 0;
			SaveKeyToBuffer(ref binKeyEntry, ref origKeyLen);
			TPVKHeader header = new TPVKHeader();
			// An empty raw secret or a certificate without a private key both return 20483, before
			// the capacity check.
			if ((origKeyLen == 0) || (!PrivateKeyExists))
			{
				return 20483;
			}

			SBUtils.__Global.SetLength(ref binKeyEntry, origKeyLen);
			if (SaveKeyToBuffer(ref binKeyEntry, ref origKeyLen) == false)
			{
				return 20483;
			}
			
			SBUtils.__Global.SetLength(ref binKeyEntry, origKeyLen);
			byte keyType = 0;
			// Only algorithm ids 0 and 4 map to a blob type; others return 20484.
			if (SBX509.__Global.CertAlgorithmId(PublicKeyAlgorithm) == 0)
			{
				keyType = 1;
			}
			else if (SBX509.__Global.CertAlgorithmId(PublicKeyAlgorithm) == 4)
			{
				keyType = 2;
			}
			else
			{
				return 20484;
			}

			int keyLen = 0;
			// Two passes again: the first only learns keyLen, the second writes the blob.
			SBMSKeyBlob.__Global.WriteMSKeyBlob(binKeyEntry, ref keyBlob, ref keyLen, keyType);
			SBUtils.__Global.SetLength(ref keyBlob, keyLen);
			if (SBMSKeyBlob.__Global.WriteMSKeyBlob(binKeyEntry, ref keyBlob, ref keyLen, keyType) == false)
			{
				return 20485;
			}

			// The first eight blob bytes are kept in clear, so a blob shorter than that cannot be
			// split and returns 20492.
			if (keyLen < 8)
				return 20492;

			byte[] salt = {};
			byte[] encKey = {};
			byte[] encData = null;
			if (((Password == null ? 0 : Password.Length) > 0))
			{
				// With a password the need is keyLen plus a 16-byte salt plus the header; e.g.
				// keyLen 600 with header size H needs 616 + H. A shorter Size reports that need
				// and returns 20487 before any salt is made.
				if (Size < keyLen + 16 + sizeof(TPVKHeader))
				{
					Size = keyLen + 16 + sizeof(TPVKHeader);
					return 20487;
				}

				salt = GetPVKSalt();
				// The key comes from the password bytes and the salt; a false UseStrongEncryption
				// sets the third argument to true.
				encKey = __Global.PVK_DeriveKey(SBUtils.__Global.BytesOfString(Password), salt, !UseStrongEncryption);
				// The tail after the first eight bytes is copied out, encrypted and copied back in
				// place.
				SBUtils.__Global.SetLength(ref encData, keyLen - 8);
				SBUtils.__Global.SBMove(keyBlob, 8, encData, 0, encData == null ? 0 : encData.Length);
				PVK_Encrypt(encKey, ref encData);
				SBUtils.__Global.SBMove(encData, 0, keyBlob, 8, keyLen - 8);
				header.encrypted = 1;
				header.saltlen = 16;
			}
			else
			{
				// Without a password no salt is written, so the need is just keyLen plus the
				// header.
				if (Size < keyLen + sizeof(TPVKHeader))
				{
					Size = keyLen + sizeof(TPVKHeader);
					return 20487;
				}

				header.encrypted = 0;
				header.saltlen = 0;
			}

			header.magic = 0xB0B5F11E;
			header.reserved = 0;
			if (keyType == 1)
			{
				header.keytype = 1;
			}
			else
			{
				header.keytype = 2;
			}

			header.keylen = (uint)keyLen;
			SBUtils.__Global.SBMove(__Global.PVKHeaderToByteArray(header), 0, Buffer, 0, sizeof(TPVKHeader));
			// When unencrypted, saltlen is 0, so this copies nothing and the blob starts right
			// after the header.
			SBUtils.__Global.SBMove(salt, 0, Buffer, sizeof(TPVKHeader), (int)header.saltlen);
			SBUtils.__Global.SBMove(keyBlob, 0, Buffer, ((int)sizeof(TPVKHeader)) + (int)header.saltlen, keyLen);
			// The final size is header plus saltlen plus keyLen, matching the capacity checked
			// above.
			Size = sizeof(TPVKHeader) + (int)header.saltlen + keyLen;
			return 0;
		}

		/// <summary>
		/// Two-pass wrapper around the sized PKCS8 overload; the result of the second call is
		/// returned.
		/// </summary>
		public int SaveKeyToBufferPKCS8(out byte[] Buffer, string Password)
		{
			Buffer = null;
			int Size = 0;
			SaveKeyToBufferPKCS8(ref Buffer, ref Size, Password);
			SBUtils.__Global.SetLength(ref Buffer, Size);
			int result = SaveKeyToBufferPKCS8(ref Buffer, ref Size, Password);
			SBUtils.__Global.SetLength(ref Buffer, Size);
			return result;
		}

		/// <summary>
		/// Wraps the raw secret with the public key algorithm OID in a PKCS8 structure.
		/// SaveToBuffer handles the capacity and password at offset 0, and the result code passes
		/// through. The wrapper is freed in finally.
		/// </summary>
		public int SaveKeyToBufferPKCS8(ref byte[] Buffer, ref int Size, string Password)
		{
			SBPKCS8.TElPKCS8PrivateKey Msg = new SBPKCS8.TElPKCS8PrivateKey();
			try
			{
				byte[] binKeyEntry = {};
				int TempSize = 0;
				SaveKeyToBuffer(ref binKeyEntry, ref TempSize);
				SBUtils.__Global.SetLength(ref binKeyEntry, TempSize);
				SaveKeyToBuffer(ref binKeyEntry, ref TempSize);
				SBUtils.__Global.SetLength(ref binKeyEntry, TempSize);
				Msg.KeyAlgorithm = PublicKeyAlgorithmIdentifier.AlgorithmOID;
				Msg.KeyMaterial = binKeyEntry;
				int result = Msg.SaveToBuffer(Buffer, 0, ref Size, Password, false);
				SBUtils.__Global.ReleaseArray(ref binKeyEntry);
				return result;
			}
			finally
			{
				object tempObj = Msg;
				SBUtils.__Global.FreeAndNil(ref tempObj);
				Msg = (SBPKCS8.TElPKCS8PrivateKey)tempObj;
			}
		}

		/// <summary>
		/// Preallocates 4096 bytes yet passes Size 0, so the first call succeeds only for an empty
		/// value. Otherwise Size carries the length for the resized retry, and a success trims
		/// Buffer to Size.
		/// </summary>
		public bool SaveKeyValueToBuffer(out byte[] Buffer)
		{
			Buffer = null;
			int Size = 0;
			SBUtils.__Global.SetLength(ref Buffer, 4096);
			bool result = SaveKeyValueToBuffer(ref Buffer, ref Size);
			if (!result)
			{
				SBUtils.__Global.SetLength(ref Buffer, Size);
				result = SaveKeyValueToBuffer(ref Buffer, ref Size);
			}
			else if (result)
			{
				SBUtils.__Global.SetLength(ref Buffer, Size);
			}
			return result;
		}

		/// <summary>
		/// Copies the private value chosen by PublicKeyAlgorithm: the RSA private exponent, DSA or
		/// DH X, EC D, or the GOST X or D in reversed byte order. The cast expects key material of
		/// the matching class, and any other algorithm yields an empty value.
		/// </summary>
		public bool SaveKeyValueToBuffer(ref byte[] Buffer, ref int Size)
		{
			if (FKeyMaterial == null)
			{
				return false;
			}

			byte[] TempBuf = {};
			SBUtils.__Global.SetLength(ref TempBuf, 0);
			switch (PublicKeyAlgorithm)
			{
				case 0:
				{
					TempBuf = ((SBPublicKeyCrypto.TElRSAKeyMaterial)FKeyMaterial).PrivateExponent;
					break;
				}
				case 4:
				{
					TempBuf = ((SBPublicKeyCrypto.TElDSAKeyMaterial)FKeyMaterial).X;
					break;
				}
				case 6:
				{
					TempBuf = ((SBPublicKeyCrypto.TElDHKeyMaterial)FKeyMaterial).X;
					break;
				}
				case 21:
				{
					TempBuf = ((SBPublicKeyCrypto.TElECKeyMaterial)FKeyMaterial).D;
					break;
				}
				case 23:
				{
					TempBuf = SBUtils.__Global.ChangeByteOrder(((SBPublicKeyCrypto.TElGOST94KeyMaterial)FKeyMaterial).X);
					break;
				}
				case 24:
				{
					TempBuf = SBUtils.__Global.ChangeByteOrder(((SBPublicKeyCrypto.TElGOST2001KeyMaterial)FKeyMaterial).D);
					break;
				}
				default:
				{
					TempBuf = SBUtils.__Global.EmptyArray();
					break;
				}
			}

			bool result;
			// An empty value fits any Size and returns true with Size 0; a longer value sets Size
			// to its length and returns false without copying.
			if (Size >= ((TempBuf == null ? 0 : TempBuf.Length)))
			{
				Size = (TempBuf == null ? 0 : TempBuf.Length);
				SBUtils.__Global.SBMove(TempBuf, 0, Buffer, 0, Size);
				result = true;
			}
			else
			{
				Size = (TempBuf == null ? 0 : TempBuf.Length);
				result = false;
			}

			return result;
		}

		/// <summary>
		/// Two passes over the stored certificate bytes, then the whole array is written.
		/// </summary>
		public void SaveToStream(Stream Stream)
		{
			byte[] Buf = {};
			int BufSize = 0;
			SaveToBuffer(ref Buf, ref BufSize);
			SBUtils.__Global.SetLength(ref Buf, BufSize);
			SaveToBuffer(ref Buf, ref BufSize);
			Stream.Write(Buf, 0, BufSize);
		}

		public void SaveKeyToStream(Stream Stream)
		{
			byte[] Buf = {};
			int BufSize = 0;
			SBUtils.__Global.SetLength(ref Buf, BufSize);
			// Without key material both calls return false and leave BufSize 0, so nothing is
			// written.
			SaveKeyToBuffer(ref Buf, ref BufSize);
			SBUtils.__Global.SetLength(ref Buf, BufSize);
			SaveKeyToBuffer(ref Buf, ref BufSize);
			Stream.Write(Buf, 0, BufSize);
			SBUtils.__Global.ReleaseArray(ref Buf);
		}

		public void SaveToStreamPEM(Stream Stream, string PassPhrase)
		{
			byte[] Buf = {};
			// Single pass into a buffer four times the stored certificate size, with no retry;
			// BufSize is written whatever the encoder returned. For example, FAllSize 1200 gives
			// 4800 bytes of room.
			SBUtils.__Global.SetLength(ref Buf, FAllSize * 4);
			int BufSize = ((Buf == null ? 0 : Buf.Length));
			SaveToBufferPEM(ref Buf, ref BufSize, PassPhrase);
			Stream.Write(Buf, 0, BufSize);
			SBUtils.__Global.ReleaseArray(ref Buf);
		}

		public void SaveKeyToStreamPEM(Stream Stream, string PassPhrase)
		{
			byte[] Buf = {};
			int BufSize = 0;
			SBUtils.__Global.SetLength(ref Buf, BufSize);
			// Both passes use the passphrase overload, so the algorithm choice follows whether
			// PassPhrase is empty.
			SaveKeyToBufferPEM(ref Buf, ref BufSize, PassPhrase);
			SBUtils.__Global.SetLength(ref Buf, BufSize);
			SaveKeyToBufferPEM(ref Buf, ref BufSize, PassPhrase);
			Stream.Write(Buf, 0, BufSize);
			SBUtils.__Global.ReleaseArray(ref Buf);
		}

		public void SaveKeyToStreamPEM(Stream Stream, int EncryptionAlgorithm, SBSymmetricCrypto.TSBSymmetricCryptoMode EncryptionMode, string PassPhrase)
		{
			byte[] Buf = {};
			int BufSize = 0;
			SBUtils.__Global.SetLength(ref Buf, BufSize);
			// Same two passes with a caller-chosen algorithm and mode.
			SaveKeyToBufferPEM(ref Buf, ref BufSize, EncryptionAlgorithm, EncryptionMode, PassPhrase);
			SBUtils.__Global.SetLength(ref Buf, BufSize);
			SaveKeyToBufferPEM(ref Buf, ref BufSize, EncryptionAlgorithm, EncryptionMode, PassPhrase);
			Stream.Write(Buf, 0, BufSize);
			SBUtils.__Global.ReleaseArray(ref Buf);
		}

		public int SaveToStreamPFX(Stream Stream, string Password, int KeyEncryptionAlgorithm, int CertEncryptionAlgorithm)
		{
			// Applies the same default PBES2 algorithm as the buffer overload.
			int result = SaveToStreamPFX(Stream, Password, KeyEncryptionAlgorithm, CertEncryptionAlgorithm, 28679);
			return result;
		}

		public int SaveToStreamPFX(Stream Stream, string Password, int KeyEncryptionAlgorithm, int CertEncryptionAlgorithm, int PBESEncryptionAlgorithm)
		{
			byte[] Buf = {};
			int BufSize = 0;
			SBUtils.__Global.SetLength(ref Buf, 0);
			// The first pass with an empty buffer only gathers the size; the stream receives bytes
			// only when the second pass returns 0.
			SaveToBufferPFX(ref Buf, ref BufSize, Password, KeyEncryptionAlgorithm, CertEncryptionAlgorithm, PBESEncryptionAlgorithm);
			SBUtils.__Global.SetLength(ref Buf, BufSize);
			int result = SaveToBufferPFX(ref Buf, ref BufSize, Password, KeyEncryptionAlgorithm, CertEncryptionAlgorithm, PBESEncryptionAlgorithm);
			if (result == 0)
			{
				Stream.Write(Buf, 0, BufSize);
			}
			SBUtils.__Global.ReleaseArray(ref Buf);
			return result;
		}

		public int SaveToStreamPFX(Stream Stream, string Password)
		{
			// Applies the same key and certificate algorithm defaults as the StartIndex buffer
			// overload.
			int result = SaveToStreamPFX(Stream, Password, 29187, 29189);
			return result;
		}

		public int SaveToStreamSPC(Stream Stream)
		{
			byte[] Buf = {};
			int BufSize = 0;
			// The probe's result is ignored; only the filling call decides whether anything is
			// written.
			SaveToBufferSPC(ref Buf, ref BufSize);
			SBUtils.__Global.SetLength(ref Buf, BufSize);
			int result = SaveToBufferSPC(ref Buf, ref BufSize);
			if (result == 0)
			{
				Stream.Write(Buf, 0, BufSize);
			}
			SBUtils.__Global.ReleaseArray(ref Buf);
			return result;
		}

		public int SaveKeyToStreamMS(Stream Stream)
		{
			byte[] Buf = {};
			int BufSize = 0;
			// From Size 0 the probe is expected to grow BufSize; the stream is written only when
			// the second call returns 0.
			SaveKeyToBufferMS(ref Buf, ref BufSize);
			SBUtils.__Global.SetLength(ref Buf, BufSize);
			int result = SaveKeyToBufferMS(ref Buf, ref BufSize);
			if (result == 0)
			{
				Stream.Write(Buf, 0, BufSize);
			}
			SBUtils.__Global.ReleaseArray(ref Buf);
			return result;
		}

		public int SaveKeyToStreamNET(Stream Stream, string Password)
		{
			int result = -1;
			return result;
		}

		public int SaveKeyToStreamPVK(Stream Stream, string Password, bool UseStrongEncryption = true)
		{
			byte[] Buf = {};
			int BufSize = 0;
			// The first call reports the needed size through 20487 and BufSize; the stream is
			// written only when the second call returns 0.
			SaveKeyToBufferPVK(ref Buf, ref BufSize, Password, UseStrongEncryption);
			SBUtils.__Global.SetLength(ref Buf, BufSize);
			int result = SaveKeyToBufferPVK(ref Buf, ref BufSize, Password, UseStrongEncryption);
			if (result == 0)
			{
				Stream.Write(Buf, 0, BufSize);
			}
			SBUtils.__Global.ReleaseArray(ref Buf);
			return result;
		}

		public int SaveKeyToStreamPKCS8(Stream Stream, string Password)
		{
			byte[] Buf = {};
			int BufSize = 0;
			// Same two passes for PKCS8; bytes reach the stream only on a zero result.
			SaveKeyToBufferPKCS8(ref Buf, ref BufSize, Password);
			SBUtils.__Global.SetLength(ref Buf, BufSize);
			int result = SaveKeyToBufferPKCS8(ref Buf, ref BufSize, Password);
			if (result == 0)
			{
				Stream.Write(Buf, 0, BufSize);
			}
			SBUtils.__Global.ReleaseArray(ref Buf);
			return result;
		}
	}

}
