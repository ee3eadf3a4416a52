/*
 * Describes the Windows-1257 Baltic charset by overriding TPlASCII's getters for aliases,
 * category, description and class name. A nested singleton MetaClass reports the type and makes
 * instances. __Global.Initialize registers that MetaClass with SBChSConvBase once, and
 * InternalFinalize unregisters it.
 */
using System;
using SBChSConvBase;

//** CP1257 **/

namespace csCP1257
{
	public class TPlCP1257 : TPlASCII
	{
		static TPlCP1257()
		{
			SBChSConvBase.__Global.RegisterCharset(TPlCP1257.MetaClass.Instance);
		}
		protected internal override String GetAliases()
		{
			String _r;
			_r = "windows-1257,x-cp1257,cp1257,1257";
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
			_r = "Baltic (Windows-1257)";
			return _r;
		}
		public override String GetClassNameStr()
		{
			String _r;
			_r = "TPlCP1257";
			return _r;
		}
		public override TPlCharset.MetaClass GetMetaClass()
		{
			return TPlCP1257.MetaClass.Instance;
		}
		// meta class
		public class MetaClass : TPlASCII.MetaClass
		{
			/// <summary>
			/// Assigned once in the static constructor, so register, unregister and GetMetaClass
			/// all use one object.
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
				return typeof(TPlCP1257);
			}
			public override System.Object @new()
			{
				return new TPlCP1257();
			}
		}
	}
}
namespace csCP1257
{
	public static class __Global
	{
		internal const String SCP1257 = "Baltic (Windows-1257)";

		public static void Initialize()
		{
			// Once bIsInit is true, later calls skip registration.
			if (!bIsInit)
			{
				InternalInitialize();
				bIsInit = true;
			}
		}
		
		internal static bool bIsInit = false;
		internal static void InternalInitialize()
		{
			SBChSConvBase.__Global.RegisterCharset(TPlCP1257.MetaClass.Instance);
		}
		internal static void InternalFinalize()
		{
			SBChSConvBase.__Global.UnregisterCharset(TPlCP1257.MetaClass.Instance);
		}
	}
}
