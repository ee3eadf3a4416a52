using nsoftware.async.ZalreNo;

/// <summary>
/// The SAML core base's text setting and its ID helpers, as the Samlreader component calls them on its core (Profile
/// dv/ad; CompareIDs b(id, id); GetIDProp a(id, property)). The ID helpers are those of SAMLNameIDConverter
/// (SBSAML.cs), the readable twin of this base: the work is handed to it.
/// </summary>
public partial class sbx200fa
{
	/// <summary>The base's text setting (the converter's Text; the reader component shows it as Profile).</summary>
	protected string cwt = "";

	public string dv()
	{
		return cwt;
	}

	public void ad(string value)
	{
		cwt = value;
	}

	/// <summary>Whether two ID texts name the same ID (key order and case do not matter).</summary>
	public bool b(string firstID, string secondID)
	{
		using (SAMLNameIDConverter converter = new SAMLNameIDConverter(null, null))
			return converter.IDsEqual(firstID, secondID);
	}

	/// <summary>One property (Format, NameQualifier, IDType, SPNameQualifier, SPProvidedID, Value) of an ID text.</summary>
	public string a(string id, string propertyName)
	{
		using (SAMLNameIDConverter converter = new SAMLNameIDConverter(null, null))
			return converter.GetIDProperty(id, propertyName);
	}
}
