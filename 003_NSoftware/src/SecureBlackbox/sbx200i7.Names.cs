using SBXMLSec;

namespace SecureBlackbox
{
	/// <summary>The XML reference glue item under the short names the XML helpers call (XmlSignatureUtils).</summary>
	public partial class sbx200i7
	{
		/// <summary>Takes (a copy of) a library reference.</summary>
		public void a(TElXMLReference value)
		{
			SetNativeReference(value);
		}

		/// <summary>Fills the namespace maps of its XPath transforms from the given prefixes.</summary>
		public void a(sbx200ge namespaces)
		{
			ResolveNamespaces(namespaces);
		}
	}
}
