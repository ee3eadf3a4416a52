/*
 * A growable byte buffer that sits between a stream and a charset converter. On input, GetByte
 * reads from the stream one byte at a time and keeps each byte. ReturnByte and ReturnBytes step
 * back so kept bytes are served again before the stream is read further. CheckString uses this to
 * match a byte pattern without consuming it on a miss. On output, Put, PutByte and PutWordLE
 * append at the position, and Flush writes the bytes to a stream and empties the buffer. All
 * members share the data array, the position and the size.
 */
using System.IO;
using SBChSConvBase;

namespace SBChSConv
{
	public partial class TPlConvBuffer : IPlConvBuffer 
    {
    
		/// <summary>
		/// FSize counts the valid bytes and FPosition is the next index to read or write. The
		/// array's capacity grows in multiples of 8.
		/// </summary>
		private byte[] FData;
		private int FPosition;
		private int FSize;

		protected void Clear(bool LeaveUnprocessedData = false)
	    {
		    // With LeaveUnprocessedData, the unread bytes are moved to the front. For example,
		    // FSize 10 and FPosition 6 leave 4 bytes, with FPosition 0.
		    if (FSize != FPosition & LeaveUnprocessedData)
		    {
			    SBUtils.__Global.SBMove(FData, FPosition, FData, 0, FSize - FPosition);
			    FSize = FSize - FPosition;
			    FPosition = 0;
		    }
		    else
		    {
			    FSize = 0;
			    FPosition = 0;
		    }
	    }
        void IPlConvBuffer.Clear (bool LeaveUnprocessedData)
        {
            this.Clear (LeaveUnprocessedData);
        }
	    protected void Restart()
	    {
		    FPosition = 0;
	    }
        void IPlConvBuffer.Restart ()
        {
            this.Restart ();
        }
	    protected void SetDataLen(int Value)
	    {
		    SBUtils.__Global.SetLength(ref FData, Value);
	    }

	    public bool CheckString(System.IO.Stream Stream, byte[] Str, int Shift = 0)
	    {
		    int I;
		    int SPos;
		    bool Result;
		    // SPos keeps the start so that a failed match rewinds and consumes nothing.
		    SPos = FPosition;
		    int StrLen;
		    if (Str != null)
		    {
			    StrLen = Str.Length;
		    }
		    else
		    {
			    StrLen = 0;
		    }
		    // A null or empty Str gives false and leaves the position where it was.
		    Result = StrLen > 0;
		    // The loop compares FSize with SPos + StrLen, so bytes are pulled until the buffer
		    // holds StrLen bytes from the current position on.
		    while (Result && FSize < SPos + StrLen)
			    GetByte(Stream, ref Result);
		    if (Result)
		    {
			    for (I = 0; I <= StrLen - 1; ++I)
			    {
				    // Each buffered byte must equal the pattern byte plus Shift. For example,
				    // Shift 0x20 lets pattern 'A' (65) match byte 'a' (97).
				    Result = FData[I + SPos] == Str[I + 0] + Shift;
				    if (!Result)
					    break;
			    }
		    }
		    if (Result)
		    {
			    FPosition = SPos + StrLen;
		    }
		    else
		    {
			    FPosition = SPos;
		    }
		    return Result;
	    }

        public byte GetByte (System.IO.Stream Stream, ref bool Exists)
	    {
		    byte Result;
		    int Tmp;
		    // Bytes already kept before FSize are served first, and the stream is read only after
		    // them.
		    if (FSize > 0 && FPosition < FSize)
		    {
			    Exists = true;
			    if ((FData != null ? FData.Length : 0) < FSize)
				    Exists = true;
			    Result = FData[FPosition];
			    ++FPosition;
		    }
		    else
		    {
			    Tmp = Stream.ReadByte();
			    if (Tmp >= 0)
			    {
				    Exists = true;
				    Result = (byte) Tmp;
				    ++FSize;
				    if ((FData != null ? FData.Length : 0) < FSize)
					    this.SetDataLen((FSize + 7) & ~7);
				    FData[FPosition] = Result;
				    ++FPosition;
			    }
			    else
			    {
				    // At the end of the stream, Exists becomes false and 0 is returned, with
				    // position and size unchanged.
				    Exists = false;
				    Result = 0;
			    }
		    }
		    return Result;
	    }
        public void ReturnByte ()
	    {
		    --FPosition;
	    }
        public void ReturnByte (byte Value)
	    {
		    --FPosition;
		    FData[FPosition] = Value;
	    }
        /// <summary>
        /// Steps back Count bytes, stopping at zero, so GetByte serves those bytes again.
        /// </summary>
        public void ReturnBytes (int Count)
	    {
		    FPosition -= Count;
		    if (FPosition < 0)
			    FPosition = 0;
        }
        public void Flush (Stream Stream)
        {
		    if (FSize == 0)
			    return;
		    // Writes the bytes before FPosition, not FSize, then empties the buffer. An empty
		    // buffer writes nothing.
		    TElNativeStreamHelper.WriteBuffer(Stream, FData, 0, FPosition);
		    FPosition = 0;
		    FSize = 0;
        }
        public void Put (byte[] Data, int Offset, int Count)
	    {
		    // The size grows before the copy so the capacity check covers the new bytes, which
		    // land at FPosition.
		    FSize += Count;
		    if ((FData != null ? FData.Length : 0) < FSize)
			    this.SetDataLen((FSize + 7) & ~7);
		    SBUtils.__Global.SBMove(Data, Offset, FData, FPosition, Count);
		    FPosition += Count;
	    }
        public void PutByte (byte Value)
	    {
		    ++FSize;
		    if ((FData != null ? FData.Length : 0) < FSize)
			    this.SetDataLen((FSize + 7) & ~7);
		    FData[FPosition] = Value;
		    ++FPosition;
	    }
        public void PutWordLE (ushort Value)
	    {
		    FSize += 2;
		    if ((FData != null ? FData.Length : 0) < FSize)
			    this.SetDataLen((FSize + 7) & ~7);
		    // The low byte goes first, so 0xFEFF is stored as FF FE.
		    FData[FPosition] = (byte) (Value & 0xFF);
		    FData[FPosition + 1] = (byte) ((Value >> 8) & 0xFF);
		    FPosition += 2;
        }
        public byte RevokeByte ()
        {
		    // Removes the last written byte and returns it, shrinking both the size and the
		    // position.
		    --FSize;
		    --FPosition;
			    byte result = FData[FPosition];
			    return result;
        }
	}
}
