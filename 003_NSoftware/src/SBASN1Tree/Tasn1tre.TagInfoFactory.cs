/*
 * Keeps a pool of TElASN1TagInfo objects for reuse, guarded by a TElSharedResource whose Enabled
 * flag is exposed as ThreadSafe. GetTagInfo hands out the first idle entry, or adds a new one, and
 * marks it busy. ReleaseTagInfo resets an entry, marks it idle and clears the caller's reference.
 * Clear empties the pool, and Destroy calls it before freeing the lock and the list.
 */
using System;
using System.Linq;

using SBTypes;
using SBLists;
using SBSharedResource;
using SBUtils;
using SBASN1;
using SBBaseClasses;

namespace SBASN1Tree {
	public partial class TElASN1TagInfoFactory: TSBDisposableBase {
		protected ArrayList FList;
		protected TElSharedResource FCS;
		
		protected bool GetThreadSafe() { bool result = false; result = FCS.Enabled; return result; }

		protected void SetThreadSafe(bool Value) { FCS.Enabled = Value; }

		public TElASN1TagInfoFactory() {
			FCS = new TElSharedResource();
			FList = new ArrayList();
		}

		public override void Destroy() {
			Clear();
			object clParam_FCS = FCS; SBUtils.__Global.FreeAndNil(ref clParam_FCS); FCS = (TElSharedResource)clParam_FCS;
			object clParam_FList = FList; SBUtils.__Global.FreeAndNil(ref clParam_FList); FList = (ArrayList)clParam_FList;
			base.Destroy();
		}

		public TElASN1TagInfo GetTagInfo() {
			TElASN1TagInfo result = null;
			int I;
			FCS.WaitToWrite();
			try {
				I = 0;
				while (I < FList.Count) {
					// Reuse is first-fit in list order, and the pool grows by one only when every
					// entry is busy.
					if (!((FList[I] as TElASN1TagInfo)).FBusy) {
						result = (FList[I] as TElASN1TagInfo);
						result.FBusy = true;
						break;
					}
					I = I + 1;
				}
				if (result == null) {
					result = new TElASN1TagInfo();
					result.FBusy = true;
					FList.Add(result);
				}
			} finally {
				FCS.Done();
			}
			return result;
		}
		
		public void ReleaseTagInfo(ref TElASN1TagInfo TagInfo) {
			int I;
			bool Found;
			if (TagInfo == null)
				return;
			// A null or already idle object is ignored, so releasing twice does not throw.
			if (!TagInfo.FBusy)
				return;
			Found = false;
			FCS.WaitToWrite();
			try {
				I = 0;
				while (I < FList.Count) {
					if (FList[I] == (object)TagInfo) {
						TagInfo.Reset();
						TagInfo.FBusy = false;
						Found = true;
						break;
					}
					I = I + 1;
				}
			} finally {
				FCS.Done();
			}
			// Throws, after the lock is released, for a busy object not in this pool; the caller's
			// reference is then left as it was.
			if (!Found) {
				throw new EElASN1Error(520, "Object not found in the pool");
			}
			TagInfo = null;
		}
		
		public void Clear(bool ForceDestruction = false) {
			int I;
			FCS.WaitToWrite();
			try {
				try {
					I = 0;
					while (I < FList.Count) {
						// Busy entries are disposed only when ForceDestruction is set, but the
						// list is emptied in any case. Busy entries still held by callers drop out
						// of the pool, and releasing them later throws.
						if ((!((FList[I] as TElASN1TagInfo)).FBusy) || ForceDestruction)
							(FList[I] as TElASN1TagInfo).Dispose();
						I = I + 1;
					}
				} finally {
					FList.Clear();
				}
			} finally {
				FCS.Done();
			}
		}
	}
	
	public partial class TElASN1TagInfoFactory {
		public bool ThreadSafe {
			get {
				bool result = false;
				TElASN1TagInfoFactory self = this;
				result = self.GetThreadSafe();
				return result;
			}
			set {
				TElASN1TagInfoFactory self = this;
				self.SetThreadSafe(value);
			}
		}
	}
}
