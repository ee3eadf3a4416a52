/*
 * Declares the Authenticode enumerations: digest algorithm choice, publisher statement type,
 * legacy or trusted timestamp kind, and the outcome of validating a signature.
 */
using SBASN1;
using SBBinaryTools;
using SBCertGen;
using SBCertValidation;
using SBDN;
using SBPKCS10;
using SBPKCS8;
using SBPEM;
using SBPKCS12;
using SBPublicKeyCrypto;
using SBRDN;
using SBRSA;
using SBSHA256;
using SBStrUtils;
using SBTSPServer;
using SBTimestamping;
using SBTSPCommon;
using SBTSPClient;
using SBUtils;
using SBX509;
using SBX509Ext;
using SBX509Tables;
using SBSessionPassword;
using SBSharedResource;
using SBAuthenticode;

namespace SBAuthenticode
{
    /// <summary>
    /// acdUnknown is the first member, so it is the value 0 that an unset field of this type holds;
    /// the SHA-3 members follow SHA-2 at 7 to 10.
    /// </summary>
    public enum TSBAuthenticodeDigestAlgorithm
    {
        acdUnknown,                  
        acdMD5,                      
        acdSHA1,                     
        acdSHA224,                   
        acdSHA256,                   
        acdSHA384,                   
        acdSHA512,                   
        acdSHA3_224,                 
        acdSHA3_256,                 
        acdSHA3_384,                 
        acdSHA3_512                  
    }

 
    public enum TSBAuthenticodeStatementType
    { 
        acsUnknown,                  
        acsIndividual,               
        acsCommercial                
    }

    public enum TSBAuthenticodeTimestampType
    { 
      actLegacy,
      actTrusted
    }

    /// <summary>
    /// Values run from unknown through valid and invalid to specific failure causes, so a caller
    /// testing only for acvValid treats corruption, a missing signer and a changed file alike as
    /// failure.
    /// </summary>
    public enum TSBAuthenticodeValidity 
    { 
        acvUnknown,                  
        acvValid,                    
        acvInvalid,                  
        acvCorrupted,                
        acvNoSigner,                 
        acvFileChanged               
    }
}
