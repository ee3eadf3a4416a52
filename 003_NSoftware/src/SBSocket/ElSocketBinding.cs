/*
 * Declares an internal static class holding just one static TElClientSocketBinding field named
 * Reserved.
 */
namespace SBSocket
{
    using global::System;
    using global::SBUtils;
    using global::SBStringUtils;
    using global::System.Net;
    using global::System.Net.Sockets;
    using global::SBSharedResource;
    using global::SBTypes;

    internal static class ElSocketBinding
    {
        public static TElClientSocketBinding Reserved;
    }
}
