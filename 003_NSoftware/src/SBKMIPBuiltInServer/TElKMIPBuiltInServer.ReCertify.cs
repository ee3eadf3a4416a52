/*
 * Handles a KMIP re-certify request by issuing a new certificate for the key pair already linked
 * to an existing certificate object, signed with the server's CA certificate. Control runs through
 * a chain of early exits, each sending a FailureResponse and returning with Success still false.
 * These cover a missing CA certificate, an empty or unknown identifier, a wrong object type, an
 * archived object, an old certificate that already has a link of type 0x106, no link of type 0x102
 * to a stored key, and no usage mask in the template. Validity dates come from the old object's
 * Activation and Deactivation Dates, shifted when an Offset is given. The certificate is built
 * either from a supplied request whose key must match the stored key, or directly from the stored
 * key. After the new certificate is added to storage, the old certificate and the key object are
 * rewritten to point at its identifier, and the reply goes out through ReCertify.
 */
using System;

using SBX509;
using SBX509Ex;
using SBPKCS10;
using SBDumper;
using SBStringList;
using SBPublicKeyCrypto;
using SBConstants;
using SBRandom;
using SBUtils;
using SBKMIPConstants;
using SBKMIPAttributes;
using SBKMIPOperations;
using SBKMIPCommon;
using SBKMIPServer;
using SBStrUtils;
using SBTypes;


namespace SBKMIPBuiltInServer
{
	public partial class TElKMIPBuiltInServer : TElKMIPBaseServer
	{
		/// <summary>
		/// Success is the outcome flag for the caller. It is cleared before any check and set to
		/// true only after the new certificate's attributes are saved and the ReCertify reply is
		/// sent. Each failure path sends its own FailureResponse first.
		/// </summary>
		protected internal override void DoReCertify(TElKMIPReCertifyRequest RequestOperation, ref bool Success)
		{
			string UID;
			string IDPH;
			string LinkID;
			Int32 OldCertInd;
			Int32 KeyInd;
			Int32 NewCertInd;
			Int32 OType;
			Int16 OStorage = 0;
			Int16 KeyStorage = 0;
			DateTime Now;
			DateTime AD;
			DateTime DD;
			TElStringList OldAttribs;
			TElKMIPAttribute Attrib;
			TElKMIPTemplateAttribute TemplateAttr;
			string StorageName;
			Int32 I;
			Int32 indx = 0;
			TElX509CertificateEx Cert;
			TElCertificateRequest Req;
			bool HasSubject;
			bool HasIssuer;
			bool HasSerNum;
			byte[] CertBytes;
			// Diagnostic trace of the incoming request, written only when a dumper is installed
			// and not switched off. It does not affect processing.
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlOff)
			{
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPBuiltInServer", "TElKMIPBuiltInServer", "DoReCertify", "Execution of the request to renew an existing certificate for the same key pair");
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPBuiltInServer", "TElKMIPBuiltInServer", "DoReCertify", "UniqueIdentifier: " + RequestOperation.UniqueIdentifier);
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPBuiltInServer", "TElKMIPBuiltInServer", "DoReCertify", "Certificate Request Type: " + SBStrUtils.__Global.IntToStr(RequestOperation.CertificateRequestType));
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPBuiltInServer", "TElKMIPBuiltInServer", "DoReCertify", "Certificate Request:");
				SBDumper.__Global.Dumper.WriteBinary((TSBDumperDetailLevel)5, InternalObjectID, "KMIPServer", "SBKMIPBuiltInServer", "TElKMIPBuiltInServer", "DoReCertify", RequestOperation.CertificateRequest, 0, (RequestOperation.CertificateRequest != null) ? RequestOperation.CertificateRequest.Length : 0);
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPBuiltInServer", "TElKMIPBuiltInServer", "DoReCertify", "Offset: " + SBStrUtils.__Global.IntToStr(RequestOperation.Offset));
				if (RequestOperation.TemplateAttribute.Count > 0)
				{
					SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPBuiltInServer", "TElKMIPBuiltInServer", "DoReCertify", "Template Attributes:");
					for (int i = 0, stop3 = RequestOperation.TemplateAttribute.Count - 1; i <= stop3; i++)
					{
						SBKMIPAttributes.__Global.DumperKMIPAttribute(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPBuiltInServer", "TElKMIPBuiltInServer", "DoReCertify", RequestOperation.TemplateAttribute[i]);
					}
				}
				else
				{
					SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPBuiltInServer", "TElKMIPBuiltInServer", "DoReCertify", "Template Attributes: empty");
				}
			}
			Success = false;
			// Without a CA certificate nothing can sign the new certificate, so the whole
			// operation is reported as unsupported.
			if (FCACertificate == null)
			{
				this.FailureResponse(RequestOperation.Operation, 0x05, "Operation not supported", RequestOperation.UniqueID, null);
				return;
			}
			KeyInd = -1;
			LinkID = "";
			UID = RequestOperation.UniqueIdentifier;
			// An empty identifier falls back to the server's ID placeholder when its use is
			// enabled. If it is still empty, the request is rejected.
			if (UID == "" && this.FCanUseIDPlaceholder)
				UID = this.FIDPlaceholder;
			if (UID == "")
			{
				this.FailureResponse(RequestOperation.Operation, 0x01, "UniqueIdentifier is empty", RequestOperation.UniqueID, null);
				return;
			}
			// FindObject returns the object's index and, through OStorage, which storage holds it.
			// A result of -1 means no object has that identifier.
			OldCertInd = this.FindObject(UID, ref OStorage);
			if (OldCertInd == -1)
			{
				this.FailureResponse(RequestOperation.Operation, 0x01, "Object not found", RequestOperation.UniqueID, null);
				return;
			}
			// Any failure to read or parse the Object Type counts as type 0, which fails the check
			// below, so an absent or broken attribute is rejected instead of thrown. Type 1 is the
			// value this method later gives the certificate it creates.
			try
			{
				OType = this.GetIntegerValue(this.GetAttributeValue(OStorage, OldCertInd, "Object Type", 0));
			}
			catch (Exception)
			{
				OType = 0;
			}
			if (OType != 1)
			{
				this.FailureResponse(RequestOperation.Operation, 0x0c, "Object specified is not able to be re-keyed", RequestOperation.UniqueID, null);
				return;
			}
			if (this.ObjectIsArchived(OStorage, OldCertInd))
			{
				this.FailureResponse(RequestOperation.Operation, 0x0d, "Object is archived", RequestOperation.UniqueID, null);
				return;
			}
			// First pass over the old certificate's stored attribute names. It locates the linked
			// key and refuses objects that already carry a link of type 0x106, the link type this
			// method itself adds to an old certificate further down. If several links of type
			// 0x102 exist, the last one read wins.
			OldAttribs = this.GetAttributeNames(OStorage, OldCertInd);
			try
			{
				for (int i = 0, stop19 = OldAttribs.Count - 1; i <= stop19; i++)
				{
					// KMIPAttributeName splits a storage name into the attribute name and, through
					// indx, its instance index. This lets multi-valued attributes such as Link be
					// read one instance at a time.
					StorageName = this.KMIPAttributeName(OldAttribs[i], ref indx);
					if (SBStrUtils.__Global.StringEquals(StorageName, "Link"))
					{
						Attrib = this.AttributeFromByteArray("Link", this.GetAttributeValue(OStorage, OldCertInd, StorageName, indx), indx);
						if (Attrib != null)
						{
							{
								// Each parsed attribute is freed in the finally block, including
								// on the early return below.
								try
								{
									if (((TElKMIPLinkAttribute)Attrib).LinkType == 0x00000106)
									{
										this.FailureResponse(RequestOperation.Operation, 0x0c, "Object specified is not able to be re-keyed", RequestOperation.UniqueID, null);
										return;
									}
									if (((TElKMIPLinkAttribute)Attrib).LinkType == 0x00000102)
									{
										LinkID = ((TElKMIPLinkAttribute)Attrib).ObjectIdentifier;
										KeyInd = this.FindObject(LinkID, ref KeyStorage);
									}
								}
								finally
								{
									// FreeAndNil takes an object by reference, so the typed
									// variable is copied into an object local and read back, which
									// leaves it null after the free.
									object TempObj6 = Attrib;
									SBUtils.__Global.FreeAndNil(ref TempObj6);
									Attrib = (TElKMIPAttribute)TempObj6;
								}
							}
							;
						}
					}
				}
			}
			finally
			{
				object TempObj7 = OldAttribs;
				SBUtils.__Global.FreeAndNil(ref TempObj7);
				OldAttribs = (TElStringList)TempObj7;
			}
			// KeyInd stays -1 when there is no link of type 0x102 or when its target identifier is
			// not in any storage.
			if (KeyInd == -1)
			{
				this.FailureResponse(RequestOperation.Operation, 0x01, "Object not found", RequestOperation.UniqueID, null);
				return;
			}
			// The usage mask is mandatory, and this check is what lets the later lookup cast it
			// without a null test.
			Attrib = RequestOperation.TemplateAttribute.GetItemByName("Cryptographic Usage Mask", 0);
			if (Attrib == null)
			{
				this.FailureResponse(RequestOperation.Operation, 0x01, "Cryptographic usage mask is not set", RequestOperation.UniqueID, null);
				return;
			}
			// Cert is freed in the outer finally, so every return from here on, failures included,
			// releases it.
			Cert = new TElX509CertificateEx(null);
			try
			{
				// IDPH is the identifier the new certificate will receive. It is generated up
				// front because the hooks, the new links and the reply all use it.
				IDPH = this.GenerateUniqueIdentifier("");
				Now = SBUtils.__Global.DateTimeNow();
				// CertBytes starts as the key's storage ID, so the new certificate is stored under
				// the same ID as its key whenever the key has one.
				CertBytes = FStorage.get_KeyIDs(KeyInd);
				HasSerNum = false;
				HasIssuer = false;
				HasSubject = false;
				// Template values are applied to the draft certificate: the serial number and
				// subject are copied in, the hash algorithm comes from Cryptographic Parameters,
				// and the usage mask becomes the key usage. The issuer attribute only sets a flag.
				Attrib = RequestOperation.TemplateAttribute.GetItemByName("X.509 Certificate Identifier", 0);
				if (Attrib != null)
				{
					HasSerNum = true;
					Cert.SerialNumber = ((TElKMIPX509CertificateIdentifierAttribute)Attrib).CertificateSerialNumber;
				}
				Attrib = RequestOperation.TemplateAttribute.GetItemByName("X.509 Certificate Issuer", 0);
				if (Attrib != null)
				{
					HasIssuer = true;
				}
				Attrib = RequestOperation.TemplateAttribute.GetItemByName("X.509 Certificate Subject", 0);
				if (Attrib != null)
				{
					HasSubject = true;
					Cert.SubjectRDN.LoadFromBuffer(((TElKMIPX509CertificateSubjectAttribute)Attrib).SubjectDistinguishedName, 0, (((TElKMIPX509CertificateSubjectAttribute)Attrib).SubjectDistinguishedName != null) ? ((TElKMIPX509CertificateSubjectAttribute)Attrib).SubjectDistinguishedName.Length : 0, false);
				}
				Attrib = RequestOperation.TemplateAttribute.GetItemByName("Cryptographic Parameters", 0);
				if (Attrib != null)
				{
					Cert.PreferredHashAlgorithm = SBKMIPCommon.__Global.HashAlgorithmFromKMIP(((TElKMIPCryptographicParametersAttribute)Attrib).HashingAlgorithm);
				}
				Attrib = RequestOperation.TemplateAttribute.GetItemByName("Cryptographic Usage Mask", 0);
				SBKMIPCommon.__Global.SetCertificateKeyUsage(((TElKMIPCryptographicUsageMaskAttribute)Attrib).Value, Cert);
				// With a positive Offset the new validity starts Offset seconds after now and
				// keeps the old span. Example: old activation 10 days ago, old deactivation 20
				// days ahead, Offset 3600 gives ValidFrom = now + 1 hour and ValidTo = old
				// deactivation + 10 days 1 hour, i.e. 30 days 1 hour from now, so the span is
				// still 30 days.
				if (RequestOperation.Offset > 0)
				{
					try
					{
						AD = this.GetDateTimeValue(this.GetAttributeValue(OStorage, OldCertInd, "Activation Date", 0));
					}
					catch (Exception E)
					{
						this.FailureResponse(RequestOperation.Operation, 0x0b, "An offset cannot be used to specify new Process Start, Protect Stop and/or Deactivation Date attribute values since no Activation Date has been specified for the existing key", RequestOperation.UniqueID, null);
						return;
					}
					Cert.ValidFrom = SBUtils.__Global.DateTimeAddSeconds(Now, RequestOperation.Offset);
					try
					{
						DD = this.GetDateTimeValue(this.GetAttributeValue(OStorage, OldCertInd, "Deactivation Date", 0));
						Cert.ValidTo = DD + (Cert.ValidFrom - AD);
					}
					catch (Exception E)
					{
						Cert.ValidTo = SBUtils.__Global.DateTimeAddYears(Cert.ValidFrom, 1);
					}
				}
				else
				{
					// With an Offset of zero or below, the old validity window is copied
					// unchanged. A missing Activation Date becomes now, and a missing Deactivation
					// Date becomes ValidFrom plus one year.
					try
					{
						Cert.ValidFrom = this.GetDateTimeValue(this.GetAttributeValue(OStorage, OldCertInd, "Activation Date", 0));
					}
					catch (Exception E)
					{
						Cert.ValidFrom = Now;
					}
					try
					{
						Cert.ValidTo = this.GetDateTimeValue(this.GetAttributeValue(OStorage, OldCertInd, "Deactivation Date", 0));
					}
					catch (Exception E)
					{
						Cert.ValidTo = SBUtils.__Global.DateTimeAddYears(Cert.ValidFrom, 1);
					}
				}
				// A non-empty certificate request takes priority. Otherwise the certificate is
				// built directly from the stored key.
				if (((RequestOperation.CertificateRequest != null) ? RequestOperation.CertificateRequest.Length : 0) > 0)
				{
					Req = new TElCertificateRequest(null);
					try
					{
						try
						{
							// Type 2 is parsed as a raw buffer and type 3 as PEM. Types 1 and 4
							// are reported as unsupported, and any other value as invalid.
							switch (RequestOperation.CertificateRequestType)
							{
								case (0x00000002):
									Req.LoadFromBuffer(RequestOperation.CertificateRequest);
									break;
								case (0x00000003):
									Req.LoadFromBufferPEM(RequestOperation.CertificateRequest);
									break;
								case (0x00000001):
									this.FailureResponse(RequestOperation.Operation, 0x05, "Operation not supported", RequestOperation.UniqueID, null);
									return;
								case (0x00000004):
									this.FailureResponse(RequestOperation.Operation, 0x05, "Operation not supported", RequestOperation.UniqueID, null);
									return;
								default:
									this.FailureResponse(RequestOperation.Operation, 0x07, "Invalid certificate request type", RequestOperation.UniqueID, null);
									return;
							}
							// The request's key material must equal the key stored at KeyInd, so a
							// request cannot obtain a certificate for a different key under this
							// object.
							if (!((SBUniversalKeyStorage.TElUniversalKeyStorage)FStorage)[KeyInd].Equals(Req.KeyMaterial, true))
							{
								this.FailureResponse(RequestOperation.Operation, 0x07, "Invalid certificate request key", RequestOperation.UniqueID, null);
								return;
							}
							// Subject and extensions from the request replace any subject loaded
							// from the template. The before-generate hook sees the request before
							// the CA certificate signs it.
							Cert.SubjectRDN.Assign(Req.Subject);
							Cert.Extensions.Assign(Req.Extensions);
							this.DoBeforeGenerateCertificate(FConnectionId, Cert, Req);
							FCACertificate.Generate(Req, Cert, true);
						}
						catch (Exception E)
						{
							this.FailureResponse(RequestOperation.Operation, 0x0a, E.Message, RequestOperation.UniqueID, null);
							return;
						}
					}
					finally
					{
						object TempObj8 = Req;
						SBUtils.__Global.FreeAndNil(ref TempObj8);
						Req = (TElCertificateRequest)TempObj8;
					}
				}
				else
				{
					// When there is neither a request nor a template subject, the subject falls
					// back to a single common name of KMIP.
					if (!HasSubject)
					{
						Cert.SubjectRDN.Add(SBConstants.__Global.SB_CERT_OID_COMMON_NAME, SBStrUtils.__Global.StrToUTF8("KMIP"), 0x00000013);
					}
					// The stored key is set as the certificate's key material, with
					// PreserveKeyMaterial set first, so the CA-signed certificate is generated for
					// the existing key pair.
					Cert.PreserveKeyMaterial = true;
					Cert.SetKeyMaterial((object)((SBUniversalKeyStorage.TElUniversalKeyStorage)FStorage)[KeyInd] as TElPublicKeyMaterial);
					this.DoBeforeGenerateCertificate(FConnectionId, Cert, null);
					try
					{
						Cert.Generate(FCACertificate, Cert.PublicKeyAlgorithm, 0);
					}
					catch (Exception E)
					{
						this.FailureResponse(RequestOperation.Operation, 0x0a, E.Message, RequestOperation.UniqueID, null);
						return;
					}
				}
				// The after-generate hook runs only once a certificate has been produced, and it
				// receives the new identifier.
				this.DoAfterGenerateCertificate(FConnectionId, IDPH, Cert);
				// When the key has no storage ID, a random 10-character ID is drawn repeatedly
				// until neither a key nor a certificate in storage uses it.
				if (((CertBytes != null) ? CertBytes.Length : 0) == 0)
				{
					do
					{
						CertBytes = SBUtils.__Global.BytesOfString(SBRandom.__Global.SBRndString(10));
					} while (!(FStorage.FindKey(CertBytes) == -1 && FStorage.Find(CertBytes) == -1));
				}
				// TemplateAttr collects the new certificate's attributes and is freed in its
				// finally block on every path.
				TemplateAttr = new TElKMIPTemplateAttribute();
				try
				{
					// Add returns -1 when the certificate cannot be stored, which aborts before
					// any existing object is changed.
					NewCertInd = FStorage.Add(Cert, false, false, CertBytes);
					if (NewCertInd == -1)
					{
						this.FailureResponse(RequestOperation.Operation, 0x0a, "Error saving data", RequestOperation.UniqueID, null);
						return;
					}
					CertBytes = FStorage.get_CertificateIDs(NewCertInd);
					// The request template is copied first. Then values read back from the stored
					// certificate are added: usage mask, identifier, type, lengths and signature
					// algorithm, with all three creation dates set to the same Now.
					this.CopyAttributes(RequestOperation.TemplateAttribute, TemplateAttr);
					TemplateAttr.AddCryptographicUsageMask(SBKMIPCommon.__Global.GetCertificateKeyUsage(FStorage[NewCertInd]));
					TemplateAttr.AddUniqueIdentifier(IDPH);
					TemplateAttr.AddObjectType(0x00000001);
					TemplateAttr.AddCryptographicLength(FStorage[NewCertInd].KeyMaterial.Bits);
					TemplateAttr.AddDigitalSignatureAlgorithm(SBKMIPCommon.__Global.KMIPSignatureAlgorithm(FStorage[NewCertInd].SignatureAlgorithm), 0);
					TemplateAttr.AddCertificateLength(FStorage[NewCertInd].CertificateSize);
					TemplateAttr.AddCertificateType(0x00000001);
					TemplateAttr.AddInitialDate(Now);
					TemplateAttr.AddLastChangeDate(Now);
					TemplateAttr.AddOriginalCreationDate(Now);
					// State is derived from the validity window relative to Now: a ValidTo not
					// after now gives 3, otherwise a ValidFrom not after now gives 2, otherwise 1.
					// Example: ValidFrom one hour ahead and ValidTo a year ahead gives 1. With an
					// empty ValidTo, only ValidFrom is compared.
					if (!SBUtils.__Global.IsEmptyDateTime(FStorage[NewCertInd].ValidTo))
					{
						TemplateAttr.AddDeactivationDate(FStorage[NewCertInd].ValidTo);
						if (!SBUtils.__Global.DateTimeAfter(FStorage[NewCertInd].ValidTo, Now))
						{
							TemplateAttr.AddState(0x00000003);
						}
						else if (!SBUtils.__Global.DateTimeAfter(FStorage[NewCertInd].ValidFrom, Now))
						{
							TemplateAttr.AddState(0x00000002);
						}
						else
						{
							TemplateAttr.AddState(0x00000001);
						}
					}
					else if (!SBUtils.__Global.DateTimeAfter(FStorage[NewCertInd].ValidFrom, Now))
					{
						TemplateAttr.AddState(0x00000002);
					}
					else
					{
						TemplateAttr.AddState(0x00000001);
					}
					// The new certificate links back to the old one with type 0x107 at index 0,
					// and to the key with type 0x102 at index 1.
					TemplateAttr.AddLink(0x00000107, UID, 0);
					TemplateAttr.AddLink(0x00000102, LinkID, 1);
					// A certificate identifier is recorded only when both the issuer name and the
					// serial number are non-empty. Subject and issuer are each recorded when
					// non-empty.
					if (FStorage[NewCertInd].IssuerRDN.SaveToBuffer() != null && FStorage[NewCertInd].IssuerRDN.SaveToBuffer().Length > 0 && FStorage[NewCertInd].SerialNumber != null && FStorage[NewCertInd].SerialNumber.Length > 0)
					{
						TemplateAttr.AddX509CertificateIdentifier(FStorage[NewCertInd].IssuerRDN.SaveToBuffer(), FStorage[NewCertInd].SerialNumber);
					}
					if (FStorage[NewCertInd].SubjectRDN.SaveToBuffer() != null && FStorage[NewCertInd].SubjectRDN.SaveToBuffer().Length > 0)
					{
						TemplateAttr.AddX509CertificateSubject(FStorage[NewCertInd].SubjectRDN.SaveToBuffer(), new byte[0][]);
					}
					if (FStorage[NewCertInd].IssuerRDN.SaveToBuffer() != null && FStorage[NewCertInd].IssuerRDN.SaveToBuffer().Length > 0)
					{
						TemplateAttr.AddX509CertificateIssuer(FStorage[NewCertInd].IssuerRDN.SaveToBuffer(), new byte[0][]);
					}
					// Second pass over the old certificate: attributes outside the exclusion list
					// are carried over to the new certificate. Identity, dates, state, links and
					// certificate-derived values were already set above.
					OldAttribs = this.GetAttributeNames(OStorage, OldCertInd);
					try
					{
						for (int i = 0; i < OldAttribs.Count; i++)
						{
							StorageName = this.KMIPAttributeName(OldAttribs[i], ref indx);
							if (!(SBStrUtils.__Global.StringEquals(StorageName, "Unique Identifier") || SBStrUtils.__Global.StringEquals(StorageName, "Initial Date") || SBStrUtils.__Global.StringEquals(StorageName, "Original Creation Date") || SBStrUtils.__Global.StringEquals(StorageName, "Revocation Reason") || SBStrUtils.__Global.StringEquals(StorageName, "Activation Date") || SBStrUtils.__Global.StringEquals(StorageName, "Deactivation Date") || SBStrUtils.__Global.StringEquals(StorageName, "Destroy Date") || SBStrUtils.__Global.StringEquals(StorageName, "Compromise Occurrence Date") || SBStrUtils.__Global.StringEquals(StorageName, "Compromise Date") || SBStrUtils.__Global.StringEquals(StorageName, "Revocation Reason") || SBStrUtils.__Global.StringEquals(StorageName, "Digest") || SBStrUtils.__Global.StringEquals(StorageName, "State") || SBStrUtils.__Global.StringEquals(StorageName, "Link") || SBStrUtils.__Global.StringEquals(StorageName, "Last Change Date") || SBStrUtils.__Global.StringEquals(StorageName, "Object Type") || SBStrUtils.__Global.StringEquals(StorageName, "Cryptographic Length") || SBStrUtils.__Global.StringEquals(StorageName, "Digital Signature Algorithm") || SBStrUtils.__Global.StringEquals(StorageName, "Certificate Length") || SBStrUtils.__Global.StringEquals(StorageName, "Certificate Type") || SBStrUtils.__Global.StringEquals(StorageName, "Certificate Identifier") || SBStrUtils.__Global.StringEquals(StorageName, "Certificate Issuer") || SBStrUtils.__Global.StringEquals(StorageName, "Certificate Subject") || SBStrUtils.__Global.StringEquals(StorageName, "Random Number Generator")))
							{
								// Each parsed copy is added to TemplateAttr and then freed here.
								// Usage Limits have ULCount reset to ULTotal before being added,
								// so the new certificate starts with the full allowance.
								Attrib = this.AttributeFromByteArray(StorageName, this.GetAttributeValue(OStorage, OldCertInd, StorageName, indx), indx);
								if (Attrib != null)
								{
									{
										try
										{
											// Name attributes are moved rather than copied: they
											// are removed from the names list and blanked in the
											// old object's storage. Decrementing i ensures the
											// entry that slides into position i after RemoveAt is
											// not skipped.
											if (SBStrUtils.__Global.StringEquals(StorageName, "Name"))
											{
												TemplateAttr.Add(Attrib);
												OldAttribs.RemoveAt(i);
												this.SetAttributeValue(OStorage, OldCertInd, StorageName, indx, SBUtils.__Global.EmptyArray());
												i--;
											}
											else if (SBStrUtils.__Global.StringEquals(StorageName, "Usage Limits"))
											{
												((TElKMIPUsageLimitsAttribute)Attrib).ULCount = ((TElKMIPUsageLimitsAttribute)Attrib).ULTotal;
												TemplateAttr.Add(Attrib);
											}
											else
											{
												TemplateAttr.Add(Attrib);
											}
										}
										finally
										{
											object TempObj10 = Attrib;
											SBUtils.__Global.FreeAndNil(ref TempObj10);
											Attrib = (TElKMIPAttribute)TempObj10;
										}
									}
									;
								}
							}
						}
						// Finds the lowest Link instance index not yet used on the old object.
						// Example: with Link entries at indexes 0 and 1, the loop stops at I = 2.
						I = 0;
						while (OldAttribs.IndexOf(this.StorageAttributeName("Link", I)) > -1)
						{
							I++;
						}
						// The old certificate gets a link of type 0x106 to the new identifier.
						// Because the first pass rejects any object carrying this link, the same
						// certificate cannot be re-certified again.
						Attrib = new TElKMIPLinkAttribute(0x00000106, IDPH, I);
						try
						{
							this.SetAttributeValue(OStorage, OldCertInd, "Link", I, this.AttributeValueAsByteArray(Attrib));
							OldAttribs.Add(this.StorageAttributeName("Link", I));
						}
						finally
						{
							object TempObj11 = Attrib;
							SBUtils.__Global.FreeAndNil(ref TempObj11);
							Attrib = (TElKMIPAttribute)TempObj11;
						}
						// Saving the names list persists both the new link entry and the removal
						// of Name entries from the old object.
						this.SaveAttributeNames(OStorage, OldCertInd, OldAttribs);
					}
					finally
					{
						object TempObj12 = OldAttribs;
						SBUtils.__Global.FreeAndNil(ref TempObj12);
						OldAttribs = (TElStringList)TempObj12;
					}
					// On the key object, only the first link of type 0x101 is redirected to the
					// new certificate, and the break ends the scan once it is rewritten.
					OldAttribs = this.GetAttributeNames(KeyStorage, KeyInd);
					try
					{
						for (int i = 0, stop27 = OldAttribs.Count - 1; i <= stop27; i++)
						{
							StorageName = this.KMIPAttributeName(OldAttribs[i], ref indx);
							if (SBStrUtils.__Global.StringEquals(StorageName, "Link"))
							{
								Attrib = this.AttributeFromByteArray(StorageName, this.GetAttributeValue(KeyStorage, KeyInd, StorageName, indx), indx);
								if (Attrib != null)
								{
									{
										try
										{
											if (((TElKMIPLinkAttribute)Attrib).LinkType == 0x00000101)
											{
												((TElKMIPLinkAttribute)Attrib).ObjectIdentifier = IDPH;
												this.SetAttributeValue(KeyStorage, KeyInd, StorageName, indx, this.AttributeValueAsByteArray(Attrib));
												break;
											}
										}
										finally
										{
											object TempObj15 = Attrib;
											SBUtils.__Global.FreeAndNil(ref TempObj15);
											Attrib = (TElKMIPAttribute)TempObj15;
										}
									}
									;
								}
							}
						}
					}
					finally
					{
						object TempObj16 = OldAttribs;
						SBUtils.__Global.FreeAndNil(ref TempObj16);
						OldAttribs = (TElStringList)TempObj16;
					}
					// The new certificate's attributes are written to storage 0. Only when that
					// succeeds is the ReCertify reply sent and Success set.
					if (this.SaveAtributes(0, NewCertInd, TemplateAttr))
					{
						this.ReCertify(0, IDPH, TemplateAttr, RequestOperation.UniqueID, null, null);
						Success = true;
					}
					else
					{
						this.FailureResponse(RequestOperation.Operation, 0x0100, "Error saving data", RequestOperation.UniqueID, null);
					}
				}
				finally
				{
					object TempObj17 = TemplateAttr;
					SBUtils.__Global.FreeAndNil(ref TempObj17);
					TemplateAttr = (TElKMIPTemplateAttribute)TempObj17;
				}
			}
			finally
			{
				object TempObj18 = Cert;
				SBUtils.__Global.FreeAndNil(ref TempObj18);
				Cert = (TElX509CertificateEx)TempObj18;
			}
		}
	}
}
