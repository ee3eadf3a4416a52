using System;
using System.Collections.Generic;
using System.IO;
using SBBaseClasses;

namespace SBPDFCore
{
	/// <summary>
	/// Base of every PDF object (ISO 32000-1, 7.3). FData holds the object's own bytes as they
	/// stand in the file (a name, number, string, "N G R" reference, "true"/"false", "null");
	/// containers (arrays, dictionaries, indirect objects) write their elements instead.
	/// sp_after is written after the object, sp_between separates a container's elements.
	/// </summary>
	public partial class TElPDFObject : TSBDisposableBase
	{
		protected internal byte[] FData;
		protected internal TElPDFFile FFile;
		protected internal TElPDFObject FParent;
		protected internal bool ftypeerr;
		protected internal byte[] sp_after;
		protected internal byte[] sp_between;
		protected internal long FOffset;
		protected internal long FSize;
		protected internal bool fRender;
		protected internal object FTag;

		public TElPDFObject(TElPDFFile Owner)
		{
			FFile = Owner;
			FData = SBUtils.__Global.EmptyArray();
			sp_after = SBUtils.__Global.EmptyArray();
			sp_between = SBUtils.__Global.BytesOfString(" ");
			FOffset = -1;
			FSize = 0;
			fRender = true;
			FParent = null;
			ftypeerr = false;
		}

		public override void Destroy()
		{
			FParent = null;
			FTag = null;
			base.Destroy();
		}

		protected internal virtual void SetData(byte[] d)
		{
			FData = SBUtils.__Global.CloneArray(d);
			if (FData == null)
				FData = SBUtils.__Global.EmptyArray();
		}

		protected internal virtual byte[] GetData()
		{
			return FData;
		}

		/// <summary>
		/// Called when the object's value changed: a reference rebuilds its bytes, a container
		/// marks itself for rendering and tells its parent.
		/// </summary>
		protected internal virtual void Refresh()
		{
		}

		/// <summary>
		/// Writes the object's own bytes, without sp_after. Track says whether the offsets and
		/// sizes of the written objects are recorded (true when writing the file itself).
		/// </summary>
		protected internal virtual void WriteBody(Stream s, bool Track)
		{
			__Global.WriteArr(s, GetData());
		}

		public virtual void Write(Stream s)
		{
			FOffset = s.Position;
			WriteBody(s, true);
			FSize = s.Position - FOffset;
			if ((sp_after == null ? 0 : sp_after.Length) > 0)
				__Global.WriteArr(s, sp_after);
		}

		protected internal void WriteUntracked(Stream s)
		{
			// a stream's dictionary comes before its data
			if ((this is TElPDFStream) && ((this as TElPDFStream).Dict != null))
				(this as TElPDFStream).Dict.WriteUntracked(s);
			WriteBody(s, false);
			if ((sp_after == null ? 0 : sp_after.Length) > 0)
				__Global.WriteArr(s, sp_after);
		}

		protected internal void CopyBaseProps(TElPDFObject Dest)
		{
			Dest.FData = SBUtils.__Global.CloneArray(FData);
			Dest.sp_after = SBUtils.__Global.CloneArray(sp_after);
			Dest.sp_between = SBUtils.__Global.CloneArray(sp_between);
			Dest.ftypeerr = ftypeerr;
			Dest.fRender = fRender;
			if ((this is TElPDFCpxObj) && (Dest is TElPDFCpxObj))
				(Dest as TElPDFCpxObj).sp_before = SBUtils.__Global.CloneArray((this as TElPDFCpxObj).sp_before);
		}

		public virtual TElPDFObject CreateCopy()
		{
			TElPDFObject result = new TElPDFObject(FFile);
			CopyBaseProps(result);
			return result;
		}

		public virtual byte[] Data
		{
			get { return GetData(); }
			set { SetData(value); }
		}

		public TElPDFObject Parent
		{
			get { return FParent; }
			set { FParent = value; }
		}

		public object Tag
		{
			get { return FTag; }
			set { FTag = value; }
		}

		public byte[] After
		{
			get { return sp_after; }
			set { sp_after = SBUtils.__Global.CloneArray(value); }
		}

		public byte[] Between
		{
			get { return sp_between; }
			set { sp_between = SBUtils.__Global.CloneArray(value); }
		}

		/// <summary>
		/// Offset of the object's first byte in the file it was read from or last written to;
		/// -1 while it has been in neither.
		/// </summary>
		public long OrigOffset
		{
			get { return FOffset; }
		}

		public long Offset
		{
			get { return FOffset; }
		}

		/// <summary>
		/// Length of the object's bytes (without sp_after) in that file.
		/// </summary>
		public long Size
		{
			get { return FSize; }
		}

		public bool Render
		{
			get { return fRender; }
			set { fRender = value; }
		}

		public bool TypeError
		{
			get { return ftypeerr; }
		}

		public TElPDFFile Owner
		{
			get { return FFile; }
		}
	}

	internal class TElPDFObjectList : List<TElPDFObject>
	{
		public TElPDFObject get_Objects(int Index)
		{
			return this[Index];
		}
	}

	/// <summary>
	/// PDF array (7.3.6): "[" Before, elements separated by Between, "]".
	/// </summary>
	public partial class TElPDFArray : TElPDFCpxObj
	{
		internal TElPDFObjectList flist;

		public TElPDFArray(TElPDFFile Owner) : base(Owner)
		{
			flist = new TElPDFObjectList();
			sp_before = SBUtils.__Global.EmptyArray();
		}

		public override void Destroy()
		{
			flist.Clear();
			base.Destroy();
		}

		protected internal override void Refresh()
		{
			fRender = true;
			if (FParent != null)
				FParent.Refresh();
		}

		protected internal virtual TElPDFObject getItems(long Index)
		{
			return flist[(int)Index];
		}

		protected internal virtual void setItems(long Index, TElPDFObject v)
		{
			flist[(int)Index] = v;
			if (v != null)
				v.FParent = this;
			Refresh();
		}

		public virtual void Add(TElPDFObject v)
		{
			flist.Add(v);
			if (v != null)
				v.FParent = this;
			Refresh();
		}

		public virtual void Insert(TElPDFObject v, int Position)
		{
			flist.Insert(Position, v);
			if (v != null)
				v.FParent = this;
			Refresh();
		}

		public virtual void Remove(TElPDFObject v)
		{
			int i = flist.IndexOf(v);
			if (i >= 0)
			{
				flist.RemoveAt(i);
				Refresh();
			}
		}

		public virtual void Delete(int Index)
		{
			flist.RemoveAt(Index);
			Refresh();
		}

		public virtual void Clear()
		{
			flist.Clear();
			Refresh();
		}

		public int IndexOf(TElPDFObject v)
		{
			return flist.IndexOf(v);
		}

		protected internal override void SetData(byte[] d)
		{
			throw new EElPDFError(720897, "Cannot assign data to a container object");
		}

		protected internal override byte[] GetData()
		{
			MemoryStream ms = new MemoryStream();
			WriteBody(ms, false);
			return ms.ToArray();
		}

		protected internal override void WriteBody(Stream s, bool Track)
		{
			s.WriteByte(91);
			__Global.WriteArr(s, sp_before);
			for (int i = 0; i < flist.Count; i++)
			{
				if (i > 0)
					__Global.WriteArr(s, sp_between);
				TElPDFObject o = flist[i];
				if (o == null)
					__Global.WriteArr(s, SBUtils.__Global.BytesOfString("null"));
				else if (Track)
					o.Write(s);
				else
					o.WriteUntracked(s);
			}
			s.WriteByte(93);
		}

		public override TElPDFObject CreateCopy()
		{
			TElPDFArray result = new TElPDFArray(FFile);
			CopyBaseProps(result);
			for (int i = 0; i < flist.Count; i++)
				result.Add(flist[i] == null ? null : flist[i].CreateCopy());
			return result;
		}

		public TElPDFObject this[long Index]
		{
			get { return getItems(Index); }
			set { setItems(Index, value); }
		}

		public int Count
		{
			get { return flist.Count; }
		}
	}

	/// <summary>
	/// PDF dictionary (7.3.7): "&lt;&lt;" Before, "/Key value" entries separated by Between,
	/// "&gt;&gt;". Keys are kept decoded (without the slash and #xx escapes); a key stands once.
	/// </summary>
	public partial class TElPDFDictionary : TElPDFCpxObj
	{
		internal List<string> FKeys;
		internal TElPDFObjectList FValues;

		public TElPDFDictionary(TElPDFFile Owner) : base(Owner)
		{
			FKeys = new List<string>();
			FValues = new TElPDFObjectList();
			sp_before = SBUtils.__Global.EmptyArray();
			sp_between = Owner == null ? SBUtils.__Global.BytesOfString("\n") : SBUtils.__Global.BytesOfString(Owner.NewLine);
		}

		public override void Destroy()
		{
			FKeys.Clear();
			FValues.Clear();
			base.Destroy();
		}

		protected internal override void Refresh()
		{
			fRender = true;
			if (FParent != null)
				FParent.Refresh();
		}

		internal int IndexOfKey(string Name)
		{
			for (int i = 0; i < FKeys.Count; i++)
				if (string.CompareOrdinal(FKeys[i], Name) == 0)
					return i;
			return -1;
		}

		public TElPDFObject GetItemByName(string Name)
		{
			int i = IndexOfKey(Name);
			return i >= 0 ? FValues[i] : null;
		}

		/// <summary>
		/// Sets the value of Name: replaces the value where the key stands, adds the entry
		/// otherwise.
		/// </summary>
		public void SetItemByName(string Name, TElPDFObject Value)
		{
			int i = IndexOfKey(Name);
			if (Value != null)
				Value.FParent = this;
			if (i >= 0)
				FValues[i] = Value;
			else
			{
				FKeys.Add(Name);
				FValues.Add(Value);
			}
			Refresh();
		}

		/// <summary>
		/// Adds the entry under the raw (not escaped) key bytes; an entry of the same key is
		/// replaced in place, as a dictionary holds each key once.
		/// </summary>
		public void Add(byte[] Key, TElPDFObject Value)
		{
			SetItemByName(SBUtils.__Global.StringOfBytes(Key), Value);
		}

		public void Add(string Key, TElPDFObject Value)
		{
			SetItemByName(Key, Value);
		}

		public bool RemoveItemByName(string Name)
		{
			int i = IndexOfKey(Name);
			if (i < 0)
				return false;
			FKeys.RemoveAt(i);
			FValues.RemoveAt(i);
			Refresh();
			return true;
		}

		/// <summary>
		/// Removes the entry whose value is Value (the same object).
		/// </summary>
		public void Remove(TElPDFObject Value)
		{
			int i = FValues.IndexOf(Value);
			if (i >= 0)
			{
				FKeys.RemoveAt(i);
				FValues.RemoveAt(i);
				Refresh();
			}
		}

		public void Clear()
		{
			FKeys.Clear();
			FValues.Clear();
			Refresh();
		}

		public TElPDFObject GetItemByName(byte[] Name)
		{
			return GetItemByName(SBUtils.__Global.StringOfBytes(Name));
		}

		/// <summary>
		/// Sets Name to a number; with ReplaceExisting an entry of that key goes first, so the
		/// new one stands last (otherwise it takes the old entry's place).
		/// </summary>
		public TElPDFReal AddInt(string Name, long Value, bool ReplaceExisting = false)
		{
			if (ReplaceExisting)
				RemoveItemByName(Name);
			return __Global.AddIntObjectToDictionary(this, Name, Value);
		}

		public TElPDFBoolean AddBoolean(string Name, bool Value, bool ReplaceExisting = false)
		{
			if (ReplaceExisting)
				RemoveItemByName(Name);
			return __Global.AddBooleanObjectToDictionary(this, Name, Value);
		}

		/// <summary>
		/// Sets Name to a text string (7.9.2.2: PDFDocEncoding or UTF-16BE).
		/// </summary>
		public TElPDFString AddString(string Name, string Value, TPDFStringEncoding Encoding, bool ReplaceExisting = false)
		{
			return __Global.AddStringObjectToDictionary(this, Name, __Global.EncodeTextString(Value), Encoding, ReplaceExisting);
		}

		/// <summary>
		/// The value of the Index-th entry.
		/// </summary>
		public TElPDFObject this[int Index]
		{
			get { return FValues[Index]; }
		}

		public string get_Names(int Index)
		{
			return FKeys[Index];
		}

		public TElPDFObject get_Items(int Index)
		{
			return FValues[Index];
		}

		public int Count
		{
			get { return FKeys.Count; }
		}

		protected internal override void SetData(byte[] d)
		{
			throw new EElPDFError(720897, "Cannot assign data to a container object");
		}

		protected internal override byte[] GetData()
		{
			MemoryStream ms = new MemoryStream();
			WriteBody(ms, false);
			return ms.ToArray();
		}

		protected internal override void WriteBody(Stream s, bool Track)
		{
			__Global.WriteArr(s, SBUtils.__Global.BytesOfString("<<"));
			__Global.WriteArr(s, sp_before);
			for (int i = 0; i < FKeys.Count; i++)
			{
				if (i > 0)
					__Global.WriteArr(s, sp_between);
				__Global.WriteArr(s, SBUtils.__Global.BytesOfString("/" + __Global.FormatName(FKeys[i])));
				TElPDFObject o = FValues[i];
				if (o == null)
					__Global.WriteArr(s, SBUtils.__Global.BytesOfString(" null"));
				else
				{
					// A name, string, array or dictionary starts with its own delimiter; other
					// values need a space after the key.
					if (!((o is TElPDFName) || (o is TElPDFString) || (o is TElPDFArray) || (o is TElPDFDictionary)))
						s.WriteByte(32);
					if (Track)
						o.Write(s);
					else
						o.WriteUntracked(s);
				}
			}
			__Global.WriteArr(s, SBUtils.__Global.BytesOfString(">>"));
		}

		public override TElPDFObject CreateCopy()
		{
			TElPDFDictionary result = new TElPDFDictionary(FFile);
			CopyBaseProps(result);
			for (int i = 0; i < FKeys.Count; i++)
				result.SetItemByName(FKeys[i], FValues[i] == null ? null : FValues[i].CreateCopy());
			return result;
		}
	}

	/// <summary>
	/// Indirect object (7.3.10): "N G obj" Before, the object, "endobj". XrefAdd marks it for
	/// the next cross-reference section (it is written by an incremental save), XrefFree marks
	/// its number free there.
	/// </summary>
	public partial class TElPDFIndirect : TElPDFCpxObj
	{
		protected internal TElPDFObject fObj;
		protected internal int fObjN;
		protected internal int fGenN;
		protected internal bool fXrefAdded;
		protected internal bool fXrefFreed;

		public TElPDFIndirect(TElPDFFile Owner) : base(Owner)
		{
			fObj = null;
			sp_after = Owner == null ? SBUtils.__Global.BytesOfString("\n") : SBUtils.__Global.BytesOfString(Owner.NewLine);
		}

		public override void Destroy()
		{
			fObj = null;
			base.Destroy();
		}

		protected internal void SetObj(TElPDFObject v)
		{
			fObj = v;
			if (v != null)
				v.FParent = this;
		}

		protected internal override void Refresh()
		{
		}

		public void XrefAdd()
		{
			fXrefAdded = true;
			fXrefFreed = false;
			if (FFile != null)
				FFile.MarkModified(this);
		}

		public void XrefFree()
		{
			fXrefFreed = true;
			fXrefAdded = false;
			if (FFile != null)
				FFile.MarkModified(this);
		}

		public bool XrefAdded()
		{
			return fXrefAdded;
		}

		public bool XrefFreed()
		{
			return fXrefFreed;
		}

		protected internal override void SetData(byte[] d)
		{
			throw new EElPDFError(720897, "Cannot assign data to a container object");
		}

		protected internal override byte[] GetData()
		{
			MemoryStream ms = new MemoryStream();
			WriteBody(ms, false);
			return ms.ToArray();
		}

		protected internal override void WriteBody(Stream s, bool Track)
		{
			__Global.WriteArr(s, SBUtils.__Global.BytesOfString(fObjN.ToString() + " " + fGenN.ToString() + " obj"));
			__Global.WriteArr(s, sp_before);
			if (fObj == null)
				__Global.WriteArr(s, SBUtils.__Global.BytesOfString("null"));
			else if (Track)
				fObj.Write(s);
			else
				fObj.WriteUntracked(s);
			if (fObj == null || (fObj.sp_after == null ? 0 : fObj.sp_after.Length) == 0)
				__Global.WriteArr(s, FFile == null ? SBUtils.__Global.BytesOfString("\n") : FFile.pdf_eol());
			__Global.WriteArr(s, SBUtils.__Global.BytesOfString("endobj"));
		}

		public override TElPDFObject CreateCopy()
		{
			TElPDFIndirect result = new TElPDFIndirect(FFile);
			CopyBaseProps(result);
			result.fObjN = fObjN;
			result.fGenN = fGenN;
			if (fObj != null)
				result.SetObj(fObj.CreateCopy());
			return result;
		}

		public TElPDFObject Obj
		{
			get { return fObj; }
			set { SetObj(value); }
		}

		public int ObjNumber
		{
			get { return fObjN; }
			set { fObjN = value; }
		}

		public int GenNumber
		{
			get { return fGenN; }
			set { fGenN = value; }
		}
	}

	internal partial class TElPDFRefSortedArray
	{
		/// <summary>
		/// Puts a reference into the sorted index (by object, then generation number); other
		/// top-level objects (comments) stand only in the array.
		/// </summary>
		protected internal void AddRef(TElPDFObject v)
		{
			TElPDFRef r = v as TElPDFRef;
			if (r == null)
				return;
			int L = 0, R = FSortedList.Count - 1;
			while (L <= R)
			{
				int M = (L + R) >> 1;
				TElPDFRef m = FSortedList[M] as TElPDFRef;
				int c = m.fObjN != r.fObjN ? m.fObjN.CompareTo(r.fObjN) : m.fGenN.CompareTo(r.fGenN);
				if (c < 0)
					L = M + 1;
				else
					R = M - 1;
			}
			FSortedList.Insert(L, r);
			if (r.fObjN > FMaxValue)
				FMaxValue = r.fObjN;
		}

		protected internal int InternalFind(int ObjNumber, int GenNumber)
		{
			int L = 0, R = FSortedList.Count - 1;
			while (L <= R)
			{
				int M = (L + R) >> 1;
				TElPDFRef m = FSortedList[M] as TElPDFRef;
				int c = m.fObjN != ObjNumber ? m.fObjN.CompareTo(ObjNumber) : m.fGenN.CompareTo(GenNumber);
				if (c == 0)
					return M;
				if (c < 0)
					L = M + 1;
				else
					R = M - 1;
			}
			return -1;
		}

		/// <summary>
		/// The reference of the highest generation of ObjNumber, or null.
		/// </summary>
		internal TElPDFRef FindLatest(int ObjNumber)
		{
			TElPDFRef res = null;
			for (int i = 0; i < FSortedList.Count; i++)
			{
				TElPDFRef m = FSortedList[i] as TElPDFRef;
				if (m.fObjN == ObjNumber && (res == null || m.fGenN > res.fGenN))
					res = m;
			}
			return res;
		}

		internal long MaxObjNumber
		{
			get { return FMaxValue; }
		}
	}

	public partial class TElPDFXRefs
	{
		/// <summary>
		/// Sign of (ObjNumber, GenNumber) minus the entry's numbers: above zero when the sought
		/// key lies after the entry.
		/// </summary>
		internal int Compare(TElPDFXrefEntry Entry, int ObjNumber, int GenNumber)
		{
			if (ObjNumber != Entry.ObjN)
				return ObjNumber > Entry.ObjN ? 1 : -1;
			if (GenNumber != Entry.GenN)
				return GenNumber > Entry.GenN ? 1 : -1;
			return 0;
		}
	}

	public partial class TElPDFString
	{
		/// <summary>
		/// Decodes FData: a literal string "(...)" with its escapes (7.3.4.2: \n \r \t \b \f \( \)
		/// \\, octal \ddd, a backslash before an end of line continues the line, an unescaped end
		/// of line reads as LF) or a hexadecimal string "&lt;...&gt;" (white space skipped, an odd
		/// last digit followed by 0). Sets ftypeerr when FData is neither.
		/// </summary>
		protected internal byte[] GetBinaryValue()
		{
			byte[] d = FData;
			int n = d == null ? 0 : d.Length;
			ftypeerr = true;
			if (n < 2)
				return SBUtils.__Global.EmptyArray();
			MemoryStream res = new MemoryStream();
			if (d[0] == 60 && d[n - 1] == 62)
			{
				int hi = -1;
				for (int i = 1; i < n - 1; i++)
				{
					int v = __Global.HexValue(d[i]);
					if (v < 0)
					{
						if (__Global.cndSps(d[i]))
							continue;
						return SBUtils.__Global.EmptyArray();
					}
					if (hi < 0)
						hi = v;
					else
					{
						res.WriteByte((byte)((hi << 4) | v));
						hi = -1;
					}
				}
				if (hi >= 0)
					res.WriteByte((byte)(hi << 4));
				ftypeerr = false;
				return res.ToArray();
			}
			if (d[0] != 40 || d[n - 1] != 41)
				return SBUtils.__Global.EmptyArray();
			int k = 1;
			while (k < n - 1)
			{
				byte c = d[k];
				if (c == 92 && k + 1 < n - 1)
				{
					byte e = d[k + 1];
					k += 2;
					switch (e)
					{
						case 110: res.WriteByte(10); break;
						case 114: res.WriteByte(13); break;
						case 116: res.WriteByte(9); break;
						case 98: res.WriteByte(8); break;
						case 102: res.WriteByte(12); break;
						case 13:
							if (k < n - 1 && d[k] == 10)
								k++;
							break;
						case 10:
							break;
						default:
							if (e >= 48 && e <= 55)
							{
								int v = e - 48;
								int cnt = 1;
								while (cnt < 3 && k < n - 1 && d[k] >= 48 && d[k] <= 55)
								{
									v = v * 8 + (d[k] - 48);
									k++;
									cnt++;
								}
								res.WriteByte((byte)v);
							}
							else
								res.WriteByte(e);
							break;
					}
				}
				else if (c == 13)
				{
					res.WriteByte(10);
					k++;
					if (k < n - 1 && d[k] == 10)
						k++;
				}
				else
				{
					res.WriteByte(c);
					k++;
				}
			}
			ftypeerr = false;
			return res.ToArray();
		}
	}
}
