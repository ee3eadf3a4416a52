using System;

/// <summary>
/// The glue's SSH connection info object (item of the "SSHInfoList"): negotiated algorithms, key data, versions and
/// byte counts of one SSH connection. The fields carry the names the core classes write (`d.dfb = ...`), in the order of
/// the readable SBSSHTypes.SSHInfo (outside the NETCOREAPP build). Reading the byte counts or the close reason first asks
/// the OnChanged handler for current values.
/// </summary>
[sbx200jd("SSHInfo", 2352, "")]
public class sbx200fy : sbx200hl
{
	protected internal sbx200tn dfa;
	protected internal string dfb;
	protected internal string dfc;
	protected internal int dfd;
	protected internal int dfe;
	protected internal string dff;
	protected internal string dfg;
	protected internal string dfh;
	protected internal int dfi;
	protected internal string dfj;
	protected internal string dfk;
	protected internal int dfl;
	protected internal string dfm;
	protected internal int dfn;
	protected internal string dfo;
	protected internal string dfp;
	protected internal string dfq;
	protected internal short dfr;
	protected internal string dfs;
	protected internal long dft;
	protected internal long dfu;
	protected internal string dfv;
	protected internal string dfw;

	public sbx200fy()
	{
		dfb = ""; dfc = ""; dff = ""; dfg = ""; dfh = ""; dfj = ""; dfk = ""; dfm = ""; dfo = ""; dfp = ""; dfq = "";
		dfs = ""; dfv = ""; dfw = "";
		dfr = 2;
	}

	public override void j(sbx200hl source)
	{
		if (!(source is sbx200fy))
			sbx200jo.c();
		sbx200fy s = (sbx200fy)source;
		dfb = s.dfb; dfc = s.dfc; dfd = s.dfd; dfe = s.dfe; dff = s.dff; dfg = s.dfg; dfh = s.dfh; dfi = s.dfi;
		dfj = s.dfj; dfk = s.dfk; dfl = s.dfl; dfm = s.dfm; dfn = s.dfn; dfo = s.dfo; dfp = s.dfp; dfq = s.dfq;
		dfr = s.dfr; dfs = s.dfs; dft = s.dft; dfu = s.dfu; dfv = s.dfv; dfw = s.dfw;
	}

	public override sbx200hl i()
	{
		return new sbx200fy();
	}

	public override void cj()
	{
		base.cj();
	}

	/// <summary>Asks the change handler (the live connection) to refresh byte counts and close reason.</summary>
	protected void Refresh()
	{
		if (dfa != null)
			dfa(this, ref dft, ref dfu, ref dfw);
	}

	// Algorithm names from the SSH code tables, by code: encryption out/in, MAC out/in, compression out/in, key exchange,
	// public key.
	public void a(int index) { dfb = SBSSHConstants.__Global.SSH2CipherStrings[index]; }
	public void b(int index) { dfc = SBSSHConstants.__Global.SSH2CipherStrings[index]; }
	public void c(int index) { dff = SBSSHConstants.__Global.SSH2MacStrings[index]; }
	public void d(int index) { dfg = SBSSHConstants.__Global.SSH2MacStrings[index]; }
	public void e(int index) { dfp = SBSSHConstants.__Global.SSH2CompStrings[index]; }
	public void f(int index) { dfq = SBSSHConstants.__Global.SSH2CompStrings[index]; }
	public void g(int index) { dfm = SBSSHConstants.__Global.SSH2KexStrings[index]; }
	public void h(int index) { dfo = SBSSHConstants.__Global.SSH2PublicStrings[index]; }

	public string EncryptionAlgorithmOutbound { get { return dfb; } set { dfb = value; } }
	public string EncryptionAlgorithmInbound { get { return dfc; } set { dfc = value; } }
	public int OutboundEncryptionKeyBits { get { return dfd; } set { dfd = value; } }
	public int InboundEncryptionKeyBits { get { return dfe; } set { dfe = value; } }
	public string MacAlgorithmOutbound { get { return dff; } set { dff = value; } }
	public string MacAlgorithmInbound { get { return dfg; } set { dfg = value; } }
	public string ServerKeyFingerprint { get { return dfh; } set { dfh = value; } }
	public int ServerKeyBits { get { return dfi; } set { dfi = value; } }
	public string ClientKeyFingerprint { get { return dfj; } set { dfj = value; } }
	public string ClientKeyAlgorithm { get { return dfk; } set { dfk = value; } }
	public int ClientKeyBits { get { return dfl; } set { dfl = value; } }
	public string KexAlgorithm { get { return dfm; } set { dfm = value; } }
	public int KexBits { get { return dfn; } set { dfn = value; } }
	public string PublicKeyAlgorithm { get { return dfo; } set { dfo = value; } }
	public string CompressionAlgorithmOutbound { get { return dfp; } set { dfp = value; } }
	public string CompressionAlgorithmInbound { get { return dfq; } set { dfq = value; } }
	public string ServerSoftwareName { get { return dfs; } set { dfs = value; } }
	public string KexLines { get { return dfv; } set { dfv = value; } }

	/// <summary>SSH protocol version: 1 or 2 (any stored code other than 1 reads as 2); other values are refused.</summary>
	public int Version
	{
		get { return dfr == 1 ? 1 : 2; }
		set
		{
			if (value == 1 || value == 2)
				dfr = (short)value;
			else
				sbx200jo.b(1048580, "Unsupported SSH version");
		}
	}

	public long TotalBytesSent { get { Refresh(); return dft; } set { dft = value; } }
	public long TotalBytesReceived { get { Refresh(); return dfu; } set { dfu = value; } }
	public string CloseReason { get { Refresh(); return dfw; } set { dfw = value; } }

	public event sbx200tn OnChanged
	{
		add { dfa = Delegate.Combine(dfa, value) as sbx200tn; }
		remove { dfa = Delegate.Remove(dfa, value) as sbx200tn; }
	}
}
