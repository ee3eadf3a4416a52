/*
 * Runs a KMIP key-management server over an HTTP transport, turning each received request stream
 * into an encoded response. The transport calls DoRequestReceived. That method decodes the bytes
 * with the current encoder, loads a request message, hands it to a new TElKMIPBuiltInServer set up
 * from the values stored by InitServer, and encodes the response back through the same encoder
 * selection. Callbacks raised by that built-in server pass through the Do* wrappers to this
 * component's own events. InitServer must set a file name before Start will listen. Almost every
 * network and TLS setting is read and written straight through to the transport.
 */
using System;
using System.Text;
using System.IO;
using System.Runtime.CompilerServices;
using SBBaseClasses;
using SBDumper;
using SBSessionPool;
using SBUtils;
using SBStrUtils;
using SBConstants;
using SBSSLCommon;
using SBSSLServer;
using SBSocket;
using SBCustomCertStorage;
using SBWinCertStorage;
using SBX509;
using SBX509Ex;
using SBXMLUtils;
using SBTypes;
using SBKMIPConstants;
using SBKMIPCommon;
using SBKMIPEncodingCommon;
using SBKMIPMessage;
using SBKMIPMessageEncoding;
using SBKMIPServerTransports;
using SBKMIPTransports;
using SBKMIPBuiltInServer;
using SBPublicKeyCrypto;
using SBPKCS10;

namespace SBKMIPSimpleServer
{
    /// <exclude/>
    public class TElKMIPSimpleServer : TSBComponentBase
    {
        /// <summary>
        /// Owned HTTP transport. It is created in the constructor, stopped and freed in Destroy,
        /// and read or written by nearly every pass-through property below.
        /// </summary>
        protected TElKMIPHTTPServerTransport FTransport;
        /// <summary>
        /// Fallback TTLV encoder owned by this component, used whenever no Encoder has been
        /// assigned.
        /// </summary>
        protected TElKMIPEncoder FDefaultEncoder;
        /// <summary>
        /// Caller-assigned encoder. When it is null, CurrentEncoder falls back to FDefaultEncoder.
        /// </summary>
        protected TElKMIPEncoder FEncoder;
        /// <summary>
        /// Private clone of the certificate given to CACertificate, or null. It is handed by
        /// reference to each per-request built-in server.
        /// </summary>
        protected TElX509CertificateEx FCACertificate;
        /// <summary>
        /// Set by InitServer and given to every built-in server. Start refuses to run while it
        /// still holds the empty string the constructor puts in it.
        /// </summary>
        protected String FFileName;
        /// <summary>
        /// Protocol version pair stored by InitServer and passed unchanged to each built-in server.
        /// </summary>
        protected int FMajorProtocolVersion;
        protected int FMinorProtocolVersion;
        /// <summary>
        /// Nonce reference stored by InitServer without copying, passed to every built-in server,
        /// and possibly null.
        /// </summary>
        protected TElKMIPNonce FNonce;

        /// <summary>
        /// Multicast handler lists behind the public events. The Do* methods below invoke them when
        /// the built-in server or the transport raises the matching callback.
        /// </summary>
        protected TSBKMIPErrorEvent FOnError;
        protected TSBKMIPBuiltInAuthenticationValidateEvent FOnAuthenticationValidate;
        protected TSBKMIPBuiltInRequestEvent FOnRequest;
        protected TSBKMIPBuiltInDestroyActionEvent FOnDestroyAction;
        protected TSBKMIPBuiltInBeforeGenerateKeyEvent FOnBeforeGenerateKey;
        protected TSBKMIPBuiltInBeforeGenerateCertificateEvent FOnBeforeGenerateCertificate;
        protected TSBKMIPBuiltInAfterGenerateKeyEvent FOnAfterGenerateKey;
        protected TSBKMIPBuiltInAfterGenerateCertificateEvent FOnAfterGenerateCertificate;

        /// <summary>
        /// Picks the encoder for one step of a request: the assigned Encoder if there is one,
        /// otherwise the default TTLV encoder. DoRequestReceived calls it separately for decoding,
        /// encoding and the content type, so all three agree only while Encoder is not changed
        /// during a request.
        /// </summary>
        protected TElKMIPEncoder CurrentEncoder()
        {
            if (FEncoder == null)
                return FDefaultEncoder;
            else
                return FEncoder;
        }
        /// <summary>
        /// Relays the built-in server's authentication check to OnAuthenticationValidate. Validate
        /// is passed by ref, so each handler sees the value left by the one before it, and the
        /// final value goes back to the built-in server. The log line is written after the handlers
        /// run, so it records that final value.
        /// </summary>
        protected void DoAuthenticationValidate(Object Sender, long ConnectionId, TElKMIPCredentialList Authentications, ref bool Validate)
        {
            TElKMIPSimpleServer self = this;
            if (FOnAuthenticationValidate != null)
                FOnAuthenticationValidate(Sender, ConnectionId, Authentications, ref Validate);
            if ((SBDumper.__Global.Dumper != null) && (int)SBDumper.__Global.Dumper.Level != (int)TSBDumperDetailLevel.ddlNone)
                SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, self.InternalObjectID, "KMIPServer", "SBKMIPSimpleServer", "TElKMIPSimpleServer", "DoAuthenticationValidate", "Validate: " + SBUtils.__Global.SBBoolToStr(Validate));
        }
        /// <summary>
        /// Relays each operation to OnRequest, where a handler can set Reject by ref and that value
        /// goes back to the built-in server. With no handler attached, Reject keeps whatever value
        /// the caller passed in.
        /// </summary>
        protected void DoRequest(Object Sender, long ConnectionId, int Operation, TElKMIPCredentialList Authentications, ref bool Reject)
        {
            if (FOnRequest != null)
                FOnRequest(Sender, ConnectionId, Operation, Authentications, ref Reject);
        }
        /// <summary>
        /// Relays destroy handling to OnDestroyAction, letting handlers change Remove by ref for
        /// the given object identifier, type and state.
        /// </summary>
        protected void DoDestroyAction(Object Sender, long ConnectionId, String UniqueIdentifier, int ObjectType, int ObjectState, ref bool Remove)
        {
            if (FOnDestroyAction != null)
                FOnDestroyAction(Sender, ConnectionId, UniqueIdentifier, ObjectType, ObjectState, ref Remove);
        }
        /// <summary>
        /// Called both by the transport's OnError and by DoRequestReceived on a decode failure. It
        /// does nothing when no OnError handler is attached.
        /// </summary>
        protected void DoError(String Mes)
        {
            if (FOnError != null)
                FOnError(Mes);
        }

        /// <summary>
        /// Handles one HTTP request from the transport and submits the encoded answer through
        /// Response. The steps run in a fixed order: decode the stream into a node, load the
        /// request message, process it with a new built-in server, save the response to a node,
        /// encode it and submit it. Only decode and load failures are caught here. An exception
        /// from Process, encoding or Submit propagates to the transport after the finally blocks
        /// have freed every object.
        /// </summary>
        protected void DoRequestReceived(long ConnectionId, Stream Request, TKMIPResponseData Response)
        {
            TElKMIPSimpleServer self = this;
            // The raw request is traced only when a dumper is present, its level is not ddlNone
            // and the stream is not null.
            if (SBDumper.__Global.Dumper != null && (int)SBDumper.__Global.Dumper.Level != (int)TSBDumperDetailLevel.ddlNone && Request != null)
            {
                SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlTrace, self.InternalObjectID, "KMIPServer", "SBKMIPSimpleServer", "TElKMIPSimpleServer", "DoRequestReceived", "Received request:");              
                SBDumper.__Global.Dumper.WriteBinary(TSBDumperDetailLevel.ddlTrace, self.InternalObjectID, "KMIPServer", "SBKMIPSimpleServer", "TElKMIPSimpleServer", "DoRequestReceived", Request);
            }
            TElKMIPRequestMessage reqMessage = new TElKMIPRequestMessage();
            try
            {             
                TElKMIPNode decodeMsg = new TElKMIPNode();
                try
                {
                    // A bad request does not abort the call. The error is logged along with the
                    // partly decoded node and reported through OnError. LoadResult is then set to
                    // 5 on the request message, which still goes on to Process.
                    try
                    {
                        // Decode fills decodeMsg from the request stream, and LoadFromNode then
                        // builds the typed request message from that node.
                        CurrentEncoder().Decode(Request, decodeMsg);
                        reqMessage.LoadFromNode(decodeMsg, true);
                    }
                    catch (Exception ex)
                    {
                        if ((SBDumper.__Global.Dumper != null) && (int)SBDumper.__Global.Dumper.Level != (int)TSBDumperDetailLevel.ddlNone)
                        {
                            SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlError, self.InternalObjectID, "KMIPServer", "SBKMIPSimpleServer", "TElKMIPSimpleServer", "DoRequestReceived", ex.Message);
                            SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlError, self.InternalObjectID, "KMIPServer", "SBKMIPSimpleServer", "TElKMIPSimpleServer", "DoRequestReceived", "Node with an error:");
                            SBKMIPEncodingCommon.__Global.DumperKMIPNode(TSBDumperDetailLevel.ddlError, self.InternalObjectID, "KMIPServer", "SBKMIPSimpleServer", "TElKMIPSimpleServer", "DoRequestReceived", decodeMsg);
                        }                        
                        self.DoError(ex.Message);
                        reqMessage.LoadResult = 5;
                    }
                }
                finally
                {
                    // The node is freed as soon as loading is over, before processing starts. The
                    // pattern used throughout (assign to Object, call FreeAndNil, cast back) frees
                    // the object and leaves the variable null.
                    Object tempObject0 = (Object)decodeMsg;
                    SBUtils.__Global.FreeAndNil(ref tempObject0);
                    decodeMsg = (TElKMIPNode)tempObject0;
                }
         

                // A fresh built-in server is created for every request. Changes made by InitServer
                // or to CACertificate therefore take effect from the next request on, and no
                // server object carries over between requests.
                TElKMIPBuiltInServer server = new TElKMIPBuiltInServer(null);
                try
                {
                    // The per-request server receives the connection id from the transport, plus
                    // the file name, version pair and nonce stored by InitServer.
                    server.InitServer(ConnectionId, FFileName, FMajorProtocolVersion, FMinorProtocolVersion, FNonce);
                    server.CACertificate = FCACertificate;
                    // The handlers bound here are this component's Do* methods, not the user's
                    // delegates. Those methods read the handler fields at call time, so handlers
                    // attached to this component later still receive the next callback.
                    server.OnAuthenticationValidate += new TSBKMIPBuiltInAuthenticationValidateEvent(DoAuthenticationValidate);
                    server.OnRequest += new TSBKMIPBuiltInRequestEvent(DoRequest);
                    server.OnDestroyAction += new TSBKMIPBuiltInDestroyActionEvent(DoDestroyAction);
                    server.OnBeforeGenerateKey += new TSBKMIPBuiltInBeforeGenerateKeyEvent(DoBeforeGenerateKey);
                    server.OnBeforeGenerateCertificate += new TSBKMIPBuiltInBeforeGenerateCertificateEvent(DoBeforeGenerateCertificate);
                    server.OnAfterGenerateKey += new TSBKMIPBuiltInAfterGenerateKeyEvent(DoAfterGenerateKey);
                    server.OnAfterGenerateCertificate += new TSBKMIPBuiltInAfterGenerateCertificateEvent(DoAfterGenerateCertificate);

                    TElKMIPResponseMessage respMessage = new TElKMIPResponseMessage();
                    try
                    {

                        if ((SBDumper.__Global.Dumper != null) && (int)SBDumper.__Global.Dumper.Level != (int)TSBDumperDetailLevel.ddlNone)
                            SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, self.InternalObjectID, "KMIPServer", "SBKMIPSimpleServer", "TElKMIPSimpleServer", "DoRequestReceived", "Process request");
                        // respMessage is passed by ref, so Process may replace it. The finally
                        // below frees whatever object the variable refers to afterwards.
                        server.Process(reqMessage, ref respMessage);

                        TElKMIPNode encodeMsg = new TElKMIPNode();
                        MemoryStream outputStream = new MemoryStream();
                        try
                        {
                            respMessage.SaveToNode(encodeMsg);
                            CurrentEncoder().Encode(encodeMsg, outputStream);                                                     
                            // The response is traced after Encode has filled outputStream, so the
                            // dump shows the bytes about to be submitted.
                            if (SBDumper.__Global.Dumper != null && (int)SBDumper.__Global.Dumper.Level != (int)TSBDumperDetailLevel.ddlNone && outputStream != null)
                            {
                                SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlTrace, self.InternalObjectID, "KMIPServer", "SBKMIPSimpleServer", "TElKMIPSimpleServer", "DoRequestReceived", "Response:");                                    
                                SBDumper.__Global.Dumper.WriteBinary(TSBDumperDetailLevel.ddlTrace, self.InternalObjectID, "KMIPServer", "SBKMIPSimpleServer", "TElKMIPSimpleServer", "DoRequestReceived", outputStream);
                            }
                            // outputStream is freed in the finally right after this call, so
                            // Submit must take the data before it returns. The content type comes
                            // from the same encoder selection that encoded the body.
                            Response.Submit(CurrentEncoder().ContentType, outputStream);
                        }
                        finally
                        {
                            // Objects are freed innermost first: the encode node and output
                            // stream, then the response message, the built-in server and last the
                            // request message. Each is freed even when an earlier step threw.
                            Object tempObject1 = (Object)encodeMsg;
                            SBUtils.__Global.FreeAndNil(ref tempObject1);
                            encodeMsg = (TElKMIPNode)tempObject1;
                            Object tempObject2 = (Object)outputStream;
                            SBUtils.__Global.FreeAndNil(ref tempObject2);
                            outputStream = (MemoryStream)tempObject2;
                        }                         
                    }
                    finally
                    {
                        Object tempObject4 = (Object)respMessage;
                        SBUtils.__Global.FreeAndNil(ref tempObject4);
                        respMessage = (TElKMIPResponseMessage)tempObject4;
                    }
                }
                finally
                {
                    Object tempObject5 = (Object)server;
                    SBUtils.__Global.FreeAndNil(ref tempObject5);
                    server = (TElKMIPBuiltInServer)tempObject5;
                }
            }
            finally
            {
                Object tempObject6 = (Object)reqMessage;
                SBUtils.__Global.FreeAndNil(ref tempObject6);
                reqMessage = (TElKMIPRequestMessage)tempObject6;
            }
        }

        /// <summary>
        /// Relays the pre-generation hook. Handlers may change the algorithm, key length and
        /// default curve by ref before the built-in server generates the key.
        /// </summary>
        protected void DoBeforeGenerateKey(Object Sender, long ConnectionId, ref int KeyAlgorithm, ref int KeyLength, ref int DefaultECCurve)
        {
            if (FOnBeforeGenerateKey != null)
                FOnBeforeGenerateKey(Sender, ConnectionId, ref KeyAlgorithm, ref KeyLength, ref DefaultECCurve);
        }

        /// <summary>
        /// Passes the certificate and certificate request to OnBeforeGenerateCertificate before the
        /// built-in server generates the certificate.
        /// </summary>
        protected void DoBeforeGenerateCertificate(Object Sender, long ConnectionId, TElX509CertificateEx Cert, TElCertificateRequest CertificateRequest)
        {
            if (FOnBeforeGenerateCertificate != null)
                FOnBeforeGenerateCertificate(Sender, ConnectionId, Cert, CertificateRequest);
        }

        /// <summary>
        /// Passes the identifier and key material of a newly generated key to OnAfterGenerateKey.
        /// </summary>
        protected void DoAfterGenerateKey(Object Sender, long ConnectionId, String UniqueIdentifier, TElPublicKeyMaterial Key)
        {
            if (FOnAfterGenerateKey != null)
                FOnAfterGenerateKey(Sender, ConnectionId, UniqueIdentifier, Key);
        }

        /// <summary>
        /// Passes the identifier and certificate of a newly generated certificate to
        /// OnAfterGenerateCertificate.
        /// </summary>
        protected void DoAfterGenerateCertificate(Object Sender, long ConnectionId, String UniqueIdentifier, TElX509Certificate Cert)
        {
            if (FOnAfterGenerateCertificate != null)
                FOnAfterGenerateCertificate(Sender, ConnectionId, UniqueIdentifier, Cert);
        }

        /// <summary>
        /// This accessor reads straight from FTransport and keeps no copy, so the value is always
        /// the transport's current one. Every SSL and network accessor down to the end of this
        /// group behaves the same way, except the CA certificate setter.
        /// </summary>
        protected bool GetActive()
        {
            bool Result = FTransport.Active;
            return Result;
        }

        protected bool GetAuthBasic()
        {
            bool Result = FTransport.AuthBasic;
            return Result;
        }

        protected void SetAuthBasic(bool Value)
        {
            FTransport.AuthBasic = Value;
        }

        protected bool GetAuthDigest()
        {
            bool Result = FTransport.AuthDigest;
            return Result;
        }

        protected void SetAuthDigest(bool Value)
        {
            FTransport.AuthDigest = Value;
        }

        protected bool GetUseChunkedTransfer()
        {
            bool Result = FTransport.UseChunkedTransfer;
            return Result;
        }

        protected void SetUseChunkedTransfer(bool Value)
        {
            FTransport.UseChunkedTransfer = Value;
        }

        protected bool GetUseCompression()
        {
            bool Result = FTransport.UseCompression;
            return Result;
        }

        protected void SetUseCompression(bool Value)
        {
            FTransport.UseCompression = Value;
        }

        /// <summary>
        /// Stores a clone rather than the caller's object, so the caller keeps ownership of what it
        /// passed. The identity check matters: assigning the getter's own result back would
        /// otherwise free FCACertificate and then clone from the freed object. Passing null frees
        /// the current clone and leaves the field null.
        /// </summary>
        protected void SetCACertificate(TElX509CertificateEx Value)
        {
            if (FCACertificate == Value)
                return;
            Object tempObject0 = (Object)FCACertificate;
            SBUtils.__Global.FreeAndNil(ref tempObject0);
            FCACertificate = (TElX509CertificateEx)tempObject0;
            if (Value == null)
                return;
            // The clone goes into a new certificate created here, which this component owns and
            // frees in Destroy or on the next assignment.
            FCACertificate = new TElX509CertificateEx(null);
            Value.Clone(FCACertificate, true);
        }

        protected int GetIncomingSpeedLimit()
        {
            int Result = FTransport.IncomingSpeedLimit;
            return Result;
        }

        protected void SetIncomingSpeedLimit(int Value)
        {
            FTransport.IncomingSpeedLimit = Value;
        }

        protected int GetOutgoingSpeedLimit()
        {
            int Result = FTransport.OutgoingSpeedLimit;
            return Result;
        }

        protected void SetOutgoingSpeedLimit(int Value)
        {
            FTransport.OutgoingSpeedLimit = Value;
        }

        protected bool GetUseIPv6()
        {
            bool Result = FTransport.UseIPv6;
            return Result;
        }

        protected void SetUseIPv6(bool Value)
        {
            FTransport.UseIPv6 = Value;
        }
       
        protected bool GetDualStack()
        {
            bool Result = FTransport.DualStack;
            return Result;
        }

        protected void SetDualStack(bool Value)
        {
            FTransport.DualStack = Value;
        }

        protected int GetTimeout()
        {
            int Result = FTransport.Timeout;
            return Result;
        }

        protected void SetTimeout(int Value)
        {
            FTransport.Timeout = Value;
        }

        protected bool GetSSLMode()
        {
            bool Result = FTransport.SSLMode;
            return Result;
        }

        protected void SetSSLMode(bool Value)
        {
            FTransport.SSLMode = Value;
        }

        protected bool GetSSLClientAuthentication()
        {
            bool Result = FTransport.SSLClientAuthentication;
            return Result;
        }

        protected void SetSSLClientAuthentication(bool Value)
        {
            FTransport.SSLClientAuthentication = Value;
        }

        protected TSBAuthenticationLevel GetSSLAuthenticationLevel()
        {
            TSBAuthenticationLevel Result = FTransport.SSLAuthenticationLevel;
            return Result;
        }

        protected void SetSSLAuthenticationLevel(TSBAuthenticationLevel Value)
        {
            FTransport.SSLAuthenticationLevel = Value;
        }

        protected bool GetSSLForceCertificateChain()
        {
            bool Result = FTransport.SSLForceCertificateChain;
            return Result;
        }

        protected void SetSSLForceCertificateChain(bool Value)
        {
            FTransport.SSLForceCertificateChain = Value;
        }

        protected TElSessionPool GetSSLSessionPool()
        {
            TElSessionPool Result = FTransport.SSLSessionPool;
            return Result;
        }

        protected void SetSSLSessionPool(TElSessionPool Value)
        {
            FTransport.SSLSessionPool = Value;
        }

        protected TElCustomCertStorage GetCertStorage()
        {
            TElCustomCertStorage Result = FTransport.CertStorage;
            return Result;
        }

        protected void SetCertStorage(TElCustomCertStorage Value)
        {
            FTransport.CertStorage = Value;
        }

        protected TElCustomCertStorage GetClientCertStorage()
        {
            TElCustomCertStorage Result = FTransport.ClientCertStorage;
            return Result;
        }

        protected void SetClientCertStorage(TElCustomCertStorage Value)
        {
            FTransport.ClientCertStorage = Value;
        }

        protected short GetSSLVersions()
        {
            short Result = FTransport.SSLVersions;
            return Result;
        }

        protected void SetSSLVersions(short Value)
        {
            FTransport.SSLVersions = Value;
        }

        protected TElServerSSLExtensions GetSSLExtensions()
        {
            TElServerSSLExtensions Result = FTransport.SSLExtensions;
            return Result;
        }

        /// <summary>
        /// Cipher suite flags are looked up by suite index through the transport's indexer. This
        /// class exposes the same lookup through its own SSLCipherSuites indexer.
        /// </summary>
        protected bool GetSSLCipherSuite(short Index)
        {
            bool Result = FTransport[Index];
            return Result;
        }

        protected void SetSSLCipherSuite(short Index, bool Value)
        {
            FTransport[Index] = Value;
        }

        protected int GetSSLCipherSuitePriority(short Index)
        {
            int Result = FTransport.get_SSLCipherSuitePriorities(Index);
            return Result;
        }

        protected void SetSSLCipherSuitePriority(short Index, int Value)
        {
            FTransport.set_SSLCipherSuitePriorities(Index, Value);
        }

        protected bool GetSSLCompressionAlgorithm(short Index)
        {
            bool Result = FTransport.get_SSLCompressionAlgorithms(Index);
            return Result;
        }

        protected void SetSSLCompressionAlgorithm(short Index, bool Value)
        {
            FTransport.set_SSLCompressionAlgorithms(Index, Value);
        }

        protected bool GetECCurves(int Index)
        {
            bool Result = FTransport.get_ECCurves(Index);
            return Result;
        }

        protected void SetECCurves(int Index, bool Value)
        {
            FTransport.set_ECCurves(Index, Value);
        }

        protected short GetSSLOptions()
        {
            short Result = FTransport.SSLOptions;
            return Result;
        }

        protected void SetSSLOptions(short Value)
        {
            FTransport.SSLOptions = Value;
        }

        protected TSBRenegotiationAttackPreventionMode GetRenegotiationAttackPreventionMode()
        {
            TSBRenegotiationAttackPreventionMode Result = FTransport.RenegotiationAttackPreventionMode;
            return Result;
        }

        protected void SetRenegotiationAttackPreventionMode(TSBRenegotiationAttackPreventionMode Value)
        {
            FTransport.RenegotiationAttackPreventionMode = Value;
        }

        /// <summary>
        /// Wires transport errors to DoError and incoming requests to DoRequestReceived. Until
        /// InitServer runs, the file name is empty, the nonce and CA certificate are null, and
        /// requests use the default TTLV encoder.
        /// </summary>
        public TElKMIPSimpleServer(TSBComponentBase AOwner)
            : base()
        {
            FFileName = "";
            FNonce = null;
            FDefaultEncoder = new TElKMIPTTLVEncoder();
            FEncoder = null;
            FCACertificate = null;
            FTransport = new TElKMIPHTTPServerTransport();
            FTransport.OnError += new TSBKMIPErrorEvent(DoError);
            FTransport.OnRequestReceived += new TSBRequestReceived(DoRequestReceived);           
        }
        /// <summary>
        /// Parameterless form that forwards a null owner.
        /// </summary>
        public TElKMIPSimpleServer(): this(null)
        {
        }

        /// <summary>
        /// The user-set Encoder is not freed here, because the caller owns it. Only the transport,
        /// the default encoder and the cloned CA certificate belong to this component.
        /// </summary>
        public override void Destroy()
        {
            // The transport is stopped first when it is active, so no request reaches
            // DoRequestReceived while the objects it uses are being freed.
            if (FTransport != null)
            {
                if (FTransport.Active)
                    FTransport.Stop();
                Object tempObject2 = (Object)FTransport;
                SBUtils.__Global.FreeAndNil(ref tempObject2);
                FTransport = (TElKMIPHTTPServerTransport)tempObject2;
            }
            // FCACertificate is the clone made by SetCACertificate, so freeing it leaves the
            // certificate the caller assigned untouched.
            Object tempObject0 = (Object)FCACertificate;
            SBUtils.__Global.FreeAndNil(ref tempObject0);
            FCACertificate = (TElX509CertificateEx)tempObject0;
            Object tempObject1 = (Object)FDefaultEncoder;
            SBUtils.__Global.FreeAndNil(ref tempObject1);
            FDefaultEncoder = (TElKMIPEncoder)tempObject1;
            base.Destroy();
        }

        /// <summary>
        /// Records the settings used by each later request. Nothing is validated here and the
        /// transport is not touched, so a call made while the server runs changes the next built-in
        /// server that is created. When the nonce is given, its ID and value are traced with a zero
        /// length for whichever array is null.
        /// </summary>
        public void InitServer(String FileName, int MajorProtocolVersion, int MinorProtocolVersion, TElKMIPNonce Nonce = null)
        {
            TElKMIPSimpleServer self = this;
            if ((SBDumper.__Global.Dumper != null) && (int)SBDumper.__Global.Dumper.Level != (int)TSBDumperDetailLevel.ddlNone)
            {
                SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, self.InternalObjectID, "KMIPServer", "SBKMIPSimpleServer", "TElKMIPSimpleServer", "InitServer", "Server initialization");
                SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, self.InternalObjectID, "KMIPServer", "SBKMIPSimpleServer", "TElKMIPSimpleServer", "InitServer", "File name: " + FileName);
                SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, self.InternalObjectID, "KMIPServer", "SBKMIPSimpleServer", "TElKMIPSimpleServer", "InitServer", "Protocol version: " + SBStrUtils.__Global.IntToStr(MajorProtocolVersion) + "." + SBStrUtils.__Global.IntToStr(MinorProtocolVersion));
                if (Nonce != null)
                {
                    SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, self.InternalObjectID, "KMIPServer", "SBKMIPSimpleServer", "TElKMIPSimpleServer", "InitServer", "Nonce ID:");
                    SBDumper.__Global.Dumper.WriteBinary(TSBDumperDetailLevel.ddlDebug, self.InternalObjectID, "KMIPServer", "SBKMIPSimpleServer", "TElKMIPSimpleServer", "InitServer", Nonce.ID, 0, Nonce.ID != null ? Nonce.ID.Length : 0);
                    SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, self.InternalObjectID, "KMIPServer", "SBKMIPSimpleServer", "TElKMIPSimpleServer", "InitServer", "Nonce Value:");
                    SBDumper.__Global.Dumper.WriteBinary(TSBDumperDetailLevel.ddlDebug, self.InternalObjectID, "KMIPServer", "SBKMIPSimpleServer", "TElKMIPSimpleServer", "InitServer", Nonce.Value, 0, Nonce.Value != null ? Nonce.Value.Length : 0);
                }

            }
            FFileName = FileName;
            FMajorProtocolVersion = MajorProtocolVersion;
            FMinorProtocolVersion = MinorProtocolVersion;
            FNonce = Nonce;
        }

        /// <summary>
        /// Throws EElKMIPError if InitServer has not set a file name. If the transport is already
        /// active the start is skipped, so a second call with another port does not rebind.
        /// </summary>
        public void Start(int ListenPort)
        {
            TElKMIPSimpleServer self = this;
            if ((SBDumper.__Global.Dumper != null) && (int)SBDumper.__Global.Dumper.Level != (int)TSBDumperDetailLevel.ddlNone)
            {
                SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, self.InternalObjectID, "KMIPServer", "SBKMIPSimpleServer", "TElKMIPSimpleServer", "Start", "Start server");

                SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, self.InternalObjectID, "KMIPServer", "SBKMIPSimpleServer", "TElKMIPSimpleServer", "Start", "ListenPort: " + SBStrUtils.__Global.IntToStr(ListenPort));
            }
            if (FFileName == "")
                throw new EElKMIPError("Server must be initialized");
            if (!FTransport.Active)
                FTransport.Start(ListenPort);
        }

        /// <summary>
        /// Unlike Destroy, this calls Stop on the transport without checking Active first.
        /// </summary>
        public void Stop()
        {
            TElKMIPSimpleServer self = this;
            if ((SBDumper.__Global.Dumper != null) && (int)SBDumper.__Global.Dumper.Level != (int)TSBDumperDetailLevel.ddlNone)
                SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, self.InternalObjectID, "KMIPServer", "SBKMIPSimpleServer", "TElKMIPSimpleServer", "Stop", "Stop server");
            FTransport.Stop();
        }

        /// <summary>
        /// Applies a predefined TLS configuration to the transport in one call. Individual SSL
        /// properties set afterwards still write to that same transport.
        /// </summary>
        public void ConfigureTLS(TSBSSLPredefinedConfiguration Configuration)
        {
            FTransport.ConfigureTLS(Configuration);
        }

        /// <summary>
        /// Read-only. It reflects the transport's state, which Start and Stop change.
        /// </summary>
        public bool Active
        {
            
            get {return GetActive();}
        }

        /// <summary>
        /// Read-only. Only InitServer sets it.
        /// </summary>
        public String FileName
        {
            
            get {return FFileName;}
        }

        public bool AuthBasic
        {
            
            get {return GetAuthBasic();}
            set {SetAuthBasic(value);}
        }

        public bool AuthDigest
        {
            
            get {return GetAuthDigest();}
            set {SetAuthDigest(value);}
        }

        public bool UseChunkedTransfer
        {
            
            get {return GetUseChunkedTransfer();}
            set {SetUseChunkedTransfer(value);}
        }

        public bool UseCompression
        {
            
            get {return GetUseCompression();}
            set {SetUseCompression(value);}
        }

        /// <summary>
        /// Holds a plain reference with no ownership: Destroy does not free it, and setting null
        /// makes requests fall back to the default TTLV encoder. It is read anew for each request,
        /// so a change applies from the next request.
        /// </summary>
        public TElKMIPEncoder Encoder
        {
            get {return FEncoder;}
            set {FEncoder = value;}
        }

        /// <summary>
        /// The getter returns the internal clone, not the object that was assigned. That clone is
        /// freed when a new value is set.
        /// </summary>
        public TElX509CertificateEx CACertificate
        {
            
            get {return FCACertificate;}
            set {SetCACertificate(value);}
        }

        public int IncomingSpeedLimit
        {
            
            get {return GetIncomingSpeedLimit();}
            set {SetIncomingSpeedLimit(value);}
        }

        public int OutgoingSpeedLimit
        {
            
            get {return GetOutgoingSpeedLimit();}
            set {SetOutgoingSpeedLimit(value);}
        }

        public bool UseIPv6
        {
            
            get {return GetUseIPv6();}
            set {SetUseIPv6(value);}
        }

        public bool DualStack
        {
            
            get {return GetDualStack();}
            set {SetDualStack(value);}
        }

        public int Timeout
        {
            
            get {return GetTimeout();}
            set {SetTimeout(value);}
        }

        public bool SSLMode
        {
            
            get {return GetSSLMode();}
            set {SetSSLMode(value);}
        }

        public bool SSLClientAuthentication
        {
            
            get {return GetSSLClientAuthentication();}
            set {SetSSLClientAuthentication(value);}
        }

        public TSBAuthenticationLevel SSLAuthenticationLevel
        {
            
            get {return GetSSLAuthenticationLevel();}
            set {SetSSLAuthenticationLevel(value);}
        }

        public bool SSLForceCertificateChain
        {
            
            get {return GetSSLForceCertificateChain();}
            set {SetSSLForceCertificateChain(value);}
        }

        /// <summary>Set or Get the session pool to be used for session resumption.</summary>
        public TElSessionPool SSLSessionPool
        {
            
            get {return GetSSLSessionPool();}
            set {SetSSLSessionPool(value);}
        }

        /// <summary>The certificate store used to access server's keys and certificates.</summary>
        public TElCustomCertStorage CertStorage
        {
            
            get {return GetCertStorage();}
            set {SetCertStorage(value);}
        }

        /// <summary>The certificate store used to validate client certificates.</summary>
        public TElCustomCertStorage ClientCertStorage
        {
            
            get {return GetClientCertStorage();}
            set {SetClientCertStorage(value);}
        }

        /// <summary>The version(s) of SSL protocol to be used.</summary>
        public short SSLVersions
        {
            
            get {return GetSSLVersions();}
            set {SetSSLVersions(value);}
        }

        /// <summary>List of SSL extensions to be used on the SSL server side.</summary>
        public TElServerSSLExtensions SSLExtensions
        {
            
            get {return GetSSLExtensions();}
        }

        /// <summary>
        /// IndexerName makes this indexer visible as SSLCipherSuites to other .NET languages. Each
        /// access reads or writes the transport's flag for the given suite index.
        /// </summary>
        [IndexerName("SSLCipherSuites")]
        public bool this[short Index]
        {
            get {return GetSSLCipherSuite(Index);}
            set {SetSSLCipherSuite(Index, value);}
        }

        /// <summary>
        /// The priority getter and setter are plain methods because the class already uses its one
        /// indexer signature for the suite flags. Both forward to the transport.
        /// </summary>
        public int get_SSLCipherSuitePriorities(short Index)
        {
            return GetSSLCipherSuitePriority(Index);
        }
        public void set_SSLCipherSuitePriorities(short Index, int value)
        {
            SetSSLCipherSuitePriority(Index, value);
        }
        /// <exclude/>
        public bool get_SSLCompressionAlgorithms(short Index)
        {
            // Forwards to the transport's compression algorithm flag for the given index.
            return GetSSLCompressionAlgorithm(Index);
        }
        /// <exclude/>
        public void set_SSLCompressionAlgorithms(short Index, bool value)
        {
            SetSSLCompressionAlgorithm(Index, value);
        }
        /// <summary>Allowed SSL elliptic curves (named groups).</summary>
        public bool get_ECCurves(int Index)
        {
            // Forwards to the transport's curve flag for the given index. The index is an int
            // here, unlike the short indexes of the cipher suite accessors.
            return GetECCurves(Index);
        }
        /// <summary>Allowed SSL elliptic curves (named groups).</summary>
        public void set_ECCurves(int Index, bool value)
        {
            SetECCurves(Index, value);
        }
        /// <summary>Specifies additional SSL server options.</summary>
        public short SSLOptions
        {
            
            get {return GetSSLOptions();}
            set {SetSSLOptions(value);}
        }

        /// <summary>
        /// Specifies the way the component should react to a renegotiation attack.
        /// </summary>
        public TSBRenegotiationAttackPreventionMode RenegotiationAttackPreventionMode
        {
            
            get {return GetRenegotiationAttackPreventionMode();}
            set {SetRenegotiationAttackPreventionMode(value);}
        }

        /// <summary>This event is triggered on any error that may occur during receiving a request.</summary>
        public event TSBKMIPErrorEvent OnError
        {
            // Handlers are combined into one multicast delegate and run in the order they were
            // added. Delegate.Remove drops the last matching entry, so a handler added twice needs
            // two removals.
            add {FOnError = (TSBKMIPErrorEvent)Delegate.Combine(FOnError, value);}
            remove {FOnError = (TSBKMIPErrorEvent)Delegate.Remove(FOnError, value);}
        }

        /// <summary>
        /// The event accessors from here down follow the same combine and remove pattern. Because
        /// the Do* wrappers read these fields at call time, adding or removing a handler affects
        /// the next callback.
        /// </summary>
        public event TSBKMIPBuiltInAuthenticationValidateEvent OnAuthenticationValidate
        {
            add { FOnAuthenticationValidate = (TSBKMIPBuiltInAuthenticationValidateEvent)Delegate.Combine(FOnAuthenticationValidate, value); }
            remove { FOnAuthenticationValidate = (TSBKMIPBuiltInAuthenticationValidateEvent)Delegate.Remove(FOnAuthenticationValidate, value); }
        }

        public event TSBKMIPBuiltInRequestEvent OnRequest
        {
            add { FOnRequest = (TSBKMIPBuiltInRequestEvent)Delegate.Combine(FOnRequest, value); }
            remove { FOnRequest = (TSBKMIPBuiltInRequestEvent)Delegate.Remove(FOnRequest, value); }
        }

        public event TSBKMIPBuiltInDestroyActionEvent OnDestroyAction
        {
            add { FOnDestroyAction = (TSBKMIPBuiltInDestroyActionEvent)Delegate.Combine(FOnDestroyAction, value); }
            remove { FOnDestroyAction = (TSBKMIPBuiltInDestroyActionEvent)Delegate.Remove(FOnDestroyAction, value); }
        }

        public event TSBKMIPBuiltInBeforeGenerateKeyEvent OnBeforeGenerateKey
        {
            add { FOnBeforeGenerateKey = (TSBKMIPBuiltInBeforeGenerateKeyEvent)Delegate.Combine(FOnBeforeGenerateKey, value); }
            remove { FOnBeforeGenerateKey = (TSBKMIPBuiltInBeforeGenerateKeyEvent)Delegate.Remove(FOnBeforeGenerateKey, value); }
        }

        public event TSBKMIPBuiltInBeforeGenerateCertificateEvent OnBeforeGenerateCertificate
        {
            add { FOnBeforeGenerateCertificate = (TSBKMIPBuiltInBeforeGenerateCertificateEvent)Delegate.Combine(FOnBeforeGenerateCertificate, value); }
            remove { FOnBeforeGenerateCertificate = (TSBKMIPBuiltInBeforeGenerateCertificateEvent)Delegate.Remove(FOnBeforeGenerateCertificate, value); }
        }

        public event TSBKMIPBuiltInAfterGenerateKeyEvent OnAfterGenerateKey
        {
            add { FOnAfterGenerateKey = (TSBKMIPBuiltInAfterGenerateKeyEvent)Delegate.Combine(FOnAfterGenerateKey, value); }
            remove { FOnAfterGenerateKey = (TSBKMIPBuiltInAfterGenerateKeyEvent)Delegate.Remove(FOnAfterGenerateKey, value); }
        }

        public event TSBKMIPBuiltInAfterGenerateCertificateEvent OnAfterGenerateCertificate
        {
            add { FOnAfterGenerateCertificate = (TSBKMIPBuiltInAfterGenerateCertificateEvent)Delegate.Combine(FOnAfterGenerateCertificate, value); }
            remove { FOnAfterGenerateCertificate = (TSBKMIPBuiltInAfterGenerateCertificateEvent)Delegate.Remove(FOnAfterGenerateCertificate, value); }
        }
    }
}
