namespace SBSocket
{
    using global::System;
    using global::SBUtils;
    using global::SBStringUtils;
    using global::System.Net;
    using global::System.Net.Sockets;
    using global::SBSharedResource;
    using global::SBTypes;

    // Base class for all socket bindings.
    public class TElCustomSocketBinding
    {
        protected internal int FPort;
        protected internal String FLocalIntfAddress;
        protected internal Boolean FReuseAddress;
        protected internal Boolean FDualStack;

        public TElCustomSocketBinding()
            : base()
        {
            // Defaults: empty interface address, port 0, no address reuse, no dual stack.
            this.FLocalIntfAddress = SBStrUtils.__Global.EmptyString;
            this.FPort = 0;
            this.FReuseAddress = false;
            this.FDualStack = false;
        }


        public virtual void Assign(TElCustomSocketBinding Source)
        {
            // A null source leaves every field unchanged rather than resetting them.
            if (Source != null)
            {
                this.FLocalIntfAddress = Source.FLocalIntfAddress;
                this.FPort = Source.FPort;
                this.FReuseAddress = Source.FReuseAddress;
                this.FDualStack = Source.FDualStack;
            }
        }


        // Specifies the local interface address of the outgoing packet.
        public String LocalIntfAddress
        {
            get { return FLocalIntfAddress; }

            set { FLocalIntfAddress = value; }
        }


        // Specifies the local port to use to make the outgoing connection.
        public int Port
        {
            get { return FPort; }

            set { FPort = value; }
        }


        // Indicates whether the local address should be available for reuse.
        public bool ReuseAddress
        {
            get { return FReuseAddress; }

            set { FReuseAddress = value; }
        }


        // Specifies whether the socket should use the dual stack communication with
        // IPv6 enabled transport layer.
        public bool DualStack
        {
            get { return FDualStack; }

            set { FDualStack = value; }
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
                return typeof(TElCustomSocketBinding);
            }

            public virtual object @new()
            {
                return new TElCustomSocketBinding();
            }
        }
        /// <summary>
        /// Virtual so each derived binding returns its own metaclass instance.
        /// </summary>
        public virtual TElCustomSocketBinding.MetaClass GetMetaClass()
        {
            return TElCustomSocketBinding.MetaClass.Instance;
        }
    }
}
