/*
 * Disposable holder of an ACE's type, flags and mask integers plus its Who bytes, exposed as plain
 * get/set properties.
 */
using SBUtils;
using SBSftpCommon;

namespace SBSftpCommon
{
	public class TSBSftpACE : SBBaseClasses.TSBDisposableBase
	{
		internal int FACEType;
		internal int FACEFlags;
		internal int FACEMask;
		internal byte[] FWho;

		public override void Destroy()
		{
			// The Who setter stores the caller's array itself, so Destroy releases that same
			// array.
			SBUtils.__Global.ReleaseArray(ref FWho);
			base.Destroy();
		}

		public int ACEType
		{
			get { return FACEType; }
			set { FACEType = value; }
		}
		
		public int ACEFlags
		{
			get { return FACEFlags; }
			set { FACEFlags = value; }
		}
		
		public int ACEMask
		{
			get { return FACEMask; }
			set { FACEMask = value; }
		}
		
		public byte[] Who
		{
			get { return FWho; }
			set { FWho = value; }
		}
	}
}
