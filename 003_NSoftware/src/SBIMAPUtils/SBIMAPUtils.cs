/*
 * Builds and splits IMAP protocol text. The static helpers escape and quote strings, undo that
 * quoting, and read the byte count out of a literal marker such as {12}. TElIMAPParser walks one
 * source string with a single cursor, FCurPos, which NextToken and every Skip helper advance. Each
 * NextToken call cuts one top-level token, strips its quotes, parentheses or brackets, and records
 * in the flags which kind it was. Set the source first, through a constructor or Source, then call
 * NextToken while HasMoreTokens is true.
 */
using System;
using SBConstants;


#pragma warning disable CS1591
namespace SBIMAPUtils
{
	/// <summary>
	/// Quoting and literal helpers for IMAP strings.
	/// </summary>
	public class __Global
	{
		public static string QuoteString(string Value, char Quote)
		{
			string result = Value;
			int I = 0;

			while (I < (result == null ? 0 : result.Length))
			{
				if (result[I] == '\\' || result[I] == Quote)
				{
					result = SBStrUtils.Unit.StringInsert(result, I, '\\');
					I = I + 1;
				}
				I = I + 1;
			}
			result = SBStrUtils.Unit.StringInsert(result, 0, Quote);
			result = SBStrUtils.Unit.StringInsert(result, (result == null ? 0 : result.Length), Quote);
			return result;
		}

		/// <summary>
		/// Returns Value unchanged unless it contains one of ( ) { % * " \ ] or a space; in that
		/// case it returns the double-quoted, escaped form from QuoteString. An empty or null Value
		/// yields the two-character string "". The scan stops at the first such character.
		/// </summary>
		public static string QuoteStringIfNeed(string Value)
		{
			string result = null;
			int I = 0;

			if (SBStrUtils.Unit.StringIsEmpty(Value))
				result = "\"\"";
			else
			{
				result = Value;
				while (I < (Value == null ? 0 : Value.Length))
				{
					if (SBStrUtils.Unit.StringIndexOf("(){%*\"\\] ", Value[I]) >= 0)
					{
						SBUtils.Unit.ReleaseString(ref result);
						result = QuoteString(Value, '"');
						break;
					}
					I = I + 1;
				}
			}
			return result;
		}

		public static string UnQuoteString(string Value, bool QuotesRemoved)
		{
			string result = Value;
			int I = 0;

			if (!QuotesRemoved)
				result = SBStrUtils.Unit.StringSubstring(result, 1, (result == null ? 0 : result.Length) - 2);

			while (I < (result == null ? 0 : result.Length))
			{
				if (result[I] == '\\')
					result = SBStrUtils.Unit.StringRemove(result, I, 1);
				I = I + 1;
			}
			return result;
		}

		/// <summary>
		/// Returns the length written in an IMAP literal marker, or -1. The token needs more than
		/// two characters and must start with {. Only digits may come before }, and } must be the
		/// last character or be followed by exactly CR LF. For {12}\r\n, Len is 6, } sits at I = 3
		/// = Len - 3, and characters 1..2 give 12. A failed conversion also yields -1.
		/// </summary>
		public static int IsLiteralToken(string Token)
		{
			int result = -1;
			int Len = (Token == null ? 0 : Token.Length);
			int I = 1;
			char C = '\0';
			bool Valid = (Len > 2) && (Token[0] == '{');

			while (Valid && (I < Len))
			{
				C = Token[I];
				if (C < '0' || C > '9')
				{
					if (C == '}')
					{
						Valid = (I == Len - 1) || ((I == Len - 3) && (Token[I + 1] == '\r') && (Token[I + 2] == '\n'));
						break;
					}
					Valid = false;
				}
				I = I + 1;
			}

			if (Valid)
				result = SBStrUtils.Unit.StrToIntDef(SBStrUtils.Unit.StringSubstring(Token, 1, I - 1), -1);
			return result;
		}

		public __Global() : base()
		{
		}
	}

	/// <summary>
	/// An IMAP parser that can parse IMAP commands/responses. Most useful while writing your own IMAP server. 
	/// </summary>
	public class TElIMAPParser : SBBaseClasses.TSBDisposableBase
	{
		protected internal string FSource;
		protected internal string FToken;
		protected internal bool FParenthesized;
		protected internal bool FSection;
		protected internal int FCurPos;
		protected internal int FBracketsCount;

		protected internal void SetSource(string Source)
		{
			FParenthesized = false;
			FSection = false;
			FCurPos = 0;
			FSource = Source;
			if (HasMoreTokens())
				SkipSpaces();
		}

		protected internal void SkipSpaces()
		{
			while ((HasMoreTokens() && (FSource[FCurPos] == ' ')))
			{
				FCurPos = FCurPos + 1;
			}
		}

		/// <summary>
		/// Advances to the next space outside any bracket group. A ( or [ group is skipped whole,
		/// so BODY[HEADER FIELDS] stays one token even though it contains a space.
		/// </summary>
		protected internal void SkipUntilSpace()
		{
			char CurChar;
			
			while (HasMoreTokens())
			{
				CurChar = FSource[FCurPos];
				if (CurChar == '(')
				{
					FCurPos = FCurPos + 1;
					SkipUntilClosingBracket('(', ')');
				}
				else if (CurChar == '[')
				{
					FCurPos = FCurPos + 1;
					SkipUntilClosingBracket('[', ']');
				}
				else if (CurChar == ' ')
					break;
				else
					FCurPos = FCurPos + 1;
			}
		}

		/// <summary>
		/// Expects FCurPos just past the opening quote and leaves it just past the closing one. A
		/// backslash escapes a following backslash or Quote. If the text ends first, FCurPos goes
		/// back to where the scan began and the result is false.
		/// </summary>
		protected internal bool SkipUntilClosingQuote(char Quote)
		{
			bool result = false;
			
			int I = 0;
			char C = '\0';

			result = true;
			I = FCurPos;
			while (true)
			{
				if (!(HasMoreTokens()))
				{
					result = false;
					FCurPos = I;
					break;
				}
				C = FSource[FCurPos];
				FCurPos = FCurPos + 1;
				if (C == '\\')
				{
					if (!(HasMoreTokens()))
						continue;
					C = FSource[FCurPos];
					if (C == '\\' || C == Quote)
						FCurPos = FCurPos + 1;
				}
				else if (C == Quote)
					break;
			}

			return result;
			
		}

		/// <summary>
		/// Expects FCurPos just past the opening bracket and stops just past the matching close.
		/// Quoted strings are skipped through SkipUntilClosingQuote, so brackets inside them are
		/// not counted. Example: starting after the first ( in (A (B) C), the depth goes 1, 2, 1,
		/// 0. If the bracket is never matched, FCurPos is restored and the result is false.
		/// </summary>
		protected internal bool SkipUntilClosingBracket(char OpeningBracket, char ClosingBracket)
		{
			bool result = false;
			int I = 0;
			char C = '\0';

			result = true;
			I = FCurPos;
			FBracketsCount = 1;
			while (true)
			{
				if (!(HasMoreTokens()))
				{
					result = false;
					FCurPos = I;
					break;
				}
				C = FSource[FCurPos];
				FCurPos = FCurPos + 1;
				if (C == ClosingBracket)
				{
					FBracketsCount = FBracketsCount - 1;
					if (FBracketsCount == 0)
						break;
				}
				else 
					if (C == OpeningBracket)
					FBracketsCount = FBracketsCount + 1;
				if (C == '"')
					SkipUntilClosingQuote(C);
			}

			return result;
				
		}

		public TElIMAPParser(String Source) : base()
		{
			SetSource(Source);
		}

		public TElIMAPParser() : base()
		{
			SetSource("");
		}

		public override void Destroy()
		{
			SBUtils.Unit.ReleaseString(ref FSource);
			SBUtils.Unit.ReleaseString(ref FToken);
			base.Destroy();
		}

		public bool HasMoreTokens()
		{
			return FCurPos < (FSource == null ? 0 : FSource.Length);
		}

		/// <summary>
		/// A leading quote, ( or [ ends the token at its matching close. If there is no match, the
		/// token runs to the next top-level space instead, keeps its opening character, and sets no
		/// flag. Any other start runs to the next top-level space. At the end of the source the
		/// token is an empty string.
		/// </summary>
		public string NextToken()
		{
			string result = null;
			bool Quoted = false;
			int I = 0;
			char C = '\0';

			if (HasMoreTokens())
			{
				I = FCurPos;
				FParenthesized = false;
				FSection = false;
              
				Quoted = false;
				C = FSource[FCurPos];
				FCurPos = FCurPos + 1;
				if (C == '"')
				{
					if (SkipUntilClosingQuote(C))
						Quoted = true;
					else
						SkipUntilSpace();
				}
				else if (C == '(')
				{
					if (SkipUntilClosingBracket('(', ')')) 
						FParenthesized = true;
					else
						SkipUntilSpace();
				}
				else if (C == '[')
				{
					if (SkipUntilClosingBracket('[', ']'))
						FSection = true;
					else
						SkipUntilSpace();
				}
				else
					SkipUntilSpace();

				if (FParenthesized || FSection || Quoted)
					FToken = SBStrUtils.Unit.StringSubstring(FSource, I + 1, FCurPos - I - 2);
				else
					FToken = SBStrUtils.Unit.StringSubstring(FSource, I, FCurPos - I);

				// Every unquoted token equal to NIL becomes an empty string, including the
				// contents of (NIL). A quoted "NIL" is kept as text.
				if (Quoted)
					FToken = __Global.UnQuoteString(FToken, true);
				else if (SBStrUtils.Unit.StringEquals(FToken, "NIL", true))
					FToken = SBStrUtils.Unit.EmptyString;

				if (HasMoreTokens())
					SkipSpaces();
			}
			else
			{
				FToken = SBStrUtils.Unit.EmptyString;
				FParenthesized = false;
			}

			result = FToken;
			return result;
		}

		public string GetRemainderString()
		{
			string result = null;
			result = SBStrUtils.Unit.StringSubstring(FSource, FCurPos, (FSource == null ? 0 : FSource.Length) - FCurPos);
			return result;
		}

		/// <summary>
		/// This property is an entire string to be parsed.
		/// </summary>
		public System.String Source
		{
			get
			{
				return FSource;
			}
			set
			{
				SetSource(value);
			}
		}

		/// <summary>
		/// This property is the token returned by the most recent call to NextToken.
		/// </summary>
		public System.String CurrentToken
		{
			get
			{
				return FToken;
			}
		}

		/// <summary>
		/// This property is true if the most recently parsed token was parenthesized.
		/// </summary>
		public System.Boolean IsParenthesized
		{
			get
			{
				return FParenthesized;
			}
		}

		/// <summary>
		/// This property is true if the most recently parsed token was a section.
		/// </summary>
		public System.Boolean IsSection
		{
			get
			{
				return FSection;
			}
		}

		/// <summary>
		/// This property is the last character position that was parsed.
		/// </summary>
		public System.Int32 CurrentPosition
		{
			get
			{
				return FCurPos;
			}
		}
	}


	/// <summary>
	/// Various service functions.
	/// </summary>
	public class Unit : __Global
	{

		public Unit() : base()
		{
		}
    
	}

}
#pragma warning restore CS1591
