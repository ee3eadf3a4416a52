/*
 * Keeps an ordered list of multi-language strings that this node owns and writes them out as
 * repeated "Name" child elements. Entries come in through Add, Insert, Assign or LoadFromXML.
 * Delete frees a single entry, and ClearNames frees all of them; Clear, Assign and Destroy all
 * call ClearNames. Reads go through Count and the Names indexer, which checks bounds in GetName.
 * LoadFromXML appends to the current entries instead of replacing them, and SaveToXML copies this
 * node's version onto each entry before writing it.
 */
using System;
using System.Collections;

using SBUtils;
using SBStrUtils;
using SBXMLCore;
using SBXMLDefs;
using SBXMLUtils;

namespace SBTrustedListCore
{
  public class TElTSLInternationalNames : TElTSLNode
  {
    /// <summary>
    /// Untyped list whose entries are all read back with "as TElTSLMultiLangString", so anything
    /// else placed here would come back as null.
    /// </summary>
    protected internal SBLists.ArrayList FNames;
    /// <summary>
    /// Each entry is freed and its slot set to null before the list is emptied, so the list keeps
    /// no reference to a freed object. On an empty list the loop body never runs.
    /// </summary>
    protected internal void ClearNames()
    {
      int I;
      I = 0;
      while (I <= (FNames.Count - 1))
      {
        (FNames[I] as TElTSLMultiLangString).Free();
        FNames[I] = null;
        I++;
      }
      FNames.Clear();
    }
    protected internal int GetCount()
    {
      var Result = FNames.Count;
      return Result;
    }

    /// <summary>
    /// Valid indexes are 0 to Count - 1. For example, with Count = 2, Index 2 or -1 throws, and the
    /// index is placed in the message.
    /// </summary>
    protected internal TElTSLMultiLangString GetName(int Index)
    {
      if (Index >= 0 && Index < Count)
      {
        return FNames[Index] as TElTSLMultiLangString;
      }
      else
      {
        throw new EElTSLError(741379, "Index out of bounds ({0}).", Index);
      }
    }

    public TElTSLInternationalNames() : this("") { }

		public new class MetaClass : TElTSLNode.MetaClass
		{
        public static readonly MetaClass Instance;

			protected MetaClass()
			{ }

       static MetaClass()
       {
				  Instance = new MetaClass();
       }

       public override System.Type ActualType()
       {
           return typeof(TElTSLInternationalNames);
       }

       public object @new()
       {
           return new TElTSLInternationalNames();
       }

       public override object @new(string AXMLName)
       {
           return new TElTSLInternationalNames(AXMLName);
       }

		}

    public TElTSLInternationalNames(string AXMLName) : base(AXMLName)
    {
      FNames = new SBLists.ArrayList();
    }

    public override void Destroy()
    {
      ClearNames();
			object _tmp0 = FNames;
      SBUtils.__Global.FreeAndNil(ref _tmp0);
			FNames = (SBLists.ArrayList)_tmp0;
      base.Destroy();
    }

    /// <summary>
    /// After the type check and base.Assign, ClearNames frees the current entries. Each source
    /// entry is then copied into a new TElTSLMultiLangString through its Assign, so the two lists
    /// never share entry objects.
    /// </summary>
    public override void Assign(TElTSLNode Source)
    {
      if (!(Source is TElTSLInternationalNames))
      {
        throw new EElTSLError(741381, "Invalid type cast");
      }
      base.Assign(Source);
      ClearNames();
      {
        TElTSLInternationalNames withBlock = (TElTSLInternationalNames)Source;
        TElTSLMultiLangString TempStr;
        int I;
        I = 0;
        // Reads through the source's indexer, which bounds-checks every access within 0 to Count -
        // 1.
        while (I <= (withBlock.Count - 1))
        {
          TempStr = new TElTSLMultiLangString();
          TempStr.Assign(withBlock[I]);
          FNames.Add(TempStr);
          I++;
        }
      }
    }

    public override void Clear()
    {
      base.Clear();
      ClearNames();
    }

    /// <summary>
    /// Looks only at the entry count; base state does not count.
    /// </summary>
    public override bool IsEmpty()
    {
      bool Result;
      Result = FNames.Count == 0;
      return Result;
    }

    /// <summary>
    /// Builds a new entry with the XML name "Name", sets its value and language, and returns
    /// FNames.Add's result.
    /// </summary>
    public int Add(string Name, string Lang)
    {
      TElTSLMultiLangString TempStr = new TElTSLMultiLangString("Name", true);
      TempStr.Value = Name;
      TempStr.Language = Lang;
      var Result = FNames.Add(TempStr);
      return Result;
    }

    /// <summary>
    /// A null argument returns -1 and changes nothing. Otherwise the list takes over the caller's
    /// object, which Delete or ClearNames will later free, and its XML name is set to "Name" so it
    /// is written like every other entry.
    /// </summary>
    public int Add(TElTSLMultiLangString Str)
    {
      int Result;
      if (Str == null)
      {
        Result = -1;
        return Result;
      }
      else
      {
        Str.FXMLName = "Name";
        Result = FNames.Add(Str);
      }
      return Result;
    }

    /// <summary>
    /// No bounds check here; an out-of-range Index is handled by FNames.Insert.
    /// </summary>
    public void Insert(int Index, string Name, string Lang)
    {
      TElTSLMultiLangString TempStr = new TElTSLMultiLangString("Name", true);
      TempStr.Value = Name;
      TempStr.Language = Lang;
      FNames.Insert(Index, TempStr);
    }

    /// <summary>
    /// The entry is freed before it is removed, so any reference a caller still holds to it points
    /// to a freed object.
    /// </summary>
    public void Delete(int Index)
    {
      if (Index >= 0 && Index < Count)
      {
        (FNames[Index] as TElTSLMultiLangString).Free();
        FNames.RemoveAt(Index);
      }
      else
      {
        throw new EElTSLError(741379, "Index out of bounds ({0}).", Index);
      }
    }

    /// <summary>
    /// Walks the direct children and takes only element nodes whose local name is "Name", without
    /// checking their namespace. New entries are appended after the existing ones. If one entry
    /// fails to load, that entry is freed and the exception is rethrown, and the entries added
    /// before it stay in the list.
    /// </summary>
    public override void LoadFromXML(TElXMLDOMElement Element, short ATSLVersion)
    {
      base.LoadFromXML(Element, ATSLVersion);
      {
        TElXMLDOMNode TempNode = Element.FirstChild;
        while (TempNode != null)
        {
          if (TempNode.NodeType == TElXMLNodeType.ntElement && (TempNode.LocalName == "Name"))
          {
            TElTSLMultiLangString TempStr = new TElTSLMultiLangString("Name", true);
            try
            {
              TempStr.LoadFromXML(TempNode as TElXMLDOMElement, ATSLVersion);
              FNames.Add(TempStr);
            }
            catch
            {
              object _tmp0 = TempStr;
              SBUtils.__Global.FreeAndNil(ref _tmp0);
              TempStr = (TElTSLMultiLangString)_tmp0;
              throw;
            }
          }
          TempNode = TempNode.NextSibling;
        }
      }
    }

    /// <summary>
    /// Every entry is written in list order, each stamped with this node's FTSLVersion; empty
    /// entries are not skipped.
    /// </summary>
    public override TElXMLDOMElement SaveToXML(TElXMLDOMDocument Document, TElXMLCustomFormatter Formatter)
    {
      TElTSLMultiLangString TempStr;
      int I;
      var Result = base.SaveToXML(Document, Formatter);
      {
        I = 0;
        while (I <= (FNames.Count - 1))
        {
          TempStr = FNames[I] as TElTSLMultiLangString;
          TempStr.FTSLVersion = FTSLVersion;
          TElXMLCustomFormatter.AppendElement(Formatter, Result, (TElXMLCustomElement)TempStr, Document);
          I++;
        }
      }
      return Result;
    }

    public int Count
    {
      get
      {
        var Result = GetCount();
        return Result;
      }
    }

    /// <summary>
    /// Read-only indexer published under the name "Names"; each access is bounds-checked through
    /// GetName.
    /// </summary>
    [System.Runtime.CompilerServices.IndexerName("Names")]
    public TElTSLMultiLangString this[int Index]
    {
      get
      {
        var Result = GetName(Index);
        return Result;
      }
    }


    public override TElTSLNode.MetaClass GetMetaClass()
    {
        return TElTSLInternationalNames.MetaClass.Instance;
    }
  }
}
