/*
 * Declares the exception type raised by the built-in symmetric crypto classes, a set of shared
 * constants, and one small helper. The mode, padding and operation constants copy enum members, so
 * callers can name them through __Global or Unit without naming the enum type.
 * SYMMETRIC_DEFAULT_MODE picks CBC, and BitCount is visible only inside the assembly.
 */
using System;
using SBBaseClasses;

namespace SBCryptoProvBuiltInSym 
{

	/// <summary>
	/// Exception for symmetric crypto failures. Every constructor passes its arguments unchanged to
	/// the ESecureBlackboxError constructor with the same parameter list, so the base class handles
	/// error codes, format strings and parameters.
	/// </summary>
	public class EElSymmetricCryptoError : ESecureBlackboxError 
	{

		public EElSymmetricCryptoError(String AMessage) : base(AMessage)
		{
			
		}

		public EElSymmetricCryptoError(Int32 AErrorCode, String AMessage) : base(AErrorCode, AMessage)
		{
			
		}

		public EElSymmetricCryptoError(Int32 AErrorCode, Int32 ASupplErrorCode, String AMessage) : base(AErrorCode, ASupplErrorCode, AMessage)
		{
			
		}

		public EElSymmetricCryptoError(Int32 AErrorCode, String AMessage, Exception InnerException) : base(AErrorCode, AMessage, InnerException)
		{
			
		}

		public EElSymmetricCryptoError(Int32 AErrorCode, String AMessage, Boolean AInsertErrorCodeToMessage) : base(AErrorCode, AMessage, AInsertErrorCodeToMessage)
		{
			
		}

		/// <summary>
		/// These overloads take a message format plus one to four typed parameters. The base
		/// constructor decides how the parameters are placed into the format.
		/// </summary>
		public EElSymmetricCryptoError(Int32 AErrorCode, String AMessageFormat, String Param1) : base(AErrorCode, AMessageFormat, Param1)
		{
			
		}

		public EElSymmetricCryptoError(Int32 AErrorCode, String AMessageFormat, Int32 Param1) : base(AErrorCode, AMessageFormat, Param1)
		{
			
		}

		public EElSymmetricCryptoError(Int32 AErrorCode, String AMessageFormat, String Param1, Int32 Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{
			
		}

		public EElSymmetricCryptoError(Int32 AErrorCode, String AMessageFormat, Int32 Param1, String Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{
			
		}

		public EElSymmetricCryptoError(Int32 AErrorCode, String AMessageFormat, Int32 Param1, Int32 Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{
			
		}

		public EElSymmetricCryptoError(Int32 AErrorCode, String AMessageFormat, String Param1, String Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{
			
		}

		public EElSymmetricCryptoError(Int32 AErrorCode, String AMessageFormat, String Param1, Int32 Param2, Int32 Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
		{
			
		}

		public EElSymmetricCryptoError(Int32 AErrorCode, String AMessageFormat, Int32 Param1, Int32 Param2, Int32 Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
		{
			
		}

		public EElSymmetricCryptoError(Int32 AErrorCode, String AMessageFormat, Int32 Param1, Int32 Param2, Int32 Param3, Int32 Param4) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4)
		{
			
		}

		/// <summary>
		/// From here on the overloads add a supplementary error code ahead of the format string,
		/// and these are also passed straight through.
		/// </summary>
		public EElSymmetricCryptoError(Int32 AErrorCode, Int32 ASupplErrorCode, String AMessageFormat, String Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
		{
			
		}

		public EElSymmetricCryptoError(Int32 AErrorCode, Int32 ASupplErrorCode, String AMessageFormat, Int32 Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
		{
			
		}

		public EElSymmetricCryptoError(Int32 AErrorCode, Int32 ASupplErrorCode, String AMessageFormat, Int32 Param1, Int32 Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
			
		}

		public EElSymmetricCryptoError(Int32 AErrorCode, Int32 ASupplErrorCode, String AMessageFormat, Int32 Param1, String Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
			
		}

		public EElSymmetricCryptoError(Int32 AErrorCode, Int32 ASupplErrorCode, String AMessageFormat, String Param1, String Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
			
		}
	}

	/// <summary>
	/// Holds constants and helpers shared across the namespace. Unit derives from it, so the same
	/// members can also be reached through that name.
	/// </summary>
	public class __Global 
	{

		internal static readonly UInt64[] GCM_REM_BITS = new UInt64[]{0x0ul , 0x1C20000000000000ul  , 0x3840000000000000ul  , 0x2460000000000000ul  , 0x7080000000000000ul  , 0x6CA0000000000000ul  , 0x48C0000000000000ul  , 0x54E0000000000000ul  , 0xE100000000000000ul  , 0xFD20000000000000ul  , 0xD940000000000000ul  , 0xC560000000000000ul  , 0x9180000000000000ul  , 0x8DA0000000000000ul  , 0xA9C0000000000000ul  , 0xB5E0000000000000ul};

		public const TSBBuiltInSymmetricCryptoMode cmDefault = TSBBuiltInSymmetricCryptoMode.cmDefault;

		public const TSBBuiltInSymmetricCryptoMode cmECB = TSBBuiltInSymmetricCryptoMode.cmECB;

		public const TSBBuiltInSymmetricCryptoMode cmCBC = TSBBuiltInSymmetricCryptoMode.cmCBC;

		public const TSBBuiltInSymmetricCryptoMode cmCTR = TSBBuiltInSymmetricCryptoMode.cmCTR;

		public const TSBBuiltInSymmetricCryptoMode cmCFB8 = TSBBuiltInSymmetricCryptoMode.cmCFB8;

		public const TSBBuiltInSymmetricCryptoMode cmCCM = TSBBuiltInSymmetricCryptoMode.cmCCM;

		public const TSBBuiltInSymmetricCryptoMode cmGCM = TSBBuiltInSymmetricCryptoMode.cmGCM;

		public const TSBBuiltInSymmetricCryptoMode cmAEADChaCha20Poly1305 = TSBBuiltInSymmetricCryptoMode.cmAEADChaCha20Poly1305;

		public const TSBBuiltInSymmetricCipherPadding cpNone = TSBBuiltInSymmetricCipherPadding.cpNone;

		public const TSBBuiltInSymmetricCipherPadding cpPKCS5 = TSBBuiltInSymmetricCipherPadding.cpPKCS5;

		public const TSBBuiltInSymmetricCipherPadding cpANSIX923 = TSBBuiltInSymmetricCipherPadding.cpANSIX923;

		public const TSBBuiltInSymmetricCryptoOperation coNone = TSBBuiltInSymmetricCryptoOperation.coNone;

		public const TSBBuiltInSymmetricCryptoOperation coEncryption = TSBBuiltInSymmetricCryptoOperation.coEncryption;

		public const TSBBuiltInSymmetricCryptoOperation coDecryption = TSBBuiltInSymmetricCryptoOperation.coDecryption;

		public const Int32 SYMMETRIC_BLOCK_SIZE = 16384;

		public const TSBBuiltInSymmetricCryptoMode SYMMETRIC_DEFAULT_MODE = TSBBuiltInSymmetricCryptoMode.cmCBC;

		/// <summary>
		/// Returns the number of bits up to and including the highest set bit of A, not the number
		/// of set bits. A = 5 (binary 101) shifts 5→2→1→0 in three rounds and returns 3, and A = 8
		/// returns 4. Zero and every negative value skip the loop and return 0.
		/// </summary>
		internal static Int32 BitCount(Int64 A)
		{
			Int32 CrtPrmt_result = 0;
			Int64 CrtPrmt_tmp_A = A;
			// The loop runs only while the value is positive. Right-shifting a positive Int64
			// fills with zero, so each round drops one bit until nothing is left.
			while (CrtPrmt_tmp_A > 0) {
				CrtPrmt_tmp_A >>= 1;
				CrtPrmt_result++;
			}
			return CrtPrmt_result;
		}
	}

	/// <summary>
	/// Empty subclass of __Global. It adds no state, and its constructor does nothing.
	/// </summary>
	public class Unit : __Global 
	{

		public Unit()
		{
		}
	}
}
