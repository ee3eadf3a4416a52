/*
 * Inherits the JKS error codes and helpers from __Global, adding nothing.
 */
namespace SBJKS
{
	public class Unit : __Global
	{
	}

}
