namespace SBDomainKeys
{
	/// <summary>
	/// Key types of a DomainKeys public key record ("k=" tag); RSA is the one the format defines.
	/// </summary>
	public static class TDKKeyType
	{
		public const short ktRSA = 0;
	}
}
