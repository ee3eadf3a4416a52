/*
 * Gives the assigner list event-based storage. Each of the three lookups raises its event when a
 * handler is attached; otherwise it falls back to the base behaviour, which returns null for reads
 * and calls and ignores writes. Every statement parsed into this list reaches these overrides, so
 * the handlers see all reads, writes and function calls of the script, with this list as the
 * sender.
 */
using System;
using SBUtils;
using SBExprEvalFm;
using SBExprEval;
using SBBaseClasses;
namespace SBExprEval
{

public class TElExpressionAssigners : TElCustomExpressionAssigners
{
    private TElExprFunctionCallEvent FOnFunctionCall;
    private TElExprGetVariableEvent FOnGetVariable;
    private TElExprSetVariableEvent FOnSetVariable;
    public TElExpressionAssigners(TSBComponentBase Owner) : base(Owner)
    {
    }

    public TElExpressionAssigners()
    {
    }

    protected internal override object GetFunctionResult(string ObjectName, string Name, object[] Arguments)
    {
        object Result;
        // When several handlers are attached, the multicast delegate runs them all and the result
        // is the last handler's.
        if(FOnFunctionCall != null)
            Result = FOnFunctionCall(this, ObjectName, Name, Arguments);
        else
            Result = base.GetFunctionResult(ObjectName, Name, Arguments);
        return Result;
    }

    protected internal override object GetVariableValue(string ObjectName, string Name, object[] Index)
    {
        object Result;
        if(FOnGetVariable != null)
            Result = FOnGetVariable(this, ObjectName, Name, Index);
        else
            Result = base.GetVariableValue(ObjectName, Name, Index);
        return Result;
    }

    protected internal override void SetVariableValue(string ObjectName, string Name, object[] Index, object Value)
    {
        if(FOnSetVariable != null)
            FOnSetVariable(this, ObjectName, Name, Index, Value);
        else
            base.SetVariableValue(ObjectName, Name, Index, Value);
    }

    public event TElExprFunctionCallEvent OnFunctionCall
    {
        add
        {
            // Combine and Remove leave the field null when no handler remains, and a null field
            // selects the fallback path.
            FOnFunctionCall = Delegate.Combine(FOnFunctionCall, value) as TElExprFunctionCallEvent;
        }
        remove
        {
            FOnFunctionCall = Delegate.Remove(FOnFunctionCall, value) as TElExprFunctionCallEvent;
        }
    }

    public event TElExprGetVariableEvent OnGetVariable
    {
        add
        {
            FOnGetVariable = Delegate.Combine(FOnGetVariable, value) as TElExprGetVariableEvent;
        }
        remove
        {
            FOnGetVariable = Delegate.Remove(FOnGetVariable, value) as TElExprGetVariableEvent;
        }
    }

    public event TElExprSetVariableEvent OnSetVariable
    {
        add
        {
            FOnSetVariable = Delegate.Combine(FOnSetVariable, value) as TElExprSetVariableEvent;
        }
        remove
        {
            FOnSetVariable = Delegate.Remove(FOnSetVariable, value) as TElExprSetVariableEvent;
        }
    }
}

}
