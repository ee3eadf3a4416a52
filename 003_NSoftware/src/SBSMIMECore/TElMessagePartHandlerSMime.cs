/*
 * Implements an S/MIME handler that hooks into MIME parsing and assembly. On assembly it signs,
 * encrypts or does both to a part's serialized bytes. On parsing it verifies or decrypts
 * pkcs7-mime and multipart/signed parts and exposes the results. OnAssemble drives output in
 * order: astBefore picks the mode and fills internal certificate storages through
 * LoadCertificates, the header stages swap in S/MIME content fields while fHideContentFields is
 * set, and astAfter rewrites the destination through AssembleSigned, AssembleEncrypted or
 * AssembleSignedAndEncrypted. OnParse ends in DecoderDecode, which sends clear-format signatures
 * to DecoderCheckSign and pkcs7-mime bodies through static helpers that share a DecodeContext and
 * recurse into nested layers. Error bits and certificates from nested layers gather on a root
 * handler.
 */
using System;

namespace SBSMIMECore
{
	public class TElMessagePartHandlerSMime : SBMIME.TElMessagePartHandler
	{
		/// <summary>
		/// Index into EncoderSignCertStorage of the one certificate to sign with. Clear sets it to
		/// -1, which makes LoadCertificates take every certificate that has a private key. A
		/// non-negative index is used whether or not that certificate has a private key, and an
		/// index past the end selects nothing.
		/// </summary>
		protected internal int FSigningCertIndex = 0;

		/// <summary>
		/// Bitmask of decoder problems, collected on the root handler. The bits set here are 1 for
		/// wrong structure, 2 for a missing signature part, 4 for a missing body part, 8 for a
		/// signature that did not verify, 16 for a signer address mismatch, 64 for a missing source
		/// stream, and 128 or 256 for verifier codes 8272 and 8273. Decode resets it to zero.
		/// </summary>
		protected internal short fErrors = 0;

		protected internal bool fUseSystemCertificates = false;

		/// <summary>
		/// Caller-supplied storage offered to verifiers and decryptors. LoadCertStorages and
		/// DecoderCheckSign use it only when it holds at least one certificate. Clear drops the
		/// reference without freeing it.
		/// </summary>
		protected internal SBCustomCertStorage.TElCustomCertStorage fCertificatesStorage = null;

		protected internal SBCryptoProv.TElCustomCryptoProviderManager FCryptoProviderManager = null;

		/// <summary>
		/// Owned by this handler. Clear and DecoderDecode free it; Clone hands its Memory to a
		/// fresh stream in the copy.
		/// </summary>
		protected internal SBMIMEStream.TAnsiStringMIMEStream fDecryptedStream = null;

		protected internal bool fDecoderCrypted = false;

		protected internal bool fDecoderSigned = false;

		/// <summary>
		/// Tri-state signature result. smbsNull means no check has run yet, so
		/// GetDecoderSignIsCorrectly runs DecoderCheckSign lazily. DecoderCheckSign moves it to
		/// smbsFalse before doing any work, so a failed check is not repeated until DecoderDecode
		/// or Clear puts it back to smbsNull.
		/// </summary>
		protected internal TElSMimeBoolState fDecoderSignIsCorrectly = TElSMimeBoolState.smbsNull;

		/// <summary>
		/// Inner part produced by DecodeSigned or DecodeCrypted. On the root handler, DecoderDecode
		/// moves it into the base fDecodedPart. On a nested handler it stays here until the
		/// parent's DecodeCrypted takes it and sets this field to null.
		/// </summary>
		protected internal SBMIME.TElMessagePart fDecoderDecodedPart = null;

		/// <summary>
		/// Signer certificates gathered during verification. Nested decoders add to the root
		/// handler's copy. Clear and each DecoderDecode call free it, so callers must not hold on
		/// to it across decodes.
		/// </summary>
		protected internal SBCustomCertStorage.TElCustomCertStorage fDecoderSignCertStorage = null;

		/// <summary>
		/// Recipient certificates used for decryption, built up on the root handler by
		/// DecodeCrypted. It has the same ownership and lifetime as the signer storage above.
		/// </summary>
		protected internal SBCustomCertStorage.TElCustomCertStorage fDecoderCryptCertStorage = null;

		protected internal bool fDecoderIncludeIssuerCertificates = false;

		protected internal DateTime FDecoderSignTime;

		/// <summary>
		/// Independent copies of the identifiers reported by the last verifier or decryptor, filled
		/// by CopyCertIDs.
		/// </summary>
		protected internal SBLists.TSBObjectList FDecoderCertIDs = null;

		protected internal int FDecoderCryptAlgorithm = 0;

		protected internal int FDecoderHashAlgorithm = 0;

		/// <summary>
		/// Records whether the Content-Type field was met during the current header pass.
		/// astHeaderFieldsAfter writes the S/MIME Content-Type itself only when the part header had
		/// none.
		/// </summary>
		protected internal bool fContentTypeHandled = false;

		protected internal bool fEncoderCrypted = false;

		protected internal bool fEncoderSignBeforeCrypt = false;

		protected internal bool fEncoderSigned = false;

		protected internal bool fEncoderSignOnlyClearFormat = false;

		/// <summary>
		/// Lowercase micalg token. SetEncoderMicalg limits it to a fixed list, and AssembleSigned
		/// maps it to a digest constant and also writes it into the multipart/signed header.
		/// </summary>
		protected internal string fEncoderMicalg = "";

		protected internal int fEncoderCryptAlgorithm = 0;

		protected internal int fEncoderCryptBitsInKey = 0;

		/// <summary>
		/// Mode chosen at astBefore of OnAssemble. While it is smtUnknown, every later assembly
		/// stage is skipped. ReleaseResources sets it back after each run.
		/// </summary>
		protected internal TElSMimeType fSMimeType = TElSMimeType.smtUnknown;

		/// <summary>
		/// Per-run memory storages created at astBefore and filled by LoadCertificates from the
		/// caller's storages. Unlike the caller's storages, these belong to the handler and are
		/// freed in ReleaseResources and Clear.
		/// </summary>
		protected internal SBCustomCertStorage.TElMemoryCertStorage FIntEncoderSignCertStorage = null;

		protected internal SBCustomCertStorage.TElMemoryCertStorage FIntEncoderCryptCertStorage = null;

		protected internal bool fEncoderIncludeCertificate = false;

		protected internal bool fEncoderIncludeIssuerCertificates = false;

		protected internal bool fEncoderSignRootHeader = false;

		protected internal bool FEncoderAlignEncryptedKey = false;

		/// <summary>
		/// Boundary for clear-format multipart/signed output. It is generated once per assembly so
		/// that the Content-Type header written in the header stages and the separators written by
		/// AssembleSigned agree.
		/// </summary>
		protected internal string fBoundary = "";

		/// <summary>
		/// Caller's source storages, read by LoadCertificates; neither Clear nor ReleaseResources
		/// frees them.
		/// </summary>
		protected internal SBCustomCertStorage.TElCustomCertStorage FEncoderCryptCertStorage;

		protected internal SBCustomCertStorage.TElCustomCertStorage FEncoderSignCertStorage;

		/// <summary>
		/// True only while a part header is being assembled inside AssembleEncrypted or
		/// AssembleSigned. In that window OnAssemble substitutes the S/MIME Content-Type and
		/// reports Content-Transfer-Encoding and Content-Disposition as handled.
		/// </summary>
		protected internal bool fHideContentFields = false;

		protected internal DateTime FEncoderSignTime;

		protected internal bool FEncoderIgnoreCertAddress = false;

		/// <summary>
		/// Fills the two internal storages before assembly. A From address is required even when
		/// EncoderIgnoreCertAddress is set, so a part without a sender throws. The method reaches
		/// its end only with true; failures surface as exceptions.
		/// </summary>
		protected internal bool LoadCertificates(SBCustomCertStorage.TElCustomCertStorage SignCertStorage, SBCustomCertStorage.TElCustomCertStorage CryptCertStorage)
		{
			bool result = false;
			TElMessagePartHandlerSMime _this = this;
			string SenderMail = default(string);
			SenderMail = _this.GetSenderAddress();
			// A null or empty sender collapses to an empty string, so the following check throws
			// the missing From error.
			string MAIL_STR = ((SenderMail == null) ? 0 : SenderMail.Length) != 0 ? SenderMail : "";
			if ((MAIL_STR == null) ? true : MAIL_STR.Length <= 0)
			{
				throw new ElSMimeException(string.Format("Field \"{0}\" not defined.", "From"));
			}
			SBX509.TElX509Certificate cert = null;
			SBStringList.TElStringList list = null;
			if (SignCertStorage != null)
			{
				// Each target storage is cleared even when its source storage is unset, so a
				// storage passed in never keeps certificates from an earlier run.
				SignCertStorage.Clear();
			}
			if (FEncoderSignCertStorage != null && SignCertStorage != null)
			{
				SBLists.TElByteArrayList SenderMailList = null;
				int i = 0;
				int sent_cert = -1;
				bool should_use = false;
				try
				{
					list = new SBStringList.TElStringList();
					SenderMailList = new SBLists.TElByteArrayList();
					// The _stop++ and do-while form walks indexes 0 to Count-1 and skips the body
					// entirely when the storage is empty. The same loop pattern appears throughout
					// this class.
					int _stop = FEncoderSignCertStorage.Count - 1;
					i = 0;
					if (i <= _stop)
					{
						_stop++;
						do
						{
							cert = FEncoderSignCertStorage[i];
							// With FSigningCertIndex below zero, any certificate with a private
							// key is a candidate. Otherwise only the certificate at that index is,
							// whether or not it has a private key. Example: index 2 in a storage
							// of five visits 0, 1 and 2, and the break below then ends the loop.
							if (cert.PrivateKeyExists && FSigningCertIndex < 0 || FSigningCertIndex >= 0 && i == FSigningCertIndex)
							{
								if (FEncoderIgnoreCertAddress)
								{
									should_use = true;
								}
								else
								{
									// Subject e-mail RDN values are lowercased before the
									// comparison, as GetSenderAddress also lowercases. The subject
									// alternative name is checked only when bit 64 of
									// Extensions.Included is set.
									list.Clear();
									cert.SubjectRDN.GetValuesByOID((byte[])SBConstants.__Global.SB_CERT_OID_EMAIL, SenderMailList);
									int _stop2 = SenderMailList.Count - 1;
									int j = 0;
									if (j <= _stop2)
									{
										_stop2++;
										do
										{
											list.Add(SBChSUnicode.__Global.WideLowerCase(SBUtils.__Global.StringOfBytes(SenderMailList[j])));
											j++;
										} while (j != _stop2);
									}
									should_use = list.IndexOf(MAIL_STR) >= 0;
									if (!should_use)
									{
										should_use = ((64 & cert.Extensions.Included) != 0 && cert.Extensions.SubjectAlternativeName.Content.ContainsEmailAddress(MAIL_STR));
									}
								}
								if (should_use)
								{
									SignCertStorage.Add(cert, true);
									// When EncoderIncludeIssuerCertificates is on, the issuer
									// chain is walked inside the same source storage until no
									// issuer is found or a self-signed certificate is reached.
									// Each issuer is added once, with false as the second Add
									// argument, whereas the signer itself gets true.
									if (!cert.SelfSigned && fEncoderIncludeIssuerCertificates)
									{
										sent_cert = FEncoderSignCertStorage.GetIssuerCertificate(cert);
										while (sent_cert >= 0)
										{
											cert = FEncoderSignCertStorage[sent_cert];
											if (!SignCertStorage.IsPresent(cert))
											{
												SignCertStorage.Add(cert, false);
											}
											if (cert.SelfSigned)
											{
												break;
											}
											sent_cert = FEncoderSignCertStorage.GetIssuerCertificate(cert);
										}
									}
								}
								// A fixed index means exactly one candidate, so the scan stops
								// once it has been handled.
								if (i == FSigningCertIndex)
								{
									break;
								}
							}
							i++;
						} while (i != _stop);
					}
				}
				finally
				{
					object __temp_object = SenderMailList;
					SBUtils.__Global.FreeAndNil(ref __temp_object);
					SenderMailList = (SBLists.TElByteArrayList)__temp_object;
					object __temp_object2 = list;
					SBUtils.__Global.FreeAndNil(ref __temp_object2);
					list = (SBStringList.TElStringList)__temp_object2;
				}
			}
			SBUtils.__Global.ReleaseString(ref SenderMail);
			if (CryptCertStorage != null)
			{
				CryptCertStorage.Clear();
			}
			// Every encryption certificate is copied with no address filter. IsPresent stops a
			// certificate listed twice in the source from being added twice.
			if (FEncoderCryptCertStorage != null && CryptCertStorage != null)
			{
				int i = 0;
				int _stop = FEncoderCryptCertStorage.Count - 1;
				i = 0;
				if (i <= _stop)
				{
					_stop++;
					do
					{
						cert = FEncoderCryptCertStorage[i];
						if (!CryptCertStorage.IsPresent(cert))
						{
							CryptCertStorage.Add(cert, true);
						}
						i++;
					} while (i != _stop);
				}
			}
			result = true;
			return result;
		}

		/// <summary>
		/// Lazy getter behind DecoderSignIsCorrectly. Only when no check has run yet does it call
		/// DecoderCheckSign with this handler as root. It then reports true only for smbsTrue.
		/// </summary>
		protected internal bool GetDecoderSignIsCorrectly()
		{
			bool result = false;
			TElMessagePartHandlerSMime _this = this;
			if (fDecoderSignIsCorrectly == TElSMimeBoolState.smbsNull)
			{
				_this.DecoderCheckSign(null);
			}
			result = fDecoderSignIsCorrectly == TElSMimeBoolState.smbsTrue;
			return result;
		}

		protected internal void SetEncoderMicalg(string AEncoderMicalg)
		{
			// The value is lowercased before it is validated and stored, so "SHA256" is kept as
			// "sha256". A name outside the list, including an empty one, throws and leaves the
			// previous value in place.
			string avalue = AEncoderMicalg.ToLower();
			if (((avalue == null) ? 0 : avalue.Length) > 0 && (SBStrUtils.__Global.SameText(avalue, "sha1") || SBStrUtils.__Global.SameText(avalue, "md5") || SBStrUtils.__Global.SameText(avalue, "sha256") || SBStrUtils.__Global.SameText(avalue, "sha384") || SBStrUtils.__Global.SameText(avalue, "sha512") || SBStrUtils.__Global.SameText(avalue, "sha3-256") || SBStrUtils.__Global.SameText(avalue, "sha3-384") || SBStrUtils.__Global.SameText(avalue, "sha3-512") || SBStrUtils.__Global.SameText(avalue, "blake2s-128") || SBStrUtils.__Global.SameText(avalue, "blake2s-160") || SBStrUtils.__Global.SameText(avalue, "blake2s-224") || SBStrUtils.__Global.SameText(avalue, "blake2s-256") || SBStrUtils.__Global.SameText(avalue, "blake2b-160") || SBStrUtils.__Global.SameText(avalue, "blake2b-256") || SBStrUtils.__Global.SameText(avalue, "blake2b-384") || SBStrUtils.__Global.SameText(avalue, "blake2b-512")))
			{
				fEncoderMicalg = avalue;
			}
			else
			{
				throw new ElSMimeException(string.Format("Value \"{0}\" for {1} not supported", AEncoderMicalg, "EncoderMicalg"));
			}
		}

		protected internal void SetEncoderCryptAlgorithm(int AEncoderCryptAlgorithm)
		{
			// Only these ten algorithm constants are accepted; any other value throws and keeps
			// the current setting. The default that Clear sets, 28675, is one of them.
			if (AEncoderCryptAlgorithm == 28673 || AEncoderCryptAlgorithm == 28674 || AEncoderCryptAlgorithm == 28675 || AEncoderCryptAlgorithm == 28676 || AEncoderCryptAlgorithm == 28677 || AEncoderCryptAlgorithm == 28678 || AEncoderCryptAlgorithm == 28679 || AEncoderCryptAlgorithm == 29954 || AEncoderCryptAlgorithm == 29955 || AEncoderCryptAlgorithm == 29956)
			{
				fEncoderCryptAlgorithm = AEncoderCryptAlgorithm;
			}
			else
			{
				throw new ElSMimeException(string.Format("Unsupported encryption algorithm \"{0}\"", AEncoderCryptAlgorithm.ToString()));
			}
		}

		protected internal void SetEncoderCryptBitsInKey(int AEncoderCryptBitsInKey)
		{
			// The key size must lie between 32 and 256 inclusive. The default 192 from Clear
			// passes, while 16 or 512 would throw.
			if (AEncoderCryptBitsInKey >= 32 && AEncoderCryptBitsInKey <= 256)
			{
				fEncoderCryptBitsInKey = AEncoderCryptBitsInKey;
			}
			else
			{
				throw new ElSMimeException(string.Format("Value \"{0}\" for {1} not supported", AEncoderCryptBitsInKey.ToString(), "EncoderCryptBitsInKey"));
			}
		}

		/// <summary>
		/// These static forwarders let the class be queried without an instance. Each one delegates
		/// to the matching Do* function with the metaclass singleton.
		/// </summary>
		protected internal new static bool IsSupportedThisContentType(string wsContentType, SBMIME.TElMessageHeaderField ContentTypeField, SBMIME.TElMessageHeader Header)
		{
			return DoIsSupportedThisContentType(TElMessagePartHandlerSMime.MetaClass.Instance, wsContentType, ContentTypeField, Header);
		}

		protected internal new static bool IsMultipart(string wsContentType, SBMIME.TElMessageHeaderField ContentTypeField, SBMIME.TElMessageHeader Header)
		{
			return DoIsMultipart(TElMessagePartHandlerSMime.MetaClass.Instance, wsContentType, ContentTypeField, Header);
		}

		protected internal new static bool IsTextPlain(string wsContentType, SBMIME.TElMessageHeaderField ContentTypeField, SBMIME.TElMessageHeader Header)
		{
			return DoIsTextPlain(TElMessagePartHandlerSMime.MetaClass.Instance, wsContentType, ContentTypeField, Header);
		}

		protected internal new static bool IsText(string wsContentType, SBMIME.TElMessageHeaderField ContentTypeField, SBMIME.TElMessageHeader Header)
		{
			return DoIsText(TElMessagePartHandlerSMime.MetaClass.Instance, wsContentType, ContentTypeField, Header);
		}

		/// <summary>
		/// Resets decoder results and restores encoder defaults: sign before encrypt, include the
		/// signing certificate, micalg sha1, a 192-bit key and signing index -1. Objects the
		/// handler owns are freed. The caller's encoder storages and the crypto provider manager
		/// are left as they are.
		/// </summary>
		protected internal override void Clear()
		{
			base.Clear();
			fCertificatesStorage = null;
			fErrors = (short) 0;
			fSMimeType = TElSMimeType.smtUnknown;
			fHideContentFields = false;
			fBoundary = "";
			fDecoderSignIsCorrectly = TElSMimeBoolState.smbsNull;
			// The constructor calls Clear, so a new handler starts with issuer inclusion on,
			// despite the false field initializer.
			fDecoderIncludeIssuerCertificates = true;
			fDecoderCrypted = false;
			fDecoderSigned = false;
			FDecoderCryptAlgorithm = 0;
			FDecoderHashAlgorithm = 0;
			object __temp_object = fDecryptedStream;
			SBUtils.__Global.FreeAndNil(ref __temp_object);
			fDecryptedStream = (SBMIMEStream.TAnsiStringMIMEStream)__temp_object;
			object __temp_object2 = fDecoderSignCertStorage;
			SBUtils.__Global.FreeAndNil(ref __temp_object2);
			fDecoderSignCertStorage = (SBCustomCertStorage.TElCustomCertStorage)__temp_object2;
			object __temp_object3 = fDecoderCryptCertStorage;
			SBUtils.__Global.FreeAndNil(ref __temp_object3);
			fDecoderCryptCertStorage = (SBCustomCertStorage.TElCustomCertStorage)__temp_object3;
			object __temp_object4 = fDecoderDecodedPart;
			SBUtils.__Global.FreeAndNil(ref __temp_object4);
			fDecoderDecodedPart = (SBMIME.TElMessagePart)__temp_object4;
			object __temp_object5 = FDecoderCertIDs;
			SBUtils.__Global.FreeAndNil(ref __temp_object5);
			FDecoderCertIDs = (SBLists.TSBObjectList)__temp_object5;
			fEncoderCrypted = false;
			fEncoderSignBeforeCrypt = true;
			fEncoderSigned = false;
			fEncoderSignOnlyClearFormat = false;
			fEncoderMicalg = "sha1";
			fEncoderCryptAlgorithm = 28675;
			fEncoderCryptBitsInKey = 192;
			fEncoderIncludeCertificate = true;
			fEncoderIncludeIssuerCertificates = false;
			fEncoderSignRootHeader = false;
			FEncoderAlignEncryptedKey = false;
			object __temp_object6 = FIntEncoderSignCertStorage;
			SBUtils.__Global.FreeAndNil(ref __temp_object6);
			FIntEncoderSignCertStorage = (SBCustomCertStorage.TElMemoryCertStorage)__temp_object6;
			object __temp_object7 = FIntEncoderCryptCertStorage;
			SBUtils.__Global.FreeAndNil(ref __temp_object7);
			FIntEncoderCryptCertStorage = (SBCustomCertStorage.TElMemoryCertStorage)__temp_object7;
			FEncoderIgnoreCertAddress = false;
			FSigningCertIndex = -1;
		}

		/// <summary>
		/// Copies only part of the state: the decrypted bytes, encoder sign and crypt flags,
		/// micalg, key alignment, the certificate storage reference and the system flag. The
		/// signature state is reset to smbsNull so the clone verifies again on demand. The decoded
		/// part is cloned rather than shared.
		/// </summary>
		protected internal override SBMIME.TElMessagePartHandler Clone()
		{
			SBMIME.TElMessagePartHandler result = null;
			result = new TElMessagePartHandlerSMime(null);
			if (fDecryptedStream != null)
			{
				(result as TElMessagePartHandlerSMime).fDecryptedStream = new SBMIMEStream.TAnsiStringMIMEStream();
				(result as TElMessagePartHandlerSMime).fDecryptedStream.Memory = fDecryptedStream.Memory;
			}
			(result as TElMessagePartHandlerSMime).fEncoderCrypted = fEncoderCrypted;
			(result as TElMessagePartHandlerSMime).fEncoderSigned = fEncoderSigned;
			(result as TElMessagePartHandlerSMime).fEncoderMicalg = fEncoderMicalg;
			(result as TElMessagePartHandlerSMime).FEncoderAlignEncryptedKey = FEncoderAlignEncryptedKey;
			(result as TElMessagePartHandlerSMime).fCertificatesStorage = fCertificatesStorage;
			(result as TElMessagePartHandlerSMime).fUseSystemCertificates = fUseSystemCertificates;
			(result as TElMessagePartHandlerSMime).fDecoderSignIsCorrectly = TElSMimeBoolState.smbsNull;
			if (fDecoderDecodedPart != null)
			{
				(result as TElMessagePartHandlerSMime).fDecoderDecodedPart = fDecoderDecodedPart.Clone();
			}
			return result;
		}

		/// <summary>
		/// Replaces FDecoderCertIDs with copies of the decryptor's identifiers. Each identifier is
		/// duplicated through Assign, so the list does not hold objects belonging to the decryptor,
		/// which is freed right after. An existing list is cleared and reused, and zero identifiers
		/// leave it empty.
		/// </summary>
		protected internal void CopyCertIDs(SBMessages.TElMessageDecryptor Source)
		{
			if (FDecoderCertIDs == null)
			{
				FDecoderCertIDs = new SBLists.TSBObjectList();
			}
			else
			{
				FDecoderCertIDs.Clear();
			}
			int _stop = Source.CertIDCount - 1;
			SBPKCS7Utils.TElPKCS7Issuer elem = null;
			SBPKCS7Utils.TElPKCS7Issuer certID = null;
			int i = 0;
			if (i <= _stop)
			{
				_stop++;
				do
				{
					elem = Source[i];
					certID = new SBPKCS7Utils.TElPKCS7Issuer();
					certID.Assign(elem);
					FDecoderCertIDs.Add(certID);
					i++;
				} while (i != _stop);
			}
		}

		/// <summary>
		/// The same copy for a verifier. DecoderCheckSign and DecodeSigned call it after each
		/// verification, so DecoderCertIDs reflects the last signature examined.
		/// </summary>
		protected internal void CopyCertIDs(SBMessages.TElMessageVerifier Source)
		{
			if (FDecoderCertIDs == null)
			{
				FDecoderCertIDs = new SBLists.TSBObjectList();
			}
			else
			{
				FDecoderCertIDs.Clear();
			}
			int _stop = Source.CertIDCount - 1;
			SBPKCS7Utils.TElPKCS7Issuer elem = null;
			SBPKCS7Utils.TElPKCS7Issuer certID = null;
			int i = 0;
			if (i <= _stop)
			{
				_stop++;
				do
				{
					elem = Source[i];
					certID = new SBPKCS7Utils.TElPKCS7Issuer();
					certID.Assign(elem);
					FDecoderCertIDs.Add(certID);
					i++;
				} while (i != _stop);
			}
		}

		/// <summary>
		/// Replaces the serialized part with an enveloped-data entity. A null Dest, or a Dest that
		/// is Source, means in-place work: output goes to a temporary MemoryStream, which is copied
		/// back over Source and then freed. With Embedded set, a fixed pkcs7-mime header is
		/// written. Otherwise the part's own header is assembled with content fields hidden.
		/// </summary>
		protected internal virtual void AssembleEncrypted(System.IO.Stream Source, System.IO.Stream Dest, bool Embedded, string Charset, SBMIME.TElHeaderEncoding Encoding)
		{
			bool InPlace = false;
			SBMIMEEnc.TElBase64Stream BS = null;
			byte[] buf = null;
			int err = 0;
			byte[] hdr = null;
			InPlace = (Dest != null) ? ((object)Source == (object)Dest) : true;
			// Both checks run before anything is written, so a missing or empty recipient storage
			// throws while Source is still untouched.
			if (FIntEncoderCryptCertStorage == null)
			{
				throw new ElSMimeException(81924, "No encryption certificate storage");
			}
			if (FIntEncoderCryptCertStorage.Count == 0)
			{
				throw new ElSMimeException(81925, "No encryption certificate available in the storage");
			}
			if (InPlace)
			{
				Dest = new System.IO.MemoryStream();
			}
			try
			{
				if (Embedded)
				{
					string sType = string.Format("Content-Type: application/pkcs7-mime; smime-type=enveloped-data;\r\n\tname=smime.p7m; charset=\"{0}\"\r\nContent-Transfer-Encoding: base64\r\nContent-Disposition: attachment; filename=smime.p7m\r\n", Charset);
					buf = SBUtils.__Global.BytesOfString(sType);
					SBUtils.__Global.ReleaseString(ref sType);
					SBMIMEStream.__Global.WriteStringToStream(buf, Dest, 0L, -1L);
					SBUtils.__Global.ReleaseArray(ref buf);
					SBMIMEStream.__Global.WriteStringToStream((byte[])SBConstants.__Global.CRLFByteArray, Dest, 0L, -1L);
				}
				else
				{
					fHideContentFields = true;
					// fHideContentFields is true only for this Assemble call, which makes
					// OnAssemble emit the enveloped-data Content-Type. Results 0 and 1 are
					// accepted; anything else throws 81923 with the code attached.
					err = fElMessagePart.Header.Assemble(ref hdr, Charset, Encoding, this);
					fHideContentFields = false;
					if (err != 0 && err != 1)
					{
						throw new ElSMimeException(81923, err, "Failed to assemble the original part header");
					}
					SBMIMEStream.__Global.WriteStringToStream(hdr, Dest, 0L, -1L);
					SBMIMEStream.__Global.WriteStringToStream((byte[])SBConstants.__Global.CRLFByteArray, Dest, 0L, -1L);
					SBUtils.__Global.ReleaseString(ref hdr);
				}
				// Source is rewound so the whole stream is encrypted from its first byte. The
				// ciphertext passes through a TElBase64Stream that writes into Dest after the
				// header and blank line.
				Source.Position = 0L;
				BS = new SBMIMEEnc.TElBase64Stream(Dest, -1, 0);
				try
				{
					Encrypt(Source, BS, FIntEncoderCryptCertStorage);
					// The base64 stream is flushed before it is freed, so all buffered output
					// reaches Dest before Dest is copied back.
					BS.Flush();
				}
				finally
				{
					object __temp_object = BS;
					SBUtils.__Global.FreeAndNil(ref __temp_object);
					BS = (SBMIMEEnc.TElBase64Stream)__temp_object;
				}
				// For in-place work, Source is emptied and then receives the entire temporary
				// stream.
				if (InPlace)
				{
					SBStreams.__Global.StreamClear(Source);
					SBStreams.__Global.CopyStream(Dest, Source, 0L, SBStreams.__Global.StreamSize(Dest), false);
				}
			}
			finally
			{
				if (InPlace)
				{
					object __temp_object2 = Dest;
					SBUtils.__Global.FreeAndNil(ref __temp_object2);
					Dest = (System.IO.Stream)__temp_object2;
				}
			}
		}

		/// <summary>
		/// Wraps TElMessageEncryptor with the encoder settings, using the given certificates as the
		/// recipient storage. Any non-zero result becomes ElSMimeException 81926 carrying that
		/// code. The encryptor is freed whether or not encryption succeeds.
		/// </summary>
		protected internal virtual void Encrypt(System.IO.Stream Source, System.IO.Stream Dest, SBCustomCertStorage.TElCustomCertStorage Certificates)
		{
			SBMessages.TElMessageEncryptor MsgEncryptor = null;
			MsgEncryptor = new SBMessages.TElMessageEncryptor(null);
			try
			{
				MsgEncryptor.Algorithm = fEncoderCryptAlgorithm;
				MsgEncryptor.AlignEncryptedKey = FEncoderAlignEncryptedKey;
				MsgEncryptor.BitsInKey = fEncoderCryptBitsInKey;
				MsgEncryptor.CertStorage = Certificates;
				MsgEncryptor.CryptoProviderManager = FCryptoProviderManager;
				int err = MsgEncryptor.Encrypt(Source, Dest, 0L);
				if (err != 0)
				{
					throw new ElSMimeException(81926, err, "Failed to encrypt data");
				}
			}
			finally
			{
				object __temp_object = MsgEncryptor;
				SBUtils.__Global.FreeAndNil(ref __temp_object);
				MsgEncryptor = (SBMessages.TElMessageEncryptor)__temp_object;
			}
		}

		/// <summary>
		/// Produces either a signed-data entity or, with ClearFormat, a multipart/signed body. In
		/// that body the first part is Source unchanged and the second is the base64 signature.
		/// Embedded decides who writes the outer header: this method writes a fixed one, or else
		/// the part header is assembled with content fields hidden. In-place handling works as in
		/// AssembleEncrypted.
		/// </summary>
		protected internal virtual void AssembleSigned(System.IO.Stream Source, System.IO.Stream Dest, bool Embedded, bool ClearFormat, string Charset, SBMIME.TElHeaderEncoding Encoding)
		{
			TElMessagePartHandlerSMime _this = this;
			bool InPlace = false;
			int err = 0;
			byte[] buf = null;
			byte[] hdr = null;
			if (FIntEncoderSignCertStorage == null)
			{
				throw new ElSMimeException(81921, "No signing certificate storage");
			}
			SBMIMEEnc.TElBase64Stream DigestedStream = null;
			int DigestAlg = 0;
			// Each micalg name maps to one digest constant passed to Sign. For example, the
			// default sha1 yields 28929. A value outside the list throws 81927 before any output
			// or temporary stream exists.
			if (SBStrUtils.__Global.StringEquals(_this.EncoderMicalg, "md5"))
			{
				DigestAlg = 28930;
			}
			else
			{
				if (SBStrUtils.__Global.StringEquals(_this.EncoderMicalg, "sha1", true))
				{
					DigestAlg = 28929;
				}
				else
				{
					if (SBStrUtils.__Global.StringEquals(_this.EncoderMicalg, "sha256", true))
					{
						DigestAlg = 28932;
					}
					else
					{
						if (SBStrUtils.__Global.StringEquals(_this.EncoderMicalg, "sha384", true))
						{
							DigestAlg = 28933;
						}
						else
						{
							if (SBStrUtils.__Global.StringEquals(_this.EncoderMicalg, "sha512", true))
							{
								DigestAlg = 28934;
							}
							else
							{
								if (SBStrUtils.__Global.StringEquals(_this.EncoderMicalg, "sha3-256", true))
								{
									DigestAlg = 28946;
								}
								else
								{
									if (SBStrUtils.__Global.StringEquals(_this.EncoderMicalg, "sha3-384", true))
									{
										DigestAlg = 28944;
									}
									else
									{
										if (SBStrUtils.__Global.StringEquals(_this.EncoderMicalg, "sha3-512", true))
										{
											DigestAlg = 28945;
										}
										else
										{
											if (SBStrUtils.__Global.StringEquals(_this.EncoderMicalg, "blake2s-128", true))
											{
												DigestAlg = 28947;
											}
											else
											{
												if (SBStrUtils.__Global.StringEquals(_this.EncoderMicalg, "blake2s-160", true))
												{
													DigestAlg = 28948;
												}
												else
												{
													if (SBStrUtils.__Global.StringEquals(_this.EncoderMicalg, "blake2s-224", true))
													{
														DigestAlg = 28949;
													}
													else
													{
														if (SBStrUtils.__Global.StringEquals(_this.EncoderMicalg, "blake2s-256", true))
														{
															DigestAlg = 28950;
														}
														else
														{
															if (SBStrUtils.__Global.StringEquals(_this.EncoderMicalg, "blake2b-160", true))
															{
																DigestAlg = 28951;
															}
															else
															{
																if (SBStrUtils.__Global.StringEquals(_this.EncoderMicalg, "blake2b-256", true))
																{
																	DigestAlg = 28952;
																}
																else
																{
																	if (SBStrUtils.__Global.StringEquals(_this.EncoderMicalg, "blake2b-384", true))
																	{
																		DigestAlg = 28953;
																	}
																	else
																	{
																		if (SBStrUtils.__Global.StringEquals(_this.EncoderMicalg, "blake2b-512", true))
																		{
																			DigestAlg = 28954;
																		}
																		else
																		{
																			throw new ElSMimeException(81927, "Unknown digest algorithm specified: {0}", _this.EncoderMicalg);
																		}
																	}
																}
															}
														}
													}
												}
											}
										}
									}
								}
							}
						}
					}
				}
			}
			// InPlace is decided only after the digest lookup, so an unknown micalg never leaves a
			// temporary stream behind.
			InPlace = (Dest != null) ? ((object)Source == (object)Dest) : true;
			if (InPlace)
			{
				Dest = new System.IO.MemoryStream();
			}
			try
			{
				if (!Embedded)
				{
					fHideContentFields = true;
					err = fElMessagePart.Header.Assemble(ref hdr, Charset, Encoding, this);
					fHideContentFields = false;
					if (err != 0 && err != 1)
					{
						throw new ElSMimeException(81923, err, "Failed to assemble the original part header");
					}
					SBMIMEStream.__Global.WriteStringToStream(hdr, Dest, 0L, -1L);
					SBMIMEStream.__Global.WriteStringToStream((byte[])SBConstants.__Global.CRLFByteArray, Dest, 0L, -1L);
					SBUtils.__Global.ReleaseString(ref hdr);
				}
				else
				{
					if (ClearFormat)
					{
						// This header carries the same fBoundary as the separators written below.
						// Without that shared value, a reader could not split the content part
						// from the signature part.
						string ct = string.Format("Content-Type: multipart/signed; charset=\"{0}\";\r\n\tprotocol=\"application/pkcs7-signature\"; micalg={1};\r\n\tboundary=\"{2}\"\r\n", Charset, _this.EncoderMicalg, fBoundary);
						buf = SBUtils.__Global.BytesOfString(ct);
						SBUtils.__Global.ReleaseString(ref ct);
						SBMIMEStream.__Global.WriteStringToStream(buf, Dest, 0L, -1L);
						SBUtils.__Global.ReleaseArray(ref buf);
					}
					else
					{
						string sType = string.Format("Content-Type: application/pkcs7-mime; smime-type=signed-data;\r\n\tname=smime.p7m; charset=\"{0}\"\r\nContent-Transfer-Encoding: base64\r\nContent-Disposition: attachment; filename=smime.p7m\r\n", Charset);
						buf = SBUtils.__Global.BytesOfString(sType);
						SBUtils.__Global.ReleaseString(ref sType);
						SBMIMEStream.__Global.WriteStringToStream(buf, Dest, 0L, -1L);
						SBUtils.__Global.ReleaseArray(ref buf);
						SBMIMEStream.__Global.WriteStringToStream((byte[])SBConstants.__Global.CRLFByteArray, Dest, 0L, -1L);
					}
				}
				// Clear-format layout: a preamble line (only when not embedded, from MIMEPrefix or
				// a fixed sentence), a blank line, --boundary, the Source bytes, --boundary, the
				// signature part header and a blank line. The base64 signature and the closing
				// --boundary-- follow after signing.
				if (ClearFormat)
				{
					if (!Embedded)
					{
						if (SBStrUtils.__Global.StringIsEmpty(fElMessagePart.ParentMessage.MIMEPrefix))
						{
							buf = SBUtils.__Global.BytesOfString("This is a multi-part message in MIME format");
						}
						else
						{
							buf = SBUtils.__Global.BytesOfString(fElMessagePart.ParentMessage.MIMEPrefix);
						}
						SBMIMEStream.__Global.WriteStringToStream(buf, Dest, 0L, -1L);
						SBUtils.__Global.ReleaseArray(ref buf);
						SBMIMEStream.__Global.WriteStringToStream((byte[])SBConstants.__Global.CRLFByteArray, Dest, 0L, -1L);
					}
					SBMIMEStream.__Global.WriteStringToStream((byte[])SBConstants.__Global.CRLFByteArray, Dest, 0L, -1L);
					SBMIMEStream.__Global.WriteStringToStream((byte[])SBConstants.__Global.TwoDashesByteArray, Dest, 0L, -1L);
					buf = SBUtils.__Global.BytesOfString(fBoundary);
					SBMIMEStream.__Global.WriteStringToStream(buf, Dest, 0L, -1L);
					SBUtils.__Global.ReleaseArray(ref buf);
					SBMIMEStream.__Global.WriteStringToStream((byte[])SBConstants.__Global.CRLFByteArray, Dest, 0L, -1L);
					// Source is copied unchanged from offset 0. DecoderCheckSign later reads these
					// same raw bytes of the first subpart back from the stream to verify them.
					SBStreams.__Global.CopyStream(Source, Dest, 0L, SBStreams.__Global.StreamSize(Source), false);
					SBMIMEStream.__Global.WriteStringToStream((byte[])SBConstants.__Global.CRLFByteArray, Dest, 0L, -1L);
					SBMIMEStream.__Global.WriteStringToStream((byte[])SBConstants.__Global.TwoDashesByteArray, Dest, 0L, -1L);
					buf = SBUtils.__Global.BytesOfString(fBoundary);
					SBMIMEStream.__Global.WriteStringToStream(buf, Dest, 0L, -1L);
					SBUtils.__Global.ReleaseArray(ref buf);
					SBMIMEStream.__Global.WriteStringToStream((byte[])SBConstants.__Global.CRLFByteArray, Dest, 0L, -1L);
					buf = SBUtils.__Global.BytesOfString("Content-Type: application/pkcs7-signature; name=smime.p7s\r\nContent-Transfer-Encoding: base64\r\nContent-Disposition: attachment; filename=smime.p7s\r\n");
					SBMIMEStream.__Global.WriteStringToStream(buf, Dest, 0L, -1L);
					SBUtils.__Global.ReleaseArray(ref buf);
					SBMIMEStream.__Global.WriteStringToStream((byte[])SBConstants.__Global.CRLFByteArray, Dest, 0L, -1L);
				}
				// Source is rewound so Sign receives it from the first byte, whatever position the
				// copy above left behind.
				Source.Position = 0L;
				DigestedStream = new SBMIMEEnc.TElBase64Stream(Dest, -1, 0);
				try
				{
					// The signature is written through a base64 stream into Dest, and ClearFormat
					// is passed on to the signer.
					Sign(Source, DigestedStream, FIntEncoderSignCertStorage, DigestAlg, Embedded, ClearFormat);
					DigestedStream.Flush();
				}
				finally
				{
					object __temp_object = DigestedStream;
					SBUtils.__Global.FreeAndNil(ref __temp_object);
					DigestedStream = (SBMIMEEnc.TElBase64Stream)__temp_object;
				}
				// The closing delimiter --boundary-- ends the multipart/signed body after the
				// signature.
				if (ClearFormat)
				{
					SBMIMEStream.__Global.WriteStringToStream((byte[])SBConstants.__Global.CRLFByteArray, Dest, 0L, -1L);
					SBMIMEStream.__Global.WriteStringToStream((byte[])SBConstants.__Global.TwoDashesByteArray, Dest, 0L, -1L);
					buf = SBUtils.__Global.BytesOfString(fBoundary);
					SBMIMEStream.__Global.WriteStringToStream(buf, Dest, 0L, -1L);
					SBUtils.__Global.ReleaseArray(ref buf);
					SBMIMEStream.__Global.WriteStringToStream((byte[])SBConstants.__Global.TwoDashesByteArray, Dest, 0L, -1L);
					SBMIMEStream.__Global.WriteStringToStream((byte[])SBConstants.__Global.CRLFByteArray, Dest, 0L, -1L);
				}
				if (InPlace)
				{
					SBStreams.__Global.StreamClear(Source);
					SBStreams.__Global.CopyStream(Dest, Source, 0L, SBStreams.__Global.StreamSize(Dest), false);
				}
			}
			finally
			{
				if (InPlace)
				{
					object __temp_object2 = Dest;
					SBUtils.__Global.FreeAndNil(ref __temp_object2);
					Dest = (System.IO.Stream)__temp_object2;
				}
			}
		}

		/// <summary>
		/// Configures TElSMIMEMessageSigner from the encoder state: provider manager, hash, signing
		/// time and certificate inclusion. IncludeChain is off here, so issuer certificates reach
		/// the signer only through CertStorage, where LoadCertificates puts them when issuer
		/// inclusion is on. A non-zero result throws 81928.
		/// </summary>
		protected internal virtual void Sign(System.IO.Stream Source, System.IO.Stream Dest, SBCustomCertStorage.TElCustomCertStorage CertStorage, int DigestAlgorithm, bool Embedded, bool ClearFormat)
		{
			SBSMIMESignatures.TElSMIMEMessageSigner MsgSigner = null;
			MsgSigner = new SBSMIMESignatures.TElSMIMEMessageSigner(null);
			try
			{
				MsgSigner.CryptoProviderManager = FCryptoProviderManager;
				MsgSigner.CertStorage = CertStorage;
				MsgSigner.HashAlgorithm = DigestAlgorithm;
				MsgSigner.SigningTime = FEncoderSignTime;
				MsgSigner.IncludeCertificates = fEncoderIncludeCertificate;
				MsgSigner.IncludeChain = false;
				int err = MsgSigner.Sign(Source, Dest, ClearFormat, 0L);
				if (err != 0)
				{
					throw new ElSMimeException(81928, err, "Failed to sign data");
				}
			}
			finally
			{
				object __temp_object = MsgSigner;
				SBUtils.__Global.FreeAndNil(ref __temp_object);
				MsgSigner = (SBSMIMESignatures.TElSMIMEMessageSigner)__temp_object;
			}
		}

		/// <summary>
		/// Chains both operations through a temporary stream. When signing comes first,
		/// AssembleSigned runs embedded and writes its own signed header, and AssembleEncrypted
		/// then wraps that result under the part header with content fields hidden. When encryption
		/// comes first, the roles swap. Both internal storages must exist before anything is
		/// written.
		/// </summary>
		protected internal virtual void AssembleSignedAndEncrypted(System.IO.Stream Stream, string Charset, SBMIME.TElHeaderEncoding Encoding)
		{
			System.IO.MemoryStream TempStream = null;
			if (FIntEncoderSignCertStorage == null)
			{
				throw new ElSMimeException(81921, "No signing certificate storage");
			}
			if (FIntEncoderCryptCertStorage == null)
			{
				throw new ElSMimeException(81924, "No encryption certificate storage");
			}
			TempStream = new System.IO.MemoryStream();

			try
			{
				if (fEncoderSignBeforeCrypt)
				{
					AssembleSigned(Stream, TempStream, true, fEncoderSignOnlyClearFormat, Charset, Encoding);
					SBStreams.__Global.StreamRewind(TempStream);
					// Stream is the final destination of the second pass, so it is cleared before
					// that pass writes into it.
					SBStreams.__Global.StreamClear(Stream);
					AssembleEncrypted(TempStream, Stream, false, Charset, Encoding);
				}
				else
				{
					AssembleEncrypted(Stream, TempStream, true, Charset, Encoding);
					SBStreams.__Global.StreamRewind(TempStream);
					SBStreams.__Global.StreamClear(Stream);
					AssembleSigned(TempStream, Stream, false, fEncoderSignOnlyClearFormat, Charset, Encoding);
				}
			}
			finally
			{
				object __temp_object = TempStream;
				SBUtils.__Global.FreeAndNil(ref __temp_object);
				TempStream = (System.IO.MemoryStream)__temp_object;
			}
		}

		/// <summary>
		/// Callback from the assembler for each stage of writing this part; bIsHandled reports
		/// whether the handler dealt with the current item. Stages must arrive in order: astBefore
		/// sets the mode, certificates and boundary, the header stages rewrite content fields, and
		/// astAfter transforms the finished bytes in Destination.
		/// </summary>
		protected internal override int OnAssemble(SBMIMEStream.TAnsiStringMIMEStream Destination, string Charset, SBMIME.TElHeaderEncoding HeaderEncoding, string BodyEncoding, string AttachEncoding, SBMIME.TElOnAssembleState State, int Item, string sBoundary, ref bool bIsHandled, ref bool bStopAssemble)
		{
			TElMessagePartHandlerSMime _this = this;
			int retCode = 0;
			bIsHandled = false;
			// When assembly is being stopped, only the cleanup at astAfter runs, so the storages
			// created at astBefore are still released.
			if (bStopAssemble)
			{
				if (State == SBMIME.TElOnAssembleState.astAfter)
				{
					ReleaseResources();
				}
				return retCode;
			}
			// Parts that were not set up for signing or encryption at astBefore pass through every
			// other stage unchanged.
			if (State != SBMIME.TElOnAssembleState.astBefore && fSMimeType == TElSMimeType.smtUnknown)
			{
				return retCode;
			}
			switch (State)
			{
				case SBMIME.TElOnAssembleState.astBefore:
					ReleaseResources();
					// Resources from an earlier run are dropped first. A part with neither signing
					// nor encryption requested, or with no parent message, stays smtUnknown and is
					// assembled normally.
					if ((!_this.EncoderSigned && !_this.EncoderCrypted) || fElMessagePart.ParentMessage == null)
					{
						return retCode;
					}
					if (_this.EncoderSigned && _this.EncoderCrypted)
					{
						fSMimeType = TElSMimeType.smtSignAndCrypt;
						FIntEncoderCryptCertStorage = new SBCustomCertStorage.TElMemoryCertStorage(null);
						FIntEncoderSignCertStorage = new SBCustomCertStorage.TElMemoryCertStorage(null);
					}
					else
					{
						if (_this.EncoderSigned)
						{
							fSMimeType = TElSMimeType.smtSignOnly;
							FIntEncoderSignCertStorage = new SBCustomCertStorage.TElMemoryCertStorage(null);
						}
						else
						{
							if (_this.EncoderCrypted)
							{
								fSMimeType = TElSMimeType.smtCryptOnly;
								FIntEncoderCryptCertStorage = new SBCustomCertStorage.TElMemoryCertStorage(null);
							}
							else
							{
								return retCode;
							}
						}
					}
					if (!_this.LoadCertificates(FIntEncoderSignCertStorage, FIntEncoderCryptCertStorage))
					{
						return retCode;
					}
					// A boundary is generated for every mode. It is shared by the Content-Type
					// written in the header stages and by the body that AssembleSigned writes.
					fBoundary = SBMIME.TElMultiPartList.MetaClass.Instance.GenerateBoundary();
					break;
				case SBMIME.TElOnAssembleState.astAfter:
					// Destination is passed as both source and target, so each Assemble* routine
					// works in place through its own temporary stream. The default branch covers
					// smtSignAndCrypt. ReleaseResources runs even when the routine throws.
					if (!bIsHandled && !bStopAssemble)
					{
						try
						{
							switch (fSMimeType)
							{
								case TElSMimeType.smtSignOnly:
									AssembleSigned(Destination, Destination, false, fEncoderSignOnlyClearFormat, Charset, HeaderEncoding);
									break;
								case TElSMimeType.smtCryptOnly:
									AssembleEncrypted(Destination, Destination, false, Charset, HeaderEncoding);
									break;
								default:
									AssembleSignedAndEncrypted(Destination, Charset, HeaderEncoding);
									break;
							}
						}
						finally
						{
							ReleaseResources();
						}
						retCode = 0;
						return retCode;
					}
					else
					{
						ReleaseResources();
					}
					break;
				// During a hidden-content header pass, address fields are left to the default
				// path; otherwise they are reported as handled.
				case SBMIME.TElOnAssembleState.astAddressFieldBefore:
					if (!fHideContentFields)
					{
						bIsHandled = true;
					}
					break;
				case SBMIME.TElOnAssembleState.astHeaderFieldsBefore:
					// Reset at the start of each header pass so that astHeaderFieldsAfter can tell
					// whether a Content-Type field was met.
					fContentTypeHandled = false;
					break;
				case SBMIME.TElOnAssembleState.astHeaderFieldItem:
					// Inside a hidden-content pass, the part's own Content-Type is replaced with
					// the S/MIME one. Its Content-Transfer-Encoding and Content-Disposition are
					// reported handled without being written here, because the pkcs7-mime headers
					// written below carry their own.
					if (fHideContentFields)
					{
						SBMIME.TElMessageHeaderField fld = null;
						fld = fElMessagePart.Header.GetField(Item);
						if (fld != null)
						{
							if (SBMIME.__Global.WideSameText(fld.Name, "Content-Type"))
							{
								bIsHandled = true;
								fContentTypeHandled = true;
								string sType = "";
								// Header choice per mode. Sign-only gives multipart/signed in
								// clear format, otherwise signed-data. Encrypt-only gives
								// enveloped-data. Sign-and-encrypt uses the outer layer's header:
								// enveloped-data when signing runs first, else the signed header
								// of the chosen format.
								switch (fSMimeType)
								{
									case TElSMimeType.smtSignOnly:
										if (fEncoderSignOnlyClearFormat)
										{
											sType = string.Format("Content-Type: multipart/signed; charset=\"{0}\";\r\n\tprotocol=\"application/pkcs7-signature\"; micalg={1};\r\n\tboundary=\"{2}\"\r\n", Charset, fEncoderMicalg, fBoundary);
											byte[] buf = SBUtils.__Global.BytesOfString(sType);
											SBUtils.__Global.ReleaseString(ref sType);
											SBMIMEStream.__Global.WriteStringToStream(buf, Destination, 0L, -1L);
											SBUtils.__Global.ReleaseArray(ref buf);
										}
										else
										{
											sType = string.Format("Content-Type: application/pkcs7-mime; smime-type=signed-data;\r\n\tname=smime.p7m; charset=\"{0}\"\r\nContent-Transfer-Encoding: base64\r\nContent-Disposition: attachment; filename=smime.p7m\r\n", Charset);
											byte[] buf = SBUtils.__Global.BytesOfString(sType);
											SBUtils.__Global.ReleaseString(ref sType);
											SBMIMEStream.__Global.WriteStringToStream(buf, Destination, 0L, -1L);
											SBUtils.__Global.ReleaseArray(ref buf);
										}
										break;
									case TElSMimeType.smtCryptOnly:
										sType = string.Format("Content-Type: application/pkcs7-mime; smime-type=enveloped-data;\r\n\tname=smime.p7m; charset=\"{0}\"\r\nContent-Transfer-Encoding: base64\r\nContent-Disposition: attachment; filename=smime.p7m\r\n", Charset);
										byte[] buf2 = SBUtils.__Global.BytesOfString(sType);
										SBUtils.__Global.ReleaseString(ref sType);
										SBMIMEStream.__Global.WriteStringToStream(buf2, Destination, 0L, -1L);
										SBUtils.__Global.ReleaseArray(ref buf2);
										break;
									default:
										if (fEncoderSignBeforeCrypt)
										{
											sType = string.Format("Content-Type: application/pkcs7-mime; smime-type=enveloped-data;\r\n\tname=smime.p7m; charset=\"{0}\"\r\nContent-Transfer-Encoding: base64\r\nContent-Disposition: attachment; filename=smime.p7m\r\n", Charset);
											byte[] buf3 = SBUtils.__Global.BytesOfString(sType);
											SBUtils.__Global.ReleaseString(ref sType);
											SBMIMEStream.__Global.WriteStringToStream(buf3, Destination, 0L, -1L);
											SBUtils.__Global.ReleaseArray(ref buf3);
										}
										else
										{
											if (!fEncoderSignOnlyClearFormat)
											{
												sType = string.Format("Content-Type: application/pkcs7-mime; smime-type=signed-data;\r\n\tname=smime.p7m; charset=\"{0}\"\r\nContent-Transfer-Encoding: base64\r\nContent-Disposition: attachment; filename=smime.p7m\r\n", Charset);
												byte[] buf3 = SBUtils.__Global.BytesOfString(sType);
												SBUtils.__Global.ReleaseString(ref sType);
												SBMIMEStream.__Global.WriteStringToStream(buf3, Destination, 0L, -1L);
												SBUtils.__Global.ReleaseArray(ref buf3);
											}
											else
											{
												sType = string.Format("Content-Type: multipart/signed; charset=\"{0}\";\r\n\tprotocol=\"application/pkcs7-signature\"; micalg={1};\r\n\tboundary=\"{2}\"\r\n", Charset, fEncoderMicalg, fBoundary);
												byte[] buf3 = SBUtils.__Global.BytesOfString(sType);
												SBUtils.__Global.ReleaseString(ref sType);
												SBMIMEStream.__Global.WriteStringToStream(buf3, Destination, 0L, -1L);
												SBUtils.__Global.ReleaseArray(ref buf3);
											}
										}
										break;
								}
							}
							else
							{
								if (SBMIME.__Global.WideSameText(fld.Name, "Content-Transfer-Encoding"))
								{
									bIsHandled = true;
								}
								else
								{
									if (SBMIME.__Global.WideSameText(fld.Name, "Content-Disposition"))
									{
										bIsHandled = true;
									}
								}
							}
						}
					}
					else
					{
						// Outside a hidden pass, Content-Type and Content-Transfer-Encoding take
						// the default path. Other fields are reported handled when they are
						// message-scope fields or when EncoderSignRootHeader is off.
						SBMIME.TElMessageHeaderField fld = null;
						fld = fElMessagePart.Header.GetField(Item);
						if (fld != null)
						{
							if (SBMIME.__Global.WideSameText(fld.Name, "Content-Type") || SBMIME.__Global.WideSameText(fld.Name, "Content-Transfer-Encoding"))
							{
								bIsHandled = false;
							}
							else
							{
								bIsHandled = (SBMIME.__Global.IsMessageScopeField(fld.Name) || !fEncoderSignRootHeader);
							}
						}
					}
					break;
				case SBMIME.TElOnAssembleState.astHeaderFieldsAfter:
					// If the part header had no Content-Type field at all, the S/MIME one is
					// written after the other fields, using the same per-mode choice as above.
					if (!fContentTypeHandled && fHideContentFields)
					{
						fContentTypeHandled = true;
						string sType = "";
						switch (fSMimeType)
						{
							case TElSMimeType.smtSignOnly:
								if (fEncoderSignOnlyClearFormat)
								{
									sType = string.Format("Content-Type: multipart/signed; charset=\"{0}\";\r\n\tprotocol=\"application/pkcs7-signature\"; micalg={1};\r\n\tboundary=\"{2}\"\r\n", Charset, fEncoderMicalg, fBoundary);
									byte[] buf = SBUtils.__Global.BytesOfString(sType);
									SBUtils.__Global.ReleaseString(ref sType);
									SBMIMEStream.__Global.WriteStringToStream(buf, Destination, 0L, -1L);
									SBUtils.__Global.ReleaseArray(ref buf);
								}
								else
								{
									sType = string.Format("Content-Type: application/pkcs7-mime; smime-type=signed-data;\r\n\tname=smime.p7m; charset=\"{0}\"\r\nContent-Transfer-Encoding: base64\r\nContent-Disposition: attachment; filename=smime.p7m\r\n", Charset);
									byte[] buf = SBUtils.__Global.BytesOfString(sType);
									SBUtils.__Global.ReleaseString(ref sType);
									SBMIMEStream.__Global.WriteStringToStream(buf, Destination, 0L, -1L);
									SBUtils.__Global.ReleaseArray(ref buf);
								}
								break;
							case TElSMimeType.smtCryptOnly:
								sType = string.Format("Content-Type: application/pkcs7-mime; smime-type=enveloped-data;\r\n\tname=smime.p7m; charset=\"{0}\"\r\nContent-Transfer-Encoding: base64\r\nContent-Disposition: attachment; filename=smime.p7m\r\n", Charset);
								byte[] buf2 = SBUtils.__Global.BytesOfString(sType);
								SBUtils.__Global.ReleaseString(ref sType);
								SBMIMEStream.__Global.WriteStringToStream(buf2, Destination, 0L, -1L);
								SBUtils.__Global.ReleaseArray(ref buf2);
								break;
							default:
								if (fEncoderSignBeforeCrypt)
								{
									sType = string.Format("Content-Type: application/pkcs7-mime; smime-type=enveloped-data;\r\n\tname=smime.p7m; charset=\"{0}\"\r\nContent-Transfer-Encoding: base64\r\nContent-Disposition: attachment; filename=smime.p7m\r\n", Charset);
									byte[] buf3 = SBUtils.__Global.BytesOfString(sType);
									SBUtils.__Global.ReleaseString(ref sType);
									SBMIMEStream.__Global.WriteStringToStream(buf3, Destination, 0L, -1L);
									SBUtils.__Global.ReleaseArray(ref buf3);
								}
								else
								{
									if (!fEncoderSignOnlyClearFormat)
									{
										sType = string.Format("Content-Type: application/pkcs7-mime; smime-type=signed-data;\r\n\tname=smime.p7m; charset=\"{0}\"\r\nContent-Transfer-Encoding: base64\r\nContent-Disposition: attachment; filename=smime.p7m\r\n", Charset);
										byte[] buf3 = SBUtils.__Global.BytesOfString(sType);
										SBUtils.__Global.ReleaseString(ref sType);
										SBMIMEStream.__Global.WriteStringToStream(buf3, Destination, 0L, -1L);
										SBUtils.__Global.ReleaseArray(ref buf3);
									}
									else
									{
										sType = string.Format("Content-Type: multipart/signed; charset=\"{0}\";\r\n\tprotocol=\"application/pkcs7-signature\"; micalg={1};\r\n\tboundary=\"{2}\"\r\n", Charset, fEncoderMicalg, fBoundary);
										byte[] buf3 = SBUtils.__Global.BytesOfString(sType);
										SBUtils.__Global.ReleaseString(ref sType);
										SBMIMEStream.__Global.WriteStringToStream(buf3, Destination, 0L, -1L);
										SBUtils.__Global.ReleaseArray(ref buf3);
									}
								}
								break;
						}
					}
					break;
			}

			return retCode;
		}

		/// <summary>
		/// Runs the S/MIME decode once the parser reaches pstProcessEnd for this part, unless the
		/// state is both handled and stopped. This handler acts as its own root, so error bits
		/// collect here. The result is 0 when clean, 1 when decoded but with error bits set, and 9
		/// when decoding failed.
		/// </summary>
		protected internal override int OnParse(System.IO.Stream Source, string Boundary, string HeaderCharset, string BodyCharset, short AOptions, bool IgnoreHeaderNativeCharset, bool IgnoreBodyNativeCharset, bool bActivatePartHandlers, SBMIME.TElOnParseState State, int Item, ref bool bIsHandled, ref bool bStopParse)
		{
			TElMessagePartHandlerSMime _this = this;
			int retCode = 0;
			if (State == SBMIME.TElOnParseState.pstProcessEnd && !(bIsHandled && bStopParse))
			{
				if (_this.DecoderDecode(HeaderCharset, BodyCharset, AOptions, IgnoreHeaderNativeCharset, IgnoreBodyNativeCharset, bActivatePartHandlers, this))
				{
					if (fErrors != 0)
					{
						retCode = 1;
					}
				}
				else
				{
					retCode = 9;
				}
			}
			return retCode;
		}

		/// <summary>
		/// Builds fErrorText from fErrors, falling back to the base behaviour when no bit is set.
		/// The mask is scanned from 256 down to 1, so messages appear highest bit first, and bits
		/// with no text here add nothing. Example: fErrors = 10 gives " Invalid signature.
		/// Signature part not found.".
		/// </summary>
		protected internal override void SetError()
		{
			if (fErrors == 0)
			{
				base.SetError();
				return;
			}
			fErrorText = "";
			short err = 256;
			while (err > 0)
			{
				if ((err & fErrors) == err)
				{
					switch (err)
					{
						case 1:
							fErrorText = fErrorText + " Cannot check S/MIME Message. Message was corrupted.";
							break;
						case 2:
							fErrorText = fErrorText + " Signature part not found.";
							break;
						case 4:
							fErrorText = fErrorText + " Body part not found.";
							break;
						case 8:
							fErrorText = fErrorText + " Invalid signature.";
							break;
						case 16:
							fErrorText = fErrorText + " Signing certificate mismatch.";
							break;
						case 32:
							fErrorText = fErrorText + " Encrypting certificate mismatch.";
							break;
					}
				}
				err >>= 1;
			}
		}

		protected internal void SetCryptoProviderManager(SBCryptoProv.TElCustomCryptoProviderManager Value)
		{
			FCryptoProviderManager = Value;
		}

		/// <summary>
		/// Ends an assembly run: the mode goes back to smtUnknown, the internal storages are freed,
		/// hiding is switched off and the boundary is released. It runs at astBefore, at astAfter
		/// and on a stopped assembly, including when nothing was set up.
		/// </summary>
		protected internal virtual void ReleaseResources()
		{
			fSMimeType = TElSMimeType.smtUnknown;
			object __temp_object = FIntEncoderSignCertStorage;
			SBUtils.__Global.FreeAndNil(ref __temp_object);
			FIntEncoderSignCertStorage = (SBCustomCertStorage.TElMemoryCertStorage)__temp_object;
			object __temp_object2 = FIntEncoderCryptCertStorage;
			SBUtils.__Global.FreeAndNil(ref __temp_object2);
			FIntEncoderCryptCertStorage = (SBCustomCertStorage.TElMemoryCertStorage)__temp_object2;
			fHideContentFields = false;
			SBUtils.__Global.ReleaseString(ref fBoundary);
		}

		/// <summary>
		/// Registers the handler globally the first time the type is used. If a handler whose
		/// description is "SMIMECAdES" (compared case-insensitively) is already registered, this
		/// one is not added.
		/// </summary>
		static TElMessagePartHandlerSMime()
		{
			for (int i = 0, _end_ = SBMIME.__Global.RegisteredMessagePartHandlers.GetHandlersCount() - 1; i <= _end_; i++)
			{
				SBMIME.TElMessagePartHandler.MetaClass HandlerClass = SBMIME.__Global.RegisteredMessagePartHandlers.GetHandlerClass(i);
				if (SBStrUtils.__Global.SameText(HandlerClass.GetDescription(), "SMIMECAdES"))
				{
					return;
				}
			}
			SBMIME.__Global.RegisteredMessagePartHandlers.AddHandler(TElMessagePartHandlerSMime.MetaClass.Instance);
		}

		public new static string GetDescription()
		{
			return GetHandlerDescription(TElMessagePartHandlerSMime.MetaClass.Instance);
		}

		/// <summary>
		/// The constructor runs Clear, so the defaults set there, not the field initializers, form
		/// the starting state.
		/// </summary>
		public TElMessagePartHandlerSMime(object aParams) : base(aParams)
		{
			Clear();
		}

		/// <summary>
		/// Clear already frees the owned decoder objects, so the FreeAndNil calls that follow it
		/// find those fields null.
		/// </summary>
		public override void Destroy()
		{
			Clear();
			object __temp_object = fDecryptedStream;
			SBUtils.__Global.FreeAndNil(ref __temp_object);
			fDecryptedStream = (SBMIMEStream.TAnsiStringMIMEStream)__temp_object;
			object __temp_object2 = fDecoderSignCertStorage;
			SBUtils.__Global.FreeAndNil(ref __temp_object2);
			fDecoderSignCertStorage = (SBCustomCertStorage.TElCustomCertStorage)__temp_object2;
			object __temp_object3 = fDecoderCryptCertStorage;
			SBUtils.__Global.FreeAndNil(ref __temp_object3);
			fDecoderCryptCertStorage = (SBCustomCertStorage.TElCustomCertStorage)__temp_object3;
			object __temp_object4 = fDecoderDecodedPart;
			SBUtils.__Global.FreeAndNil(ref __temp_object4);
			fDecoderDecodedPart = (SBMIME.TElMessagePart)__temp_object4;
			base.Destroy();
		}

		/// <summary>
		/// fErrors is reset before decoding so that bits from an earlier decode do not carry into
		/// this one.
		/// </summary>
		public override int Decode(bool bActivatePartHandlers)
		{
			int result = 0;
			fErrors = (short) 0;
			result = base.Decode(bActivatePartHandlers);
			return result;
		}

		/// <summary>
		/// True for a part with a Content-Type field whose type is application and whose subtype is
		/// pkcs7-mime or x-pkcs7-mime, compared case-insensitively. A null part, a missing field or
		/// an empty type or subtype gives false.
		/// </summary>
		protected internal bool IsApplicationPkcsData(SBMIME.TElMessagePart mp)
		{
			bool result = false;
			if (mp == null)
			{
				return result;
			}
			SBMIME.TElMessageHeaderField fld = null;
			fld = mp.Header.GetField("Content-Type", 0);
			if (fld == null)
			{
				return result;
			}
			string contentType = default(string);
			string contentSubtype = default(string);
			contentType = mp.ContentType;
			contentSubtype = mp.ContentSubtype;
			if (((contentType == null) ? 0 : contentType.Length) != 0 && ((contentSubtype == null) ? 0 : contentSubtype.Length) != 0 && SBMIME.__Global.WideSameText(contentType, "application"))
			{
				if (SBMIME.__Global.WideSameText(contentSubtype, "pkcs7-mime") || SBMIME.__Global.WideSameText(contentSubtype, "x-pkcs7-mime"))
				{
					result = true;
				}
			}
			return result;
		}

		/// <summary>
		/// The same test as IsApplicationPkcsData, with the added rule that the smime-type
		/// parameter of Content-Type must equal wsSMimeType, case-insensitively.
		/// </summary>
		protected internal bool IsApplicationPkcsDataSMimeType(SBMIME.TElMessagePart mp, string wsSMimeType)
		{
			bool result = false;
			if (mp == null)
			{
				return result;
			}
			SBMIME.TElMessageHeaderField fld = null;
			fld = mp.Header.GetField("Content-Type", 0);
			if (fld == null)
			{
				return result;
			}
			string contentType = default(string);
			string contentSubtype = default(string);
			contentType = mp.ContentType;
			contentSubtype = mp.ContentSubtype;
			if (((contentType == null) ? 0 : contentType.Length) != 0 && ((contentSubtype == null) ? 0 : contentSubtype.Length) != 0 && SBMIME.__Global.WideSameText(contentType, "application"))
			{
				if (SBMIME.__Global.WideSameText(contentSubtype, "pkcs7-mime") || SBMIME.__Global.WideSameText(contentSubtype, "x-pkcs7-mime"))
				{
					string sType = fld.GetParamValue("smime-type");
					if (SBMIME.__Global.WideSameText(sType, wsSMimeType))
					{
						result = true;
					}
				}
			}
			return result;
		}

		protected internal bool IsApplicationPkcsDataSMimeTypeEnveloped(SBMIME.TElMessagePart mp)
		{
			TElMessagePartHandlerSMime _this = this;
			bool result = _this.IsApplicationPkcsDataSMimeType(mp, "enveloped-data");
			return result;
		}

		protected internal bool IsApplicationPkcsDataSMimeTypeSigned(SBMIME.TElMessagePart mp)
		{
			TElMessagePartHandlerSMime _this = this;
			bool result = _this.IsApplicationPkcsDataSMimeType(mp, "signed-data");
			return result;
		}

		/// <summary>
		/// A leaf part counts as S/MIME when any ancestor does, through the recursive Parent check.
		/// Otherwise it is judged by its own Content-Type: application pkcs7-mime, x-pkcs7-mime or
		/// pkcs10; application/octet-stream with a p7m, p7s, p7c, p10 or aps filename extension; or
		/// multipart/signed with a pkcs7-signature protocol.
		/// </summary>
		protected internal bool IsSMime(SBMIME.TElMessagePart mp)
		{
			TElMessagePartHandlerSMime _this = this;
			bool result = false;
			if (mp == null)
			{
				return result;
			}
			if (!mp.IsMultipart() && mp.Parent != null)
			{
				result = _this.IsSMime(mp.Parent);
				if (result)
				{
					return result;
				}
			}
			SBMIME.TElMessageHeaderField fld = null;
			fld = mp.Header.GetField("Content-Type", 0);
			if (fld == null)
			{
				return result;
			}
			string contentType = default(string);
			string contentSubtype = default(string);
			contentType = mp.ContentType;
			contentSubtype = mp.ContentSubtype;
			if (((contentType == null) ? 0 : contentType.Length) != 0 && ((contentSubtype == null) ? 0 : contentSubtype.Length) != 0)
			{
				if (SBMIME.__Global.WideSameText(contentType, "application"))
				{
					if (SBMIME.__Global.WideSameText(contentSubtype, "pkcs7-mime") || SBMIME.__Global.WideSameText(contentSubtype, "x-pkcs7-mime") || SBMIME.__Global.WideSameText(contentSubtype, "pkcs10"))
					{
						result = true;
					}
					else
					{
						if (SBMIME.__Global.WideSameText(contentSubtype, "octet-stream"))
						{
							// Here the filename is taken from the Content-Type parameters, and
							// only the text after the last dot is compared.
							string sName = fld.GetParamValue("filename");
							int pos = SBStrUtils.__Global.WidePosLast(".", sName);
							if (pos > 0)
							{
								sName = SBStrUtils.__Global.StringSubstring(sName, pos + 1, ((sName == null) ? 0 : sName.Length) - pos);
								if (SBMIME.__Global.WideSameText(sName, "p7m") || SBMIME.__Global.WideSameText(sName, "p7s") || SBMIME.__Global.WideSameText(sName, "p7c") || SBMIME.__Global.WideSameText(sName, "p10") || SBMIME.__Global.WideSameText(sName, "aps"))
								{
									result = true;
								}
							}
						}
					}
				}
				else
				{
					if (mp.IsMultipart() && SBMIME.__Global.WideSameText(contentSubtype, "signed"))
					{
						string protocol = "";
						protocol = fld.GetParamValue("protocol");
						if (SBMIME.__Global.WideSameText(protocol, "application/pkcs7-signature") || SBMIME.__Global.WideSameText(protocol, "application/x-pkcs7-signature"))
						{
							result = true;
						}
					}
				}
			}
			return result;
		}

		/// <summary>
		/// A multipart part qualifies by Content-Type multipart/signed with a pkcs7-signature
		/// protocol. A leaf qualifies when it is an S/MIME attachment, its parent passes this same
		/// test, and its Content-Disposition filename ends in p7s or aps. That leaf case matches
		/// the signature subpart of a multipart/signed.
		/// </summary>
		protected internal bool IsSignedOnly(SBMIME.TElMessagePart mp)
		{
			TElMessagePartHandlerSMime _this = this;
			SBMIME.TElMessageHeaderField fld = null;
			string sType = default(string);
			int pos = 0;
			bool result = false;
			if (mp == null)
			{
				return result;
			}
			if (mp.IsMultipart())
			{
				fld = mp.Header.GetField("Content-Type", 0);
				if (fld == null)
				{
					return result;
				}
				if (!SBMIME.__Global.WideSameText(fld.Value, "multipart/signed"))
				{
					return result;
				}
				sType = fld.GetParamValue("protocol");
				if (SBMIME.__Global.WideSameText(sType, "application/pkcs7-signature") || SBMIME.__Global.WideSameText(sType, "application/x-pkcs7-signature"))
				{
					result = true;
				}
			}
			else
			{
				if (mp.IsAttachment() && _this.IsSMime(mp))
				{
					if (!_this.IsSignedOnly(mp.Parent))
					{
						return result;
					}
					fld = mp.Header.GetField("Content-Disposition", 0);
					if (fld == null)
					{
						return result;
					}
					sType = fld.GetParamValue("filename");
					pos = SBStrUtils.__Global.WidePosLast(".", sType);
					if (pos > 0)
					{
						sType = SBStrUtils.__Global.StringSubstring(sType, pos + 1, ((sType == null) ? 0 : sType.Length) - pos);
						if (SBMIME.__Global.WideSameText(sType, "p7s") || SBMIME.__Global.WideSameText(sType, "aps"))
						{
							result = true;
						}
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Only the multipart half of IsSignedOnly; every leaf part returns false. DecoderDecode
		/// and MustStoreMultiPartSourceData use it to recognise a multipart/signed body.
		/// </summary>
		protected internal bool IsSignedOnlyClearFormat(SBMIME.TElMessagePart mp)
		{
			SBMIME.TElMessageHeaderField fld = null;
			string sType = "";
			bool result = false;
			if (mp == null)
			{
				return result;
			}
			if (mp.IsMultipart())
			{
				fld = mp.Header.GetField("Content-Type", 0);
				if (fld == null)
				{
					return result;
				}
				if (!SBMIME.__Global.WideSameText(fld.Value, "multipart/signed"))
				{
					return result;
				}
				sType = fld.GetParamValue("protocol");
				if (SBMIME.__Global.WideSameText(sType, "application/pkcs7-signature") || SBMIME.__Global.WideSameText(sType, "application/x-pkcs7-signature"))
				{
					result = true;
				}
			}
			return result;
		}

		/// <summary>
		/// Broader than IsSignedOnly. It also accepts an S/MIME attachment whose smime-type is
		/// signed-data and whose Content-Disposition filename ends in p7m, p7c or p10.
		/// </summary>
		protected internal bool IsSigned(SBMIME.TElMessagePart mp)
		{
			TElMessagePartHandlerSMime _this = this;
			SBMIME.TElMessageHeaderField fld = null;
			string sType = default(string);
			int pos = 0;
			bool result = false;
			if (mp == null)
			{
				return result;
			}
			result = _this.IsSignedOnly(mp);
			if (!result && mp.IsAttachment() && _this.IsSMime(mp))
			{
				fld = mp.Header.GetField("Content-Type", 0);
				if (fld == null)
				{
					return result;
				}
				sType = fld.GetParamValue("smime-type");
				if (!SBMIME.__Global.WideSameText(sType, "signed-data"))
				{
					return result;
				}
				fld = mp.Header.GetField("Content-Disposition", 0);
				if (fld == null)
				{
					return result;
				}
				sType = fld.GetParamValue("filename");
				pos = SBStrUtils.__Global.WidePosLast(".", sType);
				if (pos > 0)
				{
					sType = SBStrUtils.__Global.StringSubstring(sType, pos + 1, ((sType == null) ? 0 : sType.Length) - pos);
					if (SBMIME.__Global.WideSameText(sType, "p7m") || SBMIME.__Global.WideSameText(sType, "p7c") || SBMIME.__Global.WideSameText(sType, "p10"))
					{
						result = true;
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Returns the first From address in lowercase, or an empty string. If the header has no
		/// parsed address list but does have a raw From field, that field is parsed, deleted and
		/// replaced by the list, so the header changes as a side effect. A parse failure frees the
		/// list unless DefaultExceptionHandler asks for a rethrow.
		/// </summary>
		protected internal string GetSenderAddress(SBMIME.TElMessagePart mp)
		{
			TElMessagePartHandlerSMime _this = this;
			SBMIME.TElMessageHeader header = null;
			SBMIME.TElMessageHeaderField fld = null;
			SBMIME.TElMailAddressList lst = null;
			SBMIME.TElMailAddress addr = null;
			string result = default(string);
			SBUtils.__Global.SetLength(ref result, 0);
			if (mp == null)
			{
				return result;
			}
			header = mp.Header;
			if (header == null)
			{
				return result;
			}
			lst = header.GetMailAddressList("From", 0);
			if (lst == null)
			{
				fld = header.GetField("From", 0);
				if (fld == null)
				{
					return result;
				}
				lst = new SBMIME.TElMailAddressList();
				try
				{
					lst.Parse(fld.Body);
					header.DeleteField("From", 0);
					lst.FieldName = "From";
					header.AddMailAddressList(lst);
				}
				catch (System.Exception e)
				{
					if (SBBaseClasses.__Global.DefaultExceptionHandler(e, _this.InternalObjectID))
					{
						throw;
					}
					object __temp_object = lst;
					SBUtils.__Global.FreeAndNil(ref __temp_object);
					lst = (SBMIME.TElMailAddressList)__temp_object;
				}
			}
			if (lst == null)
			{
				return result;
			}
			// Only the first entry counts. A first entry that is not an address yields an empty
			// result.
			addr = lst.GetAddressFromAll(0);
			if (addr != null && addr.IsAddress())
			{
				result = SBChSUnicode.__Global.WideLowerCase(addr.Address);
			}
			return result;
		}

		/// <summary>
		/// A nested part without a From address falls back to the parent message's main part. The
		/// main part itself never asks twice.
		/// </summary>
		protected internal string GetSenderAddress()
		{
			TElMessagePartHandlerSMime _this = this;
			string result = default(string);
			if (fElMessagePart == null)
			{
				SBUtils.__Global.SetLength(ref result, 0);
				return result;
			}
			result = _this.GetSenderAddress(fElMessagePart);
			if (((result == null) ? 0 : result.Length) == 0 && fElMessagePart.ParentMessage != null && (object)fElMessagePart.ParentMessage.MainPart != (object)fElMessagePart)
			{
				SBMIME.TElMailAddressList lst = fElMessagePart.ParentMessage.From;
				result = _this.GetSenderAddress(fElMessagePart.ParentMessage.MainPart);
			}
			return result;
		}

		/// <summary>
		/// Verifies a clear-format multipart/signed part, where the first subpart is the signed
		/// content and the last subpart is the signature. The signature state goes to this handler,
		/// while error bits and collected certificates go to RootHandler, which defaults to this
		/// handler. The state leaves smbsNull at once, so the check runs only once per reset.
		/// </summary>
		protected internal void DecoderCheckSign(TElMessagePartHandlerSMime RootHandler = null)
		{
			TElMessagePartHandlerSMime _this = this;
			SBMIME.TElMessagePart mp = null;
			SBMIME.TElMessagePart sign = null;
			int sLen = 0;
			int iErrCode = 0;
			SBMIME.TElMessageHeader hdr = null;
			byte[] data = null;
			string ACharset = null;
			string boundary = null;
			string senderMail = default(string);
			SBSMIMESignatures.TElSMIMEMessageVerifier sMimeMsgVerifier = null;
			SBMIMEStream.TAnsiStringMIMEStream msg_body = null;
			SBMIMEStream.TAnsiStringMIMEStream msg_sign = null;
			SBCustomCertStorage.TElCustomCertStorage[] CertStorages = new SBCustomCertStorage.TElCustomCertStorage[2];
			bool bIsCertStorages = false;
			int cs_counter = 0;
			if (fDecoderSignIsCorrectly != TElSMimeBoolState.smbsNull)
			{
				return;
			}
			fDecoderSigned = false;
			fDecoderSignIsCorrectly = TElSMimeBoolState.smbsFalse;
			if (RootHandler == null)
			{
				RootHandler = _this;
			}
			mp = fElMessagePart;
			// Verification needs the original bytes from the parse stream. Without a stream and a
			// valid start position, bit 64 is set and nothing else runs.
			if (!(mp.Stream != null && mp.StreamPosBegin >= 0))
			{
				RootHandler.fErrors = (short) (RootHandler.fErrors | 64);
				return;
			}
			// Structure check: the part must be a multipart/signed with the pkcs7-signature
			// protocol and have subparts; otherwise bit 1 is set.
			if (!(mp.IsMultipart() && mp.PartsCount > 0 && _this.IsSignedOnly(mp)))
			{
				RootHandler.fErrors = (short) (RootHandler.fErrors | 1);
				return;
			}
			CertStorages[0] = null;
			CertStorages[1] = null;
			cs_counter = 0;
			// Only a non-empty caller storage is used, and slot 1 always stays null.
			if (fCertificatesStorage != null)
			{
				if (fCertificatesStorage.Count > 0)
				{
					CertStorages[cs_counter] = fCertificatesStorage;
					cs_counter++;
				}
			}
			bIsCertStorages = cs_counter > 0;
			sign = null;
			// The signature must be the last subpart and must itself pass IsSignedOnly; otherwise
			// bit 2 is set. A single subpart means there is no content part, which gives bit 4.
			if (mp.PartsCount > 0 && _this.IsSMime(mp))
			{
				sign = mp.GetPart(mp.PartsCount - 1);
				if (!_this.IsSignedOnly(sign))
				{
					sign = null;
				}
			}
			if (sign == null)
			{
				RootHandler.fErrors = (short) (RootHandler.fErrors | 2);
				return;
			}
			if (mp.PartsCount == 1)
			{
				RootHandler.fErrors = (short) (RootHandler.fErrors | 4);
				return;
			}
			msg_body = null;
			msg_sign = new SBMIMEStream.TAnsiStringMIMEStream();

			try
			{
				msg_body = new SBMIMEStream.TAnsiStringMIMEStream(sign.BodyLen);
				byte[] db = sign.Data;
				// If the signature part's data is not loaded, its header is read again from the
				// stream at its recorded position and the part is reparsed with options 7 to fill
				// Data. A part still without data afterwards gets bit 2.
				if ((db != null ? db.Length : 0) == 0 && sign.Stream != null && sign.StreamPosBegin > 0 && sign.BodyLen > 0 && sign.Header != null && sign.Header.StreamPosBegin > 0)
				{
					mp.Stream.Position = sign.Header.StreamPosBegin;
					if (mp.ParentMessage != null)
					{
						data = SBMIME.__Global.GetHeaderFromStream(mp.Stream, mp.ParentMessage.MaxHeaderSize);
					}
					else
					{
						data = SBMIME.__Global.GetHeaderFromStream(mp.Stream);
					}
					hdr = new SBMIME.TElMessageHeader();
					try
					{
						hdr.StreamPosBegin = sign.Header.StreamPosBegin;
						ACharset = mp.HeaderCharSet;
						hdr.Parse(data, ref ACharset, false);
						SBUtils.__Global.ReleaseString(ref data);
						SBUtils.__Global.SetLength(ref boundary, 0);
						hdr.BodyLen = sign.Header.BodyLen;
						sign.Parse(hdr, mp.Stream, boundary, mp.HeaderCharSet, mp.BodyCharSet, 7, true, true, false);
						hdr = null;
					}
					finally
					{
						object __temp_object = hdr;
						SBUtils.__Global.FreeAndNil(ref __temp_object);
						hdr = (SBMIME.TElMessageHeader)__temp_object;
					}
				}
				if (((sign.Data != null) ? sign.Data.Length : 0) > 0)
				{
					msg_body.Memory = sign.Data;
				}
				else
				{
					RootHandler.fErrors = (short) (RootHandler.fErrors | 2);
					return;
				}
				// msg_body now holds the last subpart's data. msg_sign receives the first
				// subpart's raw bytes, read from its header's stream position for Header.BodyLen
				// plus BodyLen bytes. Example: 40 and 200 read 240 bytes.
				if (mp.PartsCount > 0)
				{
					sLen = mp.GetPart(0).Header.BodyLen + mp.GetPart(0).BodyLen;
				}
				else
				{
					sLen = 0;
				}
				if (sLen > 0)
				{
					msg_sign.Size = sLen;
					mp.Stream.Position = mp.GetPart(0).Header.StreamPosBegin;
					mp.Stream.Read(msg_sign.Memory, 0, sLen);
				}
				sMimeMsgVerifier = new SBSMIMESignatures.TElSMIMEMessageVerifier(null);
				sMimeMsgVerifier.CryptoProviderManager = FCryptoProviderManager;

				try
				{
					try
					{
						sMimeMsgVerifier.VerificationOptions = (short) (sMimeMsgVerifier.VerificationOptions | 32);
						// With a caller storage, each non-null slot is tried until one verifies
						// with code 0. Without one, VerifyDetached runs once with no CertStorage
						// assigned.
						if (bIsCertStorages)
						{
							if (CertStorages != null)
							{
								for (cs_counter = 0; cs_counter < CertStorages.Length; cs_counter++)
								{
									if (CertStorages[cs_counter] != null)
									{
										sMimeMsgVerifier.CertStorage = CertStorages[cs_counter];
										iErrCode = sMimeMsgVerifier.VerifyDetached(msg_sign.Memory, msg_body.Memory);
										if (iErrCode == 0)
										{
											fDecoderSignIsCorrectly = TElSMimeBoolState.smbsTrue;
											break;
										}
									}
								}
							}
						}
						else
						{
							iErrCode = sMimeMsgVerifier.VerifyDetached(msg_sign.Memory, msg_body.Memory);
							if (iErrCode == 0)
							{
								fDecoderSignIsCorrectly = TElSMimeBoolState.smbsTrue;
							}
						}
						// Hash, signing time and identifiers are recorded even when verification
						// fails. A result that carries no certificate at all is treated as
						// unverified.
						FDecoderHashAlgorithm = sMimeMsgVerifier.HashAlgorithm;
						FDecoderSignTime = sMimeMsgVerifier.SigningTime;
						_this.CopyCertIDs(sMimeMsgVerifier);
						if (sMimeMsgVerifier.Certificates == null || sMimeMsgVerifier.Certificates.Count == 0)
						{
							fDecoderSignIsCorrectly = TElSMimeBoolState.smbsFalse;
						}
						// For an unverified signature, the message certificates are still merged
						// into the root handler's storage, and bit 8 is set.
						if (fDecoderSignIsCorrectly != TElSMimeBoolState.smbsTrue)
						{
							__Global.MergeCertStorages(ref RootHandler.fDecoderSignCertStorage, sMimeMsgVerifier.Certificates, RootHandler.DecoderIncludeIssuerCertificates);
							RootHandler.fErrors = (short) (RootHandler.fErrors | 8);
							return;
						}
						// A verified signature must also match the sender. With no From address,
						// or with no certificate whose subject e-mail or alternative name matches,
						// the certificates are merged and bit 16 is set, while the signature state
						// itself stays smbsTrue.
						senderMail = _this.GetSenderAddress();
						if (((senderMail == null) ? 0 : senderMail.Length) == 0)
						{
							__Global.MergeCertStorages(ref RootHandler.fDecoderSignCertStorage, sMimeMsgVerifier.Certificates, RootHandler.DecoderIncludeIssuerCertificates);
							RootHandler.fErrors = (short) (RootHandler.fErrors | 16);
							return;
						}
						SBStringList.TElStringList addresses = null;
						SBLists.TElByteArrayList raw_values = null;
						SBX509.TElX509Certificate cert = null;
						int p = -1;
						int i = 0;
						int j = 0;
						try
						{
							addresses = new SBStringList.TElStringList();
							raw_values = new SBLists.TElByteArrayList();
							p = -1;
							cert = null;
							int _stop = sMimeMsgVerifier.Certificates.Count - 1;
							i = 0;
							j = 0;
							if (i <= _stop)
							{
								_stop++;
								do
								{
									cert = sMimeMsgVerifier.Certificates[i];
									cert.SubjectRDN.GetValuesByOID((byte[])SBConstants.__Global.SB_CERT_OID_EMAIL, raw_values);
									int _stop2 = raw_values.Count - 1;
									j = 0;
									if (j <= _stop2)
									{
										_stop2++;
										do
										{
											addresses.Add(SBChSUnicode.__Global.WideLowerCase(SBUtils.__Global.StringOfBytes(raw_values[j])));
											j++;
										} while (j != _stop2);
									}
									if (addresses.IndexOf(senderMail) >= 0)
									{
										p = i;
										break;
									}
									if ((64 & cert.Extensions.Included) != 0 && cert.Extensions.SubjectAlternativeName.Content.ContainsEmailAddress(senderMail))
									{
										p = i;
										break;
									}
									addresses.Clear();
									i++;
								} while (i != _stop);
							}
							if (p < 0)
							{
								__Global.MergeCertStorages(ref RootHandler.fDecoderSignCertStorage, sMimeMsgVerifier.Certificates, RootHandler.DecoderIncludeIssuerCertificates);
								RootHandler.fErrors = (short) (RootHandler.fErrors | 16);
								return;
							}
						}
						finally
						{
							object __temp_object2 = addresses;
							SBUtils.__Global.FreeAndNil(ref __temp_object2);
							addresses = (SBStringList.TElStringList)__temp_object2;
							object __temp_object3 = raw_values;
							SBUtils.__Global.FreeAndNil(ref __temp_object3);
							raw_values = (SBLists.TElByteArrayList)__temp_object3;
							SBUtils.__Global.ReleaseString(ref senderMail);
						}
						// Only the matching certificate is added, followed by its issuers: first
						// those among the message certificates, then those in the verifier's
						// CertStorage. cert still refers to the match because the search loop
						// broke on it.
						__Global.AddCertificate(ref RootHandler.fDecoderSignCertStorage, sMimeMsgVerifier.Certificates, p);
						if (RootHandler.DecoderIncludeIssuerCertificates && sMimeMsgVerifier.Certificates != null)
						{
							i = sMimeMsgVerifier.Certificates.GetIssuerCertificate(cert);
							while (i >= 0)
							{
								cert = sMimeMsgVerifier.Certificates[i];
								if (!RootHandler.fDecoderSignCertStorage.IsPresent(cert))
								{
									RootHandler.fDecoderSignCertStorage.Add(cert, false);
								}
								i = sMimeMsgVerifier.Certificates.GetIssuerCertificate(cert);
							}
							if (sMimeMsgVerifier.CertStorage != null)
							{
								cert = sMimeMsgVerifier.Certificates[p];
								i = sMimeMsgVerifier.CertStorage.GetIssuerCertificate(cert);
								while (i >= 0)
								{
									cert = sMimeMsgVerifier.CertStorage[i];
									if (!RootHandler.fDecoderSignCertStorage.IsPresent(cert))
									{
										RootHandler.fDecoderSignCertStorage.Add(cert, false);
									}
									i = sMimeMsgVerifier.CertStorage.GetIssuerCertificate(cert);
								}
							}
						}
					}
					finally
					{
						object __temp_object4 = sMimeMsgVerifier;
						SBUtils.__Global.FreeAndNil(ref __temp_object4);
						sMimeMsgVerifier = (SBSMIMESignatures.TElSMIMEMessageVerifier)__temp_object4;
					}
				}
				catch (System.Exception e)
				{
					// Exceptions during verification are swallowed unless DefaultExceptionHandler
					// asks for a rethrow, and the state then stays smbsFalse.
					if (SBBaseClasses.__Global.DefaultExceptionHandler(e, _this.InternalObjectID))
					{
						throw;
					}
				}
			}
			finally
			{
				object __temp_object5 = msg_body;
				SBUtils.__Global.FreeAndNil(ref __temp_object5);
				msg_body = (SBMIMEStream.TAnsiStringMIMEStream)__temp_object5;
				object __temp_object6 = msg_sign;
				SBUtils.__Global.FreeAndNil(ref __temp_object6);
				msg_sign = (SBMIMEStream.TAnsiStringMIMEStream)__temp_object6;
			}
		}

		/// <summary>
		/// Decodes this part, called from OnParse with this handler as root, or from DecodeCrypted
		/// for a nested layer with the outer root. It clears earlier results first. A
		/// multipart/signed part goes to DecoderCheckSign, a pkcs7-mime part goes through
		/// GetMessageBody to DecodeSigned or DecodeCrypted, and anything else returns false.
		/// </summary>
		protected internal bool DecoderDecode(string HeaderCharset, string BodyCharset, short AOptions, bool IgnoreHeaderNativeCharset, bool IgnoreBodyNativeCharset, bool bActivatePartHandlers, TElMessagePartHandlerSMime RootHandler)
		{
			TElMessagePartHandlerSMime _this = this;
			DecodeContext locals = new DecodeContext();
			locals.Owner = this;
			locals.RootHandler = RootHandler;
			locals.HeaderCharset = HeaderCharset;
			locals.IgnoreHeaderNativeCharset = IgnoreHeaderNativeCharset;
			locals.AOptions = AOptions;
			locals.BodyCharset = BodyCharset;
			locals.IgnoreBodyNativeCharset = IgnoreBodyNativeCharset;
			locals.bActivatePartHandlers = bActivatePartHandlers;
			locals.CertStorages = new SBCustomCertStorage.TElCustomCertStorage[2];
			bool result = false;
			locals.fElMessagePart = fElMessagePart;
			object __temp_object = fDecoderDecodedPart;
			SBUtils.__Global.FreeAndNil(ref __temp_object);
			fDecoderDecodedPart = (SBMIME.TElMessagePart)__temp_object;
			object __temp_object2 = fDecryptedStream;
			SBUtils.__Global.FreeAndNil(ref __temp_object2);
			fDecryptedStream = (SBMIMEStream.TAnsiStringMIMEStream)__temp_object2;
			object __temp_object3 = fDecoderSignCertStorage;
			SBUtils.__Global.FreeAndNil(ref __temp_object3);
			fDecoderSignCertStorage = (SBCustomCertStorage.TElCustomCertStorage)__temp_object3;
			object __temp_object4 = fDecoderCryptCertStorage;
			SBUtils.__Global.FreeAndNil(ref __temp_object4);
			fDecoderCryptCertStorage = (SBCustomCertStorage.TElCustomCertStorage)__temp_object4;
			fDecoderSigned = false;
			fDecoderCrypted = false;
			fDecoderSignIsCorrectly = TElSMimeBoolState.smbsNull;
			// A clear-format signature succeeds only when it verifies. No decoded part is
			// produced, because the content is already an ordinary subpart.
			if (_this.IsSignedOnlyClearFormat(locals.fElMessagePart))
			{
				fDecoderSigned = true;
				_this.DecoderCheckSign(locals.RootHandler);
				result = fDecoderSignIsCorrectly == TElSMimeBoolState.smbsTrue;
				return result;
			}
			if (!_this.IsApplicationPkcsData(locals.fElMessagePart))
			{
				return result;
			}
			locals.bIsCertStorages = LoadCertStorages(ref locals);
			locals.msgBody = null;
			locals.smBase64Encoder = null;
			locals.msgBody64 = null;
			try
			{
				if (!GetMessageBody(ref locals))
				{
					return result;
				}
				if (_this.IsApplicationPkcsDataSMimeTypeSigned(locals.fElMessagePart))
				{
					result = DecodeSigned(ref locals, locals.fElMessagePart, ref fDecoderDecodedPart);
				}
				else
				{
					// For a part whose smime-type parameter matches an empty string, signed
					// decoding is tried first. If that throws and DefaultExceptionHandler does not
					// ask for a rethrow, decryption is tried instead.
					if (_this.IsApplicationPkcsDataSMimeType(locals.fElMessagePart, ""))
					{
						try
						{
							result = DecodeSigned(ref locals, locals.fElMessagePart, ref fDecoderDecodedPart);
						}
						catch (System.Exception e)
						{
							if (SBBaseClasses.__Global.DefaultExceptionHandler(e, _this.InternalObjectID))
							{
								throw;
							}
							result = DecodeCrypted(ref locals, locals.fElMessagePart, ref fDecoderDecodedPart);
						}
					}
					else
					{
						result = DecodeCrypted(ref locals, locals.fElMessagePart, ref fDecoderDecodedPart);
					}
				}
				// Only the root handler publishes the decoded part as fDecodedPart. Nested
				// handlers leave it in fDecoderDecodedPart for DecodeCrypted to collect.
				if (fDecoderDecodedPart != null && (object)locals.RootHandler == (object)this)
				{
					fDecodedPart = fDecoderDecodedPart;
					fDecoderDecodedPart = null;
				}
			}
			finally
			{
				// msgBody64 is the stream the decoded part was parsed from. When it became
				// fDecodedPart's stream, the part is told to dispose of it instead of it being
				// freed here; in every other case it is freed now.
				if (fDecodedPart != null ? (object)locals.msgBody64 != (object)fDecodedPart.Stream : true)
				{
					object __temp_object5 = locals.msgBody64;
					SBUtils.__Global.FreeAndNil(ref __temp_object5);
					locals.msgBody64 = (SBMIMEStream.TAnsiStringMIMEStream)__temp_object5;
				}
				else
				{
					fDecodedPart.DisposeStream = true;
				}
				object __temp_object6 = locals.msgBody;
				SBUtils.__Global.FreeAndNil(ref __temp_object6);
				locals.msgBody = (SBMIMEStream.TAnsiStringMIMEStream)__temp_object6;
				object __temp_object7 = locals.smBase64Encoder;
				SBUtils.__Global.FreeAndNil(ref __temp_object7);
				locals.smBase64Encoder = (SBMIMEEnc.TElBase64Stream)__temp_object7;
			}
			return result;
		}

		/// <summary>
		/// True only for a clear-format signed part whose handler is not yet activated. These are
		/// the parts whose raw bytes DecoderCheckSign reads back from the stream by position.
		/// </summary>
		protected internal override bool MustStoreMultiPartSourceData()
		{
			TElMessagePartHandlerSMime _this = this;
			bool result = false;
			if (fElMessagePart == null || fElMessagePart.IsActivatedMessagePartHandler)
			{
				return result;
			}
			if (_this.IsSignedOnlyClearFormat(fElMessagePart))
			{
				result = true;
			}
			return result;
		}

		/// <summary>
		/// DecodeCrypted uses the setter to clear a nested handler's result after taking it, so
		/// that handler no longer holds the part.
		/// </summary>
		protected internal SBMIME.TElMessagePart DecoderDecodedPart
		{
			get
			{
				return fDecoderDecodedPart;
			}
			
			set
			{
				fDecoderDecodedPart = value;
			}
		}

		protected internal void SetEncoderCryptCertStorage(SBCustomCertStorage.TElCustomCertStorage Value)
		{
			FEncoderCryptCertStorage = Value;
		}

		protected internal void SetEncoderSignCertStorage(SBCustomCertStorage.TElCustomCertStorage Value)
		{
			FEncoderSignCertStorage = Value;
		}

		public bool UseSystemCertificates
		{
			get
			{
				return fUseSystemCertificates;
			}
			
			set
			{
				fUseSystemCertificates = value;
			}
		}

		public SBCustomCertStorage.TElCustomCertStorage CertificatesStorage
		{
			get
			{
				return fCertificatesStorage;
			}
			
			set
			{
				fCertificatesStorage = value;
			}
		}

		/// <summary>
		/// -1 selects every certificate that has a private key; see LoadCertificates for the full
		/// rule.
		/// </summary>
		public int SigningCertIndex
		{
			get
			{
				return FSigningCertIndex;
			}
			
			set
			{
				FSigningCertIndex = value;
			}
		}

		/// <summary>
		/// Passed to every encryptor, signer, verifier and decryptor this handler creates.
		/// </summary>
		public SBCryptoProv.TElCustomCryptoProviderManager CryptoProviderManager
		{
			get
			{
				return FCryptoProviderManager;
			}
			
			set
			{
				TElMessagePartHandlerSMime _this = this;
				_this.SetCryptoProviderManager(value);
			}
		}

		/// <summary>
		/// Read-only view of the bitmask described at fErrors; SetError turns it into text.
		/// </summary>
		public short Errors
		{
			get
			{
				return fErrors;
			}
		}

		/// <summary>
		/// Structural test on this part's header, and false once the part is known to be encrypted.
		/// It accepts multipart/signed with a pkcs7-signature protocol. It also accepts a
		/// pkcs7-mime entity with smime-type signed-data, a name and a filename ending in p7m,
		/// base64 transfer encoding and attachment disposition, where any missing piece gives
		/// false.
		/// </summary>
		public bool DecoderIsSignedOnly()
		{
			TElMessagePartHandlerSMime _this = this;
			bool result = false;
			if (_this.DecoderIsCrypted())
			{
				return result;
			}
			SBMIME.TElMessagePart mp = fElMessagePart;
			if (mp == null)
			{
				return result;
			}
			SBMIME.TElMessageHeaderField fld = null;
			fld = mp.Header.GetField("Content-Type", 0);
			if (fld == null)
			{
				return result;
			}
			string sType = default(string);
			int pos = 0;
			if (SBMIME.__Global.WideSameText(fld.Value, "multipart/signed"))
			{
				sType = fld.GetParamValue("protocol");
				if (SBMIME.__Global.WideSameText(sType, "application/pkcs7-signature") || SBMIME.__Global.WideSameText(sType, "application/x-pkcs7-signature"))
				{
					result = true;
				}
			}
			else
			{
				if (SBMIME.__Global.WideSameText(fld.Value, "application/pkcs7-mime") || SBMIME.__Global.WideSameText(fld.Value, "application/x-pkcs7-mime"))
				{
					sType = fld.GetParamValue("smime-type");
					if (!SBMIME.__Global.WideSameText(sType, "signed-data"))
					{
						return result;
					}
					sType = fld.GetParamValue("name");
					pos = SBStrUtils.__Global.WidePosLast(".", sType);
					if (pos <= 0)
					{
						return result;
					}
					sType = SBStrUtils.__Global.StringSubstring(sType, pos + 1, ((sType == null) ? 0 : sType.Length) - pos);
					if (!SBMIME.__Global.WideSameText(sType, "p7m"))
					{
						return result;
					}
					fld = mp.Header.GetField("Content-Transfer-Encoding", 0);
					if (fld == null)
					{
						return result;
					}
					if (!SBMIME.__Global.WideSameText(fld.Value, "base64"))
					{
						return result;
					}
					fld = mp.Header.GetField("Content-Disposition", 0);
					if (fld == null)
					{
						return result;
					}
					if (!SBMIME.__Global.WideSameText(fld.Value, "attachment"))
					{
						return result;
					}
					sType = fld.GetParamValue("filename");
					pos = SBStrUtils.__Global.WidePosLast(".", sType);
					if (pos <= 0)
					{
						return result;
					}
					sType = SBStrUtils.__Global.StringSubstring(sType, pos + 1, ((sType == null) ? 0 : sType.Length) - pos);
					if (!SBMIME.__Global.WideSameText(sType, "p7m"))
					{
						return result;
					}
					result = true;
				}
			}
			return result;
		}

		/// <summary>
		/// True once decoding has seen a signature, or when the header structure shows one even
		/// though decoding has not run.
		/// </summary>
		public bool DecoderIsSigned()
		{
			TElMessagePartHandlerSMime _this = this;
			bool result = fDecoderSigned;
			if (!result)
			{
				result = _this.IsSignedOnly(fElMessagePart);
				if (!result)
				{
					result = _this.IsSigned(fElMessagePart);
				}
			}
			return result;
		}

		/// <summary>
		/// True once decoding has decrypted something, or when the Content-Type is pkcs7-mime with
		/// smime-type enveloped-data.
		/// </summary>
		public bool DecoderIsCrypted()
		{
			TElMessagePartHandlerSMime _this = this;
			bool result = false;
			if (fDecoderCrypted)
			{
				result = true;
			}
			else
			{
				result = _this.IsApplicationPkcsDataSMimeTypeEnveloped(fElMessagePart);
			}
			return result;
		}

		/// <summary>
		/// The first read of this property may run the full signature check through
		/// GetDecoderSignIsCorrectly.
		/// </summary>
		public bool DecoderSignIsCorrectly
		{
			get
			{
				TElMessagePartHandlerSMime _this = this;
				return _this.GetDecoderSignIsCorrectly();
			}
		}

		/// <summary>
		/// Null until a decode adds a certificate. The handler owns it and frees it on the next
		/// decode or Clear.
		/// </summary>
		public SBCustomCertStorage.TElCustomCertStorage DecoderSignCertStorage
		{
			get
			{
				return fDecoderSignCertStorage;
			}
		}

		public SBCustomCertStorage.TElCustomCertStorage DecoderCryptCertStorage
		{
			get
			{
				return fDecoderCryptCertStorage;
			}
		}

		/// <summary>
		/// Controls whether issuer chains go into the decoder storages. For signatures it is read
		/// from the root handler; in DecodeCrypted it is read from the handler doing the
		/// decryption.
		/// </summary>
		public bool DecoderIncludeIssuerCertificates
		{
			get
			{
				return fDecoderIncludeIssuerCertificates;
			}
			
			set
			{
				fDecoderIncludeIssuerCertificates = value;
			}
		}

		public SBLists.TSBObjectList DecoderCertIDs
		{
			get
			{
				return FDecoderCertIDs;
			}
		}

		/// <summary>
		/// Set by DecodeCrypted even when decryption fails for lack of a certificate, unless the
		/// decryptor reported 65535.
		/// </summary>
		public int DecoderCryptAlgorithm
		{
			get
			{
				return FDecoderCryptAlgorithm;
			}
		}

		/// <summary>
		/// Taken from the verifier in DecoderCheckSign or DecodeSigned, or copied from a nested
		/// layer in DecodeCrypted.
		/// </summary>
		public int DecoderHashAlgorithm
		{
			get
			{
				return FDecoderHashAlgorithm;
			}
		}

		/// <summary>
		/// The requested modes are read at astBefore of OnAssemble; with neither one set, the part
		/// is assembled unchanged.
		/// </summary>
		public bool EncoderCrypted
		{
			get
			{
				return fEncoderCrypted;
			}
			
			set
			{
				fEncoderCrypted = value;
			}
		}

		/// <summary>
		/// Chooses the nesting order in AssembleSignedAndEncrypted and which outer Content-Type the
		/// header stages write.
		/// </summary>
		public bool EncoderSignBeforeCrypt
		{
			get
			{
				return fEncoderSignBeforeCrypt;
			}
			
			set
			{
				fEncoderSignBeforeCrypt = value;
			}
		}

		public bool EncoderSigned
		{
			get
			{
				return fEncoderSigned;
			}
			
			set
			{
				fEncoderSigned = value;
			}
		}

		/// <summary>
		/// Selects multipart/signed output in AssembleSigned and in the header stages instead of
		/// signed-data.
		/// </summary>
		public bool EncoderSignOnlyClearFormat
		{
			get
			{
				return fEncoderSignOnlyClearFormat;
			}
			
			set
			{
				fEncoderSignOnlyClearFormat = value;
			}
		}

		/// <summary>
		/// The setter validates and lowercases the value through SetEncoderMicalg.
		/// </summary>
		public string EncoderMicalg
		{
			get
			{
				return fEncoderMicalg;
			}
			
			set
			{
				TElMessagePartHandlerSMime _this = this;
				_this.SetEncoderMicalg(value);
			}
		}

		/// <summary>
		/// The setter accepts only the fixed list in SetEncoderCryptAlgorithm.
		/// </summary>
		public int EncoderCryptAlgorithm
		{
			get
			{
				return fEncoderCryptAlgorithm;
			}
			
			set
			{
				TElMessagePartHandlerSMime _this = this;
				_this.SetEncoderCryptAlgorithm(value);
			}
		}

		/// <summary>
		/// The setter accepts values from 32 to 256 through SetEncoderCryptBitsInKey.
		/// </summary>
		public int EncoderCryptBitsInKey
		{
			get
			{
				return fEncoderCryptBitsInKey;
			}
			
			set
			{
				TElMessagePartHandlerSMime _this = this;
				_this.SetEncoderCryptBitsInKey(value);
			}
		}

		/// <summary>
		/// Passed to the signer as IncludeCertificates, and true after Clear.
		/// </summary>
		public bool EncoderIncludeCertificate
		{
			get
			{
				return fEncoderIncludeCertificate;
			}
			
			set
			{
				fEncoderIncludeCertificate = value;
			}
		}

		public bool EncoderIncludeIssuerCertificates
		{
			get
			{
				return fEncoderIncludeIssuerCertificates;
			}
			
			set
			{
				fEncoderIncludeIssuerCertificates = value;
			}
		}

		/// <summary>
		/// Read in the header field stage outside hidden passes: when set, only message-scope
		/// fields are reported handled.
		/// </summary>
		public bool EncoderSignRootHeader
		{
			get
			{
				return fEncoderSignRootHeader;
			}
			
			set
			{
				fEncoderSignRootHeader = value;
			}
		}

		/// <summary>
		/// Handed to the signer unchanged; Clear does not reset it.
		/// </summary>
		public DateTime EncoderSignTime
		{
			get
			{
				return FEncoderSignTime;
			}
			
			set
			{
				FEncoderSignTime = value;
			}
		}

		public DateTime DecoderSignTime
		{
			get
			{
				return FDecoderSignTime;
			}
		}

		/// <summary>
		/// Passed to the encryptor as AlignEncryptedKey.
		/// </summary>
		public bool EncoderAlignEncryptedKey
		{
			get
			{
				return FEncoderAlignEncryptedKey;
			}
			
			set
			{
				FEncoderAlignEncryptedKey = value;
			}
		}

		/// <summary>
		/// Source storage read by LoadCertificates; the handler never frees it.
		/// </summary>
		public SBCustomCertStorage.TElCustomCertStorage EncoderCryptCertStorage
		{
			get
			{
				return FEncoderCryptCertStorage;
			}
			
			set
			{
				TElMessagePartHandlerSMime _this = this;
				_this.SetEncoderCryptCertStorage(value);
			}
		}

		public SBCustomCertStorage.TElCustomCertStorage EncoderSignCertStorage
		{
			get
			{
				return FEncoderSignCertStorage;
			}
			
			set
			{
				TElMessagePartHandlerSMime _this = this;
				_this.SetEncoderSignCertStorage(value);
			}
		}

		/// <summary>
		/// When true, LoadCertificates skips the address match for signing certificates, but a From
		/// address is still required.
		/// </summary>
		public bool EncoderIgnoreCertAddress
		{
			get
			{
				return FEncoderIgnoreCertAddress;
			}
			
			set
			{
				FEncoderIgnoreCertAddress = value;
			}
		}

		public override SBMIME.TElMessagePartHandler.MetaClass GetMetaClass()
		{
			return TElMessagePartHandlerSMime.MetaClass.Instance;
		}

		/// <summary>
		/// Claims multipart/signed only when the protocol parameter is pkcs7-signature or
		/// x-pkcs7-signature, and claims application/pkcs7-mime or x-pkcs7-mime regardless of
		/// parameters. ContentTypeField is read only in the multipart case.
		/// </summary>
		protected internal static bool DoIsSupportedThisContentType(SBMIME.TElMessagePartHandler.MetaClass Meta, string wsContentType, SBMIME.TElMessageHeaderField ContentTypeField, SBMIME.TElMessageHeader Header)
		{
			bool result = false;
			if (SBMIME.__Global.WideSameText(wsContentType, "multipart/signed"))
			{
				result = SBMIME.__Global.WideSameText(ContentTypeField.GetParamValue("protocol"), "application/pkcs7-signature") || SBMIME.__Global.WideSameText(ContentTypeField.GetParamValue("protocol"), "application/x-pkcs7-signature");
			}
			else
			{
				result = SBMIME.__Global.WideSameText(wsContentType, "application/x-pkcs7-mime") || SBMIME.__Global.WideSameText(wsContentType, "application/pkcs7-mime");
			}
			return result;
		}

		/// <summary>
		/// Only multipart/signed is reported as multipart; pkcs7-mime entities count as single
		/// parts.
		/// </summary>
		protected internal static bool DoIsMultipart(SBMIME.TElMessagePartHandler.MetaClass Meta, string wsContentType, SBMIME.TElMessageHeaderField ContentTypeField, SBMIME.TElMessageHeader Header)
		{
			bool result = false;
			result = SBMIME.__Global.WideSameText(wsContentType, "multipart/signed");
			return result;
		}

		/// <summary>
		/// This function and DoIsText below return false for every content type.
		/// </summary>
		protected internal static bool DoIsTextPlain(SBMIME.TElMessagePartHandler.MetaClass Meta, string wsContentType, SBMIME.TElMessageHeaderField ContentTypeField, SBMIME.TElMessageHeader Header)
		{
			bool result = false;
			return result;
		}

		protected internal static bool DoIsText(SBMIME.TElMessagePartHandler.MetaClass Meta, string wsContentType, SBMIME.TElMessageHeaderField ContentTypeField, SBMIME.TElMessageHeader Header)
		{
			bool result = false;
			return result;
		}

		/// <summary>
		/// Returns the fixed description "SMIME". The static constructor checks for a different
		/// description before registering this handler.
		/// </summary>
		public static string GetHandlerDescription(SBMIME.TElMessagePartHandler.MetaClass Meta)
		{
			string result = null;
			result = "SMIME";
			return result;
		}

		/// <summary>
		/// Makes sure the part's Data holds the body bytes and creates the two working streams.
		/// Data that is already filled is kept. Otherwise the raw body is read from the parse
		/// stream at StreamPosBegin, passed through a TElBase64Stream into msgBody, and stored as
		/// Data. It fails only when the owner is not a body part.
		/// </summary>
		private static bool GetMessageBody(ref DecodeContext a)
		{
			bool result = false;
			if (!a.Owner.IsBody())
			{
				return result;
			}
			a.fElMessagePart.DataStream = null;
			a.msgBody = new SBMIMEStream.TAnsiStringMIMEStream();
			a.msgBody64 = new SBMIMEStream.TAnsiStringMIMEStream();
			{
				byte[] db = a.fElMessagePart.Data;
				if ((db != null ? db.Length : 0) > 0)
				{
					a.fElMessagePart.DataSize = ((a.fElMessagePart.Data != null) ? a.fElMessagePart.Data.Length : 0);
				}
				else
				{
					if (a.fElMessagePart.Stream != null && a.fElMessagePart.BodyLen > 0)
					{
						a.msgBody64.Size = a.fElMessagePart.BodyLen;
						a.fElMessagePart.Stream.Position = a.fElMessagePart.StreamPosBegin;
						a.fElMessagePart.Stream.Read(a.msgBody64.Memory, 0, (int) a.msgBody64.Size);
						a.smBase64Encoder = new SBMIMEEnc.TElBase64Stream(a.msgBody64, -1, 0);
						// Capacity is presized to three quarters of the input length, so 400 raw
						// bytes give 300. Squeeze then trims any excess.
						a.msgBody.Capacity = (a.msgBody64.Size / 4 * 3);
						a.smBase64Encoder._CopyTo(a.msgBody, 0L);
						a.msgBody.Squeeze();
						object __temp_object = a.smBase64Encoder;
						SBUtils.__Global.FreeAndNil(ref __temp_object);
						a.smBase64Encoder = (SBMIMEEnc.TElBase64Stream)__temp_object;
						// msgBody64 is emptied so that Verify or Decrypt can use it next as the
						// output buffer.
						a.msgBody64.Clear(0L);
						a.fElMessagePart.Data = a.msgBody.Memory;
						a.fElMessagePart.DataSize = ((a.fElMessagePart.Data != null) ? a.fElMessagePart.Data.Length : 0);
						a.msgBody.Clear(0L);
					}
				}
			}
			result = true;
			return result;
		}

		/// <summary>
		/// Puts the caller storage into slot 0 of the two-slot array when it holds certificates;
		/// slot 1 always stays null. The return value says whether any storage is available.
		/// </summary>
		private static bool LoadCertStorages(ref DecodeContext a)
		{
			a.CertStorages[0] = null;
			a.CertStorages[1] = null;
			int cs_counter = 0;
			if (a.Owner.fCertificatesStorage != null)
			{
				if (a.Owner.fCertificatesStorage.Count > 0)
				{
					a.CertStorages[cs_counter] = a.Owner.fCertificatesStorage;
					cs_counter++;
				}
			}
			bool result = cs_counter > 0;
			return result;
		}

		/// <summary>
		/// Decrypts the enveloped body into msgBody64 and parses the plaintext as a new part.
		/// Decrypt is called twice. The first call uses an empty buffer, and only code 8196 with a
		/// positive algo counts as a size reply. The second call decrypts into a buffer of that
		/// size. Used certificates go to the root handler, and nested S/MIME content is decoded
		/// recursively.
		/// </summary>
		private static bool DecodeCrypted(ref DecodeContext a, SBMIME.TElMessagePart mp, ref SBMIME.TElMessagePart res_mp)
		{
			a.Owner.fDecoderCrypted = true;
			SBMIME.TElMessageHeader header = null;
			SBMessages.TElMessageDecryptor Decryptor = null;
			byte[] data = null;
			string ACharset = null;
			SBX509.TElX509Certificate cert = null;
			byte[] resArr = null;
			bool result = false;
			Decryptor = new SBMessages.TElMessageDecryptor(null);
			Decryptor.CryptoProviderManager = a.Owner.FCryptoProviderManager;
			try
			{
				int algo = 0;
				int err = 0;
				resArr = null;
				err = Decryptor.Decrypt(a.fElMessagePart.Data, ref resArr, ref algo);
				if (!(err == 8196 && algo > 0))
				{
					if (err != 8196)
					{
						throw new ElSMimeException(string.Format("Decrypt message error code: {0}", err));
					}
					else
					{
						if (algo <= 0)
						{
							throw new ElSMimeException("Decrypt message error: can not calculate destination buffer size.");
						}
					}
				}
				a.msgBody64.Size = algo;
				int dl_err = algo;
				bool err_ok = false;
				err = 8194;
				int i = 0;
				// Each slot of CertStorages is tried, null slots included. algo is reset to the
				// size from the first call before each attempt, because Decrypt overwrites it. The
				// buffer size is set to the output length on success and to 0 after a failed
				// attempt.
				int _stop = ((a.CertStorages != null) ? a.CertStorages.Length : 0) - 1;
				i = 0;
				if (i <= _stop)
				{
					_stop++;
					do
					{
						Decryptor.CertStorage = a.CertStorages[i];
						algo = dl_err;
						resArr = a.msgBody64.Memory;
						err = Decryptor.Decrypt(mp.Data, ref resArr, ref algo);
						a.msgBody64.Memory = resArr;
						if (err == 0)
						{
							err_ok = true;
							a.msgBody64.Size = algo;
							break;
						}
						else
						{
							a.msgBody64.Size = 0L;
						}
						i++;
					} while (i != _stop);
				}
				// err starts at 8194 and keeps that value when the last attempt reports it. In
				// that case the algorithm and recipient identifiers are recorded for
				// DecoderCryptAlgorithm and DecoderCertIDs before the throw. Any other code throws
				// with the code in the message.
				if (!err_ok)
				{
					if (err == 8194)
					{
						if (Decryptor.Algorithm != 65535)
						{
							a.Owner.FDecoderCryptAlgorithm = Decryptor.Algorithm;
						}
						a.Owner.CopyCertIDs(Decryptor);
						throw new ElSMimeException(0, 8194, "Certificate needed to decode the message was not found.");
					}
					else
					{
						throw new ElSMimeException(0, err, string.Format("Decrypt message error code: {0}", err));
					}
				}
				if (Decryptor.UsedCertificate < 0)
				{
					throw new ElSMimeException(0, 8194, "Certificate needed to decode the message was not found.");
				}
				// The value 65535 is never stored as the decoded algorithm.
				if (Decryptor.Algorithm != 65535)
				{
					a.Owner.FDecoderCryptAlgorithm = Decryptor.Algorithm;
				}
				// The used certificate is added to the root handler's crypt storage, skipping
				// duplicates. When this handler includes issuers, its issuer chain from the same
				// storage follows.
				__Global.AddCertificate(ref a.RootHandler.fDecoderCryptCertStorage, Decryptor.CertStorage, Decryptor.UsedCertificate);
				if (a.Owner.DecoderIncludeIssuerCertificates && Decryptor.CertStorage != null)
				{
					cert = Decryptor.CertStorage[Decryptor.UsedCertificate];
					i = Decryptor.CertStorage.GetIssuerCertificate(cert);
					while (i >= 0)
					{
						cert = Decryptor.CertStorage[i];
						if (!a.RootHandler.fDecoderCryptCertStorage.IsPresent(cert))
						{
							a.RootHandler.fDecoderCryptCertStorage.Add(cert, false);
						}
						i = Decryptor.CertStorage.GetIssuerCertificate(cert);
					}
				}
				// With option bit 1 set, the header gets start 0 and a length equal to msgBody64's
				// position after GetHeaderFromStream. The part is then parsed with option bit 2
				// added.
				if (a.fElMessagePart.ParentMessage != null)
				{
					data = SBMIME.__Global.GetHeaderFromStream(a.msgBody64, a.fElMessagePart.ParentMessage.MaxHeaderSize);
				}
				else
				{
					data = SBMIME.__Global.GetHeaderFromStream(a.msgBody64);
				}
				header = new SBMIME.TElMessageHeader();
				ACharset = a.HeaderCharset;
				header.Parse(data, ref ACharset, a.IgnoreHeaderNativeCharset);
				SBUtils.__Global.ReleaseString(ref data);
				if ((a.AOptions & 1) == 1)
				{
					header.StreamPosBegin = 0;
					header.BodyLen = (int) a.msgBody64.Position;
				}
				res_mp = SBMIME.TElMessagePart.MetaClass.Instance.CreatePartForHeader(header, a.fElMessagePart.ParentMessage, a.fElMessagePart.Parent);
				string boundary = "";
				result = res_mp.Parse(header, a.msgBody64, boundary, a.HeaderCharset, a.BodyCharset, (short) (a.AOptions | 2), a.IgnoreHeaderNativeCharset, a.IgnoreBodyNativeCharset, a.bActivatePartHandlers) == 0;
				header = null;
				// This applies when the plaintext part received an S/MIME handler and handlers are
				// active. A nested pkcs7-mime body is decoded recursively with options 7 and the
				// same root, and its decoded part replaces the intermediate one, which is freed.
				// An smbsFalse already set on this owner is never overwritten.
				if (res_mp.MessagePartHandler != null && (res_mp.MessagePartHandler as TElMessagePartHandlerSMime) != null && a.bActivatePartHandlers)
				{
					TElMessagePartHandlerSMime lmph = res_mp.MessagePartHandler as TElMessagePartHandlerSMime;
					if (lmph.IsApplicationPkcsData(res_mp))
					{
						result = lmph.DecoderDecode(a.HeaderCharset, a.BodyCharset, 7, a.IgnoreHeaderNativeCharset, a.IgnoreBodyNativeCharset, a.bActivatePartHandlers, a.RootHandler);
						if (lmph.DecoderDecodedPart != null)
						{
							if (lmph.fDecoderSigned)
							{
								a.Owner.fDecoderSigned = lmph.fDecoderSigned;
								a.Owner.FDecoderSignTime = lmph.FDecoderSignTime;
								a.Owner.FDecoderHashAlgorithm = lmph.FDecoderHashAlgorithm;
								if (a.Owner.fDecoderSignIsCorrectly != TElSMimeBoolState.smbsFalse)
								{
									a.Owner.fDecoderSignIsCorrectly = lmph.fDecoderSignIsCorrectly;
								}
							}
							mp = res_mp;
							res_mp = lmph.DecoderDecodedPart;
							lmph.DecoderDecodedPart = null;
							object __temp_object3 = mp;
							SBUtils.__Global.FreeAndNil(ref __temp_object3);
							mp = (SBMIME.TElMessagePart)__temp_object3;
						}
					}
					else
					{
						if (lmph.DecoderIsSignedOnly())
						{
							a.Owner.fDecoderSigned = true;
							if (a.Owner.fDecoderSignIsCorrectly != TElSMimeBoolState.smbsFalse)
							{
								a.Owner.fDecoderSignIsCorrectly = lmph.fDecoderSignIsCorrectly;
							}
							// When the plaintext is a clear-format signed part, success depends on
							// the inner signature being confirmed; any other S/MIME plaintext
							// counts as success.
							result = a.Owner.fDecoderSignIsCorrectly == TElSMimeBoolState.smbsTrue;
						}
						else
						{
							result = true;
						}
					}
				}
			}
			finally
			{
				object __temp_object = Decryptor;
				SBUtils.__Global.FreeAndNil(ref __temp_object);
				Decryptor = (SBMessages.TElMessageDecryptor)__temp_object;
				object __temp_object2 = header;
				SBUtils.__Global.FreeAndNil(ref __temp_object2);
				header = (SBMIME.TElMessageHeader)__temp_object2;
			}
			return result;
		}

		/// <summary>
		/// Verifies a signed-data body and parses the enclosed content. Verify is first called
		/// without a buffer to get the length (code 8196 with a positive l_dl), then again with a
		/// buffer of that size. Signer checks run through CheckSignerCertificate, retrying with
		/// each caller storage if needed. Collected certificates and deferred error bits end up on
		/// the root handler.
		/// </summary>
		private static bool DecodeSigned(ref DecodeContext a, SBMIME.TElMessagePart mp, ref SBMIME.TElMessagePart res_mp)
		{
			VerifyContext locals = new VerifyContext();
			byte[] data = null;
			SBMIME.TElMessageHeader header = null;
			int l_ErrCode = 0;
			bool result = false;
			a.Owner.fDecoderSigned = true;
			string SenderMail = a.Owner.GetSenderAddress();
			locals.vErrors = 0;
			locals.vCertStorage = null;
			locals.sMimeMsgVerifier = new SBSMIMESignatures.TElSMIMEMessageVerifier(null);

			try
			{
				locals.sMimeMsgVerifier.CryptoProviderManager = a.Owner.FCryptoProviderManager;
				locals.sMimeMsgVerifier.VerificationOptions = (short) (locals.sMimeMsgVerifier.VerificationOptions | 32);
				int l_dl = 0;
				data = null;
				locals.iErrCode = locals.sMimeMsgVerifier.Verify(mp.Data, ref data, ref l_dl);
				if (!(locals.iErrCode == 8196 && l_dl > 0))
				{
					if (locals.iErrCode != 8196)
					{
						throw new ElSMimeException(string.Format("Verify message error code: {0}", locals.iErrCode.ToString()));
					}
					else
					{
						if (l_dl <= 0)
						{
							throw new ElSMimeException("Verify message error: can not calculate destination buffer size.");
						}
					}
				}
				a.msgBody64.Size = l_dl;
				bool bDecodeOk = false;
				data = a.msgBody64.Memory;
				locals.iErrCode = locals.sMimeMsgVerifier.Verify(mp.Data, ref data, ref l_dl);
				a.msgBody64.Memory = data;
				// Codes 0, 8272 and 8273 lead to a signer check, but only when the verifier
				// reported at least one signer identifier; otherwise bDecodeOk stays false.
				if ((locals.iErrCode == 0 || locals.iErrCode == 8272 || locals.iErrCode == 8273) && locals.sMimeMsgVerifier.CertIDCount > 0)
				{
					bDecodeOk = CheckSignerCertificate(ref a, ref locals, SenderMail);
				}
				a.Owner.FDecoderSignTime = locals.sMimeMsgVerifier.SigningTime;
				a.Owner.FDecoderHashAlgorithm = locals.sMimeMsgVerifier.HashAlgorithm;
				a.Owner.CopyCertIDs(locals.sMimeMsgVerifier);
				if (!bDecodeOk && a.bIsCertStorages)
				{
					int cs_counter = 0;
					int _stop = ((a.CertStorages != null) ? a.CertStorages.Length : 0) - 1;
					cs_counter = 0;
					if (cs_counter <= _stop)
					{
						_stop++;
						do
						{
							if (a.CertStorages[cs_counter] != null)
							{
								locals.sMimeMsgVerifier.CertStorage = a.CertStorages[cs_counter];
								l_dl = (int) a.msgBody64.Size;
								data = a.msgBody64.Memory;
								locals.iErrCode = locals.sMimeMsgVerifier.Verify(mp.Data, ref data, ref l_dl);
								a.msgBody64.Memory = data;
								if (locals.iErrCode == 0)
								{
									bDecodeOk = CheckSignerCertificate(ref a, ref locals, SenderMail);
									if (bDecodeOk)
									{
										break;
									}
								}
							}
							cs_counter++;
						} while (cs_counter != _stop);
					}
				}
				// If the signature is unconfirmed, codes 8272 and 8273 let decoding go on and set
				// bit 128 or 256 on the root. Code 8194 and any other non-zero code throw. Code 0
				// without confirmation throws the empty storage message.
				if (a.Owner.fDecoderSignIsCorrectly != TElSMimeBoolState.smbsTrue)
				{
					if ((locals.iErrCode == 8272) || (locals.iErrCode == 8273))
					{
						result = true;
						if (locals.iErrCode == 8272)
						{
							a.RootHandler.fErrors = (short) (a.RootHandler.fErrors | 128);
						}
						else
						{
							if (locals.iErrCode == 8273)
							{
								a.RootHandler.fErrors = (short) (a.RootHandler.fErrors | 256);
							}
						}
					}
					else
					{
						if (locals.iErrCode != 0)
						{
							if (locals.iErrCode == 8194)
							{
								throw new ElSMimeException("Certificate needed to sign the message was not found.");
							}
							else
							{
								throw new ElSMimeException(string.Format("Verify message error code: {0}", locals.iErrCode.ToString()));
							}
						}
						else
						{
							throw new ElSMimeException("Certificate storage not specified or the storage is empty.");
						}
					}
				}
				// vCertStorage moves to the root handler when the root has none, and the local
				// reference is cleared so the finally block does not free it. Otherwise it is
				// merged with issuers included.
				a.msgBody64.Size = l_dl;
				if (a.RootHandler.fDecoderSignCertStorage == null)
				{
					a.RootHandler.fDecoderSignCertStorage = locals.vCertStorage;
					locals.vCertStorage = null;
				}
				else
				{
					__Global.MergeCertStorages(ref a.RootHandler.fDecoderSignCertStorage, locals.vCertStorage, true);
				}
				// Error bits held back in vErrors, such as bit 16, are added to the root only when
				// no signer check succeeded.
				if (!bDecodeOk)
				{
					a.RootHandler.fErrors = (short) (a.RootHandler.fErrors + locals.vErrors);
				}
				a.msgBody64.Size = l_dl;
				if (a.fElMessagePart.ParentMessage != null)
				{
					data = SBMIME.__Global.GetHeaderFromStream(a.msgBody64, a.fElMessagePart.ParentMessage.MaxHeaderSize);
				}
				else
				{
					data = SBMIME.__Global.GetHeaderFromStream(a.msgBody64);
				}
				header = new SBMIME.TElMessageHeader();
				a.ACharset = a.HeaderCharset;
				header.Parse(data, ref a.ACharset, a.IgnoreHeaderNativeCharset);
				SBUtils.__Global.ReleaseString(ref data);
				if ((a.AOptions & 1) == 1)
				{
					header.StreamPosBegin = 0;
					header.BodyLen = (int) a.msgBody64.Position;
				}
				res_mp = SBMIME.TElMessagePart.MetaClass.Instance.CreatePartForHeader(header, a.fElMessagePart.ParentMessage, a.fElMessagePart.Parent);
				string boundary = "";
				// Parse results 0 and 1 both count as success. This value replaces any result set
				// earlier in the method.
				l_ErrCode = res_mp.Parse(header, a.msgBody64, boundary, a.HeaderCharset, a.BodyCharset, (short) (a.AOptions | 2), a.IgnoreHeaderNativeCharset, a.IgnoreBodyNativeCharset, a.bActivatePartHandlers);
				if (l_ErrCode == 0 || l_ErrCode == 1)
				{
					result = true;
				}
				else
				{
					result = false;
				}
				header = null;
			}
			finally
			{
				object __temp_object = locals.sMimeMsgVerifier;
				SBUtils.__Global.FreeAndNil(ref __temp_object);
				locals.sMimeMsgVerifier = (SBSMIMESignatures.TElSMIMEMessageVerifier)__temp_object;
				object __temp_object2 = header;
				SBUtils.__Global.FreeAndNil(ref __temp_object2);
				header = (SBMIME.TElMessageHeader)__temp_object2;
				object __temp_object3 = locals.vCertStorage;
				SBUtils.__Global.FreeAndNil(ref __temp_object3);
				locals.vCertStorage = (SBCustomCertStorage.TElCustomCertStorage)__temp_object3;
			}
			return result;
		}

		/// <summary>
		/// Decides whether a verified signature belongs to the sender. It sets the state to true
		/// when the last Verify returned 0, then looks for a certificate whose subject e-mail or
		/// alternative name equals SenderMail. On a match, that certificate and its issuers are
		/// added to vCertStorage and true is returned. Otherwise bit 16 goes into vErrors.
		/// </summary>
		private static bool CheckSignerCertificate(ref DecodeContext a, ref VerifyContext b, string SenderMail)
		{
			SBStringList.TElStringList addresses = null;
			SBLists.TElByteArrayList raw_values = null;
			int p = 0;
			SBX509.TElX509Certificate cert = null;
			int i = 0;
			int j = 0;
			bool result = false;
			// With no certificates the result is false, but an smbsTrue from an earlier attempt is
			// kept.
			if (b.sMimeMsgVerifier.Certificates == null || b.sMimeMsgVerifier.Certificates.Count == 0)
			{
				if (a.Owner.fDecoderSignIsCorrectly != TElSMimeBoolState.smbsTrue)
				{
					a.Owner.fDecoderSignIsCorrectly = TElSMimeBoolState.smbsFalse;
				}
				return result;
			}
			if (b.iErrCode == 0)
			{
				a.Owner.fDecoderSignIsCorrectly = TElSMimeBoolState.smbsTrue;
			}
			if (((SenderMail == null) ? 0 : SenderMail.Length) == 0)
			{
				__Global.MergeCertStorages(ref b.vCertStorage, b.sMimeMsgVerifier.Certificates, a.RootHandler.DecoderIncludeIssuerCertificates);
				b.vErrors = (short) (b.vErrors | 16);
				return result;
			}
			try
			{
				addresses = new SBStringList.TElStringList();
				raw_values = new SBLists.TElByteArrayList();
				p = -1;
				cert = null;
				int _stop = b.sMimeMsgVerifier.Certificates.Count - 1;
				i = 0;
				j = 0;
				if (i <= _stop)
				{
					_stop++;
					do
					{
						cert = b.sMimeMsgVerifier.Certificates[i];
						cert.SubjectRDN.GetValuesByOID((byte[])SBConstants.__Global.SB_CERT_OID_EMAIL, raw_values);
						int _stop2 = raw_values.Count - 1;
						j = 0;
						if (j <= _stop2)
						{
							_stop2++;
							do
							{
								addresses.Add(SBChSUnicode.__Global.WideLowerCase(SBUtils.__Global.StringOfBytes(raw_values[j])));
								j++;
							} while (j != _stop2);
						}
						if (addresses.IndexOf(SenderMail) >= 0)
						{
							p = i;
							break;
						}
						if ((64 & cert.Extensions.Included) != 0 && cert.Extensions.SubjectAlternativeName.Content.ContainsEmailAddress(SenderMail))
						{
							p = i;
							break;
						}
						addresses.Clear();
						i++;
					} while (i != _stop);
				}
				// When an earlier attempt has already filled vCertStorage, a second mismatch adds
				// neither certificates nor a second bit 16.
				if (p < 0)
				{
					if (b.vCertStorage != null)
					{
						return result;
					}
					__Global.MergeCertStorages(ref b.vCertStorage, b.sMimeMsgVerifier.Certificates, a.RootHandler.DecoderIncludeIssuerCertificates);
					b.vErrors = (short) (b.vErrors | 16);
					return result;
				}
			}
			finally
			{
				object __temp_object = addresses;
				SBUtils.__Global.FreeAndNil(ref __temp_object);
				addresses = (SBStringList.TElStringList)__temp_object;
				object __temp_object2 = raw_values;
				SBUtils.__Global.FreeAndNil(ref __temp_object2);
				raw_values = (SBLists.TElByteArrayList)__temp_object2;
			}
			__Global.AddCertificate(ref b.vCertStorage, b.sMimeMsgVerifier.Certificates, p);
			if (a.RootHandler.DecoderIncludeIssuerCertificates && b.sMimeMsgVerifier.Certificates != null)
			{
				i = b.sMimeMsgVerifier.Certificates.GetIssuerCertificate(cert);
				while (i >= 0)
				{
					cert = b.sMimeMsgVerifier.Certificates[i];
					if (!b.vCertStorage.IsPresent(cert))
					{
						b.vCertStorage.Add(cert, false);
					}
					i = b.sMimeMsgVerifier.Certificates.GetIssuerCertificate(cert);
				}
				if (b.sMimeMsgVerifier.CertStorage != null)
				{
					cert = b.sMimeMsgVerifier.Certificates[p];
					i = b.sMimeMsgVerifier.CertStorage.GetIssuerCertificate(cert);
					while (i >= 0)
					{
						cert = b.sMimeMsgVerifier.CertStorage[i];
						if (!b.vCertStorage.IsPresent(cert))
						{
							b.vCertStorage.Add(cert, false);
						}
						i = b.sMimeMsgVerifier.CertStorage.GetIssuerCertificate(cert);
					}
				}
			}
			result = true;
			return result;
		}

		public new class MetaClass : SBMIME.TElMessagePartHandler.MetaClass
		{
			public new static readonly TElMessagePartHandlerSMime.MetaClass Instance = null;

			protected MetaClass()
			{
			}

			static MetaClass()
			{
				Instance = new TElMessagePartHandlerSMime.MetaClass();
			}

			public override Type ActualType()
			{
				return typeof(TElMessagePartHandlerSMime);
			}

			protected internal override bool IsSupportedThisContentType(string wsContentType, SBMIME.TElMessageHeaderField ContentTypeField, SBMIME.TElMessageHeader Header)
			{
				return TElMessagePartHandlerSMime.DoIsSupportedThisContentType(this, wsContentType, ContentTypeField, Header);
			}

			protected internal override bool IsMultipart(string wsContentType, SBMIME.TElMessageHeaderField ContentTypeField, SBMIME.TElMessageHeader Header)
			{
				return TElMessagePartHandlerSMime.DoIsMultipart(this, wsContentType, ContentTypeField, Header);
			}

			protected internal override bool IsTextPlain(string wsContentType, SBMIME.TElMessageHeaderField ContentTypeField, SBMIME.TElMessageHeader Header)
			{
				return TElMessagePartHandlerSMime.DoIsTextPlain(this, wsContentType, ContentTypeField, Header);
			}

			protected internal override bool IsText(string wsContentType, SBMIME.TElMessageHeaderField ContentTypeField, SBMIME.TElMessageHeader Header)
			{
				return TElMessagePartHandlerSMime.DoIsText(this, wsContentType, ContentTypeField, Header);
			}

			public override string GetDescription()
			{
				return TElMessagePartHandlerSMime.GetHandlerDescription(this);
			}

			public override object @new(object aParams)
			{
				return new TElMessagePartHandlerSMime(aParams);
			}
		}

		/// <summary>
		/// State shared by the static decode helpers. Because it is a struct, each helper takes it
		/// by ref so that it sees the streams and storages set by the others.
		/// </summary>
		private struct DecodeContext
		{
			public bool bIsCertStorages;

			public TElMessagePartHandlerSMime Owner;

			public SBMIME.TElMessagePart fElMessagePart;

			/// <summary>
			/// Receives the base64 stage output in GetMessageBody and is emptied once Data holds
			/// it.
			/// </summary>
			public SBMIMEStream.TAnsiStringMIMEStream msgBody;

			/// <summary>
			/// Holds the raw body first, then serves as the output buffer for Decrypt or Verify,
			/// and finally becomes the stream the decoded part is parsed from.
			/// </summary>
			public SBMIMEStream.TAnsiStringMIMEStream msgBody64;

			public SBMIMEEnc.TElBase64Stream smBase64Encoder;

			/// <summary>
			/// Two slots filled by LoadCertStorages, of which only slot 0 is ever set.
			/// </summary>
			public SBCustomCertStorage.TElCustomCertStorage[] CertStorages;

			/// <summary>
			/// Handler that collects error bits and certificates across nested layers.
			/// </summary>
			public TElMessagePartHandlerSMime RootHandler;

			public string HeaderCharset;

			public bool IgnoreHeaderNativeCharset;

			public short AOptions;

			public string BodyCharset;

			public bool IgnoreBodyNativeCharset;

			public bool bActivatePartHandlers;

			public string ACharset;
		}

		/// <summary>
		/// State for one DecodeSigned call: the verifier, its last result code, the certificates
		/// gathered by CheckSignerCertificate, and error bits held back until DecodeSigned knows
		/// whether any attempt succeeded.
		/// </summary>
		private struct VerifyContext
		{
			public SBSMIMESignatures.TElSMIMEMessageVerifier sMimeMsgVerifier;

			public int iErrCode;

			public SBCustomCertStorage.TElCustomCertStorage vCertStorage;

			public short vErrors;
		}
	}
}
