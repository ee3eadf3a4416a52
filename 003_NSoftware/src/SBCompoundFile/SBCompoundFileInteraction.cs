/*
 * Adds typed access on top of the base virtual stream: the table stream moves 32-bit unsigned
 * values as four little-endian bytes, and the directory stream moves directory entries as 128-byte
 * records converted by helpers in SBCompoundFileBase. Each method fills a buffer, hands it to the
 * inherited Read or Write, and returns that call's byte count, so callers spot short transfers by
 * comparing it with 4 or 128.
 */
using System;

using SBUtils;

namespace SBCompoundFile
{
public class TElCompoundFileTableStream : TElCompoundFileVirtualStream
{
	public TElCompoundFileTableStream(TElCompoundFileStorage Storage) : 
			base(Storage)
	{
	}

	public TElCompoundFileTableStream(TElCompoundFileStorage Storage, 
		TElCompoundFileStreamEntry StreamEntry) : 
			base(Storage, StreamEntry)
	{
	}
	/// <summary>
	/// Splits Value lowest byte first, so 0x12345678 goes out as 78 56 34 12; the result is the
	/// count returned by the inherited Write.
	/// </summary>
	public int Write(UInt32 Value)
	{
		TElCompoundFileTableStream result = this;
		Byte[] Buffer = null;
		SBUtils.__Global.SetLength(ref Buffer, 4);
		Buffer[0] = (byte)(Value);
		Buffer[1] = (byte)(Value >> 8);
		Buffer[2] = (byte)(Value >> 16);
		Buffer[3] = (byte)(Value >> 24);
		int Written =  result.Write(Buffer, 4);
		return Written;
	}

	/// <summary>
	/// Reads one little-endian 32-bit table value; returns the byte count read, 4 on success,
	/// and leaves Value unchanged on a short read.
	/// </summary>
	public int Read(ref UInt32 Value)
	{
		Byte[] Buffer = new Byte[4];
		int ReadCount = Read(Buffer, 0, 4);
		if (ReadCount == 4)
			Value = (UInt32)(Buffer[0] | (Buffer[1] << 8) | (Buffer[2] << 16) | (Buffer[3] << 24));
		return ReadCount;
	}
}

public class TElCompoundFileDirectoryStream : TElCompoundFileVirtualStream
{
	public TElCompoundFileDirectoryStream(TElCompoundFileStorage Storage) : 
			base(Storage)
	{
	}

	public TElCompoundFileDirectoryStream(TElCompoundFileStorage Storage, 
		TElCompoundFileStreamEntry StreamEntry) : 
			base(Storage, StreamEntry)
	{
	}
	public int Read(ref SBCompoundFileBase.TSBCompoundFileDirectoryEntry Value)
	{
		int result = 0;
		byte[] Buffer = null;
		SBUtils.__Global.SetLength(ref Buffer, 128);
		result = Read(Buffer, 0, Buffer.Length);
		// A short read leaves Value as the caller passed it; only a full 128-byte record is
		// decoded.
		if (result == Buffer.Length)
		{
			SBCompoundFileBase.__Global.GetCompoundFileDirectoryEntryFromByteArray(Buffer, 0, ref Value);
		}
		SBUtils.__Global.ReleaseArray(ref Buffer);
		return result;
	}

	public int Write(SBCompoundFileBase.TSBCompoundFileDirectoryEntry Value)
	{
		TElCompoundFileDirectoryStream result = this;
		byte[] Buffer = null;
		SBUtils.__Global.SetLength(ref Buffer, 128);
		SBCompoundFileBase.__Global.GetByteArrayFromCompoundFileDirectoryEntry(Value, ref Buffer, 0);
		int Written =  result.Write(Buffer, Buffer.Length);
		SBUtils.__Global.ReleaseArray(ref Buffer);
		return Written;
	}
}
}
