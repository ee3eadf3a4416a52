    /// <summary>
    ///  Defines key property error codes.
    /// </summary>
    /// <exclude/>
    public class KeyPropertyErrorCodes {
        /// <summary>
        ///  Key length mismatching usage bits.
        /// </summary>
        public const int kpeBadUsageVsLength = 1280;
        /// <summary>
        ///  Unexpected leading zeros.
        /// </summary>
        public const int kpeUnexpectedLeadingZeros = 1281;
        /// <summary>
        ///  Too short.
        /// </summary>
        public const int kpeTooShort = 1282;
        /// <summary>
        ///  Too long.
        /// </summary>
        public const int kpeTooLong = 1283;
    }
