/*
 * Extends the built-in provider by swapping in a symmetric factory that can also register IDEA.
 * Its metaclass singleton creates fresh instances through @new(), while GetDefaultInstance returns
 * the one shared global instance. The provider manager relies on both steps: it creates a
 * temporary instance from the metaclass, asks it for the default instance, frees the temporary one
 * and registers the shared instance.
 */
using System;
using System.Runtime.CompilerServices;

namespace SBCryptoProvBuiltInEx
{
	using SBCryptoProv;
	using SBCryptoProvBuiltIn;
	using SBCryptoProvBuiltInSym;
	
	
	/// <summary>
	/// TElBuiltInExtendedCryptoProvider.
	/// </summary>
	public class TElBuiltInExtendedCryptoProvider : TElBuiltInCryptoProvider
	{
		
		new public class MetaClass : TElBuiltInCryptoProvider.MetaClass
		{
			public static readonly MetaClass Instance = new MetaClass();
			
			
			protected MetaClass() : base()
			{
			}
			
			
			#region MetaClass Methods
			
			public override System.Type ActualType()
			{
				return typeof(TElBuiltInExtendedCryptoProvider);
			}
			
			
			public override void SetAsDefault()
			{
				SetMetaClassAsDefault(this);
			}
			
			
			public override Object @new()
			{
				// Each call creates a new, unshared provider. GetDefaultInstance is the way to
				// reach the global instance.
				return new TElBuiltInExtendedCryptoProvider();
			}
			#endregion
		}
		
		
		protected internal override Object CreateSymmetricCryptoFactory()
		{
			Object result;
			// The hardware-use policy is read from this provider's options, so the symmetric
			// factory follows the provider's own setting.
			result = new TElBuiltInExtendedSymmetricCryptoFactory(((FOptions as TElBuiltInCryptoProviderOptions) as TElBuiltInCryptoProviderOptions).HardwareCryptoUsePolicy);
			return result;
		}
		
		
		public override TElCustomCryptoProvider GetDefaultInstance()
		{
			TElCustomCryptoProvider result;
			// Returns the process-wide instance, which is created on first use, rather than this
			// object.
			result = __Global.BuiltInCryptoProviderEx();
			return result;
		}
		
		
		/// <summary>
		/// Hides the inherited static so that calling it on this type registers the extended
		/// metaclass.
		/// </summary>
		new public static void SetAsDefault()
		{
			SetMetaClassAsDefault(TElBuiltInExtendedCryptoProvider.MetaClass.Instance);
		}
		
		public override TElCustomCryptoProvider.MetaClass GetMetaClass()
		{
			return TElBuiltInExtendedCryptoProvider.MetaClass.Instance;
		}
		
		
		public static void SetMetaClassAsDefault(TElCustomCryptoProvider.MetaClass ProvClass)
		{
			// Whatever ProvClass is passed, the argument given to DoSetAsDefault is always this
			// type's metaclass singleton.
			ProvClass.DoSetAsDefault(TElBuiltInExtendedCryptoProvider.MetaClass.Instance);
		}
	}
}
