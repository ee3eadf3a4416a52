/*
 * Reads and writes the Zip64 end-of-central-directory record in one of two layouts. Version 1
 * holds disk numbers, entry counts and the central directory size and offset. Version 2 adds
 * compression, encryption and hash fields plus a variable-length hash. Load asks for the 8-byte
 * size field, DataAvailable checks it and extends FBytesNeeded to the whole record, and BodyLoaded
 * parses the spool once it is full. Save builds the signature, size and fields in FInputSpool,
 * passes them to DoWrite and then empties the spool.
 */
using System;
using SBUtils;
using SBZipUtils;
using SBZipConstants;
using SBZip;
using SBZipFile;
using SBZipEntities;
using SBZipStore;

namespace SBZipEntities
{
	// Represents Zip64EndOfCentralDirectory.
	public class TElZip64EndOfCentralDirectory : TElZipEntity
	{
		/// <summary>
		/// Selects the layout used by GetBodySize and Save. BodyLoaded sets it to 2 when
		/// VersionToExtract is at least 62 and to 1 otherwise, so a record saved as version 2 reads
		/// back as version 2 only if VersionToExtract is also 62 or more.
		/// </summary>
		protected uint FStructureVersion;

		protected uint FVersionMadeBy;

		protected uint FVersionToExtract;

		protected uint FDiskNumber;

		protected uint FCentralDirStartDisk;

		protected ulong FEntriesOnDiskCount;

		protected ulong FEntriesCount;

		protected ulong FCentralDirSize;

		protected ulong FCentralDirOffset;

		/// <summary>
		/// This field and the ones down to FHash are read and written only in the version 2 layout.
		/// </summary>
		protected uint FCompressionMethod;

		protected ulong FCompressedSize;

		protected ulong FOriginalSize;

		protected uint FEncryptionAlgorithm;

		protected uint FKeyLength;

		protected uint FEncryptionFlags;

		protected uint FHashAlgorithm;

		protected byte[] FHash;

		/// <summary>
		/// Holds whatever follows the fixed fields (and the hash in version 2) up to the end given
		/// by the size field; null is treated as empty everywhere.
		/// </summary>
		protected byte[] FExtensibleData;

		/// <summary>
		/// The fixed 56 bytes are the 4-byte signature, the 8-byte size field and the 44 bytes of
		/// version-1 fields. Version 2 adds 28 fixed bytes and the hash; the extensible data follows.
		/// </summary>
		protected override uint GetBodySize()
		{
			// Worked case: version 2 with a 20-byte hash and no extensible data gives 56 + 28 + 20
			// = 104, the same length Save gives FInputSpool.
			int FixedSize = 56;
			byte[] ExtData = FExtensibleData;
			int ExtLength;
			if ((ExtData != null))
			{
				ExtLength = ExtData.Length;
			}
			else
			{
				ExtLength = 0;
			}

			uint Result = (uint) (FixedSize + ExtLength);
			if (FStructureVersion == 2)
			{
				Result += (uint) (28 + ((FHash != null) ? FHash.Length : 0));
			}
			return Result;
		}

		/// <summary>
		/// Parses a spool whose byte 0 is the 8-byte size field, so every offset here is 4 lower
		/// than the matching one in Save, which also writes the signature. DataAvailable has
		/// already capped TotalSize at 65536, which keeps the int casts below within range.
		/// </summary>
		protected override void BodyLoaded()
		{
			// The size field counts the bytes after itself, so the spool holds 8 + TotalSize
			// bytes.
			ulong TotalSize = SBZipUtils.__Global.BufferToUINT64(FInputSpool, 0);
			FVersionMadeBy = SBZipUtils.__Global.BufferToUINT16(FInputSpool, 8);
			FVersionToExtract = SBZipUtils.__Global.BufferToUINT16(FInputSpool, 10);
			FDiskNumber = SBZipUtils.__Global.BufferToUINT32(FInputSpool, 12);
			FCentralDirStartDisk = SBZipUtils.__Global.BufferToUINT32(FInputSpool, 16);
			FEntriesOnDiskCount = SBZipUtils.__Global.BufferToUINT64(FInputSpool, 20);
			FEntriesCount = SBZipUtils.__Global.BufferToUINT64(FInputSpool, 28);
			FCentralDirSize = SBZipUtils.__Global.BufferToUINT64(FInputSpool, 36);
			FCentralDirOffset = SBZipUtils.__Global.BufferToUINT64(FInputSpool, 44);
			// The layout is chosen from VersionToExtract, not from the size field.
			if (FVersionToExtract >= 62) {
				FStructureVersion = 2;
				// 72 is the 44 version-1 bytes plus the 28 fixed version-2 bytes; with exactly 72
				// the spool is 80 bytes, and the hash length at offset 78 is its last field.
				if (TotalSize < 72) {
					throw new EElZipError("Invalid ZIP packet");
				}
				FCompressionMethod = SBZipUtils.__Global.BufferToUINT16(FInputSpool, 52);
				FCompressedSize = SBZipUtils.__Global.BufferToUINT64(FInputSpool, 54);
				FOriginalSize = SBZipUtils.__Global.BufferToUINT64(FInputSpool, 62);
				FEncryptionAlgorithm = SBZipUtils.__Global.BufferToUINT16(FInputSpool, 70);
				FKeyLength = SBZipUtils.__Global.BufferToUINT16(FInputSpool, 72);
				FEncryptionFlags = SBZipUtils.__Global.BufferToUINT16(FInputSpool, 74);
				FHashAlgorithm = SBZipUtils.__Global.BufferToUINT16(FInputSpool, 76);
				uint HashSize = SBZipUtils.__Global.BufferToUINT16(FInputSpool, 78);
				// Example: a hash length of 20 needs a TotalSize of at least 92, and the hash is
				// then copied from offset 80.
				if (TotalSize < 72 + HashSize) {
					throw new EElZipError("Invalid ZIP packet");
				}
				SBUtils.__Global.SetLength(ref FHash, ((int) HashSize));
				SBUtils.__Global.SBMove(FInputSpool, 80, FHash, 0, ((int) HashSize));
				// Bytes beyond the hash become extensible data. For example, TotalSize 100 with a
				// 20-byte hash leaves 8 bytes starting at offset 100. When nothing is left,
				// FExtensibleData keeps what it held.
				if (TotalSize > 72 + HashSize) {
					SBUtils.__Global.SetLength(ref FExtensibleData, ((int) (TotalSize - 72 - HashSize)));
					SBUtils.__Global.SBMove(FInputSpool, ((int) (80 + HashSize)), FExtensibleData, 0, ((int) (TotalSize - 72 - HashSize)));
				}
			} else {
				FStructureVersion = 1;
				// Version 1 ends 44 bytes past the size field, at spool offset 52. Anything beyond
				// becomes extensible data; at exactly 44, FExtensibleData is left as it was.
				if (TotalSize > 44) {
					SBUtils.__Global.SetLength(ref FExtensibleData, ((int) (TotalSize - 44)));
					SBUtils.__Global.SBMove(FInputSpool, 52, FExtensibleData, 0, ((int) (TotalSize - 44)));
				}
			}

			base.BodyLoaded();
		}

		/// <summary>
		/// The defaults describe an empty version-1 record with zero counts, sizes and offsets and
		/// empty hash and extensible data.
		/// </summary>
		public TElZip64EndOfCentralDirectory()
		{
			FStructureVersion = 0x1;
			FVersionMadeBy = 0x2D;
			FVersionToExtract = 0x2D;
			FDiskNumber = 0;
			FCentralDirStartDisk = 0;
			FEntriesOnDiskCount = 0;
			FEntriesCount = 0;
			FCentralDirSize = 0;
			FCentralDirOffset = 0;
			FExtensibleData = SBUtils.__Global.EmptyArray();
			FCompressionMethod = 0;
			FCompressedSize = 0;
			FOriginalSize = 0;
			FEncryptionAlgorithm = 0;
			FKeyLength = 0;
			FEncryptionFlags = 0;
			FHashAlgorithm = 0;
			FHash = SBUtils.__Global.EmptyArray();
		}

		public override void Destroy()
		{
			SBUtils.__Global.ReleaseArray(ref FHash);
			SBUtils.__Global.ReleaseArray(ref FExtensibleData);
			base.Destroy();
		}

		/// <summary>
		/// Runs base.Assign first, then rejects a source of another entity type with EElZipError.
		/// The two arrays go through CloneArray while the scalar fields are assigned directly.
		/// </summary>
		public override void Assign(TElZipEntity Source)
		{
			base.Assign(Source);
			if (!(Source is TElZip64EndOfCentralDirectory)) {
				throw new EElZipError("Invalid type cast");
			}
			
			FStructureVersion = ((TElZip64EndOfCentralDirectory)(Source)).FStructureVersion;
			FVersionMadeBy = ((TElZip64EndOfCentralDirectory)(Source)).FVersionMadeBy;
			FVersionToExtract = ((TElZip64EndOfCentralDirectory)(Source)).FVersionToExtract;
			FDiskNumber = ((TElZip64EndOfCentralDirectory)(Source)).FDiskNumber;
			FCentralDirStartDisk = ((TElZip64EndOfCentralDirectory)(Source)).FCentralDirStartDisk;
			FEntriesOnDiskCount = ((TElZip64EndOfCentralDirectory)(Source)).FEntriesOnDiskCount;
			FEntriesCount = ((TElZip64EndOfCentralDirectory)(Source)).FEntriesCount;
			FCentralDirSize = ((TElZip64EndOfCentralDirectory)(Source)).FCentralDirSize;
			FCentralDirOffset = ((TElZip64EndOfCentralDirectory)(Source)).FCentralDirOffset;
			FExtensibleData = SBUtils.__Global.CloneArray(((TElZip64EndOfCentralDirectory)(Source)).FExtensibleData);
			FCompressionMethod = ((TElZip64EndOfCentralDirectory)(Source)).FCompressionMethod;
			FCompressedSize = ((TElZip64EndOfCentralDirectory)(Source)).FCompressedSize;
			FOriginalSize = ((TElZip64EndOfCentralDirectory)(Source)).FOriginalSize;
			FEncryptionAlgorithm = ((TElZip64EndOfCentralDirectory)(Source)).FEncryptionAlgorithm;
			FKeyLength = ((TElZip64EndOfCentralDirectory)(Source)).FKeyLength;
			FEncryptionFlags = ((TElZip64EndOfCentralDirectory)(Source)).FEncryptionFlags;
			FHashAlgorithm = ((TElZip64EndOfCentralDirectory)(Source)).FHashAlgorithm;
			FHash = SBUtils.__Global.CloneArray(((TElZip64EndOfCentralDirectory)(Source)).FHash);
		}

		/// <summary>
		/// Reverses the direction by calling Dest.Assign(this) after the same type check.
		/// </summary>
		public override void AssignTo(TElZipEntity Dest)
		{
			if (!(Dest is TElZip64EndOfCentralDirectory)) {
				throw new EElZipError("Invalid type cast");
			}
			
			((TElZip64EndOfCentralDirectory)(Dest)).Assign(this);
		}

		/// <summary>
		/// Only the size field is requested first, because the record length is unknown until it is
		/// read.
		/// </summary>
		public override void Load(System.Object UserData)
		{
			base.Load(UserData);
			// Load first 8 bytes.
			FBytesNeeded = 8;
		}

		public override void Save(System.Object UserData)
		{
			ulong TotalDataSize;
			// The spool length is 84 bytes plus the hash for version 2, or 56 bytes for version 1,
			// each plus extensible data. For example, version 1 with 10 bytes of extensible data
			// gives 56 + 10 = 66.
			if (FStructureVersion == 2) {
				int HeaderSize = 84;
				byte[] HashData = FHash;
				int HashLength;
				if ((HashData != null))
				{
					HashLength = HashData.Length;
				}
				else
				{
					HashLength = 0;
				}

				int HeaderAndHash = (HeaderSize + HashLength);
				byte[] ExtData = FExtensibleData;
				int ExtLength;
				if ((ExtData != null))
				{
					ExtLength = ExtData.Length;
				}
				else
				{
					ExtLength = 0;
				}

				TotalDataSize = (ulong) (HeaderAndHash + ExtLength);
			} else {
				int HeaderSize = 56;
				byte[] ExtData = FExtensibleData;
				int ExtLength;
				if ((ExtData != null))
				{
					ExtLength = ExtData.Length;
				}
				else
				{
					ExtLength = 0;
				}

				TotalDataSize = (ulong) (HeaderSize + ExtLength);
			}

			SBUtils.__Global.SetLength(ref FInputSpool, ((int) TotalDataSize));
			// From here the offsets include the 4-byte signature at 0 and the 8-byte size at 4, so
			// each field sits 4 bytes later than in BodyLoaded.
			SBZipUtils.__Global.UINT32ToBuffer(ref FInputSpool, 0, 0x6064B50);
			// The stored size excludes the signature and the size field itself: 66 - 12 = 54,
			// which BodyLoaded reads back as 44 fixed bytes plus 10 bytes of extensible data.
			SBZipUtils.__Global.UINT64ToBuffer(ref FInputSpool, 4, TotalDataSize - 12);
			SBZipUtils.__Global.UINT16ToBuffer(ref FInputSpool, 0xC, FVersionMadeBy);
			SBZipUtils.__Global.UINT16ToBuffer(ref FInputSpool, 0xE, FVersionToExtract);
			SBZipUtils.__Global.UINT32ToBuffer(ref FInputSpool, 0x10, FDiskNumber);
			SBZipUtils.__Global.UINT32ToBuffer(ref FInputSpool, 0x14, FCentralDirStartDisk);
			SBZipUtils.__Global.UINT64ToBuffer(ref FInputSpool, 0x18, FEntriesOnDiskCount);
			SBZipUtils.__Global.UINT64ToBuffer(ref FInputSpool, 0x20, FEntriesCount);
			SBZipUtils.__Global.UINT64ToBuffer(ref FInputSpool, 0x28, FCentralDirSize);
			SBZipUtils.__Global.UINT64ToBuffer(ref FInputSpool, 0x30, FCentralDirOffset);
			if (FStructureVersion == 2) {
				SBZipUtils.__Global.UINT16ToBuffer(ref FInputSpool, 0x38, FCompressionMethod);
				SBZipUtils.__Global.UINT64ToBuffer(ref FInputSpool, 0x3A, FCompressedSize);
				SBZipUtils.__Global.UINT64ToBuffer(ref FInputSpool, 0x42, FOriginalSize);
				SBZipUtils.__Global.UINT16ToBuffer(ref FInputSpool, 0x4A, FEncryptionAlgorithm);
				SBZipUtils.__Global.UINT16ToBuffer(ref FInputSpool, 0x4C, FKeyLength);
				SBZipUtils.__Global.UINT16ToBuffer(ref FInputSpool, 0x4E, FEncryptionFlags);
				SBZipUtils.__Global.UINT16ToBuffer(ref FInputSpool, 0x50, FHashAlgorithm);
				byte[] HashData = FHash;
				int HashLength;
				if ((HashData != null))
				{
					HashLength = HashData.Length;
				}
				else
				{
					HashLength = 0;
				}

				// The hash length is taken from the array itself, so replacing Hash is enough to
				// keep the length field and the bytes in step.
				SBZipUtils.__Global.UINT16ToBuffer(ref FInputSpool, 0x52, (uint) HashLength);
				byte[] HashSource = FHash;
				byte[] HashCopy = FHash;
				int HashCopyLength;
				if ((HashCopy != null))
				{
					HashCopyLength = HashCopy.Length;
				}
				else
				{
					HashCopyLength = 0;
				}

				SBUtils.__Global.SBMove(HashSource, 0, FInputSpool, 0x54, HashCopyLength);
				byte[] ExtSource = FExtensibleData;
				byte[] HashBefore = FHash;
				int HashBeforeLength;
				if ((HashBefore != null))
				{
					HashBeforeLength = HashBefore.Length;
				}
				else
				{
					HashBeforeLength = 0;
				}

				byte[] ExtData = FExtensibleData;
				int ExtLength;
				if ((ExtData != null))
				{
					ExtLength = ExtData.Length;
				}
				else
				{
					ExtLength = 0;
				}

				// Extensible data goes directly after the hash, at 0x54 plus the hash length.
				SBUtils.__Global.SBMove(ExtSource, 0, FInputSpool, (0x54 + HashBeforeLength), ExtLength);
			} else {
				byte[] ExtSource = FExtensibleData;
				byte[] ExtData = FExtensibleData;
				int ExtLength;
				if ((ExtData != null))
				{
					ExtLength = ExtData.Length;
				}
				else
				{
					ExtLength = 0;
				}

				// In version 1, extensible data starts at 0x38 (56), right after the central
				// directory offset.
				SBUtils.__Global.SBMove(ExtSource, 0, FInputSpool, 0x38, ExtLength);
			}

			// The spool doubles as the output buffer: it is written whole and then truncated to
			// zero length, so no loaded bytes remain after a save.
			DoWrite(FInputSpool, 0, ((int) FInputSpool.Length));
			SBUtils.__Global.SetLength(ref FInputSpool, 0);
		}

		public override void DataAvailable()
		{
			base.DataAvailable();
			// Check for loaded packet.
			if (FDataInSpool == FBytesNeeded) {
				if (FBytesNeeded == 8) {
					// Load full packet.
					ulong TotalSize = SBZipUtils.__Global.BufferToUINT64(FInputSpool, 0);
					// Sizes below 44 cannot hold the version-1 fields, and sizes above 65536 are
					// rejected, which also bounds how far the spool has to grow.
					if (TotalSize < 44 || TotalSize > 65536) {
						throw new EElZipError("Invalid ZIP packet");
					}
					// Example: a TotalSize of 54 raises FBytesNeeded from 8 to 62, and BodyLoaded
					// runs once 62 bytes have arrived.
					FBytesNeeded += (uint) TotalSize;
				}

				// Right after the size is read the two counts differ, so this branch fires on a
				// later call once the rest of the record is in.
				if (FBytesNeeded == FDataInSpool) {
					BodyLoaded();
				}
			}
		}

		public uint StructureVersion
		{
			get { return FStructureVersion; }
			set { FStructureVersion = value; }
		}

		public uint VersionMadeBy
		{
			get { return FVersionMadeBy; }
			set { FVersionMadeBy = value; }
		}

		public uint VersionToExtract
		{
			get { return FVersionToExtract; }
			set { FVersionToExtract = value; }
		}

		public uint DiskNumber
		{
			get { return FDiskNumber; }
			set { FDiskNumber = value; }
		}

		public uint CentralDirStartDisk
		{
			get { return FCentralDirStartDisk; }
			set { FCentralDirStartDisk = value; }
		}

		public ulong EntriesOnDiskCount
		{
			get { return FEntriesOnDiskCount; }
			set { FEntriesOnDiskCount = value; }
		}

		public ulong EntriesCount
		{
			get { return FEntriesCount; }
			set { FEntriesCount = value; }
		}

		public ulong CentralDirSize
		{
			get { return FCentralDirSize; }
			set { FCentralDirSize = value; }
		}

		public ulong CentralDirOffset
		{
			get { return FCentralDirOffset; }
			set { FCentralDirOffset = value; }
		}

		public byte[] ExtensibleData
		{
			get { return FExtensibleData; }
			set { FExtensibleData = value; }
		}

		public uint CompressionMethod
		{
			get { return FCompressionMethod; }
			set { FCompressionMethod = value; }
		}

		public ulong CompressedSize
		{
			get { return FCompressedSize; }
			set { FCompressedSize = value; }
		}

		public ulong OriginalSize
		{
			get { return FOriginalSize; }
			set { FOriginalSize = value; }
		}

		public uint EncryptionAlgorithm
		{
			get { return FEncryptionAlgorithm; }
			set { FEncryptionAlgorithm = value; }
		}

		public uint KeyLength
		{
			get { return FKeyLength; }
			set { FKeyLength = value; }
		}

		public uint EncryptionFlags
		{
			get { return FEncryptionFlags; }
			set { FEncryptionFlags = value; }
		}

		public uint HashAlgortihm
		{
			get { return FHashAlgorithm; }
			set { FHashAlgorithm = value; }
		}

		public byte[] Hash
		{
			get { return FHash; }
			set { FHash = value; }
		}
	}
}
