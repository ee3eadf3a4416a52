// The names Oauthclient gives its core's certificate-validation settings and their lists: the OAuth client core
// (SecureBlackbox.sbx200df, on the TLS client core base) holds them, the CRL and OCSP response lists are the glue's.
global using ChainValidationCore = global::SecureBlackbox.sbx200df;
global using CRLListCore = global::NSoftware.SecureBlackbox.LightChange.sbx200ac;
global using OCSPResponseListCore = global::NSoftware.SecureBlackbox.LightChange.sbx200ad;
// The core base under the name Oauthclient and Imapclient give it.
global using CoreComponent = global::sbx200t;

namespace nsoftware.SecureBlackbox
{
	/// <summary>The TLS client core base's settings of the OAuth client core under the readable names Oauthclient calls.</summary>
	internal static class OauthclientCoreNames
	{
		public static sbx200u GetTrustedCertificates(this global::SecureBlackbox.sbx200df c) { return c.dt(); }
		public static void SetTrustedCertificates(this global::SecureBlackbox.sbx200df c, sbx200u v) { c.a(v); }
		public static sbx200u GetKnownCertificates(this global::SecureBlackbox.sbx200df c) { return c.du(); }
		public static void SetKnownCertificates(this global::SecureBlackbox.sbx200df c, sbx200u v) { c.b(v); }
		public static sbx200u GetBlockedCertificates(this global::SecureBlackbox.sbx200df c) { return c.dv(); }
		public static void SetBlockedCertificates(this global::SecureBlackbox.sbx200df c, sbx200u v) { c.c(v); }
		public static sbx200ac GetKnownCRLs(this global::SecureBlackbox.sbx200df c) { return c.dw(); }
		public static void SetKnownCRLs(this global::SecureBlackbox.sbx200df c, sbx200ac v) { c.a(v); }
		public static sbx200ad GetKnownOCSPs(this global::SecureBlackbox.sbx200df c) { return c.dx(); }
		public static void SetKnownOCSPs(this global::SecureBlackbox.sbx200df c, sbx200ad v) { c.a(v); }
		public static sbx200u GetClientChain(this global::SecureBlackbox.sbx200df c) { return c.dy(); }
		public static void SetClientChain(this global::SecureBlackbox.sbx200df c, sbx200u v) { c.d(v); }
		public static sbx200u GetServerChain(this global::SecureBlackbox.sbx200df c) { return c.dz(); }
		public static sbx200ae GetProxy(this global::SecureBlackbox.sbx200df c) { return c.d0(); }
		public static sbx200af GetSocketSettings(this global::SecureBlackbox.sbx200df c) { return c.d1(); }
		public static sbx200ag GetTLSSettings(this global::SecureBlackbox.sbx200df c) { return c.d2(); }
		public static global::ConnectionInfo GetConnectionInfo(this global::SecureBlackbox.sbx200df c) { return c.d3(); }
		public static sbx200ab GetExternalCrypto(this global::SecureBlackbox.sbx200df c) { return c.d4(); }
	}
}
