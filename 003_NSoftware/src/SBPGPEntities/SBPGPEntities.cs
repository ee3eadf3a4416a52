/*
 * Models packet bodies as objects that can be loaded from and saved back to bytes. TElPGPEntity
 * keeps the packet type and two byte arrays. FBuffer collects incoming body bytes through
 * LoadBodyChunk until the last chunk makes BodyLoaded parse it. FInternalBuffer is filled by
 * BeforeSave and drained in caller-sized pieces by SaveBodyChunk. LoadFromStream and SaveToStream
 * briefly swap a stream adapter in as the read or write callback around Load or Save, then put the
 * old callback back. __Global maps packet tag numbers to entity classes for creating and cloning
 * entities.
 */
using System;
using System.IO;

using SBUtils;
using System.Collections.Generic;

using SBBaseClasses;
using SBTypes;
using SBPGPExceptions;
using SBConstants;
using SBProgress;
using SBCrypto;
using SBPGPUtils;
using SBPGPKeys;
using SBPGPTypes;
using SBPGPConstants;
using SBPGPEntities;
using SBPGPDecode;
using SBPGPStreamIO;
using SBPGPReaders;
using SBPGPRingReaders;
using SBPGPWriters;
using SBPGPRingWriters;
using SBPGPExtKeys;

namespace SBPGPEntities
{
	public partial class TElPGPEntity : TSBDisposableBase
	{
        protected internal bool FOldPacket;
        protected internal byte FPacketType;
        protected internal int FPacketSize;
        /// <summary>
        /// Body bytes collected during a load: LoadBodyChunk appends each chunk here and the
        /// subclasses' BodyLoaded parses it from offset 0.
        /// </summary>
        protected internal byte[] FBuffer;
        /// <summary>
        /// Serialized body built by BeforeSave; SaveBodyChunk consumes it from the front until it
        /// is empty.
        /// </summary>
        protected internal byte[] FInternalBuffer;
        protected internal bool FSavingToStream;
        protected internal Stream FStream;
        protected internal object FReadUserData;
        protected internal object FWriteUserData;
        protected internal uint FWriteFlags;
        protected internal TSBPGPReadEvent FOnRead;
        protected internal TSBPGPWriteEvent FOnWrite;
        protected internal TNotifyEvent FOnFinish;
        protected internal bool FAsyncMode;
        protected internal TSBPGPLoadState FLoadState;
        protected internal uint FBytesNeeded;
        protected internal bool FLoading;
        protected internal bool FForceUndefLenProcessing;
        /// <summary>
        /// Hook with no work in the base class; subclasses may override it.
        /// </summary>
        protected internal virtual void BeforeLoad()
        {
        }
        /// <summary>
        /// Called by LoadBodyChunk only when the final chunk has been appended, so overrides can
        /// assume FBuffer holds the whole body.
        /// </summary>
        protected internal virtual void BodyLoaded()
        {
        }
        /// <summary>
        /// Base version resets the size and empties FInternalBuffer; the subclasses shown here
        /// override it and build FInternalBuffer themselves without calling this version.
        /// </summary>
        protected internal virtual void BeforeSave()
        {
	        FPacketSize = 0;
            SBUtils.__Global.SetLength(ref FInternalBuffer, 0);
        }
        /// <summary>
        /// Hands out FInternalBuffer in pieces of at most Size bytes; Buffer must have room for
        /// Size bytes. Example: 20 bytes pending and Size 8 gives 8 (Last false, 12 kept), then 8
        /// (4 kept), then 4 with Last true. When exactly Size bytes are pending, the else branch
        /// returns them all with Last true. An empty or null buffer returns 0 with Last true.
        /// </summary>
        protected internal virtual int SaveBodyChunk(ref byte[] Buffer, int Size, ref bool Last)
        {
            byte[] Arr = null; int Result = 0;
	        if ((FInternalBuffer != null ? FInternalBuffer.Length : 0) > Size)
	        {
                SBUtils.__Global.SBMove(FInternalBuffer, 0, Buffer, 0, Size);
                // The unsent tail goes into a new array, so the next call again starts reading at
                // index 0.
                SBUtils.__Global.SetLength(ref Arr, (FInternalBuffer != null ? FInternalBuffer.Length : 0) - Size);
                SBUtils.__Global.SBMove(FInternalBuffer, Size, Arr, 0, Arr != null ? Arr.Length : 0);
                FInternalBuffer = Arr;
		        Result = Size;
                Last = false;
	        }
	        else
	        {
		        Result = FInternalBuffer != null ? FInternalBuffer.Length : 0;
                SBUtils.__Global.SBMove(FInternalBuffer, 0, Buffer, 0, Result);
                SBUtils.__Global.SetLength(ref FInternalBuffer, 0);
                Last = true;
	        }
	        return Result;
        }
        /// <summary>
        /// Grows FBuffer by the chunk length and copies the chunk onto the end, so FBuffer keeps
        /// growing across calls. A null chunk adds nothing but can still trigger BodyLoaded when
        /// ALastChunk is set.
        /// </summary>
        protected internal virtual void LoadBodyChunk(byte[] Buffer, bool ALastChunk = false)
        {
            int OldPacketSize = FBuffer != null ? FBuffer.Length : 0;
	        SBUtils.__Global.SetLength(ref FBuffer, OldPacketSize + (Buffer != null ? Buffer.Length : 0));
            SBUtils.__Global.SBMove(Buffer, 0, FBuffer, OldPacketSize, Buffer != null ? Buffer.Length : 0);
	        if (ALastChunk)
	        {
		        BodyLoaded();
	        }
        }
        /// <summary>
        /// The base class accepts no packet type; each subclass accepts only its own tag.
        /// </summary>
        protected internal virtual bool IsValidType(byte PacketType)
        {
            bool Result = false;
        	return Result;
        }
        /// <summary>
        /// Pulls up to MaxSize bytes from the OnRead callback. In async mode the callback is called
        /// once and writes straight into the caller's Buffer. Otherwise the callback is called
        /// repeatedly into a scratch buffer, and each piece is copied on at CurPos until the
        /// callback sets Last or MaxSize is used up. Example: MaxSize 100, pieces of 60 then 40
        /// give Written 100. With no handler, Written stays 0 and Last becomes true.
        /// </summary>
        protected internal void DoRead(ref byte[] Buffer, int MaxSize, ref int Written, ref bool Last)
        {
            byte[] localBuffer = null;
            try
            {
                Written = 0;
                if (AsyncMode)
                {
                    if (FOnRead != null)
                    {
                        FOnRead(this, FReadUserData, ref Buffer, MaxSize, ref Written, ref Last);
                    }
                    else
                    {
                        Last = true;
                    }
                }
                else
                {
                    if (FOnRead != null)
                    {
                        int CurPos = 0;
                        SBUtils.__Global.SetLength(ref localBuffer, MaxSize);
                        do
                        {
                            // Last is cleared before every call, so only the callback can end the
                            // loop early.
                            int CurWritten = 0; Last = false;
                            // Each call is offered the MaxSize that remains, which shrinks as
                            // pieces arrive, so the total never exceeds the caller's limit.
                            FOnRead(this, FReadUserData, ref localBuffer, MaxSize, ref CurWritten, ref Last);
                            SBUtils.__Global.SBMove(localBuffer, 0, Buffer, CurPos, CurWritten);
                            CurPos += CurWritten;
                            MaxSize -= CurWritten;
                            Written += CurWritten;
                        }
                        while (!((Last) || (MaxSize <= 0)));
                    }
                    else
                    {
                        Last = true;
                    }
                }
            }
            finally
            {
                // Runs even if the callback throws, so the scratch array is always released.
                SBUtils.__Global.ReleaseArray(ref localBuffer);
            }
        }
        /// <summary>
        /// Passes the bytes to the OnWrite handler; with no handler attached, the data is dropped
        /// without any error.
        /// </summary>
        protected internal void DoWrite(byte[] Buffer, int Index, int Size)
        {
            if (FOnWrite != null)
            {
        		FOnWrite(this, FWriteUserData, Buffer, Index, Size);
            }
        }
	    //Constructor/Destructor
        public TElPGPEntity() : base()
        {
            FOldPacket = false;
            FWriteFlags = 0;
            FAsyncMode = false;
            FPacketType = 0;
            FForceUndefLenProcessing = false;
        }
        /// <summary>
        /// Releases both byte arrays and drops the stream and user-data references before the base
        /// class tears down.
        /// </summary>
        public override void Destroy()
        {
            SBUtils.__Global.ReleaseArray(ref FBuffer);
            SBUtils.__Global.ReleaseArray(ref FInternalBuffer);
            FStream = null;
            FReadUserData = null;
            FWriteUserData = null;

            base.Destroy();
        }

        //Methods
        public virtual void Assign(object Source)
        {
            // Copies only the packet flags, size and the two byte arrays, taking FInternalBuffer
            // and FBuffer through CloneArray. Event handlers, stream, user data, WriteFlags and
            // AsyncMode are not copied.
            if (!((Source is TElPGPEntity)))
            {
                throw new EElPGPInvalidTypeCastException("Invalid type cast");
            }
            FOldPacket = (Source as TElPGPEntity).FOldPacket;
            FPacketType = (Source as TElPGPEntity).FPacketType;
            FPacketSize = (Source as TElPGPEntity).FPacketSize;
            FInternalBuffer = SBUtils.__Global.CloneArray((Source as TElPGPEntity).FInternalBuffer);
            FBuffer = SBUtils.__Global.CloneArray((Source as TElPGPEntity).FBuffer);
        }
        /// <summary>
        /// Calls Dest.Assign(this), so the destination's most-derived Assign does the copying and
        /// its own type checks.
        /// </summary>
        public virtual void AssignTo(object Dest)
        {
            if (!((Dest is TElPGPEntity)))
            {
                throw new EElPGPInvalidTypeCastException("Invalid type cast");
            }
            (Dest as TElPGPEntity).Assign(this);
        }
        /// <summary>
        /// FOnRead is replaced, not combined. During the load only the stream adapter feeds data,
        /// and any handlers attached through OnRead are restored in the finally block even if Load
        /// throws.
        /// </summary>
        public virtual void LoadFromStream(Stream Stream)
        {
            TSBPGPReadEvent OldReadEvent = FOnRead; 
            TElPGPStreamIO ReadHandler = new TElPGPStreamIO(Stream); 
            FOnRead = new TSBPGPReadEvent(ReadHandler.Read);
            try
            {
                Load(Stream, null);
            }
            finally
            {
                FOnRead = OldReadEvent;
                { object o = ReadHandler; SBUtils.__Global.FreeAndNil(ref o); ReadHandler = (TElPGPStreamIO)o; }
            };
        }
        /// <summary>
        /// Same pattern as LoadFromStream for writing: the stream adapter is the only write handler
        /// while Save runs, and the previous handler comes back afterwards.
        /// </summary>
        public virtual void SaveToStream(Stream Stream)
        {
            TElPGPStreamIO WriteHandler = new TElPGPStreamIO(Stream); 
            TSBPGPWriteEvent OldWriteEvent = FOnWrite;
            FOnWrite = new TSBPGPWriteEvent(WriteHandler.Write);
            try
            {
                Save(Stream, null);
            }
            finally
            {
                FOnWrite = OldWriteEvent;
                { object o = WriteHandler; SBUtils.__Global.FreeAndNil(ref o); WriteHandler = (TElPGPStreamIO)o; }
            };
        }

        //Properties
	    public uint WriteFlags
	    {
            get { return FWriteFlags; }
            set { FWriteFlags = value; }

        }
        
        public bool AsyncMode
        {
            get { return FAsyncMode; }
            set { FAsyncMode = value; }
        }
        
	    public byte PacketType
	    {
		    get { return FPacketType; }
	    }
        
	    public uint BytesLeft
	    {
		    get { return FBytesNeeded; }
	    }
        
        public bool OldPacket
        {
            get { return FOldPacket; }
            set { FOldPacket = value; }
        }
        
        public bool ForceUndefLenProcessing
        {
            get { return FForceUndefLenProcessing; }
            set { FForceUndefLenProcessing = value; }
        }

        /// <summary>
        /// Handlers are combined into one multicast delegate; LoadFromStream and SaveToStream
        /// temporarily overwrite FOnRead and FOnWrite.
        /// </summary>
        public event TSBPGPReadEvent OnRead
        {
            add { FOnRead = Delegate.Combine(FOnRead, value) as TSBPGPReadEvent; }
            remove { FOnRead = Delegate.Remove(FOnRead, value) as TSBPGPReadEvent; }
        }

        public event TSBPGPWriteEvent OnWrite
        {
            add { FOnWrite = Delegate.Combine(FOnWrite, value) as TSBPGPWriteEvent; }
            remove { FOnWrite = Delegate.Remove(FOnWrite, value) as TSBPGPWriteEvent; }
        }
        
        public event TNotifyEvent OnFinish
        {
            add { FOnFinish = Delegate.Combine(FOnFinish, value) as TNotifyEvent; }
            remove { FOnFinish = Delegate.Remove(FOnFinish, value) as TNotifyEvent; }
        }
    }


	/// <summary>
	/// Holds the load-state and revocation-reason constants, block sizes, and the factory that
	/// turns a packet tag into an entity object.
	/// </summary>
	public class __Global
	{
		// PGP load states
		public const TSBPGPLoadState lsHeader = TSBPGPLoadState.lsHeader;
		public const TSBPGPLoadState lsOldPacketLen = TSBPGPLoadState.lsOldPacketLen;
		public const TSBPGPLoadState lsNewPacketLen = TSBPGPLoadState.lsNewPacketLen;
		public const TSBPGPLoadState lsChunk = TSBPGPLoadState.lsChunk;
		public const TSBPGPLoadState lsUndefSizeChunk = TSBPGPLoadState.lsUndefSizeChunk;
		public const TSBPGPLoadState lsLastChunk = TSBPGPLoadState.lsLastChunk;
		public const TSBPGPLoadState lsFinished = TSBPGPLoadState.lsFinished;

		// Revocation reasons
		public const short rrNoReason = 0;
		public const short rrKeySuperseded = 1;
		public const short rrKeyCompromised = 2;
		public const short rrKeyRetired = 3;
		public const short rrUserIDNotValid = 4;

		public const int SB_PGP_BLOCK_SIZE = 65536;		// 64 K
		public const int SB_PGP_PACKET_BLOCK_BASE_SIZE = 13;
		public const int SB_PGP_PACKET_BLOCK_SIZE = 8192;

		/// <summary>
		/// Returns a new entity for a packet tag, or null for any tag not listed here, such as 10,
		/// 15 or 16. Some classes serve two tags: 5 and 7 both give TElPGPSecretKeyEntity, 6 and 14
		/// give TElPGPPublicKeyEntity, and 9 and 18 give TElPGPSymmetricallyEncrypted.
		/// </summary>
		public static TElPGPEntity CreateEntity(byte PktType)
		{
			TElPGPEntity Result;
			switch (PktType)
			{
				case 1:
					Result = new TElPGPPublicKeyEncryptedSessionKeyEntity();
					break;
				case 2:
					Result = new TElPGPSignatureEntity();
					break;
				case 3:
					Result = new TElPGPSymmetricKeyEncryptedSessionKeyEntity();
					break;
				case 4:
					Result = new TElPGPOnePassSignatureEntity();
					break;
				case 5:
					Result = new TElPGPSecretKeyEntity();
					break;
				case 6:
					Result = new TElPGPPublicKeyEntity();
					break;
				case 7:
					Result = new TElPGPSecretKeyEntity();
					break;
				case 8:
					Result = new TElPGPCompressed();
					break;
				case 9:
					Result = new TElPGPSymmetricallyEncrypted();
					break;
				case 11:
					Result = new TElPGPLiteral();
					break;
				case 12:
					Result = new TElPGPTrustEntity();
					break;
				case 13:
					Result = new TElPGPUserIDEntity();
					break;
				case 14:
					Result = new TElPGPPublicKeyEntity();
					break;
				case 17:
					Result = new TElPGPUserAttrEntity();
					break;
				case 18:
					Result = new TElPGPSymmetricallyEncrypted();
					break;
				default:
					Result = null;
					break;
			}
			return Result;
		}

		// Creates new object and assigns all fields from Entity
		public static TElPGPEntity CloneEntity(TElPGPEntity Entity)
		{
            // The class is chosen from the source's FPacketType. For a tag that CreateEntity does
            // not map, Result is null and the Assign call throws a NullReferenceException.
            TElPGPEntity Result = CreateEntity(Entity.FPacketType);
			Result.Assign(Entity);
			return Result;
		}
	}

	/// <summary>
	/// The body is exactly 13 bytes: version, signature class, hash algorithm, public key
	/// algorithm, 8-byte key ID, and the nested byte at index 12.
	/// </summary>
	public class TElPGPOnePassSignatureEntity : TElPGPEntity
	{
        protected internal byte FVersion;
        protected internal byte FSignatureClass;
        protected internal int FHashAlgorithm;
        protected internal int FPublicKeyAlgorithm;
        protected internal byte FNested;
        protected internal override bool IsValidType(byte PacketType)
        {
            bool Result = PacketType == 4;
	        return Result;
        }
        protected internal override void BodyLoaded()
        {
	        // Bodies shorter than 13 bytes are rejected; any bytes past index 12 are ignored.
	        if ((FBuffer != null ? FBuffer.Length : 0) < 13)
	        {
                throw new EElPGPInvalidPacketException("Invalid PGP packet");
	        }
	        FVersion = FBuffer[0];
	        FSignatureClass = FBuffer[1];
	        FHashAlgorithm = FBuffer[2];
	        FPublicKeyAlgorithm = FBuffer[3];
            SBUtils.__Global.SBMove(FBuffer, 4, FKeyID, 0, 8);
            FNested = FBuffer[12];
        }
        protected internal override void BeforeSave()
        {
            // Lays out the same 13 bytes that BodyLoaded reads, so saving a loaded entity gives
            // back its first 13 body bytes.
            SBUtils.__Global.SetLength(ref FInternalBuffer, 13);
	        FInternalBuffer[0] = FVersion;
	        FInternalBuffer[1] = FSignatureClass;
	        FInternalBuffer[2] = (byte)FHashAlgorithm;
	        FInternalBuffer[3] = (byte)FPublicKeyAlgorithm;
            SBUtils.__Global.SBMove(FKeyID, 0, FInternalBuffer, 4, 8);
	        // The last byte carries FNested, as set by the caller or read from a loaded packet.
	        FInternalBuffer[12] = FNested;
        }
	    /// <summary>
	    /// Starts as an 8-byte array. The KeyID setter can replace it with any array, but
	    /// BeforeSave, BodyLoaded and Assign always move exactly 8 bytes.
	    /// </summary>
	    protected internal byte[] FKeyID = new byte[8];
	    //Constructor/Destructor
        public TElPGPOnePassSignatureEntity():base()
        {
            FPacketType = 4;
            // New entities default the nested byte to 1.
            FNested = 1;
        }
        public override void Destroy()
        {
            base.Destroy();  
        }

        //Methods
        public override void Assign(object Source)
        {
            // base.Assign runs first and already rejects non-entities; the second check then
            // rejects entities of another subclass after the base fields have been copied.
            base.Assign(Source);
	        if (!((Source is TElPGPOnePassSignatureEntity)))
	        {
		        throw new EElPGPInvalidTypeCastException("Invalid type cast");
	        }
	        FVersion = (Source as TElPGPOnePassSignatureEntity).FVersion;
	        FSignatureClass = (Source as TElPGPOnePassSignatureEntity).FSignatureClass;
	        FHashAlgorithm = (Source as TElPGPOnePassSignatureEntity).FHashAlgorithm;
	        FPublicKeyAlgorithm = (Source as TElPGPOnePassSignatureEntity).FPublicKeyAlgorithm;
	        FNested = (Source as TElPGPOnePassSignatureEntity).FNested;
            SBUtils.__Global.SetLength(ref FBuffer, (Source as TElPGPOnePassSignatureEntity).FBuffer != null ? (Source as TElPGPOnePassSignatureEntity).FBuffer.Length : 0);
	        SBUtils.__Global.SBMove((Source as TElPGPOnePassSignatureEntity).FBuffer,0,FBuffer,0,FBuffer!= null ? FBuffer.Length:0);
            SBUtils.__Global.SBMove((Source as TElPGPOnePassSignatureEntity).FKeyID, 0, FKeyID, 0, 8);

        }
        public override void AssignTo(object Dest)
        {
	        if (!((Dest is TElPGPOnePassSignatureEntity)))
	        {
		        throw new EElPGPInvalidTypeCastException("Invalid type cast");
	        }
	        (Dest as TElPGPOnePassSignatureEntity).Assign(this);
        }

        //Properties
        public byte SignatureClass
        {
            get { return FSignatureClass; }
            set { FSignatureClass = value; }
        }
        
        public int HashAlgorithm
        {
            get { return FHashAlgorithm; }
            set { FHashAlgorithm = value; }
        }
        
        public int PublicKeyAlgorithm
        {
            get { return FPublicKeyAlgorithm; }
            set { FPublicKeyAlgorithm = value; }
        }

        public byte[] KeyID
        {
            get { return FKeyID; }
            set { FKeyID = value; }
        }
        
        public byte Version
        {
            get { return FVersion; }
            set { FVersion = value; }
        }
        
        public byte Nested
        {
            get { return FNested; }
            set { FNested = value; }
        }

	}

	/// <summary>
	/// Body layout: one version byte (2 or 3), an 8-byte key ID, one algorithm byte, then key
	/// material whose shape depends on that algorithm.
	/// </summary>
	public class TElPGPPublicKeyEncryptedSessionKeyEntity : TElPGPEntity
	{
        protected internal byte FVersion;
        protected internal int FPublicKeyAlgorithm;
        protected internal TSBPGPEncryptedSymmetricKey FEncryptedKey;
        protected internal override bool IsValidType(byte PacketType)
        {
            bool Result = PacketType == 1;
	        return Result;
        }
        protected internal override void BodyLoaded()
        {
	        // Pos is the read offset into FBuffer, and b counts the bytes left after Pos; every
	        // step advances one and shrinks the other.
	        int Pos = 0; int b = FBuffer != null ? FBuffer.Length : 0;

	        if (b < 1)
	        {
                throw new EElPGPInvalidPacketException("Invalid PGP packet");
	        }
	        FVersion = FBuffer[Pos];
	        Pos++;
            b--;

            if (FVersion != 2 && FVersion != 3)
	        {
                throw new EElPGPInvalidPacketException("Unknown PGP packet version");
	        }
            // Nine bytes are needed next: the 8-byte key ID plus the algorithm byte.
            if (b < 9)
	        {
                throw new EElPGPInvalidPacketException("Invalid PGP packet");
	        }
            SBUtils.__Global.SBMove(FBuffer, Pos, FKeyID, 0, 8);
	        FPublicKeyAlgorithm = FBuffer[Pos+8];
            Pos += 9;
            b -= 9;
	        switch (FPublicKeyAlgorithm)
	        {
		        case 1:
		        case 2:
            	{
                    // Copies the Sz bytes at Pos, as measured by MPIntSize against the b remaining
                    // bytes, unchanged into Value0.
                    int Sz = SBPGPUtils.__Global.MPIntSize(FBuffer, Pos, b);
                    SBUtils.__Global.SetLength(ref FEncryptedKey.Value0, Sz);
                    SBUtils.__Global.SBMove(FBuffer, Pos, FEncryptedKey.Value0, 0, Sz);
                    break;
                }
		        case 18:
		        {
                    int Sz = SBPGPUtils.__Global.MPIntSize(FBuffer, Pos, b);
                    SBUtils.__Global.SetLength(ref FEncryptedKey.Value0, Sz);
                    SBUtils.__Global.SBMove(FBuffer, Pos, FEncryptedKey.Value0, 0, Sz);
                    Pos += Sz; b -= Sz;
                    // The length byte and the bytes it announces must both fit. Example: b = 5
                    // accepts a length byte of 4 (needs 5) but rejects 5 (needs 6).
                    if (((b < 1) || (b < FBuffer[Pos] + 1)))
        	        {
                        throw new EElPGPInvalidPacketException("Invalid PGP packet");
        	        }
                    // Value1 takes the bytes after the length byte, so the prefix itself is not
                    // stored.
                    Sz = FBuffer[Pos];
                    SBUtils.__Global.SetLength(ref FEncryptedKey.Value1, Sz);
                    SBUtils.__Global.SBMove(FBuffer, Pos + 1, FEncryptedKey.Value1, 0, Sz);
        	        break;
		        }
		        case 20:
		        case 16:
            	{
                    int Sz = SBPGPUtils.__Global.MPIntSize(FBuffer, Pos, b);
                    SBUtils.__Global.SetLength(ref FEncryptedKey.Value0, Sz);
                    SBUtils.__Global.SBMove(FBuffer, Pos, FEncryptedKey.Value0, 0, Sz);
                    Pos += Sz; b -= Sz;
                    // The second value is measured from just past the first, and its bytes go into
                    // Value1.
                    Sz = SBPGPUtils.__Global.MPIntSize(FBuffer, Pos, b);
                    SBUtils.__Global.SetLength(ref FEncryptedKey.Value1, Sz);
                    SBUtils.__Global.SBMove(FBuffer, Pos, FEncryptedKey.Value1, 0, Sz);
		        	break;
			    }
        		// Any other algorithm number fails the load; the header fields parsed before this
        		// point stay set.
        		default:
                    throw new EElPGPInvalidPacketException("Unknown Public Key algorithm");
	        }
        }
        /// <summary>
        /// Writes the 10-byte header, then the algorithm-specific key material, mirroring
        /// BodyLoaded. For an algorithm not listed, only the 10-byte header is produced.
        /// </summary>
        protected internal override void BeforeSave()
        {
            SBUtils.__Global.SetLength(ref FInternalBuffer, 10);
	        FInternalBuffer[0] = FVersion;
            SBUtils.__Global.SBMove(FKeyID, 0, FInternalBuffer, 1, 8);
	        FInternalBuffer[9] = (byte)FPublicKeyAlgorithm;
	        switch (FPublicKeyAlgorithm)
	        {
		        case 1:
		        case 2:
            	{
		        	// Total length is header plus Value0. Example: a 130-byte Value0 gives 140
		        	// bytes.
		        	int Sz = (FEncryptedKey.Value0 != null ? FEncryptedKey.Value0.Length : 0) + 10;

                    SBUtils.__Global.SetLength(ref FInternalBuffer, Sz);
                    SBUtils.__Global.SBMove(FEncryptedKey.Value0, 0, FInternalBuffer, 10, Sz - 10);
		        	break;
                }
		        case 18:
		        {
		        	// SzPos is where the length byte goes. Example: Value0 of 34 bytes and Value1
		        	// of 48 give SzPos 44 and a total of 44 + 1 + 48 = 93 bytes, with Value1 at
		        	// indexes 45 to 92.
		        	int SzPos = (FEncryptedKey.Value0 != null ? FEncryptedKey.Value0.Length : 0) + 10;
		        	int Sz = SzPos + 1 + (FEncryptedKey.Value1 != null ? FEncryptedKey.Value1.Length : 0);

                    SBUtils.__Global.SetLength(ref FInternalBuffer, Sz);
                    SBUtils.__Global.SBMove(FEncryptedKey.Value0, 0, FInternalBuffer, 10, SzPos - 10);
                    // The (byte) cast keeps only the low 8 bits of the length, so a Value1 longer
                    // than 255 bytes is written with a length byte that does not match its size.
                    FInternalBuffer[10 + (FEncryptedKey.Value0 != null ? FEncryptedKey.Value0.Length : 0)] = (byte)(FEncryptedKey.Value1 != null ? FEncryptedKey.Value1.Length : 0);
                    SBUtils.__Global.SBMove(FEncryptedKey.Value1, 0, FInternalBuffer, 10 + 1 + (FEncryptedKey.Value0 != null ? FEncryptedKey.Value0.Length : 0), FEncryptedKey.Value1 != null ? FEncryptedKey.Value1.Length : 0);

		        	break;
                }
		        case 20:
		        case 16:
		        {
		        	int SzPos = 10;
		        	int Sz = (FEncryptedKey.Value0 != null ? FEncryptedKey.Value0.Length : 0);

                    // The buffer is grown twice, first for Value0 after the header and then for
                    // Value1 appended right after it, with no separator between them.
                    SBUtils.__Global.SetLength(ref FInternalBuffer, Sz + SzPos);
                    SBUtils.__Global.SBMove(FEncryptedKey.Value0, 0, FInternalBuffer, SzPos, Sz);
                    SzPos += Sz;
		            Sz = (FEncryptedKey.Value1 != null ? FEncryptedKey.Value1.Length : 0);
                    SBUtils.__Global.SetLength(ref FInternalBuffer, Sz+SzPos);
                    SBUtils.__Global.SBMove(FEncryptedKey.Value1, 0, FInternalBuffer, SzPos, Sz);
		        	break;
                }
	        }
        }
	    /// <summary>
	    /// Fixed 8-byte key ID that BodyLoaded and Assign fill in place.
	    /// </summary>
	    protected internal byte[] FKeyID = new byte[8];
        /// <summary>
        /// Returns a new 8-byte copy, unlike the public KeyID getter, which hands out the field
        /// array itself.
        /// </summary>
        protected internal byte[] GetKeyID()
        {
            byte[] Result = new byte[8];
	        SBUtils.__Global.SBMove(FKeyID, 0, Result, 0, 8);
	        return Result;
        }
        /// <summary>
        /// Copies 8 bytes into the existing array, so value must hold at least 8 bytes.
        /// </summary>
        protected internal void SetKeyID(byte[] value)
        {
	        SBUtils.__Global.SBMove(value, 0, FKeyID, 0, 8);
        }
	    //Constructor/Destructor
        public TElPGPPublicKeyEncryptedSessionKeyEntity():base()
        {
            FPacketType = 1;
            // New entities default to version 3.
            FVersion = 3;
        }
        public override void Destroy()
        {
            base.Destroy();  
        }

        //Methods
        public override void Assign(object Source)
        {
            // The session key parts and FBuffer are taken through CloneArray, replacing whatever
            // arrays this object held before.
            base.Assign(Source);
	        if (!((Source is TElPGPPublicKeyEncryptedSessionKeyEntity)))
	        {
		        throw new EElPGPInvalidTypeCastException("Invalid type cast");
	        }
            SBUtils.__Global.SBMove((Source as TElPGPPublicKeyEncryptedSessionKeyEntity).FKeyID, 0, FKeyID, 0, 8);
	        FPublicKeyAlgorithm = (Source as TElPGPPublicKeyEncryptedSessionKeyEntity).FPublicKeyAlgorithm;
	        FVersion = (Source as TElPGPPublicKeyEncryptedSessionKeyEntity).FVersion;
	        FEncryptedKey.Value0 = SBUtils.__Global.CloneArray((Source as TElPGPPublicKeyEncryptedSessionKeyEntity).FEncryptedKey.Value0);
	        FEncryptedKey.Value1 = SBUtils.__Global.CloneArray((Source as TElPGPPublicKeyEncryptedSessionKeyEntity).FEncryptedKey.Value1);
            FBuffer = SBUtils.__Global.CloneArray((Source as TElPGPPublicKeyEncryptedSessionKeyEntity).FBuffer);
        }
        public override void AssignTo(object Dest)
        {
	        if (!((Dest is TElPGPPublicKeyEncryptedSessionKeyEntity)))
	        {
		        throw new EElPGPInvalidTypeCastException("Invalid type cast");
	        }
	        (Dest as TElPGPPublicKeyEncryptedSessionKeyEntity).Assign(this);
        }
	    //Properties

        public byte[] KeyID
        {
            get { return FKeyID; }
            set { FKeyID = value; }
        }
        
        public int PublicKeyAlgorithm
        {
            get { return FPublicKeyAlgorithm; }
            set { FPublicKeyAlgorithm = value; }
        }

        public TSBPGPEncryptedSymmetricKey EncryptedKey
        {
            get { return FEncryptedKey; }
            set { FEncryptedKey = value; }
        }
	}

    /// <summary>
    /// Body layout: version byte (must be 4), symmetric algorithm byte, S2K specifier bytes, then
    /// the encrypted session key filling the rest of the body.
    /// </summary>
    public class TElPGPSymmetricKeyEncryptedSessionKeyEntity : TElPGPEntity
    {
        protected internal byte FVersion;
        protected internal int FSymmetricAlgorithm;
        protected internal byte[] FEncryptedKey;
        protected internal TElPGPS2K FS2K;
        protected internal override bool IsValidType(byte PacketType)
        {
            bool Result = PacketType == 3;
            return Result;
        }
        /// <summary>
        /// Example: a 15-byte body leaves b = 13 after the two leading bytes. If the S2K takes 11
        /// of them, the encrypted key is the last 2 bytes, and it may be empty.
        /// </summary>
        protected internal override void BodyLoaded()
        {
	        int Pos = 0;
            int b = FBuffer != null ? FBuffer.Length : 0;
	        if (b < 1)
	        {
                throw new EElPGPInvalidPacketException("Invalid PGP packet");
	        }
	        FVersion = FBuffer[Pos];
	        Pos++;
	        b--;
	        if (FVersion != 4)		        // only version 4 supported
	        {
                throw new EElPGPInvalidPacketException("Unknown PGP packet version");
	        }
	        if (b < 1)
	        {
                throw new EElPGPInvalidPacketException("Invalid PGP packet");
	        }
	        FSymmetricAlgorithm = FBuffer[Pos];
	        Pos++;
	        b--;
	        // FS2K.Load reads from Pos and reports how many bytes it used. A negative count, or
	        // more than the b bytes left, rejects the packet.
	        int Sz = FS2K.Load(FBuffer, Pos);
	        if ((Sz < 0) || (Sz > b))
	        {
                throw new EElPGPInvalidPacketException("Invalid PGP packet");
	        }
	        Pos = Pos + Sz;
	        b = b - Sz;
            SBUtils.__Global.SetLength(ref FEncryptedKey, b);
            SBUtils.__Global.SBMove(FBuffer, Pos, FEncryptedKey, 0, b);
        }
        /// <summary>
        /// Builds version, algorithm, S2K bytes and encrypted key one after another; the temporary
        /// S2K array is released in the finally block even if building fails.
        /// </summary>
        protected internal override void BeforeSave()
        {
            byte[] s2kdata = null;
	        try
	        {
                s2kdata = FS2K.Write();
	            int a = s2kdata != null ? s2kdata.Length : 0; 
                int b = FEncryptedKey != null ? FEncryptedKey.Length : 0;
                SBUtils.__Global.SetLength(ref FInternalBuffer, 2 + a + b);
	            FInternalBuffer[0] = FVersion;
	            FInternalBuffer[1] = (byte)FSymmetricAlgorithm;
                SBUtils.__Global.SBMove(s2kdata, 0, FInternalBuffer, 2, a);
                SBUtils.__Global.SBMove(FEncryptedKey, 0, FInternalBuffer, 2 + a, b);
	        }
	        finally
	        {
                SBUtils.__Global.ReleaseArray(ref s2kdata);
	        }
        }

        /// <summary>
        /// Stores the result of CloneArray rather than the caller's array reference; the
        /// EncryptedKey getter still returns the stored field directly.
        /// </summary>
        protected internal void SetEncryptedKey(byte[] EncKey)
        {
            FEncryptedKey = SBUtils.__Global.CloneArray(EncKey);
        }
        //Constructor/Destructor
        public TElPGPSymmetricKeyEncryptedSessionKeyEntity():base()
        {
            // The S2K object is created here and freed in Destroy; Assign copies into it instead
            // of replacing it.
            FS2K = new TElPGPS2K();
            FPacketType = 3;
            FVersion = 4;
        }
        public override void Destroy()
        {
            object o;
            o = FS2K; 
            SBUtils.__Global.FreeAndNil(ref o); 
            FS2K = (TElPGPS2K)o;
            SBUtils.__Global.ReleaseArray(ref FEncryptedKey);
            base.Destroy();  
        }
        //Methods
        public override void Assign(object Source)
        {
            // The encrypted key and FBuffer are resized and copied in full, and the S2K settings
            // are copied into this entity's own S2K object.
            base.Assign(Source);
	        if (!((Source is TElPGPSymmetricKeyEncryptedSessionKeyEntity)))
	        {
		        throw new EElPGPInvalidTypeCastException("Invalid type cast");
	        }
	        FVersion = (Source as TElPGPSymmetricKeyEncryptedSessionKeyEntity).FVersion;
	        FSymmetricAlgorithm = (Source as TElPGPSymmetricKeyEncryptedSessionKeyEntity).FSymmetricAlgorithm;
            SBUtils.__Global.SetLength(ref FEncryptedKey, (Source as TElPGPSymmetricKeyEncryptedSessionKeyEntity).FEncryptedKey != null ? (Source as TElPGPSymmetricKeyEncryptedSessionKeyEntity).FEncryptedKey.Length : 0);
            SBUtils.__Global.SBMove((Source as TElPGPSymmetricKeyEncryptedSessionKeyEntity).FEncryptedKey, 0, FEncryptedKey, 0, FEncryptedKey != null ? FEncryptedKey.Length : 0);
            SBUtils.__Global.SetLength(ref FBuffer, (Source as TElPGPSymmetricKeyEncryptedSessionKeyEntity).FBuffer != null ? (Source as TElPGPSymmetricKeyEncryptedSessionKeyEntity).FBuffer.Length : 0);
            SBUtils.__Global.SBMove((Source as TElPGPSymmetricKeyEncryptedSessionKeyEntity).FBuffer, 0, FBuffer, 0, FBuffer != null ? FBuffer.Length : 0);
            FS2K.Assign((Source as TElPGPSymmetricKeyEncryptedSessionKeyEntity).FS2K);
        }
        public override void AssignTo(object Dest)
        {
	        if (!((Dest is TElPGPSymmetricKeyEncryptedSessionKeyEntity)))
	        {
		        throw new EElPGPInvalidTypeCastException("Invalid type cast");
	        }
	        (Dest as TElPGPSymmetricKeyEncryptedSessionKeyEntity).Assign(this);
        }

        //Properties
        public int SymmetricAlgorithm
        {
            get { return FSymmetricAlgorithm; }
            set { FSymmetricAlgorithm = value; }
        }
        
        public byte[] EncryptedKey
        {
            get { return FEncryptedKey; }
            set { SetEncryptedKey(value); }
        }
        
        /// <summary>
        /// Read-only reference to the owned S2K object; callers change its settings in place, and
        /// BeforeSave serializes whatever it holds then.
        /// </summary>
        public TElPGPS2K S2K
        {
            get { return FS2K; }
        }

    }
}
