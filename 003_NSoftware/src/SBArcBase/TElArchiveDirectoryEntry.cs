/*
 * Defines an abstract node of an archive's directory tree. Each entry holds its child entries in a
 * list it owns, plus a link to its owning archive and a parent link. The public file properties
 * (name, sizes, dates) pass straight to abstract getters and setters, so each concrete archive
 * format decides where those values live. The protected internal helpers add, look up, remove and
 * clear children, and they all work on the same list. Destroy releases that list, so the entry
 * must not be used afterwards.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime;
using System.Runtime.Versioning;
using SBUtils;
using SBConstants;
using SBBaseClasses;
using SBStrUtils;


namespace SBArcBase
{
    public abstract class TElArchiveDirectoryEntry : TSBDisposableBase
    {
        /// <summary>
        /// Archive this entry belongs to; only the constructor sets it here, and Destroy sets it
        /// back to null.
        /// </summary>
        protected internal TElBaseArchive FOwner;
        /// <summary>
        /// Parent entry; the constructor and Destroy set it to null, and nothing shown here gives
        /// it another value.
        /// </summary>
        protected internal TElArchiveDirectoryEntry FParent;
        /// <summary>
        /// Children of this node, created in the constructor and released in Destroy; every child
        /// helper and EntriesCount read this one list.
        /// </summary>
        protected internal SBLists.ArrayList FEntries;
        /// <summary>
        /// Backing value for the default IsDirectory accessors; it starts false.
        /// </summary>
        protected internal bool FIsDirectory;
        /// <summary>
        /// Passes through to the abstract accessors, so storage and any checks come from the
        /// subclass; the properties below follow the same pattern.
        /// </summary>
        public string FileName
        {
            get
            {
                return GetFileName();
            }
            set
            {
                SetFileName(value);
            }
        }
        public UInt64 FileSize
        {
            get
            {
                return GetFileSize();
            }
            set
            {
                SetFileSize(value);
            }
        }
        public DateTime FileDateCreated
        {
            get
            {
                return GetFileDateCreated();
            }
            set
            {
                SetFileDateCreated(value);
            }
        }
        public DateTime FileDateModified
        {
            get
            {
                return GetFileDateModified();
            }
            set
            {
                SetFileDateModified(value);
            }
        }
        public DateTime FileDateAccessed
        {
            get
            {
                return GetFileDateAccessed();
            }
            set
            {
                SetFileDateAccessed(value);
            }
        }
        public UInt64 CompressedSize
        {
            get
            {
                return GetCompressedSize();
            }
            set
            {
                SetCompressedSize(value);
            }
        }
        public bool IsDirectory
        {
            get
            {
                return GetIsDirectory();
            }
            set
            {
                SetIsDirectory(value);
            }
        }
        /// <summary>
        /// Read-only count taken from GetCount, which is the length of this node's own list, not a
        /// count of nested descendants.
        /// </summary>
        public int EntriesCount
        {
            get
            {
                return GetCount();
            }
        }
        protected internal abstract UInt64 GetCompressedSize();
        protected internal abstract DateTime GetFileDateCreated();
        protected internal abstract DateTime GetFileDateModified();
        protected internal abstract DateTime GetFileDateAccessed();
        protected internal abstract string GetFileName();
        protected internal abstract UInt64 GetFileSize();
        protected internal abstract void SetCompressedSize(UInt64 Value);
        protected internal abstract void SetFileDateCreated(DateTime Value);
        protected internal abstract void SetFileDateModified(DateTime Value);
        protected internal abstract void SetFileDateAccessed(DateTime Value);
        protected internal abstract void SetFileName(string Value);
        protected internal abstract void SetFileSize(UInt64 Value);
        /// <summary>
        /// Only the upper bound is checked: with 3 children, Index 3 or more returns null rather
        /// than raising an error. A stored item that is not an entry also comes back null through
        /// the as cast.
        /// </summary>
        protected internal TElArchiveDirectoryEntry InternalGetEntries(int Index)
        {
            TElArchiveDirectoryEntry result;
            if (Index < FEntries.Count)
            {
                result = FEntries[Index] as TElArchiveDirectoryEntry;
            }
            else
            {
                result = null;
            }
            return result;
        }
        /// <summary>
        /// Returns true whatever Remove finds, so a caller cannot tell whether the entry was
        /// actually a child.
        /// </summary>
        protected internal bool InternalRemoveEntry(TElArchiveDirectoryEntry Entry)
        {
            bool result = true;
            FEntries.Remove(Entry);
            return result;
        }
        /// <summary>
        /// Appends to the end of the children list and returns the int that the list's Add returns.
        /// </summary>
        protected internal int AddEntry(TElArchiveDirectoryEntry Entry)
        {
            int result = FEntries.Add(Entry);
            return result;
        }
        protected internal int GetCount()
        {
            int result = FEntries.Count;
            return result;
        }
        /// <summary>
        /// Virtual so a format can derive the directory flag from its own data instead of
        /// FIsDirectory.
        /// </summary>
        protected internal virtual bool GetIsDirectory()
        {
            bool result = FIsDirectory;
            return result;
        }
        protected internal virtual void SetIsDirectory(bool Value)
        {
            FIsDirectory = Value;
        }
        /// <summary>
        /// Virtual so subclasses can extend it; Destroy calls it while the list still exists.
        /// </summary>
        public virtual void ClearEntries()
        {
            FEntries.Clear();
        }
        /// <summary>
        /// Creates an entry with no owning archive.
        /// </summary>
        public TElArchiveDirectoryEntry() : this((TElBaseArchive)null)
        {
        }

        public TElArchiveDirectoryEntry(TElBaseArchive Owner) : base()
        {
            FEntries = new SBLists.ArrayList();
            FOwner = Owner;
            FParent = null;
            FIsDirectory = false;
        }
        /// <summary>
        /// Clears the children first through the virtual ClearEntries, so subclass cleanup still
        /// sees a live list. It then disposes the list if it is disposable and nulls every link.
        /// Any later call that touches FEntries, such as EntriesCount, throws a
        /// NullReferenceException.
        /// </summary>
        public override void Destroy()
        {
            if (FEntries.Count > 0)
            {
                ClearEntries();
            }
            object p = FEntries;
            if (p is IDisposable pDisposable) pDisposable.Dispose(); p = null;
            FEntries = (SBLists.ArrayList)p;
            FOwner = null;
            FParent = null;
            base.Destroy();
        }
    }
}
