/*
 * Event delegates for WebSocket messages, text and binary data pieces, close notices and pongs.
 */
namespace SBWebSocketCommon
{


  public delegate void TSBWSBeforeMsgSendEvent(object Sender, TElWebSocketMessage Msg);


  /// <summary>
  /// Last marks whether this buffer is the final piece of the data.
  /// </summary>
  public delegate void TSBWSBinaryDataEvent(object Sender, byte[] Buffer, bool Last);


  public delegate void TSBWSCloseConnectionEvent(object Sender, bool Remote, int CloseDescription);


  public delegate void TSBWSMsgReceivedEvent(object Sender, TElWebSocketMessage Msg);


  public delegate void TSBWSPongEvent(object Sender);


  public delegate void TSBWSTextDataEvent(object Sender, string Text, bool Last);
}
