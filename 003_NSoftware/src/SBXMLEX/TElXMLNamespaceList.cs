/*
 * A node list whose creation hooks return TElXMLNamespaceList and TElXMLNamespaceData, so lists
 * and items built through the base TElXMLNodeList keep the namespace types. The typed indexer
 * casts stored items back to TElXMLNamespaceData.
 */
using System;

namespace SBXMLEX
{
	[XmlCollection("XMLNamespaceList", "XMLNamespace")]
	public class TElXMLNamespaceList : TElXMLNodeList, System.Collections.IList
	{
		public override TElXMLNodeList InternalCreateNodeList()
		{
			TElXMLNodeList Result;
			Result = new TElXMLNamespaceList();
			return Result;
		}
		
		public override TElXMLStrItem InternalCreateItem()
		{
			TElXMLStrItem Result;
			Result = new TElXMLNamespaceData();
			return Result;
		}
		
		public TElXMLNamespaceData GetNamespaces(int Index)
		{
			TElXMLNamespaceData Result = null;
			
			Result = (TElXMLNamespaceData)this.GetItems(Index);
			return Result;
		}
		
		public TElXMLNamespaceList() : base()
		{
		}
		
		public override void Free()
		{
			base.Free();
		}
		
		/// <summary>
		/// Only another namespace list is accepted; any other list type raises an error before the
		/// base class copies anything.
		/// </summary>
		public override void Assign(TElXMLNodeList AObject)
		{
			if (!(AObject is TElXMLNamespaceList))
			{
				TElUtils.RaiseInvalidType();
			}
			base.Assign(AObject);
		}
		
		[System.Runtime.CompilerServices.IndexerName("Namespaces")]
		public TElXMLNamespaceData this[int Index]
		{
			get {
				return this.GetNamespaces(Index); 
			}
		}
	}
}
