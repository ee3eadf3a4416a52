/*
 * Answers a principal-property-search report. The body's property-search elements are parsed into
 * two parallel lists: MatchProps holds the registered property of each condition and
 * PropertyValues holds its match text, so index j of one belongs to index j of the other.
 * Candidate principals come from every collection in the principal collection set, or from the
 * request URL alone. A candidate is selected only when PrincipalMatchesProperty holds for all
 * conditions. Selected principals become multistatus responses with the requested prop names, cut
 * off at MatchingPrincipalsLimit by a search-limit response, and the document is sent with 207.
 */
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
        /// Privileges is only logged and handed to BuildPrincipalSearchResponse for each selected
        /// principal.
        /// </summary>
        protected internal void ProcessPrincipalPropertySearchReport(SBWebDAVCommon.TSBWebDAVDepth Depth, SBXMLCore.TElXMLDOMElement Base, int Privileges)
        {
            TElWebDAVServer Server = this;
            if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperLevel.dlDontDump) {
                SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, Server.InternalObjectID, "DAVServer", "SBWebDAVServer", "TElWebDAVServer", "ProcessPrincipalPropertySearchReport", "Depth: " + SBStrUtils.__Global.IntToStr((int)Depth));
                SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, Server.InternalObjectID, "DAVServer", "SBWebDAVServer", "TElWebDAVServer", "ProcessPrincipalPropertySearchReport", "Base LocalName: " + Base.LocalName);
                SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, Server.InternalObjectID, "DAVServer", "SBWebDAVServer", "TElWebDAVServer", "ProcessPrincipalPropertySearchReport", "Base: " + Base.InnerXML);
                SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, Server.InternalObjectID, "DAVServer", "SBWebDAVServer", "TElWebDAVServer", "ProcessPrincipalPropertySearchReport", "Privileges: " + SBStrUtils.__Global.IntToStr(Privileges));
                SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, Server.InternalObjectID, "DAVServer", "SBWebDAVServer", "TElWebDAVServer", "ProcessPrincipalPropertySearchReport", "FCurrentRequest URL: " + FCurrentRequest.URL);
            }
            // Check the Depth header
            if (Depth != SBWebDAVCommon.TSBWebDAVDepth.wddZero) {
                // Any Depth other than zero is rejected before any list or document is allocated.
                Server.DoStatusCode(400);
                return;
            }
            SBXMLCore.TElXMLDOMDocument Document;
            SBXMLCharsets.TElXMLUTF8Codec Codec;
            SBStringList.TElStringList Principals, PropertyValues, Selected, TempList;
            SBXMLCore.TElXMLNamespaceMap Map = default(SBXMLCore.TElXMLNamespaceMap);
            SBXMLCore.TElXMLNodeSet Nodes = default(SBXMLCore.TElXMLNodeSet);
            SBXMLCore.TElXMLDOMNode Node, Info;
            SBXMLCore.TElXMLDOMElement Response, Node2;
            TElWebDAVProperty Prop;
            // The flag is true when Base has a DAV: apply-to-principal-collection-set child,
            // whatever that child contains.
            bool ApplyToPrincipalCollectionSet = !(SBXMLUtils.__Global.FindChildElement(Base, "apply-to-principal-collection-set", "DAV:", "") == null);
            if (!ApplyToPrincipalCollectionSet) {
                // Without that flag, the request URL itself must be a principal collection known
                // to the backend, otherwise the reply is 400.
                if (!Server.ACLOptions.PrincipalBackend.CollectionExists(FCurrentRequest.URL)) {
                    Server.DoStatusCode(400);
                    return;
                }
            }
            SBLists.ArrayList MatchProps = new SBLists.ArrayList();
            PropertyValues = new SBStringList.TElStringList();
            try
            {
                // Load all properties to match.
                Map = new SBXMLCore.TElXMLNamespaceMap();
                try
                {
                    // Binding the prefix D to DAV: lets the expression D:property-search select
                    // property-search elements in that namespace.
                    Map.AddNamespace("D", "DAV:");
                    Nodes = Base.SelectNodes("D:property-search", Map);
                    // At least one property-search is required. An empty search is answered with
                    // 400 instead of listing every principal.
                    if (Nodes.Count == 0) {
                        Server.DoStatusCode(400);
                        return;
                    }
                    int stopCount6 = Nodes.Count - 1;
                    for (int i = 0; i <= stopCount6; i++) {
                        // Each condition needs a DAV: prop whose single child element, as returned
                        // by SingleChildElement, names a registered property. It also needs a DAV:
                        // match element. Any missing part ends the whole request with 400.
                        Node = SBXMLUtils.__Global.FindChildElement(Nodes.get_NodeDefault(i) as SBXMLCore.TElXMLDOMElement, "prop", "DAV:", "");
                        if (Node == null) {
                            Server.DoStatusCode(400);
                            return;
                        }
                        Info = SBWebDAVCommon.__Global.SingleChildElement(Node);
                        if (Info == null) {
                            Server.DoStatusCode(400);
                            return;
                        }
                        Prop = Server.GetProperty(Info.NamespaceURI, Info.LocalName);
                        if (Prop == null) {
                            Server.DoStatusCode(400);
                            return;
                        }
                        Node = SBXMLUtils.__Global.FindChildElement(Nodes.get_NodeDefault(i) as SBXMLCore.TElXMLDOMElement, "match", "DAV:", "");
                        if (Node == null) {
                            Server.DoStatusCode(400);
                            return;
                        }
                        // Both lists grow together here, which keeps MatchProps[j] paired with
                        // PropertyValues[j] for the matching loop.
                        MatchProps.Add(Prop);
                        // The match value is the TextContent of the match element. It is stored
                        // without any trimming in this method.
                        PropertyValues.Add((Node as SBXMLCore.TElXMLDOMElement).TextContent);
                    }
                }
                finally
                {
                    // Nodes and Map are freed as soon as parsing ends, including after each 400
                    // return inside the loop.
                    object TempObj = Nodes; SBUtils.__Global.FreeAndNil(ref TempObj); Nodes = (SBXMLCore.TElXMLNodeSet)TempObj;
                    object TempObj2 = Map; SBUtils.__Global.FreeAndNil(ref TempObj2); Map = (SBXMLCore.TElXMLNamespaceMap)TempObj2;
                }
                
                Principals = new SBStringList.TElStringList();
                Selected = new SBStringList.TElStringList();
                try
                {
                    if (ApplyToPrincipalCollectionSet) {
                        TempList = new SBStringList.TElStringList();
                        try
                        {
                            // The backend lists the principal collection set for the request URL.
                            // EnumPrincipals then appends each collection's principals into the
                            // single Principals list.
                            Server.ACLOptions.PrincipalBackend.GetPrincipalCollectionSet(FCurrentRequest.URL, TempList);
                            int stopCount7 = TempList.Count - 1;
                            for (int i = 0; i <= stopCount7; i++) {
                                Server.ACLOptions.PrincipalBackend.EnumPrincipals(TempList[i], Principals);
                            }
                        }
                        finally
                        {
                            object TempObj3 = TempList; SBUtils.__Global.FreeAndNil(ref TempObj3); TempList = (SBStringList.TElStringList)TempObj3;
                        }
                    } else {
                        Server.ACLOptions.PrincipalBackend.EnumPrincipals(FCurrentRequest.URL, Principals);
                    }
                    int stopCount8 = Principals.Count - 1;
                    for (int i = 0; i <= stopCount8; i++) {
                        // Conditions are combined with AND, and the first failing
                        // PrincipalMatchesProperty call stops the inner loop. For example, with
                        // two conditions, a principal that matches the first but not the second is
                        // left out.
                        bool Matching = true;
                        int stopCount9 = MatchProps.Count - 1;
                        for (int j = 0; j <= stopCount9; j++) {
                            if (!PrincipalMatchesProperty(Principals[i], (MatchProps[j] as TElWebDAVProperty), PropertyValues[j])) {
                                Matching = false;
                                break;
                            }
                        }
                        if (Matching) {
                            Selected.Add(Principals[i]);
                        }
                    }
                    Document = new SBXMLCore.TElXMLDOMDocument();
                    Codec = new SBXMLCharsets.TElXMLUTF8Codec();
                    Codec.WriteBOM = false;
                    try
                    {
                        SBLists.ArrayList Properties = new SBLists.ArrayList();
                        SBLists.TSBDisposableObjectList AdditionalProperties = new SBLists.TSBDisposableObjectList();
                        try
                        {
                            // This is Base's own prop element, which lists the properties to
                            // return, not the prop inside each property-search. It is optional.
                            Node = SBXMLUtils.__Global.FindChildElement(Base, "prop", "DAV:", "");
                            if (Node != null) {
                                Node = Node.FirstChild;
                                while (Node != null) {
                                    if (Node.NodeType == (int)SBXMLDefs.TXMLNodeType.xeElement) {
                                        // Prop is reused here for the listed properties. The match
                                        // conditions are already stored in MatchProps.
                                        Prop = Server.GetProperty(Node.NamespaceURI, Node.LocalName);
                                        if (Prop != null) {
                                            Properties.Add(Prop);
                                        } else {
                                            SBWebDAVCommon.TElWebDAVPropertyInfo PropertyInfo = new SBWebDAVCommon.TElWebDAVPropertyInfo(Node.NamespaceURI, Node.LocalName, "");
                                            AdditionalProperties.Add(PropertyInfo);
                                        }
                                    }
                                    Node = Node.NextSibling;
                                }
                            }
                            Response = Document.CreateElementNS("DAV:", Server.AppendPrefix("DAV:", "multistatus"));
                            Document.AppendChild(Response);
                            int stopCount10 = Selected.Count - 1;
                            for (int i = 0; i <= stopCount10; i++) {
                                // When i reaches MatchingPrincipalsLimit, a search-limit response
                                // replaces the remaining entries. With a limit of 2 and five
                                // matches, two principal responses are written and then the limit
                                // response. A limit of 0 with any match gives only the limit
                                // response, and a negative limit or one not below the match count
                                // never triggers.
                                if (i == Server.ACLOptions.MatchingPrincipalsLimit) {
                                    Node2 = BuildSearchLimitResponse(Document, FCurrentRequest.URL);
                                    Response.AppendChild(Node2);
                                    break;
                                }
                                Node2 = BuildPrincipalSearchResponse(Document, Selected[i], Privileges, Properties, AdditionalProperties);
                                Response.AppendChild(Node2);
                            }
                        }
                        finally
                        {
                            object TempObj4 = Properties; SBUtils.__Global.FreeAndNil(ref TempObj4); Properties = (SBLists.ArrayList)TempObj4;
                            object TempObj5 = AdditionalProperties; SBUtils.__Global.FreeAndNil(ref TempObj5); AdditionalProperties = (SBLists.TSBDisposableObjectList)TempObj5;;
                        }
                        // The body is written to FResponse after the property lists are freed, and
                        // the 207 status is set only after that.
                        Document.SaveToStream(FResponse, 0, Codec);
                        Server.DoStatusCode(207);
                    }
                    finally
                    {
                        object TempObj6 = Codec; SBUtils.__Global.FreeAndNil(ref TempObj6); Codec = (SBXMLCharsets.TElXMLUTF8Codec)TempObj6;
                        object TempObj7 = Document; SBUtils.__Global.FreeAndNil(ref TempObj7); Document = (SBXMLCore.TElXMLDOMDocument)TempObj7;
                    }
                }
                finally
                {
                    // Selected and Principals hold URL strings and are freed together.
                    // PropertyValues and MatchProps are freed by the outermost finally, also after
                    // the 400 returns during parsing.
                    object TempObj8 = Selected; SBUtils.__Global.FreeAndNil(ref TempObj8); Selected = (SBStringList.TElStringList)TempObj8;
                    object TempObj9 = Principals; SBUtils.__Global.FreeAndNil(ref TempObj9); Principals = (SBStringList.TElStringList)TempObj9;
                }
            }
            finally
            {
                object TempObj10 = PropertyValues; SBUtils.__Global.FreeAndNil(ref TempObj10); PropertyValues = (SBStringList.TElStringList)TempObj10;
                object TempObj11 = MatchProps; SBUtils.__Global.FreeAndNil(ref TempObj11); MatchProps = (SBLists.ArrayList)TempObj11;
            }
        }
    }
}
