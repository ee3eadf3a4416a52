using System;
using SBTypes;
using System.Runtime.CompilerServices;

namespace SBSocketClient
{
	/// <summary>
	/// Each constructor passes its arguments to the matching ESecureBlackboxError constructor
	/// unchanged.
	/// </summary>
	public class EElSocketClientError : SBBaseClasses.ESecureBlackboxError
	{
		public EElSocketClientError(string AMessage) : base( AMessage)
		{
		}

		public EElSocketClientError(int AErrorCode, string AMessage) : base( AErrorCode, AMessage)
		{
		}

		public EElSocketClientError(int AErrorCode, int ASupplErrorCode, string AMessage) : base( AErrorCode, ASupplErrorCode, AMessage)
		{
		}

		public EElSocketClientError(int AErrorCode, string AMessage, System.Exception InnerException) : base( AErrorCode, AMessage, InnerException)
		{
		}

		public EElSocketClientError(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage) : base( AErrorCode, AMessage, AInsertErrorCodeToMessage)
		{
		}

		public EElSocketClientError(int AErrorCode, string AMessageFormat, string Param1) : base( AErrorCode, AMessageFormat, Param1)
		{
		}

		public EElSocketClientError(int AErrorCode, string AMessageFormat, int Param1) : base( AErrorCode, AMessageFormat, Param1)
		{
		}

		public EElSocketClientError(int AErrorCode, string AMessageFormat, string Param1, int Param2) : base( AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElSocketClientError(int AErrorCode, string AMessageFormat, int Param1, string Param2) : base( AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElSocketClientError(int AErrorCode, string AMessageFormat, int Param1, int Param2) : base( AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElSocketClientError(int AErrorCode, string AMessageFormat, string Param1, string Param2) : base( AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElSocketClientError(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3) : base( AErrorCode, AMessageFormat, Param1, Param2, Param3)
		{
		}

		public EElSocketClientError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3) : base( AErrorCode, AMessageFormat, Param1, Param2, Param3)
		{
		}

		public EElSocketClientError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4) : base( AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4)
		{
		}

		public EElSocketClientError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1) : base( AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
		{
		}

		public EElSocketClientError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1) : base( AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
		{
		}

		public EElSocketClientError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2) : base( AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElSocketClientError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2) : base( AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElSocketClientError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2) : base( AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}
	}
}
// TElKeyMaterialStorage (SBCustomCrypto) stood at the end of SBSimpleSSLClient.cs; moved here so it builds
// before the simple TLS client does.
namespace SBCustomCrypto
{
	[PopulateAsyncMethods(true)]
	public partial class TElKeyMaterialStorage : SBBaseClasses.TSBControlBase
	{
		protected internal SBSharedResource.TElSharedResource FSharedResource;

	
		
		

		protected int GetCount()
		{
			int Result;
			// No lock is taken here, so the count can be stale by the time the caller uses it when
			// another thread is writing.
			Result = FKeyList.Count;
			return Result;
		}

		public TElKeyMaterial GetKeys(int Index)
		{
			TElKeyMaterial Result;
			FSharedResource.WaitToRead();
			try
			{
				// Index is valid only in 0..Count-1; a negative or too-large index gives null
				// instead of throwing, so callers must check for null rather than catch an
				// exception.
				if (Index >= 0 ? Index >= FKeyList.Count : true)
					Result = null;
				else
					Result = FKeyList[Index] as TElKeyMaterial;
			}
			finally
			{
				FSharedResource.Done();
			}
			return Result;
		}

		public TElKeyMaterialStorage(SBBaseClasses.Component Owner) : base()
		{
			FSharedResource = new SBSharedResource.TElSharedResource();
			FKeyList = new SBLists.TSBDisposableObjectList();
		}

		public TElKeyMaterialStorage() : this((SBBaseClasses.Component) null)
		{
		}

		public override void Destroy()
		{
			object TempObj;
			// Each entry is extracted from the list before it is freed, so the list does not free
			// it a second time when the list itself is freed below.
			while (FKeyList.Count > 0)
			{
				TempObj = FKeyList[0];
				FKeyList.Extract(FKeyList[0]);
				TempObj = (object)TempObj;
				SBUtils.__Global.FreeAndNil(ref TempObj);
			}
			// The list goes before the shared resource because the loop above reads Count without
			// taking the lock, and the lock must still exist until every list operation is
			// finished.
			TempObj = FKeyList;
			SBUtils.__Global.FreeAndNil(ref TempObj);
			FKeyList = (SBLists.TSBDisposableObjectList)TempObj;
			TempObj = FSharedResource;
			SBUtils.__Global.FreeAndNil(ref TempObj);
			FSharedResource = (SBSharedResource.TElSharedResource)TempObj;
			base.Destroy();
		}

		public void Clear()
		{
			TElKeyMaterialStorage tempThis;
			tempThis = ((TElKeyMaterialStorage)this);
			// Removing from the end means no element shifts, and each Remove takes the write lock
			// on its own, so other threads can run between removals and the storage is not cleared
			// in one atomic step.
			while (tempThis.Count > 0)
			{
				tempThis.Remove(tempThis.Count - 1);
			}
		}

		public void ImportFrom(TElKeyMaterialStorage KeyStorage)
		{
			TElKeyMaterialStorage tempThis;
			int i;
			int stop;
			tempThis = ((TElKeyMaterialStorage)this);
			// When KeyStorage is empty, stop is -1 and the loop body never runs. A null KeyStorage
			// throws here before anything is added.
			stop = KeyStorage.Count - 1;
			i = 0;
			if (i <= stop)
			{
				stop++;
				do
				{
					// Each key is read through the source's indexer under that storage's read lock
					// and then cloned by Add, so the two storages share no key objects afterwards.
					tempThis.Add(KeyStorage[i]);
					i++;
				}
				while (i != stop);
			}
		}

		public void Add(TElKeyMaterial Key)
		{
			// A null key is skipped without error, so Add never stores a null entry and GetKeys
			// returning null always means an out-of-range index.
			if (Key == null)
				return;
			FSharedResource.WaitToWrite();
			try
			{
				// The storage keeps its own clone, never the caller's object, so the caller still
				// owns and must free what it passed in, and later changes to it do not reach the
				// stored copy.
				TElKeyMaterial pair = Key.Clone();
				FKeyList.Add(pair);
			}
			finally
			{
				FSharedResource.Done();
			}
		}

		public void Remove(int Index)
		{
			FSharedResource.WaitToWrite();
			try
			{
				// Only the upper bound is checked here, so a negative index is passed on to
				// RemoveAt; an index at or past Count is silently ignored.
				if (Index < FKeyList.Count)
				{
					var _ = FKeyList[Index] as TElKeyMaterial;
					FKeyList.RemoveAt(Index);
				}
			}
			finally
			{
				FSharedResource.Done();
			}
		}

		/// <summary>
		/// This returns the live list with no lock, so code using it directly bypasses the
		/// shared-resource locking that Add, Remove and GetKeys rely on.
		/// </summary>
		public SBLists.TSBDisposableObjectList KeyList
		{
			get	
					{
						return FKeyList;
					}
		}


		public int Count
					{
						get	
						{
							TElKeyMaterialStorage tempThis;
							tempThis = ((TElKeyMaterialStorage)this);
							return tempThis.GetCount();
						}
					}

		[IndexerName("Keys")]
		public TElKeyMaterial this[int Index]
		{
			get	
						{
							TElKeyMaterialStorage tempThis;
							tempThis = ((TElKeyMaterialStorage)this);
							return tempThis.GetKeys(Index);
						}
		}
	}
}
