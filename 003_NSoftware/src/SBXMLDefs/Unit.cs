/*
 * Declares an empty Unit class deriving from __Global and five internal static classes, each
 * holding one public, mutable static Value field of a primitive, array or string type.
 */
namespace SBXMLDefs
{
    public class Unit : __Global
    {
    }
    internal static class TElXMLCanonicalizationMethod
    {
        public static short Value;
    }
    internal static class TElXMLTextType
    {
        public static short Value;
    }
    internal static class XMLChar
    {
        public static char Value;
    }
    internal static class XMLCharArray
    {
        public static char[] Value;
    }
    internal static class XMLString
    {
        public static string Value;
    }
}
