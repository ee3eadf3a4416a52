/*
 * Enumerates the outcomes of checking a response, with rvrSuccess first at value 0.
 */
namespace SBDCDef
{
	public enum TSBDCResponseVerificationResult
	{
		rvrSuccess,
		rvrUnknown,
		rvrUnsupported,
		rvrUnsigned,
		rvrBadSignature,
		rvrExpired,
		rvrDuplicate,
	}
}
