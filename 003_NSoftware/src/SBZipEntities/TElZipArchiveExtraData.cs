/*
 * Reads and writes the archive extra data record as a 32-bit length followed by that many bytes of
 * extensions, which the owned TElZipEntityExtensions parses and produces. Load asks for the length
 * and DataAvailable extends the request by it. BodyLoaded hands the bytes to the extensions, and
 * Save writes the length and the extension bytes through DoWrite.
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
	// Represents Zip Archive Extra Data.
	public class TElZipArchiveExtraData : TElZipEntity
	{
		/// <summary>
		/// Created in the constructor and freed in Destroy; Assign copies into it instead of
		/// replacing it.
		/// </summary>
		protected TElZipEntityExtensions FExtensions;

		protected override uint GetBodySize()
		{
			// The 4 counts the length field; no signature is included in this record's size.
			uint Result = (uint) (4 + FExtensions.BodySize);
			return Result;
		}

		protected override void BodyLoaded()
		{
			uint DataSize;
			byte[] Buffer = null;
			DataSize = SBZipUtils.__Global.BufferToUINT32(FInputSpool, 0);
			// The extension bytes are copied into a separate buffer starting at index 0. Size32Bit
			// is set before LoadFromBuffer parses them, and the buffer is released afterwards.
			SBUtils.__Global.SetLength(ref Buffer, ((int) DataSize));
			SBUtils.__Global.SBMove(FInputSpool, 4, Buffer, 0, ((int) DataSize));
			FExtensions.Size32Bit = true;
			FExtensions.LoadFromBuffer(Buffer, 0, ((int) DataSize));
			SBUtils.__Global.ReleaseArray(ref Buffer);
			base.BodyLoaded();
		}

		public TElZipArchiveExtraData()
		{
			FExtensions = new TElZipEntityExtensions();
		}

		public override void Destroy()
		{
			Object ExtensionsObject = FExtensions;
			SBUtils.__Global.FreeAndNil(ref ExtensionsObject);
			FExtensions = (TElZipEntityExtensions)ExtensionsObject;
			base.Destroy();
		}

		public override void Assign(TElZipEntity Source)
		{
			base.Assign(Source);
			if (!(Source is TElZipArchiveExtraData)) {
				throw new EElZipError("Invalid type cast");
			}
			
			FExtensions.Assign(((TElZipArchiveExtraData)(Source)).FExtensions);
		}

		public override void AssignTo(TElZipEntity Dest)
		{
			if (!(Dest is TElZipArchiveExtraData)) {
				throw new EElZipError("Invalid type cast");
			}
			
			((TElZipArchiveExtraData)(Dest)).Assign(this);
		}

		public override void Load(System.Object UserData)
		{
			base.Load(UserData);
			// Load 4 bytes.
			FBytesNeeded = 4;
		}

		public override void Save(System.Object UserData)
		{
			byte[] TotalData;
			// Example: 30 bytes of extensions give a 34-byte spool with 30 in its first four
			// bytes. A null result is treated as zero length.
			TotalData = FExtensions.Save();
			ref byte[] Spool = ref FInputSpool;
			byte[] Data = TotalData;
			int DataLength;
			if ((Data != null))
			{
				DataLength = Data.Length;
			}
			else
			{
				DataLength = 0;
			}

			SBUtils.__Global.SetLength(ref Spool, (4 + DataLength));
			ref byte[] SizeSpool = ref FInputSpool;
			byte[] SizeData = TotalData;
			int SizeLength;
			if ((SizeData != null))
			{
				SizeLength = SizeData.Length;
			}
			else
			{
				SizeLength = 0;
			}

			SBZipUtils.__Global.UINT32ToBuffer(ref SizeSpool, 0, ((uint) SizeLength));
			byte[] MoveSource = TotalData;
			byte[] MoveData = TotalData;
			int MoveLength;
			if ((MoveData != null))
			{
				MoveLength = MoveData.Length;
			}
			else
			{
				MoveLength = 0;
			}

			SBUtils.__Global.SBMove(MoveSource, 0, FInputSpool, 4, MoveLength);
			DoWrite(FInputSpool, 0, ((int) FInputSpool.Length));
			SBUtils.__Global.SetLength(ref FInputSpool, 0);
			SBUtils.__Global.ReleaseArray(ref TotalData);
		}

		public override void DataAvailable()
		{
			base.DataAvailable();
			// Check for loaded packet.
			if (FDataInSpool == FBytesNeeded) {
				// A zero length leaves FBytesNeeded at 4, so BodyLoaded runs at once with no
				// extension data.
				if (FBytesNeeded == 4 && SBZipUtils.__Global.BufferToUINT32(FInputSpool, 0) != 0) {
					uint ExtraSize = SBZipUtils.__Global.BufferToUINT32(FInputSpool, 0);
					// Capping at int.MaxValue - 4 keeps the length plus the 4-byte field
					// representable as an int.
					if (ExtraSize > (uint) (int.MaxValue - 4)) {
						throw new EElZipError("Invalid ZIP packet");
					}
					// Load additional data of archive extra data
					FBytesNeeded += ExtraSize;
				}

				if (FBytesNeeded == FDataInSpool) {
					BodyLoaded();
				}
			}
		}

		public TElZipEntityExtensions Extensions
		{
			get { return FExtensions; }
		}
	}
}
