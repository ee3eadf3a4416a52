/*
 * Verifies the digital signatures in a PDF document and can also export the signed revision of one
 * signature. OpenDocument loads the document into ckg, and CloseDocument releases it; Verify and
 * GetSignedVersion each pair the two in try/finally. For each signature, Verify extracts the
 * signer, timestamp and revocation data, prepares one shared certificate validator, validates the
 * signature, then its timestamps, then the signer chain, and reports each step through
 * ownerComponent events. Per-signature fields such as currentSignature, signingCertificate,
 * tsaCertificate, certificates, crls and ocsps are overwritten on every pass, so afterwards they
 * describe the last signature handled. Most configuration accessors and the named-value lookups cb
 * and cc read and write validationSettings and qualifiedChecker.
 */
using System;
namespace SecureBlackbox.NetStd
{
    using SBPDF;
        #region TElPDFVerifier

        /// <summary>
        /// Verifier component: public properties and events wrap the g/h/.../au accessor methods,
        /// and the nested factory od creates instances for a given owner and context.
        /// </summary>
        [sbx200jc("PDFVerifier", 2051, "")]
    public class sbx200eh : sbx200d9
    {
        /// <summary>
        /// Backing fields for the four public On... events. The add and remove accessors near the
        /// end of the class combine delegates into these fields and remove them again.
        /// </summary>
        protected sbx200qh signatureFoundHandler;
        protected sbx200qi signatureValidatedHandler;
        protected sbx200qj chainValidatedHandler;
        protected sbx200lb timestampValidatedHandler;
        /// <summary>
        /// Set only when the constructor's ownerObject is an sbx200eg. Every Fire... call below
        /// checks it for null first, so with any other owner the notifications and their bool[]
        /// replies are skipped, and the defaults stay in effect.
        /// </summary>
        protected sbx200eg ownerComponent;
        /// <summary>
        /// Holds most of the configuration exposed by the public properties and also receives the
        /// chain validation result, its details and the log written by Verify. Its values therefore
        /// outlive a single Verify call.
        /// </summary>
        protected sbx200k2 validationSettings;
        /// <summary>
        /// EmptyDateTime marks "not set". When set, it is copied to the handler in
        /// PrepareValidator, it overrides the chain validation time in Verify, and it is passed to
        /// the qualified status check.
        /// </summary>
        protected DateTime validationMoment;
        /// <summary>
        /// Refreshed from handler.UsePSS after each signature whose Validate call returns. It is
        /// readable only through the "PSSUsed" name in cb.
        /// </summary>
        protected bool pssUsed;
        /// <summary>
        /// Filled by Verify's first loop with one entry per PDF signature, in document order. Index
        /// i therefore matches ckg.get_Signatures(i), which the second loop relies on.
        /// </summary>
        protected sbx200ei signatures;
        /// <summary>
        /// The entry in signatures for the signature being processed. It is null before Verify and
        /// after cj, which is why the aa/ab/ac getters test it.
        /// </summary>
        protected sbx200ef currentSignature;
        /// <summary>
        /// Holds one of the Signature... constants below. Verify resets it to SignatureUnknown at
        /// the start of every signature.
        /// </summary>
        protected int signatureValidationResult;
        /// <summary>
        /// Verify sets this to true before the loop and clears it when any signature ends with a
        /// result other than SignatureValid.
        /// </summary>
        protected bool allSignaturesValid;
        /// <summary>
        /// A clone of the signer certificate from the last ExtractSignatureInfo call. The clone is
        /// made only when the handler reports a signer.
        /// </summary>
        protected sbx200w signingCertificate;
        protected sbx200u certificates;
        /// <summary>
        /// crls and ocsps are cleared and rebuilt for each signature in ExtractSignatureInfo. They
        /// hold wrapper objects built from the DSS data, the embedded revocation data and the CMS
        /// data.
        /// </summary>
        protected sbx200ac crls;
        protected sbx200ad ocsps;
        protected sbx200w tsaCertificate;
        /// <summary>
        /// One reusable timestamp record, reset and refilled for each timestamp in Verify.
        /// currentTimestamp either points to it or is null.
        /// </summary>
        protected sbx200al timestampInfo;
        protected sbx200al currentTimestamp;
        /// <summary>
        /// CollectRevocationData adds to these two stores and nothing in this class clears them.
        /// PrepareValidator therefore hands certificates and CRLs gathered from earlier signatures
        /// to the validator for later ones.
        /// </summary>
        protected SBCustomCertStorage.TElMemoryCertStorage collectedCertificates;
        protected SBCRLStorage.TElMemoryCRLStorage collectedCRLs;
        protected string auxiliaryValue;
        protected sbx200lf qualifiedChecker;

        /// <summary>
        /// Result codes written to signatureValidationResult, currentSignature.coc and
        /// timestampInfo.ValidationResult. A signature whose handler is not the PAdES handler, or
        /// whose validation was declined while a signer certificate exists, keeps SignatureUnknown.
        /// </summary>
        private const int SignatureValid = 0;
        private const int SignatureUnknown = 1;
        private const int SignatureCorrupted = 2;
        private const int SignatureSignerNotFound = 3;
        private const int SignatureFailure = 4;
        /// <summary>
        /// Values assigned to qualifiedChecker.Qualified in CheckQualifiedStatus: None when there
        /// is no certificate to check, and Unknown just before a check starts.
        /// </summary>
        private const int QualifiedStatusUnknown = 0;
        private const int QualifiedStatusNone = 1;

        /// <summary>
        /// Creates a fresh TElPDFDocument in ckg, wires its events, and opens it from ckh. Callers
        /// must follow with CloseDocument. On failure the catch block runs the same field cleanup
        /// as CloseDocument, except that dw is not called, and then hands the exception to
        /// sbx200ki.a.
        /// </summary>
        protected void OpenDocument()
        {
            sbx200eh verifier = this;
            verifier.dt();
            ckg = new SBPDF.TElPDFDocument();
            try
            {
                // The decryption and event settings are applied before Open so that they are in
                // place while the document loads.
                ckg.DecryptionMode = 2;
                ckg.OwnActivatedSecurityHandlers = true;
                // Decryption-info requests raised by the document go to the base class method b.
                // The override a6 further down forwards to the owner's FireDecryptionInfoNeeded.
                ckg.OnDecryptionInfoNeeded += new SBPDFCore.TSBPDFDecryptionInfoNeededEvent(((sbx200d9)this).b);
                ckg.OnCreateTemporaryStream += new SBPDFCore.TSBPDFCreateTemporaryStreamEvent(this.a);
                // The underlying PDFFile has its own temporary-stream event, so the same handler
                // is attached at both levels.
                ckg.PDFFile.OnCreateTemporaryStream += new SBPDFCore.TSBPDFCreateTemporaryStreamEvent(this.a);
                // Stage-tagged calls of a(0, name, object) bracket the Open call. Verify and
                // GetSignedVersion use the same pattern before each major step.
                verifier.a(0, "PDFVerifier.BeforeOpenDocument.PDFDocument", ckg);
                ckg.Open(ckh);
                verifier.a(0, "PDFVerifier.AfterOpenDocument.PDFDocument", ckg);
            }
            catch (Exception ex)
            {
                // Both ckg and ckd are passed by reference through sbx200jo.a and written back, in
                // the same order as in CloseDocument.
                object obj = ckg;
                sbx200jo.a(ref obj);
                ckg = (SBPDF.TElPDFDocument)obj;
                obj = ckd;
                sbx200jo.a(ref obj);
                ckd = (SBCustomCertStorage.TElCustomCertStorage)obj;
                verifier.dv();
                sbx200ki.a(ex, "Failed to load the file");
            }
        }

        /// <summary>
        /// Close(false) runs in try, so the finally cleanup of ckg and ckd, followed by dv and then
        /// dw, happens even if Close throws.
        /// </summary>
        protected void CloseDocument()
        {
            sbx200eh verifier = this;
            try
            {
                ckg.Close(false);
            }
            finally
            {
                object obj = ckg;
                sbx200jo.a(ref obj);
                ckg = (SBPDF.TElPDFDocument)obj;
                obj = ckd;
                sbx200jo.a(ref obj);
                ckd = (SBCustomCertStorage.TElCustomCertStorage)obj;
                verifier.dv();
                verifier.dw();
            }
        }

        /// <summary>
        /// Loads per-signature data from a PAdES handler into the fields; currentSignature must
        /// already point to this signature's entry. Only the first CMS signature, and only its
        /// first timestamp, is looked at for the TSA certificate. The certificates, crls and ocsps
        /// collections are refilled from the handler, its DSS data and its CMS message.
        /// </summary>
        protected void ExtractSignatureInfo(SBPAdES.TElPDFAdvancedPublicKeySecurityHandler handler)
        {
            SBX509.TElX509Certificate tsaSigner;
            // The previous signature's certificate is passed through sbx200jo.a and reassigned
            // first. A new clone replaces it only when the handler reports a signer, and only then
            // is currentSignature.cnx taken from the clone's SubjectRDN.
            object obj = signingCertificate;
            sbx200jo.a(ref obj);
            signingCertificate = (sbx200w)obj;
            if ((handler.GetSignerCertificate() != null))
            {
                signingCertificate = new sbx200w();
                handler.GetSignerCertificate().Clone(signingCertificate.NativeCertificate, true);
                currentSignature.cnx = signingCertificate.SubjectRDN;
            }

            obj = tsaCertificate;
            sbx200jo.a(ref obj);
            tsaCertificate = (sbx200w)obj;
            // Timestamp state is reset here, so the Timestamp property stays null until Verify's
            // timestamp loop reaches a timestamp of this signature.
            timestampInfo.s();
            currentTimestamp = null;
            if ((handler.CMS.SignatureCount > 0))
            {
                // The condition already requires a signer certificate for timestamp 0. The TSA
                // certificate set here comes only from CMS[0]'s first timestamp, while Verify
                // later replaces it timestamp by timestamp.
                if ((handler.CMS[0].TimestampCount > 0) && (handler.CMS[0].get_Timestamps(0).Info.GetSignerCertificate() != null))
                {
                    tsaSigner = handler.CMS[0].get_Timestamps(0).Info.GetSignerCertificate();
                    if ((tsaSigner != null))
                    {
                        tsaCertificate = new sbx200w();
                        tsaSigner.Clone(tsaCertificate.NativeCertificate, true);
                    }
                }
                // cnz records whether CMS[0] carries any timestamp. For example, two timestamps
                // give true, and a handler with zero CMS signatures reaches the else branch and
                // gives false.
                currentSignature.cnz = handler.CMS[0].TimestampCount > 0;
            }
            else
            {
                currentSignature.cnz = false;
            }

            currentSignature.coa = sbx200kj.d(handler.HashAlgorithm);
            // Handler certificates are merged first, with the flag true, and DSS certificates are
            // merged second, with the flag false. The same target collection receives both.
            sbx200kk.a(handler.Certificates, certificates, true);
            sbx200kk.a(handler.DSSRevocationInfo.Certificates, certificates, false);
            // Clearing first keeps crls and ocsps scoped to the current signature. They are then
            // appended in this order: DSS data, embedded revocation info, and the CMS message's
            // own CRLs and OCSP responses.
            crls.Clear();
            ocsps.Clear();
            a(handler.DSSRevocationInfo);
            a(handler.RevocationInfo);
            a(handler.CMS);
        }

        /// <summary>
        /// Runs after a signature's Validate call returns. It merges the embedded revocation
        /// certificates into certificates, copies embedded and DSS certificates and CRLs into the
        /// collected stores, and feeds each parsable OCSP response to the validator. The chain and
        /// TSA validations that follow in the same Verify pass can therefore use these responses.
        /// </summary>
        protected void CollectRevocationData(SBPAdES.TElPDFAdvancedPublicKeySecurityHandler handler, SBCertValidator.TElX509CertificateValidator validator)
        {
            int index;
            SBOCSPClient.TElOCSPResponse response;
            sbx200kk.a(handler.RevocationInfo.Certificates, certificates, false);
            handler.RevocationInfo.Certificates.ExportTo(collectedCertificates);
            handler.DSSRevocationInfo.Certificates.ExportTo(collectedCertificates);

            {
                // Loop idiom used throughout: last = count - 1, and when 0 <= last it becomes
                // count, so the do-while covers indices 0..count-1. For example, count 3 gives
                // indices 0, 1 and 2, while count 0 skips the body because 0 <= -1 is false.
                var last = handler.RevocationInfo.CRLCount - 1;
                index = 0;
                if (index <= last)
                {
                    last++;
                    do {
                        collectedCRLs.Add(handler.RevocationInfo[index]);
                        index++;
                    } while (index != last);
                }

                last = handler.DSSRevocationInfo.CRLCount - 1;
                index = 0;
                if (index <= last)
                {
                    last++;
                    do {
                        collectedCRLs.Add(handler.DSSRevocationInfo[index]);
                        index++;
                    } while (index != last);
                }
            }

            // One response object is reused for every entry. Each Load replaces its content before
            // AddKnownOCSPResponses is called with it.
            response = new SBOCSPClient.TElOCSPResponse();
            try
            {
                var last = handler.RevocationInfo.OCSPResponseCount - 1;
                index = 0;
                if (index <= last)
                {
                    last++;
                    do {
                        // Each entry has its own try with an empty catch, so a response that fails
                        // to load or be added is skipped and the loop goes on with the next index.
                        try
                        {
                            SBOCSPClient.TElOCSPResponse target = response;
                            byte[] bytes = handler.RevocationInfo.get_OCSPResponses(index);
                            int offset = 0;
                            // The same entry is fetched a second time only to compute the length;
                            // a null entry gives size 0.
                            byte[] sizeSource = handler.RevocationInfo.get_OCSPResponses(index);
                            int size;
                            if (sizeSource != null)
                            {
                                size = sizeSource.Length;
                            }
                            else
                            {
                                size = 0;
                            }

                            target.Load(bytes, offset, size);
                            validator.AddKnownOCSPResponses(response);
                        }
                        catch (Exception)
                        {
                        }

                        index++;
                    } while (index != last);
                }

                // The DSS OCSP responses are processed with the same per-entry error swallowing as
                // the embedded ones above.
                last = handler.DSSRevocationInfo.OCSPResponseCount - 1;
                index = 0;
                if (index <= last)
                {
                    last++;
                    do {
                        try
                        {
                            SBOCSPClient.TElOCSPResponse dssTarget = response;
                            byte[] dssBytes = handler.DSSRevocationInfo.get_OCSPResponses(index);
                            int dssOffset = 0;
                            byte[] dssSizeSource = handler.DSSRevocationInfo.get_OCSPResponses(index);
                            int dssSize;
                            if (dssSizeSource != null)
                            {
                                dssSize = dssSizeSource.Length;
                            }
                            else
                            {
                                dssSize = 0;
                            }

                            dssTarget.Load(dssBytes, dssOffset, dssSize);
                            validator.AddKnownOCSPResponses(response);
                        }
                        catch (Exception)
                        {
                        }

                        index++;
                    } while (index != last);
                }
            }
            finally
            {
                // The finally block hands the shared response object to sbx200jo.a even if a loop
                // exits by exception.
                object obj = response;
                sbx200jo.a(ref obj);
                response = (SBOCSPClient.TElOCSPResponse)obj;
            }
        }

        /// <summary>
        /// Readies the handler and the shared validator for one signature. It copies the chain
        /// settings into the handler, wipes the validator's trusted, blocked and known lists,
        /// applies validationSettings, then adds the handler's certificates, CRLs from both
        /// revocation sources, parsed OCSP responses and, last, the collected stores. Clearing
        /// comes before everything else so that only the collected stores carry data from earlier
        /// signatures into this one.
        /// </summary>
        protected void PrepareValidator(SBPAdES.TElPDFAdvancedPublicKeySecurityHandler handler, SBCertValidator.TElX509CertificateValidator validator)
        {
            int index;
            SBOCSPClient.TElOCSPResponse response;
            handler.ForceCompleteChainValidation = validationSettings.ForceCompleteChainValidation;
            handler.IgnoreChainValidationErrors = validationSettings.IgnoreChainValidationErrors;
            handler.OfflineMode = validationSettings.OfflineMode;
            // Deep validation is turned off regardless of the settings.
            handler.DeepValidation = false;
            // ValidationMoment is copied only when set; otherwise the handler keeps whatever
            // moment it already had.
            if (validationMoment != SBUtils.__Global.EmptyDateTime())
            {
                handler.ValidationMoment = validationMoment;
            }

            // cf() is called before the validator is cleared and repopulated, and
            // validationSettings.a(validator) runs only after all five Clear calls.
            validationSettings.cf();
            validator.ClearTrustedCertificates();
            validator.ClearBlockedCertificates();
            validator.ClearKnownCertificates();
            validator.ClearKnownCRLs();
            validator.ClearKnownOCSPResponses();
            validationSettings.a(validator);
            validator.AddKnownCertificates(handler.Certificates);
            {
                var last = handler.RevocationInfo.CRLCount - 1;
                index = 0;
                if (index <= last)
                {
                    last++;
                    do {
                        // Embedded and DSS CRLs are appended to
                        // validationSettings.NativeKnownCRLs, and that list is handed to the
                        // validator as a whole afterwards.
                        validationSettings.NativeKnownCRLs.Add(handler.RevocationInfo[index]);
                        index++;
                    } while (index != last);
                }

                last = handler.DSSRevocationInfo.CRLCount - 1;
                index = 0;
                if (index <= last)
                {
                    last++;
                    do {
                        validationSettings.NativeKnownCRLs.Add(handler.DSSRevocationInfo[index]);
                        index++;
                    } while (index != last);
                }
            }

            validator.AddKnownCRLs(validationSettings.NativeKnownCRLs);
            response = new SBOCSPClient.TElOCSPResponse();
            try
            {
                // OCSP entries are parsed with the same reusable object and the same per-entry
                // empty catch as in CollectRevocationData.
                var last = handler.RevocationInfo.OCSPResponseCount - 1;
                index = 0;
                if (index <= last)
                {
                    last++;
                    do {
                        try
                        {
                            SBOCSPClient.TElOCSPResponse target = response;
                            byte[] bytes = handler.RevocationInfo.get_OCSPResponses(index);
                            int offset = 0;
                            byte[] sizeSource = handler.RevocationInfo.get_OCSPResponses(index);
                            int size;
                            if (sizeSource != null)
                            {
                                size = sizeSource.Length;
                            }
                            else
                            {
                                size = 0;
                            }

                            target.Load(bytes, offset, size);
                            validator.AddKnownOCSPResponses(response);
                        }
                        catch (Exception)
                        {
                        }

                        index++;
                    } while (index != last);
                }

                last = handler.DSSRevocationInfo.OCSPResponseCount - 1;
                index = 0;
                if (index <= last)
                {
                    last++;
                    do {
                        try
                        {
                            SBOCSPClient.TElOCSPResponse dssTarget = response;
                            byte[] dssBytes = handler.DSSRevocationInfo.get_OCSPResponses(index);
                            int dssOffset = 0;
                            byte[] dssSizeSource = handler.DSSRevocationInfo.get_OCSPResponses(index);
                            int dssSize;
                            if (dssSizeSource != null)
                            {
                                dssSize = dssSizeSource.Length;
                            }
                            else
                            {
                                dssSize = 0;
                            }

                            dssTarget.Load(dssBytes, dssOffset, dssSize);
                            validator.AddKnownOCSPResponses(response);
                        }
                        catch (Exception)
                        {
                        }

                        index++;
                    } while (index != last);
                }
            }
            finally
            {
                object obj = response;
                sbx200jo.a(ref obj);
                response = (SBOCSPClient.TElOCSPResponse)obj;
            }

            // The collected certificates and CRLs are added after everything else, which lets
            // material gathered while validating earlier signatures help later chains.
            validator.AddKnownCertificates(collectedCertificates);
            validator.AddKnownCRLs(collectedCRLs);
        }

        /// <summary>
        /// Called from Verify's finally block, so validationSettings.cn() runs whether the loop
        /// completes or throws.
        /// </summary>
        protected void FinishValidation()
        {
            validationSettings.cn();
        }

        /// <summary>
        /// Sets qualifiedChecker.Qualified for one certificate. A null certificate sets
        /// QualifiedStatusNone and returns without creating clients. Otherwise the status is set to
        /// Unknown, qualifiedChecker.f() and g() decide whether an HTTPS client and a validator are
        /// created, each created object is configured from validationSettings, and
        /// qualifiedChecker.a runs with validationMoment, which may be empty.
        /// </summary>
        protected void CheckQualifiedStatus(SBX509.TElX509Certificate certificate)
        {
            qualifiedChecker.e();
            if ((certificate == null))
            {
                qualifiedChecker.Qualified = QualifiedStatusNone;
                return;
            }

            // Unknown is stored before the check so that an exception thrown in qualifiedChecker.a
            // leaves Unknown rather than a stale value.
            qualifiedChecker.Qualified = QualifiedStatusUnknown;
            SBHTTPSClient.TElHTTPSClient httpsClient;
            if (qualifiedChecker.f())
            {
                httpsClient = new SBHTTPSClient.TElHTTPSClient();
            }
            else
            {
                httpsClient = null;
            }

            SBCertValidator.TElX509CertificateValidator validator;
            if (qualifiedChecker.g())
            {
                validator = new SBCertValidator.TElX509CertificateValidator();
            }
            else
            {
                validator = null;
            }

            try
            {
                if ((httpsClient != null))
                {
                    // am(httpsClient) runs before validationSettings applies its connection
                    // configuration to the client.
                    am(httpsClient);
                    validationSettings.ConnectionInfo.ah();
                    validationSettings.a(httpsClient);
                    validationSettings.b(httpsClient);
                    // The client's own automatic certificate validation is switched off and
                    // TLSCertificateValidByDefault is set to false.
                    httpsClient.AutoValidateCertificates = false;
                    validationSettings.TLSCertificateValidByDefault = false;
                }

                if ((validator != null))
                {
                    validationSettings.CertValidatorTuner.a(validator);
                    validationSettings.a(validator);
                    // CRLs may be looked up by issuer name when a certificate lacks distribution
                    // points.
                    validator.LookupCRLByNameIfDPNotPresent = true;
                }

                qualifiedChecker.a(certificate, httpsClient, validator, validationMoment);
            }
            finally
            {
                // Setting TLSCertificateValidByDefault in finally keeps it false after the call
                // even when configuration or the check throws.
                validationSettings.TLSCertificateValidByDefault = false;
                object obj;
                if (validator != null)
                {
                    // The tuner's b undoes the a applied above before the validator is released.
                    // The HTTPS client is passed through sbx200jo.a even when it is null.
                    validationSettings.CertValidatorTuner.b(validator);
                    obj = validator;
                    sbx200jo.a(ref obj);
                    validator = (SBCertValidator.TElX509CertificateValidator)obj;
                }

                obj = httpsClient;
                sbx200jo.a(ref obj);
                httpsClient = (SBHTTPSClient.TElHTTPSClient)obj;
            }
        }

        /// <summary>
        /// Returns true only when every certificate, CRL and OCSP response the validator used is
        /// found in the handler's RevocationInfo or DSSRevocationInfo; handler.Certificates is not
        /// searched. The first miss returns false. Empty used lists yield true. For example, one
        /// used certificate present only in handler.Certificates makes the result false.
        /// </summary>
        protected bool IsRevocationDataEmbedded(SBCertValidator.TElX509CertificateValidator validator, SBPAdES.TElPDFAdvancedPublicKeySecurityHandler handler)
        {
            bool result = false;
            {
                var last = validator.UsedCertificates.Count - 1;
                var index = 0;
                if (index <= last)
                {
                    last++;
                    do {
                        // A certificate counts as embedded when IndexOf finds it in either
                        // revocation store.
                        if (handler.RevocationInfo.Certificates.IndexOf(validator.UsedCertificates[index]) < 0 && handler.DSSRevocationInfo.Certificates.IndexOf(validator.UsedCertificates[index]) < 0)
                        {
                            return result;
                        }

                        index++;
                    } while (index != last);
                }

                last = validator.UsedCRLs.Count - 1;
                index = 0;
                if (index <= last)
                {
                    last++;
                    do {
                        // CRLs are matched by size and binary content through ContainsCRL,
                        // checking RevocationInfo and then DSS.
                        if (!ContainsCRL(handler.RevocationInfo, validator.UsedCRLs[index]) && !ContainsCRL(handler.DSSRevocationInfo, validator.UsedCRLs[index]))
                        {
                            return result;
                        }

                        index++;
                    } while (index != last);
                }

                last = validator.UsedOCSPResponses.Count - 1;
                index = 0;
                if (index <= last)
                {
                    last++;
                    do {
                        // OCSP responses are matched byte-for-byte through ContainsOCSPResponse,
                        // after an as-cast of each used entry.
                        if (!ContainsOCSPResponse(handler.RevocationInfo, validator.UsedOCSPResponses[index] as SBOCSPClient.TElOCSPResponse) && !ContainsOCSPResponse(handler.DSSRevocationInfo, validator.UsedOCSPResponses[index] as SBOCSPClient.TElOCSPResponse))
                        {
                            return result;
                        }

                        index++;
                    } while (index != last);
                }
            }

            result = true;
            return result;
        }

        /// <summary>
        /// Subscribed to validationSettings.OnTLSCertValidate in the constructor. accept is passed
        /// through to the owner, and without an owner it is left as the caller set it.
        /// </summary>
        protected void HandleTLSCertValidate(string hostName, string certificateDescription, bool[] accept)
        {
            if (ownerComponent != null)
            {
                ownerComponent.FireTLSCertValidate(hostName, certificateDescription, accept);
            }
        }

        /// <summary>
        /// Forwards the base class's decryption-info request; the owner can set cancel through the
        /// array.
        /// </summary>
        protected override void a6(bool[] cancel)
        {
            if (ownerComponent != null)
            {
                ownerComponent.FireDecryptionInfoNeeded(cancel);
            }
        }

        /// <summary>
        /// Forwards a found recipient's issuer, serial number, key identifier and whether its
        /// certificate was found.
        /// </summary>
        protected override void a7(string issuerRDN, byte[] serialNumber, byte[] subjectKeyIdentifier, bool certFound)
        {
            if (ownerComponent != null)
            {
                ownerComponent.FireRecipientFound(issuerRDN, serialNumber, subjectKeyIdentifier, certFound);
            }
        }

        /// <summary>
        /// Sets validity to cvOk for any certificate and leaves reason as passed in.
        /// </summary>
        protected void HandleCertificateValidate(object sender, SBX509.TElX509Certificate certificate, ref SBX509.TSBCertificateValidity validity, ref int reason)
        {
            validity = SBX509.TSBCertificateValidity.cvOk;
        }

        /// <summary>
        /// ValidationMoment as text: sbx200jo.d formats validationMoment, and the setter a(string)
        /// below stores the result of sbx200jo.w(value).
        /// </summary>
        public string g()
        {
            string result = sbx200jo.d(validationMoment);
            return result;
        }

        public void a(string value)
        {
            validationMoment = sbx200jo.w(value);
        }

        /// <summary>
        /// This getter and the paired methods that follow through s() keep no state in the
        /// verifier. They read and write validationSettings, whose values PrepareValidator and
        /// CheckQualifiedStatus later apply.
        /// </summary>
        public bool h()
        {
            bool result = validationSettings.OfflineMode;
            return result;
        }

        public void a(bool value)
        {
            validationSettings.OfflineMode = value;
        }

        public int j()
        {
            int result = validationSettings.GracePeriod;
            return result;
        }

        public void a(int value)
        {
            validationSettings.GracePeriod = value;
        }

        public int k()
        {
            int result = validationSettings.RevocationCheck;
            return result;
        }

        public void b(int value)
        {
            validationSettings.RevocationCheck = value;
        }

        public bool m()
        {
            bool result = validationSettings.IgnoreChainValidationErrors;
            return result;
        }

        public void b(bool value)
        {
            validationSettings.IgnoreChainValidationErrors = value;
        }

        /// <summary>
        /// Returns the collection held by validationSettings, not a snapshot taken here.
        /// </summary>
        public sbx200u n()
        {
            sbx200u result = validationSettings.TrustedCertificates;
            return result;
        }

        public void a(sbx200u value)
        {
            validationSettings.TrustedCertificates = value;
        }

        public sbx200u o()
        {
            sbx200u result = validationSettings.KnownCertificates;
            return result;
        }

        public void b(sbx200u value)
        {
            validationSettings.KnownCertificates = value;
        }

        public sbx200u p()
        {
            sbx200u result = validationSettings.BlockedCertificates;
            return result;
        }

        public void c(sbx200u value)
        {
            validationSettings.BlockedCertificates = value;
        }

        public sbx200ac r()
        {
            sbx200ac result = validationSettings.KnownCRLs;
            return result;
        }

        public void a(sbx200ac value)
        {
            validationSettings.KnownCRLs = value;
        }

        public sbx200ad s()
        {
            sbx200ad result = validationSettings.KnownOCSPs;
            return result;
        }

        public void a(sbx200ad value)
        {
            validationSettings.KnownOCSPs = value;
        }

        /// <summary>
        /// The getters from here through ai() expose the results of the last Verify call.
        /// </summary>
        public sbx200ei t()
        {
            sbx200ei result = signatures;
            return result;
        }

        public sbx200ef u()
        {
            sbx200ef result = currentSignature;
            return result;
        }

        public sbx200w v()
        {
            sbx200w result = tsaCertificate;
            return result;
        }

        public sbx200al w()
        {
            sbx200al result = currentTimestamp;
            return result;
        }

        public int x()
        {
            int result = signatureValidationResult;
           return result;
        }

        public bool y()
        {
            bool result = allSignaturesValid;
            return result;
        }

        public string z()
        {
            string result = validationSettings.ValidationLog;
            return result;
        }

        /// <summary>
        /// Returns an empty string when no signature is current, which is the case before Verify
        /// and after cj.
        /// </summary>
        public string aa()
        {
            string result;
            if ((currentSignature != null))
            {
                result = currentSignature.ClaimedSigningTime;
            }
            else
            {
                result = "";
            }

            return result;
        }

        public string ab()
        {
            string result;
            if ((currentSignature != null))
            {
                result = currentSignature.ValidatedSigningTime;
            }
            else
            {
                result = "";
            }

            return result;
        }

        /// <summary>
        /// Returns false when no signature is current.
        /// </summary>
        public bool ac()
        {
            bool result;
            if ((currentSignature != null))
            {
                result = currentSignature.Timestamped;
            }
            else
            {
                result = false;
            }

            return result;
        }

        /// <summary>
        /// Verify writes the chain validation result and details into validationSettings for the
        /// last chain it validated.
        /// </summary>
        public int ad()
        {
            int result = validationSettings.ChainValidationResult;
            return result;
        }

        public int ae()
        {
            int result = validationSettings.ChainValidationDetails;
            return result;
        }

        public sbx200w af()
        {
            sbx200w result = signingCertificate;
            return result;
        }

        public sbx200u ag()
        {
            sbx200u result = certificates;
            return result;
        }

        public sbx200ac ah()
        {
            sbx200ac result = crls;
            return result;
        }

        public sbx200ad ai()
        {
            sbx200ad result = ocsps;
            return result;
        }

        public bool aj()
        {
            bool result = validationSettings.ForceCompleteChainValidation;
            return result;
        }

        public void c(bool value)
        {
            validationSettings.ForceCompleteChainValidation = value;
        }

        /// <summary>
        /// Mirrors the checker's status, which CheckQualifiedStatus sets and Verify copies into
        /// currentSignature.cog.
        /// </summary>
        public int al()
        {
            int result = qualifiedChecker.Qualified;
            return result;
        }

        public sbx200ae am()
        {
            sbx200ae result = validationSettings.Proxy;
            return result;
        }

        public sbx200af ao()
        {
            sbx200af result = validationSettings.SocketSettings;
            return result;
        }

        public sbx200ag @as()
        {
            sbx200ag result = validationSettings.TLSSettings;
            return result;
        }

        public sbx200u at()
        {
            sbx200u result = validationSettings.TLSClientChain;
            return result;
        }

        public void d(sbx200u value)
        {
            validationSettings.TLSClientChain = value;
        }

        public sbx200u au()
        {
            sbx200u result = validationSettings.TLSServerChain;
            return result;
        }

        /// <summary>
        /// A plain string kept only on the verifier; the constructor starts it as "".
        /// </summary>
        public string av()
        {
            string result = auxiliaryValue;
            return result;
        }

        public void b(string value)
        {
            auxiliaryValue = value;
        }

        /// <summary>
        /// Resolves a named setting. validationSettings gets the first chance through ck/cl, so any
        /// name it accepts shadows the branches below. Next come the verifier's own names, names
        /// accepted by sbx200qn.a (answered by qualifiedChecker.b), then "SigCMS" and
        /// "SigCMS[...]", and finally the base class.
        /// </summary>
        protected override string cb(string name)
        {
            int index = 0;
            string suffix = null;
            string result;
            if (validationSettings.ck(name))
            {
                result = validationSettings.cl(name);
            }
            else if (SBStrUtils.__Global.StringEquals(name, "IgnoreChainValidationErrors", true))
            {
                result = sbx200eh.od.a.a(validationSettings.IgnoreChainValidationErrors);
            }
            else if (SBStrUtils.__Global.StringEquals(name, "PSSUsed", true))
            {
                result = sbx200eh.od.a.a(pssUsed);
            }
            else if (SBStrUtils.__Global.StringEquals(name, "UseDefaultTSLs", true))
            {
                result = sbx200eh.od.a.a(qualifiedChecker.UseDefaultTSLs);
            }
            else if (SBStrUtils.__Global.StringEquals(name, "CustomTSLs", true))
            {
                result = sbx200eh.od.a.a(qualifiedChecker.CustomTSLs);
            }
            else if (sbx200qn.a(name))
            {
                result = qualifiedChecker.b(name);
            }
            else if (SBStrUtils.__Global.StringEquals(name, "SigCMS", true))
            {
                // Without a current signature, "SigCMS" yields an empty string.
                if ((currentSignature != null))
                {
                    result = sbx200eh.od.a.a(currentSignature.cob);
                }
                else
                {
                    result = "";
                }
            }
            else if (SBStrUtils.__Global.StringStartsWith(name, "SigCMS[", true))
            {
                // sbx200me.a receives the signature count and fills index and suffix from the
                // name; the index then selects an entry of signatures. The exact "SigCMS" test
                // comes first, so it never reaches this prefix branch.
                sbx200me.a(name, signatures.Count, ref index, ref suffix);
                result = sbx200eh.od.a.a(signatures.a(index).cob);
            }
            else
            {
                result = base.cb(name);
            }

            return result;
        }

        /// <summary>
        /// Setter counterpart of cb, again giving validationSettings first claim. "PSSUsed" and
        /// "SigCMS" have no branch here, so they fall through to base.cc.
        /// </summary>
        protected override void cc(string name, string value)
        {
            if (validationSettings.ck(name))
            {
                validationSettings.cm(name, value);
                return;
            }

            if (SBStrUtils.__Global.StringEquals(name, "IgnoreChainValidationErrors", true))
            {
                // The current value of the setting is passed as the second argument.
                // UseDefaultTSLs below passes true instead.
                validationSettings.IgnoreChainValidationErrors = sbx200eh.od.a.a(value, validationSettings.IgnoreChainValidationErrors);
            }
            else if (SBStrUtils.__Global.StringEquals(name, "UseDefaultTSLs", true))
            {
                qualifiedChecker.UseDefaultTSLs = sbx200eh.od.a.a(value, true);
            }
            else if (SBStrUtils.__Global.StringEquals(name, "CustomTSLs", true))
            {
                qualifiedChecker.CustomTSLs = sbx200eh.od.a.b(value);
            }
            else
            {
                base.cc(name, value);
            }
        }

        /// <summary>
        /// Protected alias for the public accessors aj/c, which read and write
        /// validationSettings.ForceCompleteChainValidation.
        /// </summary>
        [sbx200ji]
        protected bool ForceCompleteChainValidation { get {
                sbx200eh verifier = this;
                return verifier.aj(); } set
            {
                sbx200eh
                verifier = this;
            verifier.c(value); } }

        /// <summary>
        /// Creates owned helpers and default state. validationSettings is created before
        /// HandleTLSCertValidate is attached to it, and the result starts as SignatureUnknown with
        /// allSignaturesValid false until Verify runs. sbx200me.b() runs first and sbx200k8.a().j()
        /// runs last.
        /// </summary>
        public sbx200eh(object ownerObject, object context) : base(ownerObject, context)
        {
            if (ownerObject is sbx200eg)
            {
                ownerComponent = (sbx200eg)ownerObject;
            }

            sbx200me.b();
            validationSettings = new sbx200k2();
            validationSettings.OnTLSCertValidate += new sbx200k6(this.HandleTLSCertValidate);
            validationMoment = SBUtils.__Global.EmptyDateTime();
            pssUsed = false;
            signatures = new sbx200ei();
            signatureValidationResult = SignatureUnknown;
            allSignaturesValid = false;
            currentSignature = null;
            signingCertificate = null;
            certificates = new sbx200u();
            crls = new sbx200ac();
            ocsps = new sbx200ad();
            tsaCertificate = null;
            timestampInfo = new sbx200al();
            currentTimestamp = null;
            auxiliaryValue = "";
            qualifiedChecker = new sbx200lf();
            collectedCertificates = new SBCustomCertStorage.TElMemoryCertStorage();
            collectedCRLs = new SBCRLStorage.TElMemoryCRLStorage();
            sbx200k8.a().j();
        }

        /// <summary>
        /// Passes each owned object through sbx200jo.a and writes it back. currentTimestamp and
        /// currentSignature only point into timestampInfo and signatures, so they are just set to
        /// null. validationSettings is handled last, just before base.cj().
        /// </summary>
        public override void cj()
        {
            object obj = timestampInfo;
            sbx200jo.a(ref obj);
            timestampInfo = (sbx200al)obj;
            obj = signatures;
            sbx200jo.a(ref obj);
            signatures = (sbx200ei)obj;
            obj = signingCertificate;
            sbx200jo.a(ref obj);
            signingCertificate = (sbx200w)obj;
            obj = certificates;
            sbx200jo.a(ref obj);
            certificates = (sbx200u)obj;
            obj = crls;
            sbx200jo.a(ref obj);
            crls = (sbx200ac)obj;
            obj = ocsps;
            sbx200jo.a(ref obj);
            ocsps = (sbx200ad)obj;
            obj = tsaCertificate;
            sbx200jo.a(ref obj);
            tsaCertificate = (sbx200w)obj;
            obj = qualifiedChecker;
            sbx200jo.a(ref obj);
            qualifiedChecker = (sbx200lf)obj;
            obj = collectedCertificates;
            sbx200jo.a(ref obj);
            collectedCertificates = (SBCustomCertStorage.TElMemoryCertStorage)obj;
            obj = collectedCRLs;
            sbx200jo.a(ref obj);
            collectedCRLs = (SBCRLStorage.TElMemoryCRLStorage)obj;
            currentTimestamp = null;
            currentSignature = null;
            obj = validationSettings;
            sbx200jo.a(ref obj);
            validationSettings = (sbx200k2)obj;
            base.cj();
        }

        /// <summary>
        /// Verify: opens the document, builds one info entry per signature, then processes each
        /// signature with one shared validator. The steps are signature validation, timestamps,
        /// chain, embedded-data level upgrade, and qualified status. The finally block always
        /// finishes validation, undoes the tuner, releases the validator and closes the document
        /// once the try is entered.
        /// </summary>
        [sbx200jg("Verify")]
        public void ax()
        {
            sbx200eh verifier = this;

                int sigIndex, tsIndex, certIndex;
            bool validateSignature, validateChain, validateTimestamp, validateTsaChain, signatureValid, timestampValid;
            bool[] validateSignatureRef, validateChainRef, validateTimestampRef, validateTsaChainRef;
            SBCertValidator.TElX509CertificateValidator validator;
            sbx200ef signatureInfo;
            SBPDF.TElPDFSignature pdfSignature;
            SBPAdES.TElPDFAdvancedPublicKeySecurityHandler handler;
            SBCMS.TElCMSSignature cmsSignature;
            SBCMS.TElCMSTimestamp cmsTimestamp;
            SBX509.TElX509Certificate tsaSigner;
            SBCustomCertStorage.TElCertificateLookup lookup;
            DateTime validationTime;
            SBX509.TSBCertificateValidity chainValidity, tsaChainValidity;
            int chainReason, tsaChainReason;

            SBX509.TSBCertificateValidity defaultValidity = new SBX509.TSBCertificateValidity(); defaultValidity = default;

            chainValidity = defaultValidity;
            // ckn is set from sbx200jo.h() before the document is opened.
            chainReason = 0; ckn = sbx200jo.h();
            // OpenDocument runs before the try. If it throws, the validator has not been created
            // and the finally block (and CloseDocument) does not run; OpenDocument's own catch
            // does the cleanup.
            verifier.OpenDocument();
            // Starts as true and is cleared per failing signature. If the loop runs zero times it
            // stays true.
            allSignaturesValid = true;
            validator = new SBCertValidator.TElX509CertificateValidator();
            int sigLast;
            object obj;
            try
            {
                verifier.c1();
                if (ownerComponent != null)
                {
                    ownerComponent.FireNotification("DocumentLoaded", "");
                }

                if ((!ckg.Signed))
                {
                    sbx200jo.b(26214408, "The file is not signed");
                }

                // The tuner is applied once to the shared validator and undone with b in the
                // finally block.
                validationSettings.CertValidatorTuner.a(validator);
                // Every entry is built before any validation, so Signatures is complete and
                // index-aligned even if a later signature fails. An entry whose a call throws is
                // released and the exception aborts Verify.
                currentSignature = null; signatures.Clear();
                sigLast = ckg.SignatureCount - 1; sigIndex = 0;
                if (sigIndex <= sigLast)
                {
                    sigLast++;
                    do
                    {
                        signatureInfo = new sbx200ef();
                        try
                        {
                            signatureInfo.a(ckg.get_Signatures(sigIndex));
                        }
                        catch (Exception)
                        {
                            obj = signatureInfo;
                            sbx200jo.a(ref obj);
                            signatureInfo = (sbx200ef)obj;
                            throw;
                        }

                        signatures.d(signatureInfo);
                        sigIndex++;
                    } while (sigIndex != sigLast);
                }

                sigLast = ckg.SignatureCount - 1; sigIndex = 0;
                if (sigIndex <= sigLast)
                {
                    sigLast++;
                    do
                    {
                        // Per-signature resets: result code, validationSettings.ce(), the
                        // validator log and qualifiedChecker. They keep one signature's outcome
                        // out of the next.
                        signatureValidationResult = SignatureUnknown;
                        validationSettings.ce();
                        validator.InternalLogger.Reset();
                        qualifiedChecker.e(); pdfSignature = ckg.get_Signatures(sigIndex);
                        currentSignature = signatures.a(sigIndex);
                        // Only PAdES public-key handlers are processed. Any other handler leaves
                        // SignatureUnknown, which then clears allSignaturesValid.
                        if ((pdfSignature.Handler is SBPAdES.TElPDFAdvancedPublicKeySecurityHandler))
                        {
                            handler = pdfSignature.Handler as SBPAdES.TElPDFAdvancedPublicKeySecurityHandler;
                            verifier.ExtractSignatureInfo(handler);
                            // Both steps default to on. The owner can turn them off through the
                            // bool[] values produced by sbx200jo.b, which are read back after the
                            // event.
                            validateSignature = true;
                            validateChain = true;
                            if (ownerComponent != null)
                            {
                                validateSignatureRef = sbx200jo.b(validateSignature);
                                validateChainRef = sbx200jo.b(validateChain);
                                if (handler.CMS.SignatureCount > 0)
                                {
                                    // The signer is identified from CMS[0].Signer, with empty
                                    // values when there is no CMS signature. The fourth argument
                                    // tells whether ExtractSignatureInfo found a signer
                                    // certificate.
                                    ownerComponent.FireSignatureFound(handler.CMS[0].Signer.Issuer.SaveToDNString(), handler.CMS[0].Signer.SerialNumber, handler.CMS[0].Signer.SubjectKeyIdentifier, !(signingCertificate == null), validateSignatureRef, validateChainRef);
                                }
                                else
                                {
                                    ownerComponent.FireSignatureFound("", SBUtils.__Global.EmptyArray(), SBUtils.__Global.EmptyArray(), !(signingCertificate == null), validateSignatureRef, validateChainRef);
                                }

                                validateSignature = sbx200jo.a(validateSignatureRef);
                                validateChain = sbx200jo.a(validateChainRef);
                            }

                            if ((validateSignature))
                            {
                                // PrepareValidator must run before Validate so that the handler
                                // sees the settings and the validator holds this signature's
                                // certificates and revocation data.
                                verifier.PrepareValidator(handler, validator);
                                try
                                {
                                    verifier.a(0, "PDFVerifier.BeforeValidateSignature.PdfSignature", pdfSignature);
                                    verifier.a(0, "PDFVerifier.BeforeValidateSignature.SecurityHandler", handler);
                                    // A signature counts as valid only if Validate(true) succeeds
                                    // and IsDocumentSigned is true. A false result gives
                                    // SignatureCorrupted, while an exception gives
                                    // SignatureFailure and skips CollectRevocationData.
                                    signatureValid = pdfSignature.Validate(true) && pdfSignature.IsDocumentSigned();
                                    pssUsed = handler.UsePSS;
                                    verifier.CollectRevocationData(handler, validator);
                                    if ((signatureValid))
                                    {
                                        signatureValidationResult = SignatureValid;
                                    }
                                    else
                                    {
                                        signatureValidationResult = SignatureCorrupted;
                                    }
                                }
                                catch (Exception)
                                {
                                    signatureValid = false;
                                    signatureValidationResult = SignatureFailure;
                                }

                                currentSignature.coc = signatureValidationResult;
                                if (ownerComponent != null)
                                {
                                    // The validated event identifies the signer through
                                    // CertIDs[0]. The found event above used CMS[0].Signer.
                                    if (handler.CertIDCount > 0)
                                    {
                                        ownerComponent.FireSignatureValidated(handler.get_CertIDs(0).Issuer.SaveToDNString(), handler.get_CertIDs(0).SerialNumber, handler.get_CertIDs(0).SubjectKeyIdentifier, signatureValidationResult);
                                    }
                                    else
                                    {
                                        ownerComponent.FireSignatureValidated("", SBUtils.__Global.EmptyArray(), SBUtils.__Global.EmptyArray(), signatureValidationResult);
                                    }
                                }

                                // Per-signature timestamp results start empty. tsaChainValidity
                                // keeps cvStorageError unless a TSA chain is validated, and the
                                // later upgrade test reads it.
                                validationTime = SBUtils.__Global.EmptyDateTime();
                                timestampValid = false;
                                tsaChainValidity = SBX509.TSBCertificateValidity.cvStorageError;
                                tsaChainReason = 0;
                                int bound;
                                // Timestamps are examined only for a valid signature that has a
                                // CMS signature, and only on CMS[0].
                                if ((signatureValid && handler.CMS.SignatureCount > 0))
                                {
                                    cmsSignature = handler.CMS[0];
                                    bound = cmsSignature.TimestampCount - 1;
                                    tsIndex = 0;
                                    if (tsIndex <= bound)
                                    {
                                        bound++;
                                        do
                                        {
                                            // Each timestamp resets tsaCertificate and
                                            // timestampInfo and points currentTimestamp at the
                                            // record. After the loop they describe the last
                                            // timestamp.
                                            obj = tsaCertificate;
                                            sbx200jo.a(ref obj);
                                            tsaCertificate = (sbx200w)obj;
                                            timestampInfo.s();
                                            currentTimestamp = timestampInfo;
                                            cmsTimestamp = cmsSignature.get_Timestamps(tsIndex);
                                            // A null timestamp entry is skipped and leaves the
                                            // freshly reset record.
                                            if (cmsTimestamp == null)
                                            {
                                            }
                                            else
                                            {
                                                tsaSigner = cmsTimestamp.Info.GetSignerCertificate();
                                                if ((tsaSigner != null))
                                                {
                                                    tsaCertificate = new sbx200w();
                                                    tsaSigner.Clone(tsaCertificate.NativeCertificate, true);
                                                }

                                                timestampInfo.a(cmsTimestamp.Info);
                                                timestampInfo.a(cmsTimestamp.TimestampType);
                                                validateTimestamp = true;
                                                validateTsaChain = true;
                                                if (ownerComponent != null)
                                                {
                                                    validateTimestampRef = sbx200jo.b(validateTimestamp);
                                                    validateTsaChainRef = sbx200jo.b(validateTsaChain);
                                                    if (cmsTimestamp.Info != null)
                                                    {
                                                        ownerComponent.FireTimestampFound(cmsTimestamp.Info.GetSignerIssuerRDN(), cmsTimestamp.Info.GetSignerSerialNumber(), cmsTimestamp.Info.GetSignerSubjectKeyIdentifier(), tsaCertificate != null, validateTimestampRef, validateTsaChainRef);
                                                    }
                                                    else
                                                    {
                                                        ownerComponent.FireTimestampFound("", sbx200jo.h(), sbx200jo.h(), tsaCertificate != null, validateTimestampRef, validateTsaChainRef);
                                                    }

                                                    validateTimestamp = sbx200jo.a(validateTimestampRef);
                                                    validateTsaChain = sbx200jo.a(validateTsaChainRef);
                                                    // If the timestamp carries no TSA certificate and
                                                    // the two known-certificate counts differ, cg() is
                                                    // called and the signer is searched for in
                                                    // NativeKnownCertificates. This clone uses false,
                                                    // while the other clones use true.
                                                    if ((tsaCertificate == null) && (cmsTimestamp.Info != null) && validationSettings.NativeKnownCertificates.Count != validationSettings.KnownCertificates.Count)
                                                    {
                                                        validationSettings.cg();
                                                        tsaSigner = cmsTimestamp.Info.GetSignerCertificate(validationSettings.NativeKnownCertificates);
                                                        if ((tsaSigner != null))
                                                        {
                                                            tsaCertificate = new sbx200w();
                                                            tsaSigner.Clone(tsaCertificate.NativeCertificate, false);
                                                        }
                                                    }
                                                }

                                                // Declining validation leaves timestampValid false
                                                // and ValidationResult at the value left by the
                                                // reset.
                                                if ((validateTimestamp))
                                                {
                                                    try
                                                    {
                                                        timestampValid = cmsTimestamp.Validate();
                                                        if ((timestampValid))
                                                        {
                                                            timestampInfo.ValidationResult = SignatureValid;
                                                        }
                                                        else
                                                        {
                                                            timestampInfo.ValidationResult = SignatureCorrupted;
                                                        }
                                                    }
                                                    catch (Exception)
                                                    {
                                                        timestampValid = false;
                                                        timestampInfo.ValidationResult = SignatureFailure;
                                                    }
                                                }
                                                else
                                                {
                                                    timestampValid = false;
                                                }

                                                if ((timestampValid && validateTsaChain))
                                                {
                                                    verifier.a(0, "PDFVerifier.BeforeValidateTSACertificate.Validator", validator);
                                                    // The TSA chain is validated at the timestamp's own
                                                    // time, using the certificates carried in the
                                                    // timestamp.
                                                    validator.Validate(tsaCertificate.NativeCertificate, cmsTimestamp.Certificates, false, cmsTimestamp.Info.Time, ref tsaChainValidity, ref tsaChainReason);
                                                    timestampInfo.ChainValidationResult = sbx200kj.a(tsaChainValidity);
                                                    timestampInfo.ChainValidationDetails = sbx200kj.q(tsaChainReason);
                                                    if (validator != null)
                                                    {
                                                        // The log is copied into the timestamp record and
                                                        // then reset, so the signer chain log read later
                                                        // does not include the TSA chain entries.
                                                        timestampInfo.ValidationLog = validator.InternalLogger.Log.Text; validator.InternalLogger.Reset();
                                                    }

                                                    // validationTime keeps the earliest time among
                                                    // timestamps whose TSA chain result is 0. For
                                                    // example, 10:00 (ok) followed by 09:00 (ok) leaves
                                                    // 09:00, and an 08:00 timestamp whose chain failed
                                                    // is ignored.
                                                    if ((tsaChainValidity == 0 && (SBUtils.__Global.IsEmptyDateTime(validationTime) || SBUtils.__Global.DateTimeAfter(validationTime, cmsTimestamp.Info.Time))))
                                                    {
                                                        validationTime = cmsTimestamp.Info.Time;
                                                    }

                                                    if (ownerComponent != null)
                                                    {
                                                        if (cmsTimestamp.Info != null)
                                                        {
                                                            ownerComponent.FireTimestampValidated(cmsTimestamp.Info.GetSignerIssuerRDN(), cmsTimestamp.Info.GetSignerSerialNumber(), cmsTimestamp.Info.GetSignerSubjectKeyIdentifier(), timestampInfo.Time, timestampInfo.ValidationResult, timestampInfo.ChainValidationResult, timestampInfo.ChainValidationDetails);
                                                        }
                                                        else
                                                        {
                                                            ownerComponent.FireTimestampValidated("", sbx200jo.h(), sbx200jo.h(), timestampInfo.Time, timestampInfo.ValidationResult, timestampInfo.ChainValidationResult, timestampInfo.ChainValidationDetails);
                                                        }
                                                    }
                                                }
                                            }

                                            tsIndex++;
                                        } while (tsIndex != bound);
                                    }

                                    // The validated signing time cny is set only when some
                                    // timestamp qualified above.
                                    if ((!SBUtils.__Global.IsEmptyDateTime(validationTime)))
                                    {
                                        currentSignature.cny = validationTime;
                                    }
                                }

                                // Chain time priority: validationMoment when set, else the
                                // earliest qualifying timestamp time, else the claimed signing
                                // time cno.SigningTime, else the current UTC time. For example,
                                // with no moment, no good timestamp and no claimed time, the chain
                                // is checked as of now.
                                if (validateChain && signatureValid)
                                {
                                    if ((!SBUtils.__Global.IsEmptyDateTime(validationMoment)))
                                    {
                                        validationTime = validationMoment;
                                    }
                                    else
                                    {
                                        if (SBUtils.__Global.IsEmptyDateTime(validationTime))
                                        {
                                            if ((!SBUtils.__Global.IsEmptyDateTime(currentSignature.cno.SigningTime)))
                                            {
                                                validationTime = currentSignature.cno.SigningTime;
                                            }
                                            else
                                            {
                                                validationTime = SBUtils.__Global.DateTimeUtcNow();
                                            }
                                        }
                                    }

                                    // certIndex stays -1 unless the signer is located in
                                    // handler.Certificates: by CertIDs[0] (subject key identifier,
                                    // or else issuer and serial number) when SignatureType is
                                    // nonzero, or otherwise by the index returned from
                                    // get_Chains(0).
                                    certIndex = -1;
                                    if ((handler.SignatureType != 0))
                                    {
                                        lookup = new SBCustomCertStorage.TElCertificateLookup((SBBaseClasses.Component)null);
                                        try
                                        {
                                            lookup.Criteria = 0;
                                            lookup.Options = 2;
                                            if ((handler.get_CertIDs(0).IssuerType == SBPKCS7Utils.TSBPKCS7IssuerType.itSubjectKeyIdentifier))
                                            {
                                                lookup.SubjectKeyIdentifier = handler.get_CertIDs(0).SubjectKeyIdentifier;
                                                lookup.Criteria = 128;
                                            }
                                            else
                                            {
                                                lookup.IssuerRDN.Assign(handler.get_CertIDs(0).Issuer);
                                                lookup.SerialNumber = handler.get_CertIDs(0).SerialNumber;
                                                lookup.Criteria = 1025;
                                            }

                                            certIndex = handler.Certificates.FindFirst(lookup);
                                        }
                                        finally
                                        {
                                            obj = lookup;
                                            sbx200jo.a(ref obj);
                                            lookup = (SBCustomCertStorage.TElCertificateLookup)obj;
                                        }
                                    }
                                    else if ((handler.Certificates.ChainCount > 0))
                                    {
                                        certIndex = handler.Certificates.get_Chains(0);
                                    }

                                    // With no signer certificate located, the chain is not
                                    // validated, no ChainValidated event fires, and the chain
                                    // fields keep their earlier values.
                                    if ((certIndex > -1))
                                    {
                                        verifier.a(0, "PDFVerifier.BeforeValidateChain.SecurityHandler", handler);
                                        verifier.a(0, "PDFVerifier.BeforeValidateChain.Validator", validator);
                                        validator.Validate(handler.Certificates[certIndex], null, false, validationTime, ref chainValidity, ref chainReason);
                                        // The raw validity and reason are stored on the signature
                                        // entry; the values converted by sbx200kj go to
                                        // validationSettings for the public properties.
                                        currentSignature.cod = chainValidity;
                                        currentSignature.coe = chainReason;
                                        validationSettings.ChainValidationResult = sbx200kj.a(chainValidity);
                                        validationSettings.ChainValidationDetails = sbx200kj.q(chainReason);
                                        validationSettings.ValidationLog = validator.InternalLogger.Log.Text;
                                        currentSignature.cof = validationSettings.ValidationLog;
                                        int upgradeLevel;
                                        // The level in cnq is raised only when the chain result is
                                        // 0 and cnq is 1 or 2. It then becomes 3 if all used data
                                        // is embedded, the handler has timestamps, and the last
                                        // timestamp processed was valid with TSA chain result 0.
                                        if ((currentSignature.cod == 0))
                                        {
                                            bound = currentSignature.cnq;
                                            if (bound == 2 || bound == 1)
                                            {
                                                upgradeLevel = 1;
                                            }
                                            else
                                            {
                                                upgradeLevel = 0;
                                            }

                                        }
                                        else
                                        {
                                            upgradeLevel = 0;
                                        }

                                        if (upgradeLevel != 0)

                                        {
                                            if ((verifier.IsRevocationDataEmbedded(validator, handler) && handler.TimestampCount > 0 && timestampValid && tsaChainValidity == 0))
                                            {
                                                currentSignature.cnq = 3;
                                            }
                                        }

                                        if (ownerComponent != null)
                                        {
                                            ownerComponent.FireChainValidated(handler.Certificates[certIndex].SubjectRDN.SaveToDNString(), validationSettings.ChainValidationResult, validationSettings.ChainValidationDetails);
                                        }
                                    }
                                }

                                // The qualified check runs only with a signer certificate. cog
                                // copies the checker's status either way, and the checker was last
                                // reset at the start of this signature.
                                if (signingCertificate != null)
                                {
                                    verifier.CheckQualifiedStatus(signingCertificate.NativeCertificate);
                                }

                                currentSignature.cog = qualifiedChecker.Qualified;
                            }
                            else if (signingCertificate == null)
                            {
                                // A declined validation with no signer certificate is reported as
                                // SignatureSignerNotFound. With a certificate the result stays
                                // SignatureUnknown.
                                signatureValidationResult = SignatureSignerNotFound;
                                currentSignature.coc = signatureValidationResult;
                            }
                        }

                        // Any result other than SignatureValid, including Unknown for skipped
                        // signatures, clears the overall flag.
                        if (signatureValidationResult != SignatureValid)
                        {
                            allSignaturesValid = false;
                        }

                        sigIndex++;
                    } while (sigIndex != sigLast);
                }
            } finally {
                // FinishValidation runs before the validator is released and the document is
                // closed, also when a signature throws.
                verifier.FinishValidation();
                validationSettings.CertValidatorTuner.b(validator);
                obj = validator;
                sbx200jo.a(ref obj);
                validator = (SBCertValidator.TElX509CertificateValidator)obj;
                verifier.CloseDocument();
            }
        }


        /// <summary>
        /// Writes the signed revision of the signature at signatureIndex to outputFile. The
        /// document is opened and checked for signatures, the output stream comes from sbx200ki.d,
        /// and the stream is released before CloseDocument runs. The index is passed straight to
        /// get_Signatures without a range check here.
        /// </summary>
        [sbx200jg("GetSignedVersion")]
        public void a(int signatureIndex, string outputFile)
        {
            sbx200eh verifier = this;

                verifier.OpenDocument();
            try
            {
                verifier.c1();
                if (ownerComponent != null)
                {
                    ownerComponent.FireNotification("DocumentLoaded", "");
                }

                if ((!ckg.Signed))
                {
                    sbx200jo.b(26214408, "The file is not signed");
                }

                System.IO.Stream output = sbx200ki.d(outputFile);
                try
                {
                    SBPDF.TElPDFSignature pdfSignature = ckg.get_Signatures(signatureIndex);
                    verifier.a(0, "PDFVerifier.BeforeGetSignedVersion.PdfSignature", pdfSignature);
                    pdfSignature.GetSignedVersion(output);
                }
                finally
                {
                    // The output stream is released in its own finally, before the outer finally
                    // closes the document.
                    object obj = output;
                    sbx200jo.a(ref obj);
                    output = (System.IO.Stream)obj;
                }
            }
            finally
            {
                verifier.CloseDocument();
            }
        }


        /// <summary>
        /// The public properties delegate to the accessor methods above. The setter overload is
        /// chosen by value type, so GracePeriod reaches a(int) and RevocationCheck reaches b(int).
        /// Changing a property's type would route it to another setter.
        /// </summary>
        public string ValidationMoment { get {
                sbx200eh verifier = this;
                return verifier.g(); } set
            {
                sbx200eh
                verifier = this;
            verifier.a(value); } }

        public bool OfflineMode { get {
                sbx200eh verifier = this;
                return verifier.h(); } set
            {
                sbx200eh
                verifier = this;
            verifier.a(value); } }

        public int GracePeriod { get {
                sbx200eh verifier = this;
                return verifier.j(); } set
            {
                sbx200eh
                verifier = this;
            verifier.a(value); } }

        public int RevocationCheck { get {
                sbx200eh verifier = this;
                return verifier.k(); } set
            {
                sbx200eh
                verifier = this;
            verifier.b(value); } }

        public sbx200u TrustedCertificates { get {
                sbx200eh verifier = this;
                return verifier.n(); } set
            {
                sbx200eh
                verifier = this;
            verifier.a(value); } }

        public sbx200u KnownCertificates { get {
                sbx200eh verifier = this;
                return verifier.o(); } set
            {
                sbx200eh
                verifier = this;
            verifier.b(value); } }

        public sbx200u BlockedCertificates { get {
                sbx200eh verifier = this;
                return verifier.p(); } set
            {
                sbx200eh
                verifier = this;
            verifier.c(value); } }

        public sbx200ac KnownCRLs { get {
                sbx200eh verifier = this;
                return verifier.r(); } set
            {
                sbx200eh
                verifier = this;
            verifier.a(value); } }

        public sbx200ad KnownOCSPs { get {
                sbx200eh verifier = this;
                return verifier.s(); } set
            {
                sbx200eh
                verifier = this;
            verifier.a(value); } }

        /// <summary>
        /// The read-only properties from here down expose the results of the last Verify call and
        /// the connection settings.
        /// </summary>
        public sbx200ei Signatures { get {
                sbx200eh verifier = this;
                return verifier.t(); } }

        public sbx200ef Signature { get {
                sbx200eh verifier = this;
                return verifier.u(); } }

        public sbx200w TSACertificate { get {
                sbx200eh verifier = this;
                return verifier.v(); } }

        public bool Timestamped { get {
                sbx200eh verifier = this;
                return verifier.ac(); } }

        public sbx200al Timestamp { get {
                sbx200eh verifier = this;
                return verifier.w(); } }

        [sbx200jl("SignatureValidity")]
        public int SignatureValidationResult { get {
                sbx200eh verifier = this;
                return verifier.x(); } }

        public bool AllSignaturesValid { get {
                sbx200eh verifier = this;
                return verifier.y(); } }

        public sbx200w SigningCertificate { get {
                sbx200eh verifier = this;
                return verifier.af(); } }

        public sbx200u Certificates { get {
                sbx200eh verifier = this;
                return verifier.ag(); } }

        public sbx200ac CRLs { get {
                sbx200eh verifier = this;
                return verifier.ah(); } }

        public sbx200ad OCSPs { get {
                sbx200eh verifier = this;
                return verifier.ai(); } }

        [sbx200jl("ChainValidity")]
        public int ChainValidationResult { get {
                sbx200eh verifier = this;
                return verifier.ad(); } }

        public int ChainValidationDetails { get {
                sbx200eh verifier = this;
                return verifier.ae(); } }

        public string ValidationLog { get {
                sbx200eh verifier = this;
                return verifier.z(); } }

        public string ClaimedSigningTime { get {
                sbx200eh verifier = this;
                return verifier.aa(); } }

        public string ValidatedSigningTime { get {
                sbx200eh verifier = this;
                return verifier.ab(); } }

        [sbx200jl("QualifiedStatus")]
        public int Qualified { get {
                sbx200eh verifier = this;
                return verifier.al(); } }

        public sbx200ae Proxy { get {
                sbx200eh verifier = this;
                return verifier.am(); } }

        public sbx200af SocketSettings { get {
                sbx200eh verifier = this;
                return verifier.ao(); } }

        public sbx200ag TLSSettings { get {
                sbx200eh verifier = this;
                return verifier.@as(); } }

        public sbx200u TLSClientChain { get {
                sbx200eh verifier = this;
                return verifier.at(); } set
            {
                sbx200eh
                verifier = this;
            verifier.d(value); } }

        public sbx200u TLSServerChain { get {
                sbx200eh verifier = this;
                return verifier.au(); } }

        /// <summary>
        /// The event accessors combine delegates into, and remove them from, the backing fields
        /// declared at the top of the class.
        /// </summary>
        [sbx200jj("SignatureFound")]
        public event sbx200qh OnSignatureFound { add { signatureFoundHandler = Delegate.Combine(signatureFoundHandler, value) as sbx200qh; } remove { signatureFoundHandler = Delegate.Remove(signatureFoundHandler, value) as sbx200qh; } }

        [sbx200jj("SignatureValidated")]
        public event sbx200qi OnSignatureValidated { add { signatureValidatedHandler = Delegate.Combine(signatureValidatedHandler, value) as sbx200qi; } remove { signatureValidatedHandler = Delegate.Remove(signatureValidatedHandler, value) as sbx200qi; } }

        [sbx200jj("ChainValidated")]
        public event sbx200qj OnChainValidated { add { chainValidatedHandler = Delegate.Combine(chainValidatedHandler, value) as sbx200qj; } remove { chainValidatedHandler = Delegate.Remove(chainValidatedHandler, value) as sbx200qj; } }

        [sbx200jj("TimestampValidated")]
        public event sbx200lb OnTimestampValidated { add { timestampValidatedHandler = Delegate.Combine(timestampValidatedHandler, value) as sbx200lb; } remove { timestampValidatedHandler = Delegate.Remove(timestampValidatedHandler, value) as sbx200lb; } }

        /// <summary>
        /// Factory for the verifier. The single instance a, created in the static constructor,
        /// reports the type and constructs a verifier for a given owner and context. cd() returns
        /// that instance, and cb/cc call methods on it.
        /// </summary>
        public class od : sbx200d9.ny
        {
            public static readonly sbx200eh.od a;
            protected od() { }
            static od()
            {
                a = new sbx200eh.od();
            }

            public override System.Type ce()
            {
                return typeof(sbx200eh);
            }

            public override object cf(object owner, object context)
            {
                return new sbx200eh(owner, context);
            }
        }

        public override sbx200t.lj cd()
        {
            return sbx200eh.od.a;
        }

        /// <summary>
        /// Appends one revocation source to crls and ocsps; a null source adds nothing. A CRL that
        /// fails to copy is released and its exception propagates, ending the call. An OCSP entry
        /// that fails is released, rethrown, and then swallowed by the per-entry catch, so only
        /// that entry is skipped.
        /// </summary>
        public  void a(SBPDF.TElPDFPublicKeyRevocationInfo revocationInfo)
        {
            if ((revocationInfo == null))
            {
                return;
            }

            int index;
            sbx200bb crl;
            sbx200dj ocsp;
            SBOCSPClient.TElOCSPResponse response;
            {
                var last = revocationInfo.CRLCount - 1;
                index = 0;
                if (index <= last)
                {
                    last++;
                    do {
                        crl = new sbx200bb();
                        try
                        {
                            ((SBCRL.TElCertificateRevocationList)(crl.NativeCRL)).Assign(revocationInfo[index]);
                        }
                        catch (Exception)
                        {
                            object obj = crl;
                            sbx200jo.a(ref obj);
                            crl = (sbx200bb)obj;
                            throw;
                        }

                        crls.d(crl);
                        index++;
                    } while (index != last);
                }
            }

            // One parsing object is reused; each successful entry is copied into a new sbx200dj
            // via Assign before being appended.
            response = new SBOCSPClient.TElOCSPResponse();
            try
            {
                var last = revocationInfo.OCSPResponseCount - 1;
                index = 0;
                if (index <= last)
                {
                    last++;
                    do {
                        try
                        {
                            SBOCSPClient.TElOCSPResponse target = response;
                            byte[] bytes = revocationInfo.get_OCSPResponses(index);
                            int offset = 0;
                            byte[] sizeSource = revocationInfo.get_OCSPResponses(index);
                            int size;
                            if (sizeSource != null)
                            {
                                size = sizeSource.Length;
                            }
                            else
                            {
                                size = 0;
                            }

                            target.Load(bytes, offset, size);
                            ocsp = new sbx200dj();
                            try
                            {
                                ocsp.NativeResponse.Assign(response);
                            }
                            catch (Exception)
                            {
                                object obj = ocsp;
                                sbx200jo.a(ref obj);
                                ocsp = (sbx200dj)obj;
                                throw;
                            }

                            ocsps.d(ocsp);
                        }
                        catch (Exception)
                        {
                        }

                        index++;
                    } while (index != last);
                }
            }
            finally
            {
                object obj = response;
                sbx200jo.a(ref obj);
                response = (SBOCSPClient.TElOCSPResponse)obj;
            }
        }

        /// <summary>
        /// Appends the CMS message's CRLs and OCSP responses to crls and ocsps, with the same error
        /// handling as the overload above. Each OCSP response is serialized into a reused buffer
        /// and parsed back.
        /// </summary>
        public  void a(SBCMS.TElSignedCMSMessage message)
        {
            int index, size;
            sbx200bb crl;
            sbx200dj ocsp;
            SBOCSPClient.TElOCSPResponse response;
            byte[] buffer = null;
            if ((message == null))
            {
                return;
            }


            int last = message.CRLs.Count - 1;
            index = 0;
            if (index <= last)
            {
                last++;
                do {
                    crl = new sbx200bb();
                    try
                    {
                        ((SBCRL.TElCertificateRevocationList)(crl.NativeCRL)).Assign(message.CRLs[index]);
                    }
                    catch (Exception)
                    {
                        object obj = crl;
                        sbx200jo.a(ref obj);
                        crl = (sbx200bb)obj;
                        throw;
                    }

                    crls.d(crl);
                    index++;
                } while (index != last);
            }


            response = new SBOCSPClient.TElOCSPResponse();
            try
            {
                last = message.OCSPResponses.Count - 1;
                index = 0;
                if (index <= last)
                {
                    last++;
                    do {
                        try
                        {
                            // The first Save with size 0 reports the length needed. The buffer is
                            // resized to that length and the second Save fills it before Load.
                            size = 0;
                            message.OCSPResponses[index].Save(ref buffer, 0, ref size);
                            SBUtils.__Global.SetLength(ref buffer, size);
                            message.OCSPResponses[index].Save(ref buffer, 0, ref size);
                            response.Load(buffer, 0, size);
                            ocsp = new sbx200dj();
                            try
                            {
                                ocsp.NativeResponse.Assign(response);
                            }
                            catch (Exception)
                            {
                                object obj = ocsp;
                                sbx200jo.a(ref obj);
                                ocsp = (sbx200dj)obj;
                                throw;
                            }

                            ocsps.d(ocsp);
                        }
                        catch (Exception)
                        {
                        }

                        index++;
                    } while (index != last);
                }
            }
            finally
            {
                object obj = response;
                sbx200jo.a(ref obj);
                response = (SBOCSPClient.TElOCSPResponse)obj;
            }
        }

        /// <summary>
        /// Returns true at the first stored CRL with equal size and equal binary content; the size
        /// test comes first. An empty store gives false.
        /// </summary>
        private static bool ContainsCRL(SBPDF.TElPDFPublicKeyRevocationInfo revocationInfo, SBCRL.TElAbstractCRL crl)
        {
            bool found = false;
            {
                var last = revocationInfo.CRLCount - 1;
                var index = 0;
                if (index <= last)
                {
                    last++;
                    do {
                        if ((revocationInfo[index].CRLSize == crl.CRLSize && SBUtils.__Global.CompareContent(revocationInfo[index].CRLBinary, crl.CRLBinary)))
                        {
                            found = true;
                            break;
                        }

                        index++;
                    } while (index != last);
                }
            }

            return found;
        }

        /// <summary>
        /// Returns true at the first stored OCSP entry whose bytes EqualsToBytes accepts. An empty
        /// store gives false.
        /// </summary>
        private static bool ContainsOCSPResponse(SBPDF.TElPDFPublicKeyRevocationInfo revocationInfo, SBOCSPClient.TElOCSPResponse response)
        {
            bool found = false;
            {
                var last = revocationInfo.OCSPResponseCount - 1;
                var index = 0;
                if (index <= last)
                {
                    last++;
                    do {
                        if ((response.EqualsToBytes(revocationInfo.get_OCSPResponses(index))))
                        {
                            found = true;
                            break;
                        }

                        index++;
                    } while (index != last);
                }
            }

            return found;
        }

        #endregion
    }
}
