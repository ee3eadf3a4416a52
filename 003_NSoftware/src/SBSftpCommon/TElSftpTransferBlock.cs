/*
 * Disposable record of one transfer block: id, start index, offset, size, cached bytes and state.
 */
using SBUtils;
using SBSftpCommon;

namespace SBSftpCommon
{
	public class TElSftpTransferBlock : SBBaseClasses.TSBDisposableBase
	{
		protected internal uint FId;
		protected internal int FStartIndex;
		protected internal long FOffset;
		protected internal long FSize;
		protected internal byte[] FCache;
		protected internal TSBSftpTransferBlockState FState;
		
		public override void Destroy()
		{
			// Only FCache needs releasing here; the other fields are value types.
			SBUtils.__Global.ReleaseArray(ref FCache);
			base.Destroy();
		}
	}
}
