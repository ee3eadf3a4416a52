/*
 * Declares the backing fields of the attribute set. FIncludedAttributes marks which of them are
 * meaningful, each timestamp is split into 64-bit seconds and a separate sub-second part, and the
 * two lists own their ACE and extended-attribute objects.
 */
using SBLists;

namespace SBSftpCommon {
  /// <summary>
  /// Represents SFTP file attributes.
  /// </summary>
  public partial class TElSftpFileAttributes : SBBaseClasses.TSBDisposableBase {
    
    private long FSize;
    
    private long FAllocationSize;
    
    private byte[] FOwner;
    
    private byte[] FGroup;
    
    private int FUID;
    
    private int FGID;
    
    /// <summary>
    /// Whole seconds of the access time, paired with FATimeMS for the sub-second part. The rounding
    /// getters and the DateTime getters read both.
    /// </summary>
    private long FATime;
    
    private long FMTime;
    
    private long FCTime;
    
    private long FCATime;
    
    private int FIncludedAttributes;
    
    private ArrayList FExtendedAttributes;
    
    private ArrayList FACEs;
    
    private uint FACLFlags;
    
    private uint FAttribBits;
    
    private uint FAttribBitsValid;
    
    private uint FATimeMS;
    
    private uint FCTimeMS;
    
    private uint FCATimeMS;
    
    private byte FFileType;
    
    private uint FMTimeMS;
    
    /// <summary>
    /// This one word holds the POSIX mode: the permission, setuid, setgid and sticky bits plus the
    /// file-type field under mask 0xF000.
    /// </summary>
    private uint FPermissions;
    
    private TSBSftpTextHint FTextHint;
    
    private string FMimeType;
    
    private uint FLinkCount;
    
    private string FUntranslatedName;
  }
}
