/*
 * Offers the __Global transform members under the class name Unit, adding nothing.
 */
using SBXMLTransform;

namespace SBXMLTransform
{
    public class Unit : __Global
    {
    }
}
