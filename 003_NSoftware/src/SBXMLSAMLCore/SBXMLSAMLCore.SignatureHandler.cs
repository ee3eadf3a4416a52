/*
 * Signs SAML XML elements with XML Signature and verifies such signatures, and also holds the
 * assertion children of a SAML Advice element. Protect builds a signer with one reference to the
 * target element, lets a handler replace that signer, saves the signature into the element and can
 * then move it next to Issuer or to the front. Unprotect finds the signature, identifies the
 * signer certificate, checks the signature, then the references, then (optionally) the certificate
 * chain. Each step writes the public result fields that Reset clears at the start of every call.
 * The Advice element loads each assertion-type child into its own object, owns those objects and
 * writes them back out in order.
 */
using System;

namespace SBXMLSAMLCore
{
  public class TElSAMLSignatureHandler : TElSAMLSecurityHandler
    {
        /// <summary>
        /// Certificates offered to the signer as key info; in Unprotect it is the fallback storage
        /// for the retry and for chain building. Destroy does not free it, so it stays owned by
        /// whoever assigned it.
        /// </summary>
        protected SBCustomCertStorage.TElCustomCertStorage FCertStorage;
        
        /// <summary>
        /// Handler-owned clone set through SetCertificate; the signing certificate in Protect, and
        /// in Unprotect both the fallback key and, after a successful first check, the signer
        /// certificate that was found.
        /// </summary>
        protected SBX509.TElX509Certificate FCertificate;
        
        /// <summary>
        /// Message of the last exception caught by Unprotect; Reset empties it.
        /// </summary>
        protected string FVerificationResult;
        
        /// <summary>
        /// When true, Unprotect also validates the signer certificate's chain; OnSignatureFound can
        /// override this per call.
        /// </summary>
        protected bool FValidateCertificate;
        
        /// <summary>
        /// When true, Unprotect checks the reference digests after the signature value itself is
        /// valid.
        /// </summary>
        protected bool FValidateReferences;
        
        /// <summary>
        /// When true, Protect moves the new signature to directly after the SAML 2.0 Issuer child,
        /// if there is one.
        /// </summary>
        protected bool FSignatureAfterIssuer;
        
        /// <summary>
        /// When true, Protect moves the new signature to be the first child of the signed element.
        /// </summary>
        protected bool FSignatureBeforeDescriptor;
        
        protected short FCanonicalizationMethod;
        
        protected short FSignatureMethod;
        
        protected short FDigestMethod;
        
        /// <summary>
        /// Attribute name passed to the verifier to resolve reference URIs; an empty value leaves
        /// the verifier's own choice in place.
        /// </summary>
        protected string FIDAttrName;
        
        /// <summary>
        /// Lets a handler adjust or replace the certificate validator before Unprotect uses it; a
        /// replacement is not freed by this class.
        /// </summary>
        protected TSBSAMLCertValidatorPreparedEvent FOnValidatorPrepared;
        
        protected TSBSAMLCertValidatorFinishedEvent FOnValidatorFinished;
        
        /// <summary>
        /// Lets a handler adjust or replace the signer in Protect; a replacement stays owned by the
        /// handler's side and is not freed here.
        /// </summary>
        protected TSBSAMLXMLSignerPreparedEvent FOnXMLSignerPrepared;
        
        /// <summary>
        /// Fired before each signature check in Unprotect, so it may run twice when the fallback
        /// certificate is tried.
        /// </summary>
        protected TSBSAMLXMLVerifierPreparedEvent FOnXMLVerifierPrepared;
        
        /// <summary>
        /// Fired with issuer, serial and key identifier of the signer so a handler can stop the
        /// search or change whether the chain is validated.
        /// </summary>
        protected TSBSAMLXMLSignatureFoundEvent FOnSignatureFound;
        
        protected TSBSAMLXMLSignatureValidatedEvent FOnSignatureValidated;

        /// <summary>
        /// Extra certificates passed to the verifier, searched by issuer/serial or key identifier,
        /// and added to the chain-validation pool.
        /// </summary>
        protected SBCustomCertStorage.TElCustomCertStorage FKnownCertStorage;
        
        // verification results
        protected SBX509.TSBCertificateValidity FCertValidity;
        
        /// <summary>
        /// Reason flags returned by the certificate validator alongside FCertValidity; Reset sets
        /// them to 0.
        /// </summary>
        protected int FCertValidityReason;
        
        protected bool FValidateReferencesResult;
        
        protected bool FValidateSignatureResult;
        
        /// <summary>
        /// Single summary of how far Unprotect got: unknown, signer not found, corrupted, reference
        /// corrupted, failure or valid.
        /// </summary>
        protected TSBSAMLXMLSignatureValidity FValidateSignatureDetailedResult;

        /// <summary>
        /// When true, Unprotect throws on invalid signatures, references or certificates; when
        /// false it just returns false.
        /// </summary>
        protected bool FThrowExceptionOnFailure;
        
        /// <summary>
        /// Text of the validator's logger after chain validation, empty if no logger was attached.
        /// </summary>
        protected string FValidationLog;
        
        /// <summary>
        /// Time at which the chain is validated; the empty date means the current UTC time at the
        /// moment of validation.
        /// </summary>
        protected System.DateTime FValidationMoment;
        
        /// <summary>
        /// Copied to the validator's OfflineMode before chain validation.
        /// </summary>
        protected bool FOfflineMode;
        
		/// <summary>
		/// Replaces the held certificate with a clone of Value; a null Value just releases the old
		/// one.
		/// </summary>
		protected void SetCertificate(SBX509.TElX509Certificate Value)
		{
			if (this.FCertificate != null)
			{
				// FreeAndNil releases the previous clone and nulls the field, so a null Value
				// leaves no certificate behind.
				object __tempVar0 = this.FCertificate;
				object TempObj = __tempVar0;
				__tempVar0 = TempObj;
				SBUtils.__Global.FreeAndNil(ref __tempVar0);
				TempObj = (SBX509.TElX509Certificate)__tempVar0;
                this.FCertificate = (SBX509.TElX509Certificate)TempObj;
			}
			if (Value == null)
			{
				return;
			}
            this.FCertificate = new SBX509.TElX509Certificate((SBBaseClasses.TSBComponentBase)null);
			// A fresh instance receives the clone, so the handler owns and later frees its own
			// object instead of Value.
			Value.Clone(this.FCertificate, true);
		}

        /// <summary>
        /// Clears every result field so each Protect or Unprotect call reports only its own
        /// outcome.
        /// </summary>
        protected void Reset()
        {
            // Validity starts as invalid, so a call that never reaches chain validation does not
            // report a good certificate.
            this.FCertValidity = SBX509.TSBCertificateValidity.cvInvalid;
            this.FCertValidityReason = 0;
            this.FValidateReferencesResult = false;
            this.FValidateSignatureResult = false;
            this.FValidateSignatureDetailedResult = TSBSAMLXMLSignatureValidity.ssvUnknown;
            this.FValidationLog = SBStrUtils.__Global.EmptyString;
			this.FVerificationResult = SBStrUtils.__Global.EmptyString;
        }

        /// <summary>
        /// Sets the signing defaults and result fields; certificate checking is off and references
        /// are checked unless changed.
        /// </summary>
        public TElSAMLSignatureHandler() : 
            base()
        {
            this.FValidateCertificate = false;
            this.FValidateReferences = true;            
            // Default algorithm codes for canonicalization, signature and digest are passed
            // unchanged to the signer and reference.
            this.FCanonicalizationMethod = 3;
            this.FSignatureAfterIssuer = true;
            this.FSignatureBeforeDescriptor = false;
            this.FSignatureMethod = 2;
            this.FDigestMethod = 1;
            this.FIDAttrName = SBStrUtils.__Global.EmptyString;
            // An empty validation moment makes Unprotect use the current UTC time.
            this.FValidationMoment = SBUtils.__Global.EmptyDateTime();
            this.FOfflineMode = false;

            // By default failures in Unprotect throw rather than only returning false.
            this.FThrowExceptionOnFailure = true;
            this.FKnownCertStorage = null;

            this.Reset();
        }

        /// <summary>
        /// Frees only the owned certificate clone; storages and event handlers are left to their
        /// owners.
        /// </summary>
        public override void Destroy()
        {
            object __tempVar0 = this.FCertificate;
            object TempObj = __tempVar0;
            __tempVar0 = TempObj;
            SBUtils.__Global.FreeAndNil(ref __tempVar0);
            TempObj = (SBX509.TElX509Certificate)__tempVar0;
            this.FCertificate = (SBX509.TElX509Certificate)TempObj;
            base.Destroy();
        }

        /// <summary>
        /// Returns the element produced by the signer's Save, or null if Save leaves a node that is
        /// not an element. Elem is modified in place.
        /// </summary>
        public override SBXMLCore.TElXMLDOMElement Protect(SBXMLCore.TElXMLDOMDocument Document, SBXMLCore.TElXMLDOMElement Elem)
        {
            // Stays true unless OnSignerPrepared swaps in another signer, in which case the
            // replacement is not freed here.
            bool NotSet = true;
            
            SBXMLSig.TElXMLSigner xmlSigner;
            
            SBXMLSec.TElXMLReferenceList xmlReferenceList;
            
            SBXMLSec.TElXMLReference xmlReference;
            
            SBXMLSec.TElXMLKeyInfoX509Data xmlKeyInfoX509Data;
            
            string elemID;
            
            SBXMLCore.TElXMLDOMNode res;
            
            SBXMLCore.TElXMLDOMNode _firstNode;
            
            SBXMLSig.TElXMLSigner Replaced;
            
            object TempObj;
            
            SBXMLCore.TElXMLDOMElement result;

            // Clears results left over from an earlier Unprotect call on this handler.
            this.Reset();

			xmlSigner = new SBXMLSig.TElXMLSigner();
            try
            {
				xmlSigner.CanonicalizationMethod = this.FCanonicalizationMethod;
				xmlSigner.SignatureMethod = this.FSignatureMethod;
				xmlReferenceList = new SBXMLSec.TElXMLReferenceList();
                try
                {
                    xmlReference = new SBXMLSec.TElXMLReference();
                    // The enveloped-signature transform keeps the signature itself out of the
                    // digest, since it is placed inside the element it signs.
                    xmlReference.TransformChain.Add(new SBXMLTransform.TElXMLEnvelopedSignatureTransform());
                    xmlReference.TransformChain.AddCanonicalizationTransform(this.FCanonicalizationMethod);
                    xmlReference.URINode = Elem;
					xmlReference.DigestMethod = this.FDigestMethod;

					// An existing ID is reused so the reference points at the element without
					// changing it.
					elemID = SBXMLUtils.__Global.GetElementId(Elem);
					if (!string.IsNullOrEmpty(elemID))
					{
						xmlReference.URI = "#" + elemID;
					}
					else
                    {
                        // An element directly under the document is referenced with an empty URI,
                        // which in XML Signature means the whole document, so no ID is added.
                        if (Elem.ParentNode is SBXMLCore.TElXMLDOMDocument)
							xmlReference.URI = SBStrUtils.__Global.EmptyString;
                        else
						{
							// A nested element without an ID gets one; if the generator yields
							// 4821, the element gets ID "id-4821" and the reference URI
							// "#id-4821".
							Elem["ID"] = "id-" + SBStrUtils.__Global.IntToStr((int)(SBRandom.__Global.SBRndGenerate(unchecked((uint)Int32.MaxValue))));
							xmlReference.URI = "#" + Elem["ID"];
						}
                    }

					SBUtils.__Global.ReleaseString(ref elemID);

                    xmlReferenceList.Add(xmlReference);
                    // The list is assigned to the signer but freed by this method's finally block
                    // once signing is done.
                    xmlSigner.References = xmlReferenceList;

                    xmlKeyInfoX509Data = new SBXMLSec.TElXMLKeyInfoX509Data(false);
                    try
                    {
                        // IncludeDataParams selects which X.509 data goes into KeyInfo; the key
                        // value itself is left out.
                        xmlKeyInfoX509Data.IncludeDataParams = 8;
                        xmlKeyInfoX509Data.IncludeKeyValue = false;
                        xmlKeyInfoX509Data.CertStorage = this.FCertStorage;
                        xmlKeyInfoX509Data.Certificate = this.FCertificate;

                        xmlSigner.KeyData = xmlKeyInfoX509Data;

                        // Replaced starts as the built signer so a handler can inspect it or hand
                        // back a different one by reference.
                        Replaced = xmlSigner;

						if (this.FOnXMLSignerPrepared != null)
						{
							this.FOnXMLSignerPrepared(this, ref Replaced);
							// When a handler supplies its own signer, the built one is freed at
							// once and the replacement is used as is, without the references and
							// key data set above.
							if (Replaced != xmlSigner)
							{
								TempObj = xmlSigner;
								SBUtils.__Global.FreeAndNil(ref TempObj);
								xmlSigner = (SBXMLSig.TElXMLSigner)TempObj;
								xmlSigner = Replaced;

                                NotSet = false;
							}
						}

                        // Save takes the node by reference and may update it; Elem itself still
                        // receives the signature element.
                        res = Elem;
						xmlSigner.Save(ref res);

						result = res as SBXMLCore.TElXMLDOMElement;

						if (this.FSignatureAfterIssuer) 
						{
							// Looks for the Issuer child in the SAML 2.0 assertion namespace; if
							// none exists the signature stays where Save put it.
							_firstNode = SBXMLUtils.__Global.FindChildElement(Elem, "Issuer", "urn:oasis:names:tc:SAML:2.0:assertion", "saml");
							if (_firstNode != null) 
							{
								// A deep copy is inserted after Issuer and the signer's own
								// element is then removed, so only one signature remains in Elem.
								Elem.InsertBefore(xmlSigner.Signature.XMLElement.CloneNode(true), _firstNode.NextSibling);
								Elem.RemoveChild(xmlSigner.Signature.XMLElement);
							}
						}

						if (this.FSignatureBeforeDescriptor) 
						{
							// Same copy-then-remove move, placing the signature before every other
							// child of Elem.
							Elem.InsertBefore(xmlSigner.Signature.XMLElement.CloneNode(true), Elem.FirstChild);
							Elem.RemoveChild(xmlSigner.Signature.XMLElement);
						}
                    }
                    finally
                    {
                        TempObj = xmlKeyInfoX509Data;
                        SBUtils.__Global.FreeAndNil(ref TempObj);
                        xmlKeyInfoX509Data = (SBXMLSec.TElXMLKeyInfoX509Data)TempObj;

                        // The signer's KeyData is cleared after the key info is freed so the
                        // signer does not keep the freed object.
                        xmlSigner.KeyData = null;
                    }
                }
                finally
                {
                    TempObj = xmlReferenceList;
                    SBUtils.__Global.FreeAndNil(ref TempObj);
                    xmlReferenceList = (SBXMLSec.TElXMLReferenceList)TempObj;
                }
            }
            finally
            {
                // Only a signer built here is freed; a replacement from OnSignerPrepared is left
                // to the handler.
                if (NotSet)
                {
                    TempObj = xmlSigner;
                    SBUtils.__Global.FreeAndNil(ref TempObj);
                    xmlSigner = (SBXMLSig.TElXMLSigner)TempObj;
                }
            }
            return result;
        }

        /// <summary>
        /// Returns true only when the signature, and where enabled the references and certificate,
        /// all check out; results are also left in the result properties. Output is set to null up
        /// front and not set again.
        /// </summary>
        public override bool Unprotect(SBXMLCore.TElXMLDOMDocument Document, SBXMLCore.TElXMLDOMElement Input, out SBXMLCore.TElXMLDOMElement Output)
        {
            bool Result = false;
            
            SBXMLSig.TElXMLVerifier xmlVerifier;
			
            SBXMLSig.TElXMLVerifier Replaced;

			SBXMLCore.TElXMLDOMNode inputDOMElement, node;

			SBXMLSec.TElXMLKeyInfoX509Data CertificateKeyData = null;

			SBCustomCertStorage.TElCustomCertStorage CertStor, TempCertStor;		

			SBCertValidator.TElX509CertificateValidator Validator, TempValidator;

            bool validatorCreated, destroyVerifier;

            System.DateTime validationMoment;

			bool noKeyDataChanged;

			SBCustomCertStorage.TElCertificateLookup certLookup;

			SBXMLSec.TElXMLKeyInfoX509Data keyInfoX509Data;

            SBX509.TElX509Certificate certificate;
			bool certOnKeyStorage;

            bool doFind, doValidate;

			byte[] subjectKeyIdentifier;

            object TempObj;

            this.Reset();

            inputDOMElement = Input as SBXMLCore.TElXMLDOMElement;
            Output = null;

            // Tracks whether the verifier in use was built here and therefore must be freed in
            // finally.
            destroyVerifier = true;

            validatorCreated = true;
			
			// Becomes false once the fallback key data is created, so finally knows to free it and
			// detach it from the verifier.
			noKeyDataChanged = true;

            certOnKeyStorage = false;

            keyInfoX509Data = null;

            certificate = null;
			
			CertStor = null;

			xmlVerifier = new SBXMLSig.TElXMLVerifier();
            try
            {
                destroyVerifier = true;

                Replaced = xmlVerifier;
                if (this.FOnXMLVerifierPrepared != null)
                {
                    // A replacement verifier from the handler takes over and the built one is
                    // freed at once.
                    this.FOnXMLVerifierPrepared(this, ref Replaced);
                    if (Replaced != xmlVerifier)
                    {
                        TempObj = xmlVerifier;
                        SBUtils.__Global.FreeAndNil(ref TempObj);
                        xmlVerifier = (SBXMLSig.TElXMLVerifier)TempObj;
                        xmlVerifier = Replaced;

                        destroyVerifier = false;
                    }
                }

				try
				{
					// Walks up from Input until a Signature or AuthSignature element, the
					// document, or a detached top element is reached; starting inside SignedInfo
					// ends on the enclosing Signature.
					node = inputDOMElement;
                    while ((node is SBXMLCore.TElXMLDOMElement && (node as SBXMLCore.TElXMLDOMElement).LocalName != "Signature" && (node as SBXMLCore.TElXMLDOMElement).LocalName != "AuthSignature")
						&& (node.ParentNode != null))
						node = node.ParentNode;
						
					// Stopping at the document means no Signature ancestor, so Input stays the
					// start point; otherwise the element reached becomes the start point.
					if (!(node is SBXMLCore.TElXMLDOMDocument))
						inputDOMElement = node;

					if (inputDOMElement is SBXMLCore.TElXMLDOMDocument)
						node = (inputDOMElement as SBXMLCore.TElXMLDOMDocument).DocumentElement;
					else
						node = inputDOMElement;

                    // Accepts a Signature or AuthSignature element, or an element with an XML
                    // Signature descendant; anything else returns false without an exception and
                    // with an unknown detailed result.
                    if (!(node is SBXMLCore.TElXMLDOMElement) || ((node as SBXMLCore.TElXMLDOMElement).LocalName != "Signature" 
                        && (node as SBXMLCore.TElXMLDOMElement).LocalName != "AuthSignature"
                        && (SBXMLUtils.__Global.FindElementByName(node as SBXMLCore.TElXMLDOMElement, "Signature", "http://www.w3.org/2000/09/xmldsig#") == null)
                        ))
                    {
                        Result = false;
                        return Result;
                    }

                    xmlVerifier.Load(node as SBXMLCore.TElXMLDOMElement);

                    // Only the first X.509 key info entry is used to identify the signer.
                    for (int i = 0, _end1 = xmlVerifier.Signature.KeyInfo.Count-1; i <= _end1; ++i)
                    {
                        if (xmlVerifier.Signature.KeyInfo[i] is SBXMLSec.TElXMLKeyInfoX509Data)
                        {
                            keyInfoX509Data = xmlVerifier.Signature.KeyInfo[i] as SBXMLSec.TElXMLKeyInfoX509Data;
                            break;
                        }
                    }

					certOnKeyStorage = false;

                    if (keyInfoX509Data != null)
					{
						// An embedded certificate wins; otherwise the first chain's leading
						// certificate from the carried storage is taken, or its first certificate
						// if no chain is built.
						if (keyInfoX509Data.Certificate != null)
							certificate = keyInfoX509Data.Certificate;
						else
							if ((keyInfoX509Data.CertStorage != null) && (keyInfoX509Data.CertStorage.Count > 0))
							{
								CertStor = keyInfoX509Data.CertStorage;
								if (keyInfoX509Data.CertStorage.ChainCount > 0)
									certificate = keyInfoX509Data.CertStorage[keyInfoX509Data.CertStorage.get_Chains(0)];
								else
									certificate = keyInfoX509Data.CertStorage[0];
							}

						// A carried certificate with a public key algorithm outside the listed
						// codes counts as usable key material; otherwise the signer is looked up
						// in the known storage.
						if ((certificate != null) && !((certificate.PublicKeyAlgorithm == 0) ||
                            (certificate.PublicKeyAlgorithm == 12) || (certificate.PublicKeyAlgorithm == 11) ||
                            (certificate.PublicKeyAlgorithm == 4) || (certificate.PublicKeyAlgorithm == 23) ||
                            (certificate.PublicKeyAlgorithm == 25) || (certificate.PublicKeyAlgorithm == 24) ||
                            (certificate.PublicKeyAlgorithm == 26) || (certificate.PublicKeyAlgorithm == 21)))
                            certOnKeyStorage = true;

						else
						{
							certLookup = new SBCustomCertStorage.TElCertificateLookup();
                            try
							{
								// Issuer name plus serial number is preferred over the subject key
								// identifier; with neither, certOnKeyStorage stays false.
								if (keyInfoX509Data.IssuerSerialCount > 0)
								{
                                    certLookup.Criteria = 1025;
									certLookup.IssuerRDN.Assign(keyInfoX509Data[0]);
									certLookup.SerialNumber = SBUtils.__Global.CloneArray(keyInfoX509Data.get_SerialNumbers(0));
									certLookup.Options = 3;

									// With no known storage assigned the lookup is skipped and the
									// signer counts as not found.
									certOnKeyStorage = (this.FKnownCertStorage != null) && (this.FKnownCertStorage.FindFirst(certLookup) >= 0);
								}
								else
									if (keyInfoX509Data.SKICount > 0)
									{
										certLookup.Criteria = 128;
										certLookup.SubjectKeyIdentifier = SBUtils.__Global.CloneArray(keyInfoX509Data.get_SKIs(0));
										certLookup.Options = 3;

										certOnKeyStorage = (this.FKnownCertStorage != null) && (this.FKnownCertStorage.FindFirst(certLookup) >= 0);
									}
							}
							finally
							{
                                TempObj = certLookup;
                                SBUtils.__Global.FreeAndNil(ref TempObj);
                                certLookup = (SBCustomCertStorage.TElCertificateLookup)TempObj;
							}
						}
					}

                    doFind = true;
                    // doFind lets the handler abort; doValidate starts from ValidateCertificate
                    // and may be changed by the handler.
                    doValidate = this.FValidateCertificate;

					if (this.FOnSignatureFound != null)
					{
						// Identifying data passed to the handler follows the same priority as the
						// lookup: issuer/serial, then key identifier, then the carried
						// certificate, else all empty.
						if (keyInfoX509Data == null)
							this.FOnSignatureFound(this, SBStrUtils.__Global.EmptyString, SBUtils.__Global.EmptyArray(), SBUtils.__Global.EmptyArray(),
								certOnKeyStorage, ref doFind, ref doValidate);
						else if ((keyInfoX509Data.IssuerSerialCount > 0))
								this.FOnSignatureFound(this, keyInfoX509Data[0].SaveToDNString(), keyInfoX509Data.get_SerialNumbers(0),
									SBUtils.__Global.EmptyArray(), certOnKeyStorage, ref doFind, ref doValidate);
							else if ((keyInfoX509Data.SKICount > 0))
									this.FOnSignatureFound(this, SBStrUtils.__Global.EmptyString, SBUtils.__Global.EmptyArray(),
										keyInfoX509Data.get_SKIs(0), certOnKeyStorage, ref doFind, ref doValidate);
								else if (certificate != null)
                                {
                                    // Bit 2 of Included marks a subject key identifier extension;
                                    // without it an empty identifier is passed.
                                    if ((certificate.Extensions.Included & 2) == 2)
                                        subjectKeyIdentifier = certificate.Extensions.SubjectKeyIdentifier.KeyIdentifier;
                                    else
                                        subjectKeyIdentifier = SBUtils.__Global.EmptyArray();
                                    this.FOnSignatureFound(this, certificate.IssuerRDN.SaveToDNString(),
										certificate.SerialNumber, subjectKeyIdentifier,
										certOnKeyStorage, ref doFind, ref doValidate);
								}
								else
									this.FOnSignatureFound(this, SBStrUtils.__Global.EmptyString, SBUtils.__Global.EmptyArray(),
										SBUtils.__Global.EmptyArray(), certOnKeyStorage, ref doFind, ref doValidate);

						// A handler that stops the search makes Unprotect return false without
						// throwing, even if ThrowExceptionOnFailure is set.
						if (!doFind)
						{
							if (!certOnKeyStorage)
								this.FValidateSignatureDetailedResult = TSBSAMLXMLSignatureValidity.ssvSignerNotFound;
							else
								this.FValidateSignatureDetailedResult = TSBSAMLXMLSignatureValidity.ssvUnknown;
							Result = false;
							return Result;
						}
					}

					// The known storage is offered to the verifier as extra certificates for
					// finding the signing key.
					Result = xmlVerifier.ValidateSignature(this.FKnownCertStorage);
					this.FValidateSignatureResult = Result;

					if (Result)
					{
						this.FValidateSignatureDetailedResult = TSBSAMLXMLSignatureValidity.ssvValid;
						// The signer certificate is cloned into the handler through the
						// Certificate setter and later used for chain validation.
						this.Certificate = xmlVerifier.SignerCertificate;
					}
					else
						this.FValidateSignatureDetailedResult = TSBSAMLXMLSignatureValidity.ssvCorrupted;

					// A failed first check is retried with the configured Certificate and
					// CertStorage as key data, but only if a certificate is configured.
					if (!Result && (this.FCertificate != null))
					{
						CertificateKeyData = new SBXMLSec.TElXMLKeyInfoX509Data(false);						
						noKeyDataChanged = false;

						CertificateKeyData.Certificate = this.FCertificate;
						CertificateKeyData.CertStorage = this.FCertStorage;

						xmlVerifier.KeyData = CertificateKeyData;

                        // The verifier event fires again so a handler can swap the verifier for
                        // the retry.
                        destroyVerifier = true;

                        Replaced = xmlVerifier;
                        if (this.FOnXMLVerifierPrepared != null)
                        {
                            this.FOnXMLVerifierPrepared(this, ref Replaced);
                            if (Replaced != xmlVerifier)
                            {
                                TempObj = xmlVerifier;
                                SBUtils.__Global.FreeAndNil(ref TempObj);
                                xmlVerifier = (SBXMLSig.TElXMLVerifier)TempObj;
                                xmlVerifier = Replaced;

                                destroyVerifier = false;
                            }
                        }

						Result = xmlVerifier.ValidateSignature(this.FKnownCertStorage);
						this.FValidateSignatureResult = Result;

						if (Result)
						{
							this.FValidateSignatureDetailedResult = TSBSAMLXMLSignatureValidity.ssvValid;
							// On a successful retry the configured certificate and storage become
							// the subject and pool for chain validation.
							certificate = this.FCertificate;
							CertStor = this.FCertStorage;
						}
						else
						{
							this.FValidateSignatureDetailedResult = TSBSAMLXMLSignatureValidity.ssvCorrupted;

							// Exceptions thrown here pass through the catch below, which records
							// the message and sets the detailed result to failure before
							// rethrowing.
							if (this.FThrowExceptionOnFailure)
								throw new EElSAMLError("Element signature is invalid");
							Result = false;
							return Result;
						}
					}

					// Reached after a failed first check with no configured certificate; without
					// throwing, the detailed result stays corrupted.
					if (!Result)
					{
						if (this.FThrowExceptionOnFailure)
							throw new EElSAMLError("Element signature is invalid");
						return Result;
					}

					if (this.FValidateReferences)
					{
						// The ID attribute name must be set before reference validation so
						// reference URIs resolve against the intended attribute.
						xmlVerifier.IDAttrName = this.FIDAttrName;
						Result = xmlVerifier.ValidateReferences();
						this.FValidateReferencesResult = Result;

						if (!Result)
						{
							this.FValidateSignatureDetailedResult = TSBSAMLXMLSignatureValidity.ssvReferenceCorrupted;

							if (this.FThrowExceptionOnFailure)
								throw new EElSAMLError("Element signature references validation failed");
							
							Result = false;
							return Result;
						}
					}

					// Chain validation runs only when requested and a certificate is known;
					// without it a valid signature with good references returns true.
					if (doValidate && (certificate != null))
                    {
                        Validator = new SBCertValidator.TElX509CertificateValidator();
                        // A temporary memory storage pools the signature's certificates and the
                        // known certificates so neither source storage is modified.
                        TempCertStor = new SBCustomCertStorage.TElMemoryCertStorage();
                        try
                        {
                            if (CertStor != null)
                                CertStor.ExportTo(TempCertStor);

                            if (this.FKnownCertStorage != null)
                                this.FKnownCertStorage.ExportTo(TempCertStor);

                            Validator.OfflineMode = this.FOfflineMode;

                            TempValidator = Validator;

                            if (this.FOnValidatorPrepared != null)
                            {
                                // A replacement validator supplied by the handler is used as is
                                // and not freed, since validatorCreated becomes false.
                                this.FOnValidatorPrepared(this, ref TempValidator, certificate);
                                if (TempValidator != Validator)
                                {
                                    TempObj = Validator;
                                    SBUtils.__Global.FreeAndNil(ref TempObj);
                                    Validator = (SBCertValidator.TElX509CertificateValidator)TempObj;
                                    Validator = TempValidator;

                                    validatorCreated = false;
                                }
                            }

                            if (SBUtils.__Global.IsEmptyDateTime(this.FValidationMoment))
                                validationMoment = SBUtils.__Global.UTCNow();
                            else
                                validationMoment = this.FValidationMoment;

                            // The validator writes its verdict and reason straight into the result
                            // fields read by CertValidity and CertValidityReason.
                            Validator.Validate(certificate, TempCertStor, false, validationMoment, ref this.FCertValidity, ref this.FCertValidityReason);

                            if (this.FOnValidatorFinished != null)
                                this.FOnValidatorFinished(this, Validator, certificate, this.FCertValidity, this.FCertValidityReason);

                            if (Validator.Logger != null)
                                this.FValidationLog = Validator.Logger.Log.Text;

                            // Only a fully valid certificate counts; any other validity value
                            // fails the call.
                            Result = this.FCertValidity == SBX509.TSBCertificateValidity.cvOk;

                            if (!Result)
                            {
                                if (this.FThrowExceptionOnFailure)
                                    throw new EElSAMLError("Element signature certificate validation failed");
                                
                                Result = false;
                                return Result;
                            }
                        }
                        finally
                        {
                            TempObj = TempCertStor;
                            SBUtils.__Global.FreeAndNil(ref TempObj);
                            TempCertStor = (SBCustomCertStorage.TElCustomCertStorage)TempObj;

                            if (validatorCreated)
                            {
                                TempObj = Validator;
                                SBUtils.__Global.FreeAndNil(ref TempObj);
                                Validator = (SBCertValidator.TElX509CertificateValidator)TempObj;
                            }
                        }
                    }
                }
                catch (System.Exception E)
                {
					// The exception is logged only when a dumper exists and is not silent.
					if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperLevel.dlSilent)
					{
						SBDumper.__Global.Dumper.WriteException(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "SAMLCommon",
							"SBXMLSAMLCore", "TElSAMLSignatureHandler", "Unprotect", E);
					}

					// Catches every failure in the steps above, including the errors this method
					// throws itself, so VerificationResult holds that message.
					this.FVerificationResult = E.Message;
					Result = false;
					this.FValidateSignatureDetailedResult = TSBSAMLXMLSignatureValidity.ssvFailure;

					// With throwing disabled, the failure is reported through the result fields
					// and a false return instead.
					if (this.FThrowExceptionOnFailure)
						throw;
				}
            }
            finally
            {
				// The fallback key data is freed and the verifier's KeyData cleared so the
				// verifier never holds the freed object.
				if (!noKeyDataChanged)
				{
					TempObj = CertificateKeyData;
					SBUtils.__Global.FreeAndNil(ref TempObj);
					CertificateKeyData = (SBXMLSec.TElXMLKeyInfoX509Data)TempObj;

					xmlVerifier.KeyData = null;
				}

                if (destroyVerifier)
                {
	                TempObj = xmlVerifier;
	                SBUtils.__Global.FreeAndNil(ref TempObj);
	                xmlVerifier = (SBXMLSig.TElXMLVerifier)TempObj;
                }
            }

            return Result;
        }

        /// <summary>
        /// Copies the settings into a new handler; CertStorage is shared by reference, while the
        /// Certificate setter gives the copy its own clone.
        /// </summary>
        public override object Clone()
        {
            TElSAMLSignatureHandler Res;

            Res = new TElSAMLSignatureHandler();

			Res.ValidateCertificate = this.FValidateCertificate;
			Res.ValidateReferences = this.FValidateReferences;
			Res.CanonicalizationMethod = this.FCanonicalizationMethod;
			Res.SignatureAfterIssuer = this.FSignatureAfterIssuer;
			Res.SignatureBeforeDescriptor = this.FSignatureBeforeDescriptor;
			Res.SignatureMethod = this.FSignatureMethod;
			Res.DigestMethod = this.FDigestMethod;
			Res.ThrowExceptionOnFailure = this.FThrowExceptionOnFailure;
			Res.ValidationMoment = this.FValidationMoment;
			Res.OfflineMode = this.FOfflineMode;
			Res.IDAttrName = this.FIDAttrName;
			Res.CertStorage = this.FCertStorage;
			Res.Certificate = this.FCertificate;

			// Handlers are added to the copy's events, so the same delegates fire for both
			// handlers.
			Res.OnValidatorPrepared += this.FOnValidatorPrepared;
			Res.OnValidatorFinished += this.FOnValidatorFinished;
			Res.OnSignerPrepared += this.FOnXMLSignerPrepared;
			Res.OnVerifierPrepared += this.FOnXMLVerifierPrepared;

			return Res;
        }

        /// <summary>
        /// Assigned by reference; the handler neither copies nor frees the storage.
        /// </summary>
        public SBCustomCertStorage.TElCustomCertStorage KnownCertStorage
        {
            get { return this.FKnownCertStorage; }
            set 
            { 
                this.FKnownCertStorage = value;  
            }
        }

        public SBCustomCertStorage.TElCustomCertStorage CertStorage
        {
            get { return this.FCertStorage; }
            set { this.FCertStorage = value; }
        }

        /// <summary>
        /// Setting stores a clone and frees the previous one; after a valid Unprotect it returns
        /// the signer's certificate.
        /// </summary>
        public SBX509.TElX509Certificate Certificate
        {
            get { return this.FCertificate; }
            set { this.SetCertificate(value); }
        }

        /// <summary>
        /// Message of the last exception caught by Unprotect; empty if that call did not fail with
        /// an exception.
        /// </summary>
        public string VerificationResult
        {
            get { return this.FVerificationResult; }
        }

        public bool ValidateCertificate
        {
            get { return this.FValidateCertificate; }
            set { this.FValidateCertificate = value; }
        }

        public bool ValidateReferences
        {
            get { return this.FValidateReferences; }
            set { this.FValidateReferences = value; }
        }

        public short CanonicalizationMethod
        {
            get { return this.FCanonicalizationMethod; }
            set { this.FCanonicalizationMethod = value; }
        }

        public bool SignatureAfterIssuer
        {
            get { return this.FSignatureAfterIssuer; }
            set { this.FSignatureAfterIssuer = value; }
        }

        public bool SignatureBeforeDescriptor
        {
            get { return this.FSignatureBeforeDescriptor; }
            set { this.FSignatureBeforeDescriptor = value; }
        }

        public short SignatureMethod
        {
            get { return this.FSignatureMethod; }
            set { this.FSignatureMethod = value; }
        }

        public short DigestMethod
        {
            get { return this.FDigestMethod; }
            set { this.FDigestMethod = value; }
        }

        public string IDAttrName
        {
            get { return this.FIDAttrName; }
            set { this.FIDAttrName = value; }
        }

        public SBX509.TSBCertificateValidity CertValidity
        {
            get { return this.FCertValidity; }
        }

        public int CertValidityReason
        {
            get { return this.FCertValidityReason; }
        }

        public bool ValidateReferencesResult
        {
            get { return this.FValidateReferencesResult; }
        }

        public bool ValidateSignatureResult
        {
            get { return this.FValidateSignatureResult; }
        }

        public TSBSAMLXMLSignatureValidity ValidateSignatureDetailedResult
        {
            get { return this.FValidateSignatureDetailedResult; }
        }

        public bool ThrowExceptionOnFailure
        {
            get { return this.FThrowExceptionOnFailure; }
            set { this.FThrowExceptionOnFailure = value; }
        }

        public string ValidationLog
        {
            get { return this.FValidationLog; }
        }

        /// <summary>
        /// Leave empty to validate at the current UTC time; any other value is used as the
        /// validation time.
        /// </summary>
        public System.DateTime ValidationMoment
        {
            get { return this.FValidationMoment; }
            set { this.FValidationMoment = value; }
        }

        public bool OfflineMode
        {
            get { return this.FOfflineMode; }
            set { this.FOfflineMode = value; }
        }

        public event TSBSAMLCertValidatorPreparedEvent OnValidatorPrepared
        {
            // Multicast add and remove; the event fires only when at least one handler is
            // attached.
            add { this.FOnValidatorPrepared = Delegate.Combine(this.FOnValidatorPrepared, value) as TSBSAMLCertValidatorPreparedEvent; }
            remove { this.FOnValidatorPrepared = Delegate.Remove(this.FOnValidatorPrepared, value) as TSBSAMLCertValidatorPreparedEvent; }
        }

        public event TSBSAMLCertValidatorFinishedEvent OnValidatorFinished
        {
            add { this.FOnValidatorFinished = Delegate.Combine(this.FOnValidatorFinished, value) as TSBSAMLCertValidatorFinishedEvent; }
            remove { this.FOnValidatorFinished = Delegate.Remove(this.FOnValidatorFinished, value) as TSBSAMLCertValidatorFinishedEvent; }
        }

        public event TSBSAMLXMLSignerPreparedEvent OnSignerPrepared
        {
            add { this.FOnXMLSignerPrepared = Delegate.Combine(this.FOnXMLSignerPrepared, value) as TSBSAMLXMLSignerPreparedEvent; }
            remove { this.FOnXMLSignerPrepared = Delegate.Remove(this.FOnXMLSignerPrepared, value) as TSBSAMLXMLSignerPreparedEvent; }
        }

        public event TSBSAMLXMLVerifierPreparedEvent OnVerifierPrepared
        {
            add { this.FOnXMLVerifierPrepared = Delegate.Combine(this.FOnXMLVerifierPrepared, value) as TSBSAMLXMLVerifierPreparedEvent; }
            remove { this.FOnXMLVerifierPrepared = Delegate.Remove(this.FOnXMLVerifierPrepared, value) as TSBSAMLXMLVerifierPreparedEvent; }
        }

        public event TSBSAMLXMLSignatureFoundEvent OnSignatureFound
        {
            add { this.FOnSignatureFound = Delegate.Combine(this.FOnSignatureFound, value) as TSBSAMLXMLSignatureFoundEvent; }
            remove { this.FOnSignatureFound = Delegate.Remove(this.FOnSignatureFound, value) as TSBSAMLXMLSignatureFoundEvent; }
        }

        public event TSBSAMLXMLSignatureValidatedEvent OnSignatureValidated
        {
            add { this.FOnSignatureValidated = Delegate.Combine(this.FOnSignatureValidated, value) as TSBSAMLXMLSignatureValidatedEvent; }
            remove { this.FOnSignatureValidated = Delegate.Remove(this.FOnSignatureValidated, value) as TSBSAMLXMLSignatureValidatedEvent; }
        }



    }
  /// <summary>
  /// Holds the assertion-type children of a SAML Advice element, owns them and frees them on Clear
  /// and Destroy.
  /// </summary>
  public class TElSAMLAdviceElement : TElSAMLElement
    {
        /// <summary>
        /// Assertion-type objects loaded from XML or added by the caller; each one still in the
        /// list is freed by Cleanup.
        /// </summary>
        protected SBLists.ArrayList FAssertions;

        /// <summary>
        /// Other child objects exposed through Others; Cleanup frees whatever is stored there as
        /// well.
        /// </summary>
        protected SBLists.ArrayList FOthers;

        /// <summary>
        /// Frees every object held in both lists and then empties them, leaving the lists
        /// themselves usable.
        /// </summary>
        private void Cleanup()
        {
            TElSAMLAssertionType Item;
            
            object _object;
            
            object TempObj;

            for (int i = 0, _end0 = this.FAssertions.Count-1; i <= _end0; ++i)
            {
                Item = this.FAssertions[i] as TElSAMLAssertionType;
                
                TempObj = Item;
                SBUtils.__Global.FreeAndNil(ref TempObj);
                Item = (TElSAMLAssertionType)TempObj;
            }

            for (int i = 0, _end1 = this.FOthers.Count-1; i <= _end1; ++i)
            {
                _object = this.FOthers[i];
                
                TempObj = _object;
                SBUtils.__Global.FreeAndNil(ref TempObj);
                _object = (object)TempObj;
            }

            this.FAssertions.Clear();
            this.FOthers.Clear();
        }

        /// <summary>
        /// Out-of-range indexes return null instead of throwing.
        /// </summary>
        protected TElSAMLAssertionType GetAssertion(int Index)
        {
            TElSAMLAssertionType Result;
            if ((Index >= 0) && (Index < this.FAssertions.Count))
                Result = this.FAssertions[Index] as TElSAMLAssertionType;
            else
                Result = null;
            return Result;
        }

        protected int GetAssertionCount()
        {
            int Result = this.FAssertions.Count;
            return Result;
        }
        
        public TElSAMLAdviceElement() : 
            base()
        {
            this.FAssertions = new SBLists.ArrayList();
            this.FOthers = new SBLists.ArrayList();
        }

        /// <summary>
        /// Frees the held objects first, then the two lists, then runs the base destruction.
        /// </summary>
        public override void Destroy()
        {
            this.Cleanup();
            object TempObj = this.FAssertions;
            SBUtils.__Global.FreeAndNil(ref TempObj);
            this.FAssertions = (SBLists.ArrayList)TempObj;
            TempObj = this.FOthers;
            SBUtils.__Global.FreeAndNil(ref TempObj);
            this.FOthers = (SBLists.ArrayList)TempObj;
            base.Destroy();
        }

        public override void Clear()
        {
            this.Cleanup();
            base.Clear();
        }
        
        /// <summary>
        /// Loading replaces any earlier content, since Clear frees the current assertions first.
        /// </summary>
        public override void LoadFromXML(SBXMLCore.TElXMLDOMElement Element)
        {
			// The element's inner XML is traced only when a dumper exists and is not silent.
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperLevel.dlSilent && Element != null)
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, "", "SAMLCommon", "SBXMLSAMLCore", "TElSAMLAdviceElement", "LoadFromXML", "Element: " + Element.InnerXML);

			// A null element is rejected with error 725003, an element not named Advice with
			// 725009.
			if (Element == null)
                throw new EElSAMLError(725003, "No XML element available.");

            if (Element.LocalName != "Advice")
                throw new EElSAMLError(725009, "Invalid XML element.");

			this.Clear();
			this.FXMLElement = Element;

            TElSAMLAssertionType assertionTypeToAdd;

            // Non-element nodes and elements outside the SAML 2.0 assertion namespace are skipped;
            // any other name inside that namespace fails with 725009.
            for (SBXMLCore.TElXMLDOMNode node = Element.FirstChild; node != null; node = node.NextSibling)
            {
                if ((node is SBXMLCore.TElXMLDOMElement) && node.NamespaceURI == "urn:oasis:names:tc:SAML:2.0:assertion")
                {
                    if (node.LocalName == "AssertionIDRef") 
                        assertionTypeToAdd = new TElSAMLAssertionIDRefElement();

                    else if (node.LocalName == "AssertionURIRef") 
                        assertionTypeToAdd = new TElSAMLAssertionURIRefElement();

                    else if (node.LocalName == "Assertion") 
                        assertionTypeToAdd = new TElSAMLAssertionElement();

                    else if (node.LocalName == "EncryptedAssertion") 
                        assertionTypeToAdd = new TElSAMLEncryptedAssertionElement();

                    else
                        throw new EElSAMLError(725009, "Invalid XML element.");

                    // Each child object loads its own subtree before it is added, so the list
                    // keeps the XML order.
                    assertionTypeToAdd.LoadFromXML(node as SBXMLCore.TElXMLDOMElement);

                    this.FAssertions.Add(assertionTypeToAdd);
                }
            }
        }

        /// <summary>
        /// Builds a fresh Advice element and appends each held assertion's saved element in list
        /// order.
        /// </summary>
        public override SBXMLCore.TElXMLDOMElement SaveToXML(SBXMLCore.TElXMLDOMDocument Document, SBXMLCore.TElXMLCustomFormatter Formatter)
        {
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperLevel.dlSilent && Document != null)
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, "", "SAMLCommon", "SBXMLSAMLCore", "TElSAMLAdviceElement", "SaveToXML", "Document: " + Document.InnerXML);

			SBXMLCore.TElXMLDOMElement Result, MemberElem;

            Result = __Global.CreateElementNS(Document, "urn:oasis:names:tc:SAML:2.0:assertion", "Advice");

            for (int i = 0, _end1 = this.FAssertions.Count-1; i <= _end1; ++i)
            {
                MemberElem = (this.FAssertions[i] as TElSAMLAssertionType).SaveToXML(Document, Formatter);

                Result.AppendChild(MemberElem);
            }
			
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperLevel.dlSilent && Result != null)
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, "", "SAMLCommon", "SBXMLSAMLCore", "TElSAMLAdviceElement", "SaveToXML", "Result: " + Result.InnerXML);
			
            return Result;
        }

        /// <summary>
        /// The list takes ownership of the assertion, which Cleanup frees later; the return value
        /// is its index.
        /// </summary>
        public int AddAssertion(TElSAMLAssertionType Assertion)
        {
            int Result;
            Result = this.FAssertions.Add(Assertion);
            return Result;
        }

        /// <summary>
        /// Out-of-range indexes are ignored; the removed object is not freed here, since Cleanup
        /// only frees what is still in the list.
        /// </summary>
        public void RemoveAssertion(int Index)
        {
            if ((Index >= 0) && (Index < this.FAssertions.Count))
                this.FAssertions.RemoveAt(Index);
        }

        public SBLists.ArrayList Others
        {
            get { return this.FOthers; }
        }

        /// <summary>
        /// The indexer is published under the name Assertions; an out-of-range index yields null.
        /// </summary>
        [System.Runtime.CompilerServices.IndexerName("Assertions")]
        public TElSAMLAssertionType this[int Index]
        {
            get { return this.GetAssertion(Index); }
        }
        
        public int AssertionCount
        {
            get { return this.GetAssertionCount(); }
        }
    }
}
