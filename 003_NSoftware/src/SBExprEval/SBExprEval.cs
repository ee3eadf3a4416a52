/*
 * Parses an infix expression string into a tree of nodes and evaluates that tree on demand.
 * Variables and functions are resolved through overridable evaluator methods. Setting Expression
 * runs Prepare, which starts the recursive-descent Parse at position 0; Parse and its helpers
 * advance one shared position by reference while building constant, variable, function and
 * operation nodes. Each node keeps its evaluator and its start and end offsets in the expression
 * text, and parsing errors record the offset where they occurred. Reading ResultValue evaluates
 * the root; variable and function nodes call back into GetVariableValue or GetFunctionResult with
 * their evaluated parameters.
 */
using System;
using SBUtils;
using SBStrUtils;
using SBStrConst;
using SBUtilsCore;
using TypInfo;
using SBMD5;
using SBMDConstants;
using SBSHA1;
using SBConstants;
using SBSHA256;
using SBSHA512;
using SBRandom;
using SBBaseClasses;

namespace SBExprEval 
{
	/// <summary>
	/// Holds the expression text, its parsed tree and the parsing routines; overriding the virtual
	/// hooks supplies the values of variables and functions.
	/// </summary>
	public class TElCustomExpressionEvaluator : SBBaseClasses.TSBComponentBase
	{
		/// <summary>
		/// Root of the parsed tree; replaced by each Prepare and evaluated by GetResult.
		/// </summary>
		protected internal TElCustomExpNode FRoot = null;
		
		protected internal string FExpression = "";
		
		protected internal bool FTreatEmptyAsFalse = true;
		
		/// <summary>
		/// Reparses only when the text changes. FExpression is assigned before Prepare, so nodes
		/// built by Parse can read their source text back through the evaluator.
		/// </summary>
		protected internal virtual void  SetExpression(string Value)
		{
            if (FExpression != Value)
            {
                FExpression = Value;
                Prepare();
            }
		}
		
		/// <summary>
		/// Parses from offset 0 at MaxPrecedence so that every binary operator may be taken at top
		/// level; parse errors reach the caller unchanged.
		/// </summary>
		protected internal virtual void  Prepare()
		{
			try
			{
				int pos = 0;
				FRoot = Parse(FExpression, ref pos, SBStrUtils.__Global.EmptyString, __Global.MaxPrecedence);
			}
			catch (Exception)
			{
				throw;
			}
		}
		
		/// <summary>
		/// Advances past characters with codes 1 to 32, which covers space, tab, line breaks and
		/// other control characters; a NUL character is not skipped.
		/// </summary>
		protected internal static void  SkipSpace(string Str, ref int CurrPos)
		{
			while ((CurrPos <= (Str == null ? 0 : Str.Length) - 1) && (Str[CurrPos] > 0 && Str[CurrPos] <= 32))
				CurrPos++;
		}
		
		/// <summary>
		/// Reports whether parsing at CurrPos has reached one of the terminator characters in Terms
		/// or the end of the text.
		/// </summary>
		protected internal static bool EOL(string Str, int CurrPos, string Terms)
		{
			bool result;
			int i;
			// At or past the end, the text counts as finished only when Terms is empty or begins
			// with a space. Otherwise the loop below compares the current character with each
			// non-space terminator, so Terms ",)" stops on a comma or a closing parenthesis.
			result = CurrPos > (Str == null ? 0 : Str.Length) - 1 && (SBStrUtils.__Global.StringIsEmpty(Terms) || Terms[0] == ' ');
			if (CurrPos <= (Str == null ? 0 : Str.Length) - 1)
			{
				for (i = 0; (!result && i <= (Terms == null ? 0 : Terms.Length) - 1); i++)
				{
					if (Terms[i] != ' ')
						result = Str[CurrPos] == Terms[i];
				}
			}
			
			// Inside brackets or parameter lists the terminator set names a closing character, so
			// running out of text there is a parse error rather than a quiet end.
			if (!result && CurrPos > (Str == null ? 0 : Str.Length) - 1)
				throw new EElExprParsingError(null, "Unexpected end of expression", SBStrUtils.__Global.EmptyString, CurrPos);
			
			return result;
		}
		
		/// <summary>
		/// Scans the operations in enum order up to opNone. It returns the first operation whose
		/// operand count matches and whose primary or alternate spelling starts at CurrPos, and
		/// moves CurrPos past that spelling. When nothing matches it returns opNone and leaves
		/// CurrPos where it was.
		/// </summary>
		protected internal static TElExprOperation GetOperator(string Str, ref int CurrPos, int aOperands)
		{
			TElExprOperation i;
			i = TElExprOperation.opEQ;
			// Order matters: "<>" and "<=" come before "<", and ">=" comes before ">". In binary
			// position a "-" is found as opSub, because opMinus has one operand and is matched
			// only in prefix position.
			while (i < __Global.opNone)
			{
				if (__Global.Operands[(int) ((TElExprOperation) i)] == aOperands)
				{
					if (SBStrUtils.__Global.StringEquals(Str, CurrPos, __Global.Operators1[(int) ((TElExprOperation) i)], 0, __Global.Operators1[(int) ((TElExprOperation) i)].Length))
					{
						CurrPos += __Global.Operators1[(int) ((TElExprOperation) i)].Length;
						break;
					}
					else if (__Global.Operators2[(int) ((TElExprOperation) i)] != "" && SBStrUtils.__Global.StringEquals(Str, CurrPos, __Global.Operators2[(int) ((TElExprOperation) i)], 0, __Global.Operators2[(int) ((TElExprOperation) i)].Length))
					{
						CurrPos += __Global.Operators2[(int) ((TElExprOperation) i)].Length;
						break;
					}
				}
				
				i = (TElExprOperation) ((int) ((TElExprOperation) i) + 1);
			}
			
			return (TElExprOperation) i;
		}
		
		/// <summary>
		/// Collects digits, dots and exponent letters and leaves CurrPos after them. For "1.5e-3+2"
		/// it returns "1.5e-3" and stops at "+". The shape of the number is not checked here;
		/// double.Parse in StrToNumber checks it.
		/// </summary>
		protected internal static string ExtractNumber(string Str, ref int CurrPos)
		{
			string result;
			int i;
			i = CurrPos;
			while (i <= (Str == null ? 0 : Str.Length) - 1)
			{
				char c = Str[i];
				if ((c == '.') || (c == 'e') || (c == 'E') || ((c >= '0') && (c <= '9')))
				{
					// A sign is taken only right after an exponent letter, so the "-" in "2e-3"
					// belongs to the number while the "-" in "2-3" ends it.
					if (i < ((Str == null ? 0 : Str.Length) - 1) && ((c == 'e') || (c == 'E')))
					{
						c = Str[i + 1];
						if ((c == '-') || (c == '+'))
							i++;
					}

					i++;
				}
				else
				{
					break;
				}
			}
			
			result = SBStrUtils.__Global.StringSubstring(Str, CurrPos, i - CurrPos);
			CurrPos = i;
			
			return result;
		}
		
		/// <summary>
		/// Reads a name up to the first operator, bracket, comma or whitespace character. It
		/// returns EmptyString without moving when the text starts with a digit or a dot, and a
		/// zero-length piece when it starts on a stop character such as ")".
		/// </summary>
		protected internal static string ExtractLiteral(string Str, ref int CurrPos)
		{
			int i;
			if (!((Str[CurrPos] >= '0') && (Str[CurrPos] <= '9')) && (Str[CurrPos] != '.'))
			{
				for (i = CurrPos; i <= (Str == null ? 0 : Str.Length) - 1; i++)
				{
					char c = Str[i];
					// The ranges cover "(" through "-", which is ( ) * + , -, and ":" through ">",
					// which is : ; < = >. The dot is not a stop character, so "obj.prop" is read
					// as one name and later split by TElParametrizedExpNode.
					if ((c == '!') || (c == '%') || (c == '&') || ((c >= '(') && (c <= '-')) || ((c == '/') || ((c >= ':') && (c <= '>'))) || (c == '[') || (c == ']') || (c == '|') || ((c >= '\x0000') && (c <= ' ')))
					{
						break;
					}
				}
				
				string result = SBStrUtils.__Global.StringSubstring(Str, CurrPos - 0, i - CurrPos);
				CurrPos = i;
				return result;
			}
			else
				return SBStrUtils.__Global.EmptyString;
		}
		
		/// <summary>
		/// Takes the run of characters above code 32 at CurrPos; used to quote the offending text
		/// in an "Invalid operation" error.
		/// </summary>
		protected internal static string ExtractLiteralOrOperation(string Str, ref int CurrPos)
		{
			string result;
			int i = CurrPos;
			while ((i <= (Str == null ? 0 : Str.Length) - 1))
			{
				if (Str[i] > 32)
					i++;
				else
				{
					break;
				}
			}
			
			result = SBStrUtils.__Global.StringSubstring(Str, CurrPos - 0, i - CurrPos);
			CurrPos = i;
			return result;
		}
		
		/// <summary>
		/// Returns the text between a quote at CurrPos and the next identical quote, and moves
		/// CurrPos past the closing quote. There is no escape, so the first repeated quote ends the
		/// string. Without a closing quote the rest of the text is returned.
		/// </summary>
		protected internal static string ExtractQuotedStr(string Str, ref int CurrPos, char Quote)
		{
			string result;
			int i;
			if (Str[CurrPos] == Quote)
				i = CurrPos + 1;
			else
				return SBStrUtils.__Global.EmptyString;
			
			while ((i <= (Str == null ? 0 : Str.Length) - 1))
			{
				if (Str[i] == Quote)
					break;
				
				i++;
			}
			
			result = SBStrUtils.__Global.StringSubstring(Str, (CurrPos + 1) - 0, (i - CurrPos) - 1);
			CurrPos = i + 1;
			
			return result;
		}
		
		/// <summary>
		/// Expects CurrPos on the opening bracket. Parses comma-separated arguments at full
		/// precedence up to the closing bracket and sets the node's EndPos just past it. "f()" adds
		/// no parameter; "f(1, g(2))" adds two, because the nested call consumes its own ")" before
		/// the outer loop reaches the last one.
		/// </summary>
		protected internal void  ExtractParameters(string Str, ref int CurrPos, char ClosingBracket, TElParametrizedExpNode Node)
		{
			CurrPos = CurrPos + 1;
			SkipSpace(Str, ref CurrPos);
			if (Str[CurrPos] != ClosingBracket)
			{
				for (; ; )
				{
					Node.AddParameter(Parse(Str, ref CurrPos, "," + new string(ClosingBracket, 1), (sbyte) __Global.MaxPrecedence));
					// Parse stops on the terminator without consuming it. It is read and stepped
					// over here, and only the closing bracket ends the list.
					int temp = CurrPos;
					CurrPos = CurrPos + 1;
					if (Str[temp] == ClosingBracket)
						break;
					SkipSpace(Str, ref CurrPos);
				}
			}
			else
				CurrPos = CurrPos + 1;
			Node.EndPos = CurrPos;
		}
		
		/// <summary>
		/// Builds a constant for NULL, TRUE or FALSE, a function node when "(" follows the name,
		/// and otherwise a variable node, which is indexed when "[" follows. Returns null when no
		/// name can be read; Parse reports that as a missing expression when it is the operand of
		/// an operator.
		/// </summary>
		protected internal TElCustomExpNode ExtractNamedNode(string Str, ref int CurrPos)
		{
			TElCustomExpNode result;
			int pos;
			string name;
			
			pos = CurrPos;
			name = SBStrUtils.__Global.StringTrim(ExtractLiteral(Str, ref CurrPos));
			result = null;
			
			// Keywords are compared after StringToUpper, so "true", "True" and "TRUE" all give the
			// constant true.
			if (SBStrUtils.__Global.StringIsEmpty(name))
				result = null;
			else if (SBStrUtils.__Global.StringToUpper(name) == "NULL")
			{
				result = new TElConstantExpNode(this, pos, CurrPos, null);
			}
			else if (SBStrUtils.__Global.StringToUpper(name) == "TRUE")
			{
				result = new TElConstantExpNode(this, pos, CurrPos, true);
			}
			else if (SBStrUtils.__Global.StringToUpper(name) == "FALSE")
			{
				result = new TElConstantExpNode(this, pos, CurrPos, false);
			}
			else
			{
				// Spaces between a name and "(" or "[" are skipped, so "f (x)" is still a call.
				SkipSpace(Str, ref CurrPos);
				if (CurrPos <= (Str == null ? 0 : Str.Length) - 1)
				{
					if (Str[CurrPos] == '(')
					{
						result = new TElFunctionExpNode(this, pos, CurrPos, name);
						ExtractParameters(Str, ref CurrPos, ')', (TElParametrizedExpNode) result);
					}
					else
					{
						result = new TElVariableExpNode(this, pos, CurrPos, name);
						if (Str[CurrPos] == '[')
							ExtractParameters(Str, ref CurrPos, ']', (TElParametrizedExpNode) result);
					}
				}
				else
				{
					result = new TElVariableExpNode(this, pos, CurrPos, name);
				}
			}
			
			return result;
		}
		
		/// <summary>
		/// Parses one expression starting at CurrPos. Terms lists the characters that end the
		/// expression at this level without being consumed. Precedence is the highest operator
		/// value this level may absorb, and lower values bind tighter, so "a+b*c" builds a+(b*c).
		/// Returns null when a terminator comes before any operand.
		/// </summary>
		protected internal TElCustomExpNode Parse(string Str, ref int CurrPos, string Terms, sbyte Precedence)
		{
			TElCustomExpNode result, argument;
			int pos, argBegPos;
			TElExprOperation operation;
			result = null;
			SkipSpace(Str, ref CurrPos);
			if (EOL(Str, CurrPos, Terms))
				return result;
			
			argBegPos = CurrPos;
			// Unary "not", "!" and "-" have precedence 0, so their operand is parsed at level 0,
			// where no binary operator qualifies. "-a*b" therefore gives (-a)*b, and "not a and b"
			// gives (not a) and b.
			operation = GetOperator(Str, ref CurrPos, 1);
			if (operation != __Global.opNone)
			{
				pos = argBegPos;
				argBegPos = CurrPos;
				argument = Parse(Str, ref CurrPos, Terms, (sbyte) __Global.Precedences[(int) operation]);
				if (argument == null)
				{
					throw new EElExprParsingError(null, "%s expected but \"%s\" found", "Expression", SBStrUtils.__Global.StringSubstring(Str, argBegPos, CurrPos - argBegPos), argBegPos);
				}
				result = new TElOperationExpNode(this, pos, CurrPos, operation, argument, null);
			}
			else if (Str[CurrPos] == '(')
			{
				// The inner call stops at ")" and the following increment steps over it; the
				// resulting node's positions do not include the parentheses.
				CurrPos++;
				result = Parse(Str, ref CurrPos, ")", (sbyte) __Global.MaxPrecedence);
				CurrPos++;
			}
			else if ((Str[CurrPos] == '\x0027') || (Str[CurrPos] == '"') || ((Str[CurrPos] >= '0') && (Str[CurrPos] <= '9')))
			{
				if (Str[CurrPos] == '\x0027')
					result = new TElConstantExpNode(this, argBegPos, CurrPos, ExtractQuotedStr(Str, ref CurrPos, '\x0027'));
				else if (Str[CurrPos] == '"')
					result = new TElConstantExpNode(this, argBegPos, CurrPos, ExtractQuotedStr(Str, ref CurrPos, '"'));
				else
					result = new TElConstantExpNode(this, argBegPos, CurrPos, __Global.StrToNumber(ExtractNumber(Str, ref CurrPos)));
				// The constructor got the start offset as both ends, so EndPos is set once the
				// literal has been read.
				result.EndPos = CurrPos;
			}
			else
			{
				result = ExtractNamedNode(Str, ref CurrPos);
			}
			
			SkipSpace(Str, ref CurrPos);
			// Each pass takes one binary operator that this level allows; pos records where the
			// operator starts, so an operator too weak for this level can be handed back.
			while (!EOL(Str, CurrPos, Terms))
			{
				pos = CurrPos;
				// just to skip possible spaces
				SkipSpace(Str, ref CurrPos);
				operation = GetOperator(Str, ref CurrPos, 2);
				if (operation == __Global.opNone)
				{
					throw new EElExprParsingError(null, "Invalid operation: %s", ExtractLiteralOrOperation(Str, ref CurrPos), CurrPos);
				}
				else if (__Global.Precedences[(int) operation] <= Precedence)
				{
					argBegPos = CurrPos;
					// The right operand is parsed one level tighter, which leaves an operator of
					// equal precedence to this loop and makes chains associate to the left:
					// "a-b-c" becomes (a-b)-c.
					argument = Parse(Str, ref CurrPos, Terms, (sbyte) (__Global.Precedences[(int) operation] - 1));
					if (argument == null)
					{
						throw new EElExprParsingError(null, "%s expected but \"%s\" found", "Expression", SBStrUtils.__Global.StringSubstring(Str, argBegPos, CurrPos - argBegPos), argBegPos);
					}
					result = new TElOperationExpNode(this, result.BegPos, CurrPos, operation, result, argument);
				}
				else
				{
					// Restoring CurrPos lets an enclosing call with a higher limit take the
					// operator. In "x=1 and y", the right side of "=" is parsed at level 2, so
					// "and" (5) is returned to the top level, giving (x=1) and y.
					CurrPos = pos;
					break;
				}
			}
			
			
			return result;
		}
		
		/// <summary>
		/// Parses on demand if no tree exists yet, and returns null when parsing produced none.
		/// Each call evaluates the whole tree again, so variable and function hooks run on every
		/// read of ResultValue.
		/// </summary>
		protected internal object GetResult()
		{
			object result;
			if (FRoot == null)
				Prepare();
			if (FRoot == null)
				result = null;
			else
				result = FRoot.GetValue();
			return result;
		}
		
		/// <summary> A minimal interface for expression result and variable value evaluation
		/// </summary>
		protected internal virtual object GetFunctionResult(string ObjectName, string Name, object[] Arguments)
		{
			// The base evaluator knows no functions and yields null. ObjectName is the part of a
			// dotted name before its last dot, and Arguments holds the already evaluated parameter
			// values in source order.
			object result = null;
			return result;
		}
		
		protected internal virtual object GetVariableValue(string ObjectName, string Name, object[] Index)
		{
			// The base version knows no variables; Index holds the evaluated values written in
			// "[...]" after the name.
			object result = null;
			return result;
		}
		
		/// <summary>
		/// Called by TElVariableExpNode.SetValue; the base version discards the value.
		/// </summary>
		protected internal virtual void  SetVariableValue(string ObjectName, string Name, object[] Index, object Value)
		{
		}

		protected internal TElCustomExpNode Root
		{
			get
			{
				return FRoot;
			}
		}
		
		public TElCustomExpressionEvaluator(SBBaseClasses.TSBComponentBase Owner)
		{
        }

		public TElCustomExpressionEvaluator() : this(null)
		{
		}

		public override void Destroy()
		{
			base.Destroy();
		}
		
		public string Expression
		{
			get
			{
				return FExpression;
			}
			set
			{
				SetExpression(value);
			}
		}
		
		public object ResultValue
		{
			get
			{
                return GetResult();
			}
		}

		public bool TreatEmptyAsFalse
		{
			get
			{
				return FTreatEmptyAsFalse;
			}
			set
			{
				FTreatEmptyAsFalse = value;
			}
		}
	}
	
	/// <summary>
	/// Empty class; it serves only as the type of the Dummy constructor argument of the exception
	/// classes, and every call here passes null.
	/// </summary>
	public class TElExprEvalObject
	{
		
	}
	
	/// <summary> A minimal exception class for expression evaluator components.</summary>
	public class EElExprEvalError : SBBaseClasses.ESecureBlackboxError
	{
		
		public EElExprEvalError(TElExprEvalObject Dummy, int AErrorCode, string Msg, string Args) : base(AErrorCode, 0, Msg, Args)
		{
		}
		
		public EElExprEvalError(TElExprEvalObject Dummy, int AErrorCode, string Msg, string Arg1, string Arg2) : base(AErrorCode, 0, Msg, Arg1, Arg2)
		{
		}
		
	}
	
	/// <summary> Parsing errors are raised only during expression loading.</summary>
	internal class EElExprParsingError : EElExprEvalError
	{
		/// <summary>
		/// Zero-based offset in the expression text where parsing failed, as passed by Parse and
		/// EOL.
		/// </summary>
		protected uint FPosition;
		
		public EElExprParsingError(TElExprEvalObject Dummy, string Msg, string Args, int aPosition) : base(Dummy, __Global.SB_DC_ERROR_PARSING_ERROR, Msg, Args)
		{
			FPosition = (uint) aPosition;
		}
		
		public EElExprParsingError(TElExprEvalObject Dummy, string Msg, string Arg1, string Arg2, int aPosition) : base(Dummy, __Global.SB_DC_ERROR_PARSING_ERROR, Msg, Arg1, Arg2)
		{
			FPosition = (uint) aPosition;
		}
		
		public uint Position
		{
			get
			{
				return FPosition;
			}
			set
			{
				FPosition = value;
			}
		}
	}

	/// <summary> An execution error.</summary>
	internal class EElExprCalcError : EElExprEvalError
	{
		public EElExprCalcError(TElExprEvalObject Dummy, string Msg, string Args) : base(Dummy, __Global.SB_DC_ERROR_EXEC_ERROR, Msg, Args)
		{
		}
		
		public EElExprCalcError(TElExprEvalObject Dummy, string Msg, string Arg1, string Arg2) : base(Dummy, __Global.SB_DC_ERROR_EXEC_ERROR, Msg, Arg1, Arg2)
		{
		}
	}
	
	public static class __Global
	{
		public const TElExprOperation opEQ = TElExprOperation.opEQ;
		public const TElExprOperation opNE = TElExprOperation.opNE;
		public const TElExprOperation opGE = TElExprOperation.opGE;
		public const TElExprOperation opLE = TElExprOperation.opLE;
		public const TElExprOperation opGT = TElExprOperation.opGT;
		public const TElExprOperation opLT = TElExprOperation.opLT;
		public const TElExprOperation opNot = TElExprOperation.opNot;
		public const TElExprOperation opAnd = TElExprOperation.opAnd;
		public const TElExprOperation opOr = TElExprOperation.opOr;
		public const TElExprOperation opMinus = TElExprOperation.opMinus;
		public const TElExprOperation opAdd = TElExprOperation.opAdd;
		public const TElExprOperation opSub = TElExprOperation.opSub;
		public const TElExprOperation opMul = TElExprOperation.opMul;
		public const TElExprOperation opDiv = TElExprOperation.opDiv;
		public const TElExprOperation opMod = TElExprOperation.opMod;
		public const TElExprOperation opConcat = TElExprOperation.opConcat;
		public const TElExprOperation opNone = TElExprOperation.opNone;
		/// <summary>
		/// Limit above every operator's precedence, used for top-level, bracketed and parameter
		/// parsing so that any binary operator may be absorbed there.
		/// </summary>
		public const int MaxPrecedence = 100;
		
		
		/// <summary>
		/// Error codes are this facility base plus 1 for parsing errors and plus 2 for evaluation
		/// errors.
		/// </summary>
		public const int ERROR_FACILITY_EXPREVAL = 0x21000;
		
		public const int SB_DC_ERROR_PARSING_ERROR = (ERROR_FACILITY_EXPREVAL + 0x0001);
		
		public const int SB_DC_ERROR_EXEC_ERROR = (ERROR_FACILITY_EXPREVAL + 0x0002);
		
        /// <summary>
        /// Parallel tables indexed by the ordinal of TElExprOperation, one entry for each constant
        /// above from opEQ to opNone: primary spelling, alternate spelling ("" when there is none),
        /// precedence and operand count.
        /// </summary>
        internal static readonly string[] Operators1 = new string[]{"==", "<>", ">=", "<=", ">", "<", "not", "and", "or", "-", "+", "-", "*", "/", "mod", ".", ""};
        internal static readonly string[] Operators2 = new string[]{"=", "!=", "", "", "", "", "!", "&&", "||", "", "", "", "", "", "%", "", ""};
        /// <summary>
        /// Lower binds tighter: unary operators 0; "*", "/", "mod" and "." 1; "+" and "-" 2;
        /// comparisons 3; "and" 5; "or" 6.
        /// </summary>
        internal static readonly sbyte[] Precedences = new sbyte[]{3, 3, 3, 3, 3, 3, 0, 5, 6, 0, 2, 2, 1, 1, 1, 1, (sbyte) (-1)};
        /// <summary>
        /// The operand count picks which entries GetOperator may match: 1 in prefix position and 2
        /// after an operand. opNone's entry is never matched, because the scan stops at opNone.
        /// </summary>
        internal static readonly byte[] Operands = new byte[]{2, 2, 2, 2, 2, 2, 1, 2, 2, 1, 2, 2, 2, 2, 2, 2, 0};
		
		public const string SUnexpectedEndOfExpression = "Unexpected end of expression";
		
		public const string SIncompatibleTypes = "Incompatible types";
		
		public const string SAssignment = "Assignment";
		
		public const string SExpression = "Expression";
		
		public const string SVariableOrFunction = "Variable or function";
		
		public const string SSemicolon = "Semicolon";
		
		public const string SInvalidOperation = "Invalid operation: %s";
		
		public const string SUnknownError = "Unknown error: %s";
		
		public const string SExpected = "%s expected but \"%s\" found";

		public const string SWrongParamCount = "Wrong number of parameters, passed to %s";
		
		public const string SWrongParams = "Some of parameters, passed to %s, are not valid";
		
		public const string SCalcError = "Errror during evaluation of \"%s\" expression: %s";

        public const string SConvertToBoolError = "Error during convertion of the result of evaluating the \"%s\" expression to boolean: %s";
		
		public const string SConvertToNumbericError = "During conversion result of expression \"%s\" to numberic value occurred an error: %s";
		
        internal static System.Globalization.CultureInfo ExprCulture = InitExprCulture();

        /// <summary>
        /// Numbers are read with "." as the decimal separator whatever the current thread culture
        /// is; InvariantCulture is read-only, so a clone is changed.
        /// </summary>
        internal static System.Globalization.CultureInfo InitExprCulture()
        {
            System.Globalization.CultureInfo res = System.Globalization.CultureInfo.InvariantCulture.Clone() as System.Globalization.CultureInfo;
            res.NumberFormat.NumberDecimalSeparator = ".";
            return res;
        }

        /// <summary>
        /// Every numeric literal becomes a double, so "3" yields 3.0. Malformed text such as "1..2"
        /// makes double.Parse throw a FormatException.
        /// </summary>
        internal static double StrToNumber(string S)
        {
            double result = double.Parse(S, ExprCulture);
            return result;
        }

        /// <summary>
        /// Reads the first two arguments into D1 and D2. Each must be a DateTime or a string
        /// accepted by DateStrToDate. Fewer than two arguments raise a wrong-count error, and any
        /// other type or an unparsable string raises a wrong-parameters error; further arguments
        /// are ignored.
        /// </summary>
        internal static void ExtractDateParams(object[] Arguments, string FunctionName, ref DateTime D1, ref DateTime D2)
        {
            if ((Arguments == null ? 0 : Arguments.Length) < 2)
            {
                throw new EElExprCalcError(null, SWrongParamCount, FunctionName);
            }

            if (Arguments[0] is string)
            {
                if (!SBUtils.__Global.DateStrToDate((Arguments[0] as string), ref D1))
                {
                    throw new EElExprCalcError(null, SWrongParams, FunctionName);
                }
            }
            else if (Arguments[0] is DateTime)
            {
                D1 = (DateTime)Arguments[0];
            }
            else
            {
                throw new EElExprCalcError(null, SWrongParams, FunctionName);
            }

            if (Arguments[1] is string)
            {
                if (!SBUtils.__Global.DateStrToDate((Arguments[1] as string), ref D2))
                {
                    throw new EElExprCalcError(null, SWrongParams, FunctionName);
                }
            }
            else if (Arguments[1] is DateTime)
            {
                D2 = (DateTime)Arguments[1];
            }
            else
            {
                throw new EElExprCalcError(null, SWrongParams, FunctionName);
            }
        }
	}
	
	/// <summary>
	/// Base node: holds the owning evaluator and the start and end offsets of its text in the
	/// evaluator's FExpression. GetValue yields null here; subclasses override it.
	/// </summary>
	public class TElCustomExpNode : SBBaseClasses.TSBDisposableBase
	{
		protected int FBegPos;
		
		protected int FEndPos;
		
		protected TElCustomExpressionEvaluator FEvaluator;
		
		/// <summary>
		/// Cuts the node's source text out of the evaluator's current expression string using the
		/// stored offsets.
		/// </summary>
		protected string GetExpression()
		{
			string result;
            result = SBStrUtils.__Global.StringSubstring(FEvaluator.FExpression, FBegPos - 0, FEndPos - FBegPos);
			return result;
		}
		
		public TElCustomExpNode(TElCustomExpressionEvaluator aEvaluator, int BegPos, int EndPos)
		{
			FEvaluator = aEvaluator;
			FBegPos = BegPos;
			FEndPos = EndPos;
		}
		
		public virtual object GetValue()
		{
			object result = null;
			return result;
		}
		
		public int BegPos
		{
			get
			{
				return FBegPos;
			}
			set
			{
				FBegPos = value;
			}
		}
		
		public int EndPos
		{
			get
			{
				return FEndPos;
			}
			set
			{
				FEndPos = value;
			}
		}
		
		public string Expression
		{
			get
			{
                return GetExpression();
			}
		}
	}
	
	/// <summary>
	/// Node for a named item that may take bracketed parameters; the parameter nodes belong to it
	/// and are freed in Destroy.
	/// </summary>
	public class TElParametrizedExpNode : TElCustomExpNode
	{
		protected internal string FObjectName;
		protected internal string FName;
		protected internal SBLists.ArrayList FParameters;

		protected internal void AddParameter(TElCustomExpNode Parameter)
		{
			FParameters.Add(Parameter);
		}
		
		/// <summary>
		/// Evaluates every parameter node in list order on each call and returns the values in an
		/// array of the same length.
		/// </summary>
		protected internal object[] GetParameters()
		{
			int I;
			object[] result = null;
            SBUtils.__Global.SetLength(ref result, FParameters.Count);
			for (I = 0; I <= FParameters.Count - 1; I++)
			{
				result[I] = (FParameters[I] as TElCustomExpNode).GetValue();
			}
			return result;
		}
		
		
		/// <summary>
		/// Splits FullName at its last dot: "a.b.c" gives ObjectName "a.b", and Name is read from
		/// the text after that dot. Without a dot, ObjectName is EmptyString and Name is the whole
		/// text.
		/// </summary>
		public TElParametrizedExpNode(TElCustomExpressionEvaluator aEvaluator, int BegPos, int EndPos, string FullName) : base(aEvaluator, BegPos, EndPos)
		{
			int i;
			FParameters = new SBLists.ArrayList();
			i = SBStrUtils.__Global.StringLastIndexOf(FullName, '.');
			if (i < 0)
			{
				FObjectName = SBStrUtils.__Global.EmptyString;
				FName = FullName;
			}
			else
			{
                FObjectName = SBStrUtils.__Global.StringSubstring(FullName, 0 - 0, i - 0);
                FName = SBStrUtils.__Global.StringSubstring(FullName, (i + 1) - 0, ((FullName == null) ? 0 : FullName.Length) - i + 1);
			}
		}
		
		/// <summary>
		/// Frees each parameter subtree before the list itself, then runs the base teardown.
		/// </summary>
		public override void  Destroy()
		{
			int I;
			for (I = 0; I <= FParameters.Count - 1; I++)
			{
				(FParameters[I] as TElCustomExpNode).Free();
			}
			object TempFParameters = FParameters;
			SBUtils.__Global.FreeAndNil(ref TempFParameters);
            FParameters = (SBLists.ArrayList)TempFParameters;
			base.Destroy();
		}
		
		public string ObjectName
		{
			get
			{
				return FObjectName;
			}
		}
		
		public string Name
		{
			get
			{
				return FName;
			}
		}
	}

	/// <summary>
	/// Holds a value fixed at parse time: a quoted string, a double, true, false or null.
	/// </summary>
	internal class TElConstantExpNode : TElCustomExpNode
	{
		
		private object FValue;
		
		public TElConstantExpNode(TElCustomExpressionEvaluator aEvaluator, int BegPos, int EndPos, object aValue) : base(aEvaluator, BegPos, EndPos)
		{
			FValue = aValue;
		}

		public override object GetValue()
		{
			object result = FValue;
			return result;
		}
	}

	/// <summary>
	/// Passes its name parts and freshly evaluated arguments to the evaluator's GetFunctionResult.
	/// </summary>
	internal class TElFunctionExpNode : TElParametrizedExpNode
	{
		public override object GetValue()
		{
			object result = FEvaluator.GetFunctionResult(ObjectName, Name, GetParameters());
			return result;
		}
		
		
		public TElFunctionExpNode(TElCustomExpressionEvaluator aEvaluator, int BegPos, int EndPos, string FullName) : base(aEvaluator, BegPos, EndPos, FullName)
		{
		}
	}

	/// <summary>
	/// Reads through GetVariableValue with the evaluated "[...]" index values and writes through
	/// SetVariableValue.
	/// </summary>
	internal class TElVariableExpNode : TElParametrizedExpNode
	{
		public override object GetValue()
		{
			object result = FEvaluator.GetVariableValue(ObjectName, Name, GetParameters());
			return result;
		}
		
		/// <summary>
		/// The index parameters are evaluated again before the write.
		/// </summary>
		public virtual void  SetValue(object Value)
		{
			FEvaluator.SetVariableValue(ObjectName, Name, GetParameters(), Value);
		}
		
		public TElVariableExpNode(TElCustomExpressionEvaluator aEvaluator, int BegPos, int EndPos, string FullName) : base(aEvaluator, BegPos, EndPos, FullName)
		{
		}
	}
}
