/*
 * Declares Unit, an empty class inheriting everything from __Global.
 */
namespace SBWhirlpool
{
	using SBUtils;
	using SBConstants;
	using SBBaseClasses;
	
	public class Unit : __Global
	{
	}
}
