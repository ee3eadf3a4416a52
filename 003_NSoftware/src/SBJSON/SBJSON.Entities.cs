using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using SBBaseClasses;

namespace SBJSON
{
	public class EElJsonError : ESecureBlackboxError
	{
		public EElJsonError(string AMessage) : base(AMessage)
		{
		}
	}

	/// <summary>Text helpers of the JSON unit (RFC 8259).</summary>
	public static class __Global
	{
		public static void SkipWhitespaces(string Text, ref int Index, int LastIndex)
		{
			while (Index <= LastIndex && (Text[Index] == ' ' || Text[Index] == '\t' || Text[Index] == '\r' || Text[Index] == '\n'))
				Index++;
		}

		internal static void Expect(string Text, ref int Index, int LastIndex, char C)
		{
			SkipWhitespaces(Text, ref Index, LastIndex);
			if (Index > LastIndex || Text[Index] != C)
				throw new EElJsonError(Index > LastIndex ? "Unexpected end of JSON text" : string.Format("Invalid character \"{0}\" at position {1}", Text[Index], Index));
			Index++;
		}

		/// <summary>A JSON value starting at Index: string, number, true, false, null, object or array.</summary>
		internal static TElJsonEntity ReadValue(string Text, ref int Index, int LastIndex)
		{
			SkipWhitespaces(Text, ref Index, LastIndex);
			if (Index > LastIndex)
				throw new EElJsonError("Unexpected end of JSON text");
			TElJsonEntity e;
			char c = Text[Index];
			if (c == '{') e = new TElJsonObject();
			else if (c == '[') e = new TElJsonArray();
			else e = new TElJsonValue();
			e.Read(Text, ref Index, LastIndex);
			return e;
		}

		internal static string ReadString(string Text, ref int Index, int LastIndex)
		{
			Expect(Text, ref Index, LastIndex, '"');
			StringBuilder sb = new StringBuilder();
			while (true)
			{
				if (Index > LastIndex)
					throw new EElJsonError("Unterminated JSON string");
				char c = Text[Index++];
				if (c == '"') break;
				if (c != '\\')
				{
					if (c < ' ')
						throw new EElJsonError(string.Format("Invalid character in JSON string at position {0}", Index - 1));
					sb.Append(c);
					continue;
				}
				if (Index > LastIndex)
					throw new EElJsonError("Unterminated JSON string");
				char e = Text[Index++];
				switch (e)
				{
					case '"': sb.Append('"'); break;
					case '\\': sb.Append('\\'); break;
					case '/': sb.Append('/'); break;
					case 'b': sb.Append('\b'); break;
					case 'f': sb.Append('\f'); break;
					case 'n': sb.Append('\n'); break;
					case 'r': sb.Append('\r'); break;
					case 't': sb.Append('\t'); break;
					case 'u':
						int code;
						if (Index + 3 > LastIndex || !int.TryParse(Text.Substring(Index, 4), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out code))
							throw new EElJsonError(string.Format("Invalid escape sequence at position {0}", Index - 2));
						sb.Append((char)code);
						Index += 4;
						break;
					default:
						throw new EElJsonError(string.Format("Invalid escape sequence at position {0}", Index - 2));
				}
			}
			return sb.ToString();
		}

		internal static string WriteString(string S)
		{
			StringBuilder sb = new StringBuilder("\"");
			foreach (char c in S ?? "")
			{
				switch (c)
				{
					case '"': sb.Append("\\\""); break;
					case '\\': sb.Append("\\\\"); break;
					case '\b': sb.Append("\\b"); break;
					case '\f': sb.Append("\\f"); break;
					case '\n': sb.Append("\\n"); break;
					case '\r': sb.Append("\\r"); break;
					case '\t': sb.Append("\\t"); break;
					default:
						if (c < ' ') sb.Append("\\u").Append(((int)c).ToString("x4"));
						else sb.Append(c);
						break;
				}
			}
			return sb.Append('"').ToString();
		}

		internal static string Indent(bool WrapLines, char IndentChar, byte CharsPerIndentLevel, int Level)
		{
			if (!WrapLines) return "";
			return "\r\n" + new string(IndentChar == (char)0 ? ' ' : IndentChar, CharsPerIndentLevel * Math.Max(0, Level));
		}
	}

	/// <summary>A scalar JSON value: null, boolean, string or number (kept as its text).</summary>
	public class TElJsonValue : TElJsonEntity
	{
		TSBJsonType FType = TSBJsonType.jsonNull;
		string FText = "";
		bool FBool;

		public TElJsonValue()
		{
		}

		public TElJsonValue(string Value)
		{
			AsString = Value;
		}

		public TElJsonValue(bool Value)
		{
			AsBoolean = Value;
		}

		public TElJsonValue(long Value)
		{
			AsInteger = Value;
		}

		public TElJsonValue(int Value)
		{
			AsInteger = Value;
		}

		public TElJsonValue(double Value)
		{
			AsNumber = Value;
		}

		public TSBJsonType ValueType
		{
			get { return FType; }
		}

		public bool IsNull { get { return FType == TSBJsonType.jsonNull; } set { if (value) FType = TSBJsonType.jsonNull; } }
		public bool IsString { get { return FType == TSBJsonType.jsonString; } }
		public bool IsBoolean { get { return FType == TSBJsonType.jsonBoolean; } }
		public bool IsNumber { get { return FType == TSBJsonType.jsonNumber; } }

		public string AsString
		{
			get
			{
				switch (FType)
				{
					case TSBJsonType.jsonString: case TSBJsonType.jsonNumber: return FText;
					case TSBJsonType.jsonBoolean: return FBool ? "true" : "false";
					default: return "";
				}
			}
			set
			{
				FType = TSBJsonType.jsonString;
				FText = value ?? "";
			}
		}

		public bool AsBoolean
		{
			get
			{
				if (FType == TSBJsonType.jsonBoolean) return FBool;
				throw new EElJsonError("JSON value is not a boolean");
			}
			set
			{
				FType = TSBJsonType.jsonBoolean;
				FBool = value;
			}
		}

		public double AsNumber
		{
			get
			{
				double d;
				if ((FType == TSBJsonType.jsonNumber || FType == TSBJsonType.jsonString) && double.TryParse(FText, NumberStyles.Float, CultureInfo.InvariantCulture, out d))
					return d;
				throw new EElJsonError("JSON value is not a number");
			}
			set
			{
				FType = TSBJsonType.jsonNumber;
				FText = value.ToString("R", CultureInfo.InvariantCulture);
			}
		}

		public long AsInteger
		{
			get
			{
				long l;
				if ((FType == TSBJsonType.jsonNumber || FType == TSBJsonType.jsonString) && long.TryParse(FText, NumberStyles.Integer, CultureInfo.InvariantCulture, out l))
					return l;
				return (long)AsNumber;
			}
			set
			{
				FType = TSBJsonType.jsonNumber;
				FText = value.ToString(CultureInfo.InvariantCulture);
			}
		}

		/// <summary>The value as an object: null, bool, string or double.</summary>
		public object Value
		{
			get
			{
				switch (FType)
				{
					case TSBJsonType.jsonBoolean: return FBool;
					case TSBJsonType.jsonString: return FText;
					case TSBJsonType.jsonNumber: return AsNumber;
					default: return null;
				}
			}
		}

		protected internal override void Read(string Text, ref int Index, int LastIndex)
		{
			__Global.SkipWhitespaces(Text, ref Index, LastIndex);
			if (Index > LastIndex) throw new EElJsonError("Unexpected end of JSON text");
			char c = Text[Index];
			if (c == '"')
			{
				AsString = __Global.ReadString(Text, ref Index, LastIndex);
				return;
			}
			foreach (string lit in new string[] { "true", "false", "null" })
				if (string.CompareOrdinal(Text, Index, lit, 0, lit.Length) == 0 && Index + lit.Length - 1 <= LastIndex)
				{
					Index += lit.Length;
					if (lit == "null") FType = TSBJsonType.jsonNull;
					else AsBoolean = lit == "true";
					return;
				}
			int start = Index;
			while (Index <= LastIndex && "+-0123456789.eE".IndexOf(Text[Index]) >= 0) Index++;
			string num = Text.Substring(start, Index - start);
			double d;
			if (num.Length == 0 || !double.TryParse(num, NumberStyles.Float, CultureInfo.InvariantCulture, out d))
				throw new EElJsonError(string.Format("Invalid character \"{0}\" at position {1}", c, start));
			FType = TSBJsonType.jsonNumber;
			FText = num;
		}

		protected internal override string Write(bool WrapLines, char IndentChar, byte CharsPerIndentLevel, ushort IndentLevel)
		{
			switch (FType)
			{
				case TSBJsonType.jsonBoolean: return FBool ? "true" : "false";
				case TSBJsonType.jsonString: return __Global.WriteString(FText);
				case TSBJsonType.jsonNumber: return FText;
				default: return "null";
			}
		}

		public override void Assign(TElJsonEntity Source)
		{
			TElJsonValue v = Source as TElJsonValue;
			if (v == null) throw new EElJsonError("Cannot assign a JSON value from " + (Source == null ? "null" : Source.GetType().Name));
			FType = v.FType;
			FText = v.FText;
			FBool = v.FBool;
		}

		public override TElJsonEntity Clone()
		{
			TElJsonValue r = new TElJsonValue();
			r.Assign(this);
			return r;
		}
	}

	/// <summary>A JSON object: named values in the order they were added.</summary>
	public class TElJsonObject : TElJsonEntity
	{
		readonly List<string> FNames = new List<string>();
		readonly List<TElJsonEntity> FValues = new List<TElJsonEntity>();

		public int Count
		{
			get { return FNames.Count; }
		}

		public string NameAtIndex(int Index)
		{
			return FNames[Index];
		}

		public TElJsonEntity ValueAtIndex(int Index)
		{
			return FValues[Index];
		}

		public int IndexOf(string Name)
		{
			return FNames.IndexOf(Name);
		}

		public bool ValueExists(string Name)
		{
			return IndexOf(Name) >= 0;
		}

		public TElJsonEntity this[string Name]
		{
			get { return GetValueIfExists(Name); }
			set { SetValue(Name, value); }
		}

		public TElJsonEntity GetValueIfExists(string Name)
		{
			int i = IndexOf(Name);
			return i >= 0 ? FValues[i] : null;
		}

		/// <summary>Sets (replaces or adds) the named value; the object takes ownership of Value.</summary>
		public void SetValue(string Name, TElJsonEntity Value)
		{
			if (Value == null) Value = new TElJsonValue();
			int i = IndexOf(Name);
			if (i >= 0) FValues[i] = Value;
			else
			{
				FNames.Add(Name);
				FValues.Add(Value);
			}
		}

		public bool DeleteValue(string Name)
		{
			int i = IndexOf(Name);
			if (i < 0) return false;
			FNames.RemoveAt(i);
			FValues.RemoveAt(i);
			return true;
		}

		public void Remove(string Name)
		{
			DeleteValue(Name);
		}

		public void Clear()
		{
			FNames.Clear();
			FValues.Clear();
		}

		/// <summary>Orders the values by name (ordinal).</summary>
		public void SortValues()
		{
			int[] order = new int[FNames.Count];
			for (int i = 0; i < order.Length; i++) order[i] = i;
			Array.Sort(order, (a, b) => string.CompareOrdinal(FNames[a], FNames[b]));
			List<string> n = new List<string>();
			List<TElJsonEntity> v = new List<TElJsonEntity>();
			foreach (int i in order) { n.Add(FNames[i]); v.Add(FValues[i]); }
			FNames.Clear(); FNames.AddRange(n);
			FValues.Clear(); FValues.AddRange(v);
		}

		public bool IsNullValue(string Name)
		{
			TElJsonValue v = GetValueIfExists(Name) as TElJsonValue;
			return v != null && v.IsNull;
		}

		public string GetStringValue(string Name)
		{
			return GetStringValue(Name, "");
		}

		/// <summary>The named string (or number text); Default when it is missing or of another kind.</summary>
		public string GetStringValue(string Name, string Default)
		{
			TElJsonValue v = GetValueIfExists(Name) as TElJsonValue;
			if (v == null || !(v.IsString || v.IsNumber)) return Default;
			return v.AsString;
		}

		public void SetStringValue(string Name, string Value)
		{
			SetValue(Name, new TElJsonValue(Value));
		}

		public bool GetBooleanValue(string Name)
		{
			return GetBooleanValue(Name, false);
		}

		public bool GetBooleanValue(string Name, bool Default)
		{
			TElJsonValue v = GetValueIfExists(Name) as TElJsonValue;
			return v != null && v.IsBoolean ? v.AsBoolean : Default;
		}

		public void SetBooleanValue(string Name, bool Value)
		{
			SetValue(Name, new TElJsonValue(Value));
		}

		public long GetIntegerValue(string Name)
		{
			return GetIntegerValue(Name, 0);
		}

		public long GetIntegerValue(string Name, long Default)
		{
			TElJsonValue v = GetValueIfExists(Name) as TElJsonValue;
			if (v == null || !v.IsNumber) return Default;
			try { return v.AsInteger; } catch (EElJsonError) { return Default; }
		}

		public void SetIntegerValue(string Name, long Value)
		{
			SetValue(Name, new TElJsonValue(Value));
		}

		public double GetDoubleValue(string Name, double Default)
		{
			TElJsonValue v = GetValueIfExists(Name) as TElJsonValue;
			if (v == null || !v.IsNumber) return Default;
			return v.AsNumber;
		}

		/// <summary>A NumericDate (RFC 7519: seconds since 1970-01-01 UTC) as a UTC time; Default when missing.</summary>
		public DateTime GetNumericDateValue(string Name, DateTime Default)
		{
			TElJsonValue v = GetValueIfExists(Name) as TElJsonValue;
			if (v == null || !v.IsNumber) return Default;
			return SBUtils.__Global.UnixTimeToDateTime((long)v.AsNumber);
		}

		public DateTime GetNumericDateValue(string Name)
		{
			return GetNumericDateValue(Name, SBUtils.__Global.EmptyDateTime());
		}

		public void SetNumericDateValue(string Name, DateTime Value)
		{
			SetIntegerValue(Name, SBUtils.__Global.DateTimeToUnixTime(Value));
		}

		public TElJsonObject GetObjectIfExists(string Name)
		{
			return GetValueIfExists(Name) as TElJsonObject;
		}

		public TElJsonObject GetObject(string Name)
		{
			TElJsonObject o = GetObjectIfExists(Name);
			if (o == null) throw new EElJsonError(string.Format("JSON object \"{0}\" not found", Name));
			return o;
		}

		public TElJsonArray GetArrayIfExists(string Name)
		{
			return GetValueIfExists(Name) as TElJsonArray;
		}

		public TElJsonArray GetArray(string Name)
		{
			TElJsonArray a = GetArrayIfExists(Name);
			if (a == null) throw new EElJsonError(string.Format("JSON array \"{0}\" not found", Name));
			return a;
		}

		public void SetObject(string Name, TElJsonObject Value)
		{
			SetValue(Name, Value);
		}

		public void SetArray(string Name, TElJsonArray Value)
		{
			SetValue(Name, Value);
		}

		/// <summary>The object as compact JSON text; setting it parses the text into this object.</summary>
		public string Text
		{
			get { return Write(); }
			set
			{
				Clear();
				string t = value ?? "";
				int index = 0;
				__Global.SkipWhitespaces(t, ref index, t.Length - 1);
				Read(t, ref index, t.Length - 1);
			}
		}

		public string GetText()
		{
			return Text;
		}

		protected internal override void Read(string Text, ref int Index, int LastIndex)
		{
			__Global.Expect(Text, ref Index, LastIndex, '{');
			__Global.SkipWhitespaces(Text, ref Index, LastIndex);
			if (Index <= LastIndex && Text[Index] == '}')
			{
				Index++;
				return;
			}
			while (true)
			{
				string name = __Global.ReadString(Text, ref Index, LastIndex);
				__Global.Expect(Text, ref Index, LastIndex, ':');
				SetValue(name, __Global.ReadValue(Text, ref Index, LastIndex));
				__Global.SkipWhitespaces(Text, ref Index, LastIndex);
				if (Index > LastIndex) throw new EElJsonError("Unexpected end of JSON text");
				if (Text[Index] == ',') { Index++; continue; }
				if (Text[Index] == '}') { Index++; return; }
				throw new EElJsonError(string.Format("Invalid character \"{0}\" at position {1}", Text[Index], Index));
			}
		}

		protected internal override string Write(bool WrapLines, char IndentChar, byte CharsPerIndentLevel, ushort IndentLevel)
		{
			if (FNames.Count == 0) return "{}";
			StringBuilder sb = new StringBuilder("{");
			for (int i = 0; i < FNames.Count; i++)
			{
				if (i > 0) sb.Append(',');
				sb.Append(__Global.Indent(WrapLines, IndentChar, CharsPerIndentLevel, IndentLevel + 1));
				sb.Append(__Global.WriteString(FNames[i])).Append(WrapLines ? ": " : ":");
				sb.Append(FValues[i].Write(WrapLines, IndentChar, CharsPerIndentLevel, (ushort)(IndentLevel + 1)));
			}
			sb.Append(__Global.Indent(WrapLines, IndentChar, CharsPerIndentLevel, IndentLevel)).Append('}');
			return sb.ToString();
		}

		public override void Assign(TElJsonEntity Source)
		{
			TElJsonObject o = Source as TElJsonObject;
			if (o == null) throw new EElJsonError("Cannot assign a JSON object from " + (Source == null ? "null" : Source.GetType().Name));
			if (ReferenceEquals(o, this)) return;
			Clear();
			for (int i = 0; i < o.Count; i++) SetValue(o.FNames[i], o.FValues[i].Clone());
		}

		public override TElJsonEntity Clone()
		{
			TElJsonObject r = new TElJsonObject();
			r.Assign(this);
			return r;
		}
	}

	/// <summary>A JSON array.</summary>
	public partial class TElJsonArray : TElJsonEntity
	{
		readonly List<TElJsonEntity> FItems = new List<TElJsonEntity>();

		public int Length
		{
			get { return FItems.Count; }
		}

		public TElJsonEntity this[int Index]
		{
			get { return FItems[Index]; }
			set { FItems[Index] = value ?? new TElJsonValue(); }
		}

		/// <summary>Adds Value at the end (the array takes ownership) and gives its index.</summary>
		public int Append(TElJsonEntity Value)
		{
			FItems.Add(Value ?? new TElJsonValue());
			return FItems.Count - 1;
		}

		public void Clear()
		{
			FItems.Clear();
		}

		public TElJsonObject GetObjectIfExists(int Index)
		{
			return Index >= 0 && Index < FItems.Count ? FItems[Index] as TElJsonObject : null;
		}

		public TElJsonObject GetObject(int Index)
		{
			TElJsonObject o = GetObjectIfExists(Index);
			if (o == null) throw new EElJsonError(string.Format("JSON object at index {0} not found", Index));
			return o;
		}

		public string GetStringValue(int Index, string Default)
		{
			TElJsonValue v = Index >= 0 && Index < FItems.Count ? FItems[Index] as TElJsonValue : null;
			return v != null && (v.IsString || v.IsNumber) ? v.AsString : Default;
		}

		protected internal override void Read(string Text, ref int Index, int LastIndex)
		{
			__Global.Expect(Text, ref Index, LastIndex, '[');
			__Global.SkipWhitespaces(Text, ref Index, LastIndex);
			if (Index <= LastIndex && Text[Index] == ']')
			{
				Index++;
				return;
			}
			while (true)
			{
				FItems.Add(__Global.ReadValue(Text, ref Index, LastIndex));
				__Global.SkipWhitespaces(Text, ref Index, LastIndex);
				if (Index > LastIndex) throw new EElJsonError("Unexpected end of JSON text");
				if (Text[Index] == ',') { Index++; continue; }
				if (Text[Index] == ']') { Index++; return; }
				throw new EElJsonError(string.Format("Invalid character \"{0}\" at position {1}", Text[Index], Index));
			}
		}

		protected internal override string Write(bool WrapLines, char IndentChar, byte CharsPerIndentLevel, ushort IndentLevel)
		{
			if (FItems.Count == 0) return "[]";
			StringBuilder sb = new StringBuilder("[");
			for (int i = 0; i < FItems.Count; i++)
			{
				if (i > 0) sb.Append(',');
				sb.Append(__Global.Indent(WrapLines, IndentChar, CharsPerIndentLevel, IndentLevel + 1));
				sb.Append(FItems[i].Write(WrapLines, IndentChar, CharsPerIndentLevel, (ushort)(IndentLevel + 1)));
			}
			sb.Append(__Global.Indent(WrapLines, IndentChar, CharsPerIndentLevel, IndentLevel)).Append(']');
			return sb.ToString();
		}

		public override void Assign(TElJsonEntity Source)
		{
			TElJsonArray a = Source as TElJsonArray;
			if (a == null) throw new EElJsonError("Cannot assign a JSON array from " + (Source == null ? "null" : Source.GetType().Name));
			if (ReferenceEquals(a, this)) return;
			FItems.Clear();
			foreach (TElJsonEntity e in a.FItems) FItems.Add(e.Clone());
		}

		public override TElJsonEntity Clone()
		{
			TElJsonArray r = new TElJsonArray();
			r.Assign(this);
			return r;
		}
	}
}
