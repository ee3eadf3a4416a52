/*
 * Declares two exception types, one for the secure client and one for the SSL server, plus an
 * empty Unit class and a comparer that orders TElDTLSFlightItem objects by fragment offset. Both
 * exception types are thin subclasses of EElSSLError. Their constructors only forward their
 * arguments to the matching base constructor. No constructor adds state or logic, so error codes,
 * messages and inner exceptions behave exactly as EElSSLError defines them. A handler that catches
 * EElSSLError also catches both subclasses.
 */
using System;
using System.Collections;

namespace SBSSLCommon
{

	/// <summary>
	/// Client-side error type. It keeps the full overload set of EElSSLError, so any base
	/// constructor shape can be raised under this more specific type and caught apart from server
	/// errors.
	/// </summary>
	public class EElSecureClientError : EElSSLError
	{

		/// <summary>
		/// Message-only form: no error code is passed, so whatever the base sets by default
		/// applies.
		/// </summary>
		public EElSecureClientError(string AMessage) : base(AMessage)
		{
		}

		public EElSecureClientError(int AErrorCode, string AMessage) : base(AErrorCode, AMessage)
		{
		}

		/// <summary>
		/// Overloads that take ASupplErrorCode pass it beside AErrorCode unchanged. Its meaning is
		/// set by the base class, not here.
		/// </summary>
		public EElSecureClientError(int AErrorCode, int ASupplErrorCode, string AMessage) : base(AErrorCode, ASupplErrorCode, AMessage)
		{
		}

		public EElSecureClientError(int AErrorCode, string AMessage, System.Exception InnerException) : base(AErrorCode, AMessage, InnerException)
		{
		}

		public EElSecureClientError(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage) : base(AErrorCode, AMessage, AInsertErrorCodeToMessage)
		{
		}

		/// <summary>
		/// From here on, the AMessageFormat overloads hand the format string and its string or int
		/// parameters straight to the base, which builds the final message. Nothing is formatted in
		/// this class.
		/// </summary>
		public EElSecureClientError(int AErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, AMessageFormat, Param1)
		{
		}

		public EElSecureClientError(int AErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, AMessageFormat, Param1)
		{
		}

		public EElSecureClientError(int AErrorCode, string AMessageFormat, string Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElSecureClientError(int AErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElSecureClientError(int AErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElSecureClientError(int AErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElSecureClientError(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
		{
		}

		public EElSecureClientError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
		{
		}

		public EElSecureClientError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4)
		{
		}

		public EElSecureClientError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
		{
		}

		public EElSecureClientError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
		{
		}

		public EElSecureClientError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElSecureClientError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElSecureClientError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}
	}

	/// <summary>
	/// Empty subclass of __Global with only a default constructor. It adds no members of its own.
	/// </summary>
	public class Unit : __Global
	{

		public Unit()
		{
		}
	}

	/// <summary>
	/// Server-side counterpart of EElSecureClientError with the same list of forwarding
	/// constructors. The two take the same arguments and can be told apart only by type.
	/// </summary>
	public class EElSSLServerError : EElSSLError
	{

		public EElSSLServerError(string AMessage) : base(AMessage)
		{
		}

		public EElSSLServerError(int AErrorCode, string AMessage) : base(AErrorCode, AMessage)
		{
		}

		public EElSSLServerError(int AErrorCode, int ASupplErrorCode, string AMessage) : base(AErrorCode, ASupplErrorCode, AMessage)
		{
		}

		public EElSSLServerError(int AErrorCode, string AMessage, System.Exception InnerException) : base(AErrorCode, AMessage, InnerException)
		{
		}

		public EElSSLServerError(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage) : base(AErrorCode, AMessage, AInsertErrorCodeToMessage)
		{
		}

		public EElSSLServerError(int AErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, AMessageFormat, Param1)
		{
		}

		public EElSSLServerError(int AErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, AMessageFormat, Param1)
		{
		}

		public EElSSLServerError(int AErrorCode, string AMessageFormat, string Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElSSLServerError(int AErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElSSLServerError(int AErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElSSLServerError(int AErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElSSLServerError(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
		{
		}

		public EElSSLServerError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
		{
		}

		public EElSSLServerError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4)
		{
		}

		public EElSSLServerError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
		{
		}

		public EElSSLServerError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
		{
		}

		public EElSSLServerError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElSSLServerError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElSSLServerError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}
	}

	/// <summary>
	/// IComparer for a non-generic sort such as ArrayList.Sort. It leaves flight items in ascending
	/// FFragmentOffset order, and both arguments are expected to be TElDTLSFlightItem objects.
	/// </summary>
	internal class TFlightItemFragmentOffsetSortFunc : IComparer
	{

		public int Compare(object X, object Y)
		{
			// The sign of the difference gives the order. Offsets 1200 and 400 yield 800, a
			// positive result, so X sorts after Y. Equal offsets yield 0.
			int ksvResult = (X as TElDTLSFlightItem).FFragmentOffset - (Y as TElDTLSFlightItem).FFragmentOffset;
			return ksvResult;
		}

		public TFlightItemFragmentOffsetSortFunc() : base()
		{
		}
	}
}
