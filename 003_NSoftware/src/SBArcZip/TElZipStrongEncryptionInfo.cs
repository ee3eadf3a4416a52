/*
 * Exposes the settings of one strong-encryption extension record as typed properties: the
 * algorithm ID, the key length and four single-bit options packed into its Flags word. Every
 * getter and setter reads or writes the wrapped extension directly, so this object holds no copy
 * of the values. Setting EncryptionAlgorithm also overwrites KeyLength with a default for that ID,
 * so a custom key length must be set afterwards. The constructor creates the extension, Assign
 * copies values into it, and Destroy disposes it.
 */
using System;
using System.Runtime;
using System.Runtime.Versioning;
using SBUtils;
using SBConstants;
using SBBaseClasses;
using SBStrUtils;
using SBSymmetricCrypto;
using SBX509;
using SBRDN;
using SBBinaryTreeUtil;
using SBCRL;
using SBZipEntities;
using SBVariantMap;
using SBPublicKeyCrypto;
using SBCustomCertStorage;
using SBPKCS12;
using SBCertChain;
using SBEncoding;
using SBBlowfish;
using SBArcBase;
using SBDataCoding;
using SBStringList;


namespace SBArcZip
{
    public class TElZipStrongEncryptionInfo : TSBDisposableBase
    {
        /// <summary>
        /// The wrapped record that holds every value; this object owns it and disposes it in
        /// Destroy.
        /// </summary>
        protected internal SBZipEntities.TElZipEntityStrongEncryptionExtension FStrongEncryptionExtension;
        public uint EncryptionAlgorithm
        {
            get
            {
                return GetEncryptionAlgorithm();
            }
            set
            {
                SetEncryptionAlgorithm(value);
            }
        }
        public uint KeyLength
        {
            get
            {
                return GetKeyLength();
            }
            set
            {
                SetKeyLength(value);
            }
        }
        public bool UsePassword
        {
            get
            {
                return GetUsePassword();
            }
            set
            {
                SetUsePassword(value);
            }
        }
        public bool UseCertificates
        {
            get
            {
                return GetUseCertificates();
            }
            set
            {
                SetUseCertificates(value);
            }
        }
        public bool UseOAEP
        {
            get
            {
                return GetUseOAEP();
            }
            set
            {
                SetUseOAEP(value);
            }
        }
        public bool Use3DES
        {
            get
            {
                return GetUse3DES();
            }
            set
            {
                SetUse3DES(value);
            }
        }
        protected internal uint GetEncryptionAlgorithm()
        {
            uint result = FStrongEncryptionExtension.AlgorithmID;
            return result;
        }
        /// <summary>
        /// Picks a default key length from the ID: 0x6601, 0x6602 and 0x6702 give 64; 0x6603 and
        /// 0x660F give 192; 0x6610 gives 256; any other ID gives 128. For example, setting 0x660F
        /// and then KeyLength 128 ends with 128, but setting them in the reverse order ends with
        /// 192.
        /// </summary>
        protected internal void SetEncryptionAlgorithm(uint Value)
        {
            FStrongEncryptionExtension.AlgorithmID = Value;
            if ((Value == 0x6601) || (Value == 0x6602) || (Value == 0x6702))
            {
                FStrongEncryptionExtension.KeyLength = 64;
            }
            else if ((Value == 0x6603) || (Value == 0x660F))
            {
                FStrongEncryptionExtension.KeyLength = 192;
            }
            else if (Value == 0x6610)
            {
                FStrongEncryptionExtension.KeyLength = 256;
            }
            else
            {
                FStrongEncryptionExtension.KeyLength = 128;
            }
        }
        protected internal uint GetKeyLength()
        {
            uint result = FStrongEncryptionExtension.KeyLength;
            return result;
        }
        /// <summary>
        /// Stores the value as given, without checking it against the algorithm's default.
        /// </summary>
        protected internal void SetKeyLength(uint Value)
        {
            FStrongEncryptionExtension.KeyLength = Value;
        }
        /// <summary>
        /// Reads bit 0x0001 of Flags; the setter changes only that bit and leaves the others
        /// untouched.
        /// </summary>
        protected internal bool GetUsePassword()
        {
            bool result = (FStrongEncryptionExtension.Flags & 0x0001) != (0);
            return result;
        }
        protected internal void SetUsePassword(bool Value)
        {
            if (Value)
            {
                FStrongEncryptionExtension.Flags = (uint)(FStrongEncryptionExtension.Flags | 0x0001);
            }
            else
            {
                // The mask 0xfffffffe keeps every bit except bit 0, so Flags 0x0103 becomes
                // 0x0102.
                FStrongEncryptionExtension.Flags = (uint)(FStrongEncryptionExtension.Flags & (0xfffffffe));
            }
        }
        /// <summary>
        /// Reads bit 0x0002 of Flags; it is independent of the password bit, so both can be set at
        /// once.
        /// </summary>
        protected internal bool GetUseCertificates()
        {
            bool result = (FStrongEncryptionExtension.Flags & 0x0002) != (0);
            return result;
        }
        protected internal void SetUseCertificates(bool Value)
        {
            if (Value)
            {
                FStrongEncryptionExtension.Flags = (uint)(FStrongEncryptionExtension.Flags | 0x0002);
            }
            else
            {
                FStrongEncryptionExtension.Flags = (uint)(FStrongEncryptionExtension.Flags & (0xfffffffd));
            }
        }
        /// <summary>
        /// Inverted bit: OAEP is reported as on when 0x0100 is clear, so a Flags value of 0 reads
        /// as UseOAEP true.
        /// </summary>
        protected internal bool GetUseOAEP()
        {
            bool result = (FStrongEncryptionExtension.Flags & 0x0100) == (0);
            return result;
        }
        /// <summary>
        /// Setting true clears 0x0100 and setting false sets it, matching the inverted getter; for
        /// example, Flags 0x0001 with UseOAEP set to false becomes 0x0101.
        /// </summary>
        protected internal void SetUseOAEP(bool Value)
        {
            if (!Value)
            {
                FStrongEncryptionExtension.Flags = (uint)(FStrongEncryptionExtension.Flags | 0x0100);
            }
            else
            {
                FStrongEncryptionExtension.Flags = (uint)(FStrongEncryptionExtension.Flags & (0xfffffeff));
            }
        }
        /// <summary>
        /// Reads bit 0x4000 of Flags; changing it does not touch EncryptionAlgorithm or KeyLength.
        /// </summary>
        protected internal bool GetUse3DES()
        {
            bool result = (FStrongEncryptionExtension.Flags & 0x4000) != (0);
            return result;
        }
        protected internal void SetUse3DES(bool Value)
        {
            if (Value)
            {
                FStrongEncryptionExtension.Flags = (uint)(FStrongEncryptionExtension.Flags | 0x4000);
            }
            else
            {
                // The mask 0xffffbfff keeps every bit except 0x4000.
                FStrongEncryptionExtension.Flags = (uint)(FStrongEncryptionExtension.Flags & (0xffffbfff));
            }
        }
        public TElZipStrongEncryptionInfo() : base()
        {
            FStrongEncryptionExtension = new SBZipEntities.TElZipEntityStrongEncryptionExtension();
        }
        /// <summary>
        /// Disposes the wrapped extension if it is disposable and sets the field to null, so none
        /// of the properties work after Destroy.
        /// </summary>
        public override void Destroy()
        {
            object p = FStrongEncryptionExtension;
            if (p is IDisposable pDisposable) pDisposable.Dispose(); p = null;
            FStrongEncryptionExtension = (SBZipEntities.TElZipEntityStrongEncryptionExtension)p;
            base.Destroy();
        }
        /// <summary>
        /// Copies the settings into this object's own extension through that extension's Assign, so
        /// the two objects keep separate records; a null Source throws when its field is read.
        /// </summary>
        public void Assign(TElZipStrongEncryptionInfo Source)
        {
            FStrongEncryptionExtension.Assign((SBZipEntities.TElZipEntityExtension)(Source.FStrongEncryptionExtension));
        }
    }
}
