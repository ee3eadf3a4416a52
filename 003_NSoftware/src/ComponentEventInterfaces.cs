using System;
using System.Collections;
using System.IO;

// Event interfaces of the components: the core classes raise each component's events through them. The members are the
// Fire* methods the core classes call, with the signatures the implementing component declares.

/// <summary>Events of Certificatemanager the core raises.</summary>
public interface sbx200a2 {
	void FirePasswordNeeded(string[] password, bool[] cancel);
}

/// <summary>Events of Crlmanager (no member called yet by a core class in the files).</summary>
public interface sbx200a9 {
}

/// <summary>Events of Asicverifier the ASiC verifier core raises (members in sbx200ai.cs).</summary>
public partial interface sbx200ah {
}

/// <summary>Events of Authenticator (no member called yet by a core class in the files).</summary>
public interface sbx200am {
}

/// <summary>Events of Authenticodesigner the core raises.</summary>
public interface sbx200aq {
	void FireNotification(string eventID, string eventParam);
	void FireStart(int specifiedChecksum, int actualChecksum, bool isSigned, bool[] cancel);
	void FireTLSCertValidate(string serverHostname, string serverIP, bool[] accept);
}

/// <summary>Events of Cadessigner the core raises.</summary>
public interface sbx200aw {
	void FireExternalSign(string operationId, string hashAlgorithm, string pars, string data, string[] signedData);
	void FireNotification(string eventID, string eventParam);
	void FireTLSCertValidate(string serverHostname, string serverIP, bool[] accept);
}

/// <summary>Events of Restclient the core raises (the HTTP client core keeps its owner as sbx200b3 and asks it for
/// dynamic data as sbx200b2: Httpclient and Restclient implement both).</summary>
public interface sbx200b2 : sbx200b3 {
	void FireDynamicDataNeeded(int bytesNeeded);
}

/// <summary>Events of Restclient the core raises.</summary>
public interface sbx200b3 {
	void FireCertificateValidate(string address, bool[] accept);
	void FireCookie(string cookieText);
	void FireDocumentBegin();
	void FireDocumentEnd();
	void FireError(int errorCode, string description);
	void FireExternalSign(string operationId, string hashAlgorithm, string pars, string data, string[] signedData);
	void FireHeadersPrepared();
	void FireHeadersReceived();
	void FireNotification(string eventID, string eventParam);
	void FireProgress(long total, long current, bool[] cancel);
	void FireRedirection(string oldURL, string[] newURL, bool[] allowRedirection);
}

/// <summary>Events of Restserver (the HTTP server core base sbx200cb raises them; members in HttpServerRequestEvents.cs).</summary>
public partial interface sbx200b9 {
}

/// <summary>Events of Cryptokeymanager the core raises.</summary>
public interface sbx200bd {
	void FirePasswordNeeded(string neededFor, string[] password, bool[] cancel);
}

/// <summary>Events of Cryptokeystorage (no member called yet by a core class in the files).</summary>
public interface sbx200bg {
}

/// <summary>Events of Dtlsclient the core raises.</summary>
public interface sbx200bo {
	void FireCertificateValidate(string address,bool[] accept);
	void FireError(int errorCode,string description);
	void FireExternalSign(string operationId,string hashAlgorithm,string pars,string data,string[] signedData);
	void FireNotification(string eventID,string eventParam);
}

/// <summary>Events of Ftpclient the core raises.</summary>
public interface sbx200bu {
	void FireCertificateValidate(string address, bool[] accept);
	void FireControlReceive(string textLine);
	void FireControlSend(string textLine);
	void FireError(int errorCode, string description);
	void FireExternalSign(string operationId, string hashAlgorithm, string pars, string data, string[] signedData);
	void FireFileOperation(int operation, string remotePath, string localPath, bool[] skip, bool[] cancel);
	void FireFileOperationResult(int operation, string remotePath, string localPath, int errorCode, string comment, bool[] cancel);
	void FireListEntry(string filename);
	void FireProgress(Int64 total, Int64 current, bool[] cancel);
	void FireTextDataLine(string textLine);
}

/// <summary>Events of Tlsserver the core raises.</summary>
public interface sbx200ca {
	void FireAccept(string remoteAddress, int remotePort, bool[] accept);
	void FireCertificateValidate(long connectionID, bool[] accept);
	void FireConnect(long connectionID, string remoteAddress, int remotePort);
	void FireData(long connectionID, byte[] buffer);
	void FireDisconnect(long connectionID);
	void FireError(long connectionID, int errorCode, string description);
	void FireExternalSign(long connectionID, string operationId, string hashAlgorithm, string pars, string data, string[] signedData);
	void FireNotification(string eventID, string eventParam);
	void FireTLSEstablished(long connectionID);
	void FireTLSPSK(long connectionID, string identity, string[] PSK, string[] ciphersuite);
	void FireTLSShutdown(long connectionID);
}

/// <summary>Events of Dcauth the core raises.</summary>
public interface sbx200bj {
	void FireCustomParametersReceived(string value);
	void FireError(int errorCode, string description);
	void FireExternalSign(string operationId, string hashAlgorithm, string pars, string data, string[] signedData);
	void FireKeySecretNeeded(string keyId, string[] keySecret);
	void FireNotification(string eventID, string eventParam);
	void FireParameterReceived(string name, string value);
	void FirePasswordNeeded(string neededFor, string id, string[] password, bool[] cancel);
	void FireSelectCert(string[] commonName, string[] keyID, string[] keyUsage, string[] fingerprint, string[] storeType);
	void FireSignRequest(byte[] hash, string username, bool[] allow);
	void FireSignRequestCompleted(byte[] hash, string username, byte[] signature);
}

/// <summary>Events of Messagedecryptor the core raises.</summary>
public interface sbx200c2 {
	void FireRecipientFound(string issuerRDN, byte[] serialNumber, byte[] subjectKeyID, bool certFound);
}

/// <summary>Events of Rnd (no member called yet by a core class in the files).</summary>
public interface sbx200e4 {
}

/// <summary>Events of Hashfunction (no member called yet by a core class in the files).</summary>
public interface sbx200bz {
}

/// <summary>Events of Messagedecompressor (no member called yet by a core class in the files).</summary>
public interface sbx200c0 {
}

/// <summary>Events of Kmipclient (no member called yet by a core class in the files).</summary>
public interface sbx200ck {
}

/// <summary>Events of Kmipserver (no member called yet by a core class in the files).</summary>
public interface sbx200cn {
}

/// <summary>Events of Messagetimestamper the core raises.</summary>
public interface sbx200c8 {
	void FireNotification(string eventID, string eventParam);
}

/// <summary>Events of Mailwriter (no member called yet by a core class in the files).</summary>
public interface sbx200cv {
}

/// <summary>Events of Messagecompressor (no member called yet by a core class in the files).</summary>
public interface sbx200cy {
}

/// <summary>Events of Otpclient (no member called yet by a core class in the files).</summary>
public interface sbx200d0 {
}

/// <summary>Events of Otpserver (no member called yet by a core class in the files).</summary>
public interface sbx200d2 {
}

/// <summary>Events of Passwordvault the core raises.</summary>
public interface sbx200d4 {
	void FireEntryKeyNeeded(string entryName, bool[] cancel);
	void FireKeyNeeded(bool[] cancel);
}

/// <summary>Events of Pdfdecryptor (members: sbx200d6.cs).</summary>
public partial interface sbx200d6 {
}

/// <summary>Events of Messagetimestampverifier (no member called yet by a core class in the files).</summary>
public interface sbx200da {
}

/// <summary>Events of Messageverifier the core raises.</summary>
public interface sbx200dc {
	void FireSignatureFound(string issuerRDN, byte[] serialNumber, byte[] subjectKeyID, bool certFound, bool[] validateSignature, bool[] validateChain);
}

/// <summary>Events of Ocspmanager the core raises.</summary>
public interface sbx200dg {
	void FireCertificateValidate(String address, Boolean[] accept);
	void FireError(int errorCode, String description);
}

/// <summary>Events of Ocspserver the core raises.</summary>
public interface sbx200dk {
	void FireAccept(string remoteAddress, int remotePort, bool[] accept);
	void FireAuthAttempt(long connectionID, string username, string password, bool[] allow);
	void FireCertificateValidate(long connectionID, bool[] accept);
	void FireConnect(long connectionID, string remoteAddress, int remotePort);
	void FireDisconnect(long connectionID);
	void FireError(long connectionId, int errorCode, string description);
	void FireStatusRequest(long connectionId, string hashAlgorithm, byte[] issuerNameHash, byte[] issuerKeyHash, byte[] certificateSerial, int[] certStatus, int[] reason, string[] revocationTime, string[] thisUpdate, string[] nextUpdate);
	void FireTLSEstablished(long connectionID);
	void FireTLSShutdown(long connectionID);
}

/// <summary>Events of Officedecryptor the core raises.</summary>
public interface sbx200dm {
	void FireDecryptionPasswordNeeded(Boolean[] cancelDecryption);
	void FireNotification(String eventID, String eventParam);
}

/// <summary>Events of Officeencryptor the core raises.</summary>
public interface sbx200dp {
	void FireNotification(string eventID, string eventParam);
}

/// <summary>Events of Officequicksigner/Officesigner the quick-signer core raises (members in OfficeEvents.cs).</summary>
public partial interface sbx200dr {
}

/// <summary>Events of Officesigner the core raises.</summary>
public partial interface sbx200dt {
	void FireStoreCRL(byte[] CRL, string[] URI);
	void FireStoreCertificate(byte[] cert, string[] URI);
	void FireStoreOCSPResponse(byte[] OCSPResponse, string[] URI);
	void FireTLSCertValidate(string serverHostname, string serverIP, bool[] accept);
}

/// <summary>Events of Officeverifier the core raises.</summary>
public interface sbx200dv {
	void FireChainValidated(string subjectRDN, int validationResult, int validationDetails);
	void FireNotification(string eventID, string eventParam);
	void FireRetrieveCRL(string URI);
	void FireRetrieveCertificate(string URI);
	void FireRetrieveOCSPResponse(string URI);
	void FireSignatureFound(string issuerRDN, byte[] serialNumber, byte[] subjectKeyID, bool certFound, bool[] validateSignature, bool[] validateChain);
	void FireSignatureValidated(string issuerRDN, byte[] serialNumber, byte[] subjectKeyID, int validationResult);
	void FireStoreCRL(byte[] CRL, string[] URI);
	void FireStoreCertificate(byte[] cert, string[] URI);
	void FireStoreOCSPResponse(byte[] OCSPResponse, string[] URI);
	void FireTLSCertValidate(string serverHostname, string serverIP, bool[] accept);
	void FireTimestampFound(string issuerRDN, byte[] serialNumber, byte[] subjectKeyID, bool certFound, bool[] validateTimestamp, bool[] validateChain);
	void FireTimestampValidated(string issuerRDN, byte[] serialNumber, byte[] subjectKeyID, string time, int validationResult, int chainValidationResult, int chainValidationDetails);
}

/// <summary>Events of Restclient (no member called yet by a core class in the files).</summary>
public interface sbx200e0 {
}

/// <summary>Events of Restserver the core raises.</summary>
public interface sbx200e2 : sbx200ca {
	void FireCustomRequest(long connectionID, string URI, string HTTPMethod, bool[] handled);
}

/// <summary>Events of Samlidpserver the core raises.</summary>
public interface sbx200e6 {
	void FireAccept(String remoteAddress, int remotePort, Boolean[] accept);
	void FireConnect(long connectionId, String remoteAddress, int remotePort);
	void FireDisconnect(long connectionID);
	void FireError(int errorCode, String description);
	void FireSessionClosed(long connectionID);
	void FireSessionEstablished(long connectionID, String username);
}

/// <summary>Events of Samlreader the core raises.</summary>
public interface sbx200e8 {
	void FireSignatureFound(string issuerRDN, byte[] serialNumber, byte[] subjectKeyID, bool certFound, bool[] validateSignature, bool[] validateChain);
	void FireSignatureValidated(string issuerRDN, byte[] serialNumber, byte[] subjectKeyID, int validationResult);
}

/// <summary>Events of Pdfencryptor the core raises.</summary>
public interface sbx200eb {
	void FireNotification(string eventID, string eventParam);
}

/// <summary>Events of Pdfsigner the core raises.</summary>
public interface sbx200ed {
	void FireDecryptionInfoNeeded(bool[] cancelDecryption);
	void FireExternalSign(string operationId, string hashAlgorithm, string pars, string data, string[] signedData);
	void FireNotification(string eventID, string eventParam);
	void FireRecipientFound(string issuerRDN, byte[] serialNumber, byte[] subjectKeyID, bool certFound);
	void FireTLSCertValidate(string serverHostname, string serverIP, bool[] accept);
}

/// <summary>Events of Pdfverifier the core raises.</summary>
public interface sbx200eg {
	void FireChainValidated(string subjectRDN, int validationResult, int validationDetails);
	void FireDecryptionInfoNeeded(bool[] cancelDecryption);
	void FireNotification(string eventID, string eventParam);
	void FireRecipientFound(string issuerRDN, byte[] serialNumber, byte[] subjectKeyID, bool certFound);
	void FireSignatureFound(string issuerRDN, byte[] serialNumber, byte[] subjectKeyID, bool certFound, bool[] validateSignature, bool[] validateChain);
	void FireSignatureValidated(string issuerRDN, byte[] serialNumber, byte[] subjectKeyID, int validationResult);
	void FireTLSCertValidate(string serverHostname, string serverIP, bool[] accept);
	void FireTimestampFound(string issuerRDN, byte[] serialNumber, byte[] subjectKeyID, bool certFound, bool[] validateTimestamp, bool[] validateChain);
	void FireTimestampValidated(string issuerRDN, byte[] serialNumber, byte[] subjectKeyID, string time, int validationResult, int chainValidationResult, int chainValidationDetails);
}

/// <summary>Events of Pgpkeymanager (no member called yet by a core class in the files).</summary>
public interface sbx200ej {
}

/// <summary>Events of Pgpkeyring (no member called yet by a core class in the files).</summary>
public interface sbx200em {
}

/// <summary>Events of Pgpreader the core raises.</summary>
public interface sbx200ep {
	void FireEncryptionInfo(string keyIDs, bool integrityProtected, bool passphraseUsed);
	void FireFileExtractionStart(string filename, string timestamp);
	void FireKeyPassphraseNeeded(string keyID, string userID, bool mainKey, string[] passphrase, bool[] skip);
	void FireMultipleFilesFound(string tarFilename, bool[] proceed);
	void FirePassphraseNeeded(string[] passphrase, bool[] skip);
	void FireProgress(long current, long total, bool[] cancel);
	void FireSigned(string keyIDs, int signatureType);
}

/// <summary>Events of Pop3client the core raises.</summary>
public interface sbx200eu {
	void FireBeforeAuth();
	void FireCertificateValidate(string address, bool[] accept);
	void FireCommand(string cmd);
	void FireCommandReply(string cmd, string reply);
	void FireCommandReplyData(string cmd, string data);
	void FireError(int errorCode, string description);
	void FireExternalSign(string operationId, string hashAlgorithm, string pars, string data, string[] signedData);
	void FireProgress(long total, long current, bool[] cancel);
}

/// <summary>Events of Smtpclient the core raises.</summary>
public interface sbx200f6 {
	void FireBeforeAuth();
	void FireCertificateValidate(string address, bool[] accept);
	void FireCommand(string cmd);
	void FireCommandData(string cmd, string data);
	void FireCommandReply(string cmd, string reply);
	void FireError(int errorCode, string description);
	void FireExternalSign(string operationId, string hashAlgorithm, string pars, string data, string[] signedData);
	void FireProgress(long total, long current, bool[] cancel);
}

/// <summary>Events of Samlspserver the core raises.</summary>
public interface sbx200fs {
	void FireAccept(string remoteAddress, int remotePort, bool[] accept);
	void FireConnect(long connectionId, string remoteAddress, int remotePort);
	void FireDisconnect(long connectionID);
	void FireError(int errorCode, string description);
	void FireNotification(string eventID, string eventParam);
	void FireSessionClosed(long connectionID);
	void FireSessionEstablished(long connectionID, string username);
}

/// <summary>Events of Sftpclient (no member called yet by a core class in the files).</summary>
public partial interface sbx200fw {
}

/// <summary>Events of Webdavserver the core raises.</summary>
// The WebDAV server (a TLS server: its core keeps the subscriber as the TLS server handle's sbx200ca) raises the TLS server events too.
public interface sbx200g1 : sbx200ca {
	void FireAuthAttempt(long connectionID, String username, String password, Boolean[] allow);
	void FireBeforeRequest(long connectionID, String HTTPMethod, String URL, Boolean[] accept);
	void FireQueryQuota(long connectionID, String username, long[] available, long[] used);
}

/// <summary>Events of Websocketserver the core raises.</summary>
public interface sbx200g5 : sbx200ca {
	void FireAuthAttempt(long connectionID, string username, string password, bool[] allow);
	void FireBinaryData(long connectionID, byte[] buffer, bool last);
	void FireGetRequest(long connectionID, string URI, bool[] handled);
	void FireKeepAliveResponse(long connectionID);
	void FireTextData(long connectionID, string text, bool last);
}

/// <summary>Events of Xadessigner (no member called yet by a core class in the files).</summary>
public partial interface sbx200g7 {
}

/// <summary>Events of Xadessigner (no member called yet by a core class in the files).</summary>
public partial interface sbx200g8 {
}

/// <summary>Events of Soapsigner the core raises.</summary>
public interface sbx200gb {
	void FireExternalSign(string operationId, string hashAlgorithm, string pars, string data, string[] signedData);
	void FireFormatElement(string[] startTagWhitespace, string[] endTagWhitespace, int level, string path, bool hasChildElements);
	void FireFormatText(string[] text, int textType, int level, string path);
	void FireResolveReference(string URI, int referenceIndex);
}

/// <summary>Events of Soapsigner (no member called yet by a core class in the files).</summary>
public partial interface sbx200gf {
}

/// <summary>Events of Soapverifier (no member called yet by a core class in the files).</summary>
public partial interface sbx200gh {
}

/// <summary>Events of Soapverifier the core raises.</summary>
public interface sbx200gi {
	void FireReferenceValidated(string ID, string URI, string refType, int referenceIndex, bool digestValid);
	void FireResolveReference(string URI, int referenceIndex);
	void FireSignatureFound(string issuerRDN, byte[] serialNumber, byte[] subjectKeyID, bool certFound, bool[] validateSignature, bool[] validateChain);
	void FireSignatureValidated(string issuerRDN, byte[] serialNumber, byte[] subjectKeyID, int validationResult);
}

/// <summary>Events of Sshclient the core raises.</summary>
public interface sbx200gl {
	void FireAuthAttempt(int authType);
	void FireAuthFailed(int authenticationType);
	void FireAuthSucceeded();
	void FireBanner(byte[] text, byte[] language);
	void FireCommandCompleted(string command, int exitStatus, string exitMessage, string exitSignal);
	void FireCommandStart(string command);
	void FireConnect();
	void FireDataReceived(int channel, int bytesReceived, int totalBytesPending);
	void FireDataSent(int bytesSent, int bytesPending);
	void FireDisconnect(int closeReason);
	void FireError(int errorCode, string description);
	void FireKnownKeyReceived(int algorithm, int bits, string fingerprintSHA256);
	void FirePasswordChangeRequest(string prompt, string[] newPassword, bool[] cancel);
	void FirePrivateKeyNeeded(bool[] skip);
	void FireUnknownKeyReceived(int algorithm, int bits, string fingerprintSHA256, int[] action);
}

/// <summary>Events of Sshkeymanager (no member called yet by a core class in the files).</summary>
public interface sbx200go {
}

/// <summary>Events of Symmetriccrypto (no member called yet by a core class in the files).</summary>
public interface sbx200gq {
}

/// <summary>Events of Tlsclient the core raises.</summary>
public interface sbx200gs {
	void FireCertificateValidate(string address, bool[] accept);
	void FireError(int errorCode, string description);
	void FireExternalSign(string operationId, string hashAlgorithm, string pars, string data, string[] signedData);
	void FireNotification(string eventID, string eventParam);
}

/// <summary>Events of Tspserver the core raises.</summary>
public interface sbx200gu {
	void FireAccept(string remoteAddress, int remotePort, bool[] accept);
	void FireAuthAttempt(long connectionID, string username, string password, bool[] allow);
	void FireCertificateValidate(long connectionID, bool[] accept);
	void FireConnect(long connectionID, string remoteAddress, int remotePort);
	void FireDisconnect(long connectionID);
	void FireError(long connectionId, int errorCode, string description);
	void FireTLSEstablished(long connectionID);
	void FireTLSShutdown(long connectionID);
	void FireTimestampRequest(long connectionId, string hashAlgorithm, System.Byte[] messageImprint, string[] time, bool[] accept);
}

/// <summary>Events of Usermanager (no member called yet by a core class in the files).</summary>
public interface sbx200gw {
}

/// <summary>Events of Webdavclient (no member called yet by a core class in the files).</summary>
public partial interface sbx200gy {
}

/// <summary>An object that lists its descriptive property names and says whether it should be serialized.</summary>
public interface sbx200hk {
	string[] GetDescriptiveProps();
	bool GetShouldSerialize();
}

/// <summary>Events of Archivereader the core raises.</summary>
public interface sbx200o {
	void FireAfterExtractFile(string path, long fileSize, int dataSource);
	void FireBeforeExtractFile(string path, long fileSize, int[] dataSource, string[] extractionPath, bool[] skip);
	void FireDecryptionPasswordNeeded(string passwordTarget, bool[] cancel);
	void FireProgress(long processed, long total, long overallProcessed, long overallTotal, bool[] cancel);
	void FireRecipientFound(byte[] recipientHash, bool certFound);
	void FireSignatureFound(string issuerRDN, byte[] serialNumber, byte[] subjectKeyID, bool certFound, bool[] validateSignature, bool[] validateChain);
}
