/*
 * Declares Unit, an empty class deriving from __Global that adds no members.
 */
namespace SBEdDSA {
	public class Unit : __Global {

	}
}
