/*
 * A socket binding that adds a local port range, FPortRangeFrom to FPortRangeTo, to the settings
 * inherited from TElCustomSocketBinding. Both ends start at 0. Assign lets the base copy the
 * shared settings first and then copies the range only when the source is itself a client binding.
 * MetaClass exposes the type and a factory through one static Instance, which GetMetaClass
 * returns.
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
    public class TElClientSocketBinding : TElCustomSocketBinding
    {
        protected internal int FPortRangeFrom;
        protected internal int FPortRangeTo;

        public TElClientSocketBinding()
            : base()
        {
            this.FPortRangeFrom = 0;
            this.FPortRangeTo = 0;
        }

        /// <summary>
        /// A plain TElCustomSocketBinding source copies only the base fields and leaves this
        /// binding's range unchanged; a null source changes nothing, since the base skips it and
        /// the type test fails.
        /// </summary>
        public override void Assign(TElCustomSocketBinding Source)
        {
            base.Assign(Source);
            if (Source is TElClientSocketBinding)
            {
                this.FPortRangeFrom = (((TElClientSocketBinding)Source)).FPortRangeFrom;
                this.FPortRangeTo = (((TElClientSocketBinding)Source)).FPortRangeTo;
            }
        }

        // Specifies the start of the local port range to connect from.
        public int PortRangeFrom
        {
            get { return FPortRangeFrom; }

            // No check ties PortRangeFrom to PortRangeTo; each can be set to any int
            // independently.
            set { FPortRangeFrom = value; }
        }

        // Specifies the end of the local port range to connect from.
        public int PortRangeTo
        {
            get { return FPortRangeTo; }

            set { FPortRangeTo = value; }
        }

        public new class MetaClass : TElCustomSocketBinding.MetaClass
        {
            
            public static readonly MetaClass Instance;

            protected MetaClass() { }

            static MetaClass()
            {
                Instance = new MetaClass();
            }

            public override Type ActualType()
            {
                return typeof(TElClientSocketBinding);
            }

            /// <summary>
            /// Creates a fresh client binding with a zero port range, as the constructor sets.
            /// </summary>
            public override object @new()
            {
                return new TElClientSocketBinding();
            }
        }

        public override TElCustomSocketBinding.MetaClass GetMetaClass()
        {
            return TElClientSocketBinding.MetaClass.Instance;
        }
    }
}
