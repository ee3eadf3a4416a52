/*
 * Declares a callback type that receives the HTTPS client and is named for the moment before a
 * request is signed, plus the object kinds a file-service storage distinguishes, with otUnknown at
 * 0.
 */
using System;
using List = System.Collections.Generic.List<object>;
using System.Collections.Generic;
using SBCustomCertStorage;
using SBSSHKeyStorage;
using SBHTTPSClient;
using SBStrUtils;
using SBAzureFileServiceDataStorage;
using SBSettings;


namespace SBAzureFileServiceDataStorage
{
    public delegate void TSBAzureFileServiceBeforeRequestSigningEvent(Object Sender, TElHTTPSClient HttpClient);
    public enum TSBAzureFileServiceDataStorageObjectType
    {
        otUnknown,                   
        otFolder,                    
        otFile                      
    }

}
