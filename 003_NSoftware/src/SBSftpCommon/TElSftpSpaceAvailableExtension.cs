/*
 * Converts a space-available extended request, whose only field is a path, to and from
 * FExtType/FExtData. The path is stored as a single length-prefixed string in the inherited SSH
 * encoding. LoadFromBuffer returns false for any other extension type, or when the handler
 * suppresses a read error.
 */
using System;
using SBUtils;
using SBSftpCommon;

namespace SBSftpCommon
{
	public class TElSftpSpaceAvailableExtension : TSBSftpExtendedAttribute
	{
		internal string FPath;
		
		public override void Destroy()
		{
			SBUtils.__Global.ReleaseString(ref FPath);
			base.Destroy();
		}
		
		public override void Assign(TSBSftpExtendedAttribute Source)
		{
			base.Assign(Source);
			if (!(Source is TElSftpSpaceAvailableExtension))
				throw new EElSFTPError("Invalid parameter");
			// The path string is shared with Source; base.Assign runs before the type check.
			FPath = (Source as TElSftpSpaceAvailableExtension).FPath;
		}
		
		public override bool LoadFromBuffer()
		{
			int Index, Len;
			byte[] Tmp;
			bool result = false;
			if (!SBUtils.__Global.CompareContent(FExtType, __Global.SSH_EXT_SPACE_AVAILABLE))
				return result;
			Index = 0;
			Len = (FExtData != null) ? FExtData.Length : 0 ;
			try
			{
				// Only the first string is read, starting at offset 0; any trailing bytes are
				// ignored.
				Tmp = SBSSHUtils.__Global.ReadBuffer(FExtData, Index, Len);
				FPath = SBSSHCommon.__Global.SSHDecodeString(Tmp,FUseUTF8, FCustomEncoding, FRemoteEncodingToLocal);
				SBUtils.__Global.ReleaseArray(ref Tmp);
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
			FExtType = __Global.SSH_EXT_SPACE_AVAILABLE;
			FExtData = SBSSHUtils.__Global.WriteString(SBSSHCommon.__Global.SSHEncodeString(FPath, FUseUTF8, FCustomEncoding, FRemoteEncodingFromLocal), false);
		}
		
		public string Path
		{
			get { return FPath; }
			set { FPath = value; }
		}
	}
}
