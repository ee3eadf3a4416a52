namespace SBGOSTCommon
{
	public partial class TElGOSTBase
	{
		/// <summary>
		/// Reads a word least significant byte first, the inverse of UIntToBufImpl.
		/// </summary>
		protected internal static uint hvj(TElGOSTBase.MetaClass Meta, byte[] InBuf, int In_StartIdx)
		{
			return (uint)InBuf[In_StartIdx] | ((uint)InBuf[In_StartIdx + 1] << 8) | ((uint)InBuf[In_StartIdx + 2] << 16) | ((uint)InBuf[In_StartIdx + 3] << 24);
		}

		/// <summary>
		/// One table entry: the two S-box outputs for an input byte placed at bit Shift, with the
		/// 11-bit left rotation of the round function already applied, so F only ORs lookups.
		/// </summary>
		private static uint hvt(ref TableState TV, byte Hi, byte Lo, int Shift)
		{
			TV.X = (uint)((Hi << 4) | Lo) << Shift;
			return (TV.X << 11) | (TV.X >> 21);
		}
	}
}
