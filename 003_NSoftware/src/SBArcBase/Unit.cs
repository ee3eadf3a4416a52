/*
 * Makes every __Global member of SBArcBase reachable under the name Unit through inheritance.
 */
namespace SBArcBase
{
	public class Unit : __Global {}
}
