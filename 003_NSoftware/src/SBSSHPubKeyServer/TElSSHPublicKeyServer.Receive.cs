namespace SBSSHPubKeyServer
{
	public partial class TElSSHPublicKeyServer
	{
		private bool fxg;

		/// <summary>
		/// Reads one request packet (uint32 length, then the packet, RFC 4819) through OnReceive
		/// and handles it; a bad length is answered with status 7 by GetDataPacket.
		/// </summary>
		public void DataAvailable()
		{
			byte[] buf = FInBuffer;
			int size = 0;
			if (GetDataPacket(ref buf, ref size))
				DispatchDataPacket(size);
		}
	}
}
