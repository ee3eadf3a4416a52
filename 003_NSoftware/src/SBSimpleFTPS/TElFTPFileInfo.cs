/*
 * Holds one FTP listing entry (name, path, size, type, date, entry format and raw listing text)
 * and copies these from another entry or from a TSBFTPFileInfo.
 */
using System;

namespace SBSimpleFTPS
{
    using TSBFTPFileInfoEntryFormat = System.Int16;
    using TSBFTPSFileType = System.Int16;

    public class TElFTPFileInfo : SBBaseClasses.TSBDisposableBase
    {
        /// <summary>
        /// Starts each field at an empty or zero value except FPath, which stays null until it is
        /// set or copied.
        /// </summary>
        public TElFTPFileInfo()
            : base()
        {
            this.FFileDate = SBUtils.__Global.EmptyDateTime();
            this.FFileType = 0;
            this.FName = SBStrUtils.__Global.EmptyString;
            this.FSize = 0;
            this.FEntryFormat = 0;
            this.FRawData = SBStrUtils.__Global.EmptyString;
        }

        /// <summary>
        /// Releases the name and raw text strings before base cleanup; FPath is not released here.
        /// </summary>
        public override void Destroy()
        {
            SBUtils.__Global.ReleaseString(ref FName);
            SBUtils.__Global.ReleaseString(ref FRawData);
            base.Destroy();
        }
        
        /// <summary>
        /// Copies all seven fields, including the path, from another entry.
        /// </summary>
        public void Assign(TElFTPFileInfo Source)
        {
            this.FName = Source.Name;
            this.FPath = Source.Path;
            this.FSize = Source.Size;
            this.FFileType = Source.FileType;
            this.FFileDate = Source.FileDate;
            this.FEntryFormat = Source.FEntryFormat;
            this.FRawData = Source.FRawData;
        }
        /// <summary>
        /// This overload sets no path, so FPath keeps whatever it held before the call; the size
        /// comes from FileSize and the name from FileName.
        /// </summary>
        public void Assign(TSBFTPFileInfo Source)
        {
            this.FName = Source.FileName;
            this.FSize = Source.FileSize;
            this.FFileType = Source.FileType;
            this.FFileDate = Source.FileDate;
            this.FEntryFormat = Source.EntryFormat;
            this.FRawData = Source.RawData;
        }

        #region Properties
        protected string FName;
        protected string FPath;
        protected Int64 FSize;
        protected TSBFTPSFileType FFileType;
        protected DateTime FFileDate;
        protected TSBFTPFileInfoEntryFormat FEntryFormat;
        protected string FRawData;

        public DateTime FileDate { get { return FFileDate; } set { FFileDate = value; } }
        public TSBFTPSFileType FileType { get { return FFileType; } set { FFileType = value; } }
        public string Name { get { return FName; } set { FName = value; } }
        public string Path { get { return FPath; } set { FPath = value; } }
        public long Size { get { return FSize; } set { FSize = value; } }
        public TSBFTPFileInfoEntryFormat EntryFormat { get { return FEntryFormat; } set { FEntryFormat = value; } }
        public string RawData { get { return FRawData; } set { FRawData = value; } }
        #endregion Properties
    }
}
