/// <summary>
/// Snapshot of the SMTP server's advertised extensions and size limit, filled by a from a connected
/// client and cleared by c. Every value except dkb is read only when the server supports EHLO, so
/// against a server without EHLO all flags stay false and the size stays 0. Available reports that
/// EHLO flag. j copies another snapshot, and a null source resets this one.
/// </summary>
public class sbx200f8 : sbx200hl
{
    protected internal bool dka;

    protected internal bool b;

    protected internal bool dkb;

    protected internal bool d;

    protected internal bool dkc;

    protected internal bool dkd;

    /// <summary>
    /// Maximum message size reported by the client; 0 after a reset or when EHLO is not supported.
    /// </summary>
    protected internal int dke;

    protected internal bool dkf;

    protected internal bool dkg;

    protected internal bool dkh;

    /// <summary>
    /// Sets every flag to false and the size to 0. The constructor, a before reading, and j on a
    /// null source all call it.
    /// </summary>
    protected internal void c()
	{
		this.dka = false;
		this.b = false;
		this.dkb = false;
		this.d = false;
		this.dkc = false;
		this.dkd = false;
		this.dke = 0;
		this.dkf = false;
		this.dkg = false;
		this.dkh = false;
	}

    /// <summary>
    /// Clears first, so a null client or a server without EHLO leaves nothing behind from an
    /// earlier connection.
    /// </summary>
    protected internal void a(SBSMTPClient.TElSMTPClient client)
	{
		this.c();
		if (client == null)
			return;
		this.dkb = client.ExtensionEHLOSupported;
		if (this.dkb)
		{
			this.dka = client.ExtensionAuthLoginSupported;
			this.b = client.ExtensionAuthPlainSupported;
			this.d = client.ExtensionBinarySupported;
			this.dkc = client.ExtensionChunkingSupported;
			this.dkd = client.ExtensionDSNSupported;
			this.dke = client.MaxMessageSize;
			this.dkf = client.ExtensionSASLLoginSupported;
			this.dkg = client.ExtensionSizeSupported;
			this.dkh = client.ExtensionStatusCodesSupported;
		}
	}

	/// <summary>
	/// A null source resets this snapshot instead of failing, and any other non-sbx200f8 source
	/// goes to sbx200jo.c() before the casts.
	/// </summary>
	public override void j(sbx200hl source)
	{
		if (source == null)
		{
			this.c();
			return;
		}
		if ((source as sbx200f8) == null)
		    sbx200jo.c();
		base.j(source);
		this.dka = ((sbx200f8)source).dka;
		this.b = ((sbx200f8)source).b;
		this.dkb = ((sbx200f8)source).dkb;
		this.d = ((sbx200f8)source).d;
		this.dkc = ((sbx200f8)source).dkc;
		this.dkd = ((sbx200f8)source).dkd;
		this.dke = ((sbx200f8)source).dke;
		this.dkf = ((sbx200f8)source).dkf;
		this.dkg = ((sbx200f8)source).SizeSupported;
		this.dkh = ((sbx200f8)source).dkh;
	}

	public override sbx200hl i()
	{
		sbx200hl result = (sbx200hl)(new sbx200f8());
		return result;
	}

	public sbx200f8()
	{
		this.c();
	}

	public override void cj()
	{
		base.cj();
	}

	public bool e()
	{
		bool result = this.dka;
		return result;
	}

	public bool f()
	{
		bool result = this.b;
		return result;
	}

	public bool g()
	{
		bool result = this.dkb;
		return result;
	}

	public bool h()
	{
		bool result = this.d;
		return result;
	}

	public bool j()
	{
		bool result = this.dkc;
		return result;
	}

	public bool k()
	{
		bool result = this.dkd;
		return result;
	}

	public int m()
	{
		int result = this.dke;
		return result;
	}

	public bool n()
	{
		bool result = this.dkf;
		return result;
	}

	public bool o()
	{
		bool result = this.dkg;
		return result;
	}

	public bool p()
	{
		bool result = this.dkh;
		return result;
	}

    public bool AuthLoginSupported
    {
        get { return this.e(); }
    }

    public bool AuthPlainSupported
    {
        get { return this.f(); }
    }

    public bool Available
    {
        get { return this.g(); }
    }

    public bool BinarySupported
    {
        get { return this.h(); }
    }

    public bool ChunkingSupported
    {
        get { return this.j(); }
    }

    public bool DsnSupported
    {
        get { return this.k(); }
    }

    public int MaxMessageSize
    {
        get { return this.m(); }
    }

    public bool SaslSupported
    {
        get { return this.n(); }
    }

    public bool SizeSupported
    {
        get { return this.o(); }
    }

    public bool StatusCodesSupported
    {
        get { return this.p(); }
    }
}
