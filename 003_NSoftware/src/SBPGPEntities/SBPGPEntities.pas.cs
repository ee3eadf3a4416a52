/*
 * Splits a PGP byte stream into packets and hands each one to an entity object supplied by the
 * OnPacket handler. It can do this in one blocking loop (Process) or step by step, with
 * DataAvailable in async mode. Both paths read one header byte, check its high bit, derive the
 * packet type and call CreateEntity. The header byte is parked in FBuffer or FHeaderBytes, so the
 * entity's own reads through OnEntityRead get it first, before any further bytes from DoRead.
 * Entity output goes to OnWrite. In async mode Process only resets to header reading, and
 * OnEntityFinish returns there after each packet.
 */
using System;
using System.Collections.Generic;
using System.IO;

using SBPGP;
using SBUtils;
using SBConstants;
using SBStrUtils;
using SBTypes;
using System.Security.Cryptography;
using SBPGPStore;
using SBPGPExceptions;
using static SBUtils.__Global;

namespace SBPGPEntities
{
	public partial class TElPGPStreamProcessor : SBBaseClasses.TSBDisposableBase
	{
		/// <summary>
		/// Asked for an entity for each packet type; the handler may leave it null or set Stop to
		/// end processing.
		/// </summary>
		internal TSBPGPPacketEvent FOnPacket;
		internal TElPGPEntity FCurrentEntity;
		/// <summary>
		/// Sync mode: holds the header byte already consumed, until the entity reads it back
		/// through OnEntityRead.
		/// </summary>
		internal byte[] FBuffer;
		internal TSBPGPReadEvent FOnRead;
		internal TSBPGPWriteEvent FOnWrite;
		internal TNotifyEvent FOnFinish;
		internal TSBPGPPacketProcessedEvent FOnPacketProcessed;
		internal object FReadUserData;
		internal object FWriteUserData;
		/// <summary>
		/// Set from the reader's end-of-input flag, or when OnPacketProcessed declines further
		/// packets; also exposed as Empty.
		/// </summary>
		internal bool FLast;
		internal bool FAsyncMode;
		/// <summary>
		/// lsHeader means the next byte is a packet header; lsChunk means FCurrentEntity is still
		/// loading and receives further input.
		/// </summary>
		internal TSBPGPLoadState FLoadState;
		/// <summary>
		/// Async counterpart of FBuffer: header bytes still owed to the current entity.
		/// </summary>
		internal byte[] FHeaderBytes;
		/// <summary>
		/// True when the current entity is an internal stub, so OnEntityFinish frees it.
		/// </summary>
		internal bool FDestroyCurrentEntity;
		/// <summary>
		/// UserData must be the Stream passed by ProcessStream; Last is set once Position reaches
		/// Length and is otherwise left as the caller set it.
		/// </summary>
		internal void OnStreamRead(object Sender, object UserData, ref byte[] Buffer, int MaxSize, ref int Written, ref bool Last)
		{
			Written = ((Stream)UserData).Read(Buffer, 0, MaxSize);
			if (((Stream)UserData).Position == (((Stream)UserData).Length))
				Last = true;
		}
		/// <summary>
		/// Async mode makes a single read call. Sync mode keeps calling until MaxSize bytes arrive
		/// or Last is reported: with MaxSize 10 and chunks of 4 then 6, Written ends at 10. With no
		/// handler, nothing is read and Last becomes true.
		/// </summary>
		protected void DoRead(ref byte[] Buffer, int MaxSize, ref int Written, ref bool Last)
		{
			int WrittenTmp = 0;
			byte[] TmpBuf = null;

			try
			{
				if (FAsyncMode)
				{
					if (FOnRead != null)
						FOnRead(this, FReadUserData, ref Buffer, MaxSize, ref Written, ref Last);
					else
						Last = true;
				}
				else
				{
					Written = 0;
					if (FOnRead != null)
					{
						WrittenTmp = 0;
						SetLength(ref TmpBuf, MaxSize);
						do
						{
							int IntWritten = 0;
							Last = false;
							FOnRead(this, FReadUserData, ref TmpBuf, MaxSize, ref IntWritten, ref Last);
							// Appends each chunk after the bytes already gathered, since the
							// handler always fills TmpBuf from offset 0.
							SBMove(TmpBuf, 0, Buffer, WrittenTmp, IntWritten);
							MaxSize -= IntWritten;
							WrittenTmp += IntWritten;
							Written += IntWritten;
						}
						while (!(Last || (MaxSize <= 0)));
					}
					else
						Last = true;
				}

				// Records end of input so Process and OnEntityFinish can stop after the current
				// packet.
				FLast = Last;
			}
			finally
			{
				ReleaseArray(ref TmpBuf);
			}
		}
		/// <summary>
		/// Returns null when no handler is set or the handler supplies none, which callers treat as
		/// a packet to skip or stub.
		/// </summary>
		protected virtual TElPGPEntity CreateEntity(int PacketType, ref bool Stop)
		{
			TElPGPEntity result = null;

			if (FOnPacket != null)
				FOnPacket(this, (byte)(PacketType), ref result, ref Stop);
			return result;
		}
		/// <summary>
		/// Read callback given to entities: it serves pending header bytes before fresh input.
		/// </summary>
		protected void OnEntityRead(object Sender, object UserData, ref byte[] Buffer, int MaxSize, ref int Written, ref bool Last)
		{
			int WrittenTmp;
			byte[] ResultBuf = null;

			try
			{
				if (FAsyncMode)
				{
					Last = false;
					// Async: pending header bytes are returned on their own, even if MaxSize
					// allows more, and the remainder is shifted to the front.
					if (((FHeaderBytes != null) ? FHeaderBytes.Length : 0) > 0)
					{
						Written = (int)(Min(((FHeaderBytes != null) ? FHeaderBytes.Length : 0), MaxSize));
						SBMove(FHeaderBytes, 0, Buffer, 0, Written);
						SBMove(FHeaderBytes, Written, FHeaderBytes, 0, ((FHeaderBytes != null) ? FHeaderBytes.Length : 0) - Written);
						SetLength(ref FHeaderBytes, ((FHeaderBytes != null) ? FHeaderBytes.Length : 0) - Written);
					}
					else
						DoRead(ref Buffer, MaxSize, ref Written, ref Last);
				}
				else
				{
					Written = 0;
					// Sync: drains FBuffer first, then tops up from the reader; with MaxSize 8 and
					// one buffered byte, 1 byte comes from FBuffer and up to 7 from DoRead.
					if (((FBuffer != null) ? FBuffer.Length : 0) > 0)
					{
						Written = (int)(Min(MaxSize, ((FBuffer != null) ? FBuffer.Length : 0)));
						SBMove(FBuffer, 0, Buffer, 0, Written);
						SBMove(FBuffer, Written, FBuffer, 0, ((FBuffer != null) ? FBuffer.Length : 0) - Written);
						SetLength(ref FBuffer, ((FBuffer != null) ? FBuffer.Length : 0) - Written);
						MaxSize -= Written;
					}
					if (MaxSize > 0)
					{
						WrittenTmp = 0;
						SetLength(ref ResultBuf, MaxSize);
						DoRead(ref ResultBuf, MaxSize, ref WrittenTmp, ref Last);
						SBMove(ResultBuf, 0, Buffer, Written, WrittenTmp);
						Written += WrittenTmp;
					}
				}
			}
			finally
			{
				ReleaseArray(ref ResultBuf);
			}
		}
		protected void OnEntityWrite(object Sender, object UserData, byte[] Buffer, int Index, int Size)
		{
			if (FOnWrite != null)
				FOnWrite(this, FWriteUserData, Buffer, Index, Size);
		}
		/// <summary>
		/// Called by an async entity when its packet is done; gives OnPacketProcessed a chance to
		/// stop, then readies the next header.
		/// </summary>
		protected void OnEntityFinish(object Sender)
		{
			bool Process = true;

			if (FOnPacketProcessed != null)
				FOnPacketProcessed(this, FCurrentEntity, ref Process);

			if (!Process)
				FLast = true;

			// Must reset before OnFinish fires, so the next DataAvailable reads a header byte.
			FLoadState = TSBPGPLoadState.lsHeader;
			if (FDestroyCurrentEntity)
			{
				object CurrentObj = FCurrentEntity;
				FreeAndNil(ref CurrentObj);
				FCurrentEntity = (TElPGPEntity)CurrentObj;
			}
			if (FLast && (FOnFinish != null))
				FOnFinish(this);
		}
    protected void SetupEvents(TElPGPEntity Entity)
		{
			Entity.OnRead += new TSBPGPReadEvent(OnEntityRead);
			Entity.OnWrite += new TSBPGPWriteEvent(OnEntityWrite);
			Entity.OnFinish += new TNotifyEvent(OnEntityFinish);
		}
    /// <summary>
    /// Starts in sync mode, with caller-supplied entities left alive.
    /// </summary>
    public TElPGPStreamProcessor()
		{
			FAsyncMode = false;
			FDestroyCurrentEntity = false;
		}
		public override void Destroy()
		{
			ReleaseArray(ref FHeaderBytes);
			ReleaseArray(ref FBuffer);
			base.Destroy();
		}
		/// <summary>
		/// Copies handlers, the current entity reference, a separate copy of pending FBuffer bytes
		/// and FLast; other source types throw.
		/// </summary>
		public virtual void Assign(object Source)
		{
			if (!(Source is TElPGPStreamProcessor))
				throw(new EElPGPInvalidTypeCastException("Invalid type cast"));

			FOnPacket = ((TElPGPStreamProcessor)Source).FOnPacket;
			FCurrentEntity = ((TElPGPStreamProcessor)Source).FCurrentEntity;
			SetLength(ref FBuffer, ((((TElPGPStreamProcessor)Source).FBuffer != null) ? ((TElPGPStreamProcessor)Source).FBuffer.Length : 0));
			if (((FBuffer != null) ? FBuffer.Length : 0) > 0)
				SBMove(((TElPGPStreamProcessor)Source).FBuffer, 0, FBuffer, 0, ((FBuffer != null) ? FBuffer.Length : 0));
			FOnRead = ((TElPGPStreamProcessor)Source).FOnRead;
			FOnWrite = ((TElPGPStreamProcessor)Source).FOnWrite;
			FReadUserData = ((TElPGPStreamProcessor)Source).FReadUserData;
			FWriteUserData = ((TElPGPStreamProcessor)Source).FWriteUserData;
			FLast = ((TElPGPStreamProcessor)Source).FLast;
		}
		public virtual void AssignTo(object Dest)
		{
			if (!(Dest is TElPGPStreamProcessor))
				throw(new EElPGPInvalidTypeCastException("Invalid type cast"));

			((TElPGPStreamProcessor)Dest).Assign(this);
		}
		/// <summary>
		/// Sync mode: reads packets one by one until a zero byte, Stop, end of input or a declined
		/// OnPacketProcessed.
		/// </summary>
		public void Process(object AReadUserData, object AWriteUserData)
		{
			bool Stop, Found, Process;
			int BytesRead;
			TElPGPEntity Entity;
			byte[] IntBuf = null;

			try
			{
				FReadUserData = AReadUserData;
				FWriteUserData = AWriteUserData;

				if (FAsyncMode)
				{
					// Async mode only resets state here; DataAvailable does the reading.
					FLoadState = TSBPGPLoadState.lsHeader;
					SetLength(ref FHeaderBytes, 0);
					return;
				}

				FLast = false;
				while (true)
				{
					BytesRead = 0;
					Found = false;
					SetLength(ref FBuffer, 1);
					SetLength(ref IntBuf, 1);
					// Found serves as the end flag here: no byte, or end of input right after a
					// header byte, counts as an invalid packet.
					DoRead(ref IntBuf, 1, ref BytesRead, ref Found);
					FBuffer[0] = (byte)(IntBuf[0]);
					if ((BytesRead < 1) || Found)
						throw(new EElPGPInvalidPacketException("Invalid PGP packet"));
					// A zero byte ends the loop without error.
					if (FBuffer[0] == 0)
						break;
					if ((FBuffer[0] & 0x80) != 0x80)
						throw(new EElPGPInvalidPacketException("Invalid PGP packet"));

					// New format: the low six bits are the packet type, so 0xC2 gives 2.
					if ((FBuffer[0] & 0xC0) == 0xC0)
					{
						byte PacketType = (byte)((((FBuffer[0]) & ~0xC0)));
						Stop = false;
						Entity = CreateEntity(PacketType, ref Stop);
						if (Stop)
							break;
						// No entity means SkipPacket consumes the packet; it may report end of
						// input through Found.
						if (Entity == null)
							SkipPacket(FBuffer[0], ref Found);
						else
						{
							// Handlers are attached only for the Load call, so the entity reads
							// the parked header byte and then this processor's input.
							Entity.OnRead += new TSBPGPReadEvent(OnEntityRead);
							Entity.OnWrite += new TSBPGPWriteEvent(OnEntityWrite);
							Entity.Load(null, null);
							Entity.OnRead -= new TSBPGPReadEvent(OnEntityRead);
							Entity.OnWrite -= new TSBPGPWriteEvent(OnEntityWrite);
						}
					}
					else
					{
						// Old format: bits 5 to 2 are the type, so 0x99 gives (0x99 & 0x3F) >> 2 =
						// 6.
						byte PacketType = (byte)((((FBuffer[0]) & 0x3F) >> 2));
						Stop = false;
						Entity = CreateEntity(PacketType, ref Stop);
						if (Stop)
							break;
						if (Entity == null)
							SkipPacket(FBuffer[0], ref Found);
						else
						{
							Entity.OnRead += new TSBPGPReadEvent(OnEntityRead);
							Entity.OnWrite += new TSBPGPWriteEvent(OnEntityWrite);
							Entity.Load(null, null);
							Entity.OnRead -= new TSBPGPReadEvent(OnEntityRead);
							Entity.OnWrite -= new TSBPGPWriteEvent(OnEntityWrite);
						}
					}

					// The handler can set Process false to stop after this packet.
					Process = true;
					if (FOnPacketProcessed != null)
						FOnPacketProcessed(this, Entity, ref Process);

					if (Found)
						FLast = true;
					if ((Found || FLast) || (!Process))
						break;
				}
			}
			finally
			{
				ReleaseArray(ref IntBuf);
			}
		}
		/// <summary>
		/// Points reading at Stream for the duration of Process; the previous read handler is
		/// restored even if Process throws.
		/// </summary>
		public void ProcessStream(Stream Stream)
		{
			TSBPGPReadEvent PrevReadEvent = FOnRead;
			
			FOnRead = new TSBPGPReadEvent(OnStreamRead);
			try
			{
				Process(Stream, null);
			}
			finally
			{
				FOnRead = PrevReadEvent;
			}
		}
		/// <summary>
		/// Async step: in lsHeader it reads one header byte and starts a new entity; in lsChunk it
		/// passes the call on to the loading entity.
		/// </summary>
		public void DataAvailable()
		{
			int Mark = 0;
			bool Actual, Stop;
			byte PacketType;
			TElPGPEntity Entity;
			byte[] IntBuf = null;

			if (!FAsyncMode)
				return;

			try
			{
				if (FLoadState == TSBPGPLoadState.lsHeader)
				{
					SetLength(ref FHeaderBytes, 1);
					Actual = false;
					SetLength(ref IntBuf, 1);
					DoRead(ref IntBuf, 1, ref Mark, ref Actual);
					FHeaderBytes[0] = (byte)(IntBuf[0]);
					FLast = Actual;
					// No byte at end of input: the stream is finished between packets, so OnFinish
					// fires here.
					if ((Mark == 0) && FLast && (FOnFinish != null))
						FOnFinish(this);
					if (Mark == 0)
						return;
					if ((FHeaderBytes[0] & 0x80) != 0x80)
						throw(new EElPGPInvalidPacketException("Invalid PGP packet"));

					if ((FHeaderBytes[0] & 0xC0) == 0xC0)
					{
						PacketType = (byte)((((FHeaderBytes[0]) & ~0xC0)));
						Stop = false;
						Entity = CreateEntity(PacketType, ref Stop);
						if (Stop)
							return;
						if (Entity == null)
						{
							// A stub stands in for packets nobody wants, so their bytes are still
							// consumed; OnEntityFinish frees it.
							Entity = new TElPGPStubEntity();
							FDestroyCurrentEntity = true;
						}
						else
							FDestroyCurrentEntity = false;

						if (Entity != null)
						{
							Entity.OnRead += new TSBPGPReadEvent(OnEntityRead);
							Entity.OnWrite += new TSBPGPWriteEvent(OnEntityWrite);
							Entity.OnFinish += new TNotifyEvent(OnEntityFinish);

							// The entity must be in async mode before Load, so it reads
							// incrementally and reports completion through OnFinish.
							Entity.AsyncMode = true;

							FCurrentEntity = Entity;
							FLoadState = TSBPGPLoadState.lsChunk;
							Entity.Load(null, null);
						}
					}
					else
					{
						PacketType = (byte)((((FHeaderBytes[0]) & 0x3F) >> 2));
						Stop = false;
						Entity = CreateEntity(PacketType, ref Stop);
						if (Stop)
							return;
						if (Entity == null)
						{
							Entity = new TElPGPStubEntity();
							FDestroyCurrentEntity = true;
						}
						else
							FDestroyCurrentEntity = false;

						if (Entity != null)
						{
							Entity.AsyncMode = true;
							Entity.OnRead += new TSBPGPReadEvent(OnEntityRead);
							Entity.OnWrite += new TSBPGPWriteEvent(OnEntityWrite);
							Entity.OnFinish += new TNotifyEvent(OnEntityFinish);
							FCurrentEntity = Entity;
							FLoadState = TSBPGPLoadState.lsChunk;
							Entity.Load(null, null);
						}
					}
				}
				else
				{
					// In lsChunk, the rest of the input belongs to the current entity until its
					// OnFinish returns the state to lsHeader.
					if (FCurrentEntity != null)
						FCurrentEntity.DataAvailable();
				}
			}
			finally
			{
				ReleaseArray(ref IntBuf);
			}
		}
		public TElPGPEntity CurrentEntity
		{
			get
			{
				return FCurrentEntity;
			}
		}
		/// <summary>
		/// True once end of input has been seen or processing was declined.
		/// </summary>
		public bool Empty
		{
			get
			{
				return FLast;
			}

			set
			{
				FLast = value;
			}
		}
		public bool AsyncMode
		{
			get
			{
				return FAsyncMode;
			}

			set
			{
				FAsyncMode = value;
			}
		}
		public object ReadUserData
		{
			get
			{
				return FReadUserData;
			}
		}
		public object WriteUserData
		{
			get
			{
				return FWriteUserData;
			}
		}
		public event TSBPGPReadEvent OnRead
		{
			add
			{
				FOnRead = (TSBPGPReadEvent)(Delegate.Combine(FOnRead, value));
			}
			remove
			{
				FOnRead = (TSBPGPReadEvent)(Delegate.Remove(FOnRead, value));
			}
		}
		public event TSBPGPWriteEvent OnWrite
		{
			add
			{
				FOnWrite = (TSBPGPWriteEvent)(Delegate.Combine(FOnWrite, value));
			}
			remove
			{
				FOnWrite = (TSBPGPWriteEvent)(Delegate.Remove(FOnWrite, value));
			}
		}
		public event TSBPGPPacketEvent OnPacket
		{
			add
			{
				FOnPacket = (TSBPGPPacketEvent)(Delegate.Combine(FOnPacket, value));
			}
			remove
			{
				FOnPacket = (TSBPGPPacketEvent)(Delegate.Remove(FOnPacket, value));
			}
		}
		public event TSBPGPPacketProcessedEvent OnPacketProcessed
		{
			add
			{
				FOnPacketProcessed = (TSBPGPPacketProcessedEvent)(Delegate.Combine(FOnPacketProcessed, value));
			}
			remove
			{
				FOnPacketProcessed = (TSBPGPPacketProcessedEvent)(Delegate.Remove(FOnPacketProcessed, value));
			}
		}
		public event TNotifyEvent OnFinish
		{
			add
			{
				FOnFinish = (TNotifyEvent)(Delegate.Combine(FOnFinish, value));
			}
			remove
			{
				FOnFinish = (TNotifyEvent)(Delegate.Remove(FOnFinish, value));
			}
		}
	}
	/// <summary>
	/// Accepts every packet type, so it can stand in for any packet.
	/// </summary>
	public class TElPGPStubEntity : TElPGPEntity
	{
		protected internal override bool IsValidType(byte PacketType)
		{
			bool result = true;
			return result;
		}
	}
	internal static class TSBPGPReasonForRevocation
	{
		public static int hbc;
	}
} // namespace SBPGPEntities
