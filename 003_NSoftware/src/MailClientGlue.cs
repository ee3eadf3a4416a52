// The mail client cores (sbx200f7 SMTP, nsoftware.SecureBlackbox.POP3.sbx200ev POP3, nsoftware.SecureBlackbox.sbx200ce IMAP)
// name the glue's mail objects and lists unqualified.
global using sbx200ia = global::SBUserStorage.sbx200ia;
global using sbx200h8 = global::SBUserStorage.sbx200h8;
global using sbx200ci = global::SBSimpleMessageBlock.sbx200ci;
global using sbx200cg = global::SBSimpleMessageBlock.sbx200cg;

// The mail writer core (sbx200cw) and the mail client cores name the simple message block's address list, address,
// attachment list (SecureBlackbox namespace) unqualified (sbx200h4, the name/value pair, is aliased in OAuthGlue.cs).
global using sbx200cs = global::SecureBlackbox.sbx200cs;
global using sbx200cu = global::SecureBlackbox.sbx200cu;
global using sbx200cr = global::SecureBlackbox.sbx200cr;

/// <summary>
/// The mail client cores' hand-over of a simple TLS client's connection state: after opening they load the client's TLS
/// connection summary into the component's ConnectionInfo (sbx200br); its byte counts are read on demand through the
/// summary's refresh events.
/// </summary>
public static class sbx200ml
{
	public static void a(SBSimpleSSL.TElCustomSimpleSSLClient A_0, sbx200br A_1)
	{
		if (A_0 == null || A_1 == null)
			return;
		A_1.a(A_0.ConnectionInfo);
	}
}

/// <summary>Events of the IMAP client core (nsoftware.SecureBlackbox.sbx200ce), raised on its owner (the Imapclient
/// component) with the shapes of the component's Fire* methods.</summary>
public interface sbx200cd
{
	void FireBeforeAuth();
	void FireCertificateValidate(string A_0, bool[] A_1);
	void FireCommand(string A_0);
	void FireCommandData(string A_0, string A_1);
	void FireCommandReply(string A_0, string A_1);
	void FireCommandReplyData(string A_0, string A_1);
	void FireError(int A_0, string A_1);
	void FireMailboxStatus(string A_0, int A_1, int A_2, int A_3, int A_4, int A_5);
	void FireNotification(string A_0, string A_1);
	void FireProgress(long A_0, long A_1, bool[] A_2);
}
