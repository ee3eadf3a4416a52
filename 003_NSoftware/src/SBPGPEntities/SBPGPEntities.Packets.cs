/*
 * Defines OpenPGP packet entities, a stream adapter for their read and write callbacks, and a
 * passphrase-to-key (S2K) helper. Streaming entities first emit a fixed part through
 * SaveDeterminedPart. They then pull body chunks from FOnRead, or take one chunk per DataAvailable
 * call in async mode, and pass each to SaveBodyChunk with DoWrite as the output route. When
 * loading, incoming chunks collect in FBuffer until LoadHeader accepts a header; later chunks go
 * straight to DoWrite. Small packets (trust, user ID, user attribute) decode FBuffer in BodyLoaded
 * and build FInternalBuffer in BeforeSave. TElPGPS2K parses and writes S2K specifiers and hashes a
 * passphrase into key bytes of the requested length.
 */
using System;
using System.Collections.Generic;

using SBPGP;
using SBPGPKey;
using SBPGPRingTrust;

namespace SBPGPEntities
{
	public partial class TElPGPStreamingEntity : TElPGPEntity
	{
		/// <summary>
		/// Set to false by SaveUndeterminedPart and by Save in async mode, so each new save starts
		/// with the header not yet written.
		/// </summary>
		protected internal bool FHeaderWritten;
		/// <summary>
		/// Gates LoadBodyChunk: while false, chunks are buffered for header parsing; once true,
		/// chunks pass straight to the output.
		/// </summary>
		protected internal bool FHeaderLoaded;
		protected internal bool FWriteFixedLength;
		protected internal SBTypes.TNotifyEvent FOnHeaderProcessed;
		protected internal TSBPGPTemporaryStreamEvent FOnTemporaryStream;
		/// <summary>
		/// Scratch stream prepared by CreateTemporaryStream; FFreeTempStream records whether
		/// Destroy must free it.
		/// </summary>
		protected internal System.IO.Stream FTempStream;
		protected internal bool FFreeTempStream;

		protected internal override void BeforeLoad()
		{
			// Resets the header gate so a new load buffers its first bytes for LoadHeader again.
			this.FHeaderLoaded = false;
		}

		protected internal virtual void SaveDeterminedPart()
		{

		}

		/// <summary>
		/// Pulls the body from the read callback in chunks of up to 65536 bytes and hands each one
		/// to SaveBodyChunk until the callback reports the last chunk.
		/// </summary>
		protected internal void SaveUndeterminedPart()
		{
			TElPGPStreamingEntity __self = this;
			byte[] Buffer = null;
			
			try
			{
				this.FHeaderWritten = false;
				SBUtils.Unit.SetLength(ref Buffer, 65536);
				int Written;
				bool Last;
				do
				{
					// Last and Written are preset on every pass, so with no FOnRead handler the
					// loop runs once and saves one empty final chunk.
					Last = true;
					Written = 0;
					// The buffer is regrown each pass because the previous pass shrank it to the
					// bytes actually read.
					SBUtils.Unit.SetLength(ref Buffer, 65536);
					if (this.FOnRead != null)
					{
						this.FOnRead(this, this.FReadUserData, ref Buffer, 65536, ref Written, ref Last);
					}
					// Trims the buffer to the reported byte count, so SaveBodyChunk sees only real
					// data; for example 1000 bytes read leaves a 1000-byte array.
					SBUtils.Unit.SetLength(ref Buffer, Written);
					__self.SaveBodyChunk(Buffer, Last);
				}
				while (!Last);
			}
			finally
			{
				SBUtils.Unit.ReleaseArray(ref Buffer);
			}
		}

		/// <summary>
		/// Sends output to FStream while SaveToStream is active, and otherwise to the FOnWrite
		/// handler; with neither, the bytes are dropped.
		/// </summary>
		protected internal void DoWrite(object UserData, byte[] Buffer, int Index, int Size)
		{
			if (this.FSavingToStream && this.FStream != null)
			{
				this.FStream.Write(Buffer, Index, Size);
			}
			else
			{
				if (this.FOnWrite != null)
				{
					this.FOnWrite(this, UserData, Buffer, Index, Size);
				}
			}
		}

		/// <summary>
		/// Chunks before the header is accepted are appended to FBuffer, so a header split across
		/// chunks is reassembled before LoadHeader sees it.
		/// </summary>
		protected internal override void LoadBodyChunk(byte[] Buffer, bool ALastChunk = false)
		{
			if (!this.FHeaderLoaded)
			{
				int _FBufferIdx = this.FBuffer == null ? 0 : this.FBuffer.Length;
				SBUtils.Unit.SetLength(ref this.FBuffer, _FBufferIdx + (Buffer == null ? 0 : Buffer.Length));
				SBUtils.Unit.SBMove(Buffer, 0, this.FBuffer, _FBufferIdx, Buffer == null ? 0 : Buffer.Length);
				
				// A false result keeps FHeaderLoaded false, so the next chunk is appended and
				// parsing is tried again on the larger buffer.
				this.FHeaderLoaded = this.LoadHeader();
			}
			else
			{	
				this.DoWrite(this.FWriteUserData, Buffer, 0, Buffer == null ? 0 : Buffer.Length);
			}
		}

		// Loads the packet's header from FBuffer
		// Returns True if header is loaded and False otherwise
		protected internal virtual bool LoadHeader()
		{
			// The base entity has no header of its own, so the buffer is always accepted and
			// flushed on the first chunk.
			bool Result = true;
			
			// just write the whole FBuffer to the output
			this.DoWrite(this.FWriteUserData, this.FBuffer, 0, this.FBuffer == null ? 0 : this.FBuffer.Length);
			// Clearing FBuffer keeps already written bytes from being written again.
			SBUtils.Unit.SetLength(ref this.FBuffer, 0);
			return Result;
		}

	/// <summary>
	/// Lets the FOnTemporaryStream handler supply a stream and say who owns it; otherwise a
	/// MemoryStream owned by this entity is used.
	/// </summary>
	protected internal void CreateTemporaryStream()
		{
			if (this.FOnTemporaryStream != null)
			{
				this.FOnTemporaryStream(this, ref this.FTempStream, ref this.FFreeTempStream);
			}
			
			if (this.FTempStream == null)
			{
				this.FTempStream = new System.IO.MemoryStream();
				this.FFreeTempStream = true;
			}

			// Truncates the stream to zero and rewinds it, so a stream reused from a previous run
			// or given by the handler starts empty.
			this.FTempStream.Position = 0;
			this.FTempStream.SetLength(0);
			this.FTempStream.Position = 0;
		}

		public TElPGPStreamingEntity() : 
				base()
		{
			this.FAsyncMode = false;
			this.FWriteFixedLength = false;
			this.FTempStream = null;
		}

		public override void Destroy()
		{
			// Frees the temporary stream only when this entity owns it; a stream supplied by the
			// handler with the flag false is left to its supplier.
			if (this.FTempStream != null && this.FFreeTempStream)
			{
				object TempObj = this.FTempStream;
				SBUtils.Unit.FreeAndNil(ref TempObj);
				this.FTempStream = (System.IO.Stream)TempObj;
			}
			
			base.Destroy();
		}

		/// <summary>
		/// Drives one step of an async save: each call reads one chunk and passes it to
		/// SaveBodyChunk; when loading, the base class handles it instead.
		/// </summary>
		public override void DataAvailable()
		{
			TElPGPStreamingEntity __self = this;
			if (this.FLoading)
			{
				base.DataAvailable();
				return;
			}


			// Once the final chunk has been processed, further calls do nothing, so FOnFinish
			// fires only once per save.
			if (this.FLoadState == TSBPGPLoadState.lsFinished)
			{
				return;
			}


			byte[] Data = null;
			int Size = 0;
			bool Last = false;
			SBUtils.Unit.SetLength(ref Data, 65536);
			try
			{
				__self.DoRead(ref Data, 65536, ref Size, ref Last);
				// Shrinks the chunk to the size DoRead reported before it is saved.
				SBUtils.Unit.SetLength(ref Data, Size);
				
				__self.SaveBodyChunk(Data, Last);
			}
			finally
			{
				SBUtils.Unit.ReleaseArray(ref Data);
			}
			// The state changes only after the chunk is saved, so the handler sees a finished
			// entity with all data written.
			if (Last)
			{
				this.FLoadState = TSBPGPLoadState.lsFinished;
				if (this.FOnFinish != null)
				{
					this.FOnFinish(this);
				}
			}
		}

		public override void LoadFromStream(System.IO.Stream Stream)
		{
		}

		/// <summary>
		/// Routes all output to Stream through DoWrite, writing the fixed part first and then every
		/// body chunk in one synchronous pass.
		/// </summary>
		public override void SaveToStream(System.IO.Stream Stream)
		{
			TElPGPStreamingEntity __self = this;
			this.FStream = Stream;
			this.FSavingToStream = true;
			this.SaveDeterminedPart();
			__self.SaveUndeterminedPart();
		}

		/// <summary>
		/// Output goes to FOnWrite with AWriteUserData, and input comes from FOnRead with
		/// AReadUserData. In async mode only the fixed part is written here, and later
		/// DataAvailable calls feed the body.
		/// </summary>
		public override void Save(object AReadUserData, object AWriteUserData)
		{
			
			TElPGPStreamingEntity __self = this;
			this.FSavingToStream = false;
			
			this.FReadUserData = AReadUserData;
			this.FWriteUserData = AWriteUserData;
			this.FLoading = false;
			// Puts the entity in chunk state, so DataAvailable does not treat it as finished from
			// an earlier run.
			this.FLoadState = TSBPGPLoadState.lsChunk;
			this.SaveDeterminedPart();

			if (!this.FAsyncMode)
			{
				__self.SaveUndeterminedPart();
			}
			else
			{
				this.FHeaderWritten = false;
			}
		}

		public bool WriteFixedLength 
		{
			get
			{
				return this.FWriteFixedLength;
			}

			set
			{
				this.FWriteFixedLength = value;
			}
		}
		
		public event SBTypes.TNotifyEvent OnHeaderProcessed
		{
			add
			{
				FOnHeaderProcessed = (SBTypes.TNotifyEvent)Delegate.Combine(FOnHeaderProcessed, value);
			}

			remove
			{
				FOnHeaderProcessed = (SBTypes.TNotifyEvent)Delegate.Remove(FOnHeaderProcessed, value);
			}
		}
		
			
		public event TSBPGPTemporaryStreamEvent OnTemporaryStream
		{
			add
			{
				FOnTemporaryStream = (TSBPGPTemporaryStreamEvent)Delegate.Combine(FOnTemporaryStream, value);
			}

			remove
			{
				FOnTemporaryStream = (TSBPGPTemporaryStreamEvent)Delegate.Remove(FOnTemporaryStream, value);
			}
		}
	}

	public class TElPGPSymmetricallyEncrypted : TElPGPStreamingEntity
	{
		private bool FIntegrityProtected;
		private byte FVersion;
		
		/// <summary>
		/// Accepts either tag, because SetIntegrityProtected switches between 0x09 and 0x12.
		/// </summary>
		protected internal override bool IsValidType(byte PacketType)
		{
			bool Result = ((PacketType == 0x09) || (PacketType == 0x12));
			return Result;
		}
			
		// Saves the non-streaming part of the packet (version, etc)
		protected internal override void SaveDeterminedPart()
		{
			// Integrity-protected packets start with a one-byte header with the value 0x01; the
			// plain form has no header bytes.
			if (this.FIntegrityProtected)
			{
				SBUtils.Unit.SetLength(ref this.FBuffer, 1);
				this.FBuffer[0] = 0x01;
			}
			else
			{
				SBUtils.Unit.SetLength(ref this.FBuffer, 0);
			}
		}

		/// <summary>
		/// Keeps the packet tag and the flag in step: true selects 0x12 and false selects 0x09.
		/// </summary>
		protected internal void SetIntegrityProtected(bool Value)
		{
			if (Value)
			{
				this.FPacketType = 0x12;
			}
			else
			{
				this.FPacketType = 0x09;
			}
			
			this.FIntegrityProtected = Value;
		}

		// Loads the packet's header from FBuffer
		// Returns True if header is loaded and False otherwise
		protected internal override bool LoadHeader()
		{
			bool Result = false;
			
			// The flag is derived from the loaded tag rather than kept from earlier, so a 0x09
			// packet loads with no header byte.
			this.FIntegrityProtected = (this.FPacketType == 0x12);
			if (this.FIntegrityProtected)
			{
				// With no bytes buffered yet, false makes LoadBodyChunk wait for the next chunk.
				if ((this.FBuffer == null ? 0 : this.FBuffer.Length) < 1)
				{
					Result = false;
					return Result;
				}
				// The first byte becomes FVersion, and the rest of the buffer is shifted down one
				// place. For example, buffered bytes 01 AA BB leave FVersion 1, and AA BB are
				// written as data.
				this.FVersion = this.FBuffer[0];
				SBUtils.Unit.SBMove(this.FBuffer, 1, this.FBuffer, 0, (this.FBuffer == null ? 0 : this.FBuffer.Length) - 1);
				SBUtils.Unit.SetLength(ref this.FBuffer, (this.FBuffer == null ? 0 : this.FBuffer.Length) - 1);
			}
			Result = true;
			
			// just write the whole FBuffer to the output

			this.DoWrite(this.FWriteUserData, this.FBuffer, 0, this.FBuffer == null ? 0 : this.FBuffer.Length);
			SBUtils.Unit.SetLength(ref this.FBuffer, 0);
			
			// Fires once, when the header has been consumed and the first data written, so a
			// handler can react before the remaining chunks pass through.
			if (this.FOnHeaderProcessed != null)
			{
				this.FOnHeaderProcessed(this);
			}
			
			return Result;
			
		}

		public TElPGPSymmetricallyEncrypted() : base()
		{
			this.FPacketType = 0x09;
			this.FIntegrityProtected = false;
		}

		public override void Destroy()
		{
			
			base.Destroy();
		}

		public bool IntegrityProtected
		{
			get
			{
				return this.FIntegrityProtected;
			}
			set
			{

				TElPGPSymmetricallyEncrypted _this = this;
				_this.SetIntegrityProtected(value);
			}
		}

		public byte Version
		{
			get
			{
				return this.FVersion;
			}
			set
			{
				this.FVersion = value;
			}
		
		}
		
		public override void Assign(object Source)
		{
			base.Assign(Source);
			if (!(Source is TElPGPSymmetricallyEncrypted))
			{
				throw new SBPGPExceptions.EElPGPInvalidTypeCastException("Invalid type cast");
			}

			this.FPacketType = (Source as TElPGPSymmetricallyEncrypted).FPacketType;
			this.FIntegrityProtected = (Source as TElPGPSymmetricallyEncrypted).FIntegrityProtected;
		}

		public override void AssignTo(object Dest)
		{
			if (!(Dest is TElPGPSymmetricallyEncrypted))
			{
				throw new SBPGPExceptions.EElPGPInvalidTypeCastException("Invalid type cast");
			}
			(Dest as TElPGPSymmetricallyEncrypted).Assign(this);
		}
	}


	public partial class TElPGPLiteral : TElPGPStreamingEntity
	{
		protected internal string FFilename;
		protected internal DateTime FTimestamp;
		protected internal bool FTextMode;
		
		protected internal override bool IsValidType(byte PacketType)
		{
			bool Result = (PacketType == 0x0B);
			return Result;
		}

		/// <summary>
		/// Builds the fixed part in FBuffer: the format byte, the name length byte, the UTF-8 name,
		/// then a four-byte big-endian timestamp. A 5-byte name gives an 11-byte buffer with the
		/// timestamp at bytes 7 to 10.
		/// </summary>
		protected internal override void SaveDeterminedPart()
		{
			byte FNLen;
			UInt32 Timestamp;
			byte[] Name = null;
			
			try
			{
				Name = SBStrUtils.Unit.StrToUTF8(this.FFilename);
				// The length is truncated to a byte, so a 300-byte name gives FNLen 44 and only
				// the first 44 bytes are copied.
				FNLen = (byte)(Name == null ? 0 : Name.Length);
				SBUtils.Unit.SetLength(ref this.FBuffer, 6 + FNLen);
				

				// Text mode writes 0x74 as the format byte and binary mode writes 0x62.
				if (this.FTextMode)
				{
					this.FBuffer[0] = (byte)0x74;
				}
				else
				{
					this.FBuffer[0] = (byte)0x62;
				}
				this.FBuffer[1] = FNLen;

				SBUtils.Unit.SBMove(Name, 0, this.FBuffer, 2, FNLen);

				Timestamp = SBPGPUtils.Unit.DateTimeToTimestamp(this.FTimestamp);
				// Stores the timestamp most significant byte first; for example, 0x5F3A1B2C
				// becomes 5F 3A 1B 2C.
				this.FBuffer[2 + FNLen] = (byte)((Timestamp >> 24));
				this.FBuffer[3 + FNLen] = (byte)((Timestamp >> 16) & 0xFF);
				this.FBuffer[4 + FNLen] = (byte)((Timestamp >> 8) & 0xFF);
				this.FBuffer[5 + FNLen] = (byte)(Timestamp & 0xFF);
			}
			finally
			{
				SBUtils.Unit.ReleaseArray(ref Name);
			}
		}

		protected internal override void BodyLoaded()
		{
		}

		public TElPGPLiteral() : base()
		{
			this.FPacketType = 0x0B;
			this.FTextMode = false;
		}

		public override void Destroy()
		{
			SBUtils.Unit.ReleaseString(ref this.FFilename);
			base.Destroy();
		}

		public string Filename
		{
			get
			{
				return this.FFilename;
			}
			set
			{
				this.FFilename = value;
			}
		}

		public DateTime Timestamp
		{
			get
			{
				return this.FTimestamp;
			}
			set
			{
				this.FTimestamp = value;
			}
		}


		public bool TextMode
		{
			get
			{
				return this.FTextMode;
			}
			set
			{
				this.FTextMode = value;
			}
		}
		
		public override void Assign(object Source)
		{
			base.Assign(Source);
			if (!(Source is TElPGPLiteral))
			{
				throw new SBPGPExceptions.EElPGPInvalidTypeCastException("Invalid type cast");
			}

			this.FFilename = (Source as TElPGPLiteral).FFilename;
			this.FTextMode = (Source as TElPGPLiteral).FTextMode;
		}

		public override void AssignTo(object Dest)
		{
			if (!(Dest is TElPGPLiteral))
			{
				throw new SBPGPExceptions.EElPGPInvalidTypeCastException("Invalid type cast");
			}
			(Dest as TElPGPLiteral).Assign(this);
		}

	}

		public class TElPGPTrustEntity : TElPGPEntity
		{
			protected internal byte FFlags;
			
			protected internal override bool IsValidType(byte PacketType)
			{
				bool Result = (PacketType == 0x0C);
				return Result;
			}

			/// <summary>
			/// Only the first body byte is read as the flags; any further bytes are ignored. An
			/// empty body is rejected.
			/// </summary>
			protected internal override void BodyLoaded()
			{
				int BufferSize = this.FBuffer == null ? 0 : this.FBuffer.Length;

				if (BufferSize < 1)
				{
					throw new SBPGPExceptions.EElPGPInvalidPacketException("Invalid PGP packet");
				}
				this.FFlags = this.FBuffer[0];
			}

			protected internal override void BeforeSave()
			{
				// The saved body is always exactly one byte, the flags.
				SBUtils.Unit.SetLength(ref this.FInternalBuffer, 1);
				this.FInternalBuffer[0] = this.FFlags;
			}

			public TElPGPTrustEntity() : base()
			{
				this.FPacketType = 0x0C;
				this.FFlags = 0;
			}

			public override void Destroy()
			{
				base.Destroy();
			}

			public byte Flags
			{
				get
				{
					return this.FFlags;
				}
				set
				{
					this.FFlags = value;
				}
			}

			public override void Assign(object Source)
			{
				base.Assign(Source);
				if (!(Source is TElPGPTrustEntity))
				{
					throw new SBPGPExceptions.EElPGPInvalidTypeCastException("Invalid type cast");
				}

				this.FFlags = (Source as TElPGPTrustEntity).FFlags;
			}

			public override void AssignTo(object Dest)
			{
				if (!(Dest is TElPGPTrustEntity))
				{
					throw new SBPGPExceptions.EElPGPInvalidTypeCastException("Invalid type cast");
				}
				(Dest as TElPGPTrustEntity).Assign(this);
			}
		}

		public class TElPGPUserIDEntity : TElPGPEntity
		{
			protected internal string FName;
			
			protected internal override void BodyLoaded()
			{
				// An empty or missing body gives an empty name rather than passing an empty array
				// to the UTF-8 decoder.
				if (this.FBuffer != null && this.FBuffer.Length > 0)
				{
					this.FName = SBStrUtils.Unit.UTF8ToStr(this.FBuffer);
				}
				else
				{
					this.FName = "";
				}
			}

			protected internal override bool IsValidType(byte PacketType)
			{
				bool Result = (PacketType == 0x0D);
				return Result;
			}

			protected internal override void BeforeSave()
			{
				this.FInternalBuffer = SBStrUtils.Unit.StrToUTF8(this.FName);
			}

			public TElPGPUserIDEntity() : base()
			{
				this.FPacketType = 0x0D;
			}

			public override void Destroy()
			{
				SBUtils.Unit.ReleaseString(ref this.FName);
				base.Destroy();
			}

			public string Name
			{
				get
				{
					return this.FName;
				}
				set
				{
					this.FName = value;
				}
			}

			public override void Assign(object Source)
			{
				base.Assign(Source);
				if (!(Source is TElPGPUserIDEntity))
				{
					throw new SBPGPExceptions.EElPGPInvalidTypeCastException("Invalid type cast");
				}
				this.FName = (Source as TElPGPUserIDEntity).FName;
			}

			public override void AssignTo(object Dest)
			{
				if (!(Dest is TElPGPUserIDEntity))
				{
					throw new SBPGPExceptions.EElPGPInvalidTypeCastException("Invalid type cast");
				}
				(Dest as TElPGPUserIDEntity).Assign(this);
			}
		}

		public class TElPGPUserAttrEntity : TElPGPEntity
		{
			
			/// <summary>
			/// Holds TElPGPUserAttrSubpacket objects that this entity frees in Destroy.
			/// </summary>
			protected internal SBLists.ArrayList FSubpackets;
			
			
			protected internal override bool IsValidType(byte PacketType)
			{
				bool Result = (PacketType == 0x11);
				return Result;
			}

			/// <summary>
			/// Serializes each subpacket as a length header, a type byte and the body, appended in
			/// list order to FInternalBuffer.
			/// </summary>
			protected internal override void BeforeSave()
			{
				byte[] FNLen = null;
				byte[] Buf = null;
				
				int CurPos = 0;
				int SubSize = 0;
				int LenLen = 0;
				
				try
				{
					SBUtils.Unit.SetLength(ref FNLen, 6);
					SBUtils.Unit.SetLength(ref this.FInternalBuffer, 0);

					CurPos = 0;
					for (int i = 0, stop = this.FSubpackets.Count - 1; i <= stop; i++)
					{
						SubSize = 0;
						// The first SaveToBuffer call runs on an empty buffer, and the SubSize it
						// reports is used to size the header and the later copy.
						SBUtils.Unit.SetLength(ref Buf, 0);
						(this.FSubpackets[i] as TElPGPUserAttrSubpacket).SaveToBuffer(ref Buf, ref SubSize);						
						// The encoded length counts the type byte too, so one is added before the
						// encoding is chosen and taken off again afterwards.
						SubSize = SubSize + 1;
	
						// One-byte form: used for totals below 192 when the subpacket's
						// FLengthType is below 2. LenLen 2 covers the length byte plus the type
						// byte.
						if ((SubSize < 192) && ((this.FSubpackets[i] as TElPGPUserAttrSubpacket).FLengthType < 2))
						{
							FNLen[0] = (byte)SubSize;
							LenLen = 2;
						}
						else
						{
							if ((SubSize < 8384) && ((this.FSubpackets[i] as TElPGPUserAttrSubpacket).FLengthType < 4))
							{
								// Two-byte form: a 1000-byte body gives a total of 1001, and 1001
								// - 192 = 809 = 0x329. The bytes are then 192|3 = 0xC3 and 0x29,
								// and LenLen is 3.
								FNLen[0] = (byte)(192 | (((SubSize - 192) >> 8) & 0xFF));
								FNLen[1] = (byte)((SubSize - 192) & 0xFF);
								LenLen = 3;
							}
							else
							{
								// Five-byte form: 0xFF followed by the total as a big-endian
								// 32-bit value. It is used when the size or FLengthType rules out
								// the shorter forms.
								FNLen[0] = (byte)(0xFF);
								FNLen[1] = (byte)((SubSize >> 24) & 0xFF);
								FNLen[2] = (byte)((SubSize >> 16) & 0xFF);
								FNLen[3] = (byte)((SubSize >> 8) & 0xFF);
								FNLen[4] = (byte)(SubSize & 0xFF);
								LenLen = 6;
							}
						}
						
						SubSize = SubSize - 1;
						// The type byte goes right after the length bytes, at index LenLen - 1.
						// This overwrites that slot of the 6-byte scratch array, which is reused
						// for every subpacket.
						FNLen[LenLen - 1] = (this.FSubpackets[i] as TElPGPUserAttrSubpacket).FSubpacketType;
													
						SBUtils.Unit.SetLength(ref this.FInternalBuffer, CurPos + SubSize + LenLen);
						SBUtils.Unit.SBMove(FNLen, 0, this.FInternalBuffer, CurPos, LenLen);
						
						SBUtils.Unit.SetLength(ref Buf, SubSize);
						(this.FSubpackets[i] as TElPGPUserAttrSubpacket).SaveToBuffer(ref Buf, ref SubSize);
						SBUtils.Unit.SBMove(Buf, 0, this.FInternalBuffer, CurPos + LenLen, SubSize);
						
						CurPos = CurPos + SubSize + LenLen;
					}
				}
				finally
				{
					SBUtils.Unit.ReleaseArrays(ref FNLen, ref Buf);
				}
			}

			public TElPGPUserAttrEntity() : base()
			{
				this.FPacketType = 0x11;
				this.FSubpackets = new SBLists.ArrayList();
			}

			public override void Destroy()
			{
				int i = 0;
				
				for (i = 0; i <= this.FSubpackets.Count - 1; i++)
				{
					(this.FSubpackets[i] as TElPGPUserAttrSubpacket).Free();
				}
				
				object TempObj = this.FSubpackets;
				SBUtils.Unit.FreeAndNil(ref TempObj);
				this.FSubpackets = (SBLists.ArrayList)TempObj;
						
				base.Destroy();
			}

			public SBLists.ArrayList Subpackets
			{
				get
				{
					return this.FSubpackets;
				}
			}
			
			public override void Assign(object Source)
			{
				int i = 0;
				TElPGPUserAttrSubpacket sp = null;
				
				base.Assign(Source);
				if (!(Source is TElPGPUserAttrEntity))
				{
					throw new SBPGPExceptions.EElPGPInvalidTypeCastException("Invalid type cast");
				}

				// Only subpackets whose type is TElPGPUserAttrImageSubpacket are recreated and
				// copied; entries of other types are not added to this list.
				this.FSubpackets.Clear();

				for (i = 0; i <= (Source as TElPGPUserAttrEntity).FSubpackets.Count - 1; i++)
				{
					sp = null;
					if ((Source as TElPGPUserAttrEntity).FSubpackets[i] as TElPGPUserAttrSubpacket is TElPGPUserAttrImageSubpacket)
					{
						sp = new TElPGPUserAttrImageSubpacket();
					}
					
					if (sp != null)
					{
						sp.Assign((Source as TElPGPUserAttrEntity).FSubpackets[i] as TElPGPUserAttrSubpacket);
						this.FSubpackets.Add(sp);
						sp = null;
					}
				}
						
			}
			
			public override void AssignTo(object Dest)
			{
				if (!(Dest is TElPGPUserAttrEntity))
				{
					throw new SBPGPExceptions.EElPGPInvalidTypeCastException("Invalid type cast");
				}
				(Dest as TElPGPUserAttrEntity).Assign(this);
			}
		}

		public class Unit : __Global
		{
			public Unit() : base()
			{

			}
		}
}

namespace SBPGPEntities
{
	public class TElPGPStreamIO : SBBaseClasses.TSBDisposableBase
	{
		private System.IO.Stream FStream;

		public TElPGPStreamIO(System.IO.Stream Strm = null)
			: base()
		{
			this.FStream = Strm;
		}

		public override void Destroy()
		{
			// Drops the reference without disposing the stream, which stays with whoever supplied
			// it.
			this.FStream = null;
			base.Destroy();
		}

		/// <summary>
		/// Fills Buffer from the start with up to MaxSize bytes. Last is set when the stream
		/// position reaches its length, so the stream must report Length. With no stream it throws.
		/// </summary>
		public void Read(object Sender, object UserData, ref byte[] Buffer, int MaxSize, ref int Written, ref bool Last)
		{
			if (this.FStream != null)
			{
				Written = this.FStream.Read(Buffer, 0, MaxSize);
				Last = this.FStream.Position == this.FStream.Length;
			}
			else
			{
				throw new SBPGPExceptions.EElPGPStreamException("Invalid parameter");
			}
		}

		/// <summary>
		/// Copies the given range to the stream, and throws when no stream is set.
		/// </summary>
		public void Write(object Sender, object UserData, byte[] Buffer, int Index, int Size)
		{
			if (this.FStream != null)
			{
				this.FStream.Write(Buffer, Index, Size);
			}
			else
			{
				throw new SBPGPExceptions.EElPGPStreamException("Invalid parameter");
			}
		}
		
		public System.IO.Stream Stream
		{
			get
			{
				return this.FStream;
			}
			set
			{
				this.FStream = value;
			}
		}
		
	
	}
}

namespace SBPGPEntities
{
	// S2K break-down class
	public class TElPGPS2K : SBBaseClasses.TSBDisposableBase
	{
		/// <summary>
		/// Algorithm ID passed to the SBPGPMD helpers; the constructor's default is 2.
		/// </summary>
		protected internal int FHashAlgorithm;
		protected internal byte[] FSalt;
		/// <summary>
		/// Coded iteration count, decoded in GetSymmetricKey by (16 + low nibble) &lt;&lt; (high
		/// nibble + 6).
		/// </summary>
		protected internal byte FCount;
		protected internal byte FType;

		/// <summary>
		/// Reads the fields after the type byte and returns how many it used: 1 for type 0, 9 for
		/// type 1 and 10 for type 3. Other types throw. FType is not set here.
		/// </summary>
		protected internal virtual int Parse(byte[] Buffer, int Offset, byte S2KType)
		{
			int BufSZ = (Buffer == null ? 0 : Buffer.Length) - Offset;
			int i = Offset;
			byte HashAlg = S2KType;
			switch (HashAlg)
			{
				// simple S2K
				case 0:
					{
						if (BufSZ < 1)
						{
							throw new SBPGPExceptions.EElPGPInvalidPacketException("Invalid PGP packet");
						}
						this.FHashAlgorithm = (int)Buffer[i];
						i++;
					}
					break;

				// salted S2K
				case 1:
					{
						// Type 1 needs one hash byte and 8 salt bytes, which are copied into the
						// 8-byte FSalt made by the constructor.
						if (BufSZ < 9)
						{
							throw new SBPGPExceptions.EElPGPInvalidPacketException("Invalid PGP packet");
						}
						this.FHashAlgorithm = (int)Buffer[i];
						SBUtils.Unit.SBMove(Buffer, i + 1, this.FSalt, 0, 8);
						i += 9;
					}
					break;

				// iterated and salted S2K
				case 3:
					{
						if (BufSZ < 10)
						{
							throw new SBPGPExceptions.EElPGPInvalidPacketException("Invalid PGP packet");
						}

						this.FHashAlgorithm = Buffer[i];
						SBUtils.Unit.SBMove(Buffer, i + 1, this.FSalt, 0, 8);
						// Type 3 adds the coded count byte after the salt.
						this.FCount = (byte)Buffer[i + 9];
						
						i += 10;
					}
					break;				
				
				
				default:
					{
						throw new SBPGPExceptions.EElPGPInvalidPacketException("Invalid PGP packet");
					}
			}
			int result = i - Offset;
			return result;
		}


		/// <summary>
		/// Writes the specifier with its type byte first: 2 bytes for type 0, 10 for type 1 and 11
		/// for type 3. Any other FType gives an empty array.
		/// </summary>
		protected internal virtual byte[] Write()
		{
			byte[] Result = null;

			switch (FType)
			{
				case 0:
				case 1:
				case 3:
					{
						switch (FType)
						{
							case 0:
								{
									SBUtils.Unit.SetLength(ref Result, 2);
									Result[0] = 0;
									Result[1] = (byte)this.FHashAlgorithm;
								}
									break;

							case 1:
								{
									SBUtils.Unit.SetLength(ref Result, 10);
									Result[0] = 1;
									Result[1] = (byte)this.FHashAlgorithm;
									SBUtils.Unit.SBMove(this.FSalt, 0, Result, 2, 8);
								}
									break;

							case 3:
								{
									SBUtils.Unit.SetLength(ref Result, 11);
									Result[0] = 3;
									Result[1] = (byte)this.FHashAlgorithm;
									SBUtils.Unit.SBMove(this.FSalt, 0, Result, 2, 8);
									Result[10] = this.FCount;
								} 
									break;

						}
					}
					break;

				default:
					{
						SBUtils.Unit.SetLength(ref Result, 0);
					}
					break;
			}
			
			return Result;
		}


		protected internal void SetSalt(byte[] value)
		{
			this.FSalt = SBUtils.Unit.CloneArray(value);
		}

		public TElPGPS2K() : 
				base()
		{
			this.FHashAlgorithm = 2;
			this.FType = 0;
			SBUtils.Unit.SetLength(ref this.FSalt, 8);

		}

		public override void Destroy()
		{
			SBUtils.Unit.ReleaseArray(ref this.FSalt);
			base.Destroy();
		}


		public virtual void Assign(object Source)
		{
			if (!(Source is TElPGPS2K))
			{
				throw new SBPGPExceptions.EElPGPInvalidTypeCastException("Invalid type cast");
			}
			
			this.FHashAlgorithm = (Source as TElPGPS2K).FHashAlgorithm;
			this.FCount = (Source as TElPGPS2K).FCount;
			SBUtils.Unit.SBMove((Source as TElPGPS2K).FSalt, 0, this.FSalt, 0, 8);
			this.FType = (Source as TElPGPS2K).FType;
		}


		public virtual void AssignTo(object Dest)
		{
			if (!(Dest is TElPGPS2K))
			{
				throw new SBPGPExceptions.EElPGPInvalidTypeCastException("Invalid type cast");
			}

			(Dest as TElPGPS2K).Assign(this);
		}


		/// <summary>
		/// Reads one type byte, then lets Parse read the rest, and returns the total bytes used;
		/// for example, 11 for an iterated and salted specifier.
		/// </summary>
		public int Load(byte[] Buffer, int Offset)
		{
			int i = Offset;
			int BufSZ = (Buffer == null ? 0 : Buffer.Length) - Offset;

			if (BufSZ < 1)
			{
				throw new SBPGPExceptions.EElPGPInvalidPacketException("Invalid PGP packet");
			}
			
			int Temp;
			byte S2KType = Buffer[i];
			i++;
			
			// Type 2 is rejected here before Parse runs; other unknown types are rejected inside
			// Parse.
			if ((S2KType == 2))
			{
				throw new SBPGPExceptions.EElPGPInvalidPacketException("Invalid PGP packet");
			}
			else
			{
				Temp = this.Parse(Buffer, i, S2KType);
			}

			// FType is stored only after Parse succeeds, so a malformed specifier leaves the
			// previous type in place.
			this.FType = S2KType;

			i = i + Temp;
			int result = i - Offset;
			return result;
		}
		

		public byte[] Save()
		{
			return Write();
		}


		/// <summary>
		/// Produces Needed key bytes by hashing once per HashSize block of output, with i zero
		/// bytes in front of the input for block i, so each block differs.
		/// </summary>
		public virtual byte[] GetSymmetricKey(string Passphrase, int Needed)
		{
			byte[] Result = null;
			byte[] PKey = null;
			byte[] Hash = null;
			byte[] Hashed = null;
			SBHashFunction.TElHashFunction H = null;
			try
			{
				SBUtils.Unit.SetLength(ref Hash, 0);
				SBUtils.Unit.SetLength(ref Result, Needed);
				//  initialize
				int HashSize = SBPGPMD.Unit.MDGetDigestSize(this.FHashAlgorithm);
				// Number of blocks, rounded up: Needed 32 with a 20-byte hash gives c = 2.
				int c = (Needed - 1) / HashSize + 1;

				PKey = SBPGPUtils.Unit.EncodePassword(Passphrase);
				int PKeyLen = PKey == null ? 0 : PKey.Length;
				// Room for up to c - 1 leading zeros, the 8-byte salt and the encoded passphrase,
				// which is enough for every case below.
				SBUtils.Unit.SetLength(ref Hashed, PKeyLen + c - 1 + 8);

				switch (FType)
				{
					case 0:
						{
							//  prepare hash value
							for (int i = 0; i <= c - 1; i++)
							{
								// Writes the i leading zero bytes for this block; the passphrase
								// is copied right after them.
								for (int j = 0; j <= i - 1; j++)
								{
									Hashed[j] = 0;
								}

								if (PKeyLen > 0)
								{
									SBUtils.Unit.SBMove(PKey, 0, Hashed, i, PKeyLen);
								}
								
								Hash = SBPGPMD.Unit.MDHash(this.FHashAlgorithm, Hashed, PKeyLen + i);

								// Full blocks copy the whole digest. The final partial block
								// copies Needed % HashSize bytes: with Needed 32 and HashSize 20,
								// block 1 copies 12 bytes at offset 20.
								if ((i + 1) * HashSize <= Needed)
								{
									SBUtils.Unit.SBMove(Hash, 0, Result, i * HashSize, HashSize);
								}
								else
								{
									SBUtils.Unit.SBMove(Hash, 0, Result, i * HashSize, Needed % HashSize);
								}
							}
						}
						break;

					case 1:
						{
							// hash
							for (int i = 0; i <= c - 1; i++)
							{
								// prepare hash value
								for (int j = 0; j <= i - 1; j++)
								{
									Hashed[j] = 0;
								}

								// Salted form: the hash input is the zero prefix, then the 8 salt
								// bytes, then the passphrase.
								SBUtils.Unit.SBMove(this.FSalt, 0, Hashed, i, 8);

								if (PKeyLen > 0)
								{
									SBUtils.Unit.SBMove(PKey, 0, Hashed, i + 8, PKeyLen);
								}

								Hash = SBPGPMD.Unit.MDHash(this.FHashAlgorithm, Hashed, PKeyLen + 8 + i);

								if ((i + 1) * HashSize <= Needed)
								{
									SBUtils.Unit.SBMove(Hash, 0, Result, i * HashSize, HashSize);
								}
								else
								{
									SBUtils.Unit.SBMove(Hash, 0, Result, i * HashSize, Needed % HashSize);
								}
							}
						}
						break;

					case 3:
						{

							for (int i = 0; i <= c - 1; i++)
							{
								// prepare hash value
								for (int j = 0; j <= i - 1; j++)
								{
									Hashed[j] = 0;
								}

								// A fresh hash context is made for each block.
								SBPGPMD.Unit.MDInitialize(ref H, this.FHashAlgorithm);

								if (i > 0)
								{
									// The zero prefix is hashed first, because the next step
									// overwrites the start of Hashed with salt and passphrase.
									H.Update(Hashed, 0, i);
								}

								SBUtils.Unit.SBMove(this.FSalt, 0, Hashed, 0, 8);

								if (PKeyLen > 0)
								{
									SBUtils.Unit.SBMove(PKey, 0, Hashed, 8, PKeyLen);
								}

								// Count 96 (0x60) decodes to (16 + 0) << (6 + 6) = 65536 bytes of
								// salt and passphrase to be hashed.
								int StuffedLen = (16 + (this.FCount & 15)) << (int)(((uint)this.FCount >> 4) + 6);

								// Feeds whole salt-plus-passphrase copies while more than one copy
								// remains, then a final prefix of StuffedLen bytes. With 65536 and
								// a 10-byte passphrase, 3640 copies of 18 bytes are fed and then
								// 16 bytes.
								while (StuffedLen > (8 + PKeyLen))
								{
									H.Update(Hashed, 0, 8 + PKeyLen);
									StuffedLen = StuffedLen - 8 - PKeyLen;
								}
								
								if (StuffedLen > 0)
								{
									H.Update(Hashed, 0, StuffedLen);
								}
								
								Hash = SBPGPMD.Unit.MDFinalize(ref H);

								if ((i + 1) * HashSize <= Needed)
								{
									SBUtils.Unit.SBMove(Hash, 0, Result, i * HashSize, HashSize);
								}
								else
								{
									SBUtils.Unit.SBMove(Hash, 0, Result, i * HashSize, Needed % HashSize);
								}
							}
						}
						break;
					
					
					default:
						{

							// Types 100 to 110 get a separate "Unsupported" message; every other
							// unknown type is reported as invalid.
							if (FType >= 100 && FType <= 110)
							{
								throw new SBPGPExceptions.EElPGPInvalidS2KException("Unsupported S2K type");
							}
							else
							{
								throw new SBPGPExceptions.EElPGPInvalidS2KException("Invalid S2K type");
							}

						}
				}
				// Overwrites the last digest with zeros before the arrays are released.
				if (Hash != null)
				{
					for (int i = 0; i < Hash.Length; i++)
					{
						Hash[i] = 0;
					}
				}
			}
			finally
			{
				SBUtils.Unit.ReleaseArrays(ref Hash, ref Hashed);
				SBUtils.Unit.ReleaseArray(ref PKey);
			}
			return Result;
		}

		public byte S2KType
		{
			get
			{
				return FType;
			}
			set
			{
				this.FType = value;
			}
		}

		public byte[] Salt
		{
			get
			{
				return this.FSalt;
			}

			// Stores the new salt through SetSalt. Parse and Assign later copy exactly 8 bytes
			// into this array.
			set
			{
				TElPGPS2K _this = this;
				_this.SetSalt(value);
			}
		}


		public byte Count
		{
			get
			{
				return this.FCount;
			}
			set
			{
				this.FCount = value;
			}
		}

		public int HashAlgorithm
		{
			get
			{
				return this.FHashAlgorithm;
			}
			set
			{
				this.FHashAlgorithm = value;
			}

		}
	}
}
