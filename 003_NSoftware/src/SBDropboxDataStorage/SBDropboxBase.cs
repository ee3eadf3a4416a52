/*
 * Turns Dropbox sharing and media metadata from JSON into objects: three owning collections of
 * permission entries for shared files, shared folders and users, plus folder sharing info, file
 * sharing info and photo/video media info. Each collection keeps its entries in FList. Its
 * LoadFromJSON first calls Reset, which frees every held entry and clears the list, then builds
 * one entry per JSON object element and lets that entry parse its own fields. The entry and info
 * classes also reset to defaults before reading (unknown enums, false, empty strings, zero), so a
 * key missing from the JSON leaves its default. Collection Destroy frees the entries before the
 * list itself.
 */
using System;
using System.ComponentModel;
using SBDropboxCommon;
using SBUtils;
using SBConstants;
using SBDropboxStorage;
using SBHTTPCommon;
using SBHTTPConnection;
using SBJSON;
using SBLists;
using SBSocket;
using SBBaseClasses;

namespace SBDropboxDataStorage
{
	/// <summary>
	/// Ordered collection that owns shared-file permission entries; the indexer and Count both read
	/// FList.
	/// </summary>
	public class TElDropboxSharedFilePermissions : TSBDisposableBase
	{
		
		/// <summary>
		/// The indexer is published as "Permissions". It casts with `as`, so a non-matching element
		/// would come back null, and an out-of-range index throws from the ArrayList.
		/// </summary>
		[System.Runtime.CompilerServices.IndexerName("Permissions")]
		public TElDropboxSharedFilePermission this[int Index] {
			get {
				TElDropboxSharedFilePermissions __self = this;
				return __self.GetPermission(Index);
			}
		}

		public int Count {
			get {
				TElDropboxSharedFilePermissions __self = this;
				return __self.GetCount();
			}
		}
		/// <summary>
		/// Holds only entries created by LoadFromJSON. Reset frees them, so an entry got through
		/// the indexer must not be used after the next Reset, LoadFromJSON or Destroy.
		/// </summary>
		protected internal ArrayList FList;
		protected internal TElDropboxSharedFilePermission GetPermission(int Index)
		{
			TElDropboxSharedFilePermission result = FList[Index] as TElDropboxSharedFilePermission;
			return result;
		}
		
		protected internal int GetCount()
		{
			int result = FList.Count;
			return result;
		}
		
		public TElDropboxSharedFilePermissions() : base()
		{
			TElDropboxSharedFilePermissions __self = this;
			FList = new ArrayList();
			__self.Reset();
		}
		
		/// <summary>
		/// Reset runs before the list is released so every entry is freed first. The finally block
		/// makes base.Destroy run even if freeing throws.
		/// </summary>
		public override void Destroy()
		{
			TElDropboxSharedFilePermissions __self = this;
			try
			{
				__self.Reset();
				object tmp = FList;
				SBUtils.__Global.FreeAndNil(ref tmp);
				FList = (ArrayList) tmp;
			}
			finally
			{
				base.Destroy();
			}
		}
		
		public void Reset()
		{
			int I = 0;
			int stop = FList.Count - 1;
			if (I <= stop)
			{
				stop++;
				do
				{
					(FList[I] as TElDropboxSharedFilePermission).Free();
					I++;
				} while (I != stop);
			}
			// Clearing after freeing leaves no references to freed entries in the list.
			FList.Clear();
		}
		
		/// <summary>
		/// Replaces the whole contents. A null array leaves the collection empty, and elements that
		/// are not JSON objects are skipped, so Count can be less than Obj.Length and collection
		/// indexes need not match array indexes.
		/// </summary>
		public void LoadFromJSON(TElJsonArray Obj)
		{
			TElDropboxSharedFilePermissions __self = this;
			int I = 0;
			TElDropboxSharedFilePermission Permission = null;
			__self.Reset();
			if (Obj != null)
			{
				int stop = Obj.Length - 1;
				if (I <= stop)
				{
					stop++;
					do
					{
						if (Obj[I] is TElJsonObject)
						{
							// The entry is added only after it parses. If its parsing throws, the
							// half-built entry is freed and the exception is swallowed, so only
							// that element is dropped and the loop goes on.
							try
							{
								Permission = new TElDropboxSharedFilePermission();
								Permission.LoadFromJSON(Obj[I] as TElJsonObject);
								FList.Add(Permission);
							}
							catch (Exception)
							{
								object tmp = Permission;
								SBUtils.__Global.FreeAndNil(ref tmp);
								Permission = (TElDropboxSharedFilePermission) tmp;
							}
						}
						I++;
					} while (I != stop);
				}
			}
		}
		
	}
	
	/// <summary>
	/// One shared-folder permission: the action, whether it is allowed, and the denial reason.
	/// </summary>
	public class TElDropboxSharedFolderPermission : TSBDisposableBase
	{
		protected internal TSBDropboxSharedFolderAction FAction;
		protected internal bool FAllow;
		protected internal TSBDropboxPermissionDeniedReason FReason;
		
		public TSBDropboxSharedFolderAction Action {
			get {
				return FAction;
			}
		}

		public bool Allow {
			get {
				return FAllow;
			}
		}

		public TSBDropboxPermissionDeniedReason Reason {
			get {
				return FReason;
			}
		}
		
		public TElDropboxSharedFolderPermission() : base()
		{
			TElDropboxSharedFolderPermission __self = this;
			__self.Reset();
		}
		
		public override void Destroy()
		{
			base.Destroy();
		}
		
		public void Reset()
		{
			FAction = TSBDropboxSharedFolderAction.sdaUnknown;
			FAllow = false;
			FReason = TSBDropboxPermissionDeniedReason.pdrUnknown;
		}
		
		/// <summary>
		/// Obj is dereferenced directly, so it must not be null. An empty or missing "action" or
		/// "reason" keeps the unknown value set by Reset; non-empty strings are mapped by the
		/// __Global converters.
		/// </summary>
		public void LoadFromJSON(TElJsonObject Obj)
		{
			TElDropboxSharedFolderPermission __self = this;
			__self.Reset();
			string S;
			S = Obj.GetStringValue("action", "");
			if ((S != null ? S.Length : 0) > 0)
			{
				FAction = __Global.StrToSharedFolderAction(S);
			}
			FAllow = Obj.GetBooleanValue("allow", false);
			S = Obj.GetStringValue("reason", "");
			if ((S != null ? S.Length : 0) > 0)
			{
				FReason = __Global.ParsePermissionDeniedReasonLabel(S);
			}
		}
		
	}
	
	/// <summary>
	/// Owning collection of shared-folder permissions. Its indexer, Reset, Destroy and skip-or-free
	/// loading work exactly as in the shared-file collection.
	/// </summary>
	public class TElDropboxSharedFolderPermissions : TSBDisposableBase
	{
		
		[System.Runtime.CompilerServices.IndexerName("Permissions")]
		public TElDropboxSharedFolderPermission this[int Index] {
			get {
				TElDropboxSharedFolderPermissions __self = this;
				return __self.GetPermission(Index);
			}
		}

		public int Count {
			get {
				TElDropboxSharedFolderPermissions __self = this;
				return __self.GetCount();
			}
		}
		protected internal ArrayList FList;
		protected internal TElDropboxSharedFolderPermission GetPermission(int Index)
		{
			TElDropboxSharedFolderPermission result = FList[Index] as TElDropboxSharedFolderPermission;
			return result;
		}
		
		protected internal int GetCount()
		{
			int result = FList.Count;
			return result;
		}
		
		public TElDropboxSharedFolderPermissions() : base()
		{
			TElDropboxSharedFolderPermissions __self = this;
			FList = new ArrayList();
			__self.Reset();
		}
		
		public override void Destroy()
		{
			TElDropboxSharedFolderPermissions __self = this;
			try
			{
				__self.Reset();
				object tmp = FList;
				SBUtils.__Global.FreeAndNil(ref tmp);
				FList = (ArrayList) tmp;
			}
			finally
			{
				base.Destroy();
			}
		}
		
		public void Reset()
		{
			int I = 0;
			int stop = FList.Count - 1;
			if (I <= stop)
			{
				stop++;
				do
				{
					(FList[I] as TElDropboxSharedFolderPermission).Free();
					I++;
				} while (I != stop);
			}
			FList.Clear();
		}
		
		/// <summary>
		/// Non-object elements are skipped and entries whose parsing throws are freed and dropped,
		/// so Count may be smaller than the JSON array.
		/// </summary>
		public void LoadFromJSON(TElJsonArray Obj)
		{
			TElDropboxSharedFolderPermissions __self = this;
			int I = 0;
			TElDropboxSharedFolderPermission Permission = null;
			__self.Reset();
			if (Obj != null)
			{
				int stop = Obj.Length - 1;
				if (I <= stop)
				{
					stop++;
					do
					{
						if (Obj[I] is TElJsonObject)
						{
							try
							{
								Permission = new TElDropboxSharedFolderPermission();
								Permission.LoadFromJSON(Obj[I] as TElJsonObject);
								FList.Add(Permission);
							}
							catch (Exception)
							{
								object tmp = Permission;
								SBUtils.__Global.FreeAndNil(ref tmp);
								Permission = (TElDropboxSharedFolderPermission) tmp;
							}
						}
						I++;
					} while (I != stop);
				}
			}
		}
		
	}
	
	/// <summary>
	/// One user permission, shaped like the folder permission but using the user-action enum and
	/// StrToUserAction.
	/// </summary>
	public class TElDropboxUserPermission : TSBDisposableBase
	{
		protected internal TSBDropboxUserAction FAction;
		protected internal bool FAllow;
		protected internal TSBDropboxPermissionDeniedReason FReason;
		
		public TSBDropboxUserAction Action {
			get {
				return FAction;
			}
		}

		public bool Allow {
			get {
				return FAllow;
			}
		}

		public TSBDropboxPermissionDeniedReason Reason {
			get {
				return FReason;
			}
		}
		
		public TElDropboxUserPermission() : base()
		{
			TElDropboxUserPermission __self = this;
			__self.Reset();
		}
		
		public override void Destroy()
		{
			base.Destroy();
		}
		
		public void Reset()
		{
			FAction = TSBDropboxUserAction.uaUnknown;
			FAllow = false;
			FReason = TSBDropboxPermissionDeniedReason.pdrUnknown;
		}
		
		/// <summary>
		/// Obj must be non-null. The "allow" flag defaults to false when the key is missing.
		/// </summary>
		public void LoadFromJSON(TElJsonObject Obj)
		{
			TElDropboxUserPermission __self = this;
			__self.Reset();
			string S;
			S = Obj.GetStringValue("action", "");
			if ((S != null ? S.Length : 0) > 0)
			{
				FAction = __Global.StrToUserAction(S);
			}
			FAllow = Obj.GetBooleanValue("allow", false);
			S = Obj.GetStringValue("reason", "");
			if ((S != null ? S.Length : 0) > 0)
			{
				FReason = __Global.ParsePermissionDeniedReasonLabel(S);
			}
		}
		
	}
	
	/// <summary>
	/// Owning collection of user permissions, with the same lifetime rules as the other two
	/// collections.
	/// </summary>
	public class TElDropboxUserPermissions : TSBDisposableBase
	{
		
		[System.Runtime.CompilerServices.IndexerName("Permissions")]
		public TElDropboxUserPermission this[int Index] {
			get {
				TElDropboxUserPermissions __self = this;
				return __self.GetPermission(Index);
			}
		}

		public int Count {
			get {
				TElDropboxUserPermissions __self = this;
				return __self.GetCount();
			}
		}
		protected internal ArrayList FList;
		protected internal TElDropboxUserPermission GetPermission(int Index)
		{
			TElDropboxUserPermission result = FList[Index] as TElDropboxUserPermission;
			return result;
		}
		
		protected internal int GetCount()
		{
			int result = FList.Count;
			return result;
		}
		
		/// <summary>
		/// Unlike the other collections, the constructor does not call Reset. The list is new and
		/// empty, so the result is the same.
		/// </summary>
		public TElDropboxUserPermissions() : base()
		{
			FList = new ArrayList();
		}
		
		public override void Destroy()
		{
			TElDropboxUserPermissions __self = this;
			try
			{
				__self.Reset();
				object tmp = FList;
				SBUtils.__Global.FreeAndNil(ref tmp);
				FList = (ArrayList) tmp;
			}
			finally
			{
				base.Destroy();
			}
		}
		
		public void Reset()
		{
			int I = 0;
			int stop = FList.Count - 1;
			if (I <= stop)
			{
				stop++;
				do
				{
					(FList[I] as TElDropboxUserPermission).Free();
					I++;
				} while (I != stop);
			}
			FList.Clear();
		}
		
		/// <summary>
		/// Each call frees earlier entries before loading, so earlier references from the indexer
		/// become invalid.
		/// </summary>
		public void LoadFromJSON(TElJsonArray Obj)
		{
			TElDropboxUserPermissions __self = this;
			int I = 0;
			TElDropboxUserPermission Permission = null;
			__self.Reset();
			if (Obj != null)
			{
				int stop = Obj.Length - 1;
				if (I <= stop)
				{
					stop++;
					do
					{
						if (Obj[I] is TElJsonObject)
						{
							try
							{
								Permission = new TElDropboxUserPermission();
								Permission.LoadFromJSON(Obj[I] as TElJsonObject);
								FList.Add(Permission);
							}
							catch (Exception)
							{
								object tmp = Permission;
								SBUtils.__Global.FreeAndNil(ref tmp);
								Permission = (TElDropboxUserPermission) tmp;
							}
						}
						I++;
					} while (I != stop);
				}
			}
		}
		
	}
	
	/// <summary>
	/// Sharing state of a folder: read-only, traverse-only and no-access flags, plus its own and
	/// its parent's shared folder IDs.
	/// </summary>
	public class TElDropboxFolderSharingInfo : TSBDisposableBase
	{
		protected internal bool FReadOnly;
		protected internal string FParentSharedFolderID;
		protected internal string FSharedFolderID;
		protected internal bool FTraverseOnly;
		protected internal bool FNoAccess;
		
		public bool ReadOnly {
			get {
				return FReadOnly;
			}
		}

		public string ParentSharedFolderID {
			get {
				return FParentSharedFolderID;
			}
		}

		public string SharedFolderID {
			get {
				return FSharedFolderID;
			}
		}

		public bool TraverseOnly {
			get {
				return FTraverseOnly;
			}
		}

		public bool NoAccess {
			get {
				return FNoAccess;
			}
		}
		
		/// <summary>
		/// A null Source resets to defaults. Otherwise every field is copied; the string fields
		/// share the same immutable string instances.
		/// </summary>
		protected internal void Assign(TElDropboxFolderSharingInfo Source)
		{
			TElDropboxFolderSharingInfo __self = this;
			if (Source == null)
			{
				__self.Reset();
				
			}
			else
			{
				FReadOnly = Source.FReadOnly;
				FParentSharedFolderID = Source.FParentSharedFolderID;
				FSharedFolderID = Source.FSharedFolderID;
				FTraverseOnly = Source.FTraverseOnly;
				FNoAccess = Source.FNoAccess;
			}
		}
		
		/// <summary>
		/// Each missing key falls back to the second argument of its getter, false or an empty
		/// string. Obj must be non-null.
		/// </summary>
		protected internal void LoadFromJSON(TElJsonObject Obj)
		{
			TElDropboxFolderSharingInfo __self = this;
			__self.Reset();
			FReadOnly = Obj.GetBooleanValue("read_only", false);
			FParentSharedFolderID = Obj.GetStringValue("parent_shared_folder_id", "");
			FSharedFolderID = Obj.GetStringValue("shared_folder_id", "");
			FTraverseOnly = Obj.GetBooleanValue("traverse_only", false);
			FNoAccess = Obj.GetBooleanValue("no_access", false);
		}
		
		protected internal void Reset()
		{
			FReadOnly = false;
			FParentSharedFolderID = "";
			FSharedFolderID = "";
			FTraverseOnly = false;
			FNoAccess = false;
		}
		
		public TElDropboxFolderSharingInfo() : base()
		{
			TElDropboxFolderSharingInfo __self = this;
			__self.Reset();
		}
		
		public override void Destroy()
		{
			base.Destroy();
		}
		
	}
	
	/// <summary>
	/// Sharing state of a file: read-only flag, parent shared folder ID and the modified_by value.
	/// </summary>
	public class TElDropboxFileSharingInfo : TSBDisposableBase
	{
		protected internal bool FReadOnly;
		protected internal string FParentSharedFolderID;
		protected internal string FModifiedBy;
		
		public bool ReadOnly {
			get {
				return FReadOnly;
			}
		}

		public string ParentSharedFolderID {
			get {
				return FParentSharedFolderID;
			}
		}

		public string ModifiedBy {
			get {
				return FModifiedBy;
			}
		}
		
		public TElDropboxFileSharingInfo() : base()
		{
			TElDropboxFileSharingInfo __self = this;
			__self.Reset();
		}
		
		public override void Destroy()
		{
			base.Destroy();
		}
		
		/// <summary>
		/// Reset first so a missing key leaves false or an empty string rather than a value from an
		/// earlier load.
		/// </summary>
		public void LoadFromJSON(TElJsonObject Obj)
		{
			TElDropboxFileSharingInfo __self = this;
			__self.Reset();
			FReadOnly = Obj.GetBooleanValue("read_only", false);
			FParentSharedFolderID = Obj.GetStringValue("parent_shared_folder_id", "");
			FModifiedBy = Obj.GetStringValue("modified_by", "");
		}
		
		public void Reset()
		{
			FReadOnly = false;
			FParentSharedFolderID = "";
			FModifiedBy = "";
		}
		
	}
	
	/// <summary>
	/// Shared action sets. Nothing here assigns them.
	/// </summary>
	internal static class TSBDropboxSharedFileActions
	{
		public static TElSet ActionSet;
	}
	
	internal static class TSBDropboxSharedFolderActions
	{
		public static TElSet ActionSet;
	}
	
	internal static class TSBDropboxUserActions
	{
		public static TElSet ActionSet;
	}
	
	/// <summary>
	/// Photo or video metadata. MetadataType says which of the other fields were filled in.
	/// </summary>
	public class TElDropboxMediaInfo : TSBDisposableBase
	{
		protected internal TSBDropboxMetadataType FMetadataType;
		protected internal long FHeight;
		protected internal long FWidth;
		protected internal double FLatitude;
		protected internal double FLongitude;
		protected internal DateTime FTimeTaken;
		protected internal long FDuration;
		
		public TSBDropboxMetadataType MetadataType {
			get {
				return FMetadataType;
			}
		}

		public long Height {
			get {
				return FHeight;
			}
		}

		public long Width {
			get {
				return FWidth;
			}
		}

		public double Latitude {
			get {
				return FLatitude;
			}
		}

		public double Longitude {
			get {
				return FLongitude;
			}
		}

		public DateTime TimeTaken {
			get {
				return FTimeTaken;
			}
		}

		public long Duration {
			get {
				return FDuration;
			}
		}
		
		/// <summary>
		/// A null Source resets to defaults. TimeTaken is copied through DateTimeClone and the
		/// other fields by value.
		/// </summary>
		protected internal void Assign(TElDropboxMediaInfo Source)
		{
			TElDropboxMediaInfo __self = this;
			if (Source == null)
			{
				__self.Reset();
				
			}
			else
			{
				FMetadataType = Source.FMetadataType;
				FHeight = Source.FHeight;
				FWidth = Source.FWidth;
				FLatitude = Source.FLatitude;
				FLongitude = Source.FLongitude;
				FTimeTaken = SBUtils.__Global.DateTimeClone(Source.FTimeTaken);
				FDuration = Source.FDuration;
			}
		}
		
		/// <summary>
		/// When a "pending" object is present, the type stays dmtNotAvailable and no other key is
		/// read. Otherwise dimensions and location are read only if their objects exist, and the
		/// type is chosen from the duration.
		/// </summary>
		protected internal void LoadFromJSON(TElJsonObject Obj)
		{
			TElDropboxMediaInfo __self = this;
			__self.Reset();
			if (Obj.GetObjectIfExists("pending") != null)
			{
				FMetadataType = TSBDropboxMetadataType.dmtNotAvailable;
				
			}
			else
			{
				TElJsonObject tmpDims = Obj.GetObjectIfExists("dimensions");
				if (tmpDims != null)
				{
					FHeight = tmpDims.GetIntegerValue("height", 0);
					FWidth = tmpDims.GetIntegerValue("width", 0);
				}
				// tmpDims is reused here for the location object.
				tmpDims = Obj.GetObjectIfExists("location");
				if (tmpDims != null)
				{
					FLatitude = tmpDims.GetDoubleValue("latitude", 0d);
					FLongitude = tmpDims.GetDoubleValue("longitude", 0d);
				}
				// TimeTaken is parsed only from a non-empty string; otherwise it keeps the
				// EmptyDateTime set by Reset.
				string TimeTakenStr =  Obj.GetStringValue("time_taken", "") ;
				if ((TimeTakenStr != null ? TimeTakenStr.Length : 0) > 0)
				{
					FTimeTaken = SBUtils.__Global.ISO8601TimeToDateTime(TimeTakenStr);
				}
				FDuration = Obj.GetIntegerValue("duration", 0);
				// A positive duration means video. A duration of 0 or a missing key means photo,
				// even when no dimensions or location were present. For example, duration 12 gives
				// dmtVideo and duration 0 gives dmtPhoto.
				if (FDuration > 0)
				{
					FMetadataType = TSBDropboxMetadataType.dmtVideo;
					
				}
				else
				{
					FMetadataType = TSBDropboxMetadataType.dmtPhoto;
				}
			}
		}
		
		/// <summary>
		/// Defaults used by the constructor, by Assign(null) and before each load: not-available
		/// type, zero sizes and coordinates, empty date and zero duration.
		/// </summary>
		protected internal void Reset()
		{
			FMetadataType = TSBDropboxMetadataType.dmtNotAvailable;
			FHeight = 0;
			FWidth = 0;
			FLatitude = 0d;
			FLongitude = 0d;
			FTimeTaken = SBUtils.__Global.EmptyDateTime();
			FDuration = 0;
		}
		
		public TElDropboxMediaInfo() : base()
		{
			TElDropboxMediaInfo __self = this;
			__self.Reset();
		}
		
		public override void Destroy()
		{
			base.Destroy();
		}
		
	}
	
}
