/*
 * Callback delegates and enums for a WebDAV server. Most delegates pass results back through ref
 * parameters. With several handlers attached, each handler sees the value left by the one before
 * it, and the raiser reads the final value after the call. Delegates that return a value yield
 * only the last attached handler's result.
 */
namespace SBWebDAVServer
{
  /// <summary>
  /// Unique is ref, so the handler's verdict on the given URL, principal and property list reaches
  /// the raiser.
  /// </summary>
  public delegate void TSBCheckUIDUniquenessEvent(object Sender, string URL, TElWebDAVPrincipal Principal, SBVCard.TElDirInfoPropertiesList PropList, ref bool Unique);


  /// <summary>
  /// Accept, StatusCode and ReasonPhrase are all ref, so a handler can change acceptance and the
  /// status line in one call; the ConnectionId argument is what sets this apart from
  /// TSBWebDAVBeforeRequestEvent.
  /// </summary>
  public delegate void TSBSimpleWebDAVBeforeRequestEvent(object Sender, long ConnectionId, SBHTTPSServer.TElHTTPServerRequestParams Params, ref bool Accept, ref int StatusCode, ref string ReasonPhrase);


  public delegate void TSBSimpleWebDAVQueryQuotaEvent(object Sender, long ConnectionId, string Username, ref long Available, ref long Used);


  /// <summary>
  /// URL is ref as well as Allow, so a handler can replace the URL and set Allow in the same call.
  /// </summary>
  public delegate void TSBWebDAVBeforeDownloadEvent(object Sender, ref string URL, ref bool Allow);


  public delegate void TSBWebDAVBeforeRequestEvent(object Sender, SBHTTPSServer.TElHTTPServerRequestParams Params, ref bool Accept, ref int StatusCode, ref string ReasonPhrase);


  public delegate void TSBWebDAVBeforeUploadEvent(object Sender, ref string URL, ref bool Allow);


  /// <summary>
  /// Returns a TElVCalendar for the URL and the range StartRange to EndRange; the signature does
  /// not fix the DateTime Kind, so raiser and handler must agree on it.
  /// </summary>
  public delegate SBVCard.TElVCalendar TSBWebDAVCalculateFreeBusyEvent(object Sender, string URL,
    System.DateTime StartRange, System.DateTime EndRange);


  public delegate void TSBWebDAVCheckIfAddressBookEvent(object Sender, string URL, ref bool Success);


  public delegate void TSBWebDAVCheckIfCalendarEvent(object Sender, string URL, ref bool Success);


  public delegate SBVCard.TElVCalendar TSBWebDAVExpandCalendarEvent(object Sender, string URL,
    SBVCard.TElVCalendar Calendar, TElWebDAVExpand ExpandPeriod, int Index, int MaxRecurrenceInstances);

  public enum TSBWebDAVFileOpenMode : int
  {
    wdfmOpenRead,
    wdfmOpenWrite
  }


  /// <summary>
  /// List is filled in place because it is a reference type, while OwnList is ref and carries the
  /// handler's choice back to the raiser.
  /// </summary>
  public delegate void TSBWebDAVGetACLEvent(object Sender, string URL, TElWebDAVPrincipal Principal, SBLists.ArrayList List, ref bool OwnList);


  public delegate void TSBWebDAVGetACLRestrictionsEvent(object Sender, string URL, TElWebDAVPrincipal Principal, 
    SBWebDAVCommon.TElWebDAVACLRestrictions Restrictions);


  public delegate void TSBWebDAVGetPrivilegeDescriptionEvent(object Sender, short Privilege, ref string
    Description, ref string Language);


  public delegate void TSBWebDAVGetURLSetEvent(object Sender, string URL, TElWebDAVPrincipal Principal, SBStringList.TElStringList List);

  public enum TSBWebDAVIfListType : int
  {
    ltNoTagged,
    ltTagged,
    ltUnknown
  }

  public enum TSBWebDAVIfStateType : int
  {
    stLockToken,
    stEtag
  }













  public enum TSBWebDAVPropfindMode : int
  {
    pfmProp,
    pfmPropname,
    pfmAllprop
  }


  /// <summary>
  /// Available and Used are both ref 64-bit counts, so values above the 32-bit range fit without
  /// overflow.
  /// </summary>
  public delegate void TSBWebDAVQueryQuotaEvent(object Sender, ref long Available, ref long Used);


  public delegate void TSBWebDAVReadOwnerEvent(object Sender, string URL, ref TElWebDAVPrincipal Principal);


  public delegate void TSBWebDAVReadPrivilegesEvent(object Sender, string URL, TElWebDAVPrincipal Principal, ref int Privileges);


  public delegate void TSBWebDAVReadSupportedPrivilegesEvent(object Sender, string URL, TElWebDAVPrincipal Principal, ref int Privileges);


  /// <summary>
  /// Data is a shared MemoryStream, so a handler that reads it moves Position, and any later reader
  /// sees the moved Position.
  /// </summary>
  public delegate void TSBWebDAVRequestEvent(object Sender, SBHTTPSServer.TElHTTPServerRequestParams Params, System.IO.MemoryStream Data);


  public delegate void TSBWebDAVResponseEvent(object Sender, SBHTTPSServer.TElHTTPServerResponseParams Params, System.IO.MemoryStream Data);


  /// <summary>
  /// Error and StatusCode are ref, letting a handler report an ACL error code and a status code
  /// together.
  /// </summary>
  public delegate void TSBWebDAVSetACLEvent(object Sender, string URL, TElWebDAVPrincipal Principal, 
    SBLists.ArrayList List, ref SBWebDAVCommon.TSBWebDAVACLError Error, ref int StatusCode);


  public delegate void TSBWebDAVSetAsAddressBookEvent(object Sender, string URL, TElWebDAVPrincipal Principal, ref bool Success);


  public delegate void TSBWebDAVSetAsCalendarEvent(object Sender, string URL, TElWebDAVPrincipal Principal, ref bool Success);


  public delegate void TSBWebDAVStatusCodeEvent(object Sender, ref int StatusCode, SBHTTPSServer.TElHTTPServerRequestParams ReqParams, 
    SBHTTPSServer.TElHTTPServerResponseParams RespParams);

  public delegate void TSBWebDAVTransferFinishedEvent(object Sender);
}
