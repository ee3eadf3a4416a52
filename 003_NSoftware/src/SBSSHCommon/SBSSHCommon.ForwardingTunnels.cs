/*
 * Holds SSH tunnel settings for X11 forwarding and local port forwarding, plus a parameter
 * carrier, an exception type, a cipher-priority comparer, static value holders and a
 * per-connection record for the simple SSH server. The X11 tunnel subscribes one handler to its
 * terminal info and, on each change, sends a resize request over every open connection. Local port
 * forwarding opens a connection by taking the SSH class's shared write lock, wrapping the origin
 * host and port in a TElLocalPortForwardSSHTunnelParams, passing it to InternalOpen, then freeing
 * it and releasing the lock. The comparer orders TElSSHCipherSortHelper entries from highest to
 * lowest priority.
 */
using System;
using System.Collections;
namespace SBSSHCommon
{
    public class TElX11ForwardSSHTunnel : TElCustomSSHTunnel
    {
        /// <summary>
        /// Bound once in the constructor to TerminalChange, so the same delegate instance is passed
        /// to both AddChangeNotification and RemoveChangeNotification and can be detached later.
        /// </summary>
        private SBSSHTerm.TSBTerminalChangeNotificationEvent TerminalChangeHandler;
        private byte[] FAuthenticationProtocol;
        private int FScreenNumber;
        private byte[] FCookie;
        private SBSSHTerm.TElTerminalInfo FTerminalInfo;
        /// <summary>
        /// Holds null or a shell, subsystem or command tunnel; SetTarget rejects every other tunnel
        /// type.
        /// </summary>
        private TElCustomSSHTunnel FTarget;
        private SBStringList.TElStringList FEnvironment;
        private bool FRequestTerminal;
        protected SBSSHTerm.TElTerminalInfo GetTerminalInfo()
        {
            SBSSHTerm.TElTerminalInfo result;
            result = FTerminalInfo;
            return result;
        }

        
        /// <summary>
        /// Detaches the handler from the previous info only when a different, non-null object was
        /// held, then attaches it to the new one. Assigning null detaches the old info and leaves
        /// nothing subscribed.
        /// </summary>
        protected void SetTerminalInfo(SBSSHTerm.TElTerminalInfo Info)
        {
            if ((FTerminalInfo != Info) && (FTerminalInfo != null))
            {
                FTerminalInfo.RemoveChangeNotification(TerminalChangeHandler);
            }

            FTerminalInfo = Info;
            if (FTerminalInfo != null)
            {
                FTerminalInfo.AddChangeNotification(TerminalChangeHandler);
            }
        }

        
        /// <summary>
        /// Null is accepted and clears the target. Any other type throws EElSSHError before the
        /// assignment, so the previous target stays in place.
        /// </summary>
        protected void SetTarget(TElCustomSSHTunnel Value)
        {
            if ((Value != null) && !((Value is TElShellSSHTunnel) || (Value is TElSubsystemSSHTunnel) || (Value is TElCommandSSHTunnel)))
            {
                throw new EElSSHError("Session-requesting tunnel objects are only allowed");
            }

            FTarget = Value;
        }

        
        /// <summary>
        /// Change-notification callback. It does nothing unless the tunnel is in a list that has an
        /// SSH class and terminal info is set. For each connection it asks that connection's parent
        /// to send a resize on its remote channel. With two connections the loop runs for I = 0 and
        /// I = 1, sending two requests with the same cols, rows, width and height.
        /// </summary>
        protected void TerminalChange(Object Sender)
        {
            int I;
            TElX11ForwardSSHTunnel self = this;
            if (((FTunnelList != null) && (FTunnelList.SSHClass != null)) && (FTerminalInfo != null))
            {
                for (I = 0; I <= self.ConnectionCount - 1; I++)
                {
                    self[I].FParent.SendTerminalResize(self[I].FRemoteChannel, FTerminalInfo.Cols, FTerminalInfo.Rows, FTerminalInfo.Width, FTerminalInfo.Height);
                }
            }
        }

        
        /// <summary>
        /// Creates the owned environment list, binds the change handler and defaults to requesting
        /// a terminal with no target. Terminal info starts null, so nothing is subscribed until
        /// TerminalInfo is assigned.
        /// </summary>
        public TElX11ForwardSSHTunnel(SBBaseClasses.Component AOwner) : base(AOwner)
        {
            FEnvironment = new SBStringList.TElStringList();
            TerminalChangeHandler = TerminalChange;
            FRequestTerminal = true;
            FTarget = null;
        }

        /// <summary>
        /// Parameterless form that passes a null owner to the main constructor.
        /// </summary>
        public TElX11ForwardSSHTunnel() : this((SBBaseClasses.Component)null)
        {
        }

        /// <summary>
        /// FreeAndNil takes a ref object, so the list goes through a temporary and is copied back,
        /// leaving FEnvironment null before the base class is destroyed.
        /// </summary>
        public override void Destroy()
        {
            object TempObj;
            TempObj = FEnvironment;
            SBUtils.__Global.FreeAndNil(ref TempObj);
            FEnvironment = (SBStringList.TElStringList)(TempObj);
            base.Destroy();
        }

        /// <summary>
        /// The setter stores the caller's array reference itself, so later writes to that array are
        /// seen through this property; Cookie behaves the same way.
        /// </summary>
        public byte[] AuthenticationProtocol
        {
            get
            {
                return FAuthenticationProtocol;
            }

            set
            {
                FAuthenticationProtocol = value;
            }
        }

        public byte[] Cookie
        {
            get
            {
                return FCookie;
            }

            set
            {
                FCookie = value;
            }
        }

        public int ScreenNumber
        {
            get
            {
                return FScreenNumber;
            }

            set
            {
                FScreenNumber = value;
            }
        }

        /// <summary>
        /// Assignment goes through SetTerminalInfo, so the change subscription follows whichever
        /// info object is current.
        /// </summary>
        public SBSSHTerm.TElTerminalInfo TerminalInfo
        {
            get
            {
                TElX11ForwardSSHTunnel self = this;
                return self.GetTerminalInfo();
            }

            set
            {
                TElX11ForwardSSHTunnel self = this;
                self.SetTerminalInfo(value);
            }
        }

        /// <summary>
        /// Read-only reference to the list created in the constructor. Callers change its contents
        /// rather than replace it, and the list is freed in Destroy.
        /// </summary>
        public SBStringList.TElStringList Environment
        {
            get
            {
                return FEnvironment;
            }
        }

        public bool RequestTerminal
        {
            get
            {
                return FRequestTerminal;
            }

            set
            {
                FRequestTerminal = value;
            }
        }

        /// <summary>
        /// The setter routes through SetTarget, so the type check applies to every assignment.
        /// </summary>
        public TElCustomSSHTunnel Target
        {
            get
            {
                return FTarget;
            }

            set
            {
                TElX11ForwardSSHTunnel self = this;
                self.SetTarget(value);
            }
        }
    }

    public class TElLocalPortForwardSSHTunnel : TElCustomSSHTunnel
    {
        private int FPort;
        private string FHost;
        private byte[] FToHost;
        private int FToPort;
        /// <summary>
        /// Protected access to the inherited FAutoOpen flag.
        /// </summary>
        protected bool AutoOpen
        {
            get
            {
                return FAutoOpen;
            }

            set
            {
                FAutoOpen = value;
            }
        }

        
        /// <summary>
        /// Converts the stored bytes to a string with StringOfBytes. Right after construction the
        /// array is empty, so this works before any host is set.
        /// </summary>
        public String GetToHost()
        {
            String result = default(String);
            result = SBUtils.__Global.StringOfBytes(FToHost);
            return result;
        }

        
        /// <summary>
        /// Converts the string with BytesOfString. ToHost and ToHostB read and write this same
        /// field, so setting one replaces the other.
        /// </summary>
        public void SetToHost(String AValue)
        {
            FToHost = SBUtils.__Global.BytesOfString(AValue);
        }

        public TElLocalPortForwardSSHTunnel(SBBaseClasses.Component AOwner) : base(AOwner)
        {
            // Starts FToHost as a zero-length array instead of null, so GetToHost and ToHostB work
            // before any assignment.
            SBUtils.__Global.SetLength(ref FToHost, 0);
        }

        public TElLocalPortForwardSSHTunnel() : this((SBBaseClasses.Component)null)
        {
        }

        public override void Destroy()
        {
            base.Destroy();
        }

        /// <summary>
        /// Reports failures through DoError with the caller's Data and returns without throwing. It
        /// uses code 701 when the tunnel is not in a list that has an SSH class, and 702 when that
        /// SSH class is not active. Otherwise it opens through InternalOpen with the origin host
        /// and port.
        /// </summary>
        public void Open(Object Data, String OrigHost, int OrigPort)
        {
            TElLocalPortForwardSSHTunnel self = this;
            TElLocalPortForwardSSHTunnelParams t = null;
            if ((FTunnelList == null) || (FTunnelList.FSSHClass == null))
            {
                self.DoError(701, Data);
                return;
            }

            if (((FTunnelList != null) && (FTunnelList.FSSHClass != null)) && !FTunnelList.FSSHClass.FActive)
            {
                self.DoError(702, Data);
                return;
            }

            // The write lock is held for the whole InternalOpen call. The outer finally releases
            // it even if building the parameters or opening throws.
            FTunnelList.FSSHClass.FSharedResource.WaitToWrite();
            try
            {
                // The parameters object exists only for the InternalOpen call. The inner finally
                // frees it as soon as that call returns or throws.
                t = new TElLocalPortForwardSSHTunnelParams(OrigHost, OrigPort);
                try
                {
                    InternalOpen(Data, t);
                }
                finally
                {
                    object TempObj_0 = t;
                    SBUtils.__Global.FreeAndNil(ref TempObj_0);
                    t = (TElLocalPortForwardSSHTunnelParams)(TempObj_0);
                }

            }
            finally
            {
                FTunnelList.FSSHClass.FSharedResource.Done();
            }

        }

        /// <summary>
        /// Raw byte form of the destination host; it shares storage with ToHost.
        /// </summary>
        public byte[] ToHostB
        {
            get
            {
                return FToHost;
            }

            set
            {
                FToHost = value;
            }
        }

        public int Port
        {
            get
            {
                return FPort;
            }

            set
            {
                FPort = value;
            }
        }

        public string Host
        {
            get
            {
                return FHost;
            }

            set
            {
                FHost = value;
            }
        }

        public string ToHost
        {
            get
            {
                TElLocalPortForwardSSHTunnel self = this;
                return self.GetToHost();
            }

            set
            {
                TElLocalPortForwardSSHTunnel self = this;
                self.SetToHost(value);
            }
        }

        public int ToPort
        {
            get
            {
                return FToPort;
            }

            set
            {
                FToPort = value;
            }
        }
    }

    /// <summary>
    /// Adds no members. Each constructor passes its arguments unchanged to ESecureBlackboxError, so
    /// this type differs from its base only in type, which lets handlers catch it separately.
    /// </summary>
    public class EElSSHSilentException : SBBaseClasses.ESecureBlackboxError
    {
        public EElSSHSilentException(string AMessage) : base(AMessage)
        {
        }

        public EElSSHSilentException(int AErrorCode, string AMessage) : base(AErrorCode, AMessage)
        {
        }

        public EElSSHSilentException(int AErrorCode, int ASupplErrorCode, string AMessage) : base(AErrorCode, ASupplErrorCode, AMessage)
        {
        }

        public EElSSHSilentException(int AErrorCode, string AMessage, System.Exception InnerException) : base(AErrorCode, AMessage, InnerException)
        {
        }

        public EElSSHSilentException(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage) : base(AErrorCode, AMessage, AInsertErrorCodeToMessage)
        {
        }

        public EElSSHSilentException(int AErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, AMessageFormat, Param1)
        {
        }

        public EElSSHSilentException(int AErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, AMessageFormat, Param1)
        {
        }

        public EElSSHSilentException(int AErrorCode, string AMessageFormat, string Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
        {
        }

        public EElSSHSilentException(int AErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
        {
        }

        public EElSSHSilentException(int AErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
        {
        }

        public EElSSHSilentException(int AErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
        {
        }

        public EElSSHSilentException(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
        {
        }

        public EElSSHSilentException(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
        {
        }

        public EElSSHSilentException(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4)
        {
        }

        public EElSSHSilentException(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
        {
        }

        public EElSSHSilentException(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
        {
        }

        public EElSSHSilentException(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
        {
        }

        public EElSSHSilentException(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
        {
        }

        public EElSSHSilentException(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
        {
        }
    }

    /// <summary>
    /// Carries the origin host and port into InternalOpen. The values are set only in the
    /// constructor and exposed read-only, so they cannot change during the open.
    /// </summary>
    public class TElLocalPortForwardSSHTunnelParams : TElCustomSSHTunnelParams
    {
        private string FOrigHost;
        private int FOrigPort;
        public TElLocalPortForwardSSHTunnelParams(string OrigHost, int OrigPort)
        {
            FOrigHost = OrigHost;
            FOrigPort = OrigPort;
        }

        public string OrigHost
        {
            get
            {
                return FOrigHost;
            }
        }

        public int OrigPort
        {
            get
            {
                return FOrigPort;
            }
        }
    }

    public class Unit : __Global
    {
    }

    /// <summary>
    /// Pairs an index with a priority so entries can be sorted by priority while keeping track of
    /// their original index.
    /// </summary>
    internal class TElSSHCipherSortHelper
    {
        protected internal int FIndex;
        protected internal int FPriority;
        public TElSSHCipherSortHelper(int Index, int Priority)
        {
            FIndex = Index;
            FPriority = Priority;
        }
    }

    /// <summary>
    /// IComparer for sorting TElSSHCipherSortHelper entries in descending priority.
    /// </summary>
    internal class TSSHCipherSortFuncClass : System.Collections.IComparer
    {
        /// <summary>
        /// Returns Y's priority minus X's, so higher priorities come first. For example, X at 3 and
        /// Y at 7 give 4, which is positive, so X is placed after Y. Both arguments must be
        /// TElSSHCipherSortHelper. Any other object makes `as` return null, and the field access
        /// then throws a NullReferenceException.
        /// </summary>
        public int Compare(object X, object Y)
        {
            int result;

            result = (Y as TElSSHCipherSortHelper).FPriority - (X as TElSSHCipherSortHelper).FPriority;
            return result;
        }

        public TSSHCipherSortFuncClass()
        {
        }
    }

    /// <summary>
    /// Each of these static classes holds one process-wide Value field that every user of the class
    /// shares.
    /// </summary>
    internal static class TSSHVersion
    {
        public static short Value;
    }

    /// <summary>
    /// Combination of supported versions.
    /// </summary>
    internal static class TSSHVersions
    {
        public static short Value;
    }

    /// <summary>
    /// SSH encryption algorithms.
    /// </summary>
    internal static class TSSHEncryptionAlgorithm
    {
        public static short Value;
    }

    /// <summary>
    /// SSH compression algorithms.
    /// </summary>
    internal static class TSSHCompressionAlgorithm
    {
        public static short Value;
    }

    /// <summary>
    /// SSH MAC algorithms.
    /// </summary>
    internal static class TSSHMacAlgorithm
    {
        public static short Value;
    }

    /// <summary>
    /// SSH key exchange algorithms.
    /// </summary>
    internal static class TSSHKexAlgorithm
    {
        public static short Value;
    }

    /// <summary>
    /// Public key algorithms.
    /// </summary>
    internal static class TSSHPublicKeyAlgorithm
    {
        public static short Value;
    }

    /// <summary>
    /// A single static byte array shared by all code that uses this class; it is null until
    /// assigned.
    /// </summary>
    internal static class PByteArray
    {
        public static byte[] Value;
    }
}


namespace SBSimpleSSHServer
{
    /// <summary>
    /// Per-connection record for the simple SSH server. Only Address and Port can be set through
    /// properties. All other values are written directly to their protected internal fields by code
    /// in the same assembly or in subclasses, and are exposed read-only.
    /// </summary>
    public class TElSimpleSSHServerConnectionInfo : SBBaseClasses.TSBDisposableBase
    {
        protected internal string FAddress;
        protected internal int FPort;
        protected internal int FEncryptionAlgorithmCS;
        protected internal int FEncryptionAlgorithmSC;
        protected internal int FEncryptionKeyBitsCS;
        protected internal int FEncryptionKeyBitsSC;
        protected internal int FMacAlgorithmCS;
        protected internal int FMacAlgorithmSC;
        protected internal int FCompressionAlgorithmCS;
        protected internal int FCompressionAlgorithmSC;
        protected internal int FKexAlgorithm;
        protected internal int FKexBits;
        protected internal int FPublicKeyAlgorithm;
        protected internal short FVersion;
        protected internal SBSSHKeyStorage.TElSSHKey FServerKey;
        protected internal SBSSHKeyStorage.TElSSHKey FClientKey;
        protected internal string FClientSoftwareName;
        protected internal string FKexLines;
        protected internal string FCloseReason;
        /// <summary>
        /// The byte counters are long, so totals larger than the int range fit.
        /// </summary>
        protected internal long FTotalBytesSent;
        protected internal long FTotalBytesReceived;
        /// <summary>
        /// Address starts as an empty string and Port as 0. Every other field keeps its default: 0
        /// for numbers and null for keys and strings.
        /// </summary>
        public TElSimpleSSHServerConnectionInfo()
        {
            FAddress = "";
            FPort = 0;
        }

        /// <summary>
        /// Adds nothing to the base class's cleanup.
        /// </summary>
        public override void Destroy()
        {
            base.Destroy();
        }

        /// <summary>
        /// Plain read-write access to the address field that the constructor sets to an empty
        /// string.
        /// </summary>
        public string Address
        {
            get
            {
                return FAddress;
            }

            set
            {
                FAddress = value;
            }
        }

        public int Port
        {
            get
            {
                return FPort;
            }

            set
            {
                FPort = value;
            }
        }

        /// <summary>
        /// This and the following read-only properties return their fields unchanged; each reads 0
        /// or null until code with internal access fills it in.
        /// </summary>
        public int EncryptionAlgorithmCS
        {
            get
            {
                return FEncryptionAlgorithmCS;
            }
        }

        public int EncryptionAlgorithmSC
        {
            get
            {
                return FEncryptionAlgorithmSC;
            }
        }

        public int EncryptionKeyBitsCS
        {
            get
            {
                return FEncryptionKeyBitsCS;
            }
        }

        public int EncryptionKeyBitsSC
        {
            get
            {
                return FEncryptionKeyBitsSC;
            }
        }

        public int MacAlgorithmCS
        {
            get
            {
                return FMacAlgorithmCS;
            }
        }

        public int MacAlgorithmSC
        {
            get
            {
                return FMacAlgorithmSC;
            }
        }

        public int CompressionAlgorithmCS
        {
            get
            {
                return FCompressionAlgorithmCS;
            }
        }

        public int CompressionAlgorithmSC
        {
            get
            {
                return FCompressionAlgorithmSC;
            }
        }

        public int KexAlgorithm
        {
            get
            {
                return FKexAlgorithm;
            }
        }

        public int KexBits
        {
            get
            {
                return FKexBits;
            }
        }

        public int PublicKeyAlgorithm
        {
            get
            {
                return FPublicKeyAlgorithm;
            }
        }

        public short Version
        {
            get
            {
                return FVersion;
            }
        }

        /// <summary>
        /// Returns the key object held in the field, not a copy; ClientKey does the same.
        /// </summary>
        public SBSSHKeyStorage.TElSSHKey ServerKey
        {
            get
            {
                return FServerKey;
            }
        }

        public SBSSHKeyStorage.TElSSHKey ClientKey
        {
            get
            {
                return FClientKey;
            }
        }

        public string ClientSoftwareName
        {
            get
            {
                return FClientSoftwareName;
            }
        }

        public string KexLines
        {
            get
            {
                return FKexLines;
            }
        }

        /// <summary>
        /// Null until code with internal access records a reason.
        /// </summary>
        public string CloseReason
        {
            get
            {
                return FCloseReason;
            }
        }

        /// <summary>
        /// Returns the stored counter as written; nothing here updates it.
        /// </summary>
        public long TotalBytesSent
        {
            get
            {
                return FTotalBytesSent;
            }
        }

        public long TotalBytesReceived
        {
            get
            {
                return FTotalBytesReceived;
            }
        }
    }
}
