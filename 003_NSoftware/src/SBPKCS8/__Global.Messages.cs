/*
 * Message strings used by RaisePKCS8Error in the other part of this partial __Global class.
 */
namespace SBPKCS8
{
	public partial class __Global
	{
		internal const string sUnknown = @"Unknown error";
		internal const string sPKCS8Error = @"PKCS8 error #%d";
		internal const string sInvalidParameter = "Invalid internal parameters";
	}
}
