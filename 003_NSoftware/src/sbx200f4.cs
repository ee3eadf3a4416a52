/*
 * Holds one SSH connection's record: an id in djl, a remote address in djk, a port in b, and a
 * sbx200fy in d that carries the negotiated session details. a fills these fields from the
 * server's connection info and turns each numeric algorithm code into its name through the
 * SSH2*Strings tables. The many small getters read the values back from d's properties. j copies
 * another sbx200f4 over this one, and cj hands d to sbx200jo.a before the base cleanup.
 */
using System;
using SBSSHConstants;

public partial class sbx200f4 : sbx200hl
{
    protected internal string djk;

    protected internal int b;

    protected internal long djl;

    /// <summary>
    /// Both constructors create this, so a, j and the getters use it without a null check.
    /// </summary>
    protected internal sbx200fy d;

    /// <summary>
    /// Copies the id, address and port, then has this record's own d copy the other record's d
    /// through j, so the two records keep separate sbx200fy objects. Any source that is not a
    /// sbx200f4 goes to sbx200jo.c() before the casts below.
    /// </summary>
    public override void j(sbx200hl source)
	{
		if ((source as sbx200f4) == null)
		    sbx200jo.c();
		this.djl = ((sbx200f4)source).djl;
		this.djk = ((sbx200f4)source).djk;
		this.b = ((sbx200f4)source).b;
		this.d.j((sbx200hl)((sbx200f4)source).d);
	}

    /// <summary>
    /// Returns a fresh, empty sbx200f4 rather than a copy of this one; j is what moves the data.
    /// </summary>
    public override sbx200hl i()
	{
		sbx200hl result = (sbx200hl)(new sbx200f4());
		return result;
	}

    public string c()
	{
		string result = this.djk;
		return result;
	}

    public long e()
	{
		long result = this.djl;
		return result;
	}

    public int f()
	{
		int result = this.b;
		return result;
	}

    public string g()
    {
        string result = this.d.EncryptionAlgorithmOutbound;
        return result;
    }

    public string h()
    {
        string result = this.d.EncryptionAlgorithmInbound;
        return result;
    }

    public int j()
    {
        int result = this.d.OutboundEncryptionKeyBits;
        return result;
    }

    public int k()
    {
        int result = this.d.InboundEncryptionKeyBits;
        return result;
    }

    public string m()
    {
        string result = this.d.MacAlgorithmOutbound;
        return result;
    }

    public string n()
    {
        string result = this.d.MacAlgorithmInbound;
        return result;
    }

    public string o()
    {
        string result = this.d.ServerKeyFingerprint;
        return result;
    }

    public string p()
    {
        string result = this.d.ClientKeyFingerprint;
        return result;
    }

    public string r()
    {
        string result = this.d.ClientKeyAlgorithm;
        return result;
    }

    public int s()
    {
        int result = this.d.ClientKeyBits;
        return result;
    }

    public string t()
    {
        string result = this.d.KexAlgorithm;
        return result;
    }

    public int u()
    {
        int result = this.d.KexBits;
        return result;
    }

    public string v()
    {
        string result = this.d.PublicKeyAlgorithm;
        return result;
    }

    public int w()
    {
        int result = this.d.ServerKeyBits;
        return result;
    }

    public string x()
    {
        string result = this.d.CompressionAlgorithmOutbound;
        return result;
    }

    public string y()
    {
        string result = this.d.CompressionAlgorithmInbound;
        return result;
    }

    public int z()
    {
        int result = this.d.Version;
        return result;
    }

    public string aa()
    {
        string result = this.d.ServerSoftwareName;
        return result;
    }

    public long ab()
    {
        long result = this.d.TotalBytesSent;
        return result;
    }

    public long ac()
    {
        long result = this.d.TotalBytesReceived;
        return result;
    }

    public string ad()
    {
        string result = this.d.KexLines;
        return result;
    }

    public string ae()
    {
        string result = this.d.CloseReason;
        return result;
    }

    /// <summary>
    /// Each algorithm code is range-checked before it indexes its name table, and a code outside
    /// the range stores an empty string instead of indexing. For example, EncryptionAlgorithmSC 5
    /// stores SSH2CipherStrings[5], while -1 or 37 stores "". Key bits, kex bits, version, byte
    /// totals, kex lines and close reason are copied as they are.
    /// </summary>
    public void a(SBSimpleSSHServer.TElSimpleSSHServerConnectionInfo info)
	{
		this.djk = info.Address;
		this.b = info.Port;
		if (((info.EncryptionAlgorithmSC >= 0) && (info.EncryptionAlgorithmSC <= 36)))
		{
			this.d.dfb = SBSSHConstants.__Global.SSH2CipherStrings[info.EncryptionAlgorithmSC];
		}
		else
		{
			this.d.dfb = "";
		}
		if (((info.EncryptionAlgorithmCS >= 0) && (info.EncryptionAlgorithmCS <= 36)))
		{
			this.d.dfc = SBSSHConstants.__Global.SSH2CipherStrings[info.EncryptionAlgorithmCS];
		}
		else
		{
			this.d.dfc = "";
		}
		this.d.dfd = info.EncryptionKeyBitsSC;
		this.d.dfe = info.EncryptionKeyBitsCS;
		if (((info.MacAlgorithmSC >= 0) && (info.MacAlgorithmSC <= 36)))
		{
			this.d.dff = SBSSHConstants.__Global.SSH2MacStrings[info.MacAlgorithmSC];
		}
		else
		{
			this.d.dff = "";
		}
		if (((info.MacAlgorithmCS >= 0) && (info.MacAlgorithmCS <= 20)))
		{
			this.d.dfg = SBSSHConstants.__Global.SSH2MacStrings[info.MacAlgorithmCS];
		}
		else
		{
			this.d.dfg = "";
		}
		if (((info.KexAlgorithm >= 0) && (info.KexAlgorithm <= 28)))
		{
			this.d.dfm = SBSSHConstants.__Global.SSH2KexStrings[info.KexAlgorithm];
		}
		else
		{
			this.d.dfm = "";
		}
		this.d.dfn = info.KexBits;
		if (((info.PublicKeyAlgorithm >= 0) && (info.PublicKeyAlgorithm <= 40)))
		{
			this.d.dfo = SBSSHConstants.__Global.SSH2PublicStrings[info.PublicKeyAlgorithm];
		}
		else
		{
			this.d.dfo = "";
		}
		// Compression codes accept only 0 to 2, so a code of 3 leaves dfp empty.
		if (((info.CompressionAlgorithmSC >= 0) && (info.CompressionAlgorithmSC <= 2)))
		{
			this.d.dfp = SBSSHConstants.__Global.SSH2CompStrings[info.CompressionAlgorithmSC];
		}
		else
		{
			this.d.dfp = "";
		}
		if (((info.CompressionAlgorithmCS >= 0) && (info.CompressionAlgorithmCS <= 2)))
		{
			this.d.dfq = SBSSHConstants.__Global.SSH2CompStrings[info.CompressionAlgorithmCS];
		}
		else
		{
			this.d.dfq = "";
		}
		this.d.dfr = info.Version;
		this.d.dfs = info.ClientSoftwareName;
		this.d.dft = info.TotalBytesSent;
		this.d.dfu = info.TotalBytesReceived;
		this.d.dfv = info.KexLines;
		this.d.dfw = info.CloseReason;
	}

    public sbx200f4()
    {
        d = new sbx200fy();
    }

    /// <summary>
    /// Sets the identity fields up front; the session details in d stay at their defaults until a
    /// is called.
    /// </summary>
    public sbx200f4(long id, String address, int port)
    {
        d = new sbx200fy();
        djl = id;
        djk = address;
        b = port;
    }

    /// <summary>
    /// Hands d to sbx200jo.a and keeps what comes back, then runs the base cleanup.
    /// </summary>
    public override void cj()
    {
        object tempObj = d;
        sbx200jo.a(ref tempObj);
        d = (sbx200fy)tempObj;
        base.cj();
    }
}
