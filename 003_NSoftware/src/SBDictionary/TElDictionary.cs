/*
 * Maps string or byte-array keys to object values with a chained hash table kept in two parallel
 * arrays. FBuckets holds, for each bucket, the index of the first slot in its chain, and FEntries
 * holds the slots, linked through each entry's Next. Insert, FindEntry and Remove all hash the
 * key, take the hash modulo the bucket count, and walk that chain, comparing the stored hash first
 * and the key second. Removed slots keep their entry object and go onto a free list that Insert
 * drains before it appends at FCount; the arrays grow through Resize only when no slot is free and
 * FCount has reached their length. OnDeleteValue is raised with each value dropped by Remove,
 * Clear or Destroy, and the positional accessors walk the slots in index order, skipping freed
 * ones.
 */
using System;
using SBBaseClasses;
using SBUtils;
	
namespace SBDictionary 
{
	public class TElDictionary : TSBDisposableBase
	{
		/// <summary>
		/// Bucket heads: the index into FEntries of the first entry in each chain, or -1 for an
		/// empty bucket. Initialize, Resize, the constructor and Destroy always give it the same
		/// length as FEntries.
		/// </summary>
		private int[] FBuckets; 
		/// <summary>
		/// Entry slots, linked into chains through Next; every slot below FCount has been handed
		/// out at least once since the last Clear.
		/// </summary>
		private TElDictionaryEntry[] FEntries; 
		/// <summary>
		/// Head of the chain of freed slots, linked through Next; -1 when the list is empty.
		/// </summary>
		private int FFreeList; 
		/// <summary>
		/// Bumped by every insert, every overwrite, every removal and every non-empty Clear.
		/// </summary>
		private int FVersion; 
		/// <summary>
		/// Number of slots handed out since the last Clear. Freed slots still count, so the live
		/// total is FCount - FFreeCount.
		/// </summary>
		private int FCount; 
		/// <summary>
		/// Number of slots waiting on the free list.
		/// </summary>
		private int FFreeCount; 
		/// <summary>
		/// Combined delegate behind OnDeleteValue; null while no handler is attached.
		/// </summary>
		private TSBDictionaryDeleteValueEvent FOnDeleteValue; 

		public event TSBDictionaryDeleteValueEvent OnDeleteValue
		{
			add { FOnDeleteValue = Delegate.Combine(FOnDeleteValue, value) as TSBDictionaryDeleteValueEvent; }
			remove { FOnDeleteValue = Delegate.Remove(FOnDeleteValue, value) as TSBDictionaryDeleteValueEvent; }
		}

		/// <summary>
		/// Returns the first of the first 72 SmallPrimes entries that is at least Minimum. Past the
		/// table it tries odd numbers from Minimum | 1 upward and accepts one that has no divisor
		/// from 3 to round(sqrt(I)) and for which I - 1 is a multiple of 101. For example, 203
		/// meets the 101 test but 7 divides it, while 607 passes both checks (its root rounds to 25
		/// and none of 3..25 divides it). If no candidate below Int32.MaxValue passes, Minimum
		/// itself is returned.
		/// </summary>
		private int GetPrime(int /* integer */ Minimum)
		{
			int /* integer */ result = default(int);
			int /* integer */ I = default(int);
			int /* integer */ q = default(int);
			bool /* boolean */ J = default(bool);
			int QV = 71;
			int stop = 0;
			if (stop <= QV) {
				QV++;
				do {
					if (__Global.SmallPrimes[stop] >= Minimum)
					{
						result = __Global.SmallPrimes[stop];
						return result;
					}
					stop++;
				} while (stop != QV);
			}
			
			I = Minimum | 1;
			for ( ;  I < Int32.MaxValue;  I += 2) {
				q = (int)(Math.Round(Math.Sqrt((double)I)));
				J = true;
				QV = q;
				int stop_2 = 3;
				if (stop_2 <= QV) {
					QV++;
					do {
						if (I % stop_2 == 0)
						{
							J = false;
							break;
						}
						stop_2++;
					} while (stop_2 != QV);
				}
				
				if (J && ((I - 1) % 101 == 0))
				{
					result = I;
					return result;
				}
			}
			

			result = Minimum;
			return result;
		}

		/// <summary>
		/// Growth step used by Insert. It asks GetPrime for at least twice the old size, except
		/// that any old size from 1073217535 up to just under 2146435069 jumps straight to
		/// 2146435069, because doubling 1073217535 already gives 2146435070.
		/// </summary>
		private int /* integer */ ExpandPrime(int /* integer */ OldPrime)
		{
			int /* integer */ result = default(int);
			if (OldPrime >= 1073217535 && 2146435069 > OldPrime)
			{
				result = 2146435069;
			}
			else
			{
				result = GetPrime(OldPrime * 2);
			}
			return result;
		}

		/// <summary>
		/// Allocates both arrays with GetPrime(Capacity) slots, marks every bucket empty and clears
		/// the free list. It leaves FCount and FFreeCount untouched, and its callers use it only
		/// while the table has no buckets.
		/// </summary>
		private void Initialize(int /* integer */ Capacity)
		{
			int /* integer */ I = default(int);
			int /* integer */ P = default(int);
			P = GetPrime(Capacity);
			SBUtils.__Global.SetLength(ref FBuckets, P);
			int stop = P - 1;
			I = 0;
			if (I <= stop) {
				stop++;
				do {
					FBuckets[I] = -1;
					I++;
				} while (I != stop);
			}
			
			SBUtils.__Global.SetLength(ref FEntries, P);
			stop = P - 1;
			I = 0;
			if (I <= stop) {
				stop++;
				do {
					FEntries[I] = null;
					I++;
				} while (I != stop);
			}
			
			FFreeList = -1;
		}

		/// <summary>
		/// FNV-1a over the UTF-16 code units. Each character is folded in as its low byte and then
		/// its high byte, starting from 2166136261 and multiplying by 16777619 with 32-bit
		/// wraparound, so null and "" both hash to 2166136261. The byte[] overload folds one byte
		/// per step, so "a" and its one-byte UTF-8 form get different hashes (two multiplications
		/// against one).
		/// </summary>
		private uint /* cardinal */ GetHash(string /* string */ Key)
		{
			uint /* cardinal */ result = default(uint);
			uint /* cardinal */ H = default(uint);
			uint /* cardinal */ P = default(uint);
			uint /* cardinal */ J = default(uint);
			int I = 0;
			
			H = 2166136261;
			P = 16777619;
			if (Key != null)
			{
				for (I = 0; I < Key.Length; I++)
				{
					J = (uint)(Key[I]);
					H = (uint)((H ^ (J & 0xFF)) * P);
					H = (uint)((H ^ (J >> 8)) * P);
				}
			}
			

			result = H;
			return result;
		}

		/// <summary>
		/// Same FNV-1a constants with one step per byte; a null array hashes like an empty one.
		/// </summary>
		private uint /* cardinal */ GetHash(byte[] Key)
		{
			uint /* cardinal */ result = default(uint);
			uint /* cardinal */ H = default(uint);
			uint /* cardinal */ P = default(uint);
			int I = 0;
			
			H = 2166136261;
			P = 16777619;
			if (Key != null)
			{
				for (I = 0; I < Key.Length; I++)
				{
					H = (H ^ Key[I]) * P;
				}
			}
			

			result = H;
			return result;
		}

		/// <summary>
		/// Grows both arrays to NewSize and rebuilds every chain, since a bucket position is hash %
		/// length and changes with the length. Insert calls this only when the free list is empty,
		/// so every slot below FCount holds a live entry that gets relinked.
		/// </summary>
		private void Resize(int /* integer */ NewSize)
		{

			int /* integer */ I = default(int);
			// Length taken before SetLength; it marks where the newly added slots begin.
			int /* integer */ OldSize = 0;
			if (FBuckets != null)
			{
				OldSize = FBuckets.Length;
			}
			else
			{
				OldSize = 0;
			}
			int /* integer */ Bucket = default(int);
			SBUtils.__Global.SetLength(ref FBuckets, NewSize);
			SBUtils.__Global.SetLength(ref FEntries, NewSize);
			int stop = NewSize - 1;
			I = 0;
			if (I <= stop) {
				stop++;
				do {
					FBuckets[I] = -1;
					I++;
				} while (I != stop);
			}
			
			stop = NewSize - 1;
			// Only the slots added by the growth are cleared; the slots below OldSize are relinked
			// by the loop that follows.
			I = OldSize;
			if (I <= stop) {
				stop++;
				do {
					FEntries[I] = null;
					I++;
				} while (I != stop);
			}
			
			stop = FCount - 1;
			I = 0;
			if (I <= stop) {
				stop++;
				do {
					if (FEntries[I] != null)
					{
						// Entries are prepended, which reverses their order within a chain;
						// lookups do not depend on that order. For example, with NewSize 17 a hash
						// of 40 goes to bucket 6.
						Bucket = (int)(FEntries[I].HashCode % NewSize);
						FEntries[I].Next = FBuckets[Bucket];
						FBuckets[Bucket] = I;
					}
					I++;
				} while (I != stop);
			}
			
		}

		/// <summary>
		/// Live entries only. For example, five inserts followed by two removals leave FCount at 5
		/// and FFreeCount at 2, so Count is 3.
		/// </summary>
		private int /* integer */ GetCount()
		{
			int /* integer */ result = default(int);
			result = FCount - FFreeCount;
			return result;
		}

		// look up a key and return its index into the FEntries array
		private int /* integer */ FindEntry(byte[] /* array */ Key)
		{
			int /* integer */ result = default(int);
			int /* integer */ I = default(int);
			uint /* cardinal */ H = default(uint);
			int length = 0;
			if (FBuckets != null)
			{
				length = FBuckets.Length;
			}
			else
			{
				length = 0;
			}
			// A table with no buckets would divide by zero below, so it reports -1 straight away.
			if (length > 0)
			{
				H = GetHash(Key);
				I = FBuckets[(int)(H % ((FBuckets != null) ? FBuckets.Length : 0))];
				// The chain ends at -1. The stored hash is compared first, so entries with a
				// different hash skip CompareArrays.
				while (I >= 0 && FEntries[I] != null)
				{
					if (FEntries[I].HashCode == H && SBUtils.__Global.CompareArrays(FEntries[I].ByteKey, Key) == 0)
					{
						result = I;
						return result;
					}
					I = FEntries[I].Next;
				}
			}
			
			result = -1;
			return result;
		}

		/// <summary>
		/// Same walk as the byte[] overload but matching on StrKey; entries added with a byte[] key
		/// store "" there.
		/// </summary>
		private int /* integer */ FindEntry(string /* string */ Key)
		{
			int /* integer */ result = default(int);
			int /* integer */ I = default(int);
			uint /* cardinal */ H = default(uint);
			int length = 0;
			if (FBuckets != null)
			{
				length = FBuckets.Length;
			}
			else
			{
				length = 0;
			}
			if (length > 0)
			{
				H = GetHash(Key);
				I = FBuckets[(int)(H % ((FBuckets != null) ? FBuckets.Length : 0))];
				while (I >= 0 && FEntries[I] != null)
				{
					if (FEntries[I].HashCode == H && SBUtils.__Global.CompareStr(FEntries[I].StrKey, Key) == 0)
					{
						result = I;
						return result;
					}
					I = FEntries[I].Next;
				}
			}
			
			result = -1;
			return result;
		}

		/// <summary>
		/// Shared by Add (Add = true) and SetItem (Add = false). An existing key makes Add return
		/// false with nothing changed, while SetItem overwrites the value and returns true. A new
		/// key takes the head of the free list if there is one, and otherwise slot FCount, growing
		/// the arrays first when FCount equals their length.
		/// </summary>
		private bool /* boolean */ Insert(byte[] /* array */ Key, object /* variant */ Value, bool /* boolean */ Add)
		{
			bool /* boolean */ result = default(bool);
			int /* integer */ I = default(int);
			int /* integer */ B = default(int);
			uint /* cardinal */ H = default(uint);
			{
			int length = 0;
			if (FBuckets != null)
			{
				length = FBuckets.Length;
			}
			else
			{
				length = 0;
			}
			// A table created with capacity 0 gets its buckets on the first insert.
			if (length == 0)
			{
				Initialize(0);
			}
			}
			
			H = GetHash(Key);
			B = (int)(H % ((FBuckets != null) ? FBuckets.Length : 0));
			I = FBuckets[B];
			while (I >= 0 && FEntries[I] != null)
			{
				if (FEntries[I].HashCode == H && SBUtils.__Global.CompareArrays(FEntries[I].ByteKey, Key) == 0)
				{
					if (!Add)
					{
						FEntries[I].Value = Value;
						FVersion++;
					}
					result = !Add;
					return result;
				}
				else
					I = FEntries[I].Next;
			}
			
			// Freed slots are reused before the arrays grow, with the most recently freed slot
			// taken first.
			if (FFreeCount > 0)
			{
				I = FFreeList;
				FFreeList = FEntries[I].Next;
				FFreeCount--;
			}
			else
			{
				int /* type _integer */ _temp1 = FCount;
				TElDictionaryEntry[] _temp2 = FEntries;
				int length = 0;
				if (_temp2 != null)
				{
					length = _temp2.Length;
				}
				else
				{
					length = 0;
				}
				if (_temp1 == length)
				{
					Resize(ExpandPrime(FCount));
					uint /* type _cardinal */ _temp3 = H;
					TElDictionaryEntry[] _temp4 = FEntries;
					int length_2 = 0;
					if (_temp4 != null)
					{
						length_2 = _temp4.Length;
					}
					else
					{
						length_2 = 0;
					}
					// The bucket must be recomputed because the modulus changed with the length; a
					// hash of 40 sits in bucket 6 of 17, but in bucket 3 if the new length is 37.
					B = (int)(_temp3 % length_2);
				}
				
				I = FCount;
				FCount++;
			}
			// A freed slot keeps its entry object, so a new one is created only for a slot that
			// was never used or was nulled by Clear.
			if (FEntries[I] == null)
			{
				FEntries[I] = new TElDictionaryEntry();
			}
			FEntries[I].HashCode = H;
			FEntries[I].Next = FBuckets[B];
			// Byte-keyed entries carry an empty StrKey, which is how Remove(object) knows to use
			// the byte[] overload.
			FEntries[I].StrKey = "";
			FEntries[I].ByteKey = SBUtils.__Global.CloneArray(Key);
			FEntries[I].Value = Value;
			FBuckets[B] = I;
			FVersion++;
			result = true;
			return result;
		}

		/// <summary>
		/// Same steps as the byte[] overload, but it matches on StrKey and stores both the string
		/// and its UTF-8 bytes, so get_ByteKeys also works for string-keyed entries.
		/// </summary>
		private bool /* boolean */ Insert(string /* string */ Key, object /* variant */ Value, bool /* boolean */ Add)
		{
			bool /* boolean */ result = default(bool);
			int /* integer */ I = default(int);
			int /* integer */ B = default(int);
			uint /* cardinal */ H = default(uint);
			{
			int length = 0;
			if (FBuckets != null)
			{
				length = FBuckets.Length;
			}
			else
			{
				length = 0;
			}
			if (length == 0)
			{
				Initialize(0);
			}
			}
			
			H = GetHash(Key);
			B = (int)(H % ((FBuckets != null) ? FBuckets.Length : 0));
			I = FBuckets[B];
			while (I >= 0 && FEntries[I] != null)
			{
				if (FEntries[I].HashCode == H && SBUtils.__Global.CompareStr(FEntries[I].StrKey, Key) == 0)
				{
					if (!Add)
					{
						FEntries[I].Value = Value;
						FVersion++;
					}
					result = !Add;
					return result;
				}
				else
					I = FEntries[I].Next;
			}
			
			if (FFreeCount > 0)
			{
				I = FFreeList;
				FFreeList = FEntries[I].Next;
				FFreeCount--;
			}
			else
			{
				int /* type _integer */ _temp5 = FCount;
				TElDictionaryEntry[] _temp6 = FEntries;
				int length = 0;
				if (_temp6 != null)
				{
					length = _temp6.Length;
				}
				else
				{
					length = 0;
				}
				if (_temp5 == length)
				{
					Resize(ExpandPrime(FCount));
					uint /* type _cardinal */ _temp7 = H;
					TElDictionaryEntry[] _temp8 = FEntries;
					int length_2 = 0;
					if (_temp8 != null)
					{
						length_2 = _temp8.Length;
					}
					else
					{
						length_2 = 0;
					}
					B = (int)(_temp7 % length_2);
				}
				
				I = FCount;
				FCount++;
			}
			if (FEntries[I] == null)
			{
				FEntries[I] = new TElDictionaryEntry();
			}
			FEntries[I].HashCode = H;
			FEntries[I].Next = FBuckets[B];
			FEntries[I].StrKey = Key;
			FEntries[I].ByteKey = SBStrUtils.__Global.StrToUTF8(Key);
			FEntries[I].Value = Value;
			FBuckets[B] = I;
			FVersion++;
			result = true;
			return result;
		}

		/// <summary>
		/// Maps a position among live entries to a slot by walking the slots in index order. A slot
		/// with HashCode 0 and a null Value, which is how Remove leaves it, raises the target so
		/// that it is skipped. With slots [A, freed, B], Index 1 visits A, then the freed slot (the
		/// target becomes 2), then B, and returns B. An Index below 0 or above Count gives null.
		/// </summary>
		private TElDictionaryEntry GetEntries(int /* integer */ Index)
		{
			TElDictionaryEntry result = default(TElDictionaryEntry);
			int /* integer */ I = default(int);
			int /* integer */ LQCount = 0;
			TElDictionaryEntry FEntry = default(TElDictionaryEntry);
			if (Index < 0 || Index > Count)
			{
				result = null;
				return result;
			}
			
			I = 0;
			LQCount = Index;
			FEntry = null;
			while (I < FCount && I <= LQCount)
			{
				FEntry = FEntries[I];
				if (FEntry.HashCode == 0 && FEntry.Value == null)
				{
					LQCount++;
				}
				I++;
			}
			

			result = FEntry;
			return result;
		}

		private object /* variant */ GetValues(int /* integer */ Index)
		{
			object /* variant */ result = default(object);
			TElDictionaryEntry FEntry = GetEntries(Index);
			if (FEntry != null)
			{
				result = FEntry.Value;
			}
			else
			{
				result = null;
			}
			return result;
		}

		private string /* string */ GetStringKeys(int /* integer */ Index)
		{
			string /* string */ result = default(string);
			// Byte-keyed entries give "" here, the same as an out-of-range index.
			TElDictionaryEntry FEntry = GetEntries(Index);
			if (FEntry != null)
			{
				result = FEntry.StrKey;
			}
			else
			{
				result = "";
			}
			return result;
		}

		private byte[] /* array */ GetByteKeys(int /* integer */ Index)
		{
			byte[] /* array */ result = default(byte[]);
			// String-keyed entries return their UTF-8 form.
			TElDictionaryEntry FEntry = GetEntries(Index);
			if (FEntry != null)
			{
				result = FEntry.ByteKey;
			}
			else
			{
				result = SBUtils.__Global.EmptyArray();
			}
			return result;
		}

		public TElDictionary() : this(0)
		{
		}

	    
		/// <summary>
		/// Capacity 0 leaves both arrays empty, so the first Insert calls Initialize(0); a positive
		/// capacity is rounded up by GetPrime. FFreeList is first set by Initialize, and until then
		/// FFreeCount is 0, so Insert never reads it.
		/// </summary>
		public TElDictionary(int /* integer */ Capacity) 
			 : base() 
			
		{
			
			if (Capacity < 0)
			{
				throw new EElDictionaryError("Invalid parameter");
			}
			
			FVersion = 0;
			FCount = 0;
			FFreeCount = 0;
			FEntries = __Global.EmptyDictionaryEntriesArray();
			if (Capacity > 0)
			{
				Initialize(Capacity);
			}
			else
			{
				SBUtils.__Global.SetLength(ref FBuckets, 0);
				SBUtils.__Global.SetLength(ref FEntries, 0);
			}

		}

		/// <summary>
		/// Raises OnDeleteValue for every non-null slot below FCount, including slots freed by
		/// Remove whose Value is null. It then frees each entry and empties both arrays.
		/// </summary>
		public override void Destroy()
		{
			int /* integer */ I = default(int);
			int stop = FCount - 1;
			I = 0;
			if (I <= stop) {
				stop++;
				do {
					if (FEntries[I] != null)
					{
						if (FOnDeleteValue != null)
						{
							FOnDeleteValue(this, FEntries[I].Value);
						}
						FEntries[I].Free();
					}
					I++;
				} while (I != stop);
			}
			
			SBUtils.__Global.SetLength(ref FBuckets, 0);
			SBUtils.__Global.SetLength(ref FEntries, 0);
			FCount = 0;
			base.Destroy();
		}

		/// <summary>
		/// Does nothing when no slot has been used. Otherwise it raises OnDeleteValue and frees
		/// each entry as Destroy does, but keeps the arrays at their current length for reuse.
		/// </summary>
		public void Clear()
		{
			int /* integer */ I = default(int);
			if (FCount > 0)
			{
				int length = 0;
				if (FBuckets != null)
				{
					length = FBuckets.Length;
				}
				else
				{
					length = 0;
				}
				int stop = length - 1;
				I = 0;
				if (I <= stop) {
					stop++;
					do {
						FBuckets[I] = -1;
						I++;
					} while (I != stop);
				}
				
				stop = FCount - 1;
				I = 0;
				if (I <= stop) {
					stop++;
					do {
						if (FEntries[I] != null)
						{
							if (FOnDeleteValue != null)
							{
								FOnDeleteValue(this, FEntries[I].Value);
							}
							FEntries[I].Free();
							// Slots are nulled, so later inserts create fresh entry objects
							// instead of reusing freed ones.
							FEntries[I] = null;
						}
						I++;
					} while (I != stop);
				}
				
				FFreeList = -1;
				FCount = 0;
				FFreeCount = 0;
				FVersion++;
			}
		}

		/// <summary>
		/// Returns false and keeps the old value when the key is already present.
		/// </summary>
		public bool /* boolean */ Add(string /* string */ Key, object /* variant */ Value)
		{
			bool /* boolean */ result = default(bool);
			result = Insert(Key, Value, true);
			return result;
		}

		public bool /* boolean */ Add(byte[] /* array */ Key, object /* variant */ Value)
		{
			bool /* boolean */ result = default(bool);
			result = Insert(Key, Value, true);
			return result;
		}

		public bool /* boolean */ ContainsKey(string /* string */ Key)
		{
			bool /* boolean */ result = default(bool);
			result = FindEntry(Key) >= 0;
			return result;
		}

		public bool /* boolean */ ContainsKey(byte[] /* array */ Key)
		{
			bool /* boolean */ result = default(bool);
			result = FindEntry(Key) >= 0;
			return result;
		}

		/// <summary>
		/// Compares by reference with object ==, so a boxed 5 does not match a different boxed 5.
		/// </summary>
		public bool /* boolean */ ContainsValue(object /* variant */ Value)
		{
			bool /* boolean */ result = default(bool);
			int /* integer */ I = default(int);
			int stop = FCount - 1;
			I = 0;
			if (I <= stop) {
				stop++;
				do {
					if (FEntries[I] != null && FEntries[I].Value == Value)
					{
						result = true;
						return result;
					}
					I++;
				} while (I != stop);
			}
			
			result = false;
			return result;
		}

		/// <summary>
		/// Unlinks the entry from its chain through J, the previous slot, or through the bucket
		/// head when the entry is first. It then clears the entry and pushes its slot onto the free
		/// list; the entry object stays for Insert to reuse.
		/// </summary>
		public bool /* boolean */ Remove(string /* string */ Key)
		{
			bool /* boolean */ result = default(bool);
			int /* integer */ I = default(int);
			uint /* cardinal */ H = default(uint);
			int /* integer */ B = default(int);
			int /* integer */ J = default(int);
			{
			int length = 0;
			if (FBuckets != null)
			{
				length = FBuckets.Length;
			}
			else
			{
				length = 0;
			}
			if (length > 0)
			{
				H = GetHash(Key);
				B = (int)(H % ((FBuckets != null) ? FBuckets.Length : 0));
				I = FBuckets[B];
				J = -1;
				while (I >= 0 && FEntries[I] != null)
				{
					if (FEntries[I].HashCode == H && SBUtils.__Global.CompareStr(Key, FEntries[I].StrKey) == 0)
					{
						if (J < 0)
						{
							FBuckets[B] = FEntries[I].Next;
						}
						else
						{
							FEntries[J].Next = FEntries[I].Next;
						}
						// HashCode 0 together with a null Value is how GetEntries recognises the
						// freed slot.
						FEntries[I].HashCode = 0;
						FEntries[I].Next = FFreeList;
						FEntries[I].StrKey = "";
						FEntries[I].ByteKey = SBUtils.__Global.EmptyArray();
						// The handler receives the value after the key has been cleared but before
						// Value is set to null.
						if (FOnDeleteValue != null)
						{
							FOnDeleteValue(this, FEntries[I].Value);
						}
						FEntries[I].Value = null;
						FFreeList = I;
						FFreeCount++;
						FVersion++;
						result = true;
						return result;
					}
					J = I;
					I = FEntries[I].Next;
				}
			}
			}
			
			result = false;
			return result;
		}

		/// <summary>
		/// Same unlinking as the string overload, but matching on ByteKey.
		/// </summary>
		public bool /* boolean */ Remove(byte[] /* array */ Key)
		{
			bool /* boolean */ result = default(bool);
			int /* integer */ I = default(int);
			uint /* cardinal */ H = default(uint);
			int /* integer */ B = default(int);
			int /* integer */ J = default(int);
			{
			int length = 0;
			if (FBuckets != null)
			{
				length = FBuckets.Length;
			}
			else
			{
				length = 0;
			}
			if (length > 0)
			{
				H = GetHash(Key);
				B = (int)(H % ((FBuckets != null) ? FBuckets.Length : 0));
				I = FBuckets[B];
				J = -1;
				while (I >= 0 && FEntries[I] != null)
				{
					if (FEntries[I].HashCode == H && SBUtils.__Global.CompareArrays(Key, FEntries[I].ByteKey) == 0)
					{
						if (J < 0)
						{
							FBuckets[B] = FEntries[I].Next;
						}
						else
						{
							FEntries[J].Next = FEntries[I].Next;
						}
						FEntries[I].HashCode = 0;
						FEntries[I].Next = FFreeList;
						FEntries[I].StrKey = "";
						FEntries[I].ByteKey = SBUtils.__Global.EmptyArray();
						if (FOnDeleteValue != null)
						{
							FOnDeleteValue(this, FEntries[I].Value);
						}
						FEntries[I].Value = null;
						FFreeList = I;
						FFreeCount++;
						FVersion++;
						result = true;
						return result;
					}
					J = I;
					I = FEntries[I].Next;
				}
			}
			}
			
			result = false;
			return result;
		}

		/// <summary>
		/// Removes only the lowest-indexed entry that holds the same reference. It goes through
		/// Remove(string) when the entry's StrKey is non-empty and through Remove(byte[])
		/// otherwise.
		/// </summary>
		public bool /* boolean */ Remove(object /* variant */ Value)
		{
			bool /* boolean */ result = default(bool);
			int /* integer */ I = default(int);
			result = false;
			int stop = FCount - 1;
			I = 0;
			if (I <= stop) {
				stop++;
				do {
					if (FEntries[I] != null && FEntries[I].Value == Value)
					{
						int /* type _integer */ _temp9 = 0;
						string /* type _string */ _temp10 = FEntries[I].StrKey;
						if (_temp10 != null)
						{
							_temp9 = _temp10.Length;
						}
						else
						{
							_temp9 = 0;
						}
						if (_temp9 > 0)
						{
							result = Remove(FEntries[I].StrKey);
						}
						else
						{
							result = Remove(FEntries[I].ByteKey);
						}
						break;
					}
					I++;
				} while (I != stop);
			}
			
			return result;
		}

		/// <summary>
		/// On a miss, Value is left as the caller passed it.
		/// </summary>
		public bool /* boolean */ TryGetValue(string /* string */ Key, ref object /* variant */ Value)
		{
			bool /* boolean */ result = default(bool);
			int /* integer */ I = default(int);
			I = FindEntry(Key);
			if (I >= 0)
			{
				Value = FEntries[I].Value;
				result = true;
			}
			else
			{
				result = false;
			}
			return result;
		}

		public bool /* boolean */ TryGetValue(byte[] /* array */ Key, ref object /* variant */ Value)
		{
			bool /* boolean */ result = default(bool);
			int /* integer */ I = default(int);
			I = FindEntry(Key);
			if (I >= 0)
			{
				Value = FEntries[I].Value;
				result = true;
			}
			else
			{
				result = false;
			}
			return result;
		}

		/// <summary>
		/// Returns null on a miss, which cannot be told apart from a stored null; TryGetValue can
		/// tell them apart.
		/// </summary>
		public object /* variant */ GetItem(byte[] /* array */ Key)
		{
			object /* variant */ result = default(object);
			int /* integer */ I = default(int);
			I = FindEntry(Key);
			if (I >= 0)
			{
				result = FEntries[I].Value;
			}
			else
			{
				result = null;
			}
			return result;
		}

		public object GetItem(string Key)
		{
			object /* variant */ result = default(object);
			int /* integer */ I = default(int);
			I = FindEntry(Key);
			if (I >= 0)
			{
				result = FEntries[I].Value;
			}
			else
			{
				result = null;
			}
			return result;
		}

		/// <summary>
		/// Adds the key or overwrites its value; the result of Insert is discarded.
		/// </summary>
		public void SetItem(byte[] /* array */ Key, object /* variant */ Value)
		{

			Insert(Key, Value, false);
		}

		public void SetItem(string Key, object Value)
		{

			Insert(Key, Value, false);
		}

		public int Count
		{ 
			get { return GetCount(); }
		}

		public int FreeCount
		{ 
			get { return FFreeCount; }
		}

		/// <summary>
		/// Positional access among live entries; each call walks the slots from the start through
		/// GetEntries.
		/// </summary>
		[System.Runtime.CompilerServices.IndexerName("Values")]
		public object this[int Index]
		{ 
			get { return GetValues(Index); }
		}

		/// <summary>
		/// Returns the key at the same position as this[Index].
		/// </summary>
		[System.Runtime.CompilerServices.SpecialName]
		public string get_StringKeys(int Index)
		{ return GetStringKeys(Index); }

		[System.Runtime.CompilerServices.SpecialName]
		public byte[] get_ByteKeys(int Index)
		{ return GetByteKeys(Index); }
	}
}
