/*
 * Disposable record of an id, a name and a transfer-block state, with no behavior.
 */
using SBUtils;
using SBSftpCommon;

namespace SBSftpCommon
{
	public class TElSftpRemovalTarget : SBBaseClasses.TSBDisposableBase
	{
		protected internal uint FId;
		protected internal string FName;
		protected internal TSBSftpTransferBlockState FState;
	}
}
