/*
 * Holds the client-side models for storage JSON: a key list, collections of CORS rules and
 * lifecycle rules, a single lifecycle rule, and a listing-progress state. The key list and both
 * rule collections load the same way. They walk a JSON array, build one item per element that is a
 * JSON object, and add it if its own LoadFromJSON succeeds; a failing element is freed and
 * skipped. The rule collections own their items and free them in Remove, Clear and Destroy, so an
 * item reference is invalid after any of those calls. Saving gathers each item's JSON and yields
 * null when none remains.
 */
using System;

using SBJSON;
using SBBaseClasses;
using static SBUtils.__Global;
using static SBStrUtils.__Global;

namespace SBBackBlazeDataStorage
{
	public partial class TElBackBlazeDataStorageKeyList : TSBDisposableBase
	{
		/// <summary>
		/// Filled by LoadFromJSON; GetKey casts entries back with as, so an entry of another type
		/// reads as null.
		/// </summary>
		protected internal SBLists.ArrayList FKeys;
		/// <summary>
		/// Passed to each key created in LoadFromJSON.
		/// </summary>
		protected internal  TElBackBlazeDataStorage FStorage;
		protected internal void Clear()
		{
			FKeys.Clear();
		}
		
		/// <summary>
		/// With ClearList false, new keys are appended after the existing ones. A null array adds
		/// nothing. For example, [obj, 5, obj] where the second object fails to load adds exactly
		/// one key.
		/// </summary>
		protected internal void LoadFromJSON(TElJsonArray Obj, bool ClearList)
		{
			TElBackBlazeDataStorageKey Key = null;
			if (ClearList)
				Clear();
			if (Obj != null)
			{
				// An empty array gives tmp = -1, so the I <= tmp guard skips the do-while, which
				// would otherwise run once.
				int tmp = Obj.Length - 1;
				int I = 0;
				if (I <= tmp)
					do
					{
						if (Obj[I] is TElJsonObject)
						{
							// A throwing key load frees the partly built key and moves on to the
							// next element instead of aborting the whole load.
							try
							{
								Key = new TElBackBlazeDataStorageKey(FStorage);
								Key.LoadFromJSON(Obj[I] as TElJsonObject);
								FKeys.Add(Key);
							}
							catch (Exception)
							{
								object TempObj = Key;
								FreeAndNil(ref TempObj);
								Key = (TElBackBlazeDataStorageKey)TempObj;
							}
						}
						I++;
					}
					while (I != tmp + 1);
			}
		}
		
		/// <summary>
		/// The hasFreed check makes a second call do nothing, and the base Dispose runs in finally
		/// even if clearing throws.
		/// </summary>
		protected override void Dispose(bool Disposing)
		{
			if (!hasFreed)
			{
				try
				{
					if (Disposing)
					{
						Clear();
						object TempObj = FKeys;
						FreeAndNil(ref TempObj);
						FKeys = (SBLists.ArrayList)TempObj;
					}
					hasFreed = true;
				}
				finally
				{
					base.Dispose(Disposing);
				}
			}
		}
		
		public TElBackBlazeDataStorageKeyList(TElBackBlazeDataStorage Storage)
		{
			FKeys = new SBLists.ArrayList();
			FStorage = Storage;
		}
		
		protected internal TElBackBlazeDataStorageKey GetKey(int Index)
		{
			TElBackBlazeDataStorageKey result = FKeys[Index] as TElBackBlazeDataStorageKey;
			return result;
		}
		
		[System.Runtime.CompilerServices.IndexerName("Keys")]
		public TElBackBlazeDataStorageKey this[int Index]
		{
			get
			{
				return GetKey(Index);
			}
		}
		
		protected internal int GetCount()
		{
			int result = FKeys.Count;
			return result;
		}
		
		public int Count
		{
			get
			{
				return GetCount();
			}
		}
	}
	public partial class TElBackBlazeDataStorageKeyListState : TSBDisposableBase
	{
		/// <summary>
		/// A continuation id; null or empty after a run means no further keys remain.
		/// </summary>
		protected internal string FNextApplicationKeyId;
		protected internal bool FExecuted;
		protected override void Dispose(bool Disposing)
		{
			if (!hasFreed)
			{
				try
				{
					if (Disposing)
					{
					}
				}
				finally
				{
					base.Dispose(Disposing);
				}
			}
			
		}
		
		public TElBackBlazeDataStorageKeyListState()
		{
			FNextApplicationKeyId = EmptyString;
			FExecuted = false;
		}
		
		/// <summary>
		/// Returns true only when a run has happened and no continuation id is left. A fresh state
		/// (not executed, empty id) returns false, so the first request is still required.
		/// </summary>
		public bool Completed()
		{
			bool result;
			result = FExecuted && (FNextApplicationKeyId == null || FNextApplicationKeyId.Length == 0);
			return result;
		}
	}
	
	/// <summary>
	/// Owns its TElBackBlazeCorsRule items, so removing or clearing also frees them.
	/// </summary>
	public class TElBackBlazeCorsRules : TSBDisposableBase
	{
		protected internal SBLists.ArrayList FList;
		protected internal TElBackBlazeCorsRule GetItem(int Index)
		{
			TElBackBlazeCorsRule result = FList[Index] as TElBackBlazeCorsRule;
			return result;
		}
		
		[System.Runtime.CompilerServices.IndexerName("Items")]
		public TElBackBlazeCorsRule this[int Index]
		{
			get
			{
				return GetItem(Index);
			}
		}
		
		protected internal int GetCount()
		{
			int result = FList.Count;
			return result;
		}
		
		public int Count
		{
			get
			{
				return GetCount();
			}
		}
		
		public TElBackBlazeCorsRules()
		{
			FList = new SBLists.ArrayList();
		}
		
		/// <summary>
		/// Frees the rules before the list that holds them.
		/// </summary>
		public override void Destroy()
		{
			try
			{
				Clear();
				object TempObj = FList;
				FreeAndNil(ref TempObj);
				FList = (SBLists.ArrayList)TempObj;
			}
			finally
			{
				base.Destroy();
			}
		}
		
		/// <summary>
		/// Always replaces the current contents, even when Obj is null, which leaves the collection
		/// empty.
		/// </summary>
		public void LoadFromJSON(TElJsonArray Obj)
		{
			TElBackBlazeCorsRule Rule = null;
			Clear();
			if (Obj != null)
			{
				int tmp = Obj.Length - 1;
				int I = 0;
				if (I <= tmp)
					do
					{
						if (Obj[I] is TElJsonObject)
						{
							try
							{
								Rule = new TElBackBlazeCorsRule();
								Rule.LoadFromJSON(Obj[I] as TElJsonObject);
								FList.Add(Rule);
							}
							catch (Exception)
							{
								object TempObj = Rule;
								FreeAndNil(ref TempObj);
								Rule = (TElBackBlazeCorsRule)TempObj;
							}
						}
						I++;
					}
					while (I != tmp + 1);
			}
		}
		
		/// <summary>
		/// Rules whose SaveToJSON returns null are left out. If none remain, the empty array is
		/// freed and null is returned, so callers must handle null. For example, two empty rules
		/// give null.
		/// </summary>
		public TElJsonArray SaveToJSON()
		{
			TElJsonObject Obj;
			TElJsonArray result = new TElJsonArray();
			int tmp = FList.Count - 1;
			int I = 0;
			if (I <= tmp)
				do
				{
					Obj = GetItem(I).SaveToJSON();
					if (Obj != null)
						result.Append(Obj);
					I++;
				}
				while (I != tmp + 1);
			if (result.Length == 0)
			{
				object TempObj = result;
				FreeAndNil(ref TempObj);
				result = (TElJsonArray)TempObj;
			}
			return result;
		}
		
		/// <summary>
		/// Returns the index of a new rule with default values, reachable through the indexer.
		/// </summary>
		public int Add() {
			int result = FList.Add(new TElBackBlazeCorsRule());
			return result;
		}

		/// <summary>
		/// The rule is freed before its slot is removed.
		/// </summary>
		public void Remove(int Index) {
			(FList[Index] as TElBackBlazeCorsRule).Free();
			FList.RemoveAt(Index);
		}

		/// <summary>
		/// Frees every rule, then empties the list.
		/// </summary>
		public void Clear() {
			int tmp = FList.Count - 1;
			int I = 0;
			if (I <= tmp)
				do
				{
					(FList[I] as TElBackBlazeCorsRule).Free();
					I++;
				} while (I != tmp + 1);
			FList.Clear();
		}
	}
	
	/// <summary>
	/// Follows the same ownership, load and save rules as TElBackBlazeCorsRules, for lifecycle
	/// rules.
	/// </summary>
	public class TElBackBlazeLifecycleRules : TSBDisposableBase
	{
		protected internal SBLists.ArrayList FList;
		protected internal TElBackBlazeLifecycleRule GetItem(int Index)
		{
			TElBackBlazeLifecycleRule result = FList[Index] as TElBackBlazeLifecycleRule;
			return result;
		}
		
		[System.Runtime.CompilerServices.IndexerName("Items")]
		public TElBackBlazeLifecycleRule this[int Index]
		{
			get
			{
				return GetItem(Index);
			}
		}
		
		protected internal int GetCount()
		{
			int result = FList.Count;
			return result;
		}
		
		public int Count
		{
			get
			{
				return GetCount();
			}
		}
		
		public TElBackBlazeLifecycleRules()
		{
			FList = new SBLists.ArrayList();
		}
		
		public override void Destroy()
		{
			try
			{
				Clear();
				object TempObj = FList;
				FreeAndNil(ref TempObj);
				FList = (SBLists.ArrayList)TempObj;
			}
			finally
			{
				base.Destroy();
			}
		}
		
		public void LoadFromJSON(TElJsonArray Obj)
		{
			TElBackBlazeLifecycleRule Rule = null;
			Clear();
			if (Obj != null)
			{
				int tmp = Obj.Length - 1;
				int I = 0;
				if (I <= tmp)
					do
					{
						if (Obj[I] is TElJsonObject)
						{
							try
							{
								Rule = new TElBackBlazeLifecycleRule();
								Rule.LoadFromJSON(Obj[I] as TElJsonObject);
								FList.Add(Rule);
							}
							catch (Exception)
							{
								object TempObj = Rule;
								FreeAndNil(ref TempObj);
								Rule = (TElBackBlazeLifecycleRule)TempObj;
							}
						}
						I++;
					}
					while (I != tmp + 1);
			}
		}
		
		public TElJsonArray SaveToJSON()
		{
			TElJsonObject Obj;
			TElJsonArray result = new TElJsonArray();
			int tmp = FList.Count - 1;
			int I = 0;
			if (I <= tmp)
				do
				{
					Obj = GetItem(I).SaveToJSON();
					if (Obj != null)
						result.Append(Obj);
					I++;
				}
				while (I != tmp + 1);
			if (result.Length == 0)
			{
				object TempObj = result;
				FreeAndNil(ref TempObj);
				result = (TElJsonArray)TempObj;
			}
			return result;
		}

		public int Add() {
			int result = FList.Add(new TElBackBlazeLifecycleRule());
			return result;
		}

		public void Remove(int Index) {
			(FList[Index] as TElBackBlazeLifecycleRule).Free();
			FList.RemoveAt(Index);
		}

		public void Clear() {
			int tmp = FList.Count - 1;
			int I = 0;
			if (I <= tmp)
				do
				{
					(FList[I] as TElBackBlazeLifecycleRule).Free();
					I++;
				} while (I != tmp + 1);
			FList.Clear();
		}
	}
	
	/// <summary>
	/// One lifecycle rule: a file name prefix plus two day counts, where 0 means unset.
	/// </summary>
	public class TElBackBlazeLifecycleRule : TSBDisposableBase
	{
		protected internal string FFileNamePrefix;
		protected internal uint FDaysFromUploadingToHiding;
		protected internal uint FDaysFromHidingToDeleting;
		public string FileNamePrefix
		{
			get
			{
				return FFileNamePrefix;
			}
			set
			{
				FFileNamePrefix = value;
			}
		}
		
		public uint DaysFromUploadingToHiding
		{
			get
			{
				return FDaysFromUploadingToHiding;
			}
			set
			{
				FDaysFromUploadingToHiding = value;
			}
		}
		
		public uint DaysFromHidingToDeleting
		{
			get
			{
				return FDaysFromHidingToDeleting;
			}
			set
			{
				FDaysFromHidingToDeleting = value;
			}
		}
		
		/// <summary>
		/// Starts from the cleared state: an empty prefix and both day counts at 0.
		/// </summary>
		public TElBackBlazeLifecycleRule()
		{
			Clear();
		}
		
		public override void Destroy()
		{
			base.Destroy();
		}
		
		public void Clear()
		{
			FFileNamePrefix = EmptyString;
			FDaysFromUploadingToHiding = 0;
			FDaysFromHidingToDeleting = 0;
		}
		
		/// <summary>
		/// Resets first, so any field absent from the JSON comes back as its default.
		/// </summary>
		public void LoadFromJSON(TElJsonObject Obj)
		{
			Clear();
			FFileNamePrefix = Obj.GetStringValue("fileNamePrefix", EmptyString);
			FDaysFromUploadingToHiding = (uint)Obj.GetIntegerValue("daysFromUploadingToHiding", 0);
			FDaysFromHidingToDeleting = (uint)Obj.GetIntegerValue("daysFromHidingToDeleting", 0);
		}
		
		/// <summary>
		/// Returns null unless the prefix is non-empty and at least one day count is positive; a
		/// zero count is left out. For example, prefix "logs/" with 30 and 0 gives fileNamePrefix
		/// plus daysFromUploadingToHiding 30 only.
		/// </summary>
		public TElJsonObject SaveToJSON()
		{
			TElJsonObject result;
			if (!StringIsEmpty(FFileNamePrefix) && (FDaysFromUploadingToHiding > 0 || FDaysFromHidingToDeleting > 0))
			{
				result = new TElJsonObject();
				result.SetStringValue("fileNamePrefix", FFileNamePrefix);
				if (FDaysFromUploadingToHiding > 0)
					result.SetIntegerValue("daysFromUploadingToHiding", FDaysFromUploadingToHiding);
				if (FDaysFromHidingToDeleting > 0)
					result.SetIntegerValue("daysFromHidingToDeleting", FDaysFromHidingToDeleting);
			}
			else
				result = null;
			return result;
		}
	}
	
	internal static class TSBBackBlazeBucketTypes
	{
        public static SBBaseClasses.TElSet Values;
    }

	internal static class TSBBackBlazeAllowedOperations
	{
        public static SBBaseClasses.TElSet Values;
    }

	internal static class TSBBackBlazeCapabilities
	{
        public static SBBaseClasses.TElSet Values;
    }
}
