using System;
using System.Formats.Asn1;
using System.Numerics;
using System.Security.Cryptography;
using SBAlgorithmIdentifier;
using Xunit;

namespace NSoftware.Tests
{
    /// <summary>
    /// Algorithm identifiers written by the library and read back, by the library and by
    /// System.Formats.Asn1 (X9.62 / RFC 3279 explicit EC parameters). These paths are not
    /// licence-gated.
    /// </summary>
    public class PkiAlgorithmIdentifierTests
    {
        private const int FieldTypeFp = 24577;

        private static byte[] Save(TElAlgorithmIdentifier id)
        {
            byte[] buf = null;
            int len = 0;
            id.SaveToBuffer(ref buf, ref len);
            Array.Resize(ref buf, len);
            id.SaveToBuffer(ref buf, ref len);
            Array.Resize(ref buf, len);
            return buf;
        }

        [Fact]
        public void EveryIdentifierTheFactoryCreatesIsReadBack()
        {
            byte[] plain = SBConstants.__Global.SB_OID_ECDSA_PLAIN_SHA256;
            byte[] der = Save(TElAlgorithmIdentifier.CreateByAlgorithmOID(plain));
            var back = TElAlgorithmIdentifier.CreateFromBuffer(der, 0, der.Length);
            Assert.IsType<TElECDSAAlgorithmIdentifier>(back);
            Assert.Equal(plain, back.AlgorithmOID);

            // an identifier read from its encoding can be cloned
            byte[] md5 = Convert.FromHexString("300C06082A864886F70D02050500");
            var copy = TElAlgorithmIdentifier.CreateFromBuffer(md5, 0, md5.Length).Clone();
            Assert.Equal(md5, Save(copy));
        }

        private static TElECAlgorithmIdentifier ExplicitP256(out ECParameters p)
        {
            using var ec = ECDsa.Create(ECCurve.NamedCurves.nistP256);
            p = ec.ExportExplicitParameters(false);
            var id = new TElECAlgorithmIdentifier();
            id.SpecifiedCurve = true;
            id.FieldType = FieldTypeFp;
            id.P = p.Curve.Prime;
            id.A = p.Curve.A;
            id.B = p.Curve.B;
            id.Base = SBUtils.__Global.SBConcatArrays((byte)0x04, p.Curve.G.X, p.Curve.G.Y);
            id.N = p.Curve.Order;
            return id;
        }

        [Fact]
        public void ExplicitCurveWithoutCofactorKeepsItsHash()
        {
            var id = ExplicitP256(out _);
            id.HashAlgorithm = SBConstants.__Global.SB_ALGORITHM_DGST_SHA256;
            byte[] der = Save(id);

            var back = (TElECAlgorithmIdentifier)TElAlgorithmIdentifier.CreateFromBuffer(der, 0, der.Length);
            Assert.True(back.SpecifiedCurve);
            Assert.Equal(0, back.H);
            Assert.Equal(SBConstants.__Global.SB_ALGORITHM_DGST_SHA256, back.HashAlgorithm);
        }

        [Fact]
        public void ExplicitCurveIsWrittenAsX962Parameters()
        {
            var id = ExplicitP256(out var p);
            byte[] seed = Convert.FromHexString("C49D360886E704936A6678E1139D26B7819F7E90");
            id.H = 1;
            id.Seed = seed;
            byte[] der = Save(id);

            var alg = new AsnReader(der, AsnEncodingRules.DER).ReadSequence();
            Assert.Equal("1.2.840.10045.2.1", alg.ReadObjectIdentifier());
            var ecParams = alg.ReadSequence();
            Assert.Equal(1, (int)ecParams.ReadInteger());
            var field = ecParams.ReadSequence();
            Assert.Equal("1.2.840.10045.1.1", field.ReadObjectIdentifier());
            Assert.Equal(new BigInteger(p.Curve.Prime, true, true), field.ReadInteger());
            var curve = ecParams.ReadSequence();
            Assert.Equal(p.Curve.A, curve.ReadOctetString());
            Assert.Equal(p.Curve.B, curve.ReadOctetString());
            Assert.Equal(seed, curve.ReadBitString(out int unused));
            Assert.Equal(0, unused);
            ecParams.ReadOctetString();
            Assert.Equal(new BigInteger(p.Curve.Order, true, true), ecParams.ReadInteger());
            Assert.Equal(1, (int)ecParams.ReadInteger());

            var back = (TElECAlgorithmIdentifier)TElAlgorithmIdentifier.CreateFromBuffer(der, 0, der.Length);
            Assert.Equal(seed, back.Seed);
            Assert.Equal(p.Curve.Prime, back.P);
            Assert.Equal(p.Curve.Order, back.N);
            Assert.Equal(der, Save(back));
        }

        [Fact]
        public void NamedCurvePrime192v2HasItsX962Parameters()
        {
            // ANSI X9.62 prime192v2 (1.2.840.10045.3.1.2)
            var dp = new SBECCommon.TElECDomainParameters();
            dp.Curve = 25122;
            BigInteger Num(byte[] v) => new BigInteger(v, true, true);
            BigInteger p = Num(dp.P), x = Num(dp.X), y = Num(dp.Y);
            Assert.Equal(Num(Convert.FromHexString("CC22D6DFB95C6B25E49C0D6364A4E5980C393AA21668D953")), Num(dp.B));
            Assert.Equal(Num(Convert.FromHexString("FFFFFFFFFFFFFFFFFFFFFFFE5FB1A724DC80418648D8DD31")), Num(dp.N));
            Assert.Equal(Num(Convert.FromHexString("EEA2BAE7E1497842F2DE7769CFE9C989C072AD696F48034A")), x);
            // the base point lies on y^2 = x^3 + ax + b
            Assert.Equal(BigInteger.ModPow(y, 2, p), (BigInteger.ModPow(x, 3, p) + Num(dp.A) * x + Num(dp.B)) % p);
        }
    }
}
