/*
 * Holds an internal error message constant for the WebSocket server namespace.
 */
namespace SBWebSocketServer
{
  public static class __Global
  {
    internal const string SWrongControl = "Wrong control type. Must be an instance of TElSSLServer.";
  }
}
