/*
 * Models the SFTP version-select extension, which carries one protocol version as text. The
 * version is held in FVersion as a single bit, 1 << n for version n, and also as the string
 * FVersionStr. LoadFromBuffer parses the string into the bit, and SaveToBuffer turns the bit back
 * into a string before encoding it. VersionInt converts between the bit and the plain number n.
 */
using System;
using SBSFTPCommon;
using SBSSHCommon;
using SBConstants;
using SBUtils;
using static SBUtils.__Global;

namespace SBSftpCommon
{
	public class TElSftpVersionSelectExtension : TSBSftpExtendedAttribute
	{
		internal short FVersion;
        internal string FVersionStr;
        /// <summary>
        /// Inverts the bit form; for example, FVersion 8 gives 3. Any value other than 2, 4, 8, 16,
        /// 32 or 64 gives 0, and that includes 1.
        /// </summary>
        internal int GetVersionInt()
        {
            int Result = 0;
            if (FVersion == 2)
                Result = 1;
            else
                if (FVersion == 4)
                    Result = 2;
                else
                    if (FVersion == 8)
                        Result = 3;
                    else
                        if (FVersion == 16)
                            Result = 4;
                        else
                            if (FVersion == 32)
                                Result = 5;
                            else
                                if (FVersion == 64)
                                    Result = 6;
            return Result;
        }

        /// <summary>
        /// Maps n from 0 to 6 to 1 &lt;&lt; n; for example, 5 gives 32. Values outside that range
        /// leave FVersion unchanged. Setting 0 stores 1, which GetVersionInt reads back as 0.
        /// </summary>
        internal void SetVersionInt(int Value)
        {
            if (Value == 0)
                FVersion = 1;
            else
                if (Value == 1)
                    FVersion = 2;
                else
                    if (Value == 2)
                        FVersion = 4;
                    else
                        if (Value == 3)
                            FVersion = 8;
                        else
                            if (Value == 4)
                                FVersion = 16;
                            else
                                if (Value == 5)
                                    FVersion = 32;
                                else
                                    if (Value == 6)
                                        FVersion = 64;
        }

        /// <summary>
        /// Runs the base copy first, then throws unless Source is also a version-select extension.
        /// </summary>
        public override void Assign(TSBSftpExtendedAttribute Source)
		{
			base.Assign(Source);
			if (!(Source is TElSftpVersionSelectExtension))					
				throw new EElSFTPError("Invalid parameter");
			FVersion = (Source as TElSftpVersionSelectExtension).FVersion; 
			FVersionStr = (Source as TElSftpVersionSelectExtension).FVersionStr;
		}
		/// <summary>
		/// Returns false if the type is not version-select, or if the text is not "1" to "6". In
		/// that second case, FVersionStr keeps the unrecognised text while FVersion keeps its
		/// earlier value.
		/// </summary>
		public override bool LoadFromBuffer()
		{
			bool Result;
            Result = false;
            if (CompareContent(this.FExtType, __Global.SSH_EXT_VERSION_SELECT))
            {
                this.FVersionStr = SBSSHUtils.__Global.ReadString(FExtData, 0, FExtData == null ? 0 : FExtData.Length);
                if (FVersionStr == "1")
                    FVersion = 2;
                else                
                    if (FVersionStr == "2")
                        FVersion = 4;
                    else
                        if (FVersionStr == "3")
                            FVersion = 8;
                        else
                            if (FVersionStr == "4")
                                FVersion = 16;
                            else
                                if (FVersionStr == "5")
                                    FVersion = 32;
                                else
                                    if (FVersionStr == "6")
                                        FVersion = 64;
                                    else
                                        return Result;
                Result = true;
            }
            return Result;
		}
		/// <summary>
		/// FVersionStr is rebuilt from FVersion; for example, 16 gives "4". For any other FVersion,
		/// the existing string is encoded as it stands, so a value set through VersionStr survives
		/// only when Version is not one of the six known bits.
		/// </summary>
		public override void SaveToBuffer()
		{
            FExtType = (byte[])__Global.SSH_EXT_VERSION_SELECT;
            if (FVersion == 2)
                FVersionStr = "1";
            else                
                if (FVersion == 4)
                    FVersionStr = "2";
                else
                    if (FVersion == 8)
                        FVersionStr = "3";
                    else
                        if (FVersion == 16)
                            FVersionStr = "4";
                        else
                            if (FVersion == 32)
                                FVersionStr = "5";
                            else
                                if (FVersion == 64)
                                    FVersionStr = "6";
            // The text is turned into bytes and written into FExtData through WriteString, and the
            // intermediate array is released afterwards.
            byte[] Buff = BytesOfString(FVersionStr);
            FExtData = SBSSHUtils.__Global.WriteString(Buff, false);
            ReleaseArray(ref Buff);
        }

		/// <summary>
		/// This is the raw bit value, not the version number; VersionInt gives the number.
		/// </summary>
		public short Version
		{
			get { return FVersion; }
			set { FVersion = value; }
        }

        public int VersionInt
        {
            get { return this.GetVersionInt(); }
            set { this.SetVersionInt(value); }
        }
        
        /// <summary>
        /// Setting this does not change Version. SaveToBuffer overwrites it whenever Version holds
        /// a known bit.
        /// </summary>
        public string VersionStr
        {
            get { return FVersionStr; }
            set { FVersionStr = value; }
    }
	}
}
