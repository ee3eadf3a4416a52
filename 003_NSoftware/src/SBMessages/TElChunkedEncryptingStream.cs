using System;

using System.IO;

using SBMessages;
using SBPKCS7;
using SBConstants;

using SBPKCS7Utils;

using SBCRLCommon;
using SBCustomCertStorage;
using SBRDN;
using SBUtils;
using SBASN1;
using SBASN1Tree;
using SBX509;
using SBBlackbox;
using SBSocket;
using SBPKCS7Core;
using SBSymmetricCrypto;
using SBRSA;
using SBTypes;
using SBX509Utils;
using SBStrUtils;
using SBCryptoProv;
using SBPoly1305;
using System.Collections.Generic;
using static SBUtils.__Global;
using static SBConstants.__Global;


namespace SBMessages
{
	internal class TElChunkedEncryptingStream : System.IO.Stream, IDisposable
	{
		
		// Plain stream source.
		internal System.IO.Stream FSourceStream;
		// Encryption key.
		internal TElSymmetricCrypto FCrypto;
		internal TElSymmetricKeyMaterial FKeyMaterial;
		// Bytes already read from the source stream.
		internal long FRead;
		// Bytes already encrypted and output to the target or read from this stream.
		internal long FWritten;
		// Computed authentication signature, if used with AEAD ciphers.
		internal byte[] FMac;
		// Spool buffer used for encrypted output, required for Read operation.
		internal byte[] FSpool;
		// How many encrypted bytes are spooled into the Spool array.
		internal int FSpoolSize;
		// Symmetric algorithm.
		internal int FAlgorithm;
		// Expected source stream data.
		internal long FTotalIn;
		// Expected encrypted size.
		internal long FTotalOut;
		// Flag showing whether encryption is complete and no more data can be accepted.
		internal bool FFinalized;
		protected internal TSBProgressEvent FOnProgress;
		
		// Spools up to Size bytes from Spool into Buffer. Returns bytes written.
		// Shrinks the spool by the amount of bytes taken.
		internal int ReadFromSpool(byte[] Buffer, int StartIndex, int Size)
		{
			int result;
			result = (int) Min(Size, FSpoolSize);
			// Nothing to copy when the caller asked for zero bytes or the spool is empty.
			if (result == 0)
				return result;
			SBMove(
				FSpool, 
				0, 
				Buffer, 
				StartIndex, 
				result);
			// The remaining bytes are shifted to the front so the spool always starts at index 0
			// and FSpoolSize is its only valid length.
			FSpoolSize = FSpoolSize - result;
			if (FSpoolSize > 0)
				SBMove(FSpool, result, FSpool, 0, FSpoolSize);
			return result;
		}
		
		// Spools Size bytes from Buffer into the Spool.
		// Increases the spool by the required amount of bytes.
		internal void WriteToSpool(byte[] Buffer, int StartIndex, int Size)
		{
			int spoolLen = GetLength(FSpool);
			if (FSpoolSize + Size > spoolLen)
			{
				// Grows the spool to the next multiple of 32768 so repeated small appends do not
				// reallocate each time; e.g. 10 spooled plus 40000 new bytes gives 40010, rounded
				// up to 65536.
				spoolLen = (int) (FSpoolSize + Size + 32767 & (~32767));
				SBUtils.__Global.SetLength(ref FSpool, spoolLen);
			}
			SBMove(
				Buffer, 
				StartIndex, 
				FSpool, 
				FSpoolSize, 
				Size);
			FSpoolSize = FSpoolSize + Size;
		}
		
		// This constructor initializes encryption using arbitrary algorithm.
		// For block ciphers, always operates in CBC mode and adds PKCS padding.
		// Accepts optional source stream.
		public TElChunkedEncryptingStream(System.IO.Stream SourceStream, int Algorithm, byte[] Key, byte[] IV, int Count = 0, SBCryptoProv.TElCustomCryptoProviderManager Manager = null)
		{
			{
				TElSymmetricCryptoFactory f = null;
				object fObj;
				try
				{
					f = new TElSymmetricCryptoFactory();
					f.CryptoProviderManager = Manager;
					// These algorithms cannot be used in CBC.
					if (Algorithm != 28673)
						FCrypto = f.CreateInstance(Algorithm, TSBSymmetricCryptoMode.cmCBC);
					else
						FCrypto = f.CreateInstance(Algorithm, TSBSymmetricCryptoMode.cmDefault);
				}
				finally
				{
					fObj = f;
					FreeAndNil(ref fObj);
					f = (TElSymmetricCryptoFactory) fObj;
				}
			}
			if (FCrypto != null)
			{
				FKeyMaterial = new TElSymmetricKeyMaterial(Manager);
				FKeyMaterial.Key = CloneArray(Key);
				FKeyMaterial.IV = CloneArray(IV);
				FCrypto.KeyMaterial = FKeyMaterial;
				FCrypto.Padding = TSBSymmetricCipherPadding.cpPKCS5;
			}
			else
				throw new EElMessageError(8200, Algorithm, "Unsupported algorithm: {0}", Algorithm);
			FCrypto.InitializeEncryption();
			FSourceStream = SourceStream;
			FRead = 0;
			FWritten = 0;
			FSpool = EmptyArray();
			FSpoolSize = 0;
			FMac = EmptyArray();
			FAlgorithm = Algorithm;
			// A Count of zero means everything from the current source position to its end, and a
			// larger Count is capped at what the source still holds.
			if (Count == 0)
				FTotalIn = SourceStream.Length - SourceStream.Position;
			else
				FTotalIn = Min(Count, SourceStream.Length - SourceStream.Position);
			// Assuming the GetLength decrypted size as FTotalIn is the input length.
			if (FCrypto.BlockSize != 1 && FCrypto.BlockSize != 0)
				FTotalOut = (FTotalIn / FCrypto.BlockSize + 1) * FCrypto.BlockSize;
			else
				FTotalOut = FTotalIn;
			FFinalized = false;
		}
		
		// This constructor initializes encryption using GOST 28147-89 algorithm.
		public TElChunkedEncryptingStream(System.IO.Stream SourceStream, int Algorithm, byte[] Key, byte[] IV, byte[] ParamSet, int Count = 0, SBCryptoProv.TElCustomCryptoProviderManager Manager = null)
		{
			if (Algorithm != 28707)
				throw new EElMessageError(8200, Algorithm, "Unsupported algorithm: {0}", Algorithm);
			// GOST is always built here in CFB8 mode with key meshing, so no padding is set and
			// output length equals input length.
			FCrypto = new TElGOST28147SymmetricCrypto(TSBSymmetricCryptoMode.cmCFB8);
			if (FCrypto != null)
			{
				((TElGOST28147SymmetricCrypto) FCrypto).ParamSet = ParamSet;
				((TElGOST28147SymmetricCrypto) FCrypto).UseKeyMeshing = true;
				FKeyMaterial = new TElSymmetricKeyMaterial(Manager);
				FKeyMaterial.Key = CloneArray(Key);
				FKeyMaterial.IV = CloneArray(IV);
				FCrypto.KeyMaterial = FKeyMaterial;
			}
			else
				throw new EElMessageError(8200, Algorithm, "Unsupported algorithm: {0}", Algorithm);
			FCrypto.InitializeEncryption();
			FSourceStream = SourceStream;
			FRead = 0;
			FWritten = 0;
			FSpool = EmptyArray();
			FSpoolSize = 0;
			FMac = EmptyArray();
			FAlgorithm = Algorithm;
			if (Count == 0)
				FTotalIn = SourceStream.Length - SourceStream.Position;
			else
				FTotalIn = Min(Count, SourceStream.Length - SourceStream.Position);
			// Assuming the GetLength decrypted size as FTotalIn is the input length.
			FTotalOut = FTotalIn;
			FFinalized = false;
		}
		
		// This constructor initializes encryption using AEAD algorithm.
		public TElChunkedEncryptingStream(byte[] AssociatedData, System.IO.Stream SourceStream, int Algorithm, byte[] Key, byte[] Nonce, int Count = 0, SBCryptoProv.TElCustomCryptoProviderManager Manager = null)
		{
			if (!IsAEADAlgorithm(Algorithm))
				throw new EElMessageError(8200, Algorithm, "Unsupported algorithm: {0}", Algorithm);
			{
				TElSymmetricCryptoFactory f = null;
				object fObj;
				try
				{
					f = new TElSymmetricCryptoFactory();
					f.CryptoProviderManager = Manager;
					FCrypto = __Global.GetAEADCrypto(f, Algorithm);
				}
				finally
				{
					fObj = f;
					FreeAndNil(ref fObj);
					f = (TElSymmetricCryptoFactory) fObj;
				}
			}
			if (FCrypto != null)
			{
				FKeyMaterial = new TElSymmetricKeyMaterial(Manager);
				FKeyMaterial.Key = CloneArray(Key);
				FCrypto.KeyMaterial = FKeyMaterial;
				// No padding for stream AEADs
				FCrypto.Padding = TSBSymmetricCipherPadding.cpNone;
				// Assume default TagSize
				FCrypto.TagSize = 16;
				// Set Nonce before calling the EncryptInit
				// to comply with GCM-SIV padding for counter
				// if it is in use
				FCrypto.Nonce = Nonce;
			}
			else
				throw new EElMessageError(8200, Algorithm, "Unsupported algorithm: {0}", Algorithm);
			FSourceStream = SourceStream;
			FRead = 0;
			FWritten = 0;
			FSpool = EmptyArray();
			FSpoolSize = 0;
			FMac = EmptyArray();
			FAlgorithm = Algorithm;
			if (Count == 0)
				FTotalIn = SourceStream.Length - SourceStream.Position;
			else
				FTotalIn = Min(Count, SourceStream.Length - SourceStream.Position);
			// Assuming the GetLength decrypted size as FTotalIn is the input length.
			FTotalOut = FTotalIn;
			// GCM-SIV needs both sizes before InitializeEncryption, so they are set from the whole
			// expected input, not from what is read later.
			if (FCrypto.Mode == TSBSymmetricCipherMode.cimGCMSIV)
			{
				// Set associated data size and payload data size early
				// for GCM-SIV, to comply with GCM-SIV padding scheme
				FCrypto.AssociatedDataSize = GetLength(AssociatedData);
				// The cast truncates inputs of 2 GB or more.
				FCrypto.PayloadSize = (int) FTotalIn;
			}
			FCrypto.InitializeEncryption();
			// ChaCha20/Poly1305 receives the associated data through its AAD property after
			// initialization; other AEADs receive it as the first EncryptUpdate input.
			if (Algorithm == 29953)
			{
				((TElAEADChaCha20Poly1305SymmetricCrypto) FCrypto).Poly1305Mode = TSBPoly1305Mode.pmDefault;
				((TElAEADChaCha20Poly1305SymmetricCrypto) FCrypto).AAD = AssociatedData;
			}
			else
			{
				// For AEAD algorithms other than ChaCha20/Poly1305,
				// associated data is passed through EncryptUpdate.
				if (GetLength(AssociatedData) > 0)
				{
					// A one-byte output buffer is enough because associated data produces no
					// ciphertext.
					byte[] tmpBuf = null;
					int bufLen;
					SBUtils.__Global.SetLength(ref tmpBuf, 1);
					bufLen = 1;
					FCrypto.EncryptUpdate(
						AssociatedData, 
						0, 
						GetLength(AssociatedData), 
						ref tmpBuf, 
						0, 
						ref bufLen);
				}
				// Clearing this flag after the associated data makes later EncryptUpdate calls be
				// treated as payload.
				FCrypto.AssociatedData = false;
			}
			FFinalized = false;
		}
		
		public virtual void Destroy()
		{
			object fCrypto;
			if (FCrypto != null)
			{
				// FreeAndNil works on an object reference, so the field is passed through a local
				// and written back, leaving it null.
				fCrypto = (TElSymmetricCrypto) FCrypto;
				FreeAndNil(ref fCrypto);
				FCrypto = (TElSymmetricCrypto) fCrypto;
			}
			if (FKeyMaterial != null)
			{
				fCrypto = (TElSymmetricKeyMaterial) FKeyMaterial;
				FreeAndNil(ref fCrypto);
				FKeyMaterial = (TElSymmetricKeyMaterial) fCrypto;
			}
			ReleaseArray(ref FSpool);
			ReleaseArray(ref FMac);
		}
		
		// Frees the resources used by this class instance.
		public void Dispose()
		{
			Destroy();
			base.Dispose();
		}
		
		/// <summary> Gets a value indicating whether the current stream supports reading.</summary>
		public override bool CanRead
		{
			get
			{
				bool result;
				result = true;
				return result;
			}
			
		}
		/// <summary> Gets a value indicating whether the current stream supports seeking.</summary>
		public override bool CanSeek
		{
			get
			{
				bool result;
				result = true;
				return result;
			}
			
		}
		
		/// <summary> Gets a value indicating whether the current stream supports writing.</summary>
		public override bool CanWrite
		{
			get
			{
				bool result;
				result = true;
				return result;
			}
			
		}
		/// <summary> Gets a value indicating the length of the stream in bytes.</summary>
		public override long Length
		{
			get
			{
				long result;
				result = FTotalOut;
				return result;
			}
		}
		/// <summary> Gets or sets a value indicating the stream position in bytes. Setting this property not implemented.</summary>
		public override long Position
		{
			get
			{
				long result;
				result = FWritten;
				return result;
			}
			set
			{
			}
			
		}
		/// <summary> Not implemented.</summary>
		public override void  Flush()
		{
		}
		/// <summary>Returns the stream length for offset 0 with End origin and the current position for offset 0 with Current origin. Any other values return 0.</summary>
		public override long Seek(long Offset, System.IO.SeekOrigin Origin)
		{
			long result;
			if (((System.IO.SeekOrigin) Origin) == System.IO.SeekOrigin.End && Offset == 0)
				result = FTotalOut;
			else if (((System.IO.SeekOrigin) Origin) == System.IO.SeekOrigin.Current && Offset == 0)
				result = FWritten;
			else
				result = 0;
			return result;
		}
		/// <summary> Does nothing.</summary>
		public override void  SetLength(long Value)
		{
			
		}
		
		/// <summary> Reads data from the source stream, encrypts it, and outputs the resulting stream to the Buffer. Count bytes at Offset position is expected to be written.</summary>
		public override int Read(byte[] Buffer, int Offset, int Count)
		{
			int result = 0;
			byte[] Temp = null;
			int Read;
			byte[] Output = null;
			int OutSize;
			SBUtils.__Global.SetLength(ref Temp, 32768);
			int WritePos;
			int WriteCount;
			int readSize;
			bool stop;
			result = 0;
			WriteCount = Count;
			WritePos = Offset;
			// First, read waiting for output data.
			Read = ReadFromSpool(Buffer, WritePos, WriteCount);
			WritePos += Read;
			WriteCount -= Read;
			FWritten += Read;
			result += Read;
			// If we had enough, or we are finalized and the spool is empty, return.
			while (WriteCount > 0 || (FSpoolSize == 0 && !FFinalized))
			{
				// To encrypt more, read from the wrapped source stream.
				readSize = (int) Min(GetLength(Temp), FTotalIn - FRead);
				Read = FSourceStream.Read(Temp, 0, readSize);
				FRead += Read;
				stop = false;
				if (FOnProgress != null)
				{
					FOnProgress(
						this, 
						FTotalIn, 
						FRead, 
						ref stop);
				}

				if (stop)
					throw new EElMessageError(8213, "Cancelled by user");

				if (Read > 0)
				{
					// The first EncryptUpdate with a zero size only asks how much output is
					// needed; the second call encrypts into a buffer of that size.
					OutSize = 0;
					FCrypto.EncryptUpdate(
						Temp, 
						0, 
						Read, 
						ref Output, 
						0, 
						ref OutSize);
					// When the size query reports zero, one block is allocated as a minimum output
					// buffer.
					if (OutSize == 0)
						OutSize = FCrypto.BlockSize;
					SBUtils.__Global.SetLength(ref Output, OutSize);
					FCrypto.EncryptUpdate(
						Temp, 
						0, 
						Read, 
						ref Output, 
						0, 
						ref OutSize);
				}
				else
				{
					// If we are not finalized, the source has just been exhausted.
					if (!FFinalized)
					{
						// Finalize encryption.
						OutSize = FCrypto.BlockSize;
						// The final buffer holds one padding block and, for AEAD, the tag as well.
						if (IsAEADAlgorithm(FAlgorithm))
							OutSize = OutSize + FCrypto.TagSize;
						SBUtils.__Global.SetLength(ref Output, OutSize);
						FCrypto.FinalizeEncryption(ref Output, 0, ref OutSize);
						if (IsAEADAlgorithm(FAlgorithm))
						{
							if (FAlgorithm == 29953)
							{
								byte[] pTag = null;
								SBUtils.__Global.SetLength(ref pTag, 16);
								// For ChaCha20/Poly1305 the tag is taken from the Tag property
								// rather than from the end of the final output.
								pTag = ((TElAEADChaCha20Poly1305SymmetricCrypto) FCrypto).Tag;
								SBUtils.__Global.SetLength(ref FMac, FCrypto.TagSize);
								
								{
									int stop_i = FCrypto.TagSize - 1;
									for (readSize = 0; readSize <= stop_i; readSize++)
									FMac[readSize] = pTag[readSize];
								}
							}
							else if (OutSize >= FCrypto.TagSize)
							{
								SBUtils.__Global.SetLength(ref FMac, FCrypto.TagSize);
								// The tag is cut off the end of the final output, so it is kept in
								// FMac and never returned by Read.
								OutSize = OutSize - FCrypto.TagSize;
								SBMove(Output, OutSize, FMac, 0, FCrypto.TagSize);
							}
						}
						FFinalized = true;
					}
					else
						OutSize = 0;
				}
				// Take output from this output buffer.
				Read = (int) Min(OutSize, WriteCount);
				SBMove(Output, 0, Buffer, WritePos, Read);
				WritePos += Read;
				FWritten += Read;
				result += Read;
				WriteCount -= Read;
				// Spool extra data so we don't write too much next time.
				if (OutSize > Read)
					WriteToSpool(Output, Read, OutSize - Read);
				// Ends only once finalization is done and every spooled byte has been handed out.
				if (FFinalized && FSpoolSize == 0)
					break;
			}
			ReleaseArray(ref Temp);
			ReleaseArray(ref Output);
			return result;
		}
		
		// Not supported by this class.
		public override void  Write(byte[] Buffer, int Offset, int Count)
		{
			
		}
		
		// GOST 28147 needs the MAC buffer. Not used with other algorithms.
		
		public void  HandleMacNeeded(object Sender, long StartIndex, byte[] Buffer, int Offset, int MaxSize, ref int Read)
		{
			// Called before encryption is finalized, the tag is still empty, and this throws.
			if (GetLength(FMac) == 0)
				throw new EElMessageError(8207, "Internal error");
			// Copies at most MaxSize bytes of the tag.
			Read = (int) Min(MaxSize, GetLength(FMac));
			SBMove(FMac, 0, Buffer, Offset, Read);
		}
		
		public byte[] Mac
		{
			get { return FMac; }
		}

        public event TSBProgressEvent OnProgress
        {
            add
            {
                FOnProgress = (TSBProgressEvent)Delegate.Combine(FOnProgress, value);
            }
            remove
            {
                FOnProgress = (TSBProgressEvent)Delegate.Remove(FOnProgress, value);
            }
        }
    }
}
