/*
 * Parses and verifies DomainKeys/DKIM-style signature header fields. ParseSignature reads the a,
 * b, c, h, q and s tags of a header field through ExtractParamValue. It fills a TElDKSignature
 * with algorithm codes, canonicalization codes, decoded signature bytes, the signed header list
 * and the selector, using the codes of the dk* constants declared here. A TElDKSignature owns four
 * hash objects that callers feed. Verify finishes the one chosen by the digest code and checks it
 * against the RSA key of a TElDKDNSRecord, then optionally compares a base64 body hash and checks
 * expiry. The other helpers normalise strings, compare domains and convert between DateTime and
 * seconds since an epoch.
 */
using System;
using System.Text;
using System.Security.Cryptography;

using SBUtils;
using SBStrUtils;
using SBConstants;
using SBMIME;
using SBBaseClasses;
using SBMIMEConst;
using SBMIMEUtilities;
using SBArrayList;
using SBHashFunction;
using SBMath;
using  SBMD;
using SBMessages;
using SBSHA1;
using SBSHA256;
using SBCryptoProv;

namespace SBDomainKeys
{
	public partial class __Global
	{
		internal static string LowerCase(string S)
		{
			string Result = S.ToLower();
			return Result;
		}

		
		internal static int YearOf(DateTime TD)
		{
			int Result = TD.Year;
			return Result;
		}

		
		/// <summary>
		/// Returns true when every character of S is an ASCII digit (codes 48 to 57). A null or
		/// empty S skips the loop and yields true. The loop never exits early and only keeps
		/// ANDing, so "12a4" scans all four characters and returns false.
		/// </summary>
		internal static bool IsNumeric(string S)
		{
			int i;
			bool Result = true;
			int Help;
			{
				string endVar_001 = S;
				Help = (( endVar_001 == null )? (0) : ( endVar_001.Length )) - 1;
			}
			i = 0;
			if (i <= Help)
			{
				// Help becomes the length so the do-while stops after the last index; the
				// enclosing test allows the first pass only when S has at least one character.
				Help++;
				do
				{
					Result = Result && ((S[i] >= 48) && (S[i] <= 57));
					i++;
				}
				while (!( i == Help ));
			}
			return Result;
		}

		
		/// <summary>
		/// Converts to whole seconds since the epoch built in StartTime. It subtracts the two OLE
		/// Automation values, which count days, scales by 86400 and rounds. Example: a time one and
		/// a half days after the epoch gives 1.5 × 86400 = 129600. GetDateTimeFromSecondsCount is
		/// the inverse.
		/// </summary>
		internal static uint GetSecondsCount(System.DateTime NewTime)
		{
			uint Result;
			double Help, StartTime;

			StartTime = SBUtils.__Global.DateTimeToOADate(new DateTime(1970, 1, 1));
			Help = SBUtils.__Global.DateTimeToOADate(NewTime) - StartTime;
			Result = (uint)System.Math.Round(Help * 24 * 60 * 60);
			return Result;
		}

		
		/// <summary>
		/// Adds Seconds to the same midnight epoch used by GetSecondsCount; the whole uint range
		/// fits, reaching about 136 years past it.
		/// </summary>
		internal static DateTime GetDateTimeFromSecondsCount(uint Seconds)
		{
			DateTime Result = new DateTime(1970, 1, 1, 0, 0, 0);
			Result = Result.AddSeconds(Seconds);

			return Result;
		}

		
		/// <summary>
		/// Tab, LF and CR are first turned into spaces. Only the first space of each run is kept,
		/// and trailing whitespace is trimmed, but a leading space survives. Example: "  a\r\n b "
		/// becomes " a b". Null or empty input returns "".
		/// </summary>
		internal static string RemoveWhiteSpaces(string S)
		{
			int i, WSCount;
			char C;
			StringBuilder Temp;
			string Result = "";

			WSCount = 0;
			Temp = new StringBuilder();

			if ((( S== null) ? (0) : ( S.Length )) > 0)
			{
				int endVar_001 = (( S== null) ? (0) : ( S.Length )) - 1;
				for (i = 0; i <= endVar_001; i++)
				{
					C = S[i];
					if ((C == '\t') || (C == '\n') || (C == '\r'))
						C = ' ';
					if (C == ' ')
					{
						if (WSCount == 0) Temp.Append(C);
						WSCount++;
					}
					else
					{
						Temp.Append(C);
						WSCount = 0;
					}
				}
				Result = Temp.ToString().TrimEnd();
			}
			return Result;
		}
		
		
		/// <summary>
		/// True when Subdomain equals Domain, ignoring case. When Exact is false, it is also true
		/// when Subdomain ends in "." followed by Domain. Only Domain has the part up to its first
		/// '@' removed, so an address can be passed as Domain but not as Subdomain.
		/// </summary>
		internal static bool SameDomainOrSubdomain(string Subdomain, string Domain, 
			bool Exact)
		{
			bool Result;
			Domain = SBStrUtils.__Global.StringToLower(Domain);
			if (SBStrUtils.__Global.StringIndexOf(Domain, '@') >= 0)
				Domain = SBStrUtils.__Global.StringSubstring(Domain, SBStrUtils.__Global.StringIndexOf(Domain, '@') + 1, (( Domain== null) ? (0) : ( Domain.Length)));

			Subdomain = SBStrUtils.__Global.StringToLower(Subdomain);
			Result = Domain.Equals(Subdomain);
			if (!(Result) && !(Exact))
			{
				// The match must start exactly Domain.Length + 1 characters before the end of
				// Subdomain. "mail.example.com" matches "example.com" because the index is 4 = 16
				// - 11 - 1. "badexample.com" fails because it has no dot before the domain.
				int Index = SBStrUtils.__Global.StringIndexOf((Subdomain), "." + Domain);
				Result = (Index >= 0) && (Index == 
					(( Subdomain== null) ? (0) : ( Subdomain.Length)) - (( Domain== null) ? (0) : (Domain.Length)) - 1);
			}

			return Result;
		}


		/// <summary>
		/// Domain is expected to hold an address. Without an '@' the result is false. Otherwise
		/// only the text before the first '@' is matched against Mask by FilenameMatchesMask.
		/// </summary>
		internal static bool MatchMail(string Mask, string Domain)
		{
			bool Result = false;

			if (SBStrUtils.__Global.StringIndexOf(Domain, '@') < 0)
				return Result;
			Domain = SBStrUtils.__Global.StringSubstring(Domain, 0, SBStrUtils.__Global.StringIndexOf(Domain, '@') - 0);
			Result = SBStrUtils.__Global.FilenameMatchesMask(Domain, Mask, false);
			return Result;
		}
		
		
		/// <summary>
		/// First looks up Name as a parsed parameter of Field and returns its value trimmed.
		/// Otherwise the trimmed field Value must itself start with "Name=", compared using
		/// BoolStringCompareOption[1]. Everything after that prefix is then returned with leading
		/// CR, LF, space and tab removed: for Value "a=rsa-sha1; b=x" and Name "a", the result is
		/// "rsa-sha1; b=x". If neither case applies, the result is "".
		/// </summary>
		internal static string ExtractParamValue(TElMessageHeaderField Field, string Name)
		{
			StringBuilder S;
			string Result;

			if (Field.ParamExists(Name))
			{
				Result = SBStrUtils.__Global.StringTrim(Field.GetParamValue(Name));
			}
			else
			{
				Result = SBStrUtils.__Global.StringTrim(Field.Value);
				S = new StringBuilder(Name);
				S.Append('=');
				if(string.Compare(Result, 0, S.ToString(), 0,
					S.Length, SBConstants.__Global.BoolStringCompareOption[1]) == 0)
				{
					Result = Result.Substring(S.Length).TrimStart(new char[] {'\r', '\n',  ' ', '\t'});
				}
				else
				{
					Result = "";
				}
			}

			return Result;
		}
		
		
		/// <summary>
		/// Fills Signature from the tags of a signature header field. Returns 0 on success, 5 when
		/// b, c or s is missing or b is not valid base64, and 6 when a, c or q holds an unsupported
		/// value. Tags are read in the order a, b, c, h, q, s. The first failure returns at once,
		/// leaving in Signature the values set so far.
		/// </summary>
		internal static int ParseSignature(TElMessageHeaderField Field, 
			TElDKSignature Signature)
		{
			string Data;
			string S;
			int Len, Index;
			int Result;

			S = ExtractParamValue(Field, "a");
			// A missing a tag defaults to rsa-sha1. Matching here is exact, so "RSA-SHA1" returns
			// 6. The stored codes 0 and 1 for the digest and 0 for the signature correspond to
			// dkSHA1, dkSHA256 and dkRSA.
			if (SBStrUtils.__Global.StringIsEmpty(S)) S = "rsa-sha1";
			if (S.Equals("rsa-sha1"))
			{
				Signature.FDigestAlgorithm = 0;
				Signature.FSignatureAlgorithm = 0;
			}
			else if (S.Equals("rsa-sha256"))
			{
				Signature.FDigestAlgorithm = 1;
				Signature.FSignatureAlgorithm = 0;
			}
			else
			{
				Result = 6;
				return Result;
			}

			S = ExtractParamValue(Field, "b");
			if (SBStrUtils.__Global.StringIsEmpty(S))
			{
				Result = 5;
				return Result;
			}

			// Whitespace is stripped because the b value may be folded across lines; copying also
			// stops at the first ';'.
			S = RemoveTagWhiteSpaces(S);
			Len = S.Length;
			// Base64 output is never longer than its input, so the string length is a large enough
			// buffer. On success Len holds the decoded size and the array is shrunk to it; on
			// failure the array is emptied.
			SBUtils.__Global.SetLength(ref Signature.FData, Len);
			if (SBEncoding.__Global.Base64Decode(Encoding.UTF8.GetBytes(S), ref Signature.FData, ref Len) == 0)
				SBUtils.__Global.SetLength(ref Signature.FData, Len);
			else
			{
				SBUtils.__Global.SetLength(ref Signature.FData, 0);
				Result = 5;
				return Result;
			}

			S = ExtractParamValue(Field, "c");
			if (SBStrUtils.__Global.StringIsEmpty(S))
			{
				Result = 5;
				return Result;
			}

			// c has the form header/body: "relaxed/simple" gives header 1 and body 0, and
			// "relaxed" alone leaves the body at simple. Unlike a and q, an absent c is an error
			// (5). These comparisons use BoolStringCompareOption[1] rather than exact equality.
			Index = SBStrUtils.__Global.StringIndexOf(S, '/');
			if (Index >= 0)
			{
				Data = SBStrUtils.__Global.StringSubstring(S, Index + 1,
					(( S== null) ? (0) : ( S.Length)));
				S = SBStrUtils.__Global.StringSubstring(S, 0, Index - 0);
			}
			else
			{
				Data = "simple";
			}
			if (string.Compare(S, "simple", SBConstants.__Global.BoolStringCompareOption[1]) == 0)
				Signature.FHCanonicalization = 0;
			else if (string.Compare(S, "relaxed", SBConstants.__Global.BoolStringCompareOption[1]) == 0)
				Signature.FHCanonicalization = 1;
			else 
			{
				Result = 6;
				return Result;
			}
			if (string.Compare(Data, "simple", SBConstants.__Global.BoolStringCompareOption[1]) == 0)
				Signature.FBCanonicalization = 0;
			else if (string.Compare(Data, "relaxed", SBConstants.__Global.BoolStringCompareOption[1]) == 0)
				Signature.FBCanonicalization = 1;
			else 
			{
				Result = 6;
				return Result;
			}

			// h is stored unparsed, and an empty value is accepted.
			Signature.FHeaderFields = ExtractParamValue(Field, "h");

			// q defaults to dns/txt. Only the method dns with the option txt, or with no option,
			// passes; anything else returns 6. So FQueryType is always 0 past this point.
			S = ExtractParamValue(Field, "q");
			if (SBStrUtils.__Global.StringIsEmpty(S))
				S = "dns/txt";

			Index = SBStrUtils.__Global.StringIndexOf(S, '/');
			if (Index >= 0)
			{
				Data = SBStrUtils.__Global.StringSubstring(S, Index + 1,
					(( S== null) ? (0) : ( S.Length)));
				S = SBStrUtils.__Global.StringSubstring(S, 0, Index - 0);
			}
			else
			{
				Data = "txt";
			}
			if (string.Compare(S, "dns", SBConstants.__Global.BoolStringCompareOption[1]) == 0)
				Signature.FQueryType = 0;
			else 
			{
				Result = 6;
				return Result;
			}

			if (string.Compare(Data, "txt", SBConstants.__Global.BoolStringCompareOption[1]) != 0)
			{
				Result = 6;
				return Result;
			}

			Signature.FSelector = ExtractParamValue(Field, "s");

			// Because FQueryType is always 0 when this is reached, an empty s tag always fails
			// with 5.
			if (SBStrUtils.__Global.StringIsEmpty(Signature.FSelector) && (Signature.QueryType == 0))
			{
				Result = 5;
				return Result;
			}

			Result = 0;
			return Result;
		}

		
		/// <summary>
		/// Copies S without tab, LF, CR and space characters and stops after the first ';', which
		/// is itself kept. For example, "ab c\r\n d;e" yields "abcd;". A null S gives "".
		/// </summary>
		private static string RemoveTagWhiteSpaces(string S)
		{
			int i;
			string Result = "";

			int endVar_001 = (( S== null) ? (0) : ( S.Length)) - 1;
			for (i = 0; i <= endVar_001; i++)
			{
				if ((S[i] != '\t') && 
						!(S[i] == '\n') && 
						!(S[i] == '\r') && 
						!(S[i] == ' ') && 
						!(S[i] == '\n'))
					Result += new string(S[i], 1);
				if (S[i] == ';') break;
			}

			return Result;
		}

		/// <summary>
		/// Use these symbolic constants to indicate how a message state was changed by signer
		/// </summary>
		public const TSBDomainKeysSignerState dksHeaders = TSBDomainKeysSignerState.dksHeaders;

		/// <summary>
		/// Aliases of the TSBDomainKeysSignerState members.
		/// </summary>
		public const TSBDomainKeysSignerState dksBody = TSBDomainKeysSignerState.dksBody;

		/// <summary>
		/// Use these symbolic constants to specify which key algorithm should be used to sign the message
		/// </summary>
		public const short dkRSA = 0;
		/// <summary>
		/// Use these symbolic constants to choose which canonicalization should be performed while signing or verifying a message.
		/// </summary>
		public const short dkSimple = 0;
		/// <summary>
		/// Canonicalization codes stored by ParseSignature in FHCanonicalization and
		/// FBCanonicalization.
		/// </summary>
		public const short dkRelaxed = 1;
		/// <summary>
		/// Use these symbolic constants to choose which hash algorithm should be performed while signing or verifying a message.
		/// </summary>
		public const short dkSHA1 = 0;
		/// <summary>
		/// ParseSignature stores 1 for rsa-sha256; Verify then finishes FHashSHA256 or
		/// FHashSHA256_L.
		/// </summary>
		public const short dkSHA256 = 1;
		/// <summary>
		/// Use these symbolic constants to choose which method should be used to receive DKIM or ADSP DNS records.
		/// </summary>
		public const short dkDNS = 0;
		/// <summary>
		/// Use these symbolic constants to choose which status has been detected during signature verification.
		/// </summary>
		public const short dkNone = 0;
		/// <summary>
		/// Of these status values, Verify can return dkNoSignature, dkRevoked, dkNoKey,
		/// dkBadFormat, dkGood, dkBad and dkExpired.
		/// </summary>
		public const short dkGood = 1;
		public const short dkBad = 2;
		public const short dkNoKey = 3;
		public const short dkRevoked = 4;
		public const short dkNoSignature = 5;
		public const short dkBadFormat = 6;
		public const short dkNonParticipant = 7;
		public const short dkExpired = 8;
		public const short dkNotExact = 9;
		public const short dkBadGranularity = 10;
		public const short dkUnknown = 11;

		/// <summary>
		/// Use these symbolic constants to identify source address in a message being verified
		/// </summary>
		public const short dkvHeaders = 0;
		public const short dkvBody = 1;

		/// <summary>
		/// Use these symbolic constants to specify sender role of email's sender
		/// </summary>
		public const short dkvSender = 0;
		public const short dkvAuthor = 1;

		/// <summary>
		/// Three separate code groups follow: DNS record, signer and verifier. Each group restarts
		/// at 0 for success, so a code's meaning depends on which group produced it.
		/// </summary>
		public const int SB_DK_DNS_ERROR_SUCCESS = 0;
		public const int SB_DK_DNS_ERROR_NODATA = 1;
		public const int SB_DK_DNS_ERROR_NOPARAMS = 2;
		public const int SB_DK_DNS_ERROR_NOKEY = 3;
		public const int SB_DK_DNS_ERROR_INVALID_KEYTYPE = 4;
		public const int SB_DK_DNS_ERROR_INVALID_KEYDATA = 5;
		public const int SB_DK_SIGNER_ERROR_SUCCESS = 0;
		public const int SB_DK_SIGNER_ERROR_INVALID_STATE = 1;
		public const int SB_DK_SIGNER_ERROR_INVALID_HEADER = 2;
		public const int SB_DK_SIGNER_ERROR_EMPTY_HEADER = 3;
		public const int SB_DK_SIGNER_ERROR_INVALID_SENDER = 4;
		public const int SB_DK_SIGNER_ERROR_SEVERAL_SENDERS = 5;
		public const int SB_DK_SIGNER_ERROR_NO_DOMAIN = 6;
		public const int SB_DK_SIGNER_ERROR_NO_AUTHOR = 7;
		public const int SB_DK_SIGNER_ERROR_NO_PRIVATE_KEY = 8;
		public const int SB_DK_SIGNER_ERROR_NO_SELECTOR = 9;
		public const int SB_DK_SIGNER_ERROR_FAILURE = 10;
		public const int SB_DK_VERIFIER_ERROR_SUCCESS = 0;
		public const int SB_DK_VERIFIER_ERROR_INVALID_STATE = 1;
		public const int SB_DK_VERIFIER_ERROR_INVALID_HEADER = 2;
		public const int SB_DK_VERIFIER_ERROR_NO_ADDRESS = 3;
		public const int SB_DK_VERIFIER_ERROR_NO_SIGNATURE = 4;
		public const int SB_DK_VERIFIER_ERROR_INVALID_FORMAT = 5;
		public const int SB_DK_VERIFIER_ERROR_UNKNOWN_ALGORITHM = 6;
		public const int SB_DK_VERIFIER_ERROR_FAILURE = 7;
		public const int SB_DK_VERIFIER_ERROR_DOMAIN_MISMATCH = 8;
		public const int SB_DK_VERIFIER_ERROR_INVALID_TIMESTAMP = 9;
		public const int SB_DK_VERIFIER_ERROR_SIGNATURE_EXPIRED = 10;

		public const string SDKInvalidPrivateKey = "Invalid private key";
		public const string SDKInvalidSignerState = "Cannot change property value in the current state";
		public const string SDKCannotGenerateKey = "Cannot generate DNS key";
	}
	
	// ElDKSignature types begin

    public class TElDKSignature : TSBDisposableBase
    {
        /// <summary>
        /// Verify returns dkNoSignature unless this is true; Clear resets it, and ParseSignature
        /// does not set it.
        /// </summary>
        protected internal bool FAvailable;
        protected internal short FHCanonicalization;
        protected internal short FBCanonicalization;
        /// <summary>
        /// FHashSHA1 and FHashSHA256 hold the digest that Verify checks against the RSA signature.
        /// </summary>
        protected internal TElHashFunction FHashSHA1;
        protected internal TElHashFunction FHashSHA256;
        /// <summary>
        /// The _L pair is finished only when VerifierBodyHashLimit is non-empty, and its base64
        /// result must equal that string.
        /// </summary>
        protected internal TElHashFunction FHashSHA1_L;
        protected internal TElHashFunction FHashSHA256_L;
        /// <summary>
        /// Decoded bytes of the b tag, passed to ValidateSignature.
        /// </summary>
        protected internal byte[] FData;
        protected internal short FDigestAlgorithm;
        protected internal string FDomain;
        protected internal string FAddress;
        protected internal string FHeaderFields;
        protected internal int FIndex;
        protected internal bool FHashed;
        protected internal short FQueryType;
        protected internal string FSelector;
        protected internal short FSignatureAlgorithm;
        /// <summary>
        /// The expected base64 hash for the _L pair, exposed as VerifierBodyHashLimit; when it is
        /// empty, that comparison is skipped.
        /// </summary>
        protected internal string FSourceBodyHashLimitString;
        protected internal string FBodyHashLimitString;
        /// <summary>
        /// Big-integer form of FBodyHashLimitString, built by SetBodyHashLimit; FBodyHashDone is
        /// set back to 0 by every HashClear.
        /// </summary>
        protected internal TLInt FBodyHashLimit;
        protected internal TLInt FBodyHashDone;
        /// <summary>
        /// Clear sets FSignatureTime to the current time, and an empty FSignatureExpired disables
        /// the expiry check in Verify.
        /// </summary>
        protected internal DateTime FSignatureTime;
        protected internal DateTime FSignatureExpired;
        /// <summary>
        /// Owned by this object: Clear and Destroy free it.
        /// </summary>
        protected internal TElMessageHeaderField FSignatureField;
        protected internal string GetBodyHashLimit()
        {
            string Result = FBodyHashLimitString;
            return Result;
        }

        
        /// <summary>
        /// An empty Data leaves all state untouched. Otherwise Data must consist only of decimal
        /// digits to be taken as the limit.
        /// </summary>
        protected internal void SetBodyHashLimit(string Data)
        {
            TLInt TmpSt;
            int i;
            if (!(SBStrUtils.__Global.StringIsEmpty(Data)))
            {
                // Any non-empty value first resets the limit, the done counter and the string to
                // zero. So a value with a non-digit, such as "12x", leaves the limit at "0".
                SBMath.__Global.LInit(ref FBodyHashDone, "0");
                SBMath.__Global.LInit(ref FBodyHashLimit, "0");
                FBodyHashLimitString = "0";
                int endVar_001 = (( Data== null) ? (0) : ( Data.Length)) - 1;
                for (i = 0; i <= endVar_001; i++)
                {
                    if ((Data[i] < 48) || (Data[i] > 57))
                        return;
                }
                string S = Data;
                TLInt Help;
                
                // Builds the big integer one leading digit at a time. Each pass multiplies
                // FBodyHashLimit by the value LInit makes of "A", adds the digit and drops it from
                // S. The temporaries are destroyed in finally even if an SBMath call throws.
                SBMath.__Global.LCreate(out TmpSt);
                SBMath.__Global.LCreate(out Help);
                try
                {
		            while (S != "")
		            {
		                SBMath.__Global.LInit(ref TmpSt, "A");
		                SBMath.__Global.LMult(FBodyHashLimit, TmpSt, ref Help);
		                SBMath.__Global.LInit(ref TmpSt, SBStrUtils.__Global.StringSubstring(S, 0, 1));
		                SBMath.__Global.LAdd(Help, TmpSt, ref FBodyHashLimit);
		                S = SBStrUtils.__Global.StringSubstring(S, 1, (( S== null) ? (0) : (S.Length)));
		            }            	
                }
                finally
                {
	                SBMath.__Global.LDestroy(ref TmpSt);
    	            SBMath.__Global.LDestroy(ref Help);
                }

                // Data is stored as given only after every character passed the digit check.
                FBodyHashLimitString = Data;
            }
        }
        
        /// <summary>
        /// The TLInt values and all four hash objects must exist before Clear runs, because Clear
        /// resets them through LInit and HashClear. FSignatureField is set to null first because
        /// Clear frees it.
        /// </summary>
        public TElDKSignature()
        {
            TElDKSignature o = this;
            SBMath.__Global.LCreate(out FBodyHashDone);
            SBMath.__Global.LCreate(out FBodyHashLimit);
            FSignatureField = null;
            FHashSHA1 = new TElHashFunction(28929, (TElCustomCryptoProvider)null);
            FHashSHA1_L = new TElHashFunction(28929, (TElCustomCryptoProvider)null);
            FHashSHA256 = new TElHashFunction(28932, (TElCustomCryptoProvider)null);
            FHashSHA256_L = new TElHashFunction(28932, (TElCustomCryptoProvider)null);
            o.Clear();
        }

        /// <summary>
        /// Clear runs first because it still uses the hash objects and the big integers; they are
        /// destroyed only afterwards, and FreeAndNil leaves each field null.
        /// </summary>
        public override void Destroy()
        {
            TElDKSignature o = this;
            o.Clear();
            SBMath.__Global.LDestroy(ref FBodyHashDone);
            SBMath.__Global.LDestroy(ref FBodyHashLimit);
            {
                object o_ref = FHashSHA1;
    	        SBUtils.__Global.FreeAndNil(ref o_ref);
    	        FHashSHA1 = (TElHashFunction)o_ref;
            }
            {
                object o_ref = FHashSHA256;
    	        SBUtils.__Global.FreeAndNil(ref o_ref);
    	        FHashSHA256 = (TElHashFunction)o_ref;
            }
            {
                object o_ref = FHashSHA1_L;
    	        SBUtils.__Global.FreeAndNil(ref o_ref);
    	        FHashSHA1_L = (TElHashFunction)o_ref;
            }
            {
                object o_ref = FHashSHA256_L;
    	        SBUtils.__Global.FreeAndNil(ref o_ref);
    	        FHashSHA256_L = (TElHashFunction)o_ref;
            }
            base.Destroy();
        }

        /// <summary>
        /// Returns the object to its unparsed state and frees the owned header field.
        /// FSignatureTime becomes the current time, and the body-hash limit goes back to "0" with
        /// an empty expected hash.
        /// </summary>
        public void Clear()
        {
            TElDKSignature o = this;
            FAvailable = false;
            FHCanonicalization = 0;
            FBCanonicalization = 0;
            o.HashClear();
            {
                object o_ref = FSignatureField;
                SBUtils.__Global.FreeAndNil(ref o_ref);
                FSignatureField = (TElMessageHeaderField)o_ref;
            }
            SBUtils.__Global.SetLength(ref FData, 0);
            FDigestAlgorithm = 0;
            FDomain = SBStrUtils.__Global.EmptyString;
            FHeaderFields = SBStrUtils.__Global.EmptyString;
            FIndex = -1;
            FQueryType = 0;
            FSelector = SBStrUtils.__Global.EmptyString;
            FSignatureAlgorithm = 0;
            FHashed = false;
            SBMath.__Global.LInit(ref FBodyHashLimit, "0");
            FBodyHashLimitString = "0";
            FSourceBodyHashLimitString = SBStrUtils.__Global.EmptyString;
            FSignatureTime = SBUtils.__Global.DateTimeNow();
            FSignatureExpired = SBUtils.__Global.EmptyDateTime();
        }

        /// <summary>
        /// Resets all four hash objects and the done counter without touching parsed tag values, so
        /// the same parsed signature can be hashed again.
        /// </summary>
        public void HashClear()
        {
            FHashSHA1.Reset();
            FHashSHA256.Reset();
            FHashSHA1_L.Reset();
            FHashSHA256_L.Reset();
            SBMath.__Global.LInit(ref FBodyHashDone, "0");
        }
        
        /// <summary>
        /// Four checks return before any hash is finished, in this order: no parsed signature,
        /// revoked key, missing key, and key type mismatch. Then the digest chosen by
        /// FDigestAlgorithm is finished and checked against FData with the RSA modulus and exponent
        /// of the DNS key. A good result can still become dkBad on a body-hash mismatch, or
        /// dkExpired.
        /// </summary>
        public short Verify(TElDKDNSRecord DNS)
        {
            SBUtils.__Global.CheckLicenseKey();
            byte[] Hash;
            int Len;
            byte[] Data;
            short Result;

            if (!FAvailable)
            {
                Result = SBDomainKeys.__Global.dkNoSignature;
                return Result;
            }
            // Revoked is tested before Available because Revoke sets both flags.
            if (DNS.PublicKey.Revoked)
            {
                Result = SBDomainKeys.__Global.dkRevoked;
                return Result;
            }
            if (!DNS.PublicKey.Available )
            {
                Result = SBDomainKeys.__Global.dkNoKey;
                return Result;
            }
            if (FSignatureAlgorithm != DNS.PublicKey.KeyType)
            {
                Result = SBDomainKeys.__Global.dkBadFormat;
                return Result;
            }

            switch (FDigestAlgorithm)
            {
                case SBDomainKeys.__Global.dkSHA1:
                    Hash = FHashSHA1.Finish();
                    break;
                case SBDomainKeys.__Global.dkSHA256:
                    Hash = FHashSHA256.Finish();
                    break;
                default:
                    Result = SBDomainKeys.__Global.dkBadFormat;
                    return Result;
            }
            
            switch (FSignatureAlgorithm)
            {
                case SBDomainKeys.__Global.dkRSA:
					// The cast relies on a key whose KeyType equals dkRSA being a
					// TElDKRSAPublicKey.
					if (SBRSA.__Global.ValidateSignature(Hash, ((TElDKRSAPublicKey)(DNS.PublicKey)).Modulus, ((TElDKRSAPublicKey)(DNS.PublicKey)).Exponent,
						FData))
						Result = SBDomainKeys.__Global.dkGood;
                    else
                        Result = SBDomainKeys.__Global.dkBad;
                    break;

                default:
                    Result = SBDomainKeys.__Global.dkBadFormat;
                    return Result;
            }

            SBUtils.__Global.ReleaseArray(ref Hash);
            if ((Result == SBDomainKeys.__Global.dkGood) && 
                    !(SBStrUtils.__Global.StringIsEmpty(FSourceBodyHashLimitString)))
            {
                // No default is needed here: any other digest code already returned dkBadFormat
                // from the first switch.
                switch (FDigestAlgorithm)
                {
                    case SBDomainKeys.__Global.dkSHA1:
                        Hash = FHashSHA1_L.Finish();
                        break;
                    case SBDomainKeys.__Global.dkSHA256:
                        Hash = FHashSHA256_L.Finish();
                        break;
                }

                Len = 0;
                Data = SBUtils.__Global.EmptyArray();

                // The first Base64Encode call gets an empty buffer and a Len of 0 so that Len
                // receives the needed size. After the buffer is sized, the second call does the
                // encoding, and a failure there counts as dkBad.
                SBEncoding.__Global.Base64Encode(Hash, ref Data, ref Len, false);
                SBUtils.__Global.SetLength(ref Data, Len);
                if (!(SBEncoding.__Global.Base64Encode(Hash, ref Data, ref Len, false)))
                {
                    Result = SBDomainKeys.__Global.dkBad;
                    return Result;
                }

                SBUtils.__Global.SetLength(ref Data, Len);
                SBUtils.__Global.ReleaseArray(ref Hash);
                // The encoded hash is compared as a string with VerifierBodyHashLimit; any
                // difference turns dkGood into dkBad.
                if (!(SBStrUtils.__Global.StringEquals(FSourceBodyHashLimitString, SBUtils.__Global.StringOfBytes(Data))))
                {
                    Result = SBDomainKeys.__Global.dkBad;
                }
                SBUtils.__Global.ReleaseArray(ref Data);
            }
            // Expiry applies only to a good result with a set FSignatureExpired. A signing time
            // after the expiry gives dkExpired, and otherwise the current time being past the
            // expiry does. Example: an expiry one hour ago with an earlier or empty signing time
            // yields dkExpired from the second test.
            if ((Result == SBDomainKeys.__Global.dkGood) &&
                    !(SBUtils.__Global.IsEmptyDateTime(FSignatureExpired)))
            {
                if (!(SBUtils.__Global.IsEmptyDateTime(FSignatureTime)) && (SBUtils.__Global.DateTimeAfter(FSignatureTime, FSignatureExpired)))
                    Result = SBDomainKeys.__Global.dkExpired;
                else if (SBUtils.__Global.DateTimeAfter(SBUtils.__Global.DateTimeNow(), FSignatureExpired))
                    Result = SBDomainKeys.__Global.dkExpired;
            }
            return Result;
        }
        
        public bool Available { get { return FAvailable; } }
        public short HeaderCanonicalization { get { return FHCanonicalization; } }
        public short BodyCanonicalization { get { return FBCanonicalization; } }
        public short DigestAlgorithm { get { return FDigestAlgorithm; } }
        public string Domain { get { return FDomain; } set { FDomain = value; } }
        public string Address { get { return FAddress; } }
        public short QueryType { get { return FQueryType; } }
        public string Selector { get { return FSelector; } }
        public short SignatureAlgorithm { get { return FSignatureAlgorithm; } }
        /// <summary>
        /// BodyHashLimit passes through the digit check of SetBodyHashLimit. VerifierBodyHashLimit
        /// is stored raw and used by Verify as the expected base64 hash.
        /// </summary>
        public string BodyHashLimit { get { TElDKSignature o = this; return o.GetBodyHashLimit(); } set { TElDKSignature o = this; o.SetBodyHashLimit(value); } }
        public string VerifierBodyHashLimit { get { return FSourceBodyHashLimitString; } set { FSourceBodyHashLimitString = value; } }
        public DateTime SignatureTime { get { return FSignatureTime; } set { FSignatureTime = value; } }
        public DateTime SignatureExpired { get { return FSignatureExpired; } set { FSignatureExpired = value; } }
        public bool Hashed { get { return FHashed; } set { FHashed = value; } }

        public virtual MetaClass GetMetaClass() { return MetaClass.Instance; }

        public class MetaClass
        {
            public static readonly MetaClass Instance;

            protected MetaClass()
            {
            }

            static MetaClass()
            {
                Instance = new MetaClass();
            }

            public virtual Type ActualType()
            {
                return typeof(TElDKSignature);
            }

            public virtual object @new()
            {
                return new TElDKSignature();
            }
        }
}
	
	// ElDKSignature types end

	public class Unit : __Global
	{
	}
}
