/*
 * Declares what each key value must do: say if it holds data, save to and load from a node, and
 * copy from another.
 */
using SBConstants;
using SBBaseClasses;
using SBUtils;
using SBKMIPEncodingCommon;

namespace SBKMIPCommon
{
	public  abstract class TElKMIPKeyValue : TSBDisposableBase
	{
		public abstract bool IsSet();
		public abstract void SaveToNode(SBKMIPEncodingCommon.TElKMIPNode ANode);
		public abstract void LoadFromNode(SBKMIPEncodingCommon.TElKMIPNode ANode);
		public abstract void Assign(TElKMIPKeyValue Source);
	}
	
}
