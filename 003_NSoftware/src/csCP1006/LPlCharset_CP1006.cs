/*
 * Describes the IBM-1006 Urdu charset to the SBChSConvBase registry by overriding TPlASCII's
 * getters for aliases, category, description and class name. A singleton MetaClass reports the
 * concrete type and builds instances. __Global.Initialize registers that MetaClass once, and
 * InternalFinalize unregisters it.
 */
using System;
using SBChSConvBase;

//** CP1006 **/

namespace csCP1006
{
	public class TPlCP1006 : TPlASCII
	{
		static TPlCP1006()
		{
			SBChSConvBase.__Global.RegisterCharset(TPlCP1006.MetaClass.Instance);
		}
		protected internal override String GetAliases()
		{
			String _r;
			_r = "x-ibm-1006,cp1006,ibm-1006,ibm1006,1006";
			return _r;
		}
		public override String GetCategory()
		{
			String _r;
			_r = "South-West Asian";
			return _r;
		}
		public override String GetDescription()
		{
			String _r;
			_r = "IBM AIX Pakistan (Urdu)";
			return _r;
		}
		public override String GetClassNameStr()
		{
			String _r;
			_r = "TPlCP1006";
			return _r;
		}
		public override TPlCharset.MetaClass GetMetaClass()
		{
			return TPlCP1006.MetaClass.Instance;
		}
		// meta class
		public class MetaClass : TPlASCII.MetaClass
		{
			public static readonly MetaClass Instance;
			
			protected MetaClass()
			{
			}
			
			static MetaClass()
			{
				Instance = new MetaClass();
			}
			
			public override Type ActualType()
			{
				return typeof(TPlCP1006);
			}
			public override System.Object @new()
			{
				return new TPlCP1006();
			}
		}
	}
}
namespace csCP1006
{
	public static class __Global
	{
		internal const String SCP1006Category = "South-West Asian";
		internal const String SCP1006 = "IBM AIX Pakistan (Urdu)";

		public static void Initialize()
		{
			// The flag is set only after InternalInitialize returns, so if registration throws, a
			// later call tries again.
			if (!bIsInit)
			{
				InternalInitialize();
				bIsInit = true;
			}
		}
		
		internal static bool bIsInit = false;
		internal static void InternalInitialize()
		{
			SBChSConvBase.__Global.RegisterCharset(TPlCP1006.MetaClass.Instance);
		}
		internal static void InternalFinalize()
		{
			SBChSConvBase.__Global.UnregisterCharset(TPlCP1006.MetaClass.Instance);
		}
	}
}
