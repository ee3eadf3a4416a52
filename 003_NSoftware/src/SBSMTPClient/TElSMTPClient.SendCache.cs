using System;

namespace SBSMTPClient
{
	public partial class TElSMTPClient
	{
		/// <summary>
		/// Appends Count bytes of Buffer from Offset to the send cache, flushing it whenever it is
		/// full, and notes how the data written so far ends (FSendBufferLastBytes: 0x0D0A after
		/// CR LF, 13 after a lone CR, else 0), which SendCached and the end-of-data marker read.
		/// </summary>
		protected internal void PutToCache(byte[] Buffer, int Offset, int Count)
		{
			int Len;
			if (Count <= 0)
			{
				return;
			}

			if (Count >= 2)
			{
				FSendBufferLastBytes = (ushort)(Buffer[Offset + Count - 2] == 13 && Buffer[Offset + Count - 1] == 10 ? 0x0D0A : (Buffer[Offset + Count - 1] == 13 ? 13 : 0));
			}
			else
			{
				FSendBufferLastBytes = (ushort)((FSendBufferLastBytes & 0xFF) == 13 && Buffer[Offset] == 10 ? 0x0D0A : (Buffer[Offset] == 13 ? 13 : 0));
			}

			while (Count > 0)
			{
				if (FSendBufferOffset == (FSendBuffer != null ? FSendBuffer.Length : 0))
				{
					FlushCache();
				}

				Len = Math.Min(Count, FSendBuffer.Length - FSendBufferOffset);
				SBUtils.__Global.SBMove(Buffer, Offset, FSendBuffer, FSendBufferOffset, Len);
				FSendBufferOffset += Len;
				Offset += Len;
				Count -= Len;
			}
		}
	}
}
