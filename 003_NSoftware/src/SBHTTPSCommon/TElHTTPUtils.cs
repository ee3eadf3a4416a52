/*
 * Converts between .NET DateTime values and the text dates used in HTTP headers, and finds, sets
 * and merges "Name: Value" header lines held in a TElStringList. It also splits and joins URL
 * pieces, and declares two types for HTTP message settings and byte ranges. HTTPTimeToDateTime
 * picks one of three layouts from the length of the first space-separated token. It then walks the
 * rest of the string token by token, and every layout error is raised as the same EElHTTPSError.
 * MergeHeaders runs each source line through SetHeaderByName, so the header helpers share a single
 * rule for matching a line by its "Name:" prefix. TElHTTPParams and TElHTTPRanges own their lists
 * and arrays, and free them in Destroy.
 */
using System;
using SBDumper;
using SBSocketCommon;
using SBStrUtils;
using SBUtils;
using SBBaseClasses;

using SBBinUtilsBase;
using SBBinUtils;
using SBStringList;

namespace SBHTTPSCommon
{
    /// <summary>
    /// Static helpers with no state; every method works only on its arguments and the lists passed
    /// in.
    /// </summary>
    public class TElHTTPUtils
    {
        /// <summary>
        /// Builds the text from the DateTime fields as they are, with no time-zone conversion. Day,
        /// hour, minute and second are padded to two digits, and the year is not padded. For
        /// example, day 5 and hour 9 become "05" and "09", and a year of 987 stays "987".
        /// </summary>
        public static string DateTimeToHTTPTime(DateTime D)
        {
            // The input is written to the dumper only when a dumper exists and its level is not
            // zero; the same guard comes before the result is logged.
            if (SBDumper.__Global.Dumper != null && (int)SBDumper.__Global.Dumper.Level != 0)
            {
                SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, "", "HTTPCommon", "SBHTTPSCommon", "TElHTTPUtils", ((string)("DateTimeToHTTPTime")), ((string)("Input: ") + SBUtils.__Global.DateTimeToString(D)));
            }
            int year = (ushort)(D.Year);
            int month = (ushort)(D.Month);
            int day = (ushort)(D.Day);
            int hour = (ushort)(D.Hour);
            int minute = (ushort)(D.Minute);
            int second = (ushort)(D.Second);
            int weekDay = (int)(D.DayOfWeek);
            // DayOfWeek numbers Sunday as 0. Moving it to 7 gives Monday..Sunday the values 1..7,
            // so weekDay - 1 indexes WkDays from 0 with Monday first.
            if (weekDay == 0)
            {
                weekDay = (ushort)(7);
            }
            string dayStr = SBStrUtils.__Global.IntToStr((int)(day));
            string dayCopy = dayStr;
            int dayLen;
            if (dayStr != null)
            {
                dayLen = dayCopy.Length;
            }
            else
            {
                dayLen = 0;
            }
            // Only a one-character result gets a leading "0"; two-digit values such as 12 stay as
            // they are.
            if (dayLen == 1)
            {
                dayStr = ((string)("0") + dayStr);
            }
            string hourStr = SBStrUtils.__Global.IntToStr((int)(hour));
            string hourCopy = hourStr;
            int hourLen;
            if (hourStr != null)
            {
                hourLen = hourCopy.Length;
            }
            else
            {
                hourLen = 0;
            }
            if (hourLen == 1)
            {
                hourStr = ((string)("0") + hourStr);
            }
            string minuteStr = SBStrUtils.__Global.IntToStr((int)(minute));
            string minuteCopy = minuteStr;
            int minuteLen;
            if (minuteStr != null)
            {
                minuteLen = minuteCopy.Length;
            }
            else
            {
                minuteLen = 0;
            }
            if (minuteLen == 1)
            {
                minuteStr = ((string)("0") + minuteStr);
            }
            string secondStr = SBStrUtils.__Global.IntToStr((int)(second));
            string secondCopy = secondStr;
            int secondLen;
            if (secondStr != null)
            {
                secondLen = secondCopy.Length;
            }
            else
            {
                secondLen = 0;
            }
            if (secondLen == 1)
            {
                secondStr = ((string)("0") + secondStr);
            }
            // Months is indexed with month - 1, so January is entry 0. The " GMT" suffix is always
            // appended, whatever the DateTime's Kind.
            string result = ((string)(SBHTTPSConstants.__Global.WkDays[(weekDay - 1)]) + ", ") + dayStr + " " + SBHTTPSConstants.__Global.Months[(month - 1)] + " " + SBStrUtils.__Global.IntToStr((int)(year)) + " " + hourStr + ":" + minuteStr + ":" + secondStr + " GMT";
            // The temporary strings are cleared once the result exists; this does not change the
            // returned value.
            dayStr = "";
            hourStr = "";
            minuteStr = "";
            secondStr = "";
            if (SBDumper.__Global.Dumper != null && (int)SBDumper.__Global.Dumper.Level != 0)
            {
                SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, "", "HTTPCommon", "SBHTTPSCommon", "TElHTTPUtils", ((string)("DateTimeToHTTPTime")), ((string)("Result: ") + result));
            }
            return result;
        }
        
        /// <summary>
        /// Accepts three layouts, chosen by the first token. A 3-character token gives "Wkd Mon d
        /// hh:mm:ss yyyy". A 4-character token ending in ',' gives "Wkd, dd Mon yyyy hh:mm:ss
        /// zone". Any other token ending in ',' gives "Weekday, dd-Mon-yy hh:mm:ss zone". Anything
        /// else raises EElHTTPSError 100356. Only the last two layouts read a zone.
        /// </summary>
        public static DateTime HTTPTimeToDateTime(string S)
        {
            if (SBDumper.__Global.Dumper != null && (int)SBDumper.__Global.Dumper.Level != 0)
            {
                SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, "", "HTTPCommon", "SBHTTPSCommon", "TElHTTPUtils", ((string)("HTTPTimeToDateTime")), ((string)("Input: ") + S));
            }
            int pos;
            // Leading and trailing whitespace is removed first, so the first space found ends the
            // first token.
            string rest = SBStrUtils.__Global.StringTrim(S);
            pos = SBStrUtils.__Global.StringIndexOf(rest, ' ');
            string firstToken = SBStrUtils.__Global.StringSubstring(rest, (0), (pos - 0));
            string firstCopy = firstToken;
            int firstLen;
            if (firstToken != null)
            {
                firstLen = firstCopy.Length;
            }
            else
            {
                firstLen = 0;
            }
            string monthStr;
            string dayStr;
            string timeStr;
            string yearStr;
            int weekDay;
            int month;
            int day;
            int year;
            System.TimeSpan time;
            System.TimeSpan zoneOffset;
            // In this layout the year comes last, and no zone is read.
            if (firstLen == (3))
            {
                weekDay = SBHTTPSCommon.__Global.GetWkDay(firstToken);
                // If the token is not a weekday, rest is not advanced, and the same token is read
                // again below as the month. This lets a line that starts with the month name be
                // parsed in this branch.
                if (weekDay != 0)
                    rest = SBStrUtils.__Global.StringSubstring(rest, (pos + 1));
                pos = SBStrUtils.__Global.StringIndexOf(rest, ' ');
                monthStr = SBStrUtils.__Global.StringSubstring(rest, (0), (pos - 0));
                month = SBHTTPSCommon.__Global.GetMon(monthStr);
                if (month == 0)
                    throw new EElHTTPSError(100356, "Invalid date/time parameter");
                string src1 = rest;
                int from1 = (pos + 1);
                string lenSrc1 = rest;
                int len1;
                if (rest != null)
                {
                    len1 = lenSrc1.Length;
                }
                else
                {
                    len1 = 0;
                }
                rest = SBStrUtils.__Global.StringSubstring(src1, (from1), (len1));
                // The trim absorbs extra spaces between month and day, as in a space-padded
                // single-digit day.
                rest = SBStrUtils.__Global.StringTrim(rest);
                pos = SBStrUtils.__Global.StringIndexOf(rest, ' ');
                dayStr = SBStrUtils.__Global.StringSubstring(rest, (0), (pos - 0));
                // StrToIntDef returns -1 when the text is not a number, and -1 is the failure
                // sentinel checked on the next line.
                day = SBStrUtils.__Global.StrToIntDef(dayStr, -1);
                if (day == -1)
                    throw new EElHTTPSError(100356, "Invalid date/time parameter");
                string src2 = rest;
                int from2 = (pos + 1);
                string lenSrc2 = rest;
                int len2;
                if (rest != null)
                {
                    len2 = lenSrc2.Length;
                }
                else
                {
                    len2 = 0;
                }
                rest = SBStrUtils.__Global.StringSubstring(src2, (from2), (len2));
                pos = SBStrUtils.__Global.StringIndexOf(rest, ' ');
                timeStr = SBStrUtils.__Global.StringSubstring(rest, (0), (pos - 0));
                time = SBHTTPSCommon.__Global.StrToTimeEx(timeStr);
                string src3 = rest;
                int from3 = (pos + 1);
                string lenSrc3 = rest;
                int len3;
                if (rest != null)
                {
                    len3 = lenSrc3.Length;
                }
                else
                {
                    len3 = 0;
                }
                rest = SBStrUtils.__Global.StringSubstring(src3, (from3), (len3));
                pos = SBStrUtils.__Global.StringIndexOf(rest, ' ');
                // Text after the year is cut at the next space when one is present; otherwise the
                // whole remainder is parsed as the year.
                if (pos >= 0)
                    rest = SBStrUtils.__Global.StringSubstring(rest, (0), (pos - 0));
                year = SBStrUtils.__Global.StrToIntDef(rest, -1);
                if (year == -1)
                    throw new EElHTTPSError(100356, "Invalid date/time parameter");
            }
            else
            {
                string firstCopy2 = firstToken;
                int firstLen2;
                if (firstToken != null)
                {
                    firstLen2 = firstCopy2.Length;
                }
                else
                {
                    firstLen2 = 0;
                }
                // A 4-character first token must be a 3-letter weekday followed by a comma, as in
                // "Wkd,".
                if (firstLen2 == (4))
                {
                    if ((int)(firstToken[3]) != (int)(','))
                        throw new EElHTTPSError(100356, "Invalid date/time parameter");
                    // Only the first three characters are passed to GetWkDay. An unknown name is
                    // not rejected here, and the weekday check near the end of the method is
                    // skipped when weekDay is 0.
                    weekDay = SBHTTPSCommon.__Global.GetWkDay(SBStrUtils.__Global.StringSubstring(firstToken, (0), (3)));
                    string src4 = rest;
                    int from4 = (pos + 1);
                    string lenSrc4 = rest;
                    int len4;
                    if (rest != null)
                    {
                        len4 = lenSrc4.Length;
                    }
                    else
                    {
                        len4 = 0;
                    }
                    rest = SBStrUtils.__Global.StringSubstring(src4, (from4), (len4));
                    pos = SBStrUtils.__Global.StringIndexOf(rest, ' ');
                    dayStr = SBStrUtils.__Global.StringSubstring(rest, (0), (pos - 0));
                    day = SBStrUtils.__Global.StrToIntDef(dayStr, -1);
                    if (day == -1)
                        throw new EElHTTPSError(100356, "Invalid date/time parameter");
                    string src5 = rest;
                    int from5 = (pos + 1);
                    string lenSrc5 = rest;
                    int len5;
                    if (rest != null)
                    {
                        len5 = lenSrc5.Length;
                    }
                    else
                    {
                        len5 = 0;
                    }
                    rest = SBStrUtils.__Global.StringSubstring(src5, (from5), (len5));
                    pos = SBStrUtils.__Global.StringIndexOf(rest, ' ');
                    monthStr = SBStrUtils.__Global.StringSubstring(rest, (0), (pos - 0));
                    month = SBHTTPSCommon.__Global.GetMon(monthStr);
                    // If the month is not a known name, it is read as a number; "3" gives month 3.
                    // A result of 0 from either path is rejected.
                    if (month == 0)
                        month = SBStrUtils.__Global.StrToIntDef(monthStr, 0);
                    if (month == 0)
                        throw new EElHTTPSError(100356, "Invalid date/time parameter");
                    string src6 = rest;
                    int from6 = (pos + 1);
                    string lenSrc6 = rest;
                    int len6;
                    if (rest != null)
                    {
                        len6 = lenSrc6.Length;
                    }
                    else
                    {
                        len6 = 0;
                    }
                    rest = SBStrUtils.__Global.StringSubstring(src6, (from6), (len6));
                    pos = SBStrUtils.__Global.StringIndexOf(rest, ' ');
                    // In this branch the year is read with StrToInt instead of StrToIntDef, so a
                    // bad year arrives as an exception.
                    try
                    {
                        year = SBStrUtils.__Global.StrToInt(SBStrUtils.__Global.StringSubstring(rest, (0), (pos - 0)));
                    }
                    catch (Exception ex)
                    {
                        // DefaultExceptionHandler decides whether the original exception is
                        // rethrown. Otherwise it is replaced by the usual date/time error.
                        if (SBBaseClasses.__Global.DefaultExceptionHandler((Exception)(ex), ""))
                            throw;
                        throw new EElHTTPSError(100356, "Invalid date/time parameter");
                    }
                    string src7 = rest;
                    int from7 = (pos + 1);
                    string lenSrc7 = rest;
                    int len7;
                    if (rest != null)
                    {
                        len7 = lenSrc7.Length;
                    }
                    else
                    {
                        len7 = 0;
                    }
                    rest = SBStrUtils.__Global.StringSubstring(src7, (from7), (len7));
                    pos = SBStrUtils.__Global.StringIndexOf(rest, ' ');
                    time = SBHTTPSCommon.__Global.StrToTimeEx(SBStrUtils.__Global.StringSubstring(rest, (0), (pos - 0)));
                    string src8 = rest;
                    int from8 = (pos + 1);
                    string lenSrc8 = rest;
                    int len8;
                    if (rest != null)
                    {
                        len8 = lenSrc8.Length;
                    }
                    else
                    {
                        len8 = 0;
                    }
                    rest = SBStrUtils.__Global.StringSubstring(src8, (from8), (len8));
                    // Any remainder other than "GMT" must be a numeric offset that
                    // ParseTimeZoneOffset accepts; anything else throws.
                    if (SBUtils.__Global.CompareStr(rest, ((string)("GMT"))) != 0)
                    {
                        zoneOffset = ParseTimeZoneOffset(((string)(rest)));
                        // Subtracting the offset moves the time to GMT. "10:00:00 +0200" gives
                        // 08:00, and "23:00:00 -0200" gives a TimeSpan of 25 hours, which moves
                        // the date forward a day when it is added below.
                        time = time.Subtract(zoneOffset);
                    }
                }
                else
                {
                    // Here the first token must end in a comma. An empty token also fails the
                    // test.
                    if (firstToken.Length != 0 ? !((int)(firstToken[(firstToken.Length - 1)]) == (int)(',')) : true)
                        throw new EElHTTPSError(100356, "Invalid date/time parameter");
                    string nameSrc = firstToken;
                    int nameFrom = (0);
                    string nameLenSrc = firstToken;
                    int nameLen;
                    if (firstToken != null)
                    {
                        nameLen = nameLenSrc.Length;
                    }
                    else
                    {
                        nameLen = 0;
                    }
                    // The comma is dropped, and the full name is looked up with GetWeekDay, not
                    // GetWkDay.
                    weekDay = SBHTTPSCommon.__Global.GetWeekDay(SBStrUtils.__Global.StringSubstring(nameSrc, (nameFrom), (nameLen - 1)));
                    string src9 = rest;
                    int from9 = (pos + 1);
                    string lenSrc9 = rest;
                    int len9;
                    if (rest != null)
                    {
                        len9 = lenSrc9.Length;
                    }
                    else
                    {
                        len9 = 0;
                    }
                    rest = SBStrUtils.__Global.StringSubstring(src9, (from9), (len9));
                    // In this layout, day, month and year are separated by '-' and not by spaces.
                    pos = SBStrUtils.__Global.StringIndexOf(rest, '-');
                    dayStr = SBStrUtils.__Global.StringSubstring(rest, (0), (pos - 0));
                    day = SBStrUtils.__Global.StrToIntDef(dayStr, -1);
                    if (day == -1)
                        throw new EElHTTPSError(100356, "Invalid date/time parameter");
                    string src10 = rest;
                    int from10 = (pos + 1);
                    string lenSrc10 = rest;
                    int len10;
                    if (rest != null)
                    {
                        len10 = lenSrc10.Length;
                    }
                    else
                    {
                        len10 = 0;
                    }
                    rest = SBStrUtils.__Global.StringSubstring(src10, (from10), (len10));
                    pos = SBStrUtils.__Global.StringIndexOf(rest, '-');
                    monthStr = SBStrUtils.__Global.StringSubstring(rest, (0), (pos - 0));
                    month = SBHTTPSCommon.__Global.GetMon(monthStr);
                    if (month == 0)
                        throw new EElHTTPSError(100356, "Invalid date/time parameter");
                    string src11 = rest;
                    int from11 = (pos + 1);
                    string lenSrc11 = rest;
                    int len11;
                    if (rest != null)
                    {
                        len11 = lenSrc11.Length;
                    }
                    else
                    {
                        len11 = 0;
                    }
                    rest = SBStrUtils.__Global.StringSubstring(src11, (from11), (len11));
                    pos = SBStrUtils.__Global.StringIndexOf(rest, ' ');
                    yearStr = SBStrUtils.__Global.StringSubstring(rest, (0), (pos - 0));
                    year = SBStrUtils.__Global.StrToIntDef(yearStr, -1);
                    if (year == -1)
                        throw new EElHTTPSError(100356, "Invalid date/time parameter");
                    string yearCopy = yearStr;
                    int yearLen;
                    if (yearStr != null)
                    {
                        yearLen = yearCopy.Length;
                    }
                    else
                    {
                        yearLen = 0;
                    }
                    // Only a year written with exactly two characters is widened. Values above 50
                    // map to 19xx and the rest to 20xx, so "51" gives 1951 and "50" gives 2050. A
                    // four-digit year is kept as written.
                    if (yearLen == (2))
                    {
                        if (year > 50)
                        {
                            year = (int)(year) + 1900;
                        }
                        else
                        {
                            year = (int)(year) + 2000;
                        }
                    }
                    string src12 = rest;
                    int from12 = (pos + 1);
                    string lenSrc12 = rest;
                    int len12;
                    if (rest != null)
                    {
                        len12 = lenSrc12.Length;
                    }
                    else
                    {
                        len12 = 0;
                    }
                    rest = SBStrUtils.__Global.StringSubstring(src12, (from12), (len12));
                    pos = SBStrUtils.__Global.StringIndexOf(rest, ' ');
                    time = SBHTTPSCommon.__Global.StrToTimeEx(SBStrUtils.__Global.StringSubstring(rest, (0), (pos - 0)));
                    string src13 = rest;
                    int from13 = (pos + 1);
                    string lenSrc13 = rest;
                    int len13;
                    if (rest != null)
                    {
                        len13 = lenSrc13.Length;
                    }
                    else
                    {
                        len13 = 0;
                    }
                    rest = SBStrUtils.__Global.StringSubstring(src13, (from13), (len13));
                    if (SBUtils.__Global.CompareStr(rest, ((string)("GMT"))) != 0)
                    {
                        zoneOffset = ParseTimeZoneOffset(((string)(rest)));
                        time = time.Subtract(zoneOffset);
                    }
                }
            }
            // The DateTime constructor rejects impossible values, such as month 13 or day 31 in a
            // 30-day month, with its own ArgumentOutOfRangeException, not with EElHTTPSError.
            DateTime dateTime = new DateTime((int)(year), (int)(month), (int)(day));
            // Adding the time, which may be zone-shifted, can move the result into the previous or
            // next day.
            dateTime = dateTime.Add(time);
            // The weekday is compared on the stated date before the offset is applied; weekDay 0
            // means no weekday was recognized and skips this check.
            pos = (int)(new DateTime((int)(year), (int)(month), (int)(day)).DayOfWeek);
            // This applies the same Sunday-to-7 mapping as DateTimeToHTTPTime, so the weekday
            // parsers' values are expected to number Monday as 1 and Sunday as 7.
            if (pos == 0)
            {
                pos = (int)(7);
            }
            if ((pos != weekDay) && (weekDay != 0))
                throw new EElHTTPSError(100356, "Invalid date/time parameter");
            rest = "";
            firstToken = "";
            monthStr = "";
            dayStr = "";
            timeStr = "";
            yearStr = "";
            if (SBDumper.__Global.Dumper != null && (int)SBDumper.__Global.Dumper.Level != 0)
            {
                SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, "", "HTTPCommon", "SBHTTPSCommon", "TElHTTPUtils", ((string)("HTTPTimeToDateTime")), ((string)("Result: ") + SBUtils.__Global.DateTimeToString(dateTime)));
            }
            return dateTime;
        }
        
        /// <summary>
        /// Replaces the value of the first line whose text starts with Name followed directly by
        /// ':'. Later lines with the same prefix stay unchanged. A line written as "Name : x" does
        /// not match. If nothing matches, a new line is appended.
        /// </summary>
        public static void SetHeaderByName(TElStringList Headers, string Name, string Value)
        {
            int index;
            string line;
            // The colon in the prefix stops a name from matching a longer header name. For
            // example, "Content:" does not match a line that starts with "Content-Type:".
            string prefix = ((string)(Name) + ":");
            int last = Headers.Count - 1;
            index = 0;
            // The loop runs index over 0..Count-1. An empty list skips it, because last is then
            // -1.
            if (index <= last)
            {
                last++;
                do
                {
                    line = Headers[(index)];
                    if (SBStrUtils.__Global.StringStartsWith(((string)(line)), ((string)(prefix)), true))
                    {
                        // The matched line is rewritten in the form "Name: Value", with one space
                        // after the colon, whatever its earlier spacing was.
                        Headers[(index)] = ((string)(Name) + ": ") + Value;
                        return;
                    }
                    index++;
                } while (index != last);
            }
            Headers.Add(((string)(Name) + ": ") + Value);
        }
        
        /// <summary>
        /// Returns the trimmed text after the "Name:" prefix of the first matching line, or an
        /// empty string when no line matches. For example, "Content-Length:  42" gives "42".
        /// </summary>
        public static string GetHeaderByName(TElStringList Headers, string Name)
        {
            int index;
            string line;
            string prefix;
            string result = SBStrUtils.__Global.EmptyString;
            prefix = ((string)(Name) + ":");
            int last = Headers.Count - 1;
            index = 0;
            if (index <= last)
            {
                last++;
                do
                {
                    line = Headers[(index)];
                    if (SBStrUtils.__Global.StringStartsWith(((string)(line)), ((string)(prefix)), true))
                    {
                        string lineCopy = line;
                        string prefixCopy = prefix;
                        int prefixLen;
                        if (prefix != null)
                        {
                            prefixLen = prefixCopy.Length;
                        }
                        else
                        {
                            prefixLen = 0;
                        }
                        // Only the prefix length is cut off, so any further colons stay in the
                        // value; "Host: h:8080" gives "h:8080".
                        result = SBStrUtils.__Global.StringTrim(SBStrUtils.__Global.StringSubstring(((string)(lineCopy)), (prefixLen + 0)));
                        return result;
                    }
                    index++;
                } while (index != last);
            }
            return result;
        }
        
        /// <summary>
        /// Adds the trimmed value of every matching line to Res, in list order. Res is not cleared
        /// first, so results are added after any entries it already holds.
        /// </summary>
        public static void GetHeadersByName(TElStringList Headers, string Name, TElStringList Res)
        {
            int index;
            string line;
            string prefix = ((string)(Name) + ":");
            int last = Headers.Count - 1;
            index = 0;
            if (index <= last)
            {
                last++;
                do
                {
                    line = Headers[(index)];
                    if (SBStrUtils.__Global.StringStartsWith(((string)(line)), ((string)(prefix)), true))
                    {
                        TElStringList target = Res;
                        string lineCopy = line;
                        string prefixCopy = prefix;
                        int prefixLen;
                        if (prefix != null)
                        {
                            prefixLen = prefixCopy.Length;
                        }
                        else
                        {
                            prefixLen = 0;
                        }
                        target.Add(SBStrUtils.__Global.StringTrim(SBStrUtils.__Global.StringSubstring(((string)(lineCopy)), (prefixLen + 0))));
                    }
                    index++;
                } while (index != last);
            }
        }
        
        /// <summary>
        /// Copies each "Name: Value" line of Source into Target. Names already in Target have their
        /// first occurrence replaced, and other names are appended. If Source holds the same name
        /// twice, the later line wins.
        /// </summary>
        public static void MergeHeaders(TElStringList Source, TElStringList Target)
        {
            int index;
            int colonPos;
            string name;
            string value;
            int last = Source.Count - 1;
            index = 0;
            if (index <= last)
            {
                last++;
                do
                {
                    // Only the first colon splits the line, so "Host: h:80" gives the name "Host"
                    // and the value "h:80". Lines without a colon are skipped.
                    colonPos = SBStrUtils.__Global.StringIndexOf(Source[(index)], ':');
                    if (colonPos >= 0)
                    {
                        // The name is trimmed only at its end and the value only at its start, so
                        // spaces around the colon are dropped.
                        name = SBStrUtils.__Global.StringTrimEnd(SBStrUtils.__Global.StringSubstring(((string)(Source[(index)])), (0), (colonPos - 0)));
                        value = SBStrUtils.__Global.StringTrimStart(SBStrUtils.__Global.StringSubstring(((string)(Source[(index)])), (colonPos + 1)));
                        SetHeaderByName(Target, ((string)(name)), ((string)(value)));
                        name = "";
                        value = "";
                    }
                    index++;
                } while (index != last);
            }
        }
        
        /// <summary>
        /// Splits a query string at '&amp;' into Output, one "key=value" piece per entry. The
        /// pieces are not decoded, and '=' is not split out.
        /// </summary>
        public static void ParseHTTPParameters(string S, TElStringList Output)
        {
            string source = S;
            int sourceLen;
            if (S != null)
            {
                sourceLen = source.Length;
            }
            else
            {
                sourceLen = 0;
            }
            if (sourceLen > (0))
            {
                // Character code 63 is '?'. Only one leading '?' is removed, so a string of the
                // form "?a=1&b=2" is tokenized as "a=1&b=2".
                if ((int)(S[(0)]) == 63)
                    S = SBStrUtils.__Global.StringRemove(S, (0), (1));
            }
            TElStringTokenizer tokenizer = new TElStringTokenizer();
            try
            {
                tokenizer.Delimiters = ((string)("&"));
                tokenizer.SourceString = ((string)(S));
                // Output is filled by the tokenizer's GetAll; this method does not clear it.
                tokenizer.GetAll((TElStringList)(Output));
            }
            finally
            {
                // The finally block frees the tokenizer even when tokenizing throws. FreeAndNil
                // works through an object reference, so the field is copied in and copied back
                // out.
                object tokenizerObj = (TElStringTokenizer)(tokenizer);
                SBUtils.__Global.FreeAndNil(ref tokenizerObj);
                tokenizer = (TElStringTokenizer)(tokenizerObj);
            }
        }
        
        /// <summary>
        /// Returns the URL without its query part. When a query is present, the URL is rebuilt from
        /// protocol, credentials, host, port and path only, so any anchor is dropped as well.
        /// </summary>
        public static string RemoveURLParams(string URL)
        {
            string protocol = SBStrUtils.__Global.EmptyString;
            string userName = SBStrUtils.__Global.EmptyString;
            string password = SBStrUtils.__Global.EmptyString;
            string host = SBStrUtils.__Global.EmptyString;
            string path = SBStrUtils.__Global.EmptyString;
            string anchor = SBStrUtils.__Global.EmptyString;
            string parameters = SBStrUtils.__Global.EmptyString;
            ushort port = (ushort)(0);
            SBStrUtils.__Global.ParseURL(((string)(URL)), (bool)(false), ref protocol, ref userName, ref password, ref host, ref port, ref path, ref anchor, ref parameters);
            string result;
            // With no parameters, the input string is returned exactly as given, anchor included.
            if (SBStrUtils.__Global.StringIsEmpty(((string)(parameters))))
            {
                result = ((string)(URL));
            }
            else
            {
                result = SBStrUtils.__Global.ComposeURL(((string)(protocol)), ((string)(userName)), ((string)(password)), ((string)(host)), port, ((string)(path)), SBStrUtils.__Global.EmptyString, SBStrUtils.__Global.EmptyString);
            }
            return result;
        }
        
        /// <summary>
        /// Returns only the query part of the URL, with one leading '?' removed, or an empty string
        /// when ParseURL finds no parameters.
        /// </summary>
        public static string ExtractURLParams(string URL)
        {
            string protocol = SBStrUtils.__Global.EmptyString;
            string userName = SBStrUtils.__Global.EmptyString;
            string password = SBStrUtils.__Global.EmptyString;
            string host = SBStrUtils.__Global.EmptyString;
            string path = SBStrUtils.__Global.EmptyString;
            string anchor = SBStrUtils.__Global.EmptyString;
            ushort port;
            string parameters = SBStrUtils.__Global.EmptyString;
            port = (ushort)(0);
            SBStrUtils.__Global.ParseURL(((string)(URL)), (bool)(false), ref protocol, ref userName, ref password, ref host, ref port, ref path, ref anchor, ref parameters);
            if (SBStrUtils.__Global.StringStartsWith(((string)(parameters)), ((string)("?"))))
                parameters = SBStrUtils.__Global.StringRemove(((string)(parameters)), (0), (1));
            return parameters;
        }
        
        /// <summary>
        /// Joins the two parts with one '/'. A slash is added when URL does not end with one, and
        /// one leading slash is dropped from Path. For example, "a" + "/b" and "a/" + "b" both give
        /// "a/b", while "a/" + "//b" gives "a//b".
        /// </summary>
        public static string URLConcat(string URL, string Path)
        {
            if (!SBStrUtils.__Global.StringEndsWith(((string)(URL)), ((string)("/"))))
                URL = ((string)(URL) + "/");
            if (SBStrUtils.__Global.StringStartsWith(((string)(Path)), ((string)("/"))))
                Path = SBStrUtils.__Global.StringRemove(((string)(Path)), (0), (1));
            string result = ((string)(URL) + (string)(Path));
            return result;
        }
        
        /// <summary>
        /// Turns a "+hhmm" or "-hhmm" zone into a TimeSpan. Any other length or first character,
        /// including null or empty, raises EElHTTPSError 100356.
        /// </summary>
        private static System.TimeSpan ParseTimeZoneOffset(string TZ)
        {
            string zone = TZ;
            int zoneLen;
            if (TZ != null)
            {
                zoneLen = zone.Length;
            }
            else
            {
                zoneLen = 0;
            }
            System.TimeSpan offset;
            if (zoneLen == 5 && (((int)(TZ[0]) == (int)('+')) || ((int)(TZ[0]) == (int)('-'))))
            {
                try
                {
                    bool positive = (int)(TZ[0]) == (int)('+');
                    // The four digits are read as one integer; "+0530" gives 530.
                    int value = SBStrUtils.__Global.StrToInt(SBStrUtils.__Global.StringSubstring(TZ, (1)));
                    // Hours are value / 100 and minutes value % 100, so 530 becomes 5 h 30 min. A
                    // minute part of 60 or more is carried over by TimeSpan; "+0090" becomes 1 h
                    // 30 min.
                    if (positive)
                        offset = new System.TimeSpan(value / 100, value % 100, 0);
                    else
                        offset = new System.TimeSpan(value / 100, value % 100, 0).Negate();
                }
                catch (Exception ex)
                {
                    // Number-format failures go through DefaultExceptionHandler, as in the year
                    // parse above. If it does not ask for a rethrow, the failure becomes the
                    // standard date/time error.
                    if (SBBaseClasses.__Global.DefaultExceptionHandler((Exception)(ex), ""))
                        throw;
                    throw new EElHTTPSError(100356, "Invalid date/time parameter");
                }
            }
            else
            {
                throw new EElHTTPSError(100356, "Invalid date/time parameter");
            }
            return offset;
        }
        
    }
    
    /// <summary>
    /// Shared HTTP message settings: content length, content range, content type, date, raw header
    /// text, custom header lines and cookie lines. Subclasses provide Clone.
    /// </summary>
    public abstract class TElHTTPParams : TSBDisposableBase
    {
        /// <summary>
        /// The two lists are created in the constructor and freed in Destroy. References returned
        /// by Cookies and CustomHeaders are not valid after Destroy.
        /// </summary>
        protected internal TElStringList FCookies;
        protected internal TElStringList FCustomHeaders;
        /// <summary>
        /// The content-length and content-range fields start at -1, which is distinct from any real
        /// size or offset of 0 or more.
        /// </summary>
        protected internal long FContentLength;
        protected internal long FContentRangeStart;
        protected internal long FContentRangeEnd;
        protected internal long FContentRangeFullSize;
        protected internal string FContentType;
        protected internal DateTime FDate;
        protected internal string FRawHeaders;
        
        public abstract object Clone();
        
        public TElHTTPParams() : base()
        {
            this.FContentType = "";
            this.FContentLength = (long)(-1L);
            // Tick 0 is DateTime.MinValue. The date starts at that value until it is set.
            this.FDate = new DateTime((long)(0L));
            this.FContentRangeStart = (long)(-1L);
            this.FContentRangeEnd = (long)(-1L);
            this.FContentRangeFullSize = (long)(-1L);
            this.FRawHeaders = "";
            this.FCustomHeaders = new TElStringList();
            this.FCookies = new TElStringList();
        }
        
        /// <summary>
        /// Both owned lists are freed and their fields set to null, and the string fields are
        /// released, before the base class's Destroy runs.
        /// </summary>
        public override void Destroy()
        {
            object holder = (TElStringList)(this.FCustomHeaders);
            SBUtils.__Global.FreeAndNil(ref holder);
            this.FCustomHeaders = (TElStringList)(holder);
            holder = (TElStringList)(this.FCookies);
            SBUtils.__Global.FreeAndNil(ref holder);
            this.FCookies = (TElStringList)(holder);
            SBUtils.__Global.ReleaseString(ref this.FRawHeaders);
            this.FContentType = "";
            base.Destroy();
        }
        
        /// <summary>
        /// Copies list contents through TElStringList.Assign, so the two objects do not share
        /// lists. It also copies content length, content type, range values and date. A source that
        /// is not a TElHTTPParams leaves this object unchanged.
        /// </summary>
        public virtual void Assign(object Source)
        {
            if (Source is TElHTTPParams)
            {
                this.FCustomHeaders.Assign((Source as TElHTTPParams).FCustomHeaders);
                this.FCookies.Assign((Source as TElHTTPParams).FCookies);
                this.FContentLength = (long)((Source as TElHTTPParams).FContentLength);
                this.FContentType = ((string)((Source as TElHTTPParams).FContentType));
                this.FContentRangeStart = (long)((Source as TElHTTPParams).FContentRangeStart);
                this.FContentRangeEnd = (long)((Source as TElHTTPParams).FContentRangeEnd);
                this.FDate = (DateTime)((Source as TElHTTPParams).FDate);
            }
        }
        
        public long ContentLength
        {
            get
            {
                return this.FContentLength;
            }
            set
            {
                this.FContentLength = (long)(value);
            }
        }

        public long ContentRangeStart
        {
            get
            {
                return this.FContentRangeStart;
            }
            set
            {
                this.FContentRangeStart = (long)(value);
            }
        }

        public long ContentRangeEnd
        {
            get
            {
                return this.FContentRangeEnd;
            }
            set
            {
                this.FContentRangeEnd = (long)(value);
            }
        }

        public long ContentRangeFullSize
        {
            get
            {
                return this.FContentRangeFullSize;
            }
            set
            {
                this.FContentRangeFullSize = (long)(value);
            }
        }

        public string ContentType
        {
            get
            {
                return this.FContentType;
            }
            set
            {
                this.FContentType = ((string)(value));
            }
        }

        /// <summary>
        /// Only a getter is exposed; callers change cookies by editing this list in place.
        /// </summary>
        public TElStringList Cookies
        {
            get
            {
                return this.FCookies;
            }
        }

        /// <summary>
        /// Header lines are edited in place here, for example through SetHeaderByName.
        /// </summary>
        public TElStringList CustomHeaders
        {
            get
            {
                return this.FCustomHeaders;
            }
        }

        public string RawHeaders
        {
            get
            {
                return this.FRawHeaders;
            }
            set
            {
                this.FRawHeaders = ((string)(value));
            }
        }

        public DateTime Date
        {
            get
            {
                return this.FDate;
            }
            set
            {
                this.FDate = (DateTime)(value);
            }
        }

    }
    
    public partial class TElHTTPRanges : TSBDisposableBase
    {
        /// <summary>
        /// Holds two long values for each range in one flat array. A null array means no ranges.
        /// </summary>
        protected internal long[] FContainer;
        
        protected internal int GetRangeCount()
        {
            long[] container = (long[])(FContainer);
            int length;
            if (container != null)
            {
                length = ((System.Array)(container)).Length;
            }
            else
            {
                length = 0;
            }
            // The array length is halved, so 6 longs give 3 ranges. An odd length such as 5 gives
            // 2, and its last value is ignored.
            int result = (int)(length >> 1);
            return result;
        }
        
        public override void Destroy()
        {
            SBUtils.__Global.ReleaseArray(ref this.FContainer);
            base.Destroy();
        }
        
        /// <summary>
        /// Source is cast with "as", and its array is copied element for element into a new array
        /// of the same length.
        /// </summary>
        public void Assign(object Source)
        {
            long[] sourceContainer = (long[])((Source as TElHTTPRanges).FContainer);
            int sourceLength;
            if (sourceContainer != null)
            {
                sourceLength = ((System.Array)(sourceContainer)).Length;
            }
            else
            {
                sourceLength = 0;
            }
            int len = (int)(sourceLength);
            // SetLength sizes this array to match the source before any data is moved.
            SBUtils.__Global.SetLength(ref this.FContainer, (int)(len));
            // SBMove counts bytes: len * 8 because each long is 8 bytes, so 4 values move 32
            // bytes. An empty source skips the move.
            if (len > (0))
                SBUtils.__Global.SBMove((Array)((System.Array)((Source as TElHTTPRanges).FContainer)), 0, (Array)((System.Array)(FContainer)), 0, (int)(len * 8));
        }
        
        /// <summary>
        /// The returned object owns its own copy of the range array, made through Assign.
        /// </summary>
        public object Clone()
        {
            TElHTTPRanges result = new TElHTTPRanges();
            result.Assign((object)(this));
            return result;
        }
        
        /// <summary>
        /// The indexer reads and writes the end of range Index through GetRangeEnd and SetRangeEnd.
        /// IndexerName makes it visible to other .NET languages as "RangeEnd".
        /// </summary>
        [System.Runtime.CompilerServices.IndexerName("RangeEnd")]
        public long this[int Index]
        {
            get
            {
                TElHTTPRanges self = this;
                return self.GetRangeEnd((int)(Index));
            }
            set
            {
                TElHTTPRanges self = this;
                self.SetRangeEnd((int)(Index), (long)(value));
            }
        }

        /// <summary>
        /// Reading the count uses the array length. Setting it goes through SetRangeCount.
        /// </summary>
        public int RangeCount
        {
            get
            {
                TElHTTPRanges self = this;
                return self.GetRangeCount();
            }
            set
            {
                TElHTTPRanges self = this;
                self.SetRangeCount((int)(value));
            }
        }

        /// <summary>
        /// Range starts are exposed as a get_/set_ method pair, because the class already uses its
        /// one indexer for range ends.
        /// </summary>
        public long get_RangeStart(int Index)
        {
            TElHTTPRanges self = this;
            return self.GetRangeStart(Index);
        }

        public void set_RangeStart(int Index, long value)
        {
            TElHTTPRanges self = this;
            self.SetRangeStart(Index, value);
        }

    }
    
}
