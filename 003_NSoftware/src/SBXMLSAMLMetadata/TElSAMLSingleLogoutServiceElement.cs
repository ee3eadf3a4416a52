/*
 * Gives the plain, unindexed endpoint the name SingleLogoutService, so it carries no index or
 * isDefault attribute.
 */
namespace SBXMLSAMLMetadata
{
	public class TElSAMLSingleLogoutServiceElement : TElSAMLEndpointType
	{
		
		public TElSAMLSingleLogoutServiceElement() : base()
		{
			FElementName = "SingleLogoutService";
		}
		
		public override void  Destroy()
		{
			base.Destroy();
		}
	}
}
