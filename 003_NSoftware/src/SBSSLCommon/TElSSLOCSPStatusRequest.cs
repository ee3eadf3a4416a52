/*
 * Holds the responder ID list and the extensions blob of a status request. The IDs are exposed
 * through an indexer named ResponderIDs and a settable count. Setters store the result of
 * CloneArray, while getters return the stored arrays directly.
 */
using System;
using System.Runtime.CompilerServices;
using SBUtils;
using SBLists;
using SBBaseClasses;
using static SBUtils.__Global;

namespace SBSSLCommon
{
	public class TElSSLOCSPStatusRequest : TSBDisposableBase
	{
		internal byte[] FExtensions;

		internal TElByteArrayList FResponderIDs;

		internal int GetResponderIDCount()
		{
			int ksvResult = FResponderIDs.Count;
			return ksvResult;
		}

		internal void SetResponderIDCount(int Value)
		{
			// Shrinking deletes from the end and growing appends empty arrays. For example,
			// setting a count of 3 to 1 removes index 2, then index 1, and keeps index 0.
			if (Value < FResponderIDs.Count)
			{
				while (FResponderIDs.Count > Value)
				{
					FResponderIDs.Delete(FResponderIDs.Count - 1);
				}
			}
			else if (Value > FResponderIDs.Count)
			{
				while (FResponderIDs.Count < Value)
				{
					FResponderIDs.Add(EmptyArray());
				}
			}
		}

		internal void SetExtensions(byte[] Value)
		{
			FExtensions = (CloneArray(Value));
		}

		public byte[] GetResponderID(int Index)
		{
			byte[] ksvResult = FResponderIDs[Index];
			return ksvResult;
		}

		public void SetResponderID(int Index, byte[] Value)
		{
			FResponderIDs[Index] = (CloneArray(Value));
		}

		public TElSSLOCSPStatusRequest() : base()
		{
			FResponderIDs = new TElByteArrayList();
		}

		public override void Destroy()
		{
			ReleaseArray(ref FExtensions);

			object tempObj = FResponderIDs;
			FreeAndNil(ref tempObj);
			FResponderIDs = (TElByteArrayList)tempObj;

			base.Destroy();
		}

		/// <summary>
		/// IndexerName makes other .NET languages see the indexer as a property named ResponderIDs
		/// instead of the default Item.
		/// </summary>
		[IndexerName("ResponderIDs")]
		public byte[] this[int Index]
		{
			get
			{
				return GetResponderID(Index);
			}
			set
			{
				SetResponderID(Index, value);
			}
		}

		public int ResponderIDCount
		{
			get
			{
				return GetResponderIDCount();
			}
			set
			{
				SetResponderIDCount(value);
			}
		}

		public byte[] Extensions
		{
			get
			{
				return FExtensions;
			}
			set
			{
				SetExtensions(value);
			}
		}
	}
}
