using System;
using System.Collections;

namespace SBLists
{
	/// <summary>The list of objects the library's files use; it is the platform's ArrayList.</summary>
	public class ArrayList : System.Collections.ArrayList
	{
		public ArrayList() : base()
		{
		}

		public ArrayList(int Capacity) : base(Capacity)
		{
		}

		public ArrayList(ICollection C) : base(C)
		{
		}

		public void Dispose()
		{
			Clear();
		}
	}

	/// <summary>A list of byte arrays; IndexOf compares content.</summary>
	public class TElByteArrayList
	{
		readonly System.Collections.Generic.List<byte[]> FList = new System.Collections.Generic.List<byte[]>();

		public int Count
		{
			get { return FList.Count; }
		}

		public byte[] this[int Index]
		{
			get { return FList[Index]; }
			set { FList[Index] = value; }
		}

		public int Add(byte[] Value)
		{
			FList.Add(Value);
			return FList.Count - 1;
		}

		public void Insert(int Index, byte[] Value)
		{
			FList.Insert(Index, Value);
		}

		public void Delete(int Index)
		{
			FList.RemoveAt(Index);
		}

		public void Clear()
		{
			FList.Clear();
		}

		public int IndexOf(byte[] Value)
		{
			for (int i = 0; i < FList.Count; i++)
				if (SBUtils.__Global.CompareContent(FList[i], Value)) return i;
			return -1;
		}

		/// <summary>Makes this list a copy of Source.</summary>
		public void Assign(TElByteArrayList Source)
		{
			FList.Clear();
			if (Source != null)
				for (int i = 0; i < Source.Count; i++) FList.Add(Source[i]);
		}

		/// <summary>Sorts by content (shorter first, then bytewise).</summary>
		public void Sort()
		{
			FList.Sort(delegate (byte[] a, byte[] b)
			{
				int la = a == null ? 0 : a.Length, lb = b == null ? 0 : b.Length;
				if (la != lb) return la.CompareTo(lb);
				for (int i = 0; i < la; i++)
					if (a[i] != b[i]) return a[i].CompareTo(b[i]);
				return 0;
			});
		}
	}

	/// <summary>A list that owns its objects: removing or clearing disposes those that are disposable.</summary>
	public class TSBObjectList
	{
		readonly System.Collections.Generic.List<object> FList = new System.Collections.Generic.List<object>();

		public int Count
		{
			get { return FList.Count; }
		}

		public object this[int Index]
		{
			get { return FList[Index]; }
			set { FList[Index] = value; }
		}

		public int Add(object Value)
		{
			FList.Add(Value);
			return FList.Count - 1;
		}

		public void Insert(int Index, object Value)
		{
			FList.Insert(Index, Value);
		}

		public void RemoveAt(int Index)
		{
			object o = FList[Index];
			FList.RemoveAt(Index);
			if (o is IDisposable) ((IDisposable)o).Dispose();
		}

		public void Clear()
		{
			foreach (object o in FList)
				if (o is IDisposable) ((IDisposable)o).Dispose();
			FList.Clear();
		}
	}
}
