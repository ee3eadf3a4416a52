using System;
using System.Collections.Generic;
using System.IO;
using SBBaseClasses;
using SBChSConvBase;

namespace SBChSConv
{
	/// <summary>Helpers and character sets of the conversion unit.</summary>
	public partial class __Global
	{
		public static ushort SwapWord(ushort V)
		{
			return (ushort)((V >> 8) | (V << 8));
		}

		public static uint SwapLong(uint V)
		{
			return System.Buffers.Binary.BinaryPrimitives.ReverseEndianness(V);
		}

		static TElSet ByteSet(string Chars)
		{
			object[] items = new object[Chars.Length];
			for (int i = 0; i < Chars.Length; i++) items[i] = (byte)Chars[i];
			return new TElSet(items);
		}

		/// <summary>RFC 2152 set D plus space, tab, CR and LF: the characters UTF-7 writes as they are.</summary>
		public static readonly TElSet UTF7DirectSet = ByteSet("ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789'(),-./:? \t\r\n");
		public const string UTF7Base64Chars = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789+/";
		/// <summary>RFC 3501 5.1.3: printable US-ASCII except '&amp;' stands for itself in IMAP mailbox names.</summary>
		public static readonly TElSet IMAPDirectSet = MakeIMAPDirectSet();
		public const string IMAPBase64Chars = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789+,";

		static TElSet MakeIMAPDirectSet()
		{
			System.Text.StringBuilder sb = new System.Text.StringBuilder();
			for (int c = 0x20; c <= 0x7E; c++)
				if (c != '&') sb.Append((char)c);
			return ByteSet(sb.ToString());
		}

		/// <summary>A converter for the charset (registered first if not yet) whose name or one of whose aliases is Name (any case); null if none. No name means the system default charset.</summary>
		public static IPlCharset CreateCharset(string Name)
		{
			string n = (Name ?? "").Trim();
			if (n.Length == 0)
				n = GetSystemDefaultCharsetName();
			SBChSConvCharsets.__Global.Initialize();
			SBChSConvBase.__Global.RegisterCharset(TPlASCII.MetaClass.Instance);
			SBChSConvBase.__Global.RegisterCharset(TPlISO_8859_1.MetaClass.Instance);
			// IMAP's modified UTF-7 registers itself only in its class constructor, which no caller runs.
			SBChSConvBase.__Global.RegisterCharset(TPlUTF7_IMAP.MetaClass.Instance);
			// A snapshot: making an instance runs the class's registration, which adds to the list.
			foreach (object o in SBChSConvBase.__Global.CharsetsList.ToArray())
			{
				TPlCharset.MetaClass m = o as TPlCharset.MetaClass;
				if (m == null) continue;
				TPlCharset c = m.@new() as TPlCharset;
				c.InitOnCreate(2);
				if (string.Equals(c.GetName(), n, StringComparison.OrdinalIgnoreCase))
					return SBChSConvBase.__Global.CreateCharset(m);
				foreach (string a in (c.GetAliases() ?? "").Split(','))
					if (a.Length > 0 && string.Equals(a.Trim(), n, StringComparison.OrdinalIgnoreCase))
						return SBChSConvBase.__Global.CreateCharset(m);
			}
			return null;
		}

		/// <summary>The charset text is taken in when none is named: UTF-8.</summary>
		public static string GetSystemDefaultCharsetName()
		{
			return "utf-8";
		}
	}

	/// <summary>A stream over a growable byte array; Data of the subclasses sets and reads the whole content.</summary>
	public class TPlCustomStringStream : Stream
	{
		protected internal byte[] fData = new byte[0];
		protected internal long fPosition;
		protected internal long fSize;

		protected virtual void internalSetSize(long NewSize)
		{
			// The data array is as long as the content: the subclasses' Data hands it out whole.
			if (fData.Length != NewSize) Array.Resize(ref fData, (int)NewSize);
			fSize = NewSize;
			if (fPosition > fSize) fPosition = fSize;
		}

		public void Clear()
		{
			internalSetSize(0);
			fPosition = 0;
		}

		public override bool CanRead { get { return true; } }
		public override bool CanSeek { get { return true; } }
		public override bool CanWrite { get { return true; } }
		public override long Length { get { return fSize; } }

		public override long Position
		{
			get { return fPosition; }
			set { fPosition = Math.Max(0, value); }
		}

		public override void Flush()
		{
		}

		public override int Read(byte[] Buffer, int Offset, int Count)
		{
			int n = (int)Math.Max(0, Math.Min(Count, fSize - fPosition));
			if (n > 0) Array.Copy(fData, fPosition, Buffer, Offset, n);
			fPosition += n;
			return n;
		}

		public override long Seek(long Offset, SeekOrigin Origin)
		{
			long p = Origin == SeekOrigin.Begin ? Offset : Origin == SeekOrigin.Current ? fPosition + Offset : fSize + Offset;
			Position = p;
			return fPosition;
		}

		public override void SetLength(long Value)
		{
			internalSetSize(Value);
		}

		public override void Write(byte[] Buffer, int Offset, int Count)
		{
			long end = fPosition + Count;
			if (end > fSize) internalSetSize(end);
			Array.Copy(Buffer, Offset, fData, fPosition, Count);
			fPosition = end;
		}
	}

	/// <summary>UTF-8 (RFC 3629).</summary>
	public class TPlUTF8 : TPlCustomUTF
	{
		static TPlUTF8()
		{
			SBChSConvBase.__Global.RegisterCharset(MetaClass.Instance);
		}

		protected internal override uint WriteFileHeader()
		{
			Buffer.Put(new byte[] { 0xEF, 0xBB, 0xBF }, 0, 3);
			return 3;
		}

		protected internal override string GetAliases()
		{
			return "utf-8,utf8,unicode-1-1-utf-8,unicode-2-0-utf-8,x-unicode20utf8,65001";
		}

		public override int ConvertFromUCS(uint Char)
		{
			byte[] b;
			if (Char < 0x80) b = new byte[] { (byte)Char };
			else if (Char < 0x800) b = new byte[] { (byte)(0xC0 | (Char >> 6)), (byte)(0x80 | (Char & 0x3F)) };
			else if (Char < 0x10000) b = new byte[] { (byte)(0xE0 | (Char >> 12)), (byte)(0x80 | ((Char >> 6) & 0x3F)), (byte)(0x80 | (Char & 0x3F)) };
			else if (Char <= 0x10FFFF) b = new byte[] { (byte)(0xF0 | (Char >> 18)), (byte)(0x80 | ((Char >> 12) & 0x3F)), (byte)(0x80 | ((Char >> 6) & 0x3F)), (byte)(0x80 | (Char & 0x3F)) };
			else return -1;
			Buffer.Put(b, 0, b.Length);
			return b.Length;
		}

		/// <summary>
		/// Decodes the UTF-8 sequence at Offset: returns its length and the character. A malformed or overlong sequence,
		/// a surrogate or a value past U+10FFFF gives 0 and U+FFFD; so does a sequence cut off at the end of Count.
		/// </summary>
		public override int ConvertBufferToUCS(byte[] Buffer, int Offset, int Count, bool IsLastChunk, out uint Char)
		{
			Char = (uint)SBChSConvBase.__Global.UCSCharIllegal;
			if (Buffer == null || Count <= 0) return 0;
			byte b = Buffer[Offset];
			int need;
			uint c, min;
			if (b < 0x80) { Char = b; return 1; }
			else if ((b & 0xE0) == 0xC0) { need = 1; c = (uint)(b & 0x1F); min = 0x80; }
			else if ((b & 0xF0) == 0xE0) { need = 2; c = (uint)(b & 0x0F); min = 0x800; }
			else if ((b & 0xF8) == 0xF0) { need = 3; c = (uint)(b & 0x07); min = 0x10000; }
			else return 0;
			if (Count < need + 1) return 0;
			for (int i = 1; i <= need; i++)
			{
				byte n = Buffer[Offset + i];
				if ((n & 0xC0) != 0x80) return 0;
				c = (c << 6) | (uint)(n & 0x3F);
			}
			if (c < min || c > 0x10FFFF || (c >= 0xD800 && c <= 0xDFFF)) return 0;
			Char = c;
			return need + 1;
		}

		/// <summary>Reads one UTF-8 sequence; a malformed one gives U+FFFD. A byte order mark gives the ignore mark.</summary>
		public override int ConvertToUCS(Stream Stream, out uint Char)
		{
			bool ok = false;
			byte b = Buffer.GetByte(Stream, ref ok);
			Char = (uint)SBChSConvBase.__Global.UCSCharIllegal;
			if (!ok) return 0;
			int need;
			uint c;
			if (b < 0x80) { Char = b; return 1; }
			else if ((b & 0xE0) == 0xC0) { need = 1; c = (uint)(b & 0x1F); }
			else if ((b & 0xF0) == 0xE0) { need = 2; c = (uint)(b & 0x0F); }
			else if ((b & 0xF8) == 0xF0) { need = 3; c = (uint)(b & 0x07); }
			else return 1;
			for (int i = 0; i < need; i++)
			{
				byte n = Buffer.GetByte(Stream, ref ok);
				if (!ok) return 1 + i;
				if ((n & 0xC0) != 0x80)
				{
					Buffer.ReturnByte();
					return 1 + i;
				}
				c = (c << 6) | (uint)(n & 0x3F);
			}
			Char = c == 0xFEFF ? (uint)SBChSConvBase.__Global.UCSCharIgnore : c;
			return need + 1;
		}

		public override string GetDescription()
		{
			return "Unicode (UTF-8)";
		}

		public override string GetClassNameStr()
		{
			return "TPlUTF8";
		}

		public override TPlCharset.MetaClass GetMetaClass()
		{
			return MetaClass.Instance;
		}

		public new class MetaClass : TPlCustomUTF.MetaClass
		{
			public static new readonly MetaClass Instance;
			protected MetaClass() { }
			static MetaClass() { Instance = new MetaClass(); }
			public override Type ActualType() { return typeof(TPlUTF8); }
			public override object @new() { return new TPlUTF8(); }
		}
	}

	/// <summary>UTF-32, little-endian unless the byte order mark or a big-endian subclass says otherwise.</summary>
	public class TPlUTF32 : TPlCustomUTF
	{
		static TPlUTF32()
		{
			SBChSConvBase.__Global.RegisterCharset(MetaClass.Instance);
		}

		protected internal virtual void WriteChar(uint Char)
		{
			Buffer.Put(new byte[] { (byte)Char, (byte)(Char >> 8), (byte)(Char >> 16), (byte)(Char >> 24) }, 0, 4);
		}

		protected internal override uint WriteFileHeader()
		{
			WriteChar(0xFEFF);
			return 4;
		}

		protected internal override string GetAliases()
		{
			return "utf-32,utf32,utf-32LE,12000";
		}

		public override int ConvertFromUCS(uint Char)
		{
			if (Char > 0x10FFFF) return -1;
			WriteChar(Char);
			return 4;
		}

		public override int ConvertToUCS(Stream Stream, out uint Char)
		{
			bool ok = false;
			uint v = Buffer.GetLong(Stream, ref ok);
			Char = (uint)SBChSConvBase.__Global.UCSCharIllegal;
			if (!ok) return 0;
			if (v == 0xFEFF) { Char = (uint)SBChSConvBase.__Global.UCSCharIgnore; return 4; }
			if (v == SBChSConvBase.__Global.UCSCharByteOrderBE32) { fByteOrderBE = !fByteOrderBE; Char = (uint)SBChSConvBase.__Global.UCSCharIgnore; return 4; }
			if (fByteOrderBE) v = __Global.SwapLong(v);
			Char = v <= 0x10FFFF ? v : (uint)SBChSConvBase.__Global.UCSCharIllegal;
			return 4;
		}

		public override string GetDescription()
		{
			return "Unicode (UTF-32)";
		}

		public override string GetClassNameStr()
		{
			return "TPlUTF32";
		}

		public override TPlCharset.MetaClass GetMetaClass()
		{
			return MetaClass.Instance;
		}

		public new class MetaClass : TPlCustomUTF.MetaClass
		{
			public static new readonly MetaClass Instance;
			protected MetaClass() { }
			static MetaClass() { Instance = new MetaClass(); }
			public override Type ActualType() { return typeof(TPlUTF32); }
			public override object @new() { return new TPlUTF32(); }
		}
	}

	/// <summary>
	/// UTF-7 (RFC 2152) and its IMAP form (RFC 3501 5.1.3); the variant's metaclass gives the direct set and the
	/// base64 alphabet, the variant sets the shift characters. Each run of other characters is written as shift-in,
	/// base64 of its UTF-16 units and shift-out; the shift-in character itself as shift-in followed by shift-out.
	/// </summary>
	public class TPlCustomUTF7 : TPlCustomUTF
	{
		protected internal byte fShiftIn = (byte)'+';
		protected internal byte fShiftOut = (byte)'-';
		readonly Queue<uint> fPending = new Queue<uint>();

		MetaClass Meta { get { return (GetMetaClass() as MetaClass) ?? MetaClass.Instance; } }

		bool Direct(uint Char)
		{
			return Char < 0x80 && Meta.IsInDirectSet(Char);
		}

		protected internal override void Reset()
		{
			base.Reset();
			fPending.Clear();
		}

		public override int ConvertFromUCS(uint Char)
		{
			if (Char > 0x10FFFF) return -1;
			if (Char == fShiftIn)
			{
				Buffer.PutByte(fShiftIn);
				Buffer.PutByte(fShiftOut);
				return 2;
			}
			if (Direct(Char))
			{
				Buffer.PutByte((byte)Char);
				return 1;
			}
			List<ushort> units = new List<ushort>();
			if (Char > 0xFFFF)
			{
				uint v = Char - 0x10000;
				units.Add((ushort)(0xD800 | (v >> 10)));
				units.Add((ushort)(0xDC00 | (v & 0x3FF)));
			}
			else units.Add((ushort)Char);
			int count = 0;
			Buffer.PutByte(fShiftIn); count++;
			int bits = 0, nbits = 0;
			MetaClass a = Meta;
			foreach (ushort u in units)
			{
				bits = (bits << 16) | u;
				nbits += 16;
				while (nbits >= 6)
				{
					nbits -= 6;
					Buffer.PutByte(a.GetBase64Char((bits >> nbits) & 0x3F)); count++;
				}
			}
			if (nbits > 0)
			{
				Buffer.PutByte(a.GetBase64Char((bits << (6 - nbits)) & 0x3F)); count++;
			}
			Buffer.PutByte(fShiftOut); count++;
			return count;
		}

		public override int ConvertToUCS(Stream Stream, out uint Char)
		{
			Char = (uint)SBChSConvBase.__Global.UCSCharIllegal;
			if (fPending.Count > 0)
			{
				Char = fPending.Dequeue();
				return 1;
			}
			bool ok = false;
			byte b = Buffer.GetByte(Stream, ref ok);
			if (!ok) return 0;
			if (b != fShiftIn)
			{
				Char = b;
				return 1;
			}
			int consumed = 1;
			byte n = Buffer.GetByte(Stream, ref ok);
			if (ok && n == fShiftOut)
			{
				Char = fShiftIn;
				return 2;
			}
			int bits = 0, nbits = 0;
			List<ushort> units = new List<ushort>();
			MetaClass a = Meta;
			while (ok)
			{
				int v = a.GetBase64(n);
				if (v < 0) break;
				consumed++;
				bits = ((bits << 6) | v) & 0xFFFFFF;
				nbits += 6;
				if (nbits >= 16)
				{
					nbits -= 16;
					units.Add((ushort)(bits >> nbits));
				}
				n = Buffer.GetByte(Stream, ref ok);
			}
			if (ok)
			{
				if (n == fShiftOut) consumed++;
				else Buffer.ReturnByte();
			}
			for (int i = 0; i < units.Count; i++)
			{
				uint u = units[i];
				if ((u & 0xFC00) == 0xD800 && i + 1 < units.Count && (units[i + 1] & 0xFC00) == 0xDC00)
				{
					u = 0x10000 + ((u - 0xD800) << 10) + (uint)(units[i + 1] - 0xDC00);
					i++;
				}
				fPending.Enqueue(u);
			}
			if (fPending.Count > 0) Char = fPending.Dequeue();
			else Char = (uint)SBChSConvBase.__Global.UCSCharIgnore;
			return consumed;
		}

		public override string GetClassNameStr()
		{
			return "TPlCustomUTF7";
		}

		public override TPlCharset.MetaClass GetMetaClass()
		{
			return MetaClass.Instance;
		}

		public new class MetaClass : TPlCustomUTF.MetaClass
		{
			public static new readonly MetaClass Instance;
			protected MetaClass() { }
			static MetaClass() { Instance = new MetaClass(); }
			public override Type ActualType() { return typeof(TPlCustomUTF7); }
			public override object @new() { return new TPlCustomUTF7(); }

			/// <summary>Standard UTF-7 unless a variant's metaclass says otherwise.</summary>
			protected internal virtual bool IsInDirectSet(uint Char)
			{
				return TElSet.op_In((byte)Char, __Global.UTF7DirectSet);
			}

			protected internal virtual int GetBase64(byte Char)
			{
				return __Global.UTF7Base64Chars.IndexOf((char)Char);
			}

			protected internal virtual byte GetBase64Char(int Index)
			{
				return (byte)__Global.UTF7Base64Chars[Index];
			}
		}
	}

	public partial class TPlConvBuffer
	{
		/// <summary>A 16-bit little-endian value from the next two bytes; Exists is false when they are not there.</summary>
		public ushort GetWide(Stream Stream, ref bool Exists)
		{
			byte b0 = GetByte(Stream, ref Exists);
			if (!Exists) return 0;
			byte b1 = GetByte(Stream, ref Exists);
			if (!Exists) { ReturnByte(); return 0; }
			return (ushort)(b0 | (b1 << 8));
		}

		/// <summary>A 32-bit little-endian value from the next four bytes; Exists is false when they are not there.</summary>
		public uint GetLong(Stream Stream, ref bool Exists)
		{
			uint r = 0;
			for (int i = 0; i < 4; i++)
			{
				byte b = GetByte(Stream, ref Exists);
				if (!Exists)
				{
					ReturnBytes(i);
					return 0;
				}
				r |= (uint)b << (8 * i);
			}
			return r;
		}
	}
}
