/*
 * Runs an overridable Execute body once on a System.Threading.Tasks.Task, which is either started
 * at construction or left waiting for Resume. Stopping is cooperative: Terminate only sets a
 * volatile flag, which ThreadFunc checks before running Execute and which Execute can poll through
 * Terminated. An exception from Execute goes to the global default handler and is rethrown on the
 * task only when that handler returns true, so WaitFor then raises it as Task.Wait does.
 */
using System;

namespace SBThreading{
    /// <summary>
    /// The TElThread class is a simple base class for work executed on a separate task. Descendants override Execute.
    /// </summary>
    public class TElThread{
        private bool FFreeOnTerminate;
        private volatile bool FExecuted;
        private volatile bool FTerminated;
        private System.Threading.Tasks.Task FThread;

        /// <summary>
        /// If Terminate was called before the task began, Execute is skipped and Executed stays
        /// false.
        /// </summary>
        private void ThreadFunc(){
            if (!Terminated) {
                try{
                    FExecuted = true;
                    Execute();
                }catch (System.Exception E) {
                    if (SBBaseClasses.__Global.DefaultExceptionHandler(E, "")) {
                        throw;
                    }
                }
            }
        }

        protected bool GetTerminated(){
            bool result;
            result = FTerminated;
            return result;
        }

        protected virtual void Execute(){}

        /// <summary>
        /// The delegate runs directly on the calling thread, with no marshalling to another thread.
        /// </summary>
        protected void Synchronize(TThreadMethod AMethod){
            AMethod.Invoke();
        }

        public TElThread(bool CreateSuspended){
            FTerminated = false;
            FExecuted = false;
            // The task is created unstarted, so Resume must be called exactly once, and only for
            // an instance created suspended, because Task.Start throws on a task that has already
            // started.
            FThread = new System.Threading.Tasks.Task(ThreadFunc);
            if (!CreateSuspended) {
                FThread.Start();
            }
        }

        public void Resume(){
            FThread.Start();
        }

        public void Terminate(){
            FTerminated = true;
        }

        public void WaitFor(){
            FThread.Wait();
        }

        public bool FreeOnTerminate{
            get { return FFreeOnTerminate;}
            set { FFreeOnTerminate = value;}
        }

        public bool Terminated{
            get { 
                return GetTerminated();
            }
        }

        public bool Executed{
            get { return FExecuted;}
        }

        public virtual TElThread.MetaClass GetMetaClass(){
            return TElThread.MetaClass.Instance;
        }

        public class MetaClass{
            public static readonly TElThread.MetaClass Instance;

            protected MetaClass(){}

            static MetaClass(){
                Instance = new TElThread.MetaClass();
            }

            public virtual Type ActualType(){
                return typeof(TElThread);
            }

            public virtual Object @new(bool CreateSuspended){
                return new TElThread(CreateSuspended);
            }
        }

    }
}
