/*
 * Models Google Drive items held by a TElGoogleDriveDataStorage: a team drive record, a family of
 * file classes and a server error type. Each item caches fields read from a JSON reply by Load,
 * and callers read them through properties. Changes and actions are not applied to the fields;
 * they are sent through the owning storage, where setters build a JSON "fields" object for
 * TeamDriveUpdate and listing, creation, reading and writing are passed on with the item as
 * argument. GetStorage guards every such call and raises once Destroy has cleared the storage
 * reference. Each file class has a nested singleton MetaClass that reports its type and builds new
 * instances.
 */
using System;
using System.IO;
using SBDumper;
using SBDataStorage;
using SBJSON;
using SBStrUtils;
using SBUtils;
using SBTypes;
using SBBaseClasses;

namespace SBGoogleDriveDataStorage
{
	/// <summary>
	/// Cached metadata for one team drive plus actions on it that are routed through the owning
	/// storage. Setters compare with the cached value, send a change only when it differs, and
	/// never assign the field directly.
	/// </summary>
	[PopulateAsyncMethods(true)]
	public class TElGoogleDriveTeamDrive : TSBDisposableBase
	{
		
		/// <summary>
		/// Owning storage, set by the constructor and nulled by Destroy; every delegated call
		/// reaches it through GetStorage, which raises when it is null.
		/// </summary>
		protected internal TElGoogleDriveDataStorage FStorage;

		/// <summary>
		/// Drive identifier taken from the "id" key; TeamDriveUpdate and TeamDriveDelete are
		/// addressed by this value, so it stays empty until Load has run.
		/// </summary>
		protected internal string FID;

		protected internal string FName;

		protected internal string FThemeId;

		/// <summary>
		/// Capability flags below are read-only and come from the "capabilities" sub-object in
		/// Load; they stay false after Clear until a reply supplies them.
		/// </summary>
		protected internal bool FCanAddChildren;

		protected internal bool FCanChangeCopyRequiresWriterPermissionRestriction;

		protected internal bool FCanChangeDomainUsersOnlyRestriction;

		protected internal bool FCanChangeTeamDriveBackground;

		protected internal bool FCanChangeTeamMembersOnlyRestriction;

		protected internal bool FCanComment;

		protected internal bool FCanCopy;

		protected internal bool FCanDeleteTeamDrive;

		protected internal bool FCanDownload;

		protected internal bool FCanEdit;

		protected internal bool FCanListChildren;

		protected internal bool FCanManageMembers;

		protected internal bool FCanReadRevisions;

		protected internal bool FCanRemoveChildren;

		protected internal bool FCanRename;

		protected internal bool FCanRenameTeamDrive;

		protected internal bool FCanShare;

		/// <summary>
		/// Creation time parsed from the "createdTime" string; Clear sets it to
		/// SBUtils.EmptyDateTime().
		/// </summary>
		protected internal DateTime FCreatedTime;

		/// <summary>
		/// Restriction flags below are writable; each setter sends all four together under
		/// "restrictions", so the three unchanged ones are taken from these cached fields.
		/// </summary>
		protected internal bool FAdminManagedRestrictions;

		protected internal bool FCopyRequiresWriterPermission;

		protected internal bool FDomainUsersOnly;

		protected internal bool FTeamMembersOnly;

		/// <summary>
		/// Name setter; it only passes the value to Rename, so the equality check and the update
		/// request live there.
		/// </summary>
		protected internal void SetName(string Value)
		{
			TElGoogleDriveTeamDrive __enter_local__ = this;
			Rename(Value);
		}

		/// <summary>
		/// Sends only "themeId"; when the new value equals the cached one, no request is made.
		/// FThemeId itself is not changed here.
		/// </summary>
		protected internal void SetThemeId(string Value)
		{
			TElGoogleDriveTeamDrive __enter_local__ = this;
			if (!SBStrUtils.__Global.StringEquals(FThemeId, Value))
			{
				TElJsonObject fields = new TElJsonObject();
				try
				{
					fields.SetStringValue("themeId", Value);
					// The empty string goes in the second argument of TeamDriveUpdate, and this
					// object is passed along with the fields.
					__enter_local__.GetStorage().TeamDriveUpdate(FID, SBStrUtils.__Global.EmptyString, fields, this);
				}
				finally
				{
					object toFree = fields;
					// The JSON object is released in finally, so it is freed even when
					// TeamDriveUpdate raises.
					SBUtils.__Global.FreeAndNil(ref toFree);
				}
			}
		}

		/// <summary>
		/// Builds a full "restrictions" object: Value for adminManagedRestrictions and the cached
		/// values for the other three flags. Example: with domainUsersOnly cached as true, setting
		/// this to true sends adminManagedRestrictions=true, copyRequiresWriterPermission as
		/// cached, domainUsersOnly=true, teamMembersOnly as cached.
		/// </summary>
		protected internal void SetAdminManagedRestrictions(bool Value)
		{
			TElGoogleDriveTeamDrive __enter_local__ = this;
			if (FAdminManagedRestrictions != Value)
			{
				TElJsonObject fields = new TElJsonObject();
				TElJsonObject restrs = new TElJsonObject();
				try
				{
					restrs.SetBooleanValue("adminManagedRestrictions", Value);
					restrs.SetBooleanValue("copyRequiresWriterPermission", FCopyRequiresWriterPermission);
					restrs.SetBooleanValue("domainUsersOnly", FDomainUsersOnly);
					restrs.SetBooleanValue("teamMembersOnly", FTeamMembersOnly);
					// The restrictions object is nested into the request under the "restrictions"
					// key before the update is sent.
					fields["restrictions"] = restrs;
					__enter_local__.GetStorage().TeamDriveUpdate(FID, SBStrUtils.__Global.EmptyString, fields, this);
				}
				finally
				{
					// Both JSON objects are released in finally, the outer "fields" object first
					// and then the nested one.
					object toFree = fields;
					SBUtils.__Global.FreeAndNil(ref toFree);
					toFree = restrs;
					SBUtils.__Global.FreeAndNil(ref toFree);
				}
			}
		}

		/// <summary>
		/// Same pattern as SetAdminManagedRestrictions, with Value placed in
		/// copyRequiresWriterPermission and the other three taken from cache.
		/// </summary>
		protected internal void SetCopyRequiresWriterPermission(bool Value)
		{
			TElGoogleDriveTeamDrive __enter_local__ = this;
			if (FCopyRequiresWriterPermission != Value)
			{
				TElJsonObject fields = new TElJsonObject();
				TElJsonObject restrs = new TElJsonObject();
				try
				{
					restrs.SetBooleanValue("adminManagedRestrictions", FAdminManagedRestrictions);
					restrs.SetBooleanValue("copyRequiresWriterPermission", Value);
					restrs.SetBooleanValue("domainUsersOnly", FDomainUsersOnly);
					restrs.SetBooleanValue("teamMembersOnly", FTeamMembersOnly);
					fields["restrictions"] = restrs;
					__enter_local__.GetStorage().TeamDriveUpdate(FID, SBStrUtils.__Global.EmptyString, fields, this);
				}
				finally
				{
					object toFree = fields;
					SBUtils.__Global.FreeAndNil(ref toFree);
					toFree = restrs;
					SBUtils.__Global.FreeAndNil(ref toFree);
				}
			}
		}

		/// <summary>
		/// Same pattern, with Value placed in domainUsersOnly; no request when the cached flag
		/// already equals Value.
		/// </summary>
		protected internal void SetDomainUsersOnly(bool Value)
		{
			TElGoogleDriveTeamDrive __enter_local__ = this;
			if (FDomainUsersOnly != Value)
			{
				TElJsonObject fields = new TElJsonObject();
				TElJsonObject restrs = new TElJsonObject();
				try
				{
					restrs.SetBooleanValue("adminManagedRestrictions", FAdminManagedRestrictions);
					restrs.SetBooleanValue("copyRequiresWriterPermission", FCopyRequiresWriterPermission);
					restrs.SetBooleanValue("domainUsersOnly", Value);
					restrs.SetBooleanValue("teamMembersOnly", FTeamMembersOnly);
					fields["restrictions"] = restrs;
					__enter_local__.GetStorage().TeamDriveUpdate(FID, SBStrUtils.__Global.EmptyString, fields, this);
				}
				finally
				{
					object toFree = fields;
					SBUtils.__Global.FreeAndNil(ref toFree);
					toFree = restrs;
					SBUtils.__Global.FreeAndNil(ref toFree);
				}
			}
		}

		/// <summary>
		/// Same pattern, with Value placed in teamMembersOnly and the other three flags taken from
		/// the cached fields.
		/// </summary>
		protected internal void SetTeamMembersOnly(bool Value)
		{
			TElGoogleDriveTeamDrive __enter_local__ = this;
			if (FTeamMembersOnly != Value)
			{
				TElJsonObject fields = new TElJsonObject();
				TElJsonObject restrs = new TElJsonObject();
				try
				{
					restrs.SetBooleanValue("adminManagedRestrictions", FAdminManagedRestrictions);
					restrs.SetBooleanValue("copyRequiresWriterPermission", FCopyRequiresWriterPermission);
					restrs.SetBooleanValue("domainUsersOnly", FDomainUsersOnly);
					restrs.SetBooleanValue("teamMembersOnly", Value);
					fields["restrictions"] = restrs;
					__enter_local__.GetStorage().TeamDriveUpdate(FID, SBStrUtils.__Global.EmptyString, fields, this);
				}
				finally
				{
					object toFree = fields;
					SBUtils.__Global.FreeAndNil(ref toFree);
					toFree = restrs;
					SBUtils.__Global.FreeAndNil(ref toFree);
				}
			}
		}
		
		/// <summary>
		/// Returns the owner or raises error 129043 when it is null, so every action after Destroy
		/// fails here instead of with a null reference.
		/// </summary>
		protected internal TElGoogleDriveDataStorage GetStorage()
		{
			if (FStorage == null)
				throw new EElGoogleDriveDataStorageError(129043, "Google Drive data storage not found");
			TElGoogleDriveDataStorage result = FStorage;
			return result;
		}

		/// <summary>
		/// Resets every cached field to empty, false or the empty date; FStorage is left alone, so
		/// a cleared drive can still issue calls.
		/// </summary>
		protected internal void Clear()
		{
			FID = SBStrUtils.__Global.EmptyString;
			FName = SBStrUtils.__Global.EmptyString;
			FThemeId = SBStrUtils.__Global.EmptyString;
			FCanAddChildren = false;
			FCanChangeCopyRequiresWriterPermissionRestriction = false;
			FCanChangeDomainUsersOnlyRestriction = false;
			FCanChangeTeamDriveBackground = false;
			FCanChangeTeamMembersOnlyRestriction = false;
			FCanComment = false;
			FCanCopy = false;
			FCanDeleteTeamDrive = false;
			FCanDownload = false;
			FCanEdit = false;
			FCanListChildren = false;
			FCanManageMembers = false;
			FCanReadRevisions = false;
			FCanRemoveChildren = false;
			FCanRename = false;
			FCanRenameTeamDrive = false;
			FCanShare = false;
			FCreatedTime = SBUtils.__Global.EmptyDateTime();
			FAdminManagedRestrictions = false;
			FCopyRequiresWriterPermission = false;
			FDomainUsersOnly = false;
			FTeamMembersOnly = false;
		}

		/// <summary>
		/// Fills the fields from a JSON reply. When Update is false the object is cleared first, so
		/// keys absent from Data end up empty or false; when Update is true, each absent key keeps
		/// its current value, because that value is passed as the default to each Get call.
		/// </summary>
		protected internal void Load(TElJsonObject Data, bool Update)
		{
			TElGoogleDriveTeamDrive __enter_local__ = this;
			// Debug output of the raw data and the Update flag is written only when a dumper
			// exists and its level is not zero.
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != 0)
			{
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, __enter_local__.InternalObjectID, "Cloud", "SBGoogleDriveDataStorage", "TElGoogleDriveTeamDrive", "Load", "Data: " + Data.Text);
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, __enter_local__.InternalObjectID, "Cloud", "SBGoogleDriveDataStorage", "TElGoogleDriveTeamDrive", "Load", "Update: " + SBUtils.__Global.SBBoolToStr(Update));
			}
			if (!(Update))
				__enter_local__.Clear();
			string kind = Data.GetStringValue("kind", SBStrUtils.__Global.EmptyString);
			// A missing or empty "kind" is accepted; any other value than "drive#teamDrive" raises
			// error 129067 with both kinds in the message.
			if ((SBStrUtils.__Global.StringIsEmpty(kind) == false) && (SBStrUtils.__Global.StringEquals(kind, "drive#teamDrive") == false))
				throw new EElGoogleDriveDataStorageError(129067, "Unexpected object kind: {0}; expected: {1}", kind, "drive#teamDrive");
			FID = Data.GetStringValue("id", FID);
			FName = Data.GetStringValue("name", FName);
			FThemeId = Data.GetStringValue("themeId", FThemeId);
			// Capabilities are read only when the sub-object exists; otherwise the flags keep
			// their values, which after Clear are false.
			TElJsonObject capabilities = Data.GetObjectIfExists("capabilities");
			if (capabilities != null)
			{
				FCanAddChildren = capabilities.GetBooleanValue("canAddChildren", FCanAddChildren);
				FCanChangeCopyRequiresWriterPermissionRestriction = capabilities.GetBooleanValue("canChangeCopyRequiresWriterPermissionRestriction", FCanChangeCopyRequiresWriterPermissionRestriction);
				FCanChangeDomainUsersOnlyRestriction = capabilities.GetBooleanValue("canChangeDomainUsersOnlyRestriction", FCanChangeDomainUsersOnlyRestriction);
				FCanChangeTeamDriveBackground = capabilities.GetBooleanValue("canChangeTeamDriveBackground", FCanChangeTeamDriveBackground);
				FCanChangeTeamMembersOnlyRestriction = capabilities.GetBooleanValue("canChangeTeamMembersOnlyRestriction", FCanChangeTeamMembersOnlyRestriction);
				FCanComment = capabilities.GetBooleanValue("canComment", FCanComment);
				FCanCopy = capabilities.GetBooleanValue("canCopy", FCanCopy);
				FCanDeleteTeamDrive = capabilities.GetBooleanValue("canDeleteTeamDrive", FCanDeleteTeamDrive);
				FCanDownload = capabilities.GetBooleanValue("canDownload", FCanDownload);
				FCanEdit = capabilities.GetBooleanValue("canEdit", FCanEdit);
				FCanListChildren = capabilities.GetBooleanValue("canListChildren", FCanListChildren);
				FCanManageMembers = capabilities.GetBooleanValue("canManageMembers", FCanManageMembers);
				FCanReadRevisions = capabilities.GetBooleanValue("canReadRevisions", FCanReadRevisions);
				FCanRemoveChildren = capabilities.GetBooleanValue("canRemoveChildren", FCanRemoveChildren);
				FCanRename = capabilities.GetBooleanValue("canRename", FCanRename);
				FCanRenameTeamDrive = capabilities.GetBooleanValue("canRenameTeamDrive", FCanRenameTeamDrive);
				FCanShare = capabilities.GetBooleanValue("canShare", FCanShare);
			}
			// createdTime is reassigned on every Load, even with Update true; when the key is
			// missing, the value is whatever ParseGoogleDriveDateTime returns for an empty string.
			FCreatedTime = __Global.ParseGoogleDriveDateTime(Data.GetStringValue("createdTime", SBStrUtils.__Global.EmptyString));
			// Restrictions follow the same rule as capabilities: only present keys change the
			// cached flags.
			TElJsonObject restrictions = Data.GetObjectIfExists("restrictions");
			if (restrictions != null)
			{
				FAdminManagedRestrictions = restrictions.GetBooleanValue("adminManagedRestrictions", FAdminManagedRestrictions);
				FCopyRequiresWriterPermission = restrictions.GetBooleanValue("copyRequiresWriterPermission", FCopyRequiresWriterPermission);
				FDomainUsersOnly = restrictions.GetBooleanValue("domainUsersOnly", FDomainUsersOnly);
				FTeamMembersOnly = restrictions.GetBooleanValue("teamMembersOnly", FTeamMembersOnly);
			}
		}

		/// <summary>
		/// Stores the owner, then clears the fields so a fresh drive has an empty ID and all flags
		/// false until Load runs.
		/// </summary>
		public TElGoogleDriveTeamDrive(TElGoogleDriveDataStorage AStorage) : base()
		{
			TElGoogleDriveTeamDrive __enter_local__ = this;
			FStorage = AStorage;
			__enter_local__.Clear();
		}

		/// <summary>
		/// Drops the storage reference before base cleanup; later calls that need storage raise
		/// through GetStorage.
		/// </summary>
		public override void Destroy()
		{
			FStorage = null;
			base.Destroy();
		}

		/// <summary>
		/// Copies every cached field from Source through its public getters; FStorage is not
		/// copied, so this object keeps its own owner. A null Source clears this object.
		/// </summary>
		public void Assign(TElGoogleDriveTeamDrive Source)
		{
			TElGoogleDriveTeamDrive __enter_local__ = this;
			if (Source == null)
			{
				__enter_local__.Clear();
			}
			else
			{
				FID = Source.ID;
				FName = Source.Name;
				FThemeId = Source.ThemeId;
				FCanAddChildren = Source.CanAddChildren;
				FCanChangeCopyRequiresWriterPermissionRestriction = Source.CanChangeCopyRequiresWriterPermissionRestriction;
				FCanChangeDomainUsersOnlyRestriction = Source.CanChangeDomainUsersOnlyRestriction;
				FCanChangeTeamDriveBackground = Source.CanChangeTeamDriveBackground;
				FCanChangeTeamMembersOnlyRestriction = Source.CanChangeTeamMembersOnlyRestriction;
				FCanComment = Source.CanComment;
				FCanCopy = Source.CanCopy;
				FCanDeleteTeamDrive = Source.CanDeleteTeamDrive;
				FCanDownload = Source.CanDownload;
				FCanEdit = Source.CanEdit;
				FCanListChildren = Source.CanListChildren;
				FCanManageMembers = Source.CanManageMembers;
				FCanReadRevisions = Source.CanReadRevisions;
				FCanRemoveChildren = Source.CanRemoveChildren;
				FCanRename = Source.CanRename;
				FCanRenameTeamDrive = Source.CanRenameTeamDrive;
				FCanShare = Source.CanShare;
				FCreatedTime = Source.CreatedTime;
				FAdminManagedRestrictions = Source.AdminManagedRestrictions;
				FCopyRequiresWriterPermission = Source.CopyRequiresWriterPermission;
				FDomainUsersOnly = Source.DomainUsersOnly;
				FTeamMembersOnly = Source.TeamMembersOnly;
			}
		}

		/// <summary>
		/// Creates a new drive bound to the same storage and copies the fields into it; it raises
		/// when storage has already been cleared.
		/// </summary>
		public TElGoogleDriveTeamDrive Clone()
		{
			TElGoogleDriveTeamDrive __enter_local__ = this;
			TElGoogleDriveTeamDrive _result;
			_result = new TElGoogleDriveTeamDrive(__enter_local__.GetStorage());
			_result.Assign(this);
			return _result;
		}

		/// <summary>
		/// Shortcut that passes an empty description to the storage's CreateFolder.
		/// </summary>
		public TElGoogleDriveFolder CreateFolder(string Name)
		{
			TElGoogleDriveTeamDrive __enter_local__ = this;
			TElGoogleDriveFolder _result;
			_result = __enter_local__.GetStorage().CreateFolder(this, Name, SBStrUtils.__Global.EmptyString);
			return _result;
		}

		public TElGoogleDriveFolder CreateFolder(string Name, string Description)
		{
			TElGoogleDriveTeamDrive __enter_local__ = this;
			TElGoogleDriveFolder _result;
			_result = __enter_local__.GetStorage().CreateFolder(this, Name, Description);
			return _result;
		}

		/// <summary>
		/// Passes all arguments on to the storage with this drive as the container.
		/// </summary>
		public TElGoogleDriveDataStorageObject CreateObject(string Name, string Description, string MimeType, bool Starred, TElCustomDataStorageSecurityHandler Handler)
		{
			TElGoogleDriveTeamDrive __enter_local__ = this;
			TElGoogleDriveDataStorageObject _result;
			_result = __enter_local__.GetStorage().CreateObject(this, Name, Description, MimeType, Starred, Handler);
			return _result;
		}

		/// <summary>
		/// Both List overloads, ListFolders and ListTrashed fill the given list through the storage
		/// with this drive as the parent.
		/// </summary>
		public void List(TElDataStorageObjectList Objects)
		{
			TElGoogleDriveTeamDrive __enter_local__ = this;
			__enter_local__.GetStorage().List(this, Objects);
		}

		public void List(string ObjectName, TElDataStorageObjectList Objects)
		{
			TElGoogleDriveTeamDrive __enter_local__ = this;
			__enter_local__.GetStorage().List(this, ObjectName, Objects);
		}

		public void ListFolders(TElDataStorageObjectList Objects)
		{
			TElGoogleDriveTeamDrive __enter_local__ = this;
			__enter_local__.GetStorage().ListFolders(this, Objects);
		}

		public void ListTrashed(TElDataStorageObjectList Objects)
		{
			TElGoogleDriveTeamDrive __enter_local__ = this;
			__enter_local__.GetStorage().ListTrashed(this, Objects);
		}

		/// <summary>
		/// Sends only the "name" key; no request is made when the name is unchanged. FName is not
		/// assigned here.
		/// </summary>
		public void Rename(string NewName)
		{
			TElGoogleDriveTeamDrive __enter_local__ = this;
			if (!SBStrUtils.__Global.StringEquals(FName, NewName))
			{
				TElJsonObject fields = new TElJsonObject();
				try
				{
					fields.SetStringValue("name", NewName);
					__enter_local__.GetStorage().TeamDriveUpdate(FID, SBStrUtils.__Global.EmptyString, fields, this);
				}
				finally
				{
					object toFree = fields;
					SBUtils.__Global.FreeAndNil(ref toFree);
				}
			}
		}

		/// <summary>
		/// Deletes the drive on the server by ID; the local object keeps its cached fields
		/// afterwards.
		/// </summary>
		public void Delete()
		{
			TElGoogleDriveTeamDrive __enter_local__ = this;
			__enter_local__.GetStorage().TeamDriveDelete(__enter_local__.ID);
		}

		public string ID
		{
			get
			{
				return FID;
			}
		}

		/// <summary>
		/// Reading returns the cached name; writing triggers a Rename request.
		/// </summary>
		public string Name
		{
			get
			{
				return FName;
			}
			set
			{
				TElGoogleDriveTeamDrive __enter_local__ = this;
				__enter_local__.SetName(value);
			}
		}

		/// <summary>
		/// Reading returns the cached theme; writing sends an update through SetThemeId.
		/// </summary>
		public string ThemeId
		{
			get
			{
				return FThemeId;
			}
			set
			{
				TElGoogleDriveTeamDrive __enter_local__ = this;
				__enter_local__.SetThemeId(value);
			}
		}

		/// <summary>
		/// This and the following Can properties report the capability flags from the last Load and
		/// have no setters.
		/// </summary>
		public bool CanAddChildren
		{
			get
			{
				return FCanAddChildren;
			}
		}

		public bool CanChangeCopyRequiresWriterPermissionRestriction
		{
			get
			{
				return FCanChangeCopyRequiresWriterPermissionRestriction;
			}
		}

		public bool CanChangeDomainUsersOnlyRestriction
		{
			get
			{
				return FCanChangeDomainUsersOnlyRestriction;
			}
		}

		public bool CanChangeTeamDriveBackground
		{
			get
			{
				return FCanChangeTeamDriveBackground;
			}
		}

		public bool CanChangeTeamMembersOnlyRestriction
		{
			get
			{
				return FCanChangeTeamMembersOnlyRestriction;
			}
		}

		public bool CanComment
		{
			get
			{
				return FCanComment;
			}
		}

		public bool CanCopy
		{
			get
			{
				return FCanCopy;
			}
		}

		public bool CanDeleteTeamDrive
		{
			get
			{
				return FCanDeleteTeamDrive;
			}
		}

		public bool CanDownload
		{
			get
			{
				return FCanDownload;
			}
		}

		public bool CanEdit
		{
			get
			{
				return FCanEdit;
			}
		}

		public bool CanListChildren
		{
			get
			{
				return FCanListChildren;
			}
		}

		public bool CanManageMembers
		{
			get
			{
				return FCanManageMembers;
			}
		}

		public bool CanReadRevisions
		{
			get
			{
				return FCanReadRevisions;
			}
		}

		public bool CanRemoveChildren
		{
			get
			{
				return FCanRemoveChildren;
			}
		}

		public bool CanRename
		{
			get
			{
				return FCanRename;
			}
		}

		public bool CanRenameTeamDrive
		{
			get
			{
				return FCanRenameTeamDrive;
			}
		}

		public bool CanShare
		{
			get
			{
				return FCanShare;
			}
		}

		/// <summary>
		/// Value from the last Load, or the empty date after Clear.
		/// </summary>
		public DateTime CreatedTime
		{
			get
			{
				return FCreatedTime;
			}
		}

		/// <summary>
		/// This and the following three restriction properties read the cache and send a full
		/// restrictions update on write.
		/// </summary>
		public bool AdminManagedRestrictions
		{
			get
			{
				return FAdminManagedRestrictions;
			}
			set
			{
				TElGoogleDriveTeamDrive __enter_local__ = this;
				__enter_local__.SetAdminManagedRestrictions(value);
			}
		}

		public bool CopyRequiresWriterPermission
		{
			get
			{
				return FCopyRequiresWriterPermission;
			}
			set
			{
				TElGoogleDriveTeamDrive __enter_local__ = this;
				__enter_local__.SetCopyRequiresWriterPermission(value);
			}
		}

		public bool DomainUsersOnly
		{
			get
			{
				return FDomainUsersOnly;
			}
			set
			{
				TElGoogleDriveTeamDrive __enter_local__ = this;
				__enter_local__.SetDomainUsersOnly(value);
			}
		}

		public bool TeamMembersOnly
		{
			get
			{
				return FTeamMembersOnly;
			}
			set
			{
				TElGoogleDriveTeamDrive __enter_local__ = this;
				__enter_local__.SetTeamMembersOnly(value);
			}
		}
	}
}
namespace SBGoogleDriveDataStorage
{
	/// <summary>
	/// Document item with no fields of its own; its overrides defer to the base, while Clone and
	/// the MetaClass keep the TElGoogleDocument type.
	/// </summary>
	public class TElGoogleDocument : TElGoogleDriveCustomFile
	{
		public TElGoogleDocument(TElGoogleDriveDataStorage AStorage) : base(AStorage)
		{
		}
		public override void Destroy()
		{
			base.Destroy();
		}
		public override void Assign(TElCustomDataStorageObject Source)
		{
			base.Assign(Source);
		}
		public override void Clear()
		{
			base.Clear();
		}
		/// <summary>
		/// Builds a TElGoogleDocument, not a base object, so a clone keeps its type; it uses
		/// FStorage directly and does not go through GetStorage.
		/// </summary>
		public override TElCustomDataStorageObject Clone()
		{
			TElCustomDataStorageObject result;
			result = new TElGoogleDocument(FStorage);
			result.Assign(this);
			return result;
		}
		public override TElGoogleDriveDataStorageObject.MetaClass GetMetaClass()
		{
			return TElGoogleDocument.MetaClass.Instance;
		}
		public class MetaClass : TElGoogleDriveCustomFile.MetaClass
		{
			static MetaClass()
			{
				Instance = new TElGoogleDocument.MetaClass();
			}
			public static readonly TElGoogleDocument.MetaClass Instance;
			protected MetaClass() : base()
			{
			}
			public override System.Type ActualType()
			{
				return typeof(TElGoogleDocument);
			}
			public override object @new(TElGoogleDriveDataStorage AStorage)
			{
				return new TElGoogleDocument(AStorage);
			}
		}
	}
}
namespace SBGoogleDriveDataStorage
{
	/// <summary>
	/// Shared base for the file-like items; it adds only its own MetaClass on top of
	/// TElGoogleDriveDataStorageObject.
	/// </summary>
	public class TElGoogleDriveCustomFile : TElGoogleDriveDataStorageObject
	{
		public override TElGoogleDriveDataStorageObject.MetaClass GetMetaClass()
		{
			return TElGoogleDriveCustomFile.MetaClass.Instance;
		}
		public TElGoogleDriveCustomFile(TElGoogleDriveDataStorage AStorage) : base(AStorage)
		{
		}
		/// <summary>
		/// Descriptor for the base file class, reached through GetMetaClass; subclasses override
		/// GetMetaClass to return their own Instance.
		/// </summary>
		public class MetaClass : TElGoogleDriveDataStorageObject.MetaClass
		{
			static MetaClass()
			{
				Instance = new TElGoogleDriveCustomFile.MetaClass();
			}
			public static readonly TElGoogleDriveCustomFile.MetaClass Instance;
			protected MetaClass() : base()
			{
			}
			public override System.Type ActualType()
			{
				return typeof(TElGoogleDriveCustomFile);
			}
			public override object @new(TElGoogleDriveDataStorage AStorage)
			{
				return new TElGoogleDriveCustomFile(AStorage);
			}
		}
	}
}
namespace SBGoogleDriveDataStorage
{
	/// <summary>
	/// File item with size, checksum, name and quota fields, plus a resumable upload URL kept for
	/// use with the storage.
	/// </summary>
	public class TElGoogleDriveFile : TElGoogleDriveCustomFile
	{
		protected internal string FFileExtension;

		protected internal long FFileSize;

		protected internal string FMD5Checksum;

		protected internal string FOriginalFileName;

		protected internal long FQuotaBytesUsed;

		protected internal string FResumableUploadUrl;

		/// <summary>
		/// Asks the storage to finish any upload for this file before returning the base ID, so
		/// every ID read makes that storage call first.
		/// </summary>
		protected internal override string GetID()
		{
			TElGoogleDriveFile __enter_local__ = this;
			__enter_local__.GetStorage().FinishUploading(this);
			string _result;
			_result = base.GetID();
			return _result;
		}

		/// <summary>
		/// Runs the base Load first, then the file keys with the current values as defaults. "size"
		/// and "quotaBytesUsed" are read as integers.
		/// </summary>
		protected internal override void Load(TElJsonObject Data, bool Update)
		{
			base.Load(Data, Update);
			FFileExtension = Data.GetStringValue("fileExtension", FFileExtension);
			FFileSize = Data.GetIntegerValue("size", FFileSize);
			FMD5Checksum = Data.GetStringValue("md5Checksum", FMD5Checksum);
			FOriginalFileName = Data.GetStringValue("originalFilename", FOriginalFileName);
			FQuotaBytesUsed = Data.GetIntegerValue("quotaBytesUsed", FQuotaBytesUsed);
			// The upload URL is cleared on every Load, even when Update is true, because a reply
			// never supplies it.
			FResumableUploadUrl = SBStrUtils.__Global.EmptyString;
		}

		/// <summary>
		/// Internal access to the upload URL; this file only clears and copies it.
		/// </summary>
		protected internal string ResumableUploadUrl
		{
			get
			{
				return FResumableUploadUrl;
			}
		}

		public TElGoogleDriveFile(TElGoogleDriveDataStorage AStorage) : base(AStorage)
		{
			FFileExtension = SBStrUtils.__Global.EmptyString;
			FFileSize = 0;
			FMD5Checksum = SBStrUtils.__Global.EmptyString;
			FOriginalFileName = SBStrUtils.__Global.EmptyString;
			FQuotaBytesUsed = 0;
			FResumableUploadUrl = SBStrUtils.__Global.EmptyString;
		}

		/// <summary>
		/// Releases the string fields before the base cleanup runs.
		/// </summary>
		public override void Destroy()
		{
			SBUtils.__Global.ReleaseString(ref FFileExtension);
			SBUtils.__Global.ReleaseString(ref FMD5Checksum);
			SBUtils.__Global.ReleaseString(ref FOriginalFileName);
			SBUtils.__Global.ReleaseString(ref FResumableUploadUrl);
			base.Destroy();
		}

		/// <summary>
		/// The base copy runs for any source; the file fields, including the upload URL, are copied
		/// only when Source is also a TElGoogleDriveFile.
		/// </summary>
		public override void Assign(TElCustomDataStorageObject Source)
		{
			base.Assign(Source);
			if (Source is TElGoogleDriveFile)
			{
				FFileExtension = (Source as TElGoogleDriveFile).FFileExtension;
				FFileSize = (Source as TElGoogleDriveFile).FFileSize;
				FMD5Checksum = (Source as TElGoogleDriveFile).FMD5Checksum;
				FOriginalFileName = (Source as TElGoogleDriveFile).FOriginalFileName;
				FQuotaBytesUsed = (Source as TElGoogleDriveFile).FQuotaBytesUsed;
				FResumableUploadUrl = (Source as TElGoogleDriveFile).FResumableUploadUrl;
			}
		}

		/// <summary>
		/// Resets the file fields first and then calls the base Clear.
		/// </summary>
		public override void Clear()
		{
			FFileExtension = SBStrUtils.__Global.EmptyString;
			FFileSize = 0;
			FMD5Checksum = SBStrUtils.__Global.EmptyString;
			FOriginalFileName = SBStrUtils.__Global.EmptyString;
			FQuotaBytesUsed = 0;
			FResumableUploadUrl = SBStrUtils.__Global.EmptyString;
			base.Clear();
		}

		/// <summary>
		/// Creates a TElGoogleDriveFile on the same FStorage and copies all fields, keeping the
		/// subclass type.
		/// </summary>
		public override TElCustomDataStorageObject Clone()
		{
			TElCustomDataStorageObject result;
			result = new TElGoogleDriveFile(FStorage);
			result.Assign(this);
			return result;
		}

		/// <summary>
		/// Downloads the content into Data through the storage's ReadObject.
		/// </summary>
		public void Read(Stream Data)
		{
			TElGoogleDriveFile __enter_local__ = this;
			__enter_local__.GetStorage().ReadObject(this, Data);
		}

		/// <summary>
		/// Uploads Data through the storage's WriteObject, passing the security handler as given.
		/// </summary>
		public void Write(Stream Data, TElCustomDataStorageSecurityHandler Handler)
		{
			TElGoogleDriveFile __enter_local__ = this;
			__enter_local__.GetStorage().WriteObject(this, Data, Handler);
		}

		public string FileExtension
		{
			get
			{
				return FFileExtension;
			}
		}

		/// <summary>
		/// Content length taken from the "size" key, or 0 when no reply has supplied it.
		/// </summary>
		public long FileSize
		{
			get
			{
				return FFileSize;
			}
		}

		public string MD5Checksum
		{
			get
			{
				return FMD5Checksum;
			}
		}

		public string OriginalFileName
		{
			get
			{
				return FOriginalFileName;
			}
		}

		/// <summary>
		/// Taken from the "quotaBytesUsed" key; it is separate from FileSize.
		/// </summary>
		public long QuotaBytesUsed
		{
			get
			{
				return FQuotaBytesUsed;
			}
		}

		/// <summary>
		/// Size returns FileSize, the content length; QuotaBytesUsed comes from a separate key in
		/// the reply.
		/// </summary>
		public long Size
		{
			get
			{
				return FFileSize;
			}
		}
		public override TElGoogleDriveDataStorageObject.MetaClass GetMetaClass()
		{
			return TElGoogleDriveFile.MetaClass.Instance;
		}
		public class MetaClass : TElGoogleDriveCustomFile.MetaClass
		{
			static MetaClass()
			{
				Instance = new TElGoogleDriveFile.MetaClass();
			}
			public static readonly TElGoogleDriveFile.MetaClass Instance;
			protected MetaClass() : base()
			{
			}
			public override System.Type ActualType()
			{
				return typeof(TElGoogleDriveFile);
			}
			public override object @new(TElGoogleDriveDataStorage AStorage)
			{
				return new TElGoogleDriveFile(AStorage);
			}
		}
	}
}
namespace SBGoogleDriveDataStorage
{
	public partial class EElGoogleDriveServerError : EZalreNoError
	{
		/// <summary>
		/// Server error details; only Code and Description are exposed in this part of the class.
		/// </summary>
		protected string FCode;

		protected string FDescription;

		protected string FDomain;

		/// <summary>
		/// Chains to a three-argument constructor with 0 as the middle argument.
		/// </summary>
		public EElGoogleDriveServerError(int AErrorCode, TElJsonObject AError) : this(AErrorCode, 0, AError)
		{
		}

		public string Code
		{
			get
			{
				return FCode;
			}
		}

		public string Description
		{
			get
			{
				return FDescription;
			}
		}
	}
}
