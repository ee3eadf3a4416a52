/*
 * Feeds one stream of data to a list of hash functions at once, each created from a PGP algorithm
 * number translated to the library's own identifier. Update passes bytes straight to every hash.
 * When DataIsText is set, Update instead routes them through UpdateText, which collects them in a
 * spool and hashes complete lines with their line ends rewritten as CRLF. The spool is shared by
 * UpdateText, NFinalize, Reset and Clear, so text-mode callers should call NFinalize after the
 * last Update to hash what is still held back. The static helpers create, run and release a single
 * hash for one-shot digests.
 */
namespace SBPGPMD
{
	using System;
	using System.IO;
	using SBConstants;
	using SBPGPUtils;
	using SBHashFunction;
	using SBPGPExceptions;
	using SBUtils;
	using SBStrUtils;
	using SBCryptoProv;
	using System.Collections;
	using SBBaseClasses;

	public class TElPGPHashingPool : TSBDisposableBase
	{
		/// <summary>
		/// Holds TElHashFunction objects; the pool frees them in Clear and Remove.
		/// </summary>
		private ArrayList FHashFunctions;

		private bool FDataIsText;

		/// <summary>
		/// When set, trailing whitespace on each line is kept instead of stripped.
		/// </summary>
		private bool FCompMode;

		/// <summary>
		/// Text input not yet hashed: a partial line, or trailing whitespace that may still be
		/// dropped if a line end follows.
		/// </summary>
		private byte[] FSpool;

		private int GetCount()
		{
			int count;
			count = FHashFunctions.Count;
			return count;
		}

		/// <summary>
		/// Appends the chunk to the spool, then repeatedly takes the first line end found and
		/// hashes the line before it (minus trailing whitespace unless CompMode) plus CRLF, then
		/// shifts the rest down. For example, spool "ab \r\ncd" hashes "ab" and CRLF, leaving "cd".
		/// FindEOL never matches a CR or LF in the very last spool byte, so a CRLF split across two
		/// chunks is still seen as one line end.
		/// </summary>
		private void UpdateText(byte[] Buffer, int StartIndex, int Size)
		{
			int eolPos, oldLen;
			int eolLen = 0;
			oldLen = (FSpool != null) ? (FSpool.Length) : 0;
			SBUtils.__Global.SetLength(ref FSpool, oldLen + Size);
			SBUtils.__Global.SBMove(Buffer, StartIndex, FSpool, oldLen, Size);
			eolPos = FindEOL(FSpool, 0, Size + oldLen, ref eolLen);
			int lastPos;
			while (eolPos >= 0) {
				lastPos = eolPos - 1;
				if (!FCompMode) while (((lastPos >= 0) && SBPGPUtils.__Global.IsWhitespace(FSpool[lastPos]))) lastPos--;
				if (lastPos >= 0) InternalUpdate(FSpool, 0, lastPos + 1);
				InternalUpdate((byte[])SBConstants.__Global.CRLFByteArray, 0, 2);
				// Drops the line and its one- or two-byte line end from the front of the spool.
				SBUtils.__Global.SBMove(FSpool, eolPos + eolLen, FSpool, 0, ((FSpool != null) ? (FSpool.Length) : 0) - eolPos - eolLen);
				SBUtils.__Global.SetLength(ref FSpool, ((FSpool != null) ? (FSpool.Length) : 0) - eolPos - eolLen);
				eolPos = FindEOL(FSpool, 0, (FSpool != null) ? (FSpool.Length) : 0, ref eolLen);
			}
			// In the default mode lastPos is the index of the last non-whitespace byte and is then
			// used as a count, so that byte and any whitespace after it stay spooled: "cd  "
			// hashes "c" and keeps "d  ". In CompMode everything is hashed except a final CR or
			// LF, which may be the first half of a line end.
			lastPos = ((FSpool != null) ? (FSpool.Length) : 0) - 1;
			if (!FCompMode) while (((lastPos >= 0) && SBPGPUtils.__Global.IsWhitespace(FSpool[lastPos]))) lastPos--;
			else {
				lastPos = ((FSpool != null) ? (FSpool.Length) : 0);
				if ((lastPos > 0) && SBPGPUtils.__Global.IsEOL(FSpool[lastPos - 1])) lastPos--;
			}
			if (lastPos > 0) {
				InternalUpdate(FSpool, 0, lastPos);
				SBUtils.__Global.SBMove(FSpool, lastPos, FSpool, 0, ((FSpool != null) ? (FSpool.Length) : 0) - lastPos);
				SBUtils.__Global.SetLength(ref FSpool, ((FSpool != null) ? (FSpool.Length) : 0) - lastPos);
			}
		}

		/// <summary>
		/// Gives the same bytes to every hash in the pool, in list order; with an empty pool
		/// nothing happens.
		/// </summary>
		private void InternalUpdate(byte[] Buffer, int StartIndex, int Size)
		{
			TElHashFunction hashFunction;
			int i;
			int last;
			last = FHashFunctions.Count - 1;
			i = 0;
			if (i <= last) {
				do {
					hashFunction = FHashFunctions[i] as TElHashFunction;
					hashFunction.Update(Buffer, StartIndex, Size);
				} while (i++ != last);
			}
		}

		public TElHashFunction GetHashFunction(int Index)
		{
			TElHashFunction hashFunction;
			if ((Index >= 0) && Index < FHashFunctions.Count) {
				hashFunction = FHashFunctions[Index] as TElHashFunction;
			} else {
				throw new EElPGPInvalidArgException("Index out of bounds");
			}

			return hashFunction;
		}

		public TElPGPHashingPool()
		{
			FHashFunctions = new ArrayList();
			FDataIsText = false;
			FCompMode = false;
			SBUtils.__Global.SetLength(ref FSpool, 0);
		}

		public override void Destroy()
		{
			Clear();
			object list = FHashFunctions;
			SBUtils.__Global.FreeAndNil(ref list);
			FHashFunctions = (ArrayList)list;
			base.Destroy();
		}

		/// <summary>
		/// Returns the index of the hash for Algorithm. With SkipIfExists, an existing hash of the
		/// same translated algorithm is reused instead of adding a second one.
		/// </summary>
		public int Add(int Algorithm, bool SkipIfExists = true)
		{
			TElHashFunction hashFunction = null;
			int i;
			int mdAlgorithm;
			int result;
			int last;
			mdAlgorithm = SBPGPUtils.__Global.TranslateMDAlgorithmFromPGP(Algorithm);
			if (SkipIfExists) {
				last = FHashFunctions.Count - 1;
				i = 0;
				if (i <= last) {
					do {
						if ((FHashFunctions[i] as TElHashFunction).Algorithm == mdAlgorithm) {
							result = i;
							return result;
						}
					} while (i++ != last);
				}
			}

			// If creating the hash fails and DefaultExceptionHandler does not ask for a rethrow,
			// -1 is returned and nothing is added.
			result = -1;
			try {
				__Global.MDInitialize(ref hashFunction, Algorithm);
			} catch (Exception ex) {
				if (SBBaseClasses.__Global.DefaultExceptionHandler(ex, "")) throw;
				return result;
			}

			result = FHashFunctions.Add((object)hashFunction);
			return result;
		}

		/// <summary>
		/// Frees every hash and empties both the list and the spool, so indices from earlier Add
		/// calls no longer refer to anything.
		/// </summary>
		public void Clear()
		{
			int i;
			TElHashFunction hashFunction;
			int last;
			last = FHashFunctions.Count - 1;
			i = 0;
			if (i <= last) {
				do {
					hashFunction = FHashFunctions[i] as TElHashFunction;
					object obj = hashFunction;
					SBUtils.__Global.FreeAndNil(ref obj);
					hashFunction = (TElHashFunction)obj;
				} while (i++ != last);
			}

			FHashFunctions.Clear();
			SBUtils.__Global.SetLength(ref FSpool, 0);
		}

		/// <summary>
		/// Later entries shift down by one, so indices held by callers beyond Index change.
		/// </summary>
		public void Remove(int Index)
		{
			TElHashFunction hashFunction;
			if ((Index >= 0) && Index < FHashFunctions.Count) {
				hashFunction = FHashFunctions[Index] as TElHashFunction;
				object obj = hashFunction;
				SBUtils.__Global.FreeAndNil(ref obj);
				hashFunction = (TElHashFunction)obj;
				FHashFunctions.RemoveAt(Index);
			} else {
				throw new EElPGPInvalidArgException("Index out of bounds");
			}
		}

		/// <summary>
		/// Restarts every hash and discards spooled text while keeping the list, so the same
		/// algorithms can hash a new message.
		/// </summary>
		public void Reset()
		{
			int i;
			int last;
			last = FHashFunctions.Count - 1;
			i = 0;
			if (i <= last) {
				do {
					(FHashFunctions[i] as TElHashFunction).Reset();
				} while (i++ != last);
			}

			SBUtils.__Global.SetLength(ref FSpool, 0);
		}

		/// <summary>
		/// Hashes what UpdateText held back, and acts only in text mode with a non-empty spool. By
		/// default, trailing whitespace and line ends are stripped, and one CRLF is appended if the
		/// spool ended in CR or LF. In CompMode the spool is hashed as it is. The spool is not
		/// emptied and the hashes are not finished here.
		/// </summary>
		public void NFinalize()
		{
			int lastPos;
			if (FDataIsText && ((FSpool != null) ? (FSpool.Length) : 0) > 0) {
				lastPos = ((FSpool != null) ? (FSpool.Length) : 0) - 1;
				if (!FCompMode) while (((lastPos >= 0) && (SBPGPUtils.__Global.IsWhitespace(FSpool[lastPos]) || SBPGPUtils.__Global.IsEOL(FSpool[lastPos])))) lastPos--;
				if (lastPos >= 0) InternalUpdate(FSpool, 0, lastPos + 1);
				if (!FCompMode && SBPGPUtils.__Global.IsEOL(FSpool[((FSpool != null) ? (FSpool.Length) : 0) - 1])) InternalUpdate((byte[])SBConstants.__Global.CRLFByteArray, 0, SBUtils.__Global.ConstLength(SBConstants.__Global.CRLFByteArray));
			}
		}

		public void Update(byte[] Buffer, int StartIndex, int Size)
		{
			if (FDataIsText) UpdateText(Buffer, StartIndex, Size);
			else InternalUpdate(Buffer, StartIndex, Size);
		}

		/// <summary>
		/// A Count of 0 means Stream.Length, the full length regardless of the current position.
		/// Reading stops early when Read returns nothing. Data goes through Update, so text mode
		/// applies.
		/// </summary>
		public void Update(Stream Stream, int Count = 0)
		{
			int bytesRead;
			byte[] buffer = null;
			SBUtils.__Global.SetLength(ref buffer, 8192);
			if (Count == 0) Count = (int)(Stream.Length);
			while (Count > 0) {
				bytesRead = Stream.Read(buffer, 0, (int)(SBUtils.__Global.Min(8192L, (long)Count)));
				if (bytesRead <= 0) break;
				Update(buffer, 0, bytesRead);
				Count -= bytesRead;
			}
			SBUtils.__Global.ReleaseArray(ref buffer);
		}

		/// <summary>
		/// Returns the first index whose hash matches the translated algorithm, or -1.
		/// </summary>
		public int GetContextByAlgorithm(int Algorithm)
		{
			int i, mdAlgorithm;
			int result;
			result = -1;
			mdAlgorithm = SBPGPUtils.__Global.TranslateMDAlgorithmFromPGP(Algorithm);
			int last;
			last = FHashFunctions.Count - 1;
			i = 0;
			if (i <= last) {
				do {
					if ((FHashFunctions[i] as TElHashFunction).Algorithm == mdAlgorithm) {
						result = i;
						break;
					}
				} while (i++ != last);
			}

			return result;
		}

		[System.Runtime.CompilerServices.IndexerName("HashFunctions")]
		public TElHashFunction this[int Index]
		{
			get  {
				return GetHashFunction(Index);
			}

		}

		public int Count
		{
			get  {
				return GetCount();
			}

		}

		public bool DataIsText
		{
			get  {
				return FDataIsText;
			}

			set  {
				FDataIsText = value;
			}

		}

		public bool CompMode
		{
			get  {
				return FCompMode;
			}

			set  {
				FCompMode = value;
			}

		}

		/// <summary>
		/// Returns the index of the first CR or LF among the first Size-1 bytes, or -1. EOLLen is 2
		/// when the next byte is the other one of CR and LF (CRLF or LFCR), and 1 otherwise,
		/// including CRCR and LFLF. Stopping at Size-2 leaves room for that lookahead.
		/// </summary>
		private static int FindEOL(byte[] Buffer, int StartIndex, int Size, ref int EOLLen)
		{
			int i, result;
			int last;
			last = Size - 2;
			result = -1;
			i = 0;
			if (i <= last) {
				do {
					if (((Buffer[i + StartIndex] == (byte)13) || (Buffer[i + StartIndex] == (byte)10))) {
						EOLLen = 1;
						if (((Buffer[i + StartIndex + 1] == (byte)13) || (Buffer[i + StartIndex + 1] == (byte)10)) && Buffer[i + StartIndex + 1] != Buffer[i + StartIndex]) EOLLen = 2;
						result = i + StartIndex;
						break;
					}
				} while (i++ != last);
			}

			return result;
		}
	}

	public class __Global
	{
		/// <summary>
		/// Converts the digest size from bits to bytes, e.g. 256 bits gives 32.
		/// </summary>
		public static int MDGetDigestSize(int Algorithm)
		{
			int size;
			size = TElHashFunction.GetDigestSizeBits(SBPGPUtils.__Global.TranslateMDAlgorithmFromPGP(Algorithm), (TElCustomCryptoProvider)null) >> 3;
			return size;
		}

		public static void MDInitialize(ref TElHashFunction HashFunction, int Algorithm)
		{
			HashFunction = new TElHashFunction(SBPGPUtils.__Global.TranslateMDAlgorithmFromPGP(Algorithm), (TElCustomCryptoProvider)null);
		}

		/// <summary>
		/// One-shot digest of the first Size bytes of Data; the hash object is released before
		/// returning.
		/// </summary>
		public static byte[] MDHash(int Algorithm, byte[] Data, int Size)
		{
			byte[] digest;
			TElHashFunction hashFunction = null;
			MDInitialize(ref hashFunction, Algorithm);
			hashFunction.Update(Data, 0, Size);
			digest = MDFinalize(ref hashFunction);
			return digest;
		}

		/// <summary>
		/// Reads the digest, then frees the hash and passes the cleared reference back through
		/// HashFunction.
		/// </summary>
		public static byte[] MDFinalize(ref TElHashFunction HashFunction)
		{
			byte[] digest;
			digest = HashFunction.Finish();
			object obj = HashFunction;
			SBUtils.__Global.FreeAndNil(ref obj);
			HashFunction = (TElHashFunction)(obj);
			return digest;
		}
	}

	public class Unit : __Global
	{
	}
}
