namespace SBSharedResource
{
    using global::System;
    using global::SBUtils;
    using global::SBTypes;
    using global::SBStringUtils;

    using global::System.Threading;

    /// <summary>
    /// Read/write lock interface built on Monitor over this object. Readers and writers take the
    /// same exclusive lock, so reads do not run concurrently.
    /// </summary>
    public class TElSharedResource : SBBaseClasses.TSBDisposableBase
    {
        private Boolean FEnabled;

        public TElSharedResource()
            : base()
        {
            this.FEnabled = true;
            
        }

        public override void Destroy()
        {
            base.Destroy();
        }

        public void WaitToRead()
        { 
            // Enabled must not change while the lock is held, since Done checks it again and enter
            // and exit calls must pair.
            if (!Enabled)
            {
                return;
            }

            // Monitor is reentrant: the same thread may enter again, and each enter needs its own
            // Done.
            Monitor.Enter(this);
        }

        public void WaitToWrite()
        {
            if (!Enabled)
            {
                return;
            }

            Monitor.Enter(this);
        }

        public void Done()
        { 
            if (!Enabled)
            {
                return;
            }

            Monitor.Exit(this);
        }

        // Indicates whether the resource is enabled.
        // \details By default the shared resource is enabled, i.e. it provides
        // proper synchronization. You can disable it by setting TElSharedResource.Enabled
        // to False. A disabled resource is useful when synchronization must be
        // turned off.
        public Boolean Enabled
        {
            get { return FEnabled; }

            set { FEnabled = value; }
        }
    }
}
