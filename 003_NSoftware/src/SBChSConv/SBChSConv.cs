/*
 * Pools reusable string streams and describes charset entries. The base pool keeps a free list and
 * an occupied list, both changed only while FCS is held. Acquiring takes the last free stream or
 * makes a new one through the virtual CreateUnderlyingStream. Releasing clears the stream and
 * moves it back to the free list. The ANSI and wide pools override only creation and add typed
 * wrappers, and Destroy disposes streams in both lists before freeing the lists and FCS.
 */
namespace SBChSConv {
    using SBBaseClasses;
    using SBChSConvASCIIUTF8;
    using SBChSConvBase;
    using SBChSConvCyrillic;
    using SBChSConvExt;
    using SBConstants;
    using SBDataStruct;
    using SBLists;
    using SBMemoryStream;
    using SBSharedResource;
    using SBStringStream;
    using SBTypes;
    using SBUtils;
    using System;

    internal class TPlAnsiStringStreamPool : SBChSConv.TPlCustomStringStreamPool
    {
        protected override TPlCustomStringStream CreateUnderlyingStream() {
            TPlCustomStringStream ret = new TPlAnsiStringStream();
            return ret;
        }

        public TPlAnsiStringStream AcquireStream() {
            TPlAnsiStringStreamPool _this = this;
            // The as-cast would give null for a stream of another type. This pool's
            // CreateUnderlyingStream makes only TPlAnsiStringStream, so acquired streams always
            // have that type.
            TPlAnsiStringStream ret = _this.InternalAcquireStream() as TPlAnsiStringStream;
            return ret;
        }

        public void ReleaseStream(TPlAnsiStringStream Stream) {
            TPlAnsiStringStreamPool _this = this;
            _this.InternalReleaseStream(Stream);
        }

        public TPlAnsiStringStreamPool() : base() {
        }
    }

    internal class TPlCustomStringStreamPool : SBBaseClasses.TSBDisposableBase
    {
        /// <summary>
        /// Every read or change of the two lists happens between WaitToWrite and Done, with Done in
        /// a finally block.
        /// </summary>
        protected SBSharedResource.TElSharedResource FCS;
        /// <summary>
        /// Between acquire and Destroy, a stream created by the pool sits in exactly one of these
        /// lists: FFreeStreams holds cleared streams ready for reuse, and FOccupiedStreams holds
        /// streams handed out and not yet released.
        /// </summary>
        protected SBLists.ArrayList FFreeStreams;
        protected SBLists.ArrayList FOccupiedStreams;
        protected TPlCustomStringStream InternalAcquireStream() {
            FCS.WaitToWrite();
            TPlCustomStringStream ret;
            try {
                if (FFreeStreams.Count > 0)
                {
                    // This takes the most recently released stream from the end of the list, so no
                    // items shift. With 3 free streams, index 2 is returned and 2 remain.
                    ret = FFreeStreams[FFreeStreams.Count - 1] as TPlCustomStringStream;
                    FFreeStreams.RemoveAt(FFreeStreams.Count - 1);
                    FOccupiedStreams.Add(ret);
                }
                else
                { 
                    // When the free list is empty, the pool grows by one stream from the virtual
                    // factory, so the subclass decides the concrete type.
                    ret = CreateUnderlyingStream();
                    FOccupiedStreams.Add(ret);
                } // else
            }
            finally {
                // Done sits in finally so FCS is let go even if CreateUnderlyingStream throws.
                FCS.Done();
            } // finally
          return ret;
        }

        protected void InternalReleaseStream(TPlCustomStringStream Stream) {
            int i;
            FCS.WaitToWrite();
            try {
            i = FOccupiedStreams.IndexOf(Stream);
                // A stream the pool never handed out, or one already released, gives -1 and is
                // ignored. So a double release never adds a stream to the free list twice.
                if (i >= 0)
                {
                    // Clearing on release means the next caller to acquire this stream gets it
                    // empty.
                    Stream.Clear();
                    FOccupiedStreams.RemoveAt(i);
                    FFreeStreams.Add(Stream);
                } // if
            }
            finally {
                FCS.Done();
            } // finally
        }

        /// <summary>
        /// The base factory makes a plain stream, and the typed pools override it.
        /// </summary>
        protected virtual TPlCustomStringStream CreateUnderlyingStream() {
            TPlCustomStringStream ret = new TPlCustomStringStream();
            return ret;
        }

        public TPlCustomStringStreamPool() : base() {
            FCS = new SBSharedResource.TElSharedResource();
            FFreeStreams = new SBLists.ArrayList();
            FOccupiedStreams = new SBLists.ArrayList();
        }

        public override void Destroy() {
            int i;
            FCS.WaitToWrite();
            try {
            // The loop visits indexes 0 to Count-1, and the if skips an empty list. With Count 3,
            // last goes from 2 to 3 and i takes 0, 1 and 2.
            int last = FFreeStreams.Count - 1;
            i = 0;
            if (i <= last)
            { 
                last ++;
                do  {
                    (FFreeStreams[i] as TPlCustomStringStream).Dispose();
                    i ++;
                } while (i != last);
            } // if
            // Streams still held by callers are disposed here too.
            last = FOccupiedStreams.Count - 1;
            i = 0;
            if (i <= last)
            { 
                last ++;
                do  {
                    (FOccupiedStreams[i] as TPlCustomStringStream).Dispose();
                    i ++;
                } while (i != last);
            } // if
            }
            finally {
                FCS.Done();
            } // finally
            // FreeAndNil takes an object by ref, so each field goes through a local and is cast
            // back afterwards.
            object obj = FFreeStreams;
            SBUtils.__Global.FreeAndNil(ref obj);
            FFreeStreams = (SBLists.ArrayList) obj;
            obj = FOccupiedStreams;
            SBUtils.__Global.FreeAndNil(ref obj);
            FOccupiedStreams = (SBLists.ArrayList) obj;
            obj = FCS;
            SBUtils.__Global.FreeAndNil(ref obj);
            FCS = (SBSharedResource.TElSharedResource) obj;
        }
    }

    internal class TPlWideStringStreamPool : SBChSConv.TPlCustomStringStreamPool
    {
        protected override TPlCustomStringStream CreateUnderlyingStream() {
            TPlCustomStringStream ret = new TPlWideStringStream();
            return ret;
        }

        public TPlWideStringStream AcquireStream() {
            TPlWideStringStreamPool _this = this;
            // As with the ANSI pool, the override makes only TPlWideStringStream, so the cast
            // yields the typed stream.
            TPlWideStringStream ret = _this.InternalAcquireStream() as TPlWideStringStream;
            return ret;
        }

        public void ReleaseStream(TPlWideStringStream Stream) {
            TPlWideStringStreamPool _this = this;
            _this.InternalReleaseStream(Stream);
        }

        public TPlWideStringStreamPool() : base() {
        }
    }

    internal class TPlCharsetInfo
    {
        internal string fAliases;
        internal string fCategory;
        internal SBChSConvBase.TCharsetCreateProc fCreateProc;
        internal string fDescription;
        internal SBChSConvBase.TPlCharset.MetaClass fHandle;
        internal string fName;

        public string Aliases
        {
            get { return fAliases; }
            set { fAliases = value; }
        }

        public string Category
        {
            get { return fCategory; }
            set { fCategory = value; }
        }
        /// <summary>
        /// Adding a handler combines delegates, so adding the same one twice makes it run twice.
        /// Remove takes off one matching occurrence.
        /// </summary>
        public event SBChSConvBase.TCharsetCreateProc CreateProc {
            add { fCreateProc = System.Delegate.Combine(fCreateProc, value) as SBChSConvBase.TCharsetCreateProc; }
            remove { fCreateProc = System.Delegate.Remove(fCreateProc, value) as SBChSConvBase.TCharsetCreateProc; }
        }

        public string Description
        {
            get { return fDescription; }
            set { fDescription = value; }
        }

        public SBChSConvBase.TPlCharset.MetaClass Handle
        {
            get { return fHandle; }
            set { fHandle = value; }
        }

        public string Name
        {
            get { return fName; }
            set { fName = value; }
        }
    }

    public class Unit : __Global
    {
    }

}
