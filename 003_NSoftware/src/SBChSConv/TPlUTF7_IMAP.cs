using SBChSConvBase;
using System;

namespace SBChSConv {

	/// <summary>
	/// IMAP variant of UTF-7 built on TPlCustomUTF7. It registers its metaclass on type
	/// initialization and uses '&amp;' to open and '-' to close a base64 run. Its static helpers
	/// test IMAPDirectSet and use an alphabet where ',' takes value 63 in place of '/'. The
	/// metaclass forwards to these helpers, so converters reached through it use the IMAP rules.
	/// </summary>
	public class TPlUTF7_IMAP : TPlCustomUTF7 {
		static TPlUTF7_IMAP()
		{
			SBChSConvBase.__Global.RegisterCharset( MetaClass.Instance);
		}

		/// <summary>
		/// Char is cast to byte, so only its low 8 bits are tested against IMAPDirectSet.
		/// </summary>
		protected internal static bool IsInDirectSet(uint Char) 
		{
			bool result = SBBaseClasses.TElSet.op_In (((byte) Char), __Global.IMAPDirectSet);
			return result;
		}

		protected internal static int GetBase64(byte Char) 
		{
			int Result;

			// Maps 'A'-'Z' to 0-25, 'a'-'z' to 26-51, '0'-'9' to 52-61, '+' to 62 and ',' to 63.
			// Any other byte, '/' included, gives -1; for example, 'c' gives 2 + 26 = 28.
			switch (Char)
			{
				case (byte) '+':
					Result = 62;
					return Result;
				case (byte) ',':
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
		/// Index should be in 0..63, since it indexes IMAPBase64Chars directly.
		/// </summary>
		protected internal static byte GetBase64Char(int Index) 
		{
			byte result;
			result = (byte) (__Global.IMAPBase64Chars[Index]);
			return result;
		}

		#region MetaClass

		public new  class MetaClass: TPlCustomUTF7.MetaClass {
			public static readonly MetaClass Instance;
		
			static MetaClass() {
				Instance = new MetaClass();
			}
			protected MetaClass() {
			}

			public override System.Type ActualType() 
			{
				return typeof(TPlUTF7_IMAP);
			}
			protected internal override bool IsInDirectSet(uint Char) 
			{
				return TPlUTF7_IMAP.IsInDirectSet(Char);
			}
			protected internal override int GetBase64(byte Char) 
			{
				return TPlUTF7_IMAP.GetBase64(Char);
			}
			protected internal override byte GetBase64Char(int Index) 
			{
				return TPlUTF7_IMAP.GetBase64Char(Index);
			}
			public override object @new() 
			{
				return new TPlUTF7_IMAP();
			}
		}
		#endregion

		protected internal override string GetAliases() 
		{
			string result = "imap4-utf-7,x-imap4-modified-utf7,elmo-imap4-use-modified-utf7";
			return result;
		}
		public override void InitOnCreate(int Source) 
		{
			base.InitOnCreate(Source);
			// '&' opens a base64 run and '-' closes it, and both are set after the base setup.
			fShiftIn = (byte) '&';
			fShiftOut = (byte) '-';
		}

		public TPlUTF7_IMAP() {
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
			string result = "TPlUTF7_IMAP";
			return result;
		}

		public override  SBChSConvBase.TPlCharset.MetaClass GetMetaClass() 
		{
			return MetaClass.Instance;
		}
	}
}
