/*
 * Describes the IBM-437 United States charset by overriding TPlASCII's getters for aliases,
 * category, description and class name. A nested singleton MetaClass reports the type and makes
 * instances. __Global.Initialize registers that MetaClass with SBChSConvBase once, and
 * InternalFinalize unregisters it.
 */
using System;
using SBChSConvBase;

//** CP437 **/

namespace csCP437
{
	public class TPlCP437 : TPlASCII
	{
		/// <summary>
		/// Runs on first use of TPlCP437 itself, for example via MetaClass.@new, and not when only
		/// MetaClass.Instance is read.
		/// </summary>
		static TPlCP437()
		{
			SBChSConvBase.__Global.RegisterCharset(TPlCP437.MetaClass.Instance);
		}
		protected internal override String GetAliases()
		{
			String _r;
			_r = "ibm437,ibm-437,cp437,cspc8,codepage437,csPC8CodePage437,437";
			return _r;
		}
		public override String GetCategory()
		{
			String _r;
			_r = "United States";
			return _r;
		}
		public override String GetDescription()
		{
			String _r;
			_r = "United States (IBM-437)";
			return _r;
		}
		public override String GetClassNameStr()
		{
			String _r;
			_r = "TPlCP437";
			return _r;
		}
		public override TPlCharset.MetaClass GetMetaClass()
		{
			return TPlCP437.MetaClass.Instance;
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
				return typeof(TPlCP437);
			}
			public override System.Object @new()
			{
				return new TPlCP437();
			}
		}
	}
}
namespace csCP437
{
	public static class __Global
	{
		internal const String SCP437 = "United States (IBM-437)";

		public static void Initialize()
		{
			// The flag becomes true only after InternalInitialize returns, so a thrown
			// registration can be retried.
			if (!bIsInit)
			{
				InternalInitialize();
				bIsInit = true;
			}
		}
		
		internal static bool bIsInit = false;
		internal static void InternalInitialize()
		{
			SBChSConvBase.__Global.RegisterCharset(TPlCP437.MetaClass.Instance);
		}
		internal static void InternalFinalize()
		{
			SBChSConvBase.__Global.UnregisterCharset(TPlCP437.MetaClass.Instance);
		}
	}
}
