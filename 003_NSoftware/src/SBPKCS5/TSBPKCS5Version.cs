/*
 * Selects PKCS#5 version 1 or version 2 schemes.
 */
namespace SBPKCS5
{
    public enum TSBPKCS5Version { sbP5v1, sbP5v2 }
}
