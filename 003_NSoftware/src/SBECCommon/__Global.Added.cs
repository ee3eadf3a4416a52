using System;

namespace SBECCommon
{
    public partial class __Global
    {
        /// <summary>
        /// Decodes a hex string into a field element; with Length above the decoded size the value
        /// is left-padded with zero bytes to Length. Reverse gives the bytes least significant
        /// first.
        /// </summary>
        public static byte[] HexStrToFieldElement(string Hex, bool Reverse, int Length)
        {
            if ((Hex.Length & 1) != 0)
                Hex = "0" + Hex;
            byte[] v = Convert.FromHexString(Hex);
            if (Length > v.Length)
            {
                byte[] r = new byte[Length];
                Array.Copy(v, 0, r, Length - v.Length, v.Length);
                v = r;
            }
            if (Reverse)
                Array.Reverse(v);
            return v;
        }

        /// <summary>
        /// SEC 1 encoding of a point: 04|X|Y, or 02/03|X when compressed (the low bit of Y), or
        /// 06/07|X|Y when hybrid. Coordinates are padded to the field size. A Size below the
        /// needed length only reports it.
        /// </summary>
        public static bool PointToBuffer(byte[] X, byte[] Y, TElECDomainParameters DomainParams, ref byte[] Buffer, ref int Size, bool Compress, bool Hybrid)
        {
            int keySize;
            if (DomainParams.FieldType == 24577)
                keySize = DomainParams.P == null ? 0 : DomainParams.P.Length;
            else
                keySize = DomainParams.M + 7 >> 3;
            int needed = Compress && !Hybrid ? 1 + keySize : 1 + 2 * keySize;
            if (Buffer == null || Size < needed)
            {
                Size = needed;
                return false;
            }
            byte[] x = Pad(X, keySize), y = Pad(Y, keySize);
            if (x == null || y == null)
                return false;
            bool odd = keySize > 0 && (y[keySize - 1] & 1) != 0;
            if (Compress && !Hybrid)
                Buffer[0] = (byte)(odd ? 3 : 2);
            else if (Hybrid)
                Buffer[0] = (byte)(odd ? 7 : 6);
            else
                Buffer[0] = 4;
            Array.Copy(x, 0, Buffer, 1, keySize);
            if (needed > 1 + keySize)
                Array.Copy(y, 0, Buffer, 1 + keySize, keySize);
            Size = needed;
            return true;
        }

        static byte[] Pad(byte[] V, int Length)
        {
            int len = V != null ? V.Length : 0;
            int skip = 0;
            while (len - skip > Length && V[skip] == 0)
                skip++;
            if (len - skip > Length)
                return null;
            byte[] r = new byte[Length];
            if (len - skip > 0)
                Array.Copy(V, skip, r, Length - (len - skip), len - skip);
            return r;
        }
    }
}
