using System;

namespace SBZipEntities
{
	/// <summary>
	/// Base of the ZIP extra-field records. A record is a 2-byte type and a 2-byte length
	/// (written by the owning list) followed by the body that each descendant loads and saves.
	/// CreateByType picks the descendant for a type; unknown types keep their bytes as they are.
	/// </summary>
	public class TElZipEntityExtension : SBBaseClasses.TSBDisposableBase
	{
		protected uint FExtensionType;
		protected TElZipEntityExtensions FOwner;

		protected virtual int GetBodySize()
		{
			return 0;
		}

		protected virtual uint GetExtensionType()
		{
			return FExtensionType;
		}

		protected virtual void SetExtensionType(uint Value)
		{
		}

		public TElZipEntityExtension() : base()
		{
			FExtensionType = 0;
			FOwner = null;
		}

		public override void Destroy()
		{
			FOwner = null;
			base.Destroy();
		}

		public static TElZipEntityExtension CreateByType(uint ExtensionType)
		{
			TElZipEntityExtension Result;
			switch (ExtensionType)
			{
				case SBZipUtils.__Global.ZIP_EXTENSION_ZIP64:
					Result = new SBZipUtils.TElZipEntityZip64InfoExtension();
					break;
				case SBZipUtils.__Global.ZIP_EXTENSION_NTFS:
					Result = new TElZipEntityNTFSExtension();
					break;
				case SBZipUtils.__Global.ZIP_EXTENSION_PKCS7_STORE:
					Result = new TElZipEntityCertificateStoreExtension();
					break;
				case SBZipUtils.__Global.ZIP_EXTENSION_FILE_SIGNATURE:
					Result = new TElZipEntitySignatureExtension();
					break;
				case SBZipUtils.__Global.ZIP_EXTENSION_CDIR_SIGNATURE:
					Result = new TElZipEntityCentralDirSignatureExtension();
					break;
				case SBZipUtils.__Global.ZIP_EXTENSION_STRONG_ENCRYPTION:
					Result = new TElZipEntityStrongEncryptionExtension();
					break;
				case SBZipUtils.__Global.ZIP_EXTENSION_EXTENDED_TIMESTAMP:
					Result = new TElZipEntityExtendedTimestampExtension();
					break;
				case SBZipUtils.__Global.ZIP_EXTENSION_UNIX1:
					Result = new TElZipEntityUnix1Extension();
					break;
				case SBZipUtils.__Global.ZIP_EXTENSION_UNIX2:
					Result = new TElZipEntityUnix2Extension();
					break;
				case SBZipUtils.__Global.ZIP_EXTENSION_UID_GID:
					Result = new TElZipEntityUIDAndGIDExtension();
					break;
				case SBZipUtils.__Global.ZIP_EXTENSION_WINZIP_AES:
					Result = new SBZipUtils.TElZipEntityWinZipAESExtension();
					break;
				case SBZipUtils.__Global.ZIP_EXTENSION_UTF8_FILE_NAME:
					Result = new TElZipEntityUTF8FileNameExtension();
					break;
				default:
					Result = new TElZipEntityCustomExtension();
					((TElZipEntityCustomExtension)Result).ExtensionType = ExtensionType;
					break;
			}
			return Result;
		}

		public virtual void Assign(TElZipEntityExtension Source)
		{
			if (!(Source is TElZipEntityExtension))
				throw new SBZipUtils.EElZipError("Invalid type cast");
		}

		public virtual void AssignTo(TElZipEntityExtension Dest)
		{
			Dest.Assign(this);
		}

		public virtual void LoadFromBuffer(byte[] Buffer, int Index, int Size)
		{
		}

		/// <summary>
		/// Size gives the room from Index and receives the body size; false when the room is too
		/// small (nothing is written then).
		/// </summary>
		public virtual bool SaveToBuffer(ref byte[] Buffer, int Index, ref int Size)
		{
			Size = 0;
			return true;
		}

		public int BodySize
		{
			get
			{
				return GetBodySize();
			}
		}

		public uint ExtensionType
		{
			get
			{
				return GetExtensionType();
			}
			set
			{
				SetExtensionType(value);
			}
		}

		public TElZipEntityExtensions Owner
		{
			get
			{
				return FOwner;
			}
			set
			{
				FOwner = value;
			}
		}
	}
}

namespace SBZipUtils
{
	using SBZipEntities;

	/// <summary>
	/// Version made by: the high byte names the system whose file attributes the entry carries.
	/// </summary>
	public enum TSBZipAttributesCompatibility : byte
	{
		acMSDOS = 0,
		acUnix = 3,
		acNTFS = 10,
	}

	/// <summary>
	/// Zip64 extended information (type 0x0001). Its fields stand only for the header fields
	/// that hold the 0xFFFFFFFF (disk: 0xFFFF) mark, in the order original size, compressed size,
	/// local header offset, disk start; a local header always carries both sizes.
	/// </summary>
	public class TElZipEntityZip64InfoExtension : TElZipEntityExtension
	{
		protected ulong FOriginalSize;
		protected ulong FCompressedSize;
		protected ulong FRelativeHeaderOffset;
		protected uint FDiskStart;

		public TElZipEntityZip64InfoExtension() : base()
		{
			FExtensionType = __Global.ZIP_EXTENSION_ZIP64;
		}

		private void Present(out bool Orig, out bool Compr, out bool Offset, out bool Disk)
		{
			TElZipCentralFileHeader Central = FOwner != null ? FOwner.Owner as TElZipCentralFileHeader : null;
			if (Central != null)
			{
				Orig = Central.OriginalSize == 0xFFFFFFFF;
				Compr = Central.CompressedSize == 0xFFFFFFFF;
				Offset = Central.LocalHeaderOffset == 0xFFFFFFFF;
				Disk = Central.DiskNumberStart == 0xFFFF;
				if (!(Orig || Compr || Offset || Disk))
					Orig = Compr = true;
			}
			else
			{
				Orig = Compr = true;
				Offset = Disk = false;
			}
		}

		protected override int GetBodySize()
		{
			bool o, c, r, d;
			Present(out o, out c, out r, out d);
			return (o ? 8 : 0) + (c ? 8 : 0) + (r ? 8 : 0) + (d ? 4 : 0);
		}

		public override void Assign(TElZipEntityExtension Source)
		{
			base.Assign(Source);
			if (!(Source is TElZipEntityZip64InfoExtension))
				throw new EElZipError("Invalid type cast");
			TElZipEntityZip64InfoExtension S = (TElZipEntityZip64InfoExtension)Source;
			FOriginalSize = S.FOriginalSize;
			FCompressedSize = S.FCompressedSize;
			FRelativeHeaderOffset = S.FRelativeHeaderOffset;
			FDiskStart = S.FDiskStart;
		}

		public override void LoadFromBuffer(byte[] Buffer, int Index, int Size)
		{
			bool o, c, r, d;
			Present(out o, out c, out r, out d);
			int P = Index;
			int End = Index + Size;
			if (o && P + 8 <= End) { FOriginalSize = __Global.BufferToUINT64(Buffer, P); P += 8; }
			if (c && P + 8 <= End) { FCompressedSize = __Global.BufferToUINT64(Buffer, P); P += 8; }
			if (r && P + 8 <= End) { FRelativeHeaderOffset = __Global.BufferToUINT64(Buffer, P); P += 8; }
			if (d && P + 4 <= End) { FDiskStart = __Global.BufferToUINT32(Buffer, P); P += 4; }
		}

		public override bool SaveToBuffer(ref byte[] Buffer, int Index, ref int Size)
		{
			int Needed = GetBodySize();
			if (Size < Needed)
			{
				Size = Needed;
				return false;
			}
			bool o, c, r, d;
			Present(out o, out c, out r, out d);
			int P = Index;
			if (o) { __Global.UINT64ToBuffer(ref Buffer, P, FOriginalSize); P += 8; }
			if (c) { __Global.UINT64ToBuffer(ref Buffer, P, FCompressedSize); P += 8; }
			if (r) { __Global.UINT64ToBuffer(ref Buffer, P, FRelativeHeaderOffset); P += 8; }
			if (d) { __Global.UINT32ToBuffer(ref Buffer, P, FDiskStart); P += 4; }
			Size = Needed;
			return true;
		}

		public ulong OriginalSize { get { return FOriginalSize; } set { FOriginalSize = value; } }
		public ulong CompressedSize { get { return FCompressedSize; } set { FCompressedSize = value; } }
		public ulong RelativeHeaderOffset { get { return FRelativeHeaderOffset; } set { FRelativeHeaderOffset = value; } }
		public uint DiskStart { get { return FDiskStart; } set { FDiskStart = value; } }
	}

	/// <summary>
	/// WinZip AES data (type 0x9901): version (1 = AE-1, 2 = AE-2), vendor "AE", key strength
	/// (1, 2, 3 for 128, 192, 256 bits) and the compression method the data really uses.
	/// </summary>
	public class TElZipEntityWinZipAESExtension : TElZipEntityExtension
	{
		protected uint FVersion;
		protected byte FKeyStrength;
		protected uint FActualCompressionMethod;

		public TElZipEntityWinZipAESExtension() : base()
		{
			FExtensionType = __Global.ZIP_EXTENSION_WINZIP_AES;
			FVersion = 2;
			FKeyStrength = 3;
			FActualCompressionMethod = __Global.ZIP_COMPRESSION_DEFLATE;
		}

		protected override int GetBodySize()
		{
			return 7;
		}

		public override void Assign(TElZipEntityExtension Source)
		{
			base.Assign(Source);
			if (!(Source is TElZipEntityWinZipAESExtension))
				throw new EElZipError("Invalid type cast");
			TElZipEntityWinZipAESExtension S = (TElZipEntityWinZipAESExtension)Source;
			FVersion = S.FVersion;
			FKeyStrength = S.FKeyStrength;
			FActualCompressionMethod = S.FActualCompressionMethod;
		}

		public override void LoadFromBuffer(byte[] Buffer, int Index, int Size)
		{
			if (Size < 7 || Buffer[Index + 2] != (byte)'A' || Buffer[Index + 3] != (byte)'E')
				throw new EElZipError("Invalid ZIP packet");
			FVersion = __Global.BufferToUINT16(Buffer, Index);
			FKeyStrength = Buffer[Index + 4];
			FActualCompressionMethod = __Global.BufferToUINT16(Buffer, Index + 5);
		}

		public override bool SaveToBuffer(ref byte[] Buffer, int Index, ref int Size)
		{
			if (Size < 7)
			{
				Size = 7;
				return false;
			}
			__Global.UINT16ToBuffer(ref Buffer, Index, FVersion);
			Buffer[Index + 2] = (byte)'A';
			Buffer[Index + 3] = (byte)'E';
			Buffer[Index + 4] = FKeyStrength;
			__Global.UINT16ToBuffer(ref Buffer, Index + 5, FActualCompressionMethod);
			Size = 7;
			return true;
		}

		public uint Version { get { return FVersion; } set { FVersion = value; } }
		public byte KeyStrength { get { return FKeyStrength; } set { FKeyStrength = value; } }
		public uint ActualCompressionMethod { get { return FActualCompressionMethod; } set { FActualCompressionMethod = value; } }
	}
}
