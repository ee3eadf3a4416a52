/*
 * Provides conditional value pickers and bounds-checked array containers. TSBDataArray stores
 * every element as a long and zeroes it on construction. The typed array classes convert through
 * its GetArrayData and SetArrayData. TSBByteDataArray keeps the same layout with byte storage.
 * Array pointers wrap a TSBDataArray with a movable Offset added to each index, so several
 * pointers can view one shared array at different positions. The "on" view classes only hold a
 * base array and an offset.
 */
using System;
using System.Runtime.Serialization;
using SBBzip2BaseTypes;
using SBStrUtils;
using SBUtils;
using SBConstants;
using SBBaseClasses;

namespace SBBzip2Utils
{
	public class __Global
	{
		/// <summary>
		/// Returns ATrue when AValue is set and AFalse otherwise; unlike the ?: operator, the
		/// caller evaluates both arguments before the choice.
		/// </summary>
		public static int IfThenInt(bool AValue, int ATrue, int AFalse)
		{
			int ResultValue = 0;
			if (AValue)
			{
				ResultValue = ATrue;
			}
			else
			{
				ResultValue = AFalse;
			}
			return ResultValue;
		}
		/// <summary>
		/// Same choice as IfThenInt for 64-bit values, so nothing is narrowed to int.
		/// </summary>
		public static long IfThenInt64(bool AValue, long ATrue, long AFalse)
		{
			long ResultValue = 0;
			if (AValue)
			{
				ResultValue = ATrue;
			}
			else
			{
				ResultValue = AFalse;
			}
			return ResultValue;
		}
		public static double IfThenDouble(bool AValue, double ATrue, double AFalse)
		{
			double ResultValue = 0;
			if (AValue)
			{
				ResultValue = ATrue;
			}
			else
			{
				ResultValue = AFalse;
			}
			return ResultValue;
		}
		public static uint IfThenUInt32(bool AValue, uint ATrue, uint AFalse)
		{
			uint ResultValue = 0;
			if (AValue)
			{
				ResultValue = ATrue;
			}
			else
			{
				ResultValue = AFalse;
			}
			return ResultValue;
		}
		public __Global()
		{
		}
	}

	public class Unit : __Global
	{
		public Unit() : base()
		{
		}
	}

	/// <summary>
	/// Exception type for out-of-range indexes, with the four usual exception constructors,
	/// including the serialization one.
	/// </summary>
	public class ERangeError : System.ArithmeticException
	{
		public ERangeError(String message, Exception innerException) : base(message, innerException)
		{
		}
		public ERangeError(String message) : base(message)
		{
		}
		public ERangeError(	System.Runtime.Serialization.SerializationInfo info, StreamingContext context) : base(info, context)
		{
		}
		public ERangeError() : base()
		{
		}
	}

	/// <summary>
	/// Byte view over the long storage: SetData(200, 4) stores 200L and GetData(4) casts it back to
	/// 200.
	/// </summary>
	public class TSBByteArray : TSBDataArray
	{
		public byte GetData(int Index)
		{
			byte ResultValue = default(byte);
			ResultValue = (byte)GetArrayData(Index);
			return ResultValue;
		}
		public void SetData(byte Data, int Index)
		{
			SetArrayData(Data, Index);
		}
		public TSBByteArray(int Len) : base(Len)
		{
		}
	}

	/// <summary>
	/// Fixed-length array whose elements are all long, so every typed subclass and pointer shares
	/// one storage format.
	/// </summary>
	public class TSBDataArray : TSBDisposableBase
	{
		private System.Array Data_Array;
		private int Data_Length;
		public TSBDataArray(int Len)
		{
			// typeof(long) makes a long[], so GetValue returns boxed longs and the (long) unbox on
			// read matches exactly.
			Data_Array = System.Array.CreateInstance(typeof(long), Len);
			Data_Length = Len;
			int I = 0;
			// Zeroes each element through SetArrayData; a Len of 0 skips the loop, while a
			// negative Len makes CreateInstance throw first.
			while (I != Len)
			{
				SetArrayData(0, I);
				I++;
			}
		}
		/// <summary>
		/// Hands the storage to SBUtils.ReleaseArray, then runs the base teardown.
		/// </summary>
		public override void Destroy()
		{
			SBUtils.__Global.ReleaseArray(ref Data_Array);
			base.Destroy();
		}
		/// <summary>
		/// Valid indexes run from 0 to Data_Length - 1; any other index returns 0 without reading
		/// Data_Array.
		/// </summary>
		public long GetArrayData(int Index)
		{
			long ResultValue = 0;
			if ((Index >= Data_Length) || (Index < 0))
			{
				new ERangeError("Out of index!");
				ResultValue = 0;
			}
			else
			{
				ResultValue = (long)Data_Array.GetValue(Index);
			}
			return ResultValue;
		}
		/// <summary>
		/// Writes only for indexes from 0 to Data_Length - 1; any other index leaves the array
		/// unchanged.
		/// </summary>
		public void SetArrayData(long Data, int Index)
		{
			if ((Index >= Data_Length) || (Index < 0))
			{
				new ERangeError("Out of index!");
			}
			else
			{
				Data_Array.SetValue(Data, Index);
			}
		}
	}

	/// <summary>
	/// Byte-typed pointer that forwards to TSBArrayPointer, so Offset is applied, and casts each
	/// long read back to byte.
	/// </summary>
	public class TSBByteArrayPointer : TSBArrayPointer
	{
		public void SetData(byte Data, int Index)
		{
			base.SetData(Data, Index);
		}
		public byte GetData(int Index)
		{
			byte ResultValue = 0;
			ResultValue = (byte)base.GetData(Index);
			return ResultValue;
		}
		public byte GetAtPtr()
		{
			byte ResultValue = 0;
			ResultValue = (byte)base.GetAtPtr();
			return ResultValue;
		}
		public TSBByteArrayPointer(TSBDataArray Base, string ParentName) : base(Base, ParentName)
		{
		}
	}

	/// <summary>
	/// Movable cursor over a shared TSBDataArray: with Offset 3, GetData(2) reads element 5 and
	/// GetAtPtr reads element 3.
	/// </summary>
	public class TSBArrayPointer : TSBDisposableBase
	{
		public TSBDataArray Base_Array;
		public int Offset;
		public TSBArrayPointer(TSBDataArray Base, string ParentName)
		{
			this.Base_Array = Base;
			this.Offset = 0;
		}
		/// <summary>
		/// Base_Array is left alone here; it is released only through the array's own Destroy.
		/// </summary>
		public override void Destroy()
		{
			base.Destroy();
		}
		public void SetData(long Data, int Index)
		{
			Base_Array.SetArrayData(Data, Index + Offset);
		}
		/// <summary>
		/// Moves the cursor relatively, so Offset 5 with IncOffset(-2) gives 3; range is checked
		/// only when the array is accessed.
		/// </summary>
		public void IncOffset(int Index)
		{
			Offset = Offset + Index;
		}
		/// <summary>
		/// Sets the cursor absolutely, unlike IncOffset.
		/// </summary>
		public void SetOffset(int Index)
		{
			Offset = Index;
		}
		public long GetData(int Index)
		{
			long ResultValue = 0;
			ResultValue = Base_Array.GetArrayData(Index + Offset);
			return ResultValue;
		}
		/// <summary>
		/// Reads the element at the cursor, the same as GetData(0).
		/// </summary>
		public long GetAtPtr()
		{
			long ResultValue = 0;
			ResultValue = Base_Array.GetArrayData(Offset);
			return ResultValue;
		}
		public void SetAtPtr(long Data)
		{
			Base_Array.SetArrayData(Data, Offset);
		}
	}

	/// <summary>
	/// Int32 view: long holds every int, so -1 is stored as -1L and read back as -1.
	/// </summary>
	public class TSBInt32Array : TSBDataArray
	{
		public int GetData(int Index)
		{
			int ResultValue = default(int);
			ResultValue = (int)GetArrayData(Index);
			return ResultValue;
		}
		public void SetData(int Data, int Index)
		{
			SetArrayData(Data, Index);
		}
		public TSBInt32Array(int Len) : base(Len)
		{
		}
	}

	/// <summary>
	/// UInt32 view: every uint fits in a long without a sign change, so 4000000000 round-trips
	/// unchanged.
	/// </summary>
	public class TSBUInt32Array : TSBDataArray
	{
		public uint GetData(int Index)
		{
			uint ResultValue = default(uint);
			ResultValue = (uint)GetArrayData(Index);
			return ResultValue;
		}
		public void SetData(uint Data, int Index)
		{
			SetArrayData(Data, Index);
		}
		public TSBUInt32Array(int Len) : base(Len)
		{
		}
	}

	/// <summary>
	/// These uint overloads hide the long ones of TSBArrayPointer and cast results to uint.
	/// </summary>
	public class TSBUInt32ArrayPointer : TSBArrayPointer
	{
		public void SetData(uint Data, int Index)
		{
			base.SetData(Data, Index);
		}
		public uint GetData(int Index)
		{
			uint ResultValue = 0;
			ResultValue = (uint)base.GetData(Index);
			return ResultValue;
		}
		public uint GetAtPtr()
		{
			uint ResultValue = 0;
			ResultValue = (uint)base.GetAtPtr();
			return ResultValue;
		}
		public void SetAtPtr(uint Data)
		{
			base.SetAtPtr(Data);
		}
		public TSBUInt32ArrayPointer(TSBDataArray Base, string ParentName) : base(Base, ParentName)
		{
		}
	}

	/// <summary>
	/// Holds a TSBUInt32Array and an offset starting at 0, with no access methods; Destroy leaves
	/// the base array alone.
	/// </summary>
	public class TSBUInt16onUInt32Array : TSBDisposableBase
	{
		public TSBUInt32Array Base_Array;
		public long Offset;
		public TSBUInt16onUInt32Array(TSBUInt32Array Base, string ParentName)
		{
			this.Base_Array = Base;
			this.Offset = 0;
		}
		public override void Destroy()
		{
			base.Destroy();
		}
	}

	/// <summary>
	/// Same shape as TSBUInt16onUInt32Array: a base array and an offset starting at 0.
	/// </summary>
	public class TSBByteonUInt32Array : TSBDisposableBase
	{
		public TSBUInt32Array Base_Array;
		public long Offset;
		public TSBByteonUInt32Array(TSBUInt32Array Base, string ParentName)
		{
			this.Base_Array = Base;
			this.Offset = 0;
		}
		public override void Destroy()
		{
			base.Destroy();
		}
	}

	/// <summary>
	/// UInt16 view over the long storage.
	/// </summary>
	public class TSBUInt16Array : TSBDataArray
	{
		public ushort GetData(int Index)
		{
			ushort ResultValue = default(ushort);
			ResultValue = (ushort)GetArrayData(Index);
			return ResultValue;
		}
		public void SetData(ushort Data, int Index)
		{
			SetArrayData(Data, Index);
		}
		public TSBUInt16Array(int Len) : base(Len)
		{
		}
	}

	/// <summary>
	/// Same bounds-checked layout as TSBDataArray, but stored as a byte[] and not derived from it,
	/// so TSBArrayPointer cannot wrap it.
	/// </summary>
	public class TSBByteDataArray : TSBDisposableBase
	{
		private System.Array Data_Array;
		private int Data_Length;
		public TSBByteDataArray(int Len)
		{
			Data_Array = System.Array.CreateInstance(typeof(byte), Len);
			Data_Length = Len;
			int I = 0;
			while (I != Len)
			{
				SetArrayData(0, I);
				I++;
			}
		}
		public override void Destroy()
		{
			SBUtils.__Global.ReleaseArray(ref Data_Array);
			base.Destroy();
		}
		/// <summary>
		/// GetValue yields a boxed byte here, which the (byte) unbox requires; out-of-range indexes
		/// return 0.
		/// </summary>
		public byte GetArrayData(int Index)
		{
			byte ResultValue = 0;
			if ((Index >= Data_Length) || (Index < 0))
			{
				new ERangeError("Out of index!");
				ResultValue = 0;
			}
			else
			{
				ResultValue = (byte)Data_Array.GetValue(Index);
			}
			return ResultValue;
		}
		public void SetArrayData(byte Data, int Index)
		{
			if ((Index >= Data_Length) || (Index < 0))
			{
				new ERangeError("Out of index!");
			}
			else
			{
				Data_Array.SetValue(Data, Index);
			}
		}
	}

	/// <summary>
	/// Int16 view; negative shorts round-trip through the long storage the same way as in
	/// TSBInt32Array.
	/// </summary>
	public class TSBInt16Array : TSBDataArray
	{
		public short GetData(int Index)
		{
			short ResultValue = default(short);
			ResultValue = (short)GetArrayData(Index);
			return ResultValue;
		}
		public void SetData(short Data, int Index)
		{
			SetArrayData(Data, Index);
		}
		public TSBInt16Array(int Len) : base(Len)
		{
		}
	}

	/// <summary>
	/// The constructor never assigns Offset, so it keeps the long default of 0.
	/// </summary>
	public class TSBUInt16onByteArray : TSBDisposableBase
	{
		public TSBByteArray Base_Array;
		public long Offset;
		public TSBUInt16onByteArray(TSBByteArray Base, string ParentName)
		{
			this.Base_Array = Base;
		}
		public override void Destroy()
		{
			base.Destroy();
		}
	}

	/// <summary>
	/// Int32-typed pointer; index offsetting comes from TSBArrayPointer.
	/// </summary>
	public class TSBInt32ArrayPointer : TSBArrayPointer
	{
		public void SetData(int Data, int Index)
		{
			base.SetData(Data, Index);
		}
		public int GetData(int Index)
		{
			int ResultValue = 0;
			ResultValue = (int)base.GetData(Index);
			return ResultValue;
		}
		public int GetAtPtr()
		{
			int ResultValue = 0;
			ResultValue = (int)base.GetAtPtr();
			return ResultValue;
		}
		public void SetAtPtr(int Data)
		{
			base.SetAtPtr(Data);
		}
		public TSBInt32ArrayPointer(TSBDataArray Base, string ParentName) : base(Base, ParentName)
		{
		}
	}
}
