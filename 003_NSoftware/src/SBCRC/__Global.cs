namespace SBCRC
{
	/// <summary>
	/// CRC-32 (ISO-HDLC, as zip and gzip use it) and CRC-32C (Castagnoli). The running value goes in
	/// and out finished: start with 0, feed each part with the value of the previous call.
	/// </summary>
	public class __Global
	{
		static readonly uint[] Table = MakeTable(0xEDB88320u);
		static readonly uint[] TableC = MakeTable(0x82F63B78u);

		static uint[] MakeTable(uint Poly)
		{
			uint[] t = new uint[256];
			for (uint i = 0; i < 256; i++)
			{
				uint c = i;
				for (int k = 0; k < 8; k++)
					c = (c & 1) != 0 ? Poly ^ (c >> 1) : c >> 1;
				t[i] = c;
			}
			return t;
		}

		static uint Run(uint[] T, byte[] Buffer, int Index, int Size, uint Crc)
		{
			uint c = ~Crc;
			for (int i = 0; i < Size; i++)
				c = T[(c ^ Buffer[Index + i]) & 0xFF] ^ (c >> 8);
			return ~c;
		}

		public static uint CRC32(byte[] Buffer, int Index, int Size, uint Crc = 0)
		{
			return Run(Table, Buffer, Index, Size, Crc);
		}

		public static uint CRC32C(byte[] Buffer, int Index, int Size, uint Crc = 0)
		{
			return Run(TableC, Buffer, Index, Size, Crc);
		}
	}
}
