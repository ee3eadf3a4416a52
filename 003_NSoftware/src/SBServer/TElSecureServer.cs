/*
 * Defines a server type that adds no behavior of its own to TElSSLServer. A nested metaclass
 * singleton reports this type and builds instances with or without an owner Component.
 */
using System;
using SBBaseClasses;
using SBSSLServer;
using SBSSLCommon;
using SBUtils;

namespace SBServer
{
    public class TElSecureServer : TElSSLServer
    {
        public override TElSSLClass.MetaClass GetMetaClass()
        {
            return TElSecureServer.MetaClass.Instance;
        }

        public TElSecureServer(Component Owner)
            : base(Owner)
        {
        }
        public TElSecureServer()
            : base()
        {
        }
        /// <summary>
        /// Hides the base MetaClass with new; the protected constructor means outside code reaches
        /// it only through Instance.
        /// </summary>
        new public class MetaClass : TElSSLServer.MetaClass
        {
            public static readonly MetaClass Instance = new TElSecureServer.MetaClass();

            protected MetaClass() : base()
            {

            }

            public override System.Type ActualType()
            {
                return typeof(TElSecureServer);
            }

            public override Object @new(Component Owner)
            {
                return new TElSecureServer(Owner);
            }
            public override Object @new()
            {
                return new TElSecureServer();
            }
        }

    }
}
