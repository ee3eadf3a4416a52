/*
 * Holds the argument bundles that Dropbox storage operations pass around, plus a few small value
 * classes. TElDropboxBaseParams keeps an identifier, the type that says how to read it, and an
 * optional string list of extra parameters. Each params subclass adds its own fixed set of
 * options, set once in the constructor and exposed through read-only properties. The root-folder
 * class fixes the path and name of the storage root. The team-member and shared-file-permission
 * classes are reset-to-default records, and only the permission record is filled from JSON.
 */
using System;
using SBDropboxTypes;
using SBStringList;
using SBBaseClasses;

  using SBConstants;
   using SBStrUtils;
   using SBUtils;
   using SBJSON;

namespace SBDropboxDataStorage{
/// <summary>
/// Adds a recursion flag, FileLimit and three include flags to the base identifier. FileLimit is
/// stored as given, with no range check here.
/// </summary>
internal class TElDropboxListParams : TElDropboxBaseParams
{
  protected bool FRecursive;
  protected int FFileLimit;
  protected bool FIncludeMediaInfo;
  protected bool FIncludeDeleted;
  protected bool FIncludeHasExplicitSharedMembers;
  public TElDropboxListParams(string Identifier, TSBDropboxDataStorageIdentifierType IdentifierType, bool Recursive, int FileLimit, bool IncludeMediaInfo, bool IncludeDeleted, bool IncludeHasExplicitSharedMembers, TElStringList Pars) :
      base(Identifier, IdentifierType, Pars)
  {
    FRecursive = Recursive;
    FFileLimit = FileLimit;
    FIncludeMediaInfo = IncludeMediaInfo;
    FIncludeDeleted = IncludeDeleted;
    FIncludeHasExplicitSharedMembers = IncludeHasExplicitSharedMembers;
  }
  public override void Destroy()
  {
    base.Destroy();
  }


  public bool Recursive
  {
    get { return FRecursive; } 
  }

  public int FileLimit
  {
    get { return FFileLimit; } 
  }

  public bool IncludeMediaInfo
  {
    get { return FIncludeMediaInfo; } 
  }

  public bool IncludeDeleted
  {
    get { return FIncludeDeleted; } 
  }

  public bool IncludeHasExplicitSharedMembers
  {
    get { return FIncludeHasExplicitSharedMembers; } 
  }
}
internal class TElDropboxBaseParams : TSBDisposableBase
{
  protected string FIdentifier;
  protected TSBDropboxDataStorageIdentifierType FIdentifierType;
  protected TElStringList FPars;
  public TElDropboxBaseParams(string Identifier, TSBDropboxDataStorageIdentifierType IdentifierType, TElStringList Pars)
  {
    // Pars is stored by reference and not copied, so later changes to the caller's list show
    // through the Pars property.
    FPars = Pars;
    FIdentifier = Identifier;
    FIdentifierType = IdentifierType;
  }

  public override void Destroy()
  {
    // Destroy only drops the reference to Pars and does not free the list, so the list stays owned
    // by the code that passed it in.
    FPars = null;
    base.Destroy();
  }

  public string Identifier
  {
    get { return FIdentifier; } 
  }

  public TSBDropboxDataStorageIdentifierType IdentifierType
  {
    get { return FIdentifierType; } 
  }

  public TElStringList Pars
  {
    get { return FPars; } 
  }
}
internal class TElDropboxObjectReadParams : TElDropboxBaseParams
{
  protected bool FReportOperationProgress;

  public TElDropboxObjectReadParams(string Identifier, TSBDropboxDataStorageIdentifierType IdentifierType, TElStringList Pars, bool ReportOperationProgress): 
    base (Identifier, IdentifierType, Pars)
  {
    // The only option this subclass adds is the progress-reporting flag.
    FReportOperationProgress = ReportOperationProgress;
  }

  public override void Destroy()
  {
    base.Destroy();
  }



  public bool ReportOperationProgress
  {
    get { return FReportOperationProgress; } 
  }

}
internal class TElDropboxObjectCopyParams : TElDropboxBaseParams
{
  protected string FDestPath;
  protected bool FAllowSharedFolder;
  protected bool FAutoRename;
  protected string FCopyRef;

  /// <summary>
  /// The source path becomes the base Identifier, with the type fixed to ditPath, so a copy source
  /// is always given by path. CopyReference is kept on its own as CopyRef, and DestPath is held
  /// here too.
  /// </summary>
  public TElDropboxObjectCopyParams(string SourcePath, string DestPath, string CopyReference, bool AllowSharedFolder, bool AutoRename, TElStringList Pars):
    base(SourcePath, TSBDropboxDataStorageIdentifierType.ditPath, Pars)
  {
    FDestPath = DestPath;
    FCopyRef = CopyReference;
    FAllowSharedFolder = AllowSharedFolder;
    FAutoRename = AutoRename;
  }

  public override void Destroy()
  {
    base.Destroy();
  }


  public string DestPath
  {
    get { return FDestPath; } 
  }

  public bool AllowSharedFolder
  {
    get { return FAllowSharedFolder; } 
  }

  public bool AutoRename
  {
    get { return FAutoRename; } 
  }

  public string CopyRef
  {
    get { return FCopyRef; } 
  }
}
internal class TElDropboxObjectWriteParams : TElDropboxBaseParams
{
  protected string FContentType;
  protected TSBDropboxDataStorageWriteMode FWriteMode;
  protected string FRev;
  protected bool FAutoRename;
  protected System.DateTime FClientModified;
  protected bool FMute;

  /// <summary>
  /// Every write option is stored exactly as given. ClientModified is a plain DateTime, so a caller
  /// that has no time still has to pass some value.
  /// </summary>
  public TElDropboxObjectWriteParams(string Identifier, TSBDropboxDataStorageIdentifierType IdentifierType, string ContentType, TSBDropboxDataStorageWriteMode WriteMode, string Rev, bool AutoRename, System.DateTime ClientModified, bool Mute, TElStringList Pars):
    base(Identifier, IdentifierType, Pars)
  {
    FContentType = ContentType;
    FWriteMode = WriteMode;
    FRev = Rev;
    FAutoRename = AutoRename;
    FClientModified = ClientModified;
    FMute = Mute;
  }

  public override void Destroy()
  {
    // Only ContentType is released before base.Destroy; the other string fields are left alone.
    SBUtils.__Global.ReleaseString(ref FContentType);
    base.Destroy();
  }


  public string ContentType
  {
    get { return FContentType; } 
  }

  public TSBDropboxDataStorageWriteMode WriteMode
  {
    get { return FWriteMode; } 
  }

  public string Rev
  {
    get { return FRev; } 
  }

  public bool AutoRename
  {
    get { return FAutoRename; } 
  }

  public System.DateTime ClientModified
  {
    get { return FClientModified; } 
  }

  public bool Mute
  {
    get { return FMute; } 
  }
}
internal class TElDropboxAcquireParams : TElDropboxBaseParams
{
  protected bool FIncludeMediaInfo;
  protected bool FIncludeDeleted;
  protected bool FIncludeHasExplicitSharedMembers;
  public TElDropboxAcquireParams(string Identifier, TSBDropboxDataStorageIdentifierType IdentifierType, bool IncludeMediaInfo, bool IncludeDeleted, bool IncludeHasExplicitSharedMembers, TElStringList Pars) :
      base(Identifier, IdentifierType, Pars)
  {
    FIncludeMediaInfo = IncludeMediaInfo;
    FIncludeDeleted = IncludeDeleted;
    FIncludeHasExplicitSharedMembers = IncludeHasExplicitSharedMembers;
  }

  public override void Destroy()
  {
    base.Destroy();
  }



  public bool IncludeMediaInfo
  {
    get { return FIncludeMediaInfo; } 
  }

  public bool IncludeDeleted
  {
    get { return FIncludeDeleted; } 
  }

  public bool IncludeHasExplicitSharedMembers
  {
    get { return FIncludeHasExplicitSharedMembers; } 
  }
}
internal class TElDropboxDataStorageRootFolder : TElDropboxDataStorageFolder
{
  /// <summary>
  /// Runs after the base constructor, so these assignments replace whatever it set: both path forms
  /// become "/" and the name is fixed.
  /// </summary>
  public TElDropboxDataStorageRootFolder(TElDropboxDataStorage AStorage): base (AStorage)
  {
    FPathLower = "/";
    FPathDisplay = "/";
    FName = "Dropbox";
  }
}
public class TElDropboxTeamMemberInfo : TSBDisposableBase
{
  protected internal string FTeamID;
  protected internal string FTeamName;
  protected internal string FDisplayName;
  protected internal string FMemberID;

  public TElDropboxTeamMemberInfo()
  {
    // All four string fields start empty. This class has no LoadFromJSON, so values reach it only
    // through its protected internal fields.
    Reset();
  }
  public override void Destroy()
  {
    try
    {
      // Clearing runs in try, so base.Destroy in finally is reached even if Reset throws.
      Reset();
    }
    finally
    {
      base.Destroy();
    }
  }

  public void Reset()
  {
    FTeamID = "";
    FTeamName = "";
    FDisplayName = "";
    FMemberID = "";
  }

  public string TeamID
  {
    get { return FTeamID; } 
  }

  public string TeamName
  {
    get { return FTeamName; } 
  }

  public string DisplayName
  {
    get { return FDisplayName; } 
  }

  public string MemberID
  {
    get { return FMemberID; } 
  }
}
public class TElDropboxSharedFilePermission : TSBDisposableBase
{
    protected internal TSBDropboxSharedFileAction FAction;
    protected internal bool FAllow;
    protected internal TSBDropboxPermissionDeniedReason FReason;
    public TElDropboxSharedFilePermission()
    {
      this.Reset();
    }
    public override void Destroy()
    {
      base.Destroy();
    }

    public void Reset()
    {
      // The defaults are the unknown members, so a record that was never loaded reports an unknown
      // action, no permission and an unknown reason.
      FAction = TSBDropboxSharedFileAction.sfaUnknown;
      FAllow = false;
      FReason = TSBDropboxPermissionDeniedReason.pdrUnknown;
    }
    public void LoadFromJSON(TElJsonObject Obj)
    {
      // Reset first, so an empty or missing value below leaves the default in place.
      this.Reset();

      string s;

      // action and reason are plain strings, not tagged objects. The test s?.Length > 0 is false
      // for both null and "", so an empty value skips the mapping and keeps sfaUnknown.
      s = Obj.GetStringValue("action", "");
      if (s?.Length > 0)
        FAction = __Global.StrToSharedFileAction(s);

      FAllow = Obj.GetBooleanValue("allow", false);

      // Same guard as for action: an empty reason keeps pdrUnknown from Reset.
      s = Obj.GetStringValue("reason", "");
      if (s?.Length > 0)
        FReason = __Global.ParsePermissionDeniedReasonLabel(s);
    }
    public TSBDropboxSharedFileAction Action
    {
      get { return FAction; } 
    }

    public bool Allow
    {
      get { return FAllow; } 
    }

    public TSBDropboxPermissionDeniedReason Reason
    {
      get { return FReason; } 
    }
}
}
