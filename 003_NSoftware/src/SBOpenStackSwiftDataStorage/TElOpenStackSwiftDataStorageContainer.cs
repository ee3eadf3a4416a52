/*
 * Represents one storage container under a given service and account, carrying its name,
 * last-modified time, ACL strings and a name/value info list. Nearly every public method is a thin
 * forwarder: it hands this container and its arguments to the owning storage object, which does
 * the real work, and GetStorage makes each of them throw when no storage is attached. Listing can
 * run in one call or in steps, where ListInit creates a state, ListNext fetches further batches
 * with it and ListFinal ends it. The container owns its info list and frees it on dispose, while
 * storage, service and account are only referenced.
 */
using System;
using System.IO;
using SBJSON;
using SBBaseClasses;
using SBDataStorage;
using SBStrUtils;
using SBUtils;
using static SBStrUtils.__Global;
using static SBUtils.__Global;

namespace SBOpenStackSwiftDataStorage
{

	public partial class TElOpenStackSwiftDataStorageContainer : TSBDisposableBase 
	{
		protected internal string FName;

		protected internal DateTime FLastModified;

		protected internal string FACLRead;

		protected internal string FACLWrite;

		/// <summary>
		/// Created in the constructor and owned by this container; Assign copies entries into it
		/// rather than replacing the instance.
		/// </summary>
		protected internal TElOpenStackSwiftInfo FInfo;

		protected internal TElOpenStackSwiftDataStorageService FService;

		protected internal TElOpenStackSwiftDataStorageAccount FAccount;

		protected internal TElOpenStackSwiftDataStorage FStorage;

		/// <summary>
		/// Same fail-fast pattern as GetStorage: a missing service raises
		/// EElOpenStackSwiftDataStorageError instead of a null reference later.
		/// </summary>
		protected internal TElOpenStackSwiftDataStorageService GetService()
		{
			TElOpenStackSwiftDataStorageService result = null;
			if (FService == null)
			{
				throw new EElOpenStackSwiftDataStorageError(129094, "OpenStackSwift service component not found");
			}
			result = FService;
			return result;
		}

		protected internal TElOpenStackSwiftDataStorageAccount GetAccount()
		{
			TElOpenStackSwiftDataStorageAccount result = null;
			if (FAccount == null)
			{
				throw new EElOpenStackSwiftDataStorageError(129095, "OpenStackSwift account component not found");
			}
			result = FAccount;
			return result;
		}

		protected internal TElOpenStackSwiftDataStorage GetStorage()
		{
			TElOpenStackSwiftDataStorage result = null;
			if (FStorage == null)
			{
				throw new EElOpenStackSwiftDataStorageError(129043, "OpenStackSwift data storage component not found");
			}
			result = FStorage;
			return result;
		}

		/// <summary>
		/// Fills only the name and last-modified time from a JSON entry, and leaves the ACLs and
		/// info as they were. A missing key yields an empty string, which is what
		/// ParseOpenStackDateTime receives when "last_modified" is absent.
		/// </summary>
		protected internal void LoadFromJSON(TElJsonObject Obj)
		{
			FName = Obj.GetStringValue("name", EmptyString);
			FLastModified = __Global.ParseOpenStackDateTime(Obj.GetStringValue("last_modified", EmptyString));
		}

		protected override void Dispose(bool Disposing)
		{
			if (!FDestroyed)
			{
				try
				{
					if (Disposing)
					{
						// FreeAndNil works on an object reference, so the field goes through a
						// local and is written back, leaving FInfo null afterward.
						object InfoObject = FInfo;
						FreeAndNil(ref InfoObject); FInfo = (TElOpenStackSwiftInfo)InfoObject;
					}
					FDestroyed = true;
				}
				finally
				{
					base.Dispose(Disposing);
				}
			}
		}

		/// <summary>
		/// Name and timestamp start empty until LoadFromJSON or Assign fills them. The info list is
		/// created here so that Assign and the storage can write into it at once.
		/// </summary>
		public TElOpenStackSwiftDataStorageContainer(TElOpenStackSwiftDataStorage Storage, TElOpenStackSwiftDataStorageService Service, TElOpenStackSwiftDataStorageAccount Account)
		{
			FStorage = Storage;
			FService = Service;
			FAccount = Account;
			FName = EmptyString;
			FLastModified = EmptyDateTime();
			FInfo = new TElOpenStackSwiftInfo();
		}

		/// <summary>
		/// Copies the name, the last-modified time and the info entries; the storage, service and
		/// account keep whatever this instance already references.
		/// </summary>
		public void Assign(TElOpenStackSwiftDataStorageContainer Source)
		{
			FName = Source.Name;
			FLastModified = Source.LastModified;
			FInfo.Assign(Source.Info);
		}

		/// <summary>
		/// The new container shares the same storage, service and account objects but gets its own
		/// info list, filled with copies of the entries.
		/// </summary>
		public TElOpenStackSwiftDataStorageContainer Clone()
		{
			TElOpenStackSwiftDataStorageContainer result = new TElOpenStackSwiftDataStorageContainer(FStorage, FService, FAccount);
			result.Assign(this);
			return result;
		}

		public void RefreshMetadata()
		{
			// The storage receives a local variable by ref, so any reference it writes back lands
			// in that local and not in callers' references to this object.
			TElOpenStackSwiftDataStorageContainer Container = this;
			GetStorage().RefreshContainerMetadata(ref Container);
		}

		public void Delete()
		{
			TElOpenStackSwiftDataStorageContainer Container = this;
			GetStorage().DeleteContainer(ref Container);
		}

		public bool Exists()
		{
			bool result = false;
			result = GetStorage().ContainerExists(this);
			return result;
		}

		public TElOpenStackSwiftDataStorageObject AcquireObject(string ObjName)
		{
			TElOpenStackSwiftDataStorageObject result = null;
			result = GetStorage().AcquireObject(this, ObjName);
			return result;
		}

		/// <summary>
		/// Overloads without Prefix, Delimiter and MaxCount leave those choices to the storage; the
		/// string-array forms return names instead of filling an object list.
		/// </summary>
		public void List(TElDataStorageObjectList Objects)
		{
			GetStorage().List(this, Objects);
		}

		public void List(TElDataStorageObjectList Objects, string Prefix, string Delimiter, int MaxCount)
		{
			GetStorage().List(this, Objects, Prefix, Delimiter, MaxCount);
		}

		public string[] List()
		{
			string[] result = null;
			result = GetStorage().List(this);
			return result;
		}

		public string[] List(string Prefix, string Delimiter, int MaxCount)
		{
			string[] result = null;
			result = GetStorage().List(this, Prefix, Delimiter, MaxCount);
			return result;
		}

		/// <summary>
		/// Starts a stepwise listing; the returned state must be passed to ListNext for each batch
		/// and finally to ListFinal.
		/// </summary>
		public TElOpenStackSwiftDataStorageListState ListInit()
		{
			TElOpenStackSwiftDataStorageListState result = null;
			result = GetStorage().ListInit(this);
			return result;
		}

		public TElOpenStackSwiftDataStorageListState ListInit(string Prefix, string Delimiter)
		{
			TElOpenStackSwiftDataStorageListState result = null;
			result = GetStorage().ListInit(this, Prefix, Delimiter);
			return result;
		}

		public void ListNext(TElOpenStackSwiftDataStorageListState State, TElDataStorageObjectList Objects)
		{
			GetStorage().ListNext(State, Objects);
		}

		public void ListNext(TElOpenStackSwiftDataStorageListState State, TElDataStorageObjectList Objects, int MaxCount)
		{
			GetStorage().ListNext(State, Objects, MaxCount);
		}

		public string[] ListNext(TElOpenStackSwiftDataStorageListState State)
		{
			string[] result = null;
			result = GetStorage().ListNext(State);
			return result;
		}

		public string[] ListNext(TElOpenStackSwiftDataStorageListState State, int MaxCount)
		{
			string[] result = null;
			result = GetStorage().ListNext(State, MaxCount);
			return result;
		}

		/// <summary>
		/// Passes the caller's state variable by ref, so whatever the storage writes back reaches
		/// the caller directly.
		/// </summary>
		public void ListFinal(ref TElOpenStackSwiftDataStorageListState State)
		{
			GetStorage().ListFinal(ref State);
		}

		public TElOpenStackSwiftDataStorageObject CreateObject(string ObjName)
		{
			TElOpenStackSwiftDataStorageObject result = null;
			result = GetStorage().CreateObject(this, ObjName);
			return result;
		}

		public TElOpenStackSwiftDataStorageObject CreateObject(string ObjName, TElCustomDataStorageSecurityHandler Handler)
		{
			TElOpenStackSwiftDataStorageObject result = null;
			result = GetStorage().CreateObject(this, ObjName, Handler);
			return result;
		}

		public TElOpenStackSwiftDataStorageObject CreateObject(string ObjName, string ContentType, string ContentDisposition, TElOpenStackSwiftInfo Info)
		{
			TElOpenStackSwiftDataStorageObject result = null;
			result = GetStorage().CreateObject(this, ObjName, ContentType, ContentDisposition, Info);
			return result;
		}

		public TElOpenStackSwiftDataStorageObject CreateObject(string ObjName, string ContentType, string ContentDisposition, TElOpenStackSwiftInfo Info, TElCustomDataStorageSecurityHandler Handler)
		{
			TElOpenStackSwiftDataStorageObject result = null;
			result = GetStorage().CreateObject(this, ObjName, ContentType, ContentDisposition, Info, Handler);
			return result;
		}

		public void DeleteObject(string ObjName)
		{
			GetStorage().DeleteObject(this, ObjName);
		}

		public bool ObjectExists(string ObjName)
		{
			bool result = false;
			result = GetStorage().ObjectExists(this, ObjName);
			return result;
		}

		public void WriteObject(string ObjName, Stream Data, TElCustomDataStorageSecurityHandler Handler)
		{
			GetStorage().WriteObject(this, ObjName, Data, Handler);
		}

		public void WriteObject(string ObjName, Stream Data, string ContentType, string ContentDisposition, TElOpenStackSwiftInfo Info, TElCustomDataStorageSecurityHandler Handler)
		{
			GetStorage().WriteObject(this, ObjName, Data, ContentType, ContentDisposition, Info, Handler);
		}

		public void ReadObject(string ObjName, Stream Strm)
		{
			GetStorage().ReadObject(this, ObjName, Strm);
		}

		/// <summary>
		/// Read is passed by ref, so the storage sets the caller's variable directly for the range
		/// given by Offset and Size.
		/// </summary>
		public void ReadBlock(string ObjName, Stream Strm, long Offset, long Size, ref long Read)
		{
			GetStorage().ReadBlock(this, ObjName, Strm, Offset, Size, ref Read);
		}

		public string Name
		{
			get { return FName; }
		}

		public DateTime LastModified
		{
			get { return FLastModified; }
		}

		public string ACLRead
		{
			get { return FACLRead; }
		}

		public string ACLWrite
		{
			get { return FACLWrite; }
		}

		public TElOpenStackSwiftInfo Info
		{
			get { return FInfo; }
		}
	}
}
