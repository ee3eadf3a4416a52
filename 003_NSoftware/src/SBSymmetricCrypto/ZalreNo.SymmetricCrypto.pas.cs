/*
 * Defines seven cipher-specific subclasses of TElSymmetricCrypto: Twofish, IDEA, CAST128, DES,
 * Camellia, Serpent and SEED. None of them holds encryption logic of its own; each only fixes or
 * forwards an algorithm identifier to the base class. Every class has the same seven constructors.
 * The parameterless one and the one taking only a mode and provider set the class's own numeric
 * AlgID, while the rest pass a caller-supplied AlgID or AlgOID, with an optional provider manager,
 * straight to the base. Each class also nests a singleton MetaClass, returned by GetMetaClass,
 * whose ActualType and @new overloads mirror the constructors. This lets code holding only a
 * metaclass create an instance of the matching type. Only the IDEA class checks provider support
 * before setting its identifier.
 */
using System;
using System.Security;

using SBTypes;
using SBStrUtils;
using SBUtils;
using SBSymmetricCrypto;
namespace SBSymmetricCrypto
{
	 public class TElTwofishSymmetricCrypto : TElSymmetricCrypto 
	{
		
		/// <summary>
		/// A plain `new TElTwofishSymmetricCrypto()` lands here, not on the mode-and-provider
		/// overload below, because C# prefers the candidate that needs no default arguments. So
		/// 28689 reaches the base through its AlgID constructor, with cmDefault and a null
		/// provider, instead of being assigned after the base call.
		/// </summary>
		public TElTwofishSymmetricCrypto() : 
				base (28689, TSBSymmetricCryptoMode.cmDefault, (SBCryptoProv.TElCustomCryptoProvider)null)
			{
		}
		
		/// <summary>
		/// Forwards the caller's AlgID unchanged; this class neither checks it nor swaps in 28689,
		/// so the object carries whatever identifier was passed. Mode and provider default to
		/// cmDefault and null when omitted.
		/// </summary>
		public TElTwofishSymmetricCrypto(int AlgID, TSBSymmetricCryptoMode Mode = TSBSymmetricCryptoMode.cmDefault, SBCryptoProv.TElCustomCryptoProvider CryptoProvider = null) : 
				base(AlgID, Mode, CryptoProvider)
			{
		}
		
		/// <summary>
		/// Chooses the algorithm by an object identifier in raw bytes instead of a number; the
		/// bytes and the other arguments go to the base as given, and interpreting them is left to
		/// the base class.
		/// </summary>
		public TElTwofishSymmetricCrypto(byte[] AlgOID, TSBSymmetricCryptoMode Mode = TSBSymmetricCryptoMode.cmDefault, SBCryptoProv.TElCustomCryptoProvider CryptoProvider = null) : 
				base(AlgOID, Mode, CryptoProvider)
			{
		}

		/// <summary>
		/// Reached when a mode or provider is supplied without an AlgID, for example `new
		/// TElTwofishSymmetricCrypto(TSBSymmetricCryptoMode.cmDefault)`; the base constructor
		/// receives no identifier from this overload.
		/// </summary>
		public TElTwofishSymmetricCrypto(TSBSymmetricCryptoMode Mode = TSBSymmetricCryptoMode.cmDefault, SBCryptoProv.TElCustomCryptoProvider CryptoProvider = null) : 
				base(Mode, CryptoProvider)
		{
			
			// Runs after the base constructor has returned, so the identifier is in place once
			// construction finishes but cannot be seen by anything the base constructor itself
			// does.
			FAlgID = 28689;
		}

		/// <summary>
		/// The three manager overloads, this one and the two below, have no default arguments; they
		/// hand the manager to the base alongside the provider, and how the two are combined is
		/// decided there.
		/// </summary>
		public TElTwofishSymmetricCrypto(int AlgID, TSBSymmetricCryptoMode Mode, SBCryptoProv.TElCustomCryptoProviderManager Manager, SBCryptoProv.TElCustomCryptoProvider CryptoProvider) : 
				base(AlgID, Mode, Manager, CryptoProvider)
		{

		}

		/// <summary>
		/// Same as the AlgOID overload above with an explicit provider manager added; every
		/// argument must be given.
		/// </summary>
		public TElTwofishSymmetricCrypto(byte[] AlgOID, TSBSymmetricCryptoMode Mode, SBCryptoProv.TElCustomCryptoProviderManager Manager, SBCryptoProv.TElCustomCryptoProvider CryptoProvider) : 
				base(AlgOID, Mode, Manager, CryptoProvider)
		{

		}

		/// <summary>
		/// Unlike the mode-and-provider constructor without a manager, this one assigns no 28689,
		/// so FAlgID keeps whatever the base constructor left in it.
		/// </summary>
		public TElTwofishSymmetricCrypto(TSBSymmetricCryptoMode Mode, SBCryptoProv.TElCustomCryptoProviderManager Manager, SBCryptoProv.TElCustomCryptoProvider CryptoProvider) : 
				base(Mode, Manager, CryptoProvider)
		{

		}

		/// <summary>
		/// Returns the shared singleton rather than a new object, so every Twofish instance reports
		/// the same metaclass.
		/// </summary>
		public override SBSymmetricCrypto.TElSymmetricCrypto.MetaClass GetMetaClass()
		{
			return TElTwofishSymmetricCrypto.MetaClass.Instance;
		}

		/// <summary>
		/// The `new` modifier hides the base class's nested MetaClass of the same name;
		/// GetMetaClass still hands it out typed as the base metaclass, which it derives from.
		/// </summary>
		public new class MetaClass : SBSymmetricCrypto.TElSymmetricCrypto.MetaClass
		{
			/// <summary>
			/// Created once when the type is first used; with the constructor protected, this is
			/// the only instance the class creates itself.
			/// </summary>
			public static readonly TElTwofishSymmetricCrypto.MetaClass Instance = new TElTwofishSymmetricCrypto.MetaClass();

			protected MetaClass() : base() {}

			public override Type ActualType()
			{
				return typeof(SBSymmetricCrypto.TElTwofishSymmetricCrypto);
			}

			public override Object @new()
			{
				// Resolves to the parameterless constructor, so the created object gets 28689
				// through the base AlgID constructor. Every @new returns Object, so callers must
				// cast the result.
				return new SBSymmetricCrypto.TElTwofishSymmetricCrypto();
			}

			public override Object @new(int AlgID, TSBSymmetricCryptoMode Mode, SBCryptoProv.TElCustomCryptoProvider CryptoProvider)
			{
				// Each @new overload calls the constructor with the same parameter list, so
				// argument handling matches direct construction exactly, including a caller AlgID
				// that differs from 28689.
				return new SBSymmetricCrypto.TElTwofishSymmetricCrypto(AlgID, Mode, CryptoProvider);
			}

			public override Object @new(byte[] AlgOID, TSBSymmetricCryptoMode Mode, SBCryptoProv.TElCustomCryptoProvider CryptoProvider)
			{
				return new SBSymmetricCrypto.TElTwofishSymmetricCrypto(AlgOID, Mode, CryptoProvider);
			}

			public override Object @new(TSBSymmetricCryptoMode Mode, SBCryptoProv.TElCustomCryptoProvider CryptoProvider)
			{
				// Goes to the mode-and-provider constructor, which assigns 28689 after the base
				// constructor has run.
				return new SBSymmetricCrypto.TElTwofishSymmetricCrypto(Mode, CryptoProvider);
			}

			public override Object @new(int AlgID, TSBSymmetricCryptoMode Mode, SBCryptoProv.TElCustomCryptoProviderManager Manager, SBCryptoProv.TElCustomCryptoProvider CryptoProvider)
			{
				return new SBSymmetricCrypto.TElTwofishSymmetricCrypto(AlgID, Mode, Manager, CryptoProvider);
			}

			public override Object @new(byte[] AlgOID, TSBSymmetricCryptoMode Mode, SBCryptoProv.TElCustomCryptoProviderManager Manager, SBCryptoProv.TElCustomCryptoProvider CryptoProvider)
			{
				return new SBSymmetricCrypto.TElTwofishSymmetricCrypto(AlgOID, Mode, Manager, CryptoProvider);
			}

			public override Object @new(TSBSymmetricCryptoMode Mode, SBCryptoProv.TElCustomCryptoProviderManager Manager, SBCryptoProv.TElCustomCryptoProvider CryptoProvider)
			{
				// Goes to the manager constructor without an AlgID, which assigns no identifier of
				// its own.
				return new SBSymmetricCrypto.TElTwofishSymmetricCrypto(Mode, Manager, CryptoProvider);
			}
		}
	}

	 /// <summary>
	 /// Built like the Twofish class, with the fixed identifier 28692; the difference is the
	 /// mode-and-provider constructor, which refuses to finish when the chosen provider lacks
	 /// support.
	 /// </summary>
	 public class TElIDEASymmetricCrypto : TElSymmetricCrypto 
	{
		
		/// <summary>
		/// The parameterless constructor skips the support check done in the mode-and-provider
		/// overload; it hands 28692 straight to the base AlgID constructor.
		/// </summary>
		public TElIDEASymmetricCrypto() : 
				base (28692, TSBSymmetricCryptoMode.cmDefault, (SBCryptoProv.TElCustomCryptoProvider)null)
			{
		}
		
		public TElIDEASymmetricCrypto(int AlgID, TSBSymmetricCryptoMode Mode = TSBSymmetricCryptoMode.cmDefault, SBCryptoProv.TElCustomCryptoProvider CryptoProvider = null) : 
				base(AlgID, Mode, CryptoProvider)
			{
		}
		
		public TElIDEASymmetricCrypto(byte[] AlgOID, TSBSymmetricCryptoMode Mode = TSBSymmetricCryptoMode.cmDefault, SBCryptoProv.TElCustomCryptoProvider CryptoProvider = null) : 
				base(AlgOID, Mode, CryptoProvider)
			{
		}

		public TElIDEASymmetricCrypto(TSBSymmetricCryptoMode Mode = TSBSymmetricCryptoMode.cmDefault, SBCryptoProv.TElCustomCryptoProvider CryptoProvider = null) : 
				base(Mode, CryptoProvider)
		{
			// Alias for this, read only when the error message is built.
			TElIDEASymmetricCrypto Self = this;
			// GetSuitableCryptoProvider is asked only after the base constructor has run. The
			// requested Mode is first passed through ConvertSymmetricCryptoMode into the form
			// IsAlgorithmSupported takes. The check names 28692 directly because FAlgID has not
			// been assigned yet.
			if (!GetSuitableCryptoProvider().IsAlgorithmSupported(28692, SBSymmetricCrypto.__Global.ConvertSymmetricCryptoMode(Mode)))
			{
				// Throwing here aborts construction, so the caller gets an EElSymmetricCryptoError
				// instead of an object.
				throw new EElSymmetricCryptoError(String.Format("Unsupported algorithm {0}", Self.AlgID));
			}

			// Reached only when the provider reported support, so an object finished by this
			// constructor always has FAlgID 28692.
			FAlgID = 28692;
		}

		/// <summary>
		/// The explicit-AlgID, AlgOID and manager overloads do no support check in this class;
		/// whatever the base does is all that happens.
		/// </summary>
		public TElIDEASymmetricCrypto(int AlgID, TSBSymmetricCryptoMode Mode, SBCryptoProv.TElCustomCryptoProviderManager Manager, SBCryptoProv.TElCustomCryptoProvider CryptoProvider) : 
				base(AlgID, Mode, Manager, CryptoProvider)
		{

		}

		public TElIDEASymmetricCrypto(byte[] AlgOID, TSBSymmetricCryptoMode Mode, SBCryptoProv.TElCustomCryptoProviderManager Manager, SBCryptoProv.TElCustomCryptoProvider CryptoProvider) : 
				base(AlgOID, Mode, Manager, CryptoProvider)
		{

		}

		public TElIDEASymmetricCrypto(TSBSymmetricCryptoMode Mode, SBCryptoProv.TElCustomCryptoProviderManager Manager, SBCryptoProv.TElCustomCryptoProvider CryptoProvider) : 
				base(Mode, Manager, CryptoProvider)
		{

		}

		public override SBSymmetricCrypto.TElSymmetricCrypto.MetaClass GetMetaClass()
		{
			// Returns the IDEA singleton typed as the base metaclass.
			return TElIDEASymmetricCrypto.MetaClass.Instance;
		}

		public new class MetaClass : SBSymmetricCrypto.TElSymmetricCrypto.MetaClass
		{
			public static readonly TElIDEASymmetricCrypto.MetaClass Instance = new TElIDEASymmetricCrypto.MetaClass();

			protected MetaClass() : base() {}

			public override Type ActualType()
			{
				return typeof(SBSymmetricCrypto.TElIDEASymmetricCrypto);
			}

			public override Object @new()
			{
				// Calls the parameterless constructor, so objects made through this path skip the
				// support check.
				return new SBSymmetricCrypto.TElIDEASymmetricCrypto();
			}

			public override Object @new(int AlgID, TSBSymmetricCryptoMode Mode, SBCryptoProv.TElCustomCryptoProvider CryptoProvider)
			{
				return new SBSymmetricCrypto.TElIDEASymmetricCrypto(AlgID, Mode, CryptoProvider);
			}

			public override Object @new(byte[] AlgOID, TSBSymmetricCryptoMode Mode, SBCryptoProv.TElCustomCryptoProvider CryptoProvider)
			{
				return new SBSymmetricCrypto.TElIDEASymmetricCrypto(AlgOID, Mode, CryptoProvider);
			}

			public override Object @new(TSBSymmetricCryptoMode Mode, SBCryptoProv.TElCustomCryptoProvider CryptoProvider)
			{
				// Routes to the checking constructor, so this overload can throw
				// EElSymmetricCryptoError when the provider does not support 28692 in the given
				// mode.
				return new SBSymmetricCrypto.TElIDEASymmetricCrypto(Mode, CryptoProvider);
			}

			public override Object @new(int AlgID, TSBSymmetricCryptoMode Mode, SBCryptoProv.TElCustomCryptoProviderManager Manager, SBCryptoProv.TElCustomCryptoProvider CryptoProvider)
			{
				return new SBSymmetricCrypto.TElIDEASymmetricCrypto(AlgID, Mode, Manager, CryptoProvider);
			}

			public override Object @new(byte[] AlgOID, TSBSymmetricCryptoMode Mode, SBCryptoProv.TElCustomCryptoProviderManager Manager, SBCryptoProv.TElCustomCryptoProvider CryptoProvider)
			{
				return new SBSymmetricCrypto.TElIDEASymmetricCrypto(AlgOID, Mode, Manager, CryptoProvider);
			}

			public override Object @new(TSBSymmetricCryptoMode Mode, SBCryptoProv.TElCustomCryptoProviderManager Manager, SBCryptoProv.TElCustomCryptoProvider CryptoProvider)
			{
				return new SBSymmetricCrypto.TElIDEASymmetricCrypto(Mode, Manager, CryptoProvider);
			}
		}
	}

	 /// <summary>
	 /// Same layout as Twofish with the fixed identifier 28691; no constructor here checks provider
	 /// support.
	 /// </summary>
	 public class TElCAST128SymmetricCrypto : TElSymmetricCrypto 
	{
		
		/// <summary>
		/// Picked for a call with no arguments, passing 28691, cmDefault and a null provider to the
		/// base.
		/// </summary>
		public TElCAST128SymmetricCrypto() : 
				base (28691, TSBSymmetricCryptoMode.cmDefault, (SBCryptoProv.TElCustomCryptoProvider)null)
			{
		}
		
		public TElCAST128SymmetricCrypto(int AlgID, TSBSymmetricCryptoMode Mode = TSBSymmetricCryptoMode.cmDefault, SBCryptoProv.TElCustomCryptoProvider CryptoProvider = null) : 
				base(AlgID, Mode, CryptoProvider)
			{
		}
		
		public TElCAST128SymmetricCrypto(byte[] AlgOID, TSBSymmetricCryptoMode Mode = TSBSymmetricCryptoMode.cmDefault, SBCryptoProv.TElCustomCryptoProvider CryptoProvider = null) : 
				base(AlgOID, Mode, CryptoProvider)
			{
		}

		/// <summary>
		/// With no arguments this overload loses to the parameterless one above; it is used only
		/// when at least a mode or provider is supplied.
		/// </summary>
		public TElCAST128SymmetricCrypto(TSBSymmetricCryptoMode Mode = TSBSymmetricCryptoMode.cmDefault, SBCryptoProv.TElCustomCryptoProvider CryptoProvider = null) : 
				base(Mode, CryptoProvider)
		{
			
			// Set after base(Mode, CryptoProvider) returns, following the same order as the other
			// classes.
			FAlgID = 28691;
		}

		public TElCAST128SymmetricCrypto(int AlgID, TSBSymmetricCryptoMode Mode, SBCryptoProv.TElCustomCryptoProviderManager Manager, SBCryptoProv.TElCustomCryptoProvider CryptoProvider) : 
				base(AlgID, Mode, Manager, CryptoProvider)
		{

		}

		public TElCAST128SymmetricCrypto(byte[] AlgOID, TSBSymmetricCryptoMode Mode, SBCryptoProv.TElCustomCryptoProviderManager Manager, SBCryptoProv.TElCustomCryptoProvider CryptoProvider) : 
				base(AlgOID, Mode, Manager, CryptoProvider)
		{

		}

		/// <summary>
		/// Assigns no identifier, so an object built here may have an AlgID other than 28691.
		/// </summary>
		public TElCAST128SymmetricCrypto(TSBSymmetricCryptoMode Mode, SBCryptoProv.TElCustomCryptoProviderManager Manager, SBCryptoProv.TElCustomCryptoProvider CryptoProvider) : 
				base(Mode, Manager, CryptoProvider)
		{

		}

		public override SBSymmetricCrypto.TElSymmetricCrypto.MetaClass GetMetaClass()
		{
			// Returns the CAST128 singleton; the base-typed return lets callers handle every
			// cipher class alike.
			return TElCAST128SymmetricCrypto.MetaClass.Instance;
		}

		public new class MetaClass : SBSymmetricCrypto.TElSymmetricCrypto.MetaClass
		{
			/// <summary>
			/// Single shared instance; the protected constructor keeps other code from making more.
			/// </summary>
			public static readonly TElCAST128SymmetricCrypto.MetaClass Instance = new TElCAST128SymmetricCrypto.MetaClass();

			protected MetaClass() : base() {}

			public override Type ActualType()
			{
				return typeof(SBSymmetricCrypto.TElCAST128SymmetricCrypto);
			}

			public override Object @new()
			{
				// Parameterless construction, giving the object 28691.
				return new SBSymmetricCrypto.TElCAST128SymmetricCrypto();
			}

			public override Object @new(int AlgID, TSBSymmetricCryptoMode Mode, SBCryptoProv.TElCustomCryptoProvider CryptoProvider)
			{
				return new SBSymmetricCrypto.TElCAST128SymmetricCrypto(AlgID, Mode, CryptoProvider);
			}

			public override Object @new(byte[] AlgOID, TSBSymmetricCryptoMode Mode, SBCryptoProv.TElCustomCryptoProvider CryptoProvider)
			{
				return new SBSymmetricCrypto.TElCAST128SymmetricCrypto(AlgOID, Mode, CryptoProvider);
			}

			public override Object @new(TSBSymmetricCryptoMode Mode, SBCryptoProv.TElCustomCryptoProvider CryptoProvider)
			{
				return new SBSymmetricCrypto.TElCAST128SymmetricCrypto(Mode, CryptoProvider);
			}

			public override Object @new(int AlgID, TSBSymmetricCryptoMode Mode, SBCryptoProv.TElCustomCryptoProviderManager Manager, SBCryptoProv.TElCustomCryptoProvider CryptoProvider)
			{
				return new SBSymmetricCrypto.TElCAST128SymmetricCrypto(AlgID, Mode, Manager, CryptoProvider);
			}

			public override Object @new(byte[] AlgOID, TSBSymmetricCryptoMode Mode, SBCryptoProv.TElCustomCryptoProviderManager Manager, SBCryptoProv.TElCustomCryptoProvider CryptoProvider)
			{
				return new SBSymmetricCrypto.TElCAST128SymmetricCrypto(AlgOID, Mode, Manager, CryptoProvider);
			}

			public override Object @new(TSBSymmetricCryptoMode Mode, SBCryptoProv.TElCustomCryptoProviderManager Manager, SBCryptoProv.TElCustomCryptoProvider CryptoProvider)
			{
				return new SBSymmetricCrypto.TElCAST128SymmetricCrypto(Mode, Manager, CryptoProvider);
			}
		}
	}

	 /// <summary>
	 /// Fixed identifier 28674, otherwise built exactly like the classes above.
	 /// </summary>
	 public class TElDESSymmetricCrypto : TElSymmetricCrypto 
	{
		
		public TElDESSymmetricCrypto() : 
				base (28674, TSBSymmetricCryptoMode.cmDefault, (SBCryptoProv.TElCustomCryptoProvider)null)
			{
		}
		
		/// <summary>
		/// A caller's AlgID replaces 28674 entirely, so an object of this class can carry an
		/// identifier other than its own.
		/// </summary>
		public TElDESSymmetricCrypto(int AlgID, TSBSymmetricCryptoMode Mode = TSBSymmetricCryptoMode.cmDefault, SBCryptoProv.TElCustomCryptoProvider CryptoProvider = null) : 
				base(AlgID, Mode, CryptoProvider)
			{
		}
		
		public TElDESSymmetricCrypto(byte[] AlgOID, TSBSymmetricCryptoMode Mode = TSBSymmetricCryptoMode.cmDefault, SBCryptoProv.TElCustomCryptoProvider CryptoProvider = null) : 
				base(AlgOID, Mode, CryptoProvider)
			{
		}

		/// <summary>
		/// Mode-and-provider path: the base runs first, then 28674 is assigned.
		/// </summary>
		public TElDESSymmetricCrypto(TSBSymmetricCryptoMode Mode = TSBSymmetricCryptoMode.cmDefault, SBCryptoProv.TElCustomCryptoProvider CryptoProvider = null) : 
				base(Mode, CryptoProvider)
		{
			
			// Without this line an object built through this overload would keep the base
			// constructor's identifier rather than 28674.
			FAlgID = 28674;
		}

		public TElDESSymmetricCrypto(int AlgID, TSBSymmetricCryptoMode Mode, SBCryptoProv.TElCustomCryptoProviderManager Manager, SBCryptoProv.TElCustomCryptoProvider CryptoProvider) : 
				base(AlgID, Mode, Manager, CryptoProvider)
		{

		}

		public TElDESSymmetricCrypto(byte[] AlgOID, TSBSymmetricCryptoMode Mode, SBCryptoProv.TElCustomCryptoProviderManager Manager, SBCryptoProv.TElCustomCryptoProvider CryptoProvider) : 
				base(AlgOID, Mode, Manager, CryptoProvider)
		{

		}

		public TElDESSymmetricCrypto(TSBSymmetricCryptoMode Mode, SBCryptoProv.TElCustomCryptoProviderManager Manager, SBCryptoProv.TElCustomCryptoProvider CryptoProvider) : 
				base(Mode, Manager, CryptoProvider)
		{

		}

		public override SBSymmetricCrypto.TElSymmetricCrypto.MetaClass GetMetaClass()
		{
			// Returns the DES singleton.
			return TElDESSymmetricCrypto.MetaClass.Instance;
		}

		public new class MetaClass : SBSymmetricCrypto.TElSymmetricCrypto.MetaClass
		{
			public static readonly TElDESSymmetricCrypto.MetaClass Instance = new TElDESSymmetricCrypto.MetaClass();

			protected MetaClass() : base() {}

			public override Type ActualType()
			{
				// Yields the DES class itself, so a lookup by the metaclass's type finds this
				// class and not the base.
				return typeof(SBSymmetricCrypto.TElDESSymmetricCrypto);
			}

			public override Object @new()
			{
				return new SBSymmetricCrypto.TElDESSymmetricCrypto();
			}

			public override Object @new(int AlgID, TSBSymmetricCryptoMode Mode, SBCryptoProv.TElCustomCryptoProvider CryptoProvider)
			{
				return new SBSymmetricCrypto.TElDESSymmetricCrypto(AlgID, Mode, CryptoProvider);
			}

			public override Object @new(byte[] AlgOID, TSBSymmetricCryptoMode Mode, SBCryptoProv.TElCustomCryptoProvider CryptoProvider)
			{
				return new SBSymmetricCrypto.TElDESSymmetricCrypto(AlgOID, Mode, CryptoProvider);
			}

			public override Object @new(TSBSymmetricCryptoMode Mode, SBCryptoProv.TElCustomCryptoProvider CryptoProvider)
			{
				// Goes through the constructor that assigns 28674 after the base call.
				return new SBSymmetricCrypto.TElDESSymmetricCrypto(Mode, CryptoProvider);
			}

			public override Object @new(int AlgID, TSBSymmetricCryptoMode Mode, SBCryptoProv.TElCustomCryptoProviderManager Manager, SBCryptoProv.TElCustomCryptoProvider CryptoProvider)
			{
				return new SBSymmetricCrypto.TElDESSymmetricCrypto(AlgID, Mode, Manager, CryptoProvider);
			}

			public override Object @new(byte[] AlgOID, TSBSymmetricCryptoMode Mode, SBCryptoProv.TElCustomCryptoProviderManager Manager, SBCryptoProv.TElCustomCryptoProvider CryptoProvider)
			{
				return new SBSymmetricCrypto.TElDESSymmetricCrypto(AlgOID, Mode, Manager, CryptoProvider);
			}

			public override Object @new(TSBSymmetricCryptoMode Mode, SBCryptoProv.TElCustomCryptoProviderManager Manager, SBCryptoProv.TElCustomCryptoProvider CryptoProvider)
			{
				return new SBSymmetricCrypto.TElDESSymmetricCrypto(Mode, Manager, CryptoProvider);
			}
		}
	}

	 /// <summary>
	 /// Fixed identifier 28690; constructors and metaclass follow the Twofish pattern with no
	 /// support check.
	 /// </summary>
	 public class TElCamelliaSymmetricCrypto : TElSymmetricCrypto 
	{
		
		/// <summary>
		/// No-argument construction passes 28690 through the base AlgID constructor.
		/// </summary>
		public TElCamelliaSymmetricCrypto() : 
				base (28690, TSBSymmetricCryptoMode.cmDefault, (SBCryptoProv.TElCustomCryptoProvider)null)
			{
		}
		
		public TElCamelliaSymmetricCrypto(int AlgID, TSBSymmetricCryptoMode Mode = TSBSymmetricCryptoMode.cmDefault, SBCryptoProv.TElCustomCryptoProvider CryptoProvider = null) : 
				base(AlgID, Mode, CryptoProvider)
			{
		}
		
		public TElCamelliaSymmetricCrypto(byte[] AlgOID, TSBSymmetricCryptoMode Mode = TSBSymmetricCryptoMode.cmDefault, SBCryptoProv.TElCustomCryptoProvider CryptoProvider = null) : 
				base(AlgOID, Mode, CryptoProvider)
			{
		}

		/// <summary>
		/// Mode-and-provider path for Camellia; the identifier is only assigned once the base
		/// constructor has returned.
		/// </summary>
		public TElCamelliaSymmetricCrypto(TSBSymmetricCryptoMode Mode = TSBSymmetricCryptoMode.cmDefault, SBCryptoProv.TElCustomCryptoProvider CryptoProvider = null) : 
				base(Mode, CryptoProvider)
		{
			
			// Same post-base assignment as the other classes, here with 28690.
			FAlgID = 28690;
		}

		public TElCamelliaSymmetricCrypto(int AlgID, TSBSymmetricCryptoMode Mode, SBCryptoProv.TElCustomCryptoProviderManager Manager, SBCryptoProv.TElCustomCryptoProvider CryptoProvider) : 
				base(AlgID, Mode, Manager, CryptoProvider)
		{

		}

		public TElCamelliaSymmetricCrypto(byte[] AlgOID, TSBSymmetricCryptoMode Mode, SBCryptoProv.TElCustomCryptoProviderManager Manager, SBCryptoProv.TElCustomCryptoProvider CryptoProvider) : 
				base(AlgOID, Mode, Manager, CryptoProvider)
		{

		}

		/// <summary>
		/// No identifier is set here; FAlgID stays as the base constructor left it.
		/// </summary>
		public TElCamelliaSymmetricCrypto(TSBSymmetricCryptoMode Mode, SBCryptoProv.TElCustomCryptoProviderManager Manager, SBCryptoProv.TElCustomCryptoProvider CryptoProvider) : 
				base(Mode, Manager, CryptoProvider)
		{

		}

		public override SBSymmetricCrypto.TElSymmetricCrypto.MetaClass GetMetaClass()
		{
			return TElCamelliaSymmetricCrypto.MetaClass.Instance;
		}

		public new class MetaClass : SBSymmetricCrypto.TElSymmetricCrypto.MetaClass
		{
			/// <summary>
			/// Shared metaclass instance returned by every Camellia object's GetMetaClass.
			/// </summary>
			public static readonly TElCamelliaSymmetricCrypto.MetaClass Instance = new TElCamelliaSymmetricCrypto.MetaClass();

			protected MetaClass() : base() {}

			public override Type ActualType()
			{
				return typeof(SBSymmetricCrypto.TElCamelliaSymmetricCrypto);
			}

			public override Object @new()
			{
				// Parameterless construction, giving the object 28690.
				return new SBSymmetricCrypto.TElCamelliaSymmetricCrypto();
			}

			public override Object @new(int AlgID, TSBSymmetricCryptoMode Mode, SBCryptoProv.TElCustomCryptoProvider CryptoProvider)
			{
				return new SBSymmetricCrypto.TElCamelliaSymmetricCrypto(AlgID, Mode, CryptoProvider);
			}

			public override Object @new(byte[] AlgOID, TSBSymmetricCryptoMode Mode, SBCryptoProv.TElCustomCryptoProvider CryptoProvider)
			{
				return new SBSymmetricCrypto.TElCamelliaSymmetricCrypto(AlgOID, Mode, CryptoProvider);
			}

			public override Object @new(TSBSymmetricCryptoMode Mode, SBCryptoProv.TElCustomCryptoProvider CryptoProvider)
			{
				return new SBSymmetricCrypto.TElCamelliaSymmetricCrypto(Mode, CryptoProvider);
			}

			public override Object @new(int AlgID, TSBSymmetricCryptoMode Mode, SBCryptoProv.TElCustomCryptoProviderManager Manager, SBCryptoProv.TElCustomCryptoProvider CryptoProvider)
			{
				return new SBSymmetricCrypto.TElCamelliaSymmetricCrypto(AlgID, Mode, Manager, CryptoProvider);
			}

			public override Object @new(byte[] AlgOID, TSBSymmetricCryptoMode Mode, SBCryptoProv.TElCustomCryptoProviderManager Manager, SBCryptoProv.TElCustomCryptoProvider CryptoProvider)
			{
				return new SBSymmetricCrypto.TElCamelliaSymmetricCrypto(AlgOID, Mode, Manager, CryptoProvider);
			}

			public override Object @new(TSBSymmetricCryptoMode Mode, SBCryptoProv.TElCustomCryptoProviderManager Manager, SBCryptoProv.TElCustomCryptoProvider CryptoProvider)
			{
				return new SBSymmetricCrypto.TElCamelliaSymmetricCrypto(Mode, Manager, CryptoProvider);
			}
		}
	}

	 /// <summary>
	 /// Fixed identifier 28693, built on the same pattern and with no support check.
	 /// </summary>
	 public class TElSerpentSymmetricCrypto : TElSymmetricCrypto 
	{
		
		public TElSerpentSymmetricCrypto() : 
				base (28693, TSBSymmetricCryptoMode.cmDefault, (SBCryptoProv.TElCustomCryptoProvider)null)
			{
		}
		
		/// <summary>
		/// The caller's AlgID is passed on as is; 28693 applies only to the parameterless and
		/// mode-and-provider constructors.
		/// </summary>
		public TElSerpentSymmetricCrypto(int AlgID, TSBSymmetricCryptoMode Mode = TSBSymmetricCryptoMode.cmDefault, SBCryptoProv.TElCustomCryptoProvider CryptoProvider = null) : 
				base(AlgID, Mode, CryptoProvider)
			{
		}
		
		public TElSerpentSymmetricCrypto(byte[] AlgOID, TSBSymmetricCryptoMode Mode = TSBSymmetricCryptoMode.cmDefault, SBCryptoProv.TElCustomCryptoProvider CryptoProvider = null) : 
				base(AlgOID, Mode, CryptoProvider)
			{
		}

		/// <summary>
		/// Mode-and-provider path for Serpent; the base runs first.
		/// </summary>
		public TElSerpentSymmetricCrypto(TSBSymmetricCryptoMode Mode = TSBSymmetricCryptoMode.cmDefault, SBCryptoProv.TElCustomCryptoProvider CryptoProvider = null) : 
				base(Mode, CryptoProvider)
		{
			
			// Assigned last so the finished object reports 28693.
			FAlgID = 28693;
		}

		public TElSerpentSymmetricCrypto(int AlgID, TSBSymmetricCryptoMode Mode, SBCryptoProv.TElCustomCryptoProviderManager Manager, SBCryptoProv.TElCustomCryptoProvider CryptoProvider) : 
				base(AlgID, Mode, Manager, CryptoProvider)
		{

		}

		public TElSerpentSymmetricCrypto(byte[] AlgOID, TSBSymmetricCryptoMode Mode, SBCryptoProv.TElCustomCryptoProviderManager Manager, SBCryptoProv.TElCustomCryptoProvider CryptoProvider) : 
				base(AlgOID, Mode, Manager, CryptoProvider)
		{

		}

		public TElSerpentSymmetricCrypto(TSBSymmetricCryptoMode Mode, SBCryptoProv.TElCustomCryptoProviderManager Manager, SBCryptoProv.TElCustomCryptoProvider CryptoProvider) : 
				base(Mode, Manager, CryptoProvider)
		{

		}

		public override SBSymmetricCrypto.TElSymmetricCrypto.MetaClass GetMetaClass()
		{
			return TElSerpentSymmetricCrypto.MetaClass.Instance;
		}

		public new class MetaClass : SBSymmetricCrypto.TElSymmetricCrypto.MetaClass
		{
			/// <summary>
			/// Single Serpent metaclass instance, created on first use of the type.
			/// </summary>
			public static readonly TElSerpentSymmetricCrypto.MetaClass Instance = new TElSerpentSymmetricCrypto.MetaClass();

			protected MetaClass() : base() {}

			public override Type ActualType()
			{
				return typeof(SBSymmetricCrypto.TElSerpentSymmetricCrypto);
			}

			public override Object @new()
			{
				// Uses the parameterless constructor, so the object gets 28693.
				return new SBSymmetricCrypto.TElSerpentSymmetricCrypto();
			}

			public override Object @new(int AlgID, TSBSymmetricCryptoMode Mode, SBCryptoProv.TElCustomCryptoProvider CryptoProvider)
			{
				return new SBSymmetricCrypto.TElSerpentSymmetricCrypto(AlgID, Mode, CryptoProvider);
			}

			public override Object @new(byte[] AlgOID, TSBSymmetricCryptoMode Mode, SBCryptoProv.TElCustomCryptoProvider CryptoProvider)
			{
				return new SBSymmetricCrypto.TElSerpentSymmetricCrypto(AlgOID, Mode, CryptoProvider);
			}

			public override Object @new(TSBSymmetricCryptoMode Mode, SBCryptoProv.TElCustomCryptoProvider CryptoProvider)
			{
				return new SBSymmetricCrypto.TElSerpentSymmetricCrypto(Mode, CryptoProvider);
			}

			public override Object @new(int AlgID, TSBSymmetricCryptoMode Mode, SBCryptoProv.TElCustomCryptoProviderManager Manager, SBCryptoProv.TElCustomCryptoProvider CryptoProvider)
			{
				return new SBSymmetricCrypto.TElSerpentSymmetricCrypto(AlgID, Mode, Manager, CryptoProvider);
			}

			public override Object @new(byte[] AlgOID, TSBSymmetricCryptoMode Mode, SBCryptoProv.TElCustomCryptoProviderManager Manager, SBCryptoProv.TElCustomCryptoProvider CryptoProvider)
			{
				return new SBSymmetricCrypto.TElSerpentSymmetricCrypto(AlgOID, Mode, Manager, CryptoProvider);
			}

			public override Object @new(TSBSymmetricCryptoMode Mode, SBCryptoProv.TElCustomCryptoProviderManager Manager, SBCryptoProv.TElCustomCryptoProvider CryptoProvider)
			{
				return new SBSymmetricCrypto.TElSerpentSymmetricCrypto(Mode, Manager, CryptoProvider);
			}
		}
	}

	 /// <summary>
	 /// Fixed identifier 28704, built on the same pattern with no support check.
	 /// </summary>
	 public class TElSEEDSymmetricCrypto : TElSymmetricCrypto 
	{
		
		/// <summary>
		/// Passes 28704 with cmDefault and a null provider to the base AlgID constructor.
		/// </summary>
		public TElSEEDSymmetricCrypto() : 
				base (28704, TSBSymmetricCryptoMode.cmDefault, (SBCryptoProv.TElCustomCryptoProvider)null)
			{
		}
		
		public TElSEEDSymmetricCrypto(int AlgID, TSBSymmetricCryptoMode Mode = TSBSymmetricCryptoMode.cmDefault, SBCryptoProv.TElCustomCryptoProvider CryptoProvider = null) : 
				base(AlgID, Mode, CryptoProvider)
			{
		}
		
		public TElSEEDSymmetricCrypto(byte[] AlgOID, TSBSymmetricCryptoMode Mode = TSBSymmetricCryptoMode.cmDefault, SBCryptoProv.TElCustomCryptoProvider CryptoProvider = null) : 
				base(AlgOID, Mode, CryptoProvider)
			{
		}

		/// <summary>
		/// Mode-and-provider path for SEED; the base constructor completes before the identifier is
		/// set.
		/// </summary>
		public TElSEEDSymmetricCrypto(TSBSymmetricCryptoMode Mode = TSBSymmetricCryptoMode.cmDefault, SBCryptoProv.TElCustomCryptoProvider CryptoProvider = null) : 
				base(Mode, CryptoProvider)
		{
			
			// Assigned after the base call, matching the other six classes.
			FAlgID = 28704;
		}

		public TElSEEDSymmetricCrypto(int AlgID, TSBSymmetricCryptoMode Mode, SBCryptoProv.TElCustomCryptoProviderManager Manager, SBCryptoProv.TElCustomCryptoProvider CryptoProvider) : 
				base(AlgID, Mode, Manager, CryptoProvider)
		{

		}

		public TElSEEDSymmetricCrypto(byte[] AlgOID, TSBSymmetricCryptoMode Mode, SBCryptoProv.TElCustomCryptoProviderManager Manager, SBCryptoProv.TElCustomCryptoProvider CryptoProvider) : 
				base(AlgOID, Mode, Manager, CryptoProvider)
		{

		}

		/// <summary>
		/// The manager variant without an AlgID leaves the identifier to the base constructor.
		/// </summary>
		public TElSEEDSymmetricCrypto(TSBSymmetricCryptoMode Mode, SBCryptoProv.TElCustomCryptoProviderManager Manager, SBCryptoProv.TElCustomCryptoProvider CryptoProvider) : 
				base(Mode, Manager, CryptoProvider)
		{

		}

		public override SBSymmetricCrypto.TElSymmetricCrypto.MetaClass GetMetaClass()
		{
			// Returns the SEED singleton typed as the base metaclass.
			return TElSEEDSymmetricCrypto.MetaClass.Instance;
		}

		public new class MetaClass : SBSymmetricCrypto.TElSymmetricCrypto.MetaClass
		{
			public static readonly TElSEEDSymmetricCrypto.MetaClass Instance = new TElSEEDSymmetricCrypto.MetaClass();

			protected MetaClass() : base() {}

			public override Type ActualType()
			{
				// Names the SEED class as the type this metaclass creates.
				return typeof(SBSymmetricCrypto.TElSEEDSymmetricCrypto);
			}

			public override Object @new()
			{
				return new SBSymmetricCrypto.TElSEEDSymmetricCrypto();
			}

			public override Object @new(int AlgID, TSBSymmetricCryptoMode Mode, SBCryptoProv.TElCustomCryptoProvider CryptoProvider)
			{
				return new SBSymmetricCrypto.TElSEEDSymmetricCrypto(AlgID, Mode, CryptoProvider);
			}

			public override Object @new(byte[] AlgOID, TSBSymmetricCryptoMode Mode, SBCryptoProv.TElCustomCryptoProvider CryptoProvider)
			{
				return new SBSymmetricCrypto.TElSEEDSymmetricCrypto(AlgOID, Mode, CryptoProvider);
			}

			public override Object @new(TSBSymmetricCryptoMode Mode, SBCryptoProv.TElCustomCryptoProvider CryptoProvider)
			{
				return new SBSymmetricCrypto.TElSEEDSymmetricCrypto(Mode, CryptoProvider);
			}

			public override Object @new(int AlgID, TSBSymmetricCryptoMode Mode, SBCryptoProv.TElCustomCryptoProviderManager Manager, SBCryptoProv.TElCustomCryptoProvider CryptoProvider)
			{
				return new SBSymmetricCrypto.TElSEEDSymmetricCrypto(AlgID, Mode, Manager, CryptoProvider);
			}

			public override Object @new(byte[] AlgOID, TSBSymmetricCryptoMode Mode, SBCryptoProv.TElCustomCryptoProviderManager Manager, SBCryptoProv.TElCustomCryptoProvider CryptoProvider)
			{
				return new SBSymmetricCrypto.TElSEEDSymmetricCrypto(AlgOID, Mode, Manager, CryptoProvider);
			}

			public override Object @new(TSBSymmetricCryptoMode Mode, SBCryptoProv.TElCustomCryptoProviderManager Manager, SBCryptoProv.TElCustomCryptoProvider CryptoProvider)
			{
				// Mirrors the manager constructor without an AlgID, so no identifier is assigned
				// by this class.
				return new SBSymmetricCrypto.TElSEEDSymmetricCrypto(Mode, Manager, CryptoProvider);
			}
		}
	}
}
