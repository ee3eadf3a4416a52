/*
 * Converts a home-directory extended request, which carries only a user name, to and from
 * FExtType/FExtData. SaveToBuffer writes the name as one length-prefixed SSH-encoded string.
 * LoadFromBuffer decodes that string from offset 0 when FExtType matches the home-directory
 * constant.
 */
using System;
using SBUtils;
using SBSftpCommon;

namespace SBSftpCommon
{
	public class TElSftpHomeDirectoryExtension : TSBSftpExtendedAttribute
	{
		internal string FUsername;
		
		public override void Destroy()
		{
			SBUtils.__Global.ReleaseString(ref FUsername);
			base.Destroy();
		}
		
		public override void Assign(TSBSftpExtendedAttribute Source)
		{
			base.Assign(Source);
			if (!(Source is TElSftpHomeDirectoryExtension))
				throw new EElSFTPError("Invalid parameter");
			FUsername = (Source as TElSftpHomeDirectoryExtension).FUsername;
		}
		
		public override bool LoadFromBuffer()
		{
			byte[] Tmp;
			bool result = false;
			if (!SBUtils.__Global.CompareContent(FExtType, __Global.SSH_EXT_HOME_DIRECTORY))
				return result;

			try
			{
				int TempInt3 = 0, TempInt1;
				TempInt1 = (FExtData != null) ? FExtData.Length : 0 ;
				// Reads only the first string; bytes after it are not examined, and a short buffer
				// fails through the catch below.
				Tmp = SBSSHUtils.__Global.ReadBuffer(FExtData, TempInt3, TempInt1);
				FUsername = SBSSHCommon.__Global.SSHDecodeString(Tmp,FUseUTF8, FCustomEncoding, FRemoteEncodingToLocal);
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
			FExtType = __Global.SSH_EXT_HOME_DIRECTORY;
			// The encoded temporary is released after framing, because only the framed copy is
			// kept in FExtData.
			byte[] Tmp = SBSSHCommon.__Global.SSHEncodeString(FUsername, FUseUTF8, FCustomEncoding, FRemoteEncodingFromLocal);
			FExtData = SBSSHUtils.__Global.WriteString(Tmp, false);
			SBUtils.__Global.ReleaseArray(ref Tmp);
		}
		
		public string Username
		{
			get { return FUsername; }
			set { FUsername = value; }
		}
	}
}
