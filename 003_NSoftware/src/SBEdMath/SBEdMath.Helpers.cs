/*
 * Plain value types that hold multi-limb field elements and point coordinates for curve 25519 and
 * curve 448 arithmetic, plus small control records for Barrett reduction and variable-time scalar
 * multiplication. Being structs, they are copied field by field on assignment and when passed
 * without ref, so a routine that updates a point in place needs ref or out parameters. Point
 * structs nest field-element structs, so each point is one contiguous value with no separate
 * object per coordinate.
 */
namespace SBEdMath
{
    /// <summary>
    /// PrimeLow is an array reference, so copying this struct shares one array rather than
    /// duplicating its contents.
    /// </summary>
    internal struct TSBBarrettPrime
    {
        internal int WordsCount;
        internal uint PrimeShift;
        internal int LowWordsCount;
        internal uint[] PrimeLow;
    }

    /// <summary>
    /// Ten signed 32-bit limbs; the _Ex variant below keeps the same ten positions widened to 64
    /// bits.
    /// </summary>
    public struct TSBFieldElement25519
    {
        public int V0;
        public int V1;
        public int V2;
        public int V3;
        public int V4;
        public int V5;
        public int V6;
        public int V7;
        public int V8;
        public int V9;
    }

    public struct TSBFieldElement25519_Ex
    {
        public long V0;
        public long V1;
        public long V2;
        public long V3;
        public long V4;
        public long V5;
        public long V6;
        public long V7;
        public long V8;
        public long V9;
    }

    /// <summary>
    /// Sixteen unsigned 32-bit limbs, held as named fields rather than an array so the struct
    /// stores them inline.
    /// </summary>
    public struct TSBFieldElement448
    {
        public uint L0;
        public uint L1;
        public uint L2;
        public uint L3;
        public uint L4;
        public uint L5;
        public uint L6;
        public uint L7;
        public uint L8;
        public uint L9;
        public uint L10;
        public uint L11;
        public uint L12;
        public uint L13;
        public uint L14;
        public uint L15;
    }

    public struct TSBGroupElement25519_Cached
    {
        public TSBFieldElement25519 YplusX;
        public TSBFieldElement25519 YminusX;
        public TSBFieldElement25519 Z;
        public TSBFieldElement25519 T2d;
    }

    public struct TSBGroupElement25519_P1P1
    {
        public TSBFieldElement25519 X;
        public TSBFieldElement25519 Y;
        public TSBFieldElement25519 Z;
        public TSBFieldElement25519 T;
    }

    public struct TSBGroupElement25519_P2
    {
        public TSBFieldElement25519 X;
        public TSBFieldElement25519 Y;
        public TSBFieldElement25519 Z;
    }

    public struct TSBGroupElement25519_P3
    {
        public TSBFieldElement25519 X;
        public TSBFieldElement25519 Y;
        public TSBFieldElement25519 Z;
        public TSBFieldElement25519 T;
    }

    public struct TSBGroupElement25519_Precomp
    {
        public TSBFieldElement25519 YplusX;
        public TSBFieldElement25519 YminusX;
        public TSBFieldElement25519 xy2d;
    }

    /// <summary>
    /// These 448 point types are public but their fields are internal, so code outside this
    /// assembly can pass points around but cannot read or set their coordinates.
    /// </summary>
    public struct TSBGroupElement448_Affine
    {
        internal TSBFieldElement448 X;
        internal TSBFieldElement448 Y;
    }

    public struct TSBGroupElement448_Extensible
    {
        internal TSBFieldElement448 X;
        internal TSBFieldElement448 Y;
        internal TSBFieldElement448 Z;
        internal TSBFieldElement448 T;
        internal TSBFieldElement448 U;
    }

    public struct TSBGroupElement448_TwistedAffine
    {
        internal TSBFieldElement448 X;
        internal TSBFieldElement448 Y;
    }

    public struct TSBGroupElement448_TwistedExtensible
    {
        internal TSBFieldElement448 X;
        internal TSBFieldElement448 Y;
        internal TSBFieldElement448 Z;
        internal TSBFieldElement448 T;
        internal TSBFieldElement448 U;
    }

    public struct TSBGroupElement448_TwistedNiels
    {
        internal TSBFieldElement448 A;
        internal TSBFieldElement448 B;
        internal TSBFieldElement448 C;
    }

    /// <summary>
    /// Embeds a complete TwistedNiels value in N alongside one extra field element.
    /// </summary>
    public struct TSBGroupElement448_TwistedProjectiveNiels
    {
        internal TSBGroupElement448_TwistedNiels N;
        internal TSBFieldElement448 Z;
    }

    internal struct TSBScalarMultVarTimeControl448
    {
        internal int Power;
        internal int AddEnd;
    }
}
