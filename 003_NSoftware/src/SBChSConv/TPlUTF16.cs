using SBChSConvBase;
using System;

namespace SBChSConv {

	public class TPlUTF16 : TPlCustomUTF {
		static TPlUTF16()
		{
			SBChSConvBase.__Global.RegisterCharset( MetaClass.Instance);
		}

		/// <summary>
		/// Emits the byte order mark U+FEFF and reports 2 bytes written.
		/// </summary>
		protected internal override UInt32 WriteFileHeader() 
		{
			UInt32 result;
			WriteChar(0xFEFF);
			result = 2;
			return result;
		}
		protected internal virtual void WriteChar(UInt16 Char) 
		{
			this.Buffer.PutWordLE(Char);
		}

		protected internal override string GetAliases() 
		{
			// The empty entry between the commas is kept as it appears in the alias list.
			string result = "utf-16,,utf-16LE,unicode,iso-10646-utf-16,utf16,1200";
			return result;
		}
		/// <summary>
		/// Returns the number of bytes written, or -1 for values above U+10FFFF. Supplementary
		/// characters become a surrogate pair; for example, U+1F600 gives D83D DE00.
		/// </summary>
		public override Int32 ConvertFromUCS(UInt32 Char) 
		{
			Int32 result;
			if (Char > 0x10FFFF)
			{
				result = -1;
			}
			else if (Char > 0xFFFF)
			{
				Char -= 0x10000;
				WriteChar((UInt16) ((Char >> 10) & 1023 | 0xd800));
				WriteChar((UInt16) ((Char & 1023) | 0xdc00));
				result = 4;
			}
			else
			{
				WriteChar((UInt16) Char);
				result = 2;
			}
			return result;
		}

		public override string GetDescription() 
		{
			string result = "Unicode (UTF-16)";
			return result;
		}

		public override string GetClassNameStr() 
		{
			string result = "TPlUTF16";
			return result;
		}

		/// <summary>
		/// A byte order mark sets the byte order and yields 0xFFFF in place of a character. Code
		/// units are swapped when big-endian. High surrogates give U+FFFD with a result of 0.
		/// </summary>
		public Int32 ConvertWideCharToUCS(char InChar, out UInt32 Char)
		{
		Int32 Result;
		Result = 2;
		Char = InChar;
			if (Char == 0xFEFF)
			{
				fByteOrderBE = false;
			Char = 0xFFFF;
			}
			else if (Char == 0xFFFE)
			{
				fByteOrderBE = true;
			Char = 0xFFFF;
			}
			else
			{
				if (fByteOrderBE)
				{
				Char = __Global.SwapWord((UInt16) (Char));
				}
				if ((Char & 0xFC00) == 0xD800)
				{
				Char = 0xFFFD;
				Result = 0;
				}
			}
		return Result;
		}

		/// <summary>
		/// Reads one character: a byte order mark sets the byte order and gives the ignore mark, a surrogate pair one
		/// character, an unpaired surrogate U+FFFD. Returns the bytes read, 0 at the end of the stream.
		/// </summary>
		public override Int32 ConvertToUCS(System.IO.Stream Stream, out UInt32 Char)
		{
			bool ok = false;
			UInt32 w = this.Buffer.GetWide(Stream, ref ok);
			Char = (UInt32)SBChSConvBase.__Global.UCSCharIllegal;
			if (!ok)
				return 0;
			if (w == 0xFEFF || w == 0xFFFE)
			{
				fByteOrderBE = (w == 0xFFFE);
				Char = (UInt32)SBChSConvBase.__Global.UCSCharIgnore;
				return 2;
			}
			if (fByteOrderBE)
				w = __Global.SwapWord((UInt16)w);
			if ((w & 0xFC00) == 0xDC00)
				return 2;
			if ((w & 0xFC00) != 0xD800)
			{
				Char = w;
				return 2;
			}
			UInt32 w2 = this.Buffer.GetWide(Stream, ref ok);
			if (!ok)
				return 2;
			if (fByteOrderBE)
				w2 = __Global.SwapWord((UInt16)w2);
			if ((w2 & 0xFC00) != 0xDC00)
			{
				this.Buffer.ReturnBytes(2);
				return 2;
			}
			Char = 0x10000 + ((w - 0xD800) << 10) + (w2 - 0xDC00);
			return 4;
		}

		/// <summary>
		/// Decodes the code unit (or surrogate pair) at Offset in the current byte order: returns the bytes taken and
		/// the character. A byte order mark sets the order and gives uint.MaxValue (bytes taken, no character); an
		/// unpaired surrogate or a unit cut off at the end of Count gives 0 and U+FFFD.
		/// </summary>
		public override Int32 ConvertBufferToUCS(byte[] Buffer, Int32 Offset, Int32 Count, bool IsLastChunk, out UInt32 Char)
		{
			Char = (UInt32)SBChSConvBase.__Global.UCSCharIllegal;
			if (Buffer == null || Count < 2)
				return 0;
			UInt32 w = (UInt32)(Buffer[Offset] | (Buffer[Offset + 1] << 8));
			if (w == 0xFEFF || w == 0xFFFE)
			{
				fByteOrderBE = (w == 0xFFFE);
				Char = UInt32.MaxValue;
				return 2;
			}
			if (fByteOrderBE)
				w = __Global.SwapWord((UInt16)w);
			if ((w & 0xFC00) == 0xDC00)
				return 0;
			if ((w & 0xFC00) != 0xD800)
			{
				Char = w;
				return 2;
			}
			if (Count < 4)
				return 0;
			UInt32 w2 = (UInt32)(Buffer[Offset + 2] | (Buffer[Offset + 3] << 8));
			if (fByteOrderBE)
				w2 = __Global.SwapWord((UInt16)w2);
			if ((w2 & 0xFC00) != 0xDC00)
				return 0;
			Char = 0x10000 + ((w - 0xD800) << 10) + (w2 - 0xDC00);
			return 4;
		}

		public override SBChSConvBase.TPlCharset.MetaClass GetMetaClass() 
		{
			return MetaClass.Instance;
		}

		#region MetaClass

		public new class MetaClass: TPlCustomUTF.MetaClass {
			public static readonly MetaClass Instance;
		
			static MetaClass() {
				Instance = new MetaClass();
			}
			protected MetaClass() { 
			}

			public override System.Type ActualType() 
			{
				return typeof(TPlUTF16);
			}
			public override object @new() 
			{
				return new TPlUTF16();
			}
		}
		#endregion
		public TPlUTF16() {
		}
	}
}
