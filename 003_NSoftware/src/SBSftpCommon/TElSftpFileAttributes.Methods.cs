/*
 * Holds one SFTP file attribute set and converts it to and from the SFTP wire format. The private
 * getters and setters back the public properties: four timestamps are kept as seconds plus a
 * sub-second part, and file type and mode bits live in a type byte and a permissions word.
 * FIncludedAttributes is the shared state that says which fields are meaningful. SaveToBuffer and
 * LoadFromBuffer walk the fields in the same fixed order, map between wire flag bits and these
 * internal bits, and use one layout for protocol version 3 and below and another for version 4 and
 * up. The ACE and extended-attribute lists own their items, and Destroy, Remove and Clear free
 * them.
 */
using System;
using SBLists;

namespace SBSftpCommon {
  public partial class TElSftpFileAttributes : SBBaseClasses.TSBDisposableBase  {
    
    /// <summary>
    /// With internal bit 0x0200 (the sub-second flag) set, the stored seconds and sub-second part
    /// are both used. Without it, the rounded seconds from GetATimeSeconds are used and the
    /// fraction is passed as 0, so a nonzero FATimeMS moves the result to the nearest whole second.
    /// GetMTime, GetCTime and GetCATime follow the same pattern.
    /// </summary>
    private DateTime GetATime() {
      if (this.IsAttributeIncluded(0x0200)) {
        return __Global.EncodeSFTPTime(this.FATime, this.FATimeMS);
      } else {
        return __Global.EncodeSFTPTime(this.ATimeSeconds, 0);
      }
    }
    
    private DateTime GetMTime() {
      if (this.IsAttributeIncluded(0x0200)) {
        return __Global.EncodeSFTPTime(this.FMTime, this.FMTimeMS);
      } else {
        return __Global.EncodeSFTPTime(this.MTimeSeconds, 0);
      }
    }
    
    private DateTime GetCTime() {
      if (this.IsAttributeIncluded(0x0200)) {
        return __Global.EncodeSFTPTime(this.FCTime, this.FCTimeMS);
      } else {
        return __Global.EncodeSFTPTime(this.CTimeSeconds, 0);
      }
    }
    
    private DateTime GetCATime() {
      if (this.IsAttributeIncluded(0x0200)) {
        return __Global.EncodeSFTPTime(this.FCATime, this.FCATimeMS);
      } else {
        return __Global.EncodeSFTPTime(this.CATimeSeconds, 0);
      }
    }
    
    /// <summary>
    /// Casting to uint keeps only the low 32 bits of the 64-bit seconds value. The matching setters
    /// widen a uint back into the long field, so the stored value never goes above 2^32-1 through
    /// that path.
    /// </summary>
    private uint GetATimeCardinal() {
      return (uint)this.FATime;
    }
    
    private uint GetMTimeCardinal() {
      return (uint)this.FMTime;
    }
    
    private uint GetCTimeCardinal() {
      return (uint)this.FCTime;
    }
    
    private uint GetCATimeCardinal() {
      return (uint)this.FCATime;
    }
    
    /// <summary>
    /// Rounds to the nearest second using the nanosecond part, with half a second or more rounding
    /// up. For example, FATime 100 with FATimeMS 600000000 gives 101, and with FATimeMS 499999999
    /// it gives 100. The other three Seconds getters work the same way.
    /// </summary>
    private long GetATimeSeconds() {
      if (this.FATimeMS >= 500000000) {
        return (this.FATime + 1);
      }
      return this.FATime;
    }
    
    private long GetMTimeSeconds() {
      if (this.FMTimeMS >= 500000000) {
        return (this.FMTime + 1);
      }
      return this.FMTime;
    }
    
    private long GetCTimeSeconds() {
      if (this.FCTimeMS >= 500000000) {
        return (this.FCTime + 1);
      }
      return this.FCTime;
    }
    
    private long GetCATimeSeconds() {
      if (this.FCATimeMS >= 500000000) {
        return (this.FCATime + 1);
      }
      return this.FCATime;
    }
    
    /// <summary>
    /// Maps the stored type byte to the enum. Codes 1 to 9 map directly, code 0 falls back to the
    /// mode bits in FPermissions, and any other value gives ftUnknown.
    /// </summary>
    private TSBSftpFileType GetFileType() {
      switch (this.FFileType) {
        case 1: {
          return SBSftpCommon.TSBSftpFileType.ftFile;
        }
        case 2: {
          return SBSftpCommon.TSBSftpFileType.ftDirectory;
        }
        case 3: {
          return SBSftpCommon.TSBSftpFileType.ftSymblink;
        }
        case 4: {
          return SBSftpCommon.TSBSftpFileType.ftSpecial;
        }
        case 5: {
          return SBSftpCommon.TSBSftpFileType.ftUnknown;
        }
        case 6: {
          return SBSftpCommon.TSBSftpFileType.ftSocket;
        }
        case 7: {
          return SBSftpCommon.TSBSftpFileType.ftCharDevice;
        }
        case 8: {
          return SBSftpCommon.TSBSftpFileType.ftBlockDevice;
        }
        case 9: {
          return SBSftpCommon.TSBSftpFileType.ftFIFO;
        }
        // When the type byte is 0, the type is taken from the POSIX file-type field of the mode,
        // which is the bits under mask 0xF000. For example, permissions 0x81A4 masked with 0xF000
        // give 0x8000 (32768), which is ftFile. A mode whose type field is 0 gives ftUnknown.
        case 0: {
          switch ((this.FPermissions & 61440)) {
            case 32768: {
              return SBSftpCommon.TSBSftpFileType.ftFile;
            }
            case 16384: {
              return SBSftpCommon.TSBSftpFileType.ftDirectory;
            }
            case 40960: {
              return SBSftpCommon.TSBSftpFileType.ftSymblink;
            }
            case 49152: {
              return SBSftpCommon.TSBSftpFileType.ftSocket;
            }
            case 8192: {
              return SBSftpCommon.TSBSftpFileType.ftCharDevice;
            }
            case 24576: {
              return SBSftpCommon.TSBSftpFileType.ftBlockDevice;
            }
            case 4096: {
              return SBSftpCommon.TSBSftpFileType.ftFIFO;
            }
            default: {
              return SBSftpCommon.TSBSftpFileType.ftUnknown;
            }
          }
        }
        default: {
          return SBSftpCommon.TSBSftpFileType.ftUnknown;
        }
      }
    }
    
    /// <summary>
    /// These getters test the standard POSIX mode bits in FPermissions: 256, 128 and 64 are owner
    /// read, write and execute, 32, 16 and 8 are the group bits, and 4, 2 and 1 are the other bits.
    /// Each is true when its bit is set, whatever the other bits hold.
    /// </summary>
    private bool GetUserRead() {
      return ((this.FPermissions & 256) > 0);
    }
    
    private bool GetUserWrite() {
      return ((this.FPermissions & 128) > 0);
    }
    
    private bool GetUserExecute() {
      return ((this.FPermissions & 64) > 0);
    }
    
    private bool GetGroupRead() {
      return ((this.FPermissions & 32) > 0);
    }
    
    private bool GetGroupWrite() {
      return ((this.FPermissions & 16) > 0);
    }
    
    private bool GetGroupExecute() {
      return ((this.FPermissions & 8) > 0);
    }
    
    private bool GetOtherRead() {
      return ((this.FPermissions & 4) > 0);
    }
    
    private bool GetOtherWrite() {
      return ((this.FPermissions & 2) > 0);
    }
    
    private bool GetOtherExecute() {
      return ((this.FPermissions & 1) > 0);
    }
    
    /// <summary>
    /// Bit 2048 is set-user-ID, 1024 is set-group-ID, and 512 is the sticky bit.
    /// </summary>
    private bool GetUIDBit() {
      return ((this.FPermissions & 2048) > 0);
    }
    
    private bool GetGIDBit() {
      return ((this.FPermissions & 1024) > 0);
    }
    
    private bool GetStickyBit() {
      return ((this.FPermissions & 512) > 0);
    }
    
    private int GetACECount() {
      return this.FACEs.Count;
    }
    
    private int GetExtendedAttributeCount() {
      return this.FExtendedAttributes.Count;
    }
    
    /// <summary>
    /// Reports a directory when either source says so: the mode's type field equals 0x4000, or the
    /// type byte is 2.
    /// </summary>
    private bool GetDirectory() {
      if (((this.FPermissions & 61440) == 16384)) {
        return true;
      } else {
        return (this.FFileType == 2);
      }
    }
    
    /// <summary>
    /// DecodeSFTPTime fills both the seconds field and the sub-second field by reference. This
    /// setter does not change IncludedAttributes, so the sub-second part only reaches the wire when
    /// bit 512 is also included.
    /// </summary>
    private void SetATime(DateTime Value) {
      __Global.DecodeSFTPTime(Value, ref this.FATime, ref this.FATimeMS);
    }
    
    private void SetMTime(DateTime Value) {
      __Global.DecodeSFTPTime(Value, ref this.FMTime, ref this.FMTimeMS);
    }
    
    private void SetCTime(DateTime Value) {
      __Global.DecodeSFTPTime(Value, ref this.FCTime, ref this.FCTimeMS);
    }
    
    private void SetCATime(DateTime Value) {
      __Global.DecodeSFTPTime(Value, ref this.FCATime, ref this.FCATimeMS);
    }
    
    /// <summary>
    /// Stores the 32-bit value as whole seconds. The sub-second field is left as it was, so
    /// LoadFromBuffer clears it itself before calling this on the version 3 path.
    /// </summary>
    private void SetATimeCardinal(uint Value) {
      this.FATime = Value;
    }
    
    private void SetMTimeCardinal(uint Value) {
      this.FMTime = Value;
    }
    
    private void SetCTimeCardinal(uint Value) {
      this.FCTime = Value;
    }
    
    private void SetCATimeCardinal(uint Value) {
      this.FCATime = Value;
    }
    
    /// <summary>
    /// This is the inverse of the first switch in GetFileType. It never stores code 0, and any enum
    /// value outside the nine listed is stored as 5.
    /// </summary>
    private void SetFileType(TSBSftpFileType Value) {
      switch (Value) {
        case SBSftpCommon.TSBSftpFileType.ftFile: {
          this.FFileType = 1;
          break;
        }
        case SBSftpCommon.TSBSftpFileType.ftDirectory: {
          this.FFileType = 2;
          break;
        }
        case SBSftpCommon.TSBSftpFileType.ftSymblink: {
          this.FFileType = 3;
          break;
        }
        case SBSftpCommon.TSBSftpFileType.ftSpecial: {
          this.FFileType = 4;
          break;
        }
        case SBSftpCommon.TSBSftpFileType.ftUnknown: {
          this.FFileType = 5;
          break;
        }
        case SBSftpCommon.TSBSftpFileType.ftSocket: {
          this.FFileType = 6;
          break;
        }
        case SBSftpCommon.TSBSftpFileType.ftCharDevice: {
          this.FFileType = 7;
          break;
        }
        case SBSftpCommon.TSBSftpFileType.ftBlockDevice: {
          this.FFileType = 8;
          break;
        }
        case SBSftpCommon.TSBSftpFileType.ftFIFO: {
          this.FFileType = 9;
          break;
        }
        default: {
          this.FFileType = 5;
          break;
        }
      }
    }
    
    /// <summary>
    /// Each permission setter ORs its bit in for true and ANDs with the complement to clear it for
    /// false, leaving every other bit unchanged.
    /// </summary>
    private void SetUserRead(bool Value) {
      if (Value) {
        this.FPermissions |= 256;
      } else {
        this.FPermissions &= ~(0x00000100u);
      }
    }
    
    private void SetUserWrite(bool Value) {
      if (Value) {
        this.FPermissions |= 128;
      } else {
        this.FPermissions &= ~(0x00000080u);
      }
    }
    
    private void SetUserExecute(bool Value) {
      if (Value) {
        this.FPermissions |= 64;
      } else {
        this.FPermissions &= ~(0x00000040u);
      }
    }
    
    private void SetGroupRead(bool Value) {
      if (Value) {
        this.FPermissions |= 32;
      } else {
        this.FPermissions &= ~(0x00000020u);
      }
    }
    
    private void SetGroupWrite(bool Value) {
      if (Value) {
        this.FPermissions |= 16;
      } else {
        this.FPermissions &= ~(0x00000010u);
      }
    }
    
    private void SetGroupExecute(bool Value) {
      if (Value) {
        this.FPermissions |= 8;
      } else {
        this.FPermissions &= ~(0x00000008u);
      }
    }
    
    private void SetOtherRead(bool Value) {
      if (Value) {
        this.FPermissions |= 4;
      } else {
        this.FPermissions &= ~(0x00000004u);
      }
    }
    
    private void SetOtherWrite(bool Value) {
      if (Value) {
        this.FPermissions |= 2;
      } else {
        this.FPermissions &= ~(0x00000002u);
      }
    }
    
    private void SetOtherExecute(bool Value) {
      if (Value) {
        this.FPermissions |= 1;
      } else {
        this.FPermissions &= ~(0x00000001u);
      }
    }
    
    private void SetUIDBit(bool Value) {
      if (Value) {
        this.FPermissions |= 2048;
      } else {
        this.FPermissions &= ~(0x00000800u);
      }
    }
    
    private void SetGIDBit(bool Value) {
      if (Value) {
        this.FPermissions |= 1024;
      } else {
        this.FPermissions &= ~(0x00000400u);
      }
    }
    
    private void SetStickyBit(bool Value) {
      if (Value) {
        this.FPermissions |= 512;
      } else {
        this.FPermissions &= ~(0x00000200u);
      }
    }
    
    /// <summary>
    /// Sets the type byte and ORs in the matching mode type bit. Existing type bits are not
    /// cleared, so setting true and then false leaves 0xC000 in the type field. GetDirectory then
    /// returns false because the type byte has become 1.
    /// </summary>
    private void SetDirectory(bool Value) {
      if (Value) {
        this.FFileType = 2;
        this.FPermissions |= 16384;
      } else {
        this.FFileType = 1;
        this.FPermissions |= 32768;
      }
    }

    /// <summary>Returns a specified ACE.</summary>
    /// <param name="Index">The 0-based ACE index.</param>
    public TSBSftpACE GetACE(System.Int32 Index) {
      // An index outside 0 to Count-1 returns null instead of throwing.
      if (((Index >= 0) 
                  && (Index < this.FACEs.Count))) {
        return (TSBSftpACE)(this.FACEs[Index]);
      }
      return null;
    }
    
    /// <summary>Returns a specified extended attribute.</summary>
    /// <param name="Index">The 0-based extended attribute index.</param>
    public TSBSftpExtendedAttribute GetExtendedAttribute(System.Int32 Index) {
      if (((Index >= 0) 
                  && (Index < this.FExtendedAttributes.Count))) {
        return (TSBSftpExtendedAttribute)(this.FExtendedAttributes[Index]);
      }
      return null;
    }

    /// <summary>
    /// A new instance has no attributes included, empty ACE and extended-attribute lists, and zero
    /// attribute-valid mask and ACL flags. The remaining fields keep their default values.
    /// </summary>
    public TElSftpFileAttributes() {
      this.FIncludedAttributes = 0;
      this.FACEs = new ArrayList();
      this.FExtendedAttributes = new ArrayList();
      this.FAttribBitsValid = ((uint)(0));
      this.FACLFlags = ((uint)(0));
    }
    
    /// <summary>Destroys the instance.</summary>
    /// <remarks>
    /// <note>Call <see cref="SBSftpCommon.TElSftpFileAttributes.Destroy">TElSftpFileAttributes.Destroy</see> to destroy the instance.</note>
    /// </remarks>
    /// <seealso cref="SBSftpCommon.TElSftpFileAttributes.Destroy">TElSftpFileAttributes.Destroy</seealso>
    public override void Destroy() {
      // The lists are cleared before they are released, because ClearACEs and
      // ClearExtendedAttributes iterate the list to free each item.
      this.ClearACEs();
      // FreeAndNil takes its argument by reference as an object, so the list goes through a local
      // variable and the result is written back to the field.
      object list = this.FACEs;
      SBUtils.__Global.FreeAndNil(ref list);
      this.FACEs = (ArrayList)list;
      this.ClearExtendedAttributes();
      list = this.FExtendedAttributes;
      SBUtils.__Global.FreeAndNil(ref list);
      this.FExtendedAttributes = (ArrayList)list;
      // Owner, group, MIME type and untranslated name are released before the base class Destroy
      // runs.
      SBUtils.__Global.ReleaseArray(ref this.FOwner);
      SBUtils.__Global.ReleaseArray(ref this.FGroup);
      SBUtils.__Global.ReleaseString(ref this.FMimeType);
      SBUtils.__Global.ReleaseString(ref this.FUntranslatedName);
      base.Destroy();
    }
    
    /// <summary>Copies the attributes to another instance.</summary>
    /// <param name="dst">Destination.</param>
    public void CopyTo(TElSftpFileAttributes dst) {
      // A null destination is ignored without error.
      if (dst == null) {
        return;
      }
      // The scalar and time fields are copied one to one. Owner, Group and the two strings are
      // assigned by reference, so both instances refer to the same arrays and strings.
      dst.FFileType = this.FFileType;
      dst.FSize = this.FSize;
      dst.FAllocationSize = this.FAllocationSize;
      dst.FUID = this.FUID;
      dst.FGID = this.FGID;
      dst.FPermissions = this.FPermissions;
      dst.FIncludedAttributes = this.FIncludedAttributes;
      dst.FOwner = this.FOwner;
      dst.FGroup = this.FGroup;
      dst.FATime = this.FATime;
      dst.FMTime = this.FMTime;
      dst.FCTime = this.FCTime;
      dst.FCATime = this.FCATime;
      dst.FATimeMS = this.FATimeMS;
      dst.FMTimeMS = this.FMTimeMS;
      dst.FCTimeMS = this.FCTimeMS;
      dst.FCATimeMS = this.FCATimeMS;
      dst.FAttribBits = this.FAttribBits;
      dst.FAttribBitsValid = this.FAttribBitsValid;
      dst.FTextHint = this.FTextHint;
      dst.FMimeType = this.FMimeType;
      dst.FLinkCount = this.FLinkCount;
      dst.FUntranslatedName = this.FUntranslatedName;
      // Both destination lists are emptied first, so copying into a populated instance replaces
      // its items instead of adding to them.
      dst.ClearExtendedAttributes();
      dst.ClearACEs();
      // Each source ACE gets a new ACE in the destination. The new index returned by AddACE is
      // used to fetch the target, whose type, flags and mask are then copied, and its Who bytes
      // are set from CloneArray of the source's.
      for (int i = 0; i < this.ACECount; i++) {
        int index = dst.AddACE();
        TSBSftpACE source = this.get_ACEs(i);
        TSBSftpACE target = dst.get_ACEs(index);
        target.FACEType = source.FACEType;
        target.FACEFlags = source.FACEFlags;
        target.FACEMask = source.FACEMask;
        target.Who = SBUtils.__Global.CloneArray(source.FWho);
      }
      // Extended attributes are rebuilt the same way, with the type and data bytes passed through
      // CloneArray.
      for (int i = 0; i < this.ExtendedAttributeCount; i++) {
        int index = dst.AddExtendedAttribute();
        dst[index].ExtType = SBUtils.__Global.CloneArray(this[i].FExtType);
        dst[index].ExtData = SBUtils.__Global.CloneArray(this[i].FExtData);
      }
    }
    
    /// <summary>Saves the attributes to a buffer.</summary>
    /// <param name="Ver">SFTP protocol version.</param>
    /// <returns>The encoded attributes.</returns>
    public byte[] SaveToBuffer(System.Int32 Ver) {
      // Wire flag bits are collected as each section is appended. They are only known at the end,
      // so the 4-byte flags word is prepended last.
      uint flags = 0;
      byte[] result;
      byte[] prev;
      byte[] part1;
      byte[] part2;
      // Versions 4 and up start with a one-byte file type, and the fields follow in a fixed order.
      // The wire flag values differ from the internal included-attribute bits, so each branch
      // names both.
      if (Ver > 3) {
        result = SBUtils.__Global.GetByteArrayFromByte(this.FileTypeByte);
        if (this.IsAttributeIncluded(1)) {
          flags |= 1;
          // Each section concatenates the old buffer with the new parts and then releases both the
          // old buffer and the parts. Only the new concatenation stays in result.
          prev = result;
          part1 = SBUtils.__Global.GetBytes64(this.Size);
          result = SBUtils.__Global.SBConcatArrays(prev, part1);
          SBUtils.__Global.ReleaseArray(ref prev);
          SBUtils.__Global.ReleaseArray(ref part1);
        }
        // Allocation size, internal bit 16384, is written as wire flag 1024 only for version 6 and
        // up.
        if (Ver > 5 && this.IsAttributeIncluded(16384)) {
          flags |= 1024;
          prev = result;
          part1 = SBUtils.__Global.GetBytes64(this.AllocationSize);
          result = SBUtils.__Global.SBConcatArrays(prev, part1);
          SBUtils.__Global.ReleaseArray(ref prev);
          SBUtils.__Global.ReleaseArray(ref part1);
        }
        // Owner and group are written together as two length-prefixed strings under wire flag 128
        // when either internal bit 2 or 4 is included, so a missing one is still written from its
        // current value.
        if (this.IsAttributeIncluded(4) || this.IsAttributeIncluded(2)) {
          flags |= 128;
          prev = result;
          part1 = SBSSHUtils.__Global.WriteString(this.Owner, false);
          part2 = SBSSHUtils.__Global.WriteString(this.Group, false);
          result = SBUtils.__Global.SBConcatArrays(prev, part1, part2);
          SBUtils.__Global.ReleaseArray(ref prev);
          SBUtils.__Global.ReleaseArray(ref part1);
          SBUtils.__Global.ReleaseArray(ref part2);
        }
        if (this.IsAttributeIncluded(32)) {
          flags |= 4;
          prev = result;
          // Clears mode bit 0x4000, the bit SetDirectory sets, before writing. For example, 0x41ED
          // is sent as 0x01ED.
          part1 = SBUtils.__Global.GetBytes32(this.Permissions & 0xFFFFBFFFu);
          result = SBUtils.__Global.SBConcatArrays(prev, part1);
          SBUtils.__Global.ReleaseArray(ref prev);
          SBUtils.__Global.ReleaseArray(ref part1);
        }
        // The sub-second flag, wire 256, carries no data of its own. It tells the reader that each
        // time written after it has a 4-byte nanosecond part.
        if (this.IsAttributeIncluded(512)) {
          flags |= 256;
        }
        // Access time uses wire flag 8. With sub-second times, it writes 8 bytes of seconds taken
        // from the 32-bit cardinal value and then 4 bytes of nanoseconds. Without them, it writes
        // the 64-bit seconds rounded to the nearest second.
        if (this.IsAttributeIncluded(64)) {
          flags |= 8;
          prev = result;
          if (this.IsAttributeIncluded(512)) {
            part1 = SBUtils.__Global.GetBytes64((long)this.ATimeCardinal);
            part2 = SBUtils.__Global.GetBytes32(this.ATimeMS);
            result = SBUtils.__Global.SBConcatArrays(prev, part1, part2);
            SBUtils.__Global.ReleaseArray(ref part1);
            SBUtils.__Global.ReleaseArray(ref part2);
          } else {
            part1 = SBUtils.__Global.GetBytes64(this.ATimeSeconds);
            result = SBUtils.__Global.SBConcatArrays(prev, part1);
            SBUtils.__Global.ReleaseArray(ref part1);
          }
          SBUtils.__Global.ReleaseArray(ref prev);
        }
        // Internal bit 256 (CTime) is written under wire flag 16, in the same position the reader
        // expects after access time.
        if (this.IsAttributeIncluded(256)) {
          flags |= 16;
          prev = result;
          if (this.IsAttributeIncluded(512)) {
            part1 = SBUtils.__Global.GetBytes64((long)this.CTimeCardinal);
            part2 = SBUtils.__Global.GetBytes32(this.CTimeMS);
            result = SBUtils.__Global.SBConcatArrays(prev, part1, part2);
            SBUtils.__Global.ReleaseArray(ref part1);
            SBUtils.__Global.ReleaseArray(ref part2);
          } else {
            part1 = SBUtils.__Global.GetBytes64(this.CTimeSeconds);
            result = SBUtils.__Global.SBConcatArrays(prev, part1);
            SBUtils.__Global.ReleaseArray(ref part1);
          }
          SBUtils.__Global.ReleaseArray(ref prev);
        }
        // Modification time, internal bit 128, is written under wire flag 32 after the CTime
        // field.
        if (this.IsAttributeIncluded(128)) {
          flags |= 32;
          prev = result;
          if (this.IsAttributeIncluded(512)) {
            part1 = SBUtils.__Global.GetBytes64((long)this.MTimeCardinal);
            part2 = SBUtils.__Global.GetBytes32(this.MTimeMS);
            result = SBUtils.__Global.SBConcatArrays(prev, part1, part2);
            SBUtils.__Global.ReleaseArray(ref part1);
            SBUtils.__Global.ReleaseArray(ref part2);
          } else {
            part1 = SBUtils.__Global.GetBytes64(this.MTimeSeconds);
            result = SBUtils.__Global.SBConcatArrays(prev, part1);
            SBUtils.__Global.ReleaseArray(ref part1);
          }
          SBUtils.__Global.ReleaseArray(ref prev);
        }
        // The CATime field, internal bit 8192, is written under wire flag 32768 and only for
        // version 6 and up.
        if (Ver > 5 && this.IsAttributeIncluded(8192)) {
          flags |= 32768;
          prev = result;
          if (this.IsAttributeIncluded(512)) {
            part1 = SBUtils.__Global.GetBytes64((long)this.CATimeCardinal);
            part2 = SBUtils.__Global.GetBytes32(this.CATimeMS);
            result = SBUtils.__Global.SBConcatArrays(prev, part1, part2);
            SBUtils.__Global.ReleaseArray(ref part1);
            SBUtils.__Global.ReleaseArray(ref part2);
          } else {
            part1 = SBUtils.__Global.GetBytes64(this.CATimeSeconds);
            result = SBUtils.__Global.SBConcatArrays(prev, part1);
            SBUtils.__Global.ReleaseArray(ref part1);
          }
          SBUtils.__Global.ReleaseArray(ref prev);
        }
        // WriteACL encodes the ACE list, and that block is then wrapped as one length-prefixed
        // string under wire flag 64.
        if (this.IsAttributeIncluded(2048)) {
          flags |= 64;
          part1 = SBSSHUtils.__Global.WriteString(__Global.WriteACL(this), false);
          prev = result;
          result = SBUtils.__Global.SBConcatArrays(prev, part1);
          SBUtils.__Global.ReleaseArray(ref prev);
          SBUtils.__Global.ReleaseArray(ref part1);
        }
        // The attribute bits, wire flag 512, are sent for version 5 and up. The valid mask follows
        // them only for version 6 and up.
        if (Ver > 4 && this.IsAttributeIncluded(1024)) {
          flags |= 512;
          prev = result;
          part1 = SBUtils.__Global.GetBytes32(this.AttribBits);
          if (Ver > 5) {
            part2 = SBUtils.__Global.GetBytes32(this.AttribBitsValid);
            result = SBUtils.__Global.SBConcatArrays(prev, part1, part2);
            SBUtils.__Global.ReleaseArray(ref part2);
          } else {
            result = SBUtils.__Global.SBConcatArrays(prev, part1);
          }
          SBUtils.__Global.ReleaseArray(ref prev);
          SBUtils.__Global.ReleaseArray(ref part1);
        }
        // The text hint is a single byte produced by TextHintToByte, and it is not
        // length-prefixed.
        if (Ver > 5 && this.IsAttributeIncluded(32768)) {
          flags |= 2048;
          prev = result;
          result = SBUtils.__Global.SBConcatArrays(prev, __Global.TextHintToByte(this.TextHint));
          SBUtils.__Global.ReleaseArray(ref prev);
        }
        // The MIME type string is turned into bytes and then written as a length-prefixed string.
        // The untranslated name further down is handled the same way.
        if (Ver > 5 && this.IsAttributeIncluded(65536)) {
          flags |= 4096;
          prev = result;
          part1 = SBUtils.__Global.BytesOfString(this.MimeType);
          part2 = SBSSHUtils.__Global.WriteString(part1, false);
          result = SBUtils.__Global.SBConcatArrays(prev, part2);
          SBUtils.__Global.ReleaseArray(ref prev);
          SBUtils.__Global.ReleaseArray(ref part1);
          SBUtils.__Global.ReleaseArray(ref part2);
        }
        if (Ver > 5 && this.IsAttributeIncluded(131072)) {
          flags |= 8192;
          prev = result;
          part1 = SBUtils.__Global.GetBytes32(this.LinkCount);
          result = SBUtils.__Global.SBConcatArrays(prev, part1);
          SBUtils.__Global.ReleaseArray(ref prev);
          SBUtils.__Global.ReleaseArray(ref part1);
        }
        if (Ver > 5 && this.IsAttributeIncluded(262144)) {
          flags |= 16384;
          prev = result;
          part1 = SBUtils.__Global.BytesOfString(this.UntranslatedName);
          part2 = SBSSHUtils.__Global.WriteString(part1, false);
          result = SBUtils.__Global.SBConcatArrays(prev, part2);
          SBUtils.__Global.ReleaseArray(ref prev);
          SBUtils.__Global.ReleaseArray(ref part1);
          SBUtils.__Global.ReleaseArray(ref part2);
        }
      } else {
        // Versions 3 and below have no type byte, and the wire flags 1, 2, 4 and 8 carry size,
        // UID/GID, permissions and the time pair.
        result = SBUtils.__Global.EmptyArray();
        if (this.IsAttributeIncluded(1)) {
          flags |= 1;
          // Result is still the empty array here, so it is replaced directly without
          // concatenating.
          result = SBUtils.__Global.GetBytes64(this.Size);
        }
        // The UID and GID pair is written when either internal bit 8 or 16 is included, each as 4
        // bytes.
        if (this.IsAttributeIncluded(8) || this.IsAttributeIncluded(16)) {
          flags |= 2;
          prev = result;
          part1 = SBUtils.__Global.GetBytes32((uint)this.UID);
          part2 = SBUtils.__Global.GetBytes32((uint)this.GID);
          result = SBUtils.__Global.SBConcatArrays(prev, part1, part2);
          SBUtils.__Global.ReleaseArray(ref prev);
          SBUtils.__Global.ReleaseArray(ref part1);
          SBUtils.__Global.ReleaseArray(ref part2);
        }
        if (this.IsAttributeIncluded(32)) {
          flags |= 4;
          prev = result;
          part1 = SBUtils.__Global.GetBytes32(this.Permissions);
          result = SBUtils.__Global.SBConcatArrays(prev, part1);
          SBUtils.__Global.ReleaseArray(ref prev);
          SBUtils.__Global.ReleaseArray(ref part1);
        }
        // Access and modification times are written as a pair of 32-bit whole seconds, rounded to
        // the nearest second, when either time bit is included. Any sub-second part is not sent.
        if (this.IsAttributeIncluded(64) || this.IsAttributeIncluded(128)) {
          flags |= 8;
          prev = result;
          part1 = SBUtils.__Global.GetBytes32((uint)this.ATimeSeconds);
          part2 = SBUtils.__Global.GetBytes32((uint)this.MTimeSeconds);
          result = SBUtils.__Global.SBConcatArrays(prev, part1, part2);
          SBUtils.__Global.ReleaseArray(ref prev);
          SBUtils.__Global.ReleaseArray(ref part1);
          SBUtils.__Global.ReleaseArray(ref part2);
        }
      }
      // Extended attributes use wire flag 0x80000000 in both layouts. The section is a 4-byte
      // count followed by that many type and data string pairs.
      if (this.IsAttributeIncluded(4096)) {
        flags |= 0x80000000u;
        prev = result;
        part1 = SBUtils.__Global.GetBytes32((uint)this.ExtendedAttributeCount);
        result = SBUtils.__Global.SBConcatArrays(prev, part1);
        SBUtils.__Global.ReleaseArray(ref prev);
        SBUtils.__Global.ReleaseArray(ref part1);
        for (int i = 0; i < this.ExtendedAttributeCount; i++) {
          prev = result;
          part1 = SBSSHUtils.__Global.WriteString(this[i].ExtType, false);
          part2 = SBSSHUtils.__Global.WriteString(this[i].ExtData, false);
          result = SBUtils.__Global.SBConcatArrays(prev, part1, part2);
          SBUtils.__Global.ReleaseArray(ref prev);
          SBUtils.__Global.ReleaseArray(ref part1);
          SBUtils.__Global.ReleaseArray(ref part2);
        }
      }
      // Prepends the 4-byte flags word. For example, a version 3 save with only size included
      // gives flags 1 followed by 8 bytes of size, 12 bytes in all.
      prev = SBUtils.__Global.GetBytes32(flags);
      part1 = result;
      result = SBUtils.__Global.SBConcatArrays(prev, part1);
      SBUtils.__Global.ReleaseArray(ref prev);
      SBUtils.__Global.ReleaseArray(ref part1);
      return result;
    }
    
    /// <summary>Load the attributes from the buffer.</summary>
    /// <param name="Buffer">Buffer.</param>
    /// <param name="Size">Buffer size.</param>
    /// <param name="Ver">SFTP protocol version.</param>
    /// <returns>The number of bytes read.</returns>
    public System.Int32 LoadFromBuffer(byte[] Buffer, System.Int32 Size, System.Int32 Ver) {
      // Offset counts the bytes consumed from the start of Buffer and is the return value. Size is
      // passed to every reader as the bound of the buffer.
      int offset = 0;
      uint flags = SBSSHUtils.__Global.ReadLength(Buffer, offset, Size);
      offset += 4;
      // Versions 4 and up reset IncludedAttributes and both lists, then translate each wire flag
      // into internal bits before any field is read. Field reading then depends only on the
      // internal bits.
      if (Ver > 3) {
        this.ClearExtendedAttributes();
        this.ClearACEs();
        this.IncludedAttributes = 0;
        if ((flags & 1) > 0) {
          this.IncludedAttributes = this.IncludedAttributes | 1;
        }
        if ((flags & 128) > 0) {
          // Wire flag 128 marks both owner (2) and group (4) as included, because the two strings
          // always travel together.
          this.IncludedAttributes = this.IncludedAttributes | 2 | 4;
        }
        if ((flags & 4) > 0) {
          this.IncludedAttributes = this.IncludedAttributes | 32;
        }
        if ((flags & 256) > 0) {
          this.IncludedAttributes = this.IncludedAttributes | 512;
        }
        if ((flags & 8) > 0) {
          this.IncludedAttributes = this.IncludedAttributes | 64;
        }
        if ((flags & 16) > 0) {
          this.IncludedAttributes = this.IncludedAttributes | 256;
        }
        if ((flags & 32) > 0) {
          this.IncludedAttributes = this.IncludedAttributes | 128;
        }
        if ((flags & 64) > 0) {
          this.IncludedAttributes = this.IncludedAttributes | 2048;
        }
        // Below version 5, wire flag 512 is dropped, so the attribute-bits field is neither marked
        // nor read.
        if (Ver < 5 && (flags & 512) > 0) {
          flags &= ~(0x00000200u);
        }
        if ((flags & 512) > 0) {
          if (Ver < 5) {
            throw new EElSFTPError("Invalid Packet");
          }
          this.IncludedAttributes = this.IncludedAttributes | 1024;
        }
        // Flags that exist only in version 6 raise EElSFTPError "Invalid Packet" when they arrive
        // with an earlier version.
        if ((flags & 32768) > 0) {
          if (Ver < 6) {
            throw new EElSFTPError("Invalid Packet");
          }
          this.IncludedAttributes = this.IncludedAttributes | 8192;
        }
        if ((flags & 2048) > 0) {
          if (Ver < 6) {
            throw new EElSFTPError("Invalid Packet");
          }
          // The constant 32768 is a 32-bit int with only bit 15 set, so the match in
          // IsAttributeIncluded tests that single bit.
          this.IncludedAttributes = this.IncludedAttributes | 32768;
        }
        if ((flags & 4096) > 0) {
          if (Ver < 6) {
            throw new EElSFTPError("Invalid Packet");
          }
          this.IncludedAttributes = this.IncludedAttributes | 65536;
        }
        if ((flags & 8192) > 0) {
          if (Ver < 6) {
            throw new EElSFTPError("Invalid Packet");
          }
          this.IncludedAttributes = this.IncludedAttributes | 131072;
        }
        if ((flags & 16384) > 0) {
          if (Ver < 6) {
            throw new EElSFTPError("Invalid Packet");
          }
          this.IncludedAttributes = this.IncludedAttributes | 262144;
        }
        if ((flags & 0x80000000u) > 0) {
          this.IncludedAttributes = this.IncludedAttributes | 4096;
        }
        // Wire flag 1024 maps to allocation size, internal bit 16384, without a version check.
        if ((flags & 1024) > 0) {
          this.IncludedAttributes = this.IncludedAttributes | 16384;
        }
        // The type byte comes right after the 4-byte flags word in this layout.
        this.FileTypeByte = Buffer[offset];
        offset++;
        if (this.IsAttributeIncluded(1)) {
          this.Size = SBSSHUtils.__Global.ReadUINT64(Buffer, offset, Size);
          offset += 8;
        }
        if (this.IsAttributeIncluded(16384)) {
          this.AllocationSize = SBSSHUtils.__Global.ReadUINT64(Buffer, offset, Size);
          offset += 8;
        }
        if (this.IsAttributeIncluded(2)) {
          // ReadBuffer reads a 4-byte length and the bytes after it. The offset moves past the
          // prefix plus the data, and a null result counts as zero bytes of data.
          this.Owner = SBSSHUtils.__Global.ReadBuffer(Buffer, offset, Size);
          offset += 4 + (this.Owner != null ? this.Owner.Length : 0);
        }
        if (this.IsAttributeIncluded(4)) {
          this.Group = SBSSHUtils.__Global.ReadBuffer(Buffer, offset, Size);
          offset += 4 + (this.Group != null ? this.Group.Length : 0);
        }
        if (this.IsAttributeIncluded(32)) {
          this.Permissions = SBSSHUtils.__Global.ReadLength(Buffer, offset, Size);
          offset += 4;
        }
        if (this.IsAttributeIncluded(64)) {
          // Each timestamp is 8 bytes of seconds, followed by a 4-byte sub-second part only when
          // bit 512 is included.
          this.ATimeInt64 = SBSSHUtils.__Global.ReadUINT64(Buffer, offset, Size);
          offset += 8;
          if (this.IsAttributeIncluded(512)) {
            this.ATimeMS = SBSSHUtils.__Global.ReadLength(Buffer, offset, Size);
            offset += 4;
          } else {
            // Without sub-second times the fraction is reset to 0, so a value left from an earlier
            // load does not carry over.
            this.ATimeMS = 0;
          }
        }
        if (this.IsAttributeIncluded(256)) {
          this.CTimeInt64 = SBSSHUtils.__Global.ReadUINT64(Buffer, offset, Size);
          offset += 8;
          if (this.IsAttributeIncluded(512)) {
            this.CTimeMS = SBSSHUtils.__Global.ReadLength(Buffer, offset, Size);
            offset += 4;
          } else {
            this.CTimeMS = 0;
          }
        }
        if (this.IsAttributeIncluded(128)) {
          this.MTimeInt64 = SBSSHUtils.__Global.ReadUINT64(Buffer, offset, Size);
          offset += 8;
          if (this.IsAttributeIncluded(512)) {
            this.MTimeMS = SBSSHUtils.__Global.ReadLength(Buffer, offset, Size);
            offset += 4;
          } else {
            this.MTimeMS = 0;
          }
        }
        if (this.IsAttributeIncluded(8192)) {
          this.CATimeInt64 = SBSSHUtils.__Global.ReadUINT64(Buffer, offset, Size);
          offset += 8;
          if (this.IsAttributeIncluded(512)) {
            this.CATimeMS = SBSSHUtils.__Global.ReadLength(Buffer, offset, Size);
            offset += 4;
          } else {
            this.CATimeMS = 0;
          }
        }
        // The offset is moved past the whole ACL string before it is parsed, so later fields are
        // read from the right position even when parsing fails.
        if (this.IsAttributeIncluded(2048)) {
          byte[] acl = SBSSHUtils.__Global.ReadBuffer(Buffer, offset, Size);
          offset += (acl != null ? acl.Length : 0) + 4;
          if (acl != null && acl.Length > 0) {
            // ReadACL errors are caught and only logged when a dumper is set at a level above
            // none. The load then continues with whatever ACEs were added.
            try {
              try {
                __Global.ReadACL(this, acl);
              } finally {
                SBUtils.__Global.ReleaseArray(ref acl);
              }
            } catch (Exception ex) {
              if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone) {
                SBDumper.__Global.Dumper.WriteException(SBDumper.TSBDumperDetailLevel.ddlDebug, "", "SFTPCommon", "SBSftpCommon", "TElSFTPFileAttributes", "LoadFromBuffer", ex);
              }
            }
          }
        }
        if (this.IsAttributeIncluded(1024)) {
          this.AttribBits = SBSSHUtils.__Global.ReadLength(Buffer, offset, Size);
          offset += 4;
          // The valid mask follows the attribute bits only for version 6 and up, which matches
          // SaveToBuffer.
          if (Ver > 5) {
            this.AttribBitsValid = SBSSHUtils.__Global.ReadLength(Buffer, offset, Size);
            offset += 4;
          }
        }
        // The text hint is one raw byte mapped by ByteToTextHint.
        if (this.IsAttributeIncluded(32768)) {
          this.TextHint = __Global.ByteToTextHint(Buffer[offset]);
          offset++;
        }
        if (this.IsAttributeIncluded(65536)) {
          // The string is decoded from the length-prefixed bytes. Its length prefix is then read
          // again to move the offset by 4 plus that length.
          this.MimeType = SBUtils.__Global.StringOfBytes(SBSSHUtils.__Global.ReadBuffer(Buffer, offset, Size));
          offset += (int)(4 + SBSSHUtils.__Global.ReadLength(Buffer, offset, Size));
        }
        if (this.IsAttributeIncluded(131072)) {
          this.LinkCount = SBSSHUtils.__Global.ReadLength(Buffer, offset, Size);
          offset += 4;
        }
        if (this.IsAttributeIncluded(262144)) {
          this.UntranslatedName = SBUtils.__Global.StringOfBytes(SBSSHUtils.__Global.ReadBuffer(Buffer, offset, Size));
          offset += (int)(4 + SBSSHUtils.__Global.ReadLength(Buffer, offset, Size));
        }
      } else {
        // Version 3 and below know only size, UID/GID, permissions, the time pair and extended
        // attributes. Wire flag 2 sets both 8 and 16, and wire flag 8 sets both 64 and 128.
        this.IncludedAttributes = 0;
        this.ClearExtendedAttributes();
        if ((flags & 1) > 0) {
          this.IncludedAttributes = this.IncludedAttributes | 1;
        }
        if ((flags & 2) > 0) {
          this.IncludedAttributes = this.IncludedAttributes | 8 | 16;
        }
        if ((flags & 4) > 0) {
          this.IncludedAttributes = this.IncludedAttributes | 32;
        }
        if ((flags & 8) > 0) {
          this.IncludedAttributes = this.IncludedAttributes | 64 | 128;
        }
        if ((flags & 0x80000000u) > 0) {
          this.IncludedAttributes = this.IncludedAttributes | 4096;
        }
        if (this.IsAttributeIncluded(1)) {
          this.Size = SBSSHUtils.__Global.ReadUINT64(Buffer, offset, Size);
          offset += 8;
        }
        if (this.IsAttributeIncluded(8)) {
          this.UID = (int)SBSSHUtils.__Global.ReadLength(Buffer, offset, Size);
          offset += 4;
        }
        if (this.IsAttributeIncluded(16)) {
          this.GID = (int)SBSSHUtils.__Global.ReadLength(Buffer, offset, Size);
          offset += 4;
        }
        if (this.IsAttributeIncluded(32)) {
          this.Permissions = SBSSHUtils.__Global.ReadLength(Buffer, offset, Size);
          offset += 4;
        }
        if (this.IsAttributeIncluded(64)) {
          // Times here are 32-bit whole seconds, and the sub-second parts are zeroed because this
          // layout carries none.
          this.ATimeMS = 0;
          this.ATimeCardinal = SBSSHUtils.__Global.ReadLength(Buffer, offset, Size);
          offset += 4;
        }
        if (this.IsAttributeIncluded(128)) {
          this.MTimeMS = 0;
          this.MTimeCardinal = SBSSHUtils.__Global.ReadLength(Buffer, offset, Size);
          offset += 4;
        }
      }
      if (this.IsAttributeIncluded(4096)) {
        // The count is read as a uint and cast to int.
        int count = (int)SBSSHUtils.__Global.ReadLength(Buffer, offset, Size);
        offset += 4;
        // Each pair needs at least 8 bytes, two 4-byte length prefixes, so a count larger than the
        // remaining bytes divided by 8 is rejected before anything is allocated. For example, with
        // 20 bytes left at most 2 pairs are allowed.
        if (count > 0 && count > (Size - offset) / 8) {
          throw new EElSFTPError("Invalid Packet");
        }
        for (int i = 0; i < count; i++) {
          int index = this.AddExtendedAttribute();
          this[index].ExtType = SBSSHUtils.__Global.ReadBuffer(Buffer, offset, Size);
          offset += 4 + (this[index].ExtType != null ? this[index].ExtType.Length : 0);
          this[index].ExtData = SBSSHUtils.__Global.ReadBuffer(Buffer, offset, Size);
          offset += 4 + (this[index].ExtData != null ? this[index].ExtData.Length : 0);
        }
      }
      // For example, a version 3 buffer with flags 1 and an 8-byte size returns 12.
      return offset;
    }
    
    /// <summary>Adds an ACE.</summary>
    /// <returns>Returns the index of the newly added ACE.</returns>
    public System.Int32 AddACE() {
      // ArrayList.Add returns the index of the new item, which is the value passed back to the
      // caller.
      return this.FACEs.Add(new TSBSftpACE());
    }
    
    /// <summary>Removes an ACE.</summary>
    /// <param name="Index">The 0-based ACE index.</param>
    public void RemoveACE(System.Int32 Index) {
      // An index out of range is ignored. The item is freed before it is removed from the list.
      if (Index >= 0 && Index < this.FACEs.Count) {
        (this.FACEs[Index] as TSBSftpACE).Free();
        this.FACEs.RemoveAt(Index);
      }
    }
    
    /// <summary>Removes all ACEs.</summary>
    public void ClearACEs() {
      // Every ACE is freed first, and then the list is emptied. The list object itself stays
      // usable.
      for (int i = 0; i < this.FACEs.Count; i++) {
        (this.FACEs[i] as TSBSftpACE).Free();
      }
      this.FACEs.Clear();
    }
    
    /// <summary>Adds an extended attribute.</summary>
    /// <returns>Returns the index of the newly added extended attribute.</returns>
    public System.Int32 AddExtendedAttribute() {
      // Same as AddACE, but for the extended-attribute list.
      return this.FExtendedAttributes.Add(new TSBSftpExtendedAttribute());
    }
    
    /// <summary>Removes an extended attribute.</summary>
    /// <param name="Index">The 0-based extended attribute index.</param>
    public void RemoveExtendedAttribute(System.Int32 Index) {
      if (Index >= 0 && Index < this.FExtendedAttributes.Count) {
        (this.FExtendedAttributes[Index] as TSBSftpExtendedAttribute).Free();
        this.FExtendedAttributes.RemoveAt(Index);
      }
    }
    
    /// <summary>Removes all extended attributes.</summary>
    public void ClearExtendedAttributes() {
      for (int i = 0; i < this.FExtendedAttributes.Count; i++) {
        (this.FExtendedAttributes[i] as TSBSftpExtendedAttribute).Free();
      }
      this.FExtendedAttributes.Clear();
    }
    
    /// <summary>Returns <c>True</c> if a specified attribute is included.</summary>
    /// <param name="Attribute">Attribute bit set value.</param>
    public bool IsAttributeIncluded(System.Int32 Attribute) {
      // True only when every bit in Attribute is included. For example, 6 needs both 2 and 4, and
      // 0 always returns true.
      return (Attribute & this.IncludedAttributes) == Attribute;
    }
  }
}
