/*
 * Enumerates sign methods, operations and requested-certificate options; TSBDCOperation fixes its
 * values at 0, 1 and 2.
 */
namespace SBDC
{
	public enum TSBDCAsyncSignMethod
	{
		asmPKCS1,
		asmPKCS7,
	}

	public enum TSBDCOperation
	{
		dcUnknown			= 0,
		dcRawSign			= 1,
		dcPKCS7Sign			= 2,
	}

	public enum TSBDCRequestedCertificatesOption
	{
		rcoNone,
		rcoSigningOnly,
		rcoChain,
		rcoAllAvailable,
	}
}
