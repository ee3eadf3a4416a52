using System;

namespace SBPGPSFX
{
	// PE32 optional header written back in the layout Load reads (224 octets, little-endian).
	internal partial struct TImageOptionalHeader
	{
		public void Save(byte[] Buffer, int StartIndex)
		{
			void U16(int Offset, ushort V) { BitConverter.GetBytes(V).CopyTo(Buffer, StartIndex + Offset); }
			void U32(int Offset, uint V) { BitConverter.GetBytes(V).CopyTo(Buffer, StartIndex + Offset); }
			U16(0, Magic);
			Buffer[StartIndex + 2] = MajorLinkerVersion;
			Buffer[StartIndex + 3] = MinorLinkerVersion;
			U32(4, SizeOfCode);
			U32(8, SizeOfInitializedData);
			U32(12, SizeOfUninitializedData);
			U32(16, AddressOfEntryPoint);
			U32(20, BaseOfCode);
			U32(24, BaseOfData);
			U32(28, ImageBase);
			U32(32, SectionAlignment);
			U32(36, FileAlignment);
			U16(40, MajorOperatingSystemVersion);
			U16(42, MinorOperatingSystemVersion);
			U16(44, MajorImageVersion);
			U16(46, MinorImageVersion);
			U16(48, MajorSubsystemVersion);
			U16(50, MinorSubsystemVersion);
			U32(52, Win32VersionValue);
			U32(56, SizeOfImage);
			U32(60, SizeOfHeaders);
			U32(64, CheckSum);
			U16(68, Subsystem);
			U16(70, DllCharacteristics);
			U32(72, SizeOfStackReserve);
			U32(76, SizeOfStackCommit);
			U32(80, SizeOfHeapReserve);
			U32(84, SizeOfHeapCommit);
			U32(88, LoaderFlags);
			U32(92, NumberOfRvaAndSizes);
			for (int I = 0; I <= 15; I++)
				DataDirectory[I].Save(Buffer, StartIndex + 96 + I * TImageDataDirectory.Size);
		}
	}
}
