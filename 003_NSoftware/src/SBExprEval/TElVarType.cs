/*
 * Holds one object value in a static field shared across the program.
 */
namespace SBExprEval
{
internal static class TElVarType
{
    public static object Value;
}

}
