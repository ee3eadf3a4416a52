/*
 * Builds a built-in symmetric factory that first registers all of its base classes and then adds
 * the IDEA implementation, if IDEA is enabled when registration runs.
 */
using System.Runtime.CompilerServices;

namespace SBCryptoProvBuiltInEx
{
	using SBCryptoProv;
	using SBCryptoProvBuiltIn;
	using SBCryptoProvBuiltInSym;
	
	
	internal class TElBuiltInExtendedSymmetricCryptoFactory : TElBuiltInSymmetricCryptoFactory
	{
		
		protected internal override void RegisterDefaultClasses()
		{
			TElBuiltInExtendedSymmetricCryptoFactory @__instance = this;
			// The base classes are registered first, so IDEA is added after them.
			base.RegisterDefaultClasses();
			// The flag is read each time registration runs, so its value at that moment decides
			// whether IDEA is available.
			if (SBIDEA.__Global.IdeaEnabled)
			{
				@__instance.RegisterClass(TElBuiltInIDEASymmetricCrypto.MetaClass.Instance);
			}
		}
		
		public TElBuiltInExtendedSymmetricCryptoFactory() : base()
		{
		}
		
		public TElBuiltInExtendedSymmetricCryptoFactory(TSBHardwareCryptoUsePolicy HardwareCryptoUsePolicy) : base(HardwareCryptoUsePolicy)
		{
		}
	}
}
