/*
 * Stores HTTP cookies grouped by domain, and turns them into request Cookie headers and back from
 * server responses. SetCookiesForURL parses each response cookie, fills in the missing domain and
 * path from the URL, validates it, and files it under a matching or new TElCookieDomain.
 * GetCookiesForURL walks the matching domains, drops expired cookies, and joins the matching ones
 * at one common format. LoadFromStream and SaveToStream move the same domain list to and from an
 * XML document. A shared resource guards the domain list: writers take the write lock and
 * SaveToStream takes the read lock.
 */
using System;

using System.IO;

#pragma warning disable 1574, 1587

namespace SBCookieMgr {

    /// <summary>
    /// Keeps a flat list of TElCookieDomain objects, each holding the cookies filed under one
    /// domain string. DomainCount and the Domains indexer read this list without taking the lock.
    /// </summary>
    public class TElCookieManager : SBBaseClasses.TSBControlBase {
        /// <summary>
        /// Holds TElCookieDomain objects. Clear frees them, so the manager owns each domain in the
        /// list.
        /// </summary>
        private SBLists.ArrayList FCookieDomains;

        /// <summary>
        /// Guards FCookieDomains. Every method here that changes the list, or deletes expired
        /// cookies from it, takes it for writing.
        /// </summary>
        private SBSharedResource.TElSharedResource FDomainLock;

        /// <summary>
        /// When true, GetCookiesForURL also returns cookies marked Secure on sessions that are not
        /// secure.
        /// </summary>
        private bool FIgnoreSecureFlag;

        /// <summary>
        /// Starting format for client headers. cfUndefined means start at cfRFC6265.
        /// </summary>
        private int FDefClientCookieFmt;

        /// <summary>
        /// Decides whether a stored cookie applies to a request host, path and port, and returns
        /// false at the first failed check. Cookies without an explicit domain or path flag never
        /// match, which is why SetCookiesForURL fills both in before it validates.
        /// </summary>
        private bool CookieMatches(TElCookie Cookie, string Domain, string Path, int Port) {
            bool result = false;
            string TempPath;
            SBStringList.TElStringTokenizer Tokenizer;
            SBStringList.TElStringList PortList;
            int i;
            bool PortMatched;
            // An empty request host, or a cookie whose domain flag is unset, is refused at once.
            if (!SBStrUtils.__Global.StringIsEmpty(Domain) ? (Cookie.Included & SBCookieMgr.__Global.cpDomain) == 0 : true) {
                return result;
            }
            // A host-only cookie is compared strictly, so only the exact host can match it. Other
            // cookies also match subdomains.
            if (!__Global.DomainsMatch(Domain, Cookie.Domain, Cookie.HostOnly)) {
                return result;
            }
            TempPath = Cookie.Path;
            // Both the cookie path and the request path must be non-empty.
            if (!SBStrUtils.__Global.StringIsEmpty(TempPath) ? SBStrUtils.__Global.StringIsEmpty(Path) : true) {
                return result;
            }
            if ((Cookie.Included & SBCookieMgr.__Global.cpPath) == 0) {
                return result;
            }
            // The cookie path is given a trailing slash before the prefix test. For example,
            // "/docs" becomes "/docs/", and a request path of "/docs/page" then matches.
            if (TempPath[TempPath.Length - 1] != '/') {
                TempPath = TempPath + "/";
            }
            if (!SBStrUtils.__Global.StringStartsWith(Path, TempPath)) {
                return result;
            }
            TempPath = "";
            // Port checks apply only when the cookie carries the port flag. Without it, any port
            // is accepted.
            if ((Cookie.Included & SBCookieMgr.__Global.cpPort) == SBCookieMgr.__Global.cpPort) {
                if (SBStrUtils.__Global.StringIsEmpty(Cookie.Port)) {
                    return result;
                }
                // A comma after the first character marks a list, which is split on commas and
                // semicolons with quotes and spaces trimmed. Otherwise the whole value is taken as
                // a single port.
                if (SBStrUtils.__Global.StringIndexOf(Cookie.Port, ',') > 0) {
                    Tokenizer = new SBStringList.TElStringTokenizer();
                    try {
                        Tokenizer.Delimiters = ";,";
                        Tokenizer.OpeningQuote = '"';
                        Tokenizer.ClosingQuote = '"';
                        Tokenizer.TrimQuotes = true;
                        Tokenizer.TrimSpaces = true;
                        Tokenizer.ReturnEmptyTokens = false;
                        Tokenizer.SourceString = Cookie.Port;
                        PortList = Tokenizer.GetAll();
                        try {
                            PortMatched = false;
                            for (i = 0; i <= PortList.Count - 1; i++) {
                                try {
                                    // The first entry equal to the request port ends the search.
                                    if (Convert.ToInt32(PortList[i]) == Port) {
                                        PortMatched = true;
                                        break;
                                    }
                                }
                                catch (Exception ex) {
                                    // An entry that is not a number either rethrows, if the
                                    // default handler asks for that, or makes the cookie not
                                    // match.
                                    if (SBBaseClasses.__Global.DefaultExceptionHandler(ex, this.InternalObjectID))
                                        throw;
                                    return result;
                                }
                            }
                        }
                        finally {
                            object TempPortList = PortList;
                            SBUtils.__Global.FreeAndNil(ref TempPortList);
                            PortList = (SBStringList.TElStringList)TempPortList;
                        }
                    }
                    finally {
                        object TempTokenizer = Tokenizer;
                        SBUtils.__Global.FreeAndNil(ref TempTokenizer);
                        Tokenizer = (SBStringList.TElStringTokenizer)TempTokenizer;
                    }
                    if (!PortMatched) {
                        return result;
                    }
                }
                else {
                    // A single port value must equal the request port exactly. A value that cannot
                    // be converted is handled the same way as a bad list entry.
                    try {
                        if (Convert.ToInt32(Cookie.Port) != Port) {
                            return result;
                        }
                    }
                    catch (Exception ex) {
                        if (SBBaseClasses.__Global.DefaultExceptionHandler(ex, this.InternalObjectID))
                            throw;
                        return result;
                    }
                }
            }
            result = true;
            return result;
        }

        /// <summary>
        /// Applies the acceptance checks for a cookie received from a server. The cookie must match
        /// the request, its domain must have more than one label (".local" excepted), and the host
        /// part in front of the domain must be a single label.
        /// </summary>
        private bool ValidateCookie(TElCookie Cookie, string Host, string Path, int Port) {
            bool result = CookieMatches(Cookie, Host, Path, Port);
            if (!result) {
                return result;
            }
            result = false;
            // Domains shorter than two characters are refused before any indexing.
            if ((Cookie.Domain == null) || (Cookie.Domain.Length < 2)) {
                return result;
            }
            string TempDomain;
            if (Cookie.Domain[0] != '.') {
                TempDomain = "." + Cookie.Domain;
            }
            else {
                TempDomain = Cookie.Domain;
            }
            // A domain with no inner dot, such as a bare top-level name, is refused unless it is
            // ".local".
            if ((SBStrUtils.__Global.StringIndexOf(SBStrUtils.__Global.StringSubstring(TempDomain, 1, Cookie.Domain.Length - 2), '.') < 0) && (SBStrUtils.__Global.StringToLowerInvariant(Cookie.Domain) != ".local")) {
                return result;
            }
            int i = SBStrUtils.__Global.StringIndexOf(SBStrUtils.__Global.StringToUpperInvariant(Host), SBStrUtils.__Global.StringToUpperInvariant(TempDomain));
            string TempHost;
            if (i > 0) {
                TempHost = SBStrUtils.__Global.StringSubstring(Host, 0, i);
            }
            else {
                TempHost = "";
            }
            result = SBStrUtils.__Global.StringIndexOf(TempHost, '.') < 0;
            TempDomain = "";
            TempHost = "";
            return result;
        }

        /// <summary>
        /// Fills in attributes the server left out, taking them from the request. A cookie without
        /// an Expires flag becomes a session cookie, and SaveToStream then skips it.
        /// </summary>
        private void SetCookieDefaults(string Host, string Path, int Port, TElCookie Cookie) {
            if ((Cookie.Included & SBCookieMgr.__Global.cpDomain) == 0) {
                Cookie.Domain = Host;
                Cookie.FIncluded = Cookie.Included | SBCookieMgr.__Global.cpDomain;
                // A domain taken from the request host makes the cookie host-only, which switches
                // CookieMatches to the strict domain comparison.
                Cookie.FHostOnly = true;
            }
            if ((Cookie.Included & SBCookieMgr.__Global.cpPath) == 0) {
                Cookie.Path = Path;
                Cookie.FIncluded = Cookie.Included | SBCookieMgr.__Global.cpPath;
            }
            if ((Cookie.Included & SBCookieMgr.__Global.cpExpires) == 0) {
                Cookie.Persistent = false;
            }
            // A port flag with an empty value stands for the request port, which is stored in
            // quotes, for example "\"443\"".
            if (((Cookie.Included & SBCookieMgr.__Global.cpPort) == SBCookieMgr.__Global.cpPort) && SBStrUtils.__Global.StringIsEmpty(Cookie.Port)) {
                Cookie.Port = "\"" + Port.ToString() + "\"";
                Cookie.FIncluded = Cookie.Included | SBCookieMgr.__Global.cpPort;
            }
        }

        protected int GetDomainCount() {
            int result = FCookieDomains.Count;
            return result;
        }

        protected TElCookieDomain GetDomains(int Index) {
            TElCookieDomain result = FCookieDomains[Index] as TElCookieDomain;
            return result;
        }

        public TElCookieManager() {
            FCookieDomains = new SBLists.ArrayList();
            FDomainLock = new SBSharedResource.TElSharedResource();
            FIgnoreSecureFlag = false;
            FDefClientCookieFmt = __Global.cfUndefined;
        }

        /// <summary>
        /// Frees every domain object before emptying the list, all under the write lock.
        /// </summary>
        public void Clear() {
            FDomainLock.WaitToWrite();
            try {
                for (int i = 0; i <= FCookieDomains.Count - 1; i++) {
                    (FCookieDomains[i] as TElCookieDomain).Free();
                }
                FCookieDomains.Clear();
            }
            finally {
                FDomainLock.Done();
            }
        }

        /// <summary>
        /// Clear must run before the lock and list are released, because it uses both.
        /// </summary>
        public override void Destroy() {
            Clear();

            {
                object Temp = FDomainLock;
                SBUtils.__Global.FreeAndNil(ref Temp);
                FDomainLock = (SBSharedResource.TElSharedResource)Temp;
            }

            {
                object Temp = FCookieDomains;
                SBUtils.__Global.FreeAndNil(ref Temp);
                FCookieDomains = (SBLists.ArrayList)Temp;
            }

            base.Destroy();
        }

        /// <summary>
        /// Appends without checking for duplicates, so two entries with the same domain string can
        /// coexist.
        /// </summary>
        public void AddDomain(TElCookieDomain Domain) {
            FDomainLock.WaitToWrite();
            try {
                FCookieDomains.Add(Domain);
            }
            finally {
                FDomainLock.Done();
            }
        }

        /// <summary>
        /// Removes the entry at the index from the list. An out-of-range index is ignored rather
        /// than raising an error.
        /// </summary>
        public void DeleteDomain(int Index) {
            FDomainLock.WaitToWrite();
            try {
                if ((Index >= 0) && (Index < DomainCount)) {
                    FCookieDomains.RemoveAt(Index);
                }
            }
            finally {
                FDomainLock.Done();
            }
        }

        public void RemoveDomain(TElCookieDomain Domain) {
            FDomainLock.WaitToWrite();
            try {
                FCookieDomains.Remove(Domain);
            }
            finally {
                FDomainLock.Done();
            }
        }

        /// <summary>
        /// Appends the domains found in the XML stream to the existing list; nothing is cleared
        /// first. Without a Cookies node, the method returns and nothing is added.
        /// </summary>
        public void LoadFromStream(Stream Stream) {
            FDomainLock.WaitToWrite();
            try {
                SBXMLCore.TElXMLDOMDocument Doc = new SBXMLCore.TElXMLDOMDocument();
                try {
                    Doc.LoadFromStream(Stream);
                    // The expected layout is Cookies, then Domains, then Domain elements with a
                    // Host attribute, each containing one element per cookie.
                    SBXMLCore.TElXMLDOMNode CookieNode = Doc.FindNode("Cookies");
                    if (CookieNode == null) {
                        return;
                    }
                    SBXMLCore.TElXMLDOMNode DomainsNode = CookieNode.FindNode("Domains");
                    if ((DomainsNode != null) && (DomainsNode.ChildNodes != null)) {
                        for (int i = 0; i <= DomainsNode.ChildNodes.Length - 1; i++) {
                            SBXMLCore.TElXMLDOMNode DomainNode = DomainsNode.ChildNodes[i];
                            // Only element children are read, so text and whitespace nodes between
                            // elements are skipped at both levels.
                            if (DomainNode is SBXMLCore.TElXMLDOMElement) {
                                TElCookieDomain Domain = new TElCookieDomain();
                                Domain.Domain = (DomainNode as SBXMLCore.TElXMLDOMElement)["Host"];
                                for (int j = 0; j <= DomainNode.ChildNodes.Length - 1; j++) {
                                    if (DomainNode.ChildNodes[j] is SBXMLCore.TElXMLDOMElement) {
                                        SBXMLCore.TElXMLDOMElement Element = DomainNode.ChildNodes[j] as SBXMLCore.TElXMLDOMElement;
                                        TElCookie Cookie = new TElCookie();
                                        Cookie.LoadFromXMLNode(Element);
                                        Domain.AddCookie(Cookie);
                                    }
                                }
                                // AddDomain takes the write lock again while this method already
                                // holds it.
                                AddDomain(Domain);
                            }
                        }
                    }
                }
                finally {
                    object Temp = Doc;
                    SBUtils.__Global.FreeAndNil(ref Temp);
                    Doc = (SBXMLCore.TElXMLDOMDocument)Temp;
                }
            }
            finally {
                FDomainLock.Done();
            }
        }

        /// <summary>
        /// Writes the same XML layout that LoadFromStream reads. Only cookies that should survive a
        /// restart are written, but a Domain element is written for every domain, even if it ends
        /// up empty.
        /// </summary>
        public void SaveToStream(Stream Stream) {
            FDomainLock.WaitToRead();
            try {
                SBXMLCore.TElXMLDOMDocument Doc = new SBXMLCore.TElXMLDOMDocument();
                try {
                    SBXMLCore.TElXMLDOMElement CookieNode = Doc.CreateElementNS("https://www.vendor.example/", "Cookies");
                    Doc.AppendChild(CookieNode);
                    SBXMLCore.TElXMLDOMElement DomainsNode = Doc.CreateElementNS("https://www.vendor.example/", "Domains");
                    CookieNode.AppendChild(DomainsNode);
                    for (int i = 0; i <= DomainCount - 1; i++) {
                        TElCookieDomain Domain = this[i];
                        SBXMLCore.TElXMLDOMElement DomainElem = Doc.CreateElementNS("https://www.vendor.example/", "Domain");
                        DomainsNode.AppendChild(DomainElem);
                        DomainElem["Host"] = Domain.Domain;
                        for (int j = 0; j <= Domain.CookieCount - 1; j++) {
                            TElCookie Cookie = Domain[j];
                            // Session cookies, those without an Expires attribute, are never
                            // saved.
                            if (!Cookie.Persistent) {
                                continue;
                            }
                            // A cookie is skipped only when both the Discard flag and the Discard
                            // value are set.
                            if (((Cookie.Included & SBCookieMgr.__Global.cpDiscard) == SBCookieMgr.__Global.cpDiscard) && Cookie.Discard) {
                                continue;
                            }
                            // Already-expired cookies are left out, although they stay in memory.
                            if (((Cookie.Included & SBCookieMgr.__Global.cpExpires) == SBCookieMgr.__Global.cpExpires) && (Cookie.Expires < SBUtils.__Global.UTCNow())) {
                                continue;
                            }
                            SBXMLCore.TElXMLDOMElement CookieElem = Doc.CreateElementNS("https://www.vendor.example/", "Cookie");
                            Cookie.SaveToXMLNode(CookieElem);
                            DomainElem.AppendChild(CookieElem);
                        }
                    }
                    Doc.SaveToStream(Stream);
                }
                finally {
                    object Temp = Doc;
                    SBUtils.__Global.FreeAndNil(ref Temp);
                    Doc = (SBXMLCore.TElXMLDOMDocument)Temp;
                }
            }
            finally {
                FDomainLock.Done();
            }
        }

        /// <summary>
        /// Builds the Cookie header value for a URL and reports the chosen format in Format. It
        /// returns an empty string, with Format left as cfUndefined, when no cookie applies.
        /// </summary>
        public string GetCookiesForURL(string URL, bool SecureSession, out int Format) {
            int i;
            int j;
            SBLists.ArrayList Lst;
            TElCookieDomain Domain;
            TElCookie Cookie;
            Format = __Global.cfUndefined;
            string scheme, host, login, password, prepath, path, extraInfo;
            scheme = null;
            login = null;
            password = null;
            host = null;
            path = null;
            ushort port;
            port = 0;
            prepath = null;
            extraInfo = null;
            SBStrUtils.__Global.ParseURL(URL, false, ref scheme, ref login, ref password, ref host, ref port, ref prepath, ref path, ref extraInfo);
            // With no explicit port, the default is 443 for HTTPS and 80 for any other scheme.
            if (port == 0) {
                if (scheme.ToUpper().Equals("HTTPS"))
                    port = 443;
                else
                    port = 80;
            }
            // An HTTPS URL counts as a secure session whatever the caller passed.
            if (scheme.ToUpper().Equals("HTTPS"))
                SecureSession = true;
            string s;
            System.Text.StringBuilder sb;
            string Result = "";
            // Expired cookies are deleted below, so this pass changes the domain lists and takes
            // the write lock.
            FDomainLock.WaitToWrite();
            try {
                Lst = new SBLists.ArrayList();
                try {
                    for (i = 0; i < FCookieDomains.Count; i++) {
                        Domain = FCookieDomains[i] as TElCookieDomain;
                        // Domains are pre-filtered with the non-strict comparison. CookieMatches
                        // then applies each cookie's own host-only rule.
                        if (__Global.DomainsMatch(host, Domain.Domain, false)) {
                            j = 0;
                            while (j < Domain.CookieCount) {
                                Cookie = Domain[j];
                                // Deleting shifts the next cookie into slot j, so j advances only
                                // when nothing was removed.
                                if (((Cookie.Included & __Global.cpExpires) == __Global.cpExpires) && (Cookie.Expires < SBUtils.__Global.UTCNow()))
                                    Domain.DeleteCookie(j);
                                else {
                                    // The prepath from the parsed URL is the value compared
                                    // against cookie paths. Secure cookies pass only on secure
                                    // sessions, or when IgnoreSecureFlag is set.
                                    if (CookieMatches(Cookie, host, prepath, port) && (!Cookie.Secure || SecureSession || FIgnoreSecureFlag))
                                        Lst.Add(Cookie);
                                    j++;
                                }
                            }
                        }
                    }
                    if (Lst.Count > 0) {
                        // Cookies are ordered by TElCookieComparer before they are joined.
                        Lst.Sort(new TElCookieComparer());
                        sb = new System.Text.StringBuilder();
                        // The format starts at the configured default, or at cfRFC6265 (4) when
                        // that is undefined.
                        if (FDefClientCookieFmt == SBCookieMgr.__Global.cfUndefined)
                            Format = SBCookieMgr.__Global.cfRFC6265;
                        else
                            Format = FDefClientCookieFmt;
                        // The format drops to the lowest format among the selected cookies. For
                        // example, cookies of formats 4 and 2 give Format 2, and every cookie is
                        // then written at format 2.
                        for (i = 0; i <= Lst.Count - 1; i++) {
                            if ((Lst[i] as TElCookie).Format < Format)
                                Format = (Lst[i] as TElCookie).Format;
                        }
                        // Each cookie is serialized at the shared format and joined with "; ".
                        for (i = 0; i <= Lst.Count - 1; i++) {
                            s = (Lst[i] as TElCookie).AssembleClientCookie(Format);
                            if (i > 0)
                                sb.Append("; ");
                            sb.Append(s);
                        }
                        Result = sb.ToString();
                    }
                }
                finally {
                    object Temp = Lst;
                    SBUtils.__Global.FreeAndNil(ref Temp);
                    Lst = (SBLists.ArrayList)Temp;
                }
            }
            finally {
                FDomainLock.Done();
                // The parsed URL parts are blanked after the lock is released.
                scheme = "";
                login = "";
                password = "";
                host = "";
                port = 0;
                prepath = "";
                path = "";
                extraInfo = "";
                s = "";
                sb = null;
            }
            return Result;
        }

        /// <summary>
        /// Stores the cookies from a list of server header values received for a URL. Each entry is
        /// parsed, defaulted, validated, and then added, replaced or removed in its domain.
        /// ForceFormat above zero overrides the format of every parsed cookie.
        /// </summary>
        public void SetCookiesForURL(string URL, SBStringList.TElStringList CookieList, DateTime ReceivedAt, int ForceFormat) {
            TElCookieDomain Domain;
            int i, j;
            TElCookie Cookie, TempCookie, OldCookie;
            bool httpOnlyPresent = false;
            string scheme, host, login, password, prepath, path, extraInfo;
            scheme = null;
            login = null;
            password = null;
            host = null;
            path = null;
            ushort port;
            port = 0;
            prepath = null;
            extraInfo = null;
            SBStrUtils.__Global.ParseURL(URL, false, ref scheme, ref login, ref password, ref host, ref port, ref prepath, ref path, ref extraInfo);
            if (port == 0) {
                if (scheme.ToUpper().Equals("HTTPS"))
                    port = 443;
                else
                    port = 80;
            }
            FDomainLock.WaitToWrite();
            string DomainHost;
            try {
                // One scratch cookie is parsed into for every entry. Stored copies come from
                // Clone, so freeing the scratch cookie at the end leaves them intact.
                Cookie = new TElCookie();
                try {
                    for (i = 0; i <= CookieList.Count - 1; i++) {
                        // ReceivedAt is passed to the parser along with the request time;
                        // httpOnlyPresent is set by the parser and later decides removals.
                        Cookie.ParseServerCookie(CookieList[i], ReceivedAt, ref httpOnlyPresent);
                        // Missing domain and path are filled in before validation, because
                        // CookieMatches rejects cookies without them. HostOnly is set at this
                        // step, since SetCookieDefaults then finds both attributes present; the
                        // scratch cookie is reused, so it is set for every entry.
                        Cookie.FHostOnly = (Cookie.Included & SBCookieMgr.__Global.cpDomain) == 0;
                        if ((Cookie.Included & SBCookieMgr.__Global.cpDomain) == 0) {
                            Cookie.Domain = host;
                            Cookie.FIncluded = Cookie.Included | SBCookieMgr.__Global.cpDomain;
                        }
                        if ((Cookie.Included & SBCookieMgr.__Global.cpPath) == 0) {
                            Cookie.Path = prepath;
                            Cookie.FIncluded = Cookie.Included | SBCookieMgr.__Global.cpPath;
                        }
                        // The forced format is applied before validation, so stored copies carry
                        // it.
                        if (ForceFormat > 0)
                            Cookie.Format = ForceFormat;
                        // Entries that fail validation are skipped silently, and later entries are
                        // still processed.
                        if (!ValidateCookie(Cookie, host, prepath, port))
                            continue;
                        SetCookieDefaults(host, prepath, port, Cookie);
                        // Domain cookies are filed under a dotted key, for example ".example.com".
                        // Host-only cookies are filed under the bare host, so the two kinds never
                        // share a TElCookieDomain.
                        if ((Cookie.Domain[0] != '.') && !Cookie.HostOnly)
                            DomainHost = "." + Cookie.Domain;
                        else
                            DomainHost = Cookie.Domain;
                        Domain = null;
                        // Domain keys are compared without case. A new domain is created when none
                        // matches.
                        for (j = 0; j < FCookieDomains.Count; j++) {
                            if (DomainHost.ToLower() == (FCookieDomains[j] as TElCookieDomain).Domain.ToLower()) {
                                Domain = FCookieDomains[j] as TElCookieDomain;
                                break;
                            }
                        }
                        if (Domain == null) {
                            Domain = new TElCookieDomain();
                            Domain.Domain = DomainHost;
                            FCookieDomains.Add(Domain);
                        }
                        // An incoming cookie that is already expired is not added when no same
                        // cookie exists. It only matters when it replaces an existing one.
                        OldCookie = Domain.FindSameCookie(Cookie);
                        if (OldCookie == null) {
                            // A cookie with no Expires flag, or with a future expiry, is stored as
                            // a copy.
                            if (((Cookie.Included & __Global.cpExpires) == 0) || (Cookie.Expires > SBUtils.__Global.UTCNow())) {
                                TempCookie = Cookie.Clone();
                                Domain.AddCookie(TempCookie);
                            }
                        }
                        else {
                            // An existing cookie is removed when the new one is expired, or when
                            // it carries the Discard flag and httpOnlyPresent is set. Otherwise
                            // the new attributes are copied over it in place.
                            if (((Cookie.Included & __Global.cpDiscard) == __Global.cpDiscard && httpOnlyPresent) || (((Cookie.Included & __Global.cpExpires) == __Global.cpExpires) && (Cookie.Expires < SBUtils.__Global.UTCNow())))
                                Domain.RemoveCookie(OldCookie);
                            else
                                OldCookie.Assign(Cookie);
                        }
                    }
                }
                finally {
                    // Frees the scratch cookie even if parsing throws midway through the list.
                    object Temp = Cookie;
                    SBUtils.__Global.FreeAndNil(ref Temp);
                    Cookie = (TElCookie)Temp;
                }
            }
            finally {
                FDomainLock.Done();
                scheme = "";
                login = "";
                password = "";
                host = "";
                port = 0;
                prepath = "";
                path = "";
                extraInfo = "";
                DomainHost = "";
            }
        }

        /// <summary>
        /// Reads the count without taking the lock.
        /// </summary>
        public int DomainCount {
            get {
                int result = GetDomainCount();
                return result;
            }
        }

        /// <summary>
        /// Index access is unchecked and unlocked, so an index out of range fails in the list
        /// itself.
        /// </summary>
        [System.Runtime.CompilerServices.IndexerName("Domains")]
        public TElCookieDomain this[int Index] {
            get {
                TElCookieDomain result = GetDomains(Index);
                return result;
            }
        }

        /// <summary>
        /// Read by GetCookiesForURL for each selected cookie marked Secure.
        /// </summary>
        public bool IgnoreSecureFlag {
            get {
                return FIgnoreSecureFlag;
            }
            set {
                FIgnoreSecureFlag = value;
            }
        }

        /// <summary>
        /// Acts as an upper bound only: GetCookiesForURL can lower it to the oldest format among
        /// the selected cookies, but never raise it.
        /// </summary>
        public int DefClientCookieFmt {
            get {
                return FDefClientCookieFmt;
            }
            set {
                FDefClientCookieFmt = value;
            }
        }
    }

    public static class __Global {
        /// <summary>
        /// Bit flags in TElCookie.Included that record which attributes a cookie actually carries.
        /// Code tests them before trusting the matching value.
        /// </summary>
        public const short
            cpComment = 0x1,
            cpCommentURL = 0x2,
            cpExpires = 0x4,
            cpDiscard = 0x8,
            cpDomain = 0x10,
            cpPath = 0x20,
            cpPort = 0x40,
            cpSecure = 0x80,
            cpVersion = 0x100,
            cpHostOnly = 0x200,
            cpHttpOnly = 0x400,
            cpFormat = 0x800;

        /// <summary>
        /// Cookie formats in ascending numeric order. GetCookiesForURL takes the minimum, so a
        /// lower value wins when formats are mixed.
        /// </summary>
        public const int
            cfUndefined = 0,
            cfNetscape = 1,
            cfRFC2109 = 2,
            cfRFC2965 = 3,
            cfRFC6265 = 4;

        /// <summary>
        /// A process-wide manager shared by all users of this static field.
        /// </summary>
        public static TElCookieManager GlobalCookies = new TElCookieManager();

        /// <summary>
        /// Tests whether host Domain falls under cookie domain Match. Strict mode, used for
        /// host-only cookies, allows only an exact match unless Match starts with a dot.
        /// </summary>
        internal static bool DomainsMatch(string Domain, string Match, bool Strict) {
            string ConvDomain, TempDomain;
            int i;
            bool Result = false;
            if ((Match == null) || (Match.Length == 0)) {
                return Result;
            }
            // In non-strict mode, a leading dot is added so the suffix test requires a label
            // boundary. For example, "badexample.com" does not end with ".example.com".
            if ((Match[0] != '.') && !Strict) {
                TempDomain = "." + Match;
            }
            else {
                TempDomain = Match;
            }
            // A dotless host such as "intranet" is compared as "intranet.local", which lets
            // ".local" cookie domains apply to it.
            if ((Domain != null) && (Domain.Length > 2)) {
                if (SBStrUtils.__Global.StringIndexOf(SBStrUtils.__Global.StringSubstring(Domain, 1, Domain.Length - 2), '.') < 0)
                    ConvDomain = Domain + ".local";
                else
                    ConvDomain = Domain;
            }
            else {
                ConvDomain = Domain;
            }
            // An exact match, ignoring case, succeeds at once in either mode.
            Result = SBStrUtils.__Global.StringToLower(ConvDomain) == SBStrUtils.__Global.StringToLower(Match);
            // In strict mode with an undotted Match, only the exact match above counts.
            if (Result || ((Match[0] != '.') && Strict)) {
                return Result;
            }
            i = SBStrUtils.__Global.StringIndexOf(SBStrUtils.__Global.StringToUpper(ConvDomain), SBStrUtils.__Global.StringToUpper(TempDomain));
            // Only the first occurrence is checked, so a host that contains the domain twice fails
            // the suffix test. A host equal to the domain without its leading dot also matches.
            if (((i >= 0) && (i == ((ConvDomain == null ? 0 : ConvDomain.Length) - TempDomain.Length + 0))) || (SBStrUtils.__Global.StringToLower("." + ConvDomain) == SBStrUtils.__Global.StringToLower(TempDomain)))
                Result = true;
            ConvDomain = "";
            TempDomain = "";
            return Result;
        }
    }
}
