/*
 * Wraps SBPOP3Client.TElPOP3Client in a component that connects, logs in, lists, downloads,
 * deletes and restores messages. b(address, port) builds a fresh client through a(address, port),
 * opens it, snapshots server capabilities into an sbx200ex, applies credentials and logs in; j()
 * closes and drops the client. k() fills an sbx200ew of sbx200ij entries, and every per-message
 * call takes a position in that list and maps it to the server's own index. Client error, log and
 * progress events are forwarded to the owner only when the owner is an sbx200eu. The settings
 * Authentications, MaxLineLength, RequestUIDs and TempPath are read through cb and written through
 * cc, and the nested oj supplies the type, instance factory and registration for this class.
 */
using System;
using System.IO;
using System.Collections;
using System.Runtime.CompilerServices;
using nsoftware.SecureBlackbox.POP3;
using nsoftware.SecureBlackbox;

namespace nsoftware.SecureBlackbox.POP3 {
/// <summary>
/// csu being null is the not-connected state: h() and b(address, port) test it, and j() and a
/// failed open put a new value back into it.
/// </summary>
public class sbx200ev : sbx200bq {
	/// <summary>
	/// Set only when the owner is an sbx200eu; every event forwarder does nothing while it is null.
	/// </summary>
	protected sbx200eu csk; // protected field
	protected sbx200ch csl; // protected field
	/// <summary>
	/// Positions in this list are what the public per-message methods accept; each entry stores the
	/// server index that is actually sent.
	/// </summary>
	protected sbx200ew csm; // protected field
	/// <summary>
	/// csn keeps the last command text logged, and cso records whether the first reply line to it
	/// has been reported.
	/// </summary>
	protected string csn; // protected field
	protected bool cso; // protected field
	/// <summary>
	/// A value starting with "oauth:" switches login to XOAUTH2 in b(address, port).
	/// </summary>
	protected string csp; // protected field
	protected sbx200ex csq; // protected field
	protected string csr; // protected field
	/// <summary>
	/// Comma-separated, uppercased list of authentication methods in priority order; it is applied
	/// to a client only in g().
	/// </summary>
	protected string i; // protected field
	/// <summary>
	/// Passed to the client as MaxLineLength on each connect; the default is 10000.
	/// </summary>
	protected int css; // protected field
	protected bool cst; // protected field
	/// <summary>
	/// When empty, b(int) parses downloaded messages in memory instead of through a temporary file.
	/// </summary>
	protected string l; // protected field
	protected SBPOP3Client.TElPOP3Client csu; // protected field

	// Protected methods
	protected void f() {
		// Only for ProxyType 3 are the web tunnel's response headers and body copied from the
		// client.
		if (bia.ProxyType == 3) {
			bia.ResponseHeaders = csu.WebTunnelResponseHeaders.Text;
			bia.ResponseBody = csu.WebTunnelResponseBody;
		}
		sbx200ml.a(csu, bii);
	}

	/// <summary>
	/// Clears all authorization flags and SASL mechanisms, then enables each entry of i with
	/// priority count - index, so earlier entries rank higher. Example: "APOP,USER,CRAM-MD5" gives
	/// APOP 3, USER 2 and CRAM-MD5 1. The exact-case comparisons rely on a(string) having
	/// uppercased the list.
	/// </summary>
	protected void g() {
		if (csu == null) {
			return;
		}
		csu.set_Authorization(1, false);
		csu.set_Authorization(2, false);
		csu.set_Authorization(4, false);
		csu.ClearSASLMechanisms();
		string[] methods = SBStrUtils.__Global.StringSplit(i, ',');
		int count = (methods != null ? methods.Length : 0);
		for (int index = 0; index < count; index++) {
			var method = methods[index];
			if (SBStrUtils.__Global.StringEquals(method, "USER")) {
				csu.set_Authorization(1, true);
				csu.set_AuthorizationPriorities(1, count - index);
			}
			else if (SBStrUtils.__Global.StringEquals(method, "APOP")) {
				csu.set_Authorization(2, true);
				csu.set_AuthorizationPriorities(2, count - index);
			}
			else {
				// Authorization 4 is enabled once, taking the priority of the first listed SASL
				// name; later SASL names only set their own mechanism priority.
				if (!csu.get_Authorization(4)) {
					csu.set_Authorization(4, true);
					csu.set_AuthorizationPriorities(4, count - index);
				}
				csu[method] = true;
				csu.set_SASLMechanismPriorities(method, count - index);
			}
		}
	}

	/// <summary>
	/// Resets csl, capabilities and the message list, then builds and configures a new client
	/// before it is opened. g() and ds() run last, after address, port, line length and SSL
	/// settings are in place.
	/// </summary>
	protected void a(string address, int port) {
		 sbx200ev self = this;
		object disposable = csl;
		sbx200jo.a(ref disposable);
		csl = (sbx200ch)disposable;
		csq.c();
		csm.Clear();
		csu = new SBPOP3Client.TElPOP3Client();
		base.b((SBSimpleSSL.TElCustomSimpleSSLClient)(csu));
		csu.OnError += new SBUtils.TSBErrorEvent(this.a);
		csu.OnLog += new SBPOP3Client.TSBPOP3LogEvent(this.a);
		csu.OnProgress += new SBTypes.TSBProgressEvent(this.a);
		csu.Address = address;
		csu.AutoCAPA = SBPOP3Client.TSBPOP3AutoCAPAMode.capaBoth;
		csu.MaxLineLength = css;
		csu.Port = port;
		base.a((SBSimpleSSL.TElCustomSimpleSSLClient)(csu));
		// TLSMode 0 and 1 both disable SSL, 2 selects explicit and 3 implicit; any other value
		// leaves UseSSL as the new client set it.
		switch (bic.TLSMode) {
			case 0:
			case 1: {
				csu.UseSSL = false;
				break;
			}
			case 2: {
				csu.UseSSL = true;
				csu.SSLMode = SBSSLCommon.TSBSSLMode.smExplicit;
				break;
			}
			case 3: {
				csu.UseSSL = true;
				csu.SSLMode = SBSSLCommon.TSBSSLMode.smImplicit;
				break;
			}
		}
		self.g();
		self.ds();
	}

	/// <summary>
	/// Called first by methods that need a live client; with none it calls sbx200jo.b with code
	/// 1048579.
	/// </summary>
	protected void h() {
		if (csu == null) {
			sbx200jo.b(1048579, "The client is not connected");
		}
	}

	/// <summary>
	/// The accept array is passed through unchanged so the owner's handler can set its element.
	/// </summary>
	protected override void ae(string certificate, bool[] accept) {
		if (csk != null) {
			csk.FireCertificateValidate(certificate, accept);
		}
	}

	protected override void af(string operationId, string hashAlgorithm, string pars, string data, string[] signedData) {
		if (csk != null) {
			csk.FireExternalSign(operationId, hashAlgorithm, pars, data, signedData);
		}
	}

	/// <summary>
	/// Hooked to bii.OnRefreshBytesSent in the constructor; it yields 0 when no client exists.
	/// </summary>
	protected long a(object sender) {
		return (csu == null) ? 0 : csu.TotalBytesSent;
	}

	protected long b(object sender) {
		return (csu == null) ? 0 : csu.TotalBytesReceived;
	}

	/// <summary>
	/// The ref flag is carried through a one-element array for FireProgress and copied back, so a
	/// handler setting it can stop the transfer.
	/// </summary>
	protected void a(object sender, long position, long total, ref bool abort) {
		if (csk == null) {
			return;
		}
		bool[] abortHolder = sbx200jo.b(abort);
		csk.FireProgress(position, total, abortHolder);
		abort = sbx200jo.a(abortHolder);
	}

	/// <summary>
	/// fatal and remote are not passed on, and the description is always empty.
	/// </summary>
	protected void a(object sender, int errorCode, bool fatal, bool remote) {
		if (csk != null) {
			csk.FireError(errorCode, "");
		}
	}

	/// <summary>
	/// Turns log lines into three events. The default direction marks an outgoing command, which is
	/// stored and resets cso; the next line fires FireCommandReply and later lines fire
	/// FireCommandReplyData, each paired with the stored command. Example: "LIST", "+OK 2", "1 120"
	/// give Command, CommandReply and CommandReplyData.
	/// </summary>
	protected void a(object sender, SBPOP3Client.TSBPOP3LogDirection logDirection, string logText) {
		if (csk == null) {
			return;
		}
		if (logDirection == default(SBPOP3Client.TSBPOP3LogDirection)) {
			csn = logText;
			cso = false;
			csk.FireCommand(logText);
		}
		else if (!cso) {
			cso = true;
			csk.FireCommandReply(csn, logText);
		}
		else {
			csk.FireCommandReplyData(csn, logText);
		}
	}

	/// <summary>
	/// Validates and normalizes an authentication list: entries are trimmed and split on commas,
	/// empty entries skipped, and the rest uppercased and rejoined. Example: " user, cram-md5 ,"
	/// becomes "USER,CRAM-MD5". Names other than APOP and USER must produce a client from
	/// CreateSASLClient, which is then handed to sbx200jo.a; a list with no usable entry reports
	/// code 1048577.
	/// </summary>
	protected string a(string value) {
		value = SBStrUtils.__Global.StringTrim(value);
		if (sbx200jo.y(value)) {
			sbx200jo.b(1048577, "No authentication method(s) specified");
		}
		string[] methods = SBStrUtils.__Global.StringSplit(value, ',', true);
		string result = sbx200jo.i();
		for (int index = 0; index < (methods != null ? methods.Length : 0); index++) {
			value = SBStrUtils.__Global.StringTrim(methods[index]);
			if (sbx200jo.y(value)) {
				continue;
			}
			if (!SBStrUtils.__Global.StringEqualsIgnoreCase(value, "APOP") && !SBStrUtils.__Global.StringEqualsIgnoreCase(value, "USER")) {
				var sasl = SBSASL.__Global.CreateSASLClient(value);
				if (sasl == null) {
					sbx200jo.a(1048577, "The following authentication method is not supported: {0}", new object[] { value });
				}
				object disposable = sasl;
				sbx200jo.a(ref disposable);
				sasl = (SBSASL.TElSASLClient)disposable;
			}
			if (sbx200jo.y(result)) {
				result = SBStrUtils.__Global.StringToUpper(value);
			}
			else {
				result = result + "," + SBStrUtils.__Global.StringToUpper(value);
			}
		}
		if (sbx200jo.y(result)) {
			sbx200jo.b(1048577, "No authentication method(s) specified");
		}
		return result;
	}

	/// <summary>
	/// Names are matched ignoring case; anything other than the four settings here goes to the base
	/// class.
	/// </summary>
	protected override string cb(string cmdName) {
		string result = null;
		if (SBStrUtils.__Global.StringEqualsIgnoreCase(cmdName, "Authentications")) {
			result = i;
		}
		else if (SBStrUtils.__Global.StringEqualsIgnoreCase(cmdName, "MaxLineLength")) {
			result = sbx200ev.oj.a.a((long)css);
		}
		else if (SBStrUtils.__Global.StringEqualsIgnoreCase(cmdName, "RequestUIDs")) {
			result = sbx200ev.oj.a.a(cst);
		}
		else if (SBStrUtils.__Global.StringEqualsIgnoreCase(cmdName, "TempPath")) {
			result = sbx200ev.oj.a.a(l);
		}
		else {
			result = base.cb(cmdName);
		}
		return result;
	}

	protected override void cc(string cmdName, string cmdValue) {
		 sbx200ev self = this;
		// The value is checked by a(string) before it is stored, and a new list only takes effect
		// on the next connect, when g() runs.
		if (SBStrUtils.__Global.StringEqualsIgnoreCase(cmdName, "Authentications")) {
			i = self.a(cmdValue);
		}
		else if (SBStrUtils.__Global.StringEqualsIgnoreCase(cmdName, "MaxLineLength")) {
			css = sbx200ev.oj.a.a(cmdValue, css);
		}
		else if (SBStrUtils.__Global.StringEqualsIgnoreCase(cmdName, "RequestUIDs")) {
			cst = sbx200ev.oj.a.a(cmdValue, cst);
		}
		else if (SBStrUtils.__Global.StringEqualsIgnoreCase(cmdName, "TempPath")) {
			l = sbx200ev.oj.a.b(cmdValue);
		}
		else {
			base.cc(cmdName, cmdValue);
		}
	}

	/// <summary>
	/// The owner is kept in csk only if it is an sbx200eu; the byte counters of bii are wired to
	/// a(object) and b(object).
	/// </summary>
	public sbx200ev(object owner, object container) : base(owner, container) {
		if (owner is sbx200eu) {
			csk = ((sbx200eu)(owner));
		}
		csu = null;
		csl = null;
		csm = new sbx200ew();
		csn = sbx200jo.i();
		cso = false;
		csp = sbx200jo.i();
		csq = new sbx200ex();
		csr = sbx200jo.i();
		i = "APOP,USER,DIGEST-MD5,CRAM-MD5,NTLM";
		css = 10000;
		cst = false;
		l = sbx200jo.i();
		bii.OnRefreshBytesSent += new sbx200mk(this.a);
		bii.OnRefreshBytesReceived += new sbx200mk(this.b);
	}

	/// <summary>
	/// Closes first; the finally block still handles csq, csl and csm and calls base.cj if closing
	/// throws.
	/// </summary>
	public override void cj() {
		 sbx200ev self = this;
		try {
			self.j();
		}
		finally {
			object disposable = csq;
			sbx200jo.a(ref disposable);
			csq = (sbx200ex)disposable;
			disposable = csl;
			sbx200jo.a(ref disposable);
			csl = (sbx200ch)disposable;
			disposable = csm;
			sbx200jo.a(ref disposable);
			csm = (sbx200ew)disposable;
			base.cj();
		}
	}

	public static void e() {
		b((sbx200t.lj)sbx200ev.oj.a);
	}

	public static void c() {
		a((sbx200t.lj)sbx200ev.oj.a);
	}

	/// <summary>
	/// Connect sequence: both the address and the not-connected state are checked, then the client
	/// is built, opened, captured into csq, given credentials and logged in. If Open throws, dr()
	/// runs and the client is handed to sbx200jo.a before the exception goes to sbx200ki.a; a
	/// failed Login leaves csu in place.
	/// </summary>
	public void b(string address, int port) {
		 sbx200ev self = this;
		if (sbx200jo.y(address)) {
			sbx200jo.b(1048577, "No address specified");
		}
		if (csu != null) {
			sbx200jo.b(1048579, "The component is already connected");
		}
		self.a(address, port);
		self.a(0, "POP3Client.BeforeConnect.Client", (object)csu);
		try {
			csu.Open();
		}
		catch (Exception ex) {
			self.dr();
			object disposable = csu;
			sbx200jo.a(ref disposable);
			csu = (SBPOP3Client.TElPOP3Client)disposable;
			sbx200ki.a(ex);
		}
		self.f();
		csq.a(csu);
		self.a(0, "POP3Client.AfterConnect.Client", (object)csu);
		csu.Username = csr;
		// With the "oauth:" prefix, USER and APOP are disabled and XOAUTH2 becomes the only SASL
		// mechanism; the password is the text from sbx200jo.k() + 6 on, six being the prefix
		// length.
		if (!SBStrUtils.__Global.StringStartsWith(csp, "oauth:", true)) {
			csu.Password = csp;
		}
		else {
			csu.set_Authorization(1, false);
			csu.set_Authorization(2, false);
			csu.set_Authorization(4, true);
			csu.ClearSASLMechanisms();
			csu["XOAUTH2"] = true;
			csu.Password = SBStrUtils.__Global.StringSubstring(csp, sbx200jo.k() + 6);
		}
		if (csk != null) {
			csk.FireBeforeAuth();
		}
		try {
			self.a(0, "POP3Client.BeforeLogin.Client", (object)csu);
			csu.Login();
		}
		catch (Exception ex) {
			sbx200ki.a(ex);
		}
		// Capabilities are read again after login so csq reflects the server's state once
		// authenticated.
		csq.a(csu);
		self.a(0, "POP3Client.AfterLogin.Client", (object)csu);
	}

	/// <summary>
	/// Deleting removes the list entry too, so later entries move down one: deleting position 0 of
	/// three makes the former position 1 the new 0.
	/// </summary>
	public void a(int messageIndex) {
		 sbx200ev self = this;
		self.h();
		int serverIndex = csm[messageIndex].Index;
		csu.DeleteMessage(serverIndex);
		csm.RemoveAt(messageIndex);
	}

	/// <summary>
	/// Does nothing when not connected; capabilities and the list are reset before Close(false),
	/// and csu is handed to sbx200jo.a in finally whether or not closing fails.
	/// </summary>
	public void j() {
		 sbx200ev self = this;
		if (csu == null) {
			return;
		}
		csq.c();
		csm.Clear();
		try {
			big.Clear();
			csu.Close(false);
		}
		catch (Exception ex) {
			sbx200ki.a(ex);
		}
		finally {
			self.dr();
			object disposable = csu;
			sbx200jo.a(ref disposable);
			csu = (SBPOP3Client.TElPOP3Client)disposable;
		}
	}

	/// <summary>
	/// The list is cleared before h(), so it is empty even when not connected. UIDs are fetched
	/// only when RequestUIDs is set and the server supports UIDL, and the ID at position n is
	/// stored on list entry n.
	/// </summary>
	public void k() {
		 sbx200ev self = this;
		SBPOP3Client.TSBPOP3MessageSize[] arr = null;
		SBPOP3Client.TSBPOP3MessageID[] arr2 = null;
		csm.Clear();
		self.h();
		try {
			csu.GetMessageList(ref arr);
		}
		catch (Exception ex) {
			sbx200ki.a(ex);
		}
		if (arr != null) {
			for (int index = 0; index < arr.Length; index++) {
				sbx200ij item = new sbx200ij();
				item.Index = arr[index].Index;
				item.Size = arr[index].Size;
				csm.d((object)item);
			}
		}
		if (cst && csu.ExtUIDLSupported) {
			csu.GetMessageIDList(ref arr2);
			if (arr2 != null) {
				for (int index = 0; index < arr2.Length; index++) {
					csm.a(index).UID = arr2[index].ID;
				}
			}
		}
	}

	public void m() {
		 sbx200ev self = this;
		self.h();
		csu.Ping();
	}

	/// <summary>
	/// sbx200n exceptions pass through unchanged; any other failure, including opening the file,
	/// goes to sbx200ki.a.
	/// </summary>
	public void a(int messageIndex, string fileName) {
		 sbx200ev self = this;
		self.h();
		try {
			Stream stream = sbx200ki.d(fileName);
			try {
				csu.ReceiveMessage(csm[messageIndex].Index, stream);
			}
			finally {
				object disposable = stream;
				sbx200jo.a(ref disposable);
				stream = (Stream)disposable;
			}
		}
		catch (sbx200n) {
			throw;
		}
		catch (Exception ex) {
			sbx200ki.a(ex);
		}
	}

	/// <summary>
	/// Downloads a message and loads its parse result into Message, resetting csl first. With
	/// TempPath set, the data goes to a GUID-named file in that directory, which sbx200jo.l removes
	/// in finally; otherwise a memory stream is rewound before parsing.
	/// </summary>
	public void b(int messageIndex) {
		 sbx200ev self = this;
		object disposable = csl;
		sbx200jo.a(ref disposable);
		csl = (sbx200ch)disposable;
		self.h();
		if (!sbx200jo.y(l)) {
			string tempFile = SBStrUtils.__Global.PathConcatenate(l, SBUtils.__Global.GenerateGUID());
			try {
				self.a(messageIndex, tempFile);
				sbx200cq parser = new sbx200cq(null, null);
				try {
					parser.b(tempFile);
					self.a(parser.Message);
				}
				finally {
					disposable = parser;
					sbx200jo.a(ref disposable);
					parser = (sbx200cq)disposable;
				}
			}
			finally {
				sbx200jo.l(tempFile);
			}
		}
		else {
			Stream stream = new MemoryStream();
			try {
				self.a(messageIndex, stream);
				SBStreams.__Global.StreamRewind(stream);
				sbx200cq parser = new sbx200cq(null, null);
				try {
					parser.b(stream);
					self.a(parser.Message);
				}
				finally {
					disposable = parser;
					sbx200jo.a(ref disposable);
					parser = (sbx200cq)disposable;
				}
			}
			finally {
				disposable = stream;
				sbx200jo.a(ref disposable);
				stream = (Stream)disposable;
			}
		}
	}

	/// <summary>
	/// The caller's stream is written from its current position, and this method does not release
	/// it.
	/// </summary>
	public void a(int messageIndex, Stream stream) {
		 sbx200ev self = this;
		self.h();
		try {
			csu.ReceiveMessage(csm[messageIndex].Index, stream);
		}
		catch (Exception ex) {
			sbx200ki.a(ex);
		}
	}

	/// <summary>
	/// Returns null when a failure reported through sbx200ki.a does not throw.
	/// </summary>
	public byte[] c(int messageIndex) {
		 sbx200ev self = this;
		byte[] result = null;
		self.h();
		try {
			Stream ms = new MemoryStream();
			try {
				csu.ReceiveMessage(csm[messageIndex].Index, ms);
				result = sbx200ki.b(ms);
			}
			finally {
				object disposable = ms;
				sbx200jo.a(ref disposable);
				ms = (Stream)disposable;
			}
		}
		catch (sbx200n) {
			throw;
		}
		catch (Exception ex) {
			sbx200ki.a(ex);
		}
		return result;
	}

	/// <summary>
	/// The list is rebuilt after Undelete because deleted entries were removed from it.
	/// </summary>
	public void n() {
		 sbx200ev self = this;
		self.h();
		csu.Undelete();
		self.k();
	}

	public sbx200ch o() {
		return csl;
	}

	public sbx200ew p() {
		return csm;
	}

	public string r() {
		return csp;
	}

	public sbx200ex s() {
		return csq;
	}

	public string t() {
		return csr;
	}

	/// <summary>
	/// Assigning the current object is ignored and null resets csl; otherwise csl is created if
	/// needed and given value's contents through j, so the caller's object is not kept.
	/// </summary>
	public void a(sbx200ch value) {
		if ((object)value == (object)csl) {
			return;
		}
		if (value == null) {
			object disposable = csl;
			sbx200jo.a(ref disposable);
			csl = (sbx200ch)disposable;
		}
		else {
			if (csl == null) {
				csl = new sbx200ch();
			}
			csl.j((sbx200hl)(value));
		}
	}

	/// <summary>
	/// The value is stored and, when connected, pushed to the live client at once.
	/// </summary>
	public void b(string value) {
		csp = value;
		if (csu != null) {
			csu.Password = value;
		}
	}

	/// <summary>
	/// Like the password setter, this updates the live client too when one exists.
	/// </summary>
	public void c(string value) {
		csr = value;
		if (csu != null) {
			csu.Username = value;
		}
	}

	// Public properties
	public sbx200ch Message {
		get {
			sbx200ev self = this;
			return self.o();
		}
		set {
			sbx200ev self = this;
			self.a(value);
		}
	}

	public sbx200ew Messages {
		get {
			sbx200ev self = this;
			return self.p();
		}
	}

	public string Password {
		get {
			sbx200ev self = this;
			return self.r();
		}
		set {
			sbx200ev self = this;
			self.b(value);
		}
	}

	public sbx200ex ServerInfo {
		get {
			sbx200ev self = this;
			return self.s();
		}
	}

	public string Username {
		get {
			sbx200ev self = this;
			return self.t();
		}
		set {
			sbx200ev self = this;
			self.c(value);
		}
	}

	public override sbx200t.lj cd() {
		return sbx200ev.oj.a;
	}

	// Public static methods
	public static void b(sbx200t.lj registration) {
		sbx200bq.b(registration);
	}

	public static void a(sbx200t.lj registration) {
		sbx200bq.a(registration);
	}

	// Public nested class
	public class oj : sbx200bq.ml {
		// Public static fields
		public static readonly sbx200ev.oj a = new sbx200ev.oj();

		// Protected constructor
		protected oj() {
		}

		// Public methods
		public override Type ce() {
			return typeof(sbx200ev);
		}

		/// <summary>
		/// Used as the instance factory for this class, passing owner and container to the
		/// constructor.
		/// </summary>
		public override object cf(object owner, object container) {
			return new sbx200ev(owner, container);
		}

		public override void cg() {
			sbx200ev.b((sbx200t.lj)(this));
		}

		public override void ch() {
			sbx200ev.a((sbx200t.lj)(this));
		}
	}
}
/// <summary>
/// Typed message list; a(index) converts with "as", so an item of another type yields null, and a()
/// and b() create an empty list and a new sbx200ij.
/// </summary>
public class sbx200ew : sbx200jp, IList {
	// Protected internal methods
	protected internal sbx200ij a(int index) {
		 sbx200ew self = this;
		sbx200ij result = self.j(index) as sbx200ij;
		return result;
	}

	// Public methods
	public override sbx200jp a() {
		sbx200jp result = new sbx200ew();
		return result;
	}

	public override sbx200hl b() {
		return new sbx200ij();
	}

	// Public constructor
	public sbx200ew() {
	}

	// Public methods
	public override void cj() {
		base.cj();
	}

	// Public indexed properties
	[IndexerName("Messages")]
	public sbx200ij this[int index] {
		get {
			sbx200ew self = this;
			return self.a(index);
		}
	}
}
/// <summary>
/// Snapshot of server capabilities; every field is reset by c() and refilled only from a client in
/// a(client) or from another sbx200ex in j(source).
/// </summary>
public class sbx200ex : sbx200hl {
	// Protected internal fields
	protected internal bool csv; // protected internal field
	protected internal bool b; // protected internal field
	protected internal int csw; // protected internal field
	protected internal bool d; // protected internal field
	protected internal bool csx; // protected internal field
	protected internal int csy; // protected internal field
	protected internal bool csz; // protected internal field
	protected internal bool cta; // protected internal field
	protected internal bool ctb; // protected internal field
	protected internal string ctc; // protected internal field
	protected internal bool ctd; // protected internal field
	protected internal bool l; // protected internal field
	protected internal bool cte; // protected internal field

	// Protected internal methods
	protected internal void c() {
		csv = false;
		b = false;
		// After a reset ExpirationPeriod reads -1, while LoginDelay reads 0.
		csw = -1;
		d = false;
		csx = false;
		csy = 0;
		csz = false;
		cta = false;
		ctb = false;
		ctc = sbx200jo.i();
		ctd = false;
		l = false;
		cte = false;
	}

	protected internal void a(SBPOP3Client.TElPOP3Client client) {
		 sbx200ex self = this;
		self.c();
		if (client == null) {
			return;
		}
		// b is set before the other fields are read, so Available is true for any snapshot taken
		// from a non-null client.
		b = true;
		csv = client.ExtAPOPSupported;
		csw = client.ExtExpire;
		d = client.ExtEXPIRESupported;
		csx = client.ExtIMPLEMENTATIONSupported;
		csy = client.ExtLoginDelay;
		csz = client.ExtLOGIN_DELAYSupported;
		cta = client.ExtRESP_CODESSupported;
		ctb = client.ExtSASLSupported;
		ctc = client.ExtImplementation;
		ctd = client.ExtTOPSupported;
		l = client.ExtUIDLSupported;
		cte = client.ExtUSERSupported;
	}

	// Public methods
	public override void j(sbx200hl source) {
		 // A null source resets every field; a source of another type leads to sbx200jo.c() before
		 // any field is copied.
		 sbx200ex self = this;
		if (source == null) {
			self.c();
			return;
		}
		if (!((source) is sbx200ex)) {
			sbx200jo.c();
		}
		base.j(source);
		csv = ((source as sbx200ex)).csv;
		b = ((source as sbx200ex)).b;
		csw = ((source as sbx200ex)).csw;
		d = ((source as sbx200ex)).d;
		csx = ((source as sbx200ex)).csx;
		csy = ((source as sbx200ex)).csy;
		csz = ((source as sbx200ex)).csz;
		cta = ((source as sbx200ex)).cta;
		ctb = ((source as sbx200ex)).ctb;
		ctc = ((source as sbx200ex)).ctc;
		ctd = ((source as sbx200ex)).ctd;
		l = ((source as sbx200ex)).l;
		cte = ((source as sbx200ex)).cte;
	}

	public override sbx200hl i() {
		return new sbx200ex();
	}

	// Public constructor
	public sbx200ex() {
		 sbx200ex self = this;
		self.c();
	}

	// Public methods
	public override void cj() {
		base.cj();
	}

	public bool e() {
		return csv;
	}

	public bool f() {
		return b;
	}

	public int g() {
		return csw;
	}

	public bool h() {
		return d;
	}

	public bool j() {
		return csx;
	}

	public int k() {
		return csy;
	}

	public bool m() {
		return csz;
	}

	public bool n() {
		return cta;
	}

	public bool o() {
		return ctb;
	}

	public string p() {
		return ctc;
	}

	public bool r() {
		return ctd;
	}

	public bool s() {
		return l;
	}

	public bool t() {
		return cte;
	}

	// Public properties
	public bool ApopSupported {
		get {
			sbx200ex self = this;
			return self.e();
		}
	}

	public bool Available {
		get {
			sbx200ex self = this;
			return self.f();
		}
	}

	public int ExpirationPeriod {
		get {
			sbx200ex self = this;
			return self.g();
		}
	}

	public bool ExpireSupported {
		get {
			sbx200ex self = this;
			return self.h();
		}
	}

	public bool ImplementationSupported {
		get {
			sbx200ex self = this;
			return self.j();
		}
	}

	public int LoginDelay {
		get {
			sbx200ex self = this;
			return self.k();
		}
	}

	public bool LoginDelaySupported {
		get {
			sbx200ex self = this;
			return self.m();
		}
	}

	public bool RespCodesSupported {
		get {
			sbx200ex self = this;
			return self.n();
		}
	}

	public bool SaslSupported {
		get {
			sbx200ex self = this;
			return self.o();
		}
	}

	public bool TopSupported {
		get {
			sbx200ex self = this;
			return self.r();
		}
	}

	public bool UidlSupported {
		get {
			sbx200ex self = this;
			return self.s();
		}
	}

	public bool UserSupported {
		get {
			sbx200ex self = this;
			return self.t();
		}
	}
}
}
