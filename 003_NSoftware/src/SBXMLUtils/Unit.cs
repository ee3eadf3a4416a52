/*
 * Declares Unit, an empty class that adds nothing to what it inherits from __Global.
 */
namespace SBXMLUtils
{
	#region Unit class
	public class Unit : __Global
	{
	}
	#endregion
}
