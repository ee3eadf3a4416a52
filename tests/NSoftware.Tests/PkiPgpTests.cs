// The OpenPGP keys and streams of the 003 library.
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using SBPGPConstants;
using SBPGPExceptions;
using SBPGPKeys;
using Xunit;

namespace NSoftware.Tests
{
    /// <summary>
    /// ASCII armour with its CRC-24, OpenPGP CFB, secret keys protected by S2K, and signatures and
    /// session keys made and checked with a generated key; keyring load/save and key generation of
    /// the primary key stop at the licence check.
    /// </summary>
    public class PkiPgpTests
    {
        static byte[] Armour(byte[] data)
        {
            var armour = new SBPGPStreams.TElPGPArmoringStream { Boundary = "PGP MESSAGE" };
            var output = new MemoryStream();
            armour.ProcessStream(new MemoryStream(data), output);
            return output.ToArray();
        }

        static byte[] Dearmour(byte[] text)
        {
            var dearmour = new SBPGPStreams.TElPGPDearmoringStream();
            var output = new MemoryStream();
            dearmour.ProcessStream(new MemoryStream(text), output);
            Assert.Equal("PGP MESSAGE", dearmour.Boundary);
            return output.ToArray();
        }

        [Fact]
        public void PgpArmourRoundTripsAndRefusesABadChecksum()
        {
            // CRC-24 check value of RFC 4880, 6.1 over "123456789".
            byte[] digits = Encoding.ASCII.GetBytes("123456789");
            Assert.Equal(0x21CF02u, SBPGPUtils.__Global.CRC24(digits, 0, digits.Length, 0xB704CE));

            byte[] data = new byte[200];
            for (int i = 0; i < data.Length; i++) data[i] = (byte)(i * 7 + 3);
            string text = Encoding.ASCII.GetString(Armour(data));
            Assert.StartsWith("-----BEGIN PGP MESSAGE-----\r\n", text);
            Assert.EndsWith("\r\n-----END PGP MESSAGE-----", text);
            uint crc = SBPGPUtils.__Global.CRC24(data, 0, data.Length, 0xB704CE);
            string crcLine = "=" + Convert.ToBase64String(new[] { (byte)(crc >> 16), (byte)(crc >> 8), (byte)crc });
            Assert.Contains("\r\n" + crcLine + "\r\n", text);
            Assert.Equal(data, Dearmour(Encoding.ASCII.GetBytes(text)));

            // A changed checksum, or a changed body under the right checksum, is refused.
            char c = crcLine[1] == 'A' ? 'B' : 'A';
            string badCrc = text.Replace(crcLine, "=" + c + crcLine.Substring(2));
            Assert.Throws<EElPGPInvalidCRCException>(() => Dearmour(Encoding.ASCII.GetBytes(badCrc)));
            int body = text.IndexOf("\r\n\r\n", StringComparison.Ordinal) + 4;
            char[] chars = text.ToCharArray();
            chars[body + 5] = chars[body + 5] == 'A' ? 'B' : 'A';
            Assert.Throws<EElPGPInvalidCRCException>(() => Dearmour(Encoding.ASCII.GetBytes(new string(chars))));
        }

        [Fact]
        public void PgpCfbIsFullBlockCfb()
        {
            byte[] key = new byte[16], iv = new byte[16], data = new byte[48];
            RandomNumberGenerator.Fill(key); RandomNumberGenerator.Fill(iv); RandomNumberGenerator.Fill(data);
            using var aes = Aes.Create();
            aes.Key = key;
            byte[] expected = aes.EncryptCfb(data, iv, PaddingMode.None, 128);
            Assert.Equal(expected, SBPGPUtils.__Global.CFBProcess(7, key, iv, data, true));
            // Octet-wise: a length that is not a whole block comes back too.
            byte[] odd = data[..37];
            byte[] enc = SBPGPUtils.__Global.CFBProcess(7, key, iv, odd, true);
            Assert.Equal(expected[..37], enc);
            Assert.Equal(odd, SBPGPUtils.__Global.CFBProcess(7, key, iv, enc, false));
        }

        static SBHashFunction.TElHashFunction Hash(int pgpAlgorithm, byte[] data)
        {
            SBHashFunction.TElHashFunction hf = null;
            SBPGPMD.__Global.MDInitialize(ref hf, pgpAlgorithm);
            hf.Update(data, 0, data.Length);
            return hf;
        }

        [Fact]
        public void PgpSecretKeyIsProtectedByS2KAndSignsAndDecrypts()
        {
            var key = new TElPGPSecretSubkey();
            key.Generate("correct horse", 1024, 1, false, 0);
            Assert.Equal(TSBPGPProtectionType.ptHigh, key.Protection);
            Assert.Equal(7, key.EncryptionAlgorithm);

            // Each passphrase change opens the encrypted secret MPIs of the packet again.
            byte[] data = Encoding.UTF8.GetBytes("A message to sign.");
            key.Passphrase = "wrong";
            Assert.False(key.PassphraseValid());
            Assert.Throws<EElPGPInvalidPassphraseException>(() => key.Sign(Hash(8, data), new TElPGPSignature { HashAlgorithm = 8 }, 0));
            key.Passphrase = "correct horse";
            Assert.True(key.PassphraseValid());

            // Version 4 signature: written, read back as a packet, verified; other data fails.
            var sig = new TElPGPSignature { HashAlgorithm = 8 };
            key.Sign(Hash(8, data), sig, 0);
            var packet = new MemoryStream();
            sig.SaveToStream(packet);
            byte[] packet4 = packet.ToArray();
            var read = new TElPGPSignature();
            read.LoadFromStream(new MemoryStream(packet4));
            Assert.Equal(key.KeyID(), read.SignerKeyID());
            Assert.True(key.PublicKey.Verify(Hash(8, data), read));
            Assert.False(key.PublicKey.Verify(Hash(8, Encoding.UTF8.GetBytes("Another message.")), read));

            // Version 3 signature checked by .NET: PKCS#1 v1.5 over the data, class and time.
            var when = new DateTime(2024, 5, 1, 12, 0, 0, DateTimeKind.Utc);
            var sig3 = new TElPGPSignature { HashAlgorithm = 8, Version = 3, CreationTime = when };
            key.Sign(Hash(8, data), sig3, 0);
            packet = new MemoryStream();
            sig3.SaveToStream(packet);
            byte[] p = packet.ToArray();
            int bodyAt = (p[0] & 0x40) != 0 ? (p[1] < 192 ? 2 : 3) : 2;
            byte[] value = p[(bodyAt + 21)..];
            var km = (SBPublicKeyCrypto.TElRSAKeyMaterial)key.ExportKeyMaterial(true);
            using var rsa = RSA.Create();
            rsa.ImportParameters(new RSAParameters { Modulus = km.PublicModulus, Exponent = km.PublicExponent });
            uint t = (uint)(when - DateTime.UnixEpoch).TotalSeconds;
            byte[] signedPart = new byte[data.Length + 5];
            data.CopyTo(signedPart, 0);
            signedPart[data.Length] = 0x00;
            signedPart[data.Length + 1] = (byte)(t >> 24); signedPart[data.Length + 2] = (byte)(t >> 16);
            signedPart[data.Length + 3] = (byte)(t >> 8); signedPart[data.Length + 4] = (byte)t;
            byte[] sigValue = new byte[128];
            value.CopyTo(sigValue, 128 - value.Length);
            Assert.True(rsa.VerifyData(signedPart, sigValue, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1));

            // Fingerprint (RFC 4880, 12.2): SHA-1 over 0x99, the 2-octet length and the public key body.
            byte[] Mpi(byte[] v)
            {
                int z = 0;
                while (z < v.Length - 1 && v[z] == 0) z++;
                v = v[z..];
                int bits = (v.Length - 1) * 8;
                for (int b = v[0]; b != 0; b >>= 1) bits++;
                return new[] { (byte)(bits >> 8), (byte)bits }.Concat(v).ToArray();
            }
            uint kt = (uint)(key.Timestamp - DateTime.UnixEpoch).TotalSeconds;
            byte[] keyBody = new byte[] { 4, (byte)(kt >> 24), (byte)(kt >> 16), (byte)(kt >> 8), (byte)kt, 1 }
                .Concat(Mpi(km.PublicModulus)).Concat(Mpi(km.PublicExponent)).ToArray();
            byte[] fpInput = new byte[] { 0x99, (byte)(keyBody.Length >> 8), (byte)keyBody.Length }.Concat(keyBody).ToArray();
            Assert.Equal(SHA1.HashData(fpInput), key.KeyFP());
            Assert.Equal(SHA1.HashData(fpInput)[12..], key.KeyID());

            // The version 4 signature read above, checked by .NET: data, hashed part, 0x04 0xFF trailer.
            uint ct = (uint)(read.CreationTime - DateTime.UnixEpoch).TotalSeconds;
            byte[] hashedPart = { 4, 0, 1, 8, 0, 6, 5, 2, (byte)(ct >> 24), (byte)(ct >> 16), (byte)(ct >> 8), (byte)ct };
            byte[] v4Signed = data.Concat(hashedPart).Concat(new byte[] { 4, 0xFF, 0, 0, 0, 12 }).ToArray();
            byte[] v4Value = new byte[128];
            // The MPI is the packet's tail: find it from its stated bit length.
            for (int at = packet4.Length - 130; at < packet4.Length - 2; at++)
            {
                int len = ((packet4[at] << 8 | packet4[at + 1]) + 7) / 8;
                if (at + 2 + len == packet4.Length) { packet4[(at + 2)..].CopyTo(v4Value, 128 - len); break; }
            }
            Assert.True(rsa.VerifyData(v4Signed, v4Value, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1));

            // The secret key material the TLS and signing callers take: the same RSA key, with the secret part.
            var secretKm = (SBPublicKeyCrypto.TElRSAKeyMaterial)key.ExportKeyMaterial(false);
            Assert.True(secretKm.SecretKey);
            Assert.Equal(km.PublicModulus, secretKm.PublicModulus);

            // Session key block to the public part and back with the secret part.
            byte[] block = new byte[19];
            RandomNumberGenerator.Fill(block);
            block[0] = 9;
            Assert.Equal(block, key.Decrypt(key.PublicKey.Encrypt(block)));

            // Re-protected under another passphrase and cipher: only the new one opens it.
            key.ChangeProtection("battery staple", TSBPGPProtectionType.ptNormal, 9, 8);
            Assert.Equal(TSBPGPProtectionType.ptNormal, key.Protection);
            key.Passphrase = "correct horse";
            Assert.False(key.PassphraseValid());
            key.Passphrase = "battery staple";
            Assert.True(key.PassphraseValid());
            var sig2 = new TElPGPSignature { HashAlgorithm = 10 };
            key.Sign(Hash(10, data), sig2, 1);
            Assert.True(key.PublicKey.Verify(Hash(10, data), sig2));
        }

        [Fact]
        public void PgpDsaSignatureVerifies()
        {
            var key = new TElPGPSecretSubkey();
            key.Generate("", 1024, 17, false, 0);
            Assert.Equal(TSBPGPProtectionType.ptNone, key.Protection);
            byte[] data = Encoding.UTF8.GetBytes("DSA signed");
            var sig = new TElPGPSignature { HashAlgorithm = 2 };
            key.Sign(Hash(2, data), sig, 0);
            Assert.True(key.PublicKey.Verify(Hash(2, data), sig));
            Assert.False(key.PublicKey.Verify(Hash(2, Encoding.UTF8.GetBytes("DSA signeD")), sig));
            Assert.True(key.ExportKeyMaterial(false).SecretKey);
        }

        static byte[] Packet(byte tag, byte[] body)
        {
            // New-format header with a 1- or 2-octet length (RFC 4880, 4.2.2).
            var ms = new MemoryStream();
            ms.WriteByte((byte)(0xC0 | tag));
            if (body.Length < 192) ms.WriteByte((byte)body.Length);
            else { ms.WriteByte((byte)(((body.Length - 192) >> 8) + 192)); ms.WriteByte((byte)(body.Length - 192)); }
            ms.Write(body);
            return ms.ToArray();
        }

        static byte[] PassphraseMessage(string passphrase, byte[] literal, bool tamper)
        {
            // Iterated and salted S2K (SHA-1, count 0x60 = 65536 octets) gives the AES-128 session key.
            byte[] salt = new byte[8];
            RandomNumberGenerator.Fill(salt);
            byte[] sp = new byte[8 + passphrase.Length];
            salt.CopyTo(sp, 0);
            Encoding.UTF8.GetBytes(passphrase).CopyTo(sp, 8);
            var stuffed = new MemoryStream();
            for (int n = 65536; n > 0; n -= sp.Length) stuffed.Write(sp, 0, Math.Min(n, sp.Length));
            byte[] key = SHA1.HashData(stuffed.ToArray())[..16];
            var skesk = new MemoryStream();
            skesk.Write(new byte[] { 4, 7, 3, 2 });
            skesk.Write(salt);
            skesk.WriteByte(0x60);

            // Integrity-protected data (tag 18): random prefix with its last two octets repeated, the
            // literal packet, then the MDC packet over all of it; AES-CFB from a zero IV.
            byte[] prefix = new byte[18];
            RandomNumberGenerator.Fill(prefix.AsSpan(0, 16));
            prefix[16] = prefix[14]; prefix[17] = prefix[15];
            var plain = new MemoryStream();
            plain.Write(prefix);
            plain.Write(literal);
            plain.Write(new byte[] { 0xD3, 0x14 });
            byte[] mdc = SHA1.HashData(plain.ToArray());
            if (tamper) mdc[0] ^= 1;
            plain.Write(mdc);
            byte[] data = plain.ToArray();
            Array.Resize(ref data, (data.Length + 15) / 16 * 16);
            using var aes = Aes.Create();
            aes.Key = key;
            byte[] enc = aes.EncryptCfb(data, new byte[16], PaddingMode.None, 128)[..(int)plain.Length];
            var seipd = new MemoryStream();
            seipd.WriteByte(1);
            seipd.Write(enc);
            var msg = new MemoryStream();
            msg.Write(Packet(3, skesk.ToArray()));
            msg.Write(Packet(18, seipd.ToArray()));
            return msg.ToArray();
        }

        [Fact]
        public void PgpDecryptingStreamOpensAPassphraseMessage()
        {
            byte[] literal = Packet(11, Encoding.ASCII.GetBytes("b\0\0\0\0\0Secret text for the reader."));
            var asked = new System.Collections.Generic.List<string>();
            byte[] Run(byte[] message, params string[] answers)
            {
                asked.Clear();
                var dec = new SBPGPStreams.TElPGPDecryptingStream();
                dec.OnPassphrase += (object sender, ref string pass, ref bool cancel) =>
                {
                    if (asked.Count == answers.Length) { cancel = true; return; }
                    pass = answers[asked.Count];
                    asked.Add(pass);
                };
                var output = new MemoryStream();
                dec.ProcessStream(new MemoryStream(message), output);
                Assert.Equal(7, dec.Algorithm);
                Assert.Equal(TSBPGPProtectionType.ptHigh, dec.Protection);
                return output.ToArray();
            }

            // A wrong passphrase fails the quick check and is asked again.
            Assert.Equal(literal, Run(PassphraseMessage("open sesame", literal, false), "wrong", "open sesame"));
            Assert.Equal(2, asked.Count);
            Assert.Throws<EElPGPDecryptionStreamException>(() => Run(PassphraseMessage("open sesame", literal, false), "wrong"));
            Assert.Throws<EElPGPIntegrityViolationException>(() => Run(PassphraseMessage("open sesame", literal, true), "open sesame"));
        }

        [Fact]
        public void PgpDecryptingStreamTriesAPassphraseGivenWithCancel()
        {
            // The reader answers with its Passphrase property this way: the value, and Cancel so it is not asked again.
            byte[] literal = Packet(11, Encoding.ASCII.GetBytes("b\0\0\0\0\0Secret text for the reader."));
            int asked = 0;
            byte[] Run(byte[] message, string answer)
            {
                asked = 0;
                var dec = new SBPGPStreams.TElPGPDecryptingStream();
                dec.OnPassphrase += (object sender, ref string pass, ref bool cancel) =>
                {
                    asked++;
                    pass = answer;
                    cancel = true;
                };
                var output = new MemoryStream();
                dec.ProcessStream(new MemoryStream(message), output);
                return output.ToArray();
            }

            Assert.Equal(literal, Run(PassphraseMessage("open sesame", literal, false), "open sesame"));
            Assert.Equal(1, asked);
            Assert.Throws<EElPGPDecryptionStreamException>(() => Run(PassphraseMessage("open sesame", literal, false), "wrong"));
            Assert.Equal(1, asked);
        }

        [Fact]
        public void PgpEncryptingStreamNamesThePassphraseCipherInItsSessionKeyPackets()
        {
            // Two passphrases wrap a random AES-256 session key under AES-128 keys: each symmetric-key
            // session key packet (RFC 4880, 5.3) names AES-128, the cipher its key is wrapped with.
            var enc = new SBPGPStreams.TElPGPEncryptingStream { Algorithm = 9, PassphraseAlgorithm = 7, Protection = TSBPGPProtectionType.ptNormal };
            enc.Passphrases.Add("first");
            enc.Passphrases.Add("second");
            var written = new MemoryStream();
            enc.OnWrite += (object sender, object userData, byte[] buffer, int index, int size) => written.Write(buffer, index, size);
            enc.Process(null, null);
            byte[] output = written.ToArray();
            for (int pos = 0, n = 0; n < 2; n++)
            {
                Assert.Equal(0xC3, output[pos]);
                int len = output[pos + 1];
                Assert.Equal(4, output[pos + 2]);
                Assert.Equal(7, output[pos + 3]);
                // Type 1 S2K (SHA-1, 8-octet salt), then the wrapped algorithm octet and 32-octet key.
                Assert.Equal(2 + 2 + 8 + 33, len);
                pos += 2 + len;
            }
        }

        [Fact]
        public void PgpSignatureSubpacketsReadAndWriteBackTheirBits()
        {
            // Version 4 signature whose hashed area holds key flags (certify, sign, authentication,
            // group key), features (modification detection) and a target (RSA, SHA-256, 32-octet hash).
            byte[] target = new byte[32];
            for (int i = 0; i < target.Length; i++) target[i] = (byte)(i + 1);
            var hashed = new MemoryStream();
            hashed.Write(new byte[] { 5, 2, 0x66, 0x32, 0x2E, 0x00 });
            hashed.Write(new byte[] { 2, 27, 0xA3 });
            hashed.Write(new byte[] { 2, 30, 0x01 });
            hashed.Write(new byte[] { 35, 31, 1, 8 });
            hashed.Write(target);
            var body = new MemoryStream();
            body.Write(new byte[] { 4, 0x00, 1, 8, 0, (byte)hashed.Length });
            body.Write(hashed.ToArray());
            body.Write(new byte[] { 0, 0, 0xAB, 0xCD, 0x00, 0x08, 0xFF });
            byte[] packet = Packet(2, body.ToArray());

            var sig = new TElPGPSignature();
            sig.LoadFromStream(new MemoryStream(packet));
            var flags = (SBPGPEntities.TElPGPKeyFlagsSignatureSubpacket)sig.GetExtensionByType(SBPGPUtils.TSBPGPSignatureExtension.seKeyFlags);
            Assert.True(flags.CertifyOtherKeys && flags.SignData && flags.GroupKey);
            Assert.False(flags.EncryptData || flags.EncryptStorage || flags.SplitKey);
            var tgt = (SBPGPEntities.TElPGPTargetSignatureSubpacket)sig.GetExtensionByType(SBPGPUtils.TSBPGPSignatureExtension.seTarget);
            Assert.Equal(1, tgt.PublicKeyAlgorithm);
            Assert.Equal(8, tgt.HashAlgorithm);
            Assert.Equal(target, tgt.Hash);
            // Saved as loaded, bit for bit (the signature covers these octets) ...
            var saved = new MemoryStream();
            sig.SaveToStream(saved);
            Assert.Equal(packet, saved.ToArray());
            // ... and a feature cleared on the loaded subpacket is cleared in what is saved.
            ((SBPGPEntities.TElPGPFeaturesSignatureSubpacket)sig.GetExtensionByType(SBPGPUtils.TSBPGPSignatureExtension.seFeatures)).ModificationDetection = false;
            saved = new MemoryStream();
            sig.SaveToStream(saved);
            byte[] expected = (byte[])packet.Clone();
            expected[Array.IndexOf(packet, (byte)30, 8) + 1] = 0x00;
            Assert.Equal(expected, saved.ToArray());
        }

        sealed class ChunkedStream : MemoryStream
        {
            // Hands the data out in reads of the given sizes, then in whole.
            readonly System.Collections.Generic.Queue<int> sizes;
            public ChunkedStream(byte[] data, params int[] sizes) : base(data) { this.sizes = new(sizes); }
            public override int Read(byte[] buffer, int offset, int count) =>
                base.Read(buffer, offset, sizes.Count > 0 ? Math.Min(count, sizes.Dequeue()) : count);
        }

        [Fact]
        public void PgpClearTextVerifyingStreamReadsTheSignedTextWholeOrInPieces()
        {
            // Signature packet (class 1) with its issuer; no keyring, so it is reported without a key.
            byte[] keyId = { 1, 2, 3, 4, 5, 6, 7, 8 };
            var sigBody = new MemoryStream();
            sigBody.Write(new byte[] { 4, 0x01, 1, 8, 0, 6, 5, 2, 0x66, 0x32, 0x2E, 0x00, 0, 10, 9, 16 });
            sigBody.Write(keyId);
            sigBody.Write(new byte[] { 0xAB, 0xCD, 0x00, 0x08, 0xFF });
            var armour = new SBPGPStreams.TElPGPArmoringStream { Boundary = "PGP SIGNATURE" };
            var armoured = new MemoryStream();
            armour.ProcessStream(new MemoryStream(Packet(2, sigBody.ToArray())), armoured);
            string head = "-----BEGIN PGP SIGNED MESSAGE-----\r\nHash: SHA256";
            string text = "\r\n\r\nFirst line\r\n- -dashed line\r\n";
            string message = head + text + Encoding.ASCII.GetString(armoured.ToArray()) + "\r\n";

            // One stream object for every run: whole, then split inside the header block, right
            // after a line break and right before the armour line.
            var verifier = new SBPGPStreams.TElPGPClearTextVerifyingStream();
            var validities = new System.Collections.Generic.List<SBPGPStreams.TSBPGPSignatureValidity>();
            verifier.OnSignatures += (object sender, TElPGPSignature[] sigs, SBPGPStreams.TSBPGPSignatureValidity[] v) => validities.AddRange(v);
            int firstLine = head.Length + 4 + "First line\r\n".Length;
            int armourLine = firstLine + "- -dashed line\r\n".Length;
            var inputs = new (Stream Input, int Encoding)[]
            {
                (new MemoryStream(Encoding.ASCII.GetBytes(message)), 2),
                (new ChunkedStream(Encoding.ASCII.GetBytes(message), head.Length, firstLine - head.Length, armourLine - firstLine), 2),
            };
            foreach (var (input, encoding) in inputs)
            {
                validities.Clear();
                var output = new MemoryStream();
                verifier.ProcessStream(input, output);
                Assert.Equal("First line\r\n-dashed line", Encoding.UTF8.GetString(output.ToArray()));
                Assert.Equal(new[] { SBPGPStreams.TSBPGPSignatureValidity.svNoKey }, validities);
            }
        }

        [Fact]
        public void PgpProcessingUnitsUnwrapArmourThenLiteralData()
        {
            // As the reader chains them: the first unit dearmours, the second takes the literal packet.
            byte[] text = Encoding.ASCII.GetBytes("Literal body through two processing units.");
            byte[] body = new byte[6 + text.Length];
            body[0] = (byte)'b';
            text.CopyTo(body, 6);
            byte[] armoured = Armour(Packet(11, body));
            var first = new SBPGP.TElPGPProcessingUnit();
            var second = new SBPGP.TElPGPProcessingUnit();
            first.OnNewStream += (object sender, SBPGPStreams.TElPGPStream stream, ref bool atomic) => { };
            second.OnNewStream += (object sender, SBPGPStreams.TElPGPStream stream, ref bool atomic) => { };
            for (int i = 0; i < armoured.Length; i += 50)
                first.Write(armoured, i, Math.Min(50, armoured.Length - i));
            first.NFinalize();
            byte[] buf = new byte[65536];
            int n = first.Read(ref buf, buf.Length);
            Assert.Equal(Packet(11, body), buf[..n]);
            second.Write(buf, 0, n);
            second.NFinalize();
            n = second.Read(ref buf, buf.Length);
            Assert.Equal(text, buf[..n]);
        }

        [Fact]
        public void TarEntriesOfTheWriterReadBackWithDotNet()
        {
            var tar = new MemoryStream();
            var writer = new SBTar.TElTarWriterLow(tar);
            byte[] a = Encoding.ASCII.GetBytes("first file"), b = new byte[700];
            RandomNumberGenerator.Fill(b);
            var when = new DateTime(2024, 1, 2, 3, 4, 5, DateTimeKind.Utc);
            writer.AddFile(new MemoryStream(a), "a.txt", when, 0);
            writer.AddFile(new MemoryStream(b), "dir/b.bin", when, 0);
            writer.Flush();
            tar.Position = 0;
            var reader = new System.Formats.Tar.TarReader(tar);
            var e1 = reader.GetNextEntry();
            Assert.Equal("a.txt", e1.Name);
            Assert.Equal(when, e1.ModificationTime.UtcDateTime);
            Assert.Equal(a, new BinaryReader(e1.DataStream).ReadBytes(100));
            var e2 = reader.GetNextEntry();
            Assert.Equal("dir/b.bin", e2.Name);
            Assert.Equal(b, new BinaryReader(e2.DataStream).ReadBytes(1000));
            Assert.Null(reader.GetNextEntry());
        }

        [Fact]
        public void PgpKeyringKeyGenerationReaderAndWriterStopAtTheLicenceCheck()
        {
            var keyring = new TElPGPKeyring();
            Assert.Throws<SBBaseClasses.EElLicenseError>(() => keyring.Save(new MemoryStream(), new MemoryStream()));
            Assert.Throws<SBBaseClasses.EElLicenseError>(() => keyring.Load(new MemoryStream(), new MemoryStream()));
            var secret = new TElPGPSecretKey();
            Assert.Throws<SBBaseClasses.EElLicenseError>(() => secret.Generate("pw", 1024, 1, "Alice <alice@example.test>"));
            Assert.Throws<SBBaseClasses.EElLicenseError>(() => new SBPGP.TElPGPWriter().Encrypt(new MemoryStream(new byte[10]), new MemoryStream()));
            Assert.Throws<SBBaseClasses.EElLicenseError>(() => new SBPGP.TElPGPReader().DecryptAndVerify(new MemoryStream(new byte[10])));
        }

        [Fact]
        public void PgpMimeRecipientsWithoutKeyFailOrAreExcludedAndEncryptionStopsAtTheLicenceCheck()
        {
            // The RFC 3156 handler on a message's main part, assembled through the part (the whole
            // message's AssembleMessage is itself behind the licence check).
            var message = new SBMIME.TElMessage("test");
            var part = new SBMIME.TElPlainTextPart(message, null);
            part.SetText("hello");
            message.SetMainPart(part, false);
            message.From.AddAddress("", "alice@example.test");
            message.To_.AddAddress("", "bob@example.test");
            var handler = new SBPGPMIME.TElMessagePartHandlerPGPMime(null) { Encrypt = true, EncryptingKeys = new TElPGPKeyring() };
            part.MessagePartHandler = handler;
            Action assemble = () => part.Assemble(new MemoryStream(), "utf-8", SBMIME.TElHeaderEncoding.heAutoDetect, "quoted-printable", "base64", false);
            // A To address without a key in EncryptingKeys fails the assembly ...
            var e = Assert.Throws<SBPGPMIME.EElPGPMIMEException>(assemble);
            Assert.Equal(SBPGPMIME.__Global.pmeRecipientKeyNotFound, e.ErrorCode);
            // ... unless OnEncryptingKeyNotFound excludes it; with no recipient left it fails as such.
            string missing = null;
            handler.OnEncryptingKeyNotFound = (object s, SBMIME.TElMailAddress a, ref bool exclude) => { missing = a.Address; exclude = true; };
            e = Assert.Throws<SBPGPMIME.EElPGPMIMEException>(assemble);
            Assert.Equal(SBPGPMIME.__Global.pmeNoRecipients, e.ErrorCode);
            Assert.Equal("bob@example.test", missing);
            // Passphrase encryption needs no recipient key and reaches the OpenPGP writer's licence check.
            handler.EncryptionType = SBPGP.TSBPGPEncryptionType.etPassphrase;
            Assert.Throws<SBBaseClasses.EElLicenseError>(assemble);
        }
        [Fact]
        public void PgpPublicKeyTrustReadsBackAsSet()
        {
            // ktNone, ktMarginal and ktTrusted on a key without a secret part: owner trust 2, 5 and 6.
            var key = new TElPGPPublicKey();
            foreach (var (level, ownerTrust) in new[] { (SBPGPKeys.__Global.ktNone, 2), (SBPGPKeys.__Global.ktMarginal, 5), (SBPGPKeys.__Global.ktTrusted, 6) })
            {
                key.KeyTrust = level;
                Assert.Equal(level, key.KeyTrust);
                Assert.Equal(ownerTrust, key.Trust.OwnerTrust);
            }
        }
    }
}
