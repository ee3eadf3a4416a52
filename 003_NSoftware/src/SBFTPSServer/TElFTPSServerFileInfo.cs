using System;
using SBFTPSCommon;

namespace SBFTPSServer
{
        /// <summary>
        /// <p>The FTP server passes an instance of this class to the file system when it needs to upload or download a file.</p>
        /// </summary>
        /// <remarks>
        /// <p>Some parameters are included only in some of the file transfer events. In other events, they are irrelevant.</p>
        /// <p>Note that the class being FTP server-centric requires that the numeric values for the following file attributes/permissions be used as masks. These masks are named after the external Windows API identifiers:</p>
        /// <p><b><i>Attributes
        /// </i></b></p>
        /// <ul>
        /// <li>FILE_ATTRIBUTE_OWNER = 0x00000001;  // Not used in most F/S
        /// </li>
        /// <li>FILE_ATTRIBUTE_READONLY = 0x00000002;  // Everything except Windows and Macintosh
        /// </li>
        /// <li>FILE_ATTRIBUTE_HIDDEN = 0x00000004;
        /// </li>
        /// <li>FILE_ATTRIBUTE_UNIX = 0x00000008;
        /// </li>
        /// <li>FILE_ATTRIBUTE_ARCHIVE = 0x00000010;  // Everything except Unix and Macintosh
        /// </li>
        /// <li>FILE_ATTRIBUTE_SYSTEM = 0x00000020;  // Windows, Macintosh and Unix
        /// </li>
        /// <li>FILE_ATTRIBUTE_DIRECTORY = 0x00000040;  // Windows, Macintosh and Unix
        /// </li>
        /// <li>FILE_ATTRIBUTE_INVISIBLE = 0x00000080;  // Mostly Macintosh
        /// </li>
        /// <li>FILE_ATTRIBUTE_BUNDLE = 0x00000100;  // Macintosh
        /// </li>
        /// <li>FILE_ATTRIBUTE_TEMPORARY = 0x00000200;  // Windows and Macintosh
        /// </li>
        /// <li>FILE_ATTRIBUTE_COMPRESSED = 0x00000400;  // Windows and IBM OS/400
        /// </li>
        /// <li>FILE_ATTRIBUTE_SPARSE = 0x00000800;  // Not used
        /// </li>
        /// <li>FILE_ATTRIBUTE_ENCRYPTED = 0x00001000;  // Not used
        /// </li>
        /// <li>FILE_ATTRIBUTE_VERSIONED = 0x00002000;  // Macintosh
        /// </li>
        /// <li>FILE_ATTRIBUTE_REPARSE_POINT = 0x00004000;  // Not used
        /// </li>
        /// <li>FILE_ATTRIBUTE_ONLINE = 0x00008000;  // Not used
        /// </li>
        /// <li>FILE_ATTRIBUTE_GROUP = 0x00010000;  // Not used
        /// </li>
        /// <li>FILE_ATTRIBUTE_MODIFIED = 0x00020000;  // Macintosh
        /// </li>
        /// <li>FILE_ATTRIBUTE_INITIAL = 0x00040000;  // Macintosh
        /// </li>
        /// <li>FILE_ATTRIBUTE_XREAD = 0x00080000;  // Macintosh
        /// </li>
        /// <li>FILE_ATTRIBUTE_XWRITE = 0x00100000;  // Macintosh
        /// </li>
        /// <li>FILE_ATTRIBUTE_XEXECUTE = 0x00200000;  // Macintosh
        /// </li>
        /// <li>FILE_ATTRIBUTE_GENERIC = 0x00400000;  // Macintosh
        /// </li>
        /// </ul>
        /// <p><b><i>Unix permissions
        /// </i></b></p>
        /// <ul>
        /// <li>S_IFMT = 0170000;  // bitmask for the file type bitfields
        /// </li>
        /// <li>S_IFSOCK = 0140000;  // socket
        /// </li>
        /// <li>S_IFLNK = 0120000;  // symbolic link
        /// </li>
        /// <li>S_IFREG = 0100000;  // regular file
        /// </li>
        /// <li>S_IFBLK = 0060000;  // block device
        /// </li>
        /// <li>S_IFDIR = 0040000;  // directory
        /// </li>
        /// <li>S_IFCHR = 0020000;  // character device
        /// </li>
        /// <li>S_IFIFO = 0010000;  // fifo
        /// </li>
        /// <li>S_ISUID = 0004000;  // set UID bit
        /// </li>
        /// <li>S_ISGID = 0002000;  // set GID bit (see below)
        /// </li>
        /// <li>S_ISVTX = 0001000;  // sticky bit (see below)
        /// </li>
        /// <li>S_IRWXU = 00700;  // mask for file owner permissions
        /// </li>
        /// <li>S_IRUSR = 00400;  // owner has read permission
        /// </li>
        /// <li>S_IWUSR = 00200;  // owner has write permission
        /// </li>
        /// <li>S_IXUSR = 00100;  // owner has execute permission
        /// </li>
        /// <li>S_IRWXG = 00070;  // mask for group permissions
        /// </li>
        /// <li>S_IRGRP = 00040;  // group has read permission
        /// </li>
        /// <li>S_IWGRP = 00020;  // group has write permission
        /// </li>
        /// <li>S_IXGRP = 00010;  // group has execute permission
        /// </li>
        /// <li>S_IRWXO = 00007;  // mask for permissions for others (not in group)
        /// </li>
        /// <li>S_IROTH = 00004;  // others have read permission
        /// </li>
        /// <li>S_IWOTH = 00002;  // others have write permission
        /// </li>
        /// <li>S_IXOTH = 00001;  // others have execute permission
        /// </li>
        /// </ul>
        /// </remarks>
        public class TElFTPSServerFileInfo 
        {
                internal long FSize;
                internal string FName;
                internal int FUnixPermissions;
                internal TSBFTPSServerFileType FFileType;
                internal System.DateTime FCreationDate;
                internal System.DateTime FModificationDate;
                internal string FOwner;
                internal string FGroup;
                internal int FIncludedAttributes;

                /// <summary>
                /// Defaults: a regular file of size 0 with empty strings instead of nulls. Both
                /// dates are set to the local time at construction, and no attributes are marked as
                /// included.
                /// </summary>
                public TElFTPSServerFileInfo()
                {
                        FSize = 0;
                        FName="";
                        FUnixPermissions = 0;
                        FFileType = TSBFTPSServerFileType.fstFile;
		        // Reads the local clock twice, so the two dates can differ by a tiny amount.
		        FModificationDate = System.DateTime.Now;
		        FCreationDate = System.DateTime.Now;
                        FOwner="";
                        FGroup="";
                        FIncludedAttributes = 0;
                }
                
                /// <summary>
                /// <p>Checks if the attribute is included in the object.</p>
                /// </summary>
                public bool AttributeIncluded(int Attribute)
                {
        		bool result;
        		result = ((Attribute & FIncludedAttributes) != 0);
        		return result;
                }

                /// <summary>
                /// <p>Explicitly includes an attribute.</p>
                /// </summary>
                public void IncludeAttribute(int Attribute)
		{
		        // Bitwise OR, so including the same flag twice has no further effect and other
		        // flags are preserved.
		        FIncludedAttributes |= Attribute;
		}
		
                /// <summary>
                /// <p>Explicitly excludes an attribute.</p>
                /// </summary>
                public void ExcludeAttribute(int Attribute)
		{
		        // Clears only the given bits. Excluding a flag that is not set has no effect.
		        FIncludedAttributes &= ~Attribute;
		}
		
                /// <summary>
                /// <p>Contains size of the file (for downloaded file info), or the amount of free space on the device (on XCreateFileInfo event).
                /// </p>
                /// </summary>
                public long Size 
                {
                        get
                        {
                            return FSize;
                        }
                        set
                        {
                            FSize = value;
                        }
                }

                /// <summary>
                /// <p>Returns the current name of the file.</p>
                /// </summary>
                public string Name 
                {
                        get
                        {
		            return FName;
                        }
                        set
                        {
                            FName = value;
                        }
                }

                /// <summary>
                /// <p>Contains the Unix permissions of the file.</p>
                /// </summary>
                public int UnixPermissions 
                {
                        get
                        {
                            return FUnixPermissions;
                        }
                        set
                        {
                            FUnixPermissions = value;
                        }
                }

                /// <summary>
                /// <p>Returns the type of the file, se the <see cref="TSBFTPSServerFileType"/> enum.</p>
                /// </summary>
                public TSBFTPSServerFileType FileType 
                {
                        get
                        {
                                        return FFileType;
                                }
                        set
                        {
                            FFileType = value;
                        }
                }

                /// <summary>
                /// <p>Returns the creation date of the file.</p>
                /// </summary>
                public System.DateTime CreationDate 
                {
                        get
                        {
                            return FCreationDate;
                        }
                        set
                        {
                            FCreationDate = value;
                        }
                }

                /// <summary>
                /// <p>Returns the modification date of a file.</p>
                /// </summary>
                public System.DateTime ModificationDate 
                {
                        get
                        {
                            return FModificationDate;
                        }
                        set
                        {
                            FModificationDate = value;
                        }
                }

                /// <summary>
                /// <p>Returns the owner of a file, if present.</p>
                /// </summary>
                public string Owner 
                {
                        get
                        {
                            return FOwner;
                        }
                        set
                        {
                            FOwner = value;
                        }
                }

                /// <summary>
                /// <p>Returns the group of a file, if present.</p>
                /// </summary>
                public string Group 
                {
                        get
                        {
                            return FGroup;
                        }
                        set
                        {
                            FGroup = value;
                        }
                }

                /// <summary>
                /// <p>A group of bit flags indicating which of the attributes were specified for a file.</p>
                /// </summary>
                /// <remarks>
                /// <p>Use this property with care, since not all supported servers and client send these attributes.</p>
                /// <p>The server assumes that the property is initially set to tidAttributes, tidFileType, tidName, tidSize, tidUnixPermissions. Therefore, always include the name and type of the file. The initial value of the property also refers to the value of attributes that may be passed to the server.</p>
                /// </remarks>
                public int IncludedAttributes 
                {
                        get
                        {
                            return FIncludedAttributes;
                        }
                        set
                        {
                            FIncludedAttributes = value;
                        }
                }
        }
}
