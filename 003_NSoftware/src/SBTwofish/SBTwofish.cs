/*
 * Holds per-key cipher tables. Initialize allocates a 40-word expanded key, a 4-word S-box key and
 * four 256-byte S-boxes, leaving KeyLen unchanged.
 */
namespace SBTwofish
{
	public struct TTwofishExpandedKey
	{
		public uint[] ExpandedKey;
		public uint[] SBoxKey;
		public byte[] SBox0;
		public byte[] SBox1;
		public byte[] SBox2;
		public byte[] SBox3;
		public int KeyLen;


		public void Initialize()
		{
			this.ExpandedKey = new uint[40];
			this.SBoxKey = new uint[4];
			this.SBox0 = new byte[256];
			this.SBox1 = new byte[256];
			this.SBox2 = new byte[256];
			this.SBox3 = new byte[256];
		}
	}


	public class Unit : __Global
	{
	}
}
