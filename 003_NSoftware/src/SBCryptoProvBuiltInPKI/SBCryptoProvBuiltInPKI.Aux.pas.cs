/*
 * Registers RSA with the built-in provider's metaclass scheme. GetMetaClass returns the shared
 * MetaClass singleton, and that singleton forwards its name, description and algorithm queries to
 * the static Do* methods. Its three @new overloads build instances through the matching
 * constructors, so a caller can create one from an OID, from an integer algorithm id, or with no
 * argument, which selects plain rsaEncryption.
 */
using System;






using System.Diagnostics.CodeAnalysis;

using SBUtils;
using SBConstants;
using SBASN1Tree;
using SBRSA;
using SBSHA;
using SBCustomCertStorage;
using SBMD;
using SBCryptoProv;
using SBCryptoProvBuiltIn;
using SBCryptoProvUtils;
using SBCryptoProvBuiltInHash;
using SBStrUtils;

namespace SBCryptoProvBuiltInPKI
{
    public partial class TElBuiltInRSAPublicKeyCrypto : TElBuiltInPublicKeyCrypto
    {
        public override TElBuiltInPublicKeyCrypto.MetaClass GetMetaClass()
        {
            return TElBuiltInRSAPublicKeyCrypto.MetaClass.Instance;
        }

        protected internal static bool DoIsAlgorithmSupported(TElBuiltInPublicKeyCrypto.MetaClass Meta, int Alg)
        {
            // Accepts plain RSA encryption, the PKCS#1 v1.5 signature algorithms from MD2 to
            // SHA-512, PSS and OAEP. The Meta argument is not used. Each Alg* constant is declared
            // in the other part of this partial class.
            return Alg == AlgRSAEncryption || Alg == AlgMD2RSA || Alg == AlgMD5RSA || Alg == AlgSHA1RSA ||
                Alg == AlgSHA224RSA || Alg == AlgSHA256RSA || Alg == AlgSHA384RSA || Alg == AlgSHA512RSA ||
                Alg == AlgRSAPSS || Alg == AlgRSAOAEP;
        }

        protected internal static bool DoIsAlgorithmSupported(TElBuiltInPublicKeyCrypto.MetaClass Meta, byte[] OID)
        {
            // Byte-wise OID match against the same family of algorithms, including both SHA-1
            // signature OIDs. The OID constructor also accepts SB_OID_SHA1_RSA, which this list
            // leaves out.
            return SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_RSAENCRYPTION) || SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_MD2_RSAENCRYPTION) ||
                SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_MD5_RSAENCRYPTION) || SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_SHA1_RSAENCRYPTION) ||
                SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_SHA1_RSAENCRYPTION2) || SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_SHA224_RSAENCRYPTION) ||
                SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_SHA256_RSAENCRYPTION) || SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_SHA384_RSAENCRYPTION) ||
                SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_SHA512_RSAENCRYPTION) || SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_RSAPSS) ||
                SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_RSAOAEP);
        }

        protected internal static string DoGetName(TElBuiltInPublicKeyCrypto.MetaClass Meta)
        {
            return "RSA";
        }

        protected internal static string DoGetDescription(TElBuiltInPublicKeyCrypto.MetaClass Meta)
        {
            return "Implements base RSA encrypting and signing functionality";
        }

        public class MetaClass : TElBuiltInPublicKeyCrypto.MetaClass
        {
            /// <summary>
            /// One instance shared by every caller. The constructor is protected, so this field is
            /// the only way to get a MetaClass from outside the hierarchy.
            /// </summary>
            public static readonly TElBuiltInRSAPublicKeyCrypto.MetaClass Instance = new TElBuiltInRSAPublicKeyCrypto.MetaClass();

            protected MetaClass() : base()
            {
            }

            public override System.Type ActualType() { return typeof(TElBuiltInRSAPublicKeyCrypto); }
            protected internal override bool IsAlgorithmSupported(int Alg)
            { return TElBuiltInRSAPublicKeyCrypto.DoIsAlgorithmSupported(this, Alg); }
            protected internal override bool IsAlgorithmSupported(byte[] OID)
            { return TElBuiltInRSAPublicKeyCrypto.DoIsAlgorithmSupported(this, OID); }
            protected internal override string GetName()
            { return TElBuiltInRSAPublicKeyCrypto.DoGetName(this); }
            protected internal override string GetDescription()
            { return TElBuiltInRSAPublicKeyCrypto.DoGetDescription(this); }


            /// <summary>
            /// Each overload goes to the constructor with the same signature. An OID or Alg that
            /// constructor does not recognise makes it throw EElBuiltInCryptoProviderError.
            /// </summary>
            public override Object @new(byte[] OID) { return new TElBuiltInRSAPublicKeyCrypto(OID); }
            public override Object @new(int Alg) { return new TElBuiltInRSAPublicKeyCrypto(Alg); }
            public override Object @new() { return new TElBuiltInRSAPublicKeyCrypto(); }
        }
    }
}
