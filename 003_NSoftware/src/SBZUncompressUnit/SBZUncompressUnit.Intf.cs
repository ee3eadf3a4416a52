/*
 * Declares the inflate decoder's state enum and the code-table kind.
 */
namespace SBZUncompressUnit
{
using SBZStreams;
using SBZInfblock;
using SBZCommonUnit;
using SBZFileIO;
using SBZInfcodes;
using SBZInflate;
#nullable disable
public enum codetype : int
{
    CODES,
    LENS,
    DISTS
}
/// <summary>
/// States are implicit ordinals from HEAD 0 to SYNC 20, so inserting one renumbers every later
/// state.
/// </summary>
public enum inflate_mode : int
{
    HEAD,
    DICTID,
    DICT,
    TYPEB,
    TYPEDO,
    STORED,
    COPY,
    TABLE,
    LENLENS,
    CODELENS,
    LEN,
    LENEXT,
    DIST,
    DISTEXT,
    MATCH,
    LIT,
    CHECK,
    DONE,
    BAD,
    MEM,
    SYNC
}
#nullable restore
}
