using System;
using System.IO;

/// <summary>
/// The ASiC signer core ("ASiCSigner"): makes or extends an ASiC-S / ASiC-E container (the library's
/// TElASiCContainer) with a CAdES or XAdES signature or a time-stamp, signs directly, through the owner's
/// ExternalSign event or in two asynchronous steps, and time-stamps or upgrades a signature it holds. Written
/// from its caller (Asicsigner.cs, short names) and its readable twin Net/_209/ElASiCSigner.cs (other
/// framework). The validation, time-stamping, policy and XAdES settings are kept by the XAdES signing helper
/// sbx200kw (the twin's validator object); XAdES signatures are time-stamped/upgraded through sbx200kz.
/// </summary>
public partial class sbx200aa : sbx200kg
{
	private const int ErrorInvalidSetup = 1048578;
	private const int ErrorNotXAdES = 1048579;
	private const int ErrorNoPrivateKey = 1048581;
	private const int ErrorUnsupportedLevel = 16777217;
	private const int ErrorUnsupportedType = 16777219;
	private const int ErrorInputFileNotFound = 16777221;
	private const int ErrorOutputFileExists = 16777222;
	private const int ErrorTimestampFailed = 28311555;
	private const int ErrorUnsupportedSignatureLevel = 28311567;
	private const int ErrorUnsupported = 1048577;
	private const int ExternalCryptoModeDCAuth = 3;
	private const int ExternalCryptoModeDCAuthJSON = 4;
	private const int ExternalSignMethodPKCS1 = 0;
	private const int ExternalSignMethodPKCS7 = 1;

	// the component's levels (AsicsignerLevels) and signature types (AsicsignerSignatureTypes)
	private const int LevelUnknown = 0, LevelBES = 1, LevelEPES = 2, LevelT = 3, LevelC = 4, LevelXType1 = 5, LevelXType2 = 6,
		LevelXLType1 = 7, LevelXLType2 = 8, LevelBaselineB = 9, LevelBaselineT = 10, LevelBaselineLT = 11, LevelBaselineLTA = 12,
		LevelExtendedBES = 13, LevelExtendedEPES = 14, LevelExtendedT = 15, LevelExtendedC = 16, LevelExtendedXType1 = 17,
		LevelExtendedXType2 = 18, LevelExtendedXLType1 = 19, LevelExtendedXLType2 = 20, LevelExtendedA = 21, LevelA = 22;
	private const int TypeUnknown = 0, TypeCAdES = 1, TypeXAdES = 2, TypeTimestamp = 3;

	private const int CmsOptForceSigningCertificateV2Usage = 128;
	private static readonly string[] CmsOptionNames = new string[]
	{
		"CmsOptInsertMessageDigests", "CmsOptInsertSigningTime", "CmsOptInsertContentType", "CmsOptUseGeneralizedTimeFormat",
		"CmsOptIncludeCertToMessage", "CmsOptIncludeCertToAttributes", "CmsOptImzagerMIMCompatibility",
		"CmsOptForceSigningCertificateV2Usage", "CmsOptAnnexKArchiveTimestampV2Mode", "CmsOptDigitPADSSCompatibility",
		"CmsOptCompareRDNAsStrings", "CmsOptIgnoreDERReqInArchiveTimestamps", "CmsOptSkipEnvContentInfoOnSigArchival",
		"CmsOptUseGenericSigAlgorithmOIDs", "CmsOptUsePlainContentForTimestampHashes", "CmsOptUseATSHashIndexV1",
		"CmsOptCheckATSHashIndexElements", "CmsOptDEREncodeContentForATSv2"
	};

	protected sbx200z owner;
	protected sbx200kw settings;
	protected SBStringList.TElStringList sourceFiles;
	protected string inputFile;
	protected Stream inputStream;
	protected byte[] inputBytes;
	protected string outputFile;
	protected Stream outputStream;
	protected byte[] outputBytes;
	protected byte[] sourceBytes;
	protected string sourceName;
	protected string profile;
	protected string tempPath;
	protected int level;
	protected bool extended;
	protected int signatureType;
	protected string refMimeType;
	protected string refHashAlgorithm;
	protected string xmlRefID;
	protected string hashAlgorithm;
	protected string contentType;
	protected sbx200w signingCertificate;
	protected sbx200u signingChain;
	protected sbx200u assignedSigningChain;
	protected bool useUTF8Filenames;
	protected bool generateMetaInfEntry;
	protected int signatureIndex;
	protected sbx200ab externalCrypto;
	protected SBDC.TElDCAsyncState asyncState;
	protected bool asyncFormat;
	protected bool asyncSign;
	protected string asyncDocumentID;
	protected int signingOptionsOn;
	protected int signingOptionsOff;

	public sbx200aa(object A_0, object A_1) : base(A_0, A_1)
	{
		if (A_0 is sbx200z)
		{
			owner = (sbx200z)A_0;
		}
		settings = new sbx200kw();
		settings.OnStoreCertificate += new sbx200k3(this.HandleStoreCertificate);
		settings.OnStoreCRL += new sbx200k4(this.HandleStoreCRL);
		settings.OnStoreOCSPResponse += new sbx200k5(this.HandleStoreOCSPResponse);
		((sbx200k2)settings).OnTLSCertValidate += new sbx200k6(this.HandleTLSCertValidate);
		settings.OnTimestampNeeded += new sbx200k7(this.HandleTimestampNeeded);
		sourceFiles = new SBStringList.TElStringList();
		inputFile = "";
		inputStream = null;
		inputBytes = sbx200jo.h();
		outputFile = "";
		outputStream = null;
		outputBytes = sbx200jo.h();
		sourceBytes = sbx200jo.h();
		sourceName = "";
		tempPath = "";
		profile = "";
		extended = false;
		signatureType = TypeCAdES;
		level = LevelBES;
		signingCertificate = null;
		signingChain = new sbx200u();
		assignedSigningChain = signingChain;
		hashAlgorithm = "SHA256";
		contentType = "";
		externalCrypto = new sbx200ab();
		signatureIndex = 0;
		asyncState = null;
		asyncDocumentID = "";
		refHashAlgorithm = "";
		refMimeType = "";
		xmlRefID = "";
		useUTF8Filenames = true;
		generateMetaInfEntry = true;
		signingOptionsOn = 0;
		signingOptionsOff = 0;
	}

	public override void cj()
	{
		object obj = settings;
		sbx200jo.a(ref obj);
		settings = (sbx200kw)obj;
		obj = sourceFiles;
		sbx200jo.a(ref obj);
		sourceFiles = (SBStringList.TElStringList)obj;
		obj = signingCertificate;
		sbx200jo.a(ref obj);
		signingCertificate = (sbx200w)obj;
		obj = signingChain;
		sbx200jo.a(ref obj);
		signingChain = (sbx200u)obj;
		obj = externalCrypto;
		sbx200jo.a(ref obj);
		externalCrypto = (sbx200ab)obj;
		base.cj();
	}

	private static void Free(object value)
	{
		object obj = value;
		sbx200jo.a(ref obj);
	}

	private static int Length(byte[] value)
	{
		return value != null ? value.Length : 0;
	}

	// ---- events relayed to the owner ----

	protected void HandleStoreCertificate(byte[] data, string[] parameters)
	{
		if (owner != null)
			owner.FireStoreCertificate(data, parameters);
	}

	protected void HandleStoreCRL(byte[] data, string[] parameters)
	{
		if (owner != null)
			owner.FireStoreCRL(data, parameters);
	}

	protected void HandleStoreOCSPResponse(byte[] data, string[] parameters)
	{
		if (owner != null)
			owner.FireStoreOCSPResponse(data, parameters);
	}

	protected void HandleTLSCertValidate(string serverHost, string serverIP, bool[] accept)
	{
		if (owner != null)
			owner.FireTLSCertValidate(serverHost, serverIP, accept);
	}

	/// <summary>A "virtual://" time-stamp server: the request goes to the owner, whose reply is read from the "TimestampResponse" setting.</summary>
	protected void HandleTimestampNeeded(sbx200s sender, string request)
	{
		if (owner != null)
		{
			owner.FireNotification("TimestampRequest", request);
			if (sender is sbx200kz)
			{
				((sbx200kz)sender).cm("TimestampResponse", settings.cl("TimestampResponse"));
			}
		}
	}

	// ---- container ----

	protected SBASiCContainer.TElASiCContainer CreateContainer()
	{
		SBASiCContainer.TElASiCContainer result = new SBASiCContainer.TElASiCContainer((SBBaseClasses.TSBComponentBase)null);
		result.UseUTF8Filenames = useUTF8Filenames;
		result.GenerateMetaInfEntry = generateMetaInfEntry;
		result.OnPrepareXAdESSignature += new SBASiCContainer.TSBASiCXAdESPrepareSignatureEvent(this.HandlePrepareXAdESSignature);
		result.OnExternalCAdESSign += new SBASiCContainer.TSBASiCCAdESExternalSignEvent(this.HandleCAdESSign);
		settings.cf();
		settings.cn();
		return result;
	}

	/// <summary>
	/// The documents to add: the named files (wildcards in the last path part expanded to plain files of that
	/// folder), and "" for SourceBytes when they have a SourceName. None at all is refused unless an existing
	/// container is being signed.
	/// </summary>
	protected SBStringList.TElStringList GetSourceFiles(bool skipEmptyCheck)
	{
		if (!skipEmptyCheck && sourceFiles.Count == 0 && Length(sourceBytes) == 0)
		{
			sbx200jo.b(ErrorInvalidSetup, "No source data files");
		}
		SBStringList.TElStringList names = new SBStringList.TElStringList();
		for (int i = 0; i < sourceFiles.Count; i++)
		{
			string name = sourceFiles[i];
			if (name.IndexOf('*') >= 0 || name.IndexOf('?') >= 0)
			{
				string folder = Path.GetDirectoryName(name);
				string mask = Path.GetFileName(name);
				try
				{
					foreach (string file in Directory.GetFiles(string.IsNullOrEmpty(folder) ? "." : folder, mask, SearchOption.TopDirectoryOnly))
					{
						names.Add(string.IsNullOrEmpty(folder) ? Path.GetFileName(file) : file);
					}
				}
				catch (Exception ex)
				{
					Free(names);
					sbx200ki.a(ex, "Failed to enumerate directory");
				}
			}
			else if (File.Exists(name))
			{
				names.Add(name);
			}
			else
			{
				Free(names);
				sbx200jo.b(ErrorInputFileNotFound, "The input file does not exist");
			}
		}
		if (Length(sourceBytes) > 0 && !string.IsNullOrEmpty(sourceName))
		{
			names.Add("");
		}
		// a mask that matched nothing
		if (!skipEmptyCheck && names.Count == 0)
		{
			Free(names);
			sbx200jo.b(ErrorInvalidSetup, "No source data files");
		}
		return names;
	}

	protected void CheckOutput()
	{
		if (!sbx200jo.y(outputFile) && outputStream != null)
		{
			sbx200jo.b(ErrorInvalidSetup, "Either output filename or output stream should be specified, but not both");
		}
		if (!sbx200jo.y(outputFile) && File.Exists(outputFile))
		{
			sbx200jo.b(ErrorOutputFileExists, "The output file with this name already exists");
		}
	}

	/// <summary>Checks the input and output and opens the existing container (file, else InputBytes, else InputStream).</summary>
	protected void OpenContainer(SBASiCContainer.TElASiCContainer container)
	{
		if (sbx200jo.y(inputFile) && inputStream == null && Length(inputBytes) == 0)
		{
			sbx200jo.b(ErrorInvalidSetup, "Neither input filename nor an input stream have been provided");
		}
		if (!sbx200jo.y(inputFile) && inputStream != null)
		{
			sbx200jo.b(ErrorInvalidSetup, "Either input filename or input stream should be specified, but not both");
		}
		if (!sbx200jo.y(inputFile) && !File.Exists(inputFile))
		{
			sbx200jo.b(ErrorInputFileNotFound, "The input file does not exist");
		}
		CheckOutput();
		outputBytes = sbx200jo.h();
		try
		{
			if (sbx200jo.y(inputFile))
			{
				if (Length(inputBytes) > 0)
				{
					// the container is written back into its stream: a writable copy
					MemoryStream buffer = new MemoryStream();
					buffer.Write(inputBytes, 0, inputBytes.Length);
					buffer.Position = 0;
					container.Open(buffer);
				}
				else
				{
					container.Open(inputStream);
				}
			}
			else
			{
				container.Open(inputFile, !SBStrUtils.__Global.StringEquals(inputFile, outputFile));
			}
		}
		catch (Exception ex)
		{
			sbx200ki.a(ex, "Failed to load the ASiC container");
		}
	}

	/// <summary>Writes the container: to OutputFile (in place when it is the input), else OutputStream, else OutputBytes.</summary>
	protected void SaveContainer(SBASiCContainer.TElASiCContainer container)
	{
		try
		{
			if (sbx200jo.y(outputFile))
			{
				if (outputStream == null)
				{
					MemoryStream buffer = new MemoryStream();
					container.Compress(buffer);
					outputBytes = buffer.ToArray();
				}
				else
				{
					container.Compress(outputStream);
				}
			}
			else if (SBStrUtils.__Global.StringEquals(inputFile, outputFile))
			{
				container.Compress();
			}
			else
			{
				container.Compress(outputFile);
			}
		}
		catch (Exception ex)
		{
			sbx200ki.a(ex, "Failed to compress the ASiC container");
		}
	}

	/// <summary>In ASiC-E every data entry (not "mimetype", not META-INF) goes into a manifest the signature covers; XAdES also references each directly.</summary>
	protected void FillManifest(SBASiCContainer.TElASiCContainer container, SBASiCContainer.TElASiCManifest manifest, int refHashAlg, SBASiCContainer.TElASiCXAdESSignatureEntry xadesEntry)
	{
		manifest.HashAlgorithm = refHashAlg;
		for (int i = 0; i < container.Directory.EntriesCount; i++)
		{
			SBArcZip.TElZipArchiveDirectoryEntry entry = container.Directory[i];
			if (!SBStrUtils.__Global.StringEquals(entry.FileName, "mimetype") && !SBStrUtils.__Global.StringEquals(entry.FileName, "META-INF"))
			{
				if (owner != null)
				{
					owner.FireNotification("AddReference", entry.Path);
				}
				manifest.AddReference(entry, refMimeType);
				if (xadesEntry != null)
				{
					xadesEntry.AddReference(entry);
				}
			}
		}
	}

	/// <summary>
	/// Sign, SignExternal and SignAsyncBegin: asyncSignFlag routes the key operation through the owner's
	/// ExternalSign event, asyncFormatFlag makes the DC async state instead of a signature.
	/// </summary>
	protected void DoSign(bool asyncSignFlag, bool asyncFormatFlag)
	{
		asyncFormat = asyncFormatFlag;
		asyncSign = asyncSignFlag;
		if (signatureType == TypeUnknown)
			sbx200jo.b(ErrorInvalidSetup, "The signature type is not set");
		if (level == LevelUnknown && signatureType != TypeTimestamp)
			sbx200jo.b(ErrorInvalidSetup, "The level is not set");
		if ((signatureType == TypeCAdES && level == LevelA) ||
			(signatureType == TypeXAdES && level >= LevelBaselineB && level <= LevelBaselineLTA))
			sbx200jo.b(ErrorInvalidSetup, "The selected level cannot be used with the signature type");
		if ((asyncSignFlag || asyncFormatFlag) && signatureType == TypeTimestamp)
			sbx200jo.b(ErrorInvalidSetup, "The operation is not supported for this signature type");
		if (!sbx200jo.y(inputFile) && inputStream != null)
			sbx200jo.b(ErrorInvalidSetup, "Either input filename or input stream should be specified, but not both");
		if (!sbx200jo.y(inputFile) && !File.Exists(inputFile))
			sbx200jo.b(ErrorInputFileNotFound, "The input file does not exist");
		CheckOutput();
		// a certificate with its key only for signing here
		if (!asyncFormatFlag && !asyncSignFlag && signatureType != TypeTimestamp)
		{
			if (signingCertificate == null || signingCertificate.NativeCertificate == null)
				sbx200jo.b(ErrorInvalidSetup, "Certificate is required");
			if (!signingCertificate.NativeCertificate.PrivateKeyExists)
				sbx200jo.b(ErrorNoPrivateKey, "The certificate does not have an associated private key");
		}
		bool existing = !sbx200jo.y(inputFile) || inputStream != null || Length(inputBytes) > 0;
		SBStringList.TElStringList files = GetSourceFiles(existing);
		try
		{
			SBASiCContainer.TElASiCContainer container = CreateContainer();
			if (asyncFormatFlag)
			{
				container.OnExternalXAdESSign += new SBASiCContainer.TSBASiCXAdESExternalSignEvent(this.HandleXAdESAsync);
			}
			SBCustomCertStorage.TElMemoryCertStorage chain = new SBCustomCertStorage.TElMemoryCertStorage((SBBaseClasses.Component)null);
			try
			{
				try
				{
					if (!existing)
					{
						outputBytes = sbx200jo.h();
						container.CreateContainer();
						if (extended)
						{
							container.SignatureForm = SBASiCContainer.TSBASiCSignatureForm.asfExtended;
						}
						else
						{
							container.SignatureForm = SBASiCContainer.TSBASiCSignatureForm.asfSimple;
							if (files.Count > 1)
								sbx200jo.b(ErrorInvalidSetup, "ASiC-S can only be used with a single input document");
						}
					}
					else
					{
						OpenContainer(container);
						if (container.SignatureForm == SBASiCContainer.TSBASiCSignatureForm.asfSimple && files.Count > 0)
							sbx200jo.b(ErrorInvalidSetup, "ASiC-S can only be used with a single input document");
					}
					for (int i = 0; i < files.Count; i++)
					{
						if (!string.IsNullOrEmpty(files[i]))
							container.Add(files[i]);
						else
							container.Add(sourceBytes, 0, sourceBytes.Length, sourceName);
					}
					sbx200kk.a(signingChain, chain, true);
					int hashAlg = sbx200kj.e(hashAlgorithm);
					int refHashAlg = sbx200jo.y(refHashAlgorithm) ? hashAlg : sbx200kj.e(refHashAlgorithm);
					SBX509.TElX509Certificate certificate = signingCertificate != null ? signingCertificate.NativeCertificate : null;
					if (signatureType == TypeCAdES)
					{
						// the signature itself is made when the container is written (HandleCAdESSign)
						SBASiCContainer.TElASiCCAdESSignature sig = container.AddCAdESSignature();
						int index = sig.AddSignatureEntry(certificate, chain);
						sig.CMSMessage[index].DigestAlgorithm = hashAlg;
						if (extended)
						{
							SBASiCContainer.TElASiCManifest manifest = container.AddManifest(SBASiCContainer.TSBASiCSignatureType.astCAdES);
							FillManifest(container, manifest, refHashAlg, null);
							manifest.Signature = sig;
						}
					}
					else if (signatureType == TypeXAdES)
					{
						SBASiCContainer.TElASiCXAdESSignature sig = container.AddXAdESSignature(certificate, chain,
							SBASiCContainer.__Global.ChooseSignatureMethod(certificate, hashAlg), refHashAlg);
						SBASiCContainer.TElASiCXAdESSignatureEntry entry = sig[sig.SignatureEntryCount - 1];
						if (extended)
						{
							SBASiCContainer.TElASiCManifest manifest = container.AddManifest(SBASiCContainer.TSBASiCSignatureType.astXAdES);
							FillManifest(container, manifest, refHashAlg, entry);
							manifest.Signature = sig;
						}
					}
					else if (signatureType == TypeTimestamp && !sbx200jo.y(settings.TimestampServer))
					{
						settings.x();
						SBASiCContainer.TElASiCTimestamp sig = container.AddTimestamp(settings.TSPClient);
						if (extended)
						{
							SBASiCContainer.TElASiCManifest manifest = container.AddManifest();
							FillManifest(container, manifest, refHashAlg, null);
							manifest.Signature = sig;
						}
					}
					a(0, "ASiCSigner.BeforeSign.ASiCContainer", (object)container);
					SaveContainer(container);
					container.Close();
				}
				catch (nsoftware.SecureBlackbox.sbx200n)
				{
					throw;
				}
				catch (Exception ex)
				{
					sbx200ki.a(ex);
				}
			}
			finally
			{
				Free(chain);
				settings.cn();
				Free(container);
			}
		}
		finally
		{
			Free(files);
		}
	}

	// ---- CAdES ----

	/// <summary>The validation settings onto a CAdES processor; in external mode its signing goes to the owner.</summary>
	protected void TuneProcessor(SBCAdES.TElCAdESSignatureProcessor processor, bool external)
	{
		processor.PerformRevocationCheck = settings.RevocationCheck != 0;
		processor.ForceCompleteChainValidation = settings.ForceCompleteChainValidation;
		processor.IgnoreChainValidationErrors = settings.IgnoreChainValidationErrors;
		processor.OfflineMode = settings.OfflineMode;
		processor.GracePeriod = settings.GracePeriod;
		if ((signingOptionsOn & CmsOptForceSigningCertificateV2Usage) != 0)
			processor.ForceSigningCertificateV2 = true;
		else if ((signingOptionsOff & CmsOptForceSigningCertificateV2Usage) != 0)
			processor.ForceSigningCertificateV2 = false;
		settings.cf();
		settings.cn();
		processor.TrustedCertificates = settings.NativeTrustedCertificates;
		processor.OnCertValidatorPrepared += new SBCAdES.TSBCAdESCertValidatorPreparedEvent(this.HandleCertValidatorPrepared);
		processor.OnCertValidatorFinished += new SBCAdES.TSBCAdESCertValidatorFinishedEvent(this.HandleCertValidatorFinished);
		processor.OnBeforeSign += new SBCAdES.TSBCAdESBeforeSignEvent(this.HandleBeforeSign);
		if (external)
		{
			if (externalCrypto.Method == ExternalSignMethodPKCS7)
				processor.RemoteSigningParams.SignatureType = SBPublicKeyCrypto.TSBRemoteSignatureType.rstCMS;
			else if (externalCrypto.Method == ExternalSignMethodPKCS1)
				processor.RemoteSigningParams.SignatureType = SBPublicKeyCrypto.TSBRemoteSignatureType.rstPKCS1;
			else
				sbx200jo.b(ErrorInvalidSetup, "Unsupported async sign method");
			processor.RemoteSigningParams.ExternalHashCalculation = externalCrypto.ExternalHashCalculation;
			processor.OnRemoteSign += new SBCAdES.TSBCAdESRemoteSignEvent(this.HandleCAdESRemoteSign);
			processor.RemoteSigningMode = true;
		}
	}

	protected void HandleCertValidatorPrepared(object sender, ref SBCertValidator.TElX509CertificateValidator validator, SBX509.TElX509Certificate certificate)
	{
		settings.a(validator);
		settings.CertValidatorTuner.a(validator);
	}

	protected void HandleCertValidatorFinished(object sender, SBCertValidator.TElX509CertificateValidator validator, SBX509.TElX509Certificate certificate, SBX509.TSBCertificateValidity validity, int reason)
	{
		settings.ValidationLog = settings.ValidationLog + validator.InternalLogger.Log.Text;
		settings.ChainValidationResult = sbx200kj.a(validity);
		settings.ChainValidationDetails = sbx200kj.q(reason);
		settings.CertValidatorTuner.b(validator);
	}

	/// <summary>
	/// Just before a CAdES signature is made (after the processor set its default attributes and the current time): the
	/// claimed signing time when one is set, and the CMS signing options set through Config (explicitly on ORed in,
	/// explicitly off cleared, others left).
	/// </summary>
	protected void HandleBeforeSign(object sender, SBCMS.TElCMSSignature signature, SBX509.TElX509Certificate certificate, SBCustomCertStorage.TElCustomCertStorage chain)
	{
		if (signature == null)
			return;
		DateTime claimed = sbx200jo.w(settings.ClaimedSigningTime);
		if (!SBUtils.__Global.IsEmptyDateTime(claimed))
			signature.SigningTime = claimed;
		for (int i = 0; i < CmsOptionNames.Length; i++)
		{
			int mask = 1 << i;
			if ((signingOptionsOn & mask) != 0)
				signature.SigningOptions = signature.SigningOptions | mask;
			else if ((signingOptionsOff & mask) != 0)
				signature.SigningOptions = signature.SigningOptions & ~mask;
		}
	}

	protected SBDCSec.TElDCParameters CreateDCParameters(SBDC.TSBDCAsyncSignMethod method, out SBDCSec.TElDCClientPSKRequestSignatureHandler handler)
	{
		handler = new SBDCSec.TElDCClientPSKRequestSignatureHandler();
		SBDCSec.TElDCParameters parameters = new SBDCSec.TElDCParameters();
		if (!string.IsNullOrEmpty(externalCrypto.ans))
		{
			parameters.Parameters.Add(SBStrUtils.__Global.StrToUTF8("neocps"), SBStrUtils.__Global.StrToUTF8(externalCrypto.ans), 0);
		}
		handler.KeyID = externalCrypto.KeyID;
		handler.KeySecret = externalCrypto.KeySecret;
		parameters.AsyncSignMethod = method;
		parameters.RequestedCertificates = SBDC.TSBDCRequestedCertificatesOption.rcoChain;
		parameters.SecurityParameters.SignatureHandler = handler;
		parameters.SecurityParameters.UseAuthenticatedRequests = true;
		parameters.SecurityParameters.HashAlgorithm = externalCrypto.ano;
		parameters.PublicKeyAlgorithm = externalCrypto.anp;
		parameters.DocumentID = asyncDocumentID;
		return parameters;
	}

	/// <summary>The container asks for its CAdES signature: made here at the set level (or its async state).</summary>
	protected void HandleCAdESSign(object sender, SBCMS.TElCMSSignature signature, SBX509.TElX509Certificate certificate, SBCustomCertStorage.TElCustomCertStorage chain)
	{
		SBDCSec.TElDCClientPSKRequestSignatureHandler handler = null;
		SBDCSec.TElDCParameters parameters = null;
		SBCAdES.TElCAdESSignatureProcessor processor = new SBCAdES.TElCAdESSignatureProcessor(signature);
		try
		{
			TuneProcessor(processor, asyncSign);
			SBTSPClient.TElCustomTSPClient tsp = null;
			if (!sbx200jo.y(settings.TimestampServer))
			{
				settings.x();
				tsp = settings.TSPClient;
			}
			a(0, "ASiCSigner.BeforeSign.SignatureProcessor", (object)processor);
			a(0, "ASiCSigner.BeforeSign.CMSSignature", (object)signature);
			byte[] oid = sbx200jo.y(contentType) ? SBUtils.__Global.EmptyArray() : SBStrUtils.__Global.StrToOID(contentType);
			byte[] policyID = sbx200jo.y(settings.SigPolicyID) ? SBUtils.__Global.EmptyArray() : SBStrUtils.__Global.StrToOID(settings.SigPolicyID);
			int policyHashAlg = sbx200kj.e(settings.SigPolicyHashAlgorithm);
			if (asyncFormat)
			{
				SBDC.TSBDCAsyncSignMethod method = SBDC.TSBDCAsyncSignMethod.asmPKCS1;
				if (externalCrypto.Method == ExternalSignMethodPKCS7)
					method = SBDC.TSBDCAsyncSignMethod.asmPKCS7;
				else if (externalCrypto.Method != ExternalSignMethodPKCS1)
					sbx200jo.b(ErrorInvalidSetup, "Unsupported async sign method");
				parameters = CreateDCParameters(method, out handler);
				byte[] data = SBStrUtils.__Global.StrToUTF8(externalCrypto.Data);
				switch (level)
				{
					case LevelBES:
						asyncState = processor.CreateBESAsync(certificate, chain, oid, parameters, data);
						break;
					case LevelEPES:
						asyncState = processor.CreateEPESAsync(certificate, chain, policyID, policyHashAlg, settings.SigPolicyHash, settings.SigPolicyURI,
							settings.SigPolicyNoticeOrganization, settings.SigPolicyNoticeNumbersIntArr, settings.SigPolicyExplicitText, oid, parameters, data);
						break;
					case LevelBaselineB:
						asyncState = processor.CreateBaselineBAsync(certificate, chain, oid, parameters, data);
						break;
					case LevelExtendedBES:
						asyncState = processor.CreateExtendedBESAsync(certificate, chain, oid, parameters, data);
						break;
					case LevelExtendedEPES:
						asyncState = processor.CreateExtendedEPESAsync(certificate, chain, policyID, policyHashAlg, settings.SigPolicyHash, settings.SigPolicyURI,
							settings.SigPolicyNoticeOrganization, settings.SigPolicyNoticeNumbersIntArr, settings.SigPolicyExplicitText, oid, parameters, data);
						break;
					default:
						sbx200jo.b(ErrorUnsupportedSignatureLevel, "Unsupported signature level");
						break;
				}
				return;
			}
			switch (level)
			{
				case LevelBES:
					processor.CreateBES(certificate, chain, oid);
					break;
				case LevelEPES:
					processor.CreateEPES(certificate, chain, oid, policyID, policyHashAlg, settings.SigPolicyHash, settings.SigPolicyURI,
						settings.SigPolicyNoticeOrganization, settings.SigPolicyNoticeNumbersIntArr, settings.SigPolicyExplicitText);
					break;
				case LevelT:
					processor.CreateT(certificate, chain, oid, tsp);
					break;
				case LevelC:
					processor.CreateC(certificate, chain, oid, tsp, true);
					break;
				case LevelXType1:
					processor.CreateXType1(certificate, chain, oid, tsp, tsp);
					break;
				case LevelXType2:
					processor.CreateXType2(certificate, chain, oid, tsp, tsp);
					break;
				case LevelXLType1:
					processor.CreateXLType1(certificate, chain, oid, tsp, tsp);
					break;
				case LevelXLType2:
					processor.CreateXLType2(certificate, chain, oid, tsp, tsp);
					break;
				case LevelBaselineB:
					processor.CreateBaselineB(certificate, chain, oid);
					break;
				case LevelBaselineT:
					processor.CreateBaselineT(certificate, chain, oid, tsp);
					break;
				case LevelBaselineLT:
					processor.CreateBaselineLT(certificate, chain, oid, tsp);
					break;
				case LevelBaselineLTA:
					processor.CreateBaselineLTA(certificate, tsp, tsp);
					break;
				case LevelExtendedBES:
					processor.CreateExtendedBES(certificate, chain, oid);
					break;
				case LevelExtendedEPES:
					processor.CreateExtendedEPES(certificate, chain, oid, policyID, policyHashAlg, settings.SigPolicyHash, settings.SigPolicyURI,
						settings.SigPolicyNoticeOrganization, settings.SigPolicyNoticeNumbersIntArr, settings.SigPolicyExplicitText);
					break;
				case LevelExtendedT:
					processor.CreateExtendedT(certificate, chain, oid, tsp);
					break;
				case LevelExtendedC:
					processor.CreateExtendedC(certificate, chain, oid, tsp, true);
					break;
				case LevelExtendedXType1:
					processor.CreateExtendedXType1(certificate, chain, oid, tsp, tsp);
					break;
				case LevelExtendedXType2:
					processor.CreateExtendedXType2(certificate, chain, oid, tsp, tsp);
					break;
				case LevelExtendedXLType1:
					processor.CreateExtendedXLType1(certificate, chain, oid, tsp, tsp);
					break;
				case LevelExtendedXLType2:
					processor.CreateExtendedXLType2(certificate, chain, oid, tsp, tsp);
					break;
				case LevelExtendedA:
					processor.CreateExtendedA(certificate, chain, tsp, tsp);
					break;
				default:
					sbx200jo.b(ErrorUnsupportedLevel, "Unsupported level");
					break;
			}
		}
		finally
		{
			Free(processor);
			Free(parameters);
			Free(handler);
		}
	}

	protected void HandleCAdESRemoteSign(object sender, byte[] hash, ref byte[] signedHash)
	{
		SBCAdES.TElCAdESSignatureProcessor processor = sender as SBCAdES.TElCAdESSignatureProcessor;
		string pars = "";
		string algorithm = "";
		if (processor != null)
		{
			algorithm = hashAlgorithm;
			pars = processor.RemoteSigningParams.ExternalHashCalculation ? "InputIsHash=0" : "InputIsHash=1";
			if (processor.Signature.UsePSS)
				pars += ";Scheme=PSS" + sbx200kj.a(signingCertificate != null ? signingCertificate.NativeCertificate : null);
			else
				pars += ";Scheme=PKCS1";
		}
		signedHash = ExternalSign(algorithm, pars, hash);
	}

	/// <summary>
	/// The owner's ExternalSign event signs the value; the DC modes (3, 4) wrap it into a request and unwrap the
	/// answer. No owner gives an empty signature; a failure is passed on to the caller.
	/// </summary>
	protected byte[] ExternalSign(string algorithm, string pars, byte[] value)
	{
		if (owner == null)
			return sbx200jo.h();
		try
		{
			bool dcMode = externalCrypto.Mode == ExternalCryptoModeDCAuth || externalCrypto.Mode == ExternalCryptoModeDCAuthJSON;
			string data = sbx200jo.b(value, 0, Length(value));
			if (dcMode)
				data = sbx200kj.a(externalCrypto, "", algorithm, pars, data);
			string[] answer = sbx200jo.p("");
			owner.FireExternalSign("", algorithm, pars, data, answer);
			return dcMode ? sbx200jo.e(sbx200kj.a(externalCrypto, sbx200jo.a(answer))) : sbx200jo.e(sbx200jo.a(answer));
		}
		catch (Exception)
		{
			throw;
		}
	}

	// ---- XAdES ----

	/// <summary>ASiC level -> the XAdES form (the component's XAdESForm values) of a XAdES signature.</summary>
	protected static int LevelToXAdESForm(int asicLevel)
	{
		switch (asicLevel)
		{
			case LevelBES: return 2;
			case LevelEPES: return 3;
			case LevelT: return 4;
			case LevelC: return 5;
			case LevelXType1:
			case LevelXType2: return 6;
			case LevelXLType1:
			case LevelXLType2: return 7;
			case LevelA: return 8;
			case LevelExtendedBES: return 9;
			case LevelExtendedEPES: return 10;
			case LevelExtendedT: return 11;
			case LevelExtendedC: return 12;
			case LevelExtendedXType1:
			case LevelExtendedXType2: return 13;
			case LevelExtendedXLType1:
			case LevelExtendedXLType2: return 15;
			case LevelExtendedA: return 16;
			default: return 0;
		}
	}

	/// <summary>The container prepares a XAdES signature: the settings go onto its XAdES signer (form from the level, XAdES 1.3.2).</summary>
	protected void HandlePrepareXAdESSignature(object sender, SBXMLSig.TElXMLSigner xmlSigner, SBXMLAdESIntf.TElXAdESSigner xadesSigner)
	{
		if (asyncSign)
		{
			if (externalCrypto.Method == ExternalSignMethodPKCS1)
				xmlSigner.RemoteSigningParams.SignatureType = SBPublicKeyCrypto.TSBRemoteSignatureType.rstPKCS1;
			else
				sbx200jo.b(ErrorInvalidSetup, "Unsupported async sign method");
			xmlSigner.RemoteSigningParams.ExternalHashCalculation = externalCrypto.ExternalHashCalculation;
			xmlSigner.OnRemoteSign += new SBXMLSig.TSBXMLRemoteSignEvent(this.HandleXMLRemoteSign);
		}
		for (int i = 0; i < xmlSigner.References.Count; i++)
		{
			if (owner != null)
				owner.FireNotification("AddXMLReference", xmlSigner.References.get_ReferenceDefault(i).URI);
			if (!string.IsNullOrEmpty(xmlRefID))
				xmlSigner.References.get_ReferenceDefault(i).ID = xmlRefID;
		}
		a(0, "ASiCSigner.BeforeSign.XMLSigner", (object)xmlSigner);
		settings.cf();
		settings.XAdESForm = LevelToXAdESForm(level);
		settings.XAdESVersion = 3;
		settings.a(signingCertificate, signingChain);
		settings.cn();
		settings.a(xadesSigner, hashAlgorithm);
		a(0, "ASiCSigner.BeforeSign.XAdESSigner", (object)xadesSigner);
	}

	protected void HandleXMLRemoteSign(object sender, byte[] hash, ref byte[] signedHash)
	{
		SBXMLSig.TElXMLSigner signer = sender as SBXMLSig.TElXMLSigner;
		string pars = "";
		string algorithm = "";
		if (signer != null)
		{
			algorithm = hashAlgorithm;
			pars = signer.RemoteSigningParams.ExternalHashCalculation ? "InputIsHash=0" : "InputIsHash=1";
			if (signer.RemoteSigningParams.SignatureType == SBPublicKeyCrypto.TSBRemoteSignatureType.rstPKCS1)
			{
				if (SBXMLSec.__Global.IsRSAPSSSignatureMethod(signer.SignatureMethod))
				{
					SBX509.TElX509Certificate signerCert = null;
					SBXMLSec.TElXMLKeyInfoX509Data x509Data = signer.KeyData as SBXMLSec.TElXMLKeyInfoX509Data;
					int index = signer.RemoteSigningParams.CertificateIndex > 0 ? signer.RemoteSigningParams.CertificateIndex : 0;
					if (x509Data != null && x509Data.CertStorage != null && x509Data.CertStorage.Count > index)
						signerCert = x509Data.CertStorage[index];
					pars += ";Scheme=PSS" + sbx200kj.a(signerCert);
				}
				else
				{
					pars += ";Scheme=PKCS1";
				}
			}
		}
		signedHash = ExternalSign(algorithm, pars, hash);
	}

	/// <summary>SignAsyncBegin of a XAdES signature: the XML signer's DC async state.</summary>
	protected void HandleXAdESAsync(object sender, SBXMLSig.TElXMLSigner xmlSigner, SBXMLAdESIntf.TElXAdESSigner xadesSigner, SBXMLCore.TElXMLDOMElement signatureElement)
	{
		if (externalCrypto.Method != ExternalSignMethodPKCS1)
			sbx200jo.b(ErrorInvalidSetup, "Unsupported async sign method");
		SBDCSec.TElDCClientPSKRequestSignatureHandler handler;
		SBDCSec.TElDCParameters parameters = CreateDCParameters(SBDC.TSBDCAsyncSignMethod.asmPKCS1, out handler);
		try
		{
			xmlSigner.SignatureType = 4;
			SBXMLCore.TElXMLDOMNode node = signatureElement;
			asyncState = xmlSigner.InitiateAsyncSign(parameters, ref node, SBStrUtils.__Global.StrToUTF8(externalCrypto.Data));
		}
		finally
		{
			Free(parameters);
			Free(handler);
		}
	}

	/// <summary>A XAdES signature's verifying helper with these settings (for time-stamping/upgrading it).</summary>
	protected sbx200kz CreateXAdESVerifier(SBASiCContainer.TElASiCXAdESSignatureEntry entry)
	{
		sbx200kz verifier = new sbx200kz();
		((sbx200k2)verifier).OnTLSCertValidate += new sbx200k6(this.HandleTLSCertValidate);
		verifier.OnTimestampNeeded += new sbx200k7(this.HandleTimestampNeeded);
		settings.a((sbx200kx)verifier);
		verifier.a((SBXMLAdESIntf.TElXAdESVerifier)(object)entry.XAdESProcessor);
		if (!verifier.XAdESEnabled)
		{
			Free(verifier);
			sbx200jo.b(ErrorNotXAdES, "The signature is not a XAdES signature");
		}
		return verifier;
	}

	/// <summary>
	/// Runs the action on the signature entry SignatureIndex names (a flat index over the container's CAdES
	/// entries, XAdES entries and time-stamps, in order); a time-stamp there, or no such entry, is refused.
	/// </summary>
	protected void ForSignatureEntry(SBASiCContainer.TElASiCContainer container, Action<SBCMS.TElCMSSignature> onCAdES,
		Action<SBASiCContainer.TElASiCXAdESSignatureEntry> onXAdES, string timestampMessage)
	{
		if (signatureIndex < 0)
			sbx200jo.x("Failed to load signature data");
		int remaining = signatureIndex;
		for (int i = 0; i < container.ASiCSignatureCount; i++)
		{
			SBASiCContainer.TElASiCSignature signature = container.get_ASiCSignatures(i);
			if (signature is SBASiCContainer.TElASiCCAdESSignature)
			{
				SBASiCContainer.TElASiCCAdESSignature sig = (SBASiCContainer.TElASiCCAdESSignature)signature;
				for (int j = 0; j < sig.SignatureEntryCount; j++)
				{
					if (remaining-- > 0)
						continue;
					onCAdES(sig[j].Signature);
					sig.UpdateSignature();
					return;
				}
			}
			else if (signature is SBASiCContainer.TElASiCXAdESSignature)
			{
				SBASiCContainer.TElASiCXAdESSignature sig = (SBASiCContainer.TElASiCXAdESSignature)signature;
				for (int j = 0; j < sig.SignatureEntryCount; j++)
				{
					if (remaining-- > 0)
						continue;
					onXAdES(sig[j]);
					sig.UpdateSignature();
					return;
				}
			}
			else if (signature is SBASiCContainer.TElASiCTimestamp)
			{
				if (remaining-- <= 0)
					sbx200jo.x(timestampMessage);
			}
		}
		sbx200jo.x("Failed to load signature data");
	}

	// ---- the component's methods ----

	[sbx200jg("Sign")]
	public void cb()
	{
		DoSign(false, false);
	}

	[sbx200jg("SignExternal")]
	public void cc()
	{
		DoSign(true, false);
	}

	/// <summary>First asynchronous step: the container with a pending signature is the output; the async state (JSON in mode 4, else XML) is returned.</summary>
	[sbx200jg("SignAsyncBegin")]
	public string ce()
	{
		try
		{
			DoSign(false, true);
			if (asyncState == null)
				sbx200jo.b(ErrorInvalidSetup, "Unsupported signature level");
			MemoryStream stream = new MemoryStream();
			try
			{
				if (externalCrypto.Mode == ExternalCryptoModeDCAuthJSON)
					asyncState.SaveToStream(stream, SBDCJSONEnc.__Global.DCJSONEncoding());
				else
					asyncState.SaveToStream(stream, SBDCXMLEnc.__Global.DCXMLEncoding());
				return SBStrUtils.__Global.UTF8ToStr(SBStreams.__Global.StreamReadAll(stream));
			}
			finally
			{
				Free(stream);
			}
		}
		finally
		{
			Free(asyncState);
			asyncState = null;
		}
	}

	/// <summary>Second asynchronous step: the input is the container the first step wrote; its last signature is completed with the reply.</summary>
	[sbx200jg("SignAsyncEnd")]
	public void ab(string A_0)
	{
		SBDC.TElDCAsyncState state = sbx200k9.a(A_0, asyncDocumentID, externalCrypto.Mode == ExternalCryptoModeDCAuthJSON);
		SBASiCContainer.TElASiCContainer container = CreateContainer();
		try
		{
			OpenContainer(container);
			if (container.ASiCSignatureCount <= 0)
				sbx200jo.x("No signature found to complete the asynchronous signing");
			try
			{
				SBASiCContainer.TElASiCSignature signature = container.get_ASiCSignatures(container.ASiCSignatureCount - 1);
				if (signature is SBASiCContainer.TElASiCCAdESSignature)
				{
					SBASiCContainer.TElASiCCAdESSignature sig = (SBASiCContainer.TElASiCCAdESSignature)signature;
					SBCMS.TElCMSSignature cms = sig[sig.SignatureEntryCount - 1].Signature;
					a(0, "ASiCSigner.BeforeCompleteSign.CMSSignature", (object)cms);
					cms.CompleteAsyncSign(state);
					a(0, "ASiCSigner.AfterCompleteSign.CMSSignature", (object)cms);
					sig.UpdateSignature();
				}
				else if (signature is SBASiCContainer.TElASiCXAdESSignature)
				{
					SBASiCContainer.TElASiCXAdESSignature sig = (SBASiCContainer.TElASiCXAdESSignature)signature;
					SBX509.TElX509Certificate signerCert = null;
					SBXMLSec.TElXMLKeyInfoX509Data keyData = null;
					SBXMLSig.TElXMLSigner signer = new SBXMLSig.TElXMLSigner((SBBaseClasses.Component)null);
					try
					{
						signerCert = SBXMLUtils.__Global.ExtractSigningCertificateFromAsyncState(state);
						if (signerCert != null)
						{
							keyData = new SBXMLSec.TElXMLKeyInfoX509Data(false);
							keyData.IncludeKeyValue = false;
							keyData.Certificate = signerCert;
							signer.KeyData = keyData;
						}
						a(0, "XMLSigner.BeforeCompleteAsyncSign.XMLSigner", (object)signer);
						signer.CompleteAsyncSign(sig.XMLDocument, state);
					}
					finally
					{
						Free(signer);
						Free(keyData);
						Free(signerCert);
					}
					sig.UpdateSignature();
				}
				else
				{
					sbx200jo.x("No signature found to complete the asynchronous signing");
				}
			}
			catch (nsoftware.SecureBlackbox.sbx200n)
			{
				throw;
			}
			catch (Exception ex)
			{
				sbx200ki.a(ex, "Failed to sign data");
			}
			SaveContainer(container);
			container.Close();
		}
		finally
		{
			settings.cn();
			Free(state);
			Free(container);
		}
	}

	/// <summary>The additional data the first step put into the async state.</summary>
	[sbx200jg("ExtractAsyncData")]
	public string ac(string A_0)
	{
		SBDC.TElDCAsyncState state = sbx200k9.a(A_0, asyncDocumentID, externalCrypto.Mode == ExternalCryptoModeDCAuthJSON);
		try
		{
			a(0, "ASiCSigner.BeforeExtractAsyncData.AsyncState", (object)state);
			return SBStrUtils.__Global.UTF8ToStr(SBMessages.TElMessageSigner.ExtractAdditionalDataFromAsyncState(state));
		}
		finally
		{
			Free(state);
		}
	}

	/// <summary>
	/// Adds a time-stamp of the given kind (1 signature, 2 content, 3 ESC, 4 certs-and-CRLs, 5 archive, 6 archive
	/// v2, 7 archive v3) to the signature SignatureIndex names.
	/// </summary>
	[sbx200jg("Timestamp")]
	public void i(int A_0)
	{
		int timestampType = A_0;
		if (sbx200jo.y(settings.TimestampServer))
			sbx200jo.b(ErrorInvalidSetup, "No timestamp server specified");
		SBASiCContainer.TElASiCContainer container = CreateContainer();
		try
		{
			OpenContainer(container);
			try
			{
				ForSignatureEntry(container, delegate(SBCMS.TElCMSSignature cms)
				{
					settings.x();
					SBTSPClient.TElCustomTSPClient tsp = settings.TSPClient;
					int err = 0;
					switch (timestampType)
					{
						case 1: err = cms.AddTimestamp(tsp); break;
						case 2: err = cms.AddContentTimestamp(tsp); break;
						case 3: err = cms.AddValidationTimestamp(tsp, SBCMS.TSBCMSTimestampType.cvtESC); break;
						case 4: err = cms.AddValidationTimestamp(tsp, SBCMS.TSBCMSTimestampType.cvtCertsAndCRLs); break;
						case 5: err = cms.AddValidationTimestamp(tsp, SBCMS.TSBCMSTimestampType.cvtArchive); break;
						case 6: err = cms.AddValidationTimestamp(tsp, SBCMS.TSBCMSTimestampType.cvtArchive2); break;
						case 7: err = cms.AddValidationTimestamp(tsp, SBCMS.TSBCMSTimestampType.cvtArchive3); break;
						default: sbx200jo.b(ErrorInvalidSetup, "Invalid timestamp type"); break;
					}
					if (err != 0)
						sbx200jo.a(ErrorTimestampFailed, "Timestamping failed: 0x{0}", new object[] { sbx200jo.a(err, 5) });
				}, delegate(SBASiCContainer.TElASiCXAdESSignatureEntry entry)
				{
					sbx200kz verifier = CreateXAdESVerifier(entry);
					try
					{
						verifier.a(timestampType, settings.TimestampServer);
						settings.b((sbx200kx)verifier);
					}
					finally
					{
						Free(verifier);
					}
				}, "Timestamping failed");
			}
			catch (nsoftware.SecureBlackbox.sbx200n)
			{
				throw;
			}
			catch (Exception ex)
			{
				sbx200ki.a(ex, "Timestamping failed");
			}
			SaveContainer(container);
			container.Close();
		}
		finally
		{
			settings.cn();
			Free(container);
		}
	}

	/// <summary>Upgrades the signature SignatureIndex names to the given level.</summary>
	[sbx200jg("Upgrade")]
	public void j(int A_0)
	{
		int toLevel = A_0;
		SBASiCContainer.TElASiCContainer container = CreateContainer();
		try
		{
			OpenContainer(container);
			try
			{
				ForSignatureEntry(container, delegate(SBCMS.TElCMSSignature cms)
				{
					SBTSPClient.TElCustomTSPClient tsp = null;
					if (!sbx200jo.y(settings.TimestampServer))
					{
						settings.x();
						tsp = settings.TSPClient;
					}
					SBCAdES.TElCAdESSignatureProcessor processor = new SBCAdES.TElCAdESSignatureProcessor(cms);
					try
					{
						TuneProcessor(processor, false);
						switch (toLevel)
						{
							case LevelT: processor.UpgradeToT(tsp); break;
							case LevelC: processor.UpgradeToC(tsp, true); break;
							case LevelXType1: processor.UpgradeToXType1(tsp, tsp); break;
							case LevelXType2: processor.UpgradeToXType2(tsp, tsp); break;
							case LevelXLType1: processor.UpgradeToXLType1(tsp, tsp); break;
							case LevelXLType2: processor.UpgradeToXLType2(tsp, tsp); break;
							case LevelBaselineLTA: processor.UpgradeToBaselineLTA(tsp, tsp); break;
							case LevelExtendedA: processor.UpgradeToExtendedA(tsp, tsp); break;
							default: sbx200jo.b(ErrorUnsupported, "Unsupported signature level"); break;
						}
					}
					finally
					{
						Free(processor);
					}
				}, delegate(SBASiCContainer.TElASiCXAdESSignatureEntry entry)
				{
					sbx200kz verifier = CreateXAdESVerifier(entry);
					try
					{
						verifier.a(LevelToXAdESForm(toLevel), settings.TimestampServer, settings.RefsTimestampTypeNative);
						settings.b((sbx200kx)verifier);
					}
					finally
					{
						Free(verifier);
					}
				}, "Operation failed");
			}
			catch (nsoftware.SecureBlackbox.sbx200n)
			{
				throw;
			}
			catch (Exception ex)
			{
				sbx200ki.a(ex, "Timestamping failed");
			}
			SaveContainer(container);
			container.Close();
		}
		finally
		{
			settings.cn();
			Free(container);
		}
	}

	// ---- properties under the component's names ----

	public sbx200u ai() { return settings.BlockedCertificates; }
	public void d(sbx200u A_0) { settings.BlockedCertificates = A_0; }
	public int at() { return settings.ChainValidationDetails; }
	public int @as() { return settings.ChainValidationResult; }
	public string ab() { return settings.ClaimedSigningTime; }
	public void g(string A_0) { settings.ClaimedSigningTime = A_0; }
	public bool u() { return extended; }
	public void b(bool A_0) { extended = A_0; }
	public string w() { return hashAlgorithm; }
	public void f(string A_0) { hashAlgorithm = A_0; }
	public bool ae() { return settings.IgnoreChainValidationErrors; }
	public void d(bool A_0) { settings.IgnoreChainValidationErrors = A_0; }
	public byte[] k() { return inputBytes; }
	public void a(byte[] A_0) { inputBytes = A_0; }
	public string h() { return inputFile; }
	public void b(string A_0) { inputFile = A_0; }
	public Stream j() { return inputStream; }
	public void a(Stream A_0) { inputStream = A_0; }
	public int t() { return level; }

	/// <summary>0 (unknown) .. 22; whether the level suits the signature type is checked when signing.</summary>
	public void b(int A_0)
	{
		if (A_0 < LevelUnknown || A_0 > LevelA)
			sbx200jo.b(ErrorUnsupportedLevel, "Unsupported level");
		level = A_0;
	}

	public bool ad() { return settings.OfflineMode; }
	public void c(bool A_0) { settings.OfflineMode = A_0; }
	public byte[] o() { return outputBytes; }
	public string m() { return outputFile; }
	public void c(string A_0) { outputFile = A_0; }
	public Stream n() { return outputStream; }
	public void b(Stream A_0) { outputStream = A_0; }
	/// <summary>The policy hash in its text form (the glue's byte/string conversion).</summary>
	public string ax() { byte[] hash = settings.SigPolicyHash; return sbx200jo.b(hash, 0, Length(hash)); }
	public void k(string A_0) { settings.SigPolicyHash = sbx200jo.e(A_0); }
	public string ay() { return settings.SigPolicyHashAlgorithm; }
	public void l(string A_0) { settings.SigPolicyHashAlgorithm = A_0; }
	public string aw() { return settings.SigPolicyID; }
	public void j(string A_0) { settings.SigPolicyID = A_0; }
	public string az() { return settings.SigPolicyURI; }
	public void m(string A_0) { settings.SigPolicyURI = A_0; }
	public string s() { return profile; }
	public void e(string A_0) { profile = A_0; }
	public int af() { return settings.RevocationCheck; }
	public void e(int A_0) { settings.RevocationCheck = A_0; }
	public int aa() { return signatureIndex; }
	public void d(int A_0) { signatureIndex = A_0; }
	public int v() { return signatureType; }

	/// <summary>CAdES (1), XAdES (2) or a time-stamp (3) only.</summary>
	public void c(int A_0)
	{
		if (A_0 != TypeCAdES && A_0 != TypeXAdES && A_0 != TypeTimestamp)
			sbx200jo.b(ErrorUnsupportedType, "Unsupported signature type");
		signatureType = A_0;
	}

	public byte[] p() { return sourceBytes; }
	public void b(byte[] A_0) { sourceBytes = A_0; }

	/// <summary>The source files joined with ';' (',' also separates when set).</summary>
	public string g()
	{
		string result = "";
		for (int i = 0; i < sourceFiles.Count; i++)
			result = i == 0 ? sourceFiles[i] : result + ";" + sourceFiles[i];
		return result;
	}

	public void a(string A_0)
	{
		sourceFiles.Clear();
		if (A_0 == null)
			return;
		foreach (string name in A_0.Replace(',', ';').Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
			sourceFiles.Add(name);
	}

	public string r() { return sourceName; }
	public void d(string A_0) { sourceName = A_0; }
	public string ac() { return settings.TimestampServer; }
	public void h(string A_0) { settings.TimestampServer = A_0; }
	public string au() { return settings.ValidationLog; }
	public sbx200ab z() { return externalCrypto; }
	public sbx200u ah() { return settings.KnownCertificates; }
	public void c(sbx200u A_0) { settings.KnownCertificates = A_0; }
	public sbx200ac aj() { return settings.KnownCRLs; }
	public void a(sbx200ac A_0) { ((sbx200kx)settings).KnownCRLs = A_0; }
	public sbx200ad al() { return settings.KnownOCSPs; }
	public void a(sbx200ad A_0) { ((sbx200kx)settings).KnownOCSPs = A_0; }
	public sbx200ae a9() { return settings.Proxy; }
	public sbx200w x() { return signingCertificate; }

	/// <summary>A copy of the certificate (with its key) is kept; null clears it.</summary>
	public void a(sbx200w A_0)
	{
		if (ReferenceEquals(signingCertificate, A_0))
			return;
		Free(signingCertificate);
		signingCertificate = null;
		if (A_0 != null)
		{
			signingCertificate = new sbx200w();
			A_0.NativeCertificate.Clone((SBX509.TElX509Certificate)signingCertificate.NativeCertificate, true);
		}
	}

	public sbx200u y() { return assignedSigningChain; }

	/// <summary>The chain is copied into the core's own list; null empties it (and reads back as null).</summary>
	public void a(sbx200u A_0)
	{
		if (ReferenceEquals(A_0, assignedSigningChain))
			return;
		if (A_0 != null)
		{
			signingChain.c((sbx200jp)A_0);
			assignedSigningChain = signingChain;
		}
		else
		{
			signingChain.Clear();
			assignedSigningChain = null;
		}
	}

	public sbx200af bb() { return settings.SocketSettings; }
	public sbx200u am() { return settings.TLSClientChain; }
	public void e(sbx200u A_0) { ((sbx200k2)settings).TLSClientChain = A_0; }
	public sbx200u ao() { return settings.TLSServerChain; }
	public sbx200ag bc() { return settings.TLSSettings; }
	public sbx200u ag() { return settings.TrustedCertificates; }
	public void b(sbx200u A_0) { settings.TrustedCertificates = A_0; }

	// ---- settings (Config) ----

	private static int CmsOptionMask(string name)
	{
		for (int i = 0; i < CmsOptionNames.Length; i++)
			if (SBStrUtils.__Global.StringEquals(name, CmsOptionNames[i], true))
				return 1 << i;
		return 0;
	}

	protected override string cb(string A_0)
	{
		sbx200t.lj f = sbx200aa.ob.a;
		int mask = CmsOptionMask(A_0);
		if (settings.ck(A_0))
			return settings.cl(A_0);
		if (SBStrUtils.__Global.StringEquals(A_0, "PolicyUNOrganization", true))
			return f.a(settings.SigPolicyNoticeOrganization);
		if (SBStrUtils.__Global.StringEquals(A_0, "PolicyUNNumbers", true))
			return f.a(settings.SigPolicyNoticeNumbersIntArr);
		if (SBStrUtils.__Global.StringEquals(A_0, "PolicyExplicitText", true))
			return f.a(settings.SigPolicyExplicitText);
		if (SBStrUtils.__Global.StringEquals(A_0, "ContentType", true))
			return f.a(contentType);
		if (SBStrUtils.__Global.StringEquals(A_0, "UseUTF8Filenames", true))
			return f.a(useUTF8Filenames);
		if (SBStrUtils.__Global.StringEquals(A_0, "GenerateMetaInfEntry", true))
			return f.a(generateMetaInfEntry);
		if (SBStrUtils.__Global.StringEquals(A_0, "TempPath", true))
			return f.a(tempPath);
		if (SBStrUtils.__Global.StringEquals(A_0, "AsyncDocumentID", true))
			return f.a(asyncDocumentID);
		if (SBStrUtils.__Global.StringEquals(A_0, "RefMimeType", true))
			return f.a(refMimeType);
		if (SBStrUtils.__Global.StringEquals(A_0, "RefHashAlgorithm", true))
			return f.a(refHashAlgorithm);
		if (SBStrUtils.__Global.StringEquals(A_0, "XmlRefID", true))
			return f.a(xmlRefID);
		if (mask != 0)
			return f.a((signingOptionsOn & mask) != 0);
		return base.cb(A_0);
	}

	protected override void cc(string A_0, string A_1)
	{
		sbx200t.lj f = sbx200aa.ob.a;
		int mask = CmsOptionMask(A_0);
		if (settings.ck(A_0))
			settings.cm(A_0, A_1);
		else if (SBStrUtils.__Global.StringEquals(A_0, "PolicyUNOrganization", true))
			settings.SigPolicyNoticeOrganization = f.b(A_1);
		else if (SBStrUtils.__Global.StringEquals(A_0, "PolicyUNNumbers", true))
			settings.SigPolicyNoticeNumbersIntArr = f.a(A_1, new int[0]);
		else if (SBStrUtils.__Global.StringEquals(A_0, "PolicyExplicitText", true))
			settings.SigPolicyExplicitText = f.b(A_1);
		else if (SBStrUtils.__Global.StringEquals(A_0, "ContentType", true))
			contentType = f.b(A_1);
		else if (SBStrUtils.__Global.StringEquals(A_0, "UseUTF8Filenames", true))
			useUTF8Filenames = f.a(A_1, useUTF8Filenames);
		else if (SBStrUtils.__Global.StringEquals(A_0, "GenerateMetaInfEntry", true))
			generateMetaInfEntry = f.a(A_1, generateMetaInfEntry);
		else if (SBStrUtils.__Global.StringEquals(A_0, "TempPath", true))
			tempPath = f.b(A_1);
		else if (SBStrUtils.__Global.StringEquals(A_0, "AsyncDocumentID", true))
			asyncDocumentID = f.b(A_1);
		else if (SBStrUtils.__Global.StringEquals(A_0, "RefMimeType", true))
			refMimeType = f.b(A_1);
		else if (SBStrUtils.__Global.StringEquals(A_0, "RefHashAlgorithm", true))
			refHashAlgorithm = f.b(A_1);
		else if (SBStrUtils.__Global.StringEquals(A_0, "XmlRefID", true))
			xmlRefID = f.b(A_1);
		else if (mask != 0)
		{
			// each option is either explicitly on or explicitly off once set
			if (f.a(A_1, (signingOptionsOn & mask) != 0))
			{
				signingOptionsOn |= mask;
				signingOptionsOff &= ~mask;
			}
			else
			{
				signingOptionsOff |= mask;
				signingOptionsOn &= ~mask;
			}
		}
		else
			base.cc(A_0, A_1);
	}

	// ---- class info ----

	public override sbx200t.lj cd()
	{
		return sbx200aa.ob.a;
	}

	public class ob : sbx200kg.li
	{
		public static readonly sbx200aa.ob a;

		protected ob()
		{
		}

		static ob()
		{
			sbx200aa.ob.a = new sbx200aa.ob();
		}

		public override Type ce()
		{
			return typeof(sbx200aa);
		}

		public override object cf(object A_0, object A_1)
		{
			return new sbx200aa(A_0, A_1);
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
