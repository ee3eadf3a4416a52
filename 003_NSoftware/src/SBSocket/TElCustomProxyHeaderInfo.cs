/*
 * An abstract base for parsed proxy headers: a subclass's Parse fills the source port, the source
 * address and a copy of the raw header, and these are exposed read-only. Both arrays start empty,
 * not null. MetaClass describes the type for code that creates instances by class; its @new throws
 * here and subclasses override it.
 */
namespace SBSocket
{
    using global::System;
    using global::SBUtils;
    using global::System.Net;
    using global::System.Net.Sockets;
    using global::SBSharedResource;
    using global::SBStringUtils;
    using global::SBTypes;
    
    public abstract class TElCustomProxyHeaderInfo
    {
        protected internal int FSourcePort;
        protected internal byte[] FSourceAddress;
        protected internal byte[] FCompleteRawHeader;

        /// <summary>
        /// The HAPROXY subclass returns 0 when more bytes are needed, -1 when the bytes are not a
        /// header, and otherwise the header length.
        /// </summary>
        protected internal abstract int Parse(byte[] Buffer);

        protected internal virtual void ReleaseFields()
        {
            SBUtils.__Global.ReleaseArrays(ref FSourceAddress, ref FCompleteRawHeader);
        }

        public TElCustomProxyHeaderInfo()
            : base()
        {
            this.FSourceAddress = SBUtils.__Global.EmptyArray();
            this.FCompleteRawHeader = SBUtils.__Global.EmptyArray();
        }

        public int SourcePort
        {
            get { return FSourcePort; }
        }

        public byte[] SourceAddress
        {
            get { return FSourceAddress; }
        }

        public byte[] CompleteRawHeader
        {
            get { return FCompleteRawHeader; }
        }

        public class MetaClass
        {

            public static readonly MetaClass Instance;

            protected MetaClass() { }

            static MetaClass()
            {
                Instance = new MetaClass();
            }

            public virtual Type ActualType()
            {
                return typeof(TElCustomProxyHeaderInfo);
            }

            public virtual object @new()
            {
                throw new Exception("abstract method");
            }
        }

        public virtual TElCustomProxyHeaderInfo.MetaClass GetMetaClass()
        {
            return TElCustomProxyHeaderInfo.MetaClass.Instance;
        }
    }
}
