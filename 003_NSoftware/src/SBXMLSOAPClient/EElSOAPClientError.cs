using System;

namespace SBXMLSOAPClient
{
	/// <summary>
	/// Errors of the SOAP client, a kind of SOAP error.
	/// </summary>
	public class EElSOAPClientError : SBXMLSOAPCore.EElXMLSOAPError
	{
		public EElSOAPClientError(string AMessage) : base(AMessage) { }
		public EElSOAPClientError(int AErrorCode, string AMessage) : base(AErrorCode, AMessage) { }
		public EElSOAPClientError(int AErrorCode, string AMessage, Exception InnerException) : base(AErrorCode, AMessage, InnerException) { }
	}
}
