// The CRL entry object of the glue ("CRLEntryInfo", SecureBlackbox.CRLEntryInfo): the OCSP manager and the CRLEntryInfo
// wrapper and Crlmanager name it sbx200bc.
global using sbx200bc = global::SecureBlackbox.CRLEntryInfo;

namespace nsoftware.SecureBlackbox
{
	/// <summary>The short names the CRLEntryInfo wrapper calls on its core: the glue entry's own GetXxx/SetXxx.</summary>
	internal static class CRLEntryInfoCoreNames
	{
		public static int c(this global::SecureBlackbox.CRLEntryInfo entry)
		{
			return entry.GetCertStatus();
		}

		public static void a(this global::SecureBlackbox.CRLEntryInfo entry, int value)
		{
			entry.SetCertStatus(value);
		}

		public static string g(this global::SecureBlackbox.CRLEntryInfo entry)
		{
			return entry.GetRevocationDate();
		}

		public static void c(this global::SecureBlackbox.CRLEntryInfo entry, string value)
		{
			entry.SetRevocationDate(value);
		}

		public static int h(this global::SecureBlackbox.CRLEntryInfo entry)
		{
			return entry.GetRevocationReason();
		}

		public static void b(this global::SecureBlackbox.CRLEntryInfo entry, int value)
		{
			entry.SetRevocationReason(value);
		}

		public static byte[] j(this global::SecureBlackbox.CRLEntryInfo entry)
		{
			return entry.GetSerialNumber();
		}

		public static void a(this global::SecureBlackbox.CRLEntryInfo entry, byte[] value)
		{
			entry.SetSerialNumber(value);
		}
	}
}
