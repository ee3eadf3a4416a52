namespace nsoftware.SecureBlackbox
{
	/// <summary>
	/// The GetXxx the TLSClientEntry wrapper calls on its core, the glue's server connection entry (sbx200bn, made by the
	/// TLS/DTLS server cores as (connection ID, remote address, remote port) plus the connection summary).
	/// </summary>
	internal static class TLSClientEntryNames
	{
		public static string GetAddress(this SBX200B.sbx200bn entry) { return entry.c(); }
		public static long GetID(this SBX200B.sbx200bn entry) { return entry.e(); }
		public static int GetPort(this SBX200B.sbx200bn entry) { return entry.f(); }
		public static int GetChainValidationResult(this SBX200B.sbx200bn entry) { return entry.g(); }
		public static int GetChainValidationDetails(this SBX200B.sbx200bn entry) { return entry.h(); }
		public static string GetCiphersuite(this SBX200B.sbx200bn entry) { return entry.j(); }
		public static bool GetClientAuthenticated(this SBX200B.sbx200bn entry) { return entry.k(); }
		public static string GetDigestAlgorithm(this SBX200B.sbx200bn entry) { return entry.m(); }
		public static string GetEncryptionAlgorithm(this SBX200B.sbx200bn entry) { return entry.n(); }
		public static string GetKeyExchangeAlgorithm(this SBX200B.sbx200bn entry) { return entry.o(); }
		public static int GetKeyExchangeKeyBits(this SBX200B.sbx200bn entry) { return entry.p(); }
		public static string GetNamedECCurve(this SBX200B.sbx200bn entry) { return entry.r(); }
		public static bool GetPFSCipher(this SBX200B.sbx200bn entry) { return entry.s(); }
		public static int GetPublicKeyBits(this SBX200B.sbx200bn entry) { return entry.t(); }
		public static bool GetResumedSession(this SBX200B.sbx200bn entry) { return entry.u(); }
		public static bool GetSecureConnection(this SBX200B.sbx200bn entry) { return entry.v(); }
		public static string GetSignatureAlgorithm(this SBX200B.sbx200bn entry) { return entry.w(); }
		public static int GetSymmetricKeyBits(this SBX200B.sbx200bn entry) { return entry.x(); }
		public static int GetSymmetricBlockSize(this SBX200B.sbx200bn entry) { return entry.y(); }
		public static long GetTotalBytesSent(this SBX200B.sbx200bn entry) { return entry.z(); }
		public static long GetTotalBytesReceived(this SBX200B.sbx200bn entry) { return entry.aa(); }
		public static string GetValidationLog(this SBX200B.sbx200bn entry) { return entry.ab(); }
		public static string GetVersion(this SBX200B.sbx200bn entry) { return entry.ac(); }
	}
}
