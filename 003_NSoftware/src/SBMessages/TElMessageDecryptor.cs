/*
 * Decrypts PKCS#7/CMS messages from byte arrays or streams: enveloped and authenticated-enveloped
 * data through a recipient certificate found in a certificate storage, and encrypted data through
 * a symmetric key the caller passes in. Each Decrypt call first resets the per-message state:
 * originator certificates, CRLs, attributes and the used-certificate index. It then loads the
 * message and checks its content type, and for enveloped kinds it records recipient identifiers
 * and originator info. Next it steps an index through FindRecipientCertificate, DecryptKey and
 * ImportEncryptedSymmetricKey until one of them yields a content key, and hands that key to
 * DecryptContent. Results are integer codes, with 0 meaning success; once a message object exists
 * it is freed before the call returns.
 */
using System;
using System.IO;
namespace SBMessages {
    [SBTypes.PopulateAsyncMethods(true)]
    public partial class TElMessageDecryptor :  TElMessageProcessor {
        /// <summary>
        /// Result codes returned by the Decrypt overloads, where 0 means success.
        /// PKCS7_LOAD_E_NO_DATA is only compared against the loader's return value; the two
        /// byte-array overloads translate it into SB_PKCS7_E_NO_DATA, while the stream overloads
        /// report any load failure as SB_PKCS7_E_DECODE_FAILED.
        /// </summary>
        private const int PKCS7_E_MESSAGE_INCOMPLETE = 8238;
        private const int PKCS7_LOAD_E_NO_DATA = 7715;
        private const int SB_PKCS7_E_INVALID_STRUCTURE = 8193;
        private const int SB_PKCS7_E_CERT_REQUIRED = 8194;
        private const int SB_PKCS7_E_CERT_KEY_REQUIRED = 8195;
        private const int SB_PKCS7_E_BUFFER_TOO_SMALL = 8196;
        private const int SB_PKCS7_E_CRYPTO_ERROR = 8197;
        private const int SB_PKCS7_E_DECODE_FAILED = 8198;
        private const int SB_PKCS7_E_NO_DATA = 8231;
        /// <summary>
        /// Algorithm value that makes ExtractAEADKeyParameters expect a lone OCTET STRING nonce
        /// instead of the nonce-plus-length sequence.
        /// </summary>
        private const int GOST_AEAD_SEQ_ALGORITHM = 29953;
        /// <summary>
        /// ASN.1 universal tag numbers, passed to CheckType when validating content-encryption
        /// parameters.
        /// </summary>
        private const byte SB_ASN1_INTEGER = 2;
        private const byte SB_ASN1_OCTETSTRING = 4;
        private const byte SB_ASN1_OBJECT = 6;

        /// <summary>
        /// Searched for recipient certificates. The caller sets it; Destroy only drops the
        /// reference and never frees the storage.
        /// </summary>
        private SBCustomCertStorage.TElCustomCertStorage FCertStorage;
        private int FAlgorithm;
        private int FBitsInKey;
        /// <summary>
        /// Set to -1 at the start of each message-loading Decrypt and set to the loop index only on
        /// success. In local mode that index is a position in the certificate storage; in remote
        /// mode it is a position in the recipient list.
        /// </summary>
        private int FUsedCertificate;
        /// <summary>
        /// Owns the TElPKCS7Issuer copies made by ExtractRecipientIDs. They must be released
        /// through ClearCertIDs before the list is cleared or dropped.
        /// </summary>
        private SBLists.ArrayList FCertIDs;
        private TSBCertIDsEvent FOnCertIDs;
        /// <summary>
        /// Only bit value 1 is tested, by the enveloped-data buffer overload, to load input that
        /// has no outer ContentInfo.
        /// </summary>
        private short FDecryptionOptions;
        /// <summary>
        /// These four collections are filled by ExtractOtherInfo and emptied at the start of each
        /// Decrypt. The properties hand out the same objects, so their contents change with the
        /// next call.
        /// </summary>
        private SBCustomCertStorage.TElMemoryCertStorage FOriginatorCertificates;
        private SBCRLStorage.TElMemoryCRLStorage FOriginatorCRLs;
        private SBPKCS7Utils.TElPKCS7Attributes FAuthAttributes;
        private SBPKCS7Utils.TElPKCS7Attributes FUnprotectedAttributes;
        /// <summary>
        /// Looks up the last byte of Id in the RC2 table; a one-byte Id therefore uses Id[0], and a
        /// null or empty Id uses entry 0. Example: Id = {0x02, 0x3A} reads
        /// RC2Identifiers2KeyLength[0x3A]. No range check is done here, so the table must cover the
        /// byte value used.
        /// </summary>
        protected uint GetRC2KeyLengthByIdentifier(byte[] Id)
        {
            int IdLen = (Id==null?0:Id.Length);
            if (IdLen > 1)
                return __Global.RC2Identifiers2KeyLength[Id[IdLen - 1]];
            else
            {
                if (IdLen == 1)
                    return __Global.RC2Identifiers2KeyLength[Id[0]];
                else
                    return __Global.RC2Identifiers2KeyLength[0];
            }
        }

        /// <summary>
        /// Frees every stored issuer before clearing the list, because the list only holds
        /// references and Clear alone would not release them.
        /// </summary>
        protected void ClearCertIDs()
        {
            {
                
				// Loop pattern used throughout this file: the end bound is Count - 1, the body is
				// skipped when that bound is below 0 (an empty list), and otherwise the bound is
				// raised by one and the loop runs until i equals it. This visits indices
				// 0..Count-1 exactly once each.
				int tmp44 = FCertIDs.Count - 1;
				int i = 0;
				if (i <= tmp44) 
				{
					tmp44++;
					do {
                    (FCertIDs[i] as SBPKCS7Utils.TElPKCS7Issuer).Free(); i++;
				} while (i != tmp44);
				}
			}
            FCertIDs.Clear();
        }
        /// <summary>
        /// Returns a certificate for decrypting the message, or null, and reports through Recipient
        /// and CertIndex what matched. In local mode it looks for a storage certificate that has a
        /// private key and matches any recipient's issuer, starting the storage scan at CertIndex
        /// so a caller can resume past a failed certificate. In remote mode CertIndex selects a
        /// recipient directly, and the certificate is only looked up by issuer.
        /// </summary>
        protected SBX509.TElX509Certificate FindRecipientCertificate(SBPKCS7.TElPKCS7Message Msg, ref SBPKCS7.TElPKCS7Recipient Recipient, ref int CertIndex)
        {
            int j;
            int i;
            SBX509.TElX509Certificate Result = null;
            // In local mode the outer loop goes over recipients and the inner loop over storage
            // entries from CertIndex upward. Example: CertIndex = 2 with two recipients checks
            // storage entries 2..Count-1 against recipient 0, then the same entries against
            // recipient 1.
            if (!FRemoteDecryption)
            {
				if ( Msg.ContentType == SBPKCS7.TSBPKCS7ContentType.ctEnvelopedData )
                {
					int tmp46 = Msg.EnvelopedData.RecipientCount - 1;
					i = 0;
					if (i <= tmp46) 
					{
						tmp46++;
						do {
							int tmp47 = FCertStorage.Count - 1;
							// The inner scan restarts at CertIndex for each recipient, not at 0.
							// Entries below CertIndex are never looked at again in this call.
							j = CertIndex;
							if (j <= tmp47) 
							{
								tmp47++;
								do {
									// A certificate counts only if its private key is present; a
									// certificate that matches the issuer but has no key is
									// skipped.
									if (FCertStorage[j].PrivateKeyExists && __Global.CertCorrespondsToIssuer(FCertStorage[j], Msg.EnvelopedData[i].Issuer))
									{
										Result = FCertStorage[j];
										Recipient = Msg.EnvelopedData[i];
										// Returning the storage index lets Decrypt increment it
										// and resume the search after a key attempt fails.
										CertIndex = j;
										return Result;
									}
									j++;
								} while (j != tmp47);
							}
							i++;
						} while (i != tmp46);
					}
                }
                
                // AuthEnvelopedData is searched exactly like EnvelopedData, with recipients read
                // from that part of the message.
                if ( Msg.ContentType == SBPKCS7.TSBPKCS7ContentType.ctAuthEnvelopedData )
                {
					int tmp48 = Msg.AuthEnvelopedData.RecipientCount - 1;
					i = 0;
					if (i <= tmp48) 
					{
						tmp48++;
						do {
							int tmp49 = FCertStorage.Count - 1;
							j = CertIndex;
							if (j <= tmp49) 
							{
								tmp49++;
								do {
									if (FCertStorage[j].PrivateKeyExists && __Global.CertCorrespondsToIssuer(FCertStorage[j], Msg.AuthEnvelopedData[i].Issuer))
									{
										Result = FCertStorage[j];
										Recipient = Msg.AuthEnvelopedData[i];
										CertIndex = j;
										return Result;
									}
									j++;
								} while (j != tmp49);
							}
							i++;
						} while (i != tmp48);
					}
                }
			}
            else
            {
				if ( Msg.ContentType == SBPKCS7.TSBPKCS7ContentType.ctEnvelopedData )
                {
					// Remote mode signals that the recipients are used up by setting CertIndex to
					// -1. The stream Decrypt overload checks for this to end its loop.
					if (CertIndex >= Msg.EnvelopedData.RecipientCount)
                    {
                        CertIndex = -1;
                        return Result;
                    }
                    // Recipient is set even when no storage certificate matches below, so a null
                    // result in remote mode still names the recipient at CertIndex.
                    Recipient = Msg.EnvelopedData[CertIndex];
                    
					int tmp53 = FCertStorage.Count - 1;
					i = 0;
					if (i <= tmp53) 
					{
						tmp53++;
						do {
							// There is no private-key check here, unlike local mode; a matching
							// certificate is returned even without a key.
							if (__Global.CertCorrespondsToIssuer(FCertStorage[i], Recipient.Issuer))
							{
								Result = FCertStorage[i];
								return Result;
							}
							i++;
						} while (i != tmp53);
					}
                }
                
                if ( Msg.ContentType == SBPKCS7.TSBPKCS7ContentType.ctAuthEnvelopedData )
                {
					if (CertIndex >= Msg.AuthEnvelopedData.RecipientCount)
                    {
                        CertIndex = -1;
                        return Result;
                    }
                    Recipient = Msg.AuthEnvelopedData[CertIndex];
                    
					int tmp56 = FCertStorage.Count - 1;
					i = 0;
					if (i <= tmp56) 
					{
						tmp56++;
						do {
							if (__Global.CertCorrespondsToIssuer(FCertStorage[i], Recipient.Issuer))
							{
								Result = FCertStorage[i];
								return Result;
							}
							i++;
						} while (i != tmp56);
					}
                }
            }
            // Null when the content type is neither enveloped kind, when no certificate matches,
            // or when the storage is empty.
            return Result;
        }

        /// <summary>
        /// Rebuilds FCertIDs with one issuer/serial copy per recipient, then raises OnCertIDs with
        /// the list. The copies are owned by this object, so they stay valid after Decrypt frees
        /// the message; a handler can use them to find or prepare certificates before the search
        /// starts.
        /// </summary>
        protected void ExtractRecipientIDs(SBPKCS7.TElPKCS7Message Msg)
        {
            // Frees identifiers left over from a previous message, so the list only describes the
            // current one.
            this.ClearCertIDs();
            
			int j;
            if ( Msg.ContentType == SBPKCS7.TSBPKCS7ContentType.ctEnvelopedData )
            {
				int tmp58 = Msg.EnvelopedData.RecipientCount - 1;
				int i = 0;
				if (i <= tmp58) 
				{
					tmp58++;
					do {
						// Each element of the issuer name is copied field by field: OIDs and
						// values are cloned, and tags and groups are assigned. This keeps the copy
						// independent of the message's arrays.
						SBPKCS7Utils.TElPKCS7Issuer Issuer = new TElPKCS7FakedIssuer();
						Issuer.SerialNumber = Msg.EnvelopedData[i].Issuer.SerialNumber;
						// The element count is set first so that the indexed setters below have
						// slots to write into.
						Issuer.Issuer.Count = Msg.EnvelopedData[i].Issuer.Issuer.Count;
						
						int tmp59 = Msg.EnvelopedData[i].Issuer.Issuer.Count - 1;
						j = 0;
						if (j <= tmp59) 
						{
							tmp59++;
							do {
								Issuer.Issuer.set_OIDs(j, SBUtils.__Global.CloneArray(Msg.EnvelopedData[i].Issuer.Issuer.get_OIDs(j)));
								Issuer.Issuer[j] = SBUtils.__Global.CloneArray(Msg.EnvelopedData[i].Issuer.Issuer[j]);
								Issuer.Issuer.set_Tags(j, Msg.EnvelopedData[i].Issuer.Issuer.get_Tags(j));
								Issuer.Issuer.set_Groups(j, Msg.EnvelopedData[i].Issuer.Issuer.get_Groups(j));
								j++;
							} while (j != tmp59);
						}
						FCertIDs.Add(Issuer);
						i++;
					} while (i != tmp58);
				}
            }
            
            if ( Msg.ContentType == SBPKCS7.TSBPKCS7ContentType.ctAuthEnvelopedData )
            {
				int tmp60 = Msg.AuthEnvelopedData.RecipientCount - 1;
				int i = 0;
				if (i <= tmp60) 
				{
					tmp60++;
					do {
						SBPKCS7Utils.TElPKCS7Issuer Issuer = new TElPKCS7FakedIssuer();
						Issuer.SerialNumber = Msg.AuthEnvelopedData[i].Issuer.SerialNumber;
						Issuer.Issuer.Count = Msg.AuthEnvelopedData[i].Issuer.Issuer.Count;
						
						int tmp61 = Msg.AuthEnvelopedData[i].Issuer.Issuer.Count - 1;
						j = 0;
						if (j <= tmp61) 
						{
							tmp61++;
							do {
								Issuer.Issuer.set_OIDs(j, SBUtils.__Global.CloneArray(Msg.AuthEnvelopedData[i].Issuer.Issuer.get_OIDs(j)));
								Issuer.Issuer[j] = SBUtils.__Global.CloneArray(Msg.AuthEnvelopedData[i].Issuer.Issuer[j]);
								Issuer.Issuer.set_Tags(j, Msg.AuthEnvelopedData[i].Issuer.Issuer.get_Tags(j));
								Issuer.Issuer.set_Groups(j, Msg.AuthEnvelopedData[i].Issuer.Issuer.get_Groups(j));
								j++;
							} while (j != tmp61);
						}
						FCertIDs.Add(Issuer);
						i++;
					} while (i != tmp60);
				}
            }
            // The event receives the live FCertIDs list, not a copy.
            if (FOnCertIDs != null)
                FOnCertIDs(this,FCertIDs);
        }

        /// <summary>
        /// Appends originator certificates and CRLs from the message into this object's storages
        /// and copies its attributes. It relies on Decrypt having emptied those collections
        /// beforehand; otherwise entries would build up across messages.
        /// </summary>
        protected void ExtractOtherInfo(SBPKCS7.TElPKCS7Message Msg)
        {
			int i;
            if ( Msg.ContentType == SBPKCS7.TSBPKCS7ContentType.ctEnvelopedData )
            {
				int tmp63 = Msg.EnvelopedData.OriginatorCertificates.Count - 1;
				i = 0;
				if (i <= tmp63) 
				{
					tmp63++;
					do {
						FOriginatorCertificates.Add(Msg.EnvelopedData.OriginatorCertificates[i],true);
						i++;
					} while (i != tmp63);
				}
				
				int tmp64 = Msg.EnvelopedData.OriginatorCRLs.Count - 1;
				i = 0;
				if (i <= tmp64) 
				{
					tmp64++;
					do {
						FOriginatorCRLs.Add(Msg.EnvelopedData.OriginatorCRLs[i]);
						i++;
					} while (i != tmp64);
				}
                // For EnvelopedData only unprotected attributes exist. FAuthAttributes stays empty
                // because Decrypt reset its Count to 0.
                Msg.EnvelopedData.UnprotectedAttributes.Copy(FUnprotectedAttributes);
            }
            
            if ( Msg.ContentType == SBPKCS7.TSBPKCS7ContentType.ctAuthEnvelopedData )
            {
				int tmp65 = Msg.AuthEnvelopedData.OriginatorCertificates.Count - 1;
				i = 0;
				if (i <= tmp65) 
				{
					tmp65++;
					do {
						FOriginatorCertificates.Add(Msg.AuthEnvelopedData.OriginatorCertificates[i],true);
						i++;
					} while (i != tmp65);
				}
				
				int tmp66 = Msg.AuthEnvelopedData.OriginatorCRLs.Count - 1;
				i = 0;
				if (i <= tmp66) 
				{
					tmp66++;
					do {
						FOriginatorCRLs.Add(Msg.AuthEnvelopedData.OriginatorCRLs[i]);
						i++;
					} while (i != tmp66);
				}
                // AuthEnvelopedData supplies both authenticated and unauthenticated attributes.
                // The unauthenticated ones go into the same object that UnprotectedAttributes
                // exposes.
                Msg.AuthEnvelopedData.AuthenticatedAttributes.Copy(FAuthAttributes);
                Msg.AuthEnvelopedData.UnauthenticatedAttributes.Copy(FUnprotectedAttributes);
            }
        }

        /// <summary>
        /// Progress callback that replaces the sender with this decryptor and forwards to
        /// FOnProgress. Cancel is reset to false first, so with no handler attached the operation
        /// continues.
        /// </summary>
        protected void DecryptProgressFunc(object Sender, long Total, long Current,
            ref bool Cancel)
        {
            Cancel = false;
            if (FOnProgress != null)
                FOnProgress(this,Total,Current,ref Cancel);
        }
        /// <summary>
        /// Parses the content-encryption algorithm parameters as one constructed element holding
        /// exactly an OCTET STRING (the IV) followed by an OBJECT IDENTIFIER (the parameter set).
        /// It returns true and fills both outputs only when that layout matches exactly; on any
        /// mismatch the outputs are left untouched.
        /// </summary>
        protected bool ExtractGOSTKeyParameters(SBPKCS7.TElPKCS7EncryptedContent Content,ref byte[] ParamSet, ref byte[] IV)
        {
            SBASN1Tree.TElASN1ConstrainedTag Tag = null , Tag1;
            bool Result = false;
            Tag = SBASN1Tree.TElASN1ConstrainedTag.CreateInstance();
            try
            {
                // A buffer that fails to parse is treated as a plain false, not as an exception.
                if (!Tag.LoadFromBuffer(Content.ContentEncryptionAlgorithmParams))
                    return Result;
                // Exactly one top-level element is required, and it must be constructed.
                if (Tag.Count != 1 || !(Tag.GetField(0).IsConstrained))
                    return Result;
                Tag1 = ((SBASN1Tree.TElASN1ConstrainedTag)(Tag.GetField(0)));
                // Both the count and the order are checked: a sequence with extra fields, or with
                // IV and OID swapped, is rejected.
                if (Tag1.Count != 2 || !(Tag1.GetField(0).CheckType(SB_ASN1_OCTETSTRING,false)) ||
                    !(Tag1.GetField(1).CheckType(SB_ASN1_OBJECT,false)))
                    return Result;
                IV = ((SBASN1Tree.TElASN1SimpleTag)(Tag1.GetField(0))).Content;
                ParamSet = ((SBASN1Tree.TElASN1SimpleTag)(Tag1.GetField(1))).Content;
                Result = true;
                return Result;
            }
            finally
            {
                // The parsed tree is freed here on every path, including the early returns above.
                object tmp154 = Tag; SBUtils.__Global.FreeAndNil(ref tmp154); Tag = (SBASN1Tree.TElASN1ConstrainedTag)tmp154;
            }
        }

        /// <summary>
        /// Reads the AEAD nonce from the content-encryption parameters and checks that the MAC
        /// length fits the algorithm. Nonce may already be assigned when false is returned, because
        /// the GOST branch stores it before checking the MAC length.
        /// </summary>
        protected bool ExtractAEADKeyParameters(SBPKCS7.TElPKCS7EncryptedContent Content, int Algorithm, byte[] Mac, ref byte[] Nonce)
        {
            SBASN1Tree.TElASN1ConstrainedTag Tag = null , Tag1;
            SBASN1Tree.TElASN1SimpleTag Tag2;
            byte[] Content1;
            bool Result = false;
            Tag = SBASN1Tree.TElASN1ConstrainedTag.CreateInstance();
            try
            {
                if (!Tag.LoadFromBuffer(Content.ContentEncryptionAlgorithmParams))
                    return Result;
                // For GOST_AEAD_SEQ_ALGORITHM the parameters are a lone OCTET STRING nonce, and
                // the MAC must be exactly 16 bytes.
                if (Algorithm == GOST_AEAD_SEQ_ALGORITHM)
                {
                    if (Tag.Count != 1 || !(Tag.GetField(0).CheckType(SB_ASN1_OCTETSTRING, false)))
                        return Result;
                    Tag2 = ((SBASN1Tree.TElASN1SimpleTag)(Tag.GetField(0)));
                    Nonce = Tag2.Content;
                    if ((Mac==null?0:Mac.Length) != 16)
                        return Result;
                    Result = true;
                }
                else
                {
                    // For all other algorithms the parameters are one constructed element holding
                    // an OCTET STRING nonce and an INTEGER that gives the MAC length.
                    if (Tag.Count != 1 || !(Tag.GetField(0).IsConstrained))
                        return Result;
                    Tag1 = ((SBASN1Tree.TElASN1ConstrainedTag)(Tag.GetField(0)));
                    if (Tag1.Count != 2 || !(Tag1.GetField(0).CheckType(SB_ASN1_OCTETSTRING, false)) ||
                        !(Tag1.GetField(1).CheckType(SB_ASN1_INTEGER, false)))
                        return Result;
                    Nonce = ((SBASN1Tree.TElASN1SimpleTag)(Tag1.GetField(0))).Content;
                    Content1 = ((SBASN1Tree.TElASN1SimpleTag)(Tag1.GetField(1))).Content;
                    // The INTEGER must be encoded in a single byte equal to the actual MAC length.
                    // Example: a 16-byte Mac with INTEGER content {0x10} passes; a 12-byte Mac
                    // with the same INTEGER fails.
                    if ((Content1==null?0:Content1.Length) != 1 || Content1[0] != (Mac==null?0:Mac.Length))
                        return Result;
                    // MAC lengths outside 12..16 bytes are rejected even when the encoded length
                    // agrees.
                    if ((Mac==null?0:Mac.Length) < 12 || (Mac==null?0:Mac.Length) > 16)
                        return Result;
                    Result = true;
                }
                return Result;
            }
            finally
            {
                object tmp155 = Tag; SBUtils.__Global.FreeAndNil(ref tmp155); Tag = (SBASN1Tree.TElASN1ConstrainedTag)tmp155;
            }
        }

        /// <summary>
        /// Stores the reference as given; the storage is not copied, so later changes to it affect
        /// the next Decrypt.
        /// </summary>
        protected void SetCertStorage(SBCustomCertStorage.TElCustomCertStorage Value)
        {
            FCertStorage = Value;
        }
        /// <summary>
        /// Number of recipient identifiers taken from the last enveloped message. The EncryptedData
        /// overloads leave it at 0 because they call ClearCertIDs.
        /// </summary>
        protected int GetCertIDCount()
        {
            int Result = FCertIDs.Count;
            return Result;
        }
        protected int GetUsedCertificate()
        {
            int Result = FUsedCertificate;
            return Result;
        }
        /// <summary>
        /// Returns null for an out-of-range index instead of throwing. The returned issuer stays
        /// owned by this object and is freed on the next message or on Destroy.
        /// </summary>
        public SBPKCS7Utils.TElPKCS7Issuer GetCertIDs(int Index)
        {
            SBPKCS7Utils.TElPKCS7Issuer Result;
            if (Index >= 0 && Index < FCertIDs.Count)
                Result = FCertIDs[Index] as SBPKCS7Utils.TElPKCS7Issuer;
            else
                Result = null;
            return Result;
        }
        
        /// <summary>
        /// Creates the owned collections. FAlgorithm starts at 0xffff, and remote decryption and
        /// all DecryptionOptions bits start off.
        /// </summary>
        public TElMessageDecryptor(SBBaseClasses.Component AOwner) : base() {
            FAlgorithm = 0xffff;
            FCertIDs = new SBLists.ArrayList();
            fxg = false;
            FErrorInfo = "";
            FDecryptionOptions = 0;
            FOriginatorCertificates =  new SBCustomCertStorage.TElMemoryCertStorage(null);
            FOriginatorCRLs = new SBCRLStorage.TElMemoryCRLStorage();
            FAuthAttributes = new SBPKCS7Utils.TElPKCS7Attributes();
            FUnprotectedAttributes = new SBPKCS7Utils.TElPKCS7Attributes();
            FRemoteDecryption = false;
        }

        public  TElMessageDecryptor() : this(null) { }

        /// <summary>
        /// Releases the owned lists, storages and attribute sets; the issuer objects inside
        /// FCertIDs are freed first by ClearCertIDs.
        /// </summary>
        public override void  Destroy()
        {
            this.ClearCertIDs();
            {
                object tmp10 = FCertIDs; SBUtils.__Global.FreeAndNil(ref tmp10); FCertIDs = (SBLists.ArrayList)tmp10;
            }
            {
                object tmp11 = FOriginatorCertificates; SBUtils.__Global.FreeAndNil(ref tmp11); FOriginatorCertificates = (SBCustomCertStorage.TElMemoryCertStorage)tmp11;
            }
            {
                object tmp12 = FOriginatorCRLs; SBUtils.__Global.FreeAndNil(ref tmp12); FOriginatorCRLs = (SBCRLStorage.TElMemoryCRLStorage)tmp12;
            }
            {
                object tmp13 = FAuthAttributes; SBUtils.__Global.FreeAndNil(ref tmp13); FAuthAttributes = (SBPKCS7Utils.TElPKCS7Attributes)tmp13;
            }
            {
                object tmp14 = FUnprotectedAttributes; SBUtils.__Global.FreeAndNil(ref tmp14); FUnprotectedAttributes = (SBPKCS7Utils.TElPKCS7Attributes)tmp14;
            }
            // The certificate storage belongs to the caller, so only the reference is dropped.
            FCertStorage = null;
            base.Destroy();
        }

        /// <summary>
        /// Decrypts an enveloped or authenticated-enveloped message held in InBuffer into
        /// OutBuffer. OutSize works as both input and output: when it is smaller than the input (or
        /// than the encrypted content), it is set to the needed size and
        /// SB_PKCS7_E_BUFFER_TOO_SMALL is returned. Recipient certificates come from CertStorage;
        /// on success UsedCertificate is set to the index where the search stopped.
        /// </summary>
        public int Decrypt(byte[] InBuffer,ref byte[] OutBuffer,ref int OutSize)
        {
            SBPKCS7.TElPKCS7Message Message;
            SBX509.TElX509Certificate Certificate;
            SBPKCS7.TElPKCS7Recipient Recipient = null;
            byte[] Key = null;


            SBUtils.__Global.CheckLicenseKey();
            if (SBUtils.__Global.GetTimeLen() != 1) { __Global.TickCounter(); }
            // With RemoteDecryption on but no OnRemoteDecrypt handler, this returns before any
            // state is reset, so properties still show the previous message's data.
            if (FRemoteDecryption && !(FOnRemoteDecrypt != null))
            {
                int tmp1 = PKCS7_E_MESSAGE_INCOMPLETE;
                return tmp1;
            }
            // Seeds the random generator with an empty array before any cryptographic work.
            SBRandom.__Global.SBRndSeed(SBUtils.__Global.EmptyArray());
            Message = new SBPKCS7.TElPKCS7Message();
            // Per-message state is reset before loading, so a failure later in this call leaves
            // empty collections and UsedCertificate at -1.
            FUsedCertificate = -1;
            int index = -1;
            FErrorInfo = "";
            FOriginatorCertificates.Clear();
            FOriginatorCRLs.Clear();
            FAuthAttributes.Count = 0;
            FUnprotectedAttributes.Count = 0;
            Recipient = null;
            SBSymmetricCrypto.TElSymmetricKeyMaterial SymKey = null;
            // With bit value 1 set, the loader is told there is no outer ContentInfo and the
            // content type is fixed beforehand as EnvelopedData.
            if ((1 & DecryptionOptions) == 1)
            {
                Message.NoOuterContentInfo = true;
                Message.ContentType = SBPKCS7.TSBPKCS7ContentType.ctEnvelopedData;
            }
            
			int tmp3;
			// Any non-zero load result frees the message. A no-data result maps to
			// SB_PKCS7_E_NO_DATA; every other failure maps to SB_PKCS7_E_DECODE_FAILED.
			int tmp4 = Message.LoadFromBuffer(InBuffer);
			if (tmp4 != 0) 
			{
                object tmp158 = Message; SBUtils.__Global.FreeAndNil(ref tmp158); Message = (SBPKCS7.TElPKCS7Message)tmp158;
                if (tmp4 == PKCS7_LOAD_E_NO_DATA)
                    tmp3 = SB_PKCS7_E_NO_DATA;
                else
						tmp3 = SB_PKCS7_E_DECODE_FAILED;
                return tmp3;
            }
            
			// Only EnvelopedData and AuthEnvelopedData are accepted here; EncryptedData is handled
			// by the overloads that take a Key.
			if ( ((Message.ContentType) != (SBPKCS7.TSBPKCS7ContentType.ctEnvelopedData)) && ((Message.ContentType) != (SBPKCS7.TSBPKCS7ContentType.ctAuthEnvelopedData)) )
            {
				tmp3 = SB_PKCS7_E_INVALID_STRUCTURE;
				object tmp69 = Message; SBUtils.__Global.FreeAndNil(ref tmp69); Message = (SBPKCS7.TElPKCS7Message)tmp69;
                return tmp3;
            }
            
            byte[] Mac = SBUtils.__Global.EmptyArray(); 
            byte[] AuthAttributesPlain = SBUtils.__Global.EmptyArray();
            SBPKCS7.TElPKCS7EncryptedContent Content;
            // For AuthEnvelopedData the MAC, and the authenticated attributes in their encoded
            // form when there are any, are passed to DecryptContent for verification. For
            // EnvelopedData both stay empty.
            if ((Message.ContentType) == (SBPKCS7.TSBPKCS7ContentType.ctAuthEnvelopedData))
            {
                 Content = Message.AuthEnvelopedData.AuthEncryptedContent;
                Mac = Message.AuthEnvelopedData.Mac;
                if ((Message.AuthEnvelopedData.AuthenticatedAttributes.Count) > 0)
                    AuthAttributesPlain = Message.AuthEnvelopedData.AuthenticatedAttributesPlain;
            }
            else
            {
                 Content = Message.EnvelopedData.EncryptedContent;
                Mac = SBUtils.__Global.EmptyArray() ;
            }

            // The output must be at least as large as the whole input. Example: a 2048-byte
            // message with OutSize 1000 sets OutSize to 2048 and returns
            // SB_PKCS7_E_BUFFER_TOO_SMALL.
            if ((OutSize) < (InBuffer==null?0:InBuffer.Length))
            {
                OutSize = (InBuffer==null?0:InBuffer.Length);
				tmp3 = SB_PKCS7_E_BUFFER_TOO_SMALL;
				object tmp70 = Message; SBUtils.__Global.FreeAndNil(ref tmp70); Message = (SBPKCS7.TElPKCS7Message)tmp70;
                return tmp3;
            }
            
			// Recipient IDs and originator info are collected before the storage check, so
			// OnCertIDs fires and the properties are filled even when decryption then fails for
			// lack of a storage.
			this.ExtractRecipientIDs(Message);
            this.ExtractOtherInfo(Message);
            
			if (FCertStorage == null)
            {
				tmp3 = SB_PKCS7_E_CERT_REQUIRED;
				object tmp71 = Message; SBUtils.__Global.FreeAndNil(ref tmp71); Message = (SBPKCS7.TElPKCS7Message)tmp71;
                return tmp3;
            }
            
            // The search index starts at 0 and is passed by reference, so FindRecipientCertificate
            // moves it to the matched certificate and a failed attempt resumes one past it.
            index = 0;
            bool Succeeded = false;
            do
            {
                // A null result ends the call with SB_PKCS7_E_CERT_REQUIRED. This also happens
                // after earlier certificates failed and no later one matches.
                Certificate = this.FindRecipientCertificate(Message, ref Recipient, ref index);
                if (Certificate == null)
                {
					tmp3 = SB_PKCS7_E_CERT_REQUIRED;
					object tmp72 = Message; SBUtils.__Global.FreeAndNil(ref tmp72); Message = (SBPKCS7.TElPKCS7Message)tmp72;
					return tmp3;
                }
				
				int tmp73;
				// This check runs on every pass before any key work. When it fails, OutSize is set
				// to the encrypted-content length.
				if ((OutSize) < (Content.EncryptedContent==null?0:Content.EncryptedContent.Length))
                {
                    OutSize = (Content.EncryptedContent==null?0:Content.EncryptedContent.Length);
					tmp73 = SB_PKCS7_E_BUFFER_TOO_SMALL;
					object tmp75 = Message; SBUtils.__Global.FreeAndNil(ref tmp75); Message = (SBPKCS7.TElPKCS7Message)tmp75;
					return tmp73;
                }
                // DecryptKey is tried first and yields raw key bytes in Key. If it fails, the same
                // certificate gets a second chance through ImportEncryptedSymmetricKey, which
                // fills SymKey instead.
                if (!(this.DecryptKey(Certificate,Recipient,ref Key)))
                {
					bool tmp77 = this.ImportEncryptedSymmetricKey(Certificate, Recipient, Content, ref SymKey);
                    if (!tmp77)
                    {
                        // Only a certificate that failed both ways moves the index on, so the next
                        // search begins with the following storage entry.
                        index++;
                    }

                    else
                        Succeeded = true;
                    // The loop ends on success or once the index passes the end of the storage.
                    // Example: with 3 certificates where entry 2 fails, index becomes 3 and the
                    // loop stops, which leads to SB_PKCS7_E_CERT_KEY_REQUIRED.
                    if (Succeeded || index >= FCertStorage.Count)
                        break;
                }
                else
                {
                    Succeeded = true;
                    break;
                }
            }
            while (true);
            if (!Succeeded)
            {
				tmp3 = SB_PKCS7_E_CERT_KEY_REQUIRED;
				object tmp78 = Message; SBUtils.__Global.FreeAndNil(ref tmp78); Message = (SBPKCS7.TElPKCS7Message)tmp78;
                return tmp3;
            }

            // Exactly one of Key or SymKey carries the content key, depending on which step
            // succeeded. DecryptContent writes into OutBuffer and updates OutSize.
            bool tmp79 = this.DecryptContent(Content, AuthAttributesPlain, Key, SymKey, Mac, ref OutBuffer, ref OutSize, null);
            
			// The key material is freed whether or not content decryption succeeded.
			if (SymKey != null)
                {                     object tmp186 = SymKey; SBUtils.__Global.FreeAndNil(ref tmp186); SymKey = (SBSymmetricCrypto.TElSymmetricKeyMaterial)tmp186; }
            if (!tmp79)
            {
				tmp3 = SB_PKCS7_E_CRYPTO_ERROR;
				object tmp80 = Message; SBUtils.__Global.FreeAndNil(ref tmp80); Message = (SBPKCS7.TElPKCS7Message)tmp80;
                return tmp3;
            }
            object tmp81 = Message; SBUtils.__Global.FreeAndNil(ref tmp81); Message = (SBPKCS7.TElPKCS7Message)tmp81;
            // UsedCertificate is only set after decryption succeeds, so it stays -1 on every error
            // path.
            FUsedCertificate = index;
			tmp3 = 0;
            
            return tmp3;
        }
        
        /// <summary>
        /// Works on slices: it copies InSize bytes from InStartIndex, decrypts into a scratch
        /// buffer of OutSize bytes, and copies OutSize result bytes to OutBuffer at OutStartIndex
        /// only on success. On SB_PKCS7_E_BUFFER_TOO_SMALL, OutSize holds the needed size and
        /// nothing is copied.
        /// </summary>
        public int Decrypt(byte[] InBuffer,int InStartIndex,int InSize,byte[] OutBuffer,int OutStartIndex,
            ref int OutSize)
        {
            byte[] InBuf; 
            byte[] OutBuf = null;
            int result;
            InBuf = SBUtils.__Global.CloneArray(InBuffer,InStartIndex,InSize);
            try
            {
                // The scratch buffer is sized from the caller's OutSize, which becomes the
                // capacity the inner Decrypt checks against.
                SBUtils.__Global.SetLength(ref OutBuf,OutSize);
                result = this.Decrypt(InBuf,ref OutBuf,ref OutSize);
                if (result == 0)
                    SBUtils.__Global.SBMove(OutBuf,0,OutBuffer,OutStartIndex,OutSize);
            }
            finally
            {
                // Both scratch arrays are released even if the inner call throws.
                SBUtils.__Global.ReleaseArrays(ref InBuf,ref OutBuf);
            }
            return result;
        }
        
        /// <summary>
        /// Decrypts an EncryptedData message with a caller-supplied symmetric key; no certificates
        /// are involved. Input and output sizes follow the same OutSize rule as the certificate
        /// overload.
        /// </summary>
        public int Decrypt(byte[] InBuffer,ref byte[] OutBuffer,ref int OutSize,byte[] Key)
        {
            SBPKCS7.TElPKCS7Message Message;
            byte[] Key2 = null;


            SBUtils.__Global.CheckLicenseKey();
            if (SBUtils.__Global.GetTimeLen() != 1) { __Global.TickCounter(); }
            // The key length is captured up front and used below to make a private copy of the
            // key.
            int keyLen = (Key==null?0:Key.Length);
            SBRandom.__Global.SBRndSeed(SBUtils.__Global.EmptyArray());
            Message = new SBPKCS7.TElPKCS7Message();
            FUsedCertificate = -1;
            FErrorInfo = "";
            FOriginatorCertificates.Clear();
            FOriginatorCRLs.Clear();
            FAuthAttributes.Count = 0;
            FUnprotectedAttributes.Count = 0;
            
			int tmp3;
			int tmp4 = Message.LoadFromBuffer(InBuffer);
			if (tmp4 != 0) 
			{
                object tmp159 = Message; SBUtils.__Global.FreeAndNil(ref tmp159); Message = (SBPKCS7.TElPKCS7Message)tmp159;
                if (tmp4 == PKCS7_LOAD_E_NO_DATA)
                    tmp3 = SB_PKCS7_E_NO_DATA;
                else
                        tmp3 = SB_PKCS7_E_DECODE_FAILED;
                return tmp3;
            }
            
			// Only EncryptedData is accepted; enveloped kinds return SB_PKCS7_E_INVALID_STRUCTURE.
			if ( ((Message.ContentType) != (SBPKCS7.TSBPKCS7ContentType.ctEncryptedData)) )
            {
				tmp3 = SB_PKCS7_E_INVALID_STRUCTURE;
				object tmp82 = Message; SBUtils.__Global.FreeAndNil(ref tmp82); Message = (SBPKCS7.TElPKCS7Message)tmp82;
                return tmp3;
            }
            if ((OutSize) < (InBuffer==null?0:InBuffer.Length))
            {
                OutSize = (InBuffer==null?0:InBuffer.Length);
				tmp3 = SB_PKCS7_E_BUFFER_TOO_SMALL;
				object tmp83 = Message; SBUtils.__Global.FreeAndNil(ref tmp83); Message = (SBPKCS7.TElPKCS7Message)tmp83;
                return tmp3;
            }
            // The recipient list is emptied, so CertIDCount reads 0 after a conventionally
            // encrypted message.
            this.ClearCertIDs();
            
			// EncryptedData versions above 2 are reported as a decode failure, not as an invalid
			// structure.
			if ( Message.EncryptedData.Version > 2 )
			{
				tmp3 = SB_PKCS7_E_DECODE_FAILED;
				object tmp84 = Message; SBUtils.__Global.FreeAndNil(ref tmp84); Message = (SBPKCS7.TElPKCS7Message)tmp84;
				return tmp3;
			}
            // The inner content type must be the plain data OID; anything else is rejected before
            // decryption.
            if (!(SBUtils.__Global.CompareContent(Message.EncryptedData.EncryptedContent.ContentType,
                SBPKCS7.__Global.SB_OID_PKCS7_DATA)))
            {
				tmp3 = SB_PKCS7_E_INVALID_STRUCTURE;
				object tmp85 = Message; SBUtils.__Global.FreeAndNil(ref tmp85); Message = (SBPKCS7.TElPKCS7Message)tmp85;
                return tmp3;
            }
            // DecryptContent receives a copy of the key, so the caller's array is not handed to it
            // directly.
            SBUtils.__Global.SetLength(ref Key2,keyLen);
            SBUtils.__Global.SBMove(Key,0,Key2,0,(Key2==null?0:Key2.Length));

            // No authenticated attributes, no MAC and no key-material object are passed for this
            // message type.
            bool tmp86 = this.DecryptContent(Message.EncryptedData.EncryptedContent, SBUtils.__Global.EmptyArray() , Key2, null, SBUtils.__Global.EmptyArray(), ref OutBuffer, ref OutSize, null);
            
			if (tmp86)
                tmp3 = 0;
            else
                tmp3 = SB_PKCS7_E_CRYPTO_ERROR;
            object tmp87 = Message; SBUtils.__Global.FreeAndNil(ref tmp87); Message = (SBPKCS7.TElPKCS7Message)tmp87;
            return tmp3;
        }
        
        /// <summary>
        /// Slice-based counterpart of the key overload, with the same copy-in, copy-back-on-success
        /// and release-in-finally handling.
        /// </summary>
        public int Decrypt(byte[] InBuffer,int InStartIndex,int InSize,byte[] OutBuffer,int OutStartIndex,
            ref int OutSize,byte[] Key)
        {
            byte[] InBuf = null;
            byte[] OutBuf = null;
            int result;
            InBuf = SBUtils.__Global.CloneArray(InBuffer,InStartIndex,InSize);
            try
            {
                SBUtils.__Global.SetLength(ref OutBuf,OutSize);
                result = this.Decrypt(InBuf,ref OutBuf,ref OutSize,Key);
                if (result == 0)
                    SBUtils.__Global.SBMove(OutBuf,0,OutBuffer,OutStartIndex,OutSize);
            }
            finally
            {
                SBUtils.__Global.ReleaseArrays(ref InBuf,ref OutBuf);
            }
            return result;
        }

        /// <summary>
        /// Streaming version of certificate-based decryption: it reads the message from InStream
        /// and writes the plaintext to OutStream, with no output-size checks. InCount is passed to
        /// the loader after a cast to int. Unlike the buffer overload, remote mode here steps
        /// through recipients by index and may call DecryptKey without a local certificate.
        /// </summary>
        public int Decrypt(Stream InStream, Stream OutStream, long InCount = 0)
        {
            SBPKCS7.TElPKCS7Message Message;
            SBX509.TElX509Certificate Certificate;
            SBPKCS7.TElPKCS7Recipient Recipient;
            byte[] Key = null;
            
            byte[] NullBuffer = null; 
            int NullSize = 0;
            SBSymmetricCrypto.TElSymmetricKeyMaterial SymKey = null;

            SBUtils.__Global.CheckLicenseKey();
            if (SBUtils.__Global.GetTimeLen() != 1) { __Global.TickCounter(); }
            // Returns early, before any state is reset, when remote decryption is on but no
            // handler is attached.
            if (FRemoteDecryption && !(FOnRemoteDecrypt != null))
            {
                int tmp5 = PKCS7_E_MESSAGE_INCOMPLETE;
                return tmp5;
            }
            SBRandom.__Global.SBRndSeed(SBUtils.__Global.EmptyArray());
            Message = new SBPKCS7.TElPKCS7Message();
            FUsedCertificate = -1;
            int index = -1;
            Recipient = null;
            FErrorInfo = "";
            FOriginatorCertificates.Clear();
            FOriginatorCRLs.Clear();
            FAuthAttributes.Count = 0;
            FUnprotectedAttributes.Count = 0;
            
			int tmp7;
			// Every load failure, including no data, is reported as SB_PKCS7_E_DECODE_FAILED.
			int tmp8 = Message.LoadFromStream(InStream, (int)InCount);
			if (tmp8 != 0) 
			{
                
                object tmp160 = Message; SBUtils.__Global.FreeAndNil(ref tmp160); Message = (SBPKCS7.TElPKCS7Message)tmp160;
                tmp7 = SB_PKCS7_E_DECODE_FAILED;
                return tmp7;
            }
            
			if ( ((Message.ContentType) != (SBPKCS7.TSBPKCS7ContentType.ctEnvelopedData)) && ((Message.ContentType) != (SBPKCS7.TSBPKCS7ContentType.ctAuthEnvelopedData)) )
            {
				tmp7 = SB_PKCS7_E_INVALID_STRUCTURE;
				object tmp88 = Message; SBUtils.__Global.FreeAndNil(ref tmp88); Message = (SBPKCS7.TElPKCS7Message)tmp88;
                return tmp7;
            }
            
            byte[] Mac;
            byte[] AuthAttributesPlain = SBUtils.__Global.EmptyArray(); 
            SBPKCS7.TElPKCS7EncryptedContent Content;
            if ((Message.ContentType) == (SBPKCS7.TSBPKCS7ContentType.ctAuthEnvelopedData))
            {
                 Content = Message.AuthEnvelopedData.AuthEncryptedContent;
                Mac = Message.AuthEnvelopedData.Mac;
                if ((Message.AuthEnvelopedData.AuthenticatedAttributes.Count) > 0)
                    AuthAttributesPlain = Message.AuthEnvelopedData.AuthenticatedAttributesPlain;
            }
            else
            {
                 Content = Message.EnvelopedData.EncryptedContent;
                Mac = SBUtils.__Global.EmptyArray() ;
            }

            this.ExtractRecipientIDs(Message);
            this.ExtractOtherInfo(Message);
            
			if (FCertStorage == null)
            {
				tmp7 = SB_PKCS7_E_CERT_REQUIRED;
				object tmp89 = Message; SBUtils.__Global.FreeAndNil(ref tmp89); Message = (SBPKCS7.TElPKCS7Message)tmp89;
                return tmp7;
            }
            
            index = 0;
            bool Succeeded = false;
            do
            {
                Certificate = this.FindRecipientCertificate(Message, ref Recipient, ref index);
                // In remote mode a null certificate is not fatal; only local mode needs a matching
                // certificate with a private key.
                if (Certificate == null && !FRemoteDecryption)
                {
					tmp7 = SB_PKCS7_E_CERT_REQUIRED;
					object tmp90 = Message; SBUtils.__Global.FreeAndNil(ref tmp90); Message = (SBPKCS7.TElPKCS7Message)tmp90;
					return tmp7;
                }
                // In remote mode FindRecipientCertificate sets the index to -1 once it runs past
                // the last recipient, so this is the end of the search.
                if (FRemoteDecryption && (index < 0))
                {
					tmp7 = SB_PKCS7_E_CERT_KEY_REQUIRED;
					object tmp91 = Message; SBUtils.__Global.FreeAndNil(ref tmp91); Message = (SBPKCS7.TElPKCS7Message)tmp91;
					return tmp7;
                }

                // DecryptKey is called even with a null certificate in remote mode.
                if (!(this.DecryptKey(Certificate, Recipient, ref Key)))
                {
                    bool tmp93;
                    // The symmetric-key import fallback is skipped in remote mode, so there only
                    // DecryptKey can succeed.
                    if (!FRemoteDecryption)
						 { bool tmp94 = this.ImportEncryptedSymmetricKey(Certificate, Recipient, Content, ref SymKey);tmp93 = tmp94;}
					else
						 tmp93 = false;
                    if (!tmp93)
                    {
                        index++;
                    }
                    else
                        Succeeded = true;
                    // In local mode the loop stops past the end of the storage; in remote mode it
                    // keeps going until the index reaches -1. Example: remote mode with 2
                    // recipients that both fail goes through index 0, then 1, then 2; the search
                    // sets -1 and the call returns SB_PKCS7_E_CERT_KEY_REQUIRED.
                    if (Succeeded || ((!FRemoteDecryption && (index >= FCertStorage.Count)) || (index < 0)))
                        break;
                }
                else
                {
                    Succeeded = true;
                    break;
                }
            }
            while (true);
            if (!Succeeded)
            {
				tmp7 = SB_PKCS7_E_CERT_KEY_REQUIRED;
				object tmp95 = Message; SBUtils.__Global.FreeAndNil(ref tmp95); Message = (SBPKCS7.TElPKCS7Message)tmp95;
                return tmp7;
            }
			
			// The null buffer and zero size tell DecryptContent to write into OutStream rather
			// than into a byte array.
			bool tmp96 = this.DecryptContent(Content, AuthAttributesPlain, Key, SymKey, Mac, ref NullBuffer, ref NullSize, OutStream);
            
			if (SymKey != null)
                {                     object tmp187 = SymKey; SBUtils.__Global.FreeAndNil(ref tmp187); SymKey = (SBSymmetricCrypto.TElSymmetricKeyMaterial)tmp187; }
            if (!tmp96)
            {
				tmp7 = SB_PKCS7_E_CRYPTO_ERROR;
				object tmp97 = Message; SBUtils.__Global.FreeAndNil(ref tmp97); Message = (SBPKCS7.TElPKCS7Message)tmp97;
                return tmp7;
            }
            object tmp98 = Message; SBUtils.__Global.FreeAndNil(ref tmp98); Message = (SBPKCS7.TElPKCS7Message)tmp98;
            // In remote mode this records the recipient index that succeeded, not a storage
            // position.
            FUsedCertificate = index;
			tmp7 = 0;
            
            return tmp7;
        }

        /// <summary>
        /// Streaming version of key-based EncryptedData decryption, with the same version and
        /// content-type checks as the buffer overload and no output-size check.
        /// </summary>
        public int Decrypt(Stream InStream, Stream OutStream, byte[] Key, long InCount = 0)
        {
            SBPKCS7.TElPKCS7Message Message;

            SBUtils.__Global.CheckLicenseKey();
            if (SBUtils.__Global.GetTimeLen() != 1) { __Global.TickCounter(); }
            int keyLen = (Key==null?0:Key.Length);
            byte[] Key2 = null;

            SBRandom.__Global.SBRndSeed(SBUtils.__Global.EmptyArray());
            Message = new SBPKCS7.TElPKCS7Message();
            FUsedCertificate = -1;
            FErrorInfo = "";
            FOriginatorCertificates.Clear();
            FOriginatorCRLs.Clear();
            FAuthAttributes.Count = 0;
            FUnprotectedAttributes.Count = 0;
            
			int tmp3;
			// Any load failure gives SB_PKCS7_E_DECODE_FAILED; this overload does not report a
			// separate no-data code.
			int tmp4 = Message.LoadFromStream(InStream, (int)InCount);
			if (tmp4 != 0) 
			{
                
                object tmp161 = Message; SBUtils.__Global.FreeAndNil(ref tmp161); Message = (SBPKCS7.TElPKCS7Message)tmp161;
                tmp3 = SB_PKCS7_E_DECODE_FAILED;
                return tmp3;
            }
            
            
			if ( ((Message.ContentType) != (SBPKCS7.TSBPKCS7ContentType.ctEncryptedData)) )
            {
				tmp3 = SB_PKCS7_E_INVALID_STRUCTURE;
				object tmp99 = Message; SBUtils.__Global.FreeAndNil(ref tmp99); Message = (SBPKCS7.TElPKCS7Message)tmp99;
                return tmp3;
            }
            this.ClearCertIDs();
            
			if ( Message.EncryptedData.Version > 2 )
			{
				tmp3 = SB_PKCS7_E_DECODE_FAILED;
				object tmp100 = Message; SBUtils.__Global.FreeAndNil(ref tmp100); Message = (SBPKCS7.TElPKCS7Message)tmp100;
				return tmp3;
			}
            if (!(SBUtils.__Global.CompareContent(Message.EncryptedData.EncryptedContent.ContentType,
                SBPKCS7.__Global.SB_OID_PKCS7_DATA)))
            {
				tmp3 = SB_PKCS7_E_INVALID_STRUCTURE;
				object tmp101 = Message; SBUtils.__Global.FreeAndNil(ref tmp101); Message = (SBPKCS7.TElPKCS7Message)tmp101;
                return tmp3;
            }
            SBUtils.__Global.SetLength(ref Key2,keyLen);
            // The key is copied into Key2 before use, just as in the buffer overload.
            SBUtils.__Global.SBMove(Key,0,Key2,0,keyLen);

            byte[] NullBuffer = null;
            int NullSize = 0;
			
			bool tmp102 = this.DecryptContent(Message.EncryptedData.EncryptedContent, SBUtils.__Global.EmptyArray() , Key2, null, SBUtils.__Global.EmptyArray(), ref NullBuffer, ref NullSize, OutStream);
            
			if (tmp102)
                        tmp3 = 0;
                    else
                        tmp3 = SB_PKCS7_E_CRYPTO_ERROR;
            object tmp103 = Message; SBUtils.__Global.FreeAndNil(ref tmp103); Message = (SBPKCS7.TElPKCS7Message)tmp103;
            return tmp3;
        }
        /// <summary>
        /// Tells whether a buffer loads as an EncryptedData message; it returns false for enveloped
        /// messages and for any input that fails to load, and frees the temporary message in each
        /// case.
        /// </summary>
        public static bool IsConventionallyEncrypted(byte[] Buffer)
        {
            SBPKCS7.TElPKCS7Message M = new SBPKCS7.TElPKCS7Message();

            bool tmp104;
			
			int tmp107 = M.LoadFromBuffer(Buffer);
			if ( tmp107 == 0 )
				tmp104 = (M.ContentType) == (SBPKCS7.TSBPKCS7ContentType.ctEncryptedData);
			else
				tmp104 = false;
            object tmp105 = M; SBUtils.__Global.FreeAndNil(ref tmp105); M = (SBPKCS7.TElPKCS7Message)tmp105;
            return tmp104;
        }
        public int Algorithm  {
            get { return FAlgorithm; }
        }
        
        public int BitsInKey  {
            get { return FBitsInKey; }
        }
        
        /// <summary>
        /// Indexed access to the recipient identifiers through GetCertIDs, so an out-of-range index
        /// yields null.
        /// </summary>
        [System.Runtime.CompilerServices.IndexerName("CertIDs")]
        public SBPKCS7Utils.TElPKCS7Issuer this[int Index]  {
            get { return this.GetCertIDs(Index); }
        }
        
        public int CertIDCount  {
            get { return this.GetCertIDCount(); }
        }
        
        /// <summary>
        /// -1 until a message-loading Decrypt succeeds.
        /// </summary>
        public int UsedCertificate  {
            get { return this.GetUsedCertificate(); }
        }
        
        public bool UseOAEP  {
            get { return FUseOAEP; }
        }
        
        public SBCustomCertStorage.TElMemoryCertStorage OriginatorCertificates  {
            get { return FOriginatorCertificates; }
        }
        
        public SBCRLStorage.TElMemoryCRLStorage OriginatorCRLs  {
            get { return FOriginatorCRLs; }
        }
        
        /// <summary>
        /// UnprotectedAttributes and UnauthenticatedAttributes below return the same object, which
        /// ExtractOtherInfo fills for both enveloped kinds.
        /// </summary>
        public SBPKCS7Utils.TElPKCS7Attributes UnprotectedAttributes  {
            get { return FUnprotectedAttributes; }
        }
        
        /// <summary>
        /// Filled only for AuthEnvelopedData messages; empty after any other Decrypt.
        /// </summary>
        public SBPKCS7Utils.TElPKCS7Attributes AuthenticatedAttributes  {
            get { return FAuthAttributes; }
        }
        
        public SBPKCS7Utils.TElPKCS7Attributes UnauthenticatedAttributes  {
            get { return FUnprotectedAttributes; }
        }
        
        /// <summary>
        /// The setter stores the reference through SetCertStorage without copying it.
        /// </summary>
        public SBCustomCertStorage.TElCustomCertStorage CertStorage  {
            get { return FCertStorage; }
            set { this.SetCertStorage(value); }
        }
        
        /// <summary>
        /// Read only by the enveloped-data buffer overload, where bit value 1 switches to loading
        /// input without an outer ContentInfo.
        /// </summary>
        public short DecryptionOptions  {
            get { return FDecryptionOptions; }
            set { FDecryptionOptions = value; }
        }

        /// <summary>
        /// When set, the Decrypt overloads that use certificates require an OnRemoteDecrypt handler
        /// and match recipients by index.
        /// </summary>
        public bool RemoteDecryption
        {
            get { return FRemoteDecryption; }
            set {FRemoteDecryption = value;}
        }
        /// <summary>
        /// Handlers are combined, so each attached handler receives the recipient list built by
        /// ExtractRecipientIDs.
        /// </summary>
        public event TSBCertIDsEvent OnCertIDs {
            add{ FOnCertIDs = (TSBCertIDsEvent)System.Delegate.Combine(FOnCertIDs, value);}
            remove{ FOnCertIDs = (TSBCertIDsEvent)System.Delegate.Remove(FOnCertIDs, value);}
        }

        /// <summary>
        /// Must have a handler attached before a Decrypt with RemoteDecryption on; otherwise the
        /// certificate overloads return PKCS7_E_MESSAGE_INCOMPLETE.
        /// </summary>
        public event TSBMessageDecryptorRemoteDecryptEvent OnRemoteDecrypt
        {
            add { FOnRemoteDecrypt = (TSBMessageDecryptorRemoteDecryptEvent)System.Delegate.Combine(FOnRemoteDecrypt, value); }
            remove { FOnRemoteDecrypt = (TSBMessageDecryptorRemoteDecryptEvent)System.Delegate.Remove(FOnRemoteDecrypt, value); }
        }
    } /* TElMessageDecryptor */
    
}
