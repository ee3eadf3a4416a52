/*
 * Reads and writes tar archives at the level of raw header blocks. The reader's constructor scans
 * the whole stream once through LoadLibrary, which calls ReadNextItem per entry and keeps each
 * header together with the stream offset of its data. GetItemInfo later decodes a stored header
 * into names, sizes and times, and ExtractToStream seeks back to that offset and copies the data
 * out. Each header is handled as a 512-byte block, read as a 257-byte base part, an optional
 * 88-byte USTAR part and padding, with file data padded to whole blocks. The writer truncates its
 * stream on construction, and Flush appends the two zero blocks that close an archive.
 */
namespace SBTar
{
	using System;
	using System.IO;
	using SBConstants;
	using SBStrUtils;
	using SBUtils;
	using SBTypes;
	using SBBaseClasses;

	[PopulateAsyncMethods(true)]
	public partial class TElTarWriterLow : TSBDisposableBase
	{
		/// <summary>
		/// The archive stream; Destroy only drops this reference and does not close it.
		/// </summary>
		protected Stream FTarStream;

		protected int FTarUID;

		protected int FTarGID;

		protected int FTarMode;

		protected TElTarEntryLow FTarItem;

		/// <summary>
		/// Empties the target stream and rewinds it, so any existing content is lost.
		/// </summary>
		public TElTarWriterLow(Stream TarStream)
		{
			__Global.FillItem(ref FTarItem);
			FTarStream = TarStream;
			FTarStream.SetLength(0);
			FTarStream.Position = 0;
		}

		public override void Destroy()
		{
			FTarStream = null;
			SBUtils.__Global.ReleaseArray(ref FTarItem.Base.Name);
			SBUtils.__Global.ReleaseArray(ref FTarItem.Base.Mode);
			SBUtils.__Global.ReleaseArray(ref FTarItem.Base.UID);
			SBUtils.__Global.ReleaseArray(ref FTarItem.Base.GID);
			SBUtils.__Global.ReleaseArray(ref FTarItem.Base.Size);
			SBUtils.__Global.ReleaseArray(ref FTarItem.Base.MTime);
			SBUtils.__Global.ReleaseArray(ref FTarItem.Base.CheckSum);
			SBUtils.__Global.ReleaseArray(ref FTarItem.Base.Link);
			SBUtils.__Global.ReleaseArray(ref FTarItem.Base.LinkName);
			SBUtils.__Global.ReleaseArray(ref FTarItem.UStar.Magic);
			SBUtils.__Global.ReleaseArray(ref FTarItem.UStar.UName);
			SBUtils.__Global.ReleaseArray(ref FTarItem.UStar.GName);
			SBUtils.__Global.ReleaseArray(ref FTarItem.UStar.DevMajor);
			SBUtils.__Global.ReleaseArray(ref FTarItem.UStar.DevMinor);
			base.Destroy();
		}

		/// <summary>
		/// Writes 1024 zero bytes, two 512-byte blocks, and checks by the change in Position that
		/// all of them were written; otherwise it throws.
		/// </summary>
		public void Flush()
		{
			byte[] buffer;
			long written;
			buffer = null;
			SBUtils.__Global.SetLength(ref buffer, 1024);
			SBUtils.__Global.FillChar(buffer, 1024, (byte)(0), 0);
			written = FTarStream.Position;
			FTarStream.Write(buffer, 0, 1024);
			written = FTarStream.Position - written;
			if (written != 1024) {
				throw new EElTarErrorLow(string.Format("Error while writing file", ""));
			}
		}

		public int UID
		{
			get  {
				return FTarUID;
			}

			set  {
				FTarUID = value;
			}

		}

		public int GID
		{
			get  {
				return FTarGID;
			}

			set  {
				FTarGID = value;
			}

		}
	}

	[PopulateAsyncMethods(true)]
	public class TElTarReaderLow : TSBDisposableBase
	{
		protected Stream FTarStream;

		/// <summary>
		/// Entries in archive order, each holding its raw header fields, the data offset in FilePos
		/// and the parsed FileSize.
		/// </summary>
		protected TElTarEntryLow[] FTarContent;

		protected int GetFilesCount()
		{
			int count;
			count = (FTarContent != null) ? (FTarContent.Length) : 0;
			return count;
		}

		/// <summary>
		/// Returns the stream offset where the entry's data starts. It returns 0 when the header is
		/// all zeros or the stream has ended, and -1 when a header or probe read comes up short.
		/// The data offset comes from skipping the rest of the 512-byte header: 257 + 255 = 512, or
		/// with USTAR 257 + 88 + 167 = 512.
		/// </summary>
		protected long ReadNextItem(ref TElTarEntryLow Item, bool MoveToNext)
		{
			int bytesRead;
			byte[] probe;
			byte[] header;
			string sizeStr;
			long offset;
			long result;
			result = -1;
			header = null;
			SBUtils.__Global.SetLength(ref header, 257);
			bytesRead = FTarStream.Read(header, 0, 257);
			// A stream that ends where a header would start ends the archive, as the end blocks do.
			if (bytesRead == 0) return 0;
			if (bytesRead != 257) return result;
			__Global.ByteToBaseHeader(header, ref Item.Base);
			probe = null;
			SBUtils.__Global.SetLength(ref probe, 257);
			SBUtils.__Global.FillChar(probe, 257, (byte)(0), 0);
			if (SBUtils.__Global.CompareMem(header, probe)) {
				result = 0;
				return result;
			}

			// Peeks five bytes to test for the USTAR magic without regard to case, then seeks back
			// so the USTAR part can be read in full.
			SBUtils.__Global.SetLength(ref probe, 5);
			bytesRead = FTarStream.Read(probe, 0, 5);
			if (bytesRead != 5) return result;
			FTarStream.Seek(-5, System.IO.SeekOrigin.Current);
			Item.HasUStar = false;
			if (SBUtils.__Global.StringOfBytes(SBStrUtils.__Global.SBUppercase(probe)) == "USTAR") {
				Item.HasUStar = true;
				SBUtils.__Global.SetLength(ref header, 88);
				bytesRead = FTarStream.Read(header, 0, 88);
				if (bytesRead != 88) return result;
				__Global.ByteToUStarHeader(header, ref Item.UStar);
			}

			offset = 255;
			if (Item.HasUStar) offset -= 88;
			result = FTarStream.Seek(offset, System.IO.SeekOrigin.Current);
			// Copies the Size field and parses it as the octal number the tar format stores.
			SBUtils.__Global.SetLength(ref header, (Item.Base.Size != null) ? (Item.Base.Size.Length) : 0);
			SBUtils.__Global.SBMove(Item.Base.Size, 0, header, 0, (Item.Base.Size != null) ? (Item.Base.Size.Length) : 0);
			sizeStr = SBStrUtils.__Global.StringTrim(SBUtils.__Global.StringOfBytes(header));
			Item.FileSize = __Global.Oct2Dec(sizeStr);
			offset = 0;
			// With MoveToNext, the data is skipped rounded up to a whole block, landing on the
			// next header: a 1000-byte file skips (1000 + 511) / 512 * 512 = 1024 bytes.
			if (MoveToNext) offset = (Item.FileSize + 511) / 512 * 512;
			FTarStream.Seek(offset, System.IO.SeekOrigin.Current);
			return result;
		}

		/// <summary>
		/// Decodes the stored base header of entry FileIndex; USTAR fields are not used. Name and
		/// link name are trimmed strings, size and time are parsed from octal, and the time is read
		/// as Unix seconds.
		/// </summary>
		public TElFileTarHeaderLow GetItemInfo(int FileIndex)
		{
			if (FileIndex >= ((FTarContent != null) ? (FTarContent.Length) : 0)) {
				throw new EElTarErrorLow(string.Format("Out of TAR library index", FileIndex.ToString()));
			}

			TElBaseTarHeaderLow header;
			TElFileTarHeaderLow info;
			header = FTarContent[FileIndex].Base;
			info.Name = SBStrUtils.__Global.StringTrim(SBUtils.__Global.StringOfBytes(__Global.TruncArray(header.Name)));
			info.Size = __Global.Oct2Dec(SBStrUtils.__Global.StringTrim(SBUtils.__Global.StringOfBytes(__Global.TruncArray(header.Size))));
			info.MTime = SBUtils.__Global.UnixTimeToDateTime(__Global.Oct2Dec(SBStrUtils.__Global.StringTrim(SBUtils.__Global.StringOfBytes(__Global.TruncArray(header.MTime)))));
			info.Link = header.Link[0];
			info.LinkName = SBStrUtils.__Global.StringTrim(SBUtils.__Global.StringOfBytes(__Global.TruncArray(header.LinkName)));
			return info;
		}

		/// <summary>
		/// The whole archive is indexed here, so a truncated header makes the constructor throw.
		/// </summary>
		public TElTarReaderLow(Stream TarStream)
		{
			FTarStream = TarStream;
			FTarContent = new TElTarEntryLow[0];
			LoadLibrary();
		}

		/// <summary>
		/// Releases every entry's field arrays before emptying the list.
		/// </summary>
		public override void Destroy()
		{
			int i, last;
			FTarStream = null;
			last = ((FTarContent != null) ? (FTarContent.Length) : 0) - 1;
			i = 0;
			if (i <= last) {
				do {
					SBUtils.__Global.ReleaseArray(ref FTarContent[i].Base.Name);
					SBUtils.__Global.ReleaseArray(ref FTarContent[i].Base.Mode);
					SBUtils.__Global.ReleaseArray(ref FTarContent[i].Base.UID);
					SBUtils.__Global.ReleaseArray(ref FTarContent[i].Base.GID);
					SBUtils.__Global.ReleaseArray(ref FTarContent[i].Base.Size);
					SBUtils.__Global.ReleaseArray(ref FTarContent[i].Base.MTime);
					SBUtils.__Global.ReleaseArray(ref FTarContent[i].Base.CheckSum);
					SBUtils.__Global.ReleaseArray(ref FTarContent[i].Base.Link);
					SBUtils.__Global.ReleaseArray(ref FTarContent[i].Base.LinkName);
					SBUtils.__Global.ReleaseArray(ref FTarContent[i].UStar.Magic);
					SBUtils.__Global.ReleaseArray(ref FTarContent[i].UStar.UName);
					SBUtils.__Global.ReleaseArray(ref FTarContent[i].UStar.GName);
					SBUtils.__Global.ReleaseArray(ref FTarContent[i].UStar.DevMajor);
					SBUtils.__Global.ReleaseArray(ref FTarContent[i].UStar.DevMinor);
				} while (i++ != last);
			}

			object content = FTarContent;
			SBUtils.__Global.SetLength(ref content, 0);
			FTarContent = (TElTarEntryLow[])content;
			base.Destroy();
		}

		/// <summary>
		/// Seeks to the entry's data and copies FileSize bytes in chunks of up to 10240. A seek
		/// landing elsewhere, a short read, or a write that does not advance Position by the chunk
		/// size throws, so the method only returns true. A zero-length entry writes nothing.
		/// </summary>
		public bool ExtractToStream(int Index, Stream Stream)
		{
			bool result;
			long position, remaining, count;
			int chunkSize;
			byte[] buffer;
			buffer = null;
			if (Index >= ((FTarContent != null) ? (FTarContent.Length) : 0)) {
				throw new EElTarErrorLow(string.Format("Out of TAR library index", Index.ToString()));
			}

			position = FTarStream.Seek(FTarContent[Index].FilePos, System.IO.SeekOrigin.Begin);
			if (position != FTarContent[Index].FilePos) {
				throw new EElTarErrorLow(string.Format("Out of TAR", FTarContent[Index].FilePos.ToString()));
			}

			SBUtils.__Global.SetLength(ref buffer, 10240);
			remaining = FTarContent[Index].FileSize;
			while (remaining != 0) {
				if (remaining > 10240) {
					chunkSize = 10240;
				} else {
					chunkSize = (int)(remaining);
				}

				count = FTarStream.Read(buffer, 0, chunkSize);
				if (chunkSize != count) {
					throw new EElTarErrorLow(string.Format("Error while reading file", "TAR"));
				}

				count = Stream.Position;
				Stream.Write(buffer, 0, chunkSize);
				count = Stream.Position - count;
				if (chunkSize != count) {
					throw new EElTarErrorLow(string.Format("Error while writing file", ""));
				}

				remaining -= chunkSize;
			}

			result = true;
			return result;
		}

		/// <summary>
		/// Appends entries until ReadNextItem returns 0 or -1; -1 throws, 0 drops that last slot.
		/// </summary>
		public void LoadLibrary()
		{
			object content;
			content = FTarContent;
			SBUtils.__Global.SetLength(ref content, ((FTarContent != null) ? (FTarContent.Length) : 0) + 1);
			FTarContent = (TElTarEntryLow[])content;
			__Global.FillItem(ref FTarContent[((FTarContent != null) ? (FTarContent.Length) : 0) - 1]);
			FTarContent[((FTarContent != null) ? (FTarContent.Length) : 0) - 1].FilePos = ReadNextItem(ref FTarContent[((FTarContent != null) ? (FTarContent.Length) : 0) - 1], true);
			// Each pass grows the array by one slot and reads into it; a positive FilePos means a
			// real entry was read, so scanning continues.
			while (FTarContent[((FTarContent != null) ? (FTarContent.Length) : 0) - 1].FilePos > 0) {
				content = FTarContent;
				SBUtils.__Global.SetLength(ref content, ((FTarContent != null) ? (FTarContent.Length) : 0) + 1);
				FTarContent = (TElTarEntryLow[])content;
				__Global.FillItem(ref FTarContent[((FTarContent != null) ? (FTarContent.Length) : 0) - 1]);
				FTarContent[((FTarContent != null) ? (FTarContent.Length) : 0) - 1].FilePos = ReadNextItem(ref FTarContent[((FTarContent != null) ? (FTarContent.Length) : 0) - 1], true);
			}

			// A -1 in the last slot, instead of the 0 of the end blocks, means a truncated header.
			if (((FTarContent != null) ? (FTarContent.Length) : 0) > 0 && FTarContent[((FTarContent != null) ? (FTarContent.Length) : 0) - 1].FilePos == -1) {
				throw new EElTarErrorLow(string.Format("Corrupted data", ""));
			}
			// The last slot holds the 0 of the end marker and is removed, so FilesCount counts
			// only real entries.
			content = FTarContent;
			SBUtils.__Global.SetLength(ref content, ((FTarContent != null) ? (FTarContent.Length) : 0) - 1);
			FTarContent = (TElTarEntryLow[])content;
		}

		[System.Runtime.CompilerServices.IndexerName("Files")]
		public TElFileTarHeaderLow this[int Index]
		{
			get  {
				return GetItemInfo(Index);
			}

		}

		public int FilesCount
		{
			get  {
				return GetFilesCount();
			}

		}
	}

}
