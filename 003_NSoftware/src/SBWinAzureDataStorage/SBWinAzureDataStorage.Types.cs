/*
 * A delegate that is passed the HTTPS client before a request is signed, plus enums for access
 * level and access condition.
 */
namespace SBWinAzureDataStorage
{
  public delegate void TSBWinAzureBeforeRequestSigningEvent(object Sender, SBHTTPSClient.TElHTTPSClient HttpClient);

  public enum TSBWinAzureContainerAccessLevel : int
  {
    calUnknown,
    calPrivate,
    calContainer,
    calBlob,
    calTrue
  }

  /// <summary>
  /// msoaNone is 0, so an unset condition field defaults to msoaNone.
  /// </summary>
  public enum TSBWinAzureObjectAccessCondition : int
  {
    msoaNone,
    msoaIfModifiedSince,
    msoaIfUnmodifiedSince,
    msoaIfMatch,
    msoaIfNoneMatch,
    msoaIfSequenceNumberIsLessThanOrEqual,
    msoaIfSequenceNumberIsLess,
    msoaIfSequenceNumberIsEqual
  }
}
