/*
 * Drives a KMIP key server over HTTP: it creates, registers, lists and removes keys and
 * certificates, and runs sign, verify, encrypt and decrypt with keys held on the server. Every
 * operation follows one path. PrepareConnection configures the transport and builds the encoder
 * chosen by encoderType, InitRequest starts a request and attaches the password credential, a
 * kmipClient call queues one or more operations, and SendRequest encodes and posts them. Responses
 * come back through HandleGetResponse and the Handle...Completed methods, which write into shared
 * fields such as errorMessage, objectIds, resultData, correlationValue, objectState and objects.
 * Callers read those fields as soon as SendRequest returns, so a request must be fully queued
 * before it is sent.
 */
using System;
using System.IO;

[sbx200jc("KMIPClient", 4866, "")]
public partial class KMIPClientCore : sbx200kg
{
    /// <summary>
    /// Protected wrapper over the public Get/Set pair. The stored majorProtocolVersion and
    /// minorProtocolVersion are what InitRequest passes to kmipClient.InitRequest on every request,
    /// and the constructor sets them to 1 and 3. Both are reachable by name through cb and cc.
    /// </summary>
    [sbx200ji]
    protected int MajorProtocolVersion
    {
        get
        {
            return GetMajorProtocolVersion();
        }

        set
        {
            SetMajorProtocolVersion(value);
        }
    }
    
    [sbx200ji]
    protected int MinorProtocolVersion
    {
        get
        {
            return GetMinorProtocolVersion();
        }

        set
        {
            SetMinorProtocolVersion(value);
        }
    }
    
    /// <summary>
    /// Passed as the maximum-items argument of every Locate that LocateObjects queues, so it limits
    /// how many identifiers each locate in GetList can return. The constructor sets it to 0.
    /// </summary>
    [sbx200ji]
    protected int MaximumItems
    {
        get
        {
            return GetMaximumItems();
        }

        set
        {
            SetMaximumItems(value);
        }
    }
    
    /// <summary>
    /// Passed with MaximumItems to every Locate as the offset argument, so callers can page through
    /// a large result by raising it between GetList calls. The constructor sets it to 0.
    /// </summary>
    [sbx200ji]
    protected int OffsetItems
    {
        get
        {
            return GetOffsetItems();
        }

        set
        {
            SetOffsetItems(value);
        }
    }
    
    /// <summary>
    /// Named hash used by Sign and Verify. It is turned into parameters.HashingAlgorithm through
    /// sbx200kj.e and KMIPHashAlgorithm. GenerateCert takes its own hash name as an argument and
    /// does not read this value. The default is "SHA1".
    /// </summary>
    [sbx200ji]
    protected string HashAlgorithm
    {
        get
        {
            return GetHashAlgorithm();
        }

        set
        {
            SetHashAlgorithm(value);
        }
    }
    
    /// <summary>
    /// Byte value sent with every Encrypt and Decrypt request. When data is chunked, the same value
    /// goes with each chunk, and correlationValue carries the chaining between chunks. The
    /// constructor sets it to an empty array.
    /// </summary>
    [sbx200ji]
    protected byte[] IVCounterNonce
    {
        get
        {
            return GetIVCounterNonce();
        }

        set
        {
            SetIVCounterNonce(value);
        }
    }
    
    /// <summary>
    /// Cipher mode name that Encrypt and Decrypt convert through sbx200pi.c into
    /// parameters.BlockCipherMode, after the sbx200jo.y test on the string. The default is an empty
    /// string.
    /// </summary>
    [sbx200ji]
    protected string BlockCipherMode
    {
        get
        {
            return GetBlockCipherMode();
        }

        set
        {
            SetBlockCipherMode(value);
        }
    }
    
    /// <summary>
    /// Tag length that Encrypt and Decrypt copy into parameters.TagLength only when it is greater
    /// than zero. The default of 0 leaves the parameter unset.
    /// </summary>
    [sbx200ji]
    protected int TagLength
    {
        get
        {
            return GetTagLength();
        }

        set
        {
            SetTagLength(value);
        }
    }
    
    /// <summary>
    /// Padding name that Encrypt and Decrypt convert through sbx200pi.b into
    /// parameters.PaddingMethod, after the same sbx200jo.y test used for BlockCipherMode. The
    /// default is an empty string.
    /// </summary>
    [sbx200ji]
    protected string PaddingMethod
    {
        get
        {
            return GetPaddingMethod();
        }

        set
        {
            SetPaddingMethod(value);
        }
    }
    
    /// <summary>
    /// The setter also raises randomIVSet. Encrypt and Decrypt send parameters.RandomIV only after
    /// a value has been assigned, even when that value is false. While it has never been set, the
    /// parameter is left out.
    /// </summary>
    [sbx200ji]
    protected bool RandomIV
    {
        get
        {
            return GetRandomIV();
        }

        set
        {
            SetRandomIV(value);
        }
    }
    
    /// <summary>
    /// Curve name looked up with sbx200pi.a. When the lookup gives something other than -1, key
    /// generation adds it as domain parameters and AddKey assigns it to EC key material before
    /// trying to load. The default is an empty string.
    /// </summary>
    [sbx200ji]
    protected string Curve
    {
        get
        {
            return GetCurve();
        }

        set
        {
            SetCurve(value);
        }
    }
    
    /// <summary>
    /// Chunk size for Sign, Encrypt and Decrypt. A value above zero splits the input into pieces of
    /// at most this many bytes and sets the first and last flags. Zero or below sends the whole
    /// buffer in a single request.
    /// </summary>
    [sbx200ji]
    protected int BlockSize
    {
        get
        {
            return GetBlockSize();
        }

        set
        {
            SetBlockSize(value);
        }
    }
    
    /// <summary>
    /// Stored path, reachable by name through cb and cc like the other protected properties. The
    /// default is an empty string.
    /// </summary>
    [sbx200ji]
    protected string TempPath
    {
        get
        {
            return GetTempPath();
        }

        set
        {
            SetTempPath(value);
        }
    }
    
    /// <summary>
    /// Set in the constructor only when the owner object is an sbx200ck; otherwise it stays null.
    /// </summary>
    protected sbx200ck ownerComponent;

    /// <summary>
    /// Queues KMIP operations between InitRequest and SendRequest. Its result events are wired in
    /// the constructor to the Handle...Completed methods, which are the only code here that writes
    /// objectIds, resultData and the attribute fields.
    /// </summary>
    protected SBKMIPClient.TElKMIPClient kmipClient;

    /// <summary>
    /// HTTP transport. PrepareConnection sets its Host and Port and its HTTPClient settings,
    /// SendRequest posts through PerformRequest, and its OnGetResponse event is wired to
    /// HandleGetResponse.
    /// </summary>
    protected SBKMIPTransports.TElKMIPHTTPTransport transport;

    /// <summary>
    /// Rebuilt on each PrepareConnection. SendRequest uses it to encode requests and
    /// HandleGetResponse uses it to decode responses, so both directions use the same wire format
    /// for a given operation.
    /// </summary>
    protected SBKMIPMessageEncoding.TElKMIPEncoder encoder;

    /// <summary>
    /// Host, port and username are checked in PrepareConnection before any request. Username and
    /// password form the credential that InitRequest attaches to every request.
    /// </summary>
    protected string host;

    protected int port;

    protected string username;

    protected string password;

    /// <summary>
    /// Chooses the wire format in PrepareConnection: 1 gives XML, 2 gives JSON, and any other value
    /// gives TTLV. SetEncoderType accepts only 0 to 2.
    /// </summary>
    protected int encoderType;

    /// <summary>
    /// inputFile and inputStream form a pair, and exactly one of them must be set for
    /// AddCertificate, AddKey, Sign, Verify, Encrypt and Decrypt. For Verify this pair supplies the
    /// signature, not the signed data.
    /// </summary>
    protected string inputFile;

    /// <summary>
    /// dataFile and dataStream are read only by Verify, as the data the signature covers. As with
    /// the input pair, setting both or neither is rejected.
    /// </summary>
    protected string dataFile;

    /// <summary>
    /// Sign, Encrypt and Decrypt write resultData here when no error is left. A file named here is
    /// opened through sbx200ki.d and released afterwards, while an outputStream is only written to.
    /// </summary>
    protected string outputFile;

    /// <summary>
    /// Streams given by the caller are read with StreamReadAll or written with StreamWrite, but
    /// they are never passed to FreeObject here, not even in cj. The caller keeps ownership of
    /// them.
    /// </summary>
    protected Stream inputStream;

    protected Stream dataStream;

    protected Stream outputStream;

    /// <summary>
    /// Instance owned by this object and filled from the value given to SetPinnedCert. It is
    /// released when it is replaced and again in cj.
    /// </summary>
    protected sbx200w pinnedCert;

    protected sbx200a4 pinnedCertRequest;

    /// <summary>
    /// Shared status of the most recent request. SendRequest clears it first, then SendRequest
    /// itself or a result handler fills it on failure. Every public operation tests it right after
    /// SendRequest.
    /// </summary>
    protected string errorMessage;

    /// <summary>
    /// Identifiers from the last create, register, certify or locate response. Slot 0 is the usual
    /// result. After a key pair is created, slot 0 holds the private key and slot 1 the public key.
    /// </summary>
    protected string[] objectIds;

    /// <summary>
    /// Output of the data operations. Encrypt and Decrypt handlers append each chunk's data, while
    /// the Sign handler replaces it. Each operation resets it to empty before its first request.
    /// </summary>
    protected byte[] resultData;

    /// <summary>
    /// Replaced by each Sign, Encrypt or Decrypt response and passed into the next chunk's request.
    /// This chains the chunks of one operation, and each operation resets it first.
    /// </summary>
    protected byte[] correlationValue;

    /// <summary>
    /// 0 for a valid signature, 2 for an invalid one and 4 for an unknown outcome or a failed
    /// response. It starts at 1, and Verify sets it back to 1 before sending.
    /// </summary>
    protected int signatureValidationResult;

    /// <summary>
    /// Filled by HandleGetAttributesCompleted only while collectingObjects is true, which happens
    /// during GetList. GetList clears it first.
    /// </summary>
    protected sbx200cm objects;

    /// <summary>
    /// objectState and hasDeactivationDate are reset and refilled by every successful GetAttributes
    /// response. GetObjectState and Remove read them right after their own GetAttributes request.
    /// </summary>
    protected int objectState;

    protected bool hasDeactivationDate;

    /// <summary>
    /// True only inside GetList's attribute request, inside a try/finally. It lets the
    /// GetAttributes handler tell a listing apart from the state lookups made by Remove and
    /// GetObjectState.
    /// </summary>
    protected bool collectingObjects;

    /// <summary>
    /// Backing fields for the protected properties above. The public Get/Set methods read and store
    /// them directly, and only SetIVCounterNonce and SetRandomIV do more than assign.
    /// </summary>
    protected int majorProtocolVersion;

    protected int minorProtocolVersion;

    protected int maximumItems;

    protected int offsetItems;

    protected string hashAlgorithm;

    protected byte[] ivCounterNonce;

    protected string blockCipherMode;

    protected string paddingMethod;

    protected int tagLength;

    protected bool randomIVSet;

    protected bool randomIV;

    protected string curve;

    protected int blockSize;

    protected string tempPath;

    /// <summary>
    /// proxy, socketSettings and tlsSettings are created in the constructor and passed with
    /// transport.HTTPClient to sbx200o5.a on every PrepareConnection, so changes made between
    /// operations reach the next connection. externalCrypto is only created, exposed and released
    /// here.
    /// </summary>
    protected sbx200ae proxy;

    protected sbx200af socketSettings;

    protected sbx200ag tlsSettings;

    protected sbx200ab externalCrypto;

    /// <summary>
    /// Puts the reference into an object variable, passes that by ref to sbx200jo.a, and writes
    /// back whatever the variable then holds, cast to T. If the helper reassigns it, for example to
    /// null, the caller's field or local sees that change.
    /// </summary>
    private static void FreeObject<T>(ref T value) where T : class
    {
        object obj = value;
        sbx200jo.a(ref obj);
        value = (T)obj;
    }

    /// <summary>
    /// Must run before the first SendRequest of an operation, because it creates the encoder that
    /// SendRequest and HandleGetResponse use. GenerateCertInternal and Remove call it again before
    /// later steps, which rebuilds the encoder each time.
    /// </summary>
    protected void PrepareConnection()
    {
        // Host, port and username are checked before the transport is touched. A port of zero or
        // below goes to the same sbx200jo.b call as a missing host or user name.
        if (sbx200jo.y(host))
        {
            sbx200jo.b(1048578, "No host name or address provided");
        }
        
        if (port <= 0)
        {
            sbx200jo.b(1048578, "Invalid port");
        }
        
        if (sbx200jo.y(username))
        {
            sbx200jo.b(1048578, "The user name is empty");
        }
        
        transport.Host = host;
        transport.Port = port;
        sbx200o5.a(transport.HTTPClient, socketSettings, proxy, tlsSettings);
        // Any encoder left from an earlier operation goes through FreeObject before the new one is
        // built. A change to encoderType made between operations therefore takes effect here.
        if (encoder != null)
        {
            FreeObject(ref encoder);
        }
        
        // Format choice: encoderType 1 builds the XML encoder, 2 the JSON encoder, and 0 or any
        // other value the TTLV encoder.
        switch (encoderType)
        {
            case 1:
            {
                encoder = new SBKMIPMessageXMLEncoding.TElKMIPXMLEncoder();
                break;
            }

            
            case 2:
            {
                encoder = new SBKMIPMessageJSONEncoding.TElKMIPJSONEncoder();
                break;
            }

            
            default:
            {
                encoder = new SBKMIPMessageEncoding.TElKMIPTTLVEncoder();
                break;
            }
        }

    }

    /// <summary>
    /// Starts a new request with the stored protocol version. It must be called before queuing
    /// operations on kmipClient and once per request, so chunked loops call it on every pass.
    /// </summary>
    protected void InitRequest()
    {
        kmipClient.InitRequest(majorProtocolVersion, minorProtocolVersion, false, false, 2, false);
        // The credential is built from username and password for each request, then released
        // through FreeObject in the finally block whether or not AddAuthentication throws.
        SBKMIPCommon.TElKMIPPasswordCredential credential = new SBKMIPCommon.TElKMIPPasswordCredential(username, password);
        try
        {
            kmipClient.AddAuthentication(credential);
        }
        finally
        {
            FreeObject(ref credential);
        }

    }

    /// <summary>
    /// Turns the queued operations into one encoded request and posts it. It reports problems
    /// through errorMessage instead of throwing: exceptions inside the try are caught and their
    /// message stored, and the early returns still run the finally block. Callers must test
    /// errorMessage afterwards.
    /// </summary>
    protected void SendRequest()
    {
        // Clearing first keeps a message left by an earlier request from being read as a failure
        // of this one.
        errorMessage = "";
        SBKMIPEncodingCommon.TElKMIPNode node = new SBKMIPEncodingCommon.TElKMIPNode();
        SBKMIPMessage.TElKMIPRequestMessage request = default(SBKMIPMessage.TElKMIPRequestMessage);
        MemoryStream requestStream = new MemoryStream();
        try
        {
            // CompleteRequest fills the request from what was queued since InitRequest. The
            // request is saved into node and released at once, because only the node is encoded
            // afterwards.
            request = new SBKMIPMessage.TElKMIPRequestMessage();
            try
            {
                kmipClient.CompleteRequest(ref request);
                request.SaveToNode(node);
            }
            finally
            {
                FreeObject(ref request);
            }

            // The encoded bytes go into an in-memory stream that PerformRequest posts. Its return
            // value is compared with 200 below.
            encoder.Encode(node, requestStream);
            int statusCode = transport.PerformRequest(requestStream);
            // A non-200 HTTP status is recorded in errorMessage together with the status code.
            if (statusCode != 200)
            {
                errorMessage = "Invalid request message (StatusCode: " + sbx200jo.a(statusCode) + ")";
                return;
            }
        }
        catch (Exception ex)
        {
            // Any exception from building, encoding or posting becomes errorMessage, so a
            // transport failure reaches the caller the same way a server-side failure does.
            errorMessage = ex.Message;
            return;
        }
        finally
        {
            // The node and the request stream are released on every path, including both early
            // returns.
            FreeObject(ref node);
            FreeObject(ref requestStream);
        }

    }

    /// <summary>
    /// Builds a readable failure text for any response batch item. It uses ResultMessage, and when
    /// sbx200jo.y accepts that value it uses the string sbx200jo.a gives for ResultReason instead.
    /// </summary>
    protected string GetResultMessage(SBKMIPOperations.TElKMIPResponseBatchItem response)
    {
        string result = default(string);
        result = response.ResultMessage;
        if (sbx200jo.y(result))
        {
            result = sbx200jo.a(response.ResultReason);
        }
        
        return result;
    }

    /// <summary>
    /// Queues one Locate with paging taken from maximumItems and offsetItems, then sends it. It
    /// calls InitRequest but not PrepareConnection, so the caller must have prepared the
    /// connection. objectIds comes back filled by HandleLocateCompleted.
    /// </summary>
    protected void LocateObjects(int objectTypes)
    {
        InitRequest();
        SBKMIPAttributes.TElKMIPAttributesList attributes = new SBKMIPAttributes.TElKMIPAttributesList();
        try
        {
            // Only the single flags 1, 2, 4 and 8 add an object type filter: certificate,
            // symmetric key, public key and private key. Any other value, such as 0 or a
            // combination like 3, locates without a filter.
            switch (objectTypes)
            {
                case 1:
                {
                    attributes.AddObjectType(SBKMIPCommon.TSBKMIPObjectType.otCertificate);
                    kmipClient.Locate(attributes, maximumItems, offsetItems, 1, 0, null);
                    break;
                }

                
                case 2:
                {
                    attributes.AddObjectType(SBKMIPCommon.TSBKMIPObjectType.otSymmetricKey);
                    kmipClient.Locate(attributes, maximumItems, offsetItems, 1, 0, null);
                    break;
                }

                
                case 4:
                {
                    attributes.AddObjectType(SBKMIPCommon.TSBKMIPObjectType.otPublicKey);
                    kmipClient.Locate(attributes, maximumItems, offsetItems, 1, 0, null);
                    break;
                }

                
                case 8:
                {
                    attributes.AddObjectType(SBKMIPCommon.TSBKMIPObjectType.otPrivateKey);
                    kmipClient.Locate(attributes, maximumItems, offsetItems, 1, 0, null);
                    break;
                }

                
                default:
                {
                    kmipClient.Locate(null, maximumItems, offsetItems, 1, 0, null);
                    break;
                }
            }

            SendRequest();
        }
        finally
        {
            // The attribute list is released even when Locate or SendRequest throws. In the
            // default case it is built but never passed to Locate.
            FreeObject(ref attributes);
        }

    }

    /// <summary>
    /// Registers a certificate and its key material as up to three linked server objects, in this
    /// order: private key, public key, certificate. Each registration is its own request, and its
    /// identifier is read from objectIds[0]. If a later step fails, objects already registered are
    /// removed with Remove before the failure is reported. For example, when the certificate
    /// registration fails after both keys were stored, both key identifiers are removed.
    /// </summary>
    protected string AddCertificateObject(SBX509.TElX509Certificate certificate, bool includePrivateKey, string objectId)
    {
        string result = default(string);
        SBKMIPCommon.TElKMIPObject kmipObject = default(SBKMIPCommon.TElKMIPObject);
        SBKMIPAttributes.TElKMIPTemplateAttribute template = default(SBKMIPAttributes.TElKMIPTemplateAttribute);
        string privateKeyId = default(string);
        string publicKeyId = default(string);
        byte[] certData = null;
        // One PrepareConnection at the start serves all three registrations, and each one calls
        // InitRequest itself.
        PrepareConnection();
        int certSize = 0;
        privateKeyId = "";
        publicKeyId = "";
        // A private key object is registered only when the caller asks for it and the key material
        // reports a secret part.
        if (includePrivateKey && certificate.KeyMaterial.SecretKey)
        {
            kmipObject = new SBKMIPCommon.TElKMIPPrivateKeyObject();
            try
            {
                (kmipObject as SBKMIPCommon.TElKMIPPrivateKeyObject).KeyBlock.CryptographicAlgorithm = SBKMIPCommon.__Global.KMIPPublicKeyAlgorithm(certificate.KeyMaterial.Algorithm);
                (kmipObject as SBKMIPCommon.TElKMIPPrivateKeyObject).KeyBlock.CryptographicLength = certificate.KeyMaterial.Bits;
                // DSA material is sent as transparent P, Q, G and X values, and DH material as P,
                // G and X. Any other algorithm is sent raw, as the bytes returned by SaveSecret.
                if (certificate.KeyMaterial is SBPublicKeyCrypto.TElDSAKeyMaterial)
                {
                    (kmipObject as SBKMIPCommon.TElKMIPPrivateKeyObject).KeyBlock.KeyFormatType = SBKMIPClient.TSBKMIPKeyFormatType.kftTransparentDSAPrivateKey;
                    (kmipObject as SBKMIPCommon.TElKMIPPrivateKeyObject).KeyBlock.KeyValue = new SBKMIPCommon.TElKMIPTransparentDSAPrivateKeyValue((certificate.KeyMaterial as SBPublicKeyCrypto.TElDSAKeyMaterial).P, (certificate.KeyMaterial as SBPublicKeyCrypto.TElDSAKeyMaterial).Q, (certificate.KeyMaterial as SBPublicKeyCrypto.TElDSAKeyMaterial).G, (certificate.KeyMaterial as SBPublicKeyCrypto.TElDSAKeyMaterial).X);
                }
                else
                {
                    if (certificate.KeyMaterial is SBPublicKeyCrypto.TElDHKeyMaterial)
                    {
                        (kmipObject as SBKMIPCommon.TElKMIPPrivateKeyObject).KeyBlock.KeyFormatType = SBKMIPClient.TSBKMIPKeyFormatType.kftTransparentDHPrivateKey;
                        (kmipObject as SBKMIPCommon.TElKMIPPrivateKeyObject).KeyBlock.KeyValue = new SBKMIPCommon.TElKMIPTransparentDHPrivateKeyValue((certificate.KeyMaterial as SBPublicKeyCrypto.TElDHKeyMaterial).P, (certificate.KeyMaterial as SBPublicKeyCrypto.TElDHKeyMaterial).G, (certificate.KeyMaterial as SBPublicKeyCrypto.TElDHKeyMaterial).X);
                    }
                    else
                    {
                        (kmipObject as SBKMIPCommon.TElKMIPPrivateKeyObject).KeyBlock.KeyFormatType = SBKMIPClient.TSBKMIPKeyFormatType.kftRaw;
                        (kmipObject as SBKMIPCommon.TElKMIPPrivateKeyObject).KeyBlock.KeyValue = new SBKMIPCommon.TElKMIPPlaintextKeyValue(certificate.KeyMaterial.SaveSecret());
                    }
                }

                // The cast to TElKMIPPlaintextKeyValue relies on EC material having taken the raw
                // branch above. The curve then goes into that value's attributes as domain
                // parameters.
                if (certificate.KeyMaterial is SBPublicKeyCrypto.TElECKeyMaterial)
                {
                    ((kmipObject as SBKMIPCommon.TElKMIPPrivateKeyObject).KeyBlock.KeyValue as SBKMIPCommon.TElKMIPPlaintextKeyValue).Attributes.AddCryptographicDomainParameters(0, SBKMIPCommon.__Global.KMIPEllipticCurve((certificate.KeyMaterial as SBPublicKeyCrypto.TElECKeyMaterial).Curve));
                }

                InitRequest();
                template = new SBKMIPAttributes.TElKMIPTemplateAttribute();
                try
                {
                    // The usage mask 911 is passed as it stands. objectId is stored under the
                    // attribute named by SB_OBJPROP_ID, the same name HandleGetAttributesCompleted
                    // matches to recover objectName during GetList.
                    template.AddCryptographicUsageMask(911);
                    template.AddCommonAttribute(SBUtils.__Global.StringOfBytes(SBCryptoProv.__Global.SB_OBJPROP_ID), objectId);
                    kmipClient.RegisterObject(SBKMIPCommon.TSBKMIPObjectType.otPrivateKey, kmipObject, template, null);
                    SendRequest();
                }
                finally
                {
                    FreeObject(ref template);
                }

            }
            finally
            {
                FreeObject(ref kmipObject);
            }

            // The private key identifier is kept only when sbx200jo.y accepts errorMessage.
            // Otherwise the message is passed on with a code before the public key is attempted.
            if (sbx200jo.y(errorMessage))
            {
                privateKeyId = objectIds[0];
            }
            else
            {
                sbx200jo.b(20971521, errorMessage);
            }
        }

        // The public part is registered whenever the key material reports one, whether or not
        // includePrivateKey was set.
        if (certificate.KeyMaterial.PublicKey)
        {
            kmipObject = new SBKMIPCommon.TElKMIPPublicKeyObject();
            try
            {
                (kmipObject as SBKMIPCommon.TElKMIPPublicKeyObject).KeyBlock.CryptographicAlgorithm = SBKMIPCommon.__Global.KMIPPublicKeyAlgorithm(certificate.KeyMaterial.Algorithm);
                (kmipObject as SBKMIPCommon.TElKMIPPublicKeyObject).KeyBlock.CryptographicLength = certificate.KeyMaterial.Bits;
                if (certificate.KeyMaterial is SBPublicKeyCrypto.TElDSAKeyMaterial)
                {
                    (kmipObject as SBKMIPCommon.TElKMIPPublicKeyObject).KeyBlock.KeyFormatType = SBKMIPClient.TSBKMIPKeyFormatType.kftTransparentDSAPublicKey;
                    (kmipObject as SBKMIPCommon.TElKMIPPublicKeyObject).KeyBlock.KeyValue = new SBKMIPCommon.TElKMIPTransparentDSAPublicKeyValue((certificate.KeyMaterial as SBPublicKeyCrypto.TElDSAKeyMaterial).P, (certificate.KeyMaterial as SBPublicKeyCrypto.TElDSAKeyMaterial).Q, (certificate.KeyMaterial as SBPublicKeyCrypto.TElDSAKeyMaterial).G, (certificate.KeyMaterial as SBPublicKeyCrypto.TElDSAKeyMaterial).Y);
                }
                else
                {
                    if (certificate.KeyMaterial is SBPublicKeyCrypto.TElDHKeyMaterial)
                    {
                        (kmipObject as SBKMIPCommon.TElKMIPPublicKeyObject).KeyBlock.KeyFormatType = SBKMIPClient.TSBKMIPKeyFormatType.kftTransparentDHPublicKey;
                        (kmipObject as SBKMIPCommon.TElKMIPPublicKeyObject).KeyBlock.KeyValue = new SBKMIPCommon.TElKMIPTransparentDHPublicKeyValue((certificate.KeyMaterial as SBPublicKeyCrypto.TElDHKeyMaterial).P, (certificate.KeyMaterial as SBPublicKeyCrypto.TElDHKeyMaterial).G, (certificate.KeyMaterial as SBPublicKeyCrypto.TElDHKeyMaterial).Y);
                    }
                    else
                    {
                        (kmipObject as SBKMIPCommon.TElKMIPPublicKeyObject).KeyBlock.KeyFormatType = SBKMIPClient.TSBKMIPKeyFormatType.kftRaw;
                        (kmipObject as SBKMIPCommon.TElKMIPPublicKeyObject).KeyBlock.KeyValue = new SBKMIPCommon.TElKMIPPlaintextKeyValue(certificate.KeyMaterial.SavePublic());
                    }
                }

                if (certificate.KeyMaterial is SBPublicKeyCrypto.TElECKeyMaterial)
                {
                    ((kmipObject as SBKMIPCommon.TElKMIPPublicKeyObject).KeyBlock.KeyValue as SBKMIPCommon.TElKMIPPlaintextKeyValue).Attributes.AddCryptographicDomainParameters(0, SBKMIPCommon.__Global.KMIPEllipticCurve((certificate.KeyMaterial as SBPublicKeyCrypto.TElECKeyMaterial).Curve));
                }

                InitRequest();
                template = new SBKMIPAttributes.TElKMIPTemplateAttribute();
                try
                {
                    template.AddCryptographicUsageMask(911);
                    template.AddCommonAttribute(SBUtils.__Global.StringOfBytes(SBCryptoProv.__Global.SB_OBJPROP_ID), objectId);
                    // When a private key was registered above, the public key links to it through
                    // ltPrivateKeyLink.
                    if (!sbx200jo.y(privateKeyId))
                    {
                        template.AddLink(SBKMIPCommon.TSBKMIPLinkType.ltPrivateKeyLink, privateKeyId, 0);
                    }
                    
                    kmipClient.RegisterObject(SBKMIPCommon.TSBKMIPObjectType.otPublicKey, kmipObject, template, null);
                    SendRequest();
                }
                finally
                {
                    FreeObject(ref template);
                }

            }
            finally
            {
                FreeObject(ref kmipObject);
            }

            // If the public key fails after a private key was stored, Remove deletes the private
            // key first, so no unlinked key is left behind.
            if (sbx200jo.y(errorMessage))
            {
                publicKeyId = objectIds[0];
            }
            else
            {
                if (!sbx200jo.y(privateKeyId))
                {
                    Remove(privateKeyId);
                }
                
                sbx200jo.b(20971521, errorMessage);
            }
        }

        InitRequest();
        // certSize is reset to 0 and the certificate is written with two SaveToBuffer calls, each
        // followed by sbx200jo.a(certData, certSize). The final bytes become the X509 certificate
        // object.
        certSize = 0;
        certificate.SaveToBuffer(ref certData, ref certSize);
        certData = sbx200jo.a(certData, certSize);
        certificate.SaveToBuffer(ref certData, ref certSize);
        certData = sbx200jo.a(certData, certSize);
        kmipObject = new SBKMIPCommon.TElKMIPCertificateObject(SBKMIPCommon.TSBKMIPCertificateType.ctX509, certData);
        try
        {
            template = new SBKMIPAttributes.TElKMIPTemplateAttribute();
            try
            {
                // The certificate's usage mask comes from GetCertificateKeyUsage on the
                // certificate itself, not from the fixed mask used for the key objects.
                template.AddCryptographicUsageMask(SBKMIPCommon.__Global.GetCertificateKeyUsage(certificate));
                template.AddCommonAttribute(SBUtils.__Global.StringOfBytes(SBCryptoProv.__Global.SB_OBJPROP_ID), objectId);
                // When a public key was stored, the certificate links to it. If a private key was
                // also stored, an AddAttribute that links the private key to the public key is
                // queued into the same request, ahead of the certificate registration.
                if (!sbx200jo.y(publicKeyId))
                {
                    template.AddLink(SBKMIPCommon.TSBKMIPLinkType.ltPublicKeyLink, publicKeyId, 0);
                    if (!sbx200jo.y(privateKeyId))
                    {
                        kmipClient.AddAttribute(new SBKMIPAttributes.TElKMIPLinkAttribute(SBKMIPCommon.TSBKMIPLinkType.ltPublicKeyLink, publicKeyId, 0), privateKeyId, null);
                    }
                }
                
                // The constructor subscribes no handler for AddAttribute results, so objectIds[0]
                // read after this request is written by the register handler.
                kmipClient.RegisterObject(SBKMIPCommon.TSBKMIPObjectType.otCertificate, kmipObject, template, null);
                SendRequest();
            }
            finally
            {
                FreeObject(ref template);
            }

            if (sbx200jo.y(errorMessage))
            {
                result = objectIds[0];
            }
            else
            {
                // On a certificate failure both key objects created above are removed, the private
                // key first, before the message is passed on.
                if (!sbx200jo.y(privateKeyId))
                {
                    Remove(privateKeyId);
                }
                
                if (!sbx200jo.y(publicKeyId))
                {
                    Remove(publicKeyId);
                }
                
                sbx200jo.b(20971521, errorMessage);
            }
        }
        finally
        {
            FreeObject(ref kmipObject);
        }

        return result;
    }

    /// <summary>
    /// Produces a certificate on the server through Certify. When sbx200jo.y accepts publicKeyId,
    /// it first creates a key pair and certifies the new public key. Otherwise it certifies the
    /// given key. The new certificate identifier comes back in objectIds[0]. If Certify fails after
    /// this method created the pair, both keys are removed before the failure is reported.
    /// </summary>
    protected string GenerateCertInternal(string publicKeyId, string keyAlgorithm, string hashAlgorithmName, int keyBits, byte[] subject, string objectId, int keyUsage)
    {
        string result = default(string);
        SBKMIPAttributes.TElKMIPTemplateAttribute template = default(SBKMIPAttributes.TElKMIPTemplateAttribute);
        string privateKeyId = default(string);
        string certifiedKeyId = default(string);
        privateKeyId = null;
        certifiedKeyId = null;
        // The key algorithm name must map through sbx200pi.f before any request is made.
        if (sbx200pi.f(keyAlgorithm) == -1)
        {
            sbx200jo.b(20971523, "Unsupported key algorithm");
        }
        
        if (sbx200jo.y(publicKeyId))
        {
            PrepareConnection();
            InitRequest();
            template = new SBKMIPAttributes.TElKMIPTemplateAttribute();
            try
            {
                // Key pair template: usage mask 911, objectId under the SB_OBJPROP_ID name, the
                // algorithm, the curve when sbx200pi.a recognizes it, and the length only when
                // keyBits is above zero.
                template.AddCryptographicUsageMask(911);
                template.AddCommonAttribute(SBUtils.__Global.StringOfBytes(SBCryptoProv.__Global.SB_OBJPROP_ID), objectId);
                if (sbx200pi.f(keyAlgorithm) != -1)
                {
                    template.AddCryptographicAlgorithm(sbx200pi.f(keyAlgorithm));
                }
                else
                {
                    template.AddCryptographicAlgorithm(sbx200pi.e(keyAlgorithm));
                }
                
                int curveId = sbx200pi.a(curve);
                if (curveId != -1)
                {
                    template.AddCryptographicDomainParameters(0, curveId);
                }
                
                if (keyBits > 0)
                {
                    template.AddCryptographicLength(keyBits);
                }
                
                kmipClient.CreateKeyPair(template, null, null, null);
                SendRequest();
            }
            finally
            {
                FreeObject(ref template);
            }

            // HandleCreateKeyPairCompleted puts the private key identifier in slot 0 and the
            // public key in slot 1. The public key becomes the one to certify.
            if (sbx200jo.y(errorMessage))
            {
                privateKeyId = objectIds[0];
                certifiedKeyId = objectIds[1];
            }
            else
            {
                sbx200jo.b(20971521, errorMessage);
            }
        }
        else
        {
            certifiedKeyId = publicKeyId;
        }

        // PrepareConnection runs again here so that Certify gets a freshly built encoder, on both
        // the new-pair path and the given-key path.
        PrepareConnection();
        InitRequest();
        template = new SBKMIPAttributes.TElKMIPTemplateAttribute();
        try
        {
            template.AddCryptographicUsageMask(keyUsage);
            template.AddCryptographicAlgorithm(sbx200pi.f(keyAlgorithm));
            // Hash parameters are added only when sbx200pi.d maps hashAlgorithmName to something
            // other than -1. Otherwise the template carries no hashing algorithm.
            if (sbx200pi.d(hashAlgorithmName) != -1)
            {
                SBKMIPAttributes.TElKMIPCryptographicParametersAttribute parameters = new SBKMIPAttributes.TElKMIPCryptographicParametersAttribute();
                try
                {
                    parameters.HashingAlgorithm = sbx200pi.d(hashAlgorithmName);
                    template.Add(parameters);
                }
                finally
                {
                    FreeObject(ref parameters);
                }

            }
            
            if (keyBits > 0)
            {
                template.AddCryptographicLength(keyBits);
            }
            
            // The subject arrives as already serialized bytes, from either GenerateCert or the
            // pinned certificate, and is added with an empty array as the second argument.
            template.AddX509CertificateSubject(subject, new byte[][]{});
            kmipClient.Certify(certifiedKeyId, template, null);
            SendRequest();
        }
        finally
        {
            FreeObject(ref template);
        }

        if (sbx200jo.y(errorMessage))
        {
            result = objectIds[0];
        }
        else
        {
            // errorMessage is copied first because Remove runs its own SendRequest calls, and
            // SendRequest clears errorMessage. The original Certify failure is what gets reported.
            string failureMessage = errorMessage;
            // Cleanup happens only on the path that created the pair. A key supplied by the caller
            // is never removed here.
            if (sbx200jo.y(publicKeyId))
            {
                Remove(privateKeyId);
                Remove(certifiedKeyId);
            }
            
            sbx200jo.b(20971521, failureMessage);
        }

        return result;
    }

    /// <summary>
    /// Reads the "State" attribute of one object and returns objectState as
    /// HandleGetAttributesCompleted left it. That handler resets objectState to 0 on each
    /// successful response, so a response without a State attribute gives 0.
    /// </summary>
    protected int GetObjectState(string objectIdentifier)
    {
        int result = default(int);
        string[] attributeNames = null;
        PrepareConnection();
        InitRequest();
        SBUtils.__Global.SetLength(ref attributeNames, 1);
        attributeNames[0] = "State";
        kmipClient.GetAttributes(objectIdentifier, attributeNames, null);
        SendRequest();
        if (!sbx200jo.y(errorMessage))
        {
            sbx200jo.b(20971521, errorMessage);
        }
        
        result = objectState;
        return result;
    }

    /// <summary>
    /// Wired to transport.OnGetResponse. It decodes the raw response with the same encoder that
    /// encoded the request, loads it as a response message, and hands it to
    /// kmipClient.ProcessResponse. The Handle...Completed methods below are subscribed to
    /// kmipClient's events.
    /// </summary>
    protected void HandleGetResponse(object sender, Stream responseStream)
    {
        // The stream is rewound to position 0 so decoding starts at the first byte of the
        // response.
        SBStreams.__Global.SetStreamPosition(responseStream, 0L);
        SBKMIPMessage.TElKMIPResponseMessage response = new SBKMIPMessage.TElKMIPResponseMessage();
        SBKMIPEncodingCommon.TElKMIPNode node = new SBKMIPEncodingCommon.TElKMIPNode();
        try
        {
            encoder.Decode(responseStream, node);
            response.LoadFromNode(node, true);
            kmipClient.ProcessResponse(response);
        }
        finally
        {
            // The response and the node are released even when decoding or processing throws.
            FreeObject(ref response);
            FreeObject(ref node);
        }

    }

    /// <summary>
    /// Failures reported for a whole message only set errorMessage. The caller detects them through
    /// the usual errorMessage test after SendRequest.
    /// </summary>
    protected void HandleMessageFailed(object sender, SBKMIPOperations.TElKMIPMessageFailedResponse response)
    {
        errorMessage = GetResultMessage(response);
    }

    /// <summary>
    /// On success, objectIds becomes sbx200jo.a(objectIds, 1) and slot 0 gets the new identifier.
    /// GenerateKey reads it for symmetric keys. Any other status fills errorMessage instead.
    /// </summary>
    protected void HandleCreateObjectCompleted(object sender, SBKMIPOperations.TElKMIPCreateResponse response)
    {
        if (response.ResultStatus == SBKMIPCommon.TSBKMIPResultStatus.rsSuccess)
        {
            objectIds = sbx200jo.a(objectIds, 1);
            objectIds[0] = response.UniqueIdentifier;
        }
        else
        {
            errorMessage = GetResultMessage(response);
        }

    }

    /// <summary>
    /// Slot 0 gets the private key and slot 1 the public key. GenerateCertInternal and GenerateKey
    /// depend on this order.
    /// </summary>
    protected void HandleCreateKeyPairCompleted(object sender, SBKMIPOperations.TElKMIPCreateKeyPairResponse response)
    {
        if (response.ResultStatus == SBKMIPCommon.TSBKMIPResultStatus.rsSuccess)
        {
            objectIds = sbx200jo.a(objectIds, 2);
            objectIds[0] = response.PrivateKeyUniqueIdentifier;
            objectIds[1] = response.PublicKeyUniqueIdentifier;
        }
        else
        {
            errorMessage = GetResultMessage(response);
        }

    }

    /// <summary>
    /// Slot 0 gets the certificate identifier returned by Certify. GenerateCertInternal and
    /// GenerateCertFromRequest read it after SendRequest.
    /// </summary>
    protected void HandleCertifyCompleted(object sender, SBKMIPOperations.TElKMIPCertifyResponse response)
    {
        if (response.ResultStatus == SBKMIPCommon.TSBKMIPResultStatus.rsSuccess)
        {
            objectIds = sbx200jo.a(objectIds, 1);
            objectIds[0] = response.UniqueIdentifier;
        }
        else
        {
            errorMessage = GetResultMessage(response);
        }

    }

    /// <summary>
    /// Slot 0 gets the identifier of the newly registered object. AddKey and each step of
    /// AddCertificateObject read it after SendRequest.
    /// </summary>
    protected void HandleRegisterObjectCompleted(object sender, SBKMIPOperations.TElKMIPRegisterResponse response)
    {
        if (response.ResultStatus == SBKMIPCommon.TSBKMIPResultStatus.rsSuccess)
        {
            objectIds = sbx200jo.a(objectIds, 1);
            objectIds[0] = response.UniqueIdentifier;
        }
        else
        {
            errorMessage = GetResultMessage(response);
        }

    }

    /// <summary>
    /// Copies every located identifier into objectIds. The loop sets lastIndex to count minus 1,
    /// raises it to count, and steps until index equals it. With 3 identifiers it fills slots 0, 1
    /// and 2, and with 0 it copies nothing.
    /// </summary>
    protected void HandleLocateCompleted(object sender, SBKMIPOperations.TElKMIPLocateResponse response)
    {
        if (response.ResultStatus == SBKMIPCommon.TSBKMIPResultStatus.rsSuccess)
        {
            objectIds = sbx200jo.a(objectIds, response.UniqueIdentifiersCount);
            int index = 0;
            int lastIndex = 0;
            lastIndex = response.UniqueIdentifiersCount - 1;
            index = 0;
            if (index <= lastIndex)
            {
                lastIndex++;
                do
                {
                    objectIds[index] = response[index];
                    index++;
                }
                while (index != lastIndex);
            }

        }
        else
        {
            errorMessage = GetResultMessage(response);
        }

    }

    protected void HandleGetObjectCompleted(object sender, SBKMIPOperations.TElKMIPGetResponse response)
    {
    }

    /// <summary>
    /// Scans one object's attributes and fills objectState and hasDeactivationDate. During GetList
    /// it also adds an entry to objects. State is reset at the top of each successful response, so
    /// one object's values never carry into the next. An absent algorithm stays -1 and an absent
    /// length stays 0.
    /// </summary>
    protected void HandleGetAttributesCompleted(object sender, SBKMIPOperations.TElKMIPGetAttributesResponse response)
    {
        int index = 0;
        int objectType = 0;
        int cryptoAlgorithm = 0;
        int signatureAlgorithm = 0;
        int keyLength = 0;
        string objectName = default(string);
        if (response.ResultStatus == SBKMIPCommon.TSBKMIPResultStatus.rsSuccess)
        {
            // This reset makes a missing State attribute read as 0 and a missing deactivation date
            // read as false in GetObjectState and Remove.
            objectState = 0;
            hasDeactivationDate = false;
            objectType = -1;
            cryptoAlgorithm = -1;
            signatureAlgorithm = -1;
            keyLength = 0;
            sbx200ic objectInfo;
            int lastIndex = response.Attributes.Count - 1;
            index = 0;
            if (index <= lastIndex)
            {
                lastIndex++;
                do
                {
                    if (response.Attributes[index] is SBKMIPAttributes.TElKMIPObjectTypeAttribute)
                    {
                        objectType = (response.Attributes[index] as SBKMIPAttributes.TElKMIPObjectTypeAttribute).Value;
                    }
                    else
                    {
                        // A common attribute counts as the object's name only when its Name equals
                        // the SB_OBJPROP_ID string. Registration and generation store objectId
                        // under that same name.
                        if (response.Attributes[index] is SBKMIPAttributes.TElKMIPCommonAttribute && SBStrUtils.__Global.StringEquals((response.Attributes[index] as SBKMIPAttributes.TElKMIPCommonAttribute).Name, SBUtils.__Global.StringOfBytes(SBCryptoProv.__Global.SB_OBJPROP_ID)))
                        {
                            objectName = (response.Attributes[index] as SBKMIPAttributes.TElKMIPCommonAttribute).Value;
                        }
                        else
                        {
                            if (response.Attributes[index] is SBKMIPAttributes.TElKMIPCryptographicAlgorithmAttribute)
                            {
                                cryptoAlgorithm = (response.Attributes[index] as SBKMIPAttributes.TElKMIPCryptographicAlgorithmAttribute).Value;
                            }
                            else
                            {
                                if (response.Attributes[index] is SBKMIPAttributes.TElKMIPDigitalSignatureAlgorithmAttribute)
                                {
                                    signatureAlgorithm = (response.Attributes[index] as SBKMIPAttributes.TElKMIPDigitalSignatureAlgorithmAttribute).Value;
                                }
                                else
                                {
                                    if (response.Attributes[index] is SBKMIPAttributes.TElKMIPCryptographicLengthAttribute)
                                    {
                                        keyLength = (response.Attributes[index] as SBKMIPAttributes.TElKMIPCryptographicLengthAttribute).Value;
                                    }
                                    else
                                    {
                                        if (response.Attributes[index] is SBKMIPAttributes.TElKMIPStateAttribute)
                                        {
                                            objectState = (response.Attributes[index] as SBKMIPAttributes.TElKMIPStateAttribute).Value;
                                        }
                                        else
                                        {
                                            // Only the presence of a deactivation date is
                                            // recorded. Remove uses it to choose between modifying
                                            // and adding that attribute.
                                            if (response.Attributes[index] is SBKMIPAttributes.TElKMIPDeactivationDateAttribute)
                                            {
                                                hasDeactivationDate = true;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }

                    index++;
                }
                while (index != lastIndex);
            }

            // Remove and GetObjectState also reach this handler, so without this flag their
            // lookups would add entries to objects.
            if (collectingObjects)
            {
                // Object types 1, 2, 3 and 4 all build the same sbx200ic entry and add it through
                // objects.d. Any other type reported by the server adds nothing.
                switch (objectType)
                {
                    case 2:
                    {
                        objectInfo = new sbx200ic(response.UniqueIdentifier, sbx200pi.c(objectType), signatureAlgorithm, cryptoAlgorithm, keyLength, objectName);
                        objects.d(objectInfo);
                        break;
                    }

                    
                    case 3:
                    case 4:
                    {
                        objectInfo = new sbx200ic(response.UniqueIdentifier, sbx200pi.c(objectType), signatureAlgorithm, cryptoAlgorithm, keyLength, objectName);
                        objects.d(objectInfo);
                        break;
                    }

                    
                    case 1:
                    {
                        objectInfo = new sbx200ic(response.UniqueIdentifier, sbx200pi.c(objectType), signatureAlgorithm, cryptoAlgorithm, keyLength, objectName);
                        objects.d(objectInfo);
                        break;
                    }
                }
            }
            
        }
        else
        {
            // A failed GetAttributes leaves objectState and hasDeactivationDate unchanged and only
            // sets errorMessage.
            errorMessage = GetResultMessage(response);
        }

    }

    /// <summary>
    /// Only failures change state here. A successful destroy writes nothing, and Remove relies on
    /// errorMessage staying as SendRequest left it.
    /// </summary>
    protected void HandleDestroyObjectCompleted(object sender, SBKMIPOperations.TElKMIPDestroyResponse response)
    {
        if (response.ResultStatus != SBKMIPCommon.TSBKMIPResultStatus.rsSuccess)
        {
            errorMessage = GetResultMessage(response);
        }

    }

    /// <summary>
    /// Each chunk's output is appended to resultData in the order the responses arrive. The
    /// correlation value is replaced each time, so the next chunk sends the latest one.
    /// </summary>
    protected void HandleEncryptCompleted(object sender, SBKMIPOperations.TElKMIPEncryptResponse response)
    {
        if (response.ResultStatus == SBKMIPCommon.TSBKMIPResultStatus.rsSuccess)
        {
            correlationValue = SBUtils.__Global.CloneArray(response.CorrelationValue);
            resultData = SBUtils.__Global.SBConcatArrays(resultData, response.Data);
        }
        else
        {
            errorMessage = GetResultMessage(response);
        }

    }

    /// <summary>
    /// Same accumulation as encryption: plaintext chunks are appended to resultData and the
    /// correlation value is updated for the next chunk.
    /// </summary>
    protected void HandleDecryptCompleted(object sender, SBKMIPOperations.TElKMIPDecryptResponse response)
    {
        if (response.ResultStatus == SBKMIPCommon.TSBKMIPResultStatus.rsSuccess)
        {
            correlationValue = SBUtils.__Global.CloneArray(response.CorrelationValue);
            resultData = SBUtils.__Global.SBConcatArrays(resultData, response.Data);
        }
        else
        {
            errorMessage = GetResultMessage(response);
        }

    }

    /// <summary>
    /// SignatureData replaces resultData instead of being appended, so after a chunked Sign
    /// resultData holds what the last response returned.
    /// </summary>
    protected void HandleSignCompleted(object sender, SBKMIPOperations.TElKMIPSignResponse response)
    {
        if (response.ResultStatus == SBKMIPCommon.TSBKMIPResultStatus.rsSuccess)
        {
            correlationValue = SBUtils.__Global.CloneArray(response.CorrelationValue);
            resultData = SBUtils.__Global.CloneArray(response.SignatureData);
        }
        else
        {
            errorMessage = GetResultMessage(response);
        }

    }

    /// <summary>
    /// Maps the validity indicator to the stored code: viValid gives 0, viInvalid gives 2, and
    /// anything else gives 4. A failed response also gives 4, along with the error message.
    /// </summary>
    protected void HandleSignatureVerifyCompleted(object sender, SBKMIPOperations.TElKMIPSignatureVerifyResponse response)
    {
        if (response.ResultStatus == SBKMIPCommon.TSBKMIPResultStatus.rsSuccess)
        {
            switch (response.ValidityIndicator)
            {
                case SBKMIPCommon.TSBKMIPValidityIndicator.viValid:
                {
                    signatureValidationResult = 0;
                    break;
                }

                
                case SBKMIPCommon.TSBKMIPValidityIndicator.viInvalid:
                {
                    signatureValidationResult = 2;
                    break;
                }

                
                default:
                {
                    signatureValidationResult = 4;
                    break;
                }
            }

        }
        else
        {
            errorMessage = GetResultMessage(response);
            signatureValidationResult = 4;
        }

    }

    /// <summary>
    /// The Get/Set pairs below read or store fields. Values are checked only when an operation
    /// runs, for example host, port and username in PrepareConnection.
    /// </summary>
    public string GetHost()
    {
        string result = default(string);
        result = host;
        return result;
    }

    public void SetHost(string value)
    {
        host = value;
    }

    public int GetPort()
    {
        int result = default(int);
        result = port;
        return result;
    }

    public void SetPort(int value)
    {
        port = value;
    }

    public string GetUsername()
    {
        string result = default(string);
        result = username;
        return result;
    }

    public void SetUsername(string value)
    {
        username = value;
    }

    public string GetPassword()
    {
        string result = default(string);
        result = password;
        return result;
    }

    public void SetPassword(string value)
    {
        password = value;
    }

    public int GetEncoderType()
    {
        int result = default(int);
        result = encoderType;
        return result;
    }

    /// <summary>
    /// Only 0, 1 and 2 are stored. Any other value, for example 3, goes to sbx200jo.b and is never
    /// assigned to encoderType.
    /// </summary>
    public void SetEncoderType(int value)
    {
        if (value >= 0 && value <= 2)
        {
            encoderType = value;
        }
        else
        {
            sbx200jo.b(1048580, "Unsupported encoder type");
        }

    }

    public string GetInputFile()
    {
        string result = default(string);
        result = inputFile;
        return result;
    }

    public void SetInputFile(string value)
    {
        inputFile = value;
    }

    public string GetDataFile()
    {
        string result = default(string);
        result = dataFile;
        return result;
    }

    public void SetDataFile(string value)
    {
        dataFile = value;
    }

    public string GetOutputFile()
    {
        string result = default(string);
        result = outputFile;
        return result;
    }

    public void SetOutputFile(string value)
    {
        outputFile = value;
    }

    public Stream GetInputStream()
    {
        Stream result = default(Stream);
        result = inputStream;
        return result;
    }

    /// <summary>
    /// The stream is stored as given. Operations read it but never release it, so its lifetime
    /// stays with the caller.
    /// </summary>
    public void SetInputStream(Stream value)
    {
        inputStream = value;
    }

    public Stream GetDataStream()
    {
        Stream result = default(Stream);
        result = dataStream;
        return result;
    }

    public void SetDataStream(Stream value)
    {
        dataStream = value;
    }

    public Stream GetOutputStream()
    {
        Stream result = default(Stream);
        result = outputStream;
        return result;
    }

    public void SetOutputStream(Stream value)
    {
        outputStream = value;
    }

    public sbx200w GetPinnedCert()
    {
        sbx200w result = default(sbx200w);
        result = pinnedCert;
        return result;
    }

    /// <summary>
    /// Does nothing when the same reference is passed again. Otherwise the current instance goes
    /// through FreeObject and the field is set to null in a finally block, even if freeing throws.
    /// A non-null value is then given through j to a new sbx200w owned by this object, so the
    /// caller's instance is not the one stored.
    /// </summary>
    public void SetPinnedCert(sbx200w value)
    {
        if ((object)value != (object)pinnedCert)
        {
            if (pinnedCert != null)
            {
                try
                {
                    FreeObject(ref pinnedCert);
                }
                finally
                {
                    pinnedCert = null;
                }
            }
            
            if (value != null)
            {
                pinnedCert = new sbx200w();
                pinnedCert.j(value);
            }
            
        }
        
    }

    public sbx200a4 GetPinnedCertRequest()
    {
        sbx200a4 result = default(sbx200a4);
        result = pinnedCertRequest;
        return result;
    }

    /// <summary>
    /// Same replace-and-own pattern as SetPinnedCert. Passing null releases the current request and
    /// leaves the field null, which GenerateCertFromRequest rejects.
    /// </summary>
    public void SetPinnedCertRequest(sbx200a4 value)
    {
        if ((object)value != (object)pinnedCertRequest)
        {
            if (pinnedCertRequest != null)
            {
                try
                {
                    FreeObject(ref pinnedCertRequest);
                }
                finally
                {
                    pinnedCertRequest = null;
                }
            }
            
            if (value != null)
            {
                pinnedCertRequest = new sbx200a4();
                pinnedCertRequest.j(value);
            }
            
        }
        
    }

    /// <summary>
    /// Returns the live collection, not a snapshot. GetList clears and refills this same instance.
    /// </summary>
    public sbx200cm GetObjects()
    {
        sbx200cm result = default(sbx200cm);
        result = objects;
        return result;
    }

    /// <summary>
    /// Read after Verify: 0 valid, 2 invalid, 4 unknown or failed, and 1 when no response set a
    /// value.
    /// </summary>
    public int GetSignatureValidationResult()
    {
        int result = default(int);
        result = signatureValidationResult;
        return result;
    }

    public int GetMajorProtocolVersion()
    {
        int result = default(int);
        result = majorProtocolVersion;
        return result;
    }

    public void SetMajorProtocolVersion(int value)
    {
        majorProtocolVersion = value;
    }

    public int GetMinorProtocolVersion()
    {
        int result = default(int);
        result = minorProtocolVersion;
        return result;
    }

    public void SetMinorProtocolVersion(int value)
    {
        minorProtocolVersion = value;
    }

    public int GetMaximumItems()
    {
        int result = default(int);
        result = maximumItems;
        return result;
    }

    public void SetMaximumItems(int value)
    {
        maximumItems = value;
    }

    public int GetOffsetItems()
    {
        int result = default(int);
        result = offsetItems;
        return result;
    }

    public void SetOffsetItems(int value)
    {
        offsetItems = value;
    }

    public string GetHashAlgorithm()
    {
        string result = default(string);
        result = hashAlgorithm;
        return result;
    }

    public void SetHashAlgorithm(string value)
    {
        hashAlgorithm = value;
    }

    public byte[] GetIVCounterNonce()
    {
        byte[] result = default(byte[]);
        result = ivCounterNonce;
        return result;
    }

    /// <summary>
    /// Stores the result of CloneArray applied to the value. Encrypt and Decrypt read the stored
    /// array.
    /// </summary>
    public void SetIVCounterNonce(byte[] value)
    {
        ivCounterNonce = SBUtils.__Global.CloneArray(value);
    }

    public string GetBlockCipherMode()
    {
        string result = default(string);
        result = blockCipherMode;
        return result;
    }

    public void SetBlockCipherMode(string value)
    {
        blockCipherMode = value;
    }

    public string GetPaddingMethod()
    {
        string result = default(string);
        result = paddingMethod;
        return result;
    }

    public void SetPaddingMethod(string value)
    {
        paddingMethod = value;
    }

    public int GetTagLength()
    {
        int result = default(int);
        result = tagLength;
        return result;
    }

    public void SetTagLength(int value)
    {
        tagLength = value;
    }

    public bool GetRandomIV()
    {
        bool result = default(bool);
        result = randomIV;
        return result;
    }

    /// <summary>
    /// Raising randomIVSet is what makes Encrypt and Decrypt send RandomIV at all, even when it is
    /// false.
    /// </summary>
    public void SetRandomIV(bool value)
    {
        randomIVSet = true;
        randomIV = value;
    }

    public string GetCurve()
    {
        string result = default(string);
        result = curve;
        return result;
    }

    public void SetCurve(string value)
    {
        curve = value;
    }

    public int GetBlockSize()
    {
        int result = default(int);
        result = blockSize;
        return result;
    }

    public void SetBlockSize(int value)
    {
        blockSize = value;
    }

    public string GetTempPath()
    {
        string result = default(string);
        result = tempPath;
        return result;
    }

    public void SetTempPath(string value)
    {
        tempPath = value;
    }

    public sbx200ae GetProxy()
    {
        sbx200ae result = default(sbx200ae);
        result = proxy;
        return result;
    }

    public sbx200af GetSocketSettings()
    {
        sbx200af result = default(sbx200af);
        result = socketSettings;
        return result;
    }

    public sbx200ag GetTLSSettings()
    {
        sbx200ag result = default(sbx200ag);
        result = tlsSettings;
        return result;
    }

    public sbx200u GetTLSClientChain()
    {
        sbx200u result = null;
        return result;
    }

    public void SetTLSClientChain(sbx200u value)
    {
    }

    public sbx200u GetTLSServerChain()
    {
        sbx200u result = null;
        return result;
    }

    public sbx200ab GetExternalCrypto()
    {
        sbx200ab result = default(sbx200ab);
        result = externalCrypto;
        return result;
    }

    /// <summary>
    /// Reads one of the thirteen protected properties by name and converts its value to a string
    /// with ClassInfo.Instance.a. Names that do not match go to base.cb, which keeps the lookup
    /// extendable by the base class.
    /// </summary>
    protected override string cb(string propertyName)
    {
        string result = default(string);
        if (SBStrUtils.__Global.StringEquals(propertyName, "MajorProtocolVersion", true))
        {
            result = KMIPClientCore.ClassInfo.Instance.a(MajorProtocolVersion);
        }
        else if (SBStrUtils.__Global.StringEquals(propertyName, "MinorProtocolVersion", true))
        {
            result = KMIPClientCore.ClassInfo.Instance.a(MinorProtocolVersion);
        }
        else if (SBStrUtils.__Global.StringEquals(propertyName, "MaximumItems", true))
        {
            result = KMIPClientCore.ClassInfo.Instance.a(MaximumItems);
        }
        else if (SBStrUtils.__Global.StringEquals(propertyName, "OffsetItems", true))
        {
            result = KMIPClientCore.ClassInfo.Instance.a(OffsetItems);
        }
        else if (SBStrUtils.__Global.StringEquals(propertyName, "HashAlgorithm", true))
        {
            result = KMIPClientCore.ClassInfo.Instance.a(HashAlgorithm);
        }
        else if (SBStrUtils.__Global.StringEquals(propertyName, "IVCounterNonce", true))
        {
            result = KMIPClientCore.ClassInfo.Instance.a(IVCounterNonce);
        }
        else if (SBStrUtils.__Global.StringEquals(propertyName, "BlockCipherMode", true))
        {
            result = KMIPClientCore.ClassInfo.Instance.a(BlockCipherMode);
        }
        else if (SBStrUtils.__Global.StringEquals(propertyName, "TagLength", true))
        {
            result = KMIPClientCore.ClassInfo.Instance.a(TagLength);
        }
        else if (SBStrUtils.__Global.StringEquals(propertyName, "PaddingMethod", true))
        {
            result = KMIPClientCore.ClassInfo.Instance.a(PaddingMethod);
        }
        else if (SBStrUtils.__Global.StringEquals(propertyName, "RandomIV", true))
        {
            result = KMIPClientCore.ClassInfo.Instance.a(RandomIV);
        }
        else if (SBStrUtils.__Global.StringEquals(propertyName, "Curve", true))
        {
            result = KMIPClientCore.ClassInfo.Instance.a(Curve);
        }
        else if (SBStrUtils.__Global.StringEquals(propertyName, "BlockSize", true))
        {
            result = KMIPClientCore.ClassInfo.Instance.a(BlockSize);
        }
        else if (SBStrUtils.__Global.StringEquals(propertyName, "TempPath", true))
        {
            result = KMIPClientCore.ClassInfo.Instance.a(TempPath);
        }
        else
        {
            result = base.cb(propertyName);
        }

        return result;
    }

    /// <summary>
    /// Sets a protected property by name from a string. Numeric, boolean and byte-array properties
    /// pass their current value as the second argument to ClassInfo.Instance.a, while string
    /// properties use b(value). Assignment goes through the property setters, so RandomIV also
    /// raises randomIVSet and IVCounterNonce is stored through CloneArray.
    /// </summary>
    protected override void cc(string propertyName, string value)
    {
        if (SBStrUtils.__Global.StringEquals(propertyName, "MajorProtocolVersion", true))
        {
            MajorProtocolVersion = KMIPClientCore.ClassInfo.Instance.a(value, MajorProtocolVersion);
        }
        else if (SBStrUtils.__Global.StringEquals(propertyName, "MinorProtocolVersion", true))
        {
            MinorProtocolVersion = KMIPClientCore.ClassInfo.Instance.a(value, MinorProtocolVersion);
        }
        else if (SBStrUtils.__Global.StringEquals(propertyName, "MaximumItems", true))
        {
            MaximumItems = KMIPClientCore.ClassInfo.Instance.a(value, MaximumItems);
        }
        else if (SBStrUtils.__Global.StringEquals(propertyName, "OffsetItems", true))
        {
            OffsetItems = KMIPClientCore.ClassInfo.Instance.a(value, OffsetItems);
        }
        else if (SBStrUtils.__Global.StringEquals(propertyName, "HashAlgorithm", true))
        {
            HashAlgorithm = KMIPClientCore.ClassInfo.Instance.b(value);
        }
        else if (SBStrUtils.__Global.StringEquals(propertyName, "IVCounterNonce", true))
        {
            IVCounterNonce = KMIPClientCore.ClassInfo.Instance.a(value, IVCounterNonce);
        }
        else if (SBStrUtils.__Global.StringEquals(propertyName, "BlockCipherMode", true))
        {
            BlockCipherMode = KMIPClientCore.ClassInfo.Instance.b(value);
        }
        else if (SBStrUtils.__Global.StringEquals(propertyName, "TagLength", true))
        {
            TagLength = KMIPClientCore.ClassInfo.Instance.a(value, TagLength);
        }
        else if (SBStrUtils.__Global.StringEquals(propertyName, "PaddingMethod", true))
        {
            PaddingMethod = KMIPClientCore.ClassInfo.Instance.b(value);
        }
        else if (SBStrUtils.__Global.StringEquals(propertyName, "RandomIV", true))
        {
            RandomIV = KMIPClientCore.ClassInfo.Instance.a(value, RandomIV);
        }
        else if (SBStrUtils.__Global.StringEquals(propertyName, "Curve", true))
        {
            Curve = KMIPClientCore.ClassInfo.Instance.b(value);
        }
        else if (SBStrUtils.__Global.StringEquals(propertyName, "BlockSize", true))
        {
            BlockSize = KMIPClientCore.ClassInfo.Instance.a(value, BlockSize);
        }
        else if (SBStrUtils.__Global.StringEquals(propertyName, "TempPath", true))
        {
            TempPath = KMIPClientCore.ClassInfo.Instance.b(value);
        }
        else
        {
            base.cc(propertyName, value);
        }

    }

    /// <summary>
    /// Wires the transport response event and every kmipClient result event to the handlers before
    /// any request can run, then sets defaults. With these defaults, the first operation uses TTLV,
    /// protocol 1.3, user "anonymous" and SHA1 unless the caller changes them.
    /// </summary>
    public KMIPClientCore(object owner, object context) : base(owner, context)
    {
        if (owner is sbx200ck)
        {
            ownerComponent = (sbx200ck)owner;
        }
        
        // The transport and the client are created and subscribed first. Every later SendRequest
        // depends on HandleGetResponse and the result handlers being attached.
        transport = new SBKMIPTransports.TElKMIPHTTPTransport();
        transport.OnGetResponse += new SBKMIPTransports.TSBKMIPGetResponseEvent(this.HandleGetResponse);
        kmipClient = new SBKMIPClient.TElKMIPClient();
        kmipClient.OnMessageFailed += new SBKMIPClient.TSBKMIPMessageFailedEvent(this.HandleMessageFailed);
        kmipClient.OnCreateObjectCompleted += new SBKMIPClient.TSBKMIPCreateObjectCompletedEvent(this.HandleCreateObjectCompleted);
        kmipClient.OnCreateKeyPairCompleted += new SBKMIPClient.TSBKMIPCreateKeyPairCompletedEvent(this.HandleCreateKeyPairCompleted);
        kmipClient.OnCertifyCompleted += new SBKMIPClient.TSBKMIPCertifyCompletedEvent(this.HandleCertifyCompleted);
        kmipClient.OnRegisterObjectCompleted += new SBKMIPClient.TSBKMIPRegisterObjectCompletedEvent(this.HandleRegisterObjectCompleted);
        kmipClient.OnLocateCompleted += new SBKMIPClient.TSBKMIPLocateCompletedEvent(this.HandleLocateCompleted);
        kmipClient.OnGetObjectCompleted += new SBKMIPClient.TSBKMIPGetObjectCompletedEvent(this.HandleGetObjectCompleted);
        kmipClient.OnGetAttributesCompleted += new SBKMIPClient.TSBKMIPGetAttributesCompletedEvent(this.HandleGetAttributesCompleted);
        kmipClient.OnEncryptCompleted += new SBKMIPClient.TSBKMIPEncryptCompletedEvent(this.HandleEncryptCompleted);
        kmipClient.OnDecryptCompleted += new SBKMIPClient.TSBKMIPDecryptCompletedEvent(this.HandleDecryptCompleted);
        kmipClient.OnSignCompleted += new SBKMIPClient.TSBKMIPSignCompletedEvent(this.HandleSignCompleted);
        kmipClient.OnSignatureVerifyCompleted += new SBKMIPClient.TSBKMIPSignatureVerifyCompletedEvent(this.HandleSignatureVerifyCompleted);
        kmipClient.OnDestroyObjectCompleted += new SBKMIPClient.TSBKMIPDestroyObjectCompletedEvent(this.HandleDestroyObjectCompleted);
        host = "localhost";
        port = 5696;
        encoderType = 0;
        username = "anonymous";
        password = "";
        inputFile = "";
        dataFile = "";
        outputFile = "";
        inputStream = null;
        dataStream = null;
        outputStream = null;
        pinnedCert = null;
        pinnedCertRequest = null;
        errorMessage = "";
        objectIds = null;
        resultData = SBUtils.__Global.EmptyArray();
        correlationValue = SBUtils.__Global.EmptyArray();
        // signatureValidationResult starts at 1, the same value Verify resets it to, so it has a
        // defined value before any verification.
        signatureValidationResult = 1;
        objects = new sbx200cm();
        collectingObjects = false;
        majorProtocolVersion = 1;
        minorProtocolVersion = 3;
        maximumItems = 0;
        offsetItems = 0;
        hashAlgorithm = "SHA1";
        ivCounterNonce = SBUtils.__Global.EmptyArray();
        blockCipherMode = "";
        tagLength = 0;
        paddingMethod = "";
        randomIVSet = false;
        randomIV = false;
        curve = "";
        blockSize = 0;
        tempPath = "";
        // These settings objects are created here and freed in cj. PrepareConnection applies
        // proxy, socketSettings and tlsSettings to the HTTP client on each operation.
        proxy = new sbx200ae();
        socketSettings = new sbx200af();
        tlsSettings = new sbx200ag();
        externalCrypto = new sbx200ab();
        sbx200k8.a().j();
    }

    /// <summary>
    /// Releases each owned member through FreeObject. encoder, pinnedCert and pinnedCertRequest are
    /// freed only when set. base.cj runs last, after this class's members are gone. Caller-supplied
    /// streams are not touched.
    /// </summary>
    public override void cj()
    {
        FreeObject(ref transport);
        FreeObject(ref kmipClient);
        FreeObject(ref objects);
        FreeObject(ref proxy);
        FreeObject(ref socketSettings);
        FreeObject(ref tlsSettings);
        FreeObject(ref externalCrypto);
        if (encoder != null)
        {
            FreeObject(ref encoder);
        }
        
        if (pinnedCert != null)
        {
            FreeObject(ref pinnedCert);
        }
        
        if (pinnedCertRequest != null)
        {
            FreeObject(ref pinnedCertRequest);
        }
        
        base.cj();
    }

    /// <summary>
    /// Returns the one ClassInfo instance shared by every KMIPClientCore.
    /// </summary>
    public override sbx200t.lj cd()
    {
        return KMIPClientCore.ClassInfo.Instance;
    }

    /// <summary>
    /// RegisterClass and UnregisterClass pass the shared ClassInfo to sbx200t.b and sbx200t.a
    /// through RegisterClassInfo and UnregisterClassInfo.
    /// </summary>
    public static void RegisterClass()
    {
        RegisterClassInfo(KMIPClientCore.ClassInfo.Instance);
    }

    public static void UnregisterClass()
    {
        UnregisterClassInfo(KMIPClientCore.ClassInfo.Instance);
    }

    public static void RegisterClassInfo(sbx200t.lj classInfo)
    {
        sbx200t.b(classInfo);
    }

    public static void UnregisterClassInfo(sbx200t.lj classInfo)
    {
        sbx200t.a(classInfo);
    }

    /// <summary>
    /// Singleton descriptor of KMIPClientCore. The static constructor builds Instance once, and the
    /// protected constructor stops other code from making more. ce reports the type, cf builds a
    /// new KMIPClientCore from owner and context, and cg and ch register and unregister this
    /// descriptor.
    /// </summary>
    public class ClassInfo : sbx200kg.li
    {
        public static readonly KMIPClientCore.ClassInfo Instance;

        static ClassInfo()
        {
            Instance = new KMIPClientCore.ClassInfo();
        }

        protected ClassInfo()
        {
        }

        public override Type ce()
        {
            return typeof(KMIPClientCore);
        }

        public override object cf(object owner, object context)
        {
            return new KMIPClientCore(owner, context);
        }
        
        public override void cg()
        {
            KMIPClientCore.RegisterClassInfo(this);
        }

        public override void ch()
        {
            KMIPClientCore.UnregisterClassInfo(this);
        }

    }

    /// <summary>
    /// Parses the subject string into a relative distinguished name and passes its serialized bytes
    /// to GenerateCertInternal. The usage mask comes from GetCertificateKeyUsage(null). The name
    /// object is released even when generation throws.
    /// </summary>
    [sbx200jg("GenerateCert")]
    public string GenerateCert(string publicKeyId, string keyAlgorithm, string hashAlgorithmName, int keyBits, string subject, string objectId)
    {
        string result = default(string);
        SBRDN.TElRelativeDistinguishedName subjectRDN = new SBRDN.TElRelativeDistinguishedName();
        try
        {
            subjectRDN.LoadFromDNString(subject, true);
            result = GenerateCertInternal(publicKeyId, keyAlgorithm, hashAlgorithmName, keyBits, subjectRDN.SaveToBuffer(), objectId, SBKMIPCommon.__Global.GetCertificateKeyUsage(null));
        }
        finally
        {
            FreeObject(ref subjectRDN);
        }

        return result;
    }

    /// <summary>
    /// Asks the server to certify the pinned PKCS#10 request. It sends an empty identifier with the
    /// request bytes and a usage mask taken from the native request. The new certificate identifier
    /// comes from objectIds[0], which the certify handler fills.
    /// </summary>
    [sbx200jg("GenerateCertFromRequest")]
    public string GenerateCertFromRequest(string objectId)
    {
        string result = default(string);
        SBKMIPAttributes.TElKMIPTemplateAttribute template = default(SBKMIPAttributes.TElKMIPTemplateAttribute);
        if (pinnedCertRequest == null)
        {
            sbx200jo.b(1048578, "This operation requires a certificate request to be pinned");
        }
        
        PrepareConnection();
        InitRequest();
        template = new SBKMIPAttributes.TElKMIPTemplateAttribute();
        try
        {
            template.AddCryptographicUsageMask(SBKMIPCommon.__Global.GetCertificateRequesKeyUsage(pinnedCertRequest.NativeRequest));
            template.AddCommonAttribute(SBUtils.__Global.StringOfBytes(SBCryptoProv.__Global.SB_OBJPROP_ID), objectId);
            kmipClient.Certify("", SBKMIPCommon.TSBKMIPCertificateRequestType.crtPKCS10, pinnedCertRequest.Bytes, template, null);
            SendRequest();
        }
        finally
        {
            FreeObject(ref template);
        }

        if (sbx200jo.y(errorMessage))
        {
            result = objectIds[0];
        }
        else
        {
            sbx200jo.b(20971521, errorMessage);
        }

        return result;
    }

    /// <summary>
    /// Reuses the pinned certificate as the model for a new one: key algorithm, hash, key size,
    /// subject bytes and usage mask all come from it. The key to certify is chosen in
    /// GenerateCertInternal from publicKeyId.
    /// </summary>
    [sbx200jg("GenerateCertFromPinned")]
    public string GenerateCertFromPinned(string publicKeyId, string objectId)
    {
        string result = default(string);
        if (pinnedCert == null)
        {
            sbx200jo.b(1048578, "The locked certificate is not assigned");
        }
        
        result = GenerateCertInternal(publicKeyId, pinnedCert.KeyAlgorithm, pinnedCert.HashAlgorithm, pinnedCert.KeyBits, pinnedCert.NativeCertificate.SubjectRDN.SaveToBuffer(), objectId, SBKMIPCommon.__Global.GetCertificateKeyUsage(pinnedCert.NativeCertificate));
        return result;
    }

    /// <summary>
    /// Creates a key on the server. A name that sbx200pi.f maps gives an asymmetric key pair, and
    /// the result is objectIds[0], the private key identifier under the key pair handler's order. A
    /// name that only sbx200pi.e maps creates a symmetric key whose identifier is returned. A name
    /// neither maps is rejected before connecting.
    /// </summary>
    [sbx200jg("GenerateKey")]
    public string GenerateKey(string keyAlgorithm, int keyLength, string objectId)
    {
        string result = default(string);
        SBKMIPAttributes.TElKMIPTemplateAttribute template = default(SBKMIPAttributes.TElKMIPTemplateAttribute);
        if (sbx200pi.f(keyAlgorithm) == -1 && sbx200pi.e(keyAlgorithm) == -1)
        {
            sbx200jo.b(20971523, "Unsupported key algorithm");
        }
        
        PrepareConnection();
        InitRequest();
        template = new SBKMIPAttributes.TElKMIPTemplateAttribute();
        try
        {
            template.AddCryptographicUsageMask(911);
            template.AddCommonAttribute(SBUtils.__Global.StringOfBytes(SBCryptoProv.__Global.SB_OBJPROP_ID), objectId);
            if (sbx200pi.f(keyAlgorithm) != -1)
            {
                template.AddCryptographicAlgorithm(sbx200pi.f(keyAlgorithm));
            }
            else
            {
                template.AddCryptographicAlgorithm(sbx200pi.e(keyAlgorithm));
            }
            
            // The curve is added as domain parameters for both kinds of key whenever sbx200pi.a
            // gives something other than -1.
            int curveId = sbx200pi.a(curve);
            if (curveId != -1)
            {
                template.AddCryptographicDomainParameters(0, curveId);
            }
            
            if (keyLength > 0)
            {
                template.AddCryptographicLength(keyLength);
            }
            
            if (sbx200pi.f(keyAlgorithm) != -1)
            {
                kmipClient.CreateKeyPair(template, null, null, null);
            }
            else
            {
                kmipClient.CreateObject(SBKMIPCommon.TSBKMIPObjectType.otSymmetricKey, template, null);
            }

            SendRequest();
        }
        finally
        {
            FreeObject(ref template);
        }

        if (sbx200jo.y(errorMessage))
        {
            result = objectIds[0];
        }
        else
        {
            sbx200jo.b(20971521, errorMessage);
        }

        return result;
    }

    /// <summary>
    /// Loads a certificate from exactly one of inputFile or inputStream, with certPassword for
    /// protected containers, then hands it to AddCertificateObject. A non-zero load result is
    /// passed on as its own code. The certificate is released after registration whether it
    /// succeeds or fails.
    /// </summary>
    [sbx200jg("AddCertificate")]
    public string AddCertificate(string certPassword, bool includePrivateKey, string objectId)
    {
        string result = default(string);
        SBX509.TElX509Certificate certificate = default(SBX509.TElX509Certificate);
        if (sbx200jo.y(inputFile) && inputStream == null)
        {
            sbx200jo.b(1048578, "Neither input filename nor an input stream have been provided");
        }
        
        if (!sbx200jo.y(inputFile) && inputStream != null)
        {
            sbx200jo.b(1048578, "Either input filename or input stream should be specified, but not both");
        }
        
        if (!sbx200jo.y(inputFile) && !File.Exists(inputFile))
        {
            sbx200jo.b(20971522, "The input file does not exist");
        }
        
        certificate = new SBX509.TElX509Certificate(null);
        try
        {
            int loadResult = 0;
            if (!sbx200jo.y(inputFile))
            {
                loadResult = certificate.LoadFromFileAuto(inputFile, certPassword);
            }
            else
            {
                loadResult = certificate.LoadFromStreamAuto(inputStream, certPassword, 0);
            }

            if (loadResult != 0)
            {
                sbx200jo.b(loadResult, "Failed to load the certificate");
            }
            
            result = AddCertificateObject(certificate, includePrivateKey, objectId);
        }
        finally
        {
            FreeObject(ref certificate);
        }

        return result;
    }

    /// <summary>
    /// Registers the pinned certificate's native certificate and keys through AddCertificateObject,
    /// with the same linking and rollback as AddCertificate.
    /// </summary>
    [sbx200jg("AddPinned")]
    public string AddPinned(bool includePrivateKey, string objectId)
    {
        string result = default(string);
        if (pinnedCert == null)
        {
            sbx200jo.b(1048578, "This operation requires a certificate to be pinned");
        }
        
        result = AddCertificateObject(pinnedCert.NativeCertificate, includePrivateKey, objectId);
        return result;
    }

    /// <summary>
    /// Registers raw key bytes by trying formats in a fixed order: symmetric key, RSA private, RSA
    /// public, DSA private, DSA public, EC private, EC public. The first load that does not throw
    /// sets loaded, objectType and kmipObject, and later attempts are skipped. Exceptions from each
    /// attempt are swallowed. Only when every attempt fails does it report "Invalid key".
    /// </summary>
    [sbx200jg("AddKey")]
    public string AddKey(string objectId)
    {
        string result = default(string);
        Stream input = default(Stream);
        byte[] keyData = null;
        bool loaded = default(bool);
        SBSymmetricCrypto.TElSymmetricKeyMaterial symmetricKey = default(SBSymmetricCrypto.TElSymmetricKeyMaterial);
        SBPublicKeyCrypto.TElPublicKeyMaterial publicKey = default(SBPublicKeyCrypto.TElPublicKeyMaterial);
        SBKMIPCommon.TElKMIPObject kmipObject = default(SBKMIPCommon.TElKMIPObject);
        SBKMIPAttributes.TElKMIPTemplateAttribute template = default(SBKMIPAttributes.TElKMIPTemplateAttribute);
        int objectType = 0;
        int curveId = 0;
        if (sbx200jo.y(inputFile) && inputStream == null)
        {
            sbx200jo.b(1048578, "Neither input filename nor an input stream have been provided");
        }
        
        if (!sbx200jo.y(inputFile) && inputStream != null)
        {
            sbx200jo.b(1048578, "Either input filename or input stream should be specified, but not both");
        }
        
        if (!sbx200jo.y(inputFile) && !File.Exists(inputFile))
        {
            sbx200jo.b(20971522, "The input file does not exist");
        }
        
        // The connection is prepared before the key bytes are read. The whole input is read into
        // keyData, and a file stream opened here is released right after reading.
        PrepareConnection();
        if (!sbx200jo.y(inputFile))
        {
            input = sbx200ki.e(inputFile);
            try
            {
                keyData = SBStreams.__Global.StreamReadAll(input);
            }
            finally
            {
                FreeObject(ref input);
            }

        }
        else
        {
            input = inputStream;
            keyData = SBStreams.__Global.StreamReadAll(input);
        }

        loaded = false;
        kmipObject = null;
        // objectType starts at 9 and is overwritten by each successful attempt. Symmetric keys set
        // 2, private keys 4 and public keys 3, and the value is passed to RegisterObject as it
        // stands.
        objectType = 9;
        symmetricKey = new SBSymmetricCrypto.TElSymmetricKeyMaterial(null);
        try
        {
            try
            {
                symmetricKey.Load(keyData, 0, keyData != null ? keyData.Length : 0);
                objectType = 2;
                kmipObject = new SBKMIPCommon.TElKMIPSymmetricKeyObject();
                (kmipObject as SBKMIPCommon.TElKMIPSymmetricKeyObject).KeyBlock.KeyFormatType = SBKMIPClient.TSBKMIPKeyFormatType.kftRaw;
                (kmipObject as SBKMIPCommon.TElKMIPSymmetricKeyObject).KeyBlock.CryptographicAlgorithm = SBKMIPCommon.__Global.KMIPSymmetricKeyAlgorithm(symmetricKey.Algorithm);
                (kmipObject as SBKMIPCommon.TElKMIPSymmetricKeyObject).KeyBlock.CryptographicLength = symmetricKey.Bits;
                (kmipObject as SBKMIPCommon.TElKMIPSymmetricKeyObject).KeyBlock.KeyValue = new SBKMIPCommon.TElKMIPPlaintextKeyValue(symmetricKey.Key);
                loaded = true;
            }
            catch (Exception)
            {
            }

        }
        finally
        {
            FreeObject(ref symmetricKey);
        }

        if (!loaded)
        {
            // The same RSA material first tries LoadSecret and then LoadPublic. Both forms are
            // registered as PKCS1, with the original keyData as the key value rather than a
            // re-encoded form.
            publicKey = new SBPublicKeyCrypto.TElRSAKeyMaterial();
            try
            {
                try
                {
                    publicKey.LoadSecret(keyData, 0, keyData != null ? keyData.Length : 0);
                    objectType = 4;
                    kmipObject = new SBKMIPCommon.TElKMIPPrivateKeyObject();
                    (kmipObject as SBKMIPCommon.TElKMIPPrivateKeyObject).KeyBlock.KeyFormatType = SBKMIPClient.TSBKMIPKeyFormatType.kftPKCS1;
                    (kmipObject as SBKMIPCommon.TElKMIPPrivateKeyObject).KeyBlock.CryptographicAlgorithm = SBKMIPCommon.__Global.KMIPPublicKeyAlgorithm(publicKey.Algorithm);
                    (kmipObject as SBKMIPCommon.TElKMIPPrivateKeyObject).KeyBlock.CryptographicLength = publicKey.Bits;
                    (kmipObject as SBKMIPCommon.TElKMIPPrivateKeyObject).KeyBlock.KeyValue = new SBKMIPCommon.TElKMIPPlaintextKeyValue(keyData);
                    loaded = true;
                }
                catch (Exception)
                {
                }

                if (!loaded)
                {
                    try
                    {
                        publicKey.LoadPublic(keyData, 0, keyData != null ? keyData.Length : 0);
                        objectType = 3;
                        kmipObject = new SBKMIPCommon.TElKMIPPublicKeyObject();
                        (kmipObject as SBKMIPCommon.TElKMIPPublicKeyObject).KeyBlock.KeyFormatType = SBKMIPClient.TSBKMIPKeyFormatType.kftPKCS1;
                        (kmipObject as SBKMIPCommon.TElKMIPPublicKeyObject).KeyBlock.CryptographicAlgorithm = SBKMIPCommon.__Global.KMIPPublicKeyAlgorithm(publicKey.Algorithm);
                        (kmipObject as SBKMIPCommon.TElKMIPPublicKeyObject).KeyBlock.CryptographicLength = publicKey.Bits;
                        (kmipObject as SBKMIPCommon.TElKMIPPublicKeyObject).KeyBlock.KeyValue = new SBKMIPCommon.TElKMIPPlaintextKeyValue(keyData);
                        loaded = true;
                    }
                    catch (Exception)
                    {
                    }

                }
                
            }
            finally
            {
                FreeObject(ref publicKey);
            }

        }
        
        if (!loaded)
        {
            // DSA keys are registered as transparent values: P, Q, G and X for a private key, and
            // P, Q, G and Y for a public key.
            publicKey = new SBPublicKeyCrypto.TElDSAKeyMaterial();
            try
            {
                try
                {
                    publicKey.LoadSecret(keyData, 0, keyData != null ? keyData.Length : 0);
                    objectType = 4;
                    kmipObject = new SBKMIPCommon.TElKMIPPrivateKeyObject();
                    (kmipObject as SBKMIPCommon.TElKMIPPrivateKeyObject).KeyBlock.KeyFormatType = SBKMIPClient.TSBKMIPKeyFormatType.kftTransparentDSAPrivateKey;
                    (kmipObject as SBKMIPCommon.TElKMIPPrivateKeyObject).KeyBlock.CryptographicAlgorithm = SBKMIPCommon.__Global.KMIPPublicKeyAlgorithm(publicKey.Algorithm);
                    (kmipObject as SBKMIPCommon.TElKMIPPrivateKeyObject).KeyBlock.CryptographicLength = publicKey.Bits;
                    (kmipObject as SBKMIPCommon.TElKMIPPrivateKeyObject).KeyBlock.KeyValue = new SBKMIPCommon.TElKMIPTransparentDSAPrivateKeyValue((publicKey as SBPublicKeyCrypto.TElDSAKeyMaterial).P, (publicKey as SBPublicKeyCrypto.TElDSAKeyMaterial).Q, (publicKey as SBPublicKeyCrypto.TElDSAKeyMaterial).G, (publicKey as SBPublicKeyCrypto.TElDSAKeyMaterial).X);
                    loaded = true;
                }
                catch (Exception)
                {
                }

                if (!loaded)
                {
                    try
                    {
                        publicKey.LoadPublic(keyData, 0, keyData != null ? keyData.Length : 0);
                        objectType = 3;
                        kmipObject = new SBKMIPCommon.TElKMIPPublicKeyObject();
                        (kmipObject as SBKMIPCommon.TElKMIPPublicKeyObject).KeyBlock.KeyFormatType = SBKMIPClient.TSBKMIPKeyFormatType.kftTransparentDSAPublicKey;
                        (kmipObject as SBKMIPCommon.TElKMIPPublicKeyObject).KeyBlock.CryptographicAlgorithm = SBKMIPCommon.__Global.KMIPPublicKeyAlgorithm(publicKey.Algorithm);
                        (kmipObject as SBKMIPCommon.TElKMIPPublicKeyObject).KeyBlock.CryptographicLength = publicKey.Bits;
                        (kmipObject as SBKMIPCommon.TElKMIPPublicKeyObject).KeyBlock.KeyValue = new SBKMIPCommon.TElKMIPTransparentDSAPublicKeyValue((publicKey as SBPublicKeyCrypto.TElDSAKeyMaterial).P, (publicKey as SBPublicKeyCrypto.TElDSAKeyMaterial).Q, (publicKey as SBPublicKeyCrypto.TElDSAKeyMaterial).G, (publicKey as SBPublicKeyCrypto.TElDSAKeyMaterial).Y);
                        loaded = true;
                    }
                    catch (Exception)
                    {
                    }

                }
                
            }
            finally
            {
                FreeObject(ref publicKey);
            }

        }
        
        if (!loaded)
        {
            publicKey = new SBPublicKeyCrypto.TElECKeyMaterial();
            try
            {
                // The configured curve, when sbx200pi.a recognizes it, is set on the EC material
                // before either load attempt. The registered value then carries the curve read
                // back from the material, with D or Q.
                curveId = sbx200pi.a(curve);
                if (curveId != -1)
                {
                    (publicKey as SBPublicKeyCrypto.TElECKeyMaterial).Curve = SBKMIPCommon.__Global.EllipticCurveFromKMIP(curveId);
                }
                
                try
                {
                    publicKey.LoadSecret(keyData, 0, keyData != null ? keyData.Length : 0);
                    objectType = 4;
                    kmipObject = new SBKMIPCommon.TElKMIPPrivateKeyObject();
                    (kmipObject as SBKMIPCommon.TElKMIPPrivateKeyObject).KeyBlock.KeyFormatType = SBKMIPClient.TSBKMIPKeyFormatType.kftTransparentECPrivateKey;
                    (kmipObject as SBKMIPCommon.TElKMIPPrivateKeyObject).KeyBlock.CryptographicAlgorithm = SBKMIPCommon.__Global.KMIPPublicKeyAlgorithm(publicKey.Algorithm);
                    (kmipObject as SBKMIPCommon.TElKMIPPrivateKeyObject).KeyBlock.CryptographicLength = publicKey.Bits;
                    (kmipObject as SBKMIPCommon.TElKMIPPrivateKeyObject).KeyBlock.KeyValue = new SBKMIPCommon.TElKMIPTransparentECPrivateKeyValue(SBKMIPCommon.__Global.KMIPEllipticCurve((publicKey as SBPublicKeyCrypto.TElECKeyMaterial).Curve), (publicKey as SBPublicKeyCrypto.TElECKeyMaterial).D);
                    loaded = true;
                }
                catch (Exception)
                {
                }

                if (!loaded)
                {
                    try
                    {
                        publicKey.LoadPublic(keyData, 0, keyData != null ? keyData.Length : 0);
                        objectType = 3;
                        kmipObject = new SBKMIPCommon.TElKMIPPublicKeyObject();
                        (kmipObject as SBKMIPCommon.TElKMIPPublicKeyObject).KeyBlock.KeyFormatType = SBKMIPClient.TSBKMIPKeyFormatType.kftTransparentECPublicKey;
                        (kmipObject as SBKMIPCommon.TElKMIPPublicKeyObject).KeyBlock.CryptographicAlgorithm = SBKMIPCommon.__Global.KMIPPublicKeyAlgorithm(publicKey.Algorithm);
                        (kmipObject as SBKMIPCommon.TElKMIPPublicKeyObject).KeyBlock.CryptographicLength = publicKey.Bits;
                        (kmipObject as SBKMIPCommon.TElKMIPPublicKeyObject).KeyBlock.KeyValue = new SBKMIPCommon.TElKMIPTransparentECPublicKeyValue(SBKMIPCommon.__Global.KMIPEllipticCurve((publicKey as SBPublicKeyCrypto.TElECKeyMaterial).Curve), (publicKey as SBPublicKeyCrypto.TElECKeyMaterial).Q);
                        loaded = true;
                    }
                    catch (Exception)
                    {
                    }

                }
                
            }
            finally
            {
                FreeObject(ref publicKey);
            }

        }
        
        if (loaded)
        {
            // Registration uses the fixed usage mask 911 and stores objectId under the
            // SB_OBJPROP_ID name, like the other registrations in this class.
            InitRequest();
            template = new SBKMIPAttributes.TElKMIPTemplateAttribute();
            try
            {
                template.AddCryptographicUsageMask(911);
                template.AddCommonAttribute(SBUtils.__Global.StringOfBytes(SBCryptoProv.__Global.SB_OBJPROP_ID), objectId);
                kmipClient.RegisterObject(objectType, kmipObject, template, null);
                SendRequest();
            }
            finally
            {
                FreeObject(ref template);
            }

            if (sbx200jo.y(errorMessage))
            {
                result = objectIds[0];
            }
            else
            {
                sbx200jo.b(20971521, errorMessage);
            }

        }
        else
        {
            sbx200jo.b(20971524, "Invalid key");
        }

        return result;
    }

    /// <summary>
    /// Deletes an object in up to three requests. First it reads State and Deactivation Date. When
    /// the state equals 2, it sets a deactivation date one minute before the current time,
    /// modifying the existing date or adding a new one. Then it destroys the object. Each step runs
    /// PrepareConnection and InitRequest and checks errorMessage before going on.
    /// </summary>
    [sbx200jg("Remove")]
    public void Remove(string objectIdentifier)
    {
        string[] attributeNames = null;
        if (sbx200jo.y(objectIdentifier))
        {
            sbx200jo.b(1048577, "No unique identified specified");
        }
        
        PrepareConnection();
        InitRequest();
        SBUtils.__Global.SetLength(ref attributeNames, 2);
        attributeNames[0] = "State";
        attributeNames[1] = "Deactivation Date";
        kmipClient.GetAttributes(objectIdentifier, attributeNames, null);
        SendRequest();
        if (!sbx200jo.y(errorMessage))
        {
            sbx200jo.b(20971521, errorMessage);
        }
        
        if (objectState == 2)
        {
            PrepareConnection();
            InitRequest();
            // The date is taken from DateTimeNow moved back one minute, so it is already in the
            // past when the request is sent.
            SBKMIPAttributes.TElKMIPAttribute deactivationDate = new SBKMIPAttributes.TElKMIPDeactivationDateAttribute(SBUtils.__Global.DateTimeAddMinutes(SBUtils.__Global.DateTimeNow(), -1));
            try
            {
                if (hasDeactivationDate)
                {
                    kmipClient.ModifyAttribute(deactivationDate, objectIdentifier, null);
                }
                else
                {
                    kmipClient.AddAttribute(deactivationDate, objectIdentifier, null);
                }

                SendRequest();
            }
            finally
            {
                FreeObject(ref deactivationDate);
            }

            if (!sbx200jo.y(errorMessage))
            {
                sbx200jo.b(20971521, errorMessage);
            }
            
        }
        
        // The destroy request is sent whether or not the deactivation step ran.
        PrepareConnection();
        InitRequest();
        kmipClient.DestroyObject(objectIdentifier, null);
        SendRequest();
        if (!sbx200jo.y(errorMessage))
        {
            sbx200jo.b(20971521, errorMessage);
        }
        
    }

    /// <summary>
    /// Rebuilds objects from the server. It runs one locate per requested type flag, copies the
    /// identifiers after each one because the next locate overwrites objectIds, then sends a single
    /// request with one GetAttributes per identifier while collectingObjects is true. For example,
    /// objectTypes 5 locates certificates (1) and then public keys (4).
    /// </summary>
    [sbx200jg("GetList")]
    public void GetList(int objectTypes)
    {
        int index = 0;
        SBStringList.TElStringList identifiers = default(SBStringList.TElStringList);
        string[] attributeNames = null;
        objects.Clear();
        PrepareConnection();
        identifiers = new SBStringList.TElStringList();
        try
        {
            int lastIndex = 0;
            // Zero or a negative value locates every object without a filter. A positive value
            // that contains none of the bits 1, 2, 4 or 8, such as 16, locates nothing and leaves
            // objects empty.
            if (objectTypes > 0)
            {
                if ((objectTypes & 1) != 0)
                {
                    LocateObjects(1);
                    if (sbx200jo.y(errorMessage))
                    {
                        lastIndex = (objectIds != null ? objectIds.Length : 0) - 1;
                        index = 0;
                        if (index <= lastIndex)
                        {
                            lastIndex++;
                            do
                            {
                                identifiers.Add(objectIds[index]);
                                index++;
                            }
                            while (index != lastIndex);
                        }

                    }
                    else
                    {
                        sbx200jo.b(20971521, errorMessage);
                    }

                }
                
                if ((objectTypes & 2) != 0)
                {
                    LocateObjects(2);
                    if (sbx200jo.y(errorMessage))
                    {
                        lastIndex = (objectIds != null ? objectIds.Length : 0) - 1;
                        index = 0;
                        if (index <= lastIndex)
                        {
                            lastIndex++;
                            do
                            {
                                identifiers.Add(objectIds[index]);
                                index++;
                            }
                            while (index != lastIndex);
                        }

                    }
                    else
                    {
                        sbx200jo.b(20971521, errorMessage);
                    }

                }
                
                if ((objectTypes & 4) != 0)
                {
                    LocateObjects(4);
                    if (sbx200jo.y(errorMessage))
                    {
                        lastIndex = (objectIds != null ? objectIds.Length : 0) - 1;
                        index = 0;
                        if (index <= lastIndex)
                        {
                            lastIndex++;
                            do
                            {
                                identifiers.Add(objectIds[index]);
                                index++;
                            }
                            while (index != lastIndex);
                        }

                    }
                    else
                    {
                        sbx200jo.b(20971521, errorMessage);
                    }

                }
                
                if ((objectTypes & 8) != 0)
                {
                    LocateObjects(8);
                    if (sbx200jo.y(errorMessage))
                    {
                        lastIndex = (objectIds != null ? objectIds.Length : 0) - 1;
                        index = 0;
                        if (index <= lastIndex)
                        {
                            lastIndex++;
                            do
                            {
                                identifiers.Add(objectIds[index]);
                                index++;
                            }
                            while (index != lastIndex);
                        }

                    }
                    else
                    {
                        sbx200jo.b(20971521, errorMessage);
                    }

                }
                
            }
            else
            {
                LocateObjects(0);
                if (sbx200jo.y(errorMessage))
                {
                    lastIndex = (objectIds != null ? objectIds.Length : 0) - 1;
                    index = 0;
                    if (index <= lastIndex)
                    {
                        lastIndex++;
                        do
                        {
                            identifiers.Add(objectIds[index]);
                            index++;
                        }
                        while (index != lastIndex);
                    }

                }
                else
                {
                    sbx200jo.b(20971521, errorMessage);
                }

            }

            // The attribute pass runs only when at least one identifier was found. Each identifier
            // is asked for object type, signature algorithm, crypto algorithm, length and the
            // SB_OBJPROP_ID name.
            if (identifiers.Count > 0)
            {
                collectingObjects = true;
                try
                {
                    attributeNames = sbx200jo.a(attributeNames, 5);
                    attributeNames[0] = "Object Type";
                    attributeNames[1] = "Digital Signature Algorithm";
                    attributeNames[2] = "Cryptographic Algorithm";
                    attributeNames[3] = "Cryptographic Length";
                    attributeNames[4] = SBUtils.__Global.StringOfBytes(SBCryptoProv.__Global.SB_OBJPROP_ID);
                    // A single InitRequest followed by one GetAttributes per identifier puts all
                    // lookups into the same request, and one SendRequest sends them.
                    // HandleGetAttributesCompleted handles each response as it is processed.
                    InitRequest();
                    lastIndex = identifiers.Count - 1;
                    index = 0;
                    if (index <= lastIndex)
                    {
                        lastIndex++;
                        do
                        {
                            kmipClient.GetAttributes(identifiers[index], attributeNames, null);
                            index++;
                        }
                        while (index != lastIndex);
                    }

                    SendRequest();
                    if (!sbx200jo.y(errorMessage))
                    {
                        sbx200jo.b(20971521, errorMessage);
                    }

                }
                finally
                {
                    // The flag is cleared even when sending or reporting throws, so later state
                    // lookups never add entries to objects.
                    collectingObjects = false;
                }

            }
            
        }
        finally
        {
            FreeObject(ref identifiers);
        }

    }

    /// <summary>
    /// Signs the input with a server key and writes the signature to exactly one of outputFile or
    /// outputStream. With BlockSize above zero the data goes in chunks. For example, with 10 bytes
    /// and BlockSize 4, the chunks are 4 bytes (first), 4 bytes, then 2 bytes (last), with
    /// correlationValue carried between them. With BlockSize at 0 or at least the data length,
    /// neither flag is set and one request is sent.
    /// </summary>
    [sbx200jg("Sign")]
    public void Sign(string keyId)
    {
        Stream input = default(Stream);
        byte[] inputData = null;
        Stream output = default(Stream);
        SBKMIPAttributes.TElKMIPCryptographicParameters parameters = default(SBKMIPAttributes.TElKMIPCryptographicParameters);
        bool isFirst = default(bool);
        bool isLast = default(bool);
        if (sbx200jo.y(keyId))
        {
            sbx200jo.b(1048577, "No unique identified specified");
        }
        
        if (sbx200jo.y(inputFile) && inputStream == null)
        {
            sbx200jo.b(1048578, "Neither input filename nor an input stream have been provided");
        }
        
        if (!sbx200jo.y(inputFile) && inputStream != null)
        {
            sbx200jo.b(1048578, "Either input filename or input stream should be specified, but not both");
        }
        
        if (!sbx200jo.y(inputFile) && !File.Exists(inputFile))
        {
            sbx200jo.b(20971522, "The input file does not exist");
        }
        
        if (sbx200jo.y(outputFile) && outputStream == null)
        {
            sbx200jo.b(1048578, "Neither output filename nor output stream have been provided");
        }
        
        if (!sbx200jo.y(outputFile) && outputStream != null)
        {
            sbx200jo.b(1048578, "Either output filename or output stream should be specified, but not both");
        }
        
        if (!sbx200jo.y(inputFile))
        {
            input = sbx200ki.e(inputFile);
            try
            {
                inputData = SBStreams.__Global.StreamReadAll(input);
            }
            finally
            {
                FreeObject(ref input);
            }

        }
        else
        {
            input = inputStream;
            inputData = SBStreams.__Global.StreamReadAll(input);
        }

        PrepareConnection();
        // Results and the correlation value are reset so data from an earlier operation is neither
        // appended to nor sent.
        resultData = SBUtils.__Global.EmptyArray();
        correlationValue = SBUtils.__Global.EmptyArray();
        int offset = 0;
        do
        {
            isFirst = false;
            isLast = false;
            // chunkSize starts as the total length. The first and last tests compare against it,
            // and it is narrowed to the real chunk length only when chunking.
            int chunkSize = inputData != null ? inputData.Length : 0;
            if (blockSize > 0 && offset == 0 && blockSize < chunkSize)
            {
                isFirst = true;
            }
            
            if (blockSize > 0 && offset != 0 && (offset + blockSize) >= chunkSize)
            {
                isLast = true;
            }
            
            InitRequest();
            parameters = new SBKMIPAttributes.TElKMIPCryptographicParameters();
            try
            {
                try
                {
                    parameters.HashingAlgorithm = SBKMIPCommon.__Global.KMIPHashAlgorithm(sbx200kj.e(hashAlgorithm));
                    if (blockSize > 0)
                    {
                        // The chunk is the smaller of BlockSize and the bytes left, so the last
                        // piece can be shorter.
                        chunkSize = (int)(SBUtils.__Global.Min(blockSize, (long)((inputData != null ? inputData.Length : 0) - offset)));
                        kmipClient.Sign(keyId, parameters, SBUtils.__Global.CloneArray(inputData, offset, chunkSize), correlationValue, isFirst, isLast, null);
                    }
                    else
                    {
                        kmipClient.Sign(keyId, parameters, inputData, correlationValue, isFirst, isLast, null);
                    }

                    // offset moves forward before sending. The loop repeats while bytes remain and
                    // sbx200jo.y accepts errorMessage. Empty input sends one request with no data,
                    // and offset 0 ends the loop.
                    offset += chunkSize;
                    SendRequest();
                }
                catch (Exception ex)
                {
                    // A failure while building or sending a chunk is stored in errorMessage and
                    // stops the loop. It is then reported through the same path as a server
                    // failure.
                    errorMessage = ex.Message;
                    break;
                }

            }
            finally
            {
                FreeObject(ref parameters);
            }

        }
        while (offset < (inputData != null ? inputData.Length : 0) && sbx200jo.y(errorMessage));
        // Output is written only after all chunks succeed. A file named in outputFile is opened
        // through sbx200ki.d and released, while an outputStream is written and left open.
        if (sbx200jo.y(errorMessage))
        {
            if (!sbx200jo.y(outputFile))
            {
                output = sbx200ki.d(outputFile);
                try
                {
                    SBStreams.__Global.StreamWrite(output, resultData);
                }
                finally
                {
                    FreeObject(ref output);
                }

            }
            else
            {
                output = outputStream;
                SBStreams.__Global.StreamWrite(output, resultData);
            }
            
        }
        else
        {
            sbx200jo.b(20971521, errorMessage);
        }

    }

    /// <summary>
    /// Verifies a signature with a server key. The signature comes from the input pair and the
    /// signed data from the data pair, each read whole, and they are sent in one request without
    /// chunking. The outcome is left in signatureValidationResult, which is set back to 1 before
    /// sending.
    /// </summary>
    [sbx200jg("Verify")]
    public void Verify(string keyId)
    {
        Stream dataInput = default(Stream);
        byte[] data = null;
        Stream signatureInput = default(Stream);
        byte[] signature = null;
        SBKMIPAttributes.TElKMIPCryptographicParameters parameters = default(SBKMIPAttributes.TElKMIPCryptographicParameters);
        if (sbx200jo.y(keyId))
        {
            sbx200jo.b(1048577, "No unique identified specified");
        }
        
        if (sbx200jo.y(inputFile) && inputStream == null)
        {
            sbx200jo.b(1048578, "Neither input filename nor an input stream have been provided");
        }
        
        if (!sbx200jo.y(inputFile) && inputStream != null)
        {
            sbx200jo.b(1048578, "Either input filename or input stream should be specified, but not both");
        }
        
        if (!sbx200jo.y(inputFile) && !File.Exists(inputFile))
        {
            sbx200jo.b(20971522, "The input file does not exist");
        }
        
        if (sbx200jo.y(dataFile) && dataStream == null)
        {
            sbx200jo.b(1048578, "Neither data filename nor a data stream have been provided");
        }
        
        if (!sbx200jo.y(dataFile) && dataStream != null)
        {
            sbx200jo.b(1048578, "Either data filename or data stream should be specified, but not both");
        }
        
        if (!sbx200jo.y(dataFile) && !File.Exists(dataFile))
        {
            sbx200jo.b(20971522, "Data file does not exist");
        }
        
        signatureValidationResult = 1;
        resultData = SBUtils.__Global.EmptyArray();
        correlationValue = SBUtils.__Global.EmptyArray();
        if (!sbx200jo.y(inputFile))
        {
            signatureInput = sbx200ki.e(inputFile);
            try
            {
                signature = SBStreams.__Global.StreamReadAll(signatureInput);
            }
            finally
            {
                FreeObject(ref signatureInput);
            }

        }
        else
        {
            signatureInput = inputStream;
            signature = SBStreams.__Global.StreamReadAll(signatureInput);
        }

        if (!sbx200jo.y(dataFile))
        {
            dataInput = sbx200ki.e(dataFile);
            try
            {
                data = SBStreams.__Global.StreamReadAll(dataInput);
            }
            finally
            {
                FreeObject(ref dataInput);
            }

        }
        else
        {
            dataInput = dataStream;
            data = SBStreams.__Global.StreamReadAll(dataInput);
        }

        PrepareConnection();
        InitRequest();
        parameters = new SBKMIPAttributes.TElKMIPCryptographicParameters();
        try
        {
            parameters.HashingAlgorithm = SBKMIPCommon.__Global.KMIPHashAlgorithm(sbx200kj.e(hashAlgorithm));
            // The verify request is not chunked: the first and last flags are false and no
            // correlation value is passed.
            kmipClient.SignatureVerify(keyId, parameters, data, signature, null, false, false, null);
            SendRequest();
        }
        finally
        {
            FreeObject(ref parameters);
        }

        if (!sbx200jo.y(errorMessage))
        {
            sbx200jo.b(20971521, errorMessage);
        }
        
    }

    /// <summary>
    /// Encrypts the input with a server key and writes the ciphertext to exactly one of outputFile
    /// or outputStream. Chunking follows the same rules and flags as Sign. Each chunk also carries
    /// the optional cipher mode, padding, tag length, random IV flag and ivCounterNonce, and the
    /// handler appends each chunk's output to resultData.
    /// </summary>
    [sbx200jg("Encrypt")]
    public void Encrypt(string keyId)
    {
        Stream input = default(Stream);
        byte[] inputData = null;
        Stream output = default(Stream);
        SBKMIPAttributes.TElKMIPCryptographicParameters parameters = default(SBKMIPAttributes.TElKMIPCryptographicParameters);
        bool isFirst = default(bool);
        bool isLast = default(bool);
        if (sbx200jo.y(keyId))
        {
            sbx200jo.b(1048577, "No unique identified specified");
        }
        
        if (sbx200jo.y(inputFile) && inputStream == null)
        {
            sbx200jo.b(1048578, "Neither input filename nor an input stream have been provided");
        }
        
        if (!sbx200jo.y(inputFile) && inputStream != null)
        {
            sbx200jo.b(1048578, "Either input filename or input stream should be specified, but not both");
        }
        
        if (!sbx200jo.y(inputFile) && !File.Exists(inputFile))
        {
            sbx200jo.b(20971522, "The input file does not exist");
        }
        
        if (sbx200jo.y(outputFile) && outputStream == null)
        {
            sbx200jo.b(1048578, "Neither output filename nor output stream have been provided");
        }
        
        if (!sbx200jo.y(outputFile) && outputStream != null)
        {
            sbx200jo.b(1048578, "Either output filename or output stream should be specified, but not both");
        }
        
        if (!sbx200jo.y(inputFile))
        {
            input = sbx200ki.e(inputFile);
            try
            {
                inputData = SBStreams.__Global.StreamReadAll(input);
            }
            finally
            {
                FreeObject(ref input);
            }

        }
        else
        {
            input = inputStream;
            inputData = SBStreams.__Global.StreamReadAll(input);
        }

        PrepareConnection();
        resultData = SBUtils.__Global.EmptyArray();
        correlationValue = SBUtils.__Global.EmptyArray();
        int offset = 0;
        do
        {
            isFirst = false;
            isLast = false;
            int chunkSize = inputData != null ? inputData.Length : 0;
            if (blockSize > 0 && offset == 0 && blockSize < chunkSize)
            {
                isFirst = true;
            }
            
            if (blockSize > 0 && offset != 0 && (offset + blockSize) >= chunkSize)
            {
                isLast = true;
            }
            
            InitRequest();
            parameters = new SBKMIPAttributes.TElKMIPCryptographicParameters();
            try
            {
                try
                {
                    // Optional settings are added only when configured, so with all defaults the
                    // server receives parameters without mode, padding, tag length or random IV.
                    if (!sbx200jo.y(blockCipherMode))
                    {
                        parameters.BlockCipherMode = sbx200pi.c(blockCipherMode);
                    }
                    
                    if (!sbx200jo.y(paddingMethod))
                    {
                        parameters.PaddingMethod = sbx200pi.b(paddingMethod);
                    }
                    
                    if (tagLength > 0)
                    {
                        parameters.TagLength = tagLength;
                    }
                    
                    if (randomIVSet)
                    {
                        parameters.RandomIV = randomIV;
                    }
                    
                    if (blockSize > 0)
                    {
                        chunkSize = (int)(SBUtils.__Global.Min(blockSize, (long)((inputData != null ? inputData.Length : 0) - offset)));
                        // The same ivCounterNonce goes with every chunk, and correlationValue
                        // carries what the previous response returned.
                        kmipClient.Encrypt(keyId, parameters, SBUtils.__Global.CloneArray(inputData, offset, chunkSize), ivCounterNonce, correlationValue, isFirst, isLast, null);
                    }
                    else
                    {
                        kmipClient.Encrypt(keyId, parameters, inputData, ivCounterNonce, correlationValue, isFirst, isLast, null);
                    }

                    offset += chunkSize;
                    SendRequest();
                }
                catch (Exception ex)
                {
                    errorMessage = ex.Message;
                    break;
                }

            }
            finally
            {
                FreeObject(ref parameters);
            }

        }
        while (offset < (inputData != null ? inputData.Length : 0) && sbx200jo.y(errorMessage));
        if (sbx200jo.y(errorMessage))
        {
            if (!sbx200jo.y(outputFile))
            {
                output = sbx200ki.d(outputFile);
                try
                {
                    SBStreams.__Global.StreamWrite(output, resultData);
                }
                finally
                {
                    FreeObject(ref output);
                }

            }
            else
            {
                output = outputStream;
                SBStreams.__Global.StreamWrite(output, resultData);
            }
            
        }
        else
        {
            sbx200jo.b(20971521, errorMessage);
        }

    }

    /// <summary>
    /// Mirror of Encrypt for decryption. It uses the same input and output rules, chunk flags and
    /// optional cipher parameters, and each chunk's plaintext is appended to resultData before the
    /// whole is written out.
    /// </summary>
    [sbx200jg("Decrypt")]
    public void Decrypt(string keyId)
    {
        Stream input = default(Stream);
        byte[] inputData = null;
        Stream output = default(Stream);
        SBKMIPAttributes.TElKMIPCryptographicParameters parameters = default(SBKMIPAttributes.TElKMIPCryptographicParameters);
        bool isFirst = default(bool);
        bool isLast = default(bool);
        if (sbx200jo.y(keyId))
        {
            sbx200jo.b(1048577, "No unique identified specified");
        }
        
        if (sbx200jo.y(inputFile) && inputStream == null)
        {
            sbx200jo.b(1048578, "Neither input filename nor an input stream have been provided");
        }
        
        if (!sbx200jo.y(inputFile) && inputStream != null)
        {
            sbx200jo.b(1048578, "Either input filename or input stream should be specified, but not both");
        }
        
        if (!sbx200jo.y(inputFile) && !File.Exists(inputFile))
        {
            sbx200jo.b(20971522, "The input file does not exist");
        }
        
        if (sbx200jo.y(outputFile) && outputStream == null)
        {
            sbx200jo.b(1048578, "Neither output filename nor output stream have been provided");
        }
        
        if (!sbx200jo.y(outputFile) && outputStream != null)
        {
            sbx200jo.b(1048578, "Either output filename or output stream should be specified, but not both");
        }
        
        if (!sbx200jo.y(inputFile))
        {
            input = sbx200ki.e(inputFile);
            try
            {
                inputData = SBStreams.__Global.StreamReadAll(input);
            }
            finally
            {
                FreeObject(ref input);
            }

        }
        else
        {
            input = inputStream;
            inputData = SBStreams.__Global.StreamReadAll(input);
        }

        PrepareConnection();
        resultData = SBUtils.__Global.EmptyArray();
        correlationValue = SBUtils.__Global.EmptyArray();
        int offset = 0;
        do
        {
            isFirst = false;
            isLast = false;
            int chunkSize = inputData != null ? inputData.Length : 0;
            if (blockSize > 0 && offset == 0 && blockSize < chunkSize)
            {
                isFirst = true;
            }
            
            if (blockSize > 0 && offset != 0 && (offset + blockSize) >= chunkSize)
            {
                isLast = true;
            }
            
            InitRequest();
            parameters = new SBKMIPAttributes.TElKMIPCryptographicParameters();
            try
            {
                try
                {
                    if (!sbx200jo.y(blockCipherMode))
                    {
                        parameters.BlockCipherMode = sbx200pi.c(blockCipherMode);
                    }
                    
                    if (!sbx200jo.y(paddingMethod))
                    {
                        parameters.PaddingMethod = sbx200pi.b(paddingMethod);
                    }
                    
                    if (tagLength > 0)
                    {
                        parameters.TagLength = tagLength;
                    }
                    
                    if (randomIVSet)
                    {
                        parameters.RandomIV = randomIV;
                    }
                    
                    if (blockSize > 0)
                    {
                        chunkSize = (int)(SBUtils.__Global.Min(blockSize, (long)((inputData != null ? inputData.Length : 0) - offset)));
                        // Each chunk is a CloneArray slice of inputData from offset, so the whole
                        // ciphertext stays in memory for the entire loop.
                        kmipClient.Decrypt(keyId, parameters, SBUtils.__Global.CloneArray(inputData, offset, chunkSize), ivCounterNonce, correlationValue, isFirst, isLast, null);
                    }
                    else
                    {
                        kmipClient.Decrypt(keyId, parameters, inputData, ivCounterNonce, correlationValue, isFirst, isLast, null);
                    }

                    offset += chunkSize;
                    SendRequest();
                }
                catch (Exception ex)
                {
                    errorMessage = ex.Message;
                    break;
                }

            }
            finally
            {
                FreeObject(ref parameters);
            }

        }
        while (offset < (inputData != null ? inputData.Length : 0) && sbx200jo.y(errorMessage));
        if (sbx200jo.y(errorMessage))
        {
            if (!sbx200jo.y(outputFile))
            {
                output = sbx200ki.d(outputFile);
                try
                {
                    SBStreams.__Global.StreamWrite(output, resultData);
                }
                finally
                {
                    FreeObject(ref output);
                }

            }
            else
            {
                output = outputStream;
                SBStreams.__Global.StreamWrite(output, resultData);
            }
            
        }
        else
        {
            sbx200jo.b(20971521, errorMessage);
        }

    }

    /// <summary>
    /// The public properties below only forward to the Get/Set methods. Checks happen in those
    /// methods, as in SetEncoderType, or when an operation runs.
    /// </summary>
    public string Host
    {
        get
        {
            return GetHost();
        }

        set
        {
            SetHost(value);
        }
    }
    
    public int Port
    {
        get
        {
            return GetPort();
        }

        set
        {
            SetPort(value);
        }
    }
    
    public string Username
    {
        get
        {
            return GetUsername();
        }

        set
        {
            SetUsername(value);
        }
    }
    
    public string Password
    {
        get
        {
            return GetPassword();
        }

        set
        {
            SetPassword(value);
        }
    }
    
    /// <summary>
    /// Assigning goes through SetEncoderType, so values outside 0 to 2 never reach encoderType.
    /// </summary>
    [sbx200jl("KMIPEncoderType")]
    public int EncoderType
    {
        get
        {
            return GetEncoderType();
        }

        set
        {
            SetEncoderType(value);
        }
    }
    
    public string InputFile
    {
        get
        {
            return GetInputFile();
        }

        set
        {
            SetInputFile(value);
        }
    }
    
    public string DataFile
    {
        get
        {
            return GetDataFile();
        }

        set
        {
            SetDataFile(value);
        }
    }
    
    public string OutputFile
    {
        get
        {
            return GetOutputFile();
        }

        set
        {
            SetOutputFile(value);
        }
    }
    
    public Stream InputStream
    {
        get
        {
            return GetInputStream();
        }

        set
        {
            SetInputStream(value);
        }
    }
    
    public Stream DataStream
    {
        get
        {
            return GetDataStream();
        }

        set
        {
            SetDataStream(value);
        }
    }
    
    public Stream OutputStream
    {
        get
        {
            return GetOutputStream();
        }

        set
        {
            SetOutputStream(value);
        }
    }
    
    /// <summary>
    /// Assigning stores a new sbx200w built from the value through j, not the caller's instance,
    /// and assigning null releases the current one.
    /// </summary>
    public sbx200w PinnedCert
    {
        get
        {
            return GetPinnedCert();
        }

        set
        {
            SetPinnedCert(value);
        }
    }
    
    public sbx200a4 PinnedCertRequest
    {
        get
        {
            return GetPinnedCertRequest();
        }

        set
        {
            SetPinnedCertRequest(value);
        }
    }
    
    /// <summary>
    /// Read-only view of the collection that GetList fills. Callers see it change in place on the
    /// next GetList.
    /// </summary>
    public sbx200cm Objects
    {
        get
        {
            return GetObjects();
        }
    }
    
    public int SignatureValidationResult
    {
        get
        {
            return GetSignatureValidationResult();
        }
    }
    
    public sbx200ae Proxy
    {
        get
        {
            return GetProxy();
        }
    }
    
    public sbx200af SocketSettings
    {
        get
        {
            return GetSocketSettings();
        }
    }
    
    public sbx200ag TLSSettings
    {
        get
        {
            return GetTLSSettings();
        }
    }
    
    public sbx200u TLSClientChain
    {
        get
        {
            return GetTLSClientChain();
        }

        set
        {
            SetTLSClientChain(value);
        }
    }
    
    public sbx200u TLSServerChain
    {
        get
        {
            return GetTLSServerChain();
        }
    }
    
    public sbx200ab ExternalCrypto
    {
        get
        {
            return GetExternalCrypto();
        }
    }
    
}
