using System;
using System.Text;
using Xunit;
using SBCryptoProv;
using SBSymmetricCrypto;

// Chunk B pieces written in issue #9: IDEA in the extended built-in provider.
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
}
