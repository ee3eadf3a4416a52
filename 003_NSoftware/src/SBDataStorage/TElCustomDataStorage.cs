using System;
using System.IO;
using System_ = System;
using SBDataStorageUtils;
using SBUtils;

namespace SBDataStorage {
	using SBTypes;
	
	using SBBaseClasses;
	
	[PopulateAsyncMethods(true)]
	public class TElCustomDataStorage : TSBComponentBase {
		/// <summary>
		/// When true, reads, writes and copies skip all metadata and handler logic and call the raw
		/// primitives directly; it also lifts the per-block ban that embedded metadata mode
		/// otherwise imposes.
		/// </summary>
		protected internal bool FPassthroughMode;
		protected internal bool FOverwrite;
		protected internal TElCustomDataStorageSecurityHandler FSecurityHandler;
		/// <summary>
		/// When true, security metadata travels inside the object's own bytes and is read back
		/// through TElProtectedObjectReader, instead of through DSGetSecMetadata.
		/// </summary>
		protected internal bool FEmbeddedMetadataMode;
		/// <summary>
		/// Passed to TElProtectedObjectReader.ReadObjectInfo in DSGetEmbSecMetadata to decide how
		/// the object header is read.
		/// </summary>
		protected internal TSBProtectedObjectReadStrategy FObjectInfoReadStrategy;
		protected internal TSBDataStorageOperationStartEvent FOnOperationStart;
		protected internal TSBDataStorageOperationFinishEvent FOnOperationFinish;
		protected internal TSBDataStorageProgressEvent FOnProgress;
		protected internal TSBFDSSecurityHandlerCreatedEvent FOnSecurityHandlerCreated;
		protected internal TSBFDSSecurityHandlerNeededEvent FOnSecurityHandlerNeeded;
		/// <summary>
		/// Consulted by CreateTemporaryStream; when no listener is attached, a MemoryStream is used
		/// instead.
		/// </summary>
		protected internal TSBDataStorageCreateTemporaryStreamEvent FOnCreateTemporaryStream;
		
		
		/// <summary>
		/// Defaults: passthrough off, overwrite off, external metadata mode, and the
		/// block-read-minimizing strategy for embedded metadata.
		/// </summary>
		public TElCustomDataStorage() : base() {
			FPassthroughMode = false;
			FOverwrite = false;
			FObjectInfoReadStrategy = TSBProtectedObjectReadStrategy.orsMinimizeBlockReads;
			FEmbeddedMetadataMode = false;
		}
		
		/// <summary>
		/// Passes null as the Data context; the base DSAcquireObject throws, so a storage subclass
		/// must override it.
		/// </summary>
		public TElCustomDataStorageObject AcquireObject() {
			TElCustomDataStorageObject result;
			result = DSAcquireObject(null);
			return result;
		}
		
		/// <summary>
		/// The base DSReleaseObject frees the object and sets the caller's reference to null.
		/// </summary>
		public void ReleaseObject(ref TElCustomDataStorageObject Obj) {
			DSReleaseObject(ref Obj, null);
		}
		
		/// <summary>
		/// Starts from the handler cached on the object. DSReadObject may replace Handler through
		/// the ref parameter, either by asking OnSecurityHandlerNeeded or by building one from the
		/// metadata. A different non-null result replaces the cache, so later calls on the same
		/// object skip that lookup.
		/// </summary>
		public void ReadObject(TElCustomDataStorageObject Obj, System.IO.Stream Strm) {
			TElCustomDataStorage _this = this;
			TElCustomDataStorageSecurityHandler Handler;
			if (Obj.FHandler != null) {
				Handler = Obj.FHandler;
			} else {
				Handler = null;
			}
			_this.DSReadObject(Strm, Obj, null, ref Handler);
			// The identity check stops the cached handler from being freed when DSReadObject hands
			// back the very same instance.
			if (Handler != null && Handler != (object)Obj.FHandler) {
				{
					object __tempObject1 = Obj.FHandler;
					SBUtils.__Global.FreeAndNil(ref __tempObject1);
					Obj.FHandler = (TElCustomDataStorageSecurityHandler)__tempObject1;
				}
				Obj.FHandler = Handler;
			}
		}
		
		/// <summary>
		/// Passes Count as 0, and the handler is not cached on the object.
		/// </summary>
		public void WriteObject(TElCustomDataStorageObject Obj, System.IO.Stream Strm, TElCustomDataStorageSecurityHandler Handler) {
			TElCustomDataStorage _this = this;
			_this.DSWriteObject(Strm, 0, Obj, null, Handler);
		}
		
		/// <summary>
		/// Follows the same handler caching pattern as ReadObject, with DSReadBlock doing the work.
		/// </summary>
		public void ReadBlock(TElCustomDataStorageObject Obj, System.IO.Stream Strm, long Offset, long Size, ref long Read) {
			TElCustomDataStorage _this = this;
			TElCustomDataStorageSecurityHandler Handler;
			if (Obj.FHandler != null) {
				Handler = Obj.FHandler;
			} else {
				Handler = null;
			}
			_this.DSReadBlock(Offset, Size, Strm, ref Read, Obj, null, ref Handler);
			if (Handler != null && Handler != (object)Obj.FHandler) {
				{
					object __tempObject2 = Obj.FHandler;
					SBUtils.__Global.FreeAndNil(ref __tempObject2);
					Obj.FHandler = (TElCustomDataStorageSecurityHandler)__tempObject2;
				}
				Obj.FHandler = Handler;
			}
		}
		
		/// <summary>
		/// Count is taken from Strm.Length whatever Strm.Position is, so the stream must report a
		/// length.
		/// </summary>
		public void WriteBlock(TElCustomDataStorageObject Obj, System.IO.Stream Strm, TElCustomDataStorageSecurityHandler Handler, long Offset, ref long Written) {
			TElCustomDataStorage _this = this;
			_this.DSWriteBlock(Strm, Strm.Length, Offset, ref Written, Obj, null, Handler);
		}
		
		/// <summary>
		/// The base DSDeleteObject only frees the object and nils the reference; removing stored
		/// data is up to subclasses.
		/// </summary>
		public void DeleteObject(ref TElCustomDataStorageObject Obj) {
			DSDeleteObject(ref Obj, null);
		}
		
		/// <summary>
		/// The cached handler is freed first, so it is gone even if the lookup below throws. Empty
		/// metadata means an unprotected object: null is returned and FHandler stays null.
		/// Otherwise the factory builds a handler from the metadata, and the instance returned is
		/// the same one cached on the object.
		/// </summary>
		public TElCustomDataStorageSecurityHandler GetProtectionInfo(TElCustomDataStorageObject Obj) {
			TElCustomDataStorageSecurityHandler result;
			result = null;
			byte[] Md = null;
			if (Obj.FHandler != null) {
				{
					object __tempObject3 = Obj.FHandler;
					SBUtils.__Global.FreeAndNil(ref __tempObject3);
					Obj.FHandler = (TElCustomDataStorageSecurityHandler)__tempObject3;
				}
			}
			if (FEmbeddedMetadataMode) {
				if (!DSGetEmbSecMetadata(Obj, null, ref Md)) {
					// DSGetEmbSecMetadata returns false when an exception inside it was swallowed
					// by the default exception handler.
					throw new EElDataStorageError("Bad security info");
				}
			} else if (!DSGetSecMetadata(Obj, null, ref Md)) {
				throw new EElDataStorageError("Object does not exist");
			}
			int MdLen = Md != null ? Md.Length : 0;
			if (MdLen > 0) {
				result = __Global.DataStorageSecurityHandlersFactory().CreateInstanceFromMetadata(Md);
				SBUtils.__Global.ReleaseArray(ref Md);
				Obj.FHandler = result;
			}
			return result;
		}
		
		/// <summary>
		/// The base DSList throws, so listing needs a subclass override.
		/// </summary>
		public void List(TElDataStorageObjectList Objs) {
			DSList(null, Objs);
		}
		
		/// <summary>
		/// Only a cached handler that can decrypt is passed on. Otherwise DSCopyObject looks one
		/// up, and any new handler it resolves is cached on the source object as in ReadObject.
		/// </summary>
		public TElCustomDataStorageObject CopyObject(TElCustomDataStorageObject Obj, TElCustomDataStorageSecurityHandler NewHandler) {
			TElCustomDataStorage _this = this;
			TElCustomDataStorageSecurityHandler Handler;
			if (Obj.FHandler != null && Obj.FHandler.CanDecrypt()) {
				Handler = Obj.FHandler;
			} else {
				Handler = null;
			}
			TElCustomDataStorageObject result = _this.DSCopyObject(Obj, null, ref Handler, NewHandler);
			if (Handler != null && Handler != (object)Obj.FHandler) {
				{
					object __tempObject4 = Obj.FHandler;
					SBUtils.__Global.FreeAndNil(ref __tempObject4);
					Obj.FHandler = (TElCustomDataStorageSecurityHandler)__tempObject4;
				}
				Obj.FHandler = Handler;
			}
			return result;
		}
		
		
		public virtual bool PassthroughMode {
			get {
				return FPassthroughMode;
			}
			set {
				FPassthroughMode = value;
			}
		}
		
		
		public virtual bool Overwrite {
			get {
				return FOverwrite;
			}
			set {
				FOverwrite = value;
			}
		}
		
		
		public TElCustomDataStorageSecurityHandler SecurityHandler {
			get {
				return FSecurityHandler;
			}
			set {
				TElCustomDataStorage _this = this;
				_this.SetSecurityHandler(value);
			}
		}
		
		public TSBProtectedObjectReadStrategy ObjectInfoReadStrategy {
			get {
				return FObjectInfoReadStrategy;
			}
			set {
				FObjectInfoReadStrategy = value;
			}
		}
		
		
		/// <summary>
		/// Goes through the virtual GetEmbeddedMetadataMode and SetEmbeddedMetadataMode, which
		/// subclasses may override.
		/// </summary>
		public virtual bool EmbeddedMetadataMode {
			get {
				return GetEmbeddedMetadataMode();
			}
			set {
				SetEmbeddedMetadataMode(value);
			}
		}
		
		/// <summary>
		/// Event accessors combine into the F* delegate fields, which the DS* notifier methods
		/// invoke directly.
		/// </summary>
		public event TSBDataStorageProgressEvent OnProgress {
			add {
				FOnProgress = System_.Delegate.Combine(FOnProgress, value) as TSBDataStorageProgressEvent;
			}
			remove {
				FOnProgress = System_.Delegate.Remove(FOnProgress, value) as TSBDataStorageProgressEvent;
			}
		}
		
		public event TSBDataStorageOperationStartEvent OnOperationStart {
			add {
				FOnOperationStart = System_.Delegate.Combine(FOnOperationStart, value) as TSBDataStorageOperationStartEvent;
			}
			remove {
				FOnOperationStart = System_.Delegate.Remove(FOnOperationStart, value) as TSBDataStorageOperationStartEvent;
			}
		}
		
		public event TSBDataStorageOperationFinishEvent OnOperationFinish {
			add {
				FOnOperationFinish = System_.Delegate.Combine(FOnOperationFinish, value) as TSBDataStorageOperationFinishEvent;
			}
			remove {
				FOnOperationFinish = System_.Delegate.Remove(FOnOperationFinish, value) as TSBDataStorageOperationFinishEvent;
			}
		}
		
		public event TSBFDSSecurityHandlerNeededEvent OnSecurityHandlerNeeded {
			add {
				FOnSecurityHandlerNeeded = System_.Delegate.Combine(FOnSecurityHandlerNeeded, value) as TSBFDSSecurityHandlerNeededEvent;
			}
			remove {
				FOnSecurityHandlerNeeded = System_.Delegate.Remove(FOnSecurityHandlerNeeded, value) as TSBFDSSecurityHandlerNeededEvent;
			}
		}
		
		public event TSBFDSSecurityHandlerCreatedEvent OnSecurityHandlerCreated {
			add {
				FOnSecurityHandlerCreated = System_.Delegate.Combine(FOnSecurityHandlerCreated, value) as TSBFDSSecurityHandlerCreatedEvent;
			}
			remove {
				FOnSecurityHandlerCreated = System_.Delegate.Remove(FOnSecurityHandlerCreated, value) as TSBFDSSecurityHandlerCreatedEvent;
			}
		}
		
		/// <summary>
		/// The base reports every feature as unsupported.
		/// </summary>
		protected internal virtual bool DSIsFeatureSupported(TSBDSDataStorageFeature Feat) {
			bool result = false;
			return result;
		}
		
		/// <summary>
		/// The DSRaw* primitives move bytes without any security processing; the base versions
		/// throw, so each storage subclass overrides the ones it supports.
		/// </summary>
		protected internal virtual void DSRawWriteBlock(System.IO.Stream Stream, long Count, long Offset, byte[] SecMetadata, bool OverwriteMetadata, ref long Written, TElCustomDataStorageObject Obj, object Data, TSBDataStorageProgressFunc ProgressFunc) {
			throw new EElDataStorageError("Unsupported operation");
		}
		
		protected internal virtual void DSRawWriteObject(System.IO.Stream Stream, long Count, byte[] SecMetadata, TElCustomDataStorageObject Obj, object Data, TSBDataStorageProgressFunc ProgressFunc) {
			throw new EElDataStorageError("Unsupported operation");
		}
		
		protected internal virtual void DSRawReadBlock(long Offset, long Size, System.IO.Stream Stream, ref long Read, TElCustomDataStorageObject Obj, object Data, TSBDataStorageProgressFunc ProgressFunc) {
			throw new EElDataStorageError("Unsupported operation");
		}
		
		protected internal virtual void DSRawReadObject(System.IO.Stream Stream, TElCustomDataStorageObject Obj, object Data, TSBDataStorageProgressFunc ProgressFunc) {
			throw new EElDataStorageError("Unsupported operation");
		}
		
		protected internal virtual TElCustomDataStorageObject DSRawCopyObject(TElCustomDataStorageObject Obj, object Data, byte[] SecMetadata, bool PreserveMetadata, TSBDataStorageProgressFunc ProgressFunc) {
			throw new EElDataStorageError("Unsupported operation");
		}
		
		/// <summary>
		/// Callers treat false as "object does not exist" and an empty array as an unprotected
		/// object.
		/// </summary>
		protected internal virtual bool DSGetSecMetadata(TElCustomDataStorageObject Obj, object Data, ref byte[] SecMetadata) {
			throw new EElDataStorageError("Unsupported operation");
		}
		
		protected internal virtual void DSSetSecMetadata(byte[] SecMetadata, TElCustomDataStorageObject Obj, object Data) {
			throw new EElDataStorageError("Unsupported operation");
		}
		
		/// <summary>
		/// Reads the object header through a TElProtectedObjectReader whose block reads are served
		/// by HandleProtObjReaderReadBlock, which calls DSRawReadBlock directly and so is not
		/// blocked by the per-block ban. The raw size and a secured flag are recorded on Obj, and a
		/// copy of the metadata is returned. If DefaultExceptionHandler returns false for an
		/// exception, that exception is swallowed and false is returned.
		/// </summary>
		protected internal virtual bool DSGetEmbSecMetadata(TElCustomDataStorageObject Obj, object Data, ref byte[] SecMetadata) {
			TElCustomDataStorage _this = this;
			bool result = false;
			if (!FEmbeddedMetadataMode) {
				throw new EElDataStorageError("Operation is unsupported in external metadata mode");
			}
			try {
				TElProtectedObjectReader Reader = null;
				TElDSReadObjectProps RP = new TElDSReadObjectProps(null,
					Obj, Data, null);
				try {
					Reader = new TElProtectedObjectReader();
					Reader.Tag = RP;
					Reader.OnReadBlock += new TSBProtectedObjectBlockReadEvent(HandleProtObjReaderReadBlock);
					Reader.ReadObjectInfo(FObjectInfoReadStrategy);
					if (Obj != null) {
						// The object counts as secured when the reader finds its metadata at any
						// of the four listed locations.
						Obj.FSecured = Reader.MetadataLocation == TSBProtectedObjectMetadataLocation.omlExternal || Reader.MetadataLocation == TSBProtectedObjectMetadataLocation.omlExternalObject || Reader.MetadataLocation == TSBProtectedObjectMetadataLocation.omlBeginning || Reader.MetadataLocation == TSBProtectedObjectMetadataLocation.omlEnd;
						Obj.FRawSize = Reader.ObjectSize;
					}
					// A copy is taken because the reader, which owns the original, is freed in the
					// finally block.
					SecMetadata = SBUtils.__Global.CloneArray(Reader.Metadata);
					result = true;
				} finally {
					{
						object __tempObject5 = Reader;
						SBUtils.__Global.FreeAndNil(ref __tempObject5);
						Reader = (TElProtectedObjectReader)__tempObject5;
					}
					{
						object __tempObject6 = RP;
						SBUtils.__Global.FreeAndNil(ref __tempObject6);
						RP = (TElDSReadObjectProps)__tempObject6;
					}
				}
			} catch (Exception E) {
				if (SBBaseClasses.__Global.DefaultExceptionHandler(E, _this.InternalObjectID)) {
					throw;
				}
			}
			return result;
		}
		
		/// <summary>
		/// Fired only after the factory in CreateSecurityHandler has built a handler, letting
		/// listeners configure it, for example with keys.
		/// </summary>
		protected internal virtual void DSSecurityHandlerCreated(TElCustomDataStorageSecurityHandler Handler, TElCustomDataStorageObject Obj, object Data) {
			if (FOnSecurityHandlerCreated != null) {
				FOnSecurityHandlerCreated(this, Obj, Data, Handler);
			}
		}
		
		/// <summary>
		/// Handler is reset first, so a listener that leaves it untouched yields null and the
		/// caller falls back to the metadata factory.
		/// </summary>
		protected internal virtual void DSSecurityHandlerNeeded(TElCustomDataStorageObject Obj, object Data, ref TElCustomDataStorageSecurityHandler Handler) {
			Handler = null;
			if (FOnSecurityHandlerNeeded != null) {
				FOnSecurityHandlerNeeded(this, Obj, Data, ref Handler);
			}
		}
		
		protected internal virtual TElCustomDataStorageObject DSAcquireObject(object Data) {
			throw new EElDataStorageError("Unsupported operation");
		}
		
		/// <summary>
		/// The base version frees the object and nils the caller's reference through ref.
		/// </summary>
		protected internal virtual void DSReleaseObject(ref TElCustomDataStorageObject Obj, object Data) {
			{
				object __tempObject7 = Obj;
				SBUtils.__Global.FreeAndNil(ref __tempObject7);
				Obj = (TElCustomDataStorageObject)__tempObject7;
			}
		}
		
		protected internal virtual void DSDeleteObject(ref TElCustomDataStorageObject Obj, object Data) {
			{
				object __tempObject8 = Obj;
				SBUtils.__Global.FreeAndNil(ref __tempObject8);
				Obj = (TElCustomDataStorageObject)__tempObject8;
			}
		}
		
		protected internal virtual void DSList(object Data, TElDataStorageObjectList ObjList) {
			throw new EElDataStorageError("Unsupported operation");
		}
		
		/// <summary>
		/// Guard wrapper: per-block writes cannot keep embedded metadata consistent, so they are
		/// refused unless passthrough is on.
		/// </summary>
		protected internal void DSSafeRawWriteBlock(System.IO.Stream Stream, long Count, long Offset, byte[] SecMetadata, bool OverwriteMetadata, ref long Written, TElCustomDataStorageObject Obj, object Data, TSBDataStorageProgressFunc ProgressFunc) {
			if (FEmbeddedMetadataMode && !FPassthroughMode) {
				throw new EElDataStorageError("Per block access is not supported in this mode");
			}
			DSRawWriteBlock(Stream, Count, Offset, SecMetadata, OverwriteMetadata,
				ref Written, Obj, Data, ProgressFunc);
		}
		
		/// <summary>
		/// In embedded mode without passthrough, the source is wrapped in an upload stream that
		/// carries SecMetadata and reserves room for the handler's largest trailer. The raw write
		/// then gets that wrapper with Count 0 and empty metadata, since the metadata now travels
		/// inside the bytes. Tag holds the handler so HandleProtObjStmTrailerNeeded can ask it for
		/// the trailer. With no handler, the reserved trailer size is 0.
		/// </summary>
		protected internal void DSSafeRawWriteObject(System.IO.Stream Stream, long Count, byte[] SecMetadata, TElCustomDataStorageObject Obj, TElCustomDataStorageSecurityHandler Handler, object Data, TSBDataStorageProgressFunc ProgressFunc) {
			TElCustomDataStorage _this = this;
			if (FEmbeddedMetadataMode && !FPassthroughMode) {
				int TrlSize = Handler != null ? Handler.GetMaxTrailerSize() : 0;
				TElProtectedObjectUploadStream UploadMgr = _this.PrepareProtObjWriteStream(Stream, SecMetadata, TrlSize);
				try {
					UploadMgr.Tag = Handler;
					DSRawWriteObject(UploadMgr, 0, SBUtils.__Global.EmptyArray(), Obj, Data, ProgressFunc);
				} finally {
					{
						object __tempObject9 = UploadMgr;
						SBUtils.__Global.FreeAndNil(ref __tempObject9);
						UploadMgr = (TElProtectedObjectUploadStream)__tempObject9;
					}
				}
			} else {
				DSRawWriteObject(Stream, Count, SecMetadata, Obj, Data, ProgressFunc);
			}
		}
		
		/// <summary>
		/// Guard wrapper with the same mode rule as DSSafeRawWriteBlock.
		/// </summary>
		protected internal void DSSafeRawReadBlock(long Offset, long Size, System.IO.Stream Stream, ref long Read, TElCustomDataStorageObject Obj, TElCustomDataStorageSecurityHandler Handler, object Data, TSBDataStorageProgressFunc ProgressFunc) {
			if (FEmbeddedMetadataMode && !FPassthroughMode) {
				throw new EElDataStorageError("Per block access is not supported in this mode");
			}
			DSRawReadBlock(Offset, Size, Stream, ref Read, Obj, Data, ProgressFunc);
		}
		
		/// <summary>
		/// In embedded mode without passthrough, the raw read writes into a download stream whose
		/// events do the rest: the header event records size and secured state, the metadata event
		/// resolves a handler, the output event picks a handler processing stream or the plain
		/// destination, and the trailer event passes the trailer to the handler. RP carries the
		/// destination, object, context and handler across these events.
		/// </summary>
		protected internal void DSSafeRawReadObject(System.IO.Stream Stream, TElCustomDataStorageObject Obj, TElCustomDataStorageSecurityHandler Handler, object Data, TSBDataStorageProgressFunc ProgressFunc) {
			if (FEmbeddedMetadataMode && !FPassthroughMode) {
				TElProtectedObjectDownloadStream DownloadStream = new TElProtectedObjectDownloadStream(null, false);
				try {
					DownloadStream.OnHeaderProcessed += new TNotifyEvent(HandleUnprotObjStreamHeaderProcessed);
					DownloadStream.OnObjectReadBegin += new TNotifyEvent(HandleUnprotObjStreamReadBegin);
					DownloadStream.OnObjectReadEnd += new TNotifyEvent(HandleUnprotObjStreamReadEnd);
					DownloadStream.OnObjectRead += new TSBProtectedObjectReadEvent(HandleUnprotObjStreamRead);
					DownloadStream.OnMetadataReceived += new TSBProtectedObjectMetadataReceivedEvent(HandleUnprotObjStreamMDReceived);
					DownloadStream.OnTrailerReceived += new TSBProtectedObjectMetadataReceivedEvent(HandleUnprotObjStreamTrailerReceived);
					DownloadStream.OnOutputStreamNeeded += new TSBProtectedObjectOutputStreamNeededEvent(HandleUnprotObjStreamOutputStreamNeeded);
					TElDSReadObjectProps RP = new TElDSReadObjectProps(Stream, Obj, Data, Handler);
					try {
						DownloadStream.Tag = RP;
						DSRawReadObject(DownloadStream, Obj, Data, ProgressFunc);
						// Pushes any bytes the download stream still buffers out to the
						// destination before cleanup.
						DownloadStream.FlushCachedData();
					} finally {
						// Releases the processing stream that
						// HandleUnprotObjStreamOutputStreamNeeded got from the handler. The
						// download stream's destination is tried first, then its reader's
						// destination.
						if (RP.Handler != null) {
							if (DownloadStream.DestStream != null) {
								RP.Handler.ReleaseProcessingStream(DownloadStream.DestStream);
							} else {
								if (DownloadStream.Reader != null && DownloadStream.Reader.DestStream != null) {
									RP.Handler.ReleaseProcessingStream(DownloadStream.Reader.DestStream);
								}
							}
						}
						{
							object __tempObject10 = RP;
							SBUtils.__Global.FreeAndNil(ref __tempObject10);
							RP = (TElDSReadObjectProps)__tempObject10;
						}
					}
				} finally {
					{
						object __tempObject11 = DownloadStream;
						SBUtils.__Global.FreeAndNil(ref __tempObject11);
						DownloadStream = (TElProtectedObjectDownloadStream)__tempObject11;
					}
				}
			} else {
				DSRawReadObject(Stream, Obj, Data, ProgressFunc);
			}
		}
		
		/// <summary>
		/// Steps are passthrough, then a metadata lookup whose result Unsec stores. With empty
		/// metadata, no handler means a plain raw write. A handler with Unsec false writes through
		/// the handler. A handler with Unsec true throws, because the object exists unprotected.
		/// With non-empty metadata, a handler is resolved from the caller, the event or the
		/// factory, and used. That handler is not returned to the caller.
		/// </summary>
		protected internal void DSWriteBlock(System.IO.Stream Stream, long Count, long Offset, ref long Written, TElCustomDataStorageObject Obj, object Data, TElCustomDataStorageSecurityHandler Handler) {
			TElCustomDataStorage _this = this;
			if (FEmbeddedMetadataMode && !FPassthroughMode) {
				throw new EElDataStorageError("Per block access is not supported in this mode");
			}
			if (FPassthroughMode) {
				DSRawWriteBlock(Stream, Count, Offset, SBUtils.__Global.EmptyArray(), 
					true, ref Written, Obj, Data, new TSBDataStorageProgressFunc(DSDefaultProgressFunc));
			} else {
				byte[] Md = null;
				bool Unsec = DSGetSecMetadata(Obj, Data, ref Md);
				try {
					int MdLen = Md != null ? Md.Length : 0;
					if (MdLen == 0) {
						if (Handler == null) {
							_this.DSSafeRawWriteBlock(Stream, Count, Offset, SBUtils.__Global.EmptyArray(), 
								true, ref Written, Obj, Data, new TSBDataStorageProgressFunc(DSDefaultProgressFunc));
						} else {
							if (!Unsec) {
								Handler.WriteBlock(this, Stream, Count, Offset, 
									ref Written, Obj, Data);
							} else {
								throw new EElDataStorageError("Object is stored in unencrypted form");
							}
						}
					} else {
						if (Handler == null) {
							Handler = _this.RequestExistingSecurityHandler(Obj, Data);
						}
						if (Handler == null) {
							Handler = _this.CreateSecurityHandler(Md, Obj, Data);
						}
						if (Handler == null) {
							throw new EElDataStorageError("Failed to create security handler of the needed type");
						}
						// An existing protected object can be written through only with a handler
						// that can decrypt.
						if (Unsec && !Handler.CanDecrypt()) {
							throw new EElDataStorageError("Encryption key is not available");
						}
						Handler.WriteBlock(this, Stream, Count, Offset, ref Written, Obj, Data);
					}
				} finally {
					// Md is released on every path, including the throws above.
					SBUtils.__Global.ReleaseArray(ref Md);
				}
			}
		}
		
		/// <summary>
		/// Without a handler, or in passthrough mode, the object is written raw with empty
		/// metadata; otherwise the handler performs the whole write.
		/// </summary>
		protected internal void DSWriteObject(System.IO.Stream Stream, long Count, TElCustomDataStorageObject Obj, object Data, TElCustomDataStorageSecurityHandler Handler) {
			if (1 - SBUtils.__Global.GetTimeLen() != 0) {
				__Global.TickCounter();
			}
			if (Handler == null || FPassthroughMode) {
				DSRawWriteObject(Stream, Count, SBUtils.__Global.EmptyArray(), Obj, Data, new TSBDataStorageProgressFunc(DSDefaultProgressFunc));
			} else {
				Handler.WriteObject(this, Stream, Count, Obj, Data);
			}
		}
		
		/// <summary>
		/// Order of checks: passthrough reads raw. A given handler that can decrypt reads directly,
		/// with no metadata lookup. Otherwise the metadata decides: empty means a raw read, and
		/// non-empty means the handler is resolved and returned through ref so ReadBlock can cache
		/// it. A given handler that cannot decrypt is still used for non-empty metadata, because
		/// the request and factory steps run only when Handler is null.
		/// </summary>
		protected internal void DSReadBlock(long Offset, long Size, System.IO.Stream Dest, ref long Read, TElCustomDataStorageObject Obj, object Data, ref TElCustomDataStorageSecurityHandler Handler) {
			TElCustomDataStorage _this = this;
			if (FEmbeddedMetadataMode && !FPassthroughMode) {
				throw new EElDataStorageError("Per block access is not supported in this mode");
			}
			if (FPassthroughMode) {
				DSRawReadBlock(Offset, Size, Dest, ref Read, Obj, Data, new TSBDataStorageProgressFunc(DSDefaultProgressFunc));
			} else if (Handler != null && Handler.CanDecrypt()) {
				Handler.ReadBlock(this, Offset, Size, Dest, ref Read, Obj, Data);
			} else {
				byte[] Md = null;
				if (!DSGetSecMetadata(Obj, Data, ref Md)) {
					throw new EElDataStorageError("Object does not exist");
				}
				try {
					int MdLen = Md != null ? Md.Length : 0;
					if (MdLen == 0) {
						_this.DSSafeRawReadBlock(Offset, Size, Dest, ref Read, Obj, null, Data,
							new TSBDataStorageProgressFunc(DSDefaultProgressFunc));
					} else {
						if (Handler == null) {
							Handler = _this.RequestExistingSecurityHandler(Obj, Data);
						}
						if (Handler == null) {
							Handler = _this.CreateSecurityHandler(Md, Obj, Data);
						}
						if (Handler == null) {
							throw new EElDataStorageError("Failed to create security handler of the needed type");
						}
						Handler.ReadBlock(this, Offset, Size, Dest, ref Read, Obj, Data);
					}
				} finally {
					SBUtils.__Global.ReleaseArray(ref Md);
				}
			}
		}
		
		/// <summary>
		/// Follows the same order as DSReadBlock. In embedded mode the metadata is in the stream
		/// itself, so the read goes to DSSafeRawReadObject with no handler. The handler resolved
		/// there by HandleUnprotObjStreamMDReceived stays in the read props and is not returned
		/// through Handler.
		/// </summary>
		protected internal void DSReadObject(System.IO.Stream Dest, TElCustomDataStorageObject Obj, object Data, ref TElCustomDataStorageSecurityHandler Handler) {
			TElCustomDataStorage _this = this;
			if (1 - SBUtils.__Global.GetTimeLen() != 0) {
				__Global.TickCounter();
			}
			if (FPassthroughMode) {
				DSRawReadObject(Dest, Obj, Data, new TSBDataStorageProgressFunc(DSDefaultProgressFunc));
			} else if (Handler != null && Handler.CanDecrypt()) {
				Handler.ReadObject(this, Dest, Obj, Data);
			} else {
				if (!FEmbeddedMetadataMode) {
					byte[] Md = null;
					if (!DSGetSecMetadata(Obj, Data, ref Md)) {
						throw new EElDataStorageError("Object does not exist");
					}
					try {
						int MdLen = Md != null ? Md.Length : 0; 
						if (MdLen == 0) {
							_this.DSSafeRawReadObject(Dest, Obj, null, Data,
								new TSBDataStorageProgressFunc(DSDefaultProgressFunc));
						} else {
							if (Handler == null) {
								Handler = _this.RequestExistingSecurityHandler(Obj, Data);
							}
							if (Handler == null) {
								Handler = _this.CreateSecurityHandler(Md, Obj, Data);
							}
							if (Handler == null) {
								throw new EElDataStorageError("Failed to create security handler of the needed type");
							}
							Handler.ReadObject(this, Dest, Obj, Data);
						}
					} finally {
						SBUtils.__Global.ReleaseArray(ref Md);
					}
				} else {
					_this.DSSafeRawReadObject(Dest, Obj, null, Data, new TSBDataStorageProgressFunc(DSDefaultProgressFunc));
				}
			}
		}
		
		/// <summary>
		/// Adapts raw-primitive progress calls to OnProgress; Data is ignored, and a listener can
		/// set Cancel through ref.
		/// </summary>
		protected internal void DSDefaultProgressFunc(TSBDataStorageOperation Operation, long Total, long Current, object Data, ref bool Cancel) {
			if (FOnProgress != null) {
				FOnProgress(this, Operation, Total, Current, ref Cancel);
			}
		}
		
		/// <summary>
		/// Passthrough and embedded modes copy raw with PreserveMetadata true, so metadata goes
		/// along unchanged. Otherwise the data key comes from a handler that can decrypt, or from
		/// one resolved through the metadata. An unprotected source copies raw only when NewHandler
		/// is null. A protected source needs a compatible NewHandler, which receives the key and
		/// the auth settings of the source handler and then performs the copy.
		/// </summary>
		protected internal TElCustomDataStorageObject DSCopyObject(TElCustomDataStorageObject Obj, object Data, ref TElCustomDataStorageSecurityHandler Handler, TElCustomDataStorageSecurityHandler NewHandler) {
			TElCustomDataStorage _this = this;
			byte[] Md = null;
			byte[] EK;
			TElCustomDataStorageObject result = null;
			if (FPassthroughMode || FEmbeddedMetadataMode) {
				result = DSRawCopyObject(Obj, Data, SBUtils.__Global.EmptyArray(), true,
					new TSBDataStorageProgressFunc(DSDefaultProgressFunc));
			} else {
				if (Handler != null && Handler.CanDecrypt()) {
					EK = Handler.GetDataEncryptionKey();
				} else {
					if (!DSGetSecMetadata(Obj, Data, ref Md)) {
						throw new EElDataStorageError("Object does not exist");
					}
					try {
						int MdLen = Md != null ? Md.Length : 0;
						if (MdLen == 0) {
							if (NewHandler != null) {
								throw new EElDataStorageError("Cannot copy unprotected object to protected");
							}
							result = DSRawCopyObject(Obj, Data, SBUtils.__Global.EmptyArray(), true,
								new TSBDataStorageProgressFunc(DSDefaultProgressFunc));
							// The early return still runs the finally block, which releases Md.
							return result;
						}
						if (Handler == null) {
							Handler = _this.RequestExistingSecurityHandler(Obj, Data);
						}
						if (Handler == null) {
							Handler = _this.CreateSecurityHandler(Md, Obj, Data);
						}
						if (Handler == null) {
							throw new EElDataStorageError("Failed to create security handler of the needed type");
						}
						EK = Handler.GetDataEncryptionKey();
					} finally {
						SBUtils.__Global.ReleaseArray(ref Md);
					}
				}
				try {
					if (NewHandler == null) {
						throw new EElDataStorageError("Cannot copy protected object to unprotected");
					}
					if (!Handler.CanCopyWith(NewHandler)) {
						throw new EElDataStorageError("Incompatible destination security handler or its configuration");
					}
					// EK is released in the finally block below, after NewHandler has taken it.
					NewHandler.SetDataEncryptionKey(EK);
					NewHandler.AssignAuthSettings(Handler);
					result = NewHandler.CopyObject(this, Obj, Data);
				} finally {
					SBUtils.__Global.ReleaseArray(ref EK);
				}
			}
			return result;
		}
		
		/// <summary>
		/// Raises OnOperationStart and turns a Cancel set by any listener into an exception, so the
		/// operation does not start.
		/// </summary>
		protected internal void DSStartOperation(TSBDataStorageOperation Operation) {
			bool Cancel = false;
			if (FOnOperationStart != null) {
				FOnOperationStart(this, Operation, ref Cancel);
			}
			if (Cancel) {
				throw new EElDataStorageError("Synchronous operation has been cancelled");
			}
		}
		
		protected internal void DSFinishOperation(TSBDataStorageOperation Operation) {
			if (FOnOperationFinish != null) {
				FOnOperationFinish(this, Operation);
			}
		}
		
		/// <summary>
		/// Returns whatever handler an OnSecurityHandlerNeeded listener supplies, or null.
		/// </summary>
		protected internal TElCustomDataStorageSecurityHandler RequestExistingSecurityHandler(TElCustomDataStorageObject Obj, object Data) {
			TElCustomDataStorageSecurityHandler result = null;
			DSSecurityHandlerNeeded(Obj, Data, ref result);
			return result;
		}
		
		/// <summary>
		/// Returns null when the factory cannot build a handler from the metadata;
		/// OnSecurityHandlerCreated fires only on success.
		/// </summary>
		protected internal TElCustomDataStorageSecurityHandler CreateSecurityHandler(byte[] SecMetadata, TElCustomDataStorageObject Obj, object Data) {
			TElCustomDataStorageSecurityHandler result = __Global.DataStorageSecurityHandlersFactory().CreateInstanceFromMetadata(SecMetadata);
			if (result != null) {
				DSSecurityHandlerCreated(result, Obj, Data);
			}
			return result;
		}
		
		/// <summary>
		/// Records the raw size and secured state on the object once the download stream has parsed
		/// the header, using the same rule as DSGetEmbSecMetadata.
		/// </summary>
		protected internal void HandleUnprotObjStreamHeaderProcessed(object Sender) {
			TElDSReadObjectProps RP = (Sender as TElProtectedObjectDownloadStream).Tag as TElDSReadObjectProps;
			if (RP != null && RP.FObj != null) {
				RP.FObj.FSecured = (Sender as TElProtectedObjectDownloadStream).Reader.MetadataLocation == TSBProtectedObjectMetadataLocation.omlExternal || (Sender as TElProtectedObjectDownloadStream).Reader.MetadataLocation == TSBProtectedObjectMetadataLocation.omlExternalObject || (Sender as TElProtectedObjectDownloadStream).Reader.MetadataLocation == TSBProtectedObjectMetadataLocation.omlBeginning || (Sender as TElProtectedObjectDownloadStream).Reader.MetadataLocation == TSBProtectedObjectMetadataLocation.omlEnd;
				RP.FObj.FRawSize = (Sender as TElProtectedObjectDownloadStream).Reader.ObjectSize;
			}
		}
		
		/// <summary>
		/// Empty metadata marks an unprotected object and leaves the read props unchanged.
		/// Otherwise the handler is resolved in the usual order (existing, event, factory) and
		/// stored in the read props, so the output-stream and trailer events use it.
		/// </summary>
		protected internal void HandleUnprotObjStreamMDReceived(object Sender, byte[] Metadata) {
			TElCustomDataStorage _this = this;
			TElDSReadObjectProps RP = (Sender as TElProtectedObjectDownloadStream).Tag as TElDSReadObjectProps;
			int LD = Metadata != null ? Metadata.Length : 0;
			if (LD == 0) {
				return;
			}
			TElCustomDataStorageSecurityHandler Handler = RP.Handler;
			if (Handler == null) {
				Handler = _this.RequestExistingSecurityHandler(RP.Obj, RP.Data);
			}
			if (Handler == null) {
				Handler = _this.CreateSecurityHandler(Metadata, RP.Obj, RP.Data);
			}
			if (Handler == null) {
				throw new EElDataStorageError("Failed to create security handler of the needed type");
			}
			RP.FHandler = Handler;
		}
		
		protected internal void HandleUnprotObjStreamReadBegin(object Sender) {
		}
		
		protected internal void HandleUnprotObjStreamReadEnd(object Sender) {
		}
		
		protected internal void HandleUnprotObjStreamRead(object Sender, byte[] Buffer, int StartIndex, int Size) {
		}
		
		/// <summary>
		/// Hands the trailer found after the object data to the handler, if one was resolved.
		/// </summary>
		protected internal void HandleUnprotObjStreamTrailerReceived(object Sender, byte[] Trailer) {
			TElDSReadObjectProps RP = (Sender as TElProtectedObjectDownloadStream).Tag as TElDSReadObjectProps;
			if (RP != null && RP.Handler != null) {
				RP.Handler.InternalLoadTrailer(Trailer);
			}
		}
		
		/// <summary>
		/// Without a handler, bytes go straight to the caller's destination. With one, they pass
		/// through the handler's processing stream wrapped around that destination, which
		/// DSSafeRawReadObject releases afterwards.
		/// </summary>
		protected internal void HandleUnprotObjStreamOutputStreamNeeded(object Sender, ref System.IO.Stream Stream) {
			TElDSReadObjectProps RP = (Sender as TElProtectedObjectDownloadStream).Tag as TElDSReadObjectProps;
			if (RP.Handler == null) {
				Stream = ((Sender as TElProtectedObjectDownloadStream).Tag as TElDSReadObjectProps).DestStream;
			} else {
				Stream = RP.Handler.GetProcessingStream(this, RP.DestStream, RP.Obj, RP.Data);
			}
		}
		
		/// <summary>
		/// Sizes the upload stream from the metadata length, the full SrcStream.Length and the
		/// trailer reservation, and connects its events to this class; the trailer event is the
		/// only one of these with a non-empty handler here.
		/// </summary>
		protected internal TElProtectedObjectUploadStream PrepareProtObjWriteStream(System.IO.Stream SrcStream, byte[] Metadata, int MaxTrailerSize) {
			TElProtectedObjectUploadStream result = new TElProtectedObjectUploadStream(
				SrcStream, (TSBProtectedObjectMetadataLocation)4, Metadata != null ? Metadata.Length : 0, 
				SrcStream.Length, MaxTrailerSize, Metadata, "",
				0, false);
			result.OnObjectWriteBegin += new TNotifyEvent(HandleProtObjStmWriteBegin);
			result.OnObjectWriteEnd += new TNotifyEvent(HandleProtObjStmWriteEnd);
			result.OnObjectWrite += new TSBProtectedObjectWriteEvent(HandleProtObjStmWrite);
			result.OnTrailerNeeded += new TSBProtectedObjectMetadataNeededEvent(HandleProtObjStmTrailerNeeded);
			return result;
		}
		
		protected internal void HandleProtObjStmWriteBegin(object Sender) {
		}
		
		protected internal void HandleProtObjStmWriteEnd(object Sender) {
		}
		
		protected internal void HandleProtObjStmWrite(object Sender, byte[] Buffer, int StartIndex, int Size) {
		}
		
		/// <summary>
		/// Defaults to an empty trailer; only when Tag holds a security handler, as
		/// DSSafeRawWriteObject sets it, does that handler supply the trailer bytes.
		/// </summary>
		protected internal void HandleProtObjStmTrailerNeeded(object Sender, ref byte[] Trailer) {
			Trailer = SBUtils.__Global.EmptyArray();
			if ((Sender is TElProtectedObjectUploadStream) && 
				((Sender as TElProtectedObjectUploadStream).Tag is TElCustomDataStorageSecurityHandler)) {
				Trailer = ((Sender as TElProtectedObjectUploadStream).Tag as TElCustomDataStorageSecurityHandler).InternalSaveTrailer();
			}
		}
		
		/// <summary>
		/// Serves one reader block request by reading raw bytes into a temporary MemoryStream and
		/// copying them into Buffer at StartIndex. For example, with MaxSize 4096, a raw read of
		/// 1000 bytes gives Read 1000 and Last true, while 4096 bytes gives Last false. Any larger
		/// count is clamped to MaxSize.
		/// </summary>
		protected internal void HandleProtObjReaderReadBlock(object Sender, long Offset, byte[] Buffer, int StartIndex, int MaxSize, ref int Read, ref bool Last) {
			TElCustomDataStorage _this = this;
			long R = 0;
			Read = 0;
			TElDSReadObjectProps RP = (Sender as TElProtectedObjectReader).Tag as TElDSReadObjectProps;
			if (RP == null) {
				throw new EElDataStorageError("Internal error");
			}
			MemoryStream Mem = new MemoryStream();
			try {
				_this.DSRawReadBlock(Offset, MaxSize, Mem, ref R, RP.Obj, RP.Data, null);
				// R == 0 also marks the end when MaxSize is 0, where R < MaxSize would be false.
				Last = R < MaxSize || R == 0;
				Read = (int)SBUtils.__Global.Min(R, MaxSize);
				if (Read != 0) {
					Mem.Position = 0;
					Mem.Read(Buffer, StartIndex, Read);
				}
			} finally {
				{
					object __tempObject12 = Mem;
					SBUtils.__Global.FreeAndNil(ref __tempObject12);
					Mem = (MemoryStream)__tempObject12;
				}
			}
		}
		
		protected internal void SetSecurityHandler(TElCustomDataStorageSecurityHandler Value) {
			FSecurityHandler = Value;
		}
		
		protected internal virtual bool GetEmbeddedMetadataMode() {
			bool result = FEmbeddedMetadataMode;
			return result;
		}
		
		protected internal virtual void SetEmbeddedMetadataMode(bool Value) {
			FEmbeddedMetadataMode = Value;
		}
		
		/// <summary>
		/// A listener starts with a null stream and ownership set to false. If it leaves the stream
		/// null, CreateTemporaryStreamCopy throws. The default MemoryStream is owned by the caller,
		/// so ReleaseStreamAfterUse is true.
		/// </summary>
		protected internal virtual System.IO.Stream CreateTemporaryStream(ref bool ReleaseStreamAfterUse) {
			System.IO.Stream result;
			if (FOnCreateTemporaryStream != null) {
				result = null;
				ReleaseStreamAfterUse = false;
				FOnCreateTemporaryStream(this, ref result, ref ReleaseStreamAfterUse);
			} else {
				result = new MemoryStream();
				ReleaseStreamAfterUse = true;
			}
			return result;
		}
		
		/// <summary>
		/// Copies from SrcStream's current position into a temporary stream in 64 KiB chunks,
		/// stopping early when Read returns 0. Count 0 means copy until the source ends. For
		/// example, Count 150000 reads 65536, 65536, then 18928 bytes. The copy is rewound to
		/// position 0 for the caller.
		/// </summary>
		protected internal virtual System.IO.Stream CreateTemporaryStreamCopy(System.IO.Stream SrcStream, long Count, ref bool ReleaseStreamAfterUse) {
			bool Unknown = Count == 0;
			long BytesTransferred = 0;
			byte[] Buf = null;
			System.IO.Stream Tmp = CreateTemporaryStream(ref ReleaseStreamAfterUse);
			if (Tmp == null) {
				throw new EElDataStorageError(129086, "Stream object is bad");
			}
			SBUtils.__Global.SetLength(ref Buf, 65536);
			try {
				// In the Count 0 case only the Transferred == 0 break ends the loop.
				while (BytesTransferred < Count || Unknown) {
					long ToTransfer;
					if (Unknown) {
						ToTransfer = 65536;
					} else {
						ToTransfer = SBUtils.__Global.Min(65536, Count - BytesTransferred);
					}
					long Transferred = SrcStream.Read(Buf, 0, (int)ToTransfer);
					if (Transferred == 0) {
						break;
					}
					Tmp.Write(Buf, 0, (int)Transferred);
					BytesTransferred += Transferred;
				}
			} finally {
				SBUtils.__Global.ReleaseArray(ref Buf);
			}
			Tmp.Position = 0;
			return Tmp;
		}
	}
}
