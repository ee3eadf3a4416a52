/*
 * Implements the basic PDF value objects: names, numbers, comments, strings, booleans and null. It
 * also holds the cross-reference table, the cross-reference object that carries a trailer, and two
 * exception types. Each value object keeps its serialized PDF bytes in the inherited FData.
 * Property getters parse FData on every read, and setters rebuild it, so FData is the only copy of
 * the value. For names, numbers and comments, SetData stores the raw bytes and then runs the
 * parser again, so ftypeerr records whether those bytes fit the type. CreateCopy makes a new
 * object on the same file, copies the base properties, then sets the value again through a
 * property so the copy's bytes are rebuilt.
 */
using System;
using SBBaseClasses;

namespace SBPDFCore
{
	public class Unit : __Global
	{
		/// <summary>
		/// Only a parameterless constructor is present; the class adds nothing to __Global.
		/// </summary>
		public Unit()
		{
		}
	}

	/*---------------------------- TElPDFName -----------------------------*/
	public class TElPDFName : TElPDFObject
	{
		/// <summary>
		/// Decodes FData as a PDF name: a leading '/' (47) followed by name characters, where '#'
		/// and two following characters stand for one byte. For example, "/A#20B" yields 'A', the
		/// single byte that "#20" parses to, then 'B'. Any failure returns an empty string with
		/// ftypeerr left true; only a full scan clears it.
		/// </summary>
		protected internal string rName()
		{
			byte[] scanned = null;
			int j;
			int i;
			int nm;
			string result = "";
			ftypeerr = true;
			// A name needs at least the slash and one character, so a bare "/" is rejected.
			if  ((FData == null ? 0 : FData.Length) < 2)
			{
				return result;
			}
			if  (FData[0] != 47)
			{
				return result;
			}
			j = 0;
			i = 1;
			// The buffer starts at 16 bytes; j counts the bytes written and NormB cuts the buffer
			// to that length at the end.
			SBUtils.__Global.SetLength(ref scanned, 16);
			try
			{
				while (i < (FData == null ? 0 : FData.Length))
				{
					// Any byte whose PDFCharProps entry has either of the two low bits set ends
					// the scan with an empty result.
					if  ((__Global.PDFCharProps[FData[i]] & 3) > 0)
					{
						return result;
					}
					if  (FData[i] == 35)
					{
						// The two characters after '#' must lie inside FData; a '#' at the very
						// end fails here.
						if  (i + 2 > (FData == null ? 0 : FData.Length))
						{
							return result;
						}
						// StrToIntDef returns -1 for characters it cannot parse, and the next
						// check treats that as a malformed escape.
						nm = SBStrUtils.__Global.StrToIntDef("$" + SBUtils.__Global.StringOfBytes(SBStrUtils.__Global.Copy(FData, i + 1, 2)), -1);
						if  (nm < 0)
						{
							return result;
						}
						__Global.AddB(ref scanned, ref j, (byte) nm);
						// Together with the i++ below, this skips the '#' and both of its
						// characters.
						i += 2;
					}
					else
					{
						__Global.AddB(ref scanned, ref j, FData[i]);
					}
					i++;
				}
				result = SBUtils.__Global.StringOfBytes(__Global.NormB(ref scanned, j));
				ftypeerr = false;
			}
			finally
			{
				// The scratch buffer is released on every exit path, including the early returns
				// inside the loop.
				SBUtils.__Global.ReleaseArray(ref scanned);
			}
			return result;
		}

		/// <summary>
		/// Writes the name back as '/' plus the text FormatName produces. Reading it again with
		/// rName reverses any '#' escapes that FormatName emits.
		/// </summary>
		protected internal void wName(string v)
		{
			FData = SBUtils.__Global.BytesOfString("/" + __Global.FormatName(v));
		}

		protected internal override void SetData(byte[] d)
		{
			TElPDFName ThisLocalVar = this;
			base.SetData(d);
			// The decoded string is discarded; the call runs only to set ftypeerr for the new
			// bytes.
			ThisLocalVar.rName();
		}

		public override TElPDFObject CreateCopy()
		{
			TElPDFName ThisLocalVar = this;
			TElPDFObject result = new TElPDFName(FFile);
			ThisLocalVar.CopyBaseProps(result);
			((result as TElPDFName)).Name = ThisLocalVar.Name;
			return result;
		}

		public string Name
		{
			get
			{
				TElPDFName ThisLocalVar = this;
				return ThisLocalVar.rName();
			}
			set
			{
				TElPDFName ThisLocalVar = this;
				ThisLocalVar.wName(value);
			}
		}

		public TElPDFName(TElPDFFile Owner) : base(Owner)
		{
		}
	} // class TElPDFName

	/*---------------------------- TElPDFReal -----------------------------*/
	public class TElPDFReal : TElPDFObject
	{
		/// <summary>
		/// Parses FData with a fresh NumberFormatInfo whose decimal separator is '.', so the result
		/// does not depend on the current culture. Text that cannot be parsed reads as 0, the same
		/// as a real zero, so check ftypeerr to tell the two apart.
		/// </summary>
		protected internal double rReal()
		{
			System.Globalization.NumberFormatInfo provider = new System.Globalization.NumberFormatInfo();
			provider.NumberDecimalSeparator = ".";
			double result;
			// AllowThousands uses the provider's default group separator ',', so "1,000.5" reads
			// as 1000.5.
			if (!double.TryParse(SBUtils.__Global.StringOfBytes(FData), System.Globalization.NumberStyles.AllowDecimalPoint | System.Globalization.NumberStyles.AllowExponent | System.Globalization.NumberStyles.AllowLeadingSign | System.Globalization.NumberStyles.AllowLeadingWhite | System.Globalization.NumberStyles.AllowThousands | System.Globalization.NumberStyles.AllowTrailingWhite, provider, out result))
			{
				result = 0;
			}
			return result;
		}

		/// <summary>
		/// Writes the value in culture-independent form and asks the parent object to refresh, so a
		/// container holding this number picks up the new bytes.
		/// </summary>
		protected internal void wReal(double v)
		{
			System.Globalization.NumberFormatInfo provider = new System.Globalization.NumberFormatInfo();
			provider.NumberDecimalSeparator = ".";
			FData = SBUtils.__Global.BytesOfString(string.Format(provider, "{0}", new object[]{v}));
			if (FParent != null)
			{
				FParent.Refresh();
			}
		}

		protected internal long e2i()
		{
			TElPDFReal ThisLocalVar = this;
			// Reads through RealValue, so "2.6" gives 3 from CorrectRound, and text that cannot be
			// parsed gives 0.
			long result = __Global.CorrectRound(ThisLocalVar.RealValue);
			return result;
		}

		protected internal void i2e(long v)
		{
			// Stores decimal integer text with no fraction part, so a later IsInt check on it
			// passes.
			FData = SBUtils.__Global.BytesOfString(SBStrUtils.__Global.IntToStr(v));
			if (FParent != null)
			{
				FParent.Refresh();
			}
		}

		protected internal override void SetData(byte[] d)
		{
			base.SetData(d);
			double tmp;
			System.Globalization.NumberFormatInfo provider = new System.Globalization.NumberFormatInfo();
			provider.NumberDecimalSeparator = ".";
			// ftypeerr is true exactly when the new bytes do not parse as a number with the same
			// rules rReal uses.
			ftypeerr = !double.TryParse(SBUtils.__Global.StringOfBytes(d), System.Globalization.NumberStyles.AllowDecimalPoint | System.Globalization.NumberStyles.AllowExponent | System.Globalization.NumberStyles.AllowLeadingSign | System.Globalization.NumberStyles.AllowLeadingWhite | System.Globalization.NumberStyles.AllowThousands | System.Globalization.NumberStyles.AllowTrailingWhite, provider, out tmp);
		}

		/// <summary>
		/// Decides whether FData holds an integer: optional surrounding bytes accepted by cndSps,
		/// at most one '+' or '-' before the digits, then 1 to 20 decimal digits and nothing else.
		/// For example, "-12.5" fails because '.' is left after the digits, and " +7 " passes.
		/// </summary>
		protected internal bool fIsInt()
		{
			int i;
			int st;
			bool SignPresent;
			bool result = false;
			SignPresent = false;
			i = 0;
			while (i < (FData == null ? 0 : FData.Length))
			{
				if  (!__Global.cndSps(FData[i]))
				{
					if  ((FData[i] == 43) || (FData[i] == 45))
					{
						// A second sign, as in "+-5", fails at once.
						if  (SignPresent)
						{
							return result;
						}
						SignPresent = true;
					}
					else
					{
						break;
					}
				}
				i++;
			}
			st = 0;
			while (i < (FData == null ? 0 : FData.Length) && __Global.isdigit(FData[i]))
			{
				st++;
				i++;
			}
			while (i < (FData == null ? 0 : FData.Length) && __Global.cndSps(FData[i]))
			{
				i++;
			}
			// Text left after the digits, no digits at all, or more than 20 digits means the value
			// is not treated as an integer.
			if  (i < (FData == null ? 0 : FData.Length) || (st <= 0) || (st > 20)
			)
			{
				return result;
			}
			// Only a run of exactly 10 digits is tested further: it counts as an integer only if
			// Convert.ToInt32 accepts the whole text. "2147483647" passes, while "2147483648"
			// overflows and gives false. Digit counts from 1 to 9 and from 11 to 20 are accepted
			// without conversion.
			if  (st == 10)
			{
				try
				{
					Convert.ToInt32(SBUtils.__Global.StringOfBytes(FData));
					result = true;
				}
				catch (Exception E)
				{
					// DefaultExceptionHandler decides whether the conversion error is thrown
					// again; otherwise the value is simply reported as not an integer.
					if (SBBaseClasses.__Global.DefaultExceptionHandler(E, ""))
						throw;
					result = false;
				}
			}
			else
			{
				result = true;
			}
			return result;
		}

		public override TElPDFObject CreateCopy()
		{
			TElPDFReal ThisLocalVar = this;
			TElPDFObject result = new TElPDFReal(FFile);
			ThisLocalVar.CopyBaseProps(result);
			// Integers are copied through IntValue and everything else through RealValue, so an
			// integer source is written back as plain digit text rather than in double formatting.
			if  (ThisLocalVar.fIsInt())
			{
				((result as TElPDFReal)).IntValue = ThisLocalVar.IntValue;
			}
			else
			{
				((result as TElPDFReal)).RealValue = ThisLocalVar.RealValue;
			}
			return result;
		}

		public double RealValue
		{
			get
			{
				TElPDFReal ThisLocalVar = this;
				return ThisLocalVar.rReal();
			}
			set
			{
				TElPDFReal ThisLocalVar = this;
				ThisLocalVar.wReal(value);
			}
		}

		public long IntValue
		{
			get
			{
				TElPDFReal ThisLocalVar = this;
				return ThisLocalVar.e2i();
			}
			set
			{
				TElPDFReal ThisLocalVar = this;
				ThisLocalVar.i2e(value);
			}
		}

		public bool IsInt
		{
			get
			{
				TElPDFReal ThisLocalVar = this;
				return ThisLocalVar.fIsInt();
			}
		}

		public TElPDFReal(TElPDFFile Owner) : base(Owner)
		{
		}
	} // class TElPDFReal

	/*---------------------------- TElPDFComment -----------------------------*/
	public class TElPDFComment : TElPDFObject
	{
		/// <summary>
		/// Returns the bytes after a leading '%' (37), which includes any end-of-line bytes that
		/// wCmt added. With no '%' or empty data it returns an empty array and leaves ftypeerr
		/// true.
		/// </summary>
		protected internal byte[] rCmt()
		{
			byte[] result = default;
			SBUtils.__Global.SetLength(ref result, 0);
			ftypeerr = true;
			if  ((FData == null ? 0 : FData.Length) < 1)
			{
				return result;
			}
			if  (FData[0] != 37)
			{
				return result;
			}
			result = SBStrUtils.__Global.Copy(FData, 1, (FData == null ? 0 : FData.Length) - 1);
			ftypeerr = false;
			return result;
		}

		/// <summary>
		/// Builds '%', then the comment bytes, then the file's end-of-line bytes. A null comment
		/// gives '%' followed by the line ending alone. pdf_eol is called again for each length and
		/// copy.
		/// </summary>
		protected internal void wCmt(byte[] v)
		{
			SBUtils.__Global.SetLength(ref FData, 1 + (v == null ? 0 : v.Length) + (FFile.pdf_eol() == null ? 0 : FFile.pdf_eol().Length));
			FData[0] = 37;
			__Global.ArrCpy(v, 0, FData, 1, v == null ? 0 : v.Length);
			__Global.ArrCpy(FFile.pdf_eol(), 0, FData, (v == null ? 0 : v.Length) + 1, FFile.pdf_eol() == null ? 0 : FFile.pdf_eol().Length);
		}

		protected internal override void SetData(byte[] d)
		{
			TElPDFComment ThisLocalVar = this;
			base.SetData(d);
			// The comment bytes are discarded; the call only sets ftypeerr for the new data.
			ThisLocalVar.rCmt();
		}

		public TElPDFComment(TElPDFFile Owner) : base(Owner)
		{
			// A comment starts with sp_after set to an empty array.
			SBUtils.__Global.SetLength(ref sp_after, 0);
		}

		public override TElPDFObject CreateCopy()
		{
			TElPDFComment ThisLocalVar = this;
			TElPDFObject result = new TElPDFComment(FFile);
			ThisLocalVar.CopyBaseProps(result);
			((result as TElPDFComment)).Comment = ThisLocalVar.Comment;
			return result;
		}

		public byte[] Comment
		{
			get
			{
				TElPDFComment ThisLocalVar = this;
				return ThisLocalVar.rCmt();
			}
			set
			{
				TElPDFComment ThisLocalVar = this;
				ThisLocalVar.wCmt(value);
			}
		}
	} // class TElPDFComment

	/*--------------------------- EElPDFSilentError -------------------------*/
	public class EElPDFSilentError : EElPDFError
	{
		/// <summary>
		/// Each constructor passes its arguments unchanged to the matching EElPDFError constructor;
		/// the type adds no state of its own.
		/// </summary>
		public EElPDFSilentError(string AMessage) 
			: base(AMessage)
		{
		}
		public EElPDFSilentError(int AErrorCode, string AMessage) 
			: base(AErrorCode, AMessage)
		{
		}
		public EElPDFSilentError(int AErrorCode, int ASupplErrorCode, string AMessage) 
			: base(AErrorCode, ASupplErrorCode, AMessage)
		{
		}
		public EElPDFSilentError(int AErrorCode, string AMessage, Exception InnerException) 
			: base(AErrorCode, AMessage, InnerException)
		{
		}
		public EElPDFSilentError(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage) 
			: base(AErrorCode, AMessage, AInsertErrorCodeToMessage)
		{
		}
		public EElPDFSilentError(int AErrorCode, string AMessageFormat, string Param1) 
			: base(AErrorCode, AMessageFormat, Param1)
		{
		}
		public EElPDFSilentError(int AErrorCode, string AMessageFormat, int Param1) 
			: base(AErrorCode, AMessageFormat, Param1)
		{
		}
		public EElPDFSilentError(int AErrorCode, string AMessageFormat, string Param1, int Param2) 
			: base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}
		public EElPDFSilentError(int AErrorCode, string AMessageFormat, int Param1, string Param2) 
			: base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}
		public EElPDFSilentError(int AErrorCode, string AMessageFormat, int Param1, int Param2) 
			: base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}
		public EElPDFSilentError(int AErrorCode, string AMessageFormat, string Param1, string Param2) 
			: base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}
		public EElPDFSilentError(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3) 
			: base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
		{
		}
		public EElPDFSilentError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3) 
			: base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
		{
		}
		public EElPDFSilentError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4) 
			: base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4)
		{
		}
		public EElPDFSilentError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1) 
			: base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
		{
		}
		public EElPDFSilentError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1) 
			: base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
		{
		}
		public EElPDFSilentError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2) 
			: base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}
		public EElPDFSilentError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2) 
			: base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}
		public EElPDFSilentError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2) 
			: base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}
	} // class EElPDFSilentError

	/*------------------------------ TElPDFString ---------------------------*/
	public partial class TElPDFString : TElPDFObject
	{
		/// <summary>
		/// Chooses how SetBinaryValue writes the string. Changing it does not rewrite FData until
		/// the value is set again.
		/// </summary>
		protected internal TPDFStringEncoding FEncoding;

		/// <summary>
		/// Kept separately from FData and only stored or returned here. Destroy releases it, and
		/// CreateCopy clones it so the copy does not share the array.
		/// </summary>
		protected internal byte[] FOrigBinaryValue;

		/// <summary>
		/// Reads the decoded bytes and turns them into a string with StringOfBytes, so the text is
		/// only as faithful as that byte-to-char mapping.
		/// </summary>
		protected internal string rStr()
		{
			TElPDFString ThisLocalVar = this;
			string result = SBUtils.__Global.StringOfBytes(ThisLocalVar.GetBinaryValue());
			return result;
		}

		protected internal void wStr(string v)
		{
			TElPDFString ThisLocalVar = this;
			ThisLocalVar.SetBinaryValue(SBUtils.__Global.BytesOfString(v));
		}

		/// <summary>
		/// Serializes Value into FData as a PDF string. In hex mode the output is '&lt;', two
		/// HexChars entries per byte (high nibble first), then '&gt;'. For example, bytes {1, 255}
		/// give '&lt;', HexChars[0], HexChars[1], HexChars[15], HexChars[15], '&gt;'. Otherwise the
		/// output is a literal string in parentheses with escapes.
		/// </summary>
		protected internal void SetBinaryValue(byte[] Value)
		{
			byte[] scanned = null;
			int j, i;
			byte[] tmp = null;
			// The buffer starts at 128 bytes; j counts the bytes written and NormB at the end cuts
			// FData to exactly j bytes.
			SBUtils.__Global.SetLength(ref scanned, 128);
			j = 0;
			try
			{
				if (FEncoding == TPDFStringEncoding.seHex)
				{
					__Global.AddB(ref scanned, ref j, 60);
					if (Value != null)
					{
						for (i = 0; i <= (Value == null ? -1 : Value.Length - 1); i++)
						{
							__Global.AddB(ref scanned, ref j, (byte)SBConstants.__Global.HexChars[Value[i] >> 4]);
							__Global.AddB(ref scanned, ref j, (byte)SBConstants.__Global.HexChars[Value[i] & 15]);
						}
					}
					__Global.AddB(ref scanned, ref j, 62);
				}
				else
				{
					__Global.AddB(ref scanned, ref j, 40);
					if (Value != null)
					{
						for (i = 0; i <= (Value == null ? -1 : Value.Length - 1); i++)
						{
							// tmp is reset for every byte so an escape from the previous byte is
							// never appended twice.
							SBUtils.__Global.SetLength(ref tmp, 0);
							switch (Value[i])
							{
								case 10:
									tmp = SBUtils.__Global.BytesOfString("\\n");
									break;
								case 13:
									tmp = SBUtils.__Global.BytesOfString("\\r");
									break;
								case 9:
									tmp = SBUtils.__Global.BytesOfString("\\t");
									break;
								case 8:
									tmp = SBUtils.__Global.BytesOfString("\\b");
									break;
								case 12:
									tmp = SBUtils.__Global.BytesOfString("\\f");
									break;
								case 40:
									tmp = SBUtils.__Global.BytesOfString("\\(");
									break;
								case 41:
									tmp = SBUtils.__Global.BytesOfString("\\)");
									break;
								case 92:
									tmp = SBUtils.__Global.BytesOfString("\\\\");
									break;
                                default:
                                {
                                    // Only seBinaryOctets escapes the other bytes: printable ASCII
                                    // 32 to 126 is copied as is, and anything else becomes a
                                    // backslash followed by the bytes tooct returns. Any other
                                    // encoding copies these bytes raw.
                                    if (FEncoding == TPDFStringEncoding.seBinaryOctets)
                                    {
                                        if  (Value[i] >= 32 && Value[i] <= 126)
                                        {
                                            __Global.AddB(ref scanned, ref j, Value[i]);
                                        }
                                        else
                                        {
                                            __Global.AddB(ref scanned, ref j, 92);
                                            tmp = __Global.tooct(Value[i]);
                                        }
                                    }
                                    else
                                    {
                                        __Global.AddB(ref scanned, ref j, Value[i]);
                                    }

                                    break;
                                }
							}
							// Appends the escape text chosen above after its backslash, or on its
							// own for the fixed escapes, then frees it.
							if ((tmp == null ? 0 : tmp.Length) > 0)
							{
								__Global.AddB(ref scanned, ref j, tmp);
								SBUtils.__Global.ReleaseArray(ref tmp);
							}
						}
					}
					__Global.AddB(ref scanned, ref j, 41);
				}
				FData = __Global.NormB(ref scanned, j);
			}
			finally
			{
				SBUtils.__Global.ReleaseArray(ref scanned);
			}
		}

		protected internal override void SetData(byte[] d)
		{
			TElPDFString ThisLocalVar = this;
			base.SetData(d);
			// The string result is discarded; any effect comes from what GetBinaryValue does with
			// the new data.
			ThisLocalVar.rStr();
		}

		public TElPDFString(TElPDFFile Owner) : base(Owner)
		{
			// New strings default to seBinary, which writes a literal string and escapes only the
			// fixed control and delimiter bytes.
			FEncoding = TPDFStringEncoding.seBinary;
			FOrigBinaryValue = SBUtils.__Global.EmptyArray();
		}

		public override void Destroy()
		{
			SBUtils.__Global.ReleaseArray(ref FOrigBinaryValue);
			base.Destroy();
		}

		public override TElPDFObject CreateCopy()
		{
			TElPDFString ThisLocalVar = this;
			TElPDFObject result = new TElPDFString(FFile);
			ThisLocalVar.CopyBaseProps(result);
			((result as TElPDFString)).FEncoding = FEncoding;
			((result as TElPDFString)).FOrigBinaryValue = SBUtils.__Global.CloneArray(FOrigBinaryValue);
			((result as TElPDFString)).BinaryValue = ThisLocalVar.BinaryValue;
			return result;
		}

		public string Str
		{
			get
			{
				TElPDFString ThisLocalVar = this;
				return ThisLocalVar.rStr();
			}
			set
			{
				TElPDFString ThisLocalVar = this;
				ThisLocalVar.wStr(value);
			}
		}

		public byte[] BinaryValue
		{
			get
			{
				TElPDFString ThisLocalVar = this;
				return ThisLocalVar.GetBinaryValue();
			}
			set
			{
				TElPDFString ThisLocalVar = this;
				ThisLocalVar.SetBinaryValue(value);
			}
		}

		public byte[] OrigBinaryValue
		{
			get
			{
				return FOrigBinaryValue;
			}
			set
			{
				FOrigBinaryValue = value;
			}
		}

		public TPDFStringEncoding Encoding
		{
			get
			{
				return FEncoding;
			}
			set
			{
				FEncoding = value;
			}
		}
	} // class TElPDFString

	/*----------------------------- TElPDFXrefEntry -------------------------*/
	public class TElPDFXrefEntry : TSBDisposableBase
	{
		/// <summary>
		/// The file this entry registered itself with in the constructor; Destroy clears it.
		/// </summary>
		internal TElPDFFile FOwner;

		/// <summary>
		/// Object number and generation number, which together form the key the table is sorted and
		/// searched by.
		/// </summary>
		internal int ObjN, GenN;

		/// <summary>
		/// Offset stored for generic entries; entries inside object streams are added with 0.
		/// </summary>
		internal long Ofs;

		internal TPDFXrefEntryType FEntryType;

		/// <summary>
		/// FStreamObj and FStreamIndex are only set for etObjStream entries: the number of the
		/// containing stream object and the position inside it.
		/// </summary>
		internal int FStreamObj;

		internal int FStreamIndex;

		public TElPDFXrefEntry(TElPDFFile Owner) 
		{
			FOwner = Owner;
			// Adding the entry to the owner's FOwnedObjects happens at construction, so it stays
			// registered even after it leaves a table.
			FOwner.FOwnedObjects.Add(this);
			FEntryType = TPDFXrefEntryType.etGeneric;
			ObjN = 0;
			GenN = 0;
			Ofs = 0;
			FStreamObj = 0;
			FStreamIndex = 0;
		}

		public override void Destroy()
		{
			FOwner = null;
			base.Destroy();
		}

		public TPDFXrefEntryType EntryType
		{
			get
			{
				return FEntryType;
			}
		}
	} // class TElPDFXrefEntry

	/*----------------------------- TElPDFNull ------------------------------*/
	public class TElPDFNull : TElPDFObject
	{

		public override TElPDFObject CreateCopy()
		{
			TElPDFNull ThisLocalVar = this;
			TElPDFObject result = new TElPDFNull(FFile);
			ThisLocalVar.CopyBaseProps(result);
			return result;
		}

		public TElPDFNull(TElPDFFile Owner) : base(Owner)
		{
		}
	} // class TElPDFNull

	/*----------------------------- TElPDFBoolean ---------------------------*/
	public class TElPDFBoolean : TElPDFObject
	{
		protected internal bool rBool()
		{
			// True only when FData exactly matches the bytes of "true"; any other content,
			// including empty data, reads as false.
			bool result = __Global.ArrCmp(FData, SBUtils.__Global.BytesOfString("true"));
			return result;
		}

		protected internal void wBool(bool v)
		{
			// The true value uses BooleanStrings[1] and false uses BooleanStrings[0].
			FData = SBUtils.__Global.BytesOfString(SBConstants.__Global.BooleanStrings[v ? 1 : 0]);
		}

		public override TElPDFObject CreateCopy()
		{
			TElPDFBoolean ThisLocalVar = this;
			TElPDFObject result = new TElPDFBoolean(FFile);
			ThisLocalVar.CopyBaseProps(result);
			((result as TElPDFBoolean)).Bool = ThisLocalVar.Bool;
			return result;
		}

		public bool Bool
		{
			get
			{
				TElPDFBoolean ThisLocalVar = this;
				return ThisLocalVar.rBool();
			}
			set
			{
				TElPDFBoolean ThisLocalVar = this;
				ThisLocalVar.wBool(value);
			}
		}

		public TElPDFBoolean(TElPDFFile Owner) : base(Owner)
		{
		}
	} // class TElPDFBoolean

	/*---------------------------- TElPDFXRefs ------------------------------*/
	public partial class TElPDFXRefs : TSBDisposableBase
	{
		/// <summary>
		/// Kept sorted by object and generation number as long as entries come in through AddXRef;
		/// Find's binary search depends on that order.
		/// </summary>
		internal SBLists.ArrayList FEntries;

		internal TElPDFFile FOwner;

		internal TElPDFXrefEntry GetXRef(int Index)
		{
			TElPDFXrefEntry result = FEntries[Index] as TElPDFXrefEntry;
			return result;
		}

		internal int GetCount()
		{
			int result = FEntries.Count;
			return result;
		}

		internal int Compare(TElPDFXrefEntry Obj1, TElPDFXrefEntry Obj2)
		{
			TElPDFXRefs ThisLocalVar = this;
			// Compares two entries by passing the second one's numbers to the key-based overload.
			int result = ThisLocalVar.Compare(Obj1, Obj2.ObjN, Obj2.GenN);
			return result;
		}

		public TElPDFXRefs(TElPDFFile Owner) 
		{
			FOwner = Owner;
			Owner.FOwnedObjects.Add(this);
			FEntries = new SBLists.ArrayList();
		}

		public override void Destroy()
		{
			TElPDFXRefs ThisLocalVar = this;
			// Clears the list before freeing it; FreeAndNil takes an object reference, so the list
			// goes through a temporary variable and the result is cast back.
			ThisLocalVar.Clear();
			object tmpvar_FEntries = FEntries;
			SBUtils.__Global.FreeAndNil(ref tmpvar_FEntries);
			FEntries = (SBLists.ArrayList)tmpvar_FEntries;
			FOwner = null;
			base.Destroy();
		}

		/// <summary>
		/// Binary-searches the sorted list for the key and inserts a new entry where it belongs,
		/// returning its index. A positive Compare result moves the search to higher indices. The
		/// search stops when the midpoint repeats. For example, with 3 entries, M is 1; if r &gt; 0
		/// then L becomes 2, M becomes 2, and if r &lt; 0 then R stays 2, M repeats, and the entry
		/// is inserted at 2.
		/// </summary>
		public int AddXRef(int ObjNumber, int GenNumber, long Offset, bool RaiseExceptionIfExists = true, bool OverwriteIfExists = false)
		{
			TElPDFXRefs ThisLocalVar = this;
			int L, M, R, P;
			int r;
			int Result = -1;
			if  (ThisLocalVar.Count == 0)
			{
				// An empty table skips the search and inserts at index 0.
				Result = ThisLocalVar.InsertXRef(ObjNumber, GenNumber, Offset, 0);
				return Result;
			}
			L = 0;
			R = ThisLocalVar.Count - 1;
			r = 0;
			P = -1;
			while (true)
			{
				// The midpoint rounds up, and the Min and Max clamps below keep L no greater than
				// R. M therefore eventually repeats, which ends the loop.
				M = L + ((R - L + 1) >> 1);
				if  (P == M)
				{
					{
						// The last comparison decides the side: after a positive result the new
						// entry goes just after M, otherwise at M.
						if  (r > 0)
						{
							Result = ThisLocalVar.InsertXRef(ObjNumber, GenNumber, Offset, M + 1);
						}
						else
						{
							Result = ThisLocalVar.InsertXRef(ObjNumber, GenNumber, Offset, M);
						}
						break;
					}
				}
				r = ThisLocalVar.Compare(ThisLocalVar[M], ObjNumber, GenNumber);
				if  (r == 0)
				{
					if  (RaiseExceptionIfExists)
					{
						// By default a duplicate key is an error. Otherwise OverwriteIfExists
						// decides between replacing only the offset, which returns M, and leaving
						// the entry alone, which returns -1.
						throw new EElPDFError(720923, "Object [{0}, {1}] already exists", ObjNumber, 
							GenNumber);
					}
					if  (OverwriteIfExists)
					{
						ThisLocalVar[M].Ofs = Offset;
						Result = M;
						break;
					}
					else
					{
						Result = -1;
						break;
					}
				}
				if  (r > 0)
				{
					L = (int)SBUtils.__Global.Min(M + 1, R);
				}
				else
				{
					R = (int)SBUtils.__Global.Max(M - 1, L);
				}
				P = M;
			}
			return Result;
		}

		public int AddXRef(int ObjNumber, int GenNumber, int StreamObjNumber, int StreamObjIndex, bool RaiseExceptionIfExists = true, bool OverwriteIfExists = false)
		{
			TElPDFXRefs ThisLocalVar = this;
			// Adds or finds the entry through the offset overload with offset 0, then marks it as
			// stored in an object stream. If an existing entry is overwritten, it is retyped too.
			// A result of -1 leaves nothing changed.
			int Result = ThisLocalVar.AddXRef(ObjNumber, GenNumber, 0L, RaiseExceptionIfExists, OverwriteIfExists);
			if  (Result >= 0)
			{
				(ThisLocalVar.FEntries[Result] as TElPDFXrefEntry).FEntryType = TPDFXrefEntryType.etObjStream;
				(ThisLocalVar.FEntries[Result] as TElPDFXrefEntry).FStreamObj = StreamObjNumber;
				(ThisLocalVar.FEntries[Result] as TElPDFXrefEntry).FStreamIndex = StreamObjIndex;
			}
			return Result;
		}

		public void RemoveXRef(int Index)
		{
			// Only removes the entry from this list; the entry is not destroyed and stays in the
			// owner's FOwnedObjects.
			FEntries.RemoveAt(Index);
		}

		public void Clear()
		{
			FEntries.Clear();
		}

		/// <summary>
		/// Uses the same binary search as AddXRef and returns the matching index. It returns -1
		/// when the table is empty or when the midpoint repeats without a match.
		/// </summary>
		public int Find(int ObjNumber, int GenNumber)
		{
			TElPDFXRefs ThisLocalVar = this;
			int L, M, R, P;
			int r;
			int Result = -1;
			L = 0;
			R = ThisLocalVar.Count - 1;
			P = -1;
			if  (L <= R)
			{
				while (true)
				{
					M = L + ((R - L + 1) >> 1);
					if  (P == M)
					{
						{
							Result = -1;
							break;
						}
					}
					r = ThisLocalVar.Compare(ThisLocalVar[M], ObjNumber, GenNumber);
					if  (r == 0)
					{
						Result = M;
						break;
					}
					if  (r > 0)
					{
						L = (int)SBUtils.__Global.Min(M + 1, R);
					}
					else
					{
						R = (int)SBUtils.__Global.Max(M - 1, L);
					}
					P = M;
				}
			}
			return Result;
		}

		// index
		[System.Runtime.CompilerServices.IndexerName("XRefs")]
		public TElPDFXrefEntry this[int Index] => GetXRef(Index);

		public int Count
		{
			get
			{
				TElPDFXRefs ThisLocalVar = this;
				return ThisLocalVar.GetCount();
			}
		}

		/// <summary>
		/// Inserts at the given index without checking order. Callers other than AddXRef must pick
		/// the sorted position themselves, or Find and AddXRef may miss entries.
		/// </summary>
		public int InsertXRef(int EntryObjN, int EntryGenN, long EntryOffset, int Index)
		{
			TElPDFXrefEntry xr = new TElPDFXrefEntry(FOwner);
			xr.ObjN = EntryObjN;
			xr.GenN = EntryGenN;
			xr.Ofs = EntryOffset;
			FEntries.Insert(Index, xr);
			int Result = Index;
			return Result;
		}
	} // class TElPDFXRefs

	/*--------------------------- EElPDFParseError -------------------------*/
	public class EElPDFParseError : EElPDFError
	{
		public EElPDFParseError(string AMessage) 
			: base(AMessage)
		{
		}
		public EElPDFParseError(int AErrorCode, string AMessage) 
			: base(AErrorCode, AMessage)
		{
		}
		public EElPDFParseError(int AErrorCode, int ASupplErrorCode, string AMessage) 
			: base(AErrorCode, ASupplErrorCode, AMessage)
		{
		}
		public EElPDFParseError(int AErrorCode, string AMessage, Exception InnerException) 
			: base(AErrorCode, AMessage, InnerException)
		{
		}
		public EElPDFParseError(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage) 
			: base(AErrorCode, AMessage, AInsertErrorCodeToMessage)
		{
		}
		public EElPDFParseError(int AErrorCode, string AMessageFormat, string Param1) 
			: base(AErrorCode, AMessageFormat, Param1)
		{
		}
		public EElPDFParseError(int AErrorCode, string AMessageFormat, int Param1) 
			: base(AErrorCode, AMessageFormat, Param1)
		{
		}
		public EElPDFParseError(int AErrorCode, string AMessageFormat, string Param1, int Param2) 
			: base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}
		public EElPDFParseError(int AErrorCode, string AMessageFormat, int Param1, string Param2) 
			: base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}
		public EElPDFParseError(int AErrorCode, string AMessageFormat, int Param1, int Param2) 
			: base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}
		public EElPDFParseError(int AErrorCode, string AMessageFormat, string Param1, string Param2) 
			: base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}
		public EElPDFParseError(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3) 
			: base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
		{
		}
		public EElPDFParseError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3) 
			: base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
		{
		}
		public EElPDFParseError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4) 
			: base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4)
		{
		}
		public EElPDFParseError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1) 
			: base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
		{
		}
		public EElPDFParseError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1) 
			: base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
		{
		}
		public EElPDFParseError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2) 
			: base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}
		public EElPDFParseError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2) 
			: base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}
		public EElPDFParseError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2) 
			: base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}
	} // class EElPDFParseError

	/*---------------------------- TPDFEndA ------------------------------*/
	internal class TPDFEndA : TElPDFObject
	{
		/// <summary>
		/// TPDFEndA and the two types below add nothing to TElPDFObject; only their type tells them
		/// apart.
		/// </summary>
		public TPDFEndA(TElPDFFile Owner) : base(Owner)
		{
		}
	} // class TPDFEndA

	/*---------------------------- TPDFEndD -------------------------------*/
	internal class TPDFEndD : TElPDFObject
	{
		public TPDFEndD(TElPDFFile Owner) : base(Owner)
		{
		}
	} // class TPDFEndD

	/*---------------------------- TPDFEndObj -----------------------------*/
	internal class TPDFEndObj : TElPDFObject
	{
		public TPDFEndObj(TElPDFFile Owner) : base(Owner)
		{
		}
	} // class TPDFEndObj

	/*---------------------------- TElPDFXRef -----------------------------*/
	public class TElPDFXRef : TElPDFCpxObj
	{
		protected internal TElPDFDictionary fTrailer;

		protected internal bool FStreamUsed;

		protected internal TElPDFStream FStream;

		protected internal void SetTrailer(TElPDFDictionary Value)
		{
			// Setting the trailer makes this object its parent; null clears the trailer and leaves
			// no parent link to update.
			fTrailer = Value;
			if (Value != null)
				Value.FParent = this;
		}


		public TElPDFXRef(TElPDFFile Owner) : base(Owner)
		{
			fTrailer = null;
			FStream = null;
			FStreamUsed = false;
		}

		public override void Destroy()
		{
			// Only the references are dropped; the trailer dictionary and the stream are not
			// destroyed here.
			fTrailer = null;
			FStream = null;
			base.Destroy();
		}

		public TElPDFDictionary Trailer
		{
			get
			{
				return fTrailer;
			}
			set
			{
				TElPDFXRef ThisLocalVar = this;
				ThisLocalVar.SetTrailer(value);
			}
		}
	} // class TElPDFXRef
} // namespace SBPDFCore
