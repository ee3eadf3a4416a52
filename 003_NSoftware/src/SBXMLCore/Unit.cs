/*
 * Derives an empty class from __Global so its members are reachable through Unit.
 */
namespace SBXMLCore
{
	public class Unit : __Global
	{
	}
}
