/*
 * Exposes every __Global constant and static member under the name Unit.
 */
using SBCRL;

namespace SBCRL
{
	public class Unit : __Global
		{
    }
}
