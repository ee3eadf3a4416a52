/*
 * Parses and runs one statement of an assignment script: either a variable name, "=" and an
 * expression, or a bare function call, followed by a terminator. InternalPrepare scans from a
 * position, keeps the target variable node in FVariable and the expression tree in FRoot, and
 * leaves the position after the statement so a parent list can continue from there. Execute parses
 * on demand, evaluates FRoot and writes the value to FVariable if there is one. When a parent is
 * set through SetText, variable and function lookups go to that parent, so every statement in a
 * list shares its data.
 */
using System;
using SBUtils;
using SBExprEvalFm;
using SBExprEval;
using SBStrUtils;
using SBBaseClasses;
namespace SBExprEval
{

public class TElCustomExpressionAssigner : TElExpressionEvaluator
{
    /// <summary>
    /// Target of the assignment; stays null for a function-call statement, whose value Execute
    /// drops.
    /// </summary>
    private TElVariableExpNode FVariable;
    private TElCustomExpressionAssigners FParent;
    public TElCustomExpressionAssigner(TSBComponentBase Owner) : base(Owner)
    {
    }

    public TElCustomExpressionAssigner()
    {
    }

    protected internal void InternalPrepare(ref int CurrPos)
    {
        int VarBeg;
        TElCustomExpNode N;
        SkipSpace(FExpression, ref CurrPos);
        VarBeg = CurrPos;
        N = ExtractNamedNode(FExpression, ref CurrPos);
        if(N != null)
        {
            if(N is TElVariableExpNode)
            {
                FVariable = N as TElVariableExpNode;
                SkipSpace(FExpression, ref CurrPos);
                // After a variable name the next non-space character must be '='; otherwise the
                // error reports the token found at that position.
                if(FExpression[CurrPos] != '=')
                    throw new EElExprParsingError(null, "%s expected but \"%s\" found", 
                        "Assignment", ExtractLiteralOrOperation(FExpression, ref CurrPos), CurrPos);
                CurrPos = CurrPos + 1;
                SkipSpace(FExpression, ref CurrPos);
                // VarBeg now marks the start of the right-hand side, so an empty expression is
                // reported there rather than at the variable.
                VarBeg = CurrPos;
                FRoot = Parse(FExpression, ref CurrPos, " ;", 100);
                if(FRoot == null)
                    throw new EElExprParsingError(null, "%s expected but \"%s\" found", 
                        "Expression", ExtractLiteralOrOperation(FExpression, ref VarBeg), VarBeg);
            }
            else if(N is TElFunctionExpNode)
            {
                // A function call is the whole statement: it becomes the root and nothing is
                // assigned.
                FVariable = null;
                FRoot = N;
            }
            else
                throw new EElExprParsingError(null, "%s expected but \"%s\" found",
                    "Variable or function", ExtractLiteralOrOperation(FExpression, ref VarBeg), VarBeg);
            SkipSpace(FExpression, ref CurrPos);
            if(!EOL(FExpression, CurrPos, " ;"))
                throw new EElExprParsingError(null, "%s expected but \"%s\" found",
                    "Semicolon", ExtractLiteralOrOperation(FExpression, ref CurrPos), CurrPos);
            // Steps over the terminator so the next statement starts after it.
            CurrPos = CurrPos + 1;
        }
        else
            throw new EElExprParsingError(null, "%s expected but \"%s\" found",
                "Variable or function", ExtractLiteralOrOperation(FExpression, ref VarBeg), VarBeg);
    }

    protected internal override void SetExpression(string Value)
    {
        FExpression = Value;
        FRoot = null;
        FVariable = null;
    }

    protected internal override void Prepare()
    {
        int CurrPos = 0;
        InternalPrepare(ref CurrPos);
    }

    protected internal virtual void SetText(TElCustomExpressionAssigners Parent, string Value, 
        ref int CurrPos)
    {
        FParent = Parent;
        int OldPos = CurrPos;
        FExpression = Value;
        InternalPrepare(ref CurrPos);
        // Only this statement's slice of the shared text is kept. The field is set directly rather
        // than through SetExpression, so the parsed FRoot and FVariable stay in place.
        FExpression = SBStrUtils.__Global.StringSubstring(Value, OldPos, CurrPos - OldPos);
    }

    protected internal override object GetFunctionResult(string ObjectName, string Name, object[] Arguments)
    {
        object Result;
        // With a parent, lookups go to the list so every statement sees the same variables and
        // functions; a standalone assigner uses the inherited evaluator lookups.
        if(FParent != null)
            Result = FParent.GetFunctionResult(ObjectName, Name, Arguments);
        else
            Result = base.GetFunctionResult(ObjectName, Name, Arguments);
        return Result;
    }

    protected internal override object GetVariableValue(string ObjectName, string Name, object[] Index)
    {
        object Result;
        if(FParent != null)
            Result = FParent.GetVariableValue(ObjectName, Name, Index);
        else
            Result = base.GetVariableValue(ObjectName, Name, Index);
        return Result;
    }

    protected internal override void SetVariableValue(string ObjectName, string Name, object[] Index, object Value)
    {
        if(FParent != null)
            FParent.SetVariableValue(ObjectName, Name, Index, Value);
        else
            base.SetVariableValue(ObjectName, Name, Index, Value);
    }

    public void Execute()
    {
        // Parses on first use, or again after SetExpression cleared the tree; a parse error
        // reaches the caller.
        if(FRoot == null)
            Prepare();
        if(FRoot != null)
        {
            object Val = FRoot.GetValue();
            // A function-call statement has no target, so its value is computed and then dropped.
            if(FVariable != null)
                FVariable.SetValue(Val);
        }
    }
}

}
