/*
 * Represents a fragment size limit as an enum value and encodes it as one code byte, 1 to 4 for
 * 512 to 4096, under the fixed type 1. SetExtensionData maps an incoming code to the enum and
 * GetExtensionData maps the enum back, so MaxLength is the state that is encoded. The constructor
 * and Clear both set the size to fl4096.
 */
using SBBaseClasses;
using SBUtils;
using SBSSLCommon;

namespace SBSSLCommon {
public class TElMaxFragmentLengthSSLExtension : TElCustomSSLExtension {

    private TSBSSLFragmentLength FLength;

	protected override void SetExtensionType(int Value)
	{
		return;
	}
	
	
	//---------------------------------------------------------
	protected override int GetExtensionType()
	{
		int result = 1;
		return result;
	}
	
	
	//---------------------------------------------------------
	protected override void SetExtensionData(byte[] Value)
	{
		// The base setter calls the Clear override, which resets FLength to fl4096, so empty input
		// leaves 4096 while a first byte outside 1 to 4 gives flUnknown.
		base.SetExtensionData(Value);

		if ((Value != null ? Value.Length : 0) > 0)
		{
			switch (Value[0])
			{
				case 1: 
					FLength = TSBSSLFragmentLength.fl512;
					break;
				case 2: 
					FLength = TSBSSLFragmentLength.fl1024;
					break;
				case 3: 
					FLength = TSBSSLFragmentLength.fl2048;
					break;
				case 4: 
					FLength = TSBSSLFragmentLength.fl4096;
					break;
				default:
					FLength = TSBSSLFragmentLength.flUnknown;
					break;

			}
		}
	}
	
	
	//---------------------------------------------------------
	protected override byte[] GetExtensionData()
	{
		// flUnknown encodes as an empty array; an enum value not handled by the switch leaves the
		// one-byte array holding 0.
		byte[] result = new byte[1];
		
		switch (FLength)
		{
			case TSBSSLFragmentLength.fl512: 
				result[0] = 1;
				break;
			case TSBSSLFragmentLength.fl1024: 
				result[0] = 2;
				break;
			case TSBSSLFragmentLength.fl2048: 
				result[0] = 3;
				break;
			case TSBSSLFragmentLength.fl4096: 
				result[0] = 4;
				break;
			case TSBSSLFragmentLength.flUnknown:
				result = SBUtils.__Global.EmptyArray();
				break;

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
		bool result = true;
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
		TSBSSLExtensionDisposition result = TSBSSLExtensionDisposition.tedClientHello;
		return result;
	}
	
	
	//---------------------------------------------------------
	protected override int GetTLS13SupportedDispositions()
	{
		int result = 5;
		return result;
	}

    public TElMaxFragmentLengthSSLExtension() : base()
    {
        FLength = TSBSSLFragmentLength.fl4096;
    }

    public override void Assign(TElCustomSSLExtension Source)
    {
        // Only another fragment-length extension is accepted, because FLength is read from the
        // source after base.Assign.
        if (!(Source is TElMaxFragmentLengthSSLExtension))
            throw new EConvertError("Invalid object type");

        base.Assign(Source);
        FLength = (Source as TElMaxFragmentLengthSSLExtension).FLength;
    }

    //---------------------------------------------------------
    public override void Clear()
    {
        // base.Clear empties the raw bytes and the retry flag; the size returns to the
        // constructor's default.
        base.Clear();
        FLength = TSBSSLFragmentLength.fl4096;
    }

    //--
    public TSBSSLFragmentLength MaxLength
    {
        get { return FLength; }
        set { FLength = value; }
    }
}
}
