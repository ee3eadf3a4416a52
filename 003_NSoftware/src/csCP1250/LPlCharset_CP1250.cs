/*
 * Describes the Windows-1250 Central European charset by overriding TPlASCII's getters for
 * aliases, category, description and class name. A nested singleton MetaClass reports the type and
 * makes instances. __Global.Initialize registers that MetaClass with SBChSConvBase once, and
 * InternalFinalize unregisters it.
 */
using System;
using SBChSConvBase;

//** CP1250 **/

namespace csCP1250
{
	public class TPlCP1250 : TPlASCII
	{
		static TPlCP1250()
		{
			SBChSConvBase.__Global.RegisterCharset(TPlCP1250.MetaClass.Instance);
		}
		protected internal override String GetAliases()
		{
			String _r;
			// Every alias sits in one comma-separated string with no spaces between names.
			_r = "windows-1250,x-cp1250,cp1250,1250";
			return _r;
		}
		public override String GetCategory()
		{
			String _r;
			_r = "Central European";
			return _r;
		}
		public override String GetDescription()
		{
			String _r;
			_r = "Central European (Windows-1250)";
			return _r;
		}
		public override String GetClassNameStr()
		{
			String _r;
			_r = "TPlCP1250";
			return _r;
		}
		public override TPlCharset.MetaClass GetMetaClass()
		{
			return TPlCP1250.MetaClass.Instance;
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
				return typeof(TPlCP1250);
			}
			/// <summary>
			/// Lets code that holds only the MetaClass create a TPlCP1250 without naming the type;
			/// the first such call also runs TPlCP1250's static constructor.
			/// </summary>
			public override System.Object @new()
			{
				return new TPlCP1250();
			}
		}
	}
}
namespace csCP1250
{
	public static class __Global
	{
		internal const String SCP1250 = "Central European (Windows-1250)";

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
			SBChSConvBase.__Global.RegisterCharset(TPlCP1250.MetaClass.Instance);
		}
		internal static void InternalFinalize()
		{
			SBChSConvBase.__Global.UnregisterCharset(TPlCP1250.MetaClass.Instance);
		}
	}
}
