/*
 * Declares the compression-step delegate and the per-level tuning record that holds one.
 */
namespace SBZCompressUnit
{
using SBZLongestMatch;
using SBZDeflate;
using SBZCommonUnit;
using SBZTrees;
using System.Runtime.CompilerServices;
#nullable disable
public delegate byte compress_func(ref internal_state_s s, ref int flush);
/// <summary>
/// Holds four ushort limits plus the function to call.
/// </summary>
public struct config_s
{
    public ushort good_length;
    public ushort max_lazy;
    public ushort nice_length;
    public ushort max_chain;
    public compress_func func;
}
#nullable restore
}
