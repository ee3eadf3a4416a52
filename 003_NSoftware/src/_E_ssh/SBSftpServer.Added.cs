namespace SBSftpServer
{
	public partial class TElSFTPServer
	{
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
