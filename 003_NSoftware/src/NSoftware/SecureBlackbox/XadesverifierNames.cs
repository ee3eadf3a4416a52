// The names Xadesverifier gives its core and the core's objects: the core is the XAdES verifier core sbx200hd (over the
// XML verifier core sbx200he); it raises its events through sbx200hb and its supercore interceptions through sbx200p.
global using XadesverifierImpl = global::sbx200hd;
global using IXadesverifierEventSink = global::nsoftware.SecureBlackbox.sbx200hb;
global using IXadesverifierHost = global::nsoftware.SecureBlackbox.sbx200p;
global using ISBComponentImplementation = global::sbx200t;
global using XMLReferenceListImpl = global::nsoftware.SecureBlackbox.sbx200gd;
global using XMLNamespaceListImpl = global::sbx200ge;

using System;
using System.IO;

namespace nsoftware.SecureBlackbox
{
	/// <summary>A component of the library (the wrappers that own a core).</summary>
	public interface ISBComponent
	{
	}

	/// <summary>Licence check and node id under the names Xadesverifier calls (scoped to the component).</summary>
	public partial class Xadesverifier
	{
		private static class SBLicenseManager
		{
			/// <summary>Checks the licence for the component (sbx200c); raises the licence error when none is valid.</summary>
			public static void LoadLicenseOnce(int productCode, Type componentType, string runtimeKey)
			{
				sbx200c.a(productCode, componentType, runtimeKey);
			}

			/// <summary>The runtime licence key of the component (sbx200c); raises the licence error when none is valid.</summary>
			public static string LoadLicenseOnce(int productCode, Type componentType, ref int flags)
			{
				return sbx200c.a(productCode, componentType, ref flags);
			}
		}

		private static class SBUtils
		{
			public static string GetNodeID()
			{
				return sbx200d.a();
			}
		}
	}

	/// <summary>The XAdES verifier core (sbx200hd and its XML verifier base sbx200he) under the names Xadesverifier calls.</summary>
	internal static class XadesverifierImplNames
	{
		// settings and results of the XML verifier base (as Xmlverifier joins them)
		public static object get_SyncRoot(this sbx200hd c) { return c.ft(); }
		public static string get_Charset(this sbx200hd c) { return c.ar(); }
		public static string get_Config(this sbx200hd c, string configurationString) { return c.ce(configurationString); }
		public static string get_DataFile(this sbx200hd c) { return c.dn(); }
		public static void set_DataFile(this sbx200hd c, string v) { c.p(v); }
		public static Stream get_DataStream(this sbx200hd c) { return c.dp(); }
		public static void set_DataStream(this sbx200hd c, Stream v) { c.d(v); }
		public static string get_InputFile(this sbx200hd c) { return c.dm(); }
		public static void set_InputFile(this sbx200hd c, string v) { c.o(v); }
		public static Stream get_InputStream(this sbx200hd c) { return c.@do(); }
		public static void set_InputStream(this sbx200hd c, Stream v) { c.c(v); }
		public static byte[] get_InputBytes(this sbx200hd c) { return c.dq(); }
		public static void set_InputBytes(this sbx200hd c, byte[] v) { c.a(v); }
		public static string get_Encoding(this sbx200hd c) { return c.ds(); }
		public static void set_Encoding(this sbx200hd c, string v) { c.q(v); }
		public static string get_XMLElement(this sbx200hd c) { return c.du(); }
		public static void set_XMLElement(this sbx200hd c, string v) { c.r(v); }
		public static sbx200ge get_XPathNamespaces(this sbx200hd c) { return c.dv(); }
		public static void set_XPathNamespaces(this sbx200hd c, sbx200ge v) { c.a(v); }
		public static sbx200gd get_References(this sbx200hd c) { return c.d1(); }
		public static int get_CanonicalizationMethod(this sbx200hd c) { return c.dw(); }
		public static string get_HashAlgorithm(this sbx200hd c) { return c.dy(); }
		public static int get_SignatureValidationResult(this sbx200hd c) { return c.d2(); }
		public static bool get_AllSignaturesValid(this sbx200hd c) { return c.d3(); }
		public static sbx200w get_SigningCertificate(this sbx200hd c) { return c.dt(); }
		public static void Verify(this sbx200hd c) { c.el(); }
		public static void VerifyDetached(this sbx200hd c) { c.em(); }

		// the XAdES side of the core
		public static string get_OutputFile(this sbx200hd c) { return c.g(); }
		public static void set_OutputFile(this sbx200hd c, string v) { c.d(v); }
		public static Stream get_OutputStream(this sbx200hd c) { return c.h(); }
		public static void set_OutputStream(this sbx200hd c, Stream v) { c.a(v); }
		public static byte[] get_OutputBytes(this sbx200hd c) { return c.j(); }
		public static string get_ValidationMoment(this sbx200hd c) { return c.k(); }
		public static void set_ValidationMoment(this sbx200hd c, string v) { c.e(v); }
		public static bool get_OfflineMode(this sbx200hd c) { return c.m(); }
		public static void set_OfflineMode(this sbx200hd c, bool v) { c.a(v); }
		public static int get_RevocationCheck(this sbx200hd c) { return c.p(); }
		public static void set_RevocationCheck(this sbx200hd c, int v) { c.b(v); }
		public static bool get_IgnoreChainValidationErrors(this sbx200hd c) { return c.r(); }
		public static void set_IgnoreChainValidationErrors(this sbx200hd c, bool v) { c.c(v); }
		public static sbx200u get_TrustedCertificateStorage(this sbx200hd c) { return c.s(); }
		public static void set_TrustedCertificateStorage(this sbx200hd c, sbx200u v) { c.a(v); }
		public static sbx200u get_KnownCertificateStorage(this sbx200hd c) { return c.b9(); }
		public static void set_KnownCertificateStorage(this sbx200hd c, sbx200u v) { c.ca(v); }
		public static sbx200u get_BlockedCertificateStorage(this sbx200hd c) { return c.t(); }
		public static void set_BlockedCertificateStorage(this sbx200hd c, sbx200u v) { c.b(v); }
		public static sbx200ac get_KnownCRLStorage(this sbx200hd c) { return c.u(); }
		public static void set_KnownCRLStorage(this sbx200hd c, sbx200ac v) { c.a(v); }
		public static sbx200ad get_KnownOCSPStorage(this sbx200hd c) { return c.v(); }
		public static void set_KnownOCSPStorage(this sbx200hd c, sbx200ad v) { c.a(v); }
		public static bool get_XAdESEnabled(this sbx200hd c) { return c.w(); }
		public static int get_XAdESVersion(this sbx200hd c) { return c.x(); }
		public static void set_XAdESVersion(this sbx200hd c, int v) { c.c(v); }
		public static int get_XAdESForm(this sbx200hd c) { return c.y(); }
		public static string get_ClaimedSigningTime(this sbx200hd c) { return c.z(); }
		public static string get_ValidatedSigningTime(this sbx200hd c) { return c.aa(); }
		public static string get_LastArchivalTime(this sbx200hd c) { return c.ab(); }
		public static string get_ValidationLog(this sbx200hd c) { return c.ac(); }
		public static int get_ChainValidationResult(this sbx200hd c) { return c.ad(); }
		public static int get_ChainValidationDetails(this sbx200hd c) { return c.ae(); }
		public static int get_Qualified(this sbx200hd c) { return c.af(); }
		public static sbx200u get_AttachedCertificateStorage(this sbx200hd c) { return c.ag(); }
		public static sbx200ac get_AttachedCRLStorage(this sbx200hd c) { return c.ah(); }
		public static sbx200ad get_AttachedOCSPStorage(this sbx200hd c) { return c.ai(); }
		public static sbx200w get_TSACertificate(this sbx200hd c) { return c.aj(); }
		public static bool get_Timestamped(this sbx200hd c) { return c.al(); }
		public static sbx200al get_Timestamp(this sbx200hd c) { return c.am(); }
		public static sbx200ae get_ProxySettings(this sbx200hd c) { return c.ao(); }
		public static sbx200af get_SocketSettings(this sbx200hd c) { return c.@as(); }
		public static sbx200ag get_TLSSettings(this sbx200hd c) { return c.at(); }
		public static sbx200u get_TLSClientChain(this sbx200hd c) { return c.au(); }
		public static void set_TLSClientChain(this sbx200hd c, sbx200u v) { c.c(v); }
		public static sbx200u get_TLSServerChain(this sbx200hd c) { return c.av(); }
		public static void AddTimestamp(this sbx200hd c, int timestampType, string timestampServer) { c.a(timestampType, timestampServer); }
		public static void AddValidationDataRefs(this sbx200hd c) { c.ch(); }
		public static void AddValidationDataValues(this sbx200hd c) { c.ci(); }
		public static void AddTimestampValidationData(this sbx200hd c) { c.ck(); }
	}
}
