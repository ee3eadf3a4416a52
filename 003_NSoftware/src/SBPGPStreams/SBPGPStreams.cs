/*
 * Produces two kinds of PGP output stream on top of TElPGPStream. The signing stream writes a
 * cleartext header and then copies the input text line by line. On the way it strips trailing
 * blanks, ends lines with CRLF, escapes lines that start with a dash, and feeds the text to a
 * hashing pool. At finalization it signs a clone of each hash context with the extracted secret
 * keys and sends the serialized signatures through an armoring stream. The enveloping stream wraps
 * the input in a literal data packet, placing either full signature packets before it, or one-pass
 * packets before and full signatures after. Both classes share FBuffer between their processing
 * methods and their entity callbacks.
 */
using System;
using System.IO;
using SBConstants;
using SBUtils;
using SBPGPConstants;
using SBPGPKeys;
using SBPGPExceptions;
using SBPGPDefinitions;
using SBPGPUtils;
using SBArmoredData;
using SBHashFunction;
using SBStringList;
using SBMD;
using SBRandom;
using SBPGPDateTime;
using SBStreams;
using SBSymmetricCrypto;
using SBLists;
using SBX509;
using SBBaseClasses;
using SBPGPEntities;
using SBPGPMD;
using SBPGPCommon;
using SBInverseStreams;
using SBTypes;
using static SBUtils.__Global;
using static SBConstants.__Global;
using static SBPGPUtils.__Global;
using static SBPGPStreams.__Global;

namespace SBPGPStreams
{
	public class TElPGPSigningStream : TElPGPStream
	{
		/// <summary>
		/// Set only by OnArmoringStreamFinish; NFinalize keeps pumping the armoring stream until it
		/// becomes true.
		/// </summary>
		private bool FArmoringFinished;
		/// <summary>
		/// True when the next byte of output starts a new line, so a leading '-' must be escaped;
		/// false after a partial trailing line was emitted, so its continuation in the next block
		/// is not escaped.
		/// </summary>
		private bool FLineBeginning;
		/// <summary>
		/// Requested PGP hash id; 0 makes CreateHashContexts and CalculateSignatures fall back to 1
		/// with old packets, else 2.
		/// </summary>
		protected internal int FHashAlgorithm;
		protected internal TElPGPKeyring FKeyring;
		protected internal TElPGPArmoringStream FArmoringStream;
		/// <summary>
		/// Owned copies of the keys chosen by ExtractSigningKeys; DestroySigningKeys frees them.
		/// </summary>
		protected internal ArrayList FSigningKeys;
		protected internal TElPGPHashingPool FHashingPool;
		protected internal TSBPGPKeyPassphraseEvent FOnKeyPassphrase;

		/// <summary>
		/// Feeds serialized signatures from the front of FBuffer to the armoring stream. With 100
		/// bytes buffered and MaxSize 64, the first call passes 64 bytes and Last=false, and the
		/// second passes 36 bytes and Last=true.
		/// </summary>
		private void OnArmoringStreamRead(Object Sender, Object UserData, ref byte[] Buffer, int MaxSize, ref int Written, ref bool Last)
		{
			Written = (int)Min(MaxSize, Length(FBuffer));
			SBMove(FBuffer, 0, Buffer, 0, Written);
			SBMove(FBuffer, Written, FBuffer, 0, Length(FBuffer) - Written);
			SetLength(ref FBuffer, Length(FBuffer) - Written);
			Last = Length(FBuffer) == 0;
		}

		private void OnArmoringStreamWrite(Object Sender, Object UserData, byte[] Buffer, int Index, int Size)
		{
			WriteToOutput(Buffer, Index, Size);
		}

		private void OnArmoringStreamFinish(Object Sender)
		{
			FArmoringFinished = true;
		}

		/// <summary>
		/// Must run before any block is processed: it fails without a keyring or usable secret
		/// keys, then builds hash contexts and writes the header.
		/// </summary>
		protected internal override void Initialize()
		{
			int i;
			FHashingPool.Clear();
			if (FKeyring == null)
			{
				throw new EElPGPSigningStreamException("Keyring property is not assigned");
			}
			this.ExtractSigningKeys();
			if (FSigningKeys.Count == 0)
			{
				throw new EElPGPSigningStreamException("No secret keys");
			}
			byte[] buff = null;
			string hname;
			hname = null;
			try
			{
				SetLength(ref FBuffer, 0);
				buff = BytesOfString(HEADER);
				this.CreateHashContexts();
				// The hash line is left out only when there is exactly one context, old packets
				// are in use, and that context's PGP id is 1; otherwise the names of all contexts
				// are listed, separated by ", ".
				if (!((FHashingPool.Count == 1) && FUseOldPackets && (TranslateMDAlgorithmToPGP(FHashingPool[0].Algorithm) == 1)))
				{
					byte[] temp = buff;
					buff = SBConcatArrays(temp, HASHLINE);
					ReleaseArray(ref temp);
					byte[] sep, hashNm;
					sep = BytesOfString(", ");
					hashNm = BytesOfString(hname);
					for (i = 0; i <= FHashingPool.Count - 1; i++)
					{
						hname = HashAlg2Str(TranslateMDAlgorithmToPGP(FHashingPool[i].Algorithm));
						hashNm = BytesOfString(hname);
						if (i > 0)
						{
							temp = buff;
							buff = SBConcatArrays(temp, sep);
							ReleaseArray(ref temp);
						}
						temp = buff;
						buff = SBConcatArrays(temp, hashNm);
						ReleaseArray(ref temp);
					}
					ReleaseArray(ref sep);
					ReleaseArray(ref hashNm);
					temp = buff;
					// The blank line after the header block separates it from the signed text.
					buff = SBConcatArrays(temp, CRLFCRLFByteArray);
					ReleaseArray(ref temp);
				}
				this.WriteToOutput(buff, 0, Length(buff));
				FLineBeginning = true;
			}
			finally
			{
				ReleaseString(ref hname);
				ReleaseArray(ref buff);
			}
		}

		/// <summary>
		/// Canonicalizes complete lines into the output and hashes them, and keeps whitespace at
		/// the end of an unterminated tail in FBuffer for the next call. For "-x \r\nyz" the output
		/// is "- -x\r\nyz", the hash sees "-x\r\n" and "yz", and FBuffer ends up empty.
		/// </summary>
		protected internal override void ProcessBlock(byte[] Buffer, int Index, int Size)
		{
			int end;
			int outputSize;
			int buffSize;
			int beg;
			int lineStart;
			int currOutput;
			byte[] buff = null;
			if (Size == 0)
			{
				return;
			}
			try
			{
				this.WriteToInternalBuffer(Buffer, Index, Size);
				buffSize = Length(FBuffer);
				// Initial guess with slack for dash escapes, e.g. 1000 buffered bytes gives
				// 1000+31+16=1047; the per-line checks below grow it when needed.
				outputSize = buffSize + (buffSize >> 5) + 16;
				SetLength(ref buff, outputSize);
				currOutput = 0;
				beg = 0;
				lineStart = 0;
				while (true)
				{
					lineStart = beg;
					while ((beg < buffSize) && (FBuffer[beg] != 10))
					{
						beg++;
					}
					if (beg == buffSize)
					{
						break;
					}
					beg++;
					// end points just before the '\n'; CRs and then spaces, tabs and CRs are
					// trimmed, so an empty or all-blank line leaves end = lineStart-1 and emits
					// only CRLF.
					end = beg - 2;
					while ((end >= lineStart) && (FBuffer[end] == 13))
					{
						end--;
					}
					while ((end >= lineStart) && ((FBuffer[end] == 32) || (FBuffer[end] == 9) || (FBuffer[end] == 13)))
					{
						end--;
					}
					// Room for up to two escape bytes, the trimmed content and the CRLF.
					if (outputSize - currOutput < 5 + end - lineStart)
					{
						outputSize += 5 + end - lineStart;
						SetLength(ref buff, outputSize);
					}
					if (end >= lineStart)
					{
						if (FLineBeginning && (FBuffer[lineStart] == 45))
						{
							buff[currOutput] = 45;
							buff[currOutput + 1] = 32;
							currOutput += 2;
						}
						SBMove(FBuffer, lineStart, buff, currOutput, end - lineStart + 1);
					}
					buff[currOutput + end - lineStart + 1] = 13;
					buff[currOutput + end - lineStart + 2] = 10;
					// currOutput has already moved past any "- " escape, so the hash covers the
					// line content and CRLF but not the escape.
					FHashingPool.Update(buff, currOutput, end - lineStart + 3);
					currOutput += end - lineStart + 3;
					FLineBeginning = true;
				}
				// No newline remains: the partial tail is trimmed the same way, and the trimmed
				// whitespace stays buffered in case more text follows on this line.
				end = buffSize - 1;
				while ((end >= lineStart) && ((FBuffer[end] == 32) || (FBuffer[end] == 9) || (FBuffer[end] == 13)))
				{
					end--;
				}
				if (outputSize - currOutput < 3 + end - lineStart)
				{
					outputSize += 3 + end - lineStart;
					SetLength(ref buff, outputSize);
				}
				if (end >= lineStart)
				{
					if (FLineBeginning && (FBuffer[lineStart] == 45))
					{
						buff[currOutput] = 45;
						buff[currOutput + 1] = 32;
						currOutput += 2;
					}
					SBMove(FBuffer, lineStart, buff, currOutput, end - lineStart + 1);
					FHashingPool.Update(buff, currOutput, end - lineStart + 1);
					FLineBeginning = false;
					currOutput += end - lineStart + 1;
				}
				// Shift the untrimmed trailing whitespace to the front of FBuffer for the next
				// block.
				if (buffSize - end - 1 > 0)
				{
					SBMove(FBuffer, end + 1, FBuffer, 0, buffSize - end - 1);
				}
				SetLength(ref FBuffer, buffSize - end - 1);
				this.WriteToOutput(buff, 0, currOutput);
			}
			finally
			{
				ReleaseArray(ref buff);
			}
		}

		/// <summary>
		/// Ends the text with CRLF, puts the serialized signatures in FBuffer, and drives the
		/// armoring stream synchronously through the three callbacks until it reports finish.
		/// </summary>
		protected internal override void NFinalize()
		{
			this.WriteToOutput(CRLFByteArray, 0, ConstLength(CRLFByteArray));
			SetLength(ref FBuffer, 0);
			this.CalculateSignatures();
			FArmoringStream.Boundary = "PGP SIGNATURE";
			FArmoringStream.FOnRead = OnArmoringStreamRead;
			FArmoringStream.FOnWrite = OnArmoringStreamWrite;
			FArmoringStream.FOnFinish = OnArmoringStreamFinish;
			FArmoringFinished = false;
			FArmoringStream.Process(null, null);
			while (!FArmoringFinished)
			{
				FArmoringStream.DataAvailable();
			}
			FHashingPool.Clear();
		}

		protected internal void DestroySigningKeys()
		{
			int i;

			for (i = 0; i <= FSigningKeys.Count - 1; i++)
			{
				(FSigningKeys[i] as TElPGPCustomSecretKey).Free();
			}
			FSigningKeys.Clear();
		}

		/// <summary>
		/// Keyring keys are copied via AssignTo, so later changes to the keyring do not affect the
		/// list, and the copies must be freed here.
		/// </summary>
		protected internal void ExtractSigningKeys()
		{
			int i;
			TElPGPCustomSecretKey key, res;
			if (FKeyring == null)
			{
				return;
			}
			this.DestroySigningKeys();
			for (i = 0; i <= FKeyring.SecretCount - 1; i++)
			{
				// FindSigningKey returns null when neither the key nor any subkey can sign, and
				// such keyring entries are skipped.
				key = FindSigningKey(FKeyring.get_SecretKeys(i));
				if (key != null)
				{
					if (key is TElPGPSecretKey)
					{
						res = new TElPGPSecretKey();
					}
					else if (key is TElPGPSecretSubkey)
					{
						res = new TElPGPSecretSubkey();
					}
					else
					{
						throw new EElPGPInternalException("Internal exception {0}");
					}
					key.AssignTo(res);
					FSigningKeys.Add(res);
				}
			}
		}

		/// <summary>
		/// Adds one context per signing key using the same choice as CalculateSignatures, so
		/// GetContextByAlgorithm can later find a context for every signature.
		/// </summary>
		protected internal void CreateHashContexts()
		{
			int i;
			TElPGPCustomSecretKey key;
			FHashingPool.Clear();
			int hashAlg = FHashAlgorithm;

			if (hashAlg == 0)
			{
				if (FUseOldPackets)
				{
					hashAlg = 1;
				}
				else
				{
					hashAlg = 2;
				}
			}
			for (i = 0; i <= FSigningKeys.Count - 1; i++)
			{
				key = FSigningKeys[i] as TElPGPCustomSecretKey;
				// For keys with algorithm id 17 or 19, the key's own hash algorithm replaces the
				// chosen one when its digest is longer.
				if ((key.PublicKeyAlgorithm == 17) || (key.PublicKeyAlgorithm == 19))
				{
					if (GetDigestSizeBits(TranslateMDAlgorithmFromPGP(hashAlg)) < GetDigestSizeBits(TranslateMDAlgorithmFromPGP(key.KeyHashAlgorithm)))
					{
						FHashingPool.Add(key.KeyHashAlgorithm, true);
					}
					else
					{
						FHashingPool.Add(hashAlg, true);
					}
				}
				else
				{
					FHashingPool.Add(hashAlg, true);
				}
			}

			FHashingPool.Reset();
		}

		/// <summary>
		/// Builds one version 3 signature per key whose passphrase gzw can supply, and skips the
		/// other keys silently. The serialized packets are left in FBuffer for the armoring stage.
		/// </summary>
		protected internal void CalculateSignatures()
		{
			int i;
			int contextIndex;
			TElPGPCustomSecretKey key;
			TElPGPSignature signature;
			MemoryStream memStream;
			TElHashFunction hashFunction;
			object tmpSignature;
			object tmpStream;

			memStream = new MemoryStream();
			SetLength(ref FBuffer, 0);
			try
			{
				int hashAlg = FHashAlgorithm;

				if (hashAlg == 0)
				{
					if (FUseOldPackets)
					{
						hashAlg = 1;
					}
					else
					{
						hashAlg = 2;
					}
				}
				for (i = 0; i <= FSigningKeys.Count - 1; i++)
				{
					key = FSigningKeys[i] as TElPGPCustomSecretKey;
					if (gzw(key))
					{
						signature = new TElPGPSignature();
						signature.UseOldPackets = FUseOldPackets;
						signature.Version = 3;
						if ((key.PublicKeyAlgorithm == 17) || (key.PublicKeyAlgorithm == 19))
						{
							if (GetDigestSizeBits(TranslateMDAlgorithmFromPGP(hashAlg)) < GetDigestSizeBits(TranslateMDAlgorithmFromPGP(key.KeyHashAlgorithm)))
							{
								signature.HashAlgorithm = key.KeyHashAlgorithm;
							}
							else
							{
								signature.HashAlgorithm = hashAlg;
							}
						}
						else
						{
							signature.HashAlgorithm = hashAlg;
						}
						contextIndex = FHashingPool.GetContextByAlgorithm(signature.HashAlgorithm);
						if (contextIndex < 0)
						{
							tmpSignature = signature;
							SBUtils.__Global.FreeAndNil(ref tmpSignature);
							signature = (TElPGPSignature)tmpSignature;
							throw new EElPGPNotImplementedException("Internal exception {0}");
						}
						// Signing works on a clone, so several keys that share one algorithm all
						// sign from the same hashed state.
						hashFunction = FHashingPool[contextIndex].Clone();
						signature.CreationTime = UTCTime();
						try
						{
							try
							{
								key.Sign(hashFunction, signature, 1);
								signature.SaveToStream(memStream);
							}
							finally
							{
								tmpSignature = signature;
								SBUtils.__Global.FreeAndNil(ref tmpSignature);
								signature = (TElPGPSignature)tmpSignature;
							}
						}
						catch (Exception e)
						{
							// A signing failure is re-raised only when the default handler asks
							// for it; otherwise that key's signature is dropped and the loop goes
							// on.
							if (SBBaseClasses.__Global.DefaultExceptionHandler(e, ""))
							{
								throw;
							}
						}
					}
				}
				SetLength(ref FBuffer, (int)memStream.Length);
				memStream.Position = 0;
				memStream.Read(FBuffer, 0, Length(FBuffer));
			}
			finally
			{
				tmpStream = memStream;
				SBUtils.__Global.FreeAndNil(ref tmpStream);
				memStream = (MemoryStream)tmpStream;
			}
		}

		protected internal SBStringList.TElStringList GetHeaders()
		{
			SBStringList.TElStringList result;
			result = FArmoringStream.Headers;
			
			return result;
		}

		/// <summary>
		/// The default of 2 means the 0 fallback applies only when a caller sets HashAlgorithm to
		/// 0.
		/// </summary>
		public TElPGPSigningStream() : base()
		{
			FHashAlgorithm = 2;
			FHashingPool = new TElPGPHashingPool();
			FArmoringStream = new TElPGPArmoringStream();
			FSigningKeys = new ArrayList();
		}

		/// <summary>
		/// The armoring stream and the hashing pool are freed before the keys, and the base class
		/// is destroyed last.
		/// </summary>
		public override void Destroy()
		{
			object tmpSigningKeys;
			object hashingPool;
			object tmpArmoringStream;

			hashingPool = FHashingPool;
			SBUtils.__Global.FreeAndNil(ref hashingPool);
			FHashingPool = (TElPGPHashingPool)hashingPool;
			tmpArmoringStream = FArmoringStream;
			SBUtils.__Global.FreeAndNil(ref tmpArmoringStream);
			FArmoringStream = (TElPGPArmoringStream)tmpArmoringStream;
			this.DestroySigningKeys();
			tmpSigningKeys = FSigningKeys;
			SBUtils.__Global.FreeAndNil(ref tmpSigningKeys);
			FSigningKeys = (ArrayList)tmpSigningKeys;
			base.Destroy();
		}

		/// <summary>
		/// Reads up to 64 KiB per call; on the last chunk it finalizes and raises OnFinish after
		/// that chunk is processed.
		/// </summary>
		public override void DataAvailable()
		{
			int read;
			bool lastChunk;
			byte[] buff = null;
			lastChunk = false;
			try
			{
				SetLength(ref buff, 65536);
				read = this.ReadFromInput(ref buff, 65536, ref lastChunk);
				FLastChunk = false;
				ProcessBlock(buff, 0, read);
				if (lastChunk)
				{
					NFinalize();
					if (FOnFinish != null)
					{
						FOnFinish(this);
					}
				}
			}
			finally
			{
				ReleaseArray(ref buff);
			}
		}

		public int HashAlgorithm
		{
			get
			{
				return FHashAlgorithm;
			}
			set
			{
				FHashAlgorithm = value;
			}
		}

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

		public SBStringList.TElStringList Headers
		{
			get
			{
				SBStringList.TElStringList result;
				result = this.GetHeaders();
				
				return result;
			}
		}

		#region Event Interop
		public event TSBPGPKeyPassphraseEvent OnKeyPassphrase { add { FOnKeyPassphrase =
			(TSBPGPKeyPassphraseEvent) Delegate.Combine(FOnKeyPassphrase, value); } remove { FOnKeyPassphrase =
			(TSBPGPKeyPassphraseEvent)Delegate.Remove(FOnKeyPassphrase, value); } }
		#endregion

		/// <summary>
		/// Class reference used for factory-style creation; GetMetaClass returns the shared
		/// Instance.
		/// </summary>
		public new class MetaClass : TElPGPStream.MetaClass
		{
			public new static readonly TElPGPSigningStream.MetaClass Instance = new TElPGPSigningStream.MetaClass();
			
			protected MetaClass() : base()
			{
			}
			
			public override Type ActualType()
			{
				return typeof(TElPGPSigningStream);
			}
			
			public new object @new()
			{
				return new TElPGPSigningStream();
			}
		}

		public override TElPGPStream.MetaClass GetMetaClass()
		{
			return TElPGPSigningStream.MetaClass.Instance;
		}

		/// <summary>
		/// Prefers the primary key when it can sign and is enabled; otherwise it takes the first
		/// enabled signing subkey, or returns null.
		/// </summary>
		private static TElPGPCustomSecretKey FindSigningKey(TElPGPSecretKey Key)
		{
			int i;
			TElPGPCustomSecretKey result;
				
			if (IsPublicKeySigningAlgorithm(Key.PublicKeyAlgorithm) && Key.Enabled)
			{
				result = Key;
			}
			else
			{
				result = null;
				for (i = 0; i <= Key.SubkeyCount - 1; i++)
				{
					if (IsPublicKeySigningAlgorithm(Key[i].PublicKeyAlgorithm) && Key[i].Enabled)
					{
						result = Key[i];
						break;
					}
				}
			}

			return result;
		}

		/// <summary>
		/// Returns true if the key's passphrase already validates. Otherwise it asks
		/// OnKeyPassphrase repeatedly until the handler sets its flag to stop or the passphrase
		/// validates, and clears a passphrase that never validated. Without a handler it returns
		/// false.
		/// </summary>
		public bool gzw(TElPGPCustomSecretKey Key)
		{
			bool res;
			string passphrase = null;
			bool result;
			if (Key.PassphraseValid())
			{
				result = true;
			}
			else if (FOnKeyPassphrase != null)
			{
				do
				{
					res = false;
					FOnKeyPassphrase(this, Key, ref passphrase, ref res);
					Key.Passphrase = passphrase;
				}
				while (!(res || (Key.PassphraseValid())));
				result = Key.PassphraseValid();
				if (!result)
				{
					Key.Passphrase = "";
				}
			}
			else
			{
				result = false;
			}

			return result;
		}
	}

	/// <summary>
	/// FState is 0 before the literal packet starts, 1 while data is being copied, and 255 after
	/// the literal finished, which prevents a second finish.
	/// </summary>
	public class TElPGPEnvelopingStream : TElPGPStream
	{
		protected internal string FFilename;
		protected internal DateTime FTimestamp;
		protected internal TElPGPLiteral FLiteral;
		protected internal ArrayList FSignatures;
		protected internal bool FUseOnePassSignatures;
		protected internal bool FTextMode;

		/// <summary>
		/// Replaces any previous literal entity, writes the leading signature packets straight
		/// away, and leaves the literal to be started by the next DataAvailable.
		/// </summary>
		protected internal override void Initialize()
		{
			object tmpLiteral;

			tmpLiteral = FLiteral;
			SBUtils.__Global.FreeAndNil(ref tmpLiteral);
			FLiteral = (TElPGPLiteral)tmpLiteral;
			FLiteral = new TElPGPLiteral();
			FLiteral.OldPacket = FUseOldPackets;
			FLiteral.OnRead += OnEntityRead;
			FLiteral.OnWrite += OnEntityWrite;
			FLiteral.OnFinish += OnEntityFinish;
			FLiteral.OnTemporaryStream += OnEntityTempStream;
			if (Length(FFilename) == 0)
			{
				// An empty filename is replaced here, so the Filename property reads "_CONSOLE"
				// after initialization.
				FFilename = "_CONSOLE";
			}
			FLiteral.Filename = FFilename;
			FLiteral.Timestamp = FTimestamp;
			FLiteral.TextMode = FTextMode;
			FLiteral.AsyncMode = true;
			FLiteral.OldPacket = this.UseOldPackets;
			FLiteral.WriteFixedLength = this.UseOldPackets;
			FState = 0;
			if (FUseOnePassSignatures)
			{
				this.FlushOnePassSignaturePackets();
			}
			else
			{
				this.FlushSignaturePackets();
			}
		}

		/// <summary>
		/// Drains FBuffer fully: each FLiteral.DataAvailable call pulls data through OnEntityRead,
		/// and the loop ends when the buffer is empty.
		/// </summary>
		protected internal override void ProcessBlock(byte[] Buffer, int Index, int Size)
		{
			this.WriteToInternalBuffer(Buffer, Index, Size);
			while (Length(FBuffer) > 0)
			{
				FLiteral.DataAvailable();
			}
		}

		/// <summary>
		/// In one-pass mode the full signature packets come after the literal data; otherwise they
		/// were already written in Initialize.
		/// </summary>
		protected internal override void NFinalize()
		{
			object tmpLiteral;

			tmpLiteral = FLiteral;
			SBUtils.__Global.FreeAndNil(ref tmpLiteral);
			FLiteral = (TElPGPLiteral)tmpLiteral;
			if (FUseOnePassSignatures)
			{
				this.FlushSignaturePackets();
			}
		}

		/// <summary>
		/// Unlike the signing stream's reader, this resizes Buffer to exactly Written bytes. Last
		/// is reported only when FBuffer is empty and the input's final chunk has been seen.
		/// </summary>
		protected internal void OnEntityRead(Object Sender, Object UserData, ref byte[] Buffer, int MaxSize, ref int Written, ref bool Last)
		{
			Written = (int)Min(Length(FBuffer), MaxSize);
			SetLength(ref Buffer, Written);
			SBMove(FBuffer, 0, Buffer, 0, Written);
			SBMove(FBuffer, Written, FBuffer, 0, Length(FBuffer) - Written);
			SetLength(ref FBuffer, Length(FBuffer) - Written);
			if (Length(FBuffer) == 0)
			{
				Last = FLastChunk;
			}
			else
			{
				Last = false;
			}
		}

		protected internal void OnEntityWrite(Object Sender, Object UserData, byte[] Buffer, int Index, int Size)
		{
			WriteToOutput(Buffer, Index, Size);
		}

		/// <summary>
		/// Called by the literal entity or directly by DataAvailable; it marks the state 255,
		/// finalizes, and passes control to any chained stream.
		/// </summary>
		protected internal void OnEntityFinish(Object Sender)
		{
			FState = 255;
			this.NFinalize();
			if (FOnFinish != null)
			{
				FOnFinish(this);
			}
			if (FPassTo != null)
			{
				FPassTo.DataAvailable();
			}
		}

		protected internal void FlushSignaturePackets()
		{
			int i;
			MemoryStream memStream;
			object tmpStream;
			byte[] buff = null;
			memStream = new MemoryStream();
			try
			{
				for (i = 0; i <= FSignatures.Count - 1; i++)
				{
					(FSignatures[i] as TElPGPSignature).SaveToStream(memStream);
				}
				SetLength(ref buff, (int)memStream.Length);
				memStream.Position = 0;
				memStream.Read(buff, 0, Length(buff));
				WriteToOutput(buff, 0, Length(buff));
			}
			finally
			{
				tmpStream = memStream;
				SBUtils.__Global.FreeAndNil(ref tmpStream);
				memStream = (MemoryStream)tmpStream;
				ReleaseArray(ref buff);
			}
		}

		/// <summary>
		/// Writes the one-pass packets from the last signature down to index 0, and only index 0
		/// passes false as the second argument. With three signatures, indices 2 and 1 pass true.
		/// </summary>
		protected internal void FlushOnePassSignaturePackets()
		{
			int i;
			bool isLastPacket;
			MemoryStream memStream;
			object tmpStream;
			byte[] buff = null;
			memStream = new MemoryStream();
			try
			{
				for (i = FSignatures.Count - 1; i >= 0; i--)
				{
					isLastPacket = (i == 0);
					(FSignatures[i] as TElPGPSignature).SaveOnePassToStream(memStream, !isLastPacket);
				}
				SetLength(ref buff, (int)memStream.Length);
				memStream.Position = 0;
				memStream.Read(buff, 0, Length(buff));
				WriteToOutput(buff, 0, Length(buff));
			}
			finally
			{
				tmpStream = memStream;
				SBUtils.__Global.FreeAndNil(ref tmpStream);
				memStream = (MemoryStream)tmpStream;
				ReleaseArray(ref buff);
			}
		}

		protected internal int GetSignatureCount()
		{
			int result;
			result = FSignatures.Count;
			
			return result;
		}

		public TElPGPSignature GetSignatures(int Index)
		{
			if ((Index < 0) || (Index >= FSignatures.Count))
			{
				throw new EElPGPException("Index out of bounds");
			}
			TElPGPSignature result = FSignatures[Index] as TElPGPSignature;
			
			return result;
		}

		/// <summary>
		/// No literal exists until Initialize creates one.
		/// </summary>
		public TElPGPEnvelopingStream() : base()
		{
			FLiteral = null;
			FSignatures = new ArrayList();
			FUseOnePassSignatures = false;
			FTextMode = false;
		}

		public override void Destroy()
		{
			object tmpLiteral;
			object tmpSignatures;

			tmpLiteral = FLiteral;
			SBUtils.__Global.FreeAndNil(ref tmpLiteral);
			FLiteral = (TElPGPLiteral)tmpLiteral;
			this.ClearSignatures();
			tmpSignatures = FSignatures;
			SBUtils.__Global.FreeAndNil(ref tmpSignatures);
			FSignatures = (ArrayList)tmpSignatures;
			ReleaseString(ref FFilename);
			base.Destroy();
		}

		/// <summary>
		/// State 0 only starts the literal save. In state 1, an empty final read pumps the literal
		/// once and forces the finish if the literal did not report it.
		/// </summary>
		public override void DataAvailable()
		{
			int cnt;
			bool lastChunk;
			byte[] buff = null;
			lastChunk = false;
			try
			{
				switch (FState)
				{
					case 0:
						FLiteral.Save(null, null);
						FState = 1;
						break;
					case 1:
						SetLength(ref buff, 65536);
						cnt = this.ReadFromInput(ref buff, 65536, ref lastChunk);
						FLastChunk = lastChunk;
						if (FLastChunk && (cnt == 0))
						{
							FLiteral.DataAvailable();
							if (FState != 255)
							{
								this.OnEntityFinish(FLiteral);
							}
						}
						// With cnt 0 nothing is appended, and the drain loop ends at once when
						// FBuffer is empty.
						ProcessBlock(buff, 0, cnt);
						break;
				}
			}
			finally
			{
				ReleaseArray(ref buff);
			}
		}

		/// <summary>
		/// Stores a copy, so the caller keeps ownership of Signature; the return value is the
		/// copy's index.
		/// </summary>
		public int AddSignature(TElPGPSignature Signature)
		{
			int result;
			TElPGPSignature sign;
			sign = new TElPGPSignature();
			sign.Assign(Signature);
			result = FSignatures.Add(sign);
			sign = null;
			
			return result;
		}

		/// <summary>
		/// Frees the stored copy before removing it, so previously returned references become
		/// invalid.
		/// </summary>
		public void RemoveSignature(int Index)
		{
			if ((Index < 0) || (Index >= FSignatures.Count))
			{
				throw new EElPGPException("Index out of bounds");
			}
			(FSignatures[Index] as TElPGPSignature).Free();
			FSignatures.RemoveAt(Index);
		}

		public void ClearSignatures()
		{
			int i;
			for (i = 0; i <= FSignatures.Count - 1; i++)
			{
				(FSignatures[i] as TElPGPSignature).Free();
			}
			FSignatures.Clear();
		}

		public string Filename
		{
			get
			{
				return FFilename;
			}
			set
			{
				FFilename = value;
			}
		}

		public DateTime Timestamp
		{
			get
			{
				return FTimestamp;
			}
			set
			{
				FTimestamp = value;
			}
		}

		public bool TextMode
		{
			get
			{
				return FTextMode;
			}
			set
			{
				FTextMode = value;
			}
		}

		[System.Runtime.CompilerServices.IndexerName("Signatures")]
		public TElPGPSignature this[int Index]
		{
			get
			{
				TElPGPSignature result;
				result = this.GetSignatures(Index);
				return result;
			}
		}

		public int SignatureCount
		{
			get
			{
				int result;
				result = this.GetSignatureCount();
				return result;
			}
		}

		/// <summary>
		/// Must be set before Initialize; it decides whether signatures precede the literal or
		/// follow it with one-pass headers in front.
		/// </summary>
		public bool UseOnePassSignatures
		{
			get
			{
				return FUseOnePassSignatures;
			}
			set
			{
				FUseOnePassSignatures = value;
			}
		}

		public new class MetaClass : TElPGPStream.MetaClass
		{
			public new static readonly TElPGPEnvelopingStream.MetaClass Instance = new TElPGPEnvelopingStream.MetaClass();
			
			protected MetaClass() : base()
			{
			}
			
			public override Type ActualType()
			{
				return typeof(TElPGPEnvelopingStream);
			}
			
			public new object @new()
			{
				return new TElPGPEnvelopingStream();
			}
		}

		public override TElPGPStream.MetaClass GetMetaClass()
		{
			return TElPGPEnvelopingStream.MetaClass.Instance;
		}
	}
}
