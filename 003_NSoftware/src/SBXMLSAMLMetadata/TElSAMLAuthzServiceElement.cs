#pragma warning disable CS1591, CS0173



namespace SBXMLSAMLMetadata
{
	/// <summary>
	/// Unlike its siblings, this constructor sets no element name and keeps the base default.
	/// </summary>
	public class TElSAMLAuthzServiceElement : TElSAMLEndpointType
	{
		public TElSAMLAuthzServiceElement() : base()
		{
		}
	}
}
