/*
 * Callback delegates and the operator set for the expression evaluator: function-call and variable
 * get/set hooks keyed by object and member name, plus operations numbered 0 to 16.
 */
using System;

namespace SBExprEval
{
    /// <summary>
    /// Returns object, so with several handlers attached only the last handler's result reaches the
    /// caller.
    /// </summary>
    public delegate object TElExprFunctionCallEvent(object Sender, string ObjectName, string Name, object[] Arguments);
    public delegate object TElExprGetVariableEvent(object Sender, string ObjectName, string Name, object[] Index);

    public enum TElExprOperation
    {
        opEQ = 0,
        opNE = 1,
        opGE = 2,
        opLE = 3,
        opGT = 4,
        opLT = 5,
        opNot = 6,
        opAnd = 7,
        opOr = 8,
        opMinus = 9,
        opAdd = 10,
        opSub = 11,
        opMul = 12,
        opDiv = 13,
        opMod = 14,
        opConcat = 15,
        opNone = 16,
    }

    public delegate void TElExprSetVariableEvent(object Sender, string ObjectName, string Name, object[] Index, object Value);
}
