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
        /// The worker skips Execute entirely if Terminate was called before it started. Executed is
        /// set to true just before Execute runs.
        /// </summary>
        private void ThreadFunc(){
            if (!Terminated) {
                try{
                    FExecuted = true;
                    Execute();
                }catch (System.Exception E) {
                    // An exception is rethrown only when the default handler asks for it, and
                    // otherwise it is swallowed on the worker.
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
        /// Synchronize calls the method directly on the current thread and does not marshal it to
        /// any other thread.
        /// </summary>
        protected void Synchronize(TThreadMethod AMethod){
            AMethod.Invoke();
        }

        public TElThread(bool CreateSuspended){
            FTerminated = false;
            FExecuted = false;
            // The task is created but not started, so a suspended instance needs exactly one
            // Resume, because starting a task twice throws.
            FThread = new System.Threading.Tasks.Task(ThreadFunc);
            if (!CreateSuspended) {
                FThread.Start();
            }
        }

        public void Resume(){
            FThread.Start();
        }

        /// <summary>
        /// Terminate only sets a flag. Execute has to poll Terminated itself in order to stop.
        /// </summary>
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

/// <summary>
/// A queued outgoing datagram, linked with its neighbours in a doubly linked list.
/// </summary>
public class sbx200m8 : sbx200s{
    private string FAddr;
    private byte[] FData;
    private sbx200m8 FNext;
    private int FPort;
    private sbx200m8 FPrev;

    /// <summary>
    /// Creates a datagram holding a copy of the given part of the buffer.
    /// </summary>
    public sbx200m8(string addr, int port, byte[] buffer, int offset, int count){
        FAddr = addr;
        // The datagram keeps its own copy of the bytes, so the caller may reuse its buffer
        // afterwards.
        SBUtils.__Global.SetLength(ref FData, count);
        sbx200jo.a(buffer, offset, FData, 0, count);
        FNext = null;
        FPort = port;
        FPrev = null;
    }

    public override void cj(){
        FNext = null;
        FPrev = null;
        base.cj();
    }

    /// <summary>
    /// This method removes the datagram from its list by joining its neighbours, and it does
    /// nothing if the datagram is not linked.
    /// </summary>
    public void c(){
        if ((FPrev is object)) {
            FPrev.FNext = FNext;
        }
        if ((FNext is object)) {
            FNext.FPrev = FPrev;
        }
        FNext = null;
        FPrev = null;
    }

    /// <summary>
    /// This method first takes the datagram out of any list it is in and then links it after prev.
    /// The old successor of prev is not re-linked to this datagram.
    /// </summary>
    public void a(sbx200m8 prev){
        if ((FPrev is object) || (FNext is object)) {
            this.c();
        }
        if ((prev is object)) {
            FPrev = prev;
            prev.FNext = this;
        }
    }

    public string Addr{
        get { return FAddr;}
    }

    public byte[] Data{
        get { return FData;}
    }

    public sbx200m8 Next{
        get { return FNext;}
    }

    public int Port{
        get { return FPort;}
    }

    public sbx200m8 Prev{
        get { return FPrev;}
    }
}
