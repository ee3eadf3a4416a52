/*
 * Describes the IBM-737 Greek charset by overriding TPlASCII's getters for aliases, category,
 * description and class name. A nested singleton MetaClass reports the type and makes instances.
 * __Global.Initialize registers that MetaClass with SBChSConvBase once, and InternalFinalize
 * unregisters it.
 */
using System;
using SBChSConvBase;

//** CP737 **/

namespace csCP737
{
	public class TPlCP737 : TPlASCII
	{
		/// <summary>
		/// Triggered by first use of TPlCP737 itself, so the MetaClass may reach RegisterCharset
		/// both here and from Initialize.
		/// </summary>
		static TPlCP737()
		{
			SBChSConvBase.__Global.RegisterCharset(TPlCP737.MetaClass.Instance);
		}
		protected internal override String GetAliases()
		{
			String _r;
			_r = "ibm737,ibm-737,cp737,737";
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
			_r = "Greek (IBM-737)";
			return _r;
		}
		public override String GetClassNameStr()
		{
			String _r;
			_r = "TPlCP737";
			return _r;
		}
		public override TPlCharset.MetaClass GetMetaClass()
		{
			return TPlCP737.MetaClass.Instance;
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
				return typeof(TPlCP737);
			}
			public override System.Object @new()
			{
				return new TPlCP737();
			}
		}
	}
}
namespace csCP737
{
	public static class __Global
	{
		internal const String SCP737 = "Greek (IBM-737)";

		public static void Initialize()
		{
			// bIsInit is set after registration, so later calls do nothing and a failed one can be
			// retried.
			if (!bIsInit)
			{
				InternalInitialize();
				bIsInit = true;
			}
		}
		
		internal static bool bIsInit = false;
		internal static void InternalInitialize()
		{
			SBChSConvBase.__Global.RegisterCharset(TPlCP737.MetaClass.Instance);
		}
		internal static void InternalFinalize()
		{
			SBChSConvBase.__Global.UnregisterCharset(TPlCP737.MetaClass.Instance);
		}
	}
}
