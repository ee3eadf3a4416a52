/*
 * Describes the Belarusian IBM-1131 charset on top of TPlTableCharset by overriding the getters
 * for its aliases, category, description and class name. A singleton MetaClass reports the
 * concrete type and builds instances. __Global.Initialize hands that MetaClass to the
 * SBChSConvBase registry once, and InternalFinalize removes it.
 */
using System;
using SBChSConvBase;

//** CP1131 **/

namespace csCP1131
{
	public class TPlCP1131 : TPlTableCharset
	{
		static TPlCP1131()
		{
			SBChSConvBase.__Global.RegisterCharset(TPlCP1131.MetaClass.Instance);
		}
		protected internal override String GetAliases()
		{
			String _r;
			// All alias names come back as one comma-separated string without spaces.
			_r = "ibm-1131,cp1131,ibm1131,1131";
			return _r;
		}
		public override String GetCategory()
		{
			String _r;
			_r = "Cyrillic";
			return _r;
		}
		public override String GetDescription()
		{
			String _r;
			_r = "Belarusian (IBM)";
			return _r;
		}
		public override String GetClassNameStr()
		{
			String _r;
			_r = "TPlCP1131";
			return _r;
		}
		public override TPlCharset.MetaClass GetMetaClass()
		{
			return TPlCP1131.MetaClass.Instance;
		}
		// meta class
		public class MetaClass : TPlTableCharset.MetaClass
		{
			public static readonly MetaClass Instance;
			
			protected MetaClass()
			{
			}
			
			/// <summary>
			/// Instance is built once here, so every GetMetaClass call returns the same object that
			/// Initialize registers.
			/// </summary>
			static MetaClass()
			{
				Instance = new MetaClass();
			}
			
			public override Type ActualType()
			{
				return typeof(TPlCP1131);
			}
			public override System.Object @new()
			{
				return new TPlCP1131();
			}
		}
	}
}
namespace csCP1131
{
	public static class __Global
	{
		internal const String SCP1131 = "Belarusian (IBM)";

		public static void Initialize()
		{
			if (!bIsInit)
			{
				InternalInitialize();
				bIsInit = true;
			}
		}
		
		internal static bool bIsInit = false;
		internal static void InternalInitialize()
		{
			SBChSConvBase.__Global.RegisterCharset(TPlCP1131.MetaClass.Instance);
		}
		internal static void InternalFinalize()
		{
			SBChSConvBase.__Global.UnregisterCharset(TPlCP1131.MetaClass.Instance);
		}
	}
}
