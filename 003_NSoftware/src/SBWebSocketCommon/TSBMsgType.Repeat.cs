namespace SBWebSocketCommon
{
  public enum TSBMsgType
  {
    wmtNone,
    wmtBinary,
    wmtText
  }
}
