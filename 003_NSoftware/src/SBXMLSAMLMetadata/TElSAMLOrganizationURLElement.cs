/*
 * Localized URI element bound to the OrganizationURL tag, with all reading and writing inherited
 * unchanged.
 */
using SBXMLSAMLCore;
namespace SBXMLSAMLMetadata
{
	public class TElSAMLOrganizationURLElement : TElSAMLLocalizedURIType
	{
		public TElSAMLOrganizationURLElement():base()
		{
			FElementName = "OrganizationURL";
		}

		public override void Destroy()
		{
			base.Destroy();
		}
	}
}
