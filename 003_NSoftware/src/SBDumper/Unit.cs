using System.Net.Sockets;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography;
using SBStrUtils;
using SBBaseClasses;
using SBSSLCommon;
using SBX509;
using SBX509Ext;
using SBCMSUtils;
using SBPrivateKeyInfo;
using SBPublicKeyInfo;
using SBRDN;
using SBGeneralName;
using SBX509Crl;
using SBCustomCertStorage;
using SBSubjectPublicKeyInfo;
using SBOCSPCommon;
using SBPKCS11;
using SBPKCS12;
using SBJWT;
using SBJOSE;
using SBUtils;
using SBConstants;
using SBStringList;
using SBRandom;
using SBMessages;
using SBDataCoding;
using SBHTTPCommon;
using SBHTTPClient;
using Net = SBDataCoding.Net;
using SBASN1Tree;
using SBSPKAC;

using SBCOMBase;
using SBCOMUtils;
using SBHTTPHelpers;
using SBASN1;
using SBSHA;
using SBPasswords;
using SBRX509;
using SBRDNRFC1779;
using SBRDNRFC2253;
using SBRDNRFC4514;
using SBExtendedKeyUsage;
using SBCertificate;
using SBCertificateChain;
using SBSOAP;
using SBXMLCore;
using SBXMLUtils;
using SBXMLTransform;
using SBXMLEnc;
using SBXAdES;
using SBXAdESCommon;
using SBXAdEST;
using SBXAdESA;
using SBXAdESS;
using SBXAdESXA;
using SBXAdESXL;
using SBDSUtils;
using SBPGPUtils;
using SBPGPKeys;
using SBPGPKeysStorage;
using SBHash;
using SBDER;
using SBPGPMessages;
using SBCRLStorage;
using SBCAPI;
using SBXCHAIN;
using SBCAPICHAIN;
using SBSslClientAuthentication;
using SBMime;
using SBAccessControl;
using Appearance = SBDataCoding.Appearance;
using SBDumper;
using SBWinCertStorage;
using SBPEReader;
using SBPFXCombiner;
using SBSASLCommon;
using SBChatBase;
using SBIRC;
using SBRADIUSCommon;
using SBPOP3;
using SBIMAP;
using SBSMTP;
using SBHashSpock;
using SBOTPCommon;
using SBAuthU2F;
using SBAuthU2FCommon;
using SBSHA3;
using SBMLDSA;
using SBJSON;
using SBLDAPUtils;
using SBAlgorithm;

using HttpDownloader = SBHTTPClient.Downloader;
using HttpOption = SBHTTPClient.Option;
using HttpStatusCodes = SBAlgorithm.StatusCodes;
using HttpStatusInfo = SBAlgorithm.StatusInfo;
using SBThrowHelpers;
namespace SBDumper
{
    /// <summary>
    ///  Contains type definitions for SBDumper. 
    ///  Examine this file to find the SBDumper data types and 
    ///  additional constants used.
    /// </summary>
    public class Unit : __Global
    {
    }
}
