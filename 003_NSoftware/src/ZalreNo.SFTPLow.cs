    /// <summary>
    ///  Provides utility methods for working with files.
    /// </summary>
    public class SftpUtils {
        /// <summary>
        ///  Returns bit flags for all values within the given range.
        /// </summary>
        /// <param name="low"></param>
        /// <param name="high"></param>
        /// <returns></returns>
        /// <exclude/>
        public static short GetRangeFlags(int low, int high) {
            // Builds a mask in which bit n is set when n lies inside the closed range low..high,
            // for n from 0 to 6 only. For example, low=2 and high=4 sets 0x0004, 0x0008 and
            // 0x0010, giving 0x001C. Values outside 0..6 add nothing, so low=-5 and high=100 gives
            // 0x007F. If low is greater than high, no check passes and the result is 0.
            var result = (short)0x0000;
            // Each test sets one bit when its value lies inside the range. The tests are
            // independent, so their order does not change the result.
            if ((low <= 0x00000000) && (high >= 0x00000000)) {
                result |= (short)(0x0001);
            }
            if ((low <= 0x00000001) && (high >= 0x00000001)) {
                result |= (short)(0x0002);
            }
            if ((low <= 0x00000002) && (high >= 0x00000002)) {
                result |= (short)(0x0004);
            }
            if ((low <= 0x00000003) && (high >= 0x00000003)) {
                result |= (short)(0x0008);
            }
            if ((low <= 0x00000004) && (high >= 0x00000004)) {
                result |= (short)(0x0010);
            }
            if ((low <= 0x00000005) && (high >= 0x00000005)) {
                result |= (short)(0x0020);
            }
            if ((low <= 0x00000006) && (high >= 0x00000006)) {
                result |= (short)(0x0040);
            }
            // The largest possible result is 0x007F. It fits in a short without touching the sign
            // bit.
            return result;
        }
        /// <summary>
        ///  Validates the authentication type value.
        /// </summary>
        /// <param name="authType"></param>
        /// <returns></returns>
        /// <exclude/>
        public static int CheckAuthType(int authType) {
            // Passes through only the single values 1, 2, 4, 8, 16 and 128. Anything else takes
            // the default path, including 32, 64 and any OR-ed combination such as 3.
            int result;
            switch (authType) {
                default: {
                        // The result is set to 1 before sbx200jo.b is called, so if that call
                        // returns, the method yields 1 for an unlisted value.
                        result = 0x00000001;
                        sbx200jo.b(0x01E00002, "Invalid SAML binding type: " + sbx200jo.a(authType));
                        break;
                    }
                case 0x00000001:
                    {
                        result = 0x00000001;
                        break;
                    }
                case 0x00000002:
                    {
                        result = 0x00000002;
                        break;
                    }
                case 0x00000004:
                    {
                        result = 0x00000004;
                        break;
                    }
                case 0x00000008:
                    {
                        result = 0x00000008;
                        break;
                    }
                case 0x00000010:
                    {
                        result = 0x00000010;
                        break;
                    }
                case 0x00000080:
                    {
                        result = 0x00000080;
                        break;
                    }
            }
            return result;
        }
        /// <summary>
        ///  Converts IntType to SFTP file type.
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        /// <exclude/>
        public static SBSftpCommon.TSBSftpFileType IntToFileType(int value) {
            // Maps the integer file-type codes 0 to 8 onto TSBSftpFileType. Code 4 and every value
            // outside 0 to 8 (for example -1 or 9) all give ftUnknown.
            SBSftpCommon.TSBSftpFileType result;
            switch (value) {
                default: {
                        result = SBSftpCommon.TSBSftpFileType.ftUnknown;
                        break;
                    }
                // For codes 0 to 8 this mapping and FileTypeToInt are inverses, so
                // FileTypeToInt(IntToFileType(v)) == v. For any other v the round trip yields 4.
                case 0x00000000:
                    {
                        result = SBSftpCommon.TSBSftpFileType.ftFile;
                        break;
                    }
                case 0x00000001:
                    {
                        result = SBSftpCommon.TSBSftpFileType.ftDirectory;
                        break;
                    }
                case 0x00000002:
                    {
                        result = SBSftpCommon.TSBSftpFileType.ftSymblink;
                        break;
                    }
                case 0x00000003:
                    {
                        result = SBSftpCommon.TSBSftpFileType.ftSpecial;
                        break;
                    }
                case 0x00000004:
                    {
                        result = SBSftpCommon.TSBSftpFileType.ftUnknown;
                        break;
                    }
                case 0x00000005:
                    {
                        result = SBSftpCommon.TSBSftpFileType.ftSocket;
                        break;
                    }
                case 0x00000006:
                    {
                        result = SBSftpCommon.TSBSftpFileType.ftCharDevice;
                        break;
                    }
                case 0x00000007:
                    {
                        result = SBSftpCommon.TSBSftpFileType.ftBlockDevice;
                        break;
                    }
                case 0x00000008:
                    {
                        result = SBSftpCommon.TSBSftpFileType.ftFIFO;
                        break;
                    }
            }
            return result;
        }
        /// <summary>
        ///  Converts SFTP file type to IntType.
        /// </summary>
        /// <param name="fileType"></param>
        /// <returns></returns>
        /// <exclude/>
        public static int FileTypeToInt(SBSftpCommon.TSBSftpFileType fileType) {
            // Performs the reverse of IntToFileType. ftUnknown and any enum value not listed here
            // both become 4, so 4 is the catch-all code in both directions.
            int result;
            switch (fileType) {
                default: {
                        result = 0x00000004;
                        break;
                    }
                case SBSftpCommon.TSBSftpFileType.ftFile:
                    {
                        result = 0x00000000;
                        break;
                    }
                case SBSftpCommon.TSBSftpFileType.ftDirectory:
                    {
                        result = 0x00000001;
                        break;
                    }
                case SBSftpCommon.TSBSftpFileType.ftSymblink:
                    {
                        result = 0x00000002;
                        break;
                    }
                case SBSftpCommon.TSBSftpFileType.ftSpecial:
                    {
                        result = 0x00000003;
                        break;
                    }
                case SBSftpCommon.TSBSftpFileType.ftUnknown:
                    {
                        result = 0x00000004;
                        break;
                    }
                case SBSftpCommon.TSBSftpFileType.ftSocket:
                    {
                        result = 0x00000005;
                        break;
                    }
                case SBSftpCommon.TSBSftpFileType.ftCharDevice:
                    {
                        result = 0x00000006;
                        break;
                    }
                case SBSftpCommon.TSBSftpFileType.ftBlockDevice:
                    {
                        result = 0x00000007;
                        break;
                    }
                case SBSftpCommon.TSBSftpFileType.ftFIFO:
                    {
                        result = 0x00000008;
                        break;
                    }
            }
            return result;
        }
    }
