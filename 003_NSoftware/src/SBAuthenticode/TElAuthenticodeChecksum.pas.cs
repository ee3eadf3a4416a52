namespace SBAuthenticode
{
	using System;
	using SBUtils;
	
	/// <summary>
	/// This class represents an Authenticode checksum of an executable file.
	/// </summary>
	public partial class TElAuthenticodeChecksum
	{
		private ushort FBuffer;
		private bool FBufferUsed;
		private uint FCurrent;
		public TElAuthenticodeChecksum()
		{
			this.Clear();
		}
		
		/// <summary>
		/// Resets the object to inital state.
		/// </summary>
		public void  Clear()
		{
			FBuffer = 0;
			FBufferUsed = false;
			FCurrent = 0;
		}
		
		/// <summary>
		/// Makes a copy of the object.
		/// </summary>
		public TElAuthenticodeChecksum  Clone()
		{
			TElAuthenticodeChecksum result = new TElAuthenticodeChecksum();
			result.FBuffer = FBuffer;
			result.FBufferUsed = FBufferUsed;
			result.FCurrent = FCurrent;
			return result;
		}
		
		/// <summary>
		/// Finalizes the calculation.
		/// </summary>
		public uint Finish(uint DataSize)
		{
			uint result;
			uint Sum;
			
			// Finish leaves the object's state unchanged, so it can be called again or on a Clone.
			Sum = FCurrent;
			if (FBuffer != 0)
			{
				Sum = Sum + FBuffer;
				if ((Sum & 0xffff0000) > 0)
				{
					Sum = ((Sum & 0xffff0000) >> 16) + (Sum & 0xffff);
				}
			}
			
			// DataSize is added after the fold, so the result can exceed 16 bits.
			Sum = Sum + DataSize;
			result = Sum;
			return result;
		}
		
		/// <summary>
		/// Updates current checksum value with Buffer.
		/// </summary>
		public void  Update(byte[] Buffer)
		{
			Update(Buffer, 0, (Buffer == null) ? 0 : Buffer.Length);
		}
	} // class TElAuthenticodeChecksum
} // namespace SBAuthenticode
