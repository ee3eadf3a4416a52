/*
 * Holds the request-side HTTP header values: text headers, conditional-request values, credentials
 * and an owned ranges object. The constructor sets every string to empty, sets both dates to
 * DateTime.MinValue and creates a new TElHTTPRanges, which the instance owns until Destroy frees
 * it. Assign copies the base-class state first and then every field declared here, copying the
 * ranges into this instance's own object instead of sharing it. Clone builds a fresh instance and
 * fills it through Assign. The properties store and return values as given, with no checks.
 */
using System;
using System.Collections.Generic;
using TypeNames = System.Collections.Generic.Dictionary<System.Type, string>;
using SBArrayUtils;
using SBConstants;
using SBUtils;
using SBRandom;
using SBStrUtils;
using SBHTTPSConstants;

namespace SBHTTPSCommon
{
	//--------------------------------------------------------------------------
	public class TElHTTPCustomRequestParams : TElHTTPParams
	{
		//----------------------------------------------------------------------
		protected internal string FAccept;
		protected internal string FAcceptCharset;
		protected internal string FAcceptLanguage;
		protected internal string FAuthorization;
        protected internal string FConnection;
		protected internal string FFrom;
		protected internal string FHost;
		protected internal string FUsername;
		protected internal string FPassword;
		protected internal string FReferer;
		protected internal string FUserAgent;
		/// <summary>
		/// Created in the constructor and freed in Destroy. It is exposed read-only, so callers can
		/// change its contents but never replace the object.
		/// </summary>
		protected internal TElHTTPRanges FAcceptRanges;

		protected internal string FIfMatch;
		/// <summary>
		/// Starts as new DateTime(0L), which is DateTime.MinValue; the same holds for
		/// FIfUnmodifiedSince.
		/// </summary>
		protected internal DateTime FIfModifiedSince;
		protected internal string FIfNoneMatch;
		protected internal DateTime FIfUnmodifiedSince;

		//----------------------------------------------------------------------
		public TElHTTPCustomRequestParams() : base()
		{
			FAccept = "";
			FAcceptCharset = "";
			FAcceptLanguage = "";
			FAuthorization = "";
			FConnection = "";
			FFrom = "";
			FHost = "";
			FPassword = "";
			FReferer = "";
			FUserAgent = "";
			FUsername = "";
            FAcceptRanges = new TElHTTPRanges();
            FIfModifiedSince = new DateTime(0L);
            FIfUnmodifiedSince = new DateTime(0L);
            FIfMatch = SBStrUtils.__Global.EmptyString;
            FIfNoneMatch = SBStrUtils.__Global.EmptyString;
		}
		//----------------------------------------------------------------------
		public override void Destroy()
		{
			// FreeAndNil takes a ref object, and C# requires a ref argument to match the parameter
			// type exactly. So the field is copied into an object local, passed by reference, and
			// whatever the call leaves there is cast back into the field.
			object LocalAcceptRanges = FAcceptRanges;
			SBUtils.__Global.FreeAndNil(ref LocalAcceptRanges);
			FAcceptRanges = (TElHTTPRanges)LocalAcceptRanges;
			FAccept = "";
			FAcceptCharset = "";
			FAcceptLanguage = "";
			FAuthorization = "";
			FConnection = "";
			FFrom = "";
			FHost = "";
			FPassword = "";
			FReferer = "";
			FUserAgent = "";
			FUsername = "";
			SBUtils.__Global.ReleaseString(ref FIfMatch);
			SBUtils.__Global.ReleaseString(ref FIfNoneMatch);
			// The base class is torn down last, after this class has released its own fields.
			base.Destroy();
		}
		//----------------------------------------------------------------------
		public override void Assign(object Source)
		{
			// Base fields are copied for any Source. The fields below are copied only when Source
			// is a TElHTTPCustomRequestParams or a subclass, so any other source leaves them
			// unchanged.
			base.Assign(Source);
			if (Source is TElHTTPCustomRequestParams)
			{
			    // Strings are immutable and DateTime is a value type, so copying references and
			    // values is enough to keep the two instances independent.
			    FAccept = (Source as TElHTTPCustomRequestParams).FAccept;
			    FAcceptCharset = (Source as TElHTTPCustomRequestParams).FAcceptCharset;
			    FAcceptLanguage = (Source as TElHTTPCustomRequestParams).FAcceptLanguage;
			    FAuthorization = (Source as TElHTTPCustomRequestParams).FAuthorization;
			    FConnection = (Source as TElHTTPCustomRequestParams).FConnection;
			    // This copies the contents of the source's ranges object into this instance's own
			    // ranges object, so each instance keeps its own object.
			    FAcceptRanges.Assign((Source as TElHTTPCustomRequestParams).FAcceptRanges);
			    FHost = (Source as TElHTTPCustomRequestParams).FHost;
			    FFrom = (Source as TElHTTPCustomRequestParams).FFrom;
			    FIfMatch = (Source as TElHTTPCustomRequestParams).FIfMatch;
			    FIfModifiedSince = (Source as TElHTTPCustomRequestParams).FIfModifiedSince;
			    FIfNoneMatch = (Source as TElHTTPCustomRequestParams).FIfNoneMatch;
			    FIfUnmodifiedSince = (Source as TElHTTPCustomRequestParams).FIfUnmodifiedSince;
			    FUsername = (Source as TElHTTPCustomRequestParams).FUsername;
			    FPassword = (Source as TElHTTPCustomRequestParams).FPassword;
			    FReferer = (Source as TElHTTPCustomRequestParams).FReferer;
			    FUserAgent = (Source as TElHTTPCustomRequestParams).FUserAgent;
            }
		}
		//----------------------------------------------------------------------
		public override object Clone()
		{
            // Builds a new TElHTTPCustomRequestParams and lets Assign copy the base and own fields
            // into it, so Clone copies exactly what Assign copies.
            TElHTTPCustomRequestParams result = new TElHTTPCustomRequestParams();
			result.Assign(this);
			return result;
		}
		//----------------------------------------------------------------------
		public string Accept
		{
			// Like every accessor here, the value is stored and returned as given, with no
			// trimming or validation, and null is accepted.
			get { return FAccept; }
			set { FAccept = value; }
		}
		//----------------------------------------------------------------------
		public string AcceptCharset
		{
			get { return FAcceptCharset; }
			set { FAcceptCharset = value; }
		}
		//----------------------------------------------------------------------
		public string AcceptLanguage
		{
			get { return FAcceptLanguage; }
			set { FAcceptLanguage = value; }
		}
		//----------------------------------------------------------------------
		public TElHTTPRanges AcceptRanges { get { return FAcceptRanges; } }
		//----------------------------------------------------------------------
		public string Authorization
		{
			get { return FAuthorization; }
			set { FAuthorization = value; }
		}
		//----------------------------------------------------------------------
		public string Connection
		{
			get { return FConnection; }
			set { FConnection = value; }
		}
		//----------------------------------------------------------------------
		public string IfMatch
		{
			get { return FIfMatch; }
			set { FIfMatch = value; }
		}
		//----------------------------------------------------------------------
		public DateTime IfModifiedSince
		{
			// Returns DateTime.MinValue, set by the constructor, until a value is assigned.
			get { return FIfModifiedSince; }
			set { FIfModifiedSince = value; }
		}
		//----------------------------------------------------------------------
		public string IfNoneMatch
		{
			get { return FIfNoneMatch; }
			set { FIfNoneMatch = value; }
		}
		//----------------------------------------------------------------------
		public DateTime IfUnmodifiedSince
		{
			get { return FIfUnmodifiedSince; }
			set { FIfUnmodifiedSince = value; }
		}
		//----------------------------------------------------------------------
		public string From
		{
			get { return FFrom; }
			set { FFrom = value; }
		}
		//----------------------------------------------------------------------
		public string Username
		{
			// Username and Password are kept as plain strings. Assign copies them along with the
			// other fields, and Destroy resets them to empty.
			get { return FUsername; }
			set { FUsername = value; }
		}
        //----------------------------------------------------------------------
        public string Password
		{
			get { return FPassword; }
			set { FPassword = value; }
		}
		//----------------------------------------------------------------------
		public string Referer
		{
			get { return FReferer; }
			set { FReferer = value; }
		}
		//----------------------------------------------------------------------
		public string UserAgent
		{
			get { return FUserAgent; }
			set { FUserAgent = value; }
		}
		//----------------------------------------------------------------------
		public string Host
		{
			get { return FHost; }
			set { FHost = value; }
		}
		//----------------------------------------------------------------------
	} // class TElHTTPCustomRequestParams
}
