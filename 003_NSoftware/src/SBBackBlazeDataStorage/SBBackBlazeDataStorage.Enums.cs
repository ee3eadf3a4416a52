/*
 * Declares the enumerations a Backblaze B2 storage client uses for file-version actions,
 * operations a token allows, bucket visibility and account key capabilities. Each starts with an
 * Unknown member at value 0, so an unset field reads as unknown.
 */
using System.Collections.Generic; 
using System.Security.Cryptography;
using List = System.Collections.Generic.List<object>;
using SBUtils;
using SBHTTPSClient;
using SBHTTPSCommon;
using SBStrUtils;
using SBT4x4;
using SBBackBlazeDataStorage;
using SBHashFunction;

namespace SBBackBlazeDataStorage
{
    public enum TSBBackBlazeAction
    { 
        aUnknown,                    
        aUpload,                     
        aHide,                       
        aFolder,                     
        aStart                       
    }
    public enum TSBBackBlazeAllowedOperation
    { 
        aoUnknown,                   
        aoDownloadFileByName,        
        aoDownloadFileById,          
        aoUploadFile,                
        aoUploadPart                 
    }
    public enum TSBBackBlazeBucketType
    {
        btUnknown,                   
        btallPublic,                 
        btallPrivate,                
        btSnapshot                   
    }
    /// <summary>
    /// Capabilities take values in listed order, so cListKeys is 1, cReadFiles 8 and cDeleteFiles
    /// 11; an integer outside 0 to 11 can still be stored in this enum but has no name.
    /// </summary>
    public enum TSBBackBlazeCapability
    {
        cUnknown,                    
        cListKeys,                   
        cWriteKeys,                  
        cDeleteKeys,                 
        cListBuckets,                
        cWriteBuckets,               
        cDeleteBuckets,              
        cListFiles,                  
        cReadFiles,                  
        cShareFiles,                 
        cWriteFiles,                 
        cDeleteFiles                 
    }
}
