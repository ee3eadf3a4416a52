/*
 * Serves RFC 3161 time-stamp requests over HTTPS and can also answer raw request bytes passed in
 * directly. A POST to the configured endpoint with the timestamp-query content type is parsed by a
 * new TElFileTSPServer. ProduceReply then fills in the TSA name, accuracy, a random serial number
 * and the time, lets the owner refuse the request or change its time, and writes the reply stream.
 * Starting the server requires a signing certificate with a private key, which is loaded together
 * with ownChain into certStorage; both request paths sign with that store. Accept, connect, TLS,
 * error, authentication and certificate events go to an sbx200gu owner when one is present.
 */
using System;
using System.IO;
using SBX509Ext;
using SBHTTPSServer;
using SBHTTPSConstants;
using SBTSPServer;

#pragma warning disable CS0169, CS0618, CS0649, CS1591

public class sbx200gv : sbx200cb {
  /// <summary>
  /// These values are written into the reply: status 0 grants a request and 2 rejects it, and
  /// TspFailureBadRequest marks a request that could not be parsed.
  /// </summary>
  private const int TspStatusGranted = 0;
  private const int TspStatusRejection = 2;
  private const int TspFailureNone = 0;
  private const int TspFailureBadRequest = 2;

  /// <summary>
  /// Creates the HTTPS server variant, keeps it in bqz for the request handlers and sets its home
  /// page to the root path.
  /// </summary>
  protected override SBSSLServer.TElSimpleSSLServer an() {
    SBSSLServer.TElSimpleSSLServer l_Result; 

    l_Result = new TElSimpleHTTPSServer();
    this.bqz = l_Result as TElSimpleHTTPSServer;
    this.bqz.HomePage = "/";
    return l_Result;
  }

  protected override void ao(Object owner, Object context) {
    if (owner is sbx200gu) {
      ownerComponent = (sbx200gu)owner;
    }

  }

  protected sbx200gu ownerComponent;
  /// <summary>
  /// Builds the reply in a new MemoryStream and returns it rewound to position 0. If
  /// SaveReplyToStream fails, the stream is passed to sbx200jo.a and whatever reference that leaves
  /// is returned; both callers treat null as having no reply.
  /// </summary>
  protected Stream ProduceReply(long connectionId, TElFileTSPServer server, int status, int failureInfo, bool tokenOnly) {
    Stream l_Result = default; 

    bool[] l_Refuse = default;
    string[] l_Extensions = default;
    byte[] l_Buff = null;
    l_Result = new MemoryStream();
    if ((tsaName != null) && (tsaName.Length > 0)) {
      server.TSPInfo.TSANameSet = true;
      // The name form is chosen in this order: a match for "://" judged against sbx200jo.k()
      // becomes a URI, text that LoadFromDNString accepts (such as CN=TSA) becomes a directory
      // name, and anything else becomes a DNS name.
      if (sbx200jo.a(tsaName, "://") >= sbx200jo.k()) {
        server.TSPInfo.TSAName.NameType = TSBGeneralName.gnUniformResourceIdentifier;
        server.TSPInfo.TSAName.UniformResourceIdentifier = tsaName;
      }
      else if (server.TSPInfo.TSAName.DirectoryName.LoadFromDNString(this.tsaName, true)) {
        server.TSPInfo.TSAName.NameType = TSBGeneralName.gnDirectoryName;
      }
      else
      {
      server.TSPInfo.TSAName.NameType = TSBGeneralName.gnDNSName;
      server.TSPInfo.TSAName.DNSName = tsaName;
      }

    }

    // Accuracy is split as microseconds. For example, 1234567 gives 1 second, 234 milliseconds and
    // 567 microseconds, while zero or a negative value leaves accuracy unset.
    if (accuracy > 0) {
      server.TSPInfo.AccuracySet = true;
      server.TSPInfo.AccuracySec = (int)(accuracy / 1000000L);
      server.TSPInfo.AccuracyMilli = (int)((accuracy % 1000000L) / 1000L);
      server.TSPInfo.AccuracyMicro = (int)(accuracy % 1000L);
    }

    // Each reply gets a fresh 16-byte random serial number.
    l_Buff = sbx200jo.a(l_Buff, 16);
    SBRandom.__Global.SBRndGenerate(l_Buff, 0, (l_Buff != null) ? (l_Buff.Length) : (0));
    server.TSPInfo.SerialNumber = l_Buff;

    server.TSPInfo.Time = SBUtils.__Global.UTCNow();
    // The flag starts true and goes to the owner's TimestampRequest event together with extensions
    // built from the current time. If sbx200jo.a reads it as false afterwards, the status becomes
    // rejection with failure info 1.
    l_Refuse = sbx200jo.b(true);

    l_Extensions = sbx200jo.p(sbx200jo.d(server.TSPInfo.Time));
    if (ownerComponent != null) {
      ownerComponent.FireTimestampRequest(connectionId, sbx200kj.d(server.TSPInfo.HashAlgorithm), server.MessageImprint, l_Extensions, l_Refuse);
      if (!sbx200jo.a(l_Refuse)) {
        status = TspStatusRejection;
        failureInfo = 1;
      }

      //replacement of time will be made
      server.TSPInfo.Time = sbx200jo.w(sbx200jo.a(l_Extensions));
    }

    // The HTTP path always passes false, so only the direct byte-array call can set
    // ProduceTspTokenOnly.
    server.ProduceTspTokenOnly = tokenOnly;
    if (!server.SaveReplyToStream(status, failureInfo, l_Result)) {
      object l_Stream = l_Result;
      sbx200jo.a(ref l_Stream);
      l_Result = (Stream)l_Stream;
      return l_Result;
    }

    SBStreams.__Global.SetStreamPosition(l_Result, 0L);

    return l_Result;
  }

  protected sbx200w signingCertificate;
  public sbx200w f() {
    sbx200w l_Result = signingCertificate;

    return l_Result;
  }

  /// <summary>
  /// Passes the old certificate to sbx200jo.a. For a non-null value it then clones the native
  /// certificate into a new sbx200w, so the server holds a separate object from the caller's.
  /// </summary>
  public void a(sbx200w value) {
    object l_Old = signingCertificate;
    sbx200jo.a(ref l_Old);
    signingCertificate = (sbx200w)l_Old;
    if (value != null) {
      signingCertificate = new sbx200w();
      value.NativeCertificate.Clone(this.signingCertificate.NativeCertificate, true);
    }

  }

  protected sbx200u ownChain;
  protected sbx200u signingChain;
  public sbx200u g() {
    sbx200u l_Result = signingChain;

    return l_Result;
  }

  /// <summary>
  /// Assigning the current chain, or ownChain itself, does nothing. A non-null chain is copied into
  /// ownChain through c. A null clears ownChain but keeps the object, so ap can still read it.
  /// </summary>
  public void a(sbx200u value) {
    if ((( object)value != (object)this.signingChain) && (( object)value != (object)this.ownChain)) {
      if (value != null) {
        this.ownChain.c((sbx200jp)value);
        signingChain = ownChain;
      }
      else
      {
        this.ownChain.Clear();
        signingChain = null;
      }

    }

  }

  /// <summary>
  /// Rebuilt by ap from the signing certificate and ownChain, and assigned to every per-request TSP
  /// server.
  /// </summary>
  protected SBCustomCertStorage.TElMemoryCertStorage certStorage;
  /// <summary>
  /// Compared exactly with the request URL in a2.
  /// </summary>
  protected string endpoint;
  public string h() {
    string l_Result = endpoint;

    return l_Result;
  }

  public void a(string value) {
    endpoint = value;
  }

  protected string defaultPolicy;
  public string j() {
    string l_Result = defaultPolicy;

    return l_Result;
  }

  public void b(string value) {
    defaultPolicy = value;
  }

  protected string tsaName;
  public string k() {
    string l_Result = tsaName;

    return l_Result;
  }

  public void c(string value) {
    tsaName = value;
  }

  protected long accuracy;
  public long m() {
    long l_Result = accuracy;

    return l_Result;
  }

  public void a(long value) {
    accuracy = value;
  }

  protected override void @as(Object sender) {
    if (ownerComponent != null) {
      ownerComponent.FireTLSEstablished(this.a(sender));
    }

  }

  protected override void at(Object sender, SBUtils.TSBCloseReason reason) {
    if (ownerComponent != null) {
      ownerComponent.FireTLSShutdown(this.a(sender));
    }

  }

  /// <summary>
  /// The reject flag is wrapped by sbx200jo.b so the owner's Accept handler can change it, then
  /// unwrapped back into reject.
  /// </summary>
  protected override void au(Object sender, SBSocket.TElSocket socket, ref bool reject) {
    if (ownerComponent != null) {
      bool[] l_Reject = sbx200jo.b(reject);
      ownerComponent.FireAccept(socket.RemoteIPAddress, socket.Port, l_Reject);
      reject = sbx200jo.a(l_Reject);
    }

  }

  protected override void av(Object sender, long connectionId, SBSocket.TElSocket socket) {
    if (ownerComponent != null) {
      ownerComponent.FireConnect(connectionId, socket.RemoteIPAddress, socket.Port);
    }

  }

  protected override void aw(Object sender) {
    if (ownerComponent != null) {
      ownerComponent.FireDisconnect(this.a(sender));
    }

  }

  /// <summary>
  /// Uses the same mapping as the client class: brp is 2 for fatal and 1 otherwise, and bro is 1
  /// for remote and 0 for local.
  /// </summary>
  protected override void ax(Object sender, int errorCode, bool fatal, bool remote) {
    if (fatal) {
      this.brp = 2;
    }
    else {
      this.brp = 1;
    }

    if (remote) {
      this.bro = 1;
    }
    else {
      this.bro = 0;
    }

    if (ownerComponent != null) {
      ownerComponent.FireError(this.a(sender), errorCode, "");
    }

  }

  protected override void ay(Object sender, long connectionId, byte[] data) {
    //not required
  }

  /// <summary>
  /// Only a certificate that heads its chain, or has none, goes to the owner, and it stays invalid
  /// unless the owner sets the flag. Other certificates in a chain are marked valid without an
  /// event.
  /// </summary>
  protected override void az(Object sender, SBX509.TElX509Certificate certificate, ref SBX509.TSBCertificateValidity validity, ref int reason) {
    if (((certificate.Chain != null) ? (certificate.Chain[0].Equals(certificate)) : (true))) {
      bool[] l_Validate = sbx200jo.b(false);
      if (ownerComponent != null) {
        ownerComponent.FireCertificateValidate(this.a(sender), l_Validate);
      }

      if (sbx200jo.a(l_Validate)) {
        validity = SBX509.TSBCertificateValidity.cvOk;
      }
      else
      {
        validity = SBX509.TSBCertificateValidity.cvInvalid;
      }

    }
    else
    {
      validity = SBX509.TSBCertificateValidity.cvOk;
    }

  }

  protected override void a0(Object sender, long connectionId, string text, int level) {
    //not required
  }

  /// <summary>
  /// The refuse flag is wrapped so the owner's AuthAttempt handler can change it; with no owner the
  /// incoming value is kept.
  /// </summary>
  protected override void a1(Object sender, long connectionId, string user, string password, ref bool refuse) {
    bool[] l_Refuse = sbx200jo.b(refuse);
    if (ownerComponent != null) {
      ownerComponent.FireAuthAttempt(connectionId, user, password, l_Refuse);
    }

    refuse = sbx200jo.a(l_Refuse);
  }

  /// <summary>
  /// Handles only POST requests whose URL equals endpoint; anything else gets 405 and goes on to
  /// the base handler. A wrong Content-Type gets 415. A request that fails to parse still produces
  /// a rejection reply sent with 200, and a missing reply stream gives 500.
  /// </summary>
  protected override void a2(Object sender, long connectionId, TElHTTPServerRequestParams request, TElHTTPServerResponseParams response, ref bool handled) {
    if ((request.Method == SBHTTPSCommon.TSBHTTPMethod.hmPost) && (SBStrUtils.__Global.StringEquals(request.URL, this.endpoint))) {
      handled = true;
      TElFileTSPServer l_Tsp = null;
      string l_ContentType = null;
      Stream l_ReqStream = null;
      Stream l_RespStream = null;
      int l_RespStatus = default;
      int l_RespFailInfo = default;
      int l_LoadReq = default;
      l_ContentType = bqz.GetRequestHeader(connectionId, "Content-Type");
      if (!(SBStrUtils.__Global.StringEquals(l_ContentType, "application/timestamp-query"))) {
        bqz.SetResponseStatus(connectionId, 415);
        return;
      }
      // Each request gets its own TSP server, released in the finally block even when a step
      // throws.
      l_Tsp = new TElFileTSPServer();
      try
      {
        l_Tsp.Certificates = certStorage;
        if ((defaultPolicy != null) && (defaultPolicy.Length > 0)) {
          l_Tsp.DefaultPolicy = SBStrUtils.__Global.StrToOID(defaultPolicy);
        }
        l_ReqStream = bqz.GetRequestStream(connectionId);
        l_LoadReq = l_Tsp.LoadRequestFromStream(l_ReqStream);
        if (l_LoadReq != 0) {
          l_RespStatus = TspStatusRejection;
          l_RespFailInfo = TspFailureBadRequest;
        }
        else
        {
          l_RespStatus = TspStatusGranted;
          l_RespFailInfo = TspFailureNone;
        }

        l_RespStream = this.ProduceReply(connectionId, l_Tsp, l_RespStatus, l_RespFailInfo, false);
        if (l_RespStream != null) {
          bqz.SetResponseStatus(connectionId, 200);
          bqz.SetResponseHeader(connectionId, "Content-Type", "application/timestamp-response");
          bqz.SetResponseStream(connectionId, l_RespStream, true);
        }
        else
        {
        bqz.SetResponseStatus(connectionId, 500);
        }

      }
      finally
      {
        object l_Obj = l_Tsp;
        sbx200jo.a(ref l_Obj);
        l_Tsp = (TElFileTSPServer)l_Obj;
      }

    }
    else
    {
    bqz.SetResponseStatus(connectionId, 405);
    base.a2(sender, connectionId, request, response, ref handled);
    }

  }

  /// <summary>
  /// Starts with no signing certificate, an empty own chain as the signing chain and an empty
  /// store. Endpoint is "/", policy and TSA name are empty so replies skip them, and accuracy 0
  /// leaves accuracy unset.
  /// </summary>
  public sbx200gv(Object owner, Object context) : base(owner, context) {
    this.signingCertificate = null;
    ownChain = new sbx200u();
    signingChain = ownChain;
    certStorage = new SBCustomCertStorage.TElMemoryCertStorage(null);
    endpoint = "/";
    tsaName = "";
    defaultPolicy = "";
    accuracy = 0;
  }

  /// <summary>
  /// Releases the certificate, own chain and store through sbx200jo.a before the base cleanup.
  /// </summary>
  public override void cj() {
    object l_Obj = this.signingCertificate;
    sbx200jo.a(ref l_Obj);
    this.signingCertificate = (sbx200w)l_Obj;
    l_Obj = ownChain;
    sbx200jo.a(ref l_Obj);
    ownChain = (sbx200u)l_Obj;
    l_Obj = certStorage;
    sbx200jo.a(ref l_Obj);
    certStorage = (SBCustomCertStorage.TElMemoryCertStorage)l_Obj;
    base.cj();
  }

  /// <summary>
  /// This method and c pass the shared pk.a descriptor to the static b and a, which forward it to
  /// sbx200cb.
  /// </summary>
  public static void e() {
    sbx200gv.b(sbx200gv.pk.a);
  }

  public static void c() {
    sbx200gv.a(sbx200gv.pk.a);
  }

  /// <summary>
  /// A missing certificate is reported with code 1048578 and a missing private key with 1048581.
  /// The store is then cleared and refilled from the current certificate and ownChain, so each
  /// start uses the latest settings, and hook a gets brc before the base start.
  /// </summary>
  public override void ap() {
    if (this.signingCertificate == null) {
      sbx200jo.b(1048578, "No signing certificate is provided");
    }

    if (!this.signingCertificate.NativeCertificate.PrivateKeyExists) {
      sbx200jo.b(1048581, "The certificate does not have an associated private key");
    }

    certStorage.Clear();
    certStorage.Add(this.signingCertificate.NativeCertificate, true);
    if (ownChain != null) {
      sbx200kk.a(ownChain, certStorage, false);
    }

    this.a(0, "CTSPServer.BeforeStartServer.TSPServer", brc);

    base.ap();
  }

  public override void aq() {
    this.a(0, "CTSPServer.BeforeStopServer.TSPServer", brc);

    base.aq();
  }

  /// <summary>
  /// Answers raw request bytes without HTTP, using connection id 0 and the same policy and store.
  /// certStorage is filled only by ap, so signing here uses whatever ap last loaded. The request is
  /// copied into a memory stream and rewound before parsing. The reply is read into an array of the
  /// stream's full length, or sbx200jo.h() is returned when no stream comes back.
  /// </summary>
  public byte[] a(byte[] request, bool tokenOnly) {
    byte[] l_Result = default; 

    TElFileTSPServer l_Tsp = default;
    MemoryStream l_inp = default;
    Stream l_out = default;
    int l_LoadReq = default;
    int l_RespStatus = default;
    int l_RespFailInfo = default;
    object l_Obj = default;
    l_Tsp = new TElFileTSPServer();
    try
    {
      l_Tsp.Certificates = certStorage;
      if ((defaultPolicy != null) && (defaultPolicy.Length > 0)) {
        l_Tsp.DefaultPolicy = SBStrUtils.__Global.StrToOID(defaultPolicy);
      }

      l_inp = new MemoryStream();
      try
      {
        l_inp.Write(request, 0, (request != null) ? (request.Length) : (0));
        l_inp.Position = 0;
        l_LoadReq = l_Tsp.LoadRequestFromStream(l_inp);
        if (l_LoadReq != 0) {
          l_RespStatus = TspStatusRejection;
          l_RespFailInfo = TspFailureBadRequest;
        }
        else
        {
          l_RespStatus = TspStatusGranted;
          l_RespFailInfo = TspFailureNone;
        }

        l_out = this.ProduceReply(0, l_Tsp, l_RespStatus, l_RespFailInfo, tokenOnly);
        try
        {
          if (l_out != null) {
            l_Result = sbx200jo.a(l_Result, (int)l_out.Length);
            l_out.Position = 0;
            l_out.Read(l_Result, 0, (l_Result != null) ? (l_Result.Length) : (0));
          }
          else
          {
          l_Result = sbx200jo.h();
          }

        }
        finally
        {
          // The nested finally blocks release the output stream, the input stream and the TSP
          // server in that order.
          l_Obj = l_out;
          sbx200jo.a(ref l_Obj);
          l_out = (Stream)l_Obj;
        }

      }
      finally
      {
        l_Obj = l_inp;
        sbx200jo.a(ref l_Obj);
        l_inp = (MemoryStream)l_Obj;
      }

    }
    finally
    {
      l_Obj = l_Tsp;
      sbx200jo.a(ref l_Obj);
      l_Tsp = (TElFileTSPServer)l_Obj;
    }

    return l_Result;
  }

  public sbx200w SigningCertificate {
    get {
      return this.f();
    }

    set {
      this.a(value);
    }
  }

  public sbx200u SigningChain {
    get {
      return this.g();
    }

    set {
      this.a(value);
    }
  }

  public string Endpoint {
    get {
      return this.h();
    }

    set {
      this.a(value);
    }
  }

  public string DefaultPolicy {
    get {
      return this.j();
    }

    set {
      this.b(value);
    }
  }

  public string TSAName {
    get {
      return this.k();
    }

    set {
      this.c(value);
    }
  }

  public long Accuracy {
    get {
      return this.m();
    }

    set {
      this.a(value);
    }
  }

  public override sbx200t.lj cd() {
    return sbx200gv.pk.a;
  }

  public static void b(sbx200t.lj info) {
    sbx200cb.b(info);
  }

  public static void a(sbx200t.lj info) {
    sbx200cb.a(info);
  }

 /// <summary>
 /// Shared descriptor: ce and cf report and build sbx200gv, while cg and ch pass this instance to
 /// the static b and a.
 /// </summary>
 public class pk : sbx200cb.mu
  {
    public static readonly pk a;
    protected pk() {
    }

    static pk() {
      pk.a = new pk();
    }

    public override System.Type ce() {
      return typeof(sbx200gv);
    }

    public override object cf(object owner, object context) {
      return new sbx200gv(owner, context);
    }

    public override void cg() {
      sbx200gv.b(this);
    }

    public override void ch() {
      sbx200gv.a(this);
    }
  }
}
