using System;
using System.Linq;
using System.Text;
using Xunit;
using SBCryptoProv;
using SBSymmetricCrypto;

// IDEA in the extended built-in provider, ECIES (TElECIESCrypto),
// JSON Web Key / Encryption (TElJWKey, TElJWEncryption) under the JWS and JWE classes, RSA private key from N, E, D and signature from N, D, GCM and CCM in the built-in engine;
// ECDH shared secrets through TElECDHPublicKeyCrypto, GCM with the nonce set after initialisation, the chacha20-poly1305 tag.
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

	[Fact]
	public void EciesStreamEncryptionOfAnEmptyStreamGivesTheKeyAndTag()
	{
		SBPublicKeyCrypto.TElECKeyMaterial km = new SBPublicKeyCrypto.TElECKeyMaterial();
		km.Curve = 25101;
		km.Generate();
		SBECIESCrypto.TElECIESCrypto enc = new SBECIESCrypto.TElECIESCrypto(28677, 28932, 29443, (TElCustomCryptoProvider)null);
		enc.KeyMaterial = km;
		var outp = new System.IO.MemoryStream();
		enc.Encrypt(new System.IO.MemoryStream(new byte[0]), outp);
		byte[] ct = outp.ToArray();
		Assert.Equal(65 + 16 + 32, ct.Length); // ephemeral key, one padding block, tag
		SBECIESCrypto.TElECIESCrypto dec = new SBECIESCrypto.TElECIESCrypto(28677, 28932, 29443, (TElCustomCryptoProvider)null);
		dec.KeyMaterial = km;
		Assert.Empty(EciesRun(dec, ct, false, out bool ok));
		Assert.True(ok);
	}

	[Fact]
	public void JwsValidatesTheRfc7515VectorAndSignsWithAJwkFromAKeyMaterial()
	{
		SBJWCrypto.TElJWSignature jws = new SBJWCrypto.TElJWSignature();
		SBJWCrypto.TElJWKey hmac = jws.CreateKey("{\"kty\":\"oct\",\"k\":\"AyM1SysPpbyDfgZld3umj1qzKObwVMkoqQ-EstJQLr_T-1qS0gZH75aKtMN3Yj0iPS4hcgUuTwjAzZr1Z9CAow\"}");
		string rfc = "eyJ0eXAiOiJKV1QiLA0KICJhbGciOiJIUzI1NiJ9.eyJpc3MiOiJqb2UiLA0KICJleHAiOjEzMDA4MTkzODAsDQogImh0dHA6Ly9leGFtcGxlLmNvbS9pc19yb290Ijp0cnVlfQ.dBjftJeZ4CVP-mB92K27uhbUJU1p1r_wW1gFWFOEjXk";
		Assert.True(jws.Validate(rfc, hmac));
		Assert.False(jws.Validate(rfc.Replace(".dBj", ".eBj"), hmac));

		// EC key material -> JWK (private) -> ES256 signature; the public JWK text alone verifies it.
		SBPublicKeyCrypto.TElECKeyMaterial km = new SBPublicKeyCrypto.TElECKeyMaterial();
		km.Curve = 25101;
		km.Generate();
		jws = new SBJWCrypto.TElJWSignature();
		SBJWCrypto.TElJWKey priv = new SBJWCrypto.TElJWKey(jws);
		priv.LoadFromKeyMaterial(km);
		priv.KeyID = "k1";
		Assert.Equal(SBJWCrypto.TSBJWSignAlgorithm.jwsalES256, priv.GetSignAlgorithm());
		jws.PayloadAsString = "{\"sub\":\"device\"}";
		string signed = jws.SignToCompact(priv);
		string pubText = priv.SaveToString("", true, false);
		Assert.DoesNotContain("\"d\"", pubText);
		SBJWCrypto.TElJWSignature check = new SBJWCrypto.TElJWSignature();
		Assert.True(check.Validate(signed, check.CreateKey(pubText, true)));
		Assert.Contains("\"ES256\"", SBJWCrypto.__Global.Base64UrlDecode(signed.Split('.')[0]));
		Assert.Equal("{\"sub\":\"device\"}", check.PayloadAsString);

		// a detached signature checked first does not keep the next, attached message's payload out
		SBJWCrypto.TElJWSignature detached = new SBJWCrypto.TElJWSignature();
		detached.PayloadAsString = "detached payload";
		detached.DetachedContent = true;
		string split = detached.SignToCompact(hmac);
		Assert.Contains("..", split);
		SBJWCrypto.TElJWSignature reader = new SBJWCrypto.TElJWSignature();
		reader.PayloadAsString = "detached payload";
		Assert.True(reader.Validate(split, hmac));
		Assert.True(reader.Validate(rfc, hmac));
		Assert.StartsWith("{\"iss\":\"joe\"", reader.PayloadAsString);
		Assert.False(reader.DetachedContent);
	}

	[Fact]
	public void JweOpensTheRfc7516A3VectorAndRoundTripsThroughEachKeyFamily()
	{
		SBJWCrypto.TElJWEncryption jwe = new SBJWCrypto.TElJWEncryption();
		SBJWCrypto.TElJWKey kw = jwe.CreateKey("{\"kty\":\"oct\",\"k\":\"GawgguFyGrWKav7AX4VKUg\"}");
		string rfc = "eyJhbGciOiJBMTI4S1ciLCJlbmMiOiJBMTI4Q0JDLUhTMjU2In0.6KB707dM9YTIgHtLvtgWQ8mKwboJW3of9locizkDTHzBC2IlrT1oOQ.AxY8DCtDaGlsbGljb3RoZQ.KDlTtXchhZTGufMYmOYGS4HffxPSUrfmqCHXaI9wOGY.U0m_YmjN04DJvceFICbCVQ";
		Assert.True(jwe.TryDecrypt(rfc, kw));
		Assert.Equal("Live long and prosper.", jwe.PlaintextAsString);
		Assert.False(jwe.TryDecrypt(rfc.Substring(0, rfc.Length - 2) + "QQ", kw));
		Assert.Equal(SBJWCrypto.TSBJWDecryptionResult.jwdrInvalidAuthTag, jwe.Results[0]);

		// RSA-OAEP + A256GCM with deflate, and ECDH-ES + A128CBC-HS256 in JSON form with aad.
		SBPublicKeyCrypto.TElRSAKeyMaterial rsaKm = new SBPublicKeyCrypto.TElRSAKeyMaterial();
		rsaKm.Generate(2048);
		SBPublicKeyCrypto.TElECKeyMaterial ecKm = new SBPublicKeyCrypto.TElECKeyMaterial();
		ecKm.Curve = 25102;
		ecKm.Generate();
		foreach (SBPublicKeyCrypto.TElPublicKeyMaterial km in new SBPublicKeyCrypto.TElPublicKeyMaterial[] { rsaKm, ecKm })
		{
			SBJWCrypto.TElJWKey priv = new SBJWCrypto.TElJWKey(jwe);
			priv.LoadFromKeyMaterial(km);
			SBJWCrypto.TElJWKey pub = jwe.CreateKey(priv.SaveToString("", true, true), true);
			SBJWCrypto.TElJWEncryption enc = new SBJWCrypto.TElJWEncryption();
			enc.PlaintextAsString = "moved by key family " + pub.KeyType;
			string text;
			if (pub.KeyType == SBJWCrypto.TSBJWKeyType.jwkRSA)
			{
				enc.EncAlgorithm = SBJWCrypto.TSBJWEncAlgorithm.jwealA256GCM;
				enc.Compression = SBJWCrypto.TSBJWCompression.jwcDeflate;
				text = enc.EncryptToCompact(pub);
				Assert.Contains("RSA-OAEP", SBJWCrypto.__Global.Base64UrlDecode(text.Split('.')[0]));
			}
			else
			{
				enc.AddAuthData = new byte[] { 1, 2, 3 };
				text = enc.EncryptToJSON(pub).Write();
				Assert.Contains("\"aad\"", text);
			}
			SBJWCrypto.TElJWEncryption dec = new SBJWCrypto.TElJWEncryption();
			Assert.True(dec.TryDecrypt(text, priv));
			Assert.Equal("moved by key family " + pub.KeyType, dec.PlaintextAsString);
		}

		// A JWK saved under a password (PBES2-HS256+A128KW) loads back only with that password.
		SBJWCrypto.TElJWKey secret = jwe.CreatePasswordKey("0123456789abcdef");
		string wrapped = secret.SaveToString("pass word", false, false);
		Assert.Equal(5, wrapped.Split('.').Length);
		SBJWCrypto.TElJWKey back = new SBJWCrypto.TElJWKey(jwe);
		back.LoadFromString(wrapped, "pass word", SBJWCrypto.TSBJWKeyUse.jwuseUnknown, SBJWCrypto.TSBJWKeyType.jwkUnknown);
		Assert.Equal(Encoding.ASCII.GetBytes("0123456789abcdef"), back.KeyValue);
		Assert.ThrowsAny<Exception>(() => back.LoadFromString(wrapped, "other", SBJWCrypto.TSBJWKeyUse.jwuseUnknown, SBJWCrypto.TSBJWKeyType.jwkUnknown));
	}

	[Fact]
	public void RsaPrivateKeyIsRebuiltFromModulusAndExponentsAlone()
	{
		using System.Security.Cryptography.RSA rsa = System.Security.Cryptography.RSA.Create(1024);
		System.Security.Cryptography.RSAParameters p = rsa.ExportParameters(true);
		SBPublicKeyCrypto.TElRSAKeyMaterial km = new SBPublicKeyCrypto.TElRSAKeyMaterial();
		byte[] blob = null;
		int size = 0;
		Assert.False(km.EncodePrivateKey(p.Modulus, p.Exponent, p.D, ref blob, ref size));
		blob = new byte[size];
		Assert.True(km.EncodePrivateKey(p.Modulus, p.Exponent, p.D, ref blob, ref size));
		using System.Security.Cryptography.RSA back = System.Security.Cryptography.RSA.Create();
		back.ImportRSAPrivateKey(blob.AsSpan(0, size), out _);
		System.Security.Cryptography.RSAParameters q = back.ExportParameters(true);
		Assert.True(new System.Numerics.BigInteger(q.P, true, true) * new System.Numerics.BigInteger(q.Q, true, true) == new System.Numerics.BigInteger(p.Modulus, true, true));
		byte[] sig = back.SignData(new byte[] { 1, 2, 3 }, System.Security.Cryptography.HashAlgorithmName.SHA256, System.Security.Cryptography.RSASignaturePadding.Pkcs1);
		Assert.True(rsa.VerifyData(new byte[] { 1, 2, 3 }, sig, System.Security.Cryptography.HashAlgorithmName.SHA256, System.Security.Cryptography.RSASignaturePadding.Pkcs1));
		// PKCS#1 v1.5 signature from modulus and private exponent alone; .NET verifies it.
		byte[] hash = System.Security.Cryptography.SHA256.HashData(new byte[] { 4, 5, 6 });
		byte[] digestInfo = Convert.FromHexString("3031300D060960864801650304020105000420").Concat(hash).ToArray();
		byte[] rawSig = null;
		int rawSize = 0;
		SBRSA.__Global.Sign(digestInfo, p.Modulus, p.D, ref rawSig, ref rawSize, null);
		rawSig = new byte[rawSize];
		Assert.True(SBRSA.__Global.Sign(digestInfo, p.Modulus, p.D, ref rawSig, ref rawSize, null));
		Assert.True(rsa.VerifyHash(hash, rawSig, System.Security.Cryptography.HashAlgorithmName.SHA256, System.Security.Cryptography.RSASignaturePadding.Pkcs1));
		byte[] wrongD = (byte[])p.D.Clone();
		wrongD[^1] ^= 2;
		size = 4096;
		blob = new byte[size];
		Assert.False(km.EncodePrivateKey(p.Modulus, p.Exponent, wrongD, ref blob, ref size));
	}

	static byte[] Aead(TElSymmetricCrypto c, byte[] aad, byte[] data, bool encrypt)
	{
		byte[] outBuf = null;
		int size = 0;
		if (encrypt) c.EncryptAEAD(aad, 0, aad.Length, data, 0, data.Length, ref outBuf, 0, ref size); else c.DecryptAEAD(aad, 0, aad.Length, data, 0, data.Length, ref outBuf, 0, ref size);
		outBuf = new byte[size];
		if (encrypt) c.EncryptAEAD(aad, 0, aad.Length, data, 0, data.Length, ref outBuf, 0, ref size); else c.DecryptAEAD(aad, 0, aad.Length, data, 0, data.Length, ref outBuf, 0, ref size);
		Array.Resize(ref outBuf, size);
		return outBuf;
	}

	[Fact]
	public void AesGcmGivesTheNistVectorAgreesWithDotNetAndRejectsATamperedTag()
	{
		TElSymmetricKeyMaterial km = new TElSymmetricKeyMaterial();
		km.Key = new byte[16];
		TElAESSymmetricCrypto gcm = new TElAESSymmetricCrypto(28677, TSBSymmetricCryptoMode.cmGCM);
		gcm.KeyMaterial = km;
		gcm.Nonce = new byte[12];
		// SP 800-38D test case 2: zero key, zero IV, one zero block.
		Assert.Equal("0388DACE60B6A392F328C2B971B2FE78AB6E47D42CEC13BDF53A67B21257BDDF", Convert.ToHexString(Aead(gcm, new byte[0], new byte[16], true)));

		// Odd-sized associated data and payload against .NET's AesGcm.
		byte[] key = Convert.FromHexString("FEFFE9928665731C6D6A8F9467308308FEFFE9928665731C6D6A8F9467308308");
		byte[] nonce = Convert.FromHexString("CAFEBABEFACEDBADDECAF888");
		byte[] aad = Encoding.ASCII.GetBytes("header of twenty-one");
		byte[] msg = Encoding.ASCII.GetBytes("payload that spans a few blocks, 53 bytes in total..");
		byte[] expectC = new byte[msg.Length], expectT = new byte[16];
		using (System.Security.Cryptography.AesGcm net = new System.Security.Cryptography.AesGcm(key, 16))
			net.Encrypt(nonce, msg, expectC, expectT, aad);
		km.Key = key;
		TElAESSymmetricCrypto gcm256 = new TElAESSymmetricCrypto(28679, TSBSymmetricCryptoMode.cmGCM);
		gcm256.KeyMaterial = km;
		gcm256.Nonce = nonce;
		byte[] sealedBox = Aead(gcm256, aad, msg, true);
		Assert.Equal(Convert.ToHexString(expectC) + Convert.ToHexString(expectT), Convert.ToHexString(sealedBox));
		Assert.Equal(msg, Aead(gcm256, aad, sealedBox, false));
		sealedBox[sealedBox.Length - 1] ^= 1;
		Assert.ThrowsAny<Exception>(() => Aead(gcm256, aad, sealedBox, false));
	}

	[Fact]
	public void AesGcmTakesTheNonceSetAfterInitializationAsTlsRecordsDo()
	{
		byte[] key = Convert.FromHexString("000102030405060708090A0B0C0D0E0F");
		byte[] nonce = Convert.FromHexString("0F0E0D0C0B0A090807060504");
		byte[] aad = Encoding.ASCII.GetBytes("17030300");
		byte[] msg = Encoding.ASCII.GetBytes("a record whose nonce comes per record");
		byte[] expectC = new byte[msg.Length], expectT = new byte[16];
		using (System.Security.Cryptography.AesGcm net = new System.Security.Cryptography.AesGcm(key, 16))
			net.Encrypt(nonce, msg, expectC, expectT, aad);
		TElSymmetricKeyMaterial km = new TElSymmetricKeyMaterial();
		km.Key = key;
		TElAESSymmetricCrypto gcm = new TElAESSymmetricCrypto(28677, TSBSymmetricCryptoMode.cmGCM);
		gcm.KeyMaterial = km;
		gcm.Padding = TSBSymmetricCipherPadding.cpNone;

		// Initialised with no nonce (keys installed first), then data before any nonce is refused.
		gcm.InitializeEncryption();
		byte[] o = new byte[64];
		int n = 64;
		Assert.ThrowsAny<Exception>(() => gcm.EncryptUpdate(aad, 0, aad.Length, ref o, 0, ref n));

		// Initialised again, the nonce set before the first data: associated data, payload, tag as .NET gives them.
		gcm.InitializeEncryption();
		gcm.Nonce = nonce;
		n = 64;
		gcm.EncryptUpdate(aad, 0, aad.Length, ref o, 0, ref n);
		gcm.AssociatedData = false;
		n = 64;
		gcm.EncryptUpdate(msg, 0, msg.Length, ref o, 0, ref n);
		byte[] sealedBox = o[..n];
		n = 64;
		gcm.FinalizeEncryption(ref o, 0, ref n);
		sealedBox = sealedBox.Concat(o[..n]).ToArray();
		Assert.Equal(Convert.ToHexString(expectC) + Convert.ToHexString(expectT), Convert.ToHexString(sealedBox));

		// Decryption the same way, with a stale nonce from the last record replaced before the data.
		gcm.Nonce = new byte[12];
		gcm.InitializeDecryption();
		gcm.Nonce = nonce;
		n = 64;
		gcm.DecryptUpdate(aad, 0, aad.Length, ref o, 0, ref n);
		gcm.AssociatedData = false;
		n = 64;
		gcm.DecryptUpdate(sealedBox, 0, sealedBox.Length, ref o, 0, ref n);
		byte[] plain = o[..n];
		n = 64;
		gcm.FinalizeDecryption(ref o, 0, ref n);
		Assert.Equal(msg, plain);
	}

	[Fact]
	public void AesCcmAgreesWithDotNetForTlsAndRfc3610ShapesAndRejectsATamperedTag()
	{
		// (nonce length, tag length): TLS CCM_8 (12, 8), RFC 3610 packets (13, 8), a long nonce-less counter (7, 16).
		foreach ((int nl, int tl) in new[] { (12, 8), (13, 8), (7, 16) })
		{
			byte[] key = Convert.FromHexString("C0C1C2C3C4C5C6C7C8C9CACBCCCDCECF");
			byte[] nonce = new byte[nl];
			for (int i = 0; i < nl; i++) nonce[i] = (byte)(0xA0 + i);
			byte[] aad = Encoding.ASCII.GetBytes("record header 13");
			byte[] msg = Encoding.ASCII.GetBytes("a CCM payload of thirty-nine bytes long.");
			byte[] expectC = new byte[msg.Length], expectT = new byte[tl];
			using (System.Security.Cryptography.AesCcm net = new System.Security.Cryptography.AesCcm(key))
				net.Encrypt(nonce, msg, expectC, expectT, aad);
			TElSymmetricKeyMaterial km = new TElSymmetricKeyMaterial();
			km.Key = key;
			TElAESSymmetricCrypto ccm = new TElAESSymmetricCrypto(28677, TSBSymmetricCryptoMode.cmCCM);
			ccm.KeyMaterial = km;
			ccm.Nonce = nonce;
			ccm.TagSize = tl;
			byte[] sealedBox = Aead(ccm, aad, msg, true);
			Assert.Equal(Convert.ToHexString(expectC) + Convert.ToHexString(expectT), Convert.ToHexString(sealedBox));
			Assert.Equal(msg, Aead(ccm, aad, sealedBox, false));
			sealedBox[3] ^= 0x40;
			Assert.ThrowsAny<Exception>(() => Aead(ccm, aad, sealedBox, false));
		}
	}

	static byte[] PkRun(SBPublicKeyCrypto.TElPublicKeyCrypto c, byte[] data, bool encrypt)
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
	public void EcdhSharedSecretAgreesWithDotNetOnNistCurves()
	{
		// As TElSSLClass.TLS13CalculateSharedECDHESecret does it: the private value loaded as the secret, the peer's point decrypted.
		var curves = new (int Curve, System.Security.Cryptography.ECCurve Net)[] { (25101, System.Security.Cryptography.ECCurve.NamedCurves.nistP256),
			(25102, System.Security.Cryptography.ECCurve.NamedCurves.nistP384), (25103, System.Security.Cryptography.ECCurve.NamedCurves.nistP521) };
		foreach (var c in curves)
		{
			// On P-521 keys are drawn until the secret starts with a zero byte (half of them do): it must keep its 66 bytes.
			System.Security.Cryptography.ECDiffieHellman a, b;
			do
			{
				a = System.Security.Cryptography.ECDiffieHellman.Create(c.Net);
				b = System.Security.Cryptography.ECDiffieHellman.Create(c.Net);
			} while (c.Curve == 25103 && a.DeriveRawSecretAgreement(b.PublicKey)[0] != 0);
			System.Security.Cryptography.ECParameters bp = b.ExportParameters(false);
			byte[] sec1 = a.ExportECPrivateKey();
			SBPublicKeyCrypto.TElECKeyMaterial km = new SBPublicKeyCrypto.TElECKeyMaterial();
			km.Curve = c.Curve;
			km.LoadSecret(sec1, 0, sec1.Length); // ECPrivateKey, what SaveSecret gives the key shares
			SBPublicKeyCrypto.TElECDHPublicKeyCrypto ecdh = new SBPublicKeyCrypto.TElECDHPublicKeyCrypto();
			ecdh.KeyMaterial = km;
			byte[] peer = new byte[] { 4 }.Concat(bp.Q.X).Concat(bp.Q.Y).ToArray();
			Assert.Equal(a.DeriveRawSecretAgreement(b.PublicKey), PkRun(ecdh, peer, false));

			// A generated key: its public point (encryption output) taken by .NET gives the same secret.
			SBPublicKeyCrypto.TElECKeyMaterial gen = new SBPublicKeyCrypto.TElECKeyMaterial();
			gen.Curve = c.Curve;
			gen.Generate();
			ecdh.KeyMaterial = gen;
			byte[] own = PkRun(ecdh, new byte[0], true);
			int n = (own.Length - 1) / 2;
			using System.Security.Cryptography.ECDiffieHellman g = System.Security.Cryptography.ECDiffieHellman.Create(new System.Security.Cryptography.ECParameters { Curve = c.Net,
				Q = new System.Security.Cryptography.ECPoint { X = own[1..(n + 1)], Y = own[(n + 1)..] } });
			Assert.Equal(b.DeriveRawSecretAgreement(g.PublicKey), PkRun(ecdh, peer, false));
		}
	}

	static System.Numerics.BigInteger F2mSquare(System.Numerics.BigInteger a, System.Numerics.BigInteger poly)
	{
		System.Numerics.BigInteger r = 0;
		for (int i = 0; i < (int)a.GetBitLength(); i++)
			if (!(a >> i).IsEven) r |= System.Numerics.BigInteger.One << (2 * i);
		int m = (int)poly.GetBitLength() - 1;
		for (int i = (int)r.GetBitLength() - 1; i >= m; i--)
			if (!(r >> i).IsEven) r ^= poly << (i - m);
		return r;
	}

	[Fact]
	public void BinaryCurvePointWithZeroXDecompressesToTheRootOfB()
	{
		// sect163r2: x = 0 gives y^2 = b, so y is the square root of b in GF(2^163).
		SBECCommon.TElECDomainParameters dp = new SBECCommon.TElECDomainParameters();
		dp.Curve = 25110;
		byte[] x = new byte[21], y = new byte[21];
		int xs = 21, ys = 21;
		Assert.True(SBECCommon.__Global.BufferToPoint(new byte[22] { 2, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0 }, dp, ref x, ref xs, ref y, ref ys));
		System.Numerics.BigInteger poly = (System.Numerics.BigInteger.One << 163) | 0xC9;
		System.Numerics.BigInteger b = new System.Numerics.BigInteger(Convert.FromHexString("020A601907B8C953CA1481EB10512F78744A3205FD"), true, true);
		Assert.Equal(b, F2mSquare(new System.Numerics.BigInteger(y.AsSpan(0, ys), true, true), poly));
	}

	[Fact]
	public void ChaCha20Poly1305GivesTheTagDotNetGivesAndChecksASetTag()
	{
		// The record calls of the TLS/SSH code: nonce, AAD and mode set on the initialised cipher, one update, then Tag.
		byte[] key = Enumerable.Range(0x80, 32).Select(i => (byte)i).ToArray();
		byte[] nonce = Convert.FromHexString("070000004041424344454647");
		byte[] aad = Convert.FromHexString("50515253C0C1C2C3C4C5C6C7");
		byte[] msg = Encoding.ASCII.GetBytes("Ladies and Gentlemen of the class of '99");
		byte[] expectC = new byte[msg.Length], expectT = new byte[16];
		using (System.Security.Cryptography.ChaCha20Poly1305 net = new System.Security.Cryptography.ChaCha20Poly1305(key))
			net.Encrypt(nonce, msg, expectC, expectT, aad);
		TElSymmetricKeyMaterial km = new TElSymmetricKeyMaterial();
		km.Key = key;
		TElAEADChaCha20Poly1305SymmetricCrypto cc = new TElAEADChaCha20Poly1305SymmetricCrypto(TSBSymmetricCryptoMode.cmAEADChaCha20Poly1305);
		cc.KeyMaterial = km;
		cc.InitializeEncryption();
		cc.Nonce = nonce;
		cc.AAD = aad;
		cc.Poly1305Mode = SBPoly1305.TSBPoly1305Mode.pmDefault;
		byte[] o = new byte[msg.Length];
		int n = msg.Length;
		cc.EncryptUpdate(msg, 0, msg.Length, ref o, 0, ref n);
		Assert.Equal(expectC, o[..n]);
		Assert.Equal(expectT, cc.Tag);

		cc.InitializeDecryption();
		cc.Nonce = nonce;
		cc.AAD = aad;
		cc.Tag = expectT;
		n = expectC.Length;
		cc.DecryptUpdate(expectC, 0, expectC.Length, ref o, 0, ref n);
		Assert.Equal(msg, o[..n]);
		expectT[0] ^= 1;
		cc.Tag = expectT;
		n = expectC.Length;
		Assert.ThrowsAny<Exception>(() => cc.DecryptUpdate(expectC, 0, expectC.Length, ref o, 0, ref n));
	}

	[Fact]
	public void AesAndCamelliaKeyedLongerThanTheirIdDefaultUseTheWholeKey()
	{
		// A 32-byte key on the AES-128 ID (28677) gives AES-256, as .NET does.
		byte[] key = Convert.FromHexString("000102030405060708090A0B0C0D0E0F101112131415161718191A1B1C1D1E1F");
		byte[] block = Convert.FromHexString("00112233445566778899AABBCCDDEEFF");
		TElSymmetricKeyMaterial km = new TElSymmetricKeyMaterial();
		km.Key = key;
		km.IV = new byte[16];
		TElAESSymmetricCrypto aes = new TElAESSymmetricCrypto(28677, TSBSymmetricCryptoMode.cmCBC);
		aes.KeyMaterial = km;
		aes.Padding = TSBSymmetricCipherPadding.cpNone;
		byte[] expect;
		using (System.Security.Cryptography.Aes net = System.Security.Cryptography.Aes.Create())
		{
			net.Key = key;
			expect = net.EncryptEcb(block, System.Security.Cryptography.PaddingMode.None);
		}
		Assert.Equal(Convert.ToHexString(expect), Convert.ToHexString(Run(aes, block, true)));

		// The generic Camellia ID (28690, as TLS uses it) with a 32-byte key: RFC 3713's 256-bit vector.
		km.Key = Convert.FromHexString("0123456789ABCDEFFEDCBA987654321000112233445566778899AABBCCDDEEFF");
		TElCamelliaSymmetricCrypto cam = new TElCamelliaSymmetricCrypto(28690, TSBSymmetricCryptoMode.cmCBC);
		cam.KeyMaterial = km;
		cam.Padding = TSBSymmetricCipherPadding.cpNone;
		byte[] ct = Run(cam, Convert.FromHexString("0123456789ABCDEFFEDCBA9876543210"), true);
		Assert.Equal("9ACC237DFF16D76C20EF7C919E3A7509", Convert.ToHexString(ct));
		Assert.Equal("0123456789ABCDEFFEDCBA9876543210", Convert.ToHexString(Run(cam, ct, false)));
	}

	[Fact]
	public void RabbitTakesAnEightByteIvAndGivesTheRfc4503Keystream()
	{
		// RFC 4503 A.2: zero key, zero 64-bit IV; the first 16 keystream bytes, listed there in
		// reverse byte order, are C6A7275EF85495D87CCD5D376705B7ED. Rabbit runs through the
		// 16-byte block interface, so ECB over zeros gives the keystream.
		TElSymmetricKeyMaterial km = new TElSymmetricKeyMaterial();
		km.Key = new byte[16];
		km.IV = new byte[8];
		TElSymmetricCrypto rabbit = new TElSymmetricCrypto(28705, TSBSymmetricCryptoMode.cmECB);
		rabbit.KeyMaterial = km;
		rabbit.Padding = TSBSymmetricCipherPadding.cpNone;
		byte[] ks = Run(rabbit, new byte[16], true);
		Array.Reverse(ks);
		Assert.Equal("C6A7275EF85495D87CCD5D376705B7ED", Convert.ToHexString(ks));
	}

	[Fact]
	public void Gost341094ParametersFromProcedureAPassTheirOwnCheck()
	{
		// GOST R 34.10-94 procedure A with the seeds x0 = 0x3DFC46F1, c = 0xD gives a 512-bit P
		// and a 256-bit Q that the same seeds reproduce.
		ulong x0 = 0x3DFC46F1, c = 0xD;
		SBMath.TLInt p, q, a;
		SBMath.__Global.LCreate(out p);
		SBMath.__Global.LCreate(out q);
		SBMath.__Global.LCreate(out a);
		System.Threading.Tasks.Task<bool> run = System.Threading.Tasks.Task.Run(() =>
			SBGOST341094.TElGOSTSigner.Generate_PQA(512, 0, ref x0, ref c, ref p, ref q, ref a));
		Assert.True(run.Wait(TimeSpan.FromSeconds(30)));
		Assert.True(run.Result);
		Assert.Equal(512, SBMath.__Global.LBitCount(p));
		Assert.Equal(256, SBMath.__Global.LBitCount(q));
		Assert.True(SBGOST341094.TElGOSTSigner.Check_Params(512, p, q, a, x0, c));
	}

	[Fact]
	public void Ed448GivesTheRfc8032BlankVector()
	{
		// RFC 8032 section 7.4, "-----Blank": public key, signature of the empty message, and
		// verification, which a changed message fails.
		byte[] sk = Convert.FromHexString("6c82a562cb808d10d632be89c8513ebf6c929f34ddfa8c9f63c9960ef6e348a3528c8a3fcc2f044e39a3fc5b94492f8f032e7549a20098f95b");
		byte[] pk = new byte[57], sig = new byte[114];
		SBEdDSA.__Global.Ed448_DerivePublicFromPrivateKey(sk, pk);
		Assert.Equal("5FD7449B59B461FD2CE787EC616AD46A1DA1342485A70E1F8A0EA75D80E96778EDF124769B46C7061BD6783DF1E50F6CD1FA1ABEAFE8256180", Convert.ToHexString(pk));
		SBEdDSA.__Global.Ed448_Sign(new byte[0], 0, 0, null, pk, sk, sig);
		Assert.Equal("533A37F6BBE457251F023C0D88F976AE2DFB504A843E34D2074FD823D41A591F2B233F034F628281F2FD7A22DDD47D7828C59BD0A21BFD3980FF0D2028D4B18A9DF63E006C5D1C2D345B925D8DC00B4104852DB99AC5C7CDDA8530A113A0F4DBB61149F05A7363268C71D95808FF2E652600", Convert.ToHexString(sig));
		Assert.True(SBEdDSA.__Global.Ed448_Verify(new byte[0], 0, 0, null, pk, sig));
		Assert.False(SBEdDSA.__Global.Ed448_Verify(new byte[] { 1 }, 0, 1, null, pk, sig));
	}

	[Fact]
	public void Ed448FixedBaseMultiplicationReportsSuccessAsTheSchedulerDoes()
	{
		// The comb scheduler returns all ones on success and zero on failure; a completed run must not read as failed.
		SBEdMath.TSBGroupElement448_TwistedExtensible p = default(SBEdMath.TSBGroupElement448_TwistedExtensible);
		uint[] scalar = new uint[14];
		scalar[0] = 5;
		Assert.Equal(0xFFFFFFFFu, SBEdMath.__Global.GE448_ScalarMultTwistedFixedBase(ref p, scalar, 448, SBEdMath.TElFixedBaseTable448.GetGoldilocksInstance()));
	}

	[Fact]
	public void EcdsaWithSha224OidSignsOverTheSha224Digest()
	{
		SBCryptoProv.TElCustomCryptoKey key = new SBCryptoProvBuiltIn.TElBuiltInCryptoProvider().CreateKey(SBConstants.__Global.SB_ALGORITHM_PK_EC, 0);
		key.SetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_CURVE_INT, SBCryptoProvUtils.__Global.GetBufferFromInteger(25101)); // secp256r1
		key.Generate(0);
		SBCryptoProvBuiltInPKI.TElBuiltInECDSAPublicKeyCrypto ecdsa = new SBCryptoProvBuiltInPKI.TElBuiltInECDSAPublicKeyCrypto((byte[])SBConstants.__Global.SB_OID_ECDSA_SHA224);
		ecdsa.KeyMaterial = key;
		byte[] data = Encoding.ASCII.GetBytes("signed with ecdsa-with-SHA224");
		byte[] sig = null;
		int size = 0;
		ecdsa.SignInit(true);
		ecdsa.SignUpdate(data, 0, data.Length);
		ecdsa.SignFinal(ref sig, 0, ref size);
		sig = new byte[size];
		ecdsa.SignFinal(ref sig, 0, ref size);
		Array.Resize(ref sig, size);
		using System.Security.Cryptography.ECDsa net = System.Security.Cryptography.ECDsa.Create(new System.Security.Cryptography.ECParameters { Curve = System.Security.Cryptography.ECCurve.NamedCurves.nistP256,
			Q = new System.Security.Cryptography.ECPoint { X = key.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_QX, null), Y = key.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_QY, null) } });
		byte[] digest = SBHashFunction.TElHashFunction.Hash(SBConstants.__Global.SB_ALGORITHM_DGST_SHA224, data);
		Assert.True(net.VerifyHash(digest, sig, System.Security.Cryptography.DSASignatureFormat.Rfc3279DerSequence));
	}

	class GostOfb : SBGOST2814789.TElGOST
	{
		public byte[] Encrypt(byte[] data)
		{
			byte[] o = new byte[data.Length];
			for (int i = 0; i < data.Length; i += 8)
				OFB_Block(data, i, ref o, i, true);
			return o;
		}
	}

	[Fact]
	public void Gost28147OfbCountersStepAsRfc5830SaysAcrossTheWrap()
	{
		// RFC 5830 counter mode: N3 += 0x01010101 mod 2^32, N4 += 0x01010104 mod 2^32 - 1. 256 blocks take
		// both counters past 2^32. CryptoPro-A S-box (the default table); values from a second GOST
		// implementation (BouncyCastle's GOFBBlockCipher).
		GostOfb g = new GostOfb();
		byte[] key = new byte[32];
		for (int i = 0; i < 32; i++) key[i] = (byte)(i * 7 + 1);
		g.Key = key;
		g.IV = Convert.FromHexString("0102030405060708");
		g.Mode = SBGOST2814789.__Global.GOSTMode_OFB;
		g.Reset();
		byte[] ks = g.Encrypt(new byte[8 * 256]);
		Assert.Equal("BE13CE98F681EB09", Convert.ToHexString(ks, 0, 8));
		Assert.Equal("6A4D019118DF088A", Convert.ToHexString(ks, ks.Length - 8, 8));
	}

	[Fact]
	public void GalneRioOtpDecryptsItsInputAndHashesTheSeed()
	{
		// Input: 4-byte T, 4-byte IV, then 3DES-CBC of "count:seed" under keys from 1000 rounds of
		// MD5(value || password); the result is the seed under SHA-1 count - 1 times.
		byte[] t = { 1, 2, 3, 4 }, iv = { 5, 6, 7, 8 }, pw = Encoding.ASCII.GetBytes("secret");
		for (int i = 0; i < 1000; i++)
		{
			t = System.Security.Cryptography.MD5.HashData(t.Concat(pw).ToArray());
			iv = System.Security.Cryptography.MD5.HashData(iv.Concat(pw).ToArray());
		}
		using System.Security.Cryptography.TripleDES des = System.Security.Cryptography.TripleDES.Create();
		des.Key = t.Concat(iv[..8]).ToArray();
		byte[] ct = des.EncryptCbc(Encoding.ASCII.GetBytes("5:seed"), iv[8..]);
		string input = Convert.ToBase64String(new byte[] { 1, 2, 3, 4, 5, 6, 7, 8 }.Concat(ct).ToArray());
		byte[] h = Encoding.ASCII.GetBytes("seed");
		for (int i = 0; i < 4; i++) h = System.Security.Cryptography.SHA1.HashData(h);
		Assert.Equal(Convert.ToBase64String(h), SBPKCS5.__Global.DeriveGalneRioOTP(input, "secret"));
	}

	[Fact]
	public void DetachedVerifyDecodesBase64DataAsSigningDoes()
	{
		// Data and signature (768-bit key) are whole 3-byte groups, so their Base64 has no padding.
		SBPublicKeyCrypto.TElRSAKeyMaterial km = new SBPublicKeyCrypto.TElRSAKeyMaterial();
		km.Generate(768);
		SBPublicKeyCrypto.TElRSAPublicKeyCrypto crypto = new SBPublicKeyCrypto.TElRSAPublicKeyCrypto((byte[])SBConstants.__Global.SB_OID_SHA256_RSAENCRYPTION);
		crypto.KeyMaterial = km;
		byte[] data = Encoding.ASCII.GetBytes("detached data, sent as Base64.");
		byte[] sig = null;
		int size = 0;
		crypto.SignDetached(data, 0, data.Length, ref sig, 0, ref size);
		sig = new byte[size];
		crypto.SignDetached(data, 0, data.Length, ref sig, 0, ref size);
		crypto.InputEncoding = SBPublicKeyCrypto.TSBPublicKeyCryptoEncoding.pkeBase64;
		byte[] data64 = Encoding.ASCII.GetBytes(Convert.ToBase64String(data)), sig64 = Encoding.ASCII.GetBytes(Convert.ToBase64String(sig, 0, size));
		Assert.Equal(SBPublicKeyCrypto.TSBPublicKeyVerificationResult.pkvrSuccess,
			crypto.VerifyDetached(new System.IO.MemoryStream(data64), new System.IO.MemoryStream(sig64)));
		Assert.Equal(SBPublicKeyCrypto.TSBPublicKeyVerificationResult.pkvrSuccess, crypto.VerifyDetached(data64, 0, data64.Length, sig64, 0, sig64.Length));
	}
}
