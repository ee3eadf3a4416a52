    /// <summary>
    ///  Combines possible SFTP authentication modes values.
    /// </summary>
    /// <exclude/>
    [sbx200jk("AuthType")]
    public class SftpAuthTypes {
        /// <summary>
        ///  None.
        /// </summary>
        public const int staNone = 1;
        /// <summary>
        ///  Password.
        /// </summary>
        public const int staPassword = 2;
        /// <summary>
        ///  Public key.
        /// </summary>
        public const int staPublicKey = 4;
        /// <summary>
        ///  Host-based.
        /// </summary>
        public const int staHostBased = 8;
        /// <summary>
        ///  Keyboard-interactive.
        /// </summary>
        public const int staKeyboardInteractive = 16;
        /// <summary>
        ///  Key agent.
        /// </summary>
        public const int staKeyAgent = 32;
        /// <summary>
        ///  GSSAPI key exchange.
        /// </summary>
        public const int staGSSKEX = 64;
        /// <summary>
        ///  GSSAPI with MIC.
        /// </summary>
        public const int staGSSMIC = 128;
    }
