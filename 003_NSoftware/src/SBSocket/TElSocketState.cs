/*
 * An internal static class with one static int field, Reserved.
 */
namespace SBSocket
{
    internal static class TElSocketState
    { 
        
        public static int Reserved;
    }
}
