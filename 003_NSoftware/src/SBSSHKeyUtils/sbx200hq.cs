/*
 * Describes one file entry of an archive: its path, time, sizes, directory flag, encryption
 * details, signatures, local file path, data source and pending action. One of the a(...)
 * overloads fills an entry from a ZIP, TAR, GZip or BZip2 reader and sets ebx, which marks the
 * entry as loaded from an archive. While ebx is set, renaming and time changes are refused. The
 * owning collection ebi and its akq flag link the entries together. Setting a directory's action
 * to 3 calls e() on every entry under that directory. e() gives an archived entry action 3
 * directly, and takes an entry that did not come from an archive out of the owner.
 */
using System;
using System.Collections.Generic;
using System.IO;
using SBConverter;
using SBEWSParser;
using SBLicenseManager;
using SBUtils;
using SBLDAPUtils;

namespace SBSSHKeyUtils { 
    [sbx200jd("ArchivedFile", 0x00002201, "")]
    public class sbx200hq : sbx200hl {

        /// <summary>
        /// Owning collection, possibly null; used for the directory cascade and for removals in
        /// e().
        /// </summary>
        protected internal sbx200v ebi;
        /// <summary>
        /// Path inside the archive; Folder and FileName are split from it.
        /// </summary>
        protected internal string ebj;
        /// <summary>
        /// Modification time from the archive, compared against the local file time in c().
        /// </summary>
        protected internal System.DateTime ebk;
        protected internal long ebl;
        protected internal long ebm;
        protected internal bool ebn;
        /// <summary>
        /// Encryption code: 1 unencrypted, 2 encrypted but neither WinZip nor strong, 3 WinZip AES,
        /// 4 strong encryption; 0 until filled.
        /// </summary>
        protected internal int ebo;
        protected internal string ebp;
        /// <summary>
        /// Key length, stored unsigned and cast to int when read through s().
        /// </summary>
        protected internal uint ebq;
        protected internal bool ebr;
        protected internal int ebs;
        /// <summary>
        /// Local file path used by c(); empty makes c() return false when ebu is 0.
        /// </summary>
        protected internal string l;
        /// <summary>
        /// Local file modification time, read from disk lazily by c() and then cached; changing l
        /// does not reset it.
        /// </summary>
        protected internal System.DateTime ebt;
        /// <summary>
        /// Data source, limited to 0, 1 or 2 by its setter.
        /// </summary>
        protected internal int ebu;
        /// <summary>
        /// Action code, limited to 0 to 5 by its setter; starts as 1.
        /// </summary>
        protected internal int ebv;
        /// <summary>
        /// ebw and q are read only by the Action setter, where they narrow which action codes are
        /// allowed.
        /// </summary>
        protected internal bool ebw;
        protected internal bool q;
        /// <summary>
        /// True once an a(...) overload has filled the entry; NewFile reports its negation.
        /// </summary>
        protected internal bool ebx;

        /// <summary>
        /// The encryption checks test WinZip before strong encryption, so an entry with both flags
        /// gets code 3. Algorithm and key length for strong encryption are read only when that info
        /// is loaded, and otherwise stay empty and 0.
        /// </summary>
        protected internal void a(SBArcZip.TElZipArchiveDirectoryEntry entry) {
            ebj = entry.Path;
            ebk = entry.FileDateModified;
            ebl = (long)entry.FileSize;
            ebm = (long)entry.CompressedSize;
            ebn = entry.IsDirectory;
            ebp = "";
            ebq = 0;
            if (entry.Encrypted) {
                if (entry.WinZipEncryption) {
                    ebo = 3;
                    ebq = entry.WinZipAesKeySize;
                } else if (entry.StrongEncryption) {
                    ebo = 4;
                    if (entry.StrongEncryptionInfoLoaded) {
                        ebp = sbx200kf.b(entry.StrongEncryptionInfo.EncryptionAlgorithm);
                        ebq = entry.StrongEncryptionInfo.KeyLength;
                    }
                } else {
                    ebo = 2;
                }
            } else {
                ebo = 1;
            }
            ebr = entry.Signed;
            ebs = entry.SignatureCount;
            ebx = true;
        }

        /// <summary>
        /// TAR entries get fixed values: code 1, no algorithm, key length 0 and unsigned.
        /// </summary>
        protected internal void a(SBArcTar.TElTarArchiveDirectoryEntry entry) {
            ebj = entry.Path;
            ebk = entry.FileDateModified;
            ebl = (long)entry.FileSize;
            ebm = (long)entry.CompressedSize;
            ebn = entry.IsDirectory;
            ebo = 1;
            ebp = "";
            ebq = 0;
            ebr = false;
            ebs = 0;
            ebx = true;
        }

        /// <summary>
        /// GZip attributes give no compressed size or directory flag, so those become 0 and false.
        /// </summary>
        protected internal void a(SBArcGZip.TElGZipFileAttributes attributes) {
            ebj = attributes.FileName;
            ebk = attributes.ModifyTime;
            ebl = attributes.FileSize;
            ebm = 0;
            ebn = false;
            ebo = 1;
            ebp = "";
            ebq = 0;
            ebr = false;
            ebs = 0;
            ebx = true;
        }

        /// <summary>
        /// BZip2 supplies no stored name, so the path comes from archiveName. A name containing
        /// ".bz2" is cut there, and ".extracted" is added when no extension remains; an empty name
        /// gives "temp.extracted". Example: "notes.bz2" becomes "notes.extracted". Size and time
        /// are not set here.
        /// </summary>
        protected internal void a(SBArcBZip2.TElBZip2Reader reader, string archiveName) {
            int position;
            if (SBStrUtils.__Global.StringIsEmpty(archiveName)) {
                ebj = "temp.extracted";
            } else {
                position = SBStrUtils.__Global.StringIndexOf(archiveName, ".bz2");
                if (position > 0) {
                    ebj = SBStrUtils.__Global.StringRemove(archiveName, position);
                } else {
                    ebj = archiveName;
                }
                if (SBStrUtils.__Global.SBExtractFileExt(ebj) == "") {
                    ebj = ebj + ".extracted";
                }
            }
            ebm = reader.CompressedSize;
            ebn = false;
            ebo = 1;
            ebp = "";
            ebq = 0;
            ebr = false;
            ebs = 0;
            ebx = true;
        }

        /// <summary>
        /// Returns true at once when ebu is not 0. Otherwise it returns false without a local path.
        /// Otherwise it returns true only when the local file's time is after the archived time.
        /// Example: archived 10:00 and local 10:05 give true; local 09:00 gives false.
        /// </summary>
        protected internal bool c() {
            SBDiskFSAdapter.TElDiskFileSystemAdapter adapter;
            System.DateTime createTime, modifyTime, accessTime, empty;
            empty = new DateTime();
            createTime = empty;
            empty = new DateTime();
            modifyTime = empty;
            empty = new DateTime();
            accessTime = empty;
            bool result = true;
            if (ebu != 0) {
                return result;
            }
            if (SBStrUtils.__Global.StringIsEmpty(l)) {
                result = false;
                return result;
            }
            // The disk is read only while ebt is still empty. A failed read leaves it empty, and
            // the comparison below then decides.
            if (SBUtils.__Global.IsEmptyDateTime(ebt)) {
                adapter = new SBDiskFSAdapter.TElDiskFileSystemAdapter();
                try {
                    if (adapter.FileGetTimes(l, ref createTime, ref modifyTime, ref accessTime) == 0) {
                        ebt = modifyTime;
                    }
                } finally {Object holder = adapter; sbx200jo.a(ref holder); adapter = (SBDiskFSAdapter.TElDiskFileSystemAdapter)holder;}
            }
            if (!SBUtils.__Global.DateTimeAfter(ebt, ebk)) {
                result = false;
            }
            return result;
        }

        /// <summary>
        /// Entries loaded from an archive get action 3 written directly, skipping the Action
        /// setter's checks and cascade. Other entries are removed from the owner, with akq raised
        /// during the removal and cleared in finally even if Remove throws.
        /// </summary>
        protected internal void e() {
            if (ebx) {
                ebv = 3;
            } else {
                if (ebi != null) {
                    ebi.akq = true;
                    try {
                        ebi.Remove(this);
                    } finally {ebi.akq = false;}
                }
            }
        }

        /// <summary>
        /// Returns a fresh default entry; copying the fields is left to j.
        /// </summary>
        public override sbx200hl i() {
            sbx200hl copy = new sbx200hq();
            return copy;
        }

        /// <summary>
        /// Copies every field, including the owner reference ebi, so the copy points at the same
        /// collection. A source of another type first goes to sbx200jo.c().
        /// </summary>
        public override void j(sbx200hl source) {
            if (!(source is sbx200hq)) {
                sbx200jo.c();
            }
            ebi = (source as sbx200hq).ebi;
            ebj = (source as sbx200hq).ebj;
            ebk = (source as sbx200hq).ebk;
            ebl = (source as sbx200hq).ebl;
            ebm = (source as sbx200hq).ebm;
            ebn = (source as sbx200hq).ebn;
            ebo = (source as sbx200hq).ebo;
            ebp = (source as sbx200hq).ebp;
            ebq = (source as sbx200hq).ebq;
            ebr = (source as sbx200hq).ebr;
            ebs = (source as sbx200hq).ebs;
            l = (source as sbx200hq).l;
            ebt = (source as sbx200hq).ebt;
            ebu = (source as sbx200hq).ebu;
            ebv = (source as sbx200hq).ebv;
            ebw = (source as sbx200hq).ebw;
            q = (source as sbx200hq).q;
            ebx = (source as sbx200hq).ebx;
        }

        public string f() {
            string folder = SBStrUtils.__Global.ZipPathCutLastComponent(ebj);
            return folder;
        }

        public string g() {
            string name = SBStrUtils.__Global.ZipPathLastComponent(ebj);
            return name;
        }

        /// <summary>
        /// Renaming keeps the folder and replaces only the last component. A name that StringEquals
        /// reports equal to the current one does nothing, even for archived entries. Any other name
        /// on an archived entry goes to sbx200jo.b.
        /// </summary>
        public void a(string fileName) {
            sbx200hq self = this;
            if (!SBStrUtils.__Global.StringEquals(fileName, self.g(), true)) {
                if (ebx) {
                    sbx200jo.b(0x00100004, "Cannot modify file in archive");
                } else {
                    ebj = SBStrUtils.__Global.ZipPathConcatenate(self.f(), fileName);
                }
            }
        }

        public string h() {
            string path = ebj;
            return path;
        }

        /// <summary>
        /// MTime is formatted from ebk by sbx200jo.d and parsed back by sbx200jo.w in b(string).
        /// </summary>
        public string j() {
            string time = sbx200jo.d(ebk);
            return time;
        }

        /// <summary>
        /// Refused for archived entries, as renaming is.
        /// </summary>
        public void b(string time) {
            if (ebx) {
                sbx200jo.b(0x00100004, "Cannot modify file in archive");
            } else {
                ebk = sbx200jo.w(time);
            }
        }

        public long k() {
            long size = ebl;
            return size;
        }

        public long m() {
            long size = ebm;
            return size;
        }

        public bool n() {
            bool directory = ebn;
            return directory;
        }

        public bool o() {
            bool newFile = !ebx;
            return newFile;
        }

        public int p() {
            int encryptionType = ebo;
            return encryptionType;
        }

        public string r() {
            string algorithm = ebp;
            return algorithm;
        }

        public int s() {
            int keyLength = (int)ebq;
            return keyLength;
        }

        public bool t() {
            bool signed = ebr;
            return signed;
        }

        public int u() {
            int count = ebs;
            return count;
        }

        public string v() {
            string localPath = l;
            return localPath;
        }

        public void c(string localPath) {
            l = localPath;
        }

        public int w() {
            int source = ebu;
            return source;
        }

        /// <summary>
        /// Accepts only 0, 1 or 2; other values go to sbx200jo.b before the assignment.
        /// </summary>
        public void a([sbx200jl("FileDataSource")] int source) {
            int value = source;
            bool supported;
            supported = (source == 0) || (source == 1) || (source == 2);
            if (!supported) {
                sbx200jo.b(0x02700004, "Unsupported source");
            }
            ebu = source;
        }

        public int x() {
            int action = ebv;
            return action;
        }

        /// <summary>
        /// Checks the range 0 to 5. When ebw is set it applies more limits: with q set, 0 to 3 are
        /// rejected; without q, 4 and 5 are rejected, and so are 1 to 3 for entries not from an
        /// archive. Example: ebw set, q clear, new entry: only 0 passes.
        /// </summary>
        public void b([sbx200jl("ArchiveActionType")] int action) {
            int index, value;
            value = action;
            bool supported;
            supported = (value == 0) || (value == 1) || (value == 2) || (value == 3) || (value == 4) || (value == 5);
            if (!supported) {
                sbx200jo.b(0x02700005, "Unsupported action");
            }
            if (ebw) {
                bool deniedWithFlag;
                if (q) {
                    value = action;
                    deniedWithFlag = (value == 0) || (value == 1) || (value == 2) || (value == 3);
                } else {
                    deniedWithFlag = false;
                }
                if (deniedWithFlag) {
                    sbx200jo.b(0x02700005, "Unsupported action");
                }
                bool deniedWithoutFlag;
                if (!q) {
                    value = action;
                    deniedWithoutFlag = (value == 4) || (value == 5);
                } else {
                    deniedWithoutFlag = false;
                }
                if (deniedWithoutFlag) {
                    sbx200jo.b(0x02700005, "Unsupported action");
                }
                bool deniedForNewFile;
                if ((!q) && (!ebx)) {
                    value = action;
                    deniedForNewFile = (value == 1) || (value == 2) || (value == 3);
                } else {
                    deniedForNewFile = false;
                }
                if (deniedForNewFile) {
                    sbx200jo.b(0x02700005, "Unsupported action");
                }
            }
            // Only a real change is stored. Only a directory with an owner that moves to action 3
            // cascades, and the cascade is skipped while the owner's akq flag is raised by e().
            if (ebv != action) {
                ebv = action;
                if ((action == 3) && ebn && (!(ebi == null))) {
                    if (ebi.akq) {
                        return ;
                    }
                    // Every entry whose path starts with this path plus a normalized separator
                    // gets e(). A non-archived entry is then removed, so index steps back one and
                    // the increment revisits the slot that shifted in. Example: entries 4 and 5
                    // both match and 4 is new; after removal the loop checks index 4 again.
                    for (index = 0; index < ebi.Count; index++) {
                        if (SBStrUtils.__Global.StringStartsWith(ebi.a(index).Path, SBStrUtils.__Global.ZipPathNormalizeSlashes(ebj + "\\"))) {
                            int next = index;
                            if (!ebi.a(index).ebx) {
                                next--;
                            }
                            ebi.a(index).e();
                            index = next;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// New entries start with action 1, data source 0, encryption code 0, empty times and ebx
        /// false, so they count as new until an a(...) overload fills them.
        /// </summary>
        public sbx200hq() {
            ebi = null;
            ebj = "";
            ebk = SBUtils.__Global.EmptyDateTime();
            ebl = 0;
            ebm = 0;
            ebn = false;
            ebo = 0;
            ebp = "";
            ebq = 0;
            ebr = false;
            ebs = 0;
            l = "";
            ebt = SBUtils.__Global.EmptyDateTime();
            ebu = 0;
            ebv = 1;
            ebw = false;
            q = false;
            ebx = false;
        }

        public override void cj() {
            base.cj();
        }

        public string Path {
            get {sbx200hq self = this; return self.h();}
        }
        public string Folder {
            get {sbx200hq self = this; return self.f();}
        }
        /// <summary>
        /// The FileName and MTime setters go through the archived-entry checks in a(string) and
        /// b(string).
        /// </summary>
        public string FileName {
            get {sbx200hq self = this; return self.g();}
            set {sbx200hq self = this; self.a(value);}
        }
        public string MTime {
            get {sbx200hq self = this; return self.j();}
            set {sbx200hq self = this; self.b(value);}
        }
        public long Size {
            get {sbx200hq self = this; return self.k();}
        }
        public long CompressedSize {
            get {sbx200hq self = this; return self.m();}
        }
        public bool Directory {
            get {sbx200hq self = this; return self.n();}
        }
        public bool NewFile {
            get {sbx200hq self = this; return self.o();}
        }
        [sbx200jl("ArchiveEncryptionType")]
        public int EncryptionType {
            get {sbx200hq self = this; return self.p();}
        }
        public string EncryptionAlgorithm {
            get {sbx200hq self = this; return self.r();}
        }
        public int EncryptionKeyLength {
            get {sbx200hq self = this; return self.s();}
        }
        public bool Signed {
            get {sbx200hq self = this; return self.t();}
        }
        public int SignatureCount {
            get {sbx200hq self = this; return self.u();}
        }
        public string LocalPath {
            get {sbx200hq self = this; return self.v();}
            set {sbx200hq self = this; self.c(value);}
        }
        [sbx200jl("FileDataSource")]
        public int DataSource {
            get {sbx200hq self = this; return self.w();}
            set {sbx200hq self = this; self.a(value);}
        }
        [sbx200jl("ArchiveActionType")]
        public int Action {
            get {sbx200hq self = this; return self.x();}
            set {sbx200hq self = this; self.b(value);}
        }
    }
}
