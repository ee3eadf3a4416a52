/*
 * Enums for an LZMA decoder: the four dummy result kinds, a set of numbered procedure tags,
 * whether decoding must finish at an end mark, and the status reported after a call, from not
 * specified (0) to maybe finished without mark (4).
 */
using SBLzmaCommon;

namespace SBLzmaDec
{
    public enum ELzmaDummy : int
    {
        DUMMY_ERROR = 0,
        DUMMY_LIT = 1,
        DUMMY_MATCH = 2,
        DUMMY_REP = 3,
    }
    public enum TSBLocalProc : int
    {
        noproc = 0,
        proc10 = 1,
        proc11 = 2,
        proc12 = 3,
        proc13 = 4,
    }
    public enum TSBLzmaFinishMode : int
    {
        LZMA_FINISH_ANY = 0,
        LZMA_FINISH_END = 1,
    }
    public enum TSBLzmaStatus : int
    {
        LZMA_STATUS_NOT_SPECIFIED = 0,
        LZMA_STATUS_FINISHED_WITH_MARK = 1,
        LZMA_STATUS_NOT_FINISHED = 2,
        LZMA_STATUS_NEEDS_MORE_INPUT = 3,
        LZMA_STATUS_MAYBE_FINISHED_WITHOUT_MARK = 4,
    }
}
