namespace SBRSA
{
	/// <summary>
	/// RSA public key record, named by the encapsulated-key container file (alias TSBPublicKey); no member of it is read yet.
	/// </summary>
	public struct TSBRSAPublicKey
	{
	}

	/// <summary>
	/// RSA private key record, named by the encapsulated-key container file (alias TSBPrivateKey); no member of it is read yet.
	/// </summary>
	public struct TSBRSAPrivateKey
	{
	}
}
