using System;
using SBXMLDefs;
using SBBaseClasses;
using SBLists;
using SBRandom;
using SBStrUtils;
using SBUtils;
using SBXMLCore;
using SBXMLUtils;
using System.IO;
using SBSimpleBaseClasses;
using SBStringList;
using SBXMLPath;
using SBDumper;
using SBEncoding;

// The XPath unit (SBXMLPath) that stood at the end of SBWinAzureDataStorage/SBWinAzureDataStorageImpl.cs, moved here unchanged.
namespace SBXMLPath
{
	public class TElXPath: TSBDisposableBase
	{
		protected internal TElXMLNamespaceMap m_NSList;

		protected internal TElXMLVarMap m_VarMap;

		protected internal TSBXPathCustomFunctionEvent FOnCustomFunction;

		protected internal TElXPathNode SyntacticAnalyser(string XPathQuery)
		{
			int i, iPosStringValLiteral, iPosStringValLiteral2;
			TElXPathNode result = null;
			iPosStringValLiteral = -1;
			iPosStringValLiteral2 = -1;
            int LoopCount = __Global.ElLength(XPathQuery) - 1;

            
			// Quote tracking: while inside a '...' or "..." literal the other quote kind is
			// ignored and whitespace is left as is; outside literals, tab, CR and LF are each
			// turned into a space, so the query keeps its length and character positions.
			for (i = 0; i <= LoopCount; i++)
			{
				if (iPosStringValLiteral != -1)
				{
					if (XPathQuery[i] == '\'')
						iPosStringValLiteral = -1;
				}
				else if (iPosStringValLiteral2 != -1)
				{
					if (XPathQuery[i] == '\"')
						iPosStringValLiteral2 = -1;
				}
				else if (XPathQuery[i] == '\'')
					iPosStringValLiteral = i;
				else if (XPathQuery[i] == '\"')
					iPosStringValLiteral2 = i;
				else if (XPathQuery[i] == 9 || XPathQuery[i] == 13 || XPathQuery[i] == 10)
					__Global.XElSetChar(ref XPathQuery, i, ' ');

			}

			try
			{
				// A parse failure is passed to DefaultExceptionHandler; if it does not ask for a
				// rethrow, the result stays null and ProcessQuery adds nothing to the output list.
				result = TElUnionExprNode.CreateNode(XPathQuery, this);
			}
			catch (Exception E)
			{
				if (SBBaseClasses.__Global.DefaultExceptionHandler(E, ""))
					throw;
			}
			return result;
		}

		protected internal ArrayList LexicalAnalyser(TElXPathNode XPathTree, TElXMLDOMNode ContextNode)
		{
			ArrayList result = new ArrayList();
			try
			{
				result.Add(ContextNode);
				// The seed list holds only the context node. The finally block below frees this
				// seed list even on the success path, so the returned list must be a different
				// ArrayList from the one passed in.
				return XPathTree.GetResultList(result);
			}
			finally
			{
				object oo1 = result;

				SBUtils.__Global.FreeAndNil(ref oo1);

				result = (ArrayList)oo1;


			}
		}

		protected internal string FindNamespace(string sNodeTestNamePrefix)
		{
			string result = "";
			if (m_NSList != null)
				result = m_NSList.FindNamespace(sNodeTestNamePrefix);
			return result;


		}

		protected internal string FindNamespace(string sNodeTestNamePrefix, TElXMLDOMNode LookInNode)
		{
			TElXMLDOMElement Node;
			int i;
			string result = "";
			if (m_NSList != null)
				result = m_NSList.FindNamespace(sNodeTestNamePrefix);

            
			// The namespace map is checked first. Only when it gives "" and LookInNode is an
			// element (NodeType 1) are that element's own xmlns:prefix attributes searched, and
			// the first match wins. Ancestor elements are never searched.
			if (result == "" && LookInNode != null && LookInNode.NodeType == 1)
			{
				Node = LookInNode as TElXMLDOMElement;

                int LoopCount = Node.Attributes.Count - 1;
                for (i = 0; i <= LoopCount; i++)
				{
					if (Node.Attributes[i].Prefix == "xmlns" && Node.Attributes[i].LocalName == sNodeTestNamePrefix)
					{
						result = Node.Attributes[i].NodeValue;
						break;
					}
				}
			}
			return result;


		}

		protected internal object GetVariableValue(string VarName)
		{
			object result = null;
			if (m_VarMap != null)
				result = m_VarMap.GetValue(VarName);
			return result;


		}

		public override void Destroy()
		{
			m_NSList = null;
			m_VarMap = null;
			base.Destroy();
		}

		public void ProcessQuery(string XPathQuery, TElXMLNodeSet List, TElXMLDOMNode Node, TElXMLNamespaceMap NSList, TElXMLVarMap VarMap = null)
		{
            TElXPath Self = this;
			// The namespace map and variable map stay attached to this instance after the query
			// ends and are only dropped by Destroy; a later call replaces them.
			m_NSList = NSList;
			m_VarMap = VarMap;
			TElXPathNode XPathTree;
			ArrayList Results = null;
			XPathTree = Self.SyntacticAnalyser(XPathQuery);

			if (XPathTree != null)
				Results = Self.LexicalAnalyser(XPathTree, Node);
			if (Results != null)
			{
				TElXMLDOMNode Item;
                int LoopCount = Results.Count - 1;
                for (int i = 0; i <= LoopCount; i++)
				{
                    Item = (TElXMLDOMNode)Results[i];

					// Compound text results are split into their parts by AppendTo; every other
					// node is added to List as it is.
					if (Item.NodeType == __Global.ntXPathCompoundText)
						(Item as TElXPathCompoundTextNode).AppendTo(List);
					else
						List.Add(Item);

				}

                object oo1 = Results;

                SBUtils.__Global.FreeAndNil(ref oo1);

                Results = (ArrayList)oo1;


            }
			// The parse tree is released on every path that returns normally, including when
			// parsing gave null or the evaluation returned no list.
			TElXPathNode.DestroyNode(XPathTree);
		}

		public event TSBXPathCustomFunctionEvent OnCustomFunction
		{
			add
			{
				FOnCustomFunction = Delegate.Combine(FOnCustomFunction, value) as TSBXPathCustomFunctionEvent;
			}
			remove
			{
				FOnCustomFunction = Delegate.Remove(FOnCustomFunction, value) as TSBXPathCustomFunctionEvent;
			}
		}
	}

	public class TElXMLVarMap: TSBDisposableBase
	{
		protected internal ArrayList FNames;

		protected internal ArrayList FValues;

		public TElXMLVarMap()
		{
			FNames = new ArrayList();
			FValues = new ArrayList();
		}

		public override void Destroy()
		{
			TElXMLVarMap Self = this;

			Self.Clear();

			object oo1 = FNames;

			SBUtils.__Global.FreeAndNil(ref oo1);

			FNames = (ArrayList)oo1;

			oo1 = FValues;

			SBUtils.__Global.FreeAndNil(ref oo1);

			FValues = (ArrayList)oo1;

			base.Destroy();
		}

		public void Add(string VarName, object Value)
		{
			// Only node sets, booleans, numbers and strings are accepted; null is rejected before
			// any lookup is done.
			if (Value == null || !(Value is TElXMLNodeSet || Value is TElBoolean || Value is TElNumber || Value is TElString))
				throw new EElXMLPathError(725083, "Incorrect value");

            
			int i;
            int LoopCount = FNames.Count - 1;
            for (i = 0; i <= LoopCount; i++)
			{
                // Names are compared with ordinal equality, so lookup is case-sensitive. A
                // duplicate name replaces the value in place and keeps its slot, and the old value
                // is disposed first.
                if (((string)FNames[i]) == VarName)
				{
					// Ownership: the map disposes the values it holds, so the caller must not keep
					// using a value after replacing it, deleting it or clearing the map.
					if (FValues[i] is IDisposable)
						(FValues[i] as IDisposable).Dispose();

					FValues[i] = Value;
					return;
				}

			}

			FNames.Add(VarName);
			FValues.Add(Value);
		}

		public void AddNodeList(string VarName, TElXMLNodeSet Value)
		{
			TElXMLVarMap Self = this;
			Self.Add(VarName, Value);
		}

		public void AddBoolean(string VarName, bool Value)
		{
			TElXMLVarMap Self = this;
			TElBoolean _val = new TElBoolean();

			_val.m_bValue = Value;
			_val.m_bIsNaN = false;
			Self.Add(VarName, _val);
		}

		public void AddNumber(string VarName, double Value)
		{
			TElXMLVarMap Self = this;
			TElNumber _val = new TElNumber();

			_val.SetReal(Value);
			_val.m_bIsNaN = false;
			Self.Add(VarName, _val);
		}

		public void AddString(string VarName, string Value)
		{
			TElXMLVarMap Self = this;
			TElString _val = new TElString();

			_val.m_sValue = Value;
			_val.m_bIsNaN = false;
			Self.Add(VarName, _val);
		}

		public void Clear()
		{
            int i;
            int LoopCount = FValues.Count - 1;
            for (i = 0; i <= LoopCount; i++)
			{
				if (FValues[i] is IDisposable)
					(FValues[i] as IDisposable).Dispose();
				FValues[i] = null;
			}
			FValues.Clear();
			FNames.Clear();
		}

		public void Delete(string VarName)
		{
			int i;
            int LoopCount = FNames.Count - 1;
            for (i = 0; i <= LoopCount; i++)
			{
                if (((string)FNames[i]) == VarName)
				{
					if (FValues[i] is IDisposable)
						(FValues[i] as IDisposable).Dispose();

					// FValues and FNames are parallel lists; they must be removed from at the same
					// index to stay aligned.
					FValues.RemoveAt(i);
					FNames.RemoveAt(i);
					// Names are unique, because Add replaces an existing entry, so stopping at the
					// first match is enough.
					break;
				}

			}
		}

		public object GetValue(string VarName)
		{
			int i;
			object result = null;
            int LoopCount = FNames.Count - 1;
            for (i = 0; i <= LoopCount; i++)
			{
                if (((string)FNames[i]) == VarName)
				{
					result = FValues[i];
					break;
				}

			}
			return result;
		}
	}

    public class __Global
    {
        
		// Predefined Path Node Types
        	
		public const short pntUnknown = 1;
        
        	
		public const short pntUnionExpr = 2;
        
        	
		public const short pntPathExpr = 3;
        
        	
		public const short pntFilterExpr = 4;
        
        	
		public const short pntAbsoluteLocationPath = 5;
        
        	
		public const short pntRelativeLocationPath = 6;
        
        	
		public const short pntStep = 7;
        
        	
		public const short pntPredicate = 8;
        
        	
		public const short pntOrExpr = 9;
        
        	
		public const short pntAndExpr = 10;
        
        	
		public const short pntEqualityExpr = 11;
        
        	
		public const short pntRelationalExpr = 12;
        
        	
		public const short pntAdditiveExpr = 13;
        
        	
		public const short pntMultiplicativeExpr = 14;
        
        	
		public const short pntUnaryExpr = 15;
        
        	
		public const short pntPrimaryExpr = 16;
        
        	
		public const short pntVariableReference = 17;
        
        	
		public const short pntLiteral = 18;
        
        	
		public const short pntNumber = 19;
        
        	
		public const short pntFunctionCall = 20;
        
       
	    // Predefined Path Axis Type
        
		public const short atAncestor = 1;
        
        	
		public const short atAncestor_or_self = 2;
        
        	
		public const short atAttribute = 3;
        
        	
		public const short atChild = 4;
        
        	
		public const short atDescendant = 5;
        
        	
		public const short atDescendant_or_self = 6;
        
        	
		public const short atFollowing = 7;
        
        	
		public const short atFollowing_sibling = 8;
        
        	
		public const short atNamespace = 9;
        
        	
		public const short atParent = 10;
        
        	
		public const short atPreceding = 11;
        
        	
		public const short atPreceding_sibling = 12;
        
        	
		public const short atSelf = 13;
        
       
	    // Predefined Path Node Test Type
        
		public const short ntNameTest = 1;
        
        	
		public const short ntNodeTypeComent = 2;
        
        	
		public const short ntNodeTypeText = 3;
        
        	
		public const short ntNodeTypeProcessingInstruction = 4;
        
        	
		public const short ntNodeTypeNode = 5;
        
       
	    // Predefined Path Expression Comparer Type
        
		public const short eetEqual = 1;
        
        	
		public const short eetUnequal = 2;
        
       
	    // Predefined Path Relational Expression Comparer Type
        
		public const short retLess = 1;
        
        	
		public const short retAdvance = 2;
        
        	
		public const short retLessOrEqual = 3;
        
        	
		public const short retAdvanceOrEqual = 4;
        
       
	    // Predefined Path Additive Expression Arithmetic Type
        
		public const short aetAdd = 1;
        
        	
		public const short retSub = 2;
        
       
	    // Predefined Path. Multiplicative Expression Math Type 
        
		public const short metMul = 1;
        
        	
		public const short metDiv = 2;
        
        	
		public const short metMod = 3;
        
       
        // XML Component Errors

		internal const string SXMLIncorrectValue = "Incorrect value";
        
        	
		internal const string SXMLInvalidNodeType = "Invalid node type";
        
		/// <summary>
		/// This node type value marks compound text results, which ProcessQuery splits before
		/// adding them to the output.
		/// </summary>
		internal const int ntXPathCompoundText = 65539;

        
        	
        internal static int XElPos(string SubStr, string Str)
        {
            int result = SBStrUtils.__Global.StringIndexOf(Str, SubStr);

            return result;


        }

        internal static int ElLength(string Str)
        {
            int result;
            // A null string counts as length 0, so SyntacticAnalyser runs no loop passes for a
            // null query.
            if (Str == null)
                result = 0;
            else
                result = Str.Length;

            return result;


        }
        internal static string XElCopy(string Str, int iStart, int iLength)
        {
            string result = SBStrUtils.__Global.StringSubstring(Str, iStart, iLength);
            return result;


        }

        
        internal static void XElSetChar(ref string Str, int iPos, char Value)
        {
            // Strings are immutable, so the character is replaced by building a new string, which
            // keeps the length the same. iPos must be inside the string.
            Str = Str.Remove(iPos, 1).Insert(iPos, new string(Value, 1));

        }
        
        internal static string XGetNodeValue(TElXMLDOMNode Node)
        {
            
            string result;
            // For an element (NodeType 1) the text is collected from its content; for other nodes
            // NodeValue is returned as is.
            if (Node.NodeType == 1)
            {
                result = SBXMLUtils.__Global.GetTextFromXMLElement(Node as TElXMLDOMElement);
                
            }
            else
                result = Node.NodeValue;

            return result;
		}
	}
    
    public class Unit: __Global
	{
	}
}
