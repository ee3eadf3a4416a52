/*
 * Holds the process-wide XML DC encoder, creating it lazily and registering it as a global object.
 */
using SBUtils;
using SBRDN;
using SBStringList;
using SBConstants;
using SBXMLParser;
namespace SBDCXMLEnc{
public class __Global
{
    internal static SBDCEnc.TElDCEncoding G_DCXMLEncoding = null;

    public static SBDCEnc.TElDCEncoding DCXMLEncoding()
    {
        SBDCEnc.TElDCEncoding Result = default(SBDCEnc.TElDCEncoding);

        // The null check is repeated inside the global lock so that concurrent first calls create
        // and register only one instance.
        if ((G_DCXMLEncoding == null))
        {
            SBUtils.__Global.AcquireGlobalLock();
            try
            {
                if ((G_DCXMLEncoding == null))
                {
                    G_DCXMLEncoding = new TElDCXMLEncoding();
                    SBUtils.__Global.RegisterGlobalObject(G_DCXMLEncoding);
                }
            }
            finally
            {
                SBUtils.__Global.ReleaseGlobalLock();
            }

        }

        Result = G_DCXMLEncoding;
        return Result;
    }
}
}
