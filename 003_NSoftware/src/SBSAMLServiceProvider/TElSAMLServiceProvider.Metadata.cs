/*
 * Connects the service provider to an external identity provider using SAML metadata, and exposes
 * the IdP endpoints, certificates and source IDs that result. ConfigureFromMetadata picks one
 * entity descriptor, either the root or one chosen through OnChooseMetadataIDPDescriptor. It then
 * fills the shared IdP fields: certificates, single sign-on, logout, artifact resolution and
 * attribute query endpoint lists, and name ID formats. The binding-based lookups and
 * ChooseNameIDFormat read those fields later. ResolveArtifact combines them to post a SOAP
 * ArtifactResolve to the IdP and check the ArtifactResponse. SetMetadata is the entry point that
 * replaces the metadata and reruns the configuration.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;

using SBXMLSAMLCommon;
using SBStrUtils;
using SBUtils;
using SBHTTPSClient;
using SBX509;
using SBXMLCore;
using SBCustomCertStorage;
using SBXMLSAMLCore;
using SBXMLSAMLProtocol;
using SBXMLSAMLMetadata;
using SBXMLSAMLBind;

namespace SBSAMLServiceProvider
{
    public partial class TElSAMLServiceProvider
    {
        /// <summary>
        /// Offers each entity descriptor of a multi-entity metadata file (nested groups
        /// included, in document order) to OnChooseMetadataIDPDescriptor; the descriptor for which
        /// the handler sets Stop is chosen. Descr stays null when the handler stops at none.
        /// </summary>
        protected internal void DoOnChooseMetadataIDPDescriptor(TElSAMLEntitiesDescriptorElement Entities, out TElSAMLEntityDescriptorElement Descr)
        {
            // Cleared first so the out parameter is defined on every path, including the early
            // return when there is no container or no handler.
            Descr = null;
            if (Entities == null || FOnChooseMetadataIDPDescriptor == null)
                return;
            bool Stop = false;
            // Stop starts false and is shared by reference through the whole recursive walk, so a
            // Stop set deep inside a nested group ends the search at every level.
            Descr = ChooseMetadataDescriptor(Entities, ref Stop);
        }

        private TElSAMLEntityDescriptorElement ChooseMetadataDescriptor(TElSAMLEntitiesDescriptorElement Entities, ref bool Stop)
        {
            // A group with no entity list yields null, so the caller treats it the same as a group
            // where the handler never stopped.
            if (Entities.Entities == null)
                return null;
            for (int i = 0; i < Entities.Entities.Count; i++)
            {
                object item = Entities.Entities[i];
                // Items are tested by type. Single entities go to the handler, nested groups are
                // searched recursively, and any other item is skipped.
                if (item is TElSAMLEntityDescriptorElement)
                {
                    TElSAMLEntityDescriptorElement d = (TElSAMLEntityDescriptorElement)item;
                    FOnChooseMetadataIDPDescriptor(this, d, ref Stop);
                    if (Stop)
                        return d;
                }
                else if (item is TElSAMLEntitiesDescriptorElement)
                {
                    TElSAMLEntityDescriptorElement d = ChooseMetadataDescriptor((TElSAMLEntitiesDescriptorElement)item, ref Stop);
                    // Only Stop decides whether to return here. A nested group that finishes
                    // without a stop returns null, and the loop moves on to the next sibling.
                    if (Stop)
                        return d;
                }
            }
            // Reached when no descriptor at this level or below was stopped on.
            return null;
        }

        // connects SP standalone to an external IdP using the specified metadata
        protected internal void ConfigureFromMetadata()
        {
            int i, j, k;
            TElSAMLEntityDescriptorElement Descr;
            i = -1;
            j = -1;

            if (FMetadata == null)
                return;

            // A single-entity root is used directly and never goes through the choose event.
            if (FMetadata.RootElement is TElSAMLEntityDescriptorElement)
            {
                Descr = FMetadata.RootElement as TElSAMLEntityDescriptorElement;
            }
            else
                if (FMetadata.RootElement is TElSAMLEntitiesDescriptorElement)
                {
                    // Checked before calling DoOnChooseMetadataIDPDescriptor because that method
                    // returns null both when no handler is assigned and when the handler stops at
                    // nothing. Both cases end in the same error below.
                    if (FOnChooseMetadataIDPDescriptor == null)
                        throw new EElSAMLSPError("Multiple descriptors are stored in metadata file. " +
                            "Please assign OnChooseMetadataIDPDescriptor event handler to choose the one to use.");

                    DoOnChooseMetadataIDPDescriptor(FMetadata.RootElement as TElSAMLEntitiesDescriptorElement, out Descr);

                    if (Descr == null)
                        throw new EElSAMLSPError("Multiple descriptors are stored in metadata file. " +
                            "Please assign OnChooseMetadataIDPDescriptor event handler to choose the one to use.");
                }
                else
                    throw new EElSAMLSPError("Metadata is incomplete");

            // The IdP entity ID is stored before any further validation. An exception later in
            // this method therefore still leaves FIDPEntityID updated, and CalculateIDPSourceID
            // derives its value from it.
            FIDPEntityID = Descr.EntityID;
			if (SBDumper.__Global.Dumper != null) if (SBDumper.__Global.Dumper.Level > 0)
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.@InternalObjectID, "SAMLSP", "SBSAMLServiceProvider", "TElSAMLServiceProvider", "ConfigureFromMetadata", "EntityDescriptor EntityID: " + Descr.EntityID);

            // Each matching role overwrites the saved index. If the descriptor holds several IdP
            // SSO roles or several attribute authority roles, the last one of each kind is used.
            for (k = 0; k < Descr.Descriptors.Count; k++)
                if (Descr.Descriptors[k] is TElSAMLIDPSSODescriptorElement)
                {
                    i = k;
                }
                else
                    if (Descr.Descriptors[k] is TElSAMLAttributeAuthorityDescriptorElement)
                    {
                        j = k;
                    }

            // An IdP SSO role is mandatory. An attribute authority role is optional, and j stays
            // -1 when there is none.
            if (i == -1)
                throw new EElSAMLSPError("Metadata is incomplete");

            TElSAMLIDPSSODescriptorElement IDPSSODescr = Descr.Descriptors[i] as TElSAMLIDPSSODescriptorElement;

            // An empty ValidUntil means no expiry is set, so the current time is compared only
            // when a date is present. Metadata that is past that date is rejected.
            if ((!SBUtils.__Global.DateTimeEquals(IDPSSODescr.ValidUntil, SBUtils.__Global.EmptyDateTime())) &&
                SBUtils.__Global.DateTimeAfter(SBXMLSAMLCore.__Global.CurrentDateTime(), IDPSSODescr.ValidUntil))
                throw new EElSAMLSPError("Matadata expired");

            TElSAMLKeyDescriptorElement keyDescr; 
            TElMemoryCertStorage ms;

            // Each key descriptor must yield at least one certificate, and only the first one
            // extracted is used. When several descriptors share a use, the later one overwrites
            // the certificate set by the earlier one.
            for (k = 0; k < IDPSSODescr.KeyDescriptors.Count; k++)
            {
                keyDescr = IDPSSODescr.KeyDescriptors[k] as TElSAMLKeyDescriptorElement;
                ms = new TElMemoryCertStorage();
                try
                {
                    keyDescr.KeyInfo.ExtractAllCertificates(ms);
                    if (ms.Count == 0)
                        throw new EElSAMLSPError("Metadata: wrong KeyDescriptor element");

                    // Signing and encryption keys are set separately, and a descriptor marked for
                    // both sets the same certificate as both. Any other use value rejects the
                    // metadata.
                    if (keyDescr.Use == TSBSAMLKeyUse.kuEncryption)
                        SetIDPEncryptionCertificate(ms[0]);
                    else
                        if (keyDescr.Use == TSBSAMLKeyUse.kuSigning)
                            SetIDPSigningCertificate(ms[0]);
                        else
                            if (keyDescr.Use == TSBSAMLKeyUse.kuBoth)
                            {
                                SetIDPEncryptionCertificate(ms[0]);
                                SetIDPSigningCertificate(ms[0]);
                            }
                            else
                                throw new EElSAMLSPError("Metadata: wrong KeyDescriptor element");
                }
                finally
                {
					// The temporary storage is freed on every iteration, including when the
					// descriptor is rejected.
					Object temp = ms; SBUtils.__Global.FreeAndNil(ref temp); ms = (TElMemoryCertStorage)temp;
                }
            }

            // The certificate loop above runs before this point, so a rejected key descriptor
            // throws while the endpoint lists still hold their previous contents.
            FIDPSingleLogoutServices.Clear();

            TElSAMLSingleLogoutServiceElement slo;
            TElSAMLEndpoint endpt;
            for (k = 0; k < IDPSSODescr.SingleLogoutServices.Count; k++)
            {
                slo = IDPSSODescr.SingleLogoutServices[k] as TElSAMLSingleLogoutServiceElement;
                endpt = new TElSAMLEndpoint();
                // The binding string from the metadata is turned into the numeric binding code
                // that GetIDPSLO, GetIDPSSO, GetIDPARS and GetIDPAQS compare against.
                endpt.Binding = TElSAMLBinding.StrToBinding(slo.Binding);
                endpt.Location = slo.Location;
                FIDPSingleLogoutServices.Add(endpt);
            }

            FIDPSingleSignOnServices.Clear();

            TElSAMLSingleSignOnServiceElement sso;
            for (k = 0; k < IDPSSODescr.SingleSignOnServices.Count; k++)
            {
                sso = IDPSSODescr.SingleSignOnServices[k] as TElSAMLSingleSignOnServiceElement;
                endpt = new TElSAMLEndpoint();
                endpt.Binding = TElSAMLBinding.StrToBinding(sso.Binding);
                endpt.Location = sso.Location;
                FIDPSingleSignOnServices.Add(endpt);
            }

            FIDPArtifactResolutionServices.Clear();

            TElSAMLArtifactResolutionServiceElement ars;
            for (k = 0; k < IDPSSODescr.ArtifactResolutionServices.Count; k++)
            {
                ars = IDPSSODescr.ArtifactResolutionServices[k] as TElSAMLArtifactResolutionServiceElement;
                endpt = new TElSAMLEndpoint();
                endpt.Binding = TElSAMLBinding.StrToBinding(ars.Binding);
                endpt.Location = ars.Location;
                FIDPArtifactResolutionServices.Add(endpt);
            }

            FIDPNameIDFormats.Clear();

            for (k = 0; k < IDPSSODescr.NameIDFormats.Count; k++)
                FIDPNameIDFormats.Add(IDPSSODescr.NameIDFormats[k]);

            // With no formats in the metadata, transient becomes the only format, the selected
            // index, and the preferred format.
            if (FIDPNameIDFormats.Count == 0)
            {
                FIDPNameIDFormats.Add("urn:oasis:names:tc:SAML:2.0:nameid-format:transient");
                FIDPNameIDFormatIndex = 0;
                FIDPPreferredNameIDFormat = "urn:oasis:names:tc:SAML:2.0:nameid-format:transient";
            }
            else
            {
                // A preferred format is looked up in the list. If it is absent, IndexOf gives -1
                // and ChooseNameIDFormat falls back to transient. With no preferred format, the
                // index keeps its earlier value.
                if (FIDPPreferredNameIDFormat != null && FIDPPreferredNameIDFormat.Length > 0)
                {   
                    FIDPNameIDFormatIndex = FIDPNameIDFormats.IndexOf(FIDPPreferredNameIDFormat);
                }
            }

            // No attribute authority role was found, so configuration ends here.
            if (j < 0)
                return;

            TElSAMLAttributeAuthorityDescriptorElement attrAuth = Descr.Descriptors[j] as TElSAMLAttributeAuthorityDescriptorElement;

            FIDPAttributeQueryServices.Clear();

            TElSAMLAttributeServiceElement attrServ;
            for (k = 0; k < attrAuth.AttributeServices.Count; k++)
            {
                attrServ = attrAuth.AttributeServices[k] as TElSAMLAttributeServiceElement;
                endpt = new TElSAMLEndpoint();
                endpt.Binding = TElSAMLBinding.StrToBinding(attrServ.Binding);
                endpt.Location = attrServ.Location;
                FIDPAttributeQueryServices.Add(endpt);
            }
        }

        /// <summary>
        /// Fills the policy format from the format list at the index chosen in
        /// ConfigureFromMetadata, then lets OnChooseNameIDPolicy adjust the policy together with
        /// the current session.
        /// </summary>
        protected internal void ChooseNameIDFormat(TElSAMLNameIDPolicyElement NameIDPolicy)
        {
            // A negative index, which means the preferred format was missing from the list, or an
            // empty list falls through to the transient format.
            if (FIDPNameIDFormats.Count > 0 && FIDPNameIDFormatIndex >= 0)
            {
                NameIDPolicy.Format = FIDPNameIDFormats[FIDPNameIDFormatIndex];
            }
            else
            {
                NameIDPolicy.Format = "urn:oasis:names:tc:SAML:2.0:nameid-format:transient";
            }

            // The handler runs after the default format is set, so it sees that default and can
            // replace it. The debug output below records the final values.
            if (FOnChooseNameIDPolicy != null)
                FOnChooseNameIDPolicy(this, FCurrentSession, NameIDPolicy);

			if (SBDumper.__Global.Dumper != null) if (SBDumper.__Global.Dumper.Level > 0)
            {
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.@InternalObjectID, "SAMLSP", "SBSAMLServiceProvider", "TElSAMLServiceProvider", "ChooseNameIDFormat", "NameIDPolicy Format: " + NameIDPolicy.Format);
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.@InternalObjectID, "SAMLSP", "SBSAMLServiceProvider", "TElSAMLServiceProvider", "ChooseNameIDFormat", "NameIDPolicy SPNameQualifier: " + NameIDPolicy.SPNameQualifier);
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.@InternalObjectID, "SAMLSP", "SBSAMLServiceProvider", "TElSAMLServiceProvider", "ChooseNameIDFormat", "NameIDPolicy AllowCreate: " + SBUtils.__Global.SBBoolToStr(NameIDPolicy.AllowCreate));
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.@InternalObjectID, "SAMLSP", "SBSAMLServiceProvider", "TElSAMLServiceProvider", "ChooseNameIDFormat", "NameIDPolicy UseAllowCreate: " + SBUtils.__Global.SBBoolToStr(NameIDPolicy.UseAllowCreate));
			}
        }

        /// <summary>
        /// Builds an unsent ArtifactResolve request addressed to Location. The caller owns the
        /// returned element and, when signing is on, the signature handler attached to it.
        /// </summary>
        protected internal TElSAMLArtifactResolveElement CreateArtifactResolveRequest(string Artifact, string Location)
        {
			if (SBDumper.__Global.Dumper != null) if (SBDumper.__Global.Dumper.Level > 0)
            {
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.@InternalObjectID, "SAMLSP", "SBSAMLServiceProvider", "TElSAMLServiceProvider", "CreateArtifactResolveRequest", "Artifact: " + Artifact);
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.@InternalObjectID, "SAMLSP", "SBSAMLServiceProvider", "TElSAMLServiceProvider", "CreateArtifactResolveRequest", "Location: " + Location);
			}

            TElSAMLArtifactResolveElement Req = new TElSAMLArtifactResolveElement();

            Req.Version = "2.0";
            // A fresh ID is generated for each request. ResolveArtifact later matches the
            // response's InResponseTo against it.
            Req.ID = SBXMLSAMLCore.__Global.GenerateID();
            Req.IssueInstant = SBXMLSAMLCore.__Global.CurrentDateTime();
            Req.Destination = Location;
            Req.Issuer = new TElSAMLIssuerElement();
            // The issuer is the concatenation of FURL and FMetadataURL. GetSourceID hashes the
            // same concatenation when no explicit source ID is set.
            Req.Issuer.Value = FURL + FMetadataURL;
            Req.Artifact = Artifact;

            // The request is signed only when this option is on, using the SP signing certificate
            // and certificate storage.
            if (FSignArtifactResolveRequests)
            {
                TElSAMLSignatureHandler SignHandler = new TElSAMLSignatureHandler();
                SignHandler.Certificate = FSigningCertificate;
                SignHandler.CertStorage = FCertStorage;
                SignHandler.CanonicalizationMethod = 3;

                Req.Handler = SignHandler;
                Req.Signed = true;
            }

            return Req;
        }

        /// <summary>
        /// Resolves an artifact through the IdP's artifact resolution endpoint for binding code 2.
        /// It signs and SOAP-encodes the request, posts it over HTTPS, parses and checks the
        /// ArtifactResponse, and returns the XML of the message it carries. Every failure in the
        /// exchange yields an empty string rather than an exception, though exceptions from the
        /// called components are not caught here.
        /// </summary>
        protected internal string ResolveArtifact(string Artifact)
        {
			if (SBDumper.__Global.Dumper != null) if (SBDumper.__Global.Dumper.Level > 0)
            {
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.@InternalObjectID, "SAMLSP", "SBSAMLServiceProvider", "TElSAMLServiceProvider", "ResolveArtifact", "Artifact: " + Artifact);
			}

            string Res = SBStrUtils.__Global.EmptyString;

            // Without an endpoint of that binding there is nowhere to send the request, so the
            // result is empty.
            TElSAMLEndpoint ARSEndpt = GetIDPARS(2);
            if (ARSEndpt == null)
                return Res;

            string RequestID;
            string ReqStr;
            TElSAMLArtifactResolveElement Req = CreateArtifactResolveRequest(Artifact, ARSEndpt.Location);
            try
            {
                // The request ID is kept in its own variable because Req is freed in the finally
                // below, and the InResponseTo check after the HTTP exchange still needs the ID.
                RequestID = SBStrUtils.__Global.StringSubstring(Req.ID, 0);
				if (SBDumper.__Global.Dumper != null) if (SBDumper.__Global.Dumper.Level > 0)
					SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.@InternalObjectID, "SAMLSP", "SBSAMLServiceProvider", "TElSAMLServiceProvider", "ResolveArtifact", "RequestID: " + RequestID);
				// OnRequestPrepared gets the request object before it is serialized, so any
				// changes it makes end up in the XML.
				if (FOnRequestPrepared != null) 
					FOnRequestPrepared(this, Req);

                TElXMLDOMDocument Doc = new TElXMLDOMDocument();
                try
                {
                    Doc.AppendChild(Req.SaveToXML(Doc));
                    // The SOAP binding turns the DOM document into the string that is posted.
                    // OnBeforeBindingUse can adjust the binding, which is marked as an outgoing
                    // request.
                    TElSAMLBinding ReqBinding = new TElSAMLSOAPBinding();
                    try
                    {
                        ReqBinding.OnXMLPrepared += FOnBindingXMLPreparedEvent;
                        if (FOnBeforeBindingUse != null)
                            FOnBeforeBindingUse(this, ReqBinding, TSBSAMLBindingMode.sbmOutgoingRequest);

                        ReqStr = ReqBinding.SaveRequest(Doc);
                    }
                    finally
                    {
						Object temp = ReqBinding; SBUtils.__Global.FreeAndNil(ref temp); ReqBinding = (TElSAMLBinding)temp;
                    }
                }
                finally
                {
					Object temp = Doc; SBUtils.__Global.FreeAndNil(ref temp); Doc = (TElXMLDOMDocument)temp;
                }
            }
            finally
            {
                // The signature handler created in CreateArtifactResolveRequest is freed here,
                // before the request element itself.
                if (Req.Handler != null)
                {
                    TElSAMLSignatureHandler tmp = Req.Handler as TElSAMLSignatureHandler;
					Object temp = tmp; SBUtils.__Global.FreeAndNil(ref temp); tmp = (TElSAMLSignatureHandler)temp;
                }

                {
					Object temp = Req; SBUtils.__Global.FreeAndNil(ref temp); Req = (TElSAMLArtifactResolveElement)temp;
                }
            }

			if (SBDumper.__Global.Dumper != null) if (SBDumper.__Global.Dumper.Level > 0)
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.@InternalObjectID, "SAMLSP", "SBSAMLServiceProvider", "TElSAMLServiceProvider", "ResolveArtifact", "Req: " + ReqStr);

            string ResponseStr;
            TElHTTPSClient HTTPSClient = new TElHTTPSClient();
            try
            {
                System.IO.MemoryStream HTTPSClientResponse = new System.IO.MemoryStream();
                try
                {
                    // Server certificate checks for the HTTPS connection go through this object's
                    // DoCertificateValidate.
                    HTTPSClient.OnCertificateValidate += new TSBCertificateValidateEvent(DoCertificateValidate);

                    HTTPSClient.OutputStream = HTTPSClientResponse;
                    // SOAP action and no-cache headers are set before OnBeforeHTTPSClientUse, so a
                    // handler can override or add to them.
                    HTTPSClient.RequestHeaders.Add("SOAPAction: http://www.oasis-open.org/committees/security");
                    HTTPSClient.RequestHeaders.Add("Cache-Control: no-cache, no-store");
                    HTTPSClient.RequestHeaders.Add("Pragma: no-cache");
                    HTTPSClient.RequestParameters.ContentType = "application/soap+xml; charset=utf-8";
                    if (FOnBeforeHTTPSClientUse != null)
                        FOnBeforeHTTPSClientUse(this, HTTPSClient);

                    int Code = HTTPSClient.Post(ARSEndpt.Location, ReqStr);
                    // The serialized request is released as soon as the post returns.
                    SBUtils.__Global.ReleaseString(ref ReqStr);

                    // Integer division accepts codes 200 to 399. For example, 200 or 302 give 1
                    // and continue, while 404 gives 2 and 199 gives 0 and return empty. The
                    // finally blocks still free the stream and client on this return.
                    if (Code / 200 != 1)
                        return Res;

                    TElSAMLBinding ReqBinding2 = new TElSAMLSOAPBinding();
                    try
                    {
                        // The incoming side uses a second SOAP binding, marked for
                        // OnBeforeBindingUse as an incoming response.
                        ReqBinding2.OnXMLPrepared += FOnBindingXMLPreparedEvent;
                        if (FOnBeforeBindingUse != null)
                            FOnBeforeBindingUse(this, ReqBinding2, TSBSAMLBindingMode.sbmIncomingResponse);

                        // The HTTPS client has written the body into the stream and left it
                        // positioned at the end, so it is rewound before being read back as a
                        // string.
                        HTTPSClientResponse.Position = 0;

                        string RespStr = SBXMLSAMLCore.__Global.StreamToStr(HTTPSClientResponse);
                        // The string this binding returns is what gets parsed below as the
                        // ArtifactResponse element.
                        ResponseStr = ReqBinding2.LoadRequest(RespStr);
                        SBUtils.__Global.ReleaseString(ref RespStr);
                    }
                    finally
                    {
						Object temp = ReqBinding2; SBUtils.__Global.FreeAndNil(ref temp); ReqBinding2 = (TElSAMLBinding)temp;
                    }
                }
                finally
                {
					Object temp = HTTPSClientResponse; SBUtils.__Global.FreeAndNil(ref temp); HTTPSClientResponse = (System.IO.MemoryStream)temp;
                }
            }
            finally
            {
				Object temp = HTTPSClient; SBUtils.__Global.FreeAndNil(ref temp); HTTPSClient = (TElHTTPSClient)temp;
            }

			if (SBDumper.__Global.Dumper != null) if (SBDumper.__Global.Dumper.Level > 0)
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.@InternalObjectID, "SAMLSP", "SBSAMLServiceProvider", "TElSAMLServiceProvider", "ResolveArtifact", "Resp: " + ResponseStr);

            TElXMLDOMDocument Doc2 = new TElXMLDOMDocument();
            try
            {
                System.IO.MemoryStream ResponseStream = new System.IO.MemoryStream();
                try
                {
                    byte[] encoded = SBUtils.__Global.BytesOfString(ResponseStr);
                    ResponseStream.Write(encoded, 0, encoded.Length);

                    // The stream is rewound after writing so that LoadFromStream reads from the
                    // first byte.
                    ResponseStream.Position = 0;

                    SBUtils.__Global.ReleaseArray(ref encoded);
                    SBUtils.__Global.ReleaseString(ref ResponseStr);

                    Doc2.LoadFromStream(ResponseStream);
                    TElSAMLArtifactResponseElement Response = new TElSAMLArtifactResponseElement();
                    try
                    {
                        // A signature handler that validates references against the IdP signing
                        // certificate is attached only when that certificate is set. Otherwise the
                        // response is loaded with no handler.
                        if (FIDPSigningCertificate != null)
                        {
                            Response.Handler = new TElSAMLSignatureHandler();
                            (Response.Handler as TElSAMLSignatureHandler).Certificate = FIDPSigningCertificate;
                            (Response.Handler as TElSAMLSignatureHandler).ValidateReferences = true;
                        }

                        Response.LoadFromXML(Doc2.DocumentElement);

                        // Each check from here to the status test returns an empty result on
                        // mismatch. The surrounding finally blocks still free the response,
                        // stream, document and request ID.
                        if (!SBStrUtils.__Global.StringEquals(Response.Version, "2.0"))
                            return Res;

                        // The difference is in seconds, and either sign counts. A response issued
                        // 30 seconds ahead of or behind the local clock gives an absolute value of
                        // 30 and passes only if FMaxIssueInstantTimeDiff is at least 30.
                        long tmp2 = SBUtils.__Global.DateTimeToUnixTime(Response.IssueInstant) - SBUtils.__Global.DateTimeToUnixTime(SBXMLSAMLCore.__Global.CurrentDateTime());

                        if (Math.Abs(tmp2) > FMaxIssueInstantTimeDiff)
                            return Res;

                        // An empty InResponseTo is accepted. A non-empty one must equal the ID of
                        // the request sent above.
                        if ((Response.InResponseTo != null && Response.InResponseTo.Length > 0) && 
                            !SBStrUtils.__Global.StringEquals(Response.@InResponseTo, RequestID))
                            return Res;

                        // Any top-level status other than Success is handed to OnResponderError
                        // when that handler is assigned, and the artifact resolves to an empty
                        // string.
                        if (!SBStrUtils.__Global.StringEquals(Response.Status.StatusCode.@Value, "urn:oasis:names:tc:SAML:2.0:status:Success"))
                        {
                            if (FOnResponderError != null)
                            {
                                int err = 0;
                                string errStr = SBStrUtils.__Global.EmptyString;
                                FOnResponderError(this, Response.Status, ref err, ref errStr);
                            }

                            return Res;
                        }

                        // The result is the serialized message embedded in the ArtifactResponse,
                        // not the response element itself.
                        Res = Response.Optional.OuterXML;
                    }
                    finally
                    {
						Object temp = Response; SBUtils.__Global.FreeAndNil(ref temp); Response = (TElSAMLArtifactResponseElement)temp;
                    }
                }
                finally
                {
					Object temp = ResponseStream; SBUtils.__Global.FreeAndNil(ref temp); ResponseStream = (System.IO.MemoryStream)temp;
                }
            }
            finally
            {
				Object temp = Doc2; SBUtils.__Global.FreeAndNil(ref temp); Doc2 = (TElXMLDOMDocument)temp;
                // Released in the outermost finally so that every exit after the HTTP exchange,
                // including the early returns above, frees the stored request ID.
                SBUtils.__Global.ReleaseString(ref RequestID);
            }

			if (SBDumper.__Global.Dumper != null) if (SBDumper.__Global.Dumper.Level > 0)
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.@InternalObjectID, "SAMLSP", "SBSAMLServiceProvider", "TElSAMLServiceProvider", "ResolveArtifact", "Result: " + Res);

            return Res;

        }

        /// <summary>
        /// Returns the configured source ID when it is non-empty. Otherwise it computes one from
        /// FURL plus FMetadataURL on each call, without storing it.
        /// </summary>
        protected internal byte[] GetSourceID()
        {
            byte[] tmpArray = FSourceID;
            if (tmpArray == null || tmpArray.Length == 0)
            {
                return SBXMLSAMLCommon.__Global.CalculateSourceID(FURL + FMetadataURL);
            }
            else
            {
                return FSourceID;
            }
        }

        protected internal void SetSourceID(byte[] Value)
        {
            // The value passes through SBCopy before being stored.
            FSourceID = SBStrUtils.__Global.SBCopy(Value);
        }

        /// <summary>
        /// Computes the IdP source ID from FIDPEntityID only when automatic mode is on and no
        /// source ID is set yet. Its result depends on ConfigureFromMetadata having already stored
        /// the entity ID.
        /// </summary>
        protected internal void CalculateIDPSourceID()
        {

            if (FAutoIDPSourceID && (FIDPSourceID == null || FIDPSourceID.Length == 0))
            {
                FIDPSourceID = SBXMLSAMLCommon.__Global.CalculateSourceID(FIDPEntityID);
            }

			if (SBDumper.__Global.Dumper != null) if (SBDumper.__Global.Dumper.Level > 0)
            {
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.@InternalObjectID, "SAMLSP", "SBSAMLServiceProvider", "TElSAMLServiceProvider", "CalculateIDPSourceID", "FIDPSourceID:");
				// The length passed to the dump is guarded so that a source ID still null after
				// this method is logged as zero bytes.
				SBDumper.__Global.Dumper.WriteBinary(SBDumper.TSBDumperDetailLevel.ddlDebug, this.@InternalObjectID, "SAMLSP", "SBSAMLServiceProvider", 
                    "TElSAMLServiceProvider", "CalculateIDPSourceID", FIDPSourceID, 0, FIDPSourceID == null ? 0 : FIDPSourceID.Length);
			}
        }

        /// <summary>
        /// Returns the first single sign-on endpoint whose binding code equals Binding, or null
        /// when none matches. The three lookups below work the same way on their own lists.
        /// </summary>
        protected internal TElSAMLEndpoint GetIDPSSO(short Binding)
        {
            TElSAMLEndpoint Result = null;
            for (int i = 0; i < FIDPSingleSignOnServices.Count; i++)
            {
                if ((FIDPSingleSignOnServices[i] as TElSAMLEndpoint).Binding == Binding)
                {
                    Result = FIDPSingleSignOnServices[i] as TElSAMLEndpoint;
                    return Result;
                }
            }
            return Result;
        }

        protected internal TElSAMLEndpoint GetIDPSLO(short Binding)
        {
            TElSAMLEndpoint Result = null;
            for (int i = 0; i < FIDPSingleLogoutServices.Count; i++)
            {
                if ((FIDPSingleLogoutServices[i] as TElSAMLEndpoint).Binding == Binding)
                {
                    Result = FIDPSingleLogoutServices[i] as TElSAMLEndpoint;
                    return Result;
                }
            }
            return Result;
        }

        protected internal TElSAMLEndpoint GetIDPARS(short Binding)
        {
            TElSAMLEndpoint Result = null;
            for (int i = 0; i < FIDPArtifactResolutionServices.Count; i++)
            {
                if ((FIDPArtifactResolutionServices[i] as TElSAMLEndpoint).Binding == Binding)
                {
                    Result = FIDPArtifactResolutionServices[i] as TElSAMLEndpoint;
                    return Result;
                }
            }
            return Result;
        }

        protected internal TElSAMLEndpoint GetIDPAQS(short Binding)
        {
            TElSAMLEndpoint Result = null;
            for (int i = 0; i < FIDPAttributeQueryServices.Count; i++)
            {
                if ((FIDPAttributeQueryServices[i] as TElSAMLEndpoint).Binding == Binding)
                {
                    Result = FIDPAttributeQueryServices[i] as TElSAMLEndpoint;
                    return Result;
                }
            }
            return Result;
        }

        /// <summary>
        /// An out-of-range index returns null instead of throwing. The other three indexed getters
        /// behave the same way.
        /// </summary>
        protected internal TElSAMLEndpoint GetIDPSingleSignOnService(int Index)
        {
            if ((Index < 0) || (Index >= FIDPSingleSignOnServices.Count))
                return null;
            else
                return FIDPSingleSignOnServices[Index] as TElSAMLEndpoint;
        }

        protected internal TElSAMLEndpoint GetIDPSingleLogoutService(int Index)
        {
            if ((Index < 0) || (Index >= FIDPSingleLogoutServices.Count))
                return null;
            else
                return FIDPSingleLogoutServices[Index] as TElSAMLEndpoint;
        }

        protected internal TElSAMLEndpoint GetIDPArtifactResolutionService(int Index)
        {
            if ((Index < 0) || (Index >= FIDPArtifactResolutionServices.Count))
                return null;
            else
                return FIDPArtifactResolutionServices[Index] as TElSAMLEndpoint;
        }

        protected internal TElSAMLEndpoint GetIDPAttributeQueryService(int Index)
        {
            if ((Index < 0) || (Index >= FIDPAttributeQueryServices.Count))
                return null;
            else
                return FIDPAttributeQueryServices[Index] as TElSAMLEndpoint;
        }

        /// <summary>
        /// These counts, together with the indexed getters above, let callers enumerate the
        /// endpoint lists that ConfigureFromMetadata rebuilds.
        /// </summary>
        protected internal int GetIDPSingleLogoutServiceCount()
        {
            return FIDPSingleLogoutServices.Count;
        }

        protected internal int GetIDPSingleSignOnServiceCount()
        {
            return FIDPSingleSignOnServices.Count;
        }

        protected internal int GetIDPArtifactResolutionServiceCount()
        {
            return FIDPArtifactResolutionServices.Count;
        }

        protected internal int GetIDPAttributeQueryServiceCount()
        {
            return FIDPAttributeQueryServices.Count;
        }


        /// <summary>
        /// All six certificate setters delegate to SetCertificate, passing the target field by
        /// reference.
        /// </summary>
        protected internal void SetIDPSigningCertificate(TElX509Certificate Cert)
        {
            SBXMLSAMLCommon.__Global.SetCertificate(ref FIDPSigningCertificate, Cert);
        }

        protected internal void SetIDPEncryptionCertificate(TElX509Certificate Cert)
        {
            SBXMLSAMLCommon.__Global.SetCertificate(ref FIDPEncryptionCertificate, Cert);
        }

        protected internal void SetIDPMetaSigningCertificate(TElX509Certificate Cert)
        {
            SBXMLSAMLCommon.__Global.SetCertificate(ref FIDPMetaSigningCertificate, Cert);
        }

        protected internal void SetSigningCertificate(TElX509Certificate Cert)
        {
            SBXMLSAMLCommon.__Global.SetCertificate(ref FSigningCertificate, Cert);
        }

        protected internal void SetEncryptionCertificate(TElX509Certificate Cert)
        {
            SBXMLSAMLCommon.__Global.SetCertificate(ref FEncryptionCertificate, Cert);
        }

        protected internal void SetMetaSigningCertificate(TElX509Certificate Cert)
        {
            SBXMLSAMLCommon.__Global.SetCertificate(ref FMetaSigningCertificate, Cert);
        }

        protected internal void SetIDPSourceID(byte[] Value)
        {
            // The value passes through SBCopy before being stored. Setting a non-empty value here
            // stops CalculateIDPSourceID from computing one automatically.
            FIDPSourceID = SBStrUtils.__Global.SBCopy(Value);
        }

        /// <summary>
        /// Replaces the metadata and reconfigures the IdP from it. The previous metadata is freed
        /// only if this object owned it.
        /// </summary>
        protected internal void SetMetadata(TElSAMLMetadata Meta)
        {
            if (FMetadata != null && FOwnMetadata)
            {
				Object temp = FMetadata; SBUtils.__Global.FreeAndNil(ref temp); FMetadata = (TElSAMLMetadata)temp;
            }

            FMetadata = Meta;
            // Metadata supplied here is marked as not owned, so a later SetMetadata call will not
            // free it.
            FOwnMetadata = false;
            // FMetadata is already replaced before this call, so if configuration throws, the new
            // metadata stays assigned while the IdP fields may be only partly updated.
            ConfigureFromMetadata();
        }

        /// <summary>
        /// Sets the HTTP status of the current response and decides whether the session is
        /// destroyed. Codes 400 and 500 default to destroying the session with the text "Internal
        /// error". OnResponseStatusCode may change the code, the text and that decision.
        /// </summary>
        protected internal void SetResponseStatus(int Value)
        {
            int val = Value;
            bool destroySession = (Value == 400) || (Value == 500);
            string e = "Internal error";
            if (FOnResponseStatusCode != null)
            {
                FOnResponseStatusCode(this, ref val, ref e, ref destroySession);
            }

            // Text is written to the response body as UTF-8 only when the session is being
            // destroyed and the text is non-empty. For example, 500 with no handler writes
            // "Internal error", sets status 500 and sets FDestroySession to true. A value of 200
            // writes nothing and sets FDestroySession to false.
            if (destroySession && e != null && e.Length > 0)
            {
                byte[] ebytes = SBStrUtils.__Global.StrToUTF8(e);
                FResponse.Write(ebytes, 0, ebytes.Length);
                SBUtils.__Global.ReleaseArray(ref ebytes);
                SBUtils.__Global.ReleaseString(ref e);
            }

            FCurrentResponse.StatusCode = val;
            FDestroySession = destroySession;
        }
    }
}
