/*
 * Provides the pieces of a simple FTPS server shown here: shared constants and error texts, an
 * exception type, a listening thread and a user list for FTPS accounts. The listening thread loops
 * until terminated, accepting sockets and passing each one to a handler that may reject it. It
 * closes any rejected or unhandled socket itself, and on exit it closes the listening socket in a
 * finally block and then raises its close event. The user list converts universal user records
 * into FTPS users by copying salt, password, base path and speed limits, and takes its write lock
 * only when updating an existing entry in place.
 */
using System;
using System.Collections;

using SBSimpleFTPSServer;
using SBFTPSServer;
using SBFTPSCommon;
using SBBaseClasses;
using SBUsers;
using SBSocket;
using SBThreading;
using SBSharedResource;
using SBSessionPool;
using SBRandom;
using SBUtils;
using SBLists;
using SBTypes;









namespace SBSimpleFTPSServer
{
    public class __Global
    {




        /// <summary>
        /// The fra group uses the distinct codes 1 to 3, while the fro group below starts at 0.
        /// </summary>
        public const int fraAuto = 1;
        public const int fraCustom = 2;
        public const int fraAbort = 3;
        public const int froUnknown = 0;
        public const int froDownload = 1;
        public const int froUpload = 2;
        internal const string SServerIsNotOpened = "Server is not opened";
        internal const string SFailedToBindServerSocket = "Failed to bind server socket";
        internal const string SFailedToListenOnServerSocket = "Failed to listen on server socket";
        internal const string SOperationNotSupported = "Operation is not supported";
        internal const string SControlChannelTransferError = "Control channel transfer error";
        internal const string SDataChannelTransferError = "Data channel transfer error";
        /// <summary>
        /// The %d placeholder expects an integer, which matches the format constructors of the
        /// error class below that take an int parameter.
        /// </summary>
        internal const string SReadFailed = "Read operation failed due to error %d";
        internal const string SWriteFailed = "Write operation failed due to error %d";
        internal const string SCloseFailed = "Close operation failed due to error %d";
        internal const string SWrongConnectionId = "Wrong connection ID";
        internal const string SUnassignedValidationHandler = "Certificate validation handler is not assigned. Please handle the OnCertificateValidate event and implement proper certificate validation code there.";

        /// <summary>
        /// This is public, static and mutable, so changing it affects every server in the process
        /// at once.
        /// </summary>
        public static bool G_FTPQuickListeningSocketDisposal = true;
    } /*class __Global*/

    /// <summary>
    /// Inheriting from __Global makes the constants above reachable through Unit as well.
    /// </summary>
    public class Unit : __Global
    {
    } /*class Unit*/

    /// <summary>
    /// Every constructor forwards its arguments unchanged to the matching base constructor and adds
    /// no state, so the type exists only to let callers catch this server's errors by type.
    /// </summary>
    internal class EElSimpleFTPSServerError : SBFTPSServer.EElFTPSServerError
    {

        public EElSimpleFTPSServerError(string AMessage) : base(AMessage)
        {
        }

        public EElSimpleFTPSServerError(int AErrorCode, string AMessage) : base(AErrorCode, AMessage)
        {
        }

        public EElSimpleFTPSServerError(int AErrorCode, int ASupplErrorCode, string AMessage) : base(AErrorCode, ASupplErrorCode, AMessage)
        {
        }

        public EElSimpleFTPSServerError(int AErrorCode, string AMessage, Exception InnerException) : base(AErrorCode, AMessage, InnerException)
        {
        }

        public EElSimpleFTPSServerError(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage) : base(AErrorCode, AMessage, AInsertErrorCodeToMessage)
        {
        }

        public EElSimpleFTPSServerError(int AErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, AMessageFormat, Param1)
        {
        }

        public EElSimpleFTPSServerError(int AErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, AMessageFormat, Param1)
        {
        }

        public EElSimpleFTPSServerError(int AErrorCode, string AMessageFormat, string Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
        {
        }

        public EElSimpleFTPSServerError(int AErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
        {
        }

        public EElSimpleFTPSServerError(int AErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
        {
        }

        public EElSimpleFTPSServerError(int AErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
        {
        }

        public EElSimpleFTPSServerError(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
        {
        }

        public EElSimpleFTPSServerError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
        {
        }

        public EElSimpleFTPSServerError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4)
        {
        }

        public EElSimpleFTPSServerError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
        {
        }

        public EElSimpleFTPSServerError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
        {
        }

        public EElSimpleFTPSServerError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
        {
        }

        public EElSimpleFTPSServerError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
        {
        }

        public EElSimpleFTPSServerError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
        {
        }
    } /*class EElSimpleFTPSServerError*/
} /*namespace SBSimpleFTPSServer*/

namespace SBSimpleFTPSServer
{
    public class TElSimpleFTPSServerListeningThread : SBThreading.TElThread
    {
        /// <summary>
        /// Set by Dispose so that a second call does nothing.
        /// </summary>
        protected internal bool FDisposed;
        protected internal SBSocket.TElSocket FSocket;
        protected internal TElSimpleFTPSServer FOwner;
        protected internal TSBSimpleFTPSListenerNewConnectionEvent FOnNewConnection;
        protected internal TNotifyEvent FOnClose;
        /// <summary>
        /// Holds the socket just accepted so that DoNewConnection can pass it to the handler; it is
        /// cleared at the start of each loop pass.
        /// </summary>
        protected internal SBSocket.TElSocket FNewSocket;
        /// <summary>
        /// Reset to false for each connection; the handler can set it through its ref parameter,
        /// and when it is true Execute closes and frees the socket.
        /// </summary>
        protected internal bool FReject;

        protected override void Execute()
        {
            var __in = this;
            try
            {
                object Backup;
                Exception E;

                try
                {
                    while (!__in.Terminated)
                    {
                        // Clearing the field first means a null after Accept is read as no pending
                        // connection, rather than a socket left over from the previous pass.
                        FNewSocket = null;
                        // A null result simply leads back to the Terminated check, so stopping the
                        // thread takes effect between accept attempts.
                        FSocket.Accept(1, ref FNewSocket);

                        if (FNewSocket != null)
                        {
                            FReject = false;

                            // With no handler attached, every incoming connection is rejected and
                            // closed.
                            if (FOnNewConnection != null)
                            {
                                __in.DoNewConnection();
                            }
                            else
                            {
                                FReject = true;
                            } /*if*/

                            try
                            {
                                if (FReject)
                                {
                                    // FreeAndNil takes its argument as a ref object, so the socket
                                    // goes through an object temporary and is cast back; the field
                                    // ends up holding whatever the call leaves in Backup.
                                    FNewSocket.Close(true);
                                    Backup = FNewSocket;
                                    SBUtils.__Global.FreeAndNil(ref Backup);
                                    FNewSocket = (SBSocket.TElSocket)Backup;
                                } /*if*/

                            }
                            catch (Exception ee)
                            {
                                // A failure while closing a rejected socket goes to
                                // DefaultExceptionHandler and is rethrown only when it returns
                                // true; otherwise the loop keeps accepting.
                                E = ee;
                                if (SBBaseClasses.__Global.DefaultExceptionHandler(E, ""))
                                    throw;
                            }
                        } /*if*/

                        // A 1 ms pause on every pass, whether or not a connection arrived, keeps
                        // the loop from spinning.
                        System.Threading.Thread.Sleep(1);
                    } /*while*/

                }
                finally
                {
                    // The listening socket is closed whether the loop ends through termination or
                    // through an exception.
                    FSocket.Close(true);
                } /*tryf*/

            }
            catch (Exception e)
            {
                if (SBBaseClasses.__Global.DefaultExceptionHandler(e, ""))
                    throw;
            }
            finally
            {
                // The close event fires after the socket has been closed, including when Execute
                // leaves through an exception that was swallowed.
                if (FOnClose != null)
                {
                    FOnClose(this);
                }
            } /*tryf*/
        } /*Execute*/

        /// <summary>
        /// The handler gets FReject by ref, so its choice is visible to Execute once the call
        /// returns.
        /// </summary>
        protected internal void DoNewConnection()
        {
            if (FOnNewConnection != null)
            {
                FOnNewConnection(this, FNewSocket, ref FReject);
            }
        }/*DoNewConnection*/

        /// <summary>
        /// The socket is freed only when Disposing is true; a call from a finalizer path just marks
        /// the object as disposed.
        /// </summary>
        protected virtual void Dispose(bool Disposing)
        {
            if (!FDisposed)
            {
                try
                {
                    if (Disposing)
                    {
                        object Backup = FSocket;
                        SBUtils.__Global.FreeAndNil(ref Backup);
                        FSocket = (SBSocket.TElSocket)Backup;
                        GC.SuppressFinalize(this);
                    } /*if*/

                    FDisposed = true;
                }
                finally
                {
                } /*tryf*/
            } /*if*/
        } /*Dispose*/

        /// <summary>
        /// CreateSuspended is ignored: this calls the owner constructor with a null owner, and that
        /// constructor always creates the thread suspended.
        /// </summary>
        public TElSimpleFTPSServerListeningThread(bool CreateSuspended) : this((TElSimpleFTPSServer)null)
        {
        }

        /// <summary>
        /// Creating the thread suspended leaves time to assign Socket and the event handlers before
        /// it starts running.
        /// </summary>
        public TElSimpleFTPSServerListeningThread(TElSimpleFTPSServer Owner) : base(true)
        {
            FDisposed = false;
            FOwner = Owner;
            FOnNewConnection = null;
            FOnClose = null;
        }/*new*/

        /// <summary>
        /// This must be set before the thread runs, because Execute calls Accept and Close on
        /// FSocket without checking it for null.
        /// </summary>
        public SBSocket.TElSocket Socket
        {
            get
            {
                return FSocket;
            }
            set
            {
                FSocket = value;
            }
        }

        /// <summary>
        /// Handlers are combined, so several can be attached; each receives the same ref flag in
        /// turn, and the value left by the last one decides the rejection.
        /// </summary>
        public event TSBSimpleFTPSListenerNewConnectionEvent OnNewConnection
        {
            add
            {
                FOnNewConnection = (TSBSimpleFTPSListenerNewConnectionEvent)Delegate.Combine(FOnNewConnection, value);
            }

            remove
            {
                FOnNewConnection = (TSBSimpleFTPSListenerNewConnectionEvent)Delegate.Remove(FOnNewConnection, value);
            }
        }

        public event TNotifyEvent OnClose
        {
            add
            {
                FOnClose = (TNotifyEvent)Delegate.Combine(FOnClose, value);
            }

            remove
            {
                FOnClose = (TNotifyEvent)Delegate.Remove(FOnClose, value);
            }
        }

        /// <summary>
        /// The same singleton is returned on every call.
        /// </summary>
        public override SBThreading.TElThread.MetaClass GetMetaClass()
        {
            return TElSimpleFTPSServerListeningThread.MetaClass.Instance;
        }
        /// <summary>
        /// Lets callers create this thread type through a type-level factory instead of calling a
        /// constructor directly.
        /// </summary>
        public new class MetaClass : SBThreading.TElThread.MetaClass
        {
            public static readonly TElSimpleFTPSServerListeningThread.MetaClass Instance;
            protected MetaClass()
            {
            }
            static MetaClass()
            {
                Instance = new TElSimpleFTPSServerListeningThread.MetaClass();
            }
            public override System.Type ActualType()
            {
                return typeof(TElSimpleFTPSServerListeningThread);
            }
            /// <summary>
            /// The bool overload yields a thread with no owner, just as the matching constructor
            /// does.
            /// </summary>
            public override object @new(bool CreateSuspended)
            {
                return new TElSimpleFTPSServerListeningThread(CreateSuspended);
            }
            public virtual object @new(TElSimpleFTPSServer Owner)
            {
                return new TElSimpleFTPSServerListeningThread(Owner);
            }
        }
    } /*class TElSimpleFTPSServerListeningThread*/
} /*namespace SBSimpleFTPSServer*/

namespace SBFTPSCommon
{
    public class TElFTPSUsers : SBUsers.TElUsers
    {
        /// <summary>
        /// A new user created through the base list starts with an empty name.
        /// </summary>
        protected internal override SBUsers.TElCustomUser DoCreateNewUser()
        {
            SBUsers.TElCustomUser Result;
            Result = new TElFTPSUser("");
            return Result;
        }

        /// <summary>
        /// Throws EElUserStorageError when the entry at Index is not an FTPS user; what happens for
        /// an index out of range is left to the base indexer.
        /// </summary>
        protected internal TElFTPSUser GetFTPSUsers(int Index)
        {
            TElFTPSUser Result;
            SBUsers.TElCustomUser Obj;
            Obj = base[Index];
            if (Obj is TElFTPSUser)
                Result = Obj as TElFTPSUser;
            else
                throw new SBUsers.EElUserStorageError("Invalid user class");

            return Result;
        }

        /// <summary>
        /// Creation is delegated to the FTPS user metaclass singleton, which receives this list as
        /// the target.
        /// </summary>
        public void AddFTPSUser(string UserName, string Password)
        {
            TElFTPSUser.MetaClass.Instance.AddUser(this, UserName, Password);
        }

        public void AddFTPSUser(string UserName, string Password, string BasePath)
        {
            TElFTPSUser.MetaClass.Instance.AddUser(this, UserName, Password, BasePath);
        }

        public void AddFTPSUser(string UserName, string Password, string BasePath, int OutgoingSpeedLimit, int IncomingSpeedLimit)
        {
            TElFTPSUser.MetaClass.Instance.AddUser(this, UserName, Password, BasePath, OutgoingSpeedLimit, IncomingSpeedLimit);
        }

        /// <summary>
        /// Builds a new FTPS user from the universal record instead of storing the record itself,
        /// copying name, salt and password, base path and both speed limits.
        /// </summary>
        public override void AddUniversalUser(SBUsers.TElUniversalUser User)
        {
            var __in = this;
            TElFTPSUser Backup;
            Backup = new TElFTPSUser(User.Name);
            // The third argument is false here and in InsertUniversalUser, but true in
            // UpdateUniversalUser.
            Backup.SetHashedPassword(User.Salt, User.Password, false);
            Backup.FBasePath = User.BasePath;
            Backup.FOutgoingSpeedLimit = User.OutgoingSpeedLimit;
            Backup.FIncomingSpeedLimit = User.IncomingSpeedLimit;
            __in.AddUser(Backup);
        } /*AddUniversalUser*/

        public override void InsertUniversalUser(int Index, SBUsers.TElUniversalUser User)
        {
            var __in = this;
            TElFTPSUser Backup;
            Backup = new TElFTPSUser(User.Name);
            Backup.SetHashedPassword(User.Salt, User.Password, false);
            Backup.FBasePath = User.BasePath;
            Backup.FOutgoingSpeedLimit = User.OutgoingSpeedLimit;
            Backup.FIncomingSpeedLimit = User.IncomingSpeedLimit;
            __in.InsertUser(Index, Backup);
        }

        /// <summary>
        /// Edits the existing user in place under the write lock, and the finally block releases
        /// the lock even when GetFTPSUsers throws for a non-FTPS entry.
        /// </summary>
        public override void UpdateUniversalUser(int Index, SBUsers.TElUniversalUser User)
        {
            var __in = this;
            SBFTPSCommon.TElFTPSUser TempUser;
            __in.WriteLock();
            try
            {
                TempUser = __in.GetFTPSUsers(Index);
                TempUser.SetHashedPassword(User.Salt, User.Password, true);
                TempUser.FBasePath = User.BasePath;
                TempUser.FOutgoingSpeedLimit = User.OutgoingSpeedLimit;
                TempUser.FIncomingSpeedLimit = User.IncomingSpeedLimit;
            }
            finally
            {
                __in.Unlock();
            } /*tryf*/
        }/*UpdateUniversalUser*/

        /// <summary>
        /// The update is made by deleting and re-adding the user, so the new entry gets only the
        /// name and password passed here; the earlier entry's base path and speed limits are not
        /// carried over. The two steps are separate calls rather than one locked operation.
        /// </summary>
        public void UpdateFTPSUser(string UserName, string Password)
        {
            var __in = this;
            __in.DeleteUser(UserName);
            __in.AddFTPSUser(UserName, Password);
        }

        /// <summary>
        /// Returns null both when no user matches and when the match is not an FTPS user, because a
        /// null Obj also fails the type test.
        /// </summary>
        public TElFTPSUser FindFTPSUser(string UserName)
        {
            var __in = this;
            TElFTPSUser Result;
            SBUsers.TElCustomUser Obj;
            Obj = __in.FindUser(UserName);
            if (Obj is TElFTPSUser)
                Result = Obj as TElFTPSUser;
            else
                Result = null;

            return Result;
        }

        /// <summary>
        /// IndexerName makes this indexer visible as FTPSUsers to other .NET languages; reads go
        /// through GetFTPSUsers and share its type check.
        /// </summary>
        [System.Runtime.CompilerServices.IndexerName("FTPSUsers")]
        public TElFTPSUser this[int Index]
        {
            get
            {
                var __in = this;
                return __in.GetFTPSUsers(Index);
            }
        }

        public TElFTPSUsers(SBBaseClasses.TSBComponentBase AOwner) : base(AOwner)
        {
        }
    } /*class TElFTPSUsers*/
} /*namespace SBFTPSCommon*/
