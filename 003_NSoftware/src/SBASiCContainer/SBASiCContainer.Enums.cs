using System;

// Declarations of units that stood in SBASN1/SBASN1.Types.Foreign.cs (moved here unchanged): the enums.
namespace SBASiCContainer
{
    public enum TSBASiCSignatureForm : int
    {
        asfUnknown = 0,
        asfSimple = 1,
        asfExtended = 2,
    }

    public enum TSBASiCSignatureType : int
    {
        astTimestamp = 0,
        astCAdES = 1,
        astXAdES = 2,
    }

    /// <summary>
    /// The values climb in confidence from 0 to 4, and only 4 vouches for both the signature and
    /// the hash.
    /// </summary>
    public enum TSBASiCSignatureValidity : int
    {
        asvUnknown = 0,
        asvInvalidSignature = 1,
        asvInvalidHash = 2,
        asvValidSignature = 3,
        asvValidSignatureAndHash = 4,
    }
}

namespace SBArcTar
{
    public enum TSBTarCompressMethod : int
    {
        cmNone = 0,
        cmGZip = 1,
        cmBZip2 = 2,
    }

    public enum TSBTarFileType : int
    {
        uftFIFOSpecial = 0,
        uftCharacterSpecial = 1,
        uftDirectory = 2,
        uftBlockSpecial = 3,
        uftRegularFile = 4,
        uftSymbolicLink = 5,
    }
}

