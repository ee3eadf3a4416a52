using System;

namespace SBSocketClient
{
	/// <summary>
	/// Each constructor passes its arguments to the matching ESecureBlackboxError constructor
	/// unchanged.
	/// </summary>
	public class EElSocketClientError : SBBaseClasses.ESecureBlackboxError
	{
		public EElSocketClientError(string AMessage) : base( AMessage)
		{
		}

		public EElSocketClientError(int AErrorCode, string AMessage) : base( AErrorCode, AMessage)
		{
		}

		public EElSocketClientError(int AErrorCode, int ASupplErrorCode, string AMessage) : base( AErrorCode, ASupplErrorCode, AMessage)
		{
		}

		public EElSocketClientError(int AErrorCode, string AMessage, System.Exception InnerException) : base( AErrorCode, AMessage, InnerException)
		{
		}

		public EElSocketClientError(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage) : base( AErrorCode, AMessage, AInsertErrorCodeToMessage)
		{
		}

		public EElSocketClientError(int AErrorCode, string AMessageFormat, string Param1) : base( AErrorCode, AMessageFormat, Param1)
		{
		}

		public EElSocketClientError(int AErrorCode, string AMessageFormat, int Param1) : base( AErrorCode, AMessageFormat, Param1)
		{
		}

		public EElSocketClientError(int AErrorCode, string AMessageFormat, string Param1, int Param2) : base( AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElSocketClientError(int AErrorCode, string AMessageFormat, int Param1, string Param2) : base( AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElSocketClientError(int AErrorCode, string AMessageFormat, int Param1, int Param2) : base( AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElSocketClientError(int AErrorCode, string AMessageFormat, string Param1, string Param2) : base( AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElSocketClientError(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3) : base( AErrorCode, AMessageFormat, Param1, Param2, Param3)
		{
		}

		public EElSocketClientError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3) : base( AErrorCode, AMessageFormat, Param1, Param2, Param3)
		{
		}

		public EElSocketClientError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4) : base( AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4)
		{
		}

		public EElSocketClientError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1) : base( AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
		{
		}

		public EElSocketClientError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1) : base( AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
		{
		}

		public EElSocketClientError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2) : base( AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElSocketClientError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2) : base( AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElSocketClientError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2) : base( AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}
	}
}
