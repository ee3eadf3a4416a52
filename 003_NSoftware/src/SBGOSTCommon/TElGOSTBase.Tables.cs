namespace SBGOSTCommon
{
	public partial class TElGOSTBase
	{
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
