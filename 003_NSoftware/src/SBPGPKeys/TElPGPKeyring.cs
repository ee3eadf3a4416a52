/*
 * Holds OpenPGP public and secret keys in memory, reads them from binary or ASCII-armored key
 * data, and writes them back out, optionally armored. On load, a stream processor emits packets to
 * OnPacket, which starts a new key object at each public or secret key packet and routes the
 * following packets to that key until the next key packet arrives. Armored input first goes
 * through a dearmoring stream, and armored output through an armoring stream; FMiddleSpool is the
 * shared byte buffer between each stream and the processor or key writer. The public index space
 * lists standalone public keys first and then the public halves of the secret keys. Most public
 * members take FSharedResource for reading or writing, and nested calls take it again.
 */
using System;
using System.Diagnostics;

using System.IO;

using SBPGPEntities;
using SBPGPUtils;
using SBPGPMessages;
using SBEncoding;
using SBX509;
using SBRandom;
using SBConstants;
using SBPGPConstants;
using SBPGPStreams;
using SBSharedResource;
using SBStringList;
using SBLists;
using SBTypes;
using SBUtils;
using SBBaseClasses;
using SBPGPExceptions;


namespace SBPGPKeys
{
	// Represents a collection of public and secret OpenPGP keys
	[PopulateAsyncMethods(true)]
	public partial class TElPGPKeyring : TSBControlBase
	{
		/// <summary>
		/// Secret keys owned by the keyring; the public part of each one is also exposed through
		/// the public indexer after the standalone public keys.
		/// </summary>
		protected internal SBLists.TSBDisposableObjectList FSecretList;
		/// <summary>
		/// Standalone public keys with no matching secret key; AddSecretKey removes an entry from
		/// here when its secret counterpart is added.
		/// </summary>
		protected internal SBLists.TSBDisposableObjectList FPublicList;
		SBSharedResource.TElSharedResource FSharedResource;

        private bool FSaveSecretKeySignatures;

		/// <summary>
		/// Stream used by OnSelfRead and OnSelfWrite; set only for the duration of the stream-based
		/// Load or Save and cleared in their finally blocks.
		/// </summary>
		Stream FActiveStream;
		TElPGPStreamProcessor FProcessor;
		object FStream;
		object FArmoringStream;
		bool FStreamFinished;
		TSBPGPWriteEvent FOnWrite;
		TSBPGPReadEvent FOnRead;

		/// <summary>
		/// The key currently being built from incoming packets; it is committed to the keyring when
		/// the next key packet arrives or when processing ends.
		/// </summary>
		TElPGPPublicKey FLastPublic;
		TElPGPSecretKey FLastSecret;
		/// <summary>
		/// Bytes read ahead during armor detection, replayed by OnSelfRead before any further reads
		/// from FActiveStream.
		/// </summary>
		byte[] FSpool;
		/// <summary>
		/// Intermediate buffer: on load it holds dearmored bytes waiting for the packet processor,
		/// and on armored save it holds key bytes waiting for the armoring stream.
		/// </summary>
		byte[] FMiddleSpool;

		/// <summary>
		/// Bit 4 (value 4) is the write-trust flag; it is copied onto each key while saving.
		/// </summary>
		uint FWriteFlags;
		string FArmorBoundary;
		TElStringList FArmorHeaders;

		/// <summary>
		/// Treats a null array as length zero, so callers can test spools that were never
		/// allocated.
		/// </summary>
		private static int GetLength(byte[] A)
		{
			return A != null ? A.Length : 0;
		}

		private static int GetLength(string S)
		{
			return S != null ? S.Length : 0;
		}

		/// <summary>
		/// Packet tags follow OpenPGP: 6 is a public key, 5 is a secret key and 10 is a marker
		/// packet. Any other tag reaching this handler raises
		/// EElPGPInvalidPGPKeyringPacketSequence.
		/// </summary>
		void OnPacket(object Sender, byte PacketType, ref TElPGPEntity Entity,
			ref bool Stop)
		{
			try
			{
				FSharedResource.WaitToWrite();

	            // A new top-level packet means the previous key is complete, so it is added
	            // (AddPublicKey stores a copy) and then the temporary is freed.
	            if (FLastPublic != null)
		        {
			        AddPublicKey(FLastPublic);
				    Object tempVar = FLastPublic;
					SBUtils.__Global.FreeAndNil(ref tempVar);
					FLastPublic = (TElPGPPublicKey)tempVar;
	            }
		        if (FLastSecret != null)
			    {
				    AddSecretKey(FLastSecret);
					Object tempVar2 = FLastSecret;
					SBUtils.__Global.FreeAndNil(ref tempVar2);
					FLastSecret = (TElPGPSecretKey)tempVar2;
		        }

				if (PacketType == 6)
				{
					// The new key is wired to call back into OnPacket, and the processor is
					// redirected to the key's own packet handler so that user IDs, signatures and
					// subkeys attach to it; the first packet is then passed on by hand.
					FLastPublic = new TElPGPPublicKey();
					FLastPublic.FOnLastPacket = OnPacket;
					(Sender as TElPGPStreamProcessor).FOnPacket = FLastPublic.OnKeyPacket;
					FLastPublic.OnKeyPacket(Sender, PacketType, ref Entity, ref Stop);
				}
				else
				{
					if (PacketType == 5)
					{
						FLastSecret = new TElPGPSecretKey();
						FLastSecret.FOnLastPacket = OnPacket;
						(Sender as TElPGPStreamProcessor).FOnPacket = FLastSecret.OnKeyPacket;
						FLastSecret.OnKeyPacket(Sender, PacketType, ref Entity, ref Stop);
					}
					else
					{
                        // Marker packets are ignored; anything else at the top level is rejected.
                        if (PacketType != 10)
							throw new EElPGPInvalidPGPKeyringPacketSequence(
                                "Invalid keyring packet sequence");
					}
				}
			}
			finally
			{
				FSharedResource.Done();
			}
		}

		/// <summary>
		/// Serves the spooled look-ahead bytes first and then reads from the active stream.
		/// Example: a one-byte spool with MaxSize 4096 yields Written 1, an empty spool and Last
		/// false, so the next call reads the stream.
		/// </summary>
		void OnSelfRead(object Sender, object UserData, ref byte[] Buffer, int MaxSize,
			ref int Written, ref bool Last)
		{
			if (GetLength(FSpool) > 0)
			{
				Written = (int)SBUtils.__Global.Min(MaxSize, 
                    (long)GetLength(FSpool));
				SBUtils.__Global.SBMove(FSpool, 0, Buffer, 0, Written);
				SBUtils.__Global.SBMove(FSpool, Written, FSpool, 0, GetLength(FSpool) - Written);
				SBUtils.__Global.SetLength(ref FSpool, GetLength(FSpool) - Written);
				Last = false;
				return;
			}

			if (FActiveStream == null)
			{
				Last = true;
				Written = 0;
				return;
			}

			// Last is derived from position against length, so the stream must support both.
			Written = FActiveStream.Read(Buffer, 0, MaxSize);
			Last = FActiveStream.Position >= FActiveStream.Length;
		}
		
		void OnSelfWrite(object Sender, object UserData, byte[] Buffer, int Index,
			int Size)
		{
			if (FActiveStream != null)
				FActiveStream.Write(Buffer, Index, Size);
		}

		/// <summary>
		/// Appends dearmored output to FMiddleSpool and pumps the processor until it has consumed
		/// everything, keeping the two streams in lockstep.
		/// </summary>
		void OnStreamWrite(object Sender, object UserData, byte[] Buffer, int Index, int Size)
		{
			int OldSize;

			OldSize = GetLength(FMiddleSpool);
			SBUtils.__Global.SetLength(ref FMiddleSpool, OldSize + Size);
			SBUtils.__Global.SBMove(Buffer, Index, FMiddleSpool, OldSize, Size);
			while (GetLength(FMiddleSpool) > 0)
				FProcessor.DataAvailable();
		}

		void OnStreamFinish(object Sender)
		{
			FStreamFinished = true;
		}

		/// <summary>
		/// Drains up to MaxSize bytes from the front of FMiddleSpool for the packet processor. Last
		/// reports end only once the dearmoring stream has signalled completion.
		/// </summary>
		void OnProcessorRead(object Sender, object UserData, ref byte[] Buffer, int MaxSize, ref int Written, ref bool Last)
		{
			int OldSize;
			OldSize = GetLength(FMiddleSpool);
			Written = (int)SBUtils.__Global.Min(MaxSize, OldSize);
			SBUtils.__Global.SBMove(FMiddleSpool, 0, Buffer, 0, Written);
			SBUtils.__Global.SBMove(FMiddleSpool, Written, FMiddleSpool, 0, OldSize - Written);
			SBUtils.__Global.SetLength(ref FMiddleSpool, OldSize - Written);
			Last = FStreamFinished;
		}

		/// <summary>
		/// Receives serialized key bytes during an armored save and drives the armoring stream
		/// until FMiddleSpool is empty again.
		/// </summary>
		void OnKeyWrite(object Sender, object UserData, byte[] Buffer, int Index, int Size)
		{
			int OldSize;

			OldSize = GetLength(FMiddleSpool);
			SBUtils.__Global.SetLength(ref FMiddleSpool, Size);
			SBUtils.__Global.SBMove(Buffer, Index, FMiddleSpool, OldSize, Size);
			while (GetLength(FMiddleSpool) > 0)
				(FArmoringStream as TElPGPArmoringStream).DataAvailable();
		}

		/// <summary>
		/// Feeds the armoring stream from FMiddleSpool. Last becomes true only after the writer
		/// sets FStreamFinished and the buffer is fully drained, so no tail bytes are lost.
		/// </summary>
		void OnStreamRead(object Sender, object UserData, ref byte[] Buffer, int MaxSize,
			ref int Written, ref bool Last)
		{
			int OldSize;
			OldSize = GetLength(FMiddleSpool);
			Written = (int)SBUtils.__Global.Min(MaxSize, OldSize);
			SBUtils.__Global.SBMove(FMiddleSpool, 0, Buffer, 0, Written);
			SBUtils.__Global.SBMove(FMiddleSpool, Written, FMiddleSpool, 0, OldSize - Written);
			SBUtils.__Global.SetLength(ref FMiddleSpool, OldSize - Written);
			Last = FStreamFinished && GetLength(FMiddleSpool) == 0;
		}

		protected event TSBPGPReadEvent OnRead
		{
			add
			{
				FOnRead = (TSBPGPReadEvent)System.Delegate.Combine(FOnRead, value);
			}
			remove
			{
				FOnRead = (TSBPGPReadEvent)System.Delegate.Remove(FOnRead, value);
			}
		}

		protected event TSBPGPWriteEvent OnWrite
		{
            add
			{
				FOnWrite = (TSBPGPWriteEvent)System.Delegate.Combine(FOnWrite, value);
			}
            remove
			{
				FOnWrite = (TSBPGPWriteEvent)System.Delegate.Remove(FOnWrite, value);
			}
		}

		/// <summary>
		/// Reads keys through FOnRead into the keyring, choosing an armored or binary path from the
		/// first significant byte. Without a read handler it returns without doing anything.
		/// </summary>
		protected void Load()
		{
			byte[] B = null;
			bool Last = false;
			int Written = 0;

			// reads up to the first packet tag or armor dash and keeps that byte in the spool
			bool IsArmored()
			{
				// Stops at the first byte with bit 7 set, which is how every OpenPGP packet tag
				// starts, at a '-' (0x2D) that opens an armor header line, or at end of input. A
				// zero-byte read is forced to 0 so that stale buffer contents cannot end the loop.
				bool Result = false;

				if (this.FOnRead == null)
					return Result;

				SBUtils.__Global.SetLength(ref FSpool, 0);
				Last = false;
				SBUtils.__Global.SetLength(ref B, 1);
				do
				{
					this.FOnRead(this, null, ref B, 1, ref Written, ref Last);
					if (Written == 0)
						B[0] = 0;
				} while (!((B[0] & 0x80) == 0x80 || B[0] == 0x2D || Last));

				// The detected byte is already consumed, so it is put in FSpool for OnSelfRead to
				// replay to whichever reader comes next.
				if (Written > 0)
				{
					SBUtils.__Global.SetLength(ref FSpool, 1);
					FSpool[0] = B[0];
					Result = B[0] == 0x2D;
				}
				return Result;
			}

			SBUtils.__Global.CheckLicenseKey();

			if (SBUtils.__Global.SwSLicenseKeySet() && 
				!SBUtils.__Global.SwSPackageIncluded(2))
				throw new EElLicenseError("Your SecureBlackbox license key doesn't enable the requested functionality. Please check if you have a license for the components that you are trying to use.");

			if (this.FOnRead == null)
				return;

			// Seeds the random generator with no extra data before key handling begins.
			SBRandom.__Global.SBRndSeed(SBUtils.__Global.EmptyArray());

			try
			{
				FSharedResource.WaitToWrite();

				if (IsArmored())
				{
					((TElPGPStream)this.FStream).FOnRead = this.FOnRead;
                    ((TElPGPStream)this.FStream).FOnWrite = OnStreamWrite;
                    ((TElPGPStream)this.FStream).FOnFinish = OnStreamFinish;
					((TElPGPDearmoringStream)this.FStream).MultiPart = true;
					// Each pass decodes one armored block. MultiPart lets the dearmoring stream
					// stop at a block end, after which the input is scanned for the next '-' so
					// that several concatenated armored blocks in one file are all loaded.
					do
					{
						FStreamFinished = false;
						SBUtils.__Global.SetLength(ref FMiddleSpool, 0);
						FProcessor.FOnRead = OnProcessorRead;
						// Async mode makes the processor pull data only when DataAvailable is
						// called from OnStreamWrite, rather than reading to the end on its own.
						FProcessor.AsyncMode = true;
						FLastPublic = null;
						FLastSecret = null;
						FProcessor.FOnPacket = OnPacket;
						FProcessor.Process(null, null);
						((TElPGPStream)this.FStream).Process(null, null);

						while (!FStreamFinished)
							((TElPGPStream)this.FStream).DataAvailable();
						// Commits the last key of the block, because no following key packet
						// triggered OnPacket for it.
						if (FLastPublic != null)
						{
							AddPublicKey(FLastPublic);
							Object tempVar = FLastPublic;
							SBUtils.__Global.FreeAndNil(ref tempVar);
							FLastPublic = (TElPGPPublicKey)tempVar;
						}
						if (FLastSecret != null)
						{
							AddSecretKey(FLastSecret);
							Object tempVar2 = FLastSecret;
							SBUtils.__Global.FreeAndNil(ref tempVar2);
							FLastSecret = (TElPGPSecretKey)tempVar2;
						}
						SBUtils.__Global.SetLength(ref FSpool, 0);

						Last = false;
						do
						{
							this.FOnRead(this, null, ref B, 1, ref Written, ref Last);
							if (Written == 0)
								B[0] = 0;
						} while (!(B[0] == 0x2D || Last));

						if (Written > 0)
						{
							SBUtils.__Global.SetLength(ref FSpool, 1);
							FSpool[0] = B[0];
						}
					} while (!Last);

				}
				else
				{
					// Binary path: the processor reads the source directly and runs synchronously
					// to the end.
					FProcessor.FOnRead = this.FOnRead;
					FLastPublic = null;
					FLastSecret = null;
					FProcessor.AsyncMode = false;
					FProcessor.FOnPacket = OnPacket;
					FProcessor.Process(null, null);
					if (FLastPublic != null)
					{
						AddPublicKey(FLastPublic);
						Object tempVar3 = FLastPublic;
					    SBUtils.__Global.FreeAndNil(ref tempVar3);
						FLastPublic = (TElPGPPublicKey)tempVar3;
					}
					if (FLastSecret != null)
					{
						AddSecretKey(FLastSecret);
						Object tempVar4 = FLastSecret;
                        SBUtils.__Global.FreeAndNil(ref tempVar4);
						FLastSecret = (TElPGPSecretKey)tempVar4;
					}
				}
			}
			finally
			{
				FSharedResource.Done();
				SBUtils.__Global.ReleaseArray(ref B);
			}
		}

		/// <summary>
		/// Loads keys from one or two streams, each read from its current position; a stream
		/// already at its end is skipped. Clear defaults to true and empties the keyring first.
		/// </summary>
		public void Load(Stream APublic, Stream ASecret, bool Clear = true)
		{
			TSBPGPReadEvent OldOnRead;

			SBUtils.__Global.CheckLicenseKey();

			if (SBUtils.__Global.SwSLicenseKeySet() &&
				!SBUtils.__Global.SwSPackageIncluded(2))
				throw new EElLicenseError("Your SecureBlackbox license key doesn't enable the requested functionality. Please check if you have a license for the components that you are trying to use.");

			try
			{
				FSharedResource.WaitToWrite();

				if (Clear)
					this.Clear();

				if (APublic != null && APublic.Position >= APublic.Length)
					APublic = null;
				if (ASecret != null && ASecret.Position >= ASecret.Length)
					ASecret = null;

				// The caller's read handler is swapped for OnSelfRead and restored in finally, so
				// Load() reads from FActiveStream even if an exception occurs.
				OldOnRead = FOnRead;
				FOnRead = OnSelfRead;
				try
				{
					if (APublic != null)
					{
						FActiveStream = APublic;
						Load();
					}
					if (ASecret != null)
					{
						FActiveStream = ASecret;
						Load();
					}
				}
				finally
				{
					FOnRead = OldOnRead;
					FActiveStream = null;
				}
			}
			finally
			{
				FSharedResource.Done();
			}
		}

		/// <summary>
		/// Opens each non-empty path read-only with shared read access and loads it. Clearing
		/// happens once here, and the inner loads pass false so that the secret file does not wipe
		/// the public keys just read.
		/// </summary>
		public void Load(string PublicKeysFile, string SecretKeysFile, bool Clear = true)
		{
			FileStream F;

			try
			{
				FSharedResource.WaitToWrite();

				if (Clear)
					this.Clear();

				if (GetLength(PublicKeysFile) > 0)
				{
					F = new FileStream(PublicKeysFile, FileMode.Open, FileAccess.Read, FileShare.Read);
					try
					{
						Load(F, (Stream)null, false);
					}
					finally
					{
						Object tempVar = F;
						SBUtils.__Global.FreeAndNil(ref tempVar);
						F = (FileStream)tempVar;
					}
				}

				if (!SBStrUtils.__Global.StringIsEmpty(SecretKeysFile))
				{
					F = new FileStream(SecretKeysFile, FileMode.Open, FileAccess.Read, FileShare.Read);
					try
					{
						Load((Stream)null, F, false);
					}
					finally
					{
						Object tempVar2 = F;
						SBUtils.__Global.FreeAndNil(ref tempVar2);
						F = (FileStream)tempVar2;
					}
				}
			}
			finally
			{
				FSharedResource.Done();
			}
		}

		/// <summary>
		/// WriteTrust starts as true, so saved keys include trust data unless it is turned off.
		/// </summary>
		public TElPGPKeyring(Component Owner)
		{
			
			FPublicList = new TSBDisposableObjectList();
			FSecretList = new TSBDisposableObjectList();

		    FProcessor = new TElPGPStreamProcessor();

            FSaveSecretKeySignatures = false;

			FStream = new TElPGPDearmoringStream();
			FArmoringStream = new TElPGPArmoringStream();
			FSharedResource = new TElSharedResource();
			FArmorBoundary = "";
			FArmorHeaders = new TElStringList();
			WriteTrust = true;
			reset = false;
		}

		public TElPGPKeyring() : this((Component)null)
		{
		}

		/// <summary>
		/// Frees every stored key before freeing the lists, then frees the streams, headers and
		/// lock, and releases the spools.
		/// </summary>
		public override void  Destroy()
		{
			int i;
			
			for (i = 0; i <= FPublicList.Count - 1; i++)
				(FPublicList[i] as TElPGPPublicKey).Free();
			for (i = 0; i <= FSecretList.Count - 1; i++)
				(FSecretList[i] as TElPGPSecretKey).Free();

			Object tempVar = FPublicList;
		    SBUtils.__Global.FreeAndNil(ref tempVar);
			FPublicList = (TSBDisposableObjectList)tempVar;
		    Object tempVar2 = FSecretList;
		    SBUtils.__Global.FreeAndNil(ref tempVar2);
			FSecretList = (TSBDisposableObjectList)tempVar2;
			
			Object tempVar3 = FProcessor;
            SBUtils.__Global.FreeAndNil(ref tempVar3);
			FProcessor = (TElPGPStreamProcessor)tempVar3;
			
			Object tempVar4 = FStream;
            SBUtils.__Global.FreeAndNil(ref tempVar4);
			FStream = (object)tempVar4;
		    Object tempVar5 = FArmoringStream;
            SBUtils.__Global.FreeAndNil(ref tempVar5);
			FArmoringStream = (object)tempVar5;
		    Object tempVar6 = FArmorHeaders;
            SBUtils.__Global.FreeAndNil(ref tempVar6);
			FArmorHeaders = (TElStringList)tempVar6;
			Object tempVar7 = FSharedResource;
		    SBUtils.__Global.FreeAndNil(ref tempVar7);
			FSharedResource = (TElSharedResource)tempVar7;

			FActiveStream = null;
			FLastPublic = null;
			FLastSecret = null;

			SBUtils.__Global.ReleaseArray(ref FSpool);
			SBUtils.__Global.ReleaseArray(ref FMiddleSpool);
			SBUtils.__Global.ReleaseString(ref FArmorBoundary);
			base.Destroy();
		}

		#region Methods

		/// <summary>
		/// A certificate that has a private key becomes a secret key; otherwise it becomes a public
		/// key. The temporary conversion object is freed afterwards because the Add methods store
		/// their own copy.
		/// </summary>
		public int AddX509Certificate(TElX509Certificate Certificate)
		{
			int Result;
			TElPGPSecretKey SecretKey;
			TElPGPPublicKey PublicKey;

			FSharedResource.WaitToWrite();

			try
			{
				if (Certificate.PrivateKeyExists)
				{
					SecretKey = new TElPGPSecretKey();
					try
					{
						SecretKey.AssignFromX509(Certificate);
						Result = AddSecretKey(SecretKey);
					}
					finally
					{
					  Object tempVar = SecretKey;
					  SBUtils.__Global.FreeAndNil(ref tempVar);
					  SecretKey = (TElPGPSecretKey)tempVar;
					}
				}
				else
				{
					PublicKey = new TElPGPPublicKey();
					try
					{
						PublicKey.AssignFromX509(Certificate);
						Result = AddPublicKey(PublicKey);
					}
					finally
					{
						Object tempVar2 = PublicKey;
					    SBUtils.__Global.FreeAndNil(ref tempVar2);
						PublicKey = (TElPGPPublicKey)tempVar2;
					}
				}
			}
			finally
			{
				FSharedResource.Done();
			}
			return Result;
		}

		/// <summary>
		/// Returns the index in the public index space. If Key matches an existing entry, including
		/// the public half of a secret key, that entry is updated in place and its index is
		/// returned. Otherwise a copy is appended, so the caller keeps ownership of Key.
		/// </summary>
		public int AddPublicKey(TElPGPPublicKey Key)
		{
			int i;
            int result;
			TElPGPPublicKey NewKey;

			try
			{
				FSharedResource.WaitToWrite();

				for (i = 0; i <= this.PublicCount - 1; i++)
				{
					if (Key.Compare(this[i]))
					{
						this[i].Update(Key);
						return i;
					}
				}

				NewKey = new TElPGPPublicKey();
				Key.AssignTo(NewKey);


				result = FPublicList.Add(NewKey);
                NewKey = null;
			}
			finally
			{
				FSharedResource.Done();
			}
            return result;
		}

		/// <summary>
		/// Returns the index in the secret list. A matching secret key is updated; otherwise a copy
		/// is appended.
		/// </summary>
		public int AddSecretKey(TElPGPSecretKey Key)
		{
			int i;
			int result;
			TElPGPSecretKey NewKey;

			try
			{
				FSharedResource.WaitToWrite();

				for (i = 0; i <= this.SecretCount - 1; i++)
				{
					if (Key.Compare(this.get_SecretKeys(i)))
					{
						this.get_SecretKeys(i).Update(Key);
						return i;
					}
				}

				NewKey = new TElPGPSecretKey();
				Key.AssignTo(NewKey);


				result = FSecretList.Add(NewKey);

				// If a standalone public key matches the new secret key's public part, its data is
				// merged in and the standalone entry is dropped, so the key appears only once in
				// the public index space.
				for (i = 0; i <= FPublicList.Count - 1; i++)
				{
					if ((FPublicList[i] as TElPGPPublicKey).Compare(NewKey.PublicKey))
					{
						NewKey.PublicKey.Update(FPublicList[i] as TElPGPPublicKey);
						NewKey.SyncImplicitProps();
						FPublicList.RemoveAt(i);
						break;
					}
				}
			}
			finally
			{
                NewKey = null;
				FSharedResource.Done();
			}

			return result;
		}

		/// <summary>
		/// Searches the whole public index space, so a match may be a secret key's public part;
		/// that only succeeds when RemoveSecretKeyIfExists is true.
		/// </summary>
		public bool RemovePublicKey(TElPGPPublicKey Key, bool RemoveSecretKeyIfExists = false)
		{
			int i;

			try
			{
				FSharedResource.WaitToWrite();

				for (i = 0; i <= this.PublicCount - 1; i++)
				{
					if (Key.Compare(this[i]))
						return this.RemovePublicKey(i, RemoveSecretKeyIfExists);
				}

				return false;
			}
			finally
			{
				FSharedResource.Done();
			}
		}

		/// <summary>
		/// Indexes below FPublicList.Count remove a standalone public key. Indexes in the following
		/// range refer to secret keys and are removed only when RemoveSecretKeyIfExists is set.
		/// Example: with 3 public and 2 secret keys, index 4 removes secret key 1. Any other index
		/// returns false.
		/// </summary>
		public bool RemovePublicKey(int Index, bool RemoveSecretKeyIfExists = false)
		{
			bool result;

			try
			{
				FSharedResource.WaitToWrite();

				result = Index >= 0 && Index < FPublicList.Count;
                if (result)
                {
                    (FPublicList[Index] as TElPGPPublicKey).Free();
                    FPublicList.RemoveAt(Index);
                    return result;
                }
                if (RemoveSecretKeyIfExists && Index >= FPublicList.Count &&
                    Index < FPublicList.Count + FSecretList.Count)
                {
                    (FSecretList[Index - FPublicList.Count] as TElPGPSecretKey).Free();
                    FSecretList.RemoveAt(Index - FPublicList.Count);
                    result = true;
                }
			}
			finally
			{
				FSharedResource.Done();
			}
            return result;
		}

		/// <summary>
		/// Removes the first secret key that Compare matches; returns false if none matches.
		/// </summary>
		public bool RemoveSecretKey(TElPGPSecretKey Key)
		{
			int i;

			try
			{
				FSharedResource.WaitToWrite();

				for (i = 0; i <= FSecretList.Count - 1; i++)
					if (Key.Compare(this.get_SecretKeys(i)))
						return this.RemoveSecretKey(i);

				return false;
			}
			finally
			{
				FSharedResource.Done();
			}
		}

		public bool RemoveSecretKey(int Index)
		{
			bool result;

			try
			{
				FSharedResource.WaitToWrite();

				// Out-of-range indexes, including negative ones, leave the list untouched and
				// return false.
				result = Index >= 0 && Index < FSecretList.Count;
				if (result)
					FSecretList.RemoveAt(Index);

				return result;
			}
			finally
			{
				FSharedResource.Done();
			}
		}

		/// <summary>
		/// Frees every key object before clearing both lists, so any references held elsewhere
		/// become invalid.
		/// </summary>
		public void Clear()
		{
			int i;

			try
			{
				FSharedResource.WaitToWrite();

				for (i = 0; i <= FPublicList.Count - 1; i++)
					(FPublicList[i] as TElPGPPublicKey).Free();

				FPublicList.Clear();

				for (i = 0; i <= FSecretList.Count - 1; i++)
					(FSecretList[i] as TElPGPSecretKey).Free();

				FSecretList.Clear();
			}
			finally
			{
				FSharedResource.Done();
			}
		}

		/// <summary>
		/// Writes public keys to APublic and secret keys to ASecret; a null stream skips that part.
		/// The write handler is swapped for OnSelfWrite and restored afterwards.
		/// </summary>
		public void Save(Stream APublic, Stream ASecret, bool Armor = false)
		{
			TSBPGPWriteEvent OldOnWrite;

			SBUtils.__Global.CheckLicenseKey();

			if (SBUtils.__Global.SwSLicenseKeySet() &&
				!SBUtils.__Global.SwSPackageIncluded(2))
				throw new EElLicenseError("Your SecureBlackbox license key doesn't enable the requested functionality. Please check if you have a license for the components that you are trying to use.");

			SBRandom.__Global.SBRndSeed(SBUtils.__Global.EmptyArray());

			try
			{
				FSharedResource.WaitToRead();

				OldOnWrite = FOnWrite;
				FOnWrite = OnSelfWrite;
				try
				{
					if (APublic != null)
					{
						FActiveStream = APublic;
						SavePublic(Armor);
					}
					if (ASecret != null)
					{
						FActiveStream = ASecret;
						SaveSecret(Armor);
					}
				}
				finally
				{
					FOnWrite = OldOnWrite;
					FActiveStream = null;
				}
			}
			finally
			{
				FSharedResource.Done();
			}
		}

		/// <summary>
		/// The public file is always created or truncated. The secret file is written only when a
		/// name is given.
		/// </summary>
		public void Save(string PublicKeysFile, string SecretKeysFile, bool Armor = false)
		{
			FileStream PublicStream, SecretStream;

			try
			{
				FSharedResource.WaitToRead();

				PublicStream = new FileStream(PublicKeysFile, FileMode.Create);
				try
				{
					if (GetLength(SecretKeysFile) == 0)
						SecretStream = null;
					else
						SecretStream = new FileStream(SecretKeysFile, FileMode.Create);
					try
					{
						Save(PublicStream, SecretStream, Armor);
					}
					finally
					{
						if (SecretStream != null)
						{
							Object tempVar = SecretStream;
							SBUtils.__Global.FreeAndNil(ref tempVar);
							SecretStream = (FileStream)tempVar;
						}
					}
				}
				finally
				{
					Object tempVar2 = PublicStream;
					SBUtils.__Global.FreeAndNil(ref tempVar2);
					PublicStream = (FileStream)tempVar2;
				}
			}
			finally
			{
				FSharedResource.Done();
			}
		}

		/// <summary>
		/// Secret keys are added first, so that when the public entries are added afterwards, those
		/// matching a secret key update it in the destination instead of being stored twice.
		/// </summary>
		public void ExportTo(TElPGPKeyring Dest)
		{
			int i;

			try
			{
				FSharedResource.WaitToRead();

				for (i = 0; i <= FSecretList.Count - 1; i++)
					Dest.AddSecretKey(this.get_SecretKeys(i));

				for (i = 0; i <= FPublicList.Count - 1; i++)
					Dest.AddPublicKey(this[i]);
			}
			finally
			{
				FSharedResource.Done();
			}
		}

        /// <summary>
        /// Writes every key in the public index space, including the public halves of secret keys.
        /// Each key's write flags are set or cleared for trust according to WriteTrust and then
        /// restored, so the keys keep their own settings.
        /// </summary>
        protected void SavePublic(bool Armor = false)
		{
            byte F;
            int i, cnt;

			if (FOnWrite == null)
				return;
			
			try
			{
				FSharedResource.WaitToRead();

				if (!Armor)
				{
					cnt = PublicCount - 1;
                    for (i = 0; i <= cnt; i++)
					{
						this[i].FOnWrite = FOnWrite;
						F = this[i].FWriteFlags;
						if (WriteTrust)
							this[i].FWriteFlags |= 4;
						else
							this[i].FWriteFlags &= 0xFB;
						this[i].Save();
						this[i].FWriteFlags = F;
					}
				}
				else
				{
					((TElPGPArmoringStream)FArmoringStream).FOnRead = OnStreamRead;
					((TElPGPArmoringStream)FArmoringStream).FOnWrite = FOnWrite;
					// An empty ArmorBoundary falls back to the standard public key block label,
					// and empty ArmorHeaders fall back to a single version header.
					if (GetLength(FArmorBoundary) == 0)
						((TElPGPArmoringStream)FArmoringStream).Boundary = "PGP PUBLIC KEY BLOCK";
					else
						((TElPGPArmoringStream)FArmoringStream).Boundary = FArmorBoundary;

					((TElPGPArmoringStream)FArmoringStream).Headers.Clear();
					if (FArmorHeaders.Count == 0)
						((TElPGPArmoringStream)FArmoringStream).Headers.Add("Version: SecureBlackbox 20");
					else
						((TElPGPArmoringStream)FArmoringStream).Headers.Assign(FArmorHeaders);

					// Armored order: reset the buffer, start the armoring stream, let each key
					// push bytes through OnKeyWrite, then mark the end and pump until FMiddleSpool
					// is empty so that the armor trailer is written.
					FStreamFinished = false;
					SBUtils.__Global.SetLength(ref FMiddleSpool, 0);
					((TElPGPArmoringStream)FArmoringStream).Process(null, null);

					cnt = PublicCount - 1;
					for (i = 0; i <= cnt; i++)
					{
						this[i].FOnWrite = OnKeyWrite;
						F = this[i].FWriteFlags;
						if (WriteTrust)
							this[i].FWriteFlags |= 4;
						else
							this[i].FWriteFlags &= 0xFB;
						this[i].Save();
						this[i].FWriteFlags = F;
					}
					FStreamFinished = true;
					do
					{
						((TElPGPArmoringStream)FArmoringStream).DataAvailable();
					}
					while (GetLength(FMiddleSpool) != 0);
				}
			}
			finally
			{
				FSharedResource.Done();
			}
		}


        /// <summary>
        /// Same flow as SavePublic, but for secret keys with the private block label. When
        /// SaveSecretKeySignatures is false, flag bit 1 is also set on each key during its write.
        /// </summary>
        protected void SaveSecret(bool Armor = false)
		{
            byte F;
            int i, cnt;

			if (FOnWrite == null)
				return;

			try
			{
				FSharedResource.WaitToRead();

				if (!Armor)
				{
					cnt = this.SecretCount - 1;
                    for (i = 0; i <= cnt; i++)
					{
						F = this.get_SecretKeys(i).WriteFlags;
						if (WriteTrust)
							this.get_SecretKeys(i).WriteFlags |= 4;
						else
							this.get_SecretKeys(i).WriteFlags &= 0xFB;

						if (!this.FSaveSecretKeySignatures)
							this.get_SecretKeys(i).WriteFlags |= 1;

						this.get_SecretKeys(i).FOnWrite = FOnWrite;
						this.get_SecretKeys(i).Save();
						this.get_SecretKeys(i).WriteFlags = F;
					}
				}
				else
				{
					((TElPGPArmoringStream)FArmoringStream).FOnRead = OnStreamRead;
					((TElPGPArmoringStream)FArmoringStream).FOnWrite = FOnWrite;
					if (GetLength(FArmorBoundary) == 0)
						((TElPGPArmoringStream)FArmoringStream).Boundary = "PGP PRIVATE KEY BLOCK";
					else
						((TElPGPArmoringStream)FArmoringStream).Boundary = FArmorBoundary;

					((TElPGPArmoringStream)FArmoringStream).Headers.Clear();
					if (FArmorHeaders.Count == 0)
						((TElPGPArmoringStream)FArmoringStream).Headers.Add("Version: SecureBlackbox 20");
					else
						((TElPGPArmoringStream)FArmoringStream).Headers.Assign(FArmorHeaders);

					FStreamFinished = false;
					SBUtils.__Global.SetLength(ref FMiddleSpool, 0);
					((TElPGPArmoringStream)FArmoringStream).Process(null, null);

					cnt = FSecretList.Count - 1;
                    for (i = 0; i <= cnt; i++)
					{
						F = this.get_SecretKeys(i).WriteFlags;
						if (WriteTrust)
							this.get_SecretKeys(i).WriteFlags |= 4;
						else
							this.get_SecretKeys(i).WriteFlags &= 0xFB;

						if (!this.FSaveSecretKeySignatures)
							this.get_SecretKeys(i).WriteFlags |= 1;

						this.get_SecretKeys(i).FOnWrite = OnKeyWrite;
						this.get_SecretKeys(i).Save();
						this.get_SecretKeys(i).WriteFlags = F;
					}
					FStreamFinished = true;
					do
					{
						((TElPGPArmoringStream)FArmoringStream).DataAvailable();
					}
					while (GetLength(FMiddleSpool) != 0);
				}
			}
			finally
			{
				FSharedResource.Done();
			}
		}

		/// <summary>
		/// Counts standalone public keys plus secret keys, matching the range accepted by the
		/// public indexer. Example: 3 public and 2 secret keys give 5.
		/// </summary>
		protected int GetPublicCount()
		{
			try
			{
				FSharedResource.WaitToRead();

				return FPublicList.Count + FSecretList.Count;
			}
			finally
			{
				FSharedResource.Done();
			}
		}

		protected int GetSecretCount()
		{
			try
			{
				FSharedResource.WaitToRead();

				return FSecretList.Count;
			}
			finally
			{
				FSharedResource.Done();
			}
		}

		protected bool GetWriteTrust()
		{
			bool result;

			result = ((FWriteFlags & 4) != 0);

			return result;
		}

		/// <summary>
		/// Only bit value 4 is changed; the mask 0xFFFB keeps every other bit of FWriteFlags.
		/// </summary>
		protected void SetWriteTrust(bool Value)
		{
			if (Value)
				FWriteFlags |= 4;
			else
				FWriteFlags &= 0xFFFB;
		}
        #endregion
		#region Properties

		/// <summary>
		/// An empty value makes the save methods use their default block label.
		/// </summary>
		public string ArmorBoundary
		{
			get
			{
				string result;
				result = FArmorBoundary;
				return result;
			}
			set
			{
				FArmorBoundary = value;
			}
		}

		/// <summary>
		/// The list is live; its contents replace the default version header when armoring, and an
		/// empty list restores the default.
		/// </summary>
		public TElStringList ArmorHeaders
		{
			get
			{
				TElStringList result;
				result = FArmorHeaders;
				return result;
			}
		}

		/// <summary>
		/// The TElPGPKeyring.PublicKeys property
		/// </summary>
		public TElPGPPublicKey GetPublicKeys(int Index)
		{
			// Indexes past the standalone public keys map to the public part of a secret key.
			// Example: with 3 public keys, index 3 returns secret key 0's PublicKey. Out-of-range
			// indexes return null.
			TElPGPPublicKey result;
			try
			{
				FSharedResource.WaitToRead();

				if (Index >= 0 && Index < FPublicList.Count)
					result = FPublicList[Index] as TElPGPPublicKey;
				else
					if (Index >= FPublicList.Count && Index < FPublicList.Count + FSecretList.Count)
					result = (FSecretList[Index - FPublicList.Count] as TElPGPSecretKey).PublicKey;
				else
					result = null;
				return result;
			}
			finally
			{
				FSharedResource.Done();
			}
		}

		/// <summary>
		/// Returns null rather than throwing for an out-of-range index.
		/// </summary>
		public TElPGPSecretKey GetSecretKeys(int Index)
		{
			TElPGPSecretKey result;
			try
			{
				FSharedResource.WaitToRead();

				if (Index >= 0 && Index < FSecretList.Count)
					result = FSecretList[Index] as TElPGPSecretKey;
				else
					result = null;
				return result;
			}
			finally
			{
				FSharedResource.Done();
			}
		}

		[System.Runtime.CompilerServices.IndexerName("PublicKeys")]
		public TElPGPPublicKey this[int Index]
		{
			get
			{
				TElPGPPublicKey result;
				result = GetPublicKeys(Index);
				return result;
			}
		}

		[System.Runtime.CompilerServices.SpecialName]
		public TElPGPSecretKey get_SecretKeys(int Index)
		{
			// Delegates to GetSecretKeys and returns null for an out-of-range index.
			TElPGPSecretKey result;
			result = GetSecretKeys(Index);
			return result;
		}

		public int PublicCount
		{
			get
			{
				int result;
				result = GetPublicCount();
				return result;
			}
		}

		public int SecretCount
		{
			get
			{
				int result;
				result = GetSecretCount();
				return result;
			}
		}

        /// <summary>
        /// Indicates whether to save secret key signatures.
        /// </summary>
        public bool SaveSecretKeySignatures
        {
            get
			{
				bool result;
				result = FSaveSecretKeySignatures;
				return result;
			}
            set
			{
				FSaveSecretKeySignatures = value;
			}

        }

		public bool WriteTrust
		{
			get
			{
                bool result;
                result = GetWriteTrust();
                return result;
            }
			set
			{
				SetWriteTrust(value);
			}
		}
		#endregion

		/// <summary>
		/// Searches with a single template and leaves subkeys out of user ID matches.
		/// </summary>
		public void ListKeys(bool PublicOnly, string Template, ref ArrayList ListOfKeys)
		{
			ListKeys(PublicOnly, Template, false, ref ListOfKeys);
		}

		/// <summary>
		/// Fills ListOfKeys, which is cleared first, with keys or subkeys matching Template. With
		/// PublicOnly it searches the public index space; otherwise it searches only secret keys.
		/// </summary>
		public void ListKeys(bool PublicOnly, string Template, bool IncludeSubkeysMatchingUserIDTemplateInResult, ref ArrayList ListOfKeys)
		{
			string Attribute, Value;
			bool KeyOnly;
			// Keys aliases ListOfKeys so the local routines add directly to the caller's list.
			ArrayList Keys = ListOfKeys;

			// --------------------------------------------------- routines
			bool StringCompare(string S1, string S2)
			{
				bool Result;
				Result = string.Compare(S1, S2, SBConstants.__Global.BoolStringCompareOption[1]) == 0;
				return Result;
			}

			// Skips objects already in the list, because a key can match by several criteria.
			void ConditionalAdd(object Obj)
			{
				if (Keys.IndexOf(Obj) < 0)
					Keys.Add(Obj);
			}

			// Stops at the first user ID that matches on each key. Subkeys are added only when
			// IncludeSubkeysMatchingUserIDTemplateInResult is set.
			void ListByEmail()
			{
				int i, j, SubkeyTmp;

				if (KeyOnly)
					return;

				if (PublicOnly)
				{
					for (i = 0; i <= PublicCount - 1; i++)
					{
						for (j = 0; j <= this[i].UserIDCount - 1; j++)
						{
							if (SBPGPUtils.__Global.UserIDCorrespondsToEmail(this[i].get_UserIDs(j).Name, Value))
							{
								ConditionalAdd(this[i]);
								if (IncludeSubkeysMatchingUserIDTemplateInResult)
								{
									for (SubkeyTmp = 0; SubkeyTmp <= this[i].SubkeyCount - 1; SubkeyTmp++)
										ConditionalAdd(this[i][SubkeyTmp]);
								}
								break;
							}
						}
					}
				}
				else
				{
					for (i = 0; i <= SecretCount - 1; i++)
					{
						for (j = 0; j <= this.get_SecretKeys(i).PublicKey.UserIDCount - 1; j++)
						{
							if (SBPGPUtils.__Global.UserIDCorrespondsToEmail(this.get_SecretKeys(i).PublicKey.get_UserIDs(j).Name, Value))
							{
								ConditionalAdd(this.get_SecretKeys(i));
								if (IncludeSubkeysMatchingUserIDTemplateInResult)
								{
									for (SubkeyTmp = 0; SubkeyTmp <= this.get_SecretKeys(i).SubkeyCount - 1; SubkeyTmp++)
										ConditionalAdd(this.get_SecretKeys(i)[SubkeyTmp]);
								}
								break;
							}
						}
					}
				}
			}

			// Compares the template against the string form of the primary key's fingerprint and
			// each subkey's fingerprint.
			void ListByFP()
			{
				int i, j;

				if (KeyOnly)
					return;

				if (PublicOnly)
				{
					for (i = 0; i <= PublicCount - 1; i++)
					{
						if (StringCompare(Value, SBPGPUtils.__Global.KeyFP2Str(this[i].KeyFP())))
							ConditionalAdd(this[i]);
						for (j = 0; j <= this[i].SubkeyCount - 1; j++)
							if (StringCompare(Value, SBPGPUtils.__Global.KeyFP2Str(this[i][j].KeyFP()))) ConditionalAdd(this[i][j]);
					}
				}
				else
				{
					for (i = 0; i <= SecretCount - 1; i++)
					{
						if (StringCompare(Value, SBPGPUtils.__Global.KeyFP2Str(this.get_SecretKeys(i).KeyFP())))
							ConditionalAdd(this.get_SecretKeys(i));
						for (j = 0; j <= this.get_SecretKeys(i).SubkeyCount - 1; j++)
						{
							if (StringCompare(Value, SBPGPUtils.__Global.KeyFP2Str(this.get_SecretKeys(i)[j].KeyFP())))
								ConditionalAdd(this.get_SecretKeys(i)[j]);
						}
					}
				}
			}

			bool CorrespondsToTemplate(bool Is4, byte[] Key)
			{
				bool result = StringCompare(Value, SBPGPUtils.__Global.KeyID2Str(Key, Is4));
				return result;
			}

			// Only 8-character values (short IDs) or 16-character values (long IDs) are tried; any
			// other length matches nothing.
			void ListByID()
			{
				int i, j;
				byte[] Key;
				bool Is4;
				string Temp;

				Temp = Value;
				if (GetLength(Temp) == 8)
					Is4 = true;
				else
					if (GetLength(Temp) == 16)
					Is4 = false;
				else
					return;

				if (PublicOnly)
				{
					for (i = 0; i <= this.PublicCount - 1; i++)
					{
						Key = this[i].KeyID();
						if (CorrespondsToTemplate(Is4, Key))
							ConditionalAdd(this[i]);

						for (j = 0; j <= this[i].SubkeyCount - 1; j++)
						{
							Key = this[i][j].KeyID();
							if (CorrespondsToTemplate(Is4, Key))
								ConditionalAdd(this[i][j]);
						}
					}
				}
				else
				{
					for (i = 0; i <= this.SecretCount - 1; i++)
					{
						Key = this.get_SecretKeys(i).KeyID();
						if (CorrespondsToTemplate(Is4, Key))
							ConditionalAdd(this.get_SecretKeys(i));
						for (j = 0; j <= this.get_SecretKeys(i).SubkeyCount - 1; j++)
						{
							Key = this.get_SecretKeys(i)[j].KeyID();
							if (CorrespondsToTemplate(Is4, Key))
								ConditionalAdd(this.get_SecretKeys(i)[j]);
						}
					}
				}
			}
			// --------------------------------------------------- /routines

			ListOfKeys.Clear();
			// A template without an attribute part is used whole as the value. An attribute with
			// an empty value returns an empty result.
			if (!SBStrUtils.__Global.StringSplitPV(Template, out Attribute, out Value))
				Value = Template;
			else
				if (SBStrUtils.__Global.StringIsEmpty(Value))
				return;

			// Example: "0x1234ABCD" is longer than 8 characters, so it becomes "1234ABCD" with
			// KeyOnly set; fingerprint and email searches are then skipped, leaving only the key
			// ID search.
			if (GetLength(Value) > 8 && Value[0] == '0' && SBStrUtils.__Global.LowerCase(Value[1].ToString()) == "x")
			{
				Value = SBStrUtils.__Global.StringSubstring(Value, 2);
				KeyOnly = true;
			}
			else
				KeyOnly = false;

			try
			{
				FSharedResource.WaitToRead();

				// Without an attribute, all three searches run and their results are merged. An
				// unrecognised attribute name produces an empty list.
				if (SBStrUtils.__Global.StringIsEmpty(Attribute))
				{
					ListByID();
					ListByFP();
					ListByEmail();
				}
				else
				{
					if (Attribute == "userid")
						ListByEmail();
					else
						if (Attribute == "fp" || Attribute == "fingerprint")
						ListByFP();
					else
						if (Attribute == "keyid")
						ListByID();
				}
			}
			finally
			{
				SBUtils.__Global.ReleaseString(ref Attribute);
				SBUtils.__Global.ReleaseString(ref Value);
				FSharedResource.Done();
			}
		}
		
		/// <summary>
		/// Returns the first public-index-space position at or after StartIndex with a user ID that
		/// matches Address, or -1 if there is none.
		/// </summary>
		public int FindPublicKeyByEmailAddress(string Address, int StartIndex = 0)
		{
			int i;
			int j;
			int result;

			try
			{
				FSharedResource.WaitToRead();

				result = -1;
				for (i = StartIndex; i <= this.PublicCount - 1; i++)
				{
					for (j = 0; j <= this[i].UserIDCount - 1; j++)
					{
						if (SBPGPUtils.__Global.UserIDCorrespondsToEmail(this[i].get_UserIDs(j).Name, Address))
						{
							result = i;
							return result;
						}
					}
				}
			}
			finally
			{
				FSharedResource.Done();
			}

			return result;
		}

		/// <summary>
		/// Like FindPublicKeyByEmailAddress, but over the secret list, matching on each secret
		/// key's public user IDs.
		/// </summary>
		public int FindSecretKeyByEmailAddress(string Address, int StartIndex = 0)
		{
			int i;
			int j;
			int result;

			try
			{
				FSharedResource.WaitToRead();

				result = -1;
				for (i = StartIndex; i <= this.SecretCount - 1; i++)
				{
					for (j = 0; j <= this.get_SecretKeys(i).PublicKey.UserIDCount - 1; j++)
					{
						if (SBPGPUtils.__Global.UserIDCorrespondsToEmail(this.get_SecretKeys(i).PublicKey.get_UserIDs(j).Name,
							Address))
						{
							result = i;
							return result;
						}
					}
				}
			}
			finally
			{
				FSharedResource.Done();
			}
			return result;
		}

		public int FindPublicKeyByID(byte[] KeyID, ref TElPGPCustomPublicKey Res, int StartIndex = 0)
		{
			int result = InternalFindPublicKeyByID(KeyID, ref Res, StartIndex);
			return result;
		}

		/// <summary>
		/// An optional "0x" prefix is stripped before the rest is decoded as hex.
		/// </summary>
		public int FindPublicKeyByID(string KeyID, ref TElPGPCustomPublicKey Res, int StartIndex = 0)
		{
			byte[] Key;
			string Temp;
			Temp = (SBStrUtils.__Global.StringStartsWith(KeyID, "0x")) ? 
                SBStrUtils.__Global.StringSubstring(KeyID, 2) : KeyID;
			Key = SBEncoding.__Global.Base16DecodeString(Temp);
			int result = InternalFindPublicKeyByID(Key, ref Res, StartIndex);

			SBUtils.__Global.ReleaseArray(ref Key);
			SBUtils.__Global.ReleaseString(ref Temp);

			return result;
		}

		public int FindSecretKeyByID(byte[] KeyID, ref TElPGPCustomSecretKey Res, int StartIndex = 0)
		{
			int result = InternalFindSecretKeyByID(KeyID, ref Res, StartIndex);

			return result;
		}

		public int FindSecretKeyByID(string KeyID, ref TElPGPCustomSecretKey Res, int StartIndex = 0)
		{
			byte[] Key;
			string Temp;

			Temp = (SBStrUtils.__Global.StringStartsWith(KeyID, "0x")) ? 
                SBStrUtils.__Global.StringSubstring(KeyID, 2) : KeyID;
			Key = SBEncoding.__Global.Base16DecodeString(Temp);
			int result = InternalFindSecretKeyByID(Key, ref Res, StartIndex);

			SBUtils.__Global.ReleaseArray(ref Key);
			SBUtils.__Global.ReleaseString(ref Temp);

			return result;
		}

        /// <summary>
        /// Returns how many primary keys and subkeys match KeyID, and sets Res to the match at
        /// zero-based position StartIndex in scan order, or null. Example: three matches with
        /// StartIndex 1 means the first match decrements StartIndex to 0, the second becomes Res,
        /// the third only counts, and the result is 3.
        /// </summary>
        public int InternalFindPublicKeyByID(byte[] KeyID, ref TElPGPCustomPublicKey Res,
            int StartIndex = 0)
		{
			int i, j;
			byte[] TmpKeyID = new byte[8], K = SBUtils.__Global.EmptyArray();
			int result;

			try
			{
				FSharedResource.WaitToRead();

				result = 0;
				Res = null;
				for (i = 0; i <= this.PublicCount - 1; i++)
				{
					TmpKeyID = this[i].KeyID();
					K = SBUtils.__Global.CloneArray(TmpKeyID);
					if (SBPGPUtils.__Global.CompareKeyIDArrays(K, KeyID))
					{
						result++;
						if (StartIndex == 0 && Res == null)
							Res = this[i];
						else
							StartIndex--;
					}
					for (j = 0; j <= this[i].SubkeyCount - 1; j++)
					{
						TmpKeyID = this[i][j].KeyID();
						K = SBUtils.__Global.CloneArray(TmpKeyID);
						if (SBPGPUtils.__Global.CompareKeyIDArrays(K, KeyID))
						{
							result++;
							if (StartIndex == 0 && Res == null)
								Res = this[i][j];
							else
								StartIndex--;
						}
					}
				}
			}
			finally
			{
				FSharedResource.Done();
			}

			return result;
		}

		/// <summary>
		/// Same counting and StartIndex selection as InternalFindPublicKeyByID, but over secret
		/// keys and their subkeys.
		/// </summary>
		public int InternalFindSecretKeyByID(byte[] KeyID, ref TElPGPCustomSecretKey Res,
            int StartIndex = 0)
		{
			int i, j;
			byte[] TmpKeyID = new byte[8], K = SBUtils.__Global.EmptyArray();
			int result;

			try
			{
				FSharedResource.WaitToRead();

				result = 0;
				Res = null;
				for (i = 0; i <= FSecretList.Count - 1; i++)
				{
					TmpKeyID = this.get_SecretKeys(i).KeyID();
					K = SBUtils.__Global.CloneArray(TmpKeyID);
					if (SBPGPUtils.__Global.CompareKeyIDArrays(K, KeyID))
					{
						result++;
						if (StartIndex == 0 && Res == null)
							Res = this.get_SecretKeys(i);
						else
							StartIndex--;
					}

					for (j = 0; j <= this.get_SecretKeys(i).SubkeyCount - 1; j++)
					{
						TmpKeyID = this.get_SecretKeys(i)[j].KeyID();
						K = SBUtils.__Global.CloneArray(TmpKeyID);
						if (SBPGPUtils.__Global.CompareKeyIDArrays(K, KeyID))
						{
							result++;
							if (StartIndex == 0 && Res == null)
								Res = this.get_SecretKeys(i)[j];
							else
								StartIndex--;
						}
					}
				}
			}
			finally
			{
				FSharedResource.Done();
			}
			return result;
		}

		/// <summary>
		/// Returns the first key or subkey whose fingerprint matches, checking each primary key
		/// before its subkeys; null if there is none.
		/// </summary>
		public TElPGPCustomPublicKey FindPublicKeyByFP(byte[] FP)
		{
			int i, j;
			TElPGPCustomPublicKey result = null;
			for (i = 0; i <= this.PublicCount - 1; i++)
			{
				if (SBPGPUtils.__Global.CompareKeyFP(FP, this[i].KeyFP()))
				{
					result = this[i];
					return result;
				}
				for (j = 0; j <= this[i].SubkeyCount - 1; j++)
				{
					if (SBPGPUtils.__Global.CompareKeyFP(FP, this[i][j].KeyFP()))
					{
						result = this[i][j];
						return result;
					}
				}
			}
			return result;
		}
	
		public TElPGPCustomSecretKey FindSecretKeyByFP(byte[] FP)
		{
			int i, j;
			TElPGPCustomSecretKey result = null;

			for (i = 0; i <= this.SecretCount - 1; i++)
			{
				if (SBPGPUtils.__Global.CompareKeyFP(FP, this.get_SecretKeys(i).KeyFP()))
				{
					result = this.get_SecretKeys(i);
					return result;
				}
				for (j = 0; j <= this.get_SecretKeys(i).SubkeyCount - 1; j++)
				{
					if (SBPGPUtils.__Global.CompareKeyFP(FP, this.get_SecretKeys(i)[j].KeyFP()))
					{
						result = this.get_SecretKeys(i)[j];
						return result;
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Combines several templates and leaves subkeys out of user ID matches.
		/// </summary>
		public void ListKeys(bool PublicOnly, string[] Templates, bool IsAndCondition,
			ref ArrayList ListOfKeys)
		{
			ListKeys(PublicOnly, Templates, IsAndCondition, false, ref ListOfKeys);
		}

		/// <summary>
		/// The first template's results seed the list. Later templates either intersect with it
		/// (IsAndCondition) or add new items to it. A null Templates array leaves the list empty.
		/// </summary>
		public void ListKeys(bool PublicOnly, string[] Templates, bool IsAndCondition, 
            bool IncludeSubkeysMatchingUserIDTemplateInResult, ref ArrayList ListOfKeys)
		{
			int i, j;
			ArrayList TempList;

			ListOfKeys.Clear();
			TempList = new ArrayList();
			try
			{
                if (Templates != null)
                {
                    for (i = 0; i < Templates.Length; i++)
                    {
                        ListKeys(PublicOnly, Templates[i], IncludeSubkeysMatchingUserIDTemplateInResult, ref TempList);
                        if (i == 0)
                        {
                            for (j = 0; j <= TempList.Count - 1; j++)
                                ListOfKeys.Add(TempList[j]);
                        }
                        else
                        {
                            if (IsAndCondition)
                            {
                                for (j = ListOfKeys.Count - 1; j >= 0; j--)
                                {
                                    if (TempList.IndexOf(ListOfKeys[j]) < 0)
                                        ListOfKeys.RemoveAt(j);
                                }
                            }
                            else
                            {
                                for (j = 0; j <= TempList.Count - 1; j++)
                                {
                                    if (ListOfKeys.IndexOf(TempList[j]) < 0)
                                        ListOfKeys.Add(TempList[j]);
                                }
                            }
                        }
                        // Once an AND intersection is empty, no later template can add to it, so
                        // the loop stops early.
                        if (IsAndCondition && ListOfKeys.Count == 0)
                            break;
                    }
                }
			}
			finally
			{
				Object tempVar = TempList;
				SBUtils.__Global.FreeAndNil(ref tempVar);
				TempList = (ArrayList)tempVar;
			}
		}

		public void PrepareForEncryption(bool MultiUse = false)
		{
			int i;
			try
			{
				FSharedResource.WaitToRead();

				// Iterates the whole public index space, so secret keys' public parts are prepared
				// too.
				for (i = 0; i <= PublicCount - 1; i++)
					this[i].PrepareForEncryption(MultiUse);
			}
			finally
			{
				FSharedResource.Done();
			}
		}

		public void PrepareForSigning(bool MultiUse = false)
		{
			int i;
			try
			{
				FSharedResource.WaitToRead();

				for (i = 0; i <= SecretCount - 1; i++)
					this.get_SecretKeys(i).PrepareForSigning(MultiUse);
			}
			finally
			{
				FSharedResource.Done();
			}
		}

		/// <summary>
		/// Cancels on secret keys and then on the whole public index space, which includes their
		/// public parts again.
		/// </summary>
		public void CancelPreparation()
		{
			int i;
			try
			{
				FSharedResource.WaitToRead();

				for (i = 0; i <= SecretCount - 1; i++)
					this.get_SecretKeys(i).CancelPreparation();
				for (i = 0; i <= PublicCount - 1; i++)
					this[i].CancelPreparation();
			}
			finally
			{
				FSharedResource.Done();
			}
		}

		public bool AsyncOperationFinished()
		{
			int i;
			bool Result = true;
			try
			{
				FSharedResource.WaitToRead();

				// Because && short-circuits, keys after the first unfinished one are not queried;
				// the result is true only if every key reports finished.
				for (i = 0; i <= SecretCount - 1; i++)
					Result = Result && this.get_SecretKeys(i).AsyncOperationFinished();

				for (i = 0; i <= PublicCount - 1; i++)
					Result = Result && this[i].AsyncOperationFinished();
			}
			finally
			{
				FSharedResource.Done();
			}
			return Result;
		}
	}
}
