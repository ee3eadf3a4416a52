namespace SBSettings
{
	/// <summary>
	/// Record of a registered crypto provider, held in the provider manager's list (SBCryptoProvManager); no member of it is read yet.
	/// </summary>
	public struct TSBCryptoProviderInfo
	{
	}
}
