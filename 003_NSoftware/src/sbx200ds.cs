using System;
using System.IO;

/// <summary>
/// The Office quick-signer core ("OfficeQuickSigner"): signs an Office document (binary, Open XML, XPS or
/// OpenDocument) through the library's Office signature handlers, directly, through the owner's ExternalSign
/// event, or in two asynchronous steps (DC async state). Written from its callers (Officequicksigner.Component.cs,
/// Officesigner.cs, SBXMLAdES/OfficeSigner.cs, which derives from it) and its readable twin
/// SecureBlackbox/TElOfficeQuickSigner_Internal.cs (other framework). The input and temporary-directory
/// fields are the Office base's (sbx200do: cfa work stream, cfb..cfe); the short field names SBXMLAdES's OfficeSigner
/// reads are kept: cfv owner, cfx/cfy output file/stream, cga/cgb signing certificate/chain, cge hash algorithm.
/// </summary>
public partial class sbx200ds : sbx200do
{
	private const int ErrorInvalidSetup = 1048578;
	private const int ErrorInvalidValue = 1048580;
	private const int ErrorNoPrivateKey = 1048581;
	private const int ErrorInputFileNotFound = 24117249;
	private const int ErrorUnsupportedFormat = 24117250;
	private const int ErrorNotSignable = 24117251;
	private const int ErrorNoAsyncSignature = 24117258;
	private const int ExternalCryptoModeDCAuth = 3;
	private const int ExternalCryptoModeDCAuthJSON = 4;

	protected sbx200dr cfv;
	protected string cfw;
	protected string cfx;
	protected Stream cfy;
	protected byte[] cfz;
	protected sbx200w cga;
	protected sbx200u cgb;
	protected sbx200u cgc;
	protected int cgd;
	protected string cge;
	protected bool signDocument;
	protected bool signSignatureOrigin;
	protected bool signCoreProperties;
	protected SBOfficeXMLCore.TElOfficeXMLSignatureInfoV1 signatureInfo;
	protected string signatureId;
	protected int signatureLineIndex;
	protected DateTime expireTime;
	protected DateTime signTime;
	protected string asyncDocumentID;
	protected sbx200ab externalCrypto;
	protected bool flagExternal;

	public sbx200ds(object A_0, object A_1) : base(A_0, A_1)
	{
		a3(A_0);
		cfw = "";
		cfx = "";
		cfy = null;
		cfz = sbx200jo.h();
		cga = null;
		cgb = new sbx200u();
		cgc = cgb;
		cgd = 0;
		cge = "SHA256";
		signDocument = true;
		signSignatureOrigin = false;
		signCoreProperties = false;
		signatureInfo = new SBOfficeXMLCore.TElOfficeXMLSignatureInfoV1();
		// "#auto": the handler makes its own signature Id
		signatureId = "#auto";
		// -1: no signature line is signed
		signatureLineIndex = -1;
		expireTime = SBUtils.__Global.EmptyDateTime();
		signTime = SBUtils.__Global.EmptyDateTime();
		externalCrypto = new sbx200ab();
		asyncDocumentID = "";
	}

	public override void cj()
	{
		object obj = externalCrypto;
		sbx200jo.a(ref obj);
		externalCrypto = (sbx200ab)obj;
		obj = cga;
		sbx200jo.a(ref obj);
		cga = (sbx200w)obj;
		obj = cgb;
		sbx200jo.a(ref obj);
		cgb = (sbx200u)obj;
		obj = signatureInfo;
		sbx200jo.a(ref obj);
		signatureInfo = (SBOfficeXMLCore.TElOfficeXMLSignatureInfoV1)obj;
		base.cj();
	}

	/// <summary>Takes the owner (the component) when it is one of this core's event sinks.</summary>
	protected virtual void a3(object A_0)
	{
		if (A_0 is sbx200dr)
		{
			cfv = (sbx200dr)A_0;
		}
	}

	/// <summary>The XAdES signer handed to the signature handlers (owned by them); none here, a derived core makes one.</summary>
	protected virtual SBXMLAdESIntf.TElXAdESSigner a4()
	{
		return null;
	}

	/// <summary>Runs after the document is closed and the output written; nothing here.</summary>
	protected virtual void a5()
	{
	}

	// ---- input/output checks, work stream, document ----

	protected void CheckInputAndOutput()
	{
		bool noInput;
		if (sbx200jo.y(cfb) && cfd == null)
		{
			noInput = cfc == null || cfc.Length == 0;
		}
		else
		{
			noInput = false;
		}
		if (noInput)
		{
			sbx200jo.b(ErrorInvalidSetup, "Neither input filename nor an input stream have been provided");
		}
		if (!sbx200jo.y(cfb) && cfd != null)
		{
			sbx200jo.b(ErrorInvalidSetup, "Either input filename or input stream should be specified, but not both");
		}
		if (!sbx200jo.y(cfb) && !File.Exists(cfb))
		{
			sbx200jo.b(ErrorInputFileNotFound, "The input file does not exist");
		}
		if (!sbx200jo.y(cfx) && cfy != null)
		{
			sbx200jo.b(ErrorInvalidSetup, "Either output filename or output stream should be specified, but not both");
		}
	}

	/// <summary>
	/// A free temporary name in the temporary directory: the input's name with a "tmp" extension, then "tmp1",
	/// "tmp2" ... while the name is taken.
	/// </summary>
	protected void CreateTempName()
	{
		string fileName = !sbx200jo.y(cfb) ? SBStrUtils.__Global.SBExtractFileName(cfb) : "temp.tmp";
		cfw = SBStrUtils.__Global.PathConcatenate(cfe, SBStrUtils.__Global.ReplaceExt(fileName, "tmp"));
		int i = 0;
		while (File.Exists(cfw))
		{
			i++;
			cfw = SBStrUtils.__Global.PathConcatenate(cfe, SBStrUtils.__Global.ReplaceExt(fileName, "tmp" + sbx200jo.a(i)));
		}
	}

	/// <summary>
	/// Writes the work stream to the output (file, stream, else OutputBytes) when asked, then releases the
	/// work stream and deletes the temporary copy.
	/// </summary>
	protected void FullCleanup(bool writeBack)
	{
		if (writeBack)
		{
			cfz = sbx200ki.a(cfa, cfx, cfy, cfe);
		}
		object obj = cfa;
		sbx200jo.a(ref obj);
		cfa = (Stream)obj;
		if (!sbx200jo.y(cfw))
		{
			File.Delete(cfw);
		}
	}

	/// <summary>
	/// Copies the input into a work stream (memory, or a temporary file in TempPath) and opens it as the
	/// document; the input itself is never changed. A document that can't be loaded or signed is refused
	/// after cleanup.
	/// </summary>
	protected void cw()
	{
		Stream fileStream;
		object obj;
		cfw = "";
		if (!sbx200jo.y(cfb))
		{
			if (sbx200jo.y(cfe))
			{
				fileStream = sbx200ki.e(cfb);
				try
				{
					cfa = new MemoryStream();
					SBStreams.__Global.CopyStream(fileStream, cfa, 0L, SBStreams.__Global.StreamSize(fileStream), false);
					SBStreams.__Global.SetStreamPosition(cfa, 0L);
				}
				finally
				{
					obj = fileStream;
					sbx200jo.a(ref obj);
				}
			}
			else
			{
				try
				{
					CreateTempName();
					File.Copy(cfb, cfw, true);
				}
				catch (Exception ex)
				{
					sbx200ki.a(ex, "Failed to create a temporary file");
				}
				cfa = sbx200ki.b(cfw);
			}
		}
		else if (cfd == null)
		{
			// the document is saved into its work stream: a writable copy of the bytes
			cfa = new MemoryStream();
			cfa.Write(cfc, 0, cfc.Length);
			cfa.Position = 0;
		}
		else if (sbx200jo.y(cfe))
		{
			cfa = new MemoryStream();
			SBStreams.__Global.CopyStream(cfd, cfa, 0L, SBStreams.__Global.StreamSize(cfd), true);
			SBStreams.__Global.SetStreamPosition(cfa, 0L);
		}
		else
		{
			try
			{
				CreateTempName();
			}
			catch (Exception ex)
			{
				sbx200ki.a(ex, "Failed to create a temporary file");
			}
			cfa = sbx200ki.c(cfw);
			SBStreams.__Global.CopyStream(cfd, cfa, 0L, SBStreams.__Global.StreamSize(cfd), true);
			SBStreams.__Global.SetStreamPosition(cfa, 0L);
		}

		cez = new SBOffice.TElOfficeDocument();
		try
		{
			cez.Open(cfa);
			a(0, "OfficeSigner.AfterOpenDocument.OfficeDocument", (object)cez);
			if (cfv != null)
			{
				cfv.FireNotification("DocumentLoaded", "");
			}
		}
		catch (Exception ex)
		{
			obj = cez;
			sbx200jo.a(ref obj);
			cez = (SBOffice.TElOfficeDocument)obj;
			FullCleanup(false);
			sbx200ki.a(ex, "Failed to load the Office file");
		}
		if (!cez.Signable)
		{
			obj = cez;
			sbx200jo.a(ref obj);
			cez = (SBOffice.TElOfficeDocument)obj;
			FullCleanup(false);
			sbx200jo.b(ErrorNotSignable, "The document cannot be signed");
		}
	}

	/// <summary>
	/// Closes the document (saving it into the work stream) and writes the output when asked; a failed save
	/// writes nothing. The work stream and temporary copy are released in any case.
	/// </summary>
	protected void l(bool A_0)
	{
		bool writeBack = A_0;
		try
		{
			try
			{
				cez.Close();
			}
			catch (Exception ex)
			{
				writeBack = false;
				sbx200ki.a(ex, "Failed to save the file");
			}
		}
		finally
		{
			object obj = cez;
			sbx200jo.a(ref obj);
			cez = (SBOffice.TElOfficeDocument)obj;
			FullCleanup(writeBack);
		}
	}

	/// <summary>Types 1 and 2 need a binary document, 3 Open XML, 4 XPS, 5 OpenDocument; 0 takes any.</summary>
	protected bool IsSignatureSupported()
	{
		switch (cgd)
		{
			case 1:
			case 2:
				return cez.DocumentFormat == SBOfficeCommon.TSBOfficeDocumentFormat.dfBinary;
			case 3:
				return cez.DocumentFormat == SBOfficeCommon.TSBOfficeDocumentFormat.dfOpenXML;
			case 4:
				return cez.DocumentFormat == SBOfficeCommon.TSBOfficeDocumentFormat.dfOpenXPS;
			case 5:
				return cez.DocumentFormat == SBOfficeCommon.TSBOfficeDocumentFormat.dfOpenDocument;
			default:
				return true;
		}
	}

	// ---- signing ----

	/// <summary>
	/// Adds a signature to the document: direct (certificate with private key), external (the owner's
	/// ExternalSign event signs) or the first asynchronous step (returns the DC async state).
	/// </summary>
	protected SBDC.TElDCAsyncState DoSign(bool external, bool asyncBegin)
	{
		SBDC.TElDCAsyncState result = null;
		flagExternal = external;
		CheckInputAndOutput();
		// a certificate with its key is needed only when signing here
		if (!(flagExternal || asyncBegin))
		{
			if (cga == null || cga.NativeCertificate == null)
			{
				sbx200jo.b(ErrorInvalidSetup, "No signing certificate is provided");
			}
			if (!cga.NativeCertificate.PrivateKeyExists)
			{
				sbx200jo.b(ErrorNoPrivateKey, "The certificate does not have an associated private key");
			}
		}
		cfz = sbx200jo.h();
		bool completed = false;
		SBDCSec.TElDCClientPSKRequestSignatureHandler pskHandler = null;
		SBDCSec.TElDCParameters parameters = null;
		cw();
		SBCustomCertStorage.TElMemoryCertStorage chain = new SBCustomCertStorage.TElMemoryCertStorage((SBBaseClasses.Component)null);
		object obj;
		try
		{
			if (!IsSignatureSupported())
			{
				sbx200jo.b(ErrorInvalidSetup, "Selected signature type cannot be used with the document format");
			}
			if (asyncBegin)
			{
				// PKCS#1 is the one asynchronous method
				if (externalCrypto.Method != 0)
				{
					sbx200jo.b(ErrorInvalidSetup, "Unsupported async sign method");
				}
				pskHandler = new SBDCSec.TElDCClientPSKRequestSignatureHandler();
				parameters = new SBDCSec.TElDCParameters();
				if (!string.IsNullOrEmpty(externalCrypto.ans))
				{
					parameters.Parameters.Add(SBStrUtils.__Global.StrToUTF8("neocps"), SBStrUtils.__Global.StrToUTF8(externalCrypto.ans), 0);
				}
				pskHandler.KeyID = externalCrypto.KeyID;
				pskHandler.KeySecret = externalCrypto.KeySecret;
				parameters.AsyncSignMethod = SBDC.TSBDCAsyncSignMethod.asmPKCS1;
				parameters.RequestedCertificates = SBDC.TSBDCRequestedCertificatesOption.rcoChain;
				parameters.SecurityParameters.SignatureHandler = pskHandler;
				parameters.SecurityParameters.UseAuthenticatedRequests = true;
				parameters.SecurityParameters.HashAlgorithm = externalCrypto.ano;
				parameters.PublicKeyAlgorithm = externalCrypto.anp;
				parameters.DocumentID = asyncDocumentID;
			}
			try
			{
				// the signing certificate first, then the chain
				if (cga != null && cga.NativeCertificate != null)
				{
					chain.Add(cga.NativeCertificate, true);
				}
				sbx200kk.a(cgb, chain, false);
				byte[] additionalData = asyncBegin ? SBStrUtils.__Global.StrToUTF8(externalCrypto.Data) : null;
				short digestMethod = SBXMLSec.__Global.HashAlgorithmToDigestMethod(sbx200kj.e(cge));
				if (cez.BinaryDocument != null)
				{
					if (cgd == 1)
					{
						// CryptoAPI signature: no remote-signing hook
						if (flagExternal)
						{
							sbx200jo.b(ErrorInvalidSetup, "The operation is not supported for this signature type");
						}
						SBOfficeSecurity.TElOfficeBinaryCryptoAPISignatureHandler capiHandler = new SBOfficeSecurity.TElOfficeBinaryCryptoAPISignatureHandler((SBBaseClasses.TSBComponentBase)null);
						cez.AddSignature(capiHandler, true);
						capiHandler.SignTime = signTime;
						capiHandler.ExpireTime = expireTime;
						capiHandler.Certificate = cga != null ? cga.NativeCertificate : null;
						sbx200kk.a(cgb, capiHandler.IntermediateCertificatesStorage, false);
						a(0, "OfficeSigner.BeforeSign.OfficeDocument", (object)cez);
						a(0, "OfficeSigner.BeforeSign.OfficeBinaryCryptoAPISignatureHandler", (object)capiHandler);
						if (asyncBegin)
						{
							result = capiHandler.InitiateAsyncSign(parameters, additionalData);
						}
						else
						{
							capiHandler.Sign();
						}
					}
					else
					{
						SBOfficeSecurity.TElOfficeBinaryXMLSignatureHandler xmlHandler = new SBOfficeSecurity.TElOfficeBinaryXMLSignatureHandler((SBBaseClasses.TSBComponentBase)null);
						cez.AddSignature(xmlHandler, true);
						xmlHandler.OnPrepareSignature += new SBOfficeSecurity.TSBOfficeXMLPrepareSignatureEvent(HandlePrepareSignature);
						xmlHandler.DigestMethod = digestMethod;
						xmlHandler.SignatureInfoV1.Assign(signatureInfo);
						xmlHandler.OwnXAdESProcessor = true;
						xmlHandler.XAdESProcessor = a4();
						a(0, "OfficeSigner.BeforeSign.OfficeDocument", (object)cez);
						a(0, "OfficeSigner.BeforeSign.OfficeBinaryXMLSignatureHandler", (object)xmlHandler);
						if (asyncBegin)
						{
							if (chain.Count == 1)
								result = xmlHandler.InitiateAsyncSign(parameters, chain[0], true, additionalData);
							else
								result = xmlHandler.InitiateAsyncSign(parameters, chain, additionalData);
						}
						else if (chain.Count == 1)
						{
							xmlHandler.Sign(cga.NativeCertificate);
						}
						else
						{
							xmlHandler.Sign(chain);
						}
					}
				}
				else if (cez.OpenXMLDocument != null)
				{
					SBOffice.TElOfficeOpenXMLDocument doc = cez.OpenXMLDocument;
					if (signatureLineIndex >= 0 && (signatureLineIndex >= doc.SignatureLineCount || doc[signatureLineIndex].SignatureHandler != null))
					{
						sbx200jo.b(ErrorInvalidSetup, "Signature line index is out of bounds");
					}
					// the first signature of a workbook switches it to manual calculation, so that opening it
					// doesn't recalculate (change) signed cells
					if (!cez.IsSigned && doc.DocumentType == SBOfficeCommon.TSBOfficeOpenXMLDocumentType.Workbook &&
						doc.WorkbookCalculationMode != SBOffice.TSBOfficeWorkbookCalculationMode.Manual)
					{
						doc.WorkbookCalculationMode = SBOffice.TSBOfficeWorkbookCalculationMode.Manual;
					}
					SBOfficeSecurity.TElOfficeOpenXMLSignatureHandler oxHandler = new SBOfficeSecurity.TElOfficeOpenXMLSignatureHandler((SBBaseClasses.TSBComponentBase)null);
					cez.AddSignature(oxHandler, true);
					oxHandler.OnPrepareSignature += new SBOfficeSecurity.TSBOfficeXMLPrepareSignatureEvent(HandlePrepareSignature);
					oxHandler.DigestMethod = digestMethod;
					if (signDocument)
					{
						oxHandler.AddDocument();
					}
					else
					{
						oxHandler.AddPart(doc.OfficeDocumentPart);
					}
					if (signCoreProperties)
					{
						oxHandler.AddCoreProperties();
					}
					oxHandler.SignatureInfoV1.Assign(signatureInfo);
					if (signatureId != "#auto")
					{
						oxHandler.SignatureId = signatureId;
					}
					if (signatureLineIndex >= 0)
					{
						doc[signatureLineIndex].SignatureHandler = oxHandler;
					}
					oxHandler.OwnXAdESProcessor = true;
					oxHandler.XAdESProcessor = a4();
					a(0, "OfficeSigner.BeforeSign.OfficeDocument", (object)cez);
					a(0, "OfficeSigner.BeforeSign.OfficeOpenXMLSignatureHandler", (object)oxHandler);
					if (asyncBegin)
					{
						if (chain.Count == 1)
							result = oxHandler.InitiateAsyncSign(parameters, chain[0], SBOfficeSecurity.TSBOfficeOpenXMLEmbedCertificate.InSignature, additionalData);
						else
							result = oxHandler.InitiateAsyncSign(parameters, chain, SBOfficeSecurity.TSBOfficeOpenXMLEmbedCertificate.InSignature, additionalData);
					}
					else if (chain.Count == 1)
					{
						oxHandler.Sign(cga.NativeCertificate);
					}
					else
					{
						oxHandler.Sign(chain);
					}
				}
				else if (cez.OpenXPSDocument != null)
				{
					SBOfficeSecurity.TElOfficeOpenXPSSignatureHandler xpsHandler = new SBOfficeSecurity.TElOfficeOpenXPSSignatureHandler((SBBaseClasses.TSBComponentBase)null);
					cez.AddSignature(xpsHandler, true);
					xpsHandler.OnPrepareSignature += new SBOfficeSecurity.TSBOfficeXMLPrepareSignatureEvent(HandlePrepareSignature);
					xpsHandler.DigestMethod = digestMethod;
					// XPS: the whole document always
					xpsHandler.AddDocument();
					if (signCoreProperties)
					{
						xpsHandler.AddCoreProperties();
					}
					if (signSignatureOrigin)
					{
						xpsHandler.AddSignatureOrigin();
					}
					xpsHandler.OwnXAdESProcessor = true;
					xpsHandler.XAdESProcessor = a4();
					a(0, "OfficeSigner.BeforeSign.OfficeDocument", (object)cez);
					a(0, "OfficeSigner.BeforeSign.OfficeOpenXPSSignatureHandler", (object)xpsHandler);
					if (asyncBegin)
					{
						if (chain.Count == 1)
							result = xpsHandler.InitiateAsyncSign(parameters, chain[0], SBOfficeSecurity.TSBOfficeOpenXMLEmbedCertificate.InCertificatePart, additionalData);
						else
							result = xpsHandler.InitiateAsyncSign(parameters, chain, SBOfficeSecurity.TSBOfficeOpenXMLEmbedCertificate.InCertificatePart, additionalData);
					}
					else if (chain.Count == 1)
					{
						xpsHandler.Sign(cga.NativeCertificate);
					}
					else
					{
						xpsHandler.Sign(chain);
					}
				}
				else if (cez.OpenDocument != null)
				{
					SBOfficeSecurity.TElOpenOfficeSignatureHandler odHandler = new SBOfficeSecurity.TElOpenOfficeSignatureHandler((SBBaseClasses.TSBComponentBase)null);
					cez.AddSignature(odHandler, true);
					odHandler.OnPrepareSignature += new SBOfficeSecurity.TSBOfficeXMLPrepareSignatureEvent(HandlePrepareSignature);
					odHandler.DigestMethod = digestMethod;
					odHandler.AddDocument();
					if (signatureId != "#auto")
					{
						odHandler.SignatureId = signatureId;
					}
					odHandler.OwnXAdESProcessor = true;
					odHandler.XAdESProcessor = a4();
					a(0, "OfficeSigner.BeforeSign.OfficeDocument", (object)cez);
					a(0, "OfficeSigner.BeforeSign.OpenOfficeSignatureHandler", (object)odHandler);
					if (asyncBegin)
					{
						if (chain.Count == 1)
							result = odHandler.InitiateAsyncSign(parameters, chain[0], additionalData);
						else
							result = odHandler.InitiateAsyncSign(parameters, chain, additionalData);
					}
					else if (chain.Count == 1)
					{
						odHandler.Sign(cga.NativeCertificate);
					}
					else
					{
						odHandler.Sign(chain);
					}
				}
				else
				{
					sbx200jo.b(ErrorUnsupportedFormat, "Unsupported document format");
				}
				a(0, "OfficeSigner.AfterSign.OfficeDocument", (object)cez);
				completed = true;
			}
			catch (Exception ex)
			{
				sbx200ki.a(ex, "Failed to sign data");
			}
		}
		finally
		{
			obj = chain;
			sbx200jo.a(ref obj);
			obj = parameters;
			sbx200jo.a(ref obj);
			obj = pskHandler;
			sbx200jo.a(ref obj);
			// closing writes the output, so it comes before the derived core's after-step
			l(completed);
			a5();
		}
		return result;
	}

	/// <summary>In external mode every XML signer the handlers prepare signs through the owner's ExternalSign event.</summary>
	protected void HandlePrepareSignature(object sender, SBXMLSig.TElXMLSigner signer)
	{
		if (flagExternal)
		{
			if (externalCrypto.Method == 0)
			{
				signer.RemoteSigningParams.SignatureType = SBPublicKeyCrypto.TSBRemoteSignatureType.rstPKCS1;
			}
			else
			{
				sbx200jo.b(ErrorInvalidSetup, "Unsupported async sign method");
			}
			signer.RemoteSigningParams.ExternalHashCalculation = externalCrypto.ExternalHashCalculation;
			signer.OnRemoteSign += new SBXMLSig.TSBXMLRemoteSignEvent(HandleRemoteSign);
		}
	}

	protected void HandleRemoteSign(object sender, byte[] data, ref byte[] signature)
	{
		signature = ExternalSign(sender as SBXMLSig.TElXMLSigner, data);
	}

	/// <summary>
	/// The owner's ExternalSign event signs the data; the DC modes (3, 4) wrap the data into a request and
	/// unwrap the answer. No owner gives an empty signature; any failure is passed on to the caller.
	/// </summary>
	protected byte[] ExternalSign(SBXMLSig.TElXMLSigner signer, byte[] data)
	{
		if (cfv == null)
		{
			return sbx200jo.h();
		}
		try
		{
			string pars = "";
			string algorithm = "";
			if (signer != null)
			{
				algorithm = cge;
				// the data is a hash unless the hash is left to the signing party
				pars = signer.RemoteSigningParams.ExternalHashCalculation ? "InputIsHash=0" : "InputIsHash=1";
				if (signer.RemoteSigningParams.SignatureType == SBPublicKeyCrypto.TSBRemoteSignatureType.rstPKCS1)
				{
					if (SBXMLSec.__Global.IsRSAPSSSignatureMethod(signer.SignatureMethod))
					{
						pars += ";Scheme=PSS";
						SBX509.TElX509Certificate signerCert = null;
						SBXMLSec.TElXMLKeyInfoX509Data x509Data = signer.KeyData as SBXMLSec.TElXMLKeyInfoX509Data;
						if (x509Data != null)
						{
							int index = signer.RemoteSigningParams.CertificateIndex > 0 ? signer.RemoteSigningParams.CertificateIndex : 0;
							if (x509Data.CertStorage != null && x509Data.CertStorage.Count > index)
							{
								signerCert = x509Data.CertStorage[index];
							}
						}
						pars += sbx200kj.a(signerCert);
					}
					else
					{
						pars += ";Scheme=PKCS1";
					}
				}
			}
			int length = data != null ? data.Length : 0;
			bool dcMode = externalCrypto.Mode == ExternalCryptoModeDCAuth || externalCrypto.Mode == ExternalCryptoModeDCAuthJSON;
			string input = dcMode ? sbx200kj.a(externalCrypto, "", algorithm, pars, sbx200jo.b(data, 0, length)) : sbx200jo.b(data, 0, length);
			string[] answer = sbx200jo.p("");
			cfv.FireExternalSign("", algorithm, pars, input, answer);
			return dcMode ? sbx200jo.e(sbx200kj.a(externalCrypto, sbx200jo.a(answer))) : sbx200jo.e(sbx200jo.a(answer));
		}
		catch (Exception)
		{
			throw;
		}
	}

	[sbx200jg("Sign")]
	public void dk()
	{
		DoSign(false, false);
	}

	[sbx200jg("SignExternal")]
	public void dl()
	{
		DoSign(true, false);
	}

	/// <summary>First asynchronous step: the document with a pending signature is the output; the async state (JSON in mode 4, else XML) is returned.</summary>
	[sbx200jg("SignAsyncBegin")]
	public string dm()
	{
		SBDC.TElDCAsyncState state = null;
		object obj;
		try
		{
			state = DoSign(false, true);
			MemoryStream stream = new MemoryStream();
			try
			{
				if (externalCrypto.Mode == ExternalCryptoModeDCAuthJSON)
					state.SaveToStream(stream, SBDCJSONEnc.__Global.DCJSONEncoding());
				else
					state.SaveToStream(stream, SBDCXMLEnc.__Global.DCXMLEncoding());
				return SBStrUtils.__Global.UTF8ToStr(SBStreams.__Global.StreamReadAll(stream));
			}
			finally
			{
				obj = stream;
				sbx200jo.a(ref obj);
			}
		}
		finally
		{
			obj = state;
			sbx200jo.a(ref obj);
		}
	}

	/// <summary>Second asynchronous step: the input is the document the first step wrote; its last signature is completed with the reply.</summary>
	[sbx200jg("SignAsyncEnd")]
	public void at(string A_0)
	{
		CheckInputAndOutput();
		bool completed = false;
		cw();
		SBDC.TElDCAsyncState state = null;
		object obj;
		try
		{
			state = sbx200k9.a(A_0, asyncDocumentID, externalCrypto.Mode == ExternalCryptoModeDCAuthJSON);
			if (cez.SignatureHandlerCount <= 0)
			{
				sbx200jo.b(ErrorNoAsyncSignature, "No signature found to complete the asynchronous signing");
			}
			try
			{
				// the first step appended its signature after any others
				SBOffice.TElOfficeCustomSignatureHandler handler = cez[cez.SignatureHandlerCount - 1];
				a(0, "OfficeSigner.BeforeCompleteAsyncSign.SignatureHandler", (object)handler);
				// the XAdES signer is not kept in the saved document: set it again
				if (handler is SBOfficeSecurity.TElOfficeOpenXMLBaseSignatureHandler)
				{
					((SBOfficeSecurity.TElOfficeOpenXMLBaseSignatureHandler)handler).OwnXAdESProcessor = true;
					((SBOfficeSecurity.TElOfficeOpenXMLBaseSignatureHandler)handler).XAdESProcessor = a4();
				}
				else if (handler is SBOfficeSecurity.TElOfficeBinaryXMLSignatureHandler)
				{
					((SBOfficeSecurity.TElOfficeBinaryXMLSignatureHandler)handler).OwnXAdESProcessor = true;
					((SBOfficeSecurity.TElOfficeBinaryXMLSignatureHandler)handler).XAdESProcessor = a4();
				}
				else if (handler is SBOfficeSecurity.TElOpenOfficeSignatureHandler)
				{
					((SBOfficeSecurity.TElOpenOfficeSignatureHandler)handler).OwnXAdESProcessor = true;
					((SBOfficeSecurity.TElOpenOfficeSignatureHandler)handler).XAdESProcessor = a4();
				}
				cez.CompleteAsyncSign(handler, state);
				completed = true;
			}
			catch (Exception ex)
			{
				sbx200ki.a(ex, "Failed to sign data");
			}
		}
		finally
		{
			obj = state;
			sbx200jo.a(ref obj);
			l(completed);
			a5();
		}
	}

	/// <summary>The additional data the first step put into the async state (no document is opened).</summary>
	[sbx200jg("ExtractAsyncData")]
	public string au(string A_0)
	{
		SBDC.TElDCAsyncState state = sbx200k9.a(A_0, asyncDocumentID, externalCrypto.Mode == ExternalCryptoModeDCAuthJSON);
		try
		{
			a(0, "OfficeSigner.BeforeExtractAsyncData.AsyncState", (object)state);
			return SBStrUtils.__Global.UTF8ToStr(SBMessages.TElMessageSigner.ExtractAdditionalDataFromAsyncState(state));
		}
		finally
		{
			object obj = state;
			sbx200jo.a(ref obj);
		}
	}

	// ---- properties under the component's names ----

	public string cy() { return cfx; }
	public void ah(string A_0) { cfx = A_0; }
	public Stream cz() { return cfy; }
	public void a(Stream A_0) { cfy = A_0; }
	public byte[] c0() { return cfz; }
	public sbx200w c1() { return cga; }

	/// <summary>A copy of the certificate (with its key) is kept; null clears it.</summary>
	public void a(sbx200w A_0)
	{
		if (ReferenceEquals(cga, A_0))
		{
			return;
		}
		object obj = cga;
		sbx200jo.a(ref obj);
		cga = (sbx200w)obj;
		if (A_0 != null)
		{
			cga = new sbx200w();
			A_0.NativeCertificate.Clone((SBX509.TElX509Certificate)cga.NativeCertificate, true);
		}
	}

	public sbx200u c2() { return cgc; }

	/// <summary>The chain is copied into the core's own list; null empties it (and reads back as null).</summary>
	public void i(sbx200u A_0)
	{
		if (!ReferenceEquals(A_0, cgc))
		{
			if (A_0 != null)
			{
				cgb.c((sbx200jp)A_0);
				cgc = cgb;
			}
			else
			{
				cgb.Clear();
				cgc = null;
			}
		}
	}

	public int c3() { return cgd; }

	/// <summary>0..5; any other value is taken as 0 (any format).</summary>
	public void n(int A_0) { cgd = (A_0 >= 0 && A_0 <= 5) ? A_0 : 0; }

	public string c4() { return cge; }

	/// <summary>An empty name is SHA256; a name the XML signature can't use is refused (1048580).</summary>
	public void ai(string A_0)
	{
		if (sbx200jo.y(A_0))
		{
			cge = "SHA256";
			return;
		}
		try
		{
			SBXMLSec.__Global.HashAlgorithmToDigestMethod(sbx200kj.e(A_0));
		}
		catch (Exception)
		{
			sbx200jo.b(ErrorInvalidValue, "Unsupported hash algorithm");
		}
		cge = A_0;
	}

	public bool c5() { return signDocument; }
	public void m(bool A_0) { signDocument = A_0; }
	public bool c6() { return signSignatureOrigin; }
	public void n(bool A_0) { signSignatureOrigin = A_0; }
	public bool c7() { return signCoreProperties; }
	public void o(bool A_0) { signCoreProperties = A_0; }
	public sbx200ab de() { return externalCrypto; }

	// ---- settings (Config) ----

	protected override string cb(string A_0)
	{
		sbx200t.lj f = sbx200ds.nq.a;
		if (SBStrUtils.__Global.StringEquals(A_0, "SignatureInfoIncluded", true))
			return f.a(signatureInfo.Included);
		if (SBStrUtils.__Global.StringEquals(A_0, "SignatureInfoText", true))
			return f.a(signatureInfo.SignatureText);
		if (SBStrUtils.__Global.StringEquals(A_0, "SignatureInfoComments", true))
			return f.a(signatureInfo.SignatureComments);
		if (SBStrUtils.__Global.StringEquals(A_0, "SignatureInfoDelegateSuggestedSigner", true))
			return f.a(signatureInfo.DelegateSuggestedSigner);
		if (SBStrUtils.__Global.StringEquals(A_0, "SignatureInfoDelegateSuggestedSigner2", true))
			return f.a(signatureInfo.DelegateSuggestedSigner2);
		if (SBStrUtils.__Global.StringEquals(A_0, "SignatureInfoDelegateSuggestedSignerEmail", true))
			return f.a(signatureInfo.DelegateSuggestedSignerEmail);
		if (SBStrUtils.__Global.StringEquals(A_0, "SignatureInfoImage", true))
			return f.a(signatureInfo.SignatureImage);
		if (SBStrUtils.__Global.StringEquals(A_0, "SignatureInfoValidLnImage", true))
			return f.a(signatureInfo.ValidSignatureLnImage);
		if (SBStrUtils.__Global.StringEquals(A_0, "SignatureInfoInvalidLnImage", true))
			return f.a(signatureInfo.InvalidSignatureLnImage);
		if (SBStrUtils.__Global.StringEquals(A_0, "SignatureInfoSignatureType", true))
			return f.a((long)signatureInfo.SignatureType);
		if (SBStrUtils.__Global.StringEquals(A_0, "SignatureInfoAddress1", true))
			return f.a(signatureInfo.SignatureInfoV2.Address1);
		if (SBStrUtils.__Global.StringEquals(A_0, "SignatureInfoAddress2", true))
			return f.a(signatureInfo.SignatureInfoV2.Address2);
		if (SBStrUtils.__Global.StringEquals(A_0, "SignatureId", true))
			return f.a(signatureId);
		if (SBStrUtils.__Global.StringEquals(A_0, "SignatureLineIndex", true))
			return f.a((long)signatureLineIndex);
		if (SBStrUtils.__Global.StringEquals(A_0, "SignTime", true))
			return f.a(sbx200jo.d(signTime));
		if (SBStrUtils.__Global.StringEquals(A_0, "ExpireTime", true))
			return f.a(sbx200jo.d(expireTime));
		if (SBStrUtils.__Global.StringEquals(A_0, "AsyncDocumentID", true))
			return f.a(asyncDocumentID);
		return base.cb(A_0);
	}

	protected override void cc(string A_0, string A_1)
	{
		sbx200t.lj f = sbx200ds.nq.a;
		if (SBStrUtils.__Global.StringEquals(A_0, "SignatureInfoIncluded", true))
			signatureInfo.Included = f.a(A_1, signatureInfo.Included);
		else if (SBStrUtils.__Global.StringEquals(A_0, "SignatureInfoText", true))
			signatureInfo.SignatureText = f.b(A_1);
		else if (SBStrUtils.__Global.StringEquals(A_0, "SignatureInfoComments", true))
			signatureInfo.SignatureComments = f.b(A_1);
		else if (SBStrUtils.__Global.StringEquals(A_0, "SignatureInfoDelegateSuggestedSigner", true))
			signatureInfo.DelegateSuggestedSigner = f.b(A_1);
		else if (SBStrUtils.__Global.StringEquals(A_0, "SignatureInfoDelegateSuggestedSigner2", true))
			signatureInfo.DelegateSuggestedSigner2 = f.b(A_1);
		else if (SBStrUtils.__Global.StringEquals(A_0, "SignatureInfoDelegateSuggestedSignerEmail", true))
			signatureInfo.DelegateSuggestedSignerEmail = f.b(A_1);
		else if (SBStrUtils.__Global.StringEquals(A_0, "SignatureInfoImage", true))
			signatureInfo.SignatureImage = f.b(A_1);
		else if (SBStrUtils.__Global.StringEquals(A_0, "SignatureInfoValidLnImage", true))
			signatureInfo.ValidSignatureLnImage = f.b(A_1);
		else if (SBStrUtils.__Global.StringEquals(A_0, "SignatureInfoInvalidLnImage", true))
			signatureInfo.InvalidSignatureLnImage = f.b(A_1);
		else if (SBStrUtils.__Global.StringEquals(A_0, "SignatureInfoSignatureType", true))
			signatureInfo.SignatureType = f.a(A_1, signatureInfo.SignatureType);
		else if (SBStrUtils.__Global.StringEquals(A_0, "SignatureInfoAddress1", true))
			signatureInfo.SignatureInfoV2.Address1 = f.b(A_1);
		else if (SBStrUtils.__Global.StringEquals(A_0, "SignatureInfoAddress2", true))
			signatureInfo.SignatureInfoV2.Address2 = f.b(A_1);
		else if (SBStrUtils.__Global.StringEquals(A_0, "SignatureId", true))
			signatureId = f.b(A_1);
		else if (SBStrUtils.__Global.StringEquals(A_0, "SignatureLineIndex", true))
			signatureLineIndex = f.a(A_1, signatureLineIndex);
		else if (SBStrUtils.__Global.StringEquals(A_0, "SignTime", true))
			signTime = sbx200jo.w(f.b(A_1));
		else if (SBStrUtils.__Global.StringEquals(A_0, "ExpireTime", true))
			expireTime = sbx200jo.w(f.b(A_1));
		else if (SBStrUtils.__Global.StringEquals(A_0, "AsyncDocumentID", true))
			asyncDocumentID = f.b(A_1);
		else
			base.cc(A_0, A_1);
	}

	// ---- class info ----

	public override sbx200t.lj cd()
	{
		return sbx200ds.nq.a;
	}

	new public class nq : sbx200do.no
	{
		public static readonly new sbx200ds.nq a;

		protected nq()
		{
		}

		static nq()
		{
			sbx200ds.nq.a = new sbx200ds.nq();
		}

		public override Type ce()
		{
			return typeof(sbx200ds);
		}

		public override object cf(object A_0, object A_1)
		{
			return new sbx200ds(A_0, A_1);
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
