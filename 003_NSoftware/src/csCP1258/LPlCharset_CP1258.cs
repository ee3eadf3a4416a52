/*
 * Describes the Windows-1258 Vietnamese charset by overriding TPlASCII's getters for aliases,
 * category, description and class name. A nested singleton MetaClass reports the type and makes
 * instances. __Global.Initialize registers that MetaClass with SBChSConvBase the first time it
 * runs, and InternalFinalize unregisters it.
 */
using System;
using SBChSConvBase;

//** CP1258 **/

namespace csCP1258
{
	public class TPlCP1258 : TPlASCII
	{
		/// <summary>
		/// Fires on first use of TPlCP1258 rather than of its MetaClass, so the same MetaClass can
		/// reach RegisterCharset from here and from Initialize.
		/// </summary>
		static TPlCP1258()
		{
			SBChSConvBase.__Global.RegisterCharset(TPlCP1258.MetaClass.Instance);
		}
		protected internal override String GetAliases()
		{
			String _r;
			_r = "windows-1258,x-cp1258,cp1258,1258";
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
			_r = "Vietnamese (Windows-1258)";
			return _r;
		}
		public override String GetClassNameStr()
		{
			String _r;
			_r = "TPlCP1258";
			return _r;
		}
		public override TPlCharset.MetaClass GetMetaClass()
		{
			return TPlCP1258.MetaClass.Instance;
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
				return typeof(TPlCP1258);
			}
			public override System.Object @new()
			{
				return new TPlCP1258();
			}
		}
	}
}
namespace csCP1258
{
	public static class __Global
	{
		internal const String SCP1258Category = "South-West Asian";
		internal const String SCP1258 = "Vietnamese (Windows-1258)";

		public static void Initialize()
		{
			// bIsInit is assigned after registration, so an exception there leaves it false and a
			// later call retries.
			if (!bIsInit)
			{
				InternalInitialize();
				bIsInit = true;
			}
		}
		
		internal static bool bIsInit = false;
		internal static void InternalInitialize()
		{
			SBChSConvBase.__Global.RegisterCharset(TPlCP1258.MetaClass.Instance);
		}
		internal static void InternalFinalize()
		{
			SBChSConvBase.__Global.UnregisterCharset(TPlCP1258.MetaClass.Instance);
		}
	}
}
