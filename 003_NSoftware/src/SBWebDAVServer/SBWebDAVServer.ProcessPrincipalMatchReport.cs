/*
 * Answers a principal-match report for the authenticated principal. It first checks
 * authentication, a zero Depth and the shape of the body. It then gathers candidate URLs, from the
 * file system adapter when the URL is a directory or from the principal backend when the URL is a
 * principal collection. For each candidate it reads the property named inside principal-property
 * and keeps the candidate when that value equals FPrincipal.URL. Each kept candidate adds a
 * BuildPrincipalMatchResponse entry with the listed prop names. The multistatus goes to FResponse
 * with 207, and finally blocks free the allocations on every early return.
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
using System.Runtime.InteropServices;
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
        /// Privileges is only logged and passed on to BuildPrincipalMatchResponse for each match.
        /// </summary>
        protected internal void ProcessPrincipalMatchReport(SBWebDAVCommon.TSBWebDAVDepth Depth, SBXMLCore.TElXMLDOMElement Base, int Privileges)
        {
            TElWebDAVServer Server = this;
            SBCustomFSAdapter.TSBFileType Type;
            bool Found = false;
            SBCustomFSAdapter.TElVFSEntryInformationList FSInfo = default(SBCustomFSAdapter.TElVFSEntryInformationList);
            SBXMLCore.TElXMLDOMDocument Document;
            SBXMLCharsets.TElXMLCodec Codec;
            SBXMLCore.TElXMLDOMNode Node, PropVal, Response, Info;
            string S = null;
            if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperLevel.dlDontDump) {
                SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, Server.InternalObjectID, "DAVServer", "SBWebDAVServer", "TElWebDAVServer", "ProcessPrincipalMatchReport", "Depth: " + SBStrUtils.__Global.IntToStr((int)Depth));
                SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, Server.InternalObjectID, "DAVServer", "SBWebDAVServer", "TElWebDAVServer", "ProcessPrincipalMatchReport", "Base: " + Base.InnerXML);
                SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, Server.InternalObjectID, "DAVServer", "SBWebDAVServer", "TElWebDAVServer", "ProcessPrincipalMatchReport", "Privileges: " + SBStrUtils.__Global.IntToStr(Privileges));
                SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, Server.InternalObjectID, "DAVServer", "SBWebDAVServer", "TElWebDAVServer", "ProcessPrincipalMatchReport", "FCurrentRequest URL: " + FCurrentRequest.URL);
            }
            // Type stays sftUnknown when the URL is a principal collection. That value later picks
            // the principal backend instead of the file system adapter as the source of
            // candidates.
            Type = SBCustomFSAdapter.TSBFileType.sftUnknown;
            // A request without an authenticated principal gets 401 before any body check, since
            // there is no URL to compare against.
            if (FPrincipal == null) {
                Server.DoStatusCode(401);
                return;
            }
            if (Depth != SBWebDAVCommon.TSBWebDAVDepth.wddZero) {
                Server.DoStatusCode(400);
                return;
            }
            // The body must contain principal-property or self. Only principal-property is
            // processed further down, and there its absence leads to 400.
            if (SBXMLUtils.__Global.FindChildElementByLocalName(Base, "principal-property") == null && SBXMLUtils.__Global.FindChildElementByLocalName(Base, "self") == null) {
                Server.DoStatusCode(400);
                return;
            }
            // In any case that URL should be an URL of collection!
            if (!Server.ACLOptions.PrincipalBackend.CollectionExists(FCurrentRequest.URL)) {
                // A URL that the principal backend does not know as a collection must at least be
                // a directory in the file system. Otherwise the reply is 400.
                Type = Server.ResourceType(FCurrentRequest.URL, ref Found);
                if (Type != SBCustomFSAdapter.TSBFileType.sftDirectory) {
                    Server.DoStatusCode(400);
                    return;
                }
            }
            SBStringList.TElStringList Selected = new SBStringList.TElStringList();
            try
            {
                if (Type == SBCustomFSAdapter.TSBFileType.sftDirectory) {
                    try
                    {
                        // Any result other than SB_ERROR_SUCCESS from the adapter gives 500. The
                        // inner finally frees FSInfo and the outer one frees Selected.
                        if (FFSAdapter.EnumDirectoryEntries(FCurrentRequest.URL, "*", true, out FSInfo) != SBConstants.__Global.SB_ERROR_SUCCESS) {
                            Server.DoStatusCode(500);
                            return;
                        }
                        if (FSInfo != null) {
                            int stopIndex3 = FSInfo.Count - 1;
                            for (int i = 0; i <= stopIndex3; i++) {
                                // Each candidate is the request URL with a trailing slash added,
                                // followed by the entry's FullName after URLFixSlashes. For
                                // example, a request URL /dav/files and an entry a.ics give
                                // /dav/files/ followed by the URLFixSlashes form of a.ics.
                                Selected.Add(SBWebDAVCommon.__Global.URLAddPostfixSlash(FCurrentRequest.URL) + SBWebDAVCommon.__Global.URLFixSlashes((FSInfo[i]).FullName));
                            }
                        }
                    }
                    finally
                    {
                        object TempObj = FSInfo; SBUtils.__Global.FreeAndNil(ref TempObj); FSInfo = (SBCustomFSAdapter.TElVFSEntryInformationList)TempObj;
                    }
                    
                } else {
                    // For a principal collection, the backend appends the principal URLs it holds
                    // for the request URL to Selected.
                    Server.ACLOptions.PrincipalBackend.EnumPrincipals(FCurrentRequest.URL, Selected);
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
                        // This lookup names the DAV: namespace, while the earlier check matched
                        // principal-property by local name only.
                        Node = SBXMLUtils.__Global.FindChildElement(Base, "principal-property", "DAV:", "");
                        if (Node == null) {
                            Server.DoStatusCode(400);
                            return;
                        }
                        // principal-property must yield one property element through
                        // SingleChildElement; a null result gives 400.
                        Info = SBWebDAVCommon.__Global.SingleChildElement(Node);
                        if (Info == null) {
                            Server.DoStatusCode(400);
                            return;
                        }
                        TElWebDAVProperty Prop;
                        TElWebDAVProperty ListedProp;
                        Prop = Server.GetProperty(Info.NamespaceURI, Info.LocalName);
                        // The named property must be registered with the server and flagged
                        // PrincipalMatch, because its Read method supplies the value compared with
                        // the principal URL.
                        if (Prop == null || !Prop.PrincipalMatch) {
                            Server.DoStatusCode(400);
                            return;
                        }
                        // The prop element is optional. Without it both lists stay empty and the
                        // builder receives no property names.
                        Node = SBXMLUtils.__Global.FindChildElementByLocalName(Base, "prop");
                        if (Node != null) {
                            Node = Node.FirstChild;
                            while (Node != null) {
                                if (Node.NodeType == (int)SBXMLDefs.TXMLNodeType.xeElement) {
                                    ListedProp = Server.GetProperty(Node.NamespaceURI, Node.LocalName);
                                    if (ListedProp != null) {
                                        Properties.Add(ListedProp);
                                    } else {
                                        // Names not registered with the server become
                                        // TElWebDAVPropertyInfo entries with an empty value, kept
                                        // apart from the registered properties.
                                        TElWebDAVPropertyInfo PropertyInfo = new SBWebDAVCommon.TElWebDAVPropertyInfo(Node.NamespaceURI, Node.LocalName, "");
                                        AdditionalProperties.Add(PropertyInfo);
                                    }
                                }
                                Node = Node.NextSibling;
                            }
                        }
                        Response = Document.CreateElementNS("DAV:", Server.AppendPrefix("DAV:", "multistatus"));
                        Document.AppendChild(Response);
                        int stopCount4 = Selected.Count - 1;
                        for (int i = 0; i <= stopCount4; i++) {
                            // Read stores the candidate's value of the chosen property in S. A
                            // candidate is listed only when that string equals FPrincipal.URL
                            // under StringEquals; any other value skips it.
                            Prop.Read(Selected[i], ref S);
                            if (SBStrUtils.__Global.StringEquals(S, FPrincipal.URL)) {
                                PropVal = BuildPrincipalMatchResponse(Document, Selected[i], Privileges, Properties, AdditionalProperties);
                                Response.AppendChild(PropVal);
                            }
                        }
                    }
                    finally
                    {
                        object TempObj2 = Properties; SBUtils.__Global.FreeAndNil(ref TempObj2); Properties = (SBLists.ArrayList)TempObj2;
                        object TempObj3 = AdditionalProperties; SBUtils.__Global.FreeAndNil(ref TempObj3); AdditionalProperties = (SBLists.TSBDisposableObjectList)TempObj3;;
                    }
                    // The document is saved after the property lists are freed, because the
                    // response nodes are already built. With no matches the reply is an empty
                    // multistatus with 207.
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
