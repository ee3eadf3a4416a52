/*
 * Holds the newline sequence of an SFTP extension. It reads the sequence from either of two
 * extension type names and always writes it back under SSH_EXT_NEWLINE.
 */
using SBSFTPCommon;
using SBConstants;
using SBUtils;
using SBSSHCommon;
using static SBUtils.__Global;

namespace SBSftpCommon
{
	public class TElSftpNewlineExtension : TSBSftpExtendedAttribute
	{
		internal byte[] FNewline;
		/// <summary>
		/// Runs the base copy first, then throws unless Source is also a newline extension. The
		/// newline array reference is shared, not duplicated.
		/// </summary>
		public override void Assign(TSBSftpExtendedAttribute Source)
		{
			base.Assign(Source);
			if (!(Source is TElSftpNewlineExtension))					
				throw new EElSFTPError("Invalid parameter");
			FNewline = (Source as TElSftpNewlineExtension).FNewline;
		}
		/// <summary>
		/// Returns false and an empty newline for any other type. For the second type, data whose
		/// first byte is zero is passed through ReadBuffer from offset 0. Otherwise the raw bytes
		/// are taken as the newline.
		/// </summary>
		public override bool LoadFromBuffer()
		{
			bool Result;
			if (CompareContent(FExtType, __Global.SSH_EXT_NEWLINE))
			{
				// FNewline and FExtData refer to the same array after this.
				FNewline = FExtData;
				Result = true;
			}
			else
                if (CompareContent(FExtType, __Global.SSH_EXT_NEWLINE_VANDYKE))
                {
                    if ((FExtData != null && FExtData.Length > 0) && (FExtData[0] == 0))
                        FNewline = SBSSHUtils.__Global.ReadBuffer(FExtData, 0, FExtData == null ? 0 : FExtData.Length);
                    else
                        FNewline = FExtData;
                    Result = true;
                }
                else
                {
                    FNewline = EmptyArray();
                    Result = false;
                }
			return Result;
		}
		public override void SaveToBuffer()
		{
			FExtType = (byte[])__Global.SSH_EXT_NEWLINE;
			FExtData = FNewline;
        }

		public byte[] Newline
		{
			get { return FNewline; }
			set { FNewline = value; }
		}
	}
}
