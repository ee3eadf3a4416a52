/*
 * Declares Unit as an empty class deriving from __Global.
 */
namespace SBASN1Tree {
	public class Unit : __Global {
		public Unit() {
		}
	}
}
