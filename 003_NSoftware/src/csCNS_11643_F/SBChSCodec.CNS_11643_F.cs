using System;

using System.Security.Cryptography;
using SBChSConvBase;
using SBBaseClasses;

namespace csCNS_11643_F
{
	/// <summary>
	/// Created only through its meta class; no static registration.
	/// </summary>
	public class TPlCNS_11643_F : SBChSConvBase.TPlTableCharset
	{
		public override string GetClassNameStr()
		{
			string result = "TPlCNS_11643_F";

			return result;
		}

		/// <summary>
		/// Produces MetaClass accessor method
		/// </summary>
		/// <returns></returns>
		public override SBChSConvBase.TPlCharset.MetaClass GetMetaClass()
		{
			return TPlCNS_11643_F.MetaClass.Instance;
		}

		public TPlCNS_11643_F()
		{
		}

		/// <summary>
		///  Class to create instances of TPlCNS_11643_F
		/// </summary>
		public new class MetaClass : SBChSConvBase.TPlTableCharset.MetaClass
		{
			public static readonly TPlCNS_11643_F.MetaClass Instance;

			protected MetaClass()
			{
			}

			static MetaClass()
			{
				Instance = new TPlCNS_11643_F.MetaClass();
			}

			/// <summary>
			/// Returns the type of the corresponding TPlCharset instance
			/// </summary>
			/// <returns></returns>
			public override Type ActualType()
			{
				return typeof(TPlCNS_11643_F);
			}

			/// <summary>
			/// Returns an instance of the TPlCharset, using this MetaClass
			/// </summary>
			/// <returns></returns>
			public override object @new()
			{
				return new TPlCNS_11643_F();
			}
		}
	}
}
