/*
 * Holds an ordered list of assigners built from a multi-statement text and runs them in order.
 * Setting Text frees the old list and cuts the text into statements: each child parses one
 * statement and moves a shared position forward until only blanks remain. Children send variable
 * and function lookups back here, so subclasses supply the storage by overriding the three virtual
 * callbacks, which by default return null or do nothing.
 */
using System;
using SBUtils;
using SBExprEvalFm;
using SBStrUtils;
using SBLists;
using SBBaseClasses;
namespace SBExprEval
{

public class TElCustomExpressionAssigners : TSBComponentBase
{
    /// <summary>
    /// Copied to each child when Text is set; changing it later does not affect statements that are
    /// already parsed.
    /// </summary>
    protected internal bool FTreatEmptyAsFalse = true;
    private ArrayList FAssigners = new ArrayList();
    private string FText;
    public TElCustomExpressionAssigners(TSBComponentBase Owner) 
    {
    }

    public TElCustomExpressionAssigners() : this(null)
    {
    }

    private int GetCount()
    {
        int Result = FAssigners.Count;
        return Result;
    }

    protected internal void Clean()
    {
        int j;
        int stop = FAssigners.Count - 1;
        j = 0;
        if(j <= stop)
        {
            stop++;
            do
            {
                (FAssigners[j] as TElCustomExpressionAssigner).Free();
                FAssigners[j] = null;
                j++;
            }
            while(j != stop);
        }
        FAssigners.Clear();
    }

    protected internal virtual void SetText(string Value)
    {
        Clean();
        FText = Value;
        int i = 0;
        while(true)
        {
            TElCustomExpressionAssigner T = new TElCustomExpressionAssigner();
            TElCustomExpressionEvaluator.SkipSpace(Value, ref i);
            T.TreatEmptyAsFalse = FTreatEmptyAsFalse;
            // Stops when EOL reports the end of the text after the skipped blanks; the assigner
            // created for this pass is then freed unused.
            if(TElCustomExpressionEvaluator.EOL(Value, i, SBStrUtils.__Global.EmptyString))
            {
                T.Free();
                break;
            }
            // The child parses from i and leaves i after its statement; a parse error propagates
            // out of the Text setter.
            T.SetText(this, Value, ref i);
            FAssigners.Add(T);
        }
    }

    protected internal virtual object GetFunctionResult(string ObjectName, string Name, object[] Arguments)
    {
        object Result = null;
        return Result;
    }

    protected internal virtual object GetVariableValue(string ObjectName, string Name, object[] Index)
    {
        object Result = null;
        return Result;
    }

    protected internal virtual void SetVariableValue(string ObjectName, string Name, object[] Index, object Value)
    {
    }

    public override void Destroy()
    {
        Clean();
        object List = FAssigners;
        SBUtils.__Global.FreeAndNil(ref List);
        FAssigners = (ArrayList)List;
        base.Destroy();
    }

    /// <summary>
    /// Runs statements in text order, so a later one can read what an earlier one stored through
    /// SetVariableValue; an empty list does nothing.
    /// </summary>
    public void Execute()
    {
        int j;
        int stop = FAssigners.Count - 1;
        j = 0;
        if(j <= stop)
        {
            stop++;
            do
            {
                (FAssigners[j] as TElCustomExpressionAssigner).Execute();
                j++;
            }
            while(j != stop);
        }
    }

    public int Count
    {
        get
        {
            int Result = GetCount();
            return Result;
        }
    }

    public string Text
    {
        get
        {
            return FText;
        }
        set
        {
            SetText(value);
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

}
