using System;

namespace SBMIME
{
	public partial class __Global
	{
		/// <summary>True when S has the addr-spec shape local@domain (something on both sides of one '@').</summary>
		public static bool IsEmail(string S)
		{
			if (string.IsNullOrEmpty(S))
				return false;
			int at = S.LastIndexOf('@');
			return at > 0 && at < S.Length - 1;
		}

		/// <summary>S put in double quotes (with '"' and '\' escaped) when it holds characters a header atom cannot carry; otherwise S itself.</summary>
		public static string Enquote(string S)
		{
			string Result = S;
			SetInQuotationMarks(ref Result);
			return Result;
		}
	}

	/// <summary>Field index values for TElMessageHeader.GetField: hfkCustom picks the first field of the name.</summary>
	public static class TElHeaderFieldKind
	{
		public const int hfkCustom = 0;
	}

	/// <summary>Result codes of the message-part handlers.</summary>
	public static class CONST_SBMIMEERR
	{
		public const int SBMIMEERR_OK = __Global.EL_OK;
	}
}

namespace SBBeansUtils
{
	public class __Global
	{
		/// <summary>True for the characters an unquoted local part may hold: RFC 5322 atext and the '.' between atoms.</summary>
		public static bool IsValidForAtom(char C)
		{
			return (C >= 'a' && C <= 'z') || (C >= 'A' && C <= 'Z') || (C >= '0' && C <= '9')
				|| "!#$%&'*+-/=?^_`{|}~.".IndexOf(C) >= 0;
		}
	}
}
