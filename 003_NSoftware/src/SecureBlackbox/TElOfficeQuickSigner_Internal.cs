/*
 * Signs an office document (binary, Open XML, Open XPS or OpenDocument) taken from a file, a
 * stream or a byte buffer, and writes the signed result to a file, a stream or OutputBytes. Every
 * signing call follows the same path: DoSign checks the inputs, PrepareSigning copies the input
 * into a work stream (in memory, or in a temp file inside the backup directory) and opens it, and
 * a handler is chosen to match the document's format. The work then ends in one of three ways:
 * signing with the certificate's key, signing through the owner's ExternalSign event, or starting
 * an asynchronous signature whose state is returned. CloseDocument and FullCleanup always run
 * afterwards, and they write the output only when signing completed. SignAsyncEnd reopens the
 * document that SignAsyncBegin produced and completes the last signature in it, and the
 * GetConfigValue/SetConfigValue pair reads and writes the same fields by name.
 */
using System;
using System.IO;

namespace SecureBlackbox
{
	/// <summary>
	/// Signer component that holds the signing settings between calls. Each Sign, SignExternal,
	/// SignAsyncBegin or SignAsyncEnd call opens, processes and closes its own copy of the
	/// document.
	/// </summary>
	[ SBClientEntity("OfficeQuickSigner", 4359, "") ]
	public class TElOfficeQuickSigner_Internal : TElCustomSigner_Internal
	{
		/// <summary>
		/// Holds the delegates attached through the OnExternalSign event accessors.
		/// </summary>
		protected TSBExternalSignEvent FOnExternalSign;
		/// <summary>
		/// Set only when the constructor's owner is an OfficeQuickSigner, and null otherwise. With
		/// no owner, remote signing returns an empty signature and the DocumentLoaded notification
		/// is skipped.
		/// </summary>
		protected OfficeQuickSigner FOwner;
		
		/// <summary>
		/// Path of the temporary copy made inside FFileBackupDirectory. It stays empty when the
		/// work stream lives in memory, and FullCleanup deletes the file only when this is
		/// non-empty.
		/// </summary>
		protected string FInternalInputFile;
		
		/// <summary>
		/// The output file and FOutputStream cannot both be set; DoSign and _SignAsyncEnd reject
		/// that combination before any work is done.
		/// </summary>
		protected string FOutputFile;
		
		protected System.IO.Stream FOutputStream;
		
		/// <summary>
		/// Reset to an empty buffer at the start of DoSign. It is filled from FinalizeWriting only
		/// when the document is written back, so a failed run leaves it empty.
		/// </summary>
		protected byte[] FOutputBytes;
		
		/// <summary>
		/// A clone made by SigningCertificateSet and owned by this object, which frees it on
		/// reassignment and in Destroy.
		/// </summary>
		protected TElX509Certificate_Internal FSigningCertificate;
		
		/// <summary>
		/// Owned collection that holds the intermediate certificates. Its contents are added after
		/// the signing certificate when the chain used for signing is built.
		/// </summary>
		protected TElX509CertificateCollection_Internal FSigningChain;
		
		/// <summary>
		/// Either points to FSigningChain or is null. This lets SigningChainGet return null after
		/// null was assigned, even though the owned collection still exists.
		/// </summary>
		protected TElX509CertificateCollection_Internal FAssignedSigningChain;
		
		/// <summary>
		/// Ranges over 0..5: 0 accepts any document format, 1 and 2 need a binary document, 3 Open
		/// XML, 4 Open XPS and 5 OpenDocument. On a binary document, 1 selects the CryptoAPI
		/// handler.
		/// </summary>
		protected int FSignatureType;
		
		/// <summary>
		/// Hash algorithm name. It is checked when set, and an empty value becomes SHA256. It is
		/// converted to an XML digest method for every XML-based handler and is passed as the
		/// algorithm to ExternalSign.
		/// </summary>
		protected string FHashAlgorithm;
		
		/// <summary>
		/// Used only for Open XML. True adds the whole document to the signature, and false adds
		/// only the main office document part.
		/// </summary>
		protected bool FSignDocument;
		
		/// <summary>
		/// Used only for Open XPS, where it adds the signature origin to the signed content.
		/// </summary>
		protected bool FSignSignatureOrigin;
		
		/// <summary>
		/// Used for Open XML and Open XPS to add the core properties part to the signature.
		/// </summary>
		protected bool FSignCoreProperties;
		
		/// <summary>
		/// Template copied into the SignatureInfoV1 of the binary XML and Open XML handlers through
		/// AssignSignatureInfo. The SignatureInfo* accessors and config names read and write it
		/// directly.
		/// </summary>
		protected SBOfficeXMLCore.TElOfficeXMLSignatureInfoV1 FSignatureInfo;
		
		/// <summary>
		/// The exact, case-sensitive value "#auto" leaves the handler's own id in place. Any other
		/// value is assigned as SignatureId on Open XML and OpenDocument handlers.
		/// </summary>
		protected string FSignatureId;
		
		/// <summary>
		/// -1 means no signature line. A value of 0 or more must name an existing Open XML
		/// signature line that has no handler yet, and the new handler is bound to it.
		/// </summary>
		protected int FSignatureLineIndex;
		
		/// <summary>
		/// Both times start as an empty date-time. They are applied only to the binary CryptoAPI
		/// handler.
		/// </summary>
		protected System.DateTime FExpireTime;
		
		protected System.DateTime FSignTime;
		
		/// <summary>
		/// Sent as DocumentID in the asynchronous request parameters and passed to ToAsyncState
		/// when a returned state is parsed.
		/// </summary>
		protected string FAsyncDocumentID;
		
		/// <summary>
		/// External-signing settings (method, mode, keys, data, hash options). Created in the
		/// constructor and freed in Destroy.
		/// </summary>
		protected TElExternalSignQuick_Internal FExternalCrypto;
		
		/// <summary>
		/// Set at the start of each DoSign call. The prepare-signature callback reads it to decide
		/// whether to route signing through ExternalSign, so it must be assigned before any handler
		/// signs.
		/// </summary>
		protected bool FFlagExternal;

		
		/// <summary>
		/// Accepts only an OfficeQuickSigner. Any other value leaves FOwner unchanged, which after
		/// construction means null.
		/// </summary>
		protected virtual void SetOwner(object AValue)
		{
			if (AValue is OfficeQuickSigner)
			{
				this.FOwner = AValue as OfficeQuickSigner;
			}
		}
		
		/// <summary>
		/// Passes the variable to Utils_Intern.FreeAndNil through an object local, then writes back
		/// whatever the helper left there, cast to T. This lets typed fields and locals share one
		/// helper.
		/// </summary>
		private static void FreeAndNil<T>(ref T AObject) where T : class
		{
			object LObject = AObject;
			Utils_Intern.FreeAndNil(ref LObject);
			AObject = LObject as T;
		}
		
		/// <summary>
		/// Runs one signing pass. AExternal routes the signature through ExternalSign, and
		/// AAsyncBegin builds a distributed-signing request instead of producing a final signature.
		/// It returns the async state only in the AAsyncBegin case and returns null otherwise.
		/// </summary>
		protected SBDC.TElDCAsyncState DoSign(bool AExternal, bool AAsyncBegin)
		{
			SBDC.TElDCAsyncState result;
			
			SBCustomCertStorage.TElMemoryCertStorage LChain;
			
			SBOfficeSecurity.TElOfficeBinaryCryptoAPISignatureHandler LOCAPISignatureHandler;
			
			SBOfficeSecurity.TElOfficeBinaryXMLSignatureHandler LOXMLSignatureHandler;
			
			SBOfficeSecurity.TElOfficeOpenXMLSignatureHandler LOOXMLSignatureHandler;
			
			SBOfficeSecurity.TElOfficeOpenXPSSignatureHandler LOOXPSSignatureHandler;
			
			SBOfficeSecurity.TElOpenOfficeSignatureHandler LOpenOfficeSignatureHandler;
			SBDCSec.TElDCParameters LDCParameters;
			SBDCSec.TElDCClientPSKRequestSignatureHandler LClientPSKRequestSignatureHandler;
			
			SBDC.TSBDCAsyncSignMethod LAsyncSignMethod;
			bool LCompleted;
			bool CanRead;
			
			result = null;
			this.FFlagExternal = AExternal;
			// An input buffer counts only when it holds at least one byte, so a zero-length array
			// with no file and no stream is reported as missing input.
			CanRead = !(Utils_Intern.IsStringEmpty(this.FInputFile)) || !((this.FInputStream == null)) || ((this.FInputBytes != null) && (this.FInputBytes.Length != 0));
			if (!(CanRead))
			{
				Utils_Intern.Error(1048578, "Neither input filename nor an input stream have been provided");
			}
			
			// A file and a stream together are rejected. A byte buffer set alongside either one is
			// not an error, but PrepareSigning then ignores the buffer.
			if (!(Utils_Intern.IsStringEmpty(this.FInputFile)) && !((this.FInputStream == null)))
			{
				Utils_Intern.Error(1048578, "Either input filename or input stream should be specified, but not both");
			}
			
			if (!(Utils_Intern.IsStringEmpty(this.FInputFile)) && !(System.IO.File.Exists(this.FInputFile)))
			{
				Utils_Intern.Error(24117249, "The input file does not exist");
			}
			
			if (!(Utils_Intern.IsStringEmpty(this.FOutputFile)) && !((this.FOutputStream == null)))
			{
				Utils_Intern.Error(1048578, "Either output filename or output stream should be specified, but not both");
			}
			
			// The certificate and its private key are required only for plain local signing.
			// External signing gets the signature from the event, and async begin gets it from the
			// remote service.
			if (!(((this.FFlagExternal)) || ((AAsyncBegin))))
			{
				if (((this.FSigningCertificate == null) || ((this.FSigningCertificate.NativeCertificate == null))))
				{
					Utils_Intern.Error(1048578, "No signing certificate is provided");
				}
				
				if (!(this.FSigningCertificate.NativeCertificate.PrivateKeyExists))
				{
					Utils_Intern.Error(1048581, "The certificate does not have an associated private key");
				}
			}
			
			// Cleared before any work so that a caller never sees bytes left over from an earlier
			// run when this one fails.
			this.FOutputBytes = Utils_Intern.EmptyBuffer();
			LCompleted = false;
			LClientPSKRequestSignatureHandler = null;
			LDCParameters = null;
			// Runs before the try block. If loading fails, PrepareSigning does its own cleanup, so
			// the finally block below only runs for a document that is actually open.
			this.PrepareSigning();
			// Collects the certificates passed to the handlers. A count of exactly one selects the
			// single-certificate overloads, and larger counts pass the whole storage.
			LChain = new SBCustomCertStorage.TElMemoryCertStorage((SBBaseClasses.Component)null);
			try
			{
				// Needs FDocument, so it can only run after PrepareSigning. For example,
				// SignatureType 3 on a binary document fails here before any handler is added.
				if (!(this.IsSignatureSupported()))
				{
					Utils_Intern.Error(1048578, "Selected signature type cannot be used with the document format");
				}
				
				// Builds the parameters of the asynchronous request: PKCS#1 signing, a request for
				// the certificate chain, and authenticated requests signed with the external KeyID
				// and KeySecret under the external hash algorithm.
				if ((AAsyncBegin))
				{
					LAsyncSignMethod = SBDC.TSBDCAsyncSignMethod.asmPKCS1;
					// Only method 0 is accepted, and it maps to PKCS#1; every other method raises
					// an error.
					if (this.FExternalCrypto.Method == 0)
					{
						LAsyncSignMethod = SBDC.TSBDCAsyncSignMethod.asmPKCS1;
					}
					else
					{
						Utils_Intern.Error(1048578, "Unsupported async sign method");
					}
					
					LClientPSKRequestSignatureHandler = new SBDCSec.TElDCClientPSKRequestSignatureHandler();
					LDCParameters = new SBDCSec.TElDCParameters();
					// The neocps parameter is added only when the external setting is non-empty,
					// and both the name and the value are sent as UTF-8.
					if (((this.FExternalCrypto.NEOCPS) != null) && ((this.FExternalCrypto.NEOCPS.Length > 0)))
					{
						LDCParameters.Parameters.Add(SBStrUtils.__Global.StrToUTF8("neocps"), SBStrUtils.__Global.StrToUTF8(this.FExternalCrypto.NEOCPS), 0);
					}
					
					LClientPSKRequestSignatureHandler.KeyID = this.FExternalCrypto.KeyID;
					LClientPSKRequestSignatureHandler.KeySecret = this.FExternalCrypto.KeySecret;
					LDCParameters.AsyncSignMethod = LAsyncSignMethod;
					LDCParameters.RequestedCertificates = SBDC.TSBDCRequestedCertificatesOption.rcoChain;
					LDCParameters.SecurityParameters.SignatureHandler = LClientPSKRequestSignatureHandler;
					LDCParameters.SecurityParameters.UseAuthenticatedRequests = true;
					LDCParameters.SecurityParameters.HashAlgorithm = this.FExternalCrypto.HashAlgorithm;
					LDCParameters.PublicKeyAlgorithm = this.FExternalCrypto.PublicKeyAlgorithm;
					LDCParameters.DocumentID = this.FAsyncDocumentID;
				}
				
				try
				{
					// The signing certificate goes in first, followed by the assigned chain. With
					// no chain the count is 1, and with a certificate plus two intermediates it is
					// 3.
					LChain.Clear();
					if (!(this.FSigningCertificate == null))
					{
						if (!(this.FSigningCertificate.NativeCertificate == null))
						{
							LChain.Add((SBX509.TElX509Certificate)this.FSigningCertificate.NativeCertificate, true);
						}
					}
					
					OfficeXMLUtils_Intern.CopyCertificates(this.FSigningChain, LChain, false);
					// The format is chosen by which document object is non-null, checked in this
					// order: binary, Open XML, Open XPS, OpenDocument. If none is set, the
					// document is reported as unsupported.
					if (!(this.FDocument.BinaryDocument == null))
					{
						// Type 1 uses the CryptoAPI handler. That handler has no prepare-signature
						// callback to hook remote signing, so external signing is refused for it.
						if ((this.FSignatureType == 1))
						{
							if ((this.FFlagExternal))
							{
								Utils_Intern.Error(1048578, "The operation is not supported for this signature type");
							}
							
							LOCAPISignatureHandler = new SBOfficeSecurity.TElOfficeBinaryCryptoAPISignatureHandler((SBBaseClasses.TSBComponentBase)null);
							// The handler is attached to the document before it is configured, so
							// that signing and async initiation work on the document's own
							// handler.
							this.FDocument.AddSignature(LOCAPISignatureHandler, true);
							LOCAPISignatureHandler.SignTime = this.FSignTime;
							LOCAPISignatureHandler.ExpireTime = this.FExpireTime;
							LOCAPISignatureHandler.Certificate = this.FSigningCertificate.NativeCertificate;
							OfficeXMLUtils_Intern.CopyCertificates(this.FSigningChain, LOCAPISignatureHandler.IntermediateCertificatesStorage, false);
							// Listeners are notified with the document and then with the
							// configured handler, both before signing, so they can still adjust
							// either one.
							this.Notify(0, "OfficeSigner.BeforeSign.OfficeDocument", this.FDocument);
							this.Notify(0, "OfficeSigner.BeforeSign.OfficeBinaryCryptoAPISignatureHandler", LOCAPISignatureHandler);
							if ((AAsyncBegin))
							{
								// The CryptoAPI async call passes no certificate argument; the
								// handler already carries Certificate and the intermediate storage
								// set above.
								result = LOCAPISignatureHandler.InitiateAsyncSign(LDCParameters, SBStrUtils.__Global.StrToUTF8(this.FExternalCrypto.Data));
							}
							else
							{
								LOCAPISignatureHandler.Sign();
							}
						}
						else
						{
							// Every other type on a binary document uses the XML handler. Its
							// prepare-signature callback switches the signer to remote signing
							// when FFlagExternal is set.
							LOXMLSignatureHandler = new SBOfficeSecurity.TElOfficeBinaryXMLSignatureHandler((SBBaseClasses.TSBComponentBase)null);
							this.FDocument.AddSignature(LOXMLSignatureHandler, true);
							LOXMLSignatureHandler.OnPrepareSignature += new SBOfficeSecurity.TSBOfficeXMLPrepareSignatureEvent(SB_TElOfficeBinaryXMLSignatureHandler_OnPrepareSignature);
							LOXMLSignatureHandler.DigestMethod = SBXMLSec.__Global.HashAlgorithmToDigestMethod(SignUtils_Intern.HashAlgorithmByName(this.FHashAlgorithm));
							this.AssignSignatureInfo(LOXMLSignatureHandler.SignatureInfoV1);
							LOXMLSignatureHandler.OwnXAdESProcessor = true;
							LOXMLSignatureHandler.XAdESProcessor = CreateXAdESProcessor();
							this.Notify(0, "OfficeSigner.BeforeSign.OfficeDocument", this.FDocument);
							this.Notify(0, "OfficeSigner.BeforeSign.OfficeBinaryXMLSignatureHandler", LOXMLSignatureHandler);
							if ((AAsyncBegin))
							{
								// Example: a certificate with no assigned chain gives a count of
								// 1, so that certificate alone is sent; with intermediates the
								// whole storage is sent instead.
								if ((LChain.Count == 1))
								{
									result = LOXMLSignatureHandler.InitiateAsyncSign(LDCParameters, LChain[0], true, SBStrUtils.__Global.StrToUTF8(this.FExternalCrypto.Data));
								}
								else
								{
									result = LOXMLSignatureHandler.InitiateAsyncSign(LDCParameters, LChain, SBStrUtils.__Global.StrToUTF8(this.FExternalCrypto.Data));
								}
							}
							else
							{
								if ((LChain.Count == 1))
								{
									LOXMLSignatureHandler.Sign((SBX509.TElX509Certificate)this.FSigningCertificate.NativeCertificate);
								}
								else
								{
									LOXMLSignatureHandler.Sign(LChain);
								}
							}
						}
					}
					else if (!(this.FDocument.OpenXMLDocument == null))
					{
						// Rejected when the index is at or past the line count, or when the line
						// already has a handler. With two lines, index 2 fails, while -1 skips the
						// check entirely.
						if (((this.FSignatureLineIndex >= 0) && ((this.FSignatureLineIndex >= this.FDocument.OpenXMLDocument.SignatureLineCount) || !((this.FDocument.OpenXMLDocument[this.FSignatureLineIndex].SignatureHandler == null)))))
						{
							Utils_Intern.Error(1048578, "Signature line index is out of bounds");
						}
						
						// For an Open XML workbook that has no signatures yet, the calculation
						// mode is switched to Manual before the signature is added.
						if ((!((this.FDocument.IsSigned)) && ((this.FDocument.OpenXMLDocument.DocumentType == SBOfficeXMLCore.TSBOfficeOpenXMLDocumentType.XDT_WORKBOOK))))
						{
							if ((this.FDocument.OpenXMLDocument.WorkbookCalculationMode != SBOffice.TSBOfficeWorkbookCalculationMode.Manual))
							{
								this.FDocument.OpenXMLDocument.WorkbookCalculationMode = SBOffice.TSBOfficeWorkbookCalculationMode.Manual;
							}
						}
						
						LOOXMLSignatureHandler = new SBOfficeSecurity.TElOfficeOpenXMLSignatureHandler((SBBaseClasses.TSBComponentBase)null);
						this.FDocument.AddSignature(LOOXMLSignatureHandler, true);
						LOOXMLSignatureHandler.OnPrepareSignature += new SBOfficeSecurity.TSBOfficeXMLPrepareSignatureEvent(SB_TElOfficeBinaryXMLSignatureHandler_OnPrepareSignature);
						LOOXMLSignatureHandler.DigestMethod = SBXMLSec.__Global.HashAlgorithmToDigestMethod(SignUtils_Intern.HashAlgorithmByName(this.FHashAlgorithm));
						if ((this.FSignDocument))
						{
							LOOXMLSignatureHandler.AddDocument();
						}
						else
						{
							// With SignDocument false, only the main office document part is
							// covered, not every part of the package.
							LOOXMLSignatureHandler.AddPart(this.FDocument.OpenXMLDocument.OfficeDocumentPart);
						}
						
						if ((this.FSignCoreProperties))
						{
							LOOXMLSignatureHandler.AddCoreProperties();
						}
						
						this.AssignSignatureInfo(LOOXMLSignatureHandler.SignatureInfoV1);
						// An ordinal comparison, so a value such as "#AUTO" is treated as an
						// explicit id rather than the default.
						if (!((System.String.Compare(this.FSignatureId, "#auto") == 0)))
						{
							LOOXMLSignatureHandler.SignatureId = this.FSignatureId;
						}
						
						if ((this.FSignatureLineIndex >= 0))
						{
							// Binding the handler to the chosen line is also what makes a later
							// call with the same index fail the check above.
							this.FDocument.OpenXMLDocument[this.FSignatureLineIndex].SignatureHandler = LOOXMLSignatureHandler;
						}
						
						// The handler is told it owns the XAdES processor. In this class
						// CreateXAdESProcessor returns null, and a subclass may override it to
						// supply one.
						LOOXMLSignatureHandler.OwnXAdESProcessor = true;
						LOOXMLSignatureHandler.XAdESProcessor = CreateXAdESProcessor();
						this.Notify(0, "OfficeSigner.BeforeSign.OfficeDocument", this.FDocument);
						this.Notify(0, "OfficeSigner.BeforeSign.OfficeOpenXMLSignatureHandler", LOOXMLSignatureHandler);
						if ((AAsyncBegin))
						{
							if ((LChain.Count == 1))
							{
								// Open XML embeds the certificate inside the signature, while the
								// Open XPS branch below uses a separate certificate part.
								result = LOOXMLSignatureHandler.InitiateAsyncSign(LDCParameters, LChain[0], SBOfficeSecurity.TSBOfficeOpenXMLEmbedCertificate.InSignature, SBStrUtils.__Global.StrToUTF8(this.FExternalCrypto.Data));
							}
							else
							{
								result = LOOXMLSignatureHandler.InitiateAsyncSign(LDCParameters, LChain, SBOfficeSecurity.TSBOfficeOpenXMLEmbedCertificate.InSignature, SBStrUtils.__Global.StrToUTF8(this.FExternalCrypto.Data));
							}
						}
						else
						{
							if ((LChain.Count == 1))
							{
								LOOXMLSignatureHandler.Sign((SBX509.TElX509Certificate)this.FSigningCertificate.NativeCertificate);
							}
							else
							{
								LOOXMLSignatureHandler.Sign(LChain);
							}
						}
					}
					else if (!(this.FDocument.OpenXPSDocument == null))
					{
						// Open XPS always signs the whole document. It ignores SignDocument,
						// SignatureId, the signature line and the signature info template.
						LOOXPSSignatureHandler = new SBOfficeSecurity.TElOfficeOpenXPSSignatureHandler((SBBaseClasses.TSBComponentBase)null);
						this.FDocument.AddSignature(LOOXPSSignatureHandler, true);
						LOOXPSSignatureHandler.OnPrepareSignature += new SBOfficeSecurity.TSBOfficeXMLPrepareSignatureEvent(SB_TElOfficeBinaryXMLSignatureHandler_OnPrepareSignature);
						LOOXPSSignatureHandler.DigestMethod = SBXMLSec.__Global.HashAlgorithmToDigestMethod(SignUtils_Intern.HashAlgorithmByName(this.FHashAlgorithm));
						LOOXPSSignatureHandler.AddDocument();
						if ((this.FSignCoreProperties))
						{
							LOOXPSSignatureHandler.AddCoreProperties();
						}
						
						if ((this.FSignSignatureOrigin))
						{
							LOOXPSSignatureHandler.AddSignatureOrigin();
						}
						
						LOOXPSSignatureHandler.OwnXAdESProcessor = true;
						LOOXPSSignatureHandler.XAdESProcessor = CreateXAdESProcessor();
						this.Notify(0, "OfficeSigner.BeforeSign.OfficeDocument", this.FDocument);
						this.Notify(0, "OfficeSigner.BeforeSign.OfficeOpenXPSSignatureHandler", LOOXPSSignatureHandler);
						if ((AAsyncBegin))
						{
							if ((LChain.Count == 1))
							{
								result = LOOXPSSignatureHandler.InitiateAsyncSign(LDCParameters, LChain[0], SBOfficeSecurity.TSBOfficeOpenXMLEmbedCertificate.InCertificatePart, SBStrUtils.__Global.StrToUTF8(this.FExternalCrypto.Data));
							}
							else
							{
								result = LOOXPSSignatureHandler.InitiateAsyncSign(LDCParameters, LChain, SBOfficeSecurity.TSBOfficeOpenXMLEmbedCertificate.InCertificatePart, SBStrUtils.__Global.StrToUTF8(this.FExternalCrypto.Data));
							}
						}
						else
						{
							if ((LChain.Count == 1))
							{
								LOOXPSSignatureHandler.Sign((SBX509.TElX509Certificate)this.FSigningCertificate.NativeCertificate);
							}
							else
							{
								LOOXPSSignatureHandler.Sign(LChain);
							}
						}
					}
					else if (!(this.FDocument.OpenDocument == null))
					{
						// OpenDocument adds the whole document and honours SignatureId, but not
						// core properties, signature info or signature lines.
						LOpenOfficeSignatureHandler = new SBOfficeSecurity.TElOpenOfficeSignatureHandler((SBBaseClasses.TSBComponentBase)null);
						this.FDocument.AddSignature(LOpenOfficeSignatureHandler, true);
						LOpenOfficeSignatureHandler.OnPrepareSignature += new SBOfficeSecurity.TSBOfficeXMLPrepareSignatureEvent(SB_TElOfficeBinaryXMLSignatureHandler_OnPrepareSignature);
						LOpenOfficeSignatureHandler.DigestMethod = SBXMLSec.__Global.HashAlgorithmToDigestMethod(SignUtils_Intern.HashAlgorithmByName(this.FHashAlgorithm));
						LOpenOfficeSignatureHandler.AddDocument();
						if (!((System.String.Compare(this.FSignatureId, "#auto") == 0)))
						{
							LOpenOfficeSignatureHandler.SignatureId = this.FSignatureId;
						}
						
						LOpenOfficeSignatureHandler.OwnXAdESProcessor = true;
						LOpenOfficeSignatureHandler.XAdESProcessor = CreateXAdESProcessor();
						this.Notify(0, "OfficeSigner.BeforeSign.OfficeDocument", this.FDocument);
						this.Notify(0, "OfficeSigner.BeforeSign.OpenOfficeSignatureHandler", LOpenOfficeSignatureHandler);
						if ((AAsyncBegin))
						{
							if ((LChain.Count == 1))
							{
								result = LOpenOfficeSignatureHandler.InitiateAsyncSign(LDCParameters, LChain[0], SBStrUtils.__Global.StrToUTF8(this.FExternalCrypto.Data));
							}
							else
							{
								result = LOpenOfficeSignatureHandler.InitiateAsyncSign(LDCParameters, LChain, SBStrUtils.__Global.StrToUTF8(this.FExternalCrypto.Data));
							}
						}
						else
						{
							if ((LChain.Count == 1))
							{
								LOpenOfficeSignatureHandler.Sign((SBX509.TElX509Certificate)this.FSigningCertificate.NativeCertificate);
							}
							else
							{
								LOpenOfficeSignatureHandler.Sign(LChain);
							}
						}
					}
					else
					{
						Utils_Intern.Error(24117250, "Unsupported document format");
					}
					
					// This notification and LCompleted are reached only if every step above
					// succeeded. LCompleted alone decides whether CloseDocument writes the result.
					this.Notify(0, "OfficeSigner.AfterSign.OfficeDocument", this.FDocument);
					LCompleted = true;
				}
				catch (Exception E)
				{
					// Any failure in the format branches is reported with this message; the
					// original exception is passed along to RaiseError.
					FileUtils_Intern.RaiseError(E, "Failed to sign data");
				}
			}
			finally
			{
				// The order matters: CloseDocument saves the document and FullCleanup produces the
				// output, and only after that does FlushOutput run. The request objects are freed
				// here whether or not signing succeeded.
				FreeAndNil(ref LChain);
				FreeAndNil(ref LDCParameters);
				FreeAndNil(ref LClientPSKRequestSignatureHandler);
				CloseDocument(LCompleted);
				FlushOutput();
			}
			return result;
		}
		

		/// <summary>
		/// Extension point that returns null here. Whatever an override returns is handed to each
		/// XML-based handler, which is marked as its owner.
		/// </summary>
		protected virtual SBXMLAdESIntf.TElXAdESSigner CreateXAdESProcessor()
		{
			SBXMLAdESIntf.TElXAdESSigner result = null;
			return result;
		}
		
		/// <summary>
		/// Empty extension point, called after the document has been closed and written back.
		/// </summary>
		protected virtual void FlushOutput()
		{
		}
		
		/// <summary>
		/// Picks an unused temp path inside FFileBackupDirectory. The path is the input's file name
		/// with its extension replaced by tmp, or based on temp.tmp when the input is a stream. If
		/// that file exists, tmp1, tmp2 and so on are tried in turn.
		/// </summary>
		protected void CreateTempName()
		{
			System.String LInFileName;
			
			if (!(Utils_Intern.IsStringEmpty(this.FInputFile)))
			{
				LInFileName = SBStrUtils.__Global.SBExtractFileName(this.FInputFile);
			}
			else
			{
				LInFileName = "temp.tmp";
			}
			
			this.FInternalInputFile = SBStrUtils.__Global.PathConcatenate(this.FFileBackupDirectory, SBStrUtils.__Global.ReplaceExt(LInFileName, "tmp"));
			{
				int i = 0;
				// Stops at the first name that does not exist yet; with tmp and tmp1 already
				// present, the counter ends at 2.
				while (System.IO.File.Exists(this.FInternalInputFile))
				{
					i++;
					this.FInternalInputFile = SBStrUtils.__Global.PathConcatenate(this.FFileBackupDirectory, SBStrUtils.__Global.ReplaceExt(LInFileName, "tmp" + Utils_Intern.IntToStr(i)));
				}
			}
			
		}
		
		/// <summary>
		/// When AWriteBack is true, FinalizeWriting turns the work stream into the output file,
		/// stream or bytes, so it must run before the work stream is freed. The temp copy is always
		/// deleted afterwards.
		/// </summary>
		protected void FullCleanup(bool AWriteBack)
		{
			if (AWriteBack)
			{
				this.FOutputBytes = FileUtils_Intern.FinalizeWriting(this.FWorkStream, this.FOutputFile, this.FOutputStream, this.FFileBackupDirectory);
			}
			
			FreeAndNil(ref this.FWorkStream);
			if (!(Utils_Intern.IsStringEmpty(this.FInternalInputFile)))
			{
				System.IO.File.Delete(this.FInternalInputFile);
			}
		}
		

		/// <summary>
		/// Fills FWorkStream from the input in one of four ways: a file read into memory, a file
		/// copied to a temp file, a byte buffer, or a stream copied into memory or into a temp
		/// file. It then opens and checks the document.
		/// </summary>
		protected void PrepareSigning()
		{
			System.IO.Stream LFileStream;
			
			this.FInternalInputFile = "";
			if (!(Utils_Intern.IsStringEmpty(this.FInputFile)))
			{
				// With no backup directory, the whole input file is read into memory, and the file
				// itself is only read.
				if ((Utils_Intern.IsStringEmpty(this.FFileBackupDirectory)))
				{
					LFileStream = FileUtils_Intern.OpenFileForRead(this.FInputFile);
					try
					{
						this.FWorkStream = new System.IO.MemoryStream();
						SBStreams.__Global.CopyStream(LFileStream, this.FWorkStream, 0L, SBStreams.__Global.StreamSize(LFileStream), false);
						SBStreams.__Global.SetStreamPosition(this.FWorkStream, 0L);
					}
					finally
					{
						FreeAndNil(ref LFileStream);
					}
				}
				else
				{
					try
					{
						// With a backup directory, the file is copied to a temp name and the work
						// stream is opened on that copy, so the input file itself is never opened
						// for writing here.
						this.CreateTempName();
						System.IO.File.Copy(this.FInputFile, this.FInternalInputFile, true);
					}
					catch (Exception E)
					{
						FileUtils_Intern.RaiseError(E, "Failed to create a temporary file");
					}
					
					this.FWorkStream = FileUtils_Intern.OpenFileStorage(this.FInternalInputFile);
				}
			}
			else if ((this.FInputStream == null))
			{
				// Reached only when there is no file and no stream, so the buffer is used only as
				// a last resort.
				this.FWorkStream = FileUtils_Intern.CreateMemoryStorage(this.FInputBytes);
			}
			else if ((Utils_Intern.IsStringEmpty(this.FFileBackupDirectory)))
			{
				this.FWorkStream = new System.IO.MemoryStream();
				// The stream is copied from offset 0 over its full size, and the copy is rewound
				// to 0 before the document is opened.
				SBStreams.__Global.CopyStream(this.FInputStream, this.FWorkStream, 0L, SBStreams.__Global.StreamSize(this.FInputStream), true);
				SBStreams.__Global.SetStreamPosition(this.FWorkStream, 0L);
			}
			else
			{
				try
				{
					this.CreateTempName();
				}
				catch (Exception E)
				{
					FileUtils_Intern.RaiseError(E, "Failed to create a temporary file");
				}
				
				// A stream input combined with a backup directory is copied into a new temp file
				// rather than into memory.
				this.FWorkStream = FileUtils_Intern.CreateFileStorage(this.FInternalInputFile);
				SBStreams.__Global.CopyStream(this.FInputStream, this.FWorkStream, 0L, SBStreams.__Global.StreamSize(this.FInputStream), true);
				SBStreams.__Global.SetStreamPosition(this.FWorkStream, 0L);
			}
			
			this.FDocument = new SBOffice.TElOfficeDocument();
			try
			{
				// Listeners get the opened document first, and then the owner receives the
				// DocumentLoaded notification.
				this.FDocument.Open(this.FWorkStream);
				this.Notify(0, "OfficeSigner.AfterOpenDocument.OfficeDocument", this.FDocument);
				if (this.FOwner != null)
				{
					this.FOwner.FireNotification("DocumentLoaded", "");
				}
			}
			catch (Exception E)
			{
				// On a load failure the document is freed and the temp data is discarded without
				// writing back before the error is raised.
				FreeAndNil(ref this.FDocument);
				FullCleanup(false);
				FileUtils_Intern.RaiseError(E, "Failed to load the Office file");
			}
			
			// A document that loads but is not signable is cleaned up the same way and rejected.
			if (!(this.FDocument.Signable))
			{
				FreeAndNil(ref this.FDocument);
				FullCleanup(false);
				Utils_Intern.Error(24117251, "The document cannot be signed");
			}
			
		}
		
		/// <summary>
		/// Closes the document and finishes the output. If Close fails, write-back is turned off
		/// and the error is raised, but the finally block still frees the document and removes the
		/// temp data.
		/// </summary>
		protected void CloseDocument(bool AWriteBack)
		{
			try
			{
				try
				{
					this.FDocument.Close();
				}
				catch (Exception E)
				{
					AWriteBack = false;
					FileUtils_Intern.RaiseError(E, "Failed to save the file");
				}
			}
			finally
			{
				FreeAndNil(ref this.FDocument);
				FullCleanup(AWriteBack);
			}
		}
		
		/// <summary>
		/// Checks the chosen SignatureType against the opened document's format. Type 0, and any
		/// value outside 1..5, accepts every format.
		/// </summary>
		protected bool IsSignatureSupported()
		{
			bool result;
			
			result = false;
			switch (this.FSignatureType)
			{
				case 1:
				case 2:
				{
					result = ((this.FDocument.DocumentFormat == SBOffice.TSBOfficeDocumentFormat.dfBinary));
					break;
				}
				
				case 3:
				{
					result = ((this.FDocument.DocumentFormat == SBOffice.TSBOfficeDocumentFormat.dfOpenXML));
					break;
				}
				
				case 4:
				{
					result = ((this.FDocument.DocumentFormat == SBOffice.TSBOfficeDocumentFormat.dfOpenXPS));
					break;
				}
				
				case 5:
				{
					result = ((this.FDocument.DocumentFormat == SBOffice.TSBOfficeDocumentFormat.dfOpenDocument));
					break;
				}
				
				default:
				{
					result = true;
					break;
				}
				
			}
			return result;
		}
		
		/// <summary>
		/// Copies the configured template into a handler's own info object, so that changes the
		/// handler makes do not reach FSignatureInfo.
		/// </summary>
		protected void AssignSignatureInfo(SBOfficeXMLCore.TElOfficeXMLSignatureInfoV1 AInfo)
		{
			AInfo.Assign(this.FSignatureInfo);
		}
		
		
		#region Remote signing
		/// <summary>
		/// Adapter between the XML signer's remote-sign event and DefaultRemoteSignProc. A sender
		/// that is not a TElXMLSigner is passed as null, which makes the algorithm and extra
		/// parameters empty.
		/// </summary>
		protected void SB_TElOfficeBinaryXMLSignatureHandler_OnRemoteSign(object ASender, byte[] AData, ref byte[] ASignature)
		{
			SBXMLSig.TElXMLSigner LSender;
			
			if ((ASender is SBXMLSig.TElXMLSigner))
			{
				LSender = ASender as SBXMLSig.TElXMLSigner;
			}
			else
			{
				LSender = null;
			}
			ASignature = this.DefaultRemoteSignProc(LSender, AData);
		}
		
		/// <summary>
		/// Runs while each XML-based handler prepares its signer. In external mode it selects
		/// PKCS#1, copies ExternalHashCalculation and hooks OnRemoteSign; in normal mode it leaves
		/// the signer untouched.
		/// </summary>
		protected void SB_TElOfficeBinaryXMLSignatureHandler_OnPrepareSignature(object ASender, SBXMLSig.TElXMLSigner Signer)
		{
			if ((this.FFlagExternal))
			{
				if ((this.FExternalCrypto.Method == 0))
				{
					Signer.RemoteSigningParams.SignatureType = SBPublicKeyCrypto.TSBRemoteSignatureType.rstPKCS1;
				}
				else
				{
					Utils_Intern.Error(1048578, "Unsupported async sign method");
				}
				
				Signer.RemoteSigningParams.ExternalHashCalculation = this.FExternalCrypto.ExternalHashCalculation;
				Signer.OnRemoteSign += new SBXMLSig.TSBXMLRemoteSignEvent(SB_TElOfficeBinaryXMLSignatureHandler_OnRemoteSign);
			}
		}

		/// <summary>
		/// Raises the owner's ExternalSign event and returns the signature it supplies. With no
		/// owner an empty buffer is returned; any exception is passed on to the caller.
		/// </summary>
		protected byte[] DefaultRemoteSignProc(SBXMLSig.TElXMLSigner ASigner, byte[] AData)
		{
			byte[] result;
			
			string[] LResult;
			SBXMLSec.TElXMLKeyInfoX509Data LX509KeyInfo;
			SBX509.TElX509Certificate LSignerCert;
			
			string LExtraParams;
			string LAlgorithm;
			
			string LData;
			int LDataLength;
			int LIndex;
			
			if (this.FOwner == null)
			{
				result = Utils_Intern.EmptyBuffer();
				return result;
			}
			
			try
			{
				// Parameters are built only when a signer is known. Without one, ExternalSign
				// receives an empty algorithm and no extra parameters.
				LExtraParams = "";
				LAlgorithm = "";
				if (!(ASigner == null))
				{
					LAlgorithm = this.FHashAlgorithm;
					// ExternalHashCalculation true gives InputIsHash=0, and false gives
					// InputIsHash=1, which is how the handler is told whether the data it receives
					// is already a hash.
					if ((ASigner.RemoteSigningParams.ExternalHashCalculation))
					{
						LExtraParams = "InputIsHash=0";
					}
					else
					{
						LExtraParams = "InputIsHash=1";
					}
					
					if ((ASigner.RemoteSigningParams.SignatureType == SBPublicKeyCrypto.TSBRemoteSignatureType.rstPKCS1))
					{
						// For an RSA-PSS signature method the PSS scheme is named, followed by
						// GetSignParams for the signer certificate when one is found. Example:
						// "InputIsHash=1;Scheme=PSS" plus those parameters.
						if ((SBXMLSec.__Global.IsRSAPSSSignatureMethod(ASigner.SignatureMethod)))
						{
							LExtraParams += ";Scheme=PSS";
							LSignerCert = null;
							if ((ASigner.KeyData is SBXMLSec.TElXMLKeyInfoX509Data))
							{
								LX509KeyInfo = ASigner.KeyData as SBXMLSec.TElXMLKeyInfoX509Data;
								// Any index of 0 or less falls back to 0, so a negative index
								// selects the first certificate in the key info.
								if ((ASigner.RemoteSigningParams.CertificateIndex > 0))
								{
									LIndex = ASigner.RemoteSigningParams.CertificateIndex;
								}
								else
								{
									LIndex = 0;
								}
								
								// When the key info has no storage or too few certificates,
								// LSignerCert stays null and GetSignParams receives null.
								if (((LIndex >= 0) && !((LX509KeyInfo.CertStorage == null)) && (LX509KeyInfo.CertStorage.Count > LIndex)))
								{
									LSignerCert = LX509KeyInfo.CertStorage[LIndex];
								}
							}
							
							LExtraParams += SignUtils_Intern.GetSignParams(LSignerCert);
						}
						else
						{
							LExtraParams += ";Scheme=PKCS1";
						}
					}
				}
				
				if (AData != null)
				{
					LDataLength = AData.Length;
				}
				else
				{
					LDataLength = 0;
				}
				
				// Modes 3 and 4 wrap the outgoing data through CreateSignData and unwrap the
				// answer through ParseSignData. Every other mode passes the data and the answer
				// through as raw strings.
				if (((this.FExternalCrypto.Mode == 3)) || ((this.FExternalCrypto.Mode == 4)))
				{
					LData = SignUtils_Intern.CreateSignData(this.FExternalCrypto, "", LAlgorithm, LExtraParams, Utils_Intern.BytesToString(AData, 0, LDataLength));
				}
				else
				{
					LData = Utils_Intern.BytesToString(AData, 0, LDataLength);
				}
				
				// A one-element string array serves as the output slot that ExternalSign fills
				// with the signature.
				LResult = Utils_Intern.MakeStringArray("");
				this.FOwner.FireExternalSign("", LAlgorithm, LExtraParams, LData, LResult);
				if (((this.FExternalCrypto.Mode == 3)) || ((this.FExternalCrypto.Mode == 4)))
				{
					result = Utils_Intern.StringToBytes(SignUtils_Intern.ParseSignData(this.FExternalCrypto, Utils_Intern.GetIndirectString(LResult)));
				}
				else
				{
					result = Utils_Intern.StringToBytes(Utils_Intern.GetIndirectString(LResult));
				}
				
			}
			catch (Exception)
			{
				throw;
			}
			
			return result;
		}
		
		#endregion Remote signing
		
		#region Accessors
		public string OutputFileGet()
		{
			return this.FOutputFile;
		}
		
		public void OutputFileSet(string AValue)
		{
			this.FOutputFile = AValue;
		}
		
		public System.IO.Stream OutputStreamGet()
		{
			return this.FOutputStream;
		}
		
		public void OutputStreamSet(System.IO.Stream AValue)
		{
			this.FOutputStream = AValue;
		}
		
		public byte[] OutputBytesGet()
		{
			return this.FOutputBytes;
		}
		
		public TElX509Certificate_Internal SigningCertificateGet()
		{
			return this.FSigningCertificate;
		}
		
		/// <summary>
		/// Frees the previous certificate and clones the new one into a fresh wrapper, so later
		/// changes to AValue's object do not affect this signer. Null leaves no certificate.
		/// </summary>
		public void SigningCertificateSet(TElX509Certificate_Internal AValue)
		{
			FreeAndNil(ref this.FSigningCertificate);
			if (AValue != null)
			{
				this.FSigningCertificate = new TElX509Certificate_Internal();
				AValue.NativeCertificate.Clone((SBX509.TElX509Certificate)this.FSigningCertificate.NativeCertificate, true);
			}
		}
		
		public TElX509CertificateCollection_Internal SigningChainGet()
		{
			return this.FAssignedSigningChain;
		}
		
		/// <summary>
		/// Assigning the collection that is already held does nothing. A non-null value is assigned
		/// into the owned FSigningChain, and the getter then returns that owned collection rather
		/// than AValue; null clears it.
		/// </summary>
		public void SigningChainSet(TElX509CertificateCollection_Internal AValue)
		{
			if ((object)AValue != (object)this.FAssignedSigningChain)
			{
				if (AValue != null)
				{
					this.FSigningChain.Assign(AValue);
					this.FAssignedSigningChain = this.FSigningChain;
				}
				else
				{
					this.FSigningChain.Clear();
					this.FAssignedSigningChain = null;
				}
			}
		}
		
		public int SignatureTypeGet()
		{
			return this.FSignatureType;
		}
		
		/// <summary>
		/// Values outside 0..5 are stored as 0, so 7 or -1 both mean that any format is accepted.
		/// </summary>
		public void SignatureTypeSet(int AValue)
		{
			if ((AValue >= 0) && (AValue <= 5))
			{
				this.FSignatureType = AValue;
			}
			else
			{
				this.FSignatureType = 0;
			}
		}
		
		public string HashAlgorithmGet()
		{
			return this.FHashAlgorithm;
		}
		
		/// <summary>
		/// A name is accepted only if it converts to an XML digest method. Any exception becomes an
		/// unsupported-hash error and leaves the old value in place, and an empty value resets to
		/// SHA256.
		/// </summary>
		public void HashAlgorithmSet(string AValue)
		{
			try
			{
				if (Utils_Intern.IsStringEmpty(AValue))
				{
					this.FHashAlgorithm = "SHA256";
				}
				else
				{
					SBXMLSec.__Global.HashAlgorithmToDigestMethod(SignUtils_Intern.HashAlgorithmByName(AValue));
					this.FHashAlgorithm = AValue;
				}
			}
			catch (Exception)
			{
				Utils_Intern.Error(1048580, "Unsupported hash algorithm");
			}
		}
		
		public bool SignDocumentGet()
		{
			return this.FSignDocument;
		}
		
		public void SignDocumentSet(bool AValue)
		{
			this.FSignDocument = AValue;
		}
		
		public bool SignSignatureOriginGet()
		{
			return this.FSignSignatureOrigin;
		}
		
		public void SignSignatureOriginSet(bool AValue)
		{
			this.FSignSignatureOrigin = AValue;
		}
		
		public bool SignCorePropertiesGet()
		{
			return this.FSignCoreProperties;
		}
		
		public void SignCorePropertiesSet(bool AValue)
		{
			this.FSignCoreProperties = AValue;
		}
		
		/// <summary>
		/// The SignatureInfo accessors read and write the shared template, so their values reach
		/// every later signing call.
		/// </summary>
		public bool SignatureInfoIncludedGet()
		{
			return this.FSignatureInfo.Included;
		}
		
		public void SignatureInfoIncludedSet(bool AValue)
		{
			this.FSignatureInfo.Included = AValue;
		}
		
		public string SignatureInfoTextGet()
		{
			return this.FSignatureInfo.SignatureText;
		}
		
		public void SignatureInfoTextSet(string AValue)
		{
			this.FSignatureInfo.SignatureText = AValue;
		}
		
		public string SignatureInfoCommentsGet()
		{
			return this.FSignatureInfo.SignatureComments;
		}
		
		public void SignatureInfoCommentsSet(string AValue)
		{
			this.FSignatureInfo.SignatureComments = AValue;
		}
		
		/// <summary>
		/// The sign and expire times are exposed as strings and converted through Utils_Intern in
		/// both directions.
		/// </summary>
		public string SignTimeGet()
		{
			return Utils_Intern.DateTimeToString(this.FSignTime);
		}
		
		public void SignTimeSet(string AValue)
		{
			this.FSignTime = Utils_Intern.StringToDateTime(AValue);
		}
		
		public string ExpireTimeGet()
		{
			return Utils_Intern.DateTimeToString(this.FExpireTime);
		}
		
		public void ExpireTimeSet(string AValue)
		{
			this.FExpireTime = Utils_Intern.StringToDateTime(AValue);
		}
		
		public string AsyncDocumentIDGet()
		{
			return this.FAsyncDocumentID;
		}
		
		public void AsyncDocumentIDSet(string AValue)
		{
			this.FAsyncDocumentID = AValue;
		}
		
		public TElExternalSignQuick_Internal ExternalCryptoGet()
		{
			return this.FExternalCrypto;
		}
		#endregion Accessors
		
		#region Configuration
		/// <summary>
		/// Reads settings by name. The names listed here map to the template, the signature id and
		/// line, the times and the async document id, and every other name is passed to the base
		/// class.
		/// </summary>
		protected override string GetConfigValue(string AName)
		{
			string result;
			
			if (SBStrUtils.__Global.StringEquals(AName, "SignatureInfoIncluded", true))
			{
				result = TSBModuleMetadata.Instance.FormatValue(this.SignatureInfoIncluded);
			}
			else if (SBStrUtils.__Global.StringEquals(AName, "SignatureInfoText", true))
			{
				result = TSBModuleMetadata.Instance.FormatValue(this.SignatureInfoText);
			}
			else if (SBStrUtils.__Global.StringEquals(AName, "SignatureInfoComments", true))
			{
				result = TSBModuleMetadata.Instance.FormatValue(this.SignatureInfoComments);
			}
			else if (SBStrUtils.__Global.StringEquals(AName, "SignatureInfoDelegateSuggestedSigner", true))
			{
				result = TSBModuleMetadata.Instance.FormatValue(this.FSignatureInfo.DelegateSuggestedSigner);
			}
			else if (SBStrUtils.__Global.StringEquals(AName, "SignatureInfoDelegateSuggestedSigner2", true))
			{
				result = TSBModuleMetadata.Instance.FormatValue(this.FSignatureInfo.DelegateSuggestedSigner2);
			}
			else if (SBStrUtils.__Global.StringEquals(AName, "SignatureInfoDelegateSuggestedSignerEmail", true))
			{
				result = TSBModuleMetadata.Instance.FormatValue(this.FSignatureInfo.DelegateSuggestedSignerEmail);
			}
			else if (SBStrUtils.__Global.StringEquals(AName, "SignatureInfoImage", true))
			{
				result = TSBModuleMetadata.Instance.FormatValue(this.FSignatureInfo.SignatureImage);
			}
			else if (SBStrUtils.__Global.StringEquals(AName, "SignatureInfoValidLnImage", true))
			{
				result = TSBModuleMetadata.Instance.FormatValue(this.FSignatureInfo.ValidSignatureLnImage);
			}
			else if (SBStrUtils.__Global.StringEquals(AName, "SignatureInfoInvalidLnImage", true))
			{
				result = TSBModuleMetadata.Instance.FormatValue(this.FSignatureInfo.InvalidSignatureLnImage);
			}
			else if (SBStrUtils.__Global.StringEquals(AName, "SignatureInfoSignatureType", true))
			{
				result = TSBModuleMetadata.Instance.FormatValue((long)this.FSignatureInfo.SignatureType);
			}
			else if (SBStrUtils.__Global.StringEquals(AName, "SignatureInfoAddress1", true))
			{
				result = TSBModuleMetadata.Instance.FormatValue(this.FSignatureInfo.SignatureInfoV2.Address1);
			}
			else if (SBStrUtils.__Global.StringEquals(AName, "SignatureInfoAddress2", true))
			{
				result = TSBModuleMetadata.Instance.FormatValue(this.FSignatureInfo.SignatureInfoV2.Address2);
			}
			else if (SBStrUtils.__Global.StringEquals(AName, "SignatureId", true))
			{
				result = TSBModuleMetadata.Instance.FormatValue(this.FSignatureId);
			}
			else if (SBStrUtils.__Global.StringEquals(AName, "SignatureLineIndex", true))
			{
				result = TSBModuleMetadata.Instance.FormatValue((long)this.FSignatureLineIndex);
			}
			else if (SBStrUtils.__Global.StringEquals(AName, "SignTime", true))
			{
				result = TSBModuleMetadata.Instance.FormatValue(this.SignTime);
			}
			else if (SBStrUtils.__Global.StringEquals(AName, "ExpireTime", true))
			{
				result = TSBModuleMetadata.Instance.FormatValue(this.ExpireTime);
			}
			else if (SBStrUtils.__Global.StringEquals(AName, "AsyncDocumentID", true))
			{
				result = TSBModuleMetadata.Instance.FormatValue(this.FAsyncDocumentID);
			}
			else
			{
				result = base.GetConfigValue(AName);
			}
			return result;
		}
		
		/// <summary>
		/// Mirror of GetConfigValue. Typed settings go through ParseValue, which is given the
		/// current value, and text settings go through ParseString. Unknown names go to the base
		/// class.
		/// </summary>
		protected override void SetConfigValue(string AName, string AValue)
		{
			if (SBStrUtils.__Global.StringEquals(AName, "SignatureInfoIncluded", true))
			{
				this.SignatureInfoIncluded = TSBModuleMetadata.Instance.ParseValue(AValue, this.SignatureInfoIncluded);
			}
			else if (SBStrUtils.__Global.StringEquals(AName, "SignatureInfoText", true))
			{
				this.SignatureInfoText = TSBModuleMetadata.Instance.ParseString(AValue);
			}
			else if (SBStrUtils.__Global.StringEquals(AName, "SignatureInfoComments", true))
			{
				this.SignatureInfoComments = TSBModuleMetadata.Instance.ParseString(AValue);
			}
			else if (SBStrUtils.__Global.StringEquals(AName, "SignatureInfoDelegateSuggestedSigner", true))
			{
				this.FSignatureInfo.DelegateSuggestedSigner = TSBModuleMetadata.Instance.ParseString(AValue);
			}
			else if (SBStrUtils.__Global.StringEquals(AName, "SignatureInfoDelegateSuggestedSigner2", true))
			{
				this.FSignatureInfo.DelegateSuggestedSigner2 = TSBModuleMetadata.Instance.ParseString(AValue);
			}
			else if (SBStrUtils.__Global.StringEquals(AName, "SignatureInfoDelegateSuggestedSignerEmail", true))
			{
				this.FSignatureInfo.DelegateSuggestedSignerEmail = TSBModuleMetadata.Instance.ParseString(AValue);
			}
			else if (SBStrUtils.__Global.StringEquals(AName, "SignatureInfoImage", true))
			{
				this.FSignatureInfo.SignatureImage = TSBModuleMetadata.Instance.ParseValue(AValue, this.FSignatureInfo.SignatureImage);
			}
			else if (SBStrUtils.__Global.StringEquals(AName, "SignatureInfoValidLnImage", true))
			{
				this.FSignatureInfo.ValidSignatureLnImage = TSBModuleMetadata.Instance.ParseValue(AValue, this.FSignatureInfo.ValidSignatureLnImage);
			}
			else if (SBStrUtils.__Global.StringEquals(AName, "SignatureInfoInvalidLnImage", true))
			{
				this.FSignatureInfo.InvalidSignatureLnImage = TSBModuleMetadata.Instance.ParseValue(AValue, this.FSignatureInfo.InvalidSignatureLnImage);
			}
			else if (SBStrUtils.__Global.StringEquals(AName, "SignatureInfoSignatureType", true))
			{
				this.FSignatureInfo.SignatureType = TSBModuleMetadata.Instance.ParseValue(AValue, this.FSignatureInfo.SignatureType);
			}
			else if (SBStrUtils.__Global.StringEquals(AName, "SignatureInfoAddress1", true))
			{
				this.FSignatureInfo.SignatureInfoV2.Address1 = TSBModuleMetadata.Instance.ParseString(AValue);
			}
			else if (SBStrUtils.__Global.StringEquals(AName, "SignatureInfoAddress2", true))
			{
				this.FSignatureInfo.SignatureInfoV2.Address2 = TSBModuleMetadata.Instance.ParseString(AValue);
			}
			else if (SBStrUtils.__Global.StringEquals(AName, "SignatureId", true))
			{
				this.FSignatureId = TSBModuleMetadata.Instance.ParseString(AValue);
			}
			else if (SBStrUtils.__Global.StringEquals(AName, "SignatureLineIndex", true))
			{
				// The index is stored without a range check here; DoSign checks it against the
				// document's signature lines.
				this.FSignatureLineIndex = TSBModuleMetadata.Instance.ParseValue(AValue, this.FSignatureLineIndex);
			}
			else if (SBStrUtils.__Global.StringEquals(AName, "SignTime", true))
			{
				// The times are set through their properties, so the string is parsed by
				// SignTimeSet and ExpireTimeSet.
				this.SignTime = TSBModuleMetadata.Instance.ParseString(AValue);
			}
			else if (SBStrUtils.__Global.StringEquals(AName, "ExpireTime", true))
			{
				this.ExpireTime = TSBModuleMetadata.Instance.ParseString(AValue);
			}
			else if (SBStrUtils.__Global.StringEquals(AName, "AsyncDocumentID", true))
			{
				this.FAsyncDocumentID = TSBModuleMetadata.Instance.ParseString(AValue);
			}
			else
			{
				base.SetConfigValue(AName, AValue);
			}
		}
		#endregion Configuration
		
		#region Properties
		/// <summary>
		/// The protected properties below wrap the accessors so that configuration code can reach
		/// these values by property.
		/// </summary>
		[ SBClientConfigProperty ]
		protected bool SignatureInfoIncluded
		{
			get
			{
				return this.SignatureInfoIncludedGet();
			}
			
			set
			{
				this.SignatureInfoIncludedSet(value);
			}
			
		}

		[ SBClientConfigProperty ]
		protected string SignatureInfoText
		{
			get
			{
				return this.SignatureInfoTextGet();
			}
			
			set
			{
				this.SignatureInfoTextSet(value);
			}
			
		}

		[ SBClientConfigProperty ]
		protected string SignatureInfoComments
		{
			get
			{
				return this.SignatureInfoCommentsGet();
			}
			
			set
			{
				this.SignatureInfoCommentsSet(value);
			}
			
		}

		[ SBClientConfigProperty ]
		protected string SignTime
		{
			get
			{
				return this.SignTimeGet();
			}
			
			set
			{
				this.SignTimeSet(value);
			}
			
		}

		[ SBClientConfigProperty ]
		protected string ExpireTime
		{
			get
			{
				return this.ExpireTimeGet();
			}
			
			set
			{
				this.ExpireTimeSet(value);
			}
			
		}

		#endregion Properties

		#region Constructor & Destructor
		/// <summary>
		/// Sets the defaults: SHA256, the whole document signed, the "#auto" id, no signature line
		/// (-1), empty times, and an owned chain and external settings. The license check is the
		/// last step.
		/// </summary>
		public TElOfficeQuickSigner_Internal(object AOwner, object AOwnerItem) : base(AOwner, AOwnerItem)
		{
			SetOwner(AOwner);
			this.FInternalInputFile = "";
			this.FOutputFile = "";
			this.FOutputStream = null;
			this.FSigningCertificate = null;
			this.FSigningChain = new TElX509CertificateCollection_Internal();
			this.FAssignedSigningChain = this.FSigningChain;
			this.FSignatureType = 0;
			this.FHashAlgorithm = "SHA256";
			this.FSignDocument = true;
			this.FSignSignatureOrigin = false;
			this.FSignCoreProperties = false;
			this.FSignatureInfo = new SBOfficeXMLCore.TElOfficeXMLSignatureInfoV1();
			this.FSignatureId = "#auto";
			this.FSignatureLineIndex = -1;
			this.FExpireTime = SBUtils.__Global.EmptyDateTime();
			this.FSignTime = SBUtils.__Global.EmptyDateTime();
			this.FExternalCrypto = new TElExternalSignQuick_Internal();
			this.FAsyncDocumentID = "";
			TSBLicenseManager_Internal.GetInstance().CheckLicense();
		}
		
		/// <summary>
		/// Frees every owned object, including a document left open, before the base class is
		/// destroyed.
		/// </summary>
		public override void Destroy()
		{
			FreeAndNil(ref this.FExternalCrypto);
			FreeAndNil(ref this.FDocument);
			FreeAndNil(ref this.FSigningCertificate);
			FreeAndNil(ref this.FSigningChain);
			FreeAndNil(ref this.FSignatureInfo);
			base.Destroy();
		}
		#endregion Constructor & Destructor

		/// <summary>
		/// Local signing, which needs a certificate with a private key.
		/// </summary>
		[ SBClientMethod("Sign") ]
		public void _Sign()
		{
			this.DoSign(false, false);
		}

		/// <summary>
		/// External signing: no private key is required, and each signature value comes from the
		/// owner's ExternalSign event.
		/// </summary>
		[ SBClientMethod("SignExternal") ]
		public void _SignExternal()
		{
			this.DoSign(true, false);
		}

		/// <summary>
		/// Starts asynchronous signing. The document prepared with the request is written to the
		/// output, and the returned state is UTF-8 text, encoded as JSON when the external mode is
		/// 4 and as XML otherwise.
		/// </summary>
		[ SBClientMethod("SignAsyncBegin") ]
		public string _SignAsyncBegin()
		{
			string result;
			
			SBDC.TElDCAsyncState LAsyncState;
			System.IO.MemoryStream LStream;
			
			LAsyncState = null;
			try
			{
				LAsyncState = DoSign(false, true);
				LStream = new System.IO.MemoryStream();
				try
				{
					if ((this.FExternalCrypto.Mode == 4))
					{
						LAsyncState.SaveToStream(LStream, SBDCJSONEnc.__Global.DCJSONEncoding());
					}
					else
					{
						LAsyncState.SaveToStream(LStream, SBDCXMLEnc.__Global.DCXMLEncoding());
					}
					
					result = SBStrUtils.__Global.UTF8ToStr(SBStreams.__Global.StreamReadAll(LStream));
				}
				finally
				{
					FreeAndNil(ref LStream);
				}
			}
			finally
			{
				FreeAndNil(ref LAsyncState);
			}
			return result;
		}
		
		/// <summary>
		/// Completes asynchronous signing. The input must be the document produced by
		/// SignAsyncBegin, and AResultState is the response state. The input checks from DoSign are
		/// repeated, but no certificate is required.
		/// </summary>
		[ SBClientMethod("SignAsyncEnd") ]
		public void _SignAsyncEnd(string AResultState)
		{
			SBOfficeSecurity.TElOfficeBinaryXMLSignatureHandler LOXMLSignatureHandler;
			
			SBOfficeSecurity.TElOfficeOpenXMLBaseSignatureHandler LOOXMLSignatureHandler;
			
			SBOfficeSecurity.TElOpenOfficeSignatureHandler LOpenOfficeSignatureHandler;
			
			SBOffice.TElOfficeCustomSignatureHandler LSignatureHandler;
			
			SBDC.TElDCAsyncState LAsyncState;
			bool LCompleted;
			bool CanRead;
			
			CanRead = !(Utils_Intern.IsStringEmpty(this.FInputFile)) || !((this.FInputStream == null)) || ((this.FInputBytes != null) && (this.FInputBytes.Length != 0));
			if (!(CanRead))
			{
				Utils_Intern.Error(1048578, "Neither input filename nor an input stream have been provided");
			}
			
			if (!(Utils_Intern.IsStringEmpty(this.FInputFile)) && !((this.FInputStream == null)))
			{
				Utils_Intern.Error(1048578, "Either input filename or input stream should be specified, but not both");
			}
			
			if (!(Utils_Intern.IsStringEmpty(this.FInputFile)) && !(System.IO.File.Exists(this.FInputFile)))
			{
				Utils_Intern.Error(24117249, "The input file does not exist");
			}
			
			if (!(Utils_Intern.IsStringEmpty(this.FOutputFile)) && !((this.FOutputStream == null)))
			{
				Utils_Intern.Error(1048578, "Either output filename or output stream should be specified, but not both");
			}
			
			LCompleted = false;
			this.PrepareSigning();
			// Parsed with the same document id and the same JSON-or-XML choice that SignAsyncBegin
			// used.
			LAsyncState = AsyncUtils_Intern.ToAsyncState(AResultState, this.FAsyncDocumentID, (this.FExternalCrypto.Mode == 4));
			try
			{
				// A document with no signature handlers has nothing to complete and is rejected.
				if ((this.FDocument.SignatureHandlerCount <= 0))
				{
					Utils_Intern.Error(24117258, "No signature found to complete the asynchronous signing");
				}
				
				try
				{
					// The most recently added handler is completed; with three handlers, the one
					// at index 2 is chosen.
					LSignatureHandler = this.FDocument[this.FDocument.SignatureHandlerCount - 1];
					this.Notify(0, "OfficeSigner.BeforeCompleteAsyncSign.SignatureHandler", LSignatureHandler);
					// The XML-based handlers get the same XAdES processor setup as in DoSign
					// before the asynchronous signature is completed.
					if ((LSignatureHandler is SBOfficeSecurity.TElOfficeOpenXMLBaseSignatureHandler))
					{
						LOOXMLSignatureHandler = LSignatureHandler as SBOfficeSecurity.TElOfficeOpenXMLBaseSignatureHandler;
						LOOXMLSignatureHandler.OwnXAdESProcessor = true;
						LOOXMLSignatureHandler.XAdESProcessor = CreateXAdESProcessor();
					}
					else if ((LSignatureHandler is SBOfficeSecurity.TElOfficeBinaryXMLSignatureHandler))
					{
						LOXMLSignatureHandler = LSignatureHandler as SBOfficeSecurity.TElOfficeBinaryXMLSignatureHandler;
						LOXMLSignatureHandler.OwnXAdESProcessor = true;
						LOXMLSignatureHandler.XAdESProcessor = CreateXAdESProcessor();
					}
					else if ((LSignatureHandler is SBOfficeSecurity.TElOpenOfficeSignatureHandler))
					{
						LOpenOfficeSignatureHandler = LSignatureHandler as SBOfficeSecurity.TElOpenOfficeSignatureHandler;
						LOpenOfficeSignatureHandler.OwnXAdESProcessor = true;
						LOpenOfficeSignatureHandler.XAdESProcessor = CreateXAdESProcessor();
					}
					
					// LCompleted becomes true only after completion succeeds, which decides
					// whether CloseDocument writes the output.
					this.FDocument.CompleteAsyncSign(LSignatureHandler, LAsyncState);
					LCompleted = true;
				}
				catch (Exception E)
				{
					FileUtils_Intern.RaiseError(E, "Failed to sign data");
				}
			}
			finally
			{
				FreeAndNil(ref LAsyncState);
				CloseDocument(LCompleted);
				FlushOutput();
			}
		}
		
		/// <summary>
		/// Returns the additional data carried in an async state as a UTF-8 string. It needs no
		/// document and no input.
		/// </summary>
		[ SBClientMethod("ExtractAsyncData") ]
		public string _ExtractAsyncData(string AResultState)
		{
			string result;
			
			SBDC.TElDCAsyncState LAsyncState;
			
			LAsyncState = AsyncUtils_Intern.ToAsyncState(AResultState, this.FAsyncDocumentID, (this.FExternalCrypto.Mode == 4));
			try
			{
				this.Notify(0, "OfficeSigner.BeforeExtractAsyncData.AsyncState", LAsyncState);
				result = SBStrUtils.__Global.UTF8ToStr(SBMessages.TElMessageSigner.ExtractAdditionalDataFromAsyncState(LAsyncState));
			}
			finally
			{
				FreeAndNil(ref LAsyncState);
			}
			return result;
		}
		#region Properties
		public string OutputFile
		{
			get
			{
				return this.OutputFileGet();
			}
			
			set
			{
				this.OutputFileSet(value);
			}
			
		}

		public System.IO.Stream OutputStream
		{
			get
			{
				return this.OutputStreamGet();
			}
			
			set
			{
				this.OutputStreamSet(value);
			}
			
		}

		/// <summary>
		/// Read-only; the value is set only by FullCleanup after a write-back.
		/// </summary>
		public byte[] OutputBytes
		{
			get
			{
				return this.OutputBytesGet();
			}
			
		}

		public TElX509Certificate_Internal SigningCertificate
		{
			get
			{
				return this.SigningCertificateGet();
			}
			
			set
			{
				this.SigningCertificateSet(value);
			}
			
		}

		public TElX509CertificateCollection_Internal SigningChain
		{
			get
			{
				return this.SigningChainGet();
			}
			
			set
			{
				this.SigningChainSet(value);
			}
			
		}

		[ SBClientPropertyType("OfficeSignatureType") ]
		public int SignatureType
		{
			get
			{
				return this.SignatureTypeGet();
			}
			
			set
			{
				this.SignatureTypeSet(value);
			}
			
		}

		public string HashAlgorithm
		{
			get
			{
				return this.HashAlgorithmGet();
			}
			
			set
			{
				this.HashAlgorithmSet(value);
			}
			
		}

		public bool SignDocument
		{
			get
			{
				return this.SignDocumentGet();
			}
			
			set
			{
				this.SignDocumentSet(value);
			}
			
		}

		public bool SignSignatureOrigin
		{
			get
			{
				return this.SignSignatureOriginGet();
			}
			
			set
			{
				this.SignSignatureOriginSet(value);
			}
			
		}

		public bool SignCoreProperties
		{
			get
			{
				return this.SignCorePropertiesGet();
			}
			
			set
			{
				this.SignCorePropertiesSet(value);
			}
			
		}

		public TElExternalSignQuick_Internal ExternalCrypto
		{
			get
			{
				return this.ExternalCryptoGet();
			}
			
		}

		/// <summary>
		/// Delegates are combined and removed by hand in the backing field FOnExternalSign.
		/// </summary>
		[ SBClientEvent("ExternalSign") ]
		public event TSBExternalSignEvent OnExternalSign
		{
			add
			{
				this.FOnExternalSign = System.Delegate.Combine(this.FOnExternalSign, value) as TSBExternalSignEvent;
			}
			
			remove
			{
				this.FOnExternalSign = System.Delegate.Remove(this.FOnExternalSign, value) as TSBExternalSignEvent;
			}
			
		}

		#endregion
		
		/// <summary>
		/// Every instance returns the same shared metadata object.
		/// </summary>
		public override SBOfficeNet_Base.TSBCustomModuleMetadata GetModuleMetadata()
		{
			return TSBModuleMetadata.Instance;
		}
		
		#region TSBModuleMetadata
		/// <summary>
		/// Singleton metadata created once in the static constructor; its protected constructor
		/// prevents other instances. It reports this signer type and creates new signers through
		/// CreateInstance.
		/// </summary>
		public class TSBModuleMetadata : TElCustomSigner_Internal.TSBSignerModuleMetadata
		{
			public static readonly TSBModuleMetadata Instance;
			
			protected TSBModuleMetadata()
			{
			}
			
			static TSBModuleMetadata()
			{
				Instance = new TSBModuleMetadata();
			}

			public override System.Type GetModuleType()
			{
				return typeof(TElOfficeQuickSigner_Internal);
			}
			
			public override object CreateInstance(object AOwner, object AOwnerItem)
			{
				return new TElOfficeQuickSigner_Internal(AOwner, AOwnerItem);
			}
			
		}

		#endregion TSBModuleMetadata
		
	}
}
