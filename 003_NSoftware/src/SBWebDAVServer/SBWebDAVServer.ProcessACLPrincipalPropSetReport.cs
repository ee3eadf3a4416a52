/*
 * Answers an ACL principal-prop-set report. It asks the ACL handler for the access control entries
 * of the requested URL and turns each entry into a principal URL. It then returns a multistatus
 * document holding the requested properties of each of those principals. Href entries give their
 * URL directly, while property-owner and property-group entries are resolved through the owner and
 * group read handlers for the request URL. Each distinct URL in Selected gets one
 * BuildPrincipalPropSetResponse call, and the body goes to FResponse with status 207. Lists, codec
 * and document are freed in finally blocks, so the 400 and 500 returns release what was allocated.
 */
using System;

using System.Collections;

using SBUtils;
using SBStrUtils;
using SBXMLCore;
using SBXMLConsts;
using SBXMLDefs;
using SBXMLUtils;

using SBHTTPCommon;
using SBHTTPSConsts;
using SBHTTPSCommon;
using SBHTTPSClasses;
using SBHTTPSServer;

using SBInetUtil;
using SBDigitalSignature;
using SBCustomCertStorage;
using SBVCard;
using SBX509;
using SBPKCS12;
using SBNameValuePair;
using SBHashtable;
using SBCustomCrypto;
using SBTypes;
using SBConstants;
using SBCharset;
using SBSystem;

using System.Runtime;
using SBWebDAVConsts;
using SBWebDAVCommon;
using SBWebDAVDefs;
using SBCustomFSAdapter;
using SBBaseClasses;
using SBSimpleSymmetricCrypto;
using SBWebDAVPropertyBackend;
using SBWebDAVACLDefs;
using SBWebDAVACLUtils;
using SBWebDAVPrincipalBackend;
using SBLists;
using SBHTTPServer;
using SBMIME;
using SBASN1Tree;
using SBLogger;
using SBPDF;
using SBRASN1Tree;
using SBPGPKeys;
using SBPGPCommon;
using SBMD5;
using SBWebDAVClasses;
using SBWebDAVSecurityUtil;
using SBGZip;
using SBCal;
using SBVCardCommon;
using SBMessage;
using SBCalDefs;
using SBPKCS10;
using SBPKCS7;
using SBWebDAVMessageStorage;
using SBCalDAVClasses;
using SBCardDAVClasses;
using SBWebDAVSchedulingMessageStorage;
using SBCro;
using SBHashFunction;
using SBCalDAVUriResolver;
using SBCardDAVUriResolver;
using SBCrc32;
using SBCardDAVUtils;
using SBUTF8String;
using SBCalDAVUtils;
using SBMIMEUtility;
using SBDKIM;
using SBJSON;
using SBShortMessages;
using SBSMTPCommon;
using SBSMTPClient;
using SBRandom;
using SBSASLCommon;
using SBUTF16String;
using SBOValue;
using SBWebDAVServer;
using SBJWT;
using SBWebDAVHTTPHandler;
using SBPDFCore;
using SBPDFAcroForms;
using SBHTTPServer2000;
using SBSOAP;
using SBCalDAVCommon;
using SBCardDAVCommon;
using SBWebDAVSchedulingCommon;
using SBCalSched;
using SBBlackbox;
using SBMessageStorage;
using SBSynchroRecord;
using SBVSSWriter;
using SBMessageValidator;
using SBSharedResource;
using SBCalDAVQueryStore;
using SBMCUtils;
using SBMimeCommon;
using SBCardDAVQueryStore;
using SBPasswordVault;
using SBWebDAVPlasticFS;
using SBPasswordUtils;
using SBSettings;
using SBCMSUtils;
using SBCertValidation;
using SBSecureString;
using SBKDF;
using SBCertValidator;
using SBIdentifierConsts;
using SBWebDAVFSAdapter;
namespace SBWebDAVServer
{
    public partial class TElWebDAVServer : TElTransportControlBase
    {
        /// <summary>
        /// Depth is only written to the debug log. The principals come from the ACL handler alone,
        /// and Base must be the report element that holds a prop child.
        /// </summary>
        protected internal void ProcessACLPrincipalPropSetReport(SBWebDAVCommon.TSBWebDAVDepth Depth, SBXMLCore.TElXMLDOMElement Base)
        {
            TElWebDAVServer Server = this;
            SBLists.ArrayList Principals;
            SBStringList.TElStringList Selected;
            bool Found = false;
            SBXMLCore.TElXMLDOMDocument Document;
            SBXMLCharsets.TElXMLCodec Codec;
            SBXMLCore.TElXMLDOMNode Node, PropValue, Response;
            SBLists.ArrayList Properties;
            SBLists.TSBDisposableObjectList AdditionalProperties;
            TElWebDAVProperty Prop;
            TElWebDAVPropertyInfo PropertyInfo;
            int I;
            SBWebDAVCommon.TElWebDAVACE ACE;
            string S = null;
            bool B1 = false;
            // Logging runs only when a global dumper exists and its level is not dlDontDump. The
            // request body is logged at trace level and the other values at debug level.
            if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperLevel.dlDontDump) {
                SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, Server.InternalObjectID, "DAVServer", "SBWebDAVServer", "TElWebDAVServer", "ProcessACLPrincipalPropSetReport", "Depth: " + SBStrUtils.__Global.IntToStr((int)Depth));
                SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, Server.InternalObjectID, "DAVServer", "SBWebDAVServer", "TElWebDAVServer", "ProcessACLPrincipalPropSetReport", "Base: " + Base.InnerXML);
                SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, Server.InternalObjectID, "DAVServer", "SBWebDAVServer", "TElWebDAVServer", "ProcessACLPrincipalPropSetReport", "FCurrentRequest URL: " + FCurrentRequest.URL);
            }
            Selected = new SBStringList.TElStringList();
            try
            {
                Principals = new SBLists.ArrayList();
                try
                {
                    // Found is reset before the handler call because the finally block frees the
                    // returned ACE objects only when the handler sets it to true.
                    Found = false;
                    // The ACL handler receives the request URL and the current principal
                    // FPrincipal, and fills Principals with TElWebDAVACE objects.
                    Server.ACLOptions.FOnGetACL(this, FCurrentRequest.URL, FPrincipal, Principals, ref Found);
                    int stopCount1 = Principals.Count - 1;
                    for (I = 0; I <= stopCount1; I++)
                    {
                        ACE = (SBWebDAVCommon.TElWebDAVACE)Principals[I];
                        // Only href, property-owner and property-group entries add a URL. Entries
                        // of any other principal type are skipped.
                        if (ACE.PrincipalType == SBWebDAVCommon.TSBPrincipalType.wptHref) {
                            // IndexOf keeps Selected free of duplicates, so two ACEs naming the
                            // same href produce a single response entry.
                            if (Selected.IndexOf(ACE.Value) < 0) {
                                Selected.Add(ACE.Value);
                            }
                        } else if (ACE.PrincipalType == SBWebDAVCommon.TSBPrincipalType.wptPropertyOwner) {
                            // Owner entries are resolved by reading the owner value of the request
                            // URL. S and B1 are shared with the group branch below and are reused
                            // across loop iterations.
                            Server.DoOwnerReadValue(this, FCurrentRequest.URL, "", "", ref S, null, ref B1);
                            // A failed owner read ends the request with 500. The finally blocks
                            // still free Principals and Selected.
                            if (!B1) {
                                Server.DoStatusCode(500);
                                return;
                            }
                            if (Selected.IndexOf(S) < 0) {
                                Selected.Add(S);
                            }
                        } else if (ACE.PrincipalType == SBWebDAVCommon.TSBPrincipalType.wptPropertyGroup) {
                            // Group entries follow the same path as owner entries but read the
                            // group value of the request URL, and a failed read also gives 500.
                            Server.DoGroupReadValue(this, FCurrentRequest.URL, "", "", ref S, null, ref B1);
                            if (!B1) {
                                Server.DoStatusCode(500);
                                return;
                            }
                            if (Selected.IndexOf(S) < 0) {
                                Selected.Add(S);
                            }
                        }
                    }
                }
                finally
                {
                    if (Found) {
                        int stopCount2 = Principals.Count - 1;
                        for (I = 0; I <= stopCount2; I++) {
                            ((SBWebDAVCommon.TElWebDAVACE)Principals[I]).Free();
                        }
                    }
                    // Principals is freed whether the loop finished or left through one of the 500
                    // returns above.
                    object TempObj = Principals; SBUtils.__Global.FreeAndNil(ref TempObj); Principals = (SBLists.ArrayList)TempObj;
                }
                
                // The prop child is checked only after the ACL walk. A request that lacks it still
                // runs the ACL, owner and group handlers before it gets 400.
                if (SBXMLUtils.__Global.FindChildElementByLocalName(Base, "prop") == null) {
                    Server.DoStatusCode(400);
                    return;
                }
                Document = new SBXMLCore.TElXMLDOMDocument();
                Codec = new SBXMLCharsets.TElXMLUTF8Codec();
                // The UTF-8 codec is told not to write a byte order mark, so the saved XML starts
                // directly with its first character.
                Codec.WriteBOM = false;
                try
                {
                    // The root is a DAV: multistatus element whose prefix comes from AppendPrefix,
                    // and each selected principal adds one child to it.
                    Response = Document.CreateElementNS("DAV:", Server.AppendPrefix("DAV:", "multistatus"));
                    Document.AppendChild(Response);
                    int stopCount3 = Selected.Count - 1;
                    for (I = 0; I <= stopCount3; I++) {
                        // Properties and AdditionalProperties are rebuilt for every principal from
                        // the same prop element and freed at the end of each iteration. The
                        // builder therefore never sees lists left over from an earlier principal.
                        Properties = new SBLists.ArrayList();
                        AdditionalProperties = new SBLists.TSBDisposableObjectList();
                        try
                        {
                            Node = SBXMLUtils.__Global.FindChildElementByLocalName(Base, "prop");
                            Node = Node.FirstChild;
                            while (Node != null) {
                                // Text, comment and other non-element children of prop are
                                // skipped.
                                if (Node.NodeType == (int)SBXMLDefs.TXMLNodeType.xeElement) {
                                    // Registered properties go into Properties. Unknown names
                                    // become TElWebDAVPropertyInfo entries with an empty value in
                                    // AdditionalProperties, so each requested name lands in
                                    // exactly one of the two lists.
                                    Prop = Server.GetProperty(Node.NamespaceURI, Node.LocalName);
                                    if (Prop != null) {
                                        Properties.Add(Prop);
                                    } else {
                                        PropertyInfo = new SBWebDAVCommon.TElWebDAVPropertyInfo(Node.NamespaceURI, Node.LocalName, "");
                                        AdditionalProperties.Add(PropertyInfo);
                                    }
                                }
                                Node = Node.NextSibling;
                            }
                            PropValue = BuildPrincipalPropSetResponse(Document, Selected[I], Properties, AdditionalProperties);
                            Response.AppendChild(PropValue);
                        }
                        finally
                        {
                            object TempObj2 = Properties; SBUtils.__Global.FreeAndNil(ref TempObj2); Properties = (SBLists.ArrayList)TempObj2;
                            object TempObj3 = AdditionalProperties; SBUtils.__Global.FreeAndNil(ref TempObj3); AdditionalProperties = (SBLists.TSBDisposableObjectList)TempObj3;;
                        }
                    }
                    // The document is written into FResponse before the 207 status is set. An
                    // empty Selected still yields an empty multistatus with 207.
                    Document.SaveToStream(FResponse, 0, Codec);
                    Server.DoStatusCode(207);
                }
                finally
                {
                    object TempObj4 = Codec; SBUtils.__Global.FreeAndNil(ref TempObj4); Codec = (SBXMLCharsets.TElXMLCodec)TempObj4;
                    object TempObj5 = Document; SBUtils.__Global.FreeAndNil(ref TempObj5); Document = (SBXMLCore.TElXMLDOMDocument)TempObj5;
                }
            }
            finally
            {
                object TempObj6 = Selected; SBUtils.__Global.FreeAndNil(ref TempObj6); Selected = (SBStringList.TElStringList)TempObj6;
            }
        }
    }
}
