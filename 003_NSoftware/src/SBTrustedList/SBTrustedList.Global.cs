namespace SBTrustedList
{
	public class __Global
	{
		private static TElTrustedListManager GTSLManager = null;
		private static readonly object GTSLManagerLock = new object();

		/// <summary>
		/// The process-wide trusted list manager, created on first use; its retrieve and
		/// validation logs collect across all users of the unit.
		/// </summary>
		public static TElTrustedListManager TSLManager()
		{
			lock (GTSLManagerLock)
			{
				if (GTSLManager == null)
					GTSLManager = new TElTrustedListManager();
				return GTSLManager;
			}
		}

		/// <summary>
		/// Appends the strings of Source (with their objects) to Dest; the manager collects
		/// the logs of its items with it (the unit's callers name it on this unit).
		/// </summary>
		public static void CopyStringListTo(SBStringList.TElStringList Source, SBStringList.TElStringList Dest)
		{
			SBUtils.__Global.CopyStringListTo(Source, Dest);
		}
	}
}
