/*
 * Unit inherits __Global, so its constants are also reachable through Unit.
 */
namespace SBSimpleSSHServer
{
	public class Unit : __Global
    {
    }
}
