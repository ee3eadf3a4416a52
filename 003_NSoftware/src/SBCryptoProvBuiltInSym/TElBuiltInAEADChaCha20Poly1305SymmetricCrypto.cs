/*
 * Adapts the ChaCha20-Poly1305 AEAD routines to the built-in symmetric crypto framework as a
 * stream cipher with a 32-byte key and a 16-byte tag. Each encrypt or decrypt call copies the
 * input range into a scratch array and runs AEADEncrypt or AEADDecrypt with the key, FNonce, the
 * AAD and the Poly1305 mode. It then copies the result into the output range. The AAD, tag and
 * Poly1305 mode are per-instance state, and each must be set before the call that reads it. A
 * nested MetaClass singleton answers algorithm queries and builds instances, and the outer static
 * helpers route through it to hsf, hsg and hsh.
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

    public class TElBuiltInAEADChaCha20Poly1305SymmetricCrypto : TElBuiltInSymmetricCrypto
    {
        /// <summary>
        /// Additional authenticated data given to every encrypt and decrypt call; it starts as an
        /// empty array and SetAAD replaces it with a copy.
        /// </summary>
        protected internal byte[] FAAD;

        /// <summary>
        /// Holds 16 bytes from construction on; AEADEncrypt receives it by reference, and
        /// AEADDecrypt reads it as the expected tag.
        /// </summary>
        protected internal byte[] FTag;

        /// <summary>
        /// Passed unchanged to the AEAD routines; it starts as pmDefault.
        /// </summary>
        protected internal TSBPoly1305Mode FPoly1305Mode;

        /// <summary>
        /// Returns the stored array itself, not a copy, so edits to the returned array reach later
        /// calls; the setter, by contrast, stores a copy.
        /// </summary>
        protected internal byte[] GetAAD()
        {
            return FAAD;
        }

        protected internal void SetAAD(byte[] Value)
        {
            FAAD = CloneArray(Value);
        }

        /// <summary>
        /// Builds a fresh 16-byte copy, so callers cannot change FTag through the returned array.
        /// </summary>
        protected internal byte[] GetTag()
        {
            byte[] result = null;
            SetLength(ref result, 16);
            for (int stop = 15, i = 0; i <= stop; i++)
            {
                result[i] = FTag[i];
            }
            return result;
        }

        /// <summary>
        /// Copies the first 16 bytes of Value into the existing FTag, so Value must hold at least
        /// 16 bytes and any extra bytes are ignored. Set this before decrypting, because
        /// DecryptStreamBlock checks against FTag.
        /// </summary>
        protected internal void SetTag(byte[] Value)
        {
            for (int stop = 15, i = 0; i <= stop; i++)
            {
                FTag[i] = Value[i];
            }
        }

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
        /// Handles Size bytes from Buffer at Index as one AEAD call. The routine sees only this
        /// chunk, so Tag afterwards covers only these bytes.
        /// </summary>
        protected internal override void EncryptStreamBlock(byte[] Buffer, int Index, ref byte[] OutBuffer, int OutIndex,
            int Size)
        {
            byte[] buf = null, outb = null;
            try
            {
                // The range is copied to a zero-based scratch array because AEADEncrypt takes the
                // data from offset 0 together with a length.
                SetLength(ref buf, Size);
                SetLength(ref outb, Size);
                SBMove(Buffer, Index, buf, 0, Size);
                // outb is replaced by the returned array; FTag goes by reference, so Tag later
                // returns whatever tag this call leaves there.
                outb = AEADEncrypt(FKeyMaterial.Value, FNonce, buf, Size, FAAD, FPoly1305Mode, ref FTag);
                SBMove(outb, 0, OutBuffer, OutIndex, Size);
            }
            finally
            {
                // The scratch arrays are released even when the AEAD call throws.
                ReleaseArrays(ref buf, ref outb);
            }
        }

        protected internal override void DecryptStreamBlock(byte[] Buffer, int Index, ref byte[] OutBuffer, int OutIndex,
            int Size)
        {
            byte[] buf = null, outb = null;
            try
            {
                SetLength(ref buf, Size);
                SetLength(ref outb, Size);
                SBMove(Buffer, Index, buf, 0, Size);
                // Plaintext is copied out only when AEADDecrypt returns true. On false, OutBuffer
                // is left untouched and error 88074 is raised.
                if (AEADDecrypt(FKeyMaterial.Value, FNonce, buf, Size, FAAD, FTag, FPoly1305Mode, ref outb))
                {
                    SBMove(outb, 0, OutBuffer, OutIndex, Size);
                }
                else
                {
                    throw new EElSymmetricCryptoError(88074, "Decryption failed");
                }
            }
            finally
            {
                ReleaseArrays(ref buf, ref outb);
            }
        }

        /// <summary>
        /// No key schedule is prepared; each stream call passes FKeyMaterial.Value straight to the
        /// AEAD routine.
        /// </summary>
        protected internal override void ExpandKeyForEncryption()
        {
        }

        protected internal override void ExpandKeyForDecryption()
        {
        }

        /// <summary>
        /// Forwards to hsf through the MetaClass singleton, so the static and metaclass answers
        /// always match.
        /// </summary>
        protected internal static bool StreamCipher()
        {
            return hsf((MetaClass)MetaClass.Instance);
        }

        protected internal override bool GetIsStreamCipher()
        {
            bool result = true;
            return result;
        }

        protected internal static bool IsAlgorithmSupported(int AlgID)
        {
            return hsg((TElBuiltInSymmetricCrypto.MetaClass)MetaClass.Instance, AlgID);
        }

        protected internal static bool IsAlgorithmSupported(int AlgID, int MacAlgID)
        {
            return hsg((TElBuiltInSymmetricCrypto.MetaClass)MetaClass.Instance, AlgID, MacAlgID);
        }

        protected internal static bool IsAlgorithmSupported(byte[] AlgOID)
        {
            return hsg((TElBuiltInSymmetricCrypto.MetaClass)MetaClass.Instance, AlgOID);
        }

        protected internal static void GetDefaultKeyAndBlockLengths(int AlgID, ref int KeyLen, ref int BlockLen)
        {
            hsh((TElBuiltInSymmetricCrypto.MetaClass)MetaClass.Instance, AlgID, ref KeyLen, ref BlockLen);
        }

        protected internal static void GetDefaultKeyAndBlockLengths(byte[] OID, ref int KeyLen, ref int BlockLen)
        {
            hsh((TElBuiltInSymmetricCrypto.MetaClass)MetaClass.Instance, OID, ref KeyLen, ref BlockLen);
        }

        /// <summary>
        /// AlgID is not used. All three constructors set the same state: a 32-byte key size, a
        /// 16-byte block size, an empty AAD, a 16-byte tag buffer and the default Poly1305 mode.
        /// </summary>
        public TElBuiltInAEADChaCha20Poly1305SymmetricCrypto(int AlgID,
            TSBBuiltInSymmetricCryptoMode Mode = TSBBuiltInSymmetricCryptoMode.cmDefault) : base(Mode)
        {
            FMode = Mode;
            FKeySize = 32;
            FBlockSize = 16;
            FAAD = EmptyArray();
            SetLength(ref FTag, 16);
            FPoly1305Mode = TSBPoly1305Mode.pmDefault;
        }


        public TElBuiltInAEADChaCha20Poly1305SymmetricCrypto(byte[] AlgOID,
            TSBBuiltInSymmetricCryptoMode Mode = TSBBuiltInSymmetricCryptoMode.cmDefault) : base(Mode)
        {
            FMode = Mode;
            FKeySize = 32;
            FBlockSize = 16;
            FAAD = EmptyArray();
            SetLength(ref FTag, 16);
            FPoly1305Mode = TSBPoly1305Mode.pmDefault;
        }


        public TElBuiltInAEADChaCha20Poly1305SymmetricCrypto(
            TSBBuiltInSymmetricCryptoMode Mode = TSBBuiltInSymmetricCryptoMode.cmDefault) : base(Mode)
        {
            FMode = Mode;
            FKeySize = 32;
            FBlockSize = 16;
            FAAD = EmptyArray();
            SetLength(ref FTag, 16);
            FPoly1305Mode = TSBPoly1305Mode.pmDefault;
        }


        /// <summary>
        /// Releases the AAD array before the base teardown runs.
        /// </summary>
        public override void Destroy()
        {
            ReleaseArray(ref FAAD);
            base.Destroy();
        }

        public byte[] AAD
        {
            get
            {
                return GetAAD();
            }

            set
            {
                SetAAD(value);
            }
        }

        public byte[] Tag
        {
            get
            {
                return GetTag();
            }

            set
            {
                SetTag(value);
            }
        }

        public TSBPoly1305Mode Poly1305Mode
        {
            get
            {
                return FPoly1305Mode;
            }

            set
            {
                FPoly1305Mode = value;
            }
        }

        public override TElBuiltInSymmetricCrypto.MetaClass GetMetaClass()
        {
            return TElBuiltInAEADChaCha20Poly1305SymmetricCrypto.MetaClass.Instance;
        }

        protected internal static bool hsf(TElBuiltInSymmetricCrypto.MetaClass _Self)
        {
            bool result = true;
            return result;
        }

        /// <summary>
        /// Matches only algorithm id 28708.
        /// </summary>
        protected internal static bool hsg(TElBuiltInSymmetricCrypto.MetaClass _Self, int AlgID)
        {
            bool result = AlgID == 28708;
            return result;
        }

        /// <summary>
        /// Requires both AlgID 28708 and MAC id 29462. The plain ChaCha20 class accepts the same
        /// AlgID only with any other MAC id, so the two classes split that pair between them.
        /// </summary>
        protected internal static bool hsg(TElBuiltInSymmetricCrypto.MetaClass _Self, int AlgID, int MacAlgID)
        {
            bool result = (AlgID == 28708) && (MacAlgID == 29462);
            return result;
        }

        /// <summary>
        /// Compares the whole OID content. The plain ChaCha20 class compares against the same OID,
        /// so lookup by OID alone does not tell the two apart.
        /// </summary>
        protected internal static bool hsg(TElBuiltInSymmetricCrypto.MetaClass _Self, byte[] AlgOID)
        {
            bool result = CompareContent(AlgOID, SB_OID_CHACHA20_MIVAZO);
            return result;
        }

        /// <summary>
        /// Gives a 32-byte key and a 16-byte block whatever AlgID or OID is passed.
        /// </summary>
        protected internal static void hsh(TElBuiltInSymmetricCrypto.MetaClass _Self, int AlgID, ref int KeyLen,
            ref int BlockLen)
        {
            KeyLen = 32;
            BlockLen = 16;
        }

        protected internal static void hsh(TElBuiltInSymmetricCrypto.MetaClass _Self, byte[] OID, ref int KeyLen,
            ref int BlockLen)
        {
            KeyLen = 32;
            BlockLen = 16;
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
                return typeof(TElBuiltInAEADChaCha20Poly1305SymmetricCrypto);
            }

            protected internal override bool StreamCipher()
            {
                return hsf(this);
            }

            protected internal override bool IsAlgorithmSupported(int AlgID)
            {
                return hsg((TElBuiltInSymmetricCrypto.MetaClass)this, AlgID);
            }

            protected internal override bool IsAlgorithmSupported(int AlgID, int MacAlgID)
            {
                return hsg((TElBuiltInSymmetricCrypto.MetaClass)this, AlgID, MacAlgID);
            }

            protected internal override bool IsAlgorithmSupported(byte[] AlgOID)
            {
                return hsg((TElBuiltInSymmetricCrypto.MetaClass)this, AlgOID);
            }

            protected internal override void GetDefaultKeyAndBlockLengths(int AlgID, ref int KeyLen, ref int BlockLen)
            {
                hsh((TElBuiltInSymmetricCrypto.MetaClass)this, AlgID, ref KeyLen, ref BlockLen);
            }

            protected internal override void GetDefaultKeyAndBlockLengths(byte[] OID, ref int KeyLen, ref int BlockLen)
            {
                hsh((TElBuiltInSymmetricCrypto.MetaClass)this, OID, ref KeyLen, ref BlockLen);
            }

            /// <summary>
            /// AlgID is passed on, but the constructor ignores it.
            /// </summary>
            public override object @new(int AlgID, TSBBuiltInSymmetricCryptoMode Mode)
            {
                return new TElBuiltInAEADChaCha20Poly1305SymmetricCrypto(AlgID, Mode);
            }

            public override object @new(byte[] AlgOID, TSBBuiltInSymmetricCryptoMode Mode)
            {
                return new TElBuiltInAEADChaCha20Poly1305SymmetricCrypto(AlgOID, Mode);
            }

            public override object @new(TSBBuiltInSymmetricCryptoMode Mode)
            {
                return new TElBuiltInAEADChaCha20Poly1305SymmetricCrypto(Mode);
            }
        }
    }
}
