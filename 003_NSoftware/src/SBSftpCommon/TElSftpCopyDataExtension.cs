/*
 * Converts a copy-data extended request between its fields and the raw FExtType/FExtData pair. The
 * fields are a read handle and offset, a write handle and offset, and a byte count. SaveToBuffer
 * always sets FExtType to the copy-data constant and writes the five fields in that order.
 * LoadFromBuffer reads them back in the same order, but only when FExtType matches.
 */
using System;
using SBUtils;
using SBSftpCommon;

namespace SBSftpCommon
{
	public class TElSftpCopyDataExtension : TSBSftpExtendedAttribute
	{
		internal byte[] FReadHandle;
		internal long FReadOffset;
		internal byte[] FWriteHandle;
		internal long FWriteOffset;
		internal long FDataLength;
		
		public override void Assign(TSBSftpExtendedAttribute Source)
		{
			base.Assign(Source);
			if (!(Source is TElSftpCopyDataExtension))
				throw new EElSFTPError("Invalid parameter");
			// Both handles are cloned so this object owns its arrays; if the type check above
			// failed, base.Assign had already run.
			FReadHandle = SBUtils.__Global.CloneArray((Source as TElSftpCopyDataExtension).FReadHandle);
			FReadOffset = (Source as TElSftpCopyDataExtension).FReadOffset;
			FWriteHandle = SBUtils.__Global.CloneArray((Source as TElSftpCopyDataExtension).FWriteHandle);
			FWriteOffset = (Source as TElSftpCopyDataExtension).FWriteOffset;
			FDataLength = (Source as TElSftpCopyDataExtension).FDataLength;
		}
		
		public override bool LoadFromBuffer()
		{
			int Index, TempLength, Length;
			bool result = false;
			// Any other extension type returns false without touching the fields.
			if (!SBUtils.__Global.CompareContent(FExtType, __Global.SSH_EXT_COPY_DATA))
				return result;
			Index = 0;
			// No minimum length is checked here. Truncated data relies on the readers raising an
			// error, which the catch turns into a false result unless the handler rethrows.
			Length = (FExtData != null) ? FExtData.Length : 0 ;
			try
			{
				FReadHandle = SBSSHUtils.__Global.ReadBuffer(FExtData, Index, Length);
				// Each handle is skipped by its stored length plus the 4-byte prefix; for example,
				// an 8-byte handle at 0 moves Index to 12, and the offset after it moves Index to
				// 20.
				TempLength = (int)(SBSSHUtils.__Global.ReadLength(FExtData, Index, Length) + 4);
				Index = Index + TempLength;
				FReadOffset = SBSSHUtils.__Global.ReadUINT64(FExtData, Index, Length);
				Index = Index + 8;
				FWriteHandle = SBSSHUtils.__Global.ReadBuffer(FExtData, Index, Length);
				TempLength = (int)(SBSSHUtils.__Global.ReadLength(FExtData, Index, Length) + 4);
				Index = Index + TempLength;
				FWriteOffset = SBSSHUtils.__Global.ReadUINT64(FExtData, Index, Length);
				Index = Index + 8;
				FDataLength = SBSSHUtils.__Global.ReadUINT64(FExtData, Index, Length);
				result = true;
			}
			catch (Exception E)
			{
				if (SBBaseClasses.__Global.DefaultExceptionHandler(E, ""))
					throw;
			}
			return result;
		}
		
		public override void SaveToBuffer()
		{
			byte[][] TempBuffers;
			FExtType = __Global.SSH_EXT_COPY_DATA;
			TempBuffers = new byte[5][];
			TempBuffers[0] = SBSSHUtils.__Global.WriteString(FReadHandle, false);
			TempBuffers[1] = SBUtils.__Global.GetBytes64(FReadOffset);
			TempBuffers[2] = SBSSHUtils.__Global.WriteString(FWriteHandle, false);
			TempBuffers[3] = SBUtils.__Global.GetBytes64(FWriteOffset);
			TempBuffers[4] = SBUtils.__Global.GetBytes64(FDataLength);
			// Body layout: read handle, 8-byte read offset, write handle, 8-byte write offset,
			// 8-byte length.
			FExtData = SBUtils.__Global.SBConcatMultipleArrays(new byte[][] { TempBuffers[0], 
				TempBuffers[1], TempBuffers[2], TempBuffers[3], TempBuffers[4] });
			int i__1, stop__2;
			stop__2 = 4;
			i__1 = 0;
			if (i__1 <= stop__2)
			{
				stop__2++;
				do {
					SBUtils.__Global.ReleaseArray(ref TempBuffers[i__1]);
					i__1++;
				} while (i__1 != stop__2);
			}
		}
		
		public byte[] ReadHandle
		{
			get { return FReadHandle; }
			set { FReadHandle = value; }
		}
		
		public long ReadOffset
		{
			get { return FReadOffset; }
			set { FReadOffset = value; }
		}
		
		public byte[] WriteHandle
		{
			get { return FWriteHandle; }
			set { FWriteHandle = value; }
		}
		
		public long WriteOffset
		{
			get { return FWriteOffset; }
			set { FWriteOffset = value; }
		}
		
		public long DataLength
		{
			get { return FDataLength; }
			set { FDataLength = value; }
		}
	}
}
