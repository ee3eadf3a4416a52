using System;
using System.Collections.Generic;
using SBPGPExceptions;
using SBEncoding;

namespace SBPGPUtils
{
	public partial class __Global
	{
		private static System.Text.Encoding TextEncoding(int Encoding)
		{
			switch (Encoding)
			{
				case 3: return new System.Text.UnicodeEncoding(false, false);
				case 4: return new System.Text.UnicodeEncoding(true, false);
				case 5: return new System.Text.UTF32Encoding(false, false);
				case 6: return new System.Text.UTF32Encoding(true, false);
				default: return null;
			}
		}

		/// <summary>
		/// Converts the whole characters of a UTF-16/UTF-32 message (encodings 3-6 of
		/// DetectMessageEncoding) at In[InIndex..] to UTF-8. InSize: octets available in, octets
		/// taken out (a split character stays). OutSize 0 or a short Out only asks for the size.
		/// Other encodings are copied as they are.
		/// </summary>
		public static void UnicodeMessageToUtf8(int Encoding, byte[] In, int InIndex, ref int InSize, byte[] Out, int OutIndex, ref int OutSize)
		{
			System.Text.Encoding Enc = TextEncoding(Encoding);
			int Take = InSize;
			byte[] Utf8;
			if (Enc == null)
				Utf8 = SBUtils.__Global.CloneArray(In, InIndex, Take);
			else
			{
				int W = BytesInEncoding(Encoding);
				Take -= Take % W;
				// A high surrogate at the end waits for its pair.
				if ((W == 2) && (Take >= 2))
				{
					int Last = Encoding == 3 ? (In[InIndex + Take - 2] | (In[InIndex + Take - 1] << 8)) : ((In[InIndex + Take - 2] << 8) | In[InIndex + Take - 1]);
					if ((Last >= 0xD800) && (Last <= 0xDBFF))
						Take -= 2;
				}
				Utf8 = System.Text.Encoding.UTF8.GetBytes(Enc.GetString(In, InIndex, Take));
			}
			InSize = Take;
			if ((OutSize == 0) || (Out == null) || (Out.Length - OutIndex < Utf8.Length))
			{
				OutSize = Utf8.Length;
				return;
			}
			Array.Copy(Utf8, 0, Out, OutIndex, Utf8.Length);
			OutSize = Utf8.Length;
		}

		/// <summary>
		/// Octets that Size octets of UTF-8 text (converted by UnicodeMessageToUtf8) took in the
		/// message's own encoding.
		/// </summary>
		public static int SizeOfMessageInEncoding(int Encoding, byte[] Buffer, int Index, int Size)
		{
			System.Text.Encoding Enc = TextEncoding(Encoding);
			if (Enc == null)
				return Size;
			return Enc.GetByteCount(System.Text.Encoding.UTF8.GetString(Buffer, Index, Size));
		}

		private static readonly string[] HashNames = { "", "MD5", "SHA1", "RIPEMD160", "", "", "", "", "SHA256", "SHA384", "SHA512", "SHA224", "SHA3-256", "", "SHA3-512" };

		/// <summary>Name of an OpenPGP hash id in an armour "Hash:" header (RFC 4880, 7).</summary>
		public static string HashAlg2Str(int Algorithm)
		{
			if ((Algorithm > 0) && (Algorithm < HashNames.Length) && (HashNames[Algorithm].Length > 0))
				return HashNames[Algorithm];
			return "";
		}

		/// <summary>OpenPGP hash id of a "Hash:" header name; -1 for an unknown name.</summary>
		public static int Str2HashAlg(string Name)
		{
			string N = (Name ?? "").Trim().ToUpperInvariant();
			for (int i = 1; i < HashNames.Length; i++)
				if ((HashNames[i].Length > 0) && (HashNames[i] == N))
					return i;
			return -1;
		}
	}
}

namespace SBPGPStreams
{
	// Armour body (RFC 4880, 6.2): base64 lines, an optional "=" line with the CRC-24 of the data,
	// then the tail line, which state 4 of ProcessBlock reads.
	public partial class TElPGPDearmoringStream
	{
		private void DecodedOut(byte[] Data, int Size)
		{
			if (Size <= 0)
				return;
			FCRC = SBPGPUtils.__Global.CRC24(Data, 0, Size, FCRC);
			WriteToOutput(Data, 0, Size);
		}

		private void DecodeBody(List<byte> Chars)
		{
			if (Chars.Count == 0)
				return;
			byte[] In = Chars.ToArray();
			Chars.Clear();
			byte[] Out = null;
			int OutSize = 0;
			if (!SBEncoding.__Global.B64Decode(ref FContext, In, 0, In.Length, ref Out, 0, ref OutSize))
				throw new EElPGPDearmoringStreamException("Invalid armoured data");
			DecodedOut(Out, OutSize);
		}

		private void FinishBody(List<byte> Chars)
		{
			DecodeBody(Chars);
			byte[] Out = null;
			int OutSize = 0;
			if (!SBEncoding.__Global.B64FinalizeDecoding(ref FContext, ref Out, 0, ref OutSize))
				throw new EElPGPDearmoringStreamException("Invalid armoured data");
			DecodedOut(Out, OutSize);
		}

		private void CheckCRC()
		{
			int Len = FSpool == null ? 0 : FSpool.Length;
			TSBBase64Context Ctx = new TSBBase64Context();
			SBEncoding.__Global.B64InitializeDecoding(ref Ctx);
			byte[] Out = null;
			int OutSize = 0;
			if ((Len != 4) || !SBEncoding.__Global.B64Decode(ref Ctx, FSpool, 0, 4, ref Out, 0, ref OutSize) || (OutSize != 3))
				throw new EElPGPInvalidCRCException("Invalid CRC line");
			uint Crc = ((uint)Out[0] << 16) | ((uint)Out[1] << 8) | Out[2];
			if (Crc != (FCRC & 0xFFFFFF))
				throw new EElPGPInvalidCRCException("CRC mismatch");
			SBUtils.__Global.SetLength(ref FSpool, 0);
		}

		protected internal void hae(byte[] Buffer, int Index, int Size)
		{
			List<byte> Chars = new List<byte>();
			for (int i = Index; i < Index + Size; i++)
			{
				byte C = Buffer[i];
				bool Eol = (C == 13) || (C == 10);
				bool White = Eol || (C == 32) || (C == 9);
				if (FState == 2)
				{
					bool LineStart = (FLastChar == 0) || (FLastChar == 13) || (FLastChar == 10);
					if (!White && LineStart && ((C == '=') || (C == '-')))
					{
						FinishBody(Chars);
						SBUtils.__Global.SetLength(ref FSpool, 0);
						if (C == '=')
						{
							FState = 3;
							FLastChar = C;
							continue;
						}
						FState = 4;
						FProcessedLength += (i - Index) * FASCIICharSize;
						ProcessBlock(Buffer, i, Index + Size - i);
						return;
					}
					if (!White)
						Chars.Add(C);
					FLastChar = C;
				}
				else if (FState == 3)
				{
					if (C == '-')
					{
						CheckCRC();
						FState = 4;
						FProcessedLength += (i - Index) * FASCIICharSize;
						ProcessBlock(Buffer, i, Index + Size - i);
						return;
					}
					if (!White)
					{
						int L = FSpool == null ? 0 : FSpool.Length;
						if (L >= 4)
							throw new EElPGPInvalidCRCException("Invalid CRC line");
						SBUtils.__Global.SetLength(ref FSpool, L + 1);
						FSpool[L] = C;
					}
					FLastChar = C;
				}
			}
			if (FState == 2)
				DecodeBody(Chars);
			FProcessedLength += Size * FASCIICharSize;
		}
	}
}

namespace SBPGPStreams
{
	using SBPGPEntities;
	using SBPGPKeys;

	// Session key choice of the decrypting stream (RFC 4880, 5.1 and 5.3): public-key packets first,
	// with the keyring's secret keys (passphrases asked through OnKeyPassphrase), then passphrase
	// packets (OnPassphrase); a candidate is taken once the quick check of the encrypted data's prefix
	// agrees.
	public partial class TElPGPDecryptingStream
	{
		protected internal SBLists.TSBDisposableObjectList FPKESKEntities;
		protected internal SBLists.TSBDisposableObjectList FSKESKEntities;

		private bool KeyOpened(TElPGPCustomSecretKey Key)
		{
			if (Key.PassphraseValid())
				return true;
			if (FOnKeyPassphrase == null)
				return false;
			while (true)
			{
				string Pass = "";
				bool Cancel = false;
				FOnKeyPassphrase(this, Key, ref Pass, ref Cancel);
				// A passphrase given together with Cancel is still tried, once; Cancel only stops
				// further requests (the reader answers its KeyPassphrase property this way).
				if (Cancel && string.IsNullOrEmpty(Pass))
					return false;
				Key.Passphrase = Pass;
				if (Key.PassphraseValid())
					return true;
				if (Cancel)
					return false;
			}
		}

		private bool TrySessionKeyBlock(byte[] Block)
		{
			// Algorithm octet, key, 2-octet sum of the key octets.
			int Len = Block == null ? 0 : Block.Length;
			if (Len < 4)
				return false;
			int Alg = Block[0];
			int KeyLen = SBPGPUtils.__Global.SKGetKeySize(Alg);
			if ((KeyLen == 0) || (KeyLen != Len - 3))
				return false;
			int Sum = 0;
			for (int i = 1; i <= KeyLen; i++)
				Sum += Block[i];
			if ((((Sum >> 8) & 0xFF) != Block[Len - 2]) || ((Sum & 0xFF) != Block[Len - 1]))
				return false;
			return TryKey(Alg, SBUtils.__Global.CloneArray(Block, 1, KeyLen));
		}

		private bool TryKey(int Alg, byte[] Key)
		{
			if (!SetupDecryption(Alg, Key))
				return false;
			FAlgorithm = Alg;
			if (FOnDecryptionStart != null)
				FOnDecryptionStart(this);
			return true;
		}

		private bool TryPublicKeyPacket(TElPGPPublicKeyEncryptedSessionKeyEntity Pkesk)
		{
			if (FKeyring == null)
				return false;
			bool AnyKey = IsZeroKeyID(Pkesk.KeyID);
			for (int i = 0; i < FKeyring.SecretCount; i++)
			{
				TElPGPSecretKey Primary = FKeyring.get_SecretKeys(i);
				for (int j = -1; j < Primary.SubkeyCount; j++)
				{
					TElPGPCustomSecretKey Key = j < 0 ? (TElPGPCustomSecretKey)Primary : Primary[j];
					if ((Key == null) || (Key.PublicKeyAlgorithm != Pkesk.PublicKeyAlgorithm))
						continue;
					if (!AnyKey && !SBPGPUtils.__Global.CompareKeyID(Key.KeyID(), Pkesk.KeyID))
						continue;
					if (!KeyOpened(Key))
						continue;
					byte[] Block;
					try
					{
						Block = Key.Decrypt(Pkesk.EncryptedKey);
					}
					catch (SBPGPExceptions.EElPGPException)
					{
						continue;
					}
					if (TrySessionKeyBlock(Block))
						return true;
				}
			}
			return false;
		}

		private bool TryPassphrasePacket(TElPGPSymmetricKeyEncryptedSessionKeyEntity Skesk)
		{
			if (FOnPassphrase == null)
				return false;
			int SkAlg = Skesk.SymmetricAlgorithm;
			int KeyLen = SBPGPUtils.__Global.SKGetKeySize(SkAlg);
			if (KeyLen == 0)
				return false;
			while (true)
			{
				string Pass = "";
				bool Cancel = false;
				FOnPassphrase(this, ref Pass, ref Cancel);
				// As in KeyOpened, a passphrase given together with Cancel is tried once.
				if (Cancel && string.IsNullOrEmpty(Pass))
					return false;
				byte[] Derived = Skesk.S2K.GetSymmetricKey(Pass, KeyLen);
				bool Ok;
				int EncLen = Skesk.EncryptedKey == null ? 0 : Skesk.EncryptedKey.Length;
				if (EncLen == 0)
					Ok = TryKey(SkAlg, Derived);
				else
				{
					byte[] Dec = DecryptSessionKey(SkAlg, Skesk.EncryptedKey, Derived);
					Ok = (Dec != null) && (Dec.Length > 1) && (SBPGPUtils.__Global.SKGetKeySize(Dec[0]) == Dec.Length - 1)
						&& TryKey(Dec[0], SBUtils.__Global.CloneArray(Dec, 1, Dec.Length - 1));
				}
				if (Ok)
				{
					switch (Skesk.S2K.S2KType)
					{
						case 0: FProtection = SBPGPConstants.TSBPGPProtectionType.ptLow; break;
						case 1: FProtection = SBPGPConstants.TSBPGPProtectionType.ptNormal; break;
						default: FProtection = SBPGPConstants.TSBPGPProtectionType.ptHigh; break;
					}
					return true;
				}
				if (Cancel)
					return false;
			}
		}

		protected internal bool SelectSessionKey()
		{
			for (int i = 0; i < FPKESKEntities.Count; i++)
				if (TryPublicKeyPacket(FPKESKEntities[i] as TElPGPPublicKeyEncryptedSessionKeyEntity))
					return true;
			for (int i = 0; i < FSKESKEntities.Count; i++)
				if (TryPassphrasePacket(FSKESKEntities[i] as TElPGPSymmetricKeyEncryptedSessionKeyEntity))
					return true;
			return false;
		}
	}
}
