using System;

namespace SBHTTPSCommon
{
	public class __Global
	{
		private static readonly string[] WeekDays = new string[] { "Monday", "Tuesday", "Wednesday", "Thursday", "Friday", "Saturday", "Sunday" };

		/// <summary>Three-letter day name to 1..7 (Monday = 1); 0 when it is not one.</summary>
		public static int GetWkDay(string S)
		{
			for (int i = 0; i < SBHTTPSConstants.__Global.WkDays.Length; i++)
				if (string.Equals(SBHTTPSConstants.__Global.WkDays[i], S, StringComparison.OrdinalIgnoreCase))
					return i + 1;
			return 0;
		}

		/// <summary>Full day name (RFC 850 dates) to 1..7 (Monday = 1); 0 when it is not one.</summary>
		public static int GetWeekDay(string S)
		{
			for (int i = 0; i < WeekDays.Length; i++)
				if (string.Equals(WeekDays[i], S, StringComparison.OrdinalIgnoreCase))
					return i + 1;
			return 0;
		}

		/// <summary>Three-letter month name to 1..12; 0 when it is not one.</summary>
		public static int GetMon(string S)
		{
			for (int i = 0; i < SBHTTPSConstants.__Global.Months.Length; i++)
				if (string.Equals(SBHTTPSConstants.__Global.Months[i], S, StringComparison.OrdinalIgnoreCase))
					return i + 1;
			return 0;
		}

		/// <summary>
		/// Finds the blank line that ends a header block in Buffer[Index, Size): CRLFCRLF, or LFLF
		/// when there is none. Delimiter gets the line break used (CRLF or LF), Hdrs the header
		/// bytes before the blank line, DlmLen the length of the line break. False when neither
		/// form is there.
		/// </summary>
		public static bool HTTPHeaderGetDelimiter(byte[] Buffer, int Index, int Size, ref byte[] Delimiter, ref byte[] Hdrs, ref int DlmLen)
		{
			int end = Math.Min(Size, Buffer == null ? 0 : Buffer.Length);
			int p = IndexOfBytes(Buffer, Index, end, new byte[] { 13, 10, 13, 10 });
			if (p >= 0)
				Delimiter = new byte[] { 13, 10 };
			else
			{
				p = IndexOfBytes(Buffer, Index, end, new byte[] { 10, 10 });
				if (p < 0)
					return false;
				Delimiter = new byte[] { 10 };
			}
			Hdrs = SBStrUtils.__Global.SBCopy(Buffer, Index, p - Index);
			DlmLen = Delimiter.Length;
			return true;
		}

		internal static int IndexOfBytes(byte[] Buffer, int From, int To, byte[] What)
		{
			for (int i = From; i <= To - What.Length; i++)
			{
				int j = 0;
				while (j < What.Length && Buffer[i + j] == What[j])
					j++;
				if (j == What.Length)
					return i;
			}
			return -1;
		}

		/// <summary>True for the characters a multipart boundary may hold (RFC 2046 5.1.1 bchars).</summary>
		public static bool IsBoundaryChar(char C)
		{
			return (C >= 'a' && C <= 'z') || (C >= 'A' && C <= 'Z') || (C >= '0' && C <= '9')
				|| "'()+_,-./:=? ".IndexOf(C) >= 0;
		}

		/// <summary>"hh:mm:ss" (the time-of-day of an HTTP date) to a time of day; a malformed value is a date/time error.</summary>
		public static TimeSpan StrToTimeEx(string S)
		{
			string[] parts = (S ?? "").Trim().Split(':');
			int h, m, s = 0;
			if (parts.Length != 3 || !int.TryParse(parts[0], out h) || !int.TryParse(parts[1], out m)
				|| !int.TryParse(parts[2], out s) || h < 0 || h > 23 || m < 0 || m > 59 || s < 0 || s > 60)
				throw new EElHTTPSError(100356, "Invalid date/time parameter");
			return new TimeSpan(h, m, s);
		}
	}
}
