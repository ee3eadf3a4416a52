/*
 * Empty holder types for this namespace.
 */
namespace SBKMIPMessage
{
    public class __Global
    {
    }

    public class Unit : __Global
    {
    }
}
