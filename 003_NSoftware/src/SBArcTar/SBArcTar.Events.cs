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

// Declarations of units that stood in SBASN1/SBASN1.Types.Foreign.cs (moved here unchanged): the event delegates.
namespace SBArcTar
{
    public delegate void TSBTarCompressionFinishedEvent(Object Sender, TElTarArchiveDirectoryEntry Entry);

    public delegate void TSBTarCompressionStartEvent(Object Sender, TElTarArchiveDirectoryEntry Entry, ref bool Compress);

    public delegate void TSBTarCompressionStreamNeededEvent(Object Sender, TElTarArchiveDirectoryEntry Entry, ref System.IO.Stream Stream);

    public delegate void TSBTarCompressionTarToBZip2FinishedEvent(Object Sender);

    public delegate void TSBTarCompressionTarToBZip2StartEvent(Object Sender, ref bool Compress);

    public delegate void TSBTarCompressionTarToGZipFinishedEvent(Object Sender);

    public delegate void TSBTarCompressionTarToGZipStartEvent(Object Sender, ref bool Compress);

    public delegate void TSBTarExtractionFinishedEvent(Object Sender, TElTarArchiveDirectoryEntry Entry);

    public delegate void TSBTarExtractionMakeDirectoryEvent(Object Sender, TElTarArchiveDirectoryEntry Entry);

    public delegate void TSBTarExtractionStartEvent(Object Sender, TElTarArchiveDirectoryEntry Entry, ref bool Extract);

    public delegate void TSBTarExtractionStreamNeededEvent(Object Sender, TElTarArchiveDirectoryEntry Entry, ref System.IO.Stream Stream);

    /// <summary>
    /// Processed and Total refer to the current entry, while the Overall values span the whole
    /// archive; setting Cancel stops the work.
    /// </summary>
    public delegate void TSBTarProgressEvent(Object Sender, long Processed, long Total, long OverallProcessed, long OverallTotal, ref bool Cancel);

    public delegate void TSBTarUnCompressionTarFromBZip2FinishedEvent(Object Sender);

    /// <summary>
    /// The parameter is named Compress even in the decompression events; set it to false to skip
    /// that step.
    /// </summary>
    public delegate void TSBTarUnCompressionTarFromBZip2StartEvent(Object Sender, ref bool Compress);

    public delegate void TSBTarUnCompressionTarFromGZipFinishedEvent(Object Sender);

    public delegate void TSBTarUnCompressionTarFromGZipStartEvent(Object Sender, ref bool Compress);

    /// <summary>
    /// Param carries context tied to ForEvent; the handler sets UserAction to give its answer.
    /// </summary>
    public delegate void TSBTarUserActionNeededEvent(Object Sender, int ForEvent, String Description, Object Param, ref int UserAction);
}
