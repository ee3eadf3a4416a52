using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Xunit;

namespace NSoftware.Tests
{
	// The WebDAV server's request handlers. Its answers go out through the HTTP server, whose
	// response headers are behind the licence check, so the requests are handed to the server the
	// way an embedding HTTP server would hand them (ProcessHeaders/ProcessBody, which send no
	// headers) and the status and body it prepared are read back.
	public class NetWebDavServerTests : IDisposable
	{
		private sealed class DavProbe : SBWebDAVServer.TElWebDAVServer
		{
			public int Status { get { return FCurrentResponse.StatusCode; } }
			public string Body { get { return Encoding.UTF8.GetString(FResponse.ToArray()); } }
			public SBStringList.TElStringList Headers { get { return FCurrentResponse.CustomHeaders; } }

			public void Setup() { SetupStandardProperties(); SetupStandardMimeTypes(); }
			public bool AllowInfinity { set { FAllowInfinity = value; } }
			public bool FreeBusy(string P, ref DateTime S, ref DateTime E) { return ParseCalDAVFreeBusyPeriod(P, ref S, ref E); }

			public int Run(string Method, string URL, string Body = null, params string[] Headers)
			{
				SBHTTPSServer.TElHTTPServerRequestParams R = new SBHTTPSServer.TElHTTPServerRequestParams();
				switch (Method)
				{
					case "GET": R.Method = SBHTTPSCommon.TSBHTTPMethod.hmGet; break;
					case "PUT": R.Method = SBHTTPSCommon.TSBHTTPMethod.hmPut; break;
					case "DELETE": R.Method = SBHTTPSCommon.TSBHTTPMethod.hmDelete; break;
					default: R.Method = SBHTTPSCommon.TSBHTTPMethod.hmCustom; R.CustomMethod = Method; break;
				}
				R.URL = URL;
				byte[] Data = Body == null ? null : Encoding.UTF8.GetBytes(Body);
				R.ContentLength = Data == null ? -1 : Data.Length;
				foreach (string H in Headers)
					R.CustomHeaders.Add(H);
				bool Accepted = false;
				ProcessHeaders(R, ref Accepted);
				if (Data != null && Data.Length > 0)
				{
					SBHTTPSServer.TElHTTPServerResponseParams Resp = null;
					ProcessBody(ref Resp, new MemoryStream(Data));
				}
				return FCurrentResponse.StatusCode;
			}
		}

		// A connection of the simple WebDAV server whose WebDAV engine is a DavProbe.
		private sealed class ConnectionProbe : SBWebDAVServer.TElSimpleWebDAVServerThread
		{
			protected override SBBaseClasses.TElTransportControlBase CreateTransport() { FWebDAV = new DavProbe(); return FWebDAV; }
			public DavProbe Dav { get { return (DavProbe)FWebDAV; } }
			public void Start(SBWebDAVServer.TElSimpleWebDAVServer Server) { Owner = Server; Setup(); }
			public void OpenEngine() { Open(); }
			public bool Login(string User, string Password)
			{
				bool Accept = false;
				DoVerifyUser(this, null, SBHTTPSCommon.TSBHTTPAuthMechanism.hamBasic, User, Password, ref Accept);
				return Accept;
			}
		}

		private readonly string Root = Path.Combine(Path.GetTempPath(), "webdav-root-" + Guid.NewGuid().ToString("N"));
		private readonly Dictionary<string, string> Tags = new Dictionary<string, string>();
		private readonly DavProbe Dav = new DavProbe();

		public NetWebDavServerTests()
		{
			Directory.CreateDirectory(Root);
			SBDiskFSAdapter.TElDiskFileSystemAdapter Fs = new SBDiskFSAdapter.TElDiskFileSystemAdapter();
			Fs.BasePath = Root;
			Fs.OnWriteFileTag += (object s, string P, string T, string V, ref int Res) => { Tags[P + "|" + T] = V; Res = 0; };
			Fs.OnReadFileTag += (object s, string P, string T, ref string V, ref int Res) => { Res = Tags.TryGetValue(P + "|" + T, out V) ? 0 : 1; };
			Fs.OnDeleteFileTag += (object s, string P, string T, ref int Res) => { Tags.Remove(P + "|" + T); Res = 0; };
			Dav.FileSystemAdapter = Fs;
			Dav.GlobalLockList = new SBWebDAVServer.TElWebDAVMemoryLockList();
			Dav.Setup();
		}

		public void Dispose()
		{
			try { Directory.Delete(Root, true); } catch (IOException) { }
		}

		private const string Ns = "xmlns:D=\"DAV:\" xmlns:Z=\"urn:z\"";

		private static string LockInfo(string Scope)
		{
			return "<?xml version=\"1.0\"?><D:lockinfo " + Ns + "><D:lockscope><D:" + Scope + "/></D:lockscope><D:locktype><D:write/></D:locktype><D:owner><D:href>me</D:href></D:owner></D:lockinfo>";
		}

		private static string SetColor(string Color)
		{
			return "<?xml version=\"1.0\"?><D:propertyupdate " + Ns + "><D:set><D:prop><Z:color>" + Color + "</Z:color></D:prop></D:set></D:propertyupdate>";
		}

		private const string FindColor = "<?xml version=\"1.0\"?><D:propfind xmlns:D=\"DAV:\" xmlns:Z=\"urn:z\"><D:prop><Z:color/><D:getcontentlength/></D:prop></D:propfind>";

		// The Lock-Token header of the last answer, without its angle brackets.
		private string LastToken()
		{
			string H = Dav.Headers.Text;
			int i = H.IndexOf("Lock-Token: <", StringComparison.Ordinal);
			Assert.True(i >= 0, H);
			i += "Lock-Token: <".Length;
			return H.Substring(i, H.IndexOf('>', i) - i);
		}

		[Fact]
		public void OpenIsLicensedAndMkcolPutGetPropfindServeTheFileSystem()
		{
			// Open sets up the standard properties, then the HTTP server's TLS layer refuses.
			Assert.Throws<SBBaseClasses.EElLicenseError>(() => Dav.Open());
			Assert.Equal(201, Dav.Run("MKCOL", "/docs"));
			Assert.Equal(405, Dav.Run("MKCOL", "/docs"));
			Assert.Equal(201, Dav.Run("PUT", "/docs/a.txt", "hello"));
			Assert.Equal("hello", File.ReadAllText(Path.Combine(Root, "docs", "a.txt")));
			Assert.Contains("ETag: \"", Dav.Headers.Text);
			Assert.Equal(200, Dav.Run("GET", "/docs/a.txt"));
			Assert.Equal(404, Dav.Run("GET", "/docs/none.txt"));
			Assert.Equal(207, Dav.Run("PROPFIND", "/docs", null, "Depth: 1"));
			Assert.Contains("<A:href>/docs/a.txt</A:href>", Dav.Body);
			Assert.Contains("<A:getcontentlength>5</A:getcontentlength>", Dav.Body);
			Assert.Contains("<A:resourcetype><A:collection/></A:resourcetype>", Dav.Body);
			Assert.Equal(404, Dav.Run("PROPFIND", "/nothing", null, "Depth: 0"));
		}

		[Fact]
		public void LocksConflictRefreshAndUnlock()
		{
			Assert.Equal(201, Dav.Run("MKCOL", "/docs"));
			Assert.Equal(201, Dav.Run("PUT", "/docs/a.txt", "hello"));
			// an exclusive depth-infinity lock on the collection
			Assert.Equal(200, Dav.Run("LOCK", "/docs", LockInfo("exclusive"), "Timeout: Second-600"));
			string Tok = LastToken();
			Assert.StartsWith("opaquelocktoken:", Tok);
			Assert.Contains("<D:depth>Infinity</D:depth>", Dav.Body);
			Assert.Contains("<D:href>me</D:href>", Dav.Body);
			// a member is covered by it: even a shared lock conflicts
			Assert.Equal(423, Dav.Run("LOCK", "/docs/a.txt", LockInfo("shared")));
			Assert.Contains("no-conflicting-lock", Dav.Body);
			Assert.Equal(400, Dav.Run("LOCK", "/docs/a.txt", LockInfo("shared"), "Depth: 1"));
			// refresh: an empty LOCK naming the token, with a new timeout; a wrong token is refused
			Assert.Equal(200, Dav.Run("LOCK", "/docs", null, "If: (<" + Tok + ">)", "Timeout: Second-100"));
			// (the remaining time is written, in whole seconds)
			Assert.Matches("<D:timeout>Second-(99|100)</D:timeout>", Dav.Body);
			Assert.Equal(412, Dav.Run("LOCK", "/docs", null, "If: (<opaquelocktoken:other>)"));
			// unlocking needs a token of a lock that covers the URL
			Assert.Equal(400, Dav.Run("UNLOCK", "/docs"));
			Assert.Equal(409, Dav.Run("UNLOCK", "/elsewhere", null, "Lock-Token: <" + Tok + ">"));
			Assert.Equal(204, Dav.Run("UNLOCK", "/docs", null, "Lock-Token: <" + Tok + ">"));
			Assert.Equal(409, Dav.Run("UNLOCK", "/docs", null, "Lock-Token: <" + Tok + ">"));
			// shared locks live side by side; a LOCK on an unmapped URL creates an empty resource
			Assert.Equal(200, Dav.Run("LOCK", "/docs/a.txt", LockInfo("shared"), "Depth: 0"));
			Assert.Equal(200, Dav.Run("LOCK", "/docs/a.txt", LockInfo("shared"), "Depth: 0"));
			Assert.Equal(423, Dav.Run("LOCK", "/docs/a.txt", LockInfo("exclusive"), "Depth: 0"));
			Assert.Equal(201, Dav.Run("LOCK", "/docs/new.txt", LockInfo("exclusive"), "Depth: 0"));
			Assert.Equal(0, new FileInfo(Path.Combine(Root, "docs", "new.txt")).Length);
			Assert.Equal(409, Dav.Run("LOCK", "/missing/new.txt", LockInfo("exclusive")));
		}

		[Fact]
		public void IfHeaderListsGuardWritesToLockedResources()
		{
			Assert.Equal(201, Dav.Run("MKCOL", "/docs"));
			Assert.Equal(201, Dav.Run("PUT", "/docs/a.txt", "hello"));
			string ETag = Dav.Headers.Text.Split('"')[1];
			Assert.Equal(200, Dav.Run("LOCK", "/docs/a.txt", LockInfo("exclusive"), "Depth: 0"));
			string Tok = LastToken();
			// without the token the write is refused with a 423 entry per lock
			Assert.Equal(207, Dav.Run("PUT", "/docs/a.txt", "x"));
			Assert.Contains("HTTP/1.1 423 Locked", Dav.Body);
			// "Not" inverts a condition; a list holds only when all its conditions hold
			Assert.Equal(412, Dav.Run("PUT", "/docs/a.txt", "x", "If: (Not <" + Tok + ">)"));
			Assert.Equal(412, Dav.Run("PUT", "/docs/a.txt", "x", "If: (<" + Tok + "> [\"other-etag\"])"));
			Assert.Equal(400, Dav.Run("PUT", "/docs/a.txt", "x", "If: (<" + Tok + ">"));
			// a second list may hold where the first does not
			Assert.Equal(201, Dav.Run("PUT", "/docs/a.txt", "locked write", "If: (<opaquelocktoken:no>) (<" + Tok + "> [\"" + ETag + "\"])"));
			Assert.Equal("locked write", File.ReadAllText(Path.Combine(Root, "docs", "a.txt")));
			// an entity tag alone, on an unlocked resource: the stored getetag must match
			Assert.Equal(201, Dav.Run("PUT", "/docs/b.txt", "b"));
			string ETagB = Dav.Headers.Text.Split('"')[1];
			Assert.Equal(412, Dav.Run("PROPPATCH", "/docs/b.txt", SetColor("red"), "If: ([\"stale\"])"));
			Assert.Equal(207, Dav.Run("PROPPATCH", "/docs/b.txt", SetColor("red"), "If: ([\"" + ETagB + "\"])"));
			Assert.Contains("HTTP/1.1 200 OK", Dav.Body);
		}

		[Fact]
		public void ProppatchCopyAndMoveCarryResourcesAndDeadProperties()
		{
			Assert.Equal(201, Dav.Run("MKCOL", "/docs"));
			Assert.Equal(201, Dav.Run("PUT", "/docs/a.txt", "hello"));
			// a new dead property is set, read back and replaced; protected properties refuse
			Assert.Equal(207, Dav.Run("PROPPATCH", "/docs/a.txt", SetColor("red")));
			Assert.Contains("HTTP/1.1 200 OK", Dav.Body);
			Assert.Equal(207, Dav.Run("PROPPATCH", "/docs/a.txt", "<?xml version=\"1.0\"?><D:propertyupdate " + Ns +
				"><D:set><D:prop><Z:color>blue</Z:color><D:getcontentlength>9</D:getcontentlength></D:prop></D:set></D:propertyupdate>"));
			Assert.Contains("HTTP/1.1 403 Forbidden", Dav.Body);
			Assert.Contains("HTTP/1.1 424 Failed Dependency", Dav.Body);
			Assert.Equal(207, Dav.Run("PROPFIND", "/docs/a.txt", FindColor, "Depth: 0"));
			Assert.Contains(">red</", Dav.Body);
			Assert.Equal(400, Dav.Run("PROPPATCH", "/docs/a.txt", "<?xml version=\"1.0\"?><D:propfind xmlns:D=\"DAV:\"/>"));
			// COPY of the collection: members and their properties, the collection's own too
			Assert.Equal(207, Dav.Run("PROPPATCH", "/docs", SetColor("amber")));
			Assert.Equal(201, Dav.Run("COPY", "/docs", null, "Destination: http://127.0.0.1/copy", "Depth: infinity"));
			Assert.Equal("hello", File.ReadAllText(Path.Combine(Root, "copy", "a.txt")));
			Assert.Equal(207, Dav.Run("PROPFIND", "/copy", FindColor, "Depth: 0"));
			Assert.Contains(">amber</", Dav.Body);
			Assert.Equal(207, Dav.Run("PROPFIND", "/copy/a.txt", FindColor, "Depth: 0"));
			Assert.Contains(">red</", Dav.Body);
			Assert.Equal(412, Dav.Run("COPY", "/docs", null, "Destination: /copy", "Overwrite: F"));
			Assert.Equal(204, Dav.Run("COPY", "/docs/a.txt", null, "Destination: /copy/a.txt"));
			Assert.Equal(409, Dav.Run("COPY", "/docs/a.txt", null, "Destination: /none/a.txt"));
			Assert.Equal(403, Dav.Run("COPY", "/docs", null, "Destination: /docs/inner"));
			Assert.Equal(400, Dav.Run("COPY", "/docs/a.txt"));
			// MOVE: the source goes, its properties and locks with it; a locked source needs its token
			Assert.Equal(201, Dav.Run("MOVE", "/copy/a.txt", null, "Destination: /copy/m.txt"));
			Assert.False(File.Exists(Path.Combine(Root, "copy", "a.txt")));
			Assert.Equal(207, Dav.Run("PROPFIND", "/copy/m.txt", FindColor, "Depth: 0"));
			Assert.Contains(">red</", Dav.Body);
			Assert.Equal(200, Dav.Run("LOCK", "/copy/m.txt", LockInfo("exclusive"), "Depth: 0"));
			string Tok = LastToken();
			Assert.Equal(207, Dav.Run("MOVE", "/copy/m.txt", null, "Destination: /copy/n.txt"));
			Assert.Equal(201, Dav.Run("MOVE", "/copy", null, "Destination: /moved", "If: </copy/m.txt> (<" + Tok + ">)"));
			Assert.False(Directory.Exists(Path.Combine(Root, "copy")));
			Assert.True(File.Exists(Path.Combine(Root, "moved", "m.txt")));
			Assert.Equal(0, Dav.GlobalLockList.Count);
		}

		[Fact]
		public void AclBodyIsHandedToOnSetAclAndItsErrorAnswered()
		{
			Assert.Equal(201, Dav.Run("MKCOL", "/docs"));
			string Acl = "<?xml version=\"1.0\"?><D:acl xmlns:D=\"DAV:\"><D:ace><D:principal><D:href>/p/alice</D:href></D:principal>" +
				"<D:grant><D:privilege><D:write/></D:privilege></D:grant></D:ace><D:ace><D:principal><D:all/></D:principal>" +
				"<D:deny><D:privilege><D:write/></D:privilege></D:deny></D:ace></D:acl>";
			Assert.Equal(405, Dav.Run("ACL", "/docs", Acl));
			Dav.ACLOptions.UseACL = true;
			List<string> Seen = new List<string>();
			SBWebDAVCommon.TSBWebDAVACLError Answer = SBWebDAVCommon.TSBWebDAVACLError.waeNone;
			Dav.ACLOptions.OnSetACL += (object s, string U, SBWebDAVServer.TElWebDAVPrincipal P, SBLists.ArrayList L, ref SBWebDAVCommon.TSBWebDAVACLError Err, ref int Status) =>
			{
				foreach (object o in L)
				{
					SBWebDAVCommon.TElWebDAVACE Ace = (SBWebDAVCommon.TElWebDAVACE)o;
					Seen.Add(U + " " + Ace.PrincipalType + " " + Ace.Value + (Ace.Grant != 0 ? " grant" : "") + (Ace.Deny != 0 ? " deny" : ""));
				}
				Err = Answer;
			};
			Assert.Equal(200, Dav.Run("ACL", "/docs", Acl));
			Assert.Equal(new[] { "/docs wptHref /p/alice grant", "/docs wptAll  deny" }, Seen);
			Answer = SBWebDAVCommon.TSBWebDAVACLError.waeDenyBeforeGrant;
			Assert.Equal(403, Dav.Run("ACL", "/docs", Acl));
			Assert.Contains("<D:deny-before-grant/>", Dav.Body);
			Assert.Equal(400, Dav.Run("ACL", "/docs", "<?xml version=\"1.0\"?><D:propfind xmlns:D=\"DAV:\"/>"));
		}

		[Fact]
		public void PropfindOfInfiniteDepthListsMembersUnderTheRequestUrl()
		{
			Assert.Equal(201, Dav.Run("MKCOL", "/docs"));
			Assert.Equal(201, Dav.Run("MKCOL", "/docs/sub"));
			Assert.Equal(201, Dav.Run("PUT", "/docs/sub/a.txt", "hello"));
			Dav.AllowInfinity = true;
			Assert.Equal(207, Dav.Run("PROPFIND", "/docs", null, "Depth: infinity"));
			Assert.Contains("<A:href>/docs/sub/</A:href>", Dav.Body);
			Assert.Contains("<A:href>/docs/sub/a.txt</A:href>", Dav.Body);
		}

		[Fact]
		public void EncodedDelimitersInAbsoluteUrlsStayPartOfTheName()
		{
			Assert.Equal(201, Dav.Run("MKCOL", "/docs"));
			Assert.Equal(201, Dav.Run("PUT", "http://127.0.0.1/docs/a%23b.txt", "hello"));
			Assert.Equal("hello", File.ReadAllText(Path.Combine(Root, "docs", "a#b.txt")));
			Assert.Equal(201, Dav.Run("COPY", "/docs/a#b.txt", null, "Destination: http://127.0.0.1/docs/c%3Fd.txt"));
			Assert.Equal("hello", File.ReadAllText(Path.Combine(Root, "docs", "c?d.txt")));
		}

		[Fact]
		public void AclWithAnInvertedPrincipalHandsOverThatPrincipal()
		{
			Assert.Equal(201, Dav.Run("MKCOL", "/docs"));
			Dav.ACLOptions.UseACL = true;
			List<string> Seen = new List<string>();
			Dav.ACLOptions.OnSetACL += (object s, string U, SBWebDAVServer.TElWebDAVPrincipal P, SBLists.ArrayList L, ref SBWebDAVCommon.TSBWebDAVACLError Err, ref int Status) =>
			{
				foreach (object o in L)
				{
					SBWebDAVCommon.TElWebDAVACE Ace = (SBWebDAVCommon.TElWebDAVACE)o;
					Seen.Add(Ace.PrincipalType + " " + Ace.Value + " " + Ace.Invert);
				}
			};
			Assert.Equal(200, Dav.Run("ACL", "/docs", "<?xml version=\"1.0\"?><D:acl xmlns:D=\"DAV:\"><D:ace><D:invert><D:principal><D:href>/p/bob</D:href></D:principal></D:invert>" +
				"<D:deny><D:privilege><D:write/></D:privilege></D:deny></D:ace></D:acl>"));
			Assert.Equal(new[] { "wptHref /p/bob True" }, Seen);
		}

		[Fact]
		public void ReportsAreDispatchedByTheirRootElement()
		{
			Assert.Equal(201, Dav.Run("MKCOL", "/docs"));
			Assert.Equal(403, Dav.Run("REPORT", "/docs", "<?xml version=\"1.0\"?><D:expand-property xmlns:D=\"DAV:\"/>"));
			Assert.Contains("supported-report", Dav.Body);
			// principal reports only with access control on
			Assert.Equal(403, Dav.Run("REPORT", "/docs", "<?xml version=\"1.0\"?><D:principal-match xmlns:D=\"DAV:\"><D:self/></D:principal-match>"));
			Assert.Equal(404, Dav.Run("REPORT", "/none", "<?xml version=\"1.0\"?><D:expand-property xmlns:D=\"DAV:\"/>"));
			DateTime S = default(DateTime), E = default(DateTime);
			Assert.True(Dav.FreeBusy("19970308T160000Z/PT8H30M", ref S, ref E));
			Assert.Equal(new DateTime(1997, 3, 8, 16, 0, 0), S);
			Assert.Equal(new DateTime(1997, 3, 9, 0, 30, 0), E);
			Assert.True(Dav.FreeBusy("19970308T160000Z/19970308T170000Z", ref S, ref E));
			Assert.Equal(new DateTime(1997, 3, 8, 17, 0, 0), E);
			Assert.False(Dav.FreeBusy("19970308T160000Z", ref S, ref E));
			Assert.False(Dav.FreeBusy("19970308T160000Z/19970308T150000Z", ref S, ref E));
		}

		[Fact]
		public void CardDavPutStoresTheCheckedCardAndExtendedMkcolSetsProperties()
		{
			Dav.CardDAVOptions.UseCardDAV = true;
			Dav.CardDAVOptions.AddressBookURLs.Add("/book/");
			Dav.Setup(); // the CardDAV properties
			Assert.Equal(201, Dav.Run("MKCOL", "/book"));
			string Card = "BEGIN:VCARD\r\nVERSION:3.0\r\nUID:u-1\r\nFN:Alice Example\r\nN:Example;Alice;;;\r\nEND:VCARD\r\n";
			Assert.Equal(201, Dav.Run("PUT", "/book/alice.vcf", Card, "Content-Type: text/vcard"));
			Assert.Equal(Card, File.ReadAllText(Path.Combine(Root, "book", "alice.vcf")));
			Assert.Equal(415, Dav.Run("PUT", "/book/bob.txt", Card));
			// an extended MKCOL makes an address book and sets the properties it is given (200 each)
			Dav.CardDAVOptions.AllowExtendedMkCol = true;
			string Mk = "<?xml version=\"1.0\"?><D:mkcol xmlns:D=\"DAV:\" xmlns:C=\"urn:ietf:params:xml:ns:carddav\" xmlns:Z=\"urn:z\"><D:set><D:prop>" +
				"<D:resourcetype><D:collection/><C:addressbook/></D:resourcetype><C:addressbook-description>Friends</C:addressbook-description></D:prop></D:set></D:mkcol>";
			Assert.Equal(201, Dav.Run("MKCOL", "/book2", Mk));
			Assert.Contains("addressbook-description", Dav.Body);
			Assert.Contains("HTTP/1.1 200 OK", Dav.Body);
			Assert.Equal(207, Dav.Run("PROPFIND", "/book2", "<?xml version=\"1.0\"?><D:propfind xmlns:D=\"DAV:\" xmlns:C=\"urn:ietf:params:xml:ns:carddav\"><D:prop><C:addressbook-description/></D:prop></D:propfind>", "Depth: 0"));
			Assert.Contains(">Friends</", Dav.Body);
			Dav.CardDAVOptions.MaxResourceSize = 10;
			Assert.Equal(423, Dav.Run("PUT", "/book/carol.vcf", Card, "Content-Type: text/vcard"));
			Assert.Contains("max-resource-size", Dav.Body);
		}

		[Fact]
		public void CardDavQueryWithIsNotDefinedSkipsCardsHavingTheProperty()
		{
			Dav.CardDAVOptions.UseCardDAV = true;
			Dav.CardDAVOptions.AddressBookURLs.Add("/book/");
			Dav.Setup();
			Assert.Equal(201, Dav.Run("MKCOL", "/book"));
			Assert.Equal(201, Dav.Run("PUT", "/book/alice.vcf", "BEGIN:VCARD\r\nVERSION:3.0\r\nUID:u-1\r\nFN:Alice\r\nN:;Alice;;;\r\nEMAIL:alice@example.org\r\nEND:VCARD\r\n", "Content-Type: text/vcard"));
			Assert.Equal(201, Dav.Run("PUT", "/book/bob.vcf", "BEGIN:VCARD\r\nVERSION:3.0\r\nUID:u-2\r\nFN:Bob\r\nN:;Bob;;;\r\nEND:VCARD\r\n", "Content-Type: text/vcard"));
			Assert.Equal(207, Dav.Run("REPORT", "/book", "<?xml version=\"1.0\"?><C:addressbook-query xmlns:D=\"DAV:\" xmlns:C=\"urn:ietf:params:xml:ns:carddav\"><D:prop><D:getetag/></D:prop>" +
				"<C:filter><C:prop-filter name=\"EMAIL\"><C:is-not-defined/></C:prop-filter></C:filter></C:addressbook-query>", "Depth: 1"));
			Assert.Contains("/book/bob.vcf", Dav.Body);
			Assert.DoesNotContain("/book/alice.vcf", Dav.Body);
		}

		[Fact]
		public void AclSavedToXmlKeepsEachAce()
		{
			SBXMLCore.TElXMLDOMDocument Doc = new SBXMLCore.TElXMLDOMDocument();
			Doc.LoadFromStream(new MemoryStream(Encoding.UTF8.GetBytes("<?xml version=\"1.0\"?><D:acl xmlns:D=\"DAV:\"><D:ace><D:principal><D:href>/p/alice</D:href></D:principal>" +
				"<D:grant><D:privilege><D:write/></D:privilege></D:grant></D:ace><D:ace><D:principal><D:all/></D:principal>" +
				"<D:deny><D:privilege><D:write/></D:privilege></D:deny></D:ace></D:acl>")));
			SBWebDAVCommon.TElWebDAVACL Acl = new SBWebDAVCommon.TElWebDAVACL();
			Acl.LoadFromXML(Doc.DocumentElement);
			SBXMLCore.TElXMLDOMDocument Out = new SBXMLCore.TElXMLDOMDocument();
			SBXMLCore.TElXMLDOMElement Root = Out.CreateElementNS("DAV:", "acl");
			Out.AppendChild(Root);
			Acl.SaveToXML(Root);
			// read back, the saved ACL gives the same entries
			SBWebDAVCommon.TElWebDAVACL Back = new SBWebDAVCommon.TElWebDAVACL();
			Back.LoadFromXML(Root);
			Assert.Equal(2, Back.Count);
			Assert.Equal(SBWebDAVCommon.TSBPrincipalType.wptHref, Back[0].PrincipalType);
			Assert.Equal("/p/alice", Back[0].Value);
			Assert.Equal(Acl[0].Grant, Back[0].Grant);
			Assert.NotEqual(0, Back[0].Grant);
			Assert.Equal(SBWebDAVCommon.TSBPrincipalType.wptAll, Back[1].PrincipalType);
			Assert.Equal(Acl[1].Deny, Back[1].Deny);
			Assert.NotEqual(0, Back[1].Deny);
		}

		[Fact]
		public void MemoryPrincipalBackendRefusesATakenDisplayNameWithoutAddingAnything()
		{
			SBWebDAVServer.TElWebDAVPrincipalMemoryBackend Backend = new SBWebDAVServer.TElWebDAVPrincipalMemoryBackend();
			SBWebDAVServer.TElWebDAVInMemoryPrincipal Alice = new SBWebDAVServer.TElWebDAVInMemoryPrincipal { Username = "alice", DisplayName = "Sam" };
			SBWebDAVServer.TElWebDAVInMemoryPrincipal Bob = new SBWebDAVServer.TElWebDAVInMemoryPrincipal { Username = "bob", DisplayName = "Sam" };
			Assert.Equal(0, Backend.AddPrincipal(Alice));
			Assert.Equal(-1, Backend.AddPrincipal(Bob));
			Assert.False(Backend.PrincipalExists("/users/bob/"));
			Assert.Equal(0, Bob.AddressBookHomeSet.Count);
			Assert.False(Backend.RemovePrincipal("/users/bob/"));
			Assert.Same(Alice, Backend.FindPrincipalByName("Sam"));
			SBStringList.TElStringList All = new SBStringList.TElStringList();
			Backend.EnumPrincipals("", All);
			Assert.Equal("/users/alice/", All.Text.Trim());
		}

		[Fact]
		public void DiskResourceStorageReplacesAValueAndKeepsAnEqualsSignAcrossAFlush()
		{
			string Docs = Path.Combine(Root, "www"), Meta = Path.Combine(Root, "meta");
			Directory.CreateDirectory(Docs);
			Directory.CreateDirectory(Meta);
			File.WriteAllText(Path.Combine(Docs, "a.txt"), "hello");
			SBDiskFSAdapter.TElDiskFileSystemAdapter Fs = new SBDiskFSAdapter.TElDiskFileSystemAdapter(), MetaFs = new SBDiskFSAdapter.TElDiskFileSystemAdapter();
			Fs.BasePath = Docs;
			MetaFs.BasePath = Meta;
			SBWebDAVServer.TElWebDAVDiskResourceStorage Store = new SBWebDAVServer.TElWebDAVDiskResourceStorage(Fs, MetaFs);
			Store.Write("/a.txt", "color", "green");
			Store.Write("/a.txt", "color", "a=b");
			Store.Flush();
			// a second storage reads the flushed metadata back
			string Value = null;
			Assert.True(new SBWebDAVServer.TElWebDAVDiskResourceStorage(Fs, MetaFs).Read("/a.txt", "color", ref Value));
			Assert.Equal("a=b", Value);
		}

		[Fact]
		public void SimpleServerConnectionWorksOnTheOwnersRootsUsersAndLocks()
		{
			string Docs = Path.Combine(Root, "www"), Meta = Path.Combine(Root, "meta");
			Directory.CreateDirectory(Docs);
			Directory.CreateDirectory(Meta);
			SBWebDAVServer.TElSimpleWebDAVServer Server = new SBWebDAVServer.TElSimpleWebDAVServer();
			Server.DocumentRoot = Docs;
			Server.MetadataRoot = Meta;
			SBHTTPSServer.TElHTTPSUser User = new SBHTTPSServer.TElHTTPSUser("alice");
			User.Password = "secret";
			Server.Users.AddUser(User);
			int Attempts = 0;
			Server.OnAuthAttempt += (object s, long Id, string U, string P, ref bool Allow) => Attempts++;
			ConnectionProbe Conn = new ConnectionProbe();
			Conn.Start(Server);
			// opening the connection's engine stops at the licence check
			Assert.Throws<SBBaseClasses.EElLicenseError>(() => Conn.OpenEngine());
			Assert.True(Conn.Login("alice", "secret"));
			Assert.False(Conn.Login("alice", "wrong"));
			Assert.Equal(2, Attempts);
			// requests work on the owner's document root; dead properties go to its metadata store
			Assert.Equal(201, Conn.Dav.Run("PUT", "/a.txt", "hello"));
			Assert.Equal("hello", File.ReadAllText(Path.Combine(Docs, "a.txt")));
			Assert.Equal(207, Conn.Dav.Run("PROPPATCH", "/a.txt", SetColor("green")));
			Assert.Equal(207, Conn.Dav.Run("PROPFIND", "/a.txt", FindColor, "Depth: 0"));
			Assert.Contains(">green</", Conn.Dav.Body);
			// and on the owner's lock list, shared by all connections
			Assert.Equal(200, Conn.Dav.Run("LOCK", "/a.txt", LockInfo("exclusive"), "Depth: 0"));
			ConnectionProbe Other = new ConnectionProbe();
			Other.Start(Server);
			Assert.Throws<SBBaseClasses.EElLicenseError>(() => Other.OpenEngine());
			Assert.Equal(423, Other.Dav.Run("LOCK", "/a.txt", LockInfo("exclusive"), "Depth: 0"));
			// listening on 127.0.0.1 needs two distinct roots; accepted sockets are offered to OnAccept
			// (refused here: an accepted connection's engine would stop at the licence check on its
			// worker thread)
			Server.Host = "127.0.0.1";
			Server.Port = 0;
			Server.MetadataRoot = Docs;
			Assert.Throws<SBWebDAVCommon.EElWebDAVServerError>(() => Server.Active = true);
			Server.MetadataRoot = Meta;
			System.Threading.ManualResetEvent Offered = new System.Threading.ManualResetEvent(false);
			Server.OnAccept += delegate (object s, SBSocket.TElSocket Sock, ref bool Accept) { Accept = false; Offered.Set(); };
			Server.Active = true;
			try
			{
				using (System.Net.Sockets.TcpClient C = new System.Net.Sockets.TcpClient())
				{
					C.Connect(System.Net.IPAddress.Loopback, Server.BoundPort);
					Assert.True(Offered.WaitOne(5000));
				}
			}
			finally
			{
				Server.Active = false;
			}
		}
	
		private static SBWebDAVCommon.TElWebDAVACLRestrictions LoadRestrictions(string Inner)
		{
			SBXMLCore.TElXMLDOMDocument Doc = new SBXMLCore.TElXMLDOMDocument();
			Doc.LoadFromStream(new MemoryStream(Encoding.UTF8.GetBytes("<D:acl-restrictions xmlns:D=\"DAV:\"><D:required-principal>" + Inner + "</D:required-principal></D:acl-restrictions>")));
			SBWebDAVCommon.TElWebDAVACLRestrictions R = new SBWebDAVCommon.TElWebDAVACLRestrictions();
			R.LoadFromXML(Doc.DocumentElement);
			return R;
		}

		[Fact]
		public void AclRestrictionsLoadHrefsAndPropertiesInsideRequiredPrincipal()
		{
			SBWebDAVCommon.TElWebDAVACLRestrictions R = LoadRestrictions("<D:href>/users/a/</D:href><D:href>/users/b/</D:href>");
			Assert.Equal(SBWebDAVCommon.TSBPrincipalType.wptHref, R.RequiredPrincipal);
			Assert.Equal("/users/a/\r\n/users/b/", R.Hrefs.Text.Trim());

			R = LoadRestrictions("<D:property><D:owner/></D:property>");
			Assert.Equal(SBWebDAVCommon.TSBPrincipalType.wptPropertyOwner, R.RequiredPrincipal);
			R = LoadRestrictions("<D:property><x:manager xmlns:x=\"urn:x\"/></D:property>");
			Assert.Equal(SBWebDAVCommon.TSBPrincipalType.wptProperty, R.RequiredPrincipal);
			Assert.Equal("urn:x|manager", R.Properties[0].NS + "|" + R.Properties[0].Name);
		}

		[Fact]
		public void MemoryPrincipalBackendAddsAPlainPrincipal()
		{
			SBWebDAVServer.TElWebDAVPrincipalMemoryBackend Backend = new SBWebDAVServer.TElWebDAVPrincipalMemoryBackend();
			SBWebDAVServer.TElWebDAVPrincipal Plain = new SBWebDAVServer.TElWebDAVPrincipal { Username = "carol" };
			Assert.Equal(0, Backend.AddPrincipal(Plain));
			Assert.Equal("/users/carol/", Plain.URL);
			Assert.Same(Plain, Backend.FindPrincipalByName("carol"));
			SBStringList.TElStringList Homes = new SBStringList.TElStringList();
			Assert.False(Backend.GetPrincipalAddressBookHomeSet("/users/carol/", Homes));
		}
}
}
