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
    /// Chunk F: the PDF document layer. Opening a document is licence-gated; the standard
    /// (password) security handler's key derivation and string/stream ciphers are not, and are
    /// checked on a file another PDF library encrypted (revision 6, AES-256) and by an
    /// encrypt/decrypt round trip through the handler. Attached files go into and come out of the
    /// embedded-files name tree.
    /// </summary>
    public class DocsPdfDocumentTests
    {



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

        [Fact]
        public void Revision6UserPasswordOpensAFileOfAnotherLibrary()
        {
            var (doc, h) = Load(AesR6, "user", "");
            Assert.True(h.IsUserPasswordValid());
            Assert.Equal(32, h.Key().Length);
            var title = doc.Title;
            h.Decrypt(title);
            Assert.Equal("Secret title 123", Encoding.ASCII.GetString(title.BinaryValue));
        }

        [Fact]
        public void Revision6OwnerPasswordOpensAndWrongPasswordsAreRefused()
        {
            string b64 = AesR6;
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

            // a /Perms entry that is not one AES block fails the permissions check
            var doc2 = new FileDoc(Convert.FromBase64String(b64));
            (doc2.EncryptDict.GetItemByName("Perms") as TElPDFString).BinaryValue = new byte[8];
            var h2 = new Handler();
            doc2.LoadEncryption(h2);
            h2.UserPassword = "user";
            Assert.Throws<EElPDFPasswordSecurityHandlerError>(() => h2.Key());
        }

        [Fact]
        public void Revision6EncryptedStringsAndNewPasswordEntriesReadBack()
        {
            // A plain file: the sample's objects with its /Encrypt entry taken out.
            var doc = new FileDoc(Convert.FromBase64String(AesR6));
            doc.File.Trailer.Remove(doc.File.Trailer.GetItemByName("Encrypt"));
            var h = new Handler();
            h.Bind(doc);
            h.StreamEncryptionAlgorithm = 28679; // AES-256
            h.StringEncryptionAlgorithm = 28679;
            h.RevisionNumber = 6;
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
            Assert.Equal(6, GetIntObjectFromDictionary(dict, "R"));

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

        private static int GetIntObjectFromDictionary(TElPDFDictionary d, string name) => SBPDFCore.__Global.GetIntObjectFromDictionary(d, name, 0, true);
    }
}
