using System;
using System.Runtime.Serialization;

using SysUtils = SBUtils.__Global;

namespace SBMath {
    public class Unit : __Global {
        public Unit()
        {
        }
    }

    public class TLInt {
        public int Length;
        public bool Sign;
        public bool Disposed;
        public uint[] Digits = new uint[768];
    }

    public class EElMathException : Exception
    {
        public EElMathException(string message, Exception innerException) : base(message, innerException)
        {
        }

        public EElMathException(string message) : base(message)
        {
        }

        public EElMathException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }

        public EElMathException()
        {
        }
    }

    internal static class TSBInt64
    {
        public static UInt64 Value;
    }

    internal static class PLInt
    {
        public static TLInt Value;
    }

    public struct TRC4Random
    {
        public byte[] S;
        public int I;
        public int J;

        /// <summary>
        /// A struct's S is null by default; Initialize allocates the 256-byte table and must run
        /// before S is used.
        /// </summary>
        public void Initialize() {
            S = new byte[255 + 1];
        } // TRC4Random.Initialize
    } // TRC4Random

    public struct TRC4RandomContext
    {
        public byte[] S;
        public int I;
        public int J;
        public bool RandomInit;

        public void Initialize() {
            S = new byte[255 + 1];
        } // TRC4RandomContext.Initialize
    } // TRC4RandomContext
} // namespace SBMath
