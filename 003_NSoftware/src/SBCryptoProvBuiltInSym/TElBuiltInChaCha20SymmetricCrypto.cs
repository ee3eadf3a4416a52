/*
 * Adapts plain ChaCha20, with no authentication tag, to the built-in symmetric crypto framework as
 * a stream cipher with a 32-byte key and a 64-byte block size. Each call runs ChaCha20Encrypt or
 * ChaCha20Decrypt with the key, FNonce and the starting counter in FCounter. When both offsets are
 * zero it works on the caller's arrays; otherwise it goes through scratch copies. A nested
 * MetaClass singleton answers algorithm and length queries and builds instances, and the outer
 * static helpers route through it to hsc, hsd and hse.
 */
namespace SBCryptoProvBuiltInSym
{
    using System;

    using SBChaCha20;

    using SBConstants;

    using SBCryptoProv;

    using SBPoly1305;

    using SBUtils;

    using static SBChaCha20.__Global;
    using static SBConstants.__Global;
    using static SBUtils.__Global;

    public class TElBuiltInChaCha20SymmetricCrypto : TElBuiltInSymmetricCrypto
    {
        /// <summary>
        /// The starting block counter passed to every ChaCha20 call. The constructors set it to 0,
        /// and only the Counter setter changes it afterwards. Calls with the same key, nonce and
        /// counter therefore use the same keystream.
        /// </summary>
        protected internal uint FCounter;

        /// <summary>
        /// Only 32-byte keys pass. A null value counts as length 0 and is rejected with error 88070
        /// before the base class stores anything.
        /// </summary>
        protected internal override void SetKeyMaterial(TElCustomCryptoKey Material)
        {
            if ((Material.Value == null ? 0 : Material.Value.Length) != 32)
            {
                throw new EElSymmetricCryptoError(88070, "Invalid key material");
            }
            base.SetKeyMaterial(Material);
        }

        /// <summary>
        /// Encrypts Size bytes from Buffer at Index into OutBuffer at OutIndex, starting the
        /// keystream at FCounter.
        /// </summary>
        protected internal override void EncryptStreamBlock(byte[] Buffer, int Index, ref byte[] OutBuffer, int OutIndex,
            int Size)
        {
            byte[] buf = null, outb = null;
            try
            {
                // Example with Index 0, OutIndex 0 and Size 10: Buffer goes straight to
                // ChaCha20Encrypt, and OutBuffer is replaced by the returned array instead of
                // being filled in place, so the caller holds a new array reference. With any
                // non-zero offset, the range is copied through scratch arrays instead.
                if ((Index != 0) || (OutIndex != 0))
                {
                    SetLength(ref buf, Size);
                    SetLength(ref outb, Size);
                    SBMove(Buffer, Index, buf, 0, Size);
                    outb = ChaCha20Encrypt(FKeyMaterial.Value, FNonce, FCounter, buf, Size);
                    SBMove(outb, 0, OutBuffer, OutIndex, Size);
                }
                else
                {
                    OutBuffer = ChaCha20Encrypt(FKeyMaterial.Value, FNonce, FCounter, Buffer, Size);
                }
            }
            finally
            {
                // In the zero-offset branch both scratch arrays are still null when they are
                // released.
                ReleaseArrays(ref buf, ref outb);
            }
        }

        /// <summary>
        /// Mirrors EncryptStreamBlock using ChaCha20Decrypt, including the zero-offset shortcut
        /// that replaces the OutBuffer reference.
        /// </summary>
        protected internal override void DecryptStreamBlock(byte[] Buffer, int Index, ref byte[] OutBuffer, int OutIndex,
            int Size)
        {
            byte[] buf = null, outb = null;
            try
            {
                if ((Index != 0) || (OutIndex != 0))
                {
                    SetLength(ref buf, Size);
                    SetLength(ref outb, Size);
                    SBMove(Buffer, Index, buf, 0, Size);
                    outb = ChaCha20Decrypt(FKeyMaterial.Value, FNonce, FCounter, buf, Size);
                    SBMove(outb, 0, OutBuffer, OutIndex, Size);
                }
                else
                {
                    OutBuffer = ChaCha20Decrypt(FKeyMaterial.Value, FNonce, FCounter, Buffer, Size);
                }
            }
            finally
            {
                ReleaseArrays(ref buf, ref outb);
            }
        }

        /// <summary>
        /// No key schedule is prepared; each call passes FKeyMaterial.Value directly to the cipher
        /// routine.
        /// </summary>
        protected internal override void ExpandKeyForEncryption()
        {
        }

        protected internal override void ExpandKeyForDecryption()
        {
        }

        /// <summary>
        /// Forwards to hsc through the MetaClass singleton.
        /// </summary>
        protected internal static bool StreamCipher()
        {
            return hsc((MetaClass)MetaClass.Instance);
        }

        protected internal override bool GetIsStreamCipher()
        {
            bool result = true;
            return result;
        }

        protected internal static bool IsAlgorithmSupported(int AlgID)
        {
            return hsd((TElBuiltInSymmetricCrypto.MetaClass)MetaClass.Instance, AlgID);
        }

        protected internal static bool IsAlgorithmSupported(int AlgID, int MacAlgID)
        {
            return hsd((TElBuiltInSymmetricCrypto.MetaClass)MetaClass.Instance, AlgID, MacAlgID);
        }

        protected internal static bool IsAlgorithmSupported(byte[] AlgOID)
        {
            return hsd((TElBuiltInSymmetricCrypto.MetaClass)MetaClass.Instance, AlgOID);
        }

        protected internal static void GetDefaultKeyAndBlockLengths(int AlgID, ref int KeyLen, ref int BlockLen)
        {
            hse((TElBuiltInSymmetricCrypto.MetaClass)MetaClass.Instance, AlgID, ref KeyLen, ref BlockLen);
        }

        protected internal static void GetDefaultKeyAndBlockLengths(byte[] OID, ref int KeyLen, ref int BlockLen)
        {
            hse((TElBuiltInSymmetricCrypto.MetaClass)MetaClass.Instance, OID, ref KeyLen, ref BlockLen);
        }

        /// <summary>
        /// AlgID is not used. All three constructors set a 32-byte key size, a 64-byte block size
        /// and a zero counter.
        /// </summary>
        public TElBuiltInChaCha20SymmetricCrypto(int AlgID,
            TSBBuiltInSymmetricCryptoMode Mode = TSBBuiltInSymmetricCryptoMode.cmDefault) : base(Mode)
        {
            FMode = Mode;
            FKeySize = 32;
            FBlockSize = 64;
            FCounter = 0;
        }


        public TElBuiltInChaCha20SymmetricCrypto(byte[] AlgOID,
            TSBBuiltInSymmetricCryptoMode Mode = TSBBuiltInSymmetricCryptoMode.cmDefault) : base(Mode)
        {
            FMode = Mode;
            FKeySize = 32;
            FBlockSize = 64;
            FCounter = 0;
        }


        public TElBuiltInChaCha20SymmetricCrypto(
            TSBBuiltInSymmetricCryptoMode Mode = TSBBuiltInSymmetricCryptoMode.cmDefault) : base(Mode)
        {
            FMode = Mode;
            FKeySize = 32;
            FBlockSize = 64;
            FCounter = 0;
        }


        /// <summary>
        /// Setting this before a call starts the keystream at a later block. The stream methods
        /// read the value but never advance it.
        /// </summary>
        public uint Counter
        {
            get
            {
                return FCounter;
            }

            set
            {
                FCounter = value;
            }
        }

        public override TElBuiltInSymmetricCrypto.MetaClass GetMetaClass()
        {
            return TElBuiltInChaCha20SymmetricCrypto.MetaClass.Instance;
        }

        protected internal static bool hsc(TElBuiltInSymmetricCrypto.MetaClass _Self)
        {
            bool result = true;
            return result;
        }

        /// <summary>
        /// Matches only algorithm id 28708.
        /// </summary>
        protected internal static bool hsd(TElBuiltInSymmetricCrypto.MetaClass _Self, int AlgID)
        {
            bool result = AlgID == 28708;
            return result;
        }

        /// <summary>
        /// Accepts AlgID 28708 with any MAC id except 29462, which the AEAD class claims. Example:
        /// the pair (28708, 29462) gives false here and true there.
        /// </summary>
        protected internal static bool hsd(TElBuiltInSymmetricCrypto.MetaClass _Self, int AlgID, int MacAlgID)
        {
            bool result = (AlgID == 28708) && (MacAlgID != 29462);
            return result;
        }

        /// <summary>
        /// Compares the whole OID content against the same constant the AEAD class uses.
        /// </summary>
        protected internal static bool hsd(TElBuiltInSymmetricCrypto.MetaClass _Self, byte[] AlgOID)
        {
            bool result = CompareContent(AlgOID, SB_OID_CHACHA20_MIVAZO);
            return result;
        }

        /// <summary>
        /// Gives a 32-byte key and a 64-byte block whatever AlgID or OID is passed.
        /// </summary>
        protected internal static void hse(TElBuiltInSymmetricCrypto.MetaClass _Self, int AlgID, ref int KeyLen,
            ref int BlockLen)
        {
            KeyLen = 32;
            BlockLen = 64;
        }

        protected internal static void hse(TElBuiltInSymmetricCrypto.MetaClass _Self, byte[] OID, ref int KeyLen,
            ref int BlockLen)
        {
            KeyLen = 32;
            BlockLen = 64;
        }

        public class MetaClass : TElBuiltInSymmetricCrypto.MetaClass
        {
            public new static readonly MetaClass Instance;
#pragma warning disable
            static MetaClass()
            {
                Instance = new MetaClass();
            }
#pragma warning restore
            protected MetaClass() : base()
            {
            }

            public override Type ActualType()
            {
                return typeof(TElBuiltInChaCha20SymmetricCrypto);
            }

            protected internal override bool StreamCipher()
            {
                return hsc(this);
            }

            protected internal override bool IsAlgorithmSupported(int AlgID)
            {
                return hsd((TElBuiltInSymmetricCrypto.MetaClass)this, AlgID);
            }

            protected internal override bool IsAlgorithmSupported(int AlgID, int MacAlgID)
            {
                return hsd((TElBuiltInSymmetricCrypto.MetaClass)this, AlgID, MacAlgID);
            }

            protected internal override bool IsAlgorithmSupported(byte[] AlgOID)
            {
                return hsd((TElBuiltInSymmetricCrypto.MetaClass)this, AlgOID);
            }

            protected internal override void GetDefaultKeyAndBlockLengths(int AlgID, ref int KeyLen, ref int BlockLen)
            {
                hse((TElBuiltInSymmetricCrypto.MetaClass)this, AlgID, ref KeyLen, ref BlockLen);
            }

            protected internal override void GetDefaultKeyAndBlockLengths(byte[] OID, ref int KeyLen, ref int BlockLen)
            {
                hse((TElBuiltInSymmetricCrypto.MetaClass)this, OID, ref KeyLen, ref BlockLen);
            }

            /// <summary>
            /// AlgID is passed on, but the constructor ignores it.
            /// </summary>
            public override object @new(int AlgID, TSBBuiltInSymmetricCryptoMode Mode)
            {
                return new TElBuiltInChaCha20SymmetricCrypto(AlgID, Mode);
            }

            public override object @new(byte[] AlgOID, TSBBuiltInSymmetricCryptoMode Mode)
            {
                return new TElBuiltInChaCha20SymmetricCrypto(AlgOID, Mode);
            }

            public override object @new(TSBBuiltInSymmetricCryptoMode Mode)
            {
                return new TElBuiltInChaCha20SymmetricCrypto(Mode);
            }
        }
    }
}
