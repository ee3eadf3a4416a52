/*
 * Holds helper types for PDF signing and document structure handling: a disposable holder for a
 * hash byte array, three IComparer sort orders, and a byte range given as a start offset plus a
 * count. The comparers order raw string bytes, annotation dictionaries by their inherited T value
 * and then NM, and embedded-file name pairs by name. None of the comparers keeps state, so any of
 * them can be passed to a sort that takes System.Collections.IComparer.
 */
using System;
using System.Collections;

using SBUtils;
using SBPDFCore;

namespace SBPDF
{
	internal class TElPDFObjectHash : SBBaseClasses.TSBDisposableBase
	{
		internal byte[] FHash;

		internal void SetHash(byte[] Value)
		{
			FHash = SBUtils.Unit.CloneArray(Value);
		}

		public TElPDFObjectHash() 
			: base()
		{
			SBUtils.Unit.SetLength(ref FHash, 0);
		}

		public override void Destroy()
		{
			SBUtils.Unit.ReleaseArray(ref FHash);
			base.Destroy();
		}
	}

	internal class TBinaryStrCompare : System.Collections.IComparer
	{
		public int Compare(object X, object Y)
		{
			int result;
			// Both operands must be strings; anything else, including null, raises an exception
			// instead of being ordered.
			if (!((X is System.String)) || !((Y is System.String)))
			{
				throw new Exception("Operands are not strings");
			}
			result = SBUtils.Unit.CompareArr(SBUtils.Unit.BytesOfString((string)(X)), SBUtils.Unit.BytesOfString((string)(Y)));
			return result;
		}
	}

	internal class TAnnotSortFunc : System.Collections.IComparer
	{
		public int Compare(object X, object Y)
		{
			int result;
			// Reference equality short-circuits, so an object compared with itself is equal
			// without reading any dictionary.
			if (X == Y)
			{
				result = 0;
				return result;
			}
			byte[] TitleA = null;
			byte[] TitleB = null;
			byte[] WindowPriority_A = null;
			byte[] WindowPriority_B = null;
			TitleA = SBUtils.Unit.EmptyArray();
			TitleB = SBUtils.Unit.EmptyArray();
			try
			{
				TElPDFDictionary DictA = X as TElPDFDictionary;
				TElPDFDictionary DictB = Y as TElPDFDictionary;
				WindowPriority_A = gwp(DictA);
				WindowPriority_B = gwp(DictB);
				result = SBUtils.Unit.CompareBuffers(WindowPriority_A, WindowPriority_B);
				if (result == 0)
				{
					TitleA = SBPDFCore.Unit.GetStringObjectFromDictionary(DictA, "NM", false);
					TitleB = SBPDFCore.Unit.GetStringObjectFromDictionary(DictB, "NM", false);
					// A missing or empty NM on X sorts X after Y, even when Y's NM is empty too.
					// Otherwise an empty NM on Y sorts Y after X, and two non-empty names are
					// compared as byte arrays.
					if (((TitleA != null) ? (((byte[])(TitleA)).Length) : (0)) == 0)
					{
						result = 1;
					}
					else
					{
						if (((TitleB != null) ? (((byte[])(TitleB)).Length) : (0)) == 0)
						{
							result = -1;
						}
						else
						{
							result = SBUtils.Unit.CompareArrays(TitleA, TitleB);
						}
					}
				}
			}
			finally
			{
				SBUtils.Unit.ReleaseArray(ref TitleA);
				SBUtils.Unit.ReleaseArray(ref TitleB);
				SBUtils.Unit.ReleaseArray(ref WindowPriority_A);
				SBUtils.Unit.ReleaseArray(ref WindowPriority_B);
			}

			return result;
		}

		/// <summary>
		/// Walks from Dict up the Parent chain, resolving indirect references, and keeps the last
		/// non-empty T string it sees, so the topmost ancestor with a T wins. For a field with T
		/// "b" whose parent has T "a", the result is "a". With no T anywhere it returns an empty
		/// array.
		/// </summary>
		private static byte[] gwp(TElPDFDictionary Dict)
		{
			byte[] result;
			TElPDFObject Priority = null;
			TElPDFDictionary TmpDict = Dict;
			byte[] WindowPriority = null;
			WindowPriority = SBUtils.Unit.EmptyArray();
			while (TmpDict != null)
			{
				Priority = TmpDict.GetItemByName("T");
				if ((Priority is TElPDFString))
				{
					result = ((TElPDFString)(Priority)).BinaryValue;
					if (((result != null) ? (((byte[])(result)).Length) : (0)) > 0)
					{
						WindowPriority = result;
					}
				}
				Priority = TmpDict.GetItemByName("Parent");
				if ((Priority is TElPDFRef) && (((TElPDFRef)(Priority)).Obj != null))
				{
					Priority = ((TElPDFRef)(Priority)).Obj.Obj;
				}
				if ((Priority is TElPDFDictionary))
				{
					TmpDict = Priority as TElPDFDictionary;
				}
				else
				{
					TmpDict = null;
				}
			}
			result = WindowPriority;
			return result;
		}
	}

	internal class TEmbeddedFilesSortFunc : System.Collections.IComparer
	{
		public int Compare(object X, object Y)
		{
			int result;
			result = SBUtils.Unit.CompareStr(((TElPDFNameValuePair)(X)).FName.Str, ((TElPDFNameValuePair)(Y)).FName.Str);
			return result;
		}
	}

	public class TElPDFByteRange : SBBaseClasses.TSBDisposableBase
	{
		private int FStartOffset;
		private int FCount;

		public int StartOffset
		{
			get
			{
				return FStartOffset;
			}

			set
			{
				FStartOffset = value;
			}
		}

		public int Count
		{
			get
			{
				return FCount;
			}

			set
			{
				FCount = value;
			}
		}

		public TElPDFByteRange() 
			: base()
		{
		}
	}
}
