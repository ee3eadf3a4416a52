/*
 * Error codes and message texts for signing attribute certificates, with codes numbered on from a
 * shared base value.
 */
namespace SBAttrCertEx {
public class  __Global {

public const int ERROR_FACILITY_ATTRCERT_EX = 37632;

/// <summary>
/// Each code is the facility base plus 1 to 3, for example 37632 + 1 = 37633.
/// </summary>
public const int SB_ATTRCER_ERROR_NO_SIGN_CERT = ERROR_FACILITY_ATTRCERT_EX + 1;
public const int SB_ATTRCER_ERROR_NO_PRIVATE_KEY = ERROR_FACILITY_ATTRCERT_EX + 2;
public const int SB_ATTRCER_ERROR_UNSUPPORTED_CERT_TYPE = ERROR_FACILITY_ATTRCERT_EX + 3;

#region region_strings
internal const string SNoSigningCert = "No signing certificate specified";
internal const string SNoPrivateKey = "Signing certificate does not contain private key";
internal const string SUnsupportedCertType = "Unsupported signing certificate type (Public Key Algorithm is %d)";
#endregion

} // class __Global

public class  Unit : __Global {

} // class Unit
} // namespace SBAttrCertEx
