/*
 * Encrypts data pulled from a source stream and decrypts data pushed into a destination stream,
 * chunk by chunk, with a symmetric cipher built by a crypto factory. The encrypting stream is
 * driven by Read: each call first drains a spool of leftover ciphertext, then encrypts further
 * source chunks, finalizes the cipher once the source ends and parks any surplus in the spool. The
 * decrypting stream is driven by Write: it decrypts whole blocks, keeps the tail for the next call
 * and needs FinalizeOutput after the last Write to emit the final block and finish the optional
 * hash. Either stream can start part-way into the data in CTR mode by advancing the IV with
 * ShiftCTRModeIV and then consuming the remaining in-block keystream.
 */
using System;
using System.Security;
using System.IO;
using SBUtils;
using SBTypes;
using SBHashFunction;
using SBSymmetricCrypto;
using SBCryptoProv;
namespace SBEncStream
{
	/// <summary>
	/// Read-only encrypting view over a source stream: Read returns ciphertext of the source bytes,
	/// Length reports the predicted ciphertext size and Position counts ciphertext bytes handed out
	/// so far.
	/// </summary>
	public class TElChunkedEncryptingStream : Stream
	{
		private System.IO.Stream FSourceStream;
		private SBSymmetricCrypto.TElSymmetricCrypto FCrypto;
		private SBSymmetricCrypto.TElSymmetricKeyMaterial FKeyMaterial;
		private Int64 FRead;
		private Int64 FWritten;
		/// <summary>
		/// Ciphertext already produced but not yet returned by Read; it grows when one encrypted
		/// chunk exceeds the caller's buffer and is drained first on the next Read.
		/// </summary>
		private byte[] FSpool;
		/// <summary>
		/// Number of source bytes to encrypt, or -1 when the length is unknown and encryption runs
		/// until the source returns 0 bytes.
		/// </summary>
		private Int64 FTotalIn;
		/// <summary>
		/// Predicted ciphertext length reported by Length, padded up to a whole block for block
		/// modes, or equal to FTotalIn otherwise.
		/// </summary>
		private Int64 FTotalOut;
		/// <summary>
		/// Set once FinalizeEncryption has run, so the final block is written only once and later
		/// Read calls add nothing new.
		/// </summary>
		private bool FFinalized;
		private SBSymmetricCrypto.TSBSymmetricCryptoMode FMode;
		private int FHashAlgorithm;
		private SBHashFunction.TElHashFunction FHashFunction;
		private byte[] FHashResult;
		private bool FReleaseSourceStream;
		private SBTypes.TNotifyEvent FOnHashResultAvailable;
		protected internal TSBProgressEvent FOnProgress;
		/// <summary>
		/// Copies up to Size bytes from the front of the spool into Buffer, shifts the remaining
		/// bytes to the front and shrinks the spool; returns how many were copied, which is 0 when
		/// the spool is empty.
		/// </summary>
		private int ReadFromSpool(byte[] Buffer, int StartIndex, int Size)
		{
			int result;
			result = (int)SBUtils.__Global.Min(Size, SBUtils.__Global.GetLength(FSpool));
			SBUtils.__Global.SBMove(FSpool, 0, Buffer, StartIndex, result);
			SBUtils.__Global.SBMove(FSpool, result, FSpool, 0, SBUtils.__Global.GetLength(FSpool) - result);
			SBUtils.__Global.SetLength(ref FSpool, SBUtils.__Global.GetLength(FSpool) - result);
			return result;
		}
		
		/// <summary>
		/// Appends Size bytes from Buffer to the end of the spool, so bytes leave the spool in the
		/// order they were produced.
		/// </summary>
		private void WriteToSpool(byte[] Buffer, int StartIndex, int Size)
		{
			int L;
			L = SBUtils.__Global.GetLength(FSpool);
			SBUtils.__Global.SetLength(ref FSpool, L + Size);
			SBUtils.__Global.SBMove(Buffer, StartIndex, FSpool, L, Size);
		}
		
		/// <summary>
		/// Hashes the plaintext; the hash object is created on first use, so HashAlgorithm must be
		/// set before the first Read that encrypts data for the hash to cover every byte.
		/// </summary>
		private void UpdateHash(byte[] Buffer, int StartIndex, int Size)
		{
			if ((FHashFunction == null) && (FHashAlgorithm != __Global.HASH_ALG_NONE)) {
				FHashFunction = new TElHashFunction(FHashAlgorithm, (SBCryptoProv.TElCustomCryptoProvider)null);
			}
			if (FHashFunction != null) {
				FHashFunction.Update(Buffer, StartIndex, Size);
			}
		}
		
		/// <summary>
		/// Creates the hash object if no data was ever hashed, so an empty input still yields a
		/// digest, then stores it in HashResult and raises OnHashResultAvailable whether or not a
		/// hash was computed.
		/// </summary>
		private void FinalizeHash()
		{
			if ((FHashFunction == null) && (FHashAlgorithm != __Global.HASH_ALG_NONE)) {
				FHashFunction = new TElHashFunction(FHashAlgorithm, (SBCryptoProv.TElCustomCryptoProvider)null);
			}
			if (FHashFunction != null) {
				FHashResult = FHashFunction.Finish();
			}
			if (FOnHashResultAvailable != null) {
				FOnHashResultAvailable(this);
			}
		}
		
		protected override void Dispose(bool Disposing)
		{
			Destroy();
			base.Dispose(Disposing);
		}
		
		/// <summary>
		/// Uses CBC for every algorithm except RC4, which gets the default mode. Count 0 means
		/// everything from the source's current position to its end, -1 means unknown length, and
		/// any other value is capped at the bytes remaining; only the -1 case avoids reading the
		/// source's Length and Position. Key and IV are copied into the key material.
		/// </summary>
		public TElChunkedEncryptingStream(System.IO.Stream SourceStream, int Algorithm, byte[] Key, byte[] IV, Int64 Count = 0, SBCryptoProv.TElCustomCryptoProviderManager Manager = null, bool ReleaseSourceStream = false)
		{
			SBSymmetricCrypto.TElSymmetricCryptoFactory CryptoFactory;
			CryptoFactory = new SBSymmetricCrypto.TElSymmetricCryptoFactory();
			try {
				CryptoFactory.CryptoProviderManager = Manager;
				if (Algorithm != __Global.ALGORITHM_RC4) {
					FMode = SBSymmetricCrypto.TSBSymmetricCryptoMode.cmCBC;
				} else {
					FMode = SBSymmetricCrypto.TSBSymmetricCryptoMode.cmDefault;
				}
				FCrypto = CryptoFactory.CreateInstance(Algorithm, FMode);
			} finally {
				object TempObj = CryptoFactory;
				// The factory is only needed to create the cipher, so it is freed even when
				// CreateInstance throws.
				SBUtils.__Global.FreeAndNil(ref TempObj);
				CryptoFactory = (SBSymmetricCrypto.TElSymmetricCryptoFactory)TempObj;
			}
			if (FCrypto != null) {
				FKeyMaterial = new TElSymmetricKeyMaterial(Manager, (SBCryptoProv.TElCustomCryptoProvider)null);
				FKeyMaterial.Key = SBUtils.__Global.CloneArray(Key);
				FKeyMaterial.IV = SBUtils.__Global.CloneArray(IV);
				FCrypto.KeyMaterial = FKeyMaterial;
				FCrypto.Padding = SBSymmetricCrypto.TSBSymmetricCipherPadding.cpPKCS5;
			} else {
				throw new EElChunkedEncryptingStreamError(System.String.Format(__Global.SUnsupportedAlgorithm, Algorithm));
			}
			
			FCrypto.InitializeEncryption();
			FSourceStream = SourceStream;
			FRead = 0;
			FWritten = 0;
			SBUtils.__Global.SetLength(ref FSpool, 0);
			if (Count == 0) {
				FTotalIn = (SourceStream.Length - SourceStream.Position);
			} else if (Count == -1) {
				FTotalIn = -1;
			} else {
				FTotalIn = SBUtils.__Global.Min(Count, (SourceStream.Length - SourceStream.Position));
			}
			
			// With PKCS5 padding a block cipher always adds 1 to BlockSize bytes, so the output is
			// rounded to the next whole block: 100 input bytes with a 16-byte block give (6+1)*16
			// = 112, and 96 bytes also give 112 because a full padding block is added.
			if ((FCrypto.BlockSize != 1) && (FCrypto.BlockSize != 0) && (FTotalIn != -1)) {
				FTotalOut = ((FTotalIn / FCrypto.BlockSize + 1) * FCrypto.BlockSize);
			} else {
				FTotalOut = FTotalIn;
			}
			
			FFinalized = false;
			FHashAlgorithm = __Global.HASH_ALG_NONE;
			FHashFunction = null;
			FHashResult = SBUtils.__Global.EmptyArray();
			FReleaseSourceStream = ReleaseSourceStream;
		}
		
		/// <summary>
		/// Same as the full constructor with an offset of 0, so encryption starts at the beginning
		/// of the keystream.
		/// </summary>
		public TElChunkedEncryptingStream(System.IO.Stream SourceStream, int Algorithm, SBSymmetricCrypto.TSBSymmetricCryptoMode Mode, byte[] Key, byte[] IV, Int64 Count = 0, SBCryptoProv.TElCustomCryptoProviderManager Manager = null, bool ReleaseSourceStream = false) : this(SourceStream, Algorithm, Mode, Key, IV, 0, Count, Manager, ReleaseSourceStream)
		{
		}
		
		/// <summary>
		/// Offset is the position in the overall data at which the source starts. RC4 rejects any
		/// nonzero offset and always runs in its default mode. For CTR mode (except Threefish) the
		/// counter in the IV is advanced by whole blocks and the in-block remainder is stored in
		/// SaveLen; with a 16-byte block and Offset 40, BlockNum is 2 and SaveLen is 8.
		/// </summary>
		public TElChunkedEncryptingStream(System.IO.Stream SourceStream, int Algorithm, SBSymmetricCrypto.TSBSymmetricCryptoMode Mode, byte[] Key, byte[] IV, Int64 Offset, Int64 Count = 0, SBCryptoProv.TElCustomCryptoProviderManager Manager = null, bool ReleaseSourceStream = false)
		{
			int SaveLen = 0;
			byte[] TempShift = null;
			byte[] TempOutput = null;
			try {
				if ((Algorithm == __Global.ALGORITHM_RC4) && (Offset != 0)) {
					throw new EElChunkedEncryptingStreamError(__Global.SAlgorithmDoesNotSupportRandomAccess);
				}
				
				SBSymmetricCrypto.TElSymmetricCryptoFactory CryptoFactory;
				CryptoFactory = new SBSymmetricCrypto.TElSymmetricCryptoFactory();
				try {
					CryptoFactory.CryptoProviderManager = Manager;
					if (Algorithm == __Global.ALGORITHM_RC4) {
						Mode = SBSymmetricCrypto.TSBSymmetricCryptoMode.cmDefault;
					}
					FMode = Mode;
					FCrypto = CryptoFactory.CreateInstance(Algorithm, Mode);
				} finally {
					object TempObj2 = CryptoFactory;
					SBUtils.__Global.FreeAndNil(ref TempObj2);
					CryptoFactory = (SBSymmetricCrypto.TElSymmetricCryptoFactory)TempObj2;
				}
				if (FCrypto != null) {
					FKeyMaterial = new TElSymmetricKeyMaterial(Manager, (SBCryptoProv.TElCustomCryptoProvider)null);
					FKeyMaterial.Key = SBUtils.__Global.CloneArray(Key);
					if (Algorithm != __Global.ALGORITHM_RC4) {
						if ((Mode == SBSymmetricCrypto.TSBSymmetricCryptoMode.cmCTR) && (Algorithm != __Global.ALGORITHM_THREEFISH)) {
							Int64 BlockNum;
							BlockNum = (Offset / FCrypto.BlockSize);
							SaveLen = (int)(Offset % FCrypto.BlockSize);
							// Adds BlockNum to the IV as a big-endian counter, so encryption
							// resumes at the block that holds Offset.
							FKeyMaterial.IV = __Global.ShiftCTRModeIV(IV, BlockNum);
						} else {
							FKeyMaterial.IV = SBUtils.__Global.CloneArray(IV);
						}
					}
					FCrypto.KeyMaterial = FKeyMaterial;
					FCrypto.Padding = SBSymmetricCrypto.TSBSymmetricCipherPadding.cpPKCS5;
				} else {
					throw new EElChunkedEncryptingStreamError(System.String.Format(__Global.SUnsupportedAlgorithm, Algorithm));
				}
				
				// RC4 is set to skip a fixed number of leading keystream bytes before any data is
				// encrypted.
				if (FCrypto is TElRC4SymmetricCrypto) {
					((FCrypto as TElRC4SymmetricCrypto)).SkipKeystreamBytes = 1536;
				}
				
				FCrypto.InitializeEncryption();
				FSourceStream = SourceStream;
				FRead = 0;
				FWritten = 0;
				SBUtils.__Global.SetLength(ref FSpool, 0);
				if (Count == 0) {
					FTotalIn = (SourceStream.Length - SourceStream.Position);
				} else if (Count == -1) {
					FTotalIn = -1;
				} else {
					FTotalIn = SBUtils.__Global.Min(Count, (SourceStream.Length - SourceStream.Position));
				}
				
				// CTR mode is excluded from the padded size because it produces exactly as many
				// output bytes as input bytes.
				if ((FCrypto.BlockSize != 1) && (FCrypto.BlockSize != 0) && (FCrypto.Mode != SBSymmetricCrypto.TSBSymmetricCryptoMode.cmCTR) && (FTotalIn != -1)) {
					FTotalOut = ((FTotalIn / FCrypto.BlockSize + 1) * FCrypto.BlockSize);
				} else {
					FTotalOut = FTotalIn;
					// Encrypts SaveLen dummy bytes and discards the result, which moves the CTR
					// keystream forward to Offset inside the current block; in the example with
					// Offset 40, 8 bytes of block 2's keystream are used up here.
					if (FCrypto.Mode == SBSymmetricCrypto.TSBSymmetricCryptoMode.cmCTR) {
						SBUtils.__Global.SetLength(ref TempShift, SaveLen);
						SBUtils.__Global.SetLength(ref TempOutput, SaveLen);
						FCrypto.EncryptUpdate(TempShift, 0, SaveLen, ref TempOutput, 0, ref SaveLen);
					}
				}
				
				FFinalized = false;
				FHashAlgorithm = __Global.HASH_ALG_NONE;
				FHashFunction = null;
				FHashResult = SBUtils.__Global.EmptyArray();
				FReleaseSourceStream = ReleaseSourceStream;
			} finally {
				TempShift = null;
				TempOutput = null;
			}
		}
		
		/// <summary>
		/// Frees the cipher, key material and hash object and releases the spool and hash buffers;
		/// the source stream is freed only when ReleaseSourceStream was passed as true, otherwise
		/// the caller keeps ownership of it.
		/// </summary>
		public virtual void Destroy()
		{
			object TempObj3 = FCrypto;
			SBUtils.__Global.FreeAndNil(ref TempObj3);
			FCrypto = (SBSymmetricCrypto.TElSymmetricCrypto)TempObj3;
			TempObj3 = FKeyMaterial;
			SBUtils.__Global.FreeAndNil(ref TempObj3);
			FKeyMaterial = (SBSymmetricCrypto.TElSymmetricKeyMaterial)TempObj3;
			TempObj3 = FHashFunction;
			SBUtils.__Global.FreeAndNil(ref TempObj3);
			FHashFunction = (TElHashFunction)TempObj3;
			SBUtils.__Global.ReleaseArray(ref FSpool);
			SBUtils.__Global.ReleaseArray(ref FHashResult);
			if (FReleaseSourceStream) {
				TempObj3 = FSourceStream;
				SBUtils.__Global.FreeAndNil(ref TempObj3);
				FSourceStream = (System.IO.Stream)TempObj3;
			}
		}
		
		public override bool CanRead
		{
			get {
				bool result;
				result = true;
				return result;
			}
		}
		
		public override bool CanSeek
		{
			get {
				bool result;
				result = true;
				return result;
			}
		}
		
		public override bool CanWrite
		{
			get {
				bool result;
				result = true;
				return result;
			}
		}
		
		/// <summary>
		/// Returns the size predicted in the constructor, which is -1 when the input length was
		/// unknown; it is not adjusted by what Read actually produces.
		/// </summary>
		public override Int64 Length
		{
			get {
				Int64 result;
				result = FTotalOut;
				return result;
			}
		}
		
		public override Int64 Position
		{
			get {
				Int64 result;
				result = FWritten;
				return result;
			}
			// The setter ignores the value; Position only advances as Read hands out bytes.
			set {
			}
		}
		
		public override void Flush()
		{
		}
		
		/// <summary>
		/// Nothing is moved: End with offset 0 returns the predicted length, Current with offset 0
		/// returns the bytes read so far, and every other request returns 0.
		/// </summary>
		public override Int64 Seek(Int64 Offset, System.IO.SeekOrigin Origin)
		{
			Int64 result;
			if ((Origin == SeekOrigin.End) && (Offset == 0)) {
				result = FTotalOut;
			} else if ((Origin == SeekOrigin.Current) && (Offset == 0)) {
				result = FWritten;
			} else {
				result = 0;
			}
			return result;
		}
		
		public override void SetLength(Int64 Value)
		{
		}
		
		/// <summary>
		/// Fills Buffer with up to Count ciphertext bytes. The spool is drained first; then each
		/// loop pass reads up to 32768 source bytes, encrypts them, finalizes on end of input,
		/// copies what fits and spools the rest. The loop ends when Count bytes are delivered, or
		/// when the stream is finalized and the spool is empty, so a return below Count means the
		/// ciphertext is exhausted.
		/// </summary>
		public override int Read(byte[] Buffer, int Offset, int Count)
		{
			byte[] ReadingBuffer = null;
			byte[] EncryptOutput = null;
			try {
				SBUtils.__Global.SetLength(ref ReadingBuffer, 32768);
				int result = 0;
				int DataRead;
				int BufPos;
				int DataReadFromSpool;
				int LastBuffered;
				int BytesToRead;
				int BytesToWrite = 0;
				bool Cancel;
				DataRead = Count;
				BufPos = Offset;
				DataReadFromSpool = ReadFromSpool(Buffer, BufPos, DataRead);
				BufPos += DataReadFromSpool;
				DataRead -= DataReadFromSpool;
				FWritten += DataReadFromSpool;
				result += DataReadFromSpool;
				while (DataRead > 0) {
					if (FTotalIn != -1) {
						// With a known total, reading stops at FTotalIn even if the source holds
						// more; once FRead reaches it, BytesToRead is 0 and the source read
						// returns nothing.
						BytesToRead = (int)SBUtils.__Global.Min((FTotalIn - FRead), SBUtils.__Global.GetLength(ReadingBuffer));
					} else {
						BytesToRead = SBUtils.__Global.GetLength(ReadingBuffer);
					}
					DataReadFromSpool = FSourceStream.Read(ReadingBuffer, 0, BytesToRead);
					FRead += DataReadFromSpool;
					Cancel = false;
					// The progress handler gets the total (-1 if unknown) and the source bytes
					// read so far; setting Cancel aborts the Read with an exception, leaving the
					// already copied bytes in Buffer.
					if (FOnProgress != null) {
						FOnProgress(this, FTotalIn, FRead, ref Cancel);
					}
					if (Cancel) {
						throw new EElChunkedEncryptingStreamError(__Global.SCancelledByUser);
					}
					if (DataReadFromSpool > 0) {
						// BytesToWrite starts at zero and the value the first call leaves in it
						// sizes EncryptOutput, falling back to one block when it reports zero; the
						// second call with the same input then fills the resized buffer.
						BytesToWrite = 0;
						FCrypto.EncryptUpdate(ReadingBuffer, 0, DataReadFromSpool, ref EncryptOutput, 0, ref BytesToWrite);
						if (BytesToWrite == 0) {
							BytesToWrite = FCrypto.BlockSize;
						}
						SBUtils.__Global.SetLength(ref EncryptOutput, BytesToWrite);
						FCrypto.EncryptUpdate(ReadingBuffer, 0, DataReadFromSpool, ref EncryptOutput, 0, ref BytesToWrite);
						// The hash covers plaintext source bytes, not ciphertext.
						UpdateHash(ReadingBuffer, 0, DataReadFromSpool);
						SBUtils.__Global.SetLength(ref EncryptOutput, BytesToWrite);
					} else {
						SBUtils.__Global.SetLength(ref EncryptOutput, 0);
					}
					
					// End of input is either a zero-byte source read or reaching the known total.
					// One extra block of room is appended behind the chunk's ciphertext for the
					// final output, the buffer is trimmed to what FinalizeEncryption wrote, and
					// BytesToWrite becomes the whole chunk plus the final bytes.
					if (((DataReadFromSpool == 0) || (FRead == FTotalIn)) && !FFinalized) {
						LastBuffered = SBUtils.__Global.GetLength(EncryptOutput);
						BytesToWrite = FCrypto.BlockSize;
						SBUtils.__Global.SetLength(ref EncryptOutput, LastBuffered + BytesToWrite);
						FCrypto.FinalizeEncryption(ref EncryptOutput, LastBuffered, ref BytesToWrite);
						SBUtils.__Global.SetLength(ref EncryptOutput, LastBuffered + BytesToWrite);
						BytesToWrite += LastBuffered;
						FinalizeHash();
						FFinalized = true;
					} else if (FFinalized) {
						BytesToWrite = 0;
					}
					// Copies as much of this chunk's ciphertext as the caller still wants; with 20
					// bytes wanted and 32 produced, 20 go to Buffer and 12 go to the spool.
					DataReadFromSpool = (int)SBUtils.__Global.Min(BytesToWrite, DataRead);
					SBUtils.__Global.SBMove(EncryptOutput, 0, Buffer, BufPos, DataReadFromSpool);
					BufPos += DataReadFromSpool;
					FWritten += DataReadFromSpool;
					result += DataReadFromSpool;
					DataRead -= DataReadFromSpool;
					// save left data is its left
					if (BytesToWrite > DataReadFromSpool) {
						WriteToSpool(EncryptOutput, DataReadFromSpool, BytesToWrite - DataReadFromSpool);
					}
					// exit
					if (FFinalized && (SBUtils.__Global.GetLength(FSpool) == 0)) {
						break;
					}
				}
				return result;
			} finally {
				ReadingBuffer = null;
				EncryptOutput = null;
			}
		}
		
		public override void Write(byte[] Buffer, int Offset, int Count)
		{
		}
		
		/// <summary>
		/// Raised after every source read inside Read; combined and removed as a multicast
		/// delegate.
		/// </summary>
		public event TSBProgressEvent OnProgress 
		{ 
			add 
			{ 
				FOnProgress = (TSBProgressEvent) System.Delegate.Combine(FOnProgress, value);
			} 
			remove 
			{ 
				FOnProgress = (TSBProgressEvent) System.Delegate.Remove(FOnProgress, value);
			}
		}
		
		/// <summary>
		/// Hash applied to the plaintext; the default is HASH_ALG_NONE, in which case no hash is
		/// computed and HashResult stays empty.
		/// </summary>
		public int HashAlgorithm{
			get {
				return FHashAlgorithm;
			}
			set {
				FHashAlgorithm = value;
			}
		}
		/// <summary>
		/// Empty until finalization, then the digest of all plaintext read from the source.
		/// </summary>
		public byte[] HashResult{
			get {
				return FHashResult;
			}
		}
		public System.IO.Stream SourceStream{
			get {
				return FSourceStream;
			}
		}
		public bool Finalized{
			get {
				return FFinalized;
			}
		}
		public event TNotifyEvent OnHashResultAvailable 
		{ 
			add 
			{ 
				FOnHashResultAvailable = (TNotifyEvent) System.Delegate.Combine(FOnHashResultAvailable, value);
			} 
			remove 
			{ 
				FOnHashResultAvailable = (TNotifyEvent) System.Delegate.Remove(FOnHashResultAvailable, value);
			}
		}
	}
	
	/// <summary>
	/// Write-only decrypting sink: ciphertext passed to Write is decrypted and the plaintext is
	/// written to the destination stream, and FinalizeOutput completes the cipher and the hash.
	/// </summary>
	public class TElChunkedDecryptingStream : Stream
	{
		private System.IO.Stream FDestStream;
		private SBSymmetricCrypto.TElSymmetricCrypto FCrypto;
		private SBSymmetricCrypto.TElSymmetricKeyMaterial FKeyMaterial;
		private Int64 FRead;
		private Int64 FWritten;
		/// <summary>
		/// Ciphertext bytes received but not yet decrypted because they do not fill a whole block;
		/// used only in block modes other than CTR.
		/// </summary>
		private byte[] FSpool;
		private bool FFinalized;
		private SBSymmetricCrypto.TSBSymmetricCryptoMode FMode;
		private int FHashAlgorithm;
		private SBHashFunction.TElHashFunction FHashFunction;
		private byte[] FHashResult;
		/// <summary>
		/// When true the cipher uses PKCS5 padding and FinalizeOutput strips it; when false the
		/// padding is set to none.
		/// </summary>
		private bool FExpectFinalize;
		private bool FReleaseDestStream;
		protected internal TSBProgressEvent FOnProgress;
		private void WriteToSpool(byte[] Buffer, int StartIndex, int Size)
		{
			int L;
			L = SBUtils.__Global.GetLength(FSpool);
			SBUtils.__Global.SetLength(ref FSpool, L + Size);
			SBUtils.__Global.SBMove(Buffer, StartIndex, FSpool, L, Size);
		}
		
		/// <summary>
		/// Hashes decrypted plaintext; the hash object is created on first use, so HashAlgorithm
		/// must be set before the first Write for the hash to cover every byte.
		/// </summary>
		private void UpdateHash(byte[] Buffer, int StartIndex, int Size)
		{
			if ((FHashFunction == null) && (FHashAlgorithm != __Global.HASH_ALG_NONE)) {
				FHashFunction = new TElHashFunction(FHashAlgorithm, (SBCryptoProv.TElCustomCryptoProvider)null);
			}
			if (FHashFunction != null) {
				FHashFunction.Update(Buffer, StartIndex, Size);
			}
		}
		
		/// <summary>
		/// Creates the hash object if nothing was hashed, so empty output still gets a digest;
		/// unlike the encrypting stream no event is raised.
		/// </summary>
		private void FinalizeHash()
		{
			if ((FHashFunction == null) && (FHashAlgorithm != __Global.HASH_ALG_NONE)) {
				FHashFunction = new TElHashFunction(FHashAlgorithm, (SBCryptoProv.TElCustomCryptoProvider)null);
			}
			if (FHashFunction != null) {
				FHashResult = FHashFunction.Finish();
			}
		}
		
		/// <summary>
		/// Changes the cipher's padding right away, so it should be set before the data that is
		/// affected by it is written.
		/// </summary>
		private void SetExpectFinalize(bool Value)
		{
			FExpectFinalize = Value;
			if (Value) {
				FCrypto.Padding = SBSymmetricCrypto.TSBSymmetricCipherPadding.cpPKCS5;
			} else {
				FCrypto.Padding = SBSymmetricCrypto.TSBSymmetricCipherPadding.cpNone;
			}
		}
		
		protected override void Dispose(bool Disposing)
		{
			Destroy();
			base.Dispose(Disposing);
		}
		
		/// <summary>
		/// Uses CBC for every algorithm except RC4, which gets the default mode; Key and IV are
		/// assigned as given rather than copied.
		/// </summary>
		public TElChunkedDecryptingStream(System.IO.Stream DestStream, int Algorithm, byte[] Key, byte[] IV, Int64 Count = 0, SBCryptoProv.TElCustomCryptoProviderManager Manager = null, bool ReleaseDestStream = false)
		{
			SBSymmetricCrypto.TElSymmetricCryptoFactory CryptoFactory;
			CryptoFactory = new SBSymmetricCrypto.TElSymmetricCryptoFactory();
			try {
				CryptoFactory.CryptoProviderManager = Manager;
				if (Algorithm != __Global.ALGORITHM_RC4) {
					FMode = SBSymmetricCrypto.TSBSymmetricCryptoMode.cmCBC;
				} else {
					FMode = SBSymmetricCrypto.TSBSymmetricCryptoMode.cmDefault;
				}
				FCrypto = CryptoFactory.CreateInstance(Algorithm, FMode);
			} finally {
				object TempObj4 = CryptoFactory;
				SBUtils.__Global.FreeAndNil(ref TempObj4);
				CryptoFactory = (SBSymmetricCrypto.TElSymmetricCryptoFactory)TempObj4;
			}
			if (FCrypto != null) {
				FKeyMaterial = new TElSymmetricKeyMaterial(Manager, (SBCryptoProv.TElCustomCryptoProvider)null);
				FKeyMaterial.Key = Key;
				FKeyMaterial.IV = IV;
				FCrypto.KeyMaterial = FKeyMaterial;
				FCrypto.Padding = SBSymmetricCrypto.TSBSymmetricCipherPadding.cpPKCS5;
			} else {
				throw new EElChunkedDecryptingStreamError(System.String.Format(__Global.SUnsupportedAlgorithm, Algorithm));
			}
			FCrypto.InitializeDecryption();
			FDestStream = DestStream;
			FRead = 0;
			FWritten = 0;
			SBUtils.__Global.SetLength(ref FSpool, 0);
			FFinalized = false;
			FHashAlgorithm = __Global.HASH_ALG_NONE;
			FHashFunction = null;
			FHashResult = SBUtils.__Global.EmptyArray();
			FExpectFinalize = true;
			FReleaseDestStream = ReleaseDestStream;
		}
		
		public TElChunkedDecryptingStream(System.IO.Stream DestStream, int Algorithm, SBSymmetricCrypto.TSBSymmetricCryptoMode Mode, byte[] Key, byte[] IV, Int64 Count = 0, SBCryptoProv.TElCustomCryptoProviderManager Manager = null, bool ReleaseDestStream = false) : this(DestStream, Algorithm, Mode, Key, IV, 0, Count, Manager, ReleaseDestStream)
		{
		}
		
		/// <summary>
		/// Same offset handling as the encrypting stream: RC4 refuses a nonzero offset, and CTR
		/// mode (except Threefish) advances the IV by Offset / BlockSize blocks and keeps Offset %
		/// BlockSize as SaveLen.
		/// </summary>
		public TElChunkedDecryptingStream(System.IO.Stream DestStream, int Algorithm, SBSymmetricCrypto.TSBSymmetricCryptoMode Mode, byte[] Key, byte[] IV, Int64 Offset, Int64 Count = 0, SBCryptoProv.TElCustomCryptoProviderManager Manager = null, bool ReleaseDestStream = false)
		{
			int SaveLen = 0;
			byte[] TempShift2 = null;
			byte[] TempOutput2 = null;
			try {
				if ((Algorithm == __Global.ALGORITHM_RC4) && (Offset != 0)) {
					throw new EElChunkedDecryptingStreamError(__Global.SAlgorithmDoesNotSupportRandomAccess);
				}
				SBSymmetricCrypto.TElSymmetricCryptoFactory CryptoFactory;
				CryptoFactory = new SBSymmetricCrypto.TElSymmetricCryptoFactory();
				try {
					CryptoFactory.CryptoProviderManager = Manager;
					if (Algorithm == __Global.ALGORITHM_RC4) {
						Mode = SBSymmetricCrypto.TSBSymmetricCryptoMode.cmDefault;
					}
					FMode = Mode;
					FCrypto = CryptoFactory.CreateInstance(Algorithm, Mode);
				} finally {
					object TempObj5 = CryptoFactory;
					SBUtils.__Global.FreeAndNil(ref TempObj5);
					CryptoFactory = (SBSymmetricCrypto.TElSymmetricCryptoFactory)TempObj5;
				}
				if (FCrypto != null) {
					FKeyMaterial = new TElSymmetricKeyMaterial(Manager, (SBCryptoProv.TElCustomCryptoProvider)null);
					FKeyMaterial.Key = SBUtils.__Global.CloneArray(Key);
					if (Algorithm != __Global.ALGORITHM_RC4) {
						if ((Mode == SBSymmetricCrypto.TSBSymmetricCryptoMode.cmCTR) && (Algorithm != __Global.ALGORITHM_THREEFISH)) {
							Int64 BlockNum;
							BlockNum = (Offset / FCrypto.BlockSize);
							SaveLen = (int)(Offset % FCrypto.BlockSize);
							FKeyMaterial.IV = __Global.ShiftCTRModeIV(IV, BlockNum);
						} else {
							FKeyMaterial.IV = SBUtils.__Global.CloneArray(IV);
						}
					}
					FCrypto.KeyMaterial = FKeyMaterial;
					FCrypto.Padding = SBSymmetricCrypto.TSBSymmetricCipherPadding.cpPKCS5;
				} else {
					throw new EElChunkedDecryptingStreamError(System.String.Format(__Global.SUnsupportedAlgorithm, Algorithm));
				}
				if (FCrypto is TElRC4SymmetricCrypto) {
					((FCrypto as TElRC4SymmetricCrypto)).SkipKeystreamBytes = 1536;
				}
				FCrypto.InitializeDecryption();
				FDestStream = DestStream;
				FRead = 0;
				FWritten = 0;
				SBUtils.__Global.SetLength(ref FSpool, 0);
				// Decrypts SaveLen dummy bytes and discards the result so the CTR keystream lines
				// up with Offset inside the first block.
				if (FCrypto.Mode == SBSymmetricCrypto.TSBSymmetricCryptoMode.cmCTR) {
					SBUtils.__Global.SetLength(ref TempShift2, SaveLen);
					SBUtils.__Global.SetLength(ref TempOutput2, SaveLen);
					FCrypto.DecryptUpdate(TempShift2, 0, SaveLen, ref TempOutput2, 0, ref SaveLen);
				}
				
				FFinalized = false;
				FHashAlgorithm = __Global.HASH_ALG_NONE;
				FHashFunction = null;
				FHashResult = SBUtils.__Global.EmptyArray();
				FExpectFinalize = true;
				FReleaseDestStream = ReleaseDestStream;
			} finally {
				TempShift2 = null;
				TempOutput2 = null;
			}
		}
		
		/// <summary>
		/// Frees the cipher, key material and hash object and releases the buffers; the destination
		/// stream is freed only when ReleaseDestStream was true.
		/// </summary>
		public virtual void Destroy()
		{
			object TempObj6 = FCrypto;
			SBUtils.__Global.FreeAndNil(ref TempObj6);
			FCrypto = (SBSymmetricCrypto.TElSymmetricCrypto)TempObj6;
			TempObj6 = FKeyMaterial;
			SBUtils.__Global.FreeAndNil(ref TempObj6);
			FKeyMaterial = (SBSymmetricCrypto.TElSymmetricKeyMaterial)TempObj6;
			TempObj6 = FHashFunction;
			SBUtils.__Global.FreeAndNil(ref TempObj6);
			FHashFunction = (TElHashFunction)TempObj6;
			SBUtils.__Global.ReleaseArray(ref FSpool);
			SBUtils.__Global.ReleaseArray(ref FHashResult);
			if (FReleaseDestStream) {
				TempObj6 = FDestStream;
				SBUtils.__Global.FreeAndNil(ref TempObj6);
				FDestStream = (System.IO.Stream)TempObj6;
			}
		}
		
		/// <summary>
		/// Must be called after the last Write. In block modes other than CTR, leftover spool bytes
		/// mean the ciphertext did not end on a block boundary and raise an error; otherwise
		/// FinalizeDecryption yields up to one block, which is written and hashed. The hash is then
		/// finished and the stream marked finalized.
		/// </summary>
		public void FinalizeOutput()
		{
			byte[] DecryptBuffer = null;
			try {
				if ((FCrypto.Mode != SBSymmetricCrypto.TSBSymmetricCryptoMode.cmCTR) && !FCrypto.IsStreamCipher) {
					if (SBUtils.__Global.GetLength(FSpool) > 0) {
						throw new EElChunkedDecryptingStreamError(__Global.SUnexpectedEndOfData);
					}
					int Size = FCrypto.BlockSize;
					SBUtils.__Global.SetLength(ref DecryptBuffer, Size);
					FCrypto.FinalizeDecryption(ref DecryptBuffer, 0, ref Size);
					FDestStream.Write(DecryptBuffer, 0, Size);
					UpdateHash(DecryptBuffer, 0, Size);
				}
				FinalizeHash();
				FFinalized = true;
			} finally {
				DecryptBuffer = null;
			}
		}
		
		public override bool CanRead
		{
			get {
				bool result;
				result = false;
				return result;
			}
		}
		
		public override bool CanSeek
		{
			get {
				bool result;
				result = false;
				return result;
			}
		}
		
		public override bool CanWrite
		{
			get {
				bool result;
				result = true;
				return result;
			}
		}
		
		public override Int64 Length
		{
			get {
				Int64 result;
				result = FWritten;
				return result;
			}
		}
		
		public override Int64 Position
		{
			get {
				Int64 result;
				result = FWritten;
				return result;
			}
			set {
			}
		}
		
		public override void Flush()
		{
		}
		
		public override Int64 Seek(Int64 Offset, System.IO.SeekOrigin Origin)
		{
			Int64 result;
			if ((Origin == SeekOrigin.End) && (Offset == 0)) {
				result = FWritten;
			} else if ((Origin == SeekOrigin.Current) && (Offset == 0)) {
				result = FWritten;
			} else {
				result = 0;
			}
			return result;
		}
		
		public override void SetLength(Int64 Value)
		{
		}
		
		/// <summary>
		/// Always throws, matching CanRead returning false.
		/// </summary>
		public override int Read(byte[] Buffer, int Offset, int Count)
		{
			throw new EElChunkedDecryptingStreamError(__Global.SStreamNotReadable);
		}
		
		/// <summary>
		/// In block modes other than CTR, the input is appended to the spool, the largest
		/// whole-block prefix is decrypted and the remainder is moved to the front of the spool;
		/// with 16-byte blocks, 5 spooled bytes plus a 30-byte write give 35, so 32 are decrypted
		/// and 3 are kept. CTR and stream ciphers decrypt the input directly with no spooling.
		/// </summary>
		public override void Write(byte[] Buffer, int Offset, int Count)
		{
			byte[] DecryptBuffer = null;
			try {
				int BytesToWrite;
				int DataWritten;
				int SpoolSize;
				BytesToWrite = Count;
				SBUtils.__Global.SetLength(ref DecryptBuffer, BytesToWrite);
				if ((FCrypto.Mode != SBSymmetricCrypto.TSBSymmetricCryptoMode.cmCTR) && !FCrypto.IsStreamCipher) {
					WriteToSpool(Buffer, Offset, Count);
					SpoolSize = SBUtils.__Global.GetLength(FSpool);
					BytesToWrite = (SpoolSize / FCrypto.BlockSize) * FCrypto.BlockSize;
					DataWritten = BytesToWrite;
					SBUtils.__Global.SetLength(ref DecryptBuffer, DataWritten);
					// DataWritten goes in as the buffer size and comes back as the number of
					// plaintext bytes actually produced, which is what is written and hashed.
					FCrypto.DecryptUpdate(FSpool, 0, BytesToWrite, ref DecryptBuffer, 0, ref DataWritten);
					FDestStream.Write(DecryptBuffer, 0, DataWritten);
					UpdateHash(DecryptBuffer, 0, DataWritten);
					if (BytesToWrite < SpoolSize) {
						SBUtils.__Global.SBMove(FSpool, BytesToWrite, FSpool, 0, SpoolSize - BytesToWrite);
					}
					SBUtils.__Global.SetLength(ref FSpool, SpoolSize - BytesToWrite);
				} else {
					DataWritten = BytesToWrite;
					SBUtils.__Global.SetLength(ref DecryptBuffer, DataWritten);
					FCrypto.DecryptUpdate(Buffer, Offset, Count, ref DecryptBuffer, 0, ref DataWritten);
					FDestStream.Write(DecryptBuffer, 0, DataWritten);
					UpdateHash(DecryptBuffer, 0, DataWritten);
				}
				
			} finally {
				DecryptBuffer = null;
			}
		}
		
		public event TSBProgressEvent OnProgress 
		{ 
			add 
			{ 
				FOnProgress = (TSBProgressEvent) System.Delegate.Combine(FOnProgress, value);
			} 
			remove 
			{ 
				FOnProgress = (TSBProgressEvent) System.Delegate.Remove(FOnProgress, value);
			}
		}
		
		public int HashAlgorithm{
			get {
				return FHashAlgorithm;
			}
			set {
				FHashAlgorithm = value;
			}
		}
		public byte[] HashResult{
			get {
				return FHashResult;
			}
		}
		/// <summary>
		/// Setting this calls SetExpectFinalize, which also switches the cipher's padding.
		/// </summary>
		public bool ExpectFinalize{
			get {
				return FExpectFinalize;
			}
			set {
				SetExpectFinalize(value);
			}
		}
		public System.IO.Stream DestStream{
			get {
				return FDestStream;
			}
		}
	}
	
	/// <summary>
	/// Shared message texts used with String.Format and in exceptions, algorithm and hash
	/// identifiers compared against constructor arguments, and the CTR IV helper.
	/// </summary>
	public class __Global
	{
		internal const string SUnsupportedAlgorithm = "Unsupported algorithm: {0}";
		internal const string SCancelledByUser = "Cancelled by user";
		internal const string SStreamNotReadable = "Stream is not readable";
		internal const string SUnexpectedEndOfData = "Unexpected end of data";
		internal const string SAlgorithmDoesNotSupportRandomAccess = "Algorithm does not support random access";
		internal const int ALGORITHM_RC4 = 28673;
		internal const int ALGORITHM_THREEFISH = 28682;
		internal const int HASH_ALG_NONE = 32767;
		public __Global()
		{
		}
		
		 #region Local Functions
  
		/// <summary>
		/// Returns BaseIV plus BlockNum, treating both as big-endian unsigned numbers of the IV's
		/// length. BlockNum's low byte goes into the last position, and bytes that do not fit are
		/// dropped. The addition runs from the last byte with carry, and a carry out of the first
		/// byte is lost, so the counter wraps around. Example: an IV ending 0x00 0xFF with BlockNum
		/// 1 ends 0x01 0x00.
		/// </summary>
		internal static byte[] ShiftCTRModeIV(byte[] BaseIV, Int64 BlockNum)
		{
			int i;
			int a;
			int carry;
			int len;
			byte[] AdditionArray = null;
			byte[] ShiftArray = null;
			try {
				if (BaseIV != null) {
					len = BaseIV.Length;
				} else {
					len = 0;
				}
				SBUtils.__Global.SetLength(ref ShiftArray, len);
				SBUtils.__Global.FillChar(ShiftArray, 0, (byte)len, 0);
				i = len - 1;
				while ((BlockNum > 0) && (i >= 0)) {
					ShiftArray[i] = (byte)(BlockNum & 0x000000FF);
					BlockNum >>= 8;
					i--;
				}
				
				SBUtils.__Global.SetLength(ref AdditionArray, len);
				carry = 0;
				// Adds byte by byte from least to most significant; a is at most 255+255+1 = 511,
				// so carry is 0 or 1.
				for (i = len - 1; i >= 0; i--) {
					a = ShiftArray[i] + BaseIV[i] + carry;
					carry = (a >> 8) & 1;
					AdditionArray[i] = (byte)(a & 0x000000FF);
				}
				
			} finally {
				SBUtils.__Global.ReleaseArray(ref ShiftArray);
			}
			return AdditionArray;
		}
  
		 #endregion
	}
	
	public class Unit : __Global
	{
	}
}
