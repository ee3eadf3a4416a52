// The Crlmanager component's core is the glue's readable CRL manager (SecureBlackbox/CRLManager.cs: "CRLManager" 266,
// the component code the wrapper checks its licence under); the wrapper names it sbx200ba.
global using sbx200ba = global::SecureBlackbox.CRLManager;

namespace nsoftware.SecureBlackbox
{
	/// <summary>The short names the Crlmanager component calls on its core: the readable manager's members under them.</summary>
	internal static class CrlmanagerCoreNames
	{
		public static sbx200w f(this global::SecureBlackbox.CRLManager m) { return m.GetCACertificate(); }
		public static void a(this global::SecureBlackbox.CRLManager m, sbx200w value) { m.SetCACertificate(value); }
		public static global::SecureBlackbox.CRL g(this global::SecureBlackbox.CRLManager m) { return m.GetCRL(); }
		public static void a(this global::SecureBlackbox.CRLManager m, global::SecureBlackbox.CRL value) { m.SetCRL(value); }
		public static global::SecureBlackbox.CRLEntryInfo j(this global::SecureBlackbox.CRLManager m) { return m.GetEntryInfo(); }
		public static sbx200ab k(this global::SecureBlackbox.CRLManager m) { return m.GetExternalCrypto(); }
		public static int h(this global::SecureBlackbox.CRLManager m) { return m.GetEntryCount(); }
		public static int a(this global::SecureBlackbox.CRLManager m, byte[] serialNumber, string revocationDate, int revocationReason) { return m.Add(serialNumber, revocationDate, revocationReason); }
		public static void m(this global::SecureBlackbox.CRLManager m) { m.Clear(); }
		public static void a(this global::SecureBlackbox.CRLManager m, string url) { m.Download(url); }
		public static int a(this global::SecureBlackbox.CRLManager m, byte[] serialNumber) { return m.GetCertEntryIndex(serialNumber); }
		public static void b(this global::SecureBlackbox.CRLManager m, byte[] bytes) { m.Load(bytes); }
		public static void b(this global::SecureBlackbox.CRLManager m, string path) { m.LoadFromFile(path); }
		public static void a(this global::SecureBlackbox.CRLManager m, System.IO.Stream stream) { m.LoadFromStream(stream); }
		public static void a(this global::SecureBlackbox.CRLManager m, int index) { m.Remove(index); }
		public static byte[] n(this global::SecureBlackbox.CRLManager m) { return m.Save(); }
		public static void c(this global::SecureBlackbox.CRLManager m, string path) { m.SaveToFile(path); }
		public static void b(this global::SecureBlackbox.CRLManager m, System.IO.Stream stream) { m.SaveToStream(stream); }
		public static void b(this global::SecureBlackbox.CRLManager m, int index) { m.SelectEntry(index); }
		public static int o(this global::SecureBlackbox.CRLManager m) { return m.Validate(); }
	}
}
