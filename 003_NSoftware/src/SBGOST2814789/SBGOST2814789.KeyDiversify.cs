using SBGOSTCommon;

namespace SBGOST2814789
{
	public partial class __Global
	{
		/// <summary>
		/// CryptoPro KEK diversification (RFC 4357, 6.5): eight rounds; in round i the key words whose bit in
		/// UKM byte i is set are summed into the first half of an IV, the others into the second, and the key is
		/// CFB-encrypted under itself with that IV. Needs an 8-byte UKM and a 32-byte KEK (else false, size 0);
		/// a key buffer under 32 bytes gives false with the size needed.
		/// </summary>
		public static bool KeyDiversifyCryptoPro(byte[] UKM, byte[] KEK, ref byte[] Key, ref int KeySize)
		{
			if (UKM == null || UKM.Length != 8 || KEK == null || KEK.Length != 32)
			{
				KeySize = 0;
				return false;
			}
			if (KeySize < 32 || Key == null || Key.Length < 32)
			{
				KeySize = 32;
				return false;
			}
			byte[] K = (byte[])KEK.Clone();
			byte[] S = new byte[8];
			TElGOST Gost = new TElGOST();
			try
			{
				for (int i = 0; i < 8; i++)
				{
					uint S1 = 0, S2 = 0;
					for (int j = 0; j < 8; j++)
					{
						uint k = TElGOSTBase.MetaClass.Instance.Buf_to_UInt(K, j * 4);
						if (((UKM[i] >> j) & 1) != 0)
							S1 += k;
						else
							S2 += k;
					}
					TElGOSTBase.MetaClass.Instance.UInt_To_Buf(S1, ref S, 0);
					TElGOSTBase.MetaClass.Instance.UInt_To_Buf(S2, ref S, 4);
					Gost.Key = K;
					byte[] Next = new byte[32];
					byte[] Gamma = new byte[8];
					for (int b = 0; b < 32; b += 8)
					{
						Gost.ECB_Block(S, 0, ref Gamma, 0, true);
						for (int n = 0; n < 8; n++)
						{
							Next[b + n] = (byte)(K[b + n] ^ Gamma[n]);
							S[n] = Next[b + n];
						}
					}
					K = Next;
				}
			}
			finally
			{
				Gost.Destroy();
			}
			System.Array.Copy(K, 0, Key, 0, 32);
			KeySize = 32;
			return true;
		}
	}
}
