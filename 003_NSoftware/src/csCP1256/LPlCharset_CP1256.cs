/*
 * Describes the Windows-1256 Arabic charset by overriding TPlASCII's getters for aliases,
 * category, description and class name. A nested singleton MetaClass reports the type and makes
 * instances. __Global.Initialize registers that MetaClass with SBChSConvBase once, and
 * InternalFinalize unregisters it.
 */
using System;
using SBChSConvBase;

//** CP1256 **/

namespace csCP1256
{
	public class TPlCP1256 : TPlASCII
	{
		/// <summary>
		/// Triggered by first use of TPlCP1256 itself, such as an instance built by MetaClass.@new,
		/// so registration may happen here and in Initialize.
		/// </summary>
		static TPlCP1256()
		{
			SBChSConvBase.__Global.RegisterCharset(TPlCP1256.MetaClass.Instance);
		}
		protected internal override String GetAliases()
		{
			String _r;
			_r = "windows-1256,x-cp1256,cp1256,1256";
			return _r;
		}
		public override String GetCategory()
		{
			String _r;
			_r = "Arabic";
			return _r;
		}
		public override String GetDescription()
		{
			String _r;
			_r = "Arabic (Windows-1256)";
			return _r;
		}
		public override String GetClassNameStr()
		{
			String _r;
			_r = "TPlCP1256";
			return _r;
		}
		public override TPlCharset.MetaClass GetMetaClass()
		{
			return TPlCP1256.MetaClass.Instance;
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
				return typeof(TPlCP1256);
			}
			public override System.Object @new()
			{
				return new TPlCP1256();
			}
		}
	}
}
namespace csCP1256
{
	public static class __Global
	{
		internal const String SCP1256 = "Arabic (Windows-1256)";

		public static void Initialize()
		{
			// bIsInit is set only after InternalInitialize completes, so a failure there allows a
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
			SBChSConvBase.__Global.RegisterCharset(TPlCP1256.MetaClass.Instance);
		}
		internal static void InternalFinalize()
		{
			SBChSConvBase.__Global.UnregisterCharset(TPlCP1256.MetaClass.Instance);
		}
	}
}
