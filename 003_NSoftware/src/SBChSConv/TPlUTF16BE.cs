/*
 * Big-endian UTF-16 charset built on TPlUTF16. It registers its metaclass when the type is first
 * initialized and sets the big-endian flag on creation and on reset. It swaps each 16-bit unit
 * before the little-endian writer stores it, so 0xFEFF comes out as FE FF.
 */
using System;
using SBChSConvBase;

namespace SBChSConv {

	public class TPlUTF16BE : TPlUTF16 {
		static TPlUTF16BE()
		{
			SBChSConvBase.__Global.RegisterCharset( MetaClass.Instance);
		}

		/// <summary>
		/// Only the byte-order flag is set here, so decoding assumes big-endian until a byte order
		/// mark changes it.
		/// </summary>
		protected internal override void Reset() 
		{
			fByteOrderBE = true;
		}

		/// <summary>
		/// The swap cancels the writer's little-endian order. For example, 0x0041 is swapped to
		/// 0x4100 and stored as 00 41.
		/// </summary>
		protected internal override void WriteChar(UInt16 Char) 
		{
			base.WriteChar(__Global.SwapWord(Char));
		}

		protected internal override string GetAliases() 
		{
			string result = "utf-16BE,unicodeFFFE,1201";
			return result;
		}

		public override void InitOnCreate(int Source) 
		{
			base.InitOnCreate(Source);
			fByteOrderBE = true;
		}

		public TPlUTF16BE() {
		}

		public override string GetDescription() 
		{
			string result = "Unicode (UTF-16 Big Endian)";
			return result;
		}

		public override string GetClassNameStr() 
		{
			string result = "TPlUTF16BE";
			return result;
		}

		#region MetaClass

		public new  class MetaClass: TPlUTF16.MetaClass {
			public static readonly MetaClass Instance;
		
			static MetaClass() {
				Instance = new MetaClass();
			}
			protected MetaClass() { 
			}

			public override System.Type ActualType() 
			{
				return typeof(TPlUTF16BE);
			}
			public override object @new() 
			{
				return new TPlUTF16BE();
			}
		}

		public override TPlCharset.MetaClass GetMetaClass() 
		{
			return MetaClass.Instance;
		}
		#endregion
	}
}
