/*
 * Keeps two kinds of Google Drive data: the replies under one comment, which load lazily from the
 * storage in pages, and a storage quota made of four counters read from JSON. The reply collection
 * reaches the storage through its owning comment and sends requests using the comment's ID and the
 * ID of the comment's own owner. Reading Count, reading an item, or calling Add on an unloaded
 * collection first calls Refresh. The quota object is a plain value holder that is filled by Load
 * and copied by Clone.
 */
using System;
using System.Runtime.CompilerServices;
using SBLists;
using SBJSON;
using SBTypes;
using SBBaseClasses;
namespace SBGoogleDriveDataStorage
{
	#region Types
	#region TElGoogleDriveReplies
	[PopulateAsyncMethods(true)]
	public class TElGoogleDriveReplies : TSBDisposableBase
	{
		/// <summary>
		/// A null list means the replies have not been loaded yet, while an empty list means they
		/// were loaded and none exist.
		/// </summary>
		protected internal ArrayList FList;
		protected internal TElGoogleDriveComment FOwner;
		/// <summary>
		/// Discards the current replies, then stores the Clone result of each source reply, so the
		/// two collections never share reply objects. If the source was never loaded, this copy
		/// stays unloaded as well.
		/// </summary>
		protected internal void Assign(TElGoogleDriveReplies Source)
		{
			Clear();
			if (Source.FList == null)
				return;
			FList = new ArrayList();
			int Len = Source.FList.Count - 1;
			for (int i = 0; i <= Len; i++)
				FList.Add((Source.FList[i] as TElGoogleDriveReply).Clone());
		}

		protected internal void Clear()
		{
			if (FList != null)
			{
				for (int i = 0; i <= (FList.Count - 1); i++)
				{
					// The slot is set to null before the reply is freed, so the list never holds a
					// freed object.
					object Reply = (FList[i] as TElGoogleDriveReply);
					FList[i] = null;
					SBUtils.__Global.FreeAndNil(ref Reply);
				}
				object List = FList;
				SBUtils.__Global.FreeAndNil(ref List);
				FList = (ArrayList)List;
			}
		}

		protected internal TElGoogleDriveDataStorage GetStorage()
		{
			if (FOwner == null)
				throw new EElGoogleDriveDataStorageError(129043, "Google Drive data storage not found");
			TElGoogleDriveDataStorage Result = FOwner.GetStorage();
			return Result;
		}

		/// <summary>
		/// Appends to the list rather than replacing it, so Refresh can call this once per page. A
		/// missing kind is accepted, but any other kind raises an error.
		/// </summary>
		protected internal void Load(TElJsonObject Data)
		{
			string ObjectKind = Data.GetStringValue("kind", SBStrUtils.__Global.EmptyString);
			if ((!SBStrUtils.__Global.StringIsEmpty(ObjectKind) && !SBStrUtils.__Global.StringEquals(ObjectKind, "drive#replyList", true)))
				throw new EElGoogleDriveDataStorageError(129067, "Unexpected object kind: {0}; expected: {1}", ObjectKind, "drive#replyList");
			if (FList == null)
				FList = new ArrayList();
			TElJsonArray CommentsList = Data.GetArrayIfExists("replies");
			if ((CommentsList == null) || (CommentsList.Length == 0))
				return;
			int Len = CommentsList.Length - 1;
			for (int i = 0; i <= Len; i++)
			{
				TElJsonObject Obj = CommentsList.GetObjectIfExists(i);
				if (Obj != null)
				{
					// The reply is freed and the exception rethrown if loading fails, so a
					// half-loaded reply is never added or left behind.
					TElGoogleDriveReply Reply = new TElGoogleDriveReply(FOwner);
					try
					{
						Reply.Load(Obj, false);
						FList.Add(Reply);
					}
					catch
					{
						object Tmp = Reply;
						SBUtils.__Global.FreeAndNil(ref Tmp);
						throw;
					}
				}
			}
		}

		protected internal int GetCount()
		{
			if (FList == null)
				Refresh(false);
			int Result = FList.Count;
			return Result;
		}

		protected internal TElGoogleDriveReply GetItem(int Index)
		{
			if (FList == null)
				Refresh(false);
			TElGoogleDriveReply Result = (FList[Index] as TElGoogleDriveReply);
			return Result;
		}

		public TElGoogleDriveReplies(TElGoogleDriveComment AOwner) : base()
		{
			FOwner = AOwner;
		}

		public override void Destroy()
		{
			Clear();
			FOwner = null;
			base.Destroy();
		}

		/// <summary>
		/// Refresh runs first so the new reply lands in a loaded list. The verb is empty for
		/// gdraNoAction. The value returned is the reply's index in the local list, built from the
		/// server's response.
		/// </summary>
		public int Add(string Content, TSBGoogleDriveReplyAction Action = TSBGoogleDriveReplyAction.gdraNoAction)
		{
			int Result = -1;
			if (FList == null)
				Refresh(false);
			string Verb;
			switch (Action)
			{
				case TSBGoogleDriveReplyAction.gdraResolve:
					
					Verb = "resolve";
					break;
				case TSBGoogleDriveReplyAction.gdraReopen:
					
					Verb = "reopen";
					break;
				default:
					
					Verb = SBStrUtils.__Global.EmptyString;
					break;
			}
			TElJsonObject Data = GetStorage().ReplyInsert(FOwner.Owner.ID, FOwner.ID, Content, Verb, SBStrUtils.__Global.EmptyString);
			try
			{
				TElGoogleDriveReply Reply = new TElGoogleDriveReply(FOwner);
				try
				{
					Reply.Load(Data, false);
				}
				catch
				{
					object Tmp = Reply;
					SBUtils.__Global.FreeAndNil(ref Tmp);
					throw;
				}
				Result = FList.Add(Reply);
			}
			finally
			{
				object Tmp = Data;
				SBUtils.__Global.FreeAndNil(ref Tmp);
			}
			return Result;
		}

		/// <summary>
		/// Fetches page after page until the response has no nextPageToken. For example, an empty
		/// token gives page one; if it returns the token "abc", a second request follows; a page
		/// without a token ends the loop. On any failure the partly built list is cleared before
		/// the exception is rethrown.
		/// </summary>
		public void Refresh(bool IncludeDeleted = false)
		{
			Clear();
			string PageToken = SBStrUtils.__Global.EmptyString;
			try
			{
			do
			{
				// The field mask asks only for the kind, the next-page token and the replies.
				TElJsonObject Data = GetStorage().ReplyList(FOwner.Owner.ID, FOwner.ID, IncludeDeleted, 0, PageToken, "kind,nextPageToken,replies");
				try
				{
					Load(Data);
					PageToken = Data.GetStringValue("nextPageToken", SBStrUtils.__Global.EmptyString);
				}
				finally
				{
					object Tmp = Data;
					SBUtils.__Global.FreeAndNil(ref Tmp);
				}
			}
			while (!SBStrUtils.__Global.StringIsEmpty(PageToken));
			}
			catch
			{
				Clear();
				throw;
			}
		}
		public int Count
		{
			get
			{
				return GetCount();
			}
		}
		
		[IndexerName("Items")]
		public TElGoogleDriveReply this[int Index]
		{
			get
			{
				return GetItem(Index);
			}
		}

	}
	#endregion
	#region TElGoogleDriveStorageQuota
	public class TElGoogleDriveStorageQuota : TSBDisposableBase
	{
		protected internal long FLimit;
		protected internal long FUsage;
		protected internal long FUsageInDrive;
		protected internal long FUsageInDriveTrash;
		/// <summary>
		/// A null source resets all four counters to zero.
		/// </summary>
		protected internal void Assign(TElGoogleDriveStorageQuota Source)
		{
			if (Source == null)
				Clear();
			else
			{
				FLimit = Source.Limit;
				FUsage = Source.Usage;
				FUsageInDrive = Source.UsageInDrive;
				FUsageInDriveTrash = Source.UsageInDriveTrash;
			}
		}

		protected internal void Clear()
		{
			FLimit = 0;
			FUsage = 0;
			FUsageInDrive = 0;
			FUsageInDriveTrash = 0;
		}

		/// <summary>
		/// When Update is true, each key missing from Data keeps its current value, because the
		/// current field is used as the default. When it is false, the counters are zeroed first,
		/// so missing keys read as 0.
		/// </summary>
		protected internal void Load(SBJSON.TElJsonObject Data, bool Update)
		{
			// The raw JSON and the Update flag are written to the debug dump only when a dumper
			// exists and its level is not ddlNone.
			if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone))
			{
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBGoogleDriveDataStorage", "TElGoogleDriveStorageQuota", "Load", "Data: " + Data.Text);
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBGoogleDriveDataStorage", "TElGoogleDriveStorageQuota", "Load", "Update: " + SBUtils.__Global.SBBoolToStr(Update));
			}
			if (!Update)
				Clear();
			FLimit = Data.GetIntegerValue("limit", FLimit);
			FUsage = Data.GetIntegerValue("usage", FUsage);
			FUsageInDrive = Data.GetIntegerValue("usageInDrive", FUsageInDrive);
			FUsageInDriveTrash = Data.GetIntegerValue("usageInDriveTrash", FUsageInDriveTrash);
		}

		public TElGoogleDriveStorageQuota() : base()
		{
			FLimit = 0L;
			FUsage = 0L;
			FUsageInDrive = 0L;
			FUsageInDriveTrash = 0L;
		}

		public override void Destroy()
		{
			base.Destroy();
		}

		public TElGoogleDriveStorageQuota Clone()
		{
			TElGoogleDriveStorageQuota Result = new TElGoogleDriveStorageQuota();
			Result.Assign(this);
			return Result;
		}
		public long Limit
		{
			get
			{
				return FLimit;
			}
		}
		public long Usage
		{
			get
			{
				return FUsage;
			}
		}
		public long UsageInDrive
		{
			get
			{
				return FUsageInDrive;
			}
		}
		public long UsageInDriveTrash
		{
			get
			{
				return FUsageInDriveTrash;
			}
		}
	}
	#endregion
	#endregion
}
