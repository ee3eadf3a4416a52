/*
 * Describes the Windows-1253 Greek charset by overriding TPlASCII's getters for aliases, category,
 * description and class name. A nested singleton MetaClass reports the type and makes instances.
 * __Global.Initialize registers that MetaClass with SBChSConvBase once, and InternalFinalize
 * unregisters it.
 */
using System;
using SBChSConvBase;

//** CP1253 **/

namespace csCP1253
{
	public class TPlCP1253 : TPlASCII
	{
		static TPlCP1253()
		{
			SBChSConvBase.__Global.RegisterCharset(TPlCP1253.MetaClass.Instance);
		}
		protected internal override String GetAliases()
		{
			String _r;
			_r = "windows-1253,x-cp1253,cp1253,1253";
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
			_r = "Greek (Windows-1253)";
			return _r;
		}
		public override String GetClassNameStr()
		{
			String _r;
			_r = "TPlCP1253";
			return _r;
		}
		public override TPlCharset.MetaClass GetMetaClass()
		{
			return TPlCP1253.MetaClass.Instance;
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
				return typeof(TPlCP1253);
			}
			/// <summary>
			/// Each call returns a fresh TPlCP1253; the first one also triggers TPlCP1253's static
			/// constructor.
			/// </summary>
			public override System.Object @new()
			{
				return new TPlCP1253();
			}
		}
	}
}
namespace csCP1253
{
	public static class __Global
	{
		internal const String SCP1253 = "Greek (Windows-1253)";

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
			SBChSConvBase.__Global.RegisterCharset(TPlCP1253.MetaClass.Instance);
		}
		/// <summary>
		/// Passes the same Instance that InternalInitialize registered; bIsInit is left unchanged.
		/// </summary>
		internal static void InternalFinalize()
		{
			SBChSConvBase.__Global.UnregisterCharset(TPlCP1253.MetaClass.Instance);
		}
	}
}
