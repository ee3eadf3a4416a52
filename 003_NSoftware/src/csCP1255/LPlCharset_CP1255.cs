/*
 * Describes the Windows-1255 Hebrew charset by overriding TPlASCII's getters for aliases,
 * category, description and class name. A nested singleton MetaClass reports the type and makes
 * instances. __Global.Initialize registers that MetaClass with SBChSConvBase once, and
 * InternalFinalize unregisters it.
 */
using System;
using SBChSConvBase;

//** CP1255 **/

namespace csCP1255
{
	public class TPlCP1255 : TPlASCII
	{
		static TPlCP1255()
		{
			SBChSConvBase.__Global.RegisterCharset(TPlCP1255.MetaClass.Instance);
		}
		protected internal override String GetAliases()
		{
			String _r;
			// Returns the names as one comma-separated string without spaces.
			_r = "windows-1255,x-cp1255,cp1255,1255";
			return _r;
		}
		public override String GetCategory()
		{
			String _r;
			_r = "Hebrew";
			return _r;
		}
		public override String GetDescription()
		{
			String _r;
			_r = "Hebrew (Windows-1255)";
			return _r;
		}
		public override String GetClassNameStr()
		{
			String _r;
			_r = "TPlCP1255";
			return _r;
		}
		public override TPlCharset.MetaClass GetMetaClass()
		{
			return TPlCP1255.MetaClass.Instance;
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
			
			/// <summary>
			/// Lets code holding only the MetaClass learn the concrete charset type it stands for.
			/// </summary>
			public override Type ActualType()
			{
				return typeof(TPlCP1255);
			}
			public override System.Object @new()
			{
				return new TPlCP1255();
			}
		}
	}
}
namespace csCP1255
{
	public static class __Global
	{
		internal const String SCP1255 = "Hebrew (Windows-1255)";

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
			SBChSConvBase.__Global.RegisterCharset(TPlCP1255.MetaClass.Instance);
		}
		internal static void InternalFinalize()
		{
			SBChSConvBase.__Global.UnregisterCharset(TPlCP1255.MetaClass.Instance);
		}
	}
}
