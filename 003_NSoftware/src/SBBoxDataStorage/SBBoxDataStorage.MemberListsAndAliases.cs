/*
 * Keeps local, lazily fetched copies of Box group memberships (seen from a group and from a user),
 * a user's email aliases, and enterprise and alias records, each loaded from JSON returned through
 * the owning TElBoxDataStorage. Each collection holds its items in FList, which stays null until
 * Count, the indexer or another member first calls Refresh. Refresh downloads the list, reuses
 * objects whose ID is already held, builds a new list and frees whatever is left over. Creating a
 * membership from either side loads the same server reply into both the group's member list and
 * the user's membership list, and storage is reached only through the owner, with GetStorage
 * throwing 129043 when there is none.
 */
using System;
using SBUtils;
using SBStrUtils;
using SBBaseClasses;
using SBLists;
using SBJSON;
using SBDumper;
namespace SBBoxDataStorage
{
	/// <summary>
	/// Lazily fetched list of the memberships of the owning group; a null FList means nothing has
	/// been fetched yet, and GetCount and GetItem turn that into a Refresh.
	/// </summary>
	public class TElBoxGroupMembers : TSBDisposableBase
	{
		/// <summary>
		/// Null until the first Refresh or AddMember. Once it is non-null, Count and the indexer no
		/// longer fetch, so it changes only through Refresh, AddMember, Remove or Clear.
		/// </summary>
		protected internal ArrayList FList;
		/// <summary>
		/// The group whose ID is sent to the server; it is also passed as owner to every member
		/// created here.
		/// </summary>
		protected internal TElBoxGroup FOwner;
		/// <summary>
		/// Loads one membership from a server reply and appends it, creating the list if needed. If
		/// Load throws, the new member is freed before the exception is rethrown, so the list never
		/// holds a half-loaded item; Data stays owned by the caller.
		/// </summary>
		protected internal TElBoxGroupMember AddMember(TElJsonObject Data)
		{
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone && Data != null)
			{
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID,"Cloud", "SBBoxDataStorage", "TElBoxGroupMembers", "AddMember", "Data: " + Data.Text);
			}
			TElBoxGroupMember Result = new TElBoxGroupMember(FOwner);
			try
			{
				Result.Load(Data, false);
				if (FList == null)
					FList = new ArrayList();
				FList.Add(Result);
			}
			catch
			{
				object o0_0 = Result;
				SBUtils.__Global.FreeAndNil(ref o0_0);
				Result = (TElBoxGroupMember)o0_0;
				throw;
			}
			return Result;
		}
		/// <summary>
		/// Frees every member and empties the list but keeps the ArrayList, so FList stays non-null
		/// and later Count calls do not refetch. Each slot is blanked before its member is freed,
		/// so the list never points at a freed object.
		/// </summary>
		protected internal void Clear()
		{
			if (FList != null)
			{
				int i;
				TElBoxGroupMember Member;
				for (i = 0; i <= FList.Count - 1; i++)
				{
					Member = FList[i] as TElBoxGroupMember;
					if (Member != null)
					{
						FList[i] = null;
						object o0_0 = Member;
						SBUtils.__Global.FreeAndNil(ref o0_0);
						Member = (TElBoxGroupMember)o0_0;
					}
				}
				FList.Clear();
			}
		}
		protected internal int GetCount()
		{
			int Result;
			if (FList == null)
				this.Refresh();
			Result = FList.Count;
			return Result;
		}
		/// <summary>
		/// Index is not range-checked here; an out-of-range value throws from ArrayList.
		/// </summary>
		protected internal TElBoxGroupMember GetItem(int Index)
		{
			TElBoxGroupMember Result;
			if (FList == null)
				this.Refresh();
			Result = FList[Index] as TElBoxGroupMember;
			return Result;
		}
		protected internal TElBoxDataStorage GetStorage()
		{
			TElBoxDataStorage Result;
			if (FOwner == null)
			{
				throw new EElBoxDataStorageError(129043, "Box data storage not found");
			}
			Result = FOwner.GetStorage();
			return Result;
		}
		/// <summary>
		/// Linear search by ID that never fetches, returning -1 for an unfetched or empty list. The
		/// null check matters during Refresh, which blanks the slots of members it has reused; with
		/// two entries sharing one ID, the second finds the first slot blank, gets -1 and becomes a
		/// new member.
		/// </summary>
		protected internal int IndexOf(string ID)
		{
			int Result;
			TElBoxGroupMember member;
			int i;
			if (FList != null && FList.Count != 0)
			{
				
				for (i = 0; i <= FList.Count - 1; i++)
				{
					member = FList[i] as TElBoxGroupMember;
					if (member != null && SBStrUtils.__Global.StringEquals(member.ID, ID))
						return i;
				}
			}
			Result = -1;
			return Result;
		}
		/// <summary>
		/// Only drops the reference: the member is not freed, its ownership passes to the caller,
		/// and nothing is sent to the server.
		/// </summary>
		protected internal void Remove(TElBoxGroupMember Member)
		{
			if (FList != null)
				FList.Remove(Member);
		}
		public TElBoxGroupMembers(TElBoxGroup AOwner)
		{
			FOwner = AOwner;
			FList = null;
		}
		/// <summary>
		/// Clear frees the members, then the list itself is freed and the owner reference dropped;
		/// the owner is not freed.
		/// </summary>
		public override void Destroy()
		{
			this.Clear();
			object o0_0 = FList;
			SBUtils.__Global.FreeAndNil(ref o0_0);
			FList = (ArrayList)o0_0;
			FOwner = null;
			base.Destroy();
		}
		/// <summary>
		/// Creates the membership on the server with a body shaped
		/// {"user":{"id":...},"group":{"id":...}}, then loads the one reply into two objects, a
		/// member here and a membership in the user's list, so both sides match without a refetch.
		/// If loading into this list throws, the user's list is left untouched; the reply and
		/// request are freed either way.
		/// </summary>
		public TElBoxGroupMember Add(TElBoxUser User)
		{
			TElBoxGroupMember Result;
			TElJsonObject Params = new TElJsonObject();
			try
			{
				TElJsonObject param, data;
				param = new TElJsonObject();
				Params["user"] = param;
				param.SetStringValue("id", User.ID);
				param = new TElJsonObject();
				Params["group"] = param;
				param.SetStringValue("id", FOwner.ID);
				data = this.GetStorage().MembershipCreate(Params, SBStrUtils.__Global.EmptyString);
				try
				{
					Result = this.AddMember(data);
					User.Memberships.AddMembership(data);
				}
				finally
				{
					object o1_0 = data;
					SBUtils.__Global.FreeAndNil(ref o1_0);
					data = (TElJsonObject)o1_0;
				}
			}
			finally
			{
				object o0_0 = Params;
				SBUtils.__Global.FreeAndNil(ref o0_0);
				Params = (TElJsonObject)o0_0;
			}
			return Result;
		}
		/// <summary>
		/// Replaces the list with the server's current memberships of the group. Entries that are
		/// not objects, whose type is not "group_membership" or whose id is empty are skipped. A
		/// member already held with the same ID is reused and reloaded in update mode, so
		/// references handed out earlier stay valid; other entries become new members.
		/// </summary>
		public void Refresh()
		{
			TElJsonObject Data;
			TElJsonArray list;
			TElJsonObject data;
			ArrayList buffer;
			int i, k;
			string id;
			TElBoxGroupMember member;
			Data = this.GetStorage().MembershipListByGroup(FOwner.ID, SBStrUtils.__Global.EmptyString);
			try
			{
				list = Data.GetArrayIfExists("entries");
				if (list == null)
				{
					throw new EElBoxDataStorageError(129069, "Invalid server response received");
				}
				// A fetched list that the server now reports empty is just cleared. An unfetched
				// list falls through instead and ends up as an empty, non-null buffer, so Count
				// does not fetch it again.
				if (FList != null && list.Length == 0)
				{
					this.Clear();
					return;
				}
				buffer = new ArrayList();
				buffer.Capacity = list.Length;
				for (i = 0; i <= list.Length - 1; i++)
				{
					data = list.GetObjectIfExists(i);
					if (data == null)
						continue;
					id = data.GetStringValue("type", SBStrUtils.__Global.EmptyString);
					if (!SBStrUtils.__Global.StringEquals(id, "group_membership"))
						continue;
					id = data.GetStringValue("id", SBStrUtils.__Global.EmptyString);
					if (SBStrUtils.__Global.StringIsEmpty(id))
						continue;
					if (FList == null)
					{
						k = -1;
					}
					else
					{
						k = this.IndexOf(id);
					}
					if (k < 0)
					{
						member = new TElBoxGroupMember(FOwner);
						try
						{
							member.Load(data, false);
						}
						catch (Exception E)
						{
							// DefaultExceptionHandler decides whether the failure propagates; when
							// it returns false the member is freed and the entry skipped, so one
							// bad entry does not fail the whole refresh.
							if (SBBaseClasses.__Global.DefaultExceptionHandler(E, this.InternalObjectID))
								throw;
							object o7_0 = member;
							SBUtils.__Global.FreeAndNil(ref o7_0);
							member = (TElBoxGroupMember)o7_0;
							continue;
						}
					}
					else
					{
						member = FList[k] as TElBoxGroupMember;
						// Blanking the slot moves ownership into the buffer: the Clear below frees
						// only members the server no longer lists, and a failed reload frees this
						// member here. Example: held IDs A, B, C and a reply of B, D give a buffer
						// of B (reused) and D (new), and Clear frees A and C.
						FList[k] = null;
						try
						{
							member.Load(data, true);
						}
						catch (Exception E)
						{
							if (SBBaseClasses.__Global.DefaultExceptionHandler(E, this.InternalObjectID))
								throw;
							object o13_0 = member;
							SBUtils.__Global.FreeAndNil(ref o13_0);
							member = (TElBoxGroupMember)o13_0;
							continue;
						}
					}
					buffer.Add(member);
				}
				// Whatever is still in the old list went unmatched and is freed; the old ArrayList
				// is then freed and replaced by the buffer. Data is freed in finally whether or
				// not this point is reached.
				this.Clear();
				object o17_0 = FList;
				SBUtils.__Global.FreeAndNil(ref o17_0);
				FList = (ArrayList)o17_0;
				FList = buffer;
			}
			finally
			{
				object o0_0 = Data;
				SBUtils.__Global.FreeAndNil(ref o0_0);
				Data = (TElJsonObject)o0_0;
			}
		}
		public int Count
		{
			get
			{
				return GetCount();
			}
		}
		/// <summary>
		/// Read-only; IndexerName gives the indexer the metadata name Items.
		/// </summary>
		[System.Runtime.CompilerServices.IndexerName("Items")]
		public  TElBoxGroupMember this[int Index]
		{
			get
			{
				return GetItem(Index);
			}
		}
	}
	
	/// <summary>
	/// Lazily fetched list of the owning user's email aliases, using the same fetch-on-first-use
	/// and reuse-by-ID scheme as the membership lists.
	/// </summary>
	public class TElBoxUserEmailAliases : TSBDisposableBase
	{
		protected internal ArrayList FList;
		protected internal TElBoxUser FOwner;
		/// <summary>
		/// Frees any non-null item whatever its type, then empties the list but keeps the ArrayList
		/// itself.
		/// </summary>
		protected internal void Clear()
		{
			int i;
			Object item;
			if (FList != null)
			{
				if (FList.Count > 0)
				{
					for (i = 0; i <= FList.Count - 1; i++)
					{
						item = FList[i];
						if (item != null)
						{
							FList[i] = null;
							Object o0_0 = item;
							SBUtils.__Global.FreeAndNil(ref o0_0);
							item = (Object)o0_0;
						}
					}
				}
				FList.Clear();
			}
		}
		protected internal int GetCount()
		{
			int Result;
			if (FList == null)
			{
				this.Refresh();
			}
			Result = FList.Count;
			return Result;
		}
		protected internal TElBoxUserEmailAlias GetItem(int Index)
		{
			TElBoxUserEmailAlias Result;
			if (FList == null)
			{
				this.Refresh();
			}
			Result = FList[Index] as TElBoxUserEmailAlias;
			return Result;
		}
		protected internal TElBoxDataStorage GetStorage()
		{
			TElBoxDataStorage Result;
			if (FOwner == null)
			{
				throw new EElBoxDataStorageError(129043, "Box data storage not found");
			}
			Result = FOwner.GetStorage();
			return Result;
		}
		public TElBoxUserEmailAliases(TElBoxUser AOwner)
		{
			FList = null;
			FOwner = AOwner;
		}
		public override void Destroy()
		{
			this.Clear();
			object o0_0 = FList;
			SBUtils.__Global.FreeAndNil(ref o0_0);
			FList = (ArrayList)o0_0;
			base.Destroy();
		}
		public TElBoxUserEmailAlias Add(string Email)
		{
			TElBoxUserEmailAlias Result;
			// Fetching first makes sure the list exists; the new alias is added to this list and
			// returned to the caller.
			if (FList == null)
				this.Refresh();
			// A local object is built only after the server accepts the alias; if Load throws,
			// that object is freed and the exception rethrown, while the reply is still freed in
			// finally.
			TElJsonObject data = this.GetStorage().UserEmailAliasAdd(FOwner.ID, Email, SBStrUtils.__Global.EmptyString);
			try
			{
				Result = new TElBoxUserEmailAlias(FOwner);
				try
				{
					Result.Load(data, false);
					FList.Add(Result);
				}
				catch
				{
					object o1_0 = Result;
					SBUtils.__Global.FreeAndNil(ref o1_0);
					Result = (TElBoxUserEmailAlias)o1_0;
					throw;
				}
			}
			finally
			{
				object o0_0 = data;
				SBUtils.__Global.FreeAndNil(ref o0_0);
				data = (TElJsonObject)o0_0;
			}
			return Result;
		}
		/// <summary>
		/// Reference lookup that, unlike the ID overload, never fetches: on an unfetched list it
		/// returns -1.
		/// </summary>
		public int IndexOf(TElBoxUserEmailAlias Alias)
		{
			int Result;
			if (FList == null)
				Result = -1;
			else
			{
				Result = FList.IndexOf(Alias);
			}
			return Result;
		}
		/// <summary>
		/// Fetches first when nothing has been fetched, so the result reflects the server's list;
		/// -1 when no alias carries the given ID.
		/// </summary>
		public int IndexOf(string ID)
		{
			int Result;
			TElBoxUserEmailAlias alias;
			int i;
			if (FList == null)
				this.Refresh();
			for (i = 0; i <= FList.Count - 1; i++)
			{
				alias = FList[i] as TElBoxUserEmailAlias;
				if (alias != null && SBStrUtils.__Global.StringEquals(alias.ID, ID))
					return i;
			}
			Result = -1;
			return Result;
		}
		/// <summary>
		/// Same merge as the group member refresh, but over the user's alias list, keeping only
		/// entries typed "email_alias".
		/// </summary>
		public void Refresh()
		{
			TElJsonObject Data;
			TElJsonArray list;
			TElJsonObject data;
			ArrayList buffer;
			int i, k;
			string id;
			TElBoxUserEmailAlias alias;
			Data = this.GetStorage().UserEmailAliasList(FOwner.ID, SBStrUtils.__Global.EmptyString);
			try
			{
				list = Data.GetArrayIfExists("entries");
				if (list == null)
				{
					throw new EElBoxDataStorageError(129069, "Invalid server response received");
				}
				// As in the member list, an empty reply clears a fetched list and turns an
				// unfetched one into an empty, non-null list.
				if (FList != null && list.Length == 0)
				{
					this.Clear();
					return;
				}
				buffer = new ArrayList();
				buffer.Capacity = list.Length;
				for (i = 0; i <= list.Length - 1; i++)
				{
					data = list.GetObjectIfExists(i);
					if (data == null)
						continue;
					id = data.GetStringValue("type", SBStrUtils.__Global.EmptyString);
					if (!SBStrUtils.__Global.StringEquals(id, "email_alias"))
						continue;
					id = data.GetStringValue("id", SBStrUtils.__Global.EmptyString);
					if (SBStrUtils.__Global.StringIsEmpty(id))
						continue;
					// IndexOf(string) on this class calls Refresh when FList is null, so calling
					// it here during the first fetch would recurse; the null check yields -1
					// directly.
					if (FList == null)
					{
						k = -1;
					}
					else
					{
						k = this.IndexOf(id);
					}
					if (k < 0)
					{
						alias = new TElBoxUserEmailAlias(FOwner);
						try
						{
							alias.Load(data, false);
						}
						catch (Exception E)
						{
							if (SBBaseClasses.__Global.DefaultExceptionHandler(E, this.InternalObjectID))
								throw;
							object o7_0 = alias;
							SBUtils.__Global.FreeAndNil(ref o7_0);
							alias = (TElBoxUserEmailAlias)o7_0;
							continue;
						}
					}
					else
					{
						alias = FList[k] as TElBoxUserEmailAlias;
						// The reused alias leaves the old list so the Clear below does not free
						// it; aliases the server no longer reports stay behind and are freed
						// there.
						FList[k] = null;
						try
						{
							alias.Load(data, true);
						}
						catch (Exception E)
						{
							if (SBBaseClasses.__Global.DefaultExceptionHandler(E, this.InternalObjectID))
								throw;
							object o13_0 = alias;
							SBUtils.__Global.FreeAndNil(ref o13_0);
							alias = (TElBoxUserEmailAlias)o13_0;
							continue;
						}
					}
					buffer.Add(alias);
				}
				this.Clear();
				object o17_0 = FList;
				SBUtils.__Global.FreeAndNil(ref o17_0);
				FList = (ArrayList)o17_0;
				FList = buffer;
			}
			finally
			{
				object o0_0 = Data;
				SBUtils.__Global.FreeAndNil(ref o0_0);
				Data = (TElJsonObject)o0_0;
			}
		}
		public int Count
		{
			get
			{
				return GetCount();
			}
		}
		[System.Runtime.CompilerServices.IndexerName("Items")]
		public  TElBoxUserEmailAlias this[int Index]
		{
			get
			{
				return GetItem(Index);
			}
		}
	}
	
	/// <summary>
	/// Holds the ID and name of an enterprise record read from JSON; both stay empty until Load
	/// runs.
	/// </summary>
	public class TElBoxEnterprise : TSBDisposableBase
	{
		protected internal string FID;
		protected internal string FName;
		/// <summary>
		/// A null Data leaves the fields unchanged. Any type other than "enterprise" throws 129067
		/// before a field is touched; a missing name becomes an empty string, while id is read
		/// without a default.
		/// </summary>
		protected internal void Load(TElJsonObject Data)
		{
			string objectType;
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone && Data != null)
			{
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID,"Cloud", "SBBoxDataStorage", "TElBoxEnterprise", "Load", "Data: " + Data.Text);
			}
			if (Data == null)
				return;
			objectType = Data.GetStringValue("type", SBStrUtils.__Global.EmptyString);
			if (!SBStrUtils.__Global.StringEquals(objectType, "enterprise"))
			{
				throw new EElBoxDataStorageError(129067, "Unexpected object type: \"{0}\"; expected: \"{1}\"", objectType, "enterprise");
			}
			SBUtils.__Global.ReleaseString(ref objectType);
			FID = Data.GetStringValue("id");
			FName = Data.GetStringValue("name", SBStrUtils.__Global.EmptyString);
		}
		public TElBoxEnterprise() : base()
		{
			FID = SBStrUtils.__Global.EmptyString;
			FName = SBStrUtils.__Global.EmptyString;
		}
		public override void Destroy()
		{
			SBUtils.__Global.ReleaseString(ref FID);
			SBUtils.__Global.ReleaseString(ref FName);
			base.Destroy();
		}
		public string ID
		{
			get
			{
				return FID;
			}
		}

		public string Name
		{
			get
			{
				return FName;
			}
		}
	}
	/// <summary>
	/// User-side counterpart of TElBoxGroupMembers: lazily fetched memberships of the owning user,
	/// built from the same kind of server objects.
	/// </summary>
	public class TElBoxGroupMemberships : TSBDisposableBase
	{
		protected internal ArrayList FList;
		protected internal TElBoxUser FOwner;
		/// <summary>
		/// Same contract as TElBoxGroupMembers.AddMember: the membership joins the list only if
		/// Load succeeds, and the list is created if it does not exist yet.
		/// </summary>
		protected internal TElBoxGroupMembership AddMembership(TElJsonObject Data)
		{
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone && Data != null)
			{
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID,"Cloud", "SBBoxDataStorage", "TElBoxGroupMemberships", "AddMembership", "Data: " + Data.Text);
			}
			TElBoxGroupMembership Result = new TElBoxGroupMembership(FOwner);
			try
			{
				Result.Load(Data, false);
				if (FList == null)
					FList = new ArrayList();
				FList.Add(Result);
			}
			catch
			{
				object o0_0 = Result;
				SBUtils.__Global.FreeAndNil(ref o0_0);
				Result = (TElBoxGroupMembership)o0_0;
				throw;
			}
			return Result;
		}
		/// <summary>
		/// Returns early on an unfetched or empty list; otherwise frees each membership and empties
		/// the list, leaving FList non-null.
		/// </summary>
		protected internal void Clear()
		{
			int i;
			TElBoxGroupMembership membership;
			if (FList == null || FList.Count == 0)
				return;
			for (i = 0; i <= FList.Count - 1; i++)
			{
				membership = FList[i] as TElBoxGroupMembership;
				if (membership != null)
				{
					FList[i] = null;
					object o0_0 = membership;
					SBUtils.__Global.FreeAndNil(ref o0_0);
					membership = (TElBoxGroupMembership)o0_0;
				}
			}
			FList.Clear();
		}
		protected internal int GetCount()
		{
			int Result;
			if (FList == null)
				this.Refresh();
			Result = FList.Count;
			return Result;
		}
		protected internal TElBoxGroupMembership GetItem(int Index)
		{
			TElBoxGroupMembership Result;
			if (FList == null)
				this.Refresh();
			Result = FList[Index] as TElBoxGroupMembership;
			return Result;
		}
		protected internal TElBoxDataStorage GetStorage()
		{
			TElBoxDataStorage Result;
			if (FOwner == null)
			{
				throw new EElBoxDataStorageError(129043, "Box data storage not found");
			}
			Result = FOwner.GetStorage();
			return Result;
		}
		/// <summary>
		/// ID lookup that never fetches; during Refresh it skips slots already blanked for reused
		/// memberships.
		/// </summary>
		protected internal int IndexOf(string ID)
		{
			int Result;
			TElBoxGroupMembership membership;
			int i;
			if (FList != null && FList.Count != 0)
			{
				
				for (i = 0; i <= FList.Count - 1; i++)
				{
					membership = FList[i] as TElBoxGroupMembership;
					if (membership != null && SBStrUtils.__Global.StringEquals(membership.ID, ID))
						return i;
				}
			}
			Result = -1;
			return Result;
		}
		/// <summary>
		/// Removes the reference only: nothing is freed and nothing is sent to the server.
		/// </summary>
		protected internal void Remove(TElBoxGroupMembership Membership)
		{
			if (FList != null)
				FList.Remove(Membership);
		}
		public TElBoxGroupMemberships(TElBoxUser AOwner)
		{
			FOwner = AOwner;
			FList = null;
		}
		public override void Destroy()
		{
			this.Clear();
			object o0_0 = FList;
			SBUtils.__Global.FreeAndNil(ref o0_0);
			FList = (ArrayList)o0_0;
			FOwner = null;
			base.Destroy();
		}
		/// <summary>
		/// Counterpart of TElBoxGroupMembers.Add with the sides swapped: the user ID comes from the
		/// owner and the group ID from Group. The reply goes into this list first and then into the
		/// group's member list; if the first load throws, the group's list is not touched.
		/// </summary>
		public TElBoxGroupMembership Join(TElBoxGroup Group)
		{
			TElBoxGroupMembership Result;
			TElJsonObject Params = new TElJsonObject();
			try
			{
				TElJsonObject param, data;
				param = new TElJsonObject();
				Params["user"] = param;
				param.SetStringValue("id", FOwner.ID);
				param = new TElJsonObject();
				Params["group"] = param;
				param.SetStringValue("id", Group.ID);
				data = this.GetStorage().MembershipCreate(Params, SBStrUtils.__Global.EmptyString);
				try
				{
					Result = this.AddMembership(data);
					Group.Members.AddMember(data);
				}
				finally
				{
					object o1_0 = data;
					SBUtils.__Global.FreeAndNil(ref o1_0);
					data = (TElJsonObject)o1_0;
				}
			}
			finally
			{
				object o0_0 = Params;
				SBUtils.__Global.FreeAndNil(ref o0_0);
				Params = (TElJsonObject)o0_0;
			}
			return Result;
		}
		/// <summary>
		/// Fetches the owning user's memberships and merges them as the group member refresh does:
		/// entries not typed "group_membership" or without id are dropped, matched IDs are reloaded
		/// in place and unmatched old ones freed.
		/// </summary>
		public void Refresh()
		{
			TElJsonObject Data;
			TElJsonArray list;
			TElJsonObject data;
			ArrayList buffer;
			int i, k;
			string id;
			TElBoxGroupMembership membership;
			Data = this.GetStorage().MembershipListByUser(FOwner.ID, SBStrUtils.__Global.EmptyString);
			try
			{
				list = Data.GetArrayIfExists("entries");
				if (list == null)
				{
					throw new EElBoxDataStorageError(129069, "Invalid server response received");
				}
				if (FList != null && list.Length == 0)
				{
					this.Clear();
					return;
				}
				buffer = new ArrayList();
				buffer.Capacity = list.Length;
				for (i = 0; i <= list.Length - 1; i++)
				{
					data = list.GetObjectIfExists(i);
					if (data == null)
						continue;
					id = data.GetStringValue("type", SBStrUtils.__Global.EmptyString);
					if (!SBStrUtils.__Global.StringEquals(id, "group_membership"))
						continue;
					id = data.GetStringValue("id", SBStrUtils.__Global.EmptyString);
					if (SBStrUtils.__Global.StringIsEmpty(id))
						continue;
					if (FList == null)
					{
						k = -1;
					}
					else
					{
						k = this.IndexOf(id);
					}
					if (k < 0)
					{
						membership = new TElBoxGroupMembership(FOwner);
						try
						{
							membership.Load(data, false);
						}
						catch (Exception E)
						{
							if (SBBaseClasses.__Global.DefaultExceptionHandler(E, this.InternalObjectID))
								throw;
							object o7_0 = membership;
							SBUtils.__Global.FreeAndNil(ref o7_0);
							membership = (TElBoxGroupMembership)o7_0;
							continue;
						}
					}
					else
					{
						membership = FList[k] as TElBoxGroupMembership;
						// Taking the reused membership out of the old list protects it from the
						// Clear below and makes a failed reload free it exactly once.
						FList[k] = null;
						try
						{
							membership.Load(data, true);
						}
						catch (Exception E)
						{
							if (SBBaseClasses.__Global.DefaultExceptionHandler(E, this.InternalObjectID))
								throw;
							object o13_0 = membership;
							SBUtils.__Global.FreeAndNil(ref o13_0);
							membership = (TElBoxGroupMembership)o13_0;
							continue;
						}
					}
					buffer.Add(membership);
				}
				this.Clear();
				object o17_0 = FList;
				SBUtils.__Global.FreeAndNil(ref o17_0);
				FList = (ArrayList)o17_0;
				FList = buffer;
			}
			finally
			{
				object o0_0 = Data;
				SBUtils.__Global.FreeAndNil(ref o0_0);
				Data = (TElJsonObject)o0_0;
			}
		}
		public int Count
		{
			get
			{
				return GetCount();
			}
		}
		[System.Runtime.CompilerServices.IndexerName("Items")]
		public  TElBoxGroupMembership this[int Index]
		{
			get
			{
				return GetItem(Index);
			}
		}
	}
	
	/// <summary>
	/// One email alias of a user; IsPrimary is computed on each read by comparing Email with the
	/// owner's Login, so it is false once the alias has no owner.
	/// </summary>
	public class TElBoxUserEmailAlias : TSBDisposableBase
	{
		protected internal string FEmail;
		protected internal string FID;
		protected internal bool FIsConfirmed;
		protected internal TElBoxUser FOwner;
		protected internal bool GetIsPrimary()
		{
			bool Result;
			Result = FOwner != null && SBStrUtils.__Global.StringEquals(FEmail, FOwner.Login, true);
			return Result;
		}
		protected internal TElBoxDataStorage GetStorage()
		{
			TElBoxDataStorage Result;
			if (FOwner == null)
			{
				throw new EElBoxDataStorageError(129043, "Box data storage not found");
			}
			Result = FOwner.GetStorage();
			return Result;
		}
		/// <summary>
		/// With Update false the fields are reset first, so keys missing from Data leave them empty
		/// or false; with Update true the current email and confirmation flag act as defaults and
		/// survive a partial reply. The ID is overwritten in both modes, and because the type check
		/// runs after the reset, a wrong type in a non-update load leaves the fields cleared.
		/// </summary>
		protected internal void Load(TElJsonObject Data, bool Update)
		{
			string objectType;
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone)
			{
				if (Data != null)
				{
					SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID,"Cloud", "SBBoxDataStorage", "TElBoxUserEmailAlias", "Load", "Data: " + Data.Text);
				}
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID,"Cloud", "SBBoxDataStorage", "TElBoxUserEmailAlias", "Load", "Update: " + SBUtils.__Global.SBBoolToStr(Update));
			}
			if (!Update)
			{
				SBUtils.__Global.ReleaseString(ref FID);
				SBUtils.__Global.ReleaseString(ref FEmail);
				FIsConfirmed = false;
			}
			objectType = Data.GetStringValue("type", SBStrUtils.__Global.EmptyString);
			if (!SBStrUtils.__Global.StringEquals(objectType, "email_alias"))
			{
				throw new EElBoxDataStorageError(129067, "Unexpected object type: \"{0}\"; expected: \"{1}\"", objectType, "email_alias");
			}
			SBUtils.__Global.ReleaseString(ref objectType);
			FID = Data.GetStringValue("id");
			FEmail = Data.GetStringValue("email", FEmail);
			FIsConfirmed = Data.GetBooleanValue("is_confirmed", FIsConfirmed);
		}
		public TElBoxUserEmailAlias(TElBoxUser AOwner) : base()
		{
			FEmail = SBStrUtils.__Global.EmptyString;
			FID = SBStrUtils.__Global.EmptyString;
			FIsConfirmed = false;
			FOwner = AOwner;
		}
		public override void Destroy()
		{
			SBUtils.__Global.ReleaseString(ref FEmail);
			SBUtils.__Global.ReleaseString(ref FID);
			base.Destroy();
		}
		/// <summary>
		/// The server delete runs first, so if it throws the alias stays in the owner's list.
		/// Afterwards the alias is removed from that list without being freed, and dropping the
		/// owner makes later storage calls throw 129043 and IsPrimary return false.
		/// </summary>
		public void Delete()
		{
			this.GetStorage().UserEmailAliasDelete(FOwner.ID, FID);
			FOwner.FEmailAliases.FList.Remove(this);
			FOwner = null;
		}
		/// <summary>
		/// Sends {"login": Email} as a user update for the owner; this alias's own fields are not
		/// changed, and IsPrimary follows whatever Login the owner then holds.
		/// </summary>
		public void MakePrimary()
		{
			TElJsonObject Params = new TElJsonObject();
			try
			{
				Params.SetStringValue("login", FEmail);
				this.GetStorage().UserUpdate(FOwner.ID, Params, FOwner);
			}
			finally
			{
				object o0_0 = Params;
				SBUtils.__Global.FreeAndNil(ref o0_0);
				Params = (TElJsonObject)o0_0;
			}
		}
		public string Email
		{
			get
			{
				return FEmail;
			}
		}

		public string ID
		{
			get
			{
				return FID;
			}
		}

		public bool IsConfirmed
		{
			get
			{
				return FIsConfirmed;
			}
		}

		public bool IsPrimary
		{
			get
			{
				return GetIsPrimary();
			}
		}

		public TElBoxUser Owner
		{
			get
			{
				return FOwner;
			}
		}
	}
	
}
