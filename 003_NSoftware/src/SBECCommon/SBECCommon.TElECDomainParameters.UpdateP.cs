namespace SBECCommon
{
	public partial class TElECDomainParameters
	{
		/// <summary>
		/// Rebuilds P for a binary field from M and the K values (the reduction polynomial
		/// x^M + x^K1 [+ x^K2 + x^K3] + 1), the other direction of what SetP derives.
		/// </summary>
		protected void UpdateP()
		{
			if (FM <= 0)
				return;
			SBMath.TLInt Value_;
			SBMath.__Global.LCreate(out Value_);
			try
			{
				SBECMath.__Global.SetBinaryFieldK(ref Value_, FM, FK1, FK2, FK3, FK4);
				byte[] buf = null;
				SBUtils.__Global.LIntToPointer(Value_, ref buf);
				FP = buf;
			}
			finally
			{
				SBMath.__Global.LDestroy(ref Value_);
			}
		}
	}
}
