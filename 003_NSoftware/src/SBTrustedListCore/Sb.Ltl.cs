/*
 * Declares Unit, an empty subclass of __Global with only a parameterless constructor.
 */
using SBTrustedListCore;

using SBUtils;

using SBStrUtils;
namespace SBTrustedListCore
{
    public class Unit : __Global
    {
        public Unit()
        {
        }
    }
}
