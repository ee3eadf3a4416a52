/*
 * Endpoint element named AuthnQueryService; everything else comes from TElSAMLEndpointType, and
 * Destroy adds nothing.
 */
#pragma warning disable CS1591, CS0173

using SBXMLCore;


namespace SBXMLSAMLMetadata
{
	public class TElSAMLAuthnQueryServiceElement : TElSAMLEndpointType
	{
		public TElSAMLAuthnQueryServiceElement() : base()
		{
			FElementName = "AuthnQueryService";
		}
		
		public override void Destroy()
		{
			base.Destroy();
		}
	}
}
