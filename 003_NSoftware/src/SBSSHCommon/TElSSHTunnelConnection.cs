/*
 * Holds the state of one SSH channel and the operations on it: the local and remote channel
 * numbers, the closed flags, window sizes, buffers for queued outgoing data, exit details and the
 * event handlers. The owning TElSSHClass is set through SetParent, which also copies its
 * text-encoding settings. Each public operation that writes to the connection (SendSignal, the
 * Close overloads, CloseLocal) takes the parent's shared write lock, calls the parent, and
 * releases the lock in a finally block. Incoming traffic is reported through the Do* methods,
 * which raise the matching events. Sending data is left abstract for subclasses.
 */
using System;
using System.Text;
using SBBaseClasses;
using SBUtils;

namespace SBSSHCommon
{
    // Description: Represents a single SSH data channel or connection.
    public abstract partial class TElSSHTunnelConnection : TSBDisposableBase
    {
        #region Protected instance fields
        protected internal TElSSHClass FParent;
        protected internal uint FLocalChannel;
        protected internal uint FRemoteChannel;
        protected internal bool FLocalChannelClosed;
        protected internal bool FRemoteChannelClosed;
        protected internal int FInternalType;
        protected internal int FInternalState;
        protected internal int FExitStatus;
        protected internal string FExitSignal;
        protected internal string FExitMessage;
        protected internal TSSHCloseType FCloseType;
        /// <summary>
        /// The peer's window as an unsigned 32-bit count, unlike the signed FLocalWindowSize below.
        /// </summary>
        protected internal uint FWindowSize;
        protected internal int FMaxPacketSize;
        /// <summary>
        /// Each buffer's array length is only its capacity; the matching *BufferLength field gives
        /// how many bytes are actually in use.
        /// </summary>
        protected internal byte[] FWindowBuffer;
        protected internal byte[] FExtWindowBuffer;
        protected internal int FWindowBufferLength;
        protected internal int FExtWindowBufferLength;
        protected internal int FLocalWindowSize;
        protected internal object FData;
        /// <summary>
        /// Set by CloseLocal when EOF must wait until queued data has been sent.
        /// </summary>
        protected internal bool FCloseWhenDataIsSent;
        protected internal bool FSendEOFWhenDataIsSent;
        protected internal bool FUseUTF8;
        protected internal bool FExternalDataWindowMgmt;
        protected internal bool FReturnExitStatus;
        protected internal bool FReturnExitSignal;
        protected internal bool FEOFSent;
        protected internal Encoding FCustomEncoding;
        protected internal TElCustomSSHTunnel FTunnel;
        protected internal TSSHDataEvent FOnData;
        protected internal TSSHErrorEvent FOnError;
        protected internal TSSHChannelCloseEvent FOnClose;
        protected internal TSSHDataEvent FOnExtendedData;
        protected internal TSSHWindowChangedEvent FOnWindowChanged;
        protected internal TSSHEOFEvent FOnEOF;
        #endregion

        #region Public instance fields

        public bool FLockFlag;

        public bool FDirtyFlag;

        #endregion

        #region Protected instance methods
        /// <summary>
        /// Subclasses implement sending; the two-buffer overload sends two ranges in one call.
        /// </summary>
        public abstract void SendData (byte[] Buffer);
        public abstract void SendData (byte[] Buffer, int Offset, int Size);
        public abstract void SendData (byte[] Buffer1, int Offset1, int Size1, byte[] Buffer2, int Offset2, int Size2);
        public abstract void SendExtendedData (byte[] Buffer);
        public abstract void SendExtendedData (byte[] Buffer, int Offset, int Size);
        protected internal virtual TElSSHClass GetParent ()
        {
            TElSSHClass Result = FParent;
            return Result;
        }
        /// <summary>
        /// Value must not be null, because its UseUTF8 and CustomEncoding are read straight away.
        /// Encoding settings are copied once here, so later changes on the parent do not reach this
        /// connection.
        /// </summary>
        protected internal virtual void SetParent (TElSSHClass Value)
        {
            FParent = Value;
            FUseUTF8 = FParent.UseUTF8;
            FCustomEncoding = FParent.CustomEncoding;
        }
        protected internal virtual uint GetLocalChannel ()
        {
            uint Result = FLocalChannel;
            return Result;
        }
        protected internal virtual void SetLocalChannel (uint Value)
        {
            FLocalChannel = Value;
        }
        protected internal virtual uint GetRemoteChannel ()
        {
            uint Result = FRemoteChannel;
            return Result;
        }
        protected internal virtual void SetRemoteChannel (uint Value)
        {
            FRemoteChannel = Value;
        }
        protected internal virtual bool GetLocalChannelClosed ()
        {
            bool Result = FLocalChannelClosed;
            return Result;
        }
        protected internal virtual void SetLocalChannelClosed (bool Value)
        {
            FLocalChannelClosed = Value;
        }
        protected internal virtual bool GetRemoteChannelClosed ()
        {
            bool Result = FRemoteChannelClosed;
            return Result;
        }
        protected internal virtual void SetRemoteChannelClosed (bool Value)
        {
            FRemoteChannelClosed = Value;
        }
        protected internal virtual int GetInternalType ()
        {
            int Result = FInternalType;
            return Result;
        }
        protected internal virtual void SetInternalType (int Value)
        {
            FInternalType = Value;
        }
        protected internal virtual int GetInternalState ()
        {
            int Result = FInternalState;
            return Result;
        }
        protected internal virtual void SetInternalState (int Value)
        {
            FInternalState = Value;
        }
        protected internal virtual void SetExitStatus (int Value)
        {
            FExitStatus = Value;
        }
        protected internal virtual void SetExitSignal (string Value)
        {
            FExitSignal = Value;
        }
        protected internal virtual void SetExitMessage (string Value)
        {
            FExitMessage = Value;
        }
        protected internal virtual TSSHCloseType GetCloseType ()
        {
            TSSHCloseType Result = FCloseType;
            return Result;
        }
        protected internal virtual void SetCloseType (TSSHCloseType Value)
        {
            FCloseType = Value;
        }
        protected internal virtual uint GetWindowSize ()
        {
            uint Result = FWindowSize;
            return Result;
        }
        protected internal virtual void SetWindowSize (uint Value)
        {
            FWindowSize = Value;
        }
        protected internal virtual int GetMaxPacketSize ()
        {
            int Result = FMaxPacketSize;
            return Result;
        }
        protected internal virtual void SetMaxPacketSize (int Value)
        {
            FMaxPacketSize = Value;
        }
        /// <summary>
        /// The array only grows and never shrinks, so repeated resizes do not reallocate. For
        /// example, with a 100-byte array, NewLength 40 keeps the array and sets the length to 40,
        /// while NewLength 150 resizes it to 150.
        /// </summary>
        protected internal virtual void SetWindowBufferLength (int NewLength)
        {
            int l = FWindowBuffer != null ? FWindowBuffer.Length : 0;
            if (l < NewLength)
                __Global.SetLength (ref FWindowBuffer, NewLength);
            FWindowBufferLength = NewLength;
        }
        /// <summary>
        /// Same grow-only rule as SetWindowBufferLength, applied to the extended-data buffer.
        /// </summary>
        protected internal virtual void SetExtWindowBufferLength (int NewLength)
        {
            int l = FExtWindowBuffer != null ? FExtWindowBuffer.Length : 0;
            if (l < NewLength)
                __Global.SetLength (ref FExtWindowBuffer, NewLength);
            FExtWindowBufferLength = NewLength;
        }
        protected internal virtual int GetLocalWindowSize ()
        {
            int Result = FLocalWindowSize;
            return Result;
        }
        protected internal virtual void SetLocalWindowSize (int Value)
        {
            FLocalWindowSize = Value;
        }
        protected internal virtual bool GetCloseWhenDataIsSent ()
        {
            bool Result = FCloseWhenDataIsSent;
            return Result;
        }
        protected internal virtual void SetCloseWhenDataIsSent (bool Value)
        {
            FCloseWhenDataIsSent = Value;
        }
        protected internal virtual bool GetSendEOFWhenDataIsSent ()
        {
            bool Result = FSendEOFWhenDataIsSent;
            return Result;
        }
        protected internal virtual void SetSendEOFWhenDataIsSent (bool Value)
        {
            FSendEOFWhenDataIsSent = Value;
        }
        /// <summary>
        /// The base class reports no queued data; subclasses that buffer output override this.
        /// </summary>
        protected internal virtual bool GetHasUnsentData ()
        {
            bool Result = false;
            return Result;
        }
        protected internal virtual TElCustomSSHTunnel GetTunnel ()
        {
            TElCustomSSHTunnel Result = FTunnel;
            return Result;
        }
        public virtual int GetWindowBufferLength ()
        {
            int Result = FWindowBufferLength;
            return Result;
        }

        public virtual int GetExtWindowBufferLength ()
        {
            int Result = FExtWindowBufferLength;
            return Result;
        }

        /// <summary>
        /// The handler is called only when one is attached, so data that arrives with no handler is
        /// dropped here.
        /// </summary>
        protected internal virtual void DoData (byte[] Buffer)
        {
            if (FOnData != null)
            {
                FOnData (this, Buffer);
            }
        }

        protected internal virtual void DoExtendedData (byte[] Buffer)
        {
            if (FOnExtendedData != null)
            {
                FOnExtendedData (this, Buffer);
            }
        }
        /// <summary>
        /// The owning tunnel is notified before the OnClose handlers run, and only when a tunnel is
        /// assigned.
        /// </summary>
        protected internal virtual void DoClose (TSSHCloseType CloseType)
        {
            if (FTunnel != null)
                FTunnel.DoClose (this);
            if (FOnClose != null)
            {
                FOnClose (this, CloseType);
            }
        }

        protected internal virtual void DoWindowChanged (int Cols, int Rows, int Width, int Height)
        {
            if (FOnWindowChanged != null)
            {
                FOnWindowChanged (this, Cols, Rows, Width, Height);
            }
        }

        /// <summary>
        /// CloseChannel is passed by reference, so handlers can change the caller's decision to
        /// close the channel after EOF.
        /// </summary>
        protected internal virtual void DoEOF (ref bool CloseChannel)
        {
            if (FOnEOF != null)
            {
                FOnEOF (this, ref CloseChannel);
            }
        }

        #endregion

        #region Public instance methods

        // Description: Initializes an instance of SSH tunnel connection class.
        public TElSSHTunnelConnection ()
        {
            FLocalChannelClosed = false;
            FRemoteChannelClosed = false;
            FCloseWhenDataIsSent = false;
            FSendEOFWhenDataIsSent = false;
            // Until SetParent runs, encoding defaults to UTF-8 with no custom encoding, and the
            // close type defaults to ctReturn.
            FCloseType = TSSHCloseType.ctReturn;
            FParent = null;
            FWindowSize = 0;
            FLocalWindowSize = 0;
            __Global.SetLength (ref FWindowBuffer, 0);
            __Global.SetLength (ref FExtWindowBuffer, 0);
            FWindowBufferLength = 0;
            FExtWindowBufferLength = 0;
            FData = null;
            FUseUTF8 = true;
            FCustomEncoding = null;
            FCloseedByServer = false;
            FReturnExitStatus = false;
            FReturnExitSignal = false;
            FEOFSent = false;
            FExternalDataWindowMgmt = false;
        }

        // Description: Destroys an instance of the SSH tunnel connection class.
        public override void Destroy ()
        {
            // The connection is removed from the parent's channel list before its buffers are
            // released, so the parent no longer holds this instance afterwards.
            if (FParent != null)
            {
                FParent.FChannels.Remove (this);
            }

            __Global.ReleaseString (ref FExitSignal);
            __Global.ReleaseString (ref FExitMessage);
            __Global.ReleaseArray (ref FWindowBuffer);
            __Global.ReleaseArray (ref FExtWindowBuffer);

            base.Destroy ();
        }
        // Description: Sends some channel-related signal to the remote host.
        public void SendSignal (byte[] Signal)
        {
            // FParent must be set, because the parent's shared lock serializes writes. The signal
            // is addressed by FRemoteChannel, since SSH channel messages name the recipient's
            // channel number.
            FParent.FSharedResource.WaitToWrite ();
            try
            {
                FParent.SendTunnelSignal (FRemoteChannel, Signal);
            }
            finally
            {
                FParent.FSharedResource.Done ();
            }
        }

        // Description: Closes the tunnel.
        public void Close (bool FlushCachedData = false)
        {
            FParent.FSharedResource.WaitToWrite ();
            try
            {
                // OnClose is raised here unless flushing was requested and either buffer still
                // holds data. For example, FlushCachedData=true with FWindowBufferLength=10 skips
                // DoClose, and the flag is passed on to CloseTunnel.
                if (!FlushCachedData || (FWindowBufferLength == 0 && FExtWindowBufferLength == 0))
                {
                    DoClose (TSSHCloseType.ctReturn);
                }

                // CloseTunnel is always called, with or without the DoClose above, and it receives
                // the flush flag.
                FParent.CloseTunnel (this, FlushCachedData);
            }
            finally
            {
                FParent.FSharedResource.Done ();
            }
        }

        // Description: Closes the tunnel.
        public void Close (int ExitStatus, bool FlushCachedData)
        {
            // The exit status and its flag are stored before the shared Close runs, so they are
            // already set when the parent closes the tunnel.
            FExitStatus = ExitStatus;
            FReturnExitStatus = true;
            this.Close (FlushCachedData);
        }

        // Description: Closes the tunnel.
        public void Close (string ExitSignal, string ExitMessage, bool FlushCachedData)
        {
            // The signal, the message and the flag are stored first, as in the exit-status
            // overload.
            FExitSignal = ExitSignal;
            FExitMessage = ExitMessage;
            FReturnExitSignal = true;
            this.Close (FlushCachedData);
        }

        // Description: Closes the local endpoint.
        public void CloseLocal (bool FlushCachedData = false)
        {
            FParent.FSharedResource.WaitToWrite ();
            try
            {
                // With flushing requested and normal data still queued, EOF is deferred by setting
                // FSendEOFWhenDataIsSent, and EOFSent stays false. Otherwise EOF goes out at once.
                // Only the normal-data buffer length is checked here.
                if (FlushCachedData && FWindowBufferLength > 0)
                {
                    FSendEOFWhenDataIsSent = true;
                }
                else
                {
                    FParent.SendTunnelEOF (FRemoteChannel);
                    // Set only after SendTunnelEOF returns, so an exception from the send leaves
                    // EOFSent false.
                    FEOFSent = true;
                }
            }
            finally
            {
                FParent.FSharedResource.Done ();
            }
        }

        // Description: The tunnel this connection belongs to.
        public TElCustomSSHTunnel Tunnel { get { return FTunnel; } set { FTunnel = value; } }

        // Description: Returns the local channel ID.
        public uint LocalChannel { get { return GetLocalChannel (); } set { SetLocalChannel (value); } }

        // Description: Returns the remote host channel ID.
        public uint RemoteChannel { get { return GetRemoteChannel (); } set { SetRemoteChannel (value); } }

        // Description: Stores the arbitrary information that can be later retrieved. You can use  this property to store application-specific data.
        public object Data { get { return FData; } set { FData = value; } }

        /// <summary>
        /// Starts as the parent's setting when SetParent runs, but can be changed for this
        /// connection alone.
        /// </summary>
        public bool UseUTF8 { get { return FUseUTF8; } set { FUseUTF8 = value; } }

        public Encoding CustomEncoding { get { return FCustomEncoding; } set { FCustomEncoding = value; } }

        /// <summary>
        /// The base class always allows sending; subclasses can override this.
        /// </summary>
        public virtual bool CanSend ()
        {
            bool Result = true;
            return Result;
        }

        /// <summary>
        /// Delegates to the virtual GetHasUnsentData, which is false unless overridden.
        /// </summary>
        public bool HasUnsentData { get { return GetHasUnsentData (); } }

        // Description: Tells whether or not EOF was sent to remote side for local tunnel
        public bool EOFSent { get { return FEOFSent; } }
        public int ExitStatus { get { return FExitStatus; } }
        public string ExitSignal { get { return FExitSignal; } }
        public string ExitMessage { get { return FExitMessage; } }
        /// <summary>
        /// Set to true by the Close(int, bool) overload; it can also be set directly.
        /// </summary>
        public bool ReturnExitStatus { get { return FReturnExitStatus; } set { FReturnExitStatus = value; } }
        /// <summary>
        /// Set to true by the Close(string, string, bool) overload.
        /// </summary>
        public bool ReturnExitSignal { get { return FReturnExitSignal; } set { FReturnExitSignal = value; } }
        public bool ExternalDataWindowMgmt { get { return FExternalDataWindowMgmt; } set { FExternalDataWindowMgmt = value; } }
        #endregion

        #region Events

        // Description: Fires when passed data is received from the remote host.
        public event TSSHDataEvent OnData
        {
            // Each event's accessors combine or remove handlers on the backing delegate field,
            // which the Do* methods invoke.
            add { FOnData = (TSSHDataEvent) Delegate.Combine (FOnData, value); }
            remove { FOnData = (TSSHDataEvent) Delegate.Remove (FOnData, value); }
        }

        // Description: Fires when channel-extended data is received from the remote host.
        public event TSSHDataEvent OnExtendedData
        {
            add { FOnExtendedData = (TSSHDataEvent) Delegate.Combine (FOnExtendedData, value); }
            remove { FOnExtendedData = (TSSHDataEvent) Delegate.Remove (FOnExtendedData, value); }
        }

        // Description: Fires when an error occurs.
        public event TSSHErrorEvent OnError
        {
            add { FOnError = (TSSHErrorEvent) Delegate.Combine (FOnError, value); }
            remove { FOnError = (TSSHErrorEvent) Delegate.Remove (FOnError, value); }
        }

        // Description: Fires when the channel of interest is closed.
        public event TSSHChannelCloseEvent OnClose
        {
            add { FOnClose = (TSSHChannelCloseEvent) Delegate.Combine (FOnClose, value); }
            remove { FOnClose = (TSSHChannelCloseEvent) Delegate.Remove (FOnClose, value); }
        }

        // Description: Fires when the channel local window size has been changed.
        public event TSSHWindowChangedEvent OnWindowChanged
        {
            add { FOnWindowChanged = (TSSHWindowChangedEvent) Delegate.Combine (FOnWindowChanged, value); }
            remove { FOnWindowChanged = (TSSHWindowChangedEvent) Delegate.Remove (FOnWindowChanged, value); }
        }

        // Description: Fires when EOF message is received from the remote host.
        public event TSSHEOFEvent OnEOF
        {
            add { FOnEOF = (TSSHEOFEvent) Delegate.Combine (FOnEOF, value); }
            remove { FOnEOF = (TSSHEOFEvent) Delegate.Remove (FOnEOF, value); }
        }
        #endregion

        #region MetaClass

        // Description: SSH data channel class (metaclass).
        public class MetaClass
        {
            // Description: An instance of the metaclass.
            public static readonly MetaClass Instance = new MetaClass ();
            protected MetaClass () { }
            /// <summary>
            /// Reports this abstract class as the described type.
            /// </summary>
            public virtual Type ActualType () { return typeof (TElSSHTunnelConnection); }

            public virtual object @new ()
            {
                // The class is abstract, so creating it through the metaclass throws; subclasses'
                // metaclasses override this.
                throw new Exception ("abstract method");
            }

        }
        #endregion

        // Description: Returns the instance of the metaclass for the class referred by instance.
        public virtual MetaClass GetMetaClass ()
        {
            // Returns the single shared metaclass instance; subclasses override this to return
            // their own.
            return TElSSHTunnelConnection.MetaClass.Instance;
        }
    }
}
