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
namespace SBArcZip
{
    /// <summary>
    /// The counts are ulong, unlike the long counts in the public progress events, so converting
    /// between them can overflow once a count goes past long.MaxValue.
    /// </summary>
    internal delegate void TSBLzmaOnProgressFunc(ulong Processed, ulong Total, ref bool Cancel);

    public delegate void TSBZipCompressionFinishedEvent(Object Sender, TElZipArchiveDirectoryEntry Entry);

    public delegate void TSBZipCompressionStartEvent(Object Sender, TElZipArchiveDirectoryEntry Entry, ref bool Compress);

    public delegate void TSBZipCompressionStreamNeededEvent(Object Sender, TElZipArchiveDirectoryEntry Entry, ref System.IO.Stream Stream);

    public delegate void TSBZipExtractionFinishedEvent(Object Sender, TElZipArchiveDirectoryEntry Entry);

    public delegate void TSBZipExtractionMakeDirectoryEvent(Object Sender, TElZipArchiveDirectoryEntry Entry);

    public delegate void TSBZipExtractionStartEvent(Object Sender, TElZipArchiveDirectoryEntry Entry, ref bool Extract);
}
