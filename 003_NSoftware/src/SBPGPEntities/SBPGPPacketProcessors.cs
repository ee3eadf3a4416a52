/*
 * Reads and writes the bodies of PGP key packets and compressed-data packets.
 * TElPGPPublicKeyEntity holds a version header and up to six key-material slots.
 * TElPGPSecretKeyEntity first lets the shared public-key code consume or write that portion, then
 * handles the S2K usage byte, the protection algorithm, an optional S2K specifier, an IV and the
 * remaining encrypted key bytes. Loading parses FBuffer in BodyLoaded, while saving builds
 * FInternalBuffer in BeforeSave, with the public fields written before any secret field is
 * appended. TElPGPCompressed handles only the one-byte algorithm header of a streaming packet and
 * forwards whatever body bytes arrived with it through DoWrite.
 */
using System;
using System.Runtime.CompilerServices;
using SBPGPConstants;
using SBPGPExceptions;
using SBPGPMessages;
using SBUtils;

namespace SBPGPEntities
{
    #region Entities implementations

    /// <summary>
    /// Represents a secret key entity.
    /// </summary>
    public class TElPGPSecretKeyEntity : TElPGPPublicKeyEntity
    {
        #region Internals
        /// <summary>
        /// S2K usage byte. The values 254 and 255 mean an explicit algorithm byte and an S2K
        /// specifier follow; BodyLoaded moves any other value into FSymmetricAlgorithm and resets
        /// this field to 0.
        /// </summary>
        protected internal byte FS2KUsage;
        /// <summary>
        /// Algorithm protecting the secret material. When loading, its block size from
        /// SKGetBlockSize also sets how many bytes are read as the IV.
        /// </summary>
        protected internal byte FSymmetricAlgorithm;
        /// <summary>
        /// S2K specifier, read and written only when FS2KUsage is 254 or 255. Both constructors
        /// create it, and Assign copies into this existing object rather than replacing it.
        /// </summary>
        protected internal TElPGPS2K FS2K;
        /// <summary>
        /// IV bytes that sit directly before the encrypted key in the packet body.
        /// </summary>
        protected internal byte[] FIV;
        /// <summary>
        /// Everything left in the body after the IV; its length is taken as the remainder rather
        /// than read from a field.
        /// </summary>
        protected internal byte[] FEncryptedKey;

        /// <summary>
        /// Accepts only the secret key and secret subkey packet types; the public key types are
        /// rejected even though this class derives from the public key entity.
        /// </summary>
        protected internal override bool IsValidType(byte PacketType)
        {
            bool result;
            switch (PacketType)
            {
                case PGPConsts.PGP_PKT_SECRET_KEY:
                case PGPConsts.PGP_PKT_SECRET_SUBKEY:
                    result = true;
                    break;
                default:
                    result = false;
                    break;
            }

            return result;
        }
        
        /// <summary>
        /// LoadPublicKeyFields advances pos and shrinks len past the public part, and every later
        /// read keeps the two in step. What follows is the usage byte, then an algorithm byte and
        /// S2K specifier only for usage 254/255, then the IV, then the encrypted key. Example:
        /// usage 254, 11 specifier bytes, a 16-byte block size and 60 bytes left after the public
        /// part give 60-1-1-11 = 47, then a 16-byte IV and a 31-byte key.
        /// </summary>
        protected internal override void BodyLoaded()
        {
            int len, len2;
            int pos;

            pos = 0;
            len = ((FBuffer == null) ? 0 : FBuffer.Length);
            LoadPublicKeyFields(ref pos, ref len);

            if (len < 1)
                throw new EElPGPInvalidPacketException("Invalid PGP packet");
            // At least one byte must remain for the usage byte, otherwise the packet is rejected.
            FS2KUsage = FBuffer[pos];
            pos++;
            len--;

            if ((FS2KUsage == 254)
                || (FS2KUsage == 255))
            {
                // has S2K spec
                if (len < 1)
                    throw new EElPGPInvalidPacketException("Invalid PGP packet");
                FSymmetricAlgorithm = FBuffer[pos];
                pos++;
                len--;
                // Load reports how many bytes the specifier used, so pos and len move past it
                // before the IV is read.
                len2 = FS2K.Load(FBuffer, pos);
                pos += len2;
                len -= len2;
            }
            else
            {
                // Here the single byte names the algorithm itself, so it is moved across and the
                // usage becomes 0; BeforeSave writes just this one byte back in that case.
                FSymmetricAlgorithm = FS2KUsage;
                FS2KUsage = 0;
            }

            // The IV length is the algorithm's block size; a body shorter than that throws, and a
            // size of 0 leaves FIV with length 0 and skips the copy.
            len2 = SBPGPUtils.Unit.SKGetBlockSize(FSymmetricAlgorithm);
            if (len < len2)
                throw new EElPGPInvalidPacketException("Invalid PGP packet");
            SBUtils.Unit.SetLength(ref FIV, len2);
            if (len2 > 0)
                SBUtils.Unit.SBMove(FBuffer, pos, FIV, 0, len2);
            pos += len2;
            len -= len2;

            // Whatever remains, possibly zero bytes, becomes the encrypted key.
            SBUtils.Unit.SetLength(ref FEncryptedKey, len);
            SBUtils.Unit.SBMove(FBuffer, pos, FEncryptedKey, 0, len);
        }

        /// <summary>
        /// SavePublicKeyFields must run first: it sizes FInternalBuffer to the public part, and pos
        /// then starts at that end so the secret fields are appended. len counts the IV, the key
        /// and one byte for usage or algorithm. Example: usage 254 with an 8-byte IV, a 100-byte
        /// key and an 11-byte specifier grows the buffer by 109 + 11 + 1 = 121 bytes, laid out as
        /// usage, algorithm, specifier, IV and key.
        /// </summary>
        protected internal override void BeforeSave()
        {
            int pos, len, len2;
            byte[] s2k = null;

            SavePublicKeyFields();
            
            pos = ((FInternalBuffer == null) ? 0 : FInternalBuffer.Length);
            SBUtils.Unit.SetLength(ref s2k, 0);

            #region Count total length
            len = ((FIV == null) ? 0 : FIV.Length) + ((FEncryptedKey == null) ? 0 : FEncryptedKey.Length) + 1;

            if ((FS2KUsage == 254)
                || (FS2KUsage == 255))
            {
                s2k = FS2K.Save();
                len2 = ((s2k == null) ? 0 : s2k.Length);
                // The extra 1 covers the second header byte, because this branch writes both the
                // usage and the algorithm.
                SBUtils.Unit.SetLength(ref FInternalBuffer, pos + len + len2 + 1);
                FInternalBuffer[pos + 0] = FS2KUsage;
                FInternalBuffer[pos + 1] = FSymmetricAlgorithm;
                pos += 2;
                SBUtils.Unit.SBMove(s2k, 0, FInternalBuffer, pos, len2);
                pos += len2;
                SBUtils.Unit.ReleaseArray(ref s2k);
            }
            else
            {
                // Without a specifier only FSymmetricAlgorithm is written, mirroring BodyLoaded,
                // which reads that single byte as the algorithm; a usage value other than 254 or
                // 255 is therefore not saved itself.
                SBUtils.Unit.SetLength(ref FInternalBuffer, pos + len);
                FInternalBuffer[pos] = FSymmetricAlgorithm;
                pos++;
            }
            // pos advances past the IV only when there is one, so an empty IV puts the key
            // straight after the header bytes.
            if ((FIV != null) && (FIV.Length > 0))
            {
                SBUtils.Unit.SBMove(
                    FIV,
                    0,
                    FInternalBuffer,
                    pos,
                    (FIV == null) ? 0 : FIV.Length);
                pos += (FIV == null) ? 0 : FIV.Length;
            }
            // The encrypted key fills the rest of the buffer, which was sized above to end exactly
            // here.
            SBUtils.Unit.SBMove(
                FEncryptedKey, 
                0, 
                FInternalBuffer, 
                pos, 
                (FEncryptedKey == null) ? 0 : FEncryptedKey.Length);

            #endregion
        }

        /// <summary>
        /// Stores CloneArray's result for the argument; the EncryptedKey setter routes through
        /// here, and SetIV below does the same for IV.
        /// </summary>
        protected internal void SetEncryptedKey(byte[] EncKey)
        {
            FEncryptedKey = SBUtils.Unit.CloneArray(EncKey);
        }

        protected internal void SetIV(byte[] IV)
        {
            FIV = SBUtils.Unit.CloneArray(IV);
        }
        #endregion

        /// <summary>
        /// The base constructor first sets the public key type; it is replaced with the secret key
        /// type, and the protection algorithm defaults to CAST5.
        /// </summary>
        public TElPGPSecretKeyEntity() : base()
        {
            FPacketType = PGPConsts.PGP_PKT_SECRET_KEY;
            FSymmetricAlgorithm = PGPConsts.PGP_SYMM_CAST5;
            FS2K = new TElPGPS2K();
        }

        /// <summary>
        /// Chooses the secret subkey or secret key type; unlike the parameterless constructor it
        /// leaves FSymmetricAlgorithm at the byte default of 0.
        /// </summary>
        public TElPGPSecretKeyEntity(bool Subkey)
            : base()
        {
            if (Subkey)
                FPacketType = PGPConsts.PGP_PKT_SECRET_SUBKEY;
            else
                FPacketType = PGPConsts.PGP_PKT_SECRET_KEY;
            FS2K = new TElPGPS2K();
        }

        public override void Destroy()
        {
            // FreeAndNil takes an object by reference, so FS2K goes through a local and is written
            // back after the call; the IV and key arrays are then released before the base class
            // cleans up.
            object o = FS2K; SBUtils.Unit.FreeAndNil(ref o); FS2K = (TElPGPS2K)o;
            SBUtils.Unit.ReleaseArray(ref FIV);
            SBUtils.Unit.ReleaseArray(ref FEncryptedKey);
            base.Destroy();
        }

        /// <summary>
        /// base.Assign runs before the cast check, so public fields and FBuffer are already copied,
        /// and a non-public source has already thrown, by the time a public key that is not a
        /// secret key is rejected here. The IV and key are resized to the source lengths (0 for
        /// null) and copied, and the S2K is copied into this entity's own FS2K object.
        /// </summary>
        public override void Assign(object Source)
        {
            base.Assign(Source);
            if (!(Source is TElPGPSecretKeyEntity))
            {
                throw new EElPGPInvalidTypeCastException("Invalid type cast");
            }

            SBUtils.Unit.SetLength(
                ref FIV,
                (((Source as TElPGPSecretKeyEntity).FIV == null) ? 0 : (Source as TElPGPSecretKeyEntity).FIV.Length));
            SBUtils.Unit.SBMove(
                (Source as TElPGPSecretKeyEntity).FIV,
                0,
                FIV,
                0,
                ((Source as TElPGPSecretKeyEntity).FIV == null) ? 0 : (Source as TElPGPSecretKeyEntity).FIV.Length);

            SBUtils.Unit.SetLength(
                ref FEncryptedKey,
                ((Source as TElPGPSecretKeyEntity).FEncryptedKey == null) ? 0 : (Source as TElPGPSecretKeyEntity).FEncryptedKey.Length);
            SBUtils.Unit.SBMove(
                (Source as TElPGPSecretKeyEntity).FEncryptedKey,
                0,
                FEncryptedKey,
                0,
                ((Source as TElPGPSecretKeyEntity).FEncryptedKey == null) ? 0 : (Source as TElPGPSecretKeyEntity).FEncryptedKey.Length);

            FS2KUsage = (Source as TElPGPSecretKeyEntity).FS2KUsage;
            FSymmetricAlgorithm = (Source as TElPGPSecretKeyEntity).FSymmetricAlgorithm;
            FS2K.Assign((Source as TElPGPSecretKeyEntity).FS2K);
        }

        public override void AssignTo(object Dest)
        {
            // Checks the destination type, then lets Dest.Assign do the copy, which repeats the
            // check on this entity.
            if (!(Dest is TElPGPSecretKeyEntity))
            {
                throw new EElPGPInvalidTypeCastException("Invalid type cast");
            }
            (Dest as TElPGPSecretKeyEntity).Assign(this);
        }

        /// <summary>
        /// Symmetric algorithm used to protect the secret key material.
        /// </summary>
        public byte SymmetricAlgorithm
        {
            // BeforeSave writes this byte as is; with a usage other than 254 or 255 it is the only
            // header byte saved.
            get
            {
                return FSymmetricAlgorithm;
            }
            set
            {
                FSymmetricAlgorithm = value;
            }
        }

        /// <summary>
        /// S2K specification (if used).
        /// </summary>
        public TElPGPS2K S2K
        {
            get
            {
                return FS2K;
            }
            // Stores the given object itself; Destroy later frees whatever object is held here,
            // and Assign copies into it.
            set
            {
                FS2K = value;
            }
        }

        /// <summary>
        /// S2K usage specifier specifies whether the secret key field contains encrypted or unencrypted key.
        /// </summary>
        public byte S2KUsage
        {
            // Only 254 and 255 make BeforeSave write the usage byte and the S2K specifier; any
            // other value results in a single algorithm byte.
            get
            {
                return FS2KUsage;
            }
            set
            {
                FS2KUsage = value;
            }
        }

        /// <summary>
        /// IV (if used).
        /// </summary>
        public byte[] IV
        {
            // The getter returns the stored array itself, so changing its elements changes what
            // BeforeSave writes; the setter goes through SetIV.
            get
            {
                return FIV;
            }
            set
            {
                SetIV(value);
            }
        }

        /// <summary>
        /// Encrypted key.
        /// </summary>
        public byte[] EncryptedKey
        {
            get
            {
                // Returns the stored array, not a copy; the setter goes through SetEncryptedKey.
                return FEncryptedKey;
            }
            set
            {
                SetEncryptedKey(value);
            }
        }
    }

    /// <summary>
    /// Represents a public key entity.
    /// </summary>
    public partial class TElPGPPublicKeyEntity : TElPGPEntity
    {
        /// <summary>
        /// Selects the layout in SavePublicKeyFields: 2 and 3 use an 8-byte header with expiry, 4
        /// uses a 6-byte header and per-algorithm fields, and any other value leaves
        /// FInternalBuffer untouched.
        /// </summary>
        protected internal int FVersion;
        /// <summary>
        /// Used for the saved time only while FOrigTimestamp is 0.
        /// </summary>
        protected internal DateTime FTimestamp;
        /// <summary>
        /// When non-zero, this value is written verbatim as four big-endian bytes instead of
        /// converting FTimestamp.
        /// </summary>
        protected internal uint FOrigTimestamp;
        /// <summary>
        /// Only the version 2 and 3 headers store it, in two bytes.
        /// </summary>
        protected internal int FExpires;
        protected internal byte FPublicKeyAlgorithm;
        /// <summary>
        /// Six slots whose meaning depends on the algorithm: RSA modulus 0 and exponent 1; DSA
        /// prime 0, group order 1, generator 2 and public value 3; ElGamal prime 0, generator 1 and
        /// public value 2; EC and EdDSA key 0. SavePublicKeyFields copies slot bytes verbatim with
        /// no length prepended.
        /// </summary>
        protected internal byte[][] FKeyMaterial = new byte[6][];
        /// <summary>
        /// Written with a one-byte length prefix only for algorithms 18 and 19; algorithm 22 writes
        /// a fixed OID instead.
        /// </summary>
        protected internal byte[] FCurveOID;
        /// <summary>
        /// Saved only for algorithm 18, as part of the four-byte block after the key.
        /// </summary>
        protected internal byte FKDFHashAlgorithm;
        protected internal byte FKEKSymmetricAlgorithm;

        /// <summary>
        /// Defaults are the public key type, a SHA-256 KDF hash, an AES-128 KEK and an empty curve
        /// OID; FVersion stays 0 until set, so SavePublicKeyFields writes nothing.
        /// </summary>
        public TElPGPPublicKeyEntity() : base()
        {
            FPacketType = PGPConsts.PGP_PKT_PUBLIC_KEY;
            FKDFHashAlgorithm = PGPConsts.PGP_HASH_SHA256;
            FKEKSymmetricAlgorithm = PGPConsts.PGP_SYMM_AES128;
            FCurveOID = SBUtils.Unit.EmptyArray();
        }

        /// <summary>
        /// Same defaults as the parameterless constructor; only the packet type depends on Subkey.
        /// </summary>
        public TElPGPPublicKeyEntity(bool Subkey) : base()
        {
            if (Subkey)
                FPacketType = PGPConsts.PGP_PKT_PUBLIC_SUBKEY;
            else
                FPacketType = PGPConsts.PGP_PKT_PUBLIC_KEY;
            FKDFHashAlgorithm = PGPConsts.PGP_HASH_SHA256;
            FKEKSymmetricAlgorithm = PGPConsts.PGP_SYMM_AES128;
            FCurveOID = SBUtils.Unit.EmptyArray();
        }

        public override void Destroy()
        {
            int i;
            // Releases every one of the six slots before the base class cleans up.
            for (i = 0; i <= FKeyMaterial.Length - 1; i++)
                SBUtils.Unit.ReleaseArray(ref FKeyMaterial[i]);
            base.Destroy();
        }

        /// <summary>
        /// Copies all six slots, the version, expiry, algorithm, both timestamps, the curve OID,
        /// the KDF and KEK settings and FBuffer. The cast check runs only after base.Assign has
        /// returned. KDF and KEK are read through the public properties, which return the same
        /// fields.
        /// </summary>
        public override void Assign(object Source)
        {
            base.Assign(Source);
            if (!(Source is TElPGPPublicKeyEntity))
            {
                throw new EElPGPInvalidTypeCastException("Invalid type cast");
            }

            for (int i = 0; i <= 5; i++)
                FKeyMaterial[i] = SBUtils.Unit.CloneArray((Source as TElPGPPublicKeyEntity).FKeyMaterial[i]);
            FVersion = (Source as TElPGPPublicKeyEntity).FVersion;
            FExpires = (Source as TElPGPPublicKeyEntity).FExpires;
            FPublicKeyAlgorithm = (Source as TElPGPPublicKeyEntity).FPublicKeyAlgorithm;
            FTimestamp = (Source as TElPGPPublicKeyEntity).FTimestamp;
            FOrigTimestamp = (Source as TElPGPPublicKeyEntity).FOrigTimestamp;
            FCurveOID = SBUtils.Unit.CloneArray((Source as TElPGPPublicKeyEntity).FCurveOID);
            FKDFHashAlgorithm = (Source as TElPGPPublicKeyEntity).KDFHashAlgorithm;
            FKEKSymmetricAlgorithm = (Source as TElPGPPublicKeyEntity).KEKSymmetricAlgorithm;
            FBuffer = SBUtils.Unit.CloneArray((Source as TElPGPPublicKeyEntity).FBuffer);
        }

        public override void AssignTo(object Dest)
        {
            if (!(Dest is TElPGPPublicKeyEntity))
            {
                throw new EElPGPInvalidTypeCastException("Invalid type cast");
            }
            (Dest as TElPGPPublicKeyEntity).Assign(this);
        }

        /// <summary>
        /// Assign copies the public-level fields first. The packet type is then mapped from secret
        /// key to public key and from secret subkey to public subkey; any other type throws, after
        /// Assign has already overwritten this entity's fields.
        /// </summary>
        public void AssignFromSecret(TElPGPSecretKeyEntity Source)
        {
            Assign(Source);
            if (Source.FPacketType == PGPConsts.PGP_PKT_SECRET_KEY)
                FPacketType = PGPConsts.PGP_PKT_PUBLIC_KEY;
            else if (Source.FPacketType == PGPConsts.PGP_PKT_SECRET_SUBKEY)
                FPacketType = PGPConsts.PGP_PKT_PUBLIC_SUBKEY;
            else
                throw new EElPGPInvalidPacketTypeException("Invalid PGP packet type");
        }

        #region Internals
        /// <summary>
        /// The private accessors map named key parts onto FKeyMaterial slots. Algorithms share
        /// indices, so RSAPublicModulus, DSAPublicPrime, ElGamalPrime, ECPublicKey and
        /// EDDSAPublicKey all read and write slot 0.
        /// </summary>
        private byte[] GetDSAPublicGroupGenerator()
        {
            return FKeyMaterial[2];
        }

        private byte[] GetDSAPublicGroupOrder()
        {
            return FKeyMaterial[1];
        }

        private byte[] GetDSAPublicKeyValue()
        {
            return FKeyMaterial[3];
        }

        private byte[] GetDSAPublicPrime()
        {
            return FKeyMaterial[0];
        }

        private byte[] GetElGamalGroupGenerator()
        {
            return FKeyMaterial[1];
        }

        private byte[] GetElGamalPrime()
        {
            return FKeyMaterial[0];
        }

        private byte[] GetElGamalPublicKeyValue()
        {
            return FKeyMaterial[2];
        }

        private byte[] GetRSAPublicExponent()
        {
            return FKeyMaterial[1];
        }

        private byte[] GetRSAPublicModulus()
        {
            return FKeyMaterial[0];
        }

        private byte[] GetECPublicKey()
        {
            return FKeyMaterial[0];
        }

        private byte[] GetEDDSAPublicKey()
        {
            return FKeyMaterial[0];
        }

        /// <summary>
        /// Each setter stores CloneArray's result in its slot, while the getters above return the
        /// stored array itself.
        /// </summary>
        private void SetDSAPublicGroupGenerator(byte[] Value)
        {
            FKeyMaterial[2] = SBUtils.Unit.CloneArray(Value);
        }

        private void SetDSAPublicGroupOrder(byte[] Value)
        {
            FKeyMaterial[1] = SBUtils.Unit.CloneArray(Value);
        }

        private void SetDSAPublicKeyValue(byte[] Value)
        {
            FKeyMaterial[3] = SBUtils.Unit.CloneArray(Value);
        }

        private void SetDSAPublicPrime(byte[] Value)
        {
            FKeyMaterial[0] = SBUtils.Unit.CloneArray(Value);
        }

        private void SetElGamalGroupGenerator(byte[] Value)
        {
            FKeyMaterial[1] = SBUtils.Unit.CloneArray(Value);
        }

        private void SetElGamalPrime(byte[] Value)
        {
            FKeyMaterial[0] = SBUtils.Unit.CloneArray(Value);
        }

        private void SetElGamalPublicKeyValue(byte[] Value)
        {
            FKeyMaterial[2] = SBUtils.Unit.CloneArray(Value);
        }

        private void SetRSAPublicExponent(byte[] Value)
        {
            FKeyMaterial[1] = SBUtils.Unit.CloneArray(Value);
        }

        private void SetRSAPublicModulus(byte[] Value)
        {
            FKeyMaterial[0] = SBUtils.Unit.CloneArray(Value);
        }

        private void SetECPublicKey(byte[] Value)
        {
            FKeyMaterial[0] = SBUtils.Unit.CloneArray(Value);
        }

        private void SetEDDSAPublicKey(byte[] Value)
        {
            FKeyMaterial[0] = SBUtils.Unit.CloneArray(Value);
        }

        /// <summary>
        /// A public key body must be consumed exactly, so any byte left after LoadPublicKeyFields
        /// throws; the secret entity instead reads its own fields from that point.
        /// </summary>
        protected internal override void BodyLoaded()
        {
            int pos = 0;
            int len = ((FBuffer == null) ? 0 : FBuffer.Length);

            LoadPublicKeyFields(ref pos, ref len);

            if (len > 0)
                throw new EElPGPException("Invalid PGP packet");
        }

        /// <summary>
        /// The public key body is only the public fields, so nothing is appended after them.
        /// </summary>
        protected internal override void BeforeSave()
        {
            SavePublicKeyFields();
        }

        /// <summary>
        /// Sizes FInternalBuffer to the header and grows it once per appended part, so the buffer
        /// ends at the last field written; the secret entity's BeforeSave appends from that end.
        /// The time comes from FOrigTimestamp when it is non-zero and from FTimestamp otherwise,
        /// and is stored big-endian.
        /// </summary>
        protected internal void SavePublicKeyFields()
        {
            uint time;
            int pos;

            // Versions 2 and 3 use version, four time bytes, two expiry bytes and the algorithm,
            // then slots 0 and 1 whatever the algorithm. Example: time 0x5F3E2A10 and Expires 365
            // (0x016D) give bytes 1 to 6 as 5F 3E 2A 10 01 6D.
            if ((FVersion == 3) || (FVersion == 2))
            {
                SBUtils.Unit.SetLength(ref FInternalBuffer, 8);
                FInternalBuffer[0] = (byte)(FVersion);

                if (FOrigTimestamp > 0)
                    time = FOrigTimestamp;
                else
                    time = SBPGPUtils.Unit.DateTimeToTimestamp(FTimestamp);

                FInternalBuffer[1] = (byte)(time >> 24);
                FInternalBuffer[2] = (byte)((time >> 16) & 0xff);
                FInternalBuffer[3] = (byte)((time >> 8) & 0xff);
                FInternalBuffer[4] = (byte)(time & 0xff);
                // Only the low 16 bits of FExpires survive: for example, 70000 (0x11170) is saved
                // as 0x1170.
                FInternalBuffer[5] = (byte)(FExpires >> 8);
                FInternalBuffer[6] = (byte)(FExpires & 0xff);
                FInternalBuffer[7] = FPublicKeyAlgorithm;

                pos = 8;

                // A null slot contributes no bytes. pos is not advanced after slot 1 because
                // nothing follows it.
                SBUtils.Unit.SetLength(ref FInternalBuffer, pos + (FKeyMaterial[0] == null? 0 : FKeyMaterial[0].Length));
                SBUtils.Unit.SBMove(FKeyMaterial[0], 0, FInternalBuffer, pos, (FKeyMaterial[0] == null? 0 : FKeyMaterial[0].Length));
                pos += (FKeyMaterial[0] == null? 0 : FKeyMaterial[0].Length);

                SBUtils.Unit.SetLength(ref FInternalBuffer, pos + (FKeyMaterial[1] == null? 0 : FKeyMaterial[1].Length));
                SBUtils.Unit.SBMove(FKeyMaterial[1], 0, FInternalBuffer, pos, (FKeyMaterial[1] == null? 0 : FKeyMaterial[1].Length));
            }
            else if (FVersion == 4)
            {
                // The version 4 header has no expiry: version, four time bytes and the algorithm,
                // so key material starts at offset 6.
                SBUtils.Unit.SetLength(ref FInternalBuffer, 6);
                FInternalBuffer[0] = (byte)(FVersion);

                if (FOrigTimestamp > 0)
                    time = FOrigTimestamp;
                else
                    time = SBPGPUtils.Unit.DateTimeToTimestamp(FTimestamp);

                FInternalBuffer[1] = (byte)(time >> 24);
                FInternalBuffer[2] = (byte)((time >> 16) & 0xff);
                FInternalBuffer[3] = (byte)((time >> 8) & 0xff);
                FInternalBuffer[4] = (byte)(time & 0xff);
                FInternalBuffer[5] = FPublicKeyAlgorithm;
                
                pos = 6;

                // Each algorithm writes a fixed run of slots; an algorithm not listed here gets
                // only the six-byte header.
                switch (FPublicKeyAlgorithm)
                {
                    case PGPConsts.PGP_PKA_RSA:
                    case PGPConsts.PGP_PKA_RSA_ENCRYPT:
                    case PGPConsts.PGP_PKA_RSA_SIGN:
                        {
                            SBUtils.Unit.SetLength(ref FInternalBuffer, pos + (FKeyMaterial[0] == null? 0 : FKeyMaterial[0].Length));
                            SBUtils.Unit.SBMove(FKeyMaterial[0], 0, FInternalBuffer, pos, (FKeyMaterial[0] == null? 0 : FKeyMaterial[0].Length));
                            pos += (FKeyMaterial[0] == null? 0 : FKeyMaterial[0].Length);

                            SBUtils.Unit.SetLength(ref FInternalBuffer, pos + (FKeyMaterial[1] == null? 0 : FKeyMaterial[1].Length));
                            SBUtils.Unit.SBMove(FKeyMaterial[1], 0, FInternalBuffer, pos, (FKeyMaterial[1] == null? 0 : FKeyMaterial[1].Length));
                        }
                        break;
                    case PGPConsts.PGP_PKA_DSA:
                        {
                            SBUtils.Unit.SetLength(ref FInternalBuffer, pos + (FKeyMaterial[0] == null? 0 : FKeyMaterial[0].Length));
                            SBUtils.Unit.SBMove(FKeyMaterial[0], 0, FInternalBuffer, pos, (FKeyMaterial[0] == null? 0 : FKeyMaterial[0].Length));
                            pos += (FKeyMaterial[0] == null? 0 : FKeyMaterial[0].Length);

                            SBUtils.Unit.SetLength(ref FInternalBuffer, pos + (FKeyMaterial[1] == null? 0 : FKeyMaterial[1].Length));
                            SBUtils.Unit.SBMove(FKeyMaterial[1], 0, FInternalBuffer, pos, (FKeyMaterial[1] == null? 0 : FKeyMaterial[1].Length));
                            pos += (FKeyMaterial[1] == null? 0 : FKeyMaterial[1].Length);

                            SBUtils.Unit.SetLength(ref FInternalBuffer, pos + (FKeyMaterial[2] == null? 0 : FKeyMaterial[2].Length));
                            SBUtils.Unit.SBMove(FKeyMaterial[2], 0, FInternalBuffer, pos, (FKeyMaterial[2] == null? 0 : FKeyMaterial[2].Length));
                            pos += (FKeyMaterial[2] == null? 0 : FKeyMaterial[2].Length);

                            SBUtils.Unit.SetLength(ref FInternalBuffer, pos + (FKeyMaterial[3] == null? 0 : FKeyMaterial[3].Length));
                            SBUtils.Unit.SBMove(FKeyMaterial[3], 0, FInternalBuffer, pos, (FKeyMaterial[3] == null? 0 : FKeyMaterial[3].Length));
                        }
                        break;
                    // For 18 and 19 the curve OID goes first behind a one-byte length, for example
                    // 08 followed by an 8-byte OID, then slot 0.
                    case 18:
                    case 19:
                        SBUtils.Unit.SetLength(ref FInternalBuffer, pos + (FCurveOID == null? 0 : FCurveOID.Length) + 1);
                        FInternalBuffer[pos] = (byte)(FCurveOID == null? 0 : FCurveOID.Length);
                        SBUtils.Unit.SBMove(FCurveOID, 0, FInternalBuffer, pos + 1, (FCurveOID == null? 0 : FCurveOID.Length));
                        pos += (FCurveOID == null? 0 : FCurveOID.Length) + 1;

                        SBUtils.Unit.SetLength(ref FInternalBuffer, pos + (FKeyMaterial[0] == null? 0 : FKeyMaterial[0].Length));
                        SBUtils.Unit.SBMove(FKeyMaterial[0], 0, FInternalBuffer, pos, (FKeyMaterial[0] == null? 0 : FKeyMaterial[0].Length));
                        pos += (FKeyMaterial[0] == null? 0 : FKeyMaterial[0].Length);

                        // Only algorithm 18 appends four more bytes: the fixed 0x03 and 0x01, then
                        // the KDF hash and the KEK algorithm.
                        if (FPublicKeyAlgorithm == 18)
                        {
                            SBUtils.Unit.SetLength(ref FInternalBuffer, pos + 4);
                            FInternalBuffer[pos] = 0x03;
                            FInternalBuffer[pos + 1] = 0x01;
                            FInternalBuffer[pos + 2] = (byte)FKDFHashAlgorithm;
                            FInternalBuffer[pos + 3] = (byte)FKEKSymmetricAlgorithm;
                        }
                        break;
                    // Algorithm 22 ignores FCurveOID and always writes the library's Curve25519
                    // OID constant, length-prefixed in the same way, followed by slot 0.
                    case 22:
                        SBUtils.Unit.SetLength(ref FInternalBuffer, pos + (SBConstants.Unit.SB_OID_EC_CURVE25519.Data == null ? 0 : SBConstants.Unit.SB_OID_EC_CURVE25519.Data.Length) + 1);
                        FInternalBuffer[pos] = (byte)(SBConstants.Unit.SB_OID_EC_CURVE25519.Data == null ? 0 : SBConstants.Unit.SB_OID_EC_CURVE25519.Data.Length);
                        SBUtils.Unit.SBMove(SBConstants.Unit.SB_OID_EC_CURVE25519.Data, 0, FInternalBuffer, pos + 1, (SBConstants.Unit.SB_OID_EC_CURVE25519.Data == null ? 0 : SBConstants.Unit.SB_OID_EC_CURVE25519.Data.Length));
                        pos += (SBConstants.Unit.SB_OID_EC_CURVE25519.Data == null ? 0 : SBConstants.Unit.SB_OID_EC_CURVE25519.Data.Length) + 1;
                        SBUtils.Unit.SetLength(ref FInternalBuffer, pos + (FKeyMaterial[0] == null ? 0 : FKeyMaterial[0].Length));
                        SBUtils.Unit.SBMove(FKeyMaterial[0], 0, FInternalBuffer, pos, (FKeyMaterial[0] == null ? 0 : FKeyMaterial[0].Length));
                        pos += (FKeyMaterial[0] == null ? 0 : FKeyMaterial[0].Length);
                        break;
                    // 16 and 20 write slots 0, 1 and 2, the order used by the ElGamal accessors.
                    case 16:
                    case 20:
                        {
                            SBUtils.Unit.SetLength(ref FInternalBuffer, pos + (FKeyMaterial[0] == null? 0 : FKeyMaterial[0].Length));
                            SBUtils.Unit.SBMove(FKeyMaterial[0], 0, FInternalBuffer, pos, (FKeyMaterial[0] == null? 0 : FKeyMaterial[0].Length));
                            pos += (FKeyMaterial[0] == null? 0 : FKeyMaterial[0].Length);

                            SBUtils.Unit.SetLength(ref FInternalBuffer, pos + (FKeyMaterial[1] == null? 0 : FKeyMaterial[1].Length));
                            SBUtils.Unit.SBMove(FKeyMaterial[1], 0, FInternalBuffer, pos, (FKeyMaterial[1] == null? 0 : FKeyMaterial[1].Length));
                            pos += (FKeyMaterial[1] == null? 0 : FKeyMaterial[1].Length);

                            SBUtils.Unit.SetLength(ref FInternalBuffer, pos + (FKeyMaterial[2] == null? 0 : FKeyMaterial[2].Length));
                            SBUtils.Unit.SBMove(FKeyMaterial[2], 0, FInternalBuffer, pos, (FKeyMaterial[2] == null? 0 : FKeyMaterial[2].Length));
                        }
                        break;
                    default:
                        break;
                }                
            }
        }

        /// <summary>
        /// Accepts only the public key and public subkey packet types.
        /// </summary>
        protected internal override bool IsValidType(byte PacketType)
        {
            bool result;
            switch (PacketType)
            {
                case PGPConsts.PGP_PKT_PUBLIC_KEY:
                case PGPConsts.PGP_PKT_PUBLIC_SUBKEY:
                    result = true;
                    break;
                default:
                    result = false;
                    break;
            }
            return result;
        }
        #endregion

        /// <summary>
        /// The timestamp of the key.
        /// </summary>
        public DateTime Timestamp
        {
            get
            {
                // As long as FOrigTimestamp is non-zero, a value set here does not reach the saved
                // packet.
                return FTimestamp;
            }
            set
            {                
                FTimestamp = value;
            }
        }

        /// <summary>
        /// The lifetime of the key in days.
        /// If the key doesn't expire, this should be zero.          
        /// </summary>
        public int Expires
        {
            get
            {
                // Saved only by the version 2 and 3 layouts.
                return FExpires;
            }
            set
            {                
                FExpires = value;
            }
        }

        /// <summary>
        /// PGP public key algorithm.
        /// </summary>
        public byte PublicKeyAlgorithm
        {
            get
            {
                // Chooses the branch in the version 4 layout; versions 2 and 3 just store the byte
                // and write slots 0 and 1 regardless.
                return FPublicKeyAlgorithm;
            }
            set
            {                
                FPublicKeyAlgorithm = value;
            }
        }

        /// <summary>
        /// Index must be 0 to 5; anything else throws IndexOutOfRangeException from the array
        /// access. The slot receives CloneArray's result.
        /// </summary>
        public void SetKeyMaterial(int Index, byte[] Value)
        {
            FKeyMaterial[Index] = SBUtils.Unit.CloneArray(Value);
        }

        public byte[] GetKeyMaterial(int Index)
        {
            // Returns the stored slot array itself, or null if the slot was never set.
            return FKeyMaterial[Index];
        }

        /// <summary>
        /// Value of the key material at specified index.
        /// </summary>
        [IndexerName("KeyMaterial")]
        public byte[] this[int Index]
        {
            // IndexerName makes the emitted indexer property KeyMaterial instead of the default
            // Item; both accessors go through the methods above.
            get
            {
                return GetKeyMaterial(Index);
            }
            set
            {
                SetKeyMaterial(Index, value);
            }
        }

        /// <summary>
        /// PGP packet version.
        /// </summary>
        public int Version
        {
            get
            {
                return FVersion;
            }
            set
            {
                FVersion = value;
            }
        }

        /// <summary>
        /// The curve Object Identifier (OID).
        /// This information specifies the type of parameters used by the key (and by the signature, if ECDSA).
        /// </summary>
        public byte[] CurveOID
        {
            get { return FCurveOID; }
            // The setter keeps the caller's array reference, while Assign stores a CloneArray
            // result.
            set { FCurveOID = value; }
        }

        /// <summary>
        /// Hash algorithm used as a KDF.
        /// </summary>
        public byte KDFHashAlgorithm
        {
            // Reaches the saved body only for algorithm 18.
            get { return FKDFHashAlgorithm; }
            set { FKDFHashAlgorithm = value; }
        }

        /// <summary>
        /// Symmetric algorithm used for key wrapping.
        /// </summary>
        public byte KEKSymmetricAlgorithm
        {
            // Reaches the saved body only for algorithm 18, as the last byte written.
            get { return FKEKSymmetricAlgorithm; }
            set { FKEKSymmetricAlgorithm = value; }
        }
        #region Key material properties

        /// <summary>
        /// Each key material property goes through a private accessor; because slots are shared,
        /// setting one algorithm's property overwrites the same slot used by another algorithm.
        /// </summary>
        public byte[] RSAPublicModulus
        {
            get {return GetRSAPublicModulus();}
            set {SetRSAPublicModulus(value);}
        }

        public byte[] RSAPublicExponent
        {
            get {return GetRSAPublicExponent();}
            set {SetRSAPublicExponent(value);}
        }

        public byte[] DSAPublicPrime
        {
            get {return GetDSAPublicPrime();}
            set {SetDSAPublicPrime(value);}
        }

        public byte[] DSAPublicGroupOrder
        {
            get {return GetDSAPublicGroupOrder();}
            set {SetDSAPublicGroupOrder(value);}
        }

        public byte[] DSAPublicGroupGenerator
        {
            get {return GetDSAPublicGroupGenerator();}
            set {SetDSAPublicGroupGenerator(value);}
        }

        public byte[] DSAPublicKeyValue
        {
            get {return GetDSAPublicKeyValue();}
            set {SetDSAPublicKeyValue(value);}
        }

        public byte[] ElGamalPrime
        {
            get {return GetElGamalPrime();}
            set {SetElGamalPrime(value);}
        }

        public byte[] ElGamalGroupGenerator
        {
            get {return GetElGamalGroupGenerator();}
            set {SetElGamalGroupGenerator(value);}
        }

        public byte[] ElGamalPublicKeyValue
        {
            get {return GetElGamalPublicKeyValue();}
            set {SetElGamalPublicKeyValue(value);}
        }

        public byte[] ECPublicKey
        {
            get { return GetECPublicKey(); }
            set { SetECPublicKey(value); }
        }

        public byte[] EDDSAPublicKey
        {
            get { return GetEDDSAPublicKey(); }
            set { SetEDDSAPublicKey(value); }
        }
        #endregion
    }

    
    /// <summary>
    /// Streaming packet whose only fixed part is the algorithm byte; body data moves on through the
    /// base class via DoWrite.
    /// </summary>
    public class TElPGPCompressed : TElPGPStreamingEntity
    {
        protected internal byte FAlgorithm;

        public TElPGPCompressed() : base()
        {
            FPacketType = PGPConsts.PGP_PKT_COMPRESSED;
            // Default algorithm byte until SetAlgorithm or LoadHeader replaces it.
            FAlgorithm = 1;
        }

        /// <summary>
        /// Destroy, Assign and AssignTo only call the base implementations.
        /// </summary>
        public override void Destroy()
        {            
            base.Destroy();
        }

        public override void Assign(object Source)
        {
            base.Assign(Source);
        }

        public override void AssignTo(object Dest)
        {
            base.AssignTo(Dest);
        }

        #region Internals
        protected internal override bool IsValidType(byte PacketType)
        {
            return PacketType == PGPConsts.PGP_PKT_COMPRESSED;
        }        

        /// <summary>
        /// FBuffer becomes exactly one byte, the algorithm.
        /// </summary>
        protected internal override void SaveDeterminedPart()
        {
            SBUtils.Unit.SetLength(ref FBuffer, 1);
            FBuffer[0] = FAlgorithm;
        }

        /// <summary>
        /// Returns false while FBuffer is empty, so nothing is consumed yet. Otherwise byte 0
        /// becomes the algorithm, the remaining bytes go to DoWrite with FWriteUserData, FBuffer is
        /// cleared, and only then does OnHeaderProcessed fire. Example: five buffered bytes give
        /// the algorithm from byte 0 and forward 4 bytes from offset 1; with exactly one byte
        /// DoWrite gets a count of 0.
        /// </summary>
        protected internal override bool LoadHeader()
        {
            bool result = true;
            int _p0 = 0;

            if ((FBuffer == null ? 0 : FBuffer.Length) < 1)
                result = false;
            else
            {
                _p0 = FBuffer == null ? 0 : FBuffer.Length;
                FAlgorithm = FBuffer[0];
                DoWrite(FWriteUserData, FBuffer, 1, _p0 - 1);
                SBUtils.Unit.SetLength(ref FBuffer, 0);
                if (FOnHeaderProcessed != null)
                    FOnHeaderProcessed(this);
            }
            return result;
        }
        #endregion

        /// <summary>
        /// Compression algorithm used.
        /// </summary>
        public byte Algorithm
        {
            get
            {
                // This value is written by SaveDeterminedPart and replaced by LoadHeader when a
                // packet is read.
                return FAlgorithm;
            }
            set
            {
                FAlgorithm = value;
            }
        }
    }
    #endregion
}
