using System;
using SBBaseClasses;
using SBDataStorage;
using SBHTTPSCommon;
using SBJSON;

namespace SBOpenStackSwiftDataStorage
{
	public partial class TElOpenStackSwiftDataStorageContainer
	{
		private bool FDestroyed;
	}

	public partial class TElOpenStackSwiftDataStorageService
	{
		private bool FDestroyed;
	}

	public partial class TElOpenStackSwiftDataStorageAccount
	{
		private bool FDestroyed;
	}

	/// <summary>
	/// An object (file) of a Swift container: name, size, modification time, content type and
	/// the X-Object-Meta- metadata (Info).
	/// </summary>
	public class TElOpenStackSwiftDataStorageObject : TElCustomDataStorageObject
	{
		protected internal TElOpenStackSwiftDataStorageContainer FContainer;
		protected internal long FSize;
		protected internal DateTime FLastModified;
		protected internal string FContentType;
		protected internal bool FMetadataRetrieved;
		protected internal TElOpenStackSwiftInfo FInfo;

		public TElOpenStackSwiftDataStorageObject(TElOpenStackSwiftDataStorageContainer Container)
		{
			FContainer = Container;
			FContentType = "";
			FInfo = new TElOpenStackSwiftInfo();
		}

		public override void Destroy()
		{
			object Tmp = FInfo;
			SBUtils.__Global.FreeAndNil(ref Tmp);
			FInfo = null;
			base.Destroy();
		}

		/// <summary>
		/// Fills the object from one entry of a JSON container listing
		/// ({"name", "bytes", "content_type", "last_modified", "hash"}); listings carry no metadata.
		/// </summary>
		protected internal void LoadFromJSON(TElJsonObject Obj)
		{
			FName = Obj.GetStringValue("name", "");
			FSize = Obj.GetIntegerValue("bytes", 0);
			FContentType = Obj.GetStringValue("content_type", "");
			FLastModified = __Global.ParseOpenStackDateTime(Obj.GetStringValue("last_modified", ""));
			FMetadataRetrieved = false;
		}

		public override void Assign(TElCustomDataStorageObject Source)
		{
			base.Assign(Source);
			TElOpenStackSwiftDataStorageObject Src = Source as TElOpenStackSwiftDataStorageObject;
			if (Src != null)
			{
				FContainer = Src.FContainer;
				FSize = Src.FSize;
				FLastModified = Src.FLastModified;
				FContentType = Src.FContentType;
				FMetadataRetrieved = Src.FMetadataRetrieved;
				FInfo.Assign(Src.FInfo);
			}
		}

		public override TElCustomDataStorageObject Clone()
		{
			TElOpenStackSwiftDataStorageObject Result = new TElOpenStackSwiftDataStorageObject(FContainer);
			Result.Assign(this);
			return Result;
		}

		public TElOpenStackSwiftDataStorageContainer Container
		{
			get { return FContainer; }
		}

		public string ContentType
		{
			get { return FContentType; }
		}

		public long Size
		{
			get { return FSize; }
		}

		public DateTime LastModified
		{
			get { return FLastModified; }
		}

		public TElOpenStackSwiftInfo Info
		{
			get { return FInfo; }
		}
	}

	/// <summary>
	/// Container and object name of an operation on one object.
	/// </summary>
	internal class TElOpenStackSwiftBaseParams : TSBDisposableBase
	{
		protected internal TElOpenStackSwiftDataStorageContainer FContainer;
		protected internal string FObjectName;

		public TElOpenStackSwiftBaseParams(TElOpenStackSwiftDataStorageContainer Container, string ObjectName)
		{
			FContainer = Container;
			FObjectName = ObjectName;
		}

		public TElOpenStackSwiftDataStorageContainer Container
		{
			get { return FContainer; }
		}

		public string ObjectName
		{
			get { return FObjectName; }
		}
	}

	internal class TElOpenStackSwiftObjectReadParams : TElOpenStackSwiftBaseParams
	{
		public TElOpenStackSwiftObjectReadParams(TElOpenStackSwiftDataStorageContainer Container, string ObjectName)
			: base(Container, ObjectName)
		{
		}
	}

	/// <summary>
	/// What an upload sends besides the data: content type and disposition, and the metadata
	/// (Info, the caller's).
	/// </summary>
	internal class TElOpenStackSwiftObjectWriteParams : TElOpenStackSwiftBaseParams
	{
		protected internal string FContentType;
		protected internal string FContentDisposition;
		protected internal TElOpenStackSwiftInfo FInfo;

		public TElOpenStackSwiftObjectWriteParams(TElOpenStackSwiftDataStorageContainer Container, string ObjName, string ContentType,
			string ContentDisposition, TElOpenStackSwiftInfo Info)
			: base(Container, ObjName)
		{
			FContentType = ContentType;
			FContentDisposition = ContentDisposition;
			FInfo = Info;
		}

		public string ObjName
		{
			get { return FObjectName; }
		}

		public string ContentType
		{
			get { return FContentType; }
		}

		public string ContentDisposition
		{
			get { return FContentDisposition; }
		}

		public TElOpenStackSwiftInfo Info
		{
			get { return FInfo; }
		}
	}

	internal class TElOpenStackSwiftObjectCopyParams : TSBDisposableBase
	{
		protected internal TElOpenStackSwiftDataStorageContainer FSrcContainer;
		protected internal string FSrcObjName;
		protected internal TElOpenStackSwiftDataStorageContainer FDestContainer;
		protected internal string FDestObjName;

		public TElOpenStackSwiftObjectCopyParams(TElOpenStackSwiftDataStorageContainer SrcContainer, string SrcObjName,
			TElOpenStackSwiftDataStorageContainer DestContainer, string DestObjName)
		{
			FSrcContainer = SrcContainer;
			FSrcObjName = SrcObjName;
			FDestContainer = DestContainer;
			FDestObjName = DestObjName;
		}

		public TElOpenStackSwiftDataStorageContainer SrcContainer
		{
			get { return FSrcContainer; }
		}

		public string SrcObjName
		{
			get { return FSrcObjName; }
		}

		public TElOpenStackSwiftDataStorageContainer DestContainer
		{
			get { return FDestContainer; }
		}

		public string DestObjName
		{
			get { return FDestObjName; }
		}
	}

	/// <summary>
	/// One page of a listing: prefix/delimiter filter, page size (0 = the service's default) and
	/// the marker, the last object name of the previous page, which the listing updates.
	/// </summary>
	internal class TElOpenStackSwiftObjectListParams : TSBDisposableBase
	{
		protected internal TElOpenStackSwiftDataStorageContainer FContainer;
		protected internal string FPrefix;
		protected internal string FDelimiter;
		protected internal int FMaxObjectCount;
		protected internal string FLastObjectName;

		public TElOpenStackSwiftObjectListParams(TElOpenStackSwiftDataStorageContainer Container, string Prefix, string Delimiter, int MaxObjectCount)
			: this(Container, Prefix, Delimiter, MaxObjectCount, "")
		{
		}

		public TElOpenStackSwiftObjectListParams(TElOpenStackSwiftDataStorageContainer Container, string Prefix, string Delimiter, int MaxObjectCount,
			string LastObjectName)
		{
			FContainer = Container;
			FPrefix = Prefix;
			FDelimiter = Delimiter;
			FMaxObjectCount = MaxObjectCount;
			FLastObjectName = LastObjectName;
		}

		public TElOpenStackSwiftDataStorageContainer Container
		{
			get { return FContainer; }
		}

		public string Prefix
		{
			get { return FPrefix; }
		}

		public string Delimiter
		{
			get { return FDelimiter; }
		}

		public int MaxObjectCount
		{
			get { return FMaxObjectCount; }
		}
	}

	/// <summary>
	/// State of a listing read page by page (ListInit / ListNext / ListFinal).
	/// </summary>
	public class TElOpenStackSwiftDataStorageListState : TSBDisposableBase
	{
		protected internal TElOpenStackSwiftDataStorageContainer FContainer;
		protected internal string FPrefix;
		protected internal string FDelimiter;
		protected internal string FLastObjectName;
		protected internal bool FExecuted;

		public TElOpenStackSwiftDataStorageListState(TElOpenStackSwiftDataStorageContainer Container, string Prefix, string Delimiter)
		{
			FContainer = Container;
			FPrefix = Prefix;
			FDelimiter = Delimiter;
			FLastObjectName = "";
		}

		/// <summary>
		/// True once a page came back empty: the listing ran and has no marker to go on from.
		/// </summary>
		public bool Completed()
		{
			return FExecuted && SBStrUtils.__Global.StringIsEmpty(FLastObjectName);
		}
	}

	/// <summary>
	/// Containers of an account, as listed by ListContainers.
	/// </summary>
	public class TElOpenStackSwiftDataStorageContainerList : TSBDisposableBase
	{
		protected internal TElOpenStackSwiftDataStorage FStorage;
		protected internal SBLists.ArrayList FList;

		public TElOpenStackSwiftDataStorageContainerList(TElOpenStackSwiftDataStorage Storage)
		{
			FStorage = Storage;
			FList = new SBLists.ArrayList();
		}

		public override void Destroy()
		{
			Clear();
			base.Destroy();
		}

		public void Clear()
		{
			for (int i = 0; i < FList.Count; i++)
			{
				object Item = FList[i];
				FList[i] = null;
				SBUtils.__Global.FreeAndNil(ref Item);
			}
			FList.Clear();
		}

		/// <summary>
		/// Replaces the list by the entries of a JSON account listing ([{"name", "count", "bytes", "last_modified"}]).
		/// </summary>
		protected internal void LoadFromJSON(TElJsonArray Listing, TElOpenStackSwiftDataStorageService Service, TElOpenStackSwiftDataStorageAccount Account)
		{
			Clear();
			for (int i = 0; i < Listing.Length; i++)
			{
				TElJsonObject Entry = Listing.GetObjectIfExists(i);
				if (Entry == null)
				{
					throw new EElOpenStackSwiftDataStorageError(0x1F824, "Invalid JSON response");
				}
				TElOpenStackSwiftDataStorageContainer Container = new TElOpenStackSwiftDataStorageContainer(FStorage, Service, Account);
				Container.LoadFromJSON(Entry);
				FList.Add(Container);
			}
		}

		public int Count
		{
			get { return FList.Count; }
		}

		public TElOpenStackSwiftDataStorageContainer this[int Index]
		{
			get { return FList[Index] as TElOpenStackSwiftDataStorageContainer; }
		}
	}

	/// <summary>
	/// Object-store services (with their endpoint) as listed by ListServices.
	/// </summary>
	public class TElOpenStackSwiftDataStorageServiceList : TSBDisposableBase
	{
		protected internal TElOpenStackSwiftDataStorage FStorage;
		protected internal SBLists.ArrayList FList;

		public TElOpenStackSwiftDataStorageServiceList(TElOpenStackSwiftDataStorage Storage)
		{
			FStorage = Storage;
			FList = new SBLists.ArrayList();
		}

		public override void Destroy()
		{
			for (int i = 0; i < FList.Count; i++)
			{
				object Item = FList[i];
				SBUtils.__Global.FreeAndNil(ref Item);
			}
			FList.Clear();
			base.Destroy();
		}

		protected internal void AddService(string Id, string Name, string Description, bool Enabled, string EndpointId, string RegionId,
			string RegionName, string URL)
		{
			FList.Add(new TElOpenStackSwiftDataStorageService(FStorage, Id, Name, Description, Enabled, EndpointId, RegionId, RegionName, URL));
		}

		public int Count
		{
			get { return FList.Count; }
		}

		public TElOpenStackSwiftDataStorageService this[int Index]
		{
			get { return FList[Index] as TElOpenStackSwiftDataStorageService; }
		}
	}

	/// <summary>
	/// Projects (accounts) the user may use, as listed by ListAccounts.
	/// </summary>
	public class TElOpenStackSwiftDataStorageAccountList : TSBDisposableBase
	{
		protected internal TElOpenStackSwiftDataStorage FStorage;
		protected internal SBLists.ArrayList FList;

		public TElOpenStackSwiftDataStorageAccountList(TElOpenStackSwiftDataStorage Storage)
		{
			FStorage = Storage;
			FList = new SBLists.ArrayList();
		}

		public override void Destroy()
		{
			for (int i = 0; i < FList.Count; i++)
			{
				object Item = FList[i];
				SBUtils.__Global.FreeAndNil(ref Item);
			}
			FList.Clear();
			base.Destroy();
		}

		protected internal void AddAccount(string Id, string Name, string Description, bool Enabled, string DomainId, string ParentId)
		{
			FList.Add(new TElOpenStackSwiftDataStorageAccount(FStorage, Id, Name, Description, Enabled, DomainId, ParentId));
		}

		public int Count
		{
			get { return FList.Count; }
		}

		public TElOpenStackSwiftDataStorageAccount this[int Index]
		{
			get { return FList[Index] as TElOpenStackSwiftDataStorageAccount; }
		}
	}
}
