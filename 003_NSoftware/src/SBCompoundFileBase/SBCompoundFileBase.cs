using System;

namespace SBCompoundFileBase
{
	/// <summary>
	/// One 128-byte directory entry of a compound file: the UTF-16 name (32 characters with the
	/// terminator), its byte length, the object type (1 storage, 2 stream, 5 root), the red-black
	/// colour, the sibling and child ids, the class id, state bits, FILETIME stamps, the first
	/// sector and the stream size.
	/// </summary>
	public struct TSBCompoundFileDirectoryEntry
	{
		public char[] Name;
		public ushort NameLength;
		public byte ObjectType;
		public byte ColorFlag;
		public uint LeftSiblingID;
		public uint RightSiblingID;
		public uint ChildID;
		public Guid CLSID;
		public uint StateBits;
		public long CreationTime;
		public long ModifiedTime;
		public uint StartingSector;
		public long StreamSize;

		/// <summary>
		/// Allocates the name and marks the entry unused with no siblings or child.
		/// </summary>
		public void Initialize()
		{
			Name = new char[32];
			NameLength = 0;
			ObjectType = 0;
			ColorFlag = 0;
			LeftSiblingID = uint.MaxValue;
			RightSiblingID = uint.MaxValue;
			ChildID = uint.MaxValue;
			CLSID = Guid.Empty;
			StateBits = 0;
			CreationTime = 0;
			ModifiedTime = 0;
			StartingSector = 0;
			StreamSize = 0;
		}

		public void Release()
		{
			Name = null;
		}
	}

	/// <summary>
	/// Conversions of the compound file header (512 bytes) and directory entries (128 bytes) to
	/// and from their little-endian on-disk form.
	/// </summary>
	public class __Global
	{
		private static ushort U16(byte[] B, int I) { return (ushort)(B[I] | (B[I + 1] << 8)); }
		private static uint U32(byte[] B, int I) { return (uint)(B[I] | (B[I + 1] << 8) | (B[I + 2] << 16) | (B[I + 3] << 24)); }
		private static long I64(byte[] B, int I) { return (long)(U32(B, I) | ((ulong)U32(B, I + 4) << 32)); }
		private static void P16(byte[] B, int I, ushort V) { B[I] = (byte)V; B[I + 1] = (byte)(V >> 8); }
		private static void P32(byte[] B, int I, uint V) { B[I] = (byte)V; B[I + 1] = (byte)(V >> 8); B[I + 2] = (byte)(V >> 16); B[I + 3] = (byte)(V >> 24); }
		private static void P64(byte[] B, int I, long V) { P32(B, I, (uint)V); P32(B, I + 4, (uint)((ulong)V >> 32)); }

		public static void GetCompoundFileHeaderFromByteArray(byte[] Buffer, int Index, ref TSBCompoundFileHeader Header)
		{
			if (Header.Signature == null || Header.DIFAT == null)
				Header.Initialize();
			Array.Copy(Buffer, Index, Header.Signature, 0, 8);
			byte[] G = new byte[16];
			Array.Copy(Buffer, Index + 8, G, 0, 16);
			Header.CLSID = new Guid(G);
			Header.MinorVersion = U16(Buffer, Index + 24);
			Header.MajorVersion = U16(Buffer, Index + 26);
			Header.ByteOrder = U16(Buffer, Index + 28);
			Header.SectorShift = U16(Buffer, Index + 30);
			Header.MiniSectorShift = U16(Buffer, Index + 32);
			Header.Reserved1 = U16(Buffer, Index + 34);
			Header.Reserved2 = U32(Buffer, Index + 36);
			Header.DirectorySectorsCount = U32(Buffer, Index + 40);
			Header.FATSectorsCount = U32(Buffer, Index + 44);
			Header.FirstDirectorySector = U32(Buffer, Index + 48);
			Header.TransactionSignatureNumber = U32(Buffer, Index + 52);
			Header.MiniStreamCutoffSize = U32(Buffer, Index + 56);
			Header.FirstMiniFATSector = U32(Buffer, Index + 60);
			Header.MiniFATSectorsCount = U32(Buffer, Index + 64);
			Header.FirstDIFATSector = U32(Buffer, Index + 68);
			Header.DIFATSectorsCount = U32(Buffer, Index + 72);
			for (int i = 0; i < 109; i++)
				Header.DIFAT[i] = U32(Buffer, Index + 76 + i * 4);
		}

		public static void GetByteArrayFromCompoundFileHeader(TSBCompoundFileHeader Header, ref byte[] Buffer, int Index)
		{
			if (Header.Signature != null)
				Array.Copy(Header.Signature, 0, Buffer, Index, Math.Min(8, Header.Signature.Length));
			Array.Copy(Header.CLSID.ToByteArray(), 0, Buffer, Index + 8, 16);
			P16(Buffer, Index + 24, Header.MinorVersion);
			P16(Buffer, Index + 26, Header.MajorVersion);
			P16(Buffer, Index + 28, Header.ByteOrder);
			P16(Buffer, Index + 30, Header.SectorShift);
			P16(Buffer, Index + 32, Header.MiniSectorShift);
			P16(Buffer, Index + 34, Header.Reserved1);
			P32(Buffer, Index + 36, Header.Reserved2);
			P32(Buffer, Index + 40, Header.DirectorySectorsCount);
			P32(Buffer, Index + 44, Header.FATSectorsCount);
			P32(Buffer, Index + 48, Header.FirstDirectorySector);
			P32(Buffer, Index + 52, Header.TransactionSignatureNumber);
			P32(Buffer, Index + 56, Header.MiniStreamCutoffSize);
			P32(Buffer, Index + 60, Header.FirstMiniFATSector);
			P32(Buffer, Index + 64, Header.MiniFATSectorsCount);
			P32(Buffer, Index + 68, Header.FirstDIFATSector);
			P32(Buffer, Index + 72, Header.DIFATSectorsCount);
			for (int i = 0; i < 109; i++)
				P32(Buffer, Index + 76 + i * 4, Header.DIFAT != null ? Header.DIFAT[i] : uint.MaxValue);
		}

		public static void GetCompoundFileDirectoryEntryFromByteArray(byte[] Buffer, int Index, ref TSBCompoundFileDirectoryEntry Entry)
		{
			if (Entry.Name == null)
				Entry.Name = new char[32];
			for (int i = 0; i < 32; i++)
				Entry.Name[i] = (char)U16(Buffer, Index + i * 2);
			Entry.NameLength = U16(Buffer, Index + 64);
			Entry.ObjectType = Buffer[Index + 66];
			Entry.ColorFlag = Buffer[Index + 67];
			Entry.LeftSiblingID = U32(Buffer, Index + 68);
			Entry.RightSiblingID = U32(Buffer, Index + 72);
			Entry.ChildID = U32(Buffer, Index + 76);
			byte[] G = new byte[16];
			Array.Copy(Buffer, Index + 80, G, 0, 16);
			Entry.CLSID = new Guid(G);
			Entry.StateBits = U32(Buffer, Index + 96);
			Entry.CreationTime = I64(Buffer, Index + 100);
			Entry.ModifiedTime = I64(Buffer, Index + 108);
			Entry.StartingSector = U32(Buffer, Index + 116);
			Entry.StreamSize = I64(Buffer, Index + 120);
		}

		public static void GetByteArrayFromCompoundFileDirectoryEntry(TSBCompoundFileDirectoryEntry Entry, ref byte[] Buffer, int Index)
		{
			for (int i = 0; i < 32; i++)
				P16(Buffer, Index + i * 2, (ushort)(Entry.Name != null && i < Entry.Name.Length ? Entry.Name[i] : '\0'));
			P16(Buffer, Index + 64, Entry.NameLength);
			Buffer[Index + 66] = Entry.ObjectType;
			Buffer[Index + 67] = Entry.ColorFlag;
			P32(Buffer, Index + 68, Entry.LeftSiblingID);
			P32(Buffer, Index + 72, Entry.RightSiblingID);
			P32(Buffer, Index + 76, Entry.ChildID);
			Array.Copy(Entry.CLSID.ToByteArray(), 0, Buffer, Index + 80, 16);
			P32(Buffer, Index + 96, Entry.StateBits);
			P64(Buffer, Index + 100, Entry.CreationTime);
			P64(Buffer, Index + 108, Entry.ModifiedTime);
			P32(Buffer, Index + 116, Entry.StartingSector);
			P64(Buffer, Index + 120, Entry.StreamSize);
		}
	}
}

namespace SBCompoundFile
{
	public partial class TElCompoundFileVirtualStream
	{
		/// <summary>
		/// Appends a sector to the stream's chain.
		/// </summary>
		protected internal void AddSector(uint Sector)
		{
			if (FSectors == null)
				FSectors = new uint[16];
			else if (FSectorsCount >= FSectors.Length)
				Array.Resize(ref FSectors, Math.Max(16, FSectors.Length * 2));
			FSectors[FSectorsCount] = Sector;
			FSectorsCount++;
		}
	}

	public partial class TElCompoundFileStorage
	{
		/// <summary>
		/// Puts Entry in the directory slot SID, growing the table as needed.
		/// </summary>
		protected internal void SetEntry(uint SID, TElCompoundFileCustomEntry Entry)
		{
			if (FEntries == null)
				FEntries = new TElCompoundFileCustomEntry[Math.Max(16, (int)SID + 1)];
			else if (SID >= FEntries.Length)
				Array.Resize(ref FEntries, Math.Max((int)SID + 1, FEntries.Length * 2));
			FEntries[SID] = Entry;
		}
	}
}
