/*
 * A counting semaphore: Release adds permits and sets a manual-reset event while any remain, and
 * Wait blocks on that event and then takes one permit under the lock FCS. Wait resets the event
 * when it takes the last permit.
 */
namespace SBSharedResource
{
    using global::System;
    using global::SBUtils;
    using global::SBTypes;
    using global::SBStringUtils;

    using global::System.Threading;

    public class TElSemaphore : SBBaseClasses.TSBDisposableBase
    {
        private Object FCS;
        private ManualResetEvent FEvent;
        private int FCount;

        public TElSemaphore()
            : base()
        {
            this.FCS = new Object();
            this.FEvent = new ManualResetEvent(false);
            this.FCount = 0;
        }

        public override void Destroy()
        {
            object __temp1 = (object)FEvent;
            SBUtils.__Global.FreeAndNil(ref __temp1);
            FEvent = (ManualResetEvent)__temp1;

            SBUtils.__Global.FreeAndNil(ref FCS);
            base.Destroy();
        }

        public void Wait()
        {
            bool finish = false;

            // The event can wake several waiters for one permit; a waiter that finds the count
            // already at zero loops back and waits again.
            while (!finish)
            {
                FEvent.WaitOne();

                Monitor.Enter(FCS);
                try 
                {
                    if (FCount > 0)
                    {
                        FCount--;

                        if (FCount == 0)
                        {
                            FEvent.Reset();
                        }

                        finish = true;
                    }
                }
                finally
                {
                    Monitor.Exit(FCS);
                }
            }
        }

        public void Release(int Count)
        {
            Monitor.Enter(FCS);

            try
            {
                // Count is added as given, e.g. a count of 0 plus Release(2) gives 2 and sets the
                // event, so two Wait calls can pass before it is reset.
                FCount = FCount + Count;

                if (FCount > 0)
                {
                    FEvent.Set();
                }
            }
            finally
            {
                Monitor.Exit(FCS);
            }
        }

        public int Count
        {
            get { return FCount; }
        }
    }
}
