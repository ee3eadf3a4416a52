/*
 * Declares an empty Unit class deriving from __Global.
 */
using SBRDN;
using SBTimestamp;
using SBDCEnc;

namespace SBDCXMLEnc
{
    public class Unit : __Global
    {
        public Unit()
        {
        }
    }
}
