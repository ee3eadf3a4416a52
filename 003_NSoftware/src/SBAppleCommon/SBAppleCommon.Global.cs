using System;
using System.Runtime.InteropServices;

namespace SBAppleCommon
{
	/// <summary>
	/// Bindings to the Apple Security and Core Foundation frameworks used by the Apple
	/// certificate storage. Framework constants (kSec*, kCF*) are read from the loaded frameworks
	/// on first use, so nothing is loaded until a keychain call is made.
	/// </summary>
	public partial class __Global
	{
		private const string LibSystem = "/usr/lib/libSystem.B.dylib";
		private const string SecurityLib = "/System/Library/Frameworks/Security.framework/Security";
		private const string CoreFoundationLib = "/System/Library/Frameworks/CoreFoundation.framework/CoreFoundation";
		private const string FoundationLib = "/System/Library/Frameworks/Foundation.framework/Foundation";
		private const int RTLD_NOW = 2;
		private const uint kCFStringEncodingUTF8 = 0x08000100;

		public static IntPtr _libSecHandle = IntPtr.Zero;
		public static IntPtr _libCFHandle = IntPtr.Zero;

		[DllImport(LibSystem, EntryPoint = "dlopen")]
		private static extern IntPtr native_dlopen(string Path, int Mode);
		[DllImport(LibSystem, EntryPoint = "dlsym")]
		private static extern IntPtr native_dlsym(IntPtr Handle, string Symbol);
		[DllImport(LibSystem, EntryPoint = "dlclose")]
		private static extern int native_dlclose(IntPtr Handle);

		/// <summary>
		/// Closes a framework handle; a handle never opened is left alone.
		/// </summary>
		public static int dlclose(IntPtr Handle)
		{
			return Handle == IntPtr.Zero ? 0 : native_dlclose(Handle);
		}

		private static IntPtr Symbol(bool Security, string Name)
		{
			if (Security && _libSecHandle == IntPtr.Zero)
				_libSecHandle = native_dlopen(SecurityLib, RTLD_NOW);
			if (!Security && _libCFHandle == IntPtr.Zero)
				_libCFHandle = native_dlopen(CoreFoundationLib, RTLD_NOW);
			return native_dlsym(Security ? _libSecHandle : _libCFHandle, Name);
		}

		/// <summary>
		/// The value of a framework constant that holds a CF object reference.
		/// </summary>
		private static IntPtr Constant(bool Security, string Name)
		{
			IntPtr P = Symbol(Security, Name);
			return P == IntPtr.Zero ? IntPtr.Zero : Marshal.ReadIntPtr(P);
		}

		public static IntPtr SB_kCFAllocatorDefault() { return Constant(false, "kCFAllocatorDefault"); }
		public static IntPtr SB_kCFBooleanTrue() { return Constant(false, "kCFBooleanTrue"); }
		// The callback structures are passed by address.
		public static IntPtr SB_kCFTypeArrayCallBacks() { return Symbol(false, "kCFTypeArrayCallBacks"); }
		public static IntPtr SB_kCFTypeDictionaryKeyCallBacks() { return Symbol(false, "kCFTypeDictionaryKeyCallBacks"); }
		public static IntPtr SB_kCFTypeDictionaryValueCallBacks() { return Symbol(false, "kCFTypeDictionaryValueCallBacks"); }

		public static IntPtr SB_kSecClass() { return Constant(true, "kSecClass"); }
		public static IntPtr SB_kSecClassCertificate() { return Constant(true, "kSecClassCertificate"); }
		public static IntPtr SB_kSecClassIdentity() { return Constant(true, "kSecClassIdentity"); }
		public static IntPtr SB_kSecClassKey() { return Constant(true, "kSecClassKey"); }
		public static IntPtr SB_kSecAttrAccessGroup() { return Constant(true, "kSecAttrAccessGroup"); }
		public static IntPtr SB_kSecAttrAccessible() { return Constant(true, "kSecAttrAccessible"); }
		public static IntPtr SB_kSecAttrAccessibleWhenUnlocked() { return Constant(true, "kSecAttrAccessibleWhenUnlocked"); }
		public static IntPtr SB_kSecAttrAccessibleWhenUnlockedThisDeviceOnly() { return Constant(true, "kSecAttrAccessibleWhenUnlockedThisDeviceOnly"); }
		public static IntPtr SB_kSecImportExportAccess() { return Constant(true, "kSecImportExportAccess"); }
		public static IntPtr SB_kSecImportExportKeychain() { return Constant(true, "kSecImportExportKeychain"); }
		public static IntPtr SB_kSecImportExportPassphrase() { return Constant(true, "kSecImportExportPassphrase"); }
		public static IntPtr SB_kSecImportItemCertChain() { return Constant(true, "kSecImportItemCertChain"); }
		public static IntPtr SB_kSecImportItemIdentity() { return Constant(true, "kSecImportItemIdentity"); }
		public static IntPtr SB_kSecMatchLimit() { return Constant(true, "kSecMatchLimit"); }
		public static IntPtr SB_kSecMatchLimitAll() { return Constant(true, "kSecMatchLimitAll"); }
		public static IntPtr SB_kSecMatchLimitOne() { return Constant(true, "kSecMatchLimitOne"); }
		public static IntPtr SB_kSecMatchSearchList() { return Constant(true, "kSecMatchSearchList"); }
		public static IntPtr SB_kSecReturnData() { return Constant(true, "kSecReturnData"); }
		public static IntPtr SB_kSecReturnRef() { return Constant(true, "kSecReturnRef"); }
		public static IntPtr SB_kSecValueRef() { return Constant(true, "kSecValueRef"); }

		#region Core Foundation

		[DllImport(CoreFoundationLib, EntryPoint = "CFRelease")]
		private static extern void CFRelease(IntPtr Obj);
		[DllImport(CoreFoundationLib, EntryPoint = "CFArrayGetCount")]
		private static extern long CFArrayGetCount(IntPtr Array);
		[DllImport(CoreFoundationLib, EntryPoint = "CFArrayGetValueAtIndex")]
		private static extern IntPtr CFArrayGetValueAtIndex(IntPtr Array, long Index);
		[DllImport(CoreFoundationLib, EntryPoint = "CFArrayCreateMutable")]
		private static extern IntPtr CFArrayCreateMutable(IntPtr Allocator, long Capacity, IntPtr CallBacks);
		[DllImport(CoreFoundationLib, EntryPoint = "CFArrayCreateMutableCopy")]
		private static extern IntPtr CFArrayCreateMutableCopy(IntPtr Allocator, long Capacity, IntPtr Array);
		[DllImport(CoreFoundationLib, EntryPoint = "CFArrayAppendValue")]
		public static extern void SB_CFArrayAppendValue(IntPtr Array, IntPtr Value);
		[DllImport(CoreFoundationLib, EntryPoint = "CFArrayRemoveValueAtIndex")]
		private static extern void CFArrayRemoveValueAtIndex(IntPtr Array, long Index);
		[DllImport(CoreFoundationLib, EntryPoint = "CFDataCreate")]
		private static extern IntPtr CFDataCreate(IntPtr Allocator, IntPtr Bytes, long Length);
		[DllImport(CoreFoundationLib, EntryPoint = "CFDataGetLength")]
		private static extern long CFDataGetLength(IntPtr Data);
		[DllImport(CoreFoundationLib, EntryPoint = "CFDataGetBytePtr")]
		public static extern IntPtr SB_CFDataGetBytePtr(IntPtr Data);
		[DllImport(CoreFoundationLib, EntryPoint = "CFDictionaryCreateMutable")]
		private static extern IntPtr CFDictionaryCreateMutable(IntPtr Allocator, long Capacity, IntPtr KeyCallBacks, IntPtr ValueCallBacks);
		[DllImport(CoreFoundationLib, EntryPoint = "CFDictionaryAddValue")]
		public static extern void SB_CFDictionaryAddValue(IntPtr Dict, IntPtr Key, IntPtr Value);
		[DllImport(CoreFoundationLib, EntryPoint = "CFDictionaryReplaceValue")]
		public static extern void SB_CFDictionaryReplaceValue(IntPtr Dict, IntPtr Key, IntPtr Value);
		[DllImport(CoreFoundationLib, EntryPoint = "CFDictionaryGetValueIfPresent")]
		[return: MarshalAs(UnmanagedType.I1)]
		public static extern bool SB_CFDictionaryGetValueIfPresent(IntPtr Dict, IntPtr Key, ref IntPtr Value);
		[DllImport(CoreFoundationLib, EntryPoint = "CFStringCompare")]
		private static extern long CFStringCompare(IntPtr String1, IntPtr String2, ulong Options);
		[DllImport(CoreFoundationLib, EntryPoint = "CFStringCreateWithCString")]
		private static extern IntPtr CFStringCreateWithCString(IntPtr Allocator, byte[] CStr, uint Encoding);
		[DllImport(CoreFoundationLib, EntryPoint = "CFStringGetLength")]
		private static extern long CFStringGetLength(IntPtr Str);
		[DllImport(CoreFoundationLib, EntryPoint = "CFStringGetCharacters")]
		private static extern void CFStringGetCharacters(IntPtr Str, SB_CFRangeNative Range, char[] Buffer);
		[DllImport(FoundationLib, EntryPoint = "NSHomeDirectory")]
		public static extern IntPtr SB_NSHomeDirectory();

		[StructLayout(LayoutKind.Sequential)]
		private struct SB_CFRangeNative
		{
			public long Location;
			public long Length;
		}

		[DllImport(CoreFoundationLib, EntryPoint = "CFArrayCreate")]
		private static extern IntPtr CFArrayCreate(IntPtr Allocator, IntPtr Values, long NumValues, IntPtr CallBacks);

		public static IntPtr SB_CFArrayCreate(IntPtr Allocator, IntPtr Values, int NumValues, IntPtr CallBacks) { return CFArrayCreate(Allocator, Values, NumValues, CallBacks); }
		public static int SB_CFArrayGetCount(IntPtr Array) { return (int)CFArrayGetCount(Array); }
		public static IntPtr SB_CFArrayGetValueAtIndex(IntPtr Array, int Index) { return CFArrayGetValueAtIndex(Array, Index); }
		public static IntPtr SB_CFArrayCreateMutable(IntPtr Allocator, int Capacity, IntPtr CallBacks) { return CFArrayCreateMutable(Allocator, Capacity, CallBacks); }
		public static IntPtr SB_CFArrayCreateMutableCopy(IntPtr Allocator, int Capacity, IntPtr Array) { return CFArrayCreateMutableCopy(Allocator, Capacity, Array); }
		public static void SB_CFArrayRemoveValueAtIndex(IntPtr Array, int Index) { CFArrayRemoveValueAtIndex(Array, Index); }
		public static IntPtr SB_CFDataCreate(IntPtr Allocator, IntPtr Bytes, int Length) { return CFDataCreate(Allocator, Bytes, Length); }
		public static int SB_CFDataGetLength(IntPtr Data) { return (int)CFDataGetLength(Data); }
		public static IntPtr SB_CFDictionaryCreateMutable(IntPtr Allocator, int Capacity, IntPtr KeyCallBacks, IntPtr ValueCallBacks) { return CFDictionaryCreateMutable(Allocator, Capacity, KeyCallBacks, ValueCallBacks); }
		public static SB_CFComparisionResult SB_CFStringCompare(IntPtr String1, IntPtr String2, uint Options) { return (SB_CFComparisionResult)(int)CFStringCompare(String1, String2, Options); }

		/// <summary>
		/// A new CFString holding S; the caller releases it.
		/// </summary>
		public static IntPtr SB_CFSTR(string S)
		{
			return CFStringCreateWithCString(IntPtr.Zero, ConvertToSecString(S), kCFStringEncodingUTF8);
		}

		/// <summary>
		/// Releases a CF object; a null reference is ignored.
		/// </summary>
		public static void FreeCF(IntPtr Obj)
		{
			if (Obj != IntPtr.Zero)
				CFRelease(Obj);
		}

		public static string CFStringToString(IntPtr Str)
		{
			if (Str == IntPtr.Zero)
				return "";
			long Len = CFStringGetLength(Str);
			char[] Buffer = new char[Len];
			CFStringGetCharacters(Str, new SB_CFRangeNative { Location = 0, Length = Len }, Buffer);
			return new string(Buffer);
		}

		/// <summary>
		/// A string as the zero-terminated UTF-8 the Security framework takes for paths.
		/// </summary>
		public static byte[] ConvertToSecString(string S)
		{
			return System.Text.Encoding.UTF8.GetBytes((S ?? "") + "\0");
		}

		#endregion

		#region Security

		[DllImport(SecurityLib, EntryPoint = "SecCopyErrorMessageString")]
		private static extern IntPtr SecCopyErrorMessageString(int Status, IntPtr Reserved);
		[DllImport(SecurityLib, EntryPoint = "SecKeychainCopySearchList")]
		public static extern int SB_SecKeychainCopySearchList(ref IntPtr SearchList);
		[DllImport(SecurityLib, EntryPoint = "SecKeychainSetSearchList")]
		public static extern int SB_SecKeychainSetSearchList(IntPtr SearchList);
		[DllImport(SecurityLib, EntryPoint = "SecKeychainGetPath")]
		public static extern int SB_SecKeychainGetPath(IntPtr Keychain, ref uint IOPathLength, IntPtr PathName);
		[DllImport(SecurityLib, EntryPoint = "SecKeychainOpen")]
		public static extern int SB_SecKeychainOpen(IntPtr PathName, ref IntPtr Keychain);
		[DllImport(SecurityLib, EntryPoint = "SecKeychainGetStatus")]
		public static extern int SB_SecKeychainGetStatus(IntPtr Keychain, ref IntPtr KeychainStatus);
		[DllImport(SecurityLib, EntryPoint = "SecKeychainCreate")]
		public static extern int SB_SecKeychainCreate(IntPtr PathName, uint PasswordLength, IntPtr Password, [MarshalAs(UnmanagedType.I1)] bool PromptUser, IntPtr InitialAccess, ref IntPtr Keychain);
		[DllImport(SecurityLib, EntryPoint = "SecKeychainDelete")]
		public static extern int SB_SecKeychainDelete(IntPtr Keychain);
		[DllImport(SecurityLib, EntryPoint = "SecKeychainUnlock")]
		public static extern int SB_SecKeychainUnlock(IntPtr Keychain, uint PasswordLength, IntPtr Password, [MarshalAs(UnmanagedType.I1)] bool UsePassword);
		[DllImport(SecurityLib, EntryPoint = "SecKeychainSetUserInteractionAllowed")]
		public static extern int SB_SecKeychainSetUserInteractionAllowed([MarshalAs(UnmanagedType.I1)] bool State);
		[DllImport(SecurityLib, EntryPoint = "SecAccessCreate")]
		public static extern int SB_SecAccessCreate(IntPtr Descriptor, IntPtr TrustedList, ref IntPtr AccessRef);
		[DllImport(SecurityLib, EntryPoint = "SecItemCopyMatching")]
		public static extern int SB_SecItemCopyMatching(IntPtr Query, ref IntPtr Result);
		[DllImport(SecurityLib, EntryPoint = "SecItemAdd")]
		public static extern int SB_SecItemAdd(IntPtr Attributes, ref IntPtr Result);
		[DllImport(SecurityLib, EntryPoint = "SecItemDelete")]
		public static extern int SB_SecItemDelete(IntPtr Query);
		[DllImport(SecurityLib, EntryPoint = "SecItemExport")]
		public static extern int SB_SecItemExport(IntPtr SecItemOrArray, SB_SecExternalFormat OutputFormat, uint Flags, IntPtr KeyParams, ref IntPtr ExportedData);
		[DllImport(SecurityLib, EntryPoint = "SecPKCS12Import")]
		public static extern int SB_SecPKCS12Import(IntPtr PKCS12Data, IntPtr Options, ref IntPtr Items);
		[DllImport(SecurityLib, EntryPoint = "SecCertificateCopyData")]
		public static extern IntPtr SB_SecCertificateCopyData(IntPtr Certificate);
		[DllImport(SecurityLib, EntryPoint = "SecCertificateCopySubjectSummary")]
		public static extern IntPtr SB_SecCertificateCopySubjectSummary(IntPtr Certificate);
		[DllImport(SecurityLib, EntryPoint = "SecCertificateCreateWithData")]
		public static extern IntPtr SB_SecCertificateCreateWithData(IntPtr Allocator, IntPtr Data);
		[DllImport(SecurityLib, EntryPoint = "SecCertificateAddToKeychain")]
		public static extern int SB_SecCertificateAddToKeychain(IntPtr Certificate, IntPtr Keychain);
		[DllImport(SecurityLib, EntryPoint = "SecIdentityCopyCertificate")]
		public static extern int SB_SecIdentityCopyCertificate(IntPtr Identity, ref IntPtr Certificate);
		[DllImport(SecurityLib, EntryPoint = "SecIdentityCopyPrivateKey")]
		public static extern int SB_SecIdentityCopyPrivateKey(IntPtr Identity, ref IntPtr PrivateKey);
		[DllImport(SecurityLib, EntryPoint = "SecIdentityCreateWithCertificate")]
		public static extern int SB_SecIdentityCreateWithCertificate(IntPtr KeychainOrArray, IntPtr Certificate, ref IntPtr Identity);
		[DllImport(SecurityLib, EntryPoint = "SecTrustSettingsSetTrustSettings")]
		public static extern int SB_SecTrustSettingsSetTrustSettings(IntPtr Certificate, SB_SecTrustSettingsDomain Domain, IntPtr TrustSettingsDictOrArray);

		[DllImport(SecurityLib, EntryPoint = "SecPolicyCreateBasicX509")]
		public static extern IntPtr SB_SecPolicyCreateBasicX509();
		[DllImport(SecurityLib, EntryPoint = "SecTrustCreateWithCertificates")]
		public static extern int SB_SecTrustCreateWithCertificates(IntPtr Certificates, IntPtr Policies, ref IntPtr Trust);
		[DllImport(SecurityLib, EntryPoint = "SecTrustSetAnchorCertificates")]
		public static extern int SB_SecTrustSetAnchorCertificates(IntPtr Trust, IntPtr AnchorCertificates);
		[DllImport(SecurityLib, EntryPoint = "SecTrustSetAnchorCertificatesOnly")]
		public static extern int SB_SecTrustSetAnchorCertificatesOnly(IntPtr Trust, [MarshalAs(UnmanagedType.I1)] bool AnchorCertificatesOnly);
		[DllImport(SecurityLib, EntryPoint = "SecTrustCopyExceptions")]
		public static extern IntPtr SB_SecTrustCopyExceptions(IntPtr Trust);
		[DllImport(SecurityLib, EntryPoint = "SecTrustSetExceptions")]
		[return: MarshalAs(UnmanagedType.I1)]
		public static extern bool SB_SecTrustSetExceptions(IntPtr Trust, IntPtr Exceptions);
		[DllImport(SecurityLib, EntryPoint = "SecTrustEvaluate")]
		private static extern int SecTrustEvaluate(IntPtr Trust, ref uint Result);

		public static int SB_SecTrustEvaluate(IntPtr Trust, ref SB_SecTrustResultType Result)
		{
			uint R = (uint)Result;
			int Status = SecTrustEvaluate(Trust, ref R);
			Result = (SB_SecTrustResultType)R;
			return Status;
		}

		/// <summary>
		/// The Security framework's text for an OSStatus code, or the bare number when it has none.
		/// </summary>
		public static string GetOSStatusString(int Status)
		{
			IntPtr Msg = SecCopyErrorMessageString(Status, IntPtr.Zero);
			if (Msg == IntPtr.Zero)
				return "OSStatus " + Status.ToString();
			try
			{
				return CFStringToString(Msg);
			}
			finally
			{
				CFRelease(Msg);
			}
		}

		/// <summary>
		/// True when running on iOS, where only the application keychain is available.
		/// </summary>
		public static bool IsAppleKeychainIOS()
		{
			return OperatingSystem.IsIOS();
		}

		#endregion
	}
}
