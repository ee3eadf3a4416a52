/*
 * Defines six DOM error types, each deriving from SBXMLDefs.EElXMLError, plus a small factory that
 * builds document types and documents. Every error type passes each of its constructors straight
 * to the base class without changing anything. That means callers can only tell the error kinds
 * apart by type, while codes, messages and formatting all come from the base class. The factory
 * answers a feature query by matching strings and creates document types that have no owning
 * document yet. CreateDocument ties an optional doctype to the new document, appends it, then
 * appends a root element built from the namespace and qualified name. It rejects the result if the
 * root's node name comes out empty.
 */
using System;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

namespace SBXMLCore
{
	/// <summary>
	/// Error type for an attribute that is already in use. It adds no fields or logic, so catching
	/// it differs from catching EElXMLError only in type.
	/// </summary>
	public class EXMLDOMInUseAttribute : SBXMLDefs.EElXMLError
	{
		/// <summary>
		/// Message-only form with no error code. Every overload below maps one-to-one onto the base
		/// constructor with the same parameter list.
		/// </summary>
		public EXMLDOMInUseAttribute(string AMessage) : base(AMessage)
		{
		}

		public EXMLDOMInUseAttribute(int AErrorCode, string AMessage) : base(AErrorCode, AMessage)
		{
		}

		/// <summary>
		/// Carries a supplementary error code next to the main code, and both go to the base
		/// unchanged.
		/// </summary>
		public EXMLDOMInUseAttribute(int AErrorCode, int ASupplErrorCode, string AMessage) : base(AErrorCode, ASupplErrorCode, AMessage)
		{
		}

		/// <summary>
		/// Keeps the exception that caused this one, so a caller can walk the inner chain back to
		/// the original failure.
		/// </summary>
		public EXMLDOMInUseAttribute(int AErrorCode, string AMessage, Exception InnerException) : base(AErrorCode, AMessage, InnerException)
		{
		}

		/// <summary>
		/// The flag is passed on as given, and the base decides whether the code appears in the
		/// message text.
		/// </summary>
		public EXMLDOMInUseAttribute(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage) : base(AErrorCode, AMessage, AInsertErrorCodeToMessage)
		{
		}

		/// <summary>
		/// From here on, a message format and up to four int or string parameters are handed to the
		/// base. This class does no formatting of its own.
		/// </summary>
		public EXMLDOMInUseAttribute(int AErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, AMessageFormat, Param1)
		{
		}

		public EXMLDOMInUseAttribute(int AErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, AMessageFormat, Param1)
		{
		}

		public EXMLDOMInUseAttribute(int AErrorCode, string AMessageFormat, string Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EXMLDOMInUseAttribute(int AErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EXMLDOMInUseAttribute(int AErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EXMLDOMInUseAttribute(int AErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EXMLDOMInUseAttribute(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
		{
		}

		public EXMLDOMInUseAttribute(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
		{
		}

		public EXMLDOMInUseAttribute(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4)
		{
		}

		/// <summary>
		/// These overloads combine the supplementary code with a format and its parameters,
		/// forwarded in the same order.
		/// </summary>
		public EXMLDOMInUseAttribute(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
		{
		}

		public EXMLDOMInUseAttribute(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
		{
		}

		public EXMLDOMInUseAttribute(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EXMLDOMInUseAttribute(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EXMLDOMInUseAttribute(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}
	}


	/// <summary>
	/// Error type for an operation attempted while the DOM is in a state that does not allow it.
	/// Its constructor set is the same as the other error types here, and each constructor forwards
	/// to EElXMLError unchanged.
	/// </summary>
	public class EXMLDOMInvalidState : SBXMLDefs.EElXMLError
	{
		public EXMLDOMInvalidState(string AMessage) : base(AMessage)
		{
		}

		public EXMLDOMInvalidState(int AErrorCode, string AMessage) : base(AErrorCode, AMessage)
		{
		}

		public EXMLDOMInvalidState(int AErrorCode, int ASupplErrorCode, string AMessage) : base(AErrorCode, ASupplErrorCode, AMessage)
		{
		}

		/// <summary>
		/// The inner exception is kept, so the underlying failure can still be inspected.
		/// </summary>
		public EXMLDOMInvalidState(int AErrorCode, string AMessage, Exception InnerException) : base(AErrorCode, AMessage, InnerException)
		{
		}

		public EXMLDOMInvalidState(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage) : base(AErrorCode, AMessage, AInsertErrorCodeToMessage)
		{
		}

		public EXMLDOMInvalidState(int AErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, AMessageFormat, Param1)
		{
		}

		public EXMLDOMInvalidState(int AErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, AMessageFormat, Param1)
		{
		}

		public EXMLDOMInvalidState(int AErrorCode, string AMessageFormat, string Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EXMLDOMInvalidState(int AErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EXMLDOMInvalidState(int AErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EXMLDOMInvalidState(int AErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EXMLDOMInvalidState(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
		{
		}

		public EXMLDOMInvalidState(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
		{
		}

		public EXMLDOMInvalidState(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4)
		{
		}

		public EXMLDOMInvalidState(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
		{
		}

		public EXMLDOMInvalidState(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
		{
		}

		public EXMLDOMInvalidState(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EXMLDOMInvalidState(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EXMLDOMInvalidState(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}
	}


	/// <summary>
	/// Error type for syntax problems. CreateDocument below throws it, with code 725043, when the
	/// root element ends up with an empty name.
	/// </summary>
	public class EXMLDOMSyntax : SBXMLDefs.EElXMLError
	{
		public EXMLDOMSyntax(string AMessage) : base(AMessage)
		{
		}

		public EXMLDOMSyntax(int AErrorCode, string AMessage) : base(AErrorCode, AMessage)
		{
		}

		public EXMLDOMSyntax(int AErrorCode, int ASupplErrorCode, string AMessage) : base(AErrorCode, ASupplErrorCode, AMessage)
		{
		}

		/// <summary>
		/// Wraps a lower-level exception, keeping it as the inner exception.
		/// </summary>
		public EXMLDOMSyntax(int AErrorCode, string AMessage, Exception InnerException) : base(AErrorCode, AMessage, InnerException)
		{
		}

		public EXMLDOMSyntax(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage) : base(AErrorCode, AMessage, AInsertErrorCodeToMessage)
		{
		}

		/// <summary>
		/// The format string and its parameters go to the base as given, so the placeholders in the
		/// format must match the parameters supplied here.
		/// </summary>
		public EXMLDOMSyntax(int AErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, AMessageFormat, Param1)
		{
		}

		public EXMLDOMSyntax(int AErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, AMessageFormat, Param1)
		{
		}

		public EXMLDOMSyntax(int AErrorCode, string AMessageFormat, string Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EXMLDOMSyntax(int AErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EXMLDOMSyntax(int AErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EXMLDOMSyntax(int AErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EXMLDOMSyntax(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
		{
		}

		public EXMLDOMSyntax(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
		{
		}

		public EXMLDOMSyntax(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4)
		{
		}

		public EXMLDOMSyntax(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
		{
		}

		public EXMLDOMSyntax(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
		{
		}

		public EXMLDOMSyntax(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EXMLDOMSyntax(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EXMLDOMSyntax(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}
	}


	/// <summary>
	/// Error type for a change the DOM does not accept. Like the others, it is a type marker with
	/// constructors that only forward to the base.
	/// </summary>
	public class EXMLDOMInvalidModification : SBXMLDefs.EElXMLError
	{
		public EXMLDOMInvalidModification(string AMessage) : base(AMessage)
		{
		}

		public EXMLDOMInvalidModification(int AErrorCode, string AMessage) : base(AErrorCode, AMessage)
		{
		}

		public EXMLDOMInvalidModification(int AErrorCode, int ASupplErrorCode, string AMessage) : base(AErrorCode, ASupplErrorCode, AMessage)
		{
		}

		/// <summary>
		/// The inner exception is kept for diagnosis.
		/// </summary>
		public EXMLDOMInvalidModification(int AErrorCode, string AMessage, Exception InnerException) : base(AErrorCode, AMessage, InnerException)
		{
		}

		public EXMLDOMInvalidModification(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage) : base(AErrorCode, AMessage, AInsertErrorCodeToMessage)
		{
		}

		public EXMLDOMInvalidModification(int AErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, AMessageFormat, Param1)
		{
		}

		public EXMLDOMInvalidModification(int AErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, AMessageFormat, Param1)
		{
		}

		public EXMLDOMInvalidModification(int AErrorCode, string AMessageFormat, string Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EXMLDOMInvalidModification(int AErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EXMLDOMInvalidModification(int AErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EXMLDOMInvalidModification(int AErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EXMLDOMInvalidModification(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
		{
		}

		public EXMLDOMInvalidModification(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
		{
		}

		public EXMLDOMInvalidModification(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4)
		{
		}

		public EXMLDOMInvalidModification(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
		{
		}

		public EXMLDOMInvalidModification(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
		{
		}

		public EXMLDOMInvalidModification(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EXMLDOMInvalidModification(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EXMLDOMInvalidModification(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}
	}


	/// <summary>
	/// Error type for namespace-related problems. All constructors forward unchanged to
	/// EElXMLError.
	/// </summary>
	public class EXMLDOMNamespace : SBXMLDefs.EElXMLError
	{
		public EXMLDOMNamespace(string AMessage) : base(AMessage)
		{
		}

		public EXMLDOMNamespace(int AErrorCode, string AMessage) : base(AErrorCode, AMessage)
		{
		}

		public EXMLDOMNamespace(int AErrorCode, int ASupplErrorCode, string AMessage) : base(AErrorCode, ASupplErrorCode, AMessage)
		{
		}

		/// <summary>
		/// Wraps the exception that caused the namespace error.
		/// </summary>
		public EXMLDOMNamespace(int AErrorCode, string AMessage, Exception InnerException) : base(AErrorCode, AMessage, InnerException)
		{
		}

		public EXMLDOMNamespace(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage) : base(AErrorCode, AMessage, AInsertErrorCodeToMessage)
		{
		}

		public EXMLDOMNamespace(int AErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, AMessageFormat, Param1)
		{
		}

		public EXMLDOMNamespace(int AErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, AMessageFormat, Param1)
		{
		}

		public EXMLDOMNamespace(int AErrorCode, string AMessageFormat, string Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EXMLDOMNamespace(int AErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EXMLDOMNamespace(int AErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EXMLDOMNamespace(int AErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EXMLDOMNamespace(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
		{
		}

		public EXMLDOMNamespace(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
		{
		}

		public EXMLDOMNamespace(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4)
		{
		}

		public EXMLDOMNamespace(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
		{
		}

		public EXMLDOMNamespace(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
		{
		}

		public EXMLDOMNamespace(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EXMLDOMNamespace(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EXMLDOMNamespace(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}
	}


	/// <summary>
	/// Error type for disallowed access. Its constructors forward unchanged to EElXMLError, like
	/// the other five types here.
	/// </summary>
	public class EXMLDOMInvalidAccess : SBXMLDefs.EElXMLError
	{
		public EXMLDOMInvalidAccess(string AMessage) : base(AMessage)
		{
		}

		public EXMLDOMInvalidAccess(int AErrorCode, string AMessage) : base(AErrorCode, AMessage)
		{
		}

		public EXMLDOMInvalidAccess(int AErrorCode, int ASupplErrorCode, string AMessage) : base(AErrorCode, ASupplErrorCode, AMessage)
		{
		}

		/// <summary>
		/// The inner exception is kept, so the original failure is not lost.
		/// </summary>
		public EXMLDOMInvalidAccess(int AErrorCode, string AMessage, Exception InnerException) : base(AErrorCode, AMessage, InnerException)
		{
		}

		public EXMLDOMInvalidAccess(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage) : base(AErrorCode, AMessage, AInsertErrorCodeToMessage)
		{
		}

		public EXMLDOMInvalidAccess(int AErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, AMessageFormat, Param1)
		{
		}

		public EXMLDOMInvalidAccess(int AErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, AMessageFormat, Param1)
		{
		}

		public EXMLDOMInvalidAccess(int AErrorCode, string AMessageFormat, string Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EXMLDOMInvalidAccess(int AErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EXMLDOMInvalidAccess(int AErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EXMLDOMInvalidAccess(int AErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EXMLDOMInvalidAccess(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
		{
		}

		public EXMLDOMInvalidAccess(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
		{
		}

		public EXMLDOMInvalidAccess(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4)
		{
		}

		public EXMLDOMInvalidAccess(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
		{
		}

		public EXMLDOMInvalidAccess(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
		{
		}

		public EXMLDOMInvalidAccess(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EXMLDOMInvalidAccess(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EXMLDOMInvalidAccess(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}
	}


	/// <summary>
	/// Stateless factory for DOM objects. It has no fields, and CreateDocument stores the instance
	/// on each document it builds through fImplementation.
	/// </summary>
	public class TElXMLDOMImplementation
	{
		/// <summary>
		/// Reports support only for the "xml" feature at versions 1.0, 1.1 and 2.0. It checks
		/// nothing beyond those strings.
		/// </summary>
		public bool HasFeature(string Feature, string Version)
		{
			bool Result;

			// Version must equal one of the three literals exactly, so "2.0" passes but "2" or
			// "2.0 " fails. Feature is lower-cased first, so the case does not matter: Feature
			// "XML" with Version "1.1" gives true, Feature "Core" with Version "2.0" gives false.
			Result = (((Version == "1.0") || (Version == "1.1")) || (Version == "2.0")) && SBStrUtils.__Global.StringToLowerInvariant(Feature) == "xml";
			return Result;
		}

		/// <summary>
		/// Builds a document type with no owning document and an empty internal subset. It stays
		/// unowned until CreateDocument assigns an owner.
		/// </summary>
		public TElXMLDOMDocumentType CreateDocumentType(string QualifiedName, string PublicID, string SystemID)
		{
			TElXMLDOMDocumentType Result;

			// The null is cast to TElXMLDOMDocument so the call resolves to the constructor taking
			// a document as its first argument. The empty string stands for having no internal
			// subset.
			Result = new TElXMLDOMDocumentType((TElXMLDOMDocument)null, QualifiedName, PublicID, SystemID, "");
			return Result;
		}

		/// <summary>
		/// Same as the overload above, except that the caller supplies the internal subset text.
		/// </summary>
		public TElXMLDOMDocumentType CreateDocumentType(string QualifiedName, string PublicID, string SystemID, string InternalSubset)
		{
			TElXMLDOMDocumentType Result;

			// The document is still null here. Its owner is only set when the doctype is passed to
			// CreateDocument.
			Result = new TElXMLDOMDocumentType((TElXMLDOMDocument)null, QualifiedName, PublicID, SystemID, InternalSubset);
			return Result;
		}

		/// <summary>
		/// Builds a new document holding an optional doctype followed by a root element. It throws
		/// EXMLDOMSyntax if the root's name is empty. The doctype is appended first, so it comes
		/// before the root among the document's children.
		/// </summary>
		public TElXMLDOMDocument CreateDocument(string NamespaceURI, string QualifiedName, TElXMLDOMDocumentType DocType)
		{
			TElXMLDOMDocument Result;

			Result = new TElXMLDOMDocument();
			// Records which factory made the document, so the document can refer back to it.
			Result.fImplementation = this;
			// A null DocType is allowed, and then the document holds only the root element.
			if (DocType != null)
			{
				// The doctype is bound to the new document before it is appended, so it belongs to
				// that document when AppendChild runs. A doctype from CreateDocumentType arrives
				// here with no owner.
				DocType.fOwnerDocument = Result;
				// Passes the doctype's own stored subset back through SetInternalSubset after the
				// owner is set. Whatever that setter does with the subset therefore now runs with
				// the new document as owner.
				DocType.SetInternalSubset(DocType.fInternalSubset);
				Result.AppendChild(DocType);
			}
			// The root element is created through the document itself, so it belongs to that
			// document. It is appended after any doctype.
			Result.AppendChild(Result.CreateElementNS(NamespaceURI, QualifiedName));
			// A null node name counts as length 0. With QualifiedName "", the root's name is
			// empty, the length is 0, and the exception is thrown. The check comes after the root
			// is appended, so the partly built document is dropped with the exception and never
			// returned.
			if (((Result.DocumentElement).fNodeName == null ? 0 : (Result.DocumentElement).fNodeName.Length) == 0)
				throw new EXMLDOMSyntax(725043, "CreateDocument w/ empty root tag name");
			// Returned only once the root element has a non-empty name. If a doctype was given, it
			// is now owned by this document and appended as a child.
			return Result;
		}
	}
}
