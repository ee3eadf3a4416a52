/*
 * Describes the Windows-1252 Western European charset by overriding TPlASCII's getters for
 * aliases, category, description and class name. A nested singleton MetaClass reports the type and
 * makes instances. __Global.Initialize registers that MetaClass with SBChSConvBase once, and
 * InternalFinalize unregisters it.
 */
using System;
using SBChSConvBase;

//** CP1252 **/

namespace csCP1252
{
	public class TPlCP1252 : TPlASCII
	{
		static TPlCP1252()
		{
			SBChSConvBase.__Global.RegisterCharset(TPlCP1252.MetaClass.Instance);
		}
		protected internal override String GetAliases()
		{
			String _r;
			_r = "windows-1252,x-cp1252,cp1252,1252";
			return _r;
		}
		public override String GetCategory()
		{
			String _r;
			_r = "Western European";
			return _r;
		}
		public override String GetDescription()
		{
			String _r;
			_r = "Western European (Windows-1252)";
			return _r;
		}
		public override String GetClassNameStr()
		{
			String _r;
			_r = "TPlCP1252";
			return _r;
		}
		public override TPlCharset.MetaClass GetMetaClass()
		{
			return TPlCP1252.MetaClass.Instance;
		}
		// meta class
		public class MetaClass : TPlASCII.MetaClass
		{
			/// <summary>
			/// Set once by the static constructor below; GetMetaClass, Initialize and
			/// InternalFinalize all pass this same object.
			/// </summary>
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
				return typeof(TPlCP1252);
			}
			public override System.Object @new()
			{
				return new TPlCP1252();
			}
		}
	}
}
namespace csCP1252
{
	public static class __Global
	{
		internal const String SCP1252 = "Western European (Windows-1252)";

		public static void Initialize()
		{
			// Repeat calls return without touching the registry once bIsInit is true.
			if (!bIsInit)
			{
				InternalInitialize();
				bIsInit = true;
			}
		}
		
		internal static bool bIsInit = false;
		internal static void InternalInitialize()
		{
			SBChSConvBase.__Global.RegisterCharset(TPlCP1252.MetaClass.Instance);
		}
		internal static void InternalFinalize()
		{
			SBChSConvBase.__Global.UnregisterCharset(TPlCP1252.MetaClass.Instance);
		}
	}
}
