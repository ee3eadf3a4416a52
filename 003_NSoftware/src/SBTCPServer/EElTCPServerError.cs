using System;
using SBBaseClasses;

namespace SBTCPServer
{
	/// <summary>
	/// Subclasses ESecureBlackboxError to represent exceptions specific to SBTCPServer.
	/// </summary>
	public class EElTCPServerError : ESecureBlackboxError
	{
		/// <summary>
		/// Initializes a new instance of the <c>EElTCPServerError</c> class.
		/// </summary>
		/// <param name="AMessage">the error message.</param>
		public EElTCPServerError(string AMessage) : base(AMessage)
		{
		}

		/// <overload> 
		/// Initializes a new instance of the <c>EElTCPServerError</c> class.
		/// </overload>
		/// <param name="AErrorCode">the error code.</param>
		/// <param name="AMessage">the error message.</param>
		public EElTCPServerError(int AErrorCode, string AMessage) : base(AErrorCode, AMessage)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <c>EElTCPServerError</c> class.
		/// </summary>
		/// <param name="AErrorCode">the error code.</param>
		/// <param name="ASupplErrorCode">the supplemental code associated
		/// with the error.</param>
		/// <param name="AMessage">the error message.</param>
		public EElTCPServerError(int AErrorCode, int ASupplErrorCode, string AMessage) : 
			base(AErrorCode, ASupplErrorCode, AMessage)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <c>EElTCPServerError</c> class.
		/// </summary>
		/// <param name="AErrorCode">the error code.</param>
		/// <param name="AMessage">the error message.</param>
		/// <param name="InnerException">the exception that is the cause of the
		/// current exception.</param>
		public EElTCPServerError(int AErrorCode, string AMessage, Exception InnerException) : 
			base(AErrorCode, AMessage, InnerException)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <c>EElTCPServerError</c> class.
		/// </summary>
		/// <param name="AErrorCode">the error code.</param>
		/// <param name="AMessage">the error message.</param>
		/// <param name="AInsertErrorCodeToMessage">whether the error code is
		/// inserted into the message.</param>
		public EElTCPServerError(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage) : 
			base(AErrorCode, AMessage, AInsertErrorCodeToMessage)
		{
		}
		
		/// <overload>
		/// Initializes a new instance of the <c>EElTCPServerError</c> class.
		/// </overload>
		/// <param name="AErrorCode">the error code.</param>
		/// <param name="AMessageFormat">the format string of the error message.
		/// </param>
		/// <param name="Param1">the first parameter of the format.</param>
		public EElTCPServerError(int AErrorCode, string AMessageFormat, string Param1) : 
			base(AErrorCode, AMessageFormat, Param1)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <c>EElTCPServerError</c> class.
		/// </summary>
		/// <param name="AErrorCode">the error code.</param>
		/// <param name="AMessageFormat">the format string of the error message.
		/// </param>
		/// <param name="Param1">the first parameter of the format.</param>
		public EElTCPServerError(int AErrorCode, string AMessageFormat, int Param1) : 
			base(AErrorCode, AMessageFormat, Param1)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <c>EElTCPServerError</c> class.
		/// </summary>
		/// <param name="AErrorCode">the error code.</param>
		/// <param name="AMessageFormat">the format string of the error message.
		/// </param>
		/// <param name="Param1">the first parameter of the format.</param>
		/// <param name="Param2">the second parameter of the format.</param>
		public EElTCPServerError(int AErrorCode, string AMessageFormat, string Param1, int Param2) : 
			base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <c>EElTCPServerError</c> class.
		/// </summary>
		/// <param name="AErrorCode">the error code.</param>
		/// <param name="AMessageFormat">the format string of the error message.
		/// </param>
		/// <param name="Param1">the first parameter of the format.</param>
		/// <param name="Param2">the second parameter of the format.</param>
		public EElTCPServerError(int AErrorCode, string AMessageFormat, int Param1, string Param2) : 
			base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <c>EElTCPServerError</c> class.
		/// </summary>
		/// <param name="AErrorCode">the error code.</param>
		/// <param name="AMessageFormat">the format string of the error message.
		/// </param>
		/// <param name="Param1">the first parameter of the format.</param>
		/// <param name="Param2">the second parameter of the format.</param>
		public EElTCPServerError(int AErrorCode, string AMessageFormat, int Param1, int Param2) : 
			base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <c>EElTCPServerError</c> class.
		/// </summary>
		/// <param name="AErrorCode">the error code.</param>
		/// <param name="AMessageFormat">the format string of the error message.
		/// </param>
		/// <param name="Param1">the first parameter of the format.</param>
		/// <param name="Param2">the second parameter of the format.</param>
		public EElTCPServerError(int AErrorCode, string AMessageFormat, string Param1, string Param2) : 
			base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <c>EElTCPServerError</c> class.
		/// </summary>
		/// <param name="AErrorCode">the error code.</param>
		/// <param name="AMessageFormat">the format string of the error message.
		/// </param>
		/// <param name="Param1">the first parameter of the format.</param>
		/// <param name="Param2">the second parameter of the format.</param>
		/// <param name="Param3">the third parameter of the format.</param>
		public EElTCPServerError(int AErrorCode, string AMessageFormat, 
			string Param1, int Param2, int Param3) : 
			base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <c>EElTCPServerError</c> class.
		/// </summary>
		/// <param name="AErrorCode">the error code.</param>
		/// <param name="AMessageFormat">the format string of the error message.
		/// </param>
		/// <param name="Param1">the first parameter of the format.</param>
		/// <param name="Param2">the second parameter of the format.</param>
		/// <param name="Param3">the third parameter of the format.</param>
		public EElTCPServerError(int AErrorCode, string AMessageFormat, 
			int Param1, int Param2, int Param3) : 
			base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <c>EElTCPServerError</c> class.
		/// </summary>
		/// <param name="AErrorCode">the error code.</param>
		/// <param name="AMessageFormat">the format string of the error message.
		/// </param>
		/// <param name="Param1">the first parameter of the format.</param>
		/// <param name="Param2">the second parameter of the format.</param>
		/// <param name="Param3">the third parameter of the format.</param>
		/// <param name="Param4">the fourth parameter of the format.</param>
		public EElTCPServerError(int AErrorCode, string AMessageFormat, 
			int Param1, int Param2, int Param3, int Param4) : 
			base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <c>EElTCPServerError</c> class.
		/// </summary>
		/// <param name="AErrorCode">the error code.</param>
		/// <param name="ASupplErrorCode">the supplemental code associated
		/// with the error.</param>
		/// <param name="AMessageFormat">the format string of the error message.
		/// </param>
		/// <param name="Param1">the first parameter of the format.</param>
		public EElTCPServerError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1) : 
			base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <c>EElTCPServerError</c> class.
		/// </summary>
		/// <param name="AErrorCode">the error code.</param>
		/// <param name="ASupplErrorCode">the supplemental code associated
		/// with the error.</param>
		/// <param name="AMessageFormat">the format string of the error message.
		/// </param>
		/// <param name="Param1">the first parameter of the format.</param>
		public EElTCPServerError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1) : 
			base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <c>EElTCPServerError</c> class.
		/// </summary>
		/// <param name="AErrorCode">the error code.</param>
		/// <param name="ASupplErrorCode">the supplemental code associated
		/// with the error.</param>
		/// <param name="AMessageFormat">the format string of the error message.
		/// </param>
		/// <param name="Param1">the first parameter of the format.</param>
		/// <param name="Param2">the second parameter of the format.</param>
		public EElTCPServerError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, 
			int Param1, int Param2) : 
			base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <c>EElTCPServerError</c> class.
		/// </summary>
		/// <param name="AErrorCode">the error code.</param>
		/// <param name="ASupplErrorCode">the supplemental code associated
		/// with the error.</param>
		/// <param name="AMessageFormat">the format string of the error message.
		/// </param>
		/// <param name="Param1">the first parameter of the format.</param>
		/// <param name="Param2">the second parameter of the format.</param>
		public EElTCPServerError(int AErrorCode, int ASupplErrorCode, string AMessageFormat,
			int Param1, string Param2) : 
			base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <c>EElTCPServerError</c> class.
		/// </summary>
		/// <param name="AErrorCode">the error code.</param>
		/// <param name="ASupplErrorCode">the supplemental code associated
		/// with the error.</param>
		/// <param name="AMessageFormat">the format string of the error message.
		/// </param>
		/// <param name="Param1">the first parameter of the format.</param>
		/// <param name="Param2">the second parameter of the format.</param>
		public EElTCPServerError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, 
			string Param1, string Param2) : 
			base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}
	}
}
