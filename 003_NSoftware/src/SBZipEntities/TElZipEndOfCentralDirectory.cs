/*
 * Reads and writes the classic end-of-central-directory record: 16-bit disk numbers and entry
 * counts, a 32-bit central directory size and offset, and a comment whose length is a 16-bit
 * field. Load requests the 18 fixed bytes, DataAvailable adds the comment length they carry, and
 * BodyLoaded parses the spool once that many bytes are in. Save writes the 4-byte signature, the
 * fields and the comment into FInputSpool, passes them to DoWrite and empties the spool.
 */
using System;
using System.IO;
using SBUtils;
using SBZipUtils;
using SBZipConstants;
using SBZip;
using SBZipFile;
using SBZipEntities;
using SBZipStore;

namespace SBZipEntities
{
	// Represents End Of Central Directory packet in Zip archive.
	public class TElZipEndOfCentralDirectory : TElZipEntity
	{
		/// <summary>
		/// This field and the next three are 16-bit fields in the record, although they are held as
		/// uint; CentralDirSize and CentralDirOffset are 32-bit.
		/// </summary>
		protected uint FDiskNumber;

		protected uint FCentralDirStartDisk;

		protected uint FEntriesOnDiskCount;

		protected uint FEntriesCount;

		protected uint FCentralDirSize;

		protected uint FCentralDirOffset;

		/// <summary>
		/// Stays null until it is set or loaded; GetBodySize and Save treat null as an empty
		/// comment.
		/// </summary>
		protected byte[] FComment;

		protected override uint GetBodySize()
		{
			// 22 covers the 4-byte signature and the 18 fixed bytes, so a 5-byte comment gives 27.
			int FixedSize = 22;
			byte[] CommentData = FComment;
			int CommentLength;
			if ((CommentData != null))
			{
				CommentLength = CommentData.Length;
			}
			else
			{
				CommentLength = 0;
			}

			uint Result = (uint) (FixedSize + CommentLength);
			return Result;
		}

		protected override void BodyLoaded()
		{
			// The spool here starts after the signature, so these offsets are 4 lower than the
			// ones Save uses.
			FDiskNumber = SBZipUtils.__Global.BufferToUINT16(FInputSpool, 0);
			FCentralDirStartDisk = SBZipUtils.__Global.BufferToUINT16(FInputSpool, 2);
			FEntriesOnDiskCount = SBZipUtils.__Global.BufferToUINT16(FInputSpool, 4);
			FEntriesCount = SBZipUtils.__Global.BufferToUINT16(FInputSpool, 6);
			FCentralDirSize = SBZipUtils.__Global.BufferToUINT32(FInputSpool, 8);
			FCentralDirOffset = SBZipUtils.__Global.BufferToUINT32(FInputSpool, 12);
			uint CommentSize = SBZipUtils.__Global.BufferToUINT16(FInputSpool, 16);
			// The comment array is resized to the stored length in every case, but bytes are
			// copied only when there are any.
			SBUtils.__Global.SetLength(ref FComment, ((int) CommentSize));
			if (CommentSize > 0)
			{
				SBUtils.__Global.SBMove(FInputSpool, 18, FComment, 0, ((int) CommentSize));
			}

			base.BodyLoaded();
		}

		/// <summary>
		/// All fields keep their default zero values, and FComment stays null.
		/// </summary>
		public TElZipEndOfCentralDirectory()
		{
		}

		public override void Destroy()
		{
			SBUtils.__Global.ReleaseArray(ref FComment);
			base.Destroy();
		}

		/// <summary>
		/// Runs base.Assign and then the type check before copying; the comment goes through
		/// CloneArray, and the numbers are assigned directly.
		/// </summary>
		public override void Assign(TElZipEntity Source)
		{
			base.Assign(Source);
			if (!(Source is TElZipEndOfCentralDirectory)) {
				throw new EElZipError("Invalid type cast");
			}
			
			FDiskNumber = ((TElZipEndOfCentralDirectory)(Source)).FDiskNumber;
			FCentralDirStartDisk = ((TElZipEndOfCentralDirectory)(Source)).FCentralDirStartDisk;
			FEntriesOnDiskCount = ((TElZipEndOfCentralDirectory)(Source)).FEntriesOnDiskCount;
			FEntriesCount = ((TElZipEndOfCentralDirectory)(Source)).FEntriesCount;
			FCentralDirSize = ((TElZipEndOfCentralDirectory)(Source)).FCentralDirSize;
			FCentralDirOffset = ((TElZipEndOfCentralDirectory)(Source)).FCentralDirOffset;
			FComment = SBUtils.__Global.CloneArray(((TElZipEndOfCentralDirectory)(Source)).FComment);
		}

		public override void AssignTo(TElZipEntity Dest)
		{
			if (!(Dest is TElZipEndOfCentralDirectory)) {
				throw new EElZipError("Invalid type cast");
			}
			
			((TElZipEndOfCentralDirectory)(Dest)).Assign(this);
		}

		public override void Load(System.Object UserData)
		{
			base.Load(UserData);
			// Load first 18 bytes of packet.
			// Disk Number - UINT16
			// Central Directory Start Disk - UINT16
			// Count of entries in central directory on this disk - UINT16
			// Total count of entries in central directory - UINT16
			// Size of the central directory - UINT32
			// Offset of central directory - UINT32
			// Size of the comment - UINT16
			FBytesNeeded = 18;
		}

		public override void Save(System.Object UserData)
		{
			ref byte[] Spool = ref FInputSpool;
			byte[] CommentData = FComment;
			int CommentLength;
			if ((CommentData != null))
			{
				CommentLength = CommentData.Length;
			}
			else
			{
				CommentLength = 0;
			}

			// The total is 22 plus the comment, for example 27 bytes for a 5-byte comment.
			SBUtils.__Global.SetLength(ref Spool, (22 + CommentLength));
			// These offsets include the 4-byte signature, so DiskNumber at 4 matches offset 0 in
			// BodyLoaded.
			SBZipUtils.__Global.UINT32ToBuffer(ref FInputSpool, 0, 0x6054B50);
			SBZipUtils.__Global.UINT16ToBuffer(ref FInputSpool, 4, FDiskNumber);
			SBZipUtils.__Global.UINT16ToBuffer(ref FInputSpool, 6, FCentralDirStartDisk);
			SBZipUtils.__Global.UINT16ToBuffer(ref FInputSpool, 8, FEntriesOnDiskCount);
			SBZipUtils.__Global.UINT16ToBuffer(ref FInputSpool, 0xA, FEntriesCount);
			SBZipUtils.__Global.UINT32ToBuffer(ref FInputSpool, 0xC, FCentralDirSize);
			SBZipUtils.__Global.UINT32ToBuffer(ref FInputSpool, 0x10, FCentralDirOffset);
			ref byte[] LengthSpool = ref FInputSpool;
			int LengthOffset = 0x14;
			byte[] LengthData = FComment;
			int LengthValue;
			if ((LengthData != null))
			{
				LengthValue = LengthData.Length;
			}
			else
			{
				LengthValue = 0;
			}

			// The comment length goes in a 16-bit field at 0x14, just before the comment bytes at
			// 0x16.
			SBZipUtils.__Global.UINT16ToBuffer(ref LengthSpool, LengthOffset, ((uint) LengthValue));
			byte[] CheckData = FComment;
			int CheckLength;
			if ((CheckData != null))
			{
				CheckLength = CheckData.Length;
			}
			else
			{
				CheckLength = 0;
			}

			if (CheckLength > 0)
			{
				byte[] MoveSource = FComment;
				byte[] MoveData = FComment;
				int MoveLength;
				if ((MoveData != null))
				{
					MoveLength = MoveData.Length;
				}
				else
				{
					MoveLength = 0;
				}

				SBUtils.__Global.SBMove(MoveSource, 0, FInputSpool, 0x16, MoveLength);
			}

			// The spool is written whole and then truncated, so nothing loaded survives a save.
			DoWrite(FInputSpool, 0, ((int) FInputSpool.Length));
			SBUtils.__Global.SetLength(ref FInputSpool, 0);
		}

		public override void DataAvailable()
		{
			base.DataAvailable();
			// Check for loaded packet.
			if (FDataInSpool == FBytesNeeded) {
				// 0x12 is the 18 bytes Load requested. A nonzero comment length at offset 16
				// extends the request; for example, 5 raises it to 23.
				if (FBytesNeeded == 0x12 && SBZipUtils.__Global.BufferToUINT16(FInputSpool, 16) != 0) {
					// Load additional data of packet.
					FBytesNeeded += SBZipUtils.__Global.BufferToUINT16(FInputSpool, 16);
				}

				// With no comment the counts already match and BodyLoaded runs at once; otherwise
				// it runs on a later call once the comment has arrived.
				if (FBytesNeeded == FDataInSpool) {
					BodyLoaded();
				}
			}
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

		public uint EntriesOnDiskCount
		{
			get { return FEntriesOnDiskCount; }
			set { FEntriesOnDiskCount = value; }
		}

		public uint EntriesCount
		{
			get { return FEntriesCount; }
			set { FEntriesCount = value; }
		}

		public uint CentralDirSize
		{
			get { return FCentralDirSize; }
			set { FCentralDirSize = value; }
		}

		public uint CentralDirOffset
		{
			get { return FCentralDirOffset; }
			set { FCentralDirOffset = value; }
		}

		public byte[] Comment
		{
			get { return FComment; }
			set { FComment = value; }
		}
	}
}
