namespace SBCommon
{
	/// <summary>The dumper level name the SSH client compares with (no dump).</summary>
	public static class TSBCustomDumperLevel
	{
		public const SBDumper.TSBDumperDetailLevel dlNone = SBDumper.TSBDumperDetailLevel.ddlNone;
	}
}

namespace SBUtils
{
	public partial class __Global
	{
		/// <summary>Reads a big-endian 32-bit value at Index (inverse of SwapUInt32(Value, ref Buffer, ref Index)).</summary>
		public static uint SwapUInt32(byte[] Buffer, int Index)
		{
			if (Buffer == null || Index < 0 || Buffer.Length < Index + 4)
				return 0;
			return ((uint)Buffer[Index] << 24) | ((uint)Buffer[Index + 1] << 16) | ((uint)Buffer[Index + 2] << 8) | Buffer[Index + 3];
		}
	}
}
