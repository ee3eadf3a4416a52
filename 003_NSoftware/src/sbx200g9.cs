using System;

/// <summary>Events of Xadessigner the XAdES signer core raises (besides the XML signer's, sbx200g8).</summary>
public partial interface sbx200g7
{
	void FireNotification(string eventID, string eventParam);
	void FireStoreCertificate(byte[] cert, string[] URI);
	void FireStoreCRL(byte[] CRL, string[] URI);
	void FireStoreOCSPResponse(byte[] OCSPResponse, string[] URI);
	void FireTLSCertValidate(string serverHostname, string serverIP, bool[] accept);
}

/// <summary>
/// The XAdES signer core (Xadessigner's): the XML signer core sbx200ha with XAdES over the glue's XAdES signing settings object
/// sbx200kw, as the SOAP signer core sbx200gg does over the quick SOAP signer: with EnableXAdES the XML signer gets a XAdES signer
/// prepared from those settings; Timestamp/Upgrade load the document and time-stamp or upgrade its (first) XAdES signature
/// through the XAdES verifying settings object sbx200kz, writing the output only when the signature changed.
/// </summary>
public class sbx200g9 : sbx200ha
{
	protected sbx200kw xadesHelper;
	protected sbx200g7 eventOwner;
	protected bool enableXAdES;

	public sbx200g9(object owner, object data) : base(owner, data)
	{
		eventOwner = owner as sbx200g7;
		xadesHelper = new sbx200kw();
		xadesHelper.OnStoreCertificate += new sbx200k3(this.HandleStoreCertificate);
		xadesHelper.OnStoreCRL += new sbx200k4(this.HandleStoreCRL);
		xadesHelper.OnStoreOCSPResponse += new sbx200k5(this.HandleStoreOCSPResponse);
		((sbx200k2)xadesHelper).OnTLSCertValidate += new sbx200k6(this.HandleTLSCertValidate);
		xadesHelper.OnTimestampNeeded += new sbx200k7(this.HandleTimestampNeeded);
		enableXAdES = false;
	}

	public override void cj()
	{
		object helperObject = xadesHelper;
		sbx200jo.a(ref helperObject);
		xadesHelper = null;
		base.cj();
	}

	/// <summary>The XAdES signer the XML signer takes, or null when XAdES is off.</summary>
	protected override SBXMLAdESIntf.TElXAdESSigner ba()
	{
		xadesHelper.ce();
		if (!enableXAdES)
			return null;
		xadesHelper.a(dm(), dn());
		xadesHelper.cf();
		SBXMLAdESIntf.TElXAdESSigner xadesSigner = xadesHelper.a(false);
		try
		{
			xadesHelper.l(dp());
		}
		catch (Exception)
		{
			object signerObject = xadesSigner;
			sbx200jo.a(ref signerObject);
			throw;
		}
		this.a(0, "XAdESSigner.AfterPrepareSigner.XAdESSigner", (object)xadesSigner);
		return xadesSigner;
	}

	protected override void bc(SBXMLSig.TElXMLSigner signer)
	{
		if (enableXAdES && xadesHelper.XAdESSigner != null)
			xadesHelper.c(signer);
	}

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
			xadesHelper.d(signer);
	}

	protected override void bf()
	{
		xadesHelper.cn();
	}

	protected override string cb(string name)
	{
		if (xadesHelper.ck(name))
			return xadesHelper.cl(name);
		return base.cb(name);
	}

	protected override void cc(string name, string value)
	{
		if (xadesHelper.ck(name))
			xadesHelper.cm(name, value);
		else
			base.cc(name, value);
	}

	protected void HandleStoreCertificate(byte[] data, string[] uri)
	{
		if (eventOwner != null)
			eventOwner.FireStoreCertificate(data, uri);
	}

	protected void HandleStoreCRL(byte[] data, string[] uri)
	{
		if (eventOwner != null)
			eventOwner.FireStoreCRL(data, uri);
	}

	protected void HandleStoreOCSPResponse(byte[] data, string[] uri)
	{
		if (eventOwner != null)
			eventOwner.FireStoreOCSPResponse(data, uri);
	}

	protected void HandleTLSCertValidate(string serverHost, string serverIP, bool[] accept)
	{
		if (eventOwner != null)
			eventOwner.FireTLSCertValidate(serverHost, serverIP, accept);
	}

	/// <summary>A time-stamp request goes out as the "TimestampRequest" notification; the reply is read from the
	/// "TimestampResponse" setting and handed to a verifying settings object that asked.</summary>
	protected void HandleTimestampNeeded(sbx200s sender, string request)
	{
		if (eventOwner != null)
		{
			eventOwner.FireNotification("TimestampRequest", request);
			if (sender is sbx200kz)
				((sbx200kz)sender).cm("TimestampResponse", xadesHelper.cl("TimestampResponse"));
		}
	}

	/// <summary>Loads the document, then time-stamps (timestamp true) or upgrades its XAdES signature; the document is written
	/// to the output only when the signature changed.</summary>
	protected void UpdateXAdESSignature(int value, bool timestamp)
	{
		dc0();
		dmd = sbx200jo.h();
		dc1();
		SBXMLCore.TElXMLDOMElement signatureElement = sbx200ky.a(dlv);
		if (signatureElement == null)
			sbx200jo.x("Failed to load signature data");
		SBXMLSig.TElXMLVerifier xmlVerifier = new SBXMLSig.TElXMLVerifier(null);
		sbx200kz verifier = new sbx200kz();
		try
		{
			((sbx200k2)verifier).OnTLSCertValidate += new sbx200k6(this.HandleTLSCertValidate);
			verifier.OnTimestampNeeded += new sbx200k7(this.HandleTimestampNeeded);
			xadesHelper.a((sbx200kx)verifier);
			verifier.w();
			xmlVerifier.XAdESProcessor = verifier.a(true);
			verifier.v();
			try
			{
				xmlVerifier.Load(signatureElement);
				if (!verifier.XAdESEnabled)
					sbx200jo.b(1048579, "The signature is not a XAdES signature");
				verifier.x();
			}
			catch (Exception error)
			{
				sbx200ki.a(error, "Failed to load signature data");
			}
			if (timestamp)
				verifier.a(value, xadesHelper.TimestampServer);
			else
				verifier.a(value, xadesHelper.TimestampServer, xadesHelper.RefsTimestampTypeNative);
			xadesHelper.b((sbx200kx)verifier);
			if (verifier.SignatureUpdated)
				dc2();
		}
		finally
		{
			object o = verifier; sbx200jo.a(ref o);
			o = xmlVerifier; sbx200jo.a(ref o);
		}
	}

	// Xadessigner's short names (property get/set pairs and methods), on the core itself.

	public sbx200ae y() { return xadesHelper.Proxy; }
	public sbx200af z() { return xadesHelper.SocketSettings; }
	public sbx200ag aa() { return xadesHelper.TLSSettings; }
	public sbx200u ab() { return xadesHelper.TLSClientChain; }
	public void d(sbx200u value) { ((sbx200k2)xadesHelper).TLSClientChain = value; }
	public sbx200u ac() { return xadesHelper.TLSServerChain; }
	public sbx200u p() { return xadesHelper.TrustedCertificates; }
	public void a(sbx200u value) { xadesHelper.TrustedCertificates = value; }
	public sbx200u r() { return xadesHelper.KnownCertificates; }
	public void b(sbx200u value) { xadesHelper.KnownCertificates = value; }
	public sbx200u s() { return xadesHelper.BlockedCertificates; }
	public void c(sbx200u value) { xadesHelper.BlockedCertificates = value; }
	public sbx200ac t() { return xadesHelper.KnownCRLs; }
	public void a(sbx200ac value) { ((sbx200kx)xadesHelper).KnownCRLs = value; }
	public sbx200ad u() { return xadesHelper.KnownOCSPs; }
	public void a(sbx200ad value) { ((sbx200kx)xadesHelper).KnownOCSPs = value; }
	public int v() { return xadesHelper.ChainValidationResult; }
	public int w() { return xadesHelper.ChainValidationDetails; }
	public string x() { return xadesHelper.ValidationLog; }
	public string j() { return xadesHelper.ClaimedSigningTime; }
	public void a(string value) { xadesHelper.ClaimedSigningTime = value; }
	public bool f() { return enableXAdES; }
	public void a(bool value) { enableXAdES = value; }
	public bool n() { return xadesHelper.IgnoreChainValidationErrors; }
	public void c(bool value) { xadesHelper.IgnoreChainValidationErrors = value; }
	public bool m() { return xadesHelper.OfflineMode; }
	public void b(bool value) { xadesHelper.OfflineMode = value; }
	public string ad() { return xadesHelper.Profile; }
	public void c(string value) { xadesHelper.Profile = value; }
	public int o() { return xadesHelper.RevocationCheck; }
	public void c(int value) { xadesHelper.RevocationCheck = value; }
	public string k() { return xadesHelper.TimestampServer; }
	public void b(string value) { xadesHelper.TimestampServer = value; }
	public int h() { return xadesHelper.XAdESForm; }
	public void b(int value) { xadesHelper.XAdESForm = value; }
	public int g() { return xadesHelper.XAdESVersion; }
	public void a(int value) { xadesHelper.XAdESVersion = value; }

	/// <summary>Timestamp: adds a time-stamp of the given type to the XAdES signature.</summary>
	public void f(int timestampType)
	{
		UpdateXAdESSignature(timestampType, true);
	}

	/// <summary>Upgrade: upgrades the XAdES signature to the given form.</summary>
	public void g(int toForm)
	{
		UpdateXAdESSignature(toForm, false);
	}
}
