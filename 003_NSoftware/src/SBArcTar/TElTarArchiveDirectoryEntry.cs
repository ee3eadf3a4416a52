/*
 * Represents one file or directory of a tar archive as a node in a tree, and reads and writes the
 * 512-byte tar header blocks for it. LoadFromTarFileHeader turns a parsed header's octal text
 * fields into FAttributes. The four-argument SaveHeaderToStream chooses how a long name is stored
 * (PAX extended header, ustar prefix split, or plain) and then calls the six-argument overload,
 * which assembles and writes the block. Each directory node owns its children and keeps them in a
 * list plus two name dictionaries, one exact and one lowercased. SetFileName keeps the parent's
 * dictionaries and the full path in step, so FParent must be set before FileName is assigned.
 */
namespace SBArcTar {


using System;

using System.IO;
using SBConstants;
using SBBlockReaders;
using SBStrUtils;
using SBUtils;
using SBTarEntities;
using SBTarUtils;
using SBArcBase;
using SBSymbolicLinkReparsePoint;
using SBDictionary;
using SBPath;

public class TElTarArchiveDirectoryEntry : TElArchiveDirectoryEntry
{
	/// <summary>
	/// Mode, ids, size, times, type flag, link name and the ustar fields; both the header reader
	/// and the header writer use this object.
	/// </summary>
	protected internal TElTarFileAttributes FAttributes;

	protected internal string FExtractionPath;

	protected internal Stream FExtractionStream;

	protected internal Stream FInputStream;

	protected internal bool FProcess;

	protected internal bool FAlreadyCompressed;

	protected internal ulong FCompressedSize;

	/// <summary>
	/// Full archive path with slashes reversed by PathReverseSlashes, ending in "/" for
	/// directories; rebuilt by SetFileName and written as the header name.
	/// </summary>
	protected internal string FFileName;

	/// <summary>
	/// Name of this entry inside its parent; it is the key in the parent's dictionaries and the
	/// value returned by FileName.
	/// </summary>
	protected internal string FFileNameLastComponent;

	protected internal long FLocalHeaderOffset;

	protected internal long FLocalHeaderSize;

	protected internal uint FCheckSum;

	/// <summary>
	/// Children keyed by their exact FileName; FEntriesDictNoCase holds the same children keyed by
	/// the lowercased name.
	/// </summary>
	protected internal TElDictionary FEntriesDict;

	protected internal TElDictionary FEntriesDictNoCase;

	/// <summary>
	/// Header numbers are stored as octal ASCII text, so each field is turned into a string,
	/// trimmed and parsed with Oct2Dec; for example, a mode field "0000644" gives 420.
	/// </summary>
	protected internal void LoadFromTarFileHeader(TElTarFileHeader Header)
	{
		FLocalHeaderOffset = Header.LocalHeaderOffset;
		FLocalHeaderSize = Header.LocalHeaderSize;
		FAttributes.Mode = (uint)(SBTarUtils.__Global.Oct2Dec(SBStrUtils.__Global.StringTrim(SBUtils.__Global.StringOfBytes(Header.Base.Mode))));
		FAttributes.UID = (uint)(SBTarUtils.__Global.Oct2Dec(SBStrUtils.__Global.StringTrim(SBUtils.__Global.StringOfBytes(SBTarUtils.__Global.TruncArray(Header.Base.UID)))));
		FAttributes.GID = (uint)(SBTarUtils.__Global.Oct2Dec(SBStrUtils.__Global.StringTrim(SBUtils.__Global.StringOfBytes(SBTarUtils.__Global.TruncArray(Header.Base.GID)))));
		// UIDAndGIDAvailable stays false when both ids are zero, so an entry owned by uid 0 and
		// gid 0 reads as having no ids.
		if (FAttributes.UID != 0 || FAttributes.GID != 0)
		{
			FAttributes.UIDAndGIDAvailable = true;
		}
		FAttributes.FileSize = (ulong)(SBTarUtils.__Global.Oct2Dec(SBStrUtils.__Global.StringTrim(SBUtils.__Global.StringOfBytes(SBTarUtils.__Global.TruncArray(Header.Base.Size)))));
		FAttributes.ModifyTime = SBUtils.__Global.UnixTimeToDateTime(SBTarUtils.__Global.Oct2Dec(SBStrUtils.__Global.StringTrim(SBUtils.__Global.StringOfBytes(SBTarUtils.__Global.TruncArray(Header.Base.MTime)))));
		// The stored checksum is kept as read and is not checked against the block here.
		FCheckSum = (uint)(SBTarUtils.__Global.Oct2Dec(SBStrUtils.__Global.StringTrim(SBUtils.__Global.StringOfBytes(Header.Base.CheckSum))));
		FAttributes.FileTypeCode = (char)Header.Base.TypeFlag[0];
		FAttributes.LinkName = SBStrUtils.__Global.StringTrim(SBUtils.__Global.StringOfBytes(SBTarUtils.__Global.TruncArray(Header.Base.LinkName)));
		// The owner and group names, device numbers and path prefix exist only in the ustar part,
		// so they are left untouched for older headers.
		if (Header.HasUStar)
		{
			FAttributes.HasUStar = true;
			FAttributes.UName = SBStrUtils.__Global.StringTrim(SBUtils.__Global.StringOfBytes(SBTarUtils.__Global.TruncArray(Header.UStar.UName)));
			FAttributes.GName = SBStrUtils.__Global.StringTrim(SBUtils.__Global.StringOfBytes(SBTarUtils.__Global.TruncArray(Header.UStar.GName)));
			FAttributes.DevMajor = SBStrUtils.__Global.StringTrim(SBUtils.__Global.StringOfBytes(SBTarUtils.__Global.TruncArray(Header.UStar.DevMajor)));
			FAttributes.DevMinor = SBStrUtils.__Global.StringTrim(SBUtils.__Global.StringOfBytes(SBTarUtils.__Global.TruncArray(Header.UStar.DevMinor)));
			FAttributes.Prefix = SBStrUtils.__Global.StringTrim(SBUtils.__Global.StringOfBytes(SBTarUtils.__Global.TruncArray(Header.UStar.Prefix)));
		}
	}

	/// <summary>
	/// Chooses how the name reaches the header. Only when the entry has no prefix of its own and
	/// PAX or ustar is allowed: PAX is used for names over 255 characters, or over 100 without
	/// ustar; otherwise ustar splits names over 100 into prefix and name; every other case writes
	/// FAttributes.Prefix and FFileName unchanged.
	/// </summary>
	protected internal bool SaveHeaderToStream(Stream Stream, bool UsePax, bool UseUStar)
	{
		TElTarArchiveDirectoryEntry self = this;

		string DirName, FileName, LeftPart, PaxRecord;

		int len, Str_Length, BytesLen;

		long Count, Start;

		byte[] Buf;

		bool result = false;

		if (SBStrUtils.__Global.StringIsEmpty(self.FAttributes.Prefix) && (UsePax || UseUStar))
		{
			if ((UsePax && ((self.FFileName != null?self.FFileName.Length:0) > 0xff || (!(UseUStar) && (self.FFileName != null?self.FFileName.Length:0) > 100))))
			{
				// A PAX record is "<length> path=<value>\n", where the length counts its own
				// digits. Below 98 bytes, two digits keep the total under 100; otherwise three are
				// used. For a 300-character ASCII name the text is 307 bytes, so the record
				// becomes "310 path=...\n", 310 bytes long.
				PaxRecord = (" path=" + self.FFileName + "\x0a");

				Str_Length = SBStrUtils.__Global.StrToUTF8(PaxRecord).Length;

				if (Str_Length < 98)
					PaxRecord = SBStrUtils.__Global.IntToStr(Str_Length + 2) + PaxRecord;
				 else
					PaxRecord = SBStrUtils.__Global.IntToStr(Str_Length + 3) + PaxRecord;

				Str_Length = SBStrUtils.__Global.StrToUTF8(PaxRecord).Length;

				Count = Str_Length;

				DirName = "";

				FileName = "PaxHeader/" + SBStrUtils.__Global.StringSubstring(SBStrUtils.__Global.PathLastComponent(self.FFileName), 0, 90);

				// The extended header is an ordinary block with type 'x' whose size is the
				// unpadded record length, here 310.
				if (!(self.SaveHeaderToStream(Stream, true, 'x', DirName, FileName, (ulong)(Count))))
					return result;

				// The record data is padded with zeros to a whole number of 512-byte blocks: 310
				// rounds up to 512, 512 stays 512.
				Count = (Count + 511) / 512 * 512;

				Buf = SBStrUtils.__Global.StrToUTF8(PaxRecord);

				BytesLen = Buf != null?Buf.Length:0;

				SBUtils.__Global.SetLength(ref Buf, (int)(Count));

				len = (int)((Count - 1));

				// Zeroes the bytes from the end of the record to the block boundary; when the
				// record fills its blocks exactly, nothing is written.
				if (BytesLen <= len)
				{
					len = len + 1;

					do
					{
						Buf[BytesLen] = 0;

						BytesLen = BytesLen + 1;

					} while (!(BytesLen == len));

				}
				Start = Stream.Position;

				Stream.Write(Buf, 0, (int)Count);

				Start = Stream.Position - Start;

				// A short write returns false before the real header is written.
				if (Start != Count)
					return result;

				DirName = "";

				// The header that follows carries only the first 100 characters of the last path
				// component; readers take the full name from the PAX record.
				FileName = SBStrUtils.__Global.StringSubstring(SBStrUtils.__Global.PathLastComponent(self.FFileName), 0, 100);

				result = self.SaveHeaderToStream(Stream, true, self.FAttributes.FileTypeCode, DirName, FileName, self.FAttributes.FileSize);
			}
			else if (UseUStar && (self.FFileName != null?self.FFileName.Length:0) > 100)
			{
				// Starts with only the last component in the name field, then moves directory
				// components from the prefix into it while the result stays within 100 characters.
				DirName = SBStrUtils.__Global.PathCutLastComponent(self.FFileName);

				FileName = SBStrUtils.__Global.PathLastComponent(self.FFileName);

				LeftPart = SBStrUtils.__Global.PathConcatenate(SBStrUtils.__Global.PathLastComponent(DirName), FileName);

				// For "d1/d2/f" when "d2/f" fits but "d1/d2/f" does not, the loop ends with name
				// "d2/f" and prefix "d1".
				while ((LeftPart != null?LeftPart.Length:0) <= 100)
				{
					DirName = SBStrUtils.__Global.PathCutLastComponent(DirName);

					FileName = LeftPart;

					LeftPart = SBStrUtils.__Global.PathConcatenate(SBStrUtils.__Global.PathLastComponent(DirName), FileName);

				}
				result = self.SaveHeaderToStream(Stream, true, self.FAttributes.FileTypeCode, DirName, FileName, self.FAttributes.FileSize);
			}
			else
				result = self.SaveHeaderToStream(Stream, self.FAttributes.HasUStar, self.FAttributes.FileTypeCode, self.FAttributes.Prefix, self.FFileName, self.FAttributes.FileSize);

		}
		else
			result = self.SaveHeaderToStream(Stream, self.FAttributes.HasUStar, self.FAttributes.FileTypeCode, self.FAttributes.Prefix, self.FFileName, self.FAttributes.FileSize);

		return result;
	}

	/// <summary>
	/// Builds one 512-byte header: bytes 0 to 256 come from BaseHeader and bytes 257 to 499 from
	/// UStarHeader. Numbers are written as zero-filled octal with a NUL at the end. It returns true
	/// only when the stream position moves by exactly 512 bytes.
	/// </summary>
	protected internal bool SaveHeaderToStream(Stream Stream, bool HasUStar, char TypeFlag, string Prefix, string Name, ulong Size)
	{
		byte[] Buf = null;

		byte[] P = null;

		byte[] Temp = SBUtils.__Global.EmptyArray();

		long CheckSum, Start;

		string T;

		TElTarFileHeader Header;

		TElBaseTarHeader BaseHeader;

		TElUStarTarHeader UStarHeader;

		bool result = false;

		Header = new TElTarFileHeader();

		BaseHeader = new TElBaseTarHeader();

		UStarHeader = new TElUStarTarHeader();

		try
		{
			// The base header is loaded from a zeroed 257-byte buffer first, so any field not set
			// below stays zero.
			SBUtils.__Global.SetLength(ref P, 257);

			BaseHeader.LoadFromBuffer(P);

			// The name bytes come from the owner's FilenameToBytes, which the owner is cast to
			// TElTarWriter to reach.
			BaseHeader.Name = ((TElTarWriter)(FOwner)).FilenameToBytes(Name);

			// Mode, uid and gid each take 7 octal digits plus NUL, filling the 8-byte fields.
			T = SBTarUtils.__Global.Dec2Oct((long)(FAttributes.Mode), 7) + '\x0';

			SBUtils.__Global.SetLength(ref Temp, 8);

			SBUtils.__Global.SBMove(SBUtils.__Global.BytesOfString(T), 0, Temp, 0, 8);

			BaseHeader.Mode = Temp;

			T = SBTarUtils.__Global.Dec2Oct((long)(FAttributes.UID), 7) + '\x0';

			SBUtils.__Global.SetLength(ref Temp, 8);

			SBUtils.__Global.SBMove(SBUtils.__Global.BytesOfString(T), 0, Temp, 0, 8);

			BaseHeader.UID = Temp;

			T = SBTarUtils.__Global.Dec2Oct((long)(FAttributes.GID), 7) + '\x0';

			SBUtils.__Global.SetLength(ref Temp, 8);

			SBUtils.__Global.SBMove(SBUtils.__Global.BytesOfString(T), 0, Temp, 0, 8);

			BaseHeader.GID = Temp;

			// Size and mtime take 11 octal digits plus NUL, filling the 12-byte fields.
			T = SBTarUtils.__Global.Dec2Oct((long)(Size), 11) + '\x0';

			SBUtils.__Global.SetLength(ref Temp, 12);

			SBUtils.__Global.SBMove(SBUtils.__Global.BytesOfString(T), 0, Temp, 0, 12);

			BaseHeader.Size = Temp;

			T = SBTarUtils.__Global.Dec2Oct((long)(SBUtils.__Global.DateTimeToUnixTime(FAttributes.ModifyTime)), 11) + '\x0';

			SBUtils.__Global.SetLength(ref Temp, 12);

			SBUtils.__Global.SBMove(SBUtils.__Global.BytesOfString(T), 0, Temp, 0, 12);

			BaseHeader.MTime = Temp;

			// Link name is cut to at most 99 bytes, so the 100-byte field keeps a trailing zero.
			SBUtils.__Global.SetLength(ref Temp, (int)(SBUtils.__Global.Min(99, FAttributes.LinkName != null?FAttributes.LinkName.Length:0)));

			SBUtils.__Global.SBMove(SBUtils.__Global.BytesOfString(FAttributes.LinkName), 0, Temp, 0, (int)(SBUtils.__Global.Min(99, FAttributes.LinkName != null?FAttributes.LinkName.Length:0)));

			BaseHeader.LinkName = Temp;

			BaseHeader.TypeFlag[0] = (byte)TypeFlag;

			Header.Base.Assign(BaseHeader);

			if (HasUStar)
			{
				SBUtils.__Global.SetLength(ref P, 243);

				UStarHeader.LoadFromBuffer(P);

				SBUtils.__Global.SetLength(ref Temp, 8);

				// The magic written is "ustar" followed by two spaces and a NUL, eight bytes in
				// all.
				SBUtils.__Global.SBMove(SBUtils.__Global.BytesOfString("ustar  " + '\x0'), 0, Temp, 0, 8);

				UStarHeader.Magic = Temp;

				// Owner and group names are cut to 31 bytes, device numbers to 7, and the prefix
				// to 154, one byte under each field's size.
				SBUtils.__Global.SetLength(ref Temp, (int)(SBUtils.__Global.Min(31, FAttributes.UName != null?FAttributes.UName.Length:0)));

				SBUtils.__Global.SBMove(SBUtils.__Global.BytesOfString(FAttributes.UName), 0, Temp, 0, (int)(SBUtils.__Global.Min(31, FAttributes.UName != null?FAttributes.UName.Length:0)));

				UStarHeader.UName = Temp;

				SBUtils.__Global.SetLength(ref Temp, (int)(SBUtils.__Global.Min(31, FAttributes.GName != null?FAttributes.GName.Length:0)));

				SBUtils.__Global.SBMove(SBUtils.__Global.BytesOfString(FAttributes.GName), 0, Temp, 0, (int)(SBUtils.__Global.Min(31, FAttributes.GName != null?FAttributes.GName.Length:0)));

				UStarHeader.GName = Temp;

				SBUtils.__Global.SetLength(ref Temp, (int)(SBUtils.__Global.Min(7, FAttributes.DevMajor != null?FAttributes.DevMajor.Length:0)));

				SBUtils.__Global.SBMove(SBUtils.__Global.BytesOfString(FAttributes.DevMajor), 0, Temp, 0, (int)(SBUtils.__Global.Min(7, FAttributes.DevMajor != null?FAttributes.DevMajor.Length:0)));

				UStarHeader.DevMajor = Temp;

				SBUtils.__Global.SetLength(ref Temp, (int)(SBUtils.__Global.Min(7, FAttributes.DevMinor != null?FAttributes.DevMinor.Length:0)));

				SBUtils.__Global.SBMove(SBUtils.__Global.BytesOfString(FAttributes.DevMinor), 0, Temp, 0, (int)(SBUtils.__Global.Min(7, FAttributes.DevMinor != null?FAttributes.DevMinor.Length:0)));

				UStarHeader.DevMinor = Temp;

				SBUtils.__Global.SetLength(ref Temp, (int)(SBUtils.__Global.Min(154, Prefix != null?Prefix.Length:0)));

				SBUtils.__Global.SBMove(SBUtils.__Global.BytesOfString(Prefix), 0, Temp, 0, (int)(SBUtils.__Global.Min(154, Prefix != null?Prefix.Length:0)));

				UStarHeader.Prefix = Temp;

				Header.HasUStar = true;

				Header.UStar = new TElUStarTarHeader();

				Header.UStar.Assign(UStarHeader);

			}
			// The checksum is computed from Header, which received the fields before
			// BaseHeader.CheckSum is set just below.
			CheckSum = Header.CalculateCheckSum();

			// Written as six octal digits, a NUL and a space, the eight-byte layout of the
			// checksum field.
			T = SBTarUtils.__Global.Dec2Oct(CheckSum, 6) + '\x0' + ' ';

			SBUtils.__Global.SetLength(ref Temp, 8);

			SBUtils.__Global.SBMove(SBUtils.__Global.BytesOfString(T), 0, Temp, 0, 8);

			BaseHeader.CheckSum = Temp;

			SBUtils.__Global.SetLength(ref Buf, 512);

			P = BaseHeader.SaveToBuffer();

			SBUtils.__Global.SBMove(P, 0, Buf, 0, 257);

			P = UStarHeader.SaveToBuffer();

			SBUtils.__Global.SBMove(P, 0, Buf, 257, 243);

			Start = Stream.Position;

			Stream.Write(Buf, 0, 512);

			Start = Stream.Position - Start;

			if (Start == 512)
			{
				result = true;
			}
		}
		finally
		{
			// All three header objects are freed whether or not the write succeeded.
			object __Temp_BaseHeader_1 = BaseHeader;

			SBUtils.__Global.FreeAndNil(ref __Temp_BaseHeader_1);

			BaseHeader = ((TElBaseTarHeader)__Temp_BaseHeader_1);

			object __Temp_UStarHeader_2 = UStarHeader;

			SBUtils.__Global.FreeAndNil(ref __Temp_UStarHeader_2);

			UStarHeader = ((TElUStarTarHeader)__Temp_UStarHeader_2);

			object __Temp_Header_3 = Header;

			SBUtils.__Global.FreeAndNil(ref __Temp_Header_3);

			Header = ((TElTarFileHeader)__Temp_Header_3);

		}
		return result;
	}

	/// <summary>
	/// Builds the path by walking up through parents and joining their last components; a root
	/// entry returns its own name.
	/// </summary>
	protected internal string GetPath()
	{
		TElTarArchiveDirectoryEntry self = this;

		string result;

		if (self.Parent != null)
			result = SBStrUtils.__Global.PathConcatenate(self.Parent.Path, self.FileName);
		else
			result = self.FileName;

		return result;
	}

	protected internal override string GetFileName()
	{
		string result = FFileNameLastComponent;

		return result;
	}

	/// <summary>
	/// Removes the entry from the parent's dictionaries under its old name before storing the
	/// trimmed new name, then registers it again, so renaming never leaves a stale key; an empty
	/// name is never registered.
	/// </summary>
	protected internal override void SetFileName(string Value)
	{
		TElTarArchiveDirectoryEntry self = this;

		if (self.Parent != null && (FFileNameLastComponent != null?FFileNameLastComponent.Length:0) > 0)
		{
			self.Parent.FEntriesDict.Remove(FFileNameLastComponent);

			self.Parent.FEntriesDictNoCase.Remove(SBStrUtils.__Global.StringToLower(FFileNameLastComponent));
		}

		FFileNameLastComponent = SBStrUtils.__Global.ZipPathTrim(Value);

		if (self.Parent != null && (FFileNameLastComponent != null?FFileNameLastComponent.Length:0) > 0)
		{
			self.Parent.FEntriesDict.SetItem(FFileNameLastComponent, this);

			self.Parent.FEntriesDictNoCase.SetItem(SBStrUtils.__Global.StringToLower(FFileNameLastComponent), this);
		}
		string Path;

		// The path is rebuilt from the parent's Path, not from FFileName, so a parent must already
		// be named before its children are.
		if (self.Parent != null)
			Path = SBStrUtils.__Global.PathReverseSlashes(SBStrUtils.__Global.PathConcatenate(self.Parent.Path, FFileNameLastComponent));
		else
			Path = FFileNameLastComponent;

		// Directories get a trailing "/" in the stored path, the tar convention for directory
		// names.
		if (self.IsDirectory)
		{
			Path = Path + "/";
		}
		FFileName = Path;
	}

	protected internal override ulong GetFileSize()
	{
		ulong result = FAttributes.FileSize;

		return result;
	}

	protected internal override void SetFileSize(ulong Value)
	{
		FAttributes.FileSize = Value;
	}

	/// <summary>
	/// Reads the base-class field directly; SetIsDirectory changes it and then rebuilds the name.
	/// </summary>
	protected internal override bool GetIsDirectory()
	{
		bool result = FIsDirectory;

		return result;
	}

	protected internal override void SetIsDirectory(bool Value)
	{
		TElTarArchiveDirectoryEntry self = this;

		// Reassigns FileName after changing the flag so that SetFileName adds or drops the
		// trailing "/" in FFileName.
		if (Value != self.IsDirectory)
		{
			string P = self.FileName;

			FIsDirectory = Value;

			self.FileName = P;
		}
	}

	protected internal override System.DateTime GetFileDateModified()
	{
		System.DateTime result = FAttributes.ModifyTime;

		return result;
	}

	protected internal override void SetFileDateModified(System.DateTime Value)
	{
		FAttributes.ModifyTime = Value;
	}

	protected internal override ulong GetCompressedSize()
	{
		ulong result = FCompressedSize;

		return result;
	}

	/// <summary>
	/// Tar keeps a single modification time here, so creation and access times read and write that
	/// same ModifyTime value.
	/// </summary>
	protected internal override System.DateTime GetFileDateCreated()
	{
		System.DateTime result = FAttributes.ModifyTime;

		return result;
	}

	protected internal override System.DateTime GetFileDateAccessed()
	{
		System.DateTime result = FAttributes.ModifyTime;

		return result;
	}

	protected internal override void SetCompressedSize(ulong Value)
	{
		FCompressedSize = Value;
	}

	protected internal override void SetFileDateCreated(System.DateTime Value)
	{
		FAttributes.ModifyTime = Value;
	}

	protected internal override void SetFileDateAccessed(System.DateTime Value)
	{
		FAttributes.ModifyTime = Value;
	}

	/// <summary>
	/// Returns null when the parent is not a tar directory entry.
	/// </summary>
	protected internal TElTarArchiveDirectoryEntry GetParent()
	{
		TElTarArchiveDirectoryEntry result = FParent as TElTarArchiveDirectoryEntry;

		return result;
	}

	protected internal TElTarArchiveDirectoryEntry GetEntries(int Index)
	{
		TElTarArchiveDirectoryEntry self = this;

		TElTarArchiveDirectoryEntry result = self.InternalGetEntries(Index) as TElTarArchiveDirectoryEntry;

		return result;
	}

	public TElTarArchiveDirectoryEntry() : this(null)
	{
	}

	/// <summary>
	/// Only a TElTarReader owner is accepted; any other owner, including null, throws
	/// EElTarFatalError.
	/// </summary>
	public TElTarArchiveDirectoryEntry(TElBaseArchive Owner) : base(Owner)
	{
		if (!(Owner is TElTarReader))
			throw new EElTarFatalError("Invalid class owner");

		FExtractionPath = "";

		FExtractionStream = null;

		FInputStream = null;

		FAttributes = new TElTarFileAttributes();

		// New entries default to being processed and to an empty extraction path.
		FProcess = true;

		FAlreadyCompressed = false;

		FFileName = "";

		FFileNameLastComponent = "";

		FEntriesDict = new TElDictionary();

		FEntriesDictNoCase = new TElDictionary();

	}

	/// <summary>
	/// Children are freed first through ClearEntries, which also frees their input streams; this
	/// entry's own streams are only dropped, not freed.
	/// </summary>
	public override void Destroy()
	{
		ClearEntries();

		object __Temp_FEntriesDict_1 = FEntriesDict;

		SBUtils.__Global.FreeAndNil(ref __Temp_FEntriesDict_1);

		FEntriesDict = ((TElDictionary)__Temp_FEntriesDict_1);

		object __Temp_FEntriesDictNoCase_2 = FEntriesDictNoCase;

		SBUtils.__Global.FreeAndNil(ref __Temp_FEntriesDictNoCase_2);

		FEntriesDictNoCase = ((TElDictionary)__Temp_FEntriesDictNoCase_2);

		object __Temp_FAttributes_3 = FAttributes;

		SBUtils.__Global.FreeAndNil(ref __Temp_FAttributes_3);

		FAttributes = ((TElTarFileAttributes)__Temp_FAttributes_3);

		SBUtils.__Global.ReleaseString(ref FExtractionPath);

		SBUtils.__Global.ReleaseString(ref FFileName);

		SBUtils.__Global.ReleaseString(ref FFileNameLastComponent);

		FExtractionStream = null;

		FInputStream = null;

		base.Destroy();

	}

	// Public methods

	public void Clear()
	{
		ClearEntries();
	}

	/// <summary>
	/// Returns the entry already at APath if there is one; otherwise creates each missing directory
	/// on the way and reports it through DoEntryAdded. Returns null when called on a non-directory.
	/// </summary>
	public TElTarArchiveDirectoryEntry AddEntry(string APath)
	{
		TElTarArchiveDirectoryEntry self = this;

		string FirstPart;

		TElTarArchiveDirectoryEntry Dir, Result;

		if (!(self.IsDirectory))
		{
			Result = null;

			return Result;
		}
		Result = self.EntryWithPath(APath);

		if (Result != null)
			return Result;

		FirstPart = SBStrUtils.__Global.ZipPathFirstComponent(APath);

		// An empty first component means APath is a single name to create here.
		if ((FirstPart != null?FirstPart.Length:0) == 0)
		{
			Result = new TElTarArchiveDirectoryEntry(FOwner);

			// FParent is set before FileName so the name is registered in this directory's
			// dictionaries and the full path includes this directory.
			Result.FParent = this;

			Result.FileName = APath;

			// A path that PathIsDirectory reports as a directory creates a directory entry.
			if (SBStrUtils.__Global.PathIsDirectory(APath))
				Result.IsDirectory = true;

			self.AddEntry(Result);

			((TElTarReader)(FOwner)).DoEntryAdded(Result);

		}
		else
		{
			Dir = self.EntryWithName(FirstPart);

			if (Dir == null)
			{
				Dir = new TElTarArchiveDirectoryEntry(FOwner);

				Dir.FParent = this;

				Dir.FileName = FirstPart;

				Dir.IsDirectory = true;

				self.AddEntry(Dir);

				((TElTarReader)(FOwner)).DoEntryAdded(Dir);

			}
			Result = Dir.AddEntry(SBStrUtils.__Global.PathCutFirstComponent(APath));

		}
		SBUtils.__Global.ReleaseString(ref FirstPart);

		return Result;
	}

	/// <summary>
	/// Like AddEntry, but looks up only the final name at each level, and skips a leading component
	/// ending in ':'; for example "C:/docs/a.txt" is added as docs/a.txt under this entry.
	/// </summary>
	public TElTarArchiveDirectoryEntry AddNewEntry(string APath)
	{
		TElTarArchiveDirectoryEntry self = this;

		string FirstPart;

		TElTarArchiveDirectoryEntry Dir, Result;

		if (!(self.IsDirectory))
		{
			Result = null;

			return Result;
		}
		FirstPart = SBStrUtils.__Global.ZipPathFirstComponent(APath);

		if ((FirstPart != null?FirstPart.Length:0) == 0)
		{
			Result = self.EntryWithName(APath);

			if (Result == null)
			{
				Result = new TElTarArchiveDirectoryEntry(FOwner);

				Result.FParent = this;

				Result.FileName = APath;

				if (SBStrUtils.__Global.PathIsDirectory(APath))
					Result.IsDirectory = true;

				self.AddEntry(Result);

				((TElTarReader)(FOwner)).DoEntryAdded(Result);

			}
		}
		else if (FirstPart[(FirstPart != null?FirstPart.Length:0) - 1] != ':')
		{
			Dir = self.EntryWithName(FirstPart);

			if (Dir == null)
			{
				Dir = new TElTarArchiveDirectoryEntry(FOwner);

				Dir.FParent = this;

				Dir.FileName = FirstPart;

				Dir.IsDirectory = true;

				self.AddEntry(Dir);

				((TElTarReader)(FOwner)).DoEntryAdded(Dir);

			}
			Result = Dir.AddNewEntry(SBStrUtils.__Global.PathCutFirstComponent(APath));

		}
		else
			Result = self.AddNewEntry(SBStrUtils.__Global.PathCutFirstComponent(APath));

		SBUtils.__Global.ReleaseString(ref FirstPart);

		return Result;
	}

	/// <summary>
	/// Empties the entry's subtree, reports the removal, drops its name from both dictionaries, and
	/// leaves removal from the list and the result to InternalRemoveEntry.
	/// </summary>
	public bool RemoveEntry(TElTarArchiveDirectoryEntry Entry)
	{
		TElTarArchiveDirectoryEntry self = this;

		Entry.ClearEntries();

		((TElTarReader)(FOwner)).DoEntryRemoved(Entry);

		FEntriesDict.Remove(Entry.FileName);

		FEntriesDictNoCase.Remove(SBStrUtils.__Global.StringToLower(Entry.FileName));

		bool result = self.InternalRemoveEntry(Entry);

		return result;
	}

	/// <summary>
	/// The path form matches names case-sensitively.
	/// </summary>
	public bool RemoveEntry(string APath)
	{
		TElTarArchiveDirectoryEntry self = this;

		bool result = self.RemoveEntry(APath, true);

		return result;
	}

	/// <summary>
	/// Walks APath one component at a time and returns false if any component is missing or this
	/// entry is not a directory.
	/// </summary>
	public bool RemoveEntry(string APath, bool CaseSensitive)
	{
		TElTarArchiveDirectoryEntry self = this;

		string FirstPart;

		TElTarArchiveDirectoryEntry Dir;

		bool result = false;

		if (!(self.IsDirectory))
			return result;

		FirstPart = SBStrUtils.__Global.ZipPathFirstComponent(APath);

		if ((FirstPart != null?FirstPart.Length:0) == 0)
		{
			Dir = self.EntryWithName(APath, CaseSensitive);

			if (Dir != null)
				result = self.RemoveEntry(Dir);
		}
		else
		{
			Dir = self.EntryWithName(FirstPart, CaseSensitive);

			if (Dir != null)
				result = Dir.RemoveEntry(SBStrUtils.__Global.PathCutFirstComponent(APath), CaseSensitive);

		}
		SBUtils.__Global.ReleaseString(ref FirstPart);

		return result;
	}

	/// <summary>
	/// Frees the whole subtree depth first: each child's children go before the child, and each
	/// removal is reported to the owner before the entry is freed.
	/// </summary>
	public override void ClearEntries()
	{
		TElTarArchiveDirectoryEntry Entry;

		int I;

		for (I = 0; I <= FEntries.Count - 1; I++)
		{
			Entry = FEntries[I] as TElTarArchiveDirectoryEntry;

			Entry.ClearEntries();

			if (Entry.FInputStream != null)
			{
				object __Temp_Entry_FInputStream_1 = Entry.FInputStream;

				SBUtils.__Global.FreeAndNil(ref __Temp_Entry_FInputStream_1);

				Entry.FInputStream = (Stream)__Temp_Entry_FInputStream_1;

			}
			((TElTarReader)(FOwner)).DoEntryRemoved(Entry);

			Entry.Free();

		}
		// The list and both dictionaries are emptied together so lookups never return a freed
		// entry.
		FEntries.Clear();

		FEntriesDict.Clear();

		FEntriesDictNoCase.Clear();
	}

	public TElTarArchiveDirectoryEntry EntryWithName(string AName)
	{
		TElTarArchiveDirectoryEntry self = this;

		TElTarArchiveDirectoryEntry result = self.EntryWithName(AName, true);

		return result;
	}

	/// <summary>
	/// The name is trimmed with ZipPathTrim, the same trimming SetFileName applies to keys; a
	/// case-insensitive lookup lowercases it to match FEntriesDictNoCase.
	/// </summary>
	public TElTarArchiveDirectoryEntry EntryWithName(string AName, bool CaseSensitive)
	{
		TElTarArchiveDirectoryEntry self = this;

		string Nm;

		TElTarArchiveDirectoryEntry result = null;

		if (!(self.IsDirectory))
			return result;

		Nm = SBStrUtils.__Global.ZipPathTrim(AName);

		try
		{
			if (CaseSensitive)
				result = FEntriesDict.GetItem(Nm) as TElTarArchiveDirectoryEntry;
			else
				result = FEntriesDictNoCase.GetItem(SBStrUtils.__Global.StringToLower(Nm)) as TElTarArchiveDirectoryEntry;

		}
		finally
		{
			SBUtils.__Global.ReleaseString(ref Nm);

		}
		return result;
	}

	public TElTarArchiveDirectoryEntry EntryWithPath(string APath)
	{
		TElTarArchiveDirectoryEntry self = this;

		TElTarArchiveDirectoryEntry result = self.EntryWithPath(APath, true);

		return result;
	}

	/// <summary>
	/// Resolves APath one component at a time through EntryWithName, returning null as soon as a
	/// component is missing or is not a directory.
	/// </summary>
	public TElTarArchiveDirectoryEntry EntryWithPath(string APath, bool CaseSensitive)
	{
		TElTarArchiveDirectoryEntry self = this;

		string FirstPart;

		TElTarArchiveDirectoryEntry Dir, Result;

		if (!(self.IsDirectory))
		{
			Result = null;

			return Result;
		}
		FirstPart = SBStrUtils.__Global.ZipPathFirstComponent(APath);

		if ((FirstPart != null?FirstPart.Length:0) == 0)
			Result = self.EntryWithName(APath, CaseSensitive);
		else
		{
			Dir = self.EntryWithName(FirstPart, CaseSensitive);

			if (Dir == null)
				Result = null;
			else
				Result = Dir.EntryWithPath(SBStrUtils.__Global.PathCutFirstComponent(APath), CaseSensitive);

		}
		SBUtils.__Global.ReleaseString(ref FirstPart);

		return Result;
	}

	// Public properties

	public TElTarArchiveDirectoryEntry Parent
	{
		get
		{
			TElTarArchiveDirectoryEntry self = this;

			return self.GetParent();
		}
	}

	/// <summary>
	/// The indexer is exposed as "Entries" to other .NET languages and returns null for a child
	/// that is not a tar entry.
	/// </summary>
	[System.Runtime.CompilerServices.IndexerName("Entries")]
	public TElTarArchiveDirectoryEntry this[int Index]
	{
		get
		{
			TElTarArchiveDirectoryEntry self = this;

			return self.GetEntries(Index);
		}
	}

	public string Path
	{
		get
		{
			TElTarArchiveDirectoryEntry self = this;

			return self.GetPath();
		}
	}

	/// <summary>
	/// Position and length of this entry's header in the archive, copied from the parsed header by
	/// LoadFromTarFileHeader.
	/// </summary>
	public long LocalHeaderOffset
	{
		get
		{
			return FLocalHeaderOffset;
		}
		set
		{
			FLocalHeaderOffset = value;
		}
	}

	public long LocalHeaderSize
	{
		get
		{
			return FLocalHeaderSize;
		}
		set
		{
			FLocalHeaderSize = value;
		}
	}

	public TElTarFileAttributes Attributes
	{
		get
		{
			return FAttributes;
		}
	}

	/// <summary>
	/// The checksum read from the header; it is not recomputed when attributes change.
	/// </summary>
	public uint CheckSum
	{
		get
		{
			return FCheckSum;
		}
	}

	public bool Process
	{
		get
		{
			return FProcess;
		}
		set
		{
			FProcess = value;
		}
	}

	public string ExtractionPath
	{
		get
		{
			return FExtractionPath;
		}
		set
		{
			FExtractionPath = value;
		}
	}

	public Stream ExtractionStream
	{
		get
		{
			return FExtractionStream;
		}
		set
		{
			FExtractionStream = value;
		}
	}

	/// <summary>
	/// ClearEntries on the parent frees this stream when it removes the entry.
	/// </summary>
	public Stream InputStream
	{
		get
		{
			return FInputStream;
		}
		set
		{
			FInputStream = value;
		}
	}
}

}
