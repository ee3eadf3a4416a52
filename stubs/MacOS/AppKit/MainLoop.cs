// Stand-in for the macOS API: the main-thread run loop of the application (work items and typed user input).
using System;
using System.Collections.Concurrent;
using System.Runtime.ExceptionServices;
using System.Threading;

namespace AppKit
{
    /// <summary>
    /// The main thread runs queued work (BeginInvokeOnMainThread/InvokeOnMainThread) and the commands
    /// typed on standard input, one at a time, until the application terminates.
    /// </summary>
    internal static class MainLoop
    {
        static readonly BlockingCollection<Action> queue = new BlockingCollection<Action>();
        static Thread mainThread;
        static volatile bool stopped;

        internal static bool Stopped => stopped;

        internal static bool Running => mainThread != null && !stopped;

        internal static bool IsMainThread => mainThread == null || Thread.CurrentThread == mainThread;

        internal static void Start()
        {
            mainThread = Thread.CurrentThread;
            stopped = false;
        }

        internal static void Stop()
        {
            stopped = true;
            queue.Add(() => { });
        }

        internal static void BeginInvoke(Action action)
        {
            queue.Add(action);
        }

        /// <summary>Runs the action on the main thread and waits for it (at once when already there).</summary>
        internal static void Invoke(Action action)
        {
            if (IsMainThread || stopped)
            {
                action();
                return;
            }
            Exception error = null;
            using (var done = new ManualResetEventSlim())
            {
                queue.Add(() =>
                {
                    try { action(); }
                    catch (Exception ex) { error = ex; }
                    finally { done.Set(); }
                });
                done.Wait();
            }
            if (error != null)
                ExceptionDispatchInfo.Capture(error).Throw();
        }

        /// <summary>
        /// Runs queued work until the application stops or the condition holds (a modal alert or menu
        /// runs a nested loop this way). An exception escaping a work item ends the application, as an
        /// unhandled exception on the main thread does on macOS.
        /// </summary>
        internal static void Run(Func<bool> until)
        {
            Interlocked.Increment(ref depth);
            try
            {
                RunLoop(until);
            }
            finally
            {
                Interlocked.Decrement(ref depth);
            }
        }

        static int depth;

        /// <summary>A modal alert runs a nested loop.</summary>
        internal static bool InModal => Volatile.Read(ref depth) > 1;

        static void RunLoop(Func<bool> until)
        {
            while (!stopped && (until == null || !until()))
            {
                Action action;
                if (!queue.TryTake(out action, 200))
                    continue;
                try
                {
                    action();
                }
                catch (Exception ex)
                {
                    stopped = true;
                    Console.Error.WriteLine("Unhandled exception on the main thread:");
                    ExceptionDispatchInfo.Capture(ex).Throw();
                }
            }
        }
    }
}
