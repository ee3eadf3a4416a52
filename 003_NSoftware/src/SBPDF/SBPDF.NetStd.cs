/*
 * Encrypts and decrypts individual PDF strings and streams, and computes a structural digest of a
 * document for signature reference entries. EncryptObject and DecryptObject choose a cipher path
 * from FFilterV and the stream or string method. A per-object key comes from
 * GenerateStreamEncryptionKey, and RC4 or AES-CBC runs through paired Begin, Block and Finalize
 * calls. Those calls share FRC4Context, FCrypto, FKeyMaterial and FSpool, so one object must be
 * finished before the next one begins. CalculateObjectHash drives a recursive walk through
 * HashDocument, HashPages, HashObject and the field, annotation and action hashers, which caches
 * dictionary digests in object Tags and frees them at the end. The Load and Save methods read and
 * write the encryption and signature dictionaries, and the many virtual members return empty
 * defaults for subclasses to override.
 */
using System;
using System.IO;
using Microsoft.Win32.SafeHandles;
using System.Collections;
namespace SBPDF
{
	#region divider83f71b63
	public partial class TElPDFSecurityHandler: SBBaseClasses.TSBControlBase
	{
		/// <summary>
		/// Objects that EncryptObject and DecryptObject leave untouched. LoadBaseDocumentInfo and
		/// InitializeEncryption add the two document ID strings here, LoadBaseEncryptionProps adds
		/// whatever CollectEncryptableObjects returns, and Reset empties it.
		/// </summary>
		internal SBLists.ArrayList FIgnoredObjects;

		/// <summary>
		/// Crypt-filter method for streams. Together with FFilterV it selects the RC4 path, the AES
		/// path or the subclass Block hooks in EncryptObject and DecryptObject.
		/// </summary>
		internal TSBPDFSecurityHandlerEncryptionMethod FStreamEncryptionMethod;

		/// <summary>
		/// Crypt-filter method for strings, kept separate from the stream method so the two can
		/// differ when FFilterV is 4 or 5.
		/// </summary>
		internal TSBPDFSecurityHandlerEncryptionMethod FStringEncryptionMethod;

		/// <summary>
		/// RC4 keystream state. Each BeginEncryptionRC4 or BeginDecryptionRC4 reinitializes it with
		/// a fresh per-object key and the Block calls advance it, so work on two objects must not
		/// interleave.
		/// </summary>
		internal SBRC4.TRC4Context FRC4Context;

		/// <summary>
		/// AES cipher for the object currently being processed. BeginEncryptionAES or
		/// BeginDecryptionAES creates it and the matching Finalize call frees it, so it is null
		/// between objects.
		/// </summary>
		internal SBSymmetricCrypto.TElSymmetricCrypto FCrypto;

		/// <summary>
		/// Key and IV holder attached to FCrypto, with the same lifetime.
		/// </summary>
		internal SBSymmetricCrypto.TElSymmetricKeyMaterial FKeyMaterial;

		/// <summary>
		/// Bytes held for the current AES object. Each AES Begin call empties it, and the Finalize
		/// calls pad or unpad whatever it holds.
		/// </summary>
		internal byte[] FSpool;

		/// <summary>
		/// Every object whose Tag received a cached TElPDFObjectHash during hashing.
		/// CalculateObjectHash walks this list to free those caches.
		/// </summary>
		internal SBLists.ArrayList FHashedObjects;

		/// <summary>
		/// Filter name written to encryption and signature dictionaries instead of GetName when it
		/// is non-empty.
		/// </summary>
		internal string FCustomName;

		/// <summary>
		/// When false, HashPageAnnots hashes only Widget annotations. CalculateObjectHash sets it
		/// for each reference entry.
		/// </summary>
		internal bool FHashAnnots;

		/// <summary>
		/// Owning document, through which the file, catalog, document ID and signature contents are
		/// reached.
		/// </summary>
		protected internal TElPDFDocument FDocument;

		/// <summary>
		/// When false and a metadata stream exists, EncryptObject leaves that stream plain and tags
		/// it with a Crypt filter, and DecryptObject skips it. InitializeEncryption forces it to
		/// true when the catalog has no metadata stream.
		/// </summary>
		protected internal bool FEncryptMetadata;

		/// <summary>
		/// The catalog's Metadata stream, found through the trailer's Root reference, or null when
		/// absent. EncryptObject and DecryptObject compare objects against it by reference.
		/// </summary>
		protected internal SBPDFCore.TElPDFStream FMetadata;

		/// <summary>
		/// String objects holding signature values, filled by the document in LoadBaseDocumentInfo.
		/// DecryptObject skips any string found here.
		/// </summary>
		protected internal SBLists.ArrayList FSigContents;

		/// <summary>
		/// Algorithm code for streams. GetEncryptionAlgorithm maps emV2, emAESV2 and emAESV3 to
		/// 28673, 28677 and 28679, and InitializeEncryption branches on these same values.
		/// </summary>
		protected internal int FStreamEncryptionAlgorithm;

		/// <summary>
		/// Algorithm code for strings, using the same codes. It is passed to key derivation and to
		/// the AES constructor when a string is processed.
		/// </summary>
		protected internal int FStringEncryptionAlgorithm;

		/// <summary>
		/// Key size in bits for streams. The setter accepts only 40 or 128, and only while the
		/// stream algorithm is 28673. InitializeEncryption turns 40 into V 1.
		/// </summary>
		protected internal int FStreamEncryptionKeyBits;

		/// <summary>
		/// Key size in bits for strings, stored separately. InitializeEncryption reads only the
		/// stream setting.
		/// </summary>
		protected internal int FStringEncryptionKeyBits;

		/// <summary>
		/// The encryption dictionary's V value. 1 and 2 select RC4 for everything, 4 selects by the
		/// stream or string method, and 5 selects AESV3 with the file key used directly for every
		/// object.
		/// </summary>
		protected internal int FFilterV;

		/// <summary>
		/// The encryption dictionary's Length in bits, or 40 when the dictionary omits it.
		/// </summary>
		protected internal int FFilterLength;

		/// <summary>
		/// Provider manager passed as is to every hash and AES object created here.
		/// </summary>
		protected internal SBCryptoProv.TElCustomCryptoProviderManager FCryptoProviderManager;

		/// <summary>
		/// Caller-owned value exposed through Tag and not used by the class itself.
		/// </summary>
		protected internal object FTag;

		/// <summary>
		/// Prepares FRC4Context to decrypt one stream or string. The object's kind picks the
		/// algorithm code, GenerateStreamEncryptionKey derives the key, and the key bytes are
		/// released in finally whether or not initialization throws. Any other object kind raises
		/// the not-encrypted error.
		/// </summary>
		internal void BeginDecryptionRC4(SBPDFCore.TElPDFObject Obj)
		{
			TElPDFSecurityHandler __self = this;
			byte[] LKey;

			int LAlgorithm;

			// The code chosen here changes the derived key only when it is 28677, the emAESV2
			// code. On the RC4 path it simply picks the stream or the string setting.
			if (Obj is SBPDFCore.TElPDFStream) LAlgorithm =  FStreamEncryptionAlgorithm; else if (Obj is SBPDFCore.TElPDFString) LAlgorithm =  FStringEncryptionAlgorithm; else throw new EElPDFSecurityHandlerError(721193, "Object is not encrypted");
			LKey =  __self.GenerateStreamEncryptionKey(Obj, LAlgorithm);
			try
			{
				SBRC4.__Global.Initialize(ref FRC4Context, LKey);
			}
			finally
			{
				SBUtils.__Global.ReleaseArray(ref LKey, true);
			}
		}

		/// <summary>
		/// Decrypts InCount bytes from InBuffer at InStartIndex into OutBuffer at OutStartIndex,
		/// using temporary copies and advancing FRC4Context. OutCount is both the available room
		/// and the result. If it is below InCount, nothing is decrypted and false is returned.
		/// OutCount leaves as InCount in every case, so a caller can pass 0 to learn the size. RC4
		/// output matches input length, so 100 bytes in gives 100 out.
		/// </summary>
		internal bool DecryptBlockRC4(byte[] InBuffer, int InStartIndex, int InCount, ref byte[] OutBuffer, int OutStartIndex, ref int OutCount)
		{
			byte[] LInBuffer = null;

			byte[] LOutBuffer = null;

			bool Result;

			if (OutCount >= InCount)
			{
				SBUtils.__Global.SetLength(ref LInBuffer, InCount);
				SBUtils.__Global.SetLength(ref LOutBuffer, InCount);
				try
				{
					SBUtils.__Global.SBMove(InBuffer, InStartIndex, LInBuffer, 0, InCount);
					Result =  SBRC4.__Global.Decrypt(ref FRC4Context, LInBuffer, ref LOutBuffer, (uint)InCount);
					SBUtils.__Global.SBMove(LOutBuffer, 0, OutBuffer, OutStartIndex, InCount);
				}
				finally
				{
					SBUtils.__Global.ReleaseArray(ref LInBuffer);
					SBUtils.__Global.ReleaseArray(ref LOutBuffer);
				}
			}
			else
			Result =  false;
			OutCount =  InCount;
			return Result;
		}

		/// <summary>
		/// Same setup as BeginDecryptionRC4. RC4 uses one keystream in both directions, so only the
		/// following Block call differs.
		/// </summary>
		internal void BeginEncryptionRC4(SBPDFCore.TElPDFObject Obj)
		{
			TElPDFSecurityHandler __self = this;
			byte[] LKey;

			int LAlgorithm;

			if (Obj is SBPDFCore.TElPDFStream) LAlgorithm =  FStreamEncryptionAlgorithm; else if (Obj is SBPDFCore.TElPDFString) LAlgorithm =  FStringEncryptionAlgorithm; else throw new EElPDFSecurityHandlerError(721193, "Object is not encrypted");
			LKey =  __self.GenerateStreamEncryptionKey(Obj, LAlgorithm);
			try
			{
				SBRC4.__Global.Initialize(ref FRC4Context, LKey);
			}
			finally
			{
				SBUtils.__Global.ReleaseArray(ref LKey, true);
			}
		}

		/// <summary>
		/// Encrypting counterpart of DecryptBlockRC4, with the same capacity rule. OutCount below
		/// InCount returns false, and OutCount is set to InCount on return.
		/// </summary>
		internal bool EncryptBlockRC4(byte[] InBuffer, int InStartIndex, int InCount, ref byte[] OutBuffer, int OutStartIndex, ref int OutCount)
		{
			byte[] LInBuffer = null;

			byte[] LOutBuffer = null;

			bool Result;

			if (OutCount >= InCount)
			{
				SBUtils.__Global.SetLength(ref LInBuffer, InCount);
				SBUtils.__Global.SetLength(ref LOutBuffer, InCount);
				try
				{
					SBUtils.__Global.SBMove(InBuffer, InStartIndex, LInBuffer, 0, InCount);
					Result =  SBRC4.__Global.Encrypt(ref FRC4Context, LInBuffer, ref LOutBuffer, (uint)InCount);
					SBUtils.__Global.SBMove(LOutBuffer, 0, OutBuffer, OutStartIndex, InCount);
				}
				finally
				{
					SBUtils.__Global.ReleaseArray(ref LInBuffer);
					SBUtils.__Global.ReleaseArray(ref LOutBuffer);
				}
			}
			else
			Result =  false;
			OutCount =  InCount;
			return Result;
		}

		/// <summary>
		/// Derives the key for one stream or string. With FFilterV 5 it returns the file key from
		/// GenerateEncryptionKey unchanged. Otherwise it appends the object and generation numbers
		/// to the file key, adds four fixed bytes when Alg is 28677, hashes the result with MD5 and
		/// keeps the first min(16, file key length + 5) bytes. A 5-byte file key gives a 10-byte
		/// object key, and a 16-byte file key keeps all 16 digest bytes.
		/// </summary>
		internal byte[] GenerateStreamEncryptionKey(SBPDFCore.TElPDFObject Obj, int Alg)
		{
			SBPDFCore.TElPDFStream LStream;

			SBPDFCore.TElPDFString LStr;

			SBTypes.TMessageDigest128 LDigest;

			byte[] LData;

			int LGeneration = 0;

			int LObject = 0;

			int LSz;

			byte[] Result = null;

			if (FFilterV == 5)
			{
				// The key here does not depend on the object, yet only streams and strings are
				// accepted, matching the other path.
				if (!(Obj is SBPDFCore.TElPDFStream) && !(Obj is SBPDFCore.TElPDFString)) throw new EElPDFSecurityHandlerError(721193, "Object is not encrypted");
				Result =  GenerateEncryptionKey();
				return Result;
			}

			if (Obj is SBPDFCore.TElPDFStream)
			{
				LStream =  Obj as SBPDFCore.TElPDFStream;
				// The numbers come from the nearest enclosing indirect object. A direct object
				// with no indirect ancestor gets 0 and 0.
				GetObjectNumbers(LStream, ref LObject, ref LGeneration);
			}
			else
			if (Obj is SBPDFCore.TElPDFString)
			{
				LStr =  Obj as SBPDFCore.TElPDFString;
				GetObjectNumbers(LStr, ref LObject, ref LGeneration);
			}
			else
			throw new EElPDFSecurityHandlerError(721193, "Object is not encrypted");
			LData =  GenerateEncryptionKey();
			try
			{
				LSz =  LengthOf(LData);
				// Five bytes are added: object number bits 0 to 23, then generation bits 0 to 15,
				// each low byte first. Object 300 with generation 0 adds the bytes 44, 1, 0, 0, 0.
				SBUtils.__Global.SetLength(ref LData, LSz + 5);
				LData[LSz] = (byte)((LObject & 255));
				LData[LSz + 1] = (byte)(((LObject >> 8) & 255));
				LData[LSz + 2] = (byte)(((LObject >> 16) & 255));
				LData[LSz + 3] = (byte)((LGeneration & 255));
				LData[LSz + 4] = (byte)(((LGeneration >> 8) & 255));
				// Only the 28677 code, which GetEncryptionAlgorithm gives for emAESV2, gets these
				// four extra bytes before hashing.
				if (Alg == 28677)
				{
					SBUtils.__Global.SetLength(ref LData, LSz + 9);
					LData[LSz + 5] = 115;
					LData[LSz + 6] = 65;
					LData[LSz + 7] = 108;
					LData[LSz + 8] = 84;
				}

				LDigest =  SBMD.__Global.HashMD5(LData);
			}
			finally
			{
				// The concatenated key material is released in finally even if hashing throws.
				SBUtils.__Global.ReleaseArray(ref LData, true);
			}
			// The length cap uses LSz + 5 even when the four extra bytes were added, so AESV2 keys
			// follow the same size rule as RC4 keys.
			SBUtils.__Global.SetLength(ref Result, (int)SBUtils.__Global.Min(16, LSz + 5));
			SBUtils.__Global.SBMove(SBUtils.__Global.DigestToByteArray128(LDigest), 0, Result, 0, LengthOf(Result));
			return Result;
		}

		/// <summary>
		/// Sets up AES in CBC mode without cipher padding for one object. It frees any cipher left
		/// from an earlier object, builds fresh key material from GenerateStreamEncryptionKey and
		/// the 16-byte IV at IVBuffer[StartIndex], and empties FSpool. FinalizeDecryptionAES strips
		/// the padding itself, which is why the cipher's own padding is off. A Count other than 16
		/// is an internal error. DecryptBlockAES and then FinalizeDecryptionAES must follow for the
		/// same object.
		/// </summary>
		internal void BeginDecryptionAES(SBPDFCore.TElPDFObject Obj, byte[] IVBuffer, int StartIndex, int Count)
		{
			TElPDFSecurityHandler __self = this;
			byte[] LIVBuffer = null;

			int LAlgorithm;

			if (Count != 16) throw new EElPDFSecurityHandlerError(720897, "Internal error {0}", "ElPDFSecurityHandler.BeginDecryptionAES.1");
			if (Obj is SBPDFCore.TElPDFStream) LAlgorithm =  FStreamEncryptionAlgorithm; else if (Obj is SBPDFCore.TElPDFString) LAlgorithm =  FStringEncryptionAlgorithm; else throw new EElPDFSecurityHandlerError(721193, "Object is not encrypted");
            // Frees the cipher and key material of any earlier object that was never finalized,
            // before new ones replace them.
            object __tmp = FKeyMaterial;
            SBUtils.__Global.FreeAndNil(ref __tmp);
            FKeyMaterial =  (SBSymmetricCrypto.TElSymmetricKeyMaterial)__tmp;
            __tmp = FCrypto;
			SBUtils.__Global.FreeAndNil(ref __tmp);
            FCrypto =  (SBSymmetricCrypto.TElSymmetricCrypto)__tmp;
            FKeyMaterial =  new SBSymmetricCrypto.TElSymmetricKeyMaterial((SBCryptoProv.TElCustomCryptoProvider)null);
			FCrypto =  new SBSymmetricCrypto.TElAESSymmetricCrypto(LAlgorithm, SBSymmetricCrypto.TSBSymmetricCryptoMode.cmCBC, FCryptoProviderManager, null);
			FCrypto.KeyMaterial =  FKeyMaterial;
			FCrypto.Padding =  SBSymmetricCrypto.TSBSymmetricCipherPadding.cpNone;
			FKeyMaterial.Key =  __self.GenerateStreamEncryptionKey(Obj, LAlgorithm);
			SBUtils.__Global.SetLength(ref LIVBuffer, 16);
			try
			{
				SBUtils.__Global.SBMove(IVBuffer, StartIndex, LIVBuffer, 0, Count);
				FKeyMaterial.IV =  LIVBuffer;
			}
			finally
			{
				SBUtils.__Global.ReleaseArray(ref LIVBuffer);
			}
			FCrypto.InitializeDecryption();
			SBUtils.__Global.SetLength(ref FSpool, 0);
		}

		/// <summary>
		/// Decrypts the bytes left in FSpool and strips the padding. If FSpool holds more than
		/// OutCount allows, it returns false with OutCount set to the size needed, and a spool that
		/// is not a multiple of 16 is rejected. The last decrypted byte gives the pad length.
		/// Values over 16 are rejected, and the pad length minus one bytes before it must all equal
		/// it. Output ending in 3, 3, 3 reduces OutCount by 3. On success the cipher and key
		/// material are freed, which ends the object.
		/// </summary>
		internal bool FinalizeDecryptionAES(ref byte[] OutBuffer, int OutStartIndex, ref int OutCount)
		{
			int LSpoolSize = LengthOf(FSpool);

			bool Result;

			int LOutputSize;

			int LPaddingLength;

			int LRemLength;

			if (LSpoolSize > OutCount)
			{
				OutCount =  LSpoolSize;
				Result =  false;
				return Result;
			}

			if (LSpoolSize % 16 != 0) throw new EElPDFSecurityHandlerError(721189, "Invalid block cipher padding");
			LOutputSize =  LSpoolSize;
			FCrypto.DecryptUpdate(FSpool, 0, LSpoolSize, ref OutBuffer, OutStartIndex, ref LOutputSize);
			// Index of the last decrypted byte in OutBuffer, the byte that holds the pad length.
			LRemLength = OutStartIndex + LOutputSize - 1;
			LPaddingLength =  OutBuffer[LRemLength];
			if (LPaddingLength > 16) throw new EElPDFSecurityHandlerError(721189, "Invalid block cipher padding");
			int LLast = LPaddingLength- 1;
			int I = 1;
			// Checks the bytes at distances 1 to pad length minus 1 below the last byte. A pad
			// length of 1 checks nothing further.
			if (I <= LLast)
			{
				LLast++;
				do {
					if (OutBuffer[LRemLength - I] != LPaddingLength) throw new EElPDFSecurityHandlerError(721189, "Invalid block cipher padding");
					I++;
				} while (I != LLast);
			}
			OutCount =  LOutputSize - LPaddingLength;
			object __tmp = FKeyMaterial;
			SBUtils.__Global.FreeAndNil(ref __tmp);
			FKeyMaterial =  (SBSymmetricCrypto.TElSymmetricKeyMaterial)__tmp;
			__tmp = FCrypto;
			SBUtils.__Global.FreeAndNil(ref __tmp);
			FCrypto =  (SBSymmetricCrypto.TElSymmetricCrypto)__tmp;
			Result =  true;
			return Result;
		}

		/// <summary>
		/// Encrypting twin of BeginDecryptionAES: the same cipher reset, CBC without padding,
		/// per-object key and 16-byte IV, and an emptied FSpool. Here an object that is neither
		/// stream nor string raises an internal error rather than the not-encrypted error.
		/// EncryptBlockAES and then FinalizeEncryptionAES must follow.
		/// </summary>
		internal void BeginEncryptionAES(SBPDFCore.TElPDFObject Obj, byte[] IVBuffer, int StartIndex, int Count)
		{
			TElPDFSecurityHandler __self = this;
			byte[] LIVBuffer = null;

			int LAlgorithm;

			if (Count != 16) throw new EElPDFSecurityHandlerError(720897, "Internal error {0}", "ElPDFSecurityHandler.BeginEncryptionAES.1");
			if (Obj is SBPDFCore.TElPDFStream) LAlgorithm =  FStreamEncryptionAlgorithm; else if (Obj is SBPDFCore.TElPDFString) LAlgorithm =  FStringEncryptionAlgorithm; else throw new EElPDFSecurityHandlerError(720897, "Internal error {0}", "ElPDFSecurityHandler.BeginEncryptionAES.2");
            object __tmp = FKeyMaterial;
            SBUtils.__Global.FreeAndNil(ref __tmp);
            FKeyMaterial =  (SBSymmetricCrypto.TElSymmetricKeyMaterial)__tmp;
            __tmp = FCrypto;
			SBUtils.__Global.FreeAndNil(ref __tmp);
            FCrypto =  (SBSymmetricCrypto.TElSymmetricCrypto)__tmp;
            FKeyMaterial =  new SBSymmetricCrypto.TElSymmetricKeyMaterial((SBCryptoProv.TElCustomCryptoProvider)null);
			FCrypto =  new SBSymmetricCrypto.TElAESSymmetricCrypto(LAlgorithm, SBSymmetricCrypto.TSBSymmetricCryptoMode.cmCBC, FCryptoProviderManager, null);
			FCrypto.KeyMaterial =  FKeyMaterial;
			FCrypto.Padding =  SBSymmetricCrypto.TSBSymmetricCipherPadding.cpNone;
			FKeyMaterial.Key =  __self.GenerateStreamEncryptionKey(Obj, LAlgorithm);
			SBUtils.__Global.SetLength(ref LIVBuffer, 16);
			try
			{
				SBUtils.__Global.SBMove(IVBuffer, StartIndex, LIVBuffer, 0, Count);
				FKeyMaterial.IV =  LIVBuffer;
			}
			finally
			{
				SBUtils.__Global.ReleaseArray(ref LIVBuffer);
			}
			FCrypto.InitializeEncryption();
			SBUtils.__Global.SetLength(ref FSpool, 0);
		}

		/// <summary>
		/// Pads the bytes held in FSpool to one 16-byte block and encrypts it. Each pad byte holds
		/// the pad length, 16 minus the number of held bytes. Five held bytes get 11 bytes of value
		/// 11, and an empty spool gets a whole block of 16s, which is the form
		/// FinalizeDecryptionAES checks. With fewer than 16 bytes of room it returns false and sets
		/// OutCount to 16. On success it writes the block, empties FSpool and frees the cipher.
		/// </summary>
		internal bool FinalizeEncryptionAES(ref byte[] OutBuffer, int OutStartIndex, ref int OutCount)
		{
			byte[] LPadBuffer = null;

			int LRead;

			int LPaddingLength;

			int LWritten;

			bool Result;

			if (OutCount < 16)
			{
				OutCount =  16;
				Result =  false;
				return Result;
			}

			SBUtils.__Global.SetLength(ref LPadBuffer, 16);
			try
			{
				LRead =  LengthOf(FSpool);
				SBUtils.__Global.SBMove(FSpool, 0, LPadBuffer, 0, LRead);
				LPaddingLength =  16 - LRead;
				for (; LRead < 16; LRead++)
				LPadBuffer[LRead] = (byte)(LPaddingLength);

				LWritten =  16;
				FCrypto.EncryptUpdate(LPadBuffer, 0, 16, ref OutBuffer, OutStartIndex, ref LWritten);
				OutCount =  LWritten;
				SBUtils.__Global.SetLength(ref FSpool, 0);
				object __tmp = FKeyMaterial;
				SBUtils.__Global.FreeAndNil(ref __tmp);
				FKeyMaterial =  (SBSymmetricCrypto.TElSymmetricKeyMaterial)__tmp;
				__tmp = FCrypto;
				SBUtils.__Global.FreeAndNil(ref __tmp);
				FCrypto =  (SBSymmetricCrypto.TElSymmetricCrypto)__tmp;
				Result =  true;
			}
			finally
			{
				SBUtils.__Global.ReleaseArray(ref LPadBuffer);
			}
			return Result;
		}

		/// <summary>
		/// Computes the digest that a signature reference entry describes. FDigestMethod 1 or 2
		/// selects one of two hash algorithm codes, and any other value is an error.
		/// FTransformMethod 1 hashes the whole document, including non-widget annotations unless FP
		/// is 3. FTransformMethod 3 hashes only the named form fields. 4 and any other value
		/// produce no digest, and the result stays null.
		/// </summary>
		internal byte[] CalculateObjectHash(TElPDFSignature Signature, TElPDFSigRefEntry Entry)
		{
			TElPDFSecurityHandler __self = this;
			SBLists.ArrayList LStack;

			int LHashAlgorithm;

			byte[] Result = null;

			if (Entry.FDigestMethod == 1)
			LHashAlgorithm =  28930; else
			if (Entry.FDigestMethod == 2)
			LHashAlgorithm =  28929; else
			throw new EElPDFSecurityHandlerError(721158, "Unsupported digest algorithm");
			// Shared recursion stack handed to every hasher. Containers are pushed while their
			// children are hashed, so a container met again writes a cycle marker.
			LStack =  new SBLists.ArrayList();
			try
			{
				if (Entry.FTransformMethod == 4)
				{

				}
				else
				if (Entry.FTransformMethod == 1)
				{
					FHashAnnots =  !(Entry.FP == 3);
					Result =  __self.HashDocument(LHashAlgorithm, LStack);
				}
				else
				if (Entry.FTransformMethod == 3)
				Result =  __self.HashSignatureFields(LHashAlgorithm, Signature, Entry, LStack);
			}
			finally
			{
				object __tmp = LStack;
				SBUtils.__Global.FreeAndNil(ref __tmp);
				LStack =  (SBLists.ArrayList)__tmp;
				int LLast = FHashedObjects.Count- 1;
				int I = 0;
				if (I <= LLast)
				{
					LLast++;
					do {
						if ((FHashedObjects[I] as SBPDFCore.TElPDFObject).Tag != null)
						{
							((FHashedObjects[I] as SBPDFCore.TElPDFObject).Tag as TElPDFObjectHash).Free();
							(FHashedObjects[I] as SBPDFCore.TElPDFObject).Tag =  null;
						}
						I++;
					} while (I != LLast);
				}
			}
			return Result;
		}

		/// <summary>
		/// Feeds one PDF object into Context as a type-tagged, length-prefixed byte form. A
		/// resolved reference is followed to its target first. An object whose Tag holds a cached
		/// digest contributes that digest, and a dictionary whose Type is Page goes to HashPage.
		/// Scalars write a tag and their value. Dictionaries, arrays and streams are digested in a
		/// separate hash object whose result goes into Context, so the outer layout does not depend
		/// on nesting.
		/// </summary>
		internal void HashObject(SBHashFunction.TElHashFunction Context, SBPDFCore.TElPDFObject Obj, SBLists.ArrayList Stack, bool TrimStrings = false)
		{
			TElPDFSecurityHandler __self = this;
			// One-byte type tags written before each value: null 0, integer 1, real 2, boolean 3,
			// name 4, string 5, dictionary 6, array 7, stream 8. A boolean is then followed by 1
			// or 0.
			byte[] BytDicNull = new byte[]{0};

			byte[] BytNumInt = new byte[]{1};

			byte[] BytNumFloat = new byte[]{2};

			byte[] BytBool = new byte[]{3};

			byte[] BytName = new byte[]{4};

			byte[] BytStr = new byte[]{5};

			byte[] BytDictionary = new byte[]{6};

			byte[] BytArray = new byte[]{7};

			byte[] BytStr2 = new byte[]{8};

			byte[] ByteTrue = new byte[]{1};

			byte[] ByteFalse = new byte[]{0};

			// Written in place of a container's contents when the container is already on Stack.
			byte[] BytRef = new byte[]{255, 255, 255, 255};

			byte[] Str = SBUtils.__Global.EmptyArray();

			byte[] LData;

			byte[] LBytes;

			SBHashFunction.TElHashFunction LDictHash;

			SBHashFunction.TElHashFunction LDestHash;

			SBStringList.TElStringList LStringList;

			TBinaryStrCompare LCompare;

			TElPDFObjectHash LObjectHash;

			int LCount, LIndex, LLast, I, J;

			try
			{
				if (((Obj is SBPDFCore.TElPDFRef)) && ((Obj as SBPDFCore.TElPDFRef).Obj != null))
				Obj =  ((Obj as SBPDFCore.TElPDFRef)).Obj.Obj;
				// A digest cached by an earlier visit is reused. Only dictionaries and pages are
				// cached, so arrays and streams are rehashed on every visit.
				if (Obj.Tag != null)
				{
					Context.Update((Obj.Tag as TElPDFObjectHash).FHash, 0, LengthOf((Obj.Tag as TElPDFObjectHash).FHash));
					return;
				}
				// A page gets a hash of selected entries rather than a full dictionary walk.
				if (((Obj is SBPDFCore.TElPDFDictionary)) && (SBUtils.__Global.CompareStr(SBPDFCore.__Global.GetNameObjectFromDictionary(Obj as SBPDFCore.TElPDFDictionary, "Type", "", false), "Page") == 0))
				{
					__self.HashPage(Context, Obj as SBPDFCore.TElPDFDictionary, Stack);
					return;
				}
				if (Obj is SBPDFCore.TElPDFNull)
				Context.Update(BytDicNull, 0, 1); else
				if (Obj is SBPDFCore.TElPDFReal)
				{
					// Integers and reals differ only in their tag. Both then write only IntValue,
					// cast to int, as four bytes.
					if (((Obj as SBPDFCore.TElPDFReal)).IsInt)
					Context.Update(BytNumInt, 0, 1); else
					Context.Update(BytNumFloat, 0, 1);
					Str =  SBPDFUtils.__Global.IntToByteArray((int)(((Obj as SBPDFCore.TElPDFReal)).IntValue), false);
					Context.Update(Str, 0, 4);
					SBUtils.__Global.ReleaseArray(ref Str);
				}
				else
				if (Obj is SBPDFCore.TElPDFBoolean)
				{
					Context.Update(BytBool, 0, 1);
					if (((Obj as SBPDFCore.TElPDFBoolean)).Bool)
					Context.Update(ByteTrue, 0, 1); else
					Context.Update(ByteFalse, 0, 1);
				}
				else
				if (Obj is SBPDFCore.TElPDFName)
				{
					Context.Update(BytName, 0, 1);
					// A name is written as its tag, a four-byte byte count, then the bytes.
					LData =  SBUtils.__Global.BytesOfString(((Obj as SBPDFCore.TElPDFName)).Name);
					Str =  SBPDFUtils.__Global.IntToByteArray(LengthOf(LData), false);
					Context.Update(Str, 0, 4);
					Context.Update(LData, 0, LengthOf(LData));
					SBUtils.__Global.ReleaseArray(ref Str);
					SBUtils.__Global.ReleaseArray(ref LData);
				}
				else
				if (Obj is SBPDFCore.TElPDFString)
				{
					// OrigBinaryValue is preferred, and BinaryValue is used when it is empty.
					// EncryptObject fills OrigBinaryValue with the plain bytes just before it
					// encrypts.
					LData =  ((Obj as SBPDFCore.TElPDFString)).OrigBinaryValue;
					if (LengthOf(LData) == 0)
					LData =  ((Obj as SBPDFCore.TElPDFString)).BinaryValue;
					// TrimStrings drops every tab, space, CR and LF byte, so a, space, b, CR, LF
					// becomes ab with length 2. HashDocument uses this for the Info entries.
					if (TrimStrings)
					{
						LBytes =  SBUtils.__Global.EmptyArray();
						SBUtils.__Global.SetLength(ref LBytes, LengthOf(LData));
						LIndex = 0;
						if (LData != null)
						{
							for (J = 0; J <= LData.Length - 1; J++)
							if ((LData[J] != 9) && (LData[J] != 32) && (LData[J] != 13) && (LData[J] != 10))
							{
								LBytes[LIndex] = LData[J];
								LIndex++;
							}
						}
						SBUtils.__Global.SetLength(ref LBytes, LIndex);
						SBUtils.__Global.ReleaseArray(ref LData);
					}
					else
					LBytes =  LData;
					Str =  SBPDFUtils.__Global.IntToByteArray(LengthOf(LBytes), false);
					// An empty string, before or after trimming, writes nothing, not even its tag.
					// An empty Info entry therefore hashes like an absent one.
					if (LengthOf(LBytes) > 0)
					{
						Context.Update(BytStr, 0, 1);
						Context.Update(Str, 0, 4);
						Context.Update(LBytes, 0, LengthOf(LBytes));
						SBUtils.__Global.ReleaseArray(ref LBytes);
					}
					SBUtils.__Global.ReleaseArray(ref Str);
				}
				else
				if (Obj is SBPDFCore.TElPDFDictionary)
				{
					// A dictionary is digested separately: its tag, its entry count, then the
					// digest of all name and value pairs. That digest goes into Context and into
					// the cache.
					LDictHash =  new SBHashFunction.TElHashFunction(Context.Algorithm, (SBCryptoProv.TElCPParameters)null, FCryptoProviderManager, null);
					try
					{
						LDictHash.Update(BytDictionary, 0, 1);
						// The dictionary is already being expanded higher up, so only the marker
						// is written and its entries are skipped.
						if (Stack.IndexOf(Obj) >= 0)
						LDictHash.Update(BytRef, 0, 4); else
						{
							Stack.Add(Obj);
							LDestHash =  new SBHashFunction.TElHashFunction(Context.Algorithm, (SBCryptoProv.TElCPParameters)null, FCryptoProviderManager, null);
							try
							{
								LStringList = new SBStringList.TElStringList();
								try
								{
									LLast = (int)((Obj as SBPDFCore.TElPDFDictionary).Count-1);
									I = 0;
									if (I <= LLast)
									{
										LLast++;
										do {
											LStringList.AddObject((Obj as SBPDFCore.TElPDFDictionary).get_Names(I), (Obj as SBPDFCore.TElPDFDictionary)[I]);
											I++;
										} while (I != LLast);
									}
									if (LStringList.Count > 0)
									{
										LCompare = new TBinaryStrCompare();
										// Entries are sorted by name with TBinaryStrCompare, so
										// the order of keys in the file does not change the hash.
										LStringList.Sort(LCompare);
									}
									I = 1;
									// After sorting, an entry whose name equals the one before it
									// is removed, so only one entry per name is kept. The count
									// written next is taken after this step.
									while (I < LStringList.Count)
									{
										if (SBUtils.__Global.CompareStr(LStringList[I], LStringList[I - 1]) == 0)
										LStringList.RemoveAt(I); else
										I++;
									}
									Str =  SBPDFUtils.__Global.IntToByteArray(LStringList.Count, false);
									LDictHash.Update(Str, 0, 4);
									SBUtils.__Global.ReleaseArray(ref Str);
									LLast = LStringList.Count- 1;
									I = 0;
									if (I <= LLast)
									{
										LLast++;
										do {
											LDestHash.Update(BytName, 0, 1);
											LData =  SBUtils.__Global.BytesOfString(LStringList[I]);
											Str =  SBPDFUtils.__Global.IntToByteArray(LengthOf(LData), false);
											LDestHash.Update(Str, 0, 4);
											LDestHash.Update(LData, 0, LengthOf(LData));
											SBUtils.__Global.ReleaseArray(ref Str);
											SBUtils.__Global.ReleaseArray(ref LData);
											// Each value is hashed with TrimStrings off, even when
											// the caller asked for trimming.
											__self.HashObject(LDestHash, LStringList.get_Objects(I) as SBPDFCore.TElPDFObject, Stack, false);
											I++;
										} while (I != LLast);
									}
								}
								finally
								{
									object __tmp = LStringList;
									SBUtils.__Global.FreeAndNil(ref __tmp);
									LStringList =  (SBStringList.TElStringList)__tmp;
								}
								LData =  LDestHash.Finish();
								LDictHash.Update(LData, 0, LengthOf(LData));
								SBUtils.__Global.ReleaseArray(ref LData);
							}
							finally
							{
								object __tmp = LDestHash;
								SBUtils.__Global.FreeAndNil(ref __tmp);
								LDestHash =  (SBHashFunction.TElHashFunction)__tmp;
							}
							// The dictionary is removed once its children are done, so only the
							// current chain of ancestors counts as a cycle.
							Stack.Remove(Obj);
						}
						LData =  LDictHash.Finish();
						Context.Update(LData, 0, LengthOf(LData));
						// The finished digest is stored in Tag, and the object is listed in
						// FHashedObjects for reuse and later cleanup.
						LObjectHash = new TElPDFObjectHash();
						LObjectHash.SetHash(LData);
						(Obj).Tag =  LObjectHash;
						SBUtils.__Global.ReleaseArray(ref LData);
						FHashedObjects.Add(Obj);
					}
					finally
					{
						object __tmp = LDictHash;
						SBUtils.__Global.FreeAndNil(ref __tmp);
						LDictHash =  (SBHashFunction.TElHashFunction)__tmp;
					}
				}
				else
				if (Obj is SBPDFCore.TElPDFArray)
				{
					// Arrays write tag 7, the element count, then the digest of the elements in
					// order. Unlike dictionaries, they are not cached in Tag.
					LDictHash =  new SBHashFunction.TElHashFunction(Context.Algorithm, (SBCryptoProv.TElCPParameters)null, FCryptoProviderManager, null);
					try
					{
						LDictHash.Update(BytArray, 0, 1);
						if (Stack.IndexOf(Obj) >= 0)
						LDictHash.Update(BytRef, 0, 4); else
						{
							Str =  SBPDFUtils.__Global.IntToByteArray((int)((Obj as SBPDFCore.TElPDFArray).Count), false);
							LDictHash.Update(Str, 0, 4);
							SBUtils.__Global.ReleaseArray(ref Str);
							Stack.Add(Obj);
							LDestHash =  new SBHashFunction.TElHashFunction(Context.Algorithm, (SBCryptoProv.TElCPParameters)null, FCryptoProviderManager, null);
							try
							{
								LLast = (int)((Obj as SBPDFCore.TElPDFArray).Count-1);
								I = 0;
								if (I <= LLast)
								{
									LLast++;
									do {
										__self.HashObject(LDestHash, (Obj as SBPDFCore.TElPDFArray)[I], Stack, false);
										I++;
									} while (I != LLast);
								}
								LData =  LDestHash.Finish();
								LDictHash.Update(LData, 0, LengthOf(LData));
								SBUtils.__Global.ReleaseArray(ref LData);
							}
							finally
							{
								object __tmp = LDestHash;
								SBUtils.__Global.FreeAndNil(ref __tmp);
								LDestHash =  (SBHashFunction.TElHashFunction)__tmp;
							}
							Stack.Remove(Obj);
						}
						LData =  LDictHash.Finish();
						Context.Update(LData, 0, LengthOf(LData));
						SBUtils.__Global.ReleaseArray(ref LData);
					}
					finally
					{
						object __tmp = LDictHash;
						SBUtils.__Global.FreeAndNil(ref __tmp);
						LDictHash =  (SBHashFunction.TElHashFunction)__tmp;
					}
				}
				else
				if (Obj is SBPDFCore.TElPDFStream)
				{
					// Streams write tag 8, then the count and digest of whichever of F, FFilter,
					// Filter and Length are present, then the byte length of Stream and the stored
					// bytes. Every other dictionary entry is left out.
					LDictHash =  new SBHashFunction.TElHashFunction(Context.Algorithm, (SBCryptoProv.TElCPParameters)null, FCryptoProviderManager, null);
					try
					{
						LDictHash.Update(BytStr2, 0, 1);
						if (Stack.IndexOf(Obj) >= 0)
						LDictHash.Update(BytRef, 0, 4); else
						{
							Stack.Add(Obj);
							LDestHash =  new SBHashFunction.TElHashFunction(Context.Algorithm, (SBCryptoProv.TElCPParameters)null, FCryptoProviderManager, null);
							try
							{
								LCount = 0;
								if (__self.HashDictionaryElement(LDestHash, (Obj as SBPDFCore.TElPDFStream).Dict, "F", Stack))
								LCount++;
								if (__self.HashDictionaryElement(LDestHash, (Obj as SBPDFCore.TElPDFStream).Dict, "FFilter", Stack))
								LCount++;
								if (__self.HashDictionaryElement(LDestHash, (Obj as SBPDFCore.TElPDFStream).Dict, "Filter", Stack))
								LCount++;
								if (__self.HashDictionaryElement(LDestHash, (Obj as SBPDFCore.TElPDFStream).Dict, "Length", Stack))
								LCount++;
								Str =  SBPDFUtils.__Global.IntToByteArray(LCount, false);
								LDictHash.Update(Str, 0, 4);
								SBUtils.__Global.ReleaseArray(ref Str);
								LData =  LDestHash.Finish();
							}
							finally
							{
								object __tmp = LDestHash;
								SBUtils.__Global.FreeAndNil(ref __tmp);
								LDestHash =  (SBHashFunction.TElHashFunction)__tmp;
							}
							LDictHash.Update(LData, 0, LengthOf(LData));
							SBUtils.__Global.ReleaseArray(ref LData);
							// The length comes from Stream, but the bytes prefer OrigStream, which
							// DecryptObject sets to the still-encrypted data and EncryptObject
							// clears.
							Str =  SBPDFUtils.__Global.IntToByteArray(LengthOf((Obj as SBPDFCore.TElPDFStream).Stream), false);
							LDictHash.Update(Str, 0, 4);
							SBUtils.__Global.ReleaseArray(ref Str);
							Str =  ((Obj as SBPDFCore.TElPDFStream)).OrigStream;
							if (LengthOf(Str) == 0)
							Str =  ((Obj as SBPDFCore.TElPDFStream)).Stream;
							LDictHash.Update(Str, 0, LengthOf(Str));
							Stack.Remove(Obj);
							SBUtils.__Global.ReleaseArray(ref Str);
							LData =  LDictHash.Finish();
							Context.Update(LData, 0, LengthOf(LData));
							SBUtils.__Global.ReleaseArray(ref LData);
							// The Resources entry is hashed straight into the outer Context after
							// the stream digest, so it is reached only when the stream was not
							// already on Stack.
							__self.HashDictionaryEntry(Context, (Obj as SBPDFCore.TElPDFStream).Dict, "Resources", false, Stack, false, false);
						}
					}
					finally
					{
						object __tmp = LDictHash;
						SBUtils.__Global.FreeAndNil(ref __tmp);
						LDictHash =  (SBHashFunction.TElHashFunction)__tmp;
					}
				}
			}
			finally
			{
				SBUtils.__Global.ReleaseArray(ref Str);
			}
		}

		/// <summary>
		/// Writes one named entry as a name tag, a four-byte key length, the key bytes and then the
		/// value through HashObject, and returns whether the key was present. A missing key writes
		/// nothing. The stream hash counts the true results.
		/// </summary>
		internal bool HashDictionaryElement(SBHashFunction.TElHashFunction Ctx, SBPDFCore.TElPDFDictionary Dict, string Key, SBLists.ArrayList Stack)
		{
			TElPDFSecurityHandler __self = this;
			SBPDFCore.TElPDFObject LItem;

			byte[] Str;

			byte[] BytName = new byte[]{4};

			Str =  SBUtils.__Global.EmptyArray();
			LItem =  Dict.GetItemByName(Key);
			bool Result;

			if (LItem != null)
			{
				Ctx.Update(BytName, 0, 1);
				// The length written is Key.Length in characters, while the bytes come from
				// BytesOfString. The keys passed here are plain ASCII, where the two agree.
				int LKeyLength;
				if (Key != null)
				LKeyLength = Key.Length;
				else
				LKeyLength = 0;
				Str =  SBPDFUtils.__Global.IntToByteArray(LKeyLength, false);
				Ctx.Update(Str, 0, 4);
				SBUtils.__Global.ReleaseArray(ref Str);
				byte[] Str1;
				Str1 =  SBUtils.__Global.BytesOfString(Key);
				Ctx.Update(Str1, 0, LengthOf(Str1));
				SBUtils.__Global.ReleaseArray(ref Str1);
				if (((LItem is SBPDFCore.TElPDFRef)) && ((LItem as SBPDFCore.TElPDFRef).Obj != null))
				LItem =  ((LItem as SBPDFCore.TElPDFRef)).Obj.Obj;
				__self.HashObject(Ctx, LItem, Stack, false);
				Result =  true;
			}
			else
			Result =  false;
			return Result;
		}

		/// <summary>
		/// Hashes only the value of Key, not the key itself. With Inheritable it climbs Parent
		/// links until a dictionary has the key or the chain ends, so a page without Rotate takes
		/// its parent node's value. It returns whether a value was found. When none is found and
		/// HashNullIfNotFound is set, a single zero byte stands in, so a missing entry still shifts
		/// the digest.
		/// </summary>
		internal bool HashDictionaryEntry(SBHashFunction.TElHashFunction Ctx, SBPDFCore.TElPDFDictionary Dict, string Key, bool Inheritable, SBLists.ArrayList Stack, bool HashNullIfNotFound = false, bool TrimStrings = false)
		{
			TElPDFSecurityHandler __self = this;
			SBPDFCore.TElPDFObject LItem;

			byte[] BytNull = new byte[]{0};

			bool Result = false;

			while (Dict != null)
			{

				LItem =  Dict.GetItemByName(Key);
				if (LItem != null)
				{
					if (((LItem is SBPDFCore.TElPDFRef)) && ((LItem as SBPDFCore.TElPDFRef).Obj != null))
					LItem =  ((LItem as SBPDFCore.TElPDFRef)).Obj.Obj;
					Result =  true;
					__self.HashObject(Ctx, LItem, Stack, TrimStrings);
					break;
				}
				if (Inheritable)
				{
					LItem =  Dict.GetItemByName("Parent");
					if (((LItem is SBPDFCore.TElPDFRef)) && ((LItem as SBPDFCore.TElPDFRef).Obj != null))
					LItem =  ((LItem as SBPDFCore.TElPDFRef)).Obj.Obj;
					if (LItem is SBPDFCore.TElPDFDictionary)
					Dict =  LItem as SBPDFCore.TElPDFDictionary; else
					Dict =  null;
				}
				else
				break;
			}
			if ((!Result) && (HashNullIfNotFound))
			Ctx.Update(BytNull, 0, 1);
			return Result;
		}

		/// <summary>
		/// Builds one digest for a form field from its own and inherited entries and adds it to
		/// Context. The order is: T if it is a string, FT if it is a name, and DV (null if absent).
		/// Then, only when the field has no Lock entry, comes V or else AS, hashed only if the
		/// field's own V is a dictionary whose P is 1. Last come the action A, Ff with bit 0
		/// cleared, F kept to bits 0 to 6, and a Lock dictionary if present.
		/// </summary>
		internal void HashFormField(SBHashFunction.TElHashFunction Context, SBPDFCore.TElPDFDictionary Field, SBLists.ArrayList Stack)
		{
			TElPDFSecurityHandler __self = this;
			SBPDFCore.TElPDFObject LItem;

			SBPDFCore.TElPDFDictionary LItem1;

			SBHashFunction.TElHashFunction LFieldHash;

			byte[] LHash;

			LHash =  SBUtils.__Global.EmptyArray();
			try
			{
				LFieldHash =  new SBHashFunction.TElHashFunction(Context.Algorithm, (SBCryptoProv.TElCPParameters)null, FCryptoProviderManager, null);
				try
				{
					LItem =  GetInheritedFieldItem(Field, "T");
					if (LItem is SBPDFCore.TElPDFString)
					__self.HashObject(LFieldHash, LItem, Stack, false);
					LItem =  GetInheritedFieldItem(Field, "FT");
					if (LItem is SBPDFCore.TElPDFName)
					__self.HashObject(LFieldHash, LItem, Stack, false);
					LItem =  GetInheritedFieldItem(Field, "DV");
					// A missing default value still contributes a null, which keeps the field
					// layout fixed.
					if (LItem == null)
					LItem =  new SBPDFCore.TElPDFNull(FDocument.FPDFFile);
					__self.HashObject(LFieldHash, LItem, Stack, false);
					LItem =  Field.GetItemByName("Lock");
					if (LItem == null)
					{
						LItem =  GetInheritedFieldItem(Field, "V");
						if (LItem is SBPDFCore.TElPDFRef)
						{
							if (((LItem as SBPDFCore.TElPDFRef)).Obj != null)
							LItem =  ((LItem as SBPDFCore.TElPDFRef)).Obj.Obj; else
							LItem =  null;
						}
						if (LItem == null)
						{
							LItem =  GetInheritedFieldItem(Field, "AS");
							if (LItem is SBPDFCore.TElPDFRef)
							{
								if (((LItem as SBPDFCore.TElPDFRef)).Obj != null)
								LItem =  ((LItem as SBPDFCore.TElPDFRef)).Obj.Obj; else
								LItem =  null;
							}
						}
						if (LItem == null)
						LItem =  new SBPDFCore.TElPDFNull(FDocument.FPDFFile);
						// This reads V from the field itself without inheritance, and P defaults
						// to 2, so the value is skipped unless P is exactly 1.
						LItem1 =  SBPDFCore.__Global.GetDictionaryObjectFromDictionary(Field, "V", false);
						if (LItem1 != null)
						{
							int LValue = SBPDFCore.__Global.GetIntObjectFromDictionary(LItem1, "P", 2, false);
							if (LValue == 1)
							__self.HashObject(LFieldHash, LItem, Stack, false);
						}
					}
					LItem =  GetInheritedFieldItem(Field, "A");
					if (((LItem is SBPDFCore.TElPDFRef)) && ((LItem as SBPDFCore.TElPDFRef).Obj != null))
					LItem =  ((LItem as SBPDFCore.TElPDFRef)).Obj.Obj;
					if (LItem is SBPDFCore.TElPDFDictionary)
					__self.HashAction(LFieldHash, LItem as SBPDFCore.TElPDFDictionary, Stack);
					LItem =  GetInheritedFieldItem(Field, "Ff");
					if (!(((LItem is SBPDFCore.TElPDFReal))))
					{
						LItem =  new SBPDFCore.TElPDFReal(FDocument.FPDFFile);
						(LItem as SBPDFCore.TElPDFReal).IntValue =  0;
					}
					else
					{
						SBPDFCore.TElPDFReal LMasked = new SBPDFCore.TElPDFReal(FDocument.FPDFFile);
						// Clears only bit 0, so Ff 3 hashes as 2 and Ff 4 stays 4. A missing or
						// non-numeric Ff hashes as 0.
						LMasked.IntValue =  (LItem as SBPDFCore.TElPDFReal).IntValue & 4294967294;
						LItem =  LMasked;
					}
					__self.HashObject(LFieldHash, LItem, Stack, false);
					LItem =  Field.GetItemByName("F");
					if (!(((LItem is SBPDFCore.TElPDFReal))))
					{
						LItem =  new SBPDFCore.TElPDFReal(FDocument.FPDFFile);
						(LItem as SBPDFCore.TElPDFReal).IntValue =  0;
					}
					else
					{
						SBPDFCore.TElPDFReal LMasked = new SBPDFCore.TElPDFReal(FDocument.FPDFFile);
						// Keeps bits 0 to 6, so F 132 hashes as 4. A missing or non-numeric F
						// hashes as 0.
						LMasked.IntValue =  (LItem as SBPDFCore.TElPDFReal).IntValue & 127;
						LItem =  LMasked;
					}
					__self.HashObject(LFieldHash, LItem, Stack, false);
					LItem =  Field.GetItemByName("Lock");
					if (((LItem is SBPDFCore.TElPDFRef)) && ((LItem as SBPDFCore.TElPDFRef).Obj != null))
					LItem =  ((LItem as SBPDFCore.TElPDFRef)).Obj.Obj;
					if ((LItem is SBPDFCore.TElPDFDictionary))
					__self.HashObject(LFieldHash, LItem, Stack, false);
					LHash =  LFieldHash.Finish();
				}
				finally
				{
					object __tmp = LFieldHash;
					SBUtils.__Global.FreeAndNil(ref __tmp);
					LFieldHash =  (SBHashFunction.TElHashFunction)__tmp;
				}
				// Only the field's own digest enters Context, not its individual entries.
				Context.Update(LHash);
			}
			finally
			{
				SBUtils.__Global.ReleaseArray(ref LHash);
			}
		}

		/// <summary>
		/// Hashes a non-widget annotation into its own digest. It takes T, then F or a fixed
		/// five-byte default when F is absent, then the A and AA dictionaries through HashAction,
		/// then Dest, QuadPoints, Inklist, Name, FS, Sound and AP. The annotation stays on Stack
		/// meanwhile, so entries that point back to it write the cycle marker.
		/// </summary>
		internal void HashAnnotation(SBHashFunction.TElHashFunction Context, SBPDFCore.TElPDFDictionary Annot, SBLists.ArrayList Stack)
		{
			TElPDFSecurityHandler __self = this;
			SBHashFunction.TElHashFunction LAnnotHash = null;

			SBPDFCore.TElPDFObject LItem = null;

			byte[] LHash = null;

			byte[] LDefFlag = SBUtils.__Global.BytesOfString("\u0001\0\0\0\0");

			try
			{
				Stack.Add(Annot);
				LAnnotHash =  new SBHashFunction.TElHashFunction(Context.Algorithm, (SBCryptoProv.TElCPParameters)null, FCryptoProviderManager, null);
				try
				{
					__self.HashDictionaryEntry(LAnnotHash, Annot, "T", false, Stack, false, false);
					if (!__self.HashDictionaryEntry(LAnnotHash, Annot, "F", false, Stack, false, false))
					LAnnotHash.Update(LDefFlag);
					LItem =  Annot.GetItemByName("A");
					if (((LItem is SBPDFCore.TElPDFRef)) && ((LItem as SBPDFCore.TElPDFRef).Obj != null))
					LItem =  ((LItem as SBPDFCore.TElPDFRef)).Obj.Obj;
					if (LItem is SBPDFCore.TElPDFDictionary)
					__self.HashAction(LAnnotHash, LItem as SBPDFCore.TElPDFDictionary, Stack);
					LItem =  Annot.GetItemByName("AA");
					if (((LItem is SBPDFCore.TElPDFRef)) && ((LItem as SBPDFCore.TElPDFRef).Obj != null))
					LItem =  ((LItem as SBPDFCore.TElPDFRef)).Obj.Obj;
					if (LItem is SBPDFCore.TElPDFDictionary)
					__self.HashAction(LAnnotHash, LItem as SBPDFCore.TElPDFDictionary, Stack);
					__self.HashDictionaryEntry(LAnnotHash, Annot, "Dest", false, Stack, false, false);
					__self.HashDictionaryEntry(LAnnotHash, Annot, "QuadPoints", false, Stack, false, false);
					__self.HashDictionaryEntry(LAnnotHash, Annot, "Inklist", false, Stack, false, false);
					__self.HashDictionaryEntry(LAnnotHash, Annot, "Name", false, Stack, false, false);
					__self.HashDictionaryEntry(LAnnotHash, Annot, "FS", false, Stack, false, false);
					__self.HashDictionaryEntry(LAnnotHash, Annot, "Sound", false, Stack, false, false);
					__self.HashDictionaryEntry(LAnnotHash, Annot, "AP", false, Stack, false, false);
					LHash =  LAnnotHash.Finish();
					Context.Update(LHash, 0, LengthOf(LHash));
					SBUtils.__Global.ReleaseArray(ref LHash);
				}
				finally
				{
					object __tmp = LAnnotHash;
					SBUtils.__Global.FreeAndNil(ref __tmp);
					LAnnotHash =  (SBHashFunction.TElHashFunction)__tmp;
				}
				Stack.Remove(Annot);
			}
			finally
			{
				SBUtils.__Global.ReleaseArray(ref LDefFlag);
			}
		}

		/// <summary>
		/// Digests an action dictionary from a fixed list of keys and adds the digest to Context.
		/// Each present key contributes only its value. Keys outside the list, and the key names
		/// themselves, are not hashed.
		/// </summary>
		internal void HashAction(SBHashFunction.TElHashFunction Context, SBPDFCore.TElPDFDictionary Action, SBLists.ArrayList Stack)
		{
			TElPDFSecurityHandler __self = this;
			SBHashFunction.TElHashFunction LActionHash;

			byte[] LHash;

			LActionHash =  new SBHashFunction.TElHashFunction(Context.Algorithm, (SBCryptoProv.TElCPParameters)null, FCryptoProviderManager, null);
			try
			{
				__self.HashDictionaryEntry(LActionHash, Action, "S", false, Stack, false, false);
				__self.HashDictionaryEntry(LActionHash, Action, "D", false, Stack, false, false);
				__self.HashDictionaryEntry(LActionHash, Action, "F", false, Stack, false, false);
				__self.HashDictionaryEntry(LActionHash, Action, "NewWindow", false, Stack, false, false);
				__self.HashDictionaryEntry(LActionHash, Action, "O", false, Stack, false, false);
				__self.HashDictionaryEntry(LActionHash, Action, "P", false, Stack, false, false);
				__self.HashDictionaryEntry(LActionHash, Action, "B", false, Stack, false, false);
				__self.HashDictionaryEntry(LActionHash, Action, "Base", false, Stack, false, false);
				__self.HashDictionaryEntry(LActionHash, Action, "Sound", false, Stack, false, false);
				__self.HashDictionaryEntry(LActionHash, Action, "Vol", false, Stack, false, false);
				__self.HashDictionaryEntry(LActionHash, Action, "Annot", false, Stack, false, false);
				__self.HashDictionaryEntry(LActionHash, Action, "T", false, Stack, false, false);
				__self.HashDictionaryEntry(LActionHash, Action, "H", false, Stack, false, false);
				__self.HashDictionaryEntry(LActionHash, Action, "N", false, Stack, false, false);
				__self.HashDictionaryEntry(LActionHash, Action, "JS", false, Stack, false, false);
				__self.HashDictionaryEntry(LActionHash, Action, "URI", false, Stack, false, false);
				LHash =  LActionHash.Finish();
				Context.Update(LHash, 0, LengthOf(LHash));
				SBUtils.__Global.ReleaseArray(ref LHash);
			}
			finally
			{
				object __tmp = LActionHash;
				SBUtils.__Global.FreeAndNil(ref __tmp);
				LActionHash =  (SBHashFunction.TElHashFunction)__tmp;
			}
		}

		/// <summary>
		/// Digests the form fields named in Entry.FFields. The catalog must be reached from the
		/// trailer's Root reference, and AcroForm must also be a reference, while Fields may be
		/// direct or referenced. For each requested name, in Entry's order, every top-level field
		/// whose T matches exactly goes to HashFormField, so a name listed twice is hashed twice
		/// and child fields are not searched. If the chain to Fields breaks, it returns null.
		/// </summary>
		internal byte[] HashSignatureFields(int Alg, TElPDFSignature Signature, TElPDFSigRefEntry Entry, SBLists.ArrayList Stack)
		{
			TElPDFSecurityHandler __self = this;
			SBPDFCore.TElPDFObject Root;

			SBPDFCore.TElPDFObject Arr;

			SBPDFCore.TElPDFArray LFields;

			SBPDFCore.TElPDFObject Field;

			SBHashFunction.TElHashFunction LHash;

			SBHashFunction.TElHashFunction LDigestValueHash;

			string LFieldName;

			byte[] LDigestValue = null;

			byte[] Result = SBUtils.__Global.EmptyArray();

			LHash =  new SBHashFunction.TElHashFunction(Alg, (SBCryptoProv.TElCPParameters)null, FCryptoProviderManager, null);
			try
			{
				Root =  FDocument.FPDFFile.Trailer.GetItemByName("Root");
				if ((Root is SBPDFCore.TElPDFRef) && ((Root as SBPDFCore.TElPDFRef).Obj != null) && ((Root as SBPDFCore.TElPDFRef).Obj.Obj is SBPDFCore.TElPDFDictionary))
				{
					Arr =  (((Root as SBPDFCore.TElPDFRef).Obj.Obj as SBPDFCore.TElPDFDictionary)).GetItemByName("AcroForm");
					if ((Arr is SBPDFCore.TElPDFRef) && ((Arr as SBPDFCore.TElPDFRef).Obj != null) && ((Arr as SBPDFCore.TElPDFRef).Obj.Obj is SBPDFCore.TElPDFDictionary))
					{
						Arr =  (((Arr as SBPDFCore.TElPDFRef).Obj.Obj as SBPDFCore.TElPDFDictionary)).GetItemByName("Fields");
						if ((Arr is SBPDFCore.TElPDFRef) && ((Arr as SBPDFCore.TElPDFRef).Obj != null) && ((Arr as SBPDFCore.TElPDFRef).Obj.Obj is SBPDFCore.TElPDFArray))
						Arr =  (Arr as SBPDFCore.TElPDFRef).Obj.Obj;
						if (Arr is SBPDFCore.TElPDFArray)
						{
							LFields =  Arr as SBPDFCore.TElPDFArray;
							int LLastName = Entry.FFields.Count- 1;
							int A = 0;
							if (A <= LLastName)
							{
								LLastName++;
								do {
									int LLastField = (int)LFields.Count-1;
									int i = 0;
									if (i <= LLastField)
									{
										LLastField++;
										do {
											if ((LFields[i] is SBPDFCore.TElPDFRef) && ((LFields[i] as SBPDFCore.TElPDFRef).Obj != null) && ((LFields[i] as SBPDFCore.TElPDFRef).Obj.Obj is SBPDFCore.TElPDFDictionary))
											{
												LFieldName =  SBStrUtils.__Global.EmptyString;
												Field =  (((LFields[i] as SBPDFCore.TElPDFRef).Obj.Obj as SBPDFCore.TElPDFDictionary)).GetItemByName("T");
												if (Field is SBPDFCore.TElPDFString)
												{
													// The field name comes from the stored bytes, with
													// Str used when those are empty.
													LFieldName =  SBUtils.__Global.StringOfBytes(((Field as SBPDFCore.TElPDFString)).OrigBinaryValue);
													if (LengthOf(LFieldName) == 0)
													LFieldName =  ((Field as SBPDFCore.TElPDFString)).Str;
												}
												if (SBUtils.__Global.CompareStr(LFieldName, Entry.FFields[A]) == 0)
												__self.HashFormField(LHash, (((LFields[i] as SBPDFCore.TElPDFRef).Obj.Obj as SBPDFCore.TElPDFDictionary)), Stack);
												SBUtils.__Global.ReleaseString(ref LFieldName);
											}
											i++;
										} while (i != LLastField);
									}
									A++;
								} while (A != LLastName);
							}
							byte[] LCalc;

							// A hash finished with no input gives the empty-input digest, which
							// closes the field sequence before the final digest.
							LDigestValueHash =  new SBHashFunction.TElHashFunction(LHash.Algorithm, (SBCryptoProv.TElCPParameters)null, FCryptoProviderManager, null);
							try
							{
								LCalc =  LDigestValueHash.Finish();
							}
							finally
							{
								object __tmp = LDigestValueHash;
								SBUtils.__Global.FreeAndNil(ref __tmp);
								LDigestValueHash =  (SBHashFunction.TElHashFunction)__tmp;
							}
							LHash.Update(LCalc);
							SBUtils.__Global.ReleaseArray(ref LCalc);
							Result =  LHash.Finish();
							LDigestValue = Result;
						}
					}
				}
			}
			finally
			{
				object __tmp = LHash;
				SBUtils.__Global.FreeAndNil(ref __tmp);
				LHash =  (SBHashFunction.TElHashFunction)__tmp;
			}
			return LDigestValue;
		}

		/// <summary>
		/// Returns true only when Dict lacks Key and some ancestor reached through Parent has it. A
		/// key present on Dict itself, or absent everywhere, gives false. The walk stops at the
		/// first Parent that does not resolve to a dictionary.
		/// </summary>
		internal bool IsInheritedDictionaryEntry(SBPDFCore.TElPDFDictionary Dict, string Key)
		{
			SBPDFCore.TElPDFObject LParent;

			bool Result = false;

			if (Dict.GetItemByName(Key) == null)
			{
				LParent =  Dict.GetItemByName("Parent");
				while (LParent != null)
				{
					if (((LParent is SBPDFCore.TElPDFRef)) && ((LParent as SBPDFCore.TElPDFRef).Obj != null))
					LParent =  ((LParent as SBPDFCore.TElPDFRef)).Obj.Obj;
					if (LParent is SBPDFCore.TElPDFDictionary)
					{
						if (((LParent as SBPDFCore.TElPDFDictionary)).GetItemByName(Key) != null)
						{
							Result =  true;
							break;
						}
						LParent =  ((LParent as SBPDFCore.TElPDFDictionary)).GetItemByName("Parent");
					}
					else
					break;
				}
			}
			return Result;
		}

		/// <summary>
		/// Writes as many zero bytes as the context's digest size, so a 256-bit digest gives 32
		/// zero bytes. HashPage uses it in place of inherited Resources.
		/// </summary>
		internal void HashZeroDigest(SBHashFunction.TElHashFunction Context)
		{
			byte[] Str = null;

			int L = SBHashFunction.TElHashFunction.GetDigestSizeBits(Context.Algorithm, FCryptoProviderManager, null);

			SBUtils.__Global.SetLength(ref Str, L >> 3);
			try
			{
				SBUtils.__Global.FillChar(Str, LengthOf(Str), 0, 0);
				Context.Update(Str, 0, LengthOf(Str));
			}
			finally
			{
				SBUtils.__Global.ReleaseArray(ref Str);
			}
		}

		/// <summary>
		/// Digests a page from selected entries, writes the digest to Context and caches it in Tag
		/// and FHashedObjects like a dictionary. MediaBox is hashed first, then CropBox, or
		/// MediaBox again when CropBox is absent, both looked up through parents. Inherited
		/// Resources count as a zero digest, while the page's own Resources are hashed, or a null
		/// byte is written if there are none. Contents and Rotate follow, with null bytes when
		/// absent, then AA. HashPageAnnots handles the annotations.
		/// </summary>
		internal void HashPage(SBHashFunction.TElHashFunction Context, SBPDFCore.TElPDFDictionary Page, SBLists.ArrayList Stack)
		{
			TElPDFSecurityHandler __self = this;
			SBHashFunction.TElHashFunction LPageHash;

			byte[] LHash;

			// The page stays on Stack while it is hashed, so references back to it write the cycle
			// marker.
			Stack.Add(Page);
			LPageHash =  new SBHashFunction.TElHashFunction(Context.Algorithm, (SBCryptoProv.TElCPParameters)null, FCryptoProviderManager, null);
			try
			{
				__self.HashDictionaryEntry(LPageHash, Page, "MediaBox", true, Stack, false, false);
				if (!__self.HashDictionaryEntry(LPageHash, Page, "CropBox", true, Stack, false, false))
				__self.HashDictionaryEntry(LPageHash, Page, "MediaBox", true, Stack, false, false);
				if (__self.IsInheritedDictionaryEntry(Page, "Resources"))
				__self.HashZeroDigest(LPageHash); else
				__self.HashDictionaryEntry(LPageHash, Page, "Resources", true, Stack, true, false);
				__self.HashDictionaryEntry(LPageHash, Page, "Contents", false, Stack, true, false);
				__self.HashDictionaryEntry(LPageHash, Page, "Rotate", true, Stack, true, false);
				__self.HashDictionaryEntry(LPageHash, Page, "AA", false, Stack, false, false);
				LHash =  LPageHash.Finish();
				Context.Update(LHash, 0, LengthOf(LHash));
				Page.Tag =  new TElPDFObjectHash();
				(Page.Tag as TElPDFObjectHash).SetHash(LHash);
				FHashedObjects.Add(Page);
				SBUtils.__Global.ReleaseArray(ref LHash);
			}
			finally
			{
				object __tmp = LPageHash;
				SBUtils.__Global.FreeAndNil(ref __tmp);
				LPageHash =  (SBHashFunction.TElHashFunction)__tmp;
			}
			Stack.Remove(Page);
		}

		/// <summary>
		/// Hashes a page's annotations in a fixed order. Annots must be an array of dictionaries,
		/// direct or referenced, or the document is rejected. The entries are sorted with
		/// TAnnotSortFunc before hashing. Widgets are always hashed as form fields, and other
		/// annotations only when FHashAnnots is set. A page without Annots adds nothing.
		/// </summary>
		internal void HashPageAnnots(SBHashFunction.TElHashFunction Context, SBPDFCore.TElPDFDictionary Page, SBLists.ArrayList Stack)
		{
			TElPDFSecurityHandler __self = this;
			SBPDFCore.TElPDFObject LAnnots = Page.GetItemByName("Annots");

			SBLists.ArrayList LList;

			SBPDFCore.TElPDFObject LItem;

			TAnnotSortFunc LComp;

			string LSubType;

			if ((LAnnots is SBPDFCore.TElPDFRef) && ((LAnnots as SBPDFCore.TElPDFRef).Obj != null))
			LAnnots =  ((LAnnots as SBPDFCore.TElPDFRef)).Obj.Obj;
			if (LAnnots != null)
			{
				if (!(LAnnots is SBPDFCore.TElPDFArray)) throw new EElPDFSecurityHandlerError(720978, "Invalid document ({0})", "Invalid annotation");
				LList = new SBLists.ArrayList();
				try
				{
					int LLast = (int)((LAnnots as SBPDFCore.TElPDFArray).Count-1);
					int I = 0;
					if (I <= LLast)
					{
						LLast++;
						do {
							LItem =  (LAnnots as SBPDFCore.TElPDFArray)[I];
							if (((LItem is SBPDFCore.TElPDFRef)) && ((LItem as SBPDFCore.TElPDFRef).Obj != null))
							LItem =  ((LItem as SBPDFCore.TElPDFRef)).Obj.Obj;
							if (!(LItem is SBPDFCore.TElPDFDictionary)) throw new EElPDFSecurityHandlerError(720978, "Invalid document ({0})", "Invalid annotation");
							LList.Add(LItem);
							I++;
						} while (I != LLast);
					}
					LComp = new TAnnotSortFunc();
					if (LList.Count > 1)
					{
						LList.Sort(LComp);
					}
					LLast = LList.Count- 1;
					I = 0;
					if (I <= LLast)
					{
						LLast++;
						do {
							LItem =  LList[I] as SBPDFCore.TElPDFObject;
							LSubType =  SBPDFCore.__Global.GetNameObjectFromDictionary(LItem as SBPDFCore.TElPDFDictionary, "Subtype", "", false);
							try
							{
								if (SBUtils.__Global.CompareStr(LSubType, "Widget") == 0)
								__self.HashFormField(Context, LItem as SBPDFCore.TElPDFDictionary, Stack); else
								if (FHashAnnots)
								__self.HashAnnotation(Context, LItem as SBPDFCore.TElPDFDictionary, Stack);
							}
							finally
							{
								SBUtils.__Global.ReleaseString(ref LSubType);
							}
							I++;
						} while (I != LLast);
					}
				}
				finally
				{
					object __tmp = LList;
					SBUtils.__Global.FreeAndNil(ref __tmp);
					LList =  (SBLists.ArrayList)__tmp;
				}
			}
		}

		/// <summary>
		/// Flattens the page tree under the catalog's Pages entry with BuildPageList. For each leaf
		/// page in order, it hashes the page and then its annotations. With no catalog, or no Pages
		/// dictionary, nothing is written.
		/// </summary>
		internal void HashPages(SBHashFunction.TElHashFunction Context, SBLists.ArrayList Stack)
		{
			TElPDFSecurityHandler __self = this;
			SBLists.ArrayList LList;

			SBPDFCore.TElPDFDictionary Root;

			SBPDFCore.TElPDFObject LRootPages;

			int I;

			LList = new SBLists.ArrayList();
			try
			{
				Root =  FDocument.GetDocumentCatalog();
				if (Root != null)
				{
					LRootPages =  Root.GetItemByName("Pages");
					if (LRootPages is SBPDFCore.TElPDFRef)
					LRootPages =  (LRootPages as SBPDFCore.TElPDFRef).Obj.Obj;
					if (LRootPages is SBPDFCore.TElPDFDictionary)
					__self.BuildPageList(LRootPages as SBPDFCore.TElPDFDictionary, LList);
					int LLast = LList.Count- 1;
					I = 0;
					if (I <= LLast)
					{
						LLast++;
						do {
							__self.HashPage(Context, LList[I] as SBPDFCore.TElPDFDictionary, Stack);
							__self.HashPageAnnots(Context, LList[I] as SBPDFCore.TElPDFDictionary, Stack);
							I++;
						} while (I != LLast);
					}
				}
			}
			finally
			{
				object __tmp = LList;
				SBUtils.__Global.FreeAndNil(ref __tmp);
				LList =  (SBLists.ArrayList)__tmp;
			}
		}

		/// <summary>
		/// Produces the document digest as a hash of digests. First comes a digest of the catalog's
		/// AA and Legal entries plus a fixed byte string. Next comes a digest of the Info Title,
		/// Author, Keywords and Subject with whitespace trimmed, which hashes no input when there
		/// is no Info dictionary. The pages and the embedded files follow. The empty-input digest
		/// of the same algorithm is written before the pages, between the pages and the embedded
		/// files, and at the end.
		/// </summary>
		internal byte[] HashDocument(int Alg, SBLists.ArrayList Stack)
		{
			TElPDFSecurityHandler __self = this;
			byte[] BytInfo = SBUtils.__Global.BytesOfString("\u0004\0\0\0\u0006DocMDP");

			SBPDFCore.TElPDFDictionary Root;

			SBPDFCore.TElPDFDictionary Info;

			SBHashFunction.TElHashFunction HashInfo;

			SBHashFunction.TElHashFunction Main;

			SBHashFunction.TElHashFunction ZeroDigest;

			byte[] LHash;

			byte[] LZero;

			byte[] Result;

			Main =  new SBHashFunction.TElHashFunction(Alg, (SBCryptoProv.TElCPParameters)null, FCryptoProviderManager, null);
			try
			{
				HashInfo =  new SBHashFunction.TElHashFunction(Main.Algorithm, (SBCryptoProv.TElCPParameters)null, FCryptoProviderManager, null);
				try
				{
					Root =  FDocument.GetDocumentCatalog();
					__self.HashDictionaryEntry(HashInfo, Root, "AA", false, Stack, false, false);
					__self.HashDictionaryEntry(HashInfo, Root, "Legal", false, Stack, false, false);
					// The fixed bytes are written after the two entries, so they are present even
					// when both entries are missing.
					HashInfo.Update(BytInfo);
					LHash =  HashInfo.Finish();
					Main.Update(LHash);
					SBUtils.__Global.ReleaseArray(ref LHash);
				}
				finally
				{
					object __tmp = HashInfo;
					SBUtils.__Global.FreeAndNil(ref __tmp);
					HashInfo =  (SBHashFunction.TElHashFunction)__tmp;
				}

				HashInfo =  new SBHashFunction.TElHashFunction(Main.Algorithm, (SBCryptoProv.TElCPParameters)null, FCryptoProviderManager, null);
				try
				{
					Info =  FDocument.GetDocumentInfoDictionary();
					if (Info != null)
					{
						__self.HashDictionaryEntry(HashInfo, Info, "Title", false, Stack, false, true);
						__self.HashDictionaryEntry(HashInfo, Info, "Author", false, Stack, false, true);
						__self.HashDictionaryEntry(HashInfo, Info, "Keywords", false, Stack, false, true);
						__self.HashDictionaryEntry(HashInfo, Info, "Subject", false, Stack, false, true);
					}
					LHash =  HashInfo.Finish();
					Main.Update(LHash);
					SBUtils.__Global.ReleaseArray(ref LHash);
				}
				finally
				{
					object __tmp = HashInfo;
					SBUtils.__Global.FreeAndNil(ref __tmp);
					HashInfo =  (SBHashFunction.TElHashFunction)__tmp;
				}

				ZeroDigest =  new SBHashFunction.TElHashFunction(Main.Algorithm, (SBCryptoProv.TElCPParameters)null, FCryptoProviderManager, null);
				try
				{
					LZero =  ZeroDigest.Finish();
				}
				finally
				{
					object __tmp = ZeroDigest;
					SBUtils.__Global.FreeAndNil(ref __tmp);
					ZeroDigest =  (SBHashFunction.TElHashFunction)__tmp;
				}
				Main.Update(LZero);
				__self.HashPages(Main, Stack);
				Main.Update(LZero);
				__self.HashEmbeddedFiles(Main, Stack);
				Main.Update(LZero);
				Result =  Main.Finish();
				return Result;
			}
			finally
			{
				object __tmp = Main;
				SBUtils.__Global.FreeAndNil(ref __tmp);
				Main =  (SBHashFunction.TElHashFunction)__tmp;
			}
		}

		/// <summary>
		/// Turns the page tree under Dict into a list of leaf nodes in document order. Dict is
		/// added first. Each pass finds the first entry whose Type is Pages, inserts its Kids in
		/// its place, removes it and starts again, until no Pages node remains. Root with Kids P1
		/// and N, where N has Kids P2 and P3, goes from [Root] to [P1, N] to [P1, P2, P3]. A Pages
		/// node without a Kids array is dropped, and kids that are neither references nor
		/// dictionaries are skipped.
		/// </summary>
		internal void BuildPageList(SBPDFCore.TElPDFDictionary Dict, SBLists.ArrayList List)
		{
			List.Add(Dict);
			SBPDFCore.TElPDFObject LKids;

			int LIndex;

			int LOldCount;

			int I;

			bool LFound;

			do {
				LFound =  false;
				int LLast = List.Count- 1;
				LIndex = 0;
				if (LIndex <= LLast)
				{
					LLast++;
					do {
						Dict =  List[LIndex] as SBPDFCore.TElPDFDictionary;
						if (SBUtils.__Global.CompareStr(SBPDFCore.__Global.GetNameObjectFromDictionary(Dict, "Type", "", false), "Pages") == 0)
						{
							LKids =  Dict.GetItemByName("Kids");
							if ((LKids is SBPDFCore.TElPDFRef) && ((LKids as SBPDFCore.TElPDFRef).Obj != null))
							LKids =  ((LKids as SBPDFCore.TElPDFRef)).Obj.Obj;
							if (LKids is SBPDFCore.TElPDFArray)
							{
								LOldCount = LIndex + 1;
								int LLastKid = (int)((LKids as SBPDFCore.TElPDFArray).Count-1);
								I = 0;
								if (I <= LLastKid)
								{
									LLastKid++;
									do {
										if ((LKids as SBPDFCore.TElPDFArray)[I] is SBPDFCore.TElPDFRef)
										{
											List.Insert(LOldCount, ((LKids as SBPDFCore.TElPDFArray)[I] as SBPDFCore.TElPDFRef).Obj.Obj);
											LOldCount++;
										} else
										if ((LKids as SBPDFCore.TElPDFArray)[I] is SBPDFCore.TElPDFDictionary)
										{
											List.Insert(LOldCount, (LKids as SBPDFCore.TElPDFArray)[I]);
											LOldCount++;
										}
										I++;
									} while (I != LLastKid);
								}
							}
							List.RemoveAt(LIndex);
							LFound =  true;
							break;
						}
						LIndex++;
					} while (LIndex != LLast);
				}
			} while (LFound);
		}

		/// <summary>
		/// Clears List and fills it with Dict and every dictionary below it through Kids, in
		/// depth-first pre-order. Each node's kids are inserted right after it in the work list
		/// before the node moves to List. D with Kids A and B, where A has Kid C, yields D, A, C,
		/// B. Inner nodes are included, not only leaves.
		/// </summary>
		internal void ExpandNameTree(SBPDFCore.TElPDFDictionary Dict, SBLists.ArrayList List)
		{
			SBLists.ArrayList LSrcList;

			SBPDFCore.TElPDFObject LKids;

			LSrcList = new SBLists.ArrayList();
			try
			{
				LSrcList.Add(Dict);
				List.Clear();
				while (LSrcList.Count > 0)
				{

					LKids =  (LSrcList[0] as SBPDFCore.TElPDFDictionary).GetItemByName("Kids");
					if ((LKids is SBPDFCore.TElPDFRef) && ((LKids as SBPDFCore.TElPDFRef).Obj != null))
					LKids =  ((LKids as SBPDFCore.TElPDFRef)).Obj.Obj;
					if (LKids is SBPDFCore.TElPDFArray)
					{
						SBPDFCore.TElPDFObject LItem;

						int LLast = (int)((LKids as SBPDFCore.TElPDFArray).Count-1);
						int I = 0;
						if (I <= LLast)
						{
							LLast++;
							do {
								LItem =  (LKids as SBPDFCore.TElPDFArray)[I];
								if ((LItem is SBPDFCore.TElPDFRef) && ((LItem as SBPDFCore.TElPDFRef).Obj != null))
								LItem =  ((LItem as SBPDFCore.TElPDFRef)).Obj.Obj;
								if (LItem is SBPDFCore.TElPDFDictionary)
								LSrcList.Insert(I + 1, LItem);
								I++;
							} while (I != LLast);
						}
					}
					List.Add(LSrcList[0]);
					LSrcList.RemoveAt(0);
				}
			}
			finally
			{
				object __tmp = LSrcList;
				SBUtils.__Global.FreeAndNil(ref __tmp);
				LSrcList =  (SBLists.ArrayList)__tmp;
			}
		}

		/// <summary>
		/// Accepts only 40 or 128, and only while the stream algorithm is 28673. For any other
		/// algorithm the value is dropped without error, so the algorithm must be set before the
		/// key size.
		/// </summary>
		internal void SetStreamEncryptionKeyBits(int Value)
		{
			TElPDFSecurityHandler __self = this;
			if (__self.StreamEncryptionAlgorithm == 28673)
			{
				if ((Value == 128) || (Value == 40))
				FStreamEncryptionKeyBits =  Value; else
				throw new EElPDFSecurityHandlerError(721190, "Invalid key size");
			}
		}

		/// <summary>
		/// String counterpart with the same rule, checked against the string algorithm.
		/// </summary>
		internal void SetStringEncryptionKeyBits(int Value)
		{
			TElPDFSecurityHandler __self = this;
			if (__self.StringEncryptionAlgorithm == 28673)
			{
				if ((Value == 128) || (Value == 40))
				FStringEncryptionKeyBits =  Value; else
				throw new EElPDFSecurityHandlerError(721190, "Invalid key size");
			}
		}

		/// <summary>
		/// Reads V (0 when absent), the Filter name into FCustomName and Length (40 when absent)
		/// from the encryption dictionary. It then adds to FIgnoredObjects whatever
		/// CollectEncryptableObjects finds in that dictionary. Any exception is offered to
		/// DefaultExceptionHandler. If that returns true the original is rethrown; otherwise a
		/// generic invalid-handler error replaces it.
		/// </summary>
		protected internal void LoadBaseEncryptionProps(SBPDFCore.TElPDFDictionary Dict)
		{
			TElPDFSecurityHandler __self = this;
			SBLists.ArrayList LList;

			SBLists.ArrayList LList1;

			try
			{
				FFilterV =  SBPDFCore.__Global.GetIntObjectFromDictionary(Dict, "V", 0, false);
				FCustomName =  SBPDFCore.__Global.GetNameObjectFromDictionary(Dict, "Filter", "", false);
				FFilterLength =  SBPDFCore.__Global.GetIntObjectFromDictionary(Dict, "Length", 40, false);
				LList = new SBLists.ArrayList();
				try
				{
					LList1 = new SBLists.ArrayList();
					try
					{
						LList.Add(Dict);
						CollectEncryptableObjects(LList, LList1);
						int LLast = LList1.Count- 1;
						int I = 0;
						if (I <= LLast)
						{
							LLast++;
							do {
								FIgnoredObjects.Add(LList1[I]);
								I++;
							} while (I != LLast);
						}
					}
					finally
					{
						object __tmp = LList1;
						SBUtils.__Global.FreeAndNil(ref __tmp);
						LList1 =  (SBLists.ArrayList)__tmp;
					}
				}
				finally
				{
					object __tmp = LList;
					SBUtils.__Global.FreeAndNil(ref __tmp);
					LList =  (SBLists.ArrayList)__tmp;
				}
			}
			catch (System.Exception E)
			{
				if (SBBaseClasses.__Global.DefaultExceptionHandler(E, __self.InternalObjectID))
				throw;
				throw new EElPDFSecurityHandlerError(721187, "Invalid security handler information");
			}
		}

		/// <summary>
		/// Reads the standard signature dictionary entries, but every result is released or
		/// discarded. The method therefore acts only through what the getters do with their final
		/// flag. That flag is true for Filter and Contents, for the Cert array when SubFilter is
		/// adbe.x509.rsa_sha1 and no Cert string was found, and for ByteRange when SignatureType is
		/// 1.
		/// </summary>
		protected internal void LoadBaseSignatureProps(SBPDFCore.TElPDFDictionary Dict, short SignatureType)
		{
			string LType = default(string) , LFilter = default(string) , LSubFilter = default(string);
			byte[] LContents = default(byte[] ) , LName = default(byte[] ) , LLocation = default(byte[] ), LReason = default(byte[] ), LContactInfo = default(byte[] ), LOldCert = default(byte[] );
			try
			{
				LType =  SBPDFCore.__Global.GetNameObjectFromDictionary(Dict, "Type", "Sig", false);
				LFilter =  SBPDFCore.__Global.GetNameObjectFromDictionary(Dict, "Filter", "", true);
				LSubFilter =  SBPDFCore.__Global.GetNameObjectFromDictionary(Dict, "SubFilter", "", false);
				LContents =  SBPDFCore.__Global.GetStringObjectFromDictionary(Dict, "Contents", true);
				bool LCertRequired;
				LCertRequired = SBUtils.__Global.CompareStr(LSubFilter, "adbe.x509.rsa_sha1") == 0;
				LOldCert =  SBPDFCore.__Global.GetStringObjectFromDictionary(Dict, "Cert", false);
				int LCertLength;
				if (LOldCert != null)
				LCertLength = LOldCert.Length;
				else
				LCertLength = 0;
				if (LCertLength == 0)
				SBPDFCore.__Global.GetArrayObjectFromDictionary(Dict, "Cert", LCertRequired);
				if (SignatureType == 1)
				SBPDFCore.__Global.GetArrayObjectFromDictionary(Dict, "ByteRange", true);
				SBPDFCore.__Global.GetArrayObjectFromDictionary(Dict, "Changes", false);
				LName =  SBPDFCore.__Global.GetStringObjectFromDictionary(Dict, "Name", false);
				LLocation =  SBPDFCore.__Global.GetStringObjectFromDictionary(Dict, "Location", false);
				LReason =  SBPDFCore.__Global.GetStringObjectFromDictionary(Dict, "Reason", false);
				LContactInfo =  SBPDFCore.__Global.GetStringObjectFromDictionary(Dict, "ContactInfo", false);
				SBPDFCore.__Global.GetIntObjectFromDictionary(Dict, "R", 0, false);
				SBPDFCore.__Global.GetIntObjectFromDictionary(Dict, "V", 0, false);
				SBPDFCore.__Global.GetDictionaryObjectFromDictionary(Dict, "Prop_Build", false);
				SBPDFCore.__Global.GetIntObjectFromDictionary(Dict, "Prop_AuthTime", 0, false);
				SBPDFCore.__Global.GetNameObjectFromDictionary(Dict, "Prop_AuthType", "", false);
			}
			finally
			{
				SBUtils.__Global.ReleaseString(ref LType);
				SBUtils.__Global.ReleaseString(ref LFilter);
				SBUtils.__Global.ReleaseString(ref LSubFilter);
				SBUtils.__Global.ReleaseArray(ref LContents);
				SBUtils.__Global.ReleaseArray(ref LName);
				SBUtils.__Global.ReleaseArray(ref LLocation);
				SBUtils.__Global.ReleaseArray(ref LReason);
				SBUtils.__Global.ReleaseArray(ref LContactInfo);
				SBUtils.__Global.ReleaseArray(ref LOldCert);
			}
		}

		/// <summary>
		/// Looks up the crypt filter dictionaries named by the two handler names and turns each CFM
		/// into a method with GetEncryptionMethod, where a missing filter means emNone. It then
		/// derives both algorithm codes from those methods. Exceptions are handled as in
		/// LoadBaseEncryptionProps.
		/// </summary>
		protected internal void LoadBaseCipherInfo(SBPDFCore.TElPDFDictionary Dict, string StreamEncHandlerName, string StringEncHandlerName)
		{
			TElPDFSecurityHandler __self = this;
			try
			{
				SBPDFCore.TElPDFDictionary LCFDict = SBPDFCore.__Global.GetDictionaryObjectFromDictionary(Dict, StreamEncHandlerName, false);

				FStreamEncryptionMethod =  GetEncryptionMethod(LCFDict);
				LCFDict =  SBPDFCore.__Global.GetDictionaryObjectFromDictionary(Dict, StringEncHandlerName, false);
				FStringEncryptionMethod =  GetEncryptionMethod(LCFDict);
				FStreamEncryptionAlgorithm =  GetEncryptionAlgorithm(FStreamEncryptionMethod);
				FStringEncryptionAlgorithm =  GetEncryptionAlgorithm(FStringEncryptionMethod);
			}
			catch (System.Exception E)
			{
				if (SBBaseClasses.__Global.DefaultExceptionHandler(E, __self.InternalObjectID))
				throw;
				throw new EElPDFSecurityHandlerError(721187, "Invalid security handler information");
			}
		}

		/// <summary>
		/// Runs before decryption. It records the catalog's Metadata stream, lets the document fill
		/// FSigContents, and adds both strings of a two-entry document ID to FIgnoredObjects so
		/// DecryptObject leaves them as read. Metadata is found only when Root and Metadata are
		/// both references.
		/// </summary>
		protected internal void LoadBaseDocumentInfo(SBPDFCore.TElPDFFile F)
		{
			FMetadata = null;
			SBPDFCore.TElPDFObject tmp = F.Trailer.GetItemByName("Root");

			if (((tmp != null)) && ((tmp is SBPDFCore.TElPDFRef)) && (((tmp as SBPDFCore.TElPDFRef).Obj.Obj is SBPDFCore.TElPDFDictionary)))
			{
				SBPDFCore.TElPDFObject LMetadata = ((tmp as SBPDFCore.TElPDFRef).Obj.Obj as SBPDFCore.TElPDFDictionary).GetItemByName("Metadata");

				if (((LMetadata != null)) && ((LMetadata is SBPDFCore.TElPDFRef)) && (((LMetadata as SBPDFCore.TElPDFRef).Obj.Obj is SBPDFCore.TElPDFStream)))
				FMetadata = ((LMetadata as SBPDFCore.TElPDFRef).Obj.Obj as SBPDFCore.TElPDFStream);
			}
			FDocument.GetSignatureContentsObj(FSigContents);
			SBPDFCore.TElPDFArray LID = FDocument.GetDocumentID();

			if ((LID != null) && (LID.Count == 2))
			{
				FIgnoredObjects.Add(LID[0]);
				FIgnoredObjects.Add(LID[1]);
			}
		}

		/// <summary>
		/// Writes Filter when the dictionary lacks it, using CustomName or else GetName. For V 4 or
		/// 5 it also builds crypt filter dictionaries. SaveCustomCipherInfo may fill and name them,
		/// and unnamed ones become StdCF. StmF and StrF are set to those names. CF receives the
		/// stream filter, and the string filter too when the names differ. When both share a name,
		/// only the stream filter's settings are written.
		/// </summary>
		protected internal void SaveBaseEncryptionProps(SBPDFCore.TElPDFDictionary Dict)
		{
			TElPDFSecurityHandler __self = this;
			SBPDFCore.TElPDFObject Tmp;

			SBPDFCore.TElPDFDictionary LStmCF;

			SBPDFCore.TElPDFDictionary LStrCF;

			SBPDFCore.TElPDFDictionary LCFDict;

			string LStmItem = null;

			string LStrItem = null;

			Tmp =  Dict.GetItemByName("Filter");
			if (Tmp == null)
			{
				Tmp =  new SBPDFCore.TElPDFName(FDocument.FPDFFile);
				if (LengthOf(__self.CustomName) == 0)
				(Tmp as SBPDFCore.TElPDFName).Name =  GetName(); else
				(Tmp as SBPDFCore.TElPDFName).Name =  __self.CustomName;
				Dict.Add(SBUtils.__Global.BytesOfString("Filter"), Tmp);
			}
			if ((FFilterV == 4) || (FFilterV == 5))
			{
				try
				{
					LStmCF =  new SBPDFCore.TElPDFDictionary(FDocument.FPDFFile);
					LStmCF.Render =  true;
					LStrCF =  new SBPDFCore.TElPDFDictionary(FDocument.FPDFFile);
					LStrCF.Render =  true;
					// Subclasses may add entries and choose the filter names here. The base
					// implementation leaves both names empty.
					__self.SaveCustomCipherInfo(LStrCF, TSBPDFEncryptionSubject.esString, ref LStrItem);
					__self.SaveCustomCipherInfo(LStmCF, TSBPDFEncryptionSubject.esStream, ref LStmItem);
					if (LengthOf(LStrItem) == 0)
					LStrItem =  "StdCF";
					if (LengthOf(LStmItem) == 0)
					LStmItem =  "StdCF";
					Tmp =  Dict.GetItemByName("StmF");
					if (Tmp == null)
					{
						Tmp =  new SBPDFCore.TElPDFName(FDocument.FPDFFile);
						Dict.Add(SBUtils.__Global.BytesOfString("StmF"), Tmp);
					}
					(Tmp as SBPDFCore.TElPDFName).Name =  LStmItem;
					Tmp =  Dict.GetItemByName("StrF");
					if (Tmp == null)
					{
						Tmp =  new SBPDFCore.TElPDFName(FDocument.FPDFFile);
						Dict.Add(SBUtils.__Global.BytesOfString("StrF"), Tmp);
					}
					(Tmp as SBPDFCore.TElPDFName).Name =  LStrItem;
					LCFDict =  SBPDFCore.__Global.GetDictionaryObjectFromDictionary(Dict, "CF", false);
					if (LCFDict == null)
					{
						LCFDict =  new SBPDFCore.TElPDFDictionary(FDocument.FPDFFile);
						LCFDict.Render =  true;
						Dict.Add(SBUtils.__Global.BytesOfString("CF"), LCFDict);
					}
					__self.SaveCryptFilter(LStmCF, __self.FStreamEncryptionMethod);
					if (LStrCF != null)
					__self.SaveCryptFilter(LStrCF, __self.FStringEncryptionMethod);
					LCFDict.Add(SBUtils.__Global.BytesOfString(LStmItem), LStmCF);
					if ((LStrCF != null) && (SBUtils.__Global.CompareStr(LStrItem, LStmItem) != 0))
					LCFDict.Add(SBUtils.__Global.BytesOfString(LStrItem), LStrCF);
				}
				finally
				{
					SBUtils.__Global.ReleaseString(ref LStrItem);
					SBUtils.__Global.ReleaseString(ref LStmItem);
				}
			}
		}

		/// <summary>
		/// Sets Filter to CustomName when it is non-empty, otherwise to GetName.
		/// </summary>
		protected internal void SaveBaseSignatureProps(SBPDFCore.TElPDFDictionary Dict)
		{
			TElPDFSecurityHandler __self = this;
			if (LengthOf(__self.CustomName) == 0)
			SBPDFCore.__Global.AddNameObjectToDictionary(Dict, "Filter", GetName()); else
			SBPDFCore.__Global.AddNameObjectToDictionary(Dict, "Filter", __self.CustomName);
		}

		/// <summary>
		/// Writes nothing. Cipher settings are written by SaveBaseEncryptionProps through
		/// SaveCryptFilter.
		/// </summary>
		protected internal void SaveBaseCipherInfo(SBPDFCore.TElPDFDictionary Dict)
		{

		}

		/// <summary>
		/// Subclass hook for handler-specific encryption entries. It is empty here, like the other
		/// Load and Save Custom hooks that follow.
		/// </summary>
		protected internal virtual void LoadCustomEncryptionProps(SBPDFCore.TElPDFDictionary Dict)
		{

		}

		protected internal virtual void LoadCustomSignatureProps(SBPDFCore.TElPDFDictionary Dict, short SignatureType)
		{

		}

		protected internal virtual void LoadCustomCipherInfo(SBPDFCore.TElPDFDictionary Dict, string StreamEncHandlerName, string StringEncHandlerName)
		{

		}

		protected internal virtual void LoadCustomDocumentInfo(SBPDFCore.TElPDFFile F)
		{

		}

		protected internal virtual void SaveCustomEncryptionProps(SBPDFCore.TElPDFDictionary Dict)
		{

		}

		protected internal virtual void SaveCustomSignatureProps(SBPDFCore.TElPDFDictionary Dict)
		{

		}

		/// <summary>
		/// Subclasses can fill Dict for the given subject and set FilterName. An empty FilterName
		/// makes SaveBaseEncryptionProps use StdCF.
		/// </summary>
		protected internal virtual void SaveCustomCipherInfo(SBPDFCore.TElPDFDictionary Dict, TSBPDFEncryptionSubject Subject, ref string FilterName)
		{

		}

		/// <summary>
		/// Returns 3 when streams use 28679, the emAESV3 code, and -1 otherwise.
		/// InitializeEncryption writes the catalog extension entry only for positive levels.
		/// </summary>
		protected internal virtual int GetEncryptionAdobeExtensionLevel()
		{
			int Result;

			if (FStreamEncryptionAlgorithm == 28679)
			Result =  3;
			else
			Result =  -1;
			return Result;
		}

		/// <summary>
		/// Runs before encrypting. It finds the metadata stream and settles V, Length and the crypt
		/// methods from the stream algorithm, raising the file version to match. For 28673, V is 1
		/// with 40-bit keys or 2 otherwise, or 4 with crypt filters when metadata must stay plain.
		/// 28677 gives V 4 with AESV2, and 28679 gives V 5 with AESV3 plus an ADBE extension entry.
		/// Any other code gives V 4 with no encryption. The document ID strings are then added to
		/// FIgnoredObjects.
		/// </summary>
		protected internal virtual void InitializeEncryption(SBPDFCore.TElPDFFile F)
		{
			TElPDFSecurityHandler __self = this;
			SBPDFCore.TElPDFObject tmp;

			FMetadata = null;
			SBPDFCore.TElPDFArray LID;

			tmp =  FDocument.FPDFFile.Trailer.GetItemByName("Root");
			if (((tmp != null)) && ((tmp is SBPDFCore.TElPDFRef)) && (((tmp as SBPDFCore.TElPDFRef).Obj.Obj is SBPDFCore.TElPDFDictionary)))
			{
				SBPDFCore.TElPDFObject LMetadata = ((tmp as SBPDFCore.TElPDFRef).Obj.Obj as SBPDFCore.TElPDFDictionary).GetItemByName("Metadata");

				if (((LMetadata != null)) && ((LMetadata is SBPDFCore.TElPDFRef)) && (((LMetadata as SBPDFCore.TElPDFRef).Obj.Obj is SBPDFCore.TElPDFStream)))
				FMetadata = ((LMetadata as SBPDFCore.TElPDFRef).Obj.Obj as SBPDFCore.TElPDFStream);
			}
			// Without a metadata stream there is nothing to leave plain, so the flag is forced on.
			// This also keeps the 28673 branch below on V 1 or 2.
			if (FMetadata == null)
			__self.FEncryptMetadata =  true;
			if (FStreamEncryptionAlgorithm == 28673)
			{
				if ((FEncryptMetadata) || (FMetadata == null))
				{
					if (__self.StreamEncryptionKeyBits == 40)
					{
						FFilterV =  1;
						FFilterLength =  40;
					}
					else
					{
						FFilterV =  2;
						FFilterLength =  128;
					}
				}
				else
				{
					FFilterV =  4;
					FFilterLength =  128;
				}
				FStreamEncryptionMethod =  TSBPDFSecurityHandlerEncryptionMethod.emV2;
				FStringEncryptionMethod =  TSBPDFSecurityHandlerEncryptionMethod.emV2;
				// The version is only raised, never lowered. Files with cross-reference streams
				// get the higher floor.
				if (F.XRefStreamsUsed)
				F.Version =  (int)SBUtils.__Global.Max(F.Version, 150); else
				F.Version =  (int)SBUtils.__Global.Max(F.Version, 140);
			}
			else
			if (FStreamEncryptionAlgorithm == 28677)
			{
				FFilterV =  4;
				FFilterLength =  128;
				FStreamEncryptionMethod =  TSBPDFSecurityHandlerEncryptionMethod.emAESV2;
				FStringEncryptionMethod =  TSBPDFSecurityHandlerEncryptionMethod.emAESV2;
				F.Version =  (int)SBUtils.__Global.Max(F.Version, 160);
			}
			else
			if (FStreamEncryptionAlgorithm == 28679)
			{
				FFilterV =  5;
				FFilterLength =  256;
				FStreamEncryptionMethod =  TSBPDFSecurityHandlerEncryptionMethod.emAESV3;
				FStringEncryptionMethod =  TSBPDFSecurityHandlerEncryptionMethod.emAESV3;
				F.Version =  (int)SBUtils.__Global.Max(F.Version, 170);
				SBPDFCore.TElPDFDictionary LCatalog;

				SBPDFCore.TElPDFDictionary LExtensions;

				SBPDFCore.TElPDFDictionary LADBE;

				string LBaseVersion = null;

				int LExtLevel = GetEncryptionAdobeExtensionLevel();
				tmp =  FDocument.FPDFFile.Trailer.GetItemByName("Root");
				// The extension entry is added only for a positive level and only when Root is a
				// reference to a dictionary.
				if (((LExtLevel > 0) && (tmp != null)) && ((tmp is SBPDFCore.TElPDFRef)) && (((tmp as SBPDFCore.TElPDFRef).Obj.Obj is SBPDFCore.TElPDFDictionary)))
				{
					LCatalog =  (tmp as SBPDFCore.TElPDFRef).Obj.Obj as SBPDFCore.TElPDFDictionary;
					LExtensions =  SBPDFCore.__Global.GetDictionaryObjectFromDictionary(LCatalog, "Extensions", false);
					if (LExtensions == null)
					{
						LExtensions =  new SBPDFCore.TElPDFDictionary(F);
						LExtensions.Render =  true;
						LCatalog.Add("Extensions", LExtensions);
					}
					LCatalog =  LExtensions;
					LADBE =  SBPDFCore.__Global.GetDictionaryObjectFromDictionary(LCatalog, "ADBE", false);
					if (LADBE == null)
					{
						LADBE =  new SBPDFCore.TElPDFDictionary(F);
						LADBE.Render =  true;
						LCatalog.Add("ADBE", LADBE);
					}
					LBaseVersion =  SBPDFCore.__Global.GetNameObjectFromDictionary(LADBE, "BaseVersion", "", false);
					// A new ADBE entry gets BaseVersion 1.7 and this level. An existing 1.7 entry
					// keeps the larger of the two levels, and an entry with any other BaseVersion
					// is left untouched.
					if (LengthOf(LBaseVersion) == 0)
					{
						SBPDFCore.__Global.AddNameObjectToDictionary(LADBE, "BaseVersion", "1.7", true);
						SBPDFCore.__Global.AddIntObjectToDictionary(LADBE, "ExtensionLevel", LExtLevel, true);
					}
					else
					if (LBaseVersion == "1.7")
					{
						LExtLevel = (int)SBUtils.__Global.Max(LExtLevel, SBPDFCore.__Global.GetIntObjectFromDictionary(LADBE, "ExtensionLevel", 0, false));
						SBPDFCore.__Global.AddIntObjectToDictionary(LADBE, "ExtensionLevel", LExtLevel, true);
					}
				}
			}
			else
			{
				FFilterV =  4;
				FFilterLength =  0;
				FStreamEncryptionMethod =  TSBPDFSecurityHandlerEncryptionMethod.emNone;
				FStringEncryptionMethod =  TSBPDFSecurityHandlerEncryptionMethod.emNone;
			}
			LID =  FDocument.GetDocumentID();
			if ((LID != null) && (LID.Count == 2))
			{
				FIgnoredObjects.Add(LID[0]);
				FIgnoredObjects.Add(LID[1]);
			}
		}

		/// <summary>
		/// Subclass hooks for the start of decryption, signing and verification. They are empty
		/// here.
		/// </summary>
		protected internal virtual void InitializeDecryption(SBPDFCore.TElPDFFile F)
		{

		}

		protected internal virtual void PreInitializeSigning(SBPDFCore.TElPDFFile F)
		{

		}

		protected internal virtual void InitializeSigning(SBPDFCore.TElPDFFile F)
		{

		}

		protected internal virtual void InitializeVerifying(SBPDFCore.TElPDFFile F)
		{

		}

		/// <summary>
		/// Subclasses return the file key. With the empty base result, GenerateStreamEncryptionKey
		/// hashes only the five number bytes and keeps min(16, 0 + 5) = 5 bytes.
		/// </summary>
		protected internal virtual byte[] GenerateEncryptionKey()
		{
			byte[] Result;

			Result =  SBUtils.__Global.EmptyArray();
			return Result;
		}

		/// <summary>
		/// Subclass hooks for the FFilterV 4 path when the method is neither V2 nor AES.
		/// EncryptObject calls EncryptBlock and EndEncryption twice each: first with an empty
		/// buffer and OutCount 0 to learn the size, then for real. An override should therefore
		/// report the needed size in OutCount when the room is too small. The base versions return
		/// false, so EncryptObject raises an internal error unless a subclass overrides them.
		/// </summary>
		protected internal virtual void BeginEncryption(SBPDFCore.TElPDFObject Obj)
		{

		}

		protected internal virtual bool EncryptBlock(byte[] InBuffer, int InStartIndex, int InCount, ref byte[] OutBuffer, int OutStartIndex, ref int OutCount)
		{
			bool Result = false;

			return Result;
		}

		protected internal virtual bool EndEncryption(ref byte[] OutBuffer, int OutStartIndex, ref int OutCount)
		{
			bool Result = false;

			return Result;
		}

		/// <summary>
		/// Decryption counterparts, called in the same two-step way by DecryptObject.
		/// </summary>
		protected internal virtual void BeginDecryption(SBPDFCore.TElPDFObject Obj)
		{

		}

		protected internal virtual bool DecryptBlock(byte[] InBuffer, int InStartIndex, int InCount, ref byte[] OutBuffer, int OutStartIndex, ref int OutCount)
		{
			bool Result = false;

			return Result;
		}

		protected internal virtual bool EndDecryption(ref byte[] OutBuffer, int OutStartIndex, ref int OutCount)
		{
			bool Result = false;

			return Result;
		}

		/// <summary>
		/// Hash, signing and timestamp hooks for subclasses. The base versions return empty arrays,
		/// false or zero.
		/// </summary>
		protected internal virtual void BeginHashCalculation()
		{

		}

		protected internal virtual bool HashBlock(byte[] InBuffer, int InStartIndex, int InCount)
		{
			bool Result = false;

			return Result;
		}

		protected internal virtual byte[] EndHashCalculation()
		{
			byte[] Result;

			Result =  SBUtils.__Global.EmptyArray();
			return Result;
		}

		protected internal virtual byte[] SignHash(byte[] Hash, int StartIndex, int Count)
		{
			byte[] Result;

			Result =  SBUtils.__Global.EmptyArray();
			return Result;
		}

		/// <summary>
		/// Besides the empty result, the base version sets the state out-parameter to null.
		/// </summary>
		protected internal virtual byte[] InitiateAsyncSign(byte[] Hash, int StartIndex, int Count, SBDC.TSBDCAsyncSignMethod AsyncSignMethod, SBDCSec.TElDCParameters DCPars, byte[] AdditionalData, ref SBDC.TElDCAsyncState State)
		{
			byte[] Result;

			Result =  SBUtils.__Global.EmptyArray();
			State =  null;
			return Result;
		}

		protected internal virtual byte[] CompleteAsyncSign(byte[] PreSig, SBDC.TElDCAsyncState State)
		{
			byte[] Result;

			Result =  SBUtils.__Global.EmptyArray();
			return Result;
		}

		protected internal virtual byte[] ExtractAsyncData(SBDC.TElDCAsyncState State)
		{
			byte[] Result;

			Result =  SBUtils.__Global.EmptyArray();
			return Result;
		}

		protected internal virtual bool ValidateHash(byte[] Hash, int StartIndex, int Count)
		{
			bool Result = false;

			return Result;
		}

		protected internal virtual int GetEstimatedSignatureSize(bool AsyncMode)
		{
			int Result = 0;

			return Result;
		}

		protected internal virtual byte[] AddSignatureTimestamp()
		{
			byte[] Result;

			Result =  SBUtils.__Global.EmptyArray();
			return Result;
		}

		/// <summary>
		/// The base version reports both change flags as false.
		/// </summary>
		protected internal virtual byte[] UpdateSignature(ref bool SignatureValueChanged, ref bool DocumentChanged)
		{
			SignatureValueChanged =  false;
			DocumentChanged =  false;
			byte[] Result;

			Result =  SBUtils.__Global.EmptyArray();
			return Result;
		}

		protected internal virtual void SigningCompleted(SBPDFCore.TElPDFObject SigDict)
		{

		}

		/// <summary>
		/// The base version returns all three texts empty, and the result is false.
		/// </summary>
		protected internal virtual bool GetSignatureInfo(ref string Header, ref string SignerInfo, ref string AlgoInfo)
		{
			Header =  SBStrUtils.__Global.EmptyString;
			SignerInfo =  SBStrUtils.__Global.EmptyString;
			AlgoInfo =  SBStrUtils.__Global.EmptyString;
			bool Result = false;

			return Result;
		}

		protected internal virtual bool IsSignatureFormatSupported(string Format)
		{
			bool Result = false;

			return Result;
		}

		protected internal virtual bool IsEncryptionFormatSupported(string Format)
		{
			bool Result = false;

			return Result;
		}

		/// <summary>
		/// Capability queries; the base handler claims none of them. IsPublicKeyHandler also
		/// decides whether SaveCryptFilter writes Length.
		/// </summary>
		protected internal virtual bool IsSignatureHandler()
		{
			bool Result = false;

			return Result;
		}

		protected internal virtual bool IsEncryptionHandler()
		{
			bool Result = false;

			return Result;
		}

		protected internal virtual bool IsPublicKeyHandler()
		{
			bool Result = false;

			return Result;
		}

		protected internal TElPDFDocument Document
		{
			get {
				return FDocument;
			}
		}

		/// <summary>
		/// Called at the end of the constructor, after every field has its default. FinalizeHandler
		/// is called first in Destroy, before anything is freed.
		/// </summary>
		protected internal virtual void Initialize()
		{

		}

		protected internal virtual void FinalizeHandler()
		{

		}

		/// <summary>
		/// Encrypts one stream or string in place; any other object kind raises an error. Streams
		/// of Type XRef are skipped. An unencrypted metadata stream only gets a Crypt filter. Other
		/// streams are compressed first when the document compresses, and objects in
		/// FIgnoredObjects stay plain. The cipher path depends on V and the method: RC4 for V 1 and
		/// 2 or V 4 with V2; AES with a random IV for V 4 with AESV2 or V 5 with AESV3; the
		/// subclass hooks for other V 4 methods; otherwise an error.
		/// </summary>
		protected internal void EncryptObject(SBPDFCore.TElPDFObject Obj)
		{
			TElPDFSecurityHandler __self = this;
			SBPDFCore.TElPDFStream LStm;

			SBPDFCore.TElPDFString LStr;

			byte[] LOrig;

			SBPDFCore.TElPDFDictionary LDict;

			SBPDFCore.TElPDFObject LItem, LNewItem;

			byte[] LSpool = null;

			byte[] BuiltSpool = null;

			int LIntVar;

			int LReadBytes, LWrittenBytes;

			byte[] LObjKey = SBUtils.__Global.BytesOfString("Filter");

			try
			{
				if (Obj is SBPDFCore.TElPDFStream)
				{
					LStm =  Obj as SBPDFCore.TElPDFStream;
					if (SBPDFCore.__Global.GetNameObjectFromDictionary(LStm.Dict, "Type", "", false) == "XRef")
					return;
					LOrig =  LStm.Stream;
					// OrigStream is cleared so hashing sees the newly written Stream rather than
					// bytes kept from an earlier read.
					LStm.OrigStream =  SBUtils.__Global.EmptyArray();
					// Metadata kept readable: the Filter entry is turned into an array if needed,
					// Crypt is appended, and the stream returns unencrypted. A Filter of any other
					// type raises an error.
					if ((LStm == FMetadata) && (!FEncryptMetadata))
					{
						LStm.Dict.Render =  true;
						LItem =  LStm.Dict.GetItemByName("Filter");
						if (LItem == null)
						{
							LNewItem =  new SBPDFCore.TElPDFArray(FDocument.FPDFFile);
							LStm.Dict.Add(LObjKey, LNewItem);
						} else
						if (LItem is SBPDFCore.TElPDFName)
						{
							LNewItem =  new SBPDFCore.TElPDFArray(FDocument.FPDFFile);
							LStm.Dict.Remove(LItem);
							(LNewItem as SBPDFCore.TElPDFArray).Add(LItem);
							LStm.Dict.Add(LObjKey, LNewItem);
						} else
						if (LItem is SBPDFCore.TElPDFArray)
						LNewItem =  LItem; else
						throw new EElPDFSecurityHandlerError(720899, "Invalid stream dictionary");
						(LNewItem as SBPDFCore.TElPDFArray).Render =  true;
						LItem =  new SBPDFCore.TElPDFName(FDocument.FPDFFile);
						(LItem as SBPDFCore.TElPDFName).Name =  "Crypt";
						(LNewItem as SBPDFCore.TElPDFArray).Add(LItem);
						return;
					}
					// Compression comes before encryption, and LOrig is read again because
					// CompressStream replaces Stream.
					if (FDocument.FCompress)
					{
						SBPDFCore.__Global.CompressStream(LStm, false);
						LOrig =  LStm.Stream;
					}
					// Set before the ignored-object check, so skipped streams get it too.
					LStm.CR2 =  (byte[])SBConstants.__Global.CRLFByteArray;
					if (FIgnoredObjects.IndexOf(Obj) >= 0)
					return;
					// RC4 output is as long as its input, so LSpool is sized once to the plain
					// length.
					if (((FFilterV == 1) || (FFilterV == 2)) || ((FFilterV == 4) && (FStreamEncryptionMethod == TSBPDFSecurityHandlerEncryptionMethod.emV2)))
					{
						__self.BeginEncryptionRC4(LStm);
						LWrittenBytes = LengthOf(LOrig);
						SBUtils.__Global.SetLength(ref LSpool, LWrittenBytes);
						if (!__self.EncryptBlockRC4(LOrig, 0, LWrittenBytes, ref LSpool, 0, ref LWrittenBytes))
						throw new EElPDFSecurityHandlerError(720897, "Internal error {0}", "ElPDFSecurityHandler.EncryptObject.1");
						SBUtils.__Global.SetLength(ref LSpool, LWrittenBytes);
						LStm.Stream =  LSpool;
					} else
					if ((FFilterV == 4) && (FStreamEncryptionMethod == TSBPDFSecurityHandlerEncryptionMethod.emAESV2) || ((FFilterV == 5) && (FStreamEncryptionMethod == TSBPDFSecurityHandlerEncryptionMethod.emAESV3)))
					{
						// A random 16-byte IV; the encrypted object is this IV followed by the
						// ciphertext.
						SBUtils.__Global.SetLength(ref LSpool, 16);
						SBRandom.__Global.SBRndGenerate(LSpool, 0, LengthOf(LSpool));
						__self.BeginEncryptionAES(LStm, LSpool, 0, LengthOf(LSpool));
						LWrittenBytes = LengthOf(LOrig);
						// Leaves room for the IV, the data and one extra block. EncryptBlockAES
						// writes from offset 16, just after the IV, and FinalizeEncryptionAES puts
						// the padded last block right after its output.
						SBUtils.__Global.SetLength(ref LSpool, LWrittenBytes + 32);
						if (!__self.EncryptBlockAES(LOrig, 0, LWrittenBytes, ref LSpool, 16, ref LWrittenBytes))
						throw new EElPDFSecurityHandlerError(720897, "Internal error {0}", "ElPDFSecurityHandler.EncryptObject.7");
						LReadBytes = 16;
						if (!__self.FinalizeEncryptionAES(ref LSpool, LWrittenBytes + 16, ref LReadBytes))
						throw new EElPDFSecurityHandlerError(720897, "Internal error {0}", "ElPDFSecurityHandler.EncryptObject.8");
						// The final size is the IV, plus the block output, plus the padded block.
						SBUtils.__Global.SetLength(ref LSpool, LWrittenBytes + 16 + LReadBytes);
						LStm.Stream =  LSpool;
					} else
					if (FFilterV == 4)
					{
						__self.BeginEncryption(LStm);
						LWrittenBytes = 0;
						BuiltSpool =  SBUtils.__Global.EmptyArray();
						// Size query: an empty output with OutCount 0 asks how many bytes
						// EncryptBlock needs, and LSpool is sized from the answer.
						__self.EncryptBlock(LOrig, 0, LengthOf(LOrig), ref BuiltSpool, 0, ref LWrittenBytes);
						SBUtils.__Global.SetLength(ref LSpool, LWrittenBytes);
						if (!__self.EncryptBlock(LOrig, 0, LengthOf(LOrig), ref LSpool, 0, ref LWrittenBytes))
						throw new EElPDFSecurityHandlerError(720897, "Internal error {0}", "ElPDFSecurityHandler.EncryptObject.2");
						SBUtils.__Global.SetLength(ref LSpool, LWrittenBytes);
						LIntVar =  LWrittenBytes;
						LWrittenBytes = 0;
						BuiltSpool =  SBUtils.__Global.EmptyArray();
						__self.EndEncryption(ref BuiltSpool, 0, ref LWrittenBytes);
						SBUtils.__Global.SetLength(ref LSpool, LIntVar + LWrittenBytes);
						if (!__self.EndEncryption(ref LSpool, LIntVar, ref LWrittenBytes))
						throw new EElPDFSecurityHandlerError(720897, "Internal error {0}", "ElPDFSecurityHandler.EncryptObject.3");
						SBUtils.__Global.SetLength(ref LSpool, LIntVar + LWrittenBytes);
						LStm.Stream =  LSpool;
					} else
					throw new EElPDFSecurityHandlerError(721159, "Unsupported encryption algorithm: {0}", FFilterV);
				} else
				if (Obj is SBPDFCore.TElPDFString)
				{
					LStr =  Obj as SBPDFCore.TElPDFString;
					if (FIgnoredObjects.IndexOf(Obj) >= 0)
					return;
					// Strings inside an XRef stream dictionary are not encrypted.
					if ((Obj.Parent is SBPDFCore.TElPDFDictionary) && (SBPDFCore.__Global.GetNameObjectFromDictionary(Obj.Parent as SBPDFCore.TElPDFDictionary, "Type", "", false) == "XRef"))
					return;
					// This matches a trailer ID array: a two-element array that is the ID of a
					// dictionary with Size above 1 and a Root entry. Its strings stay plain.
					if (((Obj.Parent is SBPDFCore.TElPDFArray) && (((Obj.Parent as SBPDFCore.TElPDFArray).Count == 2))) && (Obj.Parent.Parent is SBPDFCore.TElPDFDictionary))
					{
						LDict =  Obj.Parent.Parent as SBPDFCore.TElPDFDictionary;
						if ((SBPDFCore.__Global.GetArrayObjectFromDictionary(LDict, "ID", false) == Obj.Parent) && (SBPDFCore.__Global.GetIntObjectFromDictionary(LDict, "Size", 0, false) > 1) && (LDict.GetItemByName("Root") != null))
						return;
					}
					// Keeps the plain bytes in OrigBinaryValue, which HashObject prefers over the
					// encrypted BinaryValue.
					LStr.OrigBinaryValue =  LStr.BinaryValue;
					LOrig =  LStr.BinaryValue;
					if (((FFilterV == 1) || (FFilterV == 2)) || ((FFilterV == 4) && (FStringEncryptionMethod == TSBPDFSecurityHandlerEncryptionMethod.emV2)))
					{
						__self.BeginEncryptionRC4(LStr);
						LWrittenBytes = LengthOf(LOrig);
						SBUtils.__Global.SetLength(ref LSpool, LWrittenBytes);
						if (!__self.EncryptBlockRC4(LOrig, 0, LWrittenBytes, ref LSpool, 0, ref LWrittenBytes))
						throw new EElPDFSecurityHandlerError(720897, "Internal error {0}", "ElPDFSecurityHandler.EncryptObject.4");
						SBUtils.__Global.SetLength(ref LSpool, LWrittenBytes);
						LStr.BinaryValue =  LSpool;
					} else
					if ((FFilterV == 4) && (FStringEncryptionMethod == TSBPDFSecurityHandlerEncryptionMethod.emAESV2) || ((FFilterV == 5) && (FStringEncryptionMethod == TSBPDFSecurityHandlerEncryptionMethod.emAESV3)))
					{
						SBUtils.__Global.SetLength(ref LSpool, 16);
						SBRandom.__Global.SBRndGenerate(LSpool, 0, LengthOf(LSpool));
						__self.BeginEncryptionAES(LStr, LSpool, 0, LengthOf(LSpool));
						LWrittenBytes = LengthOf(LOrig);
						SBUtils.__Global.SetLength(ref LSpool, LWrittenBytes + 32);
						if (!__self.EncryptBlockAES(LOrig, 0, LWrittenBytes, ref LSpool, 16, ref LWrittenBytes))
						throw new EElPDFSecurityHandlerError(720897, "Internal error {0}", "ElPDFSecurityHandler.EncryptObject.9");
						LReadBytes = 16;
						if (!__self.FinalizeEncryptionAES(ref LSpool, LWrittenBytes + 16, ref LReadBytes))
						throw new EElPDFSecurityHandlerError(720897, "Internal error {0}", "ElPDFSecurityHandler.EncryptObject.10");
						SBUtils.__Global.SetLength(ref LSpool, LWrittenBytes + 16 + LReadBytes);
						LStr.BinaryValue =  LSpool;
					} else
					if (FFilterV == 4)
					{
						__self.BeginEncryption(LStr);
						LWrittenBytes = 0;
						BuiltSpool =  SBUtils.__Global.EmptyArray();
						__self.EncryptBlock(LOrig, 0, LengthOf(LOrig), ref BuiltSpool, 0, ref LWrittenBytes);
						SBUtils.__Global.SetLength(ref LSpool, LWrittenBytes);
						if (!__self.EncryptBlock(LOrig, 0, LengthOf(LOrig), ref LSpool, 0, ref LWrittenBytes))
						throw new EElPDFSecurityHandlerError(720897, "Internal error {0}", "ElPDFSecurityHandler.EncryptObject.5");
						SBUtils.__Global.SetLength(ref LSpool, LWrittenBytes);
						LIntVar =  LWrittenBytes;
						LWrittenBytes = 0;
						BuiltSpool =  SBUtils.__Global.EmptyArray();
						__self.EndEncryption(ref BuiltSpool, 0, ref LWrittenBytes);
						SBUtils.__Global.SetLength(ref LSpool, LIntVar + LWrittenBytes);
						if (!__self.EndEncryption(ref LSpool, LIntVar, ref LWrittenBytes))
						throw new EElPDFSecurityHandlerError(720897, "Internal error {0}", "ElPDFSecurityHandler.EncryptObject.6");
						SBUtils.__Global.SetLength(ref LSpool, LIntVar + LWrittenBytes);
						LStr.BinaryValue =  LSpool;
					} else
					throw new EElPDFSecurityHandlerError(721159, "Unsupported encryption algorithm: {0}", FFilterV);
				} else
				throw new EElPDFSecurityHandlerError(721184, "Cannot decrypt object {0}", Obj.GetType().Name);
			}
			finally
			{
				SBUtils.__Global.ReleaseArray(ref LSpool);
				SBUtils.__Global.ReleaseArray(ref BuiltSpool);
				SBUtils.__Global.ReleaseArray(ref LObjKey);
			}
		}

		/// <summary>
		/// Decrypts one stream or string in place, mirroring EncryptObject. For streams it first
		/// handles a leading Crypt filter, skips XRef streams, plain metadata and ignored objects,
		/// and keeps the encrypted bytes in OrigStream. Strings also skip signature contents, XRef
		/// and trailer ID strings, and the encryption dictionary's own strings. AES data must be
		/// the 16-byte IV followed by whole blocks.
		/// </summary>
		protected internal void DecryptObject(SBPDFCore.TElPDFObject Obj)
		{
			TElPDFSecurityHandler __self = this;
			SBPDFCore.TElPDFStream LStm;

			SBPDFCore.TElPDFString LStr;

			byte[] LOrig;

			SBPDFCore.TElPDFDictionary LDict;

			SBPDFCore.TElPDFObject LFilters, LFilterDesc;

			string LFilterName;

			byte[] LSpool = null;

			byte[] BuiltSpool = null;

			int LReadBytes, LWrittenBytes;

			try
			{
				if (Obj is SBPDFCore.TElPDFStream)
				{
					LStm =  Obj as SBPDFCore.TElPDFStream;
					if (SBPDFCore.__Global.GetNameObjectFromDictionary(LStm.Dict, "Type", "", false) == "XRef")
					return;
					LFilters =  LStm.Dict.GetItemByName("Filter");
					if (LFilters != null)
					{
						if ((LFilters is SBPDFCore.TElPDFRef) && ((LFilters as SBPDFCore.TElPDFRef).Obj != null))
						LFilters =  ((LFilters as SBPDFCore.TElPDFRef)).Obj.Obj;
						LFilterName =  "";
						if (LFilters is SBPDFCore.TElPDFName)
						LFilterName =  (LFilters as SBPDFCore.TElPDFName).Name; else
						if (LFilters is SBPDFCore.TElPDFArray)
						{
							if (((LFilters as SBPDFCore.TElPDFArray).Count > 0) && ((LFilters as SBPDFCore.TElPDFArray)[0] is SBPDFCore.TElPDFName))
							LFilterName =  ((LFilters as SBPDFCore.TElPDFArray)[0] as SBPDFCore.TElPDFName).Name;
						}
						// Only the first filter is examined. A Crypt filter without
						// CryptFilterDecodeParms is removed and the stream returns undecrypted. A
						// Crypt filter naming Identity is removed along with its parameters and
						// also returns undecrypted. A parameter dictionary without Type counts as
						// CryptFilterDecodeParms, and one without Name counts as Identity. A Crypt
						// filter naming any other filter falls through to normal decryption.
						if (LFilterName == "Crypt")
						{
							LFilterDesc =  LStm.Dict.GetItemByName("DecodeParms");
							if (LFilterDesc == null)
							LFilterDesc =  LStm.Dict.GetItemByName("DP");
							if ((LFilterDesc is SBPDFCore.TElPDFRef) && ((LFilterDesc as SBPDFCore.TElPDFRef).Obj != null))
							LFilterDesc =  ((LFilterDesc as SBPDFCore.TElPDFRef)).Obj.Obj;
							LDict =  null;
							if (LFilterDesc is SBPDFCore.TElPDFDictionary)
							LDict =  LFilterDesc as SBPDFCore.TElPDFDictionary; else
							if (LFilterDesc is SBPDFCore.TElPDFArray)
							{
								if (((LFilterDesc as SBPDFCore.TElPDFArray).Count > 0) && ((LFilterDesc as SBPDFCore.TElPDFArray)[0] is SBPDFCore.TElPDFDictionary))
								LDict =  ((LFilterDesc as SBPDFCore.TElPDFArray)[0] as SBPDFCore.TElPDFDictionary);
							}
							if ((LDict == null) || (SBPDFCore.__Global.GetNameObjectFromDictionary(LDict, "Type", "CryptFilterDecodeParms", false) != "CryptFilterDecodeParms"))
							{
								if ((LFilters is SBPDFCore.TElPDFName) || ((LFilters is SBPDFCore.TElPDFArray) && ((LFilters as SBPDFCore.TElPDFArray).Count == 1)))
								LStm.Dict.RemoveItemByName("Filter"); else
								if (LFilters is SBPDFCore.TElPDFArray)
								(LFilters as SBPDFCore.TElPDFArray).Remove((LFilters as SBPDFCore.TElPDFArray)[0]);
								return;
							}
							if (((LDict != null) && (SBPDFCore.__Global.GetNameObjectFromDictionary(LDict, "Type", "CryptFilterDecodeParms", false) == "CryptFilterDecodeParms")) && (SBPDFCore.__Global.GetNameObjectFromDictionary(LDict, "Name", "Identity", false) == "Identity"))
							{
								if ((LFilters is SBPDFCore.TElPDFName) || ((LFilters is SBPDFCore.TElPDFArray) && ((LFilters as SBPDFCore.TElPDFArray).Count == 1)))
								LStm.Dict.RemoveItemByName("Filter"); else
								if (LFilters is SBPDFCore.TElPDFArray)
								(LFilters as SBPDFCore.TElPDFArray).Remove((LFilters as SBPDFCore.TElPDFArray)[0]);
								if ((LFilterDesc is SBPDFCore.TElPDFDictionary) || ((LFilterDesc is SBPDFCore.TElPDFArray) && ((LFilterDesc as SBPDFCore.TElPDFArray).Count == 1)))
								LStm.Dict.RemoveItemByName("DecodeParms"); else
								if (LFilterDesc is SBPDFCore.TElPDFArray)
								(LFilterDesc as SBPDFCore.TElPDFArray).Remove(LDict);
								return;
							}
						}
					}
					if ((LStm == FMetadata) && (!FEncryptMetadata))
					return;
					if (FIgnoredObjects.IndexOf(Obj) >= 0)
					return;
					LOrig =  LStm.Stream;
					LStm.CR2 =  (byte[])SBConstants.__Global.CRLFByteArray;
					if (((FFilterV == 1) || (FFilterV == 2)) || ((FFilterV == 4) && (FStreamEncryptionMethod == TSBPDFSecurityHandlerEncryptionMethod.emV2)))
					{
						__self.BeginDecryptionRC4(LStm);
						LWrittenBytes = LengthOf(LOrig);
						SBUtils.__Global.SetLength(ref LSpool, LWrittenBytes);
						if (!__self.DecryptBlockRC4(LOrig, 0, LWrittenBytes, ref LSpool, 0, ref LWrittenBytes))
						throw new EElPDFSecurityHandlerError(720897, "Internal error {0}", "ElPDFSecurityHandler.DecryptObject.1");
						SBUtils.__Global.SetLength(ref LSpool, LWrittenBytes);
						LStm.Stream =  LSpool;
						LStm.OrigStream =  LOrig;
					} else
					if ((FFilterV == 4) && (FStreamEncryptionMethod == TSBPDFSecurityHandlerEncryptionMethod.emAESV2) || ((FFilterV == 5) && (FStreamEncryptionMethod == TSBPDFSecurityHandlerEncryptionMethod.emAESV3)))
					{
						try
						{
							// Data shorter than one block, or not made of whole blocks, is
							// rejected. Exactly 16 bytes is an IV with no data and decrypts to
							// empty.
							if (LengthOf(LOrig) < 16)
							throw new EElPDFSecurityHandlerError(721188, "Invalid encrypted data");
							if (LengthOf(LOrig) % 16 != 0)
							throw new EElPDFSecurityHandlerError(721188, "Invalid encrypted data");
							if (LengthOf(LOrig) > 16)
							{
								__self.BeginDecryptionAES(LStm, LOrig, 0, 16);
								LWrittenBytes = LengthOf(LOrig) - 16;
								SBUtils.__Global.SetLength(ref LSpool, LWrittenBytes);
								if (!__self.DecryptBlockAES(LOrig, 16, LWrittenBytes, ref LSpool, 0, ref LWrittenBytes))
								throw new EElPDFSecurityHandlerError(720897, "Internal error {0}", "ElPDFSecurityHandler.DecryptObject.7");
								// The final call writes after the block output, with room for one
								// block, and reports the length left after unpadding. The total is
								// the two lengths added.
								LReadBytes = LWrittenBytes;
								LWrittenBytes = 16;
								if (!__self.FinalizeDecryptionAES(ref LSpool, LReadBytes, ref LWrittenBytes))
								throw new EElPDFSecurityHandlerError(720897, "Internal error {0}", "ElPDFSecurityHandler.DecryptObject.8");
								SBUtils.__Global.SetLength(ref LSpool, LReadBytes + LWrittenBytes);
								LStm.Stream =  LSpool;
							}
							else
							LStm.Stream =  SBUtils.__Global.EmptyArray();
							LStm.OrigStream =  LOrig;
						}
						catch (System.Exception)
						{
							// When metadata decryption fails while FEncryptMetadata is set, the
							// raw bytes are kept as both Stream and OrigStream instead of raising.
							// Any other failure is rethrown.
							if ((FEncryptMetadata) && (LStm == FMetadata))
							{
								LSpool =  SBUtils.__Global.CloneArray(LOrig);
								LStm.Stream =  LSpool;
								LStm.OrigStream =  LOrig;
							} else
							throw;
						}
					} else
					if (FFilterV == 4)
					{
						__self.BeginDecryption(LStm);
						LWrittenBytes = 0;
						BuiltSpool =  SBUtils.__Global.EmptyArray();
						__self.DecryptBlock(LOrig, 0, LengthOf(LOrig), ref BuiltSpool, 0, ref LWrittenBytes);
						SBUtils.__Global.SetLength(ref LSpool, LWrittenBytes);
						if (!__self.DecryptBlock(LOrig, 0, LengthOf(LOrig), ref LSpool, 0, ref LWrittenBytes))
						throw new EElPDFSecurityHandlerError(720897, "Internal error {0}", "ElPDFSecurityHandler.DecryptObject.2");
						SBUtils.__Global.SetLength(ref LSpool, LWrittenBytes);
						LReadBytes =  LWrittenBytes;
						LWrittenBytes = 0;
						BuiltSpool =  SBUtils.__Global.EmptyArray();
						__self.EndDecryption(ref BuiltSpool, 0, ref LWrittenBytes);
						SBUtils.__Global.SetLength(ref LSpool, LReadBytes + LWrittenBytes);
						if (!__self.EndDecryption(ref LSpool, LReadBytes, ref LWrittenBytes))
						throw new EElPDFSecurityHandlerError(720897, "Internal error {0}", "ElPDFSecurityHandler.DecryptObject.3");
						SBUtils.__Global.SetLength(ref LSpool, LReadBytes + LWrittenBytes);
						LStm.Stream =  LSpool;
						LStm.OrigStream =  LOrig;
					}
					else
					throw new EElPDFSecurityHandlerError(721159, "Unsupported encryption algorithm: {0}", FFilterV);
				} else
				if (Obj is SBPDFCore.TElPDFString)
				{
					LStr =  Obj as SBPDFCore.TElPDFString;
					if (FIgnoredObjects.IndexOf(Obj) >= 0)
					return;
					// Signature value strings listed in FSigContents are left as read.
					if (FSigContents.IndexOf(Obj) >= 0)
					return;
					if ((Obj.Parent is SBPDFCore.TElPDFDictionary) && (SBPDFCore.__Global.GetNameObjectFromDictionary(Obj.Parent as SBPDFCore.TElPDFDictionary, "Type", "", false) == "XRef"))
					return;
					if (((Obj.Parent is SBPDFCore.TElPDFArray) && (((Obj.Parent as SBPDFCore.TElPDFArray).Count == 2))) && (Obj.Parent.Parent is SBPDFCore.TElPDFDictionary))
					{
						LDict =  Obj.Parent.Parent as SBPDFCore.TElPDFDictionary;
						// The same trailer ID check as in EncryptObject, which also accepts an
						// XRef stream dictionary in place of a trailer with Root.
						if ((SBPDFCore.__Global.GetArrayObjectFromDictionary(LDict, "ID", false) == Obj.Parent) && (SBPDFCore.__Global.GetIntObjectFromDictionary(LDict, "Size", 0, false) > 1) && ((LDict.GetItemByName("Root") != null) || (SBPDFCore.__Global.GetNameObjectFromDictionary(LDict, "Type", "", false) == "XRef")))
						return;
					}
					if (Obj.Parent is SBPDFCore.TElPDFDictionary)
					{
						LDict =  Obj.Parent as SBPDFCore.TElPDFDictionary;
						// A dictionary holding Filter, StmF and StrF names is treated as the
						// encryption dictionary, and its strings are left as read.
						if ((LengthOf(SBPDFCore.__Global.GetNameObjectFromDictionary(LDict, "Filter", "", false)) > 0) && (LengthOf(SBPDFCore.__Global.GetNameObjectFromDictionary(LDict, "StmF", "", false)) > 0) && (LengthOf(SBPDFCore.__Global.GetNameObjectFromDictionary(LDict, "StrF", "", false)) > 0))
						return;
					}
					LOrig =  LStr.BinaryValue;
					if (((FFilterV == 1) || (FFilterV == 2)) || ((FFilterV == 4) && (FStringEncryptionMethod == TSBPDFSecurityHandlerEncryptionMethod.emV2)))
					{
						__self.BeginDecryptionRC4(LStr);
						LWrittenBytes = LengthOf(LOrig);
						SBUtils.__Global.SetLength(ref LSpool, LWrittenBytes);
						if (!__self.DecryptBlockRC4(LOrig, 0, LWrittenBytes, ref LSpool, 0, ref LWrittenBytes))
						throw new EElPDFSecurityHandlerError(720897, "Internal error {0}", "ElPDFSecurityHandler.DecryptObject.4");
						SBUtils.__Global.SetLength(ref LSpool, LWrittenBytes);
						LStr.BinaryValue =  LSpool;
					} else
					if ((FFilterV == 4) && (FStringEncryptionMethod == TSBPDFSecurityHandlerEncryptionMethod.emAESV2) || ((FFilterV == 5) && (FStringEncryptionMethod == TSBPDFSecurityHandlerEncryptionMethod.emAESV3)))
					{
						if (LengthOf(LOrig) < 16)
						throw new EElPDFSecurityHandlerError(721188, "Invalid encrypted data");
						if (LengthOf(LOrig) % 16 != 0)
						throw new EElPDFSecurityHandlerError(721188, "Invalid encrypted data");
						if (LengthOf(LOrig) > 16)
						{
							__self.BeginDecryptionAES(LStr, LOrig, 0, 16);
							LWrittenBytes = LengthOf(LOrig) - 16;
							SBUtils.__Global.SetLength(ref LSpool, LWrittenBytes);
							if (!__self.DecryptBlockAES(LOrig, 16, LWrittenBytes, ref LSpool, 0, ref LWrittenBytes))
							throw new EElPDFSecurityHandlerError(720897, "Internal error {0}", "ElPDFSecurityHandler.DecryptObject.7");
							LReadBytes = LWrittenBytes;
							LWrittenBytes = 16;
							if (!__self.FinalizeDecryptionAES(ref LSpool, LReadBytes, ref LWrittenBytes))
							throw new EElPDFSecurityHandlerError(720897, "Internal error {0}", "ElPDFSecurityHandler.DecryptObject.8");
							SBUtils.__Global.SetLength(ref LSpool, LReadBytes + LWrittenBytes);
							LStr.BinaryValue =  LSpool;
						}
						else
						LStr.BinaryValue =  SBUtils.__Global.EmptyArray();
					} else
					if (FFilterV == 4)
					{
						__self.BeginDecryption(LStr);
						LWrittenBytes = 0;
						BuiltSpool =  SBUtils.__Global.EmptyArray();
						__self.DecryptBlock(LOrig, 0, LengthOf(LOrig), ref BuiltSpool, 0, ref LWrittenBytes);
						SBUtils.__Global.SetLength(ref LSpool, LWrittenBytes);
						if (!__self.DecryptBlock(LOrig, 0, LengthOf(LOrig), ref LSpool, 0, ref LWrittenBytes))
						throw new EElPDFSecurityHandlerError(720897, "Internal error {0}", "ElPDFSecurityHandler.DecryptObject.5");
						SBUtils.__Global.SetLength(ref LSpool, LWrittenBytes);
						LReadBytes =  LWrittenBytes;
						LWrittenBytes = 0;
						BuiltSpool =  SBUtils.__Global.EmptyArray();
						__self.EndDecryption(ref BuiltSpool, 0, ref LWrittenBytes);
						SBUtils.__Global.SetLength(ref LSpool, LReadBytes + LWrittenBytes);
						if (!__self.EndDecryption(ref LSpool, LReadBytes, ref LWrittenBytes))
						throw new EElPDFSecurityHandlerError(720897, "Internal error {0}", "ElPDFSecurityHandler.DecryptObject.6");
						SBUtils.__Global.SetLength(ref LSpool, LReadBytes + LWrittenBytes);
						LStr.BinaryValue =  LSpool;
					} else
					throw new EElPDFSecurityHandlerError(721159, "Unsupported encryption algorithm: {0}", FFilterV);
				} else
				throw new EElPDFSecurityHandlerError(721184, "Cannot decrypt object {0}", Obj.GetType().Name);
			}
			finally
			{
				SBUtils.__Global.ReleaseArray(ref LSpool);
				SBUtils.__Global.ReleaseArray(ref BuiltSpool);
			}
		}

		/// <summary>
		/// This and the next two helpers forward directly to FDocument and add nothing of their
		/// own.
		/// </summary>
		protected internal SBPDFCore.TElPDFDictionary GetDocumentCatalog()
		{
			SBPDFCore.TElPDFDictionary Result = FDocument.GetDocumentCatalog();

			return Result;
		}

		protected internal SBPDFCore.TElPDFIndirect CreateIndirectObject(SBPDFCore.TElPDFObject Obj, ref int ObjNum, ref int GenNum)
		{
			SBPDFCore.TElPDFIndirect Result = FDocument.CreateIndirectObject(Obj, ref ObjNum, ref GenNum);

			return Result;
		}

		protected internal SBPDFCore.TElPDFRef CreateReference(int ObjNum, int GenNum)
		{
			SBPDFCore.TElPDFRef Result = FDocument.CreateReference(ObjNum, GenNum);

			return Result;
		}

		protected internal void SetCryptoProviderManager(SBCryptoProv.TElCustomCryptoProviderManager Value)
		{
			FCryptoProviderManager =  Value;
		}

		/// <summary>
		/// The defaults set 128-bit keys with the 28673 code for both streams and strings, V 2, and
		/// metadata encrypted. The methods stay unknown until InitializeEncryption or
		/// LoadBaseCipherInfo sets them. The virtual Initialize runs last, so an override sees
		/// every default already in place.
		/// </summary>
		public TElPDFSecurityHandler() : base()
		{
			FFilterV =  2;
			FFilterLength =  128;
			FEncryptMetadata =  true;
			FStreamEncryptionAlgorithm =  28673;
			FStringEncryptionAlgorithm = FStreamEncryptionAlgorithm;
			FStreamEncryptionKeyBits =  128;
			FStringEncryptionKeyBits =  128;
			FStreamEncryptionMethod =  TSBPDFSecurityHandlerEncryptionMethod.emUnknown;
			FStringEncryptionMethod =  TSBPDFSecurityHandlerEncryptionMethod.emUnknown;
			FIgnoredObjects =  new SBLists.ArrayList();
			FHashedObjects =  new SBLists.ArrayList();
			FSigContents =  new SBLists.ArrayList();
			FRC4Context.Initialize();
			FCrypto =  null;
			FKeyMaterial =  null;
			SBUtils.__Global.SetLength(ref FSpool, 0);
			FCustomName =  SBStrUtils.__Global.EmptyString;
			FHashAnnots =  false;
			FDocument =  null;
			FMetadata =  null;
			FCryptoProviderManager =  null;
			Initialize();
		}

		/// <summary>
		/// Calls FinalizeHandler first. It then frees any cipher left from an unfinished AES
		/// object, the three lists and the buffers, and drops the document, metadata and provider
		/// references without freeing them.
		/// </summary>
		public override void Destroy()
		{
			FinalizeHandler();
			object __tmp = FKeyMaterial;
			SBUtils.__Global.FreeAndNil(ref __tmp);
			FKeyMaterial =  (SBSymmetricCrypto.TElSymmetricKeyMaterial)__tmp;
			__tmp = FCrypto;
			SBUtils.__Global.FreeAndNil(ref __tmp);
			FCrypto =  (SBSymmetricCrypto.TElSymmetricCrypto)__tmp;
			__tmp = FIgnoredObjects;
			SBUtils.__Global.FreeAndNil(ref __tmp);
			FIgnoredObjects =  (SBLists.ArrayList)__tmp;
			__tmp = FHashedObjects;
			SBUtils.__Global.FreeAndNil(ref __tmp);
			FHashedObjects =  (SBLists.ArrayList)__tmp;
			__tmp = FSigContents;
			SBUtils.__Global.FreeAndNil(ref __tmp);
			FSigContents =  (SBLists.ArrayList)__tmp;
			SBUtils.__Global.ReleaseString(ref FCustomName);
			SBUtils.__Global.ReleaseArray(ref FSpool);
			FRC4Context.Release();
			FDocument =  null;
			FMetadata =  null;
			FCryptoProviderManager =  null;
			base.Destroy();
		}

		/// <summary>
		/// Clears only FIgnoredObjects. Methods, algorithms, FSigContents and the metadata
		/// reference keep their values.
		/// </summary>
		public virtual void Reset()
		{
			FIgnoredObjects.Clear();
		}

		/// <summary>
		/// Handler filter name. The base returns an empty string, which the Save methods write when
		/// CustomName is also empty.
		/// </summary>
		public virtual string GetName()
		{
			string Result = SBStrUtils.__Global.EmptyString;

			return Result;
		}

		public virtual string GetDescription()
		{
			string Result = SBStrUtils.__Global.EmptyString;

			return Result;
		}

		/// <summary>
		/// Setting the algorithm does not recheck key sizes. Set it before the key bit properties,
		/// whose setters check against it.
		/// </summary>
		public int StreamEncryptionAlgorithm
		{
			get {
				return FStreamEncryptionAlgorithm;
			}
			set {
				FStreamEncryptionAlgorithm =  value;
			}
		}

		public int StringEncryptionAlgorithm
		{
			get {
				return FStringEncryptionAlgorithm;
			}
			set {
				FStringEncryptionAlgorithm =  value;
			}
		}

		/// <summary>
		/// The setter validates through SetStreamEncryptionKeyBits and does nothing unless the
		/// stream algorithm is 28673.
		/// </summary>
		public int StreamEncryptionKeyBits
		{
			get {
				return FStreamEncryptionKeyBits;
			}
			set {
				TElPDFSecurityHandler __self = this;
				__self.SetStreamEncryptionKeyBits(value);
			}
		}

		/// <summary>
		/// The setter validates through SetStringEncryptionKeyBits, under the same rule against the
		/// string algorithm.
		/// </summary>
		public int StringEncryptionKeyBits
		{
			get {
				return FStringEncryptionKeyBits;
			}
			set {
				TElPDFSecurityHandler __self = this;
				__self.SetStringEncryptionKeyBits(value);
			}
		}

		/// <summary>
		/// Read by InitializeEncryption, EncryptObject and DecryptObject. InitializeEncryption may
		/// force it to true.
		/// </summary>
		public bool EncryptMetadata
		{
			get {
				return FEncryptMetadata;
			}
			set {
				FEncryptMetadata =  value;
			}
		}

		/// <summary>
		/// An empty value means GetName is written as the filter name.
		/// </summary>
		public string CustomName
		{
			get {
				return FCustomName;
			}
			set {
				FCustomName =  value;
			}
		}

		public SBCryptoProv.TElCustomCryptoProviderManager CryptoProviderManager
		{
			get {
				return FCryptoProviderManager;
			}
			set {
				TElPDFSecurityHandler __self = this;
				__self.SetCryptoProviderManager(value);
			}
		}

		public object Tag
		{
			get {
				return FTag;
			}
			set {
				FTag =  value;
			}
		}

		/// <summary>
		/// Null-safe length, where null counts as 0. The string overload below works the same way.
		/// </summary>
		private static int LengthOf(byte[] A)
		{
			if (A != null)
			return A.Length;
			return 0;
		}

		private static int LengthOf(string S)
		{
			if (S != null)
			return S.Length;
			return 0;
		}

		/// <summary>
		/// Walks Parent links from Obj to the first TElPDFIndirect and reports its object and
		/// generation numbers. An object with no indirect ancestor reports 0 and 0.
		/// </summary>
		private static void GetObjectNumbers(SBPDFCore.TElPDFObject Obj, ref int ObjNum, ref int GenNum)
		{
			ObjNum =  0;
			GenNum =  0;
			for (; Obj != null; Obj = Obj.Parent)
			{
				if (Obj is SBPDFCore.TElPDFIndirect)
				{
					ObjNum =  (Obj as SBPDFCore.TElPDFIndirect).ObjNumber;
					GenNum =  (Obj as SBPDFCore.TElPDFIndirect).GenNumber;
					break;
				}
			}
		}

		/// <summary>
		/// Returns PropName from F or from the nearest ancestor reached through Parent, or null
		/// when none has it. The value is returned as stored, so a reference in it is not resolved.
		/// </summary>
		private static SBPDFCore.TElPDFObject GetInheritedFieldItem(SBPDFCore.TElPDFDictionary F, string PropName)
		{
			SBPDFCore.TElPDFObject LParent;

			SBPDFCore.TElPDFDictionary LDict;

			SBPDFCore.TElPDFObject Result = null;

			LDict =  F;
			while (LDict != null)
			{
				Result =  LDict.GetItemByName(PropName);
				if (Result != null)
				break;
				LParent =  LDict.GetItemByName("Parent");
				if ((LParent is SBPDFCore.TElPDFRef) && ((LParent as SBPDFCore.TElPDFRef).Obj != null))
				LParent =  ((LParent as SBPDFCore.TElPDFRef)).Obj.Obj;
				if (LParent is SBPDFCore.TElPDFDictionary)
				LDict =  LParent as SBPDFCore.TElPDFDictionary; else
				break;
			}
			return Result;
		}

		/// <summary>
		/// Moves strings and streams found in SrcList, and in any arrays nested inside, into
		/// DestList, breadth first. Dictionaries and other objects in SrcList are dropped without
		/// being searched. SrcList is used up: each round handles the items present at its start
		/// from the front, nested arrays are appended for later rounds, and the list ends empty.
		/// </summary>
		private static void CollectEncryptableObjects(SBLists.ArrayList SrcList, SBLists.ArrayList DestList)
		{
			SBPDFCore.TElPDFArray LArr;

			int I, J, LCount;

			while (SrcList.Count > 0)
			{
				LCount = SrcList.Count;
				for (I = 0; I < LCount; I++)
				{
					if (SrcList[0] is SBPDFCore.TElPDFArray)
					{
						LArr =  SrcList[0] as SBPDFCore.TElPDFArray;
						for (J = 0; J < LArr.Count; J++)
						{
							if ((LArr[J] is SBPDFCore.TElPDFStream) || (LArr[J] is SBPDFCore.TElPDFString))
							DestList.Add(LArr[J]); else
							if (LArr[J] is SBPDFCore.TElPDFArray)
							SrcList.Add(LArr[J]);
						}
					}
					else
					if ((SrcList[0] is SBPDFCore.TElPDFString) || (SrcList[0] is SBPDFCore.TElPDFStream))
					DestList.Add(SrcList[0]);
					SrcList.RemoveAt(0);
				}
			}
		}

		/// <summary>
		/// Maps a crypt filter's CFM name to a method: None, V2, AESV2, AESV3, or emUnknown for any
		/// other name. A missing dictionary and a missing CFM both mean emNone.
		/// </summary>
		private static TSBPDFSecurityHandlerEncryptionMethod GetEncryptionMethod(SBPDFCore.TElPDFDictionary D)
		{
			string LCFM;

			TSBPDFSecurityHandlerEncryptionMethod Result;

			if (D != null)
			{
				LCFM =  SBPDFCore.__Global.GetNameObjectFromDictionary(D, "CFM", "None", false);
				if (SBUtils.__Global.CompareStr(LCFM, "None") == 0)
				Result =  TSBPDFSecurityHandlerEncryptionMethod.emNone; else
				if (SBUtils.__Global.CompareStr(LCFM, "V2") == 0)
				Result =  TSBPDFSecurityHandlerEncryptionMethod.emV2; else
				if (SBUtils.__Global.CompareStr(LCFM, "AESV2") == 0)
				Result =  TSBPDFSecurityHandlerEncryptionMethod.emAESV2; else
				if (SBUtils.__Global.CompareStr(LCFM, "AESV3") == 0)
				Result =  TSBPDFSecurityHandlerEncryptionMethod.emAESV3; else
				Result =  TSBPDFSecurityHandlerEncryptionMethod.emUnknown;
				SBUtils.__Global.ReleaseString(ref LCFM);
			}
			else
			Result =  TSBPDFSecurityHandlerEncryptionMethod.emNone;
			return Result;
		}

		/// <summary>
		/// Maps a method back to its algorithm code. emNone and emUnknown both give 32767, which no
		/// branch of InitializeEncryption matches, so that case takes the unencrypted V 4 setup.
		/// </summary>
		private static int GetEncryptionAlgorithm(TSBPDFSecurityHandlerEncryptionMethod M)
		{
			int Result;

			if (M == TSBPDFSecurityHandlerEncryptionMethod.emV2)
			Result =  28673; else
			if (M == TSBPDFSecurityHandlerEncryptionMethod.emAESV2)
			Result =  28677; else
			if (M == TSBPDFSecurityHandlerEncryptionMethod.emAESV3)
			Result =  28679; else
			Result =  32767;
			return Result;
		}

		/// <summary>
		/// Fills a crypt filter dictionary with Length as the key size in bytes (16 for V2 and
		/// AESV2, 32 for AESV3), AuthEvent DocOpen and CFM as the method name. Public-key handlers
		/// leave out Length. emUnknown raises an error, while emNone goes through with length 0 and
		/// a null method name.
		/// </summary>
		public void SaveCryptFilter(SBPDFCore.TElPDFDictionary CFDict, TSBPDFSecurityHandlerEncryptionMethod Method)
		{
			SBPDFCore.TElPDFReal LLength;

			SBPDFCore.TElPDFName LAuthEvent, LCFM;

			string LCFMName = null;

			int LKeyLength = 0;

			if (Method == TSBPDFSecurityHandlerEncryptionMethod.emV2)
			{
				LKeyLength =  16;
				LCFMName =  "V2";
			}
			else
			if (Method == TSBPDFSecurityHandlerEncryptionMethod.emAESV2)
			{
				LKeyLength =  16;
				LCFMName =  "AESV2";
			}
			else
			if (Method == TSBPDFSecurityHandlerEncryptionMethod.emAESV3)
			{
				LKeyLength =  32;
				LCFMName =  "AESV3";
			}
			else
			if (Method != TSBPDFSecurityHandlerEncryptionMethod.emNone)
			throw new EElPDFSecurityHandlerError(721159, "Unsupported encryption algorithm: {0}", FFilterV);
			try
			{
				LLength =  new SBPDFCore.TElPDFReal(FDocument.FPDFFile);
				LLength.IntValue =  LKeyLength;
				LAuthEvent =  new SBPDFCore.TElPDFName(FDocument.FPDFFile);
				LAuthEvent.Name =  "DocOpen";
				LCFM =  new SBPDFCore.TElPDFName(FDocument.FPDFFile);
				LCFM.Name =  LCFMName;
				if (!IsPublicKeyHandler())
				CFDict.Add(SBUtils.__Global.BytesOfString("Length"), LLength);
				CFDict.Add(SBUtils.__Global.BytesOfString("AuthEvent"), LAuthEvent);
				CFDict.Add(SBUtils.__Global.BytesOfString("CFM"), LCFM);
			}
			finally
			{
				SBUtils.__Global.ReleaseString(ref LCFMName);
			}
		}

		/// <summary>
		/// Class-reference object for creating handlers by type. Instance is the one shared copy,
		/// ActualType reports the class, and new builds a default instance.
		/// </summary>
		public class MetaClass
		{

			public static readonly TElPDFSecurityHandler.MetaClass Instance = new TElPDFSecurityHandler.MetaClass();

			protected MetaClass()
			{
			}

			public virtual Type ActualType()
			{
				return typeof(TElPDFSecurityHandler);
			}

			public virtual object @new()
			{
				return new TElPDFSecurityHandler();
			}
		}

		/// <summary>
		/// Returns the shared MetaClass.Instance for this class.
		/// </summary>
		public virtual TElPDFSecurityHandler.MetaClass GetMetaClass()
		{
			return TElPDFSecurityHandler.MetaClass.Instance;
		}
	}
	#endregion
}
