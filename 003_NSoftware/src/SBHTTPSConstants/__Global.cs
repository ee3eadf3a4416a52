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
