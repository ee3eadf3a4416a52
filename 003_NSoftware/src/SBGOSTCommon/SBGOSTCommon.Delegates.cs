/*
 * Delegates for converting a block between byte buffers and for processing a block at a start
 * index.
 */
using SBUtils;
using SBGOSTCommon;
using SBConstants;
using SBCrypto;

namespace SBGOSTCommon
{
    public delegate void TElBlockConvert_proc(byte[] InBuf, int In_StartIdx, ref byte[] OutBuf, int Out_StartIdx, bool Flag);
    public delegate void TElBlockProcess_proc(byte[] InBuf, int StartIdx);
}
