/*
 * Declares internal static holder classes that each have one public static field named Value and
 * no methods, so each class is a single named slot shared by the whole process. Integer slots
 * start at 0, pointer slots at IntPtr.Zero and array slots at null, until code in the assembly
 * assigns them. The fields are static and not readonly, so every caller and thread sees another's
 * write. No locking is done here, so the code that uses these slots must set the order between
 * writers and readers.
 */
using System;
using System.Security;

namespace SBAppleCommon
{
  /// <summary>
  /// This slot, like those in SB_CFIndex and SB_CFNumberType, is a 32-bit signed int with a range
  /// of -2147483648 through 2147483647.
  /// </summary>
  internal static class SB_OSStatus
  {

    public static int Value;

  }

  internal static class SB_CFIndex
  {

    public static int Value;

  }

  internal static class SB_CFHashCode
  {

    /// <summary>
    /// This slot is unsigned 32-bit, as in SB_CFTypeID, so it holds 0 through 4294967295 and cannot
    /// go negative.
    /// </summary>
    public static uint Value;

  }

  internal static class SB_CFTypeRef
  {

    /// <summary>
    /// An IntPtr is 4 bytes in a 32-bit process and 8 bytes in a 64-bit one, so this and every
    /// other IntPtr slot follows the running process's pointer width.
    /// </summary>
    public static IntPtr Value;

  }

  internal static class SB_CFErrorRef
  {

    public static IntPtr Value;

  }

  internal static class SB_CFNullRef
  {

    public static IntPtr Value;

  }

  internal static class SB_CFArrayRef
  {

    public static IntPtr Value;

  }

  internal static class SB_CFMutableArrayRef
  {

    public static IntPtr Value;

  }

  internal static class SB_CFDictionaryRef
  {

    public static IntPtr Value;

  }

  internal static class SB_CFMutableDictionaryRef
  {

    public static IntPtr Value;

  }

  internal static class SB_CFBooleanRef
  {

    public static IntPtr Value;

  }

  internal static class SB_CFAllocatorRef
  {

    public static IntPtr Value;

  }

  internal static class SB_CFStringRef
  {

    public static IntPtr Value;

  }

  internal static class SB_CFDataRef
  {

    public static IntPtr Value;

  }

  internal static class SB_CFMutableDataRef
  {

    public static IntPtr Value;

  }

  internal static class SB_CFNumberRef
  {

    public static IntPtr Value;

  }

  internal static class SB_CFNumberType
  {

    public static int Value;

  }

  internal static class SB_CFSetRef
  {

    public static IntPtr Value;

  }

  internal static class SB_CFSetValueArray
  {

    /// <summary>
    /// This slot stores a reference to an array, not a copy. Assigning a new array changes what
    /// every reader sees, and writing an element changes it in place for everyone holding that
    /// reference.
    /// </summary>
    public static IntPtr[] Value;

  }

  internal static class SB_CFTypeID
  {

    public static uint Value;

  }

  internal static class SB_CFRunLoopRef
  {

    public static IntPtr Value;

  }

  internal static class SB_PCFDictionaryKeyCallBacks
  {

    public static IntPtr Value;

  }

  internal static class SB_PCFDictionaryValueCallBacks
  {

    public static IntPtr Value;

  }

  internal static class SB_PCFArrayCallBacks
  {

    public static IntPtr Value;

  }

  internal static class SB_PSecKeychainStatus
  {

    public static IntPtr Value;

  }

  internal static class SB_PSecExternalFormat
  {

    public static IntPtr Value;

  }

  internal static class SB_PSecExternalItemType
  {

    public static IntPtr Value;

  }

  internal static class SB_SecKeychainRef
  {

    public static IntPtr Value;

  }

  internal static class SB_SecAccessRef
  {

    public static IntPtr Value;

  }

  internal static class SB_SecKeychainItemRef
  {

    public static IntPtr Value;

  }

  internal static class SB_PSecItemImportExportKeyParameters
  {

    public static IntPtr Value;

  }

  internal static class SB_PSecKeychainAttribute
  {

    public static IntPtr Value;

  }

  internal static class SB_SecKeychainAttributeArr
  {

    public static SB_SecKeychainAttribute[] Value;

  }

  internal static class SB_PSecKeychainAttributeArr
  {

    public static IntPtr Value;

  }

  internal static class SB_PSecKeychainAttributeList
  {

    public static IntPtr Value;

  }

  internal static class SB_AuthorizationRef
  {

    public static IntPtr Value;

  }

  internal static class SB_PAuthorizationItem
  {

    public static IntPtr Value;

  }

  internal static class SB_AuthorizationItemArr
  {

    public static SB_AuthorizationItem[] Value;

  }

  internal static class SB_PAuthorizationItemArr
  {

    public static IntPtr Value;

  }

  internal static class SB_PAuthorizationItemSet
  {

    public static IntPtr Value;

  }

  internal static class SB_SecTrustRef
  {

    public static IntPtr Value;

  }

  internal static class SB_SecCertificateRef
  {

    public static IntPtr Value;

  }

  internal static class SB_SecIdentityRef
  {

    public static IntPtr Value;

  }

  internal static class SB_SecKeyRef
  {

    public static IntPtr Value;

  }

  internal static class SB_SecPolicyRef
  {

    /// <summary>
    /// As with the other pointer slots, reading this one before any assignment yields IntPtr.Zero.
    /// </summary>
    public static IntPtr Value;

  }

}
