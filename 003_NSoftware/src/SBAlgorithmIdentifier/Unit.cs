/*
 * Declares Unit, which adds nothing to the inherited __Global members.
 */
namespace SBAlgorithmIdentifier
{
	public class Unit : __Global
	{
		
		
		
		
	}
}
