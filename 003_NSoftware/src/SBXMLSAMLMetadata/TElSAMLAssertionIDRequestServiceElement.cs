/*
 * Endpoint element that only sets its element name to AssertionIDRequestService; all other
 * behaviour is inherited from TElSAMLEndpointType.
 */
#pragma warning disable CS1591, CS0173

using SBXMLCore;


namespace SBXMLSAMLMetadata
{
	public class TElSAMLAssertionIDRequestServiceElement : TElSAMLEndpointType
	{
		public TElSAMLAssertionIDRequestServiceElement() : base()
		{
			FElementName = "AssertionIDRequestService";
		}
		
		public override void Destroy()
		{
			base.Destroy();
		}
	}
}
