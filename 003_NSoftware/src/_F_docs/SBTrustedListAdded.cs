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
	}
}
