using System;

/// <summary>
/// The SOAP verifier core (Soapverifier's): the basic SOAP verifier (nsoftware.async.ZalreNo.sbx200gk: message, WSS/SOAP-SEC signature
/// validation, references) with XAdES over the glue's XAdES verifying settings object sbx200kz, as the XML side's XAdES verifier core
/// sbx200hd does over the XML verifier: each signature's own XAdES verifier is attached to the settings object, XAdES data is read
/// and checked after the signature, the signer chain is validated (unless the SignatureFound handler declines), and AddTimestamp /
/// AddValidationData* update the XAdES signature at SignatureIndex, writing the message out only when it changed.
/// </summary>
public class sbx200gj : sbx200gk
{
	protected sbx200kz xadesHandler;
	protected sbx200gh eventOwner;
	protected string outputFile;
	protected System.IO.Stream outputStream;
	protected byte[] outputBytes;
	protected string profile;

	public sbx200gj(object owner, object options) : base(owner, options)
	{
		eventOwner = owner as sbx200gh;
		xadesHandler = new sbx200kz();
		xadesHandler.OnTimestampFound += new sbx200lg(HandleTimestampFound);
		xadesHandler.OnTimestampValidated += new sbx200lh(HandleTimestampValidated);
		xadesHandler.OnChainValidated += new sbx200li(HandleChainValidated);
		xadesHandler.OnStoreCertificate += new sbx200k3(HandleStoreCertificate);
		xadesHandler.OnStoreCRL += new sbx200k4(HandleStoreCRL);
		xadesHandler.OnStoreOCSPResponse += new sbx200k5(HandleStoreOCSPResponse);
		xadesHandler.OnRetrieveCertificate += new sbx200lj(HandleRetrieveCertificate);
		xadesHandler.OnRetrieveCRL += new sbx200lk(HandleRetrieveCRL);
		xadesHandler.OnRetrieveOCSPResponse += new sbx200ll(HandleRetrieveOCSPResponse);
		((sbx200k2)xadesHandler).OnTLSCertValidate += new sbx200k6(HandleTLSCertValidate);
		xadesHandler.OnTimestampNeeded += new sbx200k7(HandleTimestampNeeded);
		outputFile = "";
		outputStream = null;
		outputBytes = sbx200jo.h();
		profile = "";
	}

	public override void cj()
	{
		object handlerObj = xadesHandler;
		sbx200jo.a(ref handlerObj);
		xadesHandler = (sbx200kz)handlerObj;
		base.cj();
	}

	/// <summary>Per signature: the handler's own XAdES verifier goes to the settings object; the chain is validated unless the
	/// SignatureFound handler turns it off.</summary>
	protected override void ResetValidationState()
	{
		base.ResetValidationState();
		chainValidationWarning = true;
		if (signatureHandler != null)
		{
			xadesHandler.a(signatureHandler.XAdESProcessor as SBXMLAdESIntf.TElXAdESVerifier);
			a(0, "SOAPVerifier.AfterPrepareVerifier.XAdESVerifier", (object)signatureHandler.XAdESProcessor);
		}
	}

	/// <summary>A XAdES signature's data is read and its XAdES part checked; a signature without XAdES passes unchanged.</summary>
	protected override bool CheckAdditionalValidity()
	{
		if (xadesHandler.XAdESEnabled)
		{
			xadesHandler.x();
			return xadesHandler.a(false, false);
		}
		return true;
	}

	/// <summary>The signer's chain (with the XAdES time-stamps when XAdES is there; else with the certificates the signature
	/// carries) is validated by the settings object: results in ChainValidationResult/Details, ValidationLog.</summary>
	protected override void CheckChainValidation()
	{
		if (signatureHandler == null)
		{
			return;
		}
		xadesHandler.a(signatureHandler.SignerCertificate);
		if (xadesHandler.XAdESEnabled)
		{
			a(0, "SOAPVerifier.BeforeVerifyXAdES.XAdESVerifier", (object)xadesHandler.XAdESVerifier);
			xadesHandler.cf();
			try
			{
				xadesHandler.a(chainValidationWarning, true);
			}
			finally
			{
				xadesHandler.cn();
			}
		}
		else if (chainValidationWarning)
		{
			xadesHandler.cf();
			try
			{
				xadesHandler.a(signatureHandler.SignerCertificate, signatureHandler.Certificates);
			}
			finally
			{
				xadesHandler.cn();
			}
		}
	}

	protected override SBCustomCertStorage.TElCustomCertStorage GetCertificateStorage()
	{
		xadesHandler.cg();
		return xadesHandler.NativeKnownCertificates;
	}

	protected override void LoadMessage()
	{
		base.LoadMessage();
		xadesHandler.SignatureUpdated = false;
	}

	/// <summary>Loads the message and attaches the XAdES signature at SignatureIndex to the settings object (refused when it is
	/// no XAdES signature).</summary>
	protected void LoadForUpdate()
	{
		if (!sbx200jo.y(outputFile) && outputStream != null)
		{
			sbx200jo.b(1048578, "Either output filename or output stream should be specified, but not both");
		}
		int inputLength = inputBytes != null ? inputBytes.Length : 0;
		if (sbx200jo.y(inputFile) && inputStream == null && inputLength == 0)
		{
			sbx200jo.b(1048578, "Neither input filename nor an input stream have been provided");
		}
		if (!sbx200jo.y(inputFile) && inputStream != null)
		{
			sbx200jo.b(1048578, "Either input filename or input stream should be specified, but not both");
		}
		if (!sbx200jo.y(inputFile) && !System.IO.File.Exists(inputFile))
		{
			sbx200jo.b(33554433, "The input file does not exist");
		}
		LoadMessage();
		if (signatureIndex < 0 || signatureIndex >= soapMessage.SignatureHandlerCount)
		{
			sbx200jo.x("Failed to load signature data");
		}
		signatureHandler = soapMessage[signatureIndex] as SBXMLSOAP.TElXMLSOAPBaseSignatureHandler;
		if (signatureHandler == null)
		{
			sbx200jo.b(33554436, "Unsupported signature type");
		}
		xadesHandler.a(signatureHandler.XAdESProcessor as SBXMLAdESIntf.TElXAdESVerifier);
		if (!xadesHandler.XAdESEnabled)
		{
			sbx200jo.b(1048579, "The signature is not a XAdES signature");
		}
		xadesHandler.x();
	}

	/// <summary>Writes the message when the XAdES signature changed: OutputFile, else OutputStream, else OutputBytes.</summary>
	protected void SaveUpdated()
	{
		if (!xadesHandler.SignatureUpdated)
		{
			return;
		}
		try
		{
			xadesHandler.SignatureUpdated = false;
			a(0, "SOAPVerifier.BeforeSaveDocument.XMLDocument", (object)xmlDocument);
			if (!sbx200jo.y(outputFile))
			{
				xmlDocument.SaveToFile(outputFile, 0, encoding);
			}
			else
			{
				System.IO.Stream stream = outputStream != null ? outputStream : new System.IO.MemoryStream();
				try
				{
					xmlDocument.SaveToStream(stream, 0, encoding);
					if (outputStream == null)
					{
						outputBytes = sbx200ki.b(stream);
					}
				}
				finally
				{
					if (stream != outputStream)
					{
						object streamObj = stream;
						sbx200jo.a(ref streamObj);
					}
				}
			}
		}
		catch (Exception ex)
		{
			sbx200ki.a(ex, "Failed to save the message");
		}
	}

	/// <summary>AddTimestamp.</summary>
	public void a(int timestampType, string timestampServer)
	{
		LoadForUpdate();
		try
		{
			a(0, "SOAPVerifier.BeforeAddTimestamp.XAdESVerifier", (object)xadesHandler.XAdESVerifier);
			xadesHandler.a(timestampType, timestampServer);
			SaveUpdated();
		}
		finally
		{
			signatureHandler = null;
		}
	}

	/// <summary>AddValidationDataRefs.</summary>
	public new void cg()
	{
		UpdateValidationData(1);
	}

	/// <summary>AddValidationDataValues.</summary>
	public new void ch()
	{
		UpdateValidationData(2);
	}

	/// <summary>AddTimestampValidationData.</summary>
	public new void ci()
	{
		UpdateValidationData(3);
	}

	protected void UpdateValidationData(int kind)
	{
		LoadForUpdate();
		xadesHandler.cf();
		try
		{
			if (kind == 1)
			{
				a(0, "SOAPVerifier.BeforeAddValidationDataRefs.XAdESVerifier", (object)xadesHandler.XAdESVerifier);
				xadesHandler.y();
			}
			else if (kind == 2)
			{
				a(0, "SOAPVerifier.BeforeAddValidationDataValues.XAdESVerifier", (object)xadesHandler.XAdESVerifier);
				xadesHandler.z();
			}
			else
			{
				a(0, "SOAPVerifier.BeforeAddTimestampValidationData.XAdESVerifier", (object)xadesHandler.XAdESVerifier);
				xadesHandler.aa();
			}
			SaveUpdated();
		}
		finally
		{
			xadesHandler.cn();
			signatureHandler = null;
		}
	}

	protected override string cb(string name)
	{
		if (xadesHandler.ck(name))
		{
			return xadesHandler.cl(name);
		}
		return base.cb(name);
	}

	protected override void cc(string name, string value)
	{
		if (xadesHandler.ck(name))
		{
			xadesHandler.cm(name, value);
		}
		else
		{
			base.cc(name, value);
		}
	}

	protected void HandleChainValidated(string subject, int result, int details)
	{
		if (eventOwner != null)
			eventOwner.FireChainValidated(subject, result, details);
	}

	protected void HandleTimestampFound(string issuer, byte[] serial, byte[] keyId, bool certFound, bool[] validateTimestamp, bool[] validateChain)
	{
		if (eventOwner != null)
			eventOwner.FireTimestampFound(issuer, serial, keyId, certFound, validateTimestamp, validateChain);
	}

	protected void HandleTimestampValidated(string issuer, byte[] serial, byte[] keyId, string time, int result, int chainResult, int chainDetails)
	{
		if (eventOwner != null)
			eventOwner.FireTimestampValidated(issuer, serial, keyId, time, result, chainResult, chainDetails);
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

	protected void HandleRetrieveCertificate(string uri)
	{
		if (eventOwner != null)
			eventOwner.FireRetrieveCertificate(uri);
	}

	protected void HandleRetrieveCRL(string uri)
	{
		if (eventOwner != null)
			eventOwner.FireRetrieveCRL(uri);
	}

	protected void HandleRetrieveOCSPResponse(string uri)
	{
		if (eventOwner != null)
			eventOwner.FireRetrieveOCSPResponse(uri);
	}

	protected void HandleTLSCertValidate(string serverHost, string serverIP, bool[] accept)
	{
		if (eventOwner != null)
			eventOwner.FireTLSCertValidate(serverHost, serverIP, accept);
	}

	/// <summary>The time-stamp request goes out as the "TimestampRequest" notification (as the XAdES verifier core does).</summary>
	protected void HandleTimestampNeeded(sbx200s sender, string request)
	{
		if (eventOwner != null)
			eventOwner.FireNotification("TimestampRequest", request);
	}

	// Soapverifier's short names.

	public sbx200u p() { return xadesHandler.TrustedCertificates; }
	public void a(sbx200u value) { xadesHandler.TrustedCertificates = value; }
	public sbx200u r() { return xadesHandler.KnownCertificates; }
	public void b(sbx200u value) { xadesHandler.KnownCertificates = value; }
	public sbx200u s() { return xadesHandler.BlockedCertificates; }
	public void c(sbx200u value) { xadesHandler.BlockedCertificates = value; }
	public sbx200ac t() { return xadesHandler.KnownCRLs; }
	public void a(sbx200ac value) { ((sbx200kx)xadesHandler).KnownCRLs = value; }
	public sbx200ad u() { return xadesHandler.KnownOCSPs; }
	public void a(sbx200ad value) { ((sbx200kx)xadesHandler).KnownOCSPs = value; }
	public sbx200u af() { return xadesHandler.Certificates; }
	public sbx200ac ag() { return xadesHandler.CRLs; }
	public sbx200ad ah() { return xadesHandler.OCSPs; }
	public sbx200w ai() { return xadesHandler.TSACertificate; }
	public sbx200al al() { return xadesHandler.Timestamp; }
	public bool aj() { return xadesHandler.Timestamped; }

	public sbx200ae a3() { return xadesHandler.Proxy; }
	public sbx200af a6() { return xadesHandler.SocketSettings; }
	public sbx200ag a7() { return xadesHandler.TLSSettings; }
	public sbx200u a9() { return xadesHandler.TLSClientChain; }
	public void d(sbx200u value) { ((sbx200k2)xadesHandler).TLSClientChain = value; }
	public sbx200u bb() { return xadesHandler.TLSServerChain; }

	public int ac() { return xadesHandler.ChainValidationResult; }
	public int ad() { return xadesHandler.ChainValidationDetails; }
	public string ab() { return xadesHandler.ValidationLog; }
	public string y() { return xadesHandler.ClaimedSigningTime; }
	public string z() { return xadesHandler.ValidatedSigningTime; }
	public string aa() { return xadesHandler.LastArchivalTime; }
	public int ae() { return xadesHandler.QualifiedInfo.Qualified; }
	public bool v() { return xadesHandler.XAdESEnabled; }
	public int w() { return xadesHandler.XAdESVersion; }
	public void c(int value) { xadesHandler.XAdESVersion = value; }
	public int x() { return xadesHandler.XAdESForm; }

	/// <summary>IgnoreChainValidationErrors.</summary>
	public bool o() { return xadesHandler.IgnoreChainValidationErrors; }
	public void c(bool value) { xadesHandler.IgnoreChainValidationErrors = value; }
	/// <summary>OfflineMode.</summary>
	public bool j() { return xadesHandler.OfflineMode; }
	public void a(bool value) { xadesHandler.OfflineMode = value; }
	/// <summary>RevocationCheck.</summary>
	public int n() { return xadesHandler.RevocationCheck; }
	public void b(int value) { xadesHandler.RevocationCheck = value; }
	/// <summary>ValidationMoment.</summary>
	public new string h() { return xadesHandler.ValidationMoment; }
	public void e(string value) { xadesHandler.ValidationMoment = value; }
	/// <summary>Profile.</summary>
	public string bc() { return profile; }
	public void i(string value) { profile = value; }

	/// <summary>OutputFile / OutputStream / OutputBytes of the updating methods.</summary>
	public new string e() { return outputFile; }
	public void d(string value) { outputFile = value; }
	public System.IO.Stream f() { return outputStream; }
	public void a(System.IO.Stream value) { outputStream = value; }
	public byte[] g() { return outputBytes; }

	public override sbx200t.lj cd()
	{
		return sbx200gj.pg.a;
	}

	public class pg : sbx200gk.pf
	{
		public static readonly new sbx200gj.pg a;

		protected pg() : base()
		{
		}

		static pg()
		{
			a = new sbx200gj.pg();
		}

		public override Type ce()
		{
			return typeof(sbx200gj);
		}

		public override object cf(object owner, object data)
		{
			return new sbx200gj(owner, data);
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
