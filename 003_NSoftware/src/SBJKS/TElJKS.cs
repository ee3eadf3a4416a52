using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using SBBaseClasses;
using SBX509;

namespace SBJKS
{
	/// <summary>
	/// A Java key store (JKS, version 2): trusted certificate entries and private key entries with
	/// their certificate chains, protected by the store password (SHA-1 integrity check) and, for
	/// keys, by the key password (the Sun key protector). Private keys are exchanged in the raw
	/// form the certificate class loads and saves (for RSA a PKCS#1 RSAPrivateKey).
	/// </summary>
	public class TElJKS : TSBDisposableBase
	{
		private class Entry
		{
			public bool IsPrivateKey;
			public string Alias = "";
			public long Timestamp;
			public byte[] EncryptedKey;
			public byte[] RawKey;
			public string KeyPassword;
			public List<TElX509Certificate> Certificates = new List<TElX509Certificate>();
		}

		private readonly List<Entry> FEntries = new List<Entry>();
		private static readonly byte[] OID_KEY_PROTECTOR = { 0x2B, 0x06, 0x01, 0x04, 0x01, 0x2A, 0x02, 0x11, 0x01, 0x01 };

		public override void Destroy()
		{
			Clear();
			base.Destroy();
		}

		private void Clear()
		{
			foreach (Entry E in FEntries)
				foreach (TElX509Certificate C in E.Certificates)
					C.Free();
			FEntries.Clear();
		}

		public int Entries_Count { get { return FEntries.Count; } }

		public bool get_IsPrivateKey(int Index) { return FEntries[Index].IsPrivateKey; }

		/// <summary>
		/// Number of certificates held by entry Index.
		/// </summary>
		public int this[int Index] { get { return FEntries[Index].Certificates.Count; } }

		public string GetAlias(int Index) { return FEntries[Index].Alias; }

		public void SetAlias(int Index, string Alias) { FEntries[Index].Alias = Alias ?? ""; }

		public TElX509Certificate GetTrustedCertificate(int Index)
		{
			Entry E = FEntries[Index];
			return E.IsPrivateKey || E.Certificates.Count == 0 ? null : E.Certificates[0];
		}

		public TElX509Certificate GetKeyCertificate(int Index, int CertIndex)
		{
			return FEntries[Index].Certificates[CertIndex];
		}

		/// <summary>
		/// Decrypts the private key of entry Index with Password. Returns false when the password
		/// does not fit or the entry holds no key.
		/// </summary>
		public bool GetPrivateKey(int Index, string Password, ref byte[] Key)
		{
			Entry E = FEntries[Index];
			if (!E.IsPrivateKey)
				return false;
			if (E.RawKey != null)
			{
				Key = SBUtils.__Global.CloneArray(E.RawKey);
				return true;
			}
			byte[] PKI = Unprotect(E.EncryptedKey, Password);
			if (PKI == null)
				return false;
			byte[] Raw = RawKeyFromPKCS8(PKI);
			if (Raw == null)
				return false;
			Key = Raw;
			return true;
		}

		public int AddTrustedCertificate(TElX509Certificate Certificate)
		{
			Entry E = new Entry { Timestamp = Now() };
			E.Certificates.Add(CopyOf(Certificate));
			FEntries.Add(E);
			return FEntries.Count;
		}

		/// <summary>
		/// Adds a key entry for the raw private key, protected with Password on saving; its
		/// certificates follow through AddKeyCertificate.
		/// </summary>
		public int AddPrivateKey(string Password, byte[] Key)
		{
			FEntries.Add(new Entry { IsPrivateKey = true, Timestamp = Now(), RawKey = SBUtils.__Global.CloneArray(Key), KeyPassword = Password ?? "" });
			return FEntries.Count;
		}

		public void AddKeyCertificate(int Index, TElX509Certificate Certificate)
		{
			FEntries[Index].Certificates.Add(CopyOf(Certificate));
		}

		private static TElX509Certificate CopyOf(TElX509Certificate Certificate)
		{
			TElX509Certificate C = new TElX509Certificate((TSBComponentBase)null);
			Certificate.Clone(C, false);
			return C;
		}

		private static long Now()
		{
			return (long)(DateTime.UtcNow - new DateTime(1970, 1, 1)).TotalMilliseconds;
		}

		/// <summary>
		/// Reads a store from the first Size bytes of Buffer; Total gets the bytes used. Returns 0
		/// or an E_JKS_* code (E_JKS_CHECKSUM when Password does not fit the store).
		/// </summary>
		public int LoadFromBuffer(byte[] Buffer, int Size, ref int Total, string Password)
		{
			Clear();
			try
			{
				using (MemoryStream M = new MemoryStream(Buffer, 0, Size, false))
				using (BinaryReader R = new BinaryReader(M))
				{
					if (ReadInt(R) != unchecked((int)0xFEEDFEED))
						return __Global.E_JKS_FORMAT_ERROR;
					int Version = ReadInt(R);
					if (Version != 1 && Version != 2)
						return __Global.E_JKS_VERSION_ERROR;
					int Count = ReadInt(R);
					for (int i = 0; i < Count; i++)
					{
						int Tag = ReadInt(R);
						Entry E = new Entry { Alias = ReadUTF(R), Timestamp = ReadLong(R) };
						if (Tag == 1)
						{
							E.IsPrivateKey = true;
							E.EncryptedKey = R.ReadBytes(ReadInt(R));
							int Chain = ReadInt(R);
							for (int j = 0; j < Chain; j++)
								E.Certificates.Add(ReadCertificate(R, Version));
						}
						else if (Tag == 2)
							E.Certificates.Add(ReadCertificate(R, Version));
						else
							return __Global.E_JKS_FORMAT_ERROR;
						FEntries.Add(E);
					}
					int DataLen = (int)M.Position;
					byte[] Digest = R.ReadBytes(20);
					if (Digest.Length != 20)
						return __Global.E_JKS_READ_ERROR;
					if (!SBUtils.__Global.CompareContent(Digest, StoreDigest(Password, Buffer, DataLen)))
						return __Global.E_JKS_CHECKSUM;
					Total = DataLen + 20;
					return 0;
				}
			}
			catch (EndOfStreamException)
			{
				return __Global.E_JKS_READ_ERROR;
			}
		}

		/// <summary>
		/// Bytes SaveToBuffer needs, 0 when the store cannot be written.
		/// </summary>
		public int GetSaveBufferSize()
		{
			try
			{
				return Serialize("").Length;
			}
			catch (EElJKSError)
			{
				return 0;
			}
		}

		/// <summary>
		/// Writes the store into Buffer (Size bytes available); Written gets the bytes written.
		/// Returns 0, E_JKS_NO_SPACE, or E_JKS_KEY_FORMAT_ERROR for a key without certificate.
		/// </summary>
		public int SaveToBuffer(ref byte[] Buffer, int Size, ref int Written, string Password)
		{
			byte[] Data;
			try
			{
				Data = Serialize(Password);
			}
			catch (EElJKSError E)
			{
				return E.ErrorCode;
			}
			if (Buffer == null || Size < Data.Length || Buffer.Length < Data.Length)
				return __Global.E_JKS_NO_SPACE;
			Array.Copy(Data, 0, Buffer, 0, Data.Length);
			Written = Data.Length;
			return 0;
		}

		private byte[] Serialize(string Password)
		{
			using (MemoryStream M = new MemoryStream())
			{
				WriteInt(M, unchecked((int)0xFEEDFEED));
				WriteInt(M, 2);
				WriteInt(M, FEntries.Count);
				foreach (Entry E in FEntries)
				{
					WriteInt(M, E.IsPrivateKey ? 1 : 2);
					WriteUTF(M, E.Alias);
					WriteLong(M, E.Timestamp);
					if (E.IsPrivateKey)
					{
						byte[] Enc = E.EncryptedKey;
						if (E.RawKey != null)
						{
							if (E.Certificates.Count == 0)
								throw new EElJKSError(__Global.E_JKS_KEY_FORMAT_ERROR, "Key entry without certificate");
							Enc = Protect(PKCS8FromRawKey(E.RawKey, E.Certificates[0]), E.KeyPassword);
						}
						WriteInt(M, Enc.Length);
						M.Write(Enc, 0, Enc.Length);
						WriteInt(M, E.Certificates.Count);
					}
					foreach (TElX509Certificate C in E.Certificates)
					{
						WriteUTF(M, "X.509");
						byte[] Der = SBUtils.__Global.CloneArray(C.CertificateBinary, 0, C.CertificateSize);
						WriteInt(M, Der.Length);
						M.Write(Der, 0, Der.Length);
					}
				}
				byte[] Body = M.ToArray();
				byte[] Digest = StoreDigest(Password, Body, Body.Length);
				M.Write(Digest, 0, Digest.Length);
				return M.ToArray();
			}
		}

		/// <summary>
		/// SHA-1 over the password (UTF-16BE), the phrase "Mighty Aphrodite" and the store data.
		/// </summary>
		private static byte[] StoreDigest(string Password, byte[] Data, int Len)
		{
			using (IncrementalHash H = IncrementalHash.CreateHash(HashAlgorithmName.SHA1))
			{
				H.AppendData(System.Text.Encoding.BigEndianUnicode.GetBytes(Password ?? ""));
				H.AppendData(System.Text.Encoding.UTF8.GetBytes("Mighty Aphrodite"));
				H.AppendData(Data, 0, Len);
				return H.GetHashAndReset();
			}
		}

		/// <summary>
		/// The key protector of the format: salt(20) || key XOR SHA-1 keystream || SHA-1 check,
		/// wrapped in an EncryptedPrivateKeyInfo.
		/// </summary>
		private static byte[] Protect(byte[] Plain, string Password)
		{
			byte[] Pwd = System.Text.Encoding.BigEndianUnicode.GetBytes(Password ?? "");
			byte[] Salt = RandomNumberGenerator.GetBytes(20);
			byte[] Stream = KeyStream(Pwd, Salt, Plain.Length);
			byte[] Data = new byte[20 + Plain.Length + 20];
			Array.Copy(Salt, 0, Data, 0, 20);
			for (int i = 0; i < Plain.Length; i++)
				Data[20 + i] = (byte)(Plain[i] ^ Stream[i]);
			Array.Copy(Check(Pwd, Plain), 0, Data, 20 + Plain.Length, 20);
			return SBASN1.__Global.WriteArraySequence(new byte[][] {
				SBASN1.__Global.WriteArraySequence(new byte[][] { SBASN1.__Global.WriteOID(OID_KEY_PROTECTOR), SBASN1.__Global.WriteNULL() }),
				SBASN1.__Global.WriteOctetString(Data) });
		}

		private static byte[] Unprotect(byte[] EncryptedKeyInfo, string Password)
		{
			SBASN1Tree.TElASN1ConstrainedTag T = SBASN1Tree.TElASN1ConstrainedTag.CreateInstance();
			try
			{
				if (!T.LoadFromBuffer(EncryptedKeyInfo) || T.Count != 1 || !T.GetField(0).CheckType(0x30, true))
					return null;
				SBASN1Tree.TElASN1ConstrainedTag Seq = (SBASN1Tree.TElASN1ConstrainedTag)T.GetField(0);
				if (Seq.Count != 2 || !Seq.GetField(1).CheckType(0x04, false))
					return null;
				byte[] Data = ((SBASN1Tree.TElASN1SimpleTag)Seq.GetField(1)).Content;
				if (Data == null || Data.Length < 40)
					return null;
				byte[] Pwd = System.Text.Encoding.BigEndianUnicode.GetBytes(Password ?? "");
				int Len = Data.Length - 40;
				byte[] Stream = KeyStream(Pwd, SBUtils.__Global.CloneArray(Data, 0, 20), Len);
				byte[] Plain = new byte[Len];
				for (int i = 0; i < Len; i++)
					Plain[i] = (byte)(Data[20 + i] ^ Stream[i]);
				return SBUtils.__Global.CompareContent(Check(Pwd, Plain), SBUtils.__Global.CloneArray(Data, 20 + Len, 20)) ? Plain : null;
			}
			finally
			{
				T.Free();
			}
		}

		private static byte[] KeyStream(byte[] Pwd, byte[] Salt, int Len)
		{
			byte[] Result = new byte[Len];
			byte[] Digest = Salt;
			int Pos = 0;
			using (IncrementalHash H = IncrementalHash.CreateHash(HashAlgorithmName.SHA1))
			{
				while (Pos < Len)
				{
					H.AppendData(Pwd);
					H.AppendData(Digest);
					Digest = H.GetHashAndReset();
					int N = Math.Min(Digest.Length, Len - Pos);
					Array.Copy(Digest, 0, Result, Pos, N);
					Pos += N;
				}
			}
			return Result;
		}

		private static byte[] Check(byte[] Pwd, byte[] Plain)
		{
			using (IncrementalHash H = IncrementalHash.CreateHash(HashAlgorithmName.SHA1))
			{
				H.AppendData(Pwd);
				H.AppendData(Plain);
				return H.GetHashAndReset();
			}
		}

		/// <summary>
		/// PrivateKeyInfo of a raw key, with the algorithm of the certificate's public key.
		/// </summary>
		private static byte[] PKCS8FromRawKey(byte[] Raw, TElX509Certificate Certificate)
		{
			byte[] AlgId = null;
			SBASN1Tree.TElASN1ConstrainedTag T = SBASN1Tree.TElASN1ConstrainedTag.CreateInstance();
			try
			{
				byte[] Spki = Certificate.GetFullPublicKeyInfo();
				if (Spki != null && T.LoadFromBuffer(Spki) && T.Count == 1 && T.GetField(0).CheckType(0x30, true)
					&& ((SBASN1Tree.TElASN1ConstrainedTag)T.GetField(0)).Count == 2)
				{
					SBASN1Tree.TElASN1CustomTag A = ((SBASN1Tree.TElASN1ConstrainedTag)T.GetField(0)).GetField(0);
					int Size = 0;
					A.SaveToBuffer(ref AlgId, ref Size);
					SBUtils.__Global.SetLength(ref AlgId, Size);
					A.SaveToBuffer(ref AlgId, ref Size);
				}
			}
			finally
			{
				T.Free();
			}
			if (AlgId == null)
				throw new EElJKSError(__Global.E_JKS_KEY_FORMAT_ERROR, "Unknown key algorithm");
			return SBASN1.__Global.WriteArraySequence(new byte[][] { SBASN1.__Global.WriteInteger(0), AlgId, SBASN1.__Global.WriteOctetString(Raw) });
		}

		private static byte[] RawKeyFromPKCS8(byte[] PKI)
		{
			SBASN1Tree.TElASN1ConstrainedTag T = SBASN1Tree.TElASN1ConstrainedTag.CreateInstance();
			try
			{
				if (!T.LoadFromBuffer(PKI) || T.Count != 1 || !T.GetField(0).CheckType(0x30, true))
					return null;
				SBASN1Tree.TElASN1ConstrainedTag Seq = (SBASN1Tree.TElASN1ConstrainedTag)T.GetField(0);
				if (Seq.Count < 3 || !Seq.GetField(2).CheckType(0x04, false))
					return null;
				return ((SBASN1Tree.TElASN1SimpleTag)Seq.GetField(2)).Content;
			}
			finally
			{
				T.Free();
			}
		}

		private static TElX509Certificate ReadCertificate(BinaryReader R, int Version)
		{
			if (Version == 2)
				ReadUTF(R);
			byte[] Der = R.ReadBytes(ReadInt(R));
			TElX509Certificate C = new TElX509Certificate((TSBComponentBase)null);
			C.LoadFromBuffer(Der);
			return C;
		}

		private static int ReadInt(BinaryReader R)
		{
			byte[] B = R.ReadBytes(4);
			if (B.Length != 4)
				throw new EndOfStreamException();
			return (B[0] << 24) | (B[1] << 16) | (B[2] << 8) | B[3];
		}

		private static long ReadLong(BinaryReader R)
		{
			return ((long)ReadInt(R) << 32) | (uint)ReadInt(R);
		}

		private static string ReadUTF(BinaryReader R)
		{
			byte[] L = R.ReadBytes(2);
			if (L.Length != 2)
				throw new EndOfStreamException();
			return System.Text.Encoding.UTF8.GetString(R.ReadBytes((L[0] << 8) | L[1]));
		}

		private static void WriteInt(Stream S, int V)
		{
			S.WriteByte((byte)(V >> 24));
			S.WriteByte((byte)(V >> 16));
			S.WriteByte((byte)(V >> 8));
			S.WriteByte((byte)V);
		}

		private static void WriteLong(Stream S, long V)
		{
			WriteInt(S, (int)(V >> 32));
			WriteInt(S, (int)V);
		}

		private static void WriteUTF(Stream S, string V)
		{
			byte[] B = System.Text.Encoding.UTF8.GetBytes(V ?? "");
			S.WriteByte((byte)(B.Length >> 8));
			S.WriteByte((byte)B.Length);
			S.Write(B, 0, B.Length);
		}
	}
}
