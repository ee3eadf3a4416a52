/*
 * Declares Unit, an empty subclass of __Global that adds no members.
 */
namespace SBMessages
{
	public class Unit : __Global
	{
	}

}
