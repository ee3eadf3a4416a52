namespace SBPublicKeyCrypto
{
	public partial class TElECDSAPublicKeyCrypto
	{
		/// <summary>
		/// Upper bound of an ECDSA signature over the key's curve: r || s of the order's byte
		/// size each for the plain OIDs, else DER SEQUENCE { INTEGER r, INTEGER s } with a
		/// possible leading zero per integer. ECDSA neither encrypts nor decrypts.
		/// </summary>
		protected internal override int EstimateOutputSize(byte[] InBuffer, int InIndex, int InSize, TSBPublicKeyOperation Operation)
		{
			if (Operation == TSBPublicKeyOperation.pkoEncrypt || Operation == TSBPublicKeyOperation.pkoDecrypt)
				throw new EElPublicKeyCryptoError("Unsupported operation");
			if (!(FKeyMaterial is TElECKeyMaterial))
				throw new EElPublicKeyCryptoError("Bad key material");
			byte[] n = ((TElECKeyMaterial)FKeyMaterial).N;
			int size = (SBUtils.__Global.BufferBitCount(n, 0, n == null ? 0 : n.Length) + 7) >> 3;
			if (size == 0)
			{
				byte[] p = ((TElECKeyMaterial)FKeyMaterial).P;
				size = (p == null ? 0 : p.Length) + 1;
			}
			if (FPlainECDSA)
				return 2 * size;
			return 2 * (size + 1 + 2) + 4;
		}
	}
}
