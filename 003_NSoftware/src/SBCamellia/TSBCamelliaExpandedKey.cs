/*
 * Holds Camellia's expanded subkeys as three jagged arrays of 32-bit words.
 */
using SBCamellia;

namespace SBCamellia
{
    public struct TSBCamelliaExpandedKey {
      public uint[][] K;
      public uint[][] KW;
      public uint[][] KE;
    }
}
