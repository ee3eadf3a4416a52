/*
 * Declares a certificate validation event that hands back validity, reason and a continue flag by
 * ref. It also declares enums for file access timing and key-size lookup.
 */
using SBX509;

namespace SBCustomCertStorage
{
	public delegate void TSBCertificateValidationEvent(object Sender, TElX509Certificate Certificate, TElCustomCertStorage AdditionalCertificates, ref TSBCertificateValidity Validity, ref int Reason, ref bool DoContinue);

	public enum TSBFileCertStorageAccessType
	{
		csatImmediate,
		csatOnDemand
	}

	public enum TSBKeySizeLookupOption
	{
		ksloSmaller,
		ksloGreater,
		ksloBetween
	}
}
