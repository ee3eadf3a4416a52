    /// <summary>
    ///  Describes protocol version of the SOAP Envelope.
    /// </summary>
    /// <exclude/>
    [sbx200jk("SOAPProtocolVersion")]
    public class SOAPProtocolVersions {
        /// <summary>
        ///  SOAP 1.1
        /// </summary>
        public const int spvSOAP11 = 0;
        /// <summary>
        ///  SOAP 1.2
        /// </summary>
        public const int spvSOAP12 = 1;
        /// <summary>
        ///  SOAP 1.1, unprefixed
        /// </summary>
        public const int spvSOAP11Unprefixed = 2;
    }

    /// <summary>
    ///  Describes type of the response received.
    /// </summary>
    /// <exclude/>
    [sbx200jk("SOAPResponseTypeEnum")]
    public class SOAPResponseTypes {
        /// <summary>
        ///  No response.
        /// </summary>
        public const int rctNone = 0;
        /// <summary>
        ///  SOAP envelope received.
        /// </summary>
        public const int rctEnvelope = 1;
        /// <summary>
        ///  HTML received.
        /// </summary>
        public const int rctHTML = 2;
        /// <summary>
        ///  Unknown response received.
        /// </summary>
        public const int rctUnknown = 3;
    }


    /// <summary>
    ///  Describes various WSSE errors.
    /// </summary>
    /// <exclude/>
    public class WSSErrorCodes {
        /// <summary>
        ///  WSE8001.
        /// </summary>
        public const int SecureBlackbox_WSEBase_UnsecureMessage = 33554433;
        /// <summary>
        ///  WSE8002.
        /// </summary>
        public const int SecureBlackbox_WSEBase_UnsignedPart = 33554434;
        /// <summary>
        ///  WSE8003.
        /// </summary>
        public const int SecureBlackbox_WSEBase_NoSecurityHeaderInMessage = 33554435;
        /// <summary>
        ///  WSE8004.
        /// </summary>
        public const int SecureBlackbox_WSEBase_UnmatchedKey = 33554436;
        /// <summary>
        ///  WSE8101.
        /// </summary>
        public const int SecureBlackbox_WSEBase_WrongCertThumbprint = 33554689;
        /// <summary>
        ///  WSE8102.
        /// </summary>
        public const int SecureBlackbox_WSEBase_CertTrusted = 33554690;
    }


    /// <summary>
    ///  Describes various WSSE events.
    /// </summary>
    /// <exclude/>
    public class WSSEventCodes {
        /// <summary>
        ///  Reports unsecured message being sent.
        /// </summary>
        public const int WSE8001 = 920;
        /// <summary>
        ///  Reports unsigned message part.
        /// </summary>
        public const int WSE8002 = 921;
        /// <summary>
        ///  Reports unmatched key.
        /// </summary>
        public const int WSE8004 = 922;
        /// <summary>
        ///  Reports message without WSSE header.
        /// </summary>
        public const int WSE8003 = 923;
        /// <summary>
        ///  Informs of wrong certificate thumbprint.
        /// </summary>
        public const int WSE8101 = 924;
        /// <summary>
        ///  Informs of a result of certification validation.
        /// </summary>
        public const int WSE8102 = 925;
    }


    /// <summary>
    ///  Describes WSS signature type.
    /// </summary>
    /// <exclude/>
    [sbx200jk("SOAPSignatureType")]
    public class SOAPSignatureTypes {
        /// <summary>
        ///  X.509 certificate.
        /// </summary>
        public const int stX509 = 0;
        /// <summary>
        ///  Raw key.
        /// </summary>
        public const int stKey = 1;
        /// <summary>
        ///  In-place key.
        /// </summary>
        public const int stEmbeddedKeyValue = 2;
    }


    /// <summary>
    ///  Describes how the signing certificate is to be embedded into WSS message.
    /// </summary>
    /// <exclude/>
    [sbx200jk("WSSEmbedCertificateMethod")]
    public class WSSEmbedCertificateMethods {
        /// <summary>
        ///  Uses BinarySecurityToken.
        /// </summary>
        public const int ecmBinarySecurityToken = 0;
        /// <summary>
        ///  Uses IssuerSerial in SecurityTokenReference.
        /// </summary>
        public const int ecmIssuerSerial = 1;
        /// <summary>
        ///  Uses X509SKI in SecurityTokenReference.
        /// </summary>
        public const int ecmSKI = 2;
        /// <summary>
        ///  Uses X509IssuerSerial in X509Data.
        /// </summary>
        public const int ecmX509IssuerSerial = 3;
        /// <summary>
        ///  Uses X509SKI in X509Data.
        /// </summary>
        public const int ecmX509SKIDirect = 4;
    }
