using System;
using System.Text;
using Xunit;

// The same jobs through the library's provider classes (built-in crypto provider chosen by the default manager):
// SHA-256 and HMAC-SHA256 against FIPS 180-4 / RFC 4231, RSA generation with SHA-256 PKCS#1 sign and verify.
public class CryptoProviderTests
{
	[Fact]
	public void HashFunctionGivesTheFips180AndRfc4231Digests()
	{
		byte[] sha = SBHashFunction.TElHashFunction.Hash(SBConstants.__Global.SB_ALGORITHM_DGST_SHA256, Encoding.ASCII.GetBytes("abc"));
		Assert.Equal("ba7816bf8f01cfea414140de5dae2223b00361a396177a9cb410ff61f20015ad", Convert.ToHexString(sha).ToLowerInvariant());

		SBHashFunction.TElHMACKeyMaterial key = new SBHashFunction.TElHMACKeyMaterial();
		key.Key = Encoding.ASCII.GetBytes("Jefe");
		byte[] mac = SBHashFunction.TElHashFunction.Hash(SBConstants.__Global.SB_ALGORITHM_MAC_HMACSHA256, key, Encoding.ASCII.GetBytes("what do ya want for nothing?"));
		Assert.Equal("5bdcc146bf60754e6a042426089575c75a003f089d2739839dec58b964ec3843", Convert.ToHexString(mac).ToLowerInvariant());
	}

	[Fact]
	public void RsaPublicKeyCryptoSignsAndVerifiesAndRejectsATamperedMessage()
	{
		SBPublicKeyCrypto.TElRSAKeyMaterial km = new SBPublicKeyCrypto.TElRSAKeyMaterial();
		km.Generate(1024);
		SBPublicKeyCrypto.TElRSAPublicKeyCrypto crypto = new SBPublicKeyCrypto.TElRSAPublicKeyCrypto((byte[])SBConstants.__Global.SB_OID_SHA256_RSAENCRYPTION);
		crypto.KeyMaterial = km;
		byte[] data = Encoding.ASCII.GetBytes("certificate request body");
		byte[] sig = null;
		int size = 0;
		crypto.SignDetached(data, 0, data.Length, ref sig, 0, ref size);
		sig = new byte[size];
		crypto.SignDetached(data, 0, data.Length, ref sig, 0, ref size);
		Assert.Equal(128, size);
		Assert.Equal(SBPublicKeyCrypto.TSBPublicKeyVerificationResult.pkvrSuccess, crypto.VerifyDetached(data, 0, data.Length, sig, 0, size));
		data[0] ^= 1;
		Assert.Equal(SBPublicKeyCrypto.TSBPublicKeyVerificationResult.pkvrInvalidSignature, crypto.VerifyDetached(data, 0, data.Length, sig, 0, size));
	}

	[Fact]
	public void RsaPssWithTheMgf1OfItsHashSignsAndVerifies()
	{
		SBPublicKeyCrypto.TElRSAKeyMaterial km = new SBPublicKeyCrypto.TElRSAKeyMaterial();
		km.Generate(1024);
		SBPublicKeyCrypto.TElRSAPublicKeyCrypto crypto = new SBPublicKeyCrypto.TElRSAPublicKeyCrypto((SBCryptoProv.TElCustomCryptoProvider)null);
		crypto.KeyMaterial = km;
		crypto.CryptoType = SBPublicKeyCrypto.TSBRSAPublicKeyCryptoType.rsapktPSS;
		crypto.HashAlgorithm = SBConstants.__Global.SB_ALGORITHM_DGST_SHA256;
		crypto.MGFAlgorithm = SBConstants.__Global.MGF1AlgorithmByHash(SBConstants.__Global.SB_ALGORITHM_DGST_SHA256);
		crypto.SaltSize = 32;
		byte[] data = Encoding.ASCII.GetBytes("server key exchange");
		byte[] sig = null;
		int size = 0;
		crypto.SignDetached(data, 0, data.Length, ref sig, 0, ref size);
		sig = new byte[size];
		crypto.SignDetached(data, 0, data.Length, ref sig, 0, ref size);
		Assert.Equal(SBPublicKeyCrypto.TSBPublicKeyVerificationResult.pkvrSuccess, crypto.VerifyDetached(data, 0, data.Length, sig, 0, size));
	}

	[Fact]
	public void Poly1305TagCoversTheWholeMessageFedInChunksAndAfterReset()
	{
		// RFC 8439 section 2.5.2.
		SBHashFunction.TElHMACKeyMaterial key = new SBHashFunction.TElHMACKeyMaterial();
		key.Key = Convert.FromHexString("85d6be7857556d337f4452fe42d506a80103808afb0db2fd4abff6af4149f51b");
		byte[] msg = Encoding.ASCII.GetBytes("Cryptographic Forum Research Group");
		SBHashFunction.TElHashFunction mac = new SBHashFunction.TElHashFunction(SBConstants.__Global.SB_ALGORITHM_MAC_POLY1305, key);
		mac.Update(msg, 0, 10);
		mac.Update(msg, 10, msg.Length - 10);
		Assert.Equal("a8061dc1305136c6c22b8baf0c0127a9", Convert.ToHexString(mac.Finish()).ToLowerInvariant());
		mac.Reset();
		mac.Update(msg);
		Assert.Equal("a8061dc1305136c6c22b8baf0c0127a9", Convert.ToHexString(mac.Finish()).ToLowerInvariant());
	}

	[Fact]
	public void BuiltInProviderVerifiesADetachedRsaSignature()
	{
		SBCryptoProvBuiltIn.TElBuiltInCryptoProvider prov = new SBCryptoProvBuiltIn.TElBuiltInCryptoProvider();
		SBCryptoProv.TElCustomCryptoKey key = prov.CreateKey(SBConstants.__Global.SB_ALGORITHM_PK_RSA, 0);
		key.Generate(1024);
		int alg = SBConstants.__Global.SB_ALGORITHM_PK_RSA;
		byte[] data = Encoding.ASCII.GetBytes("certificate request body");
		byte[] sig = null;
		int size = 0;
		prov.Sign(alg, key, true, data, 0, data.Length, ref sig, 0, ref size);
		sig = new byte[size];
		prov.Sign(alg, key, true, data, 0, data.Length, ref sig, 0, ref size);
		Assert.Equal(SBCryptoProv.__Global.SB_VR_SUCCESS, prov.VerifyDetached(alg, key, data, 0, data.Length, sig, 0, size));
		data[0] ^= 1;
		Assert.Equal(SBCryptoProv.__Global.SB_VR_INVALID_SIGNATURE, prov.VerifyDetached(alg, key, data, 0, data.Length, sig, 0, size));
	}

	[Fact]
	public void BuiltInRsaPublicCopyHoldsNoPrivateExponentAndEqualsTheKeyOnPublicParts()
	{
		SBCryptoProvBuiltIn.TElBuiltInCryptoProvider prov = new SBCryptoProvBuiltIn.TElBuiltInCryptoProvider();
		SBCryptoProv.TElCustomCryptoKey key = prov.CreateKey(SBConstants.__Global.SB_ALGORITHM_PK_RSA, 0);
		key.Generate(1024);
		SBCryptoProv.TElCustomCryptoKey pub = key.ClonePublic();
		Assert.Empty(pub.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_RSA_D, null));
		Assert.True(key.Equals(pub, true));
		Assert.False(key.Equals(pub, false));
	}

	[Fact]
	public void BuiltInEcKeyGivesTheNewPointAfterItsCoordinatesAreSet()
	{
		using var first = System.Security.Cryptography.ECDsa.Create(System.Security.Cryptography.ECCurve.NamedCurves.nistP256);
		using var second = System.Security.Cryptography.ECDsa.Create(System.Security.Cryptography.ECCurve.NamedCurves.nistP256);
		var p1 = first.ExportParameters(false).Q;
		var p2 = second.ExportParameters(false).Q;
		byte[] q1 = new byte[65];
		q1[0] = 0x04;
		p1.X.CopyTo(q1, 1);
		p1.Y.CopyTo(q1, 33);
		byte[] q2 = new byte[65];
		q2[0] = 0x04;
		p2.X.CopyTo(q2, 1);
		p2.Y.CopyTo(q2, 33);
		SBCryptoProvBuiltIn.TElBuiltInCryptoProvider prov = new SBCryptoProvBuiltIn.TElBuiltInCryptoProvider();
		SBCryptoProv.TElCustomCryptoKey key = prov.CreateKey(SBConstants.__Global.SB_ALGORITHM_PK_EC, 0);
		key.SetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_CURVE, SBConstants.__Global.SB_OID_EC_SECP256R1);
		key.SetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_Q, q1);
		Assert.Equal(q1, key.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_Q, null));
		key.SetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_QX, p2.X);
		key.SetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_QY, p2.Y);
		Assert.Equal(q2, key.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_Q, null));
	}
}
