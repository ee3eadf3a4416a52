using System;

namespace SBSSHPubKeyClient
{
	public partial class TElSSHPublicKeyClient
	{
		/// <summary>
		/// Takes every complete message (uint32 length, then the SSH-string message name and its
		/// data, RFC 4819) off the front of FInBuffer and hands it to ParseOnTransportLayer; a partial
		/// message waits for more data. A message too short to hold its name ends the session as an
		/// invalid packet (code 101, as the SFTP client reports it).
		/// </summary>
		protected void AnalyzeBuffer()
		{
			while (FInBufferIndex >= 4)
			{
				uint len = ((uint)FInBuffer[0] << 24) | ((uint)FInBuffer[1] << 16) | ((uint)FInBuffer[2] << 8) | FInBuffer[3];
				if (len < 4 || len > int.MaxValue - 4)
				{
					FInBufferIndex = 0;
					DoError(101, __Global.SErrorInvalidPacket);
					DoCloseConnection();
					if (FTunnelConnection != null)
						FTunnelConnection.Close(false);
					return;
				}
				if (FInBufferIndex - 4 < (long)len)
					return;
				int size = (int)len;
				byte[] packet = new byte[size];
				System.Buffer.BlockCopy(FInBuffer, 4, packet, 0, size);
				int rest = FInBufferIndex - 4 - size;
				if (rest > 0)
					System.Buffer.BlockCopy(FInBuffer, 4 + size, FInBuffer, 0, rest);
				FInBufferIndex = rest;
				ParseOnTransportLayer(packet, size);
			}
		}
	}
}
