/*
 * Evaluates one operator node of an expression tree: comparisons, logical not, and, or, unary
 * minus, arithmetic and string concatenation, applied to the values of a left child and an
 * optional right child. GetValue evaluates the operands, picks a helper by operation, and turns
 * any error that is not a calculation error into EElExprCalcError carrying the node's expression
 * text. Values are boxed objects: null means no value and makes most operations return null,
 * booleans count as 1 or 0 in arithmetic, and two strings compare in ordinal order. The node owns
 * both children and frees them when destroyed.
 */
using System;
using SBUtils;
using SBExprEvalFm;
using SBStrUtils;
namespace SBExprEval
{

internal class TElOperationExpNode : TElCustomExpNode 
{
    private TElExprOperation FOperation;
    private TElCustomExpNode FLeft;
    private TElCustomExpNode FRight;
    public TElOperationExpNode(TElCustomExpressionEvaluator aEvaluator, int BegPos, int EndPos, TElExprOperation aOperation, 
        TElCustomExpNode aLeft, TElCustomExpNode aRight) : base(aEvaluator, BegPos, EndPos)
	{
		FOperation = aOperation;
		FLeft = aLeft;
		FRight = aRight;
	}

	/// <summary>
	/// Frees the whole subtree, so a child node must not be shared with another tree.
	/// </summary>
	public override void Destroy()
	{
		object Node = FLeft;
		SBUtils.__Global.FreeAndNil(ref Node);
		FLeft = (TElCustomExpNode)Node;
		Node = FRight;
		SBUtils.__Global.FreeAndNil(ref Node);
		FRight = (TElCustomExpNode)Node;
		base.Destroy();
	}

	public override object GetValue()
	{
		object Result = null;
		object LeftVal, RightVal;
		LeftVal = FLeft.GetValue();
		// The right operand of and/or is skipped here, so it is evaluated only when the left one
		// does not decide the result.
		if(FRight != null && FOperation != TElExprOperation.opAnd && FOperation != TElExprOperation.opOr)
			RightVal = FRight.GetValue();
		else
			RightVal = null;
		try
		{
			switch(FOperation)
			{
				case TElExprOperation.opEQ:
				case TElExprOperation.opNE:
				case TElExprOperation.opGT:
				case TElExprOperation.opLT:
				case TElExprOperation.opGE:
				case TElExprOperation.opLE:
					Result = CompareOperation(LeftVal, RightVal);
					break;
				case TElExprOperation.opNot:
					// A null operand converts to false, so not of null gives true.
					if(!ConvertToBoolean(ConvertToBoolean(FLeft)))
						Result = ConvertBoolean(true);
					else
						Result = ConvertBoolean(false);
					break;
				case TElExprOperation.opAnd:
					// If the left side is false, the right side is never evaluated; otherwise the
					// result is the right side's converted value, which may be null. With no right
					// node and a true left side, Result stays null.
					if(!ConvertToBoolean(ConvertToBoolean(FLeft)))
						Result = ConvertBoolean(false);
					else if(FRight != null)
						Result = ConvertToBoolean(FRight);
					break;
				case TElExprOperation.opOr:
					if(ConvertToBoolean(ConvertToBoolean(FLeft)))
						Result = ConvertBoolean(true);
					else if(FRight != null)
						Result = ConvertToBoolean(FRight);
					break;
				case TElExprOperation.opMinus:
					if(IsNull(LeftVal))
						Result = null;
					else
						Result = ConvertNumeric(-ConvertDouble(FLeft));
					break;
				case TElExprOperation.opSub:
				case TElExprOperation.opMul:
				case TElExprOperation.opDiv:
				case TElExprOperation.opMod:
					Result = NumericOperation(LeftVal, RightVal);
					break;
				case TElExprOperation.opAdd:
					// Two strings are joined, and any other mix is added as numbers: "2" + 3 gives
					// 5, while "a" + "b" gives "ab".
					if(IsNull(LeftVal) || IsNull(RightVal))
						Result = null;
					else if(IsString(LeftVal) && IsString(RightVal))
						Result = ConvertStr(ConvertString(LeftVal) + ConvertString(RightVal));
					else
						Result = ConvertNumeric(ConvertDouble(FLeft) + ConvertDouble(FRight));
					break;
				case TElExprOperation.opConcat:
					if(IsNull(LeftVal) || IsNull(RightVal))
						Result = null;
					else
						Result = ConvertStr(ConvertString(LeftVal) + ConvertString(RightVal));
					break;
			}
		}
		catch(Exception E)
		{
			// Calculation errors from nested nodes pass through unchanged, so the message names
			// the innermost failing expression.
			if(E is EElExprCalcError)
				throw;
			else
				throw new EElExprCalcError(null, "Errror during evaluation of \"%s\" expression: %s",
					Expression, E.Message);
		}
		return Result;
	}

    public TElExprOperation Operation
    {
        get
        {
            return FOperation;
        }
        set
        {
            FOperation = value;
        }
    }

    public TElCustomExpNode Left
    {
        get
        {
            return FLeft;
        }
        set
        {
            FLeft = value;
        }
    }

    public TElCustomExpNode Right
    {
        get
        {
            return FRight;
        }
        set
        {
            FRight = value;
        }
    }
    private bool IsNull(object Value)
    {
        int Result = Value == null?1:0;
        return Result == 1;
    }

    private bool IsEmptyString(object Value)
    {
        int Result;
        // Null counts as empty, and a value that is not a string is never empty.
        if(!IsNull(Value))
        {
            if(Value.GetType() == typeof(string))
                Result = SBStrUtils.__Global.StringIsEmpty(Convert.ToString(Value))?1:0;
            else
                Result = 0;
        }
        else
            Result = 1;
        return Result == 1;
    }

    private bool IsBoolean(object Value)
    {
        int Result = (Value != null) && (Value.GetType() == typeof(bool))?1:0;
        return Result == 1;
    }

    private bool ConvertToBoolean(object Value)
    {
        bool Result = Convert.ToBoolean(Value);
        return Result;
    }

    private object ConvertBoolean(bool Value)
    {
        object Result = Value;
        return Result;
    }

    /// <summary>
    /// Evaluates the node and returns a boxed bool, or null when the value is null. With
    /// TreatEmptyAsFalse on, an empty string or null first becomes false. Convert.ToBoolean turns
    /// non-zero numbers into true and accepts only "true" or "false" text, so other strings raise
    /// EElExprCalcError.
    /// </summary>
    private object ConvertToBoolean(TElCustomExpNode Node)
    {
        object Result, Val;
        try
        {
            Val = Node.GetValue();
            Result = Val;
            if(FEvaluator.FTreatEmptyAsFalse && IsEmptyString(Val))
                Result = false;
            if(!IsNull(Result))
                Result = ConvertBoolean(ConvertToBoolean(Result));
        }
        catch(Exception E)
        {
            throw new EElExprCalcError(null, "Error during convertion of the result of evaluating the \"%s\" expression to boolean: %s",
                Node.Expression, E.Message);
        }
        return Result;
    }

    private bool IsString(object Value)
    {
        int Result = (Value != null) && (Value.GetType() == typeof(string))?1:0;
        return Result == 1;
    }

    private string ConvertString(object Value)
    {
        string Result;
        if(IsNull(Value))
            Result = SBStrUtils.__Global.EmptyString;
        else
            Result = Convert.ToString(Value);
        return Result;
    }

    private object ConvertStr(string Value)
    {
        object Result = Value;
        return Result;
    }

    private double ConvertDouble(TElCustomExpNode Node)
    {
        double Result;
        try
        {
            object H = Node.GetValue();
            if(!IsNull(H))
            {
                if(IsBoolean(H))
                {
                    if(ConvertToBoolean(H))
                        Result = 1;
                    else
                        Result = 0;
                }
                else
                    Result = Convert.ToDouble(H);
            }
            else
                Result = 0;
        }
        catch(Exception E)
        {
            throw new EElExprCalcError(null, "During conversion result of expression \"%s\" to numberic value occurred an error: %s",
                Node.Expression, E.Message);
        }
        return Result;
    }

    private object ConvertNumeric(double Value)
    {
        object Result = Value;
        return Result;
    }

    private object CompareOperation(object LeftVal, object RightVal)
    {
        object Result;
        bool TreatEmptyAsFalseLocal = false;
        try
        {
            // Reevaluate operands
            if(IsBoolean(LeftVal) || IsBoolean(RightVal))
            {
                LeftVal = ConvertToBoolean(FLeft);
                RightVal = ConvertToBoolean(FRight);
            }
            else if(IsNull(LeftVal) || IsNull(RightVal))
            {
                Result = null;
                return Result;
            }
            // Comparison operation
            switch(FOperation)
            {
                case TElExprOperation.opEQ:
                    // Equality and inequality compare the text forms of the operands, not their
                    // numeric values.
                    Result = ConvertBoolean(ConvertString(LeftVal) == ConvertString(RightVal));
                    break;
                case TElExprOperation.opNE:
                    // Set before comparing so that a failure in this branch yields true instead of
                    // false.
                    TreatEmptyAsFalseLocal = true;
                    Result = ConvertBoolean(ConvertString(LeftVal) != ConvertString(RightVal));
                    break;
                case TElExprOperation.opGT:
                    // Two strings compare by ordinal code points, so "B" > "a" is false. An empty
                    // string against a number gives false; otherwise both sides are read again as
                    // numbers.
                    if(IsString(LeftVal) && IsString(RightVal))
                        Result = ConvertBoolean(String.CompareOrdinal(ConvertString(LeftVal), ConvertString(RightVal)) > 0);
                    else if(IsEmptyString(LeftVal) || IsEmptyString(RightVal))
                        Result = ConvertBoolean(false);
                    else
                        Result = ConvertBoolean(ConvertDouble(FLeft) > ConvertDouble(FRight));
                    break;
                case TElExprOperation.opLT:
                    if(IsString(LeftVal) && IsString(RightVal))
                        Result = ConvertBoolean(String.CompareOrdinal(ConvertString(LeftVal), ConvertString(RightVal)) < 0);
                    else if(IsEmptyString(LeftVal) || IsEmptyString(RightVal))
                        Result = ConvertBoolean(false);
                    else
                        Result = ConvertBoolean(ConvertDouble(FLeft) < ConvertDouble(FRight));
                    break;
                case TElExprOperation.opGE:
                    if(IsString(LeftVal) && IsString(RightVal))
                        Result = ConvertBoolean(String.CompareOrdinal(ConvertString(LeftVal), ConvertString(RightVal)) >= 0);
                    else if(IsEmptyString(LeftVal) || IsEmptyString(RightVal))
                        Result = ConvertBoolean(false);
                    else
                        Result = ConvertBoolean(ConvertDouble(FLeft) >= ConvertDouble(FRight));
                    break;
                case TElExprOperation.opLE:
                    if(IsString(LeftVal) && IsString(RightVal))
                        Result = ConvertBoolean(String.CompareOrdinal(ConvertString(LeftVal), ConvertString(RightVal)) <= 0);
                    else if(IsEmptyString(LeftVal) || IsEmptyString(RightVal))
                        Result = ConvertBoolean(false);
                    else
                        Result = ConvertBoolean(ConvertDouble(FLeft) <= ConvertDouble(FRight));
                    break;
                default:
                    Result = null;
                    break;
            }
        }
        catch(Exception E)
        {
            // Unless the default handler asks for a rethrow, a failed comparison yields false, or
            // true for inequality.
            if(SBBaseClasses.__Global.DefaultExceptionHandler(E, InternalObjectID))
                throw;
            Result = ConvertBoolean(TreatEmptyAsFalseLocal);
        }
        return Result;
    }

    private long ConvertInt64(double Value)
    {
        long Result = Convert.ToInt64(Value);
        return Result;
    }

    private object NumericOperation(object LeftVal, object RightVal)
    {
        object Result = null;
        // Null on either side yields null; this check uses the first evaluation, and ConvertDouble
        // then reads each node again.
        if((LeftVal == null) || (RightVal == null))
            Result = null;
        else
        {
            switch(FOperation)
            {
                case TElExprOperation.opSub:
                    Result = ConvertNumeric(ConvertDouble(FLeft) - ConvertDouble(FRight));
                    break;
                case TElExprOperation.opMul:
                    Result = ConvertNumeric(ConvertDouble(FLeft) * ConvertDouble(FRight));
                    break;
                case TElExprOperation.opDiv:
                    // Division is done in double, so dividing by zero gives infinity or NaN rather
                    // than an error.
                    Result = ConvertNumeric(ConvertDouble(FLeft) / ConvertDouble(FRight));
                    break;
                case TElExprOperation.opMod:
                    // Both operands are first rounded to Int64, and Convert.ToInt64 rounds halves
                    // to even: 7.6 mod 2 becomes 8 mod 2 = 0. A zero divisor throws, and GetValue
                    // reports that as EElExprCalcError.
                    Result = ConvertNumeric(ConvertInt64(ConvertDouble(FLeft)) % ConvertInt64(ConvertDouble(FRight)));
                    break;
            }
        }
        return Result;
    }
}

}
