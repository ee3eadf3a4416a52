/*
 * Declares events and enums for reading, writing and describing protected objects and proxy
 * streams.
 */
using System;
using SBMemoryStream;
using SBMessages;
using System.IO;

namespace SBDataStorageUtils
{
		/// <summary>
		/// The handler copies up to MaxSize bytes into Buffer starting at StartIndex, reports the
		/// count in Read and sets Last on the final block.
		/// </summary>
		public delegate void TSBProtectedObjectBlockReadEvent(object Sender, long Offset, byte[] Buffer, int StartIndex, int MaxSize, ref int Read, ref bool Last);
	public delegate void TSBProtectedObjectBodyBlockEvent(object Sender, byte[] Buffer, int StartIndex, int Size);

	public enum TSBProtectedObjectMetadataLocation
	{
		/// <summary>
		/// Values are set explicitly from 0 to 6, with omlUnknown last.
		/// </summary>
		omlUnprotectedObject		= 0,
		omlNoMetadata			= 1,
		omlExternal			= 2,
		omlExternalObject		= 3,

		omlBeginning		= 4,
		omlEnd					= 5,
		omlUnknown				= 6,

	}

	public delegate void TSBProtectedObjectMetadataNeededEvent(object Sender, ref byte[] Metadata);

	public delegate void TSBProtectedObjectMetadataObjectNameReceivedEvent(object Sender, string ObjName);
	public delegate void TSBProtectedObjectMetadataReceivedEvent(object Sender, byte[] Metadata);

	public delegate void TSBProtectedObjectOutputStreamNeededEvent(object Sender, ref Stream Stream);

	public delegate void TSBProtectedObjectReadEvent(object Sender, byte[] Buffer, int StartIndex, int Size);

	public enum TSBProtectedObjectReadStrategy
	{
		orsMinimizeBlockReads		= 0,
		orsMinimizeTraffic		= 1,
	}

	/// <summary>
	/// Stream form of the block read event: data goes into DestStream, limited by MaxCount, and
	/// Read is 64-bit.
	/// </summary>
	public delegate void TSBProtectedObjectStreamReadEvent(object Sender, long Offset, Stream DestStream, long MaxCount, ref long Read, ref bool Last);
	public delegate void TSBProtectedObjectWriteEvent(object Sender, byte[] Buffer, int StartIndex, int Size );
	/// <summary>
	/// Skip is passed by ref, so a handler can drop this write.
	/// </summary>
	public delegate void TSBProxyStreamBeforeWriteEvent(object Sender, byte[] Buffer, int StartIndex, int Count, ref bool Skip);

	public delegate void TSBProxyStreamReadWriteEvent(object Sender, long Count);
}
