/*
 * Delegates and enums for signed and encrypted messages: a certificate-ID list event, a
 * remote-decrypt event that returns the key through ref DecryptedKey, signature kinds, timestamp
 * formats and signing operation phases.
 */
using SBPKCS7;
using SBLists;
using SBX509;

namespace SBMessages
{
    public delegate void TSBCertIDsEvent(object Sender, ArrayList CertIDs);
    public delegate void TSBMessageDecryptorRemoteDecryptEvent(object Sender, TElPKCS7Recipient Recipient, TElX509Certificate Certificate,
        ref byte[] DecryptedKey);
    public enum TSBMessageSignatureType : int
    {
        mstPublicKey = 0,
        mstMAC = 1,
    }
    public enum TSBMessageTimestamperTimestampType : int
    {
        mttRFC5544 = 0,
        mttCMS = 1,
        mttTSPReply = 2,
    }
    public enum TSBSignOperationType : int
    {
        sotGeneric = 0,
        sotAsyncPrepare = 1,
        sotAsyncComplete = 2,
    }
}
