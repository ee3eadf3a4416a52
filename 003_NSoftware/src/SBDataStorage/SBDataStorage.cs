/*
 * Holds the shared constants for the storage layer and three process-wide handler factories. The
 * constants are enum aliases, identifier byte arrays, cloud error codes and message strings. Each
 * factory keeps a list of handler prototype objects, keyed by the byte array each prototype
 * returns from GetOID. Registering a metaclass builds a prototype and rejects an identifier
 * already present. CreateInstance finds the prototype whose identifier matches and asks it for a
 * new object. The security factory can also read a PKCS#7 message, use its content type as that
 * identifier, and load the message into the new handler.
 */
namespace SBDataStorage
{
	using SBConstants;
	using SBUtils;
	using SBStrUtils;
	using SBSHA2;
	using SBHashFunction;
	using SBMessages;
	using SBX509;
	using SBKeyProvider;
	using SBPKCS7;
	using SBTypes;
	using System;
	using System.Text;

	using SBCustomCertStorage;
	using SBProgress;
	using System.IO;
	using SBBaseClasses;
	using SBLists;
	using SBRandom;
	using SBCloudCore;

	using TStream = System.IO.Stream;
	using TFileStream = System.IO.FileStream;
	using TMemoryStream = System.IO.MemoryStream;
	using TEncoding = System.Text.Encoding;
	using TArray = System.Array;
	using HRESULT = System.Int32;

	/// <summary>
	/// Static holder for constants, global counters and the lazily created factory singletons used
	/// by the rest of the namespace.
	/// </summary>
	public class __Global
{
		/// <summary>
		/// Each enum member is mirrored as a constant here, so callers can write aitNone or dsoRead
		/// without the enum type prefix; C# allows const fields of enum type.
		/// </summary>
		public const TSBDSDataAuthInfoType aitNone = TSBDSDataAuthInfoType.aitNone;
		public const TSBDSDataAuthInfoType aitBasic = TSBDSDataAuthInfoType.aitBasic;
		public const TSBDSDataAuthInfoType aitExtended = TSBDSDataAuthInfoType.aitExtended;
		
		public const TSBDSDigestLocation dlLocal = TSBDSDigestLocation.dlLocal;
		public const TSBDSDigestLocation dlAppended = TSBDSDigestLocation.dlAppended;
		public const TSBDSDigestLocation dlEmbedded = TSBDSDigestLocation.dlEmbedded;
		
		public const TSBDataStorageOperation dsoNone = TSBDataStorageOperation.dsoNone;
		public const TSBDataStorageOperation dsoRead = TSBDataStorageOperation.dsoRead;
		public const TSBDataStorageOperation dsoWrite = TSBDataStorageOperation.dsoWrite;
		public const TSBDataStorageOperation dsoList = TSBDataStorageOperation.dsoList;
		public const TSBDataStorageOperation dsoDelete = TSBDataStorageOperation.dsoDelete;
		public const TSBDataStorageOperation dsoCopy = TSBDataStorageOperation.dsoCopy;
		public const TSBDataStorageOperation dsoRename = TSBDataStorageOperation.dsoRename;
		public const TSBDataStorageOperation dsoReadInfo = TSBDataStorageOperation.dsoReadInfo;
		public const TSBDataStorageOperation dsoWriteInfo = TSBDataStorageOperation.dsoWriteInfo;
		public const TSBDataStorageOperation dsoOther = TSBDataStorageOperation.dsoOther;
		public const TSBDataStorageOperation dsoLock = TSBDataStorageOperation.dsoLock;
		public const TSBDataStorageOperation dsoUnlock = TSBDataStorageOperation.dsoUnlock;
		
		public const TSBDSDataStorageFeature dsfObjectRead = TSBDSDataStorageFeature.dsfObjectRead;
		public const TSBDSDataStorageFeature dsfObjectWrite = TSBDSDataStorageFeature.dsfObjectWrite;
		public const TSBDSDataStorageFeature dsfBlockRead = TSBDSDataStorageFeature.dsfBlockRead;
		public const TSBDSDataStorageFeature dsfBlockWrite = TSBDSDataStorageFeature.dsfBlockWrite;
		public const TSBDSDataStorageFeature dsfMetadataGet = TSBDSDataStorageFeature.dsfMetadataGet;
		public const TSBDSDataStorageFeature dsfMetadataSet = TSBDSDataStorageFeature.dsfMetadataSet;
		public const TSBDSDataStorageFeature dsfCopy = TSBDSDataStorageFeature.dsfCopy;
		public const TSBDSDataStorageFeature dsfDelete = TSBDSDataStorageFeature.dsfDelete;
		
		public const SBUtils.TSBEncodingHandlerFeature ehfObjectEncoding = SBUtils.TSBEncodingHandlerFeature.ehfObjectEncoding;
		public const SBUtils.TSBEncodingHandlerFeature ehfObjectDecoding = SBUtils.TSBEncodingHandlerFeature.ehfObjectDecoding;
		public const SBUtils.TSBEncodingHandlerFeature ehfRandomAccessEncoding = SBUtils.TSBEncodingHandlerFeature.ehfRandomAccessEncoding;
		public const SBUtils.TSBEncodingHandlerFeature ehfRandomAccessDecoding = SBUtils.TSBEncodingHandlerFeature.ehfRandomAccessDecoding;
		

		/// <summary>
		/// The AUTHINFO_*, SECINFO_*, ENCINFO, DATAINFO and TRAILER_* arrays all begin with the
		/// same eight bytes as this array and add further bytes, so each of them has this array as
		/// a prefix.
		/// </summary>
		internal static readonly SBConstants.TByteArrayConst SB_OID_MIVAZO_AUTHINFO = (SBConstants.TByteArrayConst)new byte[] { 1, 2, 3, 4, 5, 6, 7, 8 };
		
		internal static readonly SBConstants.TByteArrayConst SB_OID_MIVAZO_AUTHINFO_NONE = (SBConstants.TByteArrayConst)new byte[] { 1, 2, 3, 4, 5, 6, 7, 8, 0, 1 };
		internal static readonly SBConstants.TByteArrayConst SB_OID_MIVAZO_AUTHINFO_BASIC = (SBConstants.TByteArrayConst)new byte[] { 1, 2, 3, 4, 5, 6, 7, 8, 0, 2 };
		internal static readonly SBConstants.TByteArrayConst SB_OID_MIVAZO_AUTHINFO_EXTENDED = (SBConstants.TByteArrayConst)new byte[] { 1, 2, 3, 4, 5, 6, 7, 8, 0, 3 };
		
		internal static readonly SBConstants.TByteArrayConst SB_OID_MIVAZO_SECINFO = (SBConstants.TByteArrayConst)new byte[] { 1, 2, 3, 4, 5, 6, 7, 8, 1, 0 };
		internal static readonly SBConstants.TByteArrayConst SB_OID_MIVAZO_SECINFO_DEFAULT = (SBConstants.TByteArrayConst)new byte[] { 1, 2, 3, 4, 5, 6, 7, 8, 1, 0, 1 };
		
		/// <summary>
		/// These three bytes are static fields, not const or readonly, so their values can be
		/// reassigned at run time; each holds a distinct value, one per digest-location name.
		/// </summary>
		internal static byte SB_DIGEST_LOCATION_LOCAL = 1;
		internal static byte SB_DIGEST_LOCATION_APPENDED_TO_DATA = 2;
		internal static byte SB_DIGEST_LOCATION_EMBEDDED_TO_DATA = 3;
		   
		
		internal static readonly SBConstants.TByteArrayConst SB_OID_MIVAZO_ENCINFO = (SBConstants.TByteArrayConst)new byte[] { 1, 2, 3, 4, 5, 6, 7, 8, 1, 1 };
		internal static readonly SBConstants.TByteArrayConst SB_OID_MIVAZO_DATAINFO = (SBConstants.TByteArrayConst)new byte[] { 1, 2, 3, 4, 5, 6, 7, 8, 1, 3 };
		
		internal static readonly SBConstants.TByteArrayConst SB_OID_MIVAZO_TRAILER = (SBConstants.TByteArrayConst)new byte[] { 1, 2, 3, 4, 5, 6, 7, 8, 2, 0 };
		internal static readonly SBConstants.TByteArrayConst SB_OID_MIVAZO_TRAILER_PROPERTY = (SBConstants.TByteArrayConst)new byte[] { 1, 2, 3, 4, 5, 6, 7, 8, 2, 0, 1 };
		internal static readonly SBConstants.TByteArrayConst SB_OID_MIVAZO_TRAILER_PROPERTY_DATA_HASH = (SBConstants.TByteArrayConst)new byte[] { 1, 2, 3, 4, 5, 6, 7, 8, 2, 0, 1, 0 };
		internal static readonly SBConstants.TByteArrayConst SB_OID_MIVAZO_TRAILER_PROPERTY_METADATA_HASH = (SBConstants.TByteArrayConst)new byte[] { 1, 2, 3, 4, 5, 6, 7, 8, 2, 0, 1, 1 };
		
		public const string SB_DEFSECHANDLER_MD_NAME = "eldosdefsecinfo";
		public const string SB_CONTENTLENGTH_MD_NAME = "eldoscontentlength";

		public const int ERROR_FACILITY_CLOUD = 126976;
		public const int ERROR_CLOUD_ERROR_FLAG = 2048;
		/// <summary>
		/// Bitwise OR of the three parts: 126976 is 0x1F000, which already contains the 4096
		/// (0x1000) bit, so the result is 0x1F800 = 129024. INTERNAL_ERROR is then 129025 and
		/// UNSUPPORTED_OPERATION is 129026.
		/// </summary>
		public const int SB_CLOUD_ERROR_BASE = ERROR_FACILITY_CLOUD | ERROR_CLOUD_ERROR_FLAG | 4096;
		public const int SB_CLOUD_ERROR_INTERNAL_ERROR = SB_CLOUD_ERROR_BASE + 1;
		public const int SB_CLOUD_ERROR_UNSUPPORTED_OPERATION = SB_CLOUD_ERROR_BASE + 2;
		public const int SB_CLOUD_ERROR_UNSUPPORTED_MD_LOCATION = SB_CLOUD_ERROR_BASE + 39;
		public const int SB_CLOUD_ERROR_WRONG_METADATA_MODE = SB_CLOUD_ERROR_BASE + 3;
		public const int SB_CLOUD_ERROR_CRC_CHECK_IN_PT_ONLY = SB_CLOUD_ERROR_BASE + 4;
		public const int SB_CLOUD_ERROR_HTTP_REQUEST_FAILED = SB_CLOUD_ERROR_BASE + 5;
		public const int SB_CLOUD_ERROR_BAD_PARAMETERS = SB_CLOUD_ERROR_BASE + 6; 
		public const int SB_CLOUD_ERROR_LISTING_COMPLETED = SB_CLOUD_ERROR_BASE + 7; 
		public const int SB_CLOUD_ERROR_OBJECT_EXISTS = SB_CLOUD_ERROR_BASE + 8; 
		public const int SB_CLOUD_ERROR_NOT_IMPLEMENTED = SB_CLOUD_ERROR_BASE + 9; 
		public const int SB_CLOUD_ERROR_NO_BUCKET = SB_CLOUD_ERROR_BASE + 10;
		public const int SB_CLOUD_ERROR_UNEXPECTED_MESSAGE = SB_CLOUD_ERROR_BASE + 11;
		public const int SB_CLOUD_ERROR_VERSIONING_DISABLED = SB_CLOUD_ERROR_BASE + 12;
		public const int SB_CLOUD_ERROR_BAD_NOTIFY_CONFIG = SB_CLOUD_ERROR_BASE + 13;
		public const int SB_CLOUD_ERROR_OPERATION_FAILED = SB_CLOUD_ERROR_BASE + 14;
		public const int SB_CLOUD_ERROR_NO_HTTP_CLIENT = SB_CLOUD_ERROR_BASE + 15;
		public const int SB_CLOUD_ERROR_INVALID_OBJECT_NAME = SB_CLOUD_ERROR_BASE + 16;
		public const int SB_CLOUD_ERROR_INVALID_JSON_RESPONSE = SB_CLOUD_ERROR_BASE + 36;
		public const int SB_CLOUD_ERROR_INVALID_ACCOUNT_INFO = SB_CLOUD_ERROR_BASE + 41;
		public const int SB_CLOUD_ERROR_INVALID_OBJECT_KIND = SB_CLOUD_ERROR_BASE + 43;
		public const int SB_CLOUD_ERROR_INVALID_OPERATION = SB_CLOUD_ERROR_BASE + 43;
		public const int SB_CLOUD_ERROR_INVALID_RESPONSE = SB_CLOUD_ERROR_BASE + 45;
		public const int SB_CLOUD_ERROR_INVALID_OBJECT_ID = SB_CLOUD_ERROR_BASE + 54;
		public const int SB_CLOUD_ERROR_INVALID_AUTH_CODE = SB_CLOUD_ERROR_BASE + 34;
		
		/// <summary>
		/// The codes below are base plus an offset, and the offsets are not listed in numeric
		/// order, so check the whole list for a free offset before adding a new code.
		/// </summary>
		public const int SB_CLOUD_ERROR_INTERRUPTED_BY_USER = SB_CLOUD_ERROR_BASE + 18;
		public const int SB_CLOUD_ERROR_STORAGE_NOT_FOUND = SB_CLOUD_ERROR_BASE + 19;
		public const int SB_CLOUD_ERROR_STREAM_NOT_READABLE = SB_CLOUD_ERROR_BASE + 20;
		public const int SB_CLOUD_ERROR_STREAM_NOT_WRITEABLE = SB_CLOUD_ERROR_BASE + 21;
		public const int SB_CLOUD_ERROR_EDIT_MEDIA_URL_NOT_FOUND = SB_CLOUD_ERROR_BASE + 22;
		public const int SB_CLOUD_ERROR_UNSUPPORTED_FEATURE = SB_CLOUD_ERROR_BASE + 23;
		public const int SB_CLOUD_ERROR_CANT_MODIFY_METADATA = SB_CLOUD_ERROR_BASE + 24;
		public const int SB_CLOUD_ERROR_CANT_COPY_FOLDERS = SB_CLOUD_ERROR_BASE + 25;
		public const int SB_CLOUD_ERROR_EDIT_URL_NOT_FOUND = SB_CLOUD_ERROR_BASE + 26;
		public const int SB_CLOUD_ERROR_OBJECT_NOT_FOUND = SB_CLOUD_ERROR_BASE + 27;
		public const int SB_CLOUD_ERROR_AUTH_FAILED = SB_CLOUD_ERROR_BASE + 28;
		public const int SB_CLOUD_ERROR_OBJECT_NOT_FOLDER = SB_CLOUD_ERROR_BASE + 29;
		public const int SB_CLOUD_ERROR_OBJECT_URL_NOT_AVAIL = SB_CLOUD_ERROR_BASE + 30;
		public const int SB_CLOUD_ERROR_FILE_INACCESSIBLE = SB_CLOUD_ERROR_BASE + 31;
		public const int SB_CLOUD_ERROR_AUTH_NOT_STARTED = SB_CLOUD_ERROR_BASE + 32;
		public const int SB_CLOUD_ERROR_UPLOAD_NOT_STARTED = SB_CLOUD_ERROR_BASE + 33;
		public const int SB_CLOUD_ERROR_UPLOAD_NOT_COMPLETED = SB_CLOUD_ERROR_BASE + 51;
		public const int SB_CLOUD_ERROR_CANT_PRESERVE_METADATA = SB_CLOUD_ERROR_BASE + 35;
		public const int SB_CLOUD_ERROR_FAILED_GET_COPY_REF = SB_CLOUD_ERROR_BASE + 37;
		public const int SB_CLOUD_ERROR_CANT_CONSTRUCT_MDPATH = SB_CLOUD_ERROR_BASE + 38;
		public const int SB_CLOUD_ERROR_BAD_JSON_OBJ = SB_CLOUD_ERROR_BASE + 42;
		public const int SB_CLOUD_ERROR_PROPERTY_NOT_FOUND = SB_CLOUD_ERROR_BASE + 44;
		public const int SB_CLOUD_ERROR_RESUME_UPLOAD_FAILED = SB_CLOUD_ERROR_BASE + 46;
		public const int SB_CLOUD_ERROR_RESUME_INVALID_RANGE = SB_CLOUD_ERROR_BASE + 47;
		public const int SB_CLOUD_ERROR_SERVER_REPORTED_ERROR = SB_CLOUD_ERROR_BASE + 48;
		public const int SB_CLOUD_ERROR_NO_RESUME_ID = SB_CLOUD_ERROR_BASE + 49;
		public const int SB_CLOUD_ERROR_WRONG_OBJECT_TYPE = SB_CLOUD_ERROR_BASE + 50;
		public const int SB_CLOUD_ERROR_COMMENTS_NOT_ENABLED = SB_CLOUD_ERROR_BASE + 52;
		public const int SB_CLOUD_ERROR_TAGS_NOT_ENABLED = SB_CLOUD_ERROR_BASE + 53;
		public const int SB_CLOUD_ERROR_NO_AUTH_EVENT_HANDLER = SB_CLOUD_ERROR_BASE + 55;
		public const int SB_CLOUD_ERROR_COPY_FAILED = SB_CLOUD_ERROR_BASE + 56;
		public const int SB_CLOUD_ERROR_COPY_TIMEOUT = SB_CLOUD_ERROR_BASE + 57;
		public const int SB_CLOUD_ERROR_ACCESS_DENIED = SB_CLOUD_ERROR_BASE + 58;
		public const int SB_CLOUD_ERROR_CONTENT_NOT_READY = SB_CLOUD_ERROR_BASE + 59;
		public const int SB_CLOUD_ERROR_FAILED_BITS_SESSION = SB_CLOUD_ERROR_BASE + 60;
		public const int SB_CLOUD_ERROR_ACCESS_TOKEN_EXPIRED = SB_CLOUD_ERROR_BASE + 61;
		public const int SB_CLOUD_ERROR_BAD_STREAM = SB_CLOUD_ERROR_BASE + 62;
		public const int SB_CLOUD_ERROR_OPERATION_TIMEOUT = SB_CLOUD_ERROR_BASE + 63;
		public const int SB_CLOUD_ERROR_FOLDER_NOT_SHARED = SB_CLOUD_ERROR_BASE + 64;
		public const int SB_CLOUD_ERROR_FILE_NOT_SHARED = SB_CLOUD_ERROR_BASE + 65;
		public const int SB_CLOUD_ERROR_CANT_DELETE_DELETED_OBJECT = SB_CLOUD_ERROR_BASE + 66;
		public const int SB_CLOUD_ERROR_CANT_COPY_DELETED_OBJECT = SB_CLOUD_ERROR_BASE + 67;
		public const int SB_CLOUD_ERROR_UNSUPPORTED_OBJECT_TYPE = SB_CLOUD_ERROR_BASE + 68;
		public const int SB_CLOUD_ERROR_NO_APPLICATION_KEY = SB_CLOUD_ERROR_BASE + 69;
		public const int SB_CLOUD_ERROR_SERVICE_NOT_FOUND = SB_CLOUD_ERROR_BASE + 70;
		public const int SB_CLOUD_ERROR_ACCOUNT_NOT_FOUND = SB_CLOUD_ERROR_BASE + 71;

		/// <summary>
		/// Message texts for the exceptions raised here and elsewhere; entries ending in Str or Int
		/// carry a {0} placeholder that is filled with String.Format, for example with OIDToStr of
		/// an identifier or with a numeric return code.
		/// </summary>
		public const string SBadSecurityInfo = "Bad security info";
		public const string SBadContentType = "Bad content type";
		public const string SBadKeyInfo = "Bad key info record";
		public const string SBadEnvelopedData = "Bad enveloped data";
		public const string SBadAuthInfo = "Bad data authentication info";
		public const string SInternalError = "Internal error";
		public const string SUnsupportedOperation = "Unsupported operation";
		public const string SNoEncryptionCertificatesFound = "No encryption certificates found";
		public const string SNoEncryptionKeyMaterialFound = "No encryption key material found";
		public const string SBadKeyMaterial = "Bad key material";
		public const string SFailedToCreateSecurityHandler = "Failed to create security handler of the needed type";
		public const string SFailedToExtractKeyMaterial = "Failed to extract key material";
		public const string SObjectIsStoredInUnencryptedForm = "Object is stored in unencrypted form";
		public const string SEncryptionKeyNotAvailable = "Encryption key is not available";
		public const string SObjectDoesNotExist = "Object does not exist";
		public const string SBadBlockSize = "Bad block size";
		public const string SOffsetShouldBeAMultipleOfBlockSize = "Offset should be a multiple of block size";
		public const string SSizeShouldBeAMultipleOfBlockSize = "Size should be a multiple of block size";
		public const string SDataAuthenticationFailed = "Data authentication failed";
		public const string SCannotCopyUnprotectedObjectToProtected = "Cannot copy unprotected object to protected";
		public const string SCannotCopyProtectedObjectToUnprotected = "Cannot copy protected object to unprotected";
		public const string SUnsupportedSecurityHandlerType = "Unsupported security handler type";
		public const string SRandomAccessNotSupported = "Random access to encoded objects is not supported";
		public const string SExtAuthNotSupportedByHandler = "Extended authentication information is not supported by the selected encoding handler";
		public const string SKeyEncryptionAlgorithmNotSet = "Key encryption algorithm is not set";
		public const string SUnsupportedHMACAlgorithm = "Unsupported HMAC algorithm";
		public const string SBadUserDataChecksum = "Bad user data checksum";
		public const string SUnsupportedDataEncryptionAlgorithm = "Unsupported data encryption algorithm";
		public const string SUnsupportedKeyEncryptionAlgorithm = "Unsupported key encryption algorithm";
		public const string SUnsupportedAuthInfoType = "Unsupported auth info type";
		public const string SPerBlockAccessUnsupported = "Per block access is not supported in this mode";
		public const string SOperationUnsupportedInExtMDMode = "Operation is unsupported in external metadata mode";
		public const string SNoSigningCertificate = "No signing-capable certificate found";
		public const string SMetadataDigestMismatch = "Metadata digest mismatch";
		public const string SIncompatibleDestinationSecurityHandler = "Incompatible destination security handler or its configuration";
		public const string SStreamObjectIsBad = "Stream object is bad";
		public const string SInvalidAccountInfo = "Invalid account info object";
		public const string SInvalidJsonResponse = "Invalid JSON response";        
		public const string SInvalidObjectKind = "Invalid object kind";        
		public const string SInvalidObjectID = "Invalid object identifier";        
		public const string SWrongObjectType = "Wrong object type";
		public const string SAttemptToAccessMetadataFilesInEmbMDMode = "Attempt to access metadata files in embedded metadata mode";    
		public const string SOperationTimeout = "Operation timeout";
		public const string SFolderNotShared = "Folder is not shared";
		public const string SFileNotShared = "File is not shared";
		public const string SCantDeleteDeletedObject = "Cannot delete a deleted object";
		public const string SCantCopyDeletedObject = "Cannot copy a deleted object";
		public const string SUnsupportedObjectType = "Unsupported object type";
		public const string SHandlerAlreadyRegisteredStr = "The handler ({0}) already registered";
		public const string SHandlerNotFoundStr = "The handler ({0}) not found";
		public const string SEncodingHandlerAlreadyRegisteredStr = "The encoding handler ({0}) already registered";
		public const string SEncodingHandlerNotFoundStr = "The encoding handler ({0}) not found";
		public const string SBadSecurityInfoInt = "Bad security info, error {0}";
		public const string SDecryptionErrorInt = "Decryption error ({0})";
		public const string SEncryptionErrorInt = "Encryption error ({0})";
		public const string SSignatureValidationFailed = "Signature validation failed ({0})";
		
		/// <summary>
		/// Incremented by TickCounter with a plain ++, with no lock around it.
		/// </summary>
		internal static long G_TickCounter = 0;
			   
		/// <summary>
		/// These stay null until the matching accessor below first runs, and after that they hold
		/// the one shared instance.
		/// </summary>
		internal static TElDSKeyProtectionHandlersFactory G_KeyProtectionHandlersFactory = null;
		internal static TElDataStorageSecurityHandlersFactory G_DataStorageSecurityHandlersFactory = null;
		internal static TElDataStorageEncodingHandlersFactory G_DataStorageEncodingHandlersFactory = null;
		internal static void TickCounter()
		{
			G_TickCounter++;
		}
		

		/// <summary>
		/// Lazily creates the key protection factory with double-checked locking. The unlocked null
		/// test lets calls after the first skip the global lock. The second test, made under the
		/// lock, means two threads that both saw null still build only one factory.
		/// </summary>
		internal static TElDSKeyProtectionHandlersFactory KeyProtectionHandlersFactory()
		{
			if ( G_KeyProtectionHandlersFactory == null)
			{
				SBUtils.__Global.AcquireGlobalLock();
				try
				{
					// Re-checked here because another thread may have created the factory between
					// the first test and acquiring the lock.
					if (G_KeyProtectionHandlersFactory == null)
					{
						G_KeyProtectionHandlersFactory = new TElDSKeyProtectionHandlersFactory();
						// The new factory is handed to RegisterGlobalObject while the lock is
						// still held, so each factory created here is registered exactly once.
						SBUtils.__Global.RegisterGlobalObject(G_KeyProtectionHandlersFactory);
					}
				}
				finally
				{
					// Released in finally so a constructor or registration failure does not leave
					// the global lock held.
					SBUtils.__Global.ReleaseGlobalLock();
				}
			}
			return G_KeyProtectionHandlersFactory;
		}
		
		/// <summary>
		/// The same double-checked lazy creation as KeyProtectionHandlersFactory, applied to the
		/// security handler factory; it is public, whereas the key protection accessor is internal.
		/// </summary>
		public static TElDataStorageSecurityHandlersFactory DataStorageSecurityHandlersFactory()
		{
			if ( G_DataStorageSecurityHandlersFactory == null)
			{
				SBUtils.__Global.AcquireGlobalLock();
				try
				{
					if (G_DataStorageSecurityHandlersFactory == null)
					{
						G_DataStorageSecurityHandlersFactory = new TElDataStorageSecurityHandlersFactory();
						SBUtils.__Global.RegisterGlobalObject(G_DataStorageSecurityHandlersFactory);
					}
				}
				finally
				{
					SBUtils.__Global.ReleaseGlobalLock();
				}
			}
			return G_DataStorageSecurityHandlersFactory;
		}
		
		/// <summary>
		/// The same lazy single-instance pattern for the encoding handler factory, sharing the one
		/// global lock with the other two accessors.
		/// </summary>
		public static TElDataStorageEncodingHandlersFactory DataStorageEncodingHandlersFactory()
		{
			if ( G_DataStorageEncodingHandlersFactory == null)
			{
				SBUtils.__Global.AcquireGlobalLock();
				try
				{
					if (G_DataStorageEncodingHandlersFactory == null)
					{
						G_DataStorageEncodingHandlersFactory = new TElDataStorageEncodingHandlersFactory();
						SBUtils.__Global.RegisterGlobalObject(G_DataStorageEncodingHandlersFactory);
					}
				}
				finally
				{
					SBUtils.__Global.ReleaseGlobalLock();
				}
			}
			return G_DataStorageEncodingHandlersFactory;
		}
	}

	/// <summary>
	/// Registry of key protection handler prototypes. The list order gives the indexer positions,
	/// and no two entries may share an identifier.
	/// </summary>
	public class TElDSKeyProtectionHandlersFactory : TSBDisposableBase
	{
		
		/// <summary>
		/// Owned list of prototype handlers: the factory frees every entry in Destroy and
		/// UnregisterHandler.
		/// </summary>
		protected SBLists.ArrayList FList;
		
		protected int GetRegisteredHandlerCount()
		{
			int result;

			result = FList.Count;
			return result;
		}
		
		/// <summary>
		/// After construction the enveloped, encrypted and plain handlers sit at indices 0, 1 and
		/// 2, in that order.
		/// </summary>
		protected void RegisterDefaultHandlers()
		{
			RegisterHandler(TElDSEnvelopedDataKeyProtectionHandler.MetaClass.Instance);
			RegisterHandler(TElDSEncryptedDataKeyProtectionHandler.MetaClass.Instance);
			RegisterHandler(TElDSPlainKeyProtectionHandler.MetaClass.Instance);
		}
		
		protected TElDSCustomKeyProtectionHandler GetRegisteredHandler(int Index)
		{
			TElDSCustomKeyProtectionHandler result;

			result = FList[Index] as TElDSCustomKeyProtectionHandler;
			return result;
		}
		
		/// <summary>
		/// The list must exist before RegisterDefaultHandlers runs, because RegisterHandler reads
		/// its count and adds to it. If two default handlers reported the same identifier, the
		/// constructor would throw.
		/// </summary>
		public TElDSKeyProtectionHandlersFactory() : base()
		{
			FList = new SBLists.ArrayList();
			RegisterDefaultHandlers();
		}
		
		/// <summary>
		/// Each prototype is freed before the list itself. FreeAndNil takes an object by ref, so
		/// the list goes through a local object variable and is cast back into FList before the
		/// base Destroy runs.
		/// </summary>
		public override void Destroy()
		{
			int count = FList.Count;
			for (int i = 0; i < count; i++)
			{
				(FList[i] as TElDSCustomKeyProtectionHandler).Free();
			}
			object listObj = FList;
			SBUtils.__Global.FreeAndNil(ref listObj);
			FList = (SBLists.ArrayList)listObj;
			base.Destroy();
		}
		
		/// <summary>
		/// Builds a prototype from the metaclass and compares its identifier byte by byte with
		/// every registered one. A match throws an error that names the identifier as a string;
		/// otherwise the prototype is appended and the factory owns it.
		/// </summary>
		public void RegisterHandler(TElDSCustomKeyProtectionHandler.MetaClass Cls)
		{
			TElDSCustomKeyProtectionHandler handler = Cls.@new() as TElDSCustomKeyProtectionHandler;
			try
			{
				int count = RegisteredHandlerCount;
				for (int index = 0; index < count; index++)
				{
					// CompareContent compares the contents of the arrays, so two distinct array
					// objects holding the same bytes count as a duplicate.
					if (SBUtils.__Global.CompareContent(this[index].GetOID(), handler.GetOID()))
					{
						throw new EElKeyProtectionHandlerError(String.Format(__Global.SHandlerAlreadyRegisteredStr, SBStrUtils.__Global.OIDToStr(handler.GetOID())));
					}
				}
				
				FList.Add(handler);
			}
			catch (System.Exception)
			{
				object handlerObj = handler;
				SBUtils.__Global.FreeAndNil(ref handlerObj);
				handler = (TElDSCustomKeyProtectionHandler)handlerObj;
				throw;
			}
		}
		
		/// <summary>
		/// Frees the prototype before removing it; every later handler moves down one index, so
		/// indices saved before this call no longer point to the same handlers.
		/// </summary>
		public void UnregisterHandler(int Index)
		{
			(FList[Index] as TElDSCustomKeyProtectionHandler).Free();
			FList.RemoveAt(Index);
		}
		
		/// <summary>
		/// Linear search in registration order for the prototype with this identifier. If none
		/// matches, it throws an error naming the identifier. The prototype itself stays in the
		/// list, and the caller receives the result of its CreateInstance.
		/// </summary>
		public TElDSCustomKeyProtectionHandler CreateInstance(byte[] OID)
		{
			int count = RegisteredHandlerCount;
			for (int index = 0; index < count; index++)
			{
				if (SBUtils.__Global.CompareContent(this[index].GetOID(), OID))
				{
					return this[index].CreateInstance();
				}
			}
			
			throw new EElKeyProtectionHandlerError(String.Format(__Global.SHandlerNotFoundStr, SBStrUtils.__Global.OIDToStr(OID)));
		}    
		
		/// <summary>
		/// IndexerName makes the indexer appear in metadata as RegisteredHandlers rather than Item;
		/// it is read-only and casts the list entry with as.
		/// </summary>
		[System.Runtime.CompilerServices.IndexerName("RegisteredHandlers")]
		public TElDSCustomKeyProtectionHandler this[int Index]{
			get {
				return GetRegisteredHandler(Index);
			}
		}
		
		
		/// <summary>
		/// Read live from the list count, so it changes after each RegisterHandler or
		/// UnregisterHandler call.
		/// </summary>
		public int RegisteredHandlerCount{
			get {
				return GetRegisteredHandlerCount();
			}
		}    
	}

	/// <summary>
	/// Registry of data storage security handler prototypes, built the same way as the key
	/// protection factory, with one default handler at index 0.
	/// </summary>
	public class TElDataStorageSecurityHandlersFactory : TSBDisposableBase
	{
		
		/// <summary>
		/// Owned list of security handler prototypes, freed entry by entry in Destroy and singly in
		/// UnregisterHandler.
		/// </summary>
		protected SBLists.ArrayList FList;
		
		protected void RegisterDefaultHandlers()
		{
			RegisterHandler(TElDefaultDataStorageSecurityHandler.MetaClass.Instance);
		}
		
		protected TElCustomDataStorageSecurityHandler GetRegisteredHandler(int Index)
		{
			TElCustomDataStorageSecurityHandler result;

			result = FList[Index] as TElCustomDataStorageSecurityHandler;
			return result;
		}
		
		protected int GetRegisteredHandlerCount()
		{
			int result;

			result = FList.Count;
			return result;
		}
		
		public TElDataStorageSecurityHandlersFactory() : base()
		{
			FList = new SBLists.ArrayList();
			RegisterDefaultHandlers();
		}
		
		public override void Destroy()
		{
			int count = FList.Count;
			for (int i = 0; i < count; i++)
			{
				(FList[i] as TElCustomDataStorageSecurityHandler).Free();
			}
			object listObj = FList;
			SBUtils.__Global.FreeAndNil(ref listObj);
			FList = (SBLists.ArrayList)listObj;
			base.Destroy();
		}
		
		/// <summary>
		/// Shorthand that treats an existing identifier as an error and discards the returned
		/// index.
		/// </summary>
		public void RegisterHandler(TElCustomDataStorageSecurityHandler.MetaClass Cls)
		{
			RegisterHandler(Cls, true);
		}
		
		/// <summary>
		/// Returns the list index of the handler for this identifier. If the identifier is new,
		/// that is the index Add assigns. If it is already present and the flag is false, the index
		/// of the existing entry is returned and the new prototype is discarded.
		/// </summary>
		public int RegisterHandler(TElCustomDataStorageSecurityHandler.MetaClass Cls, bool ThrowExceptionIfAlreadyRegistered)
		{
			int result;
			TElCustomDataStorageSecurityHandler handler = Cls.@new() as TElCustomDataStorageSecurityHandler;
			object handlerObj;
			try
			{
				int count = RegisteredHandlerCount;
				for (int index = 0; index < count; index++)
				{
					if (SBUtils.__Global.CompareContent(this[index].GetOID(), handler.GetOID()))
					{
						if (ThrowExceptionIfAlreadyRegistered)
						{
							throw new EElDataStorageSecurityHandlerError(String.Format(__Global.SHandlerAlreadyRegisteredStr, SBStrUtils.__Global.OIDToStr(handler.GetOID())));
						}
						else
						{
							// Non-throwing duplicate path. For example, registering the default
							// handler class again on a new factory with the flag false frees the
							// fresh prototype and returns 0. The return leaves the try normally,
							// so the catch below does not run a second free.
							result = index;
							handlerObj = handler;
							SBUtils.__Global.FreeAndNil(ref handlerObj);
							handler = (TElCustomDataStorageSecurityHandler)handlerObj;
							return result;
						}
					}
				}
				
				// ArrayList.Add returns the position of the appended element; after construction
				// the first extra handler receives 1.
				result = FList.Add(handler);
			}
			catch (System.Exception)
			{
				handlerObj = handler;
				SBUtils.__Global.FreeAndNil(ref handlerObj);
				handler = (TElCustomDataStorageSecurityHandler)handlerObj;
				throw;
			}
			
			return result;
		}
		
		/// <summary>
		/// Frees the prototype and removes it, shifting the indices of the handlers after it down
		/// by one.
		/// </summary>
		public void UnregisterHandler(int Index)
		{
			(FList[Index] as TElCustomDataStorageSecurityHandler).Free();
			FList.RemoveAt(Index);
		}
		
		/// <summary>
		/// First prototype whose identifier matches by content supplies the new instance; an
		/// unmatched identifier raises a security handler error that names it.
		/// </summary>
		public TElCustomDataStorageSecurityHandler CreateInstance(byte[] OID)
		{
			int count = RegisteredHandlerCount;
			for (int index = 0; index < count; index++)
			{
				if (SBUtils.__Global.CompareContent(this[index].GetOID(), OID))
				{
					return this[index].CreateInstance();
				}
			}
			
			throw new EElDataStorageSecurityHandlerError(String.Format(__Global.SHandlerNotFoundStr, SBStrUtils.__Global.OIDToStr(OID)));
		}
		
		/// <summary>
		/// Parses the buffer as a PKCS#7 message and takes its content type identifier from the
		/// SignedData, or from the custom content type when the outer type is unknown. It creates
		/// the registered handler for that identifier and loads the whole buffer into it. Any other
		/// content type is rejected.
		/// </summary>
		public TElCustomDataStorageSecurityHandler CreateInstanceFromMetadata(byte[] SecMetadata)
		{
			TElPKCS7Message message;
			int ret;
			byte[] contentType;
			TElCustomDataStorageSecurityHandler handler = null;
			message = new TElPKCS7Message();
			try
			{
				object handlerObj;
				// A nonzero parser result becomes an error carrying the code; a result of 5, for
				// example, yields the message "Bad security info, error 5".
				ret = message.LoadFromBuffer(SecMetadata);
				if (ret != 0)
				{
					throw new EElDataStorageError(String.Format(__Global.SBadSecurityInfoInt, ret));
				}
				
				// Only signed data and unrecognised outer types are accepted; for signed data the
				// inner content type identifier selects the handler, not the outer type.
				if (message.ContentType == SBPKCS7.TSBPKCS7ContentType.ctSignedData)
				{
					contentType = message.SignedData.ContentType;
				}
				else
				{
					if (message.ContentType == SBPKCS7.TSBPKCS7ContentType.ctUnknown)
					{
						contentType = message.CustomContentType;
					}
					else
					{
						throw new EElDataStorageError(__Global.SBadContentType);
					}
				}
				
				// If no handler is registered for the identifier, CreateInstance throws outside
				// the inner try; the exception propagates and only the finally block below runs.
				handler = CreateInstance(contentType);
				// The content type bytes are only needed for the lookup, so they are released
				// before Load runs.
				SBUtils.__Global.ReleaseArray(ref contentType);
				try
				{
					// The handler receives the complete original buffer, not only the content
					// part, and parses it itself.
					handler.Load(SecMetadata);
				}
				catch (System.Exception e)
				{
					// DefaultExceptionHandler decides the outcome: when it returns true, the load
					// error is rethrown; otherwise the partly loaded handler is freed, and the
					// method returns the reference that FreeAndNil leaves instead of throwing.
					if (SBBaseClasses.__Global.DefaultExceptionHandler(e, InternalObjectID))
					{
						throw;
					}
					
					handlerObj = handler;
					SBUtils.__Global.FreeAndNil(ref handlerObj);
					handler = (TElCustomDataStorageSecurityHandler)handlerObj;
				}
			}                             
			finally
			{
				// The parsed message is freed on every path, including a parse failure, a bad
				// content type, an unknown identifier and a load error.
				object messageObj = message;
				SBUtils.__Global.FreeAndNil(ref messageObj);
				message = (TElPKCS7Message)messageObj;
			}
			
			return handler;
		}
		
		/// <summary>
		/// Read-only indexer published under the metadata name RegisteredHandlers; the index is
		/// passed straight to the list, so an out-of-range value fails there.
		/// </summary>
		[System.Runtime.CompilerServices.IndexerName("RegisteredHandlers")]
		public TElCustomDataStorageSecurityHandler this[int Index]{
			get {
				return GetRegisteredHandler(Index);
			}
		}
		
		
		/// <summary>
		/// Live count of registered security handlers, which is 1 right after construction.
		/// </summary>
		public int RegisteredHandlerCount{
			get {
				return GetRegisteredHandlerCount();
			}
		}                   
	}
}
