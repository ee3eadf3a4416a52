using System;

/// <summary>
/// The date conversions BaseUtils.cs calls by their glue name: a date/time as the floating-point day count its
/// DoubleToDateTime/IsNullDateTime work with (days since 30 Dec 1899, fraction = time of day; 0 is the null date, which
/// an unset DateTime also gives).
/// </summary>
public partial class BaseUtils
{
	private static double a(DateTime value)
	{
		return value.ToOADate();
	}

	private static DateTime a(double value)
	{
		return DateTime.FromOADate(value);
	}
}
