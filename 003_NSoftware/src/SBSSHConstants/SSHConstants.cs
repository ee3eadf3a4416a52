/*
 * Declares an empty partial __Global class and an empty Unit class deriving from it.
 */
using SBConstants;
using SBUtils;
#pragma warning disable 1591
namespace SBSSHConstants {
    public partial class __Global {
    }
    /// <summary>
    /// Unit adds no members of its own and only inherits from __Global.
    /// </summary>
    public class Unit : __Global {
    }}
