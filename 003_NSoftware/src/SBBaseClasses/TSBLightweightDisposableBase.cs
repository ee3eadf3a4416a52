/*
 * Provides a once-only dispose pattern: Dispose and Free both run Dispose(true), which calls
 * Destroy and marks the object disposed, and then suppress finalization. FDisposed is set in a
 * finally block, so later calls do nothing even if Destroy threw. Disposing false calls
 * DestroyUnmanaged instead of Destroy; one call never runs both.
 */
using System;
namespace SBBaseClasses
{
    public class TSBLightweightDisposableBase : IDisposable
    {
        protected bool FDisposed;
        protected virtual void Dispose(bool Disposing)
        {
            if (!FDisposed)
            {
                try
                {
                    if (Disposing)
                        Destroy();
                    else
                        DestroyUnmanaged();
                }
                finally
                {
                    FDisposed = true;
                };
            };
        }
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        public TSBLightweightDisposableBase()
        {
            FDisposed = false;
        }
        public virtual void Destroy()
        {
        }
        public virtual void DestroyUnmanaged()
        {
        }
        public void Free()
        {
            Dispose();
        }
    }
}
