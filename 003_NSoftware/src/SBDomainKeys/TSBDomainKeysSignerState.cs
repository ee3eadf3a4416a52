/*
 * Names two signer states, dksHeaders (0) and dksBody (1).
 */
namespace SBDomainKeys
{
	public enum TSBDomainKeysSignerState
	{
		dksHeaders,
		dksBody
	}
}
