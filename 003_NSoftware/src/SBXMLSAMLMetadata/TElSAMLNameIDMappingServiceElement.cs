/*
 * Endpoint element named NameIDMappingService; everything else comes from TElSAMLEndpointType, and
 * Destroy adds nothing.
 */
#pragma warning disable CS1591, CS0173

using SBXMLCore;


namespace SBXMLSAMLMetadata
{
	public class TElSAMLNameIDMappingServiceElement : TElSAMLEndpointType
	{
		public TElSAMLNameIDMappingServiceElement() : base()
		{
			FElementName = "NameIDMappingService";
		}
		
		public override void Destroy()
		{
			base.Destroy();
		}
	}
}
