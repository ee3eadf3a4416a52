/*
 * Declares an abstract provider type whose nested metaclass singleton reports the type and refuses
 * to construct instances, so only concrete subclasses can be created.
 */
using System;

namespace SBCryptoProv
{
	public abstract class TElBlackboxCryptoProvider : TElCustomCryptoProvider
    {
        #region metaclass
        public new class MetaClass : TElCustomCryptoProvider.MetaClass
        {
            /// <summary>
            /// Shared singleton that GetMetaClass hands back; the protected constructor keeps other
            /// code from making more.
            /// </summary>
            public static readonly TElBlackboxCryptoProvider.MetaClass Instance = new TElBlackboxCryptoProvider.MetaClass();
            protected MetaClass() {}
            public override Type ActualType()
            {
                return typeof(TElBlackboxCryptoProvider);
            }
            /// <summary>
            /// Both factory overloads throw, because this type is abstract and cannot be
            /// instantiated directly.
            /// </summary>
            public override object @new()
            {
                throw new Exception("abstract method");
            }
            public override object @new(TElCustomCryptoProviderOptions Options)
            {
                throw new Exception("abstract method");
            }
        }
        #endregion metaclass
        public override TElCustomCryptoProvider.MetaClass GetMetaClass()
        {
            return TElBlackboxCryptoProvider.MetaClass.Instance;
        }
        #region constructors
        protected TElBlackboxCryptoProvider() : base() {}
        /// <summary>
        /// Options are passed unchanged to the base provider.
        /// </summary>
        protected TElBlackboxCryptoProvider(TElCustomCryptoProviderOptions Options) : base(Options) {}
        #endregion constructors
    }
}
