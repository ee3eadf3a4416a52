/*
 * Defines Int16 constant sets for the built-in KMIP server: the kind of stored object, its
 * lifecycle status, and the data type of a search value. Each set is a static class of consecutive
 * codes starting at 0.
 */
using System;
namespace SBKMIPBuiltInServer
{
    using TSBSystemShortint = System.Int16;

    using TSBSystemInt64 = System.Int64;

    internal static class TStorageObjectKind
    {
        /// <summary>
        /// DefaultValue is a writable static field shared by all callers, not a constant; it starts
        /// at 0, which equals sokCertificate.
        /// </summary>
        public static TSBSystemShortint DefaultValue;

        public const TSBSystemShortint 
            sokCertificate = 0,
            sokSymmetricKey = 1,
            sokPublicKey = 2,
            sokPrivateKey = 3,
            sokSplitKey = 4,
            sokTemplate = 5,
            sokSecretData = 6,
            sokOpaqueObject = 7;
    }

    internal static class TStorageObjectStatus
    {
        /// <summary>
        /// Starts at 0, which equals sosActive.
        /// </summary>
        public static TSBSystemShortint DefaultValue;

        public const TSBSystemShortint 
            sosActive = 0,
            sosDestroyed = 1,
            sosDestroyedArchive = 2;
    }

    internal static class TSearchDataType
    {
        /// <summary>
        /// Starts at 0, which equals sdtText.
        /// </summary>
        public static TSBSystemShortint DefaultValue;

        public const TSBSystemShortint
            sdtText = 0,
            sdtInteger = 1,
            sdtInt64 = 2,
            sdtBoolean = 3,
            sdtDateTime = 4;
    }
}
