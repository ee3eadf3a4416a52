/*
 * Describes the Windows-1251 Cyrillic charset by overriding TPlASCII's getters for aliases,
 * category, description and class name. A nested singleton MetaClass reports the type and makes
 * instances. __Global.Initialize registers that MetaClass with SBChSConvBase once, and
 * InternalFinalize unregisters it.
 */
using System;
using SBChSConvBase;

//** CP1251 **/

namespace csCP1251
{
	public class TPlCP1251 : TPlASCII
	{
		/// <summary>
		/// Fires on first use of TPlCP1251 itself, not when only MetaClass.Instance is read, so it
		/// can register the same MetaClass a second time.
		/// </summary>
		static TPlCP1251()
		{
			SBChSConvBase.__Global.RegisterCharset(TPlCP1251.MetaClass.Instance);
		}
		protected internal override String GetAliases()
		{
			String _r;
			_r = "windows-1251,x-cp1251,cp1251,1251";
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
			_r = "Cyrillic (Windows-1251)";
			return _r;
		}
		public override String GetClassNameStr()
		{
			String _r;
			_r = "TPlCP1251";
			return _r;
		}
		public override TPlCharset.MetaClass GetMetaClass()
		{
			return TPlCP1251.MetaClass.Instance;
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
				return typeof(TPlCP1251);
			}
			public override System.Object @new()
			{
				return new TPlCP1251();
			}
		}
	}
}
namespace csCP1251
{
	public static class __Global
	{
		internal const String SCP1251 = "Cyrillic (Windows-1251)";

		public static void Initialize()
		{
			// The flag is set after InternalInitialize, so an exception there leaves it false.
			if (!bIsInit)
			{
				InternalInitialize();
				bIsInit = true;
			}
		}
		
		internal static bool bIsInit = false;
		internal static void InternalInitialize()
		{
			SBChSConvBase.__Global.RegisterCharset(TPlCP1251.MetaClass.Instance);
		}
		internal static void InternalFinalize()
		{
			SBChSConvBase.__Global.UnregisterCharset(TPlCP1251.MetaClass.Instance);
		}
	}
}
