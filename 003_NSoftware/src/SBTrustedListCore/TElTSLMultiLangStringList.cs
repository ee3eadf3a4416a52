/*
 * Keeps an ordered collection of language-tagged strings as one node, and the list owns every item
 * in it. Add and Insert create or adopt TElTSLMultiLangString nodes named "String". Delete, Clear,
 * Assign and Destroy free the items they drop, so a caller must not free a node after handing it
 * to the list. Assign rebuilds the contents from deep copies of another list's items. The indexer,
 * exposed as Strings to other .NET languages, checks bounds before returning an item.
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
	public class TElTSLMultiLangStringList : TElTSLNode
	{
		protected internal SBLists.ArrayList FStrings;
		
		/// <summary>
		/// Frees each item, nulls its slot, then empties the list. The loop covers 0 to Count-1
		/// inclusive: with 3 items stop starts at 2, becomes 3, and i visits 0, 1 and 2; with no
		/// items stop is -1 and the body is skipped.
		/// </summary>
		protected internal void ClearStrings()
		{
			int i;
			int stop;

			stop = FStrings.Count - 1;
			i = 0;

			if (i <= stop)
			{
				stop++;
				do
				{
					(FStrings[i] as TElTSLMultiLangString).Free();
					FStrings[i] = null;
					
					i++;
				}
				while (i != stop);
			}
			
			FStrings.Clear();
		}
		
		protected internal int GetCount()
		{
			int result = FStrings.Count;
			return result;
		}
		
		protected internal TElTSLMultiLangString GetString(int Index)
		{
			TElTSLMultiLangString result = null;
			
			// Valid indexes run from 0 to Count-1; any other index, including every index on an
			// empty list, throws instead of returning null.
			if (Index >= 0 && Index < Count)
				result = (FStrings[Index] as TElTSLMultiLangString);
			else
				throw new EElTSLError(741379, "Index out of bounds ({0}).", Index);
			
			return result;
		}
		
		public TElTSLMultiLangStringList() : this("")
		{
		}

		public TElTSLMultiLangStringList(string AXMLName) : base(AXMLName)
		{
			FStrings = new SBLists.ArrayList();
		}

        public override void Destroy()
        {
            object tempObj;

            // The items are freed before the list that holds them, then the list itself;
            // FreeAndNil needs an object reference, hence the temporary.
            ClearStrings();
            tempObj = FStrings;
            SBUtils.__Global.FreeAndNil(ref tempObj);
            FStrings = (SBLists.ArrayList)tempObj;
            base.Destroy();
        }

		public override void Assign(TElTSLNode Source)
		{
			TElTSLMultiLangString str;
			TElTSLMultiLangStringList list;
			int i;
			int cnt;
			
			if (!(Source is TElTSLMultiLangStringList))
				throw new EElTSLError(741381, "Invalid type cast");
			
			base.Assign(Source);
			
			// Old items are freed first, so Assign replaces the contents rather than appending to
			// them.
			ClearStrings();
			
			list = Source as TElTSLMultiLangStringList;
			
			cnt = list.Count - 1;
			i = 0;
			
			if (i <= cnt)
			{
				cnt++;
				
				do
				{
					// Each source item is copied into a new node, so the two lists never share
					// item objects.
					str = new TElTSLMultiLangString();
					str.Assign(list[i]);
					FStrings.Add(str);
					i++;
				}
				while (i != cnt);
			}
		}

		public override void Clear()
		{
			base.Clear();
			ClearStrings();
		}
		
		public override bool IsEmpty()
		{
			bool result = FStrings.Count == 0;
			return result;
		}
		
		public int Add(string Value, string Lang)
		{
			int result;
			// A string added by value gets the element name "String" and no normalization.
			TElTSLMultiLangString str = new TElTSLMultiLangString("String", false);
			str.Value = Value;
			str.Language = Lang;
			
			result = FStrings.Add(str);
			
			return result;
		}

		public int Add(TElTSLMultiLangString Str)
		{
			int result;

			// A null item is not stored, and -1 signals that nothing was added.
			if (Str == null)
			{
				result = -1;
				return result;
			}
			
			// The adopted node is renamed to "String", overwriting its previous element name, and
			// from here on the list owns and frees it.
			Str.FXMLName = "String";
			result = FStrings.Add(Str);
			
			return result;
		}
		
		public void Insert(int Index, string Value, string Lang)
		{
			TElTSLMultiLangString str = new TElTSLMultiLangString("String", false);
			str.Value = Value;
			str.Language = Lang;
			
			// The index goes straight to the underlying list, without the bounds check that Delete
			// applies.
			FStrings.Insert(Index, str);
		}
		
		public void Delete(int Index)
		{
			// The node is freed before its slot is removed; an out-of-range index throws the same
			// error as the indexer.
			if (Index >= 0 && Index < Count)
			{
				((TElTSLMultiLangString)(FStrings[Index])).Free();
				FStrings.RemoveAt(Index);
			}
			else
				throw new EElTSLError(741379, "Index out of bounds ({0}).", Index);
		}
		
		public override void LoadFromXML(TElXMLDOMElement Element, short ATSLVersion)
		{
			throw new EElTSLError(741378, "Not implemented");
		}

		public override TElXMLDOMElement SaveToXML(TElXMLDOMDocument Document, TElXMLCustomFormatter Formatter)
		{
			throw new EElTSLError(741378, "Not implemented");
		}

		public int Count
		{
			get { return GetCount(); }
		}
		
		[System.Runtime.CompilerServices.IndexerName("Strings")]
		public  TElTSLMultiLangString this[int Index]
		{
			get { return GetString(Index); }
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
				return typeof(TElTSLMultiLangStringList);
			}
			
			public object @new()
			{
				return new TElTSLMultiLangStringList();
			}

			public override object @new(string AXMLName)
			{
				return new TElTSLMultiLangStringList(AXMLName);
			}
		}
		
		public override TElTSLNode.MetaClass GetMetaClass()
		{
			return TElTSLMultiLangStringList.MetaClass.Instance;
		}
	}
}
