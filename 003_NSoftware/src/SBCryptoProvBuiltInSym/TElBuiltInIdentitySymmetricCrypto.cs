/*
 * Provides a pass-through cipher that copies input to output unchanged. It reports itself as a
 * stream cipher with block size 1 and key size 0. Key material is stored without checks and the
 * expand methods do nothing, so no key schedule exists. The constructors ignore their algorithm
 * argument, while the support queries accept only ID 28682 or the identity OID. The nested
 * MetaClass singleton forwards those queries and the stream-cipher flag to the static helpers and
 * creates instances.
 */
using System;
using SBCryptoProv;

namespace SBCryptoProvBuiltInSym
{
public class TElBuiltInIdentitySymmetricCrypto : TElBuiltInSymmetricCrypto
{
    /// <summary>
    /// Stores the material as given without calling the base method. Any IV or key length is
    /// accepted, including a null Value.
    /// </summary>
    protected internal override void SetKeyMaterial(SBCryptoProv.TElCustomCryptoKey Material)
    {
        FKeyMaterial = Material;
    }
				
    /// <summary>
    /// Copies Size bytes from Buffer at Index into OutBuffer at OutIndex. Although OutBuffer is
    /// passed by ref, this method does not reassign it.
    /// </summary>
    protected internal override void EncryptStreamBlock(byte[] Buffer, int Index, ref byte[] OutBuffer, int OutIndex, int Size)
    {
        SBUtils.__Global.SBMove(Buffer, Index, OutBuffer, OutIndex, Size);
    }

    /// <summary>
    /// Uses the same copy as encryption, so encrypting and then decrypting returns the original
    /// bytes.
    /// </summary>
    protected internal override void DecryptStreamBlock(byte[] Buffer, int Index, ref byte[] OutBuffer, int OutIndex, int Size)
    {
        SBUtils.__Global.SBMove(Buffer, Index, OutBuffer, OutIndex, Size);
    }

    /// <summary>
    /// There is nothing to expand because no key schedule is kept.
    /// </summary>
    protected internal override void ExpandKeyForEncryption()
    {
    }

    protected internal override void ExpandKeyForDecryption()
    {
    }

    /// <summary>
    /// The static query and GetIsStreamCipher both return true, so the class-level and
    /// instance-level answers agree.
    /// </summary>
    protected internal static bool StreamCipher()
    {
        return StreamCipherFor(TElBuiltInIdentitySymmetricCrypto.MetaClass.Instance);
    }
    /// <summary>
    /// Returns true whatever the key or mode.
    /// </summary>
    protected internal override bool GetIsStreamCipher()
    {
        bool result = true;
        return result;
    }

    protected internal static bool IsAlgorithmSupported(int AlgID)
    {
        return AlgorithmSupportedFor((TElBuiltInSymmetricCrypto.MetaClass)TElBuiltInIdentitySymmetricCrypto.MetaClass.Instance, AlgID);
    }
    protected internal static bool IsAlgorithmSupported(int AlgID, int MacAlgID)
    {
        return AlgorithmSupportedFor((TElBuiltInSymmetricCrypto.MetaClass)TElBuiltInIdentitySymmetricCrypto.MetaClass.Instance, AlgID, MacAlgID);
    }
    protected internal static bool IsAlgorithmSupported(byte[] AlgOID)
    {
        return AlgorithmSupportedFor((TElBuiltInSymmetricCrypto.MetaClass)TElBuiltInIdentitySymmetricCrypto.MetaClass.Instance, AlgOID);
    }
    protected internal static void GetDefaultKeyAndBlockLengths(int AlgID, ref int KeyLen, ref int BlockLen)
    {
        DefaultLengthsFor((TElBuiltInSymmetricCrypto.MetaClass)TElBuiltInIdentitySymmetricCrypto.MetaClass.Instance, AlgID, ref KeyLen, ref BlockLen);
    }
    protected internal static void GetDefaultKeyAndBlockLengths(byte[] OID, ref int KeyLen, ref int BlockLen)
    {
        DefaultLengthsFor((TElBuiltInSymmetricCrypto.MetaClass)TElBuiltInIdentitySymmetricCrypto.MetaClass.Instance, OID, ref KeyLen, ref BlockLen);
    }
    /// <summary>
    /// AlgID is not checked, so an ID that AlgorithmSupportedFor rejects still builds an instance.
    /// </summary>
    public TElBuiltInIdentitySymmetricCrypto(int AlgID, TSBBuiltInSymmetricCryptoMode Mode = TSBBuiltInSymmetricCryptoMode.cmDefault) : base(Mode)
    {
        FKeySize = 0;
        FBlockSize = 1;
    }
    /// <summary>
    /// The OID is ignored as well, and FOID is not assigned.
    /// </summary>
    public TElBuiltInIdentitySymmetricCrypto(byte[] AlgOID, TSBBuiltInSymmetricCryptoMode Mode = TSBBuiltInSymmetricCryptoMode.cmDefault) : base(Mode)
    {
        FKeySize = 0;
        FBlockSize = 1;
    }
    public TElBuiltInIdentitySymmetricCrypto(TSBBuiltInSymmetricCryptoMode Mode = TSBBuiltInSymmetricCryptoMode.cmDefault) : base(Mode)
    {
        FKeySize = 0;
        FBlockSize = 1;
    }
    public override TElBuiltInSymmetricCrypto.MetaClass GetMetaClass()
    {
        return TElBuiltInIdentitySymmetricCrypto.MetaClass.Instance;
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
            return typeof(TElBuiltInIdentitySymmetricCrypto);
        }

        /// <summary>
        /// Unlike the AES and Blowfish descriptors, this one overrides StreamCipher and reports
        /// true.
        /// </summary>
        protected internal override bool StreamCipher()
        {
            return TElBuiltInIdentitySymmetricCrypto.StreamCipherFor(this);
        }

        protected internal override bool IsAlgorithmSupported(int AlgID)
        {
            return TElBuiltInIdentitySymmetricCrypto.AlgorithmSupportedFor((TElBuiltInSymmetricCrypto.MetaClass)this, AlgID);
        }

        protected internal override bool IsAlgorithmSupported(int AlgID, int MacAlgID)
        {
            return TElBuiltInIdentitySymmetricCrypto.AlgorithmSupportedFor((TElBuiltInSymmetricCrypto.MetaClass)this, AlgID, MacAlgID);
        }

        protected internal override bool IsAlgorithmSupported(byte[] AlgOID)
        {
            return TElBuiltInIdentitySymmetricCrypto.AlgorithmSupportedFor((TElBuiltInSymmetricCrypto.MetaClass)this, AlgOID);
        }

        protected internal override void GetDefaultKeyAndBlockLengths(int AlgID, ref int KeyLen, ref int BlockLen)
        {
            TElBuiltInIdentitySymmetricCrypto.DefaultLengthsFor((TElBuiltInSymmetricCrypto.MetaClass)this, AlgID, ref KeyLen, ref BlockLen);
        }
        protected internal override void GetDefaultKeyAndBlockLengths(byte[] OID, ref int KeyLen, ref int BlockLen)
        {
            TElBuiltInIdentitySymmetricCrypto.DefaultLengthsFor((TElBuiltInSymmetricCrypto.MetaClass)this, OID, ref KeyLen, ref BlockLen);
        }
        public override object @new(int AlgID, TSBBuiltInSymmetricCryptoMode Mode)
        {
            return new TElBuiltInIdentitySymmetricCrypto(AlgID, Mode);
        }

        public override object @new(byte[] AlgOID, TSBBuiltInSymmetricCryptoMode Mode)
        {
            return new TElBuiltInIdentitySymmetricCrypto(AlgOID, Mode);
        }
        public override object @new(TSBBuiltInSymmetricCryptoMode Mode)
        {
            return new TElBuiltInIdentitySymmetricCrypto(Mode);
        }

    }


    /// <summary>
    /// Meta is not read, and the result is always true.
    /// </summary>
    protected internal static bool StreamCipherFor(TElBuiltInSymmetricCrypto.MetaClass Meta)
    {
        bool result = true;
        return result;
    }

    /// <summary>
    /// Only 28682 is reported as supported, even though every constructor accepts any ID.
    /// </summary>
    protected internal static bool AlgorithmSupportedFor(TElBuiltInSymmetricCrypto.MetaClass Meta, int AlgID)
    {
        bool result = AlgID == 28682;
        return result;
    }

    protected internal static bool AlgorithmSupportedFor(TElBuiltInSymmetricCrypto.MetaClass Meta, int AlgID, int MacAlgID)
    {
        bool result = AlgID == 28682;
        return result;
    }

    /// <summary>
    /// The OID is compared by content against SB_OID_IDENTITY.
    /// </summary>
    protected internal static bool AlgorithmSupportedFor(TElBuiltInSymmetricCrypto.MetaClass Meta, byte[] AlgOID)
    {
        bool result = SBUtils.__Global.CompareContent(AlgOID, SBConstants.__Global.SB_OID_IDENTITY);
        return result;
    }

    /// <summary>
    /// Reports 0 for both lengths for every ID, while instances set FBlockSize to 1.
    /// </summary>
    protected internal static void DefaultLengthsFor(TElBuiltInSymmetricCrypto.MetaClass Meta, int AlgID, ref int KeyLen, ref int BlockLen)
    {
        KeyLen = 0;
        BlockLen = 0;
    }

    /// <summary>
    /// Gives the same answer for any OID, including null, since OID is never read.
    /// </summary>
    protected internal static void DefaultLengthsFor(TElBuiltInSymmetricCrypto.MetaClass Meta, byte[] OID, ref int KeyLen, ref int BlockLen)
    {
        KeyLen = 0;
        BlockLen = 0;
    }

}
}
