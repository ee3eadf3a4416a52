/*
 * Wraps a TLS client connection so an owning component can connect, send text, bytes or a stream,
 * receive into a buffer and send keep-alives. Connecting runs PrepareSession before Open and
 * CompleteSession after it, so mode settings go to the TLS client before the handshake and proxy
 * and connection results come back afterwards. Received bytes are kept in outputData, which
 * OutputString and OutputBytes read until the next receive reassigns it. Error flags from the TLS
 * client are recorded as origin and severity. When the owner is an sbx200gs, errors, certificate
 * checks, external signing, notifications and the server's identity hint are also passed on to it.
 */
using System;
using System.IO;
using SBSimpleSSL;
using SBSSLCommon;
using SBSocket;

#pragma warning disable CS0169, CS0618, CS0649, CS1591

public class sbx200gt : sbx200bq {
  protected TElSimpleSSLClient tlsClient;
  protected sbx200gs ownerComponent;

  /// <summary>
  /// Must run before tlsClient.Open. A stored mode of 0 is replaced by 3, the client is enabled for
  /// every mode except 1, and the owner then gets the TLS client object through FireReserved0
  /// before the session opens.
  /// </summary>
  protected void PrepareSession() {
    this.ds();
    this.a(tlsClient);
    if ((this.bic.TLSMode == 0)) {
      this.bic.TLSMode = 3;
    }

    tlsClient.Enabled = (this.bic.TLSMode != 1);
    if (ownerComponent != null) {
      ownerComponent.FireReserved0(0, "TLSClient.BeforeOpenSession.TLSClient", tlsClient);
    }

  }

  /// <summary>
  /// Runs only after a successful Open. When ProxyType is 3 it copies the tunnel's response headers
  /// and body, then hands the negotiated connection info to bii.
  /// </summary>
  protected void CompleteSession() {
    if ((this.bia.ProxyType == 3)) {
      this.bia.ResponseHeaders = tlsClient.WebTunnelResponseHeaders.Text;
      this.bia.ResponseBody = tlsClient.WebTunnelResponseBody;
    }

    this.bii.a(tlsClient.ConnectionInfo);
  }

  /// <summary>
  /// Acts only on the server hello. A PSK identity hint that sbx200jo.y does not flag is stored on
  /// bii and reported to the owner.
  /// </summary>
  protected override void ah(Object sender, TSBSSLExtensionDisposition disposition) {
    if ((disposition == TSBSSLExtensionDisposition.tedServerHello)) {
      string l_Value = (tlsClient.PeerExtensions as TElServerSSLExtensions).PSKIdentityHint;
      if ((!sbx200jo.y(l_Value))) {
        this.bii.PreSharedIdentityHint = l_Value;
        if (ownerComponent != null) {
          ownerComponent.FireNotification("TLSExtensions.PreSharedIdentityHint", l_Value);
        }

      }

    }

  }

  /// <summary>
  /// This method and GetBytesReceived feed the TLS client's running totals to bii's refresh events,
  /// which the constructor wires up.
  /// </summary>
  protected long GetBytesSent(Object sender) {
    long l_Result = this.tlsClient.TotalBytesSent;

    return l_Result;
  }

  protected long GetBytesReceived(Object sender) {
    long l_Result = this.tlsClient.TotalBytesReceived;

    return l_Result;
  }

  /// <summary>
  /// outputData is reassigned before the read, so results from an earlier call do not carry over. A
  /// non-blocking call reads only when CanReceive(0) reports data. l_lastpacket starts as the
  /// buffer size and comes back as the byte count, so maxLength 4096 with 100 bytes arriving gives
  /// a 100-byte outputData.
  /// </summary>
  protected void ReceiveInternal(int maxLength, bool blocking) {
    byte[] l_s = null;

    outputData = sbx200jo.h();
    l_s = sbx200jo.a(l_s, maxLength);
    int l_lastpacket = maxLength;
    try
    {
      if (blocking || this.tlsClient.CanReceive(0))
      {
        this.tlsClient.ReceiveData(ref l_s, ref l_lastpacket, blocking);
        outputData = SBStrUtils.__Global.SBCopy(l_s, 0, l_lastpacket);
      }

    }
    catch (EElSocketError E)
    {

        // Error code 96258 is reported through sbx200ki.a as a lost connection.
        if ((E.ErrorCode == 96258))
        {
          sbx200ki.a(E, "Connection lost");
        }

    }
    catch (System.Exception E)
    {

      sbx200ki.a(E, "Failed to receive data");
    }

  }

  protected override void ae(string certificate, bool[] accept) {
    if (ownerComponent != null) {
      ownerComponent.FireCertificateValidate(certificate, accept);
    }

  }

  protected override void af(string operationId, string hashAlgorithm, string pars, string data, string[] signedData) {
    if (ownerComponent != null) {
      ownerComponent.FireExternalSign(operationId, hashAlgorithm, pars, data, signedData);
    }

  }

  protected override void ag(string eventId, string eventParam) {
    if (ownerComponent != null) {
      ownerComponent.FireNotification(eventId, eventParam);
    }

  }

  /// <summary>
  /// Sets severity 2 for fatal errors and 1 otherwise, and origin 1 for remote errors and 0 for
  /// local ones, then notifies the owner with an empty message.
  /// </summary>
  protected void HandleClientError(Object sender, int errorCode, bool fatal, bool remote) {
    if (fatal) {
      errorSeverity = 2;
    }
    else {
      errorSeverity = 1;
    }

    if (remote) {
      errorOrigin = 1;
    }
    else {
      errorOrigin = 0;
    }

    if (ownerComponent != null) {
      ownerComponent.FireError(errorCode, "");
    }

  }

  protected int errorOrigin;
  protected int errorSeverity;
  public bool f() {
    bool l_Result = tlsClient.Active;

    return l_Result;
  }

  public string g() {
    string l_Result = SBUtils.__Global.StringOfBytes(outputData);

    return l_Result;
  }

  /// <summary>
  /// Hands out the CloneArray result rather than the outputData field itself.
  /// </summary>
  public byte[] h() {
    byte[] l_Result = SBUtils.__Global.CloneArray(outputData);

    return l_Result;
  }

  public int j() {
    int l_Result = errorOrigin;

    return l_Result;
  }

  public void a(int value) {
    errorOrigin = value;
  }

  public int k() {
    int l_Result = errorSeverity;

    return l_Result;
  }

  public void b(int value) {
    errorSeverity = value;
  }

  protected byte[] outputData;

  protected override string cb(string name) {
    string l_Result = base.cb(name);

    return l_Result;
  }

  protected override void cc(string name, string value) {
    base.cc(name, value);
  }

  /// <summary>
  /// Only an sbx200gs owner receives events. The TLS client's OnError and bii's byte-counter events
  /// are wired here, and severity starts at 1.
  /// </summary>
  public sbx200gt(object owner, object context) : base(owner, context) {
    if (owner is sbx200gs) {
      ownerComponent = (sbx200gs)owner;
    }

    tlsClient = new SBSimpleSSL.TElSimpleSSLClient(null);
    this.b(tlsClient);
    tlsClient.OnError += this.HandleClientError;

    errorSeverity = 1;
    this.bii.OnRefreshBytesSent += this.GetBytesSent;
    this.bii.OnRefreshBytesReceived += this.GetBytesReceived;
  }

  public override void cj() {
    object l_Client = tlsClient;
    sbx200jo.a(ref l_Client);
    tlsClient = (TElSimpleSSLClient)l_Client;
    base.cj();
  }

  /// <summary>
  /// An address flagged by sbx200jo.y is reported with code 1048577. Session preparation, Open and
  /// CompleteSession then run in that order, and any exception is passed on as a connection
  /// failure.
  /// </summary>
  public void a(string address, int port) {
    if (sbx200jo.y(address)) {
      sbx200jo.b(1048577, "No address specified");
    }

    this.PrepareSession();
    try
    {
      tlsClient.Address = address;
      tlsClient.Port = port;
      tlsClient.Open();
      this.CompleteSession();
    }
    catch (System.Exception E)
    {

      sbx200ki.a(E, "Connection failed");
    }

  }

  public void m() {
    try
    {
      try
      {
        tlsClient.Close(false);
      }
      catch (System.Exception E)
      {

        sbx200ki.a(E, "Disconnect failed");
      }

    }
    finally
    {
      // Runs in the finally block, so dr is reached even when Close throws.
      this.dr();
    }

  }

  public void a(string text) {
    try
    {
      tlsClient.SendText(text);
    }
    catch (System.Exception E)
    {

      sbx200ki.a(E, "Failed to send data");
    }

  }

  public void a(byte[] data) {
    try
    {
      // A null array is sent with a length of 0.
      tlsClient.SendData(data, (data != null) ? (data.Length) : (0));
    }
    catch (System.Exception E)
    {

      sbx200ki.a(E, "Failed to send data");
    }

  }

  /// <summary>
  /// Copies the stream in chunks of up to 102400 bytes until Read returns 0. If each Read fills the
  /// buffer, a 250000-byte stream goes out as 102400, 102400 and 45200 bytes.
  /// </summary>
  public void a(Stream source) {
    byte[] l_b = null;

    int l_i = 0;
    try
    {
      l_b = sbx200jo.a(l_b, 102400);
      do  {
        l_i = source.Read(l_b, 0, (l_b != null) ? (l_b.Length) : (0));
        if ((l_i > 0)) {
          tlsClient.SendData(l_b, l_i);
        }

      }
      while((l_i > 0));
    }
    catch (System.Exception E)
    {

      sbx200ki.a(E, "Failed to send data");
    }

  }

  /// <summary>
  /// Returns SendKeepAlive's result, or false when it throws.
  /// </summary>
  public bool n() {
    bool l_Result = default; 

    try
    {
      l_Result = tlsClient.SendKeepAlive();
    }
    catch (System.Exception E)
    {

      l_Result = false;
      sbx200ki.a(E, "Operation failed");
    }

    return l_Result;
  }

  /// <summary>
  /// Non-blocking receive; d is the blocking variant.
  /// </summary>
  public void c(int maxLength) {
    this.ReceiveInternal(maxLength, false);
  }

  public void d(int maxLength) {
    this.ReceiveInternal(maxLength, true);
  }

  public bool Connected {
    get {
      return this.f();
    }

  }

  public string OutputString {
    get {
      return this.g();
    }

  }

  public byte[] OutputBytes {
    get {
      return this.h();
    }

  }

  public int ErrorOrigin {
    get {
      return this.j();
    }

    set {
      this.a(value);
    }
  }

  public int ErrorSeverity {
    get {
      return this.k();
    }

    set {
      this.b(value);
    }
  }

  public override sbx200t.lj cd() {
    return sbx200gt.pj.a;
  }

 /// <summary>
 /// Shared descriptor: ce reports sbx200gt and cf builds a new instance for the given owner and
 /// context.
 /// </summary>
 public class pj : sbx200bq.ml
  {
    public static readonly pj a;
    protected pj() {
    }
    static pj() {
      pj.a = new pj();
    }

    public override System.Type ce() {
      return typeof(sbx200gt);
    }

    public override object cf(object owner, object context) {
      return new sbx200gt(owner, context);
    }
  }
}
