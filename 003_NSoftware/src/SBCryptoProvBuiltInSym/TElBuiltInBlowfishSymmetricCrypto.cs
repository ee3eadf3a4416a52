/*
 * Wraps the Blowfish routines as a built-in cipher with an 8-byte block. SetKeyMaterial checks the
 * IV and key lengths before passing the material to the base class. Both expand methods build the
 * same FContext from FKeyMaterial.Value. Construction accepts one numeric ID or the Blowfish CBC
 * OID. The nested MetaClass singleton answers support and default-length queries through the
 * static ...For helpers and creates instances.
 */
using System;
using SBCryptoProv;

namespace SBCryptoProvBuiltInSym
{
internal class TElBuiltInBlowfishSymmetricCrypto : TElBuiltInSymmetricCrypto
{
    /// <summary>
    /// The single key schedule serves both directions. Initialize fills it through ref, so it is
    /// rebuilt each time either expand method runs.
    /// </summary>
    protected internal SBBlowfish.TSBBlowfishContext FContext;
	
    /// <summary>
    /// The IV must be null, empty or 8 bytes, and the key must be 4 to 56 bytes inclusive. For
    /// example, a 3-byte key and a 57-byte key both throw 88070. A null Value gives keyLength 0 and
    /// fails the first test, so the short-circuit stops Value.Length from being read on null.
    /// FKeySize is not updated from the key.
    /// </summary>
    protected internal override void SetKeyMaterial(SBCryptoProv.TElCustomCryptoKey Material)
    {
        int ivLength;
        if (Material.IV != null)
        {
            ivLength = Material.IV.Length;
        }
        else
        {
            ivLength = 0;
        }
        switch (ivLength)
        {
            case 0:
            case 8:
                break;
            default:
                throw new EElSymmetricCryptoError(88070, "Invalid key material");
        }
        int keyLength;
        if (Material.Value != null)
        {
            keyLength = Material.Value.Length;
        }
        else
        {
            keyLength = 0;
        }
        if ((keyLength < 4) || (Material.Value.Length > 56))
            throw new EElSymmetricCryptoError(88070, "Invalid key material");
        base.SetKeyMaterial(Material);
    }

    protected internal override void ExpandKeyForEncryption()
    {
        SBBlowfish.__Global.Initialize(ref FContext, FKeyMaterial.Value);
    }
	
    /// <summary>
    /// Identical to the encryption expansion, since the same context is used for both directions.
    /// </summary>
    protected internal override void ExpandKeyForDecryption()
    {
        SBBlowfish.__Global.Initialize(ref FContext, FKeyMaterial.Value);
    }

    protected internal static bool IsAlgorithmSupported(int AlgID)
    {
        return AlgorithmSupportedFor((TElBuiltInSymmetricCrypto.MetaClass)TElBuiltInBlowfishSymmetricCrypto.MetaClass.Instance, AlgID);
    }
    protected internal static bool IsAlgorithmSupported(int AlgID, int MacAlgID)
    {
        return AlgorithmSupportedFor((TElBuiltInSymmetricCrypto.MetaClass)TElBuiltInBlowfishSymmetricCrypto.MetaClass.Instance, AlgID, MacAlgID);
    }
    protected internal static bool IsAlgorithmSupported(byte[] AlgOID)
    {
        return AlgorithmSupportedFor((TElBuiltInSymmetricCrypto.MetaClass)TElBuiltInBlowfishSymmetricCrypto.MetaClass.Instance, AlgOID);
    }
    /// <summary>
    /// The defaults returned here do not depend on AlgID; see DefaultLengthsFor.
    /// </summary>
    protected internal static void GetDefaultKeyAndBlockLengths(int AlgID, ref int KeyLen, ref int BlockLen)
    {
        DefaultLengthsFor((TElBuiltInSymmetricCrypto.MetaClass)TElBuiltInBlowfishSymmetricCrypto.MetaClass.Instance, AlgID, ref KeyLen, ref BlockLen);
    }
    protected internal static void GetDefaultKeyAndBlockLengths(byte[] OID, ref int KeyLen, ref int BlockLen)
    {
        DefaultLengthsFor((TElBuiltInSymmetricCrypto.MetaClass)TElBuiltInBlowfishSymmetricCrypto.MetaClass.Instance, OID, ref KeyLen, ref BlockLen);
    }

    /// <summary>
    /// Accepts only ID 28688 and sets the 8-byte block. It does not assign FKeySize, which only the
    /// OID constructor sets (to 16). Mode goes to the base unchecked.
    /// </summary>
    public TElBuiltInBlowfishSymmetricCrypto(int AlgID, TSBBuiltInSymmetricCryptoMode Mode = TSBBuiltInSymmetricCryptoMode.cmDefault) : base(Mode)
    {
        if (AlgID == 28688)
            FBlockSize = 8;
        else
            throw new EElSymmetricCryptoError(88081, "Unsupported algorithm ({0})", AlgID);
    }

    /// <summary>
    /// Unlike the other constructors, it also passes AlgOID to the base constructor. It accepts
    /// only SB_OID_BLOWFISH_CBC with cmDefault or cmCBC, throwing 88076 for any other mode and
    /// 88081 for any other OID.
    /// </summary>
    public TElBuiltInBlowfishSymmetricCrypto(byte[] AlgOID, TSBBuiltInSymmetricCryptoMode Mode = TSBBuiltInSymmetricCryptoMode.cmDefault) : base(AlgOID, Mode)
    {
        if (SBUtils.__Global.CompareContent(AlgOID, SBConstants.__Global.SB_OID_BLOWFISH_CBC))
        {
            switch (Mode) {
                case TSBBuiltInSymmetricCryptoMode.cmDefault:
                case TSBBuiltInSymmetricCryptoMode.cmCBC:
                    FOID = AlgOID;
                    FBlockSize = 8;
                    FKeySize = 16;
                    break;
                default:
                    throw new EElSymmetricCryptoError(88076, "Invalid cipher mode of operation");
            }
        }
        else
            throw new EElSymmetricCryptoError(88081, "Unsupported algorithm ({0})", SBStrUtils.__Global.OIDToStr(AlgOID));
    }

    /// <summary>
    /// Falls back to the single supported numeric ID.
    /// </summary>
    public TElBuiltInBlowfishSymmetricCrypto(TSBBuiltInSymmetricCryptoMode Mode = TSBBuiltInSymmetricCryptoMode.cmDefault) : this(28688, Mode)
    {
    }
    public override TElBuiltInSymmetricCrypto.MetaClass GetMetaClass()
    {
        return TElBuiltInBlowfishSymmetricCrypto.MetaClass.Instance;
    }

    /// <summary>
    /// Singleton descriptor that forwards to the static helpers below with itself as Meta and
    /// creates instances through the constructors.
    /// </summary>
    public new class MetaClass : TElBuiltInSymmetricCrypto.MetaClass
    {
        public static readonly MetaClass Instance;
        static MetaClass()
        {
            Instance = new MetaClass();
        }

        protected MetaClass() : base()
        {
        }
        public override System.Type ActualType()
        {
            return typeof(TElBuiltInBlowfishSymmetricCrypto);
        }

        protected internal override bool IsAlgorithmSupported(int AlgID)
        {
            return TElBuiltInBlowfishSymmetricCrypto.AlgorithmSupportedFor((TElBuiltInSymmetricCrypto.MetaClass)this, AlgID);
        }

        protected internal override bool IsAlgorithmSupported(int AlgID, int MacAlgID)
        {
            return TElBuiltInBlowfishSymmetricCrypto.AlgorithmSupportedFor((TElBuiltInSymmetricCrypto.MetaClass)this, AlgID, MacAlgID);
        }

        protected internal override bool IsAlgorithmSupported(byte[] AlgOID)
        {
            return TElBuiltInBlowfishSymmetricCrypto.AlgorithmSupportedFor((TElBuiltInSymmetricCrypto.MetaClass)this, AlgOID);
        }

        protected internal override void GetDefaultKeyAndBlockLengths(int AlgID, ref int KeyLen, ref int BlockLen)
        {
            TElBuiltInBlowfishSymmetricCrypto.DefaultLengthsFor((TElBuiltInSymmetricCrypto.MetaClass)this, AlgID, ref KeyLen, ref BlockLen);
        }
        protected internal override void GetDefaultKeyAndBlockLengths(byte[] OID, ref int KeyLen, ref int BlockLen)
        {
            TElBuiltInBlowfishSymmetricCrypto.DefaultLengthsFor((TElBuiltInSymmetricCrypto.MetaClass)this, OID, ref KeyLen, ref BlockLen);
        }
        public override object @new(int AlgID, TSBBuiltInSymmetricCryptoMode Mode)
        {
            return new TElBuiltInBlowfishSymmetricCrypto(AlgID, Mode);
        }

        public override object @new(byte[] AlgOID, TSBBuiltInSymmetricCryptoMode Mode)
        {
            return new TElBuiltInBlowfishSymmetricCrypto(AlgOID, Mode);
        }
        public override object @new(TSBBuiltInSymmetricCryptoMode Mode)
        {
            return new TElBuiltInBlowfishSymmetricCrypto(Mode);
        }

    }


    /// <summary>
    /// True for 28688 only. Meta is not read.
    /// </summary>
    protected internal static bool AlgorithmSupportedFor(TElBuiltInSymmetricCrypto.MetaClass Meta, int AlgID)
    {
        bool result;
        if (AlgID == 28688)
            result = true;
        else
            result = false;
        return result;
    }

    /// <summary>
    /// MacAlgID plays no part in the result.
    /// </summary>
    protected internal static bool AlgorithmSupportedFor(TElBuiltInSymmetricCrypto.MetaClass Meta, int AlgID, int MacAlgID)
    {
        bool result;
        if (AlgID == 28688)
            result = true;
        else
            result = false;
        return result;
    }

    protected internal static bool AlgorithmSupportedFor(TElBuiltInSymmetricCrypto.MetaClass Meta, byte[] AlgOID)
    {
        bool result = SBUtils.__Global.CompareContent(AlgOID, SBConstants.__Global.SB_OID_BLOWFISH_CBC);
        return result;
    }

    /// <summary>
    /// Returns 16 and 8 for every ID, supported or not, so a nonzero result does not mean the ID is
    /// supported.
    /// </summary>
    protected internal static void DefaultLengthsFor(TElBuiltInSymmetricCrypto.MetaClass Meta, int AlgID, ref int KeyLen, ref int BlockLen)
    {
        KeyLen = 16;
        BlockLen = 8;
    }

    /// <summary>
    /// Returns the same fixed answer for any OID, even null, since OID is never read.
    /// </summary>
    protected internal static void DefaultLengthsFor(TElBuiltInSymmetricCrypto.MetaClass Meta, byte[] OID, ref int KeyLen, ref int BlockLen)
    {
        KeyLen = 16;
        BlockLen = 8;
    }

}
}
