using System;

namespace SBPGPUtils
{
	public partial class __Global
	{
		/// <summary>
		/// Passphrase octets for S2K hashing: UTF-8 (RFC 4880, 3.7 and 13.3.1); null gives none.
		/// </summary>
		public static byte[] EncodePassword(string Passphrase)
		{
			if (Passphrase == null)
				return new byte[0];
			return System.Text.Encoding.UTF8.GetBytes(Passphrase);
		}
	}
}

namespace SBPGPUtils
{
	public partial class __Global
	{
		/// <summary>
		/// Cipher block size in octets of an OpenPGP symmetric algorithm id (RFC 4880, 9.2; RFC 5581
		/// Camellia); 0 for plaintext and unknown ids.
		/// </summary>
		public static int SKGetBlockSize(int Algorithm)
		{
			switch (Algorithm)
			{
				case 1: case 2: case 3: case 4:
					return 8;
				case 7: case 8: case 9: case 10: case 11: case 12: case 13:
					return 16;
				default:
					return 0;
			}
		}
	}
}

namespace SBPGPUtils
{
	using SBSymmetricCrypto;
	using SBCryptoProv;
	using SBCryptoProvBuiltIn;

	public partial class __Global
	{
		/// <summary>
		/// Key length in octets of an OpenPGP symmetric algorithm id (RFC 4880, 9.2; RFC 5581); 0 for
		/// plaintext and unknown ids.
		/// </summary>
		public static int SKGetKeySize(int Algorithm)
		{
			switch (Algorithm)
			{
				case 1: case 3: case 4: case 7: case 11:
					return 16;
				case 2: case 8: case 12:
					return 24;
				case 9: case 10: case 13:
					return 32;
				default:
					return 0;
			}
		}

		/// <summary>
		/// The library's cipher id of an OpenPGP symmetric algorithm id; 0 when it has none.
		/// </summary>
		public static int SKToLibraryAlgorithm(int Algorithm)
		{
			switch (Algorithm)
			{
				case 1: return 28692; // IDEA (the built-in factory's id)
				case 2: return SBConstants.__Global.SB_ALGORITHM_CNT_3DES;
				case 3: return SBConstants.__Global.SB_ALGORITHM_CNT_CAST128;
				case 4: return SBConstants.__Global.SB_ALGORITHM_CNT_BLOWFISH;
				case 7: return SBConstants.__Global.SB_ALGORITHM_CNT_AES128;
				case 8: return SBConstants.__Global.SB_ALGORITHM_CNT_AES192;
				case 9: return SBConstants.__Global.SB_ALGORITHM_CNT_AES256;
				case 10: return SBConstants.__Global.SB_ALGORITHM_CNT_TWOFISH256;
				case 11: return SBConstants.__Global.SB_ALGORITHM_CNT_CAMELLIA128;
				case 12: return SBConstants.__Global.SB_ALGORITHM_CNT_CAMELLIA192;
				case 13: return SBConstants.__Global.SB_ALGORITHM_CNT_CAMELLIA256;
				default: return 0;
			}
		}

		/// <summary>
		/// CRC-24 of RFC 4880, 6.1 (generator 0x864CFB), continued from Crc over Size octets; the
		/// caller starts from 0xB704CE.
		/// </summary>
		public static uint CRC24(byte[] Buffer, int Index, int Size, uint Crc)
		{
			for (int i = 0; i < Size; i++)
			{
				Crc ^= (uint)Buffer[Index + i] << 16;
				for (int b = 0; b < 8; b++)
				{
					Crc <<= 1;
					if ((Crc & 0x1000000) != 0)
						Crc ^= 0x864CFB;
				}
			}
			return Crc & 0xFFFFFF;
		}

		/// <summary>
		/// Makes Crypto an OpenPGP CFB cipher (RFC 4880, 13.9: full-block feedback) of the OpenPGP
		/// symmetric algorithm with Key and IV; Crypto is null when the algorithm is unknown or the
		/// library lacks it. Encrypt/Decrypt and the Update calls work octet by octet; a new IV takes
		/// effect at the next Initialize call.
		/// </summary>
		public static void SymmetricInitialize(int Algorithm, ref TElSymmetricCrypto Crypto, byte[] Key, byte[] IV)
		{
			Crypto = null;
			int Alg = SKToLibraryAlgorithm(Algorithm);
			if ((Alg == 0) || !TElPGPCFBCryptoProvider.Instance.IsAlgorithmSupported(Alg, SBCryptoProv.__Global.SB_SYMENC_MODE_ECB))
				return;
			TElSymmetricKeyMaterial KM = new TElSymmetricKeyMaterial(TElPGPCFBCryptoProvider.Instance);
			KM.Key = SBUtils.__Global.CloneArray(Key);
			KM.IV = SBUtils.__Global.CloneArray(IV);
			Crypto = new TElSymmetricCrypto(Alg, TSBSymmetricCryptoMode.cmCFB8, TElPGPCFBCryptoProvider.Instance);
			Crypto.KeyMaterial = KM;
		}

		public static void SymmetricFinalize(ref TElSymmetricCrypto Crypto)
		{
			if (Crypto == null)
				return;
			object KM = Crypto.KeyMaterial;
			object Obj = Crypto;
			SBUtils.__Global.FreeAndNil(ref Obj);
			Crypto = null;
			SBUtils.__Global.FreeAndNil(ref KM);
		}

		/// <summary>
		/// OpenPGP CFB over the whole Data (no resynchronisation), as used for secret key material
		/// (RFC 4880, 5.5.3) and session keys (5.3).
		/// </summary>
		public static byte[] CFBProcess(int Algorithm, byte[] Key, byte[] IV, byte[] Data, bool Encrypt)
		{
			TElSymmetricCrypto Crypto = null;
			SymmetricInitialize(Algorithm, ref Crypto, Key, IV);
			if (Crypto == null)
				throw new SBPGPExceptions.EElPGPUnsupportedAlgorithmException("Unsupported symmetric algorithm");
			try
			{
				int Size = Data == null ? 0 : Data.Length;
				byte[] Result = new byte[Size];
				if (Size == 0)
					return Result;
				if (Encrypt)
					Crypto.Encrypt(Data, 0, Size, ref Result, 0, ref Size);
				else
					Crypto.Decrypt(Data, 0, Size, ref Result, 0, ref Size);
				return Result;
			}
			finally
			{
				SymmetricFinalize(ref Crypto);
			}
		}
	}

	/// <summary>
	/// The built-in provider with OpenPGP CFB in place of the mode asked for: each context runs the
	/// cipher in ECB (forward direction both ways) and feeds back whole ciphertext blocks, the IV
	/// taken from the key at Init.
	/// </summary>
	internal sealed class TElPGPCFBCryptoProvider : TElBuiltInCryptoProvider
	{
		internal static readonly TElPGPCFBCryptoProvider Instance = new TElPGPCFBCryptoProvider();

		sealed class CfbState
		{
			public byte[] Register;
			public byte[] KeyStream;
			public int Pos;
			public bool Decrypt;
		}

		readonly System.Runtime.CompilerServices.ConditionalWeakTable<TElCustomCryptoContext, CfbState> FStates =
			new System.Runtime.CompilerServices.ConditionalWeakTable<TElCustomCryptoContext, CfbState>();

		TElCustomCryptoContext Start(int Algorithm, TElCustomCryptoKey Key, TElCPParameters Params, bool Decrypt)
		{
			TElCustomCryptoContext Ctx = base.EncryptInit(Algorithm, SBCryptoProv.__Global.SB_SYMENC_MODE_ECB, Key, Params);
			int Bs = Ctx.BlockSize;
			CfbState St = new CfbState();
			St.Register = new byte[Bs];
			byte[] IV = Key.IV;
			if (IV != null)
				Array.Copy(IV, 0, St.Register, 0, Math.Min(Bs, IV.Length));
			St.KeyStream = new byte[Bs];
			St.Pos = Bs;
			St.Decrypt = Decrypt;
			FStates.AddOrUpdate(Ctx, St);
			return Ctx;
		}

		public override TElCustomCryptoContext EncryptInit(int Algorithm, int Mode, TElCustomCryptoKey Key, TElCPParameters Params = null, SBTypes.TSBProgressFunc ProgressFunc = null, object ProgressData = null)
		{
			return Start(Algorithm, Key, Params, false);
		}

		public override TElCustomCryptoContext DecryptInit(int Algorithm, int Mode, TElCustomCryptoKey Key, TElCPParameters Params = null, SBTypes.TSBProgressFunc ProgressFunc = null, object ProgressData = null)
		{
			return Start(Algorithm, Key, Params, true);
		}

		void Process(TElCustomCryptoContext Context, CfbState St, byte[] InBuffer, int InStartIndex, int InSize, ref byte[] OutBuffer, int OutStartIndex, ref int OutSize)
		{
			if ((OutBuffer == null) || (OutSize == 0))
			{
				OutSize = InSize;
				return;
			}
			int Bs = St.Register.Length;
			for (int i = 0; i < InSize; i++)
			{
				if (St.Pos == Bs)
				{
					byte[] Block = (byte[])St.Register.Clone();
					int N = Bs;
					base.EncryptUpdate(Context, St.Register, 0, Bs, ref Block, 0, ref N);
					Array.Copy(Block, 0, St.KeyStream, 0, Bs);
					St.Pos = 0;
				}
				byte In = InBuffer[InStartIndex + i];
				byte Out = (byte)(In ^ St.KeyStream[St.Pos]);
				St.Register[St.Pos++] = St.Decrypt ? In : Out;
				OutBuffer[OutStartIndex + i] = Out;
			}
			OutSize = InSize;
		}

		public override void EncryptUpdate(TElCustomCryptoContext Context, byte[] InBuffer, int InStartIndex, int InSize, ref byte[] OutBuffer, int OutStartIndex, ref int OutSize, TElCPParameters Params = null, SBTypes.TSBProgressFunc ProgressFunc = null, object ProgressData = null)
		{
			CfbState St;
			if (FStates.TryGetValue(Context, out St))
				Process(Context, St, InBuffer, InStartIndex, InSize, ref OutBuffer, OutStartIndex, ref OutSize);
			else
				base.EncryptUpdate(Context, InBuffer, InStartIndex, InSize, ref OutBuffer, OutStartIndex, ref OutSize, Params, ProgressFunc, ProgressData);
		}

		public override void DecryptUpdate(TElCustomCryptoContext Context, byte[] InBuffer, int InStartIndex, int InSize, ref byte[] OutBuffer, int OutStartIndex, ref int OutSize, TElCPParameters Params = null, SBTypes.TSBProgressFunc ProgressFunc = null, object ProgressData = null)
		{
			CfbState St;
			if (FStates.TryGetValue(Context, out St))
				Process(Context, St, InBuffer, InStartIndex, InSize, ref OutBuffer, OutStartIndex, ref OutSize);
			else
				base.DecryptUpdate(Context, InBuffer, InStartIndex, InSize, ref OutBuffer, OutStartIndex, ref OutSize, Params, ProgressFunc, ProgressData);
		}

		public override void EncryptFinal(TElCustomCryptoContext Context, ref byte[] Buffer, int StartIndex, ref int Size, TElCPParameters Params = null, SBTypes.TSBProgressFunc ProgressFunc = null, object ProgressData = null)
		{
			CfbState St;
			if (FStates.TryGetValue(Context, out St))
				Size = 0;
			else
				base.EncryptFinal(Context, ref Buffer, StartIndex, ref Size, Params, ProgressFunc, ProgressData);
		}

		public override void DecryptFinal(TElCustomCryptoContext Context, ref byte[] Buffer, int StartIndex, ref int Size, TElCPParameters Params = null, SBTypes.TSBProgressFunc ProgressFunc = null, object ProgressData = null)
		{
			CfbState St;
			if (FStates.TryGetValue(Context, out St))
				Size = 0;
			else
				base.DecryptFinal(Context, ref Buffer, StartIndex, ref Size, Params, ProgressFunc, ProgressData);
		}
	}
}

namespace SBPGPConstants
{
	/// <summary>
	/// Names the enumeration a class of int constants stands for (PGPConstants.cs).
	/// </summary>
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
	public sealed class EnumTypeNameAttribute : Attribute
	{
		public EnumTypeNameAttribute(string Name)
		{
			this.Name = Name;
		}

		public string Name { get; }
	}
}
