/*
 * Declares an empty class __Global and a class Unit that derives from it.
 */
namespace SBSharedResource
{
    using global::System;
    using global::System.Net;
    using global::SBUtils;
    using global::SBTypes;
    using global::SBStringUtils;

    public class __Global
    {
    }

    public class Unit : __Global
    {
    }
}
