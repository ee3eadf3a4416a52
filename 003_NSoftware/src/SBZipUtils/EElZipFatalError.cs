using System;


namespace SBZipUtils
{
	/// <summary>
	/// ZalreNo Zip packet exception.
	/// </summary>
    /// 
	internal class EElZipFatalError : EElZipError
	{
		// Initializes a new instance of EElZipFatalError class with a specified error message. 
		public EElZipFatalError(String AMessage)
		    : base(AMessage)
        {
        }

		/// <summary>
		/// Initializes a new instance of EElZipFatalError class with a specified error code and error message. 
		/// </summary>
		/// <param name="AErrorCode">The code of the error that occured.</param>
		/// <param name="AMessage">The formatted message describing the error.</param>
		public EElZipFatalError(int AErrorCode, String AMessage)
			: base(AErrorCode, AMessage)
		{
		}

		/// <summary>
		/// Initializes a new instance of EElZipFatalError with error code and error message and suppl error code.
		/// </summary>
		/// <param name="AErrorCode">The error code.</param>
		/// <param name="ASupplErrorCode">The suppl error code.</param>
		/// <param name="AMessage">The message text</param>
		public EElZipFatalError(int AErrorCode, int ASupplErrorCode, String AMessage) : 
			base(AErrorCode, ASupplErrorCode, AMessage)
		{
		}
		/// <summary>
		/// Initializes a new instance of the EElZipFatalError class with a specified error code, error message and a reference to the inner exception which is a cause of this exception. 
		/// </summary>
		/// <param name="AErrorCode">The code of the error that occured.</param>
		/// <param name="AMessage">The formatted message describing the error.</param>
		/// <param name="InnerException">The inner exception reference.</param>
		public EElZipFatalError(int AErrorCode, string AMessage, Exception InnerException) : 
			base(AErrorCode, AMessage, InnerException)
		{
		}

        /// <summary>
        /// Initializes a new instance of the EElZipFatalError class with a specified error code and error message. 
        /// </summary>
        /// <param name="AErrorCode">The code of the error that occured.</param>
        /// <param name="AMessage">The result error message.</param>
        /// <param name="AInsertErrorCodeToMessage">Indicates whether to add error code to the message.</param>
        public EElZipFatalError(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage) : base(AErrorCode, AMessage, AInsertErrorCodeToMessage)
        {
        }

		// Initializes a new instance of EElZipFatalError class with a error code and a specified formatted error message. 
		public EElZipFatalError(int AErrorCode, String AMessageFormat, String Param1)
			: base(AErrorCode, AMessageFormat, Param1)
        {
        }

		/// <summary>
		/// Initializes a new instance of the EElZipFatalError class with a specified error code and error message. 
		/// </summary>
		/// <param name="AErrorCode">The code of the error that occured.</param>
		/// <param name="AMessageFormat">The format of the error message.</param>
		/// <param name="Param1">The first parameter.</param>		
		public EElZipFatalError(int AErrorCode, String AMessageFormat, int Param1)
			: base(AErrorCode, AMessageFormat, Param1)
		{
		}

		/// <summary>
		/// Initializes a new instance of the EElZipFatalError class with a specified error code and error message. 
		/// </summary>
		/// <param name="AErrorCode">The code of the error that occured.</param>
		/// <param name="AMessageFormat">The format of the error message.</param>
		/// <param name="Param1">The first parameter.</param>		
		/// <param name="Param2">The second parameter.</param>		
		public EElZipFatalError(int AErrorCode, String AMessageFormat, String Param1, String Param2)
			: base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		/// <summary>
		/// Initializes a new instance of the EElZipFatalError class with a specified error code and error message. 
		/// </summary>
		/// <param name="AErrorCode">The code of the error that occured.</param>
		/// <param name="AMessageFormat">The format of the error message.</param>
		/// <param name="Param1">The first parameter.</param>		
		/// <param name="Param2">The second parameter.</param>		
		public EElZipFatalError(int AErrorCode, String AMessageFormat, String Param1, int Param2)
			: base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		/// <summary>
		/// Initializes a new instance of the EElZipFatalError class with a specified error code and error message. 
		/// </summary>
		/// <param name="AErrorCode">The code of the error that occured.</param>
		/// <param name="AMessageFormat">The format of the error message.</param>
		/// <param name="Param1">The first parameter.</param>		
		/// <param name="Param2">The second parameter.</param>		
		public EElZipFatalError(int AErrorCode, String AMessageFormat, int Param1, String Param2)
			: base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		/// <summary>
		/// Initializes a new instance of the EElZipFatalError class with a specified error code and error message. 
		/// </summary>
		/// <param name="AErrorCode">The code of the error that occured.</param>
		/// <param name="AMessageFormat">The format of the error message.</param>
		/// <param name="Param1">The first parameter.</param>		
		/// <param name="Param2">The second parameter.</param>		
		public EElZipFatalError(int AErrorCode, String AMessageFormat, int Param1, int Param2)
			: base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		/// <summary>
		/// Initializes a new instance of the EElZipFatalError class with a specified error code and error message. 
		/// </summary>
		/// <param name="AErrorCode">The code of the error that occured.</param>
		/// <param name="AMessageFormat">The format of the error message.</param>
		/// <param name="Param1">The first parameter.</param>		
		/// <param name="Param2">The second parameter.</param>		
		/// <param name="Param3">The third parameter.</param>		
		public EElZipFatalError(int AErrorCode, String AMessageFormat, String Param1, int Param2, int Param3)
			: base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
		{
		}

		/// <summary>
		/// Initializes a new instance of the EElZipFatalError class with a specified error code and error message. 
		/// </summary>
		/// <param name="AErrorCode">The code of the error that occured.</param>
		/// <param name="AMessageFormat">The format of the error message.</param>
		/// <param name="Param1">The first parameter.</param>		
		/// <param name="Param2">The second parameter.</param>		
		/// <param name="Param3">The third parameter.</param>		
		public EElZipFatalError(int AErrorCode, String AMessageFormat, int Param1, int Param2, int Param3)
			: base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
		{
		}

		/// <summary>
		/// Initializes a new instance of the EElZipFatalError class with a specified error code and error message. 
		/// </summary>
		/// <param name="AErrorCode">The code of the error that occured.</param>
		/// <param name="AMessageFormat">The format of the error message.</param>
		/// <param name="Param1">The first parameter.</param>		
		/// <param name="Param2">The second parameter.</param>
		/// <param name="Param3">The third parameter.</param>
		/// <param name="Param4">The fourth parameter.</param>
		public EElZipFatalError(int AErrorCode, String AMessageFormat, int Param1, int Param2, int Param3, int Param4)
			: base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4)
		{
		}

		/// <summary>
		/// Initializes a new instance of the EElZipFatalError class with a specified error code and error message. 
		/// </summary>
		/// <param name="AErrorCode">The code of the error that occured.</param>
		/// <param name="ASupplErrorCode">The suppl error code.</param>
		/// <param name="AMessageFormat">The format of the error message.</param>
		/// <param name="Param1">The first parameter.</param>		
		public EElZipFatalError(int AErrorCode, int ASupplErrorCode, String AMessageFormat, String Param1)
			: base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
		{
		}

		/// <summary>
		/// Initializes a new instance of the EElZipFatalError class with a specified error code and error message. 
		/// </summary>
		/// <param name="AErrorCode">The code of the error that occured.</param>
		/// <param name="ASupplErrorCode">The suppl error code.</param>
		/// <param name="AMessageFormat">The format of the error message.</param>
		/// <param name="Param1">The first parameter.</param>		
		public EElZipFatalError(int AErrorCode, int ASupplErrorCode, String AMessageFormat, int Param1)
			: base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
		{
		}

		/// <summary>
		/// Initializes a new instance of the EElZipFatalError class with a specified error code and error message. 
		/// </summary>
		/// <param name="AErrorCode">The code of the error that occured.</param>
		/// <param name="ASupplErrorCode">The suppl error code.</param>
		/// <param name="AMessageFormat">The format of the error message.</param>
		/// <param name="Param1">The first parameter.</param>		
		/// <param name="Param2">The second parameter.</param>		
		public EElZipFatalError(int AErrorCode, int ASupplErrorCode, String AMessageFormat, int Param1, int Param2)
			: base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		/// <summary>
		/// Initializes a new instance of the EElZipFatalError class with a specified error code and error message. 
		/// </summary>
		/// <param name="AErrorCode">The code of the error that occured.</param>
		/// <param name="ASupplErrorCode">The suppl error code.</param>
		/// <param name="AMessageFormat">The format of the error message.</param>
		/// <param name="Param1">The first parameter.</param>		
		/// <param name="Param2">The second parameter.</param>		
		public EElZipFatalError(int AErrorCode, int ASupplErrorCode, String AMessageFormat, int Param1, String Param2)
			: base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		/// <summary>
		/// Initializes a new instance of the EElZipFatalError class with a specified error code and error message. 
		/// </summary>
		/// <param name="AErrorCode">The code of the error that occured.</param>
		/// <param name="ASupplErrorCode">The suppl error code.</param>
		/// <param name="AMessageFormat">The format of the error message.</param>
		/// <param name="Param1">The first parameter.</param>		
		/// <param name="Param2">The second parameter.</param>		
		public EElZipFatalError(int AErrorCode, int ASupplErrorCode, String AMessageFormat, String Param1, String Param2)
			: base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}
	}
}
