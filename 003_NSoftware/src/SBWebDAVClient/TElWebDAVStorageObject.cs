/*
 * Represents one resource on a WebDAV server, read from a DAV response element, and forwards lock
 * and unlock requests for it to the owning client. The constructor only records the client and a
 * listing URL. ReadFromXML then fills in the href, the dates, the length and type, the active
 * locks and the supported lock kinds from the first propstat whose status is HTTP/1.1 200. FullURL
 * joins the href with parts of the client's BaseURL when the href is a bare path, and both the
 * lock-root fallback and the back-link check depend on it. Lock, Unlock and GetIfHeader work on
 * FLocks, which this object owns and frees in Destroy.
 */
using System;
using SBConstants;
using SBBaseClasses;
using SBUtils;
using SBDumper;
using SBStrUtils;
using SBWebDAVCommon;
using SBWebDAV;
using SBWebDAVClient;
using SBX509;
using SBTypes;
using SBUtilityDevices;
using SBConvert;
using SBHTTPSCommon;
using SBXMLConsts;
using SBXMLDefs;
using SBXMLCore;
using SBXMLUtils;

namespace SBWebDAVClient
    {
	public partial class TElWebDAVStorageObject : TSBDisposableBase
	{
        /// <summary>
        /// The client this object belongs to. It supplies BaseURL and Owner and carries out the
        /// Lock and Unlock calls.
        /// </summary>
        protected internal TElWebDAVClient FStorage;
        /// <summary>
        /// Starts as the URL given to the constructor and is compared with FullURL to detect the
        /// back link. ReadFromXML then replaces it with URLExtractParent's result unless it equals
        /// the client's BaseURL.
        /// </summary>
        protected internal string FParentURL;
        /// <summary>
        /// The decoded href from the XML: either a path that starts with '/' or a complete URL.
        /// </summary>
        protected internal string FURL;
        /// <summary>
        /// CreationDate and LastModified hold OA date 0 when the property is absent or neither date
        /// parser accepted its text.
        /// </summary>
        protected internal DateTime FCreationDate;
        protected internal string FDisplayName;
        protected internal string FContentLanguage;
        /// <summary>
        /// -1 means that no length was reported, or that the reported length was empty.
        /// </summary>
        protected internal long FContentLength;
        protected internal string FContentType;
        protected internal string FETag;
        protected internal DateTime FLastModified;
        /// <summary>
        /// Owned by this object and freed in Destroy. Locks parsed from lockdiscovery and locks
        /// obtained through Lock are appended here.
        /// </summary>
        protected internal TElWebDAVLockList FLocks;
        /// <summary>
        /// Raw inner XML of the resourcetype element, or an empty string when that element is
        /// absent.
        /// </summary>
        protected internal string FResourceType;
        protected internal bool FIsCollection;
        protected internal bool FIsAddressBook;
        protected internal bool FSupportsExclusiveLock;
        protected internal bool FSupportsSharedLock;
        /// <summary>
        /// True for the entry that describes the listed collection itself; that entry gets the
        /// display name "..".
        /// </summary>
        protected internal bool FBackLink;
        /// <summary>
        /// When true, ReadFromXML stops right after it has read the href.
        /// </summary>
        protected internal bool FHrefOnly;

        /// <summary>
        /// An href that starts with '/' is combined through ComposeURL with the parts parsed from
        /// the client's BaseURL. Any other href is used as it is. For a collection, AddSlash then
        /// adds the trailing slash. The result is recomputed on every call and is not cached.
        /// </summary>
        protected internal string GetFullURL()
        {
            string Result = "";
            string P = "";
            string H = "";
            string Frag = "";
            string Path = "";
            string Vars = "";
            string Pass = "";
            string Field = "";
            ushort Port = 0;
            if (this.FURL[0] == '/')
            {
                SBStrUtils.__Global.ParseURL(this.FStorage.BaseURL, true, ref Pass, ref H, ref Path, ref P, ref Port, ref Frag, ref Vars, ref Field);
                Result = SBStrUtils.__Global.ComposeURL(Pass, H, Path, P, Port, this.FURL, "", "");
            }
            else
            {
                Result = this.FURL;
            }

            if (this.FIsCollection)
            {
                Result = __Global.AddSlash(Result);
            }

            Pass = "";
            H = "";
            Path = "";
            P = "";
            Frag = "";
            Vars = "";
            Field = "";
            return Result;
        }

        protected internal bool CompareURLs(string URL1, string URL2)
        {
            bool Result;
            string Proc1 = "";
            string Host1 = "";
            string Path1 = "";
            string Vars1 = "";
            string Field1 = "";
            string Pass1 = "";
            string Frag1 = "";
            ushort Port1 = 0;
            string Proc2 = "";
            string Host2 = "";
            string Path2 = "";
            string Vars2 = "";
            string Field2 = "";
            string Pass2 = "";
            string Frag2 = "";
            ushort Port2 = 0;
            if (SBStrUtils.__Global.StringEndsWith(URL1, "/"))
            {
                string stmp23 = URL1;
                string stmp24 = URL1;

                {
                    int stmp25;
                    if (URL1 != null)
                    {
                        stmp25 = stmp24.Length;
                    }
                    else
                    {
                        stmp25 = 0;
                    }

                    // Cuts the string just before its final character, which is the trailing slash
                    // found above.
                    URL1 = SBStrUtils.__Global.StringRemove(stmp23, stmp25 - 1);
                }
            }

            if (SBStrUtils.__Global.StringEndsWith(URL2, "/"))
            {
                string stmp26 = URL2;
                string stmp27 = URL2;

                {
                    int stmp28;
                    if (URL2 != null)
                    {
                        stmp28 = stmp27.Length;
                    }
                    else
                    {
                        stmp28 = 0;
                    }

                    URL2 = SBStrUtils.__Global.StringRemove(stmp26, stmp28 - 1);
                }
            }

            SBStrUtils.__Global.ParseURL(URL1, true, ref Proc1, ref Host1, ref Path1, ref Pass1, ref Port1, ref Frag1, ref Vars1, ref Field1);
            SBStrUtils.__Global.ParseURL(URL2, true, ref Proc2, ref Host2, ref Path2, ref Pass2, ref Port2, ref Frag2, ref Vars2, ref Field2);
            Result = SBStrUtils.__Global.StringEquals(Proc1, Proc2) && SBStrUtils.__Global.StringEquals(Pass1, Pass2) && (Port1 == Port2) && SBStrUtils.__Global.StringEquals(Frag1, Frag2) && SBStrUtils.__Global.StringEquals(Vars1, Vars2) && SBStrUtils.__Global.StringEquals(Field1, Field2);
            // Each parsed part is released once the comparison result has been computed.
            SBUtils.__Global.ReleaseString(ref Proc1);
            SBUtils.__Global.ReleaseString(ref Host1);
            SBUtils.__Global.ReleaseString(ref Path1);
            SBUtils.__Global.ReleaseString(ref Pass1);
            SBUtils.__Global.ReleaseString(ref Frag1);
            SBUtils.__Global.ReleaseString(ref Vars1);
            SBUtils.__Global.ReleaseString(ref Field1);
            SBUtils.__Global.ReleaseString(ref Proc2);
            SBUtils.__Global.ReleaseString(ref Host2);
            SBUtils.__Global.ReleaseString(ref Path2);
            SBUtils.__Global.ReleaseString(ref Pass2);
            SBUtils.__Global.ReleaseString(ref Frag2);
            SBUtils.__Global.ReleaseString(ref Vars2);
            SBUtils.__Global.ReleaseString(ref Field2);
            return Result;
        }

        /// <summary>
        /// URL is stored as the parent, or listing, URL and not as the resource's own address,
        /// which only ReadFromXML sets. The content length starts at -1, meaning unknown.
        /// </summary>
        public TElWebDAVStorageObject(TElWebDAVClient Storage, string URL)
            : base()
        {
            this.FStorage = Storage;
            this.FBackLink = false;
            this.FContentLength = -1;
            this.FParentURL = URL;
            this.FIsCollection = false;
            this.FIsAddressBook = false;
            this.FLocks = new TElWebDAVLockList();
        }

        /// <summary>
        /// Same setup as the first constructor, plus HrefOnly, which makes ReadFromXML read only
        /// the href. The collection and address book flags keep their default value of false.
        /// </summary>
        public TElWebDAVStorageObject(TElWebDAVClient Storage, string URL, bool HrefOnly)
            : base()
        {
            this.FStorage = Storage;
            this.FBackLink = false;
            this.FContentLength = -1;
            this.FParentURL = URL;
            this.FLocks = new TElWebDAVLockList();
            this.FHrefOnly = HrefOnly;
        }

        /// <summary>
        /// Frees the owned lock list and blanks the parent URL.
        /// </summary>
        public override void Destroy()
        {
            object stmp29 = this.FLocks;
            SBUtils.__Global.FreeAndNil(ref stmp29);
            this.FLocks = (TElWebDAVLockList)stmp29;
            this.FParentURL = "";
        }

        /// <summary>
        /// Builds the copy through the two-argument constructor, so the copy starts with this
        /// object's current FParentURL. Every other field is then copied across.
        /// </summary>
        public virtual TElWebDAVStorageObject Clone()
        {
            TElWebDAVStorageObject Result;
            Result = new TElWebDAVStorageObject(this.FStorage, this.FParentURL);
            Result.FURL = this.FURL;
            Result.FCreationDate = this.FCreationDate;
            Result.FDisplayName = this.FDisplayName;
            Result.FContentLanguage = this.FContentLanguage;
            Result.FContentLength = this.FContentLength;
            Result.FContentType = this.FContentType;
            Result.FETag = this.FETag;
            Result.FLastModified = this.FLastModified;
            Result.FResourceType = this.FResourceType;
            Result.FIsCollection = this.FIsCollection;
            Result.FIsAddressBook = this.FIsAddressBook;
            Result.FSupportsExclusiveLock = this.FSupportsExclusiveLock;
            Result.FSupportsSharedLock = this.FSupportsSharedLock;
            Result.FBackLink = this.FBackLink;
            // The empty lock list made by the constructor is freed and replaced by a clone of this
            // object's list, so the original and the copy never share lock objects.
            object stmp30 = Result.FLocks;
            SBUtils.__Global.FreeAndNil(ref stmp30);
            Result.FLocks = (TElWebDAVLockList)stmp30;
            Result.FLocks = this.FLocks.Clone();
            Result.FHrefOnly = this.FHrefOnly;
            return Result;
        }

        /// <summary>
        /// Parses a DAV response element into this object. It returns true on success, and false
        /// when no propstat has a status that starts with HTTP/1.1 200. When a required element is
        /// absent, EElWebDAVClientError 178177 is raised. With HrefOnly it returns straight after
        /// the href. The order of the steps matters: resourcetype sets FIsCollection before the
        /// lock-root fallback and the back-link check call FullURL.
        /// </summary>
        public virtual bool ReadFromXML(TElXMLDOMNode Node)
        {
            bool Result;
            TElXMLDOMNode P;
            TElXMLDOMNode H;
            TElXMLDOMNode D;
            TElWebDAVLock Lock;
            string Owner = null;
            string ID = null;
            string Root = null;
            SBWebDAVCommon.TSBWebDAVLockScope Scope;
            SBWebDAVCommon.TSBWebDAVDepth Depth;
            long Timeout;
            DateTime T;
            // The trace of the whole node is written only when a dumper is installed and its level
            // is not ddlNone.
            if ((SBDumper.__Global.Dumper != null) && ((int)(SBDumper.__Global.Dumper.Level) != (int)(SBDumper.TSBDumperDetailLevel.ddlNone)))
            {
                SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, "", "DAVClient", "SBWebDAVClient", "TElWebDAVStorageObject", "ReadFromXML", "Node: " + Node.OuterXML);
            }

            Result = true;
            P = SBXMLUtils.__Global.FindChildElementByLocalName(Node as TElXMLDOMElement, "href");
            if (P == null)
            {
                throw new EElWebDAVClientError(178177, "Invalid XML structure");
            }

            // FURL is already set at this point, so on the false return below only the href has
            // changed.
            this.FURL = __Global.DecodeXMLURL((P as TElXMLDOMElement).TextContent);
            if (this.FHrefOnly)
            {
                return Result;
            }

            P = SBXMLUtils.__Global.FindChildElementByLocalName(Node as TElXMLDOMElement, "propstat");
            if (P == null)
            {
                throw new EElWebDAVClientError(178177, "Invalid XML structure");
            }

            // Walks from the first propstat through the siblings that follow it and stops at the
            // first one whose upper-cased status starts with "HTTP/1.1 200". A propstat with
            // "HTTP/1.1 404 Not Found" is passed over.
            while (P != null)
            {
                H = SBXMLUtils.__Global.FindChildElementByLocalName(P as TElXMLDOMElement, "status");
                if ((H != null) && SBStrUtils.__Global.StringStartsWith(SBStrUtils.__Global.StringToUpper((H as TElXMLDOMElement).TextContent), "HTTP/1.1 200"))
                {
                    break;
                }

                P = P.NextSibling;
            }

            // Reaching the end without a match means there is no successful property set. This
            // gives false rather than an exception.
            if (P == null)
            {
                Result = false;
                return Result;
            }

            P = SBXMLUtils.__Global.FindChildElementByLocalName(P as TElXMLDOMElement, "prop");
            if (P == null)
            {
                throw new EElWebDAVClientError(178177, "Invalid XML structure");
            }

            // OA date 0 is the "not set" marker for both date fields. After each parse attempt the
            // field is compared with it to see whether the parse succeeded.
            T = SBUtils.__Global.DateTimeFromOADate(0);
            this.FCreationDate = T;
            H = SBXMLUtils.__Global.FindChildElement(P as TElXMLDOMElement, "creationdate", "DAV:", "");
            if (H != null)
            {
                // Text that contains '-' is first tried as an ISO date. If that parse throws and
                // DefaultExceptionHandler returns false, the error is swallowed and the field
                // stays at T.
                if (SBStrUtils.__Global.SBPos('-', (H as TElXMLDOMElement).TextContent) > 0)
                {
                    try
                    {
                        this.FCreationDate = SBWebDAVCommon.__Global.ISOTimeToDateTime((H as TElXMLDOMElement).TextContent);
                    }
                    catch (Exception E)
                    {
                        if (SBBaseClasses.__Global.DefaultExceptionHandler(E, ""))
                        {
                            throw;
                        }
                    }

                }

                // The field is still at T either because the text had no '-' or because the ISO
                // parse failed, so the HTTP date format is tried next. A failure here also leaves
                // T unless the handler asks for a rethrow.
                if (this.FCreationDate == T)
                {
                    try
                    {
                        this.FCreationDate = SBHTTPSCommon.TElHTTPUtils.HTTPTimeToDateTime((H as TElXMLDOMElement).TextContent);
                    }
                    catch (Exception E)
                    {
                        if (SBBaseClasses.__Global.DefaultExceptionHandler(E, ""))
                        {
                            throw;
                        }
                    }

                }

            }

            H = SBXMLUtils.__Global.FindChildElement(P as TElXMLDOMElement, "displayname", "DAV:", "");
            if (H != null)
            {
                this.FDisplayName = (H as TElXMLDOMElement).TextContent;
            }
            else
            {
                // When there is no displayname, the name is derived from the decoded href by
                // URLExtractResourceName.
                this.FDisplayName = SBWebDAVCommon.__Global.URLExtractResourceName(this.FURL);
            }

            H = SBXMLUtils.__Global.FindChildElement(P as TElXMLDOMElement, "getcontentlanguage", "DAV:", "");
            if (H != null)
            {
                this.FContentLanguage = (H as TElXMLDOMElement).TextContent;
            }

            H = SBXMLUtils.__Global.FindChildElement(P as TElXMLDOMElement, "getcontentlength", "DAV:", "");
            if (H != null)
            {
                try
                {

                    {
                        string stmp31 = (H as TElXMLDOMElement).TextContent;
                        int stmp32;
                        if (stmp31 != null)
                        {
                            stmp32 = stmp31.Length;
                        }
                        else
                        {
                            stmp32 = 0;
                        }

                        // Empty text leaves the length at -1. Text that StrToInt64 rejects becomes
                        // error 178177, unless the handler asks to rethrow the original exception.
                        // Date fields, by contrast, fail quietly.
                        if (stmp32 > 0)
                        {
                            this.FContentLength = SBStrUtils.__Global.StrToInt64((H as TElXMLDOMElement).TextContent);
                        }
                    }

                }
                catch (Exception E)
                {
                    if (SBBaseClasses.__Global.DefaultExceptionHandler(E, ""))
                    {
                        throw;
                    }

                    throw new EElWebDAVClientError(178177, "Invalid XML structure");
                }
            }

            H = SBXMLUtils.__Global.FindChildElement(P as TElXMLDOMElement, "getcontenttype", "DAV:", "");
            if (H != null)
            {
                this.FContentType = (H as TElXMLDOMElement).TextContent;
            }

            H = SBXMLUtils.__Global.FindChildElement(P as TElXMLDOMElement, "getetag", "DAV:", "");
            if (H != null)
            {
                this.FETag = (H as TElXMLDOMElement).TextContent;
            }

            // Uses the same two-step parse as creationdate: ISO first when the text contains '-',
            // then the HTTP date format.
            this.FLastModified = T;
            H = SBXMLUtils.__Global.FindChildElement(P as TElXMLDOMElement, "getlastmodified", "DAV:", "");
            if (H != null)
            {
                if (SBStrUtils.__Global.SBPos('-', (H as TElXMLDOMElement).TextContent) > 0)
                {
                    try
                    {
                        this.FLastModified = SBWebDAVCommon.__Global.ISOTimeToDateTime((H as TElXMLDOMElement).TextContent);
                    }
                    catch (Exception E)
                    {
                        if (SBBaseClasses.__Global.DefaultExceptionHandler(E, ""))
                        {
                            throw;
                        }
                    }

                }

                if (this.FLastModified == T)
                {
                    try
                    {
                        this.FLastModified = SBHTTPSCommon.TElHTTPUtils.HTTPTimeToDateTime((H as TElXMLDOMElement).TextContent);
                    }
                    catch (Exception E)
                    {
                        if (SBBaseClasses.__Global.DefaultExceptionHandler(E, ""))
                        {
                            throw;
                        }
                    }

                }

            }

            H = SBXMLUtils.__Global.FindChildElement(P as TElXMLDOMElement, "resourcetype", "DAV:", "");
            // An absent resourcetype is treated as a plain resource: empty type text, not a
            // collection and not an address book.
            if (H == null)
            {
                this.FResourceType = "";
                this.FIsCollection = false;
                this.FIsAddressBook = false;
            }
            else
            {
                this.FResourceType = (H as TElXMLDOMElement).InnerXML;
                // A collection is recognised by a DAV: collection child. An address book is
                // recognised by an addressbook child in the CardDAV namespace.
                this.FIsCollection = (SBXMLUtils.__Global.FindChildElement(H as TElXMLDOMElement, "collection", "DAV:", "") != null);
                this.FIsAddressBook = (SBXMLUtils.__Global.FindChildElement(H as TElXMLDOMElement, "addressbook", "urn:ietf:params:xml:ns:carddav", "") != null);
            }

            // Each activelock child of lockdiscovery becomes a TElWebDAVLock that is appended to
            // FLocks. Other children are skipped by a case-insensitive local-name check.
            H = SBXMLUtils.__Global.FindChildElement(P as TElXMLDOMElement, "lockdiscovery", "DAV:", "");
            if (H != null)
            {
                H = H.FirstChild;
                while (H != null)
                {
                    if (SBStrUtils.__Global.LowerCase(H.LocalName) != "activelock")
                    {
                        H = H.NextSibling;
                        continue;
                    }

                    // H steps down into each required child and climbs back with ParentNode. After
                    // lockscope, depth, owner and timeout it therefore points at the activelock
                    // again, and the NextSibling at the end of the loop reaches the next lock.
                    H = SBXMLUtils.__Global.FindChildElementByLocalName(H as TElXMLDOMElement, "lockscope");
                    if (H == null)
                    {
                        throw new EElWebDAVClientError(178177, "Invalid XML structure");
                    }

                    // The lockscope must contain exclusive or shared, and exclusive is checked
                    // first. Any other content counts as an invalid structure.
                    if (SBXMLUtils.__Global.FindChildElementByLocalName(H as TElXMLDOMElement, "exclusive") != null)
                    {
                        Scope = SBWebDAVCommon.TSBWebDAVLockScope.wlsExclusive;
                    }
                    else if (SBXMLUtils.__Global.FindChildElementByLocalName(H as TElXMLDOMElement, "shared") != null)
                    {
                        Scope = SBWebDAVCommon.TSBWebDAVLockScope.wlsShared;
                    }
                    else
                    {
                        throw new EElWebDAVClientError(178177, "Invalid XML structure");
                    }

                    H = H.ParentNode;
                    H = SBXMLUtils.__Global.FindChildElementByLocalName(H as TElXMLDOMElement, "depth");
                    if (H == null)
                    {
                        throw new EElWebDAVClientError(178177, "Invalid XML structure");
                    }

                    try
                    {
                        // A depth text that StrToDepth rejects becomes error 178177 unless the
                        // handler asks for a rethrow.
                        Depth = SBWebDAVCommon.__Global.StrToDepth((H as TElXMLDOMElement).TextContent);
                    }
                    catch (Exception E)
                    {
                        if (SBBaseClasses.__Global.DefaultExceptionHandler(E, ""))
                        {
                            throw;
                        }

                        throw new EElWebDAVClientError(178177, "Invalid XML structure");
                    }

                    H = H.ParentNode;
                    H = SBXMLUtils.__Global.FindChildElementByLocalName(H as TElXMLDOMElement, "owner");
                    if (H == null)
                    {
                        throw new EElWebDAVClientError(178177, "Invalid XML structure");
                    }

                    // The owner is the decoded href inside the owner element when there is one,
                    // and otherwise the owner element's whole text.
                    D = SBXMLUtils.__Global.FindChildElementByLocalName(H as TElXMLDOMElement, "href");
                    if (D != null)
                    {
                        Owner = __Global.DecodeXMLURL((D as TElXMLDOMElement).TextContent);
                    }
                    else
                    {
                        Owner = (H as TElXMLDOMElement).TextContent;
                    }

                    H = H.ParentNode;
                    H = SBXMLUtils.__Global.FindChildElementByLocalName(H as TElXMLDOMElement, "timeout");
                    if (H == null)
                    {
                        throw new EElWebDAVClientError(178177, "Invalid XML structure");
                    }

                    try
                    {
                        // The timeout text is converted by TElWebDAVLock.StringToTimeout. A value
                        // it rejects becomes error 178177 unless the handler asks for a rethrow.
                        Timeout = SBWebDAVCommon.TElWebDAVLock.StringToTimeout((H as TElXMLDOMElement).TextContent);
                    }
                    catch (Exception E)
                    {
                        if (SBBaseClasses.__Global.DefaultExceptionHandler(E, ""))
                        {
                            throw;
                        }

                        throw new EElWebDAVClientError(178177, "Invalid XML structure");
                    }

                    H = H.ParentNode;
                    // locktoken and lockroot are optional and are read through D so that H stays
                    // on the activelock. A lockroot without an href inside it is rejected.
                    D = SBXMLUtils.__Global.FindChildElementByLocalName(H as TElXMLDOMElement, "locktoken");
                    if (D != null)
                    {
                        D = SBXMLUtils.__Global.FindChildElementByLocalName(D as TElXMLDOMElement, "href");
                        if (D != null)
                        {
                            ID = __Global.DecodeXMLURL((D as TElXMLDOMElement).TextContent);
                        }
                        else
                        {
                            ID = (H as TElXMLDOMElement).TextContent;
                        }

                    }

                    D = SBXMLUtils.__Global.FindChildElementByLocalName(H as TElXMLDOMElement, "lockroot");
                    if (D != null)
                    {
                        D = SBXMLUtils.__Global.FindChildElementByLocalName(D as TElXMLDOMElement, "href");
                        if (D != null)
                        {
                            Root = __Global.DecodeXMLURL((D as TElXMLDOMElement).TextContent);
                        }
                        else
                        {
                            throw new EElWebDAVClientError(178177, "Invalid XML structure");
                        }

                    }

                    // Without a lock root the lock is tied to this resource's FullURL. That value
                    // already ends in a slash for collections, because resourcetype was read
                    // earlier.
                    if (SBStrUtils.__Global.StringIsEmpty(Root))
                    {
                        Root = this.FullURL;
                    }

                    Lock = new TElWebDAVLock(Root, Owner, Scope, Depth, Timeout, ID);
                    this.FLocks.Add(Lock);
                    H = H.NextSibling;
                }

            }

            H = SBXMLUtils.__Global.FindChildElement(P as TElXMLDOMElement, "supportedlock", "DAV:", "");
            // An absent or empty supportedlock means neither lock kind is supported, which makes
            // Lock return null.
            if ((H == null) || (!(H.HasChildNodes())))
            {
                this.FSupportsExclusiveLock = false;
                this.FSupportsSharedLock = false;
            }
            else
            {
                H = H.FirstChild;
                for (; H != null; H = H.NextSibling)
                {
                    // Each lockentry is searched for exclusive and shared under its lockscope, or
                    // in the entry itself when it has none. The flags are only ever set to true
                    // here, so one entry with exclusive and another with shared set both flags.
                    if (SBStrUtils.__Global.LowerCase(H.LocalName) == "lockentry")
                    {

                        D = SBXMLUtils.__Global.FindChildElementByLocalName(H as TElXMLDOMElement, "lockscope");
                        if (D != null)
                        {
                            if (D.FindNode("exclusive") != null)
                            {
                                this.FSupportsExclusiveLock = true;
                            }
                            if (D.FindNode("shared") != null)
                            {
                                this.FSupportsSharedLock = true;
                            }
                        }
                        else
                        {
                            if (H.FindNode("exclusive") != null)
                            {
                                this.FSupportsExclusiveLock = true;
                            }
                            if (H.FindNode("shared") != null)
                            {
                                this.FSupportsSharedLock = true;
                            }
                        }
                    }
                }
            }

            if (this.FIsCollection && this.CompareURLs(this.FullURL, this.FParentURL))
            {
                this.FDisplayName = "..";
                this.FBackLink = true;
            }

            // This runs after the back-link check, so that check still compares against the
            // original listing URL. When the listing URL equals BaseURL, it is kept as it is.
            if (this.FParentURL != this.FStorage.BaseURL)
            {
                this.FParentURL = SBWebDAVCommon.__Global.URLExtractParent(this.FParentURL);
            }

            Root = "";
            Owner = "";
            ID = "";
            return Result;
        }

        /// <summary>
        /// Returns null without calling the client when supportedlock listed neither lock kind.
        /// Otherwise it asks the client to lock FullURL on behalf of the client's Owner, and adds a
        /// non-null result to FLocks, where Destroy will free it.
        /// </summary>
        public TElWebDAVLock Lock(SBWebDAVCommon.TSBWebDAVLockScope Scope = SBWebDAVCommon.TSBWebDAVLockScope.wlsExclusive, SBWebDAVCommon.TSBWebDAVDepth Depth = SBWebDAVCommon.TSBWebDAVDepth.wddInfinity, int Timeout = 0)
        {
            TElWebDAVLock Result;
            if (!(this.FSupportsExclusiveLock) && !(this.FSupportsSharedLock))
            {
                Result = null;
                return Result;
            }

            Result = this.FStorage.Lock(this.FullURL, this.FStorage.Owner, Scope, Depth, Timeout);
            if (Result != null)
            {
                this.FLocks.Add(Result);
            }

            return Result;
        }

        /// <summary>
        /// Calls the client's Unlock for FullURL once per lock in FLocks, in list order. This
        /// method does not remove any entries from FLocks itself.
        /// </summary>
        public void Unlock()
        {
            int I;
            int stmp33 = this.FLocks.Count - 1;
            I = 0;
            if (I <= stmp33)
            {
                var stmp34 = stmp33 + 1;
                do
                {
                    this.FStorage.Unlock(this.FullURL, this.FLocks[I]);
                    I++;
                } while (I != stmp34);
            }

        }

        public void Unlock(int Idx)
        {
            int LIdx = Idx;
            // An index outside 0..Count-1 is ignored without error. With two locks, Idx 2 or Idx
            // -1 does nothing.
            if ((LIdx >= 0) && ((LIdx <= (this.FLocks.Count - 1))))
            {
                this.FStorage.Unlock(this.FullURL, this.FLocks[Idx]);
            }

        }

        /// <summary>
        /// Builds one parenthesised group per lock, made of the lock's ToString followed by the
        /// ETag in brackets when WithETag is true. Two locks A and B with ETag E give
        /// "(A[E])(B[E])", or "(A)(B)" without the ETag. No locks give an empty string.
        /// </summary>
        public string GetIfHeader(bool WithETag)
        {
            string Result = "";
            string T = "";
            int I;
            Result = "";
            int stmp35 = this.FLocks.Count - 1;
            I = 0;
            if (I <= stmp35)
            {
                var stmp36 = stmp35 + 1;
                do
                {
                    T = "(" + this.FLocks[I].ToString();
                    if (WithETag)
                    {
                        T = T + "[" + this.ETag + "]";
                    }

                    T = T + ")";
                    Result = Result + T;
                    I++;
                } while (I != stmp36);
            }

            T = "";
            return Result;
        }

        public TElWebDAVClient Storage
        {
            get
            {
                return this.FStorage;
            }
        }

        /// <summary>
        /// Holds the listing URL until ReadFromXML runs. Afterwards it may hold URLExtractParent's
        /// result instead.
        /// </summary>
        public string ParentURL
        {
            get
            {
                return this.FParentURL;
            }
        }

        public string URL
        {
            get
            {
                return this.FURL;
            }
        }

        /// <summary>
        /// Recomputed on each read from the href, the client's BaseURL and the collection flag.
        /// </summary>
        public string FullURL
        {
            get
            {
                return this.GetFullURL();
            }
        }

        /// <summary>
        /// OA date 0 when the server sent no creation date or neither parser accepted it.
        /// </summary>
        public DateTime CreationDate
        {
            get
            {
                return this.FCreationDate;
            }
        }

        /// <summary>
        /// ".." for the back-link entry; otherwise the displayname, or a name derived from the
        /// href.
        /// </summary>
        public string DisplayName
        {
            get
            {
                return this.FDisplayName;
            }
        }

        public string ContentLanguage
        {
            get
            {
                return this.FContentLanguage;
            }
        }

        /// <summary>
        /// -1 when the length is unknown.
        /// </summary>
        public long ContentLength
        {
            get
            {
                return this.FContentLength;
            }
        }

        public string ContentType
        {
            get
            {
                return this.FContentType;
            }
        }

        public string ETag
        {
            get
            {
                return this.FETag;
            }
        }

        /// <summary>
        /// OA date 0 when the value was absent or could not be parsed.
        /// </summary>
        public DateTime LastModified
        {
            get
            {
                return this.FLastModified;
            }
        }

        public string ResourceType
        {
            get
            {
                return this.FResourceType;
            }
        }

        public bool Collection
        {
            get
            {
                return this.FIsCollection;
            }
        }

        public bool IsAddressBook
        {
            get
            {
                return this.FIsAddressBook;
            }
        }

        public bool BackLink
        {
            get
            {
                return this.FBackLink;
            }
        }

        /// <summary>
        /// Both lock-support flags come from supportedlock, and when both are false Lock returns
        /// null.
        /// </summary>
        public bool SupportsExclusiveLock
        {
            get
            {
                return this.FSupportsExclusiveLock;
            }
        }

        public bool SupportsSharedLock
        {
            get
            {
                return this.FSupportsSharedLock;
            }
        }

        /// <summary>
        /// Returns the list itself, not a copy. It remains owned by this object and is freed in
        /// Destroy.
        /// </summary>
        public TElWebDAVLockList Locks
        {
            get
            {
                return this.FLocks;
            }
        }
    }
}
