#pragma warning disable CS1591, CS0173



namespace SBXMLSAMLMetadata
{
	/// <summary>
	/// Endpoint written as an AuthzService element.
	/// </summary>
	public class TElSAMLAuthzServiceElement : TElSAMLEndpointType
	{
		public TElSAMLAuthzServiceElement() : base()
		{
			FElementName = "AuthzService";
		}
	}
}
