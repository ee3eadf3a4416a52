/*
 * Verifies an OpenPGP cleartext-signed message and writes its signed text to the output.
 * DataAvailable pulls input and converts any non-UTF-8 encoding to UTF-8 through FUnicodeSpool.
 * ProcessBlock then drives a state machine: HandleHeaders finds the cleartext marker line and
 * collects the header lines, CreateHashContexts builds hash pools from the Hash headers, and
 * HandleSignedData canonicalizes, hashes and outputs each line until a line starts with two
 * dashes. From then on the embedded dearmoring stream reads the rest through
 * OnDearmoringStreamRead and collects the binary signature in FSignatures. When it finishes,
 * CheckSignatures parses those bytes with a stream processor, reports the key IDs, verifies each
 * signature against the keyring, reports the results and finalizes.
 */
using System;

using SBUtils;
using SBTypes;
using SBBaseClasses;
using SBPGPEntities;
using SBPGPExceptions;
using SBPGPUtils;
using SBPGPKeys;
using SBHashFunction;
using SBPGPMD;
using SBStrUtils;
using SBStringList;
using SBPGPConstants;
using SBLists;

using static SBUtils.__Global;
using static SBBaseClasses.__Global;
using static SBPGPUtils.__Global;
using static SBStrUtils.__Global;

namespace SBPGPStreams
{
	public class TElPGPClearTextVerifyingStream : TElPGPStream
	{
		/// <summary>
		/// Value of FInputEncoding meaning the input is already UTF-8 and needs no conversion; it
		/// is also the default set in the constructor.
		/// </summary>
		private const int PGP_SE_UTF8 = 2;

		/// <summary>
		/// Parser states held in FState: PREHASH waits for the cleartext marker line, HEADERS
		/// collects header lines, HASH hashes signed text, SIGNATURE feeds the dearmoring stream
		/// and DONE follows its finish. They advance only in this order.
		/// </summary>
		private const int PGP_VSS_PREHASH = 0;

		private const int PGP_VSS_HEADERS = 1;

		private const int PGP_VSS_HASH = 2;

		private const int PGP_VSS_SIGNATURE = 3;

		private const int PGP_VSS_DONE = 255;

		/// <summary>
		/// OpenPGP packet tag of a signature packet; OnProcessorPacket accepts it and PGP_ET_EOF,
		/// and rejects every other packet type.
		/// </summary>
		private const byte PGP_ET_SIGNATURE = 2;

		private const byte PGP_ET_EOF = 10;

		/// <summary>
		/// OpenPGP hash algorithm ID for MD5, used when no Hash header is present.
		/// </summary>
		private const int PGP_HA_MD5 = 1;

		private const int PGP_KF_SIGNING = 0;

		/// <summary>
		/// Hashes the canonical signed text: lines joined by CR LF, trailing spaces, tabs and CRs
		/// removed, dash escapes stripped, and no line break after the last line.
		/// </summary>
		internal TElPGPHashingPool FHashingPool;
			
		/// <summary>
		/// Raw input bytes in a non-UTF-8 encoding that the conversion has not consumed yet; newly
		/// read bytes are appended after them.
		/// </summary>
		internal byte[] FUnicodeSpool;

		/// <summary>
		/// Second hash of the same text that also keeps the trailing tabs (not spaces) of each
		/// finished line; CheckSignatures tries it only when FHashingPool fails and then marks the
		/// signature as not StrictlyValid.
		/// </summary>
		internal TElPGPHashingPool FBuggyHashingPool;

		/// <summary>
		/// Header lines between the marker line and the first empty line, decoded from UTF-8;
		/// CreateHashContexts reads the Hash lines from it.
		/// </summary>
		internal TElStringList FHeaders;
		
		/// <summary>
		/// True until the first signed line ends; it keeps HandleSignedData from putting CR LF
		/// before the first line.
		/// </summary>
		internal bool FFirstLine;
		
		/// <summary>
		/// True when the next byte of FBuffer starts a new line; false when a block ended inside a
		/// line, so the rest of that line continues without a separator, escape check or end check.
		/// </summary>
		internal bool FLineBeginning;
		
		internal TElPGPDearmoringStream FDearmoringStream;
		
		internal int FInputEncoding;

		/// <summary>
		/// Bytes per character of the input encoding, used to scale counts of converted bytes into
		/// FProcessedLength.
		/// </summary>
		internal int FASCIICharSize;
		
		/// <summary>
		/// Dearmored binary of the signature block, filled by OnDearmoringStreamWrite and drained
		/// by OnProcessorRead.
		/// </summary>
		internal byte[] FSignatures;
		
		/// <summary>
		/// Signature entities created by OnProcessorPacket; they are owned here and freed by
		/// DestroySignatureEntities.
		/// </summary>
		internal SBLists.ArrayList FSignatureEntities;

		/// <summary>
		/// Set by OnProcessorFinish; CheckSignatures keeps pumping the processor until it is true.
		/// </summary>
		internal bool FProcessorFinished;

		internal TElPGPKeyring FKeyring;
		
		internal TSBPGPKeyIDsEvent FOnKeyIDs;
		
		internal TSBPGPSignaturesEvent FOnSignatures;

		/// <summary>
		/// Lets the object-typed FreeAndNil be used on typed fields by passing a temporary and
		/// casting the result back.
		/// </summary>
		private static void FreeAndNil<T>(ref T Obj) where T : class
		{
			object Temp = Obj;
			SBUtils.__Global.FreeAndNil(ref Temp);
			Obj = (T)Temp;
		}
		
		/// <summary>
		/// Supplies the dearmoring stream in the SIGNATURE state. Bytes left in FBuffer after the
		/// dash line are served first; only when FBuffer is empty is new input read and, if not
		/// UTF-8, converted. Converted bytes beyond MaxSize stay in FBuffer for the next call.
		/// </summary>
		internal void OnDearmoringStreamRead(object Sender, object UserData, ref byte[] Buffer, Int32 MaxSize, ref Int32 Written, ref bool Last)
		{
			if (FBuffer != null && FBuffer.Length > 0)
			{
				Written = (Int32)Min(MaxSize, FBuffer.Length);
				SBMove(FBuffer, 0, Buffer, 0, Written);
				SBMove(FBuffer, Written, FBuffer, 0, (FBuffer == null ? 0 : FBuffer.Length) - Written);
				SetLength(ref FBuffer, (FBuffer == null ? 0 : FBuffer.Length) - Written);
			}
			else 
			{
				if (FInputEncoding == PGP_SE_UTF8)
				    Written = ReadFromInput(ref Buffer, (Int32)MaxSize, ref Last);
				else
				{
                    Int32 SpoolStart;
					// MaxSize counts UTF-8 bytes, so the raw read is scaled by the bytes per
					// character of the input encoding.
					Int32 SpoolLength = ReadFromInput(ref Buffer, (Int32)MaxSize * FASCIICharSize, ref Last);

					// New raw bytes go after any bytes left unconverted by the previous read.
					SpoolStart = (FUnicodeSpool == null ? 0 : FUnicodeSpool.Length);
					SetLength(ref FUnicodeSpool, SpoolStart + SpoolLength);

					SBMove(Buffer, 0, FUnicodeSpool, SpoolStart, SpoolLength);
					
					// SpoolStart starts as the spool length and SpoolLength as zero; afterwards
					// SpoolStart holds how many spool bytes were consumed and SpoolLength the size
					// FBuffer is set to.
					SpoolStart = (FUnicodeSpool == null ? 0 : FUnicodeSpool.Length);
					SpoolLength = 0;
                    UnicodeMessageToUtf8(FInputEncoding, FUnicodeSpool, 0, ref SpoolStart,
                        FBuffer, 0, ref SpoolLength);
					SetLength(ref FBuffer, SpoolLength);

                    UnicodeMessageToUtf8(FInputEncoding, FUnicodeSpool, 0, ref SpoolStart,
                        FBuffer, 0, ref SpoolLength);
					SetLength(ref FBuffer, SpoolLength);
					
					// Unconsumed bytes move to the front: with 5 bytes spooled and SpoolStart 4,
					// the last byte is kept and the spool shrinks to 1.
					if (SpoolStart < (FUnicodeSpool == null ? 0 : FUnicodeSpool.Length))
						SBMove(FUnicodeSpool, SpoolStart, FUnicodeSpool, 0, (FUnicodeSpool == null ? 0 : FUnicodeSpool.Length) - SpoolStart);
					SetLength(ref FUnicodeSpool, (FUnicodeSpool == null ? 0 : FUnicodeSpool.Length) - SpoolStart);

					// Only MaxSize bytes go out; the rest of FBuffer is served by the first branch
					// on the next call.
					Written = (Int32)Min(MaxSize, (Int32)SpoolLength);
					SBMove(FBuffer, 0, Buffer, 0, Written);
					SBMove(FBuffer, Written, FBuffer, 0, (FBuffer == null ? 0 : FBuffer.Length) - Written);
					SetLength(ref FBuffer, (FBuffer == null ? 0 : FBuffer.Length) - Written);
				}
			}
		}
	
		/// <summary>
		/// Appends each dearmored chunk of the signature block to FSignatures for CheckSignatures
		/// to parse.
		/// </summary>
		internal void OnDearmoringStreamWrite(object Sender, object UserData, byte[] Buffer, Int32 Index, Int32 Size)
		{
			Int32 SigsLength = (FSignatures == null ? 0 : FSignatures.Length);
			SetLength(ref FSignatures, SigsLength + Size);
			SBMove(Buffer, Index, FSignatures, SigsLength, Size);
		}
		
		/// <summary>
		/// Reached once the armored signature block has been read; the dearmoring stream counted
		/// the converted bytes it received, so its count is scaled by the character size before the
		/// signatures are verified.
		/// </summary>
		internal void OnDearmoringStreamFinish(object Sender)
		{
			FProcessedLength += FDearmoringStream.ProcessedLength*FASCIICharSize;
			FState = PGP_VSS_DONE;

			CheckSignatures();
		}
		
		/// <summary>
		/// Feeds FSignatures to the stream processor, removes what it hands out and reports Last
		/// once nothing is left; all of the data is present, because CheckSignatures runs only
		/// after the dearmoring stream has finished.
		/// </summary>
		internal void OnProcessorRead(object Sender, object UserData, ref byte[] Buffer, Int32 MaxSize, ref Int32 Written, ref bool Last)
		{
			Written = (Int32)Min((FSignatures == null ? 0 : FSignatures.Length), MaxSize);
			
			if (Written > 0)
			{
				SBMove(FSignatures, 0, Buffer, 0, Written);
				SBMove(FSignatures, Written, FSignatures, 0, (FSignatures == null ? 0 : FSignatures.Length) - Written);
				SetLength(ref FSignatures, (FSignatures == null ? 0 : FSignatures.Length) - Written);	
			}
			
			Last = (FSignatures == null ? 0 : FSignatures.Length) == 0;
		}
	
		/// <summary>
		/// Gives the processor a fresh entity to fill for each signature packet and keeps it in
		/// FSignatureEntities; the EOF type passes, and any other packet raises an exception that
		/// CheckSignatures handles.
		/// </summary>
		internal void OnProcessorPacket(object Sender, byte PacketType, ref TElPGPEntity Entity, ref bool Stop)
		{
			if (PacketType == PGP_ET_SIGNATURE)
			{
				Entity = new TElPGPSignatureEntity();
				FSignatureEntities.Add(Entity);
			}
			else if (PacketType != PGP_ET_EOF)
		        throw new EElPGPVerifyingStreamException("Unexpected packet"); 
		}
		
		internal void OnProcessorFinish(object Sender)
		{
			FProcessorFinished = true;
		}

		/// <summary>
		/// Frees each entity and then empties the list; used both after verification and in
		/// Destroy.
		/// </summary>
		protected internal void DestroySignatureEntities()
		{
			for (int I = 0; I <= (FSignatureEntities.Count - 1); I++)
				(FSignatureEntities[I] as TElPGPSignatureEntity).Free();
			FSignatureEntities.Clear();
		}
		
		
		/// <summary>
		/// Resets parsing for a new message and wires the dearmoring stream's callbacks to this
		/// object; the dearmoring stream is told its input is UTF-8 because OnDearmoringStreamRead
		/// converts the data before handing it over.
		/// </summary>
		protected internal override void Initialize()
		{
			FHeaders.Clear();
			FHashingPool.Clear();
			FBuggyHashingPool.Clear();
			FFirstLine = true;
			FLineBeginning = true;
			SetLength(ref FSignatures, 0);
			
			FDearmoringStream.FOnRead = new TSBPGPReadEvent(this.OnDearmoringStreamRead);
			FDearmoringStream.FOnWrite = new TSBPGPWriteEvent(this.OnDearmoringStreamWrite);
			FDearmoringStream.FOnFinish = new TNotifyEvent(this.OnDearmoringStreamFinish);
			FDearmoringStream.InputEncoding = PGP_SE_UTF8;
			
			FState = PGP_VSS_PREHASH;
			FProcessedLength = 0; 
			SetLength(ref FUnicodeSpool, 0); 
			// The character size is computed only here and in the constructor, so a change to
			// InputEncoding after this point is not reflected in it.
			FASCIICharSize = BytesInEncoding(FInputEncoding);

		}
		
		/// <summary>
		/// Appends each block to FBuffer and runs the step for the current state; in the SIGNATURE
		/// and DONE states the block is dropped.
		/// </summary>
		protected internal override void ProcessBlock(byte[] Buffer, Int32 Index, Int32 Size)
		{
			if (FState == PGP_VSS_PREHASH ? true : FState == PGP_VSS_HEADERS)
			{
				WriteToInternalBuffer(Buffer, Index, Size);
				// Signed text that arrived in the same block after the empty header line is
				// already in FBuffer, so HandleSignedData runs at once; the hash contexts must
				// exist first because it updates them.
				if (HandleHeaders())
				{		
					CreateHashContexts();	
					FState = PGP_VSS_HASH;
							
					HandleSignedData();
				}
			}
			else if (FState == PGP_VSS_HASH)
			{
				WriteToInternalBuffer(Buffer, Index, Size);
				HandleSignedData();
			}
		}
		
		
		/// <summary>
		/// Releases hash state and signature entities; called after verification, after a failed
		/// signature parse, and when input ends in the DONE state.
		/// </summary>
		protected internal override void NFinalize()
		{
			FHashingPool.Clear();
			FBuggyHashingPool.Clear();
			DestroySignatureEntities();
		}
		
		
		/// <summary>
		/// Parses FSignatures with a stream processor in async mode, pumping DataAvailable until
		/// OnProcessorFinish fires, then wraps each entity in a TElPGPSignature. OnKeyIDs fires
		/// before any key lookup and FKeyring is read afterwards, so a handler can still assign
		/// Keyring.
		/// </summary>
		protected internal void CheckSignatures()
		{
			TElPGPSignature[] Signatures = null;
			TSBPGPSignatureValidity[] Validities = null;
			byte[] SignerKeyID = new byte[8];
			Int32 I = 0;
			TElPGPStreamProcessor Processor = null;
			Int32 R;
			Int32 DigestAlgo = 0;
			TElPGPCustomPublicKey Key = null;
			TElHashFunction Context;
			byte[][] SignerKeyIDs;
			
			try 
			{
				Key = null;

				Processor = new TElPGPStreamProcessor();
				Processor.OnRead += new TSBPGPReadEvent(this.OnProcessorRead);
				Processor.OnPacket += new TSBPGPPacketEvent(this.OnProcessorPacket);
				Processor.OnFinish += new TNotifyEvent(this.OnProcessorFinish);
				Processor.AsyncMode = true;
				FProcessorFinished = false;
				Processor.Process(null, null);	
				try
				{
					try
					{
						while (!FProcessorFinished)
							Processor.DataAvailable();
					}
					finally 
					{
						FreeAndNil(ref Processor);
					}
				}
				catch (Exception E) 
				{
				    // When DefaultExceptionHandler returns true, the original exception
				    // propagates; otherwise state is released and a uniform invalid-signature
				    // exception is raised.
				    if (DefaultExceptionHandler(E, ""))
				        throw;
					NFinalize();
					throw new EElPGPDearmoringStreamException("Invalid signature");
				}

				Signatures = new TElPGPSignature[FSignatureEntities.Count];
				Validities = new TSBPGPSignatureValidity[FSignatureEntities.Count];
				
				SignerKeyIDs = new byte[FSignatureEntities.Count][];

				for (I = 0; I <= FSignatureEntities.Count - 1; I++)
				{
					Signatures[I] = new TElPGPSignature(FSignatureEntities[I] as TElPGPSignatureEntity);
					SignerKeyID = Signatures[I].SignerKeyID();
					SignerKeyIDs[I] = SignerKeyID;
				}

				if (FOnKeyIDs != null)
					FOnKeyIDs(this, SignerKeyIDs);

				try
				{
					if (Signatures != null)
					    for (I = 0; I < Signatures.Length; I++)
					    {
					        if (FKeyring != null)
					        {
						    SignerKeyID = Signatures[I].SignerKeyID();	
					
						    R = FKeyring.FindPublicKeyByID(SignerKeyID, ref Key, PGP_KF_SIGNING);
						    if (R > 0)
						    {
							        // A negative index means the signature's hash algorithm is not
							        // among those set up by CreateHashContexts, so no digest of
							        // the text exists for it.
							        DigestAlgo = FHashingPool.GetContextByAlgorithm(Signatures[I].HashAlgorithm);
							        if (DigestAlgo >= 0)
							        {
								        // Each signature is checked against a clone of the pool's
								        // context rather than the context itself.
								        Context = FHashingPool[DigestAlgo].Clone();
									       if (Key.Verify(Context, Signatures[I]))
									       {
										        Validities[I] = TSBPGPSignatureValidity.svValid;
										        Signatures[I].StrictlyValid = true;
									       }
									       else
									       {
										        // The FBuggyHashingPool digest is tried only when
										        // the strict one fails; a match there still counts
										        // as valid but leaves StrictlyValid false, and
										        // failing both gives svCorrupted.
										        Context = FBuggyHashingPool[DigestAlgo].Clone();
										        if (Key.Verify(Context, Signatures[I]))
										        {
											       Validities[I] = TSBPGPSignatureValidity.svValid;
											       Signatures[I].StrictlyValid = false;
										        }
										        else 
											       Validities[I] = TSBPGPSignatureValidity.svCorrupted;
									       }
							        }
							        else 
								        Validities[I] = TSBPGPSignatureValidity.svUnknownAlgorithm;
						    }
						    else 
							    Validities[I] = TSBPGPSignatureValidity.svNoKey;
					        }
					        else 
						    Validities[I] = TSBPGPSignatureValidity.svNoKey;
					    }

					if (FOnSignatures != null)
						FOnSignatures(this, Signatures, Validities);
				}
				finally 
				{
					// The signature wrappers are freed even if verification or OnSignatures
					// throws, so handlers cannot use them after the event.
					if (Signatures != null)
						for (I = 0; I < Signatures.Length; I++)
                            FreeAndNil(ref Signatures[I]);
				}

				NFinalize();
				
				if (FOnFinish != null)
					FOnFinish(this);
			}
			finally 
			{
				object Temp = Signatures;
				SetLength(ref Temp, 0);
				Signatures = (TElPGPSignature[])Temp;
				Temp = Validities;
				SetLength(ref Temp, 0);
				Validities = (TSBPGPSignatureValidity[])Temp;
			}
		}

		/// <summary>
		/// Builds the digests to compute from the headers: each header starting with HASHLINE is
		/// split on commas, and each name is trimmed, uppercased and mapped by Str2HashAlg, with
		/// unknown names skipped. A value "A, B" where only A maps adds one algorithm to both
		/// pools. With no Hash header MD5 is used; Hash headers naming nothing known raise an
		/// exception.
		/// </summary>
		protected internal void CreateHashContexts()
		{
			Int32 I, Comma, DigestAlgo;
			bool Hash_md5_sha = true;
			string S = null;
			string HashLine = null;

			Hash_md5_sha = true;
			FHashingPool.Clear();
			FBuggyHashingPool.Clear();

			for (I = 0; I <= FHeaders.Count - 1; I++)
			{
                // Several Hash headers add to the same pools.
                HashLine = FHeaders[I];
				if (CompareMem(BytesOfString((string)__Global.HASHLINE), 0, BytesOfString(HashLine), 0, ConstLength(__Global.HASHLINE)))
				{
					Hash_md5_sha = false;
					HashLine = StringSubstring(HashLine, ConstLength(__Global.HASHLINE) + 0);

					try
					{
						while ((HashLine == null ? 0 : HashLine.Length) > 0)
						{
							Comma = StringIndexOf(HashLine, ',');
							if (Comma >= 0)
							{
								S = StringSubstring(HashLine, 0, Comma - 0);
								HashLine = StringSubstring(HashLine, Comma + 1, (HashLine == null ? 0 : HashLine.Length) - Comma);
							}
							else 
							{
								S = HashLine;
								HashLine = "";
							}

							S = StringTrim(StringToUpper(S));

							DigestAlgo = Str2HashAlg(S);
							if (DigestAlgo != -1)
							{
								FHashingPool.Add(DigestAlgo, true);
								FBuggyHashingPool.Add(DigestAlgo, true);
							}
						}
					}
					finally
					{
						ReleaseString(ref HashLine);
						ReleaseString(ref S);
					}
				}
			}

			if (Hash_md5_sha)
			{
				FHashingPool.Add(PGP_HA_MD5, true);
				FBuggyHashingPool.Add(PGP_HA_MD5, true);
			}
			else if (FHashingPool.Count == 0)
				throw new EElPGPUnsupportedAlgorithmException("Unsupported hash algorithm");
		}
		
		/// <summary>
		/// Defaults to UTF-8 input with one byte per character; the pools, lists and dearmoring
		/// stream created here are freed in Destroy.
		/// </summary>
		public TElPGPClearTextVerifyingStream() : base()
		{
			FHeaders = new TElStringList();
			FSignatureEntities = new TSBDisposableObjectList();
			FHashingPool = new TElPGPHashingPool();
			FBuggyHashingPool = new TElPGPHashingPool();
			FDearmoringStream = new TElPGPDearmoringStream();
			FInputEncoding = PGP_SE_UTF8;
			FASCIICharSize = 1;
		}
		
		public override void Destroy()
		{
			DestroySignatureEntities();

			FreeAndNil(ref FSignatureEntities);
			FreeAndNil(ref FDearmoringStream);
			FreeAndNil(ref FHashingPool);
			FreeAndNil(ref FBuggyHashingPool);
			FreeAndNil(ref FHeaders);
			
			ReleaseArray(ref FUnicodeSpool); 

			ReleaseArray(ref FSignatures);

			// The keyring is only referenced here, so it is dropped without being freed.
			FKeyring = null;

			base.Destroy();
		}
		
		/// <summary>
		/// While the text is being parsed, each call reads up to 64 KiB; once in the SIGNATURE
		/// state, each call instead lets the dearmoring stream pull input through
		/// OnDearmoringStreamRead.
		/// </summary>
		public override void DataAvailable()
		{
			byte[] Buffer = null;
			Int32 SpoolStart, R;
			bool Last = false;

			try
			{
				if (FState == PGP_VSS_SIGNATURE)
					FDearmoringStream.DataAvailable();
				else
				{	
					SetLength(ref Buffer, 1024 * 64); 
					R = ReadFromInput(ref Buffer, 1024 * 64, ref Last);

					if (FInputEncoding == PGP_SE_UTF8)
					    ProcessBlock(Buffer, 0, R);
					else
					{
						SpoolStart = (FUnicodeSpool == null ? 0 : FUnicodeSpool.Length);
						SetLength(ref FUnicodeSpool, SpoolStart + R);

						SBMove(Buffer, 0, FUnicodeSpool, SpoolStart, R);
						
						// As in OnDearmoringStreamRead, SpoolStart returns the number of spool
						// bytes consumed and R the converted length, and leftover raw bytes wait
						// for the next call.
						SpoolStart = (FUnicodeSpool == null ? 0 : FUnicodeSpool.Length);
						R = 0;

						UnicodeMessageToUtf8(FInputEncoding, FUnicodeSpool, 0, ref SpoolStart, 
							Buffer, 0, ref R);
						SetLength(ref Buffer, R);

						UnicodeMessageToUtf8(FInputEncoding, FUnicodeSpool, 0, ref SpoolStart, 
							Buffer, 0, ref R);
						SetLength(ref Buffer, R);
						
						if (SpoolStart < (FUnicodeSpool == null ? 0 : FUnicodeSpool.Length))
							SBMove(FUnicodeSpool, SpoolStart, FUnicodeSpool, 0, (FUnicodeSpool == null ? 0 : FUnicodeSpool.Length) - SpoolStart);

						SetLength(ref FUnicodeSpool, (FUnicodeSpool == null ? 0 : FUnicodeSpool.Length) - SpoolStart);
						ProcessBlock(Buffer, 0, R);
					}
						
						
					// The input may end only once the signature block has begun; the dearmoring
					// stream then finishes it. Ending earlier, including inside the signed text,
					// raises an exception.
					if (Last && FState != PGP_VSS_SIGNATURE)
					{
		                if (FState != PGP_VSS_DONE)
			                throw new EElPGPVerifyingStreamException("Unexpected end of data");
						NFinalize();
						if (FOnFinish != null)
							FOnFinish(this);	
					}
				}
			}
			finally
			{
				ReleaseArray(ref Buffer);	
			}
		}
		
		/// <summary>
		/// Searched when signatures are checked, after OnKeyIDs; without a keyring every signature
		/// gets svNoKey.
		/// </summary>
		public TElPGPKeyring Keyring
		{
			get
			{
				return FKeyring;
			}
			set
			{
				FKeyring = value;
			}
		}

		/// <summary>
		/// Selects how input is converted to UTF-8; PGP_SE_UTF8 means no conversion.
		/// </summary>
		public Int32 InputEncoding
		{
			get
			{
				return FInputEncoding;
			}
			set
			{
				FInputEncoding = value;
			}
		}

		public event TSBPGPKeyIDsEvent OnKeyIDs
		{
			add
			{
				FOnKeyIDs += value;
			}
			remove
			{
				FOnKeyIDs -= value;
			}
		}
		
		public event TSBPGPSignaturesEvent OnSignatures
		{
			add
			{
				FOnSignatures += value;
			}
			remove
			{
				FOnSignatures -= value;
			}
		}

		public new class MetaClass: TElPGPStream.MetaClass
		{
			public static readonly MetaClass Instance;
			
			static MetaClass()
			{
				Instance = new MetaClass();
			}
			
			protected MetaClass(): base()
			{
			}
			
			public override Type ActualType()
			{
				return typeof(TElPGPClearTextVerifyingStream);
			}

            public Object @new()
            {
                return new TElPGPClearTextVerifyingStream();
            }

		}
		
		public override TElPGPStream.MetaClass GetMetaClass()
		{
			return TElPGPClearTextVerifyingStream.MetaClass.Instance;
		}
		
        /// <summary>
        /// Returns true once the empty line ending the headers is consumed; false means more input
        /// is needed, and the unconsumed bytes stay in FBuffer. In PREHASH, leading CR, LF, space
        /// and tab bytes are skipped and CLEARTEXT_ID must follow, otherwise an exception is
        /// raised.
        /// </summary>
        public bool HandleHeaders()
        {
            Int32 OldPos, NewPos, Index, BufferLen;
            bool Result = false;
            byte[] SLine = null;
        	
			try
			{
				// first, we remove all empty line at the beginning (including beginnings of strings with spaces or tabs)
				Index = 0; 
				BufferLen = (FBuffer == null ? 0 : FBuffer.Length);
				if (FState == PGP_VSS_PREHASH)
				{
					while (Index < BufferLen && !(FBuffer[Index] != 13 && FBuffer[Index] != 10 && FBuffer[Index] != 32 && FBuffer[Index] != 9))
						Index++;

					// then before we go there, we should check if we have a start of hash string
	                Int32 StartLen = ConstLength(SBPGPConstants.__Global.CLEARTEXT_ID);
					// There are too few bytes to compare the marker; the whole buffer, leading
					// blanks included, is scanned again on the next call.
					if (BufferLen - Index < StartLen)
	                    return Result;

	                if (!CompareMem(FBuffer, Index, (byte[])SBPGPConstants.__Global.CLEARTEXT_ID, 0, StartLen))
						throw new EElPGPVerifyingStreamException("Invalid header line");
					Index = Index + StartLen;

					// now we should search for the end of header line (carriage returns followed by a line feed)
					NewPos = Index;
					// Looks at most four bytes past the marker for the LF, and every byte before
					// it must be CR, so LF, CR LF and up to three CRs before LF are accepted.
					while (!(NewPos < BufferLen && NewPos < Index + 4) ? false : !(FBuffer[NewPos] == 10))
						NewPos++;

					// the end of the header line has not arrived yet
					if (NewPos == BufferLen && NewPos < Index + 4)
	                    return Result;

					if (NewPos == Index + 4)
						throw new EElPGPVerifyingStreamException("Invalid header line");

	                for (Int32 i = Index; i <= NewPos - 1; i++)
	                {
	                    if (FBuffer[i] != 13)
	                        throw new EElPGPVerifyingStreamException("Invalid header line");
	                }

					if (NewPos < BufferLen - 1)
						SBMove(FBuffer, NewPos + 1, FBuffer, 0, BufferLen - NewPos - 1);
					
					BufferLen = BufferLen - NewPos - 1;
					SetLength(ref FBuffer, BufferLen);
					// The marker line counts toward FProcessedLength scaled by the character size.
					FProcessedLength += (NewPos + 1) * FASCIICharSize;

					Index = 0;
					FState = PGP_VSS_HEADERS;
				}
				
				if (FState == PGP_VSS_HEADERS)
				{
					while (true)
					{
						// first check for empty lines - headers end
						OldPos = Index;

						while (Index < BufferLen && FBuffer[Index] != 10)
							Index++;
							
						// No complete line is buffered yet, so the partial line is kept; if more
						// than 1024 bytes are buffered without a line feed, the header is
						// rejected.
						if (Index == BufferLen)
						{
						    if (BufferLen > 1024)
						        throw new EElPGPVerifyingStreamException("Invalid header line");
						    Index = OldPos;
						    break;
						}
						else
						{
							NewPos = (Index - 1);
							Index = Index + 1;
							// CRs before the LF are trimmed, so a line of only CRs counts as the
							// empty separator line.
							while (NewPos >= OldPos && FBuffer[NewPos] == 13)
								NewPos--;
						}

	                    // Index is already past the LF, so the empty separator line is consumed
	                    // together with the headers.
	                    if (OldPos == NewPos + 1)
	                    {
	                        Result = true;
	                        break;
	                    }

	                    SetLength(ref SLine, NewPos - OldPos + 1);

	                    SBMove(FBuffer, OldPos, SLine, 0, NewPos - OldPos + 1);

	                    FHeaders.Add(UTF8ToStr(SLine));
	                }

	                FProcessedLength += SizeOfMessageInEncoding(FInputEncoding, FBuffer, 0, Index);

					SBMove(FBuffer, Index, FBuffer, 0, BufferLen - Index);
					SetLength(ref FBuffer, BufferLen - Index);
				}
			}
			finally
			{
				ReleaseArray(ref SLine);
			}

			return Result;
        }
        
        /// <summary>
        /// Consumes FBuffer line by line. Each line loses its CRs, trailing spaces and tabs and a
        /// leading "- " escape, and lines are joined by CR LF with none after the last; the result
        /// goes to FHashingPool and the output. Example: "Hi \r\n- -x\r\n--" yields "Hi\r\n-x".
        /// </summary>
        public void HandleSignedData()
        {
            Int32 OldPos, NewPos, Index, BufferLen, j, BuffLen;
            Int32 BuffPos;
            byte[] Buffer = null;
            byte[] Spooled = null;
        	
			try
			{
				Index = 0; 
				BufferLen = (FBuffer == null ? 0 : FBuffer.Length);
				// Output needs at most two bytes more per line than its text; the buffer starts at
				// the input size plus 2 and grows when a line would not fit.
				BuffLen = BufferLen + 2;
				SetLength(ref Buffer, BuffLen);
				
				BuffPos = 0;
				while (true)
				{
					// a line starting with two dashes ends the signed text
				    if (FLineBeginning && Index < BufferLen - 1 && FBuffer[Index] == 45 && FBuffer[Index + 1] == 45)
					{
						// end of block
						if (BuffPos > 0)
						{
							FHashingPool.Update(Buffer, 0, BuffPos);
                            WriteToOutput(Buffer, 0, BuffPos);
						}
						
						// put the string starting with -----BEGIN PGP SIGNATURE----- to the internal buffer
						FProcessedLength += SizeOfMessageInEncoding(FInputEncoding, FBuffer, 0, Index);
					    SBMove(FBuffer, Index, FBuffer, 0, BufferLen - Index);
						SetLength(ref FBuffer, BufferLen - Index);

						FState = PGP_VSS_SIGNATURE;
						FDearmoringStream.Process(null, null);
						
						return;
					}

					// All bytes were consumed at a line boundary, so nothing needs to be kept.
					if (FLineBeginning && Index >= BufferLen)
					{
						SetLength(ref FBuffer, 0);
						FProcessedLength += BufferLen * FASCIICharSize;
						break;
					}
						
					OldPos = Index;

					while (Index < BufferLen && FBuffer[Index] != 10)
						Index++;
					
					// False when the block ended inside the line.
					bool LineFinished = Index != BufferLen;
					NewPos = (Index - 1);
					Index = Index + 1;
					while (NewPos >= OldPos && FBuffer[NewPos] == 13)
						NewPos--;

					SetLength(ref Spooled, 0);
					// Trailing spaces and tabs are dropped from the text; only the tabs are
					// collected in Spooled, in their original order, so "a\t \t" keeps "\t\t" for
					// FBuggyHashingPool.
					while (NewPos >= OldPos && (FBuffer[NewPos] == 32 || FBuffer[NewPos] == 9))
					{
						if (FBuffer[NewPos] == 9)
						{
							SetLength(ref Spooled, (Spooled == null ? 0 : Spooled.Length) + 1);
							for (j = (Spooled == null ? 0 : Spooled.Length) - 1; j >= 1; j--)
								Spooled[j] = Spooled[j - 1];
							Spooled[0] = FBuffer[NewPos];
						}

						NewPos--;
					}

					// 3 + NewPos - OldPos is the line length plus two, enough for the text and a
					// CR LF.
					if (BuffLen - BuffPos < 3 + NewPos - OldPos)
					{
						BuffLen = BuffLen + 3 + NewPos - OldPos;
						SetLength(ref Buffer, BuffLen);						
					}

					// A separator goes before every line except the first, so the line break
					// before the dash line is never hashed.
					if (FLineBeginning && !FFirstLine)
					{
						Buffer[BuffPos] = 13;
						Buffer[BuffPos + 1] = 10;

                        FBuggyHashingPool.Update(Buffer, BuffPos, 2);
						
						BuffPos = BuffPos + 2;
					}
					
					if (FLineBeginning && NewPos >= OldPos + 1 && FBuffer[OldPos] == 45 && FBuffer[OldPos + 1] == 32)
					{
						OldPos = OldPos + 2;
						FLineBeginning = false;
					}

					if (NewPos >= OldPos)
					{
						SBMove(FBuffer, OldPos, Buffer, BuffPos, NewPos - OldPos + 1);
                        FBuggyHashingPool.Update(FBuffer, OldPos, NewPos - OldPos + 1);
						BuffPos = BuffPos + NewPos - OldPos + 1;
					}
					
					FLineBeginning = LineFinished;
					
					if (LineFinished)
					    FFirstLine = false;
					
					// For an unfinished line, the bytes after NewPos are trailing blanks or CRs
					// not yet known to end the line; they stay in FBuffer for the next block.
					if (!LineFinished)
					{
						if (NewPos < BufferLen - 1)
							SBMove(FBuffer, NewPos + 1, FBuffer, 0, BufferLen - NewPos - 1);
						
						SetLength(ref FBuffer, BufferLen - NewPos - 1);
						FProcessedLength += (NewPos + 1) * FASCIICharSize;
						break;
					}

					// The tabs of the finished line are hashed in FBuggyHashingPool after its text
					// and before the next line's CR LF.
					if ((Spooled == null ? 0 : Spooled.Length) > 0)
                        FBuggyHashingPool.Update(Spooled, 0, (Spooled == null ? 0 : Spooled.Length));
				}
				
				// FHashingPool and the output receive the collected text once per call.
				if (BuffPos > 0)
				{
					FHashingPool.Update(Buffer, 0, BuffPos);
					WriteToOutput(Buffer, 0, BuffPos);
				}
			}
			finally
			{
				ReleaseArrays(ref Buffer, ref Spooled);
			}
        }
    }
}
