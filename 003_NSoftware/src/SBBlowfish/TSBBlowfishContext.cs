/*
 * Blowfish cipher state: 18 subkeys P0 to P17 and four S-boxes. Call Initialize first, since a
 * default struct leaves the S-box arrays null.
 */
namespace SBBlowfish
{
	public struct TSBBlowfishContext
	{
		public uint P0;
		public uint P1;
		public uint P2;
		public uint P3;
		public uint P4;
		public uint P5;
		public uint P6;
		public uint P7;
		public uint P8;
		public uint P9;
		public uint P10;
		public uint P11;
		public uint P12;
		public uint P13;
		public uint P14;
		public uint P15;
		public uint P16;
		public uint P17;

		public uint[/* TSBUInt32Array */] S0, S1, S2, S3;

		public void Initialize()
		{
			S0 = new uint[256];
			S1 = new uint[256];
			S2 = new uint[256];
			S3 = new uint[256];
		}
	}
}
