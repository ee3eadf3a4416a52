/*
 * Localized name element fixed to the OrganizationDisplayName tag, with loading and saving
 * inherited from its base class.
 */
using SBXMLSAMLCore;
namespace SBXMLSAMLMetadata
{
 	public class TElSAMLOrganizationDisplayNameElement : TElSAMLLocalizedNameType
	{
	   public TElSAMLOrganizationDisplayNameElement():base()
		{
			FElementName = "OrganizationDisplayName";
		}

		public override void Destroy()
		{
			base.Destroy();
		}
	}
}
