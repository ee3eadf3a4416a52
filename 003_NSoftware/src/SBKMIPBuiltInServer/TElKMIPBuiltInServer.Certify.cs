/*
 * Handles a KMIP Certify request on the built-in server by issuing an X.509 certificate signed by
 * the server's CA certificate and storing it with its KMIP attributes. DoCertify first checks the
 * template: names must be unique, a CA certificate must be configured, and a Cryptographic Usage
 * Mask must be present. It then fills a working certificate from the template attributes. The
 * public key comes from a PKCS#10 request in RequestOperation.CertificateRequest or from an
 * existing stored public key named by UniqueIdentifier. The signed certificate is added to
 * FStorage, and two attribute templates are built, one for the certificate object and one for the
 * related public key, sharing timestamps, state and a key ID. Every temporary object is released
 * in a finally block, so early returns release them too.
 */
using System;
using SBDumper;
using SBKMIPAttributes;
using SBKMIPCommon;
using SBKMIPOperations;
using SBKMIPServer;
using SBPKCS10;
using SBRDN;
using SBSharedResource;
using SBStrUtils;
using SBStringList;
using SBUniversalCertStorage;
using SBUtils;
using SBX509;
using SBX509Ex;
using SBRandom;
using SBConstants;
using SBPublicKeyCrypto;
using SBCryptoProv;
using static SBDumper.__Global;
using static SBKMIPAttributes.__Global;
using static SBKMIPCommon.__Global;
using static SBStrUtils.__Global;
using static SBUtils.__Global;
using static SBRandom.__Global;
using static SBConstants.__Global;
using static SBCryptoProv.__Global;
using TSBKMIPObjectType = SBKMIPOperations.TSBKMIPObjectType;

namespace SBKMIPBuiltInServer
{
    public partial class TElKMIPBuiltInServer : TElKMIPBaseServer
    {
        protected internal override void DoCertify(TElKMIPCertifyRequest RequestOperation, ref bool Success)
        {
			int i, objectCount;
			bool specifyID, specifyIssuer, specifySubject, specifyKeys;
            bool keyFound;
            string id, newID;
            byte[] subjectKeyIDLocal;
            byte[] tempBuffer;
            // Set by FindObject and passed back to the attribute accessors together with newIndex;
            // it is only filled and read on the stored-key path.
            short typeOfCheckAttributes = 0;
            int index, relatedIndex;
            DateTime NowDateTime;
            object toFree;

			TElKMIPAttribute attribute;
		    TElKMIPAttribute attribute2;
		    TElKMIPTemplateAttribute template, template2;
			TElKMIPCryptographicParametersAttribute cryptographicParametersAttribute;
            TElStringList attributeNames;
    
            int newIndex;
    

            #region Dumper
			// Debug trace of the request, skipped when no dumper is attached or its level is
			// ddlNone; it does not change how the request is processed.
			if (Dumper != null && Dumper.Level != TSBDumperDetailLevel.ddlNone)
            {
				Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID,
	              "KMIPServer", "SBKMIPBuiltInServer", "TElKMIPBuiltInServer", "DoCertify",
	              "Execution of the request to generate a Certificate object for a public key");
				
				Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID,
	              "KMIPServer", "SBKMIPBuiltInServer", "TElKMIPBuiltInServer", "DoCertify",
	              "UniqueIdentifier: " + RequestOperation.UniqueIdentifier);

				Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID,
				  "KMIPServer", "SBKMIPBuiltInServer", "TElKMIPBuiltInServer", "DoCertify",
				  "Certificate Request Type: " + IntToStr(RequestOperation.CertificateRequestType));
				
				Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID,
				  "KMIPServer", "SBKMIPBuiltInServer", "TElKMIPBuiltInServer", "DoCertify",
				  "Certificate Request:");
                // A null request buffer is dumped with length 0 instead of being dereferenced.
                Dumper.WriteBinary(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer",
	              "SBKMIPBuiltInServer", "TElKMIPBuiltInServer", "DoCertify", RequestOperation.
	              CertificateRequest, 0, (RequestOperation.CertificateRequest == null) ? 0 : RequestOperation.CertificateRequest.Length);
				
				if (RequestOperation.TemplateAttribute.Count > 0)
				{
					Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID,
					  "KMIPServer", "SBKMIPBuiltInServer", "TElKMIPBuiltInServer", "DoCertify", 
					  "Template Attributes:");
					objectCount = RequestOperation.TemplateAttribute.Count - 1;
					for (i = 0; i <= objectCount; ++i)
						DumperKMIPAttribute(TSBDumperDetailLevel.ddlDebug, InternalObjectID,
						  "KMIPServer", "SBKMIPBuiltInServer", "TElKMIPBuiltInServer", "DoCertify", 
						  RequestOperation.TemplateAttribute[i]);
				}
				else
					Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID,
					  "KMIPServer", "SBKMIPBuiltInServer", "TElKMIPBuiltInServer", "DoCertify", 
					  "Template Attributes: empty");
            }
            #endregion
				
			// Cleared before any check so that every early return reports failure; only the end of
			// a complete save sets it to true.
			Success = false;

			// Rejects the request before any storage change if a Name attribute in the template
			// collides with an existing object.
			if (!CheckObjectNames(RequestOperation.TemplateAttribute))
			{
				FailureResponse(RequestOperation.Operation, (int)TSBKMIPResultReason.KMIPerInvalidField,
				  "Object with the same Name attribute value already exists", 
				  RequestOperation.UniqueID, null);
				return;
			}
			
			// Without a CA certificate nothing can be signed, so Certify is reported as an
			// unsupported operation.
			if (FCACertificate == null)
			{
				FailureResponse(RequestOperation.Operation, 
				  (int)TSBKMIPResultReason.KMIPerOperationNotSupported, "Operation not supported",
				  RequestOperation.UniqueID, null);
				
				return;
			}
        
            // The usage mask is required because it is later cast and applied to the certificate's
            // key usage without a null check.
            attribute = RequestOperation.TemplateAttribute.GetItemByName(
              "Cryptographic Usage Mask", 0);
    
            if (attribute == null)
			{
				FailureResponse(RequestOperation.Operation, 
				  (int)TSBKMIPResultReason.KMIPerNotFound, "Cryptographic usage mask is not set",
				  RequestOperation.UniqueID, null);
				
				return;
			}
			
			// Storage index of the related public key; it stays -1 when no such key is known,
			// which skips the key-side algorithm, length, Cryptographic Parameters update and both
			// Link attributes.
			newIndex = -1; 
			// An empty key ID means none was supplied; if both paths leave it empty, a random one
			// is drawn after signing.
			subjectKeyIDLocal = EmptyArray();
    		// Working certificate that collects serial, subject, hash algorithm, key usage and
    		// validity before signing; it is freed in the outermost finally.
    		TElX509CertificateEx textCert = new TElX509CertificateEx(null);
			try
			{
				// newID becomes the KMIP identifier of the new certificate object and is passed to
				// the after-generate hook and to Certify.
				newID = GenerateUniqueIdentifier("");
				NowDateTime = DateTimeNow();
				specifyID = false;
				specifyIssuer = false;
				specifySubject = false;
				attribute = RequestOperation.TemplateAttribute.GetItemByName(
				  "X.509 Certificate Identifier", 0);
                
				// Only the serial number is taken from this attribute; any issuer it carries is
				// not applied to the certificate.
				if (attribute != null)
                {
					specifyID = true;
					textCert.SerialNumber = ((TElKMIPX509CertificateIdentifierAttribute)attribute).
					  CertificateSerialNumber;
				}
				
				attribute = RequestOperation.TemplateAttribute.GetItemByName(
				  "X.509 Certificate Issuer", 0);
				
				if (attribute != null)
					specifyIssuer = true;
            
				attribute = RequestOperation.TemplateAttribute.GetItemByName(
				  "X.509 Certificate Subject", 0);
                
				if (attribute != null)
                {
					specifySubject = true;
					// A null SubjectDistinguishedName is loaded with length 0; on the request path
					// this subject is later replaced by the request's subject.
					textCert.SubjectRDN.LoadFromBuffer(
                      ((TElKMIPX509CertificateSubjectAttribute)attribute).SubjectDistinguishedName, 0,
                        ((TElKMIPX509CertificateSubjectAttribute)attribute).SubjectDistinguishedName == null ? 0 : ((TElKMIPX509CertificateSubjectAttribute)attribute).SubjectDistinguishedName.Length, false);
                }
    
				attribute = RequestOperation.TemplateAttribute.GetItemByName(
				  "Cryptographic Parameters", 0);
                
				// The KMIP hashing algorithm becomes the certificate's preferred hash; without
				// Cryptographic Parameters the certificate keeps its default.
				if (attribute != null)
					textCert.PreferredHashAlgorithm = HashAlgorithmFromKMIP(
					  ((TElKMIPCryptographicParametersAttribute)attribute).HashingAlgorithm);
    
				attribute = RequestOperation.TemplateAttribute.GetItemByName(
				  "Cryptographic Usage Mask", 0);
				
				// Maps the KMIP usage mask bits onto the certificate's key usage; the attribute is
				// known to exist from the earlier check.
				SetCertificateKeyUsage((((TElKMIPCryptographicUsageMaskAttribute)attribute).Value),
				  (textCert));
				
				// Validity starts at the request time and ends one calendar year later; the stored
				// certificate's dates later drive the activation, deactivation and State
				// attributes.
				textCert.ValidFrom = NowDateTime;
				textCert.ValidTo = DateTimeAddYears(textCert.ValidFrom, 1);
                
				// A non-empty CertificateRequest selects the request path, where the public key
				// comes from the request; otherwise an existing stored public key is certified.
				if ((RequestOperation.CertificateRequest == null ? 0 : RequestOperation.CertificateRequest.Length) > 0)
				{
					specifyKeys = true;
					objectCount = RequestOperation.TemplateAttribute.Count - 1;
					// The first template attribute named with either key-ID property supplies the
					// key ID under which the certificate is stored.
					for (i = 0; i <= objectCount; ++i)
						if (RequestOperation.TemplateAttribute[i] is TElKMIPCommonAttribute && 
						  (StringEquals(((TElKMIPCommonAttribute)RequestOperation.TemplateAttribute[i]).
						    Name, StringOfBytes(SB_OBJPROP_ID)) || 
						  StringEquals(((TElKMIPCommonAttribute)RequestOperation.TemplateAttribute[i]).
						    Name, StringOfBytes(SB_KEYPROP_ID))))
						{
							subjectKeyIDLocal = BytesOfString(((TElKMIPCommonAttribute)RequestOperation.
							  TemplateAttribute[i]).Value);
							  
							break;
						}
						
					// On this path the public key has no KMIP identifier yet, so another
					// identifier is generated, with newID passed in, for the key-side template.
					id = GenerateUniqueIdentifier(newID);
					TElCertificateRequest certReq = new TElCertificateRequest(null);
					try
					{
						// Only DER and PEM PKCS#10 requests are accepted; CRMF and PKCS#9 get an
						// unsupported response and any other value an invalid-field response.
						// These returns still pass through the finally blocks that free certReq
						// and textCert.
						switch (RequestOperation.CertificateRequestType)
	                    {
		                    case (int) TSBKMIPCertificateRequestType.crtPKCS10:
	                            certReq.LoadFromBuffer(RequestOperation.CertificateRequest);
	                            break;
                            
		                    case (int) TSBKMIPCertificateRequestType.crtPKCS10PEM:
		                      certReq.LoadFromBufferPEM(RequestOperation.CertificateRequest);
		                      break;
                            
		                    case (int) TSBKMIPCertificateRequestType.crtCRMF:
		                      FailureResponse(RequestOperation.Operation,
		                        (int)TSBKMIPResultReason.KMIPerOperationNotSupported, "Operation not supported",
		                          RequestOperation.UniqueID, null);
		                        return;
                            
		                    case (int) TSBKMIPCertificateRequestType.crtPKCS9:
		                      FailureResponse(RequestOperation.Operation,
		                        (int)TSBKMIPResultReason.KMIPerOperationNotSupported, "Operation not supported",
		                          RequestOperation.UniqueID, null);
		                      return;
                            
		                    default:
		                      FailureResponse(RequestOperation.Operation,
		                        (int)TSBKMIPResultReason.KMIPerInvalidField, "Invalid certificate request type",
		                          RequestOperation.UniqueID, null);
            
		                        return;
	                    }
	    
	                    // The request's subject and extensions overwrite what was set from the
	                    // template, so a Subject attribute has no effect on this path.
	                    textCert.SubjectRDN.Assign(certReq.Subject);
	                    textCert.Extensions.Assign(certReq.Extensions);
	                    
						// The hook runs after the certificate is fully populated, so handlers see
						// its final fields; on this path it also receives the parsed request.
						DoBeforeGenerateCertificate(FConnectionId, textCert, certReq);
						FCACertificate.Generate(certReq, textCert, true);
					}
		            catch (Exception E)
	                {
		                // Any exception from parsing the request, the hook or CA signing is
		                // reported as a cryptographic failure carrying the exception's message.
		                FailureResponse(RequestOperation.Operation, (int) TSBKMIPResultReason.KMIPerCryptographicFailure,
		                  E.Message, RequestOperation.UniqueID, null);
		                  return;
	                }
					finally
					{
						toFree = certReq;
						FreeAndNil(ref toFree);
					}
				}
				else
				{
					specifyKeys = false;
					// UniqueIdentifier names the stored public key to certify; when it is empty
					// and the server allows it, the ID placeholder stands in for it.
					id = RequestOperation.UniqueIdentifier;
					if ((id == "") && FCanUseIDPlaceholder)
						id = FIDPlaceholder;
					if (id == "")
					{
						FailureResponse(RequestOperation.Operation,
						  (int)TSBKMIPResultReason.KMIPerNotFound, "UniqueIdentifier is empty",
						    RequestOperation.UniqueID, null);
							  
						return;
					}
					// FindObject returns the storage index, or -1 for an unknown ID, and fills
					// typeOfCheckAttributes for the later attribute calls on that index.
					newIndex = FindObject(id, ref typeOfCheckAttributes);
                    if (newIndex == -1)
					{
						FailureResponse(RequestOperation.Operation,
						  (int)TSBKMIPResultReason.KMIPerNotFound, "Object not found",
						    RequestOperation.UniqueID, null);
							  
						return;
					}
					try
					{
						// A missing or unreadable Object Type becomes 0, which then fails the
						// public-key check below instead of escaping as an exception.
						i = GetIntegerValue(GetAttributeValue(typeOfCheckAttributes, newIndex, "Object Type", 0));
					} catch (Exception)
					{
						i = 0;
					}

					// Only public keys can be certified; for example, a stored symmetric key gets
					// a permission-denied response.
					if (i != (int) TSBKMIPObjectType.otPublicKey)
					{
						FailureResponse(RequestOperation.Operation,
						  (int)TSBKMIPResultReason.KMIPerPermissionDenied, "Object specified is not able to be certified",
						    RequestOperation.UniqueID, null);
							  
						return;
					}
					// Archived keys are refused with their own result reason before anything is
					// signed.
					if (ObjectIsArchived(typeOfCheckAttributes, newIndex))
					{
							FailureResponse(RequestOperation.Operation,
							  (int)TSBKMIPResultReason.KMIPerObjectArchived, "Object is archived",
							  RequestOperation.UniqueID, null);
							  
							return;
					}
				
									
					// The key's existing ID becomes the certificate's key ID, so both objects
					// share it.
					subjectKeyIDLocal = FStorage.get_KeyIDs(newIndex);
				
					// Without a Subject attribute the certificate gets a fixed common name, so its
					// subject is never empty.
					if (!specifySubject)
					{
							textCert.SubjectRDN.Add(SB_CERT_OID_COMMON_NAME, StrToUTF8("KMIP"), (int) TSBRDNValueType.vtPrintableString);
					}
					// The stored key's public material is placed in the certificate and kept
					// through Generate; the as-cast yields null if the entry is not public key
					// material.
					textCert.PreserveKeyMaterial = true;
					textCert.SetKeyMaterial((object)((SBUniversalKeyStorage.TElUniversalKeyStorage)FStorage)[newIndex] as TElPublicKeyMaterial);
					DoBeforeGenerateCertificate(FConnectionId, textCert, null);
					
					try
					{
						// Signs textCert with the CA certificate using the algorithm of the
						// supplied public key; any exception becomes a cryptographic-failure
						// response.
						textCert.Generate(FCACertificate, textCert.PublicKeyAlgorithm, 0);
					}
					catch (Exception E)
					{
						FailureResponse(RequestOperation.Operation, (int) TSBKMIPResultReason.KMIPerCryptographicFailure,
			                  E.Message, RequestOperation.UniqueID, null);
			                return;
					}
				}
			    // The after-generate hook fires before the certificate is stored, so it also runs
			    // for requests that later fail to save.
			    DoAfterGenerateCertificate(FConnectionId, newID, textCert);
			    
			    // If neither path supplied a key ID, random 10-character strings are drawn until
			    // one is unused both as a key ID and as a certificate ID.
			    if ((subjectKeyIDLocal == null ? 0 : subjectKeyIDLocal.Length) == 0)
			    {
				    do
				    {
						subjectKeyIDLocal = BytesOfString(SBRndString(10));
				    } while (!(FStorage.FindKey(subjectKeyIDLocal) == -1 && FStorage.Find(subjectKeyIDLocal) == -1));
			    }
			    template = new TElKMIPTemplateAttribute();
			    try
		        {
					template2 = new TElKMIPTemplateAttribute();
					try
					{
				        // Stores the signed certificate under the key ID, passing specifyKeys
				        // through; -1 means the add failed and nothing else is saved.
				        index = FStorage.Add(textCert, specifyKeys, false, subjectKeyIDLocal);
			            if (index == -1)
			            {
							FailureResponse(RequestOperation.Operation,
							  (int)TSBKMIPResultReason.KMIPerCryptographicFailure, "Error saving data",
							    RequestOperation.UniqueID, null);
								  
							return;
						}
                       
				        // Re-read from storage so that the templates carry the ID that storage
				        // actually recorded for the certificate.
				        subjectKeyIDLocal = FStorage.get_CertificateIDs(index);
		    
						if (specifyKeys)
				        {
					        // FindKey searches from position i, and each hit restarts the search
					        // one past it. The loop stops at the first entry with that ID whose
					        // material is public key material with PublicKey set, or when FindKey
					        // returns -1. For example, hits at 3 (private) and then 5 (public)
					        // give newIndex 5.
					        i = 0; 
					        do
					        {
						        objectCount = FStorage.FindKey(subjectKeyIDLocal, i);
						        i = objectCount + 1;
					            if ((objectCount > -1) && ((object)((SBUniversalKeyStorage.TElUniversalKeyStorage)FStorage)[objectCount] is TElPublicKeyMaterial) &&
						          ((object)((SBUniversalKeyStorage.TElUniversalKeyStorage)FStorage)[objectCount] as TElPublicKeyMaterial).PublicKey)
							        newIndex = objectCount;
					        } while (!((objectCount == -1) || (newIndex != -1)));  
						}

						// Both templates start from the client's attributes; template describes
						// the certificate object and template2 the related public key.
						CopyAttributes(RequestOperation.TemplateAttribute, template);
						CopyAttributes(RequestOperation.TemplateAttribute, template2);
						
						// The certificate side gets the usage mask read back from the signed
						// certificate, while the key side gets the mask the client sent.
						template.AddCryptographicUsageMask(GetCertificateKeyUsage(FStorage[index]));

						attribute = RequestOperation.TemplateAttribute.GetItemByName(
		                    "Cryptographic Usage Mask", 0);
						
						if (attribute != null)
							template2.Add(attribute);
						
						// Each object gets its own identifier: newID for the certificate, and id
						// for the key, which is generated on the request path and looked up
						// otherwise.
						template.AddUniqueIdentifier(newID);
			            template2.AddUniqueIdentifier(id);
			            
				        template.AddObjectType((int) TSBKMIPObjectType.otCertificate);
				        template2.AddObjectType((int) TSBKMIPObjectType.otPublicKey);
			    
				        template.AddCryptographicAlgorithm(KMIPPublicKeyAlgorithm(
				          FStorage[index].KeyMaterial.Algorithm));
				        // The key side's algorithm and length are added only when a related public
				        // key entry was found.
				        if (newIndex != -1)
					        template2.AddCryptographicAlgorithm(
					          KMIPPublicKeyAlgorithm(((object)((SBUniversalKeyStorage.TElUniversalKeyStorage)FStorage)[newIndex] as TElPublicKeyMaterial).Algorithm));
					        
				        template.AddCryptographicLength(FStorage[index].KeyMaterial.Bits);
				        if (newIndex != -1)
					        template2.AddCryptographicLength(((object)((SBUniversalKeyStorage.TElUniversalKeyStorage)FStorage)[newIndex] as TElPublicKeyMaterial).Bits);
					        
				        template.AddDigitalSignatureAlgorithm(
				          KMIPSignatureAlgorithm(FStorage[index].SignatureAlgorithm), 0);
				        template.AddCertificateLength(FStorage[index].CertificateSize);
				        template.AddCertificateType((int) TSBKMIPCertificateType.ctX509);
				        // Both objects share one timestamp for their initial, last-change and
				        // original-creation dates, and both are marked fresh.
				        template.AddInitialDate(NowDateTime);
				        template2.AddInitialDate(NowDateTime);
				        template.AddLastChangeDate(NowDateTime);
				        template2.AddLastChangeDate(NowDateTime);
				        template.AddOriginalCreationDate(NowDateTime);
				        template2.AddOriginalCreationDate(NowDateTime);
				        template.AddFresh(true);
				        template2.AddFresh(true);
			        
				        // An empty ValidFrom or ValidTo adds no activation or deactivation date.
				        if (!IsEmptyDateTime((FStorage[index].ValidFrom)))
				        {
				            template.AddActivationDate(FStorage[index].ValidFrom);
				            template2.AddActivationDate(FStorage[index].ValidFrom);
				        }
				            
				        // State follows validity against the request time: ValidTo not after now
				        // gives Deactivated, otherwise ValidFrom not after now gives Active,
				        // otherwise PreActive. With ValidFrom equal to now and ValidTo one year
				        // later, the result is Active, because equal times count as not after.
				        if (!IsEmptyDateTime((FStorage[index].ValidTo)))
				        {
				            template.AddDeactivationDate(FStorage[index].ValidTo);
				            template2.AddDeactivationDate(FStorage[index].ValidTo);
				             if (!DateTimeAfter(FStorage[index].ValidTo, NowDateTime))
				             {
				                 template.AddState((int) TSBKMIPObjectState.osDeactivated);
				                 template2.AddState((int) TSBKMIPObjectState.osDeactivated);
				             }
				             else
				                 if (!DateTimeAfter(FStorage[index].ValidFrom, NowDateTime))
					             {
						             template.AddState((int) TSBKMIPObjectState.osActive);
						             template2.AddState((int) TSBKMIPObjectState.osActive);
					             }
				                 else
				                 {
					                 template.AddState((int) TSBKMIPObjectState.osPreActive);
					                 template2.AddState((int) TSBKMIPObjectState.osPreActive);
				                 }    
				        }
				        else
				        {
				            // With no end date, only the start date decides between Active and
				            // PreActive.
				            if (!DateTimeAfter(FStorage[index].ValidFrom, NowDateTime))
					        {
						        template.AddState((int) TSBKMIPObjectState.osActive);
						        template2.AddState((int) TSBKMIPObjectState.osActive);
					        }
				            else
				            {
					            template.AddState((int) TSBKMIPObjectState.osPreActive);
					            template2.AddState((int) TSBKMIPObjectState.osPreActive);
				            }   
				        }
			            
				        // An existing key-ID attribute in the certificate template is overwritten
				        // with the stored ID; if there is none, one is added under the object-ID
				        // property name.
				        keyFound = false;
				        objectCount = template.Count - 1;
				        for (i = 0; i <= objectCount; ++i)
					        if ((template[i] is TElKMIPCommonAttribute) && 
					          (StringEquals(((TElKMIPCommonAttribute)template[i]).Name, 
					            StringOfBytes(SB_OBJPROP_ID)) || 
					          StringEquals(((TElKMIPCommonAttribute)template[i]).Name, 
					            StringOfBytes(SB_KEYPROP_ID))))
						    {
							    ((TElKMIPCommonAttribute)template[i]).Value = StringOfBytes(subjectKeyIDLocal);
							    
							    keyFound = true;
							    
							    break;
						    }
				    
				        if (!keyFound)
					        template.AddCommonAttribute(StringOfBytes(SB_OBJPROP_ID),  
					          StringOfBytes(subjectKeyIDLocal));
				    
				        // The key side gets the same key-ID treatment only on the request path; on
				        // the stored-key path template2 is never saved.
				        if (specifyKeys)
				        {
					        keyFound = false;
					        objectCount = template2.Count - 1;
					        for (i = 0; i <= objectCount; ++i)
						        if ((template2[i] is TElKMIPCommonAttribute) && 
						          (StringEquals(((TElKMIPCommonAttribute)template2[i]).Name, 
						            StringOfBytes(SB_OBJPROP_ID)) || 
						          StringEquals(((TElKMIPCommonAttribute)template2[i]).Name, 
						            StringOfBytes(SB_KEYPROP_ID))))
						        {
							        ((TElKMIPCommonAttribute)template2[i]).Value = StringOfBytes(subjectKeyIDLocal);
							        keyFound = true;
							        break;
						        }
					
					        if (!keyFound)
						        template2.AddCommonAttribute(StringOfBytes(SB_OBJPROP_ID),  
						          StringOfBytes(subjectKeyIDLocal));
				        }
				        // A client-supplied Cryptographic Parameters attribute has its algorithm
				        // set to the certificate key's algorithm, and on the key side to the
				        // related key's algorithm when that key is known.
				        attribute = template.GetItemByName("Cryptographic Parameters", 0);
				    
				        if (attribute != null)
				        {
					        ((TElKMIPCryptographicParametersAttribute)attribute).CryptographicAlgorithm = 
					          KMIPPublicKeyAlgorithm(FStorage[index].KeyMaterial.Algorithm);
					        if (newIndex != -1)
					        {
						        attribute2 = template2.GetItemByName("Cryptographic Parameters", 0);
						        ((TElKMIPCryptographicParametersAttribute)attribute2).CryptographicAlgorithm = 
						          KMIPPublicKeyAlgorithm(((object)((SBUniversalKeyStorage.TElUniversalKeyStorage)FStorage)[newIndex] as TElPublicKeyMaterial).Algorithm);
					        }
				        }
				        else
				        {
							// Without client Cryptographic Parameters, a new attribute carrying
							// only the algorithm is added to both templates and then freed in the
							// finally.
							cryptographicParametersAttribute = new TElKMIPCryptographicParametersAttribute();
							try
							{
						        cryptographicParametersAttribute.CryptographicAlgorithm = KMIPPublicKeyAlgorithm(FStorage[index].KeyMaterial.Algorithm);
						        template.Add(cryptographicParametersAttribute);
						        template2.Add(cryptographicParametersAttribute);
						    }
						    finally
						    {
								toFree = cryptographicParametersAttribute;
								FreeAndNil(ref toFree);
							}
				        }
				    
				        // The X.509 Certificate Identifier is added only when both the issuer DN
				        // encoding and the serial number are non-empty.
				        tempBuffer = FStorage[index].IssuerRDN.SaveToBuffer();
				        if ((tempBuffer == null ? 0 : tempBuffer.Length) > 0 && 
				          ((FStorage[index].SerialNumber == null ? 0 : FStorage[index].SerialNumber.Length)) > 0)
					        template.AddX509CertificateIdentifier(FStorage[index].IssuerRDN.SaveToBuffer(), 
					          FStorage[index].SerialNumber);
				    
				        // Subject and issuer attributes are added only when their encoding is
				        // non-empty, and they carry no alternative names.
				        if ((FStorage[index].SubjectRDN.SaveToBuffer() == null ? 0 : FStorage[index].SubjectRDN.SaveToBuffer().Length) > 0)
					        template.AddX509CertificateSubject(FStorage[index].SubjectRDN.SaveToBuffer(), 
					          new byte[0][]);
				        
				        if ((FStorage[index].IssuerRDN.SaveToBuffer() == null ? 0 : FStorage[index].IssuerRDN.SaveToBuffer().Length) > 0)
					        template.AddX509CertificateIssuer(FStorage[index].IssuerRDN.SaveToBuffer(), 
					          new byte[0][]);

				    
				        // When the public key entry is known, the objects are linked both ways:
				        // the certificate points to id and the key points to newID.
				        if (newIndex != -1)
				        {
					        template.AddLink((int) TSBKMIPLinkType.ltPublicKeyLink, id, 0);
					        template2.AddLink((int) TSBKMIPLinkType.ltCertificateLink, newID, 0);
					    }

						// The first argument is 0 for the certificate entry and 1 for the key
						// entry; the certificate is saved first, so it is already stored if the
						// key-side save then fails.
						if (SaveAtributes(0, index, template))
						{
					        if (specifyKeys)
					        {
						        if (!SaveAtributes(1, newIndex, template2))
						        {
							        FailureResponse(RequestOperation.Operation,
							          (int)TSBKMIPResultReason.KMIPerGeneralFailure,
							          "Error saving data", RequestOperation.UniqueID, null);
							          
							        return;
							    }
					        }
					        else
					        {
						        // On the stored-key path, only a Certificate Link is added to the
						        // key's existing attributes, in the first free Link slot.
						        attributeNames = GetAttributeNames(typeOfCheckAttributes, newIndex);
						        try
						        {
							        relatedIndex = 0;
						            // Scans the stored attribute names for Link slots 0, 1, 2 and
						            // so on; for example, if slots 0 and 1 exist, relatedIndex
						            // ends at 2.
						            while (attributeNames.IndexOf(StorageAttributeName("Link", relatedIndex)) > -1)
							            relatedIndex++;
							    	
							    	attribute = new TElKMIPLinkAttribute((int) TSBKMIPLinkType.ltCertificateLink,  
							          newID, relatedIndex);

					                try 
					                {
						                // The link is written as a byte array and its slot name is
						                // added to the list; the list is saved afterwards so the
						                // next scan sees the new slot.
						                SetAttributeValue(typeOfCheckAttributes, newIndex, "Link",  
						                  relatedIndex, AttributeValueAsByteArray(attribute));
						            
						                attributeNames.Add(StorageAttributeName("Link", relatedIndex));
					                }
									finally
									{
										toFree = attribute;
										FreeAndNil(ref toFree);
									}

							    	SaveAttributeNames(typeOfCheckAttributes, newIndex, attributeNames);
										
						        }
						        finally
						        {
							        toFree = attributeNames;
							        FreeAndNil(ref toFree);
						        }
					        }

					        // Reports the result with newID and the certificate template; only
					        // after this is Success set.
					        Certify(0, newID, template, RequestOperation.UniqueID, null, null);

					        Success = true;       
                        }
						else
						{
							// A failed certificate save ends with a general failure, and Success
							// stays false.
							FailureResponse(RequestOperation.Operation,
							  (int)TSBKMIPResultReason.KMIPerGeneralFailure, "Error saving data",
							    RequestOperation.UniqueID, null);
								  
							return;							
						}
							
					}
				    finally
					{
						// Objects are freed in reverse order of creation: template2, then
						// template, then textCert in the outer blocks.
						toFree = template2;
						FreeAndNil(ref toFree);
					}
			    } 
			    finally
				{
					toFree = template;
					FreeAndNil(ref toFree);
				}
		    }
		    finally
			{
				toFree = textCert;
				FreeAndNil(ref toFree);
			}
        }
    }
}
