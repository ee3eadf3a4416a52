/*
 * Gives every caller one shared TElDCCanonEncoding instance. It is created on the first call and
 * registered as a global object. The library's global lock and a second null check inside it make
 * sure only one instance is built when several threads arrive at once.
 */
using SBDCEnc;
using SBUtils;
using SBStrUtils;

namespace SBDCCanonEnc
{
	public class __Global
	{
		internal static TElDCEncoding G_DCCanonEncoding = null;
		internal const string SInvalidFormat = "Invalid format";
		public static TElDCEncoding DCCanonEncoding()
		{
			if (SBDCCanonEnc.__Global.G_DCCanonEncoding == null)
			{
				SBUtils.__Global.AcquireGlobalLock();
				try
				{
					if (SBDCCanonEnc.__Global.G_DCCanonEncoding == null)
					{
						SBDCCanonEnc.__Global.G_DCCanonEncoding = new TElDCCanonEncoding();
						SBUtils.__Global.RegisterGlobalObject(SBDCCanonEnc.__Global.G_DCCanonEncoding);
					}
				}
				finally
				{
					SBUtils.__Global.ReleaseGlobalLock();
				}
			}

			TElDCEncoding result;
			result = SBDCCanonEnc.__Global.G_DCCanonEncoding;
			return result;
		}

	}
}
