/*
 * Builds the outgoing bytes for an extension with the fixed type 14 from a list of integer
 * protection profile ids and an MKI byte string. Only the encoding direction is overridden:
 * incoming bytes go to the base setter and are not parsed into the profile list. The profile and
 * MKI property setters store the caller's arrays as given, so later changes to those arrays show
 * up in the next encoding.
 */
using SBBaseClasses;
using SBUtils;
using SBSSLCommon;

namespace SBSSLCommon {
public class TElUseSRTPSSLExtension : TElCustomSSLExtension {
    //-------------------------------------------------

    private int[] FSrtpProtectionProfiles;
    private byte[] FSrtpMKI;
	protected override void SetExtensionType(int Value)
	{
		return;
	}
	
	
	//---------------------------------------------------------
	protected override int GetExtensionType()
	{
		int result = 14;
		return result;
	}
	
	
	//---------------------------------------------------------
	protected override byte[] GetExtensionData()
	{
		int i, n;
byte[] buf;
		
		buf = SBUtils.__Global.EmptyArray();
		
		// Each profile id becomes two big-endian bytes taken from its low 16 bits.
		for (i = 0; i <= (FSrtpProtectionProfiles != null ? FSrtpProtectionProfiles.Length : 0) - 1; i++) 
		{
			buf = SBUtils.__Global.SBConcatArrays(buf, SBUtils.__Global.GetByteArrayFromBytes((byte)(FSrtpProtectionProfiles[i] >> 8), (byte)(FSrtpProtectionProfiles[i] & 255)));
		}
		
		n = (buf != null ? buf.Length : 0);
		
		// The list gets a two-byte length prefix; with no profiles a single zero profile is
		// written instead, giving {0, 2, 0, 0}.
		if (n > 0)
			buf = SBUtils.__Global.SBConcatArrays(SBUtils.__Global.GetByteArrayFromBytes((byte)(n >> 8), (byte)(n & 255)), buf);
		else
			buf = SBUtils.__Global.SBConcatArrays(SBUtils.__Global.GetByteArrayFromBytes((byte)0, (byte)2), SBUtils.__Global.GetByteArrayFromBytes((byte)0, (byte)0));
		
		// Shortens the stored MKI itself so its length fits the one-byte prefix.
		if ((FSrtpMKI != null ? FSrtpMKI.Length : 0) > 255)
			SBUtils.__Global.SetLength(ref FSrtpMKI, 255);
		
		// Example: profiles {1, 2} and a zero-length MKI encode as {0, 4, 0, 1, 0, 2, 0}.
		buf = SBUtils.__Global.SBConcatArrays(buf, SBUtils.__Global.SBConcatArrays((byte)(FSrtpMKI != null ? FSrtpMKI.Length : 0), FSrtpMKI));
		
		return buf;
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
		int result = 7;
		return result;
	}

    public TElUseSRTPSSLExtension()
        : base()
    { }

    public override void Destroy()
    {
        Clear();
        base.Destroy();
    }

    public override void Assign(TElCustomSSLExtension Source)
    {
        if (!(Source is TElUseSRTPSSLExtension))
            throw new EConvertError("Invalid object type");

        base.Assign(Source);

        // Passes both arrays through CloneArray, while the property setters assign the caller's
        // arrays directly.
        FSrtpProtectionProfiles = SBUtils.__Global.CloneArray((Source as TElUseSRTPSSLExtension).FSrtpProtectionProfiles);
        FSrtpMKI = SBUtils.__Global.CloneArray((Source as TElUseSRTPSSLExtension).FSrtpMKI);
    }

    //---------------------------------------------------------
    public void AddProfile(int ProfileID)
    {
        // Appends without checking for duplicates; the list grows by one each call.
        SBUtils.__Global.SetLength(ref FSrtpProtectionProfiles, (FSrtpProtectionProfiles != null ? FSrtpProtectionProfiles.Length : 0) + 1);
        FSrtpProtectionProfiles[(FSrtpProtectionProfiles != null ? FSrtpProtectionProfiles.Length : 0) - 1] = ProfileID;
    }

    //---
    public int[] SrtpProtectionProfiles
    {
        set { FSrtpProtectionProfiles = value; }
        get { return FSrtpProtectionProfiles; }
    }

    //---
    public byte[] SrtpMKI
    {
        set { FSrtpMKI = value; }
        get { return FSrtpMKI; }
    }
}
}
