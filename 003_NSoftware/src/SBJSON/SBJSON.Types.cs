/*
 * Enum of JSON scalar kinds: null, boolean, string and number.
 */
using SBUtils;

namespace SBJSON
{
    public enum TSBJsonType
    {
        jsonNull = 0,
        jsonBoolean = 1,
        jsonString = 2,
        jsonNumber = 3
    }
}
