using System;

namespace SBPDFCore
{
	/// <summary>
	/// Reads PDF objects from bytes (ISO 32000-1, 7.2 and 7.3): white space and comments, names,
	/// numbers, literal and hexadecimal strings, arrays, dictionaries, booleans, null, indirect
	/// references "N G R", indirect objects "N G obj ... endobj" with their streams.
	/// </summary>
	internal class TElPDFLexer
	{
		internal readonly TElPDFFile FFile;
		internal readonly byte[] FBuf;
		internal int Pos;

		internal TElPDFLexer(TElPDFFile Owner, byte[] Buf, int Start)
		{
			FFile = Owner;
			FBuf = Buf;
			Pos = Start;
		}

		EElPDFParseError Error(string What)
		{
			return new EElPDFParseError(720898, "Invalid document structure: {0}", What + " at offset " + Pos.ToString());
		}

		internal void SkipSpaces()
		{
			while (Pos < FBuf.Length)
			{
				byte c = FBuf[Pos];
				if (__Global.cndSps(c))
					Pos++;
				else if (c == 37)
				{
					while (Pos < FBuf.Length && FBuf[Pos] != 10 && FBuf[Pos] != 13)
						Pos++;
				}
				else
					break;
			}
		}

		internal bool IsKeyword(string K)
		{
			if (!TElPDFFile.MatchAt(FBuf, Pos, K))
				return false;
			int e = Pos + K.Length;
			return e >= FBuf.Length || __Global.cndSps(FBuf[e]) || __Global.IsDelimiter(FBuf[e]);
		}

		internal bool ReadInteger(out long Value)
		{
			Value = 0;
			SkipSpaces();
			int p = Pos;
			bool neg = false;
			if (p < FBuf.Length && (FBuf[p] == 43 || FBuf[p] == 45))
			{
				neg = FBuf[p] == 45;
				p++;
			}
			int s = p;
			while (p < FBuf.Length && __Global.isdigit(FBuf[p]))
			{
				Value = Value * 10 + (FBuf[p] - 48);
				p++;
			}
			if (p == s || (p < FBuf.Length && !__Global.cndSps(FBuf[p]) && !__Global.IsDelimiter(FBuf[p])))
				return false;
			if (neg)
				Value = -Value;
			Pos = p;
			return true;
		}

		int TokenEnd(int p)
		{
			while (p < FBuf.Length && !__Global.cndSps(FBuf[p]) && !__Global.IsDelimiter(FBuf[p]))
				p++;
			return p;
		}

		byte[] Slice(int From, int To)
		{
			return SBStrUtils.__Global.Copy(FBuf, From, To - From);
		}

		static bool AllDigits(byte[] b, int From, int To)
		{
			if (To <= From)
				return false;
			for (int i = From; i < To; i++)
				if (!__Global.isdigit(b[i]))
					return false;
			return true;
		}

		/// <summary>
		/// Reads the next object; an array or dictionary brings its elements with it.
		/// </summary>
		internal TElPDFObject ParseObject()
		{
			SkipSpaces();
			if (Pos >= FBuf.Length)
				throw Error("unexpected end of data");
			int start = Pos;
			byte c = FBuf[Pos];
			TElPDFObject res;
			if (c == 47)
			{
				int e = TokenEnd(Pos + 1);
				TElPDFName n = new TElPDFName(FFile);
				n.SetData(Slice(Pos, e));
				Pos = e;
				res = n;
			}
			else if (c == 40)
			{
				int depth = 0;
				int p = Pos;
				while (true)
				{
					if (p >= FBuf.Length)
						throw Error("unterminated string");
					byte b = FBuf[p];
					if (b == 92)
						p++;
					else if (b == 40)
						depth++;
					else if (b == 41)
					{
						depth--;
						if (depth == 0)
							break;
					}
					p++;
				}
				TElPDFString s = new TElPDFString(FFile);
				s.SetData(Slice(Pos, p + 1));
				Pos = p + 1;
				res = s;
			}
			else if (c == 60 && Pos + 1 < FBuf.Length && FBuf[Pos + 1] == 60)
			{
				Pos += 2;
				TElPDFDictionary d = new TElPDFDictionary(FFile);
				while (true)
				{
					SkipSpaces();
					if (Pos + 1 < FBuf.Length && FBuf[Pos] == 62 && FBuf[Pos + 1] == 62)
					{
						Pos += 2;
						break;
					}
					if (Pos >= FBuf.Length || FBuf[Pos] != 47)
						throw Error("dictionary key expected");
					TElPDFName key = ParseObject() as TElPDFName;
					TElPDFObject value = ParseObject();
					if (value is TPDFEndD)
						throw Error("dictionary value expected");
					// a null value is the same as a missing entry (7.3.7)
					if (!(value is TElPDFNull))
						d.SetItemByName(key.Name, value);
				}
				d.fRender = false;
				res = d;
			}
			else if (c == 60)
			{
				int p = Pos + 1;
				while (p < FBuf.Length && FBuf[p] != 62)
				{
					if (__Global.HexValue(FBuf[p]) < 0 && !__Global.cndSps(FBuf[p]))
						throw Error("invalid hexadecimal string");
					p++;
				}
				if (p >= FBuf.Length)
					throw Error("unterminated string");
				TElPDFString s = new TElPDFString(FFile);
				s.SetData(Slice(Pos, p + 1));
				s.Encoding = TPDFStringEncoding.seHexadecimal;
				Pos = p + 1;
				res = s;
			}
			else if (c == 91)
			{
				Pos++;
				TElPDFArray a = new TElPDFArray(FFile);
				while (true)
				{
					SkipSpaces();
					if (Pos < FBuf.Length && FBuf[Pos] == 93)
					{
						Pos++;
						break;
					}
					a.Add(ParseObject());
				}
				a.fRender = false;
				res = a;
			}
			else if (c == 62 && Pos + 1 < FBuf.Length && FBuf[Pos + 1] == 62)
			{
				Pos += 2;
				res = new TPDFEndD(FFile);
			}
			else if (c == 93)
			{
				Pos++;
				res = new TPDFEndA(FFile);
			}
			else if (__Global.isdigit(c) || c == 43 || c == 45 || c == 46)
			{
				int e = TokenEnd(Pos);
				if (AllDigits(FBuf, Pos, e))
				{
					// "N G R" is a reference
					TElPDFLexer la = new TElPDFLexer(FFile, FBuf, e);
					long g;
					long n;
					la.SkipSpaces();
					int gs = la.Pos;
					if (gs > e && la.ReadInteger(out g) && FBuf[gs] != 43 && FBuf[gs] != 45)
					{
						la.SkipSpaces();
						if (la.IsKeyword("R") && long.TryParse(SBUtils.__Global.StringOfBytes(Slice(Pos, e)), out n))
						{
							TElPDFRef r = new TElPDFRef(FFile);
							r.SetNumbers((int)n, (int)g);
							Pos = la.Pos + 1;
							return Finish(r, start);
						}
					}
				}
				TElPDFReal num = new TElPDFReal(FFile);
				num.SetData(Slice(Pos, e));
				if (num.ftypeerr)
					throw Error("invalid number");
				Pos = e;
				res = num;
			}
			else
			{
				int e = TokenEnd(Pos);
				if (e == Pos)
					throw Error("unexpected delimiter");
				string kw = SBUtils.__Global.StringOfBytes(Slice(Pos, e));
				if (kw == "true" || kw == "false")
				{
					TElPDFBoolean b = new TElPDFBoolean(FFile);
					b.Bool = kw == "true";
					res = b;
				}
				else if (kw == "null")
					res = new TElPDFNull(FFile);
				else if (kw == "endobj")
					res = new TPDFEndObj(FFile);
				else
					throw Error("unknown keyword " + kw);
				Pos = e;
			}
			return Finish(res, start);
		}

		TElPDFObject Finish(TElPDFObject o, int Start)
		{
			if (!(o is TElPDFArray) && !(o is TElPDFDictionary))
				o.fRender = false;
			o.FOffset = Start;
			o.FSize = Pos - Start;
			return o;
		}

		/// <summary>
		/// Reads "N G obj", the object (a dictionary followed by "stream" becomes a stream whose
		/// data is read from the file when asked for) and "endobj".
		/// </summary>
		internal TElPDFObject ParseIndirectHeaderAndObject(out int ObjNumber, out int GenNumber)
		{
			long n, g;
			if (!ReadInteger(out n) || !ReadInteger(out g))
				throw Error("object header expected");
			SkipSpaces();
			if (!IsKeyword("obj"))
				throw Error("\"obj\" expected");
			Pos += 3;
			ObjNumber = (int)n;
			GenNumber = (int)g;
			TElPDFObject o = ParseObject();
			if (o is TPDFEndObj)
				return new TElPDFNull(FFile);
			int afterObj = Pos;
			SkipSpaces();
			if ((o is TElPDFDictionary) && IsKeyword("stream"))
				o = ParseStreamData(o as TElPDFDictionary, afterObj);
			SkipSpaces();
			if (IsKeyword("endobj"))
				Pos += 6;
			return o;
		}

		TElPDFStream ParseStreamData(TElPDFDictionary Dict, int AfterDict)
		{
			int kw = Pos;
			Pos += 6;
			int dataStart = Pos;
			// "stream" ends with CRLF or LF (7.3.8.1); a lone CR is taken too
			if (dataStart < FBuf.Length && FBuf[dataStart] == 13) dataStart++;
			if (dataStart < FBuf.Length && FBuf[dataStart] == 10) dataStart++;
			long len = FFile.ResolveLength(Dict.GetItemByName("Length"));
			int dataEnd = -1;
			if (len >= 0 && dataStart + len <= FBuf.Length)
			{
				TElPDFLexer chk = new TElPDFLexer(FFile, FBuf, (int)(dataStart + len));
				chk.SkipSpaces();
				if (chk.IsKeyword("endstream"))
					dataEnd = (int)(dataStart + len);
			}
			int endKw;
			if (dataEnd < 0)
			{
				// a wrong /Length: the data ends before the end of line that precedes "endstream"
				endKw = -1;
				for (int p = dataStart; p + 9 <= FBuf.Length; p++)
					if (FBuf[p] == 101 && TElPDFFile.MatchAt(FBuf, p, "endstream"))
					{
						endKw = p;
						break;
					}
				if (endKw < 0)
					throw Error("\"endstream\" expected");
				dataEnd = endKw;
				if (dataEnd > dataStart && FBuf[dataEnd - 1] == 10) dataEnd--;
				if (dataEnd > dataStart && FBuf[dataEnd - 1] == 13) dataEnd--;
				FFile.FPromptReassemble = true;
			}
			else
			{
				TElPDFLexer chk = new TElPDFLexer(FFile, FBuf, dataEnd);
				chk.SkipSpaces();
				endKw = chk.Pos;
			}
			TElPDFStream st = new TElPDFStream(FFile);
			Dict.After = Slice(AfterDict, kw);
			st.Dict = Dict;
			st.SetBefore(Slice(kw + 6, dataStart));
			st.SetCR2(Slice(dataEnd, endKw));
			st.FData = Slice(kw, dataStart);
			st.FEndData = Slice(dataEnd, endKw + 9);
			st.svf = FFile.fStream;
			st.FStreamOffset = dataStart;
			st.FStreamSize = dataEnd - dataStart;
			st.FStreamLoaded = false;
			st.FOffset = kw;
			st.fRender = false;
			Pos = endKw + 9;
			if (FBuf != FFile.FBuf || st.svf == null)
			{
				// not the file's own bytes: keep the data with the object
				st.SetData(Slice(kw, endKw + 9));
			}
			return st;
		}
	}
}
