using System;
using SBPoly1305;

namespace SBChaCha20
{
    /// <summary>
    /// ChaCha20 (RFC 8439; a 12-byte nonce with a 32-bit counter, or an 8-byte nonce with a
    /// 64-bit one) and the ChaCha20-Poly1305 AEAD construction. The OpenSSH mode authenticates
    /// the AAD and the ciphertext, unpadded, with the key from block 0 and starts the payload at block 1.
    /// </summary>
    public class __Global
    {
        static uint Rol(uint X, int N) { return (X << N) | (X >> (32 - N)); }

        static void QR(uint[] S, int A, int B, int C, int D)
        {
            S[A] += S[B]; S[D] = Rol(S[D] ^ S[A], 16);
            S[C] += S[D]; S[B] = Rol(S[B] ^ S[C], 12);
            S[A] += S[B]; S[D] = Rol(S[D] ^ S[A], 8);
            S[C] += S[D]; S[B] = Rol(S[B] ^ S[C], 7);
        }

        static byte[] Block(byte[] Key, byte[] Nonce, ulong Counter)
        {
            uint[] s = new uint[16];
            s[0] = 0x61707865; s[1] = 0x3320646e; s[2] = 0x79622d32; s[3] = 0x6b206574;
            for (int i = 0; i < 8; i++)
                s[4 + i] = BitConverter.ToUInt32(Key, 4 * i);
            int nlen = Nonce != null ? Nonce.Length : 0;
            if (nlen == 8)
            {
                s[12] = (uint)Counter;
                s[13] = (uint)(Counter >> 32);
                s[14] = BitConverter.ToUInt32(Nonce, 0);
                s[15] = BitConverter.ToUInt32(Nonce, 4);
            }
            else
            {
                byte[] n = new byte[12];
                if (nlen > 0)
                    Array.Copy(Nonce, 0, n, 12 - Math.Min(12, nlen), Math.Min(12, nlen));
                s[12] = (uint)Counter;
                s[13] = BitConverter.ToUInt32(n, 0);
                s[14] = BitConverter.ToUInt32(n, 4);
                s[15] = BitConverter.ToUInt32(n, 8);
            }
            uint[] w = (uint[])s.Clone();
            for (int i = 0; i < 10; i++)
            {
                QR(w, 0, 4, 8, 12); QR(w, 1, 5, 9, 13); QR(w, 2, 6, 10, 14); QR(w, 3, 7, 11, 15);
                QR(w, 0, 5, 10, 15); QR(w, 1, 6, 11, 12); QR(w, 2, 7, 8, 13); QR(w, 3, 4, 9, 14);
            }
            byte[] result = new byte[64];
            for (int i = 0; i < 16; i++)
                BitConverter.GetBytes(w[i] + s[i]).CopyTo(result, 4 * i);
            return result;
        }

        static byte[] Xor(byte[] Key, byte[] Nonce, ulong Counter, byte[] Buffer, int Size)
        {
            byte[] result = new byte[Size];
            for (int off = 0; off < Size; off += 64)
            {
                byte[] ks = Block(Key, Nonce, Counter++);
                int n = Math.Min(64, Size - off);
                for (int i = 0; i < n; i++)
                    result[off + i] = (byte)(Buffer[off + i] ^ ks[i]);
            }
            return result;
        }

        public static byte[] ChaCha20Encrypt(byte[] Key, byte[] Nonce, uint Counter, byte[] Buffer, int Size)
        {
            return Xor(Key, Nonce, Counter, Buffer, Size);
        }

        public static byte[] ChaCha20Decrypt(byte[] Key, byte[] Nonce, uint Counter, byte[] Buffer, int Size)
        {
            return Xor(Key, Nonce, Counter, Buffer, Size);
        }

        static byte[] MacData(byte[] AAD, byte[] Cipher, TSBPoly1305Mode Mode)
        {
            int alen = AAD != null ? AAD.Length : 0, clen = Cipher.Length;
            if (Mode == TSBPoly1305Mode.pmOpenSSH)
            {
                // the tag covers the encrypted length (the AAD) and the ciphertext, unpadded
                byte[] o = new byte[alen + clen];
                if (alen > 0) Array.Copy(AAD, 0, o, 0, alen);
                Array.Copy(Cipher, 0, o, alen, clen);
                return o;
            }
            int apad = (16 - alen % 16) % 16, cpad = (16 - clen % 16) % 16;
            byte[] m = new byte[alen + apad + clen + cpad + 16];
            if (alen > 0) Array.Copy(AAD, 0, m, 0, alen);
            Array.Copy(Cipher, 0, m, alen + apad, clen);
            BitConverter.GetBytes((ulong)alen).CopyTo(m, m.Length - 16);
            BitConverter.GetBytes((ulong)clen).CopyTo(m, m.Length - 8);
            return m;
        }

        static byte[] PolyKey(byte[] Key, byte[] Nonce)
        {
            byte[] k = new byte[32];
            Array.Copy(Block(Key, Nonce, 0), k, 32);
            return k;
        }

        public static byte[] AEADEncrypt(byte[] Key, byte[] Nonce, byte[] Buffer, int Size, byte[] AAD, TSBPoly1305Mode Mode, ref byte[] Tag)
        {
            byte[] c = Xor(Key, Nonce, 1, Buffer, Size);
            Tag = SBPoly1305.__Global.GeneratePoly1305(PolyKey(Key, Nonce), MacData(AAD, c, Mode));
            return c;
        }

        public static bool AEADDecrypt(byte[] Key, byte[] Nonce, byte[] Buffer, int Size, byte[] AAD, byte[] Tag, TSBPoly1305Mode Mode, ref byte[] Output)
        {
            byte[] c = new byte[Size];
            Array.Copy(Buffer, c, Size);
            byte[] expected = SBPoly1305.__Global.GeneratePoly1305(PolyKey(Key, Nonce), MacData(AAD, c, Mode));
            if (Tag == null || !System.Security.Cryptography.CryptographicOperations.FixedTimeEquals(expected, Tag))
                return false;
            Output = Xor(Key, Nonce, 1, c, Size);
            return true;
        }
    }
}
