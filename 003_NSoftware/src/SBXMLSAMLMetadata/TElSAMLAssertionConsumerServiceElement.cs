/*
 * Gives the indexed endpoint the name AssertionConsumerService, the only local name its loader
 * accepts and its saver writes.
 */
namespace SBXMLSAMLMetadata
{
	public class TElSAMLAssertionConsumerServiceElement : TElSAMLIndexedEndpointType
	{
		
		public TElSAMLAssertionConsumerServiceElement() : base()
		{
			FElementName = "AssertionConsumerService";
		}
		
		public override void  Destroy()
		{
			base.Destroy();
		}
	}
}
