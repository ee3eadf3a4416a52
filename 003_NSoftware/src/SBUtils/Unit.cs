/*
 * Declares Unit as a subclass of __Global with no members of its own.
 */
namespace SBUtils
{
    public class Unit : __Global
    {
    }
}
