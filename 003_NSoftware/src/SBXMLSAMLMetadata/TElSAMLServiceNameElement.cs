/*
 * Localized name element named ServiceName; everything else comes from TElSAMLLocalizedNameType,
 * and Destroy adds nothing.
 */
#pragma warning disable CS1591, CS0173

using SBXMLCore;


namespace SBXMLSAMLMetadata
{
	public class TElSAMLServiceNameElement : TElSAMLLocalizedNameType
	{
		public TElSAMLServiceNameElement() : base()
		{
			FElementName = "ServiceName";
		}
		
		public override void Destroy()
		{
			base.Destroy();
		}
	}
}
