/*
 * Holds one static field, Header, typed as a PowerPoint record header.
 */
using SBOfficeCommon;
namespace SBOfficeBinaryCore
{
	internal static class TElOfficeArtRecordHeader
	{
		public static TElOfficePowerPointRecordHeader Header;
	}
}
