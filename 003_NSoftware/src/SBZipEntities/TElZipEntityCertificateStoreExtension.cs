/*
 * Holds a certificate store extension whose body is a 2-byte version followed by raw store bytes.
 * LoadFromBuffer parses that body and accepts only version 1. SaveToBuffer writes the body back
 * when the caller's buffer is large enough, and otherwise reports the size it needs.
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
	// Represents Certificate Store extension in Zip.
	public class TElZipEntityCertificateStoreExtension : TElZipEntityExtension
	{
		/// <summary>
		/// Set to 1 by the constructor and by every successful load; only a getter is exposed.
		/// </summary>
		protected uint FVersion;

		protected byte[] FStoreData;

		protected override int GetBodySize()
		{

			{
				int FixedSize = 2;
				byte[] Data = FStoreData;
				int DataLength;
				if ((Data != null))
				{
					DataLength = Data.Length;
				}
				else
				{
					DataLength = 0;
				}

				// Null store data counts as empty, so the smallest body is 2 bytes.
				int Result = (FixedSize + DataLength);
				return Result;
			}
		}

		public TElZipEntityCertificateStoreExtension()
		{
			FExtensionType = 0x14;
			FVersion = 1;
			FStoreData = SBUtils.__Global.EmptyArray();
		}

		public override void Destroy()
		{
			SBUtils.__Global.ReleaseArray(ref FStoreData);
			base.Destroy();
		}

		public override void Assign(TElZipEntityExtension Source)
		{
			base.Assign(Source);
			if (!(Source is TElZipEntityCertificateStoreExtension)) {
				throw new EElZipError("Invalid type cast");
			}
			
			FVersion = ((TElZipEntityCertificateStoreExtension)(Source)).Version;
			FStoreData = SBUtils.__Global.CloneArray(((TElZipEntityCertificateStoreExtension)(Source)).StoreData);
		}

		public override void LoadFromBuffer(byte[] Buffer, int Index, int Size)
		{
			// Fewer than 2 bytes cannot hold the version, and any version other than 1 is rejected
			// before FStoreData changes.
			if (Size < 2) {
				throw new EElZipError("Extensions parsing error");
			}

			FVersion = SBZipUtils.__Global.BufferToUINT16(Buffer, Index);
			if (FVersion != 1) {
				throw new EElZipError("Extensions parsing error");
			}

			// All bytes after the version become store data; for example, a Size of 102 copies 100
			// bytes from Index + 2.
			SBUtils.__Global.SetLength(ref FStoreData, (Size - 2));
			SBUtils.__Global.SBMove(Buffer, (Index + 2), FStoreData, 0, (Size - 2));
		}

		public override bool SaveToBuffer(ref byte[] Buffer, int Index, ref int Size)
		{
			TElZipEntityCertificateStoreExtension Extension = this;
			bool Result;
			// When Size is too small, the method returns false and puts the needed size in Size,
			// so a caller can enlarge the buffer and call again. For example, 100 bytes of store
			// data need 102.
			if (Size < Extension.BodySize) {
				Result = false;
				Size = Extension.BodySize;
				return Result;
			}

			SBZipUtils.__Global.UINT16ToBuffer(ref Buffer, Index, FVersion);
			byte[] DataSource = FStoreData;
			byte[] Data = FStoreData;
			int DataLength;
			if ((Data != null))
			{
				DataLength = Data.Length;
			}
			else
			{
				DataLength = 0;
			}

			SBUtils.__Global.SBMove(DataSource, 0, Buffer, (Index + 2), DataLength);
			Result = true;
			// On success, Size also reports the number of bytes written.
			Size = Extension.BodySize;
			return Result;
		}

		public uint Version
		{
			get { return FVersion; }
		}

		public byte[] StoreData
		{
			get { return FStoreData; }
			set { FStoreData = value; }
		}
	}
}
