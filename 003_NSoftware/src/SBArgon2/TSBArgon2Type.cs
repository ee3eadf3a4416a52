/*
 * Declares a static class whose only member is one public static uint field.
 */
using SBUtils;
using SBThreading;

namespace SBArgon2
{
    static class TSBArgon2Type
    {
        public static uint hnl;
    }
}
