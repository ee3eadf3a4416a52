/*
 * An XPath tree node for a numeric literal. CreateNode accepts only digits with at most one dot,
 * and any other text makes it return null. GetResNumber hands out a separate copy of the parsed
 * value.
 */
using System;
using SBUtils;
using SBStrUtils;
using SBArrayUtils;
using SBSystem;
using SBB64;
using SBBaseClasses;
using SBTypes;
using SBLists;
using SBXMLDefs;
using SBXMLCore;
using static SBUtils.__Global;


namespace SBXMLPath 
{
	public class TElNumberNode	: TElXPathNode
{
	internal TElNumber Number;
	
	
	public TElNumberNode(TElXPath XPath)
		: base(XPath)
	{
		m_iNodeType = TXPATH_NODE_TYPE.xnt_Number;
		Number = new TElNumber();
	}

	public override void Destroy()
	{
		object tmpObj;
		tmpObj = Number;
		FreeAndNil(ref tmpObj);
		Number = (TElNumber)tmpObj;
		base.Destroy();
	}
	
	
	public static TElXPathNode CreateNode(String sQuery, TElXPath XPath)
	{
		
		int i;
		String sInt;
		String sFraction;
		bool bHasDot;
		
		TElXPathNode Result = null;

		if (__Global.ElLength(sQuery) == 0)
			return Result;
		bHasDot = false;
		sInt = "";
		sFraction = "";
        
		// Digits collect in sFraction until a dot arrives, then move to sInt; "12.5" ends with
		// sInt "12" and sFraction "5", and ".5" gives an empty integer part.
		for (i = 0; i <= __Global.ElLength(sQuery) - 1; ++i)
		{
			if (sQuery[i] == '.' )
			{
				// A second dot rejects the literal.
				if (bHasDot)
					return Result;
				bHasDot = true;
				sInt = sFraction;
				sFraction = "";
			}
			else 
                if (IsDigit(sQuery[i]))
				sFraction = sFraction + new String(sQuery[i],1);
			else 
                return Result;
		}
		
		// A trailing dot such as "12." is rejected because no digits follow it.
		if (bHasDot && __Global.ElLength(sFraction) == 0)
			return Result;
		

		// Without a dot, every digit collected belongs to the integer part: "12" gives sInt "12".
		if (bHasDot != true)
		{
			sInt = sFraction;
			sFraction = "";
		}
		
		Result = new TElNumberNode(XPath);
		((Result as TElNumberNode).Number).m_sInt = sInt;
		((Result as TElNumberNode).Number).m_sFraction = sFraction;
		((Result as TElNumberNode).Number).m_bIsNaN = false;
        
		ReleaseString(ref sInt);
		ReleaseString(ref sFraction);
        
		return Result;

	}
	
	public TElNumber GetResNumber()
	{
		// A new TElNumber with copied fields, so the caller's object is separate from this node's
		// Number.
		TElNumber Result = new TElNumber();
		
		Result.m_sInt = Number.m_sInt;
		Result.m_sFraction = Number.m_sFraction;
		Result.m_bIsNaN = Number.m_bIsNaN;
		Result.m_bIsNegatif = Number.m_bIsNegatif;
		
		return Result;
	}




	}
}
