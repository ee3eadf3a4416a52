/*
 * Gives the indexed endpoint the name ArtifactResolutionService, the only local name its loader
 * accepts and its saver writes.
 */
namespace SBXMLSAMLMetadata
{
	public class TElSAMLArtifactResolutionServiceElement : TElSAMLIndexedEndpointType
	{
		
		public TElSAMLArtifactResolutionServiceElement() : base()
		{
			FElementName = "ArtifactResolutionService";
		}
		
		public override void  Destroy()
		{
			base.Destroy();
		}
	}
}
