/*
 * Models one tar archive entry header as raw byte fields. TElBaseTarHeader holds the 257-byte
 * classic block, TElUStarTarHeader holds the 243-byte extension that follows it, and
 * TElTarFileHeader owns one of each plus offset and size bookkeeping. LoadFromBuffer slices a byte
 * buffer into fixed-width fields at fixed offsets, and SaveToBuffer writes them back at the same
 * offsets, so the two methods of a class must keep identical layouts. CalculateCheckSum serializes
 * the held headers and sums their bytes, counting the checksum field as spaces. Field values stay
 * raw bytes, with no octal or text conversion here.
 */
using System;

using SBBaseClasses;

namespace SBTarEntities
{
    /// <summary>
    /// Holds the ustar extension fields as raw byte arrays over 243 bytes: magic 8, user name 32,
    /// group name 32, device major 8, device minor 8 and prefix 155. The layout is counted from
    /// offset 0 of whatever buffer it is given.
    /// </summary>
    public class TElUStarTarHeader : TSBDisposableBase
    {
        /// <summary>
        /// Each field starts empty from the constructor and gets its fixed width only when
        /// LoadFromBuffer runs. Setters store whatever length the caller passes.
        /// </summary>
        protected byte[] FMagic;
        protected byte[] FUName;
        protected byte[] FGName;
        protected byte[] FDevMajor;
        protected byte[] FDevMinor;
        protected byte[] FPrefix;

        /// <summary>
        /// Stores the CloneArray result rather than the caller's reference. The same pattern is
        /// used by every setter in both header classes.
        /// </summary>
        protected void SetMagic(byte[] Value)
        {
            FMagic = (byte[]) SBUtils.__Global.CloneArray(Value);
        }

        protected void SetUName(byte[] Value)
        {
            FUName = (byte[]) SBUtils.__Global.CloneArray(Value);
        }

        protected void SetGName(byte[] Value)
        {
            FGName = (byte[]) SBUtils.__Global.CloneArray(Value);
        }

        protected void SetDevMajor(byte[] Value)
        {
            FDevMajor = (byte[]) SBUtils.__Global.CloneArray(Value);
        }

        protected void SetDevMinor(byte[] Value)
        {
            FDevMinor = (byte[]) SBUtils.__Global.CloneArray(Value);
        }

        protected void SetPrefix(byte[] Value)
        {
            FPrefix = (byte[]) SBUtils.__Global.CloneArray(Value);
        }

        /// <summary>
        /// Starts every field at zero length, so SaveToBuffer on a fresh instance moves no field
        /// bytes into its 243-byte result.
        /// </summary>
        public TElUStarTarHeader() : base()
        {
            SBUtils.__Global.SetLength(ref FMagic, 0);
            SBUtils.__Global.SetLength(ref FUName, 0);
            SBUtils.__Global.SetLength(ref FGName, 0);
            SBUtils.__Global.SetLength(ref FDevMajor, 0);
            SBUtils.__Global.SetLength(ref FDevMinor, 0);
            SBUtils.__Global.SetLength(ref FPrefix, 0);
        }


        public override void Destroy()
        {
            SBUtils.__Global.ReleaseArray(ref FMagic);
            SBUtils.__Global.ReleaseArray(ref FUName);
            SBUtils.__Global.ReleaseArray(ref FGName);
            SBUtils.__Global.ReleaseArray(ref FDevMajor);
            SBUtils.__Global.ReleaseArray(ref FDevMinor);
            SBUtils.__Global.ReleaseArray(ref FPrefix);
            base.Destroy();
        }

        public void Assign(TElUStarTarHeader Source)
        {
            // The is test is false for null, so a null Source raises EElTarError here. For any
            // non-null argument of the declared type it passes.
            if (!(Source is TElUStarTarHeader))
            {
                throw new SBTarUtils.EElTarError("Invalid type cast");
            }

            // Each field is replaced by CloneArray of the source's field, the same path the
            // setters use.
            FMagic = (byte[]) SBUtils.__Global.CloneArray(Source.FMagic);
            FUName = (byte[]) SBUtils.__Global.CloneArray(Source.FUName);
            FGName = (byte[]) SBUtils.__Global.CloneArray(Source.FGName);
            FDevMajor = (byte[]) SBUtils.__Global.CloneArray(Source.FDevMajor);
            FDevMinor = (byte[]) SBUtils.__Global.CloneArray(Source.FDevMinor);
            FPrefix = (byte[]) SBUtils.__Global.CloneArray(Source.FPrefix);
        }

        public void AssignTo(TElUStarTarHeader Dest)
        {
            if (!(Dest is TElUStarTarHeader))
            {
                throw new SBTarUtils.EElTarError("Invalid type cast");
            }

            // Delegates to Dest.Assign, so the copy always runs in the destination's Assign with
            // this as the source.
            Dest.Assign(this);
        }

        /// <summary>
        /// Loads the instance data from a memory buffer.
        /// </summary>
        /// <param name="B">Buffer to load data from.</param>
        public void LoadFromBuffer(byte[] B)
        {
            // Sizes each field to its fixed width and then copies that many bytes from B at the
            // field's offset: magic 0, uname 8, gname 40, devmajor 72, devminor 80 and prefix 88,
            // ending at 88 + 155 = 243. B must hold at least 243 bytes counted from its own start.
            // These offsets are relative to B, not to the 512-byte block.
            SBUtils.__Global.SetLength(ref FMagic, 8);
            SBUtils.__Global.SBMove(B, 0, FMagic, 0, ((FMagic) != null) ? ((FMagic).Length) : 0);
            SBUtils.__Global.SetLength(ref FUName, 32);
            SBUtils.__Global.SBMove(B, 8, FUName, 0, ((FUName) != null) ? ((FUName).Length) : 0);
            SBUtils.__Global.SetLength(ref FGName, 32);
            SBUtils.__Global.SBMove(B, 40, FGName, 0, ((FGName) != null) ? ((FGName).Length) : 0);
            SBUtils.__Global.SetLength(ref FDevMajor, 8);
            SBUtils.__Global.SBMove(B, 72, FDevMajor, 0, ((FDevMajor) != null) ? ((FDevMajor).Length) : 0);
            SBUtils.__Global.SetLength(ref FDevMinor, 8);
            SBUtils.__Global.SBMove(B, 80, FDevMinor, 0, ((FDevMinor) != null) ? ((FDevMinor).Length) : 0);
            SBUtils.__Global.SetLength(ref FPrefix, 155);
            SBUtils.__Global.SBMove(B, 88, FPrefix, 0, ((FPrefix) != null) ? ((FPrefix).Length) : 0);
        }

        /// <summary>
        /// Gets the instance data as a memory buffer.
        /// </summary>
        public byte[] SaveToBuffer()
        {
            byte[] Result = null;
            // Result gets length 243, the end of the prefix slot. Each field is then copied at the
            // same offset LoadFromBuffer reads it from, using the field's current length.
            SBUtils.__Global.SetLength(ref Result, 0);
            SBUtils.__Global.SetLength(ref Result, 243);
            // Fields still empty from the constructor copy zero bytes, which leaves their slots as
            // SetLength produced them.
            SBUtils.__Global.SBMove(FMagic, 0, Result, 0, ((FMagic) != null) ? ((FMagic).Length) : 0);
            SBUtils.__Global.SBMove(FUName, 0, Result, 8, ((FUName) != null) ? ((FUName).Length) : 0);
            SBUtils.__Global.SBMove(FGName, 0, Result, 40, ((FGName) != null) ? ((FGName).Length) : 0);
            SBUtils.__Global.SBMove(FDevMajor, 0, Result, 72, ((FDevMajor) != null) ? ((FDevMajor).Length) : 0);
            SBUtils.__Global.SBMove(FDevMinor, 0, Result, 80, ((FDevMinor) != null) ? ((FDevMinor).Length) : 0);
            SBUtils.__Global.SBMove(FPrefix, 0, Result, 88, ((FPrefix) != null) ? ((FPrefix).Length) : 0);
            return Result;
        }

        /// <summary>
        /// Contains magic string.
        /// </summary>
        public byte[] Magic { get { return FMagic; } set { SetMagic(value); } }

        /// <summary>
        /// Contains user name string.
        /// </summary>
        public byte[] UName { get { return FUName; } set { SetUName(value); } }

        /// <summary>
        /// Contains group name string.
        /// </summary>
        public byte[] GName { get { return FGName; } set { SetGName(value); } }

        /// <summary>
        /// Contains device major number string.
        /// </summary>
        public byte[] DevMajor { get { return FDevMajor; } set { SetDevMajor(value); } }

        /// <summary>
        /// Contains device minor number string.
        /// </summary>
        public byte[] DevMinor { get { return FDevMinor; } set { SetDevMinor(value); } }

        /// <summary>
        /// Contains file name prefix.
        /// </summary>
        public byte[] Prefix { get { return FPrefix; } set { SetPrefix(value); } }
    }


    /// <summary>
    /// A component for handling TAR files entries.
    /// </summary>
    /// <remarks>
    /// This component is primarily a wrapper for TAR file entry header.
    /// </remarks>
    public class TElTarFileHeader : TSBDisposableBase
    {
        /// <summary>
        /// Constructs the object.
        /// </summary>
        public TElTarFileHeader() : base()
        {
            // Only the base header is created. UStar stays null until Assign or the UStar setter
            // supplies one, and HasUStar starts false to match.
            FBase = new TElBaseTarHeader();
            FHasUStar = false;
            FUStar = null;
            FLocalHeaderOffset = 0;
            // Defaults to 512, the size of one tar header block.
            FLocalHeaderSize = 512;
            FFileSize = 0;
        }

        /// <summary>
        /// Destroys the object.
        /// </summary>
        public override void Destroy()
        {
            // FreeAndNil takes an object by ref, and a C# ref argument must match the parameter
            // type exactly. Each field is therefore passed through an object temporary and cast
            // back afterwards.
            object Temp = FBase;
            SBUtils.__Global.FreeAndNil( ref Temp);
            FBase = (TElBaseTarHeader) Temp;
            // FUStar may be null, because it is only created on demand.
            if (FUStar != null)
            {
                Temp = FUStar;
                SBUtils.__Global.FreeAndNil( ref Temp);
                FUStar = (TElUStarTarHeader) Temp;
            }

            base.Destroy();
        }

        public void Assign(TElTarFileHeader Source)
        {
            // The is test is false for null, so a null Source raises EElTarError before any field
            // is touched.
            if (!(Source is TElTarFileHeader))
            {
                throw new SBTarUtils.EElTarError("Invalid type cast");
            }

            // FBase must be non-null on both sides, since the base header's own Assign clones
            // field by field.
            FBase.Assign(Source.FBase);
            FHasUStar = Source.FHasUStar;
            // When Source has no UStar instance, HasUStar is still copied, but this object's
            // existing FUStar, if any, is left as it was.
            if (Source.FUStar != null)
            {
                if (FUStar == null)
                {
                    // Created on demand so Assign can fill it. This object then owns the instance
                    // and frees it in Destroy.
                    FUStar = new TElUStarTarHeader();
                }

                FUStar.Assign(Source.FUStar);
            }

            // FLocalHeaderOffset and FLocalHeaderSize are not copied and keep this object's
            // values.
            FFileSize = Source.FFileSize;
        }

        public void AssignTo(TElTarFileHeader Dest)
        {
            if (!(Dest is TElTarFileHeader))
            {
                throw new SBTarUtils.EElTarError("Invalid type cast");
            }

            Dest.Assign(this);
        }

        /// <summary>
        /// Calculates the checksum for the file header.
        /// </summary>
        public long CalculateCheckSum()
        {
            int I;
            byte[] Buffer;
            long result = 0;
            // Serializes the base header to its 257-byte layout and sums its bytes as unsigned
            // values. Bytes 148 to 155, the checksum slot, count as eight spaces whatever
            // FCheckSum holds, so a stored checksum does not change the result.
            Buffer = FBase.SaveToBuffer();
            for (I = 0; I <= 147; I++)
            {
                result += (long) Buffer[I];
            }

            for (I = 148; I <= 155; I++)
            {
                // Adds 0x20 for each of the eight bytes, 8 * 32 = 256 in all. For example, a fresh
                // header whose other bytes are zero apart from the default TypeFlag 0x30 sums to
                // 256 + 48 = 304.
                result += SBUtils.__Global.BytesOfString(" ")[0];
            }
            {
                // Runs from 156 to the buffer's last index, which is 256 for the 257-byte layout.
                int stop__1 = ((Buffer) != null) ? ((Buffer).Length - 1) : -1;
                for (I = 156; I <= stop__1; I++)
                {
                    result += (long) Buffer[I];
                }
            }

            // HasUStar, not FUStar, decides whether the extension is summed, so HasUStar must only
            // be true while UStar is set. With a UStar header the sum covers 257 + 243 = 500
            // bytes, at most 500 * 255 = 127500, far inside a long.
            if (FHasUStar)
            {
                Buffer = FUStar.SaveToBuffer();
                if (Buffer != null)
                {
                    for (I = 0; I < Buffer.Length; I++)
                    {
                        result += (long) Buffer[I];
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// A reference to a TElBaseTarHeader instance.
        /// </summary>
        public TElBaseTarHeader Base { get { return FBase; } set { FBase = value; } }

        /// <summary>
        /// Indicates whether UStar header is available.
        /// </summary>
        public bool HasUStar { get { return FHasUStar; } set { FHasUStar = value; } }

        /// <summary>
        /// A reference to a TElUStarTarHeader instance.
        /// </summary>
        public TElUStarTarHeader UStar { get { return FUStar; } set { FUStar = value; } }

        /// <summary>
        /// Contains local header offset.
        /// </summary>
        public long LocalHeaderOffset { get { return FLocalHeaderOffset; } set { FLocalHeaderOffset = value; } }

        /// <summary>
        /// Contains local header size.
        /// </summary>
        public long LocalHeaderSize { get { return FLocalHeaderSize; } set { FLocalHeaderSize = value; } }

        /// <summary>
        /// Contains file size.
        /// </summary>
        public long FileSize { get { return FFileSize; } set { FFileSize = value; } }

        /// <summary>
        /// Destroy frees whatever FBase and FUStar reference this object holds, including instances
        /// handed to the Base and UStar setters. Those setters replace the reference without
        /// freeing the previous one.
        /// </summary>
        protected TElBaseTarHeader FBase;
        protected bool FHasUStar;
        protected TElUStarTarHeader FUStar;
        /// <summary>
        /// Only the constructor and the properties touch these three values. CalculateCheckSum and
        /// the buffer methods do not use them.
        /// </summary>
        protected long FLocalHeaderOffset;
        protected long FLocalHeaderSize;
        protected long FFileSize;
    }

    /// <summary>
    /// Holds the classic tar header fields as raw bytes over a 257-byte span: name 100, mode 8, uid
    /// 8, gid 8, size 12, mtime 12, checksum 8, typeflag 1 and linkname 100.
    /// </summary>
    public class TElBaseTarHeader : TSBDisposableBase
    {
        // Binary layout of TAR entity

        protected byte[] FName;
        protected byte[] FMode;
        protected byte[] FUID;
        protected byte[] FGID;
        protected byte[] FSize;
        protected byte[] FMTime;
        protected byte[] FCheckSum;
        protected byte[] FTypeFlag;
        protected byte[] FLinkName;

        protected void SetName(byte[] Value)
        {
            FName = (byte[]) SBUtils.__Global.CloneArray(Value);
        }

        protected void SetMode(byte[] Value)
        {
            FMode = (byte[]) SBUtils.__Global.CloneArray(Value);
        }

        protected void SetUID(byte[] Value)
        {
            FUID = (byte[]) SBUtils.__Global.CloneArray(Value);
        }

        protected void SetGID(byte[] Value)
        {
            FGID = (byte[]) SBUtils.__Global.CloneArray(Value);
        }

        protected void SetSize(byte[] Value)
        {
            FSize = (byte[]) SBUtils.__Global.CloneArray(Value);
        }

        protected void SetMTime(byte[] Value)
        {
            FMTime = (byte[]) SBUtils.__Global.CloneArray(Value);
        }

        protected void SetCheckSum(byte[] Value)
        {
            FCheckSum = (byte[]) SBUtils.__Global.CloneArray(Value);
        }

        protected void SetTypeFlag(byte[] Value)
        {
            FTypeFlag = (byte[]) SBUtils.__Global.CloneArray(Value);
        }

        protected void SetLinkName(byte[] Value)
        {
            FLinkName = (byte[]) SBUtils.__Global.CloneArray(Value);
        }

        public TElBaseTarHeader() : base()
        {
            SBUtils.__Global.SetLength(ref FName, 0);
            SBUtils.__Global.SetLength(ref FMode, 0);
            SBUtils.__Global.SetLength(ref FUID, 0);
            SBUtils.__Global.SetLength(ref FGID, 0);
            SBUtils.__Global.SetLength(ref FSize, 0);
            SBUtils.__Global.SetLength(ref FMTime, 0);
            SBUtils.__Global.SetLength(ref FCheckSum, 0);
            // TypeFlag is the only field that starts non-empty, as the single byte 0x30 (ASCII
            // '0'). So SaveToBuffer on a fresh instance still writes that byte at offset 156.
            SBUtils.__Global.SetLength(ref FTypeFlag, 1);
            FTypeFlag[0] = 0x30;
            SBUtils.__Global.SetLength(ref FLinkName, 0);
        }


        public override void Destroy()
        {
            SBUtils.__Global.ReleaseArray(ref FName);
            SBUtils.__Global.ReleaseArray(ref FMode);
            SBUtils.__Global.ReleaseArray(ref FUID);
            SBUtils.__Global.ReleaseArray(ref FGID);
            SBUtils.__Global.ReleaseArray(ref FSize);
            SBUtils.__Global.ReleaseArray(ref FMTime);
            SBUtils.__Global.ReleaseArray(ref FCheckSum);
            SBUtils.__Global.ReleaseArray(ref FTypeFlag);
            SBUtils.__Global.ReleaseArray(ref FLinkName);
            base.Destroy();
        }

        public void Assign(TElBaseTarHeader Source)
        {
            // The is test is false for null, so a null Source raises EElTarError instead of
            // reaching the clones.
            if (!(Source is TElBaseTarHeader))
            {
                throw new SBTarUtils.EElTarError("Invalid type cast");
            }

            FName = (byte[]) SBUtils.__Global.CloneArray(Source.FName);
            FMode = (byte[]) SBUtils.__Global.CloneArray(Source.FMode);
            FUID = (byte[]) SBUtils.__Global.CloneArray(Source.FUID);
            FGID = (byte[]) SBUtils.__Global.CloneArray(Source.FGID);
            FSize = (byte[]) SBUtils.__Global.CloneArray(Source.FSize);
            FMTime = (byte[]) SBUtils.__Global.CloneArray(Source.FMTime);
            FCheckSum = (byte[]) SBUtils.__Global.CloneArray(Source.FCheckSum);
            FTypeFlag = (byte[]) SBUtils.__Global.CloneArray(Source.FTypeFlag);
            FLinkName = (byte[]) SBUtils.__Global.CloneArray(Source.FLinkName);
        }

        public void AssignTo(TElBaseTarHeader Dest)
        {
            if (!(Dest is TElBaseTarHeader))
            {
                throw new SBTarUtils.EElTarError("Invalid type cast");
            }

            // Delegates to Dest.Assign, so copying always runs in the destination's Assign with
            // this as the source.
            Dest.Assign(this);
        }

        /// <summary>
        /// Loads the instance data from a memory buffer.
        /// </summary>
        /// <param name="Buf">Buffer to load data from.</param>
        public void LoadFromBuffer(byte[] Buf)
        {
            // Slices Buf at name 0, mode 100, uid 108, gid 116, size 124, mtime 136, checksum 148,
            // typeflag 156 and linkname 157, ending at 157 + 100 = 257. Buf must hold that many
            // bytes from its start, and nothing past 257 is read here.
            SBUtils.__Global.SetLength(ref FName, 100);
            SBUtils.__Global.SBMove(Buf, 0, FName, 0, ((FName) != null) ? ((FName).Length) : 0);
            SBUtils.__Global.SetLength(ref FMode, 8);
            SBUtils.__Global.SBMove(Buf, 100, FMode, 0, ((FMode) != null) ? ((FMode).Length) : 0);
            SBUtils.__Global.SetLength(ref FUID, 8);
            SBUtils.__Global.SBMove(Buf, 108, FUID, 0, ((FUID) != null) ? ((FUID).Length) : 0);
            SBUtils.__Global.SetLength(ref FGID, 8);
            SBUtils.__Global.SBMove(Buf, 116, FGID, 0, ((FGID) != null) ? ((FGID).Length) : 0);
            SBUtils.__Global.SetLength(ref FSize, 12);
            SBUtils.__Global.SBMove(Buf, 124, FSize, 0, ((FSize) != null) ? ((FSize).Length) : 0);
            SBUtils.__Global.SetLength(ref FMTime, 12);
            SBUtils.__Global.SBMove(Buf, 136, FMTime, 0, ((FMTime) != null) ? ((FMTime).Length) : 0);
            SBUtils.__Global.SetLength(ref FCheckSum, 8);
            // The stored checksum bytes are kept as read. Because CalculateCheckSum ignores them,
            // the two can be compared to check a loaded block.
            SBUtils.__Global.SBMove(Buf, 148, FCheckSum, 0, ((FCheckSum) != null) ? ((FCheckSum).Length) : 0);
            SBUtils.__Global.SetLength(ref FTypeFlag, 1);
            SBUtils.__Global.SBMove(Buf, 156, FTypeFlag, 0, ((FTypeFlag) != null) ? ((FTypeFlag).Length) : 0);
            SBUtils.__Global.SetLength(ref FLinkName, 100);
            SBUtils.__Global.SBMove(Buf, 157, FLinkName, 0, ((FLinkName) != null) ? ((FLinkName).Length) : 0);
        }

        /// <summary>
        /// Gets the instance data as a memory buffer.
        /// </summary>
        public byte[] SaveToBuffer()
        {
            byte[] Result = null;
            SBUtils.__Global.SetLength(ref Result, 0);
            // Sized to 257 bytes, the end of the link name slot. CalculateCheckSum relies on this
            // length for its fixed 148 to 155 slot and for where its last loop stops.
            SBUtils.__Global.SetLength(ref Result, 257);
            SBUtils.__Global.SBMove(FName, 0, Result, 0, ((FName) != null) ? ((FName).Length) : 0);
            SBUtils.__Global.SBMove(FMode, 0, Result, 100, ((FMode) != null) ? ((FMode).Length) : 0);
            SBUtils.__Global.SBMove(FUID, 0, Result, 108, ((FUID) != null) ? ((FUID).Length) : 0);
            SBUtils.__Global.SBMove(FGID, 0, Result, 116, ((FGID) != null) ? ((FGID).Length) : 0);
            SBUtils.__Global.SBMove(FSize, 0, Result, 124, ((FSize) != null) ? ((FSize).Length) : 0);
            SBUtils.__Global.SBMove(FMTime, 0, Result, 136, ((FMTime) != null) ? ((FMTime).Length) : 0);
            // Whatever FCheckSum holds is written here. A new checksum has to be set through
            // CheckSum before saving for the output to carry it.
            SBUtils.__Global.SBMove(FCheckSum, 0, Result, 148, ((FCheckSum) != null) ? ((FCheckSum).Length) : 0);
            SBUtils.__Global.SBMove(FTypeFlag, 0, Result, 156, ((FTypeFlag) != null) ? ((FTypeFlag).Length) : 0);
            SBUtils.__Global.SBMove(FLinkName, 0, Result, 157, ((FLinkName) != null) ? ((FLinkName).Length) : 0);
            return Result;
        }

        /// <summary>
        /// Contains file name.
        /// </summary>
        public byte[] Name { get { return FName; } set { SetName(value); } }

        /// <summary>
        /// Contains file mode string.
        /// </summary>
        public byte[] Mode { get { return FMode; } set { SetMode(value); } }

        /// <summary>
        /// Contains UID string.
        /// </summary>
        public byte[] UID { get { return FUID; } set { SetUID(value); } }

        /// <summary>
        /// Contains GID string.
        /// </summary>
        public byte[] GID { get { return FGID; } set { SetGID(value); } }

        /// <summary>
        /// Contains size string.
        /// </summary>
        public byte[] Size { get { return FSize; } set { SetSize(value); } }

        /// <summary>
        /// Contains modification time string.
        /// </summary>
        public byte[] MTime { get { return FMTime; } set { SetMTime(value); } }

        /// <summary>
        /// Contains checksum string.
        /// </summary>
        public byte[] CheckSum { get { return FCheckSum; } set { SetCheckSum(value); } }

        /// <summary>
        /// Contains type flags string.
        /// </summary>
        public byte[] TypeFlag { get { return FTypeFlag; } set { SetTypeFlag(value); } }

        /// <summary>
        /// Contains link name.
        /// </summary>
        public byte[] LinkName { get { return FLinkName; } set { SetLinkName(value); } }
    }
}
