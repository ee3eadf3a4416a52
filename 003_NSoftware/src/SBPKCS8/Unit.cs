/*
 * Makes __Global's constants and methods reachable under the class name Unit by inheriting from
 * it.
 */
namespace SBPKCS8
{
	public class Unit : __Global { }
}
