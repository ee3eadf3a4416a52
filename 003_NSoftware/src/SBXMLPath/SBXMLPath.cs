/*
 * Parses and evaluates two kinds of XPath expression-tree nodes: function calls and additive (+/-)
 * expressions. Each CreateNode scans the query string one character at a time, tracking quoted
 * literals and bracket depth so that it splits only at top-level commas or plus/minus signs, and
 * hands each piece to TElOrExprNode or TElMultiplicativeExprNode to build child nodes. A function
 * node keeps its arguments as children; GetResultLocal switches on the local name, evaluates the
 * arguments against the context node, converts them through the *_func helpers and fills the typed
 * output that iType names. An additive node stores operands and short operator codes in
 * alternating slots, and GetResNumber folds them left to right into one number, stopping at the
 * first NaN. Intermediate lists and values are released through ReleaseObject as soon as they have
 * been used.
 */
using System;
using SBLists;
using SBXMLCore;

namespace SBXMLPath
{
	

/// <summary>
/// Expression-tree node for a function call: Prefix and LocalPart hold the function name, and
/// m_listChilds holds one parsed expression node per argument, in source order.
/// </summary>
public class TElFunctionCallNode : TElXPathNode
{
	/// <summary>
	/// Empty when the name has no colon; for an unprefixed call CreateNode puts the single name
	/// into LocalPart instead.
	/// </summary>
	private String Prefix;
	private String LocalPart;

	public TElFunctionCallNode(TElXPath XPath) : base(XPath)
	{
		m_iNodeType = 20;
		Prefix = SBXMLDefs.__Global.EmptyXMLString;
		LocalPart = SBXMLDefs.__Global.EmptyXMLString;
	}
/// <summary>
/// Releases both name strings, then lets the base class finish teardown.
/// </summary>
public override void Destroy()
{
	SBUtils.__Global.ReleaseString(ref Prefix);
	SBUtils.__Global.ReleaseString(ref LocalPart);

	base.Destroy();
}

/// <summary>
/// Returns null unless the whole query is a name followed by a parenthesized argument list. For
/// "ns:f(a, g(b,c))" this gives Prefix "ns" and LocalPart "f", and the inner text "a, g(b,c)"
/// splits only at the first comma, because the second comma sits at ParStack 1, so the node gets
/// two children.
/// </summary>
public static TElXPathNode CreateNode(string sQuery, TElXPath XPath)
{
TElXPathNode result = null;
string Prefix = null, LocalPart = null;
string sExpr = null;
System.Int32 i , PrevI, ParStack, SqStack;
System.Int32 QStartPos;
System.Int32 APStartPos;
TElXPathNode lpNode;

	try
	{
		// GetNCName reads the leading name and writes the rest of the text back into sQuery, so
		// the later checks look at what follows the name.
		Prefix = TElXPathNode.GetNCName(sQuery, ref sQuery);
		if (__Global.ElLength(Prefix) == 0)
		{
			return null;
		}
		if (__Global.ElLength(sQuery) == 0)
		{
			return null;
		}
		// A colon right after the first name marks a qualified name, and a second name must follow
		// it.
		if (sQuery[0] == ':')
		{
			sQuery = __Global.XElCopy(sQuery, 1, __Global.ElLength(sQuery) - 1);
			LocalPart = TElXPathNode.GetNCName(sQuery, ref sQuery);
			if (__Global.ElLength(LocalPart) == 0 || __Global.ElLength(sQuery) == 0)
			{
				return null;
			}
		}
		else if ((Prefix == "comment") || (Prefix == "text") || (Prefix == "processing-instruction") || (Prefix == "node"))
		{
			// Unprefixed node-type test names such as text() or node() are not accepted as
			// function calls.
			return null;
		}
		// The remainder must both start with "(" and end with ")". "f()+1" fails here because its
		// last character is "1".
		if (sQuery[0] != '(' || sQuery[__Global.ElLength(sQuery)-1] != ')')
		{
			return null;
		}

		result = new TElFunctionCallNode(XPath);
		// Without a local part, the single name read becomes LocalPart and Prefix is emptied, so
		// GetResultLocal always switches on LocalPart.
		if (__Global.ElLength(LocalPart) > 0)
		{
			((TElFunctionCallNode)result).Prefix = Prefix;
			((TElFunctionCallNode)result).LocalPart = LocalPart;
		}
		else
		{
			((TElFunctionCallNode)result).Prefix = "";
			((TElFunctionCallNode)result).LocalPart = Prefix;
		}

		// Strips the outer parentheses and surrounding spaces. "f( )" ends up empty here and
		// yields a function node with no children.
		sQuery = TElXPathNode.CutSpaceHead(TElXPathNode.CutSpaceTail(__Global.XElCopy(sQuery, 1, __Global.ElLength(sQuery) - 2)));
		if (__Global.ElLength(sQuery) == 0)
		{
			return result;
		}

		// QStartPos and APStartPos hold the start of an open single- or double-quoted literal, or
		// -1 when outside one; ParStack and SqStack count the open ( and [ brackets.
		i = 0;
		PrevI = 0;
		QStartPos = -1;
		APStartPos = -1;
		ParStack = 0;
		SqStack = 0;

		while (i < __Global.ElLength(sQuery))
		{
			// Inside a literal only the matching closing quote is recognized, so the comma in
			// 'x,y' does not split arguments.
			if (QStartPos != -1)
			{
				if (sQuery[i] == '\'')
					QStartPos = -1;
			}
			else if (APStartPos != -1)
			{
				if (sQuery[i] == '\"')
					APStartPos = -1;
			}
			else
			{
				switch (sQuery[i])
				{
					case '\'':
					QStartPos = i;
					break;
					case '\"':
					APStartPos = i;
					break;
					case '(':
					ParStack = ParStack + 1;
					break;
					case ')':
					ParStack = ParStack - 1;
					break;
					case '[':
					SqStack = SqStack + 1;
					break;
					case ']':
					SqStack = SqStack - 1;
					break;
					case ',':
					if (i != __Global.ElLength(sQuery))
					{
						// Only a comma at bracket depth zero ends an argument; commas of nested
						// calls or predicates are left to the child parse.
						if (ParStack == 0 && SqStack == 0)
						{
							// For "a, 'x,y'" the first split yields "a", and the quoted text after
							// it becomes the last argument.
							sExpr = TElXPathNode.CutSpaceHead(TElXPathNode.CutSpaceTail(__Global.XElCopy(sQuery, PrevI, i - PrevI)));
							lpNode = TElOrExprNode.CreateNode(sExpr, XPath);
							// If any argument fails to parse, the partly built node is destroyed
							// and the whole call parse returns null.
							if (lpNode == null)
							{
								TElXPathNode.DestroyNode(result);
								result = null;
								return null;
							}

							result.m_listChilds.Add(lpNode);
							// The next argument starts just past the comma.
							PrevI = i + 1;
						}
					}
					else
					{
						TElXPathNode.DestroyNode(result);
						result = null;
						return null;
					}
					break;
				}
			}

			i++;
		}

		// Text after the last top-level comma is the final argument. A trailing comma, as in
		// "f(a,)", leaves it empty, so lpNode is null and the whole call fails.
		sExpr = __Global.XElCopy(sQuery, PrevI, i - PrevI);
		if (__Global.ElLength(sExpr) > 0)
		{
			lpNode = TElOrExprNode.CreateNode(sExpr, XPath);
		}
		else
		{
			lpNode = null;
		}

		if (lpNode == null)
		{
			TElXPathNode.DestroyNode(result);
			result = null;
			return null;
		}
		else
		{
			result.m_listChilds.Add(lpNode);
		}
		return result;
	}
	finally
	{
		// The finally block runs on every return path, including the early null returns above.
		SBUtils.__Global.ReleaseString(ref Prefix);
		SBUtils.__Global.ReleaseString(ref LocalPart);
		SBUtils.__Global.ReleaseString(ref sExpr);
	}
}

/// <summary>
/// Evaluates the call named by LocalPart. All typed outputs are reset to null first, and iType
/// tells the caller which one holds the value: 0 List, 1 Boolean, 2 Number, 3 String. Calls whose
/// argument count doesn't match their case mostly return a NaN value of the right type.
/// </summary>
public void GetResultLocal(TElXMLDOMNode Context, ArrayList InList, ref System.Int32 iType, ref ArrayList List, ref TElBoolean bBoolean, ref TElNumber nNumber, ref TElString sString)
{
	List = null;
	bBoolean = null;
	nNumber = null;
	sString = null;

	string sName = LocalPart;

	switch (sName)
	{
		// last takes the size of the incoming node list; position locates Context within that
		// list.
		case "last":
		iType = 2;
		nNumber = count_func(InList);
		break;
		case "position":
		iType = 2;
		nNumber = position_func(Context, InList);
		break;
		case "count":
		iType = 2;
		// count needs exactly one argument, which is evaluated as a node list whose only input is
		// Context; any other argument count gives a NaN number.
		if (m_listChilds.Count == 1)
		{
			ArrayList lpInList;
			ArrayList lpList;
			lpInList = new ArrayList();
			lpInList.Add(Context);
			lpList = (m_listChilds[0] as TElXPathNode).GetResultList(lpInList);
			ReleaseObject(ref lpInList);
			nNumber = count_func(lpList);
			ReleaseObject(ref lpList);
		}
		else
		{
			nNumber = new TElNumber();
			nNumber.m_bIsNaN = true;
		}

		break;
		// id produces a node list. Its argument may evaluate to any type, and lpType picks the
		// id_func overload. With an argument count other than one, List stays null.
		case "id":
		iType = 0;
		if (m_listChilds.Count == 1)
		{
			ArrayList lpInList;
			System.Int32 lpType = 0;
			ArrayList lpList = null;
			TElBoolean lpBoolean = null;
			TElNumber lpNumber = null;
			TElString lpString = null;
			lpInList = new ArrayList();
			lpInList.Add(Context);

			try
			{
				(m_listChilds[0] as TElXPathNode).GetResult(Context, lpInList, ref lpType, ref lpList, ref lpBoolean, ref lpNumber, ref lpString);
			}
			finally
			{
				ReleaseObject(ref lpInList);
			}

			if (lpType == 0)
			{
				List = id_func(Context, lpList);
				ReleaseObject(ref lpList);
			}
			else if (lpType == 1)
			{
				List = id_func(Context, lpBoolean);
				ReleaseObject(ref lpBoolean);
			}
			else if (lpType == 2)
			{
				List = id_func(Context, lpNumber);
				ReleaseObject(ref lpNumber);
			}
			else if (lpType == 3)
			{
				List = id_func(Context, lpString);
				ReleaseObject(ref lpString);
			}
		}

		break;
		// With no argument, a one-element list holding Context stands in for the node set; with
		// one argument, the node set it yields is used. Any other count leaves sString null.
		case "local-name":
		iType = 3;
		if (m_listChilds.Count == 0)
		{
			ArrayList lpInList;
			lpInList = new ArrayList();
			lpInList.Add(Context);
			sString = local_name_func(Context, lpInList);
			ReleaseObject(ref lpInList);
		}
		else if (m_listChilds.Count == 1)
		{
			ArrayList lpInList = new ArrayList();
			ArrayList lpList;

			try
			{
				lpInList.Add(Context);
				lpList = (m_listChilds[0] as TElXPathNode).GetResultList(lpInList);
				try
				{
					sString = local_name_func(Context, lpList);
				}
				finally
				{
					ReleaseObject(ref lpList);
				}
			}
			finally
			{
				ReleaseObject(ref lpInList);
			}
		}

		break;
		// Same zero-or-one-argument pattern as local-name, with the list released even if
		// evaluation throws.
		case "namespace-uri":
		iType = 3;
		if (m_listChilds.Count == 0)
		{
			ArrayList lpInList = new ArrayList();
			
			try
			{
				lpInList.Add(Context);
				sString = namespace_uri_func(Context, lpInList);
			}
			finally
			{
				ReleaseObject(ref lpInList);
			}
		}
		else if (m_listChilds.Count == 1)
		{
			ArrayList lpInList = new ArrayList();
			ArrayList lpList;

			try
			{
				lpInList.Add(Context);
				lpList = (m_listChilds[0] as TElXPathNode).GetResultList(lpInList);
				try
				{
					sString = namespace_uri_func(Context, lpList);
				}
				finally
				{
					ReleaseObject(ref lpList);
				}
			}
			finally
			{
				ReleaseObject(ref lpInList);
			}
		}

		break;
		// Same pattern again, but the argument's result list is released only if name_func returns
		// normally.
		case "name":
		iType = 3;
		if (m_listChilds.Count == 0)
		{
			ArrayList lpInList = new ArrayList();

			try
			{
				lpInList.Add(Context);
				sString = name_func(Context, lpInList);
			}
			finally
			{
				ReleaseObject(ref lpInList);
			}
		}
		else if (m_listChilds.Count == 1)
		{
			ArrayList lpInList = new ArrayList();
			ArrayList lpList;

			try
			{
				lpInList.Add(Context);
				lpList = (m_listChilds[0] as TElXPathNode).GetResultList(lpInList);
				sString = name_func(Context, lpList);
				ReleaseObject(ref lpList);
			}
			finally
			{
				ReleaseObject(ref lpInList);
			}
		}

		break;
		// The first argument may be of any type and is converted by the matching string_func
		// overload; with no argument, Context's own string value is used.
		case "string":
		iType = 3;
		if (m_listChilds.Count > 0)
		{
			ArrayList lpInList;
			System.Int32 lpType = 0;
			ArrayList lpList = null;
			TElBoolean lpBoolean = null;
			TElNumber lpNumber = null;
			TElString lpString = null;
			lpInList = new ArrayList();
			
			try
			{
				lpInList.Add(Context);
				(m_listChilds[0] as TElXPathNode).GetResult(Context, lpInList, ref lpType, ref lpList, ref lpBoolean, ref lpNumber, ref lpString);
			}
			finally
			{
				ReleaseObject(ref lpInList);
			}

			if (lpType == 0)
			{
				sString = string_func(lpList);
				ReleaseObject(ref lpList);
			}
			else if (lpType == 1)
			{
				sString = string_func(lpBoolean);
				ReleaseObject(ref lpBoolean);
			}
			else if (lpType == 2)
			{
				sString = string_func(lpNumber);
				ReleaseObject(ref lpNumber);
			}
			else if (lpType == 3)
			{
				// A string argument is copied field by field into a new TElString, so the child's
				// result can be released and the caller owns a separate object.
				sString = new TElString();
				sString.m_bIsNaN = true;
				if (lpString != null)
				{
					sString.m_sValue = lpString.m_sValue;
					sString.m_bIsNaN = lpString.m_bIsNaN;
					ReleaseObject(ref lpString);
				}
			}
		}
		else
		{
			sString = string_func(Context);
		}

		break;
		// concat needs at least two arguments. Each one is evaluated against the caller's Context
		// and InList rather than a one-node list, and null results are left out.
		case "concat":
		iType = 3;
		if (m_listChilds.Count > 1)
		{
			ArrayList lpArgs = new ArrayList();
			TElString lpString;

			try
			{
				for (int i = 0; i < m_listChilds.Count; i++)
				{
					lpString = (m_listChilds[i] as TElXPathNode).GetResultString(Context, InList);

					if (lpString != null)
					{
						lpArgs.Add((m_listChilds[i] as TElXPathNode).GetResultString(Context, InList));
					}
				}

				sString = concat_func(lpArgs);
				// The argument strings are freed once concat_func has built its result, then the
				// list holding them is released.
				for (int i = 0; i < lpArgs.Count; i++)
				{
					(lpArgs[i] as TElString).Free();
				}
			}
			finally
			{
				ReleaseObject(ref lpArgs);
			}
		}
		else
		{
			sString = new TElString();
			sString.m_bIsNaN = true;
		}

		break;
		// Takes two string arguments and gives a boolean; with fewer than two the result is a NaN
		// boolean, and arguments beyond the second are not read.
		case "starts-with":
		iType = 1;
		if (m_listChilds.Count > 1)
		{
			TElString pstr1;
			TElString pstr2;

			pstr1 = (m_listChilds[0] as TElXPathNode).GetResultString(Context, List);
			pstr2 = (m_listChilds[1] as TElXPathNode).GetResultString(Context, List);
			bBoolean = starts_with_func(pstr1, pstr2);
			ReleaseObject(ref pstr1);
			ReleaseObject(ref pstr2);
		}
		else
		{
			bBoolean = new TElBoolean();
			bBoolean.m_bIsNaN = true;
		}

		break;
		case "contains":
		iType = 1;
		if (m_listChilds.Count > 1)
		{
			TElString pstr1;
			TElString pstr2;

			pstr1 = (m_listChilds[0] as TElXPathNode).GetResultString(Context, List);
			pstr2 = (m_listChilds[1] as TElXPathNode).GetResultString(Context, List);
			bBoolean = contains_func(pstr1, pstr2);
			ReleaseObject(ref pstr1);
			ReleaseObject(ref pstr2);
		}
		else
		{
			bBoolean = new TElBoolean();
			bBoolean.m_bIsNaN = true;
		}

		break;
		// substring-before and substring-after follow the same two-string pattern but return a
		// string.
		case "substring-before":
		iType = 3;
		if (m_listChilds.Count > 1)
		{
			TElString pstr1;
			TElString pstr2;

			pstr1 = (m_listChilds[0] as TElXPathNode).GetResultString(Context, List);
			pstr2 = (m_listChilds[1] as TElXPathNode).GetResultString(Context, List);
			sString = substring_before_func(pstr1, pstr2);
			ReleaseObject(ref pstr1);
			ReleaseObject(ref pstr2);
		}
		else
		{
			sString = new TElString();
			sString.m_bIsNaN = true;
		}

		break;
		case "substring-after":
		iType = 3;
		if (m_listChilds.Count > 1)
		{
			TElString pstr1;
			TElString pstr2;

			pstr1 = (m_listChilds[0] as TElXPathNode).GetResultString(Context, List);
			pstr2 = (m_listChilds[1] as TElXPathNode).GetResultString(Context, List);
			sString = substring_after_func(pstr1, pstr2);
			ReleaseObject(ref pstr1);
			ReleaseObject(ref pstr2);
		}
		else
		{
			sString = new TElString();
			sString.m_bIsNaN = true;
		}

		break;
		// The third argument is optional; when it is absent pnum2 stays null and substring_func
		// receives that null.
		case "substring":
		iType = 3;
		if (m_listChilds.Count > 1)
		{
			TElString pstr;
			TElNumber pnum1;
			TElNumber pnum2;

			pstr = (m_listChilds[0] as TElXPathNode).GetResultString(Context, List);
			pnum1 = (m_listChilds[1] as TElXPathNode).GetResultNumber(Context, List);
			pnum2 = null;

			if (m_listChilds.Count > 2)
			{
				pnum2 = (m_listChilds[2] as TElXPathNode).GetResultNumber(Context, List);
			}

			sString = substring_func(pstr, pnum1, pnum2);
			ReleaseObject(ref pstr);
			ReleaseObject(ref pnum1);
			ReleaseObject(ref pnum2);
		}
		else
		{
			sString = new TElString();
			sString.m_bIsNaN = true;
		}

		break;
		// string-length and normalize-space fall back to Context's string value when called
		// without an argument.
		case "string-length":
		{
			iType = 2;
			TElString pstr;
			if (m_listChilds.Count > 0)
			{
				pstr = (m_listChilds[0] as TElXPathNode).GetResultString(Context, List);
			}
			else
			{
				pstr = string_func(Context);
			}

			nNumber = string_length_func(Context, pstr);
			ReleaseObject(ref pstr);
		}
		break;
		case "normalize-space":
		{
			iType = 3;
			TElString pstr;
			if (m_listChilds.Count > 0)
			{
				pstr = (m_listChilds[0] as TElXPathNode).GetResultString(Context, List);
			}
			else
			{
				pstr = string_func(Context);
			}

			sString = normalize_space_func(Context, pstr);
			ReleaseObject(ref pstr);
		}
		break;
		// translate needs three string arguments; with fewer the result is a NaN string.
		case "translate":
		iType = 3;
		if (m_listChilds.Count > 2)
		{
			TElString pstr1;
			TElString pstr2;
			TElString pstr3;

			pstr1 = (m_listChilds[0] as TElXPathNode).GetResultString(Context, List);
			pstr2 = (m_listChilds[1] as TElXPathNode).GetResultString(Context, List);
			pstr3 = (m_listChilds[2] as TElXPathNode).GetResultString(Context, List);
			sString = translate_func(pstr1, pstr2, pstr3);
			ReleaseObject(ref pstr1);
			ReleaseObject(ref pstr2);
			ReleaseObject(ref pstr3);
		}
		else
		{
			sString = new TElString();
			sString.m_bIsNaN = true;
		}

		break;
		// A boolean argument is copied into a new object, other types are converted by
		// boolean_func, and with no argument Context itself is converted.
		case "boolean":
		iType = 1;
		if (m_listChilds.Count > 0)
		{
			ArrayList lpInList;
			System.Int32 lpType = 0;
			ArrayList lpList = null;
			TElBoolean lpBoolean = null;
			TElNumber lpNumber = null;
			TElString lpString = null;
			lpInList = new ArrayList();
			
			try
			{
				lpInList.Add(Context);
				(m_listChilds[0] as TElXPathNode).GetResult(Context, lpInList, ref lpType, ref lpList, ref lpBoolean, ref lpNumber, ref lpString);
			}
			finally
			{
				ReleaseObject(ref lpInList);
			}

			if (lpType == 0)
			{
				bBoolean = boolean_func(lpList);
				ReleaseObject(ref lpList);
			}
			else if (lpType == 1)
			{
				bBoolean = new TElBoolean();
				bBoolean.m_bIsNaN = true;
				if (lpBoolean != null)
				{
					bBoolean.m_bValue = lpBoolean.m_bValue;
					bBoolean.m_bIsNaN = lpBoolean.m_bIsNaN;
					ReleaseObject(ref lpBoolean);
				}
			}
			else if (lpType == 2)
			{
				bBoolean = boolean_func(lpNumber);
				ReleaseObject(ref lpNumber);
			}
			else if (lpType == 3)
			{
				bBoolean = boolean_func(lpString);
				ReleaseObject(ref lpString);
			}
		}
		else
		{
			bBoolean = boolean_func(Context);
		}

		break;
		// not evaluates its first argument as a boolean in the caller's context and flips m_bValue
		// in place, leaving the NaN flag as the child set it.
		case "not":
		iType = 1;
		if (m_listChilds.Count > 0)
		{
			bBoolean = (m_listChilds[0] as TElXPathNode).GetResultBoolean(Context, InList);
			bBoolean.m_bValue = !bBoolean.m_bValue;
		}
		else
		{
			bBoolean = new TElBoolean();
			bBoolean.m_bIsNaN = true;
		}

		break;
		// true and false take no arguments; any children are ignored.
		case "true":
		iType = 1;
		bBoolean = true_func();
		break;
		case "false":
		iType = 1;
		bBoolean = false_func();
		break;
		case "lang":
		iType = 1;
		if (m_listChilds.Count > 0)
		{
			TElString pstr;

			pstr = (m_listChilds[0] as TElXPathNode).GetResultString(Context, List);
			bBoolean = lang_func(Context, pstr);
			ReleaseObject(ref pstr);
		}
		else
		{
			bBoolean = new TElBoolean();
			bBoolean.m_bIsNaN = true;
		}

		break;
		// A number argument is copied field by field (integer part, fraction, sign and NaN flag);
		// other types go through number_func, and with no argument Context is converted.
		case "number":
		iType = 2;
		if (m_listChilds.Count > 0)
		{
			ArrayList lpInList;
			System.Int32 lpType = 0;
			ArrayList lpList = null;
			TElBoolean lpBoolean = null;
			TElNumber lpNumber = null;
			TElString lpString = null;
			lpInList = new ArrayList();
			lpInList.Add(Context);

			try
			{
				(m_listChilds[0] as TElXPathNode).GetResult(Context, lpInList, ref lpType, ref lpList, ref lpBoolean, ref lpNumber, ref lpString);
			}
			finally
			{
				ReleaseObject(ref lpInList);
			}

			if (lpType == 0)
			{
				nNumber = number_func(lpList);
				ReleaseObject(ref lpList);
			}
			else if (lpType == 1)
			{
				nNumber = number_func(lpBoolean);
				ReleaseObject(ref lpBoolean);
			}
			else if (lpType == 2)
			{
				nNumber = new TElNumber();
				nNumber.m_bIsNaN = true;
				if (lpNumber != null)
				{
					nNumber.m_sInt = lpNumber.m_sInt;
					nNumber.m_sFraction = lpNumber.m_sFraction;
					nNumber.m_bIsNegatif = lpNumber.m_bIsNegatif;
					nNumber.m_bIsNaN = lpNumber.m_bIsNaN;
					ReleaseObject(ref lpNumber);
				}
			}
			else if (lpType == 3)
			{
				nNumber = number_func(lpString);
				ReleaseObject(ref lpString);
			}
		}
		else
		{
			nNumber = number_func(Context);
		}

		break;
		// sum evaluates its argument as a node list whose only input is Context; with no argument
		// the result is NaN.
		case "sum":
		iType = 2;
		if (m_listChilds.Count > 0)
		{
			ArrayList lpInList = new ArrayList();
			ArrayList lpList;

			try
			{
				lpInList.Add(Context);
				lpList = (m_listChilds[0] as TElXPathNode).GetResultList(lpInList);
			}
			finally
			{
				ReleaseObject(ref lpInList);
			}

			nNumber = sum_func(lpList);
			ReleaseObject(ref lpList);
		}
		else
		{
			nNumber = new TElNumber();
			nNumber.m_bIsNaN = true;
		}

		break;
		// floor, ceiling and round each read one numeric argument and return NaN without one.
		case "floor":
		iType = 2;
		if (m_listChilds.Count > 0)
		{
			TElNumber pnum;

			pnum = (m_listChilds[0] as TElXPathNode).GetResultNumber(Context, List);
			nNumber = floor_func(pnum);
			ReleaseObject(ref pnum);
		}
		else
		{
			nNumber = new TElNumber();
			nNumber.m_bIsNaN = true;
		}

		break;
		case "ceiling":
		iType = 2;
		if (m_listChilds.Count > 0)
		{
			TElNumber pnum;

			pnum = (m_listChilds[0] as TElXPathNode).GetResultNumber(Context, List);
			nNumber = ceiling_func(pnum);
			ReleaseObject(ref pnum);
		}
		else
		{
			nNumber = new TElNumber();
			nNumber.m_bIsNaN = true;
		}

		break;
		case "round":
		iType = 2;
		if (m_listChilds.Count > 0)
		{
			TElNumber pnum;

			pnum = (m_listChilds[0] as TElXPathNode).GetResultNumber(Context, List);
			nNumber = round_func(pnum);
			ReleaseObject(ref pnum);
		}
		else
		{
			nNumber = new TElNumber();
			nNumber.m_bIsNaN = true;
		}

		break;

		// Unknown names go to FOnCustomFunction with this node and the name, and the handler fills
		// List. With no handler, iType is unchanged and every output stays null.
		default:
		if (m_XPath.FOnCustomFunction != null)
		{
			iType = 0;
			m_XPath.FOnCustomFunction(this, sName, ref List);
		}

		break;
	}

	SBUtils.__Global.ReleaseString(ref sName);
}

/// <summary>
/// Bridges a typed variable to FreeAndNil, which takes a ref object; whatever FreeAndNil leaves in
/// lpObj is cast back into the caller's variable.
/// </summary>
private static void ReleaseObject<T>(ref T Obj) where T : class
{
	object lpObj = Obj;
	SBUtils.__Global.FreeAndNil(ref lpObj);
	Obj = (T)lpObj;
}
}

} // namespace SBXMLPath

namespace SBXMLPath
{
	

/// <summary>
/// m_listChilds alternates operand nodes and boxed short operator codes: [operand, op, operand,
/// ...]. An expression with no top-level + or - never becomes this node, because CreateNode returns
/// the lone operand itself.
/// </summary>
public class TElAdditiveExprNode : TElXPathNode
{


	public TElAdditiveExprNode(TElXPath XPath) : base(XPath)
	{
		m_iNodeType = 13;
	}
	public override void Destroy()
	{
System.Int32 i;

		// Stepping by two visits only the operand nodes; the odd slots hold shorts and have
		// nothing to destroy.
		for(i = 0; i < m_listChilds.Count; i+=2)
		{
			TElXPathNode.DestroyNode(m_listChilds[i] as TElXPathNode);
		}

		m_listChilds.Clear();
		base.Destroy();
	}

	/// <summary>
	/// Splits at top-level plus and minus signs. "a + b - 3" becomes children [a, 1, b, 2, 3], with
	/// 1 for plus and 2 for minus.
	/// </summary>
	public static TElXPathNode CreateNode(string sQuery, TElXPath XPath)
{
TElXPathNode result = null;
System.Int32 i , PrevI, ParStack, SqStack;
int QStartPos;
int APStartPos;
TElXPathNode lpNode;

	PrevI = 0;
	QStartPos = -1;
	APStartPos = -1;
	ParStack = 0;
	SqStack = 0;

	result = null;
	for (i = 0; i <= __Global.ElLength(sQuery)-1; i++)
	{
		if (QStartPos != -1)
		{
			if (sQuery[i] == '\'')
				QStartPos = -1;
		}
		else if (APStartPos != -1)
		{
			if (sQuery[i] == '\"')
				APStartPos = -1;
		}
		else
		switch (sQuery[i])
		{
			case '\'':
			QStartPos = i;
			break;
			case '\"':
			APStartPos = i;
			break;
			case '(':
			ParStack = ParStack + 1;
			break;
			case ')':
			ParStack = ParStack - 1;
			break;
			case '[':
			SqStack = SqStack + 1;
			break;
			case ']':
			SqStack = SqStack - 1;
			break;
			case '+':
			case '-':
			// i - PrevI + 1 > 1 requires at least one character since the last split, so a sign at
			// the very start, as in "-x", does not split.
			if (i - PrevI + 1 > 1 && i < __Global.ElLength(sQuery) && ParStack == 0 && SqStack == 0)
			{
				// A minus counts as an operator only after a space or ")": "a-b" stays one piece,
				// while "a - b" and "f()-1" split. The continue moves on to the next character
				// without moving PrevI.
				if (sQuery[i] == '-' && (sQuery[i - 1] != ' ' && !(sQuery[i - 1] == ')')))
					continue;
				string pstr = TElXPathNode.CutSpaceHead(TElXPathNode.CutSpaceTail(__Global.XElCopy(sQuery, PrevI, i - PrevI)));
				// A minus with only spaces before it is a sign, not an operator. In "a + -b" the
				// split happens at "+", and at "-" the trimmed text since the split is empty, so
				// "-b" stays together as the next operand.
				if (sQuery[i] == '-' && __Global.ElLength(pstr) == 0)
					continue;
				// The node is created only at the first real split.
				if (result == null)
					result = new TElAdditiveExprNode(XPath);
				lpNode = TElMultiplicativeExprNode.CreateNode(pstr, XPath);
				if (lpNode == null)
				{
					TElXPathNode.DestroyNode(result);
					result = null;
					return result;
				}
				result.m_listChilds.Add(lpNode);

				if (sQuery[i] == '+')
				{
					result.m_listChilds.Add((short)1);
				}
				else
				{
					result.m_listChilds.Add((short)2);
				}

				PrevI = i + 1;
			}

			break;
		}
	}

	// Whatever remains after the last split is the final operand. If no split happened, the
	// multiplicative node is returned directly.
	string pstr2 = TElXPathNode.CutSpaceHead(__Global.XElCopy(sQuery, PrevI, i - PrevI));
	lpNode = TElMultiplicativeExprNode.CreateNode(pstr2, XPath);
	if (lpNode == null)
	{
		TElXPathNode.DestroyNode(result);
		result = null;
		return result;
	}
	if (result != null)
	{
		result.m_listChilds.Add(lpNode);
	}
	else
	{
		result = lpNode;
	}

	SBUtils.__Global.ReleaseString(ref pstr2);

	return result;
}

	/// <summary>
	/// Evaluates the first operand, then applies each operator and operand pair in order. For "10 -
	/// 3 + 2", stored as [10, 2, 3, 1, 2], the running value is 10, then 7, then 9. Operands are
	/// evaluated with the caller's List as given.
	/// </summary>
	public TElNumber GetResNumber(TElXMLDOMNode Context, ArrayList List)
{
System.Int32 i;
System.Int32 iType = 0;
ArrayList lpList = null;
TElBoolean lpBoolean = null;
TElNumber lpNumber = null;
TElString lpString = null;
TElNumber lpNum;

lpNum = new TElNumber();
lpNum.m_bIsNaN = false;

(m_listChilds[0] as TElXPathNode).GetResult(Context, List, ref iType, ref lpList, ref lpBoolean, ref lpNumber, ref lpString);

// When iType is 2, lpNumber is the child's own number; other types are converted by the matching
// number_func overload.
if (iType == 0)
	lpNumber = number_func(lpList);
else if (iType == 1)
	lpNumber = number_func(lpBoolean);
else if (iType == 3)
	lpNumber = number_func(lpString);

if (lpNumber.IsNaN())
{
	lpNum.m_bIsNaN = true;
}
else
{
	// The value is copied into lpNum with SetReal, so the operand objects can be released right
	// after.
	lpNum.SetReal(lpNumber.GetReal());
}


ReleaseObject(ref lpList);
ReleaseObject(ref lpBoolean);
ReleaseObject(ref lpNumber);
ReleaseObject(ref lpString);

if (lpNum.IsNaN())
	return lpNum;

// i visits the operator slots 1, 3, 5 and so on, and i + 1 is the operand that follows each; with
// five entries, i takes the values 1 and 3.
for (i = 1; i <= m_listChilds.Count - 2; i+=2)
{
	(m_listChilds[i + 1] as TElXPathNode).GetResult(Context, List, ref iType, ref lpList, ref lpBoolean, ref lpNumber, ref lpString);

	if (iType == 0)
		lpNumber = number_func(lpList);
	else if (iType == 1)
		lpNumber = number_func(lpBoolean);
	else if (iType == 3)
		lpNumber = number_func(lpString);

	if (lpNumber.IsNaN())
	{
		lpNum.m_bIsNaN = true;
	}
	else if((short)m_listChilds[i] == 1)
	{
		lpNum.SetReal(lpNum.GetReal() + lpNumber.GetReal());
	}
	else if((short)m_listChilds[i] == 2)
	{
		lpNum.SetReal(lpNum.GetReal() - lpNumber.GetReal());
	}
	else
		lpNum.m_bIsNaN = true;

	ReleaseObject(ref lpList);
	ReleaseObject(ref lpBoolean);
	ReleaseObject(ref lpNumber);
	ReleaseObject(ref lpString);

	// Once the running value is NaN, the remaining operands are not evaluated.
	if (lpNum.IsNaN())
		break;
}

	return lpNum;
}

	/// <summary>
	/// Same helper as in the function-call node: passes the typed variable to FreeAndNil and stores
	/// back what it leaves.
	/// </summary>
	private static void ReleaseObject<T>(ref T Obj) where T : class
	{
		object lpObj = Obj;
		SBUtils.__Global.FreeAndNil(ref lpObj);
		Obj = (T)lpObj;
	}
}
} // namespace SBXMLPath
