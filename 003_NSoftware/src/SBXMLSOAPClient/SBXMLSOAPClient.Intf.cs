/*
 * Declares the SOAP client's response shapes, with None as 0 and the default.
 */
namespace SBXMLSOAPClient
{
using SBConverter;
using SBXMLDefs;
using SBUtils;
using System.IO;
using SBHTTPConnector;
using SBHTTPSClient;
using SBTimeValue;
using SBStrUtils;
using SBMD;
using SBConstants;
#pragma warning disable CpNonPortableTypes
public enum TSBXMLSOAPResponseType : int
{
	None,
	Stream,
	XMLDocument,
	SOAPMessage
}
#pragma warning restore
}
