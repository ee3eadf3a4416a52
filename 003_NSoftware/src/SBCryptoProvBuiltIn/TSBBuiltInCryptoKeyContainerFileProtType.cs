namespace SBCryptoProvBuiltIn
{
	/// <summary>
	/// Protection of a key container element as stored in FProtType: none, inherited from the
	/// enclosing element, or password-based.
	/// </summary>
	public enum TSBBuiltInCryptoKeyContainerFileProtType
	{
		cpNone,
		cpInherit,
		cpPassword
	}
}
