using System;

using System.Security.Cryptography;
using SBChSConvBase;
using SBBaseClasses;

namespace csCNS_11643_4
{
	/// <summary>
	/// No aliases and no registration here; created through its meta class only.
	/// </summary>
	public class TPlCNS_11643_4 : SBChSConvBase.TPlTableCharset
	{
		public override string GetClassNameStr()
		{
			string result = "TPlCNS_11643_4";

			return result;
		}

		/// <summary>
		/// Produces MetaClass accessor method
		/// </summary>
		/// <returns></returns>
		public override SBChSConvBase.TPlCharset.MetaClass GetMetaClass()
		{
			return TPlCNS_11643_4.MetaClass.Instance;
		}

		public TPlCNS_11643_4()
		{
		}

		/// <summary>
		///  Class to create instances of TPlCNS_11643_4
		/// </summary>
		public new class MetaClass : SBChSConvBase.TPlTableCharset.MetaClass
		{
			public static readonly TPlCNS_11643_4.MetaClass Instance;

			protected MetaClass()
			{
			}

			static MetaClass()
			{
				Instance = new TPlCNS_11643_4.MetaClass();
			}

			/// <summary>
			/// Returns the type of the corresponding TPlCharset instance
			/// </summary>
			/// <returns></returns>
			public override Type ActualType()
			{
				return typeof(TPlCNS_11643_4);
			}

			/// <summary>
			/// Returns an instance of the TPlCharset, using this MetaClass
			/// </summary>
			/// <returns></returns>
			public override object @new()
			{
				return new TPlCNS_11643_4();
			}
		}
	}
}
