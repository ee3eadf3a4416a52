/*
 * Static text helpers for FTP listings and replies: they test whether a byte is whitespace, format
 * a DateTime as a compact timestamp, and render Unix permission bits as ls-style or octal strings.
 * The rwx formatter builds its three triplets by shifting the permission word and passing each
 * shift to UnixPermissionFor3Bits. Every method is static and keeps no state, so no call order
 * matters.
 */
using System;

using SBUtils;
using SBStrUtils;

namespace SBFTPSCommon
{
        public class __Global 
        {
                /// <summary>
                /// True only for CR (13), LF (10), tab (9) and space; the char literal ' ' converts
                /// to 32 for the byte comparison, so other control bytes such as form feed count as
                /// non-whitespace.
                /// </summary>
                public static bool IsWhitespace(byte b)
                {
                        bool result;
                        result = (b == 13 || b == 10 || b == 9 || b == ' ');
                        return result;
                }

                /// <summary>
                /// Joins year, month, day, hour, minute and second with no separators, using the
                /// fields as stored with no time-zone conversion; for a four-digit year the result
                /// has 14 characters.
                /// </summary>
                public static string DateTimeToFTPTimeVal(System.DateTime DateTime)
                {
                        string result;
                        string S;
                        result = SBStrUtils.__Global.IntToStr(DateTime.Year);
                        // Each part after the year is left-padded with zeros to two digits, so
                        // month 3 becomes "03"; the year itself is not padded, so a year below
                        // 1000 gives a shorter string.
                        S = SBStrUtils.__Global.IntToStr(DateTime.Month);
                        while ((S != null ? S.Length : 0) < 2)
                        S = "0" + S;
                        result += S;
                        S = SBStrUtils.__Global.IntToStr(DateTime.Day);
                        while ((S != null ? S.Length : 0) < 2)
                        S = "0" + S;
                        result += S;
                        S = SBStrUtils.__Global.IntToStr(DateTime.Hour);
                        while ((S != null ? S.Length : 0) < 2)
                        S = "0" + S;
                        result += S;
                        S = SBStrUtils.__Global.IntToStr(DateTime.Minute);
                        while ((S != null ? S.Length : 0) < 2)
                        S = "0" + S;
                        result += S;
                        S = SBStrUtils.__Global.IntToStr(DateTime.Second);
                        while ((S != null ? S.Length : 0) < 2)
                        S = "0" + S;
                        result += S;
                        return result;
                }
                /// <summary>
                /// Turns the low nine permission bits into an ls-style string of ten characters: a
                /// leading type character ("d" when the S_IFDIR bit 0x4000 is set), then owner,
                /// group and others. For example, 0x1ED gives "-rwxr-xr-x".
                /// </summary>
                public static string UnixPermissionsToStringRwx(uint Permissions)
                {
                        string result;
                        // Shifting by 6 and 3 moves the owner and group triplets into the low
                        // bits; UnixPermissionFor3Bits ignores everything above bit 2, so no
                        // masking is needed here.
                        result = UnixPermissionFor3Bits((Permissions >> 6))
                                + UnixPermissionFor3Bits((Permissions >> 3))
                                + UnixPermissionFor3Bits((Permissions));
                        if ((Permissions & 0x4000) != 0)
                        result = "d" + result;
                        else
                        result = "-" + result;
                        return result;
                }
                /// <summary>
                /// Produces four bytes, one per three-bit group, from the highest to the lowest.
                /// Each byte holds the printable digit '0' to '7'.
                /// </summary>
                public static string UnixPermissionsToStringOct(uint Permissions)
                {
                        string result;
                        byte[] x;
                        x = null;
                        SBUtils.__Global.SetLength(ref x, 4);
                        // Masking with 7 after each shift keeps one octal digit, so file-type bits
                        // above bit 11 never reach the output; the first digit carries the
                        // set-UID, set-GID and sticky bits.
                        x[0] = (byte)('0' + ((Permissions >> 9) & 7));
                        x[1] = (byte)('0' + ((Permissions >> 6) & 7));
                        x[2] = (byte)('0' + ((Permissions >> 3) & 7));
                        x[3] = (byte)('0' + ((Permissions) & 7));
                        result = SBUtils.__Global.StringOfBytes(x);
                        return result;
                }

                /// <summary>
                /// Tests only bits 4, 2 and 1 of its argument, emitting r, w, x or a dash for each
                /// in that fixed order; for example 5 gives "r-x" and 0 gives "---".
                /// </summary>
                internal static string UnixPermissionFor3Bits(uint Permission)
                {
                        string result;
                        if ((Permission & 4) != 0)
                        result = "r";
                        else
                        result = "-";

                        if ((Permission & 2) != 0)
                        result = result + "w";
                        else
                        result = result + "-";

                        if ((Permission & 1) != 0)
                        result = result + "x";
                        else
                        result = result + "-";

                        return result;
                }
        }

        
        /// <summary>
        /// Empty subclass that exposes the same static helpers under the name Unit.
        /// </summary>
        public class Unit : __Global
        {
        }
}
