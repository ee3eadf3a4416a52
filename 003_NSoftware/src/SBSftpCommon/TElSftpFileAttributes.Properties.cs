using System;

namespace SBSftpCommon {
  public partial class TElSftpFileAttributes : SBBaseClasses.TSBDisposableBase  {
    /// <summary>The file size, in bytes.</summary>
    public long Size {
      get {
        return this.FSize;
      }
      set {
        this.FSize = value;
      }
    }
    
    /// <summary>The file allocation size, in bytes.</summary>
    public long AllocationSize {
      get {
        return this.FAllocationSize;
      }
      set {
        this.FAllocationSize = value;
      }
    }
    
    /// <summary>The user ID.</summary>
    public int UID {
      get {
        return this.FUID;
      }
      set {
        this.FUID = value;
      }
    }
    
    /// <summary>The group ID.</summary>
    public int GID {
      get {
        return this.FGID;
      }
      set {
        this.FGID = value;
      }
    }
    
    /// <summary>The file/directory/item owner.</summary>
    public byte[] Owner {
      get {
        return this.FOwner;
      }
      set {
        this.FOwner = value;
      }
    }
    
    /// <summary>The file/directory/item group.</summary>
    public byte[] Group {
      get {
        return this.FGroup;
      }
      set {
        this.FGroup = value;
      }
    }
    
    /// <summary>The attribute change time.</summary>
    public DateTime CTime {
      get {
        return this.GetCTime();
      }
      set {
        this.SetCTime(value);
      }
    }
    
    /// <summary>The attribute creation time.</summary>
    public DateTime CATime {
      get {
        return this.GetCATime();
      }
      set {
        this.SetCATime(value);
      }
    }
    
    /// <summary>The file type.</summary>
    public TSBSftpFileType FileType {
      get {
        return this.GetFileType();
      }
      set {
        this.SetFileType(value);
      }
    }
    
    /// <summary>The file access time.</summary>
    public DateTime ATime {
      get {
        return this.GetATime();
      }
      set {
        this.SetATime(value);
      }
    }
    
    /// <summary>The file modification time.</summary>
    public DateTime MTime {
      get {
        return this.GetMTime();
      }
      set {
        this.SetMTime(value);
      }
    }
    
    /// <summary>The number of extended attributes.</summary>
    public int ExtendedAttributeCount {
      get {
        return this.GetExtendedAttributeCount();
      }
    }
    
    /// <summary>Provides items from the array of extended attributes.</summary>
    [System.Runtime.CompilerServices.IndexerName("ExtendedAttributes")]
    public TSBSftpExtendedAttribute this[System.Int32 Index] {
      get {
        return this.GetExtendedAttribute(Index);
      }
    }
    
    /// <summary>The attribute bit set.</summary>
    /// <remarks>
    /// <para><b>Note</b>: The access/modification time attribute constants imply 1 second accuracy. Use <see cref="TElSftpFileAttributes.ATime"/>, <see cref="TElSftpFileAttributes.MTime"/>, <see cref="TElSftpFileAttributes.ATimeInt64"/> or <see cref="TElSftpFileAttributes.MTimeInt64"/> properties to set/get extended accuracy timestamps for files.</para>
    /// </remarks>
    public int IncludedAttributes {
      get {
        return this.FIncludedAttributes;
      }
      set {
        this.FIncludedAttributes = value;
      }
    }
    
    /// <summary>Read permission.</summary>
    public bool UserRead {
      get {
        return this.GetUserRead();
      }
      set {
        this.SetUserRead(value);
      }
    }
    
    /// <summary>Write permission.</summary>
    public bool UserWrite {
      get {
        return this.GetUserWrite();
      }
      set {
        this.SetUserWrite(value);
      }
    }
    
    /// <summary>Excecute permission.</summary>
    public bool UserExecute {
      get {
        return this.GetUserExecute();
      }
      set {
        this.SetUserExecute(value);
      }
    }
    
    /// <summary>Read permission.</summary>
    public bool GroupRead {
      get {
        return this.GetGroupRead();
      }
      set {
        this.SetGroupRead(value);
      }
    }
    
    /// <summary>Write permission.</summary>
    public bool GroupWrite {
      get {
        return this.GetGroupWrite();
      }
      set {
        this.SetGroupWrite(value);
      }
    }
    
    /// <summary>Excecute permission.</summary>
    public bool GroupExecute {
      get {
        return this.GetGroupExecute();
      }
      set {
        this.SetGroupExecute(value);
      }
    }
    
    /// <summary>Read permission.</summary>
    public bool OtherRead {
      get {
        return this.GetOtherRead();
      }
      set {
        this.SetOtherRead(value);
      }
    }
    
    /// <summary>Write permission.</summary>
    public bool OtherWrite {
      get {
        return this.GetOtherWrite();
      }
      set {
        this.SetOtherWrite(value);
      }
    }
    
    /// <summary>Excecute permission.</summary>
    public bool OtherExecute {
      get {
        return this.GetOtherExecute();
      }
      set {
        this.SetOtherExecute(value);
      }
    }
    
    /// <summary>The UID bit.</summary>
    public bool UIDBit {
      get {
        return this.GetUIDBit();
      }
      set {
        this.SetUIDBit(value);
      }
    }
    
    /// <summary>The GID bit.</summary>
    public bool GIDBit {
      get {
        return this.GetGIDBit();
      }
      set {
        this.SetGIDBit(value);
      }
    }
    
    /// <summary>The sticky bit.</summary>
    public bool StickyBit {
      get {
        return this.GetStickyBit();
      }
      set {
        this.SetStickyBit(value);
      }
    }
    
    /// <summary>Indicates whether the item is a directory.</summary>
    public bool Directory {
      get {
        return this.GetDirectory();
      }
      set {
        this.SetDirectory(value);
      }
    }
    
    /// <summary>The ACL flags.</summary>
    public uint ACLFlags {
      get {
        return this.FACLFlags;
      }
      set {
        this.FACLFlags = value;
      }
    }
    
    /// <summary>The number of ACEs.</summary>
    public int ACECount {
      get {
        return this.GetACECount();
      }
    }
    
    /// <summary>Provides items from the array of ACEs.</summary>
    /// <remarks>
    /// <note>Use <see cref="TElSftpFileAttributes.AddACE"/> method to add an ACE.</note>
    /// </remarks>
    /// <seealso cref="TElSftpFileAttributes.AddACE">TElSftpFileAttributes.AddACE</seealso>
    public TSBSftpACE get_ACEs(System.Int32 Index) {
      return this.GetACE(Index);
    }
    
    /// <summary>The file access time, in seconds, as a 64-bit value.</summary>
    public long ATimeInt64 {
      // Raw seconds with no rounding. ATimeSeconds adds one second when the fraction is half a
      // second or more.
      get {
        return this.FATime;
      }
      set {
        this.FATime = value;
      }
    }
    
    /// <summary>The file modification time, in seconds, as a 64-bit value.</summary>
    public long MTimeInt64 {
      get {
        return this.FMTime;
      }
      set {
        this.FMTime = value;
      }
    }
    
    /// <summary>The attribute change time, in seconds, as a 64-bit value.</summary>
    public long CTimeInt64 {
      get {
        return this.FCTime;
      }
      set {
        this.FCTime = value;
      }
    }
    
    /// <summary>The attribute creation time, in seconds, as a 64-bit value.</summary>
    public long CATimeInt64 {
      get {
        return this.FCATime;
      }
      set {
        this.FCATime = value;
      }
    }
    
    /// <summary>The access time as a 32-bit UNIX timestamp.</summary>
    public uint ATimeCardinal {
      // Truncates the 64-bit seconds to the low 32 bits, so values outside the uint range wrap.
      // The setter sets the whole 64-bit field.
      get {
        return this.GetATimeCardinal();
      }
      set {
        this.SetATimeCardinal(value);
      }
    }
    
    /// <summary>The modification time as a 32-bit UNIX timestamp.</summary>
    public uint MTimeCardinal {
      get {
        return this.GetMTimeCardinal();
      }
      set {
        this.SetMTimeCardinal(value);
      }
    }
    
    /// <summary>The attribute change time as a 32-bit UNIX timestamp.</summary>
    public uint CTimeCardinal {
      get {
        return this.GetCTimeCardinal();
      }
      set {
        this.SetCTimeCardinal(value);
      }
    }
    
    /// <summary>The attribute creation time as a 32-bit UNIX timestamp.</summary>
    public uint CATimeCardinal {
      get {
        return this.GetCATimeCardinal();
      }
      set {
        this.SetCATimeCardinal(value);
      }
    }
    
    /// <summary>The access time rounded to the nearest second.</summary>
    public long ATimeSeconds {
      get {
        return this.GetATimeSeconds();
      }
    }
    
    /// <summary>The modification time rounded to the nearest second.</summary>
    public long MTimeSeconds {
      get {
        return this.GetMTimeSeconds();
      }
    }
    
    /// <summary>The attribute change time rounded to the nearest second.</summary>
    public long CTimeSeconds {
      get {
        return this.GetCTimeSeconds();
      }
    }
    
    /// <summary>The attribute creation time rounded to the nearest second.</summary>
    public long CATimeSeconds {
      get {
        return this.GetCATimeSeconds();
      }
    }
    
    /// <summary>The access time, sub-second portion in nanoseconds.</summary>
    public uint ATimeMS {
      // Named MS but holds nanoseconds. Values of 500000000 or more make ATimeSeconds round up.
      get {
        return this.FATimeMS;
      }
      set {
        this.FATimeMS = value;
      }
    }
    
    /// <summary>The attribute change time, sub-second portion in nanoseconds.</summary>
    public uint CTimeMS {
      get {
        return this.FCTimeMS;
      }
      set {
        this.FCTimeMS = value;
      }
    }
    
    /// <summary>The attribute creation time, sub-second portion in nanoseconds.</summary>
    public uint CATimeMS {
      get {
        return this.FCATimeMS;
      }
      set {
        this.FCATimeMS = value;
      }
    }
    
    /// <summary>The modification time, sub-second portion in nanoseconds.</summary>
    public uint MTimeMS {
      get {
        return this.FMTimeMS;
      }
      set {
        this.FMTimeMS = value;
      }
    }
    
    /// <summary>The attribute bits.</summary>
    public uint AttribBits {
      get {
        return this.FAttribBits;
      }
      set {
        this.FAttribBits = value;
      }
    }
    
    /// <summary>Indicates which attribute bits are valid.</summary>
    public uint AttribBitsValid {
      // Sent only for protocol version 6 and later. The constructor sets it to 0.
      get {
        return this.FAttribBitsValid;
      }
      set {
        this.FAttribBitsValid = value;
      }
    }
    
    /// <summary>The file type.</summary>
    public byte FileTypeByte {
      // Raw protocol type byte. A value of 0 makes FileType fall back to the permission type bits.
      get {
        return this.FFileType;
      }
      set {
        this.FFileType = value;
      }
    }
    
    /// <summary>The file permissions bit set.</summary>
    public uint Permissions {
      // Holds the full Unix mode, type bits included. SaveToBuffer for version 4 and later removes
      // the directory type bit before writing.
      get {
        return this.FPermissions;
      }
      set {
        this.FPermissions = value;
      }
    }
    
    /// <summary>Specifies the file text hint.</summary>
    public TSBSftpTextHint TextHint {
      get {
        return this.FTextHint;
      }
      set {
        this.FTextHint = value;
      }
    }
    
    /// <summary>Specifies the file mime type.</summary>
    public string MimeType {
      get {
        return this.FMimeType;
      }
      set {
        this.FMimeType = value;
      }
    }
    
    /// <summary>Specifies the file link count.</summary>
    public uint LinkCount {
      get {
        return this.FLinkCount;
      }
      set {
        this.FLinkCount = value;
      }
    }
    
    /// <summary>Specifies the file untranslated name.</summary>
    public string UntranslatedName {
      get {
        return this.FUntranslatedName;
      }
      set {
        this.FUntranslatedName = value;
      }
    }
  }
}
