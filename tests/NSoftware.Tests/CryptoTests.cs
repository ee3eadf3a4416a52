using System;
using System.Text;
using SBCryptoProv;
using SBCryptoProvBuiltIn;
using SBCryptoProvBuiltInHash;
using SBCryptoProvBuiltInSym;
using SBPublicKeyCrypto;
using Xunit;

// The crypto classes below the licence gate: the built-in provider's hash/MAC engine and
// ciphers, and RSA keys with signing through the public-key classes the library's PKI uses.
public class CryptoTests
{
	static string Hex(byte[] B)
	{
		return Convert.ToHexString(B).ToLowerInvariant();
	}

	static byte[] FromHex(string S)
	{
		return Convert.FromHexString(S);
	}

	[Fact]
	public void Sha256OfAbcGivesTheFips180Digest()
	{
		TElBuiltInHashFunction hash = new TElBuiltInHashFunction(0x7104, TSBHardwareCryptoUsePolicy.hcupAuto);
		byte[] data = Encoding.ASCII.GetBytes("abc");
		hash.Update(data, 0, data.Length);
		Assert.Equal("ba7816bf8f01cfea414140de5dae2223b00361a396177a9cb410ff61f20015ad", Hex(hash.Finish()));
	}

	[Fact]
	public void HmacSha256GivesTheRfc4231Tag()
	{
		TElBuiltInMACKey key = new TElBuiltInMACKey(SBCryptoProvBuiltIn.__Global.BuiltInCryptoProvider());
		key.Value = Encoding.ASCII.GetBytes("Jefe");
		TElBuiltInHashFunction mac = new TElBuiltInHashFunction(0x7303, TSBHardwareCryptoUsePolicy.hcupAuto, null, key);
		byte[] data = Encoding.ASCII.GetBytes("what do ya want for nothing?");
		mac.Update(data, 0, data.Length);
		Assert.Equal("5bdcc146bf60754e6a042426089575c75a003f089d2739839dec58b964ec3843", Hex(mac.Finish()));
	}

	static TElBuiltInSymmetricCrypto Aes128(TSBBuiltInSymmetricCryptoMode Mode, byte[] Key, byte[] IV)
	{
		TElBuiltInSymmetricCrypto crypto = new TElBuiltInSymmetricCryptoFactory().CreateInstance(28677, Mode);
		TElBuiltInSymmetricCryptoKey key = new TElBuiltInSymmetricCryptoKey(SBCryptoProvBuiltIn.__Global.BuiltInCryptoProvider());
		key.Value = Key;
		key.IV = IV;
		crypto.KeyMaterial = key;
		return crypto;
	}

	static byte[] Run(TElBuiltInSymmetricCrypto Crypto, byte[] Data, bool Encrypt)
	{
		byte[] output = null;
		int size = 0;
		if (Encrypt) Crypto.Encrypt(Data, 0, Data.Length, ref output, 0, ref size);
		else Crypto.Decrypt(Data, 0, Data.Length, ref output, 0, ref size);
		output = new byte[size];
		if (Encrypt) Crypto.Encrypt(Data, 0, Data.Length, ref output, 0, ref size);
		else Crypto.Decrypt(Data, 0, Data.Length, ref output, 0, ref size);
		Array.Resize(ref output, size);
		return output;
	}

	[Fact]
	public void AesCbcEncryptsTheSp80038aBlockAndPaddedDataRoundTrips()
	{
		byte[] key = FromHex("2b7e151628aed2a6abf7158809cf4f3c");
		byte[] iv = FromHex("000102030405060708090a0b0c0d0e0f");
		TElBuiltInSymmetricCrypto crypto = Aes128(TSBBuiltInSymmetricCryptoMode.cmCBC, key, iv);
		Assert.Equal("7649abac8119b246cee98e9b12e9197d", Hex(Run(crypto, FromHex("6bc1bee22e409f96e93d7e117393172a"), true)));

		crypto.Padding = TSBBuiltInSymmetricCipherPadding.cpPKCS5;
		byte[] text = Encoding.ASCII.GetBytes("thirty-three bytes of plain text!");
		byte[] cipher = Run(crypto, text, true);
		Assert.Equal(48, cipher.Length);
		Assert.Equal(text, Run(crypto, cipher, false));
	}

	[Fact]
	public void AesCbcDecryptionRefusesABrokenPadding()
	{
		byte[] key = FromHex("2b7e151628aed2a6abf7158809cf4f3c");
		TElBuiltInSymmetricCrypto crypto = Aes128(TSBBuiltInSymmetricCryptoMode.cmCBC, key, new byte[16]);
		crypto.Padding = TSBBuiltInSymmetricCipherPadding.cpPKCS5;
		byte[] cipher = Run(crypto, new byte[16], true);
		cipher[cipher.Length - 1] ^= 0x55;
		Assert.Throws<EElSymmetricCryptoError>(() => Run(crypto, cipher, false));
	}

	[Fact]
	public void RsaKeyGeneratedByTheLibrarySignsAndVerifies()
	{
		TElRSAKeyMaterial keyMaterial = new TElRSAKeyMaterial();
		keyMaterial.Generate(1024);
		Assert.True(keyMaterial.SecretKey);
		Assert.Equal(128, keyMaterial.PublicModulus.Length);

		TElRSAPublicKeyCrypto crypto = new TElRSAPublicKeyCrypto((byte[])SBConstants.__Global.SB_OID_SHA256_RSAENCRYPTION);
		crypto.KeyMaterial = keyMaterial;
		byte[] data = Encoding.ASCII.GetBytes("certificate request to sign");
		byte[] signature = null;
		int size = 0;
		crypto.SignDetached(data, 0, data.Length, ref signature, 0, ref size);
		signature = new byte[size];
		crypto.SignDetached(data, 0, data.Length, ref signature, 0, ref size);
		Array.Resize(ref signature, size);
		Assert.Equal(128, signature.Length);

		Assert.Equal(TSBPublicKeyVerificationResult.pkvrSuccess, crypto.VerifyDetached(data, 0, data.Length, signature, 0, signature.Length));
		data[0] ^= 1;
		Assert.Equal(TSBPublicKeyVerificationResult.pkvrInvalidSignature, crypto.VerifyDetached(data, 0, data.Length, signature, 0, signature.Length));
	}
}
