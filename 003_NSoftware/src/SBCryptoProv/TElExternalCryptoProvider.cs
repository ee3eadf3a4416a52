/*
 * Provides an abstract base for providers below TElBlackboxCryptoProvider, together with a
 * metaclass singleton that reports this type. The metaclass cannot create instances: both of its
 * factory methods throw. A concrete subclass therefore has to supply its own metaclass before the
 * provider manager can create it by type through SetDefaultCryptoProviderType.
 */
using System;
using System.Runtime.CompilerServices;

namespace SBCryptoProv
{
	using System;
	using SBUtils;
	
	/// <summary>
	/// The base class for external (i.e., platform-specific as opposed to built-in or platform-agnostic) 
	/// cryptographic providers.
	/// </summary>
	public abstract class TElExternalCryptoProvider : TElBlackboxCryptoProvider
	{
		
		public override TElCustomCryptoProvider.MetaClass GetMetaClass()
		{
			// Every instance returns the same shared metaclass object, so comparing references, as
			// the provider manager does, identifies this type.
			return TElExternalCryptoProvider.MetaClass.Instance;
		}
		
		public class MetaClass : TElBlackboxCryptoProvider.MetaClass
		{
			public static readonly MetaClass Instance = new MetaClass();
			
			
			protected MetaClass() : base()
			{
			}
			
			
			#region MetaClass Methods
			
			public override System.Type ActualType()
			{
				return typeof(TElExternalCryptoProvider);
			}
			
			
			public override Object @new()
			{
				throw new Exception("abstract method");
			}
			
			
			public override Object @new(TElCustomCryptoProviderOptions Options)
			{
				throw new Exception("abstract method");
			}
			#endregion
		}
		
		
		protected TElExternalCryptoProvider() : base()
		{
		}
		
		
		protected TElExternalCryptoProvider(TElCustomCryptoProviderOptions Options) : base(Options)
		{
		}
	}
}
