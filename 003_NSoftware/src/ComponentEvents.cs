/// <summary>
/// Declares interfaces whose Fire methods carry events, plus IDescriptiveObject. Every Fire method
/// returns void, so an implementer can only answer by writing into array parameters such as bool[]
/// Accept or string[] Handle. The calling code reads those arrays after the call, because arrays
/// are references. Several interfaces extend others, so implementing a derived one also means
/// implementing the base members. Some pairs, such as IXMLSignerEvents and IXMLSignerEvents2,
/// differ only in parameter names, which lets one class serve both with the same methods.
/// </summary>
public interface IPGPReaderEvents {
    /// <summary>
    /// Most interfaces here declare FireError with this parameter pair; ITimestampServerEvents adds
    /// a leading ConnectionId.
    /// </summary>
    void FireError(int ErrorCode, string Description);
    void FireEncryptionInfo(string KeyIDs, bool IntegrityProtected, bool PassphraseUsed);
    void FireFileExtractionStart(string Filename, string Timestamp);
    /// <summary>
    /// Passphrase and Skip are arrays where PassphraseNeededHandler uses ref parameters. The
    /// implementer's answer goes into their elements, and a null array would make any such write
    /// throw NullReferenceException.
    /// </summary>
    void FirePassphraseNeeded(string[] Passphrase, bool[] Skip);
    void FireSigned(string KeyIDs, int SignatureType);
    void FireMultipleFilesFound(string TarFilename, bool[] Proceed);
    void FireKeyPassphraseNeeded(string KeyID, string UserID, bool MainKey, string[] Passphrase, bool[] Skip);
    /// <summary>
    /// Current comes before Total here and in IPGPSignerEvents, the reverse of FireProgress in
    /// IMailClientEvents and the other interfaces. Both are long, so a swapped call compiles
    /// without warning.
    /// </summary>
    void FireProgress(long Current, long Total, bool[] Cancel);
    /// <summary>
    /// EncryptedData arrives as a string and the result goes into the Data string array, so the
    /// output is handed back as text.
    /// </summary>
    void FireExternalDecrypt(string OperationId, string Algorithm, string Pars, string EncryptedData, string[] Data);
    /// <summary>
    /// FireNotification has this signature in most of these interfaces, so one public method in a
    /// class that implements several of them satisfies them all.
    /// </summary>
    void FireNotification(string EventID, string EventParam);
}

public interface IPGPSignerEvents {
    void FireError(int ErrorCode, string Description);
    void FireKeyPassphraseNeeded(string KeyID, string UserID, bool MainKey, string[] Passphrase, bool[] Skip);
    void FireProgress(long Current, long Total, bool[] Cancel);
    /// <summary>
    /// The signed result comes back through the SignedData string array. The server interfaces add
    /// a leading ConnectionID to this method.
    /// </summary>
    void FireExternalSign(string OperationId, string HashAlgorithm, string Pars, string Data, string[] SignedData);
    void FireNotification(string EventID, string EventParam);
}

public interface IMailClientEvents {
    void FireBeforeAuth();
    /// <summary>
    /// Accept is a bool array, so the implementer's decision is written into it rather than
    /// returned.
    /// </summary>
    void FireCertificateValidate(string Address, bool[] Accept);
    void FireCommand(string Cmd);
    void FireCommandReply(string Cmd, string Reply);
    /// <summary>
    /// IMailCommandEvents declares FireCommandData with the same parameters in place of this
    /// method.
    /// </summary>
    void FireCommandReplyData(string Cmd, string Data);
    void FireError(int ErrorCode, string Description);
    void FireProgress(long Total, long Current, bool[] Cancel);
    void FireExternalSign(string OperationId, string HashAlgorithm, string Pars, string Data, string[] SignedData);
    void FireNotification(string EventID, string EventParam);
}

/// <summary>
/// IErrorEventsA, IErrorEventsB, IErrorEventsC and IErrorEventsD declare identical members, so one
/// class can implement all four with a single FireError and a single FireNotification.
/// </summary>
public interface IErrorEventsA {
    void FireError(int ErrorCode, string Description);
    void FireNotification(string EventID, string EventParam);
}

public interface ISFTPServerEvents {
    void FireError(int ErrorCode, string Description);
    void FireAuthAttempt(long ConnectionID, string Username, int AuthType, bool[] Accept);
    void FireAuthSucceeded(long ConnectionID, string Username, int AuthType);
    void FireAuthFailed(long ConnectionID, string Username, int AuthType);
    /// <summary>
    /// Accept and ForceChangePassword are separate bool arrays, so one call can return two flags.
    /// </summary>
    void FireAuthPassword(long ConnectionID, string Username, string Password, bool[] Accept, bool[] ForceChangePassword);
    void FireAuthPublicKey(long ConnectionID, string Username, bool[] Accept);
    void FireAccept(string RemoteAddress, int RemotePort, bool[] Accept);
    void FireConnect(long ConnectionID, string RemoteAddress, int RemotePort);
    void FireSessionEstablished(long ConnectionID);
    void FireSessionClosed(long ConnectionID);
    void FireDisconnect(long ConnectionID);
    /// <summary>
    /// The Before methods answer through an int Action array, the plain methods through int
    /// OperationStatus, and the After methods also receive OperationStatus as an array. Each stage
    /// can therefore hand an int back to its caller.
    /// </summary>
    void FireBeforeCreateDirectory(long ConnectionID, string Path, int[] Action);
    void FireBeforeUploadFile(long ConnectionID, string Path, int[] Action);
    void FireBeforeDownloadFile(long ConnectionID, string Path, int[] Action);
    void FireBeforeRemove(long ConnectionID, string Path, int[] Action);
    void FireBeforeRenameFile(long ConnectionID, string OldPath, string NewPath, int[] Action);
    void FireBeforeFind(long ConnectionID, string Path, int[] Action);
    void FireBeforeSetAttributes(long ConnectionID, string Path, int[] Action);
    void FireBeforeRequestAttributes(long ConnectionID, string Path, int[] Action);
    void FireCreateDirectory(long ConnectionID, string Path, int[] OperationStatus);
    /// <summary>
    /// Returns two values at once: a status in OperationStatus and a handle string in Handle.
    /// FireWriteFile, FireReadFile and FireCloseFile receive a Handle by value.
    /// </summary>
    void FireOpenFile(long ConnectionId, string Path, int Modes, int Access, int[] OperationStatus, string[] Handle);
    void FireWriteFile(long ConnectionId, string Handle, long Offset, int[] OperationStatus);
    /// <summary>
    /// Offset is long while Size is int, so a single read request is limited to the Int32 range.
    /// </summary>
    void FireReadFile(long ConnectionId, string Handle, long Offset, int Size, int[] OperationStatus);
    void FireCloseFile(long ConnectionId, string Handle, int[] OperationStatus);
    void FireRemove(long ConnectionID, string Path, int[] OperationStatus);
    void FireRenameFile(long ConnectionID, string OldPath, string NewPath, int[] OperationStatus);
    /// <summary>
    /// Like FireOpenFile, this hands back a Handle. FireFindNext and FireFindClose take a Handle as
    /// input instead.
    /// </summary>
    void FireFindFirst(long ConnectionId, string Path, int[] OperationStatus, string[] Handle);
    void FireFindNext(long ConnectionId, string Handle, int[] OperationStatus);
    void FireFindClose(long ConnectionId, string Handle, int[] OperationStatus);
    void FireSetAttributes(long ConnectionId, string Path, string Handle, int[] OperationStatus);
    void FireRequestAttributes(long ConnectionId, string Path, string Handle, int[] OperationStatus);
    void FireAfterCreateDirectory(long ConnectionID, string Path, int[] OperationStatus);
    void FireAfterRemove(long ConnectionID, string Path, int[] OperationStatus);
    void FireAfterRenameFile(long ConnectionID, string OldPath, string NewPath, int[] OperationStatus);
    void FireAfterSetAttributes(long ConnectionID, string Path, int[] OperationStatus);
    void FireAfterRequestAttributes(long ConnectionID, string Path, int[] OperationStatus);
    void FireExternalSign(long ConnectionID, string OperationId, string HashAlgorithm, string Pars, string Data, string[] SignedData);
    void FireNotification(string EventID, string EventParam);
}

public interface IMailCommandEvents {
    void FireCertificateValidate(string Address, bool[] Accept);
    void FireCommand(string Cmd);
    void FireCommandData(string Cmd, string Data);
    void FireCommandReply(string Cmd, string Reply);
    void FireBeforeAuth();
    void FireError(int ErrorCode, string Description);
    void FireProgress(long Total, long Current, bool[] Cancel);
    void FireExternalSign(string OperationId, string HashAlgorithm, string Pars, string Data, string[] SignedData);
    void FireNotification(string EventID, string EventParam);
}

/// <summary>
/// Extends sbx200b3, so an implementer must also supply every member that interface declares.
/// </summary>
public interface IAttachmentEvents : sbx200b3 {
    void FireBeforeReceiveAttachment();
    /// <summary>
    /// LastAttachment is an array, so the implementer sets the flag by writing into it.
    /// </summary>
    void FireBeforeSendAttachment(bool[] LastAttachment);
}

public interface ISSHServerEvents {
    void FireError(int ErrorCode, string Description);
    void FireAccept(string RemoteAddress, int RemotePort, bool[] Accept);
    void FireConnect(long ConnectionID, string RemoteAddress, int RemotePort);
    void FireDisconnect(long ConnectionID);
    void FireSessionClosed(long ConnectionID);
    /// <summary>
    /// Unlike ISFTPServerEvents.FireSessionEstablished, this method also carries Username.
    /// </summary>
    void FireSessionEstablished(long ConnectionID, string Username);
    void FireExternalSign(long ConnectionID, string OperationId, string HashAlgorithm, string Pars, string Data, string[] SignedData);
    void FireNotification(string EventID, string EventParam);
}

public interface IErrorEventsB {
    void FireError(int ErrorCode, string Description);
    void FireNotification(string EventID, string EventParam);
}

public interface ISFTPClientEvents {
    void FireError(int ErrorCode, string Description);
    void FireProgress(long Total, long Current, bool[] Cancel);
    /// <summary>
    /// Skip and Cancel are separate arrays, the array form of the two ref flags in
    /// FileOperationHandler.
    /// </summary>
    void FireFileOperation(int Operation, string RemotePath, string LocalPath, bool[] Skip, bool[] Cancel);
    void FireFileOperationResult(int Operation, string RemotePath, string LocalPath, int ErrorCode, string Comment, bool[] Cancel);
    void FireListEntry(string Filename);
    /// <summary>
    /// Algorithm is a string here but an int in ISSHClientEvents. Bits is an int in both.
    /// </summary>
    void FireKnownKeyReceived(string Algorithm, int Bits, string FingerprintSHA256);
    void FireUnknownKeyReceived(string Algorithm, int Bits, string FingerprintSHA256, int[] Action);
    void FireAuthFailed(int AuthenticationType);
    void FireAuthSucceeded();
    void FireAuthAttempt(int AuthType);
    /// <summary>
    /// Text and Language arrive as raw byte arrays, so any conversion to strings is left to the
    /// implementer.
    /// </summary>
    void FireBanner(byte[] Text, byte[] Language);
    void FirePasswordChangeRequest(string Prompt, string[] NewPassword, bool[] Cancel);
    void FirePrivateKeyNeeded(bool[] Skip);
    void FireDisconnect(int CloseReason);
    void FireExternalSign(string OperationId, string HashAlgorithm, string Pars, string Data, string[] SignedData);
    void FireNotification(string EventID, string EventParam);
}

public interface IWebDAVServerEvents : sbx200ca {
    void FireAuthAttempt(long ConnectionId, string Username, string Password, bool[] Allow);
    /// <summary>
    /// Available and Used are long arrays, so one call can return both figures.
    /// </summary>
    void FireQueryQuota(long ConnectionId, string Username, long[] Available, long[] Used);
    void FireBeforeRequest(long ConnectionId, string HTTPMethod, string URL, bool[] Accept);
    void FireExternalSign(long ConnectionID, string OperationId, string HashAlgorithm, string Pars, string Data, string[] SignedData);
    void FireFileError(long ConnectionID, string FileName, int ErrorCode);
}

/// <summary>
/// Inherits ITLSClientEvents, so an implementer also supplies FireError, FireCertificateValidate,
/// FireExternalSign and FireNotification.
/// </summary>
public interface IWebSocketClientEvents : ITLSClientEvents {
    void FireKeepAliveResponse();
    void FireTextData(string Text, bool Last);
    void FireBinaryData(byte[] Buffer, bool Last);
}

public interface IWebSocketServerEvents : sbx200ca {
    void FireAuthAttempt(long ConnectionId, string Username, string Password, bool[] Allow);
    void FireKeepAliveResponse(long ConnectionId);
    void FireTextData(long ConnectionId, string Text, bool Last);
    void FireBinaryData(long ConnectionId, byte[] Buffer, bool Last);
    void FireGetRequest(long ConnectionId, string URI, bool[] Handled);
    void FireExternalSign(long ConnectionID, string OperationId, string HashAlgorithm, string Pars, string Data, string[] SignedData);
}

/// <summary>
/// Extends IXMLSignerEvents, so an implementer supplies its six members plus the four declared
/// here.
/// </summary>
public interface IXAdESSignerEvents : IXMLSignerEvents {
    void FireStoreCertificate(byte[] Cert, string[] URI);
    void FireStoreCRL(byte[] CRL, string[] URI);
    void FireStoreOCSPResponse(byte[] OCSPResponse, string[] URI);
    void FireTLSCertValidate(string ServerHostname, string ServerIP, bool[] Accept);
}

public interface IXMLSignerEvents {
    void FireError(int ErrorCode, string Description);
    void FireExternalSign(string OperationId, string HashAlgorithm, string Pars, string Data, string[] SignedData);
    void FireResolveReference(string URI, int ReferenceIndex);
    /// <summary>
    /// Text is a string array rather than a string, so the implementer can replace the text for the
    /// given Level and Path by writing into it.
    /// </summary>
    void FireFormatText(string[] Text, int TextType, int Level, string Path);
    /// <summary>
    /// Both whitespace arguments are arrays the implementer can write into, while HasChildElements
    /// arrives by value.
    /// </summary>
    void FireFormatElement(string[] StartTagWhitespace, string[] EndTagWhitespace, int Level, string Path, bool HasChildElements);
    void FireNotification(string EventID, string EventParam);
}

/// <summary>
/// Has the same members as IXMLSignerEvents, differing only in one parameter name, so one class can
/// implement both with a single set of methods. Explicit implementation is needed only if the two
/// should behave differently.
/// </summary>
public interface IXMLSignerEvents2 {
    void FireError(int ErrorCode, string Description);
    void FireExternalSign(string OperationId, string HashAlgorithm, string Pars, string Data, string[] SignedData);
    void FireResolveReference(string URI, int ReferenceIndex);
    void FireFormatText(string[] Text, int TextType, int Level, string Path);
    void FireFormatElement(string[] StartTagWhitespace, string[] EndTagWhitespace, int Level, string Path, bool HasChilds);
    void FireNotification(string EventID, string EventParam);
}

public interface IXAdESSignerEvents2 : IXMLSignerEvents2 {
    void FireStoreCertificate(byte[] Cert, string[] URI);
    void FireStoreCRL(byte[] CRL, string[] URI);
    void FireStoreOCSPResponse(byte[] CRL, string[] URI);
    void FireTLSCertValidate(string ServerHostname, string ServerIP, bool[] Accept);
}

/// <summary>
/// Extends IXMLVerifierEvents, so implementing it means supplying sixteen members: six inherited
/// and ten declared here.
/// </summary>
public interface IXAdESVerifierEvents : IXMLVerifierEvents {
    void FireTimestampFound(string IssuerRDN, byte[] SerialNumber, byte[] SubjectKeyID, bool CertFound, bool[] ValidateSignature, bool[] ValidateChain);
    /// <summary>
    /// ValidationResult and ChainValidationResult carry sbx200jl attributes with different strings.
    /// All three result parameters are int, so a positional swap compiles.
    /// </summary>
    void FireTimestampValidated(string IssuerRDN, byte[] SerialNumber, byte[] SubjectKeyID, string Time, [sbx200jl("SignatureValidity")] int ValidationResult, [sbx200jl("ChainValidity")] int ChainValidationResult, int ChainValidationDetails);
    void FireChainValidated(string SubjectRDN, [sbx200jl("ChainValidity")] int ValidationResult, int ValidationDetails);
    void FireStoreCertificate(byte[] Cert, string[] URI);
    void FireStoreCRL(byte[] CRL, string[] URI);
    void FireStoreOCSPResponse(byte[] CRL, string[] URI);
    /// <summary>
    /// The Retrieve methods take only a URI and return nothing, while the Store methods hand a URI
    /// back through a string array.
    /// </summary>
    void FireRetrieveCertificate(string URI);
    void FireRetrieveCRL(string URI);
    void FireRetrieveOCSPResponse(string URI);
    void FireTLSCertValidate(string ServerHostname, string ServerIP, bool[] Accept);
}

public interface IXMLVerifierEvents {
    void FireError(int ErrorCode, string Description);
    void FireResolveReference(string URI, int ReferenceIndex);
    void FireReferenceValidated(string ID, string URI, string ReferenceType, int ReferenceIndex, bool DigestValid);
    void FireSignatureFound(string IssuerRDN, byte[] SerialNumber, byte[] SubjectKeyID, bool CertFound, bool[] ValidateSignature, bool[] ValidateChain);
    /// <summary>
    /// The attribute string here differs from the one on FireTimestampValidated's ValidationResult,
    /// though both parameters are int.
    /// </summary>
    void FireSignatureValidated(string IssuerRDN, byte[] SerialNumber, byte[] SubjectKeyID, [sbx200jl("XMLSignatureValidity")] int ValidationResult);
    void FireNotification(string EventID, string EventParam);
}

public interface ISSHClientEvents {
    void FireError(int ErrorCode, string Description);
    /// <summary>
    /// Algorithm is an int here, as it is in FireUnknownKeyReceived, but a string in
    /// ISFTPClientEvents. A class implementing both interfaces therefore needs separate overloads.
    /// </summary>
    void FireKnownKeyReceived(int Algorithm, int Bits, string FingerprintSHA256);
    void FireUnknownKeyReceived(int Algorithm, int Bits, string FingerprintSHA256, int[] Action);
    void FireAuthFailed(int AuthenticationType);
    void FireAuthSucceeded();
    void FireAuthAttempt(int AuthType);
    void FireBanner(byte[] Text, byte[] Language);
    void FirePasswordChangeRequest(string Prompt, string[] NewPassword, bool[] Cancel);
    void FirePrivateKeyNeeded(bool[] Skip);
    void FireConnect();
    void FireDisconnect(int CloseReason);
    /// <summary>
    /// ExitStatus is an int, while ExitMessage and ExitSignal are strings.
    /// </summary>
    void FireCommandCompleted(string Command, int ExitStatus, string ExitMessage, string ExitSignal);
    void FireCommandStart(string Command);
    /// <summary>
    /// Reports Channel, BytesReceived and TotalBytesPending by value. FireDataSent reports its
    /// counts the same way, without a channel.
    /// </summary>
    void FireDataReceived(int Channel, int BytesReceived, int TotalBytesPending);
    void FireDataSent(int BytesSent, int BytesPending);
    void FireExternalSign(string OperationId, string HashAlgorithm, string Pars, string Data, string[] SignedData);
    void FireNotification(string EventID, string EventParam);
}

public interface IErrorEventsC {
    void FireError(int ErrorCode, string Description);
    void FireNotification(string EventID, string EventParam);
}

public interface IProgressEvents {
    void FireError(int ErrorCode, string Description);
    void FireProgress(long Total, long Current, bool[] Cancel);
    void FireNotification(string EventID, string EventParam);
}

public interface ITLSClientEvents {
    void FireError(int ErrorCode, string Description);
    void FireCertificateValidate(string Address, bool[] Accept);
    void FireExternalSign(string OperationId, string HashAlgorithm, string Pars, string Data, string[] SignedData);
    void FireNotification(string EventID, string EventParam);
}

public interface ITimestampServerEvents {
    void FireAuthAttempt(long ConnectionId, string Username, string Password, bool[] Allow);
    void FireAccept(string RemoteAddress, int RemotePort, bool[] Accept);
    /// <summary>
    /// Takes ConnectionId first, unlike the other FireError methods here, so a class that also
    /// implements another of these interfaces needs two FireError overloads.
    /// </summary>
    void FireError(long ConnectionId, int ErrorCode, string Description);
    void FireConnect(long ConnectionId, string RemoteAddress, int Port);
    void FireDisconnect(long ConnectionId);
    void FireTLSEstablished(long ConnectionId);
    /// <summary>
    /// PSK and CipherSuite are both string arrays, so one call can return two strings for the given
    /// Identity.
    /// </summary>
    void FireTLSPSK(long ConnectionId, string Identity, string[] PSK, string[] CipherSuite);
    void FireTLSShutdown(long ConnectionId);
    void FireCertificateValidate(long ConnectionId, bool[] Accept);
    /// <summary>
    /// Time and Accept are arrays the implementer fills, while HashAlgorithm and MessageImprint
    /// arrive by value.
    /// </summary>
    void FireTimestampRequest(long ConnectionId, string HashAlgorithm, byte[] MessageImprint, string[] Time, bool[] Accept);
    void FireExternalSign(long ConnectionID, string OperationId, string HashAlgorithm, string Pars, string Data, string[] SignedData);
    void FireNotification(string EventID, string EventParam);
}

public interface IErrorEventsD {
    void FireError(int ErrorCode, string Description);
    void FireNotification(string EventID, string EventParam);
}

public interface IWebDAVClientEvents {
    void FireError(int ErrorCode, string Description);
    void FireProgress(long Total, long Current, bool[] Cancel);
    void FireCertificateValidate(string Address, bool[] Accept);
    void FireListEntry(string Filename);
    /// <summary>
    /// Status is a string here, not an int.
    /// </summary>
    void FireOperationError(string URL, string Status, string Error, string Description);
    void FireExternalSign(string OperationId, string HashAlgorithm, string Pars, string Data, string[] SignedData);
    void FireNotification(string EventID, string EventParam);
}

/// <summary>
/// Mirrors IXAdESVerifierEvents over IXMLVerifierEvents2. The two base interfaces differ only in a
/// parameter name and in member order, and neither difference affects implementation.
/// </summary>
public interface IXAdESVerifierEvents2 : IXMLVerifierEvents2 {
    void FireTimestampFound(string IssuerRDN, byte[] SerialNumber, byte[] SubjectKeyID, bool CertFound, bool[] ValidateSignature, bool[] ValidateChain);
    void FireTimestampValidated(string IssuerRDN, byte[] SerialNumber, byte[] SubjectKeyID, string Time, [sbx200jl("SignatureValidity")] int ValidationResult, [sbx200jl("ChainValidity")] int ChainValidationResult, int ChainValidationDetails);
    void FireChainValidated(string SubjectRDN, [sbx200jl("ChainValidity")] int ValidationResult, int ValidationDetails);
    void FireStoreCertificate(byte[] Cert, string[] URI);
    void FireStoreCRL(byte[] CRL, string[] URI);
    void FireStoreOCSPResponse(byte[] CRL, string[] URI);
    void FireRetrieveCertificate(string URI);
    void FireRetrieveCRL(string URI);
    void FireRetrieveOCSPResponse(string URI);
    void FireTLSCertValidate(string ServerHostname, string ServerIP, bool[] Accept);
}

public interface IXMLVerifierEvents2 {
    void FireError(int ErrorCode, string Description);
    void FireReferenceValidated(string ID, string URI, string RefType, int ReferenceIndex, bool DigestValid);
    void FireResolveReference(string URI, int ReferenceIndex);
    void FireSignatureFound(string IssuerRDN, byte[] SerialNumber, byte[] SubjectKeyID, bool CertFound, bool[] ValidateSignature, bool[] ValidateChain);
    void FireSignatureValidated(string IssuerRDN, byte[] SerialNumber, byte[] SubjectKeyID, [sbx200jl("XMLSignatureValidity")] int ValidationResult);
    void FireNotification(string EventID, string EventParam);
}

public interface IDecryptorEvents {
    void FireError(int ErrorCode, string Description);
    /// <summary>
    /// CancelDecryption is the only channel for an answer.
    /// </summary>
    void FireDecryptionInfoNeeded(bool[] CancelDecryption);
    /// <summary>
    /// Hands the implementer a byte array and expects nothing back through the signature.
    /// </summary>
    void FireSaveExternalData(byte[] ExternalData);
    void FireExternalDecrypt(string OperationId, string Algorithm, string Pars, string EncryptedData, string[] Data);
    void FireNotification(string EventID, string EventParam);
}

public interface IXMLFormatterEvents {
    void FireError(int ErrorCode, string Description);
    void FireFormatText(string[] Text, int TextType, int Level, string Path);
    void FireFormatElement(string[] StartTagWhitespace, string[] EndTagWhitespace, int Level, string Path, bool HasChildElements);
    void FireNotification(string EventID, string EventParam);
}

/// <summary>
/// Unlike the event interfaces, its methods return values directly: a string array and a bool.
/// </summary>
public interface IDescriptiveObject {
    string[] GetDescriptiveProps();
    bool GetShouldSerialize();
}

public interface IArchiveReaderEvents {
    void FireError(int ErrorCode, string Description);
    /// <summary>
    /// Array form of BeforeExtractFileHandler: sender is dropped and DataSource, LocalPath and Skip
    /// become arrays.
    /// </summary>
    void FireBeforeExtractFile(string Path, long FileSize, int[] DataSource, string[] LocalPath, bool[] Skip);
    void FireAfterExtractFile(string Path, long FileSize, int DataSource);
    /// <summary>
    /// Processed precedes Total here, as in ArchiveProgressHandler, and all four counts are long.
    /// </summary>
    void FireProgress(long Processed, long Total, long OverallProcessed, long OverallTotal, bool[] Cancel);
    void FireRecipientFound(byte[] RecipientHash, bool CertFound);
    void FireDecryptionPasswordNeeded(string PasswordTarget, bool[] Cancel);
    /// <summary>
    /// ValidateSig and ValidateChain are the two separate flags of the signature-found handlers, in
    /// array form.
    /// </summary>
    void FireSignatureFound(string IssuerRDN, byte[] SerialNumber, byte[] SubjectKeyID, bool CertFound, bool[] ValidateSig, bool[] ValidateChain);
    void FireNotification(string EventID, string EventParam);
}

public interface IInterceptEvents {
    /// <summary>
    /// Obj is typed object, so an implementer has to cast it before use, and a cast to the wrong
    /// type throws InvalidCastException.
    /// </summary>
    void FireSupercoreIntercept(int OpId, string Id, object Obj);
}
