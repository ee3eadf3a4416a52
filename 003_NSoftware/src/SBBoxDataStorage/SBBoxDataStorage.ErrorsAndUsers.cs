using System;
using SBDataStorage;
using SBJSON;

namespace SBBoxDataStorage
{
	/// <summary>
	/// Error of the Box storage itself (bad parameters, unexpected replies ...).
	/// </summary>
	public class EElBoxDataStorageError : EElDataStorageError
	{
		public EElBoxDataStorageError(int AErrorCode, string AMessage) : base(AErrorCode, AMessage)
		{
		}

		public EElBoxDataStorageError(int AErrorCode, int ASupplErrorCode, string AMessage) : base(AErrorCode, ASupplErrorCode, AMessage)
		{
		}

		public EElBoxDataStorageError(int AErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, AMessageFormat, Param1)
		{
		}

		public EElBoxDataStorageError(int AErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElBoxDataStorageError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2)
			: base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}
	}

	public partial class EElBoxServerError
	{
		/// <summary>
		/// The error object Box answers a failed call with:
		/// {"type": "error", "status": 404, "code": "not_found", "message": "...", "help_url": "...", "request_id": "..."}.
		/// </summary>
		public EElBoxServerError(int AErrorCode, int ASupplErrorCode, TElJsonObject AError)
			: base(AErrorCode, ASupplErrorCode, ErrorText(AError))
		{
			FCode = "";
			FDescription = "";
			FHelpURL = "";
			FRequestID = "";
			FStatus = ASupplErrorCode;
			if (AError == null)
			{
				return;
			}
			FCode = AError.GetStringValue("code", "");
			FDescription = AError.GetStringValue("message", "");
			FHelpURL = AError.GetStringValue("help_url", "");
			FRequestID = AError.GetStringValue("request_id", "");
			FStatus = (int)AError.GetIntegerValue("status", ASupplErrorCode);
		}

		private static string ErrorText(TElJsonObject AError)
		{
			string Message = AError == null ? "" : AError.GetStringValue("message", "");
			return Message.Length > 0 ? "Box server error: " + Message : "Box server error";
		}
	}

	/// <summary>
	/// The users of the Box enterprise the storage works with, cached as TElBoxGroups caches
	/// groups: the first indexed access lists them from the server.
	/// </summary>
	public class TElBoxUsers : SBBaseClasses.TSBDisposableBase
	{
		protected internal SBLists.ArrayList FList;
		protected internal TElBoxDataStorage FStorage;

		public TElBoxUsers(TElBoxDataStorage AStorage)
		{
			FStorage = AStorage;
		}

		protected internal void Clear()
		{
			if (FList == null)
			{
				return;
			}
			for (int i = 0; i < FList.Count; i++)
			{
				object User = FList[i];
				FList[i] = null;
				SBUtils.__Global.FreeAndNil(ref User);
			}
			FList.Clear();
		}

		/// <summary>
		/// Only the reference is removed; the user is not freed.
		/// </summary>
		protected internal void Remove(TElBoxUser User)
		{
			if (FList != null)
			{
				FList.Remove(User);
			}
		}

		public override void Destroy()
		{
			Clear();
			FList = null;
			FStorage = null;
			base.Destroy();
		}

		/// <summary>
		/// Index of the cached user with this ID, -1 when none is cached.
		/// </summary>
		public int IndexOf(string ID)
		{
			if (FList == null)
			{
				return -1;
			}
			for (int i = 0; i < FList.Count; i++)
			{
				TElBoxUser User = FList[i] as TElBoxUser;
				if (User != null && SBStrUtils.__Global.StringEquals(User.ID, ID))
				{
					return i;
				}
			}
			return -1;
		}

		/// <summary>
		/// Replaces the cache by the server's list of users (entries of type "user").
		/// </summary>
		public void Refresh()
		{
			if (FStorage == null)
			{
				throw new EElBoxDataStorageError(129043, "Box data storage not found");
			}
			TElJsonObject Response = FStorage.UserList(SBStrUtils.__Global.EmptyString);
			try
			{
				TElJsonArray Entries = Response == null ? null : Response.GetArrayIfExists("entries");
				if (Entries == null)
				{
					throw new EElBoxDataStorageError(129069, "Invalid server response received");
				}
				Clear();
				if (FList == null)
				{
					FList = new SBLists.ArrayList();
				}
				for (int i = 0; i < Entries.Length; i++)
				{
					TElJsonObject Entry = Entries.GetObjectIfExists(i);
					if (Entry == null || !SBStrUtils.__Global.StringEquals(Entry.GetStringValue("type", ""), "user"))
					{
						continue;
					}
					TElBoxUser User = new TElBoxUser(FStorage);
					User.Load(Entry, false);
					FList.Add(User);
				}
			}
			finally
			{
				object Tmp = Response;
				SBUtils.__Global.FreeAndNil(ref Tmp);
			}
		}

		public TElBoxUser this[int Index]
		{
			get
			{
				if (FList == null)
				{
					Refresh();
				}
				return FList[Index] as TElBoxUser;
			}
		}
	}
}

namespace SBDataStorageUtils
{
	public partial class __Global
	{
		/// <summary>
		/// Length of the stream, or -1 when the stream cannot tell it.
		/// </summary>
		public static long TryGetStreamSize(System.IO.Stream Stream)
		{
			try
			{
				return Stream.Length;
			}
			catch (NotSupportedException)
			{
				return -1;
			}
		}
	}
}
