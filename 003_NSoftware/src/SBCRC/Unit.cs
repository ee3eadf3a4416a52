/*
 * Declares an empty public Unit class in the SBCRC namespace, deriving from __Global.
 */
namespace SBCRC
{
	public class Unit : __Global
	{
	}

}
