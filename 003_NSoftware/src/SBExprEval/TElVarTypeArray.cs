/*
 * Holds one shared array of object values in a static field.
 */
namespace SBExprEval
{
internal static class TElVarTypeArray
{
    public static object[] Values;
}

}
