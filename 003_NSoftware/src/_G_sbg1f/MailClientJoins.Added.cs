// The mail client cores (sbx200f7 SMTP, nsoftware.SecureBlackbox.POP3.sbx200ev POP3, nsoftware.SecureBlackbox.sbx200ce IMAP)
// name the glue's mail objects and lists unqualified.
global using sbx200ia = global::SBUserStorage.sbx200ia;
global using sbx200h8 = global::SBUserStorage.sbx200h8;
global using sbx200ci = global::SBSimpleMessageBlock.sbx200ci;
global using sbx200cg = global::SBSimpleMessageBlock.sbx200cg;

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
