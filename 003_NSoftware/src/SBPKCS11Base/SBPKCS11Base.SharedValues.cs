/*
 * Declares seven internal static holders, each with one mutable public static Value field shared
 * across the whole process.
 */
using SBPKCS11Common;

namespace SBPKCS11Base
{
    internal static class TElPKCS11NotificationFlag
	{
		public static uint Value;
	}

	internal static class TElPKCS11UserType
	{
		public static int Value;
	}

	internal static class TElPKCS11KeyType
	{
		public static uint Value;
	}

	internal static class TElPKCS11SessionState
	{
		public static short Value;
	}

	internal static class TSBPKCS11StorageOption
	{
		public static int Value;
	}

	internal static class TSBPKCS11StorageOptions
	{
		public static int Value;
	}

	internal static class TCKAttributes
	{
		/// <summary>
		/// Null until assigned. All callers share this one array reference.
		/// </summary>
		public static SBPKCS11Common.TPKCS11Attribute[] Value;
	}

}
