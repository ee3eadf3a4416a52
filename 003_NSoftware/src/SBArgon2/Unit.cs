/*
 * Exposes the members of __Global through a public class named Unit, adding nothing.
 */
using SBUtils;
using SBThreading;

namespace SBArgon2
{
    public class Unit : __Global
    {

    }
}
