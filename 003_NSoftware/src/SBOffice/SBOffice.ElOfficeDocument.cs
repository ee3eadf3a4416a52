/*
 * Opens an Office document from a file or stream, works out its format, and forwards every later
 * request to one format-specific document object. Detection reads the first eight bytes:
 * compound-file headers go to the binary reader, and headers that match a fixed four-byte constant
 * are opened as zip archives and routed by which entry they contain. Open always calls Close first
 * and then sets at most one of the four document fields, so each dispatch chain checks them in the
 * same order and acts on the first non-null one. Temporary-stream requests from the inner objects
 * are passed on to this object's two events.
 */
using SBArrayUtils;
using SBArcZip;
using SBCompoundFile;
using SBOfficePackage;
using SBUtils;
namespace SBOffice
{
	using System;
	using System.Collections.Generic;
	using System.IO;
	using SBDC;
	using SBDCDef;
	using SBEncoding;
	using SBEncodingDef;
	using SBOfficeBinary;
	using SBOfficeCommon;
	using SBOfficeOpenDocument;
	using SBOfficeZipPackageCommon;
	using SBStrUtils;
	
	/*Begin region "Public Interface"*/
	/// <summary><para>     Represents a Microsoft Office document of a supported format.     </para></summary>
	[SBTypes.PopulateAsyncMethods(true)]
	public class TElOfficeDocument : SBBaseClasses.TSBControlBase
	{
		
		/// <summary>
		/// Only one of these four fields is non-null after a successful Open, and all four are null
		/// after Close or a failed Open. The public properties below hand these objects out
		/// directly.
		/// </summary>
		private TElOfficeBinaryDocument FBinaryDocument;
		private TElOfficeOpenXMLDocument FOpenXMLDocument;
		private TElOfficeOpenXPSDocument FOpenXPSDocument;
		private TElOpenOfficeDocument FOpenDocument;
		
		/// <summary>
		/// Stored by the custom add/remove accessors at the end of the class. Null when nobody is
		/// subscribed, which the Handle methods check before invoking.
		/// </summary>
		private SBOfficeCommon.TSBOfficeCloseTemporaryStreamEvent FOnCloseTemporaryStream;
		
		private SBOfficeCommon.TSBOfficeCreateTemporaryStreamEvent FOnCreateTemporaryStream;
		
		/// <summary>
		/// Subscribed to the package and to the inner document objects during Open, so their
		/// temporary-stream requests reach this object's subscribers. With no subscriber, Stream
		/// and FreeOnClose are left as the caller passed them.
		/// </summary>
		private void HandleCreateTemporaryStream(object Sender, long ExpectedSize, ref Stream Stream, ref bool FreeOnClose) /*throws Exception*/
		{
			if (this.FOnCreateTemporaryStream != null)
			{
				this.FOnCreateTemporaryStream(Sender, ExpectedSize, ref Stream, ref FreeOnClose);
			}
		}
		
		/// <summary>
		/// Forwards a temporary-stream release to this object's subscribers, if any, and does
		/// nothing otherwise.
		/// </summary>
		private void HandleCloseTemporaryStream(object Sender, Stream Stream) /*throws Exception*/
		{
			if (this.FOnCloseTemporaryStream != null)
			{
				this.FOnCloseTemporaryStream(Sender, Stream);
			}
		}
		
		/// <summary>
		/// Peeks at the stream without consuming it. The caller's position is restored in the
		/// finally block, so Open can record the same position afterwards as the archive start.
		/// </summary>
		private SBOfficeCommon.TSBOfficeDocumentFormat DetectDocumentFormat(Stream Stream) /*throws Exception*/
		{
			SBOfficeCommon.TSBOfficeDocumentFormat Result = SBOfficeCommon.TSBOfficeDocumentFormat.Unknown;
			
			byte[] Header = new byte[0];
			long FilePosition = 0;
			// Eight bytes are read because the compound-file signatures are compared over the
			// whole buffer.
			SBUtils.__Global.SetLength(ref Header, (int)(8));
			FilePosition = Stream.Position;
			try
			{
				// A stream with fewer than eight bytes left, or a Read call that returns fewer
				// bytes, yields Unknown. The finally block still rewinds the stream.
				if (Stream.Read(Header, 0, (null == Header) ? 0 : ((System.Array)Header).Length) != ((null == Header) ? 0 : ((System.Array)Header).Length))
				{
					return Result;
				}
				
				// Both compound-file signature variants map to Binary. Otherwise the first four
				// bytes, read as a 32-bit value by BufferToUINT32, are compared with a constant. A
				// match only says the data looks like an archive, and Open decides later whether
				// it is OpenXML, OpenXPS or OpenDocument.
				if (SBUtils.__Global.CompareMem(Header, SBCompoundFile.__Global.CompoundFileSignature) || SBUtils.__Global.CompareMem(Header, SBCompoundFile.__Global.CompoundFileSignatureBeta))
				{
					Result = SBOfficeCommon.TSBOfficeDocumentFormat.Binary;
				}
				else if (SBZipUtils.__Global.BufferToUINT32(Header, 0) == 67324752u)
				{
					Result = SBOfficeCommon.TSBOfficeDocumentFormat.OpenXML;
				}
				else
				{
					Result = SBOfficeCommon.TSBOfficeDocumentFormat.Unknown;
				}
			}
			finally
			{
				// Restores the position even when Read throws, so a failed detection leaves the
				// stream where the caller had it.
				Stream.Position = FilePosition;
				SBUtils.__Global.ReleaseArray(ref Header);
			}
			
			return Result;
		}
		
		/// <summary>
		/// The binary object reports its own format value, while the other three map to fixed enum
		/// members. Unknown is returned when no document is open.
		/// </summary>
		private SBOfficeCommon.TSBOfficeDocumentFormat GetDocumentFormat() /*throws Exception*/
		{
			SBOfficeCommon.TSBOfficeDocumentFormat Result = default(SBOfficeCommon.TSBOfficeDocumentFormat);
			
			if (this.FBinaryDocument != null)
			{
				Result = this.FBinaryDocument.DocumentFormat;
			}
			else if (this.FOpenXMLDocument != null)
			{
				Result = SBOfficeCommon.TSBOfficeDocumentFormat.OpenXML;
			}
			else if (this.FOpenXPSDocument != null)
			{
				Result = SBOfficeCommon.TSBOfficeDocumentFormat.OpenXPS;
			}
			else if (this.FOpenDocument != null)
			{
				Result = SBOfficeCommon.TSBOfficeDocumentFormat.OpenDocument;
			}
			else
			{
				Result = SBOfficeCommon.TSBOfficeDocumentFormat.Unknown;
			}
			
			return Result;
		}
		
		/// <summary>
		/// Only the binary and OpenDocument objects are asked. OpenXML, OpenXPS and an empty
		/// instance report false here, and DecryptTo depends on this result.
		/// </summary>
		private bool GetIsEncrypted() /*throws Exception*/
		{
			bool Result = false;
			
			if (this.FBinaryDocument != null)
			{
				Result = this.FBinaryDocument.IsEncrypted;
			}
			else if (this.FOpenDocument != null)
			{
				Result = this.FOpenDocument.IsEncrypted;
			}
			else
			{
				Result = false;
			}
			
			return Result;
		}
		
		private bool GetIsSigned() /*throws Exception*/
		{
			bool Result = false;
			
			// Signed status is derived only from the handler count, so it follows AddSignature and
			// RemoveSignature immediately.
			Result = this.SignatureHandlerCount > 0;
			
			return Result;
		}
		
		/// <summary>
		/// Returns false rather than throwing when no document is open. GetSignable below follows
		/// the same rule.
		/// </summary>
		private bool GetEncryptable() /*throws Exception*/
		{
			bool Result = false;
			if (this.FBinaryDocument != null)
			{
				Result = this.FBinaryDocument.Encryptable;
			}
			else if (this.FOpenXMLDocument != null)
			{
				Result = this.FOpenXMLDocument.Encryptable;
			}
			else if (this.FOpenXPSDocument != null)
			{
				Result = this.FOpenXPSDocument.Encryptable;
			}
			else if (this.FOpenDocument != null)
			{
				Result = this.FOpenDocument.Encryptable;
			}
			else
			{
				Result = false;
			}
			
			return Result;
		}
		
		private bool GetSignable() /*throws Exception*/
		{
			bool Result = false;
			
			if (this.FBinaryDocument != null)
			{
				Result = this.FBinaryDocument.Signable;
			}
			else if (this.FOpenXMLDocument != null)
			{
				Result = this.FOpenXMLDocument.Signable;
			}
			else if (this.FOpenXPSDocument != null)
			{
				Result = this.FOpenXPSDocument.Signable;
			}
			else if (this.FOpenDocument != null)
			{
				Result = this.FOpenDocument.Signable;
			}
			else
			{
				Result = false;
			}
			
			return Result;
		}
		
		/// <summary>
		/// There is no OpenXPS branch, so an open OpenXPS document reports a null handler, the same
		/// as an empty instance.
		/// </summary>
		private TElOfficeCustomEncryptionHandler GetEncryptionHandler() /*throws Exception*/
		{
			TElOfficeCustomEncryptionHandler Result = null;
			
			if (this.FBinaryDocument != null)
			{
				Result = this.FBinaryDocument.EncryptionHandler;
			}
			else if (this.FOpenXMLDocument != null)
			{
				Result = this.FOpenXMLDocument.EncryptionHandler;
			}
			else if (this.FOpenDocument != null)
			{
				Result = this.FOpenDocument.EncryptionHandler;
			}
			else
			{
				Result = null;
			}
			
			return Result;
		}
		
		/// <summary>
		/// Unlike the getter, the setter throws when the open document is OpenXPS or when nothing
		/// is open.
		/// </summary>
		private void SetEncryptionHandler(TElOfficeCustomEncryptionHandler Value) /*throws Exception*/
		{
			if (this.FBinaryDocument != null)
			{
				this.FBinaryDocument.EncryptionHandler = Value;
			}
			else if (this.FOpenXMLDocument != null)
			{
				this.FOpenXMLDocument.EncryptionHandler = Value;
			}
			else if (this.FOpenDocument != null)
			{
				this.FOpenDocument.EncryptionHandler = Value;
			}
			else
			{
				throw new SBOfficeCommon.EElOfficeDocumentError(733197, "Operation is not supported for this document format");
			}
		}
		
		/// <summary>
		/// Returns 0 when nothing is open, which makes IsSigned false.
		/// </summary>
		private int GetSignatureHandlerCount() /*throws Exception*/
		{
			int Result = 0;
			
			if (this.FBinaryDocument != null)
			{
				Result = this.FBinaryDocument.SignatureHandlerCount;
			}
			else if (this.FOpenXMLDocument != null)
			{
				Result = this.FOpenXMLDocument.SignatureHandlerCount;
			}
			else if (this.FOpenXPSDocument != null)
			{
				Result = this.FOpenXPSDocument.SignatureHandlerCount;
			}
			else if (this.FOpenDocument != null)
			{
				Result = this.FOpenDocument.SignatureHandlerCount;
			}
			else
			{
				Result = 0;
			}
			
			return Result;
		}
		
		/// <summary>
		/// The OpenXML and OpenXPS objects are cast to TElOfficeOpenXMLPackage so that indexer is
		/// used. Index range checks are left to each inner indexer.
		/// </summary>
		private TElOfficeCustomSignatureHandler GetSignatureHandler(int Index) /*throws Exception*/
		{
			TElOfficeCustomSignatureHandler Result = null;
			
			if (this.FBinaryDocument != null)
			{
				Result = this.FBinaryDocument[Index];
			}
			else if (this.FOpenXMLDocument != null)
			{
				Result = ((TElOfficeOpenXMLPackage)this.FOpenXMLDocument)[Index];
			}
			else if (this.FOpenXPSDocument != null)
			{
				Result = ((TElOfficeOpenXMLPackage)this.FOpenXPSDocument)[Index];
			}
			else if (this.FOpenDocument != null)
			{
				Result = this.FOpenDocument[Index];
			}
			else
			{
				// With no document open, every index is reported as out of bounds, including 0.
				throw new SBOfficeCommon.EElOfficeDocumentError(733187, "Index out of bounds ({0})", Index);
			}
			
			return Result;
		}
		
		/// <summary><para>         Extracts additional data from an async state with an unknown kind stored. This is a static method which can be called even if the actual async state is unknown (e.g. will work        for a standard SBUtils.TSBAsyncState as well.        </para></summary>
		/// <param name="State">
		/// The async state.
		/// </param>
		/// <returns>
		/// The additional data stored in the state or an empty array.
		/// </returns>
		public static byte[] ExtractAdditionalDataFromAsyncState(SBDC.TElDCAsyncState State) /*throws Exception*/
		{
			byte[] Result = null;
			
			// Delegates to the default DC request factory, so it needs neither an open document
			// nor an instance.
			Result = SBDCDef.__Global.DefaultDCRequestFactory().ExtractAdditionalData(State);
			
			return Result;
		}
		
		/// <summary>
		/// The owner argument is not used, and both constructors end in the parameterless base
		/// constructor.
		/// </summary>
		public TElOfficeDocument(SBBaseClasses.TSBComponentBase AOwner) : base()
		{
		}
		public TElOfficeDocument() : this(null)
		{
		}
		
		/// <summary><para>         Destructor.         </para></summary>
		public override void Destroy()
		{
			// Close runs before base teardown so the inner document objects are freed while this
			// instance is still intact.
			this.Close();
			base.Destroy();
		}

		public void Open(string FileName) /*throws Exception*/
		{
			this.Open(FileName, false);
		}
		
		/// <summary>
		/// Passes OwnStream as true, so the FileStream created here belongs to the document and is
		/// freed on the failure paths of the stream overload.
		/// </summary>
		public void Open(string FileName, bool ReadOnly) /*throws Exception*/
		{
			this.Close();
			if (ReadOnly)
			{
				// Read access with FileShare.Read lets other processes read the file but not write
				// to it while it is open.
				this.Open(new FileStream(FileName, FileMode.Open, FileAccess.Read, FileShare.Read), true, ReadOnly);
			}
			else
			{
				// ReadWrite access is requested only when the document must accept changes. It
				// still fails on files that cannot be opened for writing.
				this.Open(new FileStream(FileName, FileMode.Open, FileAccess.ReadWrite, FileShare.Read), true, ReadOnly);
			}
		}
		
		public void Open(Stream Stream) /*throws Exception*/
		{
		   this.Open(Stream, false, false);
		}
		
		public void Open(Stream Stream, bool OwnStream) /*throws Exception*/
		{
		   this.Open(Stream, OwnStream, false);
		}
		
		/// <summary><para>         Opens an Office document from a stream.         </para></summary>
		/// <param name="Stream">
		/// A stream containing the document.
		/// </param>
		/// <param name="OwnStream">
		/// If true, the stream will be freed by the object.
		/// </param>
		/// <param name="ReadOnly">
		/// If true, the document will only allow read operations.
		/// </param>
		public void Open(Stream Stream, bool OwnStream, bool ReadOnly) /*throws Exception*/
		{
			// Frees any previously opened document, so the field checks below start from a state
			// where all four fields are null.
			this.Close();
			// Example: a stream whose first eight bytes equal a compound-file signature goes to
			// the binary branch. Bytes matching the four-byte constant go to the archive branch,
			// and anything else, including a stream under eight bytes, goes to the final else
			// branch and throws.
			var documentFormat = this.DetectDocumentFormat(Stream);
			if (documentFormat == SBOfficeCommon.TSBOfficeDocumentFormat.Binary)
			{
			    this.FBinaryDocument = new TElOfficeBinaryDocument();
			    // Stream ownership and read-only mode are handed to the binary object, which from
			    // here on is responsible for the stream.
			    this.FBinaryDocument.Open(Stream, OwnStream, ReadOnly);
			}
			else if (documentFormat == SBOfficeCommon.TSBOfficeDocumentFormat.OpenXML)
			{
			    long FilePosition;
			    TElZipReader ZipReader;
			    TElOfficeZipPackage Package;
			    object Temp;
			    // Taken before the zip reader touches the stream. Because detection rewound the
			    // stream, this is the caller's original position, and it is passed on as the
			    // archive start.
			    FilePosition = Stream.Position;
			    ZipReader = new TElZipReader(null);
			    try
			    {
			        // If the archive cannot be parsed, the reader is freed and, when owned, the
			        // stream too, before the exception is rethrown. No document field has been set
			        // at that point.
			        ZipReader.Open(Stream);
			    }
			    catch (Exception)
			    {
			        Temp = ZipReader;
			        SBUtils.__Global.FreeAndNil(ref Temp);
			        ZipReader = (TElZipReader)Temp;
			        if (OwnStream)
			        {
			            Temp = Stream;
			            SBUtils.__Global.FreeAndNil(ref Temp);
			            Stream = (System.IO.Stream)Temp;
			        }
			        throw;
			    }
			    
			    // The content-types entry is checked before the manifest entry, so an archive
			    // containing both is treated as an OpenXML or OpenXPS package.
			    if (ZipReader.Directory.EntryWithPath("[Content_Types].xml") != null)
			    {
			        Package = new TElOfficeZipPackage();
			        // Attached only for the duration of Package.Open. The handlers are detached
			        // afterwards, and the document object that takes over the package gets its own
			        // subscriptions.
			        Package.OnCreateTemporaryStream += this.HandleCreateTemporaryStream;
			        Package.OnCloseTemporaryStream += this.HandleCloseTemporaryStream;
			        try
			        {
			            // The package receives the zip reader already opened above, plus the
			            // recorded start position, ownership and read-only flags.
			            Package.Open(Stream, FilePosition, OwnStream, ReadOnly, ZipReader);
			        }
			        catch (Exception)
			        {
			            Temp = Package;
			            SBUtils.__Global.FreeAndNil(ref Temp);
			            Package = (TElOfficeZipPackage)Temp;
			            throw;
			        }
			        
			        Package.OnCreateTemporaryStream -= this.HandleCreateTemporaryStream;
			        Package.OnCloseTemporaryStream -= this.HandleCloseTemporaryStream;
			        
			        // A root relationship of one fixed type marks the package as OpenXPS. Without
			        // it, the package is opened as an OpenXML document.
			        if (Package.Relationships.GetRelationshipByType("http://schemas.microsoft.com/xps/2005/06/fixedrepresentation") != null)
			        {
			            this.FOpenXPSDocument = new TElOfficeOpenXPSDocument();
			            this.FOpenXPSDocument.OnCreateTemporaryStream += this.HandleCreateTemporaryStream;
			            this.FOpenXPSDocument.OnCloseTemporaryStream += this.HandleCloseTemporaryStream;
			            this.FOpenXPSDocument.Open(Package);
			        }
			        else
			        {
			            this.FOpenXMLDocument = new TElOfficeOpenXMLDocument();
			            this.FOpenXMLDocument.OnCreateTemporaryStream += this.HandleCreateTemporaryStream;
			            this.FOpenXMLDocument.OnCloseTemporaryStream += this.HandleCloseTemporaryStream;
			            this.FOpenXMLDocument.Open(Package);
			        }
			    }
			    else if (ZipReader.Directory.EntryWithPath("META-INF/manifest.xml") != null)
			    {
			        // The OpenDocument object takes the stream and the already opened zip reader
			        // directly, without a package object in between.
			        this.FOpenDocument = new TElOpenOfficeDocument();
			        this.FOpenDocument.OnCreateTemporaryStream += this.HandleCreateTemporaryStream;
			        this.FOpenDocument.OnCloseTemporaryStream += this.HandleCloseTemporaryStream;
			        this.FOpenDocument.Open(Stream, FilePosition, OwnStream, ReadOnly, ZipReader);
			    }
			    else
			    {
			        // An archive with neither marker entry is rejected. The reader is freed and an
			        // owned stream is released before the error is thrown, so nothing stays
			        // allocated.
			        Temp = ZipReader;
			        SBUtils.__Global.FreeAndNil(ref Temp);
			        ZipReader = (TElZipReader)Temp;
			        if (OwnStream)
			        {
			            Temp = Stream;
			            SBUtils.__Global.FreeAndNil(ref Temp);
			            Stream = (System.IO.Stream)Temp;
			        }
			        throw new SBOfficeCommon.EElOfficeDocumentError(733199, "Invalid document format");
			    }
			}
			else
			{
			    object Temp;
			    // Unrecognised data: an owned stream is freed here because no inner object has
			    // taken it over.
			    if (OwnStream)
			    {
			        Temp = Stream;
			        SBUtils.__Global.FreeAndNil(ref Temp);
			        Stream = (System.IO.Stream)Temp;
			    }
			    throw new SBOfficeCommon.EElOfficeDocumentError(733199, "Invalid document format");
			}
		}
		
		/// <summary><para>         Closes the document.         </para></summary>
		public void Close()
		{
			// Each field is freed and then set back from Temp, leaving all four null. This is safe
			// to call repeatedly and on an empty instance.
			object Temp = this.FBinaryDocument;
			SBUtils.__Global.FreeAndNil(ref Temp);
			this.FBinaryDocument = (TElOfficeBinaryDocument)Temp;
			Temp = this.FOpenXMLDocument;
			SBUtils.__Global.FreeAndNil(ref Temp);
			this.FOpenXMLDocument = (TElOfficeOpenXMLDocument)Temp;
			Temp = this.FOpenXPSDocument;
			SBUtils.__Global.FreeAndNil(ref Temp);
			this.FOpenXPSDocument = (TElOfficeOpenXPSDocument)Temp;
			Temp = this.FOpenDocument;
			SBUtils.__Global.FreeAndNil(ref Temp);
			this.FOpenDocument = (TElOpenOfficeDocument)Temp;
		}
		
		/// <summary><para>         Flushes the changes stored in the temporary files.         </para></summary>
		public void Flush() /*throws Exception*/
		{
			// Throws when no document is open, instead of doing nothing.
			if (this.FBinaryDocument != null)
			{
				this.FBinaryDocument.Flush();
			}
			else if (this.FOpenXMLDocument != null)
			{
				this.FOpenXMLDocument.Flush();
			}
			else if (this.FOpenXPSDocument != null)
			{
				this.FOpenXPSDocument.Flush();
			}
			else if (this.FOpenDocument != null)
			{
				this.FOpenDocument.Flush();
			}
			else
			{
				throw new SBOfficeCommon.EElOfficeDocumentError(733197, "Operation is not supported for this document format");
			}
		}
		
		/// <summary><para>         Decrypts the document and saves the decrypted version to the specified stream.         </para></summary>
		/// <param name="NewStream">
		/// The stream where the decrypted version of the document will be stored.
		/// </param>
		public void DecryptTo(Stream NewStream) /*throws Exception*/
		{
			// Because IsEncrypted is false for OpenXML, OpenXPS and an empty instance, those cases
			// fail here with the not-encrypted error.
			if (!this.IsEncrypted)
			{
				throw new SBOfficeCommon.EElOfficeDocumentError(733196, "Document is not encrypted");
			}
			if (this.FBinaryDocument != null)
			{
				this.FBinaryDocument.DecryptTo(NewStream);
			}
			else
			{
				if (this.FOpenDocument != null)
				{
					this.FOpenDocument.DecryptTo(NewStream);
				}
				else
				{
					throw new SBOfficeCommon.EElOfficeDocumentError(733197, "Operation is not supported for this document format");
				}
			}
		}

        /// <summary>         Encrypts the document and saves the encrypted version to the specified stream.         </summary>
        /// <param name="NewStream">         
		/// The stream where the encrypted version of the document will be stored.         
		/// </param>
        public void EncryptTo(Stream NewStream) /*throws Exception*/
		{
			// Encryptable is not checked here. OpenXPS and an empty instance fall through to the
			// unsupported-format error, and the other formats leave further checks to their own
			// EncryptTo.
			if (this.FBinaryDocument != null)
			{
				this.FBinaryDocument.EncryptTo(NewStream);
			}
			else if (this.FOpenXMLDocument != null)
			{
				this.FOpenXMLDocument.EncryptTo(NewStream);
			}
			else if (this.FOpenDocument != null)
			{
				this.FOpenDocument.EncryptTo(NewStream);
			}
			else
			{
				throw new SBOfficeCommon.EElOfficeDocumentError(733197, "Operation is not supported for this document format");
			}
		}
		
		public int AddSignature(TElOfficeCustomSignatureHandler Handler ) /*throws Exception*/ {
           // By default the document does not take ownership of the handler.
           int res=AddSignature(Handler, false);
            return res;
        }
		
		/// <summary>
		/// Checks that the handler type matches the open format before forwarding. A null handler
		/// fails the type test and raises the invalid-handler error. The returned value comes from
		/// the inner AddSignature unchanged.
		/// </summary>
		public int AddSignature(TElOfficeCustomSignatureHandler Handler, bool OwnHandler) /*throws Exception*/
		{
			int Result = 0;
			
			if (this.FBinaryDocument != null)
			{
				// Binary documents accept only binary signature handlers.
				if (!(Handler is TElOfficeBinaryCustomSignatureHandler))
				{
					throw new SBOfficeCommon.EElOfficeDocumentError(733201, "Invalid signature handler");
				}
				Result = this.FBinaryDocument.AddSignature(Handler as TElOfficeBinaryCustomSignatureHandler, OwnHandler);
			}
			else if (this.FOpenXMLDocument != null)
			{
				// OpenXML and OpenXPS share the OpenXML handler type, so the checks in this branch
				// and the next are identical.
				if (!(Handler is TElOfficeOpenXMLCustomSignatureHandler))
				{
					throw new SBOfficeCommon.EElOfficeDocumentError(733201, "Invalid signature handler");
				}
				Result = this.FOpenXMLDocument.AddSignature(Handler as TElOfficeOpenXMLCustomSignatureHandler, OwnHandler);
			}
			else if (this.FOpenXPSDocument != null)
			{
				if (!(Handler is TElOfficeOpenXMLCustomSignatureHandler))
				{
					throw new SBOfficeCommon.EElOfficeDocumentError(733201, "Invalid signature handler");
				}
				Result = this.FOpenXPSDocument.AddSignature(Handler as TElOfficeOpenXMLCustomSignatureHandler, OwnHandler);
			}
			else if (this.FOpenDocument != null)
			{
				// OpenDocument files need the OpenOffice handler type.
				if (!(Handler is TElOpenOfficeCustomSignatureHandler))
				{
					throw new SBOfficeCommon.EElOfficeDocumentError(733201, "Invalid signature handler");
				}
				Result = this.FOpenDocument.AddSignature(Handler as TElOpenOfficeCustomSignatureHandler, OwnHandler);
			}
			else
			{
				throw new SBOfficeCommon.EElOfficeDocumentError(733197, "Operation is not supported for this document format");
			}
			
			return Result;
		}
		
		/// <summary><para>         Removes a signature handler attached to the document.         </para></summary>
		/// <param name="Index">
		/// Signature handler index.
		/// </param>
		public void RemoveSignature(int Index) /*throws Exception*/
		{
			// The index is passed through unchecked, and each format's RemoveSignature interprets
			// it.
			if (this.FBinaryDocument != null)
			{
				this.FBinaryDocument.RemoveSignature(Index);
			}
			else if (this.FOpenXMLDocument != null)
			{
				this.FOpenXMLDocument.RemoveSignature(Index);
			}
			else if (this.FOpenXPSDocument != null)
			{
				this.FOpenXPSDocument.RemoveSignature(Index);
			}
			else if (this.FOpenDocument != null)
			{
				this.FOpenDocument.RemoveSignature(Index);
			}
			else
			{
				throw new SBOfficeCommon.EElOfficeDocumentError(733197, "Operation is not supported for this document format");
			}
		}
		
		/// <summary><para>         Completes an asynchronous sign operation for the specified handler and DC request state.         </para></summary>
		/// <param name="Handler">
		/// A signature handler.
		/// </param>
		/// <param name="State">
		/// A corresponding DC request state.
		/// </param>
		public void CompleteAsyncSign(TElOfficeCustomSignatureHandler Handler, SBDC.TElDCAsyncState State) /*throws Exception*/
		{
			// Uses the same per-format handler type checks as AddSignature, so a handler taken
			// from one format cannot finish a signature on another.
			if (this.FBinaryDocument != null)
			{
				if (!(Handler is TElOfficeBinaryCustomSignatureHandler))
				{
					throw new SBOfficeCommon.EElOfficeDocumentError(733201, "Invalid signature handler");
				}
				this.FBinaryDocument.CompleteAsyncSign(Handler as TElOfficeBinaryCustomSignatureHandler, State);
			}
			else if (this.FOpenXMLDocument != null)
			{
				if (!(Handler is TElOfficeOpenXMLCustomSignatureHandler))
				{
					throw new SBOfficeCommon.EElOfficeDocumentError(733201, "Invalid signature handler");
				}
				this.FOpenXMLDocument.CompleteAsyncSign(Handler as TElOfficeOpenXMLCustomSignatureHandler, State);
			}
			else if (this.FOpenXPSDocument != null)
			{
				if (!(Handler is TElOfficeOpenXMLCustomSignatureHandler))
				{
					throw new SBOfficeCommon.EElOfficeDocumentError(733201, "Invalid signature handler");
				}
				this.FOpenXPSDocument.CompleteAsyncSign(Handler as TElOfficeOpenXMLCustomSignatureHandler, State);
			}
			else if (this.FOpenDocument != null)
			{
				if (!(Handler is TElOpenOfficeCustomSignatureHandler))
				{
					throw new SBOfficeCommon.EElOfficeDocumentError(733201, "Invalid signature handler");
				}
				this.FOpenDocument.CompleteAsyncSign(Handler as TElOpenOfficeCustomSignatureHandler, State);
			}
			else
			{
				throw new SBOfficeCommon.EElOfficeDocumentError(733197, "Operation is not supported for this document format");
			}
		}
		
		/// <summary><para>         Document format.         </para></summary>
		public SBOfficeCommon.TSBOfficeDocumentFormat DocumentFormat
		{ 
			// Calculated on each read, so the value follows whatever Open or Close last did.
			get
			{
				TElOfficeDocument
				_ = this;
				return _.GetDocumentFormat();
			}

		}

		/// <summary><para>         true if the document is encrypted.         </para></summary>
		public bool IsEncrypted
		{ 
			get
			{
				TElOfficeDocument
				_ = this;
				return _.GetIsEncrypted();
			}

		}

		/// <summary><para>         true if the document is signed.         </para></summary>
		public bool IsSigned
		{ 
			get
			{
				TElOfficeDocument
				_ = this;
				return _.GetIsSigned();
			}

		}

		/// <summary><para>         true if the document can be encrypted.         </para></summary>
		public bool Encryptable
		{ 
			get
			{
				TElOfficeDocument
				_ = this;
				return _.GetEncryptable();
			}

		}

		/// <summary><para>         true if the document can be signed.         </para></summary>
		public bool Signable
		{ 
			get
			{
				TElOfficeDocument
				_ = this;
				return _.GetSignable();
			}

		}

		/// <summary><para>         A number of signature handlers attached to the document.         </para></summary>
		/// <remarks>
		/// <para>
        /// When a signature engine is added to the collection, the document sets the <see cref="P:SBOffice.TElOfficeDocument.IsSigned">IsSigned</see> property to true.<para>
        /// @see SBOffice.TElOfficeCustomSignatureHandler ,SBOffice.TElOfficeBinaryCustomSignatureHandler ,SBOffice.TElOfficeOpenXMLCustomSignatureHandler ,SBOffice.TElOpenOfficeCustomSignatureHandler
        /// </para></para>
		/// </remarks>
		public int SignatureHandlerCount
		{ 
			get
			{
				TElOfficeDocument
				_ = this;
				return _.GetSignatureHandlerCount();
			}

		}

		/// <summary><para>         Returns selected signature handler.         </para></summary>
		/// <param name="Index">
		/// A signature handler index.
		/// </param>
		/// <returns>
		/// A signature handler.
		/// </returns>
		[System.Runtime.CompilerServices.IndexerName("SignatureHandlers")]
		public TElOfficeCustomSignatureHandler this[int Index]
		{
			get
			{
				TElOfficeDocument
				_ = this;
				return _.GetSignatureHandler(Index);
			}

		}

		/// <summary><para>         Binary document.         </para></summary>
		public TElOfficeBinaryDocument BinaryDocument
		{ 
			get
			{
				return this.FBinaryDocument;
			}

		}

		/// <summary><para>         OpenXML document.         </para></summary>
		public TElOfficeOpenXMLDocument OpenXMLDocument
		{ 
			get
			{
				return this.FOpenXMLDocument;
			}

		}

		/// <summary><para>         OpenXPS document.         </para></summary>
		public TElOfficeOpenXPSDocument OpenXPSDocument
		{ 
			get
			{
				return this.FOpenXPSDocument;
			}

		}

		/// <summary><para>         OpenOffice document.         </para></summary>
		public TElOpenOfficeDocument OpenDocument
		{ 
			get
			{
				return this.FOpenDocument;
			}

		}

		/// <summary><para>         Encryption handler to use when encrypting the file.         </para></summary>
		public TElOfficeCustomEncryptionHandler EncryptionHandler
		{ 
			get
			{
				TElOfficeDocument
				_ = this;
				return _.GetEncryptionHandler();
			}
			set
			{
				TElOfficeDocument
				_ = this;
				_.SetEncryptionHandler(value);
			}

		}

		/// <summary><para>         Raised when the object needs to allocate temporary stream.         </para></summary>
		public event SBOfficeCommon.TSBOfficeCreateTemporaryStreamEvent OnCreateTemporaryStream
		{
			add	
			{
				// Delegate.Combine with a null current value returns the added delegate, so the
				// first subscription initialises the field.
				FOnCreateTemporaryStream = Delegate.Combine(FOnCreateTemporaryStream, value) as SBOfficeCommon.TSBOfficeCreateTemporaryStreamEvent;
			}
			remove	
			{
				// Removing the last subscriber leaves the field null, which the Handle methods
				// treat as having no listener.
				FOnCreateTemporaryStream = Delegate.Remove(FOnCreateTemporaryStream, value) as SBOfficeCommon.TSBOfficeCreateTemporaryStreamEvent;
			}
		}

		/// <summary><para>         Raised when the object has to free temporary stream.         </para></summary>
		public event SBOfficeCommon.TSBOfficeCloseTemporaryStreamEvent OnCloseTemporaryStream
		{
			add	
			{
				FOnCloseTemporaryStream = Delegate.Combine(FOnCloseTemporaryStream, value) as SBOfficeCommon.TSBOfficeCloseTemporaryStreamEvent;
			}
			remove	
			{
				FOnCloseTemporaryStream = Delegate.Remove(FOnCloseTemporaryStream, value) as SBOfficeCommon.TSBOfficeCloseTemporaryStreamEvent;
			}
		}

	}
	/*End region "Public interface"*/

}
