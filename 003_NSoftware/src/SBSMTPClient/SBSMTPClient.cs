/*
 * Supplies the SMTP layer's error type, error codes, message texts, option bit values and
 * per-command lists of accepted reply codes, along with static helpers. EncodeXtext turns a string
 * into an ASCII form by escaping bytes of its UTF-8 encoding, and ArrayIndexOf searches a bounded
 * byte range. CompareSASLValues and CompareSASLLists work together to order client "name=number"
 * entries by number, highest first, and keep those the server list also holds. The helpers share
 * no state except the static tick counter, which TickCounter increments.
 */
using System;
using System.Text;

using SBStrUtils;
using SBUtils;
using SBConstants;
using SBTypes;
using SBStringList;
using SBCmdSSLClient;
using static SBUtils.__Global;
using static SBStrUtils.__Global;

namespace SBSMTPClient
{
	internal static class TSMTPCodeSet
	{
		public static short[] Values;
	}

	/// <summary>
	/// SMTP error type; its constructors forward unchanged to EElSSLCmdClientError, so handlers for
	/// that type or for EElSimpleSSLClientError also catch it.
	/// </summary>
	public class EElSMTPError : SBCmdSSLClient.EElSSLCmdClientError
	{
		public EElSMTPError(string AMessage)
			: base(AMessage)
		{   		
		}

		public EElSMTPError(int AErrorCode, string AMessage)
			: base(AErrorCode, AMessage)
		{
		}        

		public EElSMTPError(int AErrorCode, int ASupplErrorCode, string AMessage)
			: base(AErrorCode, ASupplErrorCode, AMessage)
		{
		}

        public EElSMTPError(int AErrorCode, string AMessage, Exception InnerException)
			: base(AErrorCode, AMessage, InnerException)
		{
		}

		public EElSMTPError(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage)
			: base(AErrorCode, AMessage, AInsertErrorCodeToMessage)
		{
		}

		public EElSMTPError(int AErrorCode, string AMessageFormat, string Param1)
			: base(AErrorCode, AMessageFormat, Param1)
		{
		}

		public EElSMTPError(int AErrorCode, string AMessageFormat, int Param1)
			: base(AErrorCode, AMessageFormat, Param1)
		{
		}

		public EElSMTPError(int AErrorCode, string AMessageFormat, string Param1, int Param2)
			: base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElSMTPError(int AErrorCode, string AMessageFormat, int Param1, string Param2)
			: base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElSMTPError(int AErrorCode, string AMessageFormat, int Param1, int Param2)
			: base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElSMTPError(int AErrorCode, string AMessageFormat, string Param1, string Param2)
			: base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElSMTPError(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3)
			: base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
		{
		}

		public EElSMTPError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3)
			: base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
		{
		}

		public EElSMTPError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4)
			: base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4)
		{
		}

		public EElSMTPError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1)
			: base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
		{
		}

		public EElSMTPError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1)
			: base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
		{
		}

		public EElSMTPError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2)
			: base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElSMTPError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2)
			: base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElSMTPError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2)
			: base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}
	}

	public class __Global
	{
		/// <summary>
		/// SMTP error codes are built from this facility value, the error flag and a small index:
		/// 0x29000 + 0x0800 + 1 gives 0x29801 for an invalid reply, and 0x29802 to 0x29806 follow
		/// the same pattern with indexes 2 to 6.
		/// </summary>
		public const int ERROR_FACILITY_SMTP = 0x29000;
		public const int ERROR_SMTP_ERROR_FLAG = 0x0800;
		public const int SB_SMTP_ERROR_INVALID_REPLY = 0x29801;

		/// <summary>
		/// Texts with %d expect one integer argument when formatted, such as a reply or error code.
		/// </summary>
		internal const string SInvalidReply = "Invalid server reply code %d";
		internal const string SErrorSSLNegotiation = "Server cannot perform SSL negotiation due to error %d";
		internal const string SMailAssemblyFailed = "Mail message assembly failed with error %d";
		internal const string SInvalidDomainForLogin = "Unaccepted domain name";
		internal const string SUnacceptedReply = "Unaccepted server reply code %d";
		internal const string SAuthFailed = "User authentication failed";
		internal const string SNoApplicableSaslMechanisms = "No SASL mechanisms supported by both the client and the server";
		internal const string SNoOriginator = "No message originator found";
		internal const string SMultipleOriginators = "Multiple message originators found";
		internal const string SNoRecipients = "No message recipients found";
		internal const string SHeaderParsingFailed = "Failed to parse message header";
		internal const string SInvalidParameter = "Invalid parameter";
		internal const string SNoAuthentication = "No authentication method enabled from those supported by the server";

		public const int SB_SMTP_ERROR_NO_DOMAIN_FOR_LOGIN = 0x29802;
		public const int SB_SMTP_ERROR_INVALID_PARAMETER = 0x29803;
		public const int SB_SMTP_ERROR_NO_APPLICABLE_SASL_MECH = 0x29804;
		public const int SB_SMTP_ERROR_AUTH_FAILED = 0x29805;
		public const int SB_SMTP_ERROR_NO_AUTHENTICATION = 0x29806;

        /// <summary>
        /// 64 * 1024 is 65536 bytes, and 1024 * 1024 is 1048576 bytes.
        /// </summary>
        public const int DefaultChunkSize = 64 * 1024;
        public const int DefaultBufferSize = 1024 * 1024;

        /// <summary>
        /// The delivery notification values 1, 2 and 4 are separate bits, so more than one can be
        /// set in a single short.
        /// </summary>
        public const short sdnSuccess = 1;
        public const short sdnFailure = 2;
        public const short sdnDelay = 4;

        public const short srtFull = 1;
        public const short srtHeaders = 2;

        /// <summary>
        /// The authentication method values are also separate bits: 1, 2 and 4.
        /// </summary>
        public const short smtpPlain = 1;
        public const short smtpLogin = 2;
        public const short smtpSASL = 4;

		public const TSBSMTPState ssPlain = TSBSMTPState.ssPlain;
		public const TSBSMTPState ssEncrypted = TSBSMTPState.ssEncrypted;

		/// <summary>
		/// Process-wide counter shared by every caller; TickCounter adds one per call.
		/// </summary>
		internal static long G_TickCounter = 0;

		internal static void TickCounter()
		{
			G_TickCounter++;
		}

        /// <summary>
        /// Each array lists the reply codes one SMTP step accepts, in the short[] form that SendCmd
        /// takes as AcceptCodes; passed there, a code not listed makes SendCmd raise an error.
        /// EHLOAccCodes also lists 500, 502, 504 and 550, so those refusals come back as a return
        /// value rather than an exception.
        /// </summary>
        internal static readonly short[] StartTLSAccCodes = new Int16[] {220};
        internal static readonly short[] EHLOAccCodes = new Int16[] {250, 500, 502, 504, 550};
        internal static readonly short[] FROMAccCodes = new Int16[] {250};
        internal static readonly short[] RCPTAccCodes = new Int16[] {250, 251};
        internal static readonly short[] DATAAccCodes = new Int16[] {354};
        internal static readonly short[] AuthPlainAccCodes = new Int16[] {235};
        internal static readonly short[] AuthLoginAccCodes = new Int16[] {334};
        internal static readonly short[] AuthLoginUserAccCodes = new Int16[] {334};
        internal static readonly short[] AuthLoginPassAccCodes = new Int16[] {235};
        /// <summary>
        /// Accepting both 334 and 235 lets one list cover a step that may either receive another
        /// server challenge or a success reply.
        /// </summary>
        internal static readonly short[] AuthLoginSASLCodes = new Int16[] {334, 235};
        internal static readonly short[] RSETAccCodes = new Int16[] {250};
        internal static readonly short[] BDATAccCodes = new Int16[] {250};
        internal static readonly short[] QUITAccCodes = new Int16[] {221};
        internal static readonly byte[] MessageEnd = new byte[] {13, 10, 46, 13, 10};

        /// <summary>
        /// Returns the empty string for empty input. Every UTF-8 byte outside 33..126, and the
        /// bytes of '+' and '=', becomes '+' followed by two uppercase hex digits; other bytes are
        /// copied as characters. Example: "a b=" gives "a+20b+3D", and 'é' becomes its two UTF-8
        /// bytes as "+C3+A9".
        /// </summary>
        internal static string EncodeXtext(string S)
        {
            string result = EmptyString;
            if (StringIsEmpty(S))
                return result;

            byte[] src = StrToUTF8(S);
            StringBuilder b = new StringBuilder();

			int count = Length(src);
			int count1 = count - 1;
            for (int i = 0; i <= count1; i++)
            {
                byte c = src[i];
                if (c < '!' || c > '~' || c == '+' || c == '=')
                {
                    b.Append('+');
                    b.Append(StringToUpper(IntToHex(c, 2)));
                }
                else
                    b.Append(Convert.ToChar(c));
            }

            result = b.ToString();
            ReleaseArray(ref src);
            return result;
        }

		/// <summary>
		/// Returns the index of the first byte equal to What within Count bytes from StartIndex, or
		/// -1. A start outside the array gives -1, Count is cut back to the array's end, and a
		/// Count of zero or less searches nothing. Example: for a 10-byte array with StartIndex 8
		/// and Count 5, Count becomes 2 and only indexes 8 and 9 are checked.
		/// </summary>
		internal static int ArrayIndexOf(byte[] Arr, byte What, int StartIndex, int Count)
        {
            if ((StartIndex < 0) || (StartIndex >= Length(Arr)))
            {
                return -1;
            }

            if (StartIndex + Count > Length(Arr))
                Count = Length(Arr) - StartIndex;

            if (Count > 0)
			{
				int count1 = StartIndex + Count - 1;
                for (int i = StartIndex; i <= count1; i++)
                {
                    if (Arr[i] == What)
                        return i;
                }
            }

            return -1;
        }

		/// <summary>
		/// Returns true when entry I's number is greater than entry K's, reading each number from
		/// the text after the first '='. An entry whose number does not parse becomes -1, and the
		/// result is then false whichever side it is on; a stored value of -1 is treated the same
		/// way.
		/// </summary>
		internal static bool CompareSASLValues(TElStringList CompareList, int I, int K)
        {
            bool result = false;
			string v1, v2;
			int i1, i2;

			v1 = CompareList[I];
            v2 = CompareList[K];

            int p1 = StringIndexOf(v1, '=');
            int p2 = StringIndexOf(v2, '=');

            v1 = StringSubstring(v1, p1 + 1);
            v2 = StringSubstring(v2, p2 + 1);

            i1 = StrToIntDef(v1, -1);
            i2 = StrToIntDef(v2, -1);

            if ((i1 != -1) && (i2 != -1) && (i1 > i2))
                result = true;

            ReleaseString(ref v1);
            ReleaseString(ref v2);

            return result;
        }

        /// <summary>
        /// Returns the entry names from ClientList ordered by number, highest first, keeping only
        /// names that ServerList contains; returns null when none match. Each pass picks the
        /// highest remaining entry from a copy, checks its name and removes it, so ClientList
        /// itself is not changed. Example: client numbers 1, 5 and 3 are taken in the order 5, 3,
        /// 1; if the server lacks the 5 entry, the result holds the 3 entry's name, then the 1
        /// entry's.
        /// </summary>
        internal static string[] CompareSASLLists(TElStringList ClientList, TElStringList ServerList)
        {
            string[] result = null;
            int i, max, j;
            TElStringList cl = new TElStringList();

			string n;
			try
			{
				cl.Assign(ClientList);
                j = 1;
                while (cl.Count > 0)
                {
                    max = 0;
                    int count1 = cl.Count - 1;
                    // Only a strictly greater number replaces max, so with equal numbers the
                    // earlier entry is chosen; if the entry at index 0 does not parse, nothing can
                    // replace it and it is taken first.
                    for (i = 0; i <= count1; i++)
                    {
                        if (CompareSASLValues(cl, i, max))
                            max = i;
                    }
                
                    n = cl.Name(max);
                    if (ServerList.IndexOf(n) >= 0)
                    {
                        // The array grows by one slot per match, so its length equals the number
                        // of names in common.
                        SetLength(ref result, j);
                        result[j - 1] = n;
                        j++;
                    }

					ReleaseString(ref n);
                
                    cl.RemoveAt(max);
                }
            }
            finally
            {
            	// cl goes through an object variable because FreeAndNil takes a ref object; the
            	// copy is freed even if a lookup throws.
            	object cl_ = (object)cl;
            	FreeAndNil(ref cl_);
            	cl = (TElStringList)cl_;
            }

            return result;
        
        }
	}

	public class Unit : __Global
	{
	}

	internal static class TSBSMTPDSNOptions
	{
		public static short Value;
	}

	internal static class TSBSMTPDSNReturnType
	{
		public static short Value;
	}

	internal static class TSBSMTPAuthentication
	{
		public static short Value;
	}
}
