using System;

using System.Security.Cryptography;
using SBChSConvBase;
using SBBaseClasses;

namespace csCP037
{
	/// <summary>
	/// Class factory for the TPlCP037's meta class
	/// </summary>
	public class TPlCP037 : SBChSConvBase.TPlTableCharset
	{
		/// <summary>
		/// Registers the charset as soon as the type is first used.
		/// </summary>
		static TPlCP037()
		{
			SBChSConvBase.__Global.RegisterCharset(TPlCP037.MetaClass.Instance);
		}

		protected internal override string GetAliases()
		{
			// Comma-separated names under which this EBCDIC charset can be looked up.
			string result = "ibm037,ebcdic-cp-us,ebcdic-cp-ca,ebcdic-cp-wt,ebcdic-cp-nl,cp37,cp037,cpibm37,csIBM037,ccsid-37,ebdic-037,codepage037,037";

			return result;
		}

		/// <summary>
		/// Returns category of the current charset, for example, "Unicode"
		/// </summary>
		/// <returns></returns>
		public override string GetCategory()
		{
			string result = "United States";

			return result;
		}

		/// <summary>
		/// Returns the description of the current charset, for example, "UCS-2 (Unicode)"
		/// </summary>
		/// <returns></returns>
		public override string GetDescription()
		{
			string result = "IBM US/Canada (IBM-037)";

			return result;
		}

		public override string GetClassNameStr()
		{
			string result = "TPlCP037";

			return result;
		}

		/// <summary>
		/// Produces MetaClass accessor method
		/// </summary>
		/// <returns></returns>
		public override SBChSConvBase.TPlCharset.MetaClass GetMetaClass()
		{
			return TPlCP037.MetaClass.Instance;
		}

		public TPlCP037()
		{
		}

		/// <summary>
		///  Class to create instances of TPlCP037
		/// </summary>
		public new class MetaClass : SBChSConvBase.TPlTableCharset.MetaClass
		{
			public static readonly TPlCP037.MetaClass Instance;

			protected MetaClass()
			{
			}

			static MetaClass()
			{
				Instance = new TPlCP037.MetaClass();
			}

			/// <summary>
			/// Returns the type of the corresponding TPlCharset instance
			/// </summary>
			/// <returns></returns>
			public override Type ActualType()
			{
				return typeof(TPlCP037);
			}

			/// <summary>
			/// Returns an instance of the TPlCharset, using this MetaClass
			/// </summary>
			/// <returns></returns>
			public override object @new()
			{
				// Every call returns a new instance, and a caller must still run InitOnCreate on
				// it.
				return new TPlCP037();
			}
		}
	}
}
