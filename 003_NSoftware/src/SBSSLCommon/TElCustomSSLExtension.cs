/*
 * Holds one TLS hello extension as a numeric type, raw data bytes and flags for enabled, server
 * side and hello-retry use, and declares version and disposition queries that default to false, 0
 * or tedUnknown. The public properties go through protected virtual getters and setters, so a
 * subclass can fix the type and build or parse the bytes from its own fields. Assign and the data
 * setter both call the virtual Clear first, so a subclass's own reset runs before any new state is
 * stored.
 */
using SBBaseClasses;
using SBUtils;
using SBSSLCommon;

namespace SBSSLCommon {
public class TElCustomSSLExtension : TSBDisposableBase {
    /// <summary>
    /// Type code: 0 on a new object, since the constructor does not set it, and -1 after Clear.
    /// </summary>
    protected internal int FExtensionType;
    protected internal byte[] FExtensionData;
    protected internal bool FEnabled;
    protected internal bool FServer;
	protected internal bool FHelloRetryRequest;
	
	
	//---------------------------------------------------------
	protected virtual void SetExtensionType(int Value)
	{
		FExtensionType = Value;
	}
	
	
	//---------------------------------------------------------
	protected virtual int GetExtensionType()
	{
		int result = FExtensionType;
		return result;
	}
	
	
	//---------------------------------------------------------
	protected virtual void SetExtensionData(byte[] Value)
	{
		// Setting data first resets the object; the type and the retry flag are kept across the
		// reset before the new bytes are stored.
		int OldType = FExtensionType;
		bool OldHelloRetryRequest = FHelloRetryRequest;
		Clear();
		FExtensionType = OldType;
		FHelloRetryRequest = OldHelloRetryRequest;
		FExtensionData = SBUtils.__Global.CloneArray(Value);
	}
	
	
	//---------------------------------------------------------
	protected virtual byte[] GetExtensionData()
	{
		byte[] result = FExtensionData;
		return result;
	}
	
	
	//---------------------------------------------------------
	protected virtual bool GetSupportedByTLS10()
	{
		// Base defaults; each subclass in this document overrides all five capability getters with
		// its own constants.
		bool result = false;
		return result;
	}
	
	
	//---------------------------------------------------------
	protected virtual bool GetSupportedByTLS13()
	{
		bool result = false;
		return result;
	}
	
	
	//---------------------------------------------------------
	protected virtual bool GetTLS13AllowedInHelloRetryRequest()
	{
		bool result = false;
		return result;
	}
	
	
	//---------------------------------------------------------
	protected virtual int GetTLS13SupportedDispositions()
	{
		int result = 0;
		return result;
	}
	
	
	//---------------------------------------------------------
	protected virtual TSBSSLExtensionDisposition GetTLS13Disposition()
	{
		TSBSSLExtensionDisposition result = TSBSSLExtensionDisposition.tedUnknown;
		return result;
	}

    /// <summary>
    /// Starts disabled, client side and not marked for hello retry.
    /// </summary>
    public TElCustomSSLExtension() : base()
    {
        FEnabled = false;
        FHelloRetryRequest = false;
    }

    public override void Destroy()
    {
        // Only the data buffer is released at this level.
        SBUtils.__Global.ReleaseArray(ref FExtensionData);
        base.Destroy();
    }

    public virtual void Assign(TElCustomSSLExtension Source)
    {
        // Clear is virtual, so a subclass override resets its own fields before the copy below;
        // Enabled and Server survive Clear but are overwritten from the source here.
        Clear();
        FExtensionType = Source.FExtensionType;
        FExtensionData = SBUtils.__Global.CloneArray(Source.FExtensionData);
        FEnabled = Source.FEnabled;
        FServer = Source.FServer;
        FHelloRetryRequest = Source.FHelloRetryRequest;
    }

    //------------------------------------------------------
    public virtual void Clear()
    {
        // -1 marks no type; Enabled and Server keep their values through a Clear.
        FExtensionType = -1;
        SBUtils.__Global.SetLength(ref FExtensionData, 0);
        FHelloRetryRequest = false;
    }

    //--
    public int ExtensionType
    {
        // Goes through the virtual getter, so a subclass with a fixed code reports that code even
        // though its setter drops the assigned value.
        get { return (GetExtensionType()); }

        set { SetExtensionType(value); ; }
    }

    //--
    public byte[] ExtensionData
    {
        get { return (GetExtensionData()); }

        set { SetExtensionData(value); }
    }

    //--
    public bool Enabled
    {
        get { return FEnabled; }
        set { FEnabled = value; }
    }

    //--
    public bool Server
    {
        get { return FServer; }
        set { FServer = value; }
    }

    //-------------------------------------------------
    public bool SupportedByTLS10
    {
        get { return GetSupportedByTLS10(); }
    }

    //-------------------------------------------------
    public bool SupportedByTLS13
    {
        get { return GetSupportedByTLS13(); }
    }

    //-------------------------------------------------
    public bool TLS13AllowedInHelloRetry
    {
        get { return GetTLS13AllowedInHelloRetryRequest(); }
    }

    //-------------------------------------------------
    public TSBSSLExtensionDisposition TLS13Disposition
    {
        get { return GetTLS13Disposition(); }
    }

    //--
    public bool HelloRetryRequest
    {
        get { return FHelloRetryRequest; }
        set { FHelloRetryRequest = value; }
    }
}
}
