/*
 * Holds one shared static short, Implementation, which starts at zero.
 */
namespace SBXMLSOAPCore
{
	internal static class TSBXMLSOAPVersion
	{
		public static short Implementation;
	}
}
