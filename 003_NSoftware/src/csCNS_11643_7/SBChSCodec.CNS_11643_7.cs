using System;

using System.Security.Cryptography;
using SBChSConvBase;
using SBBaseClasses;

namespace csCNS_11643_7
{
	/// <summary>
	/// No self-registration; instances come only from its meta class.
	/// </summary>
	public class TPlCNS_11643_7 : SBChSConvBase.TPlTableCharset
	{
		public override string GetClassNameStr()
		{
			string result = "TPlCNS_11643_7";

			return result;
		}

		/// <summary>
		/// Produces MetaClass accessor method
		/// </summary>
		/// <returns></returns>
		public override SBChSConvBase.TPlCharset.MetaClass GetMetaClass()
		{
			return TPlCNS_11643_7.MetaClass.Instance;
		}

		public TPlCNS_11643_7()
		{
		}

		/// <summary>
		///  Class to create instances of TPlCNS_11643_7
		/// </summary>
		public new class MetaClass : SBChSConvBase.TPlTableCharset.MetaClass
		{
			public static readonly TPlCNS_11643_7.MetaClass Instance;

			protected MetaClass()
			{
			}

			static MetaClass()
			{
				Instance = new TPlCNS_11643_7.MetaClass();
			}

			/// <summary>
			/// Returns the type of the corresponding TPlCharset instance
			/// </summary>
			/// <returns></returns>
			public override Type ActualType()
			{
				return typeof(TPlCNS_11643_7);
			}

			/// <summary>
			/// Returns an instance of the TPlCharset, using this MetaClass
			/// </summary>
			/// <returns></returns>
			public override object @new()
			{
				return new TPlCNS_11643_7();
			}
		}
	}
}
