/*
 * Opens a PE executable from a stream or file, checks its DOS and PE headers, finds the
 * Authenticode block and parses it into a list of signature objects, including nested signatures
 * carried as unsigned attributes. While reading, it makes one buffered pass over the file to
 * compute the image checksum and a file digest for each digest algorithm used by the loaded
 * signatures, keeping the checksum field, the authentication field and the existing signature
 * block out of the digests. Callers then add, remove or reorder signatures and call Save, which
 * writes a copy with a rebuilt or stripped signature block and a recomputed header checksum. Open
 * must come before edits and Save, and Close releases all per-file state and the stream when it is
 * owned.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.IO;

using SBUtils;
using SBX509;
using SBTypes;
using SBHashFunction;
using SBLists;
using SBPKCS7Utils;
using SBCryptoProv;
using SBBaseClasses;
using static SBUtils.__Global;
using static SBStreams.__Global;
namespace SBAuthenticode
{
	/// <summary>
	/// A manager class allows to sign and verify Microsoft Authenticode signatures.
	/// </summary>
	[PopulateAsyncMethods(true)]
	public partial class TElAuthenticodeManager : TSBControlBase
	{
		/// <summary>
		/// Checksum computed at open over the whole file except the stored checksum field; exposed
		/// through ActualChecksum.
		/// </summary>
		protected internal uint FActualChecksum;
        /// <summary>
        /// Lives for the object's lifetime and is only cleared by Clear; it is fed the same regions
        /// as the file digests, so SaveUnsignedFile can finish it to get the checksum of a file
        /// without its signature block.
        /// </summary>
        protected internal TElAuthenticodeChecksum FBaseChecksum;
        /// <summary>
        /// Scratch buffer sized to FBufferSize at the start of each streaming pass and released in
        /// its finally block; CalcPart and CopyStreamPart read chunks no longer than it.
        /// </summary>
        protected internal byte[] FBuffer;
        protected internal int FBufferSize;
        /// <summary>
        /// Zero bytes appended when an unsigned file is signed, so the new block starts on a
        /// 16-byte boundary; set by CalcPadding.
        /// </summary>
        protected internal byte[] FPadding;
		/// <summary>
		/// 0 for 32-bit images and 16 for 64-bit ones; added to the offset of the authentication
		/// field, which sits 16 bytes later in the 64-bit header.
		/// </summary>
		protected internal uint FPEDelta64Bit;
		/// <summary>
		/// File offset of the PE stamp; zero means no file is loaded, which CheckLoaded relies on.
		/// </summary>
		protected internal uint FPEHeaderOffset;
        /// <summary>
        /// Offset and size of the signature block as read from the authentication field; an offset
        /// of 0 means unsigned, and the size is then forced to 0.
        /// </summary>
        protected internal uint FPESignatureOffset;
		protected internal uint FPESignatureSize;
        /// <summary>
        /// True before any file is opened; after opening, true only when a signature block exists
        /// but does not end exactly at the end of the stream.
        /// </summary>
        protected internal bool FReadOnly;
		/// <summary>
		/// Ordered list of TElAuthenticodeSignature; on save, index 0 is written as the outer
		/// signature and every later entry is nested inside it.
		/// </summary>
		protected internal ArrayList FSignatures;
		/// <summary>
		/// Value read from the header checksum field at open.
		/// </summary>
		protected internal uint FSpecifiedChecksum;
        /// <summary>
        /// When FStreamOwned is set (the file-name overload of Open), Clear frees the stream;
        /// otherwise only the reference is dropped.
        /// </summary>
        protected internal Stream FStream;
        protected internal bool FStreamOwned;

		/// <summary>
		/// Invoked by DoProgress; the handler can cancel the running operation.
		/// </summary>
		protected internal TSBProgressEvent FOnProgress;

        /// <summary>
        /// Each signature after the first is saved on its own, and those byte arrays go to the
        /// first signature's Save, whose output is returned. With one signature, null is passed
        /// instead of a list. Save calls this only when the list is not empty.
        /// </summary>
        protected internal byte[] AssembleSignatures(Stream OriginalStream)
        {
			TElAuthenticodeSignature FirstSignature = FSignatures[0] as TElAuthenticodeSignature;
            TElByteArrayList AdditionalSignatures = null;
            try
            {
				if (FSignatures.Count > 1)
                {
                    AdditionalSignatures = new TElByteArrayList();
                    for (int i = 1; i < FSignatures.Count; i++)
                    {
						byte[] AdditionalSignature = (FSignatures[i] as TElAuthenticodeSignature).Save(null, false);
                        AdditionalSignatures.Add(AdditionalSignature);
                        ReleaseArray(ref AdditionalSignature);
                    }
                }
                return FirstSignature.Save(AdditionalSignatures, true);
            }
            finally
            {
                // C# ref arguments need an exact type match, so the typed variable is copied into
                // an object variable, passed to FreeAndNil and cast back; the same pattern recurs
                // throughout.
                object copy_AdditionalSignatures;
				copy_AdditionalSignatures = AdditionalSignatures;
				FreeAndNil(ref copy_AdditionalSignatures);
				AdditionalSignatures = (TElByteArrayList)copy_AdditionalSignatures;
            }
        }

        /// <summary>
        /// Feeds one byte range to each non-null sink; callers pass null checksums or an empty hash
        /// array to keep a region out of the base checksum or the digests.
        /// </summary>
        protected internal void CalcBuffer(byte[] Buffer, int Offset, int Size, TElAuthenticodeChecksum Checksum1, TElAuthenticodeChecksum Checksum2,
                                   TElHashFunction[] Hashes)
        {
            if (Checksum1 != null)
                Checksum1.Update(Buffer, Offset, Size);
            if (Checksum2 != null)
                Checksum2.Update(Buffer, Offset, Size);
            
            if (Hashes != null)
                for (int i = 0; i < Hashes.Length; i++)
                    if (Hashes[i] != null)
                        Hashes[i].Update(Buffer, Offset, Size);
        }

        /// <summary>
        /// Whole-array form; a null buffer becomes a zero-length update.
        /// </summary>
        protected internal void CalcBuffer(byte[] Buffer, TElAuthenticodeChecksum Checksum1, TElAuthenticodeChecksum Checksum2, TElHashFunction[] Hashes)
        {
			CalcBuffer(Buffer, 0, (Buffer != null) ? Buffer.Length : 0, Checksum1, Checksum2, Hashes);
        }

        /// <summary>
        /// Only an unsigned file gets padding, sized to bring the stream length up to a multiple of
        /// 16. Example: 1000 bytes gives 1000 &amp; 0x0F = 8, so 8 zero bytes make it 1008; 1024
        /// bytes gives no padding.
        /// </summary>
        protected internal void CalcPadding()
        {
            if (FPESignatureOffset == 0)
            {
				uint StreamSize1 = (uint)StreamSize(FStream);
                uint delta = StreamSize1 & 0x0F;
                if (delta == 0)
                    SetLength(ref FPadding, 0);
                else
                {
                    SetLength(ref FPadding, 16 - (int)delta);
					FillChar(FPadding, 0, (byte)((FPadding != null) ? FPadding.Length : 0), 0);
                }
            }
        }

        /// <summary>
        /// Reads from the current position up to ToPosition in chunks of at most FBuffer's length,
        /// feeds them to the sinks and reports progress against Total. Example: from 0 to 250000
        /// with a 102400-byte buffer gives chunks of 102400, 102400 and 45200. Nothing happens if
        /// the stream is already at or past ToPosition.
        /// </summary>
        protected internal void CalcPart(Stream Stream, long ToPosition, long Total, TElAuthenticodeChecksum Checksum1, TElAuthenticodeChecksum Checksum2,
                                 TElHashFunction[] Hashes)
        {
            int Remains = (int)((long)(ToPosition - StreamPosition(Stream)));
			while (Remains > 0)
			{
				int Portion;
				Portion = (int)Min(Remains, (FBuffer != null) ? FBuffer.Length : 0);
				StreamRead(Stream, ref FBuffer, 0, Portion);
				CalcBuffer(FBuffer, 0, Portion, Checksum1, Checksum2, Hashes);
				Remains -= Portion;
				// ToPosition - Remains is the absolute position reached so far.
				DoProgress(ToPosition - Remains, Total);
			}
        }

        /// <summary>
        /// Creates one hash object per distinct file digest algorithm among the loaded signatures,
        /// runs a single pass over the file, then stores the actual checksum and the finished
        /// digests.
        /// </summary>
        protected internal void CalcStream(Stream Stream)
        {
            TElHashFunction[] Hashes;
			// Indexed by enum value, like FDigests; each entry holds the slot in Hashes, or -1
			// when no signature uses that algorithm.
			int[] HashIndexes = new int[11];
			int HashCount = 0;
			TSBAuthenticodeDigestAlgorithm DigestAlgorithm;

			if (FSignatures.Count == 0)
				Hashes = new TElHashFunction[0];
			else
			{
				for (DigestAlgorithm = TSBAuthenticodeDigestAlgorithm.acdUnknown; DigestAlgorithm <= TSBAuthenticodeDigestAlgorithm.acdSHA3_512; DigestAlgorithm++)
					HashIndexes[(int)DigestAlgorithm] = -1;
				// Example: signatures using SHA256, SHA1 and SHA256 set HashIndexes[SHA256] = 0
				// and HashIndexes[SHA1] = 1, with HashCount 2, so one pass feeds two hashes.
				for (int i = 0; i < FSignatures.Count; i++)
				{
					DigestAlgorithm = (FSignatures[i] as TElAuthenticodeSignature).FileDigestAlgorithm;
					if (HashIndexes[(int)DigestAlgorithm] < 0)
					{
						HashIndexes[(int)DigestAlgorithm] = HashCount;
						HashCount++;
					}
				}
				Hashes = new TElHashFunction[HashCount];
			}

            TElAuthenticodeChecksum Checksum = new TElAuthenticodeChecksum();
            try
            {
				if (Hashes.Length != 0)
				{
					for (DigestAlgorithm = TSBAuthenticodeDigestAlgorithm.acdUnknown; DigestAlgorithm <= TSBAuthenticodeDigestAlgorithm.acdSHA3_512; DigestAlgorithm++)
						if (HashIndexes[(int)DigestAlgorithm] >= 0)
							Hashes[HashIndexes[(int)DigestAlgorithm]] = new TElHashFunction(__Global.GetDigestAlgorithm(DigestAlgorithm), (TElCustomCryptoProvider)null);
				}

                // CalcBaseChecksum is true, so FBaseChecksum is accumulated in the same pass.
                CalcStream(Stream, Checksum, true, Hashes);
                FActualChecksum = Checksum.Finish((uint)StreamSize(Stream));
                
				// Results go into FDigests, keyed by each hash's algorithm.
				FinishHashes(Hashes);
            }
            finally
            {
                if (Hashes != null)
                    for (int i = 0; i < Hashes.Length; i++)
                    {
						object copy_Hashes;
						copy_Hashes = Hashes[i];
						FreeAndNil(ref copy_Hashes);
						Hashes[i] = (TElHashFunction)copy_Hashes;
                    }

                object copy_Checksum;
				copy_Checksum = Checksum;
				FreeAndNil(ref copy_Checksum);
				Checksum = (TElAuthenticodeChecksum)copy_Checksum;
            }
        }

        /// <summary>
        /// Visits the file in fixed consecutive regions. The checksum field is skipped entirely,
        /// and the authentication field and any old signature block go only to Checksum. So
        /// Checksum covers everything but the checksum field, while the base checksum and the
        /// digests also leave out the authentication field and the signature block.
        /// </summary>
        protected internal void CalcStream(Stream Stream, TElAuthenticodeChecksum Checksum, bool CalcBaseChecksum, TElHashFunction[] Hashes)
        {
            SetLength(ref FBuffer, FBufferSize);
            try
            {
                TElAuthenticodeChecksum baseChecksum;
                if (CalcBaseChecksum)
                    baseChecksum = FBaseChecksum;
                else
                    baseChecksum = null;
                TElHashFunction[] skipHashes = new TElHashFunction[0];
                StreamRewind(Stream);
                long streamSize = StreamSize(Stream);
                DoProgress(0, streamSize);
                // Each CalcPart continues from where the previous read stopped, so these calls
                // must stay in this order.
                CalcPart(Stream, FPEHeaderOffset + 88, streamSize, Checksum, baseChecksum, Hashes);// header before ChecksumField
                StreamSkip(Stream, 4);
                CalcPart(Stream, FPEHeaderOffset + FPEDelta64Bit + 152, streamSize, Checksum, baseChecksum, Hashes);//header before authentication field
                // The empty skipHashes array keeps the 8-byte authentication field out of the
                // digests.
                CalcPart(Stream, FPEHeaderOffset + FPEDelta64Bit + 152 + 8, streamSize, Checksum, null, skipHashes);
                if (FPESignatureOffset == 0)
                {
                    CalcPart(Stream, StreamSize(Stream), streamSize, Checksum, baseChecksum, Hashes);
					// Padding is hashed but not checksummed here, because it is not yet part of
					// the file.
					if (((FPadding != null) ? FPadding.Length : 0) != 0)
                        CalcBuffer(FPadding, null, null, Hashes);
                }
                else
                {
                    CalcPart(Stream, FPESignatureOffset, streamSize, Checksum, baseChecksum, Hashes);
                    // From the signature block to the end of the file, only Checksum sees the
                    // bytes.
                    CalcPart(Stream, StreamSize(Stream), streamSize, Checksum, null, skipHashes);
                }
            }
            finally
            {
				ReleaseArray(ref FBuffer);
            }
        }

        /// <summary>
        /// Throws unless a stream is set and a PE header offset was read.
        /// </summary>
        protected internal void CheckLoaded()
        {
			if ((FStream == null) || (FPEHeaderOffset == 0))
			{
				throw new EElAuthenticodeError(9224, "No PE file open");
			}
        }

        /// <summary>
        /// Called before edits that would change an existing signature block.
        /// </summary>
        protected internal void CheckReadOnly()
        {
            if (FReadOnly)
                throw new EElAuthenticodeError(9225, "Authenticode block is not at the file end so, it's not safe to remove it");
        }

        /// <summary>
        /// Resets all per-file state to the constructor's values; FBaseChecksum is cleared rather
        /// than freed because it is reused by the next Open.
        /// </summary>
        protected internal void Clear()
        {
            // Clearing results - performed by Open
			ClearSignatures();
            ClearDigests();
			FActualChecksum = 0;
			// Clearing base checksum
			FBaseChecksum.Clear();
			// Clearing structures
			ReleaseArray(ref FBuffer);
			ReleaseArray(ref FPadding);
			FPEDelta64Bit = 0;
			FPEHeaderOffset = 0;
            FPESignatureOffset = 0;
			FPESignatureSize = 0;
            FReadOnly = true;
			FSpecifiedChecksum = 0;
			// Closing source stream
			if (FStreamOwned)
			{
				object copy_FStream;
				copy_FStream = FStream;
				FreeAndNil(ref copy_FStream);
				FStream = (Stream)copy_FStream;
			}
			else FStream = null;
        }

		/// <summary>
		/// Drops every cached digest so GetDigest recomputes it on demand.
		/// </summary>
		protected internal void ClearDigests()
        {
			for (TSBAuthenticodeDigestAlgorithm DigestAlgorithm = TSBAuthenticodeDigestAlgorithm.acdUnknown; DigestAlgorithm <= TSBAuthenticodeDigestAlgorithm.acdSHA3_512; DigestAlgorithm++)
				ReleaseArray(ref FDigests[(int)DigestAlgorithm]);
        }

        /// <summary>
        /// Frees each signature object, then empties the list.
        /// </summary>
        protected internal void ClearSignatures()
        {
            TElAuthenticodeSignature s;
			for (int i = 0; i < FSignatures.Count; i++)
			{
			    s = FSignatures[i] as TElAuthenticodeSignature;
			    FSignatures[i] = null;
				object copy_s;
				copy_s = s;
				FreeAndNil(ref copy_s);
				s = (TElAuthenticodeSignature)copy_s;
			}

			FSignatures.Clear();
        }

        /// <summary>
        /// Works like CalcPart but writes each chunk to ToStream and updates at most one checksum;
        /// copying runs from FromStream's current position up to EndPosition.
        /// </summary>
        protected internal void CopyStreamPart(Stream FromStream, Stream ToStream, long EndPosition, long Total, TElAuthenticodeChecksum Checksum)
        {
            int Remains = (int)(EndPosition - StreamPosition(FromStream));
            while (Remains > 0)
            {
                int Portion;
                Portion = (int)Min(Remains, (FBuffer != null) ? FBuffer.Length : 0);
                StreamRead(FromStream, ref FBuffer, 0, Portion);
                if (Checksum != null)
                    Checksum.Update(FBuffer, 0, Portion);
                StreamWrite(ToStream, FBuffer, 0, Portion);
                Remains -= Portion;
                DoProgress(EndPosition - Remains, Total);
            }
        }

		/// <summary>
		/// The handler gets (Total, Current); if it sets Cancel, error 9218 propagates out of the
		/// current read or save loop, and the finally blocks still release the buffer.
		/// </summary>
		protected internal void DoProgress(long Current, long Total)
		{
			bool Cancel = false;
			if (FOnProgress != null)
			{
				FOnProgress(this, Total, Current, ref Cancel);
				if (Cancel)
				{
					throw new EElAuthenticodeError(9218, "Operation cancelled");
				}
			}
		}

		/// <summary>
		/// Maps each non-null hash's algorithm back to the enum and replaces the cached digest; a
		/// null or empty array does nothing.
		/// </summary>
		protected internal void FinishHashes(TElHashFunction[] Hashes)
        {
			int count;
			TSBAuthenticodeDigestAlgorithm DigestAlgorithm;

			if (Hashes == null)
				return;
			count = Hashes.Length;
			if (count == 0)
				return;
			count--;
            for (int i = 0; i <= count; i++)
				if (Hashes[i] != null)
				{
					DigestAlgorithm = __Global.GetAuthenticodeDigestAlgorithm(Hashes[i].Algorithm);
					ReleaseArray(ref FDigests[(int)DigestAlgorithm]);
					FDigests[(int)DigestAlgorithm] = Hashes[i].Finish();
				}
        }

        /// <summary>
        /// Returns a copy of the cached digest, computing it with its own pass when no loaded
        /// signature used that algorithm. That pass uses null checksums, so ActualChecksum and
        /// FBaseChecksum are untouched. Cloning keeps callers from changing the cache.
        /// </summary>
        protected internal byte[] GetDigest(TSBAuthenticodeDigestAlgorithm DigestAlgorithm)
        {
			TElHashFunction[] Hashes;
			object copy_Hashes;
			if (DigestAlgorithm == TSBAuthenticodeDigestAlgorithm.acdUnknown)
				throw new EElAuthenticodeError(9217, "Invalid algorithm or unsupported algorithm");
			if (((FDigests[(int)DigestAlgorithm] != null) ? FDigests[(int)DigestAlgorithm].Length : 0) == 0)
			{
				Hashes = new TElHashFunction[1];
				Hashes[0] = new TElHashFunction(__Global.GetDigestAlgorithm(DigestAlgorithm), (TElCustomCryptoProvider)null);
				try
				{
					CalcStream(FStream, null, false, Hashes);
					FDigests[(int)DigestAlgorithm] = Hashes[0].Finish();
				}
				finally
				{
					copy_Hashes = Hashes[0];
					FreeAndNil(ref copy_Hashes);
					Hashes[0] = (TElHashFunction)copy_Hashes;
				}
			}
			byte[] result = CloneArray(FDigests[(int)DigestAlgorithm]);
			return result;   
        }

        /// <summary>
        /// The index is not checked here; an out-of-range index raises the ArrayList exception.
        /// </summary>
        protected internal TElAuthenticodeSignature GetSignature(int Index)
        {
			TElAuthenticodeSignature result = FSignatures[Index] as TElAuthenticodeSignature;
			return result;
        }

        protected internal int GetSignatureCount()
        {
			int result = FSignatures.Count;
			return result;
        }

        /// <summary>
        /// Each entry of Storage is one nested signature encoding. It is copied into a fresh memory
        /// stream and loaded with the flag false, whereas the outer signature uses true. On failure
        /// the signature is taken out of the list and freed, and DefaultExceptionHandler decides
        /// whether to rethrow or skip that entry.
        /// </summary>
        protected internal void LoadNestedAuthenticode(TElByteArrayList Storage)
        {
			if (Storage.Count == 0)
				return;
			TElAuthenticodeSignature Signature;
			MemoryStream tmpStream = null;
			for (int i = 0; i < Storage.Count; i++)
			{
			    tmpStream = new MemoryStream();
			    try
			    {
			        StreamWrite(tmpStream, Storage[i], 0, (Storage[i] != null) ? Storage[i].Length : 0);
			        StreamRewind(tmpStream);
			        Signature = new TElAuthenticodeSignature(this);
			        try
			        {
			            FSignatures.Add(Signature);
			            Signature.Load(tmpStream, false);
						// After a successful Load the local reference is dropped, so the outer
						// handler will not free that stream.
						tmpStream = null;
			        }
			        catch (Exception E)
			        {
			            FSignatures.Remove(Signature);
			            object copy_Signature;
			            copy_Signature = Signature;
			            FreeAndNil(ref copy_Signature);
			            Signature = (TElAuthenticodeSignature)copy_Signature;
			            if (SBBaseClasses.__Global.DefaultExceptionHandler(E, this.InternalObjectID))
			                throw;
			        }
			    }
			    catch (Exception)
			    {
			        // Frees the stream only if it is still held locally, then rethrows.
			        object copy_tmpStream;
			        copy_tmpStream = tmpStream;
			        FreeAndNil(ref copy_tmpStream);
			        tmpStream = (MemoryStream)copy_tmpStream;
			        throw;
			    }
			}
        }

        /// <summary>
        /// Signatures not in the list are ignored, and the target is clamped into range. Example
        /// with 3 signatures: -3 becomes 0 and 10 becomes 2.
        /// </summary>
        protected internal void MoveSignature(TElAuthenticodeSignature Signature, int NewIndex)
        {
			int Index;
			Index = FSignatures.IndexOf(Signature);
			if (Index < 0)
				return;
			if (NewIndex < 0)
				NewIndex = 0;
			else
				if (NewIndex >= FSignatures.Count)
					NewIndex = FSignatures.Count - 1;
			MoveSignature(Index, NewIndex);
        }

		/// <summary>
		/// Removal happens before insertion, so NewIndex is a position in the final list. Example:
		/// [A,B,C] moving 0 to 2 gives [B,C,A]. The read-only check runs only for a real move.
		/// </summary>
		public void MoveSignature(int CurrentIndex, int NewIndex)
        {
			TElAuthenticodeSignature Signature;
			if (CurrentIndex == NewIndex)
				return;
			CheckReadOnly();
			Signature = this[CurrentIndex];
			FSignatures.RemoveAt(CurrentIndex);
			FSignatures.Insert(NewIndex, Signature);
        }

        /// <summary>
        /// The buffer is the whole block from the file: a 4-byte length that must equal the buffer
        /// size exactly, a 4-byte magic value, then the signature encoding. The encoding becomes
        /// the outer signature. Each nested-signature attribute is then loaded as a separate list
        /// entry and removed from the outer signature, so nested signatures exist only as list
        /// entries, which AssembleSignatures re-embeds on save.
        /// </summary>
        protected internal void ParseAuthenticode(byte[] Buffer)
        {
            if (((Buffer != null) ? Buffer.Length : 0) <= 8)
                throw new EElAuthenticodeError(9223, "Signature section is too small, so it must be corrupted"); //there must be "magic" after the first DWORD, and no partial structures allowed
            uint size = __Global.BytesToUInt32(Buffer, 0);
            if (size != ((Buffer != null) ? Buffer.Length : 0)) //partial structures not allowed
                throw new EElAuthenticodeError(9223, "Actual signature size differs from the size stored in the signature");
            if (__Global.BytesToUInt32(Buffer, 4) != 0x00020200) //see above
                throw new EElAuthenticodeError(9223, "There is no \"magic\" number, the signature must be corrupted");
            MemoryStream tmpStream = new MemoryStream();
            TElAuthenticodeSignature tmpSignature;
            try
            {
                // Only the size - 8 bytes after the two header words are handed to the signature
                // loader.
                StreamWrite(tmpStream, Buffer, 8, (int)(size - 8));
                StreamRewind(tmpStream);
                tmpSignature = new TElAuthenticodeSignature(this);
                try
                {
                    tmpSignature.Load(tmpStream, true);
					tmpStream = null;
					FSignatures.Add(tmpSignature);
                }
                catch (Exception)
                {
                    object copy_tmpSignature;
					copy_tmpSignature = tmpSignature;
					FreeAndNil(ref copy_tmpSignature);
					tmpSignature = (TElAuthenticodeSignature)copy_tmpSignature;
                    throw;
                }
            }
            finally
            {
				object copy_tmpStream;
				copy_tmpStream = tmpStream;
				FreeAndNil(ref copy_tmpStream);
				tmpStream = (MemoryStream)copy_tmpStream;
            }
            TElPKCS7Attributes customUnsignedAttributes;
            customUnsignedAttributes = tmpSignature.FMessage[0].CustomUnsignedAttributes;
            int i = 0;
            // i advances only when nothing was removed, so after Remove the same index is examined
            // again.
            while (i < customUnsignedAttributes.Count)
                if (!CompareContent(customUnsignedAttributes[i], SBConstants.__Global.SB_OID_SPC_NESTED_SIGNATURE))
                    i++;
                else
                {
                    LoadNestedAuthenticode(customUnsignedAttributes.get_Values(i));
                    customUnsignedAttributes.Remove(i);
                }
        }

        protected internal bool ReadStream(Stream Stream)
        {
            byte[] Buffer = null;
			CheckLicenseKey();
			if ((SwSLicenseKeySet() && !SwSPackageIncluded(1)))
			{
				throw new SBBaseClasses.EElLicenseError("Your SecureBlackbox license key doesn't enable the requested functionality. Please check if you have a license for the components that you are trying to use.");
			}
			if (1u - GetTimeLen() != 0)
				__Global.TickCounter();
			bool Result = false;
			// Anything shorter than 64 bytes cannot hold the DOS header up to its PE-offset field
			// at 60.
			if (StreamSize(Stream) < 64)
				throw new EElAuthenticodeError(9219, "File size is too small, so it is not a correct EXE-file");
			SetLength(ref Buffer, 4);
			StreamRead(Stream, ref Buffer, 0, 2);
			// These are the 'M' and 'Z' bytes of the MZ stamp.
			if ((Buffer[0] != 77) || (Buffer[1] != 90))
				throw new EElAuthenticodeError(9220, "The file seems not to be a valid EXE-file as it doesn't contain a correct MZ stamp");
			// The 32-bit little-endian value at offset 60 is the file offset of the PE header.
			StreamSetPosition(Stream, 60);
			StreamRead(Stream, ref Buffer, 0, 4);
			FPEHeaderOffset = __Global.BytesToUInt32(Buffer, 0);
			if (FPEHeaderOffset + 160 > StreamSize(Stream))
				throw new EElAuthenticodeError(9221, "PE header offset {0} is greater then file size {1}", (int)(FPEHeaderOffset + 160), (int)StreamSize(Stream)); // at least part of PE header (up to Checksum field) must fit in file
			StreamSetPosition(Stream, FPEHeaderOffset);
			StreamRead(Stream, ref Buffer, 0, 4);
			// This is the four-byte stamp "PE" followed by two zero bytes.
			if ((Buffer[0] != 80) || (Buffer[1] != 69) || (Buffer[2] != 0) || (Buffer[3] != 0))
				throw new EElAuthenticodeError(9221, "The file seems not to be a valid PE-file as it doesn't contain a correct PE stamp");
			if (StreamPosition(Stream) + 20 >= StreamSize(Stream))
				throw new EElAuthenticodeError(9219, "File size is too small, so it is not a correct EXE-file");
			// Skips the 20-byte file header to read the first two bytes of the optional header.
			// Bytes 0x0B,0x02 mark a 64-bit image. Example: with the header at 0x80, the
			// authentication field is at 0x118 for 32-bit and 0x128 for 64-bit.
			StreamSetPosition(Stream, StreamPosition(Stream) + 20);
			StreamRead(Stream, ref Buffer, 0, 2);
			if ((Buffer[0] == 0xB) && (Buffer[1] == 0x02))
				FPEDelta64Bit = 0x10;
			// Get checksum
			StreamSetPosition(Stream, FPEHeaderOffset + 88);
			StreamRead(Stream, ref Buffer, 0, 4);
			FSpecifiedChecksum = __Global.BytesToUInt32(Buffer, 0);
			// Check if authenticode exists
			StreamSetPosition(Stream, FPEHeaderOffset + 152 + FPEDelta64Bit);
			StreamRead(Stream, ref Buffer, 0, 4);
			FPESignatureOffset = __Global.BytesToUInt32(Buffer, 0);
			StreamRead(Stream, ref Buffer, 0, 4);
			FPESignatureSize = __Global.BytesToUInt32(Buffer, 0);
			// Offset 0 means unsigned; otherwise the size must be non-zero and the block must lie
			// within the file.
			if (FPESignatureOffset == 0)
				FPESignatureSize = 0;
			else
				if ((FPESignatureSize == 0) || (FPESignatureOffset + FPESignatureSize > StreamSize(Stream)))
					throw new EElAuthenticodeError(9223, "Signature parameters are invalid");
			// Parse Authenticode
			if (FPESignatureOffset != 0)
			{
				StreamSetPosition(Stream, FPESignatureOffset);
				SetLength(ref Buffer, (int)FPESignatureSize);
				StreamRead(Stream, ref Buffer, 0, (int)FPESignatureSize);
				ParseAuthenticode(Buffer);
				Result = true;
			}
			// Close
			ReleaseArray(ref Buffer);
			// Example: with a 5000-byte file and a block at 4000, size 1000 leaves the file
			// editable and size 800 makes it read-only. Unsigned files are never read-only.
			FReadOnly = (Result) && (FPESignatureOffset + FPESignatureSize != StreamSize(Stream));
			// Calculate checksum and digests
			CalcPadding();
			CalcStream(Stream);
            return Result;
        }

        /// <summary>
        /// Removes and frees the signature without a read-only check; the public overload performs
        /// that check.
        /// </summary>
        protected internal void RemoveSignature(TElAuthenticodeSignature Signature)
        {
            FSignatures.Remove(Signature);
			object copy_Signature;
			copy_Signature = Signature;
			FreeAndNil(ref copy_Signature);
			Signature = (TElAuthenticodeSignature)copy_Signature;
        }

		public void RemoveSignature(int Index)
        {
			CheckReadOnly();
			RemoveSignature(this[Index]);
        }

        /// <summary>
        /// With NewAuthenticode, copies the whole original and appends the padding and a new block.
        /// Otherwise it copies up to the old block's offset and writes the new block there,
        /// dropping the old one. The checksum covers every written byte except the checksum field
        /// and is patched in by seeking back, so NewStream must be seekable.
        /// </summary>
        protected internal void SaveSignedFile(Stream OriginalStream, Stream NewStream, bool NewAuthenticode)
        {
			byte[] Signature = AssembleSignatures(OriginalStream);
			TElAuthenticodeChecksum Checksum;
			uint NewSignatureOffset, NewSignatureSize;
			if (NewAuthenticode)
				NewSignatureOffset = (uint)StreamSize(OriginalStream) + (uint)((FPadding != null) ? FPadding.Length : 0);
			else
				NewSignatureOffset = FPESignatureOffset;
			// The 8 extra bytes are the length and magic words written before the signature; a
			// 3000-byte signature is recorded as 3008 both in the authentication field and in the
			// block header.
			NewSignatureSize = (uint)((Signature != null) ? Signature.Length : 0) + 8;
			// Calculating new checksum
			SetLength(ref FBuffer, FBufferSize);
			Checksum = new TElAuthenticodeChecksum();
			try
			{
				byte[] Tmp;
				long StreamSize;

				StreamRewind(OriginalStream);
				// The final output length, used as the progress total and as the length given to
				// Checksum.Finish.
				StreamSize = NewSignatureOffset + NewSignatureSize;
				DoProgress(0, StreamSize);
				// Header before checksum
				CopyStreamPart(OriginalStream, NewStream, FPEHeaderOffset + 88, StreamSize, Checksum);
				StreamSkip(OriginalStream, 4);
				// A zero placeholder is written for the checksum and kept out of the running
				// checksum; the real value is filled in at the end.
				Tmp = __Global.UInt32ToBytes(0);
				StreamWrite(NewStream, Tmp);
				ReleaseArray(ref Tmp);
				// Header before authenticode
				CopyStreamPart(OriginalStream, NewStream, FPEHeaderOffset + FPEDelta64Bit + 152, StreamSize, Checksum);
				// The old offset and size are skipped and replaced by the new values, which are
				// checksummed.
				StreamSkip(OriginalStream, 8);
				Tmp = __Global.UInt32ToBytes(NewSignatureOffset);
				StreamWrite(NewStream, Tmp);
				Checksum.Update(Tmp);
				ReleaseArray(ref Tmp);
				Tmp = __Global.UInt32ToBytes(NewSignatureSize);
				StreamWrite(NewStream, Tmp);
				Checksum.Update(Tmp);
				ReleaseArray(ref Tmp);				
				if (NewAuthenticode) // adding or updating
				{
					CopyStreamPart(OriginalStream, NewStream, SBStreams.__Global.StreamSize(OriginalStream), StreamSize, Checksum);
					if ((FPadding != null) && (FPadding.Length > 0))
					{
						StreamWrite(NewStream, FPadding);
						Checksum.Update(FPadding);
					}
				}
				else // updating
					CopyStreamPart(OriginalStream, NewStream, NewSignatureOffset, StreamSize, Checksum);
				Tmp = __Global.UInt32ToBytes(NewSignatureSize);
				StreamWrite(NewStream, Tmp);
				Checksum.Update(Tmp);
				ReleaseArray(ref Tmp);
				Tmp = __Global.UInt32ToBytes(0x00020200);
				StreamWrite(NewStream, Tmp);
				Checksum.Update(Tmp);
				ReleaseArray(ref Tmp); 
				// Add signature
				DoProgress(NewSignatureOffset + 8, StreamSize);
				StreamWrite(NewStream, Signature);
				Checksum.Update(Signature);
				// Update checksum
				DoProgress(NewSignatureOffset + NewSignatureSize, StreamSize);
				// Seeks back to the checksum field once every byte has been counted.
				StreamSetPosition(NewStream, FPEHeaderOffset + 88);
				uint temp = Checksum.Finish((uint)StreamSize);
				Tmp = __Global.UInt32ToBytes(temp);
				StreamWrite(NewStream, Tmp);
				ReleaseArray(ref Tmp);
			}
			finally
			{
				object copy_Checksum;
				copy_Checksum = Checksum;
				FreeAndNil(ref copy_Checksum);
				Checksum = (TElAuthenticodeChecksum)copy_Checksum;
				ReleaseArray(ref FBuffer);
				ReleaseArray(ref Signature);
			}
        }

        /// <summary>
        /// Without removal (file unsigned and no signatures), copies the file and patches the
        /// checksum only when the base checksum differs from the stored one. With removal, the
        /// output ends at the old block offset, the authentication field is zeroed, and the
        /// checksum is FBaseChecksum finished with that offset as the length. Both rely on
        /// FBaseChecksum from the pass at open.
        /// </summary>
        protected internal void SaveUnsignedFile(Stream OriginalStream, Stream NewStream, bool RemoveAuthenticode)
        {
			StreamRewind(OriginalStream);
			SetLength(ref FBuffer, FBufferSize);

			try
			{
				uint NewChecksum;
				byte[] Tmp;
				long StreamSize;

				if (!RemoveAuthenticode)
				{
					StreamSize = SBStreams.__Global.StreamSize(OriginalStream);
					DoProgress(0, StreamSize);
					NewChecksum = FBaseChecksum.Finish((uint)SBStreams.__Global.StreamSize(OriginalStream));
					if (NewChecksum == FSpecifiedChecksum)
						CopyStreamPart(OriginalStream, NewStream, SBStreams.__Global.StreamSize(OriginalStream), StreamSize, null);
					else
					{
						CopyStreamPart(OriginalStream, NewStream, FPEHeaderOffset + 88, StreamSize, null);
						Tmp = __Global.UInt32ToBytes(NewChecksum);
						StreamWrite(NewStream, Tmp);
						ReleaseArray(ref Tmp);
						StreamSkip(OriginalStream, 4);
						CopyStreamPart(OriginalStream, NewStream, SBStreams.__Global.StreamSize(OriginalStream), StreamSize, null);
					}
				}
				else
				{
					// The output ends where the old signature block started.
					StreamSize = FPESignatureOffset;
					DoProgress(0, StreamSize);
					NewChecksum = FBaseChecksum.Finish(FPESignatureOffset);
					// Header before checksum
					CopyStreamPart(OriginalStream, NewStream, FPEHeaderOffset + 88, StreamSize, null);
					Tmp = __Global.UInt32ToBytes(NewChecksum);
					StreamWrite(NewStream, Tmp);
					ReleaseArray(ref Tmp);
					StreamSkip(OriginalStream, 4);
					// Header before authentication field
					CopyStreamPart(OriginalStream, NewStream, FPEHeaderOffset + FPEDelta64Bit + 152, StreamSize, null);
					// The same zero word is written twice, clearing both the offset and the size.
					Tmp = __Global.UInt32ToBytes(0);
					StreamWrite(NewStream, Tmp);
					StreamWrite(NewStream, Tmp);
					ReleaseArray(ref Tmp);
					StreamSkip(OriginalStream, 8);
					// Content of PE file
					CopyStreamPart(OriginalStream, NewStream, FPESignatureOffset, StreamSize, null);
				}
			}
			finally
			{
				ReleaseArray(ref FBuffer);
			}
        }

		/// <summary>
		/// Cached file digests indexed by digest-algorithm enum value; filled by FinishHashes and
		/// GetDigest, emptied by ClearDigests.
		/// </summary>
		protected internal byte[][] FDigests = new byte[11][];

        /// <summary>
        /// The 102400-byte buffer size matches the DefaultValue on BufferSize.
        /// </summary>
        public TElAuthenticodeManager() : base()
        {
            FActualChecksum = 0;
            FBaseChecksum = new TElAuthenticodeChecksum();
            SetLength(ref FBuffer, 0);
            FBufferSize = 102400;
            SetLength(ref FPadding, 0);
            FPEDelta64Bit = 0;
            FPEHeaderOffset = 0;
            FPESignatureOffset = 0;
            FPESignatureSize = 0;
            FReadOnly = true;
            FSignatures = new ArrayList();
            FSpecifiedChecksum = 0;
            FStream = null;
            FStreamOwned = false;
        }

        /// <summary>
        /// Clear runs first so signatures and an owned stream are freed before the list and the
        /// base checksum.
        /// </summary>
        public override void Destroy()
        {
			Clear();
			object copy_FSignatures;
			copy_FSignatures = FSignatures;
			FreeAndNil(ref copy_FSignatures);
			FSignatures = (ArrayList)copy_FSignatures;
			object copy_FBaseChecksum;
			copy_FBaseChecksum = FBaseChecksum;
			FreeAndNil(ref copy_FBaseChecksum);
			FBaseChecksum = (TElAuthenticodeChecksum)copy_FBaseChecksum;
			base.Destroy();
        }

        /// <summary>
        /// Validates the arguments, then builds and computes the signature at once; on failure it
        /// is freed and never added. New signatures go to the end of the list, so beside existing
        /// ones they are saved as nested unless moved to index 0.
        /// </summary>
        public TElAuthenticodeSignature AddSignature(TSBAuthenticodeDigestAlgorithm DigestAlgorithm, TElX509Certificate SigningCertificate,
                                                      TSBAuthenticodeStatementType StatementType, string Description, string URL, DateTime ClaimedSigningTime)
        {
			CheckLoaded();
			CheckReadOnly();
			if (DigestAlgorithm == TSBAuthenticodeDigestAlgorithm.acdUnknown)
				throw new EElAuthenticodeError(9217, "Invalid algorithm or unsupported algorithm");
			if (StatementType == TSBAuthenticodeStatementType.acsUnknown)
				throw new EElAuthenticodeError(9217, "Statement type cannot have \"unknown\" value");
			if (SigningCertificate == null)
				throw new EElAuthenticodeError(9217, "Signing certificate cannot be null/nil");
			if (!SigningCertificate.PrivateKeyExists)
				throw new EElAuthenticodeError(9217, "The signing certificate must have its private key available");
			TElAuthenticodeSignature Signature = new TElAuthenticodeSignature(this);
			try
			{
				Signature.Init(DigestAlgorithm, SigningCertificate, StatementType, Description, URL, ClaimedSigningTime);
				Signature.CalcSignature();
			}
			catch (Exception)
			{
				object copy_Signature;
				copy_Signature = Signature;
				FreeAndNil(ref copy_Signature);
				Signature = (TElAuthenticodeSignature)copy_Signature;
				throw;
			}
			FSignatures.Add(Signature);
			return Signature;
        }

        /// <summary>
        /// Frees every signature; a later Save then strips the block or writes an unsigned copy.
        /// </summary>
        public void RemoveSignatures()
        {
			CheckReadOnly();
			ClearSignatures();
        }

        /// <summary>
        /// The caller keeps ownership of the stream. Returns true only when a signature block was
        /// found and parsed, false for an unsigned PE, and throws for input that fails the header
        /// checks.
        /// </summary>
        public virtual bool Open(Stream Stream)
        {
			Close();
			SBRandom.__Global.SBRndSeed(EmptyArray());
            if (StreamPosition(Stream) != 0)
                StreamRewind(Stream);
            FStream = Stream;
            FStreamOwned = false;
            bool result = ReadStream(Stream);
            return result;
        }

        /// <summary>
        /// The file is opened for reading with read sharing and is owned, so Close frees it.
        /// </summary>
        public virtual bool Open(string FileName)
        {
			Close();
			SBRandom.__Global.SBRndSeed(EmptyArray());
			FStream = new FileStream(FileName, FileMode.Open, FileAccess.Read, FileShare.Read);
			FStreamOwned = true;
			bool result = ReadStream(FStream);
			return result;
        }

        /// <summary>
        /// Picks one of four paths: unsigned with no signatures copies with a checksum fix;
        /// unsigned with signatures appends a block; signed with none strips the block; signed with
        /// some replaces it in place. The read-only check applies only to the two signed cases.
        /// </summary>
        public void Save(Stream NewStream)
        {
			CheckLoaded();
			if (FPESignatureOffset == 0)
			{
				if (FSignatures.Count == 0)
					SaveUnsignedFile(FStream, NewStream, false);
				else
					SaveSignedFile(FStream, NewStream, true);
			}
			else
			{
				CheckReadOnly();
				if (FSignatures.Count == 0)
					SaveUnsignedFile(FStream, NewStream, true);
				else
					SaveSignedFile(FStream, NewStream, false);
			}
        }

        /// <summary>
        /// Creates or truncates the target file and frees the file stream in finally, even when
        /// saving throws.
        /// </summary>
        public void Save(string NewFileName)
        {
			CheckLoaded();
			FileStream fileStream = new FileStream(NewFileName, FileMode.Create, FileAccess.Write, FileShare.Read);
			try
			{
				Save((Stream)(fileStream));
			}
			finally
			{
				object copy_fileStream;
				copy_fileStream = fileStream;
				FreeAndNil(ref copy_fileStream);
				fileStream = (FileStream)copy_fileStream;
			}			
        }

		/// <summary>
		/// Drops all per-file state; the object can then be reused with Open.
		/// </summary>
		public void Close()
        {
            Clear();
        }

        /// <summary>
        /// Can be compared with SpecifiedChecksum to see whether the stored header checksum matches
        /// the file.
        /// </summary>
        public uint ActualChecksum
        {
            get { return FActualChecksum; } 
        }
        
		public bool ReadOnly
        {
            get { return FReadOnly; } 
        }
		
		public int SignatureCount
        {
            get
            {
				int result = GetSignatureCount();
				return result;
            }
        }

		/// <summary>
		/// IndexerName exposes the indexer as "Signatures" to other .NET languages.
		/// </summary>
		[IndexerName("Signatures")]
        public TElAuthenticodeSignature this[int Index]
        {
            get
            {
				TElAuthenticodeSignature result = GetSignature(Index);
				return result;
            }
        }

        public uint SpecifiedChecksum
        {
            get { return FSpecifiedChecksum; } 
        }

		/// <summary>
		/// Read at the start of each streaming pass, so a change takes effect from the next
		/// operation.
		/// </summary>
		[DefaultValue(102400)]
        public int BufferSize
        {
            get { return FBufferSize; }
            set { FBufferSize = value; }
        }

		/// <summary>
		/// Combines or removes delegates on FOnProgress, which DoProgress invokes.
		/// </summary>
		public event TSBProgressEvent OnProgress
		{
			add { FOnProgress = ((TSBProgressEvent)(System.Delegate.Combine(FOnProgress, value))); }
			remove { FOnProgress = ((TSBProgressEvent)(System.Delegate.Remove(FOnProgress, value))); }
		}
	}
}
