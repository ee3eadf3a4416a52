/*
 * Plain mutable record of one data request's ids, file handle, offsets and size.
 */
using SBUtils;
using SBSftpCommon;

namespace SBSftpCommon
{
	public class TSBSftpDataRequestInfo
	{
		public uint Id;
		public uint DataID;
		public byte[] FileHandle;
		public long FileOffset;
		public long ChunkOffset;
		public long Size;
	}
}
