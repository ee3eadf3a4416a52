/*
 * Holds a single static int field, Reserved, in an internal static class.
 */
namespace SBSocket
{
    internal static class TElSocketType
    { 
        
        public static int Reserved;
    }
}
