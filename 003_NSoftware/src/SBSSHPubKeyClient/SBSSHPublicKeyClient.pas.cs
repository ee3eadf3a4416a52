using System;
namespace SBSSHPubKeyClient {
  public partial class TElSSHPublicKeyClient : SBBaseClasses.TSBControlBase {
    /// <summary>
    /// Outgoing buffer; only its first four bytes are used, to hold the big-endian length prefix.
    /// </summary>
    private byte[] FOutBuffer;

    private byte[] FInBuffer;

    /// <summary>
    /// Number of bytes of FInBuffer currently filled with received data.
    /// </summary>
    private int FInBufferIndex;

    private SBSSHCommon.TElSubsystemSSHTunnel FTunnel;

    private SBSSHCommon.TElSSHTunnelConnection FTunnelConnection;

    private SBTypes.TNotifyEvent FOnOpenConnection = null;

    private SBTypes.TNotifyEvent FOnCloseConnection = null;

    private SBSSHPubKeyCommon.TSBSSHPublicKeyErrorEvent FOnError = null;

    private SBSSHPubKeyCommon.TSBSSHPublicKeyStatusEvent FOnStatus = null;

    private SBSSHPubKeyCommon.TSBSSHPublicKeyPublicKeyEvent FOnPublicKey = null;

    private SBSSHPubKeyCommon.TSBSSHPublicKeyAttributeEvent FOnAttribute = null;

    private int FLocalVersion;

    private int FRemoteVersion;

    private int FActualVersion;

    private bool FActive;

    private int FPubKeyBufferSize;

    /// <summary>
    /// Set while a request is outstanding; Add, Remove, List and ListAttributes refuse to start
    /// while it is true, and incoming version and status replies clear it.
    /// </summary>
    private bool FProcessingRequest;

    private string FSubsystem;

    /// <summary>
    /// Handlers are attached before the version is sent, so the server's reply cannot arrive
    /// unhandled.
    /// </summary>
    protected void HandleTunnelOpen(object Sender, SBSSHCommon.TElSSHTunnelConnection TunnelConnection) {
      TElSSHPublicKeyClient self = this;
      self.FTunnelConnection = TunnelConnection;
      self.FTunnelConnection.OnData += new SBSSHCommon.TSSHDataEvent(HandleTunnelConnectionData);
      self.FTunnelConnection.OnExtendedData += new SBSSHCommon.TSSHDataEvent(HandleTunnelConnectionExtendedData);
      self.FTunnelConnection.OnError += new SBSSHCommon.TSSHErrorEvent(HandleTunnelConnectionError);
      self.FTunnelConnection.OnClose += new SBSSHCommon.TSSHChannelCloseEvent(HandleTunnelConnectionClose);
      self.SendVersion();
    }


    protected void HandleTunnelClose(object Sender, SBSSHCommon.TElSSHTunnelConnection TunnelConnection) {
      TElSSHPublicKeyClient self = this;
      self.DoCloseConnection();
    }


    protected void HandleTunnelError(object Sender, int Error, object Data) {
      TElSSHPublicKeyClient self = this;
      self.DoError(2, "Tunnel Error [" + SBStrUtils.__Global.IntToStr(Error) + "]");
      self.DoCloseConnection();
    }


    protected void HandleTunnelConnectionData(object Sender, byte[] Buffer) {
      TElSSHPublicKeyClient self = this;
      int Size = (Buffer != null) ? Buffer.Length : 0;
      // The input buffer grows by doubling until the data fits; for example 16384 bytes holding
      // 16000 with 1000 more arriving grows to 32768.
      if (Size > FInBuffer.Length - FInBufferIndex) {
        long Required = (long)FInBufferIndex + Size;
        long NewLength = FInBuffer.Length;
        while (NewLength < Required) {
          NewLength *= 2;
        }
        // When doubling would pass the int range the buffer is sized to exactly the bytes required
        // instead.
        if (NewLength > int.MaxValue) {
          NewLength = Required;
        }
        Array.Resize(ref FInBuffer, (int)NewLength);
      }
      SBUtils.__Global.SBMove(Buffer, 0, FInBuffer, FInBufferIndex, Size);
      FInBufferIndex += Size;
      self.AnalyzeBuffer();
    }


    /// <summary>
    /// Extended data is not stored; it only triggers another scan of the bytes already buffered.
    /// </summary>
    protected void HandleTunnelConnectionExtendedData(object Sender, byte[] Buffer) {
      TElSSHPublicKeyClient self = this;
      self.AnalyzeBuffer();
    }


    protected void HandleTunnelConnectionClose(object Sender, SBSSHCommon.TSSHCloseType CloseType) {
      TElSSHPublicKeyClient self = this;
      self.DoError(110, "Connection closed by lower level protocol");
      self.DoCloseConnection();
    }


    protected void HandleTunnelConnectionError(object Sender, int Error) {
      TElSSHPublicKeyClient self = this;
      self.DoError(2, "Tunnel Error");
      self.DoCloseConnection();
    }


    /// <summary>
    /// Size bytes are copied into a fresh array before sending, since callers pass a buffer larger
    /// than the message.
    /// </summary>
    protected void DoSend(byte[] Buffer, int Size) {
      byte[] temp = null;
      SBUtils.__Global.SetLength(ref temp, Size);
      SBUtils.__Global.SBMove(Buffer, 0, temp, 0, Size);
      try {
        FTunnelConnection.SendData(temp);
      } finally {
        SBUtils.__Global.ReleaseArray(ref temp);
      }
    }



    protected void DoOpenConnection() {
      FActive = true;
      if (FOnOpenConnection != null) {
        FOnOpenConnection(this);
      }
    }


    protected void DoError(int ErrorCode, string Comment) {
      if (FOnError != null) {
        FOnError(this, ErrorCode, Comment);
      }
    }


    protected void DoCloseConnection() {
      FActive = false;
      if (FOnCloseConnection != null) {
        FOnCloseConnection(this);
      }
    }


    /// <summary>
    /// Each message starts with an SSH string naming its type; the 4-byte length plus the name is
    /// stripped, for example "status" takes 4 + 6 = 10 bytes, and the remaining payload goes to the
    /// matching parser.
    /// </summary>
    protected void ParseOnTransportLayer(byte[] P, int Size) {
      TElSSHPublicKeyClient self = this;
      string ID = default(string);
      int MessageLength = default(int);
      byte[] New = null;
      try {
        ID = SBSSHUtils.__Global.ReadString(P, 0, Size);
        MessageLength = 4 + ((ID != null) ? ID.Length : 0);
        SBUtils.__Global.SetLength(ref New, Size-MessageLength);
        SBUtils.__Global.SBMove(P, MessageLength, New, 0, Size-MessageLength);
        if (ID == "version") {
          self.ParseVersion(New, Size-MessageLength);
        } else if (ID == "status") {
          self.ParseStatus(New, Size-MessageLength);
        } else if (ID == "publickey") {
          self.ParsePublicKey(New, Size-MessageLength);
        } else if (ID == "attribute") {
          self.ParseAttribute(New, Size-MessageLength);
        } else {
          // Any unrecognised message type is answered with status code 8.
          self.SendStatus(8, "", "");
        }
      } finally {
        SBUtils.__Global.ReleaseArray(ref New);
      }
    }


    protected void ParseVersion(byte[] P, int Size) {
      TElSSHPublicKeyClient self = this;
      // A version reply ends the pending request even if it cannot be parsed.
      FProcessingRequest = false;
      try {
        FRemoteVersion = (int)SBSSHUtils.__Global.ReadLength(P, 0, Size);
      } catch (Exception E) {
        if (SBBaseClasses.__Global.DefaultExceptionHandler(E, self.InternalObjectID))
          throw;
        self.SendStatus(7, "", "");
        return;
      }
      // The lower of the local and remote versions is used; for example local 2 and remote 3 gives
      // 2, while remote 0 gives 0 and closes the connection.
      FActualVersion = (int)(SBUtils.__Global.Min(FLocalVersion, FRemoteVersion));
      if ((FActualVersion != 1) && (FActualVersion != 2)) {
        self.SendStatus(3, "Implementation supports only versions 1 and 2", "");
        self.DoError(108, "Unsupported Protocol Version");
        self.DoCloseConnection();
        // The local close notification fires before the channel itself is closed.
        FTunnelConnection.Close(false);
      } else {
        FActive = true;
        if (FOnOpenConnection != null) {
          FOnOpenConnection(this);
        }
      }
    }


    protected void ParseStatus(byte[] P, int Size) {
      TElSSHPublicKeyClient self = this;
      int Status = 0;
      string DescrTemp = "";
      string TagTemp = "";
      try {
        FProcessingRequest = false;
        Status = (int)SBSSHUtils.__Global.ReadLength(P, 0, Size);
        // The description starts after the 4-byte status code, and the tag after both that code
        // and the description's own 4-byte length prefix.
        DescrTemp = SBSSHUtils.__Global.ReadString(P, 4, Size);
        TagTemp = SBSSHUtils.__Global.ReadString(P, 8 + ((DescrTemp != null) ? DescrTemp.Length : 0), Size);
      } catch (Exception E) {
        if (SBBaseClasses.__Global.DefaultExceptionHandler(E, self.InternalObjectID))
          throw;
        self.SendStatus(7, "", "");
        return;
      }
      if (FOnStatus != null) {
        FOnStatus(this, Status, DescrTemp, TagTemp);
      }
    }


    protected void ParsePublicKey(byte[] P, int Size) {
      TElSSHPublicKeyClient self = this;
      string Comment_2 = "";
      string OldName = "";
      string Temp1 = null;
      string Temp2 = null;
      try {
        int nAttrs = default(int);
        int I = default(int);
        SBSSHKeyStorage.TElSSHKey PubKey = null;
        string Comment = "";
        SBSSHPubKeyCommon.TElSSHPublicKeyAttributes Attrs = new SBSSHPubKeyCommon.TElSSHPublicKeyAttributes();
        int Error = default(int);
        PubKey = new SBSSHKeyStorage.TElSSHKey();
        Comment = "";
        try {
          I = 0;
          // Version 1 carries an extra leading comment string; only it becomes the key's Comment,
          // so under version 2 the Comment stays empty.
          if (FActualVersion == 1) {
            Comment = SBSSHUtils.__Global.ReadString(P, I, Size);
            I += 4 + ((Comment != null) ? Comment.Length : 0);
          }
          // Comment_2 holds the algorithm name and OldName the key blob, both passed to the key
          // loader below.
          Comment_2 = SBSSHUtils.__Global.ReadString(P, I, Size);
          I += 4 + ((Comment_2 != null) ? Comment_2.Length : 0);
          OldName = SBSSHUtils.__Global.ReadString(P, I, Size);
          I += 4 + ((OldName != null) ? OldName.Length : 0);
          // Version 2 adds a counted list of name/value attribute pairs; a count of zero or less
          // reads none.
          if (FActualVersion >= 2) {
            nAttrs = (int)SBSSHUtils.__Global.ReadLength(P, I, Size);
            I += 4;
            for (int Step1 = 0, stop1 = nAttrs - 1; Step1 <= stop1; Step1 += 1) {
              Temp1 = SBSSHUtils.__Global.ReadString(P, I, Size);
              I += 4 + ((Temp1 != null) ? Temp1.Length : 0);
              Temp2 = SBSSHUtils.__Global.ReadString(P, I, Size);
              I += 4 + ((Temp2 != null) ? Temp2.Length : 0);
              Attrs.Add(Temp1, Temp2, false);
            }
          }
          Error = PubKey.LoadPublicKeyFromBlob(Comment_2, SBUtils.__Global.BytesOfString(OldName), 0, (OldName != null) ? OldName.Length : 0);
          if (Error != 0) {
            self.DoError(Error, "Invalid public key");
            // The finally block still frees the key and attributes when loading fails, so nothing
            // leaks on this early return.
            return;
          }
          PubKey.Comment = Comment;
          if (FOnPublicKey != null) {
            // The key and attributes are freed right after the event returns, so handlers must
            // copy anything they need to keep.
            FOnPublicKey(this, PubKey, Attrs);
          }
        } finally {
          { object tempRefObject = Attrs;
            SBUtils.__Global.FreeAndNil(ref tempRefObject);
            Attrs = (SBSSHPubKeyCommon.TElSSHPublicKeyAttributes)(tempRefObject); }
          { object tempRefObject = PubKey;
            SBUtils.__Global.FreeAndNil(ref tempRefObject);
            PubKey = (SBSSHKeyStorage.TElSSHKey)(tempRefObject); }
          SBUtils.__Global.ReleaseString(ref Comment_2);
          SBUtils.__Global.ReleaseString(ref OldName);
          SBUtils.__Global.ReleaseString(ref Temp1);
          SBUtils.__Global.ReleaseString(ref Temp2);
          SBUtils.__Global.ReleaseString(ref Comment);
        }
      } catch (Exception E2) {
        if (SBBaseClasses.__Global.DefaultExceptionHandler(E2, self.InternalObjectID))
          throw;
        self.SendStatus(7, "", "");
      }
    }


    protected void ParseAttribute(byte[] P, int Size) {
      TElSSHPublicKeyClient self = this;
      string Name = default(string);
      bool Mandatory = default(bool);
      try {
        Name = SBSSHUtils.__Global.ReadString(P, 0, Size);
        // The mandatory flag follows the name's 4-byte length prefix and its bytes.
        Mandatory = SBSSHUtils.__Global.ReadBoolean(P, 4 + ((Name != null) ? Name.Length : 0), Size);
      } catch (Exception E) {
        if (SBBaseClasses.__Global.DefaultExceptionHandler(E, self.InternalObjectID))
          throw;
        self.SendStatus(7, "", "");
        return;
      }
      if (FOnAttribute != null) {
        FOnAttribute(this, Name, Mandatory);
      }
    }


    protected void SendOnTransportLayer(byte[] Buffer) {
      TElSSHPublicKeyClient self = this;
      int MessageLength = (Buffer != null) ? Buffer.Length : 0;
      // Messages are framed with a 4-byte big-endian length; for example a 300-byte message gets
      // the prefix 00 00 01 2C.
      FOutBuffer[0] = (byte)(MessageLength >> 24);
      FOutBuffer[1] = (byte)((MessageLength >> 16) & 0x0ff);
      FOutBuffer[2] = (byte)((MessageLength >> 8) & 0x0ff);
      FOutBuffer[3] = (byte)(MessageLength & 0x0ff);
      self.DoSend(FOutBuffer, 4);
      self.DoSend(Buffer, (Buffer != null) ? Buffer.Length : 0);
    }
     /* Send methods*/
    /// Our version message containing the supported version of the protocol in an SSH string.
    protected void SendVersion() {
      TElSSHPublicKeyClient self = this;
      FProcessingRequest = true;
      // The requested version is sent as the constant 2, independent of FLocalVersion.
      self.SendOnTransportLayer(SBUtils.__Global.SBConcatArrays(SBSSHUtils.__Global.WriteString(SBUtils.__Global.BytesOfString("version"), false), SBUtils.__Global.GetBytes32(2)));
    }


    protected void SendStatus(int Status, string Descr, string Tag) {
      TElSSHPublicKeyClient self = this;
      // Sending any status, including an error reply, marks the component as busy until a version
      // or status message arrives.
      FProcessingRequest = true;
      self.SendOnTransportLayer(SBUtils.__Global.SBConcatMultipleArrays(new byte[][]{SBSSHUtils.__Global.WriteString(SBUtils.__Global.BytesOfString("status"), false), SBUtils.__Global.GetBytes32((uint)Status), SBSSHUtils.__Global.WriteString(SBUtils.__Global.BytesOfString(Descr), false), SBSSHUtils.__Global.WriteString(SBUtils.__Global.BytesOfString(Tag), false)}));
    }



    /// The tunnel object used with this component.
    ///
    /// The tunnel object is responsible for all aspects of connection establishment and management. This component merely uses the exposed channels to do its part of the work.
    protected void SetTunnel(SBSSHCommon.TElSubsystemSSHTunnel Tunnel) {
      // Handlers are attached each time a tunnel is set and the current subsystem is applied to
      // it; a null tunnel only clears the reference.
      FTunnel = Tunnel;
      if (FTunnel != null) {
        FTunnel.OnOpen += new SBSSHCommon.TTunnelEvent(HandleTunnelOpen);
        FTunnel.OnClose += new SBSSHCommon.TTunnelEvent(HandleTunnelClose);
        FTunnel.OnError += new SBSSHCommon.TTunnelErrorEvent(HandleTunnelError);
        FTunnel.Subsystem = FSubsystem;
      }
    }


    protected SBSSHCommon.TElSubsystemSSHTunnel GetTunnel() {
      SBSSHCommon.TElSubsystemSSHTunnel result = default(SBSSHCommon.TElSubsystemSSHTunnel);
      result = FTunnel;
      return result;
    }


    protected bool GetActive() {
      // Active needs both a negotiated version and a live tunnel connection.
      bool result = FActive && (FTunnelConnection != null);
      return result;
    }


    /// Gets/sets the subsystem the component will be executed on a remote host.
    ///
    /// This method gets/sets the subsystem the component will be executed on a remote host.
    protected void SetSubsystem(string S) {
      FSubsystem = S;
      if (FTunnel != null) {
        FTunnel.Subsystem = S;
      }
    }


    public TElSSHPublicKeyClient() : this(null) {
    }


    public TElSSHPublicKeyClient(SBBaseClasses.Component AOwner) {
      // Both buffers start at 16 KB; the input buffer grows on demand, the output buffer never
      // does.
      FPubKeyBufferSize = 16 * 1024;
      SBUtils.__Global.SetLength(ref FOutBuffer, FPubKeyBufferSize);
      SBUtils.__Global.SetLength(ref FInBuffer, FPubKeyBufferSize);
      // -1 marks that no remote version has been read yet.
      FRemoteVersion = -1;
      FLocalVersion = 2;
      FActive = false;
      FProcessingRequest = false;
      FSubsystem = "publickey";
    }


    public override void Destroy() {
      SBUtils.__Global.ReleaseArray(ref FOutBuffer);
      SBUtils.__Global.ReleaseArray(ref FInBuffer);
      SBUtils.__Global.ReleaseString(ref FSubsystem);
      base.Destroy();
    }

    /// Specifies whether the channel is opened/closed.
    ///
    /// The Active property can't be set to True because it is necessary to indicate
    /// tunnel connection to open/close channel.
    public bool Active {
      get {
        TElSSHPublicKeyClient self = this;
        bool result = false;
        result = self.GetActive();
        return result;
      }
    }


    /// Gets remote protocol version.
    ///
    /// This call reads the last protocol version parsed by component. If no version was read,
    /// -1 is returned.
    public int RemoteVersion {
      get {
        return FRemoteVersion;
      }
    }


    public int Version {
      get {
        return FActualVersion;
      }
    }

    /// Adds key to the public key server.
    ///
    /// This call tries to add key to public key server. Please make sure
    /// this component was activated using Active property before call to
    /// this method.
    public void Add(SBSSHKeyStorage.TElSSHKey Key, SBSSHPubKeyCommon.TElSSHPublicKeyAttributes Attributes = null, bool Overwrite = true) {
      TElSSHPublicKeyClient self = this;
      byte[] Temp1 = null;
      int I = default(int);
      string Algorithm = null;
      byte[] Blob = null;
      if (FProcessingRequest)
        throw new SBSSHPubKeyCommon.EElSSHPublicKeyError("Component is busy");
      int Error = default(int);
      int BufferSize = default(int);
      byte[] Temp2 = null;
      try {
        // Version 2 appends an overwrite flag, an attribute count and each attribute as name,
        // value and mandatory flag; version 1 sends no trailing fields.
        if (FActualVersion >= 2) {
          if (Attributes != null) {
            Temp1 = SBUtils.__Global.SBConcatArrays(SBSSHUtils.__Global.WriteBoolean(Overwrite), SBUtils.__Global.GetBytes32((uint)Attributes.Count));
            for (I = 0; I <= (Attributes.Count - 1); I++) {
              Temp1 = SBUtils.__Global.SBConcatMultipleArrays(new byte[][]{Temp1, SBSSHUtils.__Global.WriteString(SBUtils.__Global.BytesOfString(Attributes[I]), false), SBSSHUtils.__Global.WriteString(SBUtils.__Global.BytesOfString(Attributes.get_Values(I)), false), SBSSHUtils.__Global.WriteBoolean(Attributes.get_Mandatory(I))});
            }
          } else {
            Temp1 = SBUtils.__Global.SBConcatArrays(SBSSHUtils.__Global.WriteBoolean(Overwrite), SBUtils.__Global.GetBytes32(0));
          }
        } else {
          SBUtils.__Global.SetLength(ref Temp1, 0);
        }
        BufferSize = 0;
        // The first call, with no buffer, only reports the blob size; the second fills the blob
        // and returns the real error code.
        Key.SavePublicKeyToBlob(ref Algorithm, Blob, 0, ref BufferSize);
        SBUtils.__Global.SetLength(ref Blob, BufferSize);
        Error = Key.SavePublicKeyToBlob(ref Algorithm, Blob, 0, ref BufferSize);
        if (Error != 0)
          throw new SBSSHPubKeyCommon.EElSSHPublicKeyError("Invalid public key");
        SBUtils.__Global.SetLength(ref Blob, BufferSize);
        // Version 1 places an empty comment string before the algorithm name; version 2 has no
        // such field.
        if (FActualVersion == 1) {
          Temp2 = SBSSHUtils.__Global.WriteString(SBUtils.__Global.EmptyArray(), false);
        } else {
          Temp2 = SBUtils.__Global.EmptyArray();
        }
        // The busy flag is set only once the request is built, so a bad key leaves the component
        // free to retry.
        FProcessingRequest = true;
        self.SendOnTransportLayer(SBUtils.__Global.SBConcatMultipleArrays(new byte[][]{SBSSHUtils.__Global.WriteString(SBUtils.__Global.BytesOfString("add"), false), Temp2, SBSSHUtils.__Global.WriteString(SBUtils.__Global.BytesOfString(Algorithm), false), SBSSHUtils.__Global.WriteString(Blob, false), Temp1}));
      } finally {
        SBUtils.__Global.ReleaseArray(ref Temp1);
        SBUtils.__Global.ReleaseArray(ref Blob);
        SBUtils.__Global.ReleaseArray(ref Temp2);
      }
    }

    /// Removes key from the public key server.
    ///
    /// This call tries to remove key from public key server. Please make sure
    /// this component was activated using Active property before call to
    /// this method.
    public void Remove(SBSSHKeyStorage.TElSSHKey Key) {
      TElSSHPublicKeyClient self = this;
      int BufferSize = default(int);
      byte[] Blob = null;
      string Algorithm = null;
      if (FProcessingRequest)
        throw new SBSSHPubKeyCommon.EElSSHPublicKeyError("Component is busy");
      int Error = default(int);
      try {
        BufferSize = 0;
        Key.SavePublicKeyToBlob(ref Algorithm, Blob, 0, ref BufferSize);
        SBUtils.__Global.SetLength(ref Blob, BufferSize);
        Error = Key.SavePublicKeyToBlob(ref Algorithm, Blob, 0, ref BufferSize);
        SBUtils.__Global.SetLength(ref Blob, BufferSize);
        if (Error != 0)
          throw new SBSSHPubKeyCommon.EElSSHPublicKeyError("Invalid public key");
        // As in Add, the busy flag is set only once the request is built, so a bad key leaves
        // the component free to retry.
        FProcessingRequest = true;
        self.SendOnTransportLayer(SBUtils.__Global.SBConcatMultipleArrays(new byte[][]{SBSSHUtils.__Global.WriteString(SBUtils.__Global.BytesOfString("remove"), false), SBSSHUtils.__Global.WriteString(SBUtils.__Global.BytesOfString(Algorithm), false), SBSSHUtils.__Global.WriteString(Blob, false)}));
      } finally {
        SBUtils.__Global.ReleaseArray(ref Blob);
      }
    }

    /// Lists the keys on the public key server.
    ///
    /// This call lists keys on the server. Each key is reported via OnPublicKey
    /// event.
    public void List() {
      TElSSHPublicKeyClient self = this;
      if (FProcessingRequest)
        throw new SBSSHPubKeyCommon.EElSSHPublicKeyError("Component is busy");
      FProcessingRequest = true;
      self.SendOnTransportLayer(SBSSHUtils.__Global.WriteString(SBUtils.__Global.BytesOfString("list"), false));
    }

    /// Lists the supported public key attributes.
    ///
    /// This call lists the supported public key attributes.
    /// When this call is issued the OnAttribute event
    /// will be triggered for each supported attribute.
    public void ListAttributes() {
      TElSSHPublicKeyClient self = this;
      if (FProcessingRequest)
        throw new SBSSHPubKeyCommon.EElSSHPublicKeyError("Component is busy");
      // Listing attributes is only part of protocol version 2 and later.
      if (FActualVersion < 2)
        throw new SBSSHPubKeyCommon.EElSSHPublicKeyError("Unsupported by protocol version");
      FProcessingRequest = true;
      self.SendOnTransportLayer(SBSSHUtils.__Global.WriteString(SBUtils.__Global.BytesOfString("listattributes"), false));
    }



    /// The tunnel object used with this component.
    ///
    /// The tunnel object is responsible for all aspects of connection establishment and management. This component merely uses the exposed channels to do its part of the work.
    public SBSSHCommon.TElSubsystemSSHTunnel Tunnel {
      get {
        TElSSHPublicKeyClient self = this;
        SBSSHCommon.TElSubsystemSSHTunnel result = default(SBSSHCommon.TElSubsystemSSHTunnel);
        result = self.GetTunnel();
        return result;
      }
      set {
        TElSSHPublicKeyClient self = this;
        self.SetTunnel(value);
      }
    }


    /// Gets/sets the subsystem the component will be executed on a remote host.
    ///
    /// This method gets/sets the subsystem the component will be executed on a remote host.
    public string Subsystem {
      get {
        return FSubsystem;
      }
      set {
        TElSSHPublicKeyClient self = this;
        self.SetSubsystem(value);
      }
    }


    /// Occurs when the connection is opened.
    ///
    /// This event is raised when an active channel is established.
    public event SBTypes.TNotifyEvent OnOpenConnection {
      add {
        FOnOpenConnection = (SBTypes.TNotifyEvent)(System.Delegate)System.Delegate.Combine(FOnOpenConnection, value);
      }
      remove {
        FOnOpenConnection = (SBTypes.TNotifyEvent)(System.Delegate)System.Delegate.Remove(FOnOpenConnection, value);
      }
    }


    /// Occurs when the connection is closed.
    ///
    /// This event is raised when the channel is closed.
    public event SBTypes.TNotifyEvent OnCloseConnection {
      add {
        FOnCloseConnection = (SBTypes.TNotifyEvent)(System.Delegate)System.Delegate.Combine(FOnCloseConnection, value);
      }
      remove {
        FOnCloseConnection = (SBTypes.TNotifyEvent)(System.Delegate)System.Delegate.Remove(FOnCloseConnection, value);
      }
    }


    /// Occurs when a protocol error happens.
    ///
    /// This event is raised when the component experiences a protocol or connection error.
    public event SBSSHPubKeyCommon.TSBSSHPublicKeyErrorEvent OnError {
      add {
        FOnError = (SBSSHPubKeyCommon.TSBSSHPublicKeyErrorEvent)(System.Delegate)System.Delegate.Combine(FOnError, value);
      }
      remove {
        FOnError = (SBSSHPubKeyCommon.TSBSSHPublicKeyErrorEvent)(System.Delegate)System.Delegate.Remove(FOnError, value);
      }
    }


    /// Fires when status is received from the server.
    ///
    /// This event fires when a status message is received from the server.
    public event SBSSHPubKeyCommon.TSBSSHPublicKeyStatusEvent OnStatus {
      add {
        FOnStatus = (SBSSHPubKeyCommon.TSBSSHPublicKeyStatusEvent)(System.Delegate)System.Delegate.Combine(FOnStatus, value);
      }
      remove {
        FOnStatus = (SBSSHPubKeyCommon.TSBSSHPublicKeyStatusEvent)(System.Delegate)System.Delegate.Remove(FOnStatus, value);
      }
    }


    /// Fires when a public key is retrieved from the server.
    ///
    /// This event fires when a public key is retrieved from the server.
    public event SBSSHPubKeyCommon.TSBSSHPublicKeyPublicKeyEvent OnPublicKey {
      add {
        FOnPublicKey = (SBSSHPubKeyCommon.TSBSSHPublicKeyPublicKeyEvent)(System.Delegate)System.Delegate.Combine(FOnPublicKey, value);
      }
      remove {
        FOnPublicKey = (SBSSHPubKeyCommon.TSBSSHPublicKeyPublicKeyEvent)(System.Delegate)System.Delegate.Remove(FOnPublicKey, value);
      }
    }


    /// An event takes place when public key attribute is received.
    ///
    /// An event takes place when public key attribute is received.
    /// Note that this event will be triggered by the ListAttributes method.
    public event SBSSHPubKeyCommon.TSBSSHPublicKeyAttributeEvent OnAttribute {
      add {
        FOnAttribute = (SBSSHPubKeyCommon.TSBSSHPublicKeyAttributeEvent)(System.Delegate)System.Delegate.Combine(FOnAttribute, value);
      }
      remove {
        FOnAttribute = (SBSSHPubKeyCommon.TSBSSHPublicKeyAttributeEvent)(System.Delegate)System.Delegate.Remove(FOnAttribute, value);
      }
    }

  } // class TElSSHPublicKeyClient

} // namespace SBSSHPubKeyClient
