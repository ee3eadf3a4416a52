/*
 * Packs the Unix view of a ZIP entry's attributes into one 32-bit value: the top four bits hold
 * the file type, bits 16 to 27 the permission and special bits, and the low eight bits the DOS
 * attributes. Each flag accessor sets or clears one bit and leaves the rest intact. Owner IDs and
 * timestamps live in separate fields, each paired with an Available flag that its setter raises. A
 * comparer orders directory entries so already compressed ones come first, by header offset.
 * TElZipProcessingUnit adds a running CRC32 that is started before and finalized after each
 * processing run, plus the entry and crypto provider manager that subclasses use.
 */
using SBBaseClasses;
using System.Collections;
using System;
namespace SBArcZip
{
    public partial class TElZipUnixFileAttributes : TSBDisposableBase
    {
        /// <summary>
        /// Bits 28 to 31 carry the file type, bits 16 to 27 the mode bits read by the flag
        /// accessors, and bits 0 to 7 the DOS attributes.
        /// </summary>
        protected uint FRawAttributes;
        /// <summary>
        /// One flag covers both IDs; setting either UID or GID raises it.
        /// </summary>
        protected bool FUIDAndGIDAvailable;
        protected uint FUID;
        protected uint FGID;
        /// <summary>
        /// The Available flags record whether a time was explicitly set; the time fields themselves
        /// always hold a value from the constructor.
        /// </summary>
        protected bool FModifyTimeAvailable;
        protected bool FAccessTimeAvailable;
        protected bool FCreateTimeAvailable;
        protected DateTime FModifyTime;
        protected DateTime FAccessTime;
        protected DateTime FCreateTime;

        /// <summary>
        /// Only the top four bits decide the type. For example, 0xA1FF0000 shifted right by 28
        /// gives 10, a symbolic link, while unlisted values such as 0, 3 or 15 fall back to a
        /// regular file.
        /// </summary>
        protected TSBZipUnixFileType GetFileType()
        {
            TSBZipUnixFileType result = default;
            switch (FRawAttributes >> 28)
            {
                case 1:
                    result = TSBZipUnixFileType.uftNamedPipe;
                    break;
                case 2:
                    result = TSBZipUnixFileType.uftCharacterSpecial;
                    break;
                case 4:
                    result = TSBZipUnixFileType.uftDirectory;
                    break;
                case 6:
                    result = TSBZipUnixFileType.uftBlockSpecial;
                    break;
                case 8:
                    result = TSBZipUnixFileType.uftRegularFile;
                    break;
                case 10:
                    result = TSBZipUnixFileType.uftSymbolicLink;
                    break;
                case 12:
                    result = TSBZipUnixFileType.uftSocket;
                    break;
                default:
                    result = TSBZipUnixFileType.uftRegularFile;
                    break;
            }

            return result;
        }

        /// <summary>
        /// SUID is bit 27 (134217728); the getters below each test one bit, running down to
        /// other-execute at bit 16.
        /// </summary>
        protected bool GetSUID()
        {
            bool result = default;
            result = (FRawAttributes & 134217728u) != 0u;
            return result;
        }

        /// <summary>
        /// Setting ORs in the bit; clearing ANDs with the complement. For example, 4160749567 is
        /// all ones except bit 27, so no other bit changes. The setters below follow the same
        /// pattern.
        /// </summary>
        protected void SetSUID(bool Value)
        {
            if (Value)
                FRawAttributes |= 134217728u;
            else
                FRawAttributes &= 4160749567u;
        }

        protected bool GetSGID()
        {
            bool result = default;
            result = (FRawAttributes & 67108864u) != 0u;
            return result;
        }

        protected void SetSGID(bool Value)
        {
            if (Value)
                FRawAttributes |= 67108864u;
            else
                FRawAttributes &= 4227858431u;
        }

        protected bool GetStickyBit()
        {
            bool result = default;
            result = (FRawAttributes & 33554432u) != 0u;
            return result;
        }

        protected void SetStickyBit(bool Value)
        {
            if (Value)
                FRawAttributes |= 33554432u;
            else
                FRawAttributes &= 4261412863u;
        }

        protected bool GetOwnerRead()
        {
            bool result = default;
            result = (FRawAttributes & 16777216u) != 0u;
            return result;
        }

        protected void SetOwnerRead(bool Value)
        {
            if (Value)
                FRawAttributes |= 16777216u;
            else
                FRawAttributes &= 4278190079u;
        }

        protected bool GetOwnerWrite()
        {
            bool result = default;
            result = (FRawAttributes & 8388608u) != 0u;
            return result;
        }

        protected void SetOwnerWrite(bool Value)
        {
            if (Value)
                FRawAttributes |= 8388608u;
            else
                FRawAttributes &= 4286578687u;
        }

        protected bool GetOwnerExecute()
        {
            bool result = default;
            result = (FRawAttributes & 4194304u) != 0u;
            return result;
        }

        protected void SetOwnerExecute(bool Value)
        {
            if (Value)
                FRawAttributes |= 4194304u;
            else
                FRawAttributes &= 4290772991u;
        }

        protected bool GetGroupRead()
        {
            bool result = default;
            result = (FRawAttributes & 2097152u) != 0u;
            return result;
        }

        protected void SetGroupRead(bool Value)
        {
            if (Value)
                FRawAttributes |= 2097152u;
            else
                FRawAttributes &= 4292870143u;
        }

        protected bool GetGroupWrite()
        {
            bool result = default;
            result = (FRawAttributes & 1048576u) != 0u;
            return result;
        }

        protected void SetGroupWrite(bool Value)
        {
            if (Value)
                FRawAttributes |= 1048576u;
            else
                FRawAttributes &= 4293918719u;
        }

        protected bool GetGroupExecute()
        {
            bool result = default;
            result = (FRawAttributes & 524288u) != 0u;
            return result;
        }

        protected void SetGroupExecute(bool Value)
        {
            if (Value)
                FRawAttributes |= 524288u;
            else
                FRawAttributes &= 4294443007u;
        }

        protected bool GetOtherRead()
        {
            bool result = default;
            result = (FRawAttributes & 262144u) != 0u;
            return result;
        }

        protected void SetOtherRead(bool Value)
        {
            if (Value)
                FRawAttributes |= 262144u;
            else
                FRawAttributes &= 4294705151u;
        }

        protected bool GetOtherWrite()
        {
            bool result = default;
            result = (FRawAttributes & 131072u) != 0u;
            return result;
        }

        protected void SetOtherWrite(bool Value)
        {
            if (Value)
                FRawAttributes |= 131072u;
            else
                FRawAttributes &= 4294836223u;
        }

        protected bool GetOtherExecute()
        {
            bool result = default;
            result = (FRawAttributes & 65536u) != 0u;
            return result;
        }

        protected void SetOtherExecute(bool Value)
        {
            if (Value)
                FRawAttributes |= 65536u;
            else
                FRawAttributes &= 4294901759u;
        }

        /// <summary>
        /// Returns bits 16 to 27 as a 12-bit value, so the SUID, SGID and sticky bits are included
        /// with the nine access bits. For example, a raw value of 0x81A40000 yields 0x1A4.
        /// </summary>
        protected uint GetPermissions()
        {
            uint result = default;
            result = (uint)((FRawAttributes >> 16) & 4095L);
            return result;
        }

        /// <summary>
        /// Only the low byte is returned, so the type and mode bits never appear here.
        /// </summary>
        protected byte GetDOSAttributes()
        {
            byte result = default;
            result = (byte)(FRawAttributes & 255L);
            return result;
        }

        protected void SetDOSAttributes(byte Value)
        {
            // Replaces the low eight bits and keeps the upper 24; with raw 0x81A40020 and Value
            // 0x01, the result is 0x81A40001.
            FRawAttributes = (uint)(FRawAttributes & 4294967040L | Value & 255L);
        }

        /// <summary>
        /// Setting either ID marks both as available, so the other keeps whatever it held before, 0
        /// on a new object.
        /// </summary>
        protected void SetUID(uint Value)
        {
            FUID = Value;
            FUIDAndGIDAvailable = true;
        }

        protected void SetGID(uint Value)
        {
            FGID = Value;
            FUIDAndGIDAvailable = true;
        }

        /// <summary>
        /// The time setters store the value and raise the matching Available flag; the Available
        /// properties can later clear the flag without touching the time.
        /// </summary>
        protected void SetModifyTime(DateTime Value)
        {
            FModifyTime = Value;
            FModifyTimeAvailable = true;
        }

        protected void SetCreateTime(DateTime Value)
        {
            FCreateTime = Value;
            FCreateTimeAvailable = true;
        }

        protected void SetAccessTime(DateTime Value)
        {
            FAccessTime = Value;
            FAccessTimeAvailable = true;
        }

        public TElZipUnixFileAttributes() : base()
        {
            // A zero raw value already decodes as a regular file, since type value 0 falls to the
            // default branch of GetFileType.
            FRawAttributes = 0U;
            FileType = TSBZipUnixFileType.uftRegularFile;
            FUIDAndGIDAvailable = false;
            FUID = 0U;
            FGID = 0U;
            FModifyTimeAvailable = false;
            FCreateTimeAvailable = false;
            FAccessTimeAvailable = false;
            // All three times are filled with the current time, local or UTC according to the
            // global setting, but their Available flags stay false until a setter runs.
            if (!SBArcBase.__Global.GetUseUTCTimeInNewEntries())
            {
                FModifyTime = SBUtils.__Global.DateTimeNow();
                FCreateTime = SBUtils.__Global.DateTimeNow();
                FAccessTime = SBUtils.__Global.DateTimeNow();
            }
            else
            {
                FModifyTime = SBUtils.__Global.DateTimeUtcNow();
                FCreateTime = SBUtils.__Global.DateTimeUtcNow();
                FAccessTime = SBUtils.__Global.DateTimeUtcNow();
            }
        }

        /// <summary>
        /// Writing the raw value replaces type, mode and DOS bits at once; the ID and time fields
        /// are unaffected.
        /// </summary>
        public uint RawAttributes
        {
            get
            {
                return FRawAttributes;
            }

            set
            {
                FRawAttributes = value;
            }
        }

        /// <summary>
        /// The getter derives the type from the raw bits on every read, so it follows any change
        /// made through RawAttributes.
        /// </summary>
        public TSBZipUnixFileType FileType
        {
            get
            {
                return GetFileType();
            }

            set
            {
                SetFileType(value);
            }
        }

        /// <summary>
        /// Each flag property reads and writes a single bit of RawAttributes, so the flags and the
        /// Permissions getter read the same bits.
        /// </summary>
        public bool SUID
        {
            get
            {
                return GetSUID();
            }

            set
            {
                SetSUID(value);
            }
        }

        public bool SGID
        {
            get
            {
                return GetSGID();
            }

            set
            {
                SetSGID(value);
            }
        }

        public bool StickyBit
        {
            get
            {
                return GetStickyBit();
            }

            set
            {
                SetStickyBit(value);
            }
        }

        public bool OwnerRead
        {
            get
            {
                return GetOwnerRead();
            }

            set
            {
                SetOwnerRead(value);
            }
        }

        public bool OwnerWrite
        {
            get
            {
                return GetOwnerWrite();
            }

            set
            {
                SetOwnerWrite(value);
            }
        }

        public bool OwnerExecute
        {
            get
            {
                return GetOwnerExecute();
            }

            set
            {
                SetOwnerExecute(value);
            }
        }

        public bool GroupRead
        {
            get
            {
                return GetGroupRead();
            }

            set
            {
                SetGroupRead(value);
            }
        }

        public bool GroupWrite
        {
            get
            {
                return GetGroupWrite();
            }

            set
            {
                SetGroupWrite(value);
            }
        }

        public bool GroupExecute
        {
            get
            {
                return GetGroupExecute();
            }

            set
            {
                SetGroupExecute(value);
            }
        }

        public bool OtherRead
        {
            get
            {
                return GetOtherRead();
            }

            set
            {
                SetOtherRead(value);
            }
        }

        public bool OtherWrite
        {
            get
            {
                return GetOtherWrite();
            }

            set
            {
                SetOtherWrite(value);
            }
        }

        public bool OtherExecute
        {
            get
            {
                return GetOtherExecute();
            }

            set
            {
                SetOtherExecute(value);
            }
        }

        public uint Permissions
        {
            get
            {
                return GetPermissions();
            }

            set
            {
                SetPermissions(value);
            }
        }

        /// <summary>
        /// Maps to the low byte of RawAttributes, so setting it leaves the Unix type and mode bits
        /// untouched.
        /// </summary>
        public byte DOSAttributes
        {
            get
            {
                return GetDOSAttributes();
            }

            set
            {
                SetDOSAttributes(value);
            }
        }

        /// <summary>
        /// Setting this property changes only the flag, not UID or GID.
        /// </summary>
        public bool UIDAndGIDAvailable
        {
            get
            {
                return FUIDAndGIDAvailable;
            }

            set
            {
                FUIDAndGIDAvailable = value;
            }
        }

        /// <summary>
        /// Reading returns the stored value even when UIDAndGIDAvailable is false.
        /// </summary>
        public uint UID
        {
            get
            {
                return FUID;
            }

            set
            {
                SetUID(value);
            }
        }

        public uint GID
        {
            get
            {
                return FGID;
            }

            set
            {
                SetGID(value);
            }
        }

        public bool ModifyTimeAvailable
        {
            get
            {
                return FModifyTimeAvailable;
            }

            set
            {
                FModifyTimeAvailable = value;
            }
        }

        public bool CreateTimeAvailable
        {
            get
            {
                return FCreateTimeAvailable;
            }

            set
            {
                FCreateTimeAvailable = value;
            }
        }

        public bool AccessTimeAvailable
        {
            get
            {
                return FAccessTimeAvailable;
            }

            set
            {
                FAccessTimeAvailable = value;
            }
        }

        public DateTime ModifyTime
        {
            get
            {
                return FModifyTime;
            }

            set
            {
                SetModifyTime(value);
            }
        }

        public DateTime CreateTime
        {
            get
            {
                return FCreateTime;
            }

            set
            {
                SetCreateTime(value);
            }
        }

        public DateTime AccessTime
        {
            get
            {
                return FAccessTime;
            }

            set
            {
                SetAccessTime(value);
            }
        }
    }

    /// <summary>
    /// Sorts entries with FAlreadyCompressed ahead of the rest. Among those, lower
    /// LocalHeaderOffset comes first, and any two entries without the flag compare equal.
    /// </summary>
    internal class TElZipArchiveDirectoryEntryComparer : IComparer
    {
        public int Compare(object Item1, object Item2)
        {
            int result = default;
            // Both items must be TElZipArchiveDirectoryEntry instances; any other object becomes
            // null through the as cast, and the flag read below throws NullReferenceException.
            var i1 = Item1 as TElZipArchiveDirectoryEntry;
            var i2 = Item2 as TElZipArchiveDirectoryEntry;
            if (i1.FAlreadyCompressed && !i2.FAlreadyCompressed)
                result = -1;
            else if (!i1.FAlreadyCompressed && i2.FAlreadyCompressed)
                result = 1;
            else if (!i1.FAlreadyCompressed && !i2.FAlreadyCompressed)
                result = 0;
            else if (i1.LocalHeaderOffset < i2.LocalHeaderOffset)
                result = -1;
            else if (i1.LocalHeaderOffset > i2.LocalHeaderOffset)
                result = 1;
            else
                result = 0;
            return result;
        }

        public TElZipArchiveDirectoryEntryComparer()
        {
        }
    }

    /// <summary>
    /// Base for ZIP data stages. It keeps the running CRC32 over whatever subclasses pass to
    /// UpdateCRC32, and carries the entry being processed and the crypto provider manager.
    /// </summary>
    public class TElZipProcessingUnit : SBArcBase.TElArcProcessingUnit
    {
        protected TElZipArchiveDirectoryEntry FProcessingEntry;
        /// <summary>
        /// Holds the working CRC register during a run, and the final CRC32 only after
        /// FinalizeCRC32 has run.
        /// </summary>
        protected uint FCRC32;
        protected SBCryptoProv.TElCustomCryptoProviderManager FCryptoProviderManager;

        protected virtual void InitializeCRC32()
        {
            // Start value of all ones, set at the start of each run.
            FCRC32 = 4294967295U;
        }

        protected virtual void UpdateCRC32(byte[] Buffer, int Index, int Size)
        {
            // FCRC32 is complemented going into the call and the result complemented back. This
            // keeps the field in the same working form between blocks, so the single XOR in
            // FinalizeCRC32 produces the reported value.
            FCRC32 = ~SBCRC.__Global.CRC32(Buffer, Index, Size, ~FCRC32); // raw table update: SBCRC.CRC32 inverts in and out
        }

        protected virtual void FinalizeCRC32()
        {
            FCRC32 ^= 4294967295U;
        }

        public TElZipProcessingUnit() : base()
        {
            FProcessingEntry = null;
            FCryptoProviderManager = null;
        }

        /// <summary>
        /// Only the references are dropped; the entry and manager are not destroyed here.
        /// </summary>
        public override void Destroy()
        {
            FProcessingEntry = null;
            FCryptoProviderManager = null;
            base.Destroy();
        }

        /// <summary>
        /// The CRC is reset before the base resets the counters and marks the run as started.
        /// </summary>
        public override void InitializeProcessing()
        {
            InitializeCRC32();
            base.InitializeProcessing();
        }

        public override void FinalizeProcessing()
        {
            // The CRC is finalized before the base clears the in-progress flag, so CRC32 reads the
            // final value once FinalizeProcessing returns.
            FinalizeCRC32();
            base.FinalizeProcessing();
        }

        public SBCryptoProv.TElCustomCryptoProviderManager CryptoProviderManager
        {
            get
            {
                return FCryptoProviderManager;
            }

            set
            {
                FCryptoProviderManager = value;
            }
        }

        /// <summary>
        /// Subclasses read the entry in InitializeProcessing, so it must be assigned before a run
        /// starts.
        /// </summary>
        public TElZipArchiveDirectoryEntry ProcessingEntry
        {
            get
            {
                return FProcessingEntry;
            }

            set
            {
                FProcessingEntry = value;
            }
        }

        /// <summary>
        /// Read-only; the value is final only after FinalizeProcessing.
        /// </summary>
        public uint CRC32
        {
            get
            {
                return FCRC32;
            }
        }
    }
}
