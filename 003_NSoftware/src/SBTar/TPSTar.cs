/*
 * Declares two tar header shapes: one keeps each field as raw bytes, the other holds decoded
 * values.
 */
using System;
using SBConstants;
using SBUtils;

namespace SBTar
{
    /// <summary>
    /// Each field is a separate byte array as stored in the header, before any parsing into
    /// numbers.
    /// </summary>
    public struct TElBaseTarHeaderLow
    {
        internal Byte[] Name;
        internal byte[] Mode;
        internal byte[] UID;
        internal byte[] GID;
        internal byte[] Size;
        internal byte[] MTime;
        internal byte[] CheckSum;
        internal byte[] Link;
        internal byte[] LinkName;

    }

    /// <summary>
    /// Decoded form of the header: the size as a 64-bit count, the time as a DateTime and the link
    /// type as one byte.
    /// </summary>
    public struct TElFileTarHeaderLow
    {
        public string Name;
        public Int64 Size;
        public DateTime MTime;
        public Byte Link;
        public string LinkName;
    }
}
