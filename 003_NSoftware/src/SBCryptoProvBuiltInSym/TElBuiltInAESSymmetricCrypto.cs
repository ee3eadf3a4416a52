/*
 * Implements AES as a built-in block cipher with a 16-byte block. The constructors fix FKeySize
 * from a numeric algorithm ID or from one of three CBC OIDs. SetKeyMaterial checks the IV and key
 * lengths and then sets FKeySize from the key. The expand and block methods branch on FKeySize to
 * fill and use one of FKey128, FKey192 or FKey256. Both expand methods read FKeyMaterial.Value, so
 * the key material has to be in place before either runs. The nested MetaClass singleton answers
 * support and default-length queries through the static ...For helpers and creates instances.
 */
using System;
using SBCryptoProv;

namespace SBCryptoProvBuiltInSym
{
/// <summary>
/// AES cipher for 16, 24 and 32-byte keys; the key size, chosen at construction and then set from the
/// length of the key material, selects which of the three round-key arrays is filled and used, and
/// the block is always 16 bytes.
/// </summary>
internal class TElBuiltInAESSymmetricCrypto : TElBuiltInSymmetricCrypto
{
    /// <summary>
    /// Round keys for 16-byte keys, read only when FKeySize is 16. ExpandKeyForEncryption replaces
    /// the array through out, and ExpandKeyForDecryption then rewrites it in place.
    /// </summary>
    protected internal uint[] FKey128;
    /// <summary>
    /// Round keys for 24-byte keys, used only when FKeySize is 24.
    /// </summary>
    protected internal uint[] FKey192;
    /// <summary>
    /// Round keys for 32-byte keys, used only when FKeySize is 32.
    /// </summary>
    protected internal uint[] FKey256;
    /// <summary>
    /// The IV must be null, empty or 16 bytes, and the key must be 16, 24 or 32 bytes. A null Value
    /// counts as length 0, so it throws 88070. Example: a 24-byte key with a null IV passes both
    /// switches and leaves FKeySize at 24.
    /// </summary>
    protected internal override  void SetKeyMaterial(SBCryptoProv.TElCustomCryptoKey Material)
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
            case 16:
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
        switch (keyLength)
        {
            case 16:
            case 24:
            case 32:
                break;
            default:
                throw new EElSymmetricCryptoError(88070, "Invalid key material");
        }
        // The key length is checked against the AES sizes, not against FKeySize, so a 32-byte key
        // passes on an instance built for 16-byte keys and FKeySize follows the key.
        FKeySize = keyLength;
        // This is reached only after both checks pass, so rejected material leaves FKeySize
        // unchanged.
        base.SetKeyMaterial(Material);
    }
				
    /// <summary>
    /// Encrypts one block, held as four 32-bit words, in place with the round-key array that
    /// matches FKeySize. That array must already have been filled by ExpandKeyForEncryption for the
    /// same size. The constructors and SetKeyMaterial assign FKeySize only 16, 24 or 32.
    /// </summary>
    protected internal override  void EncryptBlock16(ref uint B0, ref uint B1, ref uint B2, ref uint B3)
    {
        if (FKeySize == 16)
            SBAES.__Global.Encrypt128(ref B0, ref B1, ref B2, ref B3, FKey128);
        else
            if (FKeySize == 24)
                SBAES.__Global.Encrypt192(ref B0, ref B1, ref B2, ref B3, FKey192);
            else
                if (FKeySize == 32)
                    SBAES.__Global.Encrypt256(ref B0, ref B1, ref B2, ref B3, FKey256);
    }
	
    /// <summary>
    /// Reads the same array slot that ExpandKeyForDecryption leaves in place, so that method has to
    /// run before decrypting.
    /// </summary>
    protected internal override  void DecryptBlock16(ref uint B0, ref uint B1, ref uint B2, ref uint B3)
    {
        if (FKeySize == 16)
            SBAES.__Global.Decrypt128(ref B0, ref B1, ref B2, ref B3, FKey128);
        else
            if (FKeySize == 24)
                SBAES.__Global.Decrypt192(ref B0, ref B1, ref B2, ref B3, FKey192);
            else
                if (FKeySize == 32)
                    SBAES.__Global.Decrypt256(ref B0, ref B1, ref B2, ref B3, FKey256);
    }

    /// <summary>
    /// Builds the schedule from FKeyMaterial.Value into the array for the current FKeySize. The out
    /// parameter replaces that array, and the other two arrays keep whatever they held before.
    /// </summary>
    protected internal override  void ExpandKeyForEncryption()
    {
        if (FKeySize == 16)
            SBAES.__Global.ExpandKeyForEncryption128(FKeyMaterial.Value, out FKey128);
        else
            if (FKeySize == 24)
                SBAES.__Global.ExpandKeyForEncryption192(FKeyMaterial.Value, out FKey192);
            else
                if (FKeySize == 32)
                    SBAES.__Global.ExpandKeyForEncryption256(FKeyMaterial.Value, out FKey256);
    }
	
    protected internal override  void ExpandKeyForDecryption()
    {
        if (FKeySize == 16)
        {
            // The decryption schedule is built in two steps: the encryption expansion first, then
            // a conversion of that same array through ref.
            SBAES.__Global.ExpandKeyForEncryption128(FKeyMaterial.Value, out FKey128);
            SBAES.__Global.ExpandKeyForDecryption128(ref FKey128);
        }
        else
            if (FKeySize == 24)
            {
                SBAES.__Global.ExpandKeyForEncryption192(FKeyMaterial.Value, out FKey192);
                SBAES.__Global.ExpandKeyForDecryption192(ref FKey192);
            }
            else
                if (FKeySize == 32)
                {
                    SBAES.__Global.ExpandKeyForEncryption256(FKeyMaterial.Value, out FKey256);
                    SBAES.__Global.ExpandKeyForDecryption256(ref FKey256);
                }
    }

    /// <summary>
    /// The static entry points pass the MetaClass singleton, so they return the same answers as the
    /// virtual MetaClass overrides. The helpers never read the Meta argument.
    /// </summary>
    protected internal static bool IsAlgorithmSupported(int AlgID)
    {
        return AlgorithmSupportedFor((TElBuiltInSymmetricCrypto.MetaClass)TElBuiltInAESSymmetricCrypto.MetaClass.Instance, AlgID);
    }
    protected internal static bool IsAlgorithmSupported(int AlgID, int MacAlgID)
    {
        return AlgorithmSupportedFor((TElBuiltInSymmetricCrypto.MetaClass)TElBuiltInAESSymmetricCrypto.MetaClass.Instance, AlgID, MacAlgID);
    }
    protected internal static bool IsAlgorithmSupported(byte[] AlgOID)
    {
        return AlgorithmSupportedFor((TElBuiltInSymmetricCrypto.MetaClass)TElBuiltInAESSymmetricCrypto.MetaClass.Instance, AlgOID);
    }
    /// <summary>
    /// Unknown IDs yield 0 for both lengths instead of throwing.
    /// </summary>
    protected internal static void GetDefaultKeyAndBlockLengths(int AlgID, ref int KeyLen, ref int BlockLen)
    {
        DefaultLengthsFor((TElBuiltInSymmetricCrypto.MetaClass)TElBuiltInAESSymmetricCrypto.MetaClass.Instance, AlgID, ref KeyLen, ref BlockLen);
    }
    protected internal static void GetDefaultKeyAndBlockLengths(byte[] OID, ref int KeyLen, ref int BlockLen)
    {
        DefaultLengthsFor((TElBuiltInSymmetricCrypto.MetaClass)TElBuiltInAESSymmetricCrypto.MetaClass.Instance, OID, ref KeyLen, ref BlockLen);
    }
    /// <summary>
    /// Maps the ID to a key size, for example 28678 gives FKeySize 24. Any other ID throws 88081
    /// before FBlockSize is set. Unlike the OID constructor, it does not check Mode and does not
    /// assign FOID.
    /// </summary>
    public TElBuiltInAESSymmetricCrypto(int AlgID, TSBBuiltInSymmetricCryptoMode Mode = TSBBuiltInSymmetricCryptoMode.cmDefault) : base(Mode)
    {
        if (AlgID == 28677)
            FKeySize = 16;
        else
            if (AlgID == 28678)
                FKeySize = 24;
            else
                if (AlgID == 28679)
                    FKeySize = 32;
                else
                    throw new EElSymmetricCryptoError(88081, "Unsupported algorithm ({0})", AlgID);
        // The block size is 16 for every key size.
        FBlockSize = 16;
    }

    /// <summary>
    /// Accepts only the three AES CBC OIDs, compared by content, and only with cmDefault or cmCBC.
    /// Any other mode throws 88076, and an unknown OID throws 88081 with the OID converted to text.
    /// FOID holds a reference to the caller's array.
    /// </summary>
    public TElBuiltInAESSymmetricCrypto(byte[] AlgOID, TSBBuiltInSymmetricCryptoMode Mode = TSBBuiltInSymmetricCryptoMode.cmDefault) : base(Mode)
    {
        if (SBUtils.__Global.CompareContent(AlgOID, SBConstants.__Global.SB_OID_AES128_CBC))
        {
            switch (Mode) {
                case TSBBuiltInSymmetricCryptoMode.cmDefault:
                case TSBBuiltInSymmetricCryptoMode.cmCBC:
                    FOID = AlgOID;
                    FKeySize = 16;
                    break;
                default:
                    throw new EElSymmetricCryptoError(88076, "Invalid cipher mode of operation");
            }
        }
        else
            if (SBUtils.__Global.CompareContent(AlgOID, SBConstants.__Global.SB_OID_AES192_CBC))
            {
                switch (Mode) {
                    case TSBBuiltInSymmetricCryptoMode.cmDefault:
                    case TSBBuiltInSymmetricCryptoMode.cmCBC:
                        FOID = AlgOID;
                        FKeySize = 24;
                        break;
                    default:
                        throw new EElSymmetricCryptoError(88076, "Invalid cipher mode of operation");
                }
            }
            else
                if (SBUtils.__Global.CompareContent(AlgOID, SBConstants.__Global.SB_OID_AES256_CBC))
                {
                    switch (Mode) {
                        case TSBBuiltInSymmetricCryptoMode.cmDefault:
                        case TSBBuiltInSymmetricCryptoMode.cmCBC:
                            FOID = AlgOID;
                            FKeySize = 32;
                            break;
                        default:
                            throw new EElSymmetricCryptoError(88076, "Invalid cipher mode of operation");
                    }
                }
                else
                    throw new EElSymmetricCryptoError(88081, "Unsupported algorithm ({0})", SBStrUtils.__Global.OIDToStr(AlgOID));
        FBlockSize = 16;
    }

    /// <summary>
    /// With no ID given, it falls back to the first numeric ID, which means 16-byte keys.
    /// </summary>
    public TElBuiltInAESSymmetricCrypto(TSBBuiltInSymmetricCryptoMode Mode = TSBBuiltInSymmetricCryptoMode.cmDefault) : this(28677, Mode)
    {
    }

    /// <summary>
    /// Returns the shared descriptor, so callers can query support and create instances without
    /// naming this type.
    /// </summary>
    public override TElBuiltInSymmetricCrypto.MetaClass GetMetaClass()
    {
        return TElBuiltInAESSymmetricCrypto.MetaClass.Instance;
    }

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
            return typeof(TElBuiltInAESSymmetricCrypto);
        }

        protected internal override bool IsAlgorithmSupported(int AlgID)
        {
            return TElBuiltInAESSymmetricCrypto.AlgorithmSupportedFor((TElBuiltInSymmetricCrypto.MetaClass)this, AlgID);
        }

        protected internal override bool IsAlgorithmSupported(int AlgID, int MacAlgID)
        {
            return TElBuiltInAESSymmetricCrypto.AlgorithmSupportedFor((TElBuiltInSymmetricCrypto.MetaClass)this, AlgID, MacAlgID);
        }

        protected internal override bool IsAlgorithmSupported(byte[] AlgOID)
        {
            return TElBuiltInAESSymmetricCrypto.AlgorithmSupportedFor((TElBuiltInSymmetricCrypto.MetaClass)this, AlgOID);
        }

        protected internal override void GetDefaultKeyAndBlockLengths(int AlgID, ref int KeyLen, ref int BlockLen)
        {
            TElBuiltInAESSymmetricCrypto.DefaultLengthsFor((TElBuiltInSymmetricCrypto.MetaClass)this, AlgID, ref KeyLen, ref BlockLen);
        }
        protected internal override void GetDefaultKeyAndBlockLengths(byte[] OID, ref int KeyLen, ref int BlockLen)
        {
            TElBuiltInAESSymmetricCrypto.DefaultLengthsFor((TElBuiltInSymmetricCrypto.MetaClass)this, OID, ref KeyLen, ref BlockLen);
        }
        public override object @new(int AlgID, TSBBuiltInSymmetricCryptoMode Mode)
        {
            return new TElBuiltInAESSymmetricCrypto(AlgID, Mode);
        }

        public override object @new(byte[] AlgOID, TSBBuiltInSymmetricCryptoMode Mode)
        {
            return new TElBuiltInAESSymmetricCrypto(AlgOID, Mode);
        }
        public override object @new(TSBBuiltInSymmetricCryptoMode Mode)
        {
            return new TElBuiltInAESSymmetricCrypto(Mode);
        }

    }


    /// <summary>
    /// Recognises exactly the three IDs that the numeric constructor accepts.
    /// </summary>
    protected internal static bool AlgorithmSupportedFor(TElBuiltInSymmetricCrypto.MetaClass Meta, int AlgID)
    {
        return AlgID == 28677 || AlgID == 28678 || AlgID == 28679;
    }

    /// <summary>
    /// MacAlgID is ignored, so the result depends on AlgID alone.
    /// </summary>
    protected internal static bool AlgorithmSupportedFor(TElBuiltInSymmetricCrypto.MetaClass Meta, int AlgID, int MacAlgID)
    {
        return AlgID == 28677 || AlgID == 28678 || AlgID == 28679;
    }

    /// <summary>
    /// Uses the same OID set as the OID constructor but ignores mode. A supported OID can therefore
    /// still throw 88076 at construction when paired with a non-CBC mode.
    /// </summary>
    protected internal static bool AlgorithmSupportedFor(TElBuiltInSymmetricCrypto.MetaClass Meta, byte[] AlgOID)
    {
        return SBUtils.__Global.CompareContent(AlgOID, SBConstants.__Global.SB_OID_AES128_CBC) || SBUtils.__Global.CompareContent(AlgOID, SBConstants.__Global.SB_OID_AES192_CBC) || SBUtils.__Global.CompareContent(AlgOID, SBConstants.__Global.SB_OID_AES256_CBC);
    }

    /// <summary>
    /// Mirrors the constructor's ID-to-size mapping, and the default branch reports 0 for both
    /// lengths.
    /// </summary>
    protected internal static void DefaultLengthsFor(TElBuiltInSymmetricCrypto.MetaClass Meta, int AlgID, ref int KeyLen, ref int BlockLen)
    {
        switch (AlgID)
        {
            case 28677:
                KeyLen = 16;
                BlockLen = 16;
                break;
            case 28678:
                KeyLen = 24;
                BlockLen = 16;
                break;
            case 28679:
                KeyLen = 32;
                BlockLen = 16;
                break;
            default:
                KeyLen = 0;
                BlockLen = 0;
                break;
        }
    }

    /// <summary>
    /// OID form of the same table. For example, SB_OID_AES192_CBC yields KeyLen 24 and BlockLen 16,
    /// and any other OID yields 0 and 0.
    /// </summary>
    protected internal static void DefaultLengthsFor(TElBuiltInSymmetricCrypto.MetaClass Meta, byte[] OID, ref int KeyLen, ref int BlockLen)
    {
        if (SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_AES128_CBC))
        {
            KeyLen = 16;
            BlockLen = 16;
        }
        else if (SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_AES192_CBC))
        {
            KeyLen = 24;
            BlockLen = 16;
        }
        else if (SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_AES256_CBC))
        {
            KeyLen = 32;
            BlockLen = 16;
        }
        else
        {
            KeyLen = 0;
            BlockLen = 0;
        }
    }

}
}
