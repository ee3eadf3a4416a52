/*
 * Holds one service endpoint entry: ids, name, description, enabled flag, region data and URL,
 * linked to a parent storage object. The values come in through the constructor and are read
 * through getters. Clear empties them, and Assign and Clone copy all eight values while keeping or
 * sharing the storage reference.
 */
using SBBaseClasses;
using SBUtils;
using SBStrUtils;
using static SBStrUtils.__Global;

namespace SBOpenStackSwiftDataStorage
{
	public partial class TElOpenStackSwiftDataStorageService : TSBDisposableBase 
	{
		protected internal string FId;

		protected internal string FName;

		protected internal string FDescription;

		protected internal bool FEnabled;

		protected internal string FEndpointId;

		protected internal string FRegionId;

		protected internal string FRegionName;

		protected internal string FURL;

		protected internal TElOpenStackSwiftDataStorage FStorage;

		/// <summary>
		/// Raises EElOpenStackSwiftDataStorageError when no storage is attached, so callers get a
		/// storage error instead of a null reference.
		/// </summary>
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
		/// Empties every value field but leaves the storage link, so the object stays usable with
		/// the same storage.
		/// </summary>
		protected internal void Clear()
		{
			FId = EmptyString;
			FName = EmptyString;
			FDescription = EmptyString;
			FEnabled = false;
			FEndpointId = EmptyString;
			FRegionId = EmptyString;
			FRegionName = EmptyString;
			FURL = EmptyString;
		}

		protected override void Dispose(bool Disposing)
		{
			if (!FDestroyed)
			{
				try
				{
					if (Disposing)
					{
						FDestroyed = true;
					}
				}
				finally
				{
					base.Dispose(Disposing);
				}
			}
		}

		public TElOpenStackSwiftDataStorageService(TElOpenStackSwiftDataStorage Storage, string AId, string AName, string ADescription, bool AEnabled, string AEndpointId, string ARegionId, string ARegionName, string AURL)
		{
			FStorage = Storage;
			FId = AId;
			FName = AName;
			FDescription = ADescription;
			FEnabled = AEnabled;
			FEndpointId = AEndpointId;
			FRegionId = ARegionId;
			FRegionName = ARegionName;
			FURL = AURL;
		}

		/// <summary>
		/// Copies values only; this instance keeps its own storage reference even when Source
		/// belongs to another storage.
		/// </summary>
		public void Assign(TElOpenStackSwiftDataStorageService Source)
		{
			FId = Source.Id;
			FName = Source.Name;
			FDescription = Source.Description;
			FEnabled = Source.Enabled;
			FEndpointId = Source.EndpointId;
			FRegionId = Source.RegionId;
			FRegionName = Source.RegionName;
			FURL = Source.URL;
		}

		/// <summary>
		/// All values go through the constructor, so no Assign call is needed afterward, and the
		/// clone shares this object's storage.
		/// </summary>
		public TElOpenStackSwiftDataStorageService Clone()
		{
			TElOpenStackSwiftDataStorageService result = new TElOpenStackSwiftDataStorageService(FStorage, this.Id, this.Name, this.Description, this.Enabled, this.EndpointId, this.RegionId, this.RegionName, this.URL);
			return result;
		}

		public string Id
		{
			get { return FId; }
		}

		public string Name
		{
			get { return FName; }
		}

		public string Description
		{
			get { return FDescription; }
		}

		public bool Enabled
		{
			get { return FEnabled; }
		}

		public string EndpointId
		{
			get { return FEndpointId; }
		}

		public string RegionId
		{
			get { return FRegionId; }
		}

		public string RegionName
		{
			get { return FRegionName; }
		}

		public string URL
		{
			get { return FURL; }
		}
	}
}
