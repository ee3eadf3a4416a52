using System;
using System.Reflection;

using SBUtils;
using SBTimestampCore;
using SBTimestampCommon;
using SBTimestampServer;
using SBTimestampClient;
using SBSimpleBlackbox;
using SBTypes;
using SBAttributeDecoder;
using SBASN1;
using SBASN1Tree;
using SBCDP;
using SBCertificateRequest;
using SBCertValidation;
using SBCRL;
using SBCustomCertStorage;
using SBDNSUtils;
using SBDSAUtils;
using SBECCUtils;
using SBGOSTCommon;
using SBHTTPClient;
using SBHTTPCommon;
using SBHTTPFormClient;
using SBHTTPMultipartForm;
using SBHTTPSClient;
using SBHTTPSCommon;
using SBIdnaCore;
using SBINTCertStorage;
using SBINTCertStorageCore;
using SBKeyboardInteractive;
using SBLDAPAttributeFilter;
using SBLDAPAttributeStorage;
using SBLDAPClient;
using SBLDAPCommon;
using SBLDAPMessageList;
using SBLDAPStorage;
using SBLDAPSubschema;
using SBLDAPTypes;
using SBLDAPUtils;
using SBLDIF;
using SBOCSPClient;
using SBOCSPCommon;
using SBP11;
using SBPEM;
using SBPKCS10;
using SBPKCS11;
using SBPKCS11Structures;
using SBPKCS12;
using SBPublicKeyCrypto;
using SBRDN;
using SBRSA;
using SBRSABlindSignature;
using SBRSACommon;
using SBSDTUtils;
using SBSSHAgent;
using SBSSHAgentClient;
using SBSSHAgentCommon;
using SBSSHAgentServer;
using SBSSHBase;
using SBSSHCertCommon;
using SBSSHClient;
using SBSSHCommon;
using SBSSHKeyStorage;
using SBSSHPipe;
using SBSSHServer;
using SBSSHWinAgentClient;
using SBStorageSettings;
using SBStringConversion;
using SBStringList;
using SBTSPClient;
using SBUTF8;
using SBUtilityObjects;
using SBX509;
using SBX509Extensions;
using SBAttributeDecoderHelpers;

using ArrayList = System.Collections.ArrayList;

using SBPDFDocument;
using SBPKCS7;
using SBPDFGraphicRenderer;
using SBPDFRenderingInfo;
using SBPDFSecurity;

// Declarations of other units that stood in SBASN1.Types.cs (moved here unchanged).

public delegate void sbx200ta(Object A_0, int A_1, String A_2, String A_3, ref bool A_4, ref bool A_5);

public delegate void sbx200tb(Object A_0, int A_1, String A_2, String A_3, int A_4, String A_5, ref bool A_6);

public delegate void sbx200tc(Object A_0, String A_1);

public delegate void sbx200td(Object A_0, int A_1, int A_2, String A_3);

public delegate void sbx200te(Object A_0, int A_1, int A_2, String A_3, ref int A_4);

public delegate void sbx200tf(Object A_0, int A_1);

public delegate void sbx200tg(Object A_0, int A_1);

public delegate void sbx200th(Object A_0, byte[] A_1, byte[] A_2);

public delegate void sbx200ti(Object A_0, String A_1, ref String A_2, ref bool A_3);

public delegate void sbx200tj(Object A_0, ref bool A_1);

public delegate void sbx200tk(Object A_0, int A_1);

public delegate void sbx200tn(Object A_0, ref long A_1, ref long A_2, ref String A_3);

public delegate void sbx200tw(Object A_0, long A_1, String A_2, int A_3, ref bool A_4);

public delegate void sbx200tx(Object A_0, long A_1, String A_2, int A_3);

public delegate void sbx200ty(Object A_0, long A_1, String A_2, int A_3);

public delegate void sbx200tz(Object A_0, long A_1, String A_2, String A_3, ref bool A_4, ref bool A_5);

public delegate void sbx200u0(Object A_0, ref bool A_1);

public delegate void sbx200u5(Object A_0, String A_1, byte[] A_2, byte[] A_3,
                                    bool A_4, ref bool A_5, ref bool A_6);

/// <summary>
/// The attribute links this int to the XMLSignatureValidity values.
/// </summary>
public delegate void sbx200u6(Object A_0, String A_1, byte[] A_2, byte[] A_3,
                                    [sbx200jl("XMLSignatureValidity")] int A_4);

public delegate void sbx200u7(Object A_0, String A_1, int A_2);

public delegate void sbx200u8(Object A_0, ref String A_1, int A_2, int A_3, String A_4);

public delegate void sbx200u9(Object A_0, ref String A_1, ref String A_2, int A_3, String A_4, bool A_5);

public delegate void sbx200ua(Object A_0, long A_1, String A_2, String A_3, ref int A_4);

public delegate void sbx200ub(Object A_0, long A_1, String A_2, ref int A_3);

public delegate void sbx200uc(Object A_0, long A_1, String A_2, ref int A_3);

public delegate void sbx200ud(Object A_0, long A_1, String A_2, ref int A_3);

public delegate void sbx200ue(Object A_0, long A_1, String A_2, ref int A_3);

public delegate void sbx200uf(Object A_0, long A_1, String A_2, int A_3, int A_4, ref int A_5, ref String A_6);

public delegate void sbx200ug(Object A_0, long A_1, String A_2, int A_3, ref int A_4);

public delegate void sbx200uh(Object A_0, long A_1, String A_2, int A_3, int A_4, ref int A_5);

public delegate void sbx200ui(Object A_0, long A_1, String A_2, ref int A_3);

public delegate void sbx200uj(Object A_0, long A_1, String A_2, ref int A_3);

public delegate void sbx200uk(Object A_0, long A_1, String A_2, String A_3, ref int A_4);

public delegate void sbx200ul(Object A_0, long A_1, String A_2, ref int A_3, ref String A_4);

public delegate void sbx200um(Object A_0, long A_1, String A_2, ref int A_3);

public delegate void sbx200un(Object A_0, long A_1, String A_2, ref int A_3);

public delegate void sbx200uo(Object A_0, long A_1, String A_2, String A_3, ref int A_4);

public delegate void sbx200up(Object A_0, long A_1, String A_2, String A_3, ref int A_4);

public delegate void sbx200uq(Object A_0, long A_1, String A_2, ref int A_3);

public delegate void sbx200ur(Object A_0, long A_1, String A_2, ref int A_3);

public delegate void sbx200us(Object A_0, long A_1, String A_2, String A_3, ref int A_4);

public delegate void sbx200ut(Object A_0, long A_1, String A_2, ref int A_3);

public delegate void sbx200uu(Object A_0, long A_1, String A_2, ref int A_3);

public delegate void sbx200v2(Object A_0, ref bool A_1);

public delegate void sbx200v3(Object A_0, String A_1, ref bool A_2);

public delegate void sbx200v9(Object A_0, long A_1, long A_2, ref bool A_3);

public delegate void sbx200vb(Object A_0, String A_1, String A_2, String A_3, int A_4, bool A_5);

/// <summary>
/// The members come in getter and setter pairs that share a type, each getter directly before its
/// setter.
/// </summary>
public interface sbx200vh
{
    int cq();
    void cr(int A_0);

    int cs();
    void ct(int A_0);

    int cu();
    void cv(int A_0);

    int cw();
    void cx(int A_0);

    String cy();
    void cz(String A_0);

    String c0();
    void c1(String A_0);

    String c2();
    void c3(String A_0);

    bool c4();
    void c5(bool A_0);

    byte[] c6();
    void c7(byte[] A_0);
}

public delegate void sbx200wa(Object A_0, ref bool A_1);

public delegate void sbx200wb(Object A_0, String A_1);

public delegate void sbx200wg(Object A_0, ref bool A_1);

public delegate void sbx200wh(Object A_0, byte[] A_1);

public delegate void sbx200wu(Object A_0, String A_1, byte[] A_2, byte[] A_3,
                                    bool A_4, ref bool A_5, ref bool A_6);

public delegate void sbx200wv(Object A_0, String A_1, byte[] A_2, byte[] A_3,
                                    [sbx200jl("XMLSignatureValidity")] int A_4);

public interface sbx200x
{
    void FireError(int ErrorCode, String Description);
    /// <summary>
    /// DataSource, LocalPath and Action are single-element out slots the handler may fill in for
    /// this file.
    /// </summary>
    void FirePrepareFile(String Path, long FileSize, int[] DataSource, String[] LocalPath, int[] Action);
    void FireBeforeCompressFile(String Path, long FileSize, int DataSource);
    void FireAfterCompressFile(String Path, long FileSize, int DataSource);
    /// <summary>
    /// The arrays of length one are used as out slots, so the handler writes into element 0.
    /// </summary>
    void FireProgress(long Processed, long Total, long OverallProcessed, long OverallTotal, bool[] Cancel);
    void FireRecipientFound(byte[] RecipientHash, bool CertFound);
    void FireDecryptionPasswordNeeded(String PasswordTarget, bool[] Cancel);
    void FireNotification(String EventID, String EventParam);
}

public interface sbx200z
{
    void FireError(int ErrorCode, String Description);
    /// <summary>
    /// SignedData[0] receives the result of the external signing.
    /// </summary>
    void FireExternalSign(String OperationId, String HashAlgorithm, String Pars, String Data, String[] SignedData);
    void FireStoreCertificate(byte[] Cert, String[] URI);
    void FireStoreCRL(byte[] CRL, String[] URI);
    void FireStoreOCSPResponse(byte[] OCSPResponse, String[] URI);
    void FireNotification(String EventID, String EventParam);
    /// <summary>
    /// Accept[0] receives the handler's decision.
    /// </summary>
    void FireTLSCertValidate(String ServerHostname, String ServerIP, bool[] Accept);
}

namespace SBAWSDataStorage
{
    public enum TSBAWSAuthType : int
    {
        awsaAccessKey = 0,
        awsaCertificate = 1,
    }

    public enum TSBAWSProtocol : int
    {
        awspREST = 0,
        awspSOAP = 1,
    }

    public enum TSBAWSS3AccessControlGranteeType : int
    {
        /// <summary>
        /// The first member is spelled acqt unlike the rest; code written against it must use that
        /// spelling.
        /// </summary>
        acqtUnknown = 0,
        acgtCanonicalUser = 1,
        acgtAmazonCustomerByEmail = 2,
        acgtGroup = 3,
        acgtAuthenticatedUsersGroup = 4,
        acgtAllUsersGroup = 5,
        acgtLogDeliveryGroup = 6,
    }

    public enum TSBAWSS3AccessControlPermission : int
    {
        acpUnknown = 0,
        acpRead = 1,
        acpWrite = 2,
        acpReadACP = 3,
        acpWriteACP = 4,
        acpFullControl = 5,
    }

    public delegate void TSBAWSS3BeforeRequestSigningEvent(System.Object Sender, SBHTTPSClient.TElHTTPSClient HttpClient);

    public enum TSBAWSS3BucketAccessType : int
    {
        awsbatAuto = 0,
        awsbatVirtualHost = 1,
        awsbatVirtualPath = 2,
    }

    public enum TSBAWSS3BucketVersioning : int
    {
        bvEnabled = 0,
        bvSuspended = 1,
        bvDisabled = 2,
    }

    public enum TSBAWSS3ReadObjectCondition : int
    {
        awsrNone = 0,
        awsrIfModifiedSince = 1,
        awsrIfUnmodifiedSince = 2,
        awsrIfMatch = 3,
        awsrIfNoneMatch = 4,
    }

    /// <summary>
    /// Custom 0 and Default 1 name no fixed region; the fixed ones start at 2. Values are part of
    /// the enum's contract, so new regions go at the end.
    /// </summary>
    public enum TSBAWSS3Region : int
    {
        awsrCustom = 0,
        awsrDefault = 1,
        awsrUSStandard = 2,
        awsrUSWestOregon = 3,
        awsrUSWestNCalifornia = 4,
        awsrEUIreland = 5,
        awsrEUFrankfurt = 6,
        awsrAPSingapore = 7,
        awsrAPSydney = 8,
        awsrAPTokyo = 9,
        awsrSASaoPaulo = 10,
        awsrAPSeoul = 11,
        awsrUSEastOhio = 12,
        awsrCanadaCentral = 13,
        awsrAPMumbai = 14,
        awsrEULondon = 15,
    }

}

