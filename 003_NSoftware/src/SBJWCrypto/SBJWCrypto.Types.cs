/*
 * Enums for JSON Web signing and encryption: compression, decryption and validation outcomes, EC
 * curves, content-encryption, key-management and signature algorithms, key types and key uses.
 * Both result enums put success at 0 and a generic failure value last.
 */
namespace SBJWCrypto
{
    public enum TSBJWCompression
    {
        jwcNone = 0,
        jwcDeflate = 1,
    }

    public enum TSBJWDecryptionResult
    {
        jwdrSuccess = 0,
        jwdrInvalidInput = 1,
        jwdrKeyNotFound = 2,
        jwdrInvalidAuthTag = 3,
        jwdrInvalidCompression = 4,
        jwdrFailure = 5,
    }

    public enum TSBJWECCurve
    {
        jwecUnknown = 0,
        jwecP256 = 1,
        jwecP384 = 2,
        jwecP521 = 3,
        jwecBP256R1 = 4,
        jwecBP384R1 = 5,
        jwecBP512R1 = 6,
    }

    /// <summary>
    /// There is no Unknown member; 0 is jwealA128CBC_HS256, so a default-initialized field already
    /// names that algorithm.
    /// </summary>
    public enum TSBJWEncAlgorithm
    {
        jwealA128CBC_HS256 = 0,
        jwealA192CBC_HS384 = 1,
        jwealA256CBC_HS512 = 2,
        jwealA128GCM = 3,
        jwealA192GCM = 4,
        jwealA256GCM = 5,
    }

    /// <summary>
    /// The AES key-wrap, ECDH key-wrap, GCM key-wrap and PBES2 families each list their 128-, 192-
    /// and 256-bit members in increasing order.
    /// </summary>
    public enum TSBJWKeyAlgorithm
    {
        jwkalUnknown = 0,
        jwkalDirect = 1,
        jwkalRSA1_5 = 2,
        jwkalRSA_OAEP = 3,
        jwkalRSA_OAEP_256 = 4,
        jwkalA128KW = 5,
        jwkalA192KW = 6,
        jwkalA256KW = 7,
        jwkalECDH_ES = 8,
        jwkalECDH_ES_A128KW = 9,
        jwkalECDH_ES_A192KW = 10,
        jwkalECDH_ES_A256KW = 11,
        jwkalA128GCMKW = 12,
        jwkalA192GCMKW = 13,
        jwkalA256GCMKW = 14,
        jwkalPBES2_HS256_A128KW = 15,
        jwkalPBES2_HS384_A192KW = 16,
        jwkalPBES2_HS512_A256KW = 17,
    }

    public enum TSBJWKeyType
    {
        jwkUnknown = 0,
        jwkEllipticCurve = 1,
        jwkOctetSequence = 2,
        jwkRSA = 3
    }

    public enum TSBJWKeyUse
    {
        jwuseUnknown = 0,
        jwuseSignature = 1,
        jwuseEncryption = 2
    }

    /// <summary>
    /// jwsalNone is 16 and comes last; the default, 0, is jwsalUnknown.
    /// </summary>
    public enum TSBJWSignAlgorithm
    {
        jwsalUnknown = 0,
        jwsalHS256 = 1,
        jwsalHS384 = 2,
        jwsalHS512 = 3,
        jwsalRS256 = 4,
        jwsalRS384 = 5,
        jwsalRS512 = 6,
        jwsalES256 = 7,
        jwsalES384 = 8,
        jwsalES512 = 9,
        jwsalPS256 = 10,
        jwsalPS384 = 11,
        jwsalPS512 = 12,
        jwsalBP256R1 = 13,
        jwsalBP384R1 = 14,
        jwsalBP512R1 = 15,
        jwsalNone = 16,
    }

    public enum TSBJWValidationResult
    {
        jwvrSuccess = 0,
        jwvrInvalidInput = 1,
        jwvrNotSigned = 2,
        jwvrKeyNotFound = 3,
        jwvrInvalidSignature = 4,
        jwvrFailure = 5,
    }    
}
