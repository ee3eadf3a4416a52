using System;
using System.Collections.Generic;
using SBASN1Tree;
using SBBaseClasses;

namespace SBX509Ext
{
	/// <summary>
	/// An ordered list of GeneralName values (the ASN.1 GeneralNames SEQUENCE). It owns its items.
	/// </summary>
	public class TElGeneralNames : TSBDisposableBase
	{
		protected internal List<TElGeneralName> FNames;

		public TElGeneralNames() : base()
		{
			FNames = new List<TElGeneralName>();
		}

		public override void Destroy()
		{
			Clear();
			base.Destroy();
		}

		/// <summary>
		/// Appends an empty name and returns its index; the caller fills it through Names.
		/// </summary>
		public int Add()
		{
			FNames.Add(new TElGeneralName());
			return FNames.Count - 1;
		}

		public void Remove(int Index)
		{
			TElGeneralName Name = FNames[Index];
			FNames.RemoveAt(Index);
			Name.Free();
		}

		public void Clear()
		{
			foreach (TElGeneralName Name in FNames)
				Name.Free();
			FNames.Clear();
		}

		public void Assign(TElGeneralNames Source)
		{
			Clear();
			for (int i = 0; i < Source.Count; i++)
				FNames[Add()].Assign(Source[i]);
		}

		/// <summary>
		/// True when both lists hold equal names in the same order.
		/// </summary>
		public bool Equals(TElGeneralNames Other)
		{
			if (Other == null || Other.Count != Count)
				return false;
			for (int i = 0; i < Count; i++)
				if (!FNames[i].Equals(Other.FNames[i]))
					return false;
			return true;
		}

		/// <summary>
		/// True when at least one name of this list equals a name of Other.
		/// </summary>
		public bool HasCommon(TElGeneralNames Other)
		{
			if (Other == null)
				return false;
			foreach (TElGeneralName Name in FNames)
				foreach (TElGeneralName OtherName in Other.FNames)
					if (Name.Equals(OtherName))
						return true;
			return false;
		}

		/// <summary>
		/// True when an RFC 822 name equals Address, ignoring case.
		/// </summary>
		public bool ContainsEmailAddress(string Address)
		{
			foreach (TElGeneralName Name in FNames)
				if (Name.NameType == TSBGeneralName.gnRFC822Name && string.Equals(Name.RFC822Name, Address, StringComparison.OrdinalIgnoreCase))
					return true;
			return false;
		}

		/// <summary>
		/// Returns the index of the first name of type NameType at or after StartIndex, or -1.
		/// </summary>
		public int FindNameByType(TSBGeneralName NameType, int StartIndex)
		{
			for (int i = Math.Max(StartIndex, 0); i < FNames.Count; i++)
				if (FNames[i].NameType == NameType)
					return i;
			return -1;
		}

		/// <summary>
		/// Reads every field of Tag as one GeneralName. The tag's own type is not checked, as
		/// callers pass both SEQUENCEs and implicitly tagged lists (Implicit set). Returns false,
		/// keeping the names read so far, when a field is not a GeneralName.
		/// </summary>
		public bool LoadFromTag(TElASN1ConstrainedTag Tag, bool Implicit)
		{
			Clear();
			if (Tag == null)
				return false;
			for (int i = 0; i < Tag.Count; i++)
			{
				TElGeneralName Name = new TElGeneralName();
				if (!Name.LoadFromTag(Tag.GetField(i)))
				{
					Name.Free();
					return false;
				}
				FNames.Add(Name);
			}
			return true;
		}

		/// <summary>
		/// Writes the names as a SEQUENCE into Tag (callers retag it for implicit use).
		/// </summary>
		public bool SaveToTag(TElASN1ConstrainedTag Tag)
		{
			bool Result = true;
			Tag.TagId = 0x30;
			foreach (TElGeneralName Name in FNames)
			{
				TElASN1SimpleTag STag = (TElASN1SimpleTag)Tag.GetField(Tag.AddField(false));
				Result = Name.SaveToTag(STag) && Result;
			}
			return Result;
		}

		public TElGeneralName get_Names(int Index)
		{
			return FNames[Index];
		}

		public TElGeneralName this[int Index]
		{
			get { return FNames[Index]; }
		}

		public int Count
		{
			get { return FNames.Count; }
		}
	}
}
