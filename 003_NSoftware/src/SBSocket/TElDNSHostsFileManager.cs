/*
 * Resolves host names from /etc/hosts, keeping its mappings in memory as name=address strings.
 * Each Resolve call first asks UpdateNeeded whether the file's size or write time has changed and,
 * if so, rereads the file with LoadEntries; the lookup then reads the list inside the shared
 * resource's WaitToRead/Done pair. TElSharedResource takes the same monitor for reading and
 * writing, so a reload and a lookup never overlap while it is enabled. The name localhost is
 * answered with loopback addresses and never reaches the file. Destroy clears the global
 * G_DNSHostsFileManager reference if it points at this instance, then frees its own objects.
 */
namespace SBSocket
{
    using global::System;
    using global::SBUtils;
    using global::SBTypes;
    using global::SBSharedResource;
    using global::SBStringUtils;

    using global::System.Threading;

    using global::System.Net.Sockets;
    using global::System.Net;

    using System.IO;


    using SBStringList;

    public class TElDNSHostsFileManager : SBBaseClasses.TSBDisposableBase
    {
        protected internal TElStringList FHostsEntries;
        protected internal TElSharedResource FSynchronizer;
        protected internal String FHostFilePath;
        protected internal DateTime FLastFileTime;
        protected internal UInt64 FLastFileSize;


        /// <summary>
        /// Returns true only when the file exists and its size or last write time differs from the
        /// stored pair, and stores the new pair at once so the next call returns false until the
        /// file changes again. A missing file or an exception while reading its info returns false,
        /// so the entries already loaded stay in use.
        /// </summary>
        protected internal bool UpdateNeeded()
        {
            UInt64 FileSize;
            DateTime FileTime;
            bool result = false;

            if (!File.Exists(FHostFilePath))
            {
                return result;
            }

            try
            {
                FileInfo fileInfo = new FileInfo(FHostFilePath);
                FileSize = (UInt64)fileInfo.Length;
                FileTime = fileInfo.LastWriteTime;

                if (!FileTime.Equals(FLastFileTime) || (FileSize != FLastFileSize))
                {
                    result = true;
                    FLastFileSize = FileSize;
                    FLastFileTime = FileTime;
                }
            }
            catch (Exception)
            {
            }

            return result;
        }


        /// <summary>
        /// Reads the whole file as text and rebuilds FHostsEntries with one name=address entry for
        /// each host name on each line. If the file cannot be opened or read, it returns before the
        /// list is cleared, keeping the old entries, and the outer finally still releases the lock.
        /// </summary>
        protected internal void LoadEntries()
        {
            TElStringList sourceEntries;
            TElStringList tokens;
            TElStringTokenizer tokenizer;
            
            byte[] content = null;

            sourceEntries = new TElStringList();

            tokenizer = new TElStringTokenizer();
            // Fields are split on spaces and tabs, and empty tokens are dropped, so a run of
            // blanks acts as one separator.
            tokenizer.Delimiters = " \t";
            tokenizer.TrimSpaces = true;
            tokenizer.ReturnEmptyTokens = false;

            // The write lock covers the file read as well as the rebuild.
            FSynchronizer.WaitToWrite();

            try
            {
                try
                {
                    
                    FileStream hf = new FileStream(FHostFilePath, FileMode.Open, FileAccess.Read, FileShare.Read);

                    try
                    {
                        SBUtils.__Global.SetLength(ref content, (int)hf.Length);
                        hf.Read(content, 0, content != null ? content.Length : 0);
                        sourceEntries.Text = SBUtils.__Global.StringOfBytes(content);
                    }
                    finally
                    {
                        object __temp1 = (object)hf;
                        SBUtils.__Global.FreeAndNil(ref __temp1);
                        hf = (FileStream)__temp1;

                        SBUtils.__Global.ReleaseArray(ref content);
                    }
                }
                catch (Exception)
                {
                    return;
                }
            
                FHostsEntries.Clear();

                tokens = new TElStringList();

                try
                {
                    for (int i = 0; i <= (sourceEntries.Count - 1); i++)
                    {
                        tokens.Clear();

                        String entry = SBStrUtils.__Global.StringTrim(sourceEntries[i]);
                        char fChar = entry.Length > 0 ? entry[0] : '\0';

                        // Empty lines and lines whose first non-blank character is '#' are
                        // skipped.
                        if ((entry != "") && (fChar != '#'))
                        {
                            tokenizer.SourceString = entry;
                            tokenizer.GetAll(tokens);

                            if (tokens.Count > 1)
                            {
                                for (int j = 1; j <= (tokens.Count - 1); j++)
                                {
                                    try
                                    {
                                        // Only the name is lowered, which matches the lowered key
                                        // used by both Resolve overloads; the address keeps its
                                        // case.
                                        FHostsEntries.Add(SBStrUtils.__Global.StringToLower(tokens[j]) + "=" + tokens[0]);
                                    }

                                    catch (Exception)
                                    {

                                    }
                                }
                            }
                        }
                    }
                }
                finally
                {
                    object __temp1 = (object)tokens;
                    SBUtils.__Global.FreeAndNil(ref __temp1);
                    tokens = (TElStringList)__temp1;
                }
            }
            finally
            {
                object __temp2 = (object)sourceEntries;
                SBUtils.__Global.FreeAndNil(ref __temp2);
                sourceEntries = (TElStringList)__temp2;

                object __temp3 = (object)tokenizer;
                SBUtils.__Global.FreeAndNil(ref __temp3);
                tokenizer = (TElStringTokenizer)__temp3;

                FSynchronizer.Done();
            }
        }

        protected internal void UpdateHostFilePath()
        {
            FHostFilePath = @"/etc/hosts";
        }

        public TElDNSHostsFileManager()
            : base()
        {
            this.FSynchronizer = new TElSharedResource();
            this.FHostsEntries = new TElStringList();
            // A size no real file will match, so the first UpdateNeeded call reports a change and
            // triggers the first load.
            FLastFileSize = UInt64.MaxValue;
            UpdateHostFilePath();
        }

        public override void Destroy()
        {
            // The global lock guards the shared G_DNSHostsFileManager reference while it is
            // compared and cleared.
            SBUtils.__Global.AcquireGlobalLock();

            if (SBSocket.__Global.G_DNSHostsFileManager == this)
            {
                SBSocket.__Global.G_DNSHostsFileManager = null;
            }

            SBUtils.__Global.ReleaseGlobalLock();
            object __temp1 = (object)FSynchronizer;
            SBUtils.__Global.FreeAndNil(ref __temp1);
            this.FSynchronizer = (TElSharedResource)((TElSharedResource)__temp1);
            object __temp2 = (object)FHostsEntries;
            SBUtils.__Global.FreeAndNil(ref __temp2);
            this.FHostsEntries = (TElStringList)((TElStringList)__temp2);
            base.Destroy();
        }

        public String Resolve(String HostName, TElIPAddressVersionPreference VersionPreference = TElIPAddressVersionPreference.avpNoPreference)
        {
            string lcHostName = SBStrUtils.__Global.StringToLower(HostName);

            if (lcHostName == "localhost")
            {
                return (VersionPreference == TElIPAddressVersionPreference.avpIPv6)

                           ? "::1" : "127.0.0.1";
            }

            // The check and reload run before the read lock is taken, since LoadEntries takes the
            // lock itself for writing.
            if (UpdateNeeded())
            {
                LoadEntries();
            }

            FSynchronizer.WaitToRead();

            String result;
            try
            {
                result = FHostsEntries.Value(lcHostName);
            }
            finally
            {
                FSynchronizer.Done();
            }

            return result;
        }

        /// <summary>
        /// Fills AddressList with every address mapped to the name, in file order. For "localhost"
        /// both loopback addresses are appended without clearing the list. Returns true when any
        /// address was found.
        /// </summary>
        public bool Resolve(
            String HostName,
            TElStringList AddressList,
            TElIPAddressVersionPreference VersionPreference = TElIPAddressVersionPreference.avpNoPreference)
        {
            // A null list returns false without checking or reading the file.
            if (AddressList == null)
            {
                return false;
            }

            String lcHostName = SBStrUtils.__Global.StringToLower(HostName);

            if (lcHostName == "localhost")
            {
                AddressList.Add("127.0.0.1");
                AddressList.Add("::1");
                return true;
            }

            // VersionPreference is not consulted in this overload.
            if (UpdateNeeded())
            {
                LoadEntries();
            }

            AddressList.Clear();
            FSynchronizer.WaitToRead();

            try
            {
                for (int i = 0; i <= (FHostsEntries.Count - 1); i++)
                {
                    string hostEntry = FHostsEntries[i];

                    if (SBStrUtils.__Global.StringStartsWith(hostEntry, lcHostName + "=", false))
                    {
                        hostEntry = SBStrUtils.__Global.StringSubstring(hostEntry, SBStrUtils.__Global.StringIndexOf(hostEntry, '=') + 1);
                        AddressList.Add(hostEntry);
                    }
                }
            }
            finally
            {
                FSynchronizer.Done();
            }

            return AddressList.Count > 0;
        }
    }
}
