/*
 * Wraps Dropbox API v2 file endpoints: getting a copy reference, a preview, a temporary link and a
 * thumbnail, moving one entry or a batch of entries, and polling a batch move. Each method builds
 * a JSON request object, posts it through PerformPost to the RPC host or through
 * PerformContentPost to the content host with an output stream, and rejects any reply that is not
 * a JSON object. Reply metadata becomes a TElDropboxDataStorageFileSystemObject through
 * LoadFromJSON or CreateFileSystemObjectFromMetadataJSON. When that parsing fails, LiberalMode
 * decides between rethrowing and logging the exception, then carrying on with a null or partly
 * loaded result; a caller-supplied OrigObject is filled in place and is not freed here. Request
 * and response objects are freed in nested finally blocks on every exit path. FilesMoveBatch and
 * FilesMoveBatchCheck form a pair: the first returns an async job ID when the server does not
 * finish at once, and the second is called with that ID until it returns true.
 */
using System;
using SBDropboxDataStorage;
using SBJSON;
using SBUtils;
using SBStrUtils;
using SBStringList;
using SBDataStorage;
using SBDumper;
using System.IO;

namespace SBDropboxDataStorage
{
  public partial class TElDropboxDataStorage : TElCustomDataStorage
  {
    // https://<domain22>/#/documentation/api/dbx-files-files/copy#get_copy_reference
    protected internal TElDropboxDataStorageFileSystemObject FilesCopyReferenceGet(string Path, ref string Reference, ref DateTime Expires)
    {
      // Each dumper call in these methods is guarded by a check that a dumper exists and its level
      // is not ddlNone, so no log strings are built when logging is off.
      if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlNone))
        SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "FilesCopyReferenceGet", "Path: " + Path);

      // Define request
      TElJsonObject Req = new TElJsonObject();
      // Req is owned by this method and freed in the outer finally, whether the call succeeds or
      // throws.
      try
      {
        Req.SetStringValue("path", Path);

        // Perform a call
        var Res = PerformPost("https://api.dropboxapi.com/2/files/copy_reference/get", Req, "application/json", 200, false);
        // Res is freed in the inner finally, which runs before the outer one, so both JSON objects
        // are released even when the checks or parsing below throw.
        try
        {
          // A reply that is not a JSON object, including null, is rejected before any field is
          // read, so every later as-cast of Res yields a non-null object.
          if (!(Res is TElJsonObject))
            throw new EElDropboxDataStorageError(129061, "Failed to get copy reference");

          // A missing copy_reference field yields an empty string, not an exception; the ref
          // parameter is already written if metadata parsing later throws.
          Reference = (Res as TElJsonObject).GetStringValue("copy_reference", "");
          string swap = (Res as TElJsonObject).GetStringValue("expires", "");
          // The null-conditional test treats a missing and an empty expires field alike: "" gives
          // EmptyDateTime(), while an ISO 8601 timestamp is converted by ISO8601TimeToDateTime.
          if ((swap?.Length ?? 0) > 0)
            Expires = SBUtils.__Global.ISO8601TimeToDateTime(swap);
          else Expires = SBUtils.__Global.EmptyDateTime();

          // Parse result
          TElDropboxDataStorageFileSystemObject Result;
          var Metadata = (Res as TElJsonObject).GetObjectIfExists("metadata");
          // The cast to TElJsonObject sits inside the try, so an InvalidCastException from a
          // metadata entry of another JSON type is handled the same way as a parse failure.
          try
          {
            Result = CreateFileSystemObjectFromMetadataJSON((TElJsonObject)Metadata);
          }
          catch (Exception E)
          {
            // In liberal mode a metadata failure is logged, and the reference and expiry are still
            // returned with a null object; otherwise the exception propagates after Reference and
            // Expires have been assigned.
            if (LiberalMode)
            {
              if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlNone))
                SBDumper.__Global.Dumper.WriteException(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "FilesCopyReferenceGet", E);
              Result = null;
            }
            else
              throw;
          }

          if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlNone))
          {
            SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "FilesCopyReferenceGet", "Reference: " + Reference);
            SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "FilesCopyReferenceGet", "Expires: " + SBUtils.__Global.DateTimeToString(Expires));
            // Result fields are dumped only when an object was produced, since liberal mode can
            // leave it null.
            if (Result != null)
            {
              SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "FilesCopyReferenceGet", "Result Name: " + Result.Name);
              SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "FilesCopyReferenceGet", "Result PathDisplay: " + Result.PathDisplay);
              SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "FilesCopyReferenceGet", "Result SearchMatchType: " + SBStrUtils.__Global.IntToStr((int)Result.SearchMatchType));
            }
          }
          // Returning from inside both try blocks still runs the two finally blocks, freeing Res
          // and then Req.
          return Result;
        }
        finally
        {
          // FreeAndNil takes its argument by ref as object, and C# requires a ref argument's type
          // to match exactly, so the typed local is copied to an object variable and cast back
          // afterwards.
          object tmp = Res;
          SBUtils.__Global.FreeAndNil(ref tmp);
          Res = (TElJsonEntity)tmp;
        }
      }
      finally
      {
        object tmp = Req;
        SBUtils.__Global.FreeAndNil(ref tmp);
        Req = (TElJsonObject)tmp;
      }
    }

    // https://<domain23>/#/documentation/api/dbx-files-files/get_preview
    protected internal TElDropboxDataStorageFileSystemObject FilesGetPreview(string Identifier, TSBDropboxDataStorageIdentifierType IdentifierType, Stream Stream, TElDropboxDataStorageFileSystemObject OrigObject)
    {
      if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlNone))
      {
        SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "FilesGetPreview", "Identifier: " + Identifier);
        SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "FilesGetPreview", "IdentifierType: " + SBStrUtils.__Global.IntToStr((int)IdentifierType));
      }

      // Define request
      var Req = new TElJsonObject();
      try
      {
        // Revision identifiers are sent in the path field with a rev: prefix, added only if
        // absent: abc123 becomes rev:abc123, and rev:abc123 is left as is. Other identifier types
        // pass through unchanged.
        string path = Identifier;
        if ((IdentifierType == TSBDropboxDataStorageIdentifierType.ditRevision) && (!SBStrUtils.__Global.StringStartsWith(path, "rev:")))
          path = "rev:" + path;

        Req.SetStringValue("path", path);

        // Perform a call
        var Res = PerformContentPost("https://content.dropboxapi.com/2/files/get_preview", Req, null, new int[] { 200 }, null, Stream);
        // The content call is handed Stream, whose contents are dumped at trace level further
        // down; the status array given to it lists only 200.
        try
        {
          // The returned entity is read as the file metadata itself, not as a wrapper with a
          // metadata field as in the RPC calls.
          if (!(Res is TElJsonObject))
            throw new EElDropboxDataStorageError(129060, "Invalid JSON response");

          // Parse result
          TElDropboxDataStorageFileSystemObject Result;
          // A caller-supplied OrigObject is reloaded in place and returned; otherwise a new
          // TElDropboxDataStorageFile is created and, if loading succeeds, handed to the caller.
          if (OrigObject != null)
            Result = OrigObject;
          else 
            Result = new TElDropboxDataStorageFile(this);
          try
          {
            Result.LoadFromJSON(Res as TElJsonObject);
          }
          catch (Exception E)
          {
            // Only an object created here is freed on failure. OrigObject belongs to the caller,
            // so in liberal mode it is returned in whatever state LoadFromJSON left it.
            if (OrigObject == null)
            {
              object tmp = Result;
              SBUtils.__Global.FreeAndNil(ref tmp);
              Result = (TElDropboxDataStorageFileSystemObject)tmp;
            }
            // Freeing comes before the rethrow, so a newly created object is released in both
            // modes, not only in liberal mode.
            if (!LiberalMode)
              throw;
            if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlNone))
              SBDumper.__Global.Dumper.WriteException(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "FilesGetPreview", E);
          }
            
          if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlNone))
          {
            // The stream is dumped only when one was given, and only at trace detail.
            if (Stream != null)
            {
              SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlTrace, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "FilesGetPreview", "Stream:");
              SBDumper.__Global.Dumper.WriteBinary(TSBDumperDetailLevel.ddlTrace, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "FilesGetPreview", Stream);
            }
            if (Result != null)
            {
              SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "FilesGetPreview", "Result Name: " + Result.Name);
              SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "FilesGetPreview", "Result PathDisplay: " + Result.PathDisplay);
              SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "FilesGetPreview", "Result SearchMatchType: " + SBStrUtils.__Global.IntToStr((int)Result.SearchMatchType));
            }
          }
          return Result;
        }
        finally
        {
          object tmp = Res;
          SBUtils.__Global.FreeAndNil(ref tmp);
          Res = (TElJsonEntity)tmp;
        }
      }
      finally
      {
        object tmp = Req;
        SBUtils.__Global.FreeAndNil(ref tmp);
        Req = (TElJsonObject)tmp;
      }
    }

    // https://<domain24>/#/documentation/api/dbx-files-files/get_temporary_link
    protected internal TElDropboxDataStorageFileSystemObject FilesGetTemporaryLink(string Path, TElDropboxDataStorageFileSystemObject OrigObject, ref string Link)
    {
      if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlNone))
        SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "FilesGetTemporaryLink", "Path: " + Path);
  
      // Define request
      TElJsonObject Req = new TElJsonObject();
      try
      {
        Req.SetStringValue("path", Path);

        // Perform a call
        var Res = PerformPost("https://api.dropboxapi.com/2/files/get_temporary_link", Req, "application/json", 200, false);
        try
        {
          if (!(Res is TElJsonObject))
            throw new EElDropboxDataStorageError(129060, "Invalid JSON response");

          // The link is read from the top-level link field and written to the ref parameter before
          // metadata is examined, so it reaches the caller even when the metadata step fails in
          // liberal mode.
          Link = (Res as TElJsonObject).GetStringValue("link", "");

          // Parse result
          TElDropboxDataStorageFileSystemObject Result;
          var metadata = (Res as TElJsonObject).GetObjectIfExists("metadata");
          // Here the metadata field is optional: when absent, OrigObject is left untouched and
          // null is returned alongside the link. When present but not a JSON object, the response
          // is rejected whatever LiberalMode says.
          if (metadata != null)
          {
            if (!(metadata is TElJsonObject))
              throw new EElDropboxDataStorageError(129060, "Invalid JSON response");

            // As in the preview call, a caller's OrigObject is reloaded in place, not replaced.
            if (OrigObject != null)
              Result = OrigObject;
            else
              Result = new TElDropboxDataStorageFile(this);
            try
            {
              Result.LoadFromJSON(metadata as TElJsonObject);
            }
            catch (Exception E)
            {
              if (OrigObject == null)
              {
                object tmp = Result;
                SBUtils.__Global.FreeAndNil(ref tmp);
                Result = (TElDropboxDataStorageFileSystemObject)tmp;
              }
              if (!LiberalMode)
                throw;
              if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlNone))
                SBDumper.__Global.Dumper.WriteException(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "FilesGetTemporaryLink", E);
            }
          }
          else
            Result = null;
  
          if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlNone))
          {
            if (Result != null)
            {
              SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "FilesGetTemporaryLink", "Result Name: " + Result.Name);
              SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "FilesGetTemporaryLink", "Result PathDisplay: " + Result.PathDisplay);
              SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "FilesGetTemporaryLink", "Result SearchMatchType: " + SBStrUtils.__Global.IntToStr((int)Result.SearchMatchType));
            }
            // The link is dumped even when no metadata object was produced.
            SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "FilesGetTemporaryLink", "Link: " + Link);
          }
          return Result;
        }
        finally
        {
          object tmp = Res;
          SBUtils.__Global.FreeAndNil(ref tmp);
          Res = (TElJsonEntity)tmp;
        }
      }
      finally
      {
        object tmp = Req;
        SBUtils.__Global.FreeAndNil(ref tmp);
        Req = (TElJsonObject)tmp;
      }
    }

    // https://<domain25>/#/documentation/api/dbx-files-files/get_thumbnail
    protected internal TElDropboxDataStorageFileSystemObject FilesGetThumbnail(string Identifier, TSBDropboxDataStorageIdentifierType IdentifierType, string ImageFormat, TSBDropboxImageSize Size, Stream Stream, TElDropboxDataStorageFileSystemObject OrigObject)
    {
      if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlNone))
      {
        SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "FilesGetThumbnail", "Identifier: " + Identifier);
        SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "FilesGetThumbnail", "IdentifierType: " + SBStrUtils.__Global.IntToStr((int)IdentifierType));
        SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "FilesGetThumbnail", "ImageFormat: " + ImageFormat);
        SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "FilesGetThumbnail", "Size: " + SBStrUtils.__Global.IntToStr((int)Size));
      }

      // Define request
      var Req = new TElJsonObject();
      try
      {
        string path = Identifier;
        // Same revision prefixing as in FilesGetPreview.
        if ((IdentifierType == TSBDropboxDataStorageIdentifierType.ditRevision) && (!SBStrUtils.__Global.StringStartsWith(path, "rev:")))
          path = "rev:" + path;

        Req.SetStringValue("path", path);
        // ImageFormat is passed through as given, while Size is turned into its wire string by
        // ImageSizeToStr.
        Req.SetStringValue("format", ImageFormat);
        Req.SetStringValue("size", __Global.ImageSizeToStr(Size));

        // Perform a call
        var Res = PerformContentPost("https://content.dropboxapi.com/2/files/get_thumbnail", Req, null, new int[] { 200 }, null, Stream);
        try
        {
          if (!(Res is TElJsonObject))
            throw new EElDropboxDataStorageError(129060, "Invalid JSON response");

          // Parse result
          TElDropboxDataStorageFileSystemObject Result;
          if (OrigObject != null)
            Result = OrigObject;
          else
            Result = new TElDropboxDataStorageFile(this);
          try
          {
            Result.LoadFromJSON(Res as TElJsonObject);
          }
          catch (Exception E)
          {
            if (OrigObject == null)
            {
              object tmp = Result;
              SBUtils.__Global.FreeAndNil(ref tmp);
              Result = (TElDropboxDataStorageFileSystemObject)tmp;
            }
            if (!LiberalMode)
              throw;
            if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlNone))
              SBDumper.__Global.Dumper.WriteException(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "FilesGetThumbnail", E);
          }
            
          if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlNone))
          {
            if (Stream != null)
            {
              SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlTrace, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "FilesGetThumbnail", "Stream:");
              SBDumper.__Global.Dumper.WriteBinary(TSBDumperDetailLevel.ddlTrace, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "FilesGetThumbnail", Stream);
            }
            if (Result != null)
            {
              SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "FilesGetThumbnail", "Result Name: " + Result.Name);
              SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "FilesGetThumbnail", "Result PathDisplay: " + Result.PathDisplay);
              SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "FilesGetThumbnail", "Result SearchMatchType: " + SBStrUtils.__Global.IntToStr((int)Result.SearchMatchType));
            }
          }
          return Result;
        }
        finally
        {
          object tmp = Res;
          SBUtils.__Global.FreeAndNil(ref tmp);
          Res = (TElJsonEntity)tmp;
        }
      }
      finally
      {
        object tmp = Req;
        SBUtils.__Global.FreeAndNil(ref tmp);
        Req = (TElJsonObject)tmp;
      }
    }

    // https://<domain26>/#/documentation/api/dbx-files-files/move
    protected internal TElDropboxDataStorageFileSystemObject FilesMove(string SrcPath, string DestPath, bool AllowSharedFolder, bool AutoRename, TElDropboxDataStorageFileSystemObject OrigObject)
    {
      if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlNone))
      {
        SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "FilesMove", "SrcPath: " + SrcPath);
        SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "FilesMove", "DestPath: " + DestPath);
        SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "FilesMove", "AllowSharedFolder: " + SBUtils.__Global.SBBoolToStr(AllowSharedFolder));
        SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "FilesMove", "AutoRename: " + SBUtils.__Global.SBBoolToStr(AutoRename));
      }

      // Define request
      var Req = new TElJsonObject();
      try
      {
        // The request carries both paths plus the two flags as JSON booleans, sent as given.
        Req.SetStringValue("from_path", SrcPath);
        Req.SetStringValue("to_path", DestPath);
        Req.SetBooleanValue("allow_shared_folder", AllowSharedFolder);
        Req.SetBooleanValue("autorename", AutoRename);

        // Perform a call
        var Res = PerformPost("https://api.dropboxapi.com/2/files/move", Req, "application/json", 200, false);
        try
        {
          if (!(Res is TElJsonObject))
            throw new EElDropboxDataStorageError(129060, "Invalid JSON response");

          // Parse result
          TElDropboxDataStorageFileSystemObject Result = null;
          // Result starts as null because the catch reads it: if
          // CreateFileSystemObjectFromMetadataJSON throws, nothing is freed and liberal mode
          // returns null.
          try
          {
            // Without OrigObject, the whole response goes through
            // CreateFileSystemObjectFromMetadataJSON instead of a directly constructed
            // TElDropboxDataStorageFile as in the preview and thumbnail calls.
            if (OrigObject != null)
            {
              Result = OrigObject;
              Result.LoadFromJSON(Res as TElJsonObject);
            }
            else
              Result = CreateFileSystemObjectFromMetadataJSON(Res);
          }
          catch (Exception E)
          {
            if (OrigObject == null)
            {
              object tmp = Result;
              SBUtils.__Global.FreeAndNil(ref tmp);
              Result = (TElDropboxDataStorageFileSystemObject)tmp;
            }
            if (!LiberalMode)
              throw;
            if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlNone))
              SBDumper.__Global.Dumper.WriteException(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "FilesMove", E);
          }

          // The Result null test is part of this guard, since liberal mode can leave it null.
          if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlNone) && (Result != null))
          {
            SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "FilesMove", "Result Name: " + Result.Name);
            SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "FilesMove", "Result PathDisplay: " + Result.PathDisplay);
            SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "FilesMove", "Result SearchMatchType: " + SBStrUtils.__Global.IntToStr((int)Result.SearchMatchType));
          }
          return Result;
        }
        finally
        {
          object tmp = Res;
          SBUtils.__Global.FreeAndNil(ref tmp);
          Res = (TElJsonEntity)tmp;
        }
      }
      finally
      {
        object tmp = Req;
        SBUtils.__Global.FreeAndNil(ref tmp);
        Req = (TElJsonObject)tmp;
      }
    }

    // https://<domain27>/#/documentation/api/dbx-files-files/move_batch
    protected internal string FilesMoveBatch(TElStringList SourcePaths, TElStringList DestPaths, bool AllowSharedFolder, bool AutoRename)
    {
      int i;
      if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlNone))
      {
        // The lists are logged one entry per line, and a null list is skipped in logging.
        if (SourcePaths != null)
        {
          SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "FilesMoveBatch", "SourcePaths:");
          for (i = 0; i <= SourcePaths.Count - 1; i++)
            SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "FilesMoveBatch", SourcePaths[i]);
        }
        if (DestPaths != null)
        {
          SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "FilesMoveBatch", "DestPaths:");
          for (i = 0; i <= DestPaths.Count - 1; i++)
            SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "FilesMoveBatch", DestPaths[i]);
        }
        SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "FilesMoveBatch", "AllowSharedFolder: " + SBUtils.__Global.SBBoolToStr(AllowSharedFolder));
        SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "FilesMoveBatch", "AutoRename: " + SBUtils.__Global.SBBoolToStr(AutoRename));
      }

      // Source and destination paths are paired by index, so differing counts are refused before
      // any request is built. Two empty lists pass and send zero entries.
      if (SourcePaths.Count != DestPaths.Count)
        throw new EElDropboxDataStorageError(129030, "Bad parameters");

      // Define request
      var Req = new TElJsonObject();
      try
      {
        // Each pair becomes an object with from_path and to_path: SourcePaths ["/a", "/b"] and
        // DestPaths ["/x/a", "/x/b"] give two entries, /a to /x/a and /b to /x/b, in list order.
        var RelPaths = new TElJsonArray();
        try
        {
          for (i = 0; i <= SourcePaths.Count-1; i++)
          {
            var Rel = new TElJsonObject();
            Rel.SetStringValue("from_path", SourcePaths[i]);
            Rel.SetStringValue("to_path", DestPaths[i]);
            RelPaths.Append(Rel);
          }
          Req.SetArray("entries", RelPaths);
        }
        finally
        {
          // The array is freed in its own finally once SetArray has attached it to Req, and also
          // if building it throws.
          object tmp = RelPaths;
          SBUtils.__Global.FreeAndNil(ref tmp);
          RelPaths = (TElJsonArray)tmp;
        }
        Req.SetBooleanValue("allow_shared_folder", AllowSharedFolder);
        Req.SetBooleanValue("autorename", AutoRename);

        // Perform a call
        var Res = PerformPost("https://api.dropboxapi.com/2/files/move_batch", Req, "application/json", 200, false);
        // Result is assigned in the try below and read after its finally; every path through that
        // try that does not assign it throws.
        string Result;
        try
        {
          if (!(Res is TElJsonObject))
            throw new EElDropboxDataStorageError(129060, "Invalid JSON response");

          // Parse result
          string state = (Res as TElJsonObject).GetStringValue(".tag", "");
          // The .tag field selects the outcome: complete gives an empty string meaning the moves
          // are done, async_job_id gives the job ID to pass to FilesMoveBatchCheck, and any other
          // tag raises an error. A missing tag reads as empty and so also raises.
          if (SBStrUtils.__Global.StringEquals(state, "complete"))
            Result = "";
          else if (SBStrUtils.__Global.StringEquals(state, "async_job_id"))
            Result = (Res as TElJsonObject).GetStringValue("async_job_id", "");
          else
            throw new EElDropboxDataStorageError(129035, "Unexpected message");
        }
        finally
        {
          object tmp = Res;
          SBUtils.__Global.FreeAndNil(ref tmp);
          Res = (TElJsonEntity)tmp;
        }
        // Result is logged after Res is freed; it is a plain string read out earlier.
        if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlNone))
          SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "FilesMoveBatch", "Result: " + Result);
        return Result;
      }
      finally
      {
        object tmp = Req;
        SBUtils.__Global.FreeAndNil(ref tmp);
        Req = (TElJsonObject)tmp;
      }
    }

    // https://<domain28>/#/documentation/api/dbx-files-files/move_batch/check
    protected internal bool FilesMoveBatchCheck(string AsyncJobID)
    {
      if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlNone))
        SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "FilesMoveBatchCheck", "AsyncJobID: " + AsyncJobID);

      // Define request
      var Req = new TElJsonObject();
      // Declared outside the try blocks so it can be logged and returned after both finally blocks
      // have run.
      bool Result = false; // default result
      try
      {
        Req.SetStringValue("async_job_id", AsyncJobID);

        // Perform a call
        var Res = PerformPost("https://api.dropboxapi.com/2/files/move_batch/check", Req, "application/json", 200, false);
        try
        {
          if (!(Res is TElJsonObject))
            throw new EElDropboxDataStorageError(129060, "Invalid JSON response");

          // Parse result
          string state = (Res as TElJsonObject).GetStringValue(".tag", "");
          // complete maps to true and in_progress to false, so a caller repeats the check until it
          // gets true. Any other tag, including a missing one, raises an error instead of
          // returning.
          if (SBStrUtils.__Global.StringEquals(state, "complete"))
            Result = true;
          else if (SBStrUtils.__Global.StringEquals(state, "in_progress"))
            Result = false;
          else
            throw new EElDropboxDataStorageError(129035, "Unexpected message");
        }
        finally
        {
          object tmp = Res;
          SBUtils.__Global.FreeAndNil(ref tmp);
          Res = (TElJsonEntity)tmp;
        }
      }
      finally
      {
        object tmp = Req;
        SBUtils.__Global.FreeAndNil(ref tmp);
        Req = (TElJsonObject)tmp;
      }
      // This log and the return are reached only when neither the call nor the tag check threw.
      if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlNone))
        SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "FilesMoveBatchCheck", "Result: " + SBUtils.__Global.SBBoolToStr(Result));
      return Result;
    }
  }
}
