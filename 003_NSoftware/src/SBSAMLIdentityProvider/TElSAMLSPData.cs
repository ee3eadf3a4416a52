/*
 * Holds a service provider's session index, a string that starts empty and is released in Destroy
 * before the base cleanup runs.
 */
using SBUtils;

using SBXMLSAMLCore;

namespace SBSAMLIdentityProvider
{
 public class TElSAMLSPData : SBBaseClasses.TSBDisposableBase
{
    private string FSessionIndex;
    public TElSAMLSPData()
        : base()
    {
        FSessionIndex = SBStrUtils.__Global.EmptyString;
    }
    
    public override void Destroy()
    {

        SBUtils.__Global.ReleaseString(ref FSessionIndex);
        base.Destroy();
    }
    
    public string SessionIndex
    {
        get
        {
            return FSessionIndex;
        }
        set
        {
            FSessionIndex = value;
        }
    }
    
}
}
