using System;
using System.Text;
using Xunit;
using SBCryptoProv;
using SBSymmetricCrypto;

// Chunk B pieces written in issue #9: IDEA in the extended built-in provider, ECIES (TElECIESCrypto).
public class CryptoMoreTests
{
	static byte[] Run(TElSymmetricCrypto c, byte[] data, bool encrypt)
	{
		byte[] outBuf = null;
		int size = 0;
		if (encrypt) c.Encrypt(data, 0, data.Length, ref outBuf, 0, ref size); else c.Decrypt(data, 0, data.Length, ref outBuf, 0, ref size);
		outBuf = new byte[size];
		if (encrypt) c.Encrypt(data, 0, data.Length, ref outBuf, 0, ref size); else c.Decrypt(data, 0, data.Length, ref outBuf, 0, ref size);
		Array.Resize(ref outBuf, size);
		return outBuf;
	}

	[Fact]
	public void IdeaGivesTheLaiMasseyVectorAndCbcRoundTrips()
	{
		TElCustomCryptoProvider prov = SBCryptoProvBuiltInEx.__Global.BuiltInCryptoProviderEx();
		TElSymmetricKeyMaterial km = new TElSymmetricKeyMaterial(prov);
		km.Key = Convert.FromHexString("00010002000300040005000600070008");
		TElIDEASymmetricCrypto ecb = new TElIDEASymmetricCrypto(28692, TSBSymmetricCryptoMode.cmECB, prov);
		ecb.KeyMaterial = km;
		ecb.Padding = TSBSymmetricCipherPadding.cpNone;
		byte[] ct = Run(ecb, Convert.FromHexString("0000000100020003"), true);
		Assert.Equal("11FBED2B01986DE5", Convert.ToHexString(ct));
		Assert.Equal("0000000100020003", Convert.ToHexString(Run(ecb, ct, false)));

		// CBC with PKCS#5 padding over several blocks, a key with 0 words (the 65536 case of the multiplication).
		km.Key = Convert.FromHexString("000000000000000000000000FFFF0001");
		km.IV = Convert.FromHexString("0102030405060708");
		TElIDEASymmetricCrypto cbc = new TElIDEASymmetricCrypto(28692, TSBSymmetricCryptoMode.cmCBC, prov);
		cbc.KeyMaterial = km;
		cbc.Padding = TSBSymmetricCipherPadding.cpPKCS5;
		byte[] msg = Encoding.ASCII.GetBytes("IDEA runs 8.5 rounds over 16-bit words.");
		byte[] enc = Run(cbc, msg, true);
		// Value from a second IDEA implementation (the Python cryptography package).
		Assert.Equal("CEB22A591A35832D0A5FE72856065538AF8CC7D00A36D2DF45D597674EAF315008A58D7EB974CAE2", Convert.ToHexString(enc));
		Assert.Equal(msg, Run(cbc, enc, false));
	}

	static byte[] EciesRun(SBECIESCrypto.TElECIESCrypto c, byte[] data, bool encrypt, out bool ok)
	{
		byte[] outBuf = null;
		int size = 0;
		ok = true;
		if (encrypt) c.Encrypt(data, 0, data.Length, ref outBuf, 0, ref size); else c.Decrypt(data, 0, data.Length, ref outBuf, 0, ref size);
		outBuf = new byte[size];
		if (encrypt) c.Encrypt(data, 0, data.Length, ref outBuf, 0, ref size); else ok = c.Decrypt(data, 0, data.Length, ref outBuf, 0, ref size);
		Array.Resize(ref outBuf, size);
		return outBuf;
	}

	[Fact]
	public void EciesOutputOpensWithDotNetEcdhAndDecryptionChecksTheTag()
	{
		using System.Security.Cryptography.ECDiffieHellman peer = System.Security.Cryptography.ECDiffieHellman.Create(System.Security.Cryptography.ECCurve.NamedCurves.nistP256);
		System.Security.Cryptography.ECParameters pp = peer.ExportParameters(false);
		SBPublicKeyCrypto.TElECKeyMaterial pub = new SBPublicKeyCrypto.TElECKeyMaterial();
		pub.Curve = 25101; // secp256r1
		pub.QX = pp.Q.X;
		pub.QY = pp.Q.Y;
		// AES-128-CBC, KDF1 over SHA-256, HMAC-SHA256 tag; X coordinate as the shared secret (the default).
		SBECIESCrypto.TElECIESCrypto enc = new SBECIESCrypto.TElECIESCrypto(28677, 28932, 29443, (TElCustomCryptoProvider)null);
		enc.KeyMaterial = pub;
		byte[] msg = Encoding.ASCII.GetBytes("ECIES message of more than one block");
		byte[] ct = EciesRun(enc, msg, true, out bool ok);
		Assert.Equal(65 + 48 + 32, ct.Length);

		// Open it by hand: ECDH with the ephemeral key, KDF1 (counters 0 and 1), CBC with a zero IV, tag over the ciphertext.
		System.Security.Cryptography.ECParameters ep = new System.Security.Cryptography.ECParameters { Curve = System.Security.Cryptography.ECCurve.NamedCurves.nistP256, Q = new System.Security.Cryptography.ECPoint { X = ct[1..33], Y = ct[33..65] } };
		using System.Security.Cryptography.ECDiffieHellman eph = System.Security.Cryptography.ECDiffieHellman.Create(ep);
		byte[] z = peer.DeriveRawSecretAgreement(eph.PublicKey);
		byte[] kdf = new byte[64];
		for (uint i = 0; i < 2; i++)
		{
			byte[] block = new byte[36];
			z.CopyTo(block, 0);
			System.Buffers.Binary.BinaryPrimitives.WriteUInt32BigEndian(block.AsSpan(32), i);
			System.Security.Cryptography.SHA256.HashData(block).CopyTo(kdf, 32 * (int)i);
		}
		byte[] body = ct[65..^32];
		Assert.Equal(System.Security.Cryptography.HMACSHA256.HashData(kdf[16..48], body), ct[^32..]);
		using (System.Security.Cryptography.Aes aes = System.Security.Cryptography.Aes.Create())
		{
			aes.Key = kdf[..16];
			Assert.Equal(msg, aes.DecryptCbc(body, new byte[16]));
		}

		// The library's own decryption with a generated key; a flipped ciphertext bit fails the tag.
		SBPublicKeyCrypto.TElECKeyMaterial km = new SBPublicKeyCrypto.TElECKeyMaterial();
		km.Curve = 25101;
		km.Generate();
		enc.KeyMaterial = km;
		ct = EciesRun(enc, msg, true, out ok);
		SBECIESCrypto.TElECIESCrypto dec = new SBECIESCrypto.TElECIESCrypto(28677, 28932, 29443, (TElCustomCryptoProvider)null);
		dec.KeyMaterial = km;
		Assert.Equal(msg, EciesRun(dec, ct, false, out ok));
		Assert.True(ok);
		ct[70] ^= 1;
		EciesRun(dec, ct, false, out ok);
		Assert.False(ok);
	}
}
