/*
 * Defines error codes for a command-line TLS client by OR-ing a facility base, an error flag bit
 * and a per-error number.
 */
using System.Collections.Generic;
using List = System.Collections.Generic.List<object>;
using List3 = System.Collections.Generic.List<string>;
using tlsVersions = SBCmdSSLClient.TSSLVersions;
using tlsVersionList = System.Collections.Generic.List<SBCmdSSLClient.TSSLVersions>;
using SBUtils;
using SBServerSharedTypes;
using SBSSLCommon;
using SBSSLClient;
using SBSSLClientUtils;
using SBSharedResource;
using SBStrUtils;
using SBSSLConstants;
using SBSessionPassword;
using SBCRL;
using SBTLSClient;
using SBERR;
using SBDTLSClient;
using SBDCLIOStream;
using SBDCLStreams;
using SBTLSRecordLayer;
using SBCmdSSLClient;
using SBSettings;
using SBSocket;
using SBClientServer;
using SBX509;
using SBRandom;
using SBDTLSRecordLayer;

namespace SBCmdSSLClient
{
    public static class __Global
    {
	public const int ERROR_FACILITY_CMDSSL = 163840;
	public const int ERROR_CMDSSL_ERROR_FLAG = 1 << 11;
	/// <summary>
	/// 163840 is 0x28000 and bit 11 is 0x800; their bits do not overlap, so OR-ing them with 1
	/// gives 0x28801, i.e. 165889.
	/// </summary>
	public const int SB_CMDSSL_ERROR_INVALID_REPLY =
	  ERROR_CMDSSL_ERROR_FLAG | ERROR_FACILITY_CMDSSL | 1;
    }
}
