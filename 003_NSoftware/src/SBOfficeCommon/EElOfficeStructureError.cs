/*
 * Supplies a distinct EElOfficeError subclass whose constructors forward each argument list
 * unchanged to the base constructor of identical shape and add nothing else. Code can therefore
 * throw it with the same argument patterns as the base and catch it separately from other
 * EElOfficeError types. A catch for the base still receives it. The overload is chosen at compile
 * time from argument types and positions, so mixing up the order of ints and strings can silently
 * select another overload.
 */
namespace SBOfficeCommon {
	public class EElOfficeStructureError : EElOfficeError {
		public EElOfficeStructureError(string AMessage)
			: base(AMessage) {
		}

		public EElOfficeStructureError(int AErrorCode, string AMessage)
			: base(AErrorCode, AMessage) {
		}

		public EElOfficeStructureError(int AErrorCode, int ASupplErrorCode, string AMessage)
			: base(AErrorCode, ASupplErrorCode, AMessage) {
		}

		public EElOfficeStructureError(
			int AErrorCode, string AMessage, System.Exception InnerException)
			: base(AErrorCode, AMessage, InnerException) {
		}

		public EElOfficeStructureError(int AErrorCode, string AMessage,
			bool AInsertErrorCodeToMessage)
			: base(AErrorCode, AMessage, AInsertErrorCodeToMessage) {
		}

		public EElOfficeStructureError(int AErrorCode, string AMessageFormat,
			string Param1)
			: base(AErrorCode, AMessageFormat, Param1) {
		}

		/// <summary>
		/// An int, short or byte third argument binds here. A long converts implicitly to none of
		/// int, string, bool or Exception, so it matches no three-argument overload and the call
		/// fails to compile.
		/// </summary>
		public EElOfficeStructureError(int AErrorCode, string AMessageFormat,
			int Param1)
			: base(AErrorCode, AMessageFormat, Param1) {
		}

		public EElOfficeStructureError(int AErrorCode, string AMessageFormat,
			string Param1, int Param2)
			: base(AErrorCode, AMessageFormat, Param1, Param2) {
		}

		public EElOfficeStructureError(int AErrorCode,
			string AMessageFormat, int Param1, string Param2)
			: base(AErrorCode, AMessageFormat, Param1, Param2) {
		}

		public EElOfficeStructureError(int AErrorCode,
			string AMessageFormat, int Param1, int Param2)
			: base(AErrorCode, AMessageFormat, Param1, Param2) {
		}

		public EElOfficeStructureError(int AErrorCode,
			string AMessageFormat, string Param1, string Param2)
			: base(AErrorCode, AMessageFormat, Param1, Param2) {
		}

		public EElOfficeStructureError(int AErrorCode,
			string AMessageFormat, string Param1, int Param2, int Param3)
			: base(AErrorCode, AMessageFormat, Param1, Param2, Param3) {
		}

		public EElOfficeStructureError(int AErrorCode,
			string AMessageFormat, int Param1, int Param2, int Param3)
			: base(AErrorCode, AMessageFormat, Param1, Param2, Param3) {
		}

		/// <summary>
		/// This is the only overload that takes four parameters after the format string, and all
		/// four are int.
		/// </summary>
		public EElOfficeStructureError(int AErrorCode,
			string AMessageFormat, int Param1, int Param2, int Param3, int Param4)
			: base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4) {
		}

		public EElOfficeStructureError(int AErrorCode, int ASupplErrorCode,
			string AMessageFormat, string Param1)
			: base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1) {
		}

		public EElOfficeStructureError(int AErrorCode, int ASupplErrorCode,
			string AMessageFormat, int Param1)
			: base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1) {
		}

		public EElOfficeStructureError(int AErrorCode, int ASupplErrorCode,
			string AMessageFormat, int Param1, int Param2)
			: base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) {
		}

		public EElOfficeStructureError(int AErrorCode, int ASupplErrorCode,
			string AMessageFormat, int Param1, string Param2)
			: base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) {
		}

		/// <summary>
		/// Of the five-argument overloads, only this one and the one above accept a string last,
		/// and both require the supplementary code in second place.
		/// </summary>
		public EElOfficeStructureError(int AErrorCode, int ASupplErrorCode,
			string AMessageFormat, string Param1, string Param2)
			: base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) {
		}
	}
}
