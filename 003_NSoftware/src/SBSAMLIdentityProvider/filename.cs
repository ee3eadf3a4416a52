/*
 * Stores SAML sessions and artifacts, holds the shared SAML constants and helpers, and drives the
 * client side of SAML Web SSO over HTTP. TElCustomSessionManager and TElCustomArtifactStorage are
 * base classes; the memory subclasses keep their data in a list or dictionary guarded by a
 * TElSharedResource. TElSAMLAdapter is a state machine over TElSAMLClientSettings.State.
 * HandleReadyData appends response bytes to FSAMLBuf, and HandleRedirection and HandleDocumentEnd
 * read that buffer and the current state to queue a follow-up form POST. HandlePerformExchange
 * then moves the state to its "sent" value once that POST goes out. The states run scsStart,
 * request, identification, response, then back to scsStart.
 */
using System;

using System.Runtime.CompilerServices;
#pragma warning disable 219, 414
namespace SBSAMLIdentityProvider
{
    /// <summary>
    /// Holder with one static Int32 Value and a private constructor, so it is never instantiated
    /// and callers use the shared Value directly.
    /// </summary>
    internal class TSBSAMLIDPCompatibilityOption
    {
		public static Int32 Value;
        private TSBSAMLIDPCompatibilityOption() {}
    }

    /// <summary>
    /// Same pattern as TSBSAMLIDPCompatibilityOption: a non-instantiable holder for one shared
    /// static Int32.
    /// </summary>
    internal class TSBSAMLIDPCompatibilityOptions
    {
		public static Int32 Value;
        private TSBSAMLIDPCompatibilityOptions() {}
    }
}

namespace SBXMLSAMLCommon
{
    using SBSAMLIdentityProvider;

    /// <summary>
    /// Base session store whose virtual members return defaults (count 0, null sessions, index 0)
    /// and whose Lock/Unlock only toggle FLocked; subclasses supply the storage and the real
    /// locking.
    /// </summary>
    public class TElCustomSessionManager : SBBaseClasses.TSBDisposableBase
    {
        /// <summary>
        /// In this class only a flag. TElMemorySessionManager treats it, together with its owner
        /// thread id, as "a thread holds the write lock".
        /// </summary>
        protected internal Boolean FLocked;
        /// <summary>
        /// Cached metadata bytes, read by GetCachedMetadata and replaced or emptied by
        /// SetCachedMetadata and ResetCachedMetadata.
        /// </summary>
        protected internal Byte[] FCachedMetadata;
        /// <summary>
        /// Default reports an empty store, so Count is 0 until a subclass overrides this.
        /// </summary>
        protected internal virtual Int32 GetCount() {
            Int32 Result = 0;
            return Result;
        }
        
        /// <summary>
        /// Default returns null for any index, with no range check.
        /// </summary>
        protected internal virtual TElSAMLSession GetSession(Int32 Index) {
            TElSAMLSession Result = null;
            return Result;
        }
        
        public TElCustomSessionManager() : base() {}
        
        public override void Destroy() {
            base.Destroy();
        }
        
        public virtual void  Lock() {
            FLocked = true;
        }
        
        public virtual void  Unlock() {
            FLocked = false;
        }
        
        /// <summary>
        /// No-op here; TElMemorySessionManager frees and drops every stored session.
        /// </summary>
        public virtual void  Clear() {}
        
        /// <summary>
        /// Default stores nothing and returns 0, so it cannot be told apart from a real first-slot
        /// insert.
        /// </summary>
        public virtual Int32 Add(TElSAMLSession Session) {
            Int32 Result = 0;
            return Result;
        }
        
        public virtual TElSAMLSession Remove(Int32 Index) {
            TElSAMLSession Result = null;
            return Result;
        }
        
        public virtual TElSAMLSession Remove(String Session) {
            TElSAMLSession Result = null;
            return Result;
        }
        
        public virtual TElSAMLSession Find(String Session) {
            TElSAMLSession Result = null;
            return Result;
        }
        
        /// <summary>
        /// Returns the field reference itself, so a caller that writes into the returned array
        /// changes the cached bytes.
        /// </summary>
        public virtual Byte[] GetCachedMetadata() {
            Byte[] Result = FCachedMetadata;
            return Result;
        }
        
        /// <summary>
        /// Stores the result of SBUtils.Unit.CloneArray(MDBuf), not the caller's array reference.
        /// </summary>
        public virtual void  SetCachedMetadata(Byte[] MDBuf) {
            FCachedMetadata = SBUtils.Unit.CloneArray(MDBuf);
        }
        
        /// <summary>
        /// Resizes the cache to length zero instead of setting it to null.
        /// </summary>
        public virtual void  ResetCachedMetadata() {
            SBUtils.Unit.SetLength(ref FCachedMetadata, (Int32) (0));
        }
        
        /// <summary>
        /// Routes through virtual GetCount, so any locking a subclass does there also applies to
        /// this property.
        /// </summary>
        public Int32 Count { 
            get { return GetCount(); }
        }
        
        /// <summary>
        /// The indexer is published under the name "Sessions" and is read-only; it routes to
        /// virtual GetSession.
        /// </summary>
        [IndexerNameAttribute("Sessions")]
        public TElSAMLSession this[Int32 Index] { 
            get { return GetSession(Index); }
        }
    }

    /// <summary>
    /// Base artifact store in which every operation throws a plain System.Exception, so only
    /// overriding subclasses are usable.
    /// </summary>
    public class TElCustomArtifactStorage : SBBaseClasses.TSBDisposableBase
    {
        protected internal virtual Int32 GetCount() {
            throw new Exception("Not implemented");
        }
        
        public TElCustomArtifactStorage() : base() {}
        
        public override void Destroy() {
            base.Destroy();
        }
        
        public virtual void  Clear() {
            throw new Exception("Not implemented");
        }
        
        public virtual Boolean Add(Byte[] Handle, String Body) {
            throw new Exception("Not implemented");
        }
        
        public virtual String Get(Byte[] Handle) {
            throw new Exception("Not implemented");
        }
    }

    /// <summary>
    /// In-memory session store: sessions live in an ArrayList, and every access runs between Lock
    /// and Unlock. Those methods take FMtx for writing and record the owning thread, so a thread
    /// already holding the lock does not block on itself.
    /// </summary>
    public class TElMemorySessionManager : TElCustomSessionManager
    {
        protected internal SBSharedResource.TElSharedResource FMtx;
        /// <summary>
        /// Holds the TElSAMLSession objects. Clear and Destroy free them, while Remove hands the
        /// removed session back to the caller without freeing it.
        /// </summary>
        protected internal SBLists.ArrayList FSessions;
        /// <summary>
        /// Managed thread id of the lock holder, set to 0 by Unlock.
        /// </summary>
        private Int32 FOwnerThread;
        /// <summary>
        /// The return inside try still runs the finally, so Unlock happens after Count has been
        /// read.
        /// </summary>
        protected internal override Int32 GetCount() {
            Lock();
            try {
                return FSessions.Count;
            } finally {
                Unlock();
            }
        }
        
        /// <summary>
        /// The "as" cast gives null if the stored item is not a TElSAMLSession.
        /// </summary>
        protected internal override TElSAMLSession GetSession(Int32 Index) {
            Lock();
            try {
                return FSessions[Index] as TElSAMLSession;
            } finally {
                Unlock();
            }
        }
        
        public TElMemorySessionManager() : base() {
            FMtx = new SBSharedResource.TElSharedResource();
            FSessions = new SBLists.ArrayList();
        }
        
        /// <summary>
        /// Takes write access, frees every session and then the list, and frees FMtx in the finally
        /// block, so the mutex object is freed even if freeing a session throws.
        /// </summary>
        public override void Destroy() {
            FMtx.WaitToWrite();
            TElSAMLSession Session;
            Int32 i;
            Object tmpRefParam;
            try {
                Int32 stop = FSessions.Count - 1;
                i = 0;
                // Loop form used throughout: stop starts at Count-1, so an empty list (stop = -1)
                // skips the loop. Otherwise stop is raised to Count; for 3 sessions stop goes 2
                // then 3, and i runs 0, 1, 2.
                if (i <= stop)
                {
                    stop++;
                    do  {
                        Session = FSessions[i] as TElSAMLSession;
                        tmpRefParam = Session;
                        // FreeAndNil takes an Object ref, so the session goes through tmpRefParam
                        // and the result is cast back. The list slot itself is not changed here.
                        SBUtils.Unit.FreeAndNil(ref tmpRefParam);
                        Session = (TElSAMLSession) tmpRefParam;
                        i++;
                    } while (i != stop);
                }
                tmpRefParam = FSessions;
                SBUtils.Unit.FreeAndNil(ref tmpRefParam);
                FSessions = (SBLists.ArrayList) tmpRefParam;
            } finally {
                tmpRefParam = FMtx;
                SBUtils.Unit.FreeAndNil(ref tmpRefParam);
                FMtx = (SBSharedResource.TElSharedResource) tmpRefParam;
            }
            base.Destroy();
        }
        
        /// <summary>
        /// Acquires FMtx only when no thread holds it or another thread does; in the second case
        /// WaitToWrite blocks until that thread's Unlock calls Done. When the calling thread
        /// already owns the lock, this returns at once.
        /// </summary>
        public override void Lock() {
            if (!FLocked || (FOwnerThread != System.Threading.Thread.CurrentThread.ManagedThreadId)) {
                FMtx.WaitToWrite();
                FOwnerThread = System.Threading.Thread.CurrentThread.ManagedThreadId;
                FLocked = true;
            }
        }
        
        /// <summary>
        /// Only the owning thread releases; calls while unlocked or from another thread do nothing.
        /// There is no nesting count, so one Unlock releases the lock however many times the owner
        /// called Lock. The flag and owner are cleared before Done, so they never still name a
        /// thread after it has let go.
        /// </summary>
        public override void Unlock() {
            if (FLocked && (FOwnerThread == System.Threading.Thread.CurrentThread.ManagedThreadId)) {
                FOwnerThread = 0;
                FLocked = false;
                FMtx.Done();
            }
        }
        
        /// <summary>
        /// Frees every stored session and then empties the list, all under one lock, so no reader
        /// sees a partly cleared list.
        /// </summary>
        public override void Clear() {
            Lock();
            try {
                TElSAMLSession Session;
                Int32 i;
                Object tmpRefParam;
                Int32 stop = FSessions.Count - 1;
                i = 0;
                if (i <= stop)
                {
                    stop++;
                    do  {
                        Session = FSessions[i] as TElSAMLSession;
                        tmpRefParam = Session;
                        SBUtils.Unit.FreeAndNil(ref tmpRefParam);
                        Session = (TElSAMLSession) tmpRefParam;
                        i++;
                    } while (i != stop);
                }
                // Runs after the free loop, so the list keeps no entries pointing at freed
                // sessions.
                FSessions.Clear();
            } finally {
                Unlock();
            }
        }
        
        /// <summary>
        /// Returns the index FSessions.Add gives the new entry; duplicates are not checked.
        /// </summary>
        public override Int32 Add(TElSAMLSession Session) {
            Lock();
            try {
                return FSessions.Add(Session);
            } finally {
                Unlock();
            }
        }
        
        /// <summary>
        /// Hands the removed session to the caller without freeing it, so the caller then owns it.
        /// </summary>
        public override TElSAMLSession Remove(Int32 Index) {
            TElSAMLSession Result;
            Lock();
            try {
                Result = FSessions[Index] as TElSAMLSession;
                FSessions.RemoveAt(Index);
            } finally {
                Unlock();
            }
            return Result;
        }
        
        /// <summary>
        /// Linear scan comparing each session's Session string with StringEquals. The first match
        /// is removed and returned unfreed, and null means no match.
        /// </summary>
        public override TElSAMLSession Remove(String Session) {
            Int32 i;
            TElSAMLSession Result = null;
            Lock();
            try {
                Int32 stop = FSessions.Count - 1;
                i = 0;
                if (i <= stop)
                {
                    stop++;
                    do  {
                        // The break right after RemoveAt stops the loop before it reads indices
                        // that have shifted down by one.
                        if (SBStrUtils.__Global.StringEquals(Session, (FSessions[i] as TElSAMLSession).Session)) {
                            Result = FSessions[i] as TElSAMLSession;
                            FSessions.RemoveAt(i);
                            break;
                        }
                        i++;
                    } while (i != stop);
                }
            } finally {
                Unlock();
            }
            return Result;
        }
        
        /// <summary>
        /// Same scan as Remove(String) but leaves the session in the list, which keeps ownership;
        /// returns null when no session matches.
        /// </summary>
        public override TElSAMLSession Find(String Session) {
            Int32 i;
            TElSAMLSession Result = null;
            Lock();
            try {
                Int32 stop = FSessions.Count - 1;
                i = 0;
                if (i <= stop)
                {
                    stop++;
                    do  {
                        if (SBStrUtils.__Global.StringEquals(Session, (FSessions[i] as TElSAMLSession).Session)) {
                            Result = FSessions[i] as TElSAMLSession;
                            break;
                        }
                        i++;
                    } while (i != stop);
                }
            } finally {
                Unlock();
            }
            return Result;
        }
    }

    /// <summary>
    /// In-memory artifact store: a dictionary maps byte-array handles to string bodies. FMtx is
    /// used as a reader/writer guard: Count and Get take read access, Clear and Add take write
    /// access, and each releases with Done in a finally block.
    /// </summary>
    public class TElMemoryArtifactStorage : TElCustomArtifactStorage
    {
        protected internal SBDictionary.TElDictionary FDict;
        protected internal SBSharedResource.TElSharedResource FMtx;
        protected internal override Int32 GetCount() {
            FMtx.WaitToRead();
            try {
                return FDict.Count;
            } finally {
                FMtx.Done();
            }
        }
        
        public TElMemoryArtifactStorage() : base() {
            FDict = new SBDictionary.TElDictionary();
            FMtx = new SBSharedResource.TElSharedResource();
        }
        
        /// <summary>
        /// Frees the dictionary and FMtx without taking the guard first.
        /// </summary>
        public override void Destroy() {
            Object tmpRefParam;
            tmpRefParam = FDict;
            SBUtils.Unit.FreeAndNil(ref tmpRefParam);
            FDict = (SBDictionary.TElDictionary) tmpRefParam;
            tmpRefParam = FMtx;
            SBUtils.Unit.FreeAndNil(ref tmpRefParam);
            FMtx = (SBSharedResource.TElSharedResource) tmpRefParam;
            base.Destroy();
        }
        
        public override void Clear() {
            FMtx.WaitToWrite();
            try {
                FDict.Clear();
            } finally {
                FMtx.Done();
            }
        }
        
        /// <summary>
        /// Returns the dictionary's own Boolean result for the insert.
        /// </summary>
        public override Boolean Add(Byte[] Handle, String Body) {
            FMtx.WaitToWrite();
            try {
                return FDict.Add(Handle, Body);
            } finally {
                FMtx.Done();
            }
        }
        
        /// <summary>
        /// An unknown handle yields EmptyString rather than null, so a missing handle and a stored
        /// empty body look the same; a non-string stored value also comes back as null through the
        /// "as" cast.
        /// </summary>
        public override String Get(Byte[] Handle) {
            FMtx.WaitToRead();
            try {
                Object Result = FDict.GetItem(Handle);
                if (Result != null)
                    return Result as String;
                else
                    return SBStrUtils.__Global.EmptyString;
            } finally {
                FMtx.Done();
            }
        }
    }

    public class __Global
    {
        public const TSBSAMLAccessLevel salDomain = TSBSAMLAccessLevel.salDomain;
        public const TSBSAMLAccessLevel salExactURL = TSBSAMLAccessLevel.salExactURL;
        public const TSBSAMLBindingMode sbmIncomingRequest = TSBSAMLBindingMode.sbmIncomingRequest;
        public const TSBSAMLBindingMode sbmOutgoingResponse = TSBSAMLBindingMode.sbmOutgoingResponse;
        public const TSBSAMLBindingMode sbmOutgoingRequest = TSBSAMLBindingMode.sbmOutgoingRequest;
        public const TSBSAMLBindingMode sbmIncomingResponse = TSBSAMLBindingMode.sbmIncomingResponse;
        public const String SFailedToDownloadMetadata = "Failed to download metadata: ";
        public const String SWrongEntityID = "Wrong entityID attribute: ";
        public const String SWrongKeyDescriptor = "Metadata: wrong KeyDescriptor element";
        public const String SMetadataIncomplete = "Metadata is incomplete";
        public const String SMetadataExpired = "Matadata expired";
        public const String SMetadataMultipleDescriptorsAvailable = "Multiple descriptors are stored in metadata file. Please assign OnChooseMetadataIDPDescriptor event handler to choose the one to use.";
        public const String SDecryptionError = "Failed to decrypt encrypted XML element";
        public const String SFeatureNotAvailable = "The feature is not available on this platform";
        /// <summary>
        /// Profile values are bit flags (1 and 2), tested with &amp; against
        /// TElSAMLClientSettings.Profiles.
        /// </summary>
        public const Int32 scpWebSSO = 1;
        public const Int32 scpECP = 2;
        /// <summary>
        /// Client state codes that TElSAMLAdapter moves through from 1 to 7 and then back to
        /// scsStart.
        /// </summary>
        public const Int32 scsStart = 1;
        public const Int32 scsSAMLRequestRecv = 2;
        public const Int32 scsSAMLRequestSent = 3;
        public const Int32 scsIdentRecv = 4;
        public const Int32 scsIdentSent = 5;
        public const Int32 scsResponseRecv = 6;
        public const Int32 scsResponseSent = 7;
        internal const String SOnSAMLCredentialsChallengeRequired = "OnSAMLCredentialsChallenge event handler is required";
        internal const String SCredentialsURLNotSet = "TargetURL parameter of OnSAMLCredentialsChallenge event handler should be set to IDP URL that accepts login credentials";
        internal const String SUnsupportedFunction = "Unsupported";
        internal const String SCommonServerName = "SecureBlackbox SAML Server";
        
        /// <summary>
        /// Returns the OuterXML of the document element; Doc and its DocumentElement must not be
        /// null.
        /// </summary>
        public static String XMLDocToStr(SBXMLCore.TElXMLDOMDocument Doc) {
            String Result = Doc.DocumentElement.OuterXML;
            return Result;
        }
        
        /// <summary>
        /// Encodes the input as UTF-8, hashes all of its bytes with the algorithm selected by
        /// hash_alg, and releases the encoded buffer. A null byte array is hashed with length 0.
        /// </summary>
        public static Byte[] CalculateSourceID(String Input) {
            Byte[] InputBytes = SBStrUtils.__Global.StrToUTF8(Input);
            const Int32 hash_alg = 28929;
            Int32 tmpStrLen2 = (InputBytes != null) ? InputBytes.Length : 0;
            Byte[] Result = SBHashFunction.TElHashFunction.Hash(hash_alg, InputBytes, (Int32) (0), (Int32) (tmpStrLen2));
            SBUtils.Unit.ReleaseArray(ref InputBytes);
            return Result;
        }
        
        /// <summary>
        /// Frees whatever Target held, then sets Target to a fresh certificate filled by
        /// Cert.Clone, or to null when Cert is null. The caller keeps ownership of Cert, and Target
        /// owns its own instance.
        /// </summary>
        public static void  SetCertificate(ref SBX509.TElX509Certificate Target, SBX509.TElX509Certificate Cert) {
            Object tmpRefParam;
            if (Target != null) {
                tmpRefParam = Target;
                SBUtils.Unit.FreeAndNil(ref tmpRefParam);
                Target = (SBX509.TElX509Certificate) tmpRefParam;
            }
            if (Cert != null) {
                Target = new SBX509.TElX509Certificate();
                Cert.Clone(Target, true);
            } else
                Target = null;
        }
    }

    /// <summary>
    /// Alias of __Global under the name Unit.
    /// </summary>
    public class Unit : __Global {}

    /// <summary>
    /// SAML server exception whose constructors only forward their arguments to EElTCPServerError.
    /// </summary>
    public class EElSAMLServerError : SBTCPServer.EElTCPServerError
    {
        public EElSAMLServerError(String AMessage) : base(AMessage) {}
        public EElSAMLServerError(Int32 AErrorCode, String AMessage) : base(AErrorCode, AMessage) {}
        public EElSAMLServerError(Int32 AErrorCode, Int32 ASupplErrorCode, String AMessage) : base(AErrorCode, ASupplErrorCode, AMessage) {}
        public EElSAMLServerError(Int32 AErrorCode, String AMessage, System.Exception InnerException) : base(AErrorCode, AMessage, InnerException) {}
        public EElSAMLServerError(Int32 AErrorCode, String AMessage, Boolean AInsertErrorCodeToMessage) : base(AErrorCode, AMessage, AInsertErrorCodeToMessage) {}
        public EElSAMLServerError(Int32 AErrorCode, String AMessageFormat, String Param1) : base(AErrorCode, AMessageFormat, Param1) {}
        public EElSAMLServerError(Int32 AErrorCode, String AMessageFormat, Int32 Param1) : base(AErrorCode, AMessageFormat, Param1) {}
        public EElSAMLServerError(Int32 AErrorCode, String AMessageFormat, String Param1, Int32 Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) {}
        public EElSAMLServerError(Int32 AErrorCode, String AMessageFormat, Int32 Param1, String Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) {}
        public EElSAMLServerError(Int32 AErrorCode, String AMessageFormat, Int32 Param1, Int32 Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) {}
        public EElSAMLServerError(Int32 AErrorCode, String AMessageFormat, String Param1, String Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) {}
        public EElSAMLServerError(Int32 AErrorCode, String AMessageFormat, String Param1, Int32 Param2, Int32 Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3) {}
        public EElSAMLServerError(Int32 AErrorCode, String AMessageFormat, Int32 Param1, Int32 Param2, Int32 Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3) {}
        public EElSAMLServerError(Int32 AErrorCode, String AMessageFormat, Int32 Param1, Int32 Param2, Int32 Param3, Int32 Param4) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4) {}
        public EElSAMLServerError(Int32 AErrorCode, Int32 ASupplErrorCode, String AMessageFormat, String Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1) {}
        public EElSAMLServerError(Int32 AErrorCode, Int32 ASupplErrorCode, String AMessageFormat, Int32 Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1) {}
        public EElSAMLServerError(Int32 AErrorCode, Int32 ASupplErrorCode, String AMessageFormat, Int32 Param1, Int32 Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) {}
        public EElSAMLServerError(Int32 AErrorCode, Int32 ASupplErrorCode, String AMessageFormat, Int32 Param1, String Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) {}
        public EElSAMLServerError(Int32 AErrorCode, Int32 ASupplErrorCode, String AMessageFormat, String Param1, String Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) {}
    }
}

namespace SBXMLSAMLCommon
{
    using SBSAMLIdentityProvider;

    /// <summary>
    /// Per-adapter SAML client settings: an enabled flag, a profile bitmask, the current state
    /// code, the IdP URL and the protocol name last detected.
    /// </summary>
    public class TElSAMLClientSettings : SBBaseClasses.TSBDisposableBase
    {
        protected internal Boolean FEnabled;
        protected internal Int16 FProfiles;
        protected internal Int16 FState;
        protected internal String FIdPURL;
        protected internal String FProto;
        /// <summary>
        /// Both conditions are needed. With FEnabled true, FProfiles = 3 (WebSSO|ECP) gives 3 &amp;
        /// 1 = 1, so the result is true; FProfiles = 2 gives 0, so it is false.
        /// </summary>
        protected internal Boolean GetWebSSOEnabled() {
            Boolean Result = FEnabled && ((FProfiles & __Global.scpWebSSO) > 0);
            return Result;
        }
        
        /// <summary>
        /// Starts disabled, with only the WebSSO profile bit, in scsStart and with an empty IdP
        /// URL; FProto stays null until a binding is detected.
        /// </summary>
        public TElSAMLClientSettings() : base()
        {
            FEnabled = false;
            FProfiles = __Global.scpWebSSO;
            FState = __Global.scsStart;
            FIdPURL = SBStrUtils.__Global.EmptyString;
        }
        
        public override void Destroy()
        {
            SBUtils.Unit.ReleaseString(ref FIdPURL);
            SBUtils.Unit.ReleaseString(ref FProto);
            base.Destroy();
        }
        
        /// <summary>
        /// Resets only the state; Enabled, Profiles, IdPURL and Proto are kept.
        /// </summary>
        public void  Reset() {
            FState = __Global.scsStart;
        }
        
        public Boolean Enabled { 
            get { return FEnabled; }
            set { FEnabled = value; }
        }
        
        public Int16 Profiles { 
            get { return FProfiles; }
            set { FProfiles = value; }
        }
        
        public Int16 State { 
            get { return FState; }
            set { FState = value; }
        }
        
        public String Proto { 
            get { return FProto; }
            set { FProto = value; }
        }
        
        public String IdPURL { 
            get { return FIdPURL; }
            set { FIdPURL = value; }
        }
        
        public Boolean WebSSOEnabled { 
            get { return GetWebSSOEnabled(); }
        }
    }

    // TSBHTTPSAMLStateChanged and TSBHTTPSAMLCredentialsChallenge are declared once, in
    // SBXMLSAMLCommon/SBXMLSAMLCommon.Intf.cs.

    public class TElSAMLAdapter : SBHTTPSCommon.TElCustomSAMLAdapter
    {
        /// <summary>
        /// Created in the constructor and freed in Destroy. Its State is what every Handle* method
        /// branches on.
        /// </summary>
        protected internal TElSAMLClientSettings FSAMLSettings;
        /// <summary>
        /// Accumulates the bytes passed to HandleReadyData. HandleDocumentEnd detects SAML messages
        /// in it and passes it to the credentials handler, and Reset empties it.
        /// </summary>
        protected internal Byte[] FSAMLBuf;
        /// <summary>
        /// Set whenever a follow-up POST has been queued. HandlePerformExchange clears it and
        /// advances the state one step for that POST.
        /// </summary>
        protected internal Boolean FInSAMLPost;
        protected internal TSBHTTPSAMLStateChanged FOnSAMLStateChanged;
        protected internal SBXMLSAMLBind.TSBSAMLPOSTBindingParseForm FOnSAMLParseForm;
        protected internal TSBHTTPSAMLCredentialsChallenge FOnSAMLCredentialsChallenge;
        /// <summary>
        /// The new state is stored before the handler runs, so the handler sees the new value
        /// through SAMLSettings and receives the old one as its argument.
        /// </summary>
        protected internal void  DoSAMLChangeState(Int16 State) {
            Int16 OldState = FSAMLSettings.State;
            FSAMLSettings.State = State;
            if (FOnSAMLStateChanged != null)
                FOnSAMLStateChanged(this, OldState);
        }
        
        public TElSAMLAdapter() : base()
        {
            FSAMLSettings = new TElSAMLClientSettings();
            FSAMLBuf = SBUtils.Unit.EmptyArray();
        }
        
        public override void Destroy()
        {
            Object tmpRefParam;
            tmpRefParam = FSAMLSettings;
            SBUtils.Unit.FreeAndNil(ref tmpRefParam);
            FSAMLSettings = (TElSAMLClientSettings) tmpRefParam;
            SBUtils.Unit.ReleaseArray(ref FSAMLBuf);
            base.Destroy();
        }
        
        /// <summary>
        /// Runs when a whole document has been read and, depending on the state, turns the buffered
        /// page into the next POST by rewriting Param's relocation, method, content type and data
        /// streams. With Web SSO disabled it returns at once.
        /// </summary>
        public override void HandleDocumentEnd(SBHTTPSCommon.TElHTTPSClientParams Param) {
            TElSAMLAdapter Self = this;
            _THTTPSAMLSTmp Temp;
            SBXMLSAMLBind.TSBSAMLDataType tp;
            SBXMLSAMLBind.TElSAMLPOSTBinding Binding;
            String StrData;
            String Protocol;
            String URL;
            String P;
            String Name;
            String Value;
            Boolean HasValue;
            System.IO.MemoryStream RequestStream;
            Byte[] Request;
            Byte[] Data;
            Byte[] PN;
            SBStringList.TElStringList Params;
            Int32 i;
            // Bundles the adapter and the request parameters so the static helper methods can
            // reach both through one ref argument.
            _THTTPSAMLSTmp StaticTemp = new _THTTPSAMLSTmp();
            Object tmpRefParam;
            StaticTemp.Self = this;
            StaticTemp.Param = Param;
            Temp = StaticTemp;
            Name = null;
            URL = null;
            Value = null;
            HasValue = false;
            Request = null;
            if (!FSAMLSettings.WebSSOEnabled)
                return ;
            // From scsStart, only a buffered SAML request is acted on; anything else leaves the
            // exchange untouched.
            if (FSAMLSettings.State == __Global.scsStart)
            {
                tp = SBXMLSAMLBind.TElSAMLPOSTBinding.Detect(FSAMLBuf, out Protocol);
                if (tp != SBXMLSAMLBind.TSBSAMLDataType.sdtRequest)
                    return ;
                FSAMLSettings.Proto = Protocol;
                Binding = new SBXMLSAMLBind.TElSAMLPOSTBinding();
                try {
                    Binding.Mode = SBXMLSAMLBind.TSBSAMLPOSTBindingMode.spmClient;
                    // Forwards the application's form-parsing handler so the binding can use it
                    // while reading the buffered page.
                    Binding.OnParseForm += FOnSAMLParseForm;
                    StrData = SBUtils.Unit.StringOfBytes(FSAMLBuf);
                    // The request is loaded from the buffered page and written back out in
                    // form-encoded form by SaveRequest, which becomes the new POST body.
                    Binding.LoadRequest(StrData);
                    SBUtils.Unit.ReleaseString(ref StrData);
                    StrData = Binding.SaveRequest(null);
                    Request = SBUtils.Unit.BytesOfString(StrData);
                    SBUtils.Unit.ReleaseString(ref StrData);
                    Self.DoSAMLChangeState(__Global.scsSAMLRequestRecv);
                    // Redirects the client to the binding's target URL as a form POST that carries
                    // the re-encoded request.
                    Temp.Param.DoReconnect = true;
                    Temp.Param.IntoDataRedirection = true;
                    Temp.Param.RelocationURL = Binding.URL;
                    Temp.Param.RequestMethod = 2;
                    Temp.Param.ContentLength = -1;
                    Temp.Param.ContentType = "application/x-www-form-urlencoded";
                    RequestStream = new System.IO.MemoryStream();
                    RequestStream.Write(Request, (Int32) (0), ((Request != null) ? Request.Length : 0));
                    SBUtils.Unit.ReleaseArray(ref Request);
                    RequestStream.Position = 0;
                    Temp.Param.DataStreams.Clear();
                    Temp.Param.SentStreams.Clear();
                    // The data streams are rebuilt as an empty stream followed by the request
                    // body, and the sent streams are cleared.
                    Temp.Param.DataStreams.Add(new SBStreams.TElDataStream(new System.IO.MemoryStream(), true));
                    Temp.Param.DataStreams.Add(new SBStreams.TElDataStream(RequestStream, true));
                    // Lets the next HandlePerformExchange move scsSAMLRequestRecv to
                    // scsSAMLRequestSent.
                    FInSAMLPost = true;
                } finally {
                    // The binding is freed in the finally block even if loading or saving the
                    // request throws.
                    tmpRefParam = Binding;
                    SBUtils.Unit.FreeAndNil(ref tmpRefParam);
                    Binding = (SBXMLSAMLBind.TElSAMLPOSTBinding) tmpRefParam;
                }
            } else
                if ((Temp.Param.ServerStatusCode == 200) && ((FSAMLSettings.State == __Global.scsSAMLRequestRecv) || (FSAMLSettings.State == __Global.scsSAMLRequestSent)))
            {
                // Reached on HTTP 200 after a request was received or sent. For a LogoutRequest
                // the flow ends here and returns to scsStart without another POST.
                if (SBStrUtils.__Global.StringEquals(FSAMLSettings.Proto, "LogoutRequest"))
                {
                    Self.DoSAMLChangeState(__Global.scsStart);
                    return ;
                }
                // If the IdP already answered with a SAML response, the identification step is
                // skipped: the state jumps to scsIdentSent and the response is posted on at once.
                if (SBXMLSAMLBind.TElSAMLPOSTBinding.Detect(FSAMLBuf, out Protocol) == SBXMLSAMLBind.TSBSAMLDataType.sdtResponse)
                {
                    Self.DoSAMLChangeState(__Global.scsIdentSent);
                    _DoSendSAMLPostResponse(ref Temp);
                    return ;
                }
                // Otherwise the page needs credentials, so the application's challenge handler is
                // required and an EElSAMLError is thrown without one.
                Self.DoSAMLChangeState(__Global.scsIdentRecv);
                if (FOnSAMLCredentialsChallenge == null)
                    throw new SBXMLSAMLCore.EElSAMLError(__Global.SOnSAMLCredentialsChallengeRequired);
                Params = new SBStringList.TElStringList();
                try {
                    // The handler gets the current URL and the buffered page bytes. It must set
                    // URL to the address that takes the credentials and fill Params with
                    // "name=value" or bare "name" entries; an empty URL raises an error.
                    FOnSAMLCredentialsChallenge(this, Temp.Param.URL, FSAMLBuf, ref URL, Params);
                    if (SBStrUtils.__Global.SBLength(URL) == 0)
                        throw new SBXMLSAMLCore.EElSAMLError(__Global.SCredentialsURLNotSet);
                    SBUtils.Unit.SetLength(ref Request, 0);
                    // Builds the form body from Params. For instance, entries "user=u1", "pass=p1"
                    // and "remember" give "user=u1&pass=p1&remember"; names and values are
                    // URL-encoded separately.
                    Int32 stop = Params.Count - 1;
                    i = 0;
                    if (i <= stop)
                    {
                        stop++;
                        do  {
                            // Entries that do not split into name and value are sent as the
                            // encoded name alone.
                            _GetSAMLPOSTResponseParam(ref Temp, Params[i], ref Name, ref Value, ref HasValue);
                            if (HasValue)
                                P = SBEncoding.__Global.URLEncode(Name) + "=" + SBEncoding.__Global.URLEncode(Value);
                            else
                                P = SBEncoding.__Global.URLEncode(Name);
                            Data = Request;
                            // "&" goes before every entry except the first, so the body never
                            // starts with a separator.
                            if (i == 0)
                                PN = SBUtils.Unit.BytesOfString(P);
                            else
                                PN = SBUtils.Unit.BytesOfString("&" + P);
                            // Each pass makes a new concatenated array and releases the previous
                            // body and the piece just added.
                            Request = SBUtils.Unit.SBConcatArrays(Data, PN);
                            SBUtils.Unit.ReleaseArray(ref Data);
                            SBUtils.Unit.ReleaseArray(ref PN);
                            i++;
                        } while (i != stop);
                    }
                    RequestStream = new System.IO.MemoryStream();
                    RequestStream.Write(Request, (Int32) (0), ((Request != null) ? Request.Length : 0));
                    SBUtils.Unit.ReleaseArray(ref Request);
                    // Same POST setup as the request branch, but aimed at the URL the credentials
                    // handler returned.
                    Temp.Param.DoReconnect = true;
                    Temp.Param.IntoDataRedirection = true;
                    Temp.Param.RelocationURL = URL;
                    Temp.Param.RequestMethod = 2;
                    Temp.Param.ContentLength = -1;
                    Temp.Param.ContentType = "application/x-www-form-urlencoded";
                    RequestStream.Position = 0;
                    Temp.Param.SentStreams.Clear();
                    Temp.Param.DataStreams.Clear();
                    Temp.Param.DataStreams.Add(new SBStreams.TElDataStream(new System.IO.MemoryStream(), true));
                    Temp.Param.DataStreams.Add(new SBStreams.TElDataStream(RequestStream, true));
                    // Lets HandlePerformExchange move scsIdentRecv to scsIdentSent once the
                    // credentials are posted.
                    FInSAMLPost = true;
                } finally {
                    // Params is freed in the finally block, including when the handler or the URL
                    // check throws.
                    tmpRefParam = Params;
                    SBUtils.Unit.FreeAndNil(ref tmpRefParam);
                    Params = (SBStringList.TElStringList) tmpRefParam;
                }
            } else
                if (FSAMLSettings.State == __Global.scsIdentSent)
            {
                // After credentials are sent, a page holding a SAML response is forwarded on; any
                // other page is left alone so the state waits.
                if (SBXMLSAMLBind.TElSAMLPOSTBinding.Detect(FSAMLBuf, out Protocol) != SBXMLSAMLBind.TSBSAMLDataType.sdtResponse)
                    return ;
                // In the final branch below, scsResponseSent is set back to scsStart by a direct
                // assignment, so no state-change event fires for that step.
                _DoSendSAMLPostResponse(ref Temp);
            } else
                if (FSAMLSettings.State == __Global.scsResponseSent)
                FSAMLSettings.State = __Global.scsStart;
        }
        
        /// <summary>
        /// Empties the response buffer only; the SAML state and settings are kept.
        /// </summary>
        public override void Reset() {
            SBUtils.Unit.ReleaseArray(ref FSAMLBuf);
            FSAMLBuf = SBUtils.Unit.EmptyArray();
        }
        
        /// <summary>
        /// Runs when the queued POST is performed. The flag is cleared first, so each queued POST
        /// advances the state at most once: scsSAMLRequestRecv to Sent, scsIdentRecv to
        /// scsIdentSent, and scsResponseRecv to Sent.
        /// </summary>
        public override void HandlePerformExchange(SBHTTPSCommon.TElHTTPSClientParams Param) {
            TElSAMLAdapter Self = this;
            if (FInSAMLPost)
            {
                FInSAMLPost = false;
                if (FSAMLSettings.State == __Global.scsSAMLRequestRecv)
                    Self.DoSAMLChangeState(__Global.scsSAMLRequestSent);
                else if (FSAMLSettings.State == __Global.scsIdentRecv)
                    Self.DoSAMLChangeState(__Global.scsIdentSent);
                else if (FSAMLSettings.State == __Global.scsResponseRecv)
                    Self.DoSAMLChangeState(__Global.scsResponseSent);
            }
        }
        
        /// <summary>
        /// With Web SSO on, every redirection is allowed. In scsStart, a new URL carrying a
        /// redirect-binding SAML request moves the state to scsSAMLRequestRecv.
        /// </summary>
        public override void HandleRedirection(SBHTTPSCommon.TElHTTPSClientParams Param) {
            TElSAMLAdapter Self = this;
            String Protocol;
            if (FSAMLSettings.WebSSOEnabled)
            {
                Param.AllowRedirection = true;
                if (FSAMLSettings.State == __Global.scsStart)
                {
                    if (SBXMLSAMLBind.TElSAMLRedirectBinding.Detect(Param.NewURL, out Protocol) == SBXMLSAMLBind.TSBSAMLDataType.sdtRequest)
                    {
                        Self.DoSAMLChangeState(__Global.scsSAMLRequestRecv);
                    }
                    // Proto takes whatever protocol Detect reported, even when the URL held no
                    // request.
                    FSAMLSettings.Proto = Protocol;
                }
            }
        }
        
        /// <summary>
        /// Appends each chunk to FSAMLBuf only while Web SSO is enabled. With 10 buffered bytes and
        /// a 4-byte chunk, the buffer grows to 14 and the chunk is copied in at offset 10; a null
        /// chunk adds nothing.
        /// </summary>
        public override void HandleReadyData(Byte[] Buf) {
            if (FSAMLSettings.WebSSOEnabled)
            {
                Int32 OldLen;
                OldLen = (FSAMLBuf != null) ? FSAMLBuf.Length : 0;
                SBUtils.Unit.SetLength(ref FSAMLBuf, OldLen + ((Buf != null) ? Buf.Length : 0));
                SBUtils.Unit.SBMove(Buf, 0, FSAMLBuf, OldLen, (Buf != null) ? Buf.Length : 0);
            }
        }
        
        /// <summary>
        /// Exposes the settings object itself; changes made through it act directly on the
        /// adapter's state machine.
        /// </summary>
        public TElSAMLClientSettings SAMLSettings { 
            get { return FSAMLSettings; }
        }

        /// <summary>
        /// Each accessor combines or removes delegates on the backing field, so several handlers
        /// can be attached.
        /// </summary>
        public event TSBHTTPSAMLStateChanged OnSAMLStateChanged { 
            add { FOnSAMLStateChanged = (TSBHTTPSAMLStateChanged) Delegate.Combine(FOnSAMLStateChanged, value); }
            remove { FOnSAMLStateChanged = (TSBHTTPSAMLStateChanged) Delegate.Remove(FOnSAMLStateChanged, value); }
        }

        public event SBXMLSAMLBind.TSBSAMLPOSTBindingParseForm OnSAMLParseForm { 
            add { FOnSAMLParseForm = (SBXMLSAMLBind.TSBSAMLPOSTBindingParseForm) Delegate.Combine(FOnSAMLParseForm, value); }
            remove { FOnSAMLParseForm = (SBXMLSAMLBind.TSBSAMLPOSTBindingParseForm) Delegate.Remove(FOnSAMLParseForm, value); }
        }

        public event TSBHTTPSAMLCredentialsChallenge OnSAMLCredentialsChallenge { 
            add { FOnSAMLCredentialsChallenge = (TSBHTTPSAMLCredentialsChallenge) Delegate.Combine(FOnSAMLCredentialsChallenge, value); }
            remove { FOnSAMLCredentialsChallenge = (TSBHTTPSAMLCredentialsChallenge) Delegate.Remove(FOnSAMLCredentialsChallenge, value); }
        }

        /// <summary>
        /// Re-encodes the buffered SAML response through a client-mode POST binding and queues it
        /// as a form POST to the binding's URL. It sets scsResponseRecv first, so
        /// HandlePerformExchange later advances it to scsResponseSent.
        /// </summary>
        private static void _DoSendSAMLPostResponse(ref _THTTPSAMLSTmp Temp) {
            SBXMLSAMLBind.TElSAMLPOSTBinding Binding;
            System.IO.MemoryStream ResponseStream;
            String StrData;
            Byte[] Response;
            Object tmpRefParam;
            Binding = new SBXMLSAMLBind.TElSAMLPOSTBinding();
            try {
                Binding.Mode = SBXMLSAMLBind.TSBSAMLPOSTBindingMode.spmClient;
                Binding.OnParseForm += Temp.Self.FOnSAMLParseForm;
                StrData = SBUtils.Unit.StringOfBytes(Temp.Self.FSAMLBuf);
                Binding.LoadResponse(StrData);
                SBUtils.Unit.ReleaseString(ref StrData);
                StrData = Binding.SaveResponse(null);
                Response = SBUtils.Unit.BytesOfString(StrData);
                SBUtils.Unit.ReleaseString(ref StrData);
                // The state change happens before Param is rewritten, so a state handler sees
                // scsResponseRecv while the old request settings are still in place.
                Temp.Self.DoSAMLChangeState(__Global.scsResponseRecv);
                Temp.Param.DoReconnect = true;
                Temp.Param.IntoDataRedirection = true;
                Temp.Param.RelocationURL = Binding.URL;
                Temp.Param.RequestMethod = 2;
                Temp.Param.ContentLength = -1;
                Temp.Param.ContentType = "application/x-www-form-urlencoded";
                ResponseStream = new System.IO.MemoryStream();
                ResponseStream.Write(Response, (Int32) (0), ((Response != null) ? Response.Length : 0));
                SBUtils.Unit.ReleaseArray(ref Response);
                ResponseStream.Position = 0;
                Temp.Param.SentStreams.Clear();
                Temp.Param.DataStreams.Clear();
                Temp.Param.DataStreams.Add(new SBStreams.TElDataStream(new System.IO.MemoryStream(), true));
                Temp.Param.DataStreams.Add(new SBStreams.TElDataStream(ResponseStream, true));
                Temp.Self.FInSAMLPost = true;
            } finally {
                tmpRefParam = Binding;
                SBUtils.Unit.FreeAndNil(ref tmpRefParam);
                Binding = (SBXMLSAMLBind.TElSAMLPOSTBinding) tmpRefParam;
            }
        }

        /// <summary>
        /// Splits one Params entry into name and value. When no value is found, ValueExists is
        /// false and the whole entry becomes the name.
        /// </summary>
        private static void _GetSAMLPOSTResponseParam(ref _THTTPSAMLSTmp Temp, String Param, ref String ParamName, ref String ParamValue, ref Boolean ValueExists) {
            ValueExists = SBStrUtils.__Global.StringSplitPV(Param, out ParamName, out ParamValue);
            if (!ValueExists)
                ParamName = Param;
        }

        /// <summary>
        /// Carries the adapter and the current client parameters together so the static helpers can
        /// act on both.
        /// </summary>
        private struct _THTTPSAMLSTmp
        {
            public TElSAMLAdapter Self;
            public SBHTTPSCommon.TElHTTPSClientParams Param;
        }
    }
}

namespace SBXMLSAMLCommon
{
    using SBSAMLIdentityProvider;

    /// <summary>
    /// Non-instantiable holder for one shared static Int16.
    /// </summary>
    internal class TSBSAMLClientState
    {
		public static Int16 Value;
        private TSBSAMLClientState() {}
    }

    /// <summary>
    /// Same holder pattern as TSBSAMLClientState, with its own shared static Int16.
    /// </summary>
    internal class TSBSAMLClientProfiles
    {
		public static Int16 Value;
        private TSBSAMLClientProfiles() {}
    }
}
