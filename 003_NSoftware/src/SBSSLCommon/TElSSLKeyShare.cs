/*
 * Holds one key share entry as a named group number plus its share bytes. It serializes the entry
 * for an extension as a two-byte big-endian group, then a two-byte big-endian share length, then
 * the share itself.
 */
using SBUtils;
using SBBaseClasses;
using static SBUtils.__Global;

namespace SBSSLCommon
{
	public class TElSSLKeyShare : TSBDisposableBase
	{
		protected internal int FNamedGroup;

		protected internal byte[] FShare;

		protected internal void SetShare(byte[] Value)
		{
			FShare = (CloneArray(Value));
		}

		protected internal byte[] EncodeForExtension()
		{
			// A null share is encoded with length 0.
			int len = (FShare == null) ? 0 : (FShare.Length);
			// The length prefix is built first and the group is prepended in front of it. For
			// group 29 and a 32-byte share, the result is 00 1D 00 20 followed by the 32 bytes, 36
			// bytes in all.
			byte[] tmp = SBConcatArrays((byte)(len >> 8 & 0xFF), (byte)(len & 0xFF), FShare);
			tmp = SBConcatArrays((byte)(FNamedGroup >> 8 & 0xFF), (byte)(FNamedGroup & 0xFF), tmp);
			return tmp;
		}

		public TElSSLKeyShare() : base()
		{
			FNamedGroup = 0;
			FShare = EmptyArray();
		}

		public override void Destroy()
		{
			ReleaseArray(ref FShare);

			base.Destroy();
		}

		public void Assign(TElSSLKeyShare Source)
		{
			FShare = (CloneArray(Source.FShare));
			FNamedGroup = Source.FNamedGroup;
		}

		public void Reset()
		{
			FShare = EmptyArray();
			FNamedGroup = 0;
		}

		public int NamedGroup
		{
			get
			{
				return FNamedGroup;
			}
			set
			{
				FNamedGroup = value;
			}
		}

		public byte[] Share
		{
			get
			{
				return FShare;
			}
			set
			{
				SetShare(value);
			}
		}
	}
}
