/*
 * Holds numeric codes for REST response kinds (unknown, XML, JSON) and the media-type strings used
 * to recognize XML and JSON bodies. A substring helper is provided for matching those strings
 * within a content type.
 */
using SBConstants;
using SBUtils;
using SBByteUtils;
using SBHTTPCore;
using SBHTTPClient;
using SBCustomCertStorage;
using SBCert;
using SBX509;
using SBClient;

namespace SBRESTClient
{
    public static class __Global
    {
        public const short rrtUnknown = 0;
		public const short rrtXML = 1;
		public const short rrtJSON = 2;
		
		internal const string SXMLContent1 = "application/xml";
		internal const string SXMLContent2 = "text/xml";
		internal const string SJSONContent1 = "application/json";
		internal const string SJSONContent2 = "application/x-javascript";
		internal const string SJSONContent3 = "text/javascript";
		internal const string SJSONContent4 = "text/x-javascript";
		internal const string SJSONContent5 = "text/x-json";
		internal const string SJSONContent6 = "text/json";
		
		
		/// <summary>
		/// Gives true when Sub occurs anywhere in S, judging by a non-negative index from
		/// StringIndexOf.
		/// </summary>
		internal static bool Contains(string S, string Sub)
		{
			return SBStrUtils.__Global.StringIndexOf(S, Sub) >= 0;
		}
    }

    static class TSBRESTResponseType
    {
		public static short img;
    }
}
