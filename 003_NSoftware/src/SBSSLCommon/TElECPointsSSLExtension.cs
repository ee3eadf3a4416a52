/*
 * Keeps a list of one-byte point format codes for an extension whose type is fixed at 11. The
 * encoded form is a count byte followed by the codes: SetExtensionData parses such bytes into the
 * list and GetExtensionData rebuilds bytes from it, so the list, not the stored raw bytes, decides
 * the output. SetPointType adds or removes a single code, adding only codes that are absent.
 */
using SBBaseClasses;
using SBUtils;
using SBSSLCommon;

namespace SBSSLCommon {
public class TElECPointsSSLExtension : TElCustomSSLExtension {

    //-------------------------------------------------

    private byte[] FPoints;
	protected override void SetExtensionType(int Value)
	{
		return;
	}
	
	
	//---------------------------------------------------------
	protected override int GetExtensionType()
	{
		int result = 11;
		return result;
	}
	
	
	//---------------------------------------------------------
	protected override void SetExtensionData(byte[] Value)
	{
		int len, i, j;
		
		// The base call stores the raw bytes and does not touch FPoints; the list is replaced only
		// when the input is well formed, otherwise it keeps its earlier contents.
		base.SetExtensionData(Value);
		len = (Value != null ? Value.Length : 0);
		// Needs a count byte and at least one code.
		if (len < 2)
			return;
		
		j = Value[0];
		// The count must match the bytes that follow: {3, 0, 1, 2} gives the list {0, 1, 2}, while
		// {3, 0, 1} is ignored.
		if (j != len - 1)
			return;
		
		SBUtils.__Global.SetLength(ref FPoints, 0);
		for (i = 1; i <= j; i++) 
		{
			SBUtils.__Global.SetLength(ref FPoints, (FPoints != null ? FPoints.Length : 0) + 1);
			FPoints[(FPoints != null ? FPoints.Length : 0) - 1] = Value[i];
		}
	}
	
	
	//---------------------------------------------------------
	protected override byte[] GetExtensionData()
	{
		int len, i;
byte[] result = null;
		
		// Example: the list {0, 1} encodes as {2, 0, 1}; an empty list gives the single byte {0}.
		len = (FPoints != null ? FPoints.Length : 0);
		SBUtils.__Global.SetLength(ref result, len + 1);
		result[0] = (byte)((FPoints != null ? FPoints.Length : 0) % 255);
		
		for (i = 1; i <= (FPoints != null ? FPoints.Length : 0); i++) 
		{
			result[i] = FPoints[i - 1];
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

    public TElECPointsSSLExtension() : base()
    {
        SBUtils.__Global.SetLength(ref FPoints, 0);
    }

    public override void Destroy()
    {
        // This is the base Clear, which leaves FPoints alone; the array is released on the next
        // line.
        Clear();
        SBUtils.__Global.ReleaseArray(ref FPoints);
        base.Destroy();
    }

    public override void Assign(TElCustomSSLExtension Source)
    {
        if (!(Source is TElECPointsSSLExtension))
            throw new EConvertError("Invalid object type");

        base.Assign(Source);
        // base.Assign has already copied the common fields; the point list is taken from the
        // source through CloneArray.
        FPoints = SBUtils.__Global.CloneArray((Source as TElECPointsSSLExtension).FPoints);
    }

    //-----------------------------------------------------------
    public void SetPointType(byte Point, bool Enabled)
    {
        int i;

        i = 0;
        while ((i < (FPoints != null ? FPoints.Length : 0)) && (FPoints[i] != Point))
        {
            i++;
        }

        // Disabling a present code shifts later entries left and shrinks the array, keeping order:
        // {0, 1, 2} without 1 becomes {0, 2}. Enabling an absent code appends it; the other two
        // cases change nothing.
        if ((i < (FPoints != null ? FPoints.Length : 0)) && (!Enabled))
        {
            while (i < (FPoints != null ? FPoints.Length : 0) - 1)
            {
                FPoints[i] = FPoints[i + 1];
                i++;
            }

            SBUtils.__Global.SetLength(ref FPoints, (FPoints != null ? FPoints.Length : 0) - 1);
        }
        else if ((i == (FPoints != null ? FPoints.Length : 0)) && (Enabled))
        {
            SBUtils.__Global.SetLength(ref FPoints, (FPoints != null ? FPoints.Length : 0) + 1);
            FPoints[(FPoints != null ? FPoints.Length : 0) - 1] = Point;
        }
    }

    //-------------------------------------------------
    public bool GetPointType(byte Point)
    {
        int i;
        bool result;
        i = 0;
        while ((i < (FPoints != null ? FPoints.Length : 0)) && (FPoints[i] != Point))
            i++;

        result = (i < (FPoints != null ? FPoints.Length : 0));

        return result;
    }
}
}
