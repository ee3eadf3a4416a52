/*
 * Describes the IBM-1133 Lao charset by overriding TPlASCII's getters for aliases, category,
 * description and class name. A nested singleton MetaClass reports the type and creates instances.
 * __Global.Initialize registers that MetaClass with SBChSConvBase the first time it is called, and
 * InternalFinalize unregisters it.
 */
using System;
using SBChSConvBase;

//** CP1133 **/

namespace csCP1133
{
	public class TPlCP1133 : TPlASCII
	{
		/// <summary>
		/// Reading MetaClass.Instance alone does not run this constructor; it runs when TPlCP1133
		/// is first used, for example by MetaClass.@new.
		/// </summary>
		static TPlCP1133()
		{
			SBChSConvBase.__Global.RegisterCharset(TPlCP1133.MetaClass.Instance);
		}
		protected internal override String GetAliases()
		{
			String _r;
			_r = "ibm-1133,cp1133,cp-1133,ibm1133,1133";
			return _r;
		}
		public override String GetCategory()
		{
			String _r;
			_r = "Southeast Asian";
			return _r;
		}
		public override String GetDescription()
		{
			String _r;
			_r = "ISO-8 Lao (IBM)";
			return _r;
		}
		public override String GetClassNameStr()
		{
			String _r;
			_r = "TPlCP1133";
			return _r;
		}
		public override TPlCharset.MetaClass GetMetaClass()
		{
			return TPlCP1133.MetaClass.Instance;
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
				return typeof(TPlCP1133);
			}
			public override System.Object @new()
			{
				return new TPlCP1133();
			}
		}
	}
}
namespace csCP1133
{
	public static class __Global
	{
		internal const String SCP1133Category = "Southeast Asian";
		internal const String SCP1133 = "ISO-8 Lao (IBM)";

		public static void Initialize()
		{
			// bIsInit turns true only after registration succeeds, so a failed attempt can be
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
			SBChSConvBase.__Global.RegisterCharset(TPlCP1133.MetaClass.Instance);
		}
		internal static void InternalFinalize()
		{
			SBChSConvBase.__Global.UnregisterCharset(TPlCP1133.MetaClass.Instance);
		}
	}
}
