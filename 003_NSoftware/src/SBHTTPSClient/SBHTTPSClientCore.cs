/*
 * Provides the client-side HTTPS exception types and a request-parameter class whose cookies are
 * read and written as one header-style string. EElHTTPSClientError only forwards each constructor
 * form to EElHTTPSError. EElHTTPSConnectionShutdownError derives from it and forwards in the same
 * way, so a handler that catches the client error also catches the shutdown error.
 * TElHTTPRequestParams joins the entries of the inherited FCookies list with "; " when read, and
 * hands the whole string to that list's Text property when written. Unit derives from __Global and
 * declares nothing of its own.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Runtime.CompilerServices;
using TypeNames = System.Collections.Generic.Dictionary<System.Type, string>;
using SBArrayUtils;
using SBAsn1;
using SBAsn1Tree;
using SBBaseClasses;
using SBCertStorage;
using SBCMSCommon;
using SBCMSUtils;
using SBConstants;
using SBConversion;
using SBECC;
using SBHTTPS;
using SBHTTPSCommon;
using SBPKCS12;
using SBPublicKeyCrypto;
using SBRandom;
using SBRSA;
using SBSHA;
using SBSocket;
using SBSSLCommon;
using SBStrUtils;
using SBUtils;
using SBViewer;
using SBWinCryptCertStorage;
using SBX509;
using SBSSLConstants;
using SBTLSConstants;
using SBSocketConstants;
using SBHTTPSConstants;
namespace SBHTTPSClient
{
	//--------------------------------------------------------------------------
	public class EElHTTPSClientError : EElHTTPSError
	{
		//----------------------------------------------------------------------
		public EElHTTPSClientError(string AMessage) : base(AMessage) { }
		/// <summary>
		/// Every overload here passes its arguments unchanged to the EElHTTPSError constructor with
		/// the same parameter list. The class adds no fields or behaviour, so what it contributes
		/// is a distinct type that callers can catch.
		/// </summary>
		public EElHTTPSClientError(int AErrorCode, string AMessage) : base(AErrorCode, AMessage) { }
		public EElHTTPSClientError(int AErrorCode, int ASupplErrorCode, string AMessage) : base(AErrorCode, ASupplErrorCode, AMessage) { }
		public EElHTTPSClientError(int AErrorCode, string AMessage, Exception InnerException) : base(AErrorCode, AMessage, InnerException) { }
		public EElHTTPSClientError(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage) : base(AErrorCode, AMessage, AInsertErrorCodeToMessage) {}
		public EElHTTPSClientError(int AErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, AMessageFormat, Param1) { }
		public EElHTTPSClientError(int AErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, AMessageFormat, Param1) { }
		public EElHTTPSClientError(int AErrorCode, string AMessageFormat, string Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) { }
		public EElHTTPSClientError(int AErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) { }
		public EElHTTPSClientError(int AErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) { }
		public EElHTTPSClientError(int AErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) { }
		public EElHTTPSClientError(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3) { }
		public EElHTTPSClientError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3) { }
		public EElHTTPSClientError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4) { }
		/// <summary>
		/// Overloads that take ASupplErrorCode carry a second numeric code alongside AErrorCode,
		/// followed by a message format and its parameters.
		/// </summary>
		public EElHTTPSClientError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1) { }
		public EElHTTPSClientError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1) { }
		public EElHTTPSClientError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) { }
		public EElHTTPSClientError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) { }
		public EElHTTPSClientError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) { }
	} // class EElHTTPSClientError

	//--------------------------------------------------------------------------
	public class EElHTTPSConnectionShutdownError : EElHTTPSClientError
	{
		//----------------------------------------------------------------------
		public EElHTTPSConnectionShutdownError(string AMessage) : base(AMessage) { }
		/// <summary>
		/// This class uses the same forwarding pattern as EElHTTPSClientError. Because it derives
		/// from that class, catch blocks must list this type before EElHTTPSClientError or the
		/// compiler rejects the later clause.
		/// </summary>
		public EElHTTPSConnectionShutdownError(int AErrorCode, string AMessage) : base(AErrorCode, AMessage) { }
		public EElHTTPSConnectionShutdownError(int AErrorCode, int ASupplErrorCode, string AMessage) : base(AErrorCode, ASupplErrorCode, AMessage) { }
		public EElHTTPSConnectionShutdownError(int AErrorCode, string AMessage, Exception InnerException) : base(AErrorCode, AMessage, InnerException) { }
		public EElHTTPSConnectionShutdownError(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage) : base(AErrorCode, AMessage, AInsertErrorCodeToMessage) {}
		public EElHTTPSConnectionShutdownError(int AErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, AMessageFormat, Param1) { }
		public EElHTTPSConnectionShutdownError(int AErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, AMessageFormat, Param1) { }
		public EElHTTPSConnectionShutdownError(int AErrorCode, string AMessageFormat, string Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) { }
		public EElHTTPSConnectionShutdownError(int AErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) { }
		public EElHTTPSConnectionShutdownError(int AErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) { }
		public EElHTTPSConnectionShutdownError(int AErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) { }
		public EElHTTPSConnectionShutdownError(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3) { }
		public EElHTTPSConnectionShutdownError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3) { }
		public EElHTTPSConnectionShutdownError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4) { }
		public EElHTTPSConnectionShutdownError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1) { }
		public EElHTTPSConnectionShutdownError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1) { }
		public EElHTTPSConnectionShutdownError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) { }
		public EElHTTPSConnectionShutdownError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) { }
		public EElHTTPSConnectionShutdownError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) { }
	} // class EElHTTPSConnectionShutdownError

	//--------------------------------------------------------------------------
	public class TElHTTPRequestParams : TElHTTPCustomRequestParams
	{
		//----------------------------------------------------------------------
		protected internal string GetCookie()
		{
			// With no cookies the result is the empty string. With exactly one, that entry is
			// returned as stored, without a separator.
			if (FCookies.Count == 0)
				return "";
			else if (FCookies.Count == 1)
				return FCookies[0];
			else
			{
                // Two or more entries are joined in list order with "; " between them; for
                // example, entries "a=1" and "b=2" give "a=1; b=2".
                StringBuilder s = new StringBuilder("");
				int n = 0;
				var LastIndex = FCookies.Count - 1;
                        for (int i = 0; i <= LastIndex; i++)
                        {
					// n counts the entries already appended, so the separator goes before every
					// entry except the first and none trails the last.
					if (n > 0)
						s.Append("; ");

					s.Append(FCookies[i]);

					n++;
				}

				if (n > 0)
					return s.ToString();
				else
					return "";
            }
            
        }

        //----------------------------------------------------------------------
        protected internal void SetCookie(string value)
        {
            // The whole string goes to the list's Text property in one assignment. How it is split
            // into entries, and so what GetCookie returns afterwards, is decided by that list
            // type.
            FCookies.Text = value;
        }

        //----------------------------------------------------------------------
        public TElHTTPRequestParams() : base() { }

		//----------------------------------------------------------------------
		protected internal string Cookie
		{
			// Cookie is protected internal, so only this assembly and derived classes can reach
			// it. Reads go through GetCookie and writes through SetCookie.
			get { return GetCookie(); }
			set { SetCookie(value); }
		}

	} // class TElHTTPRequestParams

	/// <summary>
	/// Unit adds no members; everything it exposes comes from __Global.
	/// </summary>
	public class Unit : __Global
	{
	}
} // namespace SBHTTPSClient
