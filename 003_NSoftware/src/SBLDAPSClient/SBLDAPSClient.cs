using System;
using SBTypes;
using SBBaseClasses;
using SBUtils;
using SBLDAPSCore;
using SBStringList;
using SBLists;
using SBStrUtils;
using SBEncoding;
using SBDumper;

namespace SBLDAPSClient
{

	/// <summary>
	/// Allowed plain-text search equality
	/// </summary>
	public enum TSBLDAPSEquality : int
	{
		leEqual, // Value must be equal to the attribute
		leNotEqual, // Value must not be equal to the attribute
		leAny, // Attribute must contain any value
		leContains, // Attribute must contain the submitted value
		leDoesNotContain, // Attribute must not contain the submitted value
		leLessOrEqual, // Attribute must be less or equal to the value submitted
		leGreaterOrEqual, // Attribute must be greater or equal to the value submitted
		leApproximately // Attribute and submitted value must be approximately equal
	}

	/// <summary>
	/// Logical operator for the search request
	/// </summary>
	public enum TSBLDAPSLogicalOperator : int
	{
		loAnd, // The record must satisfy all of the specified conditions
		loOr // The record must satisfy at least one of the specified conditions
	}

	/// <summary>
	/// Ordered collection of response messages. It owns the messages it holds: Destroy frees each
	/// one, so a message still in the list must not be freed elsewhere.
	/// </summary>
	public class TElLDAPResponse : TSBDisposableBase
	{
		/// <summary>
		/// Lists all messages in this response.
		/// To access item I of the list <CODE>Messages</CODE>, use <CODE>Messages[I]</CODE>.
		/// </summary>
		[System.Runtime.CompilerServices.IndexerName("Messages")]
		public TElLDAPMessage this[int Index]
		{
			get
			{
				return GetMessage(Index);
			}
		}

		private ArrayList FMessages;

		/// <summary>
		/// The class attribute requests generation of asynchronous wrappers for the retriever's
		/// methods.
		/// </summary>
		private TElLDAPMessage GetMessage(int Index)
		{
			TElLDAPMessage Result;
			Result = FMessages[Index] as TElLDAPMessage;
				return Result;
		}

		private int GetMessagesCount()
		{
			int Result;
			Result = FMessages.Count;
				return Result;
		}


		public TElLDAPResponse() : base()
		{
			
			FMessages = new ArrayList();
			}

		public override void Destroy()
		{
			TElLDAPMessage msg;
			int i;
			// Frees every message before freeing the list itself. The list is needed to reach the
			// messages.
			for (i = 0; i <= FMessages.Count - 1; i++)
			{
				msg = FMessages[i] as TElLDAPMessage;
				object __tmpMsg = msg;
				SBUtils.__Global.FreeAndNil(ref  __tmpMsg);
				msg = (TElLDAPMessage)__tmpMsg;
			}
			//
			object __tmpFMessages = FMessages;
			SBUtils.__Global.FreeAndNil(ref  __tmpFMessages);
			FMessages = (ArrayList)__tmpFMessages;
			//
			base.Destroy();
		}

		/// <summary>
		/// Adds entry to the list of responses.
		/// </summary>
		/// <param name="Msg"> New response message. </param>
		public void  Add(ref TElLDAPMessage Msg)
		{
			
			// Duplicates are not checked, so the same message added twice is freed twice in
			// Destroy.
			FMessages.Add(Msg);
			}

		/// <summary>
		/// Removes selected entry from the list of response messages.
		/// </summary>
		/// <param name="Msg"> Response message to remove. </param>
		public void  Remove(ref TElLDAPMessage Msg)
		{
			
			// Only the reference is dropped. The message is not freed, so the caller owns it
			// afterwards.
			FMessages.Remove(Msg);
		}

		/// <summary>
		/// Number of response messages.
		/// </summary>
		public int Count
		{
			get
			{
				return GetMessagesCount();
			}
		}
	}

	/// <summary>
	/// Parses an LDAP URL into its constituent parts, according to RFC 1959.
	/// </summary>
	public class TElLDAPURL : TSBDisposableBase
	{
		private string FURL;
		private string FHost;
		private ushort FPort;
		private string FDN;
		private TElStringList FAttributes;
		private TSBLDAPScope FScope;
		private string FFilter;
		private string FExtensions;

		/// <summary>
		/// Holds an invididual LDAP URL as a string.<br />
		/// </summary>
		public string URL
		{
			get
			{
				return FURL;
			}
		}
		/// <summary>
		/// Holds the host portion of an LDAP URL.<br />
		/// </summary>
		public string Host
		{
			get
			{
				return FHost;
			}
		}
		/// <summary>
		/// Holds the port portion of an LDAP URL.<br />
		/// </summary>
		public ushort Port
		{
			get
			{
				return FPort;
			}
		}
		/// <summary>
		/// Holds the DN portion of an LDAP URL.<br />
		/// </summary>
		public string DN
		{
			get
			{
				return FDN;
			}
		}
		/// <summary>
		/// Holds the attribute list portion of an LDAP URL.<br />
		/// There is at least one item in the Attributes List. Read each item from the list by using an indexed loop <br />
		/// to get each string in the list using the Strings property where Index is in the range 0 to Count -1. <br />
		/// </summary>
		public TElStringList Attributes
		{
			get
			{
				return FAttributes;
			}
		}
		/// <summary>
		/// Holds the scope portion of an LDAP URL.<br />
		/// </summary>
		public TSBLDAPScope Scope
		{
			get
			{
				return FScope;
			}
		}
		/// <summary>
		/// Holds the filter portion of an LDAP URL.<br />
		/// </summary>
		public string Filter
		{
			get
			{
				return FFilter;
			}
		}
		/// <summary>
		/// Holds the extensions portion of an LDAP URL.<br />
		/// </summary>
		public string Extensions
		{
			get
			{
				return FExtensions;
			}
		}

		/// <summary>
		/// This method takes an LDAP URL as described in rfc1959 and populates the host, port, scope, etc. from it.
		/// </summary>
		/// <param name="URL"> The URL to be processed. </param>
		/// <param name="vHost"> The host portion of the URL. </param>
		/// <param name="vPort"> The port number where the server is accessible. </param>
		/// <param name="vDN"> The distinguished name to use when searching. </param>
		/// <param name="vAttributes"> The attributes to retrieve. </param>
		/// <param name="vScope"> The scope of the search. </param>
		/// <param name="vFilter"> Used to filter the results. </param>
		/// <param name="vExtensions"> Extensions to pass to the LDAP server. </param>
		private void  ParseLdapUrl(string URL, ref string vHost, ref ushort vPort, ref string vDN, ref TElStringList vAttributes, ref TSBLDAPScope vScope, ref string vFilter, ref string vExtensions)
		{
		    TElLDAPURL self = this;
			string protocol = null, endHost = null, urlBody = null;
			string str = null, passwd = null, user = null;
			// Debug tracing runs only when a dumper is installed and its level is above errors
			// only.
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlError)
			{
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, "", "LDAP", "SBLDAPSClient", "TElLDAPURL", "ParseLdapUrl", "URL: " + URL);
			}
			//
			TElStringList parts = new TElStringList();
			try
			{
				// Parse the URL and check for a valid LDAP URL
				//
				SBStrUtils.__Global.ParseURL(URL, true, ref protocol, ref user, ref passwd, ref vHost, ref vPort, ref str, ref endHost, ref urlBody);
				// A URL without an explicit port falls back to the standard LDAP port 389.
				if (vPort == 0)
				{
					vPort = __Global.SB_LDAP_PORT;
				}
				// Only the ldap scheme is accepted, in any letter case. Any other scheme raises
				// error 84.
				if (protocol.ToUpper() != "LDAP")
				{
					// The URL is not valid.
					throw new EElLDAPSClientError(84, "Invalid LDAP URL %s", URL);
				}
				// The leading slash of the path is dropped so that the first '?'-separated part is
				// the bare DN.
				if (str != null && str.Length > 0 && str[0] == '/')
				{
					str = SBStrUtils.__Global.StringRemove(str, 0, 1);
				}

				// Example: "cn=CA??sub" splits into "cn=CA", "" and "sub". An empty middle part is
				// kept, but an empty part after a final '?' is not added.
				__Global.Split(str + urlBody, '?', new char[] {}, ref parts);
				int partCount = parts.Count;
				// An LDAP URL has at most five '?'-separated parts: DN, attributes, scope, filter
				// and extensions. An empty path gives zero parts and is rejected.
				if (partCount <= 0 || partCount >= 6)
				{
					throw new EElLDAPSClientError(84, "Invalid LDAP URL %s", URL);
				}
				vDN = parts[0];
				if (parts.Count >= 2)
				{
					// Spaces inside the attribute list are skipped. For example, "cn, mail" yields
					// "cn" and "mail".
					__Global.Split(parts[1], ',', new char[] {' '}, ref vAttributes);
				}
				else
				{
					// With no attribute part, the list defaults to the single attribute
					// certificateRevocationList. This is the same list that vAttributes refers to
					// when called from the constructor.
					self.Attributes.Add("certificateRevocationList");
				}
				if (parts.Count >= 3)
				{
					// Scope names are matched case-sensitively. Any value other than base, one or
					// sub raises error 84.
					if (parts[2] == "base")
					{
						vScope = TSBLDAPScope.scBase;
					}
					else if (parts[2] == "one")
					{
						vScope = TSBLDAPScope.scOneLevel;
					}
					else if (parts[2] == "sub")
					{
						vScope = TSBLDAPScope.scSubTree;
					}
					else
					{
						throw new EElLDAPSClientError(84, "Invalid LDAP URL %s", URL);
					}
				}
				else
				{
					vScope = TSBLDAPScope.scBase;
				}
				if (parts.Count >= 4)
				{
					vFilter = parts[3];
					// The variable partCount is reused here to hold the filter length.
					partCount = (vFilter != null) ? vFilter.Length : 0;
					// A bare filter such as "cn=x" is wrapped in parentheses to form a valid
					// filter expression.
					if ((vFilter != null) && (vFilter.Length > 0) && (vFilter[0] != '(') && (vFilter[partCount - 1] != ')'))
					{
						vFilter = "(" + vFilter + ")";
					}
				}
				if (parts.Count == 5)
				{
					vExtensions = parts[4];
				}
			}
			finally
			{
				{
					// The temporary list is freed even when parsing throws, and the locals are
					// reset to empty strings.
					object __tmpparts = parts;
					SBUtils.__Global.FreeAndNil(ref  __tmpparts);
					parts = (TElStringList)__tmpparts;
				}
				protocol = "";
				str = "";
				passwd = "";
				user = "";
				endHost = "";
				urlBody = "";
			}
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlError)
			{
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, "", "LDAP", "SBLDAPSClient", "TElLDAPURL", "ParseLdapUrl", "vHost: " + vHost);
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, "", "LDAP", "SBLDAPSClient", "TElLDAPURL", "ParseLdapUrl", "vPort: " + SBStrUtils.__Global.IntToStr(vPort));
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, "", "LDAP", "SBLDAPSClient", "TElLDAPURL", "ParseLdapUrl", "vDN: " + vDN);
				if (vAttributes != null)
				{
					SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, "", "LDAP", "SBLDAPSClient", "TElLDAPURL", "ParseLdapUrl", "vAttributes: " + SBStrUtils.__Global.IntToStr(vAttributes.Count));
					int lastIndex = vAttributes.Count - 1;
					for (int I = 0; I <= lastIndex; I++)
					{
						SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, "", "LDAP", "SBLDAPSClient", "TElLDAPURL", "ParseLdapUrl", vAttributes[I]);
					}
				}
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, "", "LDAP", "SBLDAPSClient", "TElLDAPURL", "ParseLdapUrl", "vScope: " + SBStrUtils.__Global.IntToStr((int)vScope)
					);
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, "", "LDAP", "SBLDAPSClient", "TElLDAPURL", "ParseLdapUrl", "vFilter: " + vFilter);
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, "", "LDAP", "SBLDAPSClient", "TElLDAPURL", "ParseLdapUrl", "vExtensions: " + vExtensions);
			}
		}

		/// <summary>
		/// Creates TElLDAPURL and populates its properties with information from the supplied LDAP URL.
		/// </summary>
		public TElLDAPURL(string URL) : base()
		{
			// Fields are preset before parsing, so parts the URL omits keep these defaults: empty
			// strings and base scope.
			TElLDAPURL self = this;
			FURL = URL;
			//
			FAttributes = new TElStringList();
			FHost = "";
			FDN = "";
			FFilter = "";
			FExtensions = "";
			FScope = TSBLDAPScope.scBase;
			// The URL is percent-decoded before parsing, so the URL property keeps the raw form
			// while the other properties hold decoded values.
			self.ParseLdapUrl(SBEncoding.__Global.URLDecode(URL, false), ref FHost, ref FPort, ref FDN, ref FAttributes, ref FScope, ref FFilter, ref FExtensions);
		}

		/// <summary>
		/// Destroys this TElLDAPURL object.
		/// </summary>
		public override void Destroy()
		{
			//
			object __tmpFAttributes = FAttributes;
			SBUtils.__Global.FreeAndNil(ref  __tmpFAttributes);
			FAttributes = (TElStringList)__tmpFAttributes;
			FHost = "";
			FDN = "";
			FFilter = "";
			FExtensions = "";
			//
			base.Destroy();
		}
	}

	/// <summary>
	/// The component facilitates performing a simple property-value conditional search on a DAP/LDAP server.
	/// </summary>
	public class TElLDAPSSearchFilter : TSBDisposableBase
	{
		/// <summary>
		/// Indicates if the search filter is empty.
		/// </summary>
		public bool IsEmpty
		{
			get
			{
		        return GetEmpty();
			}
		}

		/// <summary>
		/// TSBLDAPSLogicalOperator - last operator type.
		/// </summary>
		private TSBLDAPSLogicalOperator FLastOperator;
		
		/// <summary>
		/// String - recent filter data.
		/// </summary>
		private string FFilter;
		
		/// <summary>
		/// Integer - recent filter count.
		/// </summary>
		private int FCount;

		private bool GetEmpty()
		{
			bool Result;
			Result = FCount == 0;
				return Result;
		}


		/// <summary>
		/// Create TElLDAPSSearchFilter object.
		/// </summary>
		public TElLDAPSSearchFilter() : base()
		{
			
			// FFilter stays unset until the first condition is added. FCount is the only emptiness
			// marker.
			FCount = 0;
			}

		/// <summary>
		/// Create TElLDAPSSearchFilter object.
		/// </summary>
		public TElLDAPSSearchFilter(TSBLDAPSLogicalOperator LogicalOperator, string Attribute, TSBLDAPSEquality Equality, string Value) : base()
		{
		    TElLDAPSSearchFilter self = this;
			//
			FCount = 0;
			self.AddCondition(LogicalOperator, Attribute, Equality, Value);
		}

		public override void Destroy()
		{
			//
			base.Destroy();
		}
		
		// combines all together and returns results.

		/// <summary>
		/// Returns completed filter string.
		/// </summary>
		public override string ToString()
		{
			string Result;
			// The builder keeps the outer group open so that more conditions can be appended. It
			// is closed here on output.
			if (FCount == 0)
			{
				Result = "";
			}
			else if (FCount == 1)
			{
				// With a single condition, the operator group is not emitted and only the
				// condition itself is returned.
				Result = SBStrUtils.__Global.StringSubstring(FFilter, 3, FFilter.Length - 2);
			}
			else
			{
				// Example: two AND conditions are held as "(&(a=1)(b=2)" and returned as
				// "(&(a=1)(b=2))".
				Result = FFilter + ")";
			}
			return Result;
		}
		
		// adds a formatted filter to the resultant filter.

		/// <summary>
		/// New filter condition to search for. Creates a new filter part with the given parameters and concatenate it with the previous one combining by the specified operator.
		/// </summary>
		public void  AddCondition(TSBLDAPSLogicalOperator LogicalOperator, string Attribute, TSBLDAPSEquality Equality, string Value = "")
		{
			if (FCount == 0)
			{
				// The first condition opens the group with the operator it was given.
				FFilter = "(" + GetOperatorString(LogicalOperator);
				FLastOperator = LogicalOperator;
			}
			if (FCount > 0 && FLastOperator != LogicalOperator)
			{
				// A different operator wraps everything built so far as one operand. For example,
				// "(&(a=1)(b=2)" becomes "(|(&(a=1)(b=2))" before the new condition is appended.
				FFilter = "(" + GetOperatorString(LogicalOperator) + FFilter + ")";
				FLastOperator = LogicalOperator;
			}
			// Every value except the one for leAny passes through escaping, so a user value cannot
			// inject wildcards or parentheses.
			string EncodedValue = EscapeFilterValue(Value);
			if (Equality == TSBLDAPSEquality.leEqual)
			{
				FFilter = FFilter + "(" + Attribute + "=" + EncodedValue + ")";
			}
			if (Equality == TSBLDAPSEquality.leNotEqual)
			{
				FFilter = FFilter + "(!(" + Attribute + "=" + EncodedValue + "))";
			}
			if (Equality == TSBLDAPSEquality.leAny)
			{
				// leAny ignores the value and tests only whether the attribute is present.
				FFilter = FFilter + "(" + Attribute + "=*)";
			}
			if (Equality == TSBLDAPSEquality.leContains)
			{
				FFilter = FFilter + "(" + Attribute + "=*" + EncodedValue + "*)";
			}
			if (Equality == TSBLDAPSEquality.leDoesNotContain)
			{
				FFilter = FFilter + "(!(" + Attribute + "=*" + EncodedValue + "*))";
			}
			if (Equality == TSBLDAPSEquality.leLessOrEqual)
			{
				FFilter = FFilter + "(" + Attribute + "<=" + EncodedValue + ")";
			}
			if (Equality == TSBLDAPSEquality.leGreaterOrEqual)
			{
				FFilter = FFilter + "(" + Attribute + ">=" + EncodedValue + ")";
			}
			if (Equality == TSBLDAPSEquality.leApproximately)
			{
				FFilter = FFilter + "(" + Attribute + "~=" + EncodedValue + ")";
			}
			FCount++;
		}

		// Encodes filter special characters of an assertion value (RFC 4515).

		private static string EscapeFilterValue(string Value)
		{
			// A null value is treated as an empty string.
			if (Value == null)
			{
				return "";
			}
			System.Text.StringBuilder sb = new System.Text.StringBuilder(Value.Length);
			foreach (char c in Value)
			{
				switch (c)
				{
					// Each special character becomes a backslash followed by two hex digits. For
					// example, "a*b" becomes "a\2ab".
					case '*': sb.Append("\\2a"); break;
					case '(': sb.Append("\\28"); break;
					case ')': sb.Append("\\29"); break;
					case '\\': sb.Append("\\5c"); break;
					case '\0': sb.Append("\\00"); break;
					default: sb.Append(c); break;
				}
			}
			return sb.ToString();
		}
		
		// Returns AND/OR
		
		private static string GetOperatorString(TSBLDAPSLogicalOperator LogicalOperator)
		{
			// An operator outside the two defined values yields null.
			string Result = default(string);
			if (LogicalOperator == TSBLDAPSLogicalOperator.loAnd)
			{
				Result = "&";
			}
			else if (LogicalOperator == TSBLDAPSLogicalOperator.loOr)
			{
				Result = "|";
			}
			return Result;
		}
	}

	public class __Global
	{
        public const TSBLDAPAuthenticationType autSimple = TSBLDAPAuthenticationType.autSimple;
        public const TSBLDAPAuthenticationType autSASL = TSBLDAPAuthenticationType.autSASL;
        public const TSBLDAPSEquality leEqual = TSBLDAPSEquality.leEqual;
        public const TSBLDAPSEquality leNotEqual = TSBLDAPSEquality.leNotEqual;
        public const TSBLDAPSEquality leAny = TSBLDAPSEquality.leAny;
        public const TSBLDAPSEquality leContains = TSBLDAPSEquality.leContains;
        public const TSBLDAPSEquality leDoesNotContain = TSBLDAPSEquality.leDoesNotContain;
        public const TSBLDAPSEquality leLessOrEqual = TSBLDAPSEquality.leLessOrEqual;
        public const TSBLDAPSEquality leGreaterOrEqual = TSBLDAPSEquality.leGreaterOrEqual;
        public const TSBLDAPSEquality leApproximately = TSBLDAPSEquality.leApproximately;
        public const TSBLDAPSLogicalOperator loAnd = TSBLDAPSLogicalOperator.loAnd;
        public const TSBLDAPSLogicalOperator loOr = TSBLDAPSLogicalOperator.loOr;
        public const int SB_LDAP_PORT = 389;

		internal static long G_TickCounter = 0;

		/// <summary>
		/// Increments a process-wide counter with no synchronization.
		/// </summary>
		internal static void TickCounter()
		{
			G_TickCounter++;
		}

		// Splits string to parts using delimiter character
		// the parts are added to the list

		internal static void Split(string InStr, char Delim, char[] Skip, ref TElStringList List)
		{
			int i;
			string st = "";
			int len = (InStr != null) ? InStr.Length : 0;
			for (i = 0; i <= len - 1; i++)
			{
				if (CharIn(InStr[i], Skip))
				{
					continue;
				}
				else if (InStr[i] == Delim)
				{
					List.Add(st);
					st = "";
					continue;
				}
				else
				{
					st = st + new String(new char[] {InStr[i]});
					// The final piece is added only when the last character is neither a delimiter
					// nor a skipped character.
					if (i == len - 1)
					{
						List.Add(st);
						st = "";
					}
				}
			}
		}

		private static bool CharIn(char C, char[] Arr)
		{
			int i;
			// A null set matches no character.
			if (Arr != null)
			{
				for (i = 0; i <= Arr.Length - 1; i++)
				{
					if (Arr[i] == C)
					{
						return true;
					}
				}
			}
			return false;
		}
	}

	public class Unit : __Global {}
}
