/*
 * Holds the server's error message strings and a helper that stops every thread in a shared list.
 * TerminateThreadList signals each entry while holding a read lock, then repeatedly rereads the
 * list count until it reaches zero. It returns only after the list has become empty, so other code
 * must remove the entries.
 */
using SBUtils;

namespace SBSimpleSSHServer
{
	public class __Global
    {
        public const System.String SUnsupportedFunction = "Unsupported";
        public const System.String SSetKeyStorageError = "Cannot change KeyStorage on the active server";
        public const System.String SFailedBindSocket = "Failed to bind server socket";
        public const System.String SWrongConnectionId = "Wrong connection ID";


        internal static void TerminateThreadList(SBLists.ArrayList ThreadList, SBSharedResource.TElSharedResource Lock)
        {
            Lock.WaitToRead();
            try
            {
                System.Int32 i = 0;
                int j = ThreadList.Count - 1;
                // With an empty list, j is -1 and no entries are signalled.
                if (i <= j)
                    for (int i_1 = i;i_1 <= j; i_1++)
                    {
                        System.Object threadObj = ThreadList[i_1];
                        // Plain threads are asked to terminate and subsystem threads are aborted;
                        // entries of any other type are skipped.
                        if (threadObj is SBThreading.TElThread)
                            (threadObj as SBThreading.TElThread).Terminate();
                        else if (threadObj is SBSSHHandlers.TElSSHSubsystemThread)
                            (threadObj as SBSSHHandlers.TElSSHSubsystemThread).Abort();
                    }
            }
            finally
            {
                Lock.Done();
            }

            System.Int32 ThreadCount;
            // The lock is taken only briefly for each count and released before sleeping, so other
            // threads can change the list while this one waits.
            do
            {
                Lock.WaitToRead();
                try
                {
                    ThreadCount = ThreadList.Count;
                }
                finally
                {
                    Lock.Done();
                }
                if (ThreadCount > 0)
                    System.Threading.Thread.Sleep(1);
            } while (ThreadCount != 0);
        }
	}
}
