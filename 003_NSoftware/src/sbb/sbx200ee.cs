/*
 * Signs PDF documents, updates or timestamps existing signatures, and runs a two-step asynchronous
 * signing flow. Sign, SignExternal and SignAsyncBegin share SignInternal, which opens the input in
 * OpenDocument, fills a fresh PAdES security handler from the fields, and ends in FinishSigning,
 * which either closes the document or starts an async operation. Update and SignAsyncEnd reuse the
 * same timestamp setup on an opened or restored document. Handler and document events call back
 * into this class, which forwards them to the owner as notifications and reads the answers from
 * fields that cc sets.
 */
using System;

namespace sbb
{
	/// <summary>
	/// Holds all signer state between calls. Configuration fields are read fresh at each Sign,
	/// Update or async step, so changes made through properties or cc apply to the next run. ckg is
	/// the working document for a single run: OpenDocument or SignAsyncEnd creates it, and their
	/// cleanup blocks pass it to sbx200jo.a.
	/// </summary>
	[sbx200jc("PDFSigner", 2050, "")]
	public class sbx200ee : sbx200d9
	{
		/// <summary>
		/// Delegate list kept by the OnExternalSign add and remove accessors.
		/// </summary>
		protected sbx200jy externalSignHandler;
		
		/// <summary>
		/// Set only when the constructor's first argument is an sbx200ed. While it is null,
		/// notifications, decryption and recipient forwarding, TLS checks and
		/// RequestExternalSignature all do nothing.
		/// </summary>
		protected sbx200ed owner;
		
		/// <summary>
		/// Validation, revocation and connection settings. In cb and cc, names that settings
		/// recognizes take priority over this class's own names.
		/// </summary>
		protected sbx200k2 settings;
		
		/// <summary>
		/// HTTP(S) timestamp client that sends through httpClient. Its URL and hash algorithm are
		/// set again on every run that uses it.
		/// </summary>
		protected SBHTTPTSPClient.TElHTTPTSPClient httpTspClient;
		
		protected SBHTTPSClient.TElHTTPSClient httpClient;
		
		protected SBTSPClient.TElFileTSPClient fileTspClient;
		
		/// <summary>
		/// When empty, timestamp requests use the signature's hash algorithm instead (see
		/// SetupTSPClient).
		/// </summary>
		protected string tspHashAlgorithm;
		
		/// <summary>
		/// Request policy OID as text. When empty, SetupTSPClient leaves the client's previous
		/// ReqPolicy in place.
		/// </summary>
		protected string tspReqPolicy;
		
		/// <summary>
		/// A clone owned by this object, made by the a(sbx200w) setter. Null means no local signing
		/// certificate.
		/// </summary>
		protected sbx200w signingCertificate;
		
		/// <summary>
		/// Internal chain store whose contents SignInternal copies into certStorage after the
		/// signing certificate.
		/// </summary>
		protected sbx200u signingChainStorage;
		
		/// <summary>
		/// Holds either signingChainStorage or null, depending on the last SigningChain assignment.
		/// </summary>
		protected sbx200u signingChain;
		
		/// <summary>
		/// Per-run certificate list handed to the handler. SignInternal rebuilds it and
		/// ClearSigningStorage empties it.
		/// </summary>
		protected SBCustomCertStorage.TElMemoryCertStorage certStorage;
		
		/// <summary>
		/// Signature settings and results, reused across runs. OpenDocument resets its validation
		/// fields and HandleCertValidatorFinished fills them.
		/// </summary>
		protected sbx200ef signature;
		
		protected string timestampServer;
		
		/// <summary>
		/// Backs both the IncludeRevocationInfo and the IncludeKnownRevocationInfoToSignature
		/// names; they are one setting.
		/// </summary>
		protected bool includeRevocationInfo;
		
		protected bool deepValidation;
		
		protected bool autoCollectRevocationInfo;
		
		protected bool includeRevInfoToAdbeAttribute;
		
		/// <summary>
		/// Stored as an enum but exchanged as the integers 0 to 3 through am and e(int).
		/// </summary>
		protected SBPAdES.TSBPAdESSignatureSizeEstimationStrategy sizeEstimationStrategy;
		
		protected int predefinedSignatureSize;
		
		protected int extraSpace;
		
		protected bool ignoreTimestampFailure;
		
		protected bool usePSS;
		
		protected string schemeParams;
		
		protected string profile;
		
		/// <summary>
		/// Index of the existing signature that Update works on; it must be below the document's
		/// SignatureCount.
		/// </summary>
		protected int fieldIndex;
		
		protected bool offlineMode;
		
		/// <summary>
		/// Target empty field for a new signature; -1 appends a new field instead. A name match on
		/// emptyFullFieldName in SignInternal overwrites this value.
		/// </summary>
		protected int emptyFieldIndex;
		
		protected string emptyFullFieldName;
		
		protected string policyURI;
		
		protected string policyUNOrganization;
		
		/// <summary>
		/// Notice numbers, written in array order into the user-notice policy qualifier.
		/// </summary>
		protected int[] policyUNNumbers;
		
		protected string policyExplicitText;
		
		/// <summary>
		/// Comma-separated commitment names or OID strings, read by HandleBeforeSign.
		/// </summary>
		protected string commitments;
		
		/// <summary>
		/// Integer options that cb and cc convert to and from text through sbx200qm.
		/// </summary>
		protected int assemblyOptions;
		
		protected int signatureOptions;
		
		protected int padesOptions;
		
		protected SBPAdES.TSBPAdESExtensionIdentifierMode extensionIdentifierMode;
		
		protected bool useLegacyVisualStyle;
		
		protected bool autoRotateSignature;
		
		protected SBPDF.TSBPDFWidgetPositionAnchor positionAnchor;
		
		protected SBPDF.TSBPDFWidgetBackgroundPosition backgroundPosition;
		
		protected double backgroundOffsetX;
		
		protected double backgroundOffsetY;
		
		/// <summary>
		/// External and async signing parameters: Method picks the signature form, Mode picks
		/// wrapping and state encoding, and the keys and data feed the DC request.
		/// </summary>
		protected sbx200ab externalCrypto;
		
		/// <summary>
		/// -1 means unset. cc keeps this value and the TransparentColorX/Y pick point consistent
		/// with each other.
		/// </summary>
		protected int transparentColor;
		
		protected int transparentColorX;
		
		protected int transparentColorY;
		
		protected int transparentColorDelta;
		
		/// <summary>
		/// Only the value 2 turns on hex encoding of text objects; SignInternal and Update both
		/// test for exactly 2.
		/// </summary>
		protected int textObjEncoding;
		
		protected string fontDir;
		
		/// <summary>
		/// A non-empty name makes SetupWidget load a custom font from fontDir and raise the
		/// document version if needed.
		/// </summary>
		protected string fontName;
		
		protected bool collectRevInfoForTimestamps;
		
		/// <summary>
		/// Identifier that links SignAsyncBegin, SignAsyncEnd and ExtractAsyncData for one
		/// asynchronous operation.
		/// </summary>
		protected string asyncDocumentID;
		
		/// <summary>
		/// Answer to the most recent TimestampRequest notification, written through cc while that
		/// notification runs.
		/// </summary>
		protected string timestampResponse;
		
		/// <summary>
		/// Carries the prepare flag out to the SignatureWidgetPrepare notification and back again.
		/// </summary>
		protected bool lastSignatureWidget;
		
		/// <summary>
		/// TimestampOnly makes Update add only a signature timestamp; any other value runs a full
		/// update.
		/// </summary>
		protected string updateKind;

		/// <summary>
		/// Clears revInfo, then copies the known certificates, CRLs and OCSP responses from
		/// settings into it, so the handler embeds exactly this set. Each CRL gets a fresh slot
		/// from AddCRL and is filled by Assign. Each OCSP response is serialized with SaveBasic
		/// into one reused buffer.
		/// </summary>
		protected void FillRevocationInfo(SBPDF.TElPDFPublicKeyRevocationInfo revInfo)
		{
			int i = 0;
			int index = 0;
			int size = 0;
			byte[] buffer = null;
			revInfo.Clear();
			sbx200kk.a(settings.KnownCertificates, (SBCustomCertStorage.TElCustomCertStorage) revInfo.Certificates, false, true);
			// last is Count - 1, so an empty list gives -1 and the loop body never runs; the same
			// holds for the OCSP loop.
			int last = settings.KnownCRLs.Count - 1;
			for (i = 0; i <= last; i++)
			{
				index = revInfo.AddCRL();
				revInfo[index].Assign(settings.KnownCRLs[i].NativeCRL);
			}
			last = settings.KnownOCSPs.Count - 1;
			for (i = 0; i <= last; i++)
			{
				index = revInfo.AddOCSPResponse();
				// Two-pass save with size passed by reference. The buffer is first set to length
				// zero, then resized to whatever size the first SaveBasic left, then filled by the
				// second call. The final SetLength trims it to the size the second call reports
				// before it is stored at the slot index.
				size = 0;
				SBUtils.__Global.SetLength(ref buffer, size);
				settings.KnownOCSPs[i].NativeResponse.SaveBasic(ref buffer, 0, ref size);
				SBUtils.__Global.SetLength(ref buffer, size);
				settings.KnownOCSPs[i].NativeResponse.SaveBasic(ref buffer, 0, ref size);
				SBUtils.__Global.SetLength(ref buffer, size);
				revInfo.set_OCSPResponses(index, buffer);
			}
		}

		protected void OpenDocument()
		{
			sbx200ee self = this;
			// The validation log, validity and reason on signature are reset here, so results from
			// an earlier run cannot leak into this one.
			signature.cof = "";
			signature.cod = SBX509.TSBCertificateValidity.cvChainUnvalidated;
			signature.coe = 0;
			self.du();
			ckg = new SBPDF.TElPDFDocument();
			try
			{
				ckg.DecryptionMode = 2;
				ckg.OwnActivatedSecurityHandlers = true;
				ckg.Adobe8Compatibility = false;
				ckg.OnDecryptionInfoNeeded += new SBPDFCore.TSBPDFDecryptionInfoNeededEvent(
					((sbx200d9)this).b
					);
				// The document and its underlying PDFFile get the same temporary-stream callback,
				// so temporary storage at either level goes through this.a.
				ckg.OnCreateTemporaryStream += new SBPDFCore.TSBPDFCreateTemporaryStreamEvent(
					this.a
					);
				ckg.PDFFile.OnCreateTemporaryStream += new SBPDFCore.TSBPDFCreateTemporaryStreamEvent(
					this.a
					);
				// Attached before Open because widget preparation is routed to
				// HandlePrepareSignatureWidget, which lets the owner veto it and then reapplies
				// SetupWidget.
				ckg.OnPrepareSignatureWidget += new SBPDF.TSBPDFPrepareSignatureWidgetEvent(
					this.HandlePrepareSignatureWidget
					);
				// The named hooks before and after Open receive the document object; the tag
				// string identifies the stage.
				self.a(0, "PDFSigner.BeforeOpenDocument.PDFDocument", ckg);
				ckg.Open(ckh);
				self.a(0, "PDFSigner.AfterOpenDocument.PDFDocument", ckg);
			}
			catch (Exception error)
			{
				// The temp/ref/cast pattern is used because sbx200jo.a takes an object by
				// reference. The field gets back whatever the call leaves in temp. ckd and
				// r(false) go the same way before sbx200ki.a receives the load error.
				object temp = ckg;
				sbx200jo.a(ref temp);
				ckg = (SBPDF.TElPDFDocument)temp;
				self.r(false);
				temp = ckd;
				sbx200jo.a(ref temp);
				ckd = (SBCustomCertStorage.TElCustomCertStorage)temp;
				sbx200ki.a(error, "Failed to load the file");
			}
		}

		/// <summary>
		/// Ends a run. In async mode with a successful preparation it builds a DC request and
		/// returns the state from InitiateAsyncOperation; in every other case it closes ckg with
		/// the success flag and returns null. The finally block cleans up ckg and ckd and calls r
		/// and dw. If an exception occurs inside, success is switched to false first, so r sees the
		/// failure.
		/// </summary>
		protected SBDC.TElDCAsyncState FinishSigning(bool success, bool asyncMode)
		{
			sbx200ee self = this;
			SBDCSec.TElDCParameters parameters = null;
			SBDCSec.TElDCClientPSKRequestSignatureHandler signatureHandler = null;
			SBDC.TSBDCAsyncSignMethod signMethod = 0;
			SBDC.TElDCAsyncState state = null;
			object temp = null;
			try
			{
				if ((asyncMode) && (success))
				{
					// Method 1 maps to PKCS#7 and 0 to PKCS#1; any other value goes to sbx200jo.b
					// with the unsupported-method message. For example, Method 1 yields asmPKCS7.
					signMethod = SBDC.TSBDCAsyncSignMethod.asmPKCS1;
					if (externalCrypto.Method == 1)
					{
						signMethod = SBDC.TSBDCAsyncSignMethod.asmPKCS7;
					}
					else
					{
						if (externalCrypto.Method == 0)
						{
							signMethod = SBDC.TSBDCAsyncSignMethod.asmPKCS1;
						}
						else
						{
							sbx200jo.b(1048578, "Unsupported async sign method");
						}
					}
					// The PSK signature handler carries KeyID and KeySecret, and
					// UseAuthenticatedRequests below ties it to the request.
					signatureHandler = new SBDCSec.TElDCClientPSKRequestSignatureHandler();
					parameters = new SBDCSec.TElDCParameters();
					try
					{
						signatureHandler.KeyID = externalCrypto.KeyID;
						signatureHandler.KeySecret = externalCrypto.KeySecret;
						string extraParam = externalCrypto.ans;
						int extraParamLength;
						if (extraParam != null)
						{
							extraParamLength = extraParam.Length;
						}
						else
						{
							extraParamLength = 0;
						}
						// The neocps parameter is added only when externalCrypto.ans has at least
						// one character; null and empty both count as length 0.
						if (extraParamLength > 0)
						{
							parameters.Parameters.Add(
								SBStrUtils.__Global.StrToUTF8("neocps"), 
								SBStrUtils.__Global.StrToUTF8(externalCrypto.ans), 
								0
								);
						}
						parameters.AsyncSignMethod = signMethod;
						// rcoChain requests the certificate chain together with the signature
						// result.
						parameters.RequestedCertificates = SBDC.TSBDCRequestedCertificatesOption.rcoChain;
						parameters.SecurityParameters.SignatureHandler = signatureHandler;
						parameters.SecurityParameters.UseAuthenticatedRequests = true;
						parameters.SecurityParameters.HashAlgorithm = externalCrypto.ano;
						parameters.PublicKeyAlgorithm = externalCrypto.anp;
						// DocumentID ties the request to asyncDocumentID. SignAsyncEnd and
						// ExtractAsyncData pass the same field when they restore the state.
						parameters.DocumentID = asyncDocumentID;
						// The open document starts the async operation itself, so ckg must still
						// be open at this point; the Close branch below is not taken on this path.
						state = ckg.InitiateAsyncOperation(
							parameters, 
							SBStrUtils.__Global.StrToUTF8(externalCrypto.Data)
							);
					}
					finally
					{
						// parameters and signatureHandler exist only for this call and go through
						// cleanup even if InitiateAsyncOperation throws. state is kept and
						// returned.
						temp = parameters;
						sbx200jo.a(ref temp);
						parameters = (SBDCSec.TElDCParameters)temp;
						temp = signatureHandler;
						sbx200jo.a(ref temp);
						signatureHandler = (SBDCSec.TElDCClientPSKRequestSignatureHandler)temp;
					}
				}
				else
				{
					// Non-async runs and failed async preparations both end here, with success
					// passed straight to Close.
					ckg.Close(success);
				}
			}
			catch (Exception error)
			{
				// success is cleared before the finally block runs, so r receives false when
				// signing or closing fails.
				success = false;
				sbx200ki.a(error, "Failed to sign the file");
			}
			finally
			{
				temp = ckg;
				sbx200jo.a(ref temp);
				ckg = (SBPDF.TElPDFDocument)temp;
				self.r(success);
				temp = ckd;
				sbx200jo.a(ref temp);
				ckd = (SBCustomCertStorage.TElCustomCertStorage)temp;
				self.dw();
			}
			return state;
		}

		/// <summary>
		/// Common body of Sign, SignExternal and SignAsyncBegin. It checks the certificate
		/// preconditions, opens the document, creates a PAdES handler, attaches it to a new or
		/// existing empty signature field and copies the relevant fields onto it. prepared becomes
		/// true only if all of that finishes. Once the document is open, the inner finally calls
		/// FinishSigning with prepared, so a failed setup still closes the document. In async mode
		/// the returned DC state is serialized to text; otherwise the result is the empty string.
		/// </summary>
		protected string SignInternal(bool external, bool asyncMode)
		{
			sbx200ee self = this;
			bool prepared = false;
			int i = 0;
			int signatureIndex = 0;
			SBPDF.TElPDFSignature pdfSignature = null;
			SBPAdES.TElPDFAdvancedPublicKeySecurityHandler handler = null;
			SBDC.TElDCAsyncState state = null;
			System.IO.MemoryStream stream = null;
			int last = 0;
			Exception error = null;
			object temp = null;
			string result = default(string);
			try
			{
				// Local signing needs a certificate with a private key. Document timestamps (Level
				// 4) and signing into an empty field skip this check, and so do external and async
				// modes.
				if ((((!external) && (!asyncMode)) && 
					(!(signature.Level == 4))) && 
					(!signature.EmptyField))
				{
					if (signingCertificate == null)
					{
						sbx200jo.b(1048578, "No signing certificate is provided");
					}
					if (!signingCertificate.NativeCertificate.PrivateKeyExists)
					{
						sbx200jo.b(
							1048581, 
							"The certificate does not have an associated private key"
							);
					}
				}
				// Level 4 (document timestamp) cannot be combined with external or async signing;
				// sbx200jo.b receives code 26214410 in that case.
				if ((((external) || (asyncMode))) && 
					(signature.Level == 4) )
				{
					sbx200jo.b(
						26214410, 
						"The signature type is not supported with DC"
						);
				}
				// OutputBytes reads ckn, which is replaced here before the document is opened, so
				// it does not return the previous run's buffer.
				ckn = sbx200jo.h();
				pdfSignature = null;
				prepared = false;
				self.OpenDocument();
				try
				{
					handler = new SBPAdES.TElPDFAdvancedPublicKeySecurityHandler();
					try
					{
						try
						{
							self.c1();
							if (owner != null)
							{
								owner.FireNotification("DocumentLoaded", "");
							}
							self.SetupHandler(handler, external);
							// Unless sbx200jo.y flags emptyFullFieldName, the empty signature
							// fields are searched by full name. The first exact match is written
							// into the emptyFieldIndex field, so it stays in effect for later
							// runs. With no match, emptyFieldIndex keeps its previous value.
							if (!sbx200jo.y(emptyFullFieldName))
							{
								last = ckg.EmptySignatureFieldCount - 1;
								for (i = 0; i <= last; i++)
								{
									if (ckg.get_EmptySignatureFields(i).FullFieldName == emptyFullFieldName)
									{
										emptyFieldIndex = i;
										break;
									}
								}
							}
							// An emptyFieldIndex below 0 (the constructor default is -1) appends a
							// new signature. Otherwise the signature is placed in that existing
							// empty field.
							if (emptyFieldIndex < 0)
							{
								signatureIndex = ckg.AddSignature();
							}
							else
							{
								signatureIndex = ckg.AddSignature(emptyFieldIndex);
							}
							pdfSignature = ckg.get_Signatures(signatureIndex);
							pdfSignature.Handler = handler;
							self.SetupWidget(pdfSignature);
							ckg.AssemblyOptions = assemblyOptions;
							handler.PAdESOptions = padesOptions;
							handler.ExtensionIdentifierMode = extensionIdentifierMode;
							pdfSignature.Options = signatureOptions;
							// Hex encoding of text objects is turned on only when textObjEncoding
							// is exactly 2.
							pdfSignature.UseHexEncoding = (textObjEncoding == 2);
							string filterName = signature.FilterName;
							int filterNameLength;
							if (filterName != null)
							{
								filterNameLength = filterName.Length;
							}
							else
							{
								filterNameLength = 0;
							}
							// A null or empty FilterName falls back to the fixed default filter
							// name written in the else branch.
							if (filterNameLength > 0)
							{
								handler.CustomName = signature.FilterName;
							}
							else
							{
								handler.CustomName = "Adobe.PPKLite";
							}
							handler.OfflineMode = offlineMode;
							handler.HashAlgorithm = sbx200kj.e(signature.HashAlgorithm);
							handler.UsePSS = usePSS;
							// certStorage is rebuilt for each run. The signing certificate goes in
							// first and the chain from signingChainStorage after it, so index 0 is
							// the signing certificate whenever one is set.
							certStorage.Clear();
							if (signingCertificate != null)
							{
								certStorage.Add((SBX509.TElX509Certificate) signingCertificate.NativeCertificate, true);
							}
							if (signingChainStorage != null)
							{
								sbx200kk.a(
									signingChainStorage, 
									(SBCustomCertStorage.TElCustomCertStorage) certStorage, 
									false
									);
							}
							handler.CertStorage = certStorage;
							// For PSS, certStorage[0] is passed to sbx200kj.a with schemeParams
							// and the hash algorithm. Without a signing certificate, that slot
							// holds the first chain certificate, and an empty storage skips the
							// call.
							if ((usePSS) && 
								(certStorage.Count > 0) )
							{
								sbx200kj.a(
									certStorage[0], 
									schemeParams, 
									signature.HashAlgorithm
									);
							}
							// ApplySignatureLevel runs before the timestamp setup and ApplyProfile
							// runs last, so profile rules can override the signature type and the
							// AutoCollectRevocationInfo value set in between.
							self.ApplySignatureLevel(signature.Level, ref handler);
							if (!sbx200jo.y(timestampServer))
							{
								if ((SBStrUtils.__Global.StringStartsWith(timestampServer, "http://", true)) || 
									(SBStrUtils.__Global.StringStartsWith(timestampServer, "https://", true)) )
								{
									httpTspClient.URL = timestampServer;
									self.SetupTSPClient(httpTspClient);
									handler.TSPClient = httpTspClient;
									settings.ConnectionInfo.ah();
									settings.b(httpClient);
									am(httpClient);
								}
								else
								{
									if (SBStrUtils.__Global.StringStartsWith(timestampServer, "virtual://", true))
									{
										self.SetupTSPClient(fileTspClient);
										sbx200kj.a(fileTspClient, timestampServer, self.Signature.HashAlgorithm);
										handler.TSPClient = fileTspClient;
									}
									else
									{
										sbx200jo.b(1048584, "Unsupported timestamp type");
									}
								}
							}
							else
							{
								// With no server, the handler's TSPClient is cleared, so a client
								// left from an earlier run is not reused.
								handler.TSPClient = null;
							}
							// Known revocation data from settings is copied into the handler only
							// when includeRevocationInfo is set.
							if (includeRevocationInfo)
							{
								self.FillRevocationInfo(handler.CustomRevocationInfo);
							}
							handler.IncludeRevocationInfoToAdbeAttribute = includeRevInfoToAdbeAttribute;
							handler.AutoCollectRevocationInfo = autoCollectRevocationInfo;
							handler.IgnoreChainValidationErrors = settings.IgnoreChainValidationErrors;
							handler.DeepValidation = deepValidation;
							// Level 3 forces complete chain validation regardless of the settings
							// flag; other levels take the settings value.
							if (signature.Level == 3)
							{
								handler.ForceCompleteChainValidation = true;
							}
							else
							{
								handler.ForceCompleteChainValidation = settings.ForceCompleteChainValidation;
							}
							handler.SignatureSizeEstimationStrategy = sizeEstimationStrategy;
							handler.PredefinedSignatureSize = predefinedSignatureSize;
							pdfSignature.ExtraSpace = extraSpace;
							handler.IgnoreTimestampFailure = ignoreTimestampFailure;
							handler.CollectRevInfoForTimestamps = collectRevInfoForTimestamps;
							self.ApplyProfile(handler, pdfSignature);
							// prepared is set last, so any exception above leaves it false and
							// FinishSigning closes the document with failure.
							prepared = true;
						}
						catch (Exception innerError)
						{
							// The preparation error is kept in error and handed to sbx200ki.a; the
							// finally below still runs FinishSigning.
							error = innerError;
							sbx200ki.a(error);
						}
					}
					finally
					{
						// The BeforeSign hooks see the signature, handler and document only after
						// a complete preparation.
						if (prepared)
						{
							self.a(0, "PDFSigner.BeforeSign.PdfSignature", pdfSignature);
							self.a(0, "PDFSigner.BeforeSign.SecurityHandler", handler);
							self.a(0, "PDFSigner.BeforeSign.PDFDocument", ckg);
						}
						// FinishSigning cleans up ckg, so nothing after this line may use the
						// document.
						state = self.FinishSigning(prepared, asyncMode);
						// The handler goes through cleanup only after FinishSigning, the last step
						// that can reach it through ckg.
						temp = handler;
						sbx200jo.a(ref temp);
						handler = (SBPAdES.TElPDFAdvancedPublicKeySecurityHandler)temp;
						if (state != null)
						{
							stream = new System.IO.MemoryStream();
							try
							{
								// Mode 4 selects the JSON encoding for the state and every other
								// mode uses XML. The stream bytes are then decoded as UTF-8 into
								// the returned string, which SignAsyncEnd later parses with the
								// same Mode test.
								if (externalCrypto.Mode == 4)
								{
									state.SaveToStream(
										stream, 
										SBDCJSONEnc.__Global.DCJSONEncoding()
										);
								}
								else
								{
									state.SaveToStream(
										stream, 
										SBDCXMLEnc.__Global.DCXMLEncoding()
										);
								}
								result = SBStrUtils.__Global.UTF8ToStr(
									SBStreams.__Global.StreamReadAll(stream)
									);
							}
							finally
							{
								temp = stream;
								sbx200jo.a(ref temp);
								stream = (System.IO.MemoryStream)temp;
							}
							temp = state;
							sbx200jo.a(ref temp);
							state = (SBDC.TElDCAsyncState)temp;
						}
						else
						{
							// Non-async runs and async runs whose preparation failed return an
							// empty string.
							result = "";
						}
					}
				}
				finally
				{
					// Runs even when signing failed, so the gathered certificates never carry over
					// into the next run.
					self.ClearSigningStorage();
				}
			}
			catch (sbx200n)
			{
				// Exceptions of type sbx200n pass through unchanged; any other exception goes to
				// sbx200ki.a with the generic failure message.
				throw;
			}
			catch (Exception outerError)
			{
				error = outerError;
				sbx200ki.a(error, "Operation failed");
			}
			return result;
		}

		/// <summary>
		/// Attaches this object's validator callbacks to handler. For external signing it also
		/// switches the handler to remote-signing mode, with a signature type taken from
		/// ExternalCrypto.Method. Update calls this on an existing signature's handler with
		/// external false. settings.cf runs before any event is attached.
		/// </summary>
		protected void SetupHandler(SBPAdES.TElPDFAdvancedPublicKeySecurityHandler handler, bool external)
		{
			sbx200ee self = this;
			settings.cf();
			handler.OnCertValidatorPrepared += new SBPAdES.TSBPDFCertValidatorPreparedEvent(
				this.HandleCertValidatorPrepared
				);
			handler.OnCertValidatorFinished += new SBPAdES.TSBPDFCertValidatorFinishedEvent(
				this.HandleCertValidatorFinished
				);
			// ReuseCollectedRevocationInfo is set on for every handler passed here, independent of
			// the fields.
			handler.ReuseCollectedRevocationInfo = true;
			if (external)
			{
				handler.OnRemoteSign += new SBPAdES.TSBPDFRemoteSignEvent(
					this.HandleRemoteSign
					);
				// In remote mode the handler delivers the data to HandleRemoteSign, which obtains
				// the signature value from the owner.
				handler.RemoteSigningMode = true;
				// Method 1 requests a CMS result and 0 a raw PKCS#1 value, matching the method
				// mapping in FinishSigning; other values go to sbx200jo.b.
				if (self.ExternalCrypto.Method == 1)
				{
					handler.RemoteSigningParams.SignatureType = SBPublicKeyCrypto.TSBRemoteSignatureType.rstCMS;
				}
				else if (self.ExternalCrypto.Method == 0)
				{
					handler.RemoteSigningParams.SignatureType = SBPublicKeyCrypto.TSBRemoteSignatureType.rstPKCS1;
				}
				else
				{
					sbx200jo.b(1048578, "Unsupported async sign method");
				}
				// RequestExternalSignature later reads this flag to choose between InputIsHash=0
				// and InputIsHash=1.
				handler.RemoteSigningParams.ExternalHashCalculation = externalCrypto.ExternalHashCalculation;
			}
		}

		/// <summary>
		/// Called from SignInternal's outer finally to drop the certificates gathered for that run;
		/// settings.cn runs afterward.
		/// </summary>
		protected void ClearSigningStorage()
		{
			certStorage.Clear();
			settings.cn();
		}

		/// <summary>
		/// Maps Signature.Level to a PAdES signature type and checks that level's prerequisites.
		/// Levels 1, 2 and 3 produce an enhanced signature and subscribe HandleBeforeSign, which
		/// adds the policy and commitment attributes. Level 2 also needs PolicyID,
		/// PolicyHashAlgorithm and PolicyHash; 3 needs deepValidation and a timestamp server; 4
		/// makes a document timestamp and needs a server; any other value gives a basic signature.
		/// For example, level 2 with an empty PolicyHash sends the PolicyHash message to
		/// sbx200jo.b.
		/// </summary>
		protected void ApplySignatureLevel(int level, ref SBPAdES.TElPDFAdvancedPublicKeySecurityHandler handler)
		{
			int value = 0;
			value = level;
			switch (value)
			{
				case 1:
				{
					handler.PAdESSignatureType = SBPAdES.TSBPAdESSignatureType.pastEnhanced;
					handler.OnBeforeSign += new SBPAdES.TSBPDFBeforeSignEvent(
						this.HandleBeforeSign
						);
					break;
				}
				case 2:
				{
					// A null string counts as length 0, so null and empty both fail the EPES
					// check; the same applies to the hash algorithm and hash below.
					string policyID = signature.PolicyID;
					int policyIDLength;
					if (policyID != null)
					{
						policyIDLength = policyID.Length;
					}
					else
					{
						policyIDLength = 0;
					}
					if (policyIDLength == 0)
					{
						sbx200jo.b(
							1048578, 
							"PolicyID is required to create an EPES signature"
							);
					}
					string policyHashAlgorithm = signature.PolicyHashAlgorithm;
					int policyHashAlgorithmLength;
					if (policyHashAlgorithm != null)
					{
						policyHashAlgorithmLength = policyHashAlgorithm.Length;
					}
					else
					{
						policyHashAlgorithmLength = 0;
					}
					if (policyHashAlgorithmLength == 0)
					{
						sbx200jo.b(
							1048578, 
							"PolicyHashAlgorithm is required to create an EPES signature"
							);
					}
					string policyHash = signature.PolicyHash;
					int policyHashLength;
					if (policyHash != null)
					{
						policyHashLength = policyHash.Length;
					}
					else
					{
						policyHashLength = 0;
					}
					if (policyHashLength == 0)
					{
						sbx200jo.b(
							1048578, 
							"PolicyHash is required to create an EPES signature"
							);
					}
					handler.PAdESSignatureType = SBPAdES.TSBPAdESSignatureType.pastEnhanced;
					handler.OnBeforeSign += new SBPAdES.TSBPDFBeforeSignEvent(
						this.HandleBeforeSign
						);
					break;
				}
				case 3:
				{
					// LTV signatures require deepValidation; the constructor sets it on by
					// default.
					if (!deepValidation)
					{
						sbx200jo.b(
							1048578, 
							"DeepValidation must be switched on when creating LTV signatures"
							);
					}
					if (sbx200jo.y(timestampServer))
					{
						sbx200jo.b(1048578, "No timestamp server specified");
					}
					handler.PAdESSignatureType = SBPAdES.TSBPAdESSignatureType.pastEnhanced;
					handler.OnBeforeSign += new SBPAdES.TSBPDFBeforeSignEvent(
						this.HandleBeforeSign
						);
					break;
				}
				case 4:
				{
					if (sbx200jo.y(timestampServer))
					{
						sbx200jo.b(1048578, "No timestamp server specified");
					}
					// Document timestamps attach no BeforeSign handler, so policy and commitment
					// attributes are not added for Level 4.
					handler.PAdESSignatureType = SBPAdES.TSBPAdESSignatureType.pastDocumentTimestamp;
					break;
				}
				default:
				{
					handler.PAdESSignatureType = SBPAdES.TSBPAdESSignatureType.pastBasic;
					break;
				}
			}
		}

		/// <summary>
		/// Copies appearance settings onto pdfSignature's widget and loads a custom font when
		/// fontName is set. signature.a receives a flag that is true only for the default position
		/// anchor. SignInternal calls this, Update calls it for an added timestamp, and
		/// HandlePrepareSignatureWidget calls it again when the document prepares the widget.
		/// </summary>
		protected void SetupWidget(SBPDF.TElPDFSignature pdfSignature)
		{
			sbx200ee self = this;
			signature.a(pdfSignature, ckg, positionAnchor == SBPDF.TSBPDFWidgetPositionAnchor.ppaDefault);
			// UseExistingSize is set on for every widget configured here.
			pdfSignature.WidgetProps.UseExistingSize = true;
			pdfSignature.WidgetProps.UseLegacyVisualStyle = useLegacyVisualStyle;
			pdfSignature.WidgetProps.AutoRotate = autoRotateSignature;
			pdfSignature.WidgetProps.PositionAnchor = positionAnchor;
			pdfSignature.WidgetProps.BackgroundPosition = backgroundPosition;
			pdfSignature.WidgetProps.BackgroundOffsetX = backgroundOffsetX;
			pdfSignature.WidgetProps.BackgroundOffsetY = backgroundOffsetY;
			string name = fontName;
			int nameLength;
			if (name != null)
			{
				nameLength = name.Length;
			}
			else
			{
				nameLength = 0;
			}
			// A custom font raises DocumentVersion to 160 when it is 120 or lower; higher versions
			// are kept.
			if (nameLength > 0)
			{
				if (ckg.DocumentVersion <= 120)
				{
					ckg.DocumentVersion = 160;
				}
				self.LoadFont(fontDir, fontName, pdfSignature.WidgetProps);
			}
		}

		/// <summary>
		/// Adjusts the already configured handler for a named profile. When sbx200jo.y flags the
		/// profile, nothing changes. Names are compared case-insensitively. Because this runs after
		/// the level and timestamp setup in SignInternal, its settings win over the fields.
		/// </summary>
		protected void ApplyProfile(SBPAdES.TElPDFAdvancedPublicKeySecurityHandler handler, SBPDF.TElPDFSignature pdfSignature)
		{
			sbx200ee self = this;
			if (sbx200jo.y(profile))
			{
				return;
			}
			// The PAdES.BASELINE-B/-T and BR.AD_RB/RT profile names turn off automatic revocation
			// collection, overriding autoCollectRevocationInfo.
			if (SBStrUtils.__Global.StringEquals(profile, "PAdES.BASELINE-B", true) || 
				SBStrUtils.__Global.StringEquals(profile, "PAdES.BASELINE-T", true) || 
				SBStrUtils.__Global.StringEquals(profile, "BR.AD_RB_v1_0", true) || 
				SBStrUtils.__Global.StringEquals(profile, "BR.AD_RB_v1_1", true) || 
				SBStrUtils.__Global.StringEquals(profile, "BR.AD_RT_v1_0", true) || 
				SBStrUtils.__Global.StringEquals(profile, "BR.AD_RT_v1_1", true))
			{
				handler.AutoCollectRevocationInfo = false;
			}
			// The remaining rules apply only when the level left the type basic, so levels 1 to 4
			// are neither upgraded nor given a default timestamp here. For example, level 0 with
			// BR.AD_RT_v1_1 becomes enhanced with HandleBeforeSign attached, and gets the built-in
			// service when no server is configured.
			if (handler.PAdESSignatureType == SBPAdES.TSBPAdESSignatureType.pastBasic)
			{
				if (SBStrUtils.__Global.StringEquals(profile, "PAdES.BASELINE-B", true) || 
					SBStrUtils.__Global.StringEquals(profile, "PAdES.BASELINE-T", true) || 
					SBStrUtils.__Global.StringEquals(profile, "BR.AD_RB_v1_0", true) || 
					SBStrUtils.__Global.StringEquals(profile, "BR.AD_RB_v1_1", true) || 
					SBStrUtils.__Global.StringEquals(profile, "BR.AD_RT_v1_0", true) || 
					SBStrUtils.__Global.StringEquals(profile, "BR.AD_RT_v1_1", true) || 
					SBStrUtils.__Global.StringEquals(profile, "BR.AD_RC_v1_1", true) || 
					SBStrUtils.__Global.StringEquals(profile, "BR.AD_RC_v1_2", true) || 
					SBStrUtils.__Global.StringEquals(profile, "BR.AD_RA_v1_1", true) || 
					SBStrUtils.__Global.StringEquals(profile, "BR.AD_RA_v1_2", true))
				{
					handler.PAdESSignatureType = SBPAdES.TSBPAdESSignatureType.pastEnhanced;
					handler.OnBeforeSign += new SBPAdES.TSBPDFBeforeSignEvent(
						this.HandleBeforeSign
						);
				}
				// Timestamp-bearing profiles with no configured server fall back to a hard-coded
				// HTTPS timestamp service, using the signature's hash algorithm.
				if ((sbx200jo.y(timestampServer)) && 
					(
					(SBStrUtils.__Global.StringEquals(profile, "PAdES.BASELINE-T", true)) || 
					(SBStrUtils.__Global.StringEquals(profile, "BR.AD_RT_v1_0", true)) || 
					(SBStrUtils.__Global.StringEquals(profile, "BR.AD_RT_v1_1", true)) || 
					(SBStrUtils.__Global.StringEquals(profile, "BR.AD_RC_v1_1", true)) || 
					(SBStrUtils.__Global.StringEquals(profile, "BR.AD_RC_v1_2", true)) || 
					(SBStrUtils.__Global.StringEquals(profile, "BR.AD_RA_v1_1", true)) || 
					(SBStrUtils.__Global.StringEquals(profile, "BR.AD_RA_v1_2", true))
					))
				{
					httpTspClient.URL = "https://freetsa.org/tsr";
					httpTspClient.HashAlgorithm = sbx200kj.e(self.Signature.HashAlgorithm);
					handler.TSPClient = httpTspClient;
					settings.ConnectionInfo.ah();
					settings.b(httpClient);
					am(httpClient);
				}
				// The RA profiles also force complete chain validation.
				if ((SBStrUtils.__Global.StringEquals(profile, "BR.AD_RA_v1_1", true)) || 
					(SBStrUtils.__Global.StringEquals(profile, "BR.AD_RA_v1_2", true)) )
				{
					handler.ForceCompleteChainValidation = true;
				}
			}
		}

		/// <summary>
		/// Fills the first signer's signature policy from a fixed table when the profile is one of
		/// the BR.AD_R names. HandleBeforeSign calls this only when PolicyID is empty. Each known
		/// name maps to one policy identifier, policy document location and hash, all passed to
		/// ApplyPolicy. Other profiles, including the PAdES baseline names and unlisted BR.AD_R
		/// variants, add nothing.
		/// </summary>
		protected void ApplyProfilePolicy(SBCMS.TElSignedCMSMessage message)
		{
			// context is filled before the early return. It only carries the message and this
			// instance into the static ApplyPolicy.
			PolicyContext context = default(PolicyContext);
			context.Message = message;
			context.Owner = this;
			if (sbx200jo.y(profile))
			{
				return;
			}
			if (SBStrUtils.__Global.StringStartsWith(profile, "BR.AD_R", true))
			{
				if (SBStrUtils.__Global.StringEquals(profile, "BR.AD_RB_v1_0", true))
				{
					sbx200ee.ApplyPolicy(
						ref context, 
						"2.16.76.1.7.1.11.1", 
						"http://politicas.icpbrasil.gov.br/PA_PAdES_AD_RB_v1_0.der", 
						"501D69B4B71FC6E57323C2C74131A9C8C62409BE378BA788DC288555611B9E58"
						);
				}
				else if (SBStrUtils.__Global.StringEquals(profile, "BR.AD_RB_v1_1", true))
				{
					sbx200ee.ApplyPolicy(
						ref context, 
						"2.16.76.1.7.1.11.1.1", 
						"http://politicas.icpbrasil.gov.br/PA_PAdES_AD_RB_v1_1.der", 
						"44FC5816EB2D705D8C8F022A7F93B3FB49EDFAE1A7B9149EF6FAB833E9BB63F8"
						);
				}
				else if (SBStrUtils.__Global.StringEquals(profile, "BR.AD_RT_v1_0", true))
				{
					sbx200ee.ApplyPolicy(
						ref context, 
						"2.16.76.1.7.1.12.1", 
						"http://politicas.icpbrasil.gov.br/PA_PAdES_AD_RT_v1_0.der", 
						"CEFBBA0147077BD216EB04D2B25C56C3D4AC60DBBE08CDD697D2DCD0029B56E8"
						);
				}
				else if (SBStrUtils.__Global.StringEquals(profile, "BR.AD_RT_v1_1", true))
				{
					sbx200ee.ApplyPolicy(
						ref context, 
						"2.16.76.1.7.1.12.1.1", 
						"http://politicas.icpbrasil.gov.br/PA_PAdES_AD_RT_v1_1.der", 
						"FA1D44E76AD91E2F6CD471B6987E9C0F1C70D4B70DA0956E7BECF4DC792C0C1F"
						);
				}
				else if (SBStrUtils.__Global.StringEquals(profile, "BR.AD_RC_v1_1", true))
				{
					sbx200ee.ApplyPolicy(
						ref context, 
						"2.16.76.1.7.1.13.1.1", 
						"http://politicas.icpbrasil.gov.br/PA_PAdES_AD_RC_v1_1.der", 
						"3FE5E1EEEA9F6723568DC9E2C313C0E19C817FAA923AB29B52EA76D1FB53027C"
						);
				}
				else if (SBStrUtils.__Global.StringEquals(profile, "BR.AD_RC_v1_2", true))
				{
					sbx200ee.ApplyPolicy(
						ref context, 
						"2.16.76.1.7.1.13.1.2", 
						"http://politicas.icpbrasil.gov.br/PA_PAdES_AD_RC_v1_2.der", 
						"9F743696B821E535252C17DF754CD9379FD2D3B6870179248C64A5C80604399D"
						);
				}
				else if (SBStrUtils.__Global.StringEquals(profile, "BR.AD_RA_v1_1", true))
				{
					sbx200ee.ApplyPolicy(
						ref context, 
						"2.16.76.1.7.1.14.1.1", 
						"http://politicas.icpbrasil.gov.br/PA_PAdES_AD_RA_v1_1.der", 
						"2AC50C5BE4CCDDE5C240A4A304F7021642841642AA0ED8B403E6C518DD9D81B6"
						);
				}
				else if (SBStrUtils.__Global.StringEquals(profile, "BR.AD_RA_v1_2", true))
				{
					sbx200ee.ApplyPolicy(
						ref context, 
						"2.16.76.1.7.1.14.1.2", 
						"http://politicas.icpbrasil.gov.br/PA_PAdES_AD_RA_v1_2.der", 
						"1F1B8E74BE9626BC1702D40CE1C126EB1C9CAF7BADE6B1FD779C8F60E733DD7C"
						);
				}
			}
		}

		protected void HandleRefreshBackgroundData(object sender)
		{
		}

		/// <summary>
		/// Receives each certificate validator the handler builds. settings.a and then
		/// CertValidatorTuner.a receive it before the named hooks see the validator and the
		/// certificate.
		/// </summary>
		protected void HandleCertValidatorPrepared(object sender, ref SBCertValidator.TElX509CertificateValidator validator, SBX509.TElX509Certificate certificate)
		{
			sbx200ee self = this;
			settings.a(validator);
			settings.CertValidatorTuner.a(validator);
			self.a(0, "PDFSigner.AfterCertValidatorPrepared.CertValidator", validator);
			self.a(0, "PDFSigner.AfterCertValidatorPrepared.Certificate", certificate);
		}

		/// <summary>
		/// Each finished validation appends the validator's log text to signature.cof, while cod
		/// and coe take that run's validity and reason. After several validations the log holds all
		/// of them, but validity and reason reflect only the last. OpenDocument resets all three at
		/// the start of a run.
		/// </summary>
		protected void HandleCertValidatorFinished(object sender, SBCertValidator.TElX509CertificateValidator validator, SBX509.TElX509Certificate certificate, SBX509.TSBCertificateValidity validity, int reason)
		{
			sbx200ee self = this;
			self.a(0, "PDFSigner.BeforCertValidatorFinished.CertValidator", validator);
			self.a(0, "PDFSigner.BeforCertValidatorFinished.Certificate", certificate);
			signature.cof = (signature.cof + validator.InternalLogger.Log.Text);
			signature.cod = validity;
			signature.coe = reason;
			settings.CertValidatorTuner.b(validator);
		}

		/// <summary>
		/// Adds CMS attributes to the first signer just before signing. It writes an explicit
		/// signature policy when PolicyID is set, otherwise the profile's policy through
		/// ApplyProfilePolicy, and then the commitment types. Both attributes are marked included
		/// and signed.
		/// </summary>
		protected void HandleBeforeSign(object sender, SBCMS.TElSignedCMSMessage message)
		{
			sbx200ee self = this;
			string policyID = signature.PolicyID;
			int policyIDLength;
			if (policyID != null)
			{
				policyIDLength = policyID.Length;
			}
			else
			{
				policyIDLength = 0;
			}
			if (policyIDLength > 0)
			{
				message[0].SignaturePolicy.Included = true;
				message[0].SignaturePolicy.Signed = true;
				message[0].SignaturePolicy.PolicyIdentifier = SBStrUtils.__Global.StrToOID(signature.PolicyID);
				// The policy hash algorithm name goes through sbx200kj.e and the hash text through
				// sbx200jo.e before being stored.
				message[0].SignaturePolicy.PolicyHash.HashAlgorithm = sbx200kj.e(signature.PolicyHashAlgorithm);
				message[0].SignaturePolicy.PolicyHash.HashValue = sbx200jo.e(signature.PolicyHash);
				string uri = policyURI;
				int uriLength;
				if (uri != null)
				{
					uriLength = uri.Length;
				}
				else
				{
					uriLength = 0;
				}
				// A URI qualifier is added only when policyURI has characters.
				if (uriLength > 0)
				{
					int qualifier = message[0].SignaturePolicy.AddQualifier();
					message[0].SignaturePolicy[qualifier].QualifierType = SBCMS.TSBSigPolicyQualifierType.spqtURI;
					message[0].SignaturePolicy[qualifier].URI = policyURI;
				}
				string organization = policyUNOrganization;
				int organizationLength;
				if (organization != null)
				{
					organizationLength = organization.Length;
				}
				else
				{
					organizationLength = 0;
				}
				bool hasUserNotice;
				// A user-notice qualifier is added when either the organization or the explicit
				// text is non-empty, and notice numbers are appended in array order. For example,
				// an empty organization, set text and numbers [1,2] give one user-notice qualifier
				// with numbers 1 then 2.
				if (organizationLength > 0)
				{
					hasUserNotice = true;
				}
				else
				{
					string explicitText = policyExplicitText;
					int explicitTextLength;
					if (explicitText != null)
					{
						explicitTextLength = explicitText.Length;
					}
					else
					{
						explicitTextLength = 0;
					}
					hasUserNotice = explicitTextLength > 0;
				}
				if (hasUserNotice)
				{
					int qualifier = message[0].SignaturePolicy.AddQualifier();
					message[0].SignaturePolicy[qualifier].QualifierType = SBCMS.TSBSigPolicyQualifierType.spqtUserNotice;
					message[0].SignaturePolicy[qualifier].ExplicitText = policyExplicitText;
					message[0].SignaturePolicy[qualifier].Organization = policyUNOrganization;
					int[] numbers = policyUNNumbers;
					int numberCount;
					if (numbers != null)
					{
						numberCount = ((System.Array) numbers).Length;
					}
					else
					{
						numberCount = 0;
					}
					int noticeIndex;
					int last = numberCount - 1;
					for (int i = 0; i <= last; i++)
					{
						noticeIndex = message[0].SignaturePolicy[qualifier].AddNoticeNumber();
						message[0].SignaturePolicy[qualifier][noticeIndex] = policyUNNumbers[i];
					}
				}
			}
			else
			{
				self.ApplyProfilePolicy(message);
			}
			string commitmentList = commitments;
			int commitmentListLength;
			if (commitmentList != null)
			{
				commitmentListLength = commitmentList.Length;
			}
			else
			{
				commitmentListLength = 0;
			}
			if (commitmentListLength > 0)
			{
				message[0].CommitmentTypeIndication.Included = true;
				message[0].CommitmentTypeIndication.Signed = true;
				// commitments is split on commas. Each item equal to one of the six known names
				// sets its flag, and any other item is passed to StrToOID as a custom identifier.
				// For example, "ProofOfOrigin,1.2.3" sets ProofOfOrigin and adds the identifier
				// 1.2.3.
				string[] items = SBStrUtils.__Global.StringSplit(commitments, ',', true);
				if (items != null)
				{
					for (int i = 0; i < items.Length; i++)
					{
						if (SBStrUtils.__Global.StringEquals(items[i], "ProofOfOrigin"))
						{
							message[0].CommitmentTypeIndication.ProofOfOrigin = true;
						}
						else if (SBStrUtils.__Global.StringEquals(items[i], "ProofOfReceipt"))
						{
							message[0].CommitmentTypeIndication.ProofOfReceipt = true;
						}
						else if (SBStrUtils.__Global.StringEquals(items[i], "ProofOfDelivery"))
						{
							message[0].CommitmentTypeIndication.ProofOfDelivery = true;
						}
						else if (SBStrUtils.__Global.StringEquals(items[i], "ProofOfSender"))
						{
							message[0].CommitmentTypeIndication.ProofOfSender = true;
						}
						else if (SBStrUtils.__Global.StringEquals(items[i], "ProofOfApproval"))
						{
							message[0].CommitmentTypeIndication.ProofOfApproval = true;
						}
						else if (SBStrUtils.__Global.StringEquals(items[i], "ProofOfCreation"))
						{
							message[0].CommitmentTypeIndication.ProofOfCreation = true;
						}
						else
						{
							message[0].CommitmentTypeIndication.CustomIdentifiers.Add(SBStrUtils.__Global.StrToOID(items[i]));
						}
					}
				}
			}
		}

		/// <summary>
		/// Remote-signing callback. A sender that is not the PAdES handler is passed on as null, so
		/// RequestExternalSignature sends empty hash-algorithm and scheme parameters. The returned
		/// bytes become signedData.
		/// </summary>
		protected void HandleRemoteSign(object sender, byte[] hash, ref byte[] signedData)
		{
			sbx200ee self = this;
			SBPAdES.TElPDFAdvancedPublicKeySecurityHandler handler;
			if (sender is SBPAdES.TElPDFAdvancedPublicKeySecurityHandler)
			{
				handler = sender as SBPAdES.TElPDFAdvancedPublicKeySecurityHandler;
			}
			else
			{
				handler = null;
			}
			signedData = self.RequestExternalSignature(handler, hash);
		}

		/// <summary>
		/// Answers file-TSP requests through the owner. The request bytes are encoded by sbx200jo.b
		/// and sent in a TimestampRequest notification. The response is read from timestampResponse
		/// after the notification returns, so it must be set through cc (TimestampResponse) during
		/// that call.
		/// </summary>
		protected void HandleTimestampNeeded(object sender, System.IO.Stream request, System.IO.Stream response, ref bool success)
		{
			byte[] requestBytes = null;
			// success starts false and becomes true only after the response is written. An empty
			// response, or any exception while decoding or writing, leaves it false.
			success = false;
			// The whole request stream is read from position 0 in a single Read call sized to its
			// Length.
			SBUtils.__Global.SetLength(ref requestBytes, (int) request.Length);
			request.Position = 0;
			request.Read(requestBytes, 0, requestBytes != null?((System.Array) requestBytes).Length:0);
			byte[] responseBytes;
			string requestText = sbx200jo.b(requestBytes, 0, requestBytes != null?((System.Array) requestBytes).Length:0);
			// Cleared before the notification, so an answer to an earlier request is never reused.
			timestampResponse = "";
			if (owner != null)
			{
				owner.FireNotification("TimestampRequest", requestText);
			}
			string responseText = timestampResponse;
			int responseLength;
			if (responseText != null)
			{
				responseLength = responseText.Length;
			}
			else
			{
				responseLength = 0;
			}
			if (responseLength > 0)
			{
				try
				{
					responseBytes = sbx200jo.e(timestampResponse);
					response.Write(responseBytes, 0, responseBytes != null?((System.Array) responseBytes).Length:0);
					success = true;
				}
				catch (Exception)
				{
				}
			}
		}

		/// <summary>
		/// Lets the owner decide whether the widget is prepared. prepare is copied into
		/// lastSignatureWidget, the SignatureWidgetPrepare notification can change it through cc,
		/// and the value is copied back. signature.SignatureName is updated first, so the
		/// notification handler reads the current widget's name. SetupWidget then reapplies the
		/// appearance settings.
		/// </summary>
		protected void HandlePrepareSignatureWidget(object sender, SBPDF.TElPDFSignature pdfSignature, ref bool prepare)
		{
			sbx200ee self = this;
			signature.SignatureName = pdfSignature.SignatureName;
			lastSignatureWidget = prepare;
			if (owner != null)
			{
				owner.FireNotification("SignatureWidgetPrepare", "");
			}
			prepare = lastSignatureWidget;
			self.SetupWidget(pdfSignature);
			self.a(0, "PDFSigner.SignatureWidgetPrepare.PdfSignature", pdfSignature);
		}

		/// <summary>
		/// Forwards TLS certificate checks from settings to the owner; with no owner, accept is
		/// left as the caller filled it.
		/// </summary>
		protected void HandleTLSCertValidate(string serverHost, string serverIP, bool[] accept)
		{
			if (owner != null)
			{
				owner.FireTLSCertValidate(serverHost, serverIP, accept);
			}
		}

		/// <summary>
		/// Forwards decryption-info requests to the owner, which can fill the flag array.
		/// </summary>
		protected override void a6(bool[] A_0)
		{
			if (owner != null)
			{
				owner.FireDecryptionInfoNeeded(A_0);
			}
		}

		/// <summary>
		/// Forwards recipient details found while decrypting to the owner unchanged.
		/// </summary>
		protected override void a7(string A_0, byte[] A_1, byte[] A_2, bool A_3)
		{
			if (owner != null)
			{
				owner.FireRecipientFound(A_0, A_1, A_2, A_3);
			}
		}

		/// <summary>
		/// Builds the request for the owner's ExternalSign event and converts the answer to bytes.
		/// Without an owner it returns the value from sbx200jo.h() unchanged, and any exception
		/// resets result to sbx200jo.h() as well.
		/// </summary>
		protected byte[] RequestExternalSignature(SBPAdES.TElPDFAdvancedPublicKeySecurityHandler handler, byte[] data)
		{
			string[] signedValue = null;
			SBX509.TElX509Certificate certificate = null;
			string signParams = "";
			string hashAlgorithm = "";
			string dataText = "";
			int certIndex = 0;
			byte[] result = sbx200jo.h();
			if (owner == null)
			{
				return result;
			}
			try
			{
				signParams = "";
				hashAlgorithm = "";
				if (handler != null)
				{
					hashAlgorithm = sbx200kj.d(handler.HashAlgorithm);
					// ExternalHashCalculation true sends InputIsHash=0; false sends InputIsHash=1.
					if (handler.RemoteSigningParams.ExternalHashCalculation)
					{
						signParams = "InputIsHash=0";
					}
					else
					{
						signParams = "InputIsHash=1";
					}
					// Scheme parameters are added only for PKCS#1 remote signatures; CMS requests
					// carry just the InputIsHash entry.
					if (handler.RemoteSigningParams.SignatureType == SBPublicKeyCrypto.TSBRemoteSignatureType.rstPKCS1)
					{
						if (handler.UsePSS)
						{
							signParams = signParams + ";Scheme=PSS";
							// A CertificateIndex of 0 or below uses certificate 0. An index past
							// the end of CertStorage gives a null certificate to sbx200kj.a. For
							// example, index 2 with three stored certificates selects the third.
							if (handler.RemoteSigningParams.CertificateIndex > 0)
							{
								certIndex = handler.RemoteSigningParams.CertificateIndex;
							}
							else
							{
								certIndex = 0;
							}
							if ((certIndex >= 0) && 
								(handler.CertStorage != null) && 
								(handler.CertStorage.Count > certIndex) )
							{
								certificate = handler.CertStorage[certIndex];
							}
							else
							{
								certificate = null;
							}
							signParams = signParams + sbx200kj.a(certificate);
						}
						else
						{
							signParams = signParams + ";Scheme=PKCS1";
						}
					}
				}
				// Modes 3 and 4 wrap the outgoing data and unwrap the answer through sbx200kj.a
				// with externalCrypto; other modes pass the encoded data and answer directly.
				if ((externalCrypto.Mode == 3) || 
					(externalCrypto.Mode == 4) )
				{
					dataText = sbx200kj.a(externalCrypto, "", hashAlgorithm, signParams, sbx200jo.b(data, 0, data != null?((System.Array) data).Length:0));
				}
				else
				{
					dataText = sbx200jo.b(data, 0, data != null?((System.Array) data).Length:0);
				}
				// signedValue is an array handed to FireExternalSign; its contents are read back
				// through sbx200jo.a after the event returns.
				signedValue = sbx200jo.p("");
				owner.FireExternalSign("", hashAlgorithm, signParams, dataText, signedValue);
				if ((externalCrypto.Mode == 3) || 
					(externalCrypto.Mode == 4) )
				{
					result = sbx200jo.e(sbx200kj.a(externalCrypto, sbx200jo.a(signedValue)));
				}
				else
				{
					result = sbx200jo.e(sbx200jo.a(signedValue));
				}
			}
			catch (Exception)
			{
				result = sbx200jo.h();
			}
			return result;
		}

		/// <summary>
		/// Builds a composite font with a CIDFontType2 descendant from a TrueType file and
		/// registers all four font objects with the widget. Metrics come from the .ufm file when
		/// sbx200jo.m accepts its path; FreeSerif otherwise uses built-in values plus .w and .ctg
		/// files; anything else keeps only the font file and descriptor defaults. A non-empty
		/// directory gains a trailing path separator when it lacks one, so fonts and MyFont become
		/// fonts/MyFont.ttf where the separator is a slash.
		/// </summary>
		protected void LoadFont(string directory, string name, SBPDF.TElPDFSignatureWidgetProps widgetProps)
		{
			SBPDF.TElPDFCompositeFont compositeFont = new SBPDF.TElPDFCompositeFont();
			SBPDF.TElPDFCIDFont cidFont = new SBPDF.TElPDFCIDFont();
			SBPDF.TElPDFCIDFontDescriptor descriptor = new SBPDF.TElPDFCIDFontDescriptor();
			SBPDF.TElPDFCIDSystemInfo systemInfo = new SBPDF.TElPDFCIDSystemInfo();
			System.Globalization.NumberFormatInfo numberFormat = null;
			System.IO.StreamReader reader = null;
			string[] parts = null;
			int code = 0;
			int glyph = 0;
			string path = "";
			byte[] fileData = null;
			byte[] cidToGidMap = null;
			int spacePos = 0;
			int rangeStart = 0;
			int rangeEnd = 0;
			int width = 0;
			if (directory != null && directory.Length > 0)
			{
				path = directory;
				if (!SBStrUtils.__Global.StringEndsWith(
					path, 
					new string(SBStrUtils.__Global.GetPathSeparator(), 1)
					))
				{
					path = (path + new string(SBStrUtils.__Global.GetPathSeparator(), 1));
				}
			}
			else
			{
				path = "";
			}
			fileData = sbx200ki.a(path + name + ".ttf");
			descriptor.FontFile2 = fileData;
			if (sbx200jo.m(path + name + ".ufm"))
			{
				// 131072 bytes give a two-byte glyph id slot to each of 65536 character codes.
				SBUtils.__Global.SetLength(ref cidToGidMap, 131072);
				// 32 is the PDF nonsymbolic flag; italic fonts add 64 and fixed-pitch fonts add 1
				// further down.
				descriptor.Flags = 32;
				numberFormat = new System.Globalization.NumberFormatInfo();
				// A fixed dot separator keeps ItalicAngle parsing independent of the current
				// culture. The int.Parse calls use the current culture.
				numberFormat.NumberDecimalSeparator = ".";
				reader = new System.IO.StreamReader(path + name + ".ufm");
				string line;
				while ((line = reader.ReadLine()) != null)
				{
					line = line.Trim();
					if (line == "")
					{
					}
					else
					{
						// Tokens are split on single spaces, so runs of spaces produce empty
						// tokens and shift every position read below.
						parts = line.Split(new char[]{ ' ' });
						if (parts.Length < 2)
						{
							continue;
						}
						// U lines need at least 11 tokens: token 1 is the code, 4 the width, 7 the
						// glyph name and 10 the glyph id.
						if (parts[0] == "U")
						{
							if (parts.Length < 11)
							{
								continue;
							}
							code = int.Parse(parts[1]);
							width = int.Parse(parts[4]);
							if (code >= 0)
							{
								glyph = int.Parse(parts[10]);
								// Only codes 0 to 65534 with a positive glyph id enter the map and
								// the width table. The id is stored big-endian, so code 65 with
								// glyph 300 writes 1 at byte 130 and 44 at byte 131.
								if (code >= 0 && 
									code < 65535 && 
									glyph > 0)
								{
									cidToGidMap[code * 2] = (byte) (glyph >> 8);
									cidToGidMap[code * 2 + 1] = (byte) (glyph & 255);
									cidFont.W.Add(code, width);
								}
								// Code 88 supplies XHeight from token 13 when that token exists.
								if (parts.Length > 13 && 
									code == 88)
								{
									descriptor.XHeight = int.Parse(parts[13]);
								}
							}
							// The first .notdef width becomes MissingWidth; later ones are ignored
							// once it is non-zero.
							if (parts[7] == ".notdef" && 
								descriptor.MissingWidth == 0)
							{
								descriptor.MissingWidth = width;
							}
						}
						else
						{
							if (parts[0] == "FontName")
							{
								descriptor.FontName = parts[1];
							}
							else if (parts[0] == "Weight")
							{
								// Weight sets StemV only while it is still 0: bold or black gives
								// 120, anything else 70. A later StdVW line overwrites it in any
								// case.
								if (descriptor.StemV == 0)
								{
									line = parts[1].ToLower();
									if ((line == "bold") || 
										(line == "black") )
									{
										descriptor.StemV = 120;
									}
									else
									{
										descriptor.StemV = 70;
									}
								}
							}
							else if (parts[0] == "ItalicAngle")
							{
								descriptor.ItalicAngle = (int) double.Parse(parts[1], numberFormat);
								if (descriptor.ItalicAngle != 0)
								{
									descriptor.Flags = descriptor.Flags | 64;
								}
							}
							else if (parts[0] == "Ascender")
							{
								descriptor.Ascent = int.Parse(parts[1]);
								// CapHeight defaults to the ascender until a CapHeight line sets
								// it explicitly.
								if (descriptor.CapHeight == 0)
								{
									descriptor.CapHeight = descriptor.Ascent;
								}
							}
							else if (parts[0] == "Descender")
							{
								descriptor.Descent = int.Parse(parts[1]);
							}
							else if (parts[0] == "IsFixedPitch")
							{
								if (parts[1] == "true")
								{
									descriptor.Flags = descriptor.Flags | 1;
								}
							}
							else if (parts[0] == "FontBBox")
							{
								if (parts.Length < 5)
								{
									continue;
								}
								descriptor.FontBBoxX1 = int.Parse(parts[1]);
								descriptor.FontBBoxY1 = int.Parse(parts[2]);
								descriptor.FontBBoxX2 = int.Parse(parts[3]);
								descriptor.FontBBoxY2 = int.Parse(parts[4]);
							}
							else if (parts[0] == "CapHeight")
							{
								descriptor.CapHeight = int.Parse(parts[1]);
							}
							else if (parts[0] == "StdVW")
							{
								descriptor.StemV = int.Parse(parts[1]);
							}
						}
					}
				}
				reader.Close();
				// When no .notdef width was found, MissingWidth falls back to 600.
				if (descriptor.MissingWidth == 0)
				{
					descriptor.MissingWidth = 600;
				}
				cidFont.CIDToGIDMapData = cidToGidMap;
			}
			else if (name == "FreeSerif")
			{
				// FreeSerif without a .ufm file uses fixed metrics; only its widths and glyph map
				// come from files.
				descriptor.FontName = name;
				descriptor.Ascent = 1166;
				descriptor.Descent = -446;
				descriptor.CapHeight = 1166;
				descriptor.Flags = 32;
				descriptor.FontBBoxX1 = -672;
				descriptor.FontBBoxY1 = -446;
				descriptor.FontBBoxX2 = 1588;
				descriptor.FontBBoxY2 = 1166;
				descriptor.ItalicAngle = 0;
				descriptor.StemV = 70;
				descriptor.MissingWidth = 700;
				cidFont.DW = 700;
				reader = new System.IO.StreamReader(path + name + ".w");
				string line;
				while ((line = reader.ReadLine()) != null)
				{
					line = line.Trim();
					if (line == "")
					{
					}
					else
					{
						// Each .w line is either "start end width", added as a range, or "code
						// width" for a single code. A line without a space is skipped. For
						// example, "32 126 500" gives codes 32 to 126 a width of 500.
						spacePos = line.IndexOf(' ');
						if (spacePos >= 0)
						{
							rangeStart = int.Parse(line.Substring(0, spacePos));
							line = line.Substring(spacePos + 1).Trim();
							spacePos = line.IndexOf(' ');
							if (spacePos >= 0)
							{
								rangeEnd = int.Parse(line.Substring(0, spacePos));
								width = int.Parse(line.Substring(spacePos + 1));
								cidFont.W.AddRange(rangeStart, rangeEnd, width);
							}
							else
							{
								width = int.Parse(line);
								cidFont.W.Add(rangeStart, width);
							}
						}
					}
				}
				reader.Close();
				fileData = sbx200ki.a(path + name + ".ctg");
				cidFont.CIDToGIDMapData = fileData;
			}
			compositeFont.BaseFont = descriptor.FontName;
			compositeFont.Encoding = "Identity-H";
			// Every custom font uses the resource name T1_0.
			compositeFont.ResourceName = "T1_0";
			// The ToUnicode CMap maps every two-byte code from 0000 to FFFF onto the same Unicode
			// value, matching the identity encoding set above.
			compositeFont.ToUnicode = SBUtils.__Global.BytesOfString(
				"%!PS-Adobe-3.0 Resource-CMap\r\n%%BeginResource: CMap " + name + "-Map-Name\r\n%%Title: (" + name + "-Map-Name Adobe UCS 0)\r\n%%Version: 1\r\n/CIDInit /ProcSet findresource begin\r\n12 dict begin\r\nbegincmap\r\n/CIDSystemInfo 3 dict dup begin\r\n/Registry (Adobe) def\r\n/Ordering (UCS) def\r\n/Supplement 0 def\r\nend def\r\n/CMapName /" + name + "-Map-Name def\r\n/CMapVersion 1 def\r\n/CMapType 0 def\r\n/WMode 0 def\r\n1 begincodespacerange\r\n<0000> <FFFF>\r\nendcodespacerange\r\n1 beginbfrange\r\n<0000> <FFFF> <0000>\r\nendbfrange\r\nendcmap\r\nCMapName currentdict /CMap defineresource pop\r\nend\r\nend\r\n%%EndResource\r\n%%EOF"
				);
			compositeFont.DescendantFonts = cidFont;
			systemInfo.Registry = "Adobe";
			systemInfo.Ordering = "UCS";
			cidFont.Subtype = "CIDFontType2";
			cidFont.BaseFont = descriptor.FontName;
			cidFont.CIDSystemInfo = systemInfo;
			cidFont.FontDescriptor = descriptor;
			// Both fonts go in through AddFont, and the system info and descriptor through
			// AddFontObject.
			widgetProps.AddFont(compositeFont);
			widgetProps.AddFont(cidFont);
			widgetProps.AddFontObject(systemInfo);
			widgetProps.AddFontObject(descriptor);
		}

		/// <summary>
		/// Center is reported as "center"; any other position as the two offsets joined by a space,
		/// the format SetBackgroundPosition reads back.
		/// </summary>
		protected string GetBackgroundPosition()
		{
			string result = "";
			if (backgroundPosition == SBPDF.TSBPDFWidgetBackgroundPosition.pbpCenter)
			{
				result = "center";
			}
			else
			{
				result = sbx200ee.ob.a.a(backgroundOffsetX) + " " + sbx200ee.ob.a.a(backgroundOffsetY);
			}
			return result;
		}

		/// <summary>
		/// After sbx200jo.v and sbx200jo.f process the value, a string flagged by sbx200jo.y, or
		/// center or centre in any case, selects center. Otherwise exactly two space-separated
		/// parts are required, and any other count goes to sbx200jo.b with code 1048580. For
		/// example, "10 -5" sets offsets 10 and -5 with a custom position.
		/// </summary>
		protected void SetBackgroundPosition(string value)
		{
			string[] parts = null;
			string normalized = sbx200jo.f(sbx200jo.v(value));
			if ((sbx200jo.y(normalized)) || 
				(SBStrUtils.__Global.StringEquals(normalized, "center", true)) || 
				(SBStrUtils.__Global.StringEquals(normalized, "centre", true)) )
			{
				backgroundPosition = SBPDF.TSBPDFWidgetBackgroundPosition.pbpCenter;
				return;
			}
			parts = SBStrUtils.__Global.StringSplit(normalized, ' ', true);
			if ((parts != null ? parts.Length : 0) != 2)
			{
				sbx200jo.b(1048580, "Invalid value");
			}
			backgroundOffsetX = sbx200ee.ob.a.a(parts[0], 0d);
			backgroundOffsetY = sbx200ee.ob.a.a(parts[1], 0d);
			backgroundPosition = SBPDF.TSBPDFWidgetBackgroundPosition.pbpCustom;
		}

		/// <summary>
		/// Unknown and default anchors are both reported as "default".
		/// </summary>
		protected string GetPositionAnchor()
		{
			string result = "";
			if (positionAnchor == SBPDF.TSBPDFWidgetPositionAnchor.ppaBottomLeft)
			{
				result = "bottom-left";
			}
			else if (positionAnchor == SBPDF.TSBPDFWidgetPositionAnchor.ppaBottomRight)
			{
				result = "bottom-right";
			}
			else if (positionAnchor == SBPDF.TSBPDFWidgetPositionAnchor.ppaTopLeft)
			{
				result = "top-left";
			}
			else if (positionAnchor == SBPDF.TSBPDFWidgetPositionAnchor.ppaTopRight)
			{
				result = "top-right";
			}
			else if (positionAnchor == SBPDF.TSBPDFWidgetPositionAnchor.ppaCenter)
			{
				result = "center";
			}
			else
			{
				result = "default";
			}
			return result;
		}

		/// <summary>
		/// Accepts default, center or centre, and the four corner names, case-insensitively.
		/// Anything else goes to sbx200jo.b with code 1048580 and leaves positionAnchor unchanged.
		/// </summary>
		protected void SetPositionAnchor(string value)
		{
			string normalized = sbx200jo.f(sbx200jo.v(value));
			if ((sbx200jo.y(normalized)) || 
				(SBStrUtils.__Global.StringEquals(normalized, "default", true)) )
			{
				positionAnchor = SBPDF.TSBPDFWidgetPositionAnchor.ppaDefault;
			}
			else if ((SBStrUtils.__Global.StringEquals(normalized, "center", true)) || 
				(SBStrUtils.__Global.StringEquals(normalized, "centre", true)) )
			{
				positionAnchor = SBPDF.TSBPDFWidgetPositionAnchor.ppaCenter;
			}
			else if (SBStrUtils.__Global.StringEquals(normalized, "bottom-left", true))
			{
				positionAnchor = SBPDF.TSBPDFWidgetPositionAnchor.ppaBottomLeft;
			}
			else if (SBStrUtils.__Global.StringEquals(normalized, "bottom-right", true))
			{
				positionAnchor = SBPDF.TSBPDFWidgetPositionAnchor.ppaBottomRight;
			}
			else if (SBStrUtils.__Global.StringEquals(normalized, "top-left", true))
			{
				positionAnchor = SBPDF.TSBPDFWidgetPositionAnchor.ppaTopLeft;
			}
			else if (SBStrUtils.__Global.StringEquals(normalized, "top-right", true))
			{
				positionAnchor = SBPDF.TSBPDFWidgetPositionAnchor.ppaTopRight;
			}
			else
			{
				sbx200jo.b(1048580, "Invalid value");
			}
		}

		/// <summary>
		/// Configures a TSP client before use. The TSP clients are reused across runs, so fields
		/// left unset here keep the values from earlier runs.
		/// </summary>
		protected void SetupTSPClient(SBTSPClient.TElCustomTSPClient client)
		{
			sbx200ee self = this;
			string hashAlgorithm = tspHashAlgorithm;
			int hashAlgorithmLength;
			if (hashAlgorithm != null)
			{
				hashAlgorithmLength = hashAlgorithm.Length;
			}
			else
			{
				hashAlgorithmLength = 0;
			}
			// A non-empty tspHashAlgorithm overrides the signature's hash algorithm for timestamp
			// requests.
			if (hashAlgorithmLength == 0)
			{
				client.HashAlgorithm = sbx200kj.e(self.Signature.HashAlgorithm);
			}
			else
			{
				client.HashAlgorithm = sbx200kj.e(tspHashAlgorithm);
			}
			string reqPolicy = tspReqPolicy;
			int reqPolicyLength;
			if (reqPolicy != null)
			{
				reqPolicyLength = reqPolicy.Length;
			}
			else
			{
				reqPolicyLength = 0;
			}
			// The request policy is set only when tspReqPolicy is non-empty; otherwise the client
			// keeps its previous ReqPolicy.
			if (reqPolicyLength > 0)
			{
				client.ReqPolicy = SBStrUtils.__Global.StrToOID(tspReqPolicy);
			}
		}

		/// <summary>
		/// h and c back the OutputFile property through ckj.
		/// </summary>
		public string h()
		{
			string result = ckj;
			return result;
		}

		public void c(string A_0)
		{
			ckj = A_0;
		}

		public System.IO.Stream j()
		{
			System.IO.Stream result = ckl;
			return result;
		}

		public void a(System.IO.Stream A_0)
		{
			ckl = A_0;
		}

		/// <summary>
		/// Backs the read-only OutputBytes. ckn is replaced at the start of Sign, Update and
		/// SignAsyncEnd.
		/// </summary>
		public byte[] k()
		{
			byte[] result = ckn;
			return result;
		}

		public sbx200w m()
		{
			sbx200w result = signingCertificate;
			return result;
		}

		/// <summary>
		/// Stores a clone rather than the caller's object. The old certificate goes through cleanup
		/// first, and a non-null value is cloned into a new sbx200w, with true as Clone's second
		/// argument.
		/// </summary>
		public void a(sbx200w A_0)
		{
			object temp = signingCertificate;
			sbx200jo.a(ref temp);
			signingCertificate = (sbx200w) temp;
			if (A_0 != null)
			{
				signingCertificate = new sbx200w();
				A_0.NativeCertificate.Clone(signingCertificate.NativeCertificate, true);
			}
		}

		public sbx200u n()
		{
			sbx200u result = signingChain;
			return result;
		}

		/// <summary>
		/// Assigning the current chain or the internal storage itself is ignored. Any other
		/// non-null value is passed to signingChainStorage.c, after which signingChain points at
		/// that storage; null clears the storage and sets signingChain to null. SignInternal reads
		/// signingChainStorage, not signingChain.
		/// </summary>
		public void a(sbx200u A_0)
		{
			if ((((A_0 != signingChain)) && 
				((A_0 != signingChainStorage)) ))
			{
				if (A_0 != null)
				{
					signingChainStorage.c((sbx200jp) A_0);
					signingChain = signingChainStorage;
				}
				else
				{
					signingChainStorage.Clear();
					signingChain = null;
				}
			}
		}

		public string o()
		{
			string result = timestampServer;
			return result;
		}

		public void d(string A_0)
		{
			timestampServer = A_0;
		}

		public sbx200ef p()
		{
			sbx200ef result = signature;
			return result;
		}

		/// <summary>
		/// Signature is never replaced; the value is passed into the existing signature object
		/// through j.
		/// </summary>
		public void a(sbx200ef A_0)
		{
			signature.j((sbx200hl) A_0);
		}

		public int r()
		{
			int result = fieldIndex;
			return result;
		}

		public void a(int A_0)
		{
			fieldIndex = A_0;
		}

		public bool s()
		{
			bool result = offlineMode;
			return result;
		}

		public void a(bool A_0)
		{
			offlineMode = A_0;
		}

		/// <summary>
		/// GracePeriod, RevocationCheck and the other settings-backed accessors below read and
		/// write settings directly, so they share state with the names settings handles in cb and
		/// cc.
		/// </summary>
		public int t()
		{
			int result = settings.GracePeriod;
			return result;
		}

		public void b(int A_0)
		{
			settings.GracePeriod = A_0;
		}

		public int u()
		{
			int result = emptyFieldIndex;
			return result;
		}

		public void c(int A_0)
		{
			emptyFieldIndex = A_0;
		}

		public string v()
		{
			string result = emptyFullFieldName;
			return result;
		}

		public void e(string A_0)
		{
			emptyFullFieldName = A_0;
		}

		public string w()
		{
			string result = asyncDocumentID;
			return result;
		}

		public void f(string A_0)
		{
			asyncDocumentID = A_0;
		}

		public int x()
		{
			int result = settings.RevocationCheck;
			return result;
		}

		public void d(int A_0)
		{
			settings.RevocationCheck = A_0;
		}

		public bool y()
		{
			bool result = settings.IgnoreChainValidationErrors;
			return result;
		}

		public void b(bool A_0)
		{
			settings.IgnoreChainValidationErrors = A_0;
		}

		public string z()
		{
			string result = signature.ClaimedSigningTime;
			return result;
		}

		public void g(string A_0)
		{
			signature.ClaimedSigningTime = A_0;
		}

		public sbx200u aa()
		{
			sbx200u result = settings.TrustedCertificates;
			return result;
		}

		public void b(sbx200u A_0)
		{
			settings.TrustedCertificates = A_0;
		}

		public sbx200u ab()
		{
			sbx200u result = settings.KnownCertificates;
			return result;
		}

		public void c(sbx200u A_0)
		{
			settings.KnownCertificates = A_0;
		}

		public sbx200u ac()
		{
			sbx200u result = settings.BlockedCertificates;
			return result;
		}

		public void d(sbx200u A_0)
		{
			settings.BlockedCertificates = A_0;
		}

		public sbx200ac ad()
		{
			sbx200ac result = settings.KnownCRLs;
			return result;
		}

		public void a(sbx200ac A_0)
		{
			settings.KnownCRLs = A_0;
		}

		public sbx200ad ae()
		{
			sbx200ad result = settings.KnownOCSPs;
			return result;
		}

		public void a(sbx200ad A_0)
		{
			settings.KnownOCSPs = A_0;
		}

		/// <summary>
		/// af/c and ag/d both use includeRevocationInfo, so IncludeRevocationInfo and
		/// IncludeKnownRevocationInfoToSignature always agree.
		/// </summary>
		public bool af()
		{
			bool result = includeRevocationInfo;
			return result;
		}

		public void c(bool A_0)
		{
			includeRevocationInfo = A_0;
		}

		public bool ag()
		{
			bool result = includeRevocationInfo;
			return result;
		}

		public void d(bool A_0)
		{
			includeRevocationInfo = A_0;
		}

		public bool ah()
		{
			bool result = deepValidation;
			return result;
		}

		public void e(bool A_0)
		{
			deepValidation = A_0;
		}

		public bool ai()
		{
			bool result = autoCollectRevocationInfo;
			return result;
		}

		public void f(bool A_0)
		{
			autoCollectRevocationInfo = A_0;
		}

		public bool aj()
		{
			bool result = settings.ForceCompleteChainValidation;
			return result;
		}

		public void g(bool A_0)
		{
			settings.ForceCompleteChainValidation = A_0;
		}

		public bool al()
		{
			bool result = includeRevInfoToAdbeAttribute;
			return result;
		}

		public void h(bool A_0)
		{
			includeRevInfoToAdbeAttribute = A_0;
		}

		/// <summary>
		/// Maps the strategy to 0 Basic, 1 Smart, 2 SmartAndTrialTimestamp or 3 PredefinedSize; any
		/// other enum value reads as 0.
		/// </summary>
		public int am()
		{
			int result = 0;
			if (sizeEstimationStrategy == SBPAdES.TSBPAdESSignatureSizeEstimationStrategy.psesBasic)
			{
				result = 0;
			}
			else if (sizeEstimationStrategy == SBPAdES.TSBPAdESSignatureSizeEstimationStrategy.psesSmart)
			{
				result = 1;
			}
			else if (sizeEstimationStrategy == SBPAdES.TSBPAdESSignatureSizeEstimationStrategy.psesSmartAndTrialTimestamp)
			{
				result = 2;
			}
			else if (sizeEstimationStrategy == SBPAdES.TSBPAdESSignatureSizeEstimationStrategy.psesPredefinedSize)
			{
				result = 3;
			}
			else
			{
				result = 0;
			}
			return result;
		}

		/// <summary>
		/// The reverse mapping accepts 0 to 3 only. Other values go to sbx200jo.b with code 1048580
		/// and leave the strategy unchanged.
		/// </summary>
		public void e([sbx200jl("PDFSignatureSizeEstimationStrategy")] int A_0)
		{
			int value = 0;
			value = A_0;
			switch (value)
			{
				case 0:
				{
					sizeEstimationStrategy = SBPAdES.TSBPAdESSignatureSizeEstimationStrategy.psesBasic;
					break;
				}
				case 1:
				{
					sizeEstimationStrategy = SBPAdES.TSBPAdESSignatureSizeEstimationStrategy.psesSmart;
					break;
				}
				case 2:
				{
					sizeEstimationStrategy = SBPAdES.TSBPAdESSignatureSizeEstimationStrategy.psesSmartAndTrialTimestamp;
					break;
				}
				case 3:
				{
					sizeEstimationStrategy = SBPAdES.TSBPAdESSignatureSizeEstimationStrategy.psesPredefinedSize;
					break;
				}
				default:
				{
					sbx200jo.b(
						1048580, 
						"Unsupported signature size estimation strategy"
						);
					break;
				}
			}
		}

		public int ao()
		{
			int result = predefinedSignatureSize;
			return result;
		}

		public void f(int A_0)
		{
			predefinedSignatureSize = A_0;
		}

		public int @as()
		{
			int result = extraSpace;
			return result;
		}

		public void g(int A_0)
		{
			extraSpace = A_0;
		}

		public bool at()
		{
			bool result = ignoreTimestampFailure;
			return result;
		}

		public void i(bool A_0)
		{
			ignoreTimestampFailure = A_0;
		}

		public byte[] au()
		{
			byte[] result = sbx200jo.h();
			return result;
		}

		public void a(byte[] A_0)
		{
		}

		public sbx200ab av()
		{
			sbx200ab result = externalCrypto;
			return result;
		}

		/// <summary>
		/// The proxy, socket, TLS and chain accessors return the objects held by settings.
		/// </summary>
		public sbx200ae aw()
		{
			sbx200ae result = settings.Proxy;
			return result;
		}

		public sbx200af ax()
		{
			sbx200af result = settings.SocketSettings;
			return result;
		}

		public sbx200ag ay()
		{
			sbx200ag result = settings.TLSSettings;
			return result;
		}

		public sbx200u az()
		{
			sbx200u result = settings.TLSClientChain;
			return result;
		}

		public void e(sbx200u A_0)
		{
			settings.TLSClientChain = A_0;
		}

		public sbx200u a0()
		{
			sbx200u result = settings.TLSServerChain;
			return result;
		}

		public string a1()
		{
			string result = signature.ValidationLog;
			return result;
		}

		public string a2()
		{
			string result = profile;
			return result;
		}

		public void h(string A_0)
		{
			profile = A_0;
		}

		/// <summary>
		/// Reads a configuration value by name. Names that settings.ck accepts are answered by
		/// settings first, so they shadow the local names below. The rest are matched
		/// case-insensitively, some with aliases, and anything unmatched goes to base.cb. Each
		/// value becomes text through the ob.a.a overload chosen by its type.
		/// </summary>
		protected override string cb(string A_0)
		{
			sbx200ee self = this;
			int index = 0;
			string suffix = null;
			string propName = null;
			string result = default(string);
			if (settings.ck(A_0))
			{
				result = settings.cl(A_0);
			}
			else if (SBStrUtils.__Global.StringEquals(
				A_0, 
				"IgnoreChainValidationErrors", 
				true
				))
			{
				result = sbx200ee.ob.a.a(settings.IgnoreChainValidationErrors);
			}
			else if ((SBStrUtils.__Global.StringEquals(
				A_0, 
				"IncludeKnownRevocationInfoToSignature", 
				true
				)) || 
				(SBStrUtils.__Global.StringEquals(
					A_0, 
					"IncludeKnownRevInfoToSignature", 
					true
					)) || 
				(SBStrUtils.__Global.StringEquals(
					A_0, 
					"IncludeRevocationInfo", 
					true
					)) )
			{
				// All three revocation names read the same includeRevocationInfo field.
				result = sbx200ee.ob.a.a(self.IncludeKnownRevocationInfoToSignature);
			}
			else if (SBStrUtils.__Global.StringEquals(A_0, "DeepValidation", true))
			{
				result = sbx200ee.ob.a.a(self.DeepValidation);
			}
			else if (SBStrUtils.__Global.StringEquals(A_0, "AutoCollectRevocationInfo", true))
			{
				result = sbx200ee.ob.a.a(self.AutoCollectRevocationInfo);
			}
			else if (SBStrUtils.__Global.StringEquals(
				A_0, 
				"IncludeRevocationInfoToAdbeAttribute", 
				true
				))
			{
				result = sbx200ee.ob.a.a(self.IncludeRevocationInfoToAdbeAttribute);
			}
			else if (SBStrUtils.__Global.StringEquals(
				A_0, 
				"SignatureSizeEstimationStrategy", 
				true
				))
			{
				result = sbx200ee.ob.a.a((long) self.SignatureSizeEstimationStrategy);
			}
			else if (SBStrUtils.__Global.StringEquals(
				A_0, 
				"PredefinedSignatureSize", 
				true
				))
			{
				result = sbx200ee.ob.a.a((long) self.PredefinedSignatureSize);
			}
			else if (SBStrUtils.__Global.StringEquals(A_0, "ExtraSpace", true))
			{
				result = sbx200ee.ob.a.a((long) self.ExtraSpace);
			}
			else if (SBStrUtils.__Global.StringEquals(
				A_0, 
				"IgnoreTimestampFailure", 
				true
				))
			{
				result = sbx200ee.ob.a.a(self.IgnoreTimestampFailure);
			}
			else if (SBStrUtils.__Global.StringEquals(A_0, "UsePSS", true))
			{
				result = sbx200ee.ob.a.a(usePSS);
			}
			else if (SBStrUtils.__Global.StringEquals(
				A_0, 
				"EmptyFullFieldName", 
				true
				))
			{
				result = sbx200ee.ob.a.a(self.EmptyFullFieldName);
			}
			else if (SBStrUtils.__Global.StringEquals(A_0, "PolicyURI", true))
			{
				result = sbx200ee.ob.a.a(policyURI);
			}
			else if (SBStrUtils.__Global.StringEquals(
				A_0, 
				"PolicyUNOrganization", 
				true
				))
			{
				result = sbx200ee.ob.a.a(policyUNOrganization);
			}
			else if (SBStrUtils.__Global.StringEquals(
				A_0, 
				"PolicyUNNumbers", 
				true
				))
			{
				result = sbx200ee.ob.a.a(policyUNNumbers);
			}
			else if (SBStrUtils.__Global.StringEquals(
				A_0, 
				"PolicyExplicitText", 
				true
				))
			{
				result = sbx200ee.ob.a.a(policyExplicitText);
			}
			else if (SBStrUtils.__Global.StringEquals(A_0, "Commitments", true))
			{
				result = sbx200ee.ob.a.a(commitments);
			}
			else if (SBStrUtils.__Global.StringEquals(
				A_0, 
				"CustomTextCount", 
				true
				))
			{
				// CustomTextCount reports how many custom text entries the native widget holds.
				result = sbx200ee.ob.a.a((long) signature.NativeSignature.WidgetProps.CustomText.Count);
			}
			else if (SBStrUtils.__Global.StringStartsWith(A_0, "CustomText", true))
			{
				// The first 10 characters, the CustomText prefix, are removed. sbx200me.a then
				// turns the rest into an entry index and a property name, given the current count.
				// An empty property name means Text; for example, if it yields index 1 and FontX,
				// entry 1's FontSizeX is returned.
				suffix = SBStrUtils.__Global.StringRemove(A_0, 0, 10);
				sbx200me.a(
					suffix, 
					signature.NativeSignature.WidgetProps.CustomText.Count, 
					ref index, 
					ref propName
					);
				if (SBStrUtils.__Global.StringEqualsIgnoreCase(propName, "Text") || 
					SBStrUtils.__Global.StringIsEmpty(propName) )
				{
					result = sbx200ee.ob.a.a(
						signature.NativeSignature.WidgetProps.CustomText[index].Text
						);
				}
				else if (SBStrUtils.__Global.StringEqualsIgnoreCase(propName, "FontSizeX") || 
					SBStrUtils.__Global.StringEqualsIgnoreCase(propName, "FontX") )
				{
					result = sbx200ee.ob.a.a(
						signature.NativeSignature.WidgetProps.CustomText[index].FontSizeX
						);
				}
				else if (SBStrUtils.__Global.StringEqualsIgnoreCase(propName, "FontSizeY") || 
					SBStrUtils.__Global.StringEqualsIgnoreCase(propName, "FontY") )
				{
					result = sbx200ee.ob.a.a(
						signature.NativeSignature.WidgetProps.CustomText[index].FontSizeY
						);
				}
				else if (SBStrUtils.__Global.StringEqualsIgnoreCase(propName, "X"))
				{
					result = sbx200ee.ob.a.a(
						signature.NativeSignature.WidgetProps.CustomText[index].X
						);
				}
				else if (SBStrUtils.__Global.StringEqualsIgnoreCase(propName, "Y"))
				{
					result = sbx200ee.ob.a.a(
						signature.NativeSignature.WidgetProps.CustomText[index].Y
						);
				}
				else if (SBStrUtils.__Global.StringEqualsIgnoreCase(
					propName, 
					"FontResourceName"
					) || 
					SBStrUtils.__Global.StringEqualsIgnoreCase(propName, "ResourceName") )
				{
					result = sbx200ee.ob.a.a(
						signature.NativeSignature.WidgetProps.CustomText[index].FontResourceName
						);
				}
				else if (SBStrUtils.__Global.StringEqualsIgnoreCase(propName, "CustomData") || 
					SBStrUtils.__Global.StringEqualsIgnoreCase(propName, "Data") )
				{
					result = sbx200ee.ob.a.a(
						signature.NativeSignature.WidgetProps.CustomText[index].CustomData
						);
				}
				else
				{
					// Unknown custom-text property names go to sbx200jo.b with code 1048580.
					sbx200jo.b(1048580, "Invalid property name");
				}
			}
			else if (SBStrUtils.__Global.StringEquals(
				A_0, 
				"TransparentColor", 
				true
				))
			{
				result = sbx200ee.ob.a.a((long) transparentColor);
			}
			else if (SBStrUtils.__Global.StringEquals(
				A_0, 
				"TransparentColorX", 
				true
				))
			{
				result = sbx200ee.ob.a.a((long) transparentColorX);
			}
			else if (SBStrUtils.__Global.StringEquals(
				A_0, 
				"TransparentColorY", 
				true
				))
			{
				result = sbx200ee.ob.a.a((long) transparentColorY);
			}
			else if (SBStrUtils.__Global.StringEquals(
				A_0, 
				"TransparentColorDelta", 
				true
				))
			{
				result = sbx200ee.ob.a.a((long) transparentColorDelta);
			}
			else if (SBStrUtils.__Global.StringEquals(
				A_0, 
				"TextObjEncoding", 
				true
				))
			{
				result = sbx200ee.ob.a.a((long) textObjEncoding);
			}
			else if (SBStrUtils.__Global.StringEquals(A_0, "FontDir", true))
			{
				result = sbx200ee.ob.a.a(fontDir);
			}
			else if (SBStrUtils.__Global.StringEquals(A_0, "FontName", true))
			{
				result = sbx200ee.ob.a.a(fontName);
			}
			else if (SBStrUtils.__Global.StringEquals(
				A_0, 
				"CollectRevInfoForTimestamps", 
				true
				))
			{
				result = sbx200ee.ob.a.a(collectRevInfoForTimestamps);
			}
			else if (SBStrUtils.__Global.StringEquals(
				A_0, 
				"AssemblyOptions", 
				true
				))
			{
				// The option names go through sbx200qm helpers here, and cc uses the matching
				// helpers in reverse.
				result = sbx200ee.ob.a.a(sbx200qm.c(assemblyOptions));
			}
			else if (SBStrUtils.__Global.StringEquals(
				A_0, 
				"SignatureOptions", 
				true
				))
			{
				result = sbx200ee.ob.a.a(sbx200qm.b(signatureOptions));
			}
			else if (SBStrUtils.__Global.StringEquals(A_0, "PAdESOptions", true))
			{
				result = sbx200ee.ob.a.a(sbx200qm.a(padesOptions));
			}
			else if (SBStrUtils.__Global.StringEquals(
				A_0, 
				"ExtensionIdentifierMode", 
				true
				))
			{
				result = sbx200ee.ob.a.a(sbx200qm.a(extensionIdentifierMode));
			}
			else if (SBStrUtils.__Global.StringEquals(
				A_0, 
				"UseLegacyVisualStyle", 
				true
				))
			{
				result = sbx200ee.ob.a.a(useLegacyVisualStyle);
			}
			else if (SBStrUtils.__Global.StringEquals(
				A_0, 
				"AutoRotateSignature", 
				true
				))
			{
				result = sbx200ee.ob.a.a(autoRotateSignature);
			}
			else if (SBStrUtils.__Global.StringEquals(A_0, "PositionAnchor", true))
			{
				result = sbx200ee.ob.a.a(self.GetPositionAnchor());
			}
			else if (SBStrUtils.__Global.StringEquals(
				A_0, 
				"BackgroundPosition", 
				true
				))
			{
				result = sbx200ee.ob.a.a(self.GetBackgroundPosition());
			}
			else if (SBStrUtils.__Global.StringEquals(A_0, "SchemeParams", true))
			{
				result = sbx200ee.ob.a.a(schemeParams);
			}
			else if (SBStrUtils.__Global.StringEquals(
				A_0, 
				"AsyncDocumentID", 
				true
				))
			{
				result = sbx200ee.ob.a.a(asyncDocumentID);
			}
			else if (SBStrUtils.__Global.StringEquals(
				A_0, 
				"TimestampResponse", 
				true
				))
			{
				result = sbx200ee.ob.a.a(timestampResponse);
			}
			else if (SBStrUtils.__Global.StringEquals(
				A_0, 
				"LastSignatureWidget", 
				true
				))
			{
				result = sbx200ee.ob.a.a(lastSignatureWidget);
			}
			else if (SBStrUtils.__Global.StringEquals(A_0, "UpdateKind", true))
			{
				result = sbx200ee.ob.a.a(updateKind);
			}
			else if (SBStrUtils.__Global.StringEquals(
				A_0, 
				"TspHashAlgorithm", 
				true
				))
			{
				result = sbx200ee.ob.a.a(tspHashAlgorithm);
			}
			else if (SBStrUtils.__Global.StringEquals(A_0, "TspReqPolicy", true))
			{
				result = sbx200ee.ob.a.a(tspReqPolicy);
			}
			else
			{
				result = base.cb(A_0);
			}
			return result;
		}

		/// <summary>
		/// Writes a configuration value by name, with the same precedence and aliases as cb:
		/// settings names first, then the local names, then base.cc. Most boolean and integer names
		/// pass the current value as the second argument to the ob.a.a conversion; UsePSS passes
		/// false instead.
		/// </summary>
		protected override void cc(string A_0, string A_1)
		{
			sbx200ee self = this;
			int index = 0;
			string suffix = null;
			string propName = null;
			if (settings.ck(A_0))
			{
				settings.cm(A_0, A_1);
			}
			else if (SBStrUtils.__Global.StringEquals(
				A_0, 
				"IgnoreChainValidationErrors", 
				true
				))
			{
				settings.IgnoreChainValidationErrors = sbx200ee.ob.a.a(
					A_1, 
					settings.IgnoreChainValidationErrors
					);
			}
			else if ((SBStrUtils.__Global.StringEquals(
				A_0, 
				"IncludeKnownRevocationInfoToSignature", 
				true
				)) || 
				(SBStrUtils.__Global.StringEquals(
					A_0, 
					"IncludeKnownRevInfoToSignature", 
					true
					)) || 
				(SBStrUtils.__Global.StringEquals(
					A_0, 
					"IncludeRevocationInfo", 
					true
					)) )
			{
				self.IncludeKnownRevocationInfoToSignature = sbx200ee.ob.a.a(
					A_1, 
					self.IncludeKnownRevocationInfoToSignature
					);
			}
			else if (SBStrUtils.__Global.StringEquals(A_0, "DeepValidation", true))
			{
				self.DeepValidation = sbx200ee.ob.a.a(A_1, self.DeepValidation);
			}
			else if (SBStrUtils.__Global.StringEquals(
				A_0, 
				"AutoCollectRevocationInfo", 
				true
				))
			{
				self.AutoCollectRevocationInfo = sbx200ee.ob.a.a(
					A_1, 
					self.AutoCollectRevocationInfo
					);
			}
			else if (SBStrUtils.__Global.StringEquals(
				A_0, 
				"IncludeRevocationInfoToAdbeAttribute", 
				true
				))
			{
				self.IncludeRevocationInfoToAdbeAttribute = sbx200ee.ob.a.a(
					A_1, 
					self.IncludeRevocationInfoToAdbeAttribute
					);
			}
			else if (SBStrUtils.__Global.StringEquals(
				A_0, 
				"SignatureSizeEstimationStrategy", 
				true
				))
			{
				self.SignatureSizeEstimationStrategy = sbx200ee.ob.a.a(
					A_1, 
					self.SignatureSizeEstimationStrategy
					);
			}
			else if (SBStrUtils.__Global.StringEquals(
				A_0, 
				"PredefinedSignatureSize", 
				true
				))
			{
				self.PredefinedSignatureSize = sbx200ee.ob.a.a(
					A_1, 
					self.PredefinedSignatureSize
					);
			}
			else if (SBStrUtils.__Global.StringEquals(A_0, "ExtraSpace", true))
			{
				self.ExtraSpace = sbx200ee.ob.a.a(A_1, self.ExtraSpace);
			}
			else if (SBStrUtils.__Global.StringEquals(
				A_0, 
				"IgnoreTimestampFailure", 
				true
				))
			{
				self.IgnoreTimestampFailure = sbx200ee.ob.a.a(
					A_1, 
					self.IgnoreTimestampFailure
					);
			}
			else if (SBStrUtils.__Global.StringEquals(A_0, "UsePSS", true))
			{
				usePSS = sbx200ee.ob.a.a(A_1, false);
			}
			else if (SBStrUtils.__Global.StringEquals(
				A_0, 
				"EmptyFullFieldName", 
				true
				))
			{
				self.EmptyFullFieldName = sbx200ee.ob.a.b(A_1);
			}
			else if (SBStrUtils.__Global.StringEquals(A_0, "PolicyURI", true))
			{
				policyURI = sbx200ee.ob.a.b(A_1);
			}
			else if (SBStrUtils.__Global.StringEquals(
				A_0, 
				"PolicyUNOrganization", 
				true
				))
			{
				policyUNOrganization = sbx200ee.ob.a.b(A_1);
			}
			else if (SBStrUtils.__Global.StringEquals(
				A_0, 
				"PolicyUNNumbers", 
				true
				))
			{
				policyUNNumbers = sbx200ee.ob.a.a(A_1, new int[0]);
			}
			else if (SBStrUtils.__Global.StringEquals(
				A_0, 
				"PolicyExplicitText", 
				true
				))
			{
				policyExplicitText = sbx200ee.ob.a.b(A_1);
			}
			else if (SBStrUtils.__Global.StringEquals(A_0, "Commitments", true))
			{
				commitments = sbx200ee.ob.a.b(A_1);
			}
			else if (SBStrUtils.__Global.StringEquals(
				A_0, 
				"CustomTextCount", 
				true
				))
			{
				// Resizes the custom text list to count. Missing entries are appended with empty
				// text and the arguments 1, 1 and 7, and surplus entries are deleted from the end.
				// For example, 3 over one entry adds two, and 0 removes all.
				int count = sbx200ee.ob.a.a(A_1, 0);
				while (count > signature.NativeSignature.WidgetProps.CustomText.Count)
				{
					signature.NativeSignature.WidgetProps.CustomText.Add(
						"", 
						1d, 
						1d, 
						7d
						);
				}
				while (count < signature.NativeSignature.WidgetProps.CustomText.Count)
				{
					signature.NativeSignature.WidgetProps.CustomText.Delete(
						signature.NativeSignature.WidgetProps.CustomText.Count - 1
						);
				}
			}
			else if (SBStrUtils.__Global.StringStartsWith(A_0, "CustomText", true))
			{
				suffix = SBStrUtils.__Global.StringRemove(A_0, 0, 10);
				sbx200me.a(
					suffix, 
					signature.NativeSignature.WidgetProps.CustomText.Count, 
					ref index, 
					ref propName
					);
				if (SBStrUtils.__Global.StringEqualsIgnoreCase(propName, "Text") || 
					SBStrUtils.__Global.StringIsEmpty(propName) )
				{
					signature.NativeSignature.WidgetProps.CustomText[index].Text = sbx200ee.ob.a.b(A_1);
				}
				else if (SBStrUtils.__Global.StringEqualsIgnoreCase(
					propName, 
					"FontSizeX"
					) || 
					SBStrUtils.__Global.StringEqualsIgnoreCase(propName, "FontX") )
				{
					signature.NativeSignature.WidgetProps.CustomText[index].FontSizeX = sbx200ee.ob.a.a(
						A_1, 
						0d
						);
				}
				else if (SBStrUtils.__Global.StringEqualsIgnoreCase(
					propName, 
					"FontSizeY"
					) || 
					SBStrUtils.__Global.StringEqualsIgnoreCase(propName, "FontY") )
				{
					signature.NativeSignature.WidgetProps.CustomText[index].FontSizeY = sbx200ee.ob.a.a(
						A_1, 
						0d
						);
				}
				else if (SBStrUtils.__Global.StringEqualsIgnoreCase(propName, "X"))
				{
					signature.NativeSignature.WidgetProps.CustomText[index].X = sbx200ee.ob.a.a(A_1, 0d);
				}
				else if (SBStrUtils.__Global.StringEqualsIgnoreCase(propName, "Y"))
				{
					signature.NativeSignature.WidgetProps.CustomText[index].Y = sbx200ee.ob.a.a(A_1, 0d);
				}
				else if (SBStrUtils.__Global.StringEqualsIgnoreCase(
					propName, 
					"FontResourceName"
					) || 
					SBStrUtils.__Global.StringEqualsIgnoreCase(propName, "ResourceName") )
				{
					signature.NativeSignature.WidgetProps.CustomText[index].FontResourceName = sbx200ee.ob.a.b(A_1);
				}
				else if (SBStrUtils.__Global.StringEqualsIgnoreCase(propName, "CustomData") || 
					SBStrUtils.__Global.StringEqualsIgnoreCase(propName, "Data") )
				{
					signature.NativeSignature.WidgetProps.CustomText[index].CustomData = sbx200ee.ob.a.b(A_1);
				}
				else
				{
					sbx200jo.b(1048580, "Invalid property name");
				}
			}
			else if (SBStrUtils.__Global.StringEquals(
				A_0, 
				"TransparentColor", 
				true
				))
			{
				// Any colour other than -1 resets the TransparentColorX/Y pick point to -1, so a
				// colour and a pick point are not both active.
				transparentColor = sbx200ee.ob.a.a(A_1, -1);
				if (transparentColor != -1)
				{
					transparentColorX = -1;
					transparentColorY = -1;
				}
			}
			else if (SBStrUtils.__Global.StringEquals(
				A_0, 
				"TransparentColorX", 
				true
				))
			{
				// A coordinate of 0 or more fills a -1 partner with 0, and a negative one resets
				// both to -1. For example, X=5 while Y is -1 gives (5, 0).
				transparentColorX = sbx200ee.ob.a.a(A_1, -1);
				if (transparentColorX > -1)
				{
					if (transparentColorY == -1)
					{
						transparentColorY = 0;
					}
				}
				else
				{
					transparentColorX = -1;
					transparentColorY = -1;
				}
			}
			else if (SBStrUtils.__Global.StringEquals(
				A_0, 
				"TransparentColorY", 
				true
				))
			{
				transparentColorY = sbx200ee.ob.a.a(A_1, -1);
				if (transparentColorY > -1)
				{
					if (transparentColorX == -1)
					{
						transparentColorX = 0;
					}
				}
				else
				{
					transparentColorX = -1;
					transparentColorY = -1;
				}
			}
			else if (SBStrUtils.__Global.StringEquals(
				A_0, 
				"TransparentColorDelta", 
				true
				))
			{
				// Negative deltas are clamped to 0.
				transparentColorDelta = sbx200ee.ob.a.a(A_1, 0);
				if (transparentColorDelta < 0)
				{
					transparentColorDelta = 0;
				}
			}
			else if (SBStrUtils.__Global.StringEquals(
				A_0, 
				"TextObjEncoding", 
				true
				))
			{
				textObjEncoding = sbx200ee.ob.a.a(A_1, textObjEncoding);
			}
			else if (SBStrUtils.__Global.StringEquals(A_0, "FontDir", true))
			{
				fontDir = sbx200ee.ob.a.b(A_1);
			}
			else if (SBStrUtils.__Global.StringEquals(A_0, "FontName", true))
			{
				fontName = sbx200ee.ob.a.b(A_1);
			}
			else if (SBStrUtils.__Global.StringEquals(
				A_0, 
				"CollectRevInfoForTimestamps", 
				true
				))
			{
				collectRevInfoForTimestamps = sbx200ee.ob.a.a(A_1, collectRevInfoForTimestamps);
			}
			else if (SBStrUtils.__Global.StringEquals(
				A_0, 
				"AssemblyOptions", 
				true
				))
			{
				assemblyOptions = sbx200qm.d(sbx200ee.ob.a.b(A_1));
			}
			else if (SBStrUtils.__Global.StringEquals(
				A_0, 
				"SignatureOptions", 
				true
				))
			{
				signatureOptions = sbx200qm.c(sbx200ee.ob.a.b(A_1));
			}
			else if (SBStrUtils.__Global.StringEquals(A_0, "PAdESOptions", true))
			{
				padesOptions = sbx200qm.b(sbx200ee.ob.a.b(A_1));
			}
			else if (SBStrUtils.__Global.StringEquals(
				A_0, 
				"ExtensionIdentifierMode", 
				true
				))
			{
				extensionIdentifierMode = sbx200qm.a(sbx200ee.ob.a.b(A_1));
			}
			else if (SBStrUtils.__Global.StringEquals(
				A_0, 
				"UseLegacyVisualStyle", 
				true
				))
			{
				useLegacyVisualStyle = sbx200ee.ob.a.a(A_1, useLegacyVisualStyle);
			}
			else if (SBStrUtils.__Global.StringEquals(
				A_0, 
				"AutoRotateSignature", 
				true
				))
			{
				autoRotateSignature = sbx200ee.ob.a.a(A_1, autoRotateSignature);
			}
			else if (SBStrUtils.__Global.StringEquals(A_0, "PositionAnchor", true))
			{
				// PositionAnchor and BackgroundPosition text is validated by SetPositionAnchor and
				// SetBackgroundPosition, which reject malformed values.
				self.SetPositionAnchor(sbx200ee.ob.a.b(A_1));
			}
			else if (SBStrUtils.__Global.StringEquals(A_0, "BackgroundPosition", true))
			{
				self.SetBackgroundPosition(sbx200ee.ob.a.b(A_1));
			}
			else if (SBStrUtils.__Global.StringEquals(A_0, "SchemeParams", true))
			{
				schemeParams = sbx200ee.ob.a.b(A_1);
			}
			else if (SBStrUtils.__Global.StringEquals(A_0, "AsyncDocumentID", true))
			{
				asyncDocumentID = sbx200ee.ob.a.b(A_1);
			}
			else if (SBStrUtils.__Global.StringEquals(A_0, "TimestampResponse", true))
			{
				// HandleTimestampNeeded reads this value right after its TimestampRequest
				// notification, so it must be written during that notification.
				timestampResponse = sbx200ee.ob.a.b(A_1);
			}
			else if (SBStrUtils.__Global.StringEquals(
				A_0, 
				"LastSignatureWidget", 
				true
				))
			{
				// HandlePrepareSignatureWidget reads this value back after its
				// SignatureWidgetPrepare notification.
				lastSignatureWidget = sbx200ee.ob.a.a(A_1, lastSignatureWidget);
			}
			else if (SBStrUtils.__Global.StringEquals(A_0, "UpdateKind", true))
			{
				updateKind = sbx200ee.ob.a.b(A_1);
			}
			else if (SBStrUtils.__Global.StringEquals(A_0, "TspHashAlgorithm", true))
			{
				tspHashAlgorithm = sbx200ee.ob.a.b(A_1);
			}
			else if (SBStrUtils.__Global.StringEquals(A_0, "TspReqPolicy", true))
			{
				tspReqPolicy = sbx200ee.ob.a.b(A_1);
			}
			else
			{
				base.cc(A_0, A_1);
			}
		}

		/// <summary>
		/// Protected wrappers used by cb and cc; each forwards to the matching short-named getter
		/// and setter.
		/// </summary>
		[sbx200ji]
		protected bool IncludeRevocationInfo
		{
			get
			{
				sbx200ee self = this;
				return self.af();
			}
			set
			{
				sbx200ee self = this;
				self.c(value);
			}
		}

		/// <summary>
		/// Same field as IncludeRevocationInfo above: ag and d also use includeRevocationInfo.
		/// </summary>
		[sbx200ji]
		protected bool IncludeKnownRevocationInfoToSignature
		{
			get
			{
				sbx200ee self = this;
				return self.ag();
			}
			set
			{
				sbx200ee self = this;
				self.d(value);
			}
		}

		[sbx200ji]
		protected bool DeepValidation
		{
			get
			{
				sbx200ee self = this;
				return self.ah();
			}
			set
			{
				sbx200ee self = this;
				self.e(value);
			}
		}

		[sbx200ji]
		protected bool AutoCollectRevocationInfo
		{
			get
			{
				sbx200ee self = this;
				return self.ai();
			}
			set
			{
				sbx200ee self = this;
				self.f(value);
			}
		}

		[sbx200ji]
		protected bool IncludeRevocationInfoToAdbeAttribute
		{
			get
			{
				sbx200ee self = this;
				return self.al();
			}
			set
			{
				sbx200ee self = this;
				self.h(value);
			}
		}

		[sbx200ji]
		protected bool ForceCompleteChainValidation
		{
			get
			{
				sbx200ee self = this;
				return self.aj();
			}
			set
			{
				sbx200ee self = this;
				self.g(value);
			}
		}

		/// <summary>
		/// Works in the integers 0 to 3, so the e setter rejects values outside that range.
		/// </summary>
		[sbx200ji]
		protected int SignatureSizeEstimationStrategy
		{
			get
			{
				sbx200ee self = this;
				return self.am();
			}
			set
			{
				sbx200ee self = this;
				self.e(value);
			}
		}

		[sbx200ji]
		protected int PredefinedSignatureSize
		{
			get
			{
				sbx200ee self = this;
				return self.ao();
			}
			set
			{
				sbx200ee self = this;
				self.f(value);
			}
		}

		[sbx200ji]
		protected int ExtraSpace
		{
			get
			{
				sbx200ee self = this;
				return self.@as();
			}
			set
			{
				sbx200ee self = this;
				self.g(value);
			}
		}

		[sbx200ji]
		protected bool IgnoreTimestampFailure
		{
			get
			{
				sbx200ee self = this;
				return self.at();
			}
			set
			{
				sbx200ee self = this;
				self.i(value);
			}
		}

		[sbx200ji]
		protected string EmptyFullFieldName
		{
			get
			{
				sbx200ee self = this;
				return self.v();
			}
			set
			{
				sbx200ee self = this;
				self.e(value);
			}
		}

		[sbx200ji]
		protected string AsyncDocumentID
		{
			get
			{
				sbx200ee self = this;
				return self.w();
			}
			set
			{
				sbx200ee self = this;
				self.f(value);
			}
		}

		/// <summary>
		/// Builds a signer with its own settings, HTTP and file TSP clients and certificate stores,
		/// wires their events back to this object, and sets every configuration default. owner is
		/// set only when A_0 is an sbx200ed. httpTspClient sends through httpClient, and
		/// fileTspClient starts with the same hash algorithm. signingChain begins as an alias of
		/// signingChainStorage, and emptyFieldIndex begins at -1, so new signature fields are
		/// appended.
		/// </summary>
		public sbx200ee(object A_0, object A_1) : base(A_0, A_1)
		{
			if (A_0 is sbx200ed)
			{
				owner = (sbx200ed) A_0;
			}
			sbx200me.b();
			signature = new sbx200ef();
			signature.OnRefreshBackgroundData += new sbx200md(
				this.HandleRefreshBackgroundData
				);
			settings = new sbx200k2();
			settings.OnTLSCertValidate += new sbx200k6(
				this.HandleTLSCertValidate
				);
			// Complete chain validation is off by default; Level 3 and the RA profiles force it
			// per run.
			settings.ForceCompleteChainValidation = false;
			httpTspClient = new SBHTTPTSPClient.TElHTTPTSPClient();
			httpClient = new SBHTTPSClient.TElHTTPSClient();
			httpClient.AutoValidateCertificates = true;
			settings.a(httpClient);
			httpTspClient.HTTPClient = httpClient;
			httpTspClient.HashAlgorithm = 28932;
			// The file TSP client gets its answers from HandleTimestampNeeded rather than from a
			// network server.
			fileTspClient = new SBTSPClient.TElFileTSPClient((SBBaseClasses.TSBComponentBase) null);
			fileTspClient.HashAlgorithm = httpTspClient.HashAlgorithm;
			fileTspClient.OnTimestampNeeded += new SBTSPClient.TSBTimestampNeededEvent(
				this.HandleTimestampNeeded
				);
			signingCertificate = null;
			signingChainStorage = new sbx200u();
			signingChain = signingChainStorage;
			certStorage = new SBCustomCertStorage.TElMemoryCertStorage((SBBaseClasses.Component) null);
			timestampServer = "";
			includeRevocationInfo = false;
			// deepValidation starts on, which Level 3 signing requires.
			deepValidation = true;
			autoCollectRevocationInfo = true;
			includeRevInfoToAdbeAttribute = true;
			profile = "";
			schemeParams = "";
			sizeEstimationStrategy = SBPAdES.TSBPAdESSignatureSizeEstimationStrategy.psesSmart;
			predefinedSignatureSize = 0;
			extraSpace = 0;
			ignoreTimestampFailure = false;
			usePSS = false;
			fieldIndex = 0;
			offlineMode = false;
			emptyFieldIndex = -1;
			emptyFullFieldName = "";
			policyURI = "";
			policyUNOrganization = "";
			policyUNNumbers = new int[0];
			policyExplicitText = "";
			commitments = "";
			externalCrypto = new sbx200ab();
			// -1 marks the transparent colour and its pick point as unset.
			transparentColor = -1;
			transparentColorX = -1;
			transparentColorY = -1;
			transparentColorDelta = 0;
			textObjEncoding = 0;
			fontDir = "";
			fontName = "";
			collectRevInfoForTimestamps = false;
			assemblyOptions = 1;
			signatureOptions = 0;
			padesOptions = 33;
			extensionIdentifierMode = SBPAdES.TSBPAdESExtensionIdentifierMode.peimNoExtensionIdentifier;
			useLegacyVisualStyle = true;
			autoRotateSignature = false;
			positionAnchor = SBPDF.TSBPDFWidgetPositionAnchor.ppaDefault;
			backgroundPosition = SBPDF.TSBPDFWidgetBackgroundPosition.pbpCenter;
			backgroundOffsetX = 0;
			backgroundOffsetY = 0;
			asyncDocumentID = "";
			timestampResponse = "";
			lastSignatureWidget = true;
			updateKind = "default";
			tspHashAlgorithm = "";
			tspReqPolicy = "";
			sbx200k8.a().j();
		}

        /// <summary>
        /// Tears down owned objects. Each field goes through sbx200jo.a by reference and takes back
        /// what the call leaves, with settings last, before base.cj runs.
        /// </summary>
        public override void cj()
        {
			object temp = externalCrypto;
            sbx200jo.a(ref temp);
            externalCrypto = (sbx200ab)temp;
            temp = httpTspClient;
            sbx200jo.a(ref temp);
            httpTspClient = (SBHTTPTSPClient.TElHTTPTSPClient)temp;
            temp = httpClient;
            sbx200jo.a(ref temp);
            httpClient = (SBHTTPSClient.TElHTTPSClient)temp;
            temp = fileTspClient;
            sbx200jo.a(ref temp);
            fileTspClient = (SBTSPClient.TElFileTSPClient)temp;
            temp = signature;
            sbx200jo.a(ref temp);
            signature = (sbx200ef)temp;
            temp = signingCertificate;
            sbx200jo.a(ref temp);
            signingCertificate = (sbx200w)temp;
            temp = signingChainStorage;
            sbx200jo.a(ref temp);
            signingChainStorage = (sbx200u)temp;
            temp = certStorage;
            sbx200jo.a(ref temp);
            certStorage = (SBCustomCertStorage.TElMemoryCertStorage)temp;
            temp = settings;
            sbx200jo.a(ref temp);
            settings = (sbx200k2)temp;
            base.cj();
        }

		/// <summary>
		/// Sign: local signing through SignInternal; the returned string is discarded.
		/// </summary>
		[sbx200jg("Sign")]
		public void br()
		{
			sbx200ee self = this;
			self.SignInternal(false, false);
		}

		/// <summary>
		/// SignExternal: remote-signing mode, where HandleRemoteSign obtains the signature value
		/// from the owner.
		/// </summary>
		[sbx200jg("SignExternal")]
		public void bs()
		{
			sbx200ee self = this;
			self.SignInternal(true, false);
		}

		/// <summary>
		/// SignAsyncBegin returns the serialized DC state, JSON for Mode 4 and XML otherwise, which
		/// SignAsyncEnd and ExtractAsyncData accept as text.
		/// </summary>
		[sbx200jg("SignAsyncBegin")]
		public string bt()
		{
			sbx200ee self = this;
			string result = self.SignInternal(false, true);
			return result;
		}

		/// <summary>
		/// SignAsyncEnd restores the DC state from A_0 using asyncDocumentID and the JSON flag. It
		/// then lets a fresh document complete the operation on the input in ckh, with a new
		/// handler that is configured only for timestamps. Level, certificate and widget settings
		/// are not reapplied here.
		/// </summary>
		[sbx200jg("SignAsyncEnd")]
		public void k(string A_0)
		{
			sbx200ee self = this;
			SBPAdES.TElPDFAdvancedPublicKeySecurityHandler handler = null;
			bool success = false;
			ckn = sbx200jo.h();
			self.du();
			// Mode 4 means the state text is JSON, matching the encoding SignInternal chose when
			// it produced the text.
			SBDC.TElDCAsyncState state = sbx200k9.a(A_0, asyncDocumentID, (externalCrypto.Mode == 4));
			ckg = new SBPDF.TElPDFDocument();
			handler = new SBPAdES.TElPDFAdvancedPublicKeySecurityHandler();
			success = false;
			try
			{
				if (!sbx200jo.y(timestampServer))
				{
					if ((SBStrUtils.__Global.StringStartsWith(timestampServer, "http://", true)) || 
						(SBStrUtils.__Global.StringStartsWith(timestampServer, "https://", true)) )
					{
						httpTspClient.URL = timestampServer;
						self.SetupTSPClient(httpTspClient);
						handler.TSPClient = httpTspClient;
						am(httpClient);
					}
					else
					{
						if (SBStrUtils.__Global.StringStartsWith(timestampServer, "virtual://", true))
						{
							self.SetupTSPClient(fileTspClient);
							sbx200kj.a(fileTspClient, timestampServer, signature.HashAlgorithm);
							handler.TSPClient = fileTspClient;
						}
						else
						{
							sbx200jo.b(1048584, "Unsupported timestamp type");
						}
					}
				}
				else
				{
					handler.TSPClient = null;
				}
				self.a(0, "PDFSigner.BeforeCompleteAsync.SecurityHandler", handler);
				self.a(0, "PDFSigner.BeforeCompleteAsync.PDFDocument", ckg);
				ckg.CompleteAsyncOperation(ckh, state, handler);
				// success becomes true only once CompleteAsyncOperation returns, and the finally
				// block passes it to r.
				success = true;
			}
			catch (Exception error)
			{
				sbx200ki.a(error, "Failed to sign the file");
			}
			finally
			{
				object temp;
				temp = handler;
				sbx200jo.a(ref temp);
				handler = (SBPAdES.TElPDFAdvancedPublicKeySecurityHandler)temp;
				temp = state;
				sbx200jo.a(ref temp);
				state = (SBDC.TElDCAsyncState)temp;
				temp = ckg;
				sbx200jo.a(ref temp);
				ckg = (SBPDF.TElPDFDocument)temp;
				self.r(success);
			}
		}

		/// <summary>
		/// Update reopens the document and takes the existing signature at fieldIndex. It either
		/// timestamps that signature (updateKind TimestampOnly) or updates it and, when a server is
		/// available, adds a document timestamp. On every exit from the try, the finally calls
		/// FinishSigning with success, so an early failure closes the document with false. Update
		/// never uses async mode.
		/// </summary>
		[sbx200jg("Update")]
		public void bw()
		{
			sbx200ee self = this;
			int signatureIndex = 0;
			bool success = false;
			System.Exception error;
			ckn = sbx200jo.h();
			self.OpenDocument();
			try
			{
				self.c1();
				if (owner != null)
				{
					owner.FireNotification("DocumentLoaded", "");
				}
				// fieldIndex must name an existing signature. A SignatureCount at or below it goes
				// to sbx200jo.b with code 26214408; for example, one signature with fieldIndex 1
				// fails.
				if (ckg.SignatureCount <= fieldIndex)
				{
					sbx200jo.b(26214408, "The file is not signed");
				}
				SBPDF.TElPDFSignature pdfSignature = ckg.get_Signatures(fieldIndex);
				// Only signatures whose handler is the PAdES handler can be updated; others go to
				// sbx200jo.b with code 26214409.
				if (!(pdfSignature.Handler is SBPAdES.TElPDFAdvancedPublicKeySecurityHandler))
				{
					sbx200jo.b(26214409, "Cannot update this type of signature");
				}
				SBPAdES.TElPDFAdvancedPublicKeySecurityHandler handler = pdfSignature.Handler
					as SBPAdES.TElPDFAdvancedPublicKeySecurityHandler;
				self.SetupHandler(handler, false);
				handler.AutoCollectRevocationInfo = autoCollectRevocationInfo;
				handler.IgnoreChainValidationErrors = settings.IgnoreChainValidationErrors;
				handler.CollectRevInfoForTimestamps = collectRevInfoForTimestamps;
				// The LT and LTA update profiles switch automatic revocation collection on
				// regardless of the field.
				if ((SBStrUtils.__Global.StringEquals(
					profile, 
					"PAdES.BASELINE-LT.Update", 
					true
					)) || 
					(SBStrUtils.__Global.StringEquals(
						profile, 
						"PAdES.BASELINE-LTA.Update", 
						true
						)) )
				{
					handler.AutoCollectRevocationInfo = true;
				}
				if (includeRevocationInfo)
				{
					self.FillRevocationInfo(handler.CustomRevocationInfo);
				}
				// TimestampOnly adds a signature timestamp only to a signature that has none. An
				// existing timestamp goes to sbx200jo.b with code 26214409.
				if (SBStrUtils.__Global.StringEquals(updateKind, "TimestampOnly", true))
				{
					// A missing server falls back to the built-in HTTPS service only for the
					// PAdES.BASELINE-LTA.Update profile.
					string server = timestampServer;
					if ((sbx200jo.y(server)) && 
						(SBStrUtils.__Global.StringEquals(
							profile, 
							"PAdES.BASELINE-LTA.Update", 
							true
							)) )
					{
						server = "https://freetsa.org/tsr";
					}
					if (sbx200jo.y(server))
					{
						sbx200jo.b(26214411, "No timestamp server specified");
					}
					if ((pdfSignature.Handler as SBPAdES.TElPDFAdvancedPublicKeySecurityHandler).TimestampCount > 0)
					{
						sbx200jo.b(26214409, "Cannot update this type of signature");
					}
					if ((SBStrUtils.__Global.StringStartsWith(server, "http://", true)) || 
						(SBStrUtils.__Global.StringStartsWith(server, "https://", true)) )
					{
						httpTspClient.URL = server;
						self.SetupTSPClient(httpTspClient);
						handler.TSPClient = httpTspClient;
						// Set after SetupTSPClient, so over HTTP(S) the signature's hash algorithm
						// wins even when tspHashAlgorithm is set.
						httpTspClient.HashAlgorithm = sbx200kj.e(self.Signature.HashAlgorithm);
						settings.ConnectionInfo.ah();
						settings.b(httpClient);
					}
					else
					{
						if (SBStrUtils.__Global.StringStartsWith(server, "virtual://", true))
						{
							self.SetupTSPClient(fileTspClient);
							sbx200kj.a(fileTspClient, server, self.Signature.HashAlgorithm);
							handler.TSPClient = fileTspClient;
						}
						else
						{
							sbx200jo.b(1048584, "Unsupported timestamp type");
						}
					}
					ckg.AssemblyOptions = assemblyOptions;
					handler.PAdESOptions = padesOptions;
					handler.ExtensionIdentifierMode = extensionIdentifierMode;
					pdfSignature.Options = signatureOptions;
					pdfSignature.UseHexEncoding = (textObjEncoding == 2);
					string filterName = signature.FilterName;
					int filterNameLength;
					if (filterName != null)
					{
						filterNameLength = filterName.Length;
					}
					else
					{
						filterNameLength = 0;
					}
					if (filterNameLength > 0)
					{
						handler.CustomName = signature.FilterName;
					}
					else
					{
						handler.CustomName = "Adobe.PPKLite";
					}
					handler.OfflineMode = offlineMode;
					handler.HashAlgorithm = sbx200kj.e(signature.HashAlgorithm);
					handler.IncludeRevocationInfoToAdbeAttribute = includeRevInfoToAdbeAttribute;
					handler.DeepValidation = deepValidation;
					handler.ForceCompleteChainValidation = settings.ForceCompleteChainValidation;
					handler.SignatureSizeEstimationStrategy = sizeEstimationStrategy;
					handler.PredefinedSignatureSize = predefinedSignatureSize;
					handler.IgnoreTimestampFailure = ignoreTimestampFailure;
					try
					{
						self.a(
							0, 
							"PDFSigner.BeforeUpdate.PdfSignature", 
							pdfSignature
							);
						self.a(
							0, 
							"PDFSigner.BeforeUpdate.SecurityHandler", 
							handler
							);
						pdfSignature.Timestamp();
					}
					catch (Exception timestampError)
					{
						// The timestamp error is kept and handed to sbx200ki.a; the finally block
						// still runs FinishSigning.
						error = timestampError;
						sbx200ki.a(error);
					}
				}
				else
				{
					try
					{
						self.a(
							0, 
							"PDFSigner.BeforeUpdate.PdfSignature", 
							pdfSignature
							);
						self.a(
							0, 
							"PDFSigner.BeforeUpdate.SecurityHandler", 
							handler
							);
						pdfSignature.Update();
					}
					catch (Exception updateError)
					{
						error = updateError;
						sbx200ki.a(error);
					}
					string server = timestampServer;
					if ((sbx200jo.y(server)) && 
						(SBStrUtils.__Global.StringEquals(
							profile, 
							"PAdES.BASELINE-LTA.Update", 
							true
							)) )
					{
						server = "https://freetsa.org/tsr";
					}
					// With a server, a new document timestamp signature is added. It gets the same
					// handler object, retyped to pastDocumentTimestamp and pointed at the selected
					// TSP client, and from here on pdfSignature refers to the new signature.
					if (!sbx200jo.y(server))
					{
						signatureIndex = ckg.AddSignature();
						pdfSignature = ckg.get_Signatures(signatureIndex);
						handler.PAdESSignatureType = SBPAdES.TSBPAdESSignatureType.pastDocumentTimestamp;
						pdfSignature.Handler = handler;
						if ((SBStrUtils.__Global.StringStartsWith(server, "http://", true)) || 
							(SBStrUtils.__Global.StringStartsWith(server, "https://", true)) )
						{
							httpTspClient.URL = server;
							self.SetupTSPClient(httpTspClient);
							handler.TSPClient = httpTspClient;
							// As in the TimestampOnly branch, the signature's hash algorithm
							// overrides whatever SetupTSPClient chose.
							httpTspClient.HashAlgorithm = sbx200kj.e(self.Signature.HashAlgorithm);
							settings.ConnectionInfo.ah();
							settings.b(httpClient);
						}
						else
						{
							if (SBStrUtils.__Global.StringStartsWith(server, "virtual://", true))
							{
								self.SetupTSPClient(fileTspClient);
								sbx200kj.a(fileTspClient, server, self.Signature.HashAlgorithm);
								handler.TSPClient = fileTspClient;
							}
							else
							{
								sbx200jo.b(1048584, "Unsupported timestamp type");
							}
						}
						self.SetupWidget(pdfSignature);
						ckg.AssemblyOptions = assemblyOptions;
						handler.PAdESOptions = padesOptions;
						handler.ExtensionIdentifierMode = extensionIdentifierMode;
						pdfSignature.Options = signatureOptions;
						pdfSignature.UseHexEncoding = (textObjEncoding == 2);
						string filterName = signature.FilterName;
						int filterNameLength;
						if (filterName != null)
						{
							filterNameLength = filterName.Length;
						}
						else
						{
							filterNameLength = 0;
						}
						if (filterNameLength > 0)
						{
							handler.CustomName = signature.FilterName;
						}
						else
						{
							handler.CustomName = "Adobe.PPKLite";
						}
						handler.OfflineMode = offlineMode;
						handler.HashAlgorithm = sbx200kj.e(signature.HashAlgorithm);
						handler.IncludeRevocationInfoToAdbeAttribute = includeRevInfoToAdbeAttribute;
						handler.DeepValidation = deepValidation;
						handler.ForceCompleteChainValidation = settings.ForceCompleteChainValidation;
						handler.SignatureSizeEstimationStrategy = sizeEstimationStrategy;
						handler.PredefinedSignatureSize = predefinedSignatureSize;
						pdfSignature.ExtraSpace = extraSpace;
						handler.IgnoreTimestampFailure = ignoreTimestampFailure;
					}
					// SigningTime is set to the current UTC time on whichever signature
					// pdfSignature refers to: the new timestamp when one was added, otherwise the
					// updated signature.
					pdfSignature.SigningTime = SBUtils.__Global.DateTimeUtcNow();
				}
				self.a(
					0, 
					"PDFSigner.BeforeSaveDocument.PdfSignature", 
					pdfSignature
					);
				self.a(
					0, 
					"PDFSigner.BeforeSaveDocument.SecurityHandler", 
					handler
					);
				self.a(
					0, 
					"PDFSigner.BeforeSaveDocument.PDFDocument", 
					ckg
					);
				// success is set only after the BeforeSaveDocument hooks have run.
				success = true;
			}
			finally
			{
				self.FinishSigning(success, false);
			}
		}

		/// <summary>
		/// ExtractAsyncData restores the DC state and reads the additional data stored in it
		/// through a temporary handler, returning that data as UTF-8 text. No document is opened,
		/// and the handler and the state go through cleanup in nested finally blocks.
		/// </summary>
		[sbx200jg("ExtractAsyncData")]
		public string l(string A_0)
		{
			sbx200ee self = this;
			SBPAdES.TElPDFAdvancedPublicKeySecurityHandler handler = null;
			object temp = null;
			SBDC.TElDCAsyncState state = sbx200k9.a(A_0, asyncDocumentID, (externalCrypto.Mode == 4));
			byte[] data;
			try
			{
				self.a(
					0, 
					"PDFSigner.BeforeExtractAsyncData.AsyncState", 
					state
					);
				handler = new SBPAdES.TElPDFAdvancedPublicKeySecurityHandler();
				try
				{
					self.a(
						0, 
						"PDFSigner.BeforeExtractAsyncData.Handler", 
						handler
						);
					data = SBPDF.TElPDFDocument.ExtractAdditionalDataFromAsyncState(
						handler, 
						state
						);
				}
				finally
				{
					temp = handler;
					sbx200jo.a(ref temp);
					handler = (SBPAdES.TElPDFAdvancedPublicKeySecurityHandler)temp;
				}
				return SBStrUtils.__Global.UTF8ToStr(data);
			}
			finally
			{
				temp = state;
				sbx200jo.a(ref temp);
				state = (SBDC.TElDCAsyncState)temp;
			}
		}

		/// <summary>
		/// The public properties below forward to the short-named accessors above; which accessor
		/// each one uses decides the field or settings member it touches.
		/// </summary>
		public string OutputFile
		{
			get
			{
				sbx200ee self = this;
				return self.h();
			}
			set
			{
				sbx200ee self = this;
				self.c(value);
			}
		}

		public System.IO.Stream OutputStream
		{
			get
			{
				sbx200ee self = this;
				return self.j();
			}
			set
			{
				sbx200ee self = this;
				self.a(value);
			}
		}

		public byte[] OutputBytes
		{
			get
			{
				sbx200ee self = this;
				return self.k();
			}
		}

		/// <summary>
		/// Setting this property stores a clone of the given certificate, not the object itself.
		/// </summary>
		public sbx200w SigningCertificate
		{
			get
			{
				sbx200ee self = this;
				return self.m();
			}
			set
			{
				sbx200ee self = this;
				self.a(value);
			}
		}

		/// <summary>
		/// Setting this property copies into the internal store; reading it returns either that
		/// store or null.
		/// </summary>
		public sbx200u SigningChain
		{
			get
			{
				sbx200ee self = this;
				return self.n();
			}
			set
			{
				sbx200ee self = this;
				self.a(value);
			}
		}

		public string TimestampServer
		{
			get
			{
				sbx200ee self = this;
				return self.o();
			}
			set
			{
				sbx200ee self = this;
				self.d(value);
			}
		}

		/// <summary>
		/// Setting this property copies into the existing signature object instead of replacing it.
		/// </summary>
		public sbx200ef Signature
		{
			get
			{
				sbx200ee self = this;
				return self.p();
			}
			set
			{
				sbx200ee self = this;
				self.a(value);
			}
		}

		public int FieldIndex
		{
			get
			{
				sbx200ee self = this;
				return self.r();
			}
			set
			{
				sbx200ee self = this;
				self.a(value);
			}
		}

		public bool OfflineMode
		{
			get
			{
				sbx200ee self = this;
				return self.s();
			}
			set
			{
				sbx200ee self = this;
				self.a(value);
			}
		}

		public int GracePeriod
		{
			get
			{
				sbx200ee self = this;
				return self.t();
			}
			set
			{
				sbx200ee self = this;
				self.b(value);
			}
		}

		/// <summary>
		/// SignInternal can overwrite this value when emptyFullFieldName matches an empty field.
		/// </summary>
		public int EmptyFieldIndex
		{
			get
			{
				sbx200ee self = this;
				return self.u();
			}
			set
			{
				sbx200ee self = this;
				self.c(value);
			}
		}

		public int RevocationCheck
		{
			get
			{
				sbx200ee self = this;
				return self.x();
			}
			set
			{
				sbx200ee self = this;
				self.d(value);
			}
		}

		public string ClaimedSigningTime
		{
			get
			{
				sbx200ee self = this;
				return self.z();
			}
			set
			{
				sbx200ee self = this;
				self.g(value);
			}
		}

		public string ValidationLog
		{
			get
			{
				sbx200ee self = this;
				return self.a1();
			}
		}

		/// <summary>
		/// Read by ApplyProfile, ApplyProfilePolicy and Update; an empty profile disables all
		/// profile rules.
		/// </summary>
		public string Profile
		{
			get
			{
				sbx200ee self = this;
				return self.a2();
			}
			set
			{
				sbx200ee self = this;
				self.h(value);
			}
		}

		public sbx200u TrustedCertificates
		{
			get
			{
				sbx200ee self = this;
				return self.aa();
			}
			set
			{
				sbx200ee self = this;
				self.b(value);
			}
		}

		public sbx200u KnownCertificates
		{
			get
			{
				sbx200ee self = this;
				return self.ab();
			}
			set
			{
				sbx200ee self = this;
				self.c(value);
			}
		}

		public sbx200u BlockedCertificates
		{
			get
			{
				sbx200ee self = this;
				return self.ac();
			}
			set
			{
				sbx200ee self = this;
				self.d(value);
			}
		}

		public sbx200ac KnownCRLs
		{
			get
			{
				sbx200ee self = this;
				return self.ad();
			}
			set
			{
				sbx200ee self = this;
				self.a(value);
			}
		}

		public sbx200ad KnownOCSPs
		{
			get
			{
				sbx200ee self = this;
				return self.ae();
			}
			set
			{
				sbx200ee self = this;
				self.a(value);
			}
		}

		public sbx200ab ExternalCrypto
		{
			get
			{
				sbx200ee self = this;
				return self.av();
			}
		}

		public sbx200ae Proxy
		{
			get
			{
				sbx200ee self = this;
				return self.aw();
			}
		}

		public sbx200af SocketSettings
		{
			get
			{
				sbx200ee self = this;
				return self.ax();
			}
		}

		public sbx200ag TLSSettings
		{
			get
			{
				sbx200ee self = this;
				return self.ay();
			}
		}

		public sbx200u TLSClientChain
		{
			get
			{
				sbx200ee self = this;
				return self.az();
			}
			set
			{
				sbx200ee self = this;
				self.e(value);
			}
		}

		public sbx200u TLSServerChain
		{
			get
			{
				sbx200ee self = this;
				return self.a0();
			}
		}

		/// <summary>
		/// Handlers are combined into externalSignHandler. Removing the last one leaves the field
		/// null, as Delegate.Remove returns null in that case.
		/// </summary>
		[sbx200jj("ExternalSign")]
		public event sbx200jy OnExternalSign
		{
			add
			{
				externalSignHandler = System.Delegate.Combine(externalSignHandler, value) as sbx200jy;
			}
			remove
			{
				externalSignHandler = System.Delegate.Remove(externalSignHandler, value) as sbx200jy;
			}
		}

		/// <summary>
		/// Returns the shared ob instance that describes and constructs this type.
		/// </summary>
		public override sbx200t.lj cd()
		{
			return sbx200ee.ob.a;
		}

		/// <summary>
		/// Writes one fixed policy into the first signer: the identifier, a SHA-256 policy hash, a
		/// URI qualifier, and a user-notice qualifier built from the owner's notice fields by the
		/// same rule HandleBeforeSign uses. It is static and reaches those fields through
		/// context.Owner.
		/// </summary>
		private static void ApplyPolicy(ref PolicyContext context, string policyId, string policyUri, string policyHash)
		{
			context.Message[0].SignaturePolicy.Included = true;
			context.Message[0].SignaturePolicy.Signed = true;
			context.Message[0].SignaturePolicy.PolicyIdentifier = SBStrUtils.__Global.StrToOID(policyId);
			context.Message[0].SignaturePolicy.PolicyHash.HashAlgorithm = sbx200kj.e("SHA256");
			context.Message[0].SignaturePolicy.PolicyHash.HashValue = sbx200jo.e(policyHash);
			int qualifier = context.Message[0].SignaturePolicy.AddQualifier();
			context.Message[0].SignaturePolicy[qualifier].QualifierType = SBCMS.TSBSigPolicyQualifierType.spqtURI;
			context.Message[0].SignaturePolicy[qualifier].URI = policyUri;
			string organization = context.Owner.policyUNOrganization;
			int organizationLength;
			if (organization != null)
			{
				organizationLength = organization.Length;
			}
			else
			{
				organizationLength = 0;
			}
			bool hasUserNotice;
			if (organizationLength > 0)
			{
				hasUserNotice = true;
			}
			else
			{
				string explicitText = context.Owner.policyExplicitText;
				int explicitTextLength;
				if (explicitText != null)
				{
					explicitTextLength = explicitText.Length;
				}
				else
				{
					explicitTextLength = 0;
				}
				hasUserNotice = explicitTextLength > 0;
			}
			if (hasUserNotice)
			{
				qualifier = context.Message[0].SignaturePolicy.AddQualifier();
				context.Message[0].SignaturePolicy[qualifier].QualifierType = SBCMS.TSBSigPolicyQualifierType.spqtUserNotice;
				context.Message[0].SignaturePolicy[qualifier].ExplicitText = context.Owner.policyExplicitText;
				context.Message[0].SignaturePolicy[qualifier].Organization = context.Owner.policyUNOrganization;
				int[] numbers = context.Owner.policyUNNumbers;
				int numberCount;
				if (numbers != null)
				{
					numberCount = ((System.Array) numbers).Length;
				}
				else
				{
					numberCount = 0;
				}
				int noticeIndex;
				int last = numberCount - 1;
				for (int i = 0; i <= last; i++)
				{
					noticeIndex = context.Message[0].SignaturePolicy[qualifier].AddNoticeNumber();
					context.Message[0].SignaturePolicy[qualifier][noticeIndex] = context.Owner.policyUNNumbers[i];
				}
			}
		}

		/// <summary>
		/// Singleton factory tied to this type: ce reports sbx200ee and cf builds a new instance
		/// from the two constructor arguments. The static a hides the base class's member of the
		/// same name, and the static constructor creates the only instance made here.
		/// </summary>
		public class ob : sbx200d9.ny
		{
			public new static readonly sbx200ee.ob a;

			protected ob()
			{
			}

			static ob()
			{
				a = new sbx200ee.ob();
			}

			public override System.Type ce()
			{
				return typeof(sbx200ee);
			}

			public override object cf(object A_0, object A_1)
			{
				return new sbx200ee(A_0, A_1);
			}
		}

		/// <summary>
		/// Bundles the CMS message and the signer that ApplyPolicy receives by reference.
		/// </summary>
		private struct PolicyContext
		{
			public SBCMS.TElSignedCMSMessage Message;
			
			public sbx200ee Owner;
		}

	}

}
