using System;

namespace SBWebDAVServer
{
	public partial class TElWebDAVServer
	{
		/// <summary>Access control (RFC 3744) settings: principal backend and privilege events.</summary>
		public TElWebDAVACLOptions ACLOptions
		{
			get { return FACLOptions; }
		}

		/// <summary>CardDAV (RFC 6352) settings.</summary>
		public TElCardDAVOptions CardDAVOptions
		{
			get { return FCardDAVOptions; }
		}

		/// <summary>How many properties the server knows (standard and added ones).</summary>
		public int PropertiesCount
		{
			get { return GetPropertiesCount(); }
		}

		/// <summary>CalDAV (RFC 4791) settings.</summary>
		public TElCalDAVOptions CalDAVOptions
		{
			get { return FCalDAVOptions; }
		}
	
		/// <summary>
		/// The date of a single date/date-time iCalendar property (DTSTART, DTEND, DUE, TRIGGER
		/// ...), the empty date when it holds none (e.g. a TRIGGER given as a duration). HasTime
		/// tells whether the value carries a time of day (DATE-TIME) rather than a whole day (DATE).
		/// </summary>
		protected internal DateTime EvaluateCalDAVTimeToDateTime(SBVCard.TElDirInfoPropertiesList P, ref bool HasTime)
		{
			string Value = P.SingleProperty.Value;
			SBVCard.TElDirInfoAttribute ValueType = P.SingleProperty.AttributeByName("VALUE");
			HasTime = (Value != null) && Value.IndexOf('T') >= 0
				&& !(ValueType != null && string.Equals(ValueType.Value, "DATE", StringComparison.OrdinalIgnoreCase));
			return SBWebDAVCommon.__Global.CalDAVTimeToDateTime(Value);
		}

		/// <summary>
		/// Reads an iCalendar duration (RFC 5545 3.3.6): ["+"/"-"] "P" then either weeks ("nW")
		/// or days ("nD") and/or a time part "T" with hours, minutes and seconds ("nH", "nM",
		/// "nS") in that order. False when the text is not such a duration.
		/// </summary>
		protected internal bool ParseCalDAVDuration(string Value, ref bool IsNegative, ref int Weeks, ref int Days, ref int Hours, ref int Minutes, ref int Seconds)
		{
			string S = (Value ?? "").Trim().ToUpperInvariant();
			int i = 0;
			IsNegative = false;
			Weeks = Days = Hours = Minutes = Seconds = 0;
			if (i < S.Length && (S[i] == '+' || S[i] == '-'))
			{
				IsNegative = S[i] == '-';
				i++;
			}
			if (i >= S.Length || S[i] != 'P')
				return false;
			i++;
			bool inTime = false, any = false;
			string order = "WD";
			int last = -1;
			while (i < S.Length)
			{
				if (S[i] == 'T')
				{
					if (inTime)
						return false;
					inTime = true;
					order = "HMS";
					last = -1;
					i++;
					continue;
				}
				int start = i;
				while (i < S.Length && char.IsDigit(S[i]))
					i++;
				if (i == start || i >= S.Length)
					return false;
				int n;
				if (!int.TryParse(S.Substring(start, i - start), out n))
					return false;
				int k = order.IndexOf(S[i]);
				if (k <= last)
					return false;
				last = k;
				switch (S[i])
				{
					case 'W': Weeks = n; break;
					case 'D': Days = n; break;
					case 'H': Hours = n; break;
					case 'M': Minutes = n; break;
					case 'S': Seconds = n; break;
				}
				any = true;
				i++;
			}
			// A week duration stands alone; a "T" needs at least one time element after it.
			if (!any || (Weeks > 0 && (Days > 0 || inTime)) || (inTime && last < 0))
				return false;
			return true;
		}

		/// <summary>Start moved by the duration (backwards when IsNegative).</summary>
		protected internal DateTime CalDAVDurationToDateTime(DateTime Start, bool IsNegative, int Weeks, int Days, int Hours, int Minutes, int Seconds)
		{
			TimeSpan D = new TimeSpan(Weeks * 7 + Days, Hours, Minutes, Seconds);
			return IsNegative ? Start - D : Start + D;
		}
	
		/// <summary>
		/// One supported-privilege element of the supported privilege set (RFC 3744 5.3): the
		/// privilege, "abstract" when the ACL options list it as abstract, and its description with
		/// the description's language. Read-free-busy is the CalDAV privilege (RFC 4791 6.1.1).
		/// </summary>
		protected internal SBXMLCore.TElXMLDOMElement hhm(SBXMLCore.TElXMLDOMDocument D, short Privilege)
		{
			string NS = "DAV:", Name;
			if (Privilege == __Global.wdpCalReadFreeBusy)
			{
				Name = "read-free-busy";
				NS = "urn:ietf:params:xml:ns:caldav";
			}
			else
				Name = __Global.PrivilegeToStr(Privilege);
			SBXMLCore.TElXMLDOMElement Result = D.CreateElementNS("DAV:", AppendPrefix("DAV:", "supported-privilege"));
			SBXMLCore.TElXMLDOMElement P = D.CreateElementNS("DAV:", AppendPrefix("DAV:", "privilege"));
			Result.AppendChild(P);
			P.AppendChild(D.CreateElementNS(NS, AppendPrefix(NS, Name)));
			short[] Abstract = ACLOptions.FAbstractPrivileges;
			if (Abstract != null && Array.IndexOf(Abstract, Privilege) >= 0)
				Result.AppendChild(D.CreateElementNS("DAV:", AppendPrefix("DAV:", "abstract")));
			string Description = "", Language = "en";
			DoGetPrivilegeDescription(Privilege, ref Description, ref Language);
			SBXMLCore.TElXMLDOMElement Desc = D.CreateElementNS("DAV:", AppendPrefix("DAV:", "description"));
			Desc.SetAttributeNS("http://www.w3.org/XML/1998/namespace", "lang", Language);
			Desc.TextContent = Description;
			Result.AppendChild(Desc);
			return Result;
		}
	}
}
