/*
 * Converts a copy-file extended request (a source path, a destination path and an overwrite flag)
 * to and from FExtType/FExtData. Both paths go through the SSH string encoding with the inherited
 * UTF-8 and custom-encoding settings, so LoadFromBuffer and SaveToBuffer must run with the same
 * settings for names to round-trip. LoadFromBuffer parses only when FExtType is the copy-file
 * constant and returns false otherwise.
 */
using System;
using SBUtils;
using SBSftpCommon;

namespace SBSftpCommon
{
	public class TElSftpCopyFileExtension : TSBSftpExtendedAttribute
	{
		internal string FSource;
		internal string FDestination;
		internal bool FOverwrite;
		
		public override void Destroy()
		{
			SBUtils.__Global.ReleaseString(ref FSource);
			SBUtils.__Global.ReleaseString(ref FDestination);
			base.Destroy();
		}
		
		public override void Assign(TSBSftpExtendedAttribute Source)
		{
			base.Assign(Source);
			// The strings and the bool are copied directly; base.Assign has already run before
			// this type check.
			if (!(Source is TElSftpCopyFileExtension))
				throw new EElSFTPError("Invalid parameter");
			FSource = (Source as TElSftpCopyFileExtension).FSource;
			FDestination = (Source as TElSftpCopyFileExtension).FDestination;
			FOverwrite = (Source as TElSftpCopyFileExtension).FOverwrite;
		}
		
		public override bool LoadFromBuffer()
		{
			int Index, Length, TempLength;
			byte[] Tmp;
			bool result = false;
			if (!SBUtils.__Global.CompareContent(FExtType, __Global.SSH_EXT_COPY_FILE))
				return result;
			Index = 0;
			Length = (FExtData != null) ? FExtData.Length : 0 ;
			try
			{
				Tmp = SBSSHUtils.__Global.ReadBuffer(FExtData, Index, Length);
				FSource = SBSSHCommon.__Global.SSHDecodeString(Tmp,FUseUTF8, FCustomEncoding, FRemoteEncodingToLocal);
				SBUtils.__Global.ReleaseArray(ref Tmp);
				// Skips the source string by its stored length plus the 4-byte prefix, so a
				// 10-byte encoded path moves Index to 14.
				TempLength = (int)(SBSSHUtils.__Global.ReadLength(FExtData, Index, Length) + 4);
				Index = Index + TempLength;
				Tmp = SBSSHUtils.__Global.ReadBuffer(FExtData, Index, Length);
				FDestination = SBSSHCommon.__Global.SSHDecodeString(Tmp,FUseUTF8, FCustomEncoding, FRemoteEncodingToLocal);
				SBUtils.__Global.ReleaseArray(ref Tmp);
				TempLength = (int)(SBSSHUtils.__Global.ReadLength(FExtData, Index, Length) + 4);
				Index = Index + TempLength;
				// The flag is the last field; any bytes after it are not read.
				FOverwrite = SBSSHUtils.__Global.ReadBoolean(FExtData, Index, Length);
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
			FExtType = __Global.SSH_EXT_COPY_FILE;
			TempBuffers = new byte[5][];
			// Slots 0 and 2 hold the raw encoded paths, and slots 1 and 3 hold their
			// length-prefixed forms; only slots 1, 3 and 4 are concatenated.
			TempBuffers[0] = SBSSHCommon.__Global.SSHEncodeString(FSource, FUseUTF8, FCustomEncoding, FRemoteEncodingFromLocal);
			TempBuffers[1] = SBSSHUtils.__Global.WriteString(TempBuffers[0], false);
			TempBuffers[2] = SBSSHCommon.__Global.SSHEncodeString(FDestination, FUseUTF8, FCustomEncoding, FRemoteEncodingFromLocal);
			TempBuffers[3] = SBSSHUtils.__Global.WriteString(TempBuffers[2], false);
			TempBuffers[4] = SBSSHUtils.__Global.WriteBoolean(FOverwrite);
			FExtData = SBUtils.__Global.SBConcatMultipleArrays(new byte[][] { TempBuffers[1], 
				TempBuffers[3], TempBuffers[4] });
			int i__1, stop__2;
			stop__2 = 4;
			i__1 = 0;
			// All five slots, including the raw encodings, are released once the concatenation is
			// built.
			if (i__1 <= stop__2)
			{
				stop__2++;
				do {
					SBUtils.__Global.ReleaseArray(ref TempBuffers[i__1]);
					i__1++;
				} while (i__1 != stop__2);
			}
		}
		
		public string Source
		{
			get { return FSource; }
			set { FSource = value; }
		}
		
		public string Destination
		{
			get { return FDestination; }
			set { FDestination = value; }
		}
		
		public bool Overwrite
		{
			get { return FOverwrite; }
			set { FOverwrite = value; }
		}
	}
}
