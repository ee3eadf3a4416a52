/*
 * Describes the Windows-1254 Turkish charset by overriding TPlASCII's getters for aliases,
 * category, description and class name. A nested singleton MetaClass reports the type and makes
 * instances. __Global.Initialize registers that MetaClass with SBChSConvBase once, and
 * InternalFinalize unregisters it.
 */
using System;
using SBChSConvBase;

//** CP1254 **/

namespace csCP1254
{
	public class TPlCP1254 : TPlASCII
	{
		/// <summary>
		/// Runs when TPlCP1254 is first used, for instance through MetaClass.@new, not when only
		/// MetaClass.Instance is read.
		/// </summary>
		static TPlCP1254()
		{
			SBChSConvBase.__Global.RegisterCharset(TPlCP1254.MetaClass.Instance);
		}
		protected internal override String GetAliases()
		{
			String _r;
			_r = "windows-1254,x-cp1254,cp1254,1254";
			return _r;
		}
		public override String GetCategory()
		{
			String _r;
			_r = "South European";
			return _r;
		}
		public override String GetDescription()
		{
			String _r;
			_r = "Turkish (Windows-1254)";
			return _r;
		}
		public override String GetClassNameStr()
		{
			String _r;
			_r = "TPlCP1254";
			return _r;
		}
		public override TPlCharset.MetaClass GetMetaClass()
		{
			return TPlCP1254.MetaClass.Instance;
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
				return typeof(TPlCP1254);
			}
			public override System.Object @new()
			{
				return new TPlCP1254();
			}
		}
	}
}
namespace csCP1254
{
	public static class __Global
	{
		internal const String SCP1254 = "Turkish (Windows-1254)";

		public static void Initialize()
		{
			// Since bIsInit is assigned after registration, an exception leaves it false for a
			// retry.
			if (!bIsInit)
			{
				InternalInitialize();
				bIsInit = true;
			}
		}
		
		internal static bool bIsInit = false;
		internal static void InternalInitialize()
		{
			SBChSConvBase.__Global.RegisterCharset(TPlCP1254.MetaClass.Instance);
		}
		internal static void InternalFinalize()
		{
			SBChSConvBase.__Global.UnregisterCharset(TPlCP1254.MetaClass.Instance);
		}
	}
}
