// TElSessionPool (unit SBSessionPool) and EElFTPSServerError (unit SBFTPSServer) moved unchanged out of
// SimpleFTPSServer.cs; the TLS server uses the first, the FTPS server the second.
using System;
using System.Collections;

using SBBaseClasses;
using SBSocket;
using SBThreading;
using SBSharedResource;
using SBSessionPool;
using SBRandom;
using SBUtils;
using SBLists;
using SBTypes;


namespace SBSessionPool
{
    public class TElSessionPool : SBBaseClasses.TSBControlBase
    {
        private int FTimeout;
        private SBLists.ArrayList FList;
        private SBSharedResource.TElSharedResource FSharedResource;
        private int FInterval;
        private int FMaxCount;
        private uint FLastExpirationCheck;
        private TSBSessionCreatedEvent FOnSessionCreated;
        private TSBSessionReleasedEvent FOnSessionReleased;
        private SBSSLCommon.TElSSLSessionTicketManager FTLS13SessionTickets;
        private byte[] FStatelessSymmetricKey;
        private byte[] FStatelessHMACKey;

        /// <summary>
        /// Order matters: the released handler sees the ID and SessionInfo before either is freed
        /// or cleared.
        /// </summary>
        protected void DropSession(TSBSessionContext Ctx)
        {
            if (FOnSessionReleased != null)
            {
                FOnSessionReleased(this, Ctx.SessionID, Ctx.SessionInfo);
            }

            // SessionInfo is freed only when the entry owns it. Otherwise the object is left to
            // whoever supplied it.
            if (Ctx.FreeOnRelease)
            {
                object Backup = Ctx.SessionInfo;
                SBUtils.__Global.FreeAndNil(ref Backup);
            }

            Ctx.SessionInfo = null;
            SBUtils.__Global.ReleaseArray(ref Ctx.SessionID);
            SBUtils.__Global.ReleaseArray(ref Ctx.MasterKey);
            Ctx.Cleanup();
        } /*DropSession*/

        /// <summary>
        /// Unlike DropSession, this leaves the ticket's byte arrays alone. RemoveTicket or the
        /// manager's Clear handles the ticket itself.
        /// </summary>
        protected void DropTLS13Session(SBSSLCommon.TElSSLSessionTicketInfo Ticket)
        {
            if (FOnSessionReleased != null)
            {
                FOnSessionReleased(this, Ticket.Ticket, Ticket.SessionInfo);
            }

            if (Ticket.FreeOnRelease)
            {
                object Backup = Ticket.SessionInfo;
                SBUtils.__Global.FreeAndNil(ref Backup);
                Ticket.SessionInfo = null;
            }
        } /*DropTLS13Session*/

        protected void OptionallyDropExpiredSessions()
        {
            var __in = this;
            int I;
            uint TC;
            TC = SBUtils.__Global.GetTickCount();

            // Expiry scans are throttled: the work below runs only once Interval milliseconds have
            // passed since the previous scan, so frequent Add or Remove calls do not each walk the
            // whole list.
            if (SBUtils.__Global.TickDiff(FLastExpirationCheck, TC) < (uint)FInterval)
                return;

            // The timestamp is recorded before the lock is taken, so a caller arriving during a
            // scan skips its own scan.
            FLastExpirationCheck = TC;
            FSharedResource.WaitToWrite();
            try
            {
                I = 0;
                while (I < FList.Count)
                {
                    // The index advances only when nothing is removed, because RemoveAt shifts the
                    // next entry into the current slot.
                    if (SBUtils.__Global.TickDiff(((SBSessionPool.TSBSessionContext)FList[I]).StartTime, SBUtils.__Global.GetTickCount()) > (uint)FTimeout)
                    {
                        __in.DropSession((TSBSessionContext)(FList[I]));
                        FList.RemoveAt(I);
                    }
                    else
                        I++;
                } /*while*/

                // Add always appends, so index 0 holds the oldest surviving entry and trimming to
                // MaxCount drops the oldest sessions first.
                while (FList.Count > FMaxCount)
                {
                    __in.DropSession((TSBSessionContext)(FList[0]));
                    FList.RemoveAt(0);
                }

                I = 0;
                while (I < FTLS13SessionTickets.Count - 1)
                {
                    // A ticket is dropped either when its manager marks it Expired or when it is
                    // older than the pool's Timeout, whichever comes first.
                    if (FTLS13SessionTickets[I].Expired || (SBUtils.__Global.TickDiff(FTLS13SessionTickets[I].Created, SBUtils.__Global.GetTickCount()) > (uint)FTimeout))
                    {
                        __in.DropTLS13Session(FTLS13SessionTickets[I]);
                        FTLS13SessionTickets.RemoveTicket(I);
                    }
                    else
                        I++;
                } /*while*/

                // The same MaxCount limit applies separately to tickets, so the pool can hold up
                // to twice MaxCount items in all.
                while (FTLS13SessionTickets.Count > FMaxCount)
                {
                    __in.DropTLS13Session(FTLS13SessionTickets[0]);
                    FTLS13SessionTickets.RemoveTicket(0);
                }

            }
            finally
            {
                FSharedResource.Done();
            } /*tryf*/
        } /*OptionallyDropExpiredSessions*/

        /// <summary>
        /// Returns a copy whose arrays are cloned but whose SessionInfo object is shared, so a
        /// caller's copy cannot change the stored keys.
        /// </summary>
        protected TSBSessionContext DuplicateContext(TSBSessionContext Ctx)
        {
            TSBSessionContext Result;
            Result.SessionID = SBUtils.__Global.CloneArray(Ctx.SessionID);
            Result.MasterKey = SBUtils.__Global.CloneArray(Ctx.MasterKey);
            Result.Version = Ctx.Version;
            Result.StartTime = Ctx.StartTime;
            Result.AuthDone = Ctx.AuthDone;
            Result.SessionInfo = Ctx.SessionInfo;
            // The copy never owns SessionInfo. Releasing it must not free an object the pooled
            // entry still holds.
            Result.FreeOnRelease = false;
            return Result;
        }/*DuplicateContext*/

        protected void SetInterval(int Interval)
        {
            var __in = this;
            FInterval = Interval;
        }/*SetInterval*/

        public TElSessionPool(SBBaseClasses.Component Owner)
        {
            FList = new SBLists.ArrayList();
            FSharedResource = new SBSharedResource.TElSharedResource();
            FTLS13SessionTickets = new SBSSLCommon.TElSSLSessionTicketManager();
            FMaxCount = 100;
            // Ten minutes (600,000 ms). Both Timeout and Interval are in milliseconds.
            FTimeout = 600000;
            FLastExpirationCheck = 0;
            FInterval = 1000;
            // Each pool instance makes fresh 16-byte random symmetric and HMAC keys, and Destroy
            // releases them. Nothing here persists them.
            SBUtils.__Global.SetLength(ref FStatelessSymmetricKey, 16);
            SBRandom.__Global.SBRndGenerate(FStatelessSymmetricKey, 0, 16);
            SBUtils.__Global.SetLength(ref FStatelessHMACKey, 16);
            SBRandom.__Global.SBRndGenerate(FStatelessHMACKey, 0, 16);
        }

        public TElSessionPool() : this((SBBaseClasses.Component)null)
        {
        }

        /// <summary>
        /// Every classic session is dropped first, so released handlers fire and owned SessionInfo
        /// objects are freed before the containers go.
        /// </summary>
        public override void Destroy()
        {
            var __in = this;
            int I, stop;
            stop = FList.Count - 1;
            I = 0;
            if (I <= stop)
            {
                stop++;
                do
                {
                    // Null slots are skipped. An item that is present is unboxed into a
                    // TSBSessionContext.
                    if (FList[I] != null)
                        __in.DropSession((TSBSessionContext)(FList[I]));

                    I++;
                } while (I != stop);
            } /*for*/

            object Backup = FList;
            SBUtils.__Global.FreeAndNil(ref Backup);
            FList = (SBLists.ArrayList)Backup;
            Backup = FSharedResource;
            SBUtils.__Global.FreeAndNil(ref Backup);
            FSharedResource = (SBSharedResource.TElSharedResource)Backup;
            Backup = FTLS13SessionTickets;
            SBUtils.__Global.FreeAndNil(ref Backup);
            FTLS13SessionTickets = (SBSSLCommon.TElSSLSessionTicketManager)Backup;
            SBUtils.__Global.ReleaseArray(ref FStatelessSymmetricKey);
            SBUtils.__Global.ReleaseArray(ref FStatelessHMACKey);
            base.Destroy();
        }

        public void Add(object Server, int Version, byte[] MasterKey, byte[] SessionID, bool AuthDone, object SessInfo, bool FreeOnRelease)
        {
            var __in = this;
            TSBSessionContext Ctx;
            // Duplicate IDs are ignored, including an ID whose stored entry has timed out but not
            // yet been swept. GetContext returns null for such an entry. This check takes its own
            // read lock, apart from the write section below.
            if (__in.GetContext(SessionID) != null)
                return;

            if (FOnSessionCreated != null)
            {
                // The handler runs outside the lock and may replace SessInfo and FreeOnRelease
                // before they are stored.
                FOnSessionCreated(this, Server, SessionID, ref SessInfo, ref FreeOnRelease);
            }

            FSharedResource.WaitToWrite();
            try
            {
                __in.OptionallyDropExpiredSessions();
                Ctx.SessionID = SBUtils.__Global.CloneArray(SessionID);
                Ctx.MasterKey = SBUtils.__Global.CloneArray(MasterKey);
                Ctx.Version = Version;
                // StartTime is the insertion tick. Expiry is measured from it, and later lookups
                // do not refresh it.
                Ctx.StartTime = SBUtils.__Global.GetTickCount();
                Ctx.AuthDone = AuthDone;
                Ctx.SessionInfo = SessInfo;
                Ctx.FreeOnRelease = FreeOnRelease;
                FList.Add(Ctx);
            }
            finally
            {
                FSharedResource.Done();
            } /*tryf*/
        } /*Add*/

        public void AddTLS13Session(object Server, uint Lifetime, uint TicketAgeAdd, byte[] Nonce, byte[] Ticket, byte[] Key, int HashAlg, short CipherSuite, string ServerName, object SessInfo, bool FreeOnRelease)
        {
            var __in = this;
            if (FOnSessionCreated != null)
            {
                // Unlike Add, tickets get no duplicate check before insertion.
                FOnSessionCreated(this, Server, Ticket, ref SessInfo, ref FreeOnRelease);
            }

            FSharedResource.WaitToWrite();
            try
            {
                __in.OptionallyDropExpiredSessions();
                FTLS13SessionTickets.AddTicket(Lifetime, TicketAgeAdd, Nonce, Ticket, Key, HashAlg, CipherSuite, ServerName, SessInfo, FreeOnRelease);
            }
            finally
            {
                FSharedResource.Done();
            } /*tryf*/
        } /*AddTLS13Session*/

        public void Remove(byte[] SessionID)
        {
            var __in = this;
            FSharedResource.WaitToWrite();
            try
            {
                __in.OptionallyDropExpiredSessions();
                int I, stop;
                stop = FList.Count - 1;
                I = 0;
                if (I <= stop)
                {
                    stop++;
                    do
                    {
                        // Only the first match is removed. The loop stops right after RemoveAt, so
                        // the shifted indexes are never used.
                        if (SBUtils.__Global.CompareMem(((SBSessionPool.TSBSessionContext)FList[I]).SessionID, SessionID))
                        {
                            __in.DropSession((TSBSessionContext)(FList[I]));
                            FList.RemoveAt(I);
                            break;
                        } /*if*/

                        I++;
                    } while (I != stop);
                } /*for*/

            }
            finally
            {
                FSharedResource.Done();
            } /*tryf*/
        } /*Remove*/

        public void RemoveTLS13Session(byte[] Identity)
        {
            var __in = this;
            FSharedResource.WaitToWrite();
            try
            {
                __in.OptionallyDropExpiredSessions();
                int I, stop;
                stop = FTLS13SessionTickets.Count - 1;
                I = 0;
                if (I <= stop)
                {
                    stop++;
                    do
                    {
                        if (SBUtils.__Global.CompareContent(Identity, FTLS13SessionTickets[I].Ticket))
                        {
                            __in.DropTLS13Session(FTLS13SessionTickets[I]);
                            FTLS13SessionTickets.RemoveTicket(I);
                            break;
                        } /*if*/

                        I++;
                    } while (I != stop);
                }

            }
            finally
            {
                FSharedResource.Done();
            } /*tryf*/
        } /*RemoveTLS13Session*/

        public object GetContext(byte[] SessionID)
        {
            var __in = this;
            int I;
            object Result;
            Result = null;
            FSharedResource.WaitToRead();
            try
            {
                int stop;
                stop = FList.Count - 1;
                I = 0;
                if (I <= stop)
                {
                    stop++;
                    do
                    {
                        if (SBUtils.__Global.CompareMem(((SBSessionPool.TSBSessionContext)FList[I]).SessionID, SessionID))
                        {
                            // A matching entry older than Timeout yields null. It is not removed
                            // here; removal waits for the next sweep under a write lock.
                            if (SBUtils.__Global.TickDiff(((SBSessionPool.TSBSessionContext)FList[I]).StartTime, SBUtils.__Global.GetTickCount()) < (uint)FTimeout)
                                Result = __in.DuplicateContext((TSBSessionContext)(FList[I]));

                            // The search stops at the first ID match whether or not it has
                            // expired, so a later duplicate is never returned.
                            break;
                        }
                        else
                            I++;
                    } while (I != stop);
                } /*for*/

            }
            finally
            {
                FSharedResource.Done();
            } /*tryf*/
            return Result;
        } /*GetContext*/

        public byte[] GetTLS13Session(byte[] Identity, uint ObfuscatedAge, ref int HashAlg, ref short CipherSuite, ref object SessInfo)
        {
            int I;
            int Age;
            byte[] Result;
            FSharedResource.WaitToRead();
            try
            {
                // Callers get an empty array, never null, when no ticket matches or the match is
                // too old.
                Result = SBUtils.__Global.EmptyArray();
                int stop;
                stop = FTLS13SessionTickets.Count - 1;
                I = 0;
                if (I <= stop)
                {
                    stop++;
                    do
                    {
                        if (SBUtils.__Global.CompareContent(FTLS13SessionTickets[I].Ticket, Identity))
                        {
                            Age = FTLS13SessionTickets[I].Age;
                            // Age is in milliseconds and TicketLifetime in seconds. For example, a
                            // 7200 s lifetime allows ages below 7,200,000 ms. A negative age is
                            // also accepted.
                            if ((uint)Age < (FTLS13SessionTickets[I].TicketLifetime * 1000) || Age < 0)
                            {
                                // The key is cloned so the caller can release its copy without
                                // touching the stored ticket.
                                Result = SBUtils.__Global.CloneArray(FTLS13SessionTickets[I].Key);
                                HashAlg = FTLS13SessionTickets[I].HashAlgorithm;
                                CipherSuite = FTLS13SessionTickets[I].CipherSuite;
                                SessInfo = FTLS13SessionTickets[I].SessionInfo;
                            }

                            break;
                        } /*if*/

                        I++;
                    } while (I != stop);
                } /*for*/

            }
            finally
            {
                FSharedResource.Done();
            } /*tryf*/
            return Result;
        }/*GetTLS13Session*/

        public void ClearSessionInfo()
        {
            var __in = this;
            FSharedResource.WaitToWrite();
            try
            {
                while (FList.Count > 0)
                {
                    __in.DropSession((TSBSessionContext)(FList[0]));
                    FList.RemoveAt(0);
                }

                // Tickets are cleared in bulk without DropTLS13Session, so no released event fires
                // for them and their SessionInfo is not freed here.
                FTLS13SessionTickets.Clear();
            }
            finally
            {
                FSharedResource.Done();
            }
        }

        /// <summary>
        /// Takes effect at the next lookup or sweep. Entries already stored are not touched when it
        /// changes.
        /// </summary>
        public int Timeout
        {
            get
            {
                return FTimeout;
            }
            set
            {
                FTimeout = value;
            }
        }

        public int Interval
        {
            get
            {
                return FInterval;
            }
            set
            {
                var __in = this;
                __in.SetInterval(value);
            }
        }

        /// <summary>
        /// Lowering this trims the oldest entries only at the next sweep, not on assignment.
        /// </summary>
        public int MaxCount
        {
            get
            {
                return FMaxCount;
            }
            set
            {
                FMaxCount = value;
            }
        }

        public byte[] StatelessSymmetricKey
        {
            get
            {
                return FStatelessSymmetricKey;
            }
        }

        public byte[] StatelessHMACKey
        {
            get
            {
                return FStatelessHMACKey;
            }
        }

        public SBSSLCommon.TElSSLSessionTicketManager TLS13SessionTickets
        {
            get
            {
                return FTLS13SessionTickets;
            }
        }

        public event TSBSessionCreatedEvent OnSessionCreated
        {
            add
            {
                FOnSessionCreated = (TSBSessionCreatedEvent)Delegate.Combine(FOnSessionCreated, value);
            }

            remove
            {
                FOnSessionCreated = (TSBSessionCreatedEvent)Delegate.Remove(FOnSessionCreated, value);
            }
        }

        public event TSBSessionReleasedEvent OnSessionReleased
        {
            add
            {
                FOnSessionReleased = (TSBSessionReleasedEvent)Delegate.Combine(FOnSessionReleased, value);
            }

            remove
            {
                FOnSessionReleased = (TSBSessionReleasedEvent)Delegate.Remove(FOnSessionReleased, value);
            }
        }
    } /*class TElSessionPool*/

    /// <summary>
    /// This is a value type, so FList stores boxed copies. Changing a copy from the list does not
    /// change the stored entry, but SessionInfo still points to the same shared object.
    /// </summary>
    public struct TSBSessionContext
    {
        public byte[] SessionID;
        public byte[] MasterKey;
        public int Version;
        public uint StartTime;
        public bool AuthDone;
        public object SessionInfo;
        public bool FreeOnRelease;

        /// <summary>
        /// Clears only this copy's references. Other copies made from the same entry keep their own
        /// arrays.
        /// </summary>
        public void Cleanup()
        {
            SBUtils.__Global.ReleaseArray(ref SessionID);
            SBUtils.__Global.ReleaseArray(ref MasterKey);
            SessionInfo = null;
        }/*Cleanup*/
    } /*TSBSessionContext*/

    internal static class TSBSessionID
    {
        public static byte[] Value;
    }

    internal static class PSBSessionContext
    {
        public static TSBSessionContext Value;
    }
} /*namespace SBSessionPool*/

namespace SBFTPSServer
{
    internal class EElFTPSServerError : SBBaseClasses.ESecureBlackboxError
    {

        public EElFTPSServerError(string AMessage) : base(AMessage)
        {
        }

        public EElFTPSServerError(int AErrorCode, string AMessage) : base(AErrorCode, AMessage)
        {
        }

        public EElFTPSServerError(int AErrorCode, int ASupplErrorCode, string AMessage) : base(AErrorCode, ASupplErrorCode, AMessage)
        {
        }

        public EElFTPSServerError(int AErrorCode, string AMessage, Exception InnerException) : base(AErrorCode, AMessage, InnerException)
        {
        }

        public EElFTPSServerError(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage) : base(AErrorCode, AMessage, AInsertErrorCodeToMessage)
        {
        }

        public EElFTPSServerError(int AErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, AMessageFormat, Param1)
        {
        }

        public EElFTPSServerError(int AErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, AMessageFormat, Param1)
        {
        }

        public EElFTPSServerError(int AErrorCode, string AMessageFormat, string Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
        {
        }

        public EElFTPSServerError(int AErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
        {
        }

        public EElFTPSServerError(int AErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
        {
        }

        public EElFTPSServerError(int AErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
        {
        }

        public EElFTPSServerError(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
        {
        }

        public EElFTPSServerError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
        {
        }

        public EElFTPSServerError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4)
        {
        }

        public EElFTPSServerError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
        {
        }

        public EElFTPSServerError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
        {
        }

        public EElFTPSServerError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
        {
        }

        public EElFTPSServerError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
        {
        }

        public EElFTPSServerError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
        {
        }
    } /*class EElFTPSServerError*/
} /*namespace SBFTPSServer*/
