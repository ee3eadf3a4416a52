/*
 * Implements a growable list of ints over a plain array: FArray is the storage and FCount the
 * number of slots in use, with the slots from FCount up kept at zero. Capacity starts at 64 and
 * grows by 32 whenever an Add would overflow it, and removals never shrink it. Index checks use
 * FCount, not capacity, and throw ESecureBlackboxError. SelfTest exercises Add, RemoveAt and
 * growth, and throws on the first failed check.
 */
using System;
using SBBaseClasses;
using SBUtils;
namespace SBUtils
{
    public class TElIntegerArray : SBBaseClasses.TSBDisposableBase
    {
        /// <summary>
        /// Length is the capacity; only indexes below FCount hold live values.
        /// </summary>
        protected internal int[] FArray;
        protected internal int FCount;
        protected internal int GetItem(int Index)
        {
            int R;
            // A slot between FCount and the capacity is rejected even though the array has it.
            if ((Index >= FCount || Index < 0))
                throw new SBBaseClasses.ESecureBlackboxError("Index out of bounds");
            R = FArray[Index];
            return R;
        }
        [System.Runtime.CompilerServices.IndexerName("Items")]
        public int this[int Index]
        {
            get
            {
                return GetItem(Index);
            }
            set
            {
                SetItem(Index, value);
            }
        }
        protected internal void SetItem(int Index, int Value)
        {
            if ((Index >= FCount || Index < 0))
                throw new SBBaseClasses.ESecureBlackboxError("Index out of bounds");
            FArray[Index] = Value;
        }
        protected internal int GetCount()
        {
            int R;
            R = FCount;
            return R;
        }
        public int Count
        {
            get
            {
                return GetCount();
            }
        }
        public TElIntegerArray() : base()
        {
            FCount = (int) 0;
            // The loop zero-fills all 64 slots so unused capacity starts at zero.
            SBUtils.__Global.SetLength(ref FArray, (int) 64);
            {
                int stop = ((int) FArray.Length - 1);
                for (int I = (int) 0; I <= stop; I++)
                {
                    FArray[I] = (int) 0;
                }
            };
        }
        public override void Destroy()
        {
            // Releases the storage and the count before the base class's own Destroy runs.
            SBUtils.__Global.SetLength(ref FArray, (int) 0);
            FCount = (int) 0;
            base.Destroy();
        }
        /// <summary>
        /// Replaces the contents: Clear first, then Add each Source item in order, growing capacity
        /// as needed.
        /// </summary>
        public void Assign(TElIntegerArray Source)
        {
            TElIntegerArray Self;
            Self = this;
            Self.Clear();
            {
                int stop = ((int) Source.Count - 1);
                for (int I = (int) 0; I <= stop; I++)
                {
                    Self.Add(Source[I]);
                }
            };
        }
        public int Add(int Value)
        {
            int R /* result */;
            // Grows only when FCount already equals the capacity. For example, the 65th Add sees
            // 65 > 64 and extends FArray to 96, zero-filling from FCount up.
            if ((FCount + 1) > ((int) FArray.Length))
            {
                SBUtils.__Global.SetLength(ref FArray, ((int) FArray.Length) + 32);
                {
                    int stop = (((int) FArray.Length) - 1);
                    for (int I = FCount; I <= stop; I++)
                    {
                        FArray[I] = (int) 0;
                    }
                };
            };
            FArray[FCount] = Value;
            // Returns the index the value was stored at, which is the count before the increment.
            R = FCount;
            FCount++;
            return R;
        }
        public void RemoveAt(int Index)
        {
            if ((Index >= FCount || Index < 0))
                throw new SBBaseClasses.ESecureBlackboxError("Index out of bounds");
            {
                int stop = FCount - 2;
                // Shifts every later value one slot left: removing index 1 from [4, 5, 6] copies 6
                // into index 1, then zeros index 2 and sets FCount to 2.
                for (int I = Index; I <= stop; I++)
                {
                    FArray[I] = FArray[I + 1];
                }
            };
            FArray[FCount - 1] = (int) 0;
            FCount--;
        }
        /// <summary>
        /// Zeros only the used slots and keeps the capacity.
        /// </summary>
        public void Clear()
        {
            {
                int stop = FCount - 1;
                for (int I = (int) 0; I <= stop; I++)
                {
                    FArray[I] = (int) 0;
                }
            };
            FCount = (int) 0;
        }
        /// <summary>
        /// Linear scan from index 0 that returns the first match or -1, so searching [9, 7, 9] for
        /// 9 gives 0.
        /// </summary>
        public int FirstIndexOf(int Value)
        {
            TElIntegerArray Self;
            int R /* result */;
            Self = this;
            R = (int) 0;
            while (((R < Self.Count) && (!((Self[R] == Value)))))
            {
                R++;
            };
            if (R >= Self.Count)
                R = (int) -1;
            return R;
        }
        /// <summary>
        /// Returns true when every check passes; a failed check throws from Assert instead of
        /// returning false. The temporary array is freed in the finally block either way.
        /// </summary>
        public bool SelfTest()
        {
            TElIntegerArray T;
            int R /* result */;
            int I;
            bool R_ = false;
            try
            {
                T = new TElIntegerArray();
                try
                {
                    Assert(T.Count == 0, "Initial count non-zero");
                    R = T.Add(7731);
                    Assert(R == 0, "First object add result bad");
                    Assert(T.Count == 1, "Count bad after first object added");
                    R = T.Add(9);
                    Assert(R == 1, "Second object add result bad");
                    Assert(T.Count == 2, "Count bad after second object added");
                    Assert(T[0] == 7731, "First object bad");
                    Assert(T[1] == 9, "Second object bad");
                    T.RemoveAt((int) 0);
                    Assert(T.Count == 1, "Count bad after first object removed");
                    Assert(T[0] == 9, "Remaining object bad after first object removed");
                    T.RemoveAt((int) 0);
                    Assert(T.Count == 0, "Count bad after second object removed");
                    {
                        int stop = (int) 135;
                        for (I = (int) 0; I <= stop; I++)
                        {
                            T.Add((int) (I + 1000));
                        }
                    };
                    // The 136 adds push capacity from 64 through 96 and 128 to 160, since each
                    // step adds 32 only when the array is full.
                    Assert(((int) T.FArray.Length) == 160, "Bad array capacity after adding a big number of ints");
                    Assert(T.Count == 136, "Bad object count");
                    {
                        int stop = (int) 135;
                        for (I = (int) 0; I <= stop; I++)
                        {
                            Assert(T[I] == (int) (I + 1000), "Bad object value");
                        }
                    };
                    {
                        int stop = (int) 11;
                        for (I = (int) 0; I <= stop; I++)
                        {
                            T.RemoveAt(T.Count - 1);
                        }
                    };
                    {
                        int stop = (int) 32;
                        for (I = (int) 0; I <= stop; I++)
                        {
                            T.RemoveAt((int) 0);
                        }
                    };
                    // 12 removals from the end and 33 from the front leave 136 - 45 = 91 values,
                    // starting at 1000 + 33.
                    Assert(T.Count == 91, "Count bad after batch removal");
                    {
                        int stop = (int) 90;
                        for (I = (int) 0; I <= stop; I++)
                        {
                            Assert(T[I] == (int) (I + 1000 + 33), "Bad object value");
                        }
                    };
                    R_ = true;
                }
                finally
                {
                    Object cf = T;
                    SBUtils.__Global.FreeAndNil(ref cf);
                    T = (TElIntegerArray) cf;
                };
            }
            catch (System.Exception E)
            {
                throw;
            };
            return R_;
        }
        /// <summary>
        /// Throws a plain System.Exception whose message starts with "Assertion failed: ".
        /// </summary>
        private static void Assert(bool Cond, String Msg)
        {
            if (!(Cond))
                throw new System.Exception("Assertion failed: " + Msg);
        }
    }
}
