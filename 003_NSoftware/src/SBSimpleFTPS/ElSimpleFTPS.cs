/*
 * Declares the FTPS error type, the file-operation and chunk-state enums, a record for one listing
 * entry, and a static __Global class. __Global holds option codes, error codes, message texts, FTP
 * reply-code sets and two directory-listing parsers. Each parser takes one raw line of a server
 * listing and a TSBFTPFileInfo passed by ref, fills fields as it goes, and returns true only when
 * the whole line was understood. Both split the line with a TElStringTokenizer on tabs and spaces
 * and keep everything after a fixed number of tokens as the file name, so names containing spaces
 * survive. Both free every tokenizer and list they create in finally blocks.
 */
namespace SBSimpleFTPS {
using System;
using SBSimpleFTPClient;
using SBSimpleFTPSClient;
using SBStrUtils;
using SBStringList;
using SBSSLCommon;
using SBTypes;
using SBUtils;
using SBBaseClasses;

/// <summary>
/// Kinds of single-file work; __Global repeats the same members as constants that can be named
/// without the enum prefix.
/// </summary>
public enum TSBFtpFileOperation {
        ffoDownloadFile,                             /* Download specified file */
        ffoUploadFile,                               /* Upload specified file */
        ffoDeleteFile,                               /* Delete specified (remote) file */
        ffoMakeDir                                   /* Create specified directory on the server */
    }
        
    /// <summary>
    /// Chunk states in declaration order, numbered 0 to 3; __Global mirrors them as constants.
    /// </summary>
    public enum TSBFTPSTransferChunkState {
        tcsPrepared,
        tcsActive,
        tcsSucceeded,
        tcsFailed
    };


    public partial class EElFTPSError : ESecureBlackboxError {
        /// <summary>
        /// Every constructor in this class passes its arguments unchanged to the matching
        /// ESecureBlackboxError constructor and adds nothing, so the choice of overload only
        /// decides which codes and format parameters the base receives.
        /// </summary>
        public EElFTPSError(string AMessage) : base(AMessage) {
        }
        
        public EElFTPSError(int AErrorCode, string AMessage) : base(AErrorCode, AMessage) {
        }
        
        public EElFTPSError(int AErrorCode, int ASupplErrorCode, string AMessage) : base(AErrorCode, ASupplErrorCode, AMessage) {
        }
        
        public EElFTPSError(int AErrorCode, string AMessage, Exception InnerException) : base (AErrorCode, AMessage, InnerException) {
        }
        
        public EElFTPSError(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage) : base(AErrorCode, AMessage, AInsertErrorCodeToMessage) {
        }        
        
        public EElFTPSError(int AErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, AMessageFormat, Param1) {
        }
        
        public EElFTPSError(int AErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, AMessageFormat, Param1) {
        }
        
        public EElFTPSError(int AErrorCode, string AMessageFormat, string Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) {
        }    
        
        public EElFTPSError(int AErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) {
        }    

        public EElFTPSError(int AErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) {
        }            

        public EElFTPSError(int AErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) {
        }
        
        public EElFTPSError(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3) {
        }

        public EElFTPSError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3) {
        }
        
        public EElFTPSError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4) {
        }
        
        public EElFTPSError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1) {
        }
        
        public EElFTPSError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1) {
        }    
        
        public EElFTPSError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) {
        }    
        
        public EElFTPSError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) {
        }    
        
        public EElFTPSError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) {
        }
    }

    /// <summary>
    /// FileType and EntryFormat hold small integer codes rather than enum values, so the parsers
    /// cast enum members to Int16 when writing them; RawData keeps the unparsed line.
    /// </summary>
    public struct TSBFTPFileInfo {
        public String FileName;
        public Int64 FileSize;
        public Int16 FileType;
        public DateTime FileDate;
        public Int16 EntryFormat;
        public String RawData;

        /// <summary>
        /// Releases only the two string fields; size, type, date and format keep their values, so a
        /// reused record must be refilled before it is read again.
        /// </summary>
        public void Cleanup() {
            SBUtils.__Global.ReleaseString(ref FileName);
            SBUtils.__Global.ReleaseString(ref  RawData);
        }
    }

/// <summary>
/// Module-level store of constants and static helpers; Unit derives from it, so every member here
/// can also be reached through that name.
/// </summary>
public class __Global {

    /// <summary>
    /// Aliases of the enum members, so code can write ffoUploadFile instead of
    /// TSBFtpFileOperation.ffoUploadFile.
    /// </summary>
    public const TSBFtpFileOperation
        ffoDownloadFile = TSBFtpFileOperation.ffoDownloadFile,
        ffoUploadFile = TSBFtpFileOperation.ffoUploadFile,
        ffoDeleteFile = TSBFtpFileOperation.ffoDeleteFile,
        ffoMakeDir = TSBFtpFileOperation.ffoMakeDir;
        
    public const TSBFTPSTransferChunkState
        tcsPrepared = TSBFTPSTransferChunkState.tcsPrepared,
        tcsActive = TSBFTPSTransferChunkState.tcsActive,
        tcsSucceeded = TSBFTPSTransferChunkState.tcsSucceeded,
        tcsFailed = TSBFTPSTransferChunkState.tcsFailed;

    /// <summary>
    /// Each error code is the facility value plus an offset. The two control-channel codes add 1
    /// and 2, reply errors add ERROR_COMM_OPERATION_BASE (1024 + 1 = 1025, 1024 + 2 = 1026), and
    /// local file errors add ERROR_FS_OPERATION_BASE (2048 + 1 through 2048 + 5). Keeping a new
    /// code in its group means using the next offset above that group's base.
    /// </summary>
    public const int
        ERROR_FACILITY_FTPS          = 114688,
        ERROR_COMM_OPERATION_BASE = (1024),
        ERROR_FS_OPERATION_BASE = (2048),
        SB_FTPS_ERROR_CONTROL_CHANNEL_HANGUP = (int)(ERROR_FACILITY_FTPS + 1),
        SB_FTPS_ERROR_CONTROL_CHANNEL_NO_DATA = (int)(ERROR_FACILITY_FTPS + 2),
        SB_FTPS_ERROR_UNACCEPTED_REPLY_CODE = (int)(ERROR_FACILITY_FTPS + 1025),
        SB_FTPS_ERROR_INVALID_REPLY = (int)(ERROR_FACILITY_FTPS + 1026),
        SB_FTPS_ERROR_LOCAL_SOURCE_NOT_FILE = (int)(ERROR_FACILITY_FTPS + 2049),
        SB_FTPS_ERROR_LOCAL_TARGET_NOT_FILE = (int)(ERROR_FACILITY_FTPS + 2050),
        SB_FTPS_ERROR_RESUME_OFFSET_TOO_LARGE = (int)(ERROR_FACILITY_FTPS + 2051),
        SB_FTPS_ERROR_OPERATION_CRITERIA_NOT_MET = (int)(ERROR_FACILITY_FTPS + 2052),
        SB_FTPS_ERROR_TIMES_NOT_SET = (int)(ERROR_FACILITY_FTPS + 2053);
    
    /// <summary>
    /// Most groups start at 0 and overlap in value: fsPlain, ttASCII, acAuto, fsDisconnected and
    /// cmCRC are all 0. A value therefore only has meaning next to the field it belongs to.
    /// fsPlain/fsEncrypted and fsDisconnected/fsConnected even share the same prefix and the same
    /// numbers.
    /// </summary>
    public const int fsPlain = 0;
    public const int fsEncrypted = 1;
    public const int ttASCII = 0;
    public const int ttBinary = 1;
    public const int acAuto = 0;
    public const int acAuthTLS = 1;
    /// <summary>
    /// acAuthTLS to acAuthTLSC (1 to 4) follow the order of AuthCmdParams, whose indices run 0 to
    /// 3, so value minus 1 gives the entry in the same position. For example, acAuthSSL (2) lines
    /// up with AuthCmdParams[1], "SSL". acAuto has no entry there.
    /// </summary>
    public const int acAuthSSL = 2;
    public const int acAuthTLSP = 3;
    public const int acAuthTLSC = 4;
    public const int ptNone = 0;
    public const int ptUserSite = 1;
    public const int ptSite = 2;
    public const int ptOpen = 3;
    public const int ptUserPass = 4;
    public const int ptTransparent = 5;
    /// <summary>
    /// The two parsers below report their format through the TSBFTPFileEntryFormat enum cast to
    /// Int16, not through these constants.
    /// </summary>
    public const int fefUnknown = 0;
    public const int fefUnix = 1;
    public const int fefWindows = 2;
    public const int fefMLSD = 3;
    public const int fetUnknown = 0;
    public const int fetDirectory = 1;
    public const int fetFile = 2;
    public const int fetSymlink = 3;
    public const int fetSpecial = 4;
    public const int fetCurrentDirectory = 5;
    public const int fetParentDirectory = 6;
    public const int fsDisconnected = 0;
    public const int fsConnected = 1; 
    public const int fsLoggedIn = 2;
    public const int cmCRC = 0;
    public const int cmMD5 = 1;
    public const int cmSHA1 = 2;
    /// <summary>
    /// Option flags are distinct powers of two. Several can be combined in one int with |, e.g.
    /// foSyncDataChannel | foStreamingASCIIMode = 2 | 8 = 10, and each can be tested with &amp;.
    /// </summary>
    public const int foCCCSiteWorkaround = 1;
    public const int foSyncDataChannel = 2; 
    public const int foSmartSSLSetup = 4;
    public const int foStreamingASCIIMode = 8;
    public const int foPreallocateStorage = 16;
    public const int foTLSLayerKeepAlives = 32;
    
    /// <summary>
    /// Message texts use C-style %d and %s placeholders rather than .NET {0} ones; the number and
    /// kinds of placeholders must match the parameters handed over with each text.
    /// </summary>
    internal const string SConnAlreadyEstablished = "FTPS Connection already established",
    SConnNotPresent = "FTPS Connection not present",
    SConnError = "Connection failed",
    SUnacceptedReply = "Unaccepted server reply code %d",
    SUnacceptedReplyCodeCmd = "Unaccepted server reply code %d to command %s",
    SInvalidReply = "Invalid server reply",
    SCntlError = "Control channel transfer error %d",
    SDataError = "Data channel transfer error %d",
    SDataConnError = "Can't establish data connection due to error %d",
    SDataConnWrongResponseError = "Can't establish data connection due to unexpected response code %d",
    SErrorSSLEstablish = "Error occured while enabling SSL/TLS on command channel",
    STimeoutSSLEstablish = "Timeout occured while enabling SSL/TLS on command channel",
    SErrorSSLNegotiation = "Server cannot perform SSL/TLS negotiation",
    SErrorSSLData = "Error occured while establishing SSL/TLS data connection",
    STimeoutSSLData = "Timeout occured while establishing SSL/TLS data connection",
    STimeout = "Timeout occured",
    SModeZError = "Unsupported MODE Z parameter",
    SModeZContextError = "Uninitialized ZLib context",
    SUnassignedValidationHandler = "Certificate validation handler is not assigned. Please handle the OnCertificateValidate event and implement proper certificate validation code there.",
    SSocketError = "Socket error %d",
    SNotAnFTPClientObject = "The passed parameter is not a valid TElSimpleFTPSClient object",
    SFailedToParseFileListingEntry = "Failed to parse file listing entry (unsupported listing format?)",
    SServerDoesNotSupportRequestedDCProtMode = "Server does not support requested data channel protection mode",
    SResumeOffsetTooLarge = "Resume offset (%d) is too large",
    SInternalBufferSizeExceeded = "The size of internal buffer has been exceeded",
    SCntlChannelStoppedResponding = "Server stopped responding on control channel (transfer succeeded)",
    SLocalSourceNotFile = "Source entry exists and is not a file - can not read", 
    SLocalTargetNotFile = "Destination entry (\"%s\") exists and is not a file - can not override", 
    SFailedToWriteFileAttributes = "Failed to write file attributes due to error %d",
    SMultiElementOperationCancelledIntl = "Multi-element operation cancelled (internal)", 
    SInvalidExtendedPassiveAddr = "Invalid extended passive address",
    SUnknownEncoding = "Unknown code page";

    /// <summary>
    /// Sets of three-digit FTP reply codes, one per command or situation. A set may mix success
    /// codes with 5xx refusal codes, as FeatAccCodes and SizeAccCodes do. The arrays are shared
    /// static instances, so writing into an element would change them for every user.
    /// </summary>
    internal static readonly Int16[] AuthAccCodes = new Int16[]{234, 334};
    internal static readonly Int16[] MKDAccCodes = new Int16[]{257, 250};
    internal static readonly Int16[] RMDAccCodes = new Int16[]{250};
    internal static readonly Int16[] RNTOAccCodes = new Int16[]{250};
    internal static readonly Int16[] RNFRAccCodes = new Int16[]{350};
    internal static readonly Int16[] ReinAccCodes = new Int16[]{120, 220};
    internal static readonly Int16[] OKAccCodes = new Int16[]{200, 220};
    internal static readonly Int16[] CCCAccCodes = new Int16[]{200};
    internal static readonly Int16[] ModeZAccCodes = new Int16[]{200, 504, 501}; /* mode z successful, modez unsupported, modez parameter unknown */
    internal static readonly Int16[] DeleAccCodes = new Int16[]{200, 250};
    internal static readonly Int16[] PwdAccCodes = new Int16[]{257, 230};
    internal static readonly Int16[] SystAccCodes = new Int16[]{215};
    internal static readonly Int16[] AborAccCodes = new Int16[]{225, 226};
    internal static readonly Int16[] AcctAccCodes = new Int16[]{230, 202};
    internal static readonly Int16[] CwdAccCodes = new Int16[]{250, 230, 200};
    internal static readonly Int16[] CDUpAccCodes = new Int16[]{200, 250};
    internal static readonly Int16[] SMNTAccCodes = new Int16[]{202, 250};
    internal static readonly Int16[] ListAccCodes = new Int16[]{125, 150};
    internal static readonly Int16[] PasvAccCodes = new Int16[]{227};
    internal static readonly Int16[] RestAccCodes = new Int16[]{350};
    internal static readonly Int16[] RetrAccCodes = new Int16[]{125, 150};
    internal static readonly Int16[] TransAccCodes = new Int16[]{226, 250};
    internal static readonly Int16[] FeatAccCodes = new Int16[]{211, 221, 500, 502, 550};
    internal static readonly Int16[] SizeAccCodes = new Int16[]{200, 213, 500, 501, 550};
    internal static readonly Int16[] PbszAccCodes = new Int16[]{200, 235};
    internal static readonly Int16[] MDTMAccCodes = new Int16[]{213};
    internal static readonly Int16[] MLSTAccCodes = new Int16[]{250, 550};
    internal static readonly Int16[] CheckSumAccCodes = new Int16[]{250};
    internal static readonly Int16[] DirExistsAccCodes = new Int16[]{250, 500, 501, 550};
    internal static readonly Int16[] EPasvAccCodes = new Int16[]{229};
    internal static readonly Int16[] AnyAccCodes = new Int16[]{999};
    /// <summary>
    /// Unlike the sets above, this one lists only 4xx and 5xx codes, the FTP classes for transient
    /// and permanent failure.
    /// </summary>
    internal static readonly Int16[] ActiveModeFailCodes = new Int16[]{425, 426, 451, 450, 500, 501, 502, 421, 530};
    internal const int ZLibBinRatio = 32;
    internal const int ZLibTextLength = 1024;
    internal static readonly String[] AuthCmdParams = new String[]{"TLS", "SSL", "TLS-P", "TLS-C"}; /* TLS: RFC 4217, SSL: internet-draft earlier to the updated version released as RFC 4217 */
    /// <summary>
    /// Process-wide counter shared by every instance; TickCounter is the only writer in this class.
    /// </summary>
    internal static Int64 G_TickCounter = 0;

    /// <summary>
    /// Adds one to the shared G_TickCounter on each call.
    /// </summary>
    internal static void TickCounter() {
        G_TickCounter++;
    }
    
    /// <summary>
    /// Reads the local clock. The Unix parser uses this year for entries that show a time instead
    /// of a year.
    /// </summary>
    internal static Int32 GetCurrentYear() {
        Int32 Result;
        Result = DateTime.Now.Year;
        return Result;
    }


    /// <summary>
    /// True when the three characters starting at Pos are each their slot's letter or '-'. For
    /// example, "r-x" passes, but "rws" fails because only 'x' or '-' is allowed in the third slot.
    /// Indexes are not checked, so Pos + 2 must lie inside Value.
    /// </summary>
    internal static Boolean IsUnixPermissionGroup(String Value, Int32 Pos) {
        Boolean Result;
        Result = ((Value[Pos + 0] == /*r*/'r') || (Value[Pos + 0] == '-')) && ((Value[Pos + 1] == /*w*/'w') || (Value[Pos + 1] == '-')) && ((Value[Pos + 2] == /*x*/'x') || (Value[Pos + 2] == '-'));
        return Result;
    }

    /// <summary>
    /// Requires at least 10 characters and checks the groups at 1, 4 and 7, skipping the type
    /// character at 0, so "drwxr-xr-x" gives true. A null or shorter string returns false before
    /// any indexing, which keeps IsUnixPermissionGroup inside bounds.
    /// </summary>
    internal static Boolean IsUnixPermissions(String Value) {
        Boolean Result;
        Result = (((Value!=null) ? Value.Length : (Int32) 0) >= 10) && IsUnixPermissionGroup(Value, 1) && IsUnixPermissionGroup(Value, 4) && IsUnixPermissionGroup(Value, 7);
        return Result;
    }

    /// <summary>
    /// Parses one line of an ls -l style listing. An empty string returns false at once and leaves
    /// FileInfo untouched.
    /// </summary>
    internal static Boolean ParseUnixFileListEntry(String Entry, ref TSBFTPFileInfo FileInfo) {
        Boolean Result;
        /* ALWAYS set the FileDate field because often we can only determine the date on the next call (for entries spilled to several lines) */
        String[] MonthNames = new string[] {"Jan", "Feb", "Mar", "Apr", "May", "Jun", "Jul", "Aug", "Sep", "Oct", "Nov", "Dec"};
        
        Result = false;
        if (SBStrUtils.__Global.StringIsEmpty(Entry))
            return Result;
        
        // Fields are reset before any check. A line that fails later has still replaced what the
        // record held, so callers must ignore FileInfo whenever the result is false.
        FileInfo.FileDate = DateTime.Now;
        FileInfo.FileName = "";
        FileInfo.FileSize = 0;
        FileInfo.FileType = 0;
        FileInfo.EntryFormat = (Int16)TSBFTPFileEntryFormat.fefUnix;
        FileInfo.RawData = Entry;

        // The first character is the ls type letter: d is a directory, - a regular file, l a
        // symlink, and b, c, p or s a special entry; anything else is unknown. The type stays set
        // even if parsing fails later.
        switch (Entry[0])
        {
            case 'd':
                FileInfo.FileType = (Int16)TSBFTPFileEntryType.fetDirectory;
                break;
            case '-':
                FileInfo.FileType = (Int16)TSBFTPFileEntryType.fetFile;
                break;
            case 'b': case 'c': case 'p': case 's':
                FileInfo.FileType = (Int16)TSBFTPFileEntryType.fetSpecial;
                break;
            case 'l':
                FileInfo.FileType = (Int16)TSBFTPFileEntryType.fetSymlink;
                break;
            default:
                FileInfo.FileType = (Int16)TSBFTPFileEntryType.fetUnknown;
                break;
        }

        /* Since the same format is used by Unix, Mac systems we should better perform a simple check */
        SBStringList.TElStringTokenizer StringTokenizer = new SBStringList.TElStringTokenizer();
        try {
            StringTokenizer.SourceString = Entry;
            // Empty tokens are dropped, so a run of spaces used for column alignment counts as one
            // separator.
            StringTokenizer.ReturnEmptyTokens = false;
            StringTokenizer.Delimiters = "\t ";
            SBStringList.TElStringList TC = new SBStringList.TElStringList();
            try {
                String Token = SBStrUtils.__Global.EmptyString;
                try {
                    // Takes the first eight columns as tokens: permissions, links, owner, group,
                    // size, month, day, and year or time. A line with fewer than eight fails.
                    for (Int32 i = 0, _to = 7; i <= _to; i++) {
                        if (!StringTokenizer.GetNext(ref Token))
                            return Result;

                        TC.Add(Token);
                    }

                    // Everything after the eighth token becomes the ninth entry with leading
                    // blanks removed, so a name such as "my file.txt" keeps its inner space. A
                    // line with no remainder has no name and fails.
                    if (StringTokenizer.GetRest(ref Token))
                        TC.Add(SBStrUtils.__Global.StringTrimStart(Token));
                    else return Result;
                }
                finally {
                    SBUtils.__Global.ReleaseString(ref Token);
                }

                // The steps above always leave nine entries here; the check guards indexes 4 to 8
                // used below.
                if (TC.Count < 9)
                    return Result;

                try {
                    // A size column that is not a whole number throws. DefaultExceptionHandler
                    // then decides whether the exception goes on to the caller or the line is just
                    // rejected.
                    FileInfo.FileSize = Convert.ToInt64(TC[4]);
                }
                catch(Exception E) 
                {
                    if (SBBaseClasses.__Global.DefaultExceptionHandler(E, "")) 
                        throw;
                    return Result;
                }

                Int32 MonthPos = 0;
                // Matches the month against three-letter English names with CompareStr. MonthPos
                // stays 0 when none matches, which sends the line down the no-date path later.
                for (Int32 i = 1, _to = 12; i <= _to; i++)
                    if (SBUtils.__Global.CompareStr(MonthNames[i - 1], TC[5]) == 0)
                    {
                        MonthPos = i;
                        break;
                    }


                // Day and year fall back to 0 when their token is not a number. A recent entry
                // shows a time such as "14:32" in the year column, which is expected to give 0
                // here and is handled by the branch below.
                Int32 DayPos = SBStrUtils.__Global.StrToIntDef(TC[6], 0);
                Int32 YearPos = SBStrUtils.__Global.StrToIntDef(TC[7], 0);
                UInt16 WHour = 0; UInt16 WMin = 0;
                // CalculateYear records that no usable year was given, so the six-month correction
                // below applies to time-stamped entries.
                Boolean CalculateYear = YearPos <= 0;
                if (YearPos == 0) 
                {
                    YearPos = GetCurrentYear();
                    // For "14:32" the colon is at index 2, so the text before it gives hour 14 and
                    // the text after it gives minute 32. A token without a colon leaves both at 0.
                    Int32 pos = SBStrUtils.__Global.StringIndexOf(TC[7], ':');
                    if (pos >= 0) 
                    {
                        WHour = (UInt16)SBStrUtils.__Global.StrToIntDef(SBStrUtils.__Global.StringSubstring(TC[7], 0, pos - 0), 0);
                        WMin = (UInt16)SBStrUtils.__Global.StrToIntDef(SBStrUtils.__Global.StringSubstring(TC[7], pos + 1), 0);
                    }
                }

                // The name is stored before the date is judged, so it remains in FileInfo even
                // when the line is rejected below.
                FileInfo.FileName = TC[8];
                // A known month and a positive day build the timestamp. Otherwise the line is
                // accepted only if the first column looks like rwx permissions, and it then gets
                // an empty date.
                if (MonthPos > 0 && DayPos > 0) 
                {
                    DateTime DT = new System.DateTime(YearPos, MonthPos, DayPos, WHour, WMin, 0);
                    // ls omits the year only for recent entries, so the guessed year is corrected.
                    // A date 183 or more days ahead of now is pulled back one year, and one 183 or
                    // more days behind is pushed forward. For example, a time-stamped entry whose
                    // month falls eight months after the current one moves to the previous year.
                    if (CalculateYear)
                        if (DT >= SBUtils.__Global.DateTimeNow().AddDays(183))
                            DT = SBUtils.__Global.DateTimeAddYears(DT, -1);
                        else if (DT <= SBUtils.__Global.DateTimeNow().AddDays(-183))
                            DT = SBUtils.__Global.DateTimeAddYears(DT, 1);
                    FileInfo.FileDate = DT;
                } else
                {
                    /* Might be Unix like of current version */
                    if (!IsUnixPermissions(TC[0]))
                        return Result;

                    // EmptyDateTime replaces the DateTime.Now placeholder set at the start, so
                    // callers can tell a missing date from a real one.
                    FileInfo.FileDate = SBUtils.__Global.EmptyDateTime();
                    /* We do not know the date */
                }

                // Reached only when every check passed; the finally blocks below still free both
                // objects before the method returns.
                Result = true;
            }
            finally {
                // FreeAndNil takes an object reference by ref, so the list goes through an
                // object-typed temporary and the nulled value is copied back; the same pattern
                // frees every tokenizer and list in both parsers.
                Object tempObject;
                tempObject = TC;
                SBUtils.__Global.FreeAndNil(ref tempObject);
                TC = (SBStringList.TElStringList)tempObject;
            }
        }
        finally {
            Object tempObject2;
            tempObject2 = StringTokenizer;
            SBUtils.__Global.FreeAndNil(ref tempObject2);
            StringTokenizer = (SBStringList.TElStringTokenizer)tempObject2;
        }
        return Result;
    }

    /// <summary>
    /// Parses one DOS-style listing line as in the sample: date, time with AM/PM, then &lt;DIR&gt;
    /// or a size, then the name. Unlike the Unix parser, it does not clear FileInfo first, so
    /// FileName, FileSize, FileType and FileDate keep their old values whenever it returns false.
    /// </summary>
    internal static Boolean ParseWindowsFileListEntry(String Entry, ref TSBFTPFileInfo FileInfo) {
        Boolean Result;
        /*
        21-11-05  03:32PM       <DIR>          Controls
        12-12-05  10:37AM       <DIR>          Documentation
        09-07-04  12:55PM       <DIR>          Essentials
        11-10-05  08:56PM               103169 null.ico
        12-03-05  10:24PM       <DIR>          fonts
        11-30-05  09:27AM       <DIR>          Messengerv5.0
        11-03-05  11:32AM       <DIR>          nsb-imx
         */
        String Token;
        UInt16 Month, Day, Year, Hour, Min, TmpMonth;

        Result = false;
        if (((Entry!=null) ? Entry.Length : (Int32) 0) == 0)
            return Result;

        FileInfo.EntryFormat = (Int16)TSBFTPFileEntryFormat.fefWindows;
        FileInfo.RawData = Entry;

        SBStringList.TElStringTokenizer StringTokenizer = new SBStringList.TElStringTokenizer();
        try {
            StringTokenizer.ReturnEmptyTokens = false;
            StringTokenizer.Delimiters = "\t ";
            StringTokenizer.SourceString = Entry;
            SBStringList.TElStringList TC = new SBStringList.TElStringList();
            try {
                Token = SBStrUtils.__Global.EmptyString;
                try {
                    // Takes three tokens (date, time, and <DIR> or size) and then the rest of the
                    // line as the name, which keeps any inner spaces. A line that ends early
                    // fails.
                    for (UInt16 i = 0, _to = 2; i <= _to; i++)
                        if (!StringTokenizer.GetNext(ref Token))
                            return Result;
                        else
                            TC.Add(Token);

                    if (StringTokenizer.GetRest(ref Token))
                        TC.Add(SBStrUtils.__Global.StringTrimStart(Token));
                    else return Result;
                }
                finally {
                    SBUtils.__Global.ReleaseString(ref Token);
                }

                // The steps above always leave four entries here; the check guards the indexes 0
                // to 3 used below.
                if (TC.Count < 4)
                    return Result;

                /* Check if the first part has date in format dd-mm-yy or mm-dd-yy */
                StringTokenizer.Delimiters = "-.";
                // The same tokenizer is reused with new delimiters on the date column alone; TC
                // already holds the columns, so the original line is no longer needed.
                StringTokenizer.SourceString = TC[0];
                // GetAll hands back a new list that this method owns and frees in the finally
                // below, whatever the outcome.
                SBStringList.TElStringList Parts = StringTokenizer.GetAll();
                try {
                    if (Parts.Count != 3)
                        return Result;
                    else
                    {
                        Month = (UInt16)SBStrUtils.__Global.StrToIntDef(Parts[0], 0);
                        Day = (UInt16)SBStrUtils.__Global.StrToIntDef(Parts[1], 0);
                        Year = (UInt16)SBStrUtils.__Global.StrToIntDef(Parts[2], 0);
                        // Dates are read month first. A first number above 12 can only be a day,
                        // so the two are swapped: "21-11-05" becomes month 11, day 21. A day-first
                        // line whose day is 12 or less stays read month first.
                        if (Month > 12)
                        {
                            TmpMonth = Month;
                            Month = Day;
                            Day = TmpMonth;
                        }
                    }
                }
                finally {
                    Object tempObject3;
                    tempObject3 = Parts;
                    SBUtils.__Global.FreeAndNil(ref tempObject3);
                    Parts = (SBStringList.TElStringList)tempObject3;
                }

                // Two-digit years pivot at 50: "05" becomes 2005 and "98" becomes 1998. A
                // four-digit year is kept as is.
                if (Year < 50)
                    Year = (UInt16)(Year + 2000);
                else if (Year < 100)
                    Year = (UInt16)(Year + 1900);

                /* Check if the second part has time in format hh:mm a/p */
                StringTokenizer.Delimiters = ":";
                // Splits the time column on the colon and requires exactly two parts. For
                // "03:32PM" the hour is 3 and the rest is "32PM".
                StringTokenizer.SourceString = TC[1];
                Parts = StringTokenizer.GetAll();
                try {
                    if (Parts.Count != 2)
                        return Result;
                    else
                    {
                        Hour = (UInt16)SBStrUtils.__Global.StrToIntDef(Parts[0], 0);
                        Token = Parts[1];
                        try
                        {
                            // Text longer than two characters carries a suffix. Minutes come from
                            // its first two digits and the letter at index 2 adjusts the hour:
                            // "32PM" gives minute 32 and turns hour 3 into 15, and "05AM" with
                            // hour 12 gives hour 0. Only upper-case A and P are recognised, and a
                            // 24-hour "15:32" passes straight through.
                            if (((Token!=null) ? Token.Length : (Int32) 0) > 2)
                            {
                                Min = (UInt16)SBStrUtils.__Global.StrToIntDef(SBStrUtils.__Global.StringSubstring(Parts[1], 0, 2), 0);
                                /* Check if there is A/P in the last char */
                                if (Parts[1][2] == /*P*/'P' && Hour < 12)
                                    Hour = (UInt16)(Hour + 12);
                                else
                                    if (Parts[1][2] == /*A*/'A' && Hour == 12)
                                        Hour = 0;
                            }
                            else
                                Min = (UInt16)SBStrUtils.__Global.StrToIntDef(Parts[1], 0);
                        }
                        finally {
                            SBUtils.__Global.ReleaseString(ref Token);
                        }
                    }
                }
                finally {
                    Object tempObject4;
                    tempObject4 = Parts;
                    SBUtils.__Global.FreeAndNil(ref tempObject4);
                    Parts = (SBStringList.TElStringList)tempObject4;
                }

                // After the pivot, Year is never 0, because an unreadable year becomes 2000. So
                // only a zero month or day rejects the line here.
                if (Month > 0 && Day != 0 && Year != 0)
                    FileInfo.FileDate = new System.DateTime(Year, Month, Day, Hour, Min, 0);
                else
                    return Result;

                // The size column is compared in lower case, so both <DIR> and <dir> mark a
                // directory with size 0. Any other text is read as the file size, e.g. "103169"
                // for null.ico.
                if (SBStrUtils.__Global.StringToLower(TC[2]) == ("<dir>"))
                {
                    FileInfo.FileType = (Int16)TSBFTPFileEntryType.fetDirectory; /* Is this a directory record? */
                    FileInfo.FileSize = 0;
                }
                else
                {
                    FileInfo.FileType = (Int16)TSBFTPFileEntryType.fetFile;
                    FileInfo.FileSize = SBStrUtils.__Global.StrMixToInt64(TC[2]);
                }

                // The fourth entry is the rest of the line, so a name with spaces is taken whole.
                FileInfo.FileName = TC[3];
            }
            finally {
                Object tempObject;
                tempObject = TC;
                SBUtils.__Global.FreeAndNil(ref tempObject);
                TC = (SBStringList.TElStringList)tempObject;
            }
        }
        finally {
            Object tempObject2;
            tempObject2 = StringTokenizer;
            SBUtils.__Global.FreeAndNil(ref tempObject2);
            StringTokenizer = (SBStringList.TElStringTokenizer)tempObject2;
        }

        // Set only after both finally blocks; every early return above yields false.
        Result = true;
        return Result;
    }    
}
}
