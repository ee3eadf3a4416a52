/*
 * Declares internal static holder classes, each with one public static mutable field named Value,
 * plus an empty Unit class. The int holders start at zero and the reference holders start null, so
 * a reader must allow for an unassigned slot. Each holder is one process-wide slot shared by every
 * caller.
 */
namespace SBLzmaCommon {
    public class Unit : __Global
    {
    }

    internal static class SRes
    {
        /// <summary>
        /// Defaults to 0 until it is assigned, and all users of SRes read and write this same slot.
        /// </summary>
        public static int Value;
    }

    internal static class WRes
    {
        public static int Value;
    }

    internal static class PISeqInStream
    {
        /// <summary>
        /// Null until assigned, and the same null default holds for each reference-typed holder
        /// below.
        /// </summary>
        public static ISeqInStream Value = null;
    }

    internal static class PISeqOutStream
    {
        public static ISeqOutStream Value = null;
    }

    internal static class PISeekInStream
    {
        public static ISeekInStream Value = null;
    }

    internal static class PICompressProgress
    {
        public static ICompressProgress Value = null;
    }

    internal static class PISzAlloc
    {
        public static ISzAlloc Value = null;
    }

    internal static class PTElMatchFinder
    {
        public static TElMatchFinder Value = null;
    }

    internal static class PIMatchFinder
    {
        public static IMatchFinder Value = null;
    }

    internal static class PElLZFindThread
    {
        public static TElLZFindThread Value = null;
    }

    internal static class PTElMtSync
    {
        public static TElMtSync Value = null;
    }

    internal static class PTElMatchFinderMt
    {
        public static TElMatchFinderMt Value = null;
    }

}
