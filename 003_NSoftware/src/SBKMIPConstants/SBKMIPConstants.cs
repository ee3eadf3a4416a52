/*
 * Template attribute kinds with tatDefault at 0, and key information kinds for encryption or MAC
 * signature.
 */
namespace SBKMIPConstants
{
    public enum TSBKMIPTemplateAttributeType : int
    {
        tatDefault = 0,
        tatCommon = 1,
        tatPrivate = 2,
        tatPublic = 3,
    }
    public enum TSBKMIPKeyInformationType : int
    {
        kitEncryption = 0,
        kitMACSignature = 1,
    }
}
