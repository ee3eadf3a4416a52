// The Imapclient component names its core and the core's objects by readable names: the core is the glue's IMAP client
// (nsoftware.SecureBlackbox.sbx200ce, on the TLS client core base sbx200bq), its event interface sbx200cd.
global using ImapClientCore = global::nsoftware.SecureBlackbox.sbx200ce;
global using IImapClientCallbacks = global::sbx200cd;
global using ICoreEventSink = global::nsoftware.SecureBlackbox.sbx200p;
global using TlsClientCore = global::nsoftware.SecureBlackbox.sbx200bq;
global using CoreCRLList = global::NSoftware.SecureBlackbox.LightChange.sbx200ac;
global using CoreOCSPResponseList = global::NSoftware.SecureBlackbox.LightChange.sbx200ad;
global using CoreConnectionInfo = global::ConnectionInfo;
global using CoreProxySettings = global::NSoftware.SecureBlackbox.LightChange.sbx200ae;
global using CoreSocketSettings = global::NSoftware.SecureBlackbox.LightChange.sbx200af;
global using CoreTLSSettings = global::NSoftware.SecureBlackbox.LightChange.sbx200ag;
global using CoreMailMessage = global::SBSimpleMessageBlock.sbx200ch;
global using CoreIMAPMailboxStatus = global::SBSimpleMessageBlock.sbx200cf;
global using CoreIMAPServerInfo = global::SBSimpleMessageBlock.sbx200cj;

namespace nsoftware.SecureBlackbox
{
	/// <summary>The licence set-up names Imapclient calls (the library's own processing, as RuntimeLicenseStore).</summary>
	public static class LicenseContext
	{
		public static void Initialize()
		{
			sbx200f.a();
		}

		public static void SetRuntimeLicense(string runtimeKey)
		{
			sbx200f.a(runtimeKey);
		}
	}

	/// <summary>The TLS client core base's settings under the readable names the mail components call.</summary>
	internal static class TlsClientCoreNames
	{
		public static sbx200u GetTrustedCertificates(this sbx200bq c) { return c.dt(); }
		public static void SetTrustedCertificates(this sbx200bq c, sbx200u v) { c.a(v); }
		public static sbx200u GetKnownCertificates(this sbx200bq c) { return c.du(); }
		public static void SetKnownCertificates(this sbx200bq c, sbx200u v) { c.b(v); }
		public static sbx200u GetBlockedCertificates(this sbx200bq c) { return c.dv(); }
		public static void SetBlockedCertificates(this sbx200bq c, sbx200u v) { c.c(v); }
		public static global::NSoftware.SecureBlackbox.LightChange.sbx200ac GetKnownCRLs(this sbx200bq c) { return c.dw(); }
		public static void SetKnownCRLs(this sbx200bq c, global::NSoftware.SecureBlackbox.LightChange.sbx200ac v) { c.a(v); }
		public static sbx200ad GetKnownOCSPs(this sbx200bq c) { return c.dx(); }
		public static void SetKnownOCSPs(this sbx200bq c, sbx200ad v) { c.a(v); }
		public static sbx200u GetClientChain(this sbx200bq c) { return c.dy(); }
		public static void SetClientChain(this sbx200bq c, sbx200u v) { c.d(v); }
		public static sbx200u GetServerChain(this sbx200bq c) { return c.dz(); }
		public static sbx200ae GetProxy(this sbx200bq c) { return c.d0(); }
		public static sbx200af GetSocketSettings(this sbx200bq c) { return c.d1(); }
		public static sbx200ag GetTLSSettings(this sbx200bq c) { return c.d2(); }
		public static global::ConnectionInfo GetConnectionInfo(this sbx200bq c) { return c.d3(); }
	}

	/// <summary>The IMAP client core's operations and state under the names Imapclient calls.</summary>
	internal static class ImapClientCoreNames
	{
		public static void CloseMailbox(this sbx200ce c) { c.m(); }
		public static void Connect(this sbx200ce c, string address, int port) { c.b(address, port); }
		public static void CopyMessage(this sbx200ce c, int uid, string mailboxName) { c.a(uid, mailboxName); }
		public static void CreateMailbox(this sbx200ce c, string name) { c.g(name); }
		public static void DeleteMailbox(this sbx200ce c, string name) { c.h(name); }
		public static void Disconnect(this sbx200ce c) { c.n(); }
		public static void ExamineMailbox(this sbx200ce c, string name) { c.i(name); }
		public static void GetMailboxStatus(this sbx200ce c, string name) { c.j(name); }
		public static void ListAllMessages(this sbx200ce c) { c.o(); }
		public static void ListDeletedMessages(this sbx200ce c) { c.p(); }
		public static void ListMailboxes(this sbx200ce c) { c.r(); }
		public static void ListNewMessages(this sbx200ce c) { c.s(); }
		public static void ListRecentMessages(this sbx200ce c) { c.t(); }
		public static void ListUnseenMessages(this sbx200ce c) { c.u(); }
		public static void MarkMessageDeleted(this sbx200ce c, int uid) { c.c(uid); }
		public static void MarkMessageSeen(this sbx200ce c, int uid) { c.d(uid); }
		public static void Ping(this sbx200ce c) { c.v(); }
		public static void PostBytes(this sbx200ce c, byte[] bytes, int flags, string internalDate) { c.a(bytes, flags, internalDate); }
		public static void PostFile(this sbx200ce c, string fileName, int flags, string internalDate) { c.a(fileName, flags, internalDate); }
		public static void PostMessage(this sbx200ce c, int flags, string internalDate) { c.b(flags, internalDate); }
		public static void PostStream(this sbx200ce c, System.IO.Stream stream, int flags, string internalDate) { c.a(stream, flags, internalDate); }
		public static void PurgeMessages(this sbx200ce c) { c.w(); }
		public static byte[] ReceiveBytes(this sbx200ce c, int uid) { return c.e(uid); }
		public static void ReceiveFile(this sbx200ce c, int uid, string fileName) { c.c(uid, fileName); }
		public static void ReceiveMessage(this sbx200ce c, int uid) { c.f(uid); }
		public static void ReceiveStream(this sbx200ce c, int uid, System.IO.Stream stream) { c.a(uid, stream); }
		public static void RefreshMailbox(this sbx200ce c) { c.x(); }
		public static void RenameMailbox(this sbx200ce c, string name, string newName) { c.c(name, newName); }
		public static void SelectMailbox(this sbx200ce c, string name) { c.k(name); }
		public static void UpdateMessage(this sbx200ce c, int uid, int flagsToSet, int flagsToClear) { c.a(uid, flagsToSet, flagsToClear); }
		public static SBSimpleMessageBlock.sbx200cf GetCurrentMailbox(this sbx200ce c) { return c.y(); }
		public static SBSimpleMessageBlock.sbx200cg GetMailboxes(this sbx200ce c) { return c.z(); }
		public static SBSimpleMessageBlock.sbx200ch GetMessage(this sbx200ce c) { return c.aa(); }
		public static void SetMessage(this sbx200ce c, SBSimpleMessageBlock.sbx200ch value) { c.a(value); }
		public static SBSimpleMessageBlock.sbx200ci GetMessages(this sbx200ce c) { return c.ab(); }
		public static string GetPassword(this sbx200ce c) { return c.ac(); }
		public static void SetPassword(this sbx200ce c, string value) { c.l(value); }
		public static SBSimpleMessageBlock.sbx200cj GetServerInfo(this sbx200ce c) { return c.ad(); }
		public static string GetUsername(this sbx200ce c) { return c.ae(); }
		public static void SetUsername(this sbx200ce c, string value) { c.m(value); }
	}
}
