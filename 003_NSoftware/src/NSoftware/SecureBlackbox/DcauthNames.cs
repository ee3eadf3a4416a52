// The names Dcauth gives its core and the core's objects: the core is the glue's DC authentication core (sbx200bk:
// the distributed-signing server that signs the requests of the client-side module), its event interface sbx200bj,
// the external-crypto settings the glue's sbx200ab.
global using DcauthImpl = global::sbx200bk;
global using IDcauthEventSink = global::sbx200bj;
global using ExternalCryptoImpl = global::NSoftware.SecureBlackbox.LightChange.sbx200ab;

namespace nsoftware.SecureBlackbox
{
	/// <summary>The DC authentication core's settings and operation under the names Dcauth calls.</summary>
	internal static class DcauthImplNames
	{
		public static string GetKeyId(this sbx200bk c) { return c.ci(); }
		public static void SetKeyId(this sbx200bk c, string value) { c.q(value); }
		public static string GetKeySecret(this sbx200bk c) { return c.ck(); }
		public static void SetKeySecret(this sbx200bk c, string value) { c.r(value); }
		/// <summary>StorageId: where the signing key is kept ("kind://location", a file when no kind is given).</summary>
		public static string GetStorageId(this sbx200bk c) { return c.cl(); }
		public static void SetStorageId(this sbx200bk c, string value) { c.s(value); }
		public static string GetInput(this sbx200bk c) { return c.cm(); }
		public static void SetInput(this sbx200bk c, string value) { c.t(value); }
		public static string GetOutput(this sbx200bk c) { return c.co(); }
		public static int GetInputEncoding(this sbx200bk c) { return c.cp(); }
		public static void SetInputEncoding(this sbx200bk c, int value) { c.r(value); }
		public static int GetOutputEncoding(this sbx200bk c) { return c.cq(); }
		public static void SetOutputEncoding(this sbx200bk c, int value) { c.s(value); }
		/// <summary>SigningCertificate: the signing certificate as PEM text or the name of its file.</summary>
		public static string GetSigningCertificate(this sbx200bk c) { return c.cr(); }
		public static void SetSigningCertificate(this sbx200bk c, string value) { c.u(value); }
		public static string GetCertPassword(this sbx200bk c) { return c.cs(); }
		public static void SetCertPassword(this sbx200bk c, string value) { c.v(value); }
		public static sbx200ab GetExternalCrypto(this sbx200bk c) { return c.ct(); }
		/// <summary>Profile: the signature scheme parameters the requests are signed with.</summary>
		public static string GetProfile(this sbx200bk c) { return c.cu(); }
		public static void SetProfile(this sbx200bk c, string value) { c.x(value); }
		/// <summary>Signs the request in Input and leaves the response in Output.</summary>
		public static void ProcessRequest(this sbx200bk c) { c.cv(); }
	}
}
