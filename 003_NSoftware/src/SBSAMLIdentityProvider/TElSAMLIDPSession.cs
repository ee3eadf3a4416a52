/*
 * Holds the per-user state of a SAML identity-provider session on top of the TElSAMLSession
 * basics. That state is the login stage, the user name or client certificate, the name ID, login
 * attempts, binding, response location, authentication context and name-ID policy. Two
 * dictionaries track the service providers: ServiceProviders maps a session index to provider
 * info, and FSPData maps each provider's unique ID to its TElSAMLSPData. The SessionIndex property
 * reads and writes the FSPData entry for LastSP, so LastSP must be set first. Destroy releases the
 * strings and frees the certificate, the name ID and both dictionaries before running the base
 * Destroy.
 */
using System;
using System.Collections.Generic;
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
using SBDictionary;
using SBXMLSAMLCommon;

namespace SBSAMLIdentityProvider
{
	#region Class TElSAMLIDPSession

	public class TElSAMLIDPSession : TElSAMLSession
	{
#pragma warning restore CS1591

		/// <summary>
		/// Starts at idpsStart; nothing in this class moves it, and callers change it through
		/// Stage.
		/// </summary>
		private TSBSAMLIDPStage FStage;
		private System.String FLogin;
		private SBX509.TElX509Certificate FCertificate;
		private bool FSAMLCookieSet;
		private SBXMLSAMLCore.TElSAMLID FNameID;
		private SBDictionary.TElDictionary FServiceProviders;
		private SBDictionary.TElDictionary FSPData;
		/// <summary>
		/// Starts at 0 and changes only through the LoginAttempts setter.
		/// </summary>
		private int FLoginAttempts;
		private short FBinding;
		private System.String FResponseLocation;
		private System.String FAuthnContextClassRef;
		private System.String FNameIDPolicyFormat;
		/// <summary>
		/// Picks the FSPData entry that SessionIndex reads and writes; Destroy does not free it.
		/// </summary>
		private TElSAMLServiceProviderInfo FLastSP;
		private bool FIdPSSO;

		/// <summary>
		/// A session counts as logged in with a non-empty Login or any certificate; for example, an
		/// empty Login and a null Certificate give false, and an empty Login with a certificate
		/// gives true.
		/// </summary>
		private bool GetLoggedIn()
		{
			System.String login = Login;
			bool result = (login != null && login.Length > 0) || FCertificate != null;
			return result;
		}

		/// <summary>
		/// Frees the certificate held before storing the new one; the session owns whatever
		/// certificate it holds, and Destroy frees it.
		/// </summary>
		private void SetCertificate(SBX509.TElX509Certificate Cert)
		{
			if (FCertificate != null)
			{
				System.Object obj = FCertificate;
				SBUtils.__Global.FreeAndNil(ref obj);
				FCertificate = obj as SBX509.TElX509Certificate;
			}
			FCertificate = Cert;
		}

		/// <summary>
		/// Looks up LastSP's unique ID in FSPData; throws EElSAMLIDPError when LastSP is null or no
		/// index has been set for that provider, so a read before any set fails instead of
		/// returning empty.
		/// </summary>
		private System.String GetSessionIndex()
		{
			if ((FLastSP == null)) 
				throw new EElSAMLIDPError("Internal error"); 
			System.String ad = FLastSP.GetUniqueID();
			TElSAMLSPData sp = FSPData.GetItem(ad) as TElSAMLSPData;
			if (sp != null)
				return sp.SessionIndex ; 
			else 
				throw new EElSAMLIDPError("Internal error"); 
		}

		/// <summary>
		/// Overwrites the index in LastSP's existing entry, or creates a TElSAMLSPData keyed by
		/// LastSP.GetUniqueID() when the provider has none yet.
		/// </summary>
		private void SetSessionIndex(System.String Value)
		{
			if ((FLastSP == null)) 
				throw new EElSAMLIDPError("Internal error");
			System.String id = FLastSP.GetUniqueID();
			TElSAMLSPData sp = FSPData.GetItem(id) as TElSAMLSPData;
			if (sp != null)
				sp.SessionIndex = Value;
			else
			{
				sp = new TElSAMLSPData();
				sp.SessionIndex = Value;
				FSPData.Add(id, sp);
			}
			SBUtils.__Global.ReleaseString(ref id);
		}

		public TElSAMLIDPSession()
		{
			FLogin = SBStrUtils.__Global.EmptyString;
			FResponseLocation = SBStrUtils.__Global.EmptyString;
			FAuthnContextClassRef = SBStrUtils.__Global.EmptyString;
			FNameIDPolicyFormat = SBStrUtils.__Global.EmptyString;
			FStage = TSBSAMLIDPStage.idpsStart;
			FSAMLCookieSet = false;
			FLoginAttempts = 0;
			FIdPSSO = false;

			FServiceProviders = new SBDictionary.TElDictionary();
			FSPData = new SBDictionary.TElDictionary();
		}

		/// <summary>
		/// Certificate and name ID are freed only when set, and base.Destroy runs last, after this
		/// class's own members are released.
		/// </summary>
		public override void Destroy()
		{
			SBUtils.__Global.ReleaseString(ref FLogin );
			SBUtils.__Global.ReleaseString(ref FResponseLocation );
			SBUtils.__Global.ReleaseString(ref FAuthnContextClassRef );
			SBUtils.__Global.ReleaseString(ref FNameIDPolicyFormat );
			System.Object obj;
			if (FCertificate != null)
			{
				obj = FCertificate;
				SBUtils.__Global.FreeAndNil(ref obj);
				FCertificate = obj as SBX509.TElX509Certificate;
			}
			if (FNameID != null)
			{
				obj = FNameID;
				SBUtils.__Global.FreeAndNil(ref obj);
				FNameID = obj as SBXMLSAMLCore.TElSAMLID;
			}
			obj = FServiceProviders;
			SBUtils.__Global.FreeAndNil(ref obj);
			FServiceProviders = obj as SBDictionary.TElDictionary;
			obj = FSPData;
			SBUtils.__Global.FreeAndNil(ref obj);
			FSPData = obj as SBDictionary.TElDictionary;
			base.Destroy();
		}

		/// <summary>
		/// Keys the provider by session index, so RemoveServiceProvider must be given the same
		/// index string.
		/// </summary>
		public void AddServiceProvider(System.String SessionIndex, TElSAMLServiceProviderInfo SPInfo)
		{
			FServiceProviders.Add(SessionIndex, SPInfo);
		}

		public void RemoveServiceProvider(System.String SessionIndex)
		{
			FServiceProviders.Remove(SessionIndex);
		}

		public bool LoggedIn
		{
			get { return GetLoggedIn(); }
		}

		public TSBSAMLIDPStage Stage
		{
			get { return FStage; }
			set { FStage = value; }
		}

		public System.String Login
		{
			get { return FLogin; }
			set { FLogin = value; }
		}

		public SBX509.TElX509Certificate Certificate
		{
			get { return FCertificate; }
			set { SetCertificate(value); }
		}

		public bool SAMLCookieSet
		{
			get { return FSAMLCookieSet; }
			set { FSAMLCookieSet = value; }
		}

		/// <summary>
		/// Destroy frees the instance held at that time, so assigning a name ID here hands it to
		/// the session.
		/// </summary>
		public SBXMLSAMLCore.TElSAMLID NameID
		{
			get { return FNameID; }
			set { FNameID = value; }
		}

		public int LoginAttempts
		{
			get { return FLoginAttempts; }
			set { FLoginAttempts = value; }
		}

		/// <summary>
		/// Returns the session's own dictionary, so callers that change it change the session.
		/// </summary>
		public SBDictionary.TElDictionary ServiceProviders
		{
			get { return FServiceProviders; }
		}

		public TElSAMLServiceProviderInfo LastSP
		{
			get { return FLastSP; }
			set { FLastSP = value; }
		}

		public System.Int16 Binding
		{
			get { return FBinding; }
			set { FBinding = value; }
		}

		public System.String ResponseLocation
		{
			get { return FResponseLocation; }
			set { FResponseLocation = value; }
		}

		public System.String AuthnContextClassRef
		{
			get { return FAuthnContextClassRef; }
			set { FAuthnContextClassRef = value; }
		}

		public System.String NameIDPolicyFormat
		{
			get { return FNameIDPolicyFormat; }
			set { FNameIDPolicyFormat = value; }
		}

		/// <summary>
		/// Needs LastSP to be set; the getter also throws until a value has been stored for that
		/// provider.
		/// </summary>
		public System.String SessionIndex
		{
			get { return GetSessionIndex(); }
			set { SetSessionIndex(value); }
		}

		public bool IdPSSO
		{
			get { return FIdPSSO; }
			set { FIdPSSO = value; }
		}
	}

	#endregion
}
