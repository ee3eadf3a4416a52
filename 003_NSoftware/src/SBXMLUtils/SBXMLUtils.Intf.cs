/*
 * Declares date-time precisions from year only up to full date-time, with xdfYear as 0 and the
 * default.
 */
namespace SBXMLUtils
{
using SBArrayList;
#pragma warning disable CpNonPortableTypes
public enum TSBXMLDateTimeFormat : int
{
	xdfYear,
	xdfYearMonth,
	xdfFullDate,
	xdfDateHoursMinutes,
	xdfDateTimeWithSeconds,
	xdfDateTimeWithSecondFraction,
	xdfFullDateTime
}
#pragma warning restore
}
