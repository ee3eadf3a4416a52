/*
 * Big-endian UTF-32 charset built on TPlUTF32. It registers its metaclass on type initialization
 * and sets the big-endian flag after the base reset and creation steps. It byte-swaps each 32-bit
 * value with SwapLong before the base writer stores it.
 */
using System;
using SBChSConvBase;

namespace SBChSConv {

	public class TPlUTF32BE : TPlUTF32 {

		static TPlUTF32BE()
		{
			SBChSConvBase.__Global.RegisterCharset( MetaClass.Instance);
		}
		
		protected internal override void Reset() 
		{
			// The flag is set after base.Reset, so it ends up true whatever the base reset sets.
			base.Reset();
			fByteOrderBE = true;
		}

		protected internal override void WriteChar(uint Char) 
		{
			base.WriteChar(__Global.SwapLong(Char));
		}

		protected internal override string GetAliases() 
		{
			string result = "utf-32BE,utf32BE";
			return result;
		}

		public override void InitOnCreate(int Source) 
		{
			base.InitOnCreate(Source);
			fByteOrderBE = true;
		}

		public override string GetDescription() 
		{
			string result = "Unicode (UTF-32 Big Endian)";
			return result;
		}

		public override string GetClassNameStr() 
		{
			string result = "TPlUTF32BE";
			return result;
		}
		#region MetaClass

		public new class MetaClass: TPlUTF32.MetaClass {
			public static readonly MetaClass Instance;
			protected MetaClass() {
			}
			static MetaClass() {
				Instance = new MetaClass();
			}

			public override System.Type ActualType() 
			{
				return typeof(TPlUTF32BE);
			}
			public override object @new() 
			{
				return new TPlUTF32BE();
			}
		}

		public override TPlCharset.MetaClass GetMetaClass() 
		{
			return MetaClass.Instance;
		}
		#endregion
	}
}
