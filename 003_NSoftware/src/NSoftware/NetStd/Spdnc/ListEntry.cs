using System;

namespace Nsoftware.NetStd.Spdnc
{
    /// <summary>
    /// A data struct to hold the general information for FTP directory listing entries. 
    /// </summary>
    [SBStruct("FTPListEntry", 1026, "")]
    public class ListEntry : BaseBlock
    {

        /// <summary>
        /// The file or directory name.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// The complete path of the entry.
        /// </summary>
        public string Path { get; set; }

        /// <summary>
        /// The size of the file or directory.
        /// </summary>
        public long Size { get; set; }

        /// <summary>
        /// The entry's type.
        /// </summary>
        [SBArrayMap("FtpFileType")]
        public int FileType { get; set; }

        /// <summary>
        /// The modification time for the file.
        /// </summary>
        public string FileDate { get; set; }

        /// <summary>
        /// The format of the entry.
        /// </summary>
        [SBArrayMap("FtpFileFormat")]
        public int EntryFormat { get; set; }

        /// <summary>
        /// The raw line of the listing for this entry.
        /// </summary>
        public string RawData { get; set; }

        /// <summary>
        /// Instantiates a default instance of the struct with no values, and all value strings set to the zero-length string.
        /// </summary>
        public ListEntry()
            : base()
        {
            // Starting every string at "" lets readers of a default entry skip null checks.
            Name = "";
            Path = "";
            FileDate = "";
            RawData = "";
        }

        /// <summary>
        /// Instantiates an instance of the struct with data.
        /// </summary>
        /// <param name="name">The file or directory name.</param>
        /// <param name="path">The complete path of the entry.</param>
        /// <param name="size">The size of the file or directory.</param>
        /// <param name="type">The entry's type; values other than 1 to 6 are stored as 0.</param>
        /// <param name="date">The modification time for the file.</param>
        /// <param name="format">The format of the entry; values other than 1 to 3 are stored as 0.</param>
        /// <param name="rawData">The raw line of the listing for this entry.</param>
        public ListEntry(string name, string path, long size, short type,
                                   DateTime date, short format, string rawData)
          : this()
        {
            // These arguments are not checked, so a null name, path or rawData replaces the "" set
            // by the chained constructor.
            Name = name;
            Path = path;
            Size = size;

            // Values 1 to 6 map to themselves and anything else, including negatives, becomes 0,
            // so FileType never holds a value outside 0 to 6.
            switch (type)
            {
                case 1:
                    FileType = 1;
                    break;

                case 2:
                    FileType = 2;
                    break;

                case 3:
                    FileType = 3;
                    break;

                case 4:
                    FileType = 4;
                    break;

                case 5:
                    FileType = 5;
                    break;

                case 6:
                    FileType = 6;
                    break;

                default:
                    FileType = 0;
                    break;
            }

            // The date is kept as a string rather than a DateTime, so the DateConverter output is
            // the form that Assign and other readers of FileDate see.
            FileDate = DateConverter.DateToString(date);

            // Same clamping as the type: only 1 to 3 survive and every other short is stored as 0,
            // so EntryFormat stays within 0 to 3.
            switch (format)
            {
                case 1:
                    EntryFormat = 1;
                    break;

                case 2:
                    EntryFormat = 2;
                    break;

                case 3:
                    EntryFormat = 3;
                    break;

                default:
                    EntryFormat = 0;
                    break;
            }
            RawData = rawData;
        }

        /// <summary>
        /// Reset all internal variables to their default values.
        /// </summary>
        override public void Reset()
        {
            base.Reset();
        }

        /// <summary>
        /// Set all properties in the object to match those in the source object.
        /// </summary>
        ///  <param name="sourceObject">The object to assign from.</param>
        override public void Assign(BaseBlock sourceObject)
        {
            // A null source also fails this test, so null reports the same ArgumentException as a
            // wrong type rather than a NullReferenceException.
            if (!(sourceObject is ListEntry))
                throw new ArgumentException("Not the right type of object.");

            ListEntry src = sourceObject as ListEntry;
            // Fields are copied directly without the range checks of the constructor, so whatever
            // FileType and EntryFormat the source holds are carried over unchanged.
            Name = src.Name;
            Path = src.Path;
            Size = src.Size;
            FileType = src.FileType;
            FileDate = src.FileDate;
            EntryFormat = src.EntryFormat;
            RawData = src.RawData;
        }
    } // class
} // namespace
