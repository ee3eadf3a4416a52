/*
 * Defines three TElSymmetricCrypto subclasses for fixed algorithm IDs. Each has a nested MetaClass
 * singleton that acts as a factory, with one @new overload per constructor shape, so code that
 * holds only a MetaClass can build the matching subclass. Rabbit forwards its constructor
 * arguments to the base class. The Identity and ChaCha20 constructors that take no manager always
 * pass their own fixed ID and a null provider to the base class, while the manager overloads
 * forward everything unchanged. ChaCha20 adds a block counter that is read from and written to the
 * active context when one exists.
 */
using System;

namespace SBSymmetricCrypto
{
	using System;

	/// <summary>
	/// Symmetric crypto object whose default algorithm ID is 28705; it adds no state or behaviour
	/// of its own beyond construction and its metaclass.
	/// </summary>
	public class TElRabbitSymmetricCrypto : TElSymmetricCrypto
	{
		/// <summary>
		/// The parameterless constructor fixes the algorithm ID to 28705, with the default mode and
		/// no explicit provider.
		/// </summary>
		public TElRabbitSymmetricCrypto() : base(28705, TSBSymmetricCryptoMode.cmDefault, (SBCryptoProv.TElCustomCryptoProvider)null)
		{
		}
		
		public TElRabbitSymmetricCrypto(int AlgID, TSBSymmetricCryptoMode Mode = TSBSymmetricCryptoMode.cmDefault, SBCryptoProv.TElCustomCryptoProvider CryptoProvider = null) : base(AlgID, Mode, CryptoProvider)
		{
		}
		
		public TElRabbitSymmetricCrypto(byte[] AlgOID, TSBSymmetricCryptoMode Mode = TSBSymmetricCryptoMode.cmDefault, SBCryptoProv.TElCustomCryptoProvider CryptoProvider = null) : base(AlgOID, Mode, CryptoProvider)
		{
		}
		
		/// <summary>
		/// The base constructor here receives no ID, so FAlgID is assigned only after it returns;
		/// this also replaces any ID the base constructor set.
		/// </summary>
		public TElRabbitSymmetricCrypto(TSBSymmetricCryptoMode Mode = TSBSymmetricCryptoMode.cmDefault, SBCryptoProv.TElCustomCryptoProvider CryptoProvider = null) : base(Mode, CryptoProvider)
		{
			FAlgID = 28705;
		}

		public TElRabbitSymmetricCrypto(int AlgID, TSBSymmetricCryptoMode Mode, SBCryptoProv.TElCustomCryptoProviderManager Manager, SBCryptoProv.TElCustomCryptoProvider CryptoProvider) : base(AlgID, Mode, Manager, CryptoProvider)
		{
		}
		
		public TElRabbitSymmetricCrypto(byte[] AlgOID, TSBSymmetricCryptoMode Mode, SBCryptoProv.TElCustomCryptoProviderManager Manager, SBCryptoProv.TElCustomCryptoProvider CryptoProvider) : base(AlgOID, Mode, Manager, CryptoProvider)
		{
		}
		
		public TElRabbitSymmetricCrypto(TSBSymmetricCryptoMode Mode, SBCryptoProv.TElCustomCryptoProviderManager Manager, SBCryptoProv.TElCustomCryptoProvider CryptoProvider) : base(Mode, Manager, CryptoProvider)
		{
		}

		/// <summary>
		/// Returns the shared singleton rather than a new object, so metaclass identity can be
		/// compared across instances of this class.
		/// </summary>
		public override TElSymmetricCrypto.MetaClass GetMetaClass()
		{
			return TElRabbitSymmetricCrypto.MetaClass.Instance;
		}

		public new class MetaClass : TElSymmetricCrypto.MetaClass
		{
			public static readonly MetaClass Instance;
			
			/// <summary>
			/// The static constructor runs once, before Instance is first read, so every caller
			/// sees the same object.
			/// </summary>
			static MetaClass()
			{
				Instance = new MetaClass();
			}
			
			/// <summary>
			/// Protected so that outside code cannot create more metaclass objects than the
			/// singleton.
			/// </summary>
			protected MetaClass() : base()
			{
			}
			
			public override Type ActualType()
			{
				return typeof(TElRabbitSymmetricCrypto);
			}
			
			public override object @new()
			{
				return new TElRabbitSymmetricCrypto();
			}
			
			public override object @new(int AlgID, TSBSymmetricCryptoMode Mode, SBCryptoProv.TElCustomCryptoProvider CryptoProvider)
			{
				return new TElRabbitSymmetricCrypto(AlgID, Mode, CryptoProvider);
			}
			
			public override object @new(byte[] AlgOID, TSBSymmetricCryptoMode Mode, SBCryptoProv.TElCustomCryptoProvider CryptoProvider)
			{
				return new TElRabbitSymmetricCrypto(AlgOID, Mode, CryptoProvider);
			}
			
			public override object @new(TSBSymmetricCryptoMode Mode, SBCryptoProv.TElCustomCryptoProvider CryptoProvider)
			{
				return new TElRabbitSymmetricCrypto(Mode, CryptoProvider);
			}

			public override object @new(int AlgID, TSBSymmetricCryptoMode Mode, SBCryptoProv.TElCustomCryptoProviderManager Manager, SBCryptoProv.TElCustomCryptoProvider CryptoProvider)
			{
				return new TElRabbitSymmetricCrypto(AlgID, Mode, Manager, CryptoProvider);
			}
			
			public override object @new(byte[] AlgOID, TSBSymmetricCryptoMode Mode, SBCryptoProv.TElCustomCryptoProviderManager Manager, SBCryptoProv.TElCustomCryptoProvider CryptoProvider)
			{
				return new TElRabbitSymmetricCrypto(AlgOID, Mode, Manager, CryptoProvider);
			}
			
			public override object @new(TSBSymmetricCryptoMode Mode, SBCryptoProv.TElCustomCryptoProviderManager Manager, SBCryptoProv.TElCustomCryptoProvider CryptoProvider)
			{
				return new TElRabbitSymmetricCrypto(Mode, Manager, CryptoProvider);
			}
		}
	}
	
	/// <summary>
	/// Symmetric crypto object that is always built for algorithm ID 28682 unless one of the
	/// manager overloads is used.
	/// </summary>
	public class TElIdentitySymmetricCrypto : TElSymmetricCrypto
	{
		public TElIdentitySymmetricCrypto() : base(28682, TSBSymmetricCryptoMode.cmDefault, (SBCryptoProv.TElCustomCryptoProvider)null)
		{
		}
		
		/// <summary>
		/// AlgID and CryptoProvider are accepted but not used: the base class always receives 28682
		/// and a null provider, and only Mode is forwarded. The byte[] and mode-only overloads
		/// below behave the same way.
		/// </summary>
		public TElIdentitySymmetricCrypto(int AlgID, TSBSymmetricCryptoMode Mode = TSBSymmetricCryptoMode.cmDefault, SBCryptoProv.TElCustomCryptoProvider CryptoProvider = null) : base(28682, Mode, (SBCryptoProv.TElCustomCryptoProvider)null)
		{
		}
		
		public TElIdentitySymmetricCrypto(byte[] AlgOID, TSBSymmetricCryptoMode Mode = TSBSymmetricCryptoMode.cmDefault, SBCryptoProv.TElCustomCryptoProvider CryptoProvider = null) : base(28682, Mode, (SBCryptoProv.TElCustomCryptoProvider)null)
		{
		}
		
		public TElIdentitySymmetricCrypto(TSBSymmetricCryptoMode Mode = TSBSymmetricCryptoMode.cmDefault, SBCryptoProv.TElCustomCryptoProvider CryptoProvider = null) : base(28682, Mode, (SBCryptoProv.TElCustomCryptoProvider)null)
		{
		}

		/// <summary>
		/// Unlike the overloads above, the manager overloads forward the caller's ID or OID,
		/// manager and provider, so here a different AlgID does reach the base class.
		/// </summary>
		public TElIdentitySymmetricCrypto(int AlgID, TSBSymmetricCryptoMode Mode, SBCryptoProv.TElCustomCryptoProviderManager Manager, SBCryptoProv.TElCustomCryptoProvider CryptoProvider) : base(AlgID, Mode, Manager, CryptoProvider)
		{
		}

		public TElIdentitySymmetricCrypto(byte[] AlgOID, TSBSymmetricCryptoMode Mode, SBCryptoProv.TElCustomCryptoProviderManager Manager, SBCryptoProv.TElCustomCryptoProvider CryptoProvider) : base(AlgOID, Mode, Manager, CryptoProvider)
		{
		}

		public TElIdentitySymmetricCrypto(TSBSymmetricCryptoMode Mode, SBCryptoProv.TElCustomCryptoProviderManager Manager, SBCryptoProv.TElCustomCryptoProvider CryptoProvider) : base(Mode, Manager, CryptoProvider)
		{
		}

		/// <summary>
		/// Returns the Identity singleton, so factory calls made through it create
		/// TElIdentitySymmetricCrypto objects.
		/// </summary>
		public override TElSymmetricCrypto.MetaClass GetMetaClass()
		{
			return TElIdentitySymmetricCrypto.MetaClass.Instance;
		}

		/// <summary>
		/// Same singleton pattern as the Rabbit metaclass; Instance is built once in the static
		/// constructor.
		/// </summary>
		public new class MetaClass : TElSymmetricCrypto.MetaClass
		{
			public static readonly MetaClass Instance;
			
			static MetaClass()
			{
				Instance = new MetaClass();
			}
			
			protected MetaClass() : base()
			{
			}
			
			public override Type ActualType()
			{
				return typeof(TElIdentitySymmetricCrypto);
			}
			
			public override object @new()
			{
				return new TElIdentitySymmetricCrypto();
			}
			
			/// <summary>
			/// Forwards to the constructor that discards AlgID and CryptoProvider, so the object
			/// this returns always uses 28682.
			/// </summary>
			public override object @new(int AlgID, TSBSymmetricCryptoMode Mode, SBCryptoProv.TElCustomCryptoProvider CryptoProvider)
			{
				return new TElIdentitySymmetricCrypto(AlgID, Mode, CryptoProvider);
			}
			
			public override object @new(byte[] AlgOID, TSBSymmetricCryptoMode Mode, SBCryptoProv.TElCustomCryptoProvider CryptoProvider)
			{
				return new TElIdentitySymmetricCrypto(AlgOID, Mode, CryptoProvider);
			}
			
			public override object @new(TSBSymmetricCryptoMode Mode, SBCryptoProv.TElCustomCryptoProvider CryptoProvider)
			{
				return new TElIdentitySymmetricCrypto(Mode, CryptoProvider);
			}

			public override object @new(int AlgID, TSBSymmetricCryptoMode Mode, SBCryptoProv.TElCustomCryptoProviderManager Manager, SBCryptoProv.TElCustomCryptoProvider CryptoProvider)
			{
				return new TElIdentitySymmetricCrypto(AlgID, Mode, Manager, CryptoProvider);
			}
			
			public override object @new(byte[] AlgOID, TSBSymmetricCryptoMode Mode, SBCryptoProv.TElCustomCryptoProviderManager Manager, SBCryptoProv.TElCustomCryptoProvider CryptoProvider)
			{
				return new TElIdentitySymmetricCrypto(AlgOID, Mode, Manager, CryptoProvider);
			}
			
			public override object @new(TSBSymmetricCryptoMode Mode, SBCryptoProv.TElCustomCryptoProviderManager Manager, SBCryptoProv.TElCustomCryptoProvider CryptoProvider)
			{
				return new TElIdentitySymmetricCrypto(Mode, Manager, CryptoProvider);
			}
		}
	}
	
	/// <summary>
	/// ChaCha20 crypto object that adds a 32-bit block counter on top of the base class.
	/// </summary>
	public class TElChaCha20SymmetricCrypto : TElSymmetricCrypto
	{
		/// <summary>
		/// Holds the counter while no context exists, and keeps the last value passed to
		/// SetCounter.
		/// </summary>
		private uint FCounter;

		/// <summary>
		/// When a context is active, the provider's value is the one returned: the counter property
		/// buffer is decoded as an integer starting at offset 0 and reinterpreted as uint.
		/// Otherwise the locally stored field is returned.
		/// </summary>
		private uint GetCounter()
		{
			uint result;
			if (FContext != null)
				result = (uint)SBCryptoProvUtils.__Global.GetIntegerPropFromBuffer(FContext.GetContextProp(SBCryptoProv.__Global.SB_CTXPROP_CHACHA20_COUNTER, null), 0);
			else
				result = FCounter;
			return result;
		}
		
		/// <summary>
		/// The field is updated before the context, so a later read without a context still returns
		/// this value. The uint is cast to int for encoding, which keeps the same bits: for
		/// example, 0xFFFFFFFF becomes -1, and GetCounter turns it back into 0xFFFFFFFF.
		/// </summary>
		private void SetCounter(uint Value)
		{
			FCounter = Value;
			if (FContext != null)
				FContext.SetContextProp(SBCryptoProv.__Global.SB_CTXPROP_CHACHA20_COUNTER, SBCryptoProvUtils.__Global.GetBufferFromInteger((int) Value));
		}
		
		/// <summary>
		/// Calls base.Init first so the base setup completes, then resets the local counter to 0.
		/// </summary>
		protected override void Init()
		{
			base.Init();
			FCounter = 0;
		}
		
		public TElChaCha20SymmetricCrypto() : base(28708, TSBSymmetricCryptoMode.cmDefault, (SBCryptoProv.TElCustomCryptoProvider)null)
		{
		}
		
		/// <summary>
		/// AlgID and CryptoProvider are ignored and 28708 is passed with a null provider. Mode is
		/// assigned to FMode again after the base constructor returns, so the caller's mode is what
		/// the object holds.
		/// </summary>
		public TElChaCha20SymmetricCrypto(int AlgID, TSBSymmetricCryptoMode Mode = TSBSymmetricCryptoMode.cmDefault, SBCryptoProv.TElCustomCryptoProvider CryptoProvider = null) : base(28708, Mode, (SBCryptoProv.TElCustomCryptoProvider)null)
		{
			FMode = Mode;
		}
		
		public TElChaCha20SymmetricCrypto(byte[] AlgOID, TSBSymmetricCryptoMode Mode = TSBSymmetricCryptoMode.cmDefault, SBCryptoProv.TElCustomCryptoProvider CryptoProvider = null) : base(28708, Mode, (SBCryptoProv.TElCustomCryptoProvider)null)
		{
			FMode = Mode;
		}
		
		public TElChaCha20SymmetricCrypto(TSBSymmetricCryptoMode Mode = TSBSymmetricCryptoMode.cmDefault, SBCryptoProv.TElCustomCryptoProvider CryptoProvider = null) : base(28708, Mode, (SBCryptoProv.TElCustomCryptoProvider)null)
		{
			FMode = Mode;
		}

		/// <summary>
		/// The manager overloads forward the caller's ID or OID, manager and provider, and still
		/// assign FMode afterwards.
		/// </summary>
		public TElChaCha20SymmetricCrypto(int AlgID, TSBSymmetricCryptoMode Mode, SBCryptoProv.TElCustomCryptoProviderManager Manager, SBCryptoProv.TElCustomCryptoProvider CryptoProvider) : base(AlgID, Mode, Manager, CryptoProvider)
		{
			FMode = Mode;
		}
		
		public TElChaCha20SymmetricCrypto(byte[] AlgOID, TSBSymmetricCryptoMode Mode, SBCryptoProv.TElCustomCryptoProviderManager Manager, SBCryptoProv.TElCustomCryptoProvider CryptoProvider) : base(AlgOID, Mode, Manager, CryptoProvider)
		{
			FMode = Mode;
		}
		
		public TElChaCha20SymmetricCrypto(TSBSymmetricCryptoMode Mode, SBCryptoProv.TElCustomCryptoProviderManager Manager, SBCryptoProv.TElCustomCryptoProvider CryptoProvider) : base(Mode, Manager, CryptoProvider)
		{
			FMode = Mode;
		}

		/// <summary>
		/// Public access to the block counter. Reads and writes go through GetCounter and
		/// SetCounter, so they reach the provider context whenever one is present.
		/// </summary>
		public uint Counter
		{
			get
			{
				return GetCounter();
			}
			set
			{
				SetCounter(value);
			}
		}

		public override TElSymmetricCrypto.MetaClass GetMetaClass()
		{
			return TElChaCha20SymmetricCrypto.MetaClass.Instance;
		}

		/// <summary>
		/// Same singleton factory pattern as the other two metaclasses, typed to
		/// TElChaCha20SymmetricCrypto.
		/// </summary>
		public new class MetaClass : TElSymmetricCrypto.MetaClass
		{
			public static readonly MetaClass Instance;
			
			static MetaClass()
			{
				Instance = new MetaClass();
			}
			
			protected MetaClass() : base()
			{
			}
			
			public override Type ActualType()
			{
				return typeof(TElChaCha20SymmetricCrypto);
			}
			
			public override object @new()
			{
				return new TElChaCha20SymmetricCrypto();
			}
			
			public override object @new(int AlgID, TSBSymmetricCryptoMode Mode, SBCryptoProv.TElCustomCryptoProvider CryptoProvider)
			{
				return new TElChaCha20SymmetricCrypto(AlgID, Mode, CryptoProvider);
			}
			
			public override object @new(byte[] AlgOID, TSBSymmetricCryptoMode Mode, SBCryptoProv.TElCustomCryptoProvider CryptoProvider)
			{
				return new TElChaCha20SymmetricCrypto(AlgOID, Mode, CryptoProvider);
			}
			
			public override object @new(TSBSymmetricCryptoMode Mode, SBCryptoProv.TElCustomCryptoProvider CryptoProvider)
			{
				return new TElChaCha20SymmetricCrypto(Mode, CryptoProvider);
			}

			public override object @new(int AlgID, TSBSymmetricCryptoMode Mode, SBCryptoProv.TElCustomCryptoProviderManager Manager, SBCryptoProv.TElCustomCryptoProvider CryptoProvider)
			{
				return new TElChaCha20SymmetricCrypto(AlgID, Mode, Manager, CryptoProvider);
			}
			
			public override object @new(byte[] AlgOID, TSBSymmetricCryptoMode Mode, SBCryptoProv.TElCustomCryptoProviderManager Manager, SBCryptoProv.TElCustomCryptoProvider CryptoProvider)
			{
				return new TElChaCha20SymmetricCrypto(AlgOID, Mode, Manager, CryptoProvider);
			}
			
			public override object @new(TSBSymmetricCryptoMode Mode, SBCryptoProv.TElCustomCryptoProviderManager Manager, SBCryptoProv.TElCustomCryptoProvider CryptoProvider)
			{
				return new TElChaCha20SymmetricCrypto(Mode, Manager, CryptoProvider);
			}
		}
	}
	
	/// <summary>
	/// Holds one static metaclass reference. It has no initializer here, so it reads as null until
	/// something assigns it.
	/// </summary>
	internal static class TElSymmetricCryptoClass
	{
		public static TElSymmetricCrypto.MetaClass ghm;
	}
}
