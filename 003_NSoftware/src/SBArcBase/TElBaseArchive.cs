/*
 * Declares the abstract base for archive components. It holds the state shared by every archive
 * format: the working stream and whether this object owns it, the open and read-only flags, the
 * root directory entry, the file share mode, and a multicast progress delegate. Concrete archives
 * supply Open and Close. Open and Close are expected to set FOpened, FIsReadOnly and FWorkStream,
 * which the read-only properties here only report. A nested MetaClass singleton gives class-level
 * access to the type.
 */
using System;
using System.IO;

namespace SBArcBase
{
    public abstract class TElBaseArchive : SBBaseClasses.TSBComponentBase
    {
        /// <summary>
        /// The stream currently being read or written. When FOwnStream is set, the archive opened
        /// this stream itself; otherwise it belongs to the caller.
        /// </summary>
        protected Stream FWorkStream;
        protected bool FOwnStream;
        protected bool FOpened;
        protected bool FIsReadOnly;
        /// <summary>
        /// Backing delegate for OnProgress. It is null while no handler is attached.
        /// </summary>
        protected SBTypes.TSBProgressEvent fwo;
        protected TElArchiveDirectoryEntry FDirectory;
        protected SBCustomFSAdapter.TSBFileShareMode FFileShareMode;
        protected bool FDisposed;
        protected SBLists.TSBDisposableObjectList FProcessingUnits;
        public abstract void Open(string FileName, bool ReadOnly);

        public abstract void Open(Stream Stream);

        public abstract void Close();
        public TElBaseArchive(SBBaseClasses.TSBComponentBase AOwner) : base()
        {
            FWorkStream = null;
            FOwnStream = false;
            FOpened = false;
            FIsReadOnly = false;
            fwo = null;
            FDirectory = null;
            // Exclusive is the default share mode until a caller assigns FileShareMode.
            FFileShareMode = SBCustomFSAdapter.TSBFileShareMode.ssmExclusive;
        }

        /// <summary>
        /// Drops the stream and directory references held here, then runs the base teardown.
        /// </summary>
        public override void Destroy()
        {
            FWorkStream = null;
            FDirectory = null;
            base.Destroy();
        }

        public bool Opened
        {
            get
            {
                return FOpened;
            }
        }

        public bool IsReadOnly
        {
            get
            {
                return FIsReadOnly;
            }
        }

        public SBCustomFSAdapter.TSBFileShareMode FileShareMode
        {
            get
            {
                return FFileShareMode;
            }

            set
            {
                FFileShareMode = value;
            }
        }

        public event SBTypes.TSBProgressEvent OnProgress
        {
            add
            {
                // Delegate.Combine treats a null fwo as empty, so attaching the first handler
                // simply stores it. Removing the last handler makes Delegate.Remove return null
                // again.
                fwo = Delegate.Combine(fwo, value) as SBTypes.TSBProgressEvent;
            }

            remove
            {
                fwo = Delegate.Remove(fwo, value) as SBTypes.TSBProgressEvent;
            }
        }

        public class MetaClass
        {
            /// <summary>
            /// Created once by the static constructor, so every call to GetMetaClass on the base
            /// class returns this same object.
            /// </summary>
            public static readonly MetaClass Instance;
            protected MetaClass()
            {
            }

            static MetaClass()
            {
                Instance = new MetaClass();
            }

            public virtual Type ActualType()
            {
                return typeof(TElBaseArchive);
            }

            /// <summary>
            /// Always throws: TElBaseArchive is abstract, so the base metaclass cannot create an
            /// instance.
            /// </summary>
            public virtual object @new(SBBaseClasses.TSBComponentBase AOwner) => throw new Exception("abstract method");
        }

        public virtual MetaClass GetMetaClass()
        {
            return MetaClass.Instance;
        }
    }
}
