/*
 * Enums shared by WebDAV code: principal kinds, ACL error codes, request depth, filter test and
 * match options, and lock scope.
 */
namespace SBWebDAVCommon
{
  public enum TSBPrincipalType : int
  {
    wptNone,
    wptAll,
    wptAuthenticated,
    wptUnauthenticated,
    wptSelf,
    wptHref,
    wptProperty,
    wptPropertyOwner,
    wptPropertyGroup
  }

  /// <summary>
  /// Values run from 0 to 12 by position; waeMissingRequiredPrincipal is set to 10, which is also
  /// its implicit value.
  /// </summary>
  public enum TSBWebDAVACLError : int
  {
    waeNone,
    waeNoACEConflict,
    waeNoProtectedACEConflict,
    waeNoInheritedACEConflict,
    waeLimitedNumberOfACEs,
    waeDenyBeforeGrant,
    waeGrantOnly,
    waeNoInvert,
    waeNoAbstract,
    waeNoSupportedPrivilege,
    waeMissingRequiredPrincipal = 10,
    waeRecognizedPrincipal,
    wasAllowedPrincipal
  }

  /// <summary>
  /// wddZero is 0, so an unset depth field defaults to wddZero.
  /// </summary>
  public enum TSBWebDAVDepth : int
  {
    wddZero,
    wddOne,
    wddInfinity
  }

  public enum TSBWebDAVFilterTest : int
  {
    wdftAnyOf,
    wdftAllOf
  }

  public enum TSBWebDAVFilterTextMatchCollation : int
  {
    wdfcAscii,
    wdfcUnicode,
    wdfcOctet
  }

  public enum TSBWebDAVFilterTextMatchType : int
  {
    wdfmEquals,
    wdfmContains,
    wdfmStartsWith,
    wdfmEndsWith
  }

  public enum TSBWebDAVLockScope : int
  {
    wlsExclusive,
    wlsShared
  }
}
