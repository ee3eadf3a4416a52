/*
 * Shared constants for the PGP stream classes: aliases of the signature validity values, numeric
 * states for each stream kind's state machine, an armor block size, and the text of a
 * cleartext-signed message header with its hash line prefix.
 */
namespace SBPGPStreams
{
    using SBUtils;
    using SBStrUtils;
    using SBSymmetricCrypto;
    using SBPGPTypes;
    using SBZlib;
    using SBBzip2;
    using SBConstants;

    public static class __Global
	{
		/// <summary>
		/// These mirror the TSBPGPSignatureValidity members, so code can use the validity values
		/// without naming the enum.
		/// </summary>
		public const TSBPGPSignatureValidity svValid = TSBPGPSignatureValidity.svValid;
		public const TSBPGPSignatureValidity svCorrupted = TSBPGPSignatureValidity.svCorrupted;
		public const TSBPGPSignatureValidity svUnknownAlgorithm = TSBPGPSignatureValidity.svUnknownAlgorithm;
		public const TSBPGPSignatureValidity svNoKey = TSBPGPSignatureValidity.svNoKey;
		public const TSBPGPSignatureValidity svUnknown = TSBPGPSignatureValidity.svUnknown;
		/// <summary>
		/// Each prefix group (envelope, decrypt, encrypt, unenvelope, dearmor, cleartext verify,
		/// one-pass verify) belongs to its own state machine, so the same numbers repeat across
		/// groups and a value means something only within its group; 255 lies above every other
		/// state value here.
		/// </summary>
		internal const int STATE_STRM_OVER = ((int)(255));
		internal const int STATE_STRM_START = ((int)(0));
		internal const int STATE_STRM_ENVELOPE_START = ((int)(0));
		internal const int STATE_STRM_ENVELOPE_DATA = ((int)(1));
		internal const int STATE_STRM_DECRYPT_START = ((int)(0));
		internal const int STATE_STRM_DECRYPT_ESKS = ((int)(1));
		internal const int STATE_STRM_DECRYPT_DATA = ((int)(2));
		internal const int STATE_STRM_DECRYPT_DATA_PREFIX = ((int)(3));
		internal const int STATE_STRM_ENCRYPT_START = ((int)(0));
		internal const int STATE_STRM_ENCRYPT_DATA = ((int)(1));
		internal const int STATE_STRM_UNENVELOPE_START = ((int)(0));
		internal const int STATE_STRM_UNENVELOPE_DATA = ((int)(1));
		internal const int STATE_STRM_DEARMOR_START = ((int)(0));
		internal const int STATE_STRM_DEARMOR_HEADERS = ((int)(1));
		internal const int STATE_STRM_DEARMOR_DATA = ((int)(2));
		internal const int STATE_STRM_DEARMOR_CRC = ((int)(3));
		internal const int STATE_STRM_DEARMOR_FOOTER = ((int)(4));
		internal const int STATE_STRM_CLEARTEXT_VERIFY_START = ((int)(0));
		internal const int STATE_STRM_CLEARTEXT_VERIFY_HEADER = ((int)(1));
		internal const int STATE_STRM_CLEARTEXT_VERIFY_DATA = ((int)(2));
		internal const int STATE_STRM_CLEARTEXT_VERIFY_SIG = ((int)(3));
		internal const int STATE_STRM_ONEPASS_VERIFY_START = ((int)(0));
		internal const int STATE_STRM_ONEPASS_VERIFY_CONT = ((int)(2));
		internal const int STATE_STRM_ONEPASS_VERIFY_SIGPKT = ((int)(3));
		internal const int SB_PGP_ARMOR_BLOCK_SIZE = 16;
		/// <summary>
		/// HEADER includes its CRLF line ending, while HASHLINE stops at the space after the colon,
		/// so whatever follows it on that line comes directly after that space.
		/// </summary>
		internal static readonly SBConstants.TByteArrayConst HEADER = (SBConstants.TByteArrayConst)"-----BEGIN PGP SIGNED MESSAGE-----\r\n";
		internal static readonly SBConstants.TByteArrayConst HASHLINE = (SBConstants.TByteArrayConst)"Hash: ";
	}
}
namespace SBPGPStreams
{
    internal static class TElPGPStreamClass
    {
        public static SBPGPStreams.TElPGPStream.MetaClass han;
    }
}
