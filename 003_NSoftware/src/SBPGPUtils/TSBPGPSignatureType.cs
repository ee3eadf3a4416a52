/*
 * PGP signature forms: normal, one-pass, detached and cleartext.
 */
namespace SBPGPUtils
{
    public enum TSBPGPSignatureType { stNormal, stOnePass, stDetached, stCleartext }
}
