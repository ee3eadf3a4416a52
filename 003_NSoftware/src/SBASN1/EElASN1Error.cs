/*
 * Defines the general ASN.1 error type as a subclass of ESecureBlackboxError. Each constructor
 * passes its arguments in the same order to the matching base constructor and adds no logic of its
 * own, so error codes, supplementary codes, message formatting and inner exceptions are all
 * handled by the base class.
 */
namespace SBASN1
{
	using System;
	using SBBaseClasses;

	#pragma warning disable CS1591

	/// <summary>
	/// Other ASN.1 errors derive from this type, so catching EElASN1Error also catches the
	/// restriction-violation and path errors.
	/// </summary>
	public class EElASN1Error : ESecureBlackboxError
	{
		public EElASN1Error(string AMessage) : base(AMessage)
		{
		}

		public EElASN1Error(int AErrorCode, string AMessage) : base(AErrorCode, AMessage)
		{
		}

		/// <summary>
		/// The supplementary code travels alongside the main error code, so callers can tell apart
		/// failures that share a main code.
		/// </summary>
		public EElASN1Error(int AErrorCode, int ASupplErrorCode, string AMessage) : base(AErrorCode, ASupplErrorCode, AMessage)
		{
		}

		public EElASN1Error(int AErrorCode, string AMessage, System.Exception InnerException) : base(AErrorCode, AMessage, InnerException)
		{
		}

		/// <summary>
		/// Whether the error code appears in the message text is decided by the base class from the
		/// flag passed in here.
		/// </summary>
		public EElASN1Error(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage) : base(AErrorCode, AMessage, AInsertErrorCodeToMessage)
		{
		}

		/// <summary>
		/// Overloads that take Param arguments expect AMessageFormat to contain placeholders, which
		/// the base constructor fills with those values.
		/// </summary>
		public EElASN1Error(int AErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, AMessageFormat, Param1)
		{
		}

		public EElASN1Error(int AErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, AMessageFormat, Param1)
		{
		}

		public EElASN1Error(int AErrorCode, string AMessageFormat, string Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElASN1Error(int AErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElASN1Error(int AErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElASN1Error(int AErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElASN1Error(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
		{
		}

		public EElASN1Error(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
		{
		}

		public EElASN1Error(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4)
		{
		}

		public EElASN1Error(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
		{
		}

		public EElASN1Error(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
		{
		}

		public EElASN1Error(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElASN1Error(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElASN1Error(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}
	}

	#pragma warning restore CS1591
}
