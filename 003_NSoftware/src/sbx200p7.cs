/// <summary>
/// Hash names of the one-time-password components (OTPClient/OTPServer "HashAlgorithm": SHA1, SHA256, SHA512 ...) to the
/// HMAC algorithm code the library's HOTP/TOTP classes take: the name tables' hash-name-to-MAC lookup.
/// </summary>
public static class sbx200p7
{
	public static int a(string hashAlgorithm)
	{
		return sbx200kj.d(hashAlgorithm);
	}
}
