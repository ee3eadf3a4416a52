/*
 * Delegates and enumerations for the dumper: event-registration and filtering callbacks, payload
 * content kind, detail levels, flush timing and log rotation. The Hide and Cont flags are ref, so
 * the raiser reads back whatever a handler sets; with several handlers attached, each sees the
 * value left by the one before.
 */
namespace SBDumper
{
    public delegate void TSBDumperAfterEventRegisteredEvent(object Sender, TElDumperEvent Evt);
    public delegate void TSBDumperBeforeEventRegisteredEvent(object Sender, TElDumperEvent Evt, ref bool Hide);

    public enum TSBDumperContentType
    {
        dctString = 0,
        dctBinary = 1,
    }

    /// <summary>
    /// Only 0 to 6 are distinct values; every other member aliases ddlNone, ddlFatal or ddlTrace. A
    /// switch cannot hold separate cases for an alias and its target, and ToString on an aliased
    /// value may return any of its names.
    /// </summary>
    public enum TSBDumperDetailLevel
    {
        ddlNone = 0,
        ddlFatal = 1,
        ddlError = 2,
        ddlWarning = 3,
        ddlInfo = 4,
        ddlDebug = 5,
        ddlTrace = 6,
        ddlOff = ddlNone,
        ddlSilent = ddlNone,
        ddlNoDetails = ddlNone,
        ddlNoDump = ddlNone,
        ddlDefault = ddlNone,
        ddlDisabled = ddlNone,
        ddlNothing = ddlNone,
        dlNone = ddlNone,
        ddlCritical = ddlFatal,
        ddlDetailedDebug = ddlTrace,
        ddlTraceOff = ddlNone,
    }

    public delegate void TSBDumperEventBouncedEvent(object Sender, TElDumperEvent Evt);
    /// <summary>
    /// Unlike the filter callback, this one has no ref flag and also receives ThreadID and
    /// ObjectID.
    /// </summary>
    public delegate void TSBDumperEventFilteredOutEvent(object Sender, TSBDumperDetailLevel Level, string SourcePackage, string SourceModule, string SourceClass, string SourceMethod, byte[] Content, TSBDumperContentType ContentType, string ThreadID, string ObjectID);
    public delegate void TSBDumperFilterEventEvent(object Sender, TSBDumperDetailLevel Level, string SourcePackage, string SourceModule, string SourceClass, string SourceMethod, byte[] Content, TSBDumperContentType ContentType, ref bool Cont);

    public enum TSBDumperFlushMode
    {
        dfmImmediateFlush = 0,
        dfmUponReachingMaxCount = 1,
        dfmManual = 2,
    }

    public enum TSBDumperRotationMode
    {
        drmNoRotation = 0,
        drmDeleteOlder = 1,
        drmKeepOlder = 2,
    }
}
