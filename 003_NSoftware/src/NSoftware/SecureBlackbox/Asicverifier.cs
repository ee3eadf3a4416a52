/*
 * Declares plain data holders derived from EventArgs, one per event kind, covering file
 * extraction, notifications, certificate/CRL/OCSP retrieval and storage, signature and timestamp
 * discovery and validation, TLS certificate checks and asynchronous completion. Each value sits in
 * an internal field, so only code in the same assembly can fill it, while subscribers see it
 * through a public property. Most properties are read-only, but a few also have setters, so a
 * handler can write a value back into the same field where code in the assembly can see it. None
 * of the types holds logic: each getter and setter goes straight to its field.
 */
using nsoftware.async;
using nsoftware.IPWorks.Nssb;
using nsoftware.IPWorks;
using System;
using System.ComponentModel;
namespace nsoftware.SecureBlackbox{
  public class AsicverifierFileExtractionStartEventArgs : EventArgs {
    /// <summary>
    /// Every type here except the async-completion one carries this internal Charset string, which
    /// has no public accessor.
    /// </summary>
    internal string Charset;
    internal string _FileName;
    public string FileName { get {return _FileName;}}
    internal long _FileSize;
    public long FileSize { get {return _FileSize;}}
    internal string _ModDate;
    public string ModDate { get {return _ModDate;}}
    internal string _DestFile;
    /// <summary>
    /// DestFile is the one writable member of this type; the setter stores whatever the handler
    /// assigns, including null or empty, without any checks.
    /// </summary>
    public string DestFile { get {return _DestFile;} set{_DestFile = value;}}
  }

  public class AsicverifierNotificationEventArgs : EventArgs {
    internal string Charset;
    internal string _EventID;
    public string EventID { get {return _EventID;}}
    internal string _EventParam;
    public string EventParam { get {return _EventParam;}}
  }

  public class AsicverifierRetrieveCertificateEventArgs : EventArgs {
    internal string Charset;
    internal string _URI;
    public string URI { get {return _URI;}}
  }

  public class AsicverifierRetrieveCRLEventArgs : EventArgs {
    internal string Charset;
    internal string _URI;
    public string URI { get {return _URI;}}
  }

  public class AsicverifierRetrieveOCSPResponseEventArgs : EventArgs {
    internal string Charset;
    internal string _URI;
    public string URI { get {return _URI;}}
  }

  public class AsicverifierSignatureFoundEventArgs : EventArgs {
    internal string Charset;
    internal string _IssuerRDN;
    public string IssuerRDN { get {return _IssuerRDN;}}
    internal byte[] _SerialNumber;
    /// <summary>
    /// The getter returns the stored array itself, not a copy, so changing its elements from a
    /// handler also changes _SerialNumber; the same holds for every byte[] property in this file.
    /// </summary>
    public byte[] SerialNumber { get {return _SerialNumber;}}
    internal byte[] _SubjectKeyID;
    public byte[] SubjectKeyID { get {return _SubjectKeyID;}}
    internal bool _CertFound;
    public bool CertFound { get {return _CertFound;}}
    internal bool _ValidateSignature;
    /// <summary>
    /// CertFound is read-only, but ValidateSignature and ValidateChain can each be set on their own
    /// by the handler, and each setter simply replaces its field.
    /// </summary>
    public bool ValidateSignature { get {return _ValidateSignature;} set{_ValidateSignature = value;}}
    internal bool _ValidateChain;
    public bool ValidateChain { get {return _ValidateChain;} set{_ValidateChain = value;}}
  }

  public class AsicverifierSignatureValidatedEventArgs : EventArgs {
    internal string Charset;
    internal string _IssuerRDN;
    public string IssuerRDN { get {return _IssuerRDN;}}
    internal byte[] _SerialNumber;
    public byte[] SerialNumber { get {return _SerialNumber;}}
    internal byte[] _SubjectKeyID;
    public byte[] SubjectKeyID { get {return _SubjectKeyID;}}
    internal int _ValidationResult;
    public int ValidationResult { get {return _ValidationResult;}}
  }

  public class AsicverifierStoreCertificateEventArgs : EventArgs {
    internal string Charset;
    internal byte[] _Cert;
    public byte[] Cert { get {return _Cert;}}
    internal string _URI;
    /// <summary>
    /// The Retrieve* types expose URI as read-only, while the Store* types let a handler assign URI
    /// next to the read-only payload; the same pattern appears for CRL and OCSP responses.
    /// </summary>
    public string URI { get {return _URI;} set{_URI = value;}}
  }

  public class AsicverifierStoreCRLEventArgs : EventArgs {
    internal string Charset;
    internal byte[] _CRL;
    public byte[] CRL { get {return _CRL;}}
    internal string _URI;
    public string URI { get {return _URI;} set{_URI = value;}}
  }

  public class AsicverifierStoreOCSPResponseEventArgs : EventArgs {
    internal string Charset;
    internal byte[] _OCSPResponse;
    public byte[] OCSPResponse { get {return _OCSPResponse;}}
    internal string _URI;
    public string URI { get {return _URI;} set{_URI = value;}}
  }

  public class AsicverifierTimestampFoundEventArgs : EventArgs {
    internal string Charset;
    internal string _IssuerRDN;
    public string IssuerRDN { get {return _IssuerRDN;}}
    internal byte[] _SerialNumber;
    public byte[] SerialNumber { get {return _SerialNumber;}}
    internal byte[] _SubjectKeyID;
    public byte[] SubjectKeyID { get {return _SubjectKeyID;}}
    internal bool _CertFound;
    public bool CertFound { get {return _CertFound;}}
    internal bool _ValidateTimestamp;
    /// <summary>
    /// These two flags follow the same settable pattern as the signature-found arguments, with
    /// ValidateTimestamp in place of ValidateSignature.
    /// </summary>
    public bool ValidateTimestamp { get {return _ValidateTimestamp;} set{_ValidateTimestamp = value;}}
    internal bool _ValidateChain;
    public bool ValidateChain { get {return _ValidateChain;} set{_ValidateChain = value;}}
  }

  public class AsicverifierTimestampValidatedEventArgs : EventArgs {
    internal string Charset;
    internal string _IssuerRDN;
    public string IssuerRDN { get {return _IssuerRDN;}}
    internal byte[] _SerialNumber;
    public byte[] SerialNumber { get {return _SerialNumber;}}
    internal byte[] _SubjectKeyID;
    public byte[] SubjectKeyID { get {return _SubjectKeyID;}}
    internal string _Time;
    public string Time { get {return _Time;}}
    internal int _ValidationResult;
    public int ValidationResult { get {return _ValidationResult;}}
    internal int _ChainValidationResult;
    /// <summary>
    /// The timestamp result and the chain results are kept in three separate integers, so each can
    /// report a different value.
    /// </summary>
    public int ChainValidationResult { get {return _ChainValidationResult;}}
    internal int _ChainValidationDetails;
    public int ChainValidationDetails { get {return _ChainValidationDetails;}}
  }

  public class AsicverifierTLSCertValidateEventArgs : EventArgs {
    internal string Charset;
    internal string _ServerHostname;
    public string ServerHostname { get {return _ServerHostname;}}
    internal string _ServerIP;
    public string ServerIP { get {return _ServerIP;}}
    internal bool _Accept;
    /// <summary>
    /// Accept is the only writable member here; the hostname and IP are read-only.
    /// </summary>
    public bool Accept { get {return _Accept;} set{_Accept = value;}}
  }

  /// <summary>
  /// Unlike the other types here, this one has no Charset field and nothing writable, only an error
  /// code and a description.
  /// </summary>
  public class AsicverifierAsyncCompletedEventArgs : EventArgs {
    internal int _ErrorCode;
    public int ErrorCode { get {return _ErrorCode;}}
    internal string _Description;
    public string Description { get {return _Description;}}
  }

}
