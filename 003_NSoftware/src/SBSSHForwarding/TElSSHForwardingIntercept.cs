/*
 * Default pass-through hooks for one forwarded connection: bytes read from the channel are written
 * to the socket unchanged, and bytes read from the socket are written to the channel unchanged.
 * Accept lets every socket through, and the open and close hooks do nothing. Overrides can inspect
 * or rewrite traffic and pass their output to WriteToChannel or WriteToSocket, which queue it in
 * the connection's buffers.
 */
namespace SBSSHForwarding
{
	using System;

	using SBSocket;

	public class TElSSHForwardingIntercept : SBBaseClasses.TSBControlBase
	{
		protected internal virtual void Accept(SBSocket.TElSocket Socket, ref bool Reject)
		{
			// Reject is cleared here, so an override that calls this base method rejects only if
			// it sets Reject back to true afterwards.
			Reject = false;
		}

		protected internal virtual void ChannelOpen(SBSSHForwarding.TElSSHForwardedConnection Conn)
		{
		}

		protected internal virtual void ChannelRead(SBSSHForwarding.TElSSHForwardedConnection Conn, byte[] Buffer)
		{
			// A null Buffer gives a Size of 0, so nothing is forwarded.
			WriteToSocket(Conn, Buffer, 0, (Buffer != null) ? ((System.Array)Buffer).Length : 0);
		}

		protected internal virtual void ChannelClose(SBSSHForwarding.TElSSHForwardedConnection Conn)
		{
		}

		protected internal virtual void SocketRead(SBSSHForwarding.TElSSHForwardedConnection Conn, byte[] Buffer)
		{
			WriteToChannel(Conn, Buffer, 0, (Buffer != null) ? ((System.Array)Buffer).Length : 0);
		}

		protected internal virtual void SocketOpen(SBSSHForwarding.TElSSHForwardedConnection Conn)
		{
		}

		protected internal virtual void SocketClose(SBSSHForwarding.TElSSHForwardedConnection Conn)
		{
		}

		protected internal void WriteToChannel(SBSSHForwarding.TElSSHForwardedConnection Conn, byte[] Buffer, int StartIndex, int Size)
		{
			Conn.WriteToChannelBuffer(Buffer, StartIndex, Size);
		}

		protected internal void WriteToSocket(SBSSHForwarding.TElSSHForwardedConnection Conn, byte[] Buffer, int StartIndex, int Size)
		{
			Conn.WriteToSocketBuffer(Buffer, StartIndex, Size);
		}

		public TElSSHForwardingIntercept()
		{
		}
	}
}
