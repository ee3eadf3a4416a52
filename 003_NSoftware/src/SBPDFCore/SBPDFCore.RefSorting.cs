/*
 * Keeps a PDF array of indirect references mirrored in a second list, and supplies comparers for
 * ordering cross-reference entries and a PDF type error. Add, Insert, Remove and setItems first
 * update FSortedList through AddRef or RemoveRef, then call the base array, so InternalFind and
 * Find see the same references the array holds. Clear empties both lists. The three comparers
 * order xref entries by offset, by generation then object number, or by object number alone.
 */
using System;
using System.Collections;

namespace SBPDFCore
{
	internal partial class TElPDFRefSortedArray : TElPDFArray
	{
		/// <summary>
		/// Lookup list parallel to the array's items; InternalFind returns an index into this list,
		/// which RemoveRef and Find use directly.
		/// </summary>
		protected internal SBLists.ArrayList FSortedList;
		
		protected internal long FMaxValue;
		
		
		/// <summary>
		/// Null is ignored and a reference that InternalFind does not locate (negative index)
		/// leaves the list unchanged; any non-reference object throws with its type name in the
		/// message.
		/// </summary>
		protected internal void  RemoveRef(TElPDFObject v)
		{
			TElPDFRefSortedArray Self = this;
			if (v == null)
				return ;
			if (!(v is TElPDFRef))
				throw new EElPDFTypeError(720905, "Invalid type {0} in Root object list", v.GetType().Name);
			
			TElPDFRef R = v as TElPDFRef;
			
			int i = Self.InternalFind(R.ObjNumber, R.GenNumber);
			if (i >= 0)
				FSortedList.RemoveAt(i);
		}
		
		protected internal override void  setItems(long Index, TElPDFObject v)
		{
			TElPDFRefSortedArray Self = this;
			// The old element at Index is read and unregistered before base.setItems overwrites
			// it; otherwise its reference would linger in the lookup list.
			Self.RemoveRef(flist.get_Objects((int) Index) as TElPDFObject);
			Self.AddRef(v);
			base.setItems(Index, v);
		}
		
		
		public TElPDFRefSortedArray(TElPDFFile Owner) : base(Owner)
		{
			FSortedList = new SBLists.ArrayList();
			FMaxValue = 0;
			fRender = false;
		}
		
		public override void  Destroy()
		{
			// FreeAndNil takes an object by ref, so the field goes through a temporary and is cast
			// back afterwards.
			object Obj = FSortedList; SBUtils.__Global.FreeAndNil(ref Obj); FSortedList = (SBLists.ArrayList) Obj;
			base.Destroy();
		}
		
		public override TElPDFObject CreateCopy()
		{
			// Cloning is refused outright, so callers cannot copy this array through CreateCopy.
			throw new EElPDFError(720897, "Failed to clone object");
		}
		
		public override void  Add(TElPDFObject v)
		{
			TElPDFRefSortedArray Self = this;
			// The lookup list is updated before the element is stored in the base array.
			Self.AddRef(v);
			base.Add(v);
		}
		
		public override void  Insert(TElPDFObject v, int Position)
		{
			TElPDFRefSortedArray Self = this;
			Self.AddRef(v);
			base.Insert(v, Position);
		}
		
		public override void  Remove(TElPDFObject v)
		{
			TElPDFRefSortedArray Self = this;
			// Unregisters from the lookup list, then removes from the array itself.
			Self.RemoveRef(v);
			base.Remove(v);
		}
		
		public override void  Clear()
		{
			base.Clear();
			// Both lists are emptied so no stale reference stays findable.
			FSortedList.Clear();
		}
		
		public TElPDFRef Find(int ObjNumber, int GenNumber)
		{
			TElPDFRefSortedArray Self = this;
			int i = Self.InternalFind(ObjNumber, GenNumber);
			// Returns null when no matching object and generation pair is found.
			return (i >= 0) ? (FSortedList[i] as TElPDFRef) : null;
		}
	}
	
	internal class TXrefSortByOfs : System.Collections.IComparer
	{
		internal int Compare(object X, object Y)
		{
			// Positive when X lies later in the file, e.g. offsets 1200 and 800 give 400, so Y
			// sorts first.
			int result = (int) ((X as TElPDFXrefEntry).Ofs - (Y as TElPDFXrefEntry).Ofs);
			return result;
		}
		
		/// <summary>
		/// Explicit interface member forwards to the internal Compare so list sorting can use this
		/// comparer.
		/// </summary>
		int System.Collections.IComparer.Compare(object X, object Y)
		{
			return Compare(X, Y);
		}
	}
	
	internal class TXrefSortByGen : System.Collections.IComparer
	{
		internal int Compare(object X, object Y)
		{
			TElPDFXrefEntry L = X as TElPDFXrefEntry;
			TElPDFXrefEntry R = Y as TElPDFXrefEntry;
			
			int result;
			// Generation decides first and object number breaks ties: (gen 0, obj 5) against (gen
			// 0, obj 3) gives 2; (gen 1, obj 1) against (gen 0, obj 9) gives 1.
			if (L.GenN == R.GenN)
				result = L.ObjN - R.ObjN;
			else
				result = L.GenN - R.GenN;
			return result;
		}
		
		int System.Collections.IComparer.Compare(object X, object Y)
		{
			return Compare(X, Y);
		}
	}
	
	internal class TXrefSortByObj : System.Collections.IComparer
	{
		internal int Compare(object X, object Y)
		{
			// Ascending by object number, e.g. 7 against 12 gives -5.
			int result = (X as TElPDFXrefEntry).ObjN - (Y as TElPDFXrefEntry).ObjN;
			return result;
		}
		
		int System.Collections.IComparer.Compare(object X, object Y)
		{
			return Compare(X, Y);
		}
	}
	
	/// <summary>
	/// Adds no state of its own; each constructor passes its arguments unchanged to the matching
	/// EElPDFError constructor, and RemoveRef raises it for non-reference items.
	/// </summary>
	public class EElPDFTypeError : EElPDFError
	{
		
		
		public EElPDFTypeError(string AMessage) : base(AMessage)
		{
		}
		
		public EElPDFTypeError(int AErrorCode, string AMessage) : base(AErrorCode, AMessage)
		{
		}
		
		public EElPDFTypeError(int AErrorCode, int ASupplErrorCode, string AMessage) : base(AErrorCode, ASupplErrorCode, AMessage)
		{
		}
		
		public EElPDFTypeError(int AErrorCode, string AMessage, Exception InnerException) : base(AErrorCode, AMessage, InnerException)
		{
		}
		
		public EElPDFTypeError(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage) : base(AErrorCode, AMessage, AInsertErrorCodeToMessage)
		{
		}
		
		public EElPDFTypeError(int AErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, AMessageFormat, Param1)
		{
		}
		
		public EElPDFTypeError(int AErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, AMessageFormat, Param1)
		{
		}
		
		public EElPDFTypeError(int AErrorCode, string AMessageFormat, string Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}
		
		public EElPDFTypeError(int AErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}
		
		public EElPDFTypeError(int AErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}
		
		public EElPDFTypeError(int AErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}
		
		public EElPDFTypeError(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
		{
		}
		
		public EElPDFTypeError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
		{
		}
		
		public EElPDFTypeError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4)
		{
		}
		
		public EElPDFTypeError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
		{
		}
		
		public EElPDFTypeError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
		{
		}
		
		public EElPDFTypeError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}
		
		public EElPDFTypeError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}
		
		public EElPDFTypeError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}
	}
	
	internal static class TSBSeparatorType
	{
		/// <summary>
		/// Shared static string; nothing in this code assigns it.
		/// </summary>
		public static string Separator;
	}
}
