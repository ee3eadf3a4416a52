/*
 * Holds the settings that one-time password servers share: a user storage and a Delta value, which
 * a derived time-based server uses as its tolerance. The nested metaclass is a singleton that
 * reports the concrete server type and constructs a server for a given storage, so code holding
 * only a metaclass can create a server.
 */
using System;
using SBCustomCertStorage;
using SBOTPCommon;
using SBTypes;

namespace SBOTPServer
{
	[PopulateAsyncMethods(true)]
	public class TElOTPServer : TElOTPClass
	{
        /// <summary>
        /// Starts at zero, meaning only the exact time step is accepted; the time-based server also
        /// tries this many steps on each side of it.
        /// </summary>
        protected internal int FDelta;

        protected internal TElOTPUserStorage FOTPUserStorage;

        /// <summary>
        /// Only replaces the reference; the previous storage is neither freed nor changed.
        /// </summary>
        protected internal void SetOTPUserStorage(TElOTPUserStorage Value)
        {
            if (Value != FOTPUserStorage)
            {
                FOTPUserStorage = Value;
            }
        }

        public TElOTPServer(TElOTPUserStorage OTPUserStorage) : base(null)
        {
            FDelta = 0;
            FOTPUserStorage = OTPUserStorage;
        }
        
        public override void Destroy()
		{
            base.Destroy();
        }
        
        public int Delta { get => FDelta; set => FDelta = value; }

        public TElOTPUserStorage OTPUserStorage { get => FOTPUserStorage; set => SetOTPUserStorage(value); }

        public virtual MetaClass GetMetaClass()
        {
            return MetaClass.Instance;
        }

        public class MetaClass
        {
            public static readonly MetaClass Instance;

            protected MetaClass()
            {
            }

            static MetaClass()
            {
                Instance = new MetaClass();
            }

            public virtual Type ActualType()
            {
                return typeof(TElOTPServer);
            }

            public virtual object @new(TElOTPUserStorage OTPUserStorage)
            {
                return new TElOTPServer(OTPUserStorage);
            }
        }

    }
}
