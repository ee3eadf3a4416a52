/// <summary>
/// The GetXxx the TimestampInfo wrapper (NSoftware/SecureBlackbox/TimestampInfo.cs) calls on its core, the glue's
/// TimestampInfo (sbx200ak.cs, joined as TimestampInfoImpl), whose own accessors are named getXxx.
/// </summary>
public partial class TimestampInfo
{
	public long GetAccuracy()
	{
		return getAccuracy();
	}

	public byte[] GetBytes()
	{
		return getBytes();
	}

	public int GetChainValidationDetails()
	{
		return getChainValidationDetails();
	}

	public int GetChainValidationResult()
	{
		return getChainValidationResult();
	}

	public string GetHashAlgorithm()
	{
		return getHashAlgorithm();
	}

	public byte[] GetSerialNumber()
	{
		return getSerialNumber();
	}

	public string GetTime()
	{
		return getTime();
	}

	public int GetTimestampType()
	{
		return getTimestampType();
	}

	public string GetTSAName()
	{
		return getTSAName();
	}

	public string GetValidationLog()
	{
		return getValidationLog();
	}

	public int GetValidationResult()
	{
		return getValidationResult();
	}
}
