using System;
using System.Text;
using Xunit;

// Crypto units against published vectors: hashes and HMAC (FIPS 180-4, RFC 4231),
// AES (FIPS 197) and RSA key generation with PKCS#1 v1.5 signing.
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
		byte[] data = Encoding.ASCII.GetBytes("abc");
		SBSHA2.TSHA256Context ctx = new SBSHA2.TSHA256Context();
		SBSHA2.__Global.InitializeSHA256(ref ctx);
		SBSHA2.__Global.HashSHA256(ref ctx, data, 0, (uint)data.Length);
		Assert.Equal("ba7816bf8f01cfea414140de5dae2223b00361a396177a9cb410ff61f20015ad",
			Hex(SBUtils.__Global.DigestToByteArray256(SBSHA2.__Global.FinalizeSHA256(ref ctx))));
	}

	[Fact]
	public void Sha3OfAMessageLeavingOneFreeByteInTheBlockGivesTheFips202Digest()
	{
		// 135 bytes leave one byte of the 136-byte SHA3-256 block for the 0x06 suffix and the
		// final 0x80 bit together.
		byte[] data = Encoding.ASCII.GetBytes(new string('a', 135));
		Assert.Equal("8094bb53c44cfb1e67b7c30447f9a1c33696d2463ecc1d9c92538913392843c9",
			Hex(SBSHA3.__Global.HashSHA3(data, 0, (uint)data.Length, 32)));
	}

	[Fact]
	public void HmacSha256GivesTheRfc4231Tag()
	{
		byte[] data = Encoding.ASCII.GetBytes("what do ya want for nothing?");
		SBHMAC.TMACSHA256Context ctx = new SBHMAC.TMACSHA256Context();
		SBHMAC.__Global.InitializeMACSHA256(ref ctx, Encoding.ASCII.GetBytes("Jefe"));
		SBHMAC.__Global.HashMACSHA256(ref ctx, data, 0, data.Length);
		Assert.Equal("5bdcc146bf60754e6a042426089575c75a003f089d2739839dec58b964ec3843",
			Hex(SBUtils.__Global.DigestToByteArray256(SBHMAC.__Global.FinalizeMACSHA256(ref ctx))));
	}

	static uint Word(byte[] B, int I)
	{
		return (uint)(B[I] << 24 | B[I + 1] << 16 | B[I + 2] << 8 | B[I + 3]);
	}

	[Fact]
	public void Aes128EncryptsTheFips197BlockAndDecryptsItBack()
	{
		byte[] block = FromHex("00112233445566778899aabbccddeeff");
		// The block functions take the block as four big-endian words.
		uint b0 = Word(block, 0), b1 = Word(block, 4), b2 = Word(block, 8), b3 = Word(block, 12);
		uint[] key;
		SBAES.__Global.ExpandKeyForEncryption128(FromHex("000102030405060708090a0b0c0d0e0f"), out key);
		SBAES.__Global.Encrypt128(ref b0, ref b1, ref b2, ref b3, key);
		Assert.Equal("69c4e0d86a7b0430d8cdb78070b4c55a", string.Format("{0:x8}{1:x8}{2:x8}{3:x8}", b0, b1, b2, b3));

		SBAES.__Global.ExpandKeyForDecryption128(ref key);
		SBAES.__Global.Decrypt128(ref b0, ref b1, ref b2, ref b3, key);
		Assert.Equal("00112233445566778899aabbccddeeff", string.Format("{0:x8}{1:x8}{2:x8}{3:x8}", b0, b1, b2, b3));
	}

	[Fact]
	public void RsaKeyGeneratedByTheLibrarySignsAndVerifies()
	{
		byte[] m = null, e = null, d = null, blob = null;
		int mSize = 0, eSize = 0, dSize = 0, blobSize = 0;
		SBRSA.__Global.Generate(1024, ref m, ref mSize, ref e, ref eSize, ref d, ref dSize, ref blob, ref blobSize, null, null);
		m = new byte[mSize]; e = new byte[eSize]; d = new byte[dSize]; blob = new byte[blobSize];
		Assert.True(SBRSA.__Global.Generate(1024, ref m, ref mSize, ref e, ref eSize, ref d, ref dSize, ref blob, ref blobSize, null, null));
		Array.Resize(ref m, mSize); Array.Resize(ref e, eSize); Array.Resize(ref blob, blobSize);
		Assert.Equal(128, mSize);
		Assert.True(SBRSA.__Global.IsValidKey(blob));
		byte[] broken = (byte[])blob.Clone();
		broken[broken.Length - 3] ^= 1;
		Assert.False(SBRSA.__Global.IsValidKey(broken));

		byte[] hash = FromHex("3031300d060960864801650304020105000420ba7816bf8f01cfea414140de5dae2223b00361a396177a9cb410ff61f20015ad");
		byte[] signature = null;
		int size = 0;
		SBRSA.__Global.Sign(hash, blob, ref signature, ref size, null);
		signature = new byte[size];
		Assert.True(SBRSA.__Global.Sign(hash, blob, ref signature, ref size, null));
		Assert.Equal(128, size);
		Assert.True(SBRSA.__Global.ValidateSignature(hash, blob, signature));
		Assert.Equal(hash, SBRSA.__Global.ExtractSignedData(m, e, signature));
		signature[5] ^= 1;
		Assert.False(SBRSA.__Global.ValidateSignature(hash, blob, signature));
	}

	[Fact]
	public void EcdsaP256SignatureOfTheLibraryVerifiesBothWays()
	{
		using (System.Security.Cryptography.ECDsa ec = System.Security.Cryptography.ECDsa.Create(System.Security.Cryptography.ECCurve.NamedCurves.nistP256))
		{
			System.Security.Cryptography.ECParameters ep = ec.ExportExplicitParameters(true);
			System.Security.Cryptography.ECCurve c = ep.Curve;
			byte[] hash = System.Security.Cryptography.SHA256.HashData(Encoding.ASCII.GetBytes("abc"));
			byte[] r = null, s = null;
			int rl = 0, sl = 0;
			SBECDSA.__Global.SignEx(hash, ep.D, c.A, c.B, c.G.X, c.G.Y, c.Order, c.Prime, 24577, 24835, 0, ref r, ref rl, ref s, ref sl);
			r = new byte[rl];
			s = new byte[sl];
			Assert.True(SBECDSA.__Global.SignEx(hash, ep.D, c.A, c.B, c.G.X, c.G.Y, c.Order, c.Prime, 24577, 24835, 0, ref r, ref rl, ref s, ref sl));
			Array.Resize(ref r, rl);
			Array.Resize(ref s, sl);
			byte[] plain = new byte[64];
			Array.Copy(r, 0, plain, 32 - rl, rl);
			Array.Copy(s, 0, plain, 64 - sl, sl);
			Assert.True(ec.VerifyHash(hash, plain));
			Assert.True(SBECDSA.__Global.VerifyEx(hash, ep.Q.X, ep.Q.Y, r, s, c.A, c.B, c.G.X, c.G.Y, c.Order, c.Prime, 24577, 24835, 0));

			byte[] other = ec.SignHash(hash);
			Assert.True(SBECDSA.__Global.VerifyEx(hash, ep.Q.X, ep.Q.Y, other[..32], other[32..], c.A, c.B, c.G.X, c.G.Y, c.Order, c.Prime, 24577, 0, 0));
			hash[0] ^= 1;
			Assert.False(SBECDSA.__Global.VerifyEx(hash, ep.Q.X, ep.Q.Y, other[..32], other[32..], c.A, c.B, c.G.X, c.G.Y, c.Order, c.Prime, 24577, 0, 0));
		}
	}

	[Fact]
	public void BcryptGivesTheOpenBsdHashAndChecksPasswords()
	{
		byte[] salt = SBBCrypt.__Global.Base64Decode("CCCCCCCCCCCCCCCCCCCCC.");
		Assert.Equal("$2a$05$CCCCCCCCCCCCCCCCCCCCC.E5YPO9kmyuRGyh0XouQYb4YMJKvyOeW", SBBCrypt.TElBCrypt.EncryptPassword("U*U", salt, 5));
		Assert.True(SBBCrypt.TElBCrypt.CheckPassword("U*U", "$2a$05$CCCCCCCCCCCCCCCCCCCCC.E5YPO9kmyuRGyh0XouQYb4YMJKvyOeW"));
		Assert.False(SBBCrypt.TElBCrypt.CheckPassword("U*V", "$2a$05$CCCCCCCCCCCCCCCCCCCCC.E5YPO9kmyuRGyh0XouQYb4YMJKvyOeW"));
	}

	[Fact]
	public void DsaKeyOfTheLibrarySignsAndVerifiesBothWays()
	{
		byte[] p = null, q = null, g = null, y = null, x = null;
		int ps = 0, qs = 0, gs = 0, ys = 0, xs = 0;
		SBDSA.__Global.GenerateEx(1024, 160, ref p, ref ps, ref q, ref qs, ref g, ref gs, ref y, ref ys, ref x, ref xs);
		Assert.True(SBDSA.__Global.GenerateEx(1024, 160, ref p, ref ps, ref q, ref qs, ref g, ref gs, ref y, ref ys, ref x, ref xs));
		Array.Resize(ref p, ps); Array.Resize(ref q, qs); Array.Resize(ref g, gs); Array.Resize(ref y, ys); Array.Resize(ref x, xs);
		Assert.Equal(128, ps);
		Assert.Equal(20, qs);

		byte[] hash = System.Security.Cryptography.SHA1.HashData(Encoding.ASCII.GetBytes("abc"));
		byte[] r = null, s = null;
		int rs = 0, ss = 0;
		SBDSA.__Global.SignEx(hash, hash.Length, p, ps, q, qs, g, gs, x, xs, ref r, ref rs, ref s, ref ss);
		r = new byte[rs];
		s = new byte[ss];
		Assert.True(SBDSA.__Global.SignEx(hash, hash.Length, p, ps, q, qs, g, gs, x, xs, ref r, ref rs, ref s, ref ss));
		Array.Resize(ref r, rs);
		Array.Resize(ref s, ss);
		Assert.True(SBDSA.__Global.ValidateSignature(hash, p, q, g, y, r, s));

		using (System.Security.Cryptography.DSA dsa = System.Security.Cryptography.DSA.Create())
		{
			dsa.ImportParameters(new System.Security.Cryptography.DSAParameters { P = p, Q = q, G = Pad(g, 128), Y = Pad(y, 128) });
			byte[] plain = new byte[40];
			Array.Copy(r, 0, plain, 20 - rs, rs);
			Array.Copy(s, 0, plain, 40 - ss, ss);
			Assert.True(dsa.VerifySignature(hash, plain));
		}
		hash[0] ^= 1;
		Assert.False(SBDSA.__Global.ValidateSignature(hash, p, q, g, y, r, s));
	}

	static byte[] Pad(byte[] B, int N)
	{
		if (B.Length >= N)
			return B;
		byte[] r = new byte[N];
		Array.Copy(B, 0, r, N - B.Length, B.Length);
		return r;
	}

	[Fact]
	public void Cast128CamelliaAndSeedGiveTheirRfcVectorsAndDecryptBack()
	{
		uint[] ck;
		SBCAST128.__Global.ExpandKey(FromHex("0123456712345678234567893456789A"), out ck);
		uint c0 = 0x01234567, c1 = 0x89ABCDEF;
		SBCAST128.__Global.Encrypt16(ref c0, ref c1, ref ck);
		Assert.Equal("238b4fe5847e44b2", string.Format("{0:x8}{1:x8}", c0, c1));
		SBCAST128.__Global.Decrypt16(ref c0, ref c1, ref ck);
		Assert.Equal("0123456789abcdef", string.Format("{0:x8}{1:x8}", c0, c1));

		byte[] key = FromHex("0123456789abcdeffedcba9876543210");
		SBCamellia.TSBCamelliaExpandedKey ek, dk;
		SBCamellia.__Global.ExpandKeyForEncryption(key, out ek);
		SBCamellia.__Global.ExpandKeyForDecryption(key, out dk);
		uint b0 = Word(key, 0), b1 = Word(key, 4), b2 = Word(key, 8), b3 = Word(key, 12);
		SBCamellia.__Global.EncryptBlock(ref b0, ref b1, ref b2, ref b3, ek, false);
		Assert.Equal("67673138549669730857065648eabe43", string.Format("{0:x8}{1:x8}{2:x8}{3:x8}", b0, b1, b2, b3));
		SBCamellia.__Global.EncryptBlock(ref b0, ref b1, ref b2, ref b3, dk, false);
		Assert.Equal("0123456789abcdeffedcba9876543210", string.Format("{0:x8}{1:x8}{2:x8}{3:x8}", b0, b1, b2, b3));

		uint s0 = 0x00010203, s1 = 0x04050607, s2 = 0x08090A0B, s3 = 0x0C0D0E0F;
		SBSeed.__Global.SeedCoding(ref s0, ref s1, ref s2, ref s3, new byte[16], 0);
		Assert.Equal("5ebac6e0054e166819aff1cc6d346cdb", string.Format("{0:x8}{1:x8}{2:x8}{3:x8}", s0, s1, s2, s3));
		SBSeed.__Global.SeedCoding(ref s0, ref s1, ref s2, ref s3, new byte[16], 1);
		Assert.Equal("000102030405060708090a0b0c0d0e0f", string.Format("{0:x8}{1:x8}{2:x8}{3:x8}", s0, s1, s2, s3));
	}
}
