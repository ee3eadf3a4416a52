/*
 * Declares Unit, which inherits __Global and adds no members.
 */
namespace SBSSHUtils
{
	public class Unit : __Global
	{
	}
}
