/*
 * Endpoint element named ManageNameIDService; everything else comes from TElSAMLEndpointType, and
 * Destroy adds nothing.
 */
#pragma warning disable CS1591, CS0173

using SBXMLCore;


namespace SBXMLSAMLMetadata
{
	public class TElSAMLManageNameIDServiceElement : TElSAMLEndpointType
	{
		public TElSAMLManageNameIDServiceElement() : base()
		{
			FElementName = "ManageNameIDService";
		}
		
		public override void Destroy()
		{
			base.Destroy();
		}
	}
}
