#if !FILE_1
#define FILE_1
using SBWebDAVCommon;
using SBStrUtils;
using SBSSLConstants;
using SBCertStorage;
using SBDigestStorage;
using SBCRL;
using SBCRLStorage;
using SBOCSPClient;
using SBCryptoProv;
using SBPEMUtils;
using SBPKCS1;
using SBRandom;
using SBX509;
using SBSSLCommon;
using SBTLSCommon;
using SBSSLServer;
using SBTLSServer;
using SBTLSCertCache;
using SBHTTPSCommon;
using SBHTTPSParser;
using SBXMLDefs;
using SBXMLCore;
using SBXMLParser;

namespace SBWebDAVServer
{
	/// <summary>
	/// Implements the ascii-casemap collation as defined by RFC 4790.
	/// </summary>
	public class TElWebDAVAsciiCollation : TElWebDAVCollation
	{

		public TElWebDAVAsciiCollation()
		{
			FName = "i;ascii-casemap";
		}

		public override void Destroy()
		{
			base.Destroy();
		}
		
		public override int Compare(string S1, string S2)
		{
			int Result;
			Result = SBStrUtils.__Global.CompareText(S1, S2);
			return Result;
		}
		public override bool StartsWith(string S, string SubS)
		{
			bool Result;
			Result = SBStrUtils.__Global.StringStartsWith(S, SubS);
			return Result;
		}
		public override bool EndsWith(string S, string SubS)
		{
			bool Result;
			Result = SBStrUtils.__Global.StringEndsWith(S, SubS);
			return Result;
		}
		public override bool Equals(string S1, string S2)
		{
			bool Result;
			Result = SBStrUtils.__Global.StringEquals(S1, S2);
			return Result;
		}
		public override int IndexOf(string S, string SubS)
		{
			int Result;
			Result = SBStrUtils.__Global.StringIndexOf(S, SubS);
			return Result;
		}
	}

	/// <summary>
	/// Implements the unicode-casemap collation as defined by RFC 4790.
	/// </summary>
	public class TElWebDAVUnicodeCollation : TElWebDAVCollation
	{

		public TElWebDAVUnicodeCollation()
		{
			FName = "i;unicode-casemap";
		}

		public override void Destroy()
		{
			base.Destroy();
		}
		
		public override int Compare(string S1, string S2)
		{
			int Result;
			Result = SBStrUtils.__Global.CompareText(S1, S2);
			return Result;
		}
		public override bool StartsWith(string S, string SubS)
		{
			bool Result;
			Result = SBStrUtils.__Global.StringStartsWith(S, SubS);
			return Result;
		}
		public override bool EndsWith(string S, string SubS)
		{
			bool Result;
			Result = SBStrUtils.__Global.StringEndsWith(S, SubS);
			return Result;
		}
		public override bool Equals(string S1, string S2)
		{
			bool Result;
			Result = SBStrUtils.__Global.StringEquals(S1, S2);
			return Result;
		}
		public override int IndexOf(string S, string SubS)
		{
			int Result;
			Result = SBStrUtils.__Global.StringIndexOf(S, SubS);
			return Result;
		}
	}

	/// <summary>
	/// Implements the octet collation as defined in RFC 4790.
	/// </summary>
	public class TElWebDAVOctetCollation : TElWebDAVCollation
	{
		public TElWebDAVOctetCollation()
		{
			FName = "i;octet";
		}
		public override void Destroy()
		{
			base.Destroy();
		}

		public override int Compare(string S1, string S2)
		{
			return string.CompareOrdinal(S1, S2);
		}
		public override bool StartsWith(string S, string SubS)
		{
			return SBStrUtils.__Global.StringStartsWith(S, SubS);
		}
		public override bool EndsWith(string S, string SubS)
		{
			return SBStrUtils.__Global.StringEndsWith(S, SubS);
		}
		public override bool Equals(string S1, string S2)
		{
			return SBStrUtils.__Global.StringEquals(S1, S2);
		}
		public override int IndexOf(string S, string SubS)
		{
			return SBStrUtils.__Global.StringIndexOf(S, SubS);
		}
	}
}
#endif // FILE_1
