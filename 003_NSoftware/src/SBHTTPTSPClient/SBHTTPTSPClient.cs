/*
 * Sends a timestamp query over HTTP POST through a caller-supplied HTTPS client and hands the
 * reply to the inherited TSP logic for parsing and checking. Timestamp builds the request with
 * CreateRequest and posts it to URL as application/timestamp-query. It collects the response body
 * in a temporary memory stream attached as the client's OutputStream, then checks for status 200
 * and an accepted Content-Type before calling ProcessReply and MatchTSPRequirements. Failures are
 * reported through DoTSPError, and a non-200 status is also raised through OnHTTPError. HTTPClient
 * and URL must be set before Timestamp is called.
 */
using SBUtils;
using SBDomainUtils;
using SBConstants;
using SBTSPClient;
using System;


using System.Collections.Generic;


using SBSimpleBuff;
using SBCustomCSP;
using SBTypes;
using SBTimestamp;
using SBTCPBlackboxClient;
using SBHTTPSClient;
using SBTSPUtils;
using SBTSPBlackboxClient;
using SBCSPGenericRSA;
using SBASN1Tree;
using SBX509;
using SBSMIME;
using SBCustomCertStorage;
using SBRandom;
using SBCRLCommon;
using SBPKCS11;
using SBHTTPConst;
using SBHTTPTSPServer;
using SBRDN;
using SBPFXUtils;
using SBPEM;
using SBMIME;
using SBMessageHandlers;
using SBBlackboxCMSHandler;
using SBCommonCSP;
using SBECDefinitions;
using SBLDAP;
using System.Runtime.CompilerServices;
using SBTSPBase;
using SBStrUtils;
using SBInetUtil;
using static SBHTTPTSPClient.__Global;

namespace SBHTTPTSPClient
{
	/// <summary>
	/// Accepted reply Content-Type values, written in upper case because the received header is
	/// upper-cased before it is compared.
	/// </summary>
	public class __Global
	{
		internal const string sTimestampReply = "APPLICATION/TIMESTAMP-REPLY";
		internal const string sTimestampResponse = "APPLICATION/TIMESTAMP-RESPONSE";
		internal const string sTimestampQuery = "APPLICATION/TIMESTAMP-QUERY";
		internal const string sTimestampOctetStream = "APPLICATION/OCTET-STREAM";
		internal const string sTimestampResult = "APPLICATION/TIMESTAMP-RESULT";
		internal const string sTimestampBinaryOctetStream = "BINARY/OCTET-STREAM";
        internal const string sApplicationJSON = "APPLICATION/JSON";
    }

	public class Unit : __Global {}

	[PopulateAsyncMethods(true)]
	public class TElHTTPTSPClient : TElCustomTSPClient
	{
		/// <summary>
		/// The client is supplied by the caller and only referenced here: Destroy clears the
		/// reference but does not free the client.
		/// </summary>
		protected SBHTTPSClient.TElHTTPSClient FHTTPClient;
		protected string FURL;
		protected TSBHTTPTSPErrorEvent FOnHTTPError;

		protected void DoHTTPError(int ResponseCode)
		{
			if ( FOnHTTPError != null )
			{
				FOnHTTPError(this, ResponseCode);
			}
		}

		protected void SetHTTPClient(SBHTTPSClient.TElHTTPSClient Value)
		{
			if ( FHTTPClient != Value )
			{
				FHTTPClient = Value;
			}
		}

		// Public

		public TElHTTPTSPClient() : base()
		{
			FURL = "";
		}

		public override void Destroy()
		{
			FURL = "";
			FHTTPClient = null;
			base.Destroy();
		}

		/// <summary>
		/// Whatever happens, ReplyCMS is emptied and ServerResult and FailureInfo get fixed default
		/// codes before any check. Every failure path returns a nonzero code after calling
		/// DoTSPError.
		/// </summary>
		public override int Timestamp(byte[] HashedData, ref int ServerResult, ref int FailureInfo, ref byte[] ReplyCMS)
		{
			int Result = 0;
			byte[] Request = null;
			ServerResult = 2;
			FailureInfo = 25;
			System.IO.MemoryStream Strm = null;
			string ContType = "";
			int ResponseCode = 0;
			int Pos = 0;
			string ErrText = "";
			SBUtils.__Global.SetLength(ref ReplyCMS, 0);
			// A missing URL or client, and an unset hash algorithm, both return 83971 before
			// anything is sent.
			if ( ( string.IsNullOrEmpty(URL) ) || ( FHTTPClient == null ) )
			{
				Result = 83971;
				DoTSPError(Result, ServerResult, FailureInfo, "");
				return Result;
			}
			if ( FHashAlgorithm == 0 )
			{
				Result = 83971;
				DoTSPError(Result, ServerResult, FailureInfo, "");
				return Result;
			}
			CreateRequest(HashedData, ref Request);
			Strm = new System.IO.MemoryStream();
			try
			{
				FHTTPClient.RequestParameters.ContentType = "application/timestamp-query";
				FHTTPClient.OutputStream = Strm;
				// Post writes the response body into Strm through OutputStream and returns the
				// HTTP status code.
				ResponseCode = FHTTPClient.Post(FURL, Request);
				if ( ResponseCode != 200 )
				{
					DoHTTPError(ResponseCode);
					Result = 83970;
					DoTSPError(Result, ServerResult, FailureInfo, "");
					return Result;
				}
				ContType = FHTTPClient.GetHeaderByName(FHTTPClient.ResponseHeaders, "Content-Type");
				// Parameters after ';' are dropped, so "application/timestamp-reply; charset=x"
				// becomes "APPLICATION/TIMESTAMP-REPLY" and matches the list.
				Pos = SBStrUtils.__Global.StringIndexOf(ContType, ';');
				if ( Pos >= 0 )
				ContType = SBStrUtils.__Global.StringSubstring(ContType, 0, Pos - 0);
				if ( ContType != null )
				ContType = SBStrUtils.__Global.StringToUpperInvariant(ContType);
				// A null ContType skips this check; any other value must equal one of the seven
				// accepted types.
				if ( ContType != null && !ContType.Equals(sTimestampReply) && !ContType.Equals(sTimestampResponse) && !ContType.Equals(sTimestampQuery) && !ContType.Equals(sTimestampOctetStream) && !ContType.Equals(sTimestampBinaryOctetStream) && !ContType.Equals(sTimestampResult) && !ContType.Equals(sApplicationJSON) )
				{
					Result = 83973;
					DoTSPError(Result, ServerResult, FailureInfo, "");
					return Result;
				}
				// The request buffer is reused to hold the reply, sized to the stream length; an
				// empty body is treated as a bad reply, code 83973.
				SBUtils.__Global.SetLength(ref Request, (int)(Strm.Length));
				if ( Request == null || Request.Length == 0 )
				{
					Result = 83973;
					DoTSPError(Result, ServerResult, FailureInfo, "");
					return Result;
				}
				Strm.Position = 0;
				Strm.Read(Request, 0, Request.Length);
				Result = ProcessReply(Request, out ServerResult, out FailureInfo, out ReplyCMS, out ErrText);
				// Requirements are matched against HashedData only when the reply parsed with code
				// 0 and ServerResult is 0 or 1.
				if ( Result == 0 && (ServerResult == 0 || ServerResult == 1) )
				Result = MatchTSPRequirements(HashedData);
				if ( Result != 0 )
				DoTSPError(Result, ServerResult, FailureInfo, ErrText);
			}
			finally
			{
				// This also runs on the early returns inside the try. It frees the stream and
				// detaches it from the shared client, so a later Post does not write into a freed
				// stream.
				object TempObj = Strm;
				SBUtils.__Global.FreeAndNil(ref TempObj);
				Strm = (System.IO.MemoryStream)(TempObj);
				FHTTPClient.OutputStream = null;
				SBUtils.__Global.ReleaseArray(ref Request);
				ContType = "";
			}
			return Result;
		}

		public SBHTTPSClient.TElHTTPSClient HTTPClient
		{
			get
			{
				return FHTTPClient;
			}
			set
			{
				SetHTTPClient(value);
			}
		}

		public string URL
		{
			get
			{
				return FURL;
			}
			set
			{
				FURL = value;
			}
		}

		public event TSBHTTPTSPErrorEvent OnHTTPError
		{
			add
			{
				FOnHTTPError = (TSBHTTPTSPErrorEvent)(Delegate.Combine(FOnHTTPError, value));
			}
			remove
			{
				FOnHTTPError = (TSBHTTPTSPErrorEvent)(Delegate.Remove(FOnHTTPError, value));
			}
		}
	}
}
