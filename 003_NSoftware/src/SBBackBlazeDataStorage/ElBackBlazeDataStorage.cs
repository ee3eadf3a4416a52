/*
 * Holds the data classes used around a BackBlaze B2 storage component: a name/value list that
 * converts to and from JSON objects, parameter holders for read, list and write requests, a
 * listing cursor, a bucket list filled from a JSON array, and an application key record filled
 * from a JSON object. TElBackBlazeInfo keeps names and values in two parallel string lists, and
 * every method that changes it updates both lists together, so position i in one pairs with
 * position i in the other. The bucket list and the key each keep a reference to the owning
 * TElBackBlazeDataStorage, and the bucket list passes that reference to each bucket it creates.
 * The JSON loaders clear their target first, so a load replaces earlier content rather than
 * merging with it.
 */
using System;
using System.Runtime.CompilerServices;
using SBJSON;
using SBStrUtils;
using SBUtils;
using SBLists;
using SBBaseClasses;
using SBStringList;
namespace SBBackBlazeDataStorage
{
    /// <summary>
    /// Name/value list stored as two parallel TElStringList instances; Add, Remove, Clear, Assign
    /// and LoadFromJSON always touch both lists so their indexes stay aligned.
    /// </summary>
    public class TElBackBlazeInfo : TSBDisposableBase
	{
		protected internal TElStringList FNames;

		protected internal TElStringList FValues;

		protected internal string GetNames(int Index)
		{
			string result = FNames[Index];
			return result;
		}

		protected internal string GetValues(int Index)
		{
			string result = FValues[Index];
			return result;
		}

		protected internal int GetCount()
		{
			int result = FNames.Count;
			return result;
		}

		public TElBackBlazeInfo()
		{
			FNames = new TElStringList();
			FValues = new TElStringList();
		}

		/// <summary>
		/// Frees both lists through an object temporary because FreeAndNil takes an object by
		/// reference; the casts store the result back into the typed fields before the base
		/// teardown runs.
		/// </summary>
		public override void Destroy()
		{
			object obj = FNames;
			SBUtils.__Global.FreeAndNil(ref obj);
			FNames = (TElStringList)obj;
			obj = FValues;
			SBUtils.__Global.FreeAndNil(ref obj);
			FValues = (TElStringList)obj;
			base.Destroy();
		}

		public void Clear()
		{
			FNames.Clear();
			FValues.Clear();
		}

		/// <summary>
		/// Replaces the contents with a copy of Source's pairs, and a null Source leaves this list
		/// empty. The inclusive bound is bumped so the do/while runs Count times: with 3 entries
		/// last goes from 2 to 3 and index takes 0, 1, 2; with 0 entries the guard skips the loop
		/// entirely.
		/// </summary>
		public void Assign(TElBackBlazeInfo Source)
		{
			TElBackBlazeInfo elBackBlazeInfo = this;
			elBackBlazeInfo.Clear();
			if (Source != null)
			{
				int last = Source.Count - 1;
				int index = 0;
				if (index <= last)
				{
					last++;
					do
					{
						FNames.Add(Source[index]);
						FValues.Add(Source.get_Values(index));
						index++;
					}
					while (index != last);
				}
			}
		}

		/// <summary>
		/// Copies every member of the JSON object in index order, reading each value as a string
		/// through the member's name; a null object leaves the list empty.
		/// </summary>
		public void LoadFromJSON(TElJsonObject Obj)
		{
			TElBackBlazeInfo elBackBlazeInfo = this;
			elBackBlazeInfo.Clear();
			if (Obj != null)
			{
				int last = Obj.Count - 1;
				int index = 0;
				if (index <= last)
				{
					last++;
					do
					{
						FNames.Add(Obj.NameAtIndex(index));
						FValues.Add(Obj.GetStringValue(Obj.NameAtIndex(index)));
						index++;
					}
					while (index != last);
				}
			}
		}

		/// <summary>
		/// Builds a new JSON object holding one string member per stored pair, using the same
		/// counted loop as Assign; the caller receives the new object.
		/// </summary>
		public TElJsonObject SaveToJSON()
		{
			TElJsonObject elJsonObject = new TElJsonObject();
			int last = FNames.Count - 1;
			int index = 0;
			if (index <= last)
			{
				last++;
				do
				{
					elJsonObject.SetStringValue(FNames[index], FValues[index]);
					index++;
				}
				while (index != last);
			}

			return elJsonObject;
		}

		public void Remove(int Index)
		{
			FNames.RemoveAt(Index);
			FValues.RemoveAt(Index);
		}

		/// <summary>
		/// Returns the position that the names list gives the new name; the value is appended at
		/// the same position in the values list.
		/// </summary>
		public int Add(string Name, string Value)
		{
			int result = FNames.Add(Name);
			FValues.Add(Value);
			return result;
		}

		/// <summary>
		/// Scans in order and returns the value of the first name that StringEquals matches (called
		/// with true as its third argument), so with duplicate names the earliest wins; returns the
		/// empty string when nothing matches or the list is empty.
		/// </summary>
		public string ValueByName(string Name)
		{
			string result = SBStrUtils.__Global.EmptyString;
			int last = FNames.Count - 1;
			int index = 0;
			if (index <= last)
			{
				last++;
				do
				{
					if (SBStrUtils.__Global.StringEquals(FNames[index], Name, true))
					{
						result = FValues[index];
						break;
					}

					index++;
				}
				while (index != last);
			}

			return result;
		}

		/// <summary>
		/// Indexer exposed under the name Names, returning the name at a position; the matching
		/// value is read through get_Values.
		/// </summary>
		[IndexerName("Names")]
		public string this[int Index] => GetNames(Index);

		public string get_Values(int Index)
		{
			return GetValues(Index);
		}

		public int Count => GetCount();
	}
	/// <summary>
	/// Parameters for reading one stored object, identified either by a file id alone or by a
	/// bucket name plus a file name; whichever identifiers a constructor does not take are set to
	/// the empty string. ObjContentType and NewFileId start empty and are the only members writable
	/// after construction.
	/// </summary>
	internal class TElBackBlazeObjectReadParams
	{
		protected internal string FFileId;

		protected internal string FBucketName;

		protected internal string FFileName;

		protected internal string FContentDisposition;

		protected internal string FObjContentType;

		protected internal string FNewFileId;

		public TElBackBlazeObjectReadParams(string FileId, string ContentDisposition)
		{
			FFileId = FileId;
			FBucketName = SBStrUtils.__Global.EmptyString;
			FFileName = SBStrUtils.__Global.EmptyString;
			FContentDisposition = ContentDisposition;
			FObjContentType = SBStrUtils.__Global.EmptyString;
			FNewFileId = SBStrUtils.__Global.EmptyString;
		}

		public TElBackBlazeObjectReadParams(string BucketName, string FileName, string ContentDisposition)
		{
			FFileId = SBStrUtils.__Global.EmptyString;
			FBucketName = BucketName;
			FFileName = FileName;
			FContentDisposition = ContentDisposition;
			FObjContentType = SBStrUtils.__Global.EmptyString;
			FNewFileId = SBStrUtils.__Global.EmptyString;
		}

		public string FileId => FFileId;

		public string BucketName => FBucketName;

		public string FileName => FFileName;

		public string ContentDisposition => FContentDisposition;

		public string ObjContentType
		{
			get
			{
				return FObjContentType;
			}
			set
			{
				FObjContentType = value;
			}
		}

		public string NewFileId
		{
			get
			{
				return FNewFileId;
			}
			set
			{
				FNewFileId = value;
			}
		}
	}
	/// <summary>
	/// Carries a file id and optionally a file name; the one-argument constructor leaves the name
	/// empty.
	/// </summary>
	internal class TElBackBlazeBaseParams
	{
		protected string FFileId;

		protected string FFileName;

		public TElBackBlazeBaseParams(string FileId)
		{
			FFileId = FileId;
			FFileName = SBStrUtils.__Global.EmptyString;
		}

		public TElBackBlazeBaseParams(string FileId, string FileName)
		{
			FFileId = FileId;
			FFileName = FileName;
		}

		public string FileId => FFileId;

		public string FileName => FFileName;
	}
	/// <summary>
	/// Parameters for listing a bucket's files. FListAll is true only with the four-argument
	/// constructor; the other constructors take a start file name (and optionally a start file id)
	/// and set it to false.
	/// </summary>
	internal class TElBackBlazeObjectListParams
	{
		protected internal string FBucketId;

		protected internal string FPrefix;

		protected internal string FDelimiter;

		protected internal int FMaxFileCount;

		protected internal string FStartFileName;

		protected internal string FStartFileId;

		protected internal bool FListAll;

		public TElBackBlazeObjectListParams(string BucketId, string Prefix, string Delimiter, int MaxFileCount)
		{
			FBucketId = BucketId;
			FPrefix = Prefix;
			FDelimiter = Delimiter;
			FMaxFileCount = MaxFileCount;
			FStartFileName = SBStrUtils.__Global.EmptyString;
			FStartFileId = SBStrUtils.__Global.EmptyString;
			FListAll = true;
		}

		public TElBackBlazeObjectListParams(string BucketId, string Prefix, string Delimiter, int MaxFileCount, string StartFileName)
		{
			FBucketId = BucketId;
			FPrefix = Prefix;
			FDelimiter = Delimiter;
			FMaxFileCount = MaxFileCount;
			FStartFileName = StartFileName;
			FStartFileId = SBStrUtils.__Global.EmptyString;
			FListAll = false;
		}

		public TElBackBlazeObjectListParams(string BucketId, string Prefix, string Delimiter, int MaxFileCount, string StartFileName, string StartFileId)
		{
			FBucketId = BucketId;
			FPrefix = Prefix;
			FDelimiter = Delimiter;
			FMaxFileCount = MaxFileCount;
			FStartFileName = StartFileName;
			FStartFileId = StartFileId;
			FListAll = false;
		}

		public string BucketId => FBucketId;

		public string Prefix => FPrefix;

		public string Delimiter => FDelimiter;

		public int MaxFileCount => FMaxFileCount;
	}
	/// <summary>
	/// Parameters for uploading an object; every input is fixed at construction, and NewFileId
	/// starts empty and is the only writable member.
	/// </summary>
	internal class TElBackBlazeObjectWriteParams
	{
		protected internal string FBucketId;

		protected internal string FObjName;

		protected internal string FContentType;

		protected internal string FContentDisposition;

		/// <summary>
		/// Holds the reference passed to the constructor; nothing in this class frees it.
		/// </summary>
		protected internal TElBackBlazeInfo FFileInfo;

		protected internal DateTime FLastModified;

		protected internal bool FNotVerifyCheckSum;

		protected internal string FNewFileId;

		public TElBackBlazeObjectWriteParams(string BucketId, string ObjName, string ContentType, string ContentDisposition, TElBackBlazeInfo FileInfo, DateTime LastModified, bool NotVerifyCheckSum)
		{
			FBucketId = BucketId;
			FObjName = ObjName;
			FContentType = ContentType;
			FContentDisposition = ContentDisposition;
			FFileInfo = FileInfo;
			FLastModified = LastModified;
			FNotVerifyCheckSum = NotVerifyCheckSum;
			FNewFileId = SBStrUtils.__Global.EmptyString;
		}

		public string BucketId => FBucketId;

		public string ObjName => FObjName;

		public string ContentType => FContentType;

		public string ContentDisposition => FContentDisposition;

		public TElBackBlazeInfo FileInfo => FFileInfo;

		public DateTime LastModified => FLastModified;

		public bool NotVerifyCheckSum => FNotVerifyCheckSum;

		public string NewFileId
		{
			get
			{
				return FNewFileId;
			}
			set
			{
				FNewFileId = value;
			}
		}
	}
	public partial class TElBackBlazeDataStorageListState : TSBDisposableBase
	{
		/// <summary>
		/// Cursor state for a paged listing: bucket, prefix, delimiter and version flag are fixed
		/// at construction, while the next file name/id and FExecuted start empty and false.
		/// </summary>
		protected internal bool FIncludeVersions;

		protected internal string FBucketId;

		protected internal string FPrefix;

		protected internal string FDelimiter;

		protected internal string FNextFileName;

		protected internal string FNextFileId;

		protected internal bool FExecuted;

		/// <summary>
		/// Forwards to the base only while fxg is false.
		/// </summary>
		protected override void Dispose(bool Disposing)
		{
			if (!fxg)
			{
				base.Dispose(Disposing);
			}
		}

		public TElBackBlazeDataStorageListState(string BucketId, string Prefix, string Delimiter, bool IncludeVersions)
		{
			FBucketId = BucketId;
			FPrefix = Prefix;
			FDelimiter = Delimiter;
			FIncludeVersions = IncludeVersions;
			FNextFileName = SBStrUtils.__Global.EmptyString;
			FNextFileId = SBStrUtils.__Global.EmptyString;
			FExecuted = false;
		}

		/// <summary>
		/// True only once FExecuted is set and FNextFileName is empty or null; before the first
		/// execution it is false even though the next name starts empty.
		/// </summary>
		public bool Completed()
		{
			bool result = (FExecuted && ((FNextFileName != null) ? FNextFileName.Length : 0) == 0);
			return result;
		}
	}
	public partial class TElBackBlazeDataStorageBucketList : TSBDisposableBase
	{
		protected internal SBLists.ArrayList FBuckets;

		protected internal TElBackBlazeDataStorage FStorage;

		/// <summary>
		/// Rebuilds the list from a JSON array: elements that are not JSON objects are skipped,
		/// each object becomes a bucket tied to FStorage, and when creating or loading a bucket
		/// throws, the exception is caught, the bucket variable is freed, and the loop moves on to
		/// the next element.
		/// </summary>
		protected internal void LoadFromJSON(TElJsonArray Obj)
		{
			TElBackBlazeDataStorageBucketList elBackBlazeDataStorageBucketList = this;
			TElBackBlazeDataStorageBucket bucket = null;
			elBackBlazeDataStorageBucketList.Clear();
			if (Obj != null)
			{
				int last = Obj.Length - 1;
				int index = 0;
				if (index <= last)
				{
					last++;
					do
					{
						if ((object)Obj[index] is TElJsonObject)
						{
							try
							{
								bucket = new TElBackBlazeDataStorageBucket(FStorage);
								bucket.LoadFromJSON((object)Obj[index] as TElJsonObject);
								FBuckets.Add(bucket);
							}
							catch (Exception)
							{
								object obj = bucket;
								SBUtils.__Global.FreeAndNil(ref obj);
								bucket = (TElBackBlazeDataStorageBucket)obj;
							}
						}

						index++;
					}
					while (index != last);
				}
			}
		}

		protected internal TElBackBlazeDataStorageBucket GetBucket(int Index)
		{
			TElBackBlazeDataStorageBucket result = FBuckets[Index] as TElBackBlazeDataStorageBucket;
			return result;
		}

		protected internal int GetCount()
		{
			int result = FBuckets.Count;
			return result;
		}

		/// <summary>
		/// On explicit disposal clears and frees the bucket array and then sets fxg, so later calls
		/// skip this work; base.Dispose runs in the finally block even if freeing throws.
		/// </summary>
		protected override void Dispose(bool Disposing)
		{
			TElBackBlazeDataStorageBucketList elBackBlazeDataStorageBucketList = this;
			if (!fxg)
			{
				try
				{
					if (Disposing)
					{
						elBackBlazeDataStorageBucketList.Clear();
						object obj = FBuckets;
						SBUtils.__Global.FreeAndNil(ref obj);
						FBuckets = (SBLists.ArrayList)obj;
					}

					fxg = true;
				}
				finally
				{
					base.Dispose(Disposing);
				}
			}
		}

		public TElBackBlazeDataStorageBucketList(TElBackBlazeDataStorage Storage)
		{
			FBuckets = new SBLists.ArrayList();
			FStorage = Storage;
		}

		public void Clear()
		{
			FBuckets.Clear();
		}

		[IndexerName("Buckets")]
		public TElBackBlazeDataStorageBucket this[int Index] => GetBucket(Index);

		public int Count => GetCount();
	}
	public partial class TElBackBlazeDataStorageKey : TSBDisposableBase
	{
		protected internal string FApplicationKeyId;

		protected internal string FApplicationKey;

		protected internal string FKeyName;

		protected internal TElSet FCapabilities;

		protected internal long FExpirationTimestamp;

		protected internal string FBucketId;

		protected internal string FNamePrefix;

		protected internal TElBackBlazeDataStorage FStorage;

		/// <summary>
		/// Throws EElBackBlazeDataStorageError with code 129043 when the key was created without a
		/// storage component; otherwise returns that component.
		/// </summary>
		protected internal TElBackBlazeDataStorage GetStorage()
		{
			if (FStorage == null)
			{
				throw new EElBackBlazeDataStorageError(129043, "BackBlaze B2 data storage component not found");
			}
			TElBackBlazeDataStorage result = FStorage;
			return result;
		}

		/// <summary>
		/// Resets every field except FStorage to an empty value, with Capabilities as an empty set
		/// and the expiration timestamp at zero.
		/// </summary>
		protected internal void Clear()
		{
			FApplicationKeyId = SBStrUtils.__Global.EmptyString;
			FApplicationKey = SBStrUtils.__Global.EmptyString;
			FKeyName = SBStrUtils.__Global.EmptyString;
			FCapabilities = (TElSet)new object[0];
			FExpirationTimestamp = 0L;
			FBucketId = SBStrUtils.__Global.EmptyString;
			FNamePrefix = SBStrUtils.__Global.EmptyString;
		}

		/// <summary>
		/// Clears first so that any field missing from the JSON keeps its empty default; the
		/// "capabilities" array, if present, is converted to a set by CapabilitiesFromJsonArray.
		/// </summary>
		protected internal void LoadFromJSON(TElJsonObject Obj)
		{
			TElBackBlazeDataStorageKey elBackBlazeDataStorageKey = this;
			elBackBlazeDataStorageKey.Clear();
			FApplicationKeyId = Obj.GetStringValue("applicationKeyId", SBStrUtils.__Global.EmptyString);
			FApplicationKey = Obj.GetStringValue("applicationKey", SBStrUtils.__Global.EmptyString);
			FKeyName = Obj.GetStringValue("keyName", SBStrUtils.__Global.EmptyString);
			FCapabilities = __Global.CapabilitiesFromJsonArray(Obj.GetArrayIfExists("capabilities"));
			// The JSON integer (milliseconds) is kept whole; zero means the field was missing, as
			// Clear also sets.
			FExpirationTimestamp = Obj.GetIntegerValue("expirationTimestamp", 0L);
			FBucketId = Obj.GetStringValue("bucketId", SBStrUtils.__Global.EmptyString);
			FNamePrefix = Obj.GetStringValue("namePrefix", SBStrUtils.__Global.EmptyString);
		}

		/// <summary>
		/// Sets fxg only when Disposing is true; base.Dispose runs in the finally block either way.
		/// </summary>
		protected override void Dispose(bool Disposing)
		{
			if (!fxg)
			{
				try
				{
					if (Disposing)
					{
						fxg = true;
					}
				}
				finally
				{
					base.Dispose(Disposing);
				}
			}
		}

		/// <summary>
		/// Clear runs after FStorage is stored, so a new key starts with all data fields empty and
		/// bound to the given storage.
		/// </summary>
		public TElBackBlazeDataStorageKey(TElBackBlazeDataStorage Storage)
		{
			TElBackBlazeDataStorageKey elBackBlazeDataStorageKey = this;
			FStorage = Storage;
			elBackBlazeDataStorageKey.Clear();
		}

		/// <summary>
		/// Copies every data field from Source through its public properties; FStorage is not
		/// copied, so this key keeps its own storage reference.
		/// </summary>
		public void Assign(TElBackBlazeDataStorageKey Source)
		{
			FApplicationKeyId = Source.ApplicationKeyId;
			FApplicationKey = Source.ApplicationKey;
			FKeyName = Source.KeyName;
			FCapabilities = Source.Capabilities;
			FExpirationTimestamp = Source.ExpirationTimestamp;
			FBucketId = Source.BucketId;
			FNamePrefix = Source.NamePrefix;
		}

		/// <summary>
		/// Creates a key bound to this key's storage, then Assigns this key's fields into it.
		/// </summary>
		public TElBackBlazeDataStorageKey Clone()
		{
			TElBackBlazeDataStorageKey elBackBlazeDataStorageKey = new TElBackBlazeDataStorageKey(FStorage);
			elBackBlazeDataStorageKey.Assign(this);
			return elBackBlazeDataStorageKey;
		}

		public string ApplicationKeyId => FApplicationKeyId;

		public string ApplicationKey => FApplicationKey;

		public string KeyName => FKeyName;

		public TElSet Capabilities => FCapabilities;

		public long ExpirationTimestamp => FExpirationTimestamp;

		public string BucketId => FBucketId;

		public string NamePrefix => FNamePrefix;
	}
}
