/*
 * POP3 client vocabulary: automatic CAPA modes, log direction, session states and per-message
 * event types.
 */
namespace SBPOP3Client
{
    using System;

    public enum TSBPOP3AutoCAPAMode { capaNone, capaOnConnect, capaOnLogin, capaBoth }
    public enum TSBPOP3LogDirection { popSent, popReceived }
    public delegate void TSBPOP3LogEvent(object Sender, TSBPOP3LogDirection Direction, string Info);
    public delegate void TSBPOP3MessageIdEvent(object Sender, int Index, string ID);
    /// <summary>
    /// Index pairs with a 64-bit Size, matching what TSBPOP3MessageSizeEvent passes, so sizes above
    /// 2 GB fit.
    /// </summary>
    public struct TSBPOP3MessageSize { public int Index; public long Size; }
    public delegate void TSBPOP3MessageSizeEvent(object Sender, int Index, long Size);
    public enum TSBPOP3State { popAuthorization, popTransaction, popUpdate }
    public delegate void TSBPOP3TextLineEvent(object Sender, string Info);
}
