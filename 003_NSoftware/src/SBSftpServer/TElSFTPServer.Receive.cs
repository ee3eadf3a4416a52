namespace SBSftpServer
{
	public partial class TElSFTPServer
	{
		/// <summary>
		/// Reads one packet (uint32 length, then the packet) through OnReceive and handles it; the
		/// caller calls it once a whole packet is at hand.
		/// </summary>
		public void DataAvailable()
		{
			byte[] buf = FInBuffer;
			int size = 0;
			if (GetDataPacket(ref buf, ref size))
				DispatchDataPacket(size);
		}


		/// <summary>
		/// The handle index a client sends back: the four big-endian bytes HandleToString made;
		/// -1 for anything else, which IsValidHandle refuses.
		/// </summary>
		protected int StringToHandle(byte[] S)
		{
			if (S == null || S.Length != 4)
				return -1;
			uint v = ((uint)S[0] << 24) | ((uint)S[1] << 16) | ((uint)S[2] << 8) | S[3];
			if (v > int.MaxValue)
				return -1;
			return (int)v;
		}
	}
}
