/*
 * Runs a session's work on its own thread and guarantees the teardown order that follows it.
 * Execute calls the subclass's InternalExecute, then raises OnSessionTerminate, then calls
 * Cleanup. Nested finally blocks make the later steps run even when an earlier one throws.
 * MetaClass gives a shared singleton that describes the type for GetMetaClass.
 */
using System;
using SBUtils;
using SBSimpleServerCommon;

using System.Collections.Generic;

namespace SBSimpleSSHServer
{
	#region Auxilliary classes
    public abstract class TElCustomSessionThread : SBThreading.TElThread
    {
        /// <summary>
        /// Holds all subscribed handlers as one combined delegate; it is null when nobody
        /// subscribes, which Execute checks before raising it.
        /// </summary>
        protected internal SBTypes.TNotifyEvent FOnSessionTerminate;

		public event SBTypes.TNotifyEvent OnSessionTerminate
		{
            add
            {
                FOnSessionTerminate = (SBTypes.TNotifyEvent)Delegate.Combine(FOnSessionTerminate, value) as SBTypes.TNotifyEvent;
            }
            remove
            {
                FOnSessionTerminate = (SBTypes.TNotifyEvent)Delegate.Remove(FOnSessionTerminate, value) as SBTypes.TNotifyEvent;
            }
		}

        protected internal abstract void InternalExecute();

        /// <summary>
        /// Order matters: subscribers are notified while the session's resources still exist, and
        /// Cleanup releases them only afterwards, even if InternalExecute or a handler throws.
        /// </summary>
        protected override void Execute()
        {
            try
            {
                try
                {
                    InternalExecute();
                }
                finally
                {
                    if (FOnSessionTerminate != null)
                    {
                        FOnSessionTerminate((System.Object)this);
                    }
                }
            }
            finally
            {
                Cleanup();
            }
        }

        /// <summary>
        /// Does nothing here; subclasses override it to free what they own and should call the base
        /// version.
        /// </summary>
        protected internal virtual void Cleanup()
        {
        }

        public override SBThreading.TElThread.MetaClass GetMetaClass()
        {
            return TElCustomSessionThread.MetaClass.Instance;
        }

        public TElCustomSessionThread(bool CreateSuspended) : base(CreateSuspended)
        {
        }

        public new class MetaClass : SBThreading.TElThread.MetaClass
        {
            public static readonly TElCustomSessionThread.MetaClass Instance;
            protected MetaClass()
            {
            }
            static MetaClass()
            {
                Instance = new TElCustomSessionThread.MetaClass();
            }

            public override System.Type ActualType()
            {
                return typeof(TElCustomSessionThread);
            }

            /// <summary>
            /// The class is abstract, so asking its metaclass for a new instance always throws.
            /// </summary>
            public override System.Object @new(System.Boolean CreateSuspended)
            {
                throw new System.Exception("abstract method");
            }
        }
    }
	#endregion	
}
