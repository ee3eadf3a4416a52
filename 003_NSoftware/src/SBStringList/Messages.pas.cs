/*
 * Defines an error type for string-list failures and two static holder classes, each exposing one
 * shared TElStringList field. The error type adds no state or behaviour of its own; every
 * constructor passes its arguments unchanged to the ESecureBlackboxError constructor with the same
 * signature. The two holders are unrelated to each other and to the error type, and start out null
 * until some code assigns them.
 */
using System;
using SBLists;
using SBStrUtils;
using SBX509;
using SBRDN;
using SBStringList;
using SBDCEnc;
using SBRandom;
using SBUtils;
using SBEncoding;
using SBConstants;
using SBBaseClasses;
using SBTypes;
using SBDateTime;
using SBPEM;
using SBValueArrays;

namespace SBStringList
{
	/// <summary>
	/// Catching this type separates these failures from other ESecureBlackboxError errors. Its
	/// overloads differ only in parameter order and types, so the argument types choose the base
	/// constructor that runs.
	/// </summary>
	internal class EElStringListError : SBBaseClasses.ESecureBlackboxError
	{
		
		public EElStringListError(string AMessage) : base(AMessage)
		{
		}
		
		public EElStringListError(int AErrorCode, string AMessage) : base(AErrorCode, AMessage)
		{
		}
		
		public EElStringListError(int AErrorCode, int ASupplErrorCode, string AMessage) : base(AErrorCode, ASupplErrorCode, AMessage)
		{
		}
		
		public EElStringListError(int AErrorCode, string AMessage, Exception InnerException) : base(AErrorCode, AMessage, InnerException)
		{
		}
		
		public EElStringListError(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage) : base(AErrorCode, AMessage, AInsertErrorCodeToMessage)
		{
		}
		
		/// <summary>
		/// In the format overloads, parameter order decides the match. For example, (code, format,
		/// "x", 5) binds to the string-then-int form, while (code, format, 5, "x") binds to the
		/// int-then-string form.
		/// </summary>
		public EElStringListError(int AErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, AMessageFormat, Param1)
		{
		}
		
		public EElStringListError(int AErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, AMessageFormat, Param1)
		{
		}
		
		public EElStringListError(int AErrorCode, string AMessageFormat, string Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}
		
		public EElStringListError(int AErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}
		
		public EElStringListError(int AErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}
		
		public EElStringListError(int AErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}
		
		public EElStringListError(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
		{
		}
		
		public EElStringListError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
		{
		}
		
		public EElStringListError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4)
		{
		}
		
		/// <summary>
		/// From here on, overloads also take a supplementary error code, passed second, before the
		/// message or format.
		/// </summary>
		public EElStringListError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
		{
		}
		
		public EElStringListError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
		{
		}
		
		public EElStringListError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}
		
		public EElStringListError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}
		
		public EElStringListError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}
		
	}

	internal static class TStrings
	{
		/// <summary>
		/// It is public, static and has no initializer, so it is null until assigned. Any code in
		/// the assembly that reads or replaces it works on the same single reference.
		/// </summary>
		public static TElStringList gag;
	}

	internal static class TStringList
	{
		/// <summary>
		/// It has the same type as the field in TStrings but is separate from it, so assigning one
		/// leaves the other unchanged.
		/// </summary>
		public static TElStringList gah;
	}
}

