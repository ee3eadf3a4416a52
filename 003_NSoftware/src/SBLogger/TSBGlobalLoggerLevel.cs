/*
 * Global logger levels, numbered from 0 for none up to 4 for debug.
 */
namespace SBLogger
{
    public enum TSBGlobalLoggerLevel : int
    {
        glmNone = 0,
        glmError = 1,
        glmWarning = 2,
        glmInfo = 3,
        glmDebug = 4,
    }
}
