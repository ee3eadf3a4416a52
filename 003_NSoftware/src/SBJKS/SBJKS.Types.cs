using SBX509;
using System;
using SBUtils;
using SBCrypto;
using SBConstants;
using SBX509Ex;
using SBPublicKeyCrypto;
using SBASN1Tree;
using SBASN1;

namespace SBJKS
{
    /// <summary>
    /// One keystore entry: an alias with its encoded key and certificate chain.
    /// </summary>
    internal struct TJKSEntry
        {
        internal string Alias;
        internal DateTime CreationDate;
        internal byte[] EncodedKey;
        internal TElX509Certificate[] Certificate_Chain;
        }


    /// <summary>
    /// Denotes a handler being called when absent alias name is encountered
    /// in a keystore.
    /// </summary>
    public delegate bool TElJKSAliasNeededEvent(TElX509Certificate Cert, ref string Alias);

    /// <summary>
    /// Denotes a handler being called when decryption requires a password.
    /// </summary>
    public delegate bool TElJKSPasswordEvent(string Alias, ref string Password);
}
