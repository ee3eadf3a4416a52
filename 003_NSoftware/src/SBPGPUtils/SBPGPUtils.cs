/*
 * Gives the PGP utilities a Unit class over __Global and static holders for a key ID, a key ID
 * list and a fingerprint.
 */
using SBStringUtils;
using SBConstants;
using SBUtils;
using SBPGPConstants;
namespace SBPGPUtils
{
    public class Unit: __Global
    {
    }
    internal static class TSBKeyID
    {
        public static byte[] Value;
    }
    internal static class TSBKeyIDs
    {
        public static byte[][] Value;
    }
    internal static class TSBKeyFP
    {
        public static byte[] Value;
    }
}
