/*
 * Progress callback that takes opaque data and returns a bool.
 */
namespace SBMath
{
    public delegate bool TSBMathProgressFunc(object Data);
}
