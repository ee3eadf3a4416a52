/*
 * Localized name element named ServiceDescription; everything else comes from
 * TElSAMLLocalizedNameType, and Destroy adds nothing.
 */
#pragma warning disable CS1591, CS0173

using SBXMLCore;


namespace SBXMLSAMLMetadata
{
	public class TElSAMLServiceDescriptionElement : TElSAMLLocalizedNameType
	{
		public TElSAMLServiceDescriptionElement() : base()
		{
			FElementName = "ServiceDescription";
		}
		
		public override void Destroy()
		{
			base.Destroy();
		}
	}
}
