/*
 * Callback delegates raised around certificate validation and when certificates, CRLs or OCSP
 * responses must be retrieved or stored. Their results come back through ref parameters.
 */
namespace SBXMLAdESIntf
{
  public delegate void TSBXAdESAfterCertificateValidateEvent(object Sender, SBX509.TElX509Certificate Cert,
    SBCertValidator.TElX509CertificateValidator CertValidator, SBX509.TSBCertificateValidity Validity, int Reason);


  public delegate void TSBXAdESBeforeCertificateValidateEvent(object Sender, SBX509.TElX509Certificate Cert, 
    SBCertValidator.TElX509CertificateValidator CertValidator);


  public delegate void TSBXAdESBeforeSaveUnsignedPropertyEvent(object Sender, SBXMLAdES.TElXMLAdESElement Element);


  /// <summary>
  /// Cert is ref, so a handler can supply the certificate that matches the Lookup it was given.
  /// </summary>
  public delegate void TSBXAdESCertificateNeededEvent(object Sender, SBCustomCertStorage.TElCertificateLookup Lookup, ref SBX509.TElX509Certificate Cert);


  /// <summary>
  /// CRL and ReleaseObj are both ref, so a handler supplies the object and the ReleaseObj flag
  /// together; the certificate and OCSP retrieval delegates use the same pair.
  /// </summary>
  public delegate void TSBXAdESRetrieveCRLEvent(object Sender, string URI, SBXMLAdES.TElXMLCRLRef CRLRef, 
    ref SBCRL.TElAbstractCRL CRL, ref bool ReleaseObj);


  public delegate void TSBXAdESRetrieveCertificateEvent(object Sender, string URI, SBXMLAdES.TElXMLCertID CertID, 
    ref SBX509.TElX509Certificate Cert, ref bool ReleaseObj);


  public delegate void TSBXAdESRetrieveCertificateV2Event(object Sender, string URI, SBXMLAdES.TElXMLCertIDV2 CertID,
    ref SBX509.TElX509Certificate Cert, ref bool ReleaseObj);


  public delegate void TSBXAdESRetrieveOCSPResponseEvent(object Sender, string URI, SBXMLAdES.TElXMLOCSPRef OCSPRef,
    ref SBOCSPClient.TElOCSPResponse OCSPResponse, ref bool ReleaseObj);


  /// <summary>
  /// URI is ref, so a handler that stores the CRL can hand back the location it used; the
  /// certificate and OCSP store delegates work the same way.
  /// </summary>
  public delegate void TSBXAdESStoreCRLEvent(object Sender, SBCRL.TElAbstractCRL CRL, ref string URI);


  public delegate void TSBXAdESStoreCertificateEvent(object Sender, SBX509.TElX509Certificate Cert, ref string URI);


  public delegate void TSBXAdESStoreOCSPResponseEvent(object Sender, SBOCSPClient.TElOCSPResponse OCSPResponse, ref string URI);
}
