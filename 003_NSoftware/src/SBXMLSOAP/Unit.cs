/*
 * Unit exposes the SOAP signature registry and constants by inheriting __Global.
 */
using SBConstants;
using SBUtils;
using SBStrUtils;
using SBXMLDefs;
using SBX509;
using SBXMLCore;
using SBXMLSOAPCore;

namespace SBXMLSOAP
{
    public class Unit : __Global
    {
    }
}
