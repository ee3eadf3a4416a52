/*
 * Implements an ordered collection with set-like operations over arbitrary objects, stored in an
 * ArrayList. Membership is decided by Compare: integer types and decimal are compared by numeric
 * value, other IComparable values by CompareTo, and anything else by reference. Include, Exclude
 * and Included each scan the list linearly with Compare. The operators +, - and * build new sets
 * for union, difference and intersection from those scans, and equality checks mutual inclusion.
 * An exception raised while comparing goes to the shared default exception handler, whose answer
 * decides whether it is rethrown or the element counts as a mismatch.
 */
using System;
using System.Collections;
using SBBaseClasses;
using SBUtils;
namespace SBBaseClasses
{
    public class TElSet : TSBDisposableBase
    {
        /// <summary>
        /// Elements are kept in insertion order, and the indexer, ExcludeAt and ToString all work
        /// by position. The list may hold repeats when it is filled through the params constructor.
        /// </summary>
        protected SBLists.ArrayList FElements;
        [System.Runtime.CompilerServices.IndexerName("Elements")]
        public Object this[int Index]
        {
            get
            {
                return GetElement(Index);
            }
        }
        protected Object GetElement(int Index)
        {
            Object R;
            R = FElements[Index];
            return R;
        }
        public int Count
        {
            get
            {
                return GetCount();
            }
        }
        protected int GetCount()
        {
            int R;
            R = FElements.Count;
            return R;
        }
        /// <summary>
        /// Every call in this class passes the stored element as ObjA and the probe as ObjB, so the
        /// stored element's type picks the comparison rule.
        /// </summary>
        protected bool Compare(Object ObjA, Object ObjB)
        {
            bool R /* result */;
            TElSet Self;
            Self = this;
            try
            {
                // Integer types and decimal go to CompareIntegers, so an int 5 stored in the set
                // matches a long 5 or byte 5 probe. float and double are not in the list and take
                // the IComparable branch instead. Without IComparable, == on two Object references
                // tests identity, so two distinct but alike objects do not match.
                if (((((((((ObjA is byte) || (ObjA is decimal)) || (ObjA is short)) || (ObjA is int)) || (ObjA is long)) || (ObjA is sbyte)) || (ObjA is ushort)) || (ObjA is uint)) || (ObjA is ulong))
                    R = Self.CompareIntegers(ObjA, ObjB);
                else if (ObjA is System.IComparable)
                    R = ((System.IComparable) ObjA).CompareTo(ObjB) == (int) 0;
                else
                    R = ObjA == ObjB;
                return R;
            }
            catch (System.Exception E)
            {
                // The handler's answer decides the outcome: true rethrows the original exception,
                // and false lets the code below return false, a mismatch.
                if (SBBaseClasses.__Global.DefaultExceptionHandler(E, Self.InternalObjectID))
                    throw;
            };
            R = false;
            return R;
        }
        protected bool CompareIntegers(Object ObjA, Object ObjB)
        {
            Object A, B;
            bool R /* result */;
            // Both sides become decimal, which holds every value of the listed integer types
            // exactly, so large ulong and long values compare without overflow.
            A = Convert.ToDecimal(ObjA);
            B = Convert.ToDecimal(ObjB);
            R = ((System.IComparable) A).CompareTo(B) == (int) 0;
            return R;
        }
        public TElSet() : base()
        {
            FElements = new SBLists.ArrayList();
        }
        /// <summary>
        /// Copies Elems as given without checking for repeats, so new TElSet(1, 1) has Count 2; a
        /// null array gives an empty set.
        /// </summary>
        public TElSet(params Object[] Elems) : this()
        {
            if (Elems != null)
            {
                for (int I = (int) 0; I <= ((int) Elems.Length - 1); I++)
                {
                    FElements.Add(Elems[I]);
                };
            };
        }
        /// <summary>
        /// Returns the index of the first element that Compare matches, or appends Obj and returns
        /// the index Add reports. Example: in [1, 2], Include(2L) returns 1 without adding, and
        /// Include(3) returns 2.
        /// </summary>
        public int Include(Object Obj)
        {
            TElSet Self;
            int I;
            bool C;
            int R /* result */;
            Self = this;
            R = -1;
            {
                int stop = FElements.Count - 1;
                for (I = (int) 0; I <= stop; I++)
                {
                    try
                    {
                        C = Self.Compare(FElements[I], Obj);
                        if (C)
                        {
                            R = I;
                            break;
                        };
                    }
                    catch (System.Exception E)
                    {
                        // If an exception escapes Compare and the handler returns false, that
                        // element is skipped and the scan goes on to the next one.
                        if (SBBaseClasses.__Global.DefaultExceptionHandler(E, Self.InternalObjectID))
                            throw;
                    };
                }
            };
            if (R == (int) -1)
                R = FElements.Add(Obj);
            return R;
        }
        /// <summary>
        /// Removes by position with no Compare call; the range check is left to the list.
        /// </summary>
        public void ExcludeAt(int Index)
        {
            FElements.RemoveAt(Index);
        }
        /// <summary>
        /// Only the first match is removed; the break ends the loop before shifted indexes or the
        /// fixed stop bound are used.
        /// </summary>
        public void Exclude(Object Obj)
        {
            TElSet Self;
            int I;
            bool C;
            Self = this;
            {
                int stop = FElements.Count - 1;
                for (I = (int) 0; I <= stop; I++)
                {
                    try
                    {
                        C = Self.Compare(FElements[I], Obj);
                        if (C)
                        {
                            FElements.RemoveAt(I);
                            break;
                        };
                    }
                    catch (System.Exception E)
                    {
                        if (SBBaseClasses.__Global.DefaultExceptionHandler(E, Self.InternalObjectID))
                            throw;
                    };
                }
            };
        }
        public void Clear()
        {
            FElements.Clear();
        }
        /// <summary>
        /// Result is false for an empty set, and it stays false for an element whose comparison
        /// failed without a rethrow.
        /// </summary>
        public bool Included(Object Obj)
        {
            TElSet Self;
            int I;
            bool Result = false;
            Self = this;
            {
                int stop = FElements.Count - 1;
                for (I = (int) 0; I <= stop; I++)
                {
                    try
                    {
                        Result = Self.Compare(FElements[I], Obj);
                        if (Result)
                            break;
                    }
                    catch (System.Exception E)
                    {
                        if (SBBaseClasses.__Global.DefaultExceptionHandler(E, Self.InternalObjectID))
                            throw;
                    };
                }
            };
            return Result;
        }
        /// <summary>
        /// Equality ignores order and counts: each element of one side must be Included in the
        /// other. So [1, 1, 2] equals [2, 1], because both checks pass.
        /// </summary>
        public bool Equals(TElSet Dest)
        {
            TElSet Self;
            int I;
            bool R /* result */;
            Self = this;
            R = false;
            {
                int stop = Self.Count - 1;
                for (I = (int) 0; I <= stop; I++)
                {
                    if (!(Dest.Included(Self[I])))
                        return R;
                }
            };
            {
                int stop = Dest.Count - 1;
                for (I = (int) 0; I <= stop; I++)
                {
                    if (!(Self.Included(Dest[I])))
                        return R;
                }
            };
            R = true;
            return R;
        }
        /// <summary>
        /// Wraps Dest in a temporary set and frees it in the finally block, so it is released even
        /// when the comparison throws. A null Dest becomes an empty set.
        /// </summary>
        public bool Equals(Object[] Dest)
        {
            TElSet Self;
            TElSet ArrSet;
            bool R /* result */;
            Self = this;
            ArrSet = new TElSet(Dest);
            try
            {
                R = Self.Equals(ArrSet);
            }
            finally
            {
                Object cf2 = ArrSet;
                SBUtils.__Global.FreeAndNil(ref cf2);
                ArrSet = (TElSet) cf2;
            };
            return R;
        }
        /// <summary>
        /// Produces "[a, b, c]": the loop writes every element but the last with a trailing ", ".
        /// The last one is added only when Count is above zero, so an empty set gives "[]".
        /// </summary>
        public override String ToString()
        {
            TElSet Self;
            int I;
            String R /* result */;
            Self = this;
            R = "[";
            {
                int stop = Self.Count - 2;
                for (I = (int) 0; I <= stop; I++)
                {
                    R = R + Self[I].ToString() + ", ";
                }
            };
            if (Self.Count > 0)
                R = R + Self[Self.Count - 1].ToString();
            R = R + "]";
            return R;
        }
        public static implicit operator TElSet (Object[] Value)
        {
            TElSet R;
            R = new TElSet(Value);
            return R;
        }
        /// <summary>
        /// Copies a one-dimensional Array element by element through GetValue, so an int[] becomes
        /// a set of boxed ints. For an Object[] argument, C# picks the more specific Object[]
        /// conversion above.
        /// </summary>
        public static implicit operator TElSet (Array Value)
        {
            Object[] Tmp = null;
            int I;
            TElSet R;
            SBUtils.__Global.SetLength(ref Tmp, (Value != null) ? Value.Length : 0);
            if (Value != null)
            {
                for (I = (int) 0; I <= ((int) Value.Length - 1); I++)
                {
                    Tmp[I] = Value.GetValue(I);
                }
            };
            R = new TElSet(Tmp);
            return R;
        }
        /// <summary>
        /// Union keeps Left's elements in order, then appends the Right elements not Included in
        /// Left; Tmp is sized for both and trimmed to J. Example: [1, 2] + [2, 3] copies 1 and 2,
        /// skips 2, adds 3, giving [1, 2, 3]. Repeats inside Right are not checked against each
        /// other, so [1] + [3, 3] gives [1, 3, 3].
        /// </summary>
        public static TElSet operator +(TElSet Left, TElSet Right)
        {
            int I, J;
            Object[] Tmp = null;
            TElSet R;
            SBUtils.__Global.SetLength(ref Tmp, Left.Count + Right.Count);
            {
                int stop = Left.Count - 1;
                for (I = (int) 0; I <= stop; I++)
                {
                    Tmp[I] = Left[I];
                }
            };
            J = Left.Count;
            {
                int stop = Right.Count - 1;
                for (I = (int) 0; I <= stop; I++)
                {
                    if (!(Left.Included(Right[I])))
                    {
                        Tmp[J] = Right[I];
                        J++;
                    };
                }
            };
            SBUtils.__Global.SetLength(ref Tmp, J);
            R = new TElSet(Tmp);
            return R;
        }
        public static TElSet operator +(TElSet Left, Object[] Right)
        {
            int I, J;
            Object[] Tmp = null;
            TElSet R;
            SBUtils.__Global.SetLength(ref Tmp, Left.Count + (((Right != null) ? ((System.Array) Right).Length : 0)));
            {
                int stop = Left.Count - 1;
                for (I = (int) 0; I <= stop; I++)
                {
                    Tmp[I] = Left[I];
                }
            };
            J = Left.Count;
            if (Right != null)
            {
                for (I = (int) 0; I <= ((int) Right.Length - 1); I++)
                {
                    if (!(Left.Included(Right[I])))
                    {
                        Tmp[J] = Right[I];
                        J++;
                    };
                }
            };
            SBUtils.__Global.SetLength(ref Tmp, J);
            R = new TElSet(Tmp);
            return R;
        }
        /// <summary>
        /// With the array on the left, the TElSet's elements still come first: new object[] {1} + a
        /// set holding [2] gives [2, 1].
        /// </summary>
        public static TElSet operator +(Object[] Left, TElSet Right)
        {
            int I, J;
            Object[] Tmp = null;
            TElSet R;
            SBUtils.__Global.SetLength(ref Tmp, (((Left != null) ? ((System.Array) Left).Length : 0)) + Right.Count);
            {
                int stop = Right.Count - 1;
                for (I = (int) 0; I <= stop; I++)
                {
                    Tmp[I] = Right[I];
                }
            };
            J = Right.Count;
            if (Left != null)
            {
                for (I = (int) 0; I <= ((int) Left.Length - 1); I++)
                {
                    if (!(Right.Included(Left[I])))
                    {
                        Tmp[J] = Left[I];
                        J++;
                    };
                }
            };
            SBUtils.__Global.SetLength(ref Tmp, J);
            R = new TElSet(Tmp);
            return R;
        }
        /// <summary>
        /// Builds the difference with Include, so repeats in Left collapse: [1, 1, 2] - [2] gives
        /// [1].
        /// </summary>
        public static TElSet operator -(TElSet Left, TElSet Right)
        {
            int I;
            TElSet R;
            R = new TElSet();
            {
                int stop = Left.Count - 1;
                for (I = (int) 0; I <= stop; I++)
                {
                    if (!(Right.Included(Left[I])))
                        R.Include(Left[I]);
                }
            };
            return R;
        }
        public static TElSet operator -(TElSet Left, Object[] Right)
        {
            TElSet RightAsSet;
            TElSet R;
            RightAsSet = new TElSet(Right);
            try
            {
                R = Left - RightAsSet;
            }
            finally
            {
                Object cf3 = RightAsSet;
                SBUtils.__Global.FreeAndNil(ref cf3);
                RightAsSet = (TElSet) cf3;
            };
            return R;
        }
        /// <summary>
        /// Keeps, in Left's order, each element of Left that Right Includes, growing Tmp one slot
        /// per match. Repeats in Left are kept, so [1, 1, 2] * [1] gives [1, 1].
        /// </summary>
        public static TElSet operator *(TElSet Left, TElSet Right)
        {
            Object[] Tmp = null;
            int I, J;
            TElSet R;
            SBUtils.__Global.SetLength(ref Tmp, (int) 0);
            J = (int) 0;
            {
                int stop = Left.Count - 1;
                for (I = (int) 0; I <= stop; I++)
                {
                    if (Right.Included(Left[I]))
                    {
                        SBUtils.__Global.SetLength(ref Tmp, J + 1);
                        Tmp[J] = Left[I];
                        J++;
                    };
                }
            };
            R = new TElSet(Tmp);
            return R;
        }
        public static bool operator == (TElSet Left, TElSet Right)
        {
            bool R;
            // Two nulls are equal and one null is unequal; only two non-null operands reach
            // Equals.
            if (((object) Left == null) || ((object) Right == null))
                return (object) Left == (object) Right;
            R = Left.Equals(Right);
            return R;
        }
        public static bool operator == (TElSet Left, Object[] Right)
        {
            bool R;
            // Right goes through Equals(Object[]), where a null array becomes an empty set, so an
            // empty set == (Object[])null is true.
            R = Left.Equals(Right);
            return R;
        }
        public static bool operator !=(TElSet Left, TElSet Right)
        {
            bool R;
            if (((object) Left == null) || ((object) Right == null))
                return (object) Left != (object) Right;
            R = !(Left.Equals(Right));
            return R;
        }
        public static bool operator !=(TElSet Left, Object[] Right)
        {
            bool R;
            R = !(Left.Equals(Right));
            return R;
        }
        /// <summary>
        /// SpecialName marks this as an operator-named method; from C# it is called as
        /// TElSet.op_In(x, set), which returns set.Included(x).
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        public static bool op_In(Object Left, TElSet Right)
        {
            bool R;
            R = Right.Included(Left);
            return R;
        }
        public void Test()
        {
        }
    }
}
