/*
 * Represents Google Drive account details, file comments, permissions and custom key/value
 * properties as local objects filled from parsed JSON and changed through the owning
 * TElGoogleDriveDataStorage. Each Load method takes a JSON object and checks an optional "kind"
 * value. When Update is false it resets its fields first; when true the current values serve as
 * fallbacks for keys the JSON lacks. Setters, Delete and Refresh reach the storage through the
 * owner (or, for the account, a direct reference) and pass the object itself as the last argument.
 * TElGoogleDriveProperties loads lazily: a null list means not yet fetched, and most accessors
 * call Refresh first.
 */
using System;
using SBTypes;
using SBBaseClasses;
using SBJSON;
using static SBStrUtils.__Global;
using static SBUtils.__Global;
using static SBGoogleDriveDataStorage.__Global;

namespace SBGoogleDriveDataStorage
{
	/// <summary>
	/// Holds the account's about-record: display name and permission ID (copied from the user),
	/// storage quota, upload limit and team-drive flag.
	/// </summary>
	[PopulateAsyncMethods(true)]
	public class TElGoogleDriveAccountInfo : TSBDisposableBase
	{
		#region Fields
		/// <summary>
		/// Storage used by Refresh. Destroy sets it to null, after which Refresh throws 129043.
		/// </summary>
		protected internal TElGoogleDriveDataStorage FStorage;
		protected internal string FName;
		protected internal string FPermissionID;
		/// <summary>
		/// The user and quota objects are created in the constructor and freed only in Destroy.
		/// Clear and the quota getters call into them without null checks, so they must exist for
		/// the object's whole life.
		/// </summary>
		protected internal TElGoogleDriveUser FUser;
		protected internal TElGoogleDriveStorageQuota FStorageQuota;
		protected internal long FMaxUploadSize;
		protected internal bool FCanCreateTeamDrives;
		#endregion

		#region Private methods

        #region Getter methods
        /// <summary>
        /// Each quota getter reads the matching value from FStorageQuota; nothing is cached here.
        /// </summary>
        protected internal long GetQuotaLimit()
        {
        	long result;
        	
        	result = FStorageQuota.Limit;
        	return result;
        }
        
        protected internal long GetQuotaUsage()
        {
        	long result;
        	
        	result = FStorageQuota.Usage;
        	return result;
        }
        
        protected internal long GetQuotaUsageInDrive()
        {
        	long result;
        	
        	result = FStorageQuota.UsageInDrive;
        	return result;
        }
        
        protected internal long GetQuotaUsageInDriveTrash()
        {
        	long result;
        	
        	result = FStorageQuota.UsageInDriveTrash;
        	return result;
        }
        #endregion
		#endregion

		#region Protected methods
		/// <summary>
		/// Resets scalar fields and clears the user and quota objects in place, keeping the same
		/// instances so references returned by User stay valid.
		/// </summary>
		protected internal void Clear()
		{
			this.FName = "";
			this.FPermissionID = "";
			this.FStorageQuota.Clear();
			this.FUser.Clear();
			this.FMaxUploadSize = 0;
			this.FCanCreateTeamDrives = false;
		}
		
		/// <summary>
		/// Fills the account from a "drive#about" JSON object. With Update true, any key that is
		/// absent keeps its previous value.
		/// </summary>
		protected internal void Load(TElJsonObject Data, bool Update)
		{
			if(SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != 0)
			{
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "Cloud", "SBGoogleDriveDataStorage", "TElGoogleDriveAccountInfo", "Load", "Data: " + Data.Text); 
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "Cloud", "SBGoogleDriveDataStorage", "TElGoogleDriveAccountInfo", "Load", "Update: " + SBUtils.__Global.SBBoolToStr(Update)); 
			}
		
			string s;
			TElJsonObject i;
			
			// A full (non-update) load starts from cleared state, so missing keys end up empty or
			// zero rather than stale.
			if(!Update)
			{
				Clear();
			}
			s = Data.GetStringValue("kind", "");
			// A missing or empty "kind" is accepted. Only a non-empty mismatch, for example
			// "drive#file", throws 129067.
			if(!StringIsEmpty(s) && !(StringEquals(s, "drive#about")))
			{
				throw new EElGoogleDriveDataStorageError(129067, @"Unexpected object kind: {0}; expected: {1}", s, @"drive#about");
			}
			// In update mode a missing "storageQuota" keeps the old quota. In full mode the quota
			// is cleared again, which repeats what Clear already did.
			i = Data.GetObjectIfExists("storageQuota");
			if(i != null)
			{
				FStorageQuota.Load(i, Update);
			}
			else if(!Update)
			{
				FStorageQuota.Clear();
			}
			// The current value is the default, so after Clear an absent "maxUploadSize" gives 0.
			FMaxUploadSize = Data.GetIntegerValue("maxUploadSize", FMaxUploadSize);
			FCanCreateTeamDrives = Data.GetBooleanValue("canCreateTeamDrives", FCanCreateTeamDrives);
			i = Data.GetObjectIfExists("user");
			if(i != null)
			{
				FUser.Load(i, Update);
			}
			else if(!Update)
			{
				FUser.Clear();
			}
			// Name and PermissionID are copied from the user after it loads. In update mode
			// without a "user" key, they are re-copied from the unchanged user.
			FName = FUser.DisplayName;
			FPermissionID = FUser.PermissionID;
		}

		#endregion

		#region Public methods
		/// <summary>
		/// Clear runs after both sub-objects are created, because it calls their Clear methods.
		/// </summary>
		public TElGoogleDriveAccountInfo(TElGoogleDriveDataStorage AStorage)
		{
			FStorage = AStorage;
			FUser = new TElGoogleDriveUser();
			FStorageQuota = new TElGoogleDriveStorageQuota();
			Clear();
		}

		/// <summary>
		/// Each owned object goes through an Object temporary, because FreeAndNil takes a ref
		/// Object. Assigning the result back leaves the field null.
		/// </summary>
		public override void Destroy()
		{
			Object tempObject;
			
			tempObject = FUser;
			FreeAndNil(ref tempObject);
			FUser = (TElGoogleDriveUser)tempObject;
			tempObject = FStorageQuota;
			FreeAndNil(ref tempObject);
			FStorageQuota = (TElGoogleDriveStorageQuota)tempObject;
			FStorage = null;
			base.Destroy();
		}

		/// <summary>
		/// Refreshes account information
		/// </summary>
		public void Refresh()
		{
			if(FStorage == null)
			{
				throw new EElGoogleDriveDataStorageError(129043, "Google Drive data storage not found");
			}
			// Asks the storage for the about-record with an empty first argument and passes this
			// as the target.
			FStorage.AboutGet("", this);
		}
		#endregion

		#region Public properties
		public string Name
		{
			get { return FName; }
		}

		public string PermissionID
		{
			get { return FPermissionID; }
		}

		public long QuotaLimit
		{
			get { return this.GetQuotaLimit(); }
		}

		public long QuotaUsage
		{
			get { return this.GetQuotaUsage(); }
		}

		public long QuotaUsageInDrive
		{
			get { return this.GetQuotaUsageInDrive(); }
		}

		public long QuotaUsageInDriveTrash
		{
			get { return this.GetQuotaUsageInDriveTrash(); }
		}

		public TElGoogleDriveUser User
		{
			get { return FUser; }
		}

		public long MaxUploadSize
		{
			get { return FMaxUploadSize; }
		}

		public bool CanCreateTeamDrives
		{
			get { return FCanCreateTeamDrives; }
		}

		#endregion
	}
	/// <summary>
	/// A comment attached to a Drive object. Its storage is reached through FOwner, and Content
	/// writes go to the server.
	/// </summary>
	[PopulateAsyncMethods(true)]
	public class TElGoogleDriveComment : TSBDisposableBase
	{
		#region Fields
		/// <summary>
		/// May be null. It is created only when the JSON carries an "author" object or when Assign
		/// copies one.
		/// </summary>
		protected internal TElGoogleDriveUser FAuthor;
		protected internal string FContent;
		protected internal DateTime FCreatedDate;
		protected internal bool FDeleted;
		protected internal string FHtmlContent;
		protected internal string FID;
		protected internal DateTime FModifiedDate;
		/// <summary>
		/// Supplies both the storage and the file ID for server calls. Delete sets it to null,
		/// after which every server call throws 129043 from GetStorage.
		/// </summary>
		protected internal TElGoogleDriveDataStorageObject FOwner;
		protected internal TElGoogleDriveReplies FReplies;
		protected internal TSBGoogleDriveCommentStatus FStatus;
		#endregion

		#region Protected methods
		/// <summary>
		/// Throws when the comment has no owner, for example after Delete. Otherwise it defers to
		/// the owner's storage.
		/// </summary>
		protected internal TElGoogleDriveDataStorage GetStorage()
		{
			TElGoogleDriveDataStorage result;
			
			if(FOwner == null)
			{
				throw new EElGoogleDriveDataStorageError(129043, "Google Drive data storage not found");
			}
			result = FOwner.GetStorage();
			return result;
		}
		
		/// <summary>
		/// Fills the comment from a "drive#comment" JSON object. Dates are parsed only when their
		/// strings are non-empty.
		/// </summary>
		protected internal void Load(TElJsonObject Data, bool Update)
		{
			if(SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != 0)
			{
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "Cloud", "SBGoogleDriveDataStorage", "TElGoogleDriveComment", "Load", "Data: " + Data.Text); 
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "Cloud", "SBGoogleDriveDataStorage", "TElGoogleDriveComment", "Load", "Update: " + SBUtils.__Global.SBBoolToStr(Update)); 
			}
		
			string s;
			TElJsonObject i;
			
			// A full load frees the author outright rather than clearing it, releases the strings
			// and resets the dates and status.
			if(!Update)
			{
				Object tempObject;
				
				tempObject = FAuthor;
				FreeAndNil(ref tempObject);
				FAuthor = (TElGoogleDriveUser)tempObject;
				ReleaseString(ref FContent);
				ReleaseString(ref FHtmlContent);
				ReleaseString(ref FID);
				FCreatedDate = EmptyDateTime();
				FModifiedDate = EmptyDateTime();
				FStatus = TSBGoogleDriveCommentStatus.gdcsOpen;
			}
			s = Data.GetStringValue("kind", "");
			if(!StringIsEmpty(s) && !(StringEquals(s, "drive#comment")))
			{
				throw new EElGoogleDriveDataStorageError(129067, @"Unexpected object kind: {0}; expected: {1}", s, @"drive#comment");
			}
			// The current values are the defaults, so in update mode absent keys keep earlier
			// data.
			FID = Data.GetStringValue("id", FID);
			FContent = Data.GetStringValue("content", FContent);
			FHtmlContent = Data.GetStringValue("htmlContent", FHtmlContent);
			FDeleted = Data.GetBooleanValue("deleted", FDeleted);
			s = Data.GetStringValue("createdTime", "");
			if(!StringIsEmpty(s))
			{
				FCreatedDate = ParseGoogleDriveDateTime(s);
			}
			s = Data.GetStringValue("modifiedTime", "");
			if(!StringIsEmpty(s))
			{
				FModifiedDate = ParseGoogleDriveDateTime(s);
			}
			// Status is recomputed on every load, even with Update true. An update without
			// "resolved" therefore sets the status back to open.
			if(Data.GetBooleanValue("resolved", false))
			{
				FStatus = TSBGoogleDriveCommentStatus.gdcsResolved;
			}
			else
			{
				FStatus = TSBGoogleDriveCommentStatus.gdcsOpen;
			}
			// The author is always loaded in full mode, so its fields are replaced rather than
			// merged.
			i = Data.GetObjectIfExists("author");
			if(i != null)
			{
				if(FAuthor == null)
				{
					FAuthor = new TElGoogleDriveUser();
				}
				FAuthor.Load(i, false);
			}
		}
		
		/// <summary>
		/// Makes a server call only when the text differs. FContent is not assigned here; the
		/// update call receives this along with the list of fields to return.
		/// </summary>
		protected internal void SetContent(string Value)
		{
			if(!(StringEquals(FContent, Value)))
			{
				GetStorage().CommentUpdate(FOwner.ID, FID, Value, "author,id,content,createdTime,deleted,htmlContent,kind,modifiedTime,resolved", this);
			}
		}
		#endregion

		#region Public methods
		public TElGoogleDriveComment(TElGoogleDriveDataStorageObject AOwner)
		{
			FOwner = AOwner;
			FAuthor = null;
			FContent = "";
			FCreatedDate = EmptyDateTime();
			FDeleted = false;
			FHtmlContent = "";
			FID = "";
			FModifiedDate = EmptyDateTime();
			FReplies = new TElGoogleDriveReplies(this);
			FStatus = TSBGoogleDriveCommentStatus.gdcsOpen;
		}

		public override void Destroy()
		{
			ReleaseString(ref FContent);
			ReleaseString(ref FHtmlContent);
			ReleaseString(ref FID);
			Object tempObject;
			tempObject = FAuthor;
			FreeAndNil(ref tempObject);
			FAuthor = (TElGoogleDriveUser)tempObject;
			FOwner = null;
			base.Destroy();
		}

		/// <summary>
		/// Assigns attributes of the comment to another comment object.
		/// Use this method to quickly copy objects contents instead of
		/// copying each comment attribute individually.
		/// </summary>
		/// <param name="Source">Comment object to copy data from.</param>
		public void Assign(TElGoogleDriveComment Source)
		{
			if(Source == null)
			{
				return;
			}
			if(Source.FAuthor == null)
			{
				Object tempObject;
				
				tempObject = FAuthor;
				FreeAndNil(ref tempObject);
				FAuthor = (TElGoogleDriveUser)tempObject;
			}
			else
			{
				if(FAuthor == null)
				{
					FAuthor = new TElGoogleDriveUser();
				}
				FAuthor.Assign(Source.FAuthor);
			}
			FContent = Source.FContent;
			FCreatedDate = DateTimeClone(Source.FCreatedDate);
			FDeleted = Source.FDeleted;
			FHtmlContent = Source.FHtmlContent;
			FID = Source.FID;
			FModifiedDate = DateTimeClone(Source.FModifiedDate);
			FStatus = Source.FStatus;
			FReplies.Assign(Source.Replies);
		}
		
		/// <summary>
		/// Creates a copy of the comment.
		/// </summary>
		/// <returns>The copy of current object</returns>
		public TElGoogleDriveComment Clone()
		{
			// The copy shares the same owner but is not added to the owner's comment list.
			TElGoogleDriveComment result;
			
			result = new TElGoogleDriveComment(FOwner);
			result.Assign(this);
			return result;
		}
		
		/// <summary>
		/// Deletes the comment.
		/// </summary>
		public void Delete()
		{
			// The server delete runs first. If it throws, the comment stays in the owner's list
			// with its owner set. On success it is removed and detached.
			GetStorage().CommentDelete(FOwner.ID, FID);
			FOwner.FComments.FList.Remove(this);
			FOwner = null;
		}
		
		/// <summary>
		/// Refreshes the comment.
		/// </summary>
		public void Refresh()
		{
			// Re-reads the comment from the server, requesting the same field list that SetContent
			// uses, and passes this as the target.
			GetStorage().CommentGet(FOwner.ID, FID, true, "author,id,content,createdTime,deleted,htmlContent,kind,modifiedTime,resolved", this);
		}
		#endregion

		#region Public properties
		public TElGoogleDriveUser Author
		{
			get { return FAuthor; }
		}

		public string Content
		{
			get { return FContent; }
			set { SetContent(value); }
		}

		public DateTime CreatedDate
		{
			get { return FCreatedDate; }
		}

		public bool Deleted
		{
			get { return FDeleted; }
		}

		public string HtmlContent
		{
			get { return FHtmlContent; }
		}

		public string ID
		{
			get { return FID; }
		}

		public DateTime ModifiedDate
		{
			get { return FModifiedDate; }
		}

		public TElGoogleDriveDataStorageObject Owner
		{
			get { return FOwner; }
		}

		public TElGoogleDriveReplies Replies
		{
			get { return FReplies; }
		}

		public TSBGoogleDriveCommentStatus Status
		{
			get { return FStatus; }
		}

		#endregion
	}
	/// <summary>
	/// A sharing permission on a Drive object. Role changes and deletion go through the owner's
	/// storage.
	/// </summary>
	public class TElGoogleDrivePermission : TSBDisposableBase
	{
		#region Fields
		protected internal string FID;
		protected internal string FName;
		protected internal TElGoogleDriveDataStorageObject FOwner;
		protected internal string FPhotoLink;
		protected internal TSBGoogleDriveUserRole FRole;
		protected internal TSBGoogleDrivePermissionScope FScope;
		protected internal string FEmailAddress;
		protected internal string FDomain;
		protected internal bool FAllowFileDiscovery;
		#endregion

		#region Protected methods
		/// <summary>
		/// Copies every field except FOwner. Unlike the comment's Assign, there is no null check,
		/// so a null source raises an exception.
		/// </summary>
		protected internal void Assign(TElGoogleDrivePermission Source)
		{
			FScope = Source.FScope;
			FID = Source.FID;
			FName = Source.FName;
			FPhotoLink = Source.FPhotoLink;
			FRole = Source.FRole;
			FEmailAddress = Source.FEmailAddress;
			FDomain = Source.FDomain;
			FAllowFileDiscovery = Source.FAllowFileDiscovery;
		}
		
		/// <summary>
		/// The defaults, reader role and user scope, match those set in the constructor.
		/// </summary>
		protected internal void Clear()
		{
			FID = "";
			FName = "";
			FPhotoLink = "";
			FRole = TSBGoogleDriveUserRole.gdurReader;
			FScope = TSBGoogleDrivePermissionScope.gdpsUser;
			FEmailAddress = "";
			FDomain = "";
			FAllowFileDiscovery = false;
		}
		
		/// <summary>
		/// Throws 129043 when the permission has no owner, for example after Delete.
		/// </summary>
		protected internal TElGoogleDriveDataStorage GetStorage()
		{
			TElGoogleDriveDataStorage result;
			
			if(FOwner == null)
			{
				throw new EElGoogleDriveDataStorageError(129043, "Google Drive data storage not found");
			}
			result = FOwner.GetStorage();
			return result;
		}
		
		/// <summary>
		/// Fills the permission from a "drive#permission" JSON object, keeping current values for
		/// absent keys in update mode.
		/// </summary>
		protected internal void Load(TElJsonObject Data, bool Update)
		{
			if(SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != 0)
			{
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "Cloud", "SBGoogleDriveDataStorage", "TElGoogleDrivePermission", "Load", "Data: " + Data.Text); 
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "Cloud", "SBGoogleDriveDataStorage", "TElGoogleDrivePermission", "Load", "Update: " + SBUtils.__Global.SBBoolToStr(Update)); 
			}
		
			string s;
			
			if(!Update)
			{
				Clear();
			}
			s = Data.GetStringValue("kind", "");
			if(!StringIsEmpty(s) && !(StringEquals(s, "drive#permission", true)))
			{
				throw new EElGoogleDriveDataStorageError(129067, @"Unexpected object kind: {0}; expected: {1}", s, @"drive#permission");
			}
			FID = Data.GetStringValue("id", FID);
			FName = Data.GetStringValue("name", FName);
			FPhotoLink = Data.GetStringValue("photoLink", FPhotoLink);
			FEmailAddress = Data.GetStringValue("emailAddress", FEmailAddress);
			FDomain = Data.GetStringValue("domain", FDomain);
			FAllowFileDiscovery = Data.GetBooleanValue("allowFileDiscovery", FAllowFileDiscovery);
			// "type" and "role" strings go through converters that take the current value as their
			// fallback argument.
			FScope = StrToAccountTypeDef(Data.GetStringValue("type", ""), FScope);
			FRole = StrToUserRoleDef(Data.GetStringValue("role", ""), FRole);
		}
		
		/// <summary>
		/// Makes no server call when the role is unchanged. FRole is not assigned here;
		/// PermissionSet receives this.
		/// </summary>
		protected internal void SetRole(TSBGoogleDriveUserRole Value)
		{
			if(FRole != Value)
			{
				GetStorage().PermissionSet(FOwner.ID, FID, Value, true, false, "", this);
			}
		}
		#endregion

		#region Public methods
		public TElGoogleDrivePermission(TElGoogleDriveDataStorageObject AOwner)
		{
			FOwner = AOwner;
			FID = "";
			FName = "";
			FPhotoLink = "";
			FRole = TSBGoogleDriveUserRole.gdurReader;
			FScope = TSBGoogleDrivePermissionScope.gdpsUser;
			FEmailAddress = "";
			FDomain = "";
			FAllowFileDiscovery = false;
		}

		public override void Destroy()
		{
			ReleaseString(ref FID);
			ReleaseString(ref FName);
			ReleaseString(ref FPhotoLink);
			ReleaseString(ref FEmailAddress);
			ReleaseString(ref FDomain);
			base.Destroy();
		}

		/// <summary>
		/// Creates a copy of the permission.
		/// </summary>
		/// <returns>The copy of current object</returns>
		public TElGoogleDrivePermission Clone()
		{
			TElGoogleDrivePermission result;
			
			result = new TElGoogleDrivePermission(FOwner);
			result.Assign(this);
			return result;
		}
		
		/// <summary>
		/// Deletes the permission.
		/// </summary>
		public void Delete()
		{
			// The permission is removed from the list reached through the owner's Permissions
			// property, and only after the server delete returns.
			GetStorage().PermissionDelete(FOwner.ID, FID);
			FOwner.Permissions.FList.Remove(this);
			FOwner = null;
		}
		
		/// <summary>
		/// Refreshes the permission.
		/// </summary>
		public void Refresh()
		{
			// The requested field list uses "displayName", while Load reads the name from "name".
			GetStorage().PermissionGet(FOwner.ID, FID, "domain,emailAddress,id,kind,displayName,photoLink,role,type,allowFileDiscovery", this);
		}
		/// <summary>
		/// Calls PermissionSet with the owner role and its second flag set to true, without
		/// checking the current role first.
		/// </summary>
		public void TransferOwnership()
		{
			GetStorage().PermissionSet(FOwner.ID, FID, TSBGoogleDriveUserRole.gdurOwner, true, true, "", this);
		}
		#endregion

		#region Public properties
		/// <summary>
		/// The ID of this permission.
		/// </summary>
		public string ID
		{
			get { return FID; }
		}

		/// <summary>
		/// The name for this permission.
		/// </summary>
		public string Name
		{
			get { return FName; }
		}

		public TElGoogleDriveDataStorageObject Owner
		{
			get { return FOwner; }
		}

		public string PhotoLink
		{
			get { return FPhotoLink; }
		}

		public TSBGoogleDriveUserRole Role
		{
			get { return FRole; }
			set { SetRole(value); }
		}

		public TSBGoogleDrivePermissionScope Scope
		{
			get { return FScope; }
		}

		public string EmailAddress
		{
			get { return FEmailAddress; }
		}

		public string Domain
		{
			get { return FDomain; }
		}

		public bool AllowFileDiscovery
		{
			get { return FAllowFileDiscovery; }
		}

		#endregion
	}
	/// <summary>
	/// A custom key/value property on a Drive object, identified by its key together with its
	/// visibility.
	/// </summary>
	[PopulateAsyncMethods(true)]
	public class TElGoogleDriveProperty : TSBDisposableBase
	{
		#region Fields
		protected internal string FKey;
		protected internal TElGoogleDriveDataStorageObject FOwner;
		protected internal string FValue;
		protected internal TSBGoogleDrivePropertyVisibility FVisibility;
		#endregion

		#region Protected methods
		protected internal void Assign(TElGoogleDriveProperty Source)
		{
			FKey = Source.FKey;
			FValue = Source.FValue;
			FVisibility = Source.FVisibility;
		}
		
		protected internal void Clear()
		{
			FKey = "";
			FValue = "";
			FVisibility = TSBGoogleDrivePropertyVisibility.gdpvPrivate;
		}
		
		protected internal TElGoogleDriveDataStorage GetStorage()
		{
			TElGoogleDriveDataStorage result;
			
			if(FOwner == null)
			{
				throw new EElGoogleDriveDataStorageError(129043, "Google Drive data storage not found");
			}
			result = FOwner.GetStorage();
			return result;
		}
		
		/// <summary>
		/// Unlike the other setters, this one always calls the server, even when the value is
		/// unchanged. Key and visibility select the property, and FValue is not assigned here.
		/// </summary>
		protected internal void SetValue(string Value)
		{
			GetStorage().PropertySet(FOwner.ID, FKey, FVisibility, Value, this);
		}
		
		/// <summary>
		/// Sets fields directly from the arguments with no JSON or server access. The collection
		/// uses it while loading.
		/// </summary>
		protected internal void Load(string AKey, string AValue, TSBGoogleDrivePropertyVisibility AVisibility)
		{
			FKey = AKey;
			FValue = AValue;
			FVisibility = AVisibility;
		}
		#endregion

		#region Public methods
		public TElGoogleDriveProperty(TElGoogleDriveDataStorageObject AOwner)
		{
			FOwner = AOwner;
			FKey = "";
			FValue = "";
			FVisibility = TSBGoogleDrivePropertyVisibility.gdpvPrivate;
		}

		public override void Destroy()
		{
			ReleaseString(ref FKey);
			ReleaseString(ref FValue);
			FOwner = null;
			base.Destroy();
		}

		/// <summary>
		/// Creates a copy of the property.
		/// </summary>
		/// <returns>The copy of current object</returns>
		public TElGoogleDriveProperty Clone()
		{
			TElGoogleDriveProperty result;
			
			result = new TElGoogleDriveProperty(FOwner);
			result.Assign(this);
			return result;
		}
		
		/// <summary>
		/// Deletes the property.
		/// </summary>
		public void Delete()
		{
			// Deletes by key and visibility on the server, then removes the property from the
			// owner's collection and detaches it.
			GetStorage().PropertyDelete(FOwner.ID, FKey, FVisibility);
			FOwner.FProperties.FList.Remove(this);
			FOwner = null;
		}
		
		/// <summary>
		/// Refreshes the property.
		/// </summary>
		public void Refresh()
		{
			// Re-reads this key and visibility from the server, passing true and this.
			GetStorage().PropertyGet(FOwner.ID, FKey, FVisibility, true, this);
		}
		#endregion

		#region Public properties
		/// <summary>
		/// The key for this property.
		/// </summary>
		public string Key
		{
			get { return FKey; }
		}

		/// <summary>
		/// The value for this property.
		/// </summary>
		public string Value
		{
			get { return FValue; }
			set { SetValue(value); }
		}

		/// <summary>
		/// The visibility of this property.
		/// </summary>
		public TSBGoogleDrivePropertyVisibility Visibility
		{
			get { return FVisibility; }
		}

		#endregion
	}
	/// <summary>
	/// A lazily loaded list of an object's properties, covering both private and public visibility.
	/// </summary>
	[PopulateAsyncMethods(true)]
	public class TElGoogleDriveProperties : TSBDisposableBase
	{
		#region Fields
		/// <summary>
		/// Null means not loaded. Count, the indexer, Add, Exists and IndexOf fetch from the server
		/// when it is null.
		/// </summary>
		protected internal SBLists.ArrayList FList;
		protected internal TElGoogleDriveDataStorageObject FOwner;
		#endregion

		#region Private methods

        #region Getter methods
        /// <summary>
        /// The first access can trigger two server requests through Refresh.
        /// </summary>
        protected internal int GetCount()
        {
        	int result;
        	
        	if(FList == null)
        	{
        		Refresh();
        	}
        	result = FList.Count;
        	return result;
        }
        
        protected internal TElGoogleDriveProperty GetItem(int Index)
        {
        	TElGoogleDriveProperty result;
        	
        	if(FList == null)
        	{
        		Refresh();
        	}
        	// An out-of-range index fails in the list itself. The result is cast with "as".
        	result = FList[Index] as TElGoogleDriveProperty;
        	return result;
        }
        #endregion
		#endregion

		#region Protected methods
		/// <summary>
		/// Clears first, so an unloaded source leaves this collection unloaded. Otherwise each item
		/// is cloned. The do-while runs i from 0 to Count-1: for Count 3, stop1 goes from 2 to 3
		/// and the loop covers 0, 1 and 2. For Count 0 the 0 &lt;= -1 test skips it.
		/// </summary>
		protected internal void Assign(TElGoogleDriveProperties Source)
		{
			{
				Clear();
				if(Source.FList == null)
				{
					return;
				}
				FList = new SBLists.ArrayList();
				int i;
				int stop1;
				stop1 = Source.FList.Count - 1;
				i = 0;
				if(i <= stop1)
				{
					stop1++;
					do
					{
						FList.Add((Source.FList[i] as TElGoogleDriveProperty).Clone());
					} while (++i != stop1);
				}
			}
		}
		
		/// <summary>
		/// Nulls each slot before freeing its item, then frees the list and sets FList to null,
		/// returning the collection to its unloaded state.
		/// </summary>
		protected internal void Clear()
		{
			TElGoogleDriveProperty property;
			
			if(FList != null)
			{
				if(FList.Count > 0)
				{
					int i;
					int stop1;
					stop1 = FList.Count - 1;
					i = 0;
					if(i <= stop1)
					{
						stop1++;
						do
						{
							property = FList[i] as TElGoogleDriveProperty;
							FList[i] = null;
							Object tempObject;
							tempObject = property;
							FreeAndNil(ref tempObject);
							property = (TElGoogleDriveProperty)tempObject;
						} while (++i != stop1);
					}
				}
				Object tempObject2;
				tempObject2 = FList;
				FreeAndNil(ref tempObject2);
				FList = (SBLists.ArrayList)tempObject2;
			}
		}
		
		protected internal TElGoogleDriveDataStorage GetStorage()
		{
			TElGoogleDriveDataStorage result;
			
			if(FOwner == null)
			{
				throw new EElGoogleDriveDataStorageError(129043, "Google Drive data storage not found");
			}
			result = FOwner.GetStorage();
			return result;
		}
		
		/// <summary>
		/// Here Update true discards existing entries and false appends to them. Refresh depends on
		/// appending to merge the private and public lists.
		/// </summary>
		protected internal void Load(TElJsonObject Data, TSBGoogleDrivePropertyVisibility Visibility, bool Update)
		{
			if(SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != 0)
			{
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "Cloud", "SBGoogleDriveDataStorage", "TElGoogleDriveProperties", "Load", "Data: " + Data.Text); 
			}
		
			if(Update)
			{
				Clear();
			}
			if(FList == null)
			{
				FList = new SBLists.ArrayList();
			}
			// A null response still leaves an empty, loaded list, so later accessors do not fetch
			// again.
			if(Data == null)
			{
				return;
			}
			int i;
			string s;
			TElGoogleDriveProperty prop;
			int stop1;
			stop1 = Data.Count - 1;
			i = 0;
			if(i <= stop1)
			{
				stop1++;
				do
				{
					// Each top-level JSON name becomes a key, with its value read as a string
					// (defaulting to ""). Every entry gets the given visibility.
					s = Data.NameAtIndex(i);
					prop = new TElGoogleDriveProperty(FOwner);
					prop.Load(s, Data.GetStringValue(s, ""), Visibility);
					FList.Add(prop);
				} while (++i != stop1);
			}
		}
		#endregion

		#region Public methods
		public TElGoogleDriveProperties(TElGoogleDriveDataStorageObject AOwner)
		{
			FOwner = AOwner;
		}

		public override void Destroy()
		{
			Clear();
			base.Destroy();
		}

		/// <summary>
		/// The property is registered on the server before it joins the list. If PropertySet or Add
		/// throws, the new object is freed, the exception propagates and the list is unchanged.
		/// There is no duplicate check; the index from the list is returned.
		/// </summary>
		public int Add(string Key, TSBGoogleDrivePropertyVisibility Visibility, string Value)
		{
			int result;
			
			if(FList == null)
			{
				Refresh();
			}
			TElGoogleDriveProperty prop;
			prop = new TElGoogleDriveProperty(FOwner);
			try
			{
				GetStorage().PropertySet(FOwner.ID, Key, Visibility, Value, prop);
				result = FList.Add(prop);
			}
			catch(Exception)
			{
				Object tempObject;
				tempObject = prop;
				FreeAndNil(ref tempObject);
				prop = (TElGoogleDriveProperty)tempObject;
				throw;
			}
			return result;
		}
		
		/// <summary>
		/// Checks, whether specified property exists or not.
		/// </summary>
		/// <param name="Key">The key of the property</param>
		/// <param name="Visibility">The visibility of the property</param>
		/// <returns><see langword="true" /> if property specified by key and visibility exists. otherwise - <see langword="false" />.</returns>
		public bool Exists(string Key, TSBGoogleDrivePropertyVisibility Visibility)
		{
			bool result;
			
			if(FList == null)
			{
				Refresh();
			}
			int i;
			result = true;
			int stop1;
			stop1 = FList.Count - 1;
			i = 0;
			if(i <= stop1)
			{
				stop1++;
				do
				{
					// Matches by ordinal string equality on the key and by visibility, so the same
					// key can exist once as private and once as public.
					if((FList[i] as TElGoogleDriveProperty).Key == Key && (FList[i] as TElGoogleDriveProperty).Visibility == Visibility)
					{
						return result;
					}
				} while (++i != stop1);
			}
			result = false;
			return result;
		}
		
		/// <summary>
		/// Returns the index of the specified property.
		/// </summary>
		/// <param name="Prop">The property to find</param>
		/// <returns>The index of the specified property. <c>-1</c> if not found.</returns>
		public int IndexOf(TElGoogleDriveProperty Prop)
		{
			int result;
			
			if(FList == null)
			{
				Refresh();
			}
			result = FList.IndexOf(Prop);
			return result;
		}
		
		/// <summary>
		/// Returns the index of the specified property.
		/// </summary>
		/// <param name="Key">The key of the property to find.</param>
		/// <param name="Visibility">The visibility of the property to find.</param>
		/// <returns>The index of the specified property. <c>-1</c> if not found.</returns>
		public int IndexOf(string Key, TSBGoogleDrivePropertyVisibility Visibility)
		{
			int result;
			
			if(FList == null)
			{
				Refresh();
			}
			int i;
			int stop1;
			stop1 = FList.Count - 1;
			i = 0;
			if(i <= stop1)
			{
				stop1++;
				do
				{
					if((FList[i] as TElGoogleDriveProperty).Key == Key && (FList[i] as TElGoogleDriveProperty).Visibility == Visibility)
					{
						return i;
					}
				} while (++i != stop1);
			}
			result = -1;
			return result;
		}

		/// <summary>
		/// Refreshes collection of properties.
		/// </summary>
		public void Refresh()
		{
			// Clear followed by two fetches, private then public. Each response is freed in
			// finally. If the public fetch throws, the list holds only the private entries.
			TElJsonObject properties;
			
			Clear();
			properties = GetStorage().PropertyList(FOwner.ID, TSBGoogleDrivePropertyVisibility.gdpvPrivate);
			Object tempObject;
			try
			{
				Load(properties, TSBGoogleDrivePropertyVisibility.gdpvPrivate, false);
			}
			finally
			{
				tempObject = properties;
				FreeAndNil(ref tempObject);
				properties = (TElJsonObject)tempObject;
			}
			properties = GetStorage().PropertyList(FOwner.ID, TSBGoogleDrivePropertyVisibility.gdpvPublic);
			try
			{
				Load(properties, TSBGoogleDrivePropertyVisibility.gdpvPublic, false);
			}
			finally
			{
				tempObject = properties;
				FreeAndNil(ref tempObject);
				properties = (TElJsonObject)tempObject;
			}
		}
		
		/// <summary>
		/// Gets value of the specified property.
		/// </summary>
		/// <param name="Key">The key of the property to find</param>
		/// <param name="Visibility">The visibility of the property to find</param>
		/// <returns>The value of property specified by key</returns>
		public string ValueByKey(string Key, TSBGoogleDrivePropertyVisibility Visibility)
		{
			string result;
			
			// The result variable briefly holds the visibility's name for the error message. For
			// example, a missing public key "x" throws 129068 with "x" and "public".
			int i;
			i = IndexOf(Key, Visibility);
			if(i < 0)
			{
				if(Visibility == TSBGoogleDrivePropertyVisibility.gdpvPrivate)
				{
					result = "private";
				}
				else if(Visibility == TSBGoogleDrivePropertyVisibility.gdpvPublic)
				{
					result = "public";
				}
				else
				{
					result = "unknown";
				}
				throw new EElGoogleDriveDataStorageError(129068, "Property with key \"{0}\" and visibility \"{1}\" could not be found", Key, result);
			}
			// IndexOf has already loaded the list, so FList is not null here.
			result = (FList[i] as TElGoogleDriveProperty).Value;
			return result;
		}

		public int Count
		{
			get { return this.GetCount(); }
		}

		[System.Runtime.CompilerServices.IndexerName("Items")]
		public TElGoogleDriveProperty this[int Index]
		{
			get { return this.GetItem(Index); }
		}

		public TElGoogleDriveDataStorageObject Owner
		{
			get { return FOwner; }
		}
		#endregion
	}
}
