    /// <summary>
    ///  Defines error codes.
    /// </summary>
    /// <exclude/>
    public class ElectronicIDErrorCodes {
        /// <summary>
        ///  Returned for multiple certs found.
        /// </summary>
        public const int reMultipleCerts = 31457281;
        /// <summary>
        ///  Returned for card type mismatch.
        /// </summary>
        public const int reCardTypeMismatch = 31457282;
    }
