/*
 * Builds time-stamp requests and parses time-stamp replies for a client that an abstract Timestamp
 * method drives. A request goes through CreateRequest, which builds the RFC 3161 DER structure
 * and, unless RequestFormat is 1, wraps that structure in a CMS signature made by
 * TElMessageSigner. A reply goes through ProcessReply, which base64-decodes the reply if needed,
 * reads the status, failure info and status string, and passes the token to ParseReplyCMS. After
 * that, MatchTSPRequirements checks the parsed FTSPInfo against the nonce, the hash and the
 * certificate settings. The bits of Options change several of these steps, and JustProcessReply
 * sets two of them before parsing a reply on its own.
 */
using System;
namespace SBTSPClient {
    [SBTypes.PopulateAsyncMethods(true)]
    public abstract class TElCustomTSPClient : SBTSPCommon.TElTSPClass {
        protected TElClientTSPInfo FTSPInfo;
        protected int FHashAlgorithm;
        protected int FCMSSignHashAlgorithm;
        protected bool FIncludeCertificates;
        protected byte[] FReqPolicy;
        protected int FOptions;
        protected int FRequestFormat;
        protected SBCustomCertStorage.TElCustomCertStorage FCertStorage;
        protected byte[] FReplyBlob;
        protected TSBTSPBeforeSignEvent FOnBeforeSign;
        protected SBCustomCertStorage.TSBCertificateValidationEvent FOnCertificateValidate;
        protected TSBTSPErrorEvent FOnTSPError;
        /// <summary>
        /// Contract for subclasses: take the already-hashed data and return a result code, passing
        /// the server status, failure info and token back through the ref parameters.
        /// </summary>
        public abstract int Timestamp(byte[] HashedData, ref int ServerResult, ref int FailureInfo, ref byte[] ReplyCMS);
        /// <summary>
        /// Raises OnTSPError only when a handler is attached; callers that have no status text
        /// leave StatusString empty.
        /// </summary>
        protected void DoTSPError(int ResultCode, int ServerResult, int FailureInfo, string StatusString = "") {
            if (FOnTSPError != null) {
                FOnTSPError.Invoke(this, ResultCode, ServerResult, FailureInfo, StatusString);
            }
        }
        /// <summary>
        /// DoContinue is forced to true before the handler runs, so with no handler attached
        /// ParseReplyCMS never turns a failed check into error 8204. With several handlers, each
        /// one sees the ref values left by the one before it.
        /// </summary>
        protected virtual void DoCertificateValidate(SBX509.TElX509Certificate Certificate, SBCustomCertStorage.TElCustomCertStorage AdditionalCertificates, ref SBX509.TSBCertificateValidity Validity, ref int Reason, ref bool DoContinue) {
            DoContinue = true;
            if (FOnCertificateValidate != null) {
                FOnCertificateValidate.Invoke(this, Certificate, AdditionalCertificates, ref Validity, ref Reason, ref DoContinue);
            }
        }
        protected int CreateRequest(byte[] HashedData, ref byte[] Request) {
            // Reseeds the library's shared random generator before any request bytes are built.
            SBRandom.__Global.SBRndSeed(SBUtils.__Global.EmptyArray());
            int result;
            // RequestFormat 1 sends the bare DER request; any other value sends the same request
            // wrapped in a CMS signature.
            if (FRequestFormat == 1) {
                result = CreateRequestRFC3161(HashedData, ref Request);
            } else {
                result = CreateRequestCMS(HashedData, ref Request);
            }
            return result;
        }
        /// <summary>
        /// Encodes the request as a DER SEQUENCE in a fixed order: version integer 1, message
        /// imprint, optional policy OID, optional nonce, and the certReq boolean taken from
        /// IncludeCertificates. Always returns 0 and writes the encoding to Request.
        /// </summary>
        protected int CreateRequestRFC3161(byte[] HashedData, ref byte[] Request) {
            byte[] request;
            SBLists.TElByteArrayList items = new SBLists.TElByteArrayList();
            object itemsObject;
            try {
                items.Add(SBASN1.__Global.WriteInteger(1, (byte)2));
                items.Add(MessageImprint(HashedData));
                int policyLength = FReqPolicy != null ? FReqPolicy.Length : 0;
                // The policy OID goes in when one is set, or when bit 1 of Options is on even if
                // the policy is empty.
                if (policyLength > 0 || (1 & Options) == 1) {
                    items.Add(SBASN1.__Global.WriteOID(FReqPolicy));
                }
                byte[] nonce = FTSPInfo.Nonce;
                int nonceLength = nonce != null ? nonce.Length : 0;
                if (nonceLength != 0) {
                    int storedNonceLength = FTSPInfo.FNonce != null ? FTSPInfo.FNonce.Length : 0;
                    // A stored nonce longer than 8 bytes is cut to its first 8 bytes in place, so
                    // the later comparison in MatchTSPRequirements uses the value that was
                    // actually sent; for example, a 12-byte nonce keeps bytes 0 to 7.
                    if (storedNonceLength > 8) {
                        SBUtils.__Global.SetLength(ref FTSPInfo.FNonce, 8);
                    }
                    // Tag 2 writes the nonce bytes as a primitive INTEGER without changing them.
                    items.Add(SBASN1.__Global.WritePrimitive(2, FTSPInfo.FNonce));
                }
                items.Add(SBASN1.__Global.WriteBoolean(FIncludeCertificates));
                request = SBASN1.__Global.WriteListSequence(items);
            } finally {
                // The list is freed by passing it by reference as an object and then casting it
                // back, because FreeAndNil takes an object reference.
                itemsObject = items;
                SBUtils.__Global.FreeAndNil(ref itemsObject);
                items = (SBLists.TElByteArrayList)itemsObject;
            }
            Request = request;
            int result = 0;
            return result;
        }
        /// <summary>
        /// Builds the plain request, then signs it with the CMS hash algorithm and the certificates
        /// in CertStorage, and always includes the signer certificates. The result code comes from
        /// the second Sign call.
        /// </summary>
        protected int CreateRequestCMS(byte[] HashedData, ref byte[] Request) {
            byte[] plainRequest = null;
            CreateRequestRFC3161(HashedData, ref plainRequest);
            SBMessages.TElMessageSigner signer = new SBMessages.TElMessageSigner();
            int size, result;
            try {
                signer.HashAlgorithm = FCMSSignHashAlgorithm;
                signer.CertStorage = FCertStorage;
                signer.IncludeCertificates = true;
                signer.UseUndefSize = false;
                // OnBeforeSign gets the configured signer just before signing, so a handler can
                // change its settings.
                if (FOnBeforeSign != null) {
                    FOnBeforeSign.Invoke(this, signer);
                }
                // The first Sign call starts with size 0 and is used only to learn the output
                // size; the buffer is then sized and signed again for real, and trimmed to the
                // size the second call reports.
                size = 0;
                signer.Sign(plainRequest, ref Request, ref size, false);
                SBUtils.__Global.SetLength(ref Request, size);
                result = signer.Sign(plainRequest, ref Request, ref size, false);
                SBUtils.__Global.SetLength(ref Request, size);
            } finally {
                object signerObject = signer;
                SBUtils.__Global.FreeAndNil(ref signerObject);
                signer = (SBMessages.TElMessageSigner)signerObject;
                // The unsigned request is released in finally, so it is discarded even when
                // signing throws.
                SBUtils.__Global.ReleaseArray(ref plainRequest);
            }
            return result;
        }
        /// <summary>
        /// Builds the MessageImprint: an inner SEQUENCE holding only the OID for HashAlgorithm,
        /// with no parameters, wrapped with the hash as an OCTET STRING in an outer SEQUENCE. The
        /// hash is taken as given, and its length is not checked against the algorithm.
        /// </summary>
        protected byte[] MessageImprint(byte[] HashedData) {
            SBLists.TElByteArrayList items = new SBLists.TElByteArrayList();
            byte[] encoded;
            object itemsObject;
            try {
                items.Add(SBASN1.__Global.WriteOID(SBConstants.__Global.GetOIDByHashAlgorithm(FHashAlgorithm)));
                encoded = SBASN1.__Global.WriteListSequence(items);
            } finally {
                itemsObject = items;
                SBUtils.__Global.FreeAndNil(ref itemsObject);
                items = (SBLists.TElByteArrayList)itemsObject;
            }
            // A new list is needed here because the first one was freed in the previous finally
            // block.
            items = new SBLists.TElByteArrayList();
            try {
                items.Add(encoded);
                items.Add(SBASN1.__Global.WriteOctetString(HashedData));
                encoded = SBASN1.__Global.WriteListSequence(items);
            } finally {
                itemsObject = items;
                SBUtils.__Global.FreeAndNil(ref itemsObject);
                items = (SBLists.TElByteArrayList)itemsObject;
            }
            return encoded;
        }
        /// <summary>
        /// Returns 0 when a bare status says granted (0 or 1), 81925 for any other status, and
        /// 83973 when the structure cannot be read. When a token is present, the result comes from
        /// ParseReplyCMS instead.
        /// </summary>
        protected int ProcessReply(byte[] Reply, out int ServerResult, out int FailureInfo, out byte[] ReplyCMS, out string StatusString) {
            byte[] replyData = null;
            SBRandom.__Global.SBRndSeed(SBUtils.__Global.EmptyArray());
            int result;
            try {
                StatusString = "";
                int replyLength = Reply != null ? Reply.Length : 0;
                int dataLength = replyLength;
                // Unicode base64 is tested before plain base64; input that is neither is parsed as
                // raw DER. Decoding writes into a buffer as long as the input and then trims it to
                // the decoded length that is returned.
                if (SBPEM.__Global.IsBase64UnicodeSequence(Reply, 0, replyLength)) {
                    SBUtils.__Global.SetLength(ref replyData, replyLength);
                    SBEncoding.__Global.Base64UnicodeDecode(Reply, ref replyData, ref dataLength);
                    SBUtils.__Global.SetLength(ref replyData, dataLength);
                } else if (SBPEM.__Global.IsBase64Sequence(Reply, 0, replyLength)) {
                    SBUtils.__Global.SetLength(ref replyData, replyLength);
                    SBEncoding.__Global.Base64Decode(Reply, ref replyData, ref dataLength);
                    SBUtils.__Global.SetLength(ref replyData, dataLength);
                } else {
                    replyData = Reply;
                }
                // 83973 is the default result, so every early return below reports it unless a
                // later step replaces it.
                result = 83973;
                ReplyCMS = SBUtils.__Global.EmptyArray();
                ServerResult = 0;
                FailureInfo = 0;
                // ReplyBlob keeps a copy of the decoded bytes before parsing, so it is filled even
                // when parsing fails.
                FReplyBlob = SBUtils.__Global.CloneArray(replyData);
                try {
                    SBASN1Tree.TElASN1ConstrainedTag root = SBASN1Tree.TElASN1ConstrainedTag.CreateInstance();
                    try {
                        try {
                            // LoadFromBufferSingle returning -1 means the buffer could not be read
                            // as one element.
                            if (root.LoadFromBufferSingle(replyData) == -1) {
                                return result;
                            }
                        } catch (System.Exception ex) {
                            if (SBBaseClasses.__Global.DefaultExceptionHandler(ex, InternalObjectID)) {
                                throw;
                            }
                            return result;
                        }
                        if (root.Count == 0) {
                            return result;
                        }
                        SBASN1Tree.TElASN1ConstrainedTag response = root.GetField(0) as SBASN1Tree.TElASN1ConstrainedTag;
                        if (response == null || !response.IsConstrained) {
                            return result;
                        }
                        if (response.Count < 1) {
                            return result;
                        }
                        SBASN1Tree.TElASN1CustomTag firstField = response.GetField(0);
                        if (firstField == null) {
                            return result;
                        }
                        // When the first element of the outer SEQUENCE is primitive, the reply is
                        // treated as a bare CMS token with no status wrapper. In that case only
                        // success or error 8204 from ParseReplyCMS is kept, any other code becomes
                        // 83973, and ReplyCMS is copied from the Reply argument as it was passed
                        // in.
                        if (!firstField.IsConstrained) {
                            result = ParseReplyCMS(replyData);
                            if (result != 0 && result != 8204) {
                                result = 83973;
                            } else {
                                ReplyCMS = SBUtils.__Global.CloneArray(Reply);
                            }
                            return result;
                        }
                        SBASN1Tree.TElASN1ConstrainedTag statusInfo = firstField as SBASN1Tree.TElASN1ConstrainedTag;
                        if (statusInfo == null || !statusInfo.IsConstrained) {
                            return result;
                        }
                        SBASN1Tree.TElASN1SimpleTag simpleTag = statusInfo.GetField(0) as SBASN1Tree.TElASN1SimpleTag;
                        // The status value must be a primitive INTEGER (tag 2), and it becomes
                        // ServerResult.
                        if (simpleTag == null || simpleTag.IsConstrained || simpleTag.TagId != 2) {
                            return result;
                        }
                        ServerResult = SBASN1Tree.__Global.ASN1ReadInteger(simpleTag);
                        SBASN1Tree.TElASN1CustomTag field = statusInfo.GetField(1);
                        // A constructed second field is read as the status text sequence, and only
                        // its first string is used. When the second field is missing, the third
                        // field is tried for the failure info instead.
                        if (field != null && field.IsConstrained) {
                            field = (field as SBASN1Tree.TElASN1ConstrainedTag).GetField(0);
                            if (field != null && !field.IsConstrained) {
                                simpleTag = field as SBASN1Tree.TElASN1SimpleTag;
                                StatusString = SBASN1Tree.__Global.ASN1ReadString(simpleTag.Content, simpleTag.TagId);
                            }
                        } else if (field == null || field.IsConstrained) {
                            field = statusInfo.GetField(2);
                        }
                        if (field != null && !field.IsConstrained) {
                            simpleTag = field as SBASN1Tree.TElASN1SimpleTag;
                        } else {
                            simpleTag = null;
                        }
                        // Failure info is read only from a primitive BIT STRING (tag 3); otherwise
                        // FailureInfo stays 0.
                        if (simpleTag != null && simpleTag.TagId == 3) {
                            FailureInfo = SBASN1Tree.__Global.ASN1ReadInteger(simpleTag);
                        }
                        SBASN1Tree.TElASN1ConstrainedTag token = response.GetField(1) as SBASN1Tree.TElASN1ConstrainedTag;
                        // The token element is written back out to bytes in two passes: the first
                        // pass with size 0 gets the length, and the second fills a buffer of that
                        // length. The result then comes straight from ParseReplyCMS, whatever
                        // ServerResult was.
                        if (token != null && token.IsConstrained) {
                            int size = 0;
                            SBUtils.__Global.SetLength(ref ReplyCMS, size);
                            token.SaveToBuffer(ref ReplyCMS, ref size);
                            SBUtils.__Global.SetLength(ref ReplyCMS, size);
                            token.SaveToBuffer(ref ReplyCMS, ref size);
                            SBUtils.__Global.SetLength(ref ReplyCMS, size);
                            result = ParseReplyCMS(ReplyCMS);
                            return result;
                        }
                    } finally {
                        object rootObject = root;
                        SBUtils.__Global.FreeAndNil(ref rootObject);
                        root = (SBASN1Tree.TElASN1ConstrainedTag)rootObject;
                    }
                } catch (System.Exception ex) {
                    // The shared exception handler decides whether to rethrow. When it does not,
                    // the reply counts as rejected with status 2 and failure info 25, so the code
                    // below returns 81925.
                    if (SBBaseClasses.__Global.DefaultExceptionHandler(ex, InternalObjectID)) {
                        throw;
                    }
                    ServerResult = 2;
                    FailureInfo = 25;
                }
                // This point is reached only when no token was found or when an exception was
                // swallowed.
                if (ServerResult == 0 || ServerResult == 1) {
                    result = 0;
                } else {
                    result = 81925;
                }
            } finally {
                // The decoded buffer is released on every return path, including the early returns
                // inside the try.
                SBUtils.__Global.ReleaseArray(ref replyData);
            }
            return result;
        }
        /// <summary>
        /// Checks run in a fixed order and the first failure wins: nonce mismatch gives 83975, a
        /// wrong imprint gives 83974, and certificates received when none were requested give
        /// 83976. Call this after ParseReplyCMS has filled TSPInfo.
        /// </summary>
        protected int MatchTSPRequirements(byte[] HashedData) {
            int result = 0;
            // Bit 4 of Options skips the nonce check. Zeros are trimmed from both nonces first, so
            // values that differ only in zero bytes removed by TrimZeros still match.
            if ((4 & Options) == 0 && !SBUtils.__Global.CompareMem(SBUtils.__Global.TrimZeros(FTSPInfo.Nonce), SBUtils.__Global.TrimZeros(FTSPInfo.ResponseNonce))) {
                result = 83975;
            } else if (!ValidateImprint(FHashAlgorithm, HashedData, FTSPInfo.FMessageImprint)) {
                result = 83974;
            } else if (!IncludeCertificates && TSPInfo.Certificates.Count > 0) {
                result = 83976;
            }
            return result;
        }
        protected void SetCertStorage(SBCustomCertStorage.TElCustomCertStorage Value) {
            // Only the reference is kept; Destroy clears it without freeing the storage.
            FCertStorage = Value;
        }
        protected void SetReqPolicy(byte[] V) {
            // The policy is cloned, so later changes to the caller's array do not change the
            // request.
            FReqPolicy = SBUtils.__Global.CloneArray(V);
        }
        /// <summary>
        /// Defaults: request format 1, which sends the bare DER request; certificates requested; no
        /// options; an empty policy; and the same hash algorithm for the imprint and for CMS
        /// signing. FTSPInfo gets this client as its owner.
        /// </summary>
        public TElCustomTSPClient(SBBaseClasses.TSBComponentBase Owner) {
            FTSPInfo = new TElClientTSPInfo();
            FTSPInfo.FOwner = this;
            IncludeCertificates = true;
            FHashAlgorithm = 28929;
            FCMSSignHashAlgorithm = 28929;
            FReqPolicy = SBUtils.__Global.EmptyArray();
            FOptions = 0;
            FRequestFormat = 1;
            FReplyBlob = SBUtils.__Global.EmptyArray();
        }
        public TElCustomTSPClient() : this((SBBaseClasses.TSBComponentBase)null) {
        }
        public override void Destroy() {
            // FTSPInfo is owned and freed here; the certificate storage is only dereferenced.
            object infoObject = FTSPInfo;
            SBUtils.__Global.FreeAndNil(ref infoObject);
            FTSPInfo = (TElClientTSPInfo)infoObject;
            SBUtils.__Global.ReleaseArray(ref FReqPolicy);
            FCertStorage = null;
            base.Destroy();
        }
        public int JustProcessReply(byte[] Reply, out int ServerResult, out int FailureInfo, out byte[] ReplyCMS, out string StatusString) {
            // Bits 4 and 2 turn off the nonce check and bad-signature rejection, which suits a
            // reply with no matching request. They stay set in Options after the call returns.
            FOptions = FOptions | 4 | 2;
            int result = ProcessReply(Reply, out ServerResult, out FailureInfo, out ReplyCMS, out StatusString);
            return result;
        }
        public TElClientTSPInfo TSPInfo {
            get {
                return FTSPInfo;
            }
        }
        public byte[] ReplyBlob {
            get {
                return FReplyBlob;
            }
        }
        public byte[] ReqPolicy {
            get {
                return FReqPolicy;
            }
            set {
                SetReqPolicy(value);
            }
        }
        public int HashAlgorithm {
            get {
                return FHashAlgorithm;
            }
            set {
                FHashAlgorithm = value;
            }
        }
        public int CMSSignHashAlgorithm {
            get {
                return FCMSSignHashAlgorithm;
            }
            set {
                FCMSSignHashAlgorithm = value;
            }
        }
        public bool IncludeCertificates {
            get {
                return FIncludeCertificates;
            }
            set {
                FIncludeCertificates = value;
            }
        }
        public int Options {
            get {
                return FOptions;
            }
            set {
                FOptions = value;
            }
        }
        public int RequestFormat {
            get {
                return FRequestFormat;
            }
            set {
                FRequestFormat = value;
            }
        }
        public SBCustomCertStorage.TElCustomCertStorage CertStorage {
            get {
                return FCertStorage;
            }
            set {
                SetCertStorage(value);
            }
        }
        public event SBCustomCertStorage.TSBCertificateValidationEvent OnCertificateValidate {
            add {
                FOnCertificateValidate = (SBCustomCertStorage.TSBCertificateValidationEvent)Delegate.Combine(FOnCertificateValidate, value);
            }
            remove {
                FOnCertificateValidate = (SBCustomCertStorage.TSBCertificateValidationEvent)Delegate.Remove(FOnCertificateValidate, value);
            }
        }
        public event TSBTSPBeforeSignEvent OnBeforeSign {
            add {
                FOnBeforeSign = (TSBTSPBeforeSignEvent)Delegate.Combine(FOnBeforeSign, value);
            }
            remove {
                FOnBeforeSign = (TSBTSPBeforeSignEvent)Delegate.Remove(FOnBeforeSign, value);
            }
        }
        public event TSBTSPErrorEvent OnTSPError {
            add {
                FOnTSPError = (TSBTSPErrorEvent)Delegate.Combine(FOnTSPError, value);
            }
            remove {
                FOnTSPError = (TSBTSPErrorEvent)Delegate.Remove(FOnTSPError, value);
            }
        }
        public int ParseReplyCMS(byte[] Buf) {
            // Bit 2 of Options is copied into TSPInfo before parsing, so the parse itself also
            // tolerates a bad signature when the bit is set.
            FTSPInfo.IgnoreBadSignature = (2 & Options) == 2;
            SBX509.TSBCertificateValidity validity;
            int reason;
            bool doContinue;
            int result = FTSPInfo.ParseCMS(Buf);
            // The signer certificate is checked only after a successful parse, when certificates
            // were requested and bad signatures are not being ignored.
            if (result == 0 && IncludeCertificates && !FTSPInfo.IgnoreBadSignature) {
                // Validity starts as cvInvalid, so a handler that does not change it must also set
                // DoContinue to false for the check to fail with 8204.
                validity = SBX509.TSBCertificateValidity.cvInvalid;
                reason = 0;
                doContinue = true;
                DoCertificateValidate(FTSPInfo.GetSignerCertificate(), FTSPInfo.Certificates, ref validity, ref reason, ref doContinue);
                if (validity != SBX509.TSBCertificateValidity.cvOk && !doContinue) {
                    result = 8204;
                }
            }
            return result;
        }
    }
}
namespace SBTSPCommon {
    public class TElTSPClass : SBBaseClasses.TSBControlBase {
        public TElTSPClass(SBBaseClasses.TSBComponentBase Owner) {
        }
        public TElTSPClass() : this((SBBaseClasses.TSBComponentBase)null) {
        }
        public override void Destroy() {
            base.Destroy();
        }
        /// <summary>
        /// Returns true only when Imprint decodes to exactly one SEQUENCE with at least two
        /// children. The first child must be an algorithm SEQUENCE of one or two elements whose
        /// first element is an OID (tag 6) equal to the OID for Algorithm. The second child must be
        /// an OCTET STRING (tag 4) whose bytes equal HashedData.
        /// </summary>
        public bool ValidateImprint(int Algorithm, byte[] HashedData, byte[] Imprint) {
            SBASN1Tree.TElASN1ConstrainedTag root = SBASN1Tree.TElASN1ConstrainedTag.CreateInstance();
            try {
                try {
                    // A parse failure returns false unless the shared exception handler chooses to
                    // rethrow.
                    if (!root.LoadFromBuffer(Imprint)) {
                        return false;
                    }
                } catch (System.Exception ex) {
                    if (SBBaseClasses.__Global.DefaultExceptionHandler(ex, InternalObjectID)) {
                        throw;
                    }
                    return false;
                }
                if (root.Count != 1) {
                    return false;
                }
                SBASN1Tree.TElASN1ConstrainedTag imprintSequence = root.GetField(0) as SBASN1Tree.TElASN1ConstrainedTag;
                if (imprintSequence == null || !imprintSequence.IsConstrained) {
                    return false;
                }
                if (imprintSequence.Count < 2) {
                    return false;
                }
                SBASN1Tree.TElASN1ConstrainedTag algorithmSequence = imprintSequence.GetField(0) as SBASN1Tree.TElASN1ConstrainedTag;
                if (algorithmSequence == null || !algorithmSequence.IsConstrained) {
                    return false;
                }
                if (algorithmSequence.Count != 1 && algorithmSequence.Count != 2) {
                    return false;
                }
                SBASN1Tree.TElASN1SimpleTag simpleTag = algorithmSequence.GetField(0) as SBASN1Tree.TElASN1SimpleTag;
                if (simpleTag.TagId != 6) {
                    return false;
                }
                byte[] algorithmOID = SBConstants.__Global.GetOIDByHashAlgorithm(Algorithm);
                int oidLength = algorithmOID != null ? algorithmOID.Length : 0;
                // An algorithm with no known OID gives an empty OID, which is rejected rather than
                // matched.
                if (oidLength == 0 || !SBUtils.__Global.CompareMem(simpleTag.Content, algorithmOID)) {
                    return false;
                }
                simpleTag = imprintSequence.GetField(1) as SBASN1Tree.TElASN1SimpleTag;
                if (simpleTag.TagId != 4) {
                    return false;
                }
                int contentLength = simpleTag.Content != null ? simpleTag.Content.Length : 0;
                int hashLength = HashedData != null ? HashedData.Length : 0;
                // Lengths are compared before contents; for example, 20 stored bytes against 32
                // bytes of HashedData returns false without comparing the bytes.
                if (contentLength != hashLength || !SBUtils.__Global.CompareMem(HashedData, simpleTag.Content)) {
                    return false;
                }
            } finally {
                // The parsed tree is freed in finally, so every early return above also releases
                // it.
                object rootObject = root;
                SBUtils.__Global.FreeAndNil(ref rootObject);
                root = (SBASN1Tree.TElASN1ConstrainedTag)rootObject;
            }
            return true;
        }
    }
}
