namespace SBPKCS11Base
{
    public enum TElPKCS11CertificateCategory
    {
        pccUnspecified,
        pccTokenUser,
        pccAuthority,
        pccOtherEntity
    }

    public enum TElPKCS11CertificateType
    {
        pctX509,
        pctWTLS,
        pctAttribute,
        pctVendorDefined
    }

    /// <summary>
    /// Same categories as TElPKCS11CertificateCategory above; values are kept in the same order.
    /// </summary>
    public enum TSBPKCS11CertCategory { ccUnspecified, ccTokenUser, ccAuthority, ccOtherEntity }
    public enum TSBPKCS11CertType { ctX509, ctWTLS, ctAttribute }
    public enum TSBPKCS11MIDPSecurityDomain { msdUnspecified, msdManufacturer, msdOperator, msdThirdParty }
    public enum TSBPKCS11ObjectType { otUnknown, otData, otCertificate, otX509Certificate, otWTLSCertificate, otX509AttributeCertificate, otPublicKey, otPrivateKey, otSecretKey, otHardwareFeature, otDomainParameters, otMechanism, otVendorDefined }
    public enum TSBPKCS11ProcAccess { ppaAuto, ppaAutoRelaxed, ppaGetFunctionList, ppaGetProcAddress }
    /// <summary>
    /// semNoMonitoring turns slot event watching off; the other two select how events are waited
    /// for. semAdvanced (certificate storage) and semStandardEx (SSH key storage) are the callers' names
    /// of the third mode: both hand the monitoring thread the same flag semSynchronous stands for.
    /// </summary>
    public enum TSBPKCS11SlotEventMonitoringMode { semNoMonitoring, semStandard, semSynchronous,
        semAdvanced = semSynchronous, semStandardEx = semSynchronous }
    public enum TSBPKCS11TextEncodingMode { temStandard, temANSI, temSmart, temUTF8 }
    /// <summary>
    /// ptmEnforceSingleThreaded forbids multithreaded use, while ptmTrySingleThreaded only prefers
    /// it.
    /// </summary>
    public enum TSBPKCS11ThreadingMode { ptmDefault, ptmTrySingleThreaded, ptmEnforceSingleThreaded }
    /// <summary>tamCached: the session's objects keep their attributes once read (TElPKCS11SessionInfo).</summary>
    public enum TSBPKCS11TokenAccessMode { tamCompatible, tamFull, tamCached }
}
