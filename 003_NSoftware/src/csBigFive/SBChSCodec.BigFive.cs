using System;

using System.Security.Cryptography;
using SBChSConvBase;
using SBBaseClasses;

namespace csBigFive
{
	/// <summary>
	/// Class factory for the TPlBigFive's meta class
	/// </summary>
	public class TPlBigFive : SBChSConvBase.TPlTableCharset
	{
		/// <summary>
		/// Registers the charset with its aliases on first use of the type.
		/// </summary>
		static TPlBigFive()
		{
			SBChSConvBase.__Global.RegisterCharset(TPlBigFive.MetaClass.Instance);
		}

		protected internal override string GetAliases()
		{
			// Lookup names for this charset, separated by commas.
			string result = "big5,csBig5,cn-big5,x-x-big5";

			return result;
		}

		/// <summary>
		/// Returns category of the current charset, for example, "Unicode"
		/// </summary>
		/// <returns></returns>
		public override string GetCategory()
		{
			string result = "Chinese";

			return result;
		}

		/// <summary>
		/// Returns the description of the current charset, for example, "UCS-2 (Unicode)"
		/// </summary>
		/// <returns></returns>
		public override string GetDescription()
		{
			string result = "Chinese Traditional (Big5)";

			return result;
		}

		public override string GetClassNameStr()
		{
			string result = "TPlBigFive";

			return result;
		}

		/// <summary>
		/// Produces MetaClass accessor method
		/// </summary>
		/// <returns></returns>
		public override SBChSConvBase.TPlCharset.MetaClass GetMetaClass()
		{
			return TPlBigFive.MetaClass.Instance;
		}

		public TPlBigFive()
		{
		}

		/// <summary>
		///  Class to create instances of TPlBigFive
		/// </summary>
		public new class MetaClass : SBChSConvBase.TPlTableCharset.MetaClass
		{
			public static readonly TPlBigFive.MetaClass Instance;

			protected MetaClass()
			{
			}

			static MetaClass()
			{
				Instance = new TPlBigFive.MetaClass();
			}

			/// <summary>
			/// Returns the type of the corresponding TPlCharset instance
			/// </summary>
			/// <returns></returns>
			public override Type ActualType()
			{
				return typeof(TPlBigFive);
			}

			/// <summary>
			/// Returns an instance of the TPlCharset, using this MetaClass
			/// </summary>
			/// <returns></returns>
			public override object @new()
			{
				return new TPlBigFive();
			}
		}
	}

	public static class __Global
	{
		internal const string SBigFive = "Chinese Traditional (Big5)";

		public static void Initialize()
		{
			// Registers only on the first call; later calls do nothing while bIsInit is set.
			if(!bIsInit)
			{
				InternalInitialize();
				bIsInit = true;
			}
		}

		internal static bool bIsInit = false;

		internal static void InternalInitialize()
		{
			SBChSConvBase.__Global.RegisterCharset(TPlBigFive.MetaClass.Instance);
		}

		internal static void InternalFinalize()
		{
			// Unregisters but leaves bIsInit set, so Initialize will not register again.
			SBChSConvBase.__Global.UnregisterCharset(TPlBigFive.MetaClass.Instance);
		}
	}
}
