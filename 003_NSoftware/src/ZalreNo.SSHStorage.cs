    /// <summary>
    ///  Allows to store SSH items
    /// </summary>
    public class SftpFileEntryList : sbx200s {
        /// <summary>
        ///  List of the entries.
        /// </summary>
        protected SBLists.ArrayList entries;
        /// <summary>
        ///  Access control.
        /// </summary>
        protected SBSharedResource.TElSharedResource sharedResource;
        /// <summary>
        ///  Maximum size of the entry list.
        /// </summary>
        protected int maxCount;
        /// <summary>
        ///  Blocks further access to the entry list.
        /// </summary>
        protected void Lock() {
            // Takes write access on sharedResource. Add, Find, Release and Clear each call this
            // first and call Unlock in a finally block, so no two of them touch the list at the
            // same time, including two concurrent calls to Find.
            sharedResource.WaitToWrite();
        }
        /// <summary>
        ///  Grants access to the item list.
        /// </summary>
        protected void Unlock() {
            // Releases the access taken by Lock. It must run exactly once for each Lock, which is
            // why every caller places it in finally.
            sharedResource.Done();
        }
        /// <summary>
        ///  Creates new entry list.
        /// </summary>
        public SftpFileEntryList() {
            // The list starts empty. maxCount starts at 100, and Release uses it to decide whether
            // a freed item is kept for reuse.
            entries = new SBLists.ArrayList();
            sharedResource = new SBSharedResource.TElSharedResource();
            maxCount = 100;
        }
        /// <summary>
        ///  Destroys the entry list instance.
        /// </summary>
        public override void cj() {
            // Clear runs first because it locks sharedResource, so the shared resource must still
            // exist at that point. After that, entries and sharedResource are each passed by ref
            // to sbx200jo.a, and whatever it leaves is written back into the field.
            Clear();
            object d = entries;
            sbx200jo.a(ref d);
            entries = (SBLists.ArrayList)d;
            d = sharedResource;
            sbx200jo.a(ref d);
            sharedResource = (SBSharedResource.TElSharedResource)d;
        }
        /// <summary>
        ///  Adds new entry to the entry list.
        /// </summary>
        /// <param name="connectionID"></param>
        /// <param name="handle"></param>
        /// <param name="fileEntry"></param>
        public void Add(long connectionID, string handle, sbx200fz fileEntry) {
            // Reuses the first item marked vacant, and appends a new item only when none is
            // vacant. There is no check for an existing item with the same connectionID and
            // handle, so adding such a pair twice stores two items. Find and Release then act on
            // the earlier one in list order.
            Lock();
            try {
                SftpFileEntryListItem tmpEntry = null;
                for (int i = 0; i < entries.Count; i++) {
                    // Vacant items exist only when Release kept a freed item, which happens while
                    // the count does not exceed maxCount.
                    if ((entries[i] as SftpFileEntryListItem).Vacant) {
                        tmpEntry = entries[i] as SftpFileEntryListItem;
                        break;
                    }
                }
                if (tmpEntry != null) {
                    tmpEntry.Vacant = false;
                    tmpEntry.ConnectionID = connectionID;
                    tmpEntry.Handle = handle;
                    // With a null fileEntry the old entry is passed to sbx200jo.a and the field
                    // is cleared.
                    if (fileEntry == null) {
                        if (tmpEntry.FileEntry != null) {
                            object oldEntry = tmpEntry.FileEntry;
                            sbx200jo.a(ref oldEntry);
                            tmpEntry.FileEntry = null;
                        }
                    } else {
                        // A reused slot keeps its own sbx200fz instance, or gets a new one, and
                        // fileEntry is passed to that instance's j method. The stored object is
                        // therefore the slot's instance, not the caller's reference.
                        if (tmpEntry.FileEntry == null) {
                            tmpEntry.FileEntry = new sbx200fz();
                        }
                        tmpEntry.FileEntry.j((sbx200hl)fileEntry);
                    }
                } else {
                    tmpEntry = new SftpFileEntryListItem();
                    tmpEntry.Owner = this;
                    tmpEntry.Vacant = false;
                    tmpEntry.ConnectionID = connectionID;
                    tmpEntry.Handle = handle;
                    tmpEntry.FileEntry = new sbx200fz();
                    tmpEntry.FileEntry.j((sbx200hl)fileEntry);
                    // The list can grow past maxCount here. The limit is applied only later, when
                    // Release frees an item.
                    entries.Add(tmpEntry);
                }
            } finally {
                Unlock();
            }
        }
        /// <summary>
        ///  Retrieves a file entry by entry handle.
        /// </summary>
        /// <param name="connectionID"></param>
        /// <param name="handle"></param>
        /// <returns></returns>
        public sbx200fz Find(long connectionID, string handle) {
            Lock();
            try {
                SftpFileEntryListItem tmpEntry = null;
                for (int i = 0; i < entries.Count; i++) {
                    // A match needs both the connection ID and the handle. Vacant is not checked,
                    // so a released item that was kept for reuse still matches its old pair until
                    // Add overwrites it.
                    if ((((entries[i] as SftpFileEntryListItem).ConnectionID == connectionID)
                                && SBStrUtils.__Global.StringEquals((entries[i] as SftpFileEntryListItem).Handle, handle))) {
                        tmpEntry = entries[i] as SftpFileEntryListItem;
                        break;
                    }
                }
                if (tmpEntry != null) {
                    // Returns the stored instance itself. The caller uses it after Unlock has run,
                    // so later Add, Release or Clear calls on the same slot affect that object.
                    return tmpEntry.FileEntry;
                }
                return null;
            } finally {
                Unlock();
            }
        }
        /// <summary>
        ///  Marks stored entry as vacant.
        /// </summary>
        /// <param name="connectionID"></param>
        /// <param name="handle"></param>
        public void Release(long connectionID, string handle) {
            Lock();
            try {
                for (int i = 0; i < entries.Count; i++) {
                    if ((((entries[i] as SftpFileEntryListItem).ConnectionID == connectionID)
                                && SBStrUtils.__Global.StringEquals((entries[i] as SftpFileEntryListItem).Handle, handle))) {
                        (entries[i] as SftpFileEntryListItem).Vacant = true;
                        // The item is destroyed only while the list holds more than maxCount
                        // items. For example, with maxCount 100, releasing one of 101 items
                        // removes it and leaves 100. Releasing one of 100 items keeps it as a
                        // vacant slot for Add to reuse.
                        if (entries.Count > maxCount) {
                            if ((entries[i] as SftpFileEntryListItem).FileEntry != null) {
                                object fileEntryObj = (entries[i] as SftpFileEntryListItem).FileEntry;
                                sbx200jo.a(ref fileEntryObj);
                            }
                            object entryObj = (entries[i] as SftpFileEntryListItem);
                            sbx200jo.a(ref entryObj);
                            // The loop breaks right after RemoveAt, so the shift of later indexes
                            // never reaches the loop. Only the first matching item is released.
                            entries.RemoveAt(i);
                        }
                        break;
                    }
                }
            } finally {
                Unlock();
            }
        }
        /// <summary>
        ///  Clears the entries list.
        /// </summary>
        public void Clear() {
            Lock();
            try {
                // Every item is handed to sbx200jo.a, vacant or not, together with its file entry
                // when one is set. Only then is the list emptied in one step.
                for (int i = 0; i < entries.Count; i++) {
                    if ((entries[i] as SftpFileEntryListItem).FileEntry != null) {
                        object fileEntryObj = (entries[i] as SftpFileEntryListItem).FileEntry;
                        sbx200jo.a(ref fileEntryObj);
                    }
                    object entryObj = (entries[i] as SftpFileEntryListItem);
                    sbx200jo.a(ref entryObj);
                }
                entries.Clear();
            } finally {
                Unlock();
            }
        }
        /// <summary>
        ///  Specifies the maximum size of the entry list.
        /// </summary>
        public int MaxCount {
            get {
                return maxCount;
            }
            set {
                // The value is not validated. Lowering it does not shrink the list straight away;
                // each later Release removes at most one item.
                maxCount = value;
            }
        }
    }


    /// <exclude/>
    internal class SftpFileEntryListItem {
        /// <exclude/>
        protected internal SftpFileEntryList owner;
        /// <summary>
        /// Together with handle, this forms the lookup key that Find and Release match on.
        /// </summary>
        protected internal long connectionID;
        protected internal string handle;
        protected internal sbx200fz fileEntry;
        /// <summary>
        /// When true, the slot is free for Add to reuse. Release sets it but leaves the key and
        /// file entry in place.
        /// </summary>
        protected internal bool vacant;
        /// <exclude/>
        public SftpFileEntryList Owner {
            get {
                return owner;
            }
            set {
                owner = value;
            }
        }
        /// <exclude/>
        public long ConnectionID {
            get {
                return connectionID;
            }
            set {
                connectionID = value;
            }
        }
        /// <exclude/>
        public string Handle {
            get {
                return handle;
            }
            set {
                handle = value;
            }
        }
        /// <exclude/>
        public sbx200fz FileEntry {
            get {
                return fileEntry;
            }
            set {
                fileEntry = value;
            }
        }
        /// <exclude/>
        public bool Vacant {
            get {
                return vacant;
            }
            set {
                vacant = value;
            }
        }
    }
