using System;
using System.IO;
using System.Formats.Tar;
using System.Text;
using Xunit;

namespace NSoftware.Tests
{
    /// <summary>
    /// TAR header classes read a ustar header written by System.Formats.Tar and
    /// compute the same checksum the writer stored; the low-level reader reports a cut archive.
    /// </summary>
    public class DocsTarTests
    {
        private static byte[] FirstHeaderBlock(string name, byte[] data, UnixFileMode? mode = null)
        {
            var ms = new MemoryStream();
            using (var w = new TarWriter(ms, TarEntryFormat.Ustar, leaveOpen: true))
            {
                var e = new UstarTarEntry(TarEntryType.RegularFile, name);
                e.DataStream = new MemoryStream(data);
                e.UserName = "alice";
                if (mode != null)
                    e.Mode = mode.Value;
                w.WriteEntry(e);
            }
            var block = new byte[512];
            Array.Copy(ms.ToArray(), block, 512);
            return block;
        }

        [Fact]
        public void UstarHeaderLoadsAndChecksumMatches()
        {
            byte[] data = Encoding.ASCII.GetBytes("hello tar");
            byte[] block = FirstHeaderBlock("dir/hello.txt", data);

            var hdr = new SBTarEntities.TElTarFileHeader();
            hdr.Base.LoadFromBuffer(block);
            var ustarPart = new byte[243];
            Array.Copy(block, 257, ustarPart, 0, 243);
            hdr.HasUStar = true;
            hdr.UStar = new SBTarEntities.TElUStarTarHeader();
            hdr.UStar.LoadFromBuffer(ustarPart);

            Assert.Equal("dir/hello.txt", Encoding.ASCII.GetString(hdr.Base.Name).TrimEnd('\0'));
            Assert.StartsWith("ustar", Encoding.ASCII.GetString(hdr.UStar.Magic));
            Assert.Equal("alice", Encoding.ASCII.GetString(hdr.UStar.UName).TrimEnd('\0'));

            string storedSum = Encoding.ASCII.GetString(hdr.Base.CheckSum).TrimEnd('\0', ' ');
            Assert.Equal(Convert.ToInt64(storedSum, 8), hdr.CalculateCheckSum());

            string storedSize = Encoding.ASCII.GetString(hdr.Base.Size).TrimEnd('\0', ' ');
            Assert.Equal(data.Length, Convert.ToInt64(storedSize, 8));
            Assert.Equal(storedSize.TrimStart('0'), SBTarUtils.__Global.Dec2Oct(data.Length, 0));
            Assert.Equal("00000000011", SBTarUtils.__Global.Dec2Oct(9, 11));

            // Saving gives back the 257-byte base block and the 243-byte ustar block unchanged.
            Assert.Equal(block[..257], hdr.Base.SaveToBuffer());
            Assert.Equal(ustarPart, hdr.UStar.SaveToBuffer());
        }

        [Fact]
        public void PermissionFlagsFollowTheOctalModeBits()
        {
            // 04754: set-user-ID, rwx for the owner, r-x for the group, r-- for others.
            var mode = UnixFileMode.SetUser | UnixFileMode.UserRead | UnixFileMode.UserWrite | UnixFileMode.UserExecute
                | UnixFileMode.GroupRead | UnixFileMode.GroupExecute | UnixFileMode.OtherRead;
            byte[] block = FirstHeaderBlock("run.sh", new byte[0], mode);
            var hdr = new SBTarEntities.TElTarFileHeader();
            hdr.Base.LoadFromBuffer(block);
            var attrs = new SBArcTar.TElTarFileAttributes();
            attrs.Mode = (uint)SBTarUtils.__Global.Oct2Dec(Encoding.ASCII.GetString(hdr.Base.Mode));
            Assert.Equal(Convert.ToUInt32("4754", 8), attrs.Mode);
            Assert.Equal(new[] { true, false, true, true, true, true, false, true, true, false, false },
                new[] { attrs.SUID, attrs.SGID, attrs.OwnerRead, attrs.OwnerWrite, attrs.OwnerExecute,
                    attrs.GroupRead, attrs.GroupWrite, attrs.GroupExecute, attrs.OtherRead, attrs.OtherWrite, attrs.OtherExecute });

            // Setting rw-r--r-- and SGID gives 02644.
            attrs = new SBArcTar.TElTarFileAttributes();
            attrs.OwnerRead = attrs.OwnerWrite = attrs.GroupRead = attrs.OtherRead = attrs.SGID = true;
            Assert.Equal("0002644", SBTarUtils.__Global.Dec2Oct(attrs.Mode, 7));
            attrs.OtherRead = false;
            Assert.Equal(Convert.ToUInt32("2640", 8), attrs.Mode);
        }

        [Fact]
        public void ArchiveCutInsideAHeaderIsReportedAsCorrupt()
        {
            var ms = new MemoryStream();
            using (var w = new TarWriter(ms, TarEntryFormat.Ustar, leaveOpen: true))
            {
                foreach (var name in new[] { "a.txt", "b.txt" })
                {
                    var e = new UstarTarEntry(TarEntryType.RegularFile, name);
                    e.DataStream = new MemoryStream(Encoding.ASCII.GetBytes("data of " + name));
                    w.WriteEntry(e);
                }
            }
            byte[] whole = ms.ToArray();
            Assert.Equal(2, new SBTar.TElTarReaderLow(new MemoryStream(whole)).FilesCount);

            // The first entry (header and one data block) is whole; the second header stops after 200 bytes.
            byte[] cut = whole[..(1024 + 200)];
            Assert.ThrowsAny<SBBaseClasses.ESecureBlackboxError>(() => new SBTar.TElTarReaderLow(new MemoryStream(cut)));
            // Ending where the second header would start, with no end blocks, is not a cut header.
            Assert.Equal(1, new SBTar.TElTarReaderLow(new MemoryStream(whole[..1024])).FilesCount);
        }
    }
}
