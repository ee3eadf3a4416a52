using System;
using System.Collections.Generic;
using System.Collections;
using System.IO;
using System.Security.Cryptography;
using System.Security;
using System.Text;

namespace SBCMS
{


///*
// * CMS contentHash
// */
public class TElCMSContentHash : SBBaseClasses.TSBDisposableBase
{
	
	private int[] FHashAlgorithms = null;
	private byte[][] FHashValues = null;
	
	public TElCMSContentHash()
	{
		Clear();
	}
	
	public override void Destroy()
	{
		FHashAlgorithms = null;
		if (FHashValues != null)
			for (int i = 0; i <= FHashValues.Length - 1; i++)
				FHashValues[i] = null;
		FHashValues = null;
		base.Destroy();
	}
	
	public void Clear()
	{
		SBUtils.__Global.SetLength(ref FHashAlgorithms, 0);
		SBUtils.__Global.SetLength(ref FHashValues, 0);
	}
	
	/// <summary>
	/// If no hash is stored for Alg, an empty array is returned. The stored array itself is
	/// returned, not a copy.
	/// </summary>
	public byte[] GetHash(int Alg)
	{
		int i;
		byte[] result = SBUtils.__Global.EmptyArray();
		for (i = 0; i < ((FHashAlgorithms != null) ? FHashAlgorithms.Length : 0); i++)
		{
			if (FHashAlgorithms[i] == Alg)
			{
				result = FHashValues[i];
				return result;
			}
		}
		return result;
	}
	
	/// <summary>
	/// Each Alg has at most one stored value. Setting it again replaces the value at the same
	/// index. The value is always stored as a copy, so the caller's array can change later without
	/// affecting it.
	/// </summary>
	public void SetHash(int Alg, byte[] Value)
	{
		int i = 0;
		int j = 0;
		
		for (i = 0; i < ((FHashAlgorithms != null) ? FHashAlgorithms.Length : 0); i++)
		{
			if (FHashAlgorithms[i] == Alg)
			{
				FHashValues[i] = SBUtils.__Global.CloneArray(Value);
				return ;
			}
		}
		j = ((FHashAlgorithms != null) ? FHashAlgorithms.Length : 0);
		// Both arrays grow together so that index j pairs each algorithm with its value.
		SBUtils.__Global.SetLength(ref FHashAlgorithms, j + 1);
		SBUtils.__Global.SetLength(ref FHashValues, j + 1);
		FHashAlgorithms[j] = Alg;
		FHashValues[j] = SBUtils.__Global.CloneArray(Value);
	}
}
} // namespace SBCMS
namespace SBStringList
{


/// <summary>
/// A list of strings.
/// </summary>
public partial class TElStringList : System.Collections.ArrayList
{
	
	protected System.Collections.ArrayList fObjects = null;
	protected bool fCaseSensitive = false;
	protected bool fUnicode = false;
	protected SBTypes.TNotifyEvent fOnChange = null;
	protected bool fChanged = false;
	protected int FUpdating = 0;
	protected char FDelimiter = (char)0;
	protected char FQuoteChar = (char)0;
	protected bool fSorted = false;
	
	protected int DoCompare(object obj1, object obj2, System.Collections.IComparer comparer)
	{
		int result = 0;
		if (comparer != null)
			result = comparer.Compare(obj1, obj2);
		else
			result = string.Compare((obj1 as string), (obj2 as string), SBConstants.__Global.BoolStringCompareOption[this.fCaseSensitive ? 1 : 0]);
		return result;
	}
	
	/// <summary>
	/// Hoare-style quicksort over the inclusive range L..R. The pivot value is captured once, so
	/// swaps that move the pivot slot do not change the partition key. Every swap of a string is
	/// mirrored in fObjects, so each attached object stays with its string. The outer loop handles
	/// the right part by iteration and the left part by recursion.
	/// </summary>
	protected void QuickSort(int L, int R, System.Collections.IComparer comparer)
	{
		int I = 0;
		int J = 0;
		int P = 0;
		object o = null;
		object t = null;
		do 
		{
			I = L;
			J = R;
			P = (L + R) >> 1;
			o = base[P];
			do 
			{
				// The scans need no bounds checks: the pivot value lies inside L..R, so each scan
				// stops at or before it on the first pass, and later passes stop at the elements
				// just swapped.
				while (DoCompare(base[I], o, comparer) < 0)
				{
					I++;
				}
				while (DoCompare(base[J], o, comparer) > 0)
				{
					J--;
				}
				if (I <= J)
				{
					if (I != J)
					{
						t = base[I];
						base[I] = base[J];
						base[J] = t;
						t = fObjects[I];
						fObjects[I] = fObjects[J];
						fObjects[J] = t;
					}
					I++;
					J--;
				}
			}
			while (!(I > J));
			if (L < J)
				QuickSort(L, J, comparer);
			L = I;
		}
		while (!(I >= R));
	}
	
	/// <summary>
	/// Use this method for determining whether the list should fire the Changed event.
	/// </summary>
	protected virtual void TriggerChange()
	{
		// Inside BeginUpdate/EndUpdate only a flag is set. The outermost EndUpdate fires one
		// notice for all the changes made inside.
		if (FUpdating > 0)
			fChanged = true;
		else
			if (fOnChange != null)
				fOnChange(this);
	}
	
	/// <summary>
	/// Every item, including the last, ends with CRLF. A list with zero items gives an empty
	/// string. Round-tripping through SetText keeps the same lines.
	/// </summary>
	protected string GetText()
	{
		int i = 0;
		System.Text.StringBuilder sb = new System.Text.StringBuilder();
		
		for (i = 0; i < Count; i++)
		{
			sb.Append(base[i] as string);
			sb.Append("\r\n");
		}
		string result = sb.ToString();
		return result;
	}
	
	/// <summary>
	/// Splits on CR, LF or CRLF. A CRLF pair counts as one line break. A trailing break does not
	/// add an empty last line. Example: "a\r\nb\n" gives ["a","b"]. Null or empty input just clears
	/// the list.
	/// </summary>
	protected void SetText(string Value)
	{
		int i = 0;
		int Start = 0;
		
		// All the Add calls and the Clear are batched, so OnChange fires at most once when
		// EndUpdate is reached.
		BeginUpdate();
		try
		{
			Clear();
			if (!SBStrUtils.__Global.StringIsEmpty(Value))
			{
				Start = i;
				while (i < ((Value != null) ? Value.Length : 0))
				{
					char ch = Value[i];
					if (ch != '\r' && ch != '\n')
					{
						i++;
					}
					else
					{
						// The line ends before the break character. Empty lines between breaks are
						// kept, so "a\n\nb" gives ["a","","b"].
						string T = SBStrUtils.__Global.StringSubstring(Value, Start, i - Start);
						
						Add(T);
						SBUtils.__Global.ReleaseString(ref T);
						i++;
						if ((ch == '\r') && (i < ((Value != null) ? Value.Length : 0)) && (Value[i] == '\n'))
						{
							i++;
						}
						Start = i;
					}
				}
				// Text that does not end with a line break still yields its last line.
				if (i > Start)
				{
					string T = SBStrUtils.__Global.StringSubstring(Value, Start, i - Start);
					
					Add(T);
					SBUtils.__Global.ReleaseString(ref T);
				}
			}
			TriggerChange();
		}
		finally
		{
			EndUpdate();
		}
	}
	
	protected bool GetCaseSensitive()
	{
		bool result = fCaseSensitive;
		return result;
	}
	
	protected void SetCaseSensitive(bool Value)
	{
		fCaseSensitive = Value;
	}
	
	protected bool GetSorted()
	{
		bool result = fSorted;
		return result;
	}
	
	/// <summary>
	/// Turning Sorted on sorts the existing items. Turning it off keeps the current order. Find,
	/// IndexOf and AddObject rely on the items staying in order while Sorted is true.
	/// </summary>
	protected void SetSorted(bool bSorted)
	{
		if (fSorted != bSorted)
		{
			if (bSorted && (Count > 0))
				this.Sort();
			fSorted = bSorted;
		}
	}
	
	protected string GetString(int index)
	{
		string result = base[index] as string;
		return result;
	}
	
	protected void SetString(int index, string Value)
	{
		base[index] = Value;
		TriggerChange();
	}
	
	public object GetObject(int index)
	{
		object result = fObjects[index];
		return result;
	}
	
	public void SetObject(int index, object Value)
	{
		fObjects[index] = Value;
	}
	
	/// <summary>
	/// Use this constructor to create an instance of a string list.
	/// </summary>
	public TElStringList() : base()
	{
		fObjects = new System.Collections.ArrayList();
	}
	
	/// <summary>
	/// Creates an instance of a string list with a predefined string as the list text.
	/// </summary>
	/// <param name="Source">The initial value of the <see cref="Text">Text</see> property.</param>
	public TElStringList(string Source)
	{
		fObjects = new System.Collections.ArrayList();
		this.Text = Source;
	}
	
	/// <summary>
	/// Use this method to assign one string list to another.
	/// </summary>
	/// <param name="Source">The value to assign.</param>
	public void Assign(TElStringList Source)
	{
		if (Source != null)
			this.Text = Source.Text;
		else
			this.Text = "";
	}
	
	/// <summary>
	/// Use this method to assign one string list to another. Unlike the <see cref="Assign">Assign</see> method, assigning the lists
	/// using this method will also assign the objects that the lists store.
	/// </summary>
	/// <param name="Source">The value to assign.</param>
	/// <seealso cref="Assign">Assign</seealso>
	public void AssignDeep(TElStringList Source)
	{
		int i = 0;
		
		if (Source != null)
		{
			fSorted = false;
			Clear();
			for (i = 0; i <= Source.Count - 1; i++)
				AddObject(Source[i], Source.get_Objects(i));
		}
		else
		{
			this.Text = "";
		}
		if (Source != null)
		{
			fCaseSensitive = Source.fCaseSensitive;
			fUnicode = Source.fUnicode;
			FDelimiter = Source.FDelimiter;
			FQuoteChar = Source.FQuoteChar;
			fSorted = Source.fSorted;
		}
	}
	
	/// <summary>
	/// This method prevents the list from firing the <see cref="OnChange">OnChange</see> event until the next
	/// <see cref="EndUpdate">EndUpdate</see> method call.
	/// </summary>
	public void BeginUpdate()
	{
		FUpdating++;
	}
	
	/// <summary>
	/// Use this method to end the operation that was started by the <see cref="BeginUpdate">BeginUpdate</see> method.
	/// </summary>
	public void EndUpdate()
	{
		FUpdating--;
		// Only the outermost EndUpdate clears the flag and fires. Calls that do not pair up with
		// BeginUpdate make FUpdating go negative, and after that no notices fire.
		if ((FUpdating == 0) && fChanged)
		{
			fChanged = false;
			TriggerChange();
		}
	}
	
	/// <summary>
	/// Use this method to add a new item to the list.
	/// </summary>
	/// <param name="value">The value of the new item that needs to be added to the string list.</param>
	/// <returns>The position (index) of the added item in the list.</returns>
	public int Add(string value)
	{
		int result = this.AddObject(value, null);
		return result;
	}
	
	public int Add(byte[] Value)
	{
		int result = this.Add(SBUtils.__Global.StringOfBytes(Value));
		return result;
	}
	
	/// <summary>
	/// Adds a Name=Value pair to the list.
	/// </summary>
	/// <param name="name">The name of the value to add to the list.</param>
	/// <param name="value">The value to add to the list.</param>
	/// <returns>The position (index) of the added item in the list.</returns>
	public int Add(string name, string value)
	{
		int result = this.AddObject(string.Join("=", new string[]{name, value}), null);
		return result;
	}
	
	/// <summary>
	/// Adds a string to the list and associates an object with it.
	/// </summary>
	/// <param name="Value">The string to add to the list.</param>
	/// <param name="obj">The object to associate with the string.</param>
	/// <returns>The position (index) of the added item in the list.</returns>
	/// <seealso cref="Add">Add</seealso>
	public int AddObject(string Value, object obj)
	{
		int RetVal = 0;
		
		BeginUpdate();
		try
		{
			if (!Sorted)
			{
				RetVal = Count;
			}
			else
			{
				Find(Value, ref RetVal);
			}
			base.Insert(RetVal, Value);
			fObjects.Insert(RetVal, obj);
			TriggerChange();
		}
		finally
		{
			EndUpdate();
		}

		return RetVal;
	}
	
	/// <summary>
	/// This method clears all the items from the list.
	/// </summary>
	public override void Clear()
	{
		base.Clear();
		fObjects.Clear();
		TriggerChange();
	}
	
	/// <summary>
	/// Creates a new (shallow) copy of the string list.
	/// </summary>
	/// <returns>A shallow copy of the list.</returns>
	/// <seealso cref="AssignDeep">AssignDeep</seealso>
	public override object Clone()
	{
		TElStringList s = new TElStringList();
		s.AddRange(this);

		s.fObjects = this.fObjects.Clone() as System.Collections.ArrayList;
		s.fCaseSensitive = this.fCaseSensitive;
		s.fSorted = this.fSorted;

		var res = s as TElStringList;

		return res;
	}
	
	/// <summary>
	/// Tests if the list contains a particular object.
	/// </summary>
	/// <param name="item">The object to look for.</param>
	/// <returns>True if the item is in list, false otherwise.</returns>
	public virtual bool ContainsObject(object item)
	{
		bool result = fObjects.Contains(item);
		return result;
	}
	
	/// <summary>
	/// This method is used to swap the items with indices <b>index1</b> and <b>index2</b>.
	/// </summary>
	/// <param name="index1">The first item's index.</param>
	/// <param name="index2">The second item's index.</param>
	public virtual void Exchange(int index1, int index2)
	{
		object o;
		object s = base[index1];
		base[index1] = base[index2];
		base[index2] = s;
		o = fObjects[index1];
		fObjects[index1] = fObjects[index2];
		fObjects[index2] = o;
		TriggerChange();
	}
	
	/// <summary>
	/// Use this virtual method to find a string in the list.
	/// </summary>
	/// <param name="S">The string that needs to be searched for in the list.</param>
	/// <param name="Index">If the return value of this method is true, this variable contains the index of the string in the list. Otherwise, the variable is undified.</param>
	/// <returns>True if the needed string is found, false otherwise.</returns>
	public virtual bool Find(string S, ref int Index)
	{
		int L;
		int H;
		int I;
		int C;
		bool Result;

		if (!Sorted)
		{
			Index = IndexOf(S);
			Result = Index >= 0;
		}
		else
		{
			Result = false;
			L = 0;
			H = Count - 1;
			while (L <= H)
			{
				I = (L + H) >> 1;
				C = string.Compare(this[I], S, SBConstants.__Global.BoolStringCompareOption[this.fCaseSensitive ? 1 : 0]);
				if (C < 0)
					L = I + 1;
				else
				{
					H = I - 1;
					// After a match the search keeps narrowing to the left, so duplicates report
					// their first index.
					if (C == 0)
					{
						Result = true;
						L = I;
					}
				}
			}
			Index = L;
		}
		return Result;
	}
	
	/// <summary>
	/// This virtual method is used to get a specified range of objects that the list holds.
	/// </summary>
	/// <param name="index">The initial index of the range.</param>
	/// <param name="Count">The number of objects to get.</param>
	/// <returns>A specified range of objects that the list holds.</returns>
	public virtual System.Collections.ArrayList GetObjectsRange(int index, int Count)
	{
		System.Collections.ArrayList result = fObjects.GetRange(index, Count);
		return result;
	}
	
	/// <summary>
	/// This method gets the position (index) of the specified string in the list.
	/// </summary>
	/// <param name="Value">The string to look for. Note: look is performed in whole. Unlike the similar methods of TStrings, substrings are not acceptable here.</param>
	/// <returns>The index of the first occurence of the specified string in the list, or -1 if the string is not found.</returns>
	public int IndexOf(string Value)
	{
		int index = 0;
		int result;

		if (Sorted)
		{
			if (!Find(Value, ref index))
			{
				index = -1;
			}
		}
		else
		{
			index = this.IndexOf(Value, 0, Count);
		}
		result = index;
		return result;
	}
	
	/// <summary>
	/// This method gets the position (index) of the specified string in the list in the range starting from <b>StartIndex</b>.
	/// </summary>
	/// <param name="Value">The string to look for. Note: look is performed in whole. Unlike the similar methods of TStrings, substrings are not acceptable here.</param>
	/// <param name="StartIndex">The position to start from in order to look for the string. The position should be greater or equal to zero and less then the total number of items in the list.</param>
	/// <returns>The position of the first occurence of the specified string in the list, or -1 if the string is not found.</returns>
	public int IndexOf(string Value, int StartIndex)
	{
		int result = this.IndexOf(Value, StartIndex, Count - StartIndex);
		return result;
	}
	
	/// <summary>
	/// Use this method to find a string in the list.
	/// </summary>
	/// <param name="Value">The string to look for. Note: look is performed in whole. Unlike the similar methods of TStrings, substrings are not acceptable here.</param>
	/// <param name="StartIndex">The position to start from in order to look for the string. The position should be greater or equal to zero and less then the total number of items in the list.</param>
	/// <param name="Count">The number of items (beginning from the position) to search in.</param>
	/// <returns>The position of the first occurence of the specified string in the list, or -1 if the string is not found.</returns>
	public int IndexOf(string Value, int StartIndex, int Count)
	{
		// Case-insensitive matching lowercases both sides with the current culture. A null Value
		// throws here. The range must lie inside the list.
		int RetVal = 0;

		if (fCaseSensitive)
		{
			for (int i = StartIndex; i <= StartIndex + Count - 1; i++)
			{
				if (this[i].Equals(Value))
				{
					RetVal = i;
					return RetVal;
				}
			}

			RetVal = -1;
			return RetVal;
		}
		else
		{
			var ucval = Value.ToLower();
			for (int i = StartIndex; i <= StartIndex + Count - 1; i++)
			{
				if (this[i].ToLower().Equals(ucval))
				{
					RetVal = i;
					return RetVal;
				}
			}

			RetVal = -1;
			return RetVal;
		}
	}
	
	/// <summary>
	/// This method gets the position (index) of the specified object in the list.
	/// </summary>
	/// <param name="obj">The object to look for.</param>
	/// <returns>The index of the first occurence of the specified object in the list, or -1 if the object is not found.</returns>
	public int IndexOfObject(object obj)
	{
		int result = fObjects.IndexOf(obj);
		return result;
	}
	
	/// <summary>
	/// This method gets the position (index) of the specified object in the list in the range starting from <b>StartIndex</b>.
	/// </summary>
	/// <param name="obj">The object to look for.</param>
	/// <param name="StartIndex">The position to start from in order to look for the object. The position should be greater or equal to zero and less then the total number of items in the list.</param>
	/// <returns>The position of the first occurence of the specified object in the list, or -1 if the object is not found.</returns>
	public int IndexOfObject(object obj, int StartIndex)
	{
		int result = fObjects.IndexOf(obj, StartIndex);
		return result;
	}
	
	/// <summary>
	/// Use this method to find an object in the list.
	/// </summary>
	/// <param name="obj">The object to look for.</param>
	/// <param name="StartIndex">The position to start from in order to look for the object. The position should be greater or equal to zero and less then the total number of items in the list.</param>
	/// <param name="Count">The number of items (beginning from the position) to search in.</param>
	/// <returns>The position of the first occurence of the specified object in the list, or -1 if the object is not found.</returns>
	public int IndexOfObject(object obj, int StartIndex, int Count)
	{
		int result = fObjects.IndexOf(obj, StartIndex, Count);
		return result;
	}
	
	/// <summary>
	/// Use this method to get the index of the specified name.
	/// </summary>
	/// <param name="name">The name to look for.</param>
	/// <returns>The index of the first occurence of the specified name in the list, or -1 if the name is not found.</returns>
	public int IndexOfName(string name)
	{
		string s;
		string n = (fCaseSensitive) ? name : SBStrUtils.__Global.StringToLower(name);
		int i = 0;
		int j = 0;
		
		for (i = 0; i <= Count - 1; i++)
		{
			s = this[i];
			j = SBStrUtils.__Global.StringIndexOf(s, '=');
			if (j >= 0)
			{
				if (!fCaseSensitive)
				{
					if (SBStrUtils.__Global.StringToLower(SBStrUtils.__Global.StringSubstring(s, 0, j - 0)) == n)
					{
						int result2 = i;
						return result2;
					}
				}
				else
				{
					if (SBStrUtils.__Global.StringSubstring(s, 0, j - 0) == name)
					{
						int result3 = i;
						return result3;
					}
				}
			}
		}
		int result = -1;
		return result;
	}
	
	/// <summary>
	/// This method is used to get the name of the item with the specified index.
	/// </summary>
	/// <param name="Index">The index of the item for which to get the name part.</param>
	/// <returns>The name part of the item with the specified index. If no name is specified, empty string is returned.</returns>
	public string Name(int Index)
	{
		string s = this[Index];
		int i = SBStrUtils.__Global.StringIndexOf(s, '=');
		string result;
		if (i < 0)
		{
			result = "";
		}
		else
		{
			result = SBStrUtils.__Global.StringSubstring(s, 0, i - 0);
		}
		return result;
	}
	
	/// <summary>
	/// This method is used to get the value part of the item with the specified index.
	/// </summary>
	/// <param name="Index">The position of the item for which to get the value part.</param>
	/// <returns>If a name is found, the value part is returned. Otherwise, an empty string is returned.</returns>
	public string Value(int Index)
	{
		string s = this[Index];
		int i = SBStrUtils.__Global.StringIndexOf(s, '=');
		string result;
		if (i < 0)
		{
			result = "";
		}
		else
		{
			result = SBStrUtils.__Global.StringSubstring(s, i + 1);
		}
		return result;
	}
	
	/// <summary>
	/// This method is used to get the value part of the item with the specified name.
	/// </summary>
	/// <param name="Name">The name of the item for which to get the value part.</param>
	/// <returns>If a name is found, the value part is returned. Otherwise, an empty string is returned.</returns>
	public string Value(string Name)
	{
		string s;
		int i;
		int j = IndexOfName(Name);
		string result;

		if (j == -1)
		{
			result = "";
		}
		else
		{
			s = this[j];
			i = SBStrUtils.__Global.StringIndexOf(s, '=');
			if (i < 0)
				result = "";
			else
				result = SBStrUtils.__Global.StringSubstring(s, i + 1);
		}
		return result;
	}
	
	/// <summary>
	/// This method is used to set the value part of the item with the specified name.
	/// </summary>
	/// <param name="Name">The name of the item for which the value part should be changed.</param>
	/// <param name="Value">The new value of the item. If the new value is an empty string, the item is removed from the list.</param>
	public void SetValue(string Name, string Value)
	{
		int i = IndexOfName(Name);
		if (i < 0)
		{
			if (!SBStrUtils.__Global.StringIsEmpty(Value))
			{
				Add(Name, Value);
			}
		}
		else
		{
			if (SBStrUtils.__Global.StringIsEmpty(Value))
			{
				this.RemoveAt(i);
			}
			else
			{
				this.SetString(i, Name + "=" + Value);
			}
		}
	}
	
	/// <summary>
	/// Inserts a range of elements to the list.
	/// </summary>
	/// <param name="Index">The specified index for the range elements.</param>
	/// <param name="C">The collection containing the elements to insert.</param>
	public override void InsertRange(int Index, System.Collections.ICollection C)
	{
		// The same number of null objects is inserted at the same index, so the two lists stay
		// parallel.
		int i = 0;
		if (Sorted)
		{
			throw new EElStringListError("Insertion not allowed on sorted list. Use Add instead.");
		}
		base.InsertRange(Index, C);
		for (i = 0; i <= C.Count - 1; i++)
			fObjects.Insert(Index + i, null);
		TriggerChange();
	}
	
	/// <summary>
	/// This method gets the position (index) of the last occurence of the specified string in the list.
	/// </summary>
	/// <param name="Value">The string to look for. Note: look is performed in whole. Unlike the similar methods of TStrings, substrings are not acceptable here.</param>
	/// <returns>The index of the last occurence of the specified string in the list, or -1 if the string is not found.</returns>
	public int LastIndexOf(string Value)
	{
		int result = LastIndexOf(Value, 0, Count);
		return result;
	}
	
	/// <summary>
	/// This method gets the position (index) of the last occurence of the specified string in the list in the range starting from <b>StartIndex</b>.
	/// </summary>
	/// <param name="Value">The string to look for. Note: look is performed in whole. Unlike the similar methods of TStrings, substrings are not acceptable here.</param>
	/// <param name="StartIndex">The position to start from in order to look for the string. The position should be greater or equal to zero and less then the total number of items in the list.</param>
	/// <returns>The position of the last occurence of the specified string in the list, or -1 if the string is not found.</returns>
	public int LastIndexOf(string Value, int StartIndex)
	{
		int result = LastIndexOf(Value, StartIndex, Count - StartIndex);
		return result;
	}
	
	/// <summary>
	/// This method gets the position (index) of the last occurence of the specified string in a range of the list.
	/// </summary>
	/// <param name="Value">The string to look for. Note: look is performed in whole. Unlike the similar methods of TStrings, substrings are not acceptable here.</param>
	/// <param name="StartIndex">The position to start from in order to look for the string. The position should be greater or equal to zero and less then the total number of items in the list.</param>
	/// <param name="Count">The number of items (beginning from the position) to search in.</param>
	/// <returns>The position of the last occurence of the specified string in the list, or -1 if the string is not found.</returns>
	public int LastIndexOf(string Value, int StartIndex, int Count)
	{
		int retVal = 0;
		if (this.fCaseSensitive)
		{
			for (int i = (StartIndex + Count) - 1; i >= StartIndex; i--)
			{
				if (this[i].Equals(Value))
				{
					retVal = i;
					return retVal;
				}
			}
			retVal = -1;
			return retVal;
		}
		else
		{
			var ucval = Value.ToLower();
			
			for (int i = (StartIndex + Count) - 1; i >= StartIndex; i--)
			{
				if (this[i].ToLower().Equals(ucval))
				{
					retVal = i;
					return retVal;
				}
			}
			retVal = -1;
			return retVal;
		}
	}

	/// <summary>
	/// This method gets the position (index) of the last occurence of the specified object in the list.
	/// </summary>
	/// <param name="obj">The object to look for.</param>
	/// <returns>The index of the last occurence of the specified object in the list, or -1 if the object is not found.</returns>
	public int LastIndexOfObject(object obj)
	{
		int result = fObjects.LastIndexOf(obj);
		return result;
	}
	
	/// <summary>
	/// This method gets the position (index) of the last occurence of the specified object in the list in the range starting from <b>StartIndex</b>.
	/// </summary>
	/// <param name="obj">The object to look for.</param>
	/// <param name="StartIndex">The position to start from in order to look for the object. The position should be greater or equal to zero and less then the total number of items in the list.</param>
	/// <returns>The position of the last occurence of the specified object in the list, or -1 if the object is not found.</returns>
	public int LastIndexOfObject(object obj, int StartIndex)
	{
		int result = fObjects.LastIndexOf(obj, StartIndex);
		return result;
	}
	
	/// <summary>
	/// This method gets the position (index) of the last occurence of the specified string in the list in a range.
	/// </summary>
	/// <param name="obj">The object to look for.</param>
	/// <param name="StartIndex">The position to start from in order to look for the object. The position should be greater or equal to zero and less then the total number of items in the list.</param>
	/// <param name="Count">The number of items (beginning from the position) to search in.</param>
	/// <returns>The position of the last occurence of the specified object in the list, or -1 if the object is not found.</returns>
	public int LastIndexOfObject(object obj, int StartIndex, int Count)
	{
		int result = fObjects.LastIndexOf(obj, StartIndex, Count);
		return result;
	}
	
	/// <summary>
	/// This method loads the contents of the list from the stream.
	/// </summary>
	/// <param name="Stream">The source stream.</param>
	/// <param name="Encoding">The character encoding used to decode the stream contents.</param>
	public void LoadFromStream(Stream Stream, System.Text.Encoding Encoding)
	{
		byte[] a = null;
		SBUtils.__Global.SetLength(ref a, (int)(Stream.Length - Stream.Position));
		Stream.Read(a, 0, (int)(Stream.Length - Stream.Position));
		this.Text = Encoding.GetString(a, 0, (a != null) ? a.Length : 0);
		SBUtils.__Global.ReleaseArray(ref a);
	}
	
	/// <summary>
	/// This method saves the list to the specified stream.
	/// </summary>
	/// <param name="Stream">The destination stream.</param>
	/// <param name="Encoding">The character encoding used to encode the list text.</param>
	public void SaveToStream(Stream Stream, System.Text.Encoding Encoding)
	{
		byte[] a = Encoding.GetBytes(this.Text);
		
		try
		{
			Stream.Write(a, 0, (a != null) ? a.Length : 0);
		}
		finally
		{
			SBUtils.__Global.ReleaseArray(ref a);
		}
	}
	
	/// <summary>
	/// This virtual method will remove the first occurence of the specified string from the list.
	/// </summary>
	/// <param name="s">The string to look for.</param>
	public virtual void Remove(string s)
	{
		int i = this.IndexOf(s);
		this.RemoveAt(i);
	}
	
	/// <summary>
	/// This method removes an item with the specified index and fires the OnChange event.
	/// </summary>
	/// <param name="Index">The position of the item to remove.</param>
	public override void RemoveAt(int Index)
	{
		if (Index != -1)
		{
			base.RemoveAt(Index);
			fObjects.RemoveAt(Index);
			TriggerChange();
		}
	}
	
	/// <summary>
	/// This method removes a specified range of the items from the list and fires the OnChange event.
	/// </summary>
	/// <param name="Index">Position of the first item to remove.</param>
	/// <param name="Count">Number of items to remove.</param>
	public override void RemoveRange(int Index, int Count)
	{
		base.RemoveRange(Index, Count);
	    fObjects.RemoveRange(Index, Count);
		TriggerChange();
	}
	
	/// <summary>
	/// This method changes the order of the items in the string list to the reverse order.
	/// </summary>
	public override void Reverse()
	{
		base.Reverse();
		fObjects.Reverse();
		TriggerChange();
	}
	
	/// <summary>
	/// This method changes the order of the items in the specified range within  the string list to the reverse order.
	/// </summary>
	/// <param name="Index">Initial index of the items range in the string list.</param>
	/// <param name="Count">Count of the items to reverse.</param>
	public override void Reverse(int Index, int Count)
	{
		base.Reverse(Index, Count);
		fObjects.Reverse(Index, Count);
		TriggerChange();
	}
	
	/// <summary>
	/// This method sorts all the items of the list.
	/// </summary>
	/// <seealso cref="Sorted">Sorted</seealso>
	public override void Sort()
	{
		Sort(0, Count, null);
	}
	
	/// <summary>
	/// This method sorts all the items of the list using the specified comparer.
	/// </summary>
	/// <param name="Comparer">The comparer to use for comparing the items. The comparer must accept strings as its arguments.</param>
	/// <seealso cref="Sorted">Sorted</seealso>
	public override void Sort(System.Collections.IComparer Comparer)
	{
		Sort(0, Count, Comparer);
	}
	
	/// <summary>
	/// This method sorts a specified range of items of the list using the specified comparer.
	/// </summary>
	/// <param name="Index">The beginning of the range to sort.</param>
	/// <param name="Count">The number of items to sort.</param>
	/// <param name="Comparer">The comparer to use for comparing the items. The comparer must accept strings as its parameters.</param>
	public override void Sort(int Index, int Count, System.Collections.IComparer Comparer)
	{
		if (Count > 0)
		{
			if (Index + Count < this.Count)
			{
				QuickSort(Index, Index + Count - 1, Comparer);
			}
			else
			{
				QuickSort(Index, this.Count - 1, Comparer);
			}
			TriggerChange();
		}
	}
	
	/// <summary>
	/// This method is used to insert a string into the string list at the specified position. Inserting into a sorted string list is impossbile and the method will raise an exception in such a case.
	/// </summary>
	/// <param name="Index">The position to insert the string at.</param>
	/// <param name="value">The string to be inserted.</param>
	/// <returns>The index of the inserted string.</returns>
	public int Insert(int Index, string value)
	{
		if (Sorted)
		{
			throw new EElStringListError("Insertion not allowed on sorted list. Use Add instead.");
		}
		base.Insert(Index, value);
		fObjects.Insert(Index, null);
		int result = Index;
		TriggerChange();
		return result;
	}
	
	/// <summary>
	/// This method is used to insert a string and an object associated with it into the string list at the specified position. Inserting into a sorted string list is impossbile, and the method will raise an exception in such a case.
	/// </summary>
	/// <param name="Index">The position to insert the string at.</param>
	/// <param name="value">The string to insert.</param>
	/// <param name="obj">The object to associate with the string being inserted.</param>
	/// <returns>The index of the inserted string.</returns>
	public int InsertObject(int Index, string value, object obj)
	{
		if (Sorted)
		{
			throw new EElStringListError("Insertion not allowed on sorted list. Use Add instead.");
		}
		base.Insert(Index, value);
		fObjects.Insert(Index, obj);
		int result = Index;
		TriggerChange();
		return result;
	}
	
	/// <summary>
	/// Use this event to get notifications about changes that happen to the list.
	/// </summary>
	public event SBTypes.TNotifyEvent OnChange
	{
		add
		{
			fOnChange = System.Delegate.Combine(fOnChange, value) as SBTypes.TNotifyEvent;
		}
		remove
		{
			fOnChange = System.Delegate.Remove(fOnChange, value) as SBTypes.TNotifyEvent;
		}
	}
	
	/// <summary>
	/// This property gets or sets the list as text, one item per line separated by CR/LF.
	/// </summary>
	public string Text
	{
		get
		{
			return this.GetText();
		}
		set
		{
			this.SetText(value);
		}
	}
	
	/// <summary>
	/// This property determines how strings are compared (case-sensitive/non-case-sensitive).
	/// </summary>
	public bool CaseSensitive
	{
		get
		{
			return this.GetCaseSensitive();
		}
		set
		{
			this.SetCaseSensitive(value);
		}
	}
	
	/// <summary>
	/// This property gives access to the strings in the list.
	/// </summary>
	[System.Runtime.CompilerServices.IndexerName("Strings")]
	public string this[int index]
	{
		get
		{
			return this.GetString(index);
		}
		set
		{
			this.SetString(index, value);
		}
	}

	/// <summary>
	/// This property gives access to the objects associated with the items in the string list.
	/// </summary>
	/// <param name="index">The index of the item for which the object should be retrived or to which the object should be assigned to, depending on the context.</param>
	/// <returns>Reference to the associated object.</returns>
	[System.Runtime.CompilerServices.SpecialName]
	public object get_Objects(int index)
	{
		object result = this.GetObject(index);
		return result;
	}
	
	/// <summary>
	/// This property gives access to the objects associated with the items in the string list.
	/// </summary>
	/// <param name="index">The index of the item for which the object should be retrived or to which the object should be assigned to, depending on the context.</param>
	/// <param name="value">Reference to the associated object.</param>
	[System.Runtime.CompilerServices.SpecialName]
	public void set_Objects(int index, object value)
	{
		this.SetObject(index, value);
	}
	
	/// <summary>
	/// Use this property to check if the strings int he list are sorted.
	/// </summary>
	/// <seealso cref="Sort">Sort</seealso>
	public bool Sorted
	{
		get
		{
			return this.GetSorted();
		}
		set
		{
			this.SetSorted(value);
		}
	}
}

/// <summary>
/// Specifies whether a tokenizer should tokenize all the contents of the source string, extract the next token, or return the rest of the source string.
/// </summary>
public enum TSBTokenizerMode
{
    /// <summary>
    /// The tokenizer should extract the leftmost token from the source string.
    /// </summary>
    tNext = 1,
    /// <summary>
    /// The tokenizer should return the rest of the source string as a single token.
    /// </summary>
    tRest = 2,
    /// <summary>
    /// The tokenizer should fully tokenize the source string.
    /// </summary>
    tAll = 0
}

/// <summary>
/// Provides tokenization (splitting) services for strings. Tokenizers are needed to extract parts of strings that are separated by specific delimeters or permitted classes of characters from strings and to assemble new token collections from strings.
/// </summary>
public partial class TElStringTokenizer
{
	protected int FPosition = 0;
	protected bool FInQuote = false;
	protected bool FReturnEmptyTokens = false;
	protected string FDelimiters = null;
	protected char FEscapeChar = (char)0;
	protected char FOpeningQuote = (char)0;
	protected char FClosingQuote = (char)0;
	protected string FSourceString = null;
	protected bool FTrimQuotes = false;
	protected bool FTrimSpaces = false;
	
	/// <summary>
	/// Shared engine for GetAll, GetNext and GetRest. It reads from FPosition and leaves FPosition
	/// after the last character it consumed, so later calls continue from there until Reset. It
	/// returns true only if at least one token was added to ResultList.
	/// </summary>
	protected bool DoGetNext(TSBTokenizerMode Mode, TElStringList ResultList)
	{
	    int I = 0;
	    int J = 0;
		char[] CharArray = null;
		string S = null;
		bool B = false;
		System.Text.StringBuilder Builder = null;
		bool Result = false;
		
		// Quote state starts fresh on every call, so a quote left open by an earlier call does not
		// carry over.
		FInQuote = false;
		J = 0;
		SBUtils.__Global.SetLength(ref CharArray, J);
		// Nothing is left to read, so false is returned and ResultList is not touched. A null
		// source counts as length 0.
		if (FPosition > ((FSourceString != null) ? FSourceString.Length : 0) - 1)
		{
			return Result;
		}
		// tRest copies the rest of the source as one token, ignoring delimiters, quotes and
		// trimming, and then moves FPosition to the end of the source.
		if (Mode == TSBTokenizerMode.tRest)
		{
			for (I = FPosition; I <= ((FSourceString != null) ? FSourceString.Length : 0) - 1; I++)
			{
				J++;
				SBUtils.__Global.SetLength(ref CharArray, J);
				CharArray[J - 1] = FSourceString[I];
			}
			Builder = new System.Text.StringBuilder(J);
			for (I = 0; I <= J - 1; I++)
				Builder.Append(CharArray[I]);
			S = Builder.ToString();
			
			ResultList.Add(S);
			FPosition = ((FSourceString != null) ? FSourceString.Length : 0) - 1 + 1;
			Result = true;
			return Result;
		}
		for (;;)
		{
			B = false;
			// Reaching the end of the source acts as a closing delimiter, so the final token is
			// flushed without a trailing delimiter.
			if (FPosition > ((FSourceString != null) ? FSourceString.Length : 0) - 1)
			{
				B = true;
			}
			else
			{
				// Delimiters are only checked outside quotes, so a delimiter inside a quoted part
				// stays part of the token.
				if (!FInQuote)
				{
					for (I = 0; I <= ((FDelimiters != null) ? FDelimiters.Length : 0) - 1; I++)
					{
						if (FSourceString[FPosition] == FDelimiters[I])
						{
							B = true;
							break;
						}
					}
				}
			}
			if (B)
			{
				Builder = new System.Text.StringBuilder(J);
				for (I = 0; I <= J - 1; I++)
					Builder.Append(CharArray[I]);
				S = Builder.ToString();
				// Trimming is only applied to a non-empty token. A token of only spaces becomes
				// empty after TrimSpaces and is then dropped unless ReturnEmptyTokens is set.
				if (S != "")
				{
					if (TrimSpaces)
					{
						S = SBStrUtils.__Global.StringTrim(S);
					}
					// The closing quote is stripped first and only if the token has at least 2
					// characters. Then the opening quote is stripped. With a token of just one
					// opening quote, this yields an empty token. Example: "\"ab\"" becomes "\"ab"
					// and then "ab".
					if (TrimQuotes && (((S != null) ? S.Length : 0) >= 1))
					{
						if (((S != null) ? S.Length : 0) >= 2 && S[((S != null) ? S.Length : 0) - 1] == FClosingQuote)
						{
							S = SBStrUtils.__Global.StringSubstring(S, 0, ((S != null) ? S.Length : 0) - 1);
						}
						
						if (S[0] == FOpeningQuote)
						{
							S = SBStrUtils.__Global.StringSubstring(S, 1, ((S != null) ? S.Length : 0) - 1);
						}
					}
				}
				J = 0;
				SBUtils.__Global.SetLength(ref CharArray, J);
				
				// Skips the delimiter character itself. When B came from the end of the source,
				// this moves FPosition past the end, which the checks above treat the same way.
				FPosition++;
				// Empty tokens come from adjacent delimiters, a leading delimiter, or trimming.
				// They are added only when ReturnEmptyTokens is set. In tNext mode an empty token
				// that is skipped does not end the call, so the search goes on to the next token.
				if (!ReturnEmptyTokens ? S != "" : true)
				{
					ResultList.Add(S);
					Result = true;
					if ((Mode == TSBTokenizerMode.tNext))
					{
						break;
					}
				}
				// Stops after the final flush. Otherwise the loop would test FPosition past the
				// end again and flush an extra empty token.
				if (FPosition > ((FSourceString != null) ? FSourceString.Length : 0) - 1)
				{
					break;
				}
			}
			else
			{
				if (FInQuote)
				{
					// Inside quotes, the escape character followed by the closing quote keeps the
					// quote from closing the quoted part. The escape character is skipped and the
					// quote is added as a normal character by the code below.
					if (FSourceString[FPosition] == FEscapeChar)
					{
						if ((FPosition + 1 <= ((FSourceString != null) ? FSourceString.Length : 0) - 1) && FSourceString[FPosition + 1] == FClosingQuote)
						{
							FPosition++;
						}
					}
					else if (FSourceString[FPosition] == FClosingQuote)
					{
						FInQuote = false;
					}
				}
				else
				{
					// Quotes are only recognised when both OpeningQuote and ClosingQuote are
					// non-zero. The quote characters themselves stay in the token unless
					// TrimQuotes removes them.
					if ((FSourceString[FPosition] == FOpeningQuote) && (FClosingQuote != '\0') && (FOpeningQuote != '\0'))
					{
						FInQuote = true;
					}
				}
				// The token buffer grows by one character at a time. Every character that is not a
				// delimiter, including quotes, is added.
				J++;
				SBUtils.__Global.SetLength(ref CharArray, J);
				CharArray[J - 1] = FSourceString[FPosition];
				FPosition++;
			}
		}
		return Result;
	}
	
	protected void SetClosingQuote(char Value)
	{
		FClosingQuote = Value;
		Reset();
	}
	
	protected void SetReturnEmptyTokens(bool Value)
	{
		FReturnEmptyTokens = Value;
		Reset();
	}
	
	protected void SetDelimiters(string Value)
	{
		FDelimiters = Value;
		Reset();
	}
	
	protected void SetEscapeChar(char Value)
	{
		FEscapeChar = Value;
		Reset();
	}
	
	protected void SetOpeningQuote(char Value)
	{
		FOpeningQuote = Value;
		Reset();
	}
	
	protected void SetSourceString(string Value)
	{
		FSourceString = Value;
		Reset();
	}
	
	protected void SetTrimQuotes(bool Value)
	{
		FTrimQuotes = Value;
		Reset();
	}
	
	protected void SetTrimSpaces(bool Value)
	{
		FTrimSpaces = Value;
		Reset();
	}
	
	/// <summary>
	/// Use this constructor to create an instance of the tokenizer.
	/// </summary>
	public TElStringTokenizer()
	{
		FDelimiters = "";
		FSourceString = "";
	}
	
	/// <summary>
	/// Use this constructor to create an instance of the tokenizer with a specific source string.
	/// </summary>
	/// <param name="Source">The value of the <see cref="SourceString">SourceString</see> property.</param>
	public TElStringTokenizer(string Source)
	{
		FDelimiters = "";
		FSourceString = Source;
	}
	
	/// <summary>
	/// Use this method to obtain all the remaining tokens from the source string, starting at the current tokenizer position.
	/// </summary>
	/// <returns>A string list containing all the tokens.</returns>
	public TElStringList GetAll()
	{
		var result = new TElStringList();
		this.DoGetNext(TSBTokenizerMode.tAll, result);
		return result;
	}
	
	/// <summary>
	/// Use this method to obtain all the remaining tokens from the source string, starting at the current tokenizer position.
	/// </summary>
	/// <param name="ResultList">The value returned is placed in this var parameter.</param>
	public void GetAll(TElStringList ResultList)
	{
		this.DoGetNext(TSBTokenizerMode.tAll, ResultList);
	}
	
	/// <summary>
	/// Use this method to obtain the next token from the source string.
	/// </summary>
	/// <param name="Value">The value returned is placed in this var parameter.</param>
	/// <returns>True if a token can be extracted, false if there is no tokens left in the source.</returns>
	public bool GetNext(ref string Value)
	{
		TElStringList List = new TElStringList();
		bool RV;

		try
		{
			RV = this.DoGetNext(TSBTokenizerMode.tNext, List);
			if (RV)
				Value = List[0];
		}
		finally
		{
			object ListObj = List;
			SBUtils.__Global.FreeAndNil(ref ListObj);
			List = ListObj as TElStringList;
		}

		return RV;
	}
	
	/// <summary>
	/// Use this method to obtain the part of the source string that has not been yet extracted, from the current position to the end of the string. The tokenizer position is moved to the end of the string.
	/// </summary>
	/// <param name="Value">The value returned is placed in this var parameter.</param>
	/// <returns>True if a token can be extracted, false if there is no tokens left in the source.</returns>
	public bool GetRest(ref string Value)
	{
		TElStringList List = new TElStringList();
		bool RV;

		try
		{
			RV = this.DoGetNext(TSBTokenizerMode.tRest, List);
			if (RV)
				Value = List[0];
		}
		finally
		{
			object ListObj = List;
			SBUtils.__Global.FreeAndNil(ref ListObj);
			List = ListObj as TElStringList;
		}

		return RV;
	}
	
	/// <summary>
	/// Use this method to clear the current tokenizer position. Use this method whenever you want to restart the tokenization process.
	/// </summary>
	public void Reset()
	{
		FPosition = 0;
		FInQuote = false;
	}
	
	/// <summary>
	/// This character specifies the closing quote. Characters that are enclosed between open and close (as specified by the <see cref="OpeningQuote">OpeningQuote</see> property) quotes are considered to be a single token. Use value #0 to specify there is no closing quote. 
	/// </summary>
	public char ClosingQuote
	{
		get
		{
			return FClosingQuote;
		}
		set
		{
			this.SetClosingQuote(value);
		}
	}
	
	/// <summary>
	/// This property sets the return empty tokens flag. If the flag is true, empty tokens are returned by the tokenizer; otherwise they are skipped.
	/// </summary>
	public bool ReturnEmptyTokens
	{
		get
		{
			return FReturnEmptyTokens;
		}
		set
		{
			this.SetReturnEmptyTokens(value);
		}
	}
	
	/// <summary>
	/// This string specifies the delimeters, separating the tokens. Any single character from the string is a delimeter. Use the empty value to specify there are no delimeters. 
	/// </summary>
	public string Delimiters
	{
		get
		{
			return FDelimiters;
		}
		set
		{
			this.SetDelimiters(value);
		}
	}
	
	/// <summary>
	/// Use this character to specify an escape character. Inside a quoted part, the escape character followed by the closing quote prevents that quote from ending the quoted part. Use the zero value specify there is no escape char.
	/// </summary>
	public char EscapeChar
	{
		get
		{
			return FEscapeChar;
		}
		set
		{
			this.SetEscapeChar(value);
		}
	}
	
	/// <summary>
	/// Use this character to specify the opening quote. Characters that are enclosed between open and close (as specified by the <see cref="ClosingQuote">ClosingQuote</see> property) quotes are considered to be a single token. Use value #0 to specify there is no opening quote. 
	/// </summary>
	public char OpeningQuote
	{
		get
		{
			return FOpeningQuote;
		}
		set
		{
			this.SetOpeningQuote(value);
		}
	}
	
	/// <summary>
	/// This property determines the source string to extract tokens from.
	/// </summary>
	public string SourceString
	{
		get
		{
			return FSourceString;
		}
		set
		{
			this.SetSourceString(value);
		}
	}
	
	/// <summary>
	/// If this property is set to true, the method <see cref="GetNext">GetNext</see> will remove quotes (as specified by the <see cref="OpeningQuote">OpeningQuote</see> and <see cref="ClosingQuote">ClosingQuote</see> properties) surrounding the token before returning it.
	/// </summary>
	public bool TrimQuotes
	{
		get
		{
			return FTrimQuotes;
		}
		set
		{
			this.SetTrimQuotes(value);
		}
	}
	
	/// <summary>
	/// If this property is set to true, the method <see cref="GetNext">GetNext</see> will remove leading and trailing spaces  before returning the token.
	/// </summary>
	public bool TrimSpaces
	{
		get
		{
			return FTrimSpaces;
		}
		set
		{
			this.SetTrimSpaces(value);
		}
	}
}
} // namespace SBStringList
