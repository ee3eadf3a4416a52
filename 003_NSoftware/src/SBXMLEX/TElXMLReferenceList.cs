/*
 * A node list whose creation hooks return TElXMLReferenceList and TElXMLReferenceData, so items
 * built by the base class keep the reference types, which the typed indexer and FindRef rely on.
 */
using System;

namespace SBXMLEX
{
	[XmlCollection("XMLReferenceList", "XMLReference")]
	public class TElXMLReferenceList : TElXMLNodeList, System.Collections.IList
	{		
		public override TElXMLNodeList InternalCreateNodeList()
		{
			TElXMLNodeList Result;
			Result = new TElXMLReferenceList();
			return Result;
		}
		
		public override TElXMLStrItem InternalCreateItem()
		{
			TElXMLStrItem Result;
			Result = new TElXMLReferenceData();
			return Result;
		}
		
		public TElXMLReferenceData GetReferences(int Index)
		{
			TElXMLReferenceData Result = null;
			
			Result = (TElXMLReferenceData)this.GetItems(Index);
			return Result;
		}
		
		public TElXMLReferenceList() : base()
		{
		}
		
		public override void Free()
		{
			base.Free();
		}
		
		public override void Assign(TElXMLNodeList AObject)
		{
			if (!(AObject is TElXMLReferenceList))
			{
				TElUtils.RaiseInvalidType();
			}
			base.Assign(AObject);
		}
		
		/// <summary>
		/// Linear search that returns the first index whose ID matches under StringEquals with true
		/// as its third argument, or -1. With Count 0, stop is -1 and the loop is skipped, giving
		/// -1. For IDs [a, b, b], searching b returns 1.
		/// </summary>
		public int FindRef(string ID)
		{
			int Result;
			int i = 0;
			Result = -1;
			int stop = this.Count - 1;
			if (stop >= 0)
				do
				{
					if (SBStrUtils.__Global.StringEquals(this.GetReferences(i).ID, ID, true))
					{
						Result = i;
						break;
					}
					i++;
				}
				while (i != stop + 1);
			return Result;
		}
		
		[System.Runtime.CompilerServices.IndexerName("References")]
		public TElXMLReferenceData this[int Index]
		{
			get {
				return this.GetReferences(Index); 
			}
		}
	}
}
