/*
 * Describes the IBM-424 EBCDIC Hebrew charset on top of TPlTableCharset by overriding the getters
 * for aliases, category, description and class name. A nested singleton MetaClass reports the type
 * and makes instances. __Global.Initialize registers that MetaClass with SBChSConvBase once, and
 * InternalFinalize unregisters it.
 */
using System;
using SBChSConvBase;

//** CP424 **/

namespace csCP424
{
	public class TPlCP424 : TPlTableCharset
	{
		static TPlCP424()
		{
			SBChSConvBase.__Global.RegisterCharset(TPlCP424.MetaClass.Instance);
		}
		protected internal override String GetAliases()
		{
			String _r;
			// All seven alias names are packed into one comma-separated string with no spaces.
			_r = "x-ebcdic-hebrew,ibm-424,cp424,ibm424,424,ebcdic-cp-he,csIBM424";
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
			_r = "IBM EBCDIC Israel (Hebrew)";
			return _r;
		}
		public override String GetClassNameStr()
		{
			String _r;
			_r = "TPlCP424";
			return _r;
		}
		public override TPlCharset.MetaClass GetMetaClass()
		{
			return TPlCP424.MetaClass.Instance;
		}
		// meta class
		public class MetaClass : TPlTableCharset.MetaClass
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
				return typeof(TPlCP424);
			}
			/// <summary>
			/// Builds a new TPlCP424 for code holding only the MetaClass; the first call also runs
			/// TPlCP424's static constructor.
			/// </summary>
			public override System.Object @new()
			{
				return new TPlCP424();
			}
		}
	}
}
namespace csCP424
{
	public static class __Global
	{
		internal const String SCP424 = "IBM EBCDIC Israel (Hebrew)";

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
			SBChSConvBase.__Global.RegisterCharset(TPlCP424.MetaClass.Instance);
		}
		internal static void InternalFinalize()
		{
			SBChSConvBase.__Global.UnregisterCharset(TPlCP424.MetaClass.Instance);
		}
	}
}
