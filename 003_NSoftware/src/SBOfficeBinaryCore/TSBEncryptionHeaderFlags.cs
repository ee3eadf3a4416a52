/*
 * Holds one shared static unsigned 32-bit field named Value.
 */
using SBOfficeCommon;
namespace SBOfficeBinaryCore
{
	internal static class TSBEncryptionHeaderFlags
	{
		public static uint Value;
	}
}
