/*
 * Defines the error type raised by the PGP SFX maker and a set of structs whose field order and
 * byte offsets follow the 32-bit PE/COFF NT headers. Each header struct converts between its
 * fields and a byte array at fixed offsets, using BitConverter, which works in the host's byte
 * order. TImageNtHeaders is the entry point. Its Load reads 248 bytes from a stream and hands
 * slices to TImageFileHeader and TImageOptionalHeader, and the optional header in turn loads its
 * 16 TImageDataDirectory entries. Its Save writes the 4-byte signature first, then a 244-byte
 * buffer filled by the two nested headers.
 */
using SBUtils;
using System;
using System.IO;
using System.Text;
using SBConstants;
using SBBaseClasses;

namespace SBPGPSFX
{
    /// <summary>
    /// Error type for the SFX maker. Each constructor passes its arguments unchanged to the
    /// matching ESecureBlackboxError constructor, so how codes and format parameters turn into a
    /// message is decided entirely by the base class.
    /// </summary>
    public class EElPGPSFXMakerError : ESecureBlackboxError
    {
        public EElPGPSFXMakerError(string AMessage) : base(AMessage)
        {
        }

        public EElPGPSFXMakerError(int AErrorCode, string AMessage) : base(AErrorCode, AMessage)
        {
        }

        public EElPGPSFXMakerError(int AErrorCode, int ASupplErrorCode, string AMessage) : base(AErrorCode, ASupplErrorCode, AMessage)
        {
        }

        public EElPGPSFXMakerError(int AErrorCode, string AMessage, Exception InnerException) : base(AErrorCode, AMessage, InnerException)
        {
        }

        public EElPGPSFXMakerError(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage) : base(AErrorCode, AMessage, AInsertErrorCodeToMessage)
        {
        }

        public EElPGPSFXMakerError(int AErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, AMessageFormat, Param1)
        {
        }

        public EElPGPSFXMakerError(int AErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, AMessageFormat, Param1)
        {
        }

        public EElPGPSFXMakerError(int AErrorCode, string AMessageFormat, string Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
        {
        }

        public EElPGPSFXMakerError(int AErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
        {
        }

        public EElPGPSFXMakerError(int AErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
        {
        }

        public EElPGPSFXMakerError(int AErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
        {
        }

        public EElPGPSFXMakerError(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
        {
        }

        public EElPGPSFXMakerError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
        {
        }

        public EElPGPSFXMakerError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4)
        {
        }

        public EElPGPSFXMakerError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
        {
        }

        public EElPGPSFXMakerError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
        {
        }

        public EElPGPSFXMakerError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
        {
        }

        public EElPGPSFXMakerError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
        {
        }

        public EElPGPSFXMakerError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
        {
        }
    }

    /// <summary>
    /// 20-byte record laid out as 2+2+4+4+4+2+2 bytes. Load and Save use the same offsets (0, 2, 4,
    /// 8, 12, 16, 18), so saving then loading at the same index gives back the same field values.
    /// </summary>
    internal struct TImageFileHeader
    {
        /// <summary>
        /// Also used by TImageNtHeaders: the optional header starts at 4 + 20 = 24 when loading,
        /// and the save buffer is 20 + 224 = 244 bytes.
        /// </summary>
        public static int Size = 20;

        public ushort Machine;
        public ushort NumberOfSections;
        public uint TimeDateStamp;
        public uint PointerToSymbolTable;
        public uint NumberOfSymbols;
        public ushort SizeOfOptionalHeader;
        public ushort Characteristics;

        /// <summary>
        /// Runs for an explicit new TImageFileHeader(). It does not run for
        /// default(TImageFileHeader) or for struct fields and array slots that are created zeroed,
        /// although those end up all zero anyway.
        /// </summary>
        public TImageFileHeader ()
        {
            Machine = 0;
            NumberOfSections = 0;
            TimeDateStamp = 0;
            PointerToSymbolTable = 0;
            NumberOfSymbols = 0;
            SizeOfOptionalHeader = 0;
            Characteristics = 0;
        }    
            
        /// <summary>
        /// Buffer must hold at least StartIndex + 20 bytes, or BitConverter throws an out-of-range
        /// exception on the first field that does not fit.
        /// </summary>
        public void Load(byte[] Buffer, int StartIndex)
        {
            Machine = BitConverter.ToUInt16(Buffer, StartIndex);
            NumberOfSections = BitConverter.ToUInt16(Buffer, StartIndex + 2);
            TimeDateStamp = BitConverter.ToUInt32(Buffer, StartIndex + 4);
            PointerToSymbolTable = BitConverter.ToUInt32(Buffer, StartIndex + 8);
            NumberOfSymbols = BitConverter.ToUInt32(Buffer, StartIndex + 12);
            SizeOfOptionalHeader = BitConverter.ToUInt16(Buffer, StartIndex + 16);
            Characteristics = BitConverter.ToUInt16(Buffer, StartIndex + 18);
        }
        
        /// <summary>
        /// Each field's bytes come from BitConverter.GetBytes, and exactly the field's width is
        /// copied (2 or 4 bytes). Buffer needs room for 20 bytes from StartIndex, otherwise
        /// BlockCopy throws ArgumentException.
        /// </summary>
        public void Save(byte[] Buffer, int StartIndex)
        {
            byte[] B;

            try
            {
                B = BitConverter.GetBytes(Machine);
                System.Buffer.BlockCopy(B, 0, Buffer, StartIndex, 2);
                B = BitConverter.GetBytes(NumberOfSections);
                System.Buffer.BlockCopy(B, 0, Buffer, StartIndex + 2, 2);
                B = BitConverter.GetBytes(TimeDateStamp);
                System.Buffer.BlockCopy(B, 0, Buffer, StartIndex + 4, 4);
                B = BitConverter.GetBytes(PointerToSymbolTable);
                System.Buffer.BlockCopy(B, 0, Buffer, StartIndex + 8, 4);
                B = BitConverter.GetBytes(NumberOfSymbols);
                System.Buffer.BlockCopy(B, 0, Buffer, StartIndex + 12, 4);
                B = BitConverter.GetBytes(SizeOfOptionalHeader);
                System.Buffer.BlockCopy(B, 0, Buffer, StartIndex + 16, 2);
                B = BitConverter.GetBytes(Characteristics);
                System.Buffer.BlockCopy(B, 0, Buffer, StartIndex + 18, 2);
            }
            finally
            {
                B = null;
            }
        }
    }

    /// <summary>
    /// 8-byte pair: a 4-byte address at offset 0 and a 4-byte size at offset 4.
    /// TImageOptionalHeader keeps 16 of these back to back.
    /// </summary>
    internal struct TImageDataDirectory
    {
        public static int Size = 8;

        public uint VirtualAddress;
        public uint TableSize;

        public TImageDataDirectory ()
        {
            VirtualAddress = 0;
            TableSize = 0;
        }

        /// <summary>
        /// Needs StartIndex + 8 bytes in Buffer.
        /// </summary>
        public void Load(byte[] Buffer, int StartIndex)
        {
            VirtualAddress = BitConverter.ToUInt32(Buffer, StartIndex);
            TableSize = BitConverter.ToUInt32(Buffer, StartIndex + 4);
        }
        /// <summary>
        /// Writes the same two 4-byte values at offsets 0 and 4 that Load reads, so the two methods
        /// mirror each other.
        /// </summary>
        public void Save(byte[] Buffer, int StartIndex)
        {
            byte[] B;

            try
            {
                B = BitConverter.GetBytes(VirtualAddress);
                System.Buffer.BlockCopy(B, 0, Buffer, StartIndex, 4);
                B = BitConverter.GetBytes(TableSize);
                System.Buffer.BlockCopy(B, 0, Buffer, StartIndex + 4, 4);
            }
            finally
            {
                B = null;
            }
        }
    }

    internal partial struct TImageOptionalHeader
    {
        /// <summary>
        /// 224 = 96 bytes of fixed fields + 16 data directories × 8 bytes.
        /// </summary>
        public static int Size = 224;

        public ushort Magic;          

        /*Standard part*/
        public byte MajorLinkerVersion;
        public byte MinorLinkerVersion;
        public uint SizeOfCode;
        public uint SizeOfInitializedData;
        public uint SizeOfUninitializedData;
        public uint AddressOfEntryPoint;
        public uint BaseOfCode;
        public uint BaseOfData;                               //this part only for 32 bit
        /*NT additional fields*/
        public uint ImageBase;
        public uint SectionAlignment;
        public uint FileAlignment;
        public ushort MajorOperatingSystemVersion;
        public ushort MinorOperatingSystemVersion;
        public ushort MajorImageVersion;
        public ushort MinorImageVersion;
        public ushort MajorSubsystemVersion;
        public ushort MinorSubsystemVersion;
        public uint Win32VersionValue;
        public uint SizeOfImage;
        public uint SizeOfHeaders;
        public uint CheckSum;
        public ushort Subsystem;
        public ushort DllCharacteristics;
        public uint SizeOfStackReserve;
        public uint SizeOfStackCommit;
        public uint SizeOfHeapReserve;
        public uint SizeOfHeapCommit;
        public uint LoaderFlags;
        public uint NumberOfRvaAndSizes;

        /// <summary>
        /// Arrays are reference types, so copying a TImageOptionalHeader value, by assignment or by
        /// passing it by value, shares this one array. Loading through one copy changes the
        /// directory entries that every copy sees.
        /// </summary>
        public TImageDataDirectory[] DataDirectory;

        /// <summary>
        /// Load indexes DataDirectory[0..15] without allocating, so it depends on this constructor.
        /// A default(TImageOptionalHeader) has a null DataDirectory, and Load on it throws
        /// NullReferenceException.
        /// </summary>
        public TImageOptionalHeader ()
        {
            DataDirectory = new TImageDataDirectory[16];

            Magic = 0;
            MajorLinkerVersion = 0;
            MinorLinkerVersion = 0;
            SizeOfCode = 0;
            SizeOfInitializedData = 0;
            SizeOfUninitializedData = 0;
            AddressOfEntryPoint = 0;
            BaseOfCode = 0;
            BaseOfData = 0;
            ImageBase = 0;
            SectionAlignment = 0;
            FileAlignment = 0;
            MajorOperatingSystemVersion = 0;
            MinorOperatingSystemVersion = 0;
            MajorImageVersion = 0;
            MinorImageVersion = 0;
            MajorSubsystemVersion = 0;
            MinorSubsystemVersion = 0;
            Win32VersionValue = 0;
            SizeOfImage = 0;
            SizeOfHeaders = 0;
            CheckSum = 0;
            Subsystem = 0;
            DllCharacteristics = 0;
            SizeOfStackReserve = 0;
            SizeOfStackCommit = 0;
            SizeOfHeapReserve = 0;
            SizeOfHeapCommit = 0;
            LoaderFlags = 0;
            NumberOfRvaAndSizes = 0;

            DataDirectory = new TImageDataDirectory[16];
            for (int I = 0; I <= 15; I++)
                DataDirectory[I] = new TImageDataDirectory();
        }

        /// <summary>
        /// Magic is stored but never examined. Every field is read at its fixed 32-bit-layout
        /// offset, so Buffer must hold StartIndex + 224 bytes.
        /// </summary>
        public void Load(byte[] Buffer, int StartIndex)
        {
            Magic = BitConverter.ToUInt16(Buffer, StartIndex);
            // The linker versions are single bytes at +2 and +3, read directly rather than through
            // BitConverter, so byte order does not matter for them.
            MajorLinkerVersion = Buffer[StartIndex + 2];
            MinorLinkerVersion = Buffer[StartIndex + 3];
            SizeOfCode = BitConverter.ToUInt32(Buffer, StartIndex + 4);
            SizeOfInitializedData = BitConverter.ToUInt32(Buffer, StartIndex + 8);
            SizeOfUninitializedData = BitConverter.ToUInt32(Buffer, StartIndex + 12);
            AddressOfEntryPoint = BitConverter.ToUInt32(Buffer, StartIndex + 16);
            BaseOfCode = BitConverter.ToUInt32(Buffer, StartIndex + 20);
            BaseOfData = BitConverter.ToUInt32(Buffer, StartIndex + 24);
            // ImageBase is read as a 4-byte value at +28, right after the 4-byte BaseOfData at
            // +24. Later offsets assume this layout.
            ImageBase = BitConverter.ToUInt32(Buffer, StartIndex + 28);
            SectionAlignment = BitConverter.ToUInt32(Buffer, StartIndex + 32);
            FileAlignment = BitConverter.ToUInt32(Buffer, StartIndex + 36);
            MajorOperatingSystemVersion = BitConverter.ToUInt16(Buffer, StartIndex + 40);
            MinorOperatingSystemVersion = BitConverter.ToUInt16(Buffer, StartIndex + 42);
            MajorImageVersion = BitConverter.ToUInt16(Buffer, StartIndex + 44);
            MinorImageVersion = BitConverter.ToUInt16(Buffer, StartIndex + 46);
            MajorSubsystemVersion = BitConverter.ToUInt16(Buffer, StartIndex + 48);
            MinorSubsystemVersion = BitConverter.ToUInt16(Buffer, StartIndex + 50);
            Win32VersionValue = BitConverter.ToUInt32(Buffer, StartIndex + 52);
            SizeOfImage = BitConverter.ToUInt32(Buffer, StartIndex + 56);
            SizeOfHeaders = BitConverter.ToUInt32(Buffer, StartIndex + 60);
            CheckSum = BitConverter.ToUInt32(Buffer, StartIndex + 64);
            Subsystem = BitConverter.ToUInt16(Buffer, StartIndex + 68);
            DllCharacteristics = BitConverter.ToUInt16(Buffer, StartIndex + 70);
            SizeOfStackReserve = BitConverter.ToUInt32(Buffer, StartIndex + 72);
            SizeOfStackCommit = BitConverter.ToUInt32(Buffer, StartIndex + 76);
            SizeOfHeapReserve = BitConverter.ToUInt32(Buffer, StartIndex + 80);
            SizeOfHeapCommit = BitConverter.ToUInt32(Buffer, StartIndex + 84);
            LoaderFlags = BitConverter.ToUInt32(Buffer, StartIndex + 88);
            NumberOfRvaAndSizes = BitConverter.ToUInt32(Buffer, StartIndex + 92);

            for (int I = 0; I <= 15; I++)
                DataDirectory[I].Load(Buffer, StartIndex + 96 + I * TImageDataDirectory.Size);
        }
    }

    /// <summary>
    /// Single 4-byte VirtualSize, read and written at offset 0 of the given index.
    /// </summary>
    internal struct TImageSectionHeaderMisc
    {
        public static int Size = 4;

        public uint VirtualSize;

        public TImageSectionHeaderMisc ()
        {
            VirtualSize = 0;
        }

        public void Load(byte[] Buffer, int StartIndex)
        {
            VirtualSize = BitConverter.ToUInt32(Buffer, StartIndex);
        }

        public void Save(byte[] Buffer, int StartIndex)
        {
            byte[] B;

            try
            {
                B = BitConverter.GetBytes(VirtualSize);
                System.Buffer.BlockCopy(B, 0, Buffer, StartIndex, 4);
            }
            finally
            {
                B = null;
            }
        }
    }

    /// <summary>
    /// 248 = 4-byte signature + 20-byte file header + 224-byte optional header. Load and Save both
    /// move exactly this many bytes through the stream.
    /// </summary>
    internal struct TImageNtHeaders
    {
        public static int Size = 248;

        /// <summary>
        /// The first 4 bytes of the record, read and written in host byte order.
        /// </summary>
        public uint Signature;

        public TImageFileHeader FileHeader;

        public TImageOptionalHeader OptionalHeader;

        public TImageNtHeaders ()
        {
            Signature = 0;
            FileHeader = new TImageFileHeader();
            OptionalHeader = new TImageOptionalHeader();
        }

        /// <summary>
        /// Reads from the stream's current position and advances it by the number of bytes Read
        /// returns. The nested headers are then parsed from the buffer at offsets 0, 4 and 24.
        /// </summary>
        public void Load(Stream Stream)
        {
            byte[] B = null;

            try
            {
                // B must hold Size bytes, because the Read below asks for Size bytes at offset 0
                // and the parsing that follows indexes up to byte 247.
                SBUtils.__Global.SetLength(ref B, Size);
                int ReadBytes = Stream.Read(B, 0, Size);
                Signature = BitConverter.ToUInt32(B, 0);
                // Calling Load on the FileHeader field of this struct updates the field itself
                // rather than a copy, so the parsed values stay in this instance.
                FileHeader.Load(B, 4);
                // 4 + 20 = 24, which is where the optional header begins after the signature and
                // file header.
                OptionalHeader.Load(B, 4 + TImageFileHeader.Size);
            }
            finally
            {
                B = null;
            }
        }

        /// <summary>
        /// Writes the same 248-byte layout that Load reads, starting at the stream's current
        /// position. It does this as two writes: the 4-byte signature, then a 244-byte block.
        /// </summary>
        public void Save(Stream Stream)
        {
            byte[] B = null;

            try
            {
                B = BitConverter.GetBytes(Signature);
                Stream.Write(B, 0, B.Length);
                // The buffer holds only the two nested headers (20 + 224 = 244 bytes), so their
                // offsets here are 0 and 20, which is 4 less than in Load because the signature
                // was already written separately.
                SBUtils.__Global.SetLength(ref B, TImageFileHeader.Size + TImageOptionalHeader.Size);
                FileHeader.Save(B, 0);
                OptionalHeader.Save(B, TImageFileHeader.Size);
                Stream.Write(B, 0, B.Length);
            }
            finally
            {
                B = null;
            }
        }
    }
}
