/*
 * Defines an exception type derived from EElOfficeXMLError rather than directly from
 * EElOfficeError, so a handler for EElOfficeXMLError also catches it. Every constructor passes its
 * arguments unchanged and in the same order to the base constructor with a matching parameter
 * list. The class holds no fields and runs no code of its own. The overload is resolved at compile
 * time from the static argument types, so argument order decides which base constructor runs.
 */
namespace SBOfficeCommon {
	public class EElOfficeXMLParseError : EElOfficeXMLError {
		public EElOfficeXMLParseError(string AMessage)
			: base(AMessage) {
		}

		public EElOfficeXMLParseError(int AErrorCode, string AMessage)
			: base(AErrorCode, AMessage) {
		}

		public EElOfficeXMLParseError(int AErrorCode, int ASupplErrorCode, string AMessage)
			: base(AErrorCode, ASupplErrorCode, AMessage) {
		}

		/// <summary>
		/// A literal null third argument is ambiguous between this overload and the string one, so
		/// it fails to compile unless it is cast.
		/// </summary>
		public EElOfficeXMLParseError(
			int AErrorCode, string AMessage, System.Exception InnerException)
			: base(AErrorCode, AMessage, InnerException) {
		}

		/// <summary>
		/// A bool third argument is bound only by this overload, while an int third argument goes
		/// to the Param1 overload further down.
		/// </summary>
		public EElOfficeXMLParseError(int AErrorCode, string AMessage,
			bool AInsertErrorCodeToMessage)
			: base(AErrorCode, AMessage, AInsertErrorCodeToMessage) {
		}

		public EElOfficeXMLParseError(int AErrorCode,
			string AMessageFormat, string Param1)
			: base(AErrorCode, AMessageFormat, Param1) {
		}

		public EElOfficeXMLParseError(int AErrorCode,
			string AMessageFormat, int Param1)
			: base(AErrorCode, AMessageFormat, Param1) {
		}

		public EElOfficeXMLParseError(int AErrorCode,
			string AMessageFormat, string Param1, int Param2)
			: base(AErrorCode, AMessageFormat, Param1, Param2) {
		}

		public EElOfficeXMLParseError(int AErrorCode,
			string AMessageFormat, int Param1, string Param2)
			: base(AErrorCode, AMessageFormat, Param1, Param2) {
		}

		public EElOfficeXMLParseError(int AErrorCode,
			string AMessageFormat, int Param1, int Param2)
			: base(AErrorCode, AMessageFormat, Param1, Param2) {
		}

		public EElOfficeXMLParseError(int AErrorCode,
			string AMessageFormat, string Param1, string Param2)
			: base(AErrorCode, AMessageFormat, Param1, Param2) {
		}

		/// <summary>
		/// This overload and the next are told apart only by Param1's type, so a number passed as
		/// text selects this one.
		/// </summary>
		public EElOfficeXMLParseError(int AErrorCode,
			string AMessageFormat, string Param1, int Param2, int Param3)
			: base(AErrorCode, AMessageFormat, Param1, Param2, Param3) {
		}

		public EElOfficeXMLParseError(int AErrorCode,
			string AMessageFormat, int Param1, int Param2, int Param3)
			: base(AErrorCode, AMessageFormat, Param1, Param2, Param3) {
		}

		public EElOfficeXMLParseError(int AErrorCode,
			string AMessageFormat, int Param1, int Param2, int Param3, int Param4)
			: base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4) {
		}

		/// <summary>
		/// These overloads put ASupplErrorCode second. Passing (3, 7, "x") binds here with 7 as
		/// ASupplErrorCode, not as a format parameter.
		/// </summary>
		public EElOfficeXMLParseError(int AErrorCode, int ASupplErrorCode,
			string AMessageFormat, string Param1)
			: base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1) {
		}

		public EElOfficeXMLParseError(int AErrorCode, int ASupplErrorCode,
			string AMessageFormat, int Param1)
			: base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1) {
		}

		public EElOfficeXMLParseError(int AErrorCode, int ASupplErrorCode,
			string AMessageFormat, int Param1, int Param2)
			: base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) {
		}

		public EElOfficeXMLParseError(int AErrorCode, int ASupplErrorCode,
			string AMessageFormat, int Param1, string Param2)
			: base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) {
		}

		public EElOfficeXMLParseError(int AErrorCode, int ASupplErrorCode,
			string AMessageFormat, string Param1, string Param2)
			: base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) {
		}
	}
}
