/*
 * Carries an info byte string for an extension with the fixed type 0xFF01, encoded as a one-byte
 * length followed by the bytes. SetExtensionData accepts input only when that length byte matches
 * the rest of the array and otherwise empties the info; GetExtensionData rebuilds the encoding
 * from the info field. UseSignalingCipherSuite is a separate flag that Assign copies but that
 * plays no part in the encoding.
 */
using System.Runtime.InteropServices;
using SBBaseClasses;
using SBUtils;
using SBSSLCommon;

namespace SBSSLCommon {
public class TElRenegotiationInfoSSLExtension : TElCustomSSLExtension {

    //-------------------------------------------------

    private byte[] FInfo;
    private bool FUseSignalingCipherSuite;

    private void SetInfo(byte[] Value)
    {
        // Passes the value through CloneArray, while the Info getter returns the stored field
        // itself.
        FInfo = SBUtils.__Global.CloneArray(Value);
    }

    //---------------------------------------------------------
    protected override void SetExtensionType(int Value)
    {
        return;
    }

    //---------------------------------------------------------
    protected override int GetExtensionType()
    {
        int result = 0xFF01;
        return result;
    }

    //---------------------------------------------------------
    protected override void SetExtensionData(byte[] Value)
    {
        int len;

        // The base setter calls the Clear override below, which empties FInfo before it is rebuilt
        // here.
        base.SetExtensionData(Value);


        if ((Value != null ? Value.Length : 0) >= 1)
        {
            len = Value[0];

            // Example: {3, a, b, c} sets the info to those three bytes; {3, a, b} or an empty
            // input leaves it empty.
            if (len == (Value != null ? Value.Length : 0) - 1)
            {
                SBUtils.__Global.SetLength(ref FInfo, len);
                SBUtils.__Global.SBMove(Value, 1, FInfo, 0, len);
            }

            else
                SBUtils.__Global.SetLength(ref FInfo, 0);
        }
        else
            SBUtils.__Global.SetLength(ref FInfo, 0);
    }

    //---------------------------------------------------------
    protected override byte[] GetExtensionData()
    {
        int i;
        byte[] result = null;
        i = (FInfo != null ? FInfo.Length : 0);
        // Empty info still encodes as the single byte {0}, so the result is at least one byte
        // long.
        if (i > 0)
        {
            SBUtils.__Global.SetLength(ref result, 1 + i);
            result[0] = (byte)(i & 0xFF);
            SBUtils.__Global.SBMove(FInfo, 0, result, 1, i);
        }
        else
        {
            SBUtils.__Global.SetLength(ref result, 1);
            result[0] = 0;
        }

        return result;
    }

    //---------------------------------------------------------
    protected override bool GetSupportedByTLS10()
    {
        bool result = true;
        return result;
    }

    //---------------------------------------------------------
    protected override bool GetSupportedByTLS13()
    {
        bool result = false;
        return result;
    }

    //---------------------------------------------------------
    protected override bool GetTLS13AllowedInHelloRetryRequest()
    {
        bool result = false;
        return result;
    }

    //---------------------------------------------------------
    protected override TSBSSLExtensionDisposition GetTLS13Disposition()
    {
        TSBSSLExtensionDisposition result = TSBSSLExtensionDisposition.tedUnknown;
        return result;
    }

    //---------------------------------------------------------
    protected override int GetTLS13SupportedDispositions()
    {
        int result = 0;
        return result;
    }

    public TElRenegotiationInfoSSLExtension() : base()
    {
        // Starts with the signaling flag off and no info array.
        FUseSignalingCipherSuite = false;
    }

    public override void Destroy()
    {
        SBUtils.__Global.ReleaseArray(ref FInfo);
        base.Destroy();
    }

    public override void Assign(TElCustomSSLExtension Source)
    {
        if (!(Source is TElRenegotiationInfoSSLExtension))
            throw new EConvertError("Invalid object type");

        // base.Assign calls the Clear override, so FInfo is emptied before the source's array
        // replaces it.
        base.Assign(Source);
        FInfo = SBUtils.__Global.CloneArray((Source as TElRenegotiationInfoSSLExtension).FInfo);
        FUseSignalingCipherSuite = (Source as TElRenegotiationInfoSSLExtension).UseSignalingCipherSuite;
    }

    //------------------------------------------------
    public override void Clear()
    {
        // Resets only the info bytes; the flag and the base fields keep their values.
        SBUtils.__Global.SetLength(ref FInfo, 0);
    }

    //-------------------------------------------------
    public byte[] Info
    {
        get { return FInfo; }
        set { TElRenegotiationInfoSSLExtension _ = this; _.SetInfo(value); }
    }

    //-------------------------------------------------
    public bool UseSignalingCipherSuite
    {
        get { return FUseSignalingCipherSuite; }
        set { FUseSignalingCipherSuite = value; }
    }

}
}
