/*
 * Wraps an SSH tunnel connection: incoming data is appended to a byte spool that callers drain
 * with ReceiveData, and sends are forwarded only while the handler counts as connected. The
 * constructor subscribes to the connection's data, close and error events. A close or an error
 * clears the connected flag and raises OnDisconnect. The spool is guarded by a shared resource:
 * ConnData and ReceiveData take it for writing, and ReceiveLength takes it for reading.
 */
using System;
using System.Collections.Generic;
using SBUtils;

namespace SBSSHConnectionHandler
{
using SBSSHCommon;
using SBTypes;
using SBSharedResource;
using SBArrayList;

public class TElSSHConnectionHandler : SBBaseClasses.TSBDisposableBase
{
    private bool FConnected;
    
    private TElSSHTunnelConnection FConnection;
    private TElSharedResource FSharedResource;
    private byte[] FInputSpool;

    private TNotifyEvent FOnDisconnect;

    /// <summary>
    /// Appends each received chunk to the end of the spool; for example, a 10-byte spool plus a
    /// 4-byte buffer grows to 14 bytes, with the new data at offset 10. A null buffer adds nothing.
    /// </summary>
    private void ConnData(object Sender, byte[] Buffer)
    {
        FSharedResource.WaitToWrite();
        try
        {
            int InputLength = (FInputSpool != null) ? FInputSpool.Length : 0;
            SBUtils.__Global.SetLength(ref FInputSpool, InputLength + ((Buffer != null) ? Buffer.Length : 0));
            SBUtils.__Global.SBMove(Buffer, 0, FInputSpool, InputLength, (Buffer != null) ? Buffer.Length : 0);
        }
        finally
        {
            FSharedResource.Done();
        }
    }
    
    /// <summary>
    /// Close and error take the same path: mark the handler disconnected and notify subscribers.
    /// </summary>
    private void ConnClose(object Sender, TSSHCloseType CloseType)
    {
        FConnected = false;
        DoDisconnect();
    }

    private void ConnError(object Sender, int ErrorCode)
    {
        FConnected = false;
        DoDisconnect();
    }

    private void DoDisconnect()
    {
        if (FOnDisconnect != null)
            FOnDisconnect(this);
    }

    public TElSSHConnectionHandler(TElSSHTunnelConnection Connection) : base()
    {
        FSharedResource = new TElSharedResource();
        
        FConnection = Connection;
        FConnection.OnData += new TSSHDataEvent(ConnData);
        FConnection.OnClose += new TSSHChannelCloseEvent(ConnClose);
        FConnection.OnError += new TSSHErrorEvent(ConnError);
        FConnected = true;
        SBUtils.__Global.SetLength(ref FInputSpool, 0);
    }

    public override void Destroy()
    {
        // The event handlers are removed before the shared resource and spool are released, so
        // ConnData is no longer subscribed when they are freed.
        FConnection.OnData -= new TSSHDataEvent(ConnData);
        FConnection.OnClose -= new TSSHChannelCloseEvent(ConnClose);
        FConnection.OnError -= new TSSHErrorEvent(ConnError);
        object TempObj = FSharedResource; SBUtils.__Global.FreeAndNil(ref TempObj); FSharedResource = (TElSharedResource)TempObj;
        SBUtils.__Global.ReleaseArray(ref FInputSpool);
        base.Destroy();
    }

    public void Disconnect()
    {
        // This check makes a repeated call do nothing, so this path raises OnDisconnect at most
        // once.
        if (this.Connected)
        {
            FConnection.Close(false);
            FConnected = false;
            DoDisconnect();
        }
    }

    public void SendData(byte[] Buffer)
    {
        this.SendData(Buffer, 0, (Buffer != null) ? Buffer.Length : 0);
    }

    public void SendData(byte[] Buffer, int Offset, int Size)
    {
        // When the handler is not connected, the data is dropped silently and no error is raised.
        if (this.Connected)
            FConnection.SendData(Buffer, Offset, Size);
    }

    public void SendExtendedData(byte[] Buffer)
    {
        this.SendExtendedData(Buffer, 0, (Buffer != null) ? Buffer.Length : 0);
    }

    public void SendExtendedData(byte[] Buffer, int Offset, int Size)
    {
        if (this.Connected)
            FConnection.SendExtendedData(Buffer, Offset, Size);
    }

    /// <summary>
    /// Copies up to Size bytes from the front of the spool into Buffer, shifts the rest down and
    /// shrinks the spool. For example, with a 10-byte spool and Size 4, it returns 4 and leaves 6
    /// bytes. Buffer must hold at least the returned count.
    /// </summary>
    public int ReceiveData(ref byte[] Buffer, int Size)
    {
        int Result, InputLength;
        FSharedResource.WaitToWrite();
        try
        {
            Result = (int)SBUtils.__Global.Min((long)((FInputSpool != null) ? FInputSpool.Length : 0), (long)Size);
            InputLength = (FInputSpool != null) ? FInputSpool.Length : 0;
            SBUtils.__Global.SBMove(FInputSpool, 0, Buffer, 0, Result);
            SBUtils.__Global.SBMove(FInputSpool, Result, FInputSpool, 0, InputLength - Result);
            SBUtils.__Global.SetLength(ref FInputSpool, InputLength - Result);
        }
        finally
        {
            FSharedResource.Done();
        }
        return Result;
    }

    public int ReceiveLength()
    {
        // A read lock is enough here because the spool is not modified.
        FSharedResource.WaitToRead();
        try
        {
            return (FInputSpool != null) ? FInputSpool.Length : 0;
        }
        finally
        {
            FSharedResource.Done();
        }
    }

    public bool Connected
    {
        get { return FConnected; }
    }

    public TElSSHTunnelConnection Connection
    {
        get { return FConnection; }
    }

    public event TNotifyEvent OnDisconnect
    {
        // Delegate.Combine lets several handlers subscribe; Remove detaches one of them.
        add { FOnDisconnect = (TNotifyEvent)Delegate.Combine(FOnDisconnect,  value); }
        remove { FOnDisconnect = (TNotifyEvent)Delegate.Remove(FOnDisconnect,  value); }
    }
}

}
