/*
 * Holds the service provider's settings and event hooks, and searches SAML metadata for the
 * identity provider entity to use. Each property reads its backing field. Five of the seven
 * setters store the value straight into the field, while the two certificate setters hand the
 * value to setter methods. Each event keeps one multicast delegate field that its add and remove
 * accessors rebuild with Delegate.Combine and Delegate.Remove. FindIDPEntityDescriptor recurses
 * through nested entity groups and calls the OnChooseMetadataIDPDescriptor field directly for each
 * entity, so a handler must be attached before the search runs.
 */
using System;
using SBBaseClasses;
using SBTypes;
using SBUtils;
using SBX509;
using SBXMLSAMLBind;
using SBXMLSAMLCommon;
using SBXMLSAMLMetadata;

namespace SBSAMLServiceProvider
{
    public partial class TElSAMLServiceProvider
	: TElTransportControlBase
	{
		/// <summary>
		/// Reads return FEncryptionCertificate as stored. Writes go through
		/// SetEncryptionCertificate rather than assigning the field, so any work done on assignment
		/// belongs in that method.
		/// </summary>
		public SBX509.TElX509Certificate EncryptionCertificate
		{
			get
			{
				return FEncryptionCertificate;
			}
			set
			{
				SetEncryptionCertificate(value);
			}
		}

		/// <summary>
		/// Follows the same pattern as EncryptionCertificate: the getter returns the field, and
		/// every write passes through SetMetaSigningCertificate.
		/// </summary>
		public SBX509.TElX509Certificate MetaSigningCertificate
		{
			get
			{
				return FMetaSigningCertificate;
			}
			set
			{
				SetMetaSigningCertificate(value);
			}
		}

		/// <summary>
		/// Stored exactly as given, with no check, so an empty or null value is kept as is.
		/// </summary>
		public string RedirectOnLogoutPage
		{
			get
			{
				return FRedirectOnLogoutPage;
			}
			set
			{
				FRedirectOnLogoutPage = value;
			}
		}

		/// <summary>
		/// Keeps a reference to the caller's storage object. The setter neither copies the new
		/// object nor frees the old one.
		/// </summary>
		public SBXMLSAMLCommon.TElCustomArtifactStorage ArtifactStorage
		{
			get
			{
				return FArtifactStorage;
			}
			set
			{
				FArtifactStorage = value;
			}
		}

		public bool RedirectToSuppliedResource
		{
			get
			{
				return FRedirectToSuppliedResource;
			}
			set
			{
				FRedirectToSuppliedResource = value;
			}
		}

		public bool SignMetadata
		{
			get
			{
				return FSignMetadata;
			}
			set
			{
				FSignMetadata = value;
			}
		}

		/// <summary>
		/// Stored verbatim; no trimming, comparison or normalisation happens on assignment.
		/// </summary>
		public string IDPEntityID
		{
			get
			{
				return FIDPEntityID;
			}
			set
			{
				FIDPEntityID = value;
			}
		}

		/// <summary>
		/// Delegate.Combine returns the added handler itself when the field is still null, so the
		/// first subscription needs no special case. The as-cast turns the combined Delegate back
		/// into the event's delegate type.
		/// </summary>
		public event SBXMLSAMLCommon.TSBSAMLSessionEvent OnSessionCreate
		{
			add
			{
				FOnSessionCreate = Delegate.Combine(FOnSessionCreate, value) as SBXMLSAMLCommon.TSBSAMLSessionEvent;
			}
			// Delegate.Remove drops the last matching occurrence of the handler and returns null
			// once none remain. Removing a handler that was never added leaves the field
			// unchanged.
			remove
			{
				FOnSessionCreate = Delegate.Remove(FOnSessionCreate, value) as SBXMLSAMLCommon.TSBSAMLSessionEvent;
			}
		}

		public event SBXMLSAMLCommon.TSBSAMLSessionEvent OnSessionDestroy
		{
			add
			{
				FOnSessionDestroy = Delegate.Combine(FOnSessionDestroy, value) as SBXMLSAMLCommon.TSBSAMLSessionEvent;
			}
			remove
			{
				FOnSessionDestroy = Delegate.Remove(FOnSessionDestroy, value) as SBXMLSAMLCommon.TSBSAMLSessionEvent;
			}
		}

		public event SBXMLSAMLCommon.TSBSAMLLogoutEvent OnLogout
		{
			add
			{
				FOnLogout = Delegate.Combine(FOnLogout, value) as SBXMLSAMLCommon.TSBSAMLLogoutEvent;
			}
			remove
			{
				FOnLogout = Delegate.Remove(FOnLogout, value) as SBXMLSAMLCommon.TSBSAMLLogoutEvent;
			}
		}

		public event SBXMLSAMLCommon.TSBSAMLBeforeHTTPSServerUseEvent OnBeforeHTTPSServerUse
		{
			add
			{
				FOnBeforeHTTPSServerUse = Delegate.Combine(FOnBeforeHTTPSServerUse, value) as SBXMLSAMLCommon.TSBSAMLBeforeHTTPSServerUseEvent;
			}
			remove
			{
				FOnBeforeHTTPSServerUse = Delegate.Remove(FOnBeforeHTTPSServerUse, value) as SBXMLSAMLCommon.TSBSAMLBeforeHTTPSServerUseEvent;
			}
		}

		public event SBXMLSAMLCommon.TSBSAMLBeforeHTTPSClientUseEvent OnBeforeHTTPSClientUse
		{
			add
			{
				FOnBeforeHTTPSClientUse = Delegate.Combine(FOnBeforeHTTPSClientUse, value) as SBXMLSAMLCommon.TSBSAMLBeforeHTTPSClientUseEvent;
			}
			remove
			{
				FOnBeforeHTTPSClientUse = Delegate.Remove(FOnBeforeHTTPSClientUse, value) as SBXMLSAMLCommon.TSBSAMLBeforeHTTPSClientUseEvent;
			}
		}

		public event SBXMLSAMLCommon.TSBSAMLRequestPreparedEvent OnRequestPrepared
		{
			add
			{
				FOnRequestPrepared = Delegate.Combine(FOnRequestPrepared, value) as SBXMLSAMLCommon.TSBSAMLRequestPreparedEvent;
			}
			remove
			{
				FOnRequestPrepared = Delegate.Remove(FOnRequestPrepared, value) as SBXMLSAMLCommon.TSBSAMLRequestPreparedEvent;
			}
		}

		public event SBXMLSAMLCommon.TSBSAMLResponsePreparedEvent OnResponsePrepared
		{
			add
			{
				FOnResponsePrepared = Delegate.Combine(FOnResponsePrepared, value) as SBXMLSAMLCommon.TSBSAMLResponsePreparedEvent;
			}
			remove
			{
				FOnResponsePrepared = Delegate.Remove(FOnResponsePrepared, value) as SBXMLSAMLCommon.TSBSAMLResponsePreparedEvent;
			}
		}

		public event SBXMLSAMLCommon.TSBSAMLResponseReceivedEvent OnResponseReceived
		{
			add
			{
				FOnResponseReceived = Delegate.Combine(FOnResponseReceived, value) as SBXMLSAMLCommon.TSBSAMLResponseReceivedEvent;
			}
			remove
			{
				FOnResponseReceived = Delegate.Remove(FOnResponseReceived, value) as SBXMLSAMLCommon.TSBSAMLResponseReceivedEvent;
			}
		}

		public event SBXMLSAMLCommon.TSBSAMLRequestReceivedEvent OnRequestReceived
		{
			add
			{
				FOnRequestReceived = Delegate.Combine(FOnRequestReceived, value) as SBXMLSAMLCommon.TSBSAMLRequestReceivedEvent;
			}
			remove
			{
				FOnRequestReceived = Delegate.Remove(FOnRequestReceived, value) as SBXMLSAMLCommon.TSBSAMLRequestReceivedEvent;
			}
		}

		public event TSBSAMLChangeSPSessionStageEvent OnChangeSessionStage
		{
			add
			{
				FOnChangeSessionStage = Delegate.Combine(FOnChangeSessionStage, value) as TSBSAMLChangeSPSessionStageEvent;
			}
			remove
			{
				FOnChangeSessionStage = Delegate.Remove(FOnChangeSessionStage, value) as TSBSAMLChangeSPSessionStageEvent;
			}
		}

		public event SBXMLSAMLCommon.TSBSAMLMetadataPreparedEvent OnMetadataPrepared
		{
			add
			{
				FOnMetadataPrepared = Delegate.Combine(FOnMetadataPrepared, value) as SBXMLSAMLCommon.TSBSAMLMetadataPreparedEvent;
			}
			remove
			{
				FOnMetadataPrepared = Delegate.Remove(FOnMetadataPrepared, value) as SBXMLSAMLCommon.TSBSAMLMetadataPreparedEvent;
			}
		}

		public event SBXMLSAMLCommon.TSBSAMLResourceRequestedEvent OnResourceRequested
		{
			add
			{
				FOnResourceRequested = Delegate.Combine(FOnResourceRequested, value) as SBXMLSAMLCommon.TSBSAMLResourceRequestedEvent;
			}
			remove
			{
				FOnResourceRequested = Delegate.Remove(FOnResourceRequested, value) as SBXMLSAMLCommon.TSBSAMLResourceRequestedEvent;
			}
		}

		public event SBXMLSAMLCommon.TSBSAMLResourceOpenEvent OnResourceOpen
		{
			add
			{
				FOnResourceOpen = Delegate.Combine(FOnResourceOpen, value) as SBXMLSAMLCommon.TSBSAMLResourceOpenEvent;
			}
			remove
			{
				FOnResourceOpen = Delegate.Remove(FOnResourceOpen, value) as SBXMLSAMLCommon.TSBSAMLResourceOpenEvent;
			}
		}

		public event SBXMLSAMLCommon.TSBSAMLResourceReadEvent OnResourceRead
		{
			add
			{
				FOnResourceRead = Delegate.Combine(FOnResourceRead, value) as SBXMLSAMLCommon.TSBSAMLResourceReadEvent;
			}
			remove
			{
				FOnResourceRead = Delegate.Remove(FOnResourceRead, value) as SBXMLSAMLCommon.TSBSAMLResourceReadEvent;
			}
		}

		public event SBXMLSAMLCommon.TSBSAMLResourceCloseEvent OnResourceClose
		{
			add
			{
				FOnResourceClose = Delegate.Combine(FOnResourceClose, value) as SBXMLSAMLCommon.TSBSAMLResourceCloseEvent;
			}
			remove
			{
				FOnResourceClose = Delegate.Remove(FOnResourceClose, value) as SBXMLSAMLCommon.TSBSAMLResourceCloseEvent;
			}
		}

		/// <summary>
		/// The connection and transfer events from OnSend through OnCloseConnection use the same
		/// Combine and Remove pattern, with delegate types from SBUtils.
		/// </summary>
		public event SBUtils.TSBSendEvent OnSend
		{
			add
			{
				FOnSend = Delegate.Combine(FOnSend, value) as SBUtils.TSBSendEvent;
			}
			remove
			{
				FOnSend = Delegate.Remove(FOnSend, value) as SBUtils.TSBSendEvent;
			}
		}

		public event SBUtils.TSBReceiveEvent OnReceive
		{
			add
			{
				FOnReceive = Delegate.Combine(FOnReceive, value) as SBUtils.TSBReceiveEvent;
			}
			remove
			{
				FOnReceive = Delegate.Remove(FOnReceive, value) as SBUtils.TSBReceiveEvent;
			}
		}

		public event SBUtils.TSBOpenConnectionEvent OnOpenConnection
		{
			add
			{
				FOnOpenConnection = Delegate.Combine(FOnOpenConnection, value) as SBUtils.TSBOpenConnectionEvent;
			}
			remove
			{
				FOnOpenConnection = Delegate.Remove(FOnOpenConnection, value) as SBUtils.TSBOpenConnectionEvent;
			}
		}

		public event SBUtils.TSBErrorEvent OnSSLError
		{
			add
			{
				FOnSSLError = Delegate.Combine(FOnSSLError, value) as SBUtils.TSBErrorEvent;
			}
			remove
			{
				FOnSSLError = Delegate.Remove(FOnSSLError, value) as SBUtils.TSBErrorEvent;
			}
		}

		public event SBUtils.TSBCloseConnectionEvent OnCloseConnection
		{
			add
			{
				FOnCloseConnection = Delegate.Combine(FOnCloseConnection, value) as SBUtils.TSBCloseConnectionEvent;
			}
			remove
			{
				FOnCloseConnection = Delegate.Remove(FOnCloseConnection, value) as SBUtils.TSBCloseConnectionEvent;
			}
		}

		public event SBXMLSAMLBind.TSBSAMLBindingXMLPreparedEvent OnBindingXMLPrepared
		{
			add
			{
				FOnBindingXMLPreparedEvent = Delegate.Combine(FOnBindingXMLPreparedEvent, value) as SBXMLSAMLBind.TSBSAMLBindingXMLPreparedEvent;
			}
			remove
			{
				FOnBindingXMLPreparedEvent = Delegate.Remove(FOnBindingXMLPreparedEvent, value) as SBXMLSAMLBind.TSBSAMLBindingXMLPreparedEvent;
			}
		}

		public event SBXMLSAMLCommon.TSBSAMLBeforeBindingUseEvent OnBeforeBindingUse
		{
			add
			{
				FOnBeforeBindingUse = Delegate.Combine(FOnBeforeBindingUse, value) as SBXMLSAMLCommon.TSBSAMLBeforeBindingUseEvent;
			}
			remove
			{
				FOnBeforeBindingUse = Delegate.Remove(FOnBeforeBindingUse, value) as SBXMLSAMLCommon.TSBSAMLBeforeBindingUseEvent;
			}
		}

		/// <summary>
		/// FindIDPEntityDescriptor calls this handler once per single entity it visits. The handler
		/// accepts an entity by setting its ref flag to true.
		/// </summary>
		public event SBXMLSAMLMetadata.TSBSAMLChooseMetadataDescriptorEvent OnChooseMetadataIDPDescriptor
		{
			add
			{
				FOnChooseMetadataIDPDescriptor = Delegate.Combine(FOnChooseMetadataIDPDescriptor, value) as SBXMLSAMLMetadata.TSBSAMLChooseMetadataDescriptorEvent;
			}
			remove
			{
				FOnChooseMetadataIDPDescriptor = Delegate.Remove(FOnChooseMetadataIDPDescriptor, value) as SBXMLSAMLMetadata.TSBSAMLChooseMetadataDescriptorEvent;
			}
		}

		public event TSBSAMLChooseNameIDPolicyEvent OnChooseNameIDPolicy
		{
			add
			{
				FOnChooseNameIDPolicy = Delegate.Combine(FOnChooseNameIDPolicy, value) as TSBSAMLChooseNameIDPolicyEvent;
			}
			remove
			{
				FOnChooseNameIDPolicy = Delegate.Remove(FOnChooseNameIDPolicy, value) as TSBSAMLChooseNameIDPolicyEvent;
			}
		}

		public event SBXMLSAMLCommon.TSBSAMLResponderErrorEvent OnResponderError
		{
			add
			{
				FOnResponderError = Delegate.Combine(FOnResponderError, value) as SBXMLSAMLCommon.TSBSAMLResponderErrorEvent;
			}
			remove
			{
				FOnResponderError = Delegate.Remove(FOnResponderError, value) as SBXMLSAMLCommon.TSBSAMLResponderErrorEvent;
			}
		}

		public event SBXMLSAMLCommon.TSBSAMLResponseStatusCodeEvent OnResponseStatusCode
		{
			add
			{
				FOnResponseStatusCode = Delegate.Combine(FOnResponseStatusCode, value) as SBXMLSAMLCommon.TSBSAMLResponseStatusCodeEvent;
			}
			remove
			{
				FOnResponseStatusCode = Delegate.Remove(FOnResponseStatusCode, value) as SBXMLSAMLCommon.TSBSAMLResponseStatusCodeEvent;
			}
		}

        /// <summary>
        /// Searches Root depth first, in list order, for the entity the
        /// OnChooseMetadataIDPDescriptor handler accepts, and writes that entity to Res. Res is
        /// left untouched when nothing is accepted, so callers should set it beforehand, for
        /// example to null, to tell a miss from a hit.
        /// </summary>
        public void FindIDPEntityDescriptor(System.Object Sender, TElSAMLEntitiesDescriptorElement Root, ref TElSAMLEntityDescriptorElement Res)
        {
            // Acceptance flag passed to the handler by reference. It starts false, and the method
            // returns as soon as it turns true, so every handler call at this level receives
            // false.
            bool b = false;
            int i;
            // Count is read only once, so the loop relies on Root.Entities not changing while the
            // handlers run.
            int Count = Root.Entities.Count;
            i = 0;
            // Guards the do-while against an empty list. Without this check the body would run
            // once with i = 0 and index past the end.
            if (i <= Count - 1)
            {
                do
                {
                    // An entry that is neither a single entity nor a nested group aborts the whole
                    // search with EElSAMLSPError. This holds even if a nested group visited
                    // earlier had already produced a match.
                    if (Root.Entities[i] is TElSAMLEntityDescriptorElement)
                    {
                        // The handler decides one entity at a time. With three entities of which
                        // only the second is accepted, it is called for index 0 and index 1, the
                        // method returns at 1, and index 2 is never visited.
                        this.FOnChooseMetadataIDPDescriptor(Sender, (Root.Entities[i] as TElSAMLEntityDescriptorElement), ref b);
                        if (b)
                        {
                             Res = (Root.Entities[i] as TElSAMLEntityDescriptorElement);
                             return;
                        }
                        
                    }
                    else
                        if (Root.Entities[i] is TElSAMLEntitiesDescriptorElement)
                        {
                            // A match inside the nested group sets Res but does not stop this
                            // loop. A later entry at this level that the handler accepts, or a
                            // later nested match, replaces it.
                            this.FindIDPEntityDescriptor(Sender, (Root.Entities[i] as TElSAMLEntitiesDescriptorElement), ref Res);
                        }
                        else
                            throw new EElSAMLSPError("Metadata is incomplete");
                    // The loop stops when i reaches the cached Count.
                    i++;
                } while (i != Count);
            }
        }
    }
} // namespace SBSAMLServiceProvider
