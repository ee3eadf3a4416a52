/*
 * Wraps the Dropbox API endpoints for chunked upload sessions and server-side copies. Each method
 * builds a JSON request, posts it, and turns the JSON reply into a string, a flag or a file system
 * object. An upload runs in order: FilesUploadSessionStart returns a session id,
 * FilesUploadSessionAppendV2 sends more data under a cursor of that id and an offset, and
 * FilesUploadSessionFinish sends the last data with a commit block and yields the stored file's
 * metadata. FilesCopyBatch may return an async job id that FilesCopyBatchCheck polls. LiberalMode
 * decides whether a metadata parse failure is rethrown or logged and turned into a null result.
 */
using System;
using System.IO;

using SBArrayUtils;
using SBErrorCodes;
using SBDataStorage;
using SBDumper;
using SBDropboxDataStorage;
using SBRandom;
using SBUtils;
using SBX509;

namespace SBDropboxDataStorage {
  public partial class TElDropboxDataStorage : TElCustomDataStorage {
    /// <summary>
    /// Opens an upload session and returns the session id from the reply's session_id field.
    /// Stream, when given, is sent as the request body, so the first piece of content can travel
    /// with the start call. Close is sent as the close flag of the JSON argument. A reply that is
    /// not a JSON object raises error 129060. A JSON object without session_id is not an error: it
    /// yields an empty string as the id.
    /// </summary>
    protected internal string FilesUploadSessionStart(bool Close, string ContentType, Stream Stream) {
      // Logging is guarded so no strings are built when the dumper is absent or set to ddlNone,
      // and the stream bytes are dumped only at ddlTrace detail.
      if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlNone) {
        SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "FilesUploadSessionStart", "Close: " + SBUtils.__Global.SBBoolToStr(Close));
		SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "FilesUploadSessionStart", "ContentType: " + ContentType);
        if(Stream != null) {
		  SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlTrace, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "FilesUploadSessionStart", "Stream:");
		  SBDumper.__Global.Dumper.WriteBinary(TSBDumperDetailLevel.ddlTrace, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "FilesUploadSessionStart", Stream);
		}
      }
      SBJSON.TElJsonObject Req = new SBJSON.TElJsonObject();
      try {
        Req.SetBooleanValue("close", Close);
        SBStringList.TElStringList  xheaders = new SBStringList.TElStringList();
        try {
          // The Content-Type header is added only for a non-empty ContentType; with null or an
          // empty string the header list passed on stays empty.
          if (!String.IsNullOrEmpty(ContentType))
            xheaders.Add("Content-Type:" + ContentType);
		  // The JSON argument and the raw stream go out together in one content post, with 200 as
		  // the only status listed as accepted.
		  SBJSON.TElJsonEntity resp = PerformContentPost("https://content.dropboxapi.com/2/files/upload_session/start",
			  Req, xheaders, new int[] {200}, Stream, null);
          try {
            if (!(resp is SBJSON.TElJsonObject))
              throw new EElDropboxDataStorageError(129060, "Invalid JSON response");
            string Result = (resp as SBJSON.TElJsonObject).GetStringValue("session_id", "");
            if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlNone) {
              SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "FilesUploadSessionStart", "Result: " + Result);
            }
            return Result;
          } finally {
            // These finally blocks only clear local references on every exit path, including the
            // return above and any exception; they dispose nothing.
            resp = null;
          }
        } finally {
          xheaders = null;
        }
      } finally {
        Req = null;
      }
    }
    
    /// <summary>
    /// Sends another piece of data to an open session. The cursor object pairs SessionID with
    /// CurrOffset, and CurrOffset is passed through unchanged, so the caller tracks the offset;
    /// this method does no arithmetic on it. Close sets the close flag in the same request. Nothing
    /// from the reply is read and nothing is returned, so only an exception from PerformContentPost
    /// signals a failed append.
    /// </summary>
    protected internal void FilesUploadSessionAppendV2(string SessionID, long CurrOffset, bool Close, string ContentType,
        Stream Stream) {
      if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlNone) {
        SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "FilesUploadSessionAppendV2", "SessionID: " +
			SessionID);
        SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "FilesUploadSessionAppendV2", "CurrOffset: " +
			SBStrUtils.__Global.IntToStr(CurrOffset));
        SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "FilesUploadSessionAppendV2", "Close: " + SBUtils.__Global.SBBoolToStr(Close));
		SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "FilesUploadSessionAppendV2", "ContentType: " + ContentType);
        if(Stream != null) {
		  SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlTrace, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "FilesUploadSessionAppendV2", "Stream:");
		  SBDumper.__Global.Dumper.WriteBinary(TSBDumperDetailLevel.ddlTrace, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "FilesUploadSessionAppendV2", Stream);
		}
      }
      SBJSON.TElJsonObject Req = new SBJSON.TElJsonObject();
      try {
        // Unlike the start call, the close flag sits beside the cursor object rather than alone in
        // the JSON argument.
        Req.SetBooleanValue("close", Close);
        SBJSON.TElJsonObject job = new SBJSON.TElJsonObject();
        try {
          job.SetStringValue("session_id", SessionID);
          job.SetIntegerValue("offset", CurrOffset);
          Req.SetObject("cursor", job);
        } finally {
          job = null;
        }
        SBStringList.TElStringList xheaders = new SBStringList.TElStringList();
        try {
          if(!String.IsNullOrEmpty(ContentType))
            xheaders.Add("Content-Type:" + ContentType);
		  SBJSON.TElJsonEntity resp = PerformContentPost("https://content.dropboxapi.com/2/files/upload_session/append_v2",
			  Req, xheaders, new int[] {200}, Stream, null);
		  // The parsed reply is dropped at once; no field of it is checked, not even whether it is
		  // a JSON object.
		  if (resp != null)
            resp = null;
        } finally {
          xheaders = null;
        }
      } finally {
        Req = null;
      }
    }
    
    /// <summary>
    /// Commits an upload session. The cursor carries SessionID and CurrOffset as in the append
    /// call. The commit block carries the target Path, the write mode, autorename, mute and an
    /// optional client modification time. Stream, if given, is sent as the final content. The reply
    /// is loaded into OrigObject when one is supplied, otherwise into a new
    /// TElDropboxDataStorageFile bound to this storage, and that object is returned.
    /// </summary>
    protected internal TElDropboxDataStorageFileSystemObject FilesUploadSessionFinish(string SessionID, long CurrOffset, string Path,
        TSBDropboxDataStorageWriteMode WriteMode, string Rev, bool AutoRename, DateTime ClientModified,
		bool Mute, string ContentType, Stream  Stream, TElDropboxDataStorageFileSystemObject OrigObject) {
      if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlNone) {
        SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "FilesUploadSessionFinish", "SessionID: " +
			SessionID);
        SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "FilesUploadSessionFinish", "CurrOffset: " +
			SBStrUtils.__Global.IntToStr(CurrOffset));
        SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "FilesUploadSessionFinish", "Path: " +
			Path);
        SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "FilesUploadSessionFinish", "WriteMode: " +
			SBStrUtils.__Global.IntToStr((int)WriteMode));
        SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "FilesUploadSessionFinish", "Rev: " + Rev);
		SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "FilesUploadSessionFinish", "AutoRename: " +
			SBUtils.__Global.SBBoolToStr(AutoRename));
        SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "FilesUploadSessionFinish", "ClientModified: " +
			SBUtils.__Global.DateTimeToString(ClientModified));
        SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "FilesUploadSessionFinish", "Mute: " + SBUtils.__Global.SBBoolToStr(Mute));
		SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "FilesUploadSessionFinish", "ContentType: " + ContentType);
        if(Stream != null) {
		  SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlTrace, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "FilesUploadSessionFinish", "Stream:");
		  SBDumper.__Global.Dumper.WriteBinary(TSBDumperDetailLevel.ddlTrace, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "FilesUploadSessionFinish", Stream);
		}
      }
      SBJSON.TElJsonObject Req = new SBJSON.TElJsonObject();
      try {
        SBJSON.TElJsonObject job = new SBJSON.TElJsonObject();
        try {
          job.SetStringValue("session_id", SessionID);
          job.SetIntegerValue("offset", CurrOffset);
          Req.SetObject("cursor", job);
        } finally {
          job = null;
        }
        // job is reused for the second nested object; the cursor object was attached to Req under
        // cursor before the variable was cleared.
        job = new SBJSON.TElJsonObject();
        try {
          job.SetStringValue("path", Path);
          // wmAdd and wmOverwrite become plain string modes. wmUpdate needs a tagged object of the
          // form {.tag: update, update: Rev}, so the revision travels inside the mode. Any other
          // WriteMode value leaves mode out of the commit entirely.
          switch (WriteMode) {
            case TSBDropboxDataStorageWriteMode.wmAdd:
              job.SetStringValue("mode", "add");
              break;
            case TSBDropboxDataStorageWriteMode.wmOverwrite:
              job.SetStringValue("mode", "overwrite");
              break;
            case TSBDropboxDataStorageWriteMode.wmUpdate: {
              SBJSON.TElJsonObject modej = new SBJSON.TElJsonObject();
              try {
                modej.SetStringValue(".tag", "update");
                modej.SetStringValue("update", Rev);
                job.SetObject("mode", modej);
              } finally {
                modej = null;
              }
            } break;
          }
          job.SetBooleanValue("autorename", AutoRename);
          job.SetBooleanValue("mute", Mute);
          // An empty DateTime omits client_modified altogether, so no placeholder timestamp is
          // sent.
          if(!SBUtils.__Global.IsEmptyDateTime(ClientModified)) {
            job.SetStringValue("client_modified", SBUtils.__Global.DateTimeToISO8601Time(ClientModified, false));
          }
          Req.SetObject("commit", job);
        } finally {
          job = null;
        }
        SBStringList.TElStringList xheaders = new SBStringList.TElStringList();
        try {
          if(!String.IsNullOrEmpty(ContentType))
            xheaders.Add("Content-Type:" + ContentType);
		  SBJSON.TElJsonEntity resp = PerformContentPost("https://content.dropboxapi.com/2/files/upload_session/finish",
			  Req, xheaders, new int[] {200}, Stream, null);
          try {
            if(!(resp is SBJSON.TElJsonObject))
              throw new EElDropboxDataStorageError(129060, "Invalid JSON response");
            // Ownership rule: OrigObject belongs to the caller and is refilled in place; only a
            // freshly created file object may be freed here.
            TElDropboxDataStorageFileSystemObject Result;
            if(OrigObject != null) {
              Result = OrigObject;
            } else {
              Result = new TElDropboxDataStorageFile(this);
            }
            try {
              Result.LoadFromJSON(resp as SBJSON.TElJsonObject);
            } catch(Exception E) {
              if(OrigObject == null) {
                object Obj = Result;
                SBUtils.__Global.FreeAndNil(ref Obj);
                Result = null;
              }
              // Outside LiberalMode the original exception propagates unchanged; in LiberalMode it
              // is only logged and the method goes on to return.
              if(!LiberalMode)  throw;
              if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlNone) {
                SBDumper.__Global.Dumper.WriteException(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "FilesUploadSessionFinish", E);
              }
            }
            // Result can be null here only when a new object failed to load in LiberalMode, hence
            // the null check before its properties are read.
            if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlNone && Result != null) {
              SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "FilesUploadSessionFinish", "Result Name: " + Result.Name);
              SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "FilesUploadSessionFinish", "Result PathDisplay: " + 
                          Result.PathDisplay);
              SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "FilesUploadSessionFinish", "Result SearchMatchType: " + 
			                               SBStrUtils.__Global.IntToStr((int)Result.SearchMatchType));
            }
            return Result;
          } finally {
            resp = null;
          }
        } finally {
          xheaders = null;
        }
      } finally {
        Req = null;
      }
    }
    
    /// <summary>
    /// Asks the server to copy SourcePath to DestPath and returns the new item's metadata built by
    /// CreateFileSystemObjectFromMetadataJSON. A reply that is not a JSON object quietly yields
    /// null rather than an error, unlike the upload methods, so null is a normal possible result
    /// for callers.
    /// </summary>
    protected internal TElDropboxDataStorageFileSystemObject FilesCopy(string SourcePath, string DestPath, bool AllowSharedFolder, bool AutoRename) {
      if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlNone) {
        SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "FilesCopy", "SourcePath: " + SourcePath);
        SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "FilesCopy", "DestPath: " + DestPath);
        SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "FilesCopy", "AllowSharedFolder: " +
          SBUtils.__Global.SBBoolToStr(AllowSharedFolder));
        SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "FilesCopy", "AutoRename: " +
          SBUtils.__Global.SBBoolToStr(AutoRename));
      }
      SBJSON.TElJsonObject Req;
      SBJSON.TElJsonEntity res;
	  TElDropboxDataStorageFileSystemObject Result = null;
      Req = new SBJSON.TElJsonObject();
      try {
        Req.SetStringValue("from_path", SourcePath);
        Req.SetStringValue("to_path", DestPath);
        Req.SetBooleanValue("allow_shared_folder", AllowSharedFolder);
        Req.SetBooleanValue("autorename", AutoRename);
        // The request goes to the plain API host as an application/json body, with 200 as the
        // expected status and no content stream.
        res = PerformPost("https://api.dropboxapi.com/2/files/copy",
          Req, "application/json", 200, false);
        try {
          if(res is SBJSON.TElJsonObject) {
            // A metadata parse error is rethrown unless LiberalMode is set; in that case it is
            // logged and the result becomes null.
            try {
              Result = CreateFileSystemObjectFromMetadataJSON(res);
            } catch(Exception E) {
              if(LiberalMode) {
                if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlNone) {
                  SBDumper.__Global.Dumper.WriteException(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "FilesCopy", E);
                }
                Result = null;
              } else {
                throw;
              }
            }
          } else {
            Result = null;
          }
        } finally {
          res = null;
        }
      } finally {
        Req = null;
      }
      // Result is logged only when non-null, which skips both the non-object reply and the
      // swallowed parse error.
      if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlNone && Result != null) {
        SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "FilesCopy", "Result Name: " + Result.Name);
        SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "FilesCopy", "Result PathDisplay: " + 
                    Result.PathDisplay);
        SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "FilesCopy", "Result SearchMatchType: " + 
                                     SBStrUtils.__Global.IntToStr((int)Result.SearchMatchType));
      }
      return Result;
    }
    
    /// <summary>
    /// Starts one server-side copy of many items. SourcePaths[I] is paired with DestPaths[I], so
    /// list order matters and both lists must have the same count. The method returns an empty
    /// string when the reply is tagged complete, or the async job id to pass to FilesCopyBatchCheck
    /// when it is tagged async_job_id. Any other tag raises 129035.
    /// </summary>
    protected internal string FilesCopyBatch(SBStringList.TElStringList SourcePaths, SBStringList.TElStringList DestPaths, bool AllowSharedFolder, bool AutoRename) {
      if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlNone) {
        if(SourcePaths != null) {
          SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "FilesCopyBatch", "SourcePaths:");
          for(int I = 0; I < 0 + (SourcePaths.Count - 1) + 1; I++) {
            SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "FilesCopyBatch", SourcePaths[I]);
          }
        }
        if(DestPaths != null) {
          SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "FilesCopyBatch", "DestPaths:");
          for(int I = 0; I < 0 + (DestPaths.Count - 1) + 1; I++) {
            SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "FilesCopyBatch", DestPaths[I]);
          }
        }
        SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "FilesCopyBatch", "AllowSharedFolder: " +
          SBUtils.__Global.SBBoolToStr(AllowSharedFolder));
        SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "FilesCopyBatch", "AutoRename: " +
          SBUtils.__Global.SBBoolToStr(AutoRename));
      }
      // Mismatched lengths are rejected before any request is built; for example, three sources
      // with two destinations raise 129030 and nothing is sent.
      if(SourcePaths.Count != DestPaths.Count)
        throw new EElDropboxDataStorageError(129030, "Bad parameters");
      SBJSON.TElJsonObject Req = new SBJSON.TElJsonObject();
      try {
        SBJSON.TElJsonObject job;
        SBJSON.TElJsonArray entries = new SBJSON.TElJsonArray();
        try {
          // A fresh entry object is built per pair and appended. With sources a, b and
          // destinations x, y, the array holds {from_path a, to_path x} then {from_path b, to_path
          // y}.
          for(int I = 0; I < 0 + (SourcePaths.Count - 1) + 1; I++) {
            job = new SBJSON.TElJsonObject();
            job.SetStringValue("from_path", SourcePaths[I]);
            job.SetStringValue("to_path", DestPaths[I]);
            entries.Append(job);
          }
          Req.SetArray("entries", entries);
        } finally {
          entries = null;
        }
        // allow_shared_folder and autorename are top-level options that apply to every entry, not
        // per pair.
        Req.SetBooleanValue("allow_shared_folder", AllowSharedFolder);
        Req.SetBooleanValue("autorename", AutoRename);
        SBJSON.TElJsonEntity res = PerformPost("https://api.dropboxapi.com/2/files/copy_batch",
          Req, "application/json", 200, false);
        try {
          if(!(res is SBJSON.TElJsonObject))
            throw new EElDropboxDataStorageError(129060, "Invalid JSON response");
          string result_tag = (res as SBJSON.TElJsonObject).GetStringValue(".tag", "");
          string AsyncJobID;
          // The .tag field selects the shape of the reply; a missing tag reads as an empty string
          // and falls through to the error branch.
          if(SBStrUtils.__Global.StringEquals(result_tag, "complete")) {
            AsyncJobID = "";
          } else if(SBStrUtils.__Global.StringEquals(result_tag, "async_job_id")) {
            // If the async_job_id field is absent, the id reads as an empty string, the same value
            // that is returned for complete.
            AsyncJobID = (res as SBJSON.TElJsonObject).GetStringValue("async_job_id", "");
          } else
            throw new EElDropboxDataStorageError(129035, "Unexpected message");
          if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlNone) {
            SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "FilesCopyBatch", "Result: " + AsyncJobID);
          }
          return AsyncJobID;
        } finally {
          res = null;
        }
      } finally {
        Req = null;
      }
    }
    
    /// <summary>
    /// Polls a batch copy started by FilesCopyBatch. It returns true once the job is tagged
    /// complete and false while it is tagged in_progress, so a caller polling the job repeats the
    /// call until it gets true. Any other tag, including a missing one, raises 129035 instead of
    /// returning.
    /// </summary>
    protected internal bool FilesCopyBatchCheck(string AsyncJobID) {
      if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlNone) {
        SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "FilesCopyBatchCheck", "AsyncJobID: " +
          AsyncJobID);
      }
      SBJSON.TElJsonObject Req;
      SBJSON.TElJsonEntity res;
      string result_tag;
      bool Result = false;
      Req = new SBJSON.TElJsonObject();
      try {
        Req.SetStringValue("async_job_id", AsyncJobID);
        res = PerformPost("https://api.dropboxapi.com/2/files/copy_batch/check",
          Req, "application/json", 200, false);
        try {
          if(!(res is SBJSON.TElJsonObject))
            throw new EElDropboxDataStorageError(129060, "Invalid JSON response");
          // The tag defaults to an empty string when absent, which matches neither accepted value
          // and so ends in the exception below.
          result_tag = (res as SBJSON.TElJsonObject).GetStringValue(".tag", "");
          if(SBStrUtils.__Global.StringEquals(result_tag, "complete")) {
            Result = true;
          } else if(SBStrUtils.__Global.StringEquals(result_tag, "in_progress")) {
            Result = false;
          } else
            throw new EElDropboxDataStorageError(129035, "Unexpected message");
        } finally {
          res = null;
        }
      } finally {
        Req = null;
      }
      // Logging happens after the request objects are released, so it reports only a result that
      // was actually decided from the reply.
      if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlNone) {
        SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "FilesCopyBatchCheck", "Result: " + SBUtils.__Global.SBBoolToStr(Result));
      }
      return Result;
    }
    
    /// <summary>
    /// Saves the item named by a copy reference string at DestPath and returns its metadata. Unlike
    /// FilesCopy, the metadata sits under a nested metadata field of the reply. A reply that is not
    /// a JSON object raises 129061 instead of yielding null.
    /// </summary>
    protected internal TElDropboxDataStorageFileSystemObject FilesCopyReferenceSave(string CopyRef, string DestPath) {
      if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlNone) {
        SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "FilesCopyReferenceSave", "CopyRef: " + CopyRef);
        SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "FilesCopyReferenceSave", "DestPath: " + DestPath);
      }
      SBJSON.TElJsonObject Req;
      SBJSON.TElJsonEntity res;
	  TElDropboxDataStorageFileSystemObject Result = null;
      Req = new SBJSON.TElJsonObject();
      try {
        Req.SetStringValue("copy_reference", CopyRef);
        Req.SetStringValue("path", DestPath);
        res = PerformPost("https://api.dropboxapi.com/2/files/copy_reference/save",
          Req, "application/json", 200, false);
        try {
          if(res is SBJSON.TElJsonObject) {
            // The as cast below turns a metadata entity that is not a JSON object into null before
            // it is handed to CreateFileSystemObjectFromMetadataJSON.
            SBJSON.TElJsonEntity metadata = (res as SBJSON.TElJsonObject).GetObjectIfExists("metadata");
            try {
              Result = CreateFileSystemObjectFromMetadataJSON(metadata as SBJSON.TElJsonObject);
            } catch(Exception E) {
              if(LiberalMode) {
                if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlNone) {
                  SBDumper.__Global.Dumper.WriteException(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "FilesCopyReferenceSave", E);
                }
                Result = null;
              } else {
                throw;
              }
            }
          } else
            throw new EElDropboxDataStorageError(129061, "Failed to get copy reference");
        } finally {
          res = null;
        }
      } finally {
        Req = null;
      }
      // As in the other copy methods, only a non-null result is logged, with its name, display
      // path and search match type.
      if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlNone && Result != null) {
        SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "FilesCopyReferenceSave", "Result Name: " + Result.Name);
        SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "FilesCopyReferenceSave", "Result PathDisplay: " + 
                    Result.PathDisplay);
        SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "FilesCopyReferenceSave", "Result SearchMatchType: " + 
                                     SBStrUtils.__Global.IntToStr((int)Result.SearchMatchType));
      }
      return Result;
    }
  }
}
