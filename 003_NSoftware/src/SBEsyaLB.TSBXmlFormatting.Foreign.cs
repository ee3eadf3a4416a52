using System;

using SBXMLCore;


// === file: TSBXmlFormatting.cs ===
public partial class TSBXmlFormatting 
{
	private SBXMLCore.TElXMLDOMNode FParentNode;
	private SBXMLCore.TElXMLDOMNode FRefNode;
	private string FIndentPadding;
	private int FLevel;
	private int FBase64MaxLength;
	private int FIndent;
	private int FStartingLevel;
	private char FIndentChar;
	private string FIndentBeforeMain;
	private bool FUseFormatting;
	public TSBXmlFormatting()
	{
		FParentNode = null;
		FRefNode = null;
		FIndentPadding = "";
		FLevel = 0;
		FBase64MaxLength = 64;
		FIndent = 1;
		FIndentChar = '\t';
		FStartingLevel = -1;
		FIndentBeforeMain = "auto";
		FUseFormatting = false;
	}
	public void Parse(string AValue)
	{
		try
		{
			string[] Values = default(string[]);
			string Name = "";
			string Value = "";
			// Empty input and "none" both switch formatting off. Any other input first resets
			// every option to its default, so options left out of the string never carry over from
			// an earlier Parse.
			string TempValue = sbx200jo.f(sbx200jo.v(AValue));
			if (sbx200jo.y(TempValue) || SBStrUtils.__Global.StringEquals(TempValue, "none", true))
			{
				FUseFormatting = false;
				return ;
			}
			FUseFormatting = true;
			FBase64MaxLength = 64;
			FIndent = 1;
			FIndentChar = '\t';
			FStartingLevel = -1;
			FIndentBeforeMain = "auto";
			// An exact "auto" keeps the defaults. This check is case-sensitive, unlike the
			// per-entry "auto" below.
			if (TempValue == "auto")
				return ;
			// Commas and semicolons are both accepted as separators between entries.
			TempValue = SBStrUtils.__Global.StringReplace(TempValue, ",", ";");
			Values = SBStrUtils.__Global.StringSplit(TempValue, ';', true);
			if (Values != null)
			{
				int Index = 0;
				while (Index <= Values.Length - 1)
				{
					// An entry without a colon is treated as a bare name with an empty value.
					if (SBStrUtils.__Global.StringSplitPV(Values[Index], out Name, out Value, ':') == false)
					{
						Name = Values[Index];
						Value = "";
					}
					Name = sbx200jo.v(Name);
					Value = sbx200jo.v(Value);
					if (SBStrUtils.__Global.StringEquals(Name, "auto", true))
					{
						FBase64MaxLength = 64;
						FIndent = 1;
						FIndentChar = '\t';
						FStartingLevel = -1;
						FIndentBeforeMain = "auto";
					}
					else
					{
						if (SBStrUtils.__Global.StringEquals(Name, "indent", true))
						{
							// A value that cannot be read falls back to 1, and the result is
							// clamped to 0..1000.
							FIndent = SBStrUtils.__Global.StrToIntDef(Value, 1);
							if (FIndent < 0)
								FIndent = 0;
							if (FIndent > 1000)
								FIndent = 1000;
						}
						else
						{
							if (SBStrUtils.__Global.StringEquals(Name, "indent-char", true))
							{
								if (SBStrUtils.__Global.StringEquals(Value, "space", true))
									FIndentChar = ' ';
								else
									FIndentChar = '\t';
							}
							else
							{
								if (SBStrUtils.__Global.StringEquals(Name, "indent-before-main", true))
								{
									// Any value other than "auto" or "yes" is stored as "no". The
									// accepted value keeps the casing it was given, and
									// UseIndentBeforeMain compares it without regard to case.
									if (SBStrUtils.__Global.StringEquals(Value, "auto", true) || SBStrUtils.__Global.StringEquals(Value, "yes", true))
										FIndentBeforeMain = Value;
									else
										FIndentBeforeMain = "no";
								}
								else
								{
									if (SBStrUtils.__Global.StringEquals(Name, "base64-max-length", true))
									{
										// There is no upper bound. The lower bound of 10 keeps
										// each line of split text at 10 characters or more.
										FBase64MaxLength = SBStrUtils.__Global.StrToIntDef(Value, 64);
										if (FBase64MaxLength < 10)
											FBase64MaxLength = 10;
									}
									else
									{
										if (SBStrUtils.__Global.StringEquals(Name, "starting-level", true))
										{
											if (SBStrUtils.__Global.StringEquals(Value, "root", true))
												FStartingLevel = -2;
											else
											{
												if (SBStrUtils.__Global.StringEquals(Value, "node", true))
													FStartingLevel = -1;
												else
													FStartingLevel = SBStrUtils.__Global.StrToIntDef(Value, -1);
											}
											// Values below -2 fall back to "node" (-1), and values
											// above 1000 are capped at 1000.
											if (FStartingLevel < -2)
												FStartingLevel = -1;
											if (FStartingLevel > 1000)
												FStartingLevel = 1000;
										}
										else
											throw new sbx200n(1048580, "Invalid value");
									}
								}
							}
						}
					}
					Index += 1;
				}
			}
		}
		catch (sbx200n)
		{
			throw;
		}
		catch (Exception E)
		{
			sbx200ki.a(E, 1048580, "Invalid value");
		}
	}
	/// <summary>
	/// Only options that differ from their defaults are written, so the output read back by Parse
	/// gives the same settings. When every option is at its default, the result is "auto".
	/// </summary>
	public string ToString()
	{
		string Result = default(string);
		try
		{
			if (FUseFormatting == false)
				return "none";
			Result = "" ;
			if (FIndent != 1)
				Result = "indent:" + sbx200jo.a(FIndent);
			if (FIndentChar != '\t')
			{
				if (sbx200jo.y(Result) == false)
					Result += ";";
				Result += "indent-char:space";
			}
			if (FIndentBeforeMain != "auto")
			{
				if (sbx200jo.y(Result) == false)
					Result += ";";
				Result = Result + "indent-before-main:" + FIndentBeforeMain;
			}
			if (FBase64MaxLength != 64)
			{
				if (sbx200jo.y(Result) == false)
					Result += ";";
				Result = Result + "base64-max-length:" + sbx200jo.a(FBase64MaxLength);
			}
			if (FStartingLevel != -1)
			{
				if (sbx200jo.y(Result) == false)
					Result += ";";
				Result += "starting-level:";
				if (FStartingLevel == -2)
					Result += "root";
				else
					Result += sbx200jo.a(FStartingLevel);
			}
			if (sbx200jo.y(Result))
				Result = "auto";
		}
		catch (sbx200n)
		{
			throw;
		}
		catch (Exception E)
		{
			sbx200ki.a(E, 1048580, "Invalid value");
		}
		return Result;
	}
	public string GetIndentPadding(int ALevel)
	{
		int i = 0;
		int NestLevel = 0;
		int Padding = 0;
		string Result = "";
		// A starting level of -1 ("node") reuses the whitespace found before the parent element
		// and adds one level if the parent is an element. -2 ("root") uses the depth counted by
		// SetIndents, and any other value is a fixed depth.
		if (FStartingLevel == -1)
		{
			Result = FIndentPadding;
			if (FParentNode is SBXMLCore.TElXMLDOMElement)
				NestLevel = 1;
			else
				NestLevel = 0;
		}
		else
		{
			if (FStartingLevel == -2)
				NestLevel = FLevel;
			else
				NestLevel = FStartingLevel;
		}
		// Padding counts FIndent characters per nesting step, so with NestLevel 1, ALevel 2 and
		// FIndent 4 it adds 8 characters after any FIndentPadding prefix. A zero or negative
		// result adds nothing.
		Padding = (NestLevel + ALevel - 1) * FIndent;
		int stop1 = Padding - 1;
		i = 0;
		if (i <= stop1)
		{
			stop1 += 1;
			do
			{
				Result += new string(FIndentChar, 1);
				i += 1;
			} while (i != stop1);
		};
		return Result;
	}
	public bool UseIndentBeforeMain(bool AValue)
	{
		bool Result = false;
		// "yes" always indents. "auto" indents only when the caller passes true.
		Result = SBStrUtils.__Global.StringEquals(FIndentBeforeMain, "yes", true) || (AValue && SBStrUtils.__Global.StringEquals(FIndentBeforeMain, "auto", true));
		return Result;
	}
	public void SetIndents(SBXMLCore.TElXMLDOMNode AParentNode, SBXMLCore.TElXMLDOMNode ARefNode)
	{
		string LeftSpace = "";
		int P = 0;
		FParentNode = AParentNode;
		FRefNode = ARefNode;
		FIndentPadding = "";
		FLevel = 0;
		// When the parent is not an element, the level stays 0 and the padding stays empty.
		if ((FParentNode is SBXMLCore.TElXMLDOMElement) == false)
			return ;
		FLevel += 1;
		SBXMLCore.TElXMLDOMNode CurChild = AParentNode.ParentNode;
		// Each enclosing node of type 1 adds a level. The walk stops at the first ancestor that is
		// not type 1, so the parent itself plus its element ancestors give FLevel.
		while (CurChild != null && CurChild.NodeType == 1)
		{
			FLevel += 1;
			CurChild = CurChild.ParentNode;
		}
		if (AParentNode.ParentNode == null)
			return ;
		CurChild = AParentNode.ParentNode.FirstChild;
		LeftSpace = "";
		// Only whitespace text directly before the parent counts. Any non-text sibling clears what
		// has been gathered so far.
		while (CurChild != null && (CurChild != AParentNode))
		{
			if (CurChild.NodeType == 3)
				LeftSpace += CurChild.NodeValue;
			else
				LeftSpace = "";
			CurChild = CurChild.NextSibling;
		}
		P = LeftSpace.Length;
		// This trims trailing spaces and tabs from the text before the parent, so P stops at the
		// last character that is not a space or tab.
		while (P > 0 && ((LeftSpace[P - sbx200jo.j()] == ' ') || (LeftSpace[P - sbx200jo.j()] == '\t')))
			P -= (1);
		// The trailing run is kept as padding only when it follows a line break and is not empty.
		// Text such as "\n\t\t" gives "\t\t", while text with no line break gives no padding.
		if ((P > 0 && (P < LeftSpace.Length)) && ((LeftSpace[P - sbx200jo.j()] == '\r') || (LeftSpace[P - sbx200jo.j()] == '\n')))
			FIndentPadding = sbx200jo.a(LeftSpace, P - sbx200jo.j() + 1, LeftSpace.Length - P);
		else
			FIndentPadding = "";
	}
	public void StartIndent(SBXMLCore.TElXMLDOMElement AElement, int ALevel, string ALineReturn, ref string AIndent, ref string ANextIndent)
	{
		if (FUseFormatting == false)
			return ;
		AIndent = "\n" + GetIndentPadding(ALevel);
		// The next indent is set only for these elements. Otherwise ANextIndent keeps whatever
		// value the caller passed in.
		if (sbx200ky.a(AElement) || ((ALevel == 5) && (AElement.LocalName == "UnsignedSignatureProperties")))
			ANextIndent = AIndent;
	}
	public void FormatNodeValue(ref string Value, short NodeType, int Level, string AType)
	{
		string Indentation = "";
		if (FUseFormatting == false)
			return ;
		// Only values of node type 1 that are longer than the limit are split. With a limit of 64,
		// a 150-character value becomes lines of 64, 64 and 22 characters, each indented one level
		// deeper than the closing padding.
		if ((NodeType == 1) && ((Value != null ? Value.Length : 0) > FBase64MaxLength))
		{
			Indentation = GetIndentPadding(Level);
			string Res = "\n";
			string Remain = Value;
			while (Remain.Length > FBase64MaxLength)
			{
				Res += Indentation + sbx200jo.a(Remain, sbx200jo.k(), FBase64MaxLength) + "\n";
				Remain = sbx200jo.a(Remain, sbx200jo.k() + FBase64MaxLength);
			};
			if (Remain.Length > 0)
				Res = Res + Indentation + Remain + "\n";
			// The closing line uses one level less, so the end tag lines up with its start tag.
			Res += GetIndentPadding(Level - 1);
			Value = Res;
		}
	}
	public SBXMLCore.TElXMLDOMNode ParentNode
	{
		get
		{
			return FParentNode;
		}
	}
	public SBXMLCore.TElXMLDOMNode RefNode
	{
		get
		{
			return FRefNode;
		}
	}
}
