/*
 * Empty Unit class whose members all come from its base, __Global.
 */
#nullable enable
namespace SBBlowfish
{
	public class Unit : __Global
	{
	}

}
