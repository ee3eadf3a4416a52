/*
 * Implements the client side of an SSH tunnel channel whose main job is sending outgoing data
 * without exceeding the peer's window, queuing whatever does not fit in FWindowBuffer. Most
 * members just forward to the base class, and the properties wrap those virtual get/set pairs. The
 * SendData overloads hold the parent TElSSHClient's shared-resource write lock while they work.
 * For protocol version 2 they first flush queued bytes, then send new data up to the remaining
 * WindowSize and queue the rest, then optionally send EOF or close once the queue is empty. During
 * key exchange everything is queued; other versions send directly. MetaClass supplies the type and
 * a factory for the polymorphic creation used by the base class.
 */
namespace SBSSHClient {
using System;
using SBSSHCommon;


public class TElSSHClientTunnelConnection : TElSSHTunnelConnection
 {
	/// <summary>
	/// Read only through ExtendedDataType; it stays 0 until something assigns it.
	/// </summary>
	protected internal int FExtDataType;
	
	/// <summary>
	/// This override and the forwarding overrides after it, down to SetMaxPacketSize, only call the
	/// base implementation, so behavior is exactly the base class's.
	/// </summary>
	protected internal override void DoClose(TSSHCloseType closeType)
	{
		base.DoClose(closeType);
	}

	protected internal override void DoWindowChanged(int cols, int rows, int width, int height)
	{
		base.DoWindowChanged(cols, rows, width, height);
	}

	protected internal override TSSHCloseType GetCloseType()
	{
		return base.GetCloseType();
	}

	protected internal override bool GetCloseWhenDataIsSent()
	{
		return base.GetCloseWhenDataIsSent();
	}

	protected internal override bool GetSendEOFWhenDataIsSent()
	{
		return base.GetSendEOFWhenDataIsSent();
	}

	protected internal override int GetInternalState()
	{
		return base.GetInternalState();
	}

	protected internal override int GetInternalType()
	{
		return base.GetInternalType();
	}

	protected internal override uint GetLocalChannel()
	{
		return base.GetLocalChannel();
	}

	protected internal override bool GetLocalChannelClosed()
	{
		return base.GetLocalChannelClosed();
	}

	protected internal override int GetLocalWindowSize()
	{
		return base.GetLocalWindowSize();
	}

	protected internal override TElSSHClass GetParent()
	{
		return base.GetParent();
	}

	protected internal override uint GetRemoteChannel()
	{
		return base.GetRemoteChannel();
	}

	protected internal override bool GetRemoteChannelClosed()
	{
		return base.GetRemoteChannelClosed();
	}

	protected internal override uint GetWindowSize()
	{
		return base.GetWindowSize();
	}

    /// <summary>
    /// Returns the count of bytes currently queued at the front of FWindowBuffer; the send paths
    /// use it as both the flush length and the append position.
    /// </summary>
    public override int GetWindowBufferLength()
    {
        return base.GetWindowBufferLength();
    }

	protected internal override int GetMaxPacketSize()
	{
		return base.GetMaxPacketSize();
	}

	protected internal override void SetCloseType(TSSHCloseType value)
	{
		base.SetCloseType(value);
	}

	protected internal override void SetCloseWhenDataIsSent(bool value)
	{
		base.SetCloseWhenDataIsSent(value);
	}

	protected internal override void SetSendEOFWhenDataIsSent(bool value)
	{
		base.SetSendEOFWhenDataIsSent(value);
	}

	protected internal override void SetExitMessage(string value)
	{
		base.SetExitMessage(value);
	}

	protected internal override void SetExitSignal(string value)
	{
		base.SetExitSignal(value);
	}

    protected internal override void SetExitStatus(int value)
	{
		base.SetExitStatus(value);
	}

	protected internal override void SetInternalState(int value)
	{
		base.SetInternalState(value);
	}

	protected internal override void SetInternalType(int value)
	{
		base.SetInternalType(value);
	}

	protected internal override void SetLocalChannel(uint value)
	{
		base.SetLocalChannel(value);
	}

	protected internal override void SetLocalChannelClosed(bool value)
	{
		base.SetLocalChannelClosed(value);
	}

	protected internal override void SetLocalWindowSize(int value)
	{
		base.SetLocalWindowSize(value);
	}

	protected internal override void SetParent(TElSSHClass value)
	{
		base.SetParent(value);
	}

	protected internal override void SetRemoteChannel(uint value)
	{
		base.SetRemoteChannel(value);
	}

	protected internal override void SetRemoteChannelClosed(bool value)
	{
		base.SetRemoteChannelClosed(value);
	}

	protected internal override void SetWindowBufferLength(int newLength)
	{
		base.SetWindowBufferLength(newLength);
	}

	protected internal override void SetWindowSize(uint value)
	{
		base.SetWindowSize(value);
	}

	protected internal override void SetMaxPacketSize(int value)
	{
		base.SetMaxPacketSize(value);
	}

    /// <summary>
    /// Takes the same write lock as SendData, so the queued length is not read halfway through a
    /// flush or append. The Parent cast uses "as", so a parent that is not a TElSSHClient gives a
    /// NullReferenceException here.
    /// </summary>
    protected internal override bool GetHasUnsentData() 
    {
        TElSSHClientTunnelConnection self = this; 

        (self.Parent as TElSSHClient).GetSharedResource().WaitToWrite();
        try
        {
            return GetWindowBufferLength() > 0;
        }
        finally
        {
            (self.Parent as TElSSHClient).GetSharedResource().Done();
        }
    }

	/// <summary>
	/// These properties route through the virtual Get/Set methods, so any further override of an
	/// accessor also takes effect through the property.
	/// </summary>
	protected internal TElSSHClass Parent
	{
		get
		{
			return GetParent();
		}
		set
		{
			SetParent(value);
		}
	}

	protected internal uint LocalChannel
	{
		get
		{
			return GetLocalChannel();
		}
		set
		{
			SetLocalChannel(value);
		}
	}

	protected internal uint RemoteChannel
	{
		get
		{
			return GetRemoteChannel();
		}
		set
		{
			SetRemoteChannel(value);
		}
	}

	protected internal bool LocalChannelClosed
	{
		get
		{
			return GetLocalChannelClosed();
		}
		set
		{
			SetLocalChannelClosed(value);
		}
	}

	protected internal bool RemoteChannelClosed
	{
		get
		{
			return GetRemoteChannelClosed();
		}
		set
		{
			SetRemoteChannelClosed(value);
		}
	}

	protected internal int InternalType
	{
		get
		{
			return GetInternalType();
		}
		set
		{
			SetInternalType(value);
		}
	}

	protected internal int InternalState
	{
		get
		{
			return GetInternalState();
		}
		set
		{
			SetInternalState(value);
		}
	}

	/// <summary>
	/// ExitStatus, ExitSignal and ExitMessage are write-only here; they only push values into the
	/// base class.
	/// </summary>
	protected internal int ExitStatus
	{
		set
		{
			SetExitStatus(value);
		}
	}

	protected internal string ExitSignal
	{
		set
		{
			SetExitSignal(value);
		}
	}

	protected internal string ExitMessage
	{
		set
		{
			SetExitMessage(value);
		}
	}

	protected internal TSSHCloseType CloseType
	{
		get
		{
			return GetCloseType();
		}
		set
		{
			SetCloseType(value);
		}
	}

	protected internal uint WindowSize
	{
		get
		{
			return GetWindowSize();
		}
		set
		{
			SetWindowSize(value);
		}
	}

	protected internal int MaxPacketSize
	{
		get
		{
			return GetMaxPacketSize();
		}
		set
		{
			SetMaxPacketSize(value);
		}
	}

	protected internal int LocalWindowSize
	{
		get
		{
			return GetLocalWindowSize();
		}
		set
		{
			SetLocalWindowSize(value);
		}
	}

	protected internal bool CloseWhenDataIsSent
	{
		get
		{
			return GetCloseWhenDataIsSent();
		}
		set
		{
			SetCloseWhenDataIsSent(value);
		}
	}

	protected internal bool SendEOFWhenDataIsSent
	{
		get
		{
			return GetSendEOFWhenDataIsSent();
		}
		set
		{
			SetSendEOFWhenDataIsSent(value);
		}
	}

	protected internal override void DoData(byte[] buffer)
	{
		base.DoData(buffer);
	}

	protected internal override void DoExtendedData(byte[] buffer)
	{
		base.DoExtendedData(buffer);
	}

	/// <summary>
	/// A null buffer is treated as a zero-length send rather than being dereferenced.
	/// </summary>
	public override void SendData(byte[] buffer)
	{
        SendData(buffer, 0, buffer == null ? 0 : buffer.Length); 
	}

    public override void SendData(byte[] buffer, int offset, int size)
    {
        TElSSHClientTunnelConnection self = this; 

        // FLockFlag marks that a send is in progress, and FDirtyFlag starts cleared. If it is set
        // while the call runs, the connection is disposed in the outer finally, after the lock is
        // released.
        FDirtyFlag = false; 
        FLockFlag = true; 
        try
        {
            // Nothing is sent or queued once either side is closed or EOF has gone out. The early
            // return skips the lock but still runs the outer finally.
            if ((self.LocalChannelClosed || self.RemoteChannelClosed) || self.EOFSent)
                return; 

            (self.Parent as TElSSHClient).GetSharedResource().WaitToWrite();
            try
            {
                // Only version 2 applies window flow control; other versions pass the data
                // straight to the client.
                if ((self.Parent as TElSSHClient).Version == 2)
                {
                    uint toSend, bufferPos;

                    // While a key exchange is active, nothing is sent, and the data is only
                    // appended to the queue in the else branch.
                    if (!(self.Parent as TElSSHClient).GetIsKexActive())
                    {
                        // Queued bytes are flushed before any new bytes so the stream order is
                        // kept. With 300 queued and WindowSize 200, the call sends 200, shifts the
                        // last 100 to the front, leaves 100 queued and drops the window to 0.
                        if (GetWindowBufferLength() > 0)
                        {
                            toSend = Math.Min((uint)GetWindowBufferLength(), self.WindowSize);
                            if (toSend > 0)
                            {
                                (self.Parent as TElSSHClient).SendTunnelData(self.RemoteChannel, FWindowBuffer, 0, (int)toSend);

                                SBUtils.__Global.SBMove(FWindowBuffer, (int)toSend, FWindowBuffer, 0, GetWindowBufferLength() - (int)toSend);
                                SetWindowBufferLength(GetWindowBufferLength() - (int)toSend);
                                self.WindowSize -= toSend;
                            }
                        }

                        // New data gets only the window left after the flush. Continuing the
                        // example with size 500 and window 0, toSend is 0 and nothing new is sent.
                        toSend = Math.Min((uint)size, self.WindowSize);
                        if (toSend > 0)
                        {
                            (self.Parent as TElSSHClient).SendTunnelData(self.RemoteChannel, buffer, offset, (int)toSend);
                            self.WindowSize -= toSend;
                        }
                        // The unsent tail is appended after the existing queue; in the example the
                        // 500 bytes go in at position 100, giving 600 queued. The length is raised
                        // before the copy, which targets the old end bufferPos.
                        if (size != (int)toSend)
                        {
                            bufferPos = (uint)GetWindowBufferLength();
                            SetWindowBufferLength((int)bufferPos + size - (int)toSend);
                            SBUtils.__Global.SBMove(buffer, offset + (int)toSend, FWindowBuffer, (int)bufferPos, size - (int)toSend);
                        }
                        // EOF is sent only when the queue is empty. Setting FEOFSent makes every
                        // later SendData return early at the closed/EOF check.
                        if ((self.SendEOFWhenDataIsSent && (GetWindowBufferLength() == 0)))
                        {
                            (self.Parent as TElSSHClient).SendTunnelEOF(self.RemoteChannel);
                            FEOFSent = true;
                        }
                        // Closing waits for the same condition, so no queued bytes are dropped by
                        // an early close.
                        if ((self.CloseWhenDataIsSent && (GetWindowBufferLength() == 0)))
                        {
                            DoClose(TSSHCloseType.ctReturn);
                            (self.Parent as TElSSHClient).CloseTunnel(this, false);
                        }
                    }
                    else
                    {
                        // Data queued during key exchange is only sent out by the flush step of a
                        // later SendData call made after the exchange ends.
                        bufferPos = (uint)GetWindowBufferLength();
                        SetWindowBufferLength((int)bufferPos + size);
                        SBUtils.__Global.SBMove(buffer, offset, FWindowBuffer, (int)bufferPos, size);
                    }
                }
                else
                    (self.Parent as TElSSHClient).SendTunnelData(self.RemoteChannel, buffer, offset, size);
            }
            finally
            {
                (self.Parent as TElSSHClient).GetSharedResource().Done();
            }

        }
        finally
        {
            // This runs on every exit, including the early return, so a dispose flagged during the
            // call is never lost.
            FLockFlag = false; 
            if (FDirtyFlag)
                self.Dispose();
        }
    }

	/// <summary>
	/// Sends two buffers as one logical stream, with the same locking, flushing, queuing and
	/// EOF/close rules as the single-buffer overload.
	/// </summary>
	public override void SendData(byte[] buffer1, int offset1, int size1, byte[] buffer2, int offset2, int size2)
	{
        TElSSHClientTunnelConnection self = this; 

        FDirtyFlag = false; 
        FLockFlag = true; 
        try
        {
            if ((self.LocalChannelClosed || self.RemoteChannelClosed) || self.EOFSent)
                return; 

            uint toSend , toSend1 , toSend2 , bufferPos;
            // The combined size is used for the window decision. Each part is split only when the
            // window cuts into it.
            uint total = (uint)(size1 + size2);

            (self.Parent as TElSSHClient).GetSharedResource().WaitToWrite();
            try
            {
                if ((self.Parent as TElSSHClient).Version == 2)
                {
                    if (!(self.Parent as TElSSHClient).GetIsKexActive())
                    {
                        if (GetWindowBufferLength() > 0)
                        {
                            toSend = Math.Min((uint)GetWindowBufferLength(), self.WindowSize);
                            if (toSend > 0)
                            {
                                (self.Parent as TElSSHClient).SendTunnelData(self.RemoteChannel, FWindowBuffer, 0, (int)toSend);

                                SBUtils.__Global.SBMove(FWindowBuffer, (int)toSend, FWindowBuffer, 0, GetWindowBufferLength() - (int)toSend);
                                SetWindowBufferLength(GetWindowBufferLength() - (int)toSend);
                                self.WindowSize -= toSend;
                            }
                        }

                        // Example: size1 100, size2 50 and window 120 give toSend 120. That
                        // exceeds size1, so all of buffer1 is sent plus the first 20 bytes of
                        // buffer2.
                        toSend = Math.Min(total, self.WindowSize);
                        if (toSend > 0)
                        {
                            
                            if (toSend <= size1)
                            {
                                toSend1 = toSend;
                                toSend2 = 0;
                                
                            }
                            else
                            {
                                toSend1 = (uint)size1;
                                toSend2 = toSend - (uint)size1;
                            }
                            (self.Parent as TElSSHClient).SendTunnelData2(self.RemoteChannel, buffer1, offset1, (int)toSend1, buffer2, offset2, (int)toSend2);
                            self.WindowSize -= toSend;
                        }
                        else
                        {
                            // With no window, both parts count as unsent and are queued whole
                            // below.
                            toSend1 = 0;
                            toSend2 = 0;
                        }

                        // Continuing the example, total 150 minus 120 leaves 30 bytes. Only
                        // buffer2's tail, from offset2 + 20, is queued, because toSend1 equals
                        // size1.
                        if (total != toSend)
                        {
                            bufferPos = (uint)GetWindowBufferLength();
                            SetWindowBufferLength((int)(bufferPos + total - toSend));
                            if ((toSend1 != size1) && (size1 > 0))
                            {
                                SBUtils.__Global.SBMove(buffer1, offset1 + (int)toSend1, FWindowBuffer, (int)bufferPos, size1 - (int)toSend1);
                                // bufferPos is advanced past buffer1's tail so that buffer2's tail
                                // lands right after it in the queue.
                                bufferPos += (uint)size1 - toSend1;
                            }
                            if ((toSend2 != size2) && (size2 != 0))
                            {
                                SBUtils.__Global.SBMove(buffer2, offset2 + (int)toSend2, FWindowBuffer, (int)bufferPos, size2 - (int)toSend2);
                                bufferPos += (uint)size2 - toSend2;
                            }
                        }
                        if ((self.SendEOFWhenDataIsSent && (GetWindowBufferLength() == 0)))
                        {
                            (self.Parent as TElSSHClient).SendTunnelEOF(self.RemoteChannel);
                            FEOFSent = true;
                        }
                        if ((self.CloseWhenDataIsSent && (GetWindowBufferLength() == 0)))
                        {
                            DoClose(TSSHCloseType.ctReturn);
                            (self.Parent as TElSSHClient).CloseTunnel(this, false);
                        }
                    }
                    else
                    {
                        // During key exchange, both parts are appended back to back with no send;
                        // buffer2 goes at bufferPos + size1.
                        bufferPos = (uint)GetWindowBufferLength();
                        SetWindowBufferLength((int)(bufferPos + total));
                        SBUtils.__Global.SBMove(buffer1, offset1, FWindowBuffer, (int)bufferPos, size1);
                        SBUtils.__Global.SBMove(buffer2, offset2, FWindowBuffer, (int)bufferPos + size1, size2);
                    }
                }
                else
                {
                    (self.Parent as TElSSHClient).SendTunnelData2(self.RemoteChannel, buffer1, offset1, size1, buffer2, offset2, size2);
                }
            
            }
            finally
            {
                (self.Parent as TElSSHClient).GetSharedResource().Done();
            }
        }
        finally
        {
            FLockFlag = false; 
            if (FDirtyFlag)
                self.Dispose();
        }
 
	}

	/// <summary>
	/// A null buffer is passed on as a zero-length send to the three-argument overload.
	/// </summary>
	public override void SendExtendedData(byte[] buffer)
	{
        SendExtendedData(buffer, 0, buffer == null ? 0 : buffer.Length); 
	}

    public override void SendExtendedData(byte[] buffer, int offset, int size)
    {
    }

	/// <summary>
	/// True only while both channel ends are open, EOF is unsent, and fewer bytes are queued than
	/// the current WindowSize. For example, 0 queued with window 0 gives false.
	/// </summary>
	public override bool CanSend()
	{
        TElSSHClientTunnelConnection self = this; 
        return (
            !(self.LocalChannelClosed || self.RemoteChannelClosed) && 
            ((uint)GetWindowBufferLength() < self.WindowSize) && 
            !self.EOFSent
        );
	}

	public int ExtendedDataType 
    {
        get
        {
            return FExtDataType;
        }
    }

	/// <summary>
	/// Returns the shared singleton, so every instance reports the same metaclass object.
	/// </summary>
	public override TElSSHTunnelConnection.MetaClass GetMetaClass()
	{
		return MetaClass.Instance;
	}


	public TElSSHClientTunnelConnection() : base()
	{
	}


	public new class MetaClass : TElSSHTunnelConnection.MetaClass
	{
		public static readonly MetaClass Instance = new MetaClass();

		protected MetaClass()
		{
		}

		public override Type ActualType()
		{
			return typeof(TElSSHClientTunnelConnection);
		}

		/// <summary>
		/// Builds a fresh connection with the parameterless constructor; the caller then sets
		/// channels, parent and sizes through the properties.
		/// </summary>
		public override object @new()
		{
			return new TElSSHClientTunnelConnection();
		}
	}
}
}
