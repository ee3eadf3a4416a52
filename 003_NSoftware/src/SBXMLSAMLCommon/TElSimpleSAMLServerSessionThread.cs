/*
 * Base for the per-connection threads of a SAML server built on the simple SSL server thread. Each
 * DoSrv* method forwards its event to the matching handler on the owning TElSimpleSAMLServer and
 * skips the call when no handler is attached. It passes the thread itself as sender in place of
 * the original Sender. DoSrvBeforeBindingUse also sets up signing or verification on redirect
 * bindings through the virtual Get* methods, which subclasses can override. The class is abstract,
 * and its MetaClass refuses to create instances.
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
using SBXMLSAMLCommon;
using SBSimpleSAMLSrvBind;

namespace SBXMLSAMLCommon
{
	#region Class TElSimpleSAMLServerSessionThread

	public abstract class TElSimpleSAMLServerSessionThread : SBSSLServer.TElSimpleSSLServerThread
	{
#pragma warning restore CS1591

		/// <summary>
		/// Casts FOwner; when the owner is not a TElSimpleSAMLServer this returns null, and every
		/// DoSrv* method that dereferences it throws NullReferenceException.
		/// </summary>
		private TElSimpleSAMLServer GetOwner()
		{
			return FOwner as TElSimpleSAMLServer;
		}

		/// <summary>
		/// By default the signing key comes from the owner's SigningCertificate.
		/// </summary>
		protected internal virtual SBX509.TElX509Certificate GetBindingSigningCert()
		{
			return GetOwner().SigningCertificate;
		}

		/// <summary>
		/// Returns null by default, which turns off signature checks on received redirect messages
		/// unless a subclass supplies a certificate.
		/// </summary>
		protected internal virtual SBX509.TElX509Certificate GetBindingVerificationCert()
		{
			SBX509.TElX509Certificate result = null;
			return result;
		}

		/// <summary>
		/// An empty result leaves the binding's current SignatureAlg unchanged.
		/// </summary>
		protected internal virtual System.String GetBindingSignatureAlgorithm()
		{
			return GetOwner().SignatureAlgorithm;
		}

		protected internal void DoSrvSessionCreate(System.Object Sender, SBXMLSAMLCommon.TElSAMLSession Session)
		{
			if (GetOwner().FOnSessionCreate !=null )
			{
				GetOwner().FOnSessionCreate(this, Session);
			}
		}

		protected internal void DoSrvSessionDestroy(System.Object Sender, SBXMLSAMLCommon.TElSAMLSession Session)
		{
			if (GetOwner().FOnSessionDestroy !=null )
			{
				GetOwner().FOnSessionDestroy(this, Session);
			}
		}

		protected internal void DoSrvLogout(System.Object Sender, SBXMLSAMLCommon.TElSAMLSession Session, SBHTTPSServer.TElHTTPServerResponseParams ResponseParams)
		{
			if (GetOwner().FOnLogout !=null )
			{
				GetOwner().FOnLogout(this, Session, ResponseParams);
			}
		}

		protected internal void DoSrvMetadataPrepared(System.Object Sender, SBXMLSAMLMetadata.TElSAMLMetadata Metadata)
		{
			if (GetOwner().FOnMetadataPrepared !=null )
			{
				GetOwner().FOnMetadataPrepared(this, Metadata);
			}
		}

		/// <summary>
		/// Example: receiving a request while GetBindingVerificationCert returns null sets
		/// VerifySignatures to false, and sending a response uses the owner's signing certificate.
		/// Other modes leave signingCert null and change nothing. A certificate that is found
		/// becomes the binding's KeyMaterial, for verifying as well as for signing. The owner's
		/// handler runs after this setup, so it sees these settings and can override them;
		/// non-redirect bindings go straight to the handler.
		/// </summary>
		protected internal void DoSrvBeforeBindingUse(System.Object Sender, SBXMLSAMLBind.TElSAMLBinding Binding, TSBSAMLBindingMode BindingMode)
		{
			SBX509.TElX509Certificate signingCert = null;
			if (Binding is SBXMLSAMLBind.TElSAMLRedirectBinding)
			{
				if (((BindingMode == TSBSAMLBindingMode.bmReceiveRequest) || (BindingMode == TSBSAMLBindingMode.bmReceiveResponse)))
				{
					signingCert = GetBindingVerificationCert();
					((Binding as SBXMLSAMLBind.TElSAMLRedirectBinding)).VerifySignatures = (signingCert != null);
				}
				else
					if (((BindingMode == TSBSAMLBindingMode.bmSendRequest) || (BindingMode == TSBSAMLBindingMode.bmSendResponse)))
				{
					signingCert = GetBindingSigningCert();
				}

				if (signingCert!= null)
				{
					((Binding as SBXMLSAMLBind.TElSAMLRedirectBinding)).KeyMaterial = signingCert.KeyMaterial;
					System.String algorithm = GetBindingSignatureAlgorithm();
					if (!SBStrUtils.__Global.StringIsEmpty(algorithm))
					{
						((Binding as SBXMLSAMLBind.TElSAMLRedirectBinding)).SignatureAlg = algorithm;
					}
				}
			}

			if (GetOwner().FOnBeforeBindingUse !=null )
			{
				GetOwner().FOnBeforeBindingUse(this, Binding, BindingMode);
			}
		}

		protected internal void DoSrvBeforeHTTPSServerUse(System.Object Sender, System.Object HTTPSServer)
		{
			if (GetOwner().FOnBeforeHTTPSServerUse !=null )
			{
				GetOwner().FOnBeforeHTTPSServerUse(this, HTTPSServer);
			}
		}

		protected internal void DoSrvBeforeHTTPSClientUse(System.Object Sender, System.Object HTTPSClient)
		{
			if (GetOwner().FOnBeforeHTTPSClientUse !=null )
			{
				GetOwner().FOnBeforeHTTPSClientUse(this, HTTPSClient);
			}
		}

		protected internal void DoSrvRequestPrepared(System.Object Sender, SBXMLSAMLProtocol.TElSAMLRequestAbstractType Request)
		{
			if (GetOwner().FOnRequestPrepared !=null )
			{
				GetOwner().FOnRequestPrepared(this, Request);
			}
		}

		protected internal void DoSrvResponsePrepared(System.Object Sender, SBXMLSAMLProtocol.TElSAMLStatusResponseType Request)
		{
			if (GetOwner().FOnResponsePrepared !=null )
			{
				GetOwner().FOnResponsePrepared(this, Request);
			}
		}

		/// <summary>
		/// Accept is passed by ref: the handler's choice flows back to the caller, and with no
		/// handler it keeps the caller's value.
		/// </summary>
		protected internal void DoSrvResponseReceived(System.Object Sender, SBXMLSAMLProtocol.TElSAMLStatusResponseType Response, ref bool Accept)
		{
			if (GetOwner().FOnResponseReceived !=null )
			{
				GetOwner().FOnResponseReceived(this, Response, ref Accept);
			}
		}

		protected internal void DoSrvRequestReceived(System.Object Sender, SBXMLSAMLProtocol.TElSAMLRequestAbstractType Request, ref bool Accept)
		{
			if (GetOwner().FOnRequestReceived !=null )
			{
				GetOwner().FOnRequestReceived(this, Request, ref Accept);
			}
		}

		protected internal void DoSrvBindingXMLPrepared(System.Object Sender, System.String XML)
		{
			if (GetOwner().FOnBindingXMLPreparedEvent !=null )
			{
				GetOwner().FOnBindingXMLPreparedEvent(this, XML);
			}
		}

		/// <summary>
		/// StatusCode, ErrorMessage and DestroySession are all in/out; with no handler attached,
		/// the caller's values come back unchanged.
		/// </summary>
		protected internal void DoSrvResponseStatusCode(System.Object Sender, ref int StatusCode, ref System.String ErrorMessage, ref bool DestroySession)
		{
			if (GetOwner().FOnResponseStatusCode !=null )
			{
				GetOwner().FOnResponseStatusCode(this, ref StatusCode, ref ErrorMessage, ref DestroySession);
			}
		}

		/// <summary>
		/// The handler can change StatusCode and RedirectLocation for the error reply, and both
		/// flow back to the caller.
		/// </summary>
		protected internal void DoSrvResponderError(System.Object Sender, SBXMLSAMLProtocol.TElSAMLStatusElement Status, ref int StatusCode, ref System.String RedirectLocation)
		{
			if (GetOwner().FOnResponderError !=null )
			{
				GetOwner().FOnResponderError(this, Status, ref StatusCode, ref RedirectLocation);
			}
		}

		protected internal override void Cleanup()
		{
			base.Cleanup();
		}

		public TElSimpleSAMLServerSessionThread()
		{
		}

#pragma warning disable CS1591
		#region MetaClass Implementation

		public new class MetaClass : SBSSLServer.TElSimpleSSLServerThread.MetaClass
		{
			static public readonly MetaClass Instance = new MetaClass();

			protected MetaClass() {}
			public override System.Type ActualType()
			{
				return typeof(TElSimpleSAMLServerSessionThread);
			}

			public new object @new()
			{
				throw new System.Exception("abstract method");
			}
		}

		/// <summary>
		/// Returns the shared singleton MetaClass.Instance.
		/// </summary>
		public override SBThreading.TElThread.MetaClass GetMetaClass()
		{
			return MetaClass.Instance;
		}

		#endregion

	}

	#endregion
}
