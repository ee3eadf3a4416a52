/*
 * Declares Unit as an empty subclass of __Global, adding no members.
 */
namespace SBXMLWSSCore
{
	public class Unit : __Global
	{
	}
}
