/*
 * Models the bodies of several ZIP extra-field extensions (an NTFS tag container, a
 * strong-encryption header and two UID/GID records) plus the tags held inside the NTFS extension.
 * Each class can report its body size, copy another instance of the same type through Assign,
 * parse a byte range with LoadFromBuffer and write itself with SaveToBuffer. Saving follows a
 * two-call protocol: if the passed Size is smaller than BodySize, SaveToBuffer writes nothing,
 * puts the needed size in Size and returns false; otherwise it writes at Index and sets Size to
 * the bytes written. The NTFS extension owns its tag objects, creates them through
 * TElZipNTFSTag.CreateByType and frees them when it clears or removes them. Multi-byte values are
 * read and written only through the SBZipUtils buffer helpers.
 */
using System;
using System.Runtime.CompilerServices;
using SBBaseClasses;
using SBUtils;
using SBZipConstants;
using SBZipUtils;
using SBLists;
using TypInfo;
using SBConstants;

namespace SBZipEntities
{
    /// <summary>
    /// Extension type 10 whose body is a 4-byte leading field followed by tag records, each made of
    /// a 2-byte tag type, a 2-byte body size and the tag body. Loading skips the leading field, and
    /// saving moves past it without writing it.
    /// </summary>
    public class TElZipEntityNTFSExtension : TElZipEntityExtension
    {
        /// <summary>
        /// Tag objects owned by this extension; ClearTags and RemoveTag free them, so a tag must
        /// not be shared with another list.
        /// </summary>
        protected SBLists.ArrayList FTags;

        /// <summary>
        /// Adds each tag's BodySize plus its 4-byte type/size header, then 4 for the leading field.
        /// For example, one TElZipNTFSTag1 (24 bytes) gives 24 + 4 + 4 = 32, and an empty list
        /// gives 4.
        /// </summary>
        protected override int GetBodySize()
        {
            int result = 0;
            TElZipEntityNTFSExtension Self = this;
            int i = 0;
            // Loop pattern used throughout: stop starts at count - 1 and is bumped to count, so
            // the body runs once per tag and is skipped entirely when the list is empty.
            int stop = Self.TagCount - 1;
            if (i <= stop)
            {
                stop++;
                do
                {
                    result = result + Self[i].BodySize + 4;
                    i++;
                }
                while (i != stop);
            }
            result = result + 4;
            return result;
        }
        protected int GetTagCount()
        {
            int result = FTags.Count;
            return result;
        }
        /// <summary>
        /// Out-of-range indexes yield null rather than an exception, so the Tags indexer returns
        /// null past the end.
        /// </summary>
        protected TElZipNTFSTag GetTags(int Index)
        {
            TElZipNTFSTag result;
            if ((Index >= 0) && (Index < FTags.Count))
                result = FTags[Index] as TElZipNTFSTag;
            else
                result = null;
            return result;
        }
        /// <summary>
        /// Returns the first tag of type 1, or null when none exists; it never creates one.
        /// </summary>
        protected TElZipNTFSTag1 GetTag1()
        {
            TElZipNTFSTag1 result;
            TElZipEntityNTFSExtension Self = this;
            result = Self.TagByType((uint)1, 0) as TElZipNTFSTag1;
            return result;
        }
        public TElZipEntityNTFSExtension() : base()
        {
            FExtensionType = (uint)10;
            FTags = new SBLists.ArrayList();
        }

        /// <summary>
        /// ClearTags frees each tag first, then the list itself is freed and FTags is left null, so
        /// the instance must not be used afterwards.
        /// </summary>
        public override void Destroy()
        {
            TElZipEntityNTFSExtension Self = this;
            Self.ClearTags();
            {
                // FreeAndNil takes a ref object, so the list goes through an object temporary and
                // the nulled result is written back to FTags.
                object __TmpObject0 = FTags;
                SBUtils.__Global.FreeAndNil(ref __TmpObject0);
                FTags = (SBLists.ArrayList)__TmpObject0;
            }
            FOwner = null;
            base.Destroy();
        }

        /// <summary>
        /// Rebuilds this extension's tags from Source by adding a tag of each source type and
        /// calling its Assign. Because AddTag reuses an existing tag of the same type, a source
        /// holding two tags of one type ends up as a single tag carrying the later one's data.
        /// </summary>
        public override void Assign(TElZipEntityExtension Source)
        {
            TElZipEntityNTFSExtension Self = this;
            // The is test is also false for a null Source, so null raises EElZipError too.
            if (!(Source is TElZipEntityNTFSExtension))
                throw new SBZipUtils.EElZipError("Invalid type cast");
            Self.ClearTags();
            int i = (Source as TElZipEntityNTFSExtension).TagCount - 1;
            int j;
            int I;
            int stop;
            I = 0;
            if (I <= i)
            {
                stop = i + 1;
                do
                {
                    j = Self.AddTag((Source as TElZipEntityNTFSExtension)[I].TagType);
                    Self[j].Assign((Source as TElZipEntityNTFSExtension)[I]);
                    I++;
                } while (I != stop);
            }
        }

        /// <summary>
        /// Clears the current tags, skips the 4-byte leading field, then reads records while at
        /// least a 4-byte header remains. A record whose declared size exceeds the bytes left ends
        /// parsing quietly, keeping the tags read so far; 1 to 3 trailing bytes are ignored.
        /// Example: Size 32 holding one type-1 record of 24 bytes leaves 28 after the skip,
        /// consumes 4 + 24 and stops at 0.
        /// </summary>
        public override void LoadFromBuffer(byte[] Buffer, int Index, int Size)
        {
            TElZipEntityNTFSExtension Self = this;
            Self.ClearTags();
            // If Size was below 4 it goes negative here and the loop never runs, leaving no tags.
            Index = Index + 4;
            Size = Size - 4;
            while (Size >= 4)
            {
                int j;
                uint Type = SBZipUtils.__Global.BufferToUINT16(Buffer, Index);
                uint DataSize = SBZipUtils.__Global.BufferToUINT16(Buffer, Index + 2);
                // Size - 4 is the body room left after this header; the comparison rejects a body
                // that would run past the range.
                if (DataSize > Size - 4)
                    break;
                // A repeated tag type in the buffer maps to the already added tag, which is then
                // loaded again instead of a second tag being added.
                j = Self.AddTag(Type);
                // The tag does its own size check; TElZipNTFSTag1 throws unless DataSize is
                // exactly 24.
                Self[j].LoadFromBuffer(Buffer, Index + 4, (int)DataSize);
                Index = (int)(Index + (4 + DataSize));
                Size = (int)(Size - (4 + DataSize));
            }
        }

        /// <summary>
        /// The space check uses the whole BodySize, including the 4-byte leading field that is
        /// skipped but not written. Each tag header stores the tag's BodySize, and the tag is then
        /// asked to write exactly that many bytes; if a tag refuses, EElZipError("Internal error")
        /// is raised with the buffer partly written.
        /// </summary>
        public override bool SaveToBuffer(ref byte[] Buffer, int Index, ref int Size)
        {
            bool result = false;
            TElZipEntityNTFSExtension Self = this;
            int bs = Self.BodySize;
            if (Size < bs)
            {
                result = false;
                Size = bs;
                return result;
            }
            Index = Index + 4;
            int i;
            int stop;
            int s;
            int L;
            L = Self.TagCount - 1;
            s = 0;
            if (s <= L)
            {
                stop = L + 1;
                do
                {
                    i = Self[s].BodySize;
                    SBZipUtils.__Global.UINT16ToBuffer(ref Buffer, Index, Self[s].TagType);
                    SBZipUtils.__Global.UINT16ToBuffer(ref Buffer, Index + 2, (uint)i);
                    // i enters as the room given to the tag and comes back as the bytes it wrote,
                    // which is what moves Index below.
                    if (Self[s].SaveToBuffer(ref Buffer, Index + 4, ref i) == false)
                        throw new SBZipUtils.EElZipError("Internal error");
                    Index = Index + (4 + i);
                    s++;
                } while (s != stop);
            }
            // Reports the total computed at the start, not a sum of what the tags returned.
            Size = bs;
            result = true;
            return result;
        }

        /// <summary>
        /// Returns the index of the first existing tag of this type, so tags added here never share
        /// a type; otherwise creates one through CreateByType, sets its Owner to this extension and
        /// appends it.
        /// </summary>
        public int AddTag(uint TagType)
        {
            int result = 0;
            TElZipEntityNTFSExtension Self = this;
            int i;
            TElZipNTFSTag NewTag;
            int L;
            int stop;
            L = Self.TagCount - 1;
            i = 0;
            if (i <= L)
            {
                stop = L + 1;
                do
                {
                    if (Self[i].TagType == TagType)
                    {
                        result = i;
                        return result;
                    }
                    i++;
                } while (i != stop);
            }
            NewTag = TElZipNTFSTag.CreateByType(TagType);
            NewTag.Owner = this;
            result = FTags.Add(NewTag);
            return result;
        }

        /// <summary>
        /// Index counts only tags of the requested type, zero-based: Index 1 means the second tag
        /// of that type. Returns null when fewer match. Since AddTag never adds a second tag of a
        /// type, only Index 0 finds a tag among tags added through it.
        /// </summary>
        public TElZipNTFSTag TagByType(uint TagType, int Index)
        {
            TElZipNTFSTag result;
            TElZipEntityNTFSExtension Self = this;
            int i;
            int L;
            int stop;
            L = Self.TagCount - 1;
            i = 0;
            if (i <= L)
            {
                stop = L + 1;
                do
                {
                    if (Self[i].TagType == TagType)
                    {
                        if (Index == 0)
                        {
                            result = Self[i];
                            return result;
                        }
                        else
                            Index--;
                    }
                    i++;
                } while (i != stop);
            }
            result = null;
            return result;
        }

        /// <summary>
        /// Frees the tag first and then drops its slot, so later tags move down one place and their
        /// indexes change.
        /// </summary>
        public void RemoveTag(int Index)
        {
            TElZipNTFSTag Tag = FTags[Index] as TElZipNTFSTag;
            {
                object __TmpObject1 = Tag;
                SBUtils.__Global.FreeAndNil(ref __TmpObject1);
                Tag = (TElZipNTFSTag)__TmpObject1;
            }
            FTags.RemoveAt(Index);
        }

        /// <summary>
        /// Index 0 or more removes only the Index-th matching tag and returns; Index -1 removes
        /// every matching tag. Any other negative Index is decremented on each match and never
        /// reaches 0 or -1, so nothing is removed.
        /// </summary>
        public void RemoveTagByType(uint TagType, int Index)
        {
            TElZipEntityNTFSExtension Self = this;
            int i;
            int L;
            int stop;
            L = Self.TagCount - 1;
            i = 0;
            if (i <= L)
            {
                stop = L + 1;
                do
                {
                    if (Self[i].TagType == TagType)
                    {
                        if ((Index == 0) || (Index == -1))
                        {
                            Self.RemoveTag(i);
                            if (Index == 0)
                                return;
                            // After a removal the next tag has moved into slot i and the list is
                            // one shorter, so i and stop both step back. Example with types [1, 1,
                            // 2] and Index -1: slot 0 is removed twice, then the type-2 tag is
                            // checked and the loop ends at stop 1.
                            i--;
                            stop--;
                        }
                        else
                            Index--;
                    }
                    i++;
                } while (i != stop);
            }
        }

        /// <summary>
        /// Frees every tag before emptying the list, so no tag object taken from this extension
        /// should be used after the call.
        /// </summary>
        public void ClearTags()
        {
            TElZipEntityNTFSExtension Self = this;
            int stop;
            int I;
            int L;
            L = Self.TagCount - 1;
            I = 0;
            if (I <= L)
            {
                stop = L + 1;
                do
                {
                    Self[I].Free();
                    I++;
                } while (I != stop);
            }
            FTags.Clear();
        }
        public int TagCount
        {
            get
            {
                int result = GetTagCount();
                return result;
            }
        }

        /// <summary>
        /// IndexerName exposes this indexer as Tags to other .NET languages; it returns null for an
        /// out-of-range Index.
        /// </summary>
        [IndexerName("Tags")]
        public TElZipNTFSTag this[int Index]
        {
            get
            {
                TElZipNTFSTag result = GetTags(Index);
                return result;
            }
        }

        public int BodySize
        {
            get
            {
                int result = GetBodySize();
                return result;
            }
        }

        /// <summary>
        /// Read-only lookup; to get a type-1 tag when none exists, call AddTag(1) first.
        /// </summary>
        public TElZipNTFSTag1 Tag1
        {
            get
            {
                TElZipNTFSTag1 result = GetTag1();
                return result;
            }
        }
    }

    /// <summary>
    /// Tag type 1 with a fixed 24-byte body holding modify, access and create times in that order,
    /// each as an 8-byte file-time value, plus a flag per value telling whether it has been set or
    /// loaded.
    /// </summary>
    public class TElZipNTFSTag1 : TElZipNTFSTag
    {
        /// <summary>
        /// The flags are set by the time setters and by LoadFromBuffer and never cleared except by
        /// Assign; SaveToBuffer uses them to fill a missing slot.
        /// </summary>
        protected bool FModifyTimeAvailable;
        protected bool FAccessTimeAvailable;
        protected bool FCreateTimeAvailable;
        /// <summary>
        /// Raw file-time ticks as produced by DateTime.ToFileTimeUtc; 0 after construction.
        /// </summary>
        protected System.UInt64 FModifyTime;
        protected System.UInt64 FAccessTime;
        protected System.UInt64 FCreateTime;

        protected override int GetBodySize()
        {
            int result = 24;
            return result;
        }
        protected DateTime GetModifyTime()
        {
            // The getters ignore the availability flags, so an unset value of 0 comes back as the
            // file-time epoch. A stored value above long.MaxValue becomes negative in the cast,
            // and FromFileTimeUtc throws ArgumentOutOfRangeException for it, as it does for ticks
            // beyond DateTime.MaxValue.
            DateTime result = System.DateTime.FromFileTimeUtc((long)FModifyTime);
            return result;
        }
        protected DateTime GetAccessTime()
        {
            DateTime result = System.DateTime.FromFileTimeUtc((long)FAccessTime);
            return result;
        }
        protected DateTime GetCreateTime()
        {
            DateTime result = System.DateTime.FromFileTimeUtc((long)FCreateTime);
            return result;
        }
        protected void SetModifyTime(DateTime Value)
        {
            // ToFileTimeUtc throws ArgumentOutOfRangeException for times before the file-time
            // epoch, in which case neither the value nor the flag changes.
            FModifyTime = (System.UInt64)Value.ToFileTimeUtc();
            FModifyTimeAvailable = true;
        }
        protected void SetAccessTime(DateTime Value)
        {
            FAccessTime = (System.UInt64)Value.ToFileTimeUtc();
            FAccessTimeAvailable = true;
        }
        protected void SetCreateTime(DateTime Value)
        {
            FCreateTime = (System.UInt64)Value.ToFileTimeUtc();
            FCreateTimeAvailable = true;
        }
        public TElZipNTFSTag1() : base()
        {
            FTagType = (uint)1;
            FModifyTimeAvailable = false;
            FAccessTimeAvailable = false;
            FCreateTimeAvailable = false;
            FModifyTime = 0;
            FAccessTime = 0;
            FCreateTime = 0;
        }

        /// <summary>
        /// The base check runs first, then the stricter type check, so a non-type-1 tag or null
        /// raises EElZipError before anything is copied.
        /// </summary>
        public override void Assign(TElZipNTFSTag Source)
        {
            base.Assign(Source);
            if (!(Source is TElZipNTFSTag1))
                throw new SBZipUtils.EElZipError("Invalid type cast");
            FModifyTimeAvailable = (Source as TElZipNTFSTag1).FModifyTimeAvailable;
            FAccessTimeAvailable = (Source as TElZipNTFSTag1).FAccessTimeAvailable;
            FCreateTimeAvailable = (Source as TElZipNTFSTag1).FCreateTimeAvailable;
            FModifyTime = (Source as TElZipNTFSTag1).FModifyTime;
            FAccessTime = (Source as TElZipNTFSTag1).FAccessTime;
            FCreateTime = (Source as TElZipNTFSTag1).FCreateTime;
        }

        /// <summary>
        /// Only an exact 24-byte body is accepted. All three flags become true even when a stored
        /// value is 0, so a loaded tag always writes its values back unchanged.
        /// </summary>
        public override void LoadFromBuffer(byte[] Buffer, int Index, int Size)
        {
            if (Size != 24)
                throw new SBZipUtils.EElZipError("Extensions parsing error");
            FModifyTime = SBZipUtils.__Global.BufferToUINT64(Buffer, Index);
            FAccessTime = SBZipUtils.__Global.BufferToUINT64(Buffer, Index + 8);
            FCreateTime = SBZipUtils.__Global.BufferToUINT64(Buffer, Index + 16);
            FModifyTimeAvailable = true;
            FAccessTimeAvailable = true;
            FCreateTimeAvailable = true;
        }

        /// <summary>
        /// Always writes 24 bytes when the room suffices. A value without its flag is replaced by
        /// the first available one, taken in the order modify, access, create; with no flags set,
        /// the stored fields (0 after construction) are written as they are.
        /// </summary>
        public override bool SaveToBuffer(ref byte[] Buffer, int Index, ref int Size)
        {
            bool result = false;
            TElZipNTFSTag1 Self = this;
            if (Size < Self.BodySize)
            {
                result = false;
                Size = Self.BodySize;
                return result;
            }
            // Example: only ModifyTime and CreateTime set writes modify, modify, create; only
            // CreateTime set writes create into all three slots.
            if (FModifyTimeAvailable)
            {
                SBZipUtils.__Global.UINT64ToBuffer(ref Buffer, Index, FModifyTime);
                if (FAccessTimeAvailable)
                    SBZipUtils.__Global.UINT64ToBuffer(ref Buffer, Index + 8, FAccessTime);
                else
                    SBZipUtils.__Global.UINT64ToBuffer(ref Buffer, Index + 8, FModifyTime);
                if (FCreateTimeAvailable)
                    SBZipUtils.__Global.UINT64ToBuffer(ref Buffer, Index + 16, FCreateTime);
                else
                    SBZipUtils.__Global.UINT64ToBuffer(ref Buffer, Index + 16, FModifyTime);
            }
            else if (FAccessTimeAvailable)
            {
                SBZipUtils.__Global.UINT64ToBuffer(ref Buffer, Index, FAccessTime);
                SBZipUtils.__Global.UINT64ToBuffer(ref Buffer, Index + 8, FAccessTime);
                if (FCreateTimeAvailable)
                    SBZipUtils.__Global.UINT64ToBuffer(ref Buffer, Index + 16, FCreateTime);
                else
                    SBZipUtils.__Global.UINT64ToBuffer(ref Buffer, Index + 16, FAccessTime);
            }
            else if (FCreateTimeAvailable)
            {
                SBZipUtils.__Global.UINT64ToBuffer(ref Buffer, Index, FCreateTime);
                SBZipUtils.__Global.UINT64ToBuffer(ref Buffer, Index + 8, FCreateTime);
                SBZipUtils.__Global.UINT64ToBuffer(ref Buffer, Index + 16, FCreateTime);
            }
            else
            {
                SBZipUtils.__Global.UINT64ToBuffer(ref Buffer, Index, FModifyTime);
                SBZipUtils.__Global.UINT64ToBuffer(ref Buffer, Index + 8, FAccessTime);
                SBZipUtils.__Global.UINT64ToBuffer(ref Buffer, Index + 16, FCreateTime);
            }
            result = true;
            Size = Self.BodySize;
            return result;
        }
        public DateTime ModifyTime
        {
            get
            {
                DateTime result = GetModifyTime();
                return result;
            }

            set
            {
                TElZipNTFSTag1 Self = this;
                Self.SetModifyTime(value);
            }
        }

        public DateTime AccessTime
        {
            get
            {
                DateTime result = GetAccessTime();
                return result;
            }

            set
            {
                TElZipNTFSTag1 Self = this;
                Self.SetAccessTime(value);
            }
        }

        public DateTime CreateTime
        {
            get
            {
                DateTime result = GetCreateTime();
                return result;
            }

            set
            {
                TElZipNTFSTag1 Self = this;
                Self.SetCreateTime(value);
            }
        }
    }

    /// <summary>
    /// Base NTFS tag holding the tag type and the owning extension. Its defaults give a body size
    /// of 0, ignore assigned tag types, load nothing and refuse to save.
    /// </summary>
    public class TElZipNTFSTag : SBBaseClasses.TSBDisposableBase
    {
        protected uint FTagType;
        protected TElZipEntityNTFSExtension FOwner;

        protected virtual int GetBodySize()
        {
            int result = 0;
            return result;
        }
        protected virtual uint GetTagType()
        {
            uint result = FTagType;
            return result;
        }
        /// <summary>
        /// The base setter discards the value, so a plain TElZipNTFSTag keeps the type set by its
        /// constructor.
        /// </summary>
        protected virtual void SetTagType(uint Value)
        {
        }
        public TElZipNTFSTag() : base()
        {
            FTagType = (uint)0;
            FOwner = null;
        }

        public override void Destroy()
        {
            FOwner = null;
            base.Destroy();
        }

        /// <summary>
        /// Type 1 yields a TElZipNTFSTag1; any other type yields a TElZipNTFSCustomTag with the
        /// requested type assigned through the TagType property. Owner is left null for the caller
        /// to set.
        /// </summary>
        public static TElZipNTFSTag CreateByType(uint TagType)
        {
            TElZipNTFSTag result;
            switch (TagType)
            {
                case (uint)1:
                    result = new TElZipNTFSTag1();
                    break;
                default:
                    result = new TElZipNTFSCustomTag();
                    (result as TElZipNTFSCustomTag).TagType = TagType;
                    break;
            }
            return result;
        }

        /// <summary>
        /// Only checks the type, so null raises EElZipError; subclasses call this before copying
        /// their own fields.
        /// </summary>
        public virtual void Assign(TElZipNTFSTag Source)
        {
            if (!(Source is TElZipNTFSTag))
                throw new SBZipUtils.EElZipError("Invalid type cast");
        }

        /// <summary>
        /// Copying runs through Dest's Assign, so Dest's type decides what is copied and whether
        /// Source is accepted.
        /// </summary>
        public virtual void AssignTo(TElZipNTFSTag Dest)
        {
            Dest.Assign(this);
        }

        public virtual void LoadFromBuffer(byte[] Buffer, int Index, int Size)
        {

        }

        /// <summary>
        /// Reports failure with Size 0; TElZipEntityNTFSExtension.SaveToBuffer turns such a false
        /// result into EElZipError("Internal error").
        /// </summary>
        public virtual bool SaveToBuffer(ref byte[] Buffer, int Index, ref int Size)
        {
            bool result = false;
            Size = 0;
            result = false;
            return result;
        }
        public int BodySize
        {
            get
            {
                int result = GetBodySize();
                return result;
            }
        }

        public uint TagType
        {
            get
            {
                uint result = GetTagType();
                return result;
            }

            set
            {
                SetTagType(value);
            }
        }

        /// <summary>
        /// Set by TElZipEntityNTFSExtension.AddTag and cleared by Destroy; nothing else here keeps
        /// it in step with the owning list.
        /// </summary>
        public TElZipEntityNTFSExtension Owner
        {
            get
            {
                TElZipEntityNTFSExtension result = FOwner;
                return result;
            }

            set
            {
                FOwner = value;
            }
        }
    }

    /// <summary>
    /// Extension type 23. Its body is a 2-byte format, 2-byte algorithm id, 2-byte key length,
    /// 2-byte flags and a 4-byte recipient count; when the count is above 0 it continues with a
    /// 2-byte hash algorithm id, a 2-byte hash size and one hash of that size per recipient.
    /// </summary>
    public class TElZipEntityStrongEncryptionExtension : TElZipEntityExtension
    {
        protected uint FFormat;
        protected uint FAlgorithmID;
        protected uint FKeyLength;
        protected uint FFlags;
        protected uint FHashAlgorithmID;
        /// <summary>
        /// One hash per recipient; the indexer setter resizes each stored entry to HashSize.
        /// </summary>
        protected byte[][] FRecipientHashes;

        /// <summary>
        /// 12 fixed bytes, plus 4 header bytes and HashSize per recipient when there is any.
        /// Example: 3 recipients with hash algorithm 32772 give 12 + 4 + 3 * 20 = 76.
        /// </summary>
        protected override int GetBodySize()
        {
            int result = 0;
            TElZipEntityStrongEncryptionExtension Self = this;
            result = 12;
            if (Self.RecipientCount > 0)
                result = (int)(result + (4 + (Self.HashSize * Self.RecipientCount)));
            return result;
        }
        /// <summary>
        /// Only hash algorithm 32772 has a known size (20 bytes); every other id gives 0.
        /// </summary>
        protected uint GetHashSize()
        {
            uint result = 0;
            if (FHashAlgorithmID == (uint)32772)
                result = (uint)20;
            else
                result = 0;
            return result;
        }
        protected int GetRecipientCount()
        {
            int result = (FRecipientHashes != null) ? ((System.Array)FRecipientHashes).Length : 0;
            return result;
        }
        protected void SetRecipientCount(int Value)
        {
            SBUtils.__Global.SetLength(ref FRecipientHashes, Value);
        }
        /// <summary>
        /// Out-of-range indexes return an empty array rather than throwing.
        /// </summary>
        protected byte[] GetRecipientHashes(int Index)
        {
            byte[] result;
            if ((Index >= 0) && (Index < ((FRecipientHashes != null) ? ((System.Array)FRecipientHashes).Length : 0)))
                result = FRecipientHashes[Index];
            else
                result = SBUtils.__Global.EmptyArray();
            return result;
        }
        /// <summary>
        /// Writes to an index outside the current RecipientCount are ignored, so RecipientCount
        /// must be set before filling hashes. The stored entry is resized to HashSize, so its
        /// length follows the current FHashAlgorithmID, not the length of Value.
        /// </summary>
        protected void SetRecipientHashes(int Index, byte[] Value)
        {
            TElZipEntityStrongEncryptionExtension Self = this;
            if ((Index >= 0) && (Index < ((FRecipientHashes != null) ? ((System.Array)FRecipientHashes).Length : 0)))
            {
                FRecipientHashes[Index] = SBUtils.__Global.CloneArray(Value);
                SBUtils.__Global.SetLength(ref FRecipientHashes[Index], (int)Self.HashSize);
            }
        }
        protected void SetAlgorithmID(uint Value)
        {
            FAlgorithmID = Value;
        }
        protected void SetHashAlgorithmID(uint Value)
        {

        }
        /// <summary>
        /// Defaults: format 2, hash algorithm 32772 (so HashSize is 20) and no recipients.
        /// </summary>
        public TElZipEntityStrongEncryptionExtension() : base()
        {
            FExtensionType = (uint)23;
            FHashAlgorithmID = (uint)32772;
            FFormat = (uint)2;
            SBUtils.__Global.SetLength(ref FRecipientHashes, 0);
        }

        /// <summary>
        /// Releases each hash array before shrinking the outer array to 0.
        /// </summary>
        public override void Destroy()
        {
            int i;
            int stop;
            int L;
            L = ((FRecipientHashes != null) ? ((System.Array)FRecipientHashes).Length : 0) - 1;
            i = 0;
            if (i <= L)
            {
                stop = L + 1;
                do
                {
                    SBUtils.__Global.ReleaseArray(ref FRecipientHashes[i]);
                    i++;
                } while (i != stop);
            }
            SBUtils.__Global.SetLength(ref FRecipientHashes, 0);
            base.Destroy();
        }

        /// <summary>
        /// FHashAlgorithmID is copied before the hashes so the indexer setter resizes them with the
        /// source's HashSize. RecipientCount is set first, which lets the indexer accept every
        /// index.
        /// </summary>
        public override void Assign(TElZipEntityExtension Source)
        {
            TElZipEntityStrongEncryptionExtension Self = this;
            base.Assign(Source);
            if (!(Source is TElZipEntityStrongEncryptionExtension))
                throw new SBZipUtils.EElZipError("Invalid type cast");
            FFormat = (Source as TElZipEntityStrongEncryptionExtension).Format;
            FAlgorithmID = (Source as TElZipEntityStrongEncryptionExtension).AlgorithmID;
            FKeyLength = (Source as TElZipEntityStrongEncryptionExtension).KeyLength;
            FFlags = (Source as TElZipEntityStrongEncryptionExtension).Flags;
            FHashAlgorithmID = (Source as TElZipEntityStrongEncryptionExtension).HashAlgorithmID;
            Self.RecipientCount = (Source as TElZipEntityStrongEncryptionExtension).RecipientCount;
            int stop;
            int I;
            int L;
            L = Self.RecipientCount - 1;
            I = 0;
            if (I <= L)
            {
                stop = L + 1;
                do
                {
                    Self[I] = (Source as TElZipEntityStrongEncryptionExtension)[I];
                    I++;
                } while (I != stop);
            }
        }

        /// <summary>
        /// Requires at least 12 bytes and format 2. With a nonzero recipient count it needs at
        /// least 16 bytes and a Size of exactly 16 + count * keyLength; with a zero count Size must
        /// be exactly 12. Example: 2 recipients with keyLength 20 need Size 56.
        /// </summary>
        public override void LoadFromBuffer(byte[] Buffer, int Index, int Size)
        {
            TElZipEntityStrongEncryptionExtension Self = this;
            int keyLength;
            byte[] hash = null;
            int tmp = 0;
            if (Size < 12)
                throw new SBZipUtils.EElZipError("Extensions parsing error");
            FFormat = SBZipUtils.__Global.BufferToUINT16(Buffer, Index);
            if (FFormat != (uint)2)
                throw new SBZipUtils.EElZipError("Extensions parsing error");
            FAlgorithmID = SBZipUtils.__Global.BufferToUINT16(Buffer, Index + 2);
            FKeyLength = SBZipUtils.__Global.BufferToUINT16(Buffer, Index + 4);
            FFlags = SBZipUtils.__Global.BufferToUINT16(Buffer, Index + 6);
            uint count = SBZipUtils.__Global.BufferToUINT32(Buffer, Index + 8);
            // The count is later cast to int for RecipientCount, so values above int.MaxValue are
            // rejected first.
            if (count > (uint)int.MaxValue)
                throw new SBZipUtils.EElZipError("Extensions parsing error");
            if (count > 0)
            {
                if (Size < 16)
                    throw new SBZipUtils.EElZipError("Extensions parsing error");
                keyLength = (int)SBZipUtils.__Global.BufferToUINT16(Buffer, Index + 14);
                // Computed in long so a count up to int.MaxValue times a keyLength up to 65535
                // cannot overflow before the comparison.
                long expected = 16L + ((long)count * keyLength);
                if ((long)Size != expected)
                    throw new SBZipUtils.EElZipError("Extensions parsing error");
                tmp = (int)expected;
                Self.RecipientCount = (int)count;
                // Set before the loop because the indexer setter resizes each hash to HashSize,
                // which depends on this field; with an id other than 32772 the stored hashes end
                // up 0 bytes long, whatever keyLength says.
                FHashAlgorithmID = SBZipUtils.__Global.BufferToUINT16(Buffer, Index + 12);
                int stop;
                int I;
                int L;
                L = Self.RecipientCount - 1;
                I = 0;
                if (I <= L)
                {
                    stop = L + 1;
                    do
                    {
                        // The same hash variable is refilled for every recipient; the indexer
                        // setter passes it through CloneArray before storing it.
                        SBUtils.__Global.SetLength(ref hash, keyLength);
                        SBUtils.__Global.SBMove(Buffer, Index + 16 + (I * keyLength), hash, 0, keyLength);
                        Self[I] = hash;
                        I++;
                    } while (I != stop);
                }
            }
            else
            {
                Self.RecipientCount = 0;
                if (Size != 12)
                    throw new SBZipUtils.EElZipError("Extensions parsing error");
            }
        }

        /// <summary>
        /// Writes the 12-byte fixed part, then, for a nonzero recipient count, the hash algorithm
        /// id, HashSize as the hash length, and each hash at Index + 16 + I * HashSize.
        /// </summary>
        public override bool SaveToBuffer(ref byte[] Buffer, int Index, ref int Size)
        {
            bool result = false;
            TElZipEntityStrongEncryptionExtension Self = this;
            int bodySize = Self.BodySize;
            int keyLength;
            if (Size < bodySize)
            {
                result = false;
                Size = bodySize;
                return result;
            }
            SBZipUtils.__Global.UINT16ToBuffer(ref Buffer, Index, FFormat);
            SBZipUtils.__Global.UINT16ToBuffer(ref Buffer, Index + 2, FAlgorithmID);
            SBZipUtils.__Global.UINT16ToBuffer(ref Buffer, Index + 4, FKeyLength);
            SBZipUtils.__Global.UINT16ToBuffer(ref Buffer, Index + 6, FFlags);
            // The written hash length is HashSize, which matches the length the indexer setter
            // gives each stored hash.
            keyLength = (int)Self.HashSize;
            SBZipUtils.__Global.UINT32ToBuffer(ref Buffer, Index + 8, (uint)Self.RecipientCount);
            if (Self.RecipientCount > 0)
            {
                SBZipUtils.__Global.UINT16ToBuffer(ref Buffer, Index + 12, FHashAlgorithmID);
                SBZipUtils.__Global.UINT16ToBuffer(ref Buffer, Index + 14, (uint)keyLength);
                int stop;
                int I;
                int L;
                L = Self.RecipientCount - 1;
                I = 0;
                if (I <= L)
                {
                    stop = L + 1;
                    do
                    {
                        SBUtils.__Global.SBMove(Self[I], 0, Buffer, Index + 16 + (I * keyLength), keyLength);
                        I++;
                    } while (I != stop);
                }
            }
            Size = bodySize;
            result = true;
            return result;
        }
        public uint Format
        {
            get
            {
                uint result = FFormat;
                return result;
            }

            set
            {
                FFormat = value;
            }
        }

        public uint AlgorithmID
        {
            get
            {
                uint result = FAlgorithmID;
                return result;
            }

            set
            {
                TElZipEntityStrongEncryptionExtension Self = this;
                Self.SetAlgorithmID(value);
            }
        }

        public uint KeyLength
        {
            get
            {
                uint result = FKeyLength;
                return result;
            }

            set
            {
                FKeyLength = value;
            }
        }

        public uint Flags
        {
            get
            {
                uint result = FFlags;
                return result;
            }

            set
            {
                FFlags = value;
            }
        }

        public int RecipientCount
        {
            get
            {
                int result = GetRecipientCount();
                return result;
            }

            set
            {
                TElZipEntityStrongEncryptionExtension Self = this;
                Self.SetRecipientCount(value);
            }
        }

        public uint HashAlgorithmID
        {
            get
            {
                uint result = FHashAlgorithmID;
                return result;
            }

            set
            {
                TElZipEntityStrongEncryptionExtension Self = this;
                Self.SetHashAlgorithmID(value);
            }
        }

        public uint HashSize
        {
            get
            {
                uint result = GetHashSize();
                return result;
            }
        }

        /// <summary>
        /// IndexerName exposes the hashes as RecipientHashes to other .NET languages.
        /// </summary>
        [IndexerName("RecipientHashes")]
        public byte[] this[int Index]
        {
            get
            {
                byte[] result = GetRecipientHashes(Index);
                return result;
            }
            set
            {
                TElZipEntityStrongEncryptionExtension Self = this;
                Self.SetRecipientHashes(Index, value);
            }
        }
    }

    /// <summary>
    /// Extension type 30837 with an 11-byte body: a version byte, a length byte of 4, the 4-byte
    /// UID, another length byte of 4 and the 4-byte GID.
    /// </summary>
    public class TElZipEntityUIDAndGIDExtension : TElZipEntityExtension
    {
        protected byte FVersion;
        protected uint FUID;
        protected uint FGID;

        protected override int GetBodySize()
        {
            int result = 11;
            return result;
        }

        public TElZipEntityUIDAndGIDExtension() : base()
        {
            FExtensionType = (uint)30837;
            FVersion = 1;
            FUID = (uint)0;
            FGID = (uint)0;
        }

        public override void Assign(TElZipEntityExtension Source)
        {
            base.Assign(Source);
            if (!(Source is TElZipEntityUIDAndGIDExtension))
                throw new SBZipUtils.EElZipError("Invalid type cast");
            FVersion = (Source as TElZipEntityUIDAndGIDExtension).FVersion;
            FUID = (Source as TElZipEntityUIDAndGIDExtension).FUID;
            FGID = (Source as TElZipEntityUIDAndGIDExtension).FGID;
        }

        public override bool SaveToBuffer(ref byte[] Buffer, int Index, ref int Size)
        {
            bool result = false;
            TElZipEntityUIDAndGIDExtension Self = this;
            if (Size < Self.BodySize)
            {
                result = false;
                Size = Self.BodySize;
                return result;
            }
            // Layout: offset 0 version, 1 UID length, 2 to 5 UID, 6 GID length, 7 to 10 GID.
            Buffer[Index] = FVersion;
            Buffer[Index + 1] = 4;
            SBZipUtils.__Global.UINT32ToBuffer(ref Buffer, Index + 2, FUID);
            Buffer[Index + 6] = 4;
            SBZipUtils.__Global.UINT32ToBuffer(ref Buffer, Index + 7, FGID);
            Size = 11;
            result = true;
            return result;
        }
        /// <summary>
        /// Read-only; 1 from the constructor unless Assign copies another value.
        /// </summary>
        public byte Version
        {
            get
            {
                byte result = FVersion;
                return result;
            }
        }

        public uint UID
        {
            get
            {
                uint result = FUID;
                return result;
            }

            set
            {
                FUID = value;
            }
        }

        public uint GID
        {
            get
            {
                uint result = FGID;
                return result;
            }

            set
            {
                FGID = value;
            }
        }
    }

    /// <summary>
    /// Extension type 30805 whose body is either empty or 4 bytes holding a 2-byte UID and a 2-byte
    /// GID.
    /// </summary>
    public class TElZipEntityUnix2Extension : TElZipEntityExtension
    {
        protected uint FUID;
        protected uint FGID;
        protected bool FUIDAndGIDAvailable;

        /// <summary>
        /// The body size follows only FUIDAndGIDAvailable, not the UID or GID values.
        /// </summary>
        protected override int GetBodySize()
        {
            int result = 0;
            if (FUIDAndGIDAvailable)
                result = 4;
            else
                result = 0;
            return result;
        }
        public TElZipEntityUnix2Extension() : base()
        {
            FExtensionType = (uint)30805;
            FUID = (uint)0;
            FGID = (uint)0;
            FUIDAndGIDAvailable = false;
        }

        public override void Assign(TElZipEntityExtension Source)
        {
            base.Assign(Source);
            if (!(Source is TElZipEntityUnix2Extension))
                throw new SBZipUtils.EElZipError("Invalid type cast");
            FUID = (Source as TElZipEntityUnix2Extension).FUID;
            FGID = (Source as TElZipEntityUnix2Extension).FGID;
            FUIDAndGIDAvailable = (Source as TElZipEntityUnix2Extension).FUIDAndGIDAvailable;
        }

        /// <summary>
        /// Accepts only 0 or 4 bytes. A 0-byte body changes nothing, so the flag and values from
        /// before the call are kept.
        /// </summary>
        public override void LoadFromBuffer(byte[] Buffer, int Index, int Size)
        {
            if (((Size != 0)) && (Size != 4))
                throw new SBZipUtils.EElZipError("Extensions parsing error");
            if (Size > 0)
            {
                FUIDAndGIDAvailable = true;
                FUID = SBZipUtils.__Global.BufferToUINT16(Buffer, Index);
                FGID = SBZipUtils.__Global.BufferToUINT16(Buffer, Index + 2);
            }
        }

        /// <summary>
        /// With the flag clear, even Size 0 is enough: nothing is written, Size becomes 0 and the
        /// call succeeds.
        /// </summary>
        public override bool SaveToBuffer(ref byte[] Buffer, int Index, ref int Size)
        {
            bool result = false;
            TElZipEntityUnix2Extension Self = this;
            if (Size < Self.BodySize)
            {
                Size = Self.BodySize;
                result = false;
                return result;
            }
            if (FUIDAndGIDAvailable)
            {
                SBZipUtils.__Global.UINT16ToBuffer(ref Buffer, Index, FUID);
                SBZipUtils.__Global.UINT16ToBuffer(ref Buffer, Index + 2, FGID);
            }
            Size = Self.BodySize;
            result = true;
            return result;
        }
        /// <summary>
        /// Setting UID or GID does not set this flag, so it must be set to true for the IDs to be
        /// written.
        /// </summary>
        public bool UIDAndGIDAvailable
        {
            get
            {
                bool result = FUIDAndGIDAvailable;
                return result;
            }

            set
            {
                FUIDAndGIDAvailable = value;
            }
        }

        public uint UID
        {
            get
            {
                uint result = FUID;
                return result;
            }

            set
            {
                FUID = value;
            }
        }

        public uint GID
        {
            get
            {
                uint result = FGID;
                return result;
            }

            set
            {
                FGID = value;
            }
        }
    }
}
