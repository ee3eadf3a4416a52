/*
 * Holds settings shared across the whole process for SBArcBase: TSBArcReplaceMode aliases, a
 * message string, a tick counter, and a switch for UTC time in new entries that is read and
 * written through accessors.
 */
namespace SBArcBase
{
	public class __Global
	{
		public const TSBArcReplaceMode armAlways = TSBArcReplaceMode.armAlways;
		public const TSBArcReplaceMode armNever = TSBArcReplaceMode.armNever;
		public const TSBArcReplaceMode armNewer = TSBArcReplaceMode.armNewer;
		public const TSBArcReplaceMode armReportError = TSBArcReplaceMode.armReportError;
		internal const string SNoOutputHandler = "No output handler";
		/// <summary>
		/// Starts at 0 and is only ever incremented by TickCounter; it is never reset.
		/// </summary>
		internal static long G_TickCounter = 0;

		public static void TickCounter()
		{
			G_TickCounter++;
		}

		/// <summary>
		/// Defaults to true. Because the field is static, a change affects every caller in the
		/// process.
		/// </summary>
		internal static bool UseUTCTimeInNewEntries = true;

		public static bool GetUseUTCTimeInNewEntries()
		{
			bool result;
			result = UseUTCTimeInNewEntries;
			return result;
		}

		public static void SetUseUTCTimeInNewEntries(bool value)
		{
			UseUTCTimeInNewEntries = value;
		}
	}
}
