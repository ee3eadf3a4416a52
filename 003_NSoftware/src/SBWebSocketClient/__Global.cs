/*
 * Holds internal message strings as compile-time constants, which the compiler copies into each
 * place that uses them.
 */
namespace SBWebSocketClient
{
  public static class __Global
  {
    internal const string SWrongControl = "Wrong control type. Must be an instance of TElSSLClient.";
    internal const string SOptionNotFound = "Server requested unsupported protocol or extension";
  }
}
