/// <summary>
/// The names the ConnectionInfo wrapper (NSoftware/SecureBlackbox/ConnectionInfo.cs) reads on its core, the glue's
/// connection summary (ConnectionInfoCore): the algorithm and version texts the core gives as GetXxxName.
/// </summary>
public partial class ConnectionInfo
{
	public string GetDigestAlgorithm()
	{
		return GetDigestAlgorithmName();
	}

	public string GetEncryptionAlgorithm()
	{
		return GetEncryptionAlgorithmName();
	}

	public string GetKeyExchangeAlgorithm()
	{
		return GetKeyExchangeAlgorithmName();
	}

	public string GetSignatureAlgorithm()
	{
		return GetSignatureAlgorithmName();
	}

	public string GetVersion()
	{
		return GetVersionName();
	}
}
