using System;
using System.Collections.Generic;
using System.Formats.Asn1;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using SBX509Ext;
using Xunit;

namespace NSoftware.Tests
{
    /// <summary>
    /// The certificate-request extensions 005 builds (key usage, extended key usage, subject
    /// alternative names with e-mail, UPN other-name and DNS name), written by the library and read
    /// by System.Security.Cryptography, and read back by the library. These paths are not
    /// licence-gated.
    /// </summary>
    public class PkiExtensionTests
    {
        private const int CsrIncludedExtensions = 2116;

        private static TElCertificateExtensions RequestExtensions()
        {
            var exts = new TElCertificateExtensions();
            exts.ExtendedKeyUsage.EmailProtection = true;
            exts.KeyUsage.DigitalSignature = true;
            exts.KeyUsage.KeyEncipherment = true;
            exts.Included = CsrIncludedExtensions;
            var names = exts.SubjectAlternativeName.Content;

            var mail = names.get_Names(names.Add());
            mail.NameType = TSBGeneralName.gnRFC822Name;
            mail.RFC822Name = "user@example.org";

            var upn = names.get_Names(names.Add());
            upn.NameType = TSBGeneralName.gnOtherName;
            upn.OtherName.OID = SBStrUtils.__Global.StrToOID("1.3.6.1.4.1.311.20.2.3");
            upn.OtherName.Value = SBASN1.__Global.WriteUTF8String("user-42");

            var dns = names.get_Names(names.Add());
            dns.NameType = TSBGeneralName.gnDNSName;
            dns.DNSName = "device.example.org";
            return exts;
        }

        private static Dictionary<string, (bool Critical, byte[] Value)> ReadExtensions(byte[] der)
        {
            var result = new Dictionary<string, (bool, byte[])>();
            var seq = new AsnReader(der, AsnEncodingRules.DER).ReadSequence();
            while (seq.HasData)
            {
                var e = seq.ReadSequence();
                string oid = e.ReadObjectIdentifier();
                bool critical = e.PeekTag().HasSameClassAndValue(Asn1Tag.Boolean) && e.ReadBoolean();
                result[oid] = (critical, e.ReadOctetString());
            }
            return result;
        }

        [Fact]
        public void RequestExtensionsAreReadByDotNet()
        {
            byte[] der = new TElExtensionWriter(RequestExtensions(), false).WriteExtensions();
            var found = ReadExtensions(der);

            Assert.Equal(new[] { "2.5.29.15", "2.5.29.17", "2.5.29.37" }, new SortedSet<string>(found.Keys));
            var ku = new X509KeyUsageExtension(new AsnEncodedData("2.5.29.15", found["2.5.29.15"].Value), false);
            Assert.Equal(X509KeyUsageFlags.DigitalSignature | X509KeyUsageFlags.KeyEncipherment, ku.KeyUsages);
            var eku = new X509EnhancedKeyUsageExtension(new AsnEncodedData("2.5.29.37", found["2.5.29.37"].Value), false);
            Assert.Single(eku.EnhancedKeyUsages);
            Assert.Equal("1.3.6.1.5.5.7.3.4", eku.EnhancedKeyUsages[0].Value);

            var san = new AsnReader(found["2.5.29.17"].Value, AsnEncodingRules.DER).ReadSequence();
            Assert.Equal("user@example.org", san.ReadCharacterString(UniversalTagNumber.IA5String, new Asn1Tag(TagClass.ContextSpecific, 1)));
            var other = san.ReadSequence(new Asn1Tag(TagClass.ContextSpecific, 0));
            Assert.Equal("1.3.6.1.4.1.311.20.2.3", other.ReadObjectIdentifier());
            var value = other.ReadSequence(new Asn1Tag(TagClass.ContextSpecific, 0, true));
            Assert.Equal("user-42", value.ReadCharacterString(UniversalTagNumber.UTF8String));
            Assert.Equal("device.example.org", san.ReadCharacterString(UniversalTagNumber.IA5String, new Asn1Tag(TagClass.ContextSpecific, 2)));
            Assert.False(san.HasData);
        }

        [Fact]
        public void WrittenExtensionsReadBackIntoTheSameFields()
        {
            byte[] der = new TElExtensionWriter(RequestExtensions(), false).WriteExtensions();
            var back = new TElCertificateExtensions();
            var reader = new TElExtensionReader(back, true);
            foreach (var kv in ReadExtensions(der))
                reader.ParseExtension(SBStrUtils.__Global.StrToOID(kv.Key), kv.Value.Critical, kv.Value.Value);

            Assert.Equal(CsrIncludedExtensions, back.Included);
            Assert.True(back.KeyUsage.DigitalSignature);
            Assert.True(back.KeyUsage.KeyEncipherment);
            Assert.False(back.KeyUsage.NonRepudiation);
            Assert.True(back.ExtendedKeyUsage.EmailProtection);
            var names = back.SubjectAlternativeName.Content;
            Assert.Equal(3, names.Count);
            Assert.True(names.ContainsEmailAddress("USER@example.org"));
            Assert.Equal(2, names.FindNameByType(TSBGeneralName.gnDNSName, 0));
            Assert.Equal(-1, names.FindNameByType(TSBGeneralName.gnDNSName, 3));
            Assert.Equal(0, back.OtherCount);
        }

        [Fact]
        public void CertificateExtensionsAreWrappedForTheCertificateAndUnknownOnesKept()
        {
            var exts = RequestExtensions();
            exts.BasicConstraints.CA = true;
            exts.BasicConstraints.PathLenConstraint = 0;
            exts.BasicConstraints.Critical = true;
            exts.Included = exts.Included | 256;
            byte[] der = new TElExtensionWriter(exts, true).WriteExtensions();

            var outer = new AsnReader(der, AsnEncodingRules.DER);
            var inner = outer.ReadSequence(new Asn1Tag(TagClass.ContextSpecific, 3, true));
            var found = ReadExtensions(inner.ReadEncodedValue().ToArray());
            Assert.True(found["2.5.29.19"].Critical);
            var bc = new X509BasicConstraintsExtension(new AsnEncodedData("2.5.29.19", found["2.5.29.19"].Value), true);
            Assert.True(bc.CertificateAuthority);
            Assert.True(bc.HasPathLengthConstraint);
            Assert.Equal(0, bc.PathLengthConstraint);

            var back = new TElCertificateExtensions();
            var reader = new TElExtensionReader(back, false);
            reader.ParseExtension(SBStrUtils.__Global.StrToOID("1.2.3.4.5"), false, new byte[] { 0x05, 0x00 });
            Assert.Equal(0, back.Included);
            Assert.Equal(1, back.OtherCount);
            Assert.Equal(new byte[] { 0x05, 0x00 }, back[0].Value);
        }

        private static byte[] AttrCertDer(Action<SBASN1Tree.TElASN1ConstrainedTag> save)
        {
            var tag = SBASN1Tree.TElASN1ConstrainedTag.CreateInstance();
            save(tag);
            byte[] buf = null;
            int len = 0;
            tag.SaveToBuffer(ref buf, 0, ref len);
            Array.Resize(ref buf, len);
            tag.SaveToBuffer(ref buf, 0, ref len);
            Array.Resize(ref buf, len);
            return buf;
        }

        private static SBASN1Tree.TElASN1ConstrainedTag AttrCertTag(byte[] der)
        {
            var outer = SBASN1Tree.TElASN1ConstrainedTag.CreateInstance();
            Assert.True(outer.LoadFromBuffer(der, 0, der.Length));
            return (SBASN1Tree.TElASN1ConstrainedTag)outer.GetField(0);
        }

        [Fact]
        public void AttributeCertificateClearanceAndAAControlsReadBack()
        {
            var clearance = new SBAttrCert.TElACClearance();
            clearance.PolicyID = SBStrUtils.__Global.StrToOID("1.2.3.4");
            clearance.ClassList.Secret = true;
            var readClearance = new SBAttrCert.TElACClearance();
            readClearance.LoadFromTag(AttrCertTag(AttrCertDer(clearance.SaveToTag)));
            Assert.Equal(clearance.PolicyID, readClearance.PolicyID);
            Assert.True(readClearance.ClassList.Secret);

            // AAControls: the permitted attributes go in [0], each an OBJECT IDENTIFIER
            var controls = new SBAttrCert.TElACAAControls();
            controls.PermittedAttrs = new SBAttrCert.TElACAttrSpec();
            controls.PermittedAttrs.OIDs.Add(SBStrUtils.__Global.StrToOID("2.5.4.72"));
            byte[] der = AttrCertDer(controls.SaveToTag);
            var permitted = new AsnReader(der, AsnEncodingRules.DER).ReadSequence().ReadSequence(new Asn1Tag(TagClass.ContextSpecific, 0, true));
            Assert.Equal("2.5.4.72", permitted.ReadObjectIdentifier());
            var readControls = new SBAttrCert.TElACAAControls();
            readControls.LoadFromTag(AttrCertTag(der));
            Assert.Equal(1, readControls.PermittedAttrs.OIDs.Count);
            Assert.Null(readControls.ExcludedAttrs);
        }

        [Fact]
        public void AttributeCertificateTargetNamesReadBack()
        {
            var target = new SBAttrCert.TElACTarget();
            target.TargetName = new TElGeneralName();
            target.TargetName.NameType = TSBGeneralName.gnDNSName;
            target.TargetName.DNSName = "host.example.org";
            var targets = new SBAttrCert.TElACTargets();
            Assert.Equal(0, targets.AddTarget(target));
            Assert.Same(target, targets[0]);

            // targetName [0] is explicit, as the tag of a CHOICE always is
            byte[] der = AttrCertDer(targets.SaveToTag);
            var name = new AsnReader(der, AsnEncodingRules.DER).ReadSequence().ReadSequence(new Asn1Tag(TagClass.ContextSpecific, 0, true));
            Assert.Equal("host.example.org", name.ReadCharacterString(UniversalTagNumber.IA5String, new Asn1Tag(TagClass.ContextSpecific, 2)));
            var back = new SBAttrCert.TElACTargets();
            back.LoadFromTag(AttrCertTag(der));
            Assert.Equal(1, back.TargetCount);
            Assert.Equal("host.example.org", back[0].TargetName.DNSName);
        }

        [Fact]
        public void ObjectDigestInfoTypesFollowRfc5755()
        {
            // digestedObjectType ENUMERATED { publicKey (0), publicKeyCert (1), otherObjectTypes (2) }
            foreach (var (value, type) in new[] { (0, SBAttrCert.TSBDigestedObjectType.dotPublicKey), (1, SBAttrCert.TSBDigestedObjectType.dotPublicKeyCert) })
            {
                var w = new AsnWriter(AsnEncodingRules.DER);
                using (w.PushSequence())
                {
                    w.WriteEncodedValue(new byte[] { 0x0A, 0x01, (byte)value });
                    using (w.PushSequence())
                    {
                        w.WriteObjectIdentifier("1.2.840.113549.1.1.11");
                        w.WriteNull();
                    }
                    w.WriteBitString(new byte[32]);
                }
                var info = new SBAttrCert.TElACObjectDigestInfo();
                info.LoadFromTag(AttrCertTag(w.Encode()));
                Assert.Equal(type, info.DigestedObjType);

                byte[] der = AttrCertDer(info.SaveToTag);
                Assert.Equal(new byte[] { (byte)value }, new AsnReader(der, AsnEncodingRules.DER).ReadSequence().ReadEnumeratedBytes().ToArray());
            }
        }

        [Fact]
        public void GroupAttributeSavedTwiceHoldsOneValue()
        {
            var group = new SBAttrCert.TElACGroupAttribute();
            group.Value.Values.Add("admins");
            AttrCertDer(group.SaveToTag);
            byte[] der = AttrCertDer(group.SaveToTag);

            var attr = new AsnReader(der, AsnEncodingRules.DER).ReadSequence();
            attr.ReadEncodedValue();
            var values = attr.ReadSetOf();
            var syntax = values.ReadSequence().ReadSequence();
            Assert.Equal("admins", syntax.ReadCharacterString(UniversalTagNumber.UTF8String));
            Assert.False(syntax.HasData);
            Assert.False(values.HasData);
        }

        [Fact]
        public void AssignedExtensionsKeepTheCriticalFlag()
        {
            var exts = RequestExtensions();
            exts.KeyUsage.Critical = true;
            var copy = new TElCertificateExtensions();
            copy.Assign(exts);
            Assert.True(copy.KeyUsage.Critical);
            Assert.False(copy.ExtendedKeyUsage.Critical);
        }
        [Fact]
        public void CertTemplateIsWrittenAsRfc4211AndReadBack()
        {
            // validity [4] OptionalValidity { notBefore [0] Time, notAfter [1] Time }, subject [5] Name,
            // publicKey [6]; Time and Name are CHOICEs, so their tags are explicit.
            var notBefore = new DateTime(2024, 1, 2, 3, 4, 5);
            var notAfter = new DateTime(2060, 6, 7, 8, 9, 10);
            byte[] key = { 0x30, 0x03, 0x02, 0x01, 0x05 };
            byte[] cn = SBStrUtils.__Global.StrToOID("2.5.4.3");
            var template = new SBCMC.TElCertTemplate { Validity = new SBCMC.TElOptionalValidity { NotBefore = notBefore, NotAfter = notAfter }, Subject = new SBRDN.TElRelativeDistinguishedName() };
            template.Subject.Add(cn, System.Text.Encoding.UTF8.GetBytes("Alice"), 0x0C);
            template.SubjectPublicKeyInfo.Algorithm = SBAlgorithmIdentifier.TElAlgorithmIdentifier.CreateByAlgorithmOID(SBConstants.__Global.SB_OID_RSAENCRYPTION);
            template.SubjectPublicKeyInfo.PublicKey = key;
            byte[] der = AttrCertDer(template.SaveToTag);

            var seq = new AsnReader(der, AsnEncodingRules.DER).ReadSequence();
            var validity = seq.ReadSequence(new Asn1Tag(TagClass.ContextSpecific, 4, true));
            Assert.Equal(notBefore, validity.ReadSequence(new Asn1Tag(TagClass.ContextSpecific, 0, true)).ReadUtcTime().UtcDateTime);
            Assert.Equal(notAfter, validity.ReadSequence(new Asn1Tag(TagClass.ContextSpecific, 1, true)).ReadGeneralizedTime().UtcDateTime);
            byte[] name = seq.ReadSequence(new Asn1Tag(TagClass.ContextSpecific, 5, true)).ReadEncodedValue().ToArray();
            Assert.Equal("CN=Alice", new X500DistinguishedName(name).Name);

            var back = new SBCMC.TElCertTemplate();
            back.LoadFromTag(AttrCertTag(der));
            Assert.Equal(notBefore, back.Validity.NotBefore);
            Assert.Equal(notAfter, back.Validity.NotAfter);
            Assert.Equal("Alice", back.Subject.GetStringValuesByOID(cn));
            Assert.Equal(key, back.SubjectPublicKeyInfo.PublicKey);
        }

        [Fact]
        public void GenericAttributeKeepsEachOfItsValues()
        {
            var w = new AsnWriter(AsnEncodingRules.DER);
            using (w.PushSequence())
            {
                w.WriteObjectIdentifier("1.2.3.4");
                using (w.PushSetOf())
                {
                    w.WriteCharacterString(UniversalTagNumber.UTF8String, "ab");
                    w.WriteCharacterString(UniversalTagNumber.UTF8String, "cd");
                }
            }
            var strings = new SBAttrCert.TElACAttribute();
            strings.LoadFromTag(AttrCertTag(w.Encode()));
            Assert.Equal(new byte[] { 0x0C, 0x02, (byte)'a', (byte)'b' }, strings.Values[0]);
            Assert.Equal(new byte[] { 0x0C, 0x02, (byte)'c', (byte)'d' }, strings.Values[1]);

            byte[] der = { 0x30, 0x0C, 0x06, 0x03, 0x2A, 0x03, 0x04, 0x31, 0x05, 0x30, 0x03, 0x02, 0x01, 0x07 };
            var sequences = new SBAttrCert.TElACAttribute();
            sequences.LoadFromTag(AttrCertTag(der));
            Assert.Equal(new byte[] { 0x30, 0x03, 0x02, 0x01, 0x07 }, sequences.Values[0]);
            Assert.Equal(der, AttrCertDer(sequences.SaveToTag));
        }
    }
}
