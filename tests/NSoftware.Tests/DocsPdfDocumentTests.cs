using System;
using System.IO;
using System.Text;
using SBPDF;
using SBPDFCore;
using SBPDFSecurity;
using Xunit;

namespace NSoftware.Tests
{
    /// <summary>
    /// The PDF document layer. Opening a document is licence-gated; the standard
    /// (password) security handler's key derivation and string/stream ciphers are not, and are
    /// checked on files another PDF library encrypted (revisions 2, 3 with 128- and 40-bit keys, 4 and 6) and by an
    /// encrypt/decrypt round trip through the handler. Attached files go into and come out of the
    /// embedded-files name tree.
    /// </summary>
    public class DocsPdfDocumentTests
    {



        // RC4-40, user password "user", owner password "owner", Info /Title "Secret title 123"
        private const string Rc4R2 =
            "JVBERi0xLjMKJeLjz9MKMSAwIG9iago8PAovUHJvZHVjZXIgPDY1OGI1NzA4Y2E+Ci9UaXRsZSA8NDY5NzQ0MWVjOTM1NzY0Y2I3" +
            "MjI3MjM4ZWEwYjRkZWQ+Cj4+CmVuZG9iagoyIDAgb2JqCjw8Ci9UeXBlIC9QYWdlcwovQ291bnQgMQovS2lkcyBbIDQgMCBSIF0K" +
            "Pj4KZW5kb2JqCjMgMCBvYmoKPDwKL1R5cGUgL0NhdGFsb2cKL1BhZ2VzIDIgMCBSCj4+CmVuZG9iago0IDAgb2JqCjw8Ci9UeXBl" +
            "IC9QYWdlCi9SZXNvdXJjZXMgPDwKPj4KL01lZGlhQm94IFsgMC4wIDAuMCAxMDAgMTAwIF0KL1BhcmVudCAyIDAgUgo+PgplbmRv" +
            "YmoKNSAwIG9iago8PAovViAxCi9SIDIKL0xlbmd0aCA0MAovUCA0Mjk0OTYzMzkyCi9GaWx0ZXIgL1N0YW5kYXJkCi9PIDw5NGU4" +
            "MDk0NDE5NjYyYTc3NDQ0MmZiMDcyZTNkOWYxOWU5ZDEzMGVjMDlhNGQwMDYxZTc4ZmU5MjBmN2FiNjJmPgovVSA8OGFjMzhiYTZh" +
            "ODgwMDQ4MzAyNTA0ZjZlOGY1ZGY3YTMzYWQ1MmQzODE2M2NlMGEzZDNiYTBiM2JlOTZiYzc3Yz4KPj4KZW5kb2JqCnhyZWYKMCA2" +
            "CjAwMDAwMDAwMDAgNjU1MzUgZiAKMDAwMDAwMDAxNSAwMDAwMCBuIAowMDAwMDAwMTAxIDAwMDAwIG4gCjAwMDAwMDAxNjAgMDAw" +
            "MDAgbiAKMDAwMDAwMDIwOSAwMDAwMCBuIAowMDAwMDAwMzAzIDAwMDAwIG4gCnRyYWlsZXIKPDwKL1NpemUgNgovUm9vdCAzIDAg" +
            "UgovSW5mbyAxIDAgUgovSUQgWyA8MzkzNzM4MzczMjM3MzMzNTM4NjUzMjY0MzM2NjM1MzUzNjY0NjE2NTYyNjMzNDMyMzczMjYy" +
            "MzgzODYyMzQzNz4gPDM5MzczODM3MzIzNzMzMzUzODY1MzI2NDMzNjYzNTM1MzY2NDYxNjU2MjYzMzQzMjM3MzI2MjM4Mzg2MjM0" +
            "Mzc+IF0KL0VuY3J5cHQgNSAwIFIKPj4Kc3RhcnR4cmVmCjUxNwolJUVPRgo=";

        // RC4-128, user password "user", owner password "owner", Info /Title "Secret title 123"
        private const string Rc4R3 =
            "JVBERi0xLjMKJeLjz9MKMSAwIG9iago8PAovUHJvZHVjZXIgPGY2MjEyZTcwYTM+Ci9UaXRsZSA8ZDUzZDNkNjZhMDNhMzQ0ODRi" +
            "ZGRjYjYxOGU1MTZmZTE+Cj4+CmVuZG9iagoyIDAgb2JqCjw8Ci9UeXBlIC9QYWdlcwovQ291bnQgMQovS2lkcyBbIDQgMCBSIF0K" +
            "Pj4KZW5kb2JqCjMgMCBvYmoKPDwKL1R5cGUgL0NhdGFsb2cKL1BhZ2VzIDIgMCBSCj4+CmVuZG9iago0IDAgb2JqCjw8Ci9UeXBl" +
            "IC9QYWdlCi9SZXNvdXJjZXMgPDwKPj4KL01lZGlhQm94IFsgMC4wIDAuMCAxMDAgMTAwIF0KL1BhcmVudCAyIDAgUgo+PgplbmRv" +
            "YmoKNSAwIG9iago8PAovViAyCi9SIDMKL0xlbmd0aCAxMjgKL1AgNDI5NDk2MzM5MgovRmlsdGVyIC9TdGFuZGFyZAovTyA8MGJh" +
            "MzgzNWY4OGY5MDM4OGU3NGU1NDU4NDEyNWNlMTQyYmUwZGUyNGM2YjBkMzc3NDZlMDc1Yjg5MTc1NjY3MT4KL1UgPDJjYTc2ZmEx" +
            "YmU1MzBlNTVhZjNkMTE4Y2ViYWY0ZmM5MjhiZjRlNWU0ZTc1OGE0MTY0MDA0ZTU2ZmZmYTAxMDg+Cj4+CmVuZG9iagp4cmVmCjAg" +
            "NgowMDAwMDAwMDAwIDY1NTM1IGYgCjAwMDAwMDAwMTUgMDAwMDAgbiAKMDAwMDAwMDEwMSAwMDAwMCBuIAowMDAwMDAwMTYwIDAw" +
            "MDAwIG4gCjAwMDAwMDAyMDkgMDAwMDAgbiAKMDAwMDAwMDMwMyAwMDAwMCBuIAp0cmFpbGVyCjw8Ci9TaXplIDYKL1Jvb3QgMyAw" +
            "IFIKL0luZm8gMSAwIFIKL0lEIFsgPDM5MzczODM3MzIzNzMzMzUzODY1MzI2NDMzNjYzNTM1MzY2NDYxNjU2MjYzMzQzMjM3MzI2" +
            "MjM4Mzg2MjM0Mzc+IDwzOTM3MzgzNzMyMzczMzM1Mzg2NTMyNjQzMzY2MzUzNTM2NjQ2MTY1NjI2MzM0MzIzNzMyNjIzODM4NjIz" +
            "NDM3PiBdCi9FbmNyeXB0IDUgMCBSCj4+CnN0YXJ0eHJlZgo1MTgKJSVFT0YK";

        // RC4 with a 40-bit key under revision 3 (V 2, Length 40), same passwords and title
        private const string Rc4R3Len40 =
            "JVBERi0xLjMKJeLjz9MKMSAwIG9iago8PAovUHJvZHVjZXIgPGM5MDEyZjBmZWY+Ci9UaXRsZSA8ZWExZDNjMTllY2Y5NWM4MTg3" +
            "ZWRlYzZjZGY2MzkwZTA+Cj4+CmVuZG9iagoyIDAgb2JqCjw8Ci9UeXBlIC9QYWdlcwovQ291bnQgMQovS2lkcyBbIDQgMCBSIF0K" +
            "Pj4KZW5kb2JqCjMgMCBvYmoKPDwKL1R5cGUgL0NhdGFsb2cKL1BhZ2VzIDIgMCBSCj4+CmVuZG9iago0IDAgb2JqCjw8Ci9UeXBl" +
            "IC9QYWdlCi9SZXNvdXJjZXMgPDwKPj4KL01lZGlhQm94IFsgMC4wIDAuMCAxMDAgMTAwIF0KL1BhcmVudCAyIDAgUgo+PgplbmRv" +
            "YmoKNSAwIG9iago8PAovViAyCi9SIDMKL0xlbmd0aCA0MAovUCA0Mjk0OTYzMzkyCi9GaWx0ZXIgL1N0YW5kYXJkCi9PIDwzYzQ4" +
            "MjE2MjAwOGZhZmNiMjI4YjdkYjNjNDNhMTA5MGJjNWI1NmU5YjE1NTZlODlmYzA2NTZmZDI5MWY0OTA4PgovVSA8MTEyNWMxYWJk" +
            "MDBlMTBiNmM5MGFmNjA2YWI4NTBhNTIyOGJmNGU1ZTRlNzU4YTQxNjQwMDRlNTZmZmZhMDEwOD4KPj4KZW5kb2JqCnhyZWYKMCA2" +
            "CjAwMDAwMDAwMDAgNjU1MzUgZiAKMDAwMDAwMDAxNSAwMDAwMCBuIAowMDAwMDAwMTAxIDAwMDAwIG4gCjAwMDAwMDAxNjAgMDAw" +
            "MDAgbiAKMDAwMDAwMDIwOSAwMDAwMCBuIAowMDAwMDAwMzAzIDAwMDAwIG4gCnRyYWlsZXIKPDwKL1NpemUgNgovUm9vdCAzIDAg" +
            "UgovSW5mbyAxIDAgUgovSUQgWyA8MzkzNzM4MzczMjM3MzMzNTM4NjUzMjY0MzM2NjM1MzUzNjY0NjE2NTYyNjMzNDMyMzczMjYy" +
            "MzgzODYyMzQzNz4gPDM5MzczODM3MzIzNzMzMzUzODY1MzI2NDMzNjYzNTM1MzY2NDYxNjU2MjYzMzQzMjM3MzI2MjM4Mzg2MjM0" +
            "Mzc+IF0KL0VuY3J5cHQgNSAwIFIKPj4Kc3RhcnR4cmVmCjUxNwolJUVPRgo=";

        // AES-128, user password "user", owner password "owner", Info /Title "Secret title 123"
        private const string AesR4 =
            "JVBERi0xLjMKJeLjz9MKMSAwIG9iago8PAovUHJvZHVjZXIgPDBiNTY1NzUzNzU0MGVhYjY2ZjE4NTY0MzRlNDZmZTA3ZDM1YTJm" +
            "Y2IwMzFhZTBiY2M4ZmNkODI0Nzk5MDdlNzQ+Ci9UaXRsZSA8YzRiOTg5OGEwNDU0NmI5ZGYyNWJiYjZkMmY2YWM4NGExNjExNTAw" +
            "YTc1NjM5OTEwNDAxZGI2NmMxMzlhOTIxYjdlNjYwYWI5ZmRhZDExMTFmMzMxMTVmMTVkYWFiMDQ0Pgo+PgplbmRvYmoKMiAwIG9i" +
            "ago8PAovVHlwZSAvUGFnZXMKL0NvdW50IDEKL0tpZHMgWyA0IDAgUiBdCj4+CmVuZG9iagozIDAgb2JqCjw8Ci9UeXBlIC9DYXRh" +
            "bG9nCi9QYWdlcyAyIDAgUgo+PgplbmRvYmoKNCAwIG9iago8PAovVHlwZSAvUGFnZQovUmVzb3VyY2VzIDw8Cj4+Ci9NZWRpYUJv" +
            "eCBbIDAuMCAwLjAgMTAwIDEwMCBdCi9QYXJlbnQgMiAwIFIKPj4KZW5kb2JqCjUgMCBvYmoKPDwKL1YgNAovUiA0Ci9MZW5ndGgg" +
            "MTI4Ci9QIDQyOTQ5NjMzOTIKL0ZpbHRlciAvU3RhbmRhcmQKL08gPDBiYTM4MzVmODhmOTAzODhlNzRlNTQ1ODQxMjVjZTE0MmJl" +
            "MGRlMjRjNmIwZDM3NzQ2ZTA3NWI4OTE3NTY2NzE+Ci9VIDwyY2E3NmZhMWJlNTMwZTU1YWYzZDExOGNlYmFmNGZjOTI4YmY0ZTVl" +
            "NGU3NThhNDE2NDAwNGU1NmZmZmEwMTA4PgovQ0YgPDwKL1N0ZENGIDw8Ci9BdXRoRXZlbnQgL0RvY09wZW4KL0NGTSAvQUVTVjIK" +
            "L0xlbmd0aCAxNgo+Pgo+PgovU3RtRiAvU3RkQ0YKL1N0ckYgL1N0ZENGCj4+CmVuZG9iagp4cmVmCjAgNgowMDAwMDAwMDAwIDY1" +
            "NTM1IGYgCjAwMDAwMDAwMTUgMDAwMDAgbiAKMDAwMDAwMDIxOSAwMDAwMCBuIAowMDAwMDAwMjc4IDAwMDAwIG4gCjAwMDAwMDAz" +
            "MjcgMDAwMDAgbiAKMDAwMDAwMDQyMSAwMDAwMCBuIAp0cmFpbGVyCjw8Ci9TaXplIDYKL1Jvb3QgMyAwIFIKL0luZm8gMSAwIFIK" +
            "L0lEIFsgPDM5MzczODM3MzIzNzMzMzUzODY1MzI2NDMzNjYzNTM1MzY2NDYxNjU2MjYzMzQzMjM3MzI2MjM4Mzg2MjM0Mzc+IDwz" +
            "OTM3MzgzNzMyMzczMzM1Mzg2NTMyNjQzMzY2MzUzNTM2NjQ2MTY1NjI2MzM0MzIzNzMyNjIzODM4NjIzNDM3PiBdCi9FbmNyeXB0" +
            "IDUgMCBSCj4+CnN0YXJ0eHJlZgo3MjgKJSVFT0YK";

        // AES-256, user password "user", owner password "owner", Info /Title "Secret title 123"
        private const string AesR6 =
            "JVBERi0xLjMKJeLjz9MKMSAwIG9iago8PAovUHJvZHVjZXIgPDUzZjRhYmJkOWY0YmI0ZjNhY2I2MzExNDlmNzllNjk1NDgyNTQw" +
            "ZTIyNDMxMjAzNWNmM2JjNWM3ZjYzNDdiYjE+Ci9UaXRsZSA8NTE2MmIzZjg0YjJlODM0MDE1NzhhODI3NzY4OGFiOTYwMGNkYjdl" +
            "NDMzNDZmOTgzMDQxOTc5MDAyNjBmZDcyMjM1YzlmZjdlODI2NzRkMTFiOTU1NGY2MDY2YjIxOWNmPgo+PgplbmRvYmoKMiAwIG9i" +
            "ago8PAovVHlwZSAvUGFnZXMKL0NvdW50IDEKL0tpZHMgWyA0IDAgUiBdCj4+CmVuZG9iagozIDAgb2JqCjw8Ci9UeXBlIC9DYXRh" +
            "bG9nCi9QYWdlcyAyIDAgUgo+PgplbmRvYmoKNCAwIG9iago8PAovVHlwZSAvUGFnZQovUmVzb3VyY2VzIDw8Cj4+Ci9NZWRpYUJv" +
            "eCBbIDAuMCAwLjAgMTAwIDEwMCBdCi9QYXJlbnQgMiAwIFIKPj4KZW5kb2JqCjUgMCBvYmoKPDwKL1YgNQovUiA2Ci9MZW5ndGgg" +
            "MjU2Ci9QIDQyOTQ5NjMzOTIKL0ZpbHRlciAvU3RhbmRhcmQKL08gPGQyMjJhMTFkYTAxODIxMDBkMjE2Y2QzMWIwNTE5N2UwOWQy" +
            "M2UyNzZiYmYwZjU3ZjcyY2JiZGU4NzBiYTExMjcyYjdiZDQ1MjNiYTAxNWQ0NTY0MGJmMmM5NjI0Y2Y1NT4KL1UgPDNjOWNlNzFj" +
            "M2Q4MDJmNTkzOTcyMjMyNGMyYWNiMDk5YWIzZjdiZTAyZWI1NDdmMzQ0ZWNmMzY2ZThkMWYyYjgxMTcyMWExZDk3NDgxMzFkZGJj" +
            "MzkzNGMzM2U1ZDhhND4KL0NGIDw8Ci9TdGRDRiA8PAovQXV0aEV2ZW50IC9Eb2NPcGVuCi9DRk0gL0FFU1YzCi9MZW5ndGggMzIK" +
            "Pj4KPj4KL1N0bUYgL1N0ZENGCi9TdHJGIC9TdGRDRgovT0UgPDZiZjA1ZDkyZjdhOTBmOTFlMzQ2YTA2N2Y4NGYxYzg3ODFiOTNi" +
            "NGQxNmU1ZTJmM2FkNTU3ZjZkNTRkNTk4M2Y+Ci9VRSA8YWQzYzg4MzMwMTNhNzA1NzE3MjQwMThkNWI4ODQ1NzZkYTczYzUwNDlk" +
            "Y2Y0OWYxOWY5MWJhNDYwMWRhNmE2ND4KL1Blcm1zIDxhODc2ZjEzODM2MmUwMDZiNTljMGRkOTUxMTY2NjA0YT4KPj4KZW5kb2Jq" +
            "CnhyZWYKMCA2CjAwMDAwMDAwMDAgNjU1MzUgZiAKMDAwMDAwMDAxNSAwMDAwMCBuIAowMDAwMDAwMjE5IDAwMDAwIG4gCjAwMDAw" +
            "MDAyNzggMDAwMDAgbiAKMDAwMDAwMDMyNyAwMDAwMCBuIAowMDAwMDAwNDIxIDAwMDAwIG4gCnRyYWlsZXIKPDwKL1NpemUgNgov" +
            "Um9vdCAzIDAgUgovSW5mbyAxIDAgUgovSUQgWyA8MzkzNzM4MzczMjM3MzMzNTM4NjUzMjY0MzM2NjM1MzUzNjY0NjE2NTYyNjMz" +
            "NDMyMzczMjYyMzgzODYyMzQzNz4gPDM5MzczODM3MzIzNzMzMzUzODY1MzI2NDMzNjYzNTM1MzY2NDYxNjU2MjYzMzQzMjM3MzI2" +
            "MjM4Mzg2MjM0Mzc+IF0KL0VuY3J5cHQgNSAwIFIKPj4Kc3RhcnR4cmVmCjk3NgolJUVPRgo=";

        // A one-page file without encryption (made by another PDF library).
        private const string Plain =
            "JVBERi0xLjMKJeLjz9MKMSAwIG9iago8PAovUHJvZHVjZXIgKHB5cGRmKQo+PgplbmRvYmoKMiAwIG9iago8PAovVHlwZSAvUGFnZXMK" +
            "L0NvdW50IDEKL0tpZHMgWyA0IDAgUiBdCj4+CmVuZG9iagozIDAgb2JqCjw8Ci9UeXBlIC9DYXRhbG9nCi9QYWdlcyAyIDAgUgo+PgplbmRv" +
            "YmoKNCAwIG9iago8PAovVHlwZSAvUGFnZQovUmVzb3VyY2VzIDw8Cj4+Ci9NZWRpYUJveCBbIDAuMCAwLjAgMTAwIDEwMCBdCi9QYXJlbnQg" +
            "MiAwIFIKPj4KZW5kb2JqCnhyZWYKMCA1CjAwMDAwMDAwMDAgNjU1MzUgZiAKMDAwMDAwMDAxNSAwMDAwMCBuIAowMDAwMDAwMDU0IDAwMDAw" +
            "IG4gCjAwMDAwMDAxMTMgMDAwMDAgbiAKMDAwMDAwMDE2MiAwMDAwMCBuIAp0cmFpbGVyCjw8Ci9TaXplIDUKL1Jvb3QgMyAwIFIKL0luZm8g" +
            "MSAwIFIKPj4Kc3RhcnR4cmVmCjI1NgolJUVPRgo=";

        /// <summary>A document holding a parsed file, so that handlers can read its trailer (/ID).</summary>
        private sealed class FileDoc : TElPDFDocument
        {
            public FileDoc(byte[] pdf)
            {
                var ms = new MemoryStream();
                ms.Write(pdf, 0, pdf.Length);
                ms.Position = 0;
                FPDFFile.Stream = ms;
                FPDFFile.Load();
                FLastObjectNum = FPDFFile.GetLastObjectNum();
            }

            public byte[] SaveAttachments()
            {
                RefreshAttachedFiles();
                FPDFFile.Save();
                return (FPDFFile.Stream as MemoryStream).ToArray();
            }

            public void ReadAttachments() => ExtractAttachedFilesInformation();

            public void ReadPages() => ExtractPagesInformation();

            public SBLists.ArrayList Kids(TElPDFObject root) => ExpandKids(root);

            public TElPDFFile File => FPDFFile;

            public TElPDFDictionary EncryptDict => (File.Trailer.GetItemByName("Encrypt") as TElPDFRef).Obj.Obj as TElPDFDictionary;

            public TElPDFString Title
            {
                get
                {
                    var info = (File.Trailer.GetItemByName("Info") as TElPDFRef).Obj.Obj as TElPDFDictionary;
                    return info.GetItemByName("Title") as TElPDFString;
                }
            }

            public void LoadEncryption(TElPDFSecurityHandler handler, TElPDFDictionary dict = null) => ExtractEncryptionInformation(dict ?? EncryptDict, handler);
        }

        private sealed class Handler : TElPDFPasswordSecurityHandler
        {
            public void Bind(TElPDFDocument doc) => FDocument = doc;
            public byte[] Key() => GenerateEncryptionKey();
            public void Decrypt(TElPDFObject o) => DecryptObject(o);
            public void Encrypt(TElPDFObject o) => EncryptObject(o);
            public void StartEncryption(TElPDFFile f) => InitializeEncryption(f);
            public void Save(TElPDFDictionary d) { SaveCustomEncryptionProps(d); SaveBaseEncryptionProps(d); }
        }

        private static (FileDoc, Handler) Load(string b64, string user, string owner)
        {
            var doc = new FileDoc(Convert.FromBase64String(b64));
            var h = new Handler();
            doc.LoadEncryption(h);
            h.UserPassword = user;
            h.OwnerPassword = owner;
            return (doc, h);
        }

        [Fact]
        public void OpeningADocumentNeedsALicence()
        {
            var doc = new TElPDFDocument();
            Assert.Throws<SBBaseClasses.EElLicenseError>(() => doc.Open(new MemoryStream(Convert.FromBase64String(AesR6))));
        }

        [Theory]
        [InlineData(Rc4R2, 5)]
        [InlineData(Rc4R3, 16)]
        [InlineData(Rc4R3Len40, 5)]
        [InlineData(AesR4, 16)]
        [InlineData(AesR6, 32)]
        public void UserPasswordOpensFilesOfAnotherLibrary(string b64, int keyLength)
        {
            var (doc, h) = Load(b64, "user", "");
            Assert.True(h.IsUserPasswordValid());
            Assert.Equal(keyLength, h.Key().Length);
            var title = doc.Title;
            h.Decrypt(title);
            Assert.Equal("Secret title 123", Encoding.ASCII.GetString(title.BinaryValue));
        }

        [Theory]
        [InlineData(Rc4R2)]
        [InlineData(Rc4R3)]
        [InlineData(Rc4R3Len40)]
        [InlineData(AesR6)]
        public void OwnerPasswordOpensAndWrongPasswordsAreRefused(string b64)
        {
            var (doc, h) = Load(b64, "", "owner");
            Assert.False(h.IsUserPasswordValid());
            Assert.True(h.IsOwnerPasswordValid());
            var title = doc.Title;
            h.Decrypt(title);
            Assert.Equal("Secret title 123", Encoding.ASCII.GetString(title.BinaryValue));

            var (_, bad) = Load(b64, "nobody", "nothing");
            Assert.False(bad.IsUserPasswordValid());
            Assert.False(bad.IsOwnerPasswordValid());
            Assert.Throws<EElPDFPasswordSecurityHandlerError>(() => bad.Key());

            if (b64 != AesR6)
                return;
            // a /Perms entry that is not one AES block fails the permissions check
            var doc2 = new FileDoc(Convert.FromBase64String(b64));
            (doc2.EncryptDict.GetItemByName("Perms") as TElPDFString).BinaryValue = new byte[8];
            var h2 = new Handler();
            doc2.LoadEncryption(h2);
            h2.UserPassword = "user";
            Assert.Throws<EElPDFPasswordSecurityHandlerError>(() => h2.Key());
        }

        [Theory]
        [InlineData(28679, 6)] // AES-256
        [InlineData(28677, 4)] // AES-128
        [InlineData(28673, 3)] // RC4, 128-bit key
        public void EncryptedStringsAndNewPasswordEntriesReadBack(int algorithm, int revision)
        {
            // A plain file: the sample's objects with its /Encrypt entry taken out.
            var doc = new FileDoc(Convert.FromBase64String(AesR6));
            doc.File.Trailer.Remove(doc.File.Trailer.GetItemByName("Encrypt"));
            var h = new Handler();
            h.Bind(doc);
            h.StreamEncryptionAlgorithm = algorithm;
            h.StringEncryptionAlgorithm = algorithm;
            h.StreamEncryptionKeyBits = 128;
            h.RevisionNumber = revision;
            h.UserPassword = "user";
            h.OwnerPassword = "owner";
            h.StartEncryption(doc.File);
            var title = doc.Title;
            title.BinaryValue = Encoding.ASCII.GetBytes("A longer title of 33 bytes here!!");
            h.Encrypt(title);
            byte[] cipher = title.BinaryValue;
            Assert.NotEqual("A longer title of 33 bytes here!!", Encoding.ASCII.GetString(cipher));
            var dict = new TElPDFDictionary(doc.File);
            h.Save(dict);
            Assert.Equal(revision, GetIntObjectFromDictionary(dict, "R"));

            foreach (var (user, owner) in new[] { ("user", ""), ("", "owner") })
            {
                var h2 = new Handler();
                doc.LoadEncryption(h2, dict);
                h2.UserPassword = user;
                h2.OwnerPassword = owner;
                title.BinaryValue = cipher;
                h2.Decrypt(title);
                Assert.Equal("A longer title of 33 bytes here!!", Encoding.ASCII.GetString(title.BinaryValue));
            }
        }

        [Fact]
        public void AttachedFilesAreWrittenIntoTheNameTreeAndReadBack()
        {
            var doc = new FileDoc(Convert.FromBase64String(Plain));
            var data = new byte[3000];
            new Random(5).NextBytes(data);
            foreach (var name in new[] { "b.bin", "a.txt" })
            {
                var att = doc.get_AttachedFiles(doc.AddAttachedFile());
                att.Filename = name;
                att.Description = "file " + name;
                att.Init(new MemoryStream(name == "a.txt" ? Encoding.ASCII.GetBytes("hello") : data));
            }
            var doc2 = new FileDoc(doc.SaveAttachments());
            doc2.ReadAttachments();
            Assert.Equal(2, doc2.AttachedFileCount);
            // the name tree holds the files in name order
            Assert.Equal("a.txt", doc2.get_AttachedFiles(0).Filename);
            Assert.Equal("file b.bin", doc2.get_AttachedFiles(1).Description);
            Assert.Equal(3000, doc2.get_AttachedFiles(1).Size);
            var ms = new MemoryStream();
            doc2.get_AttachedFiles(1).Save(ms);
            Assert.Equal(data, ms.ToArray());

            doc2.RemoveAttachedFile(0);
            var doc3 = new FileDoc(doc2.SaveAttachments());
            doc3.ReadAttachments();
            Assert.Equal(1, doc3.AttachedFileCount);
            Assert.Equal("b.bin", doc3.get_AttachedFiles(0).Filename);
        }

        [Fact]
        public void PageTakesRotationAndCropBoxFromTheNearestNode()
        {
            // The media box and a rotation on the page tree node; the page turns by its own
            // rotation and adds a crop box.
            var doc = new FileDoc(Convert.FromBase64String(Plain));
            var pages = doc.File.FindObj(2, 0).Obj.Obj as TElPDFDictionary;
            var page = doc.File.FindObj(4, 0).Obj.Obj as TElPDFDictionary;
            page.Remove(page.GetItemByName("MediaBox"));
            SBPDFCore.__Global.AddRectangleObjectToDictionary(pages, "MediaBox", 0, 0, 612, 792);
            SBPDFCore.__Global.AddIntObjectToDictionary(pages, "Rotate", 180);
            SBPDFCore.__Global.AddIntObjectToDictionary(page, "Rotate", 90);
            SBPDFCore.__Global.AddRectangleObjectToDictionary(page, "CropBox", 10, 20, 300, 400);
            doc.ReadPages();
            var info = doc.GetPageInfo(0);
            Assert.Equal(612, info.Width);
            Assert.Equal(90, info.Rotate);
            Assert.Equal(10, info.CropLLX);
            Assert.Equal(400, info.CropURY);
        }

        [Fact]
        public void KidsAreExpandedAfterTheirParentPastOtherEntries()
        {
            // A field tree whose first kid is not a dictionary: R [7, A [C], B] gives R, A, C, B.
            var doc = new FileDoc(Convert.FromBase64String(Plain));
            TElPDFDictionary Node(string name, params TElPDFObject[] kids)
            {
                var d = new TElPDFDictionary(doc.File);
                SBPDFCore.__Global.AddStringObjectToDictionary(d, "T", Encoding.ASCII.GetBytes(name), TPDFStringEncoding.seBinary);
                if (kids.Length > 0)
                {
                    var arr = new TElPDFArray(doc.File);
                    foreach (var k in kids)
                        arr.Add(k);
                    d.SetItemByName("Kids", arr);
                }
                return d;
            }
            var number = new TElPDFReal(doc.File) { IntValue = 7 };
            var root = Node("R", number, Node("A", Node("C")), Node("B"));
            var list = doc.Kids(root);
            var names = new System.Collections.Generic.List<string>();
            for (int i = 0; i < list.Count; i++)
                names.Add(Encoding.ASCII.GetString(SBPDFCore.__Global.GetStringObjectFromDictionary(list[i] as TElPDFDictionary, "T", true)));
            Assert.Equal(new[] { "R", "A", "C", "B" }, names);
        }

        private static int GetIntObjectFromDictionary(TElPDFDictionary d, string name) => SBPDFCore.__Global.GetIntObjectFromDictionary(d, name, 0, true);
    }
}
