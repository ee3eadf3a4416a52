using System;

namespace SBMIMEStream
{
	public partial class TElCustomMemoryMIMEStream
	{
		/// <summary>
		/// 16-bit unit Index (1-based, like GetBytes) of the memory, low byte first as wide strings
		/// are stored; 0 outside the data.
		/// </summary>
		public ushort GetWords(long Index)
		{
			long b = (Index - 1) * 2;
			if (Index > 0 && b + 1 < fSize)
				return (ushort)(fMemory[(int)b] | (fMemory[(int)b + 1] << 8));
			return 0;
		}

		public void SetWords(long Index, ushort Value)
		{
			long b = (Index - 1) * 2;
			if (Index > 0 && b + 1 < fSize)
			{
				fMemory[(int)b] = (byte)(Value & 255);
				fMemory[(int)b + 1] = (byte)(Value >> 8);
			}
		}

		/// <summary>Grows the memory to hold at least NewCapacity bytes, in steps of the memory delta; the size stays.</summary>
		protected internal void internalSetCapacity(long NewCapacity)
		{
			int delta = fMemoryDelta > 0 ? fMemoryDelta : __Global.cMemoryDelta;
			long cap = (NewCapacity + delta - 1) / delta * delta;
			if (cap > (fMemory != null ? fMemory.Length : 0))
				SBUtils.__Global.SetLength(ref fMemory, (int)cap);
		}
	}

	public partial class TWideStringMIMEStream
	{
		/// <summary>The 16-bit unit at the current position (low byte first); -1 when no whole unit is left.</summary>
		protected internal int GetCurrentWord()
		{
			if (fPosition >= 0 && fPosition + 1 < fSize)
				return fMemory[(int)fPosition] | (fMemory[(int)fPosition + 1] << 8);
			return -1;
		}
	}
}
