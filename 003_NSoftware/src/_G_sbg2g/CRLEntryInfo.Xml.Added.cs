/// <summary>
/// The OCSP manager core (SBX200t/OCSPManager.cs) reads and writes its entries list as XML through the entry object's
/// short names: a(element) = LoadFromXML, a(document, element) = SaveToXML of the glue's CRLEntryInfo (sbx200bc).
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
}
