/*
 * Keeps one process-wide default logger and creates a TElStandardGlobalLogger the first time one
 * is requested. An ownership flag records whether the current logger is registered with, and freed
 * by, this code when it is replaced.
 */
namespace SBLogger
{
	public static class __Global
	{
		public const TSBGlobalLoggerLevel glmNone = TSBGlobalLoggerLevel.glmNone;
		public const TSBGlobalLoggerLevel glmError = TSBGlobalLoggerLevel.glmError;
		public const TSBGlobalLoggerLevel glmWarning = TSBGlobalLoggerLevel.glmWarning;
		public const TSBGlobalLoggerLevel glmInfo = TSBGlobalLoggerLevel.glmInfo;
		public const TSBGlobalLoggerLevel glmDebug = TSBGlobalLoggerLevel.glmDebug;

		internal static TElCustomGlobalLogger G_DefaultGlobalLogger = null;
		internal static bool G_DefaultGlobalLoggerOwned = false;

		public static void SetDefaultGlobalLogger(TElCustomGlobalLogger Logger, bool FreeOnRemoval)
		{
			// Assigning the logger that is already current returns at once, before the lock is
			// taken, so an owned logger is never freed and then reinstalled.
			if ((object)G_DefaultGlobalLogger == (object)Logger)
			{
				return;
			}

			SBUtils.__Global.AcquireGlobalLock();
			try
			{
				TElCustomGlobalLogger T = G_DefaultGlobalLogger;
				G_DefaultGlobalLogger = Logger;
				// The previous logger is unregistered and freed only if it was owned. Loggers
				// supplied with FreeOnRemoval false stay alive for the caller.
				if (T != null && G_DefaultGlobalLoggerOwned)
				{
					SBUtils.__Global.UnregisterGlobalObject(T);
					object Obj = T;
					SBUtils.__Global.FreeAndNil(ref Obj);
					T = null;
				}
				G_DefaultGlobalLoggerOwned = FreeOnRemoval;
				if (FreeOnRemoval && Logger != null)
				{
					SBUtils.__Global.RegisterGlobalObject(Logger);
				}
			}
			finally
			{
				SBUtils.__Global.ReleaseGlobalLock();
			}
		}

		public static TElCustomGlobalLogger GetDefaultGlobalLogger()
		{
			TElCustomGlobalLogger result = null;
			// Checks for null both before and after taking the lock, so concurrent first calls
			// create only one default logger.
			if (G_DefaultGlobalLogger == null)
			{
				SBUtils.__Global.AcquireGlobalLock();
				try
				{
					if (G_DefaultGlobalLogger == null)
					{
						// Create the default logger.
						result = new TElStandardGlobalLogger();
						SBUtils.__Global.RegisterGlobalObject(result);
						G_DefaultGlobalLogger = result;
						G_DefaultGlobalLoggerOwned = true;
					}
				}
				finally
				{
					SBUtils.__Global.ReleaseGlobalLock();
				}
			}
			result = G_DefaultGlobalLogger;
			return result;
		}

		/// <summary>
		/// The lazily created default logger starts disabled, so these entries are dropped until
		/// Enabled is set.
		/// </summary>
		public static void RecordEntryInGlobalLog(TSBGlobalLoggerLevel Level, string Source, string Line)
		{
			GetDefaultGlobalLogger().LogEntry(Level, Source, Line);
		}
	}
}
