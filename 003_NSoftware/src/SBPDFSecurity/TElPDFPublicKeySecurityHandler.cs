using System;
using SBASN1Tree;
using SBBaseClasses;
using SBCryptoProv;
using SBCustomCertStorage;
using SBCustomCrypto;
using SBDC;
using SBDCDef;
using SBDCSec;
using SBHashFunction;
using SBLists;
using SBMessages;
using SBPDF;
using SBPDFCore;
using SBPKCS7;
using SBPKCS7Utils;
using SBPublicKeyCrypto;
using SBTSPClient;
using SBX509;

namespace SBPDFSecurity
{
	public class TElPDFPublicKeySecurityHandler : TElPDFSecurityHandler
	{
		/// <summary>
		/// Digest identifiers are passed straight to the library's hash, RSA and message signer
		/// classes and compared with their results, so each value has to be the one those classes
		/// use for that digest.
		/// </summary>
		private const int DigestSHA1 = 28929;
		private const int DigestMD5 = 28930;
		private const int DigestMD2 = 28931;
		private const int DigestSHA256 = 28932;
		private const int DigestSHA384 = 28933;
		private const int DigestSHA512 = 28934;
		private const int DigestRIPEMD160 = 28937;
		private const int DigestOther = 28940;
		/// <summary>
		/// ExtractPKCS1HashAlgorithm returns this when no digest can be read from a PKCS#1
		/// signature; BeginHashCalculation then falls back to SHA-1.
		/// </summary>
		private const int AlgorithmUnknown = 32767;

		/// <summary>
		/// InitializeEncryption accepts all seven ciphers as key-encryption algorithms for
		/// recipient envelopes, but only RC4, AES128 and AES256 as the document's stream and string
		/// cipher.
		/// </summary>
		private const int CipherRC4 = 28673;
		private const int CipherDES = 28674;
		private const int Cipher3DES = 28675;
		private const int CipherRC2 = 28676;
		private const int CipherAES128 = 28677;
		private const int CipherAES192 = 28678;
		private const int CipherAES256 = 28679;

		/// <summary>
		/// RSA signature identifiers, chosen from FHashAlgorithm by the switch statements in
		/// ValidateHashPKCS1 and SignHashPKCS1; a digest missing from those switches raises error
		/// 721158.
		/// </summary>
		private const int SignatureMD2RSA = 1;
		private const int SignatureMD5RSA = 2;
		private const int SignatureSHA1RSA = 3;
		private const int SignatureSHA256RSA = 8;
		private const int SignatureSHA384RSA = 9;
		private const int SignatureSHA512RSA = 10;
		private const int SignatureRIPEMD160RSA = 13;

		/// <summary>
		/// Numeric forms of the adbe.pkcs7.s3/s4/s5 subfilters; their order matters, because
		/// LoadCustomEncryptionProps treats anything below SubfilterS5 as keeping its Recipients
		/// array in the encryption dictionary itself.
		/// </summary>
		private const int SubfilterS3 = 3;
		private const int SubfilterS4 = 4;
		private const int SubfilterS5 = 5;

		/// <summary>
		/// DER tag bytes: OCTET STRING, OBJECT IDENTIFIER and SEQUENCE.
		/// </summary>
		private const int Asn1OctetString = 0x04;
		private const int Asn1ObjectId = 0x06;
		private const int Asn1Sequence = 0x30;
		/// <summary>
		/// Constructed context-specific tags [0], [1] and [2] that hold the CRL, OCSP and
		/// other-info lists in the revocation attribute built by AddRevocationInfoAttribute and
		/// read by DecodeRevocationInfo.
		/// </summary>
		private const int TagCRLs = 0xA0;
		private const int TagOCSPResponses = 0xA1;
		private const int TagOtherRevocationInfo = 0xA2;

		/// <summary>
		/// Option flags OR-ed into the verifier and signer settings; SignatureExtraSpace is
		/// reserved in the signer except for asynchronous asmPKCS7 signing.
		/// </summary>
		private const int VerificationOptionsFlag = 32;
		private const int SigningOptionEncapsulateContent = 1;
		private const int SigningOptionIgnoreTimestampFailure = 2;
		private const int SignatureExtraSpace = 131072;
		/// <summary>
		/// Stored in FLastValidationResult when the PKCS#7 signature itself verifies but its
		/// messageDigest attribute does not equal the document hash.
		/// </summary>
		private const int DigestMismatchResult = 8205;

		/// <summary>
		/// Options and criteria given to the certificate lookup in GetSignerCertificate, one
		/// criterion per kind of signer identifier.
		/// </summary>
		private const int LookupOptions = 3;
		private const int LookupBySubjectKeyIdentifier = 128;
		private const int LookupByIssuerAndSerial = 1025;

		/// <summary>
		/// Raw SubFilter name read from the dictionary; ValidateHash chooses the checking path from
		/// this string, not from FSignatureType.
		/// </summary>
		protected internal string FSubfilter;
		/// <summary>
		/// Value of the V entry of the encryption dictionary; LoadCustomCipherInfo reads
		/// EncryptMetadata only when it is 4 or 5.
		/// </summary>
		protected internal int FAlgorithm;
		/// <summary>
		/// Key length in bits; ProduceStreamKey makes a key of FLength &gt;&gt; 3 bytes, so the
		/// default of 40 gives a 5-byte key and 128 gives 16 bytes.
		/// </summary>
		protected internal int FLength;
		protected internal int FSubfilterInt;
		protected internal ArrayList FRecipientGroups;
		/// <summary>
		/// Concatenation, in dictionary order, of every recipient envelope; it is part of the
		/// key-hash input, so its bytes and their order decide the key.
		/// </summary>
		protected internal byte[] FRecipientBlob;
		/// <summary>
		/// Caller-supplied certificates: the first one with a private key signs, and recipient
		/// groups look here for their decryption certificate.
		/// </summary>
		protected internal TElCustomCertStorage FCertStorage;
		protected internal TElHashFunction FHashFunction;
		/// <summary>
		/// Bytes of the signature's Contents entry; these may extend past the first encoded
		/// element, so readers first measure that element and drop the rest.
		/// </summary>
		protected internal byte[] FSignature;
		/// <summary>
		/// Certificates found in the Cert entry and in the PKCS#7 message while loading a
		/// signature; GetSignerCertificate searches only this list.
		/// </summary>
		protected internal TElMemoryCertStorage FCertificates;
		/// <summary>
		/// Caches: once set, DecryptSessionKey and ProduceStreamKey return at once; Reset clears
		/// both.
		/// </summary>
		protected internal bool FKeyDecrypted;
		protected internal bool FKeyCalculated;
		protected internal byte[] FStreamKey;
		protected internal TSBPDFPublicKeySignatureType FSignatureType;
		/// <summary>
		/// True while producing an encrypted document, so the key is derived from FSeed instead of
		/// a decrypted recipient seed.
		/// </summary>
		protected internal bool FGenerating;
		/// <summary>
		/// Random 20-byte seed made in InitializeEncryption and wrapped into each recipient
		/// envelope.
		/// </summary>
		protected internal byte[] FSeed;
		protected internal TElPDFFile FPDFFile;
		/// <summary>
		/// When true, incoming document bytes are hashed on the fly; when false they are collected
		/// in FHashInput and signed whole by SignHashPKCS7.
		/// </summary>
		protected internal bool FCalcHash;
		protected internal byte[] FHashInput;
		protected internal int FHashAlgorithm;
		protected internal TElPDFPublicKeyRevocationInfo FRevocationInfo;
		/// <summary>
		/// Signer identifiers copied from the last PKCS#7 verification; instances are owned here
		/// and freed by ClearCertIDs.
		/// </summary>
		protected internal ArrayList FCertIDs;
		protected internal bool FDetached;
		protected internal bool FUsePSS;
		/// <summary>
		/// Result code of the last PKCS#7 verification, or DigestMismatchResult; 0 after Initialize
		/// and Reset.
		/// </summary>
		protected internal int FLastValidationResult;
		/// <summary>
		/// Request state built by the asynchronous signing paths; InitiateAsyncSign hands it back
		/// to its caller.
		/// </summary>
		protected internal TElDCAsyncState FAsyncState;
		protected internal TElCustomTSPClient FTSPClient;
		/// <summary>
		/// Parsed timestamps from the last PKCS#7 verification, owned here and freed by
		/// ClearTimestamps.
		/// </summary>
		protected internal ArrayList FTimestamps;
		protected internal bool FIgnoreTimestampFailure;

		/// <summary>
		/// Registers this handler's metaclass with the PDF library when the type is first
		/// initialized, so the library can create the handler through MetaClass.@new.
		/// </summary>
		static TElPDFPublicKeySecurityHandler()
		{
			SBPDF.__Global.RegisterSecurityHandler(TElPDFPublicKeySecurityHandler.MetaClass.Instance);
		}

		public TElPDFPublicKeySecurityHandler()
		{
		}

		/// <summary>
		/// Pair handed by ref to the static helpers so they can reach both the verifier in use and
		/// the handler whose fields they fill.
		/// </summary>
		private struct VerifierContext
		{
			public TElMessageVerifier Verifier;
			public TElPDFPublicKeySecurityHandler Handler;
		}

		private struct SignerContext
		{
			public TElPDFPublicKeySecurityHandler Handler;
			public TElMessageSigner Signer;
		}

		/// <summary>
		/// Treats null as an empty array, so length checks and loops never dereference null.
		/// </summary>
		private static int ArrayLength(byte[] Value)
		{
			if (Value != null)
				return Value.Length;
			return 0;
		}

		/// <summary>
		/// Lets typed fields and locals use the library's object-typed FreeAndNil; the freed
		/// reference is written back through the ref parameter.
		/// </summary>
		private static void FreeAndNil<T>(ref T Value) where T : class
		{
			object obj = Value;
			SBUtils.__Global.FreeAndNil(ref obj);
			Value = (T)obj;
		}

		/// <summary>
		/// Decodes only the first revocation-archival attribute that has at least one value;
		/// further matching attributes are ignored.
		/// </summary>
		private static void ReadRevocationInfo(ref VerifierContext context)
		{
			byte[] buf = SBUtils.__Global.EmptyArray();
			int count = context.Verifier.Attributes.Count;
			for (int i = 0; i < count; i++)
			{
				if (SBUtils.__Global.CompareContent(context.Verifier.Attributes[i], __Global.SB_OID_ADBE_REVOCATION_INFO_ARCHIVAL)
					&& context.Verifier.Attributes.get_Values(i).Count > 0)
				{
					buf = context.Verifier.Attributes.get_Values(i)[0];
					context.Handler.DecodeRevocationInfo(buf);
					break;
				}
			}
		}

		/// <summary>
		/// Copies each signer identifier out of the verifier before the verifier is freed; if
		/// copying throws and the default handler does not rethrow, the partial copy is freed and
		/// that identifier is skipped.
		/// </summary>
		private static void ReadCertIDs(ref VerifierContext context)
		{
			context.Handler.ClearCertIDs();
			TElPKCS7Issuer certID;
			int count = context.Verifier.CertIDCount;
			for (int i = 0; i < count; i++)
			{
				certID = new TElPKCS7Issuer();
				try
				{
					certID.Assign(context.Verifier[i]);
					context.Handler.FCertIDs.Add(certID);
				}
				catch (Exception E)
				{
					if (SBBaseClasses.__Global.DefaultExceptionHandler(E, context.Handler.InternalObjectID))
						throw;
					FreeAndNil(ref certID);
				}
			}
		}

		/// <summary>
		/// Builds SEQUENCE { [0] { SEQUENCE of CRLs }, [1] { SEQUENCE of OCSP responses }, [2] {
		/// SEQUENCE of SEQUENCE { OID, OCTET STRING } } }, leaving out empty lists, and appends it
		/// to the signer's authenticated attributes under the revocation-archival OID. Nothing is
		/// added when all three lists are empty.
		/// </summary>
		private static void AddRevocationInfoAttribute(ref SignerContext context)
		{
			TElASN1ConstrainedTag Tag;
			TElASN1ConstrainedTag Tag1;
			TElASN1ConstrainedTag Tag2;
			TElASN1SimpleTag Tag3;
			byte[] buf = null;
			TElPDFPublicKeyRevocationInfo revocationInfo = context.Handler.FRevocationInfo;

			if (revocationInfo.CRLCount > 0 || revocationInfo.OCSPResponseCount > 0 || revocationInfo.OtherInfo.Count > 0)
			{
				try
				{
					Tag = TElASN1ConstrainedTag.CreateInstance();
					try
					{
						Tag.TagId = Asn1Sequence;
						int len;
						int i;
						int count;
						if (revocationInfo.CRLCount > 0)
						{
							Tag2 = Tag.GetField(Tag.AddField(true)) as TElASN1ConstrainedTag;
							Tag2.TagId = TagCRLs;
							Tag2 = Tag2.GetField(Tag2.AddField(true)) as TElASN1ConstrainedTag;
							Tag2.TagId = Asn1Sequence;
							count = revocationInfo.CRLCount;
							for (i = 0; i < count; i++)
							{
								// The first SaveToBuffer with len 0 only obtains the needed size;
								// the buffer is sized and the second call fills it. A CRL whose
								// second save returns non-zero is left out of the list.
								len = 0;
								revocationInfo[i].SaveToBuffer(ref buf, ref len);
								SBUtils.__Global.SetLength(ref buf, len);
								if (revocationInfo[i].SaveToBuffer(ref buf, ref len) == 0)
								{
									SBUtils.__Global.SetLength(ref buf, len);
									Tag3 = Tag2.GetField(Tag2.AddField(false)) as TElASN1SimpleTag;
									// CRL and OCSP bytes are already complete encodings, so the
									// simple tag writes its content without adding a header of its
									// own.
									Tag3.WriteHeader = false;
									Tag3.Content = SBUtils.__Global.CloneArray(buf);
								}
							}
						}

						if (revocationInfo.OCSPResponseCount > 0)
						{
							Tag2 = Tag.GetField(Tag.AddField(true)) as TElASN1ConstrainedTag;
							Tag2.TagId = TagOCSPResponses;
							Tag2 = Tag2.GetField(Tag2.AddField(true)) as TElASN1ConstrainedTag;
							Tag2.TagId = Asn1Sequence;
							count = revocationInfo.OCSPResponseCount;
							for (i = 0; i < count; i++)
							{
								Tag3 = Tag2.GetField(Tag2.AddField(false)) as TElASN1SimpleTag;
								Tag3.WriteHeader = false;
								Tag3.Content = revocationInfo.get_OCSPResponses(i);
							}
						}

						if (revocationInfo.OtherInfo.Count > 0)
						{
							Tag2 = Tag.GetField(Tag.AddField(true)) as TElASN1ConstrainedTag;
							Tag2.TagId = TagOtherRevocationInfo;
							Tag2 = Tag2.GetField(Tag2.AddField(true)) as TElASN1ConstrainedTag;
							Tag2.TagId = Asn1Sequence;
							count = revocationInfo.OtherInfo.Count;
							for (i = 0; i < count; i++)
							{
								// Each other-info entry becomes a two-field SEQUENCE, the OID
								// first and the value as an OCTET STRING, the shape
								// DecodeRevocationInfo requires when reading it back.
								Tag1 = Tag2.GetField(Tag2.AddField(true)) as TElASN1ConstrainedTag;
								Tag1.TagId = Asn1Sequence;
								Tag3 = Tag1.GetField(Tag1.AddField(false)) as TElASN1SimpleTag;
								Tag3.TagId = Asn1ObjectId;
								Tag3.Content = revocationInfo.OtherInfo.get_OIDs(i);
								Tag3 = Tag1.GetField(Tag1.AddField(false)) as TElASN1SimpleTag;
								Tag3.TagId = Asn1OctetString;
								Tag3.Content = revocationInfo.OtherInfo[i];
							}
						}

						// The same two-pass pattern as above; buf ends holding the whole encoded
						// SEQUENCE that becomes the attribute value.
						len = 0;
						Tag.SaveToBuffer(ref buf, ref len);
						SBUtils.__Global.SetLength(ref buf, len);
						Tag.SaveToBuffer(ref buf, ref len);
						SBUtils.__Global.SetLength(ref buf, len);
					}
					finally
					{
						FreeAndNil(ref Tag);
					}

					// Grows the attribute list by one and fills the new last slot, keeping any
					// attributes SignHashPKCS7 has already set.
					context.Signer.AuthenticatedAttributes.Count = context.Signer.AuthenticatedAttributes.Count + 1;
					context.Signer.AuthenticatedAttributes[context.Signer.AuthenticatedAttributes.Count - 1] = (byte[])__Global.SB_OID_ADBE_REVOCATION_INFO_ARCHIVAL;
					context.Signer.AuthenticatedAttributes.get_Values(context.Signer.AuthenticatedAttributes.Count - 1).Add(buf);
				}
				finally
				{
					SBUtils.__Global.ReleaseArray(ref buf);
				}
			}
		}

		/// <summary>
		/// Parses one DER certificate string from the signature dictionary and adds it to
		/// FCertificates; a parse failure propagates to the caller.
		/// </summary>
		public void LoadCertificateFromString(TElPDFString CertStr)
		{
			TElX509Certificate cert = new TElX509Certificate((TSBComponentBase)null);
			try
			{
				byte[] buf = CertStr.BinaryValue;
				try
				{
					cert.LoadFromBuffer(buf);
				}
				finally
				{
					SBUtils.__Global.ReleaseArray(ref buf);
				}

				FCertificates.Add(cert, true);
			}
			finally
			{
				FreeAndNil(ref cert);
			}
		}

		/// <summary>
		/// Gives an upper-bound style size for the revocation attribute: each item's encoded size
		/// plus 8, plus 32 for the outer structure, or 0 when every list is empty. Example: CRLs of
		/// 1000 and 1500 bytes and one 2000-byte OCSP response give 1008 + 1508 + 2008 + 32 = 4556.
		/// </summary>
		public void EstimateRevocationInfoSize(ref int RevocationLen)
		{
			byte[] buf = null;
			int result = 0;

			if (FRevocationInfo.CRLCount > 0 || FRevocationInfo.OCSPResponseCount > 0 || FRevocationInfo.OtherInfo.Count > 0)
			{
				int len;
				int i;
				int count = FRevocationInfo.CRLCount;
				for (i = 0; i < count; i++)
				{
					len = 0;
					FRevocationInfo[i].SaveToBuffer(ref buf, ref len);
					result += len + 8;
				}

				count = FRevocationInfo.OCSPResponseCount;
				for (i = 0; i < count; i++)
				{
					result += ArrayLength(FRevocationInfo.get_OCSPResponses(i)) + 8;
				}

				count = FRevocationInfo.OtherInfo.Count;
				for (i = 0; i < count; i++)
				{
					result += ArrayLength(FRevocationInfo.OtherInfo.get_OIDs(i)) + ArrayLength(FRevocationInfo.OtherInfo[i]) + 8;
				}

				result += 32;
			}

			RevocationLen = result;
		}

		/// <summary>
		/// Factory that the PDF library uses to learn the handler's type and create new instances
		/// of it.
		/// </summary>
		public class MetaClass : TElPDFSecurityHandler.MetaClass
		{
			public static readonly TElPDFPublicKeySecurityHandler.MetaClass Instance;

			protected MetaClass()
			{
			}

			static MetaClass()
			{
				Instance = new TElPDFPublicKeySecurityHandler.MetaClass();
			}

			public override Type ActualType()
			{
				return typeof(TElPDFPublicKeySecurityHandler);
			}

			public override object @new()
			{
				return new TElPDFPublicKeySecurityHandler();
			}
		}

		public override TElPDFSecurityHandler.MetaClass GetMetaClass()
		{
			return TElPDFPublicKeySecurityHandler.MetaClass.Instance;
		}

		/// <summary>
		/// Prefers a group that already holds a decryption seed; otherwise tries, in order, each
		/// group whose recipient certificate is in FCertStorage and stops at the first that
		/// decrypts. Raises 721210 if no group qualifies, and leaves FKeyDecrypted unset in that
		/// case.
		/// </summary>
		protected internal void DecryptSessionKey()
		{
			if (FKeyDecrypted)
				return;

			TElPDFPublicKeyRecipientGroup group = null;
			int count = RecipientGroupCount;
			int i;
			for (i = 0; i < count; i++)
			{
				if (ArrayLength(this[i].DecryptionSeed) > 0)
				{
					group = this[i];
					break;
				}
			}

			if (group == null)
			{
				count = RecipientGroupCount;
				for (i = 0; i < count; i++)
				{
					if (this[i].RecipientCertificatePresent(FCertStorage) && this[i].DecryptSessionKey(FCertStorage))
					{
						group = this[i];
						break;
					}
				}
			}

			if (group == null)
				throw new EElPDFPublicKeySecurityHandlerError(721210, "No decryption key found");

			FKeyDecrypted = true;
		}

		/// <summary>
		/// Derives the document key: SHA-256 for 256-bit keys and SHA-1 otherwise, over the seed,
		/// then FRecipientBlob, then four 0xFF bytes when metadata stays unencrypted, truncated to
		/// FLength &gt;&gt; 3 bytes. Example: FLength 128 makes a 16-byte key from the first 16 of
		/// SHA-1's 20 bytes; FLength 256 uses all 32 SHA-256 bytes.
		/// </summary>
		protected internal void ProduceStreamKey()
		{
			// Reading an encrypted file needs a decrypted recipient seed first; while generating,
			// FSeed already exists and no decryption is done.
			if (!FKeyDecrypted && !FGenerating)
			{
				DecryptSessionKey();
			}

			byte[] id = SBUtils.__Global.EmptyArray();
			if (!FKeyCalculated)
			{
				SBUtils.__Global.SetLength(ref FStreamKey, 0);
				byte[] hash;
				TElHashFunction hashFunction;
				if (!FGenerating)
				{
					int count = RecipientGroupCount;
					for (int i = 0; i < count; i++)
					{
						// Takes the seed of the first group that has one, the same order
						// DecryptSessionKey uses.
						if (ArrayLength(this[i].DecryptionSeed) > 0)
						{
							id = this[i].DecryptionSeed;
							break;
						}
					}
				}
				else
				{
					id = FSeed;
				}

				SBUtils.__Global.SetLength(ref FStreamKey, FLength >> 3);
				// The key is zero-filled first, so if the hash were shorter than the key the
				// remaining bytes stay zero.
				SBUtils.__Global.FillChar(FStreamKey, ArrayLength(FStreamKey), (byte)0, 0);
				if (FLength == 256)
				{
					hashFunction = new TElHashFunction(DigestSHA256, (TElCustomCryptoProvider)null);
				}
				else
				{
					hashFunction = new TElHashFunction(DigestSHA1, (TElCustomCryptoProvider)null);
				}

				try
				{
					hashFunction.Update(id);
					hashFunction.Update(FRecipientBlob);
					// uint.MaxValue yields four 0xFF bytes in either byte order, so the endianness
					// flag does not change the input.
					if (!FEncryptMetadata)
					{
						hashFunction.Update(SBPDFUtils.__Global.UIntToByteArray(uint.MaxValue, true), 0, 4);
					}

					hash = hashFunction.Finish();
				}
				finally
				{
					FreeAndNil(ref hashFunction);
				}

				SBUtils.__Global.SBMove(hash, 0, FStreamKey, 0, (int)SBUtils.__Global.Min((long)ArrayLength(FStreamKey), (long)ArrayLength(hash)));
				SBUtils.__Global.ReleaseArray(ref hash);
				FKeyCalculated = true;
			}
		}

		/// <summary>
		/// Copies the given range of Buffer and returns the content of its first field when that
		/// field is a primitive OCTET STRING; otherwise returns an empty array.
		/// </summary>
		protected internal byte[] ExtractPKCS1PlainSignature(byte[] Buffer, int StartIndex, int Size)
		{
			byte[] result = null;
			TElASN1ConstrainedTag tag;
			byte[] buf = null;
			SBUtils.__Global.SetLength(ref result, 0);
			tag = TElASN1ConstrainedTag.CreateInstance();
			try
			{
				if (StartIndex == 0 && Size == ArrayLength(Buffer))
				{
					buf = SBUtils.__Global.CloneArray(Buffer);
				}
				else
				{
					SBUtils.__Global.SetLength(ref buf, Size);
					SBUtils.__Global.SBMove(Buffer, StartIndex, buf, 0, Size);
				}

				bool loaded = tag.LoadFromBufferSingle(buf) > 0 && tag.Count >= 1;
				if (loaded || tag.Count > 1)
				{
					if (!tag.GetField(0).IsConstrained && tag.GetField(0).TagId == Asn1OctetString)
					{
						TElASN1SimpleTag st = tag.GetField(0) as TElASN1SimpleTag;
						SBUtils.__Global.SetLength(ref result, ArrayLength(st.Content));
						result = st.Content;
					}
				}
			}
			finally
			{
				FreeAndNil(ref tag);
			}

			return result;
		}

		/// <summary>
		/// Reads the digest from a PKCS#1 signature by RSA-opening it with the first certificate's
		/// public key and parsing the DigestInfo by hand. Returns AlgorithmUnknown if the signature
		/// can't be unwrapped, if no certificate is loaded, or if the layout doesn't match.
		/// </summary>
		protected internal int ExtractPKCS1HashAlgorithm()
		{
			TElRSAKeyMaterial key;
			byte[] buf;
			byte[] signedData = null;
			int result = AlgorithmUnknown;
			SBUtils.__Global.SetLength(ref signedData, 0);
			buf = ExtractPKCS1PlainSignature(FSignature, 0, ArrayLength(FSignature));
			try
			{
				if (ArrayLength(buf) == 0)
				{
					// If the whole Contents doesn't yield an OCTET STRING, a second try drops its
					// last byte.
					buf = ExtractPKCS1PlainSignature(FSignature, 0, ArrayLength(FSignature) - 1);
				}

				if (ArrayLength(buf) == 0)
				{
					return result;
				}

				if (FCertificates.Count > 0)
				{
					key = new TElRSAKeyMaterial(FCryptoProviderManager, (TElCustomCryptoProvider)null);
					try
					{
						key.Assign((TElKeyMaterial)FCertificates[0].KeyMaterial);
						signedData = SBRSA.__Global.ExtractSignedData(key.PublicModulus, key.PublicExponent, buf);
						// The checks expect short-form lengths: an outer SEQUENCE covering the
						// rest, an inner SEQUENCE at byte 2, an OID tag at byte 4, and an inner
						// length equal to the OID length plus 4. For a 5-byte OID: byte 5 is 5,
						// byte 3 must be 9, and bytes 6 to 10 are handed to GetHashAlgorithmByOID.
						bool header = ArrayLength(signedData) > 5 && signedData[0] == 0x30
							&& signedData[1] == ArrayLength(signedData) - 2;
						if (header && signedData[2] == 0x30 && signedData[4] == 0x06
							&& signedData[3] == signedData[5] + 4
							&& ArrayLength(signedData) >= 6 + signedData[5])
						{
							result = SBConstants.__Global.GetHashAlgorithmByOID(SBUtils.__Global.CloneArray(signedData, 6, (int)signedData[5]));
						}
					}
					finally
					{
						FreeAndNil(ref key);
					}
				}
			}
			finally
			{
				SBUtils.__Global.ReleaseArray(ref buf);
				SBUtils.__Global.ReleaseArray(ref signedData);
			}

			return result;
		}

		/// <summary>
		/// Checks a PKCS#1 signature against a precomputed digest using the first loaded
		/// certificate and FHashAlgorithm. Returns false if no signature bytes can be extracted,
		/// and raises 721202 when no certificate is loaded or 721158 for a digest the switch lacks.
		/// </summary>
		protected internal bool ValidateHashPKCS1(byte[] Hash, int StartIndex, int Count)
		{
			bool result = false;
			byte[] buf;
			TElRSAPublicKeyCrypto crypto1;
			TElRSAKeyMaterial key;
			int algo;
			buf = ExtractPKCS1PlainSignature(FSignature, 0, ArrayLength(FSignature));
			try
			{
				if (ArrayLength(buf) == 0)
				{
					buf = ExtractPKCS1PlainSignature(FSignature, 0, ArrayLength(FSignature) - 1);
				}

				if (ArrayLength(buf) == 0)
				{
					return result;
				}

				if (FCertificates.Count > 0)
				{
					key = new TElRSAKeyMaterial(FCryptoProviderManager, (TElCustomCryptoProvider)null);
					try
					{
						key.Assign((TElKeyMaterial)FCertificates[0].KeyMaterial);
						switch (FHashAlgorithm)
						{
							case DigestMD2:
								algo = SignatureMD2RSA;
								break;
							case DigestMD5:
								algo = SignatureMD5RSA;
								break;
							case DigestSHA1:
								algo = SignatureSHA1RSA;
								break;
							case DigestSHA256:
								algo = SignatureSHA256RSA;
								break;
							case DigestSHA384:
								algo = SignatureSHA384RSA;
								break;
							case DigestSHA512:
								algo = SignatureSHA512RSA;
								break;
							case DigestRIPEMD160:
								algo = SignatureRIPEMD160RSA;
								break;
							default:
								throw new EElPDFPublicKeySecurityHandlerError(721158, "Hash algorithm not supported");
						}

						crypto1 = new TElRSAPublicKeyCrypto(algo, FCryptoProviderManager, (TElCustomCryptoProvider)null);
						try
						{
							crypto1.KeyMaterial = key;
							// The input is already a digest, and the algorithm prefix makes the
							// check compare a DigestInfo for FHashAlgorithm rather than bare
							// digest bytes.
							crypto1.InputIsHash = true;
							crypto1.HashAlgorithm = FHashAlgorithm;
							crypto1.UseAlgorithmPrefix = true;
							result = crypto1.VerifyDetached(Hash, StartIndex, Count, buf, 0, ArrayLength(buf))
								== TSBPublicKeyVerificationResult.pkvrSuccess;
						}
						finally
						{
							FreeAndNil(ref crypto1);
						}
					}
					finally
					{
						FreeAndNil(ref key);
					}
				}
				else
				{
					throw new EElPDFPublicKeySecurityHandlerError(721202, "Signer certificate not found");
				}
			}
			finally
			{
				SBUtils.__Global.ReleaseArray(ref buf);
			}

			return result;
		}

		/// <summary>
		/// Verifies a PKCS#7 signature and then collects its timestamps, revocation info and signer
		/// identifiers. Detached: the verifier takes the digest as input, and the messageDigest
		/// attribute, when present, must equal the digest. Otherwise the encapsulated content must
		/// equal the given bytes. Returns false on any mismatch or verifier error;
		/// FLastValidationResult records the code.
		/// </summary>
		protected internal bool ValidateHashPKCS7Detached(byte[] Hash, int StartIndex, int Count, bool Detached)
		{
			VerifierContext context = default(VerifierContext);
			context.Handler = this;
			byte[] data = null, hash = null, buf = null, signature = null;
			int len;
			int res;
			bool found;
			int i;
			TElClientTSPInfo tsInfo;
			bool result = false;

			// Revocation info is cleared first so only data from this signature remains;
			// timestamps are cleared separately in InitializeVerifying.
			FRevocationInfo.Clear();
			FDetached = Detached;
			try
			{
				TElASN1ConstrainedTag Tag = TElASN1ConstrainedTag.CreateInstance();
				try
				{
					// LoadFromBufferSingle gives the length of the first encoded element, so
					// trailing bytes in Contents are dropped before verification.
					len = Tag.LoadFromBufferSingle(FSignature);
					if (len == -1)
						throw new EElPDFPublicKeySecurityHandlerError(721199, "Invalid PKCS#7 data");

					SBUtils.__Global.SetLength(ref signature, len);
					SBUtils.__Global.SBMove(FSignature, 0, signature, 0, len);
				}
				finally
				{
					FreeAndNil(ref Tag);
				}

				context.Verifier = new TElMessageVerifier((Component)null);
				context.Verifier.VerificationOptions = (short)(context.Verifier.VerificationOptions | VerificationOptionsFlag);
				try
				{
					context.Verifier.CryptoProviderManager = FCryptoProviderManager;
					if (Detached)
					{
						context.Verifier.InputIsDigest = true;
						hash = SBUtils.__Global.CloneArray(Hash, StartIndex, Count);
						res = context.Verifier.VerifyDetached(hash, signature);
						FLastValidationResult = res;
						FUsePSS = context.Verifier.UsePSS;
						if (res == 0)
						{
							found = false;
							int count = context.Verifier.Attributes.Count;
							for (i = 0; i < count; i++)
							{
								if (SBUtils.__Global.CompareContent(context.Verifier.Attributes[i], SBConstants.__Global.SB_OID_MESSAGE_DIGEST))
								{
									found = true;
									if (context.Verifier.Attributes.get_Values(i).Count > 0)
										data = context.Verifier.Attributes.get_Values(i)[0];
									else
										data = SBUtils.__Global.EmptyArray();

									// The attribute value is a DER OCTET STRING with a short-form
									// length. Example: a 32-byte SHA-256 digest arrives as 34
									// bytes, 0x04, 32, then the digest, and the 32 digest bytes
									// are compared with Hash.
									if (ArrayLength(data) >= 2 && data[0] == Asn1OctetString && data[1] == ArrayLength(data) - 2)
									{
										data = SBUtils.__Global.CloneArray(data, 2, ArrayLength(data) - 2);
										if (ArrayLength(data) == Count && SBUtils.__Global.CompareMem(data, 0, Hash, StartIndex, Count))
										{
											result = true;
											break;
										}
									}
								}
							}

							// A signature that verifies but carries no messageDigest attribute
							// counts as valid; one that has the attribute but never matches is
							// marked DigestMismatchResult.
							if (!found)
							{
								result = true;
							}
							else if (!result)
							{
								FLastValidationResult = DigestMismatchResult;
							}
						}
					}
					else
					{
						context.Verifier.InputIsDigest = false;
						len = 0;
						// The first Verify call with len 0 only reports the size of the
						// encapsulated content; the second fills buf, which must then equal Hash
						// byte for byte.
						context.Verifier.Verify(signature, ref buf, ref len);
						SBUtils.__Global.SetLength(ref buf, len);
						res = context.Verifier.Verify(signature, ref buf, ref len);
						FUsePSS = context.Verifier.UsePSS;
						FLastValidationResult = res;
						if (res == 0)
						{
							result = len == Count && SBUtils.__Global.CompareMem(Hash, StartIndex, buf, 0, len);
						}
					}

					// Timestamps are appended even when verification failed.
					int timestampCount = context.Verifier.TimestampCount;
					for (i = 0; i < timestampCount; i++)
					{
						tsInfo = new TElClientTSPInfo();
						tsInfo.ParseCMS(context.Verifier.get_Timestamps(i).CMS);
						FTimestamps.Add(tsInfo);
					}

					ReadRevocationInfo(ref context);
					ReadCertIDs(ref context);
				}
				finally
				{
					FreeAndNil(ref context.Verifier);
				}
			}
			finally
			{
				SBUtils.__Global.ReleaseArray(ref buf);
				SBUtils.__Global.ReleaseArray(ref signature);
				SBUtils.__Global.ReleaseArray(ref data);
				SBUtils.__Global.ReleaseArray(ref hash);
			}

			return result;
		}

		/// <summary>
		/// Produces a PKCS#1 RSA signature wrapped in a DER OCTET STRING, using the first
		/// certificate in FCertStorage that has a private key. In asynchronous mode it only records
		/// a signing request in FAsyncState and returns a zero-filled placeholder.
		/// </summary>
		protected internal byte[] SignHashPKCS1(byte[] Hash, int StartIndex, int Count, bool AsyncMode,
			TElDCParameters DCPars, byte[] DCAdditionalData)
		{
			byte[] result = null;
			byte[] buf = null;
			TElX509Certificate cert;
			TElASN1SimpleTag Tag;
			TElRSAPublicKeyCrypto crypto;
			TElRSAKeyMaterial key;
			int len;
			int algo;
			int idx, i;
			string Error = null;
			if (AsyncMode)
			{
				FAsyncState = SBDCDef.__Global.DefaultDCRequestFactory().CreatePKCS1SignRequest("MainOperation",
					SBUtils.__Global.CloneArray(Hash, StartIndex, Count), FHashAlgorithm, false, DCAdditionalData,
					DCPars, ref Error);
				// The placeholder is 261 bytes: room for a 257-byte signature plus a 4-byte OCTET
				// STRING header, the same size GetEstimatedSignatureSize gives in asynchronous
				// mode.
				SBUtils.__Global.SetLength(ref result, 257 + 4);
				SBUtils.__Global.FillChar(result, ArrayLength(result), (byte)0, 0);
				return result;
			}

			if ((FCertStorage == null) || (FCertStorage.Count == 0))
				throw new EElPDFPublicKeySecurityHandlerError(721201, "No signing certificate found");

			idx = -1;
			int count = FCertStorage.Count;
			for (i = 0; i < count; i++)
			{
				if (FCertStorage[i].PrivateKeyExists)
				{
					idx = i;
					break;
				}
			}

			if (idx == -1)
				throw new EElPDFPublicKeySecurityHandlerError(721201, "No signing certificate found");

			try
			{
				cert = FCertStorage[idx];
				key = new TElRSAKeyMaterial(FCryptoProviderManager, (TElCustomCryptoProvider)null);
				try
				{
					key.Assign((TElKeyMaterial)cert.KeyMaterial);
					// Maps the handler's digest onto the matching RSA signature algorithm; a
					// digest without an RSA mapping raises 721158 before any key operation.
					switch (FHashAlgorithm)
					{
						case DigestMD2:
							algo = SignatureMD2RSA;
							break;
						case DigestMD5:
							algo = SignatureMD5RSA;
							break;
						case DigestSHA1:
							algo = SignatureSHA1RSA;
							break;
						case DigestSHA256:
							algo = SignatureSHA256RSA;
							break;
						case DigestSHA384:
							algo = SignatureSHA384RSA;
							break;
						case DigestSHA512:
							algo = SignatureSHA512RSA;
							break;
						case DigestRIPEMD160:
							algo = SignatureRIPEMD160RSA;
							break;
						default:
							throw new EElPDFPublicKeySecurityHandlerError(721158, "Hash algorithm not supported");
					}

					crypto = new TElRSAPublicKeyCrypto(algo, FCryptoProviderManager, (TElCustomCryptoProvider)null);
					try
					{
						crypto.KeyMaterial = key;
						crypto.InputIsHash = true;
						crypto.HashAlgorithm = FHashAlgorithm;
						crypto.UseAlgorithmPrefix = true;
						crypto.CryptoType = TSBRSAPublicKeyCryptoType.rsapktPKCS1;
						len = 0;
						// First pass with len 0 sizes the output and the second writes the
						// signature; the final SetLength trims it to the length actually produced.
						crypto.SignDetached(Hash, StartIndex, Count, ref buf, 0, ref len);
						SBUtils.__Global.SetLength(ref buf, len);
						crypto.SignDetached(Hash, StartIndex, Count, ref buf, 0, ref len);
						SBUtils.__Global.SetLength(ref buf, len);
					}
					finally
					{
						FreeAndNil(ref crypto);
					}
				}
				finally
				{
					FreeAndNil(ref key);
				}

				Tag = TElASN1SimpleTag.CreateInstance();
				try
				{
					Tag.TagId = Asn1OctetString;
					Tag.Content = buf;
					len = 0;
					Tag.SaveToBuffer(ref result, ref len);
					SBUtils.__Global.SetLength(ref result, len);
					Tag.SaveToBuffer(ref result, ref len);
					SBUtils.__Global.SetLength(ref result, len);
				}
				finally
				{
					FreeAndNil(ref Tag);
				}
			}
			finally
			{
				SBUtils.__Global.ReleaseArray(ref buf);
			}

			return result;
		}

		/// <summary>
		/// Builds a PKCS#7 signature with the message signer. Synchronous signing requires a
		/// private-key certificate in FCertStorage; asynchronous signing records state in
		/// FAsyncState instead. Both reject unknown digests with 721158 and raise a PKCS#7 error if
		/// the signer returns non-zero.
		/// </summary>
		protected internal byte[] SignHashPKCS7(byte[] Hash, int StartIndex, int Count,
			bool AsyncMode, TSBDCAsyncSignMethod AsyncSignMethod, TElDCParameters DCPars, byte[] DCAdditionalData)
		{
			SignerContext context = default(SignerContext);
			context.Handler = this;
			byte[] result = null;
			byte[] buf = null;
			byte[] hashCopy = null;
			int aidx = -1;
			int lres, len;
			int i;
			if (!AsyncMode)
			{
				if ((FCertStorage == null) || (FCertStorage.Count == 0))
					throw new EElPDFPublicKeySecurityHandlerError(721201, "No signing certificate found");

				int count = FCertStorage.Count;
				for (i = 0; i < count; i++)
				{
					if (FCertStorage[i].PrivateKeyExists)
					{
						aidx = i;
						break;
					}
				}

				if (aidx == -1)
					throw new EElPDFPublicKeySecurityHandlerError(721201, "No signing certificate found");
			}

			// DigestOther is accepted here but not by the PKCS#1 path, which maps only the seven
			// named digests.
			switch (FHashAlgorithm)
			{
				case DigestMD2:
				case DigestMD5:
				case DigestSHA1:
				case DigestSHA256:
				case DigestSHA384:
				case DigestSHA512:
				case DigestRIPEMD160:
				case DigestOther:
					break;
				default:
					throw new EElPDFPublicKeySecurityHandlerError(721158, "Hash algorithm not supported");
			}

			context.Signer = new TElMessageSigner((Component)null);
			try
			{
				context.Signer.CryptoProviderManager = FCryptoProviderManager;
				context.Signer.UseUndefSize = false;
				context.Signer.CertStorage = FCertStorage;
				context.Signer.IncludeCertificates = true;
				context.Signer.HashAlgorithm = FHashAlgorithm;
				context.Signer.UsePSS = FUsePSS;
				context.Signer.SigningOptions = 0;
				// Asynchronous asmPKCS7 signing reserves no extra space; every other case reserves
				// SignatureExtraSpace.
				if (AsyncMode && (AsyncSignMethod == TSBDCAsyncSignMethod.asmPKCS7))
				{
					context.Signer.ExtraSpace = 0;
				}
				else
				{
					context.Signer.ExtraSpace = SignatureExtraSpace;
				}

				if (FIgnoreTimestampFailure)
					context.Signer.SigningOptions = SigningOptionIgnoreTimestampFailure;
				context.Signer.TSPClient = FTSPClient;
				len = 0;
				if (FCalcHash)
				{
					// Detached signing puts the caller's digest into a messageDigest attribute and
					// declares the content type as data; this Detached is the handler property,
					// not a parameter.
					if (Detached)
					{
						context.Signer.AuthenticatedAttributes.Count = 2;
						context.Signer.AuthenticatedAttributes[0] = (byte[])SBConstants.__Global.SB_OID_MESSAGE_DIGEST;
						SBUtils.__Global.SetLength(ref buf, Count);
						SBUtils.__Global.SBMove(Hash, StartIndex, buf, 0, Count);
						context.Signer.AuthenticatedAttributes.get_Values(0).Add(SBASN1Tree.__Global.FormatAttributeValue(
							Asn1OctetString, buf));
						context.Signer.AuthenticatedAttributes[1] = (byte[])SBConstants.__Global.SB_OID_CONTENT_TYPE;
						buf = (byte[])SBConstants.__Global.SB_OID_PKCS7_DATA;
						context.Signer.AuthenticatedAttributes.get_Values(1).Add(SBASN1Tree.__Global.FormatAttributeValue(
							Asn1ObjectId, buf));
					}
					else
					{
						// Non-detached signing encapsulates the hash bytes themselves as content,
						// so only the content-type attribute is set.
						context.Signer.SigningOptions = (short)(context.Signer.SigningOptions | SigningOptionEncapsulateContent);
						context.Signer.AuthenticatedAttributes.Count = 1;
						context.Signer.AuthenticatedAttributes[0] = (byte[])SBConstants.__Global.SB_OID_CONTENT_TYPE;
						buf = (byte[])SBConstants.__Global.SB_OID_PKCS7_DATA;
						context.Signer.AuthenticatedAttributes.get_Values(0).Add(SBASN1Tree.__Global.FormatAttributeValue(
							Asn1ObjectId, buf));
					}

					// Revocation info is appended after the fixed attributes, so it always sits
					// last.
					AddRevocationInfoAttribute(ref context);
					if (!AsyncMode)
					{
						// A copy of the requested range is signed, since Sign takes a whole array
						// rather than a start and count.
						SBUtils.__Global.SetLength(ref hashCopy, Count);
						SBUtils.__Global.SBMove(Hash, StartIndex, hashCopy, 0, Count);
						context.Signer.Sign(hashCopy, ref result, ref len, Detached);
						SBUtils.__Global.SetLength(ref result, len);
						lres = context.Signer.Sign(hashCopy, ref result, ref len, Detached);
					}
					else
					{
						context.Signer.InitiateAsyncSign(Hash, StartIndex, Count, ref result, 0, ref len, Detached, DCPars,
							AsyncSignMethod, DCAdditionalData, ref FAsyncState);
						SBUtils.__Global.SetLength(ref result, len);
						lres = context.Signer.InitiateAsyncSign(Hash, StartIndex, Count, ref result, 0, ref len, Detached, DCPars,
							AsyncSignMethod, DCAdditionalData, ref FAsyncState);
					}
				}
				else
				{
					AddRevocationInfoAttribute(ref context);
					if (!AsyncMode)
					{
						// Without on-the-fly hashing, the collected document bytes in FHashInput
						// are signed as they are.
						context.Signer.Sign(FHashInput, ref result, ref len, Detached);
						SBUtils.__Global.SetLength(ref result, len);
						lres = context.Signer.Sign(FHashInput, ref result, ref len, Detached);
					}
					else
					{
						// In asynchronous mode with collected bytes, the detached flag is always
						// passed as true.
						context.Signer.InitiateAsyncSign(FHashInput, 0, ArrayLength(FHashInput), ref result, 0, ref len, true, DCPars,
							AsyncSignMethod, DCAdditionalData, ref FAsyncState);
						SBUtils.__Global.SetLength(ref result, len);
						lres = context.Signer.InitiateAsyncSign(FHashInput, 0, ArrayLength(FHashInput), ref result, 0, ref len, true, DCPars,
							AsyncSignMethod, DCAdditionalData, ref FAsyncState);
					}
				}

				if (lres == 0)
				{
					SBUtils.__Global.SetLength(ref result, len);
				}
				else
				{
					throw new EElPDFPublicKeySecurityHandlerPKCS7Error("Signing failed (error {0} {1})", lres, context.Signer.ErrorInfo);
				}
			}
			finally
			{
				FreeAndNil(ref context.Signer);
				SBUtils.__Global.ReleaseArray(ref buf);
				SBUtils.__Global.ReleaseArray(ref hashCopy);
			}

			return result;
		}

		/// <summary>
		/// Frees every signer identifier before clearing the list, since the list owns them.
		/// </summary>
		protected internal void ClearCertIDs()
		{
			int count = FCertIDs.Count;
			for (int i = 0; i < count; i++)
			{
				((TElPKCS7Issuer)FCertIDs[i]).Free();
				FCertIDs[i] = null;
			}

			FCertIDs.Clear();
		}

		/// <summary>
		/// Reads the structure written by AddRevocationInfoAttribute. A [0], [1] or [2] field
		/// counts only if it holds exactly one SEQUENCE; CRLs that fail to load are removed again,
		/// OCSP responses are stored as re-encoded bytes, and other-info entries need exactly an
		/// OID and an OCTET STRING. Unrecognized fields are skipped.
		/// </summary>
		protected internal void DecodeRevocationInfo(byte[] V)
		{
			TElASN1ConstrainedTag Tag;
			TElASN1CustomTag Tag0;
			TElASN1ConstrainedTag Tag1;
			TElASN1ConstrainedTag Tag2;
			byte[] buf = null;

			Tag = TElASN1ConstrainedTag.CreateInstance();
			try
			{
				if (Tag.LoadFromBuffer(V, 0, ArrayLength(V)) && Tag.GetField(0).CheckType(Asn1Sequence, true))
				{
					TElASN1ConstrainedTag sequence = Tag.GetField(0) as TElASN1ConstrainedTag;
					int count = sequence.Count;
					int len;
					int idx;
					for (int i = 0; i < count; i++)
					{
						if (sequence.GetField(i).CheckType(TagCRLs, true))
						{
							Tag1 = sequence.GetField(i) as TElASN1ConstrainedTag;
							if (Tag1.Count == 1 && Tag1.GetField(0).CheckType(Asn1Sequence, true))
							{
								TElASN1ConstrainedTag list = Tag1.GetField(0) as TElASN1ConstrainedTag;
								int listCount = list.Count;
								for (int j = 0; j < listCount; j++)
								{
									Tag0 = list.GetField(j);
									// Each list element is re-encoded to bytes with the two-pass
									// SaveToBuffer pattern so it can be loaded by the CRL object.
									len = 0;
									Tag0.SaveToBuffer(ref buf, ref len);
									SBUtils.__Global.SetLength(ref buf, len);
									Tag0.SaveToBuffer(ref buf, ref len);
									SBUtils.__Global.SetLength(ref buf, len);
									idx = FRevocationInfo.AddCRL();
									int res = -1;
									try
									{
										res = FRevocationInfo[idx].LoadFromBuffer(buf, 0, ArrayLength(buf));
									}
									catch (Exception E)
									{
										if (SBBaseClasses.__Global.DefaultExceptionHandler(E, InternalObjectID))
											throw;
									}

									// res starts at -1, so a CRL whose load threw an exception
									// that was swallowed is removed as well.
									if (res != 0)
									{
										FRevocationInfo.RemoveCRL(idx);
									}
								}
							}
						}
						else if (sequence.GetField(i).CheckType(TagOCSPResponses, true))
						{
							Tag1 = sequence.GetField(i) as TElASN1ConstrainedTag;
							if (Tag1.Count == 1 && Tag1.GetField(0).CheckType(Asn1Sequence, true))
							{
								TElASN1ConstrainedTag list = Tag1.GetField(0) as TElASN1ConstrainedTag;
								int listCount = list.Count;
								for (int j = 0; j < listCount; j++)
								{
									Tag0 = list.GetField(j);
									len = 0;
									Tag0.SaveToBuffer(ref buf, ref len);
									SBUtils.__Global.SetLength(ref buf, len);
									Tag0.SaveToBuffer(ref buf, ref len);
									SBUtils.__Global.SetLength(ref buf, len);
									idx = FRevocationInfo.AddOCSPResponse();
									FRevocationInfo.set_OCSPResponses(idx, buf);
								}
							}
						}
						else if (sequence.GetField(i).CheckType(TagOtherRevocationInfo, true))
						{
							Tag1 = sequence.GetField(i) as TElASN1ConstrainedTag;
							if (Tag1.Count == 1 && Tag1.GetField(0).CheckType(Asn1Sequence, true))
							{
								TElASN1ConstrainedTag list = Tag1.GetField(0) as TElASN1ConstrainedTag;
								int listCount = list.Count;
								for (int j = 0; j < listCount; j++)
								{
									Tag0 = list.GetField(j);
									if (Tag0.CheckType(Asn1Sequence, true))
									{
										Tag2 = Tag0 as TElASN1ConstrainedTag;
										if (Tag2.Count == 2 && Tag2.GetField(0).CheckType(Asn1ObjectId, false)
											&& Tag2.GetField(1).CheckType(Asn1OctetString, false))
										{
											FRevocationInfo.OtherInfo.Add((Tag2.GetField(0) as TElASN1SimpleTag).Content,
												(Tag2.GetField(1) as TElASN1SimpleTag).Content, 0);
										}
									}
								}
							}
						}
					}
				}
			}
			finally
			{
				FreeAndNil(ref Tag);
				SBUtils.__Global.ReleaseArray(ref buf);
			}
		}

		/// <summary>
		/// Frees every parsed timestamp before clearing the list, which owns them.
		/// </summary>
		protected internal void ClearTimestamps()
		{
			int count = FTimestamps.Count;
			for (int i = 0; i < count; i++)
			{
				((TElClientTSPInfo)FTimestamps[i]).Free();
				FTimestamps[i] = null;
			}

			FTimestamps.Clear();
		}

		protected internal void SetTSPClient(TElCustomTSPClient Value)
		{
			FTSPClient = Value;
		}

		protected internal int GetTimestampCount()
		{
			int result = FTimestamps.Count;
			return result;
		}

		protected internal int GetCertIDCount()
		{
			int result = FCertIDs.Count;
			return result;
		}

		protected internal int GetRecipientGroupCount()
		{
			int result = FRecipientGroups.Count;
			return result;
		}

		public TElPKCS7Issuer GetCertIDs(int Index)
		{
			TElPKCS7Issuer result = FCertIDs[Index] as TElPKCS7Issuer;
			return result;
		}

		public TElClientTSPInfo GetTimestamp(int Index)
		{
			TElClientTSPInfo result = FTimestamps[Index] as TElClientTSPInfo;
			return result;
		}

		public TElPDFPublicKeyRecipientGroup GetRecipientGroup(int Index)
		{
			TElPDFPublicKeyRecipientGroup result = FRecipientGroups[Index] as TElPDFPublicKeyRecipientGroup;
			return result;
		}

		/// <summary>
		/// Reads SubFilter, V and Length (default 40) from the encryption dictionary. Only the s3,
		/// s4 and s5 subfilters are accepted. For s3 and s4 the Recipients array sits here; for s5
		/// only the CF entry is fetched and the recipients come through LoadCustomCipherInfo.
		/// </summary>
		protected internal override void LoadCustomEncryptionProps(TElPDFDictionary Dict)
		{
			try
			{
				FSubfilter = SBPDFCore.__Global.GetNameObjectFromDictionary(Dict, "SubFilter", "", false);
				FAlgorithm = SBPDFCore.__Global.GetIntObjectFromDictionary(Dict, "V", 0, false);
				FLength = SBPDFCore.__Global.GetIntObjectFromDictionary(Dict, "Length", 40, false);
				if (FSubfilter == "adbe.pkcs7.s3")
				{
					FSubfilterInt = SubfilterS3;
				}
				else if (FSubfilter == "adbe.pkcs7.s4")
				{
					FSubfilterInt = SubfilterS4;
				}
				else if (FSubfilter == "adbe.pkcs7.s5")
				{
					FSubfilterInt = SubfilterS5;
				}
				else
				{
					throw new EElPDFPublicKeySecurityHandlerError(721197, "Unsupported security handler subfilter ({0})", FSubfilter);
				}

				if (FSubfilterInt < SubfilterS5)
				{
					TElPDFObject obj = Dict.GetItemByName("Recipients");
					if (obj is TElPDFArray)
					{
						ExtractRecipients(obj as TElPDFArray);
					}
					else
					{
						throw new EElPDFPublicKeySecurityHandlerError(721187, "Invalid security handler information");
					}
				}
				else
				{
					SBPDFCore.__Global.GetDictionaryObjectFromDictionary(Dict, "CF", true);
				}
			}
			catch (Exception E)
			{
				if (SBBaseClasses.__Global.DefaultExceptionHandler(E, InternalObjectID))
					throw;
				throw new EElPDFPublicKeySecurityHandlerError(721187, "Invalid security handler information");
			}
		}

		/// <summary>
		/// Loads Contents, SubFilter and any Cert entry (a string, or an array whose non-string
		/// items are skipped), then sets the signature type and digest. The Cert entry is read
		/// first because the adbe.x509.rsa_sha1 path needs FCertificates[0] to read the digest from
		/// the signature.
		/// </summary>
		protected internal override void LoadCustomSignatureProps(TElPDFDictionary Dict, short SignatureType)
		{
			try
			{
				FSignature = SBPDFCore.__Global.GetStringObjectFromDictionary(Dict, "Contents", true);
				FSubfilter = SBPDFCore.__Global.GetNameObjectFromDictionary(Dict, "SubFilter", "", false);
				TElPDFObject obj = Dict.GetItemByName("Cert");
				FCertificates.Clear();
				TElPDFObject strobj;
				TElPKCS7Message msg;
				TElASN1ConstrainedTag tag;
				int len;
				int res;
				int i;
				int count;
				if (obj != null)
				{
					if (obj is TElPDFString)
					{
						LoadCertificateFromString(obj as TElPDFString);
					}
					else if (obj is TElPDFArray)
					{
						count = (int)(obj as TElPDFArray).Count;
						for (i = 0; i < count; i++)
						{
							strobj = (obj as TElPDFArray)[i];
							if (strobj is TElPDFString)
							{
								LoadCertificateFromString(strobj as TElPDFString);
							}
						}
					}
				}

				// adbe.pkcs7.detached and adbe.pkcs7.sha1 both map to pstPKCS7SHA1; only FDetached
				// tells them apart.
				if (SBUtils.__Global.CompareStr(FSubfilter, "adbe.pkcs7.detached") == 0 || SBUtils.__Global.CompareStr(FSubfilter, "adbe.pkcs7.sha1") == 0)
				{
					FSignatureType = TSBPDFPublicKeySignatureType.pstPKCS7SHA1;
					FDetached = SBUtils.__Global.CompareStr(FSubfilter, "adbe.pkcs7.detached") == 0;
					tag = TElASN1ConstrainedTag.CreateInstance();
					try
					{
						len = tag.LoadFromBufferSingle(FSignature);
						if (len == -1)
							throw new EElPDFPublicKeySecurityHandlerError(721199, "Invalid PKCS#7 data");
					}
					finally
					{
						FreeAndNil(ref tag);
					}

					msg = new TElPKCS7Message();
					try
					{
						res = msg.LoadFromBuffer(SBUtils.__Global.CloneArray(FSignature, 0, len));
						// The message must parse and be SignedData, or 721199 carries the parser's
						// code.
						if (res != 0 || msg.ContentType != TSBPKCS7ContentType.ctSignedData)
						{
							throw new EElPDFPublicKeySecurityHandlerError(721199, res, "Invalid PKCS#7 data (error {0})", res);
						}

						count = msg.SignedData.Certificates.Count;
						for (i = 0; i < count; i++)
						{
							FCertificates.Add(msg.SignedData.Certificates[i], true);
						}

						// The digest comes from the first signer only; an unknown OID, or no
						// signer at all, falls back to SHA-1.
						if (msg.SignedData.SignerCount > 0)
						{
							byte[] digestAlgorithm = msg.SignedData[0].DigestAlgorithm;
							if (SBUtils.__Global.CompareContent(digestAlgorithm, SBConstants.__Global.SB_OID_SHA1)
								|| SBUtils.__Global.CompareContent(digestAlgorithm, SBConstants.__Global.SB_OID_SHA1_RSAENCRYPTION)
								|| SBUtils.__Global.CompareContent(digestAlgorithm, SBConstants.__Global.SB_OID_SHA1_RSAENCRYPTION2))
							{
								FHashAlgorithm = DigestSHA1;
							}
							else if (SBUtils.__Global.CompareContent(digestAlgorithm, SBConstants.__Global.SB_OID_SHA256)
								|| SBUtils.__Global.CompareContent(digestAlgorithm, SBConstants.__Global.SB_OID_SHA256_RSAENCRYPTION))
							{
								FHashAlgorithm = DigestSHA256;
							}
							else if (SBUtils.__Global.CompareContent(digestAlgorithm, SBConstants.__Global.SB_OID_SHA384)
								|| SBUtils.__Global.CompareContent(digestAlgorithm, SBConstants.__Global.SB_OID_SHA384_RSAENCRYPTION))
							{
								FHashAlgorithm = DigestSHA384;
							}
							else if (SBUtils.__Global.CompareContent(digestAlgorithm, SBConstants.__Global.SB_OID_SHA512)
								|| SBUtils.__Global.CompareContent(digestAlgorithm, SBConstants.__Global.SB_OID_SHA512_RSAENCRYPTION))
							{
								FHashAlgorithm = DigestSHA512;
							}
							else if (SBUtils.__Global.CompareContent(digestAlgorithm, SBConstants.__Global.SB_OID_MD5))
							{
								FHashAlgorithm = DigestMD5;
							}
							else if (SBUtils.__Global.CompareContent(digestAlgorithm, SBConstants.__Global.SB_OID_MD2))
							{
								FHashAlgorithm = DigestMD2;
							}
							else if (SBUtils.__Global.CompareContent(digestAlgorithm, SBConstants.__Global.SB_OID_RIPEMD160))
							{
								FHashAlgorithm = DigestRIPEMD160;
							}
							else
							{
								FHashAlgorithm = DigestSHA1;
							}
						}
						else
						{
							FHashAlgorithm = DigestSHA1;
						}
					}
					finally
					{
						FreeAndNil(ref msg);
					}
				}
				else if (SBUtils.__Global.CompareStr(FSubfilter, "adbe.x509.rsa_sha1") == 0)
				{
					// For adbe.x509.rsa_sha1 the digest may end up AlgorithmUnknown;
					// BeginHashCalculation replaces that with SHA-1 when it runs.
					FSignatureType = TSBPDFPublicKeySignatureType.pstX509RSASHA1;
					FHashAlgorithm = ExtractPKCS1HashAlgorithm();
				}
			}
			catch (Exception E)
			{
				if (SBBaseClasses.__Global.DefaultExceptionHandler(E, InternalObjectID))
					throw;
				throw new EElPDFPublicKeySecurityHandlerError(721187, "Invalid security handler information");
			}
		}

		/// <summary>
		/// Reads recipients and key length from the named crypt filter. Stream and string filters
		/// must be the same one, or 721203 is raised. CFM AESV2 and V2 set 128 bits and AESV3 sets
		/// 256; any other CFM keeps the Length already read.
		/// </summary>
		protected internal override void LoadCustomCipherInfo(TElPDFDictionary Dict, string StreamEncHandlerName,
			string StringEncHandlerName)
		{
			if (SBUtils.__Global.CompareStr(StreamEncHandlerName, StringEncHandlerName) != 0)
			{
				throw new EElPDFPublicKeySecurityHandlerError(721203, "Unsupported feature");
			}

			try
			{
				TElPDFDictionary d = SBPDFCore.__Global.GetDictionaryObjectFromDictionary(Dict, StreamEncHandlerName, true);
				TElPDFObject obj = d.GetItemByName("Recipients");
				if (obj is TElPDFArray)
				{
					ExtractRecipients(obj as TElPDFArray);
				}
				else
				{
					throw new EElPDFPublicKeySecurityHandlerError(721187, "Invalid security handler information");
				}

				string cfm = SBPDFCore.__Global.GetNameObjectFromDictionary(d, "CFM", "None", false);
				if (SBUtils.__Global.CompareStr(cfm, "AESV2") == 0)
				{
					FLength = 128;
				}
				else if (SBUtils.__Global.CompareStr(cfm, "AESV3") == 0)
				{
					FLength = 256;
				}
				else if (SBUtils.__Global.CompareStr(cfm, "V2") == 0)
				{
					FLength = 128;
				}

				SBUtils.__Global.ReleaseString(ref cfm);
				// EncryptMetadata is read, defaulting to true, only for V of 4 or 5; for other
				// versions the inherited value is kept.
				if (FAlgorithm == 4 || FAlgorithm == 5)
				{
					FEncryptMetadata = SBPDFCore.__Global.GetBooleanObjectFromDictionary(d, "EncryptMetadata", true, false);
				}
			}
			catch (Exception E)
			{
				if (SBBaseClasses.__Global.DefaultExceptionHandler(E, InternalObjectID))
					throw;
				throw new EElPDFPublicKeySecurityHandlerError(721187, "Invalid security handler information");
			}
		}

		protected internal override void LoadCustomDocumentInfo(TElPDFFile F)
		{
			FPDFFile = F;
		}

		/// <summary>
		/// Writes SubFilter, V, Length and Filter. s4 writes V 2 and the Recipients array here; s5
		/// writes V 5 for AES-256 and 4 otherwise, leaving the recipients to SaveCustomCipherInfo.
		/// Any other subfilter raises an internal error.
		/// </summary>
		protected internal override void SaveCustomEncryptionProps(TElPDFDictionary Dict)
		{
			string filter;
			TElPDFArray recarr;
			TElPDFString recStr;
			int version;
			if (FSubfilterInt == SubfilterS4)
			{
				filter = "adbe.pkcs7.s4";
				version = 2;
			}
			else if (FSubfilterInt == SubfilterS5)
			{
				filter = "adbe.pkcs7.s5";
				if (FStreamEncryptionAlgorithm == CipherAES256)
				{
					version = 5;
				}
				else
				{
					version = 4;
				}
			}
			else
			{
				throw new EElPDFPublicKeySecurityHandlerError(720897, "Internal error {0}", "ElPDFPublicKeySecurityHandler.SaveCustomEncryptionProps.1");
			}

			try
			{
				SBPDFCore.__Global.AddNameObjectToDictionary(Dict, "SubFilter", filter);
			}
			finally
			{
				SBUtils.__Global.ReleaseString(ref filter);
			}

			SBPDFCore.__Global.AddIntObjectToDictionary(Dict, "V", version);
			SBPDFCore.__Global.AddIntObjectToDictionary(Dict, "Length", FLength);
			// A non-empty CustomName overrides the handler's own name as the Filter value.
			string s = CustomName;
			if (string.IsNullOrEmpty(s))
			{
				SBPDFCore.__Global.AddNameObjectToDictionary(Dict, "Filter", GetName());
			}
			else
			{
				SBPDFCore.__Global.AddNameObjectToDictionary(Dict, "Filter", CustomName);
			}

			if (FSubfilterInt == SubfilterS4)
			{
				recarr = new TElPDFArray(FPDFFile);
				recarr.Render = true;
				int count = RecipientGroupCount;
				for (int i = 0; i < count; i++)
				{
					recStr = new TElPDFString(FPDFFile);
					recStr.BinaryValue = this[i].FRecipientBlob;
					recarr.Add(recStr);
				}

				Dict.Add(SBUtils.__Global.BytesOfString("Recipients"), (TElPDFObject)recarr);
			}
		}

		/// <summary>
		/// Fills the crypt filter dictionary named DefaultCryptFilter with one recipient string per
		/// group, the EncryptMetadata flag, and Length only when it differs from 128.
		/// </summary>
		protected internal override void SaveCustomCipherInfo(TElPDFDictionary Dict, TSBPDFEncryptionSubject Subject, ref string FilterName)
		{
			FilterName = "DefaultCryptFilter";
			TElPDFArray recarr = new TElPDFArray(FPDFFile);
			recarr.Render = true;
			TElPDFString recStr;
			TElPDFBoolean metaFlag;
			int count = RecipientGroupCount;
			for (int i = 0; i < count; i++)
			{
				recStr = new TElPDFString(FPDFFile);
				recStr.BinaryValue = this[i].FRecipientBlob;
				recarr.Add(recStr);
			}

			Dict.Add(SBUtils.__Global.BytesOfString("Recipients"), (TElPDFObject)recarr);
			metaFlag = new TElPDFBoolean(FPDFFile);
			metaFlag.Bool = FEncryptMetadata;
			Dict.Add(SBUtils.__Global.BytesOfString("EncryptMetadata"), (TElPDFObject)metaFlag);
			if (FLength != 128)
			{
				SBPDFCore.__Global.AddIntObjectToDictionary(Dict, "Length", FLength, true);
			}
		}

		/// <summary>
		/// Writes the SubFilter matching the signature type, an empty name for other types. For
		/// adbe.x509.rsa_sha1 it also writes Cert: a lone certificate as one string, otherwise the
		/// chain starting at the first private-key certificate.
		/// </summary>
		protected internal override void SaveCustomSignatureProps(TElPDFDictionary Dict)
		{
			string mode;
			byte[] reason = null;
			if (FSignatureType == TSBPDFPublicKeySignatureType.pstX509RSASHA1)
			{
				mode = "adbe.x509.rsa_sha1";
			}
			else if (FSignatureType == TSBPDFPublicKeySignatureType.pstPKCS7SHA1)
			{
				if (Detached)
				{
					mode = "adbe.pkcs7.detached";
				}
				else
				{
					mode = "adbe.pkcs7.sha1";
				}
			}
			else
			{
				mode = "";
			}

			try
			{
				SBPDFCore.__Global.AddNameObjectToDictionary(Dict, "SubFilter", mode);
			}
			finally
			{
				SBUtils.__Global.ReleaseString(ref mode);
			}

			if (FSignatureType == TSBPDFPublicKeySignatureType.pstX509RSASHA1)
			{
				if ((FCertStorage == null) || (FCertStorage.Count == 0))
					throw new EElPDFPublicKeySecurityHandlerError(721201, "No signing certificate found");

				ArrayList arr;
				int i;
				TElX509Certificate cert;
				TElPDFArray certsarr;
				// With exactly one certificate it is written whether or not it has a private key.
				if (FCertStorage.Count == 1)
				{
					i = 0;
					try
					{
						FCertStorage[0].SaveToBuffer(ref reason, ref i);
						SBUtils.__Global.SetLength(ref reason, i);
						FCertStorage[0].SaveToBuffer(ref reason, ref i);
						SBUtils.__Global.SetLength(ref reason, i);
						SBPDFCore.__Global.AddStringObjectToDictionary(Dict, "Cert", reason, TPDFStringEncoding.seBinary);
					}
					finally
					{
						SBUtils.__Global.ReleaseArray(ref reason);
					}
				}
				else
				{
					int idx = -1;
					int count = FCertStorage.Count;
					for (int cidx = 0; cidx < count; cidx++)
					{
						if (FCertStorage[cidx].PrivateKeyExists)
						{
							idx = cidx;
							break;
						}
					}

					// With several certificates and none holding a private key, no Cert entry is
					// written.
					if (idx < 0)
						return;
					certsarr = new TElPDFArray(FPDFFile);
					arr = new ArrayList();
					try
					{
						// Follows issuers within FCertStorage until none is found; meeting a
						// certificate already added raises 721198, so a loop in the chain can't
						// run forever.
						while (idx >= 0)
						{
							cert = FCertStorage[idx];
							if (arr.IndexOf(cert) >= 0)
								throw new EElPDFPublicKeySecurityHandlerError(721198, "Invalid signing certificate chain");

							arr.Add(cert);
							i = 0;
							cert.SaveToBuffer(ref reason, ref i);
							SBUtils.__Global.SetLength(ref reason, i);
							cert.SaveToBuffer(ref reason, ref i);
							SBUtils.__Global.SetLength(ref reason, i);
							SBPDFCore.__Global.AddStringObjectToArray(certsarr, reason, TPDFStringEncoding.seBinary);
							idx = FCertStorage.GetIssuerCertificate(cert);
						}
					}
					finally
					{
						FreeAndNil(ref arr);
						SBUtils.__Global.ReleaseArray(ref reason);
					}

					certsarr.Render = true;
					Dict.Add(SBUtils.__Global.BytesOfString("Cert"), (TElPDFObject)certsarr);
				}
			}
		}

		/// <summary>
		/// Returns a copy of the stream key, deriving it first if needed, so callers can't alter
		/// the cached key.
		/// </summary>
		protected internal override byte[] GenerateEncryptionKey()
		{
			byte[] result = null;
			if (!FKeyCalculated)
			{
				ProduceStreamKey();
			}

			if (!FKeyCalculated)
				throw new EElPDFPublicKeySecurityHandlerError(721209, "Failed to generate encryption key");

			SBUtils.__Global.SetLength(ref result, ArrayLength(FStreamKey));
			SBUtils.__Global.SBMove(FStreamKey, 0, result, 0, ArrayLength(result));
			return result;
		}

		protected internal override void BeginEncryption(TElPDFObject Obj)
		{
		}

		protected internal override bool EncryptBlock(byte[] InBuffer, int InStartIndex, int InCount,
			ref byte[] OutBuffer, int OutStartIndex, ref int OutCount)
		{
			bool result = false;
			return result;
		}

		protected internal override bool EndEncryption(ref byte[] OutBuffer, int OutStartIndex, ref int OutCount)
		{
			bool result = false;
			return result;
		}

		/// <summary>
		/// Decryption needs the session seed; DecryptSessionKey raises 721210 here if no recipient
		/// group can be opened.
		/// </summary>
		protected internal override void BeginDecryption(TElPDFObject Obj)
		{
			if (!FKeyDecrypted)
			{
				DecryptSessionKey();
			}
		}

		protected internal override bool DecryptBlock(byte[] InBuffer, int InStartIndex, int InCount, ref byte[] OutBuffer,
			int OutStartIndex, ref int OutCount)
		{
			bool result = false;
			return result;
		}

		protected internal override bool EndDecryption(ref byte[] OutBuffer, int OutStartIndex, ref int OutCount)
		{
			bool result = false;
			return result;
		}

		/// <summary>
		/// Sets up hashing for signing or checking. A loaded adbe.x509.rsa_sha1 signature with an
		/// unknown digest gets its digest from the signature, falling back to SHA-1. A non-detached
		/// PKCS#7 signature always uses SHA-1, because that SHA-1 value is what it encapsulates;
		/// every other case uses FHashAlgorithm. Without on-the-fly hashing, the byte collector is
		/// emptied instead.
		/// </summary>
		protected internal override void BeginHashCalculation()
		{
			if (FCalcHash)
			{
				FreeAndNil(ref FHashFunction);
				if (ArrayLength(FSignature) > 0 && FHashAlgorithm == AlgorithmUnknown && SignatureType == TSBPDFPublicKeySignatureType.pstX509RSASHA1)
				{
					FHashAlgorithm = ExtractPKCS1HashAlgorithm();
					if (FHashAlgorithm == AlgorithmUnknown)
					{
						FHashAlgorithm = DigestSHA1;
					}
				}

				if (SignatureType == TSBPDFPublicKeySignatureType.pstPKCS7SHA1 && !Detached)
				{
					FHashFunction = new TElHashFunction(DigestSHA1, (TElCPParameters)null,
						FCryptoProviderManager, (TElCustomCryptoProvider)null);
				}
				else
				{
					FHashFunction = new TElHashFunction(FHashAlgorithm, (TElCPParameters)null,
						FCryptoProviderManager, (TElCustomCryptoProvider)null);
				}
			}
			else
			{
				SBUtils.__Global.SetLength(ref FHashInput, 0);
			}
		}

		/// <summary>
		/// Either feeds the range into the running hash or appends it to FHashInput; it always
		/// reports success.
		/// </summary>
		protected internal override bool HashBlock(byte[] InBuffer, int InStartIndex, int InCount)
		{
			int len;
			if (FCalcHash)
			{
				FHashFunction.Update(InBuffer, InStartIndex, InCount);
			}
			else
			{
				len = ArrayLength(FHashInput);
				SBUtils.__Global.SetLength(ref FHashInput, len + InCount);
				SBUtils.__Global.SBMove(InBuffer, InStartIndex, FHashInput, len, InCount);
			}

			bool result = true;
			return result;
		}

		/// <summary>
		/// Finishes and frees the running hash; in collecting mode it returns an empty array, since
		/// the collected bytes are signed directly.
		/// </summary>
		protected internal override byte[] EndHashCalculation()
		{
			byte[] result;
			if (FCalcHash)
			{
				result = FHashFunction.Finish();
				FreeAndNil(ref FHashFunction);
			}
			else
			{
				result = SBUtils.__Global.EmptyArray();
			}

			return result;
		}

		/// <summary>
		/// Checks the library license first, then dispatches on FSignatureType to the synchronous
		/// PKCS#1 or PKCS#7 signer; other types raise 721204.
		/// </summary>
		protected internal override byte[] SignHash(byte[] Hash, int StartIndex, int Count)
		{
			SBUtils.__Global.CheckLicenseKey();
			if (SBUtils.__Global.SwSLicenseKeySet() && !SBUtils.__Global.SwSPackageIncluded(5))
				throw new EElLicenseError("Your SecureBlackbox license key doesn't enable the requested functionality. " +
					"Please check if you have a license for the components that you are trying to use.");

			byte[] result;
			if (FSignatureType == TSBPDFPublicKeySignatureType.pstX509RSASHA1)
			{
				result = SignHashPKCS1(Hash, StartIndex, Count, false, null, SBUtils.__Global.EmptyArray());
			}
			else if (FSignatureType == TSBPDFPublicKeySignatureType.pstPKCS7SHA1)
			{
				result = SignHashPKCS7(Hash, StartIndex, Count, false, TSBDCAsyncSignMethod.asmPKCS1, null,
					SBUtils.__Global.EmptyArray());
			}
			else
				throw new EElPDFSecurityHandlerError(721204, "Unsupported signature type");

			return result;
		}

		/// <summary>
		/// Dispatches on the SubFilter string read from the signature dictionary; an unrecognized
		/// subfilter returns false without raising.
		/// </summary>
		protected internal override bool ValidateHash(byte[] Hash, int StartIndex, int Count)
		{
			SBUtils.__Global.CheckLicenseKey();
			if (SBUtils.__Global.SwSLicenseKeySet() && !SBUtils.__Global.SwSPackageIncluded(5))
				throw new EElLicenseError("Your SecureBlackbox license key doesn't enable the requested functionality. " +
					"Please check if you have a license for the components that you are trying to use.");

			bool result = false;
			if ((SBUtils.__Global.CompareStr(FSubfilter, "adbe.x509.rsa_sha1") == 0))
			{
				result = ValidateHashPKCS1(Hash, StartIndex, Count);
			}
			else if ((SBUtils.__Global.CompareStr(FSubfilter, "adbe.pkcs7.detached") == 0))
			{
				result = ValidateHashPKCS7Detached(Hash, StartIndex, Count, true);
			}
			else if ((SBUtils.__Global.CompareStr(FSubfilter, "adbe.pkcs7.sha1") == 0))
			{
				result = ValidateHashPKCS7Detached(Hash, StartIndex, Count, false);
			}

			return result;
		}

		/// <summary>
		/// Same dispatch as SignHash but asynchronous; the helpers store their request state in
		/// FAsyncState, which is returned through State.
		/// </summary>
		protected internal override byte[] InitiateAsyncSign(byte[] Hash, int StartIndex, int Count,
			TSBDCAsyncSignMethod AsyncSignMethod, TElDCParameters DCPars, byte[] AdditionalData,
			ref TElDCAsyncState State)
		{
			byte[] result;
			if (FSignatureType == TSBPDFPublicKeySignatureType.pstX509RSASHA1)
			{
				result = SignHashPKCS1(Hash, StartIndex, Count, true, DCPars, AdditionalData);
			}
			else if (FSignatureType == TSBPDFPublicKeySignatureType.pstPKCS7SHA1)
			{
				result = SignHashPKCS7(Hash, StartIndex, Count, true, AsyncSignMethod, DCPars,
					AdditionalData);
			}
			else
				throw new EElPDFSecurityHandlerError(721204, "Unsupported signature type");

			State = FAsyncState;
			return result;
		}

		/// <summary>
		/// For PKCS#1, wraps the operation result found in the async state in an OCTET STRING,
		/// raising 721211 if the response message is missing. For PKCS#7, a fresh signer with the
		/// TSP client merges the pre-signature and the state, using the two-pass size pattern.
		/// </summary>
		protected internal override byte[] CompleteAsyncSign(byte[] PreSig, TElDCAsyncState State)
		{
			byte[] result = null;
			int res;
			TElASN1SimpleTag Tag;
			byte[] buf;
			int len = 0;
			if (FSignatureType == TSBPDFPublicKeySignatureType.pstX509RSASHA1)
			{
				TElDCBaseMessage msg = State.FindMessageByType(TElDCOperationResponseMessage.MetaClass.Instance);
				if (msg == null)
					throw new EElPDFPublicKeySecurityHandlerError(721211, "Bad asynchronous operation state");

				buf = (msg as TElDCOperationResponseMessage).OperationResult;
				Tag = TElASN1SimpleTag.CreateInstance();
				try
				{
					Tag.TagId = Asn1OctetString;
					Tag.Content = buf;
					len = 0;
					Tag.SaveToBuffer(ref result, ref len);
					SBUtils.__Global.SetLength(ref result, len);
					Tag.SaveToBuffer(ref result, ref len);
					SBUtils.__Global.SetLength(ref result, len);
				}
				finally
				{
					FreeAndNil(ref Tag);
					SBUtils.__Global.ReleaseArray(ref buf);
				}
			}
			else if (FSignatureType == TSBPDFPublicKeySignatureType.pstPKCS7SHA1)
			{
				TElMessageSigner signer = new TElMessageSigner((Component)null);
				try
				{
					signer.TSPClient = TSPClient;
					signer.CompleteAsyncSign(PreSig, 0, ArrayLength(PreSig), ref result, 0, ref len, State);
					SBUtils.__Global.SetLength(ref result, len);
					res = signer.CompleteAsyncSign(PreSig, 0, ArrayLength(PreSig), ref result, 0, ref len, State);
					if (res == 0)
					{
						SBUtils.__Global.SetLength(ref result, len);
					}
					else
					{
						throw new EElPDFPublicKeySecurityHandlerPKCS7Error("Signing failed (error {0} {1})", res, signer.ErrorInfo);
					}
				}
				finally
				{
					FreeAndNil(ref signer);
				}
			}
			else
			{
				throw new EElPDFSecurityHandlerError(721204, "Unsupported signature type");
			}

			return result;
		}

		protected internal override byte[] ExtractAsyncData(TElDCAsyncState State)
		{
			byte[] result = TElMessageSigner.ExtractAdditionalDataFromAsyncState(State);
			return result;
		}

		/// <summary>
		/// Estimates the space to reserve for the signature. PKCS#1: key size in bytes plus one,
		/// DER-wrapped; a 2048-bit key gives 257 content bytes plus a 4-byte header, 261, and async
		/// mode assumes 257. PKCS#7: the size of a trial signature over empty content, plus 256,
		/// plus EstimateRevocationInfoSize. Other types give 0.
		/// </summary>
		protected internal override int GetEstimatedSignatureSize(bool AsyncMode)
		{
			TElASN1SimpleTag Tag;
			TElMessageSigner Signer;
			byte[] dummySig = null, buf = null;
			TElDCAsyncState asyncState = null;
			if (!AsyncMode && (FCertStorage == null || FCertStorage.Count == 0))
				throw new EElPDFPublicKeySecurityHandlerError(721201, "No signing certificate found");

			int idx = -1;
			int len = 0;
			if (!AsyncMode)
			{
				int count = FCertStorage.Count;
				for (int i = 0; i < count; i++)
				{
					if (FCertStorage[i].PrivateKeyExists)
					{
						idx = i;
						break;
					}
				}

				if (idx == -1)
					throw new EElPDFPublicKeySecurityHandlerError(721201, "No signing certificate found");
			}

			try
			{
				if (SignatureType == TSBPDFPublicKeySignatureType.pstX509RSASHA1)
				{
					if (!AsyncMode)
					{
						SBUtils.__Global.SetLength(ref dummySig, (FCertStorage[idx].GetPublicKeySize() >> 3) + 1);
					}
					else
					{
						SBUtils.__Global.SetLength(ref dummySig, 257);
					}

					Tag = TElASN1SimpleTag.CreateInstance();
					try
					{
						Tag.Content = dummySig;
						len = 0;
						Tag.SaveToBuffer(ref dummySig, ref len);
					}
					finally
					{
						FreeAndNil(ref Tag);
					}
				}
				else if (SignatureType == TSBPDFPublicKeySignatureType.pstPKCS7SHA1)
				{
					Signer = new TElMessageSigner((Component)null);
					try
					{
						Signer.CryptoProviderManager = FCryptoProviderManager;
						Signer.CertStorage = FCertStorage;
						Signer.IncludeCertificates = true;
						Signer.HashAlgorithm = FHashAlgorithm;
						Signer.UsePSS = FUsePSS;
						Signer.TSPClient = FTSPClient;
						// The trial signer carries a messageDigest attribute with 64 zero bytes,
						// enough room for the longest digest listed here, SHA-512.
						Signer.AuthenticatedAttributes.Count = 1;
						Signer.AuthenticatedAttributes[0] = (byte[])SBConstants.__Global.SB_OID_MESSAGE_DIGEST;
						SBUtils.__Global.SetLength(ref buf, 64);
						Signer.AuthenticatedAttributes.get_Values(0).Add(SBASN1Tree.__Global.FormatAttributeValue(Asn1OctetString, buf));
						int nlen = 0;
						if (!AsyncMode)
						{
							SBUtils.__Global.SetLength(ref dummySig, 0);
							Signer.Sign(dummySig, ref dummySig, ref nlen, Detached);
						}
						else
						{
							Signer.InitiateAsyncSign(dummySig, 0, 0, ref dummySig, 0, ref nlen, Detached, ref asyncState);
						}

						// The 256-byte margin is added on top of the trial result before the
						// revocation estimate.
						len = nlen + 256;
						int revlen = 0;
						EstimateRevocationInfoSize(ref revlen);
						len += revlen;
					}
					finally
					{
						FreeAndNil(ref Signer);
					}
				}
				else
				{
					len = 0;
				}
			}
			finally
			{
				SBUtils.__Global.ReleaseArray(ref dummySig);
				SBUtils.__Global.ReleaseArray(ref buf);
			}

			return len;
		}

		/// <summary>
		/// Takes the first encoded element of the current signature, asks the message signer to add
		/// a timestamp through FTSPClient, and returns the stamped signature; 721205 is raised when
		/// no TSP client is set.
		/// </summary>
		protected internal override byte[] AddSignatureTimestamp()
		{
			byte[] data = null, buf = null;
			TElASN1ConstrainedTag Tag;
			TElMessageSigner Signer;
			int maxlen, len, res;
			if (FTSPClient == null)
				throw new EElPDFPublicKeySecurityHandlerError(721205, "TSP client component not found");

			try
			{
				Tag = TElASN1ConstrainedTag.CreateInstance();
				try
				{
					len = Tag.LoadFromBufferSingle(FSignature);
					if (len == -1)
						throw new EElPDFPublicKeySecurityHandlerError(721199, "Invalid PKCS#7 data");

					SBUtils.__Global.SetLength(ref data, len);
					SBUtils.__Global.SBMove(FSignature, 0, data, 0, len);
				}
				finally
				{
					FreeAndNil(ref Tag);
				}

				Signer = new TElMessageSigner((Component)null);
				try
				{
					Signer.TSPClient = FTSPClient;
					maxlen = 0;
					Signer.Timestamp(data, 0, ArrayLength(data), ref buf, 0, ref maxlen);
					SBUtils.__Global.SetLength(ref buf, maxlen);
					res = Signer.Timestamp(data, 0, ArrayLength(data), ref buf, 0, ref maxlen);
					if (res != 0)
					{
						throw new EElPDFPublicKeySecurityHandlerPKCS7Error("Signing failed (error {0} {1})", res, Signer.ErrorInfo);
					}

					SBUtils.__Global.SetLength(ref buf, maxlen);
				}
				finally
				{
					FreeAndNil(ref Signer);
				}

				return buf;
			}
			finally
			{
				SBUtils.__Global.ReleaseArray(ref data);
				SBUtils.__Global.ReleaseArray(ref buf);
			}
		}

		/// <summary>
		/// Picks the first private-key certificate in FCertStorage, else its first certificate.
		/// Without one, all three outputs are set to unknown values. Header becomes the first
		/// non-empty of CN, O and E, keeping the caller's value if all are empty; AlgoInfo states
		/// the key size as RSA.
		/// </summary>
		protected internal override bool GetSignatureInfo(ref string Header, ref string SignerInfo, ref string AlgoInfo)
		{
			TElX509Certificate cert = null;
			int i;
			if (FCertStorage != null)
			{
				int count = FCertStorage.Count;
				for (i = 0; i < count; i++)
				{
					if (FCertStorage[i].PrivateKeyExists)
					{
						cert = FCertStorage[i];
						break;
					}
				}
			}

			if (cert == null)
			{
				if (FCertStorage != null && FCertStorage.Count > 0)
				{
					cert = FCertStorage[0];
				}
			}

			string s;
			int k;
			bool result;
			if (cert == null)
			{
				Header = "Unknown Signer";
				SignerInfo = "Unknown Signer";
				AlgoInfo = "Unknown Algorithm";
				result = true;
				return result;
			}

			if (!string.IsNullOrEmpty(cert.SubjectName.CommonName))
			{
				Header = cert.SubjectName.CommonName;
			}
			else if (!string.IsNullOrEmpty(cert.SubjectName.Organization))
			{
				Header = cert.SubjectName.Organization;
			}
			else if (!string.IsNullOrEmpty(cert.SubjectName.EMailAddress))
			{
				Header = cert.SubjectName.EMailAddress;
			}

			SignerInfo = "";
			k = 0;
			if (!string.IsNullOrEmpty(cert.SubjectName.CommonName))
			{
				SignerInfo = SignerInfo + "CN=" + cert.SubjectName.CommonName;
				k++;
			}

			if (!string.IsNullOrEmpty(cert.SubjectName.Country))
			{
				if (!string.IsNullOrEmpty(SignerInfo))
				{
					SignerInfo = SignerInfo + "\r\n";
				}

				SignerInfo = SignerInfo + "C=" + cert.SubjectName.Country;
				k++;
			}

			if (!string.IsNullOrEmpty(cert.SubjectName.Organization))
			{
				if (!string.IsNullOrEmpty(SignerInfo))
				{
					SignerInfo = SignerInfo + "\r\n";
				}

				SignerInfo = SignerInfo + "O=" + cert.SubjectName.Organization;
				k++;
			}

			if (!string.IsNullOrEmpty(cert.SubjectName.EMailAddress))
			{
				if (!string.IsNullOrEmpty(SignerInfo))
				{
					SignerInfo = SignerInfo + "\r\n";
				}

				SignerInfo = SignerInfo + "E=" + cert.SubjectName.EMailAddress;
				k++;
			}

			// Other RDN entries are added in order until four lines exist in total. Example: a
			// subject with CN, O and three other attributes yields CN, O and the first two others.
			int rdnCount = cert.SubjectRDN.Count;
			for (i = 0; i < rdnCount; i++)
			{
				if (k >= 4)
				{
					break;
				}

				if (!SBUtils.__Global.CompareContent(cert.SubjectRDN.get_OIDs(i), SBConstants.__Global.SB_CERT_OID_COMMON_NAME)
					&& !SBUtils.__Global.CompareContent(cert.SubjectRDN.get_OIDs(i), SBConstants.__Global.SB_CERT_OID_COUNTRY)
					&& !SBUtils.__Global.CompareContent(cert.SubjectRDN.get_OIDs(i), SBConstants.__Global.SB_CERT_OID_ORGANIZATION)
					&& !SBUtils.__Global.CompareContent(cert.SubjectRDN.get_OIDs(i), SBConstants.__Global.SB_CERT_OID_EMAIL))
				{
					if (!string.IsNullOrEmpty(SignerInfo))
					{
						SignerInfo = SignerInfo + "\r\n";
					}

					SignerInfo = SignerInfo + SBStrUtils.__Global.OIDToStr(cert.SubjectRDN.get_OIDs(i)) + "=";
					s = SBRDN.__Global.GetRDNStringValue(cert.SubjectRDN, i);
					SignerInfo = SignerInfo + s;
					k++;
				}
			}

			AlgoInfo = "RSA/" + SBStrUtils.__Global.IntToStr(cert.GetPublicKeySize()) + " bits";
			result = true;
			return result;
		}

		protected internal override byte[] UpdateSignature(ref bool SignatureValueChanged, ref bool DocumentChanged)
		{
			throw new EElPDFPublicKeySecurityHandlerError(721203, "Unsupported feature");
		}

		protected internal override bool IsEncryptionFormatSupported(string Format)
		{
			bool result = Format == "adbe.pkcs7.s3" || Format == "adbe.pkcs7.s4" || Format == "adbe.pkcs7.s5";
			return result;
		}

		protected internal override bool IsSignatureFormatSupported(string Format)
		{
			bool result = Format == "adbe.x509.rsa_sha1" || Format == "adbe.pkcs7.detached" || Format == "adbe.pkcs7.sha1";
			return result;
		}

		protected internal override bool IsPublicKeyHandler()
		{
			bool result = true;
			return result;
		}

		/// <summary>
		/// Creates the lists and storages and sets defaults: adbe.x509.rsa_sha1 type, SHA-1,
		/// detached, no caches, no certificate storage and no TSP client.
		/// </summary>
		protected internal override void Initialize()
		{
			base.Initialize();
			FRecipientGroups = new ArrayList();
			FCertificates = new TElMemoryCertStorage((Component)null);
			FKeyDecrypted = false;
			FKeyCalculated = false;
			SBUtils.__Global.SetLength(ref FRecipientBlob, 0);
			SBUtils.__Global.SetLength(ref FStreamKey, 0);
			SBUtils.__Global.SetLength(ref FSeed, 0);
			SBUtils.__Global.SetLength(ref FSignature, 0);
			SBUtils.__Global.SetLength(ref FHashInput, 0);
			FSignatureType = TSBPDFPublicKeySignatureType.pstX509RSASHA1;
			FGenerating = false;
			FHashAlgorithm = DigestSHA1;
			TSPClient = null;
			FTimestamps = new ArrayList();
			FIgnoreTimestampFailure = false;
			FDetached = true;
			FRevocationInfo = new TElPDFPublicKeyRevocationInfo();
			FCertIDs = new ArrayList();
			FLastValidationResult = 0;
			FAsyncState = null;
			FCertStorage = null;
			FHashFunction = null;
			FPDFFile = null;
			FSubfilter = SBStrUtils.__Global.EmptyString;
			FAlgorithm = 0;
			FLength = 0;
			FSubfilterInt = 0;
			FCalcHash = false;
		}

		/// <summary>
		/// Frees the owned lists and their items, clears the key material, and drops references to
		/// the file, the async state and the TSP client before the base cleanup.
		/// </summary>
		protected internal override void FinalizeHandler()
		{
			ClearTimestamps();
			ClearRecipientGroups();
			ClearCertIDs();
			FreeAndNil(ref FRecipientGroups);
			FreeAndNil(ref FCertificates);
			FreeAndNil(ref FCertIDs);
			FreeAndNil(ref FTimestamps);
			FreeAndNil(ref FRevocationInfo);
			FreeAndNil(ref FHashFunction);
			SBUtils.__Global.ReleaseArray(ref FRecipientBlob);
			SBUtils.__Global.ReleaseArray(ref FStreamKey);
			SBUtils.__Global.ReleaseArray(ref FSeed);
			SBUtils.__Global.ReleaseArray(ref FSignature);
			SBUtils.__Global.ReleaseArray(ref FHashInput);
			SBUtils.__Global.ReleaseString(ref FSubfilter);
			FPDFFile = null;
			FAsyncState = null;
			TSPClient = null;
			base.FinalizeHandler();
		}

		/// <summary>
		/// Prepares encryption: s4 for RC4 when metadata is encrypted or absent, otherwise s5. A
		/// 20-byte random seed plus each group's 4-byte permissions is enveloped for that group's
		/// recipients, and every envelope is appended to FRecipientBlob. Cipher checks follow, then
		/// FLength becomes 256 for AES-256 and 128 otherwise.
		/// </summary>
		protected internal override void InitializeEncryption(TElPDFFile F)
		{
			TElMessageEncryptor enc;
			TElMemoryCertStorage mcs;
			byte[] buf;
			byte[] perms = null;
			int i;
			base.InitializeEncryption(F);
			FPDFFile = F;
			FGenerating = true;
			if (StreamEncryptionAlgorithm == CipherRC4 && (FEncryptMetadata || FMetadata == null))
			{
				FSubfilterInt = SubfilterS4;
			}
			else
			{
				FSubfilterInt = SubfilterS5;
			}

			SBUtils.__Global.SetLength(ref FSeed, 20);
			try
			{
				SBRandom.__Global.SBRndGenerate(FSeed, 0, ArrayLength(FSeed));
				uint perm;
				int len, er, blobLen;
				int reccount = 0;
				int count = RecipientGroupCount;
				// Only checks that some group has at least one recipient; the loop stops at the
				// first non-zero count, so reccount is not a total.
				for (i = 0; i < count; i++)
				{
					reccount += this[i].RecipientCount;
					if (reccount > 0)
					{
						break;
					}
				}

				if (reccount == 0)
					throw new EElPDFPublicKeySecurityHandlerError(721206, "No proper certificate for encryption found");

				SBUtils.__Global.SetLength(ref FRecipientBlob, 0);
				enc = new TElMessageEncryptor((Component)null);
				mcs = new TElMemoryCertStorage((Component)null);
				try
				{
					enc.CryptoProviderManager = FCryptoProviderManager;
					count = RecipientGroupCount;
					for (i = 0; i < count; i++)
					{
						mcs.Clear();
						int recipientCount = this[i].RecipientCount;
						for (int j = 0; j < recipientCount; j++)
						{
							mcs.Add(this[i][j], true);
						}

						enc.CertStorage = mcs;
						enc.Algorithm = this[i].KeyEncryptionAlgorithm;
						if (enc.Algorithm != CipherRC2 && enc.Algorithm != CipherRC4 && enc.Algorithm != CipherDES
							&& enc.Algorithm != Cipher3DES && enc.Algorithm != CipherAES128 && enc.Algorithm != CipherAES192
							&& enc.Algorithm != CipherAES256)
						{
							throw new EElPDFPublicKeySecurityHandlerError(721207,
								"Unsupported key encryption algorithm: {0}", enc.Algorithm);
						}

						enc.UseUndefSize = false;
						// The enveloped payload is 24 bytes: the 20-byte seed followed by the
						// group's permission bits as four bytes.
						buf = FSeed;
						SBUtils.__Global.SetLength(ref buf, ArrayLength(buf) + 4);
						perm = this[i].Permissions.Save(3, true);
						SBUtils.__Global.SBMove(SBPDFUtils.__Global.IntToByteArray((int)perm, true), 0, buf, ArrayLength(buf) - 4, 4);
						// s5 envelopes use implicit content encoding; s4 envelopes don't.
						if (FSubfilterInt == SubfilterS5)
						{
							enc.UseImplicitContentEncoding = true;
						}
						else
						{
							enc.UseImplicitContentEncoding = false;
						}

						len = 0;
						enc.Encrypt(buf, ref perms, ref len);
						SBUtils.__Global.SetLength(ref perms, len);
						er = enc.Encrypt(buf, ref perms, ref len);
						if (er != 0)
						{
							throw new EElPDFPublicKeySecurityHandlerError(721208, er, "Encryption failed (error {0})", er);
						}

						SBUtils.__Global.SetLength(ref perms, len);
						(FRecipientGroups[i] as TElPDFPublicKeyRecipientGroup).SetRecipientBlob(perms);
						blobLen = ArrayLength(FRecipientBlob);
						SBUtils.__Global.SetLength(ref FRecipientBlob, blobLen + len);
						SBUtils.__Global.SBMove(perms, 0, FRecipientBlob, blobLen, len);
					}
				}
				finally
				{
					FreeAndNil(ref enc);
					FreeAndNil(ref mcs);
				}
			}
			finally
			{
				SBUtils.__Global.ReleaseArray(ref perms);
			}

			// Stream and string ciphers must match, and the content cipher must be RC4, AES-128 or
			// AES-256; both are checked only after the envelopes are built.
			if (StreamEncryptionAlgorithm != StringEncryptionAlgorithm)
			{
				throw new EElPDFPublicKeySecurityHandlerError(721203, "Unsupported feature");
			}

			if (StreamEncryptionAlgorithm != CipherRC4
				&& StreamEncryptionAlgorithm != CipherAES128
				&& StreamEncryptionAlgorithm != CipherAES256)
			{
				throw new EElPDFPublicKeySecurityHandlerError(721159, "Unsupported algorithm: {0}", StreamEncryptionAlgorithm);
			}

			if (StreamEncryptionAlgorithm == CipherAES256)
			{
				FLength = 256;
			}
			else
			{
				FLength = 128;
			}
		}

		/// <summary>
		/// Rebuilds recipient groups from a Recipients array. Every entry must be a string holding
		/// a parsable PKCS#7 message, or 721187 is raised. Each entry's bytes are appended to
		/// FRecipientBlob even when the message isn't EnvelopedData, and only EnvelopedData
		/// messages become groups.
		/// </summary>
		protected internal void ExtractRecipients(TElPDFArray Recipients)
		{
			TElPKCS7Message msg;
			TElPDFPublicKeyRecipientGroup recGr;
			byte[] buf = null;
			ClearRecipientGroups();
			SBUtils.__Global.SetLength(ref FRecipientBlob, 0);
			try
			{
				int k;
				int count = (int)Recipients.Count;
				for (int i = 0; i < count; i++)
				{
					if (Recipients[i] is TElPDFString)
					{
						buf = (Recipients[i] as TElPDFString).BinaryValue;
						k = ArrayLength(FRecipientBlob);
						SBUtils.__Global.SetLength(ref FRecipientBlob, k + ArrayLength(buf));
						SBUtils.__Global.SBMove(buf, 0, FRecipientBlob, k, ArrayLength(buf));
						msg = new TElPKCS7Message();
						if (msg.LoadFromBuffer(buf) == 0)
						{
							if (msg.ContentType == TSBPKCS7ContentType.ctEnvelopedData)
							{
								recGr = new TElPDFPublicKeyRecipientGroup(msg, this);
								FRecipientGroups.Add(recGr);
							}
							else
							{
								FreeAndNil(ref msg);
							}
						}
						else
						{
							throw new EElPDFPublicKeySecurityHandlerError(721187, "Invalid security handler information");
						}
					}
					else
					{
						throw new EElPDFPublicKeySecurityHandlerError(721187, "Invalid security handler information");
					}
				}
			}
			finally
			{
				SBUtils.__Global.ReleaseArray(ref buf);
			}
		}

		protected internal override bool IsSignatureHandler()
		{
			bool result = true;
			return result;
		}

		protected internal override bool IsEncryptionHandler()
		{
			bool result = true;
			return result;
		}

		protected internal override void PreInitializeSigning(TElPDFFile F)
		{
			FPDFFile = F;
		}

		/// <summary>
		/// Turns on on-the-fly hashing for signing; PreInitializeSigning has already recorded the
		/// file.
		/// </summary>
		protected internal override void InitializeSigning(TElPDFFile F)
		{
			FCalcHash = true;
		}

		/// <summary>
		/// Also clears timestamps, since ValidateHashPKCS7Detached only appends to that list.
		/// </summary>
		protected internal override void InitializeVerifying(TElPDFFile F)
		{
			FCalcHash = true;
			ClearTimestamps();
		}

		/// <summary>
		/// Clears per-document state: timestamps, recipient groups, signer identifiers, keys, seed,
		/// signature, collected bytes and the running hash, and restores the default type and
		/// digest. FCertStorage, FCertificates, revocation info and the TSP client are not touched.
		/// </summary>
		public override void Reset()
		{
			base.Reset();
			ClearTimestamps();
			ClearRecipientGroups();
			ClearCertIDs();
			FKeyDecrypted = false;
			FKeyCalculated = false;
			SBUtils.__Global.SetLength(ref FRecipientBlob, 0);
			SBUtils.__Global.SetLength(ref FStreamKey, 0);
			SBUtils.__Global.SetLength(ref FSeed, 0);
			SBUtils.__Global.SetLength(ref FSignature, 0);
			SBUtils.__Global.SetLength(ref FHashInput, 0);
			FSignatureType = TSBPDFPublicKeySignatureType.pstX509RSASHA1;
			FGenerating = false;
			FHashAlgorithm = DigestSHA1;
			FreeAndNil(ref FHashFunction);
			FLastValidationResult = 0;
		}

		/// <summary>
		/// Adds an empty group and returns its index in the list.
		/// </summary>
		public int AddRecipientGroup()
		{
			TElPDFPublicKeyRecipientGroup R = new TElPDFPublicKeyRecipientGroup();
			int result = FRecipientGroups.Add(R);
			return result;
		}

		/// <summary>
		/// Frees the group and removes it; an index outside the list raises 720899.
		/// </summary>
		public void RemoveRecipientGroup(int Index)
		{
			if ((Index >= 0) && (Index < FRecipientGroups.Count))
			{
				((TElPDFPublicKeyRecipientGroup)FRecipientGroups[Index]).Free();
				FRecipientGroups.RemoveAt(Index);
			}
			else
			{
				throw new EElPDFPublicKeySecurityHandlerError(720899, "Index out of bounds ({0})", Index);
			}
		}

		public void ClearRecipientGroups()
		{
			int count = FRecipientGroups.Count;
			for (int i = 0; i < count; i++)
			{
				((TElPDFPublicKeyRecipientGroup)FRecipientGroups[i]).Free();
				FRecipientGroups[i] = null;
			}

			FRecipientGroups.Clear();
		}

		public override string GetName()
		{
			string result = "MivaZo.SecureBlackbox";
			return result;
		}

		public override string GetDescription()
		{
			string result = "Adobe PKCS#7 encryption";
			return result;
		}

		/// <summary>
		/// For PKCS#7 types, finds the first signer identifier from the last verification that
		/// matches a loaded certificate, by subject key identifier or by issuer and serial number.
		/// For adbe.x509.rsa_sha1, returns the first loaded certificate. Returns null when nothing
		/// matches.
		/// </summary>
		public virtual TElX509Certificate GetSignerCertificate()
		{
			TElPKCS7Issuer issuer;
			TElCertificateLookup lookup;
			int idx;
			TElX509Certificate result = null;
			if (SignatureType != TSBPDFPublicKeySignatureType.pstX509RSASHA1)
			{
				lookup = new TElCertificateLookup((Component)null);
				try
				{
					int count = FCertIDs.Count;
					for (int i = 0; i < count; i++)
					{
						issuer = FCertIDs[i] as TElPKCS7Issuer;
						lookup.Options = LookupOptions;
						if (issuer.IssuerType == TSBPKCS7IssuerType.itSubjectKeyIdentifier)
						{
							lookup.SubjectKeyIdentifier = issuer.SubjectKeyIdentifier;
							lookup.Criteria = LookupBySubjectKeyIdentifier;
						}
						else
						{
							lookup.IssuerRDN.Assign(issuer.Issuer);
							lookup.SerialNumber = issuer.SerialNumber;
							lookup.Criteria = LookupByIssuerAndSerial;
						}

						idx = FCertificates.FindFirst(lookup);
						if (idx >= 0)
						{
							result = FCertificates[idx];
							break;
						}
					}
				}
				finally
				{
					FreeAndNil(ref lookup);
				}
			}
			else if (FCertificates.Count > 0)
			{
				result = FCertificates[0];
			}

			return result;
		}

		/// <summary>
		/// Exposes recipient groups by index under the name RecipientGroups; the index is not
		/// range-checked here.
		/// </summary>
		[System.Runtime.CompilerServices.IndexerName("RecipientGroups")]
		public TElPDFPublicKeyRecipientGroup this[int Index]
		{
			get
			{
				return GetRecipientGroup(Index);
			}
		}

		[System.Runtime.CompilerServices.SpecialName]
		public TElPKCS7Issuer get_CertIDs(int Index)
		{
			return GetCertIDs(Index);
		}

		[System.Runtime.CompilerServices.SpecialName]
		public TElClientTSPInfo get_Timestamps(int Index)
		{
			return GetTimestamp(Index);
		}

		public int RecipientGroupCount
		{
			get
			{
				return GetRecipientGroupCount();
			}
		}

		/// <summary>
		/// The handler only keeps a reference; it never frees this storage.
		/// </summary>
		public TElCustomCertStorage CertStorage
		{
			get
			{
				return FCertStorage;
			}
			set
			{
				FCertStorage = value;
			}
		}

		public TElMemoryCertStorage Certificates
		{
			get
			{
				return FCertificates;
			}
		}

		public TSBPDFPublicKeySignatureType SignatureType
		{
			get
			{
				return FSignatureType;
			}
			set
			{
				FSignatureType = value;
			}
		}

		public int HashAlgorithm
		{
			get
			{
				return FHashAlgorithm;
			}
			set
			{
				FHashAlgorithm = value;
			}
		}

		/// <summary>
		/// Controls whether PKCS#7 signing writes adbe.pkcs7.detached or adbe.pkcs7.sha1, and is
		/// set from the SubFilter when a signature is loaded.
		/// </summary>
		public bool Detached
		{
			get
			{
				return FDetached;
			}
			set
			{
				FDetached = value;
			}
		}

		public bool UsePSS
		{
			get
			{
				return FUsePSS;
			}
			set
			{
				FUsePSS = value;
			}
		}

		public int CertIDCount
		{
			get
			{
				return GetCertIDCount();
			}
		}

		public int TimestampCount
		{
			get
			{
				return GetTimestampCount();
			}
		}

		public TElPDFPublicKeyRevocationInfo RevocationInfo
		{
			get
			{
				return FRevocationInfo;
			}
		}

		/// <summary>
		/// 0 or the verifier's code from the last PKCS#7 check, or DigestMismatchResult.
		/// </summary>
		public int LastValidationResult
		{
			get
			{
				return FLastValidationResult;
			}
		}

		/// <summary>
		/// The raw Contents bytes, including any bytes after the encoded signature.
		/// </summary>
		public byte[] SignatureContents
		{
			get
			{
				return FSignature;
			}
		}

		public TElCustomTSPClient TSPClient
		{
			get
			{
				return FTSPClient;
			}
			set
			{
				SetTSPClient(value);
			}
		}

		public bool IgnoreTimestampFailure
		{
			get
			{
				return FIgnoreTimestampFailure;
			}
			set
			{
				FIgnoreTimestampFailure = value;
			}
		}
	}
}
