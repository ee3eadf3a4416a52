// IDEA Unit

using SBRandom;
using SBConstants;
using SBUtils;


namespace SBIDEA
{
    public partial class __Global
    {
        /// <summary>
        /// An expanded IDEA key has 52 16-bit subkeys; 104 is the same schedule measured in bytes
        /// (52 × 2).
        /// </summary>
        public const int TIDEAExpandedKeyLength = 52;
public const int TIDEAExpandedKeySize 
    = 104;

public static bool IdeaEnabled = true;
        
        /// <summary>
        /// Builds the decryption schedule from a 52-word encryption schedule by walking it forward
        /// while filling the output backward in groups of six. Multiplicative subkeys become their
        /// inverses modulo 65537 and additive ones their negations modulo 65536. DecipherKey is
        /// reallocated when null or not 52 long; CipherKey must hold at least 52 words.
        /// </summary>
        public static void ExpandKeyForDecryption(ushort[] CipherKey, ref ushort[] DecipherKey
            )
        {
            if ((DecipherKey == null) || ((DecipherKey.Length) != TIDEAExpandedKeyLength))
                DecipherKey = new ushort[TIDEAExpandedKeyLength];
            ushort T1 = Invert(CipherKey[0]);
            // Negating through short and casting back gives the additive inverse modulo 65536; for
            // example 1 becomes 65535 and 0 stays 0.
            ushort T2 = (ushort)(-(short)CipherKey[1]);
            ushort T3 = (ushort)(-(short)CipherKey[2]);
            DecipherKey[51] = Invert(CipherKey[3]);
            DecipherKey[50] = T3;
            DecipherKey[49] = T2;
            DecipherKey[48] = T1;
            int i = 4;
            int j = 48;
            
            // Eight passes. i goes 4, 10, …, 46 and j goes 42, 36, …, 0, so the last pass reads up
            // to index 51 and the groups cover slots 0 to 47 below the four set above.
            for (int I = 0; I <= 7; I++)
            {
                j = j - 6;
                T1 = CipherKey[i];
                // The two words at i and i+1 are copied unchanged into slots j+4 and j+5.
                DecipherKey[j + 5] = CipherKey[i + 1];
                DecipherKey[j + 4] = T1;
                T1 = Invert(CipherKey[i + 2]);
                T2 = (ushort)(-(short)CipherKey[i + 3]);
                T3 = (ushort)(-(short)CipherKey[i + 4]);
                DecipherKey[j + 3] = Invert(CipherKey[i + 5]);
                // In these groups the two additive subkeys are stored in swapped order (i+3 goes
                // to j+2, i+4 to j+1), unlike the group at 48–51.
                DecipherKey[j + 2] = T2;
                DecipherKey[j + 1] = T3;
                DecipherKey[j] = T1;
                i = i + 6;
            }
            // After the loop j is 0; swapping back here leaves the group at slots 0–3 unswapped
            // like the group at 48–51, so only the seven middle groups keep the exchanged order.
            T1 = DecipherKey[j + 2];
            DecipherKey[j + 2] = DecipherKey[j + 1];
            DecipherKey[j + 1] = T1;
        }

        /// <summary>
        /// Multiplicative inverse modulo 65537 by an extended Euclidean loop in 16-bit arithmetic.
        /// 0 and 1 are returned as is; in IDEA 0 stands for 65536, which is its own inverse.
        /// Example: X = 2 gives T0 = 32768 and T1 = 1, so the loop is skipped and the result is 1 −
        /// 32768, which wraps to 32769 (2 × 32769 = 65538 ≡ 1).
        /// </summary>
        internal static ushort Invert(ushort X)
        {
            ushort Result;
            ushort Y, T0, Q, T1;
            if (X <= 1)
            {
                Result = X;
                return Result;
            }
            Y = 1;
            T0 = (ushort)(65537 / X);
            T1 = (ushort)(65537 % X);
            while (T1 != 1)
            {
                Q = (ushort)(X / T1);
                X = (ushort)(X % T1);
                Y = (ushort)(Y + (T0 * Q));
                if (X == 1)
                {
                    Result = Y;
                    return Result;
                }
                Q = (ushort)(T1 / X);
                T1 = (ushort)(T1 % X);
                T0 = (ushort)(T0 + (Y * Q));
            }
            // The subtraction wraps modulo 65536, turning the negative coefficient into the
            // positive inverse.
            Result = (ushort)(1 - T0);
            return Result;
        }
    }
    
    internal static class TIDEAKey
    {
        public static byte[] Value;
    }
    
    internal static class TIDEAExpandedKey
    {
        public static ushort[] Value;
    }
    
    public class Unit : __Global
    {
    }

}
