/*
 * Declares Unit, a public subclass of __Global with an empty constructor.
 */
using SBOfficeCommon;
namespace SBOfficeBinaryCore
{
    public class Unit : __Global
    {
        public Unit()
        {
        }
    }
}
