/*
 * Delegate types that PGP streams use to pull input, push output and ask for passphrases, plus
 * signature validity results.
 */
namespace SBPGPStreams
{
    using System;
    using SBPGPKeys;

    /// <summary>
    /// Returns how many bytes were placed in Buffer, up to Size, and sets Last once input is
    /// exhausted.
    /// </summary>
    public delegate int TSBInputFunc(ref byte[] Buffer, int Size, ref bool Last);
    public delegate void TSBOutputFunc(byte[] Buffer, int Index, int Size);
    public delegate void TSBPGPKeyIDsEvent(object Sender, byte[][] KeyIDs);
    public delegate void TSBPGPKeyPassphraseEvent(object Sender, TElPGPCustomSecretKey Key, ref string Passphrase, ref bool Cancel);
    public delegate void TSBPGPPassphraseEvent(object Sender, ref string Passphrase, ref bool Cancel);
    public enum TSBPGPSignatureValidity { svValid, svCorrupted, svUnknownAlgorithm, svNoKey, svUnknown }
    public delegate void TSBPGPSignaturesEvent(object Sender, TElPGPSignature[] Signatures, TSBPGPSignatureValidity[] Validities);
}
