namespace nsoftware.SecureBlackbox
{
	/// <summary>
	/// Extends sbx200b9. The only callback added here is external signing keyed by connection.
	/// SignedData is an array, so a handler can write its result back into it.
	/// </summary>
	public interface IAutoproxyEvents : sbx200b9
	{
		// Fires when the external hardware signature creation is required.
		void FireExternalSign(
			long ConnectionID, string OperationId, string HashAlgorithm, string Pars,
			string Data, string[] SignedData);
	}
}
