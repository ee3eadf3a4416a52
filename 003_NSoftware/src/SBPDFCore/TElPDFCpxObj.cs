/*
 * A PDF object that carries a byte prefix, sp_before, which starts as the owner file's newline
 * bytes and is replaced by a private copy whenever Before is set.
 */
using SBUtils;
using SBPDFCore;

namespace SBPDFCore
{
	public class TElPDFCpxObj : TElPDFObject
	{
		protected internal byte[] sp_before;

		protected internal void SetBefore(byte[] Value)
		{
			sp_before = SBUtils.__Global.CloneArray(Value);
		}

		public TElPDFCpxObj(TElPDFFile Owner) : base(Owner)
		{
			sp_before = SBUtils.__Global.BytesOfString(Owner.NewLine);
		}

		public override void Destroy()
		{
			SBUtils.__Global.ReleaseArray(ref sp_before);
			base.Destroy();
		}

		public byte[] Before
		{
			get
			{
				return sp_before;
			}
			set
			{
				SetBefore(value);
			}
		}

	}

}
