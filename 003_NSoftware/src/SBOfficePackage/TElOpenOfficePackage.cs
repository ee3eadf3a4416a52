/*
 * Presents a ZIP-based office package, with its manifest and mimetype part, as streams addressed
 * by path. Archive parts are extracted on demand into temporary streams, which come from
 * OnCreateTemporaryStream or default to memory. Each open or newly created part is tracked by a
 * record in FStreamList. Parts can also be registered as custom-data entries whose content
 * OnGetDataStream supplies later. Deleting an archive part only records its path in
 * FDeletedPathes, which hides it from lookups and from AddDirectoryEntries. Open or CreateNew must
 * come before any part access, and every path is normalized before lookup.
 */
using System;
using SBUtils;
using SBConstants;
using SBTypes;
using SBBaseClasses;
using SBRandom;
using SBRndCrypt;
using SBWinCrypt;
using SBCryptoProv;
using SBCustomCrypto;
using SBCngUtils;
using SBCrypto;
using SBCertChain;
using SBHashFunction;
using SBHelper;
using System.IO;
using SBSimpleStack;
using SBQueue;
using SBStringUtils;
using System.Collections;
using SBArrayList;
using System.Security.Cryptography.X509Certificates;
using SBASN1Tree;
using SBLDAPUtils;
using SBX509;
using SBSSLConstants;
using SBSHA2;
using SBPEM;
using SBStringList;
using SBXMLUtils;
using SBXMLCore;
using SBDateTime;
using ArrayList = SBLists.ArrayList;
using Queue = System.Collections.Queue;
using SBWideStringUtils;
using SBMD5;
using SBCRL;
using SBLog;
using SBSharedResource;
using SBLicensingBase;
using SBStrUtils;
using SBExtCrypto;
using SBSymmetricCrypto;
using SBHMAC;
using SBRijndael;
using SBPBKDF2;
using SBCommon;
using SBXMLDefs;
using SBArcZip;
using SBOfficeCommon;
using SBOfficeXMLCore;
using SBZipCore;
using SBZipCommon;
namespace SBOfficePackage
{
    	//**************************************************************
		// TElOpenOfficePackage
		//**************************************************************
		// TElOpenOfficePackage declaration
		[PopulateAsyncMethods(true)]
		public partial class TElOpenOfficePackage : TSBDisposableBase
		{
			


			// Declarations of variables
			private Stream FStream;
			/// <summary>
			/// Position of the package within FStream, recorded when the package is opened; Close
			/// resets it to 0.
			/// </summary>
			private long FStreamOffset;
			private bool FOwnStream;
			/// <summary>
			/// Reader over FStream; the five-argument Open frees it and adopts a caller-supplied
			/// reader instead, which Destroy then frees.
			/// </summary>
			private SBArcZip.TElZipReader FZipReader;
			/// <summary>
			/// One TElOfficeZipStreamInfo per tracked part, matched by normalized path; the package
			/// owns these records and frees each one it removes.
			/// </summary>
			private ArrayList FStreamList;
			/// <summary>
			/// Normalized paths of archive entries marked deleted; the entries stay in the reader's
			/// directory but GetStream and StreamExists treat them as absent.
			/// </summary>
			private TElStringList FDeletedPathes;
			private SBOfficeCommon.TSBOfficeCreateTemporaryStreamEvent FOnCreateTemporaryStream;
			private SBOfficeCommon.TSBOfficeCloseTemporaryStreamEvent FOnCloseTemporaryStream;
			private TSBOfficeGetDataStreamEvent FOnGetDataStream;
			private TSBOfficeCloseDataStreamEvent FOnCloseDataStream;
			private string FMimeType;
			private TElOpenOfficeXMLManifest FManifest;
			private int FCompressionLevel;
			/// <summary>
			/// Set by Open's ReadOnly argument; when true, CreateEntry, CreateStream, DeleteStream
			/// and writable GetStream calls throw.
			/// </summary>
			private bool FIsReadOnly;
			/// <summary>
			/// Guards Close, so Close does nothing until Open or CreateNew has run.
			/// </summary>
			private bool FOpened;
			

			// Declaration of event pointers

			public event TSBOfficeCreateTemporaryStreamEvent OnCreateTemporaryStream
			{
				add { FOnCreateTemporaryStream += value; }
				remove { FOnCreateTemporaryStream -= value; }
			}

			public event TSBOfficeCloseTemporaryStreamEvent OnCloseTemporaryStream
			{
				add { FOnCloseTemporaryStream += value; }
				remove { FOnCloseTemporaryStream -= value; }
			}

			public event TSBOfficeGetDataStreamEvent OnGetDataStream
			{
				add { FOnGetDataStream += value; }
				remove { FOnGetDataStream -= value; }
			}

			public event TSBOfficeCloseDataStreamEvent OnCloseDataStream
			{
				add { FOnCloseDataStream += value; }
				remove { FOnCloseDataStream -= value; }
			}

			//---------------------------------------------------------------------------
			/// <summary>
            /// Allocates resources for a TElOpenOfficePackage instance
            /// </summary>
            public TElOpenOfficePackage() : base()
			{
				// The reader is created with no owner component, so this class frees it in
				// Destroy.
				FZipReader = new SBArcZip.TElZipReader((TSBComponentBase)null);
				FStreamList = new ArrayList();
				FDeletedPathes = new TElStringList();
				FManifest = new TElOpenOfficeXMLManifest();
				FMimeType = "";
			}
			//---------------------------------------------------------------------------
			
			public override void Destroy()
			{
				// Closing first releases every tracked stream through the close events while the
				// lists still exist.
				if (FOpened)
					Close();
				
				// FreeAndNil takes an object by reference, so each field is copied to Temp, freed,
				// and the nil result is assigned back.
				object Temp = FManifest;
				SBUtils.__Global.FreeAndNil(ref Temp);
				FManifest = (TElOpenOfficeXMLManifest)Temp;
				Temp = FDeletedPathes;
				SBUtils.__Global.FreeAndNil(ref Temp);
				FDeletedPathes = (TElStringList)Temp;
				Temp = FStreamList;
				SBUtils.__Global.FreeAndNil(ref Temp);
				FStreamList = (ArrayList)Temp;
				Temp = FZipReader;
				SBUtils.__Global.FreeAndNil(ref Temp);
				FZipReader = (SBArcZip.TElZipReader)Temp;
				base.Destroy();

			}

			//****************************************************************
			//Utility methods;
			//****************************************************************
			//------------------------------------------------------------------------------
			// Utility methods for TElOpenOfficePackage
			private void DoCreateTemporaryStream(long ExpectedSize, ref Stream Stream, ref bool FreeOnClose)
			{
				// FreeOnClose defaults to true; a handler can set it false to keep ownership, and
				// then gets the stream back through OnCloseTemporaryStream.
				Stream = null;
				FreeOnClose = true;
				if (FOnCreateTemporaryStream != null)
					FOnCreateTemporaryStream(this, ExpectedSize, ref Stream, ref FreeOnClose);
				// If no handler supplies a stream, a MemoryStream is used and is always freed by
				// the package on close.
				if (Stream == null)
				{
					Stream = new MemoryStream();
					FreeOnClose = true;
				}
			}
			//----------
			private void DoCloseTemporaryStream(Stream Stream, bool FreeOnClose)
			{
				// Streams the package owns are freed here; a handler-owned stream is only passed
				// back to OnCloseTemporaryStream, and silently left alone if no handler is set.
				if (FreeOnClose)
				{
					object TempObject = Stream;
					SBUtils.__Global.FreeAndNil(ref TempObject);
					Stream = (Stream)TempObject;
				}
				else if (FOnCloseTemporaryStream != null)
					FOnCloseTemporaryStream(this, Stream);
			}
			//----------
			private void HandleCompressionStreamNeeded(object Sender, TElZipArchiveDirectoryEntry Entry, ref Stream Stream)
			{
				// Gives the compressor the part's current content, rewound to the start, through a
				// read-only GetStream; an unknown or deleted path yields a null InputStream.
				TElOpenOfficePackage localSelf = this;

				
				Stream = localSelf.GetStream(Entry.Path);
				if (Stream != null)
					Stream.Position = 0;

				Entry.InputStream = Stream;
			}
			//----------
			private void HandleCompressionFinished(object Sender, TElZipArchiveDirectoryEntry Entry)
			{
				// Returns the part stream after compression and clears InputStream so the entry
				// holds no released stream.
				TElOpenOfficePackage localSelf = this;
				
				if (Entry.InputStream != null)
				{
					localSelf.CloseStream(Entry.InputStream);
					Entry.InputStream = null;
				}
			}
			//----------
			private void ExtractPackageInfo()
			{
				var localSelf = this;

				
				TElZipArchiveDirectoryEntry Entry;
				Stream Stream;
				TElXMLDOMDocument MDoc;
				byte[] Buffer = null;
				
				try
				{
					// The manifest entry's compression level becomes the package default; without
					// that entry the level falls back to 6.
					Entry = FZipReader.Directory.EntryWithPath("META-INF/manifest.xml");
					if (Entry != null)
						FCompressionLevel = (int) Entry.CompressionLevel;
					else
						FCompressionLevel = 6;

					Stream = localSelf.GetStream("META-INF/manifest.xml");
					// A package without a manifest part is rejected; Open catches this, closes the
					// package and rethrows.
					if (Stream == null)
					  throw new EElOfficePackageError(733704, "Manifest stream not found");

					try
					{
						MDoc = new TElXMLDOMDocument();
						try
						{
							MDoc.LoadFromStream(Stream);
							FManifest.LoadFromXML(MDoc.DocumentElement);
						}
						finally
						{
							// The manifest element belongs to the document freed here, so
							// XMLElement is cleared to keep no reference to it.
							object TempDoc = MDoc;
							SBUtils.__Global.FreeAndNil(ref TempDoc);
							FManifest.XMLElement = null;
						}
					}
					finally
					{
						localSelf.CloseStream(Stream);
					}

					Stream = localSelf.GetStream("mimetype");
					if (Stream == null)
						throw new EElOfficePackageError(733705, "MIME Media Type stream not found");

					try
					{
						// The whole mimetype part is read with one Read call into a buffer of the
						// stream's length and converted to a string byte by byte.
						SBUtils.__Global.SetLength(ref Buffer, (int) Stream.Length);
						Stream.Read(Buffer, 0, Buffer != null ? Buffer.Length : 0);
						FMimeType = SBUtils.__Global.StringOfBytes(Buffer);
					}
					finally
					{
						localSelf.CloseStream(Stream);
					}
				}
				finally
				{
					// Runs on every path, including when the mimetype part is missing.
					SBUtils.__Global.ReleaseArray(ref Buffer);
				}
			}
			//----------
			private string NormalizePath(string Path)
			{
				string result = "";
				string S;
				int L;
				
				// After slash normalization only one leading separator is stripped, so a
				// normalized "/content.xml" becomes "content.xml".
				S = SBStrUtils.__Global.PathNormalizeSlashes(Path);
				L = S != null ? S.Length : 0;
				if (L > 0 && (S[0] == '\\' || S[0] == '/'))
					S = S.Substring(1);

				result = S;

				return result;
			}
			//----------
			private void SetMimeType(string Value)
			{
				TElOpenOfficePackage localSelf = this;
				
				TElOpenOfficeXMLManifestFileEntry ManifestEntry;
				Stream Stream;
				byte[] StreamData = null;
				
				// FMimeType changes before anything is written, so it keeps the new value even if
				// writing the part fails.
				FMimeType = Value;
				try
				{
					StreamData = SBUtils.__Global.BytesOfString(Value);
					// An existing mimetype part is opened writable; otherwise a new part is
					// created, with the byte count as a size hint.
					Stream = localSelf.GetStream("mimetype", false);
					if (Stream == null)
						Stream = localSelf.CreateStream("mimetype", StreamData != null ? StreamData.Length : 0);
					try
					{
						Stream.Write(StreamData, 0, StreamData != null ? StreamData.Length : 0);
						// Truncating at the write position keeps a shorter new value from leaving
						// trailing bytes of the old one.
						Stream.SetLength(Stream.Position);
					}
					finally
					{
						localSelf.CloseStream(Stream);
					}

					// The manifest's root entry "/" carries the package media type; it is updated
					// in place or added if absent.
					ManifestEntry = FManifest.GetFileEntryByFullPath("/");
					if (ManifestEntry == null)
						FManifest.Add("/", FMimeType);
					else
						ManifestEntry.MediaType = FMimeType;
				}
				finally
				{
					SBUtils.__Global.ReleaseArray(ref StreamData);
				}
			}
			//****************************************************************
			// Properties;
			//****************************************************************
			public bool IsReadOnly
			{
				get { return FIsReadOnly; }
			}
			//----------
			public string MimeType
			{
				get { return FMimeType; }
				set {
          SetMimeType(value);
        }
			}
			//----------
			public TElOpenOfficeXMLManifest Manifest
			{
				get { return FManifest; }
			}
			//----------
			public int CompressionLevel
			{
				get { return FCompressionLevel; }
				// The value is not range-checked; ApplyEntryCompression copies it onto every
				// deflated entry.
				set {
          FCompressionLevel = value;
        }
			}
			//----------
			public TElZipReader ZipReader
			{
				get { return FZipReader; }
			}
			//****************************************************************
			// Methods;
			//****************************************************************

			public void CreateNew(Stream Stream, bool OwnStream)
			{
				var _self = this;

				// Any open package is flushed and released first; no archive is read, so only
				// parts created afterwards are tracked.
				Close();

				FStream = Stream;
				FStreamOffset = Stream.Position;
				FOwnStream = OwnStream;
				FIsReadOnly = false;
				FOpened = true;

				// New packages start at compression level 6 unless CompressionLevel is set.
				FCompressionLevel = 6;
			}
			//---------------------------------------------------------------------------
			public void Open(Stream Stream)
			{
				TElOpenOfficePackage __self = this;
				// Defaults: the caller keeps the stream and the package is writable.
				__self.Open(Stream, false, false);
			}
			//---------------------------------------------------------------------------
			public void Open(Stream Stream, bool OwnStream)
			{
				TElOpenOfficePackage __self = this;
				__self.Open(Stream, OwnStream, false);
			}
			//---------------------------------------------------------------------------
			public void Open(Stream Stream, bool OwnStream, bool ReadOnly)
			{
				TElOpenOfficePackage _self = this;

				// A previously open package is flushed and released before the new stream is
				// taken.
				_self.Close();

				FStream = Stream;
				FStreamOffset = Stream.Position;
				FOwnStream = OwnStream;
				FIsReadOnly = ReadOnly;
				FOpened = true;

				// A failure while reading the archive or package info closes the package again and
				// rethrows, so it is never left half-open.
				try
				{
					FZipReader.Open(FStream);
					_self.ExtractPackageInfo();
				}
				catch (Exception)
				{
					_self.Close();
					throw;
				}
			}
			//---------------------------------------------------------------------------
			public void Open(Stream Stream, long StreamOffset, bool OwnStream, bool ReadOnly, TElZipReader ZipReader)
			{
				TElOpenOfficePackage _self = this;

				_self.Close();

				// The current reader is freed and replaced. The supplied reader is not opened
				// here, so it must already be open on the archive, because ExtractPackageInfo
				// reads its directory.
				object TempReader = FZipReader;
				SBUtils.__Global.FreeAndNil(ref TempReader);
				FZipReader = (TElZipReader)TempReader;
				FZipReader = ZipReader;

				FStream = Stream;
				FStreamOffset = StreamOffset;
				FOwnStream = OwnStream;
				FIsReadOnly = ReadOnly;
				FOpened = true;

				try
				{
					_self.ExtractPackageInfo();
				}
				catch (Exception)
				{
					_self.Close();
					throw;
				}
			}
			//---------------------------------------------------------------------------
			public void FlushManifest()
			{
				TElOpenOfficePackage localSelf = this;
				
				TElXMLDOMDocument MDoc;
				Stream Stream;

				// Nothing is written unless the manifest reports a change.
				if (!FManifest.IsModified)
					return;

				MDoc = new TElXMLDOMDocument();
				
				
				try
				{
					MDoc.AppendChild(FManifest.SaveToXML(MDoc));
					// An existing manifest part is opened writable; otherwise one is created,
					// passing 65536 only as a size hint to the temporary stream.
					Stream = localSelf.GetStream("META-INF/manifest.xml", false);
					if (Stream == null)
						Stream = localSelf.CreateStream("META-INF/manifest.xml", 65536);
					try
					{
						MDoc.SaveToStream(Stream);
						// Truncation drops any bytes left over from a longer earlier manifest.
						Stream.SetLength(Stream.Position);
					}
					finally
					{
						localSelf.CloseStream(Stream);
					}
				}
				finally
				{
					object TempDoc = MDoc;
					SBUtils.__Global.FreeAndNil(ref TempDoc);
				}
				// Reached only after a successful write; an exception leaves IsModified set, so a
				// later flush tries again.
				FManifest.IsModified = false;
			}
			//---------------------------------------------------------------------------
			public void Close()
			{
				TElOpenOfficePackage _self = this;

				int I;
				TElOfficeZipStreamInfo StreamInfo;

				// Returning early lets Destroy, CreateNew and every Open overload call Close
				// without checking state.
				if (!FOpened)
					return;

				// Flush runs while the streams and manifest are still intact; everything after it
				// discards state.
				_self.Flush();
				FManifest.Clear();
				FMimeType = "";
				for (I = 0; I <= FStreamList.Count - 1; I ++)
				{
					StreamInfo = FStreamList[I] as TElOfficeZipStreamInfo;
					// Custom-data streams go back through OnCloseDataStream; temporary streams are
					// freed or returned through DoCloseTemporaryStream.
					if (StreamInfo.CustomData)
					{
						if (StreamInfo.Stream != null && FOnCloseDataStream != null)
							FOnCloseDataStream(this, StreamInfo.Stream);
					}
					else
						_self.DoCloseTemporaryStream(StreamInfo.Stream, StreamInfo.FreeOnClose);
					StreamInfo.Stream = null;
					{object TempInfo = StreamInfo; SBUtils.__Global.FreeAndNil(ref TempInfo); StreamInfo = (TElOfficeZipStreamInfo)TempInfo; }
				}
				FStreamList.Clear();
				FDeletedPathes.Clear();
				FZipReader.Close();
				// The package stream is freed only when ownership was passed in; otherwise the
				// reference is just dropped.
				if (FOwnStream)
				{
					{
						object TempStream = FStream; SBUtils.__Global.FreeAndNil(ref TempStream); FStream = (Stream)TempStream; }
				}
				else
					FStream = null;
				FStreamOffset = 0;
				FOwnStream = false;
				FOpened = false;
			}
			//---------------------------------------------------------------------------
			public void CreateEntry(string Path)
			{
				// Registers a part whose content OnGetDataStream supplies on first read; no stream
				// is allocated. Recreating a deleted path removes it from the deleted list, and a
				// path already tracked throws.
				TElOpenOfficePackage localSelf = this;
				
				int I;
				TElOfficeZipStreamInfo StreamInfo;
				
				if (FIsReadOnly)
					throw new EElOfficePackageError(733700, "Failed to create part stream (package is read-only)");

				Path = localSelf.NormalizePath(Path);

				I = FDeletedPathes.IndexOf(Path);
				if (I >= 0)
					FDeletedPathes.RemoveAt(I);

				for (I = 0; I <= FStreamList.Count - 1; I ++)
					if ((FStreamList[I] as TElOfficeZipStreamInfo).Path == Path)
						throw new EElOfficePackageError(733707, "The stream already exists ({0})", Path);

	      StreamInfo = new TElOfficeZipStreamInfo();
        
				
				StreamInfo.Stream = null;
				StreamInfo.FreeOnClose = false;
				StreamInfo.CustomData = true;
				StreamInfo.ArchiveEntry = null;
				StreamInfo.Path = Path;
				// Marked read-only so that CloseStream hands the stream back and keeps the record.
				// With a null stream, a writable GetStream on this path throws.
				StreamInfo.IsReadOnly = true;
				FStreamList.Add(StreamInfo);
			}
			//---------------------------------------------------------------------------
			public Stream CreateStream(string Path, long ExpectedStreamSize)
			{
				TElOpenOfficePackage _self = this;

				int I;
				Stream Stream = null;
				bool FreeOnClose = false;
				TElOfficeZipStreamInfo StreamInfo;

				if (FIsReadOnly)
					throw new EElOfficePackageError(733700, "Failed to create part stream (package is read-only)");

				Path = _self.NormalizePath(Path);

				I = FDeletedPathes.IndexOf(Path);
				if (I >= 0)
					FDeletedPathes.RemoveAt(I);

				for (I = 0; I <= FStreamList.Count - 1; I ++)
					if ((FStreamList[I] as TElOfficeZipStreamInfo).Path == Path)
						throw new EElOfficePackageError(733707, "The stream already exists ({0})", Path);

				// ExpectedStreamSize is only a hint passed to OnCreateTemporaryStream; it does not
				// limit the stream.
				_self.DoCreateTemporaryStream(ExpectedStreamSize, ref Stream, ref FreeOnClose);
				if (Stream == null)
				{
					return Stream;
				}

		    StreamInfo = new TElOfficeZipStreamInfo();
        
				
				StreamInfo.Stream = Stream;
				StreamInfo.FreeOnClose = FreeOnClose;
				StreamInfo.CustomData = false;
				StreamInfo.ArchiveEntry = null;
				StreamInfo.Path = Path;
				// Writable records are ignored by both CloseStream overloads, so the stream stays
				// tracked until DeleteStream or Close.
				StreamInfo.IsReadOnly = false;
				FStreamList.Add(StreamInfo);

				return Stream;
			}
			//---------------------------------------------------------------------------
			public Stream GetStream(string Path)
			{
				TElOpenOfficePackage _self = this;

				// The one-argument overload always opens read-only.
				Stream result = _self.GetStream(Path, true);

				return result;
			}
			//---------------------------------------------------------------------------
			public Stream GetStream(string Path, bool ReadOnly)
			{
				TElOpenOfficePackage localSelf = this;
				
				int I;
				TElZipArchiveDirectoryEntry ZipEntry;
				Stream Stream;
				TElOfficeZipStreamInfo StreamInfo;
				bool FreeOnClose = false;

				// A writable request on a read-only package throws even when the part does not
				// exist.
				if (FIsReadOnly && !ReadOnly)
					throw new EElOfficePackageError(733706, "Failed to open part stream for writing");

				Stream = null;
				Path = localSelf.NormalizePath(Path);
				// A deleted path returns null even though the archive still holds the entry.
				if (FDeletedPathes.IndexOf(Path) >= 0)
					return Stream;
				for (I = 0; I <= FStreamList.Count - 1; I ++)
				{
					if ((FStreamList[I] as TElOfficeZipStreamInfo).Path == Path)
					{
						// A tracked part returns the same stream object, not a copy, so every
						// caller shares its position, which is reset to 0 below.
						Stream = (FStreamList[I] as TElOfficeZipStreamInfo).Stream;
						if (Stream == null)
						{
							if (!ReadOnly)
								throw new EElOfficePackageError(733706, "Failed to open part stream for writing");
							// Custom-data content is fetched lazily once and cached in the record
							// until that part is closed.
							if ((FStreamList[I] as TElOfficeZipStreamInfo).CustomData && FOnGetDataStream != null)
							{
                Stream stream = Stream;
								FOnGetDataStream(this, Path, ref stream);
                Stream = stream;
								(FStreamList[I] as TElOfficeZipStreamInfo).Stream = Stream;
							}
							if (Stream == null)
								return Stream;
						}
						Stream.Position = 0;
						// Opening writable clears the record's read-only flag for good, so later
						// CloseStream calls leave the stream tracked.
						if (!ReadOnly && (FStreamList[I] as TElOfficeZipStreamInfo).IsReadOnly)
							(FStreamList[I] as TElOfficeZipStreamInfo).IsReadOnly = false;
						return Stream;
					}
				}
				// Untracked paths are extracted from the archive; missing entries and directories
				// give null.
				ZipEntry = FZipReader.Directory.EntryWithPath(Path);
				if (ZipEntry == null || ZipEntry.IsDirectory)
					return Stream;
				// The entry's FileSize is passed as the size hint for the temporary stream.
				localSelf.DoCreateTemporaryStream((long) ZipEntry.FileSize, ref Stream, ref FreeOnClose);
				if (Stream == null)
				{
					return Stream;
				}
				StreamInfo = new TElOfficeZipStreamInfo();
				StreamInfo.Stream = Stream;
				StreamInfo.FreeOnClose = FreeOnClose;
				StreamInfo.CustomData = false;
				StreamInfo.ArchiveEntry = ZipEntry;
				StreamInfo.Path = Path;
				StreamInfo.IsReadOnly = ReadOnly;
				FStreamList.Add(StreamInfo);
				// Extract writes into ExtractionStream; clearing it in finally keeps the entry
				// from holding the stream after extraction or failure.
				ZipEntry.ExtractionStream = Stream;
				try
				{
					FZipReader.Extract(ZipEntry, "");
				}
				finally
				{
					ZipEntry.ExtractionStream = null;
				}
				Stream.Position = 0;
				return Stream;
			}
			//---------------------------------------------------------------------------
			public void CloseStream(Stream Stream)
			{
				TElOpenOfficePackage _self = this;

				int I;
				TElOfficeZipStreamInfo StreamInfo;

				// The record is found by stream reference. Only read-only records are released:
				// custom-data records stay with a null stream, so the next GetStream asks
				// OnGetDataStream again. Temporary records are removed, so the next GetStream
				// extracts the part afresh.
				if (Stream == null)
					return;

				for (I = 0; I <= FStreamList.Count - 1; I ++)
					if ((FStreamList[I] as TElOfficeZipStreamInfo).Stream == Stream)
				{
					StreamInfo = FStreamList[I] as TElOfficeZipStreamInfo;
					if (StreamInfo.IsReadOnly)
					{
					  StreamInfo.Stream = null;
						if (StreamInfo.CustomData)
						{
							if (Stream != null && FOnCloseDataStream != null)
								FOnCloseDataStream(this, Stream);
						}
						else
						{
							_self.DoCloseTemporaryStream(Stream, StreamInfo.FreeOnClose);
							FStreamList.RemoveAt(I);
							{object TempInfo = StreamInfo; SBUtils.__Global.FreeAndNil(ref TempInfo); StreamInfo = (TElOfficeZipStreamInfo)TempInfo; }
						}
					}
					break;
				}
			}
			//---------------------------------------------------------------------------
			public void CloseStream(string Path)
			{
				TElOpenOfficePackage localSelf = this;
				
				int I;
				TElOfficeZipStreamInfo StreamInfo;
				
				// Same release rules as the stream overload, but the record is found by normalized
				// path.
				Path = localSelf.NormalizePath(Path);
				for (I = 0; I <= FStreamList.Count - 1; I ++)
					if ((FStreamList[I] as TElOfficeZipStreamInfo).Path == Path)
				{
					StreamInfo = FStreamList[I] as TElOfficeZipStreamInfo;
					if (StreamInfo.IsReadOnly)
					{
						if (StreamInfo.CustomData)
						{
							if (StreamInfo.Stream != null && FOnCloseDataStream != null)
								FOnCloseDataStream(this, StreamInfo.Stream);
							StreamInfo.Stream = null;
						}
						else
						{
							localSelf.DoCloseTemporaryStream(StreamInfo.Stream, StreamInfo.FreeOnClose);
							StreamInfo.Stream = null;
							FStreamList.RemoveAt(I);
							{object TempInfo = StreamInfo; SBUtils.__Global.FreeAndNil(ref TempInfo); StreamInfo = (TElOfficeZipStreamInfo)TempInfo; }
						}
					}
					break;
				}
			}
			//---------------------------------------------------------------------------
			public void DeleteStream(string Path)
			{
				TElOpenOfficePackage localSelf = this;
				
				int I;
				TElOfficeZipStreamInfo StreamInfo = null;
				TElZipArchiveDirectoryEntry ZipEntry;

				if (FIsReadOnly)
					throw new EElOfficePackageError(733699, "Failed to delete part stream (package is read-only)");

				Path = localSelf.NormalizePath(Path);

				// The tracked stream is released and its record freed whatever its read-only flag.
				for (I = 0; I <= FStreamList.Count - 1; I ++)
					if ((FStreamList[I] as TElOfficeZipStreamInfo).Path == Path)
				{
					StreamInfo = FStreamList[I] as TElOfficeZipStreamInfo;
					if (StreamInfo.CustomData)
					{
						if (StreamInfo.Stream != null && FOnCloseDataStream != null)
							FOnCloseDataStream(this, StreamInfo.Stream);
					}
					else
						localSelf.DoCloseTemporaryStream(StreamInfo.Stream, StreamInfo.FreeOnClose);
					StreamInfo.Stream = null;
					FStreamList.RemoveAt(I);
					{object TempInfo = StreamInfo; SBUtils.__Global.FreeAndNil(ref TempInfo); StreamInfo = (TElOfficeZipStreamInfo)TempInfo; }
					break;
				}

				// Only paths present in the archive are recorded, once each; a part that existed
				// only in memory leaves no trace after deletion.
				if (FDeletedPathes.IndexOf(Path) >= 0)
					return;

				ZipEntry = FZipReader.Directory.EntryWithPath(Path);
				if (ZipEntry == null)
					return;

				FDeletedPathes.Add(Path);
			}
			//---------------------------------------------------------------------------
			public bool StreamExists(string Path)
			{
				TElOpenOfficePackage _self = this;

				bool result = false;

				int I;
				TElZipArchiveDirectoryEntry ZipEntry;

				// A tracked record counts even when it is a custom-data entry with no stream yet;
				// archive directories never count.
				Path = _self.NormalizePath(Path);
				if (FDeletedPathes.IndexOf(Path) >= 0)
					return result;
				for (I = 0; I <= FStreamList.Count - 1; I ++)
					if ((FStreamList[I] as TElOfficeZipStreamInfo).Path == Path)
					{
						result = true;
						return result;
					}
				ZipEntry = FZipReader.Directory.EntryWithPath(Path);
				if (ZipEntry == null || ZipEntry.IsDirectory)
					return result;
				result = true;

				return result;
			}
			//---------------------------------------------------------------------------
			public void ApplyEntryCompression(TElZipArchiveDirectoryEntry ZipEntry)
			{
				TElOpenOfficeXMLManifestFileEntry ManifestEntry;

				// The mimetype part and encrypted parts use method 0 (stored, in ZIP terms); all
				// others use method 8 (deflate) at FCompressionLevel.
				if (ZipEntry.Path == "mimetype")
					ZipEntry.CompressionMethod = 0;
				else
				{
					// The entry path goes through ZipPathReverseSlashes before the manifest
					// lookup.
					ManifestEntry = FManifest.GetFileEntryByFullPath(SBStrUtils.__Global.ZipPathReverseSlashes(ZipEntry.Path));
					if (ManifestEntry != null && ManifestEntry.IsEncrypted)
						ZipEntry.CompressionMethod = 0;
					else
					{
						ZipEntry.CompressionMethod = 8;
						ZipEntry.CompressionLevel = (uint) FCompressionLevel;
					}
				}
			}
			//---------------------------------------------------------------------------
			public void AddDirectoryEntries(TElZipWriter ZipWriter, TElZipArchiveDirectoryEntry DirEntry)
			{
				TElZipArchiveDirectoryEntry ZipEntry;
				int I;

				// Walks the archive directory recursively: directories are always copied and
				// entered, and files whose Path matches a deleted path are skipped. Parts created
				// only in memory are not added here.
				for (I = 0; I <= DirEntry.EntriesCount - 1; I ++)
				{
					ZipEntry = DirEntry[I];
					if (ZipEntry.IsDirectory)
					{
						ZipWriter.Directory.AddEntry(ZipEntry.Path).IsDirectory = true;
						AddDirectoryEntries(ZipWriter, ZipEntry);
						continue;
					}
					if (FDeletedPathes.IndexOf(ZipEntry.Path) >= 0)
						continue;

					// Only the entry and its compression settings are created here; the content is
					// not copied.
					ApplyEntryCompression(ZipWriter.Directory.AddEntry(ZipEntry.Path));
				}
			}

		}
}
