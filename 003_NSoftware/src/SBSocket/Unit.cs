/*
 * Declares an empty class Unit, derived from this namespace's __Global class, which adds no
 * members of its own.
 */
namespace SBSocket
{
    using global::System;
    using global::SBUtils;
    using global::SBTypes;
    using global::SBSharedResource;
    using global::SBStringUtils;

    using global::System.Threading;

    using global::System.Net.Sockets;
    using global::System.Net;



    using System.Net.NetworkInformation;
    using SBStringList;

    public class Unit : __Global
    {
    }
}
