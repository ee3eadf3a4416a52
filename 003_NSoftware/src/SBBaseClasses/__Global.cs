/*
 * Holds shared helpers for the base classes: aliases for the trace destination values, wrappers
 * around TElSet.Include and Exclude, and the process-wide exception handler.
 * DefaultExceptionHandler is the path TElSet takes when a comparison throws. It logs the exception
 * through the dumper, asks the current handler, logs the answer and returns it; a true answer
 * makes the caller rethrow. The handler is created on first use under the global lock and can be
 * replaced with SetDefaultExceptionHandler.
 */
using System;
using SBBaseClasses;
using SBDumper;
using SBUtils;
namespace SBBaseClasses
{
    public static partial class __Global
    {
        public const TSBTraceDestination tdDefault = TSBTraceDestination.tdDefault;
        public const TSBTraceDestination tdDebug = TSBTraceDestination.tdDebug;
        public const TSBTraceDestination tdTrace = TSBTraceDestination.tdTrace;
        public const TSBTraceDestination tdStdErr = TSBTraceDestination.tdStdErr;
        public const TSBTraceDestination tdStdOut = TSBTraceDestination.tdStdOut;
        public const TSBTraceDestination tdFile = TSBTraceDestination.tdFile;
        public const TSBTraceDestination tdNone = TSBTraceDestination.tdNone;
        /// <summary>
        /// Stays null until the first GetDefaultExceptionHandler call or a
        /// SetDefaultExceptionHandler call.
        /// </summary>
        internal static TElCustomExceptionHandler G_DefaultExceptionHandler = null;
        public static void Include(TElSet TargetSet, Object Element)
        {
            TargetSet.Include(Element);
        }
        public static void Exclude(TElSet TargetSet, Object Element)
        {
            TargetSet.Exclude(Element);
        }
        public static bool DefaultExceptionHandler(System.Exception Exception, String InternalObjectID)
        {
            bool R /* result */;
            // Logging runs only when a dumper exists and its level is non-zero; both dumper writes
            // use the debug level.
            if (SBDumper.__Global.Dumper != null && (int) SBDumper.__Global.Dumper.Level != 0)
                SBDumper.__Global.Dumper.WriteException(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Base", "SBUtils", "", "DefaultExceptionHandler", Exception);
            R = GetDefaultExceptionHandler().HandleException(Exception);
            if (SBDumper.__Global.Dumper != null && (int) SBDumper.__Global.Dumper.Level != 0)
                SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Base", "SBUtils", "", "DefaultExceptionHandler", "Result: " + SBUtils.__Global.SBBoolToStr(R));
            return R;
        }
        /// <summary>
        /// The previous handler is freed after the new one is installed, so callers must not keep
        /// using it. Setting null makes the next lookup build a fresh standard handler.
        /// </summary>
        public static void SetDefaultExceptionHandler(TElCustomExceptionHandler Handler)
        {
            TElCustomExceptionHandler V;
            V = G_DefaultExceptionHandler;
            G_DefaultExceptionHandler = Handler;
            if (V != null)
            {
                Object cf1 = V;
                SBUtils.__Global.FreeAndNil(ref cf1);
                V = (TElCustomExceptionHandler) cf1;
            };
        }
        public static TElCustomExceptionHandler GetDefaultExceptionHandler()
        {
            TElCustomExceptionHandler Temp;
            TElCustomExceptionHandler R /* result */;
            // The null check is repeated inside the lock, so a thread that waited for the lock
            // reuses the handler the first thread made. The new handler is registered as a global
            // object before it is stored in the field.
            if (G_DefaultExceptionHandler == null)
            {
                SBUtils.__Global.AcquireGlobalLock();
                try
                {
                    if (G_DefaultExceptionHandler == null)
                    {
                        Temp = new TElStandardExceptionHandler();
                        SBUtils.__Global.RegisterGlobalObject(Temp);
                        G_DefaultExceptionHandler = Temp;
                    };
                }
                finally
                {
                    SBUtils.__Global.ReleaseGlobalLock();
                };
            };
            R = G_DefaultExceptionHandler;
            return R;
        }
    }
}
