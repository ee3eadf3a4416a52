/*
 * Defines an exception type derived from EElOfficeError. Every constructor hands its arguments, in
 * the same order and unchanged, to the base constructor with the same parameter list, and the
 * class adds no fields or logic. Its only behaviour of its own is its type: a catch clause can
 * pick it out from sibling EElOfficeError types, while a catch for EElOfficeError still receives
 * it. Which overload runs is fixed at compile time by the static types and order of the arguments.
 */
namespace SBOfficeCommon {
	public class EElOfficePackageError : EElOfficeError {
		public EElOfficePackageError(string AMessage)
			: base(AMessage) {
		}

		public EElOfficePackageError(int AErrorCode, string AMessage)
			: base(AErrorCode, AMessage) {
		}

		public EElOfficePackageError(int AErrorCode, int ASupplErrorCode, string AMessage)
			: base(AErrorCode, ASupplErrorCode, AMessage) {
		}

		/// <summary>
		/// A bare null as the third argument after an int and a string does not compile, because
		/// the string overload and the Exception overload both fit and neither is better. Cast the
		/// null to choose one.
		/// </summary>
		public EElOfficePackageError(
			int AErrorCode, string AMessage, System.Exception InnerException)
			: base(AErrorCode, AMessage, InnerException) {
		}

		/// <summary>
		/// A true or false third argument binds here, so it is never taken as a message parameter.
		/// </summary>
		public EElOfficePackageError(int AErrorCode, string AMessage,
			bool AInsertErrorCodeToMessage)
			: base(AErrorCode, AMessage, AInsertErrorCodeToMessage) {
		}

		public EElOfficePackageError(int AErrorCode,
			string AMessageFormat, string Param1)
			: base(AErrorCode, AMessageFormat, Param1) {
		}

		public EElOfficePackageError(int AErrorCode,
			string AMessageFormat, int Param1)
			: base(AErrorCode, AMessageFormat, Param1) {
		}

		public EElOfficePackageError(int AErrorCode,
			string AMessageFormat, string Param1, int Param2)
			: base(AErrorCode, AMessageFormat, Param1, Param2) {
		}

		public EElOfficePackageError(int AErrorCode,
			string AMessageFormat, int Param1, string Param2)
			: base(AErrorCode, AMessageFormat, Param1, Param2) {
		}

		public EElOfficePackageError(int AErrorCode,
			string AMessageFormat, int Param1, int Param2)
			: base(AErrorCode, AMessageFormat, Param1, Param2) {
		}

		public EElOfficePackageError(int AErrorCode,
			string AMessageFormat, string Param1, string Param2)
			: base(AErrorCode, AMessageFormat, Param1, Param2) {
		}

		public EElOfficePackageError(int AErrorCode,
			string AMessageFormat, string Param1, int Param2, int Param3)
			: base(AErrorCode, AMessageFormat, Param1, Param2, Param3) {
		}

		public EElOfficePackageError(int AErrorCode,
			string AMessageFormat, int Param1, int Param2, int Param3)
			: base(AErrorCode, AMessageFormat, Param1, Param2, Param3) {
		}

		public EElOfficePackageError(int AErrorCode,
			string AMessageFormat, int Param1, int Param2, int Param3, int Param4)
			: base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4) {
		}

		/// <summary>
		/// The overloads from here on take a second int, ASupplErrorCode, before the format string.
		/// For example, (3, 7, "x") binds 7 to ASupplErrorCode, while (3, "x", 7) binds 7 to
		/// Param1.
		/// </summary>
		public EElOfficePackageError(int AErrorCode, int ASupplErrorCode,
			string AMessageFormat, string Param1)
			: base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1) {
		}

		public EElOfficePackageError(int AErrorCode, int ASupplErrorCode,
			string AMessageFormat, int Param1)
			: base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1) {
		}

		public EElOfficePackageError(int AErrorCode, int ASupplErrorCode,
			string AMessageFormat, int Param1, int Param2)
			: base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) {
		}

		public EElOfficePackageError(int AErrorCode, int ASupplErrorCode,
			string AMessageFormat, int Param1, string Param2)
			: base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) {
		}

		public EElOfficePackageError(int AErrorCode, int ASupplErrorCode,
			string AMessageFormat, string Param1, string Param2)
			: base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) {
		}
	}
}
