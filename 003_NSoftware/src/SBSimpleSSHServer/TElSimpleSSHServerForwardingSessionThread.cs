/*
 * Runs one TCP forwarding session, joining an SSH tunnel connection to a socket through the
 * built-in forwarding handler. The thread is created suspended, and InternalExecute reads
 * FConnection, so Connection should be assigned before the thread is started. While the handler
 * runs, it checks OnHandlerTerminateCheck to learn whether the thread was asked to stop. The
 * handler is freed as soon as Run returns. The socket is freed later in Cleanup, after the base
 * class has raised OnSessionTerminate.
 */
using System;
using SBUtils;
using SBSimpleServerCommon;
using SBSimpleSSHServer;


namespace SBSimpleSSHServer
{
	public class TElSimpleSSHServerForwardingSessionThread : TElCustomSessionThread
    {
        protected internal SBSSHForwardingHandlers.TElBuiltinServerTCPForwardingSSHSubsystemHandler FHandler;
        protected internal SBSSHCommon.TElSSHTunnelConnection FConnection;
        protected internal SBSocket.TElSocket FSocket;

        /// <summary>
        /// Lets the handler's run loop stop when Terminate has been called on this thread, by
        /// copying the thread's Terminated flag into the out value.
        /// </summary>
        protected internal void OnHandlerTerminateCheck(System.Object Sender, ref System.Boolean Terminate)
        {
            TElSimpleSSHServerForwardingSessionThread Self = this;
            Terminate = Self.Terminated;
        }

        protected internal override void InternalExecute()
        {
            // The handler is built on each run and is freed in the finally block below, so it only
            // lives for the duration of Run.
            FHandler = new SBSSHForwardingHandlers.TElBuiltinServerTCPForwardingSSHSubsystemHandler(FConnection, true);
            FHandler.Socket = FSocket;
            try
            {
                FHandler.OnTerminateRequest += new SBSSHHandlers.TSBSSHSubsystemHandlerTerminateRequest(OnHandlerTerminateCheck);
                FHandler.Run();
            }
            finally
            {
                FHandler.Free();
            }
        }

        /// <summary>
        /// The socket is passed in through the constructor, and this thread frees it here. A
        /// temporary object variable is used because FreeAndNil takes an object by ref. FSocket
        /// ends up null.
        /// </summary>
        protected internal override void Cleanup()
        {
            System.Object tmpObject = FSocket;
            SBUtils.__Global.FreeAndNil(ref tmpObject);
            FSocket = (SBSocket.TElSocket)tmpObject;
            base.Cleanup();
        }

        public TElSimpleSSHServerForwardingSessionThread(SBSocket.TElSocket Socket) : base(true)
        {
            FSocket = Socket;
        }

        public SBSSHCommon.TElSSHTunnelConnection Connection { get { return FConnection; } set { FConnection = value; } }
        public SBSSHForwardingHandlers.TElBuiltinServerTCPForwardingSSHSubsystemHandler Handler { get { return FHandler; } }
        public SBSocket.TElSocket Socket { get { return FSocket; } }

        public override SBThreading.TElThread.MetaClass GetMetaClass()
        {
            return TElSimpleSSHServerForwardingSessionThread.MetaClass.Instance;
        }

        public new class MetaClass : TElCustomSessionThread.MetaClass
        {
            public static readonly TElSimpleSSHServerForwardingSessionThread.MetaClass Instance;
            protected MetaClass()
            {
            }
            static MetaClass()
            {
                Instance = new TElSimpleSSHServerForwardingSessionThread.MetaClass();
            }

            public override System.Type ActualType()
            {
                return typeof(TElSimpleSSHServerForwardingSessionThread);
            }
            public System.Object @new(SBSocket.TElSocket Socket)
            {
                return new TElSimpleSSHServerForwardingSessionThread(Socket);
            }
        }
    }
}
