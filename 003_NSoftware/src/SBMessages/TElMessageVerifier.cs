/*
 * Verifies PKCS#7 messages of two kinds: SignedData, whose signer signatures are checked against
 * embedded or stored certificates, and AuthenticatedData, whose MAC is recomputed with a key
 * recovered through a stored certificate's private key. Every Verify and VerifyDetached overload
 * ends in InternalVerify, which resets state, parses the message, computes content digests and
 * calls VerifyAllSignatures (one VerifySingle per signer) and VerifyMessageDigests. VerifySingle
 * recurses into itself for countersignatures and calls VerifyTimestamps. Findings stay in fields
 * exposed by properties until Reset clears them on the next run, and VerificationOptions bits
 * choose certificate sources and extra checks.
 */
using System;
using System.IO;

using SBConstants;
using SBASN1Tree;
using SBPKCS7;
using SBPKCS7Utils;
using SBX509;
using SBUtils;
using SBBaseClasses;
using SBHashFunction;
using SBPublicKeyCrypto;
using SBCustomCertStorage;
using SBLists;
using SBTSPClient;
using SBCryptoProv;

namespace SBMessages
{
	/// <summary>
	/// Implements message verification capabilities
	/// </summary>
	[SBTypes.PopulateAsyncMethods(true)]
	public partial class TElMessageVerifier : TElMessageProcessor	
	{
		// result codes
		private const int NO_ERROR = 0;
		/// <summary>
		/// Verification methods report failure through these codes rather than by throwing; an
		/// exception escapes only when DefaultExceptionHandler asks for a rethrow.
		/// </summary>
		private const int ERROR_NO_CERTIFICATE = 8194;
		private const int ERROR_KEY_DECRYPTION_FAILED = 8195;
		private const int ERROR_BUFFER_TOO_SMALL = 8196;
		private const int ERROR_INVALID_FORMAT = 8198;
		private const int ERROR_UNSUPPORTED_ALGORITHM = 8200;
		private const int ERROR_UNSUPPORTED_CONTENT = 8203;
		private const int ERROR_INVALID_SIGNATURE = 8204;
		private const int ERROR_INVALID_DIGEST = 8205;
		private const int ERROR_DIGEST_COUNT_MISMATCH = 8207;
		private const int ERROR_INVALID_MAC = 8208;
		private const int ERROR_INVALID_COUNTERSIGNATURE = 8210;
		private const int ERROR_DIGEST_MISSING = 8211;
		private const int ERROR_UNSUPPORTED_HASH_ALGORITHM = 8212;
		private const int ERROR_INTERNAL = 8214;
		private const int ERROR_INVALID_TIMESTAMP = 8218;

		// verification option flags
		private const short OPTION_USE_EMBEDDED_CERTIFICATES = 1;
		/// <summary>
		/// Each option is a single bit tested as (options &amp; flag) == flag, so options combine
		/// by OR.
		/// </summary>
		private const short OPTION_USE_CERTSTORE_LOOKUP = 2;
		private const short OPTION_VERIFY_MD_ATTRIBUTES = 4;
		private const short OPTION_VERIFY_TIMESTAMPS = 8;
		private const short OPTION_NO_OUTER_CONTENT_INFO = 16;
		/// <summary>
		/// Lets a signer labelled plain RSA whose certificate holds an EC key be checked as ECDSA,
		/// and lets a signature-algorithm OID found in a digest field be mapped to its hash
		/// algorithm.
		/// </summary>
		private const short OPTION_PQC_RSA_WORKAROUND = 32;
		/// <summary>
		/// Makes VerifyMessageDigests skip a long-form SEQUENCE header at the start of the content
		/// before hashing it.
		/// </summary>
		private const short OPTION_IGNORE_ASN1_HEADERS = 64;
		/// <summary>
		/// Equals 1 | 2 | 4 | 8: embedded certificates, store lookup, messageDigest attribute
		/// checks and timestamp checks are on; the outer-ContentInfo, PQC workaround and
		/// header-skipping bits are off.
		/// </summary>
		private const short DEFAULT_VERIFICATION_OPTIONS = 15;

		// timestamp validation result: the signer certificate could not be verified
		private const int TSP_VALIDATION_SIGNER_UNVERIFIABLE = 81921;

		// ASN.1 tags
		private const int ASN1_OCTETSTRING = 0x04;
		/// <summary>
		/// UTCTime and GeneralizedTime are the only two encodings ExtractValuesFromAttributes
		/// converts for a signing-time value.
		/// </summary>
		private const int ASN1_UTCTIME = 0x17;
		private const int ASN1_GENERALIZEDTIME = 0x18;
		/// <summary>
		/// SEQUENCE is the shape required of a countersignature SignerInfo, of the timestamp token
		/// wrapper and of a MessageImprint.
		/// </summary>
		private const int ASN1_SEQUENCE = 0x30;

		// algorithm identifiers
		private const int ALGORITHM_UNDEFINED = 32767;
		/// <summary>
		/// These values are compared both with signature algorithms resolved from signer OIDs and
		/// with a certificate's PublicKeyAlgorithm; ALGORITHM_RSA, ALGORITHM_EC, ALGORITHM_DSA,
		/// ALGORITHM_RSAPSS and ALGORITHM_GOST2001_KEY also serve as key types in the second role.
		/// </summary>
		private const int ALGORITHM_RSA = 0;
		private const int ALGORITHM_DSA = 4;
		private const int ALGORITHM_SHA1_DSA = 5;
		private const int ALGORITHM_RSAPSS = 11;
		private const int ALGORITHM_ECDSA = 16;
		private const int ALGORITHM_EC = 21;
		private const int ALGORITHM_GOST2001_KEY = 24;
		private const int ALGORITHM_GOST2001 = 26;

		// signature algorithms verified by comparing the RSA-decrypted digest
		private static readonly int[] RSASignatureAlgorithms = { 0, 2, 3, 7, 8, 9, 10, 48, 49, 50, 51, 62, 63, 64, 65, 66, 67, 68, 69, 13 };

		// signature algorithms verified with an EC public key
		private static readonly int[] ECSignatureAlgorithms = { 21, 15, 16, 17, 18, 19, 20, 52, 53, 54, 55, 70, 71, 72, 73, 74, 75, 76, 77,
			27, 28, 29, 30, 31, 56, 57, 58, 59, 78, 79, 80, 81, 82, 83, 84, 85, 32 };

		/// <summary>
		/// Set to true once a signer goes through the RSA-PSS branch; nothing in this class sets it
		/// back to false after construction, so it stays true for later runs.
		/// </summary>
		private bool FUsePSS;

		/// <summary>
		/// External store used as a fallback for signer certificates and as the only source of
		/// recipient certificates with private keys for MAC key recovery; not owned, so Destroy
		/// only drops the reference.
		/// </summary>
		private TElCustomCertStorage FCertStorage;
		/// <summary>
		/// Owned storage filled with the certificates embedded in the SignedData being verified;
		/// emptied by Reset before each run.
		/// </summary>
		private TElMemoryCertStorage FCertificates;

		/// <summary>
		/// Both the authenticated and unauthenticated attributes of every checked signer are copied
		/// into FAttributes, while FAAttributes and FUAttributes each receive only their own kind.
		/// </summary>
		private TElPKCS7Attributes FAttributes; //** Holds received regular attributes
		private TElPKCS7Attributes FAAttributes; //** Holds received authenticated attributes
		private TElPKCS7Attributes FUAttributes; //** Holds received unauthenticated attributes

		/// <summary>
		/// FAlgorithm is overwritten at several steps (signature algorithm, then hash algorithm, or
		/// the PSS hash) and is what HashAlgorithm reports; FMacAlgorithm is set only on the
		/// AuthenticatedData path.
		/// </summary>
		private int FAlgorithm, FMacAlgorithm;

		/// <summary>
		/// Defaults to true; when false, VerifySingle returns right after the signature check,
		/// skipping both countersignatures and timestamps.
		/// </summary>
		private bool FVerifyCountersignatures;
		/// <summary>
		/// When true, the detached data given to InternalVerify is taken as a finished digest
		/// instead of content to hash, both for signature checks and for messageDigest attribute
		/// checks.
		/// </summary>
		private bool FInputIsDigest;

	    /// <summary>
	    /// FCertIDs holds one issuer copy per signer or recipient; FCSCertIDs and FCSAttributes
	    /// hold, in matching order, one issuer copy and one attribute set per successfully parsed
	    /// countersignature. All three own their items, which ClearCertIDs frees.
	    /// </summary>
	    private ArrayList FCertIDs, FCSCertIDs, FCSAttributes;

		/// <summary>
		/// One TElClientTSPInfo per timestamp-token attribute seen by VerifyTimestamps, kept even
		/// when the token failed to parse or match; freed by ClearTimestamps.
		/// </summary>
		private ArrayList FTimestamps;

		/// <summary>
		/// Resized to the countersigner count on each VerifySingle call that checks
		/// countersignatures, so it reflects the most recent such call; null until then, which
		/// GetCountersignatureVerificationResults treats as empty.
		/// </summary>
		private int[] FCSVerificationResults;

		// *** Verifier specific definitions
	    
		private TSBMessageSignatureType FSignatureType;

		/// <summary>
		/// Bit set of OPTION_* flags, starting at DEFAULT_VERIFICATION_OPTIONS.
		/// </summary>
		private short FVerificationOptions;
		/// <summary>
		/// Invoked by ExtractCertificateIDs with the freshly built FCertIDs list.
		/// </summary>
		private TSBCertIDsEvent FOnCertIDs;

	    /// <summary>
	    /// Filled by ExtractValuesFromAttributes at the end of InternalVerify; the constructor and
	    /// Reset set it to the OADate zero value, which remains when no signing-time attribute is
	    /// found.
	    /// </summary>
	    protected DateTime FSigningTime;

		/// <summary>
		/// FreeAndNil takes its argument as ref object and C# will not pass a ref T there, so the
		/// value goes through an object local and is cast back, leaving the caller's variable with
		/// whatever FreeAndNil left in it.
		/// </summary>
		private static void FreeObject<T>(ref T obj) where T : class
		{
			object tmp = obj;
			SBUtils.__Global.FreeAndNil(ref tmp);
			obj = (T)tmp;
		}

		/// <summary>
		/// Scans the collected authenticated attributes for signing-time entries and converts the
		/// first value of each; with several matches the last convertible one wins, since
		/// FSigningTime is overwritten on every match.
		/// </summary>
		private void ExtractValuesFromAttributes()
        {
            int i;
            byte[] tmpsv;
            int tagclass;

            for (i = 0; i <= this.FAAttributes.Count - 1; i++)
                if (SBUtils.__Global.CompareContent(this.FAAttributes[i], SBConstants.__Global.SB_OID_SIGNING_TIME) && this.FAAttributes.get_Values(i).Count > 0)
                {
                    tmpsv = this.FAAttributes.get_Values(i)[0];
                    // UnformatAttributeValue strips the DER tag and length and reports the tag in
                    // tagclass, which picks the time parser; a value with any other tag leaves
                    // FSigningTime unchanged.
                    tmpsv = SBASN1Tree.__Global.UnformatAttributeValue(tmpsv, out tagclass);

                    if (tagclass == ASN1_UTCTIME)
                        this.FSigningTime = SBUtils.__Global.UTCTimeToDateTime(SBUtils.__Global.StringOfBytes(tmpsv), false);

                    if (tagclass == ASN1_GENERALIZEDTIME)
                        this.FSigningTime = SBUtils.__Global.GeneralizedTimeToDateTime(SBUtils.__Global.StringOfBytes(tmpsv));
                }
        }

		// verifies inner signature in SignedData signed data
		// returns 0 on signature ok, error code on failure
		protected int VerifySingle(TElPKCS7Signer Signer, TElPKCS7SignedData Data, byte[] Digest, TElASN1DataSource DataSource, bool Countersign = false)
		{
			// Steps: resolve the signature algorithm, find the signer certificate, check that
			// algorithm and key type fit, compute the value that was signed, run the
			// algorithm-specific check, then, unless Countersign is set or VerifyCountersignatures
			// is off, check countersignatures and timestamps. Digest is the caller's content hash
			// and is used only when the signer has no authenticated attributes; Data and
			// DataSource are not read here.
			int s;
            int k;

            // An OID not known as a signature algorithm but equal to the bare EC key OID is
            // treated as ALGORITHM_EC, which ECSignatureAlgorithms contains.
            var signeralg = SBConstants.__Global.GetSigAlgorithmByOID(Signer.DigestEncryptionAlgorithm);
			if (signeralg == ALGORITHM_UNDEFINED && SBUtils.__Global.CompareContent(Signer.DigestEncryptionAlgorithm, SBConstants.__Global.SB_OID_EC_KEY))
				signeralg = ALGORITHM_EC;
            
            // Without a matching certificate the check ends at once; nothing else, including
            // countersignatures, is examined.
            TElX509Certificate signcert = FindSignerCertificate(Signer);
            if (signcert == null)
            {
                return ERROR_NO_CERTIFICATE;
            }

            // With the PQC workaround bit on, a signer labelled plain RSA whose certificate holds
            // an EC key is relabelled ECDSA, and the signer's own DigestEncryptionAlgorithm is
            // rewritten, so the change is visible to anything reading that signer later.
            if ( (signeralg == ALGORITHM_RSA) && (signcert.PublicKeyAlgorithm == ALGORITHM_EC) &&
                ((VerificationOptions & OPTION_PQC_RSA_WORKAROUND) == OPTION_PQC_RSA_WORKAROUND))
            {
                signeralg = ALGORITHM_ECDSA;
                Signer.DigestEncryptionAlgorithm = SBConstants.__Global.GetOIDBySigAlgorithm(signeralg);
            }

            // FAlgorithm holds the signature algorithm only briefly; it is replaced by the hash
            // algorithm once the signed value has been computed.
            FAlgorithm = signeralg;
            byte[] buf = null;

            // The three flags are membership tests; no algorithm value appears in more than one of
            // these groups, and RSA-PSS and GOST 2001 are handled by separate equality checks.
            bool isRSA = Array.IndexOf(RSASignatureAlgorithms, signeralg) >= 0;
            bool isEC = Array.IndexOf(ECSignatureAlgorithms, signeralg) >= 0;
            bool isDSA = (signeralg == ALGORITHM_DSA) || (signeralg == ALGORITHM_SHA1_DSA);

            // For RSA-family algorithms with an RSA key the signature is decrypted first, leaving
            // the recovered digest in buf for the comparison further down; a failed decryption
            // counts as an invalid signature rather than a digest mismatch.
            if (isRSA && (signcert.PublicKeyAlgorithm == ALGORITHM_RSA))
            {
                if (!this.DecryptRSAForSigner(signcert, Signer, ref buf))
                    return ERROR_INVALID_SIGNATURE;
            }
            else
            {
                // Every other pairing must be one of four allowed algorithm/key combinations; an
                // RSA-family algorithm with a non-RSA key, or an EC algorithm with a DSA key, ends
                // here with ERROR_UNSUPPORTED_ALGORITHM.
                if (!((signeralg == ALGORITHM_RSAPSS) && ((signcert.PublicKeyAlgorithm == ALGORITHM_RSA) || (signcert.PublicKeyAlgorithm == ALGORITHM_RSAPSS))) &&
                    !(isDSA && (signcert.PublicKeyAlgorithm == ALGORITHM_DSA)) &&
                    !(isEC && (signcert.PublicKeyAlgorithm == ALGORITHM_EC)) &&
                    !((signeralg == ALGORITHM_GOST2001) && (signcert.PublicKeyAlgorithm == ALGORITHM_GOST2001_KEY))
                    )
                {
                    return ERROR_UNSUPPORTED_ALGORITHM;
                }
            }

            // If the digest OID is not a known hash and the PQC bit is on, the OID is looked up as
            // a signature algorithm and mapped to that algorithm's hash, so a signer naming a
            // combined signature OID in its digest field still gets a hash algorithm.
            int hashalgo = SBConstants.__Global.GetHashAlgorithmByOID(Signer.DigestAlgorithm);
            if ((hashalgo == ALGORITHM_UNDEFINED) && ((VerificationOptions & OPTION_PQC_RSA_WORKAROUND) == OPTION_PQC_RSA_WORKAROUND))
            {
                hashalgo = SBConstants.__Global.GetAlgorithmByOID(Signer.DigestAlgorithm, false);
                if (hashalgo != ALGORITHM_UNDEFINED)
                    hashalgo = SBConstants.__Global.GetHashAlgorithmBySigAlgorithm(hashalgo);
            }

            byte[] vv;
            // With authenticated attributes the signature covers the encoding of those attributes,
            // so their hash replaces the content digest; the content itself is then matched
            // against the messageDigest attribute by VerifyMessageDigests.
            if (Signer.AuthenticatedAttributes.Count > 0)
            {
                TElHashFunction SSHA = null;
                // pre-create a hash function to check if it's still supported at all
                try
                {
                    SSHA = new TElHashFunction(hashalgo, (TElCPParameters)null, FCryptoProviderManager, (TElCustomCryptoProvider)null);
                }
                catch (Exception ex)
                {
                    // DefaultExceptionHandler decides whether the exception propagates; if it
                    // returns false, the hash is reported as unsupported and no signature check is
                    // attempted.
                    if (SBBaseClasses.__Global.DefaultExceptionHandler(ex, this.InternalObjectID))
                        throw;

                    return ERROR_UNSUPPORTED_HASH_ALGORITHM;
                }

                try
                {
                    // A null AuthenticatedAttributesPlain is hashed as zero bytes rather than
                    // rejected.
                    SSHA.Update(Signer.AuthenticatedAttributesPlain, 0, (Signer.AuthenticatedAttributesPlain == null) ? 0 : Signer.AuthenticatedAttributesPlain.Length);
                    vv = SSHA.Finish();
                }
                finally
                {
                    FreeObject(ref SSHA);
                }
            }
            else
            {
                // Without attributes the signed value is the caller-supplied content digest, used
                // through a copy.
                vv = SBUtils.__Global.CloneArray(Digest);
            }
            byte[] calcdigest = vv;
            // From here FAlgorithm holds the hash algorithm reported by HashAlgorithm; the PSS
            // branch may replace it with the hash named in the PSS parameters.
            FAlgorithm = hashalgo;

            // Failed checks map to different codes: RSA and RSA-PSS report ERROR_INVALID_DIGEST,
            // while DSA, ECDSA and GOST report ERROR_INVALID_SIGNATURE.
            if (isDSA)
            {
                if (this.VerifyDSA(signcert, Signer, calcdigest))
                    s = 0;
                else
                    s = ERROR_INVALID_SIGNATURE;
            }
            else if (isRSA)
            {
                // buf holds the digest recovered by DecryptRSAForSigner; a byte-for-byte match
                // with the computed value is the whole RSA check.
                if (SBUtils.__Global.CompareContent(calcdigest, buf))
                    s = 0;
                else
                    s = ERROR_INVALID_DIGEST;
            }
            else if (signeralg == ALGORITHM_RSAPSS)
            {
                // FUsePSS is set before the parameters are read, so it becomes true even if this
                // signer then fails.
                this.FUsePSS = true;

                int saltSize = 0;
                int trailerField = 0;
                int mgfAlgorithm = 0;
                int mgfHashAlgorithm = 0;
                byte[] pssParams = Signer.DigestEncryptionAlgorithmParams;
                // ReadPSSParams writes the hash algorithm named in the PSS parameters into
                // FAlgorithm, together with salt size, trailer and MGF values; only the hash and
                // the salt size are passed to VerifyRSAPSS. Unreadable parameters reset FAlgorithm
                // and report the algorithm as unsupported.
                if (!TElRSAKeyMaterial.MetaClass.Instance.ReadPSSParams(pssParams, 0, (pssParams == null) ? 0 : pssParams.Length, ref this.FAlgorithm, ref saltSize, ref trailerField,
                    ref mgfAlgorithm, ref mgfHashAlgorithm))
                {
                    this.FAlgorithm = ALGORITHM_UNDEFINED;
                    return ERROR_UNSUPPORTED_ALGORITHM;
                }

                // An empty signed value, as from an empty Digest when there are no authenticated
                // attributes, is reported as unsupported instead of being verified.
                if ((calcdigest == null) || (calcdigest.Length == 0))
                {
                    this.FAlgorithm = ALGORITHM_UNDEFINED;
                    return ERROR_UNSUPPORTED_ALGORITHM;
                }

                if (this.VerifyRSAPSS(signcert, Signer, calcdigest, this.FAlgorithm, saltSize))
                    s = 0;
                else
                    s = ERROR_INVALID_DIGEST;
            }
            else if (isEC)
            {
                if (this.VerifyECDSA(signcert, Signer, calcdigest))
                    s = 0;
                else
                    s = ERROR_INVALID_SIGNATURE;
            }
            else if (signeralg == ALGORITHM_GOST2001)
            {
                if (this.VerifyGOST2001(signcert, Signer, calcdigest))
                    s = 0;
                else
                    s = ERROR_INVALID_SIGNATURE;
            }
            else
            {
                s = ERROR_UNSUPPORTED_ALGORITHM;
            }

            // Countersign is true for the nested calls made below, so countersignatures of
            // countersignatures are never examined and timestamps are checked only for top-level
            // signers.
            if (!this.VerifyCountersignatures || Countersign)
                return s;

            // Countersignatures are examined only when the signer's own signature is valid; a
            // failed signer returns its own code without touching the countersignature lists.
            if (s == 0)
            {
                // list owns the parsed countersigner objects for the rest of this block; they are
                // freed in the finally below after their issuer and attribute copies have been
                // made.
                ArrayList list = new ArrayList();

                try
                {
                    for (k = 0; k <= Signer.UnauthenticatedAttributes.Count - 1; k++)
                    {
                        // Each value of each counterSignature unsigned attribute is one encoded
                        // SignerInfo, so a single attribute can contribute several countersigners.
                        if (SBUtils.__Global.CompareContent(Signer.UnauthenticatedAttributes[k], SBConstants.__Global.SB_OID_COUNTER_SIGNATURE))
                        {
                            for (var m = 0; m <= Signer.UnauthenticatedAttributes.get_Values(k).Count - 1; m++)
                            {
                                var counterSignature = Signer.UnauthenticatedAttributes.get_Values(k)[m];
                                TElASN1ConstrainedTag tag = TElASN1ConstrainedTag.CreateInstance();
                                TElPKCS7Signer CounterSigner;
                                try
                                {
                                    // Any parse failure sets ERROR_INVALID_COUNTERSIGNATURE and
                                    // the break leaves the loop over this attribute's values;
                                    // values after the bad one are not parsed, and the bad one is
                                    // added to no list.
                                    if (!tag.LoadFromBuffer(counterSignature))
                                    {
                                        s = ERROR_INVALID_COUNTERSIGNATURE;
                                        break;
                                    }

									// The buffer must hold exactly one top-level element, and that
									// element must be a SEQUENCE.
									if (!(tag.Count == 1 && tag.GetField(0).CheckType(ASN1_SEQUENCE, true)))
                                    {
                                        s = ERROR_INVALID_COUNTERSIGNATURE;
                                        break;
                                    }

                                    CounterSigner = new TElPKCS7Signer();
                                    // On failure the half-filled signer is freed here, because it
                                    // has not yet been handed to list.
                                    if (SBPKCS7.__Global.ProcessSignerInfo(tag.GetField(0), CounterSigner) != NO_ERROR)
                                    {
                                        s = ERROR_INVALID_COUNTERSIGNATURE;
                                        FreeObject(ref CounterSigner);
										break;
                                    }
                                }
                                finally
                                {
                                    // The tag tree is freed in all cases, including the breaks
                                    // above, since a break inside try still runs the finally.
                                    FreeObject(ref tag);
                                }
                                list.Add(CounterSigner);
                                
                                // The countersigner's issuer is copied field by field (serial
                                // number, then OID, value, tag and group of each name entry) into
                                // a separate object, because the countersigner itself is freed at
                                // the end of this block while FCSCertIDs keeps the copy for
                                // callers.
                                var csert = new TElPKCS7FakedIssuer();
                                csert.SerialNumber = CounterSigner.Issuer.SerialNumber;
                                csert.Issuer.Count = CounterSigner.Issuer.Issuer.Count;
                                for (var j = 0; j <= csert.Issuer.Count - 1; j++)
                                {
                                    csert.Issuer.set_OIDs(j, CounterSigner.Issuer.Issuer.get_OIDs(j));
                                    csert.Issuer[j] = CounterSigner.Issuer.Issuer[j];
                                    csert.Issuer.set_Tags(j, CounterSigner.Issuer.Issuer.get_Tags(j));
                                    csert.Issuer.set_Groups(j, CounterSigner.Issuer.Issuer.get_Groups(j));
                                }
                                FCSCertIDs.Add(csert);

                                // The countersigner's authenticated and unauthenticated attributes
                                // both go into one TElPKCS7Attributes, which
                                // GetCountersignatureAttributes returns at the same index as the
                                // issuer copy.
                                var cAttr = new TElPKCS7Attributes();
                                CounterSigner.AuthenticatedAttributes.Copy(cAttr);
                                CounterSigner.UnauthenticatedAttributes.Copy(cAttr);
                                FCSAttributes.Add(cAttr);
                            }
                        }
                    }

                    // One result slot per parsed countersigner; because failures above skip
                    // list.Add, the slots line up with the entries this call appended to
                    // FCSCertIDs and FCSAttributes.
                    SBUtils.__Global.SetLength(ref FCSVerificationResults, list.Count);

                    for (k = 0; k <= list.Count - 1; k++)
                    {
                        var v = 0;
                        var csigner = list[k] as TElPKCS7Signer;
                        // A countersignature signs the parent's signature value, so the
                        // countersigner's hash of Signer.EncryptedDigest is the digest it must
                        // match; signeralg is reused to hold that hash algorithm. For example, a
                        // SHA-256 countersigner gets a 32-byte csDigest, which is its signed value
                        // if it has no attributes, or is compared with its messageDigest attribute
                        // otherwise.
                        byte[] csDigest = Signer.EncryptedDigest;
                        signeralg = SBConstants.__Global.GetHashAlgorithmByOID(csigner.DigestAlgorithm);
                        csDigest = CalculateDigest(csDigest, 0, (csDigest == null) ? 0 : csDigest.Length, signeralg, null, null, false, false);
                        // An empty result from CalculateDigest is treated as an unsupported hash,
                        // and VerifySingle is not called for this countersigner.
                        if ((csDigest == null) || (csDigest.Length == 0))
                        {
                            v = ERROR_UNSUPPORTED_ALGORITHM;
                        }
                        if (v == 0)
                            v = VerifySingle(csigner, null, csDigest, null, true);

                        if (v != 0)
                        {
                            // A failed countersignature records its own code in its slot but makes
                            // the signer's overall result ERROR_INVALID_COUNTERSIGNATURE; s always
                            // keeps its first error.
                            this.FCSVerificationResults[k] = v;
                            if (s == 0)
                                s = ERROR_INVALID_COUNTERSIGNATURE;
                        }
                        else
                        {
                            // A countersigner with authenticated attributes had those attributes
                            // signed, not csDigest, so csDigest must still match its messageDigest
                            // attribute; the result starts as ERROR_INVALID_DIGEST and becomes 0
                            // only on a match. A countersigner without attributes was fully
                            // checked by the recursive call.
                            if (csigner.AuthenticatedAttributes.Count > 0)
                            {
                                v = ERROR_INVALID_DIGEST;

                                for (var j = 0; j <= csigner.AuthenticatedAttributes.Count - 1; j++)
                                {
                                    if (SBUtils.__Global.CompareContent(csigner.AuthenticatedAttributes[j], SBConstants.__Global.SB_OID_MESSAGE_DIGEST))
                                    {
                                        // Only the first messageDigest attribute is examined; an
                                        // attribute with no values is compared as an empty array,
                                        // which fails against any nonempty csDigest.
                                        if (csigner.AuthenticatedAttributes.get_Values(j).Count > 0)
                                            buf = SBASN1Tree.__Global.UnformatAttributeValue(csigner.AuthenticatedAttributes.get_Values(j)[0], out int tagclass);
                                        else
                                            buf = SBUtils.__Global.EmptyArray();

                                        if (SBUtils.__Global.CompareContent(buf, csDigest))
                                        {
                                            v = 0;
                                        }

                                        if ((buf != null) && (buf.Length > 0))
                                            SBUtils.__Global.ReleaseArray(ref buf);

                                        break;
                                    }
                                }
                            }

                            this.FCSVerificationResults[k] = v;
                            if ((v != 0) && (s == 0))
                                s = ERROR_INVALID_COUNTERSIGNATURE;
                        }
                    }
                }
                finally
                {
                    // Every parsed countersigner is freed here whether or not verification threw;
                    // the copies in FCSCertIDs and FCSAttributes remain.
                    for (k = 0; k <= list.Count - 1; k++)
                        (list[k] as TElPKCS7Signer).Free();
                    FreeObject(ref list);
                }
            }

            // Timestamps are checked only when everything above succeeded and the
            // OPTION_VERIFY_TIMESTAMPS bit is set; their result becomes the signer's result.
            if (s == NO_ERROR && ((VerificationOptions & OPTION_VERIFY_TIMESTAMPS) == OPTION_VERIFY_TIMESTAMPS))
                s = VerifyTimestamps(Signer);

            return s;
		}
    
		// verifies message digest attributes in signed message
		// returns 0 on signature ok, error code on failure
	    
		protected int VerifyMessageDigests(TElPKCS7Message Msg, Stream Stream, long Offset,
                                                      long Count)
		{
		    // Checks, for each signer with authenticated attributes, that its messageDigest
		    // attribute equals the digest of Stream[Offset, Offset + Count), returning at the
		    // first failure; signers without attributes are skipped, as their signature already
		    // covered the content digest. Without the OPTION_VERIFY_MD_ATTRIBUTES bit the check
		    // passes without reading anything.
		    if ((OPTION_VERIFY_MD_ATTRIBUTES & FVerificationOptions) != OPTION_VERIFY_MD_ATTRIBUTES)
				return NO_ERROR;

            byte[] d = null;
            byte[] v;
		    byte[] tmp = null;

            bool SStor;
            int i, j;
		    int outcome = NO_ERROR;
            bool pos_stub;

            pos_stub = false;

		    // A null Stream becomes an empty MemoryStream owned and freed here, so the digest is
		    // taken over zero bytes.
		    if (Stream == null)
		    {
		        Stream = new MemoryStream();
		        pos_stub = true;
		    }

		    try
		    {
		        // Count 0 means everything from Offset to the end; a 1000-byte stream with Offset
		        // 200 gives Count 800.
		        if (Count == 0)
		            Count = Stream.Length - Offset;

                for (j = 0; j <= Msg.SignedData.SignerCount - 1; j++)
                {
                    if (Msg.SignedData[j].AuthenticatedAttributes.Count == 0)
                        continue;

                    SStor = false;

                    try		                                                 
                    {
                        // Position is reset for each signer because each one reads the same range
                        // again and hashes it with its own algorithm.
                        Stream.Position = Offset;
                        // With InputIsDigest the Count bytes at Offset are the digest itself and
                        // are read, not hashed; Count is cast to int, so the range must fit in one
                        // array.
                        if (FInputIsDigest)
                        {
                            SBUtils.__Global.SetLength(ref d, (int)Count);
                            Stream.Read(d, 0, (d == null) ? 0 : d.Length);
                        }
                        else
                        {
                            // A failure while creating or running this hash is caught below and
                            // reported as ERROR_UNSUPPORTED_ALGORITHM.
                            var algo = SBConstants.__Global.GetAlgorithmByOID(Msg.SignedData[j].DigestAlgorithm, false);
                            var hash = new TElHashFunction(algo, (TElCPParameters)null, FCryptoProviderManager, (TElCustomCryptoProvider)null);
                            try
                            {
                                // if this option is on, the ASN.1 header of the data is not hashed
                                if ((OPTION_IGNORE_ASN1_HEADERS & VerificationOptions) == OPTION_IGNORE_ASN1_HEADERS)
                                {
                                    // Up to 12 bytes are peeked, enough for a SEQUENCE tag, a
                                    // long-form length byte and up to five length bytes.
                                    SBUtils.__Global.SetLength(ref tmp, (int)SBUtils.__Global.Min(12L, Count));
                                    i = Stream.Read(tmp, 0, (tmp == null) ? 0 : tmp.Length);
                                    
                                    int offset;
                                    // A length byte of 0x81 to 0x85 means one to five length bytes
                                    // follow, so the header is 2 + (tmp[1] - 0x80) bytes, which
                                    // equals tmp[1] - 126; for example 0x30 0x82 gives 130 - 126 =
                                    // 4 bytes to skip. A short-form length, another tag or fewer
                                    // than 12 bytes read skips nothing.
                                    if (i == 12 && tmp[0] == 0x30 && tmp[1] >= 0x81 && tmp[1] <= 0x85)
                                        offset = tmp[1] - 126;
                                    else
                                        offset = 0;
                                    // Only the peeked bytes after the header are hashed; the
                                    // stream then supplies the remaining Count - i bytes.
                                    hash.Update(tmp, offset, i - offset);
                                    hash.UpdateStream(Stream, Count - i);
                                }
                                else
                                    hash.UpdateStream(Stream, Count);

                                d = SBUtils.__Global.CloneArray(hash.Finish());
                            }
                            finally
                            {
                                FreeObject(ref hash);
                            }
                        }

                        for (i = 0; i <= Msg.SignedData[j].AuthenticatedAttributes.Count - 1; i++)
                        {
                            if (SBUtils.__Global.CompareContent(Msg.SignedData[j].AuthenticatedAttributes[i], SBConstants.__Global.SB_OID_MESSAGE_DIGEST))
                            {
                                SStor = true;

                                // Only the first value of the attribute is read.
                                v = Msg.SignedData[j].AuthenticatedAttributes.get_Values(i)[0];

                                // The stored value must be an OCTET STRING with a one-byte length:
                                // tag 0x04, length equal to the digest size, then the digest; a
                                // 32-byte digest needs a 34-byte value starting 0x04 0x20. Every
                                // messageDigest attribute of the signer must pass, since the loop
                                // does not stop at the first.
                                if (v != null && v.Length == (d.Length + 2) && v[0] == ASN1_OCTETSTRING && v[1] == d.Length && SBUtils.__Global.CompareMem(v, 2, d, 0, d.Length))
                                    outcome = NO_ERROR;
                                else
                                {
                                    outcome = ERROR_INVALID_DIGEST;

                                    return outcome;
                                }
                            }
                        }

                        // if message digest attribute is not present, then failure
                        if (!SStor)
                        {
                            outcome = ERROR_DIGEST_MISSING;

                            return outcome;
                        }
                    }
                    catch (Exception E)
                    {
                        if (SBBaseClasses.__Global.DefaultExceptionHandler(E, this.InternalObjectID))
                            throw;

                        // A hash or read failure for one signer ends the check with this error;
                        // later signers are not examined.
                        outcome = ERROR_UNSUPPORTED_ALGORITHM;

                        return outcome;
                    }
                }
            }
		    finally
		    {
				// Only the MemoryStream created above is freed; a caller's stream is left open.
				if (pos_stub)
                    FreeObject(ref Stream);
            }

            return outcome;
		}
    
		// verify timestamps found in attributes
		protected int VerifyTimestamps(TElPKCS7Signer Signer)
		{
		    // Each timestamp-token attribute with at least one value is parsed from its first
		    // value, its message imprint is checked against a hash of this signer's signature
		    // value, and the token is appended to FTimestamps whatever the outcome. The first
		    // failing code is returned, but later tokens are still parsed and stored.
		    int outcome = NO_ERROR;
            byte[] val;
            byte[] hsh;
            byte[] content;
            TElClientTSPInfo ti;
            int code, i;
            TElASN1ConstrainedTag t;
            TElASN1ConstrainedTag Tag2;
            byte[] imprint = null;
            byte[] oid = null;
            byte[] param = null;

            TElHashFunction hash;
            int saveLength;

		    SBUtils.__Global.SetLength(ref imprint, 0);

            for (i = 0; i <= Signer.UnauthenticatedAttributes.Count - 1; i++)
            {
                if (SBUtils.__Global.CompareContent(Signer.UnauthenticatedAttributes[i], SBConstants.__Global.SB_OID_TIMESTAMP_TOKEN) && Signer.UnauthenticatedAttributes.get_Values(i).Count > 0)
                {
                    val = Signer.UnauthenticatedAttributes.get_Values(i)[0];
                    ti = new TElClientTSPInfo();
                    // ParseCMS returns 0 when the token parsed and validated; any other code skips
                    // the imprint check for this token.
                    code = ti.ParseCMS(val);

                    // Azure TSA and some other timestamp servers return unprotected data inside timestamp, we need to remove that.
                    if (code != 0 && ti.LastValidationResult == TSP_VALIDATION_SIGNER_UNVERIFIABLE)
                    {
                        // The retry runs only for the TSP_VALIDATION_SIGNER_UNVERIFIABLE
                        // validation result; other parse failures go straight to the result.
                        t = TElASN1ConstrainedTag.CreateInstance();
                        try
                        {
                            if (t.LoadFromBuffer(val) && t.Count == 1 && t.GetField(0).CheckType(ASN1_SEQUENCE, true))
                            {
                                Tag2 = (SBASN1Tree.TElASN1ConstrainedTag)t.GetField(0);
                                // When the single top-level SEQUENCE holds exactly two SEQUENCEs,
                                // the second one alone is encoded into val, replacing the original
                                // token bytes, and parsed again; the first is dropped.
                                if (Tag2.Count == 2 && Tag2.GetField(0).CheckType(ASN1_SEQUENCE, true) && Tag2.GetField(1).CheckType(ASN1_SEQUENCE, true))
                                {
                                    saveLength = 0;

                                    Tag2.GetField(1).SaveToBuffer(ref val, 0, ref saveLength);
                                    SBUtils.__Global.SetLength(ref val, saveLength);

                                    Tag2.GetField(1).SaveToBuffer(ref val, 0, ref saveLength);
                                    SBUtils.__Global.SetLength(ref val, saveLength);

                                    // This second parse replaces code; if it still fails, the
                                    // token is stored with that error.
                                    code = ti.ParseCMS(val);
                                }
                            }
                        }
                        finally
                        {
                            FreeObject(ref t);
                        }
                    }

                    if (code == 0)
                    {
                        t = TElASN1ConstrainedTag.CreateInstance();
                        try
                        {
                            // MessageImprint must be a SEQUENCE of an AlgorithmIdentifier SEQUENCE
                            // and an OCTET STRING holding the hash; any other shape gives
                            // ERROR_INVALID_TIMESTAMP.
                            imprint = SBUtils.__Global.CloneArray(ti.MessageImprint);
                            if (t.LoadFromBuffer(imprint) && t.Count == 1 && t.GetField(0).CheckType(ASN1_SEQUENCE, true))
                            {
                                Tag2 = (SBASN1Tree.TElASN1ConstrainedTag)t.GetField(0);
                                if (Tag2.Count == 2 && Tag2.GetField(0).CheckType(ASN1_SEQUENCE, true) &&
                                    Tag2.GetField(1).CheckType(ASN1_OCTETSTRING, false))
                                {
									// If the algorithm identifier cannot be read, code keeps
									// ProcessAlgorithmIdentifier's nonzero result instead of
									// ERROR_INVALID_TIMESTAMP.
									code = SBPKCS7Utils.__Global.ProcessAlgorithmIdentifier(Tag2.GetField(0), ref oid, ref param, false);
                                    if (code == NO_ERROR)
                                    {
                                        // The token must cover this signer's signature value, so
                                        // EncryptedDigest is hashed with the imprint's own
                                        // algorithm; an exception from creating the hash is not
                                        // caught in this method.
                                        hash = new TElHashFunction(oid, (TElCPParameters)null, FCryptoProviderManager, (TElCustomCryptoProvider)null);
                                        try
                                        {
                                            hsh = SBUtils.__Global.CloneArray(Signer.EncryptedDigest);
                                            hash.Update(hsh, 0, (hsh == null) ? 0 : hsh.Length);
                                            hsh = hash.Finish();
                                        }
                                        finally
                                        {
                                            FreeObject(ref hash);
                                        }

                                        TElASN1SimpleTag imprintTag = (SBASN1Tree.TElASN1SimpleTag)Tag2.GetField(1);
                                        content = imprintTag.Content;
                                        // Lengths are compared before content, so a null or empty
                                        // imprint matches only a null or empty hash.
                                        if (((content == null ? 0 : content.Length) == (hsh == null ? 0 : hsh.Length)) && SBUtils.__Global.CompareContent(content, hsh))
                                            code = NO_ERROR;
                                        else
                                            code = ERROR_INVALID_TIMESTAMP;
                                    }
                                }
                                else
                                    code = ERROR_INVALID_TIMESTAMP;
                            }
                            else
                                code = ERROR_INVALID_TIMESTAMP;
                        }
                        finally
                        {
                            FreeObject(ref t);
                        }
                    }

                    // Only the first nonzero code is kept; later tokens can neither clear nor
                    // replace it.
                    if (outcome == NO_ERROR && code != NO_ERROR)
                        outcome = code;

                    // The TSP info is kept for callers even when parsing or matching failed, so
                    // TimestampCount counts tokens seen, not tokens that passed.
                    FTimestamps.Add(ti);
                }
            }

		    return outcome;
		}

		/// <summary>
		/// Frees every owned entry before clearing the lists, so issuer copies and countersignature
		/// attribute sets handed out earlier by the getters must not be used afterwards. Called by
		/// ExtractCertificateIDs, Reset and Destroy.
		/// </summary>
		protected void ClearCertIDs()
        {
            for (var j = 0; j <= FCertIDs.Count - 1; j++)
                (FCertIDs[j] as TElPKCS7Issuer).Free();
            FCertIDs.Clear();

            for (var j = 0; j <= FCSCertIDs.Count - 1; j++)
                (FCSCertIDs[j] as TElPKCS7Issuer).Free();
            FCSCertIDs.Clear();

            for (var j = 0; j <= FCSAttributes.Count - 1; j++)
                (FCSAttributes[j] as TElPKCS7Attributes).Free();
            FCSAttributes.Clear();
        }
    
		/// <summary>
		/// Finds a recipient whose issuer matches a certificate in CertStorage that has a private
		/// key, then recovers the MAC key into Key. For each recipient only the first matching
		/// certificate in the store is considered, and the search stops at the first recipient
		/// whose match has a private key.
		/// </summary>
		protected int ExtractMACKey(TElPKCS7AuthenticatedData AuthData, ref byte[] Key)
		{
            int i, j;
            bool Found = false;
            TElX509Certificate col = null;
            TElPKCS7Recipient row = null;

		    for (i = 0; i <= AuthData.RecipientCount - 1; i++)
            {
                for (j = 0; j <= FCertStorage.Count - 1; j++)
                    if (__Global.CertCorrespondsToIssuer(FCertStorage[j], AuthData[i].Issuer))
                    {
                        col = FCertStorage[j];
                        row = AuthData[i];
                        Found = true;
                        break;
                    }
                
                // A match without a private key does not stop the search; later recipients are
                // tried, and col and row keep the most recent match.
                if (Found && (col.PrivateKeyExists))
                    break;
            }

            // !Found is tested first so col is never dereferenced when nothing matched; a final
            // match without a private key also gives ERROR_NO_CERTIFICATE.
            if (!Found || !col.PrivateKeyExists)
                return ERROR_NO_CERTIFICATE;

            // DecryptKey recovers the MAC key for this certificate and recipient into Key; failure
            // gives ERROR_KEY_DECRYPTION_FAILED.
            if (!this.DecryptKey(col, row, ref Key))
                return ERROR_KEY_DECRYPTION_FAILED;

            return NO_ERROR;
		}

		/// <summary>
		/// Frees every TElClientTSPInfo, so objects returned earlier by get_Timestamps must not be
		/// used after Reset or Destroy.
		/// </summary>
		protected void ClearTimestamps()
        {
            for (var j = 0; j <= FTimestamps.Count - 1; j++)
                (FTimestamps[j] as TElClientTSPInfo).Free();
            FTimestamps.Clear();
        }
    
		#region property access methods
		/// <summary>
		/// Stores the reference only; the verifier never frees this storage.
		/// </summary>
		protected void SetCertStorage(TElCustomCertStorage Value)
		{
			FCertStorage = Value;
		}

		protected int GetCertIDCount()
		{
			return FCertIDs.Count;
		}

		protected int GetCountersignatureCertIDCount()
		{
			return FCSCertIDs.Count;
		}

		/// <summary>
		/// Index must be within 0 to TimestampCount - 1; there is no range check here, so other
		/// values throw from the ArrayList indexer.
		/// </summary>
		protected TElClientTSPInfo GetTimestamp(int Index)
		{
			return FTimestamps[Index] as TElClientTSPInfo;
		}

		protected int GetTimestampCount()
		{
			return FTimestamps.Count;
		}

		#endregion

		#region Public

		/// <summary>
		/// Gets the certificate id by index
		/// </summary>
		public TElPKCS7Issuer GetCertIDs(int Index)
        {
            TElPKCS7Issuer result;
            // Out-of-range indexes give null rather than an exception; the returned object stays
            // owned by the verifier.
            if (Index >= 0 && Index < FCertIDs.Count)
                result = FCertIDs[Index] as TElPKCS7Issuer;
            else
                result = null;
            
            return result;
        }

		/// <summary>
		/// Gets the countersignature certificate id by index
		/// </summary>
		public TElPKCS7Issuer GetCountersignatureCertIDs(int Index)
        {
            TElPKCS7Issuer result;
            // Indexes run over the countersigners of all signers checked since the last
            // ClearCertIDs; a bad index gives null.
            if (Index >= 0 && Index < FCSCertIDs.Count)
                result = FCSCertIDs[Index] as TElPKCS7Issuer;
            else
                result = null;
            return result;
		}

		/// <summary>
		/// Gets the countersignature verification result by index
		/// </summary>
		public int GetCountersignatureVerificationResults(int Index)
        {
            // Indexes at or past the array length, including every index while the array is null,
            // give ERROR_INTERNAL; a 0 in a slot means that countersignature verified.
            if (Index < ((FCSVerificationResults == null) ? 0 : FCSVerificationResults.Length))
            	return FCSVerificationResults[Index];
            else
            	return ERROR_INTERNAL;
		}

		/// <summary>
		/// Gets the countersignature attributes by index
		/// </summary>
		public TElPKCS7Attributes GetCountersignatureAttributes(int Index)
        {
            TElPKCS7Attributes result;
            // A bad index gives null; the returned set holds both the authenticated and
            // unauthenticated attributes of that countersigner.
            if (Index >= 0 && Index < FCSAttributes.Count)
                result = FCSAttributes[Index] as TElPKCS7Attributes;
            else
                result = null;
            
            return result;
        }

		/// <summary>
		/// Populates 'cert ids' union with certificate ids used in signing
		/// </summary>
		public void ExtractCertificateIDs(TElPKCS7Message Msg, bool AuthData = false)
		{
		    // extract from Message IDs of certs, that signed it
            TElPKCS7FakedIssuer issuer;
		    // Rebuilds FCertIDs from signer issuers for SignedData, or from recipient issuers when
		    // AuthData is true; each entry is an independent copy that survives freeing the
		    // message. The countersignature lists are emptied too, because ClearCertIDs clears all
		    // three.
		    int i, j;

		    ClearCertIDs();
		    if (!AuthData)
		    {
		        for (i = 0; i <= Msg.SignedData.SignerCount - 1; i++)
		        {
		            issuer = new TElPKCS7FakedIssuer();
		            issuer.SerialNumber = Msg.SignedData[i].Issuer.SerialNumber;
		            issuer.Issuer.Count = Msg.SignedData[i].Issuer.Issuer.Count;
		            // Each name entry is copied with its OID, value, tag and group, after Count
		            // has been set on the destination so the indexed setters have entries to write
		            // to.
		            for (j = 0; j <= issuer.Issuer.Count - 1; j++)
		            {
		                issuer.Issuer.set_OIDs(j, Msg.SignedData[i].Issuer.Issuer.get_OIDs(j));
		                issuer.Issuer[j] = Msg.SignedData[i].Issuer.Issuer[j];
		                issuer.Issuer.set_Tags(j, Msg.SignedData[i].Issuer.Issuer.get_Tags(j));
		                issuer.Issuer.set_Groups(j, Msg.SignedData[i].Issuer.Issuer.get_Groups(j));
		            }
		            FCertIDs.Add(issuer);
		        }
		    }
		    else
		    {
                for (i = 0; i <= Msg.AuthenticatedData.RecipientCount - 1; i++)
                {
                    issuer = new TElPKCS7FakedIssuer();
                    issuer.SerialNumber = Msg.AuthenticatedData[i].Issuer.SerialNumber;
                    issuer.Issuer.Count = Msg.AuthenticatedData[i].Issuer.Issuer.Count;
                    for (j = 0; j <= issuer.Issuer.Count - 1; j++)
                    {
                        issuer.Issuer.set_OIDs(j, Msg.AuthenticatedData[i].Issuer.Issuer.get_OIDs(j));
                        issuer.Issuer[j] = Msg.AuthenticatedData[i].Issuer.Issuer[j];
                        issuer.Issuer.set_Tags(j, Msg.AuthenticatedData[i].Issuer.Issuer.get_Tags(j));
                        issuer.Issuer.set_Groups(j, Msg.AuthenticatedData[i].Issuer.Issuer.get_Groups(j));
                    }
                    FCertIDs.Add(issuer);
                }
		    }
            // The handler sees the complete list before any signature is checked, since
            // InternalVerify builds it first.
            if (FOnCertIDs != null)
                FOnCertIDs(this, FCertIDs);
        }

		public void Reset()
		{
			// Clears what the previous run left so properties describe only the next one;
			// InternalVerify calls it first. FUsePSS, FSignatureType, FInputIsDigest, the options
			// and CertStorage are left as they are.
			ClearCertIDs();
			FAlgorithm = ALGORITHM_UNDEFINED;
			FMacAlgorithm = ALGORITHM_UNDEFINED;
			FAttributes.Count = 0; //** Holds received regular attributes
			FAAttributes.Count = 0; //** Holds received authenticated attributes
			FUAttributes.Count = 0; //** Holds received unauthenticated attributes
			// Certificates are removed from the front one at a time until the embedded storage is
			// empty.
			while (FCertificates.Count > 0)
				FCertificates.Remove(0);
			ClearTimestamps();
            SBUtils.__Global.SetLength(ref this.FCSVerificationResults, 0);
            FSigningTime = SBUtils.__Global.DateTimeFromOADate(0.0);
		}

		/// <summary>
		/// Verifies all signatures in signed message
		/// </summary>
		public int VerifyAllSignatures(TElPKCS7SignedData Data, TElByteArrayList Hashes)
		{
		    // Hashes[i] must be the content digest for signer i, in signer order; each signer's
		    // attributes are copied into the collected sets before its check. The loop stops at
		    // the first failing signer, so later signers are neither checked nor have their
		    // attributes copied.
		    byte[] ddata;
		    int i;
		    int outcome;

		    // A message with no signers is malformed, and a hash count that differs from the
		    // signer count is rejected before any check; three signers with two digests give
		    // ERROR_DIGEST_COUNT_MISMATCH.
		    if (Data.SignerCount == 0)
		        return ERROR_INVALID_FORMAT;
		    if (Hashes.Count != Data.SignerCount)
		        return ERROR_DIGEST_COUNT_MISMATCH;
		    outcome = NO_ERROR;

		    for (i = 0; i <= Data.SignerCount - 1; i++)
		    {
		        Data[i].AuthenticatedAttributes.Copy(FAttributes);
		        Data[i].AuthenticatedAttributes.Copy(FAAttributes);
		        Data[i].UnauthenticatedAttributes.Copy(FAttributes);
		        Data[i].UnauthenticatedAttributes.Copy(FUAttributes);
		        ddata = Hashes[i];
		        outcome = VerifySingle(Data[i], Data, ddata, null);
		        if (outcome != NO_ERROR)
		            break;
		    }
		    return outcome;
		}

		/// <summary>
		/// Verifies all signatures in signed message
		/// </summary>
		public int VerifyAllSignatures2(TElPKCS7Message Msg, TElASN1DataSource DataSource)
		{
		    // Same loop as VerifyAllSignatures but with no precomputed hashes: every signer gets
		    // an empty digest, so a signer without authenticated attributes is checked against an
		    // empty signed value. DataSource is handed to VerifySingle, which does not read it.
		    int outcome, i;

		    if (Msg.SignedData.SignerCount == 0)
		        return ERROR_INVALID_FORMAT;
		    outcome = NO_ERROR;
		    for (i = 0; i <= Msg.SignedData.SignerCount - 1; i++)
		    {
		        Msg.SignedData[i].AuthenticatedAttributes.Copy(FAttributes);
		        Msg.SignedData[i].AuthenticatedAttributes.Copy(FAAttributes);
		        Msg.SignedData[i].UnauthenticatedAttributes.Copy(FAttributes);
		        Msg.SignedData[i].UnauthenticatedAttributes.Copy(FUAttributes);
		        outcome = VerifySingle(Msg.SignedData[i], Msg.SignedData, SBUtils.__Global.EmptyArray(), DataSource);
		        if (outcome != NO_ERROR)
		            break;
		    }
		    return outcome;
		}

		/// <summary>
		/// Finds the certificate that corresponds to signer
		/// </summary>
		public TElX509Certificate FindSignerCertificate(TElPKCS7Signer Signer)
		{
		    // Searches the embedded certificates first and CertStorage second, each only when its
		    // option bit is set, and returns the first certificate that CertCorrespondsToIssuer
		    // matches to Signer.Issuer; with neither bit set, or no match, the result is null.
		    int i;
		    bool found = false;
		    TElX509Certificate Result = null;
		    if ((FVerificationOptions & OPTION_USE_EMBEDDED_CERTIFICATES) == OPTION_USE_EMBEDDED_CERTIFICATES)
		    {
                for (i = 0; i <= FCertificates.Count - 1; i++)
                    if (__Global.CertCorrespondsToIssuer(FCertificates[i], Signer.Issuer))
                    {
                        Result = FCertificates[i];
                        found = true;
                        break;
                    }
		    }
		    if (!found && (FVerificationOptions & OPTION_USE_CERTSTORE_LOOKUP) == OPTION_USE_CERTSTORE_LOOKUP)
		    {
		        // A missing store is not an error; the result is simply null.
		        if (FCertStorage == null)
		            return Result;
		        for (i = 0; i <= FCertStorage.Count - 1; i++)
		            if (__Global.CertCorrespondsToIssuer(FCertStorage[i], Signer.Issuer))
		            {
		                Result = FCertStorage[i];
		                break;
		            }
		    }
		    return Result;
		}

		/// <summary>
		/// Verifies the message
		/// </summary>
		/// <param name="Source">source data. If nil, tries to use inline content</param>
		/// <param name="Signature">Stream containing the signature</param>
		/// <param name="Output">optional stream to store unwrapped message data</param>
		/// <param name="SigCount">number of bytes to read from signature</param>
		/// <param name="SourceCount">number of bytes to read from source stream. If zero, the entire stream is processed</param>
		public int InternalVerify(Stream Source, Stream Signature, Stream Output, long SourceCount = 0, 
                                             long SigCount = 0)
		{
          	// A non-null Source means detached content read from its current position; a null
          	// Source means the content is inside the message, and Output, if given, receives it.
          	// After Reset and parsing, the content type selects the signature path (digests,
          	// VerifyAllSignatures, VerifyMessageDigests) or the MAC path (key recovery, MAC and
          	// digest checks).
          	TElPKCS7Message msg;
            byte[] buf;
            byte[] digest = null;
            byte[] sourceBuffer = null;
            byte[] chunk = null;
            int val, i, j;

            byte[] Key = null;
            byte[] MAC = null;
            long I64, read;
            long Offset;

            SBUtils.__Global.CheckLicenseKey();
            if (SBUtils.__Global.GetTimeLen() != 1)
                __Global.TickCounter();

            // A 64 KiB scratch buffer used only when copying attached content into Output.
            SBUtils.__Global.SetLength(ref chunk, 65536);
            try
            {
                // State from the previous run is cleared before parsing, so a message that fails
                // to parse leaves empty properties.
                Reset();
                // ERROR_INTERNAL is the result for any path that never sets val.
                val = ERROR_INTERNAL;
                msg = new TElPKCS7Message();
                try
                {
                    // With this bit the input is read as bare SignedData with no outer
                    // ContentInfo, and the content type is fixed in advance.
                    if ((VerificationOptions & OPTION_NO_OUTER_CONTENT_INFO) == OPTION_NO_OUTER_CONTENT_INFO)
                    {
                        msg.NoOuterContentInfo = true;
                        msg.ContentType = TSBPKCS7ContentType.ctSignedData;
                    }

                    // A signature that does not parse returns ERROR_INVALID_FORMAT at once;
                    // ExtractValuesFromAttributes is skipped on this and every other early return.
                    if (msg.LoadFromStream(Signature, (int)SigCount) != NO_ERROR)
                        return ERROR_INVALID_FORMAT;

                    if (msg.ContentType == TSBPKCS7ContentType.ctSignedData)
                    {
                        FSignatureType = TSBMessageSignatureType.mstPublicKey;

                        // Embedded certificates go into FCertificates so FindSignerCertificate can
                        // find them; cert IDs are built next, which fires OnCertIDs.
                        for (i = 0; i <= msg.SignedData.Certificates.Count - 1; i++)
                            FCertificates.Add(msg.SignedData.Certificates[i], true);
                        ExtractCertificateIDs(msg);

                        // Detached content is read from wherever the caller left the stream;
                        // attached content has no offset.
                        if (Source != null)
                        {
                            Offset = Source.Position;
                        }
                        else
                        {
                            Offset = 0;
                        }

                        try
                        {
                            TElByteArrayList digests = new TElByteArrayList();
                            try
                            {
                                ArrayList HashFunctions = new ArrayList();
                                try
                                {
                                    TElHashFunction SSHA = null;
                                    // для каждого Signer-а создаем свою хэш-функцию для алгоритма, который указан у него в типе
                                    for (i = 0; i <= msg.SignedData.SignerCount - 1; i++)
                                    {
                                        // A signer whose hash cannot be created adds no entry to
                                        // HashFunctions and sets val, but the loop goes on; that
                                        // val is overwritten by the VerifyAllSignatures result
                                        // below unless an exception intervenes.
                                        try
                                        {
                                            try
                                            {
                                                SSHA = new TElHashFunction(msg.SignedData[i].DigestAlgorithm, (TElCPParameters)null, FCryptoProviderManager, (TElCustomCryptoProvider)null);
                                            }
                                            catch (Exception ex)
                                            {
                                                if (SBBaseClasses.__Global.DefaultExceptionHandler(ex, InternalObjectID))
                                                    throw;

                                                // With the PQC bit a digest OID that names a
                                                // signature algorithm is mapped to that algorithm's
                                                // hash, as VerifySingle does; if either lookup
                                                // fails, the original exception is rethrown to the
                                                // outer catch.
                                                if ((VerificationOptions & OPTION_PQC_RSA_WORKAROUND) == OPTION_PQC_RSA_WORKAROUND)
                                                {
                                                    var tmp = SBConstants.__Global.GetAlgorithmByOID(msg.SignedData[i].DigestAlgorithm, false);

                                                    // apply same logic as for sigalgo above
                                                    if (tmp != ALGORITHM_UNDEFINED)
                                                    {
                                                        tmp = SBConstants.__Global.GetHashAlgorithmBySigAlgorithm(tmp);
                                                        if (tmp != ALGORITHM_UNDEFINED)
                                                            SSHA = new TElHashFunction(tmp, (TElCPParameters)null, FCryptoProviderManager, (TElCustomCryptoProvider)null);
                                                        else
                                                            throw;
                                                    }
                                                    else
                                                        throw;
                                                }
                                                else
                                                    throw;
                                            }
                                            HashFunctions.Add(SSHA);
                                        }
                                        catch (Exception E)
                                        {
                                            if (SBBaseClasses.__Global.DefaultExceptionHandler(E, InternalObjectID))
                                                throw;

                                            val = ERROR_UNSUPPORTED_HASH_ALGORITHM;
                                        }
                                    }

                                    if (Source != null)
                                    {
                                        // Detached content is hashed through an ASN.1 data source
                                        // starting at Offset with the hash functions gathered
                                        // above; FAlgorithm is taken from the first signer only,
                                        // so HashAlgorithm reports signer 0 until VerifySingle
                                        // changes it.
                                        if (!InputIsDigest)
                                        {
                                            var dataSource = new TElASN1DataSource();
                                            try
                                            {
                                                dataSource.Init(Source, Offset, SourceCount);
                                                FAlgorithm = SBConstants.__Global.GetHashAlgorithmByOID(msg.SignedData[0].DigestAlgorithm);
                                                CalculateDigests(null, 0, 0, HashFunctions, digests, null, dataSource, true, false);
                                            }
                                            finally
                                            {
                                                FreeObject(ref dataSource);
                                            }
                                        }
                                        else
                                        {
                                            // With InputIsDigest the rest of Source, or
                                            // SourceCount bytes, is read as one digest, trimmed to
                                            // the bytes actually read, and the same array is given
                                            // to every signer.
                                            if (SourceCount == 0)
                                                SourceCount = Source.Length - Source.Position;

                                            SBUtils.__Global.SetLength(ref sourceBuffer, (int)SourceCount);
                                            SourceCount = Source.Read(sourceBuffer, 0, (sourceBuffer == null) ? 0 : sourceBuffer.Length);

                                            SBUtils.__Global.SetLength(ref sourceBuffer, (int)SourceCount);
                                            // asumme that number of digests provided equals number of signerinfos
                                            for (i = 0; i <= HashFunctions.Count - 1; i++)
                                                digests.Add(sourceBuffer);
                                        }
                                    }
                                    else
                                    {
                                        // Attached content is hashed from the message itself, with
                                        // the header-skipping bit passed through.
                                        bool ignoreHeaders = ((VerificationOptions & OPTION_IGNORE_ASN1_HEADERS) == OPTION_IGNORE_ASN1_HEADERS);
                                        CalculateDigests(null, 0, 0, HashFunctions, digests, msg.SignedData, null, true, ignoreHeaders);
                                    }
                                }
                                finally
                                {
                                    FreeObject(ref HashFunctions);
                                }

                                // The per-signer digests become the Hashes argument; any val set
                                // while creating hash functions is overwritten here.
                                val = VerifyAllSignatures(msg.SignedData, digests);
                            }
                            finally
                            {
                                FreeObject(ref digests);
                            }
                        }
                        catch (Exception E)
                        {
                            if (SBBaseClasses.__Global.DefaultExceptionHandler(E, InternalObjectID))
                                throw;

                            // An exception during hashing or verification is kept as text in
                            // FErrorInfo and reported as ERROR_INTERNAL.
                            FErrorInfo = E.Message;
                            val = ERROR_INTERNAL;
                        }

                        // Attached content is copied to Output before the result is checked, so
                        // Output receives it even when verification failed; each part is read at
                        // increasing offsets until its Size is reached, a 150000-byte part taking
                        // 65536, 65536 and 18928 bytes if each read fills the buffer.
                        if (Source == null && Output != null)
                        {
                            for (i = 0; i <= msg.SignedData.ContentPartCount - 1; i++)
                            {
                                I64 = 0;
                                while (I64 < msg.SignedData.get_ContentParts(i).Size)
                                {
                                    read = msg.SignedData.get_ContentParts(i).Read(chunk, 0, chunk.Length, I64);
                                    Output.Write(chunk, 0, (int)read);
                                    I64 += read;
                                }
                            }
                        }
                        // Message digests are checked only after every signature passed.
                        if (val != NO_ERROR)
                            return val;

                        // Detached: the same Source range is hashed again for the messageDigest
                        // attributes. Attached: the copy just written to Output is used, which
                        // needs a readable, seekable Output; with no Output, or an empty one, the
                        // check runs over an empty stream.
                        if (Source != null)
                            val = VerifyMessageDigests(msg, Source, Offset, SourceCount);
                        else //  freestanding 
                        {
                            if (Output != null && Output.Length > 0)
                                val = VerifyMessageDigests(msg, Output, 0, Output.Length);
                            else
                                val = VerifyMessageDigests(msg, null, 0, 0);
                        }
                    }
                    // verify MAC-ed message
                    else if (msg.ContentType == TSBPKCS7ContentType.ctAuthenticatedData)
                    {
                        // MAC messages need CertStorage, because the MAC key is recovered only
                        // through a private key held in that store.
                        FSignatureType = TSBMessageSignatureType.mstMAC;

                        if (FCertStorage == null || FCertStorage.Count == 0)
                            return ERROR_NO_CERTIFICATE;

                        ExtractCertificateIDs(msg, true);
                        // IDs are built from recipients before the recipient count is checked, so
                        // OnCertIDs fires even for an empty list.
                        if (msg.AuthenticatedData.RecipientCount == 0)
                            return ERROR_INVALID_FORMAT;

                        // recover MAC key from the message
                        val = ExtractMACKey(msg.AuthenticatedData, ref Key);
                        if (val != NO_ERROR)
                            return val;

                        // Attributes are copied before the MAC check, so they are visible even
                        // when the MAC fails.
                        msg.AuthenticatedData.AuthenticatedAttributes.Copy(FAttributes);
                        msg.AuthenticatedData.AuthenticatedAttributes.Copy(FAAttributes);
                        msg.AuthenticatedData.UnauthenticatedAttributes.Copy(FAttributes);
                        msg.AuthenticatedData.UnauthenticatedAttributes.Copy(FUAttributes);
                        FMacAlgorithm = SBConstants.__Global.GetAlgorithmByOID(msg.AuthenticatedData.MacAlgorithm, false);
                        // With authenticated attributes the MAC covers their encoding and the
                        // content is tied in through the messageDigest attribute; without them the
                        // MAC is computed over the content directly in the else branch below.
                        if (msg.AuthenticatedData.AuthenticatedAttributes.Count > 0)
                        {
                            // RecalculateAuthenticatedAttributes runs before
                            // AuthenticatedAttributesPlain is read, which then supplies the MAC
                            // input.
                            msg.AuthenticatedData.RecalculateAuthenticatedAttributes();
                            buf = msg.AuthenticatedData.AuthenticatedAttributesPlain;

                            // False from CalculateMAC means the MAC algorithm could not be used;
                            // this return also skips the Output copy.
                            if (!CalculateMAC(buf, 0, (buf == null) ? 0 : buf.Length, Key, ref MAC, FMacAlgorithm, null, null, false))
                                return ERROR_UNSUPPORTED_ALGORITHM;

                            if (!SBUtils.__Global.CompareContent(MAC, msg.AuthenticatedData.Mac))
                            {
                                val = ERROR_INVALID_MAC;
                            }
                            else
                            {
                                try
                                {
                                    // The content digest uses the message's digest algorithm,
                                    // which HashAlgorithm then reports.
                                    FAlgorithm = SBConstants.__Global.GetHashAlgorithmByOID(msg.AuthenticatedData.DigestAlgorithm);
                                    if (Source != null)
                                    {
                                        Offset = Source.Position;
                                        var dataSource = new TElASN1DataSource();
                                        try
                                        {
                                            dataSource.Init(Source, Offset, SourceCount);
                                            digest = this.CalculateDigest(null, 0, 0, FAlgorithm, null, dataSource, true, false);
                                        }
                                        finally
                                        {
                                            FreeObject(ref dataSource);
                                        }
                                    }
                                    else
                                        digest = this.CalculateDigest(null, 0, 0, FAlgorithm, msg.AuthenticatedData, null, true, false);
                                }
                                catch (Exception E)
                                {
                                    if (SBBaseClasses.__Global.DefaultExceptionHandler(E, InternalObjectID))
                                        throw;

                                    FErrorInfo = E.Message;
                                    val = ERROR_INTERNAL;
                                    return val;
                                }

                                // An empty digest means the digest algorithm could not be used.
                                // Otherwise the result stays ERROR_INVALID_DIGEST unless the first
                                // messageDigest attribute has a value equal to the digest, so a
                                // missing attribute also fails.
                                if ((digest != null) && digest.Length > 0)
                                {
                                    val = ERROR_INVALID_DIGEST;
                                    // check if messageDigest attribute is present, and if so, verify it
                                    for (i = 0; i <= msg.AuthenticatedData.AuthenticatedAttributes.Count - 1; i++)
                                    {
                                        if (SBUtils.__Global.CompareContent(msg.AuthenticatedData.AuthenticatedAttributes[i], SBConstants.__Global.SB_OID_MESSAGE_DIGEST))
                                        {
                                            if (msg.AuthenticatedData.AuthenticatedAttributes.get_Values(i).Count > 0)
                                            {
                                                buf = SBASN1Tree.__Global.UnformatAttributeValue(msg.AuthenticatedData.AuthenticatedAttributes.get_Values(i)[0], out j);
                                                if (SBUtils.__Global.CompareContent(buf, digest))
                                                {
                                                    val = NO_ERROR;
                                                }
                                                SBUtils.__Global.ReleaseArray(ref buf);
                                            }

                                            break;
                                        }
                                    }
                                }
                                else
                                {
                                    val = ERROR_UNSUPPORTED_ALGORITHM;
                                }
                            }
                        }
                        // no authenticated attributes at all - calculate only MAC header
                        else
                        {
                            // Without attributes the MAC is computed straight over the content,
                            // detached from Source or attached from the message.
                            bool MacResult;
                            try
                            {
                                if (Source != null)
                                {
                                    Offset = Source.Position;
                                    var dataSource = new TElASN1DataSource();
                                    try
                                    {
                                        dataSource.Init(Source, Offset, SourceCount);
                                        MacResult = CalculateMAC(null, 0, 0, Key, ref MAC, FMacAlgorithm, null, dataSource, true);
                                    }
                                    finally
                                    {
                                        FreeObject(ref dataSource);
                                    }
                                }
                                else
                                    MacResult = CalculateMAC(null, 0, 0, Key, ref MAC, FMacAlgorithm, msg.AuthenticatedData, null, true);
                            }
                            catch (Exception E)
                            {
                                if (SBBaseClasses.__Global.DefaultExceptionHandler(E, InternalObjectID))
                                    throw;

                                FErrorInfo = E.Message;
                                val = ERROR_INTERNAL;
                                return val;
                            }
                            // False from CalculateMAC ends the run with
                            // ERROR_UNSUPPORTED_ALGORITHM before any Output copy.
                            if (!MacResult)
                            {
                                val = ERROR_UNSUPPORTED_ALGORITHM;
                                return val;
                            }
                            if (SBUtils.__Global.CompareContent(MAC, msg.AuthenticatedData.Mac))
                                val = NO_ERROR;
                            else
                                val = ERROR_INVALID_MAC;
                        }

                        // As on the signature path, attached content is copied to Output whatever
                        // val is.
                        if (Source == null && Output != null)
                        {
                            for (i = 0; i <= msg.AuthenticatedData.ContentPartCount - 1; i++)
                            {
                                I64 = 0;
                                while (I64 < msg.AuthenticatedData.get_ContentParts(i).Size)
                                {
                                    read = msg.AuthenticatedData.get_ContentParts(i).Read(chunk, 0, chunk.Length, I64);
                                    Output.Write(chunk, 0, (int)read);
                                    I64 += read;
                                }
                            }
                        }
                    }
                    else
                    {
                        // Content types other than SignedData and AuthenticatedData are not
                        // verified; the attribute scan below then finds nothing from this run.
                        val = ERROR_UNSUPPORTED_CONTENT;
                    }
                    // Runs only on paths that reach the end of the type branches, reading the
                    // FAAttributes those branches filled.
                    ExtractValuesFromAttributes();
                }
                finally
                {
                    FreeObject(ref msg);
                }
            }
            finally
            {
                SBUtils.__Global.ReleaseArray(ref chunk);
            }

            return val;
        }

		/// <summary>
		/// Verifies given message and optionally returns the unwrapped message data
		/// </summary>
		/// <param name="InBuffer">source buffer containing the message</param>
		/// <param name="OutBuffer">buffer to store the extracted data</param>
		/// <param name="OutSize">size of the extracted data to be returned</param>
		public virtual int Verify(byte[] InBuffer, ref byte[] OutBuffer, ref int OutSize)
		{
            // FErrorInfo is cleared so it describes only this call.
            FErrorInfo = "";
            // OutSize must be at least the input length before anything is done; otherwise
            // ERROR_BUFFER_TOO_SMALL is returned with OutSize set to that length, so a 900-byte
            // message with OutSize 500 returns with OutSize 900.
            if (OutSize < (InBuffer == null ? 0 : InBuffer.Length))
            {
                int result = ERROR_BUFFER_TOO_SMALL;
                OutSize = InBuffer == null ? 0 : InBuffer.Length;
                return result;
            }

			MemoryStream Source = new MemoryStream();
			try 
			{
				MemoryStream Output = new MemoryStream();
				try 
				{
                    Source.Write(InBuffer, 0, (InBuffer == null) ? 0 : InBuffer.Length);

                    Source.Position = 0;
                    // The message is treated as attached: no detached Source, and the content is
                    // written into Output.
                    int val = InternalVerify(null, Source, Output, 0, 0);
                    // Content is copied out only if it fits, and OutSize then becomes the bytes
                    // copied; if it does not fit, OutBuffer is left alone and OutSize keeps its
                    // input value, while val is still returned. OutBuffer must be at least
                    // Output.Length long.
                    if (Output.Length <= OutSize)
                    {
                        Output.Position = 0;
                        OutSize = Output.Read(OutBuffer, 0, (int) Output.Length);
                    }
	              
					return val;
				}
				finally 
				{
					FreeObject(ref Output);
				}
			}
			finally 
			{
				FreeObject(ref Source);
            }
		}
        
		/// <summary>
		/// Verifies given message and optionally returns the unwrapped message data
		/// </summary>
		/// <param name="InBuffer">source buffer containing the message</param>
		/// <param name="OutBuffer">buffer to store the extracted data</param>
		/// <param name="OutSize">size of the extracted data to be returned</param>
		public int Verify(byte[] InBuffer, int InStartIndex, int InSize, byte[] OutBuffer, int OutStartIndex, ref int OutSize)
        {
            // Works on a copy of InBuffer[InStartIndex, InStartIndex + InSize) and a scratch
            // output of OutSize bytes; the content reaches OutBuffer at OutStartIndex only when
            // verification succeeded, and OutSize means the same as in the array overload.
            byte[] buf = SBUtils.__Global.CloneArray(InBuffer, InStartIndex, InSize);
            byte[] obuf = null;
            try
            {
                SBUtils.__Global.SetLength(ref obuf, OutSize);
                int _result = this.Verify(buf, ref obuf, ref OutSize);
                if (_result == NO_ERROR)
                    SBUtils.__Global.SBMove(obuf, 0, OutBuffer, OutStartIndex, OutSize);
                return _result;
            }
            finally
            {
                SBUtils.__Global.ReleaseArrays(ref buf, ref obuf);
            }
        }
        
		/// <summary>
		/// Verifies given message and optionally returns the unwrapped message data
		/// </summary>
		/// <param name="InStream">source stream containing the message</param>
		/// <param name="OutStream">stream to write the extracted data</param>
		/// <param name="InCount">number of bytes to read from the message stream</param>
		public int Verify(Stream InStream, Stream OutStream, long InCount = 0)
		{
            FErrorInfo = "";
            // InStream holds the whole message with attached content, InCount is passed as the
            // signature length, and OutStream receives the content.
            int result = this.InternalVerify(null, InStream, OutStream, 0, InCount);
            return result;
		}

		/// <summary>
		/// Verifies 'detached' message (one with detached message digest)
		/// </summary>
		public virtual int VerifyDetached(byte[] Buffer, byte[] Signature)
		{
            // Both arrays are wrapped in streams positioned at 0, so the whole Buffer is the
            // detached content.
            FErrorInfo = "";
            Stream SourceStream = new MemoryStream();
            try
            {
                Stream SignatureStream = new MemoryStream();
                try
                {
                    SourceStream.Write(Buffer, 0, Buffer == null ? 0 : Buffer.Length);

                    SourceStream.Position = 0;
                    SignatureStream.Write(Signature, 0, Signature == null ? 0 : Signature.Length);

                    SignatureStream.Position = 0;
                    int result = this.InternalVerify(SourceStream, SignatureStream, null, 0, 0);
                    return result;
                }
                finally
                {
                    FreeObject(ref SignatureStream);
                }
            }
            finally
            {
                FreeObject(ref SourceStream);
            }
        }
        
        /// <summary>
        /// Copies both ranges and delegates to the array overload; both copies are released
        /// afterwards.
        /// </summary>
        public int VerifyDetached(byte[] InBuffer, int InStartIndex, int InSize, byte[] SigBuffer, int SigStartIndex, int SigSize)
        {
            byte[] _in = SBUtils.__Global.CloneArray(InBuffer, InStartIndex, InSize);
            byte[] _sig = null;
            try
            {
                _sig = SBUtils.__Global.CloneArray(SigBuffer, SigStartIndex, SigSize);
                return this.VerifyDetached(_in, _sig);
            }
            finally
            {
                SBUtils.__Global.ReleaseArrays(ref _in, ref _sig);
            }
        }
        
		/// <summary>
		/// Verifies 'detached' message (one with detached message digest)
		/// </summary>
		public int VerifyDetached(Stream InStream, Stream SigStream, long InCount = 0, long SigCount = 0)
		{
            FErrorInfo = "";
            // InStream is read from its current position with InCount as the content length; no
            // Output is given because the caller already has the content.
            int result = this.InternalVerify(InStream, SigStream, null, InCount, SigCount);
            return result;
        }
        
        /// <summary>
        /// Examines whether supplied signature is detached
        /// </summary>
        public static bool IsSignatureDetached(byte[] Signature)
        {
            // True only when the buffer parses as SignedData or AuthenticatedData whose data
            // source is empty; a parse failure or any other content type gives false.
            bool _result = false;
            SBPKCS7.TElPKCS7Message tempMsg = new SBPKCS7.TElPKCS7Message();
            try
            {
                int val = tempMsg.LoadFromBuffer(Signature);
                if (val == NO_ERROR)
                {
                    if (tempMsg.ContentType == SBPKCS7.TSBPKCS7ContentType.ctSignedData)
                        _result = tempMsg.SignedData.DataSource.Size == 0;
                    else if (tempMsg.ContentType == SBPKCS7.TSBPKCS7ContentType.ctAuthenticatedData)
                        _result = tempMsg.AuthenticatedData.DataSource.Size == 0;
                }
            }
            finally
            {
                FreeObject(ref tempMsg);
            }
            return _result;
        }
        
        public static bool IsSignatureDetached(byte[] Signature, int StartIndex, int Size)
        {
            // Works on a copy of the given range, released afterwards.
            byte[] _sig = SBUtils.__Global.CloneArray(Signature, StartIndex, Size);
            try
            {
                return IsSignatureDetached(_sig);
            }
            finally
            {
                SBUtils.__Global.ReleaseArray(ref _sig);
            }
        }
        
        public static bool IsSignatureDetached(Stream Signature, long Count = 0)
        {
            bool _result = false;
            SBPKCS7.TElPKCS7Message tempMsg = new SBPKCS7.TElPKCS7Message();
            try
            {
                // Same test as the array overload, loading from the stream with Count passed as
                // the length.
                int val = tempMsg.LoadFromStream(Signature, (int) Count);
                if (val == NO_ERROR)
                {
                    if (tempMsg.ContentType == SBPKCS7.TSBPKCS7ContentType.ctSignedData)
                        _result = tempMsg.SignedData.DataSource.Size == 0;
                    else if (tempMsg.ContentType == SBPKCS7.TSBPKCS7ContentType.ctAuthenticatedData)
                        _result = tempMsg.AuthenticatedData.DataSource.Size == 0;
                }
            }
            finally
            {
                FreeObject(ref tempMsg);
            }
            return _result;
        }
        #endregion

	    #region Properties

	    /// <summary>
		/// Holds information about embedded (inline) certificates
		/// </summary>
		public TElMemoryCertStorage Certificates
		{
			// Owned by the verifier and emptied by Reset; holds only the certificates embedded in
			// the last verified message.
			get { return FCertificates; }
		}

		/// <summary>
		/// Holds received regular attributes
		/// </summary>
		public TElPKCS7Attributes Attributes
		{
			get { return FAttributes; }
		}

		  /// <summary>
		/// Holds received authenticated attributes
		/// </summary>
		public TElPKCS7Attributes AuthenticatedAttributes
		{
			get { return FAAttributes; }
		}

		/// <summary>
		/// Holds received unauthenticated attributes
		/// </summary>
		public TElPKCS7Attributes UnauthenticatedAttributes
		{
			get { return FUAttributes; }
		}
      
		/// <summary>
		/// Hash algotihm
		/// </summary>
		public int HashAlgorithm
		{
			// The hash algorithm last stored in FAlgorithm; after countersignature checks it
			// belongs to the last countersigner verified, and it is ALGORITHM_UNDEFINED after
			// Reset or a PSS parameter failure.
			get { return FAlgorithm; }
		}

		/// <summary>
		/// Message Authentication Code algorithm
		/// </summary>
		public int MacAlgorithm
		{
			// Set only when an AuthenticatedData message is processed; ALGORITHM_UNDEFINED after
			// Reset otherwise.
			get { return FMacAlgorithm; }
		}

		/// <summary>
		/// Gets certificate ids of the signers
		/// </summary>
		/// <seealso cref="TElPKCS7Issuer"/>
		[System.Runtime.CompilerServices.IndexerName("CertIDs")]
		public TElPKCS7Issuer this[int Index]
		{
			// Same as GetCertIDs: null for an out-of-range index.
			get { return GetCertIDs(Index); }
		}

		/// <summary>
		/// Gets the countersignature certificate id by index
		/// </summary>
		[System.Runtime.CompilerServices.SpecialName]
		public TElPKCS7Issuer get_CountersignatureCertIDs(int Index)
		{
			return GetCountersignatureCertIDs(Index);
		}

	    /// <summary>
		/// Gets the countersignature verification result by index
		/// </summary>
		[System.Runtime.CompilerServices.SpecialName]
		public int get_CountersignatureVerificationResults(int Index)
		{
		   return GetCountersignatureVerificationResults(Index);
        }

        /// <summary>
		/// Gets the countersignature attributes by index
		/// </summary>
		[System.Runtime.CompilerServices.SpecialName]
		public TElPKCS7Attributes get_CountersignatureAttributes(int Index)
		{
			return GetCountersignatureAttributes(Index);
		}

		/// <summary>
		/// Gets total number of certificate ids
		/// </summary>
		public int CertIDCount
		{
			get { return GetCertIDCount(); }
		}
        
		/// <summary>
		/// Gets total number of countersignature certificate ids
		/// </summary>
		public int CountersignatureCertIDCount
		{
		    get { return GetCountersignatureCertIDCount(); }
		}

		/// <summary>
		/// Returns signature type (whether the signature is public-key signature or MAC)
		/// </summary>
		public TSBMessageSignatureType SignatureType
		{
			// Set when the content type is recognised; Reset does not change it, so after an
			// unparsable or unsupported message it keeps the previous run's value.
			get { return FSignatureType; }
		}

		/// <summary>
		/// Returns whether RSA-PSS was used for verification
		/// </summary>
		public bool UsePSS
		{
             get { return FUsePSS; }
		}

		/// <summary>
		/// Indicates whether the content information is missing and the data to be verified is a digest (hash) value
		/// </summary>
		/// <seealso cref="Verify"/>
		/// <seealso cref="VerifyDetached"/>
		public bool InputIsDigest
		{
			get { return FInputIsDigest; }
			set { FInputIsDigest = value; }
		}

		/// <summary>
		/// Gets the signature timestamp by index
		/// </summary>
		[System.Runtime.CompilerServices.SpecialName]
		public TElClientTSPInfo get_Timestamps(int Index)
		{
		    return GetTimestamp(Index);
		}

	    /// <summary>
		/// Gets total number of signature timestamps
		/// </summary>
		public int TimestampCount
		{
		    get { return GetTimestampCount(); }
		}

		/// <summary>
		/// Gets extracted signing time
		/// </summary>
		public DateTime SigningTime
		{
			get { return FSigningTime; }
		}
 
		/// <summary>
		/// The CertStorage causes automatic retrieval of the private key of the
		/// certificate during the encryption/decryption operations.
		/// If the storage contains an appropriate private key (i.e. if the CertStorage
		/// property points to the object containing that key), the key on the blob will
		/// be filled with the private key material.
		/// </summary>
		public TElCustomCertStorage CertStorage
		{
			// The setter only stores the reference, so the storage must stay alive while
			// verifications use it.
			get { return FCertStorage; }
			set
			{
				SetCertStorage(value);
			}
		}

		/// <summary>
		/// Indicates whether countersignatures should be verified
		/// </summary>
		public bool VerifyCountersignatures
		{
			get { return FVerifyCountersignatures; }
			set { FVerifyCountersignatures = value; }
		}

		/// <summary>
		/// Read by the verification methods on each use, so a change applies from the next call.
		/// </summary>
		public short VerificationOptions
		{
			get
			{
				return FVerificationOptions;
			}
			set
			{
				FVerificationOptions = value;
			}
		}

		#endregion
		#region Events

		/// <summary>
		/// Fires upon the completion of certificte chain construction and certificate ID retrieval
		/// </summary>
		/// <seealso cref="FCertIDs"/>
		public event TSBCertIDsEvent OnCertIDs 
		{
			add 
			{
				// Handlers combine into one multicast delegate; removing a handler that is not
				// present leaves the delegate unchanged.
				FOnCertIDs = Delegate.Combine(FOnCertIDs, value) as TSBCertIDsEvent; 
			}
			remove
			{
				FOnCertIDs = Delegate.Remove(FOnCertIDs, value) as TSBCertIDsEvent; 
			}
		}

		#endregion

		/// <summary>
		/// Creates an instance of TElMessageVerifier class
		/// </summary>
		/// <param name="AOwner">owner component</param>
		public TElMessageVerifier(SBBaseClasses.Component AOwner) : base()
		{
			// Every owned collection is created here, so the getters, Reset and ClearCertIDs can
			// assume non-null lists; FCSVerificationResults is the one field left null until a
			// countersignature check.
			FCertificates = new TElMemoryCertStorage((SBBaseClasses.Component)null);
			FAttributes = new TElPKCS7Attributes();
			FAAttributes = new TElPKCS7Attributes();
			FUAttributes = new TElPKCS7Attributes();
			FCertIDs = new ArrayList();
			FCSCertIDs = new ArrayList();
			FCSAttributes = new ArrayList();
			FSignatureType = TSBMessageSignatureType.mstPublicKey;

			FUsePSS = false;
			FVerifyCountersignatures = true;
			FInputIsDigest = false;
			FVerificationOptions = DEFAULT_VERIFICATION_OPTIONS;
			FTimestamps = new ArrayList();
			fxg = false;
			FSigningTime = SBUtils.__Global.DateTimeFromOADate(0.0);
            FErrorInfo = "";
        }

		public TElMessageVerifier() : this(null)
		{}

		/// <summary>
		/// Frees every owned object, then calls the base Destroy. ClearCertIDs and ClearTimestamps
		/// must run before their lists are freed, since they walk those lists to free the items;
		/// CertStorage only has its reference dropped, because the caller owns it.
		/// </summary>
		public override void Destroy()
		{
			object tmp0 = FCertificates;
            SBUtils.__Global.FreeAndNil(ref tmp0);
			FCertificates = (TElMemoryCertStorage)tmp0;
			
			object tmp3 = FAttributes;
            SBUtils.__Global.FreeAndNil(ref tmp3);
			FAttributes = (TElPKCS7Attributes)tmp3;

			object tmp5 = FAAttributes;
            SBUtils.__Global.FreeAndNil(ref tmp5);
			FAAttributes = (TElPKCS7Attributes)tmp5;

			object tmp7 = FUAttributes;
            SBUtils.__Global.FreeAndNil(ref tmp7);
			FUAttributes = (TElPKCS7Attributes)tmp7;

            ClearCertIDs();

            object tmp8 = FCertIDs;
            SBUtils.__Global.FreeAndNil(ref tmp8);
            FCertIDs = (ArrayList)tmp8;

            object tmp13 = FCSCertIDs;
            SBUtils.__Global.FreeAndNil(ref tmp13);
            FCSCertIDs = (ArrayList)tmp13;

            object tmp16 = FCSAttributes;
            SBUtils.__Global.FreeAndNil(ref tmp16);
            FCSAttributes = (ArrayList)tmp16;

            this.ClearTimestamps();
			object tmp17 = FTimestamps;
            SBUtils.__Global.FreeAndNil(ref tmp17);
			FTimestamps = (ArrayList)tmp17;

			FCertStorage = null;
			base.Destroy();
		}
	}
}
