using System;
using System.Security.Cryptography;

using SBBaseClasses;

namespace SBDomainKeys
{
	/// <summary>
	/// EElDomainKeysError is an exception indicating a DomainKeys error.
	/// </summary>
	
	public class EElDomainKeysError : ESecureBlackboxError
	{
		
		/// <summary>
		/// Initializes an instance of the <c>EElDomainKeysError</c> class.
		/// </summary>
		/// <param name="AMessage"><c>AMessage</c> argument.</param>
		public EElDomainKeysError(string AMessage) : base(AMessage)
		{
		}
		
		
		/// <summary>
		/// Initializes an instance of the <c>EElDomainKeysError</c> class.
		/// </summary>
		/// <param name="AErrorCode"><c>AErrorCode</c> argument.</param>
		/// <param name="AMessage"><c>AMessage</c> argument.</param>
		public EElDomainKeysError(int AErrorCode, string AMessage) : base(AErrorCode, AMessage)
		{
		}

		/// <summary>
		/// Initializes an instance of the <c>EElDomainKeysError</c> class.
		/// </summary>
		/// <param name="AErrorCode"><c>AErrorCode</c> argument.</param>
		/// <param name="ASupplErrorCode"><c>ASupplErrorCode</c> argument.</param>
		/// <param name="AMessage"><c>AMessage</c> argument.</param>
		public EElDomainKeysError(int AErrorCode, int ASupplErrorCode, string AMessage) : 
			base(AErrorCode, ASupplErrorCode, AMessage)
		{
		}

		/// <summary>
		/// Initializes an instance of the <c>EElDomainKeysError</c> class.
		/// </summary>
		/// <param name="AErrorCode"><c>AErrorCode</c> argument.</param>
		/// <param name="AMessage"><c>AMessage</c> argument.</param>
		/// <param name="InnerException"><c>InnerException</c> argument.</param>
		public EElDomainKeysError(int AErrorCode, string AMessage, Exception InnerException): 
			base(AErrorCode, AMessage, InnerException)
		{
		}
		
		/// <summary>
		/// Initializes an instance of the <c>EElDomainKeysError</c> class.
		/// </summary>
		/// <param name="AErrorCode"><c>AErrorCode</c> argument.</param>
		/// <param name="AMessage"><c>AMessage</c> argument.</param>
		/// <param name="AInsertErrorCodeToMessage">If set to <c>true</c>, the exception message contains error code value.</param>
		public EElDomainKeysError(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage) : 
			base(AErrorCode, AMessage, AInsertErrorCodeToMessage)
		{
		}


		/// <summary>
		/// Initializes an instance of the <c>EElDomainKeysError</c> class.
		/// </summary>
		/// <param name="AErrorCode"><c>AErrorCode</c> argument.</param>
		/// <param name="AMessageFormat"><c>AMessageFormat</c> argument.</param>
		/// <param name="Param1">Parameter to AMessageFormat.</param>
		public EElDomainKeysError(int AErrorCode, string AMessageFormat, string Param1) :
			base(AErrorCode, AMessageFormat, Param1)
		{
		}

		
		/// <summary>
		/// Initializes an instance of the <c>EElDomainKeysError</c> class.
		/// </summary>
		/// <param name="AErrorCode"><c>AErrorCode</c> argument.</param>
		/// <param name="AMessageFormat"><c>AMessageFormat</c> argument.</param>
		/// <param name="Param1">Parameter to AMessageFormat.</param>
		public EElDomainKeysError(int AErrorCode, string AMessageFormat, int Param1) :
			base(AErrorCode, AMessageFormat, Param1)
		{
		}


		/// <summary>
		/// Initializes an instance of the <c>EElDomainKeysError</c> class.
		/// </summary>
		/// <param name="AErrorCode"><c>AErrorCode</c> argument.</param>
		/// <param name="AMessageFormat"><c>AMessageFormat</c> argument.</param>
		/// <param name="Param1">Parameter to AMessageFormat.</param>
		/// <param name="Param2">Parameter to AMessageFormat.</param>
		public EElDomainKeysError(int AErrorCode, string AMessageFormat, string Param1, int Param2) :
			base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}
		

		/// <summary>
		/// Initializes an instance of the <c>EElDomainKeysError</c> class.
		/// </summary>
		/// <param name="AErrorCode"><c>AErrorCode</c> argument.</param>
		/// <param name="AMessageFormat"><c>AMessageFormat</c> argument.</param>
		/// <param name="Param1">Parameter to AMessageFormat.</param>
		/// <param name="Param2">Parameter to AMessageFormat.</param>
		public EElDomainKeysError(int AErrorCode, string AMessageFormat, int Param1, string Param2) :
			base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}
		
		
		/// <summary>
		/// Initializes an instance of the <c>EElDomainKeysError</c> class.
		/// </summary>
		/// <param name="AErrorCode"><c>AErrorCode</c> argument.</param>
		/// <param name="AMessageFormat"><c>AMessageFormat</c> argument.</param>
		/// <param name="Param1">Parameter to AMessageFormat.</param>
		/// <param name="Param2">Parameter to AMessageFormat.</param>
		public EElDomainKeysError(int AErrorCode, string AMessageFormat, int Param1, int Param2) :
			base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		/// <summary>
		/// Initializes an instance of the <c>EElDomainKeysError</c> class.
		/// </summary>
		/// <param name="AErrorCode"><c>AErrorCode</c> argument.</param>
		/// <param name="AMessageFormat"><c>AMessageFormat</c> argument.</param>
		/// <param name="Param1">Parameter to AMessageFormat.</param>
		/// <param name="Param2">Parameter to AMessageFormat.</param>
		public EElDomainKeysError(int AErrorCode, string AMessageFormat, string Param1, string Param2) :
			base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		/// <summary>
		/// Initializes an instance of the <c>EElDomainKeysError</c> class.
		/// </summary>
		/// <param name="AErrorCode"><c>AErrorCode</c> argument.</param>
		/// <param name="AMessageFormat"><c>AMessageFormat</c> argument.</param>
		/// <param name="Param1">Parameter to AMessageFormat.</param>
		/// <param name="Param2">Parameter to AMessageFormat.</param>
		/// <param name="Param3">Parameter to AMessageFormat.</param>
		public EElDomainKeysError(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3) :
			base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
		{
		}

		/// <summary>
		/// Initializes an instance of the <c>EElDomainKeysError</c> class.
		/// </summary>
		/// <param name="AErrorCode"><c>AErrorCode</c> argument.</param>
		/// <param name="AMessageFormat"><c>AMessageFormat</c> argument.</param>
		/// <param name="Param1">Parameter to AMessageFormat.</param>
		/// <param name="Param2">Parameter to AMessageFormat.</param>
		/// <param name="Param3">Parameter to AMessageFormat.</param>
		public EElDomainKeysError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3) :
			base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
		{
		}

		/// <summary>
		/// Initializes an instance of the <c>EElDomainKeysError</c> class.
		/// </summary>
		/// <param name="AErrorCode"><c>AErrorCode</c> argument.</param>
		/// <param name="AMessageFormat"><c>AMessageFormat</c> argument.</param>
		/// <param name="Param1">Parameter to AMessageFormat.</param>
		/// <param name="Param2">Parameter to AMessageFormat.</param>
		/// <param name="Param3">Parameter to AMessageFormat.</param>
		/// <param name="Param4">Parameter to AMessageFormat.</param>
		public EElDomainKeysError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4) :
			base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4)
		{
		}

		/// <summary>
		/// Initializes an instance of the <c>EElDomainKeysError</c> class.
		/// </summary>
		/// <param name="AErrorCode"><c>AErrorCode</c> argument.</param>
		/// <param name="ASupplErrorCode"><c>ASupplErrorCode</c> argument.</param>
		/// <param name="AMessageFormat"><c>AMessageFormat</c> argument.</param>
		/// <param name="Param1">Parameter to AMessageFormat.</param>
		public EElDomainKeysError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1) :
			base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
		{
		}

		/// <summary>
		/// Initializes an instance of the <c>EElDomainKeysError</c> class.
		/// </summary>
		/// <param name="AErrorCode"><c>AErrorCode</c> argument.</param>
		/// <param name="ASupplErrorCode"><c>ASupplErrorCode</c> argument.</param>
		/// <param name="AMessageFormat"><c>AMessageFormat</c> argument.</param>
		/// <param name="Param1">Parameter to AMessageFormat.</param>
		public EElDomainKeysError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1) :
			base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
		{
		}


		/// <summary>
		/// Initializes an instance of the <c>EElDomainKeysError</c> class.
		/// </summary>
		/// <param name="AErrorCode"><c>AErrorCode</c> argument.</param>
		/// <param name="ASupplErrorCode"><c>ASupplErrorCode</c> argument.</param>
		/// <param name="AMessageFormat"><c>AMessageFormat</c> argument.</param>
		/// <param name="Param1">Parameter to AMessageFormat.</param>
		/// <param name="Param2">Parameter to AMessageFormat.</param>
		public EElDomainKeysError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2) :
			base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}
		

		/// <summary>
		/// Initializes an instance of the <c>EElDomainKeysError</c> class.
		/// </summary>
		/// <param name="AErrorCode"><c>AErrorCode</c> argument.</param>
		/// <param name="ASupplErrorCode"><c>ASupplErrorCode</c> argument.</param>
		/// <param name="AMessageFormat"><c>AMessageFormat</c> argument.</param>
		/// <param name="Param1">Parameter to AMessageFormat.</param>
		/// <param name="Param2">Parameter to AMessageFormat.</param>
		public EElDomainKeysError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2) :
			base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		/// <summary>
		/// Initializes an instance of the <c>EElDomainKeysError</c> class.
		/// </summary>
		/// <param name="AErrorCode"><c>AErrorCode</c> argument.</param>
		/// <param name="ASupplErrorCode"><c>ASupplErrorCode</c> argument.</param>
		/// <param name="AMessageFormat"><c>AMessageFormat</c> argument.</param>
		/// <param name="Param1">Parameter to AMessageFormat.</param>
		/// <param name="Param2">Parameter to AMessageFormat.</param>
		public EElDomainKeysError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2) :
			base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}
	}
}
