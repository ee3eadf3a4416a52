using System;
namespace SBOpenStackSwiftDataStorage
{
    /// <summary>
    /// Messages and protocol names for the object storage connector. The constants starting with C
    /// are used as JSON keys, header names or query fragments. Those holding "=" are ready-made
    /// key=value query parts.
    /// </summary>
    public class __Global
    {
        internal const string SHTTPClientNotFound = "HTTP client not found";
        
        internal const string SInvalidContainerName = "Invalid container name";
        
        internal const string SInvalidObjectName = "Invalid object name";
        
        internal const string SOpenStackSwiftStorageNotFound = "OpenStackSwift data storage component not found";
        
        internal const string SOpenStackSwiftServiceNotFound = "OpenStackSwift service component not found";
        
        internal const string SOpenStackSwiftAccountNotFound = "OpenStackSwift account component not found";
        
        internal const string SUseDSRawReadBlockInstead = "Use DSRawReadBlock() method instead";
        
        internal const string SCanUseCRCCheckOnlyInPassthroughMode = "CRC check can be only used in passthrough mode";
        
        internal const string SObjectAlreadyExists = "Object already exists";
        
        internal const string SContainerDoesNotExist = "Container does not exist";
        
        internal const string SApplicationKeyDoesNotExist = "Application Key does not exist";
        
        internal const string SNotImplemented = "Not implemented";
        
        internal const string SListingHasBeenCompleted = "Listing has been completed by previous calls";
        
        internal const string SUnexpectedEmptyResponse = "Unexpected empty response received";
        
        internal const string SSwiftServiceNotFound = " Swift Service not found";
        
        /// <summary>
        /// Holds two placeholders, the code and then the message, so callers must pass exactly that
        /// order to string.Format.
        /// </summary>
        internal const string SHttpRequestFailed = "HTTP request failed with code {0}, message is {1}";
        
        internal const string SServerHttpErrorTemplate = "OpenStackSwift server reports the following error: {0} \"{1}\"";
        
        /// <summary>
        /// Placeholders {0} to {3} are filled with HTTP status, HTTP reason, server error code and
        /// server message, in that order.
        /// </summary>
        internal const string SServerJsonErrorTemplate = "OpenStackSwift server reports the following error: {0} \"{1}\"\r\nError code: {2}\r\nMessage: {3}";
        
        internal const string OpenStackKeystoneVersion = "/v3";
        
        internal const string OpenStackSwiftVersion = "/v1";
        
        internal const string OpenStackSwiftToken = "/auth/tokens";
        
        internal const string OpenStackSwiftCatalog = "/auth/catalog";
        
        internal const string OpenStackSwiftServices = "/services";
        
        internal const string OpenStackSwiftEndpoints = "/endpoints";
        
        internal const string OpenStackSwiftUsers = "/users";
        
        internal const string OpenStackSwiftProjects = "/projects";
        
        internal const string CAll = "all";
        
        internal const string CAllowed = "allowed";
        
        internal const string CApplicationOctetStream = "application/octet-stream";
        
        internal const string CApplicationJson = "application/json";
        
        internal const string CAuth = "auth";
        
        internal const string CBytes = "bytes";
        
        internal const string CContentLength = "Content-Length";
        
        internal const string CContentDisposition = "Content-Disposition";
        
        internal const string CContentType = "Content-Type";
        
        internal const string CDefault = "Default";
        
        internal const string CDelimiter = "delimiter";
        
        internal const string CDescription = "description";
        
        internal const string CDomain = "domain";
        
        internal const string CDomainId = "domain_id";
        
        internal const string CEnabled = "enabled";
        
        internal const string CEndpoints = "endpoints";
        
        internal const string CError = "error";
        
        internal const string CErrorCode = "code";
        
        internal const string CErrorMessage = "message";
        
        internal const string CETag = "ETag";
        
        internal const string CExpiresAt = "expires_at";
        
        internal const string CFormatJson = "format=json";
        
        internal const string CHash = "hash";
        
        internal const string CId = "id";
        
        internal const string CIdentity = "identity";
        
        internal const string CInterfacePublic = "interface=public";
        
        internal const string CLastModified = "last_modified";
        
        internal const string CLastModifiedHeader = "Last-Modified";
        
        internal const string CLimit = "limit";
        
        internal const string CMarker = "marker";
        
        /// <summary>
        /// These placeholders appear literally in the URL templates, so they must stay byte for
        /// byte as given for a text replace to find them.
        /// </summary>
        internal const string CMaskProjectId = "$(project_id)s";
        
        internal const string CMaskTenantId = "$(tenant_id)s";
        
        internal const string CMethods = "methods";
        
        internal const string CName = "name";
        
        internal const string CObjectContentType = "content_type";
        
        internal const string CParentId = "parent_id";
        
        internal const string CPassword = "password";
        
        internal const string CPrefix = "prefix";
        
        internal const string CProject = "project";
        
        internal const string CProjects = "projects";
        
        internal const string CRegion = "region";
        
        internal const string CRegionId = "region_id";
        
        internal const string CServiceId = "service_id";
        
        internal const string CServices = "services";
        
        internal const string CScope = "scope";
        
        internal const string CSwift = "swift";
        
        internal const string CSystem = "system";
        
        internal const string CToken = "token";
        
        internal const string CTypeObjectStore = "type=object-store";
        
        internal const string CXAuthToken = "X-Auth-Token";
        
        internal const string CXContainerMeta = "X-Container-Meta-";
        
        internal const string CXContainerRead = "X-Container-Read";
        
        internal const string CXContainerWrite = "X-Container-Write";
        
        internal const string CXCopyFrom = "X-Copy-From";
        
        internal const string CXObjectMeta = "X-Object-Meta-";
        
        internal const string CXSubjectToken = "X-Subject-Token";
        
        internal const string CUrl = "url";
        
        internal const string CUser = "user";

        /// <summary>
        /// For example, 404 and "Not Found" give: OpenStackSwift server reports the following
        /// error: 404 "Not Found".
        /// </summary>
        internal static string FormatWithHttp(int AHttpStatus, string AHttpMessage)
        {
            string Result = default(string);
            Result = string.Format(SServerHttpErrorTemplate, AHttpStatus, AHttpMessage);
            return Result;
        }

        /// <summary>
        /// With no error body, this falls back to the HTTP-only text. With a body that is not an
        /// object, or that has no error object, the JSON template is still used but with empty code
        /// and message. For example, 409, "Conflict" and {"error":{"code":"x","message":"y"}} give
        /// the HTTP line followed by "Error code: x" and "Message: y" on separate lines.
        /// </summary>
        internal static string FormatWithJson(int HttpStatus, string HttpMessage, SBJSON.TElJsonEntity ErrorData)
        {
            string Result = default(string);
            string ErrorCode = null;
            
            string ErrorMessage = null;
            
            SBJSON.TElJsonObject ErrorObj = null;
            
            if (ErrorData == null)
            {
                Result = FormatWithHttp(HttpStatus, HttpMessage);
            }
            else
            {
                ErrorCode = SBStrUtils.__Global.EmptyString;
                ErrorMessage = SBStrUtils.__Global.EmptyString;
                if (ErrorData is SBJSON.TElJsonObject)
                {
                    ErrorObj = ((SBJSON.TElJsonObject)ErrorData).GetObjectIfExists(CError);
                    if (ErrorObj != null)
                    {
                        ErrorCode = ErrorObj.GetStringValue(CErrorCode, SBStrUtils.__Global.EmptyString);
                        ErrorMessage = ErrorObj.GetStringValue(CErrorMessage, SBStrUtils.__Global.EmptyString);
                    }
                    
                }
                
                Result = string.Format(SServerJsonErrorTemplate, HttpStatus, HttpMessage, ErrorCode, ErrorMessage);
            }
            
            return Result;
        }

        /// <summary>
        /// An empty input gives the empty date without trying to parse it. A parse failure also
        /// gives the empty date unless the global handler asks for a rethrow. Callers therefore
        /// cannot tell an empty value from one that could not be read.
        /// </summary>
        internal static DateTime ParseOpenStackDateTime(string S)
        {
            DateTime Result = default(DateTime);
            if (SBStrUtils.__Global.StringIsEmpty(S))
            {
                Result = SBUtils.__Global.EmptyDateTime();
            }
            else
            {
                try
                {
                    Result = SBUtils.__Global.ISO8601TimeToDateTime(S);
                }
                catch (Exception E)
                {
                    if (SBBaseClasses.__Global.DefaultExceptionHandler(E, ""))
                        throw;
                    
                    Result = SBUtils.__Global.EmptyDateTime();
                }
                
            }
            
            return Result;
        }
    }

    public class Unit : __Global
    {
    }

    public class EElOpenStackSwiftDataStorageError : SBDataStorage.EElDataStorageError
    {
        public EElOpenStackSwiftDataStorageError(string AMessage) : base(AMessage)
        {
        }

        public EElOpenStackSwiftDataStorageError(int AErrorCode, string AMessage) : base(AErrorCode, AMessage)
        {
        }

        public EElOpenStackSwiftDataStorageError(int AErrorCode, int ASupplErrorCode, string AMessage) : base(AErrorCode, ASupplErrorCode, AMessage)
        {
        }

        public EElOpenStackSwiftDataStorageError(int AErrorCode, string AMessage, Exception InnerException) : base(AErrorCode, AMessage, InnerException)
        {
        }

        public EElOpenStackSwiftDataStorageError(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage) : base(AErrorCode, AMessage, AInsertErrorCodeToMessage)
        {
        }

        public EElOpenStackSwiftDataStorageError(int AErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, AMessageFormat, Param1)
        {
        }

        public EElOpenStackSwiftDataStorageError(int AErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, AMessageFormat, Param1)
        {
        }

        public EElOpenStackSwiftDataStorageError(int AErrorCode, string AMessageFormat, string Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
        {
        }

        public EElOpenStackSwiftDataStorageError(int AErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
        {
        }

        public EElOpenStackSwiftDataStorageError(int AErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
        {
        }

        public EElOpenStackSwiftDataStorageError(int AErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
        {
        }

        public EElOpenStackSwiftDataStorageError(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
        {
        }

        public EElOpenStackSwiftDataStorageError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
        {
        }

        public EElOpenStackSwiftDataStorageError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4)
        {
        }

        public EElOpenStackSwiftDataStorageError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
        {
        }

        public EElOpenStackSwiftDataStorageError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
        {
        }

        public EElOpenStackSwiftDataStorageError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
        {
        }

        public EElOpenStackSwiftDataStorageError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
        {
        }

        public EElOpenStackSwiftDataStorageError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
        {
        }
    }

    /// <summary>
    /// Carries both the HTTP status and the server's own error code and message. The base receives
    /// the fixed code 129029 with the HTTP status as the supplementary code, so handlers can match
    /// on either.
    /// </summary>
    public class EElOpenStackSwiftServerError : SBBaseClasses.ESecureBlackboxError
    {
        protected int FHttpStatus = 0;

        protected string FHttpMessage = null;

        protected string FServerCode = null;

        protected string FServerMessage = null;

        public EElOpenStackSwiftServerError(int HttpStatus, string HttpMessage) : base(129029, HttpStatus, __Global.FormatWithHttp(HttpStatus, HttpMessage))
        {
            FHttpStatus = HttpStatus;
            FHttpMessage = HttpMessage;
            FServerCode = SBStrUtils.__Global.EmptyString;
            FServerMessage = SBStrUtils.__Global.EmptyString;
        }

        /// <summary>
        /// Reads the same error, code and message fields as FormatWithJson, so the properties agree
        /// with the message text. When the body is absent or not in that shape, both server fields
        /// stay empty strings and are never null.
        /// </summary>
        public EElOpenStackSwiftServerError(int HttpStatus, string HttpMessage, SBJSON.TElJsonEntity ErrorData) : base(129029, HttpStatus, __Global.FormatWithJson(HttpStatus, HttpMessage, ErrorData))
        {
            FHttpStatus = HttpStatus;
            FHttpMessage = HttpMessage;
            FServerCode = SBStrUtils.__Global.EmptyString;
            FServerMessage = SBStrUtils.__Global.EmptyString;
            if (ErrorData is SBJSON.TElJsonObject)
            {
                SBJSON.TElJsonObject ErrorObj = ((SBJSON.TElJsonObject)ErrorData).GetObjectIfExists("error");
                if (ErrorObj != null)
                {
                    FServerCode = ErrorObj.GetStringValue("code", SBStrUtils.__Global.EmptyString);
                    FServerMessage = ErrorObj.GetStringValue("message", SBStrUtils.__Global.EmptyString);
                }
                
            }
            
        }

        public string HttpMessage
        {
            get
            {
                return FHttpMessage;
            }
        }

        public int HttpStatus
        {
            get
            {
                return FHttpStatus;
            }
        }

        public string ServerCode
        {
            get
            {
                return FServerCode;
            }
        }

        public string ServerMessage
        {
            get
            {
                return FServerMessage;
            }
        }
    }
}
