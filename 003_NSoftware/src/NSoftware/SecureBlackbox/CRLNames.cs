// The CRLList wrapper's core list is the glue's "CRLList" (sbx200ac), its items the glue CRL objects (sbx200bb).
global using CRLListImpl = global::NSoftware.SecureBlackbox.LightChange.sbx200ac;
global using CRLImpl = global::SecureBlackbox.CRL;

namespace nsoftware.SecureBlackbox
{
	/// <summary>
	/// The short names the CRL wrapper calls on its core, the glue's CRL object (SecureBlackbox.CRL, joined as sbx200bb):
	/// its own GetXxx/SetXxx under them.
	/// </summary>
	internal static class CRLCoreNames
	{
		public static byte[] e(this global::SecureBlackbox.CRL crl)
		{
			return crl.GetBytes();
		}

		public static byte[] o(this global::SecureBlackbox.CRL crl)
		{
			return crl.GetCAKeyID();
		}

		public static void a(this global::SecureBlackbox.CRL crl, byte[] value)
		{
			crl.SetCAKeyID(value);
		}

		public static int k(this global::SecureBlackbox.CRL crl)
		{
			return crl.GetEntryCount();
		}

		public static string g(this global::SecureBlackbox.CRL crl)
		{
			return crl.GetIssuer();
		}

		public static string f(this global::SecureBlackbox.CRL crl)
		{
			return crl.GetIssuerRDN();
		}

		public static string c(this global::SecureBlackbox.CRL crl)
		{
			return crl.GetLocation();
		}

		public static string j(this global::SecureBlackbox.CRL crl)
		{
			return crl.GetNextUpdate();
		}

		public static string n(this global::SecureBlackbox.CRL crl)
		{
			return crl.GetSigAlgorithm();
		}

		public static byte[] m(this global::SecureBlackbox.CRL crl)
		{
			return crl.GetTBS();
		}

		public static string h(this global::SecureBlackbox.CRL crl)
		{
			return crl.GetThisUpdate();
		}
	}
}
