using System;

namespace SBHTTPSConstants
{
	public class __Global
	{
		/// <summary>Request methods by client code minus one (1 GET, 2 POST, 3 HEAD, 4 OPTIONS, 5 DELETE, 6 TRACE, 7 PUT, 8 CONNECT); the order of TSBHTTPMethod.</summary>
		public static readonly string[] HTTPCommandStrings = new string[] { "GET", "POST", "HEAD", "OPTIONS", "DELETE", "TRACE", "PUT", "CONNECT" };
		/// <summary>Indexed by TSBHTTPVersion.</summary>
		public static readonly string[] HTTPVersionStrings = new string[] { "HTTP/1.0", "HTTP/1.1" };
		/// <summary>Day names for HTTP dates, Monday first (index weekday - 1, Monday = 1).</summary>
		public static readonly string[] WkDays = new string[] { "Mon", "Tue", "Wed", "Thu", "Fri", "Sat", "Sun" };
		public static readonly string[] Months = new string[] { "Jan", "Feb", "Mar", "Apr", "May", "Jun", "Jul", "Aug", "Sep", "Oct", "Nov", "Dec" };
	}
}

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

		/// <summary>"hh:mm:ss" (seconds optional) to a time of day; a malformed value is a date/time error.</summary>
		public static TimeSpan StrToTimeEx(string S)
		{
			string[] parts = (S ?? "").Trim().Split(':');
			int h, m, s = 0;
			if (parts.Length < 2 || parts.Length > 3 || !int.TryParse(parts[0], out h) || !int.TryParse(parts[1], out m)
				|| (parts.Length == 3 && !int.TryParse(parts[2], out s)) || h < 0 || h > 23 || m < 0 || m > 59 || s < 0 || s > 60)
				throw new EElHTTPSError(100356, "Invalid date/time parameter");
			return new TimeSpan(h, m, s);
		}
	}
}
