/*
 * Defines an exception that carries a primary integer error code and a supplementary code along
 * with its message. Each constructor hands a finished message to Exception and then stores the
 * codes. The formatting overloads first pass the format string through __Global.UnifyFormatString,
 * then through String.Format with one to four int or string arguments. Callers read the codes back
 * through two read-only properties, which return whatever the chosen constructor stored, or 0
 * where it stored nothing.
 */
using System;
using SBUtils;

namespace SBBaseClasses {
	public class ESecureBlackboxError : Exception {
		/// <summary>
		/// Primary code; it stays 0 for the parameterless and message-only constructors.
		/// </summary>
		protected int FErrorCode;
		/// <summary>
		/// Supplementary code; only the overloads that take ASupplErrorCode set it, and every other
		/// overload leaves it at 0.
		/// </summary>
		protected int FSupplErrorCode;
		/// <summary>
		/// Only the inner-exception constructor sets this, and it passes the same object to the
		/// base class; in every other constructor it stays null.
		/// </summary>
		protected Exception FInnerException;
		public ESecureBlackboxError() : base() {
		}

		public ESecureBlackboxError(string AMessage) : base(AMessage) {
			FErrorCode = 0;
		}

		public ESecureBlackboxError(int AErrorCode, string AMessage) : base(AMessage) {
			FErrorCode = AErrorCode;
			FSupplErrorCode = 0;
		}

		public ESecureBlackboxError(int AErrorCode, int ASupplErrorCode, string AMessage) : base(AMessage) {
			FErrorCode = AErrorCode;
			FSupplErrorCode = ASupplErrorCode;
		}

		/// <summary>
		/// This overload never sets FSupplErrorCode, so SupplErrorCode reads 0.
		/// </summary>
		/// <summary>With AInsertErrorCodeToMessage the message ends with the error code.</summary>
		public ESecureBlackboxError(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage) : base(AInsertErrorCodeToMessage ? AMessage + " (error code " + AErrorCode.ToString() + ")" : AMessage) {
			// For example, AErrorCode 5, AMessage "Bad input" and true give the message "Bad input
			// (error code 5)"; with false the message is "Bad input" unchanged.
			FErrorCode = AErrorCode;
		}

		public ESecureBlackboxError(int AErrorCode, string AMessage, Exception InnerException) : base(AMessage, InnerException) {
			FErrorCode = AErrorCode;
			FInnerException = InnerException;
		}

		/// <summary>
		/// Formatting runs inside the base constructor call. If the unified format string refers to
		/// an argument index beyond those supplied, String.Format throws FormatException and no
		/// ESecureBlackboxError is created.
		/// </summary>
		public ESecureBlackboxError(int AErrorCode, string AMessageFormat, string Param1) : base(String.Format(__Global.UnifyFormatString(AMessageFormat), Param1)) {
			FErrorCode = AErrorCode;
			FSupplErrorCode = 0;
		}

		public ESecureBlackboxError(int AErrorCode, string AMessageFormat, int Param1) : base(String.Format(__Global.UnifyFormatString(AMessageFormat), Param1)) {
			FErrorCode = AErrorCode;
			FSupplErrorCode = 0;
		}

		public ESecureBlackboxError(int AErrorCode, string AMessageFormat, string Param1, int Param2) : base(String.Format(__Global.UnifyFormatString(AMessageFormat), Param1, Param2)) {
			FErrorCode = AErrorCode;
			FSupplErrorCode = 0;
		}

		public ESecureBlackboxError(int AErrorCode, string AMessageFormat, int Param1, string Param2) : base(String.Format(__Global.UnifyFormatString(AMessageFormat), Param1, Param2)) {
			FErrorCode = AErrorCode;
			FSupplErrorCode = 0;
		}

		public ESecureBlackboxError(int AErrorCode, string AMessageFormat, int Param1, int Param2) : base(String.Format(__Global.UnifyFormatString(AMessageFormat), Param1, Param2)) {
			FErrorCode = AErrorCode;
			FSupplErrorCode = 0;
		}

		public ESecureBlackboxError(int AErrorCode, string AMessageFormat, string Param1, string Param2) : base(String.Format(__Global.UnifyFormatString(AMessageFormat), Param1, Param2)) {
			FErrorCode = AErrorCode;
			FSupplErrorCode = 0;
		}

		public ESecureBlackboxError(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3) : base(String.Format(__Global.UnifyFormatString(AMessageFormat), Param1, Param2, Param3)) {
			FErrorCode = AErrorCode;
			FSupplErrorCode = 0;
		}

		public ESecureBlackboxError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3) : base(String.Format(__Global.UnifyFormatString(AMessageFormat), Param1, Param2, Param3)) {
			FErrorCode = AErrorCode;
			FSupplErrorCode = 0;
		}

		public ESecureBlackboxError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4) : base(String.Format(__Global.UnifyFormatString(AMessageFormat), Param1, Param2, Param3, Param4)) {
			FErrorCode = AErrorCode;
			FSupplErrorCode = 0;
		}

		/// <summary>
		/// These overloads build the message the same way as the ones above, but they keep
		/// ASupplErrorCode rather than setting it to zero.
		/// </summary>
		public ESecureBlackboxError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1) : base(String.Format(__Global.UnifyFormatString(AMessageFormat), Param1)) {
			FErrorCode = AErrorCode;
			FSupplErrorCode = ASupplErrorCode;
		}

		public ESecureBlackboxError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1) : base(String.Format(__Global.UnifyFormatString(AMessageFormat), Param1)) {
			FErrorCode = AErrorCode;
			FSupplErrorCode = ASupplErrorCode;
		}

		public ESecureBlackboxError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2) : base(String.Format(__Global.UnifyFormatString(AMessageFormat), Param1, Param2)) {
			FErrorCode = AErrorCode;
			FSupplErrorCode = ASupplErrorCode;
		}

		public ESecureBlackboxError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2) : base(String.Format(__Global.UnifyFormatString(AMessageFormat), Param1, Param2)) {
			FErrorCode = AErrorCode;
			FSupplErrorCode = ASupplErrorCode;
		}

		public ESecureBlackboxError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2) : base(String.Format(__Global.UnifyFormatString(AMessageFormat), Param1, Param2)) {
			FErrorCode = AErrorCode;
			FSupplErrorCode = ASupplErrorCode;
		}
		/// <summary>
		/// Both properties are read-only, so the codes can change after construction only through a
		/// subclass, because the fields are protected.
		/// </summary>
		public int ErrorCode { get { return FErrorCode; } }
		public int SupplErrorCode { get { return FSupplErrorCode; } }
	}
}
