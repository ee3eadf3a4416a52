/*
 * Produces PGP output from streams, files or several files packed into a TAR archive: encrypted,
 * signed, encrypted and signed, clear-text signed, or detached signatures. Each public operation
 * builds a bit mask of stages. CreateStreamSequence turns that mask into a chain of PGP stream
 * objects linked through PassTo. ProcessStreamSequence then pumps the source through the chain
 * using the StreamRead, StreamWrite and StreamFinish callbacks, which share the read and write
 * caches, FBytesLeft and FFinished. Signing operations first hash the whole input with
 * CalculateHash and build one signature per usable secret key or subkey with CalculateSignatures.
 * They then rewind the source, or replay a temporary copy, so the enveloping stage can embed those
 * signatures.
 */
using SBCustomFSAdapter;
using SBPGPKeys;
using SBPGPStreams;
using SBPGPConstants;
using SBPGPEntities;
using System;
using System.IO;
using SBUtils;
using SBStreams;
using System.Collections;
using SBBaseClasses;
using SBLists;
using SBTypes;
using SBStringList;
using SBPGPExceptions;
using SBHashFunction;
using SBPGPMD;
using SBPGPUtils;
using SBRndGenerator;
using SBDiskFSAdapter;
using SBRandom;
using SBTar;
using System.Diagnostics.CodeAnalysis;

namespace SBPGP
{
	/// <summary>
    /// This is a main class used for compressing, encrypting and signing information stored in files and streams.
    /// </summary>
    [SBTypes.PopulateAsyncMethods(true)]
    public partial class TElPGPWriter : SBBaseClasses.TSBComponentBase
	{
		/// <summary>
		/// Holds the signatures CalculateSignatures made for the current operation. They are handed
		/// to the enveloping stage or saved directly for detached output, and the list is emptied
		/// in the finally blocks of Sign and EncryptAndSign.
		/// </summary>
		protected internal SBLists.TSBDisposableObjectList FSignatures;
		/// <summary>
		/// Holds the stages in processing order. Index 0 receives input through StreamRead and the
		/// last entry writes through StreamWrite. ClearStreams frees them before each new chain is
		/// built.
		/// </summary>
		protected internal SBLists.TSBDisposableObjectList FStreams;
		/// <summary>
		/// The Seq constants are single-bit flags OR-ed into the mask given to
		/// CreateStreamSequence. The order of the chain is fixed by that method, not by the bit
		/// values.
		/// </summary>
		private const uint SeqEnveloping = 1;
		
		private const uint SeqCompressing = 2;
		
		private const uint SeqEncrypting = 4;
		
		private const uint SeqSignatures = 8;
		
		private const uint SeqArmoring = 16;
		
		private const uint SeqClearTextSignature = 32;
		
		/// <summary>
		/// Does not add a stage; it only sets IntegrityProtected on the encrypting stage.
		/// </summary>
		private const uint SeqIntegrityProtected = 1024;
		
		/// <summary>
		/// PGP hash algorithm numbers that SelectSignatureHashAlgorithm and the clear-text signing
		/// stage fall back to when HashAlgorithm is zero.
		/// </summary>
		private const int HashMD5 = 1;
		
		private const int HashSHA1 = 2;
		
		private const int HashSHA512 = 10;
		
		/// <summary>
		/// Mode values passed to the file system adapter's GetFileStream for opening source files
		/// (read) and destination files (create).
		/// </summary>
		private const uint FileModeRead = 1;
		
		private const uint FileModeCreate = 4;
		
		/// <summary>
		/// The two caches wrap the caller's source and destination only while ProcessStreamSequence
		/// runs. Their Stream properties are cleared afterwards, so no reference to caller streams
		/// is kept.
		/// </summary>
		private SBStreams.TElReadCachingStream FReadCache;
		
		private SBStreams.TElWriteCachingStream FWriteCache;
		
		/// <summary>
		/// SetCompressionLevel keeps this in the range 1 to 9; the constructor sets 9.
		/// </summary>
		private int FCompressionLevel;
		
		private bool FUseOldPackets;
		
		protected bool FArmor;
		
		protected SBPGPKeys.TElPGPKeyring FSigningKeys;
		
		protected SBPGPKeys.TElPGPKeyring FEncryptingKeys;
		
		protected TSBPGPEncryptionType FEncryptionType;
		
		protected bool FCompress;
		
		protected int FCompressionAlgorithm;
		
		protected SBPGPStreams.TSBPGPKeyPassphraseEvent FOnKeyPassphrase;
		
		protected TSBPGPProgressEvent FOnProgress;
		
		protected SBPGPEntities.TSBPGPTemporaryStreamEvent FOnTemporaryStream;
		
		protected string FArmorBoundary;
		
		protected string FFilename;
		
		protected SBStringList.TElStringList FArmorHeaders;
		
		protected SBStringList.TElStringList FPassphrases;
		
		protected System.DateTime FTimestamp;
		
		protected SBPGPConstants.TSBPGPProtectionType FProtection;
		
		protected Stream FInputStream;
		
		protected Stream FOutputStream;
		
		protected Stream FTempStream;
		
		/// <summary>
		/// True when FTempStream belongs to the writer and must be freed after the operation; false
		/// when a handler supplied it, in which case it is only truncated and rewound.
		/// </summary>
		protected bool FDestroyTempStream;
		
		/// <summary>
		/// Set only by StreamFinish; the pump loop in ProcessStreamSequence runs until it becomes
		/// true.
		/// </summary>
		protected bool FFinished;
		
		/// <summary>
		/// Zero means no explicit choice. SelectSignatureHashAlgorithm then picks an algorithm per
		/// key, and the clear-text stage uses SHA-1.
		/// </summary>
		protected int FHashAlgorithm;
		
		/// <summary>
		/// When this is zero, CreateStreamSequence leaves out the encrypting stage even if the mask
		/// requests it.
		/// </summary>
		protected int FSymmetricKeyAlgorithm;
		
		protected TSBPGPSignBufferingMethod FSignBufferingMethod;
		
		/// <summary>
		/// Gets one context per hash algorithm the signing keys need. CalculateHash fills and
		/// finalizes it, and CreateSignature clones a context from it for each key.
		/// </summary>
		protected SBPGPMD.TElPGPHashingPool FHashingPool;
		
		protected bool FUseNewFeatures;
		
		/// <summary>
		/// Bytes still to be handed to the chain. A negative value means the length is unknown, and
		/// reading stops at the first short block.
		/// </summary>
		protected long FBytesLeft;
		
		/// <summary>
		/// Running count of bytes read, reported as progress when the total length is unknown.
		/// </summary>
		protected long FTotalRead;
		
		protected bool FInputIsText;
		
		protected bool FTextCompatibilityMode;
		
		protected bool FPreserveFilePaths;
		
		protected bool FUndefInputLength;
		
		/// <summary>
		/// Disk adapter created by the constructor; CurrentFSAdapter uses it whenever no
		/// FileSystemAdapter is assigned.
		/// </summary>
		protected SBCustomFSAdapter.TElCustomFileSystemAdapter FDefaultFSAdapter;
		
		protected SBCustomFSAdapter.TElCustomFileSystemAdapter FFileSystemAdapter;
		
		/// <summary>
		/// Forwards passphrase requests from the clear-text signing stage to the user's handler,
		/// with this writer as sender. When no handler is attached, the request is cancelled.
		/// </summary>
		private void StreamKeyPassphrase(object Sender, SBPGPKeys.TElPGPCustomSecretKey Key, ref string Passphrase, ref bool Cancel)
		{
			if (FOnKeyPassphrase != null)
			{
				FOnKeyPassphrase(this, Key, ref Passphrase, ref Cancel);
			}
			else
			{
				Cancel = true;
			}
		}
		
		/// <summary>
		/// Input callback for the first stage. It reads at most MaxSize bytes from the read cache,
		/// counts them against FBytesLeft, sets Last when input is exhausted, and raises
		/// OnProgress.
		/// </summary>
		private void StreamRead(object Sender, object UserData, ref byte[] Buffer, int MaxSize, ref int Written, ref bool Last)
		{
			bool abort;
			long toRead;
			bool unknownSize;
			
			// The length mode is captured before FBytesLeft is decremented below, because the
			// decrement can take a known count to zero or below.
			unknownSize = FBytesLeft < 0;
			if (FBytesLeft > 0)
			{
				// Example: with 100000 bytes left and MaxSize 65536, the first call requests 65536
				// and the second requests 34464.
				toRead = SBPGPUtils.__Global.Min64(FBytesLeft, (long)MaxSize);
			}
			else
			{
				// Unknown length, or a count that has already reached zero, requests a full
				// buffer.
				toRead = MaxSize;
			}

			Written = FReadCache.Read(Buffer, 0, (int)toRead);
			if (unknownSize)
			{
				// With unknown length, a block shorter than requested is treated as the end of the
				// input.
				Last = Written < toRead;
			}
			else
			{
				// Continuing the example: 100000 − 65536 leaves 34464, so Last is false; after the
				// second read 0 is left and Last becomes true.
				FBytesLeft = FBytesLeft - Written;
				Last = FBytesLeft <= 0;
			}

			FTotalRead = FTotalRead + Written;
			if (FOnProgress != null)
			{
				abort = false;
				if (unknownSize)
				{
					FOnProgress(this, FTotalRead, -1, ref abort);
				}
				else
				{
					// With a known length, progress is reported as the input stream's position
					// against its size instead of FTotalRead.
					FOnProgress(this, SBStreams.__Global.StreamPosition(FInputStream), SBStreams.__Global.StreamSize(FInputStream), ref abort);
				}

				// A handler that sets abort ends the input at this block by marking it last.
				// Processing then completes as if the input had ended.
				if (Last || abort)
					Last = true;
			}
		}
		
		/// <summary>
		/// Only the last stage has this callback, so every byte of output passes through the write
		/// cache to the destination.
		/// </summary>
		private void StreamWrite(object Sender, object UserData, byte[] Buffer, int Index, int Size)
		{
			FWriteCache.Write(Buffer, Index, Size);
		}
		
		/// <summary>
		/// Called when the last stage completes. It flushes buffered output, detaches both caches
		/// and sets FFinished, which stops the pump loop.
		/// </summary>
		private void StreamFinish(object Sender)
		{
			// The flush must come before the Stream is cleared; otherwise bytes still in the cache
			// would never reach the destination.
			FWriteCache.Flush();
			
			FReadCache.Stream = null;
			FWriteCache.Stream = null;
			FFinished = true;
		}
		
		/// <summary>
		/// Lets stages obtain a temporary stream from the OnTemporaryStream handler. Stream is
		/// reset to null first, so without a handler the stage gets null and FreeOnFinish is left
		/// unchanged.
		/// </summary>
		private void StreamTempStream(object Sender, ref Stream Stream, ref bool FreeOnFinish)
		{
			Stream = null;
			if (FOnTemporaryStream != null)
			{
				FOnTemporaryStream(this, ref Stream, ref FreeOnFinish);
			}
		}
		
		/// <summary>
		/// Values outside 1 to 9 are ignored and the previous level stays. For example, setting 0
		/// or 10 on a new writer leaves 9.
		/// </summary>
		private void SetCompressionLevel(int Value)
		{
			if (Value >= 1 && Value <= 9)
			{
				FCompressionLevel = Value;
			}
		}
		
		/// <summary>
		/// Each stage is freed explicitly before the list is emptied. CreateStreamSequence and
		/// Destroy rely on this to release the previous chain.
		/// </summary>
		protected void ClearStreams()
		{
			int i;
			int stop;
			
			stop = FStreams.Count - 1;
			i = 0;
			if (i <= stop)
			{
				stop++;
				do
				{
					(FStreams[i] as SBPGPStreams.TElPGPStream).Free();
					i++;
				}
				while (i != stop);
			}
			FStreams.Clear();
		}
		
		/// <summary>
		/// Frees every signature object and then empties the list. This runs before new signatures
		/// are calculated and after each signing operation.
		/// </summary>
		protected void ClearSignatures()
		{
			int i;
			int stop;
			
			stop = FSignatures.Count - 1;
			i = 0;
			if (i <= stop)
			{
				stop++;
				do
				{
					(FSignatures[i] as SBPGPKeys.TElPGPSignature).Free();
					i++;
				}
				while (i != stop);
			}
			FSignatures.Clear();
		}
		
		/// <summary>
		/// Builds the chain requested by Mask. Each new stage is linked to the previous one with
		/// PassTo, so data flows from enveloping to compressing to encrypting to armoring; absent
		/// stages are skipped. Example: mask 1|4|16 gives enveloping → encrypting → armoring.
		/// </summary>
		protected void CreateStreamSequence(uint Mask)
		{
			TElPGPStream lastStream;
			TElPGPStream stream;
			
			// The previous chain is freed first, because every operation rebuilds its own chain.
			ClearStreams();
			lastStream = null;
			// Clear-text signing is exclusive: one signing stage is added and the method returns,
			// so any other bits in Mask are ignored.
			if ((Mask & SeqClearTextSignature) > 0)
			{
				stream = new SBPGPStreams.TElPGPSigningStream();
				stream.UseOldPackets = FUseOldPackets;
				// A zero HashAlgorithm falls back to SHA-1 for this stage, without the per-key
				// choice made by SelectSignatureHashAlgorithm.
				if (FHashAlgorithm != 0)
				{
					((TElPGPSigningStream)stream).HashAlgorithm = FHashAlgorithm;
				}
				else
				{
					((TElPGPSigningStream)stream).HashAlgorithm = HashSHA1;
				}
				((TElPGPSigningStream)stream).Keyring = FSigningKeys;
				((TElPGPSigningStream)stream).OnKeyPassphrase += new SBPGPStreams.TSBPGPKeyPassphraseEvent(StreamKeyPassphrase);
				((TElPGPSigningStream)stream).Headers.Assign(FArmorHeaders);
				FStreams.Add(stream);
				return;
			}

			if ((Mask & SeqEnveloping) > 0)
			{
				stream = new SBPGPStreams.TElPGPEnvelopingStream();
				stream.UseOldPackets = FUseOldPackets;
				stream.OnTemporaryStream += new SBPGPEntities.TSBPGPTemporaryStreamEvent(StreamTempStream);
				((TElPGPEnvelopingStream)stream).Filename = FFilename;
				((TElPGPEnvelopingStream)stream).Timestamp = FTimestamp;
				((TElPGPEnvelopingStream)stream).TextMode = FInputIsText;
				// Signatures must already exist when the chain is built, because they are attached
				// to the enveloping stage here. Sign and EncryptAndSign therefore call
				// CalculateSignatures before CreateStreamSequence.
				if ((Mask & SeqSignatures) > 0)
				{
					int i;
					int stop;
					
					stop = FSignatures.Count - 1;
					i = 0;
					if (i <= stop)
					{
						stop++;
						do
						{
							((TElPGPEnvelopingStream)stream).AddSignature(FSignatures[i] as SBPGPKeys.TElPGPSignature);
							i++;
						}
						while (i != stop);
					}

					((TElPGPEnvelopingStream)stream).UseOnePassSignatures = FUseNewFeatures;
				}

				if (lastStream != null)
				{
					lastStream.PassTo = stream;
				}

				lastStream = stream;
				FStreams.Add(stream);
			}

			// Level and algorithm are copied into the stage now, so later property changes do not
			// affect this chain.
			if ((Mask & SeqCompressing) > 0)
			{
				stream = new SBPGPStreams.TElPGPCompressingStream();
				stream.UseOldPackets = FUseOldPackets;
				stream.OnTemporaryStream += new SBPGPEntities.TSBPGPTemporaryStreamEvent(StreamTempStream);

				((TElPGPCompressingStream)stream).CompressionLevel = FCompressionLevel;
				((TElPGPCompressingStream)stream).Algorithm = FCompressionAlgorithm;
				if (lastStream != null)
				{
					lastStream.PassTo = stream;
				}

				lastStream = stream;
				FStreams.Add(stream);
			}

			// Both the mask bit and a non-zero symmetric algorithm are required for this stage to
			// be added.
			if ((Mask & SeqEncrypting) > 0 && FSymmetricKeyAlgorithm != 0)
			{
				stream = new SBPGPStreams.TElPGPEncryptingStream();
				stream.UseOldPackets = FUseOldPackets;
				stream.OnTemporaryStream += new SBPGPEntities.TSBPGPTemporaryStreamEvent(StreamTempStream);
				// EncryptionType chooses the recipients: etPublicKey uses the encrypting keyring,
				// etPassphrase copies the passphrase list, and etBoth does both.
				if (EncryptionType == TSBPGPEncryptionType.etPublicKey || EncryptionType == TSBPGPEncryptionType.etBoth)
				{
					((TElPGPEncryptingStream)stream).Keyring = FEncryptingKeys;
				}

				if (FEncryptionType == TSBPGPEncryptionType.etPassphrase || FEncryptionType == TSBPGPEncryptionType.etBoth)
				{
					((TElPGPEncryptingStream)stream).Passphrases.Assign(FPassphrases);
				}

				((TElPGPEncryptingStream)stream).Protection = FProtection;
				((TElPGPEncryptingStream)stream).Algorithm = FSymmetricKeyAlgorithm;
				((TElPGPEncryptingStream)stream).PassphraseAlgorithm = FSymmetricKeyAlgorithm;
				((TElPGPEncryptingStream)stream).IntegrityProtected = (Mask & SeqIntegrityProtected) > 0;
				if (lastStream != null)
				{
					lastStream.PassTo = stream;
				}

				lastStream = stream;
				FStreams.Add(stream);
			}

			// Armoring is always the final stage. Its boundary and headers come from ArmorBoundary
			// and ArmorHeaders, and unlike the other stages it gets no temporary-stream handler.
			if ((Mask & SeqArmoring) > 0)
			{
				stream = new SBPGPStreams.TElPGPArmoringStream();
				((TElPGPArmoringStream)stream).Boundary = FArmorBoundary;
				((TElPGPArmoringStream)stream).Headers.Assign(FArmorHeaders);
				if (lastStream != null)
				{
					lastStream.PassTo = stream;
				}
				FStreams.Add(stream);
			}
		}
		
		/// <summary>
		/// Runs the chain built by CreateStreamSequence from SrcStream to DestStream. The first
		/// stage reads through StreamRead and the last writes through StreamWrite; DataAvailable is
		/// called repeatedly until StreamFinish reports completion.
		/// </summary>
		protected void ProcessStreamSequence(Stream SrcStream, Stream DestStream)
		{
			int count;
			
			count = FStreams.Count;
			// An empty chain writes nothing and leaves both streams untouched.
			if (count == 0)
			{
				return;
			}

			// Seeds the random generator before any stage runs.
			SBRandom.__Global.SBRndSeed(SBUtils.__Global.EmptyArray());
			try
			{
				FInputStream = SrcStream;
				FOutputStream = DestStream;
				// The caches are attached here and detached in finally, so each call works only on
				// the streams passed in.
				FReadCache.Stream = SrcStream;
				FWriteCache.Stream = DestStream;
				(FStreams[0] as SBPGPStreams.TElPGPStream).FOnRead = new SBPGPEntities.TSBPGPReadEvent(StreamRead);
				(FStreams[count - 1] as SBPGPStreams.TElPGPStream).FOnWrite = new SBPGPEntities.TSBPGPWriteEvent(StreamWrite);
				(FStreams[count - 1] as SBPGPStreams.TElPGPStream).FOnFinish = new SBTypes.TNotifyEvent(StreamFinish);
				// FFinished and FTotalRead are reset because the writer can be reused across
				// operations.
				FFinished = false;
				FTotalRead = 0;
				(FStreams[0] as SBPGPStreams.TElPGPStream).Process(null, null);

				// Each DataAvailable call lets the first stage pull input through StreamRead and
				// pass it down the chain.
				while (!FFinished)
				{
					(FStreams[0] as TElPGPStream).DataAvailable();
				}
			}
			finally
			{
				FReadCache.Stream = null;
				FWriteCache.Stream = null;
			}
		}
		
		/// <summary>
		/// Hashes the input once with every algorithm the signing keys need, optionally copying the
		/// bytes to DestStream so they can be replayed later. It leaves SrcStream positioned after
		/// the hashed data. The caller must have assigned SigningKeys.
		/// </summary>
		protected void CalculateHash(Stream SrcStream, Stream DestStream = null, long Count = 0)
		{
			byte[] buffer;
			int Read_;
			int i;
			int count;
			bool read_all;
			long toRead;
			
			buffer = null;
			// A Count of 0 means "everything from the current position", or everything up to end
			// of stream when UndefInputLength is set.
			if (Count == 0)
			{
				if (FUndefInputLength)
				{
					Count = -1;
				}
				else
				{
					Count = SBStreams.__Global.StreamSize(SrcStream) - SBStreams.__Global.StreamPosition(SrcStream);
				}
			}

			// The pool is rebuilt for the current keyring. Keys and subkeys whose algorithm cannot
			// sign add no context.
			FHashingPool.Clear();
			int stop;
			stop = FSigningKeys.SecretCount - 1;
			i = 0;
			if (i <= stop)
			{
				stop++;
				do
				{
					if (SBPGPUtils.__Global.IsPublicKeySigningAlgorithm(FSigningKeys.get_SecretKeys(i).PublicKeyAlgorithm))
					{
						FHashingPool.Add(SelectSignatureHashAlgorithm(FSigningKeys.get_SecretKeys(i)), true);
					}

					int stop1;
					stop1 = FSigningKeys.get_SecretKeys(i).SubkeyCount - 1;
					count = 0;
					if (count <= stop1)
					{
						stop1++;
						do
						{
							if (SBPGPUtils.__Global.IsPublicKeySigningAlgorithm(FSigningKeys.get_SecretKeys(i)[count].PublicKeyAlgorithm))
							{
								FHashingPool.Add(SelectSignatureHashAlgorithm(FSigningKeys.get_SecretKeys(i)[count]), true);
							}
							count++;
						}
						while (count != stop1);
					}
					i++;
				}
				while (i != stop);
			}
			// A negative Count means reading continues until the source returns 0 bytes.
			read_all = Count < 0;
			// Text mode and compatibility settings are applied before Reset and the first Update.
			FHashingPool.DataIsText = FInputIsText;
			FHashingPool.CompMode = FTextCompatibilityMode;
			FHashingPool.Reset();
			SBUtils.__Global.SetLength(ref buffer, 65536);
			do
			{
				if (read_all)
				{
					toRead = 65536;
				}
				else
				{
					// Example: Count 150000 reads 65536, 65536 and then 18928, after which Count
					// is 0 and the loop stops.
					toRead = SBPGPUtils.__Global.Min64(65536, Count);
				}

				Read_ = SrcStream.Read(buffer, 0, (int)toRead);
				FHashingPool.Update(buffer, 0, Read_);
				// Used by the temporary-stream buffering method, so the hashed bytes can later be
				// fed to the chain without rereading the source.
				if (DestStream != null)
				{
					DestStream.Write(buffer, 0, Read_);
				}

				if (!read_all)
				{
					Count = Count - Read_;
				}
			}

			while (Read_ != 0 && (read_all || Count > 0));
			// The loop has ended on end of stream or when Count reached zero. Finalizing fixes the
			// digests that CreateSignature later clones for each key.
			FHashingPool.NFinalize();
			SBUtils.__Global.ReleaseArray(ref buffer);
		}
		
		/// <summary>
		/// Creates one signature for every enabled, signing-capable secret key and subkey, using
		/// the contexts CalculateHash finalized. Signatures are added in keyring order, each
		/// primary key before its subkeys.
		/// </summary>
		protected void CalculateSignatures()
		{
			int i;
			int stop;
			
			ClearSignatures();
			// Without a keyring the list stays empty.
			if (FSigningKeys == null)
			{
				return;
			}

			int count;
			SBPGPKeys.TElPGPSecretKey key;
			SBPGPKeys.TElPGPSecretSubkey subkey;
			SBPGPKeys.TElPGPSignature signature;
			
			stop = FSigningKeys.SecretCount - 1;
			i = 0;
			if (i <= stop)
			{
				stop++;
				do
				{
					key = FSigningKeys.get_SecretKeys(i);
					// Disabled keys and keys with non-signing algorithms are skipped. Their
					// subkeys are still examined even when the primary key is skipped.
					if (SBPGPUtils.__Global.IsPublicKeySigningAlgorithm(key.PublicKeyAlgorithm) && key.Enabled)
					{

						// CreateSignature raises an exception when a key cannot sign, so one
						// failing key aborts the whole operation.
						signature = CreateSignature(key);
						if (signature != null)
						{
							FSignatures.Add(signature);
						}
					}

					int stop1;
					stop1 = key.SubkeyCount - 1;
					count = 0;
					if (count <= stop1)
					{
						stop1++;
						do
						{
							subkey = key[count];
							if (SBPGPUtils.__Global.IsPublicKeySigningAlgorithm(subkey.PublicKeyAlgorithm) && subkey.Enabled)
							{
								signature = CreateSignature(subkey);
								if (signature != null)
								{
									FSignatures.Add(signature);
								}
							}

							count++;
						}
						while (count != stop1);
					}

					i++;
				}
				while (i != stop);
			}
		}
		
		/// <summary>
		/// Chooses the hash algorithm for one key. CalculateHash and SetupSignature both call it,
		/// so the signature's algorithm matches a context in the pool.
		/// </summary>
		protected int SelectSignatureHashAlgorithm(SBPGPKeys.TElPGPCustomSecretKey ForKey)
		{
			int result;
			
			// For key algorithm 17, an explicit hash is used only if its digest is at least as
			// long as the key's own hash algorithm's. Example: an explicit 160-bit digest against
			// a key hash of 256 bits yields the key's algorithm.
			if (ForKey.PublicKeyAlgorithm == 17)
			{
				if (FHashAlgorithm == 0 || (SBUtils.__Global.GetDigestSizeBits(SBPGPUtils.__Global.TranslateMDAlgorithmFromPGP(FHashAlgorithm)) < SBUtils.__Global.GetDigestSizeBits(SBPGPUtils.__Global.TranslateMDAlgorithmFromPGP(ForKey.KeyHashAlgorithm))))
				{
					result = ForKey.KeyHashAlgorithm;
				}
				else
				{
					result = FHashAlgorithm;
				}
			}
			else
			{
				// With no explicit hash, old packets force MD5. Otherwise algorithm 19 derives the
				// hash from the key's curve, algorithm 22 uses SHA-512, and all others use SHA-1.
				if (FHashAlgorithm == 0)
				{
					if (FUseOldPackets)
					{
						result = HashMD5;
					}
					else if (ForKey.PublicKeyAlgorithm == 19)
					{
						result = SBPGPUtils.__Global.HashAlgorithmByPGPCurve(ForKey.Curve);
					}
					else if (ForKey.PublicKeyAlgorithm == 22)
					{
						result = HashSHA512;
					}
					else
					{
						result = HashSHA1;
					}
				}
				else
				{
					result = FHashAlgorithm;
				}
			}

			return result;
		}
		
		/// <summary>
		/// Gets the buffering stream for signing. The handler may supply one and decide whether the
		/// writer frees it; otherwise a MemoryStream owned by the writer is used. The result is
		/// stored in FTempStream, which the finally blocks of Sign and EncryptAndSign clean up.
		/// </summary>
		protected Stream CreateTemporaryStream()
		{
			Stream result;
			Stream Stream = null;
			
			// Reset before the handler runs, so a handler that supplies a stream without setting
			// the flag keeps ownership of it.
			FDestroyTempStream = false;
			if (FOnTemporaryStream != null)
			{
				FOnTemporaryStream(this, ref Stream, ref FDestroyTempStream);
			}

			if (Stream == null)
			{
				Stream = new MemoryStream();
				FDestroyTempStream = true;
			}

			FTempStream = Stream;
			result = Stream;
			return result;
		}
		
		/// <summary>
		/// Writes a TAR archive of the given entries into a temporary stream and returns it rewound
		/// to position 0. DisposeStream tells the caller whether it must free that stream
		/// afterwards.
		/// </summary>
		protected Stream PackFilesToTar(SBStringList.TElStringList SourceFileNames, SBLists.ArrayList SourceStreams, out bool DisposeStream)
		{
			Stream result;
			int i;
			int stop;
			
			SBTar.TElTarWriterLow Tar;
			Stream Stream1 = null;
			SBCustomFSAdapter.TElCustomFileSystemAdapter FSAdapter = CurrentFSAdapter();
			// Each stream needs a name at the same index, but names may outnumber streams. Any
			// name without a non-null stream is opened as a file. Example: three names with
			// streams [s0, null] take s0 for name 0 and open files for names 1 and 2.
			if (SourceFileNames == null || (SourceStreams != null && SourceStreams.Count > SourceFileNames.Count))
			{
				throw new SBPGPExceptions.EElPGPWriterException("All input streams must have corresponding names");
			}

			DisposeStream = false;
			int i1;
			string strName;
			Stream Stream2 = null;
			// Same ownership rule as CreateTemporaryStream: a stream from the handler is freed
			// only if the handler set DisposeStream.
			if (FOnTemporaryStream != null)
			{
				FOnTemporaryStream(this, ref Stream2, ref DisposeStream);
			}

			if (Stream2 == null)
			{
				Stream2 = new MemoryStream();
				DisposeStream = true;
			}
			Tar = new SBTar.TElTarWriterLow(Stream2);
			try
			{
				stop = SourceFileNames.Count - 1;
				i = 0;
				if (i <= stop)
				{
					stop++;
					do
					{
						// PreserveFilePaths applies only to entries supplied as streams.
						if (SourceStreams != null && i < SourceStreams.Count && SourceStreams[i] != null)
						{
							if (FPreserveFilePaths)
							{

								strName = SourceFileNames[i];
							}
							else
							{

								strName = SBStrUtils.__Global.SBExtractFileName(SourceFileNames[i]);
							}
							// Each entry is stamped with the current UTC time.
							Tar.AddFile(SourceStreams[i] as Stream, strName, SBUtils.__Global.UTCNow(), 0);
						}
						else
						{
							try
							{
								i1 = FSAdapter.GetFileStream(SourceFileNames[i], FileModeRead, SBCustomFSAdapter.TSBFileShareMode.ssmDenyWrite, ref Stream1);
								if (i1 != 0)
								{
									SBCustomFSAdapter.__Global.RaiseVFSAdapterError(i1, SourceFileNames[i]);
								}
								try
								{
									// Files opened from disk are always stored under their bare
									// file name.
									Tar.AddFile(Stream1, SBStrUtils.__Global.SBExtractFileName(SourceFileNames[i]), SBUtils.__Global.UTCNow(), 0);
								}
								finally
								{
									// Each opened file is freed as soon as it has been added, so
									// only one source file is open at a time.
									object tmpObj = Stream1;
									SBUtils.__Global.FreeAndNil(ref tmpObj);
									Stream1 = (Stream)tmpObj;
								}

							}
							catch (Exception ex)
							{
								// The default handler decides whether the original exception is
								// rethrown. Otherwise it is replaced by a writer exception that
								// names the file.
								if (SBBaseClasses.__Global.DefaultExceptionHandler(ex, InternalObjectID))
								{
									throw;
								}
								throw new EElPGPWriterException($"Failed to open {SourceFileNames[i]}");

							}
						}
						i++;
					}
					while (i != stop);
				}
			}
			finally
			{
				// The archive writer is flushed and freed even when adding an entry failed.
				Tar.Flush();
				Object tmpObj1 = Tar;
				SBUtils.__Global.FreeAndNil(ref tmpObj1);
				Tar = (SBTar.TElTarWriterLow)tmpObj1;
			}
			// The stream is rewound so Encrypt, Sign or EncryptAndSign read the archive from its
			// start.
			SBStreams.__Global.SetStreamPosition(Stream2, 0);
			result = Stream2;
			return result;
		}
		
		/// <summary>
		/// Returns the user-assigned adapter when there is one; otherwise it returns the default
		/// disk adapter.
		/// </summary>
		protected SBCustomFSAdapter.TElCustomFileSystemAdapter CurrentFSAdapter()
		{
			SBCustomFSAdapter.TElCustomFileSystemAdapter result;
			if (FFileSystemAdapter == null)
			{
				result = FDefaultFSAdapter;
				return result;
			}

			result = FFileSystemAdapter;
			return result;
		}
		
		/// <summary>
		/// Only the reference is stored; the keyring is neither copied nor freed by the writer.
		/// </summary>
		protected void SetSigningKeys(SBPGPKeys.TElPGPKeyring Value)
		{
			if (FSigningKeys != Value)
			{
				FSigningKeys = Value;
			}
		}
		
		protected void SetEncryptingKeys(SBPGPKeys.TElPGPKeyring Value)
		{
			if (FEncryptingKeys != Value)
			{
				FEncryptingKeys = Value;
			}
		}
		
		protected void SetFileSystemAdapter(SBCustomFSAdapter.TElCustomFileSystemAdapter Value)
		{
			FFileSystemAdapter = Value;
		}
		
		/// <summary>
		/// Sets the defaults: public-key encryption, automatic hash choice, compression level 9,
		/// text compatibility on, new features on and rewind buffering. Compress and Armor start
		/// false.
		/// </summary>
		public TElPGPWriter(SBBaseClasses.Component AOwner)
		{
			FStreams = new TSBDisposableObjectList();
			FArmorHeaders = new TElStringList();
			FPassphrases = new TElStringList();
			FProtection = TSBPGPProtectionType.ptNormal;
			FHashAlgorithm = 0;
			FSymmetricKeyAlgorithm = 3;
			// Because rewind is the default, non-detached signing repositions the source stream
			// unless SignBufferingMethod is changed.
			FSignBufferingMethod = TSBPGPSignBufferingMethod.sbmRewind;
			FHashingPool = new TElPGPHashingPool();
			FTempStream = null;
			FEncryptionType = TSBPGPEncryptionType.etPublicKey;
			FSignatures = new TSBDisposableObjectList();
			FUseNewFeatures = true;
			FUseOldPackets = false;
			FInputIsText = false;
			FTextCompatibilityMode = true;
			FUndefInputLength = false;
			FCompressionLevel = 9;
			FCompressionAlgorithm = 1;
			FFileSystemAdapter = null;
			FDefaultFSAdapter = new TElDiskFileSystemAdapter();
			FReadCache = new TElReadCachingStream();
			FWriteCache = new TElWriteCachingStream();
		}
		
		public TElPGPWriter() : this(null)
		{
		}
		
		/// <summary>
		/// Releases everything the writer holds, including the adapter assigned through
		/// FileSystemAdapter.
		/// </summary>
		public override void Destroy()
		{
			object tmpObj2;
			
			// Elements are freed first so that freeing the lists afterwards leaves no stage or
			// signature behind.
			ClearStreams();
			ClearSignatures();
			tmpObj2 = FSignatures;
			SBUtils.__Global.FreeAndNil(ref tmpObj2);
			FSignatures = (SBLists.TSBDisposableObjectList)tmpObj2;
			tmpObj2 = FHashingPool;
			SBUtils.__Global.FreeAndNil(ref tmpObj2);
			FHashingPool = (SBPGPMD.TElPGPHashingPool)tmpObj2;
			tmpObj2 = FStreams;
			SBUtils.__Global.FreeAndNil(ref tmpObj2);
			FStreams = (SBLists.TSBDisposableObjectList)tmpObj2;
			tmpObj2 = FArmorHeaders;
			SBUtils.__Global.FreeAndNil(ref tmpObj2);
			FArmorHeaders = (SBStringList.TElStringList)tmpObj2;
			tmpObj2 = FPassphrases;
			SBUtils.__Global.FreeAndNil(ref tmpObj2);
			FPassphrases = (SBStringList.TElStringList)tmpObj2;
			tmpObj2 = FDefaultFSAdapter;
			SBUtils.__Global.FreeAndNil(ref tmpObj2);
			FDefaultFSAdapter = (SBCustomFSAdapter.TElCustomFileSystemAdapter)tmpObj2;
			tmpObj2 = FReadCache;
			SBUtils.__Global.FreeAndNil(ref tmpObj2);
			FReadCache = (SBStreams.TElReadCachingStream)tmpObj2;
			tmpObj2 = FWriteCache;
			SBUtils.__Global.FreeAndNil(ref tmpObj2);
			FWriteCache = (SBStreams.TElWriteCachingStream)tmpObj2;
			SBUtils.__Global.ReleaseString(ref FArmorBoundary);
			SBUtils.__Global.ReleaseString(ref FFilename);
			FInputStream = null;
			FOutputStream = null;
			FTempStream = null;
			// The assigned adapter is freed along with the writer, so it should not be shared with
			// code that outlives the writer.
			tmpObj2 = FFileSystemAdapter;
			SBUtils.__Global.FreeAndNil(ref tmpObj2);
			FFileSystemAdapter = (SBCustomFSAdapter.TElCustomFileSystemAdapter)tmpObj2;
			base.Destroy();
		}
		
		/// <summary>
		/// Encrypts the specified file
		/// </summary>
		public void EncryptFile(string ASourceFile, string ADestFile)
		{
			object tmpObj1;
			Stream Stream;
			Stream Stream1;
			int FResult;

			Stream = null;
			Stream1 = null;
			SBCustomFSAdapter.TElCustomFileSystemAdapter FSAdapter = CurrentFSAdapter();
			// The source is opened for reading with writes by others denied. The destination is
			// created exclusively.
			FResult = FSAdapter.GetFileStream(ASourceFile, FileModeRead, SBCustomFSAdapter.TSBFileShareMode.ssmDenyWrite, ref Stream);
			if (FResult != 0)
			{
				SBCustomFSAdapter.__Global.RaiseVFSAdapterError(FResult, ASourceFile);
			}

			FResult = FSAdapter.GetFileStream(ADestFile, FileModeCreate, SBCustomFSAdapter.TSBFileShareMode.ssmExclusive, ref Stream1);
			if (FResult != 0)
			{
				// If the destination cannot be opened, the source is freed before the error is
				// raised, because the try block below has not been entered yet.
				tmpObj1 = Stream;
				SBUtils.__Global.FreeAndNil(ref tmpObj1);
				Stream = (System.IO.Stream)tmpObj1;
				SBCustomFSAdapter.__Global.RaiseVFSAdapterError(FResult, ADestFile);
			}
			try
			{
				// Count 0 makes Encrypt process everything from the current position.
				Encrypt(Stream, Stream1, 0);
			}
			finally
			{
				// Both streams were opened here, so both are freed whether encryption succeeds or
				// fails.
				tmpObj1 = Stream;
				SBUtils.__Global.FreeAndNil(ref tmpObj1);
				Stream = (System.IO.Stream)tmpObj1;
				tmpObj1 = Stream1;
				SBUtils.__Global.FreeAndNil(ref tmpObj1);
				Stream1 = (System.IO.Stream)tmpObj1;
			}
		}
		
		/// <summary>
		/// Signs the specified file, optionally creating a detached signature.
		/// </summary>
		public void SignFile(string ASourceFile, string ADestFile, bool Detached = false)
		{
			object tmpObj1;
			Stream Stream;
			Stream Stream1;
			int FResult;

			Stream = null;
			Stream1 = null;
			SBCustomFSAdapter.TElCustomFileSystemAdapter FSAdapter = CurrentFSAdapter();
			FResult = FSAdapter.GetFileStream(ASourceFile, FileModeRead, SBCustomFSAdapter.TSBFileShareMode.ssmDenyWrite, ref Stream);
			if (FResult != 0)
			{
				SBCustomFSAdapter.__Global.RaiseVFSAdapterError(FResult, ASourceFile);
			}

			FResult = FSAdapter.GetFileStream(ADestFile, FileModeCreate, SBCustomFSAdapter.TSBFileShareMode.ssmExclusive, ref Stream1);
			if (FResult != 0)
			{
				tmpObj1 = Stream;
				SBUtils.__Global.FreeAndNil(ref tmpObj1);
				Stream = (System.IO.Stream)tmpObj1;
				SBCustomFSAdapter.__Global.RaiseVFSAdapterError(FResult, ADestFile);
			}
			try
			{
				// Detached selects a signature-only output instead of a signed envelope containing
				// the data.
				Sign(Stream, Stream1, Detached, 0);
			}
			finally
			{
				tmpObj1 = Stream;
				SBUtils.__Global.FreeAndNil(ref tmpObj1);
				Stream = (System.IO.Stream)tmpObj1;
				tmpObj1 = Stream1;
				SBUtils.__Global.FreeAndNil(ref tmpObj1);
				Stream1 = (System.IO.Stream)tmpObj1;
			}
		}
		
		/// <summary>
		/// Encrypts and signs the specified file.
		/// </summary>
		public void EncryptAndSignFile(string ASourceFile, string ADestFile)
		{
			object tmpObj1;
			Stream Stream;
			Stream Stream1;
			int FResult;

			Stream = null;
			Stream1 = null;
			SBCustomFSAdapter.TElCustomFileSystemAdapter FSAdapter = CurrentFSAdapter();
			FResult = FSAdapter.GetFileStream(ASourceFile, FileModeRead, SBCustomFSAdapter.TSBFileShareMode.ssmDenyWrite, ref Stream);
			if (FResult != 0)
			{
				SBCustomFSAdapter.__Global.RaiseVFSAdapterError(FResult, ASourceFile);
			}

			FResult = FSAdapter.GetFileStream(ADestFile, FileModeCreate, SBCustomFSAdapter.TSBFileShareMode.ssmExclusive, ref Stream1);
			if (FResult != 0)
			{
				tmpObj1 = Stream;
				SBUtils.__Global.FreeAndNil(ref tmpObj1);
				Stream = (System.IO.Stream)tmpObj1;
				SBCustomFSAdapter.__Global.RaiseVFSAdapterError(FResult, ADestFile);
			}
			try
			{
				// Same open-and-free pattern as EncryptFile, delegating to EncryptAndSign.
				EncryptAndSign(Stream, Stream1, 0);
			}
			finally
			{
				tmpObj1 = Stream;
				SBUtils.__Global.FreeAndNil(ref tmpObj1);
				Stream = (System.IO.Stream)tmpObj1;
				tmpObj1 = Stream1;
				SBUtils.__Global.FreeAndNil(ref tmpObj1);
				Stream1 = (System.IO.Stream)tmpObj1;
			}
		}
		
		/// <summary>
		/// Makes a clear text signature.
		/// </summary>
		public void ClearTextSignFile(string ASourceFile, string ADestFile)
		{
			object tmpObj1;
			Stream Stream;
			Stream Stream1;
			int FResult;

			Stream = null;
			Stream1 = null;
			SBCustomFSAdapter.TElCustomFileSystemAdapter FSAdapter = CurrentFSAdapter();
			FResult = FSAdapter.GetFileStream(ASourceFile, FileModeRead, SBCustomFSAdapter.TSBFileShareMode.ssmDenyWrite, ref Stream);
			if (FResult != 0)
			{
				SBCustomFSAdapter.__Global.RaiseVFSAdapterError(FResult, ASourceFile);
			}

			FResult = FSAdapter.GetFileStream(ADestFile, FileModeCreate, SBCustomFSAdapter.TSBFileShareMode.ssmExclusive, ref Stream1);
			if (FResult != 0)
			{
				tmpObj1 = Stream;
				SBUtils.__Global.FreeAndNil(ref tmpObj1);
				Stream = (System.IO.Stream)tmpObj1;
				SBCustomFSAdapter.__Global.RaiseVFSAdapterError(FResult, ADestFile);
			}
			try
			{
				// Same open-and-free pattern, delegating to ClearTextSign.
				ClearTextSign(Stream, Stream1, 0);
			}
			finally
			{
				tmpObj1 = Stream;
				SBUtils.__Global.FreeAndNil(ref tmpObj1);
				Stream = (System.IO.Stream)tmpObj1;
				tmpObj1 = Stream1;
				SBUtils.__Global.FreeAndNil(ref tmpObj1);
				Stream1 = (System.IO.Stream)tmpObj1;
			}
		}
		
		/// <summary>
		/// Encrypts the specified data.
		/// </summary>
		public void Encrypt(Stream ASourceStream, Stream ADestStream, long Count = 0)
		{
			uint Mask;

			SBUtils.__Global.CheckLicenseKey(); if (SBUtils.__Global.SwSLicenseKeySet() && !SBUtils.__Global.SwSPackageIncluded(2)) throw new EElLicenseError("Your SecureBlackbox license key doesn't enable the requested functionality. Please check if you have a license for the components that you are trying to use.");

			if (1 - SBUtils.__Global.GetTimeLen() != 0)
			{
				SBPGPUtils.__Global.TickCounter();
			}

			// Example mask: with Compress and UseNewFeatures on and Armor off, the mask is
			// 4|1|2|1024 = 1031.
			Mask = SeqEncrypting | SeqEnveloping;
			if (FCompress)
			{
				Mask = Mask | SeqCompressing;
			}

			if (FUseNewFeatures)
			{
				Mask = Mask | SeqIntegrityProtected;
			}

			if (FArmor)
			{
				Mask = Mask | SeqArmoring;
				string tmpStr;
				
				// A blank or whitespace-only boundary is replaced with the message boundary, and
				// the replacement stays in ArmorBoundary after the call.
				tmpStr = SBStrUtils.__Global.StringTrim(FArmorBoundary);
				if ((tmpStr == null ? 0 : tmpStr.Length) == 0)
					FArmorBoundary = "PGP MESSAGE";
			}

			// A non-zero Count limits processing to that many bytes. Otherwise the rest of the
			// stream is used, or -1 marks an unknown length.
			if (Count == 0)
			{
				if (FUndefInputLength)
				{
					FBytesLeft = -1;
				}
				else
				{
					FBytesLeft = SBStreams.__Global.StreamSize(ASourceStream) - SBStreams.__Global.StreamPosition(ASourceStream);
				}
			}
			else
			{
				FBytesLeft = Count;
			}

			// The chain must be built before ProcessStreamSequence, which only runs what is
			// already in FStreams.
			CreateStreamSequence(Mask);
			ProcessStreamSequence(ASourceStream, ADestStream);
		}
		
		/// <summary>
		/// Signs the specified data.
		/// </summary>
		public void Sign(Stream ASourceStream, Stream ADestStream, bool Detached = false, long Count = 0)
		{
			uint Mask;
			Stream TempStream;
			Stream InputStream;
			long PrvStreamPos;
			int I;
			int stop;
			string tmpStr;

			SBUtils.__Global.CheckLicenseKey(); if (SBUtils.__Global.SwSLicenseKeySet() && !SBUtils.__Global.SwSPackageIncluded(2)) throw new EElLicenseError("Your SecureBlackbox license key doesn't enable the requested functionality. Please check if you have a license for the components that you are trying to use.");

			// Signing needs a keyring; CalculateHash reads it without checking.
			if (FSigningKeys == null)
			{
				throw new SBPGPExceptions.EElPGPWriterException("Keyring property is not assigned");
			}

			if (1 - SBUtils.__Global.GetTimeLen() != 0)
			{
				SBPGPUtils.__Global.TickCounter();
			}

			try
			{
				if (!Detached)
				{
					// The temporary-stream method copies the input while hashing. Rewind instead
					// remembers the source position so it can go back there.
					if (FSignBufferingMethod == TSBPGPSignBufferingMethod.sbmTemporaryStream)
					{
						TempStream = CreateTemporaryStream();
						PrvStreamPos = SBStreams.__Global.StreamPosition(TempStream);
					}
					else
					{
						TempStream = null;
						PrvStreamPos = SBStreams.__Global.StreamPosition(ASourceStream);
					}
					// The whole input is hashed first because the signatures must be ready before
					// the enveloping stage is created.
					CalculateHash(ASourceStream, TempStream, Count);
					CalculateSignatures();
					if (FSignBufferingMethod == TSBPGPSignBufferingMethod.sbmRewind)
					{
						InputStream = ASourceStream;
					}
					else
					{
						InputStream = TempStream;
					}

					// Returns to where the hashed data began, either in the source or in the
					// temporary copy.
					SBStreams.__Global.SetStreamPosition(InputStream, PrvStreamPos);
					// FBytesLeft is computed from the repositioned stream. Example: a temporary
					// stream rewound to 0 after 5000 bytes were copied gives 5000.
					if (Count == 0)
					{
						if (FUndefInputLength)
						{
							FBytesLeft = -1;
						}
						else
						{
							FBytesLeft = SBStreams.__Global.StreamSize(InputStream) - SBStreams.__Global.StreamPosition(InputStream);
						}
					}
					else
					{
						FBytesLeft = Count;
					}

					// Unlike Encrypt, no integrity-protection bit is set because there is no
					// encrypting stage.
					Mask = SeqEnveloping | SeqSignatures;
					if (FCompress)
					{
						Mask = Mask | SeqCompressing;
					}

					if (FArmor)
					{
						Mask = Mask | SeqArmoring;
						tmpStr = SBStrUtils.__Global.StringTrim(FArmorBoundary);
						if ((tmpStr == null ? 0 : tmpStr.Length) == 0)
							FArmorBoundary = "PGP MESSAGE";
					}

					CreateStreamSequence(Mask);
					ProcessStreamSequence(InputStream, ADestStream);
				}
				else
				{
					// Detached mode hashes the data but never sends it through a chain; only
					// signature packets are written.
					CalculateHash(ASourceStream, null, Count);
					CalculateSignatures();
					// At least one usable signing key is required for a detached signature.
					if (FSignatures.Count == 0)
					{
						throw new SBPGPExceptions.EElPGPWriterException("No secret keys");
					}

					if (FArmor)
					{
						tmpStr = SBStrUtils.__Global.StringTrim(FArmorBoundary);
						if ((tmpStr == null ? 0 : tmpStr.Length) == 0)
							FArmorBoundary = "PGP SIGNATURE";
						// The chain holds only an armoring stage, which wraps the serialized
						// signatures.
						CreateStreamSequence(SeqArmoring);
						// Signatures are serialized to a writer-owned memory stream first, so they
						// can be fed to the chain as its input; the finally block frees it.
						FTempStream = new System.IO.MemoryStream();
						FDestroyTempStream = true;
						stop = FSignatures.Count - 1;
						I = (FSignatures.Count > 0) ? 0 : stop + 1;
						while (I <= stop)
	                    {
							(FSignatures[I] as TElPGPSignature).SaveToStream(FTempStream);
							++I;
						}
						SBStreams.__Global.SetStreamPosition(FTempStream, 0);
						FBytesLeft = SBStreams.__Global.StreamSize(FTempStream);
						ProcessStreamSequence(FTempStream, ADestStream);
					}
					else
					{
						// Without armor, signature packets are written straight to the destination
						// with no chain.
						stop = FSignatures.Count - 1;
						I = (FSignatures.Count > 0) ? 0 : stop + 1;
						while (I <= stop)
                        {
							(FSignatures[I] as TElPGPSignature).SaveToStream(ADestStream);
							++I;
						}
					}
				}
			}
			finally
			{
				// An owned temporary stream is freed. One supplied by a handler is truncated and
				// rewound so it can be reused.
				if (FTempStream != null)
				{
					if (FDestroyTempStream)
					{
						object tmpObj = FTempStream;
						SBUtils.__Global.FreeAndNil(ref tmpObj);
						FTempStream = (Stream)tmpObj;
					}
					else
					{
						FTempStream.SetLength(0);
						FTempStream.Position = 0;
					}
				}

				// Signatures are discarded even after failure, so the next operation starts with
				// an empty list.
				ClearSignatures();
			}
		}
		
		/// <summary>
		/// Encrypts and signs the specified data.
		/// </summary>
		public void EncryptAndSign(Stream ASourceStream, Stream ADestStream, long Count = 0)
		{
			uint Mask;
			Stream TempStream;
			Stream InputStream;
			long PrvStreamPos;

			SBUtils.__Global.CheckLicenseKey(); if (SBUtils.__Global.SwSLicenseKeySet() && !SBUtils.__Global.SwSPackageIncluded(2)) throw new EElLicenseError("Your SecureBlackbox license key doesn't enable the requested functionality. Please check if you have a license for the components that you are trying to use.");

			if (FSigningKeys == null)
			{
				throw new SBPGPExceptions.EElPGPWriterException("Keyring property is not assigned");
			}

			if (1 - SBUtils.__Global.GetTimeLen() != 0)
			{
				SBPGPUtils.__Global.TickCounter();
			}

			// FBytesLeft is computed once and used both for hashing and for the chain. Example:
			// 10000 bytes from position 0 are hashed and then read again after the rewind.
			if (Count == 0)
			{
				if (FUndefInputLength)
				{
					FBytesLeft = -1;
				}
				else
				{
					FBytesLeft = SBStreams.__Global.StreamSize(ASourceStream) - SBStreams.__Global.StreamPosition(ASourceStream);
				}
			}
			else
			{
				FBytesLeft = Count;
			}
			try
			{
				if (FSignBufferingMethod == TSBPGPSignBufferingMethod.sbmTemporaryStream)
				{
					TempStream = CreateTemporaryStream();
					// Marks where the copy starts in the temporary stream, which may be nonzero
					// when a handler supplies a stream.
					PrvStreamPos = TempStream.Position;
				}
				else
				{
					TempStream = null;
					PrvStreamPos = SBStreams.__Global.StreamPosition(ASourceStream);
				}
				// Passing FBytesLeft keeps hashing and enveloping over the same range; -1 means
				// read to the end.
				CalculateHash(ASourceStream, TempStream, FBytesLeft);
				CalculateSignatures();
				if (FSignBufferingMethod == TSBPGPSignBufferingMethod.sbmRewind)
				{
					InputStream = ASourceStream;
				}
				else
				{
					InputStream = TempStream;
				}

				SBStreams.__Global.SetStreamPosition(InputStream, PrvStreamPos);
				// Envelope, signatures and encryption together; UseNewFeatures adds integrity
				// protection.
				Mask = SeqEncrypting | SeqSignatures | SeqEnveloping;
				if (FUseNewFeatures)
				{
					Mask = Mask | SeqIntegrityProtected;
				}

				if (FCompress)
				{
					Mask = Mask | SeqCompressing;
				}

				if (FArmor)
				{
					Mask = Mask | SeqArmoring;
					string tmpStr;
					
					tmpStr = SBStrUtils.__Global.StringTrim(FArmorBoundary);
					if ((tmpStr == null ? 0 : tmpStr.Length) == 0)
						FArmorBoundary = "PGP MESSAGE";
				}

				CreateStreamSequence(Mask);
				ProcessStreamSequence(InputStream, ADestStream);
			}
			finally
			{
				if (FTempStream != null)
				{
					if (FDestroyTempStream)
					{
						object tmpObj = FTempStream;
						SBUtils.__Global.FreeAndNil(ref tmpObj);
						FTempStream = (Stream)tmpObj;
					}
					else
					{
						FTempStream.SetLength(0);
						FTempStream.Position = 0;
					}
				}

				ClearSignatures();
			}
		}
		
		/// <summary>
		/// Signs the specified data, making a clear-text signature.
		/// </summary>
		public void ClearTextSign(Stream ASourceStream, Stream ADestStream, long Count = 0)
		{
			uint Mask;

			SBUtils.__Global.CheckLicenseKey(); if (SBUtils.__Global.SwSLicenseKeySet() && !SBUtils.__Global.SwSPackageIncluded(2)) throw new EElLicenseError("Your SecureBlackbox license key doesn't enable the requested functionality. Please check if you have a license for the components that you are trying to use.");

			if (1 - SBUtils.__Global.GetTimeLen() != 0)
			{
				SBPGPUtils.__Global.TickCounter();
			}

			if (Count == 0)
			{
				if (FUndefInputLength)
				{
					FBytesLeft = -1;
				}
				else
				{
					FBytesLeft = SBStreams.__Global.StreamSize(ASourceStream) - SBStreams.__Global.StreamPosition(ASourceStream);
				}
			}
			else
			{
				FBytesLeft = Count;
			}
			// Only the clear-text signing stage is used. Compression, encryption and armor
			// settings have no effect here.
			Mask = SeqClearTextSignature;
			CreateStreamSequence(Mask);
			ProcessStreamSequence(ASourceStream, ADestStream);
		}
		
		/// <summary>
		/// Encrypts a number of ordinary files, packaging them into a TAR archive.
		/// </summary>
		public void EncryptFiles(SBStringList.TElStringList SourceFileNames, SBLists.ArrayList SourceStreams, string ADestFileName, Stream ADestStream)
		{
			Stream Stream;
			Stream Stream1 = null;
			string strName;
			bool isTempStream;
			string savedFileName = default;
			int FResult;
			SBCustomFSAdapter.TElCustomFileSystemAdapter FSAdapter = CurrentFSAdapter();
			// A name is required even when ADestStream is supplied, because it is used to build
			// the literal file name.
			if (SBStrUtils.__Global.StringIsEmpty(ADestFileName))
			{
				throw new SBPGPExceptions.EElPGPWriterException("The output stream must have some name");
			}

			// The archive is built before the output is opened, so an unreadable source file fails
			// before any output file is created.
			Stream = PackFilesToTar(SourceFileNames, SourceStreams, out isTempStream);
			object tmpObj;
			
			try
			{
				if (ADestStream != null)
				{
					Stream1 = ADestStream;
					strName = ADestFileName;
				}
				else
				{
					// This goes through the file system adapter rather than opening a FileStream
					// directly.
					FResult = FSAdapter.GetFileStream(ADestFileName, FileModeCreate, SBCustomFSAdapter.TSBFileShareMode.ssmDenyWrite, ref Stream1);
					if (FResult != 0)
					{
						SBCustomFSAdapter.__Global.RaiseVFSAdapterError(FResult, ADestFileName);
					}
					strName = SBStrUtils.__Global.SBExtractFileName(ADestFileName);
				}
				try
				{
					savedFileName = FFilename;
					// The literal name is ReplaceExt applied to the output name with "tar".
					// FFilename is restored after encryption succeeds.
					FFilename = SBStrUtils.__Global.ReplaceExt(strName, "tar");
					Encrypt(Stream, Stream1, 0);
					FFilename = savedFileName;
				}
				finally
				{
					SBUtils.__Global.ReleaseString(ref savedFileName);
					SBUtils.__Global.ReleaseString(ref strName);
					// Only an output stream opened here is freed; a stream supplied by the caller
					// stays open.
					if (ADestStream == null)
					{
						tmpObj = Stream1;
						SBUtils.__Global.FreeAndNil(ref tmpObj);
						Stream1 = (System.IO.Stream)tmpObj;
					}
				}
			}
			finally
			{
				// The archive stream is freed only when PackFilesToTar reported that the writer
				// owns it.
				if (isTempStream)
				{
					tmpObj = Stream;
					SBUtils.__Global.FreeAndNil(ref tmpObj);
					Stream = (System.IO.Stream)tmpObj;
				}
			}
		}
		
		/// <summary>
		/// Signs a number of ordinary files with one embedded signature, packaging them into a TAR archive.
		/// </summary>
		public void SignFiles(SBStringList.TElStringList SourceFileNames, SBLists.ArrayList SourceStreams, string ADestFileName, Stream ADestStream)
		{
			if (SBStrUtils.__Global.StringIsEmpty(ADestFileName))
			{
				throw new SBPGPExceptions.EElPGPWriterException("The output stream must have some name");
			}

			Stream Stream;
			Stream Stream1;
			string strName;
			bool isTempStream;
			// The archive is packed first, so the signing step gets one combined input that it can
			// hash and then replay.
			Stream = PackFilesToTar(SourceFileNames, SourceStreams, out isTempStream);
			string savedFileName = default;
			object tmpObj;
			
			try
			{
				if (ADestStream != null)
				{
					Stream1 = ADestStream;
					strName = ADestFileName;
				}
				else
				{
					// Opens the output through the file system adapter.
					int FResult;
					Stream1 = null;
					FResult = CurrentFSAdapter().GetFileStream(ADestFileName, FileModeCreate, SBCustomFSAdapter.TSBFileShareMode.ssmDenyWrite, ref Stream1);
					if (FResult != 0)
					{
						SBCustomFSAdapter.__Global.RaiseVFSAdapterError(FResult, ADestFileName);
					}
					strName = SBStrUtils.__Global.SBExtractFileName(ADestFileName);
				}
				try
				{
					savedFileName = FFilename;
					FFilename = SBStrUtils.__Global.ReplaceExt(strName, "tar");
					// A non-detached signature is created, so the archive is embedded in the
					// signed envelope.
					Sign(Stream, Stream1, false, 0);
					FFilename = savedFileName;
				}
				finally
				{
					SBUtils.__Global.ReleaseString(ref savedFileName);
					SBUtils.__Global.ReleaseString(ref strName);
					if (ADestStream == null)
					{
						tmpObj = Stream1;
						SBUtils.__Global.FreeAndNil(ref tmpObj);
						Stream1 = (System.IO.Stream)tmpObj;
					}
				}
			}
			finally
			{
				if (isTempStream)
				{
					tmpObj = Stream;
					SBUtils.__Global.FreeAndNil(ref tmpObj);
					Stream = (System.IO.Stream)tmpObj;
				}
			}
		}
		
		/// <summary>
		/// Encrypts and signs a number of ordinary files, packaging them into a TAR archive.
		/// </summary>
		public void EncryptAndSignFiles(SBStringList.TElStringList SourceFileNames, SBLists.ArrayList SourceStreams, string ADestFileName, Stream ADestStream)
		{
			if (SBStrUtils.__Global.StringIsEmpty(ADestFileName))
			{
				throw new SBPGPExceptions.EElPGPWriterException("The output stream must have some name");
			}

			Stream Stream;
			Stream Stream1;
			string strName;
			bool isTempStream;
			Stream = PackFilesToTar(SourceFileNames, SourceStreams, out isTempStream);
			string savedFileName = default;
			object tmpObj;
			
			try
			{
				if (ADestStream != null)
				{
					Stream1 = ADestStream;
					strName = ADestFileName;
				}
				else
				{
					// Opens the output through the file system adapter.
					int FResult;
					Stream1 = null;
					FResult = CurrentFSAdapter().GetFileStream(ADestFileName, FileModeCreate, SBCustomFSAdapter.TSBFileShareMode.ssmDenyWrite, ref Stream1);
					if (FResult != 0)
					{
						SBCustomFSAdapter.__Global.RaiseVFSAdapterError(FResult, ADestFileName);
					}
					strName = SBStrUtils.__Global.SBExtractFileName(ADestFileName);
				}
				try
				{

					savedFileName = FFilename;
					FFilename = SBStrUtils.__Global.ReplaceExt(strName, "tar");
					// Combined operation over the archive, using the same naming and cleanup rules
					// as EncryptFiles.
					EncryptAndSign(Stream, Stream1, 0);
					FFilename = savedFileName;
				}
				finally
				{
					SBUtils.__Global.ReleaseString(ref strName);
					SBUtils.__Global.ReleaseString(ref savedFileName);

					if (ADestStream == null)
					{
						tmpObj = Stream1;
						SBUtils.__Global.FreeAndNil(ref tmpObj);
						Stream1 = (System.IO.Stream)tmpObj;
					}
				}

			}
			finally
			{
				if (isTempStream)
				{
					tmpObj = Stream;
					SBUtils.__Global.FreeAndNil(ref tmpObj);
					Stream = (System.IO.Stream)tmpObj;
				}
			}
		}
		
		/// <summary>
		/// Specifies the date and time to be embedded in the envelopes created by the component.
		/// </summary>
		public System.DateTime Timestamp
		{
			get
			{
				return FTimestamp;
			}

			set
			{
				// Copied into the enveloping stage when a chain is built; not set by the
				// constructor.
				FTimestamp = value;
			}
		}
		
		/// <summary>
		/// Specifies whether the output data should be armored, or ASCII-wrapped.
		/// </summary>
		public bool Armor
		{
			get
			{
				return FArmor;
			}

			set
			{
				FArmor = value;
			}
		}
		
		/// <summary>
		/// Specifies the type of encryption to be used.
		/// </summary>
		public TSBPGPEncryptionType EncryptionType
		{
			get
			{
				return FEncryptionType;
			}

			set
			{
				FEncryptionType = value;
			}
		}
		
		/// <summary>
		/// Specifies whether compression should be used when enveloping the data.
		/// </summary>
		public bool Compress
		{
			get
			{
				return FCompress;
			}

			set
			{
				FCompress = value;
			}
		}
		
		/// <summary>
		/// Specifies the algorithm used for data compression.
		/// </summary>
		public int CompressionAlgorithm
		{
			get
			{
				return FCompressionAlgorithm;
			}

			set
			{
				FCompressionAlgorithm = value;
			}
		}
		
		/// <summary>
		/// Specifies the desired compression level in case the data are being compressed.
		/// </summary>
		public int CompressionLevel
		{
			get
			{
				return FCompressionLevel;
			}

			set
			{
				// Goes through SetCompressionLevel, so out-of-range values are ignored silently.
				SetCompressionLevel(value);
			}
		}
		
		/// <summary>
		/// Specifies the message type appearing at the start and the end of an ASCII-wrapped PGP message.
		/// </summary>
		public string ArmorBoundary
		{
			get
			{
				return FArmorBoundary;
			}

			set
			{
				// When this is blank at operation time, it is filled with "PGP MESSAGE", or with
				// "PGP SIGNATURE" for armored detached signatures.
				FArmorBoundary = value;
			}
		}
		
		/// <summary>
		/// The list is owned by the writer; its contents are copied into the armoring or clear-text
		/// stage.
		/// </summary>
		public SBStringList.TElStringList ArmorHeaders
		{
			get
			{
				return FArmorHeaders;
			}
		}
		
		/// <summary>
		/// Specifies the name to be put in the <c>PGP Literal</c> envelope header.
		/// </summary>
		public string Filename
		{
			get
			{
				return FFilename;
			}

			set
			{
				// The *Files methods temporarily replace this with a name ending in tar.
				FFilename = value;
			}
		}
		
		/// <summary>
		/// Specifies the keys that will create the signatures.
		/// </summary>
		public SBPGPKeys.TElPGPKeyring SigningKeys
		{
			get
			{
				return FSigningKeys;
			}

			set
			{
				// SetSigningKeys stores only the reference.
				SetSigningKeys(value);
			}
		}
		
		/// <summary>
		/// Specifies one or more keys that will be used to encrypt the data.
		/// </summary>
		public SBPGPKeys.TElPGPKeyring EncryptingKeys
		{
			get
			{
				return FEncryptingKeys;
			}

			set
			{
				SetEncryptingKeys(value);
			}
		}
		
		/// <summary>
		/// Specifies the hash function to be used when signing the data.
		/// </summary>
		public int HashAlgorithm
		{
			get
			{
				return FHashAlgorithm;
			}

			set
			{
				// Zero lets SelectSignatureHashAlgorithm choose per key.
				FHashAlgorithm = value;
			}
		}
		
		/// <summary>
		/// Specifies the provided passphrases.
		/// </summary>
		public SBStringList.TElStringList Passphrases
		{
			get
			{
				// Used only when EncryptionType is etPassphrase or etBoth; the list is copied into
				// the encrypting stage.
				return FPassphrases;
			}
		}
		
		/// <summary>
		/// Specifies the protection type used when encrypting the data.
		/// </summary>
		public SBPGPConstants.TSBPGPProtectionType Protection
		{
			get
			{
				return FProtection;
			}

			set
			{
				FProtection = value;
			}
		}
		
		/// <summary>
		/// Specifies the algorithm that will be used for encrypting data.
		/// 
		/// </summary>
		public int SymmetricKeyAlgorithm
		{
			get
			{
				return FSymmetricKeyAlgorithm;
			}

			set
			{
				// Zero removes the encrypting stage from the chain.
				FSymmetricKeyAlgorithm = value;
			}
		}
		
		/// <summary>
		/// Specifies the sign buffering method to be used by the component.
		/// 
		/// </summary>
		public TSBPGPSignBufferingMethod SignBufferingMethod
		{
			get
			{
				return FSignBufferingMethod;
			}

			set
			{
				// Rewind needs a repositionable source. The temporary-stream method needs memory
				// or a handler-supplied stream large enough for the input.
				FSignBufferingMethod = value;
			}
		}
		
		public bool UseOldPackets
		{
			get
			{
				return FUseOldPackets;
			}

			set
			{
				// Copied into stages and signatures, and makes MD5 the default signature hash.
				FUseOldPackets = value;
			}
		}
		
		/// <summary>
		/// Specifies whether to use the new PGP file format features or not.
		/// 
		/// </summary>
		public bool UseNewFeatures
		{
			get
			{
				return FUseNewFeatures;
			}

			set
			{
				// Enables integrity protection when encrypting and one-pass signatures in signed
				// envelopes.
				FUseNewFeatures = value;
			}
		}
		
		/// <summary>
		/// Specifies whether to assume the input data as text or binary.
		/// </summary>
		public bool InputIsText
		{
			get
			{
				return FInputIsText;
			}

			set
			{
				// Sets the envelope's text mode, the hashing pool's text handling and the
				// signature input option.
				FInputIsText = value;
			}
		}
		
		/// <summary>
		/// Specifies whether to use GnuPG/HGP-compatible text mode treament during signing.
		/// </summary>
		public bool TextCompatibilityMode
		{
			get
			{
				return FTextCompatibilityMode;
			}

			set
			{
				FTextCompatibilityMode = value;
			}
		}
		
		/// <summary>
		/// Specifies whether to process the input data as data of undefined length.
		/// </summary>
		public bool UndefInputLength
		{
			get
			{
				return FUndefInputLength;
			}

			set
			{
				// When true, and no Count is given, the length is treated as unknown and reading
				// stops at a short block.
				FUndefInputLength = value;
			}
		}
		
		/// <summary>
		/// True if file paths are added to files names before embedding them into a TAR archive, or false, if only file names are to be added.
		/// 
		/// </summary>
		public bool PreserveFilePaths
		{
			get
			{
				return FPreserveFilePaths;
			}

			set
			{
				// Applies only to entries passed as streams to the *Files methods.
				FPreserveFilePaths = value;
			}
		}
		
		/// <summary>
		/// Specifies the file system adapter used when reading or writing files
		/// 
		/// </summary>
		public SBCustomFSAdapter.TElCustomFileSystemAdapter FileSystemAdapter
		{
			get
			{
				return FFileSystemAdapter;
			}

			set
			{
				// The adapter is freed by Destroy.
				SetFileSystemAdapter(value);
			}
		}
		
		/// <summary>
		/// Fires when the component needs a passphrase to decrypt a secret key.
		/// </summary>
		public event SBPGPStreams.TSBPGPKeyPassphraseEvent OnKeyPassphrase
		{
			add
			{
				// Used both by CreateSignature and by the clear-text signing stage.
				FOnKeyPassphrase += value;
			}

			remove
			{
				FOnKeyPassphrase -= value;
			}
		}
		
		/// <summary>
		/// Fires to notify the application of the component's progress and to allow for cancelling the operation.
		/// 
		/// </summary>
		public event TSBPGPProgressEvent OnProgress
		{
			add
			{
				// Setting abort in the handler ends the input at the current block.
				FOnProgress += value;
			}

			remove
			{
				FOnProgress -= value;
			}
		}

		/// <summary>
		/// Fires when the component needs a temporary stream.
		/// </summary>
		public event SBPGPEntities.TSBPGPTemporaryStreamEvent OnTemporaryStream
		{
			add
			{
				// Used by stages, CreateTemporaryStream and PackFilesToTar. A stream it supplies
				// is freed only if the handler sets the free flag.
				FOnTemporaryStream += value;
			}

			remove
			{
				FOnTemporaryStream -= value;
			}
		}

		/// <summary>
		/// A passphrase already valid on the key is reused without asking. Otherwise the handler is
		/// asked, and the result is false when it cancels or when no handler is attached.
		/// </summary>
		public bool RequestKeyPassphrase(SBPGPKeys.TElPGPCustomSecretKey Key, ref string Pass)
		{
			bool _result;
			bool Cancel;
			if (Key.PassphraseValid())
			{

				Pass = Key.Passphrase;
				_result = true;
			}
			else if (FOnKeyPassphrase != null)
			{
				Cancel = false;
				FOnKeyPassphrase(this, Key, ref Pass, ref Cancel);
				_result = !Cancel;
			}
			else
			{
				_result = false;
			}
			return _result;
		}

		/// <summary>
		/// Sets packet style, hash algorithm, version 3 and the current UTC creation time before
		/// the key signs.
		/// </summary>
		public void SetupSignature(SBPGPKeys.TElPGPSignature Signature, SBPGPKeys.TElPGPCustomSecretKey Key)
		{
			Signature.UseOldPackets = FUseOldPackets;
			Signature.HashAlgorithm = SelectSignatureHashAlgorithm(Key);
			Signature.Version = 3;
			Signature.CreationTime = SBPGPUtils.__Global.UTCTime();
		}

		/// <summary>
		/// Signs the finalized hash for one key. A protected key asks for a passphrase and is
		/// retried until signing succeeds or the request is cancelled; any failure ends in an
		/// exception instead of a null result.
		/// </summary>
		public SBPGPKeys.TElPGPSignature CreateSignature(SBPGPKeys.TElPGPCustomSecretKey Key)
		{
			SBPGPKeys.TElPGPSignature _result;
			string Passphrase = null;
			_result = new SBPGPKeys.TElPGPSignature();
			bool valid;
			SBHashFunction.TElHashFunction HF;
			int index;
			byte InputOption;
			// Tells Key.Sign whether the data is text (1) or binary (0).
			if (FInputIsText)
			{
				InputOption = 1;
			}
			else
			{
				InputOption = 0;
			}
			if (Key.Protection != TSBPGPProtectionType.ptNone)
			{
				valid = false;
				// Each pass gets a passphrase; the loop ends on success or when
				// RequestKeyPassphrase returns false.
				while (RequestKeyPassphrase(Key, ref Passphrase))
				{
					valid = true;
					try
					{
						Key.Passphrase = Passphrase;
						SetupSignature(_result, Key);
						// If the chosen hash has no context in the pool, the first context is used
						// and the signature's algorithm is rewritten to match.
						index = FHashingPool.GetContextByAlgorithm(_result.HashAlgorithm);
						if (index < 0)
						{
							index = 0;
							_result.HashAlgorithm = SBPGPUtils.__Global.TranslateMDAlgorithmToPGP(FHashingPool[0].Algorithm);
						}
						// The context is cloned so the finalized context stays intact for other
						// keys using the same algorithm.
						HF = FHashingPool[index].Clone();
						Key.Sign(HF, _result, InputOption);
					}
					catch (SBPGPExceptions.EElPGPUserException E)
					{
						if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone)
						{
							SBDumper.__Global.Dumper.WriteException(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "PGP", "SBPGP", "TElPGPWriter", "CalculateSignatures", E);
						}
						// A user exception during signing leads to another passphrase request
						// instead of failing at once.
						valid = false;
					}
					if (valid)
					{
						break;
					}
				}
				SBUtils.__Global.ReleaseString(ref Passphrase);
			}
			else
			{
				valid = true;
				try
				{
					SetupSignature(_result, Key);
					index = FHashingPool.GetContextByAlgorithm(_result.HashAlgorithm);
					if (index < 0)
					{
						index = 0;
						_result.HashAlgorithm = SBPGPUtils.__Global.TranslateMDAlgorithmToPGP(FHashingPool[0].Algorithm);
					}
					HF = FHashingPool[index].Clone();

					Key.Sign(HF, _result, InputOption);
				}
				catch (Exception ex)
				{
					// The default handler decides whether the exception propagates. Otherwise the
					// failure is reported by the generic exception below.
					if (SBBaseClasses.__Global.DefaultExceptionHandler(ex, InternalObjectID))
					{
						throw;
					}
					valid = false;
				}
			}
			// The partially built signature is freed before the error is raised, so no signature
			// object is left behind.
			if (!valid)
			{
				object tmpObj = _result;
				SBUtils.__Global.FreeAndNil(ref tmpObj);
				_result = (SBPGPKeys.TElPGPSignature)tmpObj;
				throw new SBPGPExceptions.EElPGPWriterException("Signing failed (secret key mismatch/passphrase not provided?)");
			}

			return _result;
		}

	}
}
