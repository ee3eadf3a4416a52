using System;

namespace SBXMLEX
{
	[AttributeUsage(AttributeTargets.Class)]
	public class XmlCollectionAttribute : Attribute
	{
		public string Name, ItemName;
		public XmlCollectionAttribute(string Name, string ItemName) { this.Name = Name; this.ItemName = ItemName; }
	}

	/// <summary>
	/// Base of the XML components' typed item lists (namespaces, references): the glue's copyable list (sbx200jp)
	/// under the names the component files use. InternalCreateNodeList/InternalCreateItem/Free/Assign are the glue
	/// list's a()/b()/cj()/c(); GetItems reads an item.
	/// </summary>
	public class TElXMLNodeList : sbx200jp
	{
		public TElXMLNodeList() : base()
		{
		}

		public virtual TElXMLNodeList InternalCreateNodeList()
		{
			return (TElXMLNodeList)base.a();
		}

		public virtual TElXMLStrItem InternalCreateItem()
		{
			return (TElXMLStrItem)base.b();
		}

		public override sbx200jp a()
		{
			return InternalCreateNodeList();
		}

		public override sbx200hl b()
		{
			return InternalCreateItem();
		}

		public virtual void Free()
		{
			base.cj();
		}

		public override void cj()
		{
			Free();
		}

		/// <summary>Replaces the items by copies of the source's items.</summary>
		public virtual void Assign(TElXMLNodeList AObject)
		{
			base.c(AObject);
		}

		public override void c(sbx200jp A_0)
		{
			if (A_0 is TElXMLNodeList)
				Assign((TElXMLNodeList)A_0);
			else
				base.c(A_0);
		}

		public Object GetItems(int Index)
		{
			return j(Index);
		}
	}

	/// <summary>Base of the items of a TElXMLNodeList: the glue's copyable object.</summary>
	public class TElXMLStrItem : sbx200hl
	{
	}

	/// <summary>A namespace prefix with its URI.</summary>
	public class TElXMLNamespaceData : TElXMLStrItem
	{
		public string Prefix = "";
		public string URI = "";

		public override sbx200hl i()
		{
			return new TElXMLNamespaceData();
		}

		public override void j(sbx200hl A_0)
		{
			if (!(A_0 is TElXMLNamespaceData))
				sbx200jo.c();
			Prefix = ((TElXMLNamespaceData)A_0).Prefix;
			URI = ((TElXMLNamespaceData)A_0).URI;
		}
	}

	/// <summary>A signature reference of a component: its ID and URI.</summary>
	public class TElXMLReferenceData : TElXMLStrItem
	{
		public string ID = "";
		public string URI = "";

		public override sbx200hl i()
		{
			return new TElXMLReferenceData();
		}

		public override void j(sbx200hl A_0)
		{
			if (!(A_0 is TElXMLReferenceData))
				sbx200jo.c();
			ID = ((TElXMLReferenceData)A_0).ID;
			URI = ((TElXMLReferenceData)A_0).URI;
		}
	}

	/// <summary>Helpers of the SBXMLEX components, on the glue's helpers.</summary>
	public static partial class TElUtils
	{
		/// <summary>Raised by Assign when the source list is of another class.</summary>
		public static void RaiseInvalidType()
		{
			sbx200jo.c();
		}
	}
}
