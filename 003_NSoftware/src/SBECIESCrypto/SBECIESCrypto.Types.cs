using System;
using SBConstants;

namespace SBECIESCrypto
{
    /// <summary>
    /// ECIES Key Agreement Type.
    /// </summary>
    public enum TSBECIESKAType
    {
        /// <summary>
        /// Two Elliptic Curve Diffie-Hellman contributions are encoded as points.
        /// </summary>
        katPoint = 0,
        /// <summary>
        /// Two Elliptic Curve Diffie-Hellman contributions are encoded as coordinates.
        /// </summary>
        katCoordinate = 1,
        /// <summary>
        /// This type differs from 'Point' by the fact that the output of the Identity Hash KEM is used.
        /// </summary>
        katHashPoint = 2,
        /// <summary>
        /// This type differs from 'Coordinate' by the fact that the output of the Identity Hash KEM is used.
        /// </summary>
        katHashCoordinate = 3
    }

    /// <summary>
    /// KDF Output Interpretation Type.
    /// </summary>
    public enum TSBECIESKDFInterpretation
    {
        /// <summary>
        /// Encrypt-than-mac KDF interpretation.
        /// </summary>
        kiEncMac = 0,
        /// <summary>
        /// Mac-then-encrypt KDF interpretation.
        /// </summary>
        kiMacEnc = 1
    }

    /// <summary>
    /// ECIES KDF Type.
    /// </summary>
    public enum TSBECIESKDFType
    {
        /// <summary>
        /// First version of ECIES KDF.
        /// </summary>
        ktKDF1 = 0,
        /// <summary>
        /// Second version of ECIES KDF.
        /// </summary>
        ktKDF2 = 1
    }
}
