/*
 * Base for the Unicode charsets. It reports the Unicode category and its own class name, and keeps
 * the byte-order flag that Reset clears back to little-endian. Its nested metaclass has one
 * instance, which reports TPlCustomUTF as its type and creates new objects of it.
 */
using SBChSConvBase;

using System;
namespace SBChSConv {

	public class TPlCustomUTF : TPlCharset {
		
		// ReSharper disable once InconsistentNaming
		internal bool fByteOrderBE;

		protected internal override void Reset() 
		{
			base.Reset();
			fByteOrderBE = false;
		}

		public override string GetCategory() 
		{
			string result = "Unicode";
			return result;
		}

		public override string GetClassNameStr() 
		{
			string result = "TPlCustomUTF";
			return result;
		}
		#region MetaClass

		public new class MetaClass: SBChSConvBase.TPlCharset.MetaClass {
			public static readonly MetaClass Instance;
		
			protected MetaClass() {
			}
			static MetaClass() {
				Instance = new MetaClass();
			}
		
			public override System.Type ActualType() 
			{
				return typeof(TPlCustomUTF);
			}
			public override object @new() 
			{
				return new TPlCustomUTF();
			}
		}

		public override TPlCharset.MetaClass GetMetaClass() 
		{
			return MetaClass.Instance;
		}
		#endregion
	}
}
