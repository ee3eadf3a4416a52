/*
 * Supplies record-type and header-size constants, a persist directory entry that packs an item
 * count and an identifier into one 32-bit value, and the TElOfficeWordFIB container, which chains
 * a fixed base, count-prefixed byte blocks and an offset table. It also provides little-endian
 * integer-to-buffer helpers and a byte reverser. TElOfficeWordFIB delegates to its owned
 * TElOfficeWordFIBBase and TElOfficeWordFIBRgFcLcb objects and reads its raw blocks between them,
 * so its read and write orders must stay identical.
 */
using System;
using System.IO;
using SBOfficeCommon;

namespace SBOfficeBinaryCore
{
    public partial class __Global
    {
        public const int SB_OFFICE_WORKBOOK_RECORD_INFO_SIZE                 = 0x04;

        public const int SB_OFFICE_WORKBOOK_RECORD_TYPE_BOF                  = 0x0809;
        public const int SB_OFFICE_WORKBOOK_RECORD_TYPE_BOUND_SHEET8         = 0x0085;
        public const int SB_OFFICE_WORKBOOK_RECORD_TYPE_EOF                  = 0x000A;
        public const int SB_OFFICE_WORKBOOK_RECORD_TYPE_EXT_SST              = 0x00FF;
        public const int SB_OFFICE_WORKBOOK_RECORD_TYPE_FILE_LOCK            = 0x0195;
        public const int SB_OFFICE_WORKBOOK_RECORD_TYPE_FILE_PASS            = 0x002F;
        public const int SB_OFFICE_WORKBOOK_RECORD_TYPE_INDEX                = 0x020B;
        public const int SB_OFFICE_WORKBOOK_RECORD_TYPE_INTERFACE_HDR        = 0x00E1;
        public const int SB_OFFICE_WORKBOOK_RECORD_TYPE_RRD_HEAD             = 0x0138;
        public const int SB_OFFICE_WORKBOOK_RECORD_TYPE_RRD_INFO             = 0x0196;
        public const int SB_OFFICE_WORKBOOK_RECORD_TYPE_USR_EXCL             = 0x0194;
        public const int SB_OFFICE_WORKBOOK_RECORD_TYPE_WRITE_ACCESS         = 0x005C;
        public const int SB_OFFICE_WORKBOOK_RECORD_TYPE_WRITE_PROTECT        = 0x0086;

        public const int SB_OFFICE_WORKBOOK_ENCRYPTION_TYPE_XOR_OBFUSCATION  = 0;
        public const int SB_OFFICE_WORKBOOK_ENCRYPTION_TYPE_RC4              = 1;

        public const int SB_OFFICE_POWERPOINT_RECORD_HEADER_SIZE             = 8;
        public const int SB_OFFICE_ART_RECORD_HEADER_SIZE                    = 8;

        public const int SB_OFFICE_POWERPOINT_RECORD_TYPE_USER_EDIT_ATOM                     = 0x0FF5;
        public const int SB_OFFICE_POWERPOINT_RECORD_TYPE_PERSIST_DIRECTORY_ATOM             = 0x1772;
        public const int SB_OFFICE_POWERPOINT_RECORD_TYPE_CRYPT_SESSION10_CONTAINER          = 0x2EF4;
    };

    /// <summary>
    /// Describes the PowerPoint PersistDirectoryEntry record and serves as a complex type that maps information about how various PowerPoint structures are stored in the file.
    /// </summary>
    public class TElOfficePowerPointPersistDirectoryEntry : TElOfficeBinaryObject
    {
        uint FPersistId;
        /// <summary>
        /// One offset per persist object, starting at PersistId; the array length is the count
        /// packed into the first 32-bit value.
        /// </summary>
        uint[] FPersistOffsets;

        void SetPersistOffsets(uint[] Value)
        {
            FPersistOffsets = SBUtils.__Global.CloneArray(Value);
        }


        public TElOfficePowerPointPersistDirectoryEntry() : base()
        {
            SBUtils.__Global.SetLength(ref FPersistOffsets, 0);
            FPersistId = 0;
        }

        public override void Destroy()
        {
            SBUtils.__Global.ReleaseArray(ref FPersistOffsets);

            base.Destroy();
        }

        /// <summary>
        /// The first 32-bit value holds the offset count in its top 12 bits and the first persist
        /// identifier in the low 20 bits. For example, 0x00300005 gives 3 offsets and identifier 5,
        /// after which 12 bytes of offsets are read.
        /// </summary>
        public override void LoadFromStream(Stream Stream)
        {
            byte[] buf = null;

            if (Stream == null)
                throw new EElOfficeReadError(733956,
                    "No Stream Available");

            FPersistId = ReadUInt32(Stream);
            // Shifting by 20 leaves at most 12 bits, a count of up to 4095, which fits the ushort.
            ushort persistOffsetsCount = (ushort)(FPersistId >> 20);
            FPersistId &= 0xFFFFF;

            SBUtils.__Global.SetLength(ref FPersistOffsets, (int)(persistOffsetsCount));

            // Four bytes for each 32-bit offset.
            SBUtils.__Global.SetLength(ref buf, (int)(FPersistOffsets == null ? 0 : FPersistOffsets.Length) * 4);
            try
            {
                int count = Stream.Read(buf, 0, buf == null ? 0 : buf.Length);
                if (count != (buf == null ? 0 : buf.Length))
                    throw new EElOfficeReadError(733954,
                        "Failed to read value");

                // Convert bytes to UInt32s
                SBUtils.__Global.SBMove(buf, 0, FPersistOffsets, 0, buf == null ? 0 : buf.Length);
            }
            finally
            {
                // The temporary buffer is released whether the read succeeds or throws.
                SBUtils.__Global.ReleaseArray(ref buf);
            }
        }

        /// <summary>
        /// Writes the count in the top 12 bits and the persist id in the low 20 bits, then the
        /// offsets, as LoadFromStream reads them.
        /// </summary>
        public override void SaveToStream(Stream Stream)
        {
            if (Stream == null)
                throw new EElOfficeWriteError(733956,
                    "No Stream Available");

            int Count = FPersistOffsets == null ? 0 : FPersistOffsets.Length;
            // Example: 3 offsets with identifier 5 give (3 << 20) | 5 = 0x00300005.
            GetBytes32(Stream, ((uint)Count << 20) | (FPersistId & 0xFFFFF));
            for (int i = 0; i < Count; i++)
                GetBytes32(Stream, FPersistOffsets[i]);
        }

        /// <summary>
        /// The persist object identifier of the first entry
        /// </summary>
        public uint PersistId
        {
            get
            {
                return FPersistId;
            }
            set
            {
                FPersistId = value;
            }
        }

        /// <summary>
        /// The offsets of the persist objects.
        /// </summary>
        public uint[] PersistOffsets
        {
            get
            {
                return FPersistOffsets;
            }
            set
            {
                SetPersistOffsets(value);
            }
        }
    }

    /// <summary>
    /// Contains information about files in Word documents
    /// </summary>
    public class TElOfficeWordFIB : TElOfficeBinaryObject
    {
        TElOfficeWordFIBBase FFIBBase;
        /// <summary>
        /// The raw blocks are kept as bytes; their lengths come from 16-bit counts of 2-byte or
        /// 4-byte items.
        /// </summary>
        byte[] FFIBRgW;
        byte[] FFIBRgLw;
        TElOfficeWordFIBRgFcLcb FFIBRgFcLcb;
        byte[] FFIBRgCswNew;


        /// <summary>
        /// Creates the two owned sub-objects that Destroy later frees; the raw blocks start empty.
        /// </summary>
        public TElOfficeWordFIB() : base()
        {
            FFIBBase = new TElOfficeWordFIBBase();
            FFIBRgFcLcb = new TElOfficeWordFIBRgFcLcb();
            SBUtils.__Global.SetLength(ref FFIBRgW, 0);
            SBUtils.__Global.SetLength(ref FFIBRgLw, 0);
            SBUtils.__Global.SetLength(ref FFIBRgCswNew, 0);
        }

        public override void Destroy()
        {
            object __tmpFFIBBase = FFIBBase;
            object __tmpFFIBRgFcLcb = FFIBRgFcLcb;
            SBUtils.__Global.FreeAndNil(ref __tmpFFIBBase);
            FFIBBase = (TElOfficeWordFIBBase)(__tmpFFIBBase);
            SBUtils.__Global.FreeAndNil(ref __tmpFFIBRgFcLcb);
            FFIBRgFcLcb = (TElOfficeWordFIBRgFcLcb)(__tmpFFIBRgFcLcb);
            SBUtils.__Global.ReleaseArray(ref FFIBRgW);
            SBUtils.__Global.ReleaseArray(ref FFIBRgLw);
            SBUtils.__Global.ReleaseArray(ref FFIBRgCswNew);

            base.Destroy();
        }


        /// <summary>
        /// Fixed-length portion of the
        /// Fib structure
        /// </summary>
        public TElOfficeWordFIBBase FIBBase
        {
            get
            {
                return FFIBBase;
            }
        }
        /// <summary>
        /// 64-bit values giving the file
        /// offset and size, in bytes, of
        /// various parts of the Word
        /// Document file that are relevant
        /// for the conversion
        /// </summary>
        public TElOfficeWordFIBRgFcLcb FIBRgFcLcb
        {
            get
            {
                return FFIBRgFcLcb;
            }
        }


        /// <summary>
        /// Reads the blocks in the order SaveToStream writes them; each variable-length block is
        /// preceded by its 16-bit element count.
        /// </summary>
        public override void LoadFromStream(Stream Stream)
        {
            if (Stream == null)
                throw new EElOfficeReadError(733956,
                    "No Stream Available");

            FFIBBase.LoadFromStream(Stream);
            // A count of 14 two-byte items reads 28 bytes.
            FFIBRgW = ReadBlock(Stream, ReadUInt16(Stream) * 2);
            // Items here are four bytes each, so a count of 22 reads 88 bytes.
            FFIBRgLw = ReadBlock(Stream, ReadUInt16(Stream) * 4);
            FFIBRgFcLcb.LoadFromStream(Stream);
            FFIBRgCswNew = ReadBlock(Stream, ReadUInt16(Stream) * 2);
        }

        /// <summary>
        /// Throws on any short read; a Size of 0 returns an empty array without consuming data.
        /// </summary>
        private static byte[] ReadBlock(Stream Stream, int Size)
        {
            byte[] Result = new byte[Size];
            if (Stream.Read(Result, 0, Size) != Size)
                throw new EElOfficeReadError(733954,
                    "Failed to read value");
            return Result;
        }

        public override void SaveToStream(Stream Stream)
        {
            if (Stream == null)
                throw new EElOfficeWriteError(733956,
                    "No Stream Available");

            FFIBBase.SaveToStream(Stream);

            // Counts are written by shifting the byte length back, matching the multipliers in
            // LoadFromStream: 28 bytes >> 1 gives 14, and 88 bytes >> 2 gives 22.
            GetBytes16(Stream, (ushort)((FFIBRgW == null ? 0 : FFIBRgW.Length) >> 1));
            Stream.Write(FFIBRgW, 0, FFIBRgW == null ? 0 : FFIBRgW.Length);
            GetBytes16(Stream, (ushort)((FFIBRgLw == null ? 0 : FFIBRgLw.Length) >> 2));
            Stream.Write(FFIBRgLw, 0, FFIBRgLw == null ? 0 : FFIBRgLw.Length);
            FFIBRgFcLcb.SaveToStream(Stream);
            GetBytes16(Stream, (ushort)((FFIBRgCswNew == null ? 0 : FFIBRgCswNew.Length) >> 1));
            Stream.Write(FFIBRgCswNew, 0, FFIBRgCswNew == null ? 0 : FFIBRgCswNew.Length);
        }
    };

    public partial class __Global
    {
        public const ushort SB_OFFICE_WORD_DOCUMENT_FIB_BASE_FLAG_ENCRYPTED = 0x100;
        public const ushort SB_OFFICE_WORD_DOCUMENT_FIB_BASE_FLAG_OBFUSCATED = 0x8000;
        public const ushort SB_OFFICE_WORD_DOCUMENT_FIB_BASE_FLAG_WHICH_TABLE_STREAM = 0x200;

        /// <summary>
        /// Writes Value low byte first, starting at Index; 0x12345678 at index 0 gives the bytes 78
        /// 56 34 12. A null buffer counts as length 0, so it fails the size check.
        /// </summary>
        public static void Int32ToBuffer(ref byte[] Buffer, int Index, int Value)
        {
            if ((Buffer == null ? 0 : Buffer.Length) < Index + 4)
                throw new EElOfficeError(733953,
                    "Output buffer too small");

            Buffer[Index] = (byte)Value;
            Buffer[Index + 1] = (byte)(Value >> 8);
            Buffer[Index + 2] = (byte)(Value >> 16);
            Buffer[Index + 3] = (byte)(Value >> 24);
        }

        /// <summary>
        /// Same little-endian layout for an unsigned value; the buffer needs at least Index + 4
        /// bytes.
        /// </summary>
        public static void UInt32ToBuffer(ref byte[] Buffer, int Index, uint Value)
        {
            if ((Buffer == null ? 0 : Buffer.Length) < Index + 4)
                throw new EElOfficeError(733953,
                    "Output buffer too small");

            Buffer[Index] = (byte)Value;
            Buffer[Index + 1] = (byte)(Value >> 8);
            Buffer[Index + 2] = (byte)(Value >> 16);
            Buffer[Index + 3] = (byte)(Value >> 24);
        }

        /// <summary>
        /// Eight bytes, low byte first; 0x0102030405060708 produces 08 07 06 05 04 03 02 01.
        /// </summary>
        public static void Int64ToBuffer(ref byte[] Buffer, int Index, long Value)
        {
            if ((Buffer == null ? 0 : Buffer.Length) < Index + 8)
                throw new EElOfficeError(733953,
                    "Output buffer too small");

            Buffer[Index] = (byte)Value;
            Buffer[Index + 1] = (byte)(Value >> 8);
            Buffer[Index + 2] = (byte)(Value >> 16);
            Buffer[Index + 3] = (byte)(Value >> 24);
            Buffer[Index + 4] = (byte)(Value >> 32);
            Buffer[Index + 5] = (byte)(Value >> 40);
            Buffer[Index + 6] = (byte)(Value >> 48);
            Buffer[Index + 7] = (byte)(Value >> 56);
        }

        /// <summary>
        /// Returns a new array with the bytes in reverse order and leaves the input unchanged; {1,
        /// 2, 3} becomes {3, 2, 1}. For null input the result is set to length 0 and the loop is
        /// skipped.
        /// </summary>
        internal static byte[] ReverseBuffer(byte[] Buffer)
        {
            int length = Buffer == null ? 0 : Buffer.Length;
            byte[] tmpBuffer = null;

            int i;

            SBUtils.__Global.SetLength(ref tmpBuffer, length);

            if (Buffer != null)
            {
                for (i = 0; i < Buffer.Length; i++)
                {
                    // length counts down from the end, so index i receives the byte at Length - 1
                    // - i.
                    length--;
                    tmpBuffer[i] = Buffer[length];
                }
            }

            return tmpBuffer;
        }
    };
}
