/*
 * Base session for the SAML server classes, holding the session ID string, URL, relay state,
 * cookie flag, pending request and expiry time. Generate fills in a random session ID and the
 * expiry; until it is called the ID is empty and Expires is the DateTime default.
 */
using System;
using SBUtils;
using SBStrUtils;
using SBHTTPSrvTypes;
using SBHTTPSServer;
using SBHTTPSCommon;
using SBX509;
using SBXMLUtils;
using SBXMLCore;
using SBXMLDefs;
using SBXMLSAMLCore;
using SBXMLSAMLProtocol;
using SBXMLSAMLBind;
using SBXMLSAMLAssert;
using SBXMLSAMLMetadata;
using SBSAMLIdentityProvider;
using SBSAMLIdPBind;
using SBSAMLIdPProtocol;
using SBX509Utils;
using SBConstants;
using SBASN1Tree;
using SBCustomCryptoProvider;
using SBHTTPSrv;
using SBSRPCommon;
using SBException;

namespace SBXMLSAMLCommon
{
	#region Class TElSAMLSession



	public class TElSAMLSession : SBBaseClasses.TSBDisposableBase
	{
#pragma warning restore CS1591
		#region protected / internal fields
		protected internal System.String FURL;
		protected internal System.String FSession;
		protected internal bool FCookieSet;
		protected internal System.String FRelayState;
		protected internal SBXMLSAMLProtocol.TElSAMLRequestAbstractType FRequest;
		/// <summary>
		/// Set only by Generate, since Expires has no setter.
		/// </summary>
		protected internal System.DateTime FExpires;

		#endregion

		public TElSAMLSession()
		{
			FURL = SBStrUtils.__Global.EmptyString;
			FSession = SBStrUtils.__Global.EmptyString;
			FCookieSet = false;
			FRelayState = SBStrUtils.__Global.EmptyString;
		}

		/// <summary>
		/// Releases the three string fields; FRequest and FExpires are not touched.
		/// </summary>
		public override void Destroy()
		{
			SBUtils.__Global.ReleaseString(ref FURL );
			SBUtils.__Global.ReleaseString(ref FSession );
			SBUtils.__Global.ReleaseString(ref FRelayState );
		}

		/// <summary>
		/// TTL is in milliseconds added to the current UTC time; for example, TTL 60000 gives an
		/// expiry one minute after the call. Each call also replaces the session ID, so calling it
		/// again gives the session a new identity.
		/// </summary>
		public virtual void Generate(int TTL)
		{
			FSession = SBXMLSAMLCore.__Global.RandomString();
			FExpires = SBUtils.__Global.DateTimeAddMillis(SBUtils.__Global.UTCNow(), TTL);
		}

		public System.String URL
		{
			get { return FURL; }
			set { FURL = value; }
		}

		public System.String Session
		{
			get { return FSession; }
			set { FSession = value; }
		}

		public bool CookieSet
		{
			get { return FCookieSet; }
			set { FCookieSet = value; }
		}

		public System.String RelayState
		{
			get { return FRelayState; }
			set { FRelayState = value; }
		}

		public SBXMLSAMLProtocol.TElSAMLRequestAbstractType Request
		{
			get { return FRequest; }
			set { FRequest = value; }
		}

		public System.DateTime Expires
		{
			get { return FExpires; }
		}
	}

	#endregion
}
