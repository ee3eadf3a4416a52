using System.Security.Cryptography;

/// <summary>
/// Password vault key derivation: PBKDF2-HMAC-SHA256 (RFC 8018 5.2) of the UTF-8 password over the
/// UTF-8 salt, 10000 iterations, 24 octets — the key length of the vault's cipher (the message
/// encryptor's default content algorithm, 3DES, takes the given key as it is). The tree fixes no
/// KDF; this is the plainest one the callers imply (sbx200d5 Password/EntryPassword/Salt setters).
/// </summary>
public static class sbx200v5
{
	private const int Iterations = 10000;
	private const int KeyLength = 24;

	public static byte[] a(string A_0, string A_1)
	{
		byte[] password = SBStrUtils.__Global.StrToUTF8(A_0 ?? "");
		byte[] salt = SBStrUtils.__Global.StrToUTF8(A_1 ?? "");
		return Rfc2898DeriveBytes.Pbkdf2(password ?? new byte[0], salt ?? new byte[0], Iterations, HashAlgorithmName.SHA256, KeyLength);
	}
}
