/*
 * Holds one resource URI and an ordered list of TElWebDAVIfState objects that it owns: Add appends
 * a state, while the States indexer and Count read the list back. Destroy frees every stored state
 * and then the list.
 */
using System;

using SBBaseClasses;
using SBWebDAVCommon;
using SBLists;
using SBUtils;

namespace SBWebDAVServer
{
	public class TElWebDAVIfResource : TSBDisposableBase, IDisposable
	{
		protected internal string FURI;
		protected internal ArrayList FList;

		public TElWebDAVIfResource(string URI) : base()
		{
			FURI = URI;
			FList = new ArrayList();
		}

		public override void Destroy()
		{
			TElWebDAVIfState Item;
			object tempObject;
			// Frees each state in turn; the list still holds these references until it is freed
			// just below.
			for (int stop = FList.Count - 1, i = 0; i <= stop; i++)
			{
				Item = FList[i] as TElWebDAVIfState;
				tempObject = Item;
				SBUtils.__Global.FreeAndNil(ref tempObject);
				Item = (TElWebDAVIfState)tempObject;
			}
			tempObject = FList;
			SBUtils.__Global.FreeAndNil(ref tempObject);
			FList = (ArrayList)tempObject;
			base.Destroy();
		}

		protected internal void Add(TElWebDAVIfState State)
		{
			FList.Add(State);
		}

		protected internal TElWebDAVIfState GetStateByIndex(int Idx)
		{
			TElWebDAVIfState Result;
			// The `as` cast yields null for an item that is not a state, and an index outside
			// 0..Count-1 throws from ArrayList.
			Result = FList[Idx] as TElWebDAVIfState;
			return Result;
		}

		protected internal int GetStatesCount()
		{
			int Result;
			Result = FList.Count;
			return Result;
		}

		public string URI
		{
			get
			{
				return FURI;
			}
		}

		[System.Runtime.CompilerServices.IndexerName("States")]
		public TElWebDAVIfState this[int Index] { get { return GetStateByIndex(Index); } }

		public int Count
		{
			get
			{
				return GetStatesCount();
			}
		}
	}
}
