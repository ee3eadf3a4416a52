namespace SBCMSUtils
{
	/// <summary>
	/// Flags of TElCMSSignature.SigningOptions named by their callers. The values take the bits
	/// that the signature code does not already test by number (2, 8, 64, 256, 1024, 2048, 8192
	/// and 16384 are used as plain numbers there).
	/// </summary>
	public enum TSBCMSSigningOption
	{
		cmsoDetachedSignature = 1,
		cmsoAddCertsAndCRLsInFullFormat = 4,
		cmsoEnvelopeReversed = 16,
		cmsoSignatureSidesReversed = 32,
		cmsoIgnoreInvalidUnsignedAttributes = 128,
		cmsoATSHashIndexPastVersionCompatibility = 512
	}
}
