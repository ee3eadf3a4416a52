/*
 * Exposes the members of __Global through a public class named Unit, adding nothing.
 */
using SBUtils;

namespace SBBLAKE2
{
    public class Unit : __Global
    {
    }
}
