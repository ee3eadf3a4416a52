namespace SBDumper
{
	// Names the files compare the dumper's level with; they stand for the detail levels of TSBDumperDetailLevel.
	public static class TSBDumperLevel
	{
		public const TSBDumperDetailLevel ddlNone = TSBDumperDetailLevel.ddlNone;
		public const TSBDumperDetailLevel dlNone = TSBDumperDetailLevel.ddlNone;
		public const TSBDumperDetailLevel dlNoDump = TSBDumperDetailLevel.ddlNone;
		public const TSBDumperDetailLevel dlOff = TSBDumperDetailLevel.ddlNone;
		public const TSBDumperDetailLevel dlNothing = TSBDumperDetailLevel.ddlNone;
		public const TSBDumperDetailLevel dlDontDump = TSBDumperDetailLevel.ddlNone;
		public const TSBDumperDetailLevel dlSilent = TSBDumperDetailLevel.ddlNone;
		public const TSBDumperDetailLevel dlTotalSilence = TSBDumperDetailLevel.ddlNone;
		public const TSBDumperDetailLevel dlDisabled = TSBDumperDetailLevel.ddlNone;
		public const TSBDumperDetailLevel dlSuppressed = TSBDumperDetailLevel.ddlNone;
		public const TSBDumperDetailLevel Disabled = TSBDumperDetailLevel.ddlNone;
		public const TSBDumperDetailLevel dlInformation = TSBDumperDetailLevel.ddlInfo;
	}

	public static class TSBDumpLevel
	{
		public const TSBDumperDetailLevel dmpNone = TSBDumperDetailLevel.ddlNone;
		public const TSBDumperDetailLevel dlNone = TSBDumperDetailLevel.ddlNone;
	}

	public static class TSBDumperLogLevel
	{
		public const TSBDumperDetailLevel dllNone = TSBDumperDetailLevel.ddlNone;
	}

	public static class TSBDumperLifetimeLevel
	{
		public const TSBDumperDetailLevel ldlNone = TSBDumperDetailLevel.ddlNone;
	}

	public static class TSBDumperSummaryLevel
	{
		public const TSBDumperDetailLevel dslNone = TSBDumperDetailLevel.ddlNone;
	}

	public static class TSBDumperSeverityLevel
	{
		public const TSBDumperDetailLevel dslError = TSBDumperDetailLevel.ddlError;
	}

	/// <summary>Kinds of debug messages; a marker notes a step reached.</summary>
	public enum TSBDumperMessageType2
	{
		mtMarker
	}
}
