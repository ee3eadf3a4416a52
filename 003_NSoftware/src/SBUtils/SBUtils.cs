/*
 * Declares an I/O interface, parser states, connection and data event delegates, license kinds and
 * a working-state struct. None of these declarations contains logic.
 */
namespace SBUtils
{
  public interface IOuterLayer
  {
    int Ack(byte[] Buf);

    byte[] Exchange(byte[] Buf);
  }

  /// <summary>
  /// Members take the values 0 to 7 in declaration order, with psDayOfWeek first and psZone last.
  /// </summary>
  public enum TElDateTimeParserState : int
  {
    psDayOfWeek,
    psDay,
    psMonth,
    psYear,
    psHour,
    psMinute,
    psSecond,
    psZone
  }

  public delegate bool TElMessageLoopEvent();

  public delegate void TSBCloseConnectionEvent(object Sender, TSBCloseReason CloseReason);

  /// <summary>
  /// crError is 0, so a default-initialized reason reads as crError.
  /// </summary>
  public enum TSBCloseReason : int
  {
    crError,
    crClose
  }

  public delegate void TSBDataEvent(object Sender, byte[] Buffer);


  /// <summary>
  /// Passing an offset and a count with the array lets a raiser hand over part of a larger buffer
  /// without copying it.
  /// </summary>
  public delegate void TSBDataExEvent(object Sender, byte[] Buffer, int StartIndex, int Count);

  /// <summary>
  /// Copies of this struct share the Buffer array but not Size, BufSize or the eight 64-bit words A
  /// to H. A copy and its source therefore diverge once either one updates a scalar field, yet both
  /// see writes made to Buffer.
  /// </summary>
  internal struct TSBEatingContext
  {
    internal long Size;
    internal byte[] Buffer;
    internal uint BufSize;
    internal ulong A;
    internal ulong B;
    internal ulong C;
    internal ulong D;
    internal ulong E;
    internal ulong F;
    internal ulong G;
    internal ulong H;
  }

  public delegate void TSBErrorEvent(object Sender, int ErrorCode, bool Fatal, bool Remote);

  /// <summary>
  /// Values are contiguous from ltPKI = 0 to ltSAML = 35; the explicit numbers from ltSFTP = 5
  /// onward match what implicit numbering would give.
  /// </summary>
  public enum TSBLicenseType : int
  {
    ltPKI,
    ltSSLC,
    ltSSLS,
    ltSSHC,
    ltSSHS,
    ltSFTP = 5,
    ltPGP = 6,
    ltMIME = 7,
    ltTrial = 8,
    ltSFTPS = 9,
    ltPDF = 10,
    ltXML = 11,
    ltFTPSC = 12,
    ltHTTPC = 13,
    ltBizTalk = 14,
    ltMSSQL = 15,
    ltWWF = 16,
    ltTransports = 17,
    ltDataSecurity = 18,
    ltBusinessServersOnly = 19,
    ltZIP = 20,
    ltEDI = 21,
    ltOffice = 22,
    ltEmpty = 23,
    ltDummy1 = 24,
    ltDummy2 = 25,
    ltCloud = 26,
    ltXMPP = 27,
    ltFTPSS = 28,
    ltHTTPS = 29,
    ltWebDAVCli = 30,
    ltDC = 31,
    ltMail = 32,
    ltWebDAVSrv = 33,
    ltLDAP = 34,
    ltSAML = 35
  }

  public delegate void TSBOpenConnectionEvent(object Sender);


  /// <summary>
  /// Written is out, so every handler must assign it before returning; Buffer is ref, so a handler
  /// may replace the array as well as fill it.
  /// </summary>
  public delegate void TSBReceiveEvent(object Sender, ref byte[] Buffer, int MaxSize, out int Written);


  public delegate void TSBReceivedTextDataEvent(object Sender, byte[] TextLine);


  public delegate void TSBRegisterObjectNotifyFunc(int Action, object Obj);

  public delegate void TSBSendEvent(object Sender, byte[] Buffer);


  public delegate void TSBSendExEvent(object Sender, byte[] Buffer, int StartIndex, int Count);


  public delegate void TSBSentTextDataEvent(object Sender, byte[] TextLine);
}
