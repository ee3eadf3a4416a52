/*
 * Turns data-storage requests into Dropbox file operations, for reading and writing objects and
 * their separate security-metadata files. Writes decide between a single upload and a chunked
 * upload session. When metadata is not embedded, they then upload or delete a companion metadata
 * file, whose path comes from ConstructMetadataPath according to FMetadataLocation. Most methods
 * test FEmbeddedMetadataMode first, because metadata paths and metadata files exist only when that
 * flag is false. The path helpers also tell listing code which paths are metadata files or
 * metadata folders.
 */
using System;
using System.IO;
using SBDataStorage;
using SBDataStorageUtils;
using SBDropboxDataStorage;
using SBBaseClasses;
using SBDumper;
using SBStrUtils;
using SBStreams;
using SBUtils;

namespace SBDropboxDataStorage
{
	public partial class TElDropboxDataStorage : TElCustomDataStorage
	{
		/// <summary>
		/// Stores or removes the metadata file for an object. Non-empty SecMetadata is uploaded
		/// with overwrite; null or empty SecMetadata deletes the file. A file object's cached
		/// FSecMetadata is kept in step with whichever was done.
		/// </summary>
		protected internal override void DSSetSecMetadata(byte[] SecMetadata, TElCustomDataStorageObject Obj, Object Data)
		{
			if (FEmbeddedMetadataMode)
			{
				throw(new EElDropboxDataStorageError(129027, "Attempt to access metadata files in embedded metadata mode"));
			}
			String Path;
			// The path comes from the file object itself, or from write params only when they
			// identify the object by path. Any other identifier type cannot be mapped to a
			// metadata path, so it is rejected as bad parameters.
			if (Obj is TElDropboxDataStorageFile)
			{
				Path = (Obj as TElDropboxDataStorageFile).PathLower;
			}
			else if ((Data is TElDropboxObjectWriteParams) && (Data as TElDropboxObjectWriteParams).IdentifierType == TSBDropboxDataStorageIdentifierType.ditPath)
			{
				Path = (Data as TElDropboxObjectWriteParams).Identifier;
			}
			else
			{
				throw(new EElDropboxDataStorageError(129030, "Bad parameters"));
			}
			String MetadataPath = this.ConstructMetadataPath(Path);
			// A null array and a zero-length array both count as length 0, so either one takes the
			// delete branch.
			if ((SecMetadata == null ? 0 : SecMetadata.Length) > 0)
			{
				MemoryStream mstream = new MemoryStream();
				try
				{
					SBStreams.__Global.StreamWrite(mstream, SecMetadata);
					// The stream is rewound so that the upload reads from the first byte rather
					// than from the end that StreamWrite left it at.
					SBStreams.__Global.StreamRewind(mstream);
					// The returned entry describes only the metadata file and is not handed to any
					// object, so it is freed at once.
					TElDropboxDataStorageFileSystemObject Entry = this.FilesUpload(MetadataPath, "application/octet-stream", TSBDropboxDataStorageWriteMode.wmOverwrite, "", false, SBUtils.__Global.UTCNow(), true, mstream, null);
					if (Entry != null)
					{
						Object EntryRef = Entry;
						SBUtils.__Global.FreeAndNil(ref EntryRef);
						Entry = (TElDropboxDataStorageFileSystemObject)EntryRef;
					}
				}
				finally
				{
					Object StreamRef = mstream;
					SBUtils.__Global.FreeAndNil(ref StreamRef);
					mstream = (MemoryStream)StreamRef;
				}
				if (Obj is TElDropboxDataStorageFile)
				{
					// Only a file object keeps a cached copy of the metadata; other objects, such
					// as folders, have none to update.
					SBUtils.__Global.ReleaseArray(ref (Obj as TElDropboxDataStorageFile).FSecMetadata);
					(Obj as TElDropboxDataStorageFile).FSecMetadata = SBUtils.__Global.CloneArray(SecMetadata);
				}
			}
			else
			{
				// The delete result is freed without being checked, and the cached copy is emptied
				// whatever the service returned.
				TElDropboxDataStorageFileSystemObject Entry = this.FilesDelete(MetadataPath);
				Object EntryRef = Entry;
				SBUtils.__Global.FreeAndNil(ref EntryRef);
				Entry = (TElDropboxDataStorageFileSystemObject)EntryRef;
				if (Obj is TElDropboxDataStorageFile)
				{
					SBUtils.__Global.SetLength(ref (Obj as TElDropboxDataStorageFile).FSecMetadata, 0);
				}
			}
		}

		/// <summary>
		/// Block-level writes at an offset are not offered by this storage, so every call fails and
		/// callers must write whole objects through DSRawWriteObject.
		/// </summary>
		protected internal override void DSRawWriteBlock(Stream Stream, long Count, long Offset, byte[] SecMetadata, bool OverwriteMetadata, ref long Written, TElCustomDataStorageObject Obj, Object Data, TSBDataStorageProgressFunc ProgressFunc)
		{
			throw(new EElDropboxDataStorageError(129026, "Unsupported operation"));
		}

		/// <summary>
		/// Uploads a whole object and then brings its companion metadata file into line with
		/// SecMetadata. The upload target and its options come from write params when given,
		/// otherwise from an existing file object; with neither, the call fails.
		/// </summary>
		protected internal override void DSRawWriteObject(Stream Stream, long Count, byte[] SecMetadata, TElCustomDataStorageObject Obj, Object Data, TSBDataStorageProgressFunc ProgressFunc)
		{
			if
			(
				SBDumper.__Global.Dumper != null &&
				(SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlNone)
			)
			{
				if (Stream != null)
				{
					SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlTrace, this.InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "DSRawWriteObject", "Stream:");
					SBDumper.__Global.Dumper.WriteBinary(TSBDumperDetailLevel.ddlTrace, this.InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "DSRawWriteObject", Stream);
				}
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "DSRawWriteObject", "Count: " + SBStrUtils.__Global.IntToStr(Count));
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "DSRawWriteObject", "SecMetadata:");
				SBDumper.__Global.Dumper.WriteBinary(TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "DSRawWriteObject", SecMetadata, 0, SecMetadata == null ? 0 : SecMetadata.Length);
			}
			// Embedded mode rejects only non-empty metadata. A plain content write with empty
			// metadata is still allowed there.
			if (FEmbeddedMetadataMode && ((SecMetadata == null ? 0 : SecMetadata.Length) > 0))
			{
				throw(new EElDropboxDataStorageError(129027, "Attempt to access metadata files in embedded metadata mode"));
			}
			String ObjPath;
			String Rev;
			bool AutoRename;
			bool Mute;
			TSBDropboxDataStorageWriteMode WriteMode;
			DateTime ClientModified;
			String ContentType;
			// Write params take precedence over Obj, so a caller can redirect the upload even when
			// it passes a file object.
			TElDropboxObjectWriteParams WriteParams = Data as TElDropboxObjectWriteParams;
			if (WriteParams != null)
			{
				ObjPath = (Data as TElDropboxObjectWriteParams).Identifier;
				Rev = (Data as TElDropboxObjectWriteParams).Rev;
				AutoRename = (Data as TElDropboxObjectWriteParams).AutoRename;
				Mute = (Data as TElDropboxObjectWriteParams).Mute;
				WriteMode = (Data as TElDropboxObjectWriteParams).WriteMode;
				ClientModified = (Data as TElDropboxObjectWriteParams).ClientModified;
				ContentType = (Data as TElDropboxObjectWriteParams).ContentType;
			}
			else if (Obj is TElDropboxDataStorageFile)
			{
				ObjPath = (Obj as TElDropboxDataStorageFile).PathLower;
				Rev = (Obj as TElDropboxDataStorageFile).Revision;
				AutoRename = false;
				Mute = false;
				// A file with a known revision is written in update mode against that revision.
				// With no revision, the storage's Overwrite setting decides between overwrite and
				// add.
				if ((Rev == null ? 0 : Rev.Length) > 0)
				{
					WriteMode = TSBDropboxDataStorageWriteMode.wmUpdate;
				}
				else if (this.Overwrite)
				{
					WriteMode = TSBDropboxDataStorageWriteMode.wmOverwrite;
				}
				else
				{
					WriteMode = TSBDropboxDataStorageWriteMode.wmAdd;
				}
				ClientModified = SBUtils.__Global.UTCNow();
				ContentType = "";
			}
			else
			{
				throw(new EElDropboxDataStorageError(129030, "Bad parameters"));
			}
			if
			(
				SBDumper.__Global.Dumper != null &&
				(SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlNone)
			)
			{
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "DSRawWriteObject", "ObjPath: " + ObjPath);
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "DSRawWriteObject", "Rev: " + Rev);
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "DSRawWriteObject", "AutoRename: " + SBUtils.__Global.SBBoolToStr(AutoRename));
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "DSRawWriteObject", "Mute: " + SBUtils.__Global.SBBoolToStr(Mute));
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "DSRawWriteObject", "WriteMode: " + SBStrUtils.__Global.IntToStr((int)(WriteMode)));
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "DSRawWriteObject", "ClientModified: " + SBUtils.__Global.DateTimeToString(ClientModified));
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "DSRawWriteObject", "ContentType: " + ContentType);
			}
			// An empty or null content type falls back to a generic binary type. The fallback is
			// applied after logging, so the log shows the value the caller gave.
			if ((ContentType == null ? 0 : ContentType.Length) == 0)
			{
				ContentType = "application/octet-stream";
			}
			// A size of -1 means the stream length is unknown, and that always forces a chunked
			// upload.
			long ContentSize = SBDataStorageUtils.__Global.TryGetStreamSize(Stream);
			// Chunking is decided from the full stream size, before Count trims it. For example,
			// with a 10 MB stream, a 1 MB Count and an 8 MB threshold, the upload is still
			// chunked.
			bool Chunked = ContentSize >= this.ChunkedUploadThreshold || ContentSize == -1;
			// Count only shrinks the size used for progress reporting. It never grows it, and a
			// Count of 0 or less leaves the stream size unchanged.
			if (Count > 0 && ContentSize > Count)
			{
				ContentSize = Count;
			}
			this.DSStartOperation(TSBDataStorageOperation.dsoWrite);
			// All upload reads go through this proxy, which receives the expected size and the
			// progress callback.
			Stream ProxyStream = this.CreateProxyStream(Stream, ContentSize, true, ProgressFunc);
			try
			{
				if (Chunked)
				{
					// Offset tracks the bytes already sent. It serves both as the append position
					// and as the final length passed to FilesUploadSessionFinish.
					long Offset = 0;
					String SessionID = this.FilesUploadSessionStart(false, ContentType, null);
					bool Done = false;
					try
					{
						while (true)
						{
							// Each pass opens a window of at most ChunkedUploadChunkSize bytes on
							// the proxy, starting at Offset. For example, 10 MB with 4 MB chunks
							// gives appends at 0, 4 and 8 MB, then an empty window at 10 MB ends
							// the loop.
							Stream Chunk = new TElProxyStream(ProxyStream, Offset, this.ChunkedUploadChunkSize, true);
							try
							{
								this.FilesUploadSessionAppendV2(SessionID, Offset, false, ContentType, Chunk);
								// The loop stops only after an append that read nothing, so the
								// last request sent to the session is an empty one.
								if ((Chunk as TElProxyStream).TotalRead == 0)
								{
									Done = true;
									break;
								}
								Offset += (Chunk as TElProxyStream).TotalRead;
							}
							finally
							{
								Object ChunkRef = Chunk;
								SBUtils.__Global.FreeAndNil(ref ChunkRef);
								Chunk = (Stream)ChunkRef;
							}
						}
					}
					finally
					{
						// The session is finished only when the loop reached the end. If an append
						// throws, Done stays false, no finish request is sent and the exception
						// propagates.
						if (Done)
						{
							TElDropboxDataStorageFileSystemObject Entry = this.FilesUploadSessionFinish(SessionID, Offset, ObjPath, WriteMode, Rev, AutoRename, ClientModified, Mute, ContentType, null, Obj as TElDropboxDataStorageFileSystemObject);
							// When Obj is null, the caller never sees the returned entry, so it is
							// freed here. When Obj is given, it is passed to the call and the
							// entry is not freed.
							if (Obj == null)
							{
								Object EntryRef = Entry;
								SBUtils.__Global.FreeAndNil(ref EntryRef);
								Entry = (TElDropboxDataStorageFileSystemObject)EntryRef;
							}
						}
					}
				}
				else
				{
					// Small streams of known size go up in a single request, with the same options
					// the session path uses.
					TElDropboxDataStorageFileSystemObject Entry = this.FilesUpload(ObjPath, ContentType, WriteMode, Rev, AutoRename, ClientModified, Mute, ProxyStream, Obj as TElDropboxDataStorageFileSystemObject);
					if (Obj == null)
					{
						Object EntryRef = Entry;
						SBUtils.__Global.FreeAndNil(ref EntryRef);
						Entry = (TElDropboxDataStorageFileSystemObject)EntryRef;
					}
				}
			}
			finally
			{
				Object ProxyRef = ProxyStream;
				SBUtils.__Global.FreeAndNil(ref ProxyRef);
				ProxyStream = (Stream)ProxyRef;
			}
			this.DSFinishOperation(TSBDataStorageOperation.dsoWrite);
			// Metadata is synchronised only after the content write succeeded and its operation
			// was finished. Passthrough and embedded modes skip this step entirely.
			if (!PassthroughMode && !FEmbeddedMetadataMode)
			{
				String MetadataPath = this.ConstructMetadataPath(ObjPath);
				// This repeats DSSetSecMetadata's rule, bracketed as a separate write-info
				// operation: non-empty metadata overwrites the metadata file, and empty metadata
				// deletes it.
				if ((SecMetadata == null ? 0 : SecMetadata.Length) > 0)
				{
					this.DSStartOperation(TSBDataStorageOperation.dsoWriteInfo);
					MemoryStream mstream = new MemoryStream();
					try
					{
						SBStreams.__Global.StreamWrite(mstream, SecMetadata);
						SBStreams.__Global.StreamRewind(mstream);
						TElDropboxDataStorageFileSystemObject MetadataEntry = this.FilesUpload(MetadataPath, "application/octet-stream", TSBDropboxDataStorageWriteMode.wmOverwrite, "", false, SBUtils.__Global.UTCNow(), true, mstream, null);
						if (MetadataEntry != null)
						{
							Object EntryRef = MetadataEntry;
							SBUtils.__Global.FreeAndNil(ref EntryRef);
							MetadataEntry = (TElDropboxDataStorageFileSystemObject)EntryRef;
						}
					}
					finally
					{
						Object StreamRef = mstream;
						SBUtils.__Global.FreeAndNil(ref StreamRef);
						mstream = (MemoryStream)StreamRef;
					}
					if (Obj != null)
					{
						SBUtils.__Global.ReleaseArray(ref (Obj as TElDropboxDataStorageFile).FSecMetadata);
						(Obj as TElDropboxDataStorageFile).FSecMetadata = SBUtils.__Global.CloneArray(SecMetadata);
					}
					this.DSFinishOperation(TSBDataStorageOperation.dsoWriteInfo);
				}
				else
				{
					// Writing content with empty metadata removes any metadata file left over from
					// an earlier write of the same path.
					TElDropboxDataStorageFileSystemObject MetadataEntry = this.FilesDelete(MetadataPath);
					Object EntryRef = MetadataEntry;
					SBUtils.__Global.FreeAndNil(ref EntryRef);
					MetadataEntry = (TElDropboxDataStorageFileSystemObject)EntryRef;
					if (Obj != null)
					{
						SBUtils.__Global.SetLength(ref (Obj as TElDropboxDataStorageFile).FSecMetadata, 0);
					}
				}
			}
		}

		/// <summary>
		/// Resolves Data into a storage object. Null data, an empty identifier or the path "/" give
		/// a new root folder without a request to the service; any other identifier is looked up
		/// with FilesGetMetadata.
		/// </summary>
		protected internal override TElCustomDataStorageObject DSAcquireObject(Object Data)
		{
			TElCustomDataStorageObject Result;
			if (Data == null)
			{
				Result = new TElDropboxDataStorageRootFolder(this);
			}
			else if (Data is TElDropboxAcquireParams)
			{
				TElDropboxAcquireParams Params = Data as TElDropboxAcquireParams;
				// The root test on "/" applies only to path identifiers, because an identifier of
				// another type that happens to be "/" must still go to the lookup.
				if
				(
					String.IsNullOrEmpty(Params.Identifier) ||
					(Params.IdentifierType == TSBDropboxDataStorageIdentifierType.ditPath && Params.Identifier.Equals("/"))
				)
				{
					Result = new TElDropboxDataStorageRootFolder(this);
				}
				else
				{
					Result = this.FilesGetMetadata(Params.Identifier, Params.IdentifierType, Params.IncludeMediaInfo, Params.IncludeDeleted, Params.IncludeHasExplicitSharedMembers, null);
				}
			}
			else
			{
				throw(new EElDropboxDataStorageError(129030, "Bad parameters"));
			}
			return Result;
		}

		/// <summary>
		/// Maps an object path to its metadata file path. Examples with extension "md" and dir name
		/// "meta": colocated "/a/b.txt" gives "/a/b.txt.md"; subdir gives "/a/meta/b.txt.md";
		/// metadata dir gives
		/// "/meta/a/b.txt.md". Embedded mode yields an empty string.
		/// </summary>
		protected internal String ConstructMetadataPath(String Path)
		{
			// Dump calls are guarded by the level check, so the log strings are built only when a
			// dumper is active.
			if
			(
				SBDumper.__Global.Dumper != null &&
				(SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlNone)
			)
			{
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "ConstructMetadataPath", "Path: " + Path);
			}
			String Result;
			if (FEmbeddedMetadataMode)
			{
				Result = "";
			}
			else
			{
				switch (FMetadataLocation)
				{
					case TSBDropboxMetadataLocation.dmlColocatedObjects:
					{
						Result = Path;
						// Colocated metadata is attached by suffix to a file name, so a path
						// ending in "/" cannot have one. Unlike the other layouts, this one
						// appends the extension without checking that it is non-empty.
						if (SBStrUtils.__Global.StringEndsWith(Result, "/"))
						{
							throw(new EElDropboxDataStorageError(129062, "Cannot construct metadata path for the directory"));
						}
						Result = Result + "." + FMetadataExtension;
					} break;
					case TSBDropboxMetadataLocation.dmlMetadataSubdir:
					{
						// For a file at the root with no slash, such as "b.txt", the folder part
						// is empty and becomes "/". With dir name "meta", the result starts
						// "/meta/b.txt".
						Result = this.CanonicalizeFolderPath(SBStrUtils.__Global.SBExtractFilePath(Path)) + FMetadataDirName + "/" + SBStrUtils.__Global.SBExtractFileName(Path);
						if ((FMetadataExtension == null ? 0 : FMetadataExtension.Length) > 0)
						{
							Result = Result + "." + FMetadataExtension;
						}
					} break;
					case TSBDropboxMetadataLocation.dmlMetadataDir:
					{
						// A path without a leading slash gets one inserted, so "a/b.txt" and
						// "/a/b.txt" both map under "/meta/a/b.txt".
						Result = "/" + FMetadataDirName;
						if (!SBStrUtils.__Global.StringStartsWith(Path, "/"))
						{
							Result += "/";
						}
						Result += Path;
						if ((FMetadataExtension == null ? 0 : FMetadataExtension.Length) > 0)
						{
							Result = Result + "." + FMetadataExtension;
						}
					} break;
					default:
					{
						throw(new EElDropboxDataStorageError(129063, "Unsupported metadata location"));
					}
				}
			}
			if
			(
				SBDumper.__Global.Dumper != null &&
				(SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlNone)
			)
			{
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "ConstructMetadataPath", "Result: " + Result);
			}
			return Result;
		}

		/// <summary>
		/// Gives a folder path that always ends in "/", so callers can append a name directly. For
		/// example, "/a" gives "/a/", "/a/" is unchanged, and null or empty gives "/".
		/// </summary>
		protected internal String CanonicalizeFolderPath(String P)
		{
			if
			(
				SBDumper.__Global.Dumper != null &&
				(SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlNone)
			)
			{
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "CanonicalizeFolderPath", "P: " + P);
			}
			String Result;
			if (String.IsNullOrEmpty(P))
			{
				Result = "/";
			}
			else if (!P.EndsWith("/"))
			{
				Result = P + "/";
			}
			else
			{
				Result = P;
			}
			if
			(
				SBDumper.__Global.Dumper != null &&
				(SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlNone)
			)
			{
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "CanonicalizeFolderPath", "Result: " + Result);
			}
			return Result;
		}

		/// <summary>
		/// Gives the folder that holds metadata for objects in Folder, using the same layouts as
		/// ConstructMetadataPath, and fails in embedded mode. With dir name "meta", "/a" gives "/a"
		/// when colocated, "/a/meta" in subdir mode and "/meta/a" in metadata-dir mode.
		/// </summary>
		protected internal String ConstructMetadataFolder(String Folder)
		{
			if
			(
				SBDumper.__Global.Dumper != null &&
				(SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlNone)
			)
			{
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "ConstructMetadataFolder", "Folder: " + Folder);
			}
			if (FEmbeddedMetadataMode)
			{
				throw(new EElDropboxDataStorageError(129027, "Attempt to access metadata files in embedded metadata mode"));
			}
			String Result;
			switch (FMetadataLocation)
			{
				case TSBDropboxMetadataLocation.dmlColocatedObjects:
				{
					Result = Folder;
				} break;
				case TSBDropboxMetadataLocation.dmlMetadataSubdir:
				{
					Result = this.CanonicalizeFolderPath(Folder) + FMetadataDirName;
				} break;
				case TSBDropboxMetadataLocation.dmlMetadataDir:
				{
					Result = "/" + FMetadataDirName;
					if (!SBStrUtils.__Global.StringStartsWith(Folder, "/"))
					{
						Result += "/";
					}
					Result += Folder;
				} break;
				default:
				{
					throw(new EElDropboxDataStorageError(129063, "Unsupported metadata location"));
				}
			}
			if
			(
				SBDumper.__Global.Dumper != null &&
				(SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlNone)
			)
			{
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "ConstructMetadataFolder", "Result: " + Result);
			}
			return Result;
		}

		/// <summary>
		/// Reads the metadata for the object at Path into Metadata, clearing it first. Separate
		/// metadata files are read through DSRawReadObject; in embedded mode the metadata comes
		/// from DSGetEmbSecMetadata.
		/// </summary>
		protected internal bool GetObjectMetadata(String Path, ref byte[] Metadata)
		{
			if
			(
				SBDumper.__Global.Dumper != null &&
				(SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlNone)
			)
			{
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "GetObjectMetadata", "Path: " + Path);
			}
			SBUtils.__Global.SetLength(ref Metadata, 0);
			bool Result;
			try
			{
				if (!FEmbeddedMetadataMode)
				{
					String MetadataPath = this.ConstructMetadataPath(Path);
					MemoryStream mstream = new MemoryStream();
					try
					{
						{
							TElDropboxObjectReadParams ReadParams = new TElDropboxObjectReadParams(MetadataPath, TSBDropboxDataStorageIdentifierType.ditPath, null, false);
							try
							{
								this.DSRawReadObject(mstream, null, ReadParams, null);
							}
							finally
							{
								Object ParamsRef = ReadParams;
								SBUtils.__Global.FreeAndNil(ref ParamsRef);
								ReadParams = (TElDropboxObjectReadParams)ParamsRef;
							}
						}
						// The buffer is sized from the downloaded length and filled from position
						// 0, because after the read the stream sits at its end.
						SBUtils.__Global.SetLength(ref Metadata, (int)mstream.Length);
						mstream.Position = 0;
						mstream.Read(Metadata, 0, Metadata == null ? 0 : Metadata.Length);
						// In file mode, success means only that the read did not throw, so an
						// empty metadata file still returns true. In embedded mode, true requires
						// at least one byte.
						Result = true;
					}
					finally
					{
						Object StreamRef = mstream;
						SBUtils.__Global.FreeAndNil(ref StreamRef);
						mstream = (MemoryStream)StreamRef;
					}
				}
				else
				{
					TElDropboxObjectReadParams Params = new TElDropboxObjectReadParams(Path, TSBDropboxDataStorageIdentifierType.ditPath, null, false);
					try
					{
						this.DSGetEmbSecMetadata(null, Params, ref Metadata);
						Result = (Metadata == null ? 0 : Metadata.Length) > 0;
					}
					finally
					{
						Object ParamsRef = Params;
						SBUtils.__Global.FreeAndNil(ref ParamsRef);
						Params = (TElDropboxObjectReadParams)ParamsRef;
					}
				}
			}
			catch (Exception E)
			{
				// Exceptions the default handler accepts are rethrown. Any other exception turns
				// into a false result, and Metadata keeps whatever it held when the failure
				// happened.
				if (SBBaseClasses.__Global.DefaultExceptionHandler(E, this.InternalObjectID))
				{
					throw;
				}
				Result = false;
			}
			if
			(
				SBDumper.__Global.Dumper != null &&
				(SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlNone)
			)
			{
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "GetObjectMetadata", "Metadata:");
				SBDumper.__Global.Dumper.WriteBinary(TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "GetObjectMetadata", Metadata, 0, Metadata == null ? 0 : Metadata.Length);
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "GetObjectMetadata", "Result: " + SBUtils.__Global.SBBoolToStr(Result));
			}
			return Result;
		}

		/// <summary>
		/// Tells whether Path is itself a metadata file under the current layout. Embedded mode has
		/// no metadata files, so it always answers false.
		/// </summary>
		protected internal bool IsMetadataObject(String Path)
		{
			if
			(
				SBDumper.__Global.Dumper != null &&
				(SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlNone)
			)
			{
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "IsMetadataObject", "Path: " + Path);
			}
			String P;
			String T;
			bool Result;
			if (FEmbeddedMetadataMode)
			{
				Result = false;
			}
			else
			{
				switch (FMetadataLocation)
				{
					case TSBDropboxMetadataLocation.dmlColocatedObjects:
					{
						// Colocated metadata files are recognised only by their last extension.
						// With extension "md", "/a/b.txt.md" matches because its extension is
						// ".md".
						Result = SBUtils.__Global.CompareStr(SBStrUtils.__Global.SBExtractFileExt(Path), "." + FMetadataExtension) == 0;
					} break;
					case TSBDropboxMetadataLocation.dmlMetadataSubdir:
					{
						// The parent folder is canonicalised and then its trailing "/" is cut, so
						// its last name can be taken. For example, "/a/meta/b.txt.md" yields
						// "/a/meta/", then "/a/meta", then "meta", which matches.
						P = this.CanonicalizeFolderPath(SBStrUtils.__Global.SBExtractFilePath(Path));
						SBUtils.__Global.SetLength(ref P, (P == null ? 0 : P.Length) - 1);
						T = SBStrUtils.__Global.SBExtractFileName(P);
						Result = SBUtils.__Global.CompareStr(T, FMetadataDirName) == 0;
					} break;
					case TSBDropboxMetadataLocation.dmlMetadataDir:
					{
						// Every metadata file in this layout lies under the top-level "/dirname/"
						// prefix, so only a match at index 0 counts.
						P = "/" + FMetadataDirName + "/";
						Result = SBStrUtils.__Global.StringIndexOf(Path, P) == 0;
					} break;
					default:
					{
						throw(new EElDropboxDataStorageError("Unsupported metadata location"));
					}
				}
			}
			if
			(
				SBDumper.__Global.Dumper != null &&
				(SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlNone)
			)
			{
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "IsMetadataObject", "Result: " + SBUtils.__Global.SBBoolToStr(Result));
			}
			return Result;
		}

		/// <summary>
		/// Tells whether Path is a metadata folder. The colocated layout has no such folders, and
		/// embedded mode has none either, so both answer false.
		/// </summary>
		protected internal bool IsMetadataDirectory(String Path)
		{
			if
			(
				SBDumper.__Global.Dumper != null &&
				(SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlNone)
			)
			{
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "IsMetadataDirectory", "Path: " + Path);
			}
			String P;
			String T;
			String T1;
			bool Result;
			if (FEmbeddedMetadataMode)
			{
				Result = false;
			}
			else if (FMetadataLocation == TSBDropboxMetadataLocation.dmlMetadataSubdir)
			{
				P = this.CanonicalizeFolderPath(Path);
				T1 = "/" + FMetadataDirName + "/";
				// The canonical path is compared on its last characters with "/dirname/". A path
				// shorter than that pattern cannot match, so an empty tail is used. For example,
				// "/a/meta" becomes "/a/meta/" and matches, while "meta" becomes "meta/", which is
				// too short to match.
				if ((T1 == null ? 0 : T1.Length) > (P == null ? 0 : P.Length))
				{
					T = "";
				}
				else
				{
					int PathLength = (P == null ? 0 : P.Length);
					T = SBStrUtils.__Global.StringSubstring(P, PathLength - (T1 == null ? 0 : T1.Length));
				}
				Result = SBUtils.__Global.CompareStr(T1, T) == 0;
			}
			else if (FMetadataLocation == TSBDropboxMetadataLocation.dmlMetadataDir)
			{
				P = this.CanonicalizeFolderPath(Path);
				T = "/" + FMetadataDirName + "/";
				// Any path that starts with "/dirname/" counts, so "/meta" becomes "/meta/" and
				// matches, and so does every folder nested below it.
				Result = SBStrUtils.__Global.StringStartsWith(P, T);
				SBUtils.__Global.ReleaseString(ref P);
				SBUtils.__Global.ReleaseString(ref T);
			}
			else
			{
				Result = false;
			}
			if
			(
				SBDumper.__Global.Dumper != null &&
				(SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlNone)
			)
			{
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "IsMetadataDirectory", "Result: " + SBUtils.__Global.SBBoolToStr(Result));
			}
			return Result;
		}
	}
}
