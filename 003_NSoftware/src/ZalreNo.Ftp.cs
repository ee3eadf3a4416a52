    /// <summary>
    ///  Combines possible SFTP file types values.
    /// </summary>
    /// <exclude/>
    [sbx200jk("SftpFileType")]
    public class SftpFileTypes {
        /// <summary>
        ///  Regular file.
        /// </summary>
        public const int ftlFile = 0;
        /// <summary>
        ///  Directory.
        /// </summary>
        public const int ftlDirectory = 1;
        /// <summary>
        ///  Symbolic link.
        /// </summary>
        public const int ftlSymblink = 2;
        /// <summary>
        ///  Special file.
        /// </summary>
        public const int ftlSpecial = 3;
        /// <summary>
        ///  Unknown type.
        /// </summary>
        public const int ftlUnknown = 4;
        /// <summary>
        ///  Socket.
        /// </summary>
        public const int ftlSocket = 5;
        /// <summary>
        ///  Character device.
        /// </summary>
        public const int ftlCharDevice = 6;
        /// <summary>
        ///  Block device.
        /// </summary>
        public const int ftlBlockDevice = 7;
        /// <summary>
        ///  FIFO.
        /// </summary>
        public const int ftlFIFO = 8;
    }

    /// <summary>
    ///  Combines possible SFTP request action values.
    /// </summary>
    /// <exclude/>
    [sbx200jk("SftpRequestAction")]
    public class SftpRequestActions {
        /// <summary>
        ///  Accept client's request as usual.
        /// </summary>
        public const int aaAccept = 1;
        /// <summary>
        ///  Disconnect the client.
        /// </summary>
        public const int aaDisconnect = 2;
        /// <summary>
        ///  Return to the client the error response required by protocol.
        /// </summary>
        public const int aaDeny = 3;
    }


    /// <summary>
    ///  Combines possible SFTP request flags values.
    /// </summary>
    /// <exclude/>
    [sbx200jk("SftpFileOpenMode")]
    public class SftpFileOpenModes {
        /// <summary>
        ///  User can read from the opened file.
        /// </summary>
        public const int ofsfRead = 1;
        /// <summary>
        ///  User can write to the opened file.
        /// </summary>
        public const int ofsfWrite = 2;
        /// <summary>
        ///  User can start reading or writing at any position in the opened file.
        /// </summary>
        public const int ofsfRandomAccess = 4;
        /// <summary>
        ///  Empty file.
        /// </summary>
        public const int ofsfTruncate = 8;
        /// <summary>
        ///  File is created if it does not exist.
        /// </summary>
        public const int ofsfCreateNew = 16;
        /// <summary>
        ///  Any write operation will append data at the file's end.
        /// </summary>
        public const int ofsfAppend = 32;
        /// <summary>
        ///  Opens file and seeks at its end.
        /// </summary>
        public const int ofsfTail = 64;
        /// <summary>
        ///  Exclusive access.
        /// </summary>
        public const int ofsfExclusive = 128;
        /// <summary>
        ///  File is created or truncated.
        /// </summary>
        public const int ofsfCreateTruncate = 256;
        /// <summary>
        ///  File is a text file.
        /// </summary>
        public const int ofsfText = 512;
        /// <summary>
        ///  If the file already exists, then an error is generated.
        /// </summary>
        public const int ofsfCreateOnlyNonExist = 1024;
    }


    /// <summary>
    ///  Defines combined values of SFTP request access flags.
    /// </summary>
    /// <exclude/>
    [sbx200jk("SftpFileOpenAccess")]
    public class SftpFileOpenAccess {
        /// <summary>
        ///  User can read from the opened file.
        /// </summary>
        public const int ofaRead = 1;
        /// <summary>
        ///  User can write to the opened file.
        /// </summary>
        public const int ofaWrite = 2;
        /// <summary>
        ///  Any write operation will append data at the file's end.
        /// </summary>
        public const int ofaAppend = 4;
        /// <summary>
        ///  User can start reading or writing at any position in the opened file.
        /// </summary>
        public const int ofaRandomAccess = 8;
    }


    /// <summary>
    ///  Describes authentication method supported by server.
    /// </summary>
    /// <exclude/>
    [sbx200jk("SftpAuthMode")]
    public class SftpAuthModes {
        /// <summary>
        ///  Restricted access is allowed.
        /// </summary>
        public const int samRestricted = 0;
        /// <summary>
        ///  Full access is allowed.
        /// </summary>
        public const int samFull = 1;
    }
