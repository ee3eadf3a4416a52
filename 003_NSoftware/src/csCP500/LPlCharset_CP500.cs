/*
 * Describes the IBM-500 EBCDIC charset on top of TPlTableCharset by overriding the getters for
 * aliases, category, description and class name. A nested singleton MetaClass reports the type and
 * makes instances. __Global.Initialize registers that MetaClass with SBChSConvBase once, and
 * InternalFinalize unregisters it.
 */
using System;
using SBChSConvBase;

//** CP500 **/

namespace csCP500
{
	public class TPlCP500 : TPlTableCharset
	{
		static TPlCP500()
		{
			SBChSConvBase.__Global.RegisterCharset(TPlCP500.MetaClass.Instance);
		}
		protected internal override String GetAliases()
		{
			String _r;
			_r = "ibm500,ebcdic-cp-be,ebcdic-cp-ch,ibm-500,cp500,csIBM500,500";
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
			_r = "Baltic (IBM-500)";
			return _r;
		}
		public override String GetClassNameStr()
		{
			String _r;
			_r = "TPlCP500";
			return _r;
		}
		public override TPlCharset.MetaClass GetMetaClass()
		{
			return TPlCP500.MetaClass.Instance;
		}
		// meta class
		public class MetaClass : TPlTableCharset.MetaClass
		{
			public static readonly MetaClass Instance;
			
			protected MetaClass()
			{
			}
			
			/// <summary>
			/// Creates the single Instance before any static member is read, so GetMetaClass,
			/// Initialize and InternalFinalize share one object.
			/// </summary>
			static MetaClass()
			{
				Instance = new MetaClass();
			}
			
			public override Type ActualType()
			{
				return typeof(TPlCP500);
			}
			public override System.Object @new()
			{
				return new TPlCP500();
			}
		}
	}
}
namespace csCP500
{
	public static class __Global
	{
		internal const String SCP500 = "Baltic (IBM-500)";

		public static void Initialize()
		{
			// Skips registration once bIsInit is true; it stays false if InternalInitialize
			// throws.
			if (!bIsInit)
			{
				InternalInitialize();
				bIsInit = true;
			}
		}
		
		internal static bool bIsInit = false;
		internal static void InternalInitialize()
		{
			SBChSConvBase.__Global.RegisterCharset(TPlCP500.MetaClass.Instance);
		}
		internal static void InternalFinalize()
		{
			SBChSConvBase.__Global.UnregisterCharset(TPlCP500.MetaClass.Instance);
		}
	}
}
