/// <summary>
/// The short names the OCSP manager core (SBX200t/OCSPManager.cs) and the OCSP server core (sbx200dl) call on the
/// glue's CRL entry (CRLEntryInfo, sbx200bc): a(element) = LoadFromXML, a(document, element) = SaveToXML; the entry's
/// fields in their order (CertStatus, ThisUpdate, NextUpdate, RevocationDate, RevocationReason, SerialNumber,
/// IssuerName, IssuerKey) as the CRLEntryInfo wrapper names the others (c/a(int), g/c(string), h/b(int),
/// j/a(byte[])): e/a(string) ThisUpdate, f/b(string) NextUpdate, k/b(byte[]) IssuerName, m/c(byte[]) IssuerKey.
/// </summary>
public static class CRLEntryInfoXmlNames
{
	public static void a(this global::SecureBlackbox.CRLEntryInfo entry, SBXMLCore.TElXMLDOMElement element)
	{
		entry.LoadFromXML(element);
	}

	public static void a(this global::SecureBlackbox.CRLEntryInfo entry, SBXMLCore.TElXMLDOMDocument document, SBXMLCore.TElXMLDOMElement element)
	{
		entry.SaveToXML(document, element);
	}

	public static string e(this global::SecureBlackbox.CRLEntryInfo entry)
	{
		return entry.GetThisUpdate();
	}

	public static void a(this global::SecureBlackbox.CRLEntryInfo entry, string value)
	{
		entry.SetThisUpdate(value);
	}

	public static string f(this global::SecureBlackbox.CRLEntryInfo entry)
	{
		return entry.GetNextUpdate();
	}

	public static void b(this global::SecureBlackbox.CRLEntryInfo entry, string value)
	{
		entry.SetNextUpdate(value);
	}

	public static byte[] k(this global::SecureBlackbox.CRLEntryInfo entry)
	{
		return entry.GetIssuerName();
	}

	public static void b(this global::SecureBlackbox.CRLEntryInfo entry, byte[] value)
	{
		entry.SetIssuerName(value);
	}

	public static byte[] m(this global::SecureBlackbox.CRLEntryInfo entry)
	{
		return entry.GetIssuerKey();
	}

	public static void c(this global::SecureBlackbox.CRLEntryInfo entry, byte[] value)
	{
		entry.SetIssuerKey(value);
	}
}
