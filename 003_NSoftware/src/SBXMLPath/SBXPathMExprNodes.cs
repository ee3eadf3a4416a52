/*
 * Builds and evaluates XPath multiplicative (`*`, `div`, `mod`), unary minus, `or` and `and`
 * expression nodes. Each static CreateNode scans the query text, ignoring quoted text and anything
 * inside parentheses or brackets, and splits it at top-level operators. Each piece goes to the
 * parser one precedence level down: or to and to equality, and multiplicative to unary to union.
 * When no operator is found, that lower-level node is returned in place of a wrapper. The GetRes
 * methods evaluate the children left to right and combine their values, and a NaN flag stops the
 * loop once it is set.
 */
using System;


using SBUtils;
using SBMath;
using SBLists;
using SBSimpleGlob;
using SBStrUtils;
using SBXMLDefs;
using SBRndGen;
using SBXMLCore;

using static SBXMLPath.__Global;



namespace SBXMLPath
{
	/// <summary>
	/// In a node built by CreateNode, the child list alternates operand nodes (even indices) with
	/// boxed short operator codes (odd indices: 1 for `*`, 2 for `div`, 3 for `mod`), starting and
	/// ending with an operand.
	/// </summary>
	public class TElMultiplicativeExprNode : TElXPathNode
	{
		public TElMultiplicativeExprNode(TElXPath XPath) : base(XPath)
		{
			m_iNodeType = xntMultiplicativeExpr;
		}

		public override void Destroy()
		{
			// Steps by 2 because only the even slots hold nodes; the odd slots hold short codes,
			// which are not nodes to destroy.
			int i;
			// release every operand node & clear the list
			for(i = 0; i < m_listChilds.Count; i += 2)
			{
				DestroyNode(m_listChilds[i] as TElXPathNode);
			}
			m_listChilds.Clear();
			base.Destroy();
		}

		/// <summary>
		/// Returns null if any operand fails to parse; any partly built node is destroyed first.
		/// With no top-level operator, it returns the unary node for the whole text.
		/// </summary>
		public static TElXPathNode CreateNode(string sQuery, TElXPath XPath)
		{
			int i, iBracketQouteStart, iBracketQouteType, iBracketBrace, iBracketBracket, iLastOperationType;
			string sTemp;
			TElXPathNode NewNode;
			TElXPathNode Result;

			// Start of the current operand text, just past the previous operator.
			iLastOperationType = 0;
			iBracketQouteStart = -1;
			iBracketQouteType = -1;
			iBracketBrace = 0;
			iBracketBracket = 0;
			Result = null;
			for(i = 0; i <= ElLength(sQuery) - 1; i++)
			{
				// While a quote is open, every character up to the matching quote is skipped, so
				// operator characters inside string literals never split the query.
				if(iBracketQouteStart != - 1)
				{
					if(sQuery[i] == SQUOTE)
						iBracketQouteStart = -1;
					continue;
				}
				if(iBracketQouteType != - 1)
				{
  				if(sQuery[i] == DQUOTE)
						iBracketQouteType = -1;
					continue;
				}

				switch(sQuery[i])
				{
					case SQUOTE:
						iBracketQouteStart = i;
						break;
					case DQUOTE:
						iBracketQouteType = i;
						break;
					case '(':
						iBracketBrace++;
						break;
					case ')':
						iBracketBrace--;
						break;
					case '[':
						iBracketBracket++;
						break;
					case ']':
						iBracketBracket--;
						break;
					case '*':
					case 'd':
					case 'm':
						// Only at bracket depth zero. A `*` counts only if at least one character
						// follows the last operator, so a leading `*` is never an operator. `div`
						// and `mod` need at least two characters before them, a space or `)`
						// before them, and a space or `(` after them. The `i < length - 3` test
						// runs before `i + 1..i + 3` are read, so those reads stay in range.
						if(	(iBracketBrace == 0)&&
							(iBracketBracket == 0)&&
							(
							((sQuery[i] == '*')&&(i - iLastOperationType + 1 > 1)&&(i < ElLength(sQuery)))||
							((i - iLastOperationType + 1 > 2)&&((sQuery[i - 1] == ' ')||(sQuery[i - 1] == ')'))&&(i < ElLength(sQuery) - 3)&&((sQuery[i + 3] == ' ')||(sQuery[i + 3] == '(')))&&
							(((sQuery[i] == 'm')&&(sQuery[i + 1] == 'o')&&(sQuery[i + 2] == 'd'))||
							((sQuery[i] == 'd')&&(sQuery[i + 1] == 'i')&&(sQuery[i + 2] == 'v')))
							)
							)
						{
							// Operand text between the previous operator and this one, trimmed on
							// both sides.
							sTemp = CutSpaceHead(CutSpaceTail(XElCopy(sQuery, iLastOperationType, i - iLastOperationType)));
							if((sQuery[i] == '*')&&
								(((ElLength(sTemp) == 0)||(sTemp[ElLength(sTemp) - 1] == '@'))||
								((ElLength(sTemp) != 0)&&(sTemp[ElLength(sTemp) - 1] == '('))||
								((ElLength(sTemp) != 0)&&(sTemp[ElLength(sTemp) - 1] == '['))||
								((ElLength(sTemp) != 0)&&(sTemp[ElLength(sTemp) - 1] == '/'))||
								((ElLength(sTemp) > 1)&&(sTemp[ElLength(sTemp) - 1] == ':')&&(sTemp[ElLength(sTemp) - 1 - 1] == ':'))))
							{
								continue;// it is the wildcard
							}
							if(Result == null)
								Result = new TElMultiplicativeExprNode(XPath);
							// The whole parse fails if any operand fails.
							NewNode = TElUnaryExprNode.CreateNode(sTemp, XPath);
							if(NewNode == null)
							{
								DestroyNode(Result);
								Result = null;
								return Result;
							}
							Result.m_listChilds.Add(NewNode);
							// Each operand is followed by its operator code, so the codes line up
							// with the odd slots that GetResNumber reads.
							if(sQuery[i] == '*')
								Result.m_listChilds.Add((short)1);
							else
								if(sQuery[i] == 'd')
								Result.m_listChilds.Add((short)2);
							else
								Result.m_listChilds.Add((short)3);
							// Moves i past the operator (one character for `*`, three for
							// `div`/`mod`) and records the new operand start. The decrement undoes
							// the loop's own increment. Worked example: in "a * 2 div b", the `*`
							// at index 2 yields "a" and code 1, and the next operand starts at
							// index 3. The `d` at index 6 yields "2" and code 2, and the next
							// operand starts at index 9. The tail "b" is added after the loop,
							// giving [a,1,2,2,b].
							if(sQuery[i] == '*')
								i++;
							else
								i += 3;
							iLastOperationType = i;
							i--;
						}
						break;
				}
			}
			// After the loop i equals the query length, so this copies the text after the last
			// operator. Only leading spaces are cut here.
			sTemp = CutSpaceHead(XElCopy(sQuery, iLastOperationType, i - iLastOperationType));
			NewNode = TElUnaryExprNode.CreateNode(sTemp, XPath);
			if(NewNode == null)
			{
				DestroyNode(Result);
				Result = null;
				return Result;
			}
			// When no operator was found, Result is still null, and the single unary node is
			// returned without a multiplicative wrapper.
			if(Result != null)
				Result.m_listChilds.Add(NewNode);
			else
				Result = NewNode;
			SBUtils.__Global.ReleaseString(ref sTemp);
			return Result;
		}

		/// <summary>
		/// Folds the operands left to right. Each operand is converted to a number from its
		/// node-set, boolean or string result; a number result is used as is. Example: with a=6 and
		/// b=4, [a,1,2,2,b] gives 6*2=12, then 12 div 4=3.
		/// </summary>
		public TElNumber GetResNumber(TElXMLDOMNode Context, SBLists.ArrayList List) // (val) number
		{
			TElMultiplicativeExprNode This = this;
			int i, iType;
			SBLists.ArrayList DummyList;
			TElBoolean DummyBool;
			TElNumber DummyNumber;
			TElString DummyStr;
			TElNumber Result;
			object Obj;

			iType = 0;
			DummyList = null;
			DummyBool = null;
			DummyNumber = null;
			DummyStr = null;
			Result = new TElNumber();
			Result.m_bIsNaN = false;
			(m_listChilds[0] as TElXPathNode).GetResult(Context, List, ref iType, ref DummyList, ref DummyBool, ref DummyNumber, ref DummyStr);
			switch(iType)
			{
				case 0:
					DummyNumber = This.number_func(DummyList);
					break;
				case 1:
					DummyNumber = This.number_func(DummyBool);
					break;
				case 3:
					DummyNumber = This.number_func(DummyStr);
					break;
			}
			// A NaN first operand makes the whole result NaN, and the return below skips the
			// remaining operands.
			if(DummyNumber.IsNaN())
				Result.m_bIsNaN = true;
			else
				Result.SetReal(DummyNumber.GetReal());
			// FreeAndNil leaves each output variable null, so the next GetResult call starts with
			// empty outputs.
			Obj = DummyList; SBUtils.__Global.FreeAndNil(ref Obj); DummyList = (SBLists.ArrayList)Obj;
			Obj = DummyBool; SBUtils.__Global.FreeAndNil(ref Obj); DummyBool = (TElBoolean)Obj;
			Obj = DummyNumber; SBUtils.__Global.FreeAndNil(ref Obj); DummyNumber = (TElNumber)Obj;
			Obj = DummyStr; SBUtils.__Global.FreeAndNil(ref Obj); DummyStr = (TElString)Obj;
			if(Result.IsNaN()) return Result;
			// i walks the operator slots (1, 3, 5, ...), and the right operand of each operator is
			// at i + 1.
			for(i = 1; i <= m_listChilds.Count - 2; i += 2)
			{
				(m_listChilds[i + 1] as TElXPathNode).GetResult(Context, List, ref iType, ref DummyList, ref DummyBool, ref DummyNumber, ref DummyStr);
				switch(iType)
				{
					case 0:
						DummyNumber = This.number_func(DummyList);
						break;
					case 1:
						DummyNumber = This.number_func(DummyBool);
						break;
					case 3:
						DummyNumber = This.number_func(DummyStr);
						break;
				}
				if(DummyNumber.IsNaN())
					Result.m_bIsNaN = true;
				else
				{
					// Division or mod by zero yields NaN instead of infinity. `mod` takes the
					// integer values, so 7 mod 3 gives 1. Any other code also yields NaN.
					if((short)m_listChilds[i] == 1)
						Result.SetReal(Result.GetReal() * DummyNumber.GetReal());
					else if((short)m_listChilds[i] == 2)
					{
						if(DummyNumber.GetReal() == 0)
							Result.m_bIsNaN = true;
						else
							Result.SetReal(Result.GetReal() / DummyNumber.GetReal());
					}
					else if((short)m_listChilds[i] == 3)
					{
						if(DummyNumber.GetReal() == 0)
							Result.m_bIsNaN = true;
						else
							Result.SetReal(Result.GetInteger() % DummyNumber.GetInteger());
					}
					else
						Result.m_bIsNaN = true;
				}
				Obj = DummyList; SBUtils.__Global.FreeAndNil(ref Obj); DummyList = (SBLists.ArrayList)Obj;
				Obj = DummyBool; SBUtils.__Global.FreeAndNil(ref Obj); DummyBool = (TElBoolean)Obj;
				Obj = DummyNumber; SBUtils.__Global.FreeAndNil(ref Obj); DummyNumber = (TElNumber)Obj;
				Obj = DummyStr; SBUtils.__Global.FreeAndNil(ref Obj); DummyStr = (TElString)Obj;
				// Once NaN, the remaining operands are neither evaluated nor combined.
				if(Result.IsNaN()) break;
			}
			return Result;
		}
	}

	/// <summary>
	/// Wraps one operand and negates it; it exists only when the text starts with a minus sign.
	/// </summary>
	public class TElUnaryExprNode : TElXPathNode
	{
		public TElUnaryExprNode(TElXPath XPath) : base(XPath)
		{
			m_iNodeType = xntUnaryExpr;
		}

		/// <summary>
		/// Empty text yields null, which makes the caller's parse fail. Only one leading `-` is
		/// removed here, and the rest, trimmed at the head, goes straight to the union parser, as
		/// does text with no minus.
		/// </summary>
		public static TElXPathNode CreateNode(string sQuery, TElXPath XPath)
		{
			TElXPathNode NewChild;
			TElXPathNode Result = null;

			if(ElLength(sQuery) == 0)
				return Result;
			if(sQuery[0] == '-')
			{
				NewChild = TElUnionExprNode.CreateNode(CutSpaceHead(XElCopy(sQuery, 1, ElLength(sQuery) - 1)), XPath);
				// If the operand does not parse, no wrapper is made and null is returned.
				if(NewChild != null)
				{
					Result = new TElUnaryExprNode(XPath);
					Result.m_listChilds.Add(NewChild);
				}
			}
			else
				Result = TElUnionExprNode.CreateNode(sQuery, XPath);
			return Result;
		}

		/// <summary>
		/// Negation toggles the sign flag on the operand's number rather than changing its stored
		/// value. With no child, it returns null.
		/// </summary>
		public TElNumber GetResNumber(TElXMLDOMNode Context, SBLists.ArrayList List) // (val) number
		{
			TElNumber Result = null;

			if(m_listChilds.Count > 0)
			{
  			Result = (m_listChilds[0] as TElXPathNode).GetResultNumber(Context, List);
				if(Result != null)
					Result.m_bIsNegatif = ! Result.m_bIsNegatif;
			}
			return Result;
		}
	}

	/// <summary>
	/// The child list holds only operand nodes. The `or` keyword itself is not stored.
	/// </summary>
	public class TElOrExprNode : TElXPathNode
	{
		public TElOrExprNode(TElXPath XPath) : base(XPath)
		{
			m_iNodeType = xntOrExpr;
		}
		/// <summary>
		/// Uses the same quote and bracket tracking as the multiplicative parser. The result is
		/// null if any operand fails to parse, or the single and-expression node when no top-level
		/// `or` exists.
		/// </summary>
		public static TElXPathNode CreateNode(string sQuery, TElXPath XPath)
		{
			int i, iBracketQouteStart, iBracketQouteType, iBracketBrace, iBracketBracket, iLastOperationType;
			string sTemp;
			TElXPathNode NewNode;
			TElXPathNode Result;

			iLastOperationType = 0;
			iBracketQouteStart = -1;
			iBracketQouteType = -1;
			iBracketBrace = 0;
			iBracketBracket = 0;
			Result = null;
			for(i = 0; i <= ElLength(sQuery) - 1; i++)
			{
				if(iBracketQouteStart != - 1)
				{
					if(sQuery[i] == SQUOTE)
						iBracketQouteStart = -1;
					continue;
				}
				if(iBracketQouteType != - 1)
				{
  				if(sQuery[i] == DQUOTE)
						iBracketQouteType = -1;
					continue;
				}

				switch(sQuery[i])
				{
					case SQUOTE:
						iBracketQouteStart = i;
						break;
					case DQUOTE:
						iBracketQouteType = i;
						break;
					case '(':
						iBracketBrace++;
						break;
					case ')':
						iBracketBrace--;
						break;
					case '[':
						iBracketBracket++;
						break;
					case ']':
						iBracketBracket--;
						break;
					case 'o':
						// `or` is matched only when it has a space or `)` before it and a space or
						// `(` after it. This keeps names such as "color" whole. The length test
						// comes before `i + 1` and `i + 2` are read. Example: in "a or b", the `o`
						// at index 2 splits off "a", and the operand "b" starts at index 4.
						if((i - iLastOperationType + 1 > 2)&&
							(i < ElLength(sQuery) - 2)&&
							(sQuery[i + 1] == 'r')&&
							((sQuery[i - 1] == ' ')||(sQuery[i - 1] == ')'))&&
							((sQuery[i + 2] == ' ')||(sQuery[i + 2] == '('))&&
							(iBracketBrace == 0)&&
							(iBracketBracket == 0))
						{
							sTemp = CutSpaceHead(CutSpaceTail(XElCopy(sQuery, iLastOperationType, i - iLastOperationType)));
							if(Result == null)
								Result = new TElOrExprNode(XPath);
							NewNode = TElAndExprNode.CreateNode(sTemp, XPath);
							if(NewNode == null)
							{
								DestroyNode(Result);
								Result = null;
								return Result;
							}
							Result.m_listChilds.Add(NewNode);
							// Skips the two letters of `or`; the decrement offsets the loop
							// increment.
							i += 2;
							iLastOperationType = i;
							i--;
						}

						break;
				}
			}
			// Remaining text after the last `or`, or the whole query if none was found.
			sTemp = CutSpaceHead(XElCopy(sQuery, iLastOperationType, i - iLastOperationType));
			NewNode = TElAndExprNode.CreateNode(sTemp, XPath);
			if(NewNode == null)
			{
				DestroyNode(Result);
				Result = null;
				return Result;
			}
			if(Result != null)
  			Result.m_listChilds.Add(NewNode);
			else
				Result = NewNode;
			SBUtils.__Global.ReleaseString(ref sTemp);
			return Result;
		}

		/// <summary>
		/// Starts false and sets true when any operand is true. Evaluation does not stop at the
		/// first true operand; it stops only when an operand produces NaN or a missing value.
		/// </summary>
		public TElBoolean GetResBoolean(TElXMLDOMNode Context, SBLists.ArrayList List) // boolean
		{
			int i, iType;
			TElBoolean Result;
			SBLists.ArrayList NodeSetList, TempList;
			TElBoolean Boolean;
			TElNumber Number;
			TElString TempStr;
			object Obj;

			iType = 0;
			Result = new TElBoolean();
			Result.m_bValue = false;
			Result.m_bIsNaN = false;
			NodeSetList = null;
			Boolean = null;
			Number = null;
			TempStr = null;
			for(i = 0; i <= m_listChilds.Count - 1; i++)
			{
				if(Result.IsNaN()) break;
				NodeSetList = null;
				Boolean = null;
				Number = null;
				TempStr = null;
				// The evaluation call and the result category (iType) follow from the child's node
				// type. Variable references and function calls report their own category through
				// GetResult. An unlisted node type throws.
				switch((m_listChilds[i] as TElXPathNode).m_iNodeType)
				{
  				case 2:
					case 4:
					case 5:
					case 6:
						iType = 0;// node-set
						// Node-set children are evaluated against a fresh list holding only
						// Context, and that list is freed right after.
						TempList = new SBLists.ArrayList();
						try
						{
							TempList.Add(Context);
							NodeSetList = (m_listChilds[i] as TElXPathNode).GetResultList(TempList);
						}
						finally
						{
							Obj = TempList; SBUtils.__Global.FreeAndNil(ref Obj); TempList = (SBLists.ArrayList)Obj;
						}
						break;
					case xntOrExpr:
					case xntAndExpr:
					case 11:
					case 12:
						iType = 1;// boolean
						Boolean = (m_listChilds[i] as TElXPathNode).GetResultBoolean(Context, List);
						break;
					case 13:
					case xntMultiplicativeExpr:
					case xntUnaryExpr:
					case 19:
						iType = 2; // number
						TempList = new SBLists.ArrayList();
						TempList.Add(Context);
						Number = (m_listChilds[i] as TElXPathNode).GetResultNumber(Context, TempList);
						Obj = TempList; SBUtils.__Global.FreeAndNil(ref Obj); TempList = (SBLists.ArrayList)Obj;
						break;
					case xntLiteral:
						iType = 3;// string
						TempStr = (m_listChilds[i] as TElLiteralNode).GetResultString(Context, List);
						break;
					case xntVariableReference:
						(m_listChilds[i] as TElVariableReferenceNode).GetResult(Context, List, ref iType, ref NodeSetList, ref Boolean, ref Number, ref TempStr);
						break;
					case xntFunctionCall:
						(m_listChilds[i] as TElFunctionCallNode).GetResult(Context, List, ref iType, ref NodeSetList, ref Boolean, ref Number, ref TempStr);
						break;
					default:
						throw new EElXMLPathError(725082, "Invalid node type");
				}

				// Converts the operand to a truth value: a non-empty node-set, a true boolean, a
				// non-zero number, or a non-empty string counts as true.
				switch(iType)
				{
					case 0:// node-set
						// A null node-set marks the result NaN, which ends the loop at its next
						// pass.
						if(NodeSetList != null)
						{
							if(NodeSetList.Count > 0)
								Result.m_bValue = true;
						}
						else
							Result.m_bIsNaN = true;
						Obj = NodeSetList; SBUtils.__Global.FreeAndNil(ref Obj); NodeSetList = (SBLists.ArrayList)Obj;
						break;
					case 1:// boolean
						// A missing or NaN boolean also marks the whole result NaN.
						if((Boolean != null)&&(!Boolean.IsNaN()))
						{
							if(Boolean.GetValue())
								Result.m_bValue = true;
						}
						else
							Result.m_bIsNaN = true;
						Obj = Boolean; SBUtils.__Global.FreeAndNil(ref Obj); Boolean = (TElBoolean)Obj;
						break;
					case 2: // number
						// A missing or NaN number also marks the whole result NaN; otherwise only
						// zero counts as false.
						if((Number != null)&&(! Number.m_bIsNaN))
						{
							if(Number.GetReal() != 0)
								Result.m_bValue = true;
						}
						else
							Result.m_bIsNaN = true;
						Obj = Number; SBUtils.__Global.FreeAndNil(ref Obj); Number = (TElNumber)Obj;
						break;
					case 3:// string
						if((TempStr != null)&&(!TempStr.m_bIsNaN))
						{
							if(ElLength(TempStr.GetValue()) > 0)
								Result.m_bValue = true;
						}
						else
							Result.m_bIsNaN = false;
						Obj = TempStr; SBUtils.__Global.FreeAndNil(ref Obj); TempStr = (TElString)Obj;
						break;
				}
			}
			return Result;
		}
	}

	/// <summary>
	/// The child list holds only the operand nodes found between top-level `and` keywords.
	/// </summary>
	public class TElAndExprNode : TElXPathNode
	{
		public TElAndExprNode(TElXPath XPath) : base(XPath)
		{
			m_iNodeType = xntAndExpr;
		}
		/// <summary>
		/// Mirrors the `or` parser but splits on `and` and hands each piece to the equality parser.
		/// It returns null on any operand failure and the lone equality node when no `and` is
		/// found.
		/// </summary>
		public static TElXPathNode CreateNode(string sQuery, TElXPath XPath)
		{
			int i, iBracketQouteStart, iBracketQouteType, iBracketBrace, iBracketBracket, iLastOperationType;
			string sTemp;
			TElXPathNode NewNode;
			TElXPathNode Result;

			iLastOperationType = 0;
			iBracketQouteStart = -1;
			iBracketQouteType = -1;
			iBracketBrace = 0;
			iBracketBracket = 0;
			Result = null;
			for(i = 0; i <= ElLength(sQuery) - 1; i++)
			{
				if(iBracketQouteStart != - 1)
				{
					if(sQuery[i] == SQUOTE)
						iBracketQouteStart = -1;
					continue;
				}
				if(iBracketQouteType != - 1)
				{
  				if(sQuery[i] == DQUOTE)
						iBracketQouteType = -1;
					continue;
				}

				switch(sQuery[i])
				{
					case SQUOTE:
						iBracketQouteStart = i;
						break;
					case DQUOTE:
						iBracketQouteType = i;
						break;
					case '(':
						iBracketBrace++;
						break;
					case ')':
						iBracketBrace--;
						break;
					case '[':
						iBracketBracket++;
						break;
					case ']':
						iBracketBracket--;
						break;
					case 'a':
						// `and` needs at least two characters before it since the last split, a
						// space or `)` before it, and a space or `(` after it. Example: in "x and
						// y", the `a` at index 2 splits off "x", and the next operand starts at
						// index 5.
						if((i - iLastOperationType + 1 > 2)&&
							(i < ElLength(sQuery) - 3)&&
							(sQuery[i + 1] == 'n')&&
							(sQuery[i + 2] == 'd')&&
							((sQuery[i - 1] == ' ')||(sQuery[i - 1] == ')'))&&
							((sQuery[i + 3] == ' ')||(sQuery[i + 3] == '('))&&
							(iBracketBrace == 0)&&
							(iBracketBracket == 0))
						{
							sTemp = CutSpaceHead(CutSpaceTail(XElCopy(sQuery, iLastOperationType, i - iLastOperationType)));
							if(Result == null)
								Result = new TElAndExprNode(XPath);
							NewNode = TElEqualityExprNode.CreateNode(sTemp, XPath);
							if(NewNode == null)
							{
								DestroyNode(Result);
								Result = null;
								return Result;
							}
							Result.m_listChilds.Add(NewNode);
							// Skips the three letters of `and`; the decrement offsets the loop
							// increment.
							i += 3;
							iLastOperationType = i;
							i--;
						}

						break;
				}
			}
			sTemp = CutSpaceHead(XElCopy(sQuery, iLastOperationType, i - iLastOperationType));
			NewNode = TElEqualityExprNode.CreateNode(sTemp, XPath);
			if(NewNode == null)
			{
				DestroyNode(Result);
				Result = null;
				return Result;
			}
			if(Result != null)
  			Result.m_listChilds.Add(NewNode);
			else
				Result = NewNode;
			SBUtils.__Global.ReleaseString(ref sTemp);
			return Result;
		}

		/// <summary>
		/// Starts true and sets false when any operand is false. The loop continues after a false
		/// operand, and a null or NaN operand marks the result NaN, which stops the loop.
		/// </summary>
		public TElBoolean GetResBoolean(TElXMLDOMNode Context, SBLists.ArrayList List) // boolean
		{
			int i, iType;
			TElBoolean Result;
			SBLists.ArrayList NodeSetList, TempList;
			TElBoolean Boolean;
			TElNumber Number;
			TElString TempStr;
			object Obj;

			iType = 0;
			Result = new TElBoolean();
			Result.m_bValue = true;
			Result.m_bIsNaN = false;
			NodeSetList = null;
			Boolean = null;
			Number = null;
			TempStr = null;
			for(i = 0; i <= m_listChilds.Count - 1; i++)
			{
				if(Result.IsNaN()) break;
				NodeSetList = null;
				Boolean = null;
				Number = null;
				TempStr = null;
				// Same node-type dispatch as the `or` evaluation.
				switch((m_listChilds[i] as TElXPathNode).m_iNodeType)
				{
  				case 2:
					case 4:
					case 5:
					case 6:
						iType = 0;// node-set
						TempList = new SBLists.ArrayList();
						TempList.Add(Context);
						NodeSetList = (m_listChilds[i] as TElXPathNode).GetResultList(TempList);
						Obj = TempList; SBUtils.__Global.FreeAndNil(ref Obj); TempList = (SBLists.ArrayList)Obj;
						break;
					case xntOrExpr:
					case xntAndExpr:
					case 11:
					case 12:
						iType = 1;// boolean
						Boolean = (m_listChilds[i] as TElXPathNode).GetResultBoolean(Context, List);
						break;
					case 13:
					case xntMultiplicativeExpr:
					case xntUnaryExpr:
					case 19:
						iType = 2; // number
						TempList = new SBLists.ArrayList();
						TempList.Add(Context);
						Number = (m_listChilds[i] as TElXPathNode).GetResultNumber(Context, TempList);
						Obj = TempList; SBUtils.__Global.FreeAndNil(ref Obj); TempList = (SBLists.ArrayList)Obj;
						break;
					case xntLiteral:
						iType = 3;// string
						TempStr = (m_listChilds[i] as TElLiteralNode).GetResultString(Context, List);
						break;
					case xntVariableReference:
						(m_listChilds[i] as TElVariableReferenceNode).GetResult(Context, List, ref iType, ref NodeSetList, ref Boolean, ref Number, ref TempStr);
						break;
					case xntFunctionCall:
						(m_listChilds[i] as TElFunctionCallNode).GetResult(Context, List, ref iType, ref NodeSetList, ref Boolean, ref Number, ref TempStr);
						break;
					default:
						throw new EElXMLPathError(725082, "Invalid node type");
				}

				// An empty node-set, a false boolean, a zero number or an empty string makes the
				// result false; a missing or NaN value makes it NaN.
				switch(iType)
				{
					case 0:// node-set
						if(NodeSetList != null)
						{
							if(NodeSetList.Count == 0)
								Result.m_bValue = false;
						}
						else
							Result.m_bIsNaN = true;
						Obj = NodeSetList; SBUtils.__Global.FreeAndNil(ref Obj); NodeSetList = (SBLists.ArrayList)Obj;
						break;
					case 1:// boolean
						if((Boolean != null)&&(!Boolean.IsNaN()))
						{
							if(! Boolean.GetValue())
								Result.m_bValue = false;
						}
						else
							Result.m_bIsNaN = true;
						Obj = Boolean; SBUtils.__Global.FreeAndNil(ref Obj); Boolean = (TElBoolean)Obj;
						break;
					case 2: // number
						if((Number != null)&&(! Number.m_bIsNaN))
						{
							if(Number.GetReal() == 0)
								Result.m_bValue = false;
						}
						else
							Result.m_bIsNaN = true;
						Obj = Number; SBUtils.__Global.FreeAndNil(ref Obj); Number = (TElNumber)Obj;
						break;
					case 3:// string
						if((TempStr != null)&&(!TempStr.IsNaN()))
						{
							if(ElLength(TempStr.GetValue()) == 0)
								Result.m_bValue = false;
						}
						else
							Result.m_bIsNaN = true;
						Obj = TempStr; SBUtils.__Global.FreeAndNil(ref Obj); TempStr = (TElString)Obj;
						break;
				}
			}
			return Result;
		}
	}
}
