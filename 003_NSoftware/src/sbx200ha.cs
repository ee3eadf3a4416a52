using System;
using System.IO;

/// <summary>
/// The XML signer core (Xmlsigner's inner object), written from its callers: document in (file, stream or bytes) and out
/// (file, stream or bytes), references (element or data), signing certificate and chain, signature type, canonicalization,
/// hash algorithm, external signing through the owner's ExternalSign event and async (DC) signing. The signing work is
/// handed to SBXMLSig's TElXMLSigner, as the quick SOAP signer (ZalreNo.sbx200gc) hands it to its signature handler.
/// </summary>
public partial class sbx200ha : sbx200kg
{
	protected sbx200g8 dlu;
	protected SBXMLCore.TElXMLDOMDocument dlv;
	protected SBXMLSig.TElXMLSigner dlx;
	protected string dly = "";
	protected string dlz = "";
	protected Stream dma;
	protected Stream dmb;
	protected byte[] dmc;
	protected byte[] dmd;
	protected string dme = "";
	protected sbx200ge dmf = new sbx200ge();
	protected sbx200w dmj;
	protected sbx200u dmk = new sbx200u();
	protected SBCustomCertStorage.TElCustomCertStorage dmm;
	protected sbx200gd dmn = new sbx200gd();
	protected int dmp = 1;
	protected int dmh = 4;
	protected string dmr = "SHA256";
	protected string dmx = "";
	protected string dmw = "";
	protected sbx200ab dnn = new sbx200ab();
	protected bool dno;
	protected sbx200va dnl = new sbx200va();
	protected string dnc = "";
	protected string dnk = "ds";
	protected string dmq = "";
	protected bool dmv;

	public sbx200ha(object owner, object data) : base(owner, data)
	{
		if (owner is sbx200g8)
			dlu = (sbx200g8)owner;
		dlv = new SBXMLCore.TElXMLDOMDocument();
	}

	public override void cj()
	{
		object o = dnn; sbx200jo.a(ref o); dnn = null;
		o = dmk; sbx200jo.a(ref o); dmk = null;
		o = dmj; sbx200jo.a(ref o); dmj = null;
		o = dmm; sbx200jo.a(ref o); dmm = null;
		o = dlv; sbx200jo.a(ref o); dlv = null;
		o = dmn; sbx200jo.a(ref o); dmn = null;
		o = dmf; sbx200jo.a(ref o); dmf = null;
		o = dnl; sbx200jo.a(ref o); dnl = null;
		dlx = null;
		base.cj();
	}

	// InputFile / OutputFile / InputStream / OutputStream / InputBytes / OutputBytes
	public string dc() { return dly; }
	public void au(string value) { dly = value; }
	public string dd() { return dlz; }
	public void av(string value) { dlz = value; }
	public Stream de() { return dma; }
	public void a(Stream value) { dma = value; }
	public Stream df() { return dmb; }
	public void b(Stream value) { dmb = value; }
	public byte[] dg() { return dmc; }
	public void d(byte[] value) { dmc = value; }
	public byte[] dh() { return dmd; }
	// Encoding / XMLElement / HashAlgorithm
	public string di() { return dme; }
	public void aw(string value) { dme = value; }
	public string dj() { return dmx; }
	public void ax(string value) { dmx = value; }
	public string dp() { return dmr; }
	public void ay(string value) { dmr = value; }
	// XPathNamespaces / SignatureType / CanonicalizationMethod
	public sbx200ge dk() { return dmf; }
	public void a(sbx200ge value) { if (value == null) dmf.Clear(); else if (value != dmf) dmf.c(value); }
	public int dl() { return dmh; }
	public void l(int value) { dmh = value; }
	public int @do() { return dmp; }
	public void m(int value) { sbx200ky.f(value); dmp = value; }
	// SigningCertificate / SigningChain / References / ExternalCrypto
	public sbx200w dm() { return dmj; }
	public void a(sbx200w certificate) { dmj = certificate; }
	public sbx200u dn() { return dmk; }
	public void i(sbx200u chain) { if (chain == null) dmk.Clear(); else if (chain != dmk) dmk.c(chain); }
	public sbx200gd dr() { return dmn; }
	public void a(sbx200gd references) { if (references == null) dmn.Clear(); else if (references != dmn) dmn.c(references); }
	public sbx200ab ds() { return dnn; }

	/// <summary>AddReference: a reference to the element at the XPath (empty: the whole document).</summary>
	public int a(string targetXMLElement, string customElementId, bool autoGenerateElementId)
	{
		sbx200i7 reference = new sbx200i7();
		reference.HashAlgorithm = dmr;
		reference.TargetXMLElement = targetXMLElement;
		reference.CustomElementId = customElementId;
		reference.AutoGenerateElementId = autoGenerateElementId;
		return dmn.d(reference);
	}

	/// <summary>AddDataReference: a reference to external data under its URI.</summary>
	public int a(string uri, byte[] data)
	{
		sbx200i7 reference = new sbx200i7();
		reference.HashAlgorithm = dmr;
		reference.URI = uri;
		reference.TargetData = data;
		return dmn.d(reference);
	}

	/// <summary>Sign.</summary>
	public void ex() { db(false, false); }

	/// <summary>SignExternal: the signature value comes from the owner's ExternalSign event.</summary>
	public void ey() { db(true, false); }

	/// <summary>SignAsyncBegin: writes the document with a pending signature and returns the async request.</summary>
	public string ez()
	{
		SBDC.TElDCAsyncState state = db(false, true);
		try
		{
			MemoryStream stream = new MemoryStream();
			if (dnn.Mode == 4)
				state.SaveToStream(stream, SBDCJSONEnc.__Global.DCJSONEncoding());
			else
				state.SaveToStream(stream, SBDCXMLEnc.__Global.DCXMLEncoding());
			return SBStrUtils.__Global.UTF8ToStr(stream.ToArray());
		}
		finally
		{
			object o = state; sbx200jo.a(ref o);
		}
	}

	/// <summary>SignAsyncEnd: completes the pending signature of the input document with the async reply.</summary>
	public void bx(string asyncReply)
	{
		dc0();
		dc1();
		SBDC.TElDCAsyncState state = sbx200k9.a(asyncReply, dmw, dnn.Mode == 4);
		SBXMLSig.TElXMLSigner signer = new SBXMLSig.TElXMLSigner(null);
		try
		{
			try
			{
				a(0, "XMLSigner.BeforeCompleteAsyncSign.Signer", signer);
				signer.CompleteAsyncSign(dlv, state);
			}
			catch (Exception error)
			{
				sbx200ki.a(error, "Failed to sign the document");
			}
		}
		finally
		{
			object o = signer; sbx200jo.a(ref o);
			o = state; sbx200jo.a(ref o);
		}
		dc2();
	}

	/// <summary>ExtractAsyncData: the additional data carried in an async reply.</summary>
	public string by(string asyncReply)
	{
		SBDC.TElDCAsyncState state = sbx200k9.a(asyncReply, dmw, dnn.Mode == 4);
		try
		{
			return SBStrUtils.__Global.UTF8ToStr(SBMessages.TElMessageSigner.ExtractAdditionalDataFromAsyncState(state));
		}
		finally
		{
			object o = state; sbx200jo.a(ref o);
		}
	}

	/// <summary>The XAdES signer the XML signer takes (the XAdES core's), or null.</summary>
	protected virtual SBXMLAdESIntf.TElXAdESSigner ba() { return null; }

	/// <summary>Hook after the signer is set up (references, key, methods), before the signature is generated.</summary>
	protected virtual void bc(SBXMLSig.TElXMLSigner signer) { }

	/// <summary>Hook after the signature is generated, before it is saved.</summary>
	protected virtual void bb(SBXMLSig.TElXMLSigner signer) { }

	/// <summary>Hook after the signature is saved.</summary>
	protected virtual void be(SBXMLSig.TElXMLSigner signer) { }

	/// <summary>Hook at the end of every signing run.</summary>
	protected virtual void bf() { }

	/// <summary>Input and output checks shared by all signing calls.</summary>
	protected void dc0()
	{
		if (sbx200jo.y(dly) && dma == null && (dmc == null || dmc.Length == 0))
			sbx200jo.b(1048578, "Neither input filename nor an input stream have been provided");
		if (!sbx200jo.y(dly) && dma != null)
			sbx200jo.b(1048578, "Either input filename or input stream should be specified, but not both");
		if (!sbx200jo.y(dly) && !File.Exists(dly))
			sbx200jo.b(33554433, "The input file does not exist");
		if (!sbx200jo.y(dlz) && dmb != null)
			sbx200jo.b(1048578, "Either output filename or output stream should be specified, but not both");
	}

	/// <summary>Loads the input document.</summary>
	protected void dc1()
	{
		try
		{
			if (!sbx200jo.y(dly))
				dlv.LoadFromFile(dly, dme, true);
			else
			{
				Stream stream = dma != null ? dma : new MemoryStream(dmc);
				try
				{
					dlv.LoadFromStream(stream, dme, true);
				}
				finally
				{
					if (stream != dma)
						stream.Dispose();
				}
			}
			a(0, "XMLSigner.AfterLoadDocument.XMLDocument", dlv);
		}
		catch (Exception error)
		{
			sbx200ki.a(error, "Failed to load the document");
		}
	}

	/// <summary>Saves the signed document to the output file, stream or bytes.</summary>
	protected void dc2()
	{
		try
		{
			a(0, "XMLSigner.BeforeSaveDocument.XMLDocument", dlv);
			if (!sbx200jo.y(dlz))
				dlv.SaveToFile(dlz, 0, dme);
			else
			{
				Stream stream = dmb != null ? dmb : new MemoryStream();
				try
				{
					dlv.SaveToStream(stream, 0, dme);
					if (dmb == null)
						dmd = ((MemoryStream)stream).ToArray();
				}
				finally
				{
					if (stream != dmb)
						stream.Dispose();
				}
			}
		}
		catch (Exception error)
		{
			sbx200ki.a(error, "Failed to save the document");
		}
	}

	/// <summary>The signing run: checks, load, signer set-up (references, key, methods), signature placed by type, save.</summary>
	protected SBDC.TElDCAsyncState db(bool external, bool asyncMode)
	{
		SBDC.TElDCAsyncState result = null;
		dno = external;
		dc0();
		if (dmh != 1 && dmh != 2 && dmh != 4)
			sbx200jo.b(1048578, "No signature type is specified");
		if (!external && !asyncMode)
		{
			if (dmj == null || dmj.NativeCertificate == null)
				sbx200jo.b(1048578, "No signing certificate is provided");
			if (!dmj.NativeCertificate.PrivateKeyExists)
				sbx200jo.b(1048581, "The certificate does not have an associated private key");
		}
		dmd = sbx200jo.h();
		dc1();
		SBXMLSig.TElXMLSigner signer = new SBXMLSig.TElXMLSigner(null);
		SBXMLSec.TElXMLKeyInfoX509Data keyData = null;
		SBXMLAdESIntf.TElXAdESSigner xadesSigner = null;
		dlx = signer;
		dmm = new SBCustomCertStorage.TElMemoryCertStorage();
		try
		{
			if (dmj != null && dmj.NativeCertificate != null)
				dmm.Add(dmj.NativeCertificate, true);
			sbx200kk.a(dmk, dmm, false);
			if (dmn.Count > 0)
				sbx200ky.a(dmn, signer.References, dlv, sbx200jo.h(), dmf, "", "", "");
			else
			{
				SBXMLSec.TElXMLReference whole = new SBXMLSec.TElXMLReference();
				whole.DigestMethod = SBXMLSec.__Global.HashAlgorithmToDigestMethod(sbx200kj.e(dmr));
				whole.URI = "";
				whole.URINode = dlv.DocumentElement;
				if (dmh == 4)
					whole.TransformChain.AddEnvelopedSignatureTransform();
				signer.References.Add(whole);
			}
			signer.SignatureType = (short)dmh;
			signer.CanonicalizationMethod = sbx200ky.f(dmp);
			signer.SignatureMethodType = 0;
			signer.SignatureMethod = sbx200ky.a(dmm, sbx200kj.e(dmr), dmv, false);
			if (signer.CanonicalizationMethod == 3 || signer.CanonicalizationMethod == 4)
				signer.InclusiveNamespacesPrefixList = dmq;
			signer.OnFormatText += this.a;
			signer.OnFormatElement += this.a;
			signer.OnResolveReference += this.a;
			if (dmm.Count > 0)
			{
				keyData = new SBXMLSec.TElXMLKeyInfoX509Data(false);
				keyData.CertStorage = dmm;
				keyData.Certificate = dmm[0];
				signer.KeyData = keyData;
				signer.IncludeKey = true;
			}
			if (external)
			{
				if (dnn.Method != 0)
					sbx200jo.b(1048578, "Unsupported async sign method");
				signer.RemoteSigningParams.SignatureType = SBPublicKeyCrypto.TSBRemoteSignatureType.rstPKCS1;
				signer.RemoteSigningParams.ExternalHashCalculation = dnn.ExternalHashCalculation;
				signer.OnRemoteSign += this.a;
			}
			xadesSigner = ba();
			if (xadesSigner != null)
				signer.XAdESProcessor = xadesSigner;
			bc(signer);
			a(0, "XMLSigner.BeforeSign.Signer", signer);
			try
			{
				SBXMLCore.TElXMLDOMNode node = dc3();
				if (asyncMode)
					result = signer.InitiateAsyncSign(dc4(), ref node, SBStrUtils.__Global.StrToUTF8(dnn.Data));
				else
				{
					signer.GenerateSignature();
					signer.Signature.SignaturePrefix = sbx200ky.a(dnk);
					if (!sbx200jo.y(dnc))
					{
						signer.Signature.ID = dnc;
						if (xadesSigner != null && xadesSigner.QualifyingProperties != null)
							xadesSigner.QualifyingProperties.Target = "#" + dnc;
					}
					bb(signer);
					signer.Save(ref node);
					be(signer);
				}
				if (dmh == 1 && node is SBXMLCore.TElXMLDOMDocument && node != dlv)
				{
					object o = dlv; sbx200jo.a(ref o);
					dlv = (SBXMLCore.TElXMLDOMDocument)node;
				}
			}
			catch (Exception error)
			{
				sbx200ki.a(error, "Failed to sign the document");
			}
		}
		finally
		{
			object o = keyData; sbx200jo.a(ref o);
			o = signer; sbx200jo.a(ref o);
			o = xadesSigner; sbx200jo.a(ref o);
			o = dmm; sbx200jo.a(ref o);
			dmm = null;
			dlx = null;
			bf();
		}
		dc2();
		return result;
	}

	/// <summary>Where the signature goes: a new document (detached), the XMLElement node or the document element (enveloped:
	/// appended to it; enveloping: the engine wraps it in the signature's Object and puts the signature in its place).</summary>
	protected SBXMLCore.TElXMLDOMNode dc3()
	{
		if (dmh == 1)
			return new SBXMLCore.TElXMLDOMDocument();
		if (!sbx200jo.y(dmx))
		{
			SBXMLCore.TElXMLDOMNode target = sbx200ky.b(dlv, dmx, dmf);
			if (target == null)
				sbx200jo.b(1048580, "The XML element to place the signature into was not found");
			return target;
		}
		return dlv.DocumentElement;
	}

	/// <summary>DC parameters of an async request.</summary>
	protected SBDCSec.TElDCParameters dc4()
	{
		if (dnn.Method != 0)
			sbx200jo.b(1048578, "Unsupported async sign method");
		SBDCSec.TElDCParameters pars = new SBDCSec.TElDCParameters();
		SBDCSec.TElDCClientPSKRequestSignatureHandler psk = new SBDCSec.TElDCClientPSKRequestSignatureHandler();
		psk.KeyID = dnn.KeyID;
		psk.KeySecret = dnn.KeySecret;
		pars.AsyncSignMethod = SBDC.TSBDCAsyncSignMethod.asmPKCS1;
		pars.RequestedCertificates = SBDC.TSBDCRequestedCertificatesOption.rcoChain;
		pars.SecurityParameters.SignatureHandler = psk;
		pars.SecurityParameters.UseAuthenticatedRequests = true;
		pars.SecurityParameters.HashAlgorithm = dnn.ano;
		pars.PublicKeyAlgorithm = dnn.anp;
		pars.DocumentID = dmw;
		return pars;
	}

	/// <summary>Config names read: signature id and prefix, exclusive-canonicalization prefixes, PSS, formatting, async document id.</summary>
	protected override string cb(string name)
	{
		if (SBStrUtils.__Global.StringEquals(name, "SignatureID", true)) return sbx200t.b(dnc);
		if (SBStrUtils.__Global.StringEquals(name, "SignaturePrefix", true)) return sbx200t.b(dnk);
		if (SBStrUtils.__Global.StringEquals(name, "InclusiveNamespacesPrefixList", true)) return sbx200t.b(dmq);
		if (SBStrUtils.__Global.StringEquals(name, "UsePSS", true)) return sbx200t.a(dmv);
		if (SBStrUtils.__Global.StringEquals(name, "XMLFormatting", true)) return sbx200t.b(dnl.a());
		if (SBStrUtils.__Global.StringEquals(name, "AsyncDocumentID", true)) return sbx200t.b(dmw);
		return base.cb(name);
	}

	/// <summary>Config names written (as read by cb).</summary>
	protected override void cc(string name, string value)
	{
		if (SBStrUtils.__Global.StringEquals(name, "SignatureID", true)) dnc = sbx200t.b(value);
		else if (SBStrUtils.__Global.StringEquals(name, "SignaturePrefix", true)) dnk = sbx200t.b(value);
		else if (SBStrUtils.__Global.StringEquals(name, "InclusiveNamespacesPrefixList", true)) dmq = sbx200t.b(value);
		else if (SBStrUtils.__Global.StringEquals(name, "UsePSS", true)) dmv = sbx200t.a(value, false);
		else if (SBStrUtils.__Global.StringEquals(name, "XMLFormatting", true)) dnl.a(sbx200t.b(value));
		else if (SBStrUtils.__Global.StringEquals(name, "AsyncDocumentID", true)) dmw = sbx200t.b(value);
		else base.cc(name, value);
	}

	/// <summary>Signer's OnFormatText: the formatting settings, then the owner's FormatText.</summary>
	protected void a(object sender, ref string text, short textType, int level, string path)
	{
		dnl.a(ref text, textType, level, path);
		if (dlu != null)
		{
			string[] textParts = sbx200jo.p(text);
			dlu.FireFormatText(textParts, textType, level, path);
			text = sbx200jo.a(textParts);
		}
	}

	/// <summary>Signer's OnFormatElement: the formatting settings, then the owner's FormatElement.</summary>
	protected void a(object sender, SBXMLCore.TElXMLDOMElement element, int level, string path, ref string startText, ref string endText)
	{
		dnl.a(element, level, path, ref startText, ref endText);
		if (dlu != null)
		{
			string[] startParts = sbx200jo.p(startText);
			string[] endParts = sbx200jo.p(endText);
			dlu.FireFormatElement(startParts, endParts, level, path, sbx200ky.a(element));
			startText = sbx200jo.a(startParts);
			endText = sbx200jo.a(endParts);
		}
	}

	/// <summary>Signer's OnResolveReference: the owner may resolve it; then the reference's target element or data.</summary>
	protected void a(object sender, string uri, SBXMLSec.TElXMLReference reference)
	{
		if (dlx == null)
			return;
		int index = -1;
		for (int i = 0; i < dlx.References.Count; i++)
		{
			if (dlx.References[i] == reference)
			{
				index = i;
				break;
			}
		}
		if (index < 0 || index >= dmn.Count)
			return;
		if (dlu != null)
			dlu.FireResolveReference(uri, index);
		sbx200i7 info = dmn[index];
		if (!sbx200jo.y(info.TargetXMLElement))
		{
			SBXMLCore.TElXMLDOMElement target = sbx200ky.c(dlv, info.TargetXMLElement, dmf);
			if (target != null)
			{
				reference.URINode = target;
				if (!sbx200jo.y(info.CustomElementId) && sbx200jo.y(SBXMLUtils.__Global.GetElementId(target)))
					SBXMLUtils.__Global.SetElementId(target, info.CustomElementId);
			}
		}
		else if (info.TargetData != null && info.TargetData.Length > 0)
			reference.URIData = SBUtils.__Global.CloneArray(info.TargetData);
	}

	/// <summary>Signer's OnRemoteSign (SignExternal): the owner's ExternalSign signs the hash (or the data, as ExternalCrypto says).</summary>
	protected void a(object sender, byte[] data, ref byte[] signedData)
	{
		signedData = sbx200jo.h();
		if (dlu == null)
			return;
		SBXMLSig.TElXMLSigner signer = sender as SBXMLSig.TElXMLSigner;
		string signParams = "";
		string hashAlgorithm = "";
		if (signer != null)
		{
			hashAlgorithm = dmr;
			signParams = signer.RemoteSigningParams.ExternalHashCalculation ? "InputIsHash=0" : "InputIsHash=1";
			if (SBXMLSec.__Global.IsRSAPSSSignatureMethod(signer.SignatureMethod))
			{
				SBX509.TElX509Certificate certificate = null;
				SBXMLSec.TElXMLKeyInfoX509Data x509Data = signer.KeyData as SBXMLSec.TElXMLKeyInfoX509Data;
				if (x509Data != null && x509Data.CertStorage != null && x509Data.CertStorage.Count > 0)
					certificate = x509Data.CertStorage[0];
				signParams = signParams + ";Scheme=PSS" + sbx200kj.a(certificate);
			}
			else
				signParams = signParams + ";Scheme=PKCS1";
		}
		int length = data != null ? data.Length : 0;
		string inputData = sbx200jo.b(data, 0, length);
		if (dnn.Mode == 3 || dnn.Mode == 4)
			inputData = sbx200kj.a(dnn, "", hashAlgorithm, signParams, inputData);
		string[] signedParts = sbx200jo.p("");
		dlu.FireExternalSign("", hashAlgorithm, signParams, inputData, signedParts);
		if (dnn.Mode == 3 || dnn.Mode == 4)
			signedData = sbx200jo.e(sbx200kj.a(dnn, sbx200jo.a(signedParts)));
		else
			signedData = sbx200jo.e(sbx200jo.a(signedParts));
	}
}
