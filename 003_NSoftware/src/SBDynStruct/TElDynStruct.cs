/*
 * Lays out C-style structure fields as bytes in a memory stream, so a structure can be turned into
 * a byte image and read back in the same field order. Derived classes override DoSerialize and
 * DoDeserialize to call the Write* and Read* helpers one field at a time. Serialize and
 * Deserialize clear the shared stream, run that hook, and hand back or take in the bytes. In C
 * padding mode, zero bytes are inserted before each field so it starts at a multiple of its own
 * size. Otherwise, each field gets a slot of at least FMaxFieldLength bytes. GetPointer pins the
 * serialized bytes so they can be passed by address.
 */
using System;
using SBConstants;
using SBUtils;
using SBStrUtils;
using SBX509;
using SBSharedResource;
using SBRDN;
using SBHexUtils;
using SBBaseClasses;


namespace SBDynStruct
{
	public partial class TElDynStruct : SBBaseClasses.TSBDisposableBase
	{
		
		/// <summary>
		/// Working stream for the whole class. Serialize, Deserialize and every Write/Read helper
		/// move its Position, so the helpers must be called in the same field order on both sides.
		/// </summary>
		protected internal System.IO.MemoryStream FMemStrm;

		/// <summary>
		/// Smallest slot width for scalars and short arrays when not in padding mode and FAlignment
		/// is not 1. WriteStruct and ReadStruct also use a nested structure's value as its slop
		/// alignment.
		/// </summary>
		protected internal int FMaxFieldLength;

		/// <summary>
		/// The value 1 turns off slot widening, so fields take their natural size. It is also the
		/// divisor in WriteArray's length formula.
		/// </summary>
		protected internal int FAlignment;

		protected internal int FPointerSize;

		protected internal int FLongIntSize;

		protected internal bool FAnsiCPaddingMode;

		/// <summary>
		/// Cached serialized length. The value -1, set by the constructor, means it has not been
		/// computed yet.
		/// </summary>
		protected internal int FSize;

		/// <summary>
		/// Address of the pinned FBuf, or zero when nothing is pinned. A nonzero value is the only
		/// marker that FHandle holds a live pin.
		/// </summary>
		protected internal IntPtr FPtr;

		protected internal byte[] FBuf;

		protected internal System.Runtime.InteropServices.GCHandle FHandle;

		/// <summary>
		/// Resetting FPtr to zero makes a second call do nothing, so a handle is never freed twice.
		/// </summary>
		protected internal void FreeNativeObjects()
		{
			if (!FPtr.Equals(IntPtr.Zero))
			{
				FHandle.Free();
				FPtr = new IntPtr(0);
			}
		}

		/// <summary>
		/// Slot width for a scalar of Len bytes, for example FAlignment 4, FMaxFieldLength 8, Len 2
		/// gives 8, and Len 16 gives 16.
		/// </summary>
		protected internal int GetReadLen(int Len)
		{
			int result;
			if (FAlignment == 1)
			{
				result = Len;
			}
			else
			{
				result = (int)SBUtils.__Global.Max(FMaxFieldLength, Len);
			}
			return result;
		}

		protected internal void WriteBuf(byte[] Buf)
		{
			// A null Buf writes no bytes.
			FMemStrm.Write(Buf, 0, (Buf != null) ? ((System.Array)Buf).Length : 0);
		}

		/// <summary>
		/// Returns a fresh array owned by the caller. If allocation or reading throws, the array is
		/// released before the exception is rethrown.
		/// </summary>
		protected internal byte[] ReadBuf(int Len)
		{
			byte[] Buf = new byte[0];
			byte[] result;
			try
			{
				SBUtils.__Global.SetLength(ref Buf, Len);
				FMemStrm.Read(Buf, 0, Len);
				result = Buf;
				return result;
			}
			catch
			{
				SBUtils.__Global.ReleaseArray(ref Buf);
				throw;
			}
		}

		/// <summary>
		/// Arr must already hold at least Len bytes.
		/// </summary>
		protected internal void ReadBuf(ref byte[] Arr, int Len)
		{
			FMemStrm.Read(Arr, 0, Len);
		}

		protected internal void WriteByte(byte Value)
		{
			byte[] Arr = null;
			// No slop is written first, because a one-byte field is aligned at any offset.
			if (FAnsiCPaddingMode)
			{
				try
				{
					SBUtils.__Global.SetLength(ref Arr, 1);
					Arr[0] = Value;
					WriteBuf(Arr);
				}
				finally
				{
					SBUtils.__Global.ReleaseArray(ref Arr);
				}
			}
			else
			{
				try
				{
					SBUtils.__Global.SetLength(ref Arr, GetReadLen(1));
					Arr[0] = Value;
					WriteBuf(Arr);
				}
				finally
				{
					SBUtils.__Global.ReleaseArray(ref Arr);
				}
			}
		}

		/// <summary>
		/// The number of bytes consumed must match what WriteByte wrote in the same mode, or every
		/// later field would be read from the wrong offset.
		/// </summary>
		protected internal byte ReadByte()
		{
			byte[] Arr = null;
			byte result;
			if (FAnsiCPaddingMode)
			{
				try
				{
					Arr = ReadBuf(1);
					result = Arr[0];
				}
				finally
				{
					SBUtils.__Global.ReleaseArray(ref Arr);
				}
			}
			else
			{
				try
				{
					Arr = ReadBuf(GetReadLen(1));
					result = Arr[0];
				}
				finally
				{
					SBUtils.__Global.ReleaseArray(ref Arr);
				}
			}
			return result;
		}

		protected internal void WriteShort(short Value)
		{
			byte[] Buf = null;
			if (FAnsiCPaddingMode)
			{
				// Pads the stream to an even offset before the two value bytes.
				WriteSlop(2);
				try
				{
					Buf = SBUtils.__Global.ZeroArray(2);
					// Like WriteInt and WriteInt64, a short is written low byte first.
					Buf[1] = (byte)((Value >> 8) & 255);
					Buf[0] = (byte)((int)Value & 255);
					WriteBuf(Buf);
				}
				finally
				{
					SBUtils.__Global.ReleaseArray(ref Buf);
				}
			}
			else
			{
				try
				{
					// The slot is zero-filled, so with a width of 8 the two value bytes are
					// followed by six zero bytes.
					Buf = SBUtils.__Global.ZeroArray(GetReadLen(2));
					Buf[1] = (byte)((Value >> 8) & 255);
					Buf[0] = (byte)((int)Value & 255);
					WriteBuf(Buf);
				}
				finally
				{
					SBUtils.__Global.ReleaseArray(ref Buf);
				}
			}
		}

		protected internal void WriteInt(int Value)
		{
			byte[] Buf = null;
			if (FAnsiCPaddingMode)
			{
				WriteSlop(4);
				try
				{
					Buf = SBUtils.__Global.ZeroArray(4);
					Buf[3] = (byte)((Value >> 24) & 255);
					Buf[2] = (byte)((Value >> 16) & 255);
					Buf[1] = (byte)((Value >> 8) & 255);
					Buf[0] = (byte)(Value & 255);
					WriteBuf(Buf);
				}
				finally
				{
					SBUtils.__Global.ReleaseArray(ref Buf);
				}
			}
			else
			{
				try
				{
					Buf = SBUtils.__Global.ZeroArray(GetReadLen(4));
					Buf[3] = (byte)((Value >> 24) & 255);
					Buf[2] = (byte)((Value >> 16) & 255);
					Buf[1] = (byte)((Value >> 8) & 255);
					Buf[0] = (byte)(Value & 255);
					WriteBuf(Buf);
				}
				finally
				{
					SBUtils.__Global.ReleaseArray(ref Buf);
				}
			}
		}

		/// <summary>
		/// Sizes other than 4 and 8 write nothing. With size 4, only the low 32 bits are kept.
		/// </summary>
		protected internal void WriteLongInt(long Value)
		{
			if (FLongIntSize == 8)
			{
				WriteInt64(Value);
			}
			else
			{
				if (FLongIntSize == 4)
				{
					WriteInt((int)Value);
				}
			}
		}

		/// <summary>
		/// Sizes other than 4 and 8 read nothing and return 0.
		/// </summary>
		protected internal long ReadLongInt()
		{
			long result = 0;
			if (FLongIntSize == 4)
			{
				result = ReadInt();
			}
			else
			{
				if (FLongIntSize == 8)
				{
					result = ReadInt64();
				}
			}
			return result;
		}

		protected internal void WriteInt64(long Value)
		{
			byte[] Buf = null;
			if (FAnsiCPaddingMode)
			{
				WriteSlop(8);
				try
				{
					Buf = SBUtils.__Global.ZeroArray(8);
					Buf[7] = (byte)(((long)(Value >> 56)) & 255L);
					Buf[6] = (byte)(((long)(Value >> 48)) & 255L);
					Buf[5] = (byte)(((long)(Value >> 40)) & 255L);
					// The int cast keeps the low 32 bits of the shifted value, so masking still
					// yields bits 32 to 39.
					Buf[4] = (byte)(((long)((int)(Value >> 32))) & 255L);
					Buf[3] = (byte)(((long)(Value >> 24)) & 255L);
					Buf[2] = (byte)(((long)(Value >> 16)) & 255L);
					Buf[1] = (byte)(((long)(Value >> 8)) & 255L);
					Buf[0] = (byte)(Value & 255L);
					WriteBuf(Buf);
				}
				finally
				{
					SBUtils.__Global.ReleaseArray(ref Buf);
				}
			}
			else
			{
				try
				{
					Buf = SBUtils.__Global.ZeroArray(GetReadLen(8));
					Buf[7] = (byte)(((long)(Value >> 56)) & 255L);
					Buf[6] = (byte)(((long)(Value >> 48)) & 255L);
					Buf[5] = (byte)(((long)(Value >> 40)) & 255L);
					Buf[4] = (byte)(((long)((int)(Value >> 32))) & 255L);
					Buf[3] = (byte)(((long)(Value >> 24)) & 255L);
					Buf[2] = (byte)(((long)(Value >> 16)) & 255L);
					Buf[1] = (byte)(((long)(Value >> 8)) & 255L);
					Buf[0] = (byte)(Value & 255L);
					WriteBuf(Buf);
				}
				finally
				{
					SBUtils.__Global.ReleaseArray(ref Buf);
				}
			}
		}

		/// <summary>
		/// In padding mode, the bytes go out raw, with no slop or trailing padding.
		/// </summary>
		protected internal void WriteArray(byte[] Value)
		{
			byte[] Arr;
			if (FAnsiCPaddingMode)
			{
				WriteBuf(Value);
			}
			else
			{
				if ((FAlignment != 1) && (((Value != null) ? ((System.Array)Value).Length : 0) <= FMaxFieldLength))
				{
					Arr = SBUtils.__Global.ZeroArray(FMaxFieldLength);
				}
				else
				{
					// The length is the array length plus that length modulo FAlignment. With
					// FAlignment 1, this is just the array length.
					Arr = SBUtils.__Global.ZeroArray(((Value != null) ? ((System.Array)Value).Length : 0) + ((Value != null) ? ((System.Array)Value).Length : 0) % FAlignment);
				}
				try
				{
					SBUtils.__Global.SBMove(Value, 0, Arr, 0, (Value != null) ? ((System.Array)Value).Length : 0);
					WriteBuf(Arr);
				}
				finally
				{
					SBUtils.__Global.ReleaseArray(ref Arr);
				}
			}
		}

		/// <summary>
		/// Has to size the read exactly as WriteArray sized the write, so the stream stays in step
		/// with the fields that follow.
		/// </summary>
		protected internal byte[] ReadArray(int Len)
		{
			byte[] TotalBuf = null;
			int NeededLen;
			byte[] result;
			try
			{
				if (FAnsiCPaddingMode)
				{
					result = ReadBuf(Len);
				}
				else
				{
					if (FAlignment == 1)
					{
						NeededLen = Len;
					}
					else
					{
						if (Len <= FMaxFieldLength)
						{
							NeededLen = FMaxFieldLength;
						}
						else
						{
							NeededLen = Len + Len % FAlignment;
						}
					}
					TotalBuf = ReadBuf(NeededLen);
					// Keeps only the first Len bytes and drops the trailing slot padding.
					result = SBStrUtils.__Global.SBCopy(TotalBuf, 0, Len);
				}
				return result;
			}
			finally
			{
				SBUtils.__Global.ReleaseArray(ref TotalBuf);
			}
		}

		/// <summary>
		/// Pointer sizes other than 4 and 8 write nothing.
		/// </summary>
		protected internal void WritePtr(IntPtr Value)
		{
			if (FPointerSize == 4)
			{
				WriteInt(Value.ToInt32());
			}
			else
			{
				if (FPointerSize == 8)
				{
					WriteInt64(Value.ToInt64());
				}
			}
		}

		/// <summary>
		/// Reads 4 or 8 bytes according to FPointerSize and throws for any other size.
		/// </summary>
		protected internal IntPtr ReadPtr(IntPtr OldPtr)
		{
			long i;
			if (FPointerSize == 4)
			{
				i = ReadInt();
			}
			else
			{
				if (FPointerSize == 8)
				{
					i = ReadInt64();
				}
				else
				{
					throw new SBBaseClasses.ESecureBlackboxError("Unknown bitness");
				}
			}
			IntPtr result = new IntPtr(0);
			if (FPointerSize == 4)
			{
				// The unchecked cast keeps the 32-bit pattern that ReadInt produced.
				result = new IntPtr(unchecked((int)i));
			}
			else
			{
				if (FPointerSize == 8)
				{
					result = new IntPtr(i);
				}
			}
			return result;
		}

		protected internal IntPtr ReadPtr()
		{
			return ReadPtr(new IntPtr(0));
		}

		/// <summary>
		/// Gives the nested structure this structure's alignment and size settings before
		/// serializing it, so both use one layout. In padding mode, the nested bytes start at a
		/// multiple of its MaxFieldLength.
		/// </summary>
		protected internal void WriteStruct(TElDynStruct Value)
		{
			byte[] Buf = null;
			Value.Alignment = FAlignment;
			Value.PointerSize = FPointerSize;
			Value.LongIntSize = FLongIntSize;
			try
			{
				Buf = Value.Serialize();
				if (FAnsiCPaddingMode)
				{
					WriteSlop(Value.MaxFieldLength);
				}
				WriteArray(Buf);
			}
			finally
			{
				SBUtils.__Global.ReleaseArray(ref Buf);
			}
		}

		/// <summary>
		/// Mirrors WriteStruct: same settings copy, same slop, then a read of Value.Size bytes.
		/// </summary>
		protected internal void ReadStruct(TElDynStruct Value)
		{
			byte[] Buf = null;
			Value.Alignment = FAlignment;
			Value.PointerSize = FPointerSize;
			Value.LongIntSize = FLongIntSize;
			if (FAnsiCPaddingMode)
			{
				ReadSlop(Value.MaxFieldLength);
			}
			try
			{
				// Value.Size may serialize Value once on its own stream to learn its length.
				Buf = ReadArray(Value.Size);
				Value.Deserialize(Buf);
			}
			finally
			{
				SBUtils.__Global.ReleaseArray(ref Buf);
			}
		}

		/// <summary>
		/// Computed once by a full Serialize call, then reused from FSize.
		/// </summary>
		protected internal int GetSize()
		{
			byte[] X = null;
			if (FSize < 0)
			{
				try
				{
					X = Serialize();
					FSize = ((X != null) ? ((System.Array)X).Length : 0);
				}
				finally
				{
					SBUtils.__Global.ReleaseArray(ref X);
				}
			}
			int result = FSize;
			return result;
		}

		/// <summary>
		/// Pads with zeros up to the next multiple of Alignment. For example, at position 5 with
		/// Alignment 4, m is 1 and 3 bytes are written, reaching 8.
		/// </summary>
		protected internal void WriteSlop(int Alignment)
		{
			byte[] tmp;
			int tmp2;
			if (Alignment < 2)
			{
				return;
			}
			int m = (int)(FMemStrm.Position % Alignment);
			if (m == 0)
			{
				return;
			}
			tmp2 = Alignment - m;
			tmp = SBUtils.__Global.ZeroArray(tmp2);
			WriteBuf(tmp);
		}

		/// <summary>
		/// Skips the same number of bytes that WriteSlop would write at this position, and discards
		/// them.
		/// </summary>
		protected internal void ReadSlop(int Alignment)
		{
			byte[] tmp;
			int tmp2;
			if (Alignment < 2)
			{
				return;
			}
			int m = (int)(FMemStrm.Position % Alignment);
			if (m == 0)
			{
				return;
			}
			tmp2 = Alignment - m;
			tmp = ReadBuf(tmp2);
		}


		/// <summary>
		/// Override to write fields in order with the Write* helpers. The base version writes
		/// nothing.
		/// </summary>
		protected internal virtual void DoSerialize()
		{
		}

		protected internal virtual void DoDeserialize()
		{
		}

		/// <summary>
		/// The stream is created here, so the helpers can be used right away.
		/// </summary>
		public TElDynStruct(int Alignment, int PointerSize, int LongIntSize, bool AnsiCPaddingMode) : base()
		{
			FMemStrm = new System.IO.MemoryStream();
			FAlignment = Alignment;
			FPointerSize = PointerSize;
			FLongIntSize = LongIntSize;
			FAnsiCPaddingMode = AnsiCPaddingMode;
			FSize = -1;
		}
		
		/// <summary>
		/// The stream is passed through an object variable, because FreeAndNil takes an object by
		/// reference. Afterwards, any pinned buffer is unpinned.
		/// </summary>
		public override void Destroy()
		{
			object tmpFMemStrm;
			tmpFMemStrm = FMemStrm;
			SBUtils.__Global.FreeAndNil(ref tmpFMemStrm);
			FMemStrm = (System.IO.MemoryStream)tmpFMemStrm;
			FreeNativeObjects();
			base.Destroy();
		}

		/// <summary>
		/// Truncating the stream first makes DoSerialize write from offset 0. The rewind afterwards
		/// lets ReadBuf copy everything out.
		/// </summary>
		public byte[] Serialize()
		{
			byte[] result = SBUtils.__Global.EmptyArray();
			FMemStrm.SetLength(0);
			DoSerialize();
			FMemStrm.Position = 0;
			result = ReadBuf((int)FMemStrm.Length);
			FMemStrm.Position = 0;
			return result;
		}

		/// <summary>
		/// Loads Buf into the emptied stream and rewinds it, so DoDeserialize reads fields from the
		/// start.
		/// </summary>
		public void Deserialize(byte[] Buf)
		{
			FMemStrm.SetLength(0);
			WriteBuf(Buf);
			FMemStrm.Position = 0;
			DoDeserialize();
		}

		/// <summary>
		/// Rereads FBuf, the array GetPointer pinned, so bytes written through that pointer are
		/// picked up. Throws if nothing is pinned.
		/// </summary>
		public void Deserialize()
		{
			if (!FPtr.Equals(IntPtr.Zero))
			{
				Deserialize(FBuf);
			}
			else
			{
				throw new SBBaseClasses.ESecureBlackboxError("No internal data to deserialize");
			}
		}

		/// <summary>
		/// Any earlier pin is released first, so only one buffer is held. The pointer stays valid
		/// until the next GetPointer, FreeNativeObjects or Destroy.
		/// </summary>
		public IntPtr GetPointer()
		{
			IntPtr result;
			if (!FPtr.Equals(IntPtr.Zero))
			{
				FreeNativeObjects();
			}
			FBuf = Serialize();
			// Pinning keeps the garbage collector from moving FBuf while its address is in use.
			FHandle = System.Runtime.InteropServices.GCHandle.Alloc(FBuf, System.Runtime.InteropServices.GCHandleType.Pinned);
			FPtr = System.Runtime.InteropServices.Marshal.UnsafeAddrOfPinnedArrayElement(FBuf as System.Array, 0);
			result = FPtr;
			return result;
		}

		public int MaxFieldLength
		{
			get
			{
				return FMaxFieldLength;
			}
		}

		public int Alignment
		{
			get
			{
				return FAlignment;
			}
			set
			{
				FAlignment = value;
			}
		}

		public int PointerSize
		{
			get
			{
				return FPointerSize;
			}
			set
			{
				FPointerSize = value;
			}
		}

		public int LongIntSize
		{
			get
			{
				return FLongIntSize;
			}
			set
			{
				FLongIntSize = value;
			}
		}

		public bool AnsiCPaddingMode
		{
			get
			{
				return FAnsiCPaddingMode;
			}
			set
			{
				FAnsiCPaddingMode = value;
			}
		}

		/// <summary>
		/// Cached after the first call. See GetSize.
		/// </summary>
		public int Size
		{
			get
			{
				return GetSize();
			}
		}

		/// <summary>
		/// The array most recently pinned by GetPointer, or null before the first call.
		/// </summary>
		public byte[] Buffer
		{
			get
			{
				return FBuf;
			}
		}

	}
}
