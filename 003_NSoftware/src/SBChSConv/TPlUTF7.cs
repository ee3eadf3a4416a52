/*
 * UTF-7 charset built on TPlCustomUTF7. It registers its metaclass on type initialization and uses
 * '+' to open a base64 run and '-' to close it. Static helpers give the direct-character test, the
 * decoding of a base64 digit and the base64 alphabet. The metaclass forwards to them, so code
 * holding only the metaclass gets this variant's rules.
 */
using SBChSConvBase;
using System;

namespace SBChSConv {

	public class TPlUTF7 : TPlCustomUTF7 {
		static TPlUTF7()
		{
			SBChSConvBase.__Global.RegisterCharset( MetaClass.Instance);
		}

		/// <summary>
		/// Char is cast to byte, so only its low 8 bits are tested against UTF7DirectSet.
		/// </summary>
		protected internal static bool IsInDirectSet(uint Char) 
		{
			bool result = SBBaseClasses.TElSet.op_In (((byte) Char), __Global.UTF7DirectSet);
			return result;
		}

		protected internal static int GetBase64(byte Char) 
		{
			int Result;
			// Maps one base64 digit to its 6-bit value: 'A'-'Z' to 0-25, 'a'-'z' to 26-51, '0'-'9'
			// to 52-61, '+' to 62 and '/' to 63. Any other byte gives -1; for example, '7' gives 7
			// + 52 = 59.
			switch (Char)
			{
				case (byte) '+':
					Result = 62;
					return Result;
				case (byte) '/':
					Result = 63;
					return Result;
			}
			if ((Char >= '0') && (Char <= '9'))
			{
			Result = Char - '0' + 52;
			return Result;
			}
			else if ((Char >= 'A') && (Char <= 'Z'))
			{
			Result = Char - 'A';
			return Result;
			}
			else if ((Char >= 'a') && (Char <= 'z'))
			{
			Result = Char - 'a' + 26;
			return Result;
			}
			Result = -1;
			return Result;
		}

		/// <summary>
		/// Index should be in 0..63, since it indexes UTF7Base64Chars directly.
		/// </summary>
		protected internal static byte GetBase64Char(int Index) 
		{
			byte result;
			result = (byte) (__Global.UTF7Base64Chars[Index]);
			return result;
		}
		# region MetaClass

		public new  class MetaClass: TPlCustomUTF7.MetaClass {
			public static readonly MetaClass Instance;
			protected MetaClass() {
			}
			static MetaClass() {
				Instance = new MetaClass();
			}
			public override System.Type ActualType() 
			{
				return typeof(TPlUTF7);
			}
			protected internal override bool IsInDirectSet(uint Char) 
			{
				return TPlUTF7.IsInDirectSet(Char);
			}
			protected internal override int GetBase64(byte Char) 
			{
				return TPlUTF7.GetBase64(Char);
			}
			protected internal override byte GetBase64Char(int Index) 
			{
				return TPlUTF7.GetBase64Char(Index);
			}
			public override object @new() 
			{
				return new TPlUTF7();
			}
		}
		#endregion

		public TPlUTF7() {
		}

		protected internal override string GetAliases() 
		{
			string result = "utf-7,unicode-1-1-utf-7,csUnicode11,csUnicode11UTF7,UTF7,x-unicode-2-0-utf-7,65000";
			return result;
		}
		public override void InitOnCreate(int Source) 
		{
			base.InitOnCreate(Source);
			// '+' opens a base64 run and '-' closes it, and both are set after the base setup.
			fShiftIn = (byte) '+';
			fShiftOut = (byte) '-';
		}

		public override string GetCategory() 
		{
			string result = "Unicode";
			return result;
		}

		public override string GetDescription() 
		{
			string result = "Unicode (UTF-7)";
			return result;
		}

		public override string GetClassNameStr() 
		{
			string result = "TPlUTF7";
			return result;
		}

		public override SBChSConvBase.TPlCharset.MetaClass GetMetaClass() 
		{
			return MetaClass.Instance;
		}
	}
}
