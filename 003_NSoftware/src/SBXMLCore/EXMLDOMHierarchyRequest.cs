using System;
using SBXMLDefs;

namespace SBXMLCore {
	/// <summary>
	/// The exception class that is thrown when a Hierarchy Request Exception is encountered.
	/// </summary>
	public class EXMLDOMHierarchyRequest : EElXMLError {

		/// <summary>
		/// Initializes a new instance of an EXMLDOMHierarchyRequest exception.
		/// </summary>
		/// <param name="AMessage">The error message.</param>
		public EXMLDOMHierarchyRequest(System.String AMessage) : base (AMessage) {
		}

		/// <summary>
		/// Initializes a new instance of an EXMLDOMHierarchyRequest exception.
		/// </summary>
		/// <param name="AErrorCode">The error code.</param>
		/// <param name="AMessage">The error message.</param>
		public EXMLDOMHierarchyRequest(int AErrorCode, System.String AMessage) : base (AErrorCode, AMessage) {
		}

		/// <summary>
		/// Initializes a new instance of an EXMLDOMHierarchyRequest exception.
		/// </summary>
		/// <param name="AErrorCode">The error code.</param>
		/// <param name="ASupplErrorCode">The supplementary error code.</param>
		/// <param name="AMessage">The error message.</param>
		public EXMLDOMHierarchyRequest(int AErrorCode, int ASupplErrorCode, System.String AMessage) : base (AErrorCode, ASupplErrorCode, AMessage) {
		}

		/// <summary>
		/// Initializes a new instance of an EXMLDOMHierarchyRequest exception.
		/// </summary>
		/// <param name="AErrorCode">The error code.</param>
		/// <param name="AMessage">The error message.</param>
		/// <param name="InnerException">The inner exception.</param>
		public EXMLDOMHierarchyRequest(int AErrorCode, System.String AMessage, System.Exception InnerException) : base (AErrorCode, AMessage, InnerException) {
		}

		/// <summary>
		/// Initializes a new instance of an EXMLDOMHierarchyRequest exception.
		/// </summary>
		/// <param name="AErrorCode">The error code.</param>
		/// <param name="AMessage">The error message.</param>
		/// <param name="AInsertErrorCodeToMessage">Specifies whether the error code must be inserted to the message, or not.</param>
		public EXMLDOMHierarchyRequest(int AErrorCode, System.String AMessage, bool AInsertErrorCodeToMessage) : base (AErrorCode, AMessage, AInsertErrorCodeToMessage) {
		}

		/// <summary>
		/// Initializes a new instance of an EXMLDOMHierarchyRequest exception.
		/// </summary>
		/// <param name="AErrorCode">The error code.</param>
		/// <param name="AMessageFormat">The error message format.</param>
		/// <param name="Param1">An object to format.</param>
		public EXMLDOMHierarchyRequest(int AErrorCode, System.String AMessageFormat, System.String Param1) : base (AErrorCode, AMessageFormat, Param1) {
		}

		/// <summary>
		/// Initializes a new instance of an EXMLDOMHierarchyRequest exception.
		/// </summary>
		/// <param name="AErrorCode">The error code.</param>
		/// <param name="AMessageFormat">The error message format.</param>
		/// <param name="Param1">An object to format.</param>
		public EXMLDOMHierarchyRequest(int AErrorCode, System.String AMessageFormat, System.Int32 Param1) : base (AErrorCode, AMessageFormat, Param1) {
		}

		/// <summary>
		/// Initializes a new instance of an EXMLDOMHierarchyRequest exception.
		/// </summary>
		/// <param name="AErrorCode">The error code.</param>
		/// <param name="AMessageFormat">The error message format.</param>
		/// <param name="Param1">An object to format.</param>
		/// <param name="Param2">An object to format.</param>
		public EXMLDOMHierarchyRequest(int AErrorCode, System.String AMessageFormat, System.String Param1, System.Int32 Param2) : base (AErrorCode, AMessageFormat, Param1, Param2) {
		}

		/// <summary>
		/// Initializes a new instance of an EXMLDOMHierarchyRequest exception.
		/// </summary>
		/// <param name="AErrorCode">The error code.</param>
		/// <param name="AMessageFormat">The error message format.</param>
		/// <param name="Param1">An object to format.</param>
		/// <param name="Param2">An object to format.</param>
		public EXMLDOMHierarchyRequest(int AErrorCode, System.String AMessageFormat, System.Int32 Param1, System.String Param2) : base (AErrorCode, AMessageFormat, Param1, Param2) {
		}

		/// <summary>
		/// Initializes a new instance of an EXMLDOMHierarchyRequest exception.
		/// </summary>
		/// <param name="AErrorCode">The error code.</param>
		/// <param name="AMessageFormat">The error message format.</param>
		/// <param name="Param1">An object to format.</param>
		/// <param name="Param2">An object to format.</param>
		public EXMLDOMHierarchyRequest(int AErrorCode, System.String AMessageFormat, System.Int32 Param1, System.Int32 Param2) : base (AErrorCode, AMessageFormat, Param1, Param2) {
		}

		/// <summary>
		/// Initializes a new instance of an EXMLDOMHierarchyRequest exception.
		/// </summary>
		/// <param name="AErrorCode">The error code.</param>
		/// <param name="AMessageFormat">The error message format.</param>
		/// <param name="Param1">An object to format.</param>
		/// <param name="Param2">An object to format.</param>
		public EXMLDOMHierarchyRequest(int AErrorCode, System.String AMessageFormat, System.String Param1, System.String Param2) : base (AErrorCode, AMessageFormat, Param1, Param2) {
		}

		/// <summary>
		/// Initializes a new instance of an EXMLDOMHierarchyRequest exception.
		/// </summary>
		/// <param name="AErrorCode">The error code.</param>
		/// <param name="AMessageFormat">The error message format.</param>
		/// <param name="Param1">An object to format.</param>
		/// <param name="Param2">An object to format.</param>
		/// <param name="Param3">An object to format.</param>
		public EXMLDOMHierarchyRequest(int AErrorCode, System.String AMessageFormat, System.String Param1, System.Int32 Param2, System.Int32 Param3) : base (AErrorCode, AMessageFormat, Param1, Param2, Param3) {
		}

		/// <summary>
		/// Initializes a new instance of an EXMLDOMHierarchyRequest exception.
		/// </summary>
		/// <param name="AErrorCode">The error code.</param>
		/// <param name="AMessageFormat">The error message format.</param>
		/// <param name="Param1">An object to format.</param>
		/// <param name="Param2">An object to format.</param>
		/// <param name="Param3">An object to format.</param>
		public EXMLDOMHierarchyRequest(int AErrorCode, System.String AMessageFormat, System.Int32 Param1, System.Int32 Param2, System.Int32 Param3) : base (AErrorCode, AMessageFormat, Param1, Param2, Param3) {
		}

		/// <summary>
		/// Initializes a new instance of an EXMLDOMHierarchyRequest exception.
		/// </summary>
		/// <param name="AErrorCode">The error code.</param>
		/// <param name="AMessageFormat">The error message format.</param>
		/// <param name="Param1">An object to format.</param>
		/// <param name="Param2">An object to format.</param>
		/// <param name="Param3">An object to format.</param>
		/// <param name="Param4">An object to format.</param>
		public EXMLDOMHierarchyRequest(int AErrorCode, System.String AMessageFormat, System.Int32 Param1, System.Int32 Param2, System.Int32 Param3, System.Int32 Param4) : base (AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4) {
		}

		/// <summary>
		/// Initializes a new instance of an EXMLDOMHierarchyRequest exception.
		/// </summary>
		/// <param name="AErrorCode">The error code.</param>
		/// <param name="ASupplErrorCode">The supplementary error code.</param>
		/// <param name="AMessageFormat">The error message format.</param>
		/// <param name="Param1">An object to format.</param>
		public EXMLDOMHierarchyRequest(int AErrorCode, int ASupplErrorCode, System.String AMessageFormat, System.String Param1) : base (AErrorCode, ASupplErrorCode, AMessageFormat, Param1) {
		}

		/// <summary>
		/// Initializes a new instance of an EXMLDOMHierarchyRequest exception.
		/// </summary>
		/// <param name="AErrorCode">The error code.</param>
		/// <param name="ASupplErrorCode">The supplementary error code.</param>
		/// <param name="AMessageFormat">The error message format.</param>
		/// <param name="Param1">An object to format.</param>
		public EXMLDOMHierarchyRequest(int AErrorCode, int ASupplErrorCode, System.String AMessageFormat, System.Int32 Param1) : base (AErrorCode, ASupplErrorCode, AMessageFormat, Param1) {
		}

		/// <summary>
		/// Initializes a new instance of an EXMLDOMHierarchyRequest exception.
		/// </summary>
		/// <param name="AErrorCode">The error code.</param>
		/// <param name="ASupplErrorCode">The supplementary error code.</param>
		/// <param name="AMessageFormat">The error message format.</param>
		/// <param name="Param1">An object to format.</param>
		/// <param name="Param2">An object to format.</param>
		public EXMLDOMHierarchyRequest(int AErrorCode, int ASupplErrorCode, System.String AMessageFormat, System.Int32 Param1, System.Int32 Param2) : base (AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) {
		}

		/// <summary>
		/// Initializes a new instance of an EXMLDOMHierarchyRequest exception.
		/// </summary>
		/// <param name="AErrorCode">The error code.</param>
		/// <param name="ASupplErrorCode">The supplementary error code.</param>
		/// <param name="AMessageFormat">The error message format.</param>
		/// <param name="Param1">An object to format.</param>
		/// <param name="Param2">An object to format.</param>
		public EXMLDOMHierarchyRequest(int AErrorCode, int ASupplErrorCode, System.String AMessageFormat, System.Int32 Param1, System.String Param2) : base (AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) {
		}

		/// <summary>
		/// Initializes a new instance of an EXMLDOMHierarchyRequest exception.
		/// </summary>
		/// <param name="AErrorCode">The error code.</param>
		/// <param name="ASupplErrorCode">The supplementary error code.</param>
		/// <param name="AMessageFormat">The error message format.</param>
		/// <param name="Param1">An object to format.</param>
		/// <param name="Param2">An object to format.</param>
		public EXMLDOMHierarchyRequest(int AErrorCode, int ASupplErrorCode, System.String AMessageFormat, System.String Param1, System.String Param2) : base (AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) {
		}
	} // class EXMLDOMHierarchyRequest

} // namespace
