/*
 * Converts a statvfs extended request, which holds just a path, to and from FExtType/FExtData. The
 * path is one length-prefixed string in the inherited SSH encoding. LoadFromBuffer parses it only
 * when FExtType equals the statvfs constant and otherwise returns false.
 */
using System;
using SBUtils;
using SBSftpCommon;

namespace SBSftpCommon
{
	public class TElSftpStatvfsExtension : TSBSftpExtendedAttribute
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
			if (!(Source is TElSftpStatvfsExtension))
				throw new EElSFTPError("Invalid parameter");
			FPath = (Source as TElSftpStatvfsExtension).FPath;
		}
		
		public override bool LoadFromBuffer()
		{
			int Index, Len;
			byte[] Tmp;
			bool result = false;
			if (!SBUtils.__Global.CompareContent(FExtType, __Global.SSH_EXT_STATVFS))
				return result;
			Index = 0;
			Len = (FExtData != null) ? FExtData.Length : 0 ;
			try
			{
				// Reads the single string at offset 0 and ignores anything after it; a truncated
				// buffer ends in the catch.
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
			FExtType = __Global.SSH_EXT_STATVFS;
			// Overwrites any previous FExtType and FExtData.
			FExtData = SBSSHUtils.__Global.WriteString(SBSSHCommon.__Global.SSHEncodeString(FPath, FUseUTF8, FCustomEncoding, FRemoteEncodingFromLocal), false);
		}
		
		public string Path
		{
			get { return FPath; }
			set { FPath = value; }
		}
	}
}
