/*
 * Tar and gzip archive support: shared tar constants, a stream range-copy helper, and metadata
 * holders for one tar entry and one gzip member. CopyStreamPart moves a byte range between two
 * streams, or inside one stream. When the ranges share a stream, it picks the copy direction so
 * that overlapping ranges come out intact. TElTarFileAttributes packs permission flags into one
 * mode word and the entry type into a single character. TElGZipFileAttributes packs its options
 * into a flag byte and a file-system code. The comparer puts already compressed entries first, and
 * the processing unit forwards each block to output unchanged.
 */
namespace SBArcTar
{
	using System;
	using System.Collections;
	using System.IO.Compression;

	using System.Linq;

	using SBConstants;

	using SBStrUtils;
	using SBHashTable;
	using SBCustomCertStorage;
	using SBRDN;
	using SBASN1;
	using SBCRLStorage;
	using SBX509;
	using SBCryptoProv;
	using SBUtils;
	using SBUtils_Der2Txt;

	using SBDateTime;
	using SBTypedCollection;
	using SBStringList;
	using SBPKCS7Utils;
	using SBStringBuilder;
	using SBBufferedStream;
	using SBArcGlobals;
	using SBDynArrayUtils;
	using SBArrayBuilder;
	using SBGrowBuffer;
	using SBScanner;
	using SBPointerMap;
	using SBArcBase;
	using SBArcCommon;
	using SBArcStreams;
	using SBArcProcessingUnits;
	using SBArcCortexProcessingUnits;
	using SBArcCustomPrivacyProcessingUnits;
	using SBArcLibArchive;
	using SBArcLibRar;
	using SBArcLibARJ;
	using SBArcProgressWatchers;
	using SBArcSecurityProviders;
	using SBArcBuiltInSecurityProviders;
	using SBArcSecurityUtils;
	using SBArchive;

	
	using SBTarConstants;

	public class __Global
	{
		/// <summary>
		/// Aliases of the enum members, so callers can write the short names through __Global or
		/// Unit.
		/// </summary>
		public const TSBTarFileType uftFIFOSpecial = TSBTarFileType.uftFIFOSpecial;
		public const TSBTarFileType uftCharacterSpecial = TSBTarFileType.uftCharacterSpecial;
		public const TSBTarFileType uftDirectory = TSBTarFileType.uftDirectory;
		public const TSBTarFileType uftBlockSpecial = TSBTarFileType.uftBlockSpecial;
		public const TSBTarFileType uftRegularFile = TSBTarFileType.uftRegularFile;
		public const TSBTarFileType uftSymbolicLink = TSBTarFileType.uftSymbolicLink;
		
		public const TSBTarCompressMethod cmNone = TSBTarCompressMethod.cmNone;
		public const TSBTarCompressMethod cmGZip = TSBTarCompressMethod.cmGZip;
		public const TSBTarCompressMethod cmBZip2 = TSBTarCompressMethod.cmBZip2;
		

		/// <summary>
		/// Event codes and action codes below use overlapping values, both starting at 0x1001, so a
		/// number means an event or an action only by where it is passed.
		/// </summary>
		public const int  TAR_EVENT_EXTRACTION_FAILED = 0x1001;
		public const int  TAR_EVENT_FILE_ALREADY_EXISTS = 0x1002;
		public const int  TAR_EVENT_CANNOT_CREATE_FILE = 0x1003;
		public const int  TAR_EVENT_DIR_ALREADY_EXISTS = 0x1004;
		public const int  TAR_EVENT_FILE_ALREADY_ADDED = 0x1005;
		public const int  TAR_EVENT_CRC_MISMATCH = 0x1006;

		public const int  TAR_ACTION_IGNORE = 0x1001;
		public const int  TAR_ACTION_ABORT = 0x1002;
		public const int  TAR_ACTION_RETRY = 0x1003;
		public const int  TAR_ACTION_SKIP = 0x1004;


		/// <summary>
		/// Copies Size bytes from Source at SourcePosition to Dest at DestPosition through one 256
		/// KiB buffer. If Source and Dest are the same object and the positions are equal, no
		/// branch matches and nothing is read or written.
		/// </summary>
		internal static void CopyStreamPart(System.IO.Stream Source, long SourcePosition, System.IO.Stream Dest, long DestPosition, long Size)
		{
			byte[] buf = null;
			int readed;

			SBUtils.__Global.SetLength(ref buf, 256 * 1024);
			// Separate streams cannot overlap, so each is positioned once and the chunks are read
			// and written in order from the start.
			if (Source != Dest)
			{
				Source.Seek(SourcePosition, System.IO.SeekOrigin.Begin);
				Dest.Seek(DestPosition, System.IO.SeekOrigin.Begin);
				while (Size > 0)
				{
					// Each chunk is at most 256 KiB; Read may return fewer bytes, and the loop
					// subtracts the count actually read.
					readed = (int)(SBUtils.__Global.Min(Size, 256 * 1024L));
					readed = Source.Read(buf, 0, readed);
					Dest.Write(buf, 0, readed);
					Size -= readed;
					// A zero-byte read means the source ran out, so the loop stops with Size still
					// positive instead of spinning forever.
					if (readed == 0)
						break;
				}
			}
			else if (SourcePosition > DestPosition)
			{
				while (Size > 0)
				{
					readed = (int)(SBUtils.__Global.Min(Size, 256 * 1024L));
					// The stream has one shared position, so it is re-seeked before every read and
					// every write.
					Source.Seek(SourcePosition, System.IO.SeekOrigin.Begin);
					readed = Source.Read(buf, 0, readed);
					Dest.Seek(DestPosition, System.IO.SeekOrigin.Begin);
					Dest.Write(buf, 0, readed);
					Size -= readed;
					SourcePosition = SourcePosition + readed;
					DestPosition = DestPosition + readed;
					if (readed == 0)
						break;
				}
			}
			else if (SourcePosition < DestPosition)
			{
				// Both positions are moved to one past the end of their ranges, and each step then
				// subtracts the chunk length.
				SourcePosition = SourcePosition + (long)Size;
				DestPosition = DestPosition + (long)Size;
				while (Size > 0)
				{
					readed = (int)(SBUtils.__Global.Min(Size, 256 * 1024L));
					Source.Seek(SourcePosition - readed, System.IO.SeekOrigin.Begin);
					readed = Source.Read(buf, 0, readed);
					Dest.Seek(DestPosition - readed, System.IO.SeekOrigin.Begin);
					Dest.Write(buf, 0, readed);
					SourcePosition = SourcePosition - readed;
					DestPosition = DestPosition - readed;
					Size -= readed;
					if (readed == 0)
						break;
				}
			}
		}

	}


	/// <summary>
	/// Inherits every public constant of __Global and adds nothing, so the same names are reachable
	/// as Unit members.
	/// </summary>
	public class Unit : __Global
	{
	}


	/// <summary>
	/// Holds the header fields of one tar entry. Permissions live in the single FMode word and the
	/// entry type in the FType character. The ModifyTime, UID and GID setters also raise
	/// availability flags.
	/// </summary>
	public class TElTarFileAttributes : SBBaseClasses.TSBDisposableBase
	{
		/// <summary>
		/// Entry size in bytes, unsigned, so it cannot go negative.
		/// </summary>
		protected ulong FSize;
		protected bool FModifyTimeAvailable;
		protected System.DateTime FModifyTime;
		/// <summary>
		/// Raw type character as kept in the header; FileType maps it to the enum and FileTypeCode
		/// exposes it unchanged.
		/// </summary>
		protected char FType;
		protected string FLinkName;
		protected uint FMode;
		/// <summary>
		/// One flag covers both IDs, so setting either UID or GID marks both as available.
		/// </summary>
		protected bool FUIDAndGIDAvailable;
		protected uint FUID;
		protected uint FGID;
		protected bool FHasUStar;
		protected string FUName;
		protected string FGName;
		/// <summary>
		/// Device numbers and the path prefix are kept as strings exactly as given, with no numeric
		/// parsing here.
		/// </summary>
		protected string FDevMajor;
		protected string FDevMinor;
		protected string FPrefix;

		/// <summary>
		/// Maps the stored type character to an enum value. Unknown characters, including '1', read
		/// as a regular file; the raw value stays available through FileTypeCode.
		/// </summary>
		protected TSBTarFileType GetFileType()
		{
			TSBTarFileType result;

			switch (FType)
			{
				case '0':
					result = TSBTarFileType.uftRegularFile;
					break;
				case '2':
					result = TSBTarFileType.uftSymbolicLink;
					break;
				case '3':
					result = TSBTarFileType.uftCharacterSpecial;
					break;
				case '4':
					result = TSBTarFileType.uftBlockSpecial;
					break;
				case '5':
					result = TSBTarFileType.uftDirectory;
					break;
				case '6':
					result = TSBTarFileType.uftFIFOSpecial;
					break;
				default:
					result = TSBTarFileType.uftRegularFile;
					break;
			}
			return result;
		}
		
		/// <summary>
		/// Writes '0' (48) through '6' (54) to match GetFileType; the enum path never produces '1'
		/// or any other code, which can only be stored through FileTypeCode.
		/// </summary>
		protected void SetFileType(TSBTarFileType Value)
		{
			char r;

			switch (Value)
			{
				case TSBTarFileType.uftRegularFile:
					r = (char)48;
					break;
				case TSBTarFileType.uftSymbolicLink:
					r = (char)50;
					break;
				case TSBTarFileType.uftCharacterSpecial:
					r = (char)51;
					break;
				case TSBTarFileType.uftBlockSpecial:
					r = (char)52;
					break;
				case TSBTarFileType.uftDirectory:
					r = (char)53;
					break;
				case TSBTarFileType.uftFIFOSpecial:
					r = (char)54;
					break;
				default:
					r = (char)48;
					break;
			}
			FType = r;		}
		
		protected bool GetSUID()
		{
			bool result;

			// Bit 2048 in FMode, which is 0o4000 in octal. The permission getters and setters
			// below each use one power of two: SGID is 1024 (0o2000), and the owner, group and
			// other read/write/execute bits run from 0o400 (256) down to 0o1 (1), the usual octal
			// mode layout that the header's Mode field holds.
			result = ((FMode & (uint)(2048)) != (uint)(0));
			return result;
		}
		
		/// <summary>
		/// Setting ORs the bit in and clearing ANDs with its complement, leaving every other mode
		/// bit untouched; for example, mode 493 (0o755) with SUID set becomes 2541 (0o4755).
		/// </summary>
		protected void SetSUID(bool Value)
		{
			if (Value)
				FMode = FMode | (uint)(2048);
			else
				FMode = FMode & ~(uint)(2048);		}
		
		protected bool GetSGID()
		{
			bool result;

			result = ((FMode & (uint)(1024)) != (uint)(0));
			return result;
		}
		
		protected void SetSGID(bool Value)
		{
			if (Value)
				FMode = FMode | (uint)(1024);
			else
				FMode = FMode & ~(uint)(1024);		}
		
		protected bool GetOwnerRead()
		{
			bool result;

			result = ((FMode & (uint)(256)) != (uint)(0));
			return result;
		}
		
		protected void SetOwnerRead(bool Value)
		{
			if (Value)
				FMode = FMode | (uint)(256);
			else
				FMode = FMode & ~(uint)(256);		}
		
		protected bool GetOwnerWrite()
		{
			bool result;

			result = ((FMode & (uint)(128)) != (uint)(0));
			return result;
		}
		
		protected void SetOwnerWrite(bool Value)
		{
			if (Value)
				FMode = FMode | (uint)(128);
			else
				FMode = FMode & ~(uint)(128);		}
		
		protected bool GetOwnerExecute()
		{
			bool result;

			result = ((FMode & (uint)(64)) != (uint)(0));
			return result;
		}
		
		protected void SetOwnerExecute(bool Value)
		{
			if (Value)
				FMode = FMode | (uint)(64);
			else
				FMode = FMode & ~(uint)(64);		}
		
		protected bool GetGroupRead()
		{
			bool result;

			result = ((FMode & (uint)(32)) != (uint)(0));
			return result;
		}
		
		protected void SetGroupRead(bool Value)
		{
			if (Value)
				FMode = FMode | (uint)(32);
			else
				FMode = FMode & ~(uint)(32);		}
		
		protected bool GetGroupWrite()
		{
			bool result;

			result = ((FMode & (uint)(16)) != (uint)(0));
			return result;
		}
		
		protected void SetGroupWrite(bool Value)
		{
			if (Value)
				FMode = FMode | (uint)(16);
			else
				FMode = FMode & ~(uint)(16);		}
		
		protected bool GetGroupExecute()
		{
			bool result;

			result = ((FMode & (uint)(8)) != (uint)(0));
			return result;
		}
		
		protected void SetGroupExecute(bool Value)
		{
			if (Value)
				FMode = FMode | (uint)(8);
			else
				FMode = FMode & ~(uint)(8);		}
		
		protected bool GetOtherRead()
		{
			bool result;

			result = ((FMode & (uint)(4)) != (uint)(0));
			return result;
		}
		
		protected void SetOtherRead(bool Value)
		{
			if (Value)
				FMode = FMode | (uint)(4);
			else
				FMode = FMode & ~(uint)(4);		}
		
		protected bool GetOtherWrite()
		{
			bool result;

			result = ((FMode & (uint)(2)) != (uint)(0));
			return result;
		}
		
		protected void SetOtherWrite(bool Value)
		{
			if (Value)
				FMode = FMode | (uint)(2);
			else
				FMode = FMode & ~(uint)(2);		}
		
		protected bool GetOtherExecute()
		{
			bool result;

			result = ((FMode & (uint)(1)) != (uint)(0));
			return result;
		}
		
		protected void SetOtherExecute(bool Value)
		{
			if (Value)
				FMode = FMode | (uint)(1);
			else
				FMode = FMode & ~(uint)(1);		}
		
		/// <summary>
		/// Assigning a time also marks it available; ModifyTimeAvailable can still be cleared
		/// afterwards through its own property.
		/// </summary>
		protected void SetModifyTime(System.DateTime Value)
		{
			FModifyTime = Value;
			FModifyTimeAvailable = true;		}
		
		/// <summary>
		/// Also marks both IDs available, even if GID was never assigned and stays 0.
		/// </summary>
		protected void SetUID(uint Value)
		{
			FUID = Value;
			FUIDAndGIDAvailable = true;		}
		
		protected void SetGID(uint Value)
		{
			FGID = Value;
			FUIDAndGIDAvailable = true;		}
		

		/// <summary>
		/// The default time is the current local time, or UTC if the global setting asks for it,
		/// but ModifyTimeAvailable stays false until a time is assigned. The type starts as '0' and
		/// the mode as 0, so no permission bit is set.
		/// </summary>
		public TElTarFileAttributes()
		{
			FSize = 0;
			FModifyTimeAvailable = false;
			if (!SBArcBase.__Global.GetUseUTCTimeInNewEntries())
				FModifyTime = SBUtils.__Global.DateTimeNow();
			else
				FModifyTime = SBUtils.__Global.DateTimeUtcNow();
			FLinkName = "";
			FType = (char)48;
			FMode = (uint)0;
			FUIDAndGIDAvailable = false;
			FUID = (uint)0;
			FGID = (uint)0;
			FHasUStar = false;
			FUName = "";
			FGName = "";
			FDevMajor = "";
			FDevMinor = "";
			FPrefix = "";
		}

		public override void Destroy()
		{
			base.Destroy();
		}

		/// <summary>
		/// Copies every field, one by one. The parameter is already typed, so the is-test fails
		/// only for a null Source, which raises EElTarError instead of a null dereference.
		/// </summary>
		public void Assign(TElTarFileAttributes Source)
		{
			if (!(Source is TElTarFileAttributes))
				throw new SBTarUtils.EElTarError("Invalid type cast");
			FSize = Source.FSize;
			FModifyTimeAvailable = Source.FModifyTimeAvailable;
			FModifyTime = Source.FModifyTime;
			FType = Source.FType;
			FLinkName = Source.FLinkName;
			FMode = Source.FMode;
			FUIDAndGIDAvailable = Source.FUIDAndGIDAvailable;
			FUID = Source.FUID;
			FGID = Source.FGID;
			FHasUStar = Source.FHasUStar;
			FUName = Source.FUName;
			FGName = Source.FGName;
			FDevMajor = Source.FDevMajor;
			FDevMinor = Source.FDevMinor;
			FPrefix = Source.FPrefix;		}
		
		/// <summary>
		/// Delegates to Dest.Assign, so a null Dest raises the same EElTarError.
		/// </summary>
		public void AssignTo(TElTarFileAttributes Dest)
		{
			if (!(Dest is TElTarFileAttributes))
				throw new SBTarUtils.EElTarError("Invalid type cast");
			Dest.Assign(this);		}
		
		/// <summary>
		/// Raw access to the whole mode word; setting it replaces SUID, SGID and all nine
		/// permission bits at once.
		/// </summary>
		public uint Mode
		{
			get
			{
				return FMode;
			}
			set
			{
				FMode = value;
			}
		}

		public ulong FileSize
		{
			get
			{
				return FSize;
			}
			set
			{
				FSize = value;
			}
		}

		public TSBTarFileType FileType
		{
			get
			{
				return GetFileType();
			}
			set
			{
				SetFileType(value);
			}
		}

		/// <summary>
		/// Stores any character without checking, so codes that FileType reads as a regular file
		/// keep their original value here.
		/// </summary>
		public char FileTypeCode
		{
			get
			{
				return FType;
			}
			set
			{
				FType = value;
			}
		}

		public bool ModifyTimeAvailable
		{
			get
			{
				return FModifyTimeAvailable;
			}
			set
			{
				FModifyTimeAvailable = value;
			}
		}

		/// <summary>
		/// Reading returns the stored time even when ModifyTimeAvailable is false, which before any
		/// assignment is the time of construction.
		/// </summary>
		public System.DateTime ModifyTime
		{
			get
			{
				return FModifyTime;
			}
			set
			{
				SetModifyTime(value);
			}
		}

		public string LinkName
		{
			get
			{
				return FLinkName;
			}
			set
			{
				FLinkName = value;
			}
		}
		
		public bool SUID
		{
			get
			{
				return GetSUID();
			}
			set
			{
				SetSUID(value);
			}
		}
		
		public bool SGID
		{
			get
			{
				return GetSGID();
			}
			set
			{
				SetSGID(value);
			}
		}
		
		public bool OwnerRead
		{
			get
			{
				return GetOwnerRead();
			}
			set
			{
				SetOwnerRead(value);
			}
		}
		
		public bool OwnerWrite
		{
			get
			{
				return GetOwnerWrite();
			}
			set
			{
				SetOwnerWrite(value);
			}
		}
		
		public bool OwnerExecute
		{
			get
			{
				return GetOwnerExecute();
			}
			set
			{
				SetOwnerExecute(value);
			}
		}
		
		public bool GroupRead
		{
			get
			{
				return GetGroupRead();
			}
			set
			{
				SetGroupRead(value);
			}
		}
		
		public bool GroupWrite
		{
			get
			{
				return GetGroupWrite();
			}
			set
			{
				SetGroupWrite(value);
			}
		}
		
		public bool GroupExecute
		{
			get
			{
				return GetGroupExecute();
			}
			set
			{
				SetGroupExecute(value);
			}
		}
		
		public bool OtherRead
		{
			get
			{
				return GetOtherRead();
			}
			set
			{
				SetOtherRead(value);
			}
		}
		
		public bool OtherWrite
		{
			get
			{
				return GetOtherWrite();
			}
			set
			{
				SetOtherWrite(value);
			}
		}
		
		public bool OtherExecute
		{
			get
			{
				return GetOtherExecute();
			}
			set
			{
				SetOtherExecute(value);
			}
		}
		/// <summary>
		/// Setting this to false hides both IDs without clearing their stored values.
		/// </summary>
		public bool UIDAndGIDAvailable
		{
			get
			{
				return FUIDAndGIDAvailable;
			}
			set
			{
				FUIDAndGIDAvailable = value;
			}
		}
		
		public uint UID
		{
			get
			{
				return FUID;
			}
			set
			{
				SetUID(value);
			}
		}
		
		public uint GID
		{
			get
			{
				return FGID;
			}
			set
			{
				SetGID(value);
			}
		}

		public bool HasUStar
		{
			get
			{
				return FHasUStar;
			}
			set
			{
				FHasUStar = value;
			}
		}

		public string UName
		{
			get
			{
				return FUName;
			}
			set
			{
				FUName = value;
			}
		}

		public string GName
		{
			get
			{
				return FGName;
			}
			set
			{
				FGName = value;
			}
		}

		public string DevMajor
		{
			get
			{
				return FDevMajor;
			}
			set
			{
				FDevMajor = value;
			}
		}

		public string DevMinor
		{
			get
			{
				return FDevMinor;
			}
			set
			{
				FDevMinor = value;
			}
		}

		public string Prefix
		{
			get
			{
				return FPrefix;
			}
			set
			{
				FPrefix = value;
			}
		}

	}

	/// <summary>
	/// Orders directory entries so that all already compressed entries come first, sorted by
	/// ascending local header offset.
	/// </summary>
	internal class TElTarArchiveDirectoryEntryComparer : System.Collections.IComparer
	{
		public int Compare(Object Item1, Object Item2)
		{
			TElTarArchiveDirectoryEntry e1 = (Item1 as TElTarArchiveDirectoryEntry);
			TElTarArchiveDirectoryEntry e2 = (Item2 as TElTarArchiveDirectoryEntry);
			int result;

			// Mixed pairs are decided by the compressed flag alone; for example, a compressed
			// entry at offset 5000 sorts before an uncompressed one at offset 0.
			if (e1.FAlreadyCompressed && !e2.FAlreadyCompressed)
				result = -1;
			else if (!e1.FAlreadyCompressed && e2.FAlreadyCompressed)
				result = 1;
			else if (!e1.FAlreadyCompressed && !e2.FAlreadyCompressed)
				result = 0;
			else if (e1.LocalHeaderOffset < e2.LocalHeaderOffset)
				result = -1;
			else if (e1.LocalHeaderOffset > e2.LocalHeaderOffset)
				result = 1;
			else
				result = 0;
			return result;
		}
	}

	/// <summary>
	/// Processing unit that passes data through with no transformation, remembering which directory
	/// entry is being processed.
	/// </summary>
	public class TElTarProcessingUnit : SBArcBase.TElArcProcessingUnit
	{
		protected TElTarArchiveDirectoryEntry FProcessingEntry;

		public TElTarProcessingUnit()
		{
			FProcessingEntry = null;
		}

		/// <summary>
		/// Only drops the reference to the processing entry; the entry itself is not destroyed
		/// here.
		/// </summary>
		public override void Destroy()
		{
			FProcessingEntry = null;
			base.Destroy();
		}

		public override void InitializeProcessing()
		{
			base.InitializeProcessing();
		}

		/// <summary>
		/// Forwards Size bytes from Index straight to DoOutputData and leaves Size unchanged.
		/// </summary>
		public override void ProcessBlock(byte[] Buffer, int Index, ref int Size)
		{
			DoOutputData(Buffer, Index, Size);
		}

		public override void FinalizeProcessing()
		{
			base.FinalizeProcessing();
		}

		/// <summary>
		/// Plain reference slot; the unit neither copies nor owns the entry assigned to it.
		/// </summary>
		public TElTarArchiveDirectoryEntry ProcessingEntry
		{
			get
			{
				return FProcessingEntry;
			}
			set
			{
				FProcessingEntry = value;
			}
		}

	}
	

}

namespace SBArcGZip
{
	using System;
	using System.Collections;
	using System.IO.Compression;

	using System.Linq;

	using SBConstants;

	using SBStrUtils;
	using SBHashTable;
	using SBCustomCertStorage;
	using SBRDN;
	using SBASN1;
	using SBCRLStorage;
	using SBX509;
	using SBCryptoProv;
	using SBUtils;
	using SBUtils_Der2Txt;

	using SBDateTime;
	using SBTypedCollection;
	using SBStringList;
	using SBPKCS7Utils;
	using SBStringBuilder;
	using SBBufferedStream;
	using SBArcGlobals;
	using SBDynArrayUtils;
	using SBArrayBuilder;
	using SBGrowBuffer;
	using SBScanner;
	using SBPointerMap;
	using SBArcBase;
	using SBArcCommon;
	using SBArcStreams;
	using SBArcProcessingUnits;
	using SBArcCortexProcessingUnits;
	using SBArcCustomPrivacyProcessingUnits;
	using SBArcLibArchive;
	using SBArcLibRar;
	using SBArcLibARJ;
	using SBArcProgressWatchers;
	using SBArcSecurityProviders;
	using SBArcBuiltInSecurityProviders;
	using SBArcSecurityUtils;
	using SBArchive;

	
	using SBGZipConstants;

	/// <summary>
	/// Holds the header fields of one gzip member. FFlag bits 1, 2, 4, 8 and 16 mark text, header
	/// CRC, extra field, name and comment. FFileSystem holds the gzip OS byte, with 255 for
	/// unknown.
	/// </summary>
	public class TElGZipFileAttributes : SBBaseClasses.TSBDisposableBase
	{
		protected string FName;
		protected System.DateTime FModifyTime;
		protected long FSize;
		protected byte FFlag;
		protected byte FExtraFlag;
		protected uint FCRC16;
		protected uint FCRC32;
		/// <summary>
		/// Set through SetExtraField, which stores a clone; the getter hands out the stored array
		/// itself, so edits through it change this object.
		/// </summary>
		protected byte[] FExtraField;
		protected string FComment;
		protected byte FFileSystem;

		/// <summary>
		/// Cloning keeps later changes to the caller's array from reaching the stored extra field.
		/// </summary>
		protected void SetExtraField(byte[] Value)
		{
			FExtraField = SBUtils.__Global.CloneArray(Value);
		}
		
		/// <summary>
		/// Codes 0 to 13 map to named systems; anything else, including the default 255, reads as
		/// fsUnknown, while FileSystemCode keeps the raw byte.
		/// </summary>
		protected TSBGZipFileSystem GetFileSystem()
		{
			TSBGZipFileSystem result;

			switch (FFileSystem)
			{
				case 0:
					result = TSBGZipFileSystem.fsFAT;
					break;
				case 1:
					result = TSBGZipFileSystem.fsAmiga;
					break;
				case 2:
					result = TSBGZipFileSystem.fsVMS;
					break;
				case 3:
					result = TSBGZipFileSystem.fsUnix;
					break;
				case 4:
					result = TSBGZipFileSystem.fmVMCMS;
					break;
				case 5:
					result = TSBGZipFileSystem.fsAtariTOS;
					break;
				case 6:
					result = TSBGZipFileSystem.fsHPFS;
					break;
				case 7:
					result = TSBGZipFileSystem.fsMacintosh;
					break;
				case 8:
					result = TSBGZipFileSystem.fdZSystem;
					break;
				case 9:
					result = TSBGZipFileSystem.fsCPM;
					break;
				case 10:
					result = TSBGZipFileSystem.fsTOPS20;
					break;
				case 11:
					result = TSBGZipFileSystem.fsNTFS;
					break;
				case 12:
					result = TSBGZipFileSystem.fsQDOS;
					break;
				case 13:
					result = TSBGZipFileSystem.fsAcornRISCOS;
					break;
				default:
					result = TSBGZipFileSystem.fsUnknown;
					break;
			}
			return result;
		}
		
		/// <summary>
		/// The inverse of GetFileSystem; fsUnknown and any unlisted value are stored as 255, so an
		/// unknown code read through FileSystem does not round-trip.
		/// </summary>
		protected void SetFileSystem(TSBGZipFileSystem Value)
		{
			byte r;

			switch (Value)
			{
				case TSBGZipFileSystem.fsFAT:
					r = (byte)0;
					break;
				case TSBGZipFileSystem.fsAmiga:
					r = (byte)1;
					break;
				case TSBGZipFileSystem.fsVMS:
					r = (byte)2;
					break;
				case TSBGZipFileSystem.fsUnix:
					r = (byte)3;
					break;
				case TSBGZipFileSystem.fmVMCMS:
					r = (byte)4;
					break;
				case TSBGZipFileSystem.fsAtariTOS:
					r = (byte)5;
					break;
				case TSBGZipFileSystem.fsHPFS:
					r = (byte)6;
					break;
				case TSBGZipFileSystem.fsMacintosh:
					r = (byte)7;
					break;
				case TSBGZipFileSystem.fdZSystem:
					r = (byte)8;
					break;
				case TSBGZipFileSystem.fsCPM:
					r = (byte)9;
					break;
				case TSBGZipFileSystem.fsTOPS20:
					r = (byte)10;
					break;
				case TSBGZipFileSystem.fsNTFS:
					r = (byte)11;
					break;
				case TSBGZipFileSystem.fsQDOS:
					r = (byte)12;
					break;
				case TSBGZipFileSystem.fsAcornRISCOS:
					r = (byte)13;
					break;
				default:
					r = (byte)255;
					break;
			}
			FFileSystem = r;		}
		
		protected bool GetHasText()
		{
			bool result;

			result = ((((byte)FFlag) & 1) != 0);
			return result;
		}
		
		/// <summary>
		/// ~1 is an int, so the AND result is cast back to byte; for example, flag 0x1F becomes
		/// 0x1E and the other four bits stay set.
		/// </summary>
		protected void SetHasText(bool Value)
		{
			if (Value)
				FFlag |= (byte)1;
			else
				FFlag = (byte)(((byte)FFlag) & ~1);		}
		
		protected bool GetHasCRC()
		{
			bool result;

			result = ((((byte)FFlag) & 2) != 0);
			return result;
		}
		
		protected void SetHasCRC(bool Value)
		{
			if (Value)
				FFlag |= (byte)2;
			else
				FFlag = (byte)(((byte)FFlag) & ~2);		}
		
		protected bool GetHasExtra()
		{
			bool result;

			result = ((((byte)FFlag) & 4) != 0);
			return result;
		}
		
		protected void SetHasExtra(bool Value)
		{
			if (Value)
				FFlag |= (byte)4;
			else
				FFlag = (byte)(((byte)FFlag) & ~4);		}
		
		protected bool GetHasName()
		{
			bool result;

			result = ((((byte)FFlag) & 8) != 0);
			return result;
		}
		
		protected void SetHasName(bool Value)
		{
			if (Value)
				FFlag |= (byte)8;
			else
				FFlag = (byte)(((byte)FFlag) & ~8);		}
		
		protected bool GetHasComment()
		{
			bool result;

			result = ((((byte)FFlag) & 16) != 0);
			return result;
		}
		
		protected void SetHasComment(bool Value)
		{
			if (Value)
				FFlag |= (byte)16;
			else
				FFlag = (byte)(((byte)FFlag) & ~16);
		}
		
		/// <summary>
		/// FExtraFlag starts at 0 and FExtraField at null, since neither is assigned here. The file
		/// system starts at 255, which reads as fsUnknown.
		/// </summary>
		public TElGZipFileAttributes()
		{
			FName = "";
			if (!SBArcBase.__Global.GetUseUTCTimeInNewEntries())
				FModifyTime = SBUtils.__Global.DateTimeNow();
			else
				FModifyTime = SBUtils.__Global.DateTimeUtcNow();
			FSize = 0;
			FFlag = (byte)0;
			FCRC16 = (uint)0;
			FCRC32 = (uint)0;
			FComment = "";
			FFileSystem = (byte)255;
		}

		/// <summary>
		/// Releases the extra-field array before the base class teardown.
		/// </summary>
		public override void Destroy()
		{
			SBUtils.__Global.ReleaseArray(ref FExtraField);
			base.Destroy();
		}

		/// <summary>
		/// Copies name, time, size, flag, both CRC values, comment and file-system code; ExtraFlag
		/// and ExtraField of this object keep their own values. A null Source fails the is-test and
		/// raises EElGZipError.
		/// </summary>
		public void Assign(TElGZipFileAttributes Source)
		{
			if (Source is TElGZipFileAttributes)
			{
				FName = Source.FName;
				FModifyTime = Source.FModifyTime;
				FSize = Source.FSize;
				FFlag = Source.FFlag;
				FCRC16 = Source.FCRC16;
				FCRC32 = Source.FCRC32;
				FComment = Source.FComment;
				FFileSystem = Source.FFileSystem;
			}
			else
				throw new EElGZipError("Invalid type cast");
		}
		
		public void AssignTo(TElGZipFileAttributes Dest)
		{
			if (Dest is TElGZipFileAttributes)
				Dest.Assign(this);
			else
				throw new EElGZipError("Invalid type cast");
		}
		

		
		public string FileName
		{
			get
			{
				return FName;
			}
			set
			{
				FName = value;
			}
		}

		public System.DateTime ModifyTime
		{
			get
			{
				return FModifyTime;
			}
			set
			{
				FModifyTime = value;
			}
		}

		public long FileSize
		{
			get
			{
				return FSize;
			}
			set
			{
				FSize = value;
			}
		}

		/// <summary>
		/// Raw flag byte; setting it replaces all five Has bits together.
		/// </summary>
		public byte Flag
		{
			get
			{
				return FFlag;
			}
			set
			{
				FFlag = value;
			}
		}

		public byte ExtraFlag
		{
			get
			{
				return FExtraFlag;
			}
			set
			{
				FExtraFlag = value;
			}
		}
		
		/// <summary>
		/// Stored in a 32-bit field although named for a 16-bit value; nothing here limits its
		/// range.
		/// </summary>
		public uint CRC16
		{
			get
			{
				return FCRC16;
			}
			set
			{
				FCRC16 = value;
			}
		}

		public uint CRC32
		{
			get
			{
				return FCRC32;
			}
			set
			{
				FCRC32 = value;
			}
		}

		public byte[] ExtraField
		{
			get
			{
				return FExtraField;
			}
			set
			{
				SetExtraField(value);
			}
		}

		public string Comment
		{
			get
			{
				return FComment;
			}
			set
			{
				FComment = value;
			}
		}

		public TSBGZipFileSystem FileSystem
		{
			get
			{
				return GetFileSystem();
			}
			set
			{
				SetFileSystem(value);
			}
		}

		/// <summary>
		/// Raw OS byte, stored without checking, so codes above 13 survive here even though
		/// FileSystem reports them as unknown.
		/// </summary>
		public byte FileSystemCode
		{
			get
			{
				return FFileSystem;
			}
			set
			{
				FFileSystem = value;
			}
		}


		public bool HasText
		{
			get
			{
				return GetHasText();
			}
			set
			{
				SetHasText(value);
			}
		}

		public bool HasCRC
		{
			get
			{
				return GetHasCRC();
			}
			set
			{
				SetHasCRC(value);
			}
		}

		public bool HasExtra
		{
			get
			{
				return GetHasExtra();
			}
			set
			{
				SetHasExtra(value);
			}
		}

		public bool HasName
		{
			get
			{
				return GetHasName();
			}
			set
			{
				SetHasName(value);
			}
		}

		public bool HasComment
		{
			get
			{
				return GetHasComment();
			}
			set
			{
				SetHasComment(value);
			}
		}

	}
	
}
