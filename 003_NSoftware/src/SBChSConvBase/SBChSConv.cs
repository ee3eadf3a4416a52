using System;
using System.Collections;

using System.Security.Cryptography;
using SBChSConvBase;
using SBBaseClasses;

namespace SBChSConvBase
{
	/// <summary>
	/// Exposes the unit's shared helpers through an instance type.
	/// </summary>
	public class Unit : __Global
	{
		public Unit()
		{
		}
	}

	/// <summary>
	///  A class implementing base for an SBCodePages error
	/// </summary>
	public class EElCharsetError : ESecureBlackboxError
	{
		public EElCharsetError(string AMessage) : base(AMessage)
		{
		}

		public EElCharsetError(int AErrorCode, string AMessage)
			: base(AErrorCode, AMessage)
		{
		}

		public EElCharsetError(int AErrorCode, int ASupplErrorCode, string AMessage)
			: base(AErrorCode, ASupplErrorCode, AMessage)
		{
		}

		public EElCharsetError(int AErrorCode, string AMessage, Exception InnerException)
			: base(AErrorCode, AMessage, InnerException)
		{
		}

		public EElCharsetError(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage)
			: base(AErrorCode, AMessage, AInsertErrorCodeToMessage)
		{
		}

		public EElCharsetError(int AErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, AMessageFormat, Param1)
		{
		}

		public EElCharsetError(int AErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, AMessageFormat, Param1)
		{
		}

		public EElCharsetError(int AErrorCode, string AMessageFormat, string Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElCharsetError(int AErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElCharsetError(int AErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElCharsetError(int AErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElCharsetError(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
		{
		}

		public EElCharsetError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
		{
		}

		public EElCharsetError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4)
		{
		}

		public EElCharsetError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
		{
		}

		public EElCharsetError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
		{
		}

		public EElCharsetError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElCharsetError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElCharsetError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}
	}

	/// <summary>
	///  Global variables inside the unit
	/// </summary>
	internal static class UCS
	{
        /// <summary>
        /// Shared static fields, visible to all threads and all charsets in the process.
        /// </summary>
        public static uint Value;
	}

	/// <summary>
	///  Global variables inside the unit
	/// </summary>
	internal static class EPlConvResError
	{
        public static ESecureBlackboxError Value;
	}

	/// <summary>
	///  Global variables inside the unit
	/// </summary>
	internal static class TElNativeStream
	{
        public static System.IO.Stream Value;
	}

	/// <summary>
	///  Global variables inside the unit
	/// </summary>
	internal static class ElStreamException
	{
        public static Exception Value;
	}

	/// <summary>
	///  Global variables inside the unit
	/// </summary>
	internal static class TPlCharsetClass
	{
        public static TPlCharset.MetaClass Value;
	}

	/// <summary>
	///  Global variables inside the unit
	/// </summary>
	internal static class TPlPrefixes
	{
        public static BitArray Value;
	}

	/// <summary>
	///  Global variables inside the unit
	/// </summary>
	internal static class PPlPrefixes
	{
        public static BitArray Value;
	}

	/// <summary>
	///  Global variables inside the unit
	/// </summary>
	internal static class TPlHiBytes
	{
        public static byte[] Value;
	}

	/// <summary>
	///  Global variables inside the unit
	/// </summary>
	internal static class PPlHiBytes
	{
        public static byte[] Value;
	}

	/// <summary>
	///  Global variables inside the unit
	/// </summary>
	internal static class TPlChars
	{
        public static ushort[] Value;
	}

	/// <summary>
	///  Global variables inside the unit
	/// </summary>
	internal static class PPlChars
	{
        public static ushort[] Value;
	}

	/// <summary>
	///  Global variables inside the unit
	/// </summary>
	internal static class PPlConversionPage
	{
        public static TPlConversionPage Value;
	}

	/// <summary>
	///  Global variables inside the unit
	/// </summary>
	internal static class TPlConversionPages
	{
        public static TPlConversionPage[] Value;
	}

	/// <summary>
	///  Global variables inside the unit
	/// </summary>
	internal static class PPlConversionPages
	{
        public static TPlConversionPage[] Value;
	}

	/// <summary>
	///  Global variables inside the unit
	/// </summary>
	internal static class TPlUCSToSingleByteTable
	{
        public static byte[] Value;
	}

	/// <summary>
	///  Global variables inside the unit
	/// </summary>
	internal static class PPlUCSToSingleByteTable
	{
        public static byte[] Value;
	}

	/// <summary>
	///  Global variables inside the unit
	/// </summary>
	internal static class TPlUCSToMultiByteTable
	{
        public static TPlUCSToMultiByteItem[] Value;
	}

	/// <summary>
	///  Global variables inside the unit
	/// </summary>
	internal static class PPlUCSToMultiByteTable
	{
        public static TPlUCSToMultiByteItem[] Value;
	}

	/// <summary>
	///  Global variables inside the unit
	/// </summary>
	internal static class PPlConversionTable
	{
        public static TPlConversionTable Value;
	}

	/// <summary>
	///  Global variables inside the unit
	/// </summary>
	internal static class PStaticBytes
	{
        public static byte[] Value;
	}

	/// <summary>
	///  Global variables inside the unit
	/// </summary>
	internal static class TPlCharsetClassPtr
	{
        public static TPlCharset.MetaClass Value;
	}
}
