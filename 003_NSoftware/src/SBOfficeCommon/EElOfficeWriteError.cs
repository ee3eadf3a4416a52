/*
 * Declares an exception type derived from EElOfficeError that adds no state or behaviour. Each of
 * its constructors forwards its parameters, in order, to the base constructor with the same
 * signature. Its value lies in its type, so callers can catch it specifically while a handler for
 * EElOfficeError still sees it. Argument types select the overload at compile time, so reordering
 * arguments at a call site can change the target without any error.
 */
namespace SBOfficeCommon {
	public class EElOfficeWriteError : EElOfficeError {
		public EElOfficeWriteError(string AMessage)
			: base(AMessage) {
		}

		public EElOfficeWriteError(int AErrorCode, string AMessage)
			: base(AErrorCode, AMessage) {
		}

		/// <summary>
		/// If an int is mistakenly placed second and a string third, the call binds here instead of
		/// failing to compile, and that int becomes ASupplErrorCode.
		/// </summary>
		public EElOfficeWriteError(int AErrorCode, int ASupplErrorCode, string AMessage)
			: base(AErrorCode, ASupplErrorCode, AMessage) {
		}

		public EElOfficeWriteError(
			int AErrorCode, string AMessage, System.Exception InnerException)
			: base(AErrorCode, AMessage, InnerException) {
		}

		public EElOfficeWriteError(int AErrorCode, string AMessage,
			bool AInsertErrorCodeToMessage)
			: base(AErrorCode, AMessage, AInsertErrorCodeToMessage) {
		}

		public EElOfficeWriteError(int AErrorCode,
			string AMessageFormat, string Param1)
			: base(AErrorCode, AMessageFormat, Param1) {
		}

		public EElOfficeWriteError(int AErrorCode,
			string AMessageFormat, int Param1)
			: base(AErrorCode, AMessageFormat, Param1) {
		}

		/// <summary>
		/// This overload and the next differ only in the order of a string and an int. Swapping
		/// Param1 and Param2 at a call site still compiles, but it reaches a different base
		/// overload.
		/// </summary>
		public EElOfficeWriteError(int AErrorCode,
			string AMessageFormat, string Param1, int Param2)
			: base(AErrorCode, AMessageFormat, Param1, Param2) {
		}

		public EElOfficeWriteError(int AErrorCode,
			string AMessageFormat, int Param1, string Param2)
			: base(AErrorCode, AMessageFormat, Param1, Param2) {
		}

		public EElOfficeWriteError(int AErrorCode,
			string AMessageFormat, int Param1, int Param2)
			: base(AErrorCode, AMessageFormat, Param1, Param2) {
		}

		public EElOfficeWriteError(int AErrorCode,
			string AMessageFormat, string Param1, string Param2)
			: base(AErrorCode, AMessageFormat, Param1, Param2) {
		}

		public EElOfficeWriteError(int AErrorCode,
			string AMessageFormat, string Param1, int Param2, int Param3)
			: base(AErrorCode, AMessageFormat, Param1, Param2, Param3) {
		}

		public EElOfficeWriteError(int AErrorCode,
			string AMessageFormat, int Param1, int Param2, int Param3)
			: base(AErrorCode, AMessageFormat, Param1, Param2, Param3) {
		}

		/// <summary>
		/// This is the only overload with four int parameters after the format string.
		/// </summary>
		public EElOfficeWriteError(int AErrorCode,
			string AMessageFormat, int Param1, int Param2, int Param3, int Param4)
			: base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4) {
		}

		public EElOfficeWriteError(int AErrorCode, int ASupplErrorCode,
			string AMessageFormat, string Param1)
			: base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1) {
		}

		public EElOfficeWriteError(int AErrorCode, int ASupplErrorCode,
			string AMessageFormat, int Param1)
			: base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1) {
		}

		public EElOfficeWriteError(int AErrorCode, int ASupplErrorCode,
			string AMessageFormat, int Param1, int Param2)
			: base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) {
		}

		public EElOfficeWriteError(int AErrorCode, int ASupplErrorCode,
			string AMessageFormat, int Param1, string Param2)
			: base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) {
		}

		public EElOfficeWriteError(int AErrorCode, int ASupplErrorCode,
			string AMessageFormat, string Param1, string Param2)
			: base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) {
		}
	}
}
