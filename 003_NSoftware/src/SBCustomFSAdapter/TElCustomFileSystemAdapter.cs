/*
 * Abstract base for file system adapters that keeps separator settings, an optional base path
 * under which caller paths are resolved, and a list of open file handles guarded by a
 * shared-resource lock. Subclasses supply the storage work through abstract members, and this
 * class builds common operations on top of them. FileOpen checks accessibility and existence,
 * calls DoOpenFile and records the handle; FileClose drops it from the list and calls DoCloseFile.
 * FileCopy chains open, read, write and close, and EnumDirectoryEntries parses a mask, delegates
 * to CollectDirectoryEntries and can filter the result by an expression. JoinPaths and AdjustPath
 * resolve "." and ".." so that, once a base path is set, ".." cannot remove its components.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;

using SBUtils;
using SBTypes;
using SBSharedResource;
using SBStrUtils;
using SBBaseClasses;
using SBLists;
using SBStringList;
using SBExprEval;

using TElIntPtr = System.Int32;
using TElPointer = System.Int32;


namespace SBCustomFSAdapter
{
    /// <summary>
    /// Subclasses must implement the abstract storage members; in this class GetEntryInformation
    /// and SetEntryInformation just return 0 and IsAccessible returns true.
    /// </summary>
    [PopulateAsyncMethods(true)]
    public abstract class TElCustomFileSystemAdapter : TSBControlBase 
    {
        
        #region Result Codes
        /// <summary>
        /// Returned by FileOpen and EnumDirectoryEntries when IsAccessible reports false.
        /// </summary>
        private const int SResult_FileSystemNotAccessible = 104536;
        
        /// <summary>
        /// Returned by FileOpen when the file is missing and the create bit is not set, and by
        /// EnumDirectoryEntries when CollectDirectoryEntries returns false.
        /// </summary>
        private const int SResult_FileSystemOperationFailed = 103426;
        
        private const int SResult_FileMaskNotSpecified = 103511;
        
        private const int SResult_DirectoryNotFound = 103427;
        
        /// <summary>
        /// Returned by FileCopy when a write stores fewer bytes than were read.
        /// </summary>
        private const int SResult_FailedCopyFile = 104448;
        
        /// <summary>
        /// Used only by FileCopy to open the source file.
        /// </summary>
        private const uint OpenModeRead = 1;
        
        /// <summary>
        /// FileOpen tests this bit: when it is set, the existence check is skipped so that a new
        /// file can be created.
        /// </summary>
        private const uint OpenModeCreate = 4;
        
        private const int EntryTimeFlags = 14;
        #endregion
        
        #region Protected Fields
        /// <summary>
        /// Stored without a trailing separator and as "" when unset, so JoinPaths can treat it as a
        /// plain list of components.
        /// </summary>
        protected internal String FBasePath;
        
        protected internal bool FCaseSensitive;
        
        /// <summary>
        /// Holds every non-null handle that DoOpenFile returned through FileOpen; writes to it go
        /// through FFileListLocker.
        /// </summary>
        protected internal ArrayList FOpenedFiles;
        
        protected internal TElSharedResource FFileListLocker;
        
        /// <summary>
        /// Primary separator; JoinPaths and GetDirectoryName use it when building paths.
        /// </summary>
        protected internal Char FPathSeparator;
        
        /// <summary>
        /// Second accepted separator, or (char)0 when only FPathSeparator counts; every separator
        /// test checks for 0 first.
        /// </summary>
        protected internal Char FPathSeparator2;
        
        protected internal String FOpenFileFailureMessage;
        
        /// <summary>
        /// Set by DetectSeparators; it enables drive-letter absolute paths and turns off the
        /// leading-separator prefix in JoinPaths.
        /// </summary>
        protected internal bool FIsWindows;
        #endregion
        
        #region Protected methods

        /// <summary>
        /// FileOpen treats a non-null FileHandle as success whatever code this returns.
        /// </summary>
        protected internal abstract int DoOpenFile(string Path, uint OpenMode, TSBFileShareMode ShareMode, ref object FileHandle);
        
        /// <summary>
        /// Called by FileClose after the handle has already been taken off FOpenedFiles.
        /// </summary>
        protected internal abstract void DoCloseFile(object FileHandle);
        
        /// <summary>
        /// EnumDirectoryEntries passes the adjusted directory, an empty SubPath, and either regex
        /// text or a list of masks; returning false makes the enumeration fail with
        /// SResult_FileSystemOperationFailed.
        /// </summary>
        protected internal abstract bool CollectDirectoryEntries(string Path, string SubPath, string RegexValue, TElStringList MaskList, bool Recursive, ArrayList List);
        
        /// <summary>
        /// Defaults to '/' with no second separator, then switches to '\\' with '/' as the
        /// alternative when the OS version string contains "Microsoft".
        /// </summary>
        protected internal void DetectSeparators()
        {
            TElCustomFileSystemAdapter self = this;
            
            self.PathSeparator = '/';
            self.PathSeparator2 = (char) 0;
            
            try
            {
                string verStr = Environment.OSVersion.ToString();
                FIsWindows = verStr.IndexOf("Microsoft") >= 0;
				if (FIsWindows)
				{
                    self.PathSeparator = '\\';
                    self.PathSeparator2 = '/';
                }
            }
            catch (System.Exception E) 
            {
	            // The shared handler decides whether the exception propagates; when it returns
	            // false, the '/' defaults set above stay in effect.
	            if (SBBaseClasses.__Global.DefaultExceptionHandler(E, self.InternalObjectID))
                    throw;
            }
        }
        
        protected internal virtual void SplitPath(string Path, ref string DirName, ref string FileName)
        {
            char PathSeparator = (char)0;
            SplitPath(Path, ref DirName, ref FileName, ref PathSeparator);
        }
        

        
        /// <summary>
        /// Scans from the end for the last separator of either kind. For "a/b/c.txt" this gives
        /// DirName "a/b", FileName "c.txt" and PathSeparator '/'. A separator found at index 0 is
        /// handled like no separator, so "/c.txt" gives DirName "" and FileName "/c.txt", but
        /// PathSeparator is still set to '/'. A null Path gives DirName "" and FileName null.
        /// </summary>
        protected internal virtual void SplitPath(string Path, ref string DirName, ref string FileName, ref char PathSeparator)
        {
            int I = 0;
            int Len = 0;
            if (Path != null)
                Len = Path.Length;
            else
                Len = 0;
            for (int J = Len - 1; J >= 0; J--)
            {
                if (Path[J] == FPathSeparator || FPathSeparator2 != (char)0 && Path[J] == FPathSeparator2)
                {
                    I = J;
                    PathSeparator = Path[J];
                    break;
                }
            }
            
            if (I == 0)
            {
                DirName = "";
                FileName = Path;
            }
            else
            {
                DirName = SBStrUtils.__Global.StringSubstring(Path, 0, I - 0);
                FileName = SBStrUtils.__Global.StringSubstring(Path, I + 1);
            }
        }
        

        
        /// <summary>
        /// Empty paths are relative. A path that starts with either separator is absolute, and on
        /// Windows so is a drive root such as "c:\\x", which is uppercased to "C:\\" before the
        /// check.
        /// </summary>
        protected internal virtual bool IsAbsolutePath(string Path)
        {
            bool result = false;
            if ((String.ReferenceEquals(Path, null) ? 0 : Path.Length) == 0)
            {
                result = false;
                return result;
            }
            
            result = true;
            
            if (Path[0] == FPathSeparator || FPathSeparator2 != (char)0 && Path[0] == FPathSeparator2)
                return result;
            string ps = SBStrUtils.__Global.StringToUpper(SBStrUtils.__Global.StringSubstring(Path, 0, 3));
            // The length test rejects strings shorter than three characters, such as "C:".
            if (FIsWindows && (ps.Length == 3) && (((ps[0] >= 'A') && (ps[0] <= 'Z'))) && (ps[1] == ':') && (ps[2] == FPathSeparator || FPathSeparator2 != (char)0 && ps[2] == FPathSeparator2))
                return result;
            result = false;
            return result;
        }
        
        /// <summary>
        /// Only removes the handle from the tracking list and does not close it; nothing happens
        /// when the adapter is not accessible or the handle is null.
        /// </summary>
        protected internal virtual void ReleaseHandle(Object FileHandle)
        {
            if (!this.IsAccessible())
                return;
            
            if (FileHandle == null)
                return;
            
            FFileListLocker.WaitToWrite();
            try
            {
                int I = FOpenedFiles.IndexOf(FileHandle);
                if (I >= 0)
                    FOpenedFiles.RemoveAt(I);
            }
            finally
            {
                FFileListLocker.Done();
            }
        }
        
        /// <summary>
        /// Strips one trailing separator, so "C:\\data\\" becomes "C:\\data" and "/" becomes "";
        /// null or empty gives "".
        /// </summary>
        protected internal void SetBasePath(string Value)
        {
            if ((String.ReferenceEquals(Value, null) ? 0 : Value.Length) == 0)
                FBasePath = "";
            else
                if (Value[Value.Length - 1 + 0] == FPathSeparator || FPathSeparator2 != (char) 0 && Value[Value.Length - 1 + 0] == FPathSeparator2)
                FBasePath = SBStrUtils.__Global.StringSubstring(Value, 0, (Value.Length) - 1);
            else
                FBasePath = Value;
        }
        

        
        protected internal virtual void SetCaseSensitive(bool Value)
        {
            FCaseSensitive = Value;
        }
        

        
        /// <summary>
        /// Splits Base and Relative on both separators, dropping empty tokens, so repeated or
        /// leading separators vanish and any leading separator is put back from the prefix rules
        /// below. Each "." is removed, and each ".." is removed together with the component before
        /// it. When Lock is true, components that came from Base are never removed. Example on
        /// Linux: Base "/srv/ftp" and Relative "../../etc" give [srv, ftp, .., .., etc]; both ".."
        /// go, but ftp and srv are inside Base, so the result is "/srv/ftp/etc". A Relative that
        /// starts with a separator is still appended after Base.
        /// </summary>
        protected internal string JoinPaths(string Base, string Relative, bool Lock)
        {
            TElStringTokenizer Tokenizer = null;
            try
            {
                Tokenizer = new TElStringTokenizer();
                if (FPathSeparator2 != (char) 0)
                    Tokenizer.Delimiters = new String(FPathSeparator, 1) + new String(FPathSeparator2, 1);
                else
                    Tokenizer.Delimiters = new String(FPathSeparator, 1);
                Tokenizer.ReturnEmptyTokens = false;
                Tokenizer.TrimQuotes = false;
                Tokenizer.TrimSpaces = false;
                // remove jokers
                TElStringList List = new TElStringList();
                try
                {
                    TokenizePath(Tokenizer, Base, List);
                    // Count marks where the Base tokens end; when Lock is false it is reset to 0,
                    // so every earlier component can be removed, for example "a/b/../c" becomes
                    // "a/c".
                    int Count = List.Count;
                    TokenizePath(Tokenizer, Relative, List);
                    if (!Lock)
                        Count = 0;
                    
                    int JokerIndex;
                    int JokerKind;
                    for (; ; ) 
                    {
                        JokerIndex = FindJoker(List, out JokerKind);
                        if (JokerIndex >= 0)
                        {
                            List.RemoveAt(JokerIndex);
                            // A drive spec such as "C:" is never removed, so ".." cannot climb
                            // above a drive root.
                            if ((JokerKind == 1) && (JokerIndex - 1 >= 0) && !IsDriveSpec(List[JokerIndex - 1]) && (JokerIndex - 1 >= Count))
                                List.RemoveAt(JokerIndex - 1);
                        }
                        else
                            break;
                    }
                    // construct result
                    string Result = "";
                    // A UNC Base or Relative gets a "\\\\" prefix. On other systems a leading
                    // separator is restored when Base is absolute, or when Relative is absolute
                    // and Base is empty. On Windows, drive letters come through as tokens instead.
                    if (IsUncPrefix(Base) || IsUncPrefix(Relative))
                        Result = "\\\\";
                    else
                        if ((IsAbsolutePath(Base) || IsAbsolutePath(Relative) && SBStrUtils.__Global.StringIsEmpty(Base)) && !FIsWindows)
                        Result = new String(FPathSeparator, 1);
                    
                    int LastIndex = List.Count - 1;
                    int I = 0;
                    if (I <= LastIndex)
                        do 
                        {
                            if (I < List.Count - 1)
                                Result = Result + List[I] + new String(FPathSeparator, 1);
                            else
                                Result += List[I];
                            I++;
                        }                            while (I != LastIndex + 1);
                    
                    // A bare "C:" would mean the current directory on that drive, so the separator
                    // is appended to give "C:\\".
                    if (IsDriveSpec(Result))
                        Result += new String(FPathSeparator, 1);
                    return Result;
                }
                finally
                {
                    List.Dispose();
                }
            }
            finally
            {
                Tokenizer.Dispose();
            }
        }
        

        /// <summary>
        /// Resolves Path under BasePath and turns on the Lock in JoinPaths whenever BasePath is
        /// non-empty.
        /// </summary>
        public virtual string AdjustPath(string Path)
        {
            TElCustomFileSystemAdapter self = this;
            
            string result = self.JoinPaths(self.BasePath, Path, ((String.ReferenceEquals(self.BasePath, null) ? 0 : self.BasePath.Length) > 0));
            return result;
        }
        #endregion
        
        #region Public Properties
        /// <include file='SBCustomFSAdapter.xml' path='//member[@name="P:TElCustomFileSystemAdapter.CaseSensitive"]/*'/>
        ///
        public bool CaseSensitive
        {
            get
            {
                return FCaseSensitive;
            }
            
            set
            {
                // Goes through the virtual setter so that subclasses can react to the change.
                SetCaseSensitive(value);
            }
        }
        
        /// <include file='SBCustomFSAdapter.xml' path='//member[@name="P:TElCustomFileSystemAdapter.BasePath"]/*'/>
        ///
        public string BasePath
        {
            get
            {
                return FBasePath;
            }
            
            set
            {
                // remove trailing separator
                TElCustomFileSystemAdapter self = this;
                
                // SetBasePath strips the trailing separator.
                self.SetBasePath(value);
            }
        }
        
        /// <include file='SBCustomFSAdapter.xml' path='//member[@name="P:TElCustomFileSystemAdapter.PathSeparator"]/*'/>
        ///
        public char PathSeparator
        {
            get
            {
                return FPathSeparator;
            }
            
            set
            {
                // Assigned directly without validation; SplitPath, IsAbsolutePath and JoinPaths
                // read the new value on their next call.
                FPathSeparator = value;
            }
        }
        
        /// <include file='SBCustomFSAdapter.xml' path='//member[@name="P:TElCustomFileSystemAdapter.PathSeparator2"]/*'/>
        ///
        public char PathSeparator2
        {
            get
            {
                return FPathSeparator2;
            }
            
            set
            {
                FPathSeparator2 = value;
            }
        }
        #endregion
        
        #region Protected Properties
        protected internal string OpenFileFailureMessage
        {
            get
            {
                return FOpenFileFailureMessage;
            }
        }
        #endregion
        #region Public Methods
        public abstract TElCustomFileSystemAdapter Clone();
        
        public abstract int GetFileStream(string Path, uint OpenMode, TSBFileShareMode ShareMode, ref Stream FileStream);
        
        public abstract bool FileExists(string Path);
        
        public abstract bool DirectoryExists(string Path);
        
        public abstract int FileRead(object FileHandle, byte[] Buffer, int Index, int Size, ref int ErrorCode);
        
        public abstract int FileWrite(object FileHandle, byte[] Buffer, int Index, int Size, ref int ErrorCode);
        
        public abstract long FileGetSize(object FileHandle);
        
        public abstract void FileSetSize(object FileHandle, long NewSize);
        
        public abstract long FileGetPosition(object FileHandle);
        
        public abstract long FileSeek(object FileHandle, long Position, TSBFileSeekOrigin Origin);
        
        public abstract int FileDelete(string Path);
        
        public abstract int FileMove(string FromName, string ToName);
        
        public abstract int WriteFileTag(string Path, string TagName, string TagValue);
        
        public abstract int ReadFileTag(string Path, string TagName, ref string TagValue);
        
        public abstract int DeleteFileTag(string Path, string TagName);
        
        public abstract int DirectoryMake(string Path);
        
        public abstract int DirectoryRemove(string Path);
        
        public abstract string GetFullPath(string FileName);
        
        /// <include file='SBCustomFSAdapter.xml' path='//member[@name="M:TElCustomFileSystemAdapter.Create"]/*'/>
        ///
        public TElCustomFileSystemAdapter()
        {
            TElCustomFileSystemAdapter self = this;
            
            FIsWindows = false;
            // Separators have to be known before any path method runs, and DetectSeparators also
            // sets FIsWindows.
            self.DetectSeparators();
            FBasePath = "";
            FOpenedFiles = new ArrayList();
            FFileListLocker = new TElSharedResource();
        }
        
        /// <include file='SBCustomFSAdapter.xml' path='//member[@name="M:TElCustomFileSystemAdapter.Destroy"]/*'/>
        ///
        public override void Destroy()
        {
            TElCustomFileSystemAdapter self = this;
            
            // CloseAllFiles empties the list even when IsAccessible is false.
            self.CloseAllFiles();
            // Runs after CloseAllFiles, which leaves the list empty before it is disposed.
            FOpenedFiles.Dispose();
            FFileListLocker.Dispose();
            base.Destroy();
            
        }
        
        /// <include file='SBCustomFSAdapter.xml' path='//member[@name="M:TElCustomFileSystemAdapter.NameMatchesMask"]/*'/>
        ///
        public virtual bool NameMatchesMask(string Path, string Mask)
        {
            TElCustomFileSystemAdapter self = this;
            
            // Case sensitivity follows the CaseSensitive property.
            bool result = SBStrUtils.__Global.FilenameMatchesMask(Path, Mask, self.CaseSensitive);
            return result;
        }
        
        /// <summary>
        /// Returns 0 whenever DoOpenFile hands back a handle, which overrides its code; otherwise
        /// its code passes through. Without the create bit, a missing file fails with
        /// SResult_FileSystemOperationFailed before DoOpenFile is called.
        /// </summary>
        public int FileOpen(string Path, uint OpenMode, TSBFileShareMode ShareMode, ref object FileHandle)
        {
            int result = 0;
            if (!IsAccessible())
            {
                result = SResult_FileSystemNotAccessible;
                return result;
            }
            
            if ((OpenMode & OpenModeCreate) == OpenModeCreate || FileExists(Path))
            {
                FileHandle = null;
                result = DoOpenFile(Path, OpenMode, ShareMode, ref FileHandle);
                if (FileHandle != null)
                {
                    FFileListLocker.WaitToWrite();
                    try
                    {
                        FOpenedFiles.Add(FileHandle);
                    }
                    finally
                    {
                        FFileListLocker.Done();
                    }
                    result = 0;
                }
            }
            else
                result = SResult_FileSystemOperationFailed;
            return result;
        }
        
        /// <summary>
        /// Removes the handle from tracking first, then closes it. DoCloseFile is still called when
        /// IsAccessible is false, even though ReleaseHandle then skips the removal.
        /// </summary>
        public void FileClose(object FileHandle)
        {
            ReleaseHandle(FileHandle);
            DoCloseFile(FileHandle);
        }
        
        /// <summary>
        /// Works from the last entry backwards, so each pass closes the newest remaining handle.
        /// </summary>
        public void CloseAllFiles()
        {
            TElCustomFileSystemAdapter self = this;
            // Each pass closes the last entry and then makes sure it is gone from the list, so the
            // loop ends even when ReleaseHandle removes nothing.
            while (FOpenedFiles.Count > 0)
            {
                object Handle = FOpenedFiles[FOpenedFiles.Count - 1];
                self.FileClose(Handle);
                FFileListLocker.WaitToWrite();
                try
                {
                    int I = FOpenedFiles.IndexOf(Handle);
                    if (I >= 0)
                        FOpenedFiles.RemoveAt(I);
                }
                finally
                {
                    FFileListLocker.Done();
                }
            }
        }
        
        /// <summary>
        /// The ref times are changed only when GetEntryInformation returns 0; on any other code
        /// they keep the caller's values.
        /// </summary>
        public virtual int FileGetTimes(string Path, ref DateTime CreationTime, ref DateTime ModificationTime, ref DateTime LastAccessTime)
        {
            TElVFSEntryInformation EntryInfo = new TElVFSEntryInformation();
            int result;
            try
            {
                result = GetEntryInformation(Path, EntryInfo);
                if (result == 0)
                {
                    CreationTime = EntryInfo.DateCreated;
                    ModificationTime = EntryInfo.DateModified;
                    LastAccessTime = EntryInfo.DateAccessed;
                }
            }
            finally
            {
                EntryInfo.Dispose();
            }
            
            return result;
        }
        
        /// <summary>
        /// The code from SetEntryInformation is returned unchanged, and EntryInfo is disposed on
        /// every path.
        /// </summary>
        public virtual int FileSetTimes(string Path, DateTime CreationTime, DateTime ModificationTime, DateTime LastAccessTime)
        {
            TElVFSEntryInformation EntryInfo = new TElVFSEntryInformation();
            try
            {
                EntryInfo.DateCreated = CreationTime;
                EntryInfo.DateModified = ModificationTime;
                EntryInfo.DateAccessed = LastAccessTime;
                return SetEntryInformation(Path, EntryInfo, EntryTimeFlags);
            }
            finally
            {
                EntryInfo.Dispose();
            }
        }
        
        /// <include file='SBCustomFSAdapter.xml' path='//member[@name="M:TElCustomFileSystemAdapter.FileCopy"]/*'/>
        ///
        public virtual int FileCopy(string FromName, string ToName)
        {
            TElCustomFileSystemAdapter self = this;
            
            int result;
            object InStream = null;
            object OutStream = null;
            byte[] Buffer = null;
            int BytesRead, 
                BytesWritten, 
                BufferSize;
            int ErrorCode = 0;
            
            // The source is opened with OpenModeRead and the target with OpenModeCreate only, both
            // denying writes by others. A failure to open the target returns early, and the outer
            // finally still closes the source.
            result = self.FileOpen(FromName, OpenModeRead, TSBFileShareMode.ssmDenyWrite, ref InStream);
            if (result != 0)
                return result;
            try
            {
                result = self.FileOpen(ToName, OpenModeCreate, TSBFileShareMode.ssmDenyWrite, ref OutStream);
                if (result != 0)
                    return result;
                try
                {
                    // Copies in 1 MiB blocks. If FileRead fills the buffer each time, a 2.5 MiB
                    // file takes three writes, and a fourth read that returns 0 ends the loop.
                    BufferSize = 1024 * 1024;
                    SBUtils.__Global.SetLength(ref Buffer, BufferSize);
                    do 
                    {
                        BytesRead = FileRead(InStream, Buffer, 0, BufferSize, ref ErrorCode);
                        if (ErrorCode != 0)
                        {
                            // A read error ends the copy at once; the finally blocks still release
                            // the buffer and close both files.
                            result = ErrorCode;
                            return result;
                        }
                        if (BytesRead > 0)
                            BytesWritten = FileWrite(OutStream, Buffer, 0, BytesRead, ref ErrorCode);
                        else
                            BytesWritten = 0;
                    }                    while (!(BytesRead == 0 || BytesWritten < BytesRead));
                    if (ErrorCode != 0)
                        result = ErrorCode;
                    else
                        if (BytesWritten < BytesRead)
                        result = SResult_FailedCopyFile;
                    else
                        result = 0;
                }
                finally
                {
                    SBUtils.__Global.ReleaseArray(ref Buffer);
                    // The target is closed before the source, because the inner finally runs
                    // first.
                    self.FileClose(OutStream);
                }
            }
            finally
            {
                self.FileClose(InStream);
            }
            
            return result;
        }
        
        /// <summary>Performs directory content enumeration using specified criteria.</summary>
        /// <param name="Path">The directory to enumerate.
        ///</param>
        /// <param name="Mask">One or more simple file masks, delimited by '|' symbol. Can be also in the 'expr:' or 'regex:' form.
        ///</param>
        /// <param name="Recursive">Specifies whether the enumeration should be performed recursively.
        ///</param>
        /// <param name="EntryInfos">On successful return contains the enumeration result.
        ///</param>
        /// <returns>The operation result code. 0 means success,
        /// 103511 means the file mask is not specified,
        /// 103427 means that the directory is not found,
        /// 103426 means that the file system operation failed.
        ///</returns>
        /// <remarks>If the enumeration is completed successfully,
        /// the returned list must be freed by caller.
        ///</remarks>
        /// <include file='SBCustomFSAdapter.xml' path='//member[@name="M:TElCustomFileSystemAdapter.EnumDirectoryEntries(System.String,System.String,System.Boolean,@SBCustomFSAdapter.TElVFSEntryInformationList)"]/*'/>
        ///
        public virtual int EnumDirectoryEntries(string Path, string Mask, bool Recursive, out TElVFSEntryInformationList EntryInfos)
        {
            // Checks are done in order: accessibility, a non-empty Mask, then DirectoryExists on
            // Path as given. Only after these does Path go through AdjustPath for collection.
            TElCustomFileSystemAdapter self = this;
            
            string Dir;
            TElStringList MaskList = null;
            TElStringTokenizer Tokenizer;
            String RegexValue = null;
            String ExprValue = null;
            TElBuiltinExpressionEvaluator Evaluator;
            int I;
            bool ConditionResult;
            TElVFSEntryInformation Info;
            int result;
            if (!IsAccessible())
            {
                EntryInfos = null;
                result = SResult_FileSystemNotAccessible;
                return result;
            }
            
            if ((String.ReferenceEquals(Mask, null) ? 0 : Mask.Length) == 0)
            {
                EntryInfos = null;
                result = SResult_FileMaskNotSpecified;
                return result;
            }
            
            EntryInfos = null;
            Evaluator = null;
            if (DirectoryExists(Path))
            {
                Dir = self.AdjustPath(Path);
                EntryInfos = new TElVFSEntryInformationList();
                // An "expr:" mask collects with neither regex nor mask list and filters
                // afterwards; "regex:" passes the remaining text as RegexValue; any other mask is
                // split on '|', so "*.txt|*.log" becomes ["*.txt", "*.log"], and RegexValue is "".
                if (SBStrUtils.__Global.StringStartsWith(Mask, "expr:", true))
                {
                    ExprValue = SBStrUtils.__Global.StringSubstring(Mask, 5, Mask.Length - 5);
                    Evaluator = new TElBuiltinExpressionEvaluator();
                    Evaluator.Expression = ExprValue;
                }
                else
                    if (SBStrUtils.__Global.StringStartsWith(Mask, "regex:", true))
                {
                    RegexValue = SBStrUtils.__Global.StringSubstring(Mask, 6, Mask.Length - 6);
                    MaskList = null;
                }
                else
                {
                    RegexValue = "";
                    Tokenizer = new TElStringTokenizer();
                    Tokenizer.Delimiters = "|";
                    Tokenizer.SourceString = Mask;
                    MaskList = Tokenizer.GetAll();
                }
                // Entries are written straight into the list's internal FList.
                if (CollectDirectoryEntries(Dir, "", RegexValue, MaskList, Recursive, EntryInfos.FList))
                {
                    // apply expression, if specified
                    if (Evaluator != null)
                    {
                        I = 0;
                        // The index advances only when an entry is kept, because Remove shifts the
                        // next entry into slot I.
                        while (I < EntryInfos.Count)
                        {
                            Info = EntryInfos.GetItem(I);
                            Evaluator.Variables.Clear();
                            // The evaluator variables are reset for each entry: CurrentTime is
                            // taken in UTC, and creation and modification times are converted from
                            // local time to UTC so that they compare on the same basis.
                            Evaluator.Variables.Add("CurrentTime", SBUtils.__Global.UTCNow());
                            Evaluator.Variables.Add("FileName", Info.Name);
                            Evaluator.Variables.Add("FileSize", Info.Size);
                            Evaluator.Variables.Add("FileCTime", SBUtils.__Global.LocalTimeToUTCTime(Info.DateCreated));
                            Evaluator.Variables.Add("FileMTime", SBUtils.__Global.LocalTimeToUTCTime(Info.DateModified));
                            ConditionResult = (bool)Evaluator.ResultValue;
                            if (ConditionResult)
                                I++;
                            else
                                EntryInfos.Remove(I);
                        }
                    }
                    result = 0;
                }
                else
                    result = SResult_FileSystemOperationFailed;
                if (MaskList != null)
                {
                    MaskList.Dispose();
                }
                // On failure the partly filled list is disposed and the caller receives null; on
                // success the caller owns it.
                if (result != 0)
                {
                    if (EntryInfos != null)
                    {
                        EntryInfos.Dispose();
                        EntryInfos = null;
                    }
                }
            }
            else
                result = SResult_DirectoryNotFound;
            // Reached on every path that gets past the two early returns, including a missing
            // directory.
            if (Evaluator != null)
                Evaluator.Dispose();
            return result;
        }
        
        public virtual int GetEntryInformation(string Path, TElVFSEntryInformation EntryInfo)
        {
            int result = 0;
            return result;
        }
        
        public virtual int SetEntryInformation(string Path, TElVFSEntryInformation EntryInfo, int InfoFlags)
        {
            int result = 0;
            return result;
        }
        

        
        public virtual bool IsAccessible()
        {
            bool result = true;
            return result;
        }
        
        /// <summary>
        /// Returns the part before the last separator, and a lone separator when that separator is
        /// at index 0. For example "a/b/c" gives "a/b", "/c" gives "/", and "c" gives "".
        /// </summary>
        public virtual string GetDirectoryName(string Path)
        {
            string Dir = null;
            string FileName = null;
            char PathSeparator = (char)0;
            SplitPath(Path, ref Dir, ref FileName, ref PathSeparator);
            string result;
            if ((String.ReferenceEquals(Dir, null) ? 0 : Dir.Length) == 0 && PathSeparator != (char)0)
                result = new string(PathSeparator, 1);
            else
                result = Dir;
            return result;
        }
        #endregion

        #region Internal Methods
        /// <summary>
        /// JoinPaths calls this twice on one list and reads Count in between to mark where the Base
        /// tokens end.
        /// </summary>
        private static void TokenizePath(TElStringTokenizer Tokenizer, String Path, TElStringList List)
        {
            Tokenizer.SourceString = Path;
            Tokenizer.GetAll(List);
        }

        /// <summary>
        /// Returns the index of the first "." (Kind 0) or ".." (Kind 1) token, or -1 with Kind 0
        /// when there is none or the list is empty.
        /// </summary>
        private static int FindJoker(TElStringList List, out int Kind)
        {
            Kind = 0;
            int result = -1;
            int LastIndex = List.Count - 1;
            
            int i = 0;
            if (i <= LastIndex)
                do 
                {
                    if (List[i] == ".")
                    {
                        Kind = 0;
                        result = i;
                        return result;
                    }
                    if (List[i] == "..")
                    {
                        Kind = 1;
                        result = i;
                        return result;
                    }
                    i++;
                }                while (i != LastIndex + 1);
            
            return result;
        }

        /// <summary>
        /// Matches exactly two characters, a letter and then a colon: "c:" matches but "C:\\" does
        /// not.
        /// </summary>
        private static bool IsDriveSpec(string S)
        {
            bool result = ((String.ReferenceEquals(S, null) ? 0 : S.Length) == 2) && (((char.ToUpper(S[0]) >= 'A') && (char.ToUpper(S[0]) <= 'Z'))) && (S[1] == ':');
            return result;
        }

        /// <summary>
        /// Requires more than two characters starting with two backslashes, so "\\\\" alone does
        /// not count and forward slashes are not accepted.
        /// </summary>
        private static bool IsUncPrefix(string S)
        {
            bool result = ((String.ReferenceEquals(S, null) ? 0 : S.Length) > 2) && (S[0] == '\\') && (S[1] == '\\');
            return result;
        }
        #endregion
    }
    
}
