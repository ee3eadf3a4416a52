/*
 * Represents one entry of a ZIP archive tree and keeps its metadata in two header objects, a local
 * and a central file header, which most setters update together. LoadFromLocalFileHeader and
 * LoadFromCentralFileHeader decode the name and the DOS, Unix and NTFS attributes into the
 * attribute objects. The getters read the local header only while the central one has not been
 * loaded. UpdateInternalFileData works the other way, writing the attributes and the name back
 * into both headers and finishing with AdjustVersionToExtract. Directory entries own their
 * children, indexed by last name component in a case-sensitive and a lowercased dictionary. The
 * path methods walk that tree one component at a time and report each addition and removal to the
 * owning TElZipReader.
 */
using System;
using System.Diagnostics;
using System.Collections.Generic;
using SBUtils;
using SBArcBase;
using SBZipEntities;
using SBConfidentialUtils;
using SBLists;
using SBZipUtils;
using SBTypes;
using SBPinnedArray;
using SBZlibDefs;
using SBZipDecryption;
using SBArcCommon;
using System.IO;
using SBArcZipDirectory;
using SBStrUtils;
using SBZipCollections;
using SBXMLDefs;
using SBStrList;
using SBDictionary;
using SBZipConst;
namespace SBArcZip
{
	public partial class TElZipArchiveDirectoryEntry : TElArchiveDirectoryEntry
	{
		
		/// <summary>
		/// DOS-style attributes and times. For non-Unix entries they supply the directory bit, and
		/// UpdateInternalFileData copies their raw date and time into both headers.
		/// </summary>
		protected internal TElZipDosFileAttributes FAttributes;
		/// <summary>
		/// Unix mode, owner ids and times. They are filled only when the attribute compatibility
		/// byte equals acUnix.
		/// </summary>
		protected internal TElZipUnixFileAttributes FUnixAttributes;
		/// <summary>
		/// Copy of the strong encryption header. FStrongEncryptionInfoLoaded records whether it
		/// holds data that UpdateInternalFileData must write back.
		/// </summary>
		protected internal TElZipStrongEncryptionInfo FStrongEncryptionInfo;
		/// <summary>
		/// Setters write both header copies so they stay consistent. Getters read this local copy
		/// only while FCentralHeaderLoaded is false.
		/// </summary>
		protected internal SBZipEntities.TElZipLocalFileHeader FLocalFileHeader;
		protected internal SBZipEntities.TElZipCentralFileHeader FCentralFileHeader;
		/// <summary>
		/// Extraction target and input source for the entry's data. Destroy releases the path
		/// strings and drops the stream references without closing the streams.
		/// </summary>
		protected internal string FExtractionPath;
		protected internal System.IO.Stream FExtractionStream;
		protected internal string FInputPath;
		protected internal System.IO.Stream FInputStream;
		protected internal byte[] FInputData;
		protected internal bool FFreeInputStream;
		protected internal bool FAlreadyCompressed;
		/// <summary>
		/// These two flags decide which header the getters read: the local one while only it is
		/// loaded, the central one after that. Only the two Load methods set them to true.
		/// </summary>
		protected internal bool FLocalHeaderLoaded;
		protected internal bool FCentralHeaderLoaded;
		protected internal bool FStrongEncryptionInfoLoaded;
		protected internal bool FProcess;
		/// <summary>
		/// Full archive path of the entry, with a trailing '/' for directories when SetFileName or
		/// RefreshFileName builds it. FFileNameLastComponent holds only the name, and that is what
		/// FileName returns.
		/// </summary>
		protected internal string FFileName;
		protected internal string FFileNameLastComponent;
		/// <summary>
		/// Children keyed by their last name component, exactly and lowercased. SetFileName,
		/// RemoveEntry and ClearEntries keep both dictionaries in step with the child list.
		/// </summary>
		protected internal SBDictionary.TElDictionary FEntriesDict;
		protected internal SBDictionary.TElDictionary FEntriesDictNoCase;
		
		/// <summary>
		/// Frees every signature object before emptying the list, so FSignatures must own its
		/// items. The do-while, with stop incremented, visits indexes 0 to Count-1 and is skipped
		/// entirely when the list is empty.
		/// </summary>
		protected internal void  ClearSignatures()
		{
			int i;
			int stop = FSignatures.Count - 1;
			i = 0;
			if (i <= stop)
			{
				stop++;
				do 
				{
					(this.FSignatures[i] as TElZipStrongEncryptionSignatureInfo).Free();
					i++;
				}
				while (i != stop);
			}
			// Clearing after freeing leaves no freed objects reachable through FSignatures.
			FSignatures.Clear();
		}
		
		protected internal bool LocalHeaderChanged()
		{
			bool result = false;
			return result;
		}
		
		protected internal bool NeedsRecompression()
		{
			bool result = false;
			return result;
		}
		
		/// <summary>
		/// Recomputes the minimum extract version as the largest threshold that applies, starting
		/// from 10, and stores it in both headers through VersionToExtract. Each check can only
		/// raise NewVer, so their order does not change the result. For example, a Deflated entry
		/// with a Zip64 extension goes from 10 to 20 to 45.
		/// </summary>
		protected internal void  AdjustVersionToExtract()
		{
			object _this = this;
			uint NewVer;
			NewVer = 10;
			if (((TElZipArchiveDirectoryEntry) _this).CompressionMethod == Convert.ToUInt32(BaseConstants.zcDeflated) && NewVer < 20)
			{
				NewVer = 20;
			}
			if (((TElZipArchiveDirectoryEntry) _this).CompressionMethod == Convert.ToUInt32(BaseConstants.zcDeflated64) && NewVer < 21)
			{
				NewVer = 21;
			}
			// The Zip64 floor of 45 applies when either header has the extension, even if the
			// other lacks it.
			if ((FLocalFileHeader.Extensions.Zip64Info != null || FCentralFileHeader.Extensions.Zip64Info != null) && NewVer < 45)
			{
				NewVer = 45;
			}
			if (((TElZipArchiveDirectoryEntry) _this).CompressionMethod == Convert.ToUInt32(12) && NewVer < 46)
			{
				NewVer = 46;
			}
			if (((TElZipArchiveDirectoryEntry) _this).CompressionMethod == Convert.ToUInt32(14) && NewVer < 63)
			{
				NewVer = 63;
			}
			// The strong-encryption thresholds apply only when both the Encrypted and the
			// StrongEncryption flag bits are set. Algorithm ids fall into three groups with floors
			// of 50, 51 and 63; unlisted ids give 10, which never raises NewVer.
			if (((TElZipArchiveDirectoryEntry) _this).Encrypted && ((TElZipArchiveDirectoryEntry) _this).StrongEncryption)
			{
				uint MinimalPossibleVersion;
				if ((((TElZipArchiveDirectoryEntry) _this).StrongEncryptionInfo.EncryptionAlgorithm == Convert.ToUInt32(26113) || ((TElZipArchiveDirectoryEntry) _this).StrongEncryptionInfo.EncryptionAlgorithm == Convert.ToUInt32(26121) || ((TElZipArchiveDirectoryEntry) _this).StrongEncryptionInfo.EncryptionAlgorithm == Convert.ToUInt32(26115) || ((TElZipArchiveDirectoryEntry) _this).StrongEncryptionInfo.EncryptionAlgorithm == Convert.ToUInt32(26114) || ((TElZipArchiveDirectoryEntry) _this).StrongEncryptionInfo.EncryptionAlgorithm == Convert.ToUInt32(26625)))
				{
					MinimalPossibleVersion = 50;
				}
				else if ((((TElZipArchiveDirectoryEntry) _this).StrongEncryptionInfo.EncryptionAlgorithm == Convert.ToUInt32(26126) || ((TElZipArchiveDirectoryEntry) _this).StrongEncryptionInfo.EncryptionAlgorithm == Convert.ToUInt32(26127) || ((TElZipArchiveDirectoryEntry) _this).StrongEncryptionInfo.EncryptionAlgorithm == Convert.ToUInt32(26128) || ((TElZipArchiveDirectoryEntry) _this).StrongEncryptionInfo.EncryptionAlgorithm == Convert.ToUInt32(26370)))
				{
					MinimalPossibleVersion = 51;
				}
				else if (((TElZipArchiveDirectoryEntry) _this).StrongEncryptionInfo.EncryptionAlgorithm == Convert.ToUInt32(26400) || ((TElZipArchiveDirectoryEntry) _this).StrongEncryptionInfo.EncryptionAlgorithm == Convert.ToUInt32(26401))
				{
					MinimalPossibleVersion = 63;
				}
				else
				{
					MinimalPossibleVersion = 10;
				}
				if (NewVer < MinimalPossibleVersion)
				{
					NewVer = MinimalPossibleVersion;
				}
				// Without OAEP the floor becomes 61. A first-group algorithm therefore ends at 61
				// (50, then 61), while a third-group algorithm stays at 63.
				if ((!((TElZipArchiveDirectoryEntry) _this).StrongEncryptionInfo.UseOAEP) && NewVer < 61)
				{
					NewVer = 61;
				}
			}
			((TElZipArchiveDirectoryEntry) _this).VersionToExtract = NewVer;
		}
		
		/// <summary>
		/// Copies the header, then derives the name, directory flag, timestamps and strong
		/// encryption info from it, unless bit 8192 (LocalHeaderMasked) is set. With that bit set
		/// only the raw copy is kept, but the entry is still marked as local-loaded.
		/// </summary>
		protected internal void  LoadFromLocalFileHeader(SBZipEntities.TElZipLocalFileHeader Header)
		{
			object _this = this;
			FLocalFileHeader.Assign(Header);
			if ((FLocalFileHeader.GeneralBitFlag & Convert.ToUInt32(8192)) == 0)
			{
				SBZipEntities.TElZipEntityExtension LocalExt;
				// Bit 2048 marks the stored name as UTF-8 and overrides the owner's
				// FilenameOriginPreference.
				if ((FLocalFileHeader.GeneralBitFlag & Convert.ToUInt32(2048)) != 0)
				{
					// UTF file name
					FFileName = SBStrUtils.__Global.UTF8ToStr(FLocalFileHeader.FileName);
					FFileNameLastComponent = SBStrUtils.__Global.PathLastComponent(FFileName);
				}
				else
					switch (((TElZipReader) FOwner).FilenameOriginPreference)
					{
						
						case TSBZipFilenameOriginPreference.fopAuto: 
						{
							LocalExt = FLocalFileHeader.Extensions.ExtensionByType(Convert.ToUInt32(BaseConstants.SIGNATURE_ZE_UTF8FILENAME), 0);
							if (LocalExt != null && ((TElZipEntityUTF8FileNameExtension) LocalExt).CRC32Valid)
							{
								FFileName = SBStrUtils.__Global.UTF8ToStr(((TElZipEntityUTF8FileNameExtension) LocalExt).FileName);
							}
							else
							{
								FFileName = ((TElZipReader) FOwner).FilenameFromBytes(FLocalFileHeader.FileName);
							}
							break;
						}
						
						
						case TSBZipFilenameOriginPreference.fopExtension: 
						{
							LocalExt = FLocalFileHeader.Extensions.ExtensionByType(Convert.ToUInt32(BaseConstants.SIGNATURE_ZE_UTF8FILENAME), 0);
							if (LocalExt != null && ((TElZipEntityUTF8FileNameExtension) LocalExt).CRC32Valid)
							{
								FFileName = SBStrUtils.__Global.UTF8ToStr(((TElZipEntityUTF8FileNameExtension) LocalExt).FileName);
							}
							else
							{
								throw new EElZipFatalError(124934, "Invalid local file header");
							}
							break;
						}
						
						
						case TSBZipFilenameOriginPreference.fopHeader: 
						{
							FFileName = ((TElZipReader) FOwner).FilenameFromBytes(FLocalFileHeader.FileName);
							break;
						}
						}
				// Runs for every branch, and directory status here comes from the name alone via
				// PathIsDirectory.
				FFileNameLastComponent = SBStrUtils.__Global.PathLastComponent(FFileName);
				FIsDirectory = SBStrUtils.__Global.PathIsDirectory(FFileName);
				// Raw DOS date and time are copied unchanged whatever the compatibility type.
				FAttributes.RawLastModTime = FLocalFileHeader.LastModFileTime;
				FAttributes.RawLastModDate = FLocalFileHeader.LastModFileDate;
				// FileAttributesCompatibility is the high byte of the central header's
				// VersionMadeBy, so during a local-only load it reflects whatever the central copy
				// holds. The constructor's value of 20 gives 20 >> 8 = 0.
				if (((TElZipArchiveDirectoryEntry) _this).FileAttributesCompatibility == Convert.ToUInt32(TSBZipAttributesCompatibility.acMSDOS))
				{
					FAttributes.Directory = ((TElZipArchiveDirectoryEntry) _this).IsDirectory;
				}
				else if (((TElZipArchiveDirectoryEntry) _this).FileAttributesCompatibility == Convert.ToUInt32(TSBZipAttributesCompatibility.acUnix))
				{
					FAttributes.Directory = ((TElZipArchiveDirectoryEntry) _this).IsDirectory;
					// Extended-timestamp values are 32-bit Unix seconds in UTC, widened to Int64
					// and converted to local time, and only the fields flagged as available are
					// set. Without that extension, times and ids come from the Unix1 extension of
					// the central header copy, not the local one.
					if (FLocalFileHeader.Extensions.ExtendedTimestamp != null)
					{
						if (FLocalFileHeader.Extensions.ExtendedTimestamp.ModifyTimeAvailable)
						{
							FUnixAttributes.ModifyTime = SBUtils.__Global.UTCTimeToLocalTime(SBUtils.__Global.UnixTimeToDateTime(Convert.ToInt64(FLocalFileHeader.Extensions.ExtendedTimestamp.ModifyTime)));
						}
						if (FLocalFileHeader.Extensions.ExtendedTimestamp.AccessTimeAvailable)
						{
							FUnixAttributes.AccessTime = SBUtils.__Global.UTCTimeToLocalTime(SBUtils.__Global.UnixTimeToDateTime(Convert.ToInt64(FLocalFileHeader.Extensions.ExtendedTimestamp.AccessTime)));
						}
						if (FLocalFileHeader.Extensions.ExtendedTimestamp.CreateTimeAvailable)
						{
							FUnixAttributes.CreateTime = SBUtils.__Global.UTCTimeToLocalTime(SBUtils.__Global.UnixTimeToDateTime(Convert.ToInt64(FLocalFileHeader.Extensions.ExtendedTimestamp.CreateTime)));
						}
					}
					else if (FCentralFileHeader.Extensions.Unix1 != null)
					{
						FUnixAttributes.ModifyTime = SBUtils.__Global.UTCTimeToLocalTime(SBUtils.__Global.UnixTimeToDateTime(Convert.ToInt64(FCentralFileHeader.Extensions.Unix1.ModifyTime)));
						FUnixAttributes.AccessTime = SBUtils.__Global.UTCTimeToLocalTime(SBUtils.__Global.UnixTimeToDateTime(Convert.ToInt64(FCentralFileHeader.Extensions.Unix1.AccessTime)));
						if (FCentralFileHeader.Extensions.Unix1.UIDAndGIDAvailable)
						{
							FUnixAttributes.UID = FCentralFileHeader.Extensions.Unix1.UID;
							FUnixAttributes.GID = FCentralFileHeader.Extensions.Unix1.GID;
						}
					}
				}
				// NTFS times from tag 1 are used for the MSDOS and NTFS types and are copied
				// without any time-zone conversion.
				if ((((TElZipArchiveDirectoryEntry) _this).FileAttributesCompatibility == Convert.ToUInt32(TSBZipAttributesCompatibility.acMSDOS) || ((TElZipArchiveDirectoryEntry) _this).FileAttributesCompatibility == Convert.ToUInt32(TSBZipAttributesCompatibility.acNTFS)) && (FLocalFileHeader.Extensions.NTFS != null && FLocalFileHeader.Extensions.NTFS.Tag1 != null))
				{
					FAttributes.ModTime = FLocalFileHeader.Extensions.NTFS.Tag1.ModifyTime;
					FAttributes.AccessTime = FLocalFileHeader.Extensions.NTFS.Tag1.AccessTime;
					FAttributes.CreateTime = FLocalFileHeader.Extensions.NTFS.Tag1.CreateTime;
				}
				// Reads the Header argument. A strong encryption header found there is copied and
				// flagged, so UpdateInternalFileData will write it back.
				if (Header.Extensions.StrongEncryptionHeader != null)
				{
					FStrongEncryptionInfo.FStrongEncryptionExtension.Assign(Header.Extensions.StrongEncryptionHeader);
					FStrongEncryptionInfoLoaded = true;
				}
			}
			// Set for masked headers too, which makes the getters use the local copy until the
			// central header is loaded.
			FLocalHeaderLoaded = true;
		}
		
		/// <summary>
		/// Loads the central directory record. It copies the header, decodes the name with the same
		/// rules as the local loader, takes directory status, attributes, ids and times from the
		/// external attributes and extensions, and then rebuilds the signature list. Once it
		/// finishes, every header getter reads the central copy.
		/// </summary>
		protected internal void  LoadFromCentralFileHeader(SBZipEntities.TElZipCentralFileHeader Header)
		{
			object _this = this;
			FCentralFileHeader.Assign(Header);
			// Unlike the local loader there is no masked-header shortcut here, so every field is
			// processed.
			FAttributes.RawLastModTime = FCentralFileHeader.LastModFileTime;
			FAttributes.RawLastModDate = FCentralFileHeader.LastModFileDate;
			if ((FCentralFileHeader.GeneralBitFlag & Convert.ToUInt32(2048)) != 0)
			{
				// UTF file name
				FFileName = SBStrUtils.__Global.UTF8ToStr(FCentralFileHeader.FileName);
				FFileNameLastComponent = SBStrUtils.__Global.PathLastComponent(FFileName);
			}
			else
				switch (((TElZipReader) FOwner).FilenameOriginPreference)
				{
					
					case TSBZipFilenameOriginPreference.fopAuto: 
					{
						SBZipEntities.TElZipEntityExtension LocalExt;
						LocalExt = FCentralFileHeader.Extensions.ExtensionByType(Convert.ToUInt32(BaseConstants.SIGNATURE_ZE_UTF8FILENAME), 0);
						if (LocalExt != null && ((TElZipEntityUTF8FileNameExtension) LocalExt).CRC32Valid)
						{
							FFileName = SBStrUtils.__Global.UTF8ToStr(((TElZipEntityUTF8FileNameExtension) LocalExt).FileName);
						}
						else
						{
							FFileName = ((TElZipReader) FOwner).FilenameFromBytes(FCentralFileHeader.FileName);
						}
						break;
					}
					
					
					case TSBZipFilenameOriginPreference.fopExtension: 
					{
						SBZipEntities.TElZipEntityExtension LocalExt;
						LocalExt = FCentralFileHeader.Extensions.ExtensionByType(Convert.ToUInt32(BaseConstants.SIGNATURE_ZE_UTF8FILENAME), 0);
						if (LocalExt != null && ((TElZipEntityUTF8FileNameExtension) LocalExt).CRC32Valid)
						{
							FFileName = SBStrUtils.__Global.UTF8ToStr(((TElZipEntityUTF8FileNameExtension) LocalExt).FileName);
						}
						else
						{
							throw new EElZipFatalError(124934, "Invalid local file header");
						}
						break;
					}
					
					
					case TSBZipFilenameOriginPreference.fopHeader: 
					{
						FFileName = ((TElZipReader) FOwner).FilenameFromBytes(FCentralFileHeader.FileName);
						break;
					}
					}
			FFileNameLastComponent = SBStrUtils.__Global.PathLastComponent(FFileName);
			// For MSDOS the directory flag comes from the DOS attribute byte, and a directory-like
			// name also forces directory status.
			if (((TElZipArchiveDirectoryEntry) _this).FileAttributesCompatibility == Convert.ToUInt32(TSBZipAttributesCompatibility.acMSDOS))
			{
				// The byte cast keeps only the low 8 bits; for example, external attributes
				// 0x81A40020 give 0x20.
				FAttributes.RawAttributes = (byte)FCentralFileHeader.ExternalFileAttributes;
				FIsDirectory = FAttributes.Directory;
				// Check if it is directory, which is most probably THE DIRECTORY
				if (SBStrUtils.__Global.PathIsDirectory(FFileName))
					FIsDirectory = true;
			}
			else if (((TElZipArchiveDirectoryEntry) _this).FileAttributesCompatibility == Convert.ToUInt32(TSBZipAttributesCompatibility.acUnix))
			{
				// For Unix the full external attributes go to the Unix object, the DOS view is
				// derived from them, and a FileType of 2 means directory. UID and GID come from
				// the UIDAndGID extension when present, otherwise from Unix2.
				FUnixAttributes.RawAttributes = FCentralFileHeader.ExternalFileAttributes;
				FAttributes.RawAttributes = FUnixAttributes.DOSAttributes;
				FIsDirectory = Convert.ToInt32(FUnixAttributes.FileType) == 2;
				if (FCentralFileHeader.Extensions.UIDAndGID != null)
				{
					FUnixAttributes.UID = FCentralFileHeader.Extensions.UIDAndGID.UID;
					FUnixAttributes.GID = FCentralFileHeader.Extensions.UIDAndGID.GID;
				}
				else if (FCentralFileHeader.Extensions.Unix2 != null)
				{
					FUnixAttributes.UID = FCentralFileHeader.Extensions.Unix2.UID;
					FUnixAttributes.GID = FCentralFileHeader.Extensions.Unix2.GID;
				}
				// Extended timestamps take precedence over Unix1. In this loader Unix1 supplies
				// only the modify and access times, not ids.
				if (FCentralFileHeader.Extensions.ExtendedTimestamp != null)
				{
					if (FCentralFileHeader.Extensions.ExtendedTimestamp.ModifyTimeAvailable)
					{
						FUnixAttributes.ModifyTime = SBUtils.__Global.UTCTimeToLocalTime(SBUtils.__Global.UnixTimeToDateTime(Convert.ToInt64(FCentralFileHeader.Extensions.ExtendedTimestamp.ModifyTime)));
					}
					if (FCentralFileHeader.Extensions.ExtendedTimestamp.AccessTimeAvailable)
					{
						FUnixAttributes.AccessTime = SBUtils.__Global.UTCTimeToLocalTime(SBUtils.__Global.UnixTimeToDateTime(Convert.ToInt64(FCentralFileHeader.Extensions.ExtendedTimestamp.AccessTime)));
					}
					if (FCentralFileHeader.Extensions.ExtendedTimestamp.CreateTimeAvailable)
					{
						FUnixAttributes.CreateTime = SBUtils.__Global.UTCTimeToLocalTime(SBUtils.__Global.UnixTimeToDateTime(Convert.ToInt64(FCentralFileHeader.Extensions.ExtendedTimestamp.CreateTime)));
					}
				}
				else if (FCentralFileHeader.Extensions.Unix1 != null)
				{
					FUnixAttributes.ModifyTime = SBUtils.__Global.UTCTimeToLocalTime(SBUtils.__Global.UnixTimeToDateTime(Convert.ToInt64(FCentralFileHeader.Extensions.Unix1.ModifyTime)));
					FUnixAttributes.AccessTime = SBUtils.__Global.UTCTimeToLocalTime(SBUtils.__Global.UnixTimeToDateTime(Convert.ToInt64(FCentralFileHeader.Extensions.Unix1.AccessTime)));
				}
				// Check if it is directory, which is most probably THE DIRECTORY
				if (SBStrUtils.__Global.PathIsDirectory(FFileName))
					FIsDirectory = true;
			}
			else
			{
				// Other compatibility types rely on the name alone and copy the result into the
				// DOS directory bit.
				FIsDirectory = SBStrUtils.__Global.PathIsDirectory(FFileName);
				FAttributes.Directory = ((TElZipArchiveDirectoryEntry) _this).IsDirectory;
			}
			if ((((TElZipArchiveDirectoryEntry) _this).FileAttributesCompatibility == Convert.ToUInt32(TSBZipAttributesCompatibility.acMSDOS) || ((TElZipArchiveDirectoryEntry) _this).FileAttributesCompatibility == Convert.ToUInt32(TSBZipAttributesCompatibility.acNTFS)) && (FCentralFileHeader.Extensions.NTFS != null && FCentralFileHeader.Extensions.NTFS.Tag1 != null))
			{
				FAttributes.ModTime = FCentralFileHeader.Extensions.NTFS.Tag1.ModifyTime;
				FAttributes.AccessTime = FCentralFileHeader.Extensions.NTFS.Tag1.AccessTime;
				FAttributes.CreateTime = FCentralFileHeader.Extensions.NTFS.Tag1.CreateTime;
			}
			if (Header.Extensions.StrongEncryptionHeader != null)
			{
				FStrongEncryptionInfo.FStrongEncryptionExtension.Assign(Header.Extensions.StrongEncryptionHeader);
				FStrongEncryptionInfoLoaded = true;
			}
			
			// Signatures are replaced only when the header carries some; with a count of 0 the
			// existing list is kept. Each extension is copied into a new info object, decoded by
			// LoadFromExtension and then owned by FSignatures, which ClearSignatures later frees.
			if (Header.Extensions.SignatureCount > 0)
			{
				int I;
				SBZipEntities.TElZipEntitySignatureExtension Ext;
				TElZipStrongEncryptionSignatureInfo Info;
				((TElZipArchiveDirectoryEntry) _this).ClearSignatures();
				int stop = Header.Extensions.SignatureCount - 1;
				I = 0;
				if (I <= stop)
				{
					stop++;
					do 
					{
						Ext = Header.Extensions.get_Signatures(I);
						Info = new TElZipStrongEncryptionSignatureInfo();
						Info.FSignatureExtension.Assign(Ext);
						Info.LoadFromExtension();
						FSignatures.Add(Info);
						I++;
					}
					while (I != stop);
				}
			}
			FCentralHeaderLoaded = true;
		}
		
		/// <summary>
		/// Writes the in-memory state back into both headers: timestamps, the encoded name and its
		/// UTF-8 bit, external attributes, extended timestamp, UID/GID, NTFS times and the strong
		/// encryption header. It ends with AdjustVersionToExtract, so the extract version matches
		/// the final compression, Zip64 and encryption settings.
		/// </summary>
		protected internal virtual void  UpdateInternalFileData()
		{
			object _this = this;
			FLocalFileHeader.LastModFileTime = FAttributes.RawLastModTime;
			FLocalFileHeader.LastModFileDate = FAttributes.RawLastModDate;
			FCentralFileHeader.LastModFileTime = FAttributes.RawLastModTime;
			FCentralFileHeader.LastModFileDate = FAttributes.RawLastModDate;
			
			// UTF-8 names are used only when the owner is a TElZipWriter with UseUTF8Filenames.
			// Bit 2048 is set or cleared to match, so the loaders above later choose the same
			// decoding.
			if ((FOwner is TElZipWriter) && ((TElZipWriter) FOwner).UseUTF8Filenames)
			{
				FLocalFileHeader.FileName = SBStrUtils.__Global.StrToUTF8(FFileName);
				FCentralFileHeader.FileName = FLocalFileHeader.FileName;
				FLocalFileHeader.GeneralBitFlag = FLocalFileHeader.GeneralBitFlag | Convert.ToUInt32(2048);
				FCentralFileHeader.GeneralBitFlag = FCentralFileHeader.GeneralBitFlag | Convert.ToUInt32(2048);
			}
			else
			{
				FLocalFileHeader.FileName = ((TElZipReader) FOwner).FilenameToBytes(FFileName);
				FCentralFileHeader.FileName = FLocalFileHeader.FileName;
				FLocalFileHeader.GeneralBitFlag = FLocalFileHeader.GeneralBitFlag & (~ (Convert.ToUInt32(2048)));
				FCentralFileHeader.GeneralBitFlag = FCentralFileHeader.GeneralBitFlag & (~ (Convert.ToUInt32(2048)));
			}
			// For MSDOS the DOS attribute object decides. Its directory bit is pushed into
			// IsDirectory, which rebuilds FFileName when the value changes.
			if (((TElZipArchiveDirectoryEntry) _this).FileAttributesCompatibility == Convert.ToUInt32(TSBZipAttributesCompatibility.acMSDOS))
			{
				// The DOS byte is widened into the 32-bit field, so the upper bytes are zero.
				FCentralFileHeader.ExternalFileAttributes = FAttributes.RawAttributes;
				((TElZipArchiveDirectoryEntry) _this).IsDirectory = FAttributes.Directory;
			}
			else if (((TElZipArchiveDirectoryEntry) _this).FileAttributesCompatibility == Convert.ToUInt32(TSBZipAttributesCompatibility.acUnix))
			{
				FCentralFileHeader.ExternalFileAttributes = FUnixAttributes.RawAttributes;
				// Missing extensions are created before their fields are set. The central copy
				// carries only the modify time and its create and access flags are forced to
				// false, while the local copy carries all three.
				if (FUnixAttributes.ModifyTimeAvailable || FUnixAttributes.AccessTimeAvailable || FUnixAttributes.CreateTimeAvailable)
				{
					if (FLocalFileHeader.Extensions.ExtendedTimestamp == null)
						FLocalFileHeader.Extensions.AddExtension(Convert.ToUInt16(BaseConstants.SIGNATURE_ZE_EXTTIMESTAMP));
					if (FCentralFileHeader.Extensions.ExtendedTimestamp == null)
						FCentralFileHeader.Extensions.AddExtension(Convert.ToUInt16(BaseConstants.SIGNATURE_ZE_EXTTIMESTAMP));
					FLocalFileHeader.Extensions.ExtendedTimestamp.ModifyTimeAvailable = FUnixAttributes.ModifyTimeAvailable;
					FLocalFileHeader.Extensions.ExtendedTimestamp.CreateTimeAvailable = FUnixAttributes.CreateTimeAvailable;
					FLocalFileHeader.Extensions.ExtendedTimestamp.AccessTimeAvailable = FUnixAttributes.AccessTimeAvailable;
					FCentralFileHeader.Extensions.ExtendedTimestamp.ModifyTimeAvailable = FUnixAttributes.ModifyTimeAvailable;
					FCentralFileHeader.Extensions.ExtendedTimestamp.CreateTimeAvailable = false;
					FCentralFileHeader.Extensions.ExtendedTimestamp.AccessTimeAvailable = false;
					if (FUnixAttributes.ModifyTimeAvailable)
					{
						// Local times are converted to UTC Unix seconds and truncated to 32 bits
						// by the cast.
						FLocalFileHeader.Extensions.ExtendedTimestamp.ModifyTime = (uint)SBUtils.__Global.DateTimeToUnixTime(SBUtils.__Global.LocalTimeToUTCTime(FUnixAttributes.ModifyTime));
						FCentralFileHeader.Extensions.ExtendedTimestamp.ModifyTime = (uint)SBUtils.__Global.DateTimeToUnixTime(SBUtils.__Global.LocalTimeToUTCTime(FUnixAttributes.ModifyTime));
					}
					if (FUnixAttributes.AccessTimeAvailable)
					{
						FLocalFileHeader.Extensions.ExtendedTimestamp.AccessTime = (uint)SBUtils.__Global.DateTimeToUnixTime(SBUtils.__Global.LocalTimeToUTCTime(FUnixAttributes.AccessTime));
					}
					if (FUnixAttributes.CreateTimeAvailable)
					{
						FLocalFileHeader.Extensions.ExtendedTimestamp.CreateTime = (uint)SBUtils.__Global.DateTimeToUnixTime(SBUtils.__Global.LocalTimeToUTCTime(FUnixAttributes.CreateTime));
					}
				}
				// UID and GID always go into each header's UIDAndGID extension, even when they
				// were read from Unix1 or Unix2.
				if (FUnixAttributes.UIDAndGIDAvailable)
				{
					if (FLocalFileHeader.Extensions.UIDAndGID == null)
						FLocalFileHeader.Extensions.AddExtension(Convert.ToUInt16(BaseConstants.SIGNATURE_ZE_UIDGID));
					if (FCentralFileHeader.Extensions.UIDAndGID == null)
						FCentralFileHeader.Extensions.AddExtension(Convert.ToUInt16(BaseConstants.SIGNATURE_ZE_UIDGID));
					FLocalFileHeader.Extensions.UIDAndGID.UID = FUnixAttributes.UID;
					FLocalFileHeader.Extensions.UIDAndGID.GID = FUnixAttributes.GID;
					FCentralFileHeader.Extensions.UIDAndGID.UID = FUnixAttributes.UID;
					FCentralFileHeader.Extensions.UIDAndGID.GID = FUnixAttributes.GID;
				}
			}
			// NTFS times are written for the MSDOS and NTFS types whenever any DOS time is
			// available, adding the extension and its times tag where they are missing.
			if ((((TElZipArchiveDirectoryEntry) _this).FileAttributesCompatibility == Convert.ToUInt32(TSBZipAttributesCompatibility.acMSDOS) || ((TElZipArchiveDirectoryEntry) _this).FileAttributesCompatibility == Convert.ToUInt32(TSBZipAttributesCompatibility.acNTFS)) && (FAttributes.ModifyTimeAvailable || FAttributes.AccessTimeAvailable || FAttributes.CreateTimeAvailable))
			{
				if (FLocalFileHeader.Extensions.NTFS == null)
				{
					FLocalFileHeader.Extensions.AddExtension(Convert.ToUInt16(BaseConstants.SIGNATURE_ZE_NTFS));
					FLocalFileHeader.Extensions.NTFS.AddTag(Convert.ToUInt16(BaseConstants.NTFS_TAG_TIMES));
				}
				else if (FLocalFileHeader.Extensions.NTFS.Tag1 == null)
				{
					FLocalFileHeader.Extensions.NTFS.AddTag(Convert.ToUInt16(BaseConstants.NTFS_TAG_TIMES));
				}
				if (FCentralFileHeader.Extensions.NTFS == null)
				{
					FCentralFileHeader.Extensions.AddExtension(Convert.ToUInt16(BaseConstants.SIGNATURE_ZE_NTFS));
					FCentralFileHeader.Extensions.NTFS.AddTag(Convert.ToUInt16(BaseConstants.NTFS_TAG_TIMES));
				}
				else if (FCentralFileHeader.Extensions.NTFS.Tag1 == null)
				{
					FCentralFileHeader.Extensions.NTFS.AddTag(Convert.ToUInt16(BaseConstants.NTFS_TAG_TIMES));
				}
				if (FAttributes.ModifyTimeAvailable)
				{
					FLocalFileHeader.Extensions.NTFS.Tag1.ModifyTime = FAttributes.ModTime;
					FCentralFileHeader.Extensions.NTFS.Tag1.ModifyTime = FAttributes.ModTime;
				}
				if (FAttributes.AccessTimeAvailable)
				{
					FLocalFileHeader.Extensions.NTFS.Tag1.AccessTime = FAttributes.AccessTime;
					FCentralFileHeader.Extensions.NTFS.Tag1.AccessTime = FAttributes.AccessTime;
				}
				if (FAttributes.CreateTimeAvailable)
				{
					FLocalFileHeader.Extensions.NTFS.Tag1.CreateTime = FAttributes.CreateTime;
					FCentralFileHeader.Extensions.NTFS.Tag1.CreateTime = FAttributes.CreateTime;
				}
			}
			// The extension is added to both headers and filled from FStrongEncryptionInfo
			// whenever that info is marked as loaded.
			if (FStrongEncryptionInfoLoaded)
			{
				FLocalFileHeader.Extensions.AddExtension(Convert.ToUInt16(BaseConstants.SIGNATURE_ZE_STRONGENCHDR));
				FLocalFileHeader.Extensions.StrongEncryptionHeader.Assign(FStrongEncryptionInfo.FStrongEncryptionExtension);
				FCentralFileHeader.Extensions.AddExtension(Convert.ToUInt16(BaseConstants.SIGNATURE_ZE_STRONGENCHDR));
				FCentralFileHeader.Extensions.StrongEncryptionHeader.Assign(FStrongEncryptionInfo.FStrongEncryptionExtension);
			}
			((TElZipArchiveDirectoryEntry) _this).AdjustVersionToExtract();
		}
		
		/// <summary>
		/// Builds the path recursively: each level joins its parent's Path with its own last
		/// component, so a root entry's path is just its name.
		/// </summary>
		protected internal string GetPath()
		{
			object _this = this;
			string Result;
			if (((TElZipArchiveDirectoryEntry) _this).Parent != null)
			{
				Result = SBStrUtils.__Global.PathConcatenate(((TElZipArchiveDirectoryEntry) _this).Parent.Path, ((TElZipArchiveDirectoryEntry) _this).FileName);
			}
			else
			{
				Result = ((TElZipArchiveDirectoryEntry) _this).FileName;
			}
			return Result;
		}
		
		/// <summary>
		/// High byte of VersionMadeBy; for example, 0x031E gives 3.
		/// </summary>
		protected internal byte GetFileAttributesCompatibility()
		{
			object _this = this;
			byte Result = (byte)(((TElZipArchiveDirectoryEntry) _this).VersionMadeBy >> 8);
			return Result;
		}
		
		/// <summary>
		/// For WinZip AES entries the header's method field holds only the AES marker, and the real
		/// method comes from the AES extension. If that extension is missing, 65535 is returned.
		/// </summary>
		protected internal uint GetCompressionMethod()
		{
			uint Result;
			if (FLocalHeaderLoaded && (!FCentralHeaderLoaded))
			{
				Result = FLocalFileHeader.CompressionMethod;
				if (Result == Convert.ToUInt32(BaseConstants.zcWinZipAES))
				{
					if (FLocalFileHeader.Extensions.WinZipAesInfo != null)
					{
						Result = FLocalFileHeader.Extensions.WinZipAesInfo.ActualCompressionMethod;
					}
					else
					{
						Result = Convert.ToUInt32(65535);
					}
				}
			}
			else
			{
				Result = FCentralFileHeader.CompressionMethod;
				if (Result == Convert.ToUInt32(BaseConstants.zcWinZipAES))
				{
					if (FCentralFileHeader.Extensions.WinZipAesInfo != null)
					{
						Result = FCentralFileHeader.Extensions.WinZipAesInfo.ActualCompressionMethod;
					}
					else
					{
						Result = Convert.ToUInt32(65535);
					}
				}
			}
			return Result;
		}
		
		/// <summary>
		/// For WinZip AES entries only the extension's actual method changes and both headers keep
		/// the AES marker; otherwise both header methods are set. The extract version is recomputed
		/// afterwards because it depends on the method.
		/// </summary>
		protected internal void  SetCompressionMethod(uint Value)
		{
			object _this = this;
			if (((TElZipArchiveDirectoryEntry) _this).WinZipEncryption)
			{
				FCentralFileHeader.Extensions.WinZipAesInfo.ActualCompressionMethod = Value;
				FLocalFileHeader.Extensions.WinZipAesInfo.ActualCompressionMethod = Value;
			}
			else
			{
				FCentralFileHeader.CompressionMethod = Value;
				FLocalFileHeader.CompressionMethod = Value;
			}
			((TElZipArchiveDirectoryEntry) _this).AdjustVersionToExtract();
		}
		
		/// <summary>
		/// Only Deflated and Deflated64 have a level, decoded from flag bits 1 and 2 (mask 6): 0
		/// gives 6, 2 gives 9, 4 gives 3 and 6 gives 1. Other methods report 0.
		/// </summary>
		protected internal uint GetCompressionLevel()
		{
			object _this = this;
			uint Result;
			if (((TElZipArchiveDirectoryEntry) _this).CompressionMethod == Convert.ToUInt32(BaseConstants.zcDeflated) || ((TElZipArchiveDirectoryEntry) _this).CompressionMethod == Convert.ToUInt32(BaseConstants.zcDeflated64))
			{
				if ((((TElZipArchiveDirectoryEntry) _this).Flags & 6) == 0)
				{
					Result = 6;
				}
				else if ((((TElZipArchiveDirectoryEntry) _this).Flags & 6) == 2)
				{
					Result = 9;
				}
				else if ((((TElZipArchiveDirectoryEntry) _this).Flags & 6) == 4)
				{
					Result = 3;
				}
				else
				{
					Result = 1;
				}
			}
			else
			{
				Result = 0;
			}
			return Result;
		}
		
		/// <summary>
		/// Maps the level onto the same two bits, clearing them first so the other flags survive: 8
		/// and above store 2, 6 to 7 store 0, 3 to 5 store 4, and lower values store 6. Reading
		/// back is lossy: setting 7 reads as 6, and setting 4 reads as 3. For other methods the
		/// call does nothing.
		/// </summary>
		protected internal void  SetCompressionLevel(uint Value)
		{
			object _this = this;
			if (((TElZipArchiveDirectoryEntry) _this).CompressionMethod == Convert.ToUInt32(BaseConstants.zcDeflated) || ((TElZipArchiveDirectoryEntry) _this).CompressionMethod == Convert.ToUInt32(BaseConstants.zcDeflated64))
			{
				if (Value >= 8)
				{
					((TElZipArchiveDirectoryEntry) _this).Flags = (((TElZipArchiveDirectoryEntry) _this).Flags & (~ (Convert.ToUInt32(6)))) | 2;
				}
				else if (Value >= 6)
				{
					((TElZipArchiveDirectoryEntry) _this).Flags = (((TElZipArchiveDirectoryEntry) _this).Flags & (~ (Convert.ToUInt32(6)))) | 0;
				}
				else if (Value >= 3)
				{
					((TElZipArchiveDirectoryEntry) _this).Flags = (((TElZipArchiveDirectoryEntry) _this).Flags & (~ (Convert.ToUInt32(6)))) | 4;
				}
				else
				{
					((TElZipArchiveDirectoryEntry) _this).Flags = (((TElZipArchiveDirectoryEntry) _this).Flags & (~ (Convert.ToUInt32(6)))) | 6;
				}
			}
		}
		
		/// <summary>
		/// Same header choice as the other getters: the local copy while only it is loaded, the
		/// central copy afterwards.
		/// </summary>
		protected internal uint GetCRC32()
		{
			uint Result;
			if (FLocalHeaderLoaded && (!FCentralHeaderLoaded))
			{
				Result = FLocalFileHeader.CRC32;
			}
			else
			{
				Result = FCentralFileHeader.CRC32;
			}
			return Result;
		}
		
		/// <summary>
		/// Both headers are written so they agree whichever one the getter reads.
		/// </summary>
		protected internal void  SetCRC32(uint Value)
		{
			FLocalFileHeader.CRC32 = Value;
			FCentralFileHeader.CRC32 = Value;
		}
		
		protected internal uint GetVersionToExtract()
		{
			uint Result;
			if (FLocalHeaderLoaded && (!FCentralHeaderLoaded))
			{
				Result = FLocalFileHeader.VersionToExtract;
			}
			else
			{
				Result = FCentralFileHeader.VersionToExtract;
			}
			return Result;
		}
		
		protected internal void  SetVersionToExtract(uint Value)
		{
			FLocalFileHeader.VersionToExtract = Value;
			FCentralFileHeader.VersionToExtract = Value;
		}
		
		/// <summary>
		/// Kept only in the central header; FileAttributesCompatibility is derived from it.
		/// </summary>
		protected internal uint GetVersionMadeBy()
		{
			uint Result = FCentralFileHeader.VersionMadeBy;
			return Result;
		}
		
		protected internal void  SetVersionMadeBy(uint Value)
		{
			FCentralFileHeader.VersionMadeBy = Value;
		}
		
		/// <summary>
		/// Bit 0 of Flags. SetEncrypted and the other flag setters below read Flags from the header
		/// the getter selects and write the result to both. During a local-only load this copies
		/// the local flags into the central header.
		/// </summary>
		protected internal bool GetEncrypted()
		{
			object _this = this;
			bool Result = ((((TElZipArchiveDirectoryEntry) _this).Flags & Convert.ToUInt32(1)) != 0);
			return Result;
		}
		
		protected internal void  SetEncrypted(bool Value)
		{
			object _this = this;
			if (Value)
			{
				((TElZipArchiveDirectoryEntry) _this).Flags = ((TElZipArchiveDirectoryEntry) _this).Flags | Convert.ToUInt32(1);
			}
			else
			{
				((TElZipArchiveDirectoryEntry) _this).Flags = ((TElZipArchiveDirectoryEntry) _this).Flags & (~ (Convert.ToUInt32(1)));
			}
		}
		
		/// <summary>
		/// Bit 6 (value 64); AdjustVersionToExtract applies its algorithm floors only when this bit
		/// and bit 0 are both set.
		/// </summary>
		protected internal bool GetStrongEncryption()
		{
			object _this = this;
			bool Result = ((((TElZipArchiveDirectoryEntry) _this).Flags & Convert.ToUInt32(64)) != 0);
			return Result;
		}
		
		protected internal void  SetStrongEncryption(bool Value)
		{
			object _this = this;
			if (Value)
			{
				((TElZipArchiveDirectoryEntry) _this).Flags = ((TElZipArchiveDirectoryEntry) _this).Flags | Convert.ToUInt32(64);
			}
			else
			{
				((TElZipArchiveDirectoryEntry) _this).Flags = ((TElZipArchiveDirectoryEntry) _this).Flags & (~ (Convert.ToUInt32(64)));
			}
		}
		
		/// <summary>
		/// Bit 13 (value 8192). When it is set, LoadFromLocalFileHeader keeps the raw header
		/// without decoding it.
		/// </summary>
		protected internal bool GetLocalHeaderMasked()
		{
			object _this = this;
			bool Result = ((((TElZipArchiveDirectoryEntry) _this).Flags & Convert.ToUInt32(8192)) != 0);
			return Result;
		}
		
		protected internal void  SetLocalHeaderMasked(bool Value)
		{
			object _this = this;
			if (Value)
			{
				((TElZipArchiveDirectoryEntry) _this).Flags = ((TElZipArchiveDirectoryEntry) _this).Flags | Convert.ToUInt32(8192);
			}
			else
			{
				((TElZipArchiveDirectoryEntry) _this).Flags = ((TElZipArchiveDirectoryEntry) _this).Flags & (~ (Convert.ToUInt32(8192)));
			}
		}
		
		protected internal uint GetFlags()
		{
			uint Result;
			if (FLocalHeaderLoaded && (!FCentralHeaderLoaded))
			{
				Result = FLocalFileHeader.GeneralBitFlag;
			}
			else
			{
				Result = FCentralFileHeader.GeneralBitFlag;
			}
			return Result;
		}
		
		/// <summary>
		/// Replaces the whole flag word in both headers, including the UTF-8 name bit and the
		/// compression-level bits.
		/// </summary>
		protected internal void  SetFlags(uint Value)
		{
			FCentralFileHeader.GeneralBitFlag = Value;
			FLocalFileHeader.GeneralBitFlag = Value;
		}
		
		/// <summary>
		/// During a local-only load, returns the position the local header was read from. Otherwise
		/// the central 32-bit field is used, unless it holds 4294967295 and a Zip64 extension
		/// exists, in which case the 64-bit offset comes from that extension.
		/// </summary>
		protected internal ulong GetLocalHeaderOffset()
		{
			ulong Result;
			if (FLocalHeaderLoaded && (!FCentralHeaderLoaded))
			{
				Result = FLocalFileHeader.Position;
			}
			else
			{
				Result = FCentralFileHeader.LocalHeaderOffset;
				if (Result == Convert.ToUInt64(4294967295L) && FCentralFileHeader.Extensions.Zip64Info != null)
				{
					Result = FCentralFileHeader.Extensions.Zip64Info.RelativeHeaderOffset;
				}
			}
			return Result;
		}
		
		/// <summary>
		/// Offsets below 4294967295 fit the 32-bit field and are also mirrored into an existing
		/// Zip64 extension. 4294967295 and above store that marker and add an extension of type 1
		/// to carry the value. For example, 5,000,000,000 leaves the field at 4294967295 and puts
		/// 5,000,000,000 into RelativeHeaderOffset.
		/// </summary>
		protected internal void  SetLocalHeaderOffset(ulong Value)
		{
			if (Value < Convert.ToUInt64(4294967295L))
			{
				FCentralFileHeader.LocalHeaderOffset = Convert.ToUInt32(Value);
				if (FCentralFileHeader.Extensions.Zip64Info != null)
				{
					FCentralFileHeader.Extensions.Zip64Info.RelativeHeaderOffset = Value;
				}
			}
			else
			{
				FCentralFileHeader.LocalHeaderOffset = Convert.ToUInt32(4294967295L);
				FCentralFileHeader.Extensions.AddExtension(Convert.ToUInt16(1));
				FCentralFileHeader.Extensions.Zip64Info.RelativeHeaderOffset = Convert.ToUInt64(Value);
			}
		}
		
		/// <summary>
		/// Known only after the local header has been read; 0 otherwise.
		/// </summary>
		protected internal ulong GetDataOffset()
		{
			ulong Result;
			if (FLocalHeaderLoaded)
				Result = FLocalFileHeader.DataOffset;
			else
				Result = 0;
			return Result;
		}
		
		/// <summary>
		/// A local-only load reports disk 0. Otherwise a value of 65535 in the central field defers
		/// to the Zip64 DiskStart when that extension exists.
		/// </summary>
		protected internal uint GetDiskNumberStart()
		{
			uint Result;
			if (FLocalHeaderLoaded && (!FCentralHeaderLoaded))
			{
				Result = 0;
			}
			else
			{
				Result = Convert.ToUInt32(FCentralFileHeader.DiskNumberStart);
				if (Result == Convert.ToUInt32(65535) && FCentralFileHeader.Extensions.Zip64Info != null)
				{
					Result = Convert.ToUInt32(FCentralFileHeader.Extensions.Zip64Info.DiskStart);
				}
			}
			return Result;
		}
		
		/// <summary>
		/// Same scheme as SetLocalHeaderOffset with 65535 as the marker: smaller values are stored
		/// directly, and larger ones go into the Zip64 extension.
		/// </summary>
		protected internal void  SetDiskNumberStart(uint Value)
		{
			if (Value < Convert.ToUInt32(65535))
			{
				FCentralFileHeader.DiskNumberStart = Convert.ToUInt32(Value);
				if (FCentralFileHeader.Extensions.Zip64Info != null)
				{
					FCentralFileHeader.Extensions.Zip64Info.DiskStart = Value;
				}
			}
			else
			{
				FCentralFileHeader.DiskNumberStart = Convert.ToUInt32(65535);
				FCentralFileHeader.Extensions.AddExtension(Convert.ToUInt16(1));
				FCentralFileHeader.Extensions.Zip64Info.DiskStart = Value;
			}
		}
		
		/// <summary>
		/// Raw comment bytes of the central header; no text decoding happens here.
		/// </summary>
		protected internal byte[] GetComment()
		{
			byte[] Result = FCentralFileHeader.Comment;
			return Result;
		}
		
		protected internal void  SetComment(byte[] Value)
		{
			FCentralFileHeader.Comment = Value;
		}
		
		/// <summary>
		/// A value of 4294967295 in the 32-bit field means the real size is in the same header's
		/// Zip64 extension. Without that extension, the marker value itself is returned.
		/// </summary>
		protected internal override ulong GetCompressedSize()
		{
			ulong Result;
			if (FLocalHeaderLoaded && (!FCentralHeaderLoaded))
			{
				Result = Convert.ToUInt64(FLocalFileHeader.CompressedSize);
				if (Result == Convert.ToUInt64(4294967295L) && FLocalFileHeader.Extensions.Zip64Info != null)
				{
					Result = FLocalFileHeader.Extensions.Zip64Info.CompressedSize;
				}
			}
			else
			{
				Result = Convert.ToUInt64(FCentralFileHeader.CompressedSize);
				if (Result == Convert.ToUInt64(4294967295L) && FCentralFileHeader.Extensions.Zip64Info != null)
				{
					Result = FCentralFileHeader.Extensions.Zip64Info.CompressedSize;
				}
			}
			return Result;
		}
		
		/// <summary>
		/// The 32-bit fields are used only when both this value and the current FileSize are below
		/// 4294967295. Otherwise both headers get the marker plus a Zip64 extension holding the
		/// value.
		/// </summary>
		protected internal override void  SetCompressedSize(ulong Value)
		{
			object _this = this;
			if (Value < Convert.ToUInt64(4294967295L) && ((TElZipArchiveDirectoryEntry) _this).FileSize < Convert.ToUInt64(4294967295L))
			{
				FLocalFileHeader.CompressedSize = Convert.ToUInt32(Value);
				FCentralFileHeader.CompressedSize = Convert.ToUInt32(Value);
				if (FLocalFileHeader.Extensions.Zip64Info != null)
				{
					FLocalFileHeader.Extensions.Zip64Info.CompressedSize = Value;
				}
				if (FCentralFileHeader.Extensions.Zip64Info != null)
				{
					FCentralFileHeader.Extensions.Zip64Info.CompressedSize = Value;
				}
			}
			else
			{
				FLocalFileHeader.CompressedSize = Convert.ToUInt32(4294967295L);
				FLocalFileHeader.Extensions.AddExtension(Convert.ToUInt16(1));
				FLocalFileHeader.Extensions.Zip64Info.CompressedSize = Convert.ToUInt64(Value);
				FCentralFileHeader.CompressedSize = Convert.ToUInt32(4294967295L);
				FCentralFileHeader.Extensions.AddExtension(Convert.ToUInt16(1));
				FCentralFileHeader.Extensions.Zip64Info.CompressedSize = Convert.ToUInt64(Value);
			}
		}
		
		/// <summary>
		/// Creation time exists only for Unix entries that have it flagged as available; all others
		/// get EmptyDateTime.
		/// </summary>
		protected internal override DateTime GetFileDateCreated()
		{
			object _this = this;
			DateTime Result = SBUtils.__Global.EmptyDateTime();
			if (((TElZipArchiveDirectoryEntry) _this).FileAttributesCompatibility == Convert.ToUInt32(TSBZipAttributesCompatibility.acUnix) && ((TElZipArchiveDirectoryEntry) _this).UnixAttributes.CreateTimeAvailable)
			{
				Result = ((TElZipArchiveDirectoryEntry) _this).UnixAttributes.CreateTime;
			}
			return Result;
		}
		
		/// <summary>
		/// Ignored for non-Unix entries, so the value is not kept for them.
		/// </summary>
		protected internal override void  SetFileDateCreated(DateTime Value)
		{
			object _this = this;
			if (((TElZipArchiveDirectoryEntry) _this).FileAttributesCompatibility == Convert.ToUInt32(TSBZipAttributesCompatibility.acUnix))
			{
				((TElZipArchiveDirectoryEntry) _this).UnixAttributes.CreateTime = Value;
			}
		}
		
		/// <summary>
		/// Starts from the DOS ModTime and uses the Unix modify time instead for Unix entries that
		/// have it available.
		/// </summary>
		protected internal override DateTime GetFileDateModified()
		{
			object _this = this;
			DateTime Result = ((TElZipArchiveDirectoryEntry) _this).Attributes.ModTime;
			if (((TElZipArchiveDirectoryEntry) _this).FileAttributesCompatibility == Convert.ToUInt32(TSBZipAttributesCompatibility.acUnix) && ((TElZipArchiveDirectoryEntry) _this).UnixAttributes.ModifyTimeAvailable)
			{
				Result = ((TElZipArchiveDirectoryEntry) _this).UnixAttributes.ModifyTime;
			}
			return Result;
		}
		
		/// <summary>
		/// Always sets the DOS time, and for Unix entries the Unix time as well, so both views
		/// agree.
		/// </summary>
		protected internal override void  SetFileDateModified(DateTime Value)
		{
			object _this = this;
			((TElZipArchiveDirectoryEntry) _this).Attributes.ModTime = Value;
			if (((TElZipArchiveDirectoryEntry) _this).FileAttributesCompatibility == Convert.ToUInt32(TSBZipAttributesCompatibility.acUnix))
			{
				((TElZipArchiveDirectoryEntry) _this).UnixAttributes.ModifyTime = Value;
			}
		}
		
		protected internal override DateTime GetFileDateAccessed()
		{
			object _this = this;
			DateTime Result = SBUtils.__Global.EmptyDateTime();
			if (((TElZipArchiveDirectoryEntry) _this).FileAttributesCompatibility == Convert.ToUInt32(TSBZipAttributesCompatibility.acUnix) && ((TElZipArchiveDirectoryEntry) _this).UnixAttributes.AccessTimeAvailable)
			{
				Result = ((TElZipArchiveDirectoryEntry) _this).UnixAttributes.AccessTime;
			}
			return Result;
		}
		
		protected internal override void  SetFileDateAccessed(DateTime Value)
		{
			object _this = this;
			if (((TElZipArchiveDirectoryEntry) _this).FileAttributesCompatibility == Convert.ToUInt32(TSBZipAttributesCompatibility.acUnix))
			{
				((TElZipArchiveDirectoryEntry) _this).UnixAttributes.AccessTime = Value;
			}
		}
		
		/// <summary>
		/// Only the last path component; the full archive path is in FFileName.
		/// </summary>
		protected internal override string GetFileName()
		{
			string Result = FFileNameLastComponent;
			return Result;
		}
		
		/// <summary>
		/// Renames the entry inside its parent; if the trimmed name is already a key there, the
		/// call returns and nothing changes. The old keys are removed before FFileNameLastComponent
		/// is replaced, because they are looked up by the old name. The new name is then registered
		/// in both dictionaries, lowercased in the case-insensitive one, and FFileName is rebuilt
		/// from the parent's Path.
		/// </summary>
		protected internal override void  SetFileName(string Value)
		{
			object _this = this;
			string NewName = SBStrUtils.__Global.PathTrim(Value);
			
			// Renaming an entry to its current name also meets this check and returns early.
			if (((TElZipArchiveDirectoryEntry) _this).Parent != null && ((TElZipArchiveDirectoryEntry) _this).Parent.FEntriesDict.ContainsKey(NewName))
				return ;
			
			if (((TElZipArchiveDirectoryEntry) _this).Parent != null && FFileNameLastComponent != null && FFileNameLastComponent.Length > 0)
			{
				((TElZipArchiveDirectoryEntry) _this).Parent.FEntriesDict.Remove(FFileNameLastComponent);
				((TElZipArchiveDirectoryEntry) _this).Parent.FEntriesDictNoCase.Remove(SBStrUtils.__Global.StringToLower(FFileNameLastComponent));
			}
			
			FFileNameLastComponent = NewName;
			
			if (((TElZipArchiveDirectoryEntry) _this).Parent != null && FFileNameLastComponent != null && FFileNameLastComponent.Length > 0)
			{
				((TElZipArchiveDirectoryEntry) _this).Parent.FEntriesDict.SetItem(FFileNameLastComponent, this);
				((TElZipArchiveDirectoryEntry) _this).Parent.FEntriesDictNoCase.SetItem(SBStrUtils.__Global.StringToLower(FFileNameLastComponent), this);
			}
			
			string NewFN;
			if (((TElZipArchiveDirectoryEntry) _this).Parent != null)
			{
				NewFN = SBStrUtils.__Global.ZipPathReverseSlashes(SBStrUtils.__Global.PathConcatenate(((TElZipArchiveDirectoryEntry) _this).Parent.Path, FFileNameLastComponent));
			}
			else
			{
				NewFN = FFileNameLastComponent;
			}
			// The trailing '/' depends on IsDirectory at this moment. Setting IsDirectory later
			// goes through RefreshFileName to add or drop it.
			if (((TElZipArchiveDirectoryEntry) _this).IsDirectory)
			{
				NewFN += "/";
			}
			FFileName = NewFN;
		}
		
		/// <summary>
		/// Same marker rule as GetCompressedSize, applied to the uncompressed size.
		/// </summary>
		protected internal override ulong GetFileSize()
		{
			ulong Result;
			if (FLocalHeaderLoaded && (!FCentralHeaderLoaded))
			{
				Result = Convert.ToUInt64(FLocalFileHeader.OriginalSize);
				if (Result == Convert.ToUInt64(4294967295L) && FLocalFileHeader.Extensions.Zip64Info != null)
				{
					Result = FLocalFileHeader.Extensions.Zip64Info.OriginalSize;
				}
			}
			else
			{
				Result = Convert.ToUInt64(FCentralFileHeader.OriginalSize);
				if (Result == Convert.ToUInt64(4294967295L) && FCentralFileHeader.Extensions.Zip64Info != null)
				{
					Result = FCentralFileHeader.Extensions.Zip64Info.OriginalSize;
				}
			}
			return Result;
		}

		/// <summary>
		/// Sizes below 4294967295 go into the 32-bit fields of both headers and are mirrored into
		/// any existing Zip64 extensions.
		/// </summary>
		protected internal override void  SetFileSize(ulong Value)
		{
			if (Value < Convert.ToUInt64(4294967295L))
			{
				FLocalFileHeader.OriginalSize = Convert.ToUInt32(Value);
				FCentralFileHeader.OriginalSize = Convert.ToUInt32(Value);
				if (FLocalFileHeader.Extensions.Zip64Info != null)
				{
					FLocalFileHeader.Extensions.Zip64Info.OriginalSize = Value;
				}
				if (FCentralFileHeader.Extensions.Zip64Info != null)
				{
					FCentralFileHeader.Extensions.Zip64Info.OriginalSize = Value;
				}
			}
			else
			{
				// The Zip64 file size is written before the compressed size is set again, so
				// SetCompressedSize sees FileSize at or above 4294967295 and moves the compressed
				// size into Zip64 as well. For example, a 6,000,000,000-byte file with a
				// compressed size of 1,000 ends with both compressed-size fields at 4294967295 and
				// 1,000 in the extension.
				FLocalFileHeader.OriginalSize = Convert.ToUInt32(4294967295L);
				FLocalFileHeader.Extensions.AddExtension(Convert.ToUInt16(1));
				FLocalFileHeader.Extensions.Zip64Info.OriginalSize = Convert.ToUInt64(Value);
				FCentralFileHeader.OriginalSize = Convert.ToUInt32(4294967295L);
				FCentralFileHeader.Extensions.AddExtension(Convert.ToUInt16(1));
				FCentralFileHeader.Extensions.Zip64Info.OriginalSize = Convert.ToUInt64(Value);

                // SetCompressedSize to enforce the setting of zip64 for the compressed size.
                SetCompressedSize(GetCompressedSize());
			}
		}

        protected internal override bool GetIsDirectory()
		{
			bool Result = FIsDirectory;
			return Result;
		}
		
		/// <summary>
		/// Setting the current value does nothing. On a change, FIsDirectory must be updated before
		/// RefreshFileName, because that method reads IsDirectory to decide on the trailing '/'.
		/// The last component is kept, and the new state is copied into the DOS directory bit.
		/// </summary>
		protected internal override void  SetIsDirectory(bool Value)
		{
			object _this = this;
			if (Value != ((TElZipArchiveDirectoryEntry) _this).IsDirectory)
			{
				string OldName = ((TElZipArchiveDirectoryEntry) _this).FileName;
				FIsDirectory = Value;
				((TElZipArchiveDirectoryEntry) _this).RefreshFileName(OldName);
				FAttributes.Directory = Value;
			}
		}
		
		/// <summary>
		/// True when the method field of the selected header holds the WinZip AES marker.
		/// </summary>
		protected internal bool GetWinZipEncryption()
		{
			bool Result;
			if (FLocalHeaderLoaded && (!FCentralHeaderLoaded))
			{
				Result = (FLocalFileHeader.CompressionMethod == Convert.ToUInt32(BaseConstants.zcWinZipAES));
			}
			else
			{
				Result = (FCentralFileHeader.CompressionMethod == Convert.ToUInt32(BaseConstants.zcWinZipAES));
			}
			return Result;
		}
		
		/// <summary>
		/// Enabling stores the current method in a new WinZip extension and writes the AES marker
		/// into the method field. Disabling reads the method back from the extension before
		/// removing it, so that order must stay. Each header keeps its own stored method.
		/// </summary>
		protected internal void  SetWinZipEncryption(bool Value)
		{
			object _this = this;
			// No need to update anything
			if (Value == ((TElZipArchiveDirectoryEntry) _this).WinZipEncryption)
				return ;
			
			// Set compression method to AES & update values
			if (Value)
			{
				// AddExtension must come before WinZipAesInfo is read, and the method must be
				// saved before the marker overwrites it.
				FLocalFileHeader.Extensions.AddExtension(Convert.ToUInt16(BaseConstants.SIGNATURE_ZE_WINZIP));
				FLocalFileHeader.Extensions.WinZipAesInfo.ActualCompressionMethod = FLocalFileHeader.CompressionMethod;
				FLocalFileHeader.CompressionMethod = Convert.ToUInt32(BaseConstants.zcWinZipAES);
				FCentralFileHeader.Extensions.AddExtension(Convert.ToUInt16(BaseConstants.SIGNATURE_ZE_WINZIP));
				FCentralFileHeader.Extensions.WinZipAesInfo.ActualCompressionMethod = FCentralFileHeader.CompressionMethod;
				FCentralFileHeader.CompressionMethod = Convert.ToUInt32(BaseConstants.zcWinZipAES);
			}
			else
			{
				FLocalFileHeader.CompressionMethod = Convert.ToUInt32(FLocalFileHeader.Extensions.WinZipAesInfo.ActualCompressionMethod);
				FLocalFileHeader.Extensions.RemoveExtensionByType(Convert.ToUInt16(BaseConstants.SIGNATURE_ZE_WINZIP), -1);
				FCentralFileHeader.CompressionMethod = Convert.ToUInt32(FCentralFileHeader.Extensions.WinZipAesInfo.ActualCompressionMethod);
				FCentralFileHeader.Extensions.RemoveExtensionByType(Convert.ToUInt16(BaseConstants.SIGNATURE_ZE_WINZIP), -1);
			}
		}
		
		protected internal uint GetWinZipEncryptionVersion()
		{
			object _this = this;
			uint Result = 0;
			if (((TElZipArchiveDirectoryEntry) _this).WinZipEncryption)
			{
				if (FLocalHeaderLoaded && (!FCentralHeaderLoaded))
				{
					if (FLocalFileHeader.Extensions.WinZipAesInfo != null)
					{
						Result = Convert.ToUInt32(FLocalFileHeader.Extensions.WinZipAesInfo.Version);
					}
				}
				else
				{
					if (FCentralFileHeader.Extensions.WinZipAesInfo != null)
					{
						Result = Convert.ToUInt32(FCentralFileHeader.Extensions.WinZipAesInfo.Version);
					}
				}
			}
			return Result;
		}
		
		/// <summary>
		/// Only versions 1 and 2 are accepted; any other value throws. For entries that are not
		/// WinZip AES the call does nothing.
		/// </summary>
		protected internal void  SetWinZipEncryptionVersion(uint Value)
		{
			object _this = this;
			if (((TElZipArchiveDirectoryEntry) _this).WinZipEncryption)
			{
				if (Value == 1 || Value == 2)
				{
					FLocalFileHeader.Extensions.WinZipAesInfo.Version = Value;
					FCentralFileHeader.Extensions.WinZipAesInfo.Version = Value;
				}
				else
				{
					throw new EElZipFatalError(124931, "Invalid property value");
				}
			}
		}
		
		/// <summary>
		/// Translates the stored strength code to bits: 1 gives 128, 2 gives 192 and 3 gives 256.
		/// Other stored codes are returned unchanged, and 0 is returned for entries that are not
		/// WinZip AES or that lack the extension.
		/// </summary>
		protected internal uint GetWinZipAesKeySize()
		{
			object _this = this;
			uint Result = 0;
			if (((TElZipArchiveDirectoryEntry) _this).WinZipEncryption)
			{
				if (((TElZipArchiveDirectoryEntry) _this).LocalHeaderLoaded && (!FCentralHeaderLoaded))
				{
					if (FLocalFileHeader.Extensions.WinZipAesInfo != null)
					{
						Result = Convert.ToUInt32(FLocalFileHeader.Extensions.WinZipAesInfo.KeyStrength);
					}
				}
				else
				{
					if (FCentralFileHeader.Extensions.WinZipAesInfo != null)
					{
						Result = Convert.ToUInt32(FCentralFileHeader.Extensions.WinZipAesInfo.KeyStrength);
					}
				}
				
				if (Result == 1)
				{
					Result = Convert.ToUInt32(128);
				}
				else if (Result == 2)
				{
					Result = Convert.ToUInt32(192);
				}
				else if (Result == 3)
				{
					Result = Convert.ToUInt32(256);
				}
			}
			return Result;
		}
		
		/// <summary>
		/// Inverse mapping: only 128, 192 and 256 are accepted, and other values throw. For entries
		/// that are not WinZip AES the call does nothing.
		/// </summary>
		protected internal void  SetWinZipAesKeySize(uint Value)
		{
			object _this = this;
			if (((TElZipArchiveDirectoryEntry) _this).WinZipEncryption)
			{
				uint NormValue;
				if (Value == 128)
				{
					NormValue = 1;
				}
				else if (Value == 192)
				{
					NormValue = 2;
				}
				else if (Value == 256)
				{
					NormValue = 3;
				}
				else
				{
					throw new EElZipFatalError(124931, "Invalid property value");
				}
				FLocalFileHeader.Extensions.WinZipAesInfo.KeyStrength = Convert.ToByte(NormValue);
				FCentralFileHeader.Extensions.WinZipAesInfo.KeyStrength = Convert.ToByte(NormValue);
			}
		}
		
		/// <summary>
		/// Rebuilds both name fields like SetFileName, but never touches the parent's dictionaries
		/// or checks for duplicates. SetIsDirectory calls it with the unchanged last component.
		/// </summary>
		protected internal void  RefreshFileName(string Value)
		{
			object _this = this;
			// Direct name change of entry isn't allowed
			// Change file name with aspect of directory link - used internally
			FFileNameLastComponent = SBStrUtils.__Global.PathTrim(Value);
			string NewFN;
			if (((TElZipArchiveDirectoryEntry) _this).Parent != null)
			{
				NewFN = SBStrUtils.__Global.ZipPathReverseSlashes(SBStrUtils.__Global.PathConcatenate(((TElZipArchiveDirectoryEntry) _this).Parent.Path, FFileNameLastComponent));
			}
			else
			{
				NewFN = FFileNameLastComponent;
			}
			if (((TElZipArchiveDirectoryEntry) _this).IsDirectory)
			{
				NewFN += "/";
			}
			FFileName = NewFN;
		}
		
		// ========================================================================
		// Returns the number of signatures of the entry
		// ========================================================================
		protected internal int GetSignatureCount()
		{
			int Result = FSignatures.Count;
			return Result;
		}
		
		// ========================================================================
		// Returns True if the entry is signed
		// ========================================================================
		protected internal bool GetSigned()
		{
			bool Result = FSignatures.Count > 0;
			return Result;
		}

	/// <summary>
	/// FParent as this class; null for a root entry or for a parent of another type.
	/// </summary>
	protected internal TElZipArchiveDirectoryEntry GetParent()
	{
		TElZipArchiveDirectoryEntry Result = FParent as TElZipArchiveDirectoryEntry;
		return Result;
	}
	
	/// <summary>
	/// Child by position from the base list; the as-cast gives null for a child of another type.
	/// </summary>
	protected internal TElZipArchiveDirectoryEntry GetEntries(int Index)
	{
		object _this = this;
		TElZipArchiveDirectoryEntry Result = ((TElZipArchiveDirectoryEntry) _this).InternalGetEntries(Index) as TElZipArchiveDirectoryEntry;
		return Result;
	}

	/// <summary>
	/// Out-of-range indexes return null instead of throwing.
	/// </summary>
	protected internal TElZipStrongEncryptionSignatureInfo GetSignature(int Index)
	{
		TElZipStrongEncryptionSignatureInfo Result;
	  if ((Index >= 0) && (Index < FSignatures.Count))
		{
	    Result = FSignatures[Index] as TElZipStrongEncryptionSignatureInfo;
		}
	  else
		{
			Result = null;
		}
	  return Result;
	}
	
	/// <summary>
	/// Passes a null owner, which cannot pass the TElZipReader check in the chained constructor.
	/// </summary>
	public TElZipArchiveDirectoryEntry() : this(null)
	{
	}

		/// <summary>
		/// Only TElZipReader owners are accepted; the members above cast FOwner to that type. The
		/// constructor creates the header, attribute, signature and dictionary objects, leaves both
		/// streams null and starts with no header loaded.
		/// </summary>
		public TElZipArchiveDirectoryEntry(TElBaseArchive Owner) : base(Owner)
		{
			object _this = this;
			if (!(Owner is TElZipReader))
			{
				throw new EElZipFatalError(124929, "Invalid class owner");
			}
			else
			{
				FSignatures = new TSBDisposableObjectList();
				FAttributes = new TElZipDosFileAttributes();
				FUnixAttributes = new TElZipUnixFileAttributes();
				FExtractionPath = "";
				FExtractionStream = null;
				FInputPath = "";
				FInputStream = null;
				FFreeInputStream = false;
				FInputData = SBUtils.__Global.EmptyArray<byte>();
				FLocalFileHeader = new SBZipEntities.TElZipLocalFileHeader();
				FCentralFileHeader = new SBZipEntities.TElZipCentralFileHeader();
				FLocalHeaderLoaded = false;
				FCentralHeaderLoaded = false;
				FStrongEncryptionInfoLoaded = false;
				FStrongEncryptionInfo = new TElZipStrongEncryptionInfo();
				FProcess = true;
				FAlreadyCompressed = false;
				FFileName = "";
				FFileNameLastComponent = "";
				// Child lookup dictionaries, one for exact names and one for lowercased names.
				FEntriesDict = new SBDictionary.TElDictionary();
				FEntriesDictNoCase = new SBDictionary.TElDictionary();
				((TElZipArchiveDirectoryEntry) _this).VersionToExtract = Convert.ToUInt32(10);
				((TElZipArchiveDirectoryEntry) _this).VersionMadeBy = Convert.ToUInt32(20); // Equal only to 2.0.
			}
		}
		
		/// <summary>
		/// Frees the children (with owner notifications) and the signatures first, then every owned
		/// helper object and both dictionaries. The streams are only dereferenced here, not closed.
		/// </summary>
		public override void  Destroy()
		{
			object _this = this;
			((TElZipArchiveDirectoryEntry) _this).ClearEntries();
			((TElZipArchiveDirectoryEntry) _this).ClearSignatures();
			object tempRefFAttributes = FAttributes;
			SBUtils.__Global.FreeAndNil(ref tempRefFAttributes);
			FAttributes = (TElZipDosFileAttributes) tempRefFAttributes;
			object tempRefFUnixAttributes = FUnixAttributes;
			SBUtils.__Global.FreeAndNil(ref tempRefFUnixAttributes);
			FUnixAttributes = (TElZipUnixFileAttributes) tempRefFUnixAttributes;
			object tempRefFCentralFileHeader = FCentralFileHeader;
			SBUtils.__Global.FreeAndNil(ref tempRefFCentralFileHeader);
			FCentralFileHeader = (TElZipCentralFileHeader) tempRefFCentralFileHeader;
			object tempRefFLocalFileHeader = FLocalFileHeader;
			SBUtils.__Global.FreeAndNil(ref tempRefFLocalFileHeader);
			FLocalFileHeader = (TElZipLocalFileHeader) tempRefFLocalFileHeader;
			object tempRefFStrongEncryptionInfo = FStrongEncryptionInfo;
			SBUtils.__Global.FreeAndNil(ref tempRefFStrongEncryptionInfo);
			FStrongEncryptionInfo = (TElZipStrongEncryptionInfo) tempRefFStrongEncryptionInfo;
			object tempRefFEntriesDict = FEntriesDict;
			SBUtils.__Global.FreeAndNil(ref tempRefFEntriesDict);
			FEntriesDict = (TElDictionary) tempRefFEntriesDict;
			object tempRefFEntriesDictNoCase = FEntriesDictNoCase;
			SBUtils.__Global.FreeAndNil(ref tempRefFEntriesDictNoCase);
			FEntriesDictNoCase = (TElDictionary) tempRefFEntriesDictNoCase;
			object tempRefFSignatures = FSignatures;
			SBUtils.__Global.FreeAndNil(ref tempRefFSignatures);
			FSignatures = (TSBDisposableObjectList) tempRefFSignatures;
			SBUtils.__Global.ReleaseString(ref FExtractionPath);
			SBUtils.__Global.ReleaseString(ref FInputPath);
			SBUtils.__Global.ReleaseString(ref FFileName);
			SBUtils.__Global.ReleaseString(ref FFileNameLastComponent);
			FExtractionStream = null;
			FInputStream = null;
			SBUtils.__Global.ReleaseArray<byte>(ref FInputData);
			base.Destroy();
		}
		
		// ========================================================================
		// Clears the entry
		// ========================================================================
		public void  Clear()
		{
			// Unlike Destroy, keeps the headers, attributes and name; only the signatures and
			// child entries are freed.
			object _this = this;
			// Clear signatures
			((TElZipArchiveDirectoryEntry) _this).ClearSignatures();
			// Clear subentries
			((TElZipArchiveDirectoryEntry) _this).ClearEntries();
		}

		// ========================================================================
		// Parses the path, creates non-existing directory entries, returns created entry. Only when called on directory entries
		// ========================================================================
        public TElZipArchiveDirectoryEntry  AddEntry(string APath)
		{
			TElZipArchiveDirectoryEntry Result = default(TElZipArchiveDirectoryEntry);
			object _this = this;

			TElZipArchiveDirectoryEntry NewEntry;
			TElZipArchiveDirectoryEntry LocDir;
			
			string LocStr;
			// Only directories take children; a file entry returns null.
			if (!((TElZipArchiveDirectoryEntry) _this).IsDirectory)
			{
				Result = null;
				return Result;
			}
			
			// This optimization is realized on top level
			LocDir = ((TElZipArchiveDirectoryEntry) _this).EntryWithPath(APath);
			// An entry already at that path is returned as is, so repeated calls create no
			// duplicates.
			if (LocDir != null)
			{
				return LocDir;
			}

			// When no first component is split off, the path is a single name and the leaf is
			// created here. Otherwise the first component is found or created as a directory and
			// the rest of the path is passed to it. For example, "a/b/c.txt" on the root reuses or
			// creates "a", then "b", then creates "c.txt".
			LocStr = SBStrUtils.__Global.ZipPathFirstComponent(APath);
			
			//Check whether we have to add this entry
			if (LocStr == null || LocStr.Length == 0)
			{
				NewEntry = new TElZipArchiveDirectoryEntry(FOwner);
				// FParent is set before FileName, so SetFileName registers the name in this
				// directory's dictionaries and builds the full path from the parent's Path.
				// IsDirectory is set afterwards, so its setter appends the trailing '/'.
				NewEntry.FParent = this;
				NewEntry.FileName = APath;
				if (SBStrUtils.__Global.PathIsDirectory(APath))
				{
					NewEntry.IsDirectory = true;
				}
				((TElZipArchiveDirectoryEntry) _this).AddEntry(NewEntry);
				((TElZipReader) FOwner).DoEntryAdded(NewEntry);
				Result = NewEntry;
			}
			else 
			{
				LocDir = ((TElZipArchiveDirectoryEntry) _this).EntryWithName(LocStr);
				//Add directory if no such, otherwise use existing 
				if (LocDir == null)
				{
					LocDir = new TElZipArchiveDirectoryEntry(FOwner);
					LocDir.FParent = this;
					// Intermediate directories get only the first component as their name and are
					// marked as directories, so their FFileName ends with '/'.
					LocDir.FileName = LocStr;
					LocDir.IsDirectory = true;
					((TElZipArchiveDirectoryEntry) _this).AddEntry(LocDir);
					((TElZipReader) FOwner).DoEntryAdded(LocDir);
				}
				// The recursion continues in that child with the first component removed.
				Result = LocDir.AddEntry(SBStrUtils.__Global.PathCutFirstComponent(APath));
			}
			SBUtils.__Global.ReleaseString(ref LocStr);
			return Result;
		}
		
       /// <summary>
       /// Like AddEntry, but the whole path becomes one child name and no intermediate directories
       /// are created. A child already at that path is still returned first.
       /// </summary>
       public TElZipArchiveDirectoryEntry  AddUnparsedEntry(string APath)
        {
            TElZipArchiveDirectoryEntry Result;
            object _this = this;
            if (!((TElZipArchiveDirectoryEntry) _this).IsDirectory)
            {
                Result = null;
                return Result;
            }

            // This optimization is realized on top level
            Result = ((TElZipArchiveDirectoryEntry) _this).EntryWithPath(APath);
            if (Result != null)
            {
                return Result;
            }

            Result = new TElZipArchiveDirectoryEntry(FOwner);
            Result.FParent = this;
            Result.FileName = APath;
            if (SBStrUtils.__Global.PathIsDirectory(APath))
            {
                Result.IsDirectory = true;
            }
            ((TElZipArchiveDirectoryEntry) _this).AddEntry(Result);
            ((TElZipReader) FOwner).DoEntryAdded(Result);
            return Result;
        }

        // ========================================================================
		// Parses the path, creates directory entries, returns created entry
		// ========================================================================
		public TElZipArchiveDirectoryEntry  AddNewEntry(string APath)
		{
			// Same descent as AddEntry but without the initial EntryWithPath lookup, so a new leaf
			// is created even when an entry with that path exists. Intermediate directories are
			// still reused.
			TElZipArchiveDirectoryEntry Result = default(TElZipArchiveDirectoryEntry);
			object _this = this;

			TElZipArchiveDirectoryEntry NewEntry;
			TElZipArchiveDirectoryEntry LocDir;
			string LocStr;

			if (!((TElZipArchiveDirectoryEntry) _this).IsDirectory)
			{
				Result = null;
				return Result;
			}

			LocStr = SBStrUtils.__Global.ZipPathFirstComponent(APath);
			
			//Check whether we have to add this entry
			if (LocStr == null || LocStr.Length == 0)
			{
				NewEntry = new TElZipArchiveDirectoryEntry(FOwner);
				NewEntry.FParent = this;
				NewEntry.FileName = APath;
				if (SBStrUtils.__Global.PathIsDirectory(APath))
				{
					NewEntry.IsDirectory = true;
				}
				((TElZipArchiveDirectoryEntry) _this).AddEntry(NewEntry);
				((TElZipReader) FOwner).DoEntryAdded(NewEntry);
				Result = NewEntry;
			}
			else 
			{
				LocDir = ((TElZipArchiveDirectoryEntry) _this).EntryWithName(LocStr);
				//Add directory if no such, otherwise use existing 
				if (LocDir == null)
				{
					LocDir = new TElZipArchiveDirectoryEntry(FOwner);
					LocDir.FParent = this;
					LocDir.FileName = LocStr;
					LocDir.IsDirectory = true;
					((TElZipArchiveDirectoryEntry) _this).AddEntry(LocDir);
					((TElZipReader) FOwner).DoEntryAdded(LocDir);
				}
				Result = LocDir.AddNewEntry(SBStrUtils.__Global.PathCutFirstComponent(APath));
			}
			SBUtils.__Global.ReleaseString(ref LocStr);
			return Result;
		}
		
		// ========================================================================
		// Removes entry from current entryes. Only when called on directory entries
		// ========================================================================
		public bool  RemoveEntry(TElZipArchiveDirectoryEntry Entry)
		{
			// Frees the entry's descendants first, notifies the owner, then removes both
			// dictionary keys. FileName is the last component, the same key SetFileName used. The
			// result comes from InternalRemoveEntry.
			object _this = this;
			Entry.ClearEntries();
			((TElZipReader) FOwner).DoEntryRemoved(Entry);
			FEntriesDict.Remove(Entry.FileName);
			FEntriesDictNoCase.Remove(SBStrUtils.__Global.StringToLower(Entry.FileName));
			bool Result;
			Result = ((TElZipArchiveDirectoryEntry) _this).InternalRemoveEntry(Entry);
			return Result;
		}
		
		// ========================================================================
		// Parses the path, removes entry, return True on success
		// ========================================================================
		public bool  RemoveEntry(string APath)
		{
			object _this = this;
            // Case-sensitive by default.
            bool Result = ((TElZipArchiveDirectoryEntry) _this).RemoveEntry(APath, true);
            return Result;
		}
		
		public bool  RemoveEntry(string APath, bool CaseSensitive)
		{
			// Walks the path like EntryWithPath and removes the last component from the directory
			// that holds it. Returns false when this entry is not a directory or any component is
			// missing.
			bool Result = default(bool);
			object _this = this;
			string LocStr;
			TElZipArchiveDirectoryEntry Entry;
			if (!((TElZipArchiveDirectoryEntry) _this).IsDirectory)
			{
				return Result;
			}
			LocStr = SBStrUtils.__Global.ZipPathFirstComponent(APath);
			//Check whether we have to add this entry
			if (LocStr == null || LocStr.Length == 0)
			{
				// With a single component left, the named child is removed directly using the
				// chosen case sensitivity.
				Entry = ((TElZipArchiveDirectoryEntry) _this).EntryWithName(APath, CaseSensitive);
				if (Entry != null)
				{
                    Result = ((TElZipArchiveDirectoryEntry) _this).RemoveEntry(Entry);
				}
			}
			else 
			{
				Entry = ((TElZipArchiveDirectoryEntry) _this).EntryWithName(LocStr, CaseSensitive);
				if (Entry != null)
				{
                    // The rest of the path is passed to the matching child directory.
                    Result = Entry.RemoveEntry(SBStrUtils.__Global.PathCutFirstComponent(APath), CaseSensitive);
				}
			}
			SBUtils.__Global.ReleaseString(ref LocStr);
			return Result;
		}
		
		// ========================================================================
		// Clears child entries
		// ========================================================================
		public override void  ClearEntries()
		{
			// Depth-first: each child clears its own children, then the owner is notified and the
			// child is freed. The list and both dictionaries are emptied afterwards, so they hold
			// no freed entries once the call returns.
			int I;
			TElZipArchiveDirectoryEntry Entry;
			int stop = FEntries.Count - 1;
			I = 0;
			if (I <= stop)
			{
				stop++;
				do 
				{
					Entry = FEntries[I] as TElZipArchiveDirectoryEntry;
					Entry.ClearEntries();
					((TElZipReader) FOwner).DoEntryRemoved(Entry);
					object tempRefObject = Entry;
					SBUtils.__Global.FreeAndNil(ref tempRefObject);
					Entry = (TElZipArchiveDirectoryEntry) tempRefObject;
					I++;
				}
				while (I != stop);
			}
			FEntries.Clear();
			FEntriesDict.Clear();
			FEntriesDictNoCase.Clear();
		}

		public int RemoveEntries(string Filter)
		{
			int Result = 0;
			return Result;
		}
		// ========================================================================
		// Returns link to temporary local file entry object for the entry with specified name
		// Interface function. Case sensitivity check is used.
		// ========================================================================
		public TElZipArchiveDirectoryEntry  EntryWithName(string AName)
		{
			TElZipArchiveDirectoryEntry Result = default(TElZipArchiveDirectoryEntry);
			object _this = this;
            // Case-sensitive overload.
            Result = ((TElZipArchiveDirectoryEntry) _this).EntryWithName(AName, true);
            return Result;
		}
		// ========================================================================
		// Returns link to temporary local file entry object for the entry with specified name
		// Interface function. Case sensitivity check is used.
		// ========================================================================
		public TElZipArchiveDirectoryEntry  EntryWithName(string AName, bool CaseSensitive)
		{
			// Looks up a direct child only. The name is trimmed, and for a case-insensitive lookup
			// it is lowercased to match the keys of FEntriesDictNoCase. Non-directories and
			// unknown names give null.
			TElZipArchiveDirectoryEntry Result = null;
			object _this = this;
			string LocStr;
			if (!((TElZipArchiveDirectoryEntry) _this).IsDirectory)
			{
				return Result;
			}
			
			//Split path
			LocStr = SBStrUtils.__Global.PathTrim(AName);
			try 
			{
				if (CaseSensitive)
				{
					Result = FEntriesDict.GetItem(LocStr) as TElZipArchiveDirectoryEntry;
				}
				else
				{
					Result = FEntriesDictNoCase.GetItem(SBStrUtils.__Global.StringToLower(LocStr)) as TElZipArchiveDirectoryEntry;
				}
			}
			finally
			{
				SBUtils.__Global.ReleaseString(ref LocStr);
			}
			return Result;
		}

		// ========================================================================
		// Returns link to temporary local file entry object for the entry with specified path
		// ========================================================================
		public TElZipArchiveDirectoryEntry  EntryWithPath(string APath)
		{
			TElZipArchiveDirectoryEntry Result = default(TElZipArchiveDirectoryEntry);
			object _this = this;
            Result = ((TElZipArchiveDirectoryEntry) _this).EntryWithPath(APath, true);
			return Result;
		}
		// ========================================================================
		// Returns link to temporary local file entry object for the entry with specified path
		// with case sensitivity parameter
		// ========================================================================
		public TElZipArchiveDirectoryEntry  EntryWithPath(string APath, bool CaseSensitive)
		{
			// Descends one component per level. If the first component names no child, the whole
			// remaining path is tried as one child name, which finds entries added by
			// AddUnparsedEntry with separators in their names.
			TElZipArchiveDirectoryEntry Result;
			TElZipArchiveDirectoryEntry LocEntry;
			object _this = this;
			
			string LocStr;
			
			if (!((TElZipArchiveDirectoryEntry) _this).IsDirectory)
			{
				Result = null;
				return Result;
			}
			
			//Split path
			LocStr = SBStrUtils.__Global.ZipPathFirstComponent(APath);
			//Check whether we have to add this entry
			if (LocStr == null || LocStr.Length == 0)
			{
				//Parent was filtered before, thus it matches our criteria
				Result = ((TElZipArchiveDirectoryEntry) _this).EntryWithName(APath, CaseSensitive);
			}
			else 
			{
				//Find matching entries and try to pass the checking to them. otherwise use root entry to check with
				LocEntry = ((TElZipArchiveDirectoryEntry) _this).EntryWithName(LocStr, CaseSensitive);
				if (LocEntry == null)
				{
					try 
					{
						// Any exception during this fallback lookup is turned into a null result.
						Result = ((TElZipArchiveDirectoryEntry) _this).EntryWithName(APath, CaseSensitive);
					}
					catch (System.Exception)
					{
						Result = null;
					}
				}
				else 
				{
					// The search continues in the matching child with the first component removed.
					Result = LocEntry.EntryWithPath(SBStrUtils.__Global.PathCutFirstComponent(APath), CaseSensitive);
				}
			}
			SBUtils.__Global.ReleaseString(ref LocStr);
			return Result;
		}
		public bool LocalHeaderLoaded
		{
			get
			{
				return FLocalHeaderLoaded;
			}
		}
		
		public bool CentralHeaderLoaded
		{
			get
			{
				return FCentralHeaderLoaded;
			}
		}
		
		/// <summary>
		/// Writable, so callers can mark strong encryption info as present or absent; this decides
		/// whether UpdateInternalFileData writes the strong encryption header.
		/// </summary>
		public bool StrongEncryptionInfoLoaded
		{
			get
			{
				return FStrongEncryptionInfoLoaded;
			}

			set
			{
				FStrongEncryptionInfoLoaded = value;
			}
		}
		
		public TElZipArchiveDirectoryEntry Parent
		{
			get
			{
				object _this = this;
				TElZipArchiveDirectoryEntry Result = ((TElZipArchiveDirectoryEntry) _this).GetParent();
				return Result;
			}
		}

		//Need this for VB.Net
		[System.Runtime.CompilerServices.IndexerName("Entries")]
		public TElZipArchiveDirectoryEntry this[int Index]
		{
			get
			{
				object _this = this;
				TElZipArchiveDirectoryEntry Result = ((TElZipArchiveDirectoryEntry) _this).GetEntries(Index);
				return Result;
			}
		}

		public string Path
		{
			get
			{
				object _this = this;
				string Result = ((TElZipArchiveDirectoryEntry) _this).GetPath();
				return Result;
			}
		}

		/// <summary>
		/// General-purpose bit flags. Encrypted, StrongEncryption, LocalHeaderMasked and
		/// CompressionLevel are all views of bits in this word.
		/// </summary>
		public uint Flags
		{
			get
			{
				object _this = this;
				uint Result = ((TElZipArchiveDirectoryEntry) _this).GetFlags();
				return Result;
			}

			set
			{
				object _this = this;
				((TElZipArchiveDirectoryEntry) _this).SetFlags(value);
			}
		}
		
		/// <summary>
		/// Reports the real method even for WinZip AES entries, whose header field holds only the
		/// marker.
		/// </summary>
		public uint CompressionMethod
		{
			get
			{
				object _this = this;
				uint Result = ((TElZipArchiveDirectoryEntry) _this).GetCompressionMethod();
				return Result;
			}

			set
			{
				object _this = this;
				((TElZipArchiveDirectoryEntry) _this).SetCompressionMethod(value);
			}
		}
		
		public uint CompressionLevel
		{
			get
			{
				object _this = this;
				uint Result = ((TElZipArchiveDirectoryEntry) _this).GetCompressionLevel();
				return Result;
			}

			set
			{
				object _this = this;
				((TElZipArchiveDirectoryEntry) _this).SetCompressionLevel(value);
			}
		}
		
		public uint CRC32
		{
			get
			{
				object _this = this;
				uint Result = ((TElZipArchiveDirectoryEntry) _this).GetCRC32();
				return Result;
			}

			set
			{
				object _this = this;
				((TElZipArchiveDirectoryEntry) _this).SetCRC32(value);
			}
		}
		
		/// <summary>
		/// Normally computed by AdjustVersionToExtract, so a value set here directly is replaced on
		/// the next UpdateInternalFileData call or CompressionMethod change.
		/// </summary>
		public uint VersionToExtract
		{
			get
			{
				object _this = this;
				uint Result = ((TElZipArchiveDirectoryEntry) _this).GetVersionToExtract();
				return Result;
			}

			set
			{
				object _this = this;
				((TElZipArchiveDirectoryEntry) _this).SetVersionToExtract(value);
			}
		}
		
		public uint VersionMadeBy
		{
			get
			{
				object _this = this;
				uint Result = ((TElZipArchiveDirectoryEntry) _this).GetVersionMadeBy();
				return Result;
			}

			set
			{
				object _this = this;
				((TElZipArchiveDirectoryEntry) _this).SetVersionMadeBy(value);
			}
		}
		
		public byte FileAttributesCompatibility
		{
			get
			{
				object _this = this;
				byte Result = ((TElZipArchiveDirectoryEntry) _this).GetFileAttributesCompatibility();
				return Result;
			}

			set
			{
				object _this = this;
				((TElZipArchiveDirectoryEntry) _this).SetFileAttributesCompatibility(value);
			}
		}
		
		public bool Encrypted
		{
			get
			{
				object _this = this;
				bool Result = ((TElZipArchiveDirectoryEntry) _this).GetEncrypted();
				return Result;
			}

			set
			{
				object _this = this;
				((TElZipArchiveDirectoryEntry) _this).SetEncrypted(value);
			}
		}
		
		public bool Signed
		{
			get
			{
				object _this = this;
				bool Result = ((TElZipArchiveDirectoryEntry) _this).GetSigned();
				return Result;
			}
		}
		
		public bool StrongEncryption
		{
			get
			{
				object _this = this;
				bool Result = ((TElZipArchiveDirectoryEntry) _this).GetStrongEncryption();
				return Result;
			}

			set
			{
				object _this = this;
				((TElZipArchiveDirectoryEntry) _this).SetStrongEncryption(value);
			}
		}

		/// <summary>
		/// WinZipEncryptionVersion and WinZipAesKeySize ignore writes until this is true, because
		/// their setters act only on WinZip AES entries.
		/// </summary>
		public bool WinZipEncryption
		{
			get
			{
				object _this = this;
				bool Result = ((TElZipArchiveDirectoryEntry) _this).GetWinZipEncryption();
				return Result;
			}

			set
			{
				object _this = this;
				((TElZipArchiveDirectoryEntry) _this).SetWinZipEncryption(value);
			}
		}
		
		public uint WinZipEncryptionVersion
		{
			get
			{
				object _this = this;
				uint Result = ((TElZipArchiveDirectoryEntry) _this).GetWinZipEncryptionVersion();
				return Result;
			}

			set
			{
				object _this = this;
				((TElZipArchiveDirectoryEntry) _this).SetWinZipEncryptionVersion(value);
			}
		}

		public uint WinZipAesKeySize
		{
			get
			{
				object _this = this;
				uint Result = ((TElZipArchiveDirectoryEntry) _this).GetWinZipAesKeySize();
				return Result;
			}

			set
			{
				object _this = this;
				((TElZipArchiveDirectoryEntry) _this).SetWinZipAesKeySize(value);
			}
		}
		
		public bool LocalHeaderMasked
		{
			get
			{
				object _this = this;
				bool Result = ((TElZipArchiveDirectoryEntry) _this).GetLocalHeaderMasked();
				return Result;
			}

			set
			{
				object _this = this;
				((TElZipArchiveDirectoryEntry) _this).SetLocalHeaderMasked(value);
			}
		}

		/// <summary>
		/// 64-bit on both sides; the accessors handle the 4294967295 marker and the Zip64
		/// extension.
		/// </summary>
		public ulong LocalHeaderOffset
		{
			get
			{
				object _this = this;
				ulong Result = ((TElZipArchiveDirectoryEntry) _this).GetLocalHeaderOffset();
				return Result;
			}

			set
			{
				object _this = this;
				((TElZipArchiveDirectoryEntry) _this).SetLocalHeaderOffset(value);
			}
		}
		
		public ulong DataOffset
		{
			get
			{
				object _this = this;
				ulong Result = ((TElZipArchiveDirectoryEntry) _this).GetDataOffset();
				return Result;
			}
		}
		
		public uint DiskNumberStart
		{
			get
			{
				object _this = this;
				uint Result = ((TElZipArchiveDirectoryEntry) _this).GetDiskNumberStart();
				return Result;
			}

			set
			{
				object _this = this;
				((TElZipArchiveDirectoryEntry) _this).SetDiskNumberStart(value);
			}
		}
		
		/// <summary>
		/// Always the object created in the constructor; loading copies into it rather than
		/// replacing it.
		/// </summary>
		public TElZipStrongEncryptionInfo StrongEncryptionInfo
		{
			get
			{
				return FStrongEncryptionInfo;
			}
		}
		
		public int SignatureCount
		{
			get
			{
				object _this = this;
				int Result = ((TElZipArchiveDirectoryEntry) _this).GetSignatureCount();
				return Result;
			}
		}

		/// <summary>
		/// Accessor-style method for indexed signatures; out-of-range indexes give null.
		/// </summary>
		[System.Runtime.CompilerServices.SpecialName]
		public TElZipStrongEncryptionSignatureInfo get_Signatures(int Index)
		{
			object _this = this;
			TElZipStrongEncryptionSignatureInfo Result = ((TElZipArchiveDirectoryEntry) _this).GetSignature(Index);
			return Result;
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
		
		// .NET properties
		public TElZipDosFileAttributes Attributes
		{
			// Returns the entry's own attribute object, freed in Destroy. Changes made through it
			// reach the headers on the next UpdateInternalFileData call.
			get
			{
				return FAttributes;
			}
		}
		
		public TElZipUnixFileAttributes UnixAttributes
		{
			get
			{
				return FUnixAttributes;
			}
		}
		
		public byte[] Comment
		{
			get
			{
				object _this = this;
				byte[] Result = ((TElZipArchiveDirectoryEntry) _this).GetComment();
				return Result;
			}

			set
			{
				object _this = this;
				((TElZipArchiveDirectoryEntry) _this).SetComment(value);
			}
		}
		
		/// <summary>
		/// Plain stored value; Destroy releases this string together with InputPath.
		/// </summary>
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
		
		public System.IO.Stream ExtractionStream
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
		
		public string InputPath
		{
			get
			{
				return FInputPath;
			}

			set
			{
				FInputPath = value;
			}
		}
		
		public System.IO.Stream InputStream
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
		
		public byte[] InputData
		{
			get
			{
				return FInputData;
			}

			set
			{
				FInputData = value;
			}
		}
		
		public bool FreeInputStream
		{
			get
			{
				return FFreeInputStream;
			}

			set
			{
				FFreeInputStream = value;
			}
		}
	}
}
