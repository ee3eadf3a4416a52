using System;
using System.Collections.Generic;
using SBASN1Tree;

namespace SBMSKeyBlob
{
	/// <summary>
	/// Conversion between Microsoft CryptoAPI key blobs (PRIVATEKEYBLOB / PUBLICKEYBLOB, RSA and
	/// DSS, little-endian) and DER keys: PKCS#1 RSAPrivateKey / RSAPublicKey for RSA and
	/// SEQUENCE { 0, p, q, g, y, x } for DSS. Blob type 1 is RSA, 2 is DSS.
	/// </summary>
	public class __Global
	{
		public const int SB_MSKEYBLOB_ERROR_INVALID_FORMAT = 7169;
		public const int SB_MSKEYBLOB_ERROR_UNSUPPORTED_BLOB_TYPE = 7170;
		public const int SB_MSKEYBLOB_ERROR_UNSUPPORTED_VERSION = 7171;
		public const int SB_MSKEYBLOB_ERROR_UNSUPPORTED_ALGORITHM = 7172;
		public const int SB_MSKEYBLOB_ERROR_NO_PRIVATE_KEY = 7173;
		public const int SB_MSKEYBLOB_ERROR_BUFFER_TOO_SMALL = 7174;

		public const int SB_KEY_BLOB_RSA = 1;
		public const int SB_KEY_BLOB_DSS = 2;

		private const byte PUBLICKEYBLOB = 6;
		private const byte PRIVATEKEYBLOB = 7;
		private const uint CALG_RSA_KEYX = 0xA400;
		private const uint CALG_RSA_SIGN = 0x2400;
		private const uint CALG_DSS_SIGN = 0x2200;
		private const uint MAGIC_RSA1 = 0x31415352;
		private const uint MAGIC_RSA2 = 0x32415352;
		private const uint MAGIC_DSS1 = 0x31535344;
		private const uint MAGIC_DSS2 = 0x32535344;

		/// <summary>
		/// Converts a private key blob into the DER key. When OutSize is too small it is set to the
		/// length needed and SB_MSKEYBLOB_ERROR_BUFFER_TOO_SMALL is returned.
		/// </summary>
		public static int ParseMSKeyBlob(byte[] Blob, ref byte[] OutBuffer, ref int OutSize, out int BlobType)
		{
			BlobType = 0;
			if (Blob == null || Blob.Length < 16)
				return SB_MSKEYBLOB_ERROR_INVALID_FORMAT;
			if (Blob[0] != PRIVATEKEYBLOB)
				return Blob[0] == PUBLICKEYBLOB ? SB_MSKEYBLOB_ERROR_NO_PRIVATE_KEY : SB_MSKEYBLOB_ERROR_UNSUPPORTED_BLOB_TYPE;
			if (Blob[1] != 2)
				return SB_MSKEYBLOB_ERROR_UNSUPPORTED_VERSION;
			uint Alg = ReadU32(Blob, 4);
			uint Magic = ReadU32(Blob, 8);
			int BitLen = (int)ReadU32(Blob, 12);
			byte[] Der;
			if ((Alg == CALG_RSA_KEYX || Alg == CALG_RSA_SIGN) && Magic == MAGIC_RSA2)
			{
				int B = (BitLen + 7) / 8, H = (BitLen + 15) / 16;
				int Pos = 20;
				if (Blob.Length < Pos + B * 2 + H * 5)
					return SB_MSKEYBLOB_ERROR_INVALID_FORMAT;
				byte[] E = new byte[4];
				Array.Copy(Blob, 16, E, 0, 4);
				Array.Reverse(E);
				byte[] N = TakeLE(Blob, ref Pos, B), P = TakeLE(Blob, ref Pos, H), Q = TakeLE(Blob, ref Pos, H),
					DP = TakeLE(Blob, ref Pos, H), DQ = TakeLE(Blob, ref Pos, H), QI = TakeLE(Blob, ref Pos, H), D = TakeLE(Blob, ref Pos, B);
				Der = SBASN1.__Global.WriteArraySequence(new byte[][] { SBASN1.__Global.WriteInteger(0), Int(N), Int(E), Int(D), Int(P), Int(Q), Int(DP), Int(DQ), Int(QI) });
				BlobType = SB_KEY_BLOB_RSA;
			}
			else if (Alg == CALG_DSS_SIGN && Magic == MAGIC_DSS2)
			{
				int B = (BitLen + 7) / 8;
				int Pos = 16;
				if (Blob.Length < Pos + B * 2 + 40)
					return SB_MSKEYBLOB_ERROR_INVALID_FORMAT;
				byte[] P = TakeLE(Blob, ref Pos, B), Q = TakeLE(Blob, ref Pos, 20), G = TakeLE(Blob, ref Pos, B), X = TakeLE(Blob, ref Pos, 20);
				byte[] Y = System.Numerics.BigInteger.ModPow(ToBig(G), ToBig(X), ToBig(P)).ToByteArray(true, true);
				Der = SBASN1.__Global.WriteArraySequence(new byte[][] { SBASN1.__Global.WriteInteger(0), Int(P), Int(Q), Int(G), Int(Y), Int(X) });
				BlobType = SB_KEY_BLOB_DSS;
			}
			else
				return SB_MSKEYBLOB_ERROR_UNSUPPORTED_ALGORITHM;
			return Output(Der, ref OutBuffer, 0, ref OutSize) ? 0 : SB_MSKEYBLOB_ERROR_BUFFER_TOO_SMALL;
		}

		/// <summary>
		/// Converts a DER private key (type 1 RSA, 2 DSS) into a PRIVATEKEYBLOB. Returns false, with
		/// Size set to the length needed, when Size is too small or the key does not parse (Size 0).
		/// </summary>
		public static bool WriteMSKeyBlob(byte[] Key, ref byte[] Buffer, ref int Size, int BlobType)
		{
			List<byte[]> F = ReadIntegers(Key);
			List<byte> Blob = new List<byte>();
			if (BlobType == SB_KEY_BLOB_RSA && F != null && F.Count >= 9)
			{
				int BitLen = BitLength(F[1]);
				int B = (BitLen + 7) / 8, H = (BitLen + 15) / 16;
				Header(Blob, PRIVATEKEYBLOB, CALG_RSA_KEYX, MAGIC_RSA2, BitLen);
				AddLE(Blob, F[2], 4);
				AddLE(Blob, F[1], B);
				AddLE(Blob, F[4], H);
				AddLE(Blob, F[5], H);
				AddLE(Blob, F[6], H);
				AddLE(Blob, F[7], H);
				AddLE(Blob, F[8], H);
				AddLE(Blob, F[3], B);
			}
			else if (BlobType == SB_KEY_BLOB_DSS && F != null && F.Count >= 6)
			{
				int BitLen = BitLength(F[1]);
				int B = (BitLen + 7) / 8;
				Header(Blob, PRIVATEKEYBLOB, CALG_DSS_SIGN, MAGIC_DSS2, BitLen);
				AddLE(Blob, F[1], B);
				AddLE(Blob, F[2], 20);
				AddLE(Blob, F[3], B);
				AddLE(Blob, F[5], 20);
				AddSeed(Blob);
			}
			else
			{
				Size = 0;
				return false;
			}
			return Output(Blob.ToArray(), ref Buffer, 0, ref Size);
		}

		/// <summary>
		/// Converts a DER RSAPublicKey (type 1) into a PUBLICKEYBLOB written at Index.
		/// </summary>
		public static bool WriteMSPublicKeyBlob(byte[] Key, int KeyIndex, int KeyLen, ref byte[] Buffer, int Index, ref int Size, int BlobType)
		{
			List<byte[]> F = ReadIntegers(SBUtils.__Global.CloneArray(Key, KeyIndex, KeyLen));
			if (BlobType != SB_KEY_BLOB_RSA || F == null || F.Count < 2)
			{
				Size = 0;
				return false;
			}
			int BitLen = BitLength(F[0]);
			List<byte> Blob = new List<byte>();
			Header(Blob, PUBLICKEYBLOB, CALG_RSA_KEYX, MAGIC_RSA1, BitLen);
			AddLE(Blob, F[1], 4);
			AddLE(Blob, F[0], (BitLen + 7) / 8);
			return Output(Blob.ToArray(), ref Buffer, Index, ref Size);
		}

		/// <summary>
		/// Writes a DSS PUBLICKEYBLOB from the big-endian P, Q, G and Y at Index.
		/// </summary>
		public static bool WriteMSDSSPublicKeyBlob(byte[] P, byte[] Q, byte[] G, byte[] Y, ref byte[] Buffer, int Index, ref int Size)
		{
			int BitLen = BitLength(P);
			int B = (BitLen + 7) / 8;
			List<byte> Blob = new List<byte>();
			Header(Blob, PUBLICKEYBLOB, CALG_DSS_SIGN, MAGIC_DSS1, BitLen);
			AddLE(Blob, P, B);
			AddLE(Blob, Q, 20);
			AddLE(Blob, G, B);
			AddLE(Blob, Y, B);
			AddSeed(Blob);
			return Output(Blob.ToArray(), ref Buffer, Index, ref Size);
		}

		private static bool Output(byte[] Data, ref byte[] Buffer, int Index, ref int Size)
		{
			if (Size < Data.Length)
			{
				Size = Data.Length;
				return false;
			}
			if (Buffer == null || Buffer.Length < Index + Data.Length)
				SBUtils.__Global.SetLength(ref Buffer, Index + Data.Length);
			Array.Copy(Data, 0, Buffer, Index, Data.Length);
			Size = Data.Length;
			return true;
		}

		private static void Header(List<byte> Blob, byte Type, uint Alg, uint Magic, int BitLen)
		{
			Blob.Add(Type);
			Blob.Add(2);
			Blob.Add(0);
			Blob.Add(0);
			Blob.AddRange(BitConverter.GetBytes(Alg));
			Blob.AddRange(BitConverter.GetBytes(Magic));
			Blob.AddRange(BitConverter.GetBytes((uint)BitLen));
		}

		/// <summary>
		/// DSSSEED with counter 0xFFFFFFFF, meaning no seed is given.
		/// </summary>
		private static void AddSeed(List<byte> Blob)
		{
			for (int i = 0; i < 4; i++)
				Blob.Add(0xFF);
			for (int i = 0; i < 20; i++)
				Blob.Add(0);
		}

		/// <summary>
		/// Appends a big-endian unsigned number as Len little-endian bytes.
		/// </summary>
		private static void AddLE(List<byte> Blob, byte[] BigEndian, int Len)
		{
			byte[] V = Strip(BigEndian);
			for (int i = 0; i < Len; i++)
				Blob.Add(i < V.Length ? V[V.Length - 1 - i] : (byte)0);
		}

		private static byte[] TakeLE(byte[] Blob, ref int Pos, int Len)
		{
			byte[] R = new byte[Len];
			Array.Copy(Blob, Pos, R, 0, Len);
			Array.Reverse(R);
			Pos += Len;
			return R;
		}

		private static byte[] Strip(byte[] V)
		{
			int i = 0;
			while (V != null && i < V.Length - 1 && V[i] == 0)
				i++;
			return V == null ? new byte[0] : SBUtils.__Global.CloneArray(V, i, V.Length - i);
		}

		private static int BitLength(byte[] V)
		{
			byte[] S = Strip(V);
			if (S.Length == 0 || (S.Length == 1 && S[0] == 0))
				return 0;
			int Bits = (S.Length - 1) * 8;
			for (int b = S[0]; b != 0; b >>= 1)
				Bits++;
			return Bits;
		}

		private static System.Numerics.BigInteger ToBig(byte[] V)
		{
			return new System.Numerics.BigInteger(V, true, true);
		}

		private static byte[] Int(byte[] V)
		{
			return SBASN1.__Global.WriteInteger(V);
		}

		/// <summary>
		/// The INTEGER contents of a DER SEQUENCE of INTEGERs, or null.
		/// </summary>
		private static List<byte[]> ReadIntegers(byte[] Der)
		{
			TElASN1ConstrainedTag T = TElASN1ConstrainedTag.CreateInstance();
			try
			{
				if (Der == null || !T.LoadFromBuffer(Der) || T.Count != 1 || !T.GetField(0).CheckType(0x30, true))
					return null;
				TElASN1ConstrainedTag Seq = (TElASN1ConstrainedTag)T.GetField(0);
				List<byte[]> Result = new List<byte[]>();
				for (int i = 0; i < Seq.Count; i++)
				{
					if (!Seq.GetField(i).CheckType(0x02, false))
						return null;
					Result.Add(((TElASN1SimpleTag)Seq.GetField(i)).Content);
				}
				return Result;
			}
			finally
			{
				T.Free();
			}
		}

		private static uint ReadU32(byte[] B, int Pos)
		{
			return BitConverter.ToUInt32(B, Pos);
		}
	}

	public class Unit : __Global
	{
	}
}
