/*
 * Reads OpenPGP data: it decrypts, decompresses, dearmors and unpacks a message and verifies its
 * signatures, or checks a detached signature against separate data. For a whole message,
 * DecryptAndVerify calls Synchronize in a loop, and each call feeds the source into a chain of
 * processing units in blocks of at most 64 KiB. Each unit reports through ProcessingUnitNewStream
 * which kind of stream it holds. That handler wires keys, hashing pools and callbacks into the
 * stream, and appends a further unit when the stream's output needs another consumer. Plaintext
 * from the last, atomic unit goes to a destination chosen from OutputStream, OutputFile or the
 * output events. After the chain finishes, the collected signatures are checked with
 * VerifySignature and reported, and a buffered tar payload is split into separate outputs.
 * VerifyDetached bypasses the chain: it loads the signature packets, hashes the data directly and
 * reports validity the same way.
 */
using System;
using SBUtils;
using SBTypes;
using SBLists;
using SBBaseClasses;
using SBStreams;
using SBUtils;
using SBPGPUtils;
using SBPGPEntities;
using SBPGPConstants;
using SBPGPKeys;
using SBHashFunction;
using SBPGPStreams;
using SBPGPExceptions;
using SBX509;
using SBPGPMD;
using SBCustomFSAdapter;
using SBDiskFSAdapter;
using SBStrUtils;
using SBCustomCertStorage;
using SBNames;
using SBRandom;
using SBReport;
using SBTar;
using System.IO;
using static SBUtils.__Global;
using static SBStreams.__Global;
using static SBStrUtils.__Global;
using static SBPGPUtils.__Global;
using static SBBaseClasses.__Global;
using static SBCustomFSAdapter.__Global;
using static SBRandom.__Global;

namespace SBPGP
{
	/// <summary>
	/// Callbacks from the chain fill the shared state: FProcessingUnits, FDestStream, FFreeOnExit
	/// and the hashing pools. DecryptAndVerify resets that state at the start of each run, so one
	/// reader can carry only one operation at a time.
	/// </summary>
	[PopulateAsyncMethods(true)]
	public class TElPGPReader : TSBComponentBase
	{
		/// <summary>
		/// Ordered chain of TElPGPProcessingUnit objects. Unit 0 receives the raw input, and each
		/// later unit receives the output of the unit before it. ClearProcessingUnits frees the
		/// units as well as removing them.
		/// </summary>
		protected internal SBLists.TSBDisposableObjectList FProcessingUnits;
		/// <summary>
		/// TElPGPSignature objects collected during a run. They come either from
		/// ProcessingUnitSignature or from the packets VerifyDetached loads. ClearSignatures frees
		/// them before each run.
		/// </summary>
		protected internal SBLists.TSBDisposableObjectList FSignatures;
		/// <summary>
		/// OnArmored event is fired when the PGP message to be verified is encoded using Radix 64, and the reader reaches that encoding.
		/// </summary>
		public event TSBPGPArmoredEvent OnArmored
		{
			// Each event accessor combines handlers into a private delegate field. Every raising
			// site checks that field for null, so with no handler attached the step is skipped or
			// a default applies.
			add { FOnArmored = Delegate.Combine(FOnArmored, value) as TSBPGPArmoredEvent; }
			remove { FOnArmored = Delegate.Remove(FOnArmored, value) as TSBPGPArmoredEvent; }
		}

		/// <summary>
		/// OnCompressed event is fired when the PGP message to be verified is compressed, and the reader reaches the compressed data.
		/// </summary>
		public event TSBPGPCompressedEvent OnCompressed
		{
			add { FOnCompressed = Delegate.Combine(FOnCompressed, value) as TSBPGPCompressedEvent; }
			remove { FOnCompressed = Delegate.Remove(FOnCompressed, value) as TSBPGPCompressedEvent; }
		}

		/// <summary>
		/// OnEncrypted event is fired when the PGP message is encrypted.
		/// </summary>
		public event TSBPGPEncryptedEvent OnEncrypted
		{
			add { FOnEncrypted = Delegate.Combine(FOnEncrypted, value) as TSBPGPEncryptedEvent; }
			remove { FOnEncrypted = Delegate.Remove(FOnEncrypted, value) as TSBPGPEncryptedEvent; }
		}

		/// <summary>
		/// OnCreateOutputStream event is fired when the data is extracted from the PGP message.
		/// </summary>
		public event TSBPGPCreateOutputStreamEvent OnCreateOutputStream
		{
			add { FOnCreateOutputStream = Delegate.Combine(FOnCreateOutputStream, value) as TSBPGPCreateOutputStreamEvent; }
			remove { FOnCreateOutputStream = Delegate.Remove(FOnCreateOutputStream, value) as TSBPGPCreateOutputStreamEvent; }
		}

		/// <summary>
		/// OnRequestOutputFile event is fired when the data is extracted from the PGP message.
		/// </summary>
		public event TSBPGPRequestOutputFileEvent OnRequestOutputFile
		{
			add { FOnRequestOutputFile = Delegate.Combine(FOnRequestOutputFile, value) as TSBPGPRequestOutputFileEvent; }
			remove { FOnRequestOutputFile = Delegate.Remove(FOnRequestOutputFile, value) as TSBPGPRequestOutputFileEvent; }
		}

		/// <summary>
		/// OnKeyPassphrase event is fired when the passphrase for a secret key is to be supplied.
		/// </summary>
		public event TSBPGPKeyPassphraseEvent OnKeyPassphrase
		{
			add { FOnKeyPassphrase = Delegate.Combine(FOnKeyPassphrase, value) as TSBPGPKeyPassphraseEvent; }
			remove { FOnKeyPassphrase = Delegate.Remove(FOnKeyPassphrase, value) as TSBPGPKeyPassphraseEvent; }
		}
		/// <summary>
		/// OnPassphrase event is fired when the passphrase is to be supplied.
		/// </summary>
		public event TSBPGPPassphraseEvent OnPassphrase
		{
			add { FOnPassphrase = Delegate.Combine(FOnPassphrase, value) as TSBPGPPassphraseEvent; }
			remove { FOnPassphrase = Delegate.Remove(FOnPassphrase, value) as TSBPGPPassphraseEvent; }
		}

		/// <summary>
		/// OnProgress event is fired as data is processed, allowing the caller to provide progress UI and cancel processing.
		/// </summary>
		public event TSBPGPProgressEvent OnProgress
		{
			add { FOnProgress = Delegate.Combine(FOnProgress, value) as TSBPGPProgressEvent; }
			remove { FOnProgress = Delegate.Remove(FOnProgress, value) as TSBPGPProgressEvent; }
		}

		/// <summary>
		/// OnSigned event is fired when the data verified is signed.
		/// </summary>
		public event TSBPGPSignedEvent OnSigned
		{
			add { FOnSigned = Delegate.Combine(FOnSigned, value) as TSBPGPSignedEvent; }
			remove { FOnSigned = Delegate.Remove(FOnSigned, value) as TSBPGPSignedEvent; }
		}

		/// <summary>
		/// OnSignatures event is fired when the data verified is signed.
		/// </summary>
		public event TSBPGPSignaturesEvent OnSignatures
		{
			add { FOnSignatures = Delegate.Combine(FOnSignatures, value) as TSBPGPSignaturesEvent; }
			remove { FOnSignatures = Delegate.Remove(FOnSignatures, value) as TSBPGPSignaturesEvent; }
		}

		/// <summary>
		/// OnFileExtractionStart event is fired when data extraction from the PGP message starts.
		/// </summary>
		public event TSBPGPFileExtractionStartEvent OnFileExtractionStart
		{
			add { FOnFileExtractionStart = Delegate.Combine(FOnFileExtractionStart, value) as TSBPGPFileExtractionStartEvent; }
			remove { FOnFileExtractionStart = Delegate.Remove(FOnFileExtractionStart, value) as TSBPGPFileExtractionStartEvent; }
		}

		/// <summary>
		/// OnMultipleFilesFound event is fired when the PGP message being decrypted contains multiple encrypted files.
		/// </summary>
		public event TSBPGPMultipleFilesFoundEvent OnMultipleFilesFound
		{
			add { FOnMultipleFilesFound = Delegate.Combine(FOnMultipleFilesFound, value) as TSBPGPMultipleFilesFoundEvent; }
			remove { FOnMultipleFilesFound = Delegate.Remove(FOnMultipleFilesFound, value) as TSBPGPMultipleFilesFoundEvent; }
		}

		/// <summary>
		/// OnTemporaryStream event is fired when the message throughput is temporarily stored.
		/// </summary>
		public event TSBPGPTemporaryStreamEvent OnTemporaryStream
		{
			add { FOnTemporaryStream = Delegate.Combine(FOnTemporaryStream, value) as TSBPGPTemporaryStreamEvent; }
			remove { FOnTemporaryStream = Delegate.Remove(FOnTemporaryStream, value) as TSBPGPTemporaryStreamEvent; }
		}

		/// <summary>
		/// Sum of unit 0's skipped and processed lengths, recorded when the chain finishes.
		/// </summary>
		private long FProcessedLength;
		/// <summary>
		/// Bytes read from the source during the current DecryptAndVerify run. It is the progress
		/// position when the input length is undefined.
		/// </summary>
		private long FTotalRead;
		/// <summary>
		/// True only while DecryptAndVerifyFile or VerifyDetachedFile runs. While true, output goes
		/// to files named by OutputFile or OnRequestOutputFile instead of streams from the stream
		/// events.
		/// </summary>
		private bool FFileInput;
		private bool FOutputFileOpened;

		private string FOutputFile;

		private TSBPGPArmoredEvent FOnArmored;
		private TSBPGPCompressedEvent FOnCompressed;
		private TSBPGPEncryptedEvent FOnEncrypted;
		private TSBPGPCreateOutputStreamEvent FOnCreateOutputStream;
		private TSBPGPRequestOutputFileEvent FOnRequestOutputFile;
		private TSBPGPSignedEvent FOnSigned;
		private TSBPGPProgressEvent FOnProgress;
		private TSBPGPPassphraseEvent FOnPassphrase;
		private TSBPGPKeyPassphraseEvent FOnKeyPassphrase;
		private TSBPGPSignaturesEvent FOnSignatures;
		private TSBPGPFileExtractionStartEvent FOnFileExtractionStart;
		private TSBPGPMultipleFilesFoundEvent FOnMultipleFilesFound;
		private TSBPGPTemporaryStreamEvent FOnTemporaryStream;

		/// <summary>
		/// The reader does not own these keyrings: Destroy only drops the references.
		/// </summary>
		private TElPGPKeyring FDecryptingKeys;
		private TElPGPKeyring FVerifyingKeys;

		/// <summary>
		/// FHashingPool hashes data for binary signatures. The two text pools both hash with
		/// DataIsText set and differ only in CompMode: false in FTextHashingPool, true in
		/// FBuggyTextHashingPool. This gives each text signature a second digest to try.
		/// </summary>
		private TElPGPHashingPool FHashingPool;
		private TElPGPHashingPool FTextHashingPool;
		private TElPGPHashingPool FBuggyTextHashingPool;

		/// <summary>
		/// Caller-supplied destination, used for stream input ahead of the output events. The
		/// reader never frees it, and file-based runs ignore it.
		/// </summary>
		private Stream FOutputStream;

		private string FPassphrase;
		private string FKeyPassphrase;

		/// <summary>
		/// -1 and 0 are the values before any decrypting or decompressing stream reports its
		/// algorithm. Both are reset at the start of each run.
		/// </summary>
		private int FEncryptionAlgorithm;
		private int FCompressionAlgorithm;
		private TSBPGPProtectionType FProtection;

		/// <summary>
		/// Copied into each processing unit when the unit is created, so a later change affects
		/// only units created afterwards.
		/// </summary>
		private TSBPGPMemoryConsumptionStrategy FMemoryConsumptionStrategy;
		private bool FIgnoreDataPacketLengths;

		/// <summary>
		/// FDefaultFSAdapter is a disk adapter created in the constructor. It is used whenever
		/// FFileSystemAdapter is null.
		/// </summary>
		private TElCustomFileSystemAdapter FDefaultFSAdapter;
		private TElCustomFileSystemAdapter FFileSystemAdapter;

		/// <summary>
		/// When true, the input length is treated as unknown. FBytesLeft becomes -1, reads continue
		/// until the source returns 0 bytes, and progress reports -1 as the total.
		/// </summary>
		private bool FUndefInputLength;

		/// <summary>
		/// FDestStream receives plaintext from the last atomic unit, or the buffered tar payload.
		/// FFreeOnExit says whether DecryptAndVerify frees that stream at the end.
		/// </summary>
		protected Stream FDestStream;
		protected Stream FSourceStream;
		protected bool FFreeOnExit;
		/// <summary>
		/// Set when the payload was buffered as a tar archive, to be split after the chain
		/// finishes.
		/// </summary>
		protected bool FIsTarArchive;
		/// <summary>
		/// Bytes of input still to be read by Synchronize, or -1 when the length is undefined.
		/// </summary>
		protected long FBytesLeft;

		/// <summary>
		/// Called by a unit once it knows which stream type it holds. It attaches the matching
		/// keyrings, pools and callbacks, opens the destination for clear-signed text, and sets
		/// Atomic. Atomic units are drained into FDestStream; for each non-atomic unit, a new unit
		/// is appended to take its output. Example: unit 0 reports a decrypting stream, so unit 1
		/// is added. Unit 1 reports a decompressing stream, so unit 2 is added. Unit 2 reports an
		/// unenveloping stream and adds nothing, leaving three units.
		/// </summary>
		private void ProcessingUnitNewStream(System.Object Sender, TElPGPStream Stream, ref System.Boolean Atomic)
		{
			if ((Stream is TElPGPUnenvelopingStream) || (Stream is TElPGPClearTextVerifyingStream))
				// Only TElPGPClearTextVerifyingStream receives plaintext data, and so TElPGPUnenvelopingStream as well.
				Atomic = true;
			else
				Atomic = false;

			// Decrypting streams get the decrypting keyring and route passphrase and key requests
			// back through this reader, so Passphrase, KeyPassphrase and their events apply.
			// Unenveloping streams share the reader's three hashing pools, whose results
			// DecryptAndVerify reads after the chain ends.
			if (Stream is TElPGPDecryptingStream)
			{
				(Stream as TElPGPDecryptingStream).Keyring = FDecryptingKeys;
				(Stream as TElPGPDecryptingStream).FOnPassphrase = StreamPassphrase;
				(Stream as TElPGPDecryptingStream).FOnKeyPassphrase = StreamKeyPassphrase;
				(Stream as TElPGPDecryptingStream).FOnKeyIDs = StreamKeyIDs;
				(Stream as TElPGPDecryptingStream).FOnDecryptionStart = StreamProcessingStart;
			}
			else if (Stream is TElPGPUnenvelopingStream)
			{
				(Stream as TElPGPUnenvelopingStream).HashingPool = FHashingPool;
				(Stream as TElPGPUnenvelopingStream).TextHashingPool = FTextHashingPool;
				(Stream as TElPGPUnenvelopingStream).BuggyTextHashingPool = FBuggyTextHashingPool;

				(Stream as TElPGPUnenvelopingStream).FOnInfo = UnenvelopingStreamInfo;
			}
			else if (Stream is TElPGPDearmoringStream)
			{
				(Stream as TElPGPDearmoringStream).FOnInfo = StreamInfo;
			}
			else
			{
				// Clear-signed text is plaintext from the start, so its destination is opened here
				// with an empty name and a default timestamp. For stream input, OutputStream takes
				// priority over OnCreateOutputStream. For file input, OutputFile takes priority
				// over OnRequestOutputFile, and FileMode.Create overwrites any existing file.
				if (Stream is TElPGPClearTextVerifyingStream)
				{
					(Stream as TElPGPClearTextVerifyingStream).FOnKeyIDs = StreamKeyIDs;
					(Stream as TElPGPClearTextVerifyingStream).FOnSignatures = StreamSignatures;

					(Stream as TElPGPClearTextVerifyingStream).Keyring = FVerifyingKeys;
					if (!FFileInput)
					{
						if (FOutputStream != null)
						{
							FDestStream = FOutputStream;
							FFreeOnExit = false;
						}
						else
						{
							// If no handler supplies a stream, FDestStream stays null and
							// Synchronize writes the text nowhere.
							if (FOnCreateOutputStream != null)
								FOnCreateOutputStream(this, "", new DateTime(), ref FDestStream, ref FFreeOnExit);
						}
						if (FOnFileExtractionStart != null)
							FOnFileExtractionStart(this, "", new System.DateTime(0));
					}
					else
					{
						string tempStr = FOutputFile;
						if ((SBLength(tempStr) == 0) && (FOnRequestOutputFile != null))
							FOnRequestOutputFile?.Invoke(this, "", new DateTime(), ref tempStr);

						if (SBLength(tempStr) > 0)
						{
							FDestStream = new FileStream(tempStr, FileMode.Create);
							FFreeOnExit = true;
						}
						if (FOnFileExtractionStart != null)
							FOnFileExtractionStart(this, "", new DateTime());
					}
				}
				else
				{
					// The decompression algorithm is recorded here and again through
					// StreamProcessingStart when decompression begins.
					if (Stream is TElPGPDecompressingStream)
					{
						(Stream as TElPGPDecompressingStream).FOnDecompressionStart = StreamProcessingStart;
						FCompressionAlgorithm = (Stream as TElPGPDecompressingStream).Algorithm;
						if (FOnCompressed != null)
							FOnCompressed(this);
					}
				}
			}
			// Every non-atomic stream needs a consumer for its output, so the chain grows by one
			// unit here. Synchronize feeds the new unit on a later pass.
			if (!Atomic)
				FProcessingUnits.Add(CreateProcessingUnit());
		}

		/// <summary>
		/// When a unit other than the last finishes, its remaining output is copied into the next
		/// unit in 64 KiB reads. The next unit is then finalized so that it sees the end of its
		/// input. The last unit, and senders no longer in the list, are ignored here; Synchronize
		/// drains the last unit instead.
		/// </summary>
		private void ProcessingUnitFinish(System.Object Sender)
		{
			int i;
			int Count;
			byte[] buf = null;

			i = FProcessingUnits.IndexOf(Sender);
			if ((i >= 0) && (i < FProcessingUnits.Count - 1))
			{
				SetLength(ref buf, 65536);
				try
				{
					do
					{
						Count = (FProcessingUnits[i] as TElPGPProcessingUnit).Read(ref buf, 65536);
						(FProcessingUnits[i + 1] as TElPGPProcessingUnit).Write(buf, 0, Count);
					} while (Count != 0);
				}
				finally
				{
					ReleaseArray(ref buf);
				}
				(FProcessingUnits[i + 1] as TElPGPProcessingUnit).NFinalize();
			}
		}

		/// <summary>
		/// Each reported signature entity is wrapped in a new TElPGPSignature held by FSignatures.
		/// Verification waits until the chain has finished.
		/// </summary>
		private void ProcessingUnitSignature(System.Object Sender, TElPGPSignatureEntity Sig)
		{
			FSignatures.Add(new TElPGPSignature(Sig));
		}

		/// <summary>
		/// Signature type 0 (binary document) registers the hash algorithm in FHashingPool. Type 1
		/// (canonical text document) registers it in both text pools, which also get their text and
		/// CompMode flags here. Any other type adds nothing.
		/// </summary>
		private void ProcessingUnitHashAlgorithm(System.Object Sender, int HashAlg, int SigClass)
		{
			if (SigClass == 0)
				FHashingPool.Add(HashAlg, true);
			else if (SigClass == 1)
			{
				FTextHashingPool.Add(HashAlg, true);
				FTextHashingPool.DataIsText = true;
				FTextHashingPool.CompMode = false;

				FBuggyTextHashingPool.Add(HashAlg, true);
				FBuggyTextHashingPool.DataIsText = true;
				FBuggyTextHashingPool.CompMode = true;
			}
		}

		/// <summary>
		/// A non-empty KeyPassphrase property overrides the event. Cancel is set alongside the
		/// supplied passphrase in that branch, so the decrypting stream tries that value once and
		/// does not ask again. With neither a property nor a handler, the request is cancelled.
		/// </summary>
		private void StreamKeyPassphrase(System.Object Sender, TElPGPCustomSecretKey Key, ref string Passphrase, ref System.Boolean Cancel)
		{
			if (FKeyPassphrase?.Length > 0)
			{
				Passphrase = FKeyPassphrase;
				Cancel = true;
			}
			else if (FOnKeyPassphrase != null)
				FOnKeyPassphrase(this, Key, ref Passphrase, ref Cancel);
			else
				Cancel = true;
		}

		/// <summary>
		/// Follows the same order as StreamKeyPassphrase, but for the message passphrase. A
		/// non-empty Passphrase is supplied with Cancel set; otherwise OnPassphrase decides, and
		/// with no handler the request is cancelled.
		/// </summary>
		private void StreamPassphrase(System.Object Sender, ref string Passphrase, ref System.Boolean Cancel)
		{
			if (FPassphrase?.Length > 0)
			{
				Passphrase = FPassphrase;
				Cancel = true;
			}
			else if (FOnPassphrase != null)
				FOnPassphrase(this, ref Passphrase, ref Cancel);
			else
				Cancel = true;
		}

		/// <summary>
		/// Only dearmoring streams are handled. OnArmored receives the armor boundary and headers.
		/// </summary>
		private void StreamInfo(System.Object Sender)
		{
			if (Sender is TElPGPDearmoringStream)
			{
				if (FOnArmored != null)
					FOnArmored(this, (Sender as TElPGPDearmoringStream).Boundary,
						(Sender as TElPGPDearmoringStream).Headers);
			}
		}

		/// <summary>
		/// Chooses the plaintext destination once the unenveloping stream exposes the payload's
		/// Filename and Timestamp. For stream input the order is: OutputStream, then a buffered tar
		/// payload, then OnCreateOutputStream. For file input the order is: OutputFile, then a
		/// buffered tar payload, then OnRequestOutputFile. AutoFinish false marks the buffered
		/// case, where OnFileExtractionStart is deferred to each tar entry.
		/// </summary>
		private void UnenvelopingStreamInfo(System.Object Sender)
		{
			FIsTarArchive = false;

			bool AutoOpen = true;

			if (!FFileInput)
			{
                bool AutoFinish = true;

				// OutputStream takes priority and is never freed; with it set, the tar check is
				// skipped.
				if (FOutputStream != null)
				{
					FDestStream = FOutputStream;
					FFreeOnExit = false;
					AutoOpen = true;
				}
				else
				{
                    // Names ending in .tar in any letter case, such as "Backup.TAR", go through
                    // OnMultipleFilesFound. If the handler leaves AutoOpen true, the archive is
                    // buffered; if it sets AutoOpen false, the payload is treated as a single
                    // file.
                    if (SBExtractFileExt((Sender as TElPGPUnenvelopingStream).Filename).ToLower() == ".tar")
					{
						AutoOpen = true;
						if (FOnMultipleFilesFound != null)
							FOnMultipleFilesFound(this, (Sender as TElPGPUnenvelopingStream).Filename, ref AutoOpen);
						if (AutoOpen)
						{
							FIsTarArchive = true;
							FDestStream = null;
							// OnTemporaryStream may supply the buffer and set FFreeOnExit. If it
							// leaves FDestStream null, a MemoryStream owned by the reader holds
							// the whole archive.
							if (FOnTemporaryStream != null)
								FOnTemporaryStream(this, ref FDestStream, ref FFreeOnExit);
							if (FDestStream == null)
							{
								FDestStream = new MemoryStream();
								FFreeOnExit = true;
							}
                            AutoFinish = false;
						}
						else
						{
							if (FOnCreateOutputStream != null)
								FOnCreateOutputStream(this, (Sender as TElPGPUnenvelopingStream).Filename,
									(Sender as TElPGPUnenvelopingStream).Timestamp, ref FDestStream, ref FFreeOnExit);
						}
					}
					else
					{
						if (FOnCreateOutputStream != null)
							FOnCreateOutputStream(this, (Sender as TElPGPUnenvelopingStream).Filename,
								(Sender as TElPGPUnenvelopingStream).Timestamp, ref FDestStream, ref FFreeOnExit);
					}
				}

				if (AutoFinish && (FOnFileExtractionStart != null))
					FOnFileExtractionStart(this, (Sender as TElPGPUnenvelopingStream).Filename,
						(Sender as TElPGPUnenvelopingStream).Timestamp);
			}
			else
			{
				bool AutoFinish = true;

				// With OutputFile set, the payload is written there as one file, even when it is a
				// tar archive.
				if (SBLength(FOutputFile) == 0) // automatically calculate the file name
				{
                    if (SBExtractFileExt((Sender as TElPGPUnenvelopingStream).Filename).ToLower() == ".tar")
						// openpgp doesn't define the recommended behaviour here
						// we think that extracting the tar file into the appropriate folder is better
					{
						AutoOpen = true;
						if (FOnMultipleFilesFound != null)
							FOnMultipleFilesFound(this, (Sender as TElPGPUnenvelopingStream).Filename, ref AutoOpen);
						if (AutoOpen)
						{
							FIsTarArchive = true;
							FDestStream = null;
							if (FOnTemporaryStream != null)
								FOnTemporaryStream(this, ref FDestStream, ref FFreeOnExit);
							if (FDestStream == null)
							{
								FDestStream = new MemoryStream();
								FFreeOnExit = true;
							}
							AutoFinish = false;
						}
					}
				}

				if (AutoFinish)
				{
					// OutputFile is used only if non-empty; otherwise OnRequestOutputFile may
					// supply a name. With neither, no file is created.
					string temporaryFilename = FOutputFile;
					if ((SBLength(temporaryFilename) == 0) && (FOnRequestOutputFile != null))
						FOnRequestOutputFile(this, (Sender as TElPGPUnenvelopingStream).Filename,
							(Sender as TElPGPUnenvelopingStream).Timestamp, ref temporaryFilename);

					if (SBLength(temporaryFilename) > 0)
					{
						FDestStream = new FileStream(temporaryFilename, FileMode.Create);
						FFreeOnExit = true;
					}

					if (FOnFileExtractionStart != null)
						FOnFileExtractionStart(this, (Sender as TElPGPUnenvelopingStream).Filename,
							(Sender as TElPGPUnenvelopingStream).Timestamp);
				}
			}
		}

		/// <summary>
		/// Key IDs from a decrypting stream are reported through OnEncrypted, along with the
		/// stream's integrity-protected and symmetrically-encrypted flags. Key IDs from a
		/// clear-signed stream are reported through OnSigned with stCleartext.
		/// </summary>
		private void StreamKeyIDs(System.Object Sender, byte[][] KeyIDs)
		{
			if (Sender is TElPGPDecryptingStream)
			{
				if (FOnEncrypted != null)
					FOnEncrypted(this, KeyIDs,
						(Sender as TElPGPDecryptingStream).IntegrityProtected,
						(Sender as TElPGPDecryptingStream).SymmetricallyEncrypted);
			}
			else if (Sender is TElPGPClearTextVerifyingStream)
			{
				if (FOnSigned != null)
					FOnSigned(this, KeyIDs, TSBPGPSignatureType.stCleartext);
			}
		}

		/// <summary>
		/// The validities for clear-signed text come from the stream that holds the verifying
		/// keyring. They are passed straight through to OnSignatures.
		/// </summary>
		private void StreamSignatures(System.Object Sender, TElPGPSignature[] Signatures,
			TSBPGPSignatureValidity[] Validities)
		{
			if (FOnSignatures != null)
				FOnSignatures(this, Signatures, Validities);
		}

		/// <summary>
		/// Records algorithm and protection when decryption or decompression begins.
		/// EncryptionAlgorithm, Protection and CompressionAlgorithm therefore reflect the latest
		/// such stream.
		/// </summary>
		private void StreamProcessingStart(System.Object Sender)
		{
			if (Sender is TElPGPDecryptingStream)
			{
				FEncryptionAlgorithm = (Sender as TElPGPDecryptingStream).Algorithm;
				FProtection = (Sender as TElPGPDecryptingStream).Protection;
			}
			else if (Sender is TElPGPDecompressingStream)
				FCompressionAlgorithm = (Sender as TElPGPDecompressingStream).Algorithm;
		}

		/// <summary>
		/// Frees each TElPGPSignature, then empties the list.
		/// </summary>
		private void ClearSignatures()
		{
			int i;

			int tmpStop2 = FSignatures.Count - 1;
			for (i = 0; i <= tmpStop2; i++)
				(FSignatures[i] as TElPGPSignature).Free();
			FSignatures.Clear();
		}

		/// <summary>
		/// Cancel defaults to false, so processing continues when no OnProgress handler is
		/// attached.
		/// </summary>
		private void DoProgress(long Processed, long Total, out Boolean Cancel)
		{
			Cancel = false;
			if (FOnProgress != null)
				FOnProgress(this, Processed, Total, ref Cancel);
		}

		/// <summary>
		/// Besides storing the keyring, this pushes it into every decrypting stream already in the
		/// chain. Streams created later receive it in ProcessingUnitNewStream.
		/// </summary>
		private void SetDecryptingKeys(TElPGPKeyring Value)
		{
			FDecryptingKeys = Value;
			int i;

			int tmpStop1 = FProcessingUnits.Count - 1;
			for (i = 0; i <= tmpStop1; i++)
				if ((FProcessingUnits[i] as TElPGPProcessingUnit).Stream is TElPGPDecryptingStream)
					((FProcessingUnits[i] as TElPGPProcessingUnit).Stream as TElPGPDecryptingStream).Keyring =
						Value;
		}

		/// <summary>
		/// Applies the same propagation for the verifying keyring into clear-signed streams.
		/// VerifySignature reads FVerifyingKeys directly at the time it runs.
		/// </summary>
		private void SetVerifyingKeys(TElPGPKeyring Value)
		{
			FVerifyingKeys = Value;
			int i;

			int tmpStop2 = FProcessingUnits.Count - 1;
			for (i = 0; i <= tmpStop2; i++)
				if ((FProcessingUnits[i] as TElPGPProcessingUnit).Stream is TElPGPClearTextVerifyingStream)
					((FProcessingUnits[i] as TElPGPProcessingUnit).Stream as TElPGPClearTextVerifyingStream)
						.Keyring = Value;
		}

		protected void ClearProcessingUnits()
		{
			int i;

			int tmpStop3 = FProcessingUnits.Count - 1;
			for (i = 0; i <= tmpStop3; i++)
				(FProcessingUnits[i] as TElPGPProcessingUnit).Free();
			FProcessingUnits.Clear();
		}

		/// <summary>
		/// Each new unit is wired to this reader's four unit handlers. It takes the current
		/// MemoryConsumptionStrategy and IgnoreDataPacketLengths values.
		/// </summary>
		protected TElPGPProcessingUnit CreateProcessingUnit()
		{
			TElPGPProcessingUnit result = new TElPGPProcessingUnit();
			result.OnNewStream += ProcessingUnitNewStream;
			result.OnFinish += ProcessingUnitFinish;
			result.OnSignature += ProcessingUnitSignature;
			result.OnHashAlgorithm += ProcessingUnitHashAlgorithm;
			result.FMemoryConsumptionStrategy = FMemoryConsumptionStrategy;
			result.FIgnoreDataPacketLengths = FIgnoreDataPacketLengths;

			return result;
		}

		/// <summary>
		/// One pump step of the chain. It reads one block of at most 64 KiB into unit 0, capped by
		/// FBytesLeft when the length is known, and finalizes unit 0 at the end of input. It then
		/// moves each unit's available output into the next unit and, when the last unit is atomic,
		/// writes that unit's output to FDestStream. Example: with 100000 bytes known, the first
		/// call reads 65536 and leaves FBytesLeft at 34464. The second call reads 34464, leaves 0,
		/// and finalizes unit 0.
		/// </summary>
		protected void Synchronize()
		{
			int i, Count;
			byte[] buf = null;

			if (FProcessingUnits.Count == 0)
				return;

			// A negative FBytesLeft marks an unknown length. End of input is then the first
			// zero-byte read.
			bool undefInputStreamLength = FBytesLeft < 0;
			bool AnyDataRead = false;
			bool StreamPosError = false;

			SetLength(ref buf, 65536);
			try
			{
				if (undefInputStreamLength)
					Count = FSourceStream.Read(buf, 0, 65536);
				else
					Count = FSourceStream.Read(buf, 0, (int)Min64(65536, FBytesLeft));
				if (!undefInputStreamLength)
					FBytesLeft -= Count;
				FTotalRead += Count;

				(FProcessingUnits[0] as TElPGPProcessingUnit).Write(buf, 0, Count);

				// Finalizing may throw. If DefaultExceptionHandler does not ask for a rethrow, the
				// failure becomes the end-of-data exception below.
				try
				{
					if (undefInputStreamLength)
					{
						if (Count == 0)
							(FProcessingUnits[0] as TElPGPProcessingUnit).NFinalize();
					}
					else
					{
						// With a known length, end of input is reached when FBytesLeft runs out or
						// the source position reaches the stream size.
						if ((FBytesLeft <= 0) || (StreamPosition(FSourceStream) >= StreamSize(FSourceStream)))
							(FProcessingUnits[0] as TElPGPProcessingUnit).NFinalize();
					}
				}
				catch (System.Exception E)
				{
                    if (DefaultExceptionHandler(E, InternalObjectID))
						throw;
					StreamPosError = true;
				}

				if (Count != 0)
					AnyDataRead = true;

				// The loop bound is fixed before the loop starts, so a unit appended while data is
				// being pumped is fed on the next call.
				int tmpStop4 = FProcessingUnits.Count - 2;
				for (i = 0; i <= tmpStop4; i++)
				{
					while (true)
					{
						Count = (FProcessingUnits[i] as TElPGPProcessingUnit).Read(ref buf, 65536);
						(FProcessingUnits[i + 1] as TElPGPProcessingUnit).Write(buf, 0, Count);
						if (Count > 0)
							AnyDataRead = true;
						if (Count == 0)
							break;
					}
				}

				// The last unit's output is written out only when that unit is atomic. When
				// FDestStream is null, the output is read and dropped.
				if ((FProcessingUnits[FProcessingUnits.Count - 1] as TElPGPProcessingUnit).Atomic)
					do
					{
						Count = (FProcessingUnits[FProcessingUnits.Count - 1] as TElPGPProcessingUnit).Read(ref buf, 65536);
						if (Count > 0)
							AnyDataRead = true;
						if (FDestStream != null)
							FDestStream.Write(buf, 0, Count);
					} while (Count != 0);
			}
			finally
			{
				ReleaseArray(ref buf);
			}

			// A known-length pass that moved no data at all, or a failed finalize, means the input
			// ended early. With an unknown length, an empty pass is normal at the end of input.
			if ((!AnyDataRead && !undefInputStreamLength) || StreamPosError)
				throw new EElPGPReaderException("Unexpected end of data");
		}

		/// <summary>
		/// Looks up the signer's key ID in VerifyingKeys and checks the signature against a clone
		/// of the finished hash context. The pooled context itself is never passed to Verify, so
		/// other signatures using the same algorithm can reuse it. Returns svNoKey when there is no
		/// keyring or no key matches (a context of 0 or less); otherwise svValid or svCorrupted.
		/// </summary>
		protected TSBPGPSignatureValidity VerifySignature(TElPGPSignature Signature, TElHashFunction HashFunction)
		{
			TElPGPCustomPublicKey pk = null;
			int Context;
			TSBPGPSignatureValidity result;
			TElHashFunction c;
			var KeyID = new byte[8];

			if (FVerifyingKeys == null)
			{
				result = TSBPGPSignatureValidity.svNoKey;
				return result;
			}

			KeyID = Signature.SignerKeyID();
			Context = FVerifyingKeys.FindPublicKeyByID(KeyID, ref pk, 0);
			if (Context > 0)
			{
				c = HashFunction.Clone();
				if (pk.Verify(c, Signature))
					result = TSBPGPSignatureValidity.svValid;
				else
					result = TSBPGPSignatureValidity.svCorrupted;
			}
			else
				result = TSBPGPSignatureValidity.svNoKey;

			return result;
		}

		protected TElCustomFileSystemAdapter CurrentFSAdapter()
		{
			if (FFileSystemAdapter == null)
				return FDefaultFSAdapter;
			else
				return FFileSystemAdapter;
		}

		protected void SetFileSystemAdapter(TElCustomFileSystemAdapter Value)
		{
			FFileSystemAdapter = Value;
		}

		/// <summary>
		/// Creates the lists, the three pools and the default disk adapter up front. The initial
		/// values match those DecryptAndVerify resets at the start of each run.
		/// </summary>
		public TElPGPReader(Component AOwner)
		{
			FProcessingUnits = new TSBDisposableObjectList();
			FSignatures = new TSBDisposableObjectList();

			FHashingPool = new TElPGPHashingPool();
			FTextHashingPool = new TElPGPHashingPool();
			FBuggyTextHashingPool = new TElPGPHashingPool();

			FFileSystemAdapter = null;
			FDefaultFSAdapter = new TElDiskFileSystemAdapter();

			FFileInput = false;
			FOutputFileOpened = false;
			FEncryptionAlgorithm = -1;
			FCompressionAlgorithm = 0;
			FProcessedLength = 0;
			FProtection = TSBPGPProtectionType.ptNone;
			FMemoryConsumptionStrategy = TSBPGPMemoryConsumptionStrategy.mcsGreedy;
			FIgnoreDataPacketLengths = false;
			FUndefInputLength = false;
		}

		public TElPGPReader() : this(null)
		{
		}

		/// <summary>
		/// Frees the units and signatures together with their lists, the three pools, the default
		/// adapter and any adapter assigned through FileSystemAdapter. Keyrings and OutputStream
		/// are only dropped. The passphrases go through ReleaseString with its second argument set
		/// to true.
		/// </summary>
		public override void Destroy()
		{
			ClearProcessingUnits();
			object tmp = FProcessingUnits;
			FreeAndNil(ref tmp);
			FProcessingUnits = (TSBDisposableObjectList)tmp;

			ClearSignatures();
			tmp = FSignatures;
			FreeAndNil(ref tmp);
			FSignatures = (TSBDisposableObjectList)tmp;

			tmp = FHashingPool;
			FreeAndNil(ref tmp);
			FHashingPool = (TElPGPHashingPool)tmp;
			tmp = FTextHashingPool;
			FreeAndNil(ref tmp);
			FTextHashingPool = (TElPGPHashingPool)tmp;
			tmp = FBuggyTextHashingPool;
			FreeAndNil(ref tmp);
			FBuggyTextHashingPool = (TElPGPHashingPool)tmp;

			tmp = FDefaultFSAdapter;
			FreeAndNil(ref tmp);
			FDefaultFSAdapter = (TElCustomFileSystemAdapter)tmp;

			ReleaseString(ref FOutputFile);
			FDecryptingKeys = null;
			FVerifyingKeys = null;
			FOutputStream = null;
			ReleaseString(ref FPassphrase, true);
			ReleaseString(ref FKeyPassphrase, true);

			tmp = FFileSystemAdapter;
			FreeAndNil(ref tmp);
			FFileSystemAdapter = (TElCustomFileSystemAdapter)tmp;

			base.Destroy();
		}

		/// <summary>
		/// Opens the source through the current adapter with writing denied to others, and marks
		/// the run as file input so outputs go to files. It then decrypts everything from the
		/// current position. The source stream is freed and FFileInput cleared even if decryption
		/// throws.
		/// </summary>
		public void DecryptAndVerifyFile(string ASourceFile)
		{
			TElCustomFileSystemAdapter fsa = CurrentFSAdapter();

			int Res = fsa.GetFileStream(ASourceFile, 1u, TSBFileShareMode.ssmDenyWrite, ref FSourceStream);
			if (Res != 0)
				RaiseVFSAdapterError(Res, ASourceFile);

			FFileInput = true;

			FOutputFileOpened = false;
			try
			{
				DecryptAndVerify(FSourceStream, 0);
			}
			finally
			{
				object tmp;
				tmp = FSourceStream;
				FreeAndNil(ref tmp);
				FSourceStream = (Stream)tmp;

				FFileInput = false;
			}
		}

		/// <summary>
		/// Opens both files. If the signature file cannot be opened, the already-opened source is
		/// freed before the adapter error is raised.
		/// </summary>
		public void VerifyDetachedFile(string ASourceFile, string ASignatureFile)
		{
			Stream SignatureStream = null;
			TElCustomFileSystemAdapter fsa = CurrentFSAdapter();

			int Res = fsa.GetFileStream(ASourceFile, 1u, TSBFileShareMode.ssmDenyWrite, ref FSourceStream);
			if (Res != 0)
				RaiseVFSAdapterError(Res, ASourceFile);
			Res = fsa.GetFileStream(ASignatureFile, 1u, TSBFileShareMode.ssmDenyWrite, ref SignatureStream);
			if (Res != 0)
			{
				object tmp = FSourceStream;
				FreeAndNil(ref tmp);
				FSourceStream = (Stream)tmp;
				RaiseVFSAdapterError(Res, ASignatureFile);
			}
			FFileInput = true;
			try
			{
				VerifyDetached(FSourceStream, SignatureStream, 0, 0);
			}
			finally
			{
				object tmp;
				tmp = FSourceStream;
				FreeAndNil(ref tmp);
				FSourceStream = (Stream)tmp;

				tmp = SignatureStream;
				FreeAndNil(ref tmp);
				SignatureStream = (Stream)tmp;

				FFileInput = false;
			}
		}

		/// <summary>
		/// Resets all per-run state, builds a one-unit chain, and calls Synchronize until the last
		/// unit finishes or OnProgress cancels. Afterwards it verifies and reports the collected
		/// signatures, splits a buffered tar archive, and frees the destination if the reader owns
		/// it. A Count of 0 means reading to the end of the stream, or until a zero-byte read when
		/// UndefInputLength is set.
		/// </summary>
		public void DecryptAndVerify(Stream ASourceStream, long Count = 0)
		{
			bool Found;
			int Context;
			int PoolIndex;
			TSBPGPSignatureValidity SignatureValidity;
			Boolean Cancel;
			TElPGPSignature[] Signatures;
			TSBPGPSignatureValidity[] SignatureValidities;
			var KeyIDs = new byte[8];
			byte[][] KeyIDA;
			TElTarReaderLow Tar;
			TElFileTarHeaderLow Header;
			DateTime Timestamp;
			string Name = null;
			string TempStr = null;
			Stream TempDestStream;
			bool FreeOnExit;

			// Throws EElLicenseError when a license key is set but does not include the package
			// this method checks for.
			CheckLicenseKey();
			if (SwSLicenseKeySet() && !SwSPackageIncluded(2))
			{
				throw new EElLicenseError(
					"Your SecureBlackbox license key doesn't enable the requested functionality. Please check if you have a license for the components that you are trying to use.");
			}
			if (GetTimeLen() != 1)
				TickCounter();

			SBRndSeed(EmptyArray());

			FIsTarArchive = false;
			FDestStream = null;
			FSourceStream = ASourceStream;

			// Example: a 5000-byte stream positioned at 1000 with Count 0 gives FBytesLeft 4000.
			if (Count == 0)
			{
				if (FUndefInputLength)
					FBytesLeft = -1;
				else
					FBytesLeft = StreamSize(FSourceStream) - StreamPosition(FSourceStream);
			}
			else
				FBytesLeft = Count;

			ClearProcessingUnits();
			ClearSignatures();

			FEncryptionAlgorithm = -1;
			FCompressionAlgorithm = 0;
			FProtection = TSBPGPProtectionType.ptNone;

			FHashingPool.Clear();
			FTextHashingPool.Clear();
			FBuggyTextHashingPool.Clear();

			FTotalRead = 0;
			// The first unit starts with no known stream type. ProcessingUnitNewStream extends the
			// chain as each layer of the message is recognised.
			FProcessingUnits.Add(CreateProcessingUnit());
			try
			{
				try
				{
					do
					{
						Found = true;
						Synchronize();
						int tmpStop1 = FProcessingUnits.Count - 1;
						for (Context = 0; Context <= tmpStop1; Context++)
							Found = Found && (FProcessingUnits[Context] as TElPGPProcessingUnit).Finished;
						if (FProcessingUnits.Count > 0)
						{
							// The loop ends once the last unit reports finished. FProcessedLength
							// is taken from unit 0 at that moment.
							Found = Found || (FProcessingUnits[FProcessingUnits.Count - 1] as TElPGPProcessingUnit).Finished;
							if (Found)
								FProcessedLength = (FProcessingUnits[0] as TElPGPProcessingUnit).SkippedLength +
										   (FProcessingUnits[0] as TElPGPProcessingUnit).ProcessedLength;
						}
						// Example with a known length: a 100000-byte stream after one 65536-byte
						// read gives position 65536 and total 65536 + 34464 = 100000. With an
						// undefined length, the position is FTotalRead and the total is -1.
						long pos, total;
						if (FUndefInputLength)
						{
							pos = FTotalRead;
							total = -1;
						}
						else
						{
							pos = StreamPosition(FSourceStream);
							total = pos + FBytesLeft;
						}
						DoProgress(pos, total, out Cancel);
					} while (!Found && !Cancel);
				}
				finally
				{
					// Units are freed here even on exceptions or cancellation, before any
					// signature is evaluated.
					ClearProcessingUnits();
				}

				// OnSigned fires before verification, so a VerifyingKeys keyring assigned from
				// that handler is used by VerifySignature below.
				if (FSignatures.Count > 0)
				{
					KeyIDA = new byte[FSignatures.Count][];

					int tmpStop2 = FSignatures.Count - 1;
					for (Context = 0; Context <= tmpStop2; Context++)
						KeyIDA[Context] = (FSignatures[Context] as TElPGPSignature).SignerKeyID();
					if (FOnSigned != null)
						FOnSigned(this, KeyIDA, TSBPGPSignatureType.stNormal);

					Signatures = new TElPGPSignature[FSignatures.Count];
					SignatureValidities = new TSBPGPSignatureValidity[FSignatures.Count];

					int tmpStop3 = FSignatures.Count - 1;
					for (Context = 0; Context <= tmpStop3; Context++)
					{
						// A signature that is not a document signature is reported as svCorrupted
						// without being hashed.
						if ((FSignatures[Context] as TElPGPSignature).IsDocumentSignature())
						{
							if (!(FSignatures[Context] as TElPGPSignature).IsTextSignature)
							{
								PoolIndex = FHashingPool.GetContextByAlgorithm((FSignatures[Context] as TElPGPSignature)
									.HashAlgorithm);
								if (PoolIndex < 0)
									SignatureValidity = TSBPGPSignatureValidity.svUnknownAlgorithm;
								else
									SignatureValidity = VerifySignature(FSignatures[Context] as TElPGPSignature,
										FHashingPool[PoolIndex]);
								Signatures[Context] = FSignatures[Context] as TElPGPSignature;
								SignatureValidities[Context] = SignatureValidity;
							}
							else
							{
								PoolIndex = FTextHashingPool.GetContextByAlgorithm((FSignatures[Context] as TElPGPSignature)
									.HashAlgorithm);
								if (PoolIndex >= 0)
									SignatureValidity = VerifySignature(FSignatures[Context] as TElPGPSignature,
										FTextHashingPool[PoolIndex]);
								else
									SignatureValidity = TSBPGPSignatureValidity.svUnknownAlgorithm;
								// A text signature gets a second try with FBuggyTextHashingPool
								// whenever the first result is not svValid. The second result
								// replaces the first; for example, an svNoKey result becomes
								// svUnknownAlgorithm when that pool lacks the algorithm.
								if (SignatureValidity != TSBPGPSignatureValidity.svValid)
								{
									PoolIndex = FBuggyTextHashingPool.GetContextByAlgorithm(
										(FSignatures[Context] as TElPGPSignature).HashAlgorithm);
									if (PoolIndex >= 0)
										SignatureValidity = VerifySignature(FSignatures[Context] as TElPGPSignature,
											FBuggyTextHashingPool[PoolIndex]);
									else
										SignatureValidity = TSBPGPSignatureValidity.svUnknownAlgorithm;
								}
								Signatures[Context] = FSignatures[Context] as TElPGPSignature;
								SignatureValidities[Context] = SignatureValidity;
							}
						}
						else
						{
							Signatures[Context] = FSignatures[Context] as TElPGPSignature;
							SignatureValidities[Context] = TSBPGPSignatureValidity.svCorrupted;
						}
					}
					if (FOnSignatures != null)
						FOnSignatures(this, Signatures, SignatureValidities);

					object TempArray = Signatures;
					SetLength(ref TempArray, 0);
					Signatures = (TElPGPSignature[])TempArray;
					TempArray = SignatureValidities;
					SetLength(ref TempArray, 0);
					SignatureValidities = (TSBPGPSignatureValidity[])TempArray;
				}

				// Splits the buffered archive. The buffer is rewound, and each entry goes either
				// to a stream from OnCreateOutputStream (stream input) or to a file named by
				// OnRequestOutputFile (file input). Entries with no destination are skipped, and
				// OnFileExtractionStart fires only for entries that are extracted.
				if (FIsTarArchive)
				{
					SetStreamPosition(FDestStream, 0);
					Tar = new TElTarReaderLow(FDestStream);
					try
					{
						int tmpStop4 = Tar.FilesCount - 1;
						for (Context = 0; Context <= tmpStop4; Context++)
						{
							// A header that cannot be read stops extraction of the remaining
							// entries, unless DefaultExceptionHandler asks for a rethrow.
							try
							{
								Header = Tar[Context];
							}
							catch (System.Exception E)
							{
                                if (DefaultExceptionHandler(E, InternalObjectID))
									throw;
								break;
							}
							Name = Header.Name;
							Timestamp = Header.MTime;

							TempDestStream = null;
							// An entry's stream is freed after extraction unless the
							// OnCreateOutputStream handler sets FreeOnExit to false. Files created
							// for file input are always freed.
							FreeOnExit = true;
							if (!FFileInput)
							{
								if (FOnCreateOutputStream != null)
									FOnCreateOutputStream(this, Name, Timestamp, ref TempDestStream, ref FreeOnExit);
							}
							else
							{
								TempStr = "";
								if (FOnRequestOutputFile != null)
									FOnRequestOutputFile(this, Name, Timestamp, ref TempStr);

								if (SBLength(TempStr) > 0)
								{
									TempDestStream = new FileStream(TempStr, FileMode.Create);
									FreeOnExit = true;
								}
							}

							if (TempDestStream != null)
							{
								if (FOnFileExtractionStart != null)
									FOnFileExtractionStart(this, Name, Timestamp);

								Tar.ExtractToStream(Context, TempDestStream);

								if (FreeOnExit)
								{
									object tmp = TempDestStream;
									FreeAndNil(ref tmp);
									TempDestStream = (Stream)tmp;
								}
							}
						}
					}
					finally
					{
						object tmp = Tar;
						FreeAndNil(ref tmp);
						Tar = (TElTarReaderLow)tmp;
					}
				}
			}
			finally
			{
				ReleaseString(ref Name);
				ReleaseString(ref TempStr);
				// Runs on success and on failure. An owned destination, including a reader-created
				// MemoryStream holding a tar archive, is freed, and the reference is cleared in
				// every case so the next run starts with none.
				if (FFreeOnExit)
				{
					object tmp = FDestStream;
					FreeAndNil(ref tmp);
					FDestStream = (Stream)tmp;
				}
				FDestStream = null;
				FIsTarArchive = false;
			}
		}

		/// <summary>
		/// Runs a standalone dearmoring stream over InStream and writes the decoded bytes to
		/// OutStream. Only VerifyDetached calls it, since detached signatures do not pass through a
		/// chain.
		/// </summary>
		private static void Dearmor(Stream InStream, Stream OutStream, int Count = 0)
		{
			TElPGPDearmoringStream Stream = new TElPGPDearmoringStream();
			try
			{
				Stream.ProcessStream(InStream, OutStream, Count);
			}
			finally
			{
				object tmp = Stream;
				FreeAndNil(ref tmp);
				Stream = (TElPGPDearmoringStream)tmp;
			}
		}

		/// <summary>
		/// Checks detached signatures without a processing chain. It reads the signature stream,
		/// dearmoring it if needed, loads every signature packet, and reports the signers' key IDs
		/// through OnSigned. It then hashes the source data once into the pools the signatures
		/// need, verifies each signature, and reports the results through OnSignatures. Count
		/// arguments of 0 mean the rest of the stream, or an undefined length when UndefInputLength
		/// is set.
		/// </summary>
		public void VerifyDetached(Stream ASourceStream, Stream ASignatureStream,
			long SourceStreamCount = 0, long SignatureStreamCount = 0)
		{
			TElPGPSignatureEntity SigEntity = null;
			MemoryStream MS;
			byte[] buf = null;
			TSBPGPSignatureValidity SignatureValidity;
			int Context;
			byte[][] KeyIDA;
			TElPGPSignature[] Signatures;
			TSBPGPSignatureValidity[] SignatureValidities;
			Boolean TextSigs, DocSigs;
			var KeyID = new byte[8];
			uint Count;
			byte[] buf1 = null;

			CheckLicenseKey();
			if (SwSLicenseKeySet() && !SwSPackageIncluded(2))
			{
				throw new EElLicenseError(
					"Your SecureBlackbox license key doesn't enable the requested functionality. Please check if you have a license for the components that you are trying to use.");
			}
			if (GetTimeLen() != 1)
				TickCounter();

			if (SourceStreamCount == 0)
			{
				if (FUndefInputLength)
					SourceStreamCount = -1;
				else
					SourceStreamCount = StreamSize(ASourceStream) - StreamPosition(ASourceStream);
			}
			if (SignatureStreamCount == 0)
			{
				if (FUndefInputLength)
					SignatureStreamCount = -1;
				else
					SignatureStreamCount = StreamSize(ASignatureStream) - StreamPosition(ASignatureStream);
			}

			FEncryptionAlgorithm = -1;
			FCompressionAlgorithm = 0;
			FProtection = TSBPGPProtectionType.ptNone;

			ClearSignatures();

			// The signature data is taken from a single Read into a buffer as large as the
			// remaining signature stream, or 65536 bytes when the length is undefined. Example: a
			// 310-byte signature file gives a 310-byte buffer.
			MS = new MemoryStream();
			int length;
			if (SignatureStreamCount < 0)
				length = 65536;
			else
				length = (int)SignatureStreamCount;
			SetLength(ref buf, length);
			length = ASignatureStream.Read(buf, 0, buf != null ? buf.Length : 0);
			MS.Write(buf, 0, length);

			// If the input signature stream has not been dearmored, do it
			KeyIDA = new byte[0][];
			// A binary OpenPGP packet header always has its top bit set, so a first byte without
			// 0x80 is treated as ASCII armor. The decoded result in MSout then replaces MS. An
			// empty signature stream skips this step and yields no signatures.
			if ((buf != null ? buf.Length : 0) > 0 && ((buf[0] & 0x80) == 0))
			{
				MemoryStream MSout = new MemoryStream();
				MS.Position = 0;
				try
				{
					Dearmor(MS, MSout, (int)SignatureStreamCount);
				}
				catch (System.Exception)
				{
					object tmp = MSout;
					FreeAndNil(ref tmp);
					MSout = (MemoryStream)tmp;
					throw;
				}
				finally
				{
					object tmp = MS;
					FreeAndNil(ref tmp);
					MS = (MemoryStream)tmp;
					ReleaseArray(ref buf);
				}
				MS = MSout;
			}

			MS.Position = 0;
			SigEntity = new TElPGPSignatureEntity();
			try
			{
				// Packets are read back to back until MS is exhausted, reusing one entity object.
				// Each TElPGPSignature is built from that object right after it loads, and its key
				// ID is appended to KeyIDA.
				while (MS.Position < MS.Length)
				{
					SigEntity.LoadFromStream(MS);
					FSignatures.Add(new TElPGPSignature(SigEntity));
					SetLength(ref KeyIDA, (KeyIDA != null ? KeyIDA.Length : 0) + 1);
					KeyIDA[(KeyIDA != null ? KeyIDA.Length : 0) - 1] = SigEntity.KeyID;
				}
			}
			finally
			{
				object tmp = MS;
				FreeAndNil(ref tmp);
				MS = (MemoryStream)tmp;

				tmp = SigEntity;
				FreeAndNil(ref tmp);
				SigEntity = (TElPGPSignatureEntity)tmp;
			}
			// Fires before hashing, so a VerifyingKeys keyring set from OnSigned is used for
			// verification.
			if (FOnSigned != null)
				FOnSigned(this, KeyIDA, TSBPGPSignatureType.stDetached);

			FHashingPool.Clear();
			FTextHashingPool.Clear();
			FBuggyTextHashingPool.Clear();

			// In the chain, ProcessingUnitHashAlgorithm sets these flags; detached verification
			// sets them up front instead. The two text pools again differ only in CompMode.
			FHashingPool.DataIsText = false;
			FTextHashingPool.DataIsText = true;
			FTextHashingPool.CompMode = false;
			FBuggyTextHashingPool.DataIsText = true;
			FBuggyTextHashingPool.CompMode = true;

			// DocSigs and TextSigs let the read loop skip pools that no signature needs.
			TextSigs = false;
			DocSigs = false;

			int tmpStop5 = FSignatures.Count - 1;
			for (Context = 0; Context <= tmpStop5; Context++)
			{
				if (!(FSignatures[Context] as TElPGPSignature).IsTextSignature)
				{
					FHashingPool.Add((FSignatures[Context] as TElPGPSignature).HashAlgorithm, true);
					DocSigs = true;
				}
				else
				{
					FTextHashingPool.Add((FSignatures[Context] as TElPGPSignature).HashAlgorithm, true);
					FBuggyTextHashingPool.Add((FSignatures[Context] as TElPGPSignature).HashAlgorithm, true);
					TextSigs = true;
				}
			}

			SetLength(ref buf1, 65536);
			try
			{
				// Source data is hashed in 64 KiB blocks until a zero-byte read, or until the
				// known count is used up. Example: 150000 bytes are read as 65536, 65536 and
				// 18928, after which SourceStreamCount is 0 and the loop stops.
				for (; ; )
				{
					if (FUndefInputLength)
						Count = (uint)ASourceStream.Read(buf1, 0, 65536);
					else
						Count = (uint)ASourceStream.Read(buf1, 0, (int)Min64(65536, SourceStreamCount));
					if (Count == 0)
						break;

					if (DocSigs)
						FHashingPool.Update(buf1, 0, (int)Count);
					if (TextSigs)
					{
						FTextHashingPool.Update(buf1, 0, (int)Count);
						FBuggyTextHashingPool.Update(buf1, 0, (int)Count);
					}
					if (FUndefInputLength)
					{
						if (Count == 0)
							break;
					}
					else
					{
						SourceStreamCount -= Count;
						if (SourceStreamCount <= 0)
							break;
					}
				}
			}
			finally
			{
				ReleaseArray(ref buf1);
			}

			if (DocSigs)
				FHashingPool.NFinalize();
			if (TextSigs)
			{
				FTextHashingPool.NFinalize();
				FBuggyTextHashingPool.NFinalize();
			}

			Signatures = new TElPGPSignature[FSignatures.Count];
			SignatureValidities = new TSBPGPSignatureValidity[FSignatures.Count];
			int tmpStop6 = FSignatures.Count - 1;
			for (Context = 0; Context <= tmpStop6; Context++)
			{
				// For a text signature, the CompMode pool is tried only when the first check
				// returns svCorrupted. An svNoKey or svValid result stands as it is.
				if ((FSignatures[Context] as TElPGPSignature).IsTextSignature)
				{
					length = FTextHashingPool.GetContextByAlgorithm((FSignatures[Context] as TElPGPSignature).HashAlgorithm);
					if (length < 0)
						SignatureValidity = TSBPGPSignatureValidity.svUnknownAlgorithm;
					else
					{
						SignatureValidity = VerifySignature(FSignatures[Context] as TElPGPSignature, FTextHashingPool[length]);
						if (SignatureValidity == TSBPGPSignatureValidity.svCorrupted)
						{
							length = FBuggyTextHashingPool.GetContextByAlgorithm((FSignatures[Context] as TElPGPSignature).HashAlgorithm);
							if (length >= 0)
								SignatureValidity = VerifySignature(FSignatures[Context] as TElPGPSignature,
									FBuggyTextHashingPool[length]);
						}
					}
					Signatures[Context] = FSignatures[Context] as TElPGPSignature;
					SignatureValidities[Context] = SignatureValidity;
				}
				else
				{
					length = FHashingPool.GetContextByAlgorithm((FSignatures[Context] as TElPGPSignature).HashAlgorithm);
					if (length < 0)
						SignatureValidity = TSBPGPSignatureValidity.svUnknownAlgorithm;
					else
						SignatureValidity = VerifySignature(FSignatures[Context] as TElPGPSignature, FHashingPool[length]);
					Signatures[Context] = FSignatures[Context] as TElPGPSignature;
					SignatureValidities[Context] = SignatureValidity;
				}
			}
			if (FOnSignatures != null)
				FOnSignatures(this, Signatures, SignatureValidities);

			object TempArray = Signatures;
			SetLength(ref TempArray, 0);
			Signatures = (TElPGPSignature[])TempArray;
			TempArray = SignatureValidities;
			SetLength(ref TempArray, 0);
			SignatureValidities = (TSBPGPSignatureValidity[])TempArray;
		}

		/// <summary>
		/// EncryptionAlgorithm, CompressionAlgorithm and Protection describe the latest run. Each
		/// run resets them to -1, 0 and ptNone, and they keep those values when no decrypting or
		/// decompressing stream reports one.
		/// </summary>
		public int EncryptionAlgorithm
		{
			get { return FEncryptionAlgorithm; }
		}

		public int CompressionAlgorithm
		{
			get { return FCompressionAlgorithm; }
		}

		public TSBPGPProtectionType Protection
		{
			get { return FProtection; }
		}

		/// <summary>
		/// Set only when the chain finishes, from unit 0's skipped and processed lengths. A
		/// cancelled run leaves the previous value in place.
		/// </summary>
		public long ProcessedLength
		{
			get { return FProcessedLength; }
		}

		public Stream OutputStream
		{
			get { return FOutputStream; }
			set { FOutputStream = value; }
		}

		/// <summary>
		/// Setting this also updates decrypting streams already in the chain.
		/// </summary>
		public TElPGPKeyring DecryptingKeys
		{
			get { return FDecryptingKeys; }
			set { SetDecryptingKeys(value); }
		}

		public TElPGPKeyring VerifyingKeys
		{
			get { return FVerifyingKeys; }
			set { SetVerifyingKeys(value); }
		}

		/// <summary>
		/// Applies to file input only. A non-empty name receives the whole payload through
		/// FileMode.Create and suppresses the tar split.
		/// </summary>
		public string OutputFile
		{
			get { return FOutputFile; }
			set { FOutputFile = value; }
		}

		/// <summary>
		/// A non-empty value is handed to the decrypting stream instead of raising OnPassphrase.
		/// </summary>
		public string Passphrase
		{
			get { return FPassphrase; }
			set { FPassphrase = value; }
		}

		public string KeyPassphrase
		{
			get { return FKeyPassphrase; }
			set { FKeyPassphrase = value; }
		}

		public TSBPGPMemoryConsumptionStrategy MemoryConsumptionStrategy
		{
			get { return FMemoryConsumptionStrategy; }
			set { FMemoryConsumptionStrategy = value; }
		}

		/// <summary>
		/// A null value makes the reader fall back to its built-in disk adapter. An adapter
		/// assigned here is freed in Destroy.
		/// </summary>
		public TElCustomFileSystemAdapter FileSystemAdapter
		{
			get { return FFileSystemAdapter; }
			set { SetFileSystemAdapter(value); }
		}

		public bool IgnoreDataPacketLengths
		{
			get { return FIgnoreDataPacketLengths; }
			set { FIgnoreDataPacketLengths = value; }
		}

		/// <summary>
		/// Read when a run sets up its byte counts and again on each read and progress step. When
		/// true, Count arguments of 0 mean reading until a zero-byte read.
		/// </summary>
		public bool UndefInputLength
		{
			get { return FUndefInputLength; }
			set { FUndefInputLength = value; }
		}
	}
}
