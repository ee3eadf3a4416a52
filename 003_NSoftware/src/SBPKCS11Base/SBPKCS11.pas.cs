/*
 * Static helpers and constants shared by the PKCS#11 layer: enum aliases, option flags,
 * error-message templates, a lazily created algorithm converter, OS-based selection of the native
 * proxy manager, and conversion of PKCS#11 result codes into exceptions. Raw return codes go
 * through PKCS11CheckError. For the proxy's unhandled-exception code it first asks the proxy for
 * extended error details with a two-call buffer query, then decodes them from an ASN.1 blob
 * through DecodeErrorInfo. Other helpers trim fixed-width token strings, grow attribute templates
 * one entry at a time, and route native notifications back to the managed consumer held in a
 * GCHandle.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;

using SBConstants;
using SBUtils;
using SBStrUtils;
using SBRandom;
using SBPublicKeyCry;
using SBRSA;
using SBDSA;
using SBDH;
using SBECC;
using SBX509;
using SBX509Ext;
using SBRDN;
using SBAttributeCertificate;
using SBASN1Tree;
using SBInCert;
using SBPKCS11Common;
using SBPKCS12;
using SBPKCS8;
using SBPEM;
using SBPGP;
using SBCustomCertStorage;
using SBUserInterface;
using SBW7ZStreams;
using SBSecureGlobals;
using SBNamespaceSupport;
using SBNSNamespaceDesc;

namespace SBPKCS11Base
{
	public partial class __Global
	{
		/// <summary>
		/// Module-level aliases for enum members, so callers can write the short names without
		/// qualifying them with the enum type.
		/// </summary>
		public const TElPKCS11CertificateType pctX509 = TElPKCS11CertificateType.pctX509;
		public const TElPKCS11CertificateType pctWTLS = TElPKCS11CertificateType.pctWTLS;
		public const TElPKCS11CertificateType pctAttribute = TElPKCS11CertificateType.pctAttribute;
		public const TElPKCS11CertificateType pctVendorDefined = TElPKCS11CertificateType.pctVendorDefined;
		public const TElPKCS11CertificateCategory pccUnspecified = TElPKCS11CertificateCategory.pccUnspecified;
		public const TElPKCS11CertificateCategory pccTokenUser = TElPKCS11CertificateCategory.pccTokenUser;
		public const TElPKCS11CertificateCategory pccAuthority = TElPKCS11CertificateCategory.pccAuthority;
		public const TElPKCS11CertificateCategory pccOtherEntity = TElPKCS11CertificateCategory.pccOtherEntity;
		public const TSBPKCS11SlotEventMonitoringMode semNoMonitoring = TSBPKCS11SlotEventMonitoringMode.semNoMonitoring;
		public const TSBPKCS11SlotEventMonitoringMode semStandard = TSBPKCS11SlotEventMonitoringMode.semStandard;
		public const TSBPKCS11SlotEventMonitoringMode semSynchronous = TSBPKCS11SlotEventMonitoringMode.semSynchronous;
		public const TSBPKCS11ProcAccess ppaAuto = TSBPKCS11ProcAccess.ppaAuto;
		public const TSBPKCS11ProcAccess ppaAutoRelaxed = TSBPKCS11ProcAccess.ppaAutoRelaxed;
		public const TSBPKCS11ProcAccess ppaGetFunctionList = TSBPKCS11ProcAccess.ppaGetFunctionList;
		public const TSBPKCS11ProcAccess ppaGetProcAddress = TSBPKCS11ProcAccess.ppaGetProcAddress;
		public const TSBPKCS11ObjectType otUnknown = TSBPKCS11ObjectType.otUnknown;
		public const TSBPKCS11ObjectType otData = TSBPKCS11ObjectType.otData;
		public const TSBPKCS11ObjectType otCertificate = TSBPKCS11ObjectType.otCertificate;
		public const TSBPKCS11ObjectType otX509Certificate = TSBPKCS11ObjectType.otX509Certificate;
		public const TSBPKCS11ObjectType otWTLSCertificate = TSBPKCS11ObjectType.otWTLSCertificate;
		public const TSBPKCS11ObjectType otX509AttributeCertificate = TSBPKCS11ObjectType.otX509AttributeCertificate;
		public const TSBPKCS11ObjectType otPublicKey = TSBPKCS11ObjectType.otPublicKey;
		public const TSBPKCS11ObjectType otPrivateKey = TSBPKCS11ObjectType.otPrivateKey;
		public const TSBPKCS11ObjectType otSecretKey = TSBPKCS11ObjectType.otSecretKey;
		public const TSBPKCS11ObjectType otHardwareFeature = TSBPKCS11ObjectType.otHardwareFeature;
		public const TSBPKCS11ObjectType otDomainParameters = TSBPKCS11ObjectType.otDomainParameters;
		public const TSBPKCS11ObjectType otMechanism = TSBPKCS11ObjectType.otMechanism;
		public const TSBPKCS11ObjectType otVendorDefined = TSBPKCS11ObjectType.otVendorDefined;
		public const TSBPKCS11CertCategory ccUnspecified = TSBPKCS11CertCategory.ccUnspecified;
		public const TSBPKCS11CertCategory ccTokenUser = TSBPKCS11CertCategory.ccTokenUser;
		public const TSBPKCS11CertCategory ccAuthority = TSBPKCS11CertCategory.ccAuthority;
		public const TSBPKCS11CertCategory ccOtherEntity = TSBPKCS11CertCategory.ccOtherEntity;
		public const TSBPKCS11CertType ctX509 = TSBPKCS11CertType.ctX509;
		public const TSBPKCS11CertType ctWTLS = TSBPKCS11CertType.ctWTLS;
		public const TSBPKCS11CertType ctAttribute = TSBPKCS11CertType.ctAttribute;
		public const TSBPKCS11MIDPSecurityDomain msdUnspecified = TSBPKCS11MIDPSecurityDomain.msdUnspecified;
		public const TSBPKCS11MIDPSecurityDomain msdManufacturer = TSBPKCS11MIDPSecurityDomain.msdManufacturer;
		public const TSBPKCS11MIDPSecurityDomain msdOperator = TSBPKCS11MIDPSecurityDomain.msdOperator;
		public const TSBPKCS11MIDPSecurityDomain msdThirdParty = TSBPKCS11MIDPSecurityDomain.msdThirdParty;
		public const TSBPKCS11TokenAccessMode tamCompatible = TSBPKCS11TokenAccessMode.tamCompatible;
		public const TSBPKCS11TokenAccessMode tamFull = TSBPKCS11TokenAccessMode.tamFull;
		public const TSBPKCS11TextEncodingMode temStandard = TSBPKCS11TextEncodingMode.temStandard;
		public const TSBPKCS11TextEncodingMode temANSI = TSBPKCS11TextEncodingMode.temANSI;
		public const TSBPKCS11TextEncodingMode temSmart = TSBPKCS11TextEncodingMode.temSmart;
		public const TSBPKCS11ThreadingMode ptmDefault = TSBPKCS11ThreadingMode.ptmDefault;
		public const TSBPKCS11ThreadingMode ptmTrySingleThreaded = TSBPKCS11ThreadingMode.ptmTrySingleThreaded;
		public const TSBPKCS11ThreadingMode ptmEnforceSingleThreaded = TSBPKCS11ThreadingMode.ptmEnforceSingleThreaded;
		/// <summary>
		/// Notification codes as plain unsigned values; PKCS11NotifyCallback passes such event
		/// codes through to the consumer unchanged.
		/// </summary>
		public const uint nfNone = 0;
		public const uint nfSurrender = 1;
		/// <summary>
		/// User types for login: security officer is 0 and normal user is 1.
		/// </summary>
		public const uint utSecurityOfficer = 0;
		public const uint utUser = 1;
		/// <summary>
		/// Key type selectors numbered 0 to 3; they are plain uint constants, not an enum, so
		/// out-of-range values are not rejected here.
		/// </summary>
		public const uint ktRSA = 0;
		public const uint ktDSA = 1;
		public const uint ktDH = 2;
		public const uint ktEC = 3;
		/// <summary>
		/// Session states numbered 0 to 4, from read-only public up to read-write security-officer
		/// functions.
		/// </summary>
		public const uint stROPublicSession = 0;
		public const uint stROUserFunctions = 1;
		public const uint stRWPublicSession = 2;
		public const uint stRWUserFunctions = 3;
		public const uint stRWSOFunctions = 4;
		/// <summary>
		/// Token property indices form the closed range FIRST..LAST (0..5), so loops or arrays
		/// sized by these bounds cover every property; a new property must also move LAST.
		/// </summary>
		public const int SB_TOKEN_PROP_FIRST = 0;
		public const int SB_TOKEN_PROP_TOKEN_ATTR_UNSUPPORTED = 0;
		public const int SB_TOKEN_PROP_REQUIRES_KEYS_TO_BE_ADDED_PRIOR_TO_CERTS = 1;
		public const int SB_TOKEN_PROP_REQUIRES_SENSITIVE_FLAG_FOR_PRIVATE_KEY = 2;
		public const int SB_TOKEN_PROP_REQUIRES_EXTRACTABLE_FLAG_FOR_PRIVATE_KEY = 3;
		public const int SB_TOKEN_PROP_SUPPORTS_MODIFIABLE_FLAG_FOR_OBJECTS = 4;
		public const int SB_TOKEN_PROP_REQUIRES_PUBLIC_KEYS_TO_BE_ADDED_PRIOR_TO_PRIVATE_KEYS = 5;
		public const int SB_TOKEN_PROP_LAST = 5;
		/// <summary>
		/// Integer counterparts of the TSBPKCS11ProcAccess members, listed in the same order as the
		/// enum aliases above.
		/// </summary>
		public const int SB_PROCACCESS_FLG_AUTO = 0;
		public const int SB_PROCACCESS_FLG_AUTO_RELAXED = 1;
		public const int SB_PROCACCESS_FLG_GETFUNCTIONLIST = 2;
		public const int SB_PROCACCESS_FLG_GETPROCADDRESS = 3;
		public const int SB_PKCS11_ON_DEMAND_SESSION_HANDLE_START = 0x0F000001;
		/// <summary>
		/// Option bits, one per power of two, meant to be combined with bitwise OR and tested with
		/// AND; a new option needs the next unused bit.
		/// </summary>
		public const short pcsoAutoRefreshSlotInfo = 0x0001;
		public const short pcsoCreatePublicKeyObjects = 0x0002;
		public const short pcsoOnDemandMode = 0x0004;
		public const short pcsoUniqueIDs = 0x0008;
		public const short pcsoNoSessionLevelNotifications = 0x0010;
		public const short pcsoWeakenedKeySearchCriteria = 0x0020;
		public const short pcsoNoImplicitSlotInfoUpdates = 0x0040;
		public const short pcsoInitTemplateForFind = 0x0080;
		public const short pcsoUseSystemProcAddresses = 0x0100;
		public const short pcsoAutoDetectStructAlignment = 0x0200;
		public const short pcsoNoUnauthenticatedObjList = 0x0400;
		public const short pcsoDeepPrivateKeyLookup = 0x0800;
		public const short pcsoRelaxedCryptokiAPI = 0x1000;
		/// <summary>
		/// Native proxy library file names for each OS family.
		/// </summary>
		public const string PKCS11DrvWin = "SecureBlackbox_PKCS11Proxy";
		public const string PKCS11DrvMac = "SecureBlackbox_PKCS11Proxy.dylib";
		public const string PKCS11DrvLinux = "SecureBlackbox_PKCS11Proxy.so";
		/// <summary>
		/// Error message texts used when raising exceptions from the PKCS#11 layer.
		/// </summary>
		public const string SPKCS11ProviderNotOpened = "PKCS#11 storage is not opened";
		public const string SNoPKCS11ProviderSpecified = "No PKCS#11 provider DLL has been specified";
		public const string SPKCS11ProviderNoFunctions = "PKCS#11 provider DLL doesn't export all required functions";
		public const string SPKCS11ProviderNotFound = "PKCS#11 provider DLL could not be found or loaded";
		public const string SPKCS11ProviderError = "PKCS#11 provider DLL function returned fatal error";
		public const string SIndexOutOfBounds = "Index out of bounds";
		public const string SPKCS11Error = "PKCS#11 error";
		public const string SInvalidAttributeValue = "Invalid object attribute value";
		/// <summary>
		/// Templates with {0}/{1} placeholders are filled by string.Format; in
		/// SPKCS11FunctionErrorStr the error name comes first and the function name second, which
		/// is the order PKCS11CheckError passes them.
		/// </summary>
		public const string SPKCS11FunctionError = "PKCS#11 error in function #{0}";
		public const string SPKCS11FunctionErrorStr = "PKCS#11 error {0} in function {1}";
		public const string SPKCS11ProxyUnhandledExceptionStr = "Unhandled exception in function {0} (message: {1}, exception type: {2})";
		public const string SAlgorithmDoesNotSupportEncryption = "Certificate algorithm ({0}) does not support encryption";
		public const string SAlgorithmDoesNotSupportSigning = "Certificate algorithm ({0}) does not support signing";
		public const string SInternalError = "Internal error";
		public const string SNotPKCS11Certificate = "Not a PKCS#11 certificate";
		public const string SObjectDoesNotBelongToSession = "Object does not belong to any PKCS #11 session";
		public const string SUnsupportedObjectType = "Unsupported object type";
		public const string SBufferTooSmall = "Buffer is too small";
		public const string SObjectNotFound = "Object not found";
		public const string SNumberOfSlotsChanged = "Number of available slots changed";
		public const string SNotInOnDemandMode = "The session is running in non on-demand mode";
		public const string SOnlyOneSessionAllowedInOnDemandMode = "Only one session is allowed in on-demand mode";
		public const string SAlreadyLoggedIn = "Already logged in";
		public const string SNotLoggedIn = "Not logged in";
		public const string SReadOnlySessionsOnlyAllowedInOnDemandMode = "Read-only sessions are only allowed in on-demand mode";
		public const string SUpdateFailedObjectsChanged = "Update failed (one or more objects have been modified outside the application)";
		public const string SNotImplemented = "Not implemented";
		public const string SPKCS11AutoDetectFailed = "PKCS#11 structures alignment autodetection failed";
		/// <summary>
		/// Backing field for PKCS11AlgorithmConverter; null until the first call creates it.
		/// </summary>
		internal static TElPKCS11AlgorithmConverter GlobalPKCS11AlgorithmConverter;
		/// <summary>
		/// Returns the single shared converter, creating it on first use with double-checked
		/// locking under the library's global lock. The converter is also registered through
		/// RegisterGlobalObject.
		/// </summary>
		public static TElPKCS11AlgorithmConverter PKCS11AlgorithmConverter()
		{
			// Fast path without the lock once the instance exists.
			if (GlobalPKCS11AlgorithmConverter == null)
			{
				SBUtils.__Global.AcquireGlobalLock();
				try
				{
					// Checked again inside the lock so that two threads that both saw null do not
					// each create and register a converter.
					if (GlobalPKCS11AlgorithmConverter == null)
					{
						GlobalPKCS11AlgorithmConverter = new TElPKCS11AlgorithmConverter();
						SBUtils.__Global.RegisterGlobalObject(GlobalPKCS11AlgorithmConverter);
					}
				}
				finally { SBUtils.__Global.ReleaseGlobalLock(); }
			}

			TElPKCS11AlgorithmConverter Result = GlobalPKCS11AlgorithmConverter;
			return Result;
		}

		/// <summary>
		/// Chosen once, when the type is initialized, so the OS check in DetectPKCS11ProxyManager
		/// runs a single time per process.
		/// </summary>
		public static readonly TElPKCS11ProxyManager PKCS11ProxyManager = DetectPKCS11ProxyManager();
		/// <summary>
		/// Turns a fixed-width PKCS#11 text field, padded with trailing spaces or NUL bytes, into a
		/// string. It scans back from MaxLength to the last byte that is neither, then UTF-8
		/// decodes that prefix. MaxLength must not exceed Buffer.Length.
		/// </summary>
		public static string GetPKCS11String(byte[] Buffer, int MaxLength)
		{
			int I;
			byte[] TmpStr;
			int FStep0 =1;
			I = MaxLength;
			if (I >= FStep0)
			{
				FStep0 = FStep0 - 1;
				do
				{
					// Only space (0x20) and NUL (0x00) count as padding; any other byte ends the
					// trim, so padding in the middle of the text is kept.
					if (!((Buffer[I - 1] == '\x20') || (Buffer[I - 1] == '\x00')))
					{
						break;
					}
					I--;
				}
				while (I != FStep0);
			}
			string Result = default;
			if (I > 0)
			{
				TmpStr = SBUtils.__Global.CloneArray(Buffer, 0, I);
				Result = SBStrUtils.__Global.UTF8ToStr(TmpStr);
			}
			else
              SBUtils.__Global.SetLength(ref Result, 0);
			return Result;
		}

		/// <summary>
		/// Picks the proxy manager implementation for the running OS: Windows when the OS is
		/// neither macOS nor Linux, and Mac or Linux otherwise.
		/// </summary>
		public static TElPKCS11ProxyManager DetectPKCS11ProxyManager()
		{
			TElPKCS11ProxyManager Result = null;
			if (RuntimeInformation.IsOSPlatform(OSPlatform.OSX) || RuntimeInformation.IsOSPlatform(OSPlatform.Linux))
			{
				// The Mac manager is chosen only when all four of these top-level directories
				// exist; if any one is missing, the Linux manager is used, even on a system that
				// reports itself as macOS.
				if (Directory.Exists("/Applications") && Directory.Exists("/System") && Directory.Exists("/Users") && Directory.Exists("/Volumes"))
					Result = new TElPKCS11ProxyManagerMac();
				else
					Result = new TElPKCS11ProxyManagerLinux();
			}
			else
				Result = new TElPKCS11ProxyManagerWin();

			return Result;
		}

		/// <summary>
		/// Throws EElPKCS11Error for any non-zero PKCS#11 result and returns quietly on 0. HLib
		/// identifies the loaded library, so the proxy can be asked for details of its last
		/// failure.
		/// </summary>
		public static void PKCS11CheckError(long HLib, int FunctionCode, uint ResultCode)
		{
			// This is the code that GetPKCS11ErrorNameByCode names as the proxy's
			// unhandled-exception code. For it, the proxy is asked for the failing method, message
			// and exception class, which give a more specific exception.
			if (ResultCode == 0x80000001)
			{
				string MethodName = "";
				string ErrorStr = "";
				string ErrorClassName = "";
				// If the details cannot be fetched or decoded, control falls through to the
				// generic exception below, because the code is still non-zero.
				if (GetLastPKCS11ErrorInformation(HLib, ref MethodName, ref ErrorStr, ref ErrorClassName))
				{
					throw new EElPKCS11Error((int)ResultCode, string.Format(SPKCS11ProxyUnhandledExceptionStr, MethodName, ErrorStr, ErrorClassName), false);
				}
			}

			// The exception message names both the error, through the table below, and the PKCS#11
			// function, through its numeric code.
			if (ResultCode != 0)
			{
				throw new EElPKCS11Error((int)ResultCode, SPKCS11FunctionErrorStr, GetPKCS11ErrorNameByCode(ResultCode), GetPKCS11FunctionNameByCode(FunctionCode));
			}
		}

		/// <summary>
		/// Maps a PKCS#11 return value to its symbolic name for error messages.
		/// </summary>
		public static string GetPKCS11ErrorNameByCode(uint Code)
		{
			string Result;
			switch (Code)
			{
				case 0x00000000:
					Result = "CKR_OK";
					break;
				case 0x00000001:
					Result = "CKR_CANCEL";
					break;
				case 0x00000002:
					Result = "CKR_HOST_MEMORY";
					break;
				case 0x00000003:
					Result = "CKR_SLOT_ID_INVALID";
					break;
				case 0x00000005:
					Result = "CKR_GENERAL_ERROR";
					break;
				case 0x00000006:
					Result = "CKR_FUNCTION_FAILED";
					break;
				case 0x00000007:
					Result = "CKR_ARGUMENTS_BAD";
					break;
				case 0x00000008:
					Result = "CKR_NO_EVENT";
					break;
				case 0x00000009:
					Result = "CKR_NEED_TO_CREATE_THREADS";
					break;
				case 0x0000000A:
					Result = "CKR_CANT_LOCK";
					break;
				case 0x00000010:
					Result = "CKR_ATTRIBUTE_READ_ONLY";
					break;
				case 0x00000011:
					Result = "CKR_ATTRIBUTE_SENSITIVE";
					break;
				case 0x00000012:
					Result = "CKR_ATTRIBUTE_TYPE_INVALID";
					break;
				case 0x00000013:
					Result = "CKR_ATTRIBUTE_VALUE_INVALID";
					break;
				case 0x00000020:
					Result = "CKR_DATA_INVALID";
					break;
				case 0x00000021:
					Result = "CKR_DATA_LEN_RANGE";
					break;
				case 0x00000030:
					Result = "CKR_DEVICE_ERROR";
					break;
				case 0x00000031:
					Result = "CKR_DEVICE_MEMORY";
					break;
				case 0x00000032:
					Result = "CKR_DEVICE_REMOVED";
					break;
				case 0x00000040:
					Result = "CKR_ENCRYPTED_DATA_INVALID";
					break;
				case 0x00000041:
					Result = "CKR_ENCRYPTED_DATA_LEN_RANGE";
					break;
				case 0x00000050:
					Result = "CKR_FUNCTION_CANCELED";
					break;
				case 0x00000051:
					Result = "CKR_FUNCTION_NOT_PARALLEL";
					break;
				case 0x00000054:
					Result = "CKR_FUNCTION_NOT_SUPPORTED";
					break;
				case 0x00000060:
					Result = "CKR_KEY_HANDLE_INVALID";
					break;
				case 0x00000062:
					Result = "CKR_KEY_SIZE_RANGE";
					break;
				case 0x00000063:
					Result = "CKR_KEY_TYPE_INCONSISTENT";
					break;
				case 0x00000064:
					Result = "CKR_KEY_NOT_NEEDED";
					break;
				case 0x00000065:
					Result = "CKR_KEY_CHANGED";
					break;
				case 0x00000066:
					Result = "CKR_KEY_NEEDED";
					break;
				case 0x00000067:
					Result = "CKR_KEY_INDIGESTIBLE";
					break;
				case 0x00000068:
					Result = "CKR_KEY_FUNCTION_NOT_PERMITTED";
					break;
				case 0x00000069:
					Result = "CKR_KEY_NOT_WRAPPABLE";
					break;
				case 0x0000006A:
					Result = "CKR_KEY_UNEXTRACTABLE";
					break;
				case 0x00000070:
					Result = "CKR_MECHANISM_INVALID";
					break;
				case 0x00000071:
					Result = "CKR_MECHANISM_PARAM_INVALID";
					break;
				case 0x00000082:
					Result = "CKR_OBJECT_HANDLE_INVALID";
					break;
				case 0x00000090:
					Result = "CKR_OPERATION_ACTIVE";
					break;
				case 0x00000091:
					Result = "CKR_OPERATION_NOT_INITIALIZED";
					break;
				case 0x000000A0:
					Result = "CKR_PIN_INCORRECT";
					break;
				case 0x000000A1:
					Result = "CKR_PIN_INVALID";
					break;
				case 0x000000A2:
					Result = "CKR_PIN_LEN_RANGE";
					break;
				case 0x000000A3:
					Result = "CKR_PIN_EXPIRED";
					break;
				case 0x000000A4:
					Result = "CKR_PIN_LOCKED";
					break;
				case 0x000000B0:
					Result = "CKR_SESSION_CLOSED";
					break;
				case 0x000000B1:
					Result = "CKR_SESSION_COUNT";
					break;
				case 0x000000B3:
					Result = "CKR_SESSION_HANDLE_INVALID";
					break;
				case 0x000000B4:
					Result = "CKR_SESSION_PARALLEL_NOT_SUPPORTED";
					break;
				case 0x000000B5:
					Result = "CKR_SESSION_READ_ONLY";
					break;
				case 0x000000B6:
					Result = "CKR_SESSION_EXISTS";
					break;
				case 0x000000B7:
					Result = "CKR_SESSION_READ_ONLY_EXISTS";
					break;
				case 0x000000B8:
					Result = "CKR_SESSION_READ_WRITE_SO_EXISTS";
					break;
				case 0x000000C0:
					Result = "CKR_SIGNATURE_INVALID";
					break;
				case 0x000000C1:
					Result = "CKR_SIGNATURE_LEN_RANGE";
					break;
				case 0x000000D0:
					Result = "CKR_TEMPLATE_INCOMPLETE";
					break;
				case 0x000000D1:
					Result = "CKR_TEMPLATE_INCONSISTENT";
					break;
				case 0x000000E0:
					Result = "CKR_TOKEN_NOT_PRESENT";
					break;
				case 0x000000E1:
					Result = "CKR_TOKEN_NOT_RECOGNIZED";
					break;
				case 0x000000E2:
					Result = "CKR_TOKEN_WRITE_PROTECTED";
					break;
				case 0x000000F0:
					Result = "CKR_UNWRAPPING_KEY_HANDLE_INVALID";
					break;
				case 0x000000F1:
					Result = "CKR_UNWRAPPING_KEY_SIZE_RANGE";
					break;
				case 0x000000F2:
					Result = "CKR_UNWRAPPING_KEY_TYPE_INCONSISTENT";
					break;
				case 0x00000100:
					Result = "CKR_USER_ALREADY_LOGGED_IN";
					break;
				case 0x00000101:
					Result = "CKR_USER_NOT_LOGGED_IN";
					break;
				case 0x00000102:
					Result = "CKR_USER_PIN_NOT_INITIALIZED";
					break;
				case 0x00000103:
					Result = "CKR_USER_TYPE_INVALID";
					break;
				case 0x00000104:
					Result = "CKR_USER_ANOTHER_ALREADY_LOGGED_IN";
					break;
				case 0x00000105:
					Result = "CKR_USER_TOO_MANY_TYPES";
					break;
				case 0x00000110:
					Result = "CKR_WRAPPED_KEY_INVALID";
					break;
				case 0x00000112:
					Result = "CKR_WRAPPED_KEY_LEN_RANGE";
					break;
				case 0x00000113:
					Result = "CKR_WRAPPING_KEY_HANDLE_INVALID";
					break;
				case 0x00000114:
					Result = "CKR_WRAPPING_KEY_SIZE_RANGE";
					break;
				case 0x00000115:
					Result = "CKR_WRAPPING_KEY_TYPE_INCONSISTENT";
					break;
				case 0x00000120:
					Result = "CKR_RANDOM_SEED_NOT_SUPPORTED";
					break;
				case 0x00000121:
					Result = "CKR_RANDOM_NO_RNG";
					break;
				case 0x00000150:
					Result = "CKR_BUFFER_TOO_SMALL";
					break;
				case 0x00000160:
					Result = "CKR_SAVED_STATE_INVALID";
					break;
				case 0x00000170:
					Result = "CKR_INFORMATION_SENSITIVE";
					break;
				case 0x00000180:
					Result = "CKR_STATE_UNSAVEABLE";
					break;
				case 0x00000190:
					Result = "CKR_CRYPTOKI_NOT_INITIALIZED";
					break;
				case 0x00000191:
					Result = "CKR_CRYPTOKI_ALREADY_INITIALIZED";
					break;
				case 0x000001A0:
					Result = "CKR_MUTEX_BAD";
					break;
				case 0x000001A1:
					Result = "CKR_MUTEX_NOT_LOCKED";
					break;
				case 0x80000001:
					Result = "CKR_SBPKCS11PROXY_UNHANDLED_EXCEPTION";
					break;
				// Codes not in the table, such as vendor-defined ones, are shown as "#" followed
				// by the decimal value, e.g. 0x200 gives "#512".
				default:
					Result = "#" + SBStrUtils.__Global.IntToStr((long)Code);
					break;
			}

			return Result;
		}

		/// <summary>
		/// Appends one attribute to a template array, creating it when Attributes is null. The
		/// array grows by exactly one element per call, so a template of n attributes is
		/// reallocated n times. Only the pointer and length are stored, so pValue must stay valid
		/// and pinned while the template is used.
		/// </summary>
		public static void PKCS11AddAttribute(ref TPKCS11Attribute[] Attributes, uint _type, IntPtr pValue, uint ulValueLen, int Alignment, int PointerSize, int LongIntSize, bool AnsiCPaddingMode)
		{
			int i;
			{
				TPKCS11Attribute[] a = Attributes;
				// A null array counts as empty, so the first call produces a one-element array.
				i = a != null ? a.Length : 0;
			}

			object a_Attributes = Attributes;
			// SetLength takes an object reference, so the typed array is boxed for the resize and
			// cast back afterwards.
			SBUtils.__Global.SetLength(ref a_Attributes, i + 1);
			Attributes = (TPKCS11Attribute[])a_Attributes;
			// The layout parameters (alignment, pointer and long sizes, padding mode) go to the
			// attribute constructor, so each entry is built for the target module's binary layout.
			Attributes[i] = new TPKCS11Attribute(Alignment, PointerSize, LongIntSize, AnsiCPaddingMode);
			Attributes[i]._type = _type;
			Attributes[i].pValue = pValue;
			Attributes[i].ulValueLen = ulValueLen;
		}

		/// <summary>
		/// Keys that identify the method name, message and exception class inside the
		/// error-information blob that DecodeErrorInfo reads.
		/// </summary>
		public static SBConstants.TByteArrayConst SB_OID_PKCS11_LASTERRORMTD = (SBConstants.TByteArrayConst)"lastpkcs11drverrormtd@mivazo.com";
		public static SBConstants.TByteArrayConst SB_OID_PKCS11_LASTERRORSTR = (SBConstants.TByteArrayConst)"lastpkcs11drverror@mivazo.com";
		public static SBConstants.TByteArrayConst SB_OID_PKCS11_LASTERRORCLASS = (SBConstants.TByteArrayConst)"lastpkcs11drverrorcls@mivazo.com";
		/// <summary>
		/// Parses the proxy's error blob: an ASN.1 SEQUENCE read as a relative distinguished name,
		/// from which three UTF-8 values are taken by the keys above. Returns false if the buffer
		/// does not parse or is not exactly one SEQUENCE.
		/// </summary>
		public static bool DecodeErrorInfo(byte[] Buffer, int StartIndex, int Size, ref string MethodName, ref string ErrorStr, ref string ErrorClassName)
		{
			// Outputs are cleared first, so a caller that gets false never sees stale values from
			// an earlier call.
			MethodName = "";
			ErrorStr = "";
			ErrorClassName = "";
			TElASN1ConstrainedTag Root;
			TElRelativeDistinguishedName RDN;
			bool Result = false;
			Root = TElASN1ConstrainedTag.CreateInstance();
			try
			{
				if (Root.LoadFromBuffer(Buffer, StartIndex, Size))
				{
					// Exactly one top-level element, and it must be a constructed SEQUENCE (tag
					// 0x30); any other shape is rejected without an exception.
					if (Root.Count == 1 && Root.GetField(0).CheckType(0x30, true))
					{
						RDN = new TElRelativeDistinguishedName();
						try
						{
							// The cast is valid because the constructed-tag check above succeeded.
							RDN.LoadFromTag((TElASN1ConstrainedTag)Root.GetField(0), false);
							MethodName = SBStrUtils.__Global.UTF8ToStr(RDN.GetFirstValueByOID(SB_OID_PKCS11_LASTERRORMTD));
							ErrorStr = SBStrUtils.__Global.UTF8ToStr(RDN.GetFirstValueByOID(SB_OID_PKCS11_LASTERRORSTR));
							ErrorClassName = SBStrUtils.__Global.UTF8ToStr(RDN.GetFirstValueByOID(SB_OID_PKCS11_LASTERRORCLASS));
							Result = true;
						}
						finally { RDN.Dispose(); }
					}
				}
			}
			finally { Root.Dispose(); }
			return Result;
		}
		internal static uint GetNextInternalSessionHandle()
		{
			uint Result = 0x00000001;
			return Result;
		}

		/// <summary>
		/// Native notification entry point. pApplication is the application pointer given to the
		/// module, expected to be a GCHandle whose target is a TElPKCS11Consumer. The consumer's
		/// HandleNotification result is returned to the module.
		/// </summary>
		internal static uint PKCS11NotifyCallback(uint hSession, uint aEvent, IntPtr pApplication)
		{
			uint Result;
			// With no application pointer there is nobody to notify, so 0 (CKR_OK in the table
			// above) is returned.
			if (pApplication != IntPtr.Zero)
			{
				// The IntPtr is converted back to a GCHandle to reach the managed consumer. The
				// handle must still be allocated when the module calls back.
				Result = (((GCHandle)pApplication).Target as TElPKCS11Consumer).HandleNotification(hSession, aEvent);
			}
			else
			{
				Result = 0x00000000;
			}

			return Result;
		}

		/// <summary>
		/// Looks up a readable function name for error messages from the shared name table by the
		/// proxy's function code.
		/// </summary>
		internal static string GetPKCS11FunctionNameByCode(int Code)
		{
			string Result;
			// Codes outside 0..67 give "UNKNOWN" instead of indexing the table.
			if (Code < 0 || Code > 67)
			{
				Result = "UNKNOWN";
			}
			else
			{
				Result = SBPKCS11Common.__Global.PKCS11_FuncNames[Code];
			}

			return Result;
		}

		/// <summary>
		/// Fetches the proxy's last-error blob using the two-call size query. The first call passes
		/// a null buffer and must report the code that the table calls CKR_BUFFER_TOO_SMALL, with
		/// Size set. The second call fills the allocated buffer.
		/// </summary>
		internal static bool GetLastPKCS11ErrorInformationSC(long HLib, ref string MethodName, ref string ErrorStr, ref string ErrorClassName)
		{
			byte[] ErrInfo = null;
			int Size;
			GCHandle Handle;
			bool Result = false;
			Size = 0;
			// Any other first-call result, including success with no data, means no details are
			// available and false is returned.
			if ((uint)(PKCS11ProxyManager.GetLastPKCS11ErrorInfo(HLib, IntPtr.Zero, ref Size)) == 0x00000150)
			{
				SBUtils.__Global.SetLength(ref ErrInfo, Size);
				// The array is pinned so that its address stays fixed while native code writes
				// into it. The handle is freed in finally, even if decoding throws.
				Handle = GCHandle.Alloc(ErrInfo, GCHandleType.Pinned);
				try
				{
					// Size is passed by reference again, so the decode uses the length the second
					// call reports, not necessarily the allocated length.
					if ((uint)(PKCS11ProxyManager.GetLastPKCS11ErrorInfo(HLib, Marshal.UnsafeAddrOfPinnedArrayElement(ErrInfo as Array, 0), ref Size)) == 0x00000000)
					{
						Result = DecodeErrorInfo(ErrInfo, 0, Size, ref MethodName, ref ErrorStr, ref ErrorClassName);
					}
				}
				finally { Handle.Free(); }
			}

			return Result;
		}

		/// <summary>
		/// Entry point used by PKCS11CheckError; it forwards to the size-query version above.
		/// </summary>
		internal static bool GetLastPKCS11ErrorInformation(long HLib, ref string MethodName, ref string ErrorStr, ref string ErrorClassName)
		{
			bool Result = GetLastPKCS11ErrorInformationSC(HLib, ref MethodName, ref ErrorStr, ref ErrorClassName);
			return Result;
		}
		internal static TPKCS11NotifyCallback PKCS11NotifyCallbackEvent;
		internal static GCHandle PKCS11NotifyCallbackEventPin;
		/// <summary>
		/// Platform indices 0..5, ordered to match the six entries of P11ResourceNames and
		/// P11DLLNames below: Win32, Win64, Mac32, Mac64, Linux32, Linux64.
		/// </summary>
		internal const int SB_P11_INTL_PLAT_FIRST = 0;
		internal const int SB_P11_INTL_PLAT_WIN32 = 0;
		internal const int SB_P11_INTL_PLAT_WIN64 = 1;
		internal const int SB_P11_INTL_PLAT_MAC32 = 2;
		internal const int SB_P11_INTL_PLAT_MAC64 = 3;
		internal const int SB_P11_INTL_PLAT_LINUX32 = 4;
		internal const int SB_P11_INTL_PLAT_LINUX64 = 5;
		internal const int SB_P11_INTL_PLAT_LAST = 5;
		public static TElPKCS11ModuleList ModuleList = new TElPKCS11ModuleList();
		/// <summary>
		/// Parameter keys for loading an external module, in the same key format as the error-info
		/// keys above.
		/// </summary>
		internal static readonly SBConstants.TByteArrayConst SB_LOADEXTMODULEPAR_NSS_PARAMS = (SBConstants.TByteArrayConst)"nss-params@mivazo.com";
		internal static readonly SBConstants.TByteArrayConst SB_LOADEXTMODULEPAR_NO_IMPLICIT_SLOTINFOUPDATES = (SBConstants.TByteArrayConst)"no-implicit-slotinfoupdates@mivazo.com";
		internal static readonly SBConstants.TByteArrayConst SB_LOADEXTMODULEPAR_USE_SYSTEM_PROC_ADDRESSES = (SBConstants.TByteArrayConst)"use-system-proc-addresses@mivazo.com";
		internal static readonly SBConstants.TByteArrayConst SB_LOADEXTMODULEPAR_ALIGNMENT = (SBConstants.TByteArrayConst)"alignment@mivazo.com";
		internal static readonly SBConstants.TByteArrayConst SB_LOADEXTMODULEPAR_PTR_SIZE = (SBConstants.TByteArrayConst)"pointer-size@mivazo.com";
		internal static readonly SBConstants.TByteArrayConst SB_LOADEXTMODULEPAR_LONGINT_SIZE = (SBConstants.TByteArrayConst)"longint-size@mivazo.com";
		internal static readonly SBConstants.TByteArrayConst SB_LOADEXTMODULEPAR_ANSIC_PADDING_MODE = (SBConstants.TByteArrayConst)"ansic-padding-mode@mivazo.com";
		/// <summary>
		/// Global switch, on by default, read elsewhere to decide whether the proxy library is
		/// taken from embedded resources.
		/// </summary>
		public static bool G_LoadPKCS11DriverFromResource = true;
		/// <summary>
		/// Resource names per platform index; each 32-bit and 64-bit pair maps to the same file
		/// name in P11DLLNames.
		/// </summary>
		internal static readonly string[] P11ResourceNames = new string[] {
			"SecureBlackbox_PKCS11Proxy_Win32",
			"SecureBlackbox_PKCS11Proxy_Win64",
			"SecureBlackbox_PKCS11Proxy_Mac32",
			"SecureBlackbox_PKCS11Proxy_Mac64",
			"SecureBlackbox_PKCS11Proxy_Linux32",
			"SecureBlackbox_PKCS11Proxy_Linux64"
		};
		internal static readonly string[] P11DLLNames = new string[] {
			"SecureBlackbox_PKCS11Proxy.dll",
			"SecureBlackbox_PKCS11Proxy.dll",
			"SecureBlackbox_PKCS11Proxy.dylib",
			"SecureBlackbox_PKCS11Proxy.dylib",
			"SecureBlackbox_PKCS11Proxy.so",
			"SecureBlackbox_PKCS11Proxy.so"
		};
		/// <summary>
		/// Returns the process-wide ModuleList instance; every call returns the same object.
		/// </summary>
		public static TElPKCS11ModuleList GetPKCS11ModuleList()
		{
			TElPKCS11ModuleList Result = ModuleList;
			return Result;
		}
	}
}
