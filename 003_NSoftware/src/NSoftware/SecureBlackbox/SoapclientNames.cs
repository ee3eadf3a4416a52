// The names Soapclient gives its core and the core's objects: the core is the readable SOAP client glue
// (SecureBlackbox.SOAPClient, on the HTTP operation base over the HTTPS client core sbx200b5); its events owner
// interfaces are the SOAP attachment events (SBSOAPUtils.TElSOAPClientEventWrapper) and the HTTP client events (sbx200b3).
global using SoapclientImpl = global::SecureBlackbox.SOAPClient;
global using ISoapclientEventSink = global::SBSOAPUtils.TElSOAPClientEventWrapper;
global using IHttpTransacterEventSink = global::sbx200b3;
global using CertificateListImpl = global::sbx200u;
global using ConnectionInfoImpl = global::ConnectionInfo;
global using ProxySettingsImpl = global::NSoftware.SecureBlackbox.LightChange.sbx200ae;
global using SocketSettingsImpl = global::NSoftware.SecureBlackbox.LightChange.sbx200af;
global using TLSSettingsImpl = global::NSoftware.SecureBlackbox.LightChange.sbx200ag;
global using StringNameValuePairListImpl = global::sbx200b6;
global using HTTPRequestParametersImpl = global::SBHTTPSParams.sbx200b7;
global using HTTPResponseParametersImpl = global::SBHTTPSParams.sbx200b8;

namespace nsoftware.SecureBlackbox
{
	/// <summary>The HTTP and TLS settings of the SOAP client core under the names Soapclient calls.</summary>
	internal static class SoapclientImplNames
	{
		public static sbx200u GetTrustedCertificates(this global::SecureBlackbox.SOAPClient c) { return c.dt(); }
		public static void SetTrustedCertificates(this global::SecureBlackbox.SOAPClient c, sbx200u v) { c.a(v); }
		public static sbx200u GetKnownCertificates(this global::SecureBlackbox.SOAPClient c) { return c.du(); }
		public static void SetKnownCertificates(this global::SecureBlackbox.SOAPClient c, sbx200u v) { c.b(v); }
		public static sbx200u GetBlockedCertificates(this global::SecureBlackbox.SOAPClient c) { return c.dv(); }
		public static void SetBlockedCertificates(this global::SecureBlackbox.SOAPClient c, sbx200u v) { c.c(v); }
		public static sbx200ac GetKnownCRLs(this global::SecureBlackbox.SOAPClient c) { return c.dw(); }
		public static void SetKnownCRLs(this global::SecureBlackbox.SOAPClient c, sbx200ac v) { c.a(v); }
		public static sbx200ad GetKnownOCSPs(this global::SecureBlackbox.SOAPClient c) { return c.dx(); }
		public static void SetKnownOCSPs(this global::SecureBlackbox.SOAPClient c, sbx200ad v) { c.a(v); }
		public static sbx200u GetClientChain(this global::SecureBlackbox.SOAPClient c) { return c.dy(); }
		public static void SetClientChain(this global::SecureBlackbox.SOAPClient c, sbx200u v) { c.d(v); }
		public static sbx200u GetServerChain(this global::SecureBlackbox.SOAPClient c) { return c.dz(); }
		public static sbx200ae GetProxy(this global::SecureBlackbox.SOAPClient c) { return c.d0(); }
		public static sbx200af GetSocketSettings(this global::SecureBlackbox.SOAPClient c) { return c.d1(); }
		public static sbx200ag GetTLSSettings(this global::SecureBlackbox.SOAPClient c) { return c.d2(); }
		public static global::ConnectionInfo GetConnectionInfo(this global::SecureBlackbox.SOAPClient c) { return c.d3(); }
		public static sbx200ab GetExternalCrypto(this global::SecureBlackbox.SOAPClient c) { return c.d4(); }
		public static sbx200b6 GetRequestHeaders(this global::SecureBlackbox.SOAPClient c) { return c.ci(); }
		public static sbx200b6 GetResponseHeaders(this global::SecureBlackbox.SOAPClient c) { return c.ck(); }
		public static SBHTTPSParams.sbx200b7 GetRequestParameters(this global::SecureBlackbox.SOAPClient c) { return c.cl(); }
		public static void SetRequestParameters(this global::SecureBlackbox.SOAPClient c, SBHTTPSParams.sbx200b7 v) { c.a(v); }
		public static SBHTTPSParams.sbx200b8 GetResponseParameters(this global::SecureBlackbox.SOAPClient c) { return c.cm(); }
		public static int GetStatusCode(this global::SecureBlackbox.SOAPClient c) { return c.ce(); }
		public static string GetReasonPhrase(this global::SecureBlackbox.SOAPClient c) { return c.cf(); }
		public static bool GetUseNTLMAuth(this global::SecureBlackbox.SOAPClient c) { return c.cg(); }
		public static void SetUseNTLMAuth(this global::SecureBlackbox.SOAPClient c, bool v) { c.c(v); }
		public static bool GetUseDigestAuth(this global::SecureBlackbox.SOAPClient c) { return c.ch(); }
		public static void SetUseDigestAuth(this global::SecureBlackbox.SOAPClient c, bool v) { c.d(v); }
		public static int GetKeepAlivePolicy(this global::SecureBlackbox.SOAPClient c) { return c.co(); }
		public static void SetKeepAlivePolicy(this global::SecureBlackbox.SOAPClient c, int v) { c.c(v); }
		/// <summary>An exception thrown by the component's own event handler, handed to the core.</summary>
		public static void ReportEventException(this global::SecureBlackbox.SOAPClient c, sbx200n error) { c.a(error); }
	}

	/// <summary>The licence names Soapclient calls: the component licence check (sbx200c).</summary>
	public static class LicenseManager
	{
		/// <summary>Checks the licence for the component; raises the licence error when none is valid.</summary>
		public static void SetLic(int productCode, System.Type componentType, string runtimeKey)
		{
			sbx200c.a(productCode, componentType, runtimeKey);
		}

		public static string GetLic(int productCode, System.Type componentType, ref int flags)
		{
			return sbx200c.a(productCode, componentType, ref flags);
		}
	}

	/// <summary>Runtime set-up of the components (sbx200f) under the names Soapclient calls.</summary>
	public static class Setup
	{
		public static void Init()
		{
			sbx200f.a();
		}

		public static void SetRuntimeLicenses(string runtimeKey)
		{
			sbx200f.a(runtimeKey);
		}
	}

	/// <summary>The node ID of this machine (sbx200d) under the name Soapclient calls.</summary>
	public static class Core
	{
		public static string LtkNodeId()
		{
			return sbx200d.a();
		}
	}
}
