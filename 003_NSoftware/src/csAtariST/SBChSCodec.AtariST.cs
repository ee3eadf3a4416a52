using System;

using System.Security.Cryptography;
using SBChSConvBase;
using SBBaseClasses;

namespace csAtariST
{
	/// <summary>
	/// Class factory for the TPlAtariST's meta class
	/// </summary>
	public class TPlAtariST : SBChSConvBase.TPlASCII
	{
		/// <summary>
		/// Registration happens once per process, when the type is first used.
		/// </summary>
		static TPlAtariST()
		{
			SBChSConvBase.__Global.RegisterCharset(TPlAtariST.MetaClass.Instance);
		}

		protected internal override string GetAliases()
		{
			// Comma-separated alias names used to look the charset up.
			string result = "atarist,atari,x-atarist";

			return result;
		}

		/// <summary>
		/// Returns category of the current charset, for example, "Unicode"
		/// </summary>
		/// <returns></returns>
		public override string GetCategory()
		{
			string result = "Western European";

			return result;
		}

		/// <summary>
		/// Returns the description of the current charset, for example, "UCS-2 (Unicode)"
		/// </summary>
		/// <returns></returns>
		public override string GetDescription()
		{
			string result = "AtariST";

			return result;
		}

		public override string GetClassNameStr()
		{
			string result = "TPlAtariST";

			return result;
		}

		/// <summary>
		/// Produces MetaClass accessor method
		/// </summary>
		/// <returns></returns>
		public override SBChSConvBase.TPlCharset.MetaClass GetMetaClass()
		{
			return TPlAtariST.MetaClass.Instance;
		}

		public TPlAtariST()
		{
		}

		/// <summary>
		///  Class to create instances of TPlAtariST
		/// </summary>
		public new class MetaClass : SBChSConvBase.TPlASCII.MetaClass
		{
			public static readonly TPlAtariST.MetaClass Instance;

			protected MetaClass()
			{
			}

			static MetaClass()
			{
				Instance = new TPlAtariST.MetaClass();
			}

			/// <summary>
			/// Returns the type of the corresponding TPlCharset instance
			/// </summary>
			/// <returns></returns>
			public override Type ActualType()
			{
				return typeof(TPlAtariST);
			}

			/// <summary>
			/// Returns an instance of the TPlCharset, using this MetaClass
			/// </summary>
			/// <returns></returns>
			public override object @new()
			{
				return new TPlAtariST();
			}
		}
	}

	public static class __Global
	{
		internal const string SAtariST = "AtariST";

		public static void Initialize()
		{
			// The flag is not locked, so two threads calling at the same time can both register.
			if(!bIsInit)
			{
				InternalInitialize();
				bIsInit = true;
			}
		}

		internal static bool bIsInit = false;

		internal static void InternalInitialize()
		{
			SBChSConvBase.__Global.RegisterCharset(TPlAtariST.MetaClass.Instance);
		}

		internal static void InternalFinalize()
		{
			// Removes the charset from the registry.
			SBChSConvBase.__Global.UnregisterCharset(TPlAtariST.MetaClass.Instance);
		}
	}
}
