namespace SBPublicKeyCrypto
{
	public partial class TElECDHPublicKeyCrypto
	{
		/// <summary>
		/// ECDH output sizes over the key's curve: decryption gives the shared X coordinate in the
		/// field's byte length, encryption the key's own public point (04 || X || Y at most).
		/// ECDH neither signs nor verifies.
		/// </summary>
		protected internal override int EstimateOutputSize(byte[] InBuffer, int InIndex, int InSize, TSBPublicKeyOperation Operation)
		{
			if (Operation != TSBPublicKeyOperation.pkoEncrypt && Operation != TSBPublicKeyOperation.pkoDecrypt)
				throw new EElPublicKeyCryptoError("Unsupported operation");
			if (!(FKeyMaterial is TElECKeyMaterial))
				throw new EElPublicKeyCryptoError("Bad key material");
			int size = (((TElECKeyMaterial)FKeyMaterial).FieldBits + 7) >> 3;
			if (Operation == TSBPublicKeyOperation.pkoDecrypt)
				return size;
			return 2 * size + 1;
		}
	}
}
namespace SBCryptoProvBuiltInPKI
{
	public partial class TElBuiltInECDHPublicKeyCrypto
	{
		/// <summary>
		/// Decryption writes the shared X coordinate in the field's byte length, encryption the
		/// key's public point (04 || X || Y at most); no signature form.
		/// </summary>
		public override long EstimateOutputSize(byte[] InBuffer, long InIndex, long InSize, TSBBuiltInPublicKeyOperation Operation)
		{
			if (Operation != TSBBuiltInPublicKeyOperation.pkoEncrypt && Operation != TSBBuiltInPublicKeyOperation.pkoDecrypt)
				throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88067, "Unsupported operation");
			if (!(FKeyMaterial is TElBuiltInECCryptoKey))
				throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88070, "Bad key material");
			long size = (((TElBuiltInECCryptoKey)FKeyMaterial).FDomainParameters.FieldBits + 7) >> 3;
			if (Operation == TSBBuiltInPublicKeyOperation.pkoDecrypt)
				return size;
			return 2 * size + 1;
		}
	}
}
