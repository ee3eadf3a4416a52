/*
 * Packet reader states and callbacks for packet reporting and raw byte input and output.
 */
namespace SBPGPEntities
{
    using System;
    using System.IO;

    public enum TSBPGPLoadState { lsHeader, lsOldPacketLen, lsNewPacketLen, lsChunk, lsUndefSizeChunk, lsLastChunk, lsFinished }

    public delegate void TSBPGPPacketEvent(object Sender, byte PacketType, ref TElPGPEntity Entity, ref bool Stop);
    public delegate void TSBPGPPacketProcessedEvent(object Sender, TElPGPEntity Packet, ref bool Continue);
    /// <summary>
    /// The handler fills Buffer with at most MaxSize bytes, reports the count in Written and sets
    /// Last when no more data follows.
    /// </summary>
    public delegate void TSBPGPReadEvent(object Sender, object UserData, ref byte[] Buffer, int MaxSize, ref int Written, ref bool Last);
    public delegate void TSBPGPTemporaryStreamEvent(object Sender, ref System.IO.Stream Stream, ref bool FreeOnFinish);
    public delegate void TSBPGPWriteEvent(object Sender, object UserData, byte[] Buffer, int Index, int Size);
}
