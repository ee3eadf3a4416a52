using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Text;
using SBPDFCore;
using Xunit;

namespace NSoftware.Tests
{
    /// <summary>
    /// The PDF core (TElPDFFile and its objects): cross-reference tables and streams,
    /// object streams, stream filters, incremental and whole writing, repair of broken files.
    /// </summary>
    public class DocsPdfTests
    {
        private static byte[] Zlib(byte[] data)
        {
            var ms = new MemoryStream();
            using (var z = new ZLibStream(ms, CompressionLevel.Optimal, true))
            {
                z.Write(data, 0, data.Length);
            }
            return ms.ToArray();
        }

        /// <summary>
        /// Builds a PDF from object bodies (number -> text, or bytes for streams) with a correct
        /// classic cross-reference table.
        /// </summary>
        private static byte[] BuildPdf(IList<byte[]> objects, string trailerExtra, bool brokenXref = false)
        {
            var ms = new MemoryStream();
            void W(string s) { var b = Encoding.Latin1.GetBytes(s); ms.Write(b, 0, b.Length); }
            W("%PDF-1.4\n%\u00e2\u00e3\u00cf\u00d3\n");
            var offs = new List<long>();
            for (int i = 0; i < objects.Count; i++)
            {
                offs.Add(ms.Position);
                W((i + 1) + " 0 obj\n");
                ms.Write(objects[i], 0, objects[i].Length);
                W("\nendobj\n");
            }
            long xref = ms.Position;
            W("xref\n0 " + (objects.Count + 1) + "\n0000000000 65535 f\r\n");
            foreach (var o in offs)
            {
                W((brokenXref ? o + 7 : o).ToString("D10") + " 00000 n\r\n");
            }
            W("trailer\n<< /Size " + (objects.Count + 1) + " /Root 1 0 R" + trailerExtra + " >>\nstartxref\n" + (brokenXref ? xref + 3 : xref) + "\n%%EOF\n");
            return ms.ToArray();
        }

        private static byte[] A(string s) => Encoding.Latin1.GetBytes(s);

        private static readonly byte[] Content = A("BT /F1 12 Tf 72 712 Td (Hello \\(PDF\\)) Tj ET\n");

        private static byte[] SamplePdf(bool brokenXref = false)
        {
            byte[] z = Zlib(Content);
            var stream = new MemoryStream();
            var head = A("<< /Length 6 0 R /Filter /FlateDecode >>\nstream\r\n");
            stream.Write(head, 0, head.Length);
            stream.Write(z, 0, z.Length);
            var tail = A("\r\nendstream");
            stream.Write(tail, 0, tail.Length);
            return BuildPdf(new List<byte[]>
            {
                A("<< /Type /Catalog /Pages 2 0 R >>"),
                A("<< /Type /Pages /Kids [3 0 R] /Count 1 >>"),
                A("<< /Type /Page /Parent 2 0 R /MediaBox [0 0 612 792] /Contents 4 0 R /Info (A\\051b\\\\c\\101) /Hex <48 65 6C6C 6F> /N#20x /Sp#23 >>"),
                stream.ToArray(),
                A("<< /Title <FEFF00C400DF> /Real -3.25 /Flag true /Nothing null >>"),
                A(z.Length.ToString()),
            }, " /Info 5 0 R /ID [<0102> <0304>]", brokenXref);
        }

        private static TElPDFFile Open(byte[] pdf, out MemoryStream ms)
        {
            ms = new MemoryStream();
            ms.Write(pdf, 0, pdf.Length);
            var f = new TElPDFFile(null);
            f.Stream = ms;
            f.Load();
            return f;
        }

        private static TElPDFDictionary Dict(TElPDFFile f, int n) => f.FindObj(n, 0).Obj.Obj as TElPDFDictionary;

        [Fact]
        public void ParsesObjectsXrefAndDecodesFlateStream()
        {
            var f = Open(SamplePdf(), out _);
            Assert.Equal(140, f.Version);
            Assert.False(f.PromptReassemble);
            Assert.Equal(6, f.GetLastObjectNum());
            var root = f.Trailer.GetItemByName("Root") as TElPDFRef;
            Assert.Equal(1, root.ObjNumber);
            Assert.Equal("Catalog", SBPDFCore.__Global.GetNameObjectFromDictionary(root.Obj.Obj as TElPDFDictionary, "Type", "", true));
            var page = Dict(f, 3);
            Assert.Equal(new byte[] { 65, 41, 98, 92, 99, 65 }, SBPDFCore.__Global.GetStringObjectFromDictionary(page, "Info", true));
            Assert.Equal("Hello", Encoding.ASCII.GetString(SBPDFCore.__Global.GetStringObjectFromDictionary(page, "Hex", true)));
            Assert.NotNull(page.GetItemByName("N x"));
            Assert.Equal("Sp#", (page.GetItemByName("N x") as TElPDFName).Name);
            Assert.Equal(612, (SBPDFCore.__Global.GetArrayObjectFromDictionary(page, "MediaBox", true)[2] as TElPDFReal).IntValue);
            var info = Dict(f, 5);
            Assert.Equal("\u00c4\u00df", SBPDFCore.__Global.DecodeTextString(SBPDFCore.__Global.GetStringObjectFromDictionary(info, "Title", true)));
            Assert.Equal(-3.25, SBPDFCore.__Global.GetRealObjectFromDictionary(info, "Real", 0, true));
            Assert.True(SBPDFCore.__Global.GetBooleanObjectFromDictionary(info, "Flag", false, true));
            Assert.Null(info.GetItemByName("Nothing"));
            Assert.Throws<EElPDFError>(() => SBPDFCore.__Global.GetIntObjectFromDictionary(info, "Missing", 0, true));
            // the content stream: /Length is an indirect reference, data compressed
            var contents = (page.GetItemByName("Contents") as TElPDFRef).Obj.Obj as TElPDFStream;
            Assert.Equal(Content, contents.DecompressedStream);
            var xe = f.GetXRefEntry(4, 0);
            Assert.Equal(TPDFXrefEntryType.etGeneric, xe.EntryType);
        }

        [Fact]
        public void IncrementalUpdateAppendsAndReadsBack()
        {
            byte[] pdf = SamplePdf();
            var f = Open(pdf, out var ms);
            var info = Dict(f, 5);
            SBPDFCore.__Global.AddStringObjectToDictionary(info, "Author", SBPDFCore.__Global.EncodeTextString("Za\u017c\u00f3\u0142\u0107"), TPDFStringEncoding.seBinary);
            ((TElPDFIndirect)info.Parent).XrefAdd();
            // a new object with a compressed stream
            var stm = SBPDFCore.__Global.CreateStream(f);
            stm.Stream = A("new data new data new data");
            SBPDFCore.__Global.CompressStream(stm, false);
            var ind = new TElPDFIndirect(f) { Obj = stm, ObjNumber = 7, GenNumber = 0 };
            f.Add(ind);
            f.AssembleType = TPDFAssembleType.atAppendChanges;
            f.Save();

            byte[] saved = ms.ToArray();
            Assert.True(saved.Length > pdf.Length);
            Assert.Equal(pdf, saved[..pdf.Length]);
            string tail = Encoding.Latin1.GetString(saved, pdf.Length, saved.Length - pdf.Length);
            Assert.Contains("/Prev", tail);
            Assert.Equal(saved.Length, f.SearchForEOFOffset(ms, saved.Length, 0));
            Assert.Equal(pdf.Length, f.SearchForEOFOffset(ms, pdf.Length + 10, 0));

            var g = Open(saved, out _);
            Assert.False(g.PromptReassemble);
            Assert.Equal("Za\u017c\u00f3\u0142\u0107", SBPDFCore.__Global.DecodeTextString(SBPDFCore.__Global.GetStringObjectFromDictionary(Dict(g, 5), "Author", true)));
            Assert.Equal(8, SBPDFCore.__Global.GetIntObjectFromDictionary(g.Trailer, "Size", 0, true));
            var stm2 = g.FindObj(7, 0).Obj.Obj as TElPDFStream;
            Assert.Equal("new data new data new data", Encoding.ASCII.GetString(stm2.DecompressedStream));
            // a large stream not read yet, rewritten by an update, is copied from the file itself
            var big = new byte[100000];
            new Random(3).NextBytes(big);
            var body = new MemoryStream();
            body.Write(A("<< /Length " + big.Length + " >>\nstream\n"));
            body.Write(big);
            body.Write(A("\nendstream"));
            var h = Open(BuildPdf(new List<byte[]> { A("<< /Type /Catalog >>"), body.ToArray() }, ""), out var hs);
            h.FindObj(2, 0).Obj.XrefAdd();
            h.Save();
            var h2 = Open(hs.ToArray(), out _);
            Assert.Equal(big, (h2.FindObj(2, 0).Obj.Obj as TElPDFStream).Stream);
            Assert.True(h2.GetXRefEntry(2, 0).EntryType == TPDFXrefEntryType.etGeneric && hs.Length > 2 * big.Length);
            // untouched objects still come from the first revision
            Assert.Equal(Content, ((Dict(g, 3).GetItemByName("Contents") as TElPDFRef).Obj.Obj as TElPDFStream).DecompressedStream);
        }

        [Fact]
        public void XrefStreamAndObjectStreamAreReadAndReassembled()
        {
            // objects 2 and 3 inside object stream 4; cross-reference stream 5 with a PNG predictor
            var ms = new MemoryStream();
            void W(string s) { var b = Encoding.Latin1.GetBytes(s); ms.Write(b, 0, b.Length); }
            W("%PDF-1.5\n");
            long o1 = ms.Position;
            W("1 0 obj\n<< /Type /Catalog /Pages 2 0 R >>\nendobj\n");
            string o2 = "<< /Type /Pages /Kids [3 0 R] /Count 1 >>";
            string o3 = "<< /Type /Page /Parent 2 0 R /Note (in an object stream) >>";
            string header = "2 0 3 " + (o2.Length + 1) + " ";
            byte[] objstm = Zlib(A(header + o2 + " " + o3));
            long o4 = ms.Position;
            W("4 0 obj\n<< /Type /ObjStm /N 2 /First " + header.Length + " /Filter /FlateDecode /Length " + objstm.Length + " >>\nstream\n");
            ms.Write(objstm, 0, objstm.Length);
            W("\nendstream\nendobj\n");
            long o5 = ms.Position;
            // rows: type(1) field2(2) field3(1), each after a PNG "Up" filter byte
            var rows = new List<byte[]>
            {
                new byte[] { 0, 0, 0, 255 },
                new byte[] { 1, (byte)(o1 >> 8), (byte)o1, 0 },
                new byte[] { 2, 0, 4, 0 },
                new byte[] { 2, 0, 4, 1 },
                new byte[] { 1, (byte)(o4 >> 8), (byte)o4, 0 },
                new byte[] { 1, (byte)(o5 >> 8), (byte)o5, 0 },
            };
            var raw = new MemoryStream();
            byte[] prev = new byte[4];
            foreach (var r in rows)
            {
                raw.WriteByte(2);
                for (int i = 0; i < 4; i++) raw.WriteByte((byte)(r[i] - prev[i]));
                prev = r;
            }
            byte[] xs = Zlib(raw.ToArray());
            W("5 0 obj\n<< /Type /XRef /Size 6 /W [1 2 1] /Root 1 0 R /Filter /FlateDecode /DecodeParms << /Predictor 12 /Columns 4 >> /Length " + xs.Length + " >>\nstream\n");
            ms.Write(xs, 0, xs.Length);
            W("\nendstream\nendobj\nstartxref\n" + o5 + "\n%%EOF\n");

            var f = Open(ms.ToArray(), out var file);
            Assert.True(f.XRefStreamsUsed);
            Assert.True(f.ContainsObjectStreams);
            Assert.Equal(TPDFXrefEntryType.etObjStream, f.GetXRefEntry(3, 0).EntryType);
            Assert.Equal("in an object stream", Encoding.ASCII.GetString(SBPDFCore.__Global.GetStringObjectFromDictionary(Dict(f, 3), "Note", true)));
            f.SkipObjLoadingFromObjStream = true;
            Assert.Null(f.LoadObjByRef(file, 2, 0));
            f.SkipObjLoadingFromObjStream = false;

            f.AssembleType = TPDFAssembleType.atReassemble;
            f.Save();
            string text = Encoding.Latin1.GetString(file.ToArray());
            Assert.DoesNotContain("/ObjStm", text);
            Assert.DoesNotContain("/XRef", text);
            var g = Open(file.ToArray(), out _);
            Assert.False(g.XRefStreamsUsed);
            Assert.Equal("in an object stream", Encoding.ASCII.GetString(SBPDFCore.__Global.GetStringObjectFromDictionary(Dict(g, 3), "Note", true)));
            Assert.Equal("Pages", SBPDFCore.__Global.GetNameObjectFromDictionary(Dict(g, 2), "Type", "", true));
        }

        [Fact]
        public void RewrittenStreamDecompressesToTheNewData()
        {
            var f = Open(SamplePdf(), out _);
            var contents = (Dict(f, 3).GetItemByName("Contents") as TElPDFRef).Obj.Obj as TElPDFStream;
            Assert.Equal(Content, contents.DecompressedStream);
            byte[] other = A("BT /F1 12 Tf 72 712 Td (Other) Tj ET\n");
            contents.Stream = Zlib(other);
            Assert.Equal(other, contents.DecompressedStream);
        }

        [Fact]
        public void BrokenXrefIsRebuiltAndFileWithoutTrailerRefused()
        {
            var f = Open(SamplePdf(brokenXref: true), out var ms);
            Assert.True(f.PromptReassemble);
            Assert.Equal(Content, ((Dict(f, 3).GetItemByName("Contents") as TElPDFRef).Obj.Obj as TElPDFStream).DecompressedStream);
            // written whole, the file reads cleanly again
            f.AssembleType = TPDFAssembleType.atReassemble;
            f.Save();
            var g = Open(ms.ToArray(), out _);
            Assert.False(g.PromptReassemble);
            Assert.Equal(Content, ((Dict(g, 3).GetItemByName("Contents") as TElPDFRef).Obj.Obj as TElPDFStream).DecompressedStream);

            byte[] noTrailer = A("%PDF-1.4\n1 0 obj\n<< /A 1 >>\nendobj\n%%EOF\n");
            Assert.Throws<EElPDFParseError>(() => Open(noTrailer, out _));
            Assert.Throws<EElPDFParseError>(() => Open(A("not a pdf"), out _));
        }

        [Fact]
        public void OfficeDocumentOpenIsBehindTheLicence()
        {
            // an Open XML package (a ZIP with [Content_Types].xml) reaches the ZIP reader, which is gated
            var zip = new MemoryStream();
            using (var a = new ZipArchive(zip, ZipArchiveMode.Create, true))
            {
                using (var w = new StreamWriter(a.CreateEntry("[Content_Types].xml").Open()))
                {
                    w.Write("<Types xmlns=\"http://schemas.openxmlformats.org/package/2006/content-types\"/>");
                }
            }
            zip.Position = 0;
            var doc = new SBOffice.TElOfficeDocument();
            Assert.Throws<SBBaseClasses.EElLicenseError>(() => doc.Open(zip, false, true));
        }

        [Fact]
        public void TextStringsAndDatesRoundTrip()
        {
            Assert.Equal(new byte[] { 0x80, 0x41, 0xA0 }, SBPDFCore.__Global.EncodeTextString("\u2022A\u20ac"));
            byte[] u = SBPDFCore.__Global.EncodeTextString("\u4e2d");
            Assert.Equal(new byte[] { 0xFE, 0xFF, 0x4E, 0x2D }, u);
            Assert.Equal("\u2022A\u20ac", SBPDFCore.__Global.DecodeTextString(new byte[] { 0x80, 0x41, 0xA0 }));
            var t = new DateTime(2024, 2, 29, 13, 5, 9, DateTimeKind.Utc);
            Assert.Equal("D:20240229130509Z", SBPDFCore.__Global.EncodePDFDate(t, true));
            Assert.Equal(t, SBPDFCore.__Global.DecodePDFDate(SBPDFCore.__Global.EncodePDFDate(t, false)));
            Assert.Equal(t, SBPDFCore.__Global.DecodePDFDate("D:20240229150509+02'00'"));
        }
    }
}
