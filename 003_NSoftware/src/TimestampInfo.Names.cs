using System;

/// <summary>
/// TimestampInfo is the glue's time-stamp summary; the components' cores name it sbx200al (the TimestampInfoList's
/// item factory makes sbx200al items) and reach its reset and loaders by these names (the values are its properties).
/// </summary>
public partial class TimestampInfo
{
	/// <summary>Back to the empty state (reset).</summary>
	public void s()
	{
		reset();
	}

	/// <summary>Fills the summary from a time-stamp token's info (loadFrom).</summary>
	public void a(SBTSPClient.TElClientTSPInfo A_0)
	{
		loadFrom(A_0);
	}

	/// <summary>The public code of a CMS time-stamp kind (loadTimestampType).</summary>
	public void a(SBCMS.TSBCMSTimestampType A_0)
	{
		loadTimestampType(A_0);
	}
}
