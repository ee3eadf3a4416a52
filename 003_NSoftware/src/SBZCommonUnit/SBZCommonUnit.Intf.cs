/*
 * Declares the deflate support types: allocation callbacks and the structs that describe Huffman
 * trees.
 */
namespace SBZCommonUnit
{
using SBZUncompressUnit;
using SBZCompressUnit;
using SBZTrees;
using SBZDeflate;
using SBZFileIO;
using SBZInflate;
using SBZInfblock;
#nullable disable
public delegate byte[] TAlloc(byte[] AppData, int Items, int Size);
public delegate void TFree(byte[] AppData, byte[] Block);
public struct ptr_table_s
{
    public int org_ptr;
    public int new_ptr;
}
public struct static_tree_desc_s
{
    public ct_data_s[] static_tree;
    public int[] extra_bits;
    public int extra_base;
    public int elems;
    public int max_length;
}
/// <summary>
/// stat_desc is an embedded struct, so assigning a tree_desc_s copies it, while its arrays stay
/// shared references.
/// </summary>
public struct tree_desc_s
{
    public ct_data_s[] dyn_tree;
    public int max_code;
    public static_tree_desc_s stat_desc;
}
internal delegate void voidpf();
#nullable restore
}
