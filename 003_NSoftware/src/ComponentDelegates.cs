/// <summary>
/// Declares delegate types for events and callbacks; none has a body, so all behavior comes from
/// the methods bound to them. Handler delegates take an object sender first and return answers
/// through ref parameters, which the invoking code sees after the call returns. Callback delegates
/// drop sender and return answers through array parameters instead, because an array is a reference
/// the callee can write into. Pairs such as StoreCertificateHandler and StoreCertificateCallback
/// carry the same data in these two forms. Many delegates share one signature under different
/// names, and C# treats each of them as a distinct type.
/// </summary>
public delegate int ByteArrayIntCallback(byte[] data);
/// <summary>
/// Takes and returns object, so any casts are left to the bound method and its caller, and a value
/// type passed in is boxed.
/// </summary>
public delegate object ObjectCallback(object value);
/// <summary>
/// Returns a byte array instead of an int. The signature alone does not say whether the bound
/// method hands back the input array or a new one.
/// </summary>
public delegate byte[] ByteArrayCallback(byte[] data);

/// <summary>
/// The three ref parameters let one handler call read the path and size and also change dataSource,
/// localPath and action. A ref parameter the handler does not assign keeps the value the invoker
/// set before the call.
/// </summary>
public delegate void BeforeCompressFileHandler(object sender, string path, long fileSize, ref int dataSource, ref string localPath, ref int action);
/// <summary>
/// Same data as BeforeCompressFileHandler, but every parameter is passed by value, so a handler
/// here can only observe.
/// </summary>
public delegate void AfterCompressFileHandler(object sender, string path, long fileSize, int dataSource);
/// <summary>
/// Has exactly the parameter list of AfterCompressFileHandler and AfterExtractFileHandler, yet it
/// is a separate type. One method can be attached to all three, but an instance of one cannot be
/// stored in a variable of another without wrapping.
/// </summary>
public delegate void AfterUpdateFileHandler(object sender, string path, long fileSize, int dataSource);
/// <summary>
/// Mirrors BeforeCompressFileHandler, except that the last ref parameter is a bool skip rather than
/// an int action, so the handler answers with a flag instead of an int code.
/// </summary>
public delegate void BeforeExtractFileHandler(object sender, string path, long fileSize, ref int dataSource, ref string localPath, ref bool skip);
/// <summary>
/// Because output is ref, the handler can replace the whole array reference, including with null or
/// an array of another length. The input array is passed by value, but its elements can still be
/// changed in place.
/// </summary>
public delegate void DataTransformHandler(object sender, byte[] input, ref byte[] output);

/// <summary>
/// Callback form of StoreCertificateHandler. There is no sender, and the uri comes back through a
/// string array instead of a ref string: the callee writes an element, and the caller reads that
/// same array object after the call.
/// </summary>
public delegate void StoreCertificateCallback(byte[] cert, string[] uri);
public delegate void StoreCRLCallback(byte[] crl, string[] uri);
public delegate void StoreOCSPResponseCallback(byte[] ocspResponse, string[] uri);
/// <summary>
/// Accept travels as a bool array rather than a ref bool. If the callee writes nothing, the element
/// keeps whatever value the caller put there.
/// </summary>
public delegate void TLSCertValidateCallback(string serverHostname, string serverIP, bool[] accept);
/// <summary>
/// Passes a source typed as sbx200s together with a string id.
/// IInterceptEvents.FireSupercoreIntercept carries an int, a string and an object instead.
/// </summary>
public delegate void InterceptCallback(sbx200s source, string id);

public delegate void AfterExtractFileHandler(object sender, string path, long fileSize, int dataSource);
/// <summary>
/// Carries two progress pairs, processed/total and then overallProcessed/overallTotal.
/// ProgressHandler1 has a single pair in total, current order instead. All four are long, so
/// swapped arguments compile. cancel is ref, so setting it is visible to the invoker.
/// </summary>
public delegate void ArchiveProgressHandler(object sender, long processed, long total, long overallProcessed, long overallTotal, ref bool cancel);
/// <summary>
/// Nothing flows back from this handler, because recipientHash and certFound both arrive by value.
/// </summary>
public delegate void RecipientFoundHandler(object sender, byte[] recipientHash, bool certFound);
/// <summary>
/// Only cancel flows back. The signature has no ref parameter that could carry a password.
/// </summary>
public delegate void DecryptionPasswordNeededHandler(object sender, string passwordTarget, ref bool cancel);
/// <summary>
/// validateSignature and validateChain are separate ref flags, so a handler can set one without the
/// other. SignatureFoundHandler and TimestampFoundHandler have exactly this signature.
/// </summary>
public delegate void ArchiveSignatureFoundHandler(object sender, string issuerRDN, byte[] serialNumber, byte[] subjectKeyID, bool certFound, ref bool validateSignature, ref bool validateChain);

public delegate void SignatureFoundHandler(object sender, string issuerRDN, byte[] serialNumber, byte[] subjectKeyID, bool certFound, ref bool validateSignature, ref bool validateChain);
/// <summary>
/// The sbx200jl attribute with its string argument is metadata on validationResult and can be read
/// through reflection. The parameter itself stays a plain int, so the compiler does not limit which
/// integers pass through.
/// </summary>
public delegate void SignatureValidatedHandler(object sender, string issuerRDN, byte[] serialNumber, byte[] subjectKeyID, [sbx200jl("SignatureValidity")] int validationResult);
/// <summary>
/// validationResult is tagged the same way but with a different string; validationDetails carries
/// no attribute.
/// </summary>
public delegate void ChainValidatedHandler(object sender, string subjectRDN, [sbx200jl("ChainValidity")] int validationResult, int validationDetails);
/// <summary>
/// uri is ref, so the handler may replace the string. The invoker sees either the new value or its
/// own original one after the call.
/// </summary>
public delegate void StoreCertificateHandler(object sender, byte[] cert, ref string uri);
public delegate void StoreCRLHandler(object sender, byte[] crl, ref string uri);
public delegate void StoreOCSPResponseHandler(object sender, byte[] ocspResponse, ref string uri);
public delegate void TimestampFoundHandler(object sender, string issuerRDN, byte[] serialNumber, byte[] subjectKeyID, bool certFound, ref bool validateSignature, ref bool validateChain);
/// <summary>
/// Two of the int parameters carry the attribute with different strings, and chainValidationDetails
/// carries none. All three are int, so passing them in the wrong order still compiles.
/// </summary>
public delegate void TimestampValidatedHandler(object sender, string issuerRDN, byte[] serialNumber, byte[] subjectKeyID, string time, [sbx200jl("SignatureValidity")] int validationResult, [sbx200jl("ChainValidity")] int chainValidationResult, int chainValidationDetails);
/// <summary>
/// Returns void and has no ref parameter, so the handler cannot pass data back through this call.
/// </summary>
public delegate void RetrieveCertificateHandler(object sender, string uri);
public delegate void RetrieveCRLHandler(object sender, string uri);
public delegate void RetrieveOCSPResponseHandler(object sender, string uri);

/// <summary>
/// Callback form of TimestampFoundHandler: sender is dropped and the two ref bools become bool
/// arrays.
/// </summary>
public delegate void TimestampFoundCallback(string issuerRDN, byte[] serialNumber, byte[] subjectKeyID, bool certFound, bool[] validateSignature, bool[] validateChain);
/// <summary>
/// Carries the same values as TimestampValidatedHandler minus sender, and its int parameters carry
/// no attribute.
/// </summary>
public delegate void TimestampValidatedCallback(string issuerRDN, byte[] serialNumber, byte[] subjectKeyID, string time, int validationResult, int chainValidationResult, int chainValidationDetails);
public delegate void ChainValidatedCallback(string subjectRDN, int validationResult, int validationDetails);
public delegate void RetrieveCertificateCallback(string uri);
public delegate void RetrieveCRLCallback(string uri);
public delegate void RetrieveOCSPResponseCallback(string uri);

/// <summary>
/// value is ref, so the handler answers by assigning it. If the handler leaves it alone, the
/// invoker keeps the value it set before the call.
/// </summary>
public delegate void TextRequestHandler(object sender, string name, ref string value);
public delegate void TextTripleHandler5(object sender, string first, string second, string third);
/// <summary>
/// Both results are ref strings, so one call can return two answers for the two input strings.
/// </summary>
public delegate void TextPairRequestHandler(object sender, string first, string second, ref string firstResult, ref string secondResult);
/// <summary>
/// The handler reports an int status and a string message together through ref parameters.
/// </summary>
public delegate void StatusRequestHandler(object sender, string first, string second, ref int status, ref string message);
/// <summary>
/// Every input is a string, including data, because the signature offers no byte array. result is
/// the only value that comes back.
/// </summary>
public delegate void ExternalOperationHandler(object sender, string operationId, string algorithm, string pars, string data, ref string result);

public delegate void SenderHandler(object sender);
/// <summary>
/// Unlike the event handlers here, this one returns a long directly. If several methods are
/// attached, invoking the delegate yields only the last method's return value.
/// </summary>
public delegate long SenderSizeHandler(object sender);
/// <summary>
/// newPassword and cancel are both ref, so one handler call can set either or both, and the invoker
/// reads both back. PasswordChangeRequestHandler2 has the same signature.
/// </summary>
public delegate void PasswordChangeRequestHandler(object sender, string prompt, ref string newPassword, ref bool cancel);

/// <summary>
/// ConnectionPathHandler01 through ConnectionPathHandler21 share this signature. The handler reads
/// which connection and path are involved and answers through the ref int status.
/// </summary>
public delegate void ConnectionPathHandler01(object sender, long connectionId, string path, ref int status);
public delegate void ConnectionPathHandler02(object sender, long connectionId, string path, ref int status);
public delegate void ConnectionPathHandler03(object sender, long connectionId, string path, ref int status);
public delegate void ConnectionPathHandler04(object sender, long connectionId, string path, ref int status);
public delegate void ConnectionPathHandler05(object sender, long connectionId, string path, ref int status);
public delegate void ConnectionPathHandler06(object sender, long connectionId, string path, ref int status);
/// <summary>
/// Like the path handlers, but with oldPath before newPath. Both are strings, so swapped arguments
/// compile.
/// </summary>
public delegate void ConnectionRenameHandler1(object sender, long connectionId, string oldPath, string newPath, ref int status);
public delegate void ConnectionPathHandler07(object sender, long connectionId, string path, ref int status);
public delegate void ConnectionPathHandler08(object sender, long connectionId, string path, ref int status);
/// <summary>
/// Both handle and status are ref, so the handler can return a handle string and report a status in
/// one call.
/// </summary>
public delegate void ConnectionHandleHandler1(object sender, long connectionId, ref string handle, ref int status);

/// <summary>
/// total comes before current; ProgressHandler2, ProgressHandler3 and ProgressHandler4 keep this
/// order.
/// </summary>
public delegate void ProgressHandler1(object sender, long total, long current, ref bool cancel);
public delegate void TextHandler1(object sender, string text);
public delegate void CancelableHandler1(object sender, ref bool cancel);
public delegate void TextHandler2(object sender, string text);
/// <summary>
/// skip and cancel are separate ref flags, so the handler can set either one independently.
/// </summary>
public delegate void FileOperationHandler(object sender, int operation, string remotePath, string localPath, ref bool skip, ref bool cancel);
/// <summary>
/// Carries the same operation and path pair plus errorCode and comment, and the handler can still
/// set cancel.
/// </summary>
public delegate void FileOperationResultHandler(object sender, int operation, string remotePath, string localPath, int errorCode, string comment, ref bool cancel);
/// <summary>
/// accept is ref, so the handler's answer about the remote address and port is visible to the
/// invoker after the call.
/// </summary>
public delegate void AcceptHandler1(object sender, string remoteAddress, int remotePort, ref bool accept);
public delegate void ConnectionAuthResultHandler1(object sender, long connectionId, string username, int authType);
/// <summary>
/// Receives username and password as plain strings and answers through ref accept.
/// ConnectionAuthHandler2, ConnectionAuthHandler3 and ConnectionAuthHandler4 have the same
/// signature.
/// </summary>
public delegate void ConnectionAuthHandler1(object sender, long connectionId, string username, string password, ref bool accept);
public delegate void ConnectionAuthHandler2(object sender, long connectionId, string username, string password, ref bool accept);
/// <summary>
/// Unlike ConnectionRenameHandler1, status is passed by value here, so the handler receives it but
/// cannot change it.
/// </summary>
public delegate void ConnectionPathPairHandler(object sender, long connectionId, string oldPath, string newPath, int status);
/// <summary>
/// Places the ref status and message before connectionId and path, the reverse of the connection
/// path handlers' layout.
/// </summary>
public delegate void RequestStatusHandler(object sender, ref int status, ref string message, long connectionId, string path);
public delegate void ConnectionHandler1(object sender, long connectionId);

public delegate void CancelableHandler2(object sender, ref bool cancel);
public delegate void TextHandler3(object sender, string text);
/// <summary>
/// processed is ref, so the handler reports an int back. count is a separate parameter from
/// buffer.Length, so the signature allows the two to differ.
/// </summary>
public delegate void DataReceivedHandler(object sender, byte[] buffer, int count, ref int processed);
public delegate void ConnectionHandleHandler2(object sender, long connectionId, ref string handle, ref int status);
public delegate void ConnectionPathHandler09(object sender, long connectionId, string path, ref int status);
public delegate void ConnectionPathHandler10(object sender, long connectionId, string path, ref int status);
public delegate void ConnectionStatusHandler1(object sender, long connectionId, ref int status);
/// <summary>
/// offset is an int here, while ISFTPServerEvents passes Offset as a long.
/// </summary>
public delegate void ConnectionOffsetHandler(object sender, long connectionId, int offset, ref int status);
public delegate void ConnectionStatusHandler2(object sender, long connectionId, ref int status);
public delegate void ConnectionHandleHandler3(object sender, long connectionId, ref string handle, ref int status);
public delegate void ConnectionPathHandler11(object sender, long connectionId, string path, ref int status);
public delegate void ConnectionRenameHandler2(object sender, long connectionId, string oldPath, string newPath, ref int status);
public delegate void ConnectionHandleHandler4(object sender, long connectionId, ref string handle, ref int status);
public delegate void ConnectionStatusHandler3(object sender, long connectionId, ref int status);
public delegate void ConnectionStatusHandler4(object sender, long connectionId, ref int status);
public delegate void ConnectionPathHandler12(object sender, long connectionId, string path, ref int status);
public delegate void ConnectionPathHandler13(object sender, long connectionId, string path, ref int status);
public delegate void ConnectionPathHandler14(object sender, long connectionId, string path, ref int status);
public delegate void ConnectionPathHandler15(object sender, long connectionId, string path, ref int status);
public delegate void ConnectionPathHandler16(object sender, long connectionId, string path, ref int status);
public delegate void ConnectionRenameHandler3(object sender, long connectionId, string oldPath, string newPath, ref int status);
public delegate void ConnectionPathHandler17(object sender, long connectionId, string path, ref int status);
/// <summary>
/// Notification only: it carries a code, a text and an extra int, and nothing is returned.
/// </summary>
public delegate void ErrorCodeHandler(object sender, int code, string text, int extra);
public delegate void ProgressHandler2(object sender, long total, long current, ref bool cancel);
public delegate void PasswordChangeRequestHandler2(object sender, string prompt, ref string newPassword, ref bool cancel);

public delegate void SignatureFoundHandler2(object sender, string issuerRDN, byte[] serialNumber, byte[] subjectKeyID, bool certFound, ref bool validateSignature, ref bool validateChain);
public delegate void SignatureValidatedHandler2(object sender, string issuerRDN, byte[] serialNumber, byte[] subjectKeyID, [sbx200jl("SignatureValidity")] int validationResult);
public delegate void CancelableHandler3(object sender, ref bool cancel);
public delegate void ChainValidatedHandler2(object sender, string subjectRDN, [sbx200jl("ChainValidity")] int validationResult, int validationDetails);

public delegate void ConnectionAuthHandler3(object sender, long connectionId, string username, string password, ref bool accept);
public delegate void ConnectionAuthHandler4(object sender, long connectionId, string username, string password, ref bool accept);
/// <summary>
/// offset and count are int, which limits each to the Int32 range; the handler answers through ref
/// accept.
/// </summary>
public delegate void ConnectionRangeRequestHandler(object sender, long connectionId, string path, int offset, int count, ref bool accept);
/// <summary>
/// text, status and message are all ref, so the handler can rewrite the text and also set a status
/// and message in one call.
/// </summary>
public delegate void ConnectionResponseHandler(object sender, long connectionId, ref string text, ref int status, ref string message);
public delegate void ConnectionHandler2(object sender, long connectionId);
public delegate void ConnectionTextHandler1(object sender, long connectionId, string text);
public delegate void ConnectionTextHandler2(object sender, long connectionId, string text);

public delegate void EncryptionInfoHandler(object sender, string keyIDs, bool integrityProtected, bool passphraseUsed);
public delegate void FileExtractionStartHandler(object sender, string filename, string timestamp);
/// <summary>
/// Has only ref parameters: the handler supplies passphrase or sets skip. Unlike
/// KeyPassphraseNeededHandler, it receives no key identity.
/// </summary>
public delegate void PassphraseNeededHandler(object sender, ref string passphrase, ref bool skip);
/// <summary>
/// signatureType is a plain int tagged with the sbx200jl attribute and a string argument, as on the
/// validation handlers.
/// </summary>
public delegate void SignedHandler(object sender, string keyIDs, [sbx200jl("PGPSignatureType")] int signatureType);
/// <summary>
/// proceed is ref, so the invoker reads the handler's value after the call.
/// </summary>
public delegate void MultipleFilesFoundHandler(object sender, string tarFilename, ref bool proceed);

public delegate void SignatureFoundHandler3(object sender, string issuerRDN, byte[] serialNumber, byte[] subjectKeyID, bool certFound, ref bool validateSignature, ref bool validateChain);
public delegate void SignatureValidatedHandler3(object sender, string issuerRDN, byte[] serialNumber, byte[] subjectKeyID, [sbx200jl("SignatureValidity")] int validationResult);
public delegate void ChainValidatedHandler3(object sender, string subjectRDN, [sbx200jl("ChainValidity")] int validationResult, int validationDetails);
public delegate void CancelableHandler4(object sender, ref bool cancel);
/// <summary>
/// Carries the same identifying trio as the signature handlers but has no ref parameters, so it
/// only informs.
/// </summary>
public delegate void RecipientInfoHandler(object sender, string issuerRDN, byte[] serialNumber, byte[] subjectKeyID, bool certFound);

/// <summary>
/// Adds keyID, userID and mainKey to the shape of PassphraseNeededHandler, so the handler can
/// choose a passphrase for each key.
/// </summary>
public delegate void KeyPassphraseNeededHandler(object sender, string keyID, string userID, bool mainKey, ref string passphrase, ref bool skip);
public delegate void ProgressHandler3(object sender, long total, long current, ref bool cancel);

public delegate void SignatureFoundHandler4(object sender, string issuerRDN, byte[] serialNumber, byte[] subjectKeyID, bool certFound, ref bool validateSignature, ref bool validateChain);
public delegate void SignatureValidatedHandler4(object sender, string issuerRDN, byte[] serialNumber, byte[] subjectKeyID, [sbx200jl("SignatureValidity")] int validationResult);
public delegate void ChainValidatedHandler4(object sender, string subjectRDN, [sbx200jl("ChainValidity")] int validationResult, int validationDetails);
public delegate void SignatureValidatedHandler5(object sender, string issuerRDN, byte[] serialNumber, byte[] subjectKeyID, [sbx200jl("SignatureValidity")] int validationResult);

public delegate void TextPairHandler1(object sender, string first, string second);
public delegate void TextHandler4(object sender, string text);
public delegate void TextTripleHandler1(object sender, string first, string second, string third);
public delegate void TextTripleHandler2(object sender, string first, string second, string third);
public delegate void TextPairHandler2(object sender, string first, string second);
public delegate void TextPairHandler3(object sender, string first, string second);
public delegate void TextTripleHandler3(object sender, string first, string second, string third);
public delegate void TextTripleHandler4(object sender, string first, string second, string third);
/// <summary>
/// level and count arrive by value here. TextLevelRequestHandler makes them ref and adds a ref
/// handled flag.
/// </summary>
public delegate void TextLevelHandler(object sender, string text, int level, int count);
/// <summary>
/// All three are ref, so any of them the handler leaves unassigned keeps the invoker's value.
/// </summary>
public delegate void TextLevelRequestHandler(object sender, string text, ref int level, ref int count, ref bool handled);
public delegate void TextPairHandler4(object sender, string first, string second);
public delegate void TextPairLevelRequestHandler(object sender, string first, string second, ref int level, ref int count, ref bool handled);

public delegate void ProgressHandler4(object sender, long total, long current, ref bool cancel);
public delegate void SignatureFoundHandler6(object sender, string issuerRDN, byte[] serialNumber, byte[] subjectKeyID, bool certFound, ref bool validateSignature, ref bool validateChain);
public delegate void SignatureValidatedHandler6(object sender, string issuerRDN, byte[] serialNumber, byte[] subjectKeyID, [sbx200jl("SignatureValidity")] int validationResult);
/// <summary>
/// Carries issuerRDN and serialNumber but, unlike the signature-found handlers, no subjectKeyID.
/// </summary>
public delegate void SignerInfoHandler(object sender, string issuerRDN, byte[] serialNumber, bool certFound);

/// <summary>
/// text arrives by value and accept goes back by ref.
/// </summary>
public delegate void ConnectionRequestHandler(object sender, long connectionId, string text, ref bool accept);
public delegate void AcceptHandler2(object sender, string remoteAddress, int remotePort, ref bool accept);
public delegate void ConnectionAuthResultHandler2(object sender, long connectionId, string username, int authType);
public delegate void ConnectionHandler3(object sender, long connectionId);
public delegate void ConnectionHandler4(object sender, long connectionId);
public delegate void ConnectionHandler5(object sender, long connectionId);
public delegate void ConnectionPathHandler18(object sender, long connectionId, string path, ref int status);
public delegate void ConnectionPathHandler19(object sender, long connectionId, string path, ref int status);
public delegate void ConnectionPathHandler20(object sender, long connectionId, string path, ref int status);
public delegate void ConnectionPathHandler21(object sender, long connectionId, string path, ref int status);
