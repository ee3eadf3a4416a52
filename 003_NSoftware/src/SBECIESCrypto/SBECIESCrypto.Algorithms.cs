using System;
using SBBaseClasses;
using SBSymmetricCrypto;

namespace SBECIESCrypto
{
	/// <summary>
	/// The algorithms TElECIESCrypto accepts: block ciphers that the symmetric factory runs in CBC
	/// with a fixed key length, the hashes its KDF runs on and the HMACs of its tag.
	/// </summary>
	public static class __Global
	{
		public static readonly int[] SB_ENC_ALGORITHMS = new int[] {
			28674, 28675, 28677, 28678, 28679, 28691, 28694, 28695, 28696, 28697, 28698, 28699, 28704 };

		public static readonly int[] SB_HASH_ALGORITHMS = new int[] {
			28929, 28930, 28932, 28933, 28934, 28935, 28937 };

		public static readonly int[] SB_MAC_ALGORITHMS = new int[] {
			29441, 29442, 29443, 29444, 29445, 29446, 29447 };
	}

	public class EElECIESCryptoError : ESecureBlackboxError
	{
		public EElECIESCryptoError(String AMessage) : base(AMessage)
		{
		}

		public EElECIESCryptoError(Int32 AErrorCode, String AMessage) : base(AErrorCode, AMessage)
		{
		}
	}

	public partial class TElECIESCrypto
	{
		/// <summary>
		/// Bytes of one coordinate of the recipient's curve, the same rule as InitializeEncryption
		/// uses for the ephemeral key: ceil(bits/8) over a prime field, ceil((bits-1)/8) over F(2^m).
		/// </summary>
		int CoordinateSize()
		{
			int bits = SBUtils.__Global.BufferBitCount(FKeyMaterial.P, 0, (FKeyMaterial.P == null ? 0 : FKeyMaterial.P.Length));
			if (FKeyMaterial.FieldType == 24577)
				return (bits + 7) >> 3;
			return (bits + 7 - 1) >> 3;
		}

		/// <summary>
		/// Starts a message to decrypt: the sender's ephemeral key (0x04 || X || Y) is collected
		/// from the first 1 + 2 * coordinate-size input bytes, the tag is held back from the end.
		/// </summary>
		public void InitializeDecryption()
		{
			if (FKeyMaterial == null)
				throw new EElECIESCryptoError("Key material is not set");
			if (FSymmetricCrypto != null)
			{
				object cryptoObject = FSymmetricCrypto;
				SBUtils.__Global.FreeAndNil(ref cryptoObject);
				FSymmetricCrypto = (TElSymmetricCrypto)cryptoObject;
			}
			FPubKeySize = 1 + 2 * CoordinateSize();
			FPubKey = SBUtils.__Global.EmptyArray();
			FMAC = SBUtils.__Global.EmptyArray();
			if (FInputEncoding == TSBSymmetricCryptoEncoding.skeBase64)
				SBEncoding.__Global.B64InitializeDecoding(ref FInB64Ctx);
		}

		/// <summary>
		/// Upper bound of the output of a whole-buffer Encrypt/Decrypt of InSize bytes: ephemeral
		/// key, ciphertext padded to whole blocks and tag, with the Base64 growth or shrink of the
		/// chosen encodings.
		/// </summary>
		protected Int32 EstimatedOutputSize(Int32 InSize, Boolean Encrypt)
		{
			int keyLen = 0, blockLen = 0;
			TElSymmetricCryptoFactory factory = new TElSymmetricCryptoFactory();
			try
			{
				factory.CryptoProvider = FCryptoProvider;
				factory.CryptoProviderManager = FCryptoProviderManager;
				factory.GetDefaultKeyAndBlockLengths(FEncAlgorithm, ref keyLen, ref blockLen);
			}
			finally
			{
				object factoryObject = factory;
				SBUtils.__Global.FreeAndNil(ref factoryObject);
			}
			if (blockLen <= 0)
				blockLen = 1;
			int pubKeySize = 1 + 2 * CoordinateSize();
			int dataSize = InSize;
			if (FInputEncoding == TSBSymmetricCryptoEncoding.skeBase64)
				dataSize = ((dataSize + 3) >> 2) * 3;
			int result;
			if (Encrypt)
			{
				int cipherSize = (dataSize / blockLen + 1) * blockLen;
				result = pubKeySize + cipherSize + FTagSize;
			}
			else
			{
				result = dataSize - pubKeySize - FTagSize;
				if (result < 0)
					result = 0;
			}
			if (FOutputEncoding == TSBSymmetricCryptoEncoding.skeBase64)
				result = (((result + 2) / 3) << 2) + 4;
			if (result == 0)
				result = 1;
			return result;
		}
	}
}
