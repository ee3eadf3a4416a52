/*
 * Keeps two flags for the pre-shared key exchange modes, one for mode byte 0 and one for mode byte
 * 1, and converts them to and from a count-prefixed byte list under the fixed type 45. Both flags
 * start true on a new object. SetExtensionData rebuilds the flags from incoming bytes, and
 * GetExtensionData encodes whatever the flags hold, so setting PSKOnly or PSKWithDHE directly
 * changes the output.
 */
using SBBaseClasses;
using SBUtils;
using SBSSLCommon;

namespace SBSSLCommon {
public class TElPSKExchangeModesSSLExtension : TElCustomSSLExtension {

    protected bool FPSKOnly;
    protected bool FPSKWithDHE;

	protected override void SetExtensionType(int Value)
	{
		return;
	}
	
	
	//---------------------------------------------------------
	protected override int GetExtensionType()
	{
		int result = 45;
		return result;
	}
	
	
	//---------------------------------------------------------
	protected override void SetExtensionData(byte[] Value)
	{
		int len, i;
		
		base.SetExtensionData(Value);
		
		// Flags are cleared first, so empty or malformed input leaves both false rather than the
		// constructor's true.
		FPSKOnly = false;
		FPSKWithDHE = false;
		
		if ((Value != null ? Value.Length : 0) < 1)
			return;
		
		len = Value[0];
		
		// Rejects a count byte that claims more bytes than the input holds.
		if ((len + 1) > (Value != null ? Value.Length : 0))
			return;
		
		// Every byte after the first is checked; 0 sets PSKOnly, 1 sets PSKWithDHE and other
		// values are skipped. Example: {2, 0, 1} sets both flags.
		for (i = 1; i <= (Value != null ? Value.Length : 0) - 1; i++) 
		{
			if (Value[i] == 0)
				FPSKOnly = true;
			else
				if (Value[i] == 1)
					FPSKWithDHE = true;
		}
		
	}
	
	
	//---------------------------------------------------------
	protected override byte[] GetExtensionData()
	{
		byte[] result;
		// Mode 0 comes before mode 1 behind a count byte: both flags give {2, 0, 1}, only
		// PSKWithDHE gives {1, 1}, neither gives {0}.
		if (FPSKOnly)
			if (FPSKWithDHE)
				result = SBUtils.__Global.GetByteArrayFromBytes((byte)2, (byte)0, (byte)1);
			else
				result = SBUtils.__Global.GetByteArrayFromBytes((byte)1, (byte)0);
		else
			if (FPSKWithDHE)
			result = SBUtils.__Global.GetByteArrayFromBytes((byte)1, (byte)1);
		else
			result = SBUtils.__Global.GetByteArrayFromByte((byte)0);
		return result;
	}
	
	
	//---------------------------------------------------------
	protected override bool GetSupportedByTLS10()
	{
		bool result = false;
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
		int result = 1;
		return result;
	}

    public TElPSKExchangeModesSSLExtension() : base()
    {
        FPSKOnly = true;
        FPSKWithDHE = true;
    }
    
    public override void Destroy()
    {
        base.Destroy();
    }

    public override void Assign(TElCustomSSLExtension Source)
    {
        if (!(Source is TElPSKExchangeModesSSLExtension))
            throw new EConvertError("Invalid object type");

        base.Assign(Source);

        FPSKOnly = (Source as TElPSKExchangeModesSSLExtension).FPSKOnly;
        FPSKWithDHE = (Source as TElPSKExchangeModesSSLExtension).FPSKWithDHE;
    }

    //--
    public bool PSKOnly
    {
        get { return FPSKOnly; }
        set { FPSKOnly = value; }
    }

    //--
    public bool PSKWithDHE
    {
        get { return FPSKWithDHE; }
        set { FPSKWithDHE = value; }
    }

}
}
