/*
 * Connects an HTTP(S) server to a KMIP request handler. TElKMIPHTTPServerTransport owns a
 * TElSimpleHTTPSServer, hooks its request and certificate events in the constructor, and exposes
 * server and TLS settings as pass-through properties. For each POST or PUT, DoRequest creates a
 * TKMIPResponseData and hands the request stream and that object to OnRequestReceived. It then
 * waits until Submit marks the object completed and sends the buffered bytes with the submitted
 * content type. Other methods get 400, and an exception while handling is reported through OnError
 * and answered with 404.
 */
using System;
using System.IO;
using SBBaseClasses;

namespace SBKMIPServerTransports
{
    /// <summary>
    /// Carries one response from the request handler back to DoRequest. The handler fills it with
    /// Submit, and DoRequest polls Completed and then reads ResponseStream and ContentType.
    /// </summary>
    public class TKMIPResponseData : TSBDisposableBase
    {
        protected internal MemoryStream FResponseStream;
        /// <summary>
        /// Volatile so that DoRequest's polling loop sees a write made by Submit on another thread.
        /// </summary>
        protected internal volatile Boolean FCompleted;
        protected internal string FContentType;

        public TKMIPResponseData()
        {
            FResponseStream = new MemoryStream();
            FCompleted = false;
        }

        /// <summary>
        /// Frees the owned buffer and clears the field, so ResponseStream returns null from then
        /// on.
        /// </summary>
        public override void Destroy()
        {
            object Stream = FResponseStream;
            SBUtils.__Global.FreeAndNil(ref Stream);
            FResponseStream = null;
        }

        /// <summary>
        /// Empties the buffer and resets Completed so the object can take another Submit;
        /// ContentType keeps its last value.
        /// </summary>
        public void Clear()
        {
            FResponseStream.SetLength(0L);
            FCompleted = false;
        }

        /// <summary>
        /// The dump of the response happens before the copy, and only when a dumper is active and
        /// Response is not null.
        /// </summary>
        public void Submit(string AContentType, Stream Response)
        {
            SBDumper.TElDumper Dumper = SBDumper.__Global.Dumper;
            if ((Dumper != null) && (Dumper.Level != 0) && (Response != null))
            {
                Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, InternalObjectID, "KMIPServer", "SBKMIPServerTransports",
                                   "TKMIPResponseData", "Submit", "Response:");
                Dumper.WriteBinary(SBDumper.TSBDumperDetailLevel.ddlTrace, InternalObjectID, "KMIPServer", "SBKMIPServerTransports",
                                   "TKMIPResponseData", "Submit", Response);
            }
            // Completed is set after the copy, so a reader polling it from another thread sees
            // true only once the buffer is filled.
            FContentType = AContentType;
            // Copies Response from offset 0 for Response.Length bytes into the owned buffer.
            SBStreams.__Global.CopyStream(Response, FResponseStream, 0L, Response.Length, true);
            // Rewinds the buffer so StreamReadAll in DoRequest starts at the first byte.
            FResponseStream.Position = 0L;
            FCompleted = true;
        }

        public Boolean Completed
        {
            get { return FCompleted; }
        }

        public string ContentType
        {
            get { return FContentType; }
        }

        public MemoryStream ResponseStream
        {
            get { return FResponseStream; }
        }
    }

    /// <summary>
    /// Owns the HTTP(S) server and turns each accepted request into a call to OnRequestReceived.
    /// Its settings are forwarded to the server with no copy kept here, so reading a property
    /// always reflects the server's current value.
    /// </summary>
    public class TElKMIPHTTPServerTransport : TSBDisposableBase
    {
        /// <summary>
        /// Compared against the request's Method cast to int; only these two codes are passed on to
        /// the KMIP handler.
        /// </summary>
        private const int HTTP_METHOD_POST = 1;
        private const int HTTP_METHOD_PUT = 6;

        protected internal SBHTTPSServer.TElSimpleHTTPSServer FServer;
        /// <summary>
        /// Subscribers are stored here by the public event accessors and invoked by the Do methods
        /// below.
        /// </summary>
        protected internal SBX509.TSBCertificateValidateEvent FOnCertificateValidate;
        protected internal TSBKMIPErrorEvent FOnError;
        protected internal TSBRequestReceived FOnRequestReceived;

        /// <summary>
        /// Forwards the server's certificate check. With no subscriber, Validity and Reason stay as
        /// the server set them.
        /// </summary>
        protected internal void DoCertificateValidate(object Sender, SBX509.TElX509Certificate X509Certificate, ref SBX509.TSBCertificateValidity Validity, ref int Reason)
        {
            if (FOnCertificateValidate != null)
            {
                FOnCertificateValidate(Sender, X509Certificate, ref Validity, ref Reason);
            }
        }

        /// <summary>
        /// Runs on the server's request callback. The response object is created per request and
        /// freed in the finally block whether the handler succeeded or threw.
        /// </summary>
        protected internal void DoRequest(object Sender, long ConnectionId, SBHTTPSServer.TElHTTPServerRequestParams Request,
                                          SBHTTPSServer.TElHTTPServerResponseParams Response, ref Boolean Handled)
        {
            int Method = (int)Request.Method;
            if ((Method == HTTP_METHOD_POST) || (Method == HTTP_METHOD_PUT))
            {
                TKMIPResponseData ResponseData = new TKMIPResponseData();
                try
                {
                    try
                    {
                        // Set to 200 up front; the catch block replaces it with 404 if anything
                        // below fails.
                        Response.StatusCode = 200;
                        SBDumper.TElDumper Dumper = SBDumper.__Global.Dumper;
                        if ((Dumper != null) && (Dumper.Level != 0))
                        {
                            Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPServerTransports",
                                               "TKMIPHTTPServerTransportThread", "ProcessRequest", "Calling DoRequestReceived");
                        }
                        // If no OnRequestReceived handler is attached, nothing would ever submit,
                        // so the request is treated as a processing failure.
                        if (FOnRequestReceived == null)
                        {
                            throw new Exception("No request handler is attached");
                        }
                        // The handler gets the connection id, the server's request body stream for
                        // that connection and the response object. It may call Submit before
                        // returning or later from another thread.
                        DoRequestReceived(ConnectionId, FServer.GetRequestStream(ConnectionId), ResponseData);
                        // Busy-waits with no timeout until Submit sets Completed. Every handler
                        // path therefore has to end in Submit for the request to finish.
                        while (!ResponseData.Completed)
                        {
                        }
                        // Sends the whole buffered response, together with the content type given
                        // to Submit.
                        FServer.SetResponseBytes(ConnectionId, SBStreams.__Global.StreamReadAll(ResponseData.ResponseStream), ResponseData.ContentType);
                        // Handled is set only on the success path; the error and rejection paths
                        // leave it as the server passed it.
                        Handled = true;
                    }
                    catch (Exception E)
                    {
                        SBDumper.TElDumper Dumper = SBDumper.__Global.Dumper;
                        if ((Dumper != null) && (Dumper.Level != 0))
                        {
                            Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlError, InternalObjectID, "KMIPServer", "SBKMIPServerTransports",
                                               "TKMIPHTTPServerTransportThread", "ProcessRequest", "Error message: " + E.Message);
                        }
                        // The error is logged first and then reported through OnError. The client
                        // receives a 404 with an empty body rather than a partial response.
                        DoError(E.Message);
                        Response.StatusCode = 404;
                        Response.ContentLength = 0L;
                    }
                }
                finally
                {
                    object Data = ResponseData;
                    SBUtils.__Global.FreeAndNil(ref Data);
                    ResponseData = null;
                }
            }
            else
            {
                // Any method other than the two accepted ones gets 400 with an empty body, and no
                // handler is called.
                Response.StatusCode = 400;
                Response.ContentLength = 0L;
            }
        }

        /// <summary>
        /// Does nothing when no OnError subscriber is attached, so errors then only reach the
        /// dumper.
        /// </summary>
        protected internal void DoError(string Mes)
        {
            if (FOnError != null)
            {
                FOnError(Mes);
            }
        }

        /// <summary>
        /// Invokes every OnRequestReceived subscriber with the same response object. With several
        /// subscribers, each one could call Submit on it.
        /// </summary>
        protected internal void DoRequestReceived(long ConnectionId, Stream Request, TKMIPResponseData Response)
        {
            if (FOnRequestReceived != null)
            {
                FOnRequestReceived(ConnectionId, Request, Response);
            }
        }

        /// <summary>
        /// The Get/Set pairs from here on read or write the matching FServer setting directly.
        /// Nothing is cached, so a value written through the server object itself is seen here too.
        /// </summary>
        protected internal Boolean GetActive()
        {
            Boolean R = FServer.Active;
            return R;
        }

        protected internal Boolean GetAllowKeepAlive()
        {
            Boolean R = FServer.AllowKeepAlive;
            return R;
        }

        protected internal void SetAllowKeepAlive(Boolean Value)
        {
            FServer.AllowKeepAlive = Value;
        }

        protected internal string GetAuthRealm()
        {
            string R = FServer.AuthRealm;
            return R;
        }

        protected internal void SetAuthRealm(string Value)
        {
            FServer.AuthRealm = Value;
        }

        protected internal Boolean GetAuthBasic()
        {
            Boolean R = FServer.AuthBasic;
            return R;
        }

        protected internal void SetAuthBasic(Boolean Value)
        {
            FServer.AuthBasic = Value;
        }

        protected internal Boolean GetAuthDigest()
        {
            Boolean R = FServer.AuthDigest;
            return R;
        }

        protected internal void SetAuthDigest(Boolean Value)
        {
            FServer.AuthDigest = Value;
        }

        protected internal int GetAuthDigestExpire()
        {
            int R = FServer.AuthDigestExpire;
            return R;
        }

        protected internal void SetAuthDigestExpire(int Value)
        {
            FServer.AuthDigestExpire = Value;
        }

        protected internal Boolean GetCloseConnectionOnUnauthorizedData()
        {
            Boolean R = FServer.CloseConnectionOnUnauthorizedData;
            return R;
        }

        protected internal void SetCloseConnectionOnUnauthorizedData(Boolean Value)
        {
            FServer.CloseConnectionOnUnauthorizedData = Value;
        }

        protected internal Boolean GetSendForbiddenAuto()
        {
            Boolean R = FServer.SendForbiddenAuto;
            return R;
        }

        protected internal void SetSendForbiddenAuto(Boolean Value)
        {
            FServer.SendForbiddenAuto = Value;
        }

        protected internal Boolean GetAllowWebSockets()
        {
            Boolean R = FServer.AllowWebSockets;
            return R;
        }

        protected internal void SetAllowWebSockets(Boolean Value)
        {
            FServer.AllowWebSockets = Value;
        }

        protected internal Boolean GetAllowCustomRequests()
        {
            Boolean R = FServer.AllowCustomRequests;
            return R;
        }

        protected internal void SetAllowCustomRequests(Boolean Value)
        {
            FServer.AllowCustomRequests = Value;
        }

        protected internal Boolean GetAllowOptionsResponseWithoutAuth()
        {
            Boolean R = FServer.AllowOptionsResponseWithoutAuth;
            return R;
        }

        protected internal void SetAllowOptionsResponseWithoutAuth(Boolean Value)
        {
            FServer.AllowOptionsResponseWithoutAuth = Value;
        }

        protected internal Boolean GetUseChunkedTransfer()
        {
            Boolean R = FServer.UseChunkedTransfer;
            return R;
        }

        protected internal void SetUseChunkedTransfer(Boolean Value)
        {
            FServer.UseChunkedTransfer = Value;
        }

        protected internal Boolean GetUseCompression()
        {
            Boolean R = FServer.UseCompression;
            return R;
        }

        protected internal void SetUseCompression(Boolean Value)
        {
            FServer.UseCompression = Value;
        }

        protected internal int GetCompressionLevel()
        {
            int R = FServer.CompressionLevel;
            return R;
        }

        protected internal void SetCompressionLevel(int Value)
        {
            FServer.CompressionLevel = Value;
        }

        protected internal int GetIncomingSpeedLimit()
        {
            int R = FServer.IncomingSpeedLimit;
            return R;
        }

        protected internal void SetIncomingSpeedLimit(int Value)
        {
            FServer.IncomingSpeedLimit = Value;
        }

        protected internal int GetOutgoingSpeedLimit()
        {
            int R = FServer.OutgoingSpeedLimit;
            return R;
        }

        protected internal void SetOutgoingSpeedLimit(int Value)
        {
            FServer.OutgoingSpeedLimit = Value;
        }

        protected internal Boolean GetUseIPv6()
        {
            Boolean R = FServer.UseIPv6;
            return R;
        }

        protected internal void SetUseIPv6(Boolean Value)
        {
            FServer.UseIPv6 = Value;
        }

        /// <summary>
        /// DualStack lives under the server's SocketSettings rather than on the server itself.
        /// </summary>
        protected internal Boolean GetDualStack()
        {
            Boolean R = FServer.SocketSettings.DualStack;
            return R;
        }

        protected internal void SetDualStack(Boolean Value)
        {
            FServer.SocketSettings.DualStack = Value;
        }

        /// <summary>
        /// Timeout maps to the server's SocketTimeout.
        /// </summary>
        protected internal int GetTimeout()
        {
            int R = FServer.SocketTimeout;
            return R;
        }

        protected internal void SetTimeout(int Value)
        {
            FServer.SocketTimeout = Value;
        }

        /// <summary>
        /// SSLMode maps to the server's UseTLS flag.
        /// </summary>
        protected internal Boolean GetSSLMode()
        {
            Boolean R = FServer.UseTLS;
            return R;
        }

        protected internal void SetSSLMode(Boolean Value)
        {
            FServer.UseTLS = Value;
        }

        protected internal Boolean GetSSLClientAuthentication()
        {
            Boolean R = FServer.ClientAuthentication;
            return R;
        }

        protected internal void SetSSLClientAuthentication(Boolean Value)
        {
            FServer.ClientAuthentication = Value;
        }

        protected internal SBSSLServer.TSBAuthenticationLevel GetSSLAuthenticationLevel()
        {
            SBSSLServer.TSBAuthenticationLevel R = FServer.AuthenticationLevel;
            return R;
        }

        protected internal void SetSSLAuthenticationLevel(SBSSLServer.TSBAuthenticationLevel Value)
        {
            FServer.AuthenticationLevel = Value;
        }

        protected internal Boolean GetSSLForceCertificateChain()
        {
            Boolean R = FServer.ForceCertificateChain;
            return R;
        }

        protected internal void SetSSLForceCertificateChain(Boolean Value)
        {
            FServer.ForceCertificateChain = Value;
        }

        protected internal SBSessionPool.TElSessionPool GetSSLSessionPool()
        {
            SBSessionPool.TElSessionPool R = FServer.SessionPool;
            return R;
        }

        protected internal void SetSSLSessionPool(SBSessionPool.TElSessionPool Value)
        {
            FServer.SessionPool = Value;
        }

        protected internal SBCustomCertStorage.TElCustomCertStorage GetCertStorage()
        {
            SBCustomCertStorage.TElCustomCertStorage R = FServer.CertStorage;
            return R;
        }

        protected internal void SetCertStorage(SBCustomCertStorage.TElCustomCertStorage Value)
        {
            FServer.CertStorage = Value;
        }

        protected internal SBCustomCertStorage.TElCustomCertStorage GetClientCertStorage()
        {
            SBCustomCertStorage.TElCustomCertStorage R = FServer.ClientCertStorage;
            return R;
        }

        protected internal void SetClientCertStorage(SBCustomCertStorage.TElCustomCertStorage Value)
        {
            FServer.ClientCertStorage = Value;
        }

        protected internal short GetSSLVersions()
        {
            short R = FServer.Versions;
            return R;
        }

        protected internal void SetSSLVersions(short Value)
        {
            FServer.Versions = Value;
        }

        protected internal SBSSLCommon.TElServerSSLExtensions GetSSLExtensions()
        {
            SBSSLCommon.TElServerSSLExtensions R = FServer.Extensions;
            return R;
        }

        /// <summary>
        /// Cipher suites are switched on or off through the server's indexer, keyed by a short
        /// cipher suite code.
        /// </summary>
        protected internal Boolean GetSSLCipherSuite(short Index)
        {
            Boolean R = FServer[Index];
            return R;
        }

        protected internal void SetSSLCipherSuite(short Index, Boolean Value)
        {
            FServer[Index] = Value;
        }

        /// <summary>
        /// Priority and compression accessors use the server's get_/set_ indexed methods with the
        /// same short index.
        /// </summary>
        protected internal int GetSSLCipherSuitePriority(short Index)
        {
            int R = FServer.get_CipherSuitePriorities(Index);
            return R;
        }

        protected internal void SetSSLCipherSuitePriority(short Index, int Value)
        {
            FServer.set_CipherSuitePriorities(Index, Value);
        }

        protected internal Boolean GetSSLCompressionAlgorithm(short Index)
        {
            Boolean R = FServer.get_CompressionAlgorithms(Index);
            return R;
        }

        protected internal void SetSSLCompressionAlgorithm(short Index, Boolean Value)
        {
            FServer.set_CompressionAlgorithms(Index, Value);
        }

        /// <summary>
        /// EC curves take an int index, unlike the short index used for cipher suites and
        /// compression.
        /// </summary>
        protected internal Boolean GetECCurves(int Index)
        {
            Boolean R = FServer.get_ECCurves(Index);
            return R;
        }

        protected internal void SetECCurves(int Index, Boolean Value)
        {
            FServer.set_ECCurves(Index, Value);
        }

        protected internal short GetSSLOptions()
        {
            short R = FServer.Options;
            return R;
        }

        protected internal void SetSSLOptions(short Value)
        {
            FServer.Options = Value;
        }

        protected internal SBSSLCommon.TSBRenegotiationAttackPreventionMode GetRenegotiationAttackPreventionMode()
        {
            SBSSLCommon.TSBRenegotiationAttackPreventionMode R = FServer.RenegotiationAttackPreventionMode;
            return R;
        }

        protected internal void SetRenegotiationAttackPreventionMode(SBSSLCommon.TSBRenegotiationAttackPreventionMode Value)
        {
            FServer.RenegotiationAttackPreventionMode = Value;
        }

        /// <summary>
        /// Subscribes DoCertificateValidate and DoRequest to the server once. User handlers added
        /// later go into the F fields, so they take effect without re-subscribing.
        /// </summary>
        public TElKMIPHTTPServerTransport() : base()
        {
            FServer = new SBHTTPSServer.TElSimpleHTTPSServer();
            FServer.OnCertificateValidate += new SBX509.TSBCertificateValidateEvent(DoCertificateValidate);
            FServer.OnRequest += new SBHTTPSServer.TSBSimpleHTTPSServerRequestEvent(DoRequest);
        }

        /// <summary>
        /// Frees the owned server and clears the field.
        /// </summary>
        public override void Destroy()
        {
            object Server = FServer;
            SBUtils.__Global.FreeAndNil(ref Server);
            FServer = null;
        }

        /// <summary>
        /// The port is set before Active, so the server starts listening on ListenPort.
        /// </summary>
        public void Start(int ListenPort)
        {
            FServer.Port = ListenPort;
            FServer.Active = true;
        }

        public void Stop()
        {
            FServer.Active = false;
        }

        /// <summary>
        /// Passes the predefined TLS configuration straight to the server's Configure.
        /// </summary>
        public void ConfigureTLS(SBSSLCommon.TSBSSLPredefinedConfiguration Configuration)
        {
            FServer.Configure(Configuration);
        }

        /// <summary>
        /// Read-only; Active changes only through Start and Stop.
        /// </summary>
        public Boolean Active
        {
            get { return GetActive(); }
        }

        /// <summary>
        /// The public properties below each wrap one Get/Set method above.
        /// </summary>
        public Boolean AllowKeepAlive
        {
            get { return GetAllowKeepAlive(); }
            set { SetAllowKeepAlive(value); }
        }

        public string AuthRealm
        {
            get { return GetAuthRealm(); }
            set { SetAuthRealm(value); }
        }

        public Boolean AuthBasic
        {
            get { return GetAuthBasic(); }
            set { SetAuthBasic(value); }
        }

        public Boolean AuthDigest
        {
            get { return GetAuthDigest(); }
            set { SetAuthDigest(value); }
        }

        public int AuthDigestExpire
        {
            get { return GetAuthDigestExpire(); }
            set { SetAuthDigestExpire(value); }
        }

        public Boolean CloseConnectionOnUnauthorizedData
        {
            get { return GetCloseConnectionOnUnauthorizedData(); }
            set { SetCloseConnectionOnUnauthorizedData(value); }
        }

        public Boolean SendForbiddenAuto
        {
            get { return GetSendForbiddenAuto(); }
            set { SetSendForbiddenAuto(value); }
        }

        public Boolean AllowWebSockets
        {
            get { return GetAllowWebSockets(); }
            set { SetAllowWebSockets(value); }
        }

        public Boolean AllowCustomRequests
        {
            get { return GetAllowCustomRequests(); }
            set { SetAllowCustomRequests(value); }
        }

        public Boolean AllowOptionsResponseWithoutAuth
        {
            get { return GetAllowOptionsResponseWithoutAuth(); }
            set { SetAllowOptionsResponseWithoutAuth(value); }
        }

        public Boolean UseChunkedTransfer
        {
            get { return GetUseChunkedTransfer(); }
            set { SetUseChunkedTransfer(value); }
        }

        public Boolean UseCompression
        {
            get { return GetUseCompression(); }
            set { SetUseCompression(value); }
        }

        public int CompressionLevel
        {
            get { return GetCompressionLevel(); }
            set { SetCompressionLevel(value); }
        }

        public int IncomingSpeedLimit
        {
            get { return GetIncomingSpeedLimit(); }
            set { SetIncomingSpeedLimit(value); }
        }

        public int OutgoingSpeedLimit
        {
            get { return GetOutgoingSpeedLimit(); }
            set { SetOutgoingSpeedLimit(value); }
        }

        public Boolean UseIPv6
        {
            get { return GetUseIPv6(); }
            set { SetUseIPv6(value); }
        }

        public Boolean DualStack
        {
            get { return GetDualStack(); }
            set { SetDualStack(value); }
        }

        public int Timeout
        {
            get { return GetTimeout(); }
            set { SetTimeout(value); }
        }

        public Boolean SSLMode
        {
            get { return GetSSLMode(); }
            set { SetSSLMode(value); }
        }

        public Boolean SSLClientAuthentication
        {
            get { return GetSSLClientAuthentication(); }
            set { SetSSLClientAuthentication(value); }
        }

        public SBSSLServer.TSBAuthenticationLevel SSLAuthenticationLevel
        {
            get { return GetSSLAuthenticationLevel(); }
            set { SetSSLAuthenticationLevel(value); }
        }

        public Boolean SSLForceCertificateChain
        {
            get { return GetSSLForceCertificateChain(); }
            set { SetSSLForceCertificateChain(value); }
        }

        public SBSessionPool.TElSessionPool SSLSessionPool
        {
            get { return GetSSLSessionPool(); }
            set { SetSSLSessionPool(value); }
        }

        public SBCustomCertStorage.TElCustomCertStorage CertStorage
        {
            get { return GetCertStorage(); }
            set { SetCertStorage(value); }
        }

        public SBCustomCertStorage.TElCustomCertStorage ClientCertStorage
        {
            get { return GetClientCertStorage(); }
            set { SetClientCertStorage(value); }
        }

        public short SSLVersions
        {
            get { return GetSSLVersions(); }
            set { SetSSLVersions(value); }
        }

        /// <summary>
        /// Has no setter; the extensions object is read from the server on each access.
        /// </summary>
        public SBSSLCommon.TElServerSSLExtensions SSLExtensions
        {
            get { return GetSSLExtensions(); }
        }

        public short SSLOptions
        {
            get { return GetSSLOptions(); }
            set { SetSSLOptions(value); }
        }

        public SBSSLCommon.TSBRenegotiationAttackPreventionMode RenegotiationAttackPreventionMode
        {
            get { return GetRenegotiationAttackPreventionMode(); }
            set { SetRenegotiationAttackPreventionMode(value); }
        }

        /// <summary>
        /// IndexerName exposes this indexer as SSLCipherSuites to other .NET languages. Reads and
        /// writes go to the server's cipher-suite indexer.
        /// </summary>
        [System.Runtime.CompilerServices.IndexerName("SSLCipherSuites")]
        public Boolean this[short Index]
        {
            get { return GetSSLCipherSuite(Index); }
            set { SetSSLCipherSuite(Index, value); }
        }

        /// <summary>
        /// Plain get_/set_ methods stand in for indexed properties, which C# does not allow beyond
        /// the single indexer.
        /// </summary>
        public int get_SSLCipherSuitePriorities(short Index)
        {
            return GetSSLCipherSuitePriority(Index);
        }

        public void set_SSLCipherSuitePriorities(short Index, int value)
        {
            SetSSLCipherSuitePriority(Index, value);
        }

        public Boolean get_SSLCompressionAlgorithms(short Index)
        {
            return GetSSLCompressionAlgorithm(Index);
        }

        public void set_SSLCompressionAlgorithms(short Index, Boolean value)
        {
            SetSSLCompressionAlgorithm(Index, value);
        }

        public Boolean get_ECCurves(int Index)
        {
            return GetECCurves(Index);
        }

        public void set_ECCurves(int Index, Boolean value)
        {
            SetECCurves(Index, value);
        }

        /// <summary>
        /// The event accessors combine or remove delegates in the backing fields, and the Do
        /// methods above invoke those fields.
        /// </summary>
        public event SBX509.TSBCertificateValidateEvent OnCertificateValidate
        {
            add { FOnCertificateValidate += value; }
            remove { FOnCertificateValidate -= value; }
        }

        public event TSBKMIPErrorEvent OnError
        {
            add { FOnError += value; }
            remove { FOnError -= value; }
        }

        /// <summary>
        /// DoRequest throws when this field is empty, so every POST or PUT would get 404 until a
        /// handler is added.
        /// </summary>
        public event TSBRequestReceived OnRequestReceived
        {
            add { FOnRequestReceived += value; }
            remove { FOnRequestReceived -= value; }
        }
    }
}
