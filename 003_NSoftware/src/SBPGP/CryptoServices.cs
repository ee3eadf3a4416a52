/*
 * Types shared by the PGP processing classes: event delegates, option enums and integer flags.
 * Writer flags are single bits combined with OR, while reader flags are consecutive step codes.
 * __Global repeats enum members as constants so callers can write bare names like etBoth. Ref
 * parameters let handlers return a stream, a path or a cancel decision.
 */
namespace SBPGP
{
    using System;
    using System.IO;
    using SBPGPEntities;
    using SBPGPKeys;
    using SBPGPStreams;
    using SBPGPUtils;
    using SBStringList;

    public delegate void TSBPGPArmoredEvent(object Sender, string Boundary, TElStringList Headers);
    public delegate void TSBPGPCompressedEvent(object Sender);
    /// <summary>
    /// The handler may replace Stream to send extracted data elsewhere, and FreeOnExit tells the
    /// caller whether to release that stream when processing ends.
    /// </summary>
    public delegate void TSBPGPCreateOutputStreamEvent(object Sender, string Filename, DateTime TimeStamp, ref System.IO.Stream Stream, ref bool FreeOnExit);
    public delegate void TSBPGPEncryptedEvent(object Sender, byte[][] KeyIDs, bool IntegrityProtected, bool PassphraseUsed);
    public enum TSBPGPEncryptionType { etPublicKey, etPassphrase, etBoth }
    public delegate void TSBPGPFileExtractionStartEvent(object Sender, string Filename, DateTime TimeStamp);
    public delegate void TSBPGPHashAlgorithmEvent(object Sender, int HashAlg, int SigClass);
    public enum TSBPGPMemoryConsumptionStrategy { mcsDefault, mcsGreedy }

    /// <summary>
    /// These constants refer to enums declared further down; const values don't depend on
    /// declaration order.
    /// </summary>
    public static class __Global
    {
        public const TSBPGPEncryptionType etPublicKey = TSBPGPEncryptionType.etPublicKey;
        public const TSBPGPEncryptionType etPassphrase = TSBPGPEncryptionType.etPassphrase;
        public const TSBPGPEncryptionType etBoth = TSBPGPEncryptionType.etBoth;
        public const TSBPGPProcessingUnitState usPreSignaturePackets = TSBPGPProcessingUnitState.usPreSignaturePackets;
        public const TSBPGPProcessingUnitState usData = TSBPGPProcessingUnitState.usData;
        public const TSBPGPProcessingUnitState usPostSignaturePackets = TSBPGPProcessingUnitState.usPostSignaturePackets;

        public const TSBPGPSignBufferingMethod sbmTemporaryStream = TSBPGPSignBufferingMethod.sbmTemporaryStream;
        public const TSBPGPSignBufferingMethod sbmRewind = TSBPGPSignBufferingMethod.sbmRewind;
        public const TSBPGPMemoryConsumptionStrategy mcsDefault = TSBPGPMemoryConsumptionStrategy.mcsDefault;
        public const TSBPGPMemoryConsumptionStrategy mcsGreedy = TSBPGPMemoryConsumptionStrategy.mcsGreedy;

        // writer flags
        internal const int SB_PGP_WRITER_ENVELOPE = 0x1;
        /// <summary>
        /// Each writer flag occupies one bit, so options combine with OR: ENCRYPT, SIGN and ARMOR
        /// together give 0x4 | 0x8 | 0x10 = 0x1C, and a single option is tested with AND.
        /// </summary>
        internal const int SB_PGP_WRITER_COMPRESS = 0x2;
        internal const int SB_PGP_WRITER_ENCRYPT = 0x4;
        internal const int SB_PGP_WRITER_SIGN = 0x8;
        internal const int SB_PGP_WRITER_ARMOR = 0x10;
        internal const int SB_PGP_WRITER_SIGN_CLEARTEXT = 0x20;
        /// <summary>
        /// USESYMENCPRO and USEONEPASSSIG sit at 0x400 and 0x800, above every other writer bit, so
        /// they can be ORed with any of them without overlap.
        /// </summary>
        internal const int SB_PGP_WRITER_USESYMENCPRO = 0x400;
        internal const int SB_PGP_WRITER_USEONEPASSSIG = 0x800;

        // reader flags
        internal const int SB_PGP_READER_UNENVELOPE = 0x1;
        /// <summary>
        /// Reader values run 1 to 7 as consecutive codes rather than single bits, so each names one
        /// step and they overlap if treated as masks: DECRYPT (3) has the same bits as UNENVELOPE |
        /// DECOMPRESS.
        /// </summary>
        internal const int SB_PGP_READER_DECOMPRESS = 0x2;
        internal const int SB_PGP_READER_DECRYPT = 0x3;
        internal const int SB_PGP_READER_DEARMOR = 0x4;
        internal const int SB_PGP_READER_VERIFY_CLEARTEXT = 0x5;
        internal const int SB_PGP_READER_VERIFY_ONEPASS = 0x6;
        internal const int SB_PGP_READER_VERIFY_CANONICAL = 0x7;

    }

    public delegate void TSBPGPMultipleFilesFoundEvent(object Sender, string TarFilename, ref bool ExtractFiles);
    public delegate void TSBPGPNewStreamEvent(object Sender, TElPGPStream Stream, ref bool Atomic);
    public enum TSBPGPProcessingUnitState { usPreSignaturePackets, usData, usPostSignaturePackets }
    public delegate void TSBPGPProgressEvent(object Sender, long Processed, long Total, ref bool Cancel);
    public delegate void TSBPGPRequestOutputFileEvent(object Sender, string Filename, DateTime TimeStamp, ref string Path);
    public enum TSBPGPSignBufferingMethod { sbmTemporaryStream, sbmRewind }
    public delegate void TSBPGPSignatureEntityEvent(object Sender, TElPGPSignatureEntity Sig);
    public delegate void TSBPGPSignedEvent(object Sender, byte[][] KeyIDs, TSBPGPSignatureType SignatureType);
}
