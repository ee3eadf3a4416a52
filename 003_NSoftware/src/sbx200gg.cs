using System;

/// <summary>
/// The SOAP signer core (Soapsigner's): the SOAP quick signer (ZalreNo.sbx200gc: message, references, WSS/SOAP-SEC signing) with XAdES
/// over the glue's XAdES signing settings object sbx200kw (as SBXMLAdES's OfficeSigner does over the Office quick signer): with EnableXAdES
/// the signature handler gets a XAdES signer prepared from those settings; Timestamp/Upgrade load the message and time-stamp or
/// upgrade the XAdES signature at SignatureIndex through the XAdES verifying settings object sbx200kz.
/// </summary>
public class sbx200gg : sbx200gc
{
	protected sbx200kw xadesHelper;
	protected sbx200gf eventOwner;
	protected int signatureIndex;
	protected bool enableXAdES;

	public sbx200gg(object owner, object data) : base(owner, data)
	{
		eventOwner = owner as sbx200gf;
		xadesHelper = new sbx200kw();
		xadesHelper.OnStoreCertificate += new sbx200k3(this.HandleStoreCertificate);
		xadesHelper.OnStoreCRL += new sbx200k4(this.HandleStoreCRL);
		xadesHelper.OnStoreOCSPResponse += new sbx200k5(this.HandleStoreOCSPResponse);
		((sbx200k2)xadesHelper).OnTLSCertValidate += new sbx200k6(this.HandleTLSCertValidate);
		xadesHelper.OnTimestampNeeded += new sbx200k7(this.HandleTimestampNeeded);
		signatureIndex = 0;
		enableXAdES = false;
	}

	public override void cj()
	{
		object helperObject = xadesHelper;
		sbx200jo.a(ref helperObject);
		xadesHelper = (sbx200kw)helperObject;
		base.cj();
	}

	/// <summary>The XAdES signer the signature handler takes (and owns), or null when XAdES is off.</summary>
	protected override SBXMLAdESIntf.TElXAdESSigner ba()
	{
		xadesHelper.ce();
		if (!enableXAdES)
		{
			return null;
		}
		xadesHelper.a(dl(), dm());
		xadesHelper.cf();
		SBXMLAdESIntf.TElXAdESSigner xadesSigner = xadesHelper.a(false);
		try
		{
			xadesHelper.l(@do());
		}
		catch (Exception)
		{
			object signerObject = xadesSigner;
			sbx200jo.a(ref signerObject);
			throw;
		}
		this.a(0, "SOAPSigner.AfterPrepareSigner.XAdESSigner", (object)xadesSigner);
		return xadesSigner;
	}

	/// <summary>Before generation: profile defaults that depend on the references (data object formats, KeyInfo reference).</summary>
	protected override void bc(SBXMLSig.TElXMLSigner signer)
	{
		if (enableXAdES && xadesHelper.XAdESSigner != null)
		{
			xadesHelper.c(signer);
		}
	}

	/// <summary>Before the signature is saved: the SignedProperties reference settings and the profile's key info details.</summary>
	protected override void bb(SBXMLSig.TElXMLSigner signer)
	{
		if (enableXAdES && xadesHelper.XAdESSigner != null)
		{
			xadesHelper.a(signer);
			xadesHelper.b(signer);
		}
	}

	protected override void be(SBXMLSig.TElXMLSigner signer)
	{
		if (enableXAdES && xadesHelper.XAdESSigner != null)
		{
			xadesHelper.d(signer);
		}
	}

	protected override void bf()
	{
		xadesHelper.cn();
	}

	protected override string cb(string name)
	{
		if (xadesHelper.ck(name))
		{
			return xadesHelper.cl(name);
		}
		return base.cb(name);
	}

	protected override void cc(string name, string value)
	{
		if (xadesHelper.ck(name))
		{
			xadesHelper.cm(name, value);
		}
		else
		{
			base.cc(name, value);
		}
	}

	protected void HandleStoreCertificate(byte[] data, string[] uri)
	{
		if (eventOwner != null)
		{
			eventOwner.FireStoreCertificate(data, uri);
		}
	}

	protected void HandleStoreCRL(byte[] data, string[] uri)
	{
		if (eventOwner != null)
		{
			eventOwner.FireStoreCRL(data, uri);
		}
	}

	protected void HandleStoreOCSPResponse(byte[] data, string[] uri)
	{
		if (eventOwner != null)
		{
			eventOwner.FireStoreOCSPResponse(data, uri);
		}
	}

	protected void HandleTLSCertValidate(string serverHost, string serverIP, bool[] accept)
	{
		if (eventOwner != null)
		{
			eventOwner.FireTLSCertValidate(serverHost, serverIP, accept);
		}
	}

	/// <summary>
	/// A time-stamp request goes out as the "TimestampRequest" notification; the reply is read from the "TimestampResponse" setting
	/// (set by the listener before it returns) and handed to a verifying settings object that asked.
	/// </summary>
	protected void HandleTimestampNeeded(sbx200s sender, string request)
	{
		if (eventOwner != null)
		{
			eventOwner.FireNotification("TimestampRequest", request);
			if (sender is sbx200kz)
			{
				((sbx200kz)sender).cm("TimestampResponse", xadesHelper.cl("TimestampResponse"));
			}
		}
	}

	/// <summary>Loads the message, then time-stamps (timestamp true) or upgrades the XAdES signature at SignatureIndex; the message
	/// is written to the output only when the signature changed.</summary>
	protected void UpdateXAdESSignature(int value, bool timestamp)
	{
		int inputLength = dmc != null ? dmc.Length : 0;
		if (sbx200jo.y(dly) && dma == null && inputLength == 0)
		{
			sbx200jo.b(1048578, "Neither input filename nor an input stream have been provided");
		}
		if (!sbx200jo.y(dly) && dma != null)
		{
			sbx200jo.b(1048578, "Either input filename or input stream should be specified, but not both");
		}
		if (!sbx200jo.y(dly) && !System.IO.File.Exists(dly))
		{
			sbx200jo.b(33554433, "The input file does not exist");
		}
		if (!sbx200jo.y(dlz) && dmb != null)
		{
			sbx200jo.b(1048578, "Either output filename or output stream should be specified, but not both");
		}
		dmd = sbx200jo.h();
		c9();
		if (signatureIndex < 0 || signatureIndex >= dlw.SignatureHandlerCount)
		{
			sbx200jo.x("Failed to load signature data");
		}
		SBXMLSOAP.TElXMLSOAPBaseSignatureHandler handler = dlw[signatureIndex] as SBXMLSOAP.TElXMLSOAPBaseSignatureHandler;
		if (handler == null)
		{
			sbx200jo.b(33554436, "Unsupported signature type");
		}
		sbx200kz verifier = new sbx200kz();
		try
		{
			((sbx200k2)verifier).OnTLSCertValidate += new sbx200k6(this.HandleTLSCertValidate);
			verifier.OnTimestampNeeded += new sbx200k7(this.HandleTimestampNeeded);
			xadesHelper.a((sbx200kx)verifier);
			verifier.a(handler.XAdESProcessor as SBXMLAdESIntf.TElXAdESVerifier);
			if (!verifier.XAdESEnabled)
			{
				sbx200jo.b(1048579, "The signature is not a XAdES signature");
			}
			if (timestamp)
			{
				verifier.a(value, xadesHelper.TimestampServer);
			}
			else
			{
				verifier.a(value, xadesHelper.TimestampServer, xadesHelper.RefsTimestampTypeNative);
			}
			xadesHelper.b((sbx200kx)verifier);
			if (verifier.SignatureUpdated)
			{
				da();
			}
		}
		finally
		{
			object verifierObject = verifier;
			sbx200jo.a(ref verifierObject);
		}
	}

	// Soapsigner's short names (property get/set pairs and methods), on the core itself.

	public sbx200ae a0() { return xadesHelper.Proxy; }
	public sbx200af a1() { return xadesHelper.SocketSettings; }
	public sbx200ag a2() { return xadesHelper.TLSSettings; }
	public sbx200u a3() { return xadesHelper.TLSClientChain; }
	public void d(sbx200u value) { ((sbx200k2)xadesHelper).TLSClientChain = value; }
	public sbx200u a6() { return xadesHelper.TLSServerChain; }

	public sbx200u o() { return xadesHelper.TrustedCertificates; }
	public void a(sbx200u value) { xadesHelper.TrustedCertificates = value; }
	public sbx200u p() { return xadesHelper.KnownCertificates; }
	public void b(sbx200u value) { xadesHelper.KnownCertificates = value; }
	public sbx200u r() { return xadesHelper.BlockedCertificates; }
	public void c(sbx200u value) { xadesHelper.BlockedCertificates = value; }
	public sbx200ac s() { return xadesHelper.KnownCRLs; }
	public void a(sbx200ac value) { ((sbx200kx)xadesHelper).KnownCRLs = value; }
	public sbx200ad t() { return xadesHelper.KnownOCSPs; }
	public void a(sbx200ad value) { ((sbx200kx)xadesHelper).KnownOCSPs = value; }

	public int u() { return xadesHelper.ChainValidationResult; }
	public int v() { return xadesHelper.ChainValidationDetails; }
	public string w() { return xadesHelper.ValidationLog; }

	/// <summary>ClaimedSigningTime.</summary>
	public new string h() { return xadesHelper.ClaimedSigningTime; }
	public void a(string value) { xadesHelper.ClaimedSigningTime = value; }
	/// <summary>EnableXAdES.</summary>
	public new bool e() { return enableXAdES; }
	public void a(bool value) { enableXAdES = value; }
	/// <summary>IgnoreChainValidationErrors.</summary>
	public bool m() { return xadesHelper.IgnoreChainValidationErrors; }
	public void c(bool value) { xadesHelper.IgnoreChainValidationErrors = value; }
	/// <summary>OfflineMode.</summary>
	public bool k() { return xadesHelper.OfflineMode; }
	public void b(bool value) { xadesHelper.OfflineMode = value; }
	/// <summary>Profile (applied by the XAdES settings when the signer is prepared).</summary>
	public string x() { return xadesHelper.Profile; }
	public void c(string value) { xadesHelper.Profile = value; }
	/// <summary>RevocationCheck.</summary>
	public int n() { return xadesHelper.RevocationCheck; }
	public void d(int value) { xadesHelper.RevocationCheck = value; }
	/// <summary>SignatureIndex (the signature Timestamp/Upgrade work on).</summary>
	public new int c() { return signatureIndex; }
	public void a(int value) { signatureIndex = value; }
	/// <summary>TimestampServer.</summary>
	public string j() { return xadesHelper.TimestampServer; }
	public void b(string value) { xadesHelper.TimestampServer = value; }
	/// <summary>XAdESForm.</summary>
	public int g() { return xadesHelper.XAdESForm; }
	public void c(int value) { xadesHelper.XAdESForm = value; }
	/// <summary>XAdESVersion.</summary>
	public int f() { return xadesHelper.XAdESVersion; }
	public void b(int value) { xadesHelper.XAdESVersion = value; }

	/// <summary>Timestamp: adds a time-stamp of the given type to the XAdES signature at SignatureIndex.</summary>
	public void g(int timestampType)
	{
		UpdateXAdESSignature(timestampType, true);
	}

	/// <summary>Upgrade: upgrades the XAdES signature at SignatureIndex to the given form.</summary>
	public void i(int toForm)
	{
		UpdateXAdESSignature(toForm, false);
	}

	public override sbx200t.lj cd()
	{
		return sbx200gg.pd.a;
	}

	public class pd : sbx200gc.pc
	{
		public static readonly new sbx200gg.pd a;

		protected pd() : base()
		{
		}

		static pd()
		{
			a = new sbx200gg.pd();
		}

		public override Type ce()
		{
			return typeof(sbx200gg);
		}

		public override object cf(object owner, object data)
		{
			return new sbx200gg(owner, data);
		}

		public override void cg()
		{
			sbx200t.b(this);
		}

		public override void ch()
		{
			sbx200t.a(this);
		}
	}
}
