/*
 * Holds the parsed form of several SFTP extension records and converts each between its fields and
 * the raw type name and data bytes kept by the base attribute class. Every class here runs the
 * same cycle. LoadFromBuffer checks that the inherited extension type matches its expected name,
 * then decodes the inherited data bytes into fields and reports success. SaveToBuffer sets the
 * type name and rebuilds the data bytes from the fields, and Assign copies fields from another
 * instance of the same class. The supported-features record handles two wire layouts chosen by its
 * Version field, while the others carry a version list, a charset name, a boolean flag or a vendor
 * record.
 */
using System;

namespace SBSftpCommon { // unit SBSFTPCommon
/// <summary>
/// Describes which attributes, open modes, access bits, block modes and extension names a peer
/// supports. Version records which of the two wire layouts was parsed or will be written, and 0
/// means none.
/// </summary>
public class TElSftpSupportedExtension : TSBSftpExtendedAttribute
{
    /// <summary>
    /// Attribute set produced by UInt32ToAttributes from the first wire word, and converted back
    /// with AttributesToUInt32 on save.
    /// </summary>
    internal int FSupportedAttributes = 0;
    internal UInt32 FSupportedAttribBits = 0;
    /// <summary>
    /// Open modes and access modes share a single wire word: LoadFromBuffer derives both sets from
    /// it, and SaveToBuffer ORs them back together.
    /// </summary>
    internal int FSupportedAccessModes = 0;
    internal int FSupportedOpenModes = 0;

    /// <summary>
    /// The access mask and maximum read size are copied between fields and wire words with no
    /// conversion.
    /// </summary>
    internal UInt32 FSupportedAccessMask = 0;
    internal UInt32 FMaxReadSize = 0;
    internal SBStringList.TElStringList FSupportedAttrExtensions = null;
    internal SBStringList.TElStringList FSupportedExtensions = null;

    /// <summary>
    /// Each 16-bit vector holds one bit per block-mode value; a mode value 0..15 selects bit 1
    /// &lt;&lt; mode, as the Is/Set block-mode methods compute.
    /// </summary>
    internal UInt16 FSupportedOpenBlockVector = 0;
    internal UInt16 FSupportedBlockVector = 0;

    /// <summary>
    /// A value of 1 or 2 selects the layout in SaveToBuffer; LoadFromBuffer sets it only after a
    /// successful parse.
    /// </summary>
    internal int FVersion = 0;
    /// <summary>
    /// Both lists are created before Clear runs, because Clear calls Clear on each list and would
    /// throw on a null field.
    /// </summary>
    public TElSftpSupportedExtension() {
        this.FSupportedAttrExtensions = new SBStringList.TElStringList();
        this.FSupportedExtensions = new SBStringList.TElStringList();
        this.Clear();
    }

    /// <summary>
    /// FreeAndNil takes an Object by reference, so each list goes through a temporary variable and
    /// the field is then written back with whatever value the call leaves there.
    /// </summary>
    public override void Destroy() {
        Object tempObject = (Object)FSupportedAttrExtensions;
        SBUtils.__Global.FreeAndNil(ref tempObject);
        FSupportedAttrExtensions = (SBStringList.TElStringList)tempObject;
        tempObject = (Object)FSupportedExtensions;
        SBUtils.__Global.FreeAndNil(ref tempObject);
        FSupportedExtensions = (SBStringList.TElStringList)tempObject;
        base.Destroy();
    }

    /// <summary>
    /// Copies every field from another supported-features record; any other source type raises
    /// EElSFTPError.
    /// </summary>
    public override void Assign(SBSftpCommon.TSBSftpExtendedAttribute Source) {
        base.Assign(Source);
        if (!(Source is TElSftpSupportedExtension)) {
            throw new EElSFTPError("Invalid parameter");
        }
        
        // Clearing first empties both lists, so the loops below append onto empty lists instead of
        // adding to existing entries.
        this.Clear();

        this.FSupportedAttributes = (Source as TElSftpSupportedExtension).FSupportedAttributes;
        this.FSupportedAttribBits = (Source as TElSftpSupportedExtension).FSupportedAttribBits;
        this.FSupportedAccessModes = (Source as TElSftpSupportedExtension).FSupportedAccessModes;
        this.FSupportedOpenModes = (Source as TElSftpSupportedExtension).FSupportedOpenModes;

        this.FSupportedAccessMask = (Source as TElSftpSupportedExtension).FSupportedAccessMask;
        this.FMaxReadSize = (Source as TElSftpSupportedExtension).FMaxReadSize;

        this.FSupportedOpenBlockVector = (Source as TElSftpSupportedExtension).FSupportedOpenBlockVector;
        this.FSupportedBlockVector = (Source as TElSftpSupportedExtension).FSupportedBlockVector;

        this.FVersion = (Source as TElSftpSupportedExtension).FVersion;

        Int32 I;
        // Names are copied one by one, so this record ends up with its own list rather than
        // sharing the source's list object.
        for (I = 0; I <= (Source as TElSftpSupportedExtension).FSupportedAttrExtensions.Count - 1; I++) {
            this.FSupportedAttrExtensions.Add((Source as TElSftpSupportedExtension).FSupportedAttrExtensions[I]);
        }

        for (I = 0; I <= (Source as TElSftpSupportedExtension).FSupportedExtensions.Count - 1; I++) {
            this.FSupportedExtensions.Add((Source as TElSftpSupportedExtension).FSupportedExtensions[I]);
        }
    } // Assign

    public void Clear() {
        this.FVersion = 0;
        this.FSupportedAttribBits = 0;
        this.FSupportedAccessMask = 0;
        this.FMaxReadSize = 0;
        this.FSupportedBlockVector = 0;
        this.FSupportedOpenBlockVector = 0;
        this.FSupportedAccessModes = 0;
        this.FSupportedAttributes = 0;
        this.FSupportedOpenModes = 0;
        this.FSupportedAttrExtensions.Clear();
        this.FSupportedExtensions.Clear();
    } // Clear

    /// <summary>
    /// Fills in a full default capability set: the attribute set with every bit on, the listed
    /// extension names, and all 16 bits in both block vectors, so every mode 0..15 reports as
    /// supported. Clear runs first and nothing here sets Version, so it stays 0 and must be set to
    /// 1 or 2 before SaveToBuffer writes anything.
    /// </summary>
    public void FillDefault() {
        this.Clear();
        this.FSupportedAttributes = unchecked((int)(0xFFFFFFFF));
        this.FSupportedAccessModes = 15;
        this.FSupportedOpenModes = 2047;
        this.FSupportedExtensions.Add(SBUtils.__Global.StringOfBytes(SBSftpCommon.__Global.SSH_EXT_NEWLINE));
        this.FSupportedExtensions.Add(SBUtils.__Global.StringOfBytes(SBSftpCommon.__Global.SSH_EXT_NEWLINE_VANDYKE));
        this.FSupportedExtensions.Add(SBUtils.__Global.StringOfBytes(SBSftpCommon.__Global.SSH_EXT_VERSION_SELECT));
        this.FSupportedExtensions.Add(SBUtils.__Global.StringOfBytes(SBSftpCommon.__Global.SSH_EXT_FILENAME_TRANSLATION_CONTROL));
        this.FSupportedExtensions.Add(SBUtils.__Global.StringOfBytes(SBSftpCommon.__Global.SSH_EXT_TEXTSEEK));
        this.FSupportedExtensions.Add(SBUtils.__Global.StringOfBytes(SBSftpCommon.__Global.SSH_EXT_VENDOR_ID));
        this.FSupportedExtensions.Add(SBUtils.__Global.StringOfBytes(SBSftpCommon.__Global.SSH_EXT_CHECK_FILE));
        this.FSupportedExtensions.Add(SBUtils.__Global.StringOfBytes(SBSftpCommon.__Global.SSH_EXT_SPACE_AVAILABLE));
        this.FSupportedExtensions.Add(SBUtils.__Global.StringOfBytes(SBSftpCommon.__Global.SSH_EXT_HOME_DIRECTORY));
        this.FSupportedExtensions.Add(SBUtils.__Global.StringOfBytes(SBSftpCommon.__Global.SSH_EXT_COPY_FILE));
        this.FSupportedExtensions.Add(SBUtils.__Global.StringOfBytes(SBSftpCommon.__Global.SSH_EXT_COPY_DATA));
        this.FSupportedExtensions.Add(SBUtils.__Global.StringOfBytes(SBSftpCommon.__Global.SSH_EXT_GET_TEMP_FOLDER));
        this.FSupportedExtensions.Add(SBUtils.__Global.StringOfBytes(SBSftpCommon.__Global.SSH_EXT_MAKE_TEMP_FOLDER));
        this.FSupportedExtensions.Add(SBUtils.__Global.StringOfBytes(SBSftpCommon.__Global.SSH_EXT_STATVFS));
        this.FSupportedAttribBits = 4095;
        this.FSupportedAccessMask = 2032127;
        this.FSupportedOpenBlockVector = 0xFFFF;
        this.FSupportedBlockVector = 0xFFFF;
    } // FillDefault

    /// <summary>
    /// Decodes FExtData according to FExtType, which must equal one of the two supported-feature
    /// names. Clear runs before any check, so a false result, whether from a wrong type, a short
    /// buffer or a caught parse failure, leaves the record empty.
    /// </summary>
    public override bool LoadFromBuffer() {
        Int32 Pos;
        UInt32 TempLength;
        Int32 BufSize;

        Boolean result = false;
        this.Clear();
        Pos = 0;
        // A null data buffer counts as length 0 and then fails the size checks below.
        BufSize = (FExtData != null ? FExtData.Length : 0);
        if (SBUtils.__Global.CompareContent(FExtType, SBSftpCommon.__Global.SSH_EXT_SUPPORTED)) {
            // Layout 1 starts with five 32-bit words (20 bytes); the 24-byte floor also requires
            // room for the 4-byte length of at least one extension name.
            if (BufSize < 24) {
                return result;
            }
            try {
                // Pos is passed by value, so ReadLength cannot move it; every read is followed by
                // an explicit advance.
                TempLength = SBSSHUtils.__Global.ReadLength(FExtData, Pos, BufSize);
                FSupportedAttributes = SBSftpCommon.__Global.UInt32ToAttributes(TempLength);
                Pos += 4;
                FSupportedAttribBits = SBSSHUtils.__Global.ReadLength(FExtData, Pos, BufSize);
                Pos += 4;
                // This one word feeds both the open-mode set and the access-mode set.
                TempLength = SBSSHUtils.__Global.ReadLength(FExtData, Pos, BufSize);
                FSupportedOpenModes = SBSftpCommon.__Global.UInt32ToFileOpenModes(TempLength);
                FSupportedAccessModes = SBSftpCommon.__Global.UInt32ToFileOpenAccess(TempLength);
                Pos += 4;
                FSupportedAccessMask = SBSSHUtils.__Global.ReadLength(FExtData, Pos, BufSize);
                Pos += 4;
                FMaxReadSize = SBSSHUtils.__Global.ReadLength(FExtData, Pos, BufSize);
                Pos += 4;
                // The rest of layout 1 is a run of length-prefixed names with no count. ReadString
                // takes the name at Pos, ReadLength rereads its 4-byte prefix, and Pos skips the
                // prefix plus the body; a 5-byte name at Pos 20 moves Pos to 29.
                while (Pos < BufSize) {
                    FSupportedExtensions.Add(SBSSHUtils.__Global.ReadString(FExtData, Pos, BufSize));
                    TempLength = SBSSHUtils.__Global.ReadLength(FExtData, Pos, BufSize);
                    Pos = ((int)(Pos + TempLength + 4));
                }

                // Version is set only after the whole buffer has parsed, so a caught failure
                // leaves it at 0 through Clear.
                FVersion = 1;
                result = true;
            }
            catch (System.Exception E) {
                if (SBBaseClasses.__Global.DefaultExceptionHandler(E, "")) {
                    throw ;
                }
                this.Clear();
            }
        } else if (SBUtils.__Global.CompareContent(FExtType, SBSftpCommon.__Global.SSH_EXT_SUPPORTED2)) {
            // Layout 2 has 20 bytes of words, two 16-bit block vectors and two 32-bit counts, 32
            // bytes in all, which is its size when both name lists are empty.
            if (BufSize < 32) {
                return result;
            }
            try {
                TempLength = SBSSHUtils.__Global.ReadLength(FExtData, Pos, BufSize);
                FSupportedAttributes = SBSftpCommon.__Global.UInt32ToAttributes(TempLength);
                Pos += 4;
                FSupportedAttribBits = SBSSHUtils.__Global.ReadLength(FExtData, Pos, BufSize);
                Pos += 4;
                TempLength = SBSSHUtils.__Global.ReadLength(FExtData, Pos, BufSize);
                FSupportedOpenModes = SBSftpCommon.__Global.UInt32ToFileOpenModes(TempLength);
                FSupportedAccessModes = SBSftpCommon.__Global.UInt32ToFileOpenAccess(TempLength);
                Pos += 4;
                FSupportedAccessMask = SBSSHUtils.__Global.ReadLength(FExtData, Pos, BufSize);
                Pos += 4;
                FMaxReadSize = SBSSHUtils.__Global.ReadLength(FExtData, Pos, BufSize);
                Pos += 4;
                FSupportedOpenBlockVector = SBSSHUtils.__Global.ReadUINT16(FExtData, Pos, BufSize);
                Pos += 2;
                FSupportedBlockVector = SBSSHUtils.__Global.ReadUINT16(FExtData, Pos, BufSize);
                Pos += 2;
                // Layout 2 prefixes each name list with a count, so these loops stop by count
                // rather than at the end of the buffer, and names past the last count are not
                // read.
                TempLength = SBSSHUtils.__Global.ReadLength(FExtData, Pos, BufSize);
                Pos += 4;
                UInt32 AttrExtCount = TempLength;
                // Each iteration reads one name and advances Pos by 4 plus its length, as in
                // layout 1.
                for (UInt32 I = 1; I <= AttrExtCount; I++) {
                    FSupportedAttrExtensions.Add(SBSSHUtils.__Global.ReadString(FExtData, Pos, BufSize));
                    TempLength = SBSSHUtils.__Global.ReadLength(FExtData, Pos, BufSize);
                    Pos = ((int)(Pos + TempLength + 4));
                }

                TempLength = SBSSHUtils.__Global.ReadLength(FExtData, Pos, BufSize);
                Pos += 4;
                UInt32 ExtCount = TempLength;
                for (UInt32 I = 1; I <= ExtCount; I++) {
                    FSupportedExtensions.Add(SBSSHUtils.__Global.ReadString(FExtData, Pos, BufSize));
                    TempLength = SBSSHUtils.__Global.ReadLength(FExtData, Pos, BufSize);
                    Pos = ((int)(Pos + TempLength + 4));
                }

                FVersion = 2;
                result = true;
            }
            catch (System.Exception E) {
                if (SBBaseClasses.__Global.DefaultExceptionHandler(E, "")) {
                    throw ;
                }
                this.Clear();
            }
        }

        return result;
    } // LoadFromBuffer

    /// <summary>
    /// Rebuilds FExtType and FExtData from the fields in the layout chosen by FVersion; any other
    /// version empties both. Arrays is a scratch table whose slots are reused and released after
    /// each concatenation.
    /// </summary>
    public override void SaveToBuffer() {
        Int32 I;
        Byte[][] Arrays = new Byte[8][];
        if (FVersion == 1) {
            // Open and access modes are merged into one word, mirroring the split in
            // LoadFromBuffer.
            UInt32 TempAccess = SBSftpCommon.__Global.FileOpenModesToUInt32(FSupportedOpenModes) | SBSftpCommon.__Global.FileOpenAccessToUInt32(FSupportedAccessModes);
            FExtType = SBSftpCommon.__Global.SSH_EXT_SUPPORTED;
            Arrays[0] = SBUtils.__Global.GetBytes32(SBSftpCommon.__Global.AttributesToUInt32(FSupportedAttributes));
            Arrays[1] = SBUtils.__Global.GetBytes32(FSupportedAttribBits);
            Arrays[2] = SBUtils.__Global.GetBytes32(TempAccess);
            Arrays[3] = SBUtils.__Global.GetBytes32(FSupportedAccessMask);
            Arrays[4] = SBUtils.__Global.GetBytes32(FMaxReadSize);
            FExtData = SBUtils.__Global.SBConcatMultipleArrays(new Byte[][] { Arrays[0], Arrays[1], Arrays[2], Arrays[3], Arrays[4] });
            for (I = 0; I <= 4; I++) {
                SBUtils.__Global.ReleaseArray(ref Arrays[I]);
            }

            // Each name is appended as a length-prefixed string after the fixed words with no
            // leading count, matching the count-free loop in layout 1 parsing.
            for (I = 0; I <= FSupportedExtensions.Count - 1; I++) {
                // Slot 0 keeps the old buffer so it can be released once the longer concatenated
                // copy replaces it.
                Arrays[0] = FExtData;
                Arrays[1] = SBUtils.__Global.BytesOfString(FSupportedExtensions[I]);
                Arrays[2] = SBSSHUtils.__Global.WriteString(Arrays[1], false);
                FExtData = SBUtils.__Global.SBConcatArrays(Arrays[0], Arrays[2]);
                SBUtils.__Global.ReleaseArray(ref Arrays[0]);
                SBUtils.__Global.ReleaseArray(ref Arrays[1]);
                SBUtils.__Global.ReleaseArray(ref Arrays[2]);
            }

        } else if (FVersion == 2) {
            UInt32 TempAccess = SBSftpCommon.__Global.FileOpenModesToUInt32(FSupportedOpenModes) | SBSftpCommon.__Global.FileOpenAccessToUInt32(FSupportedAccessModes);
            FExtType = SBSftpCommon.__Global.SSH_EXT_SUPPORTED2;
            Arrays[0] = SBUtils.__Global.GetBytes32(SBSftpCommon.__Global.AttributesToUInt32(FSupportedAttributes));
            Arrays[1] = SBUtils.__Global.GetBytes32(FSupportedAttribBits);
            Arrays[2] = SBUtils.__Global.GetBytes32(TempAccess);
            Arrays[3] = SBUtils.__Global.GetBytes32(FSupportedAccessMask);
            Arrays[4] = SBUtils.__Global.GetBytes32(FMaxReadSize);
            Arrays[5] = SBUtils.__Global.GetBytes16(FSupportedOpenBlockVector);
            Arrays[6] = SBUtils.__Global.GetBytes16(FSupportedBlockVector);
            // Only the attribute-extension count goes into the fixed header; the extension-name
            // count is appended after the attribute names, which is the order LoadFromBuffer
            // reads.
            Arrays[7] = SBUtils.__Global.GetBytes32((uint)(FSupportedAttrExtensions.Count));
            FExtData = SBUtils.__Global.SBConcatMultipleArrays(new Byte[][] { Arrays[0], Arrays[1], Arrays[2], Arrays[3], Arrays[4], Arrays[5], Arrays[6], Arrays[7] });
            for (I = 0; I <= 7; I++) {
                SBUtils.__Global.ReleaseArray(ref Arrays[I]);
            }

            for (I = 0; I <= FSupportedAttrExtensions.Count - 1; I++) {
                Arrays[0] = FExtData;
                Arrays[1] = SBUtils.__Global.BytesOfString(FSupportedAttrExtensions[I]);
                Arrays[2] = SBSSHUtils.__Global.WriteString(Arrays[1], false);
                FExtData = SBUtils.__Global.SBConcatArrays(Arrays[0], Arrays[2]);
                SBUtils.__Global.ReleaseArray(ref Arrays[0]);
                SBUtils.__Global.ReleaseArray(ref Arrays[1]);
                SBUtils.__Global.ReleaseArray(ref Arrays[2]);
            }

            Arrays[0] = FExtData;
            Arrays[1] = SBUtils.__Global.GetBytes32((uint)(FSupportedExtensions.Count));
            FExtData = SBUtils.__Global.SBConcatArrays(Arrays[0], Arrays[1]);
            SBUtils.__Global.ReleaseArray(ref Arrays[0]);
            SBUtils.__Global.ReleaseArray(ref Arrays[1]);
            for (I = 0; I <= FSupportedExtensions.Count - 1; I++) {
                Arrays[0] = FExtData;
                Arrays[1] = SBUtils.__Global.BytesOfString(FSupportedExtensions[I]);
                Arrays[2] = SBSSHUtils.__Global.WriteString(Arrays[1], false);
                FExtData = SBUtils.__Global.SBConcatArrays(Arrays[0], Arrays[2]);
                SBUtils.__Global.ReleaseArray(ref Arrays[0]);
                SBUtils.__Global.ReleaseArray(ref Arrays[1]);
                SBUtils.__Global.ReleaseArray(ref Arrays[2]);
            }

        } else {
            // With Version 0, as after Clear or FillDefault, the record produces an empty type and
            // empty data.
            SBUtils.__Global.SetLength(ref FExtType, 0);
            SBUtils.__Global.SetLength(ref FExtData, 0);
        }
    } // SaveToBuffer

    /// <summary>
    /// Tests one bit of the open block vector. The low four bits of Mode become the bit index and
    /// higher bits are dropped: Mode 5 gives index 5 and tests mask 32, while Mode 17 gives index 1
    /// and tests mask 2.
    /// </summary>
    public Boolean IsSupportedOpenBlockMode(int Mode) {
        Boolean result;
        UInt16 BitToCheck = 0;
        if ((Mode & 1) != 0) {
            BitToCheck = (UInt16)(BitToCheck | 1);
        }

        if ((Mode & 2) != 0) {
            BitToCheck = (UInt16)(BitToCheck | 2);
        }

        if ((Mode & 4) != 0) {
            BitToCheck = (UInt16)(BitToCheck | 4);
        }

        if ((Mode & 8) != 0) {
            BitToCheck = (UInt16)(BitToCheck | 8);
        }

        // In C# the shift binds tighter than &, so this tests FSupportedOpenBlockVector & (1 <<
        // BitToCheck).
        if ((FSupportedOpenBlockVector & 1 << BitToCheck) != 0) {
            result = true;
        } else {
            result = false;
        }

        return result;
    } // IsSupportedOpenBlockMode

    /// <summary>
    /// Uses the same index derivation as IsSupportedOpenBlockMode, then sets or clears only that
    /// bit; Mode 0 addresses bit 0, mask 1.
    /// </summary>
    public void SetSupportedOpenBlockMode(int Mode, Boolean Supported) {
        UInt16 BitToSet = 0;
        if ((Mode & 1) != 0) {
            BitToSet = (UInt16)(BitToSet | 1);
        }

        if ((Mode & 2) != 0) {
            BitToSet = (UInt16)(BitToSet | 2);
        }

        if ((Mode & 4) != 0) {
            BitToSet = (UInt16)(BitToSet | 4);
        }

        if ((Mode & 8) != 0) {
            BitToSet = (UInt16)(BitToSet | 8);
        }

        if (Supported) {
            FSupportedOpenBlockVector = (UInt16)(FSupportedOpenBlockVector | (1 << (int)BitToSet));
        } else {
            // The complement mask keeps every other bit, and the cast back to UInt16 drops the
            // upper bits that the int complement produced.
            FSupportedOpenBlockVector = (UInt16)(FSupportedOpenBlockVector & ~(1 << (int)BitToSet));
        }
    } // SetSupportedOpenBlockMode

    /// <summary>
    /// Same bit test as IsSupportedOpenBlockMode, applied to the block vector that layout 2 carries
    /// after the open block vector.
    /// </summary>
    public Boolean IsSupportedBlockMode(int Mode) {
        Boolean result;
        UInt16 BitToCheck = 0;
        if ((Mode & 1) != 0) {
            BitToCheck = (UInt16)(BitToCheck | 1);
        }

        if ((Mode & 2) != 0) {
            BitToCheck = (UInt16)(BitToCheck | 2);
        }

        if ((Mode & 4) != 0) {
            BitToCheck = (UInt16)(BitToCheck | 4);
        }

        if ((Mode & 8) != 0) {
            BitToCheck = (UInt16)(BitToCheck | 8);
        }

        if ((FSupportedBlockVector & 1 << BitToCheck) != 0) {
            result = true;
        } else {
            result = false;
        }

        return result;
    } // IsSupportedBlockMode

    /// <summary>
    /// Sets or clears one bit of FSupportedBlockVector, indexed by the low four bits of Mode.
    /// </summary>
    public void SetSupportedBlockMode(int Mode, Boolean Supported) {
        UInt16 BitToSet = 0;
        if ((Mode & 1) != 0) {
            BitToSet = (UInt16)(BitToSet | 1);
        }

        if ((Mode & 2) != 0) {
            BitToSet = (UInt16)(BitToSet | 2);
        }

        if ((Mode & 4) != 0) {
            BitToSet = (UInt16)(BitToSet | 4);
        }

        if ((Mode & 8) != 0) {
            BitToSet = (UInt16)(BitToSet | 8);
        }

        if (Supported) {
            FSupportedBlockVector = (UInt16)(FSupportedBlockVector | (1 << (int)BitToSet));
        } else {
            FSupportedBlockVector = (UInt16)(FSupportedBlockVector & ~(1 << (int)BitToSet));
        }
    } // SetSupportedBlockMode

    /// <summary>
    /// Exact name lookup through IndexOf on the extension list, so matching follows TElStringList's
    /// comparison.
    /// </summary>
    public Boolean IsSupportedExtension(string ExtName) {
        Boolean result = FSupportedExtensions.IndexOf(ExtName) != -1;
        return result;
    } // IsSupportedExtension

    /// <summary>
    /// Adds a name only when it is missing and removes only the first match. Repeated calls with
    /// the same arguments therefore change nothing after the first, but a duplicate left by parsing
    /// survives one removal.
    /// </summary>
    public void SetSupportedExtension(string ExtName, Boolean Support) {
        int I = FSupportedExtensions.IndexOf(ExtName);
        if (!Support && I > -1) {
            FSupportedExtensions.RemoveAt(I);
        }

        if (Support && I == -1) {
            FSupportedExtensions.Add(ExtName);
        }
    } // SetSupportedExtension

    public Boolean IsSupportedAttrExtension(string ExtName) {
        Boolean result = FSupportedAttrExtensions.IndexOf(ExtName) != -1;
        return result;
    } // IsSupportedAttrExtension

    /// <summary>
    /// Same add-if-missing, remove-first-match rule as SetSupportedExtension, applied to the
    /// attribute-extension names that only layout 2 writes.
    /// </summary>
    public void SetSupportedAttrExtension(string ExtName, Boolean Support) {
        int I = FSupportedAttrExtensions.IndexOf(ExtName);
        if (!Support && I > -1) {
            FSupportedAttrExtensions.RemoveAt(I);
        }

        if (Support && I == -1) {
            FSupportedAttrExtensions.Add(ExtName);
        }
    } // SetSupportedAttrExtension

    public int SupportedAttributes { 
        get { return FSupportedAttributes; }
        set { FSupportedAttributes = value; }
    }

    public UInt32 SupportedAttribBits { 
        get { return FSupportedAttribBits; }
        set { FSupportedAttribBits = value; }
    }

    public int SupportedOpenModes { 
        get { return FSupportedOpenModes; }
        set { FSupportedOpenModes = value; }
    }

    public int SupportedAccessModes { 
        get { return FSupportedAccessModes; }
        set { FSupportedAccessModes = value; }
    }

    public UInt32 SupportedAccessMask { 
        get { return FSupportedAccessMask; }
        set { FSupportedAccessMask = value; }
    }

    public UInt32 MaxReadSize { 
        get { return FMaxReadSize; }
        set { FMaxReadSize = value; }
    }

    /// <summary>
    /// Only a getter: callers edit the live list in place, and its contents are what SaveToBuffer
    /// writes.
    /// </summary>
    public SBStringList.TElStringList SupportedAttrExtensions { 
        get { return FSupportedAttrExtensions; }
    }

    public SBStringList.TElStringList SupportedExtensions { 
        get { return FSupportedExtensions; }
    }

    /// <summary>
    /// Setting 1 or 2 picks the layout that SaveToBuffer writes; any other value makes it write
    /// empty type and data.
    /// </summary>
    public int Version { 
        get { return FVersion; }
        set { FVersion = value; }
    }

} // TElSftpSupportedExtension

/// <summary>
/// Maps a comma-separated list of version numbers to a bit set in which version n is bit 1 &lt;&lt;
/// n, so bit 0 is never used.
/// </summary>
public class TElSftpVersionsExtension : TSBSftpExtendedAttribute
{
    /// <summary>
    /// Bit mask of versions 1..6; the highest bit used is 64, which fits in Int16.
    /// </summary>
    internal Int16 FVersions = 0;
    internal string FVersionsStr;

    public override void Assign(SBSftpCommon.TSBSftpExtendedAttribute Source) {
        base.Assign(Source);
        if (!(Source is TElSftpVersionsExtension)) {
            throw new EElSFTPError("Invalid parameter");
        }
        
        FVersions = (Source as TElSftpVersionsExtension).FVersions;
        FVersionsStr = (Source as TElSftpVersionsExtension).FVersionsStr;
    } // Assign

    /// <summary>
    /// Returns true for any data under the right type, even data with no recognised token. Tokens
    /// other than exactly "1" to "6", such as "7" or " 3", are ignored; data "3,4,6" gives 8 | 16 |
    /// 64 = 88.
    /// </summary>
    public override bool LoadFromBuffer() {
        Int32 I;
        bool result = false;
        if (SBUtils.__Global.CompareContent(FExtType, SBSftpCommon.__Global.SSH_EXT_VERSIONS)) {
            // The raw text is kept so that VersionsStr reports exactly what was received.
            FVersionsStr = SBUtils.__Global.StringOfBytes(FExtData);
            FVersions = 0;
            string[] Versions = SBStrUtils.__Global.StringSplit(FVersionsStr, ',');
            if (Versions != null) {
                for (I = 0; I < Versions.Length; I++) {
                    if (Versions[I] == "1") {
                        FVersions |= 2;
                    } else if (Versions[I] == "2") {
                        FVersions |= 4;
                    } else if (Versions[I] == "3") {
                        FVersions |= 8;
                    } else if (Versions[I] == "4") {
                        FVersions |= 16;
                    } else if (Versions[I] == "5") {
                        FVersions |= 32;
                    } else if (Versions[I] == "6") {
                        FVersions |= 64;
                    }
                }
            }

            result = true;
        }

        return result;
    } // LoadFromBuffer

    /// <summary>
    /// Writes the versions in ascending order with a comma after each, then trims the last comma:
    /// mask 88 gives "3,4,6," and then "3,4,6". A mask with none of these bits set yields empty
    /// text.
    /// </summary>
    public override void SaveToBuffer() {
        FExtType = SBSftpCommon.__Global.SSH_EXT_VERSIONS;
        FVersionsStr = "";
        if ((2 & FVersions) != 0) {
            FVersionsStr += "1,";
        }

        if ((4 & FVersions) != 0) {
            FVersionsStr += "2,";
        }

        if ((8 & FVersions) != 0) {
            FVersionsStr += "3,";
        }

        if ((16 & FVersions) != 0) {
            FVersionsStr += "4,";
        }

        if ((32 & FVersions) != 0) {
            FVersionsStr += "5,";
        }

        if ((64 & FVersions) != 0) {
            FVersionsStr += "6,";
        }

        // The length check keeps the trim from running on an empty string.
        if (FVersionsStr.Length > 0) {
            FVersionsStr = SBStrUtils.__Global.StringSubstring(FVersionsStr, 0, (FVersionsStr.Length - 1));
        }
        
        // The text becomes the data bytes directly, with no length prefix.
        FExtData = SBUtils.__Global.BytesOfString(FVersionsStr);
    } // SaveToBuffer

    public Int16 Versions { 
        get { return FVersions; }
        set { FVersions = value; }
    }

    public string VersionsStr { 
        get { return FVersionsStr; }
    }

} // TElSftpVersionsExtension

/// <summary>
/// Carries one charset name as the raw bytes of the extension data, with no length prefix.
/// </summary>
public class TElSftpFilenameCharsetExtension : TSBSftpExtendedAttribute
{
    internal string FCharset;

    public override void Assign(SBSftpCommon.TSBSftpExtendedAttribute Source) {
        base.Assign(Source);
        if (!(Source is TElSftpFilenameCharsetExtension)) {
            throw new EElSFTPError("Invalid parameter");
        }
        
        FCharset = (Source as TElSftpFilenameCharsetExtension).FCharset;
    } // Assign

    public override bool LoadFromBuffer() {
        Boolean result = false;
        if (SBUtils.__Global.CompareContent(FExtType, SBSftpCommon.__Global.SSH_EXT_FILENAME_CHARSET)) {
            FCharset = SBUtils.__Global.StringOfBytes(FExtData);
            result = true;
        }

        return result;
    } // LoadFromBuffer

    public override void SaveToBuffer() {
        FExtType = SBSftpCommon.__Global.SSH_EXT_FILENAME_CHARSET;
        FExtData = SBUtils.__Global.BytesOfString(FCharset);
    } // SaveToBuffer

    public string Charset { 
        get { return FCharset; }
        set { FCharset = value; }
    }

} // TElSftpFilenameCharsetExtension

/// <summary>
/// Holds a single boolean flag carried as the extension data.
/// </summary>
public class TElSftpFilenameTranslationExtension : TSBSftpExtendedAttribute
{
    internal bool FDoTranslate = false;

    public override void Assign(SBSftpCommon.TSBSftpExtendedAttribute Source) {
        base.Assign(Source);
        if (!(Source is TElSftpFilenameTranslationExtension)) {
            throw new EElSFTPError("Invalid parameter");
        }
        
        FDoTranslate = (Source as TElSftpFilenameTranslationExtension).FDoTranslate;
    } // Assign

    /// <summary>
    /// Returns false and keeps the current flag when the type differs or the data is empty;
    /// otherwise ReadBoolean decodes the value at offset 0.
    /// </summary>
    public override bool LoadFromBuffer() {
        Boolean HasData;
        Boolean result = false;
        if (SBUtils.__Global.CompareContent(FExtType, SBSftpCommon.__Global.SSH_EXT_FILENAME_TRANSLATION_CONTROL)) {
            HasData = (FExtData != null ? FExtData.Length : 0) > 0;
        } else {
            HasData = false;
        }

        if (HasData) {
            FDoTranslate = SBSSHUtils.__Global.ReadBoolean(FExtData, 0, (FExtData != null ? FExtData.Length : 0));
            result = true;
        }

        return result;
    } // LoadFromBuffer

    public override void SaveToBuffer() {
        FExtType = SBSftpCommon.__Global.SSH_EXT_FILENAME_TRANSLATION_CONTROL;
        FExtData = SBSSHUtils.__Global.WriteBoolean(FDoTranslate);
    } // SaveToBuffer

    public bool DoTranslate { 
        get { return FDoTranslate; }
        set { FDoTranslate = value; }
    }

} // TElSftpFilenameTranslationExtension

/// <summary>
/// Holds the vendor record: three length-prefixed strings followed by a 64-bit build number.
/// </summary>
public class TElSftpVendorIDExtension : TSBSftpExtendedAttribute
{
    internal string FVendorName;
    internal string FProductName;
    internal string FProductVersion;
    internal Int64 FBuildNumber = 0;

    public override void Destroy() {
        base.Destroy();
        SBUtils.__Global.ReleaseString(ref FVendorName);
        SBUtils.__Global.ReleaseString(ref FProductName);
        SBUtils.__Global.ReleaseString(ref FProductVersion);
    }

    public override void Assign(SBSftpCommon.TSBSftpExtendedAttribute Source) {
        base.Assign(Source);
        if (!(Source is TElSftpVendorIDExtension)) {
            throw new EElSFTPError("Invalid parameter");
        }
        
        this.FVendorName = (Source as TElSftpVendorIDExtension).FVendorName;
        this.FProductName = (Source as TElSftpVendorIDExtension).FProductName;
        this.FProductVersion = (Source as TElSftpVendorIDExtension).FProductVersion;
        this.FBuildNumber = (Source as TElSftpVendorIDExtension).FBuildNumber;
    } // Assign

    /// <summary>
    /// Reads the three strings in order and then the build number, decoding each string with the
    /// inherited encoding settings. Unlike the supported-features reader, this one resets no
    /// fields, so a failed parse keeps any strings decoded before the failure.
    /// </summary>
    public override bool LoadFromBuffer() {
        Int32 StrLen;

        Boolean result = false;
        if (!SBUtils.__Global.CompareContent(FExtType, SBSftpCommon.__Global.SSH_EXT_VENDOR_ID)) {
            return result;
        }

        int Pos = 0;
        int BufLen = (FExtData != null ? FExtData.Length : 0);
        // 20 bytes is the size with all three strings empty: three 4-byte length prefixes plus the
        // 8-byte build number.
        if (BufLen < 20) {
            return result;
        }

        try {
            FVendorName = SBSSHCommon.__Global.SSHDecodeString(SBSSHUtils.__Global.ReadBuffer(FExtData, Pos, BufLen), FUseUTF8, FCustomEncoding, FRemoteEncodingToLocal);
            // ReadBuffer does not advance Pos, so the prefix is reread and Pos skips 4 bytes plus
            // the string body; a 6-byte vendor name at Pos 0 moves Pos to 10.
            StrLen = ((int)(SBSSHUtils.__Global.ReadLength(FExtData, Pos, BufLen) + 4));
            Pos += StrLen;
            FProductName = SBSSHCommon.__Global.SSHDecodeString(SBSSHUtils.__Global.ReadBuffer(FExtData, Pos, BufLen), FUseUTF8, FCustomEncoding, FRemoteEncodingToLocal);
            StrLen = ((int)(SBSSHUtils.__Global.ReadLength(FExtData, Pos, BufLen) + 4));
            Pos += StrLen;
            FProductVersion = SBSSHCommon.__Global.SSHDecodeString(SBSSHUtils.__Global.ReadBuffer(FExtData, Pos, BufLen), FUseUTF8, FCustomEncoding, FRemoteEncodingToLocal);
            StrLen = ((int)(SBSSHUtils.__Global.ReadLength(FExtData, Pos, BufLen) + 4));
            Pos += StrLen;
            FBuildNumber = SBSSHUtils.__Global.ReadUINT64(FExtData, Pos, BufLen);
            result = true;
        }
        catch (System.Exception E) {
            if (SBBaseClasses.__Global.DefaultExceptionHandler(E, "")) {
                throw ;
            }
        }

        return result;
    } // LoadFromBuffer

    /// <summary>
    /// Encodes each string with the inherited encoding settings, wraps it as a length-prefixed
    /// string, and concatenates the three wrapped forms with the 8-byte build number. The unwrapped
    /// encodings in slots 0, 2 and 4 are only intermediates, and the loop releases them with the
    /// rest.
    /// </summary>
    public override void SaveToBuffer() {
        Byte[][] Arrays = new Byte[7][];
        FExtType = SBSftpCommon.__Global.SSH_EXT_VENDOR_ID;
        Arrays[0] = SBSSHCommon.__Global.SSHEncodeString(FVendorName, FUseUTF8, FCustomEncoding, FRemoteEncodingFromLocal);
        Arrays[1] = SBSSHUtils.__Global.WriteString(Arrays[0], false);
        Arrays[2] = SBSSHCommon.__Global.SSHEncodeString(FProductName, FUseUTF8, FCustomEncoding, FRemoteEncodingFromLocal);
        Arrays[3] = SBSSHUtils.__Global.WriteString(Arrays[2], false);
        Arrays[4] = SBSSHCommon.__Global.SSHEncodeString(FProductVersion, FUseUTF8, FCustomEncoding, FRemoteEncodingFromLocal);
        Arrays[5] = SBSSHUtils.__Global.WriteString(Arrays[4], false);
        Arrays[6] = SBUtils.__Global.GetBytes64(FBuildNumber);
        FExtData = SBUtils.__Global.SBConcatMultipleArrays(new Byte[][] { Arrays[1], Arrays[3], Arrays[5], Arrays[6] });
        for (Int32 I = 0; I <= 6; I++) {
            SBUtils.__Global.ReleaseArray(ref Arrays[I]);
        }
    } // SaveToBuffer

    public string VendorName { 
        get { return FVendorName; }
        set { FVendorName = value; }
    }

    public string ProductName { 
        get { return FProductName; }
        set { FProductName = value; }
    }

    public string ProductVersion { 
        get { return FProductVersion; }
        set { FProductVersion = value; }
    }

    public Int64 BuildNumber { 
        get { return FBuildNumber; }
        set { FBuildNumber = value; }
    }

    /// <summary>
    /// Returns the shared MetaClass instance, which can report and create this type without naming
    /// it.
    /// </summary>
    public virtual MetaClass GetMetaClass() { return MetaClass.Instance; }

    /// <summary>
    /// Parses the text before the first dot as an integer and removes it and the dot from S: for
    /// "5.2.1" it returns 5 and leaves "2.1". With no dot it consumes the whole string; null or
    /// empty input returns 0, and a non-numeric part becomes the default 0.
    /// </summary>
    private static int ExtractVersionComponent(ref string S) {
        int I;
        string Part;
        if ((S != null ? S.Length : 0) > 0) {
            I = SBStrUtils.__Global.StringIndexOf(S, '.');
            if (I >= 0) {
                Part = SBStrUtils.__Global.StringSubstring(S, 0, I - 0);
                S = SBStrUtils.__Global.StringSubstring(S, I + 1, (S != null ? S.Length : 0));
            } else {
                Part = S;
                S = "";
            }
            return SBStrUtils.__Global.StrToIntDef(Part, 0);
        } else {
            return 0;
        }
    }

    public class MetaClass {

        public static readonly MetaClass Instance = new MetaClass();

        protected MetaClass() : base() {}
        public virtual Type ActualType() { return typeof(TElSftpVendorIDExtension); }
        public virtual object @new() { return new TElSftpVendorIDExtension(); }
    }

} // TElSftpVendorIDExtension

} // SBSftpCommon
