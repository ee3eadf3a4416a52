/*
 * Keeps an ordered collection of language-tagged URIs, which the list owns, and reads and writes
 * them as child elements named "URI" under one parent element. Add, Insert and LoadFromXML create
 * or adopt TElTSLMultiLangURI nodes. Delete, Clear, Assign and Destroy free the nodes they drop,
 * so a caller must not free a node after handing it to the list. SaveToXML passes this node's TSL
 * version to each item before appending it, so the children are saved for the same version as the
 * parent. The indexer, exposed as URIs, throws on an out-of-range index.
 */
using System;
using SBLists;
using SBUtils;
using SBXMLDefs;
using SBXMLUtils;
using SBXMLCore;
using SBXMLParser;

namespace SBTrustedListCore
{
	public class TElTSLMultiLangURIList : TElTSLNode
	{
		protected internal SBLists.ArrayList FURIs;
		
		/// <summary>
		/// Frees every item and nulls its slot before emptying the list; with 0 items stop starts
		/// at -1 and the loop body is skipped.
		/// </summary>
		protected internal void ClearURIs()
		{
			int i;
			int stop;

			stop = FURIs.Count - 1;
			i = 0;

			if (i <= stop)
			{
				stop++;
				do
				{
					(FURIs[i] as TElTSLMultiLangURI).Free();
					FURIs[i] = null;
					
					i++;
				}
				while (i != stop);
			}
			
			FURIs.Clear();
		}
		
		protected internal int GetCount()
		{
			int result = FURIs.Count;
			return result;
		}
		
		protected internal TElTSLMultiLangURI GetURI(int Index)
		{
			TElTSLMultiLangURI result = null;
			
			// Accepts 0 to Count-1; any other index throws rather than returning null.
			if (Index >= 0 && Index < Count)
				result = (FURIs[Index] as TElTSLMultiLangURI);
			else
				throw new EElTSLError(741379, "Index out of bounds ({0}).", Index);
			
			return result;
		}
		
		public TElTSLMultiLangURIList() : this("")
		{
		}
		
		public TElTSLMultiLangURIList(string AXMLName) : base(AXMLName)
		{
			FURIs = new SBLists.ArrayList();
		}

        public override void Destroy()
        {
            object tempObj;

            // The items are freed first, then the list; the temporary is needed because FreeAndNil
            // takes an object reference.
            ClearURIs();
            tempObj = FURIs;
            SBUtils.__Global.FreeAndNil(ref tempObj);
            FURIs = (SBLists.ArrayList)tempObj;
            base.Destroy();
        }

		public override void Assign(TElTSLNode Source)
		{
			TElTSLMultiLangURI uri;
			TElTSLMultiLangURIList list;
			int i;
			int cnt;
			
			if (!(Source is TElTSLMultiLangURIList))
				throw new EElTSLError(741381, "Invalid type cast");
			
			base.Assign(Source);
			
			// Existing items are freed, so Assign replaces the contents; each source item is then
			// deep-copied into a new node.
			ClearURIs();
			
			list = Source as TElTSLMultiLangURIList;
			
			cnt = list.Count - 1;
			i = 0;
			
			if (i <= cnt)
			{
				cnt++;
				
				do
				{
					uri = new TElTSLMultiLangURI();
					uri.Assign(list[i]);
					FURIs.Add(uri);
					i++;
				}
				while (i != cnt);
			}
		}

		public override void Clear()
		{
			base.Clear();
			ClearURIs();
		}
		
		public override bool IsEmpty()
		{
			bool result = (FURIs.Count == 0);
			return result;
		}
		
		public int Add(string URI, string Lang)
		{
			int result;
			// The default constructor gives the new node the element name "URI".
			TElTSLMultiLangURI uri = new TElTSLMultiLangURI();
			uri.URI = URI;
			uri.Language = Lang;
			
			result = FURIs.Add(uri);
			
			return result;
		}

		public int Add(TElTSLMultiLangURI MultiURI)
		{
			int result;

			// Null is not stored, and -1 is returned instead of an index.
			if (MultiURI == null)
			{
				result = -1;
				return result;
			}
			
			// The adopted node is renamed to "URI" so that it is written as a URI child, and the
			// list now owns it.
			MultiURI.FXMLName = "URI";
			result = FURIs.Add(MultiURI);
			
			return result;
		}
		
		public void Insert(int Index, string URI, string Lang)
		{
			TElTSLMultiLangURI ul = new TElTSLMultiLangURI();
			ul.URI = URI;
			ul.Language = Lang;
			
			// The index is passed directly to the underlying list, without the bounds check that
			// Delete applies.
			FURIs.Insert(Index, ul);
		}
		
		public void Delete(int Index)
		{
			if (Index >= 0 && Index < Count)
			{
				((TElTSLMultiLangURI)(FURIs[Index])).Free();
				FURIs.RemoveAt(Index);
			}
			else
				throw new EElTSLError(741379, "Index out of bounds ({0}).", Index);
		}

		public override void LoadFromXML(TElXMLDOMElement Element, short ATSLVersion)
		{
			TElXMLDOMNode node;
			TElTSLMultiLangURI uri;
			Object tempObj;

			base.LoadFromXML(Element, ATSLVersion);
			
			// Only direct children are walked. Existing items are kept, so loading into a
			// non-empty list appends to it.
			node = Element.FirstChild;
			
			while (node != null)
			{
				// NodeType 1 is the DOM element type. Text, comments and elements with other local
				// names are skipped, and the namespace is not checked.
				if (node.NodeType == 1 && 
					node.LocalName == "URI")
				{
					uri = new TElTSLMultiLangURI();
					
					try
					{
						uri.LoadFromXML(node as TElXMLDOMElement, ATSLVersion);
						FURIs.Add(uri);
					}
					catch
					{
						// An item whose load fails has not been added yet, so it is freed here
						// before the exception propagates; items loaded before it stay in the
						// list.
						tempObj = uri;
						SBUtils.__Global.FreeAndNil(ref tempObj);
						uri = (TElTSLMultiLangURI)tempObj;
						throw;
					}
				}

				node = node.NextSibling;
			}
		}

		public override TElXMLDOMElement SaveToXML(TElXMLDOMDocument Document, TElXMLCustomFormatter Formatter)
		{
			TElXMLDOMElement result;
			TElTSLMultiLangURI uri;
			int i;
			int cnt;
			
			result = base.SaveToXML(Document, Formatter);
			
			cnt = FURIs.Count - 1;
			i = 0;
			
			if (i <= cnt)
			{
				cnt++;
				
				do
				{
					uri = FURIs[i] as TElTSLMultiLangURI;
					// Each item takes the list's version so that it is saved for the same TSL
					// version as this list.
					uri.FTSLVersion = FTSLVersion;
					TElXMLCustomFormatter.AppendElement(Formatter, result, uri, Document);
					i++;
				}
				while (i != cnt);
			}
			
			return result;
		}

		public int Count
		{
			get { return GetCount(); }
		}
		
		[System.Runtime.CompilerServices.IndexerName("URIs")]
		public  TElTSLMultiLangURI this[int Index]
		{
			get { return GetURI(Index); }
		}
		
		public class MetaClass : TElTSLNode.MetaClass
		{
			public static readonly MetaClass Instance;

				
			static MetaClass()
			{
				Instance = new MetaClass();
			}

            protected MetaClass() { }

			public override Type ActualType()
            {
				return typeof(TElTSLMultiLangURIList);
			}
			
			public object @new()
			{
				return new TElTSLMultiLangURIList();
			}

			public override object @new(string AXMLName)
			{
				return new TElTSLMultiLangURIList(AXMLName);
			}
		}
		
		public override TElTSLNode.MetaClass GetMetaClass()
		{
			return TElTSLMultiLangURIList.MetaClass.Instance;
		}
	}
}
