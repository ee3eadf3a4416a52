/*
 * Holds what was read from one timestamp on an Authenticode signature, either a legacy
 * countersignature (LoadLegacy) or a CMS timestamp token (LoadTrusted). Both loaders copy the
 * digest, algorithm, time and signer recorded in the timestamp, then recompute a digest over data
 * taken from the signature with HashBuffer and compare the two. A mismatch ends with acvCorrupted
 * and no signature check. Only when they match is the timestamp's own signature validated and the
 * result mapped to TSBAuthenticodeValidity. The signing certificate is then looked up by issuer
 * and serial number in a certificate storage, and the read-only properties expose the fields.
 */
using System;
using SBX509;
using SBCustomCertStorage;
using SBPKCS7Utils;
using SBCMS;
using SBUtils;
using SBRDN;
using SBAuthenticode;
using SBBaseClasses;
using SBPKICommon;
using SBConstants;

namespace SBAuthenticode
{
    /// <summary>
    /// Represents an Authenticode timestamp.
    /// </summary>
    public class TElAuthenticodeTimestamp : TSBDisposableBase
    {
        /// <summary>
        /// Digest recomputed by the loaders; it equals FSignatureDigest only when the timestamp
        /// matches the signature it covers.
        /// </summary>
        protected internal byte[] FActualDigest;
        protected internal object FData;
        protected internal TElAuthenticodeSignature FOwner;
        protected internal byte[] FSignatureDigest;
        protected internal int FSignatureDigestAlgorithm;
        protected internal byte[] FSignatureDigestOID;
        /// <summary>
        /// A copy made with Assign, so it stays usable after the source countersignature or
        /// timestamp is freed; null until a loader finds a signer.
        /// </summary>
        protected internal TElPKCS7Issuer FSigner;
        /// <summary>
        /// Points to an entry in a storage passed in by the caller; Destroy does not free it.
        /// </summary>
        protected internal TElX509Certificate FSigningCertificate;
        protected internal System.DateTime FSigningTime;
        protected internal TSBAuthenticodeTimestampType FType;
        /// <summary>
        /// acvUnknown from the constructor until a loader sets it.
        /// </summary>
        protected internal TSBAuthenticodeValidity FValidity;

        // Helpers
        protected internal void FindSigningCertificate(TElCustomCertStorage Certificates)
        {
            // Returns early when a certificate is already known, so a match made while copying
            // certificates in LoadTrusted is kept, or when there is no signer to match.
            if (FSigningCertificate != null || FSigner == null)
            {
                return;
            }

            {
                int last = Certificates.Count - 1;
                for (int i = 0; i <= last; i++)
                {
                    TElX509Certificate C = Certificates[i];
                    // A certificate matches only when both issuer name and serial number equal the
                    // signer's; the first match in storage order wins.
                    if (SBRDN.__Global.CompareRDN(C.IssuerRDN, FSigner.Issuer) && SBUtils.__Global.CompareContent(C.SerialNumber, FSigner.SerialNumber))
                    {
                        FSigningCertificate = C;
                        return;
                    }
                }
            }
        }

        // Helpers
        protected internal void LoadLegacy(TElCMSSignature ACountersignature, byte[] ASignatureDigest)
        {
            // Copies what the countersignature says it signed; the check below compares it with a
            // fresh hash of ASignatureDigest under the same algorithm.
            FSignatureDigest = SBUtils.__Global.CloneArray(ACountersignature.MessageDigest);
            FSignatureDigestAlgorithm = ACountersignature.DigestAlgorithm;
            FSignatureDigestOID = SBConstants.__Global.GetOIDByHashAlgorithm(FSignatureDigestAlgorithm);
            FSigningTime = ACountersignature.SigningTime;
            FSigner = new TElPKCS7Issuer();
            FSigner.Assign(ACountersignature.Signer);

            FActualDigest = __Global.HashBuffer(FSignatureDigestAlgorithm, ASignatureDigest);

            // Unequal digests mean the countersignature covers other data, so validity becomes
            // acvCorrupted and its signature is never validated.
            if (!SBUtils.__Global.CompareContent(FActualDigest, FSignatureDigest))
            {
                FValidity = TSBAuthenticodeValidity.acvCorrupted;
                return;
            }

            // The first attempt validates with AuthenticodeMode off; an exception is rethrown only
            // when DefaultExceptionHandler says so, otherwise it counts as csvGeneralFailure.
            ACountersignature.AuthenticodeMode = false;
            TSBCMSSignatureValidity signatureValidity;

            try
            {
                signatureValidity = ACountersignature.Validate();
            }
            catch (Exception E)
            {
                if (SBBaseClasses.__Global.DefaultExceptionHandler(E, this.InternalObjectID))
                {
                    throw;
                }

                signatureValidity = TSBCMSSignatureValidity.csvGeneralFailure;
            }

            // Any result other than csvValid, returned or caused by an exception, triggers one
            // retry with AuthenticodeMode on. This second call is outside the try, so its
            // exceptions propagate, and the countersignature is left in that mode afterwards.
            if (signatureValidity != TSBCMSSignatureValidity.csvValid)
            {
                ACountersignature.AuthenticodeMode = true;
                signatureValidity = ACountersignature.Validate();
            }

            switch (signatureValidity)
            {
                case TSBCMSSignatureValidity.csvValid:
                    FValidity = TSBAuthenticodeValidity.acvValid;
                    break;

                case TSBCMSSignatureValidity.csvInvalid:
                    FValidity = TSBAuthenticodeValidity.acvInvalid;
                    break;

                case TSBCMSSignatureValidity.csvSignerNotFound:
                    FValidity = TSBAuthenticodeValidity.acvNoSigner;
                    break;
                    
                // csvGeneralFailure and every other status not listed above end as acvCorrupted.
                default:
                    FValidity = TSBAuthenticodeValidity.acvCorrupted;
                    break;
            }
        }

        // Helpers
        protected internal void LoadTrusted(TElCMSSignature Signature, byte[] Data, TElCustomCertStorage LocalCertificates)
        {
            TElCMSTimestamp Timestamp = null;
            object tmp;

            try
            {
                // If the token cannot be built, the constructor's exception propagates and no
                // field has been changed yet.
                Timestamp = new TElCMSTimestamp(Signature, Data);
            }
            catch (Exception)
            {
                tmp = Timestamp;
                SBUtils.__Global.FreeAndNil(ref tmp);
                Timestamp = (TElCMSTimestamp)tmp;
                throw;
            }

            try
            {
                FSignatureDigest = SBUtils.__Global.CloneArray(Timestamp.Info.HashedData);
                FSignatureDigestAlgorithm = Timestamp.Info.HashAlgorithm;
                FSignatureDigestOID = SBConstants.__Global.GetOIDByHashAlgorithm(FSignatureDigestAlgorithm);
                FSigningTime = Timestamp.Info.Time;

                // A token without signatures leaves FSigner null, which later makes
                // FindSigningCertificate return at once.
                if (Timestamp.SignatureCount > 0)
                {
                    FSigner = new TElPKCS7Issuer();
                    FSigner.Assign(Timestamp[0].Signer);
                }

                // The token's hashed data must equal a hash of the signature's EncryptedDigest
                // under the token's own algorithm. On mismatch the method returns early, the
                // finally block still frees Timestamp, and no certificates are copied.
                FActualDigest = __Global.HashBuffer(FSignatureDigestAlgorithm, Signature.EncryptedDigest);

                if (!SBUtils.__Global.CompareContent(FActualDigest, FSignatureDigest))
                {
                    FValidity = TSBAuthenticodeValidity.acvCorrupted;
                    return;
                }

                // Unlike LoadLegacy, there is no separate no-signer state here: Validate only
                // yields valid or invalid.
                if (Timestamp.Validate())
                {
                    FValidity = TSBAuthenticodeValidity.acvValid;
                }
                else
                {
                    FValidity = TSBAuthenticodeValidity.acvInvalid;
                }

                if (LocalCertificates != null)
                {
                    TElX509Certificate C;
                    int idx;
                    {
                        int last = Timestamp.Certificates.Count - 1;
                        for (int i = 0; i <= last; i++)
                        {
                            C = Timestamp.Certificates[i];

                            // Certificates already in LocalCertificates are skipped, so no
                            // duplicates are added.
                            if (!LocalCertificates.Contains(C))
                            {
                                // The new entry is read back at the index the storage had before
                                // Add. The tag and FSigningCertificate then refer to the storage's
                                // entry rather than the object taken from Timestamp, which is
                                // freed at the end.
                                idx = LocalCertificates.Count;
                                LocalCertificates.Add(C, false);
                                C = LocalCertificates[idx];
                                C.Tag = __Global.AuthenticodeTagMark;

                                if (FSigningCertificate == null && FSigner != null && SBRDN.__Global.CompareRDN(C.IssuerRDN, FSigner.Issuer) && SBUtils.__Global.CompareContent(C.SerialNumber, FSigner.SerialNumber))
                                {
                                    FSigningCertificate = C;
                                }
                            }
                        }
                    }

                    // Finds a signer certificate that was already in LocalCertificates and was
                    // therefore skipped by the loop above.
                    FindSigningCertificate(LocalCertificates);
                }
            }
            finally
            {
                tmp = Timestamp;
                SBUtils.__Global.FreeAndNil(ref tmp);
                Timestamp = (TElCMSTimestamp)tmp;
            }
        }

        // Constructors
        public TElAuthenticodeTimestamp(TElAuthenticodeSignature AOwner, TSBAuthenticodeTimestampType AType)
        {
            // Starts with empty arrays, no signer and acvUnknown; the values only become
            // meaningful after LoadLegacy or LoadTrusted.
            FOwner = AOwner;
            FActualDigest = SBUtils.__Global.EmptyArray();
            FSignatureDigest = SBUtils.__Global.EmptyArray();
            FSignatureDigestAlgorithm = 0;
            FSignatureDigestOID = SBUtils.__Global.EmptyArray();
            FSigner = null;
            FSigningCertificate = null;
            FSigningTime = SBUtils.__Global.EmptyDateTime();
            FType = AType;
            FValidity = TSBAuthenticodeValidity.acvUnknown;
        }

        // Destructors
        public override void Destroy()
        {
            // Frees only what this object created: the three arrays and the FSigner copy.
            SBUtils.__Global.ReleaseArray(ref FActualDigest);
            SBUtils.__Global.ReleaseArray(ref FSignatureDigest);
            SBUtils.__Global.ReleaseArray(ref FSignatureDigestOID);
            object signer = FSigner;
            SBUtils.__Global.FreeAndNil(ref signer);
            FSigner = (TElPKCS7Issuer)signer;
            base.Destroy();
        }

        public void Remove()
        {
            // Without an owner Remove does nothing; otherwise the owner's RemoveTimestamp, which
            // takes no argument, does the work.
            if (FOwner != null)
            {
                FOwner.RemoveTimestamp();
            }
        }

        // Public
        /// <summary>
        /// Calculated signed attributes hash.
        /// </summary>
        public byte[] ActualDigest
        {
            get
            {
                return FActualDigest;
            }
        }

        /// <summary>
        /// Information about the tiemstamp signer.
        /// </summary>
        public TElPKCS7Issuer Signer
        {
            get
            {
                return FSigner;
            }
        }

        /// <summary>
        /// Signed attributes hash value.
        /// </summary>
        public byte[] SignatureDigest
        {
            get
            {
                return FSignatureDigest;
            }
        }

        /// <summary>
        /// Signed attributes hash algorithm.
        ///
        /// </summary>
        public int SignatureDigestAlgorithm
        {
            get
            {
                return FSignatureDigestAlgorithm;
            }
        }

        /// <summary>
        /// Signed attributes hash algorithm OID.
        /// </summary>
        public byte[] SignatureDigestOID
        {
            get
            {
                return FSignatureDigestOID;
            }
        }

        /// <summary>
        /// Timestamp signing certificate.
        /// </summary>
        public TElX509Certificate SigningCertificate
        {
            // Null when no storage was searched or no certificate matched the signer.
            get
            {
                return FSigningCertificate;
            }
        }

        /// <summary>
        /// Signing time.
        /// </summary>
        public System.DateTime SigningTime
        {
            get
            {
                return FSigningTime;
            }
        }

        /// <summary>
        /// Timestamp type.
        /// </summary>
        public TSBAuthenticodeTimestampType TimestampType
        {
            get
            {
                return FType;
            }
        }

        /// <summary>
        /// Timestamp validity status.
        /// </summary>
        public TSBAuthenticodeValidity Validity
        {
            get
            {
                return FValidity;
            }
        }
    }
}
