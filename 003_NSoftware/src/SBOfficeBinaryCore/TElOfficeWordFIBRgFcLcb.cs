/*
 * Holds a raw blob stored as a 16-bit count of 8-byte units followed by that many units.
 * ChangeOffsets can add a shift to the 32-bit values the blob holds at fixed positions.
 */
using SBOfficeCommon;
namespace SBOfficeBinaryCore
{
	using System.IO;
	
	public class TElOfficeWordFIBRgFcLcb : TElOfficeBinaryObject
	{
		
		private byte[] FBlob;
		
		private void  SetBlob(byte[] Value)
		{
			FBlob = SBUtils.Unit.CloneArray(Value);
		}
		
		public TElOfficeWordFIBRgFcLcb() : base()
		{
			SBUtils.Unit.SetLength(ref FBlob, 0);
		}
		
		public override void  Destroy()
		{
			SBUtils.Unit.ReleaseArray(ref FBlob);
			base.Destroy();
		}
		
		public override void  SaveToStream(Stream Stream)
		{
			if (Stream == null)
				throw new EElOfficeWriteError(733956, "No Stream Available");
			
			// The count is the length divided by 8; for example, a 744-byte blob writes 93.
			GetBytes16(Stream, (ushort) (((FBlob == null)?0:FBlob.Length) >> 3));

			Stream.Write(FBlob, 0, (FBlob == null)?0:FBlob.Length);
		}
		
		/// <summary>
		/// Reads the count of 8-byte pairs and then that many pairs, as SaveToStream writes them.
		/// </summary>
		public override void  LoadFromStream(Stream Stream)
		{
			if (Stream == null)
				throw new EElOfficeReadError(733956, "No Stream Available");
			int Size = ReadUInt16(Stream) << 3;
			FBlob = new byte[Size];
			if (Stream.Read(FBlob, 0, Size) != Size)
				throw new EElOfficeReadError(733954, "Failed to read value");
		}
		public  void  ChangeOffsets(int Shift)
		{
			// Blobs shorter than 744 bytes are left untouched.
			if (Blob == null || Blob.Length < 744)
				return ;
			
			int Pos;
			int Value;
			// The value at byte 8 is shifted unconditionally, even when it is zero or negative.
			Value = Unit.BufferToInt32(FBlob, 8);
			Value += Shift;
			Unit.Int32ToBuffer(ref FBlob, 8, Value);
			Pos = 16;
			while (Pos < (Blob.Length - 8))
			{
				
				Value = Unit.BufferToInt32(FBlob, Pos);
				// Inside the loop only positive values are shifted, so zeros stay zero.
				if (Value > 0)
				{
					Value += Shift;
					Unit.Int32ToBuffer(ref FBlob, Pos, Value);
				}

				Pos += 8;
				// Example: from 48 the step gives 56, which is listed, so the next read is at 64.
				// From 192 the step gives 200, so the next read is at 216. Reads stop at 1312 or
				// when fewer than 8 bytes remain past the position.
				if ((Pos == 56) || (Pos == 112) || (Pos == 160) || (Pos == 360) ||
				    (Pos == 392) || (Pos == 552) || (Pos == 696) || (Pos == 864) || (Pos == 1048) ||
				    (Pos == 1160))
				{
					Pos += 8;
				}
				else if ((Pos == 200) || (Pos == 272) || (Pos == 304))
				{
					Pos += 16;
				}
				else if (Pos >= 1312)
				{
					break;
				}
			}
		}
		
		public byte[] Blob
		{
			get
			{
				return FBlob;
			}
			
			set
			{
				SetBlob(value);
			}
		}
	}
}
