/*
 * Validates the certificate chain behind a CMS signature, along with the CRLs and OCSP responses
 * that vouch for each link, and builds and checks an ATS hash index of a signed message.
 * ValidateCertificateChain either passes the end-entity certificate to an external validator or
 * walks the chain issuer by issuer itself. During that walk it takes issuers, CRLs and OCSP
 * responses from the signature's own storage and falls back to the context's handlers. CheckCRL
 * and CheckOCSPResponse each judge one revocation item, and an OCSP responder's own chain is
 * checked by a nested call back into ValidateCertificateChain. State is shared through the
 * ValidationContext or HashContext passed by reference, whose Owner holds the certificate storage,
 * revocation references and revocation values. HashAttribute, HashAttributeSequence and
 * CalculateHash feed DER encodings into hash functions, and BuildATSHashIndex and
 * VerifyATSHashIndex produce and check the index.
 */
using SBCRL;
using SBCustomCertStorage;
using SBOCSPClient;
using SBPKICommon;
using SBPKCS7;
using SBPKCS7Utils;
using SBASN1Tree;
using SBLists;
using SBUtils;
using SBX509;
using System;

namespace SBCMS
{
    /// <summary>
    ///   Basic class for handling of the CMS signatures.
    /// </summary>
    public partial class TElCMSSignature : SBBaseClasses.TSBDisposableBase
    {
        /// <summary>
        /// Bit flags tested against a.Options; each is tested with its own mask, so several can be
        /// set at once.
        /// </summary>
        private const int OptionCheckExpiration = 4;
        private const int OptionCheckRevocation = 8;
        private const int OptionIgnoreSigningTime = 32;
        private const int OptionStopOnFirstVerifiedCertificate = 64;

        /// <summary>
        /// Values for the temporary TElCertificateLookup objects built below: an option mask and
        /// criteria bits that are combined by adding or OR-ing, plus the bit in
        /// cert.Extensions.Included that marks an authority key identifier.
        /// </summary>
        private const int LookupOptionMatchSubjectMask = 2;
        private const int CriterionNone = 0;
        private const int CriterionSubjectName = 2;
        private const int CriterionSubjectKeyIdentifier = 128;
        private const int CriterionPublicKeySHA1 = 2048;
        private const int ExtensionAuthorityKeyIdentifier = 1;

        /// <summary>
        /// Status values compared with TElOCSPSingleResponse.CertStatus.
        /// </summary>
        private const int OCSPCertStatusGood = 0;
        private const int OCSPCertStatusRevoked = 1;

        /// <summary>
        /// Bits of the reason value reported by the external validator; ValidateWithValidator tests
        /// them in this listed order, so a bit lower in the list only decides the result when no
        /// bit above it is set.
        /// </summary>
        private const int ReasonSignerCertCorrupted = 1;
        private const int ReasonSignerCertRevoked = 2;
        private const int ReasonSignerCertExpired = 8;
        private const int ReasonSignatureInvalid = 16;
        private const int ReasonChainBuildFailure = 32;
        private const int ReasonChainVerifyFailure = 64;
        private const int ReasonChainRevocationCheckFailure = 128;
        private const int ReasonChainInternalFailure = 1024;
        private const int ReasonChainRevoked = 2048;

        /// <summary>
        /// Returns the OCSP response for ID, searching the signature's embedded revocation values
        /// first and taking the first match. The stop/do-while form runs i from 0 to count-1 and
        /// skips the body when there are no responses.
        /// </summary>
        private static SBOCSPClient.TElOCSPResponse FindOCSPResponse(ref TElCMSSignature.ValidationContext a, TElCMSOCSPResponsesID ID, SBX509.TElX509Certificate CheckedCert)
        {
            int i = 0;
            SBOCSPClient.TElOCSPResponse Result = null;
            int stop = a.Owner.RevocationValues.OCSPResponseCount - 1;
            if (i <= stop)
            {
                stop++;
                do
                {
                    if (ID.OCSPResponseMatches(a.Owner.RevocationValues.get_OCSPResponses(i)))
                    {
                        Result = a.Owner.RevocationValues.get_OCSPResponses(i);
                        break;
                    }

                    i++;
                }
                while (i != stop);
            }
            // The handler is asked only when no embedded response matches. Its answer is dropped
            // unless it also matches ID, so the caller gets either null or a response for this ID.
            if ((Result == null) && (a.OCSPResponseNeededHandler != null))
            {
                a.OCSPResponseNeededHandler(a.Owner, ID, CheckedCert, ref Result);
                if ((Result != null) && !ID.OCSPResponseMatches(Result))
                {
                    Result = null;
                }
            }

            return Result;
        }

        /// <summary>
        /// Returns one verdict for the chain that starts at EndEntityCert. With a.Validator set,
        /// the whole job goes to ValidateWithValidator. Otherwise the method climbs from
        /// EndEntityCert through its issuers to a self-signed certificate and stops at the first
        /// failure. CmsSignatureChain true means the signer's own chain: the check time comes from
        /// timestamps and signing time, and revocation references are used one per chain step from
        /// index 0. False is used for an OCSP responder's chain, which is checked at TimeToCheck
        /// against the single reference set RevRefIndex.
        /// </summary>
        private static TSBCMSAdvancedSignatureValidity ValidateCertificateChain(ref TElCMSSignature.ValidationContext a, TElX509Certificate EndEntityCert, bool CmsSignatureChain, int RevRefIndex, 
            DateTime TimeToCheck)
        {
            TSBCMSAdvancedSignatureValidity result;
            if (a.Validator != null)
            {
                result = ValidateWithValidator(ref a, EndEntityCert);
            }
            else
            {
                // Starts as valid. A path that stops early without setting a verdict (a trusted
                // intermediate under the stop-on-first option) leaves it valid.
                result = TSBCMSAdvancedSignatureValidity.casvValid;
                bool bStopValidation = false;
                TElX509Certificate cert = EndEntityCert;
                int i, stop;
                TElX509Certificate issuerCert;
                int certIndex;
                TElCertificateLookup storageLookup;
                bool trusted;
	            int refIndex;
	            DateTime dt;
	            DateTime timeToCheckCurrent;
	            bool verificationResult;
	            TElAbstractCRL Crl;
	            TElOCSPResponse Ocsp;
	            bool lRevInfoIsFound;
	            bool lIsRevoked;
                if (CmsSignatureChain)
                {
                    dt = SBUtils.__Global.DateTimeFromOADate(182623);
                    // dt falls to the earliest timestamp time. Example: timestamps at t=30 and
                    // t=20 leave dt at 20; a signing time of 15 with the ignore option off then
                    // lowers it to 15.
                    stop = a.Owner.TimestampCount - 1;
                    i = 0;
                    if (i <= stop)
                    {
                        stop++;
                        do
                        {
                            if (a.Owner.get_Timestamps(i).FInfo.Time < dt)
                                dt = a.Owner.get_Timestamps(i).FInfo.Time;

                            i++;
                        }
                        while (i != stop);
                    }
                    // Signing time is used only when it is earlier than every timestamp and the
                    // ignore-signing-time option is off. With no timestamps and the option set,
                    // the current time is used as the check time.
                    if ((a.Options & OptionIgnoreSigningTime) == 0 && a.Owner.SigningTime < dt)
                        dt = a.Owner.SigningTime;
                    else if (a.Owner.TimestampCount == 0 && (a.Options & OptionIgnoreSigningTime) != 0)
                        dt = DateTime.Now;

                    // For the signer's chain, revocation reference 0 belongs to the end-entity
                    // certificate, and refIndex advances once per issuer step below.
                    timeToCheckCurrent = dt;
                    refIndex = 0;
                }
                else
                {
                    // A responder chain keeps the one reference set and check time it was given;
                    // refIndex is not advanced for it.
                    refIndex = RevRefIndex;
                    timeToCheckCurrent = TimeToCheck;
                }
                // certList records every certificate visited, so a chain that loops back to an
                // earlier certificate ends as casvFailure instead of climbing forever.
                SBLists.ArrayList certList = new SBLists.ArrayList();
                try
                {
                    // Each pass climbs one issuer. The loop ends without bStopValidation only when
                    // cert is self-signed; every other exit sets it, and that skips the root check
                    // after the loop.
                    while (!(cert.SelfSigned))
                    {
                        if (certList.IndexOf(cert) >= 0)
                        {
                            result = TSBCMSAdvancedSignatureValidity.casvFailure;
                            bStopValidation = true;
                            break;
                        }
                        certList.Add(cert);

                        // validity dates checking
                        if ((a.Options & OptionCheckExpiration) == OptionCheckExpiration
                            && (timeToCheckCurrent < cert.ValidFrom || timeToCheckCurrent > cert.ValidTo))
                        {
                            // timeToCheckCurrent may already have been moved forward by CheckCRL
                            // for a lower certificate, so an issuer's dates are judged at that
                            // later time.
                            result = TSBCMSAdvancedSignatureValidity.casvCertificateExpired;
                            bStopValidation = true;
                            break;
                        }

                        // Under the stop-on-first option, a certificate in the trusted storage or
                        // accepted by CertTrustHandler ends the walk with result still casvValid.
                        // Its own signature against its issuer, its revocation status, all higher
                        // issuers and the root check are then skipped.
                        if ((a.Options & OptionStopOnFirstVerifiedCertificate)
                            == OptionStopOnFirstVerifiedCertificate)
                        {
                            trusted = false;
                            if ((a.Owner.FInternalTrustedCertStorage != null) &&
                                (a.Owner.FInternalTrustedCertStorage.IndexOf(cert) >= 0))
                            {
                                trusted = true;
                            }
                            else if (a.CertTrustHandler != null)
                                a.CertTrustHandler(a.Owner, cert, ref trusted);
                            if (trusted)
                            {
                                bStopValidation = true;
                                break;
                            }
                        }

                        issuerCert = null;
                        // The issuer is looked up first in the signature's own certificate
                        // storage. Only on a miss is CertNeededHandler asked, using a temporary
                        // lookup built from the issuer's subject name.
                        certIndex = a.Owner.FInternalCertStorage.GetIssuerCertificate(cert);
                        if (certIndex < 0)
                        {
                            if (a.CertNeededHandler != null)
                            {
                                // The lookup is freed in finally whatever the handler does; the
                                // handler's answer comes back through issuerCert.
                                storageLookup = new SBCustomCertStorage.TElCertificateLookup(null);
                                try
                                {
                                    storageLookup.Options = LookupOptionMatchSubjectMask;
                                    storageLookup.Criteria = CriterionSubjectName;
                                    storageLookup.SubjectRDN.Assign(cert.IssuerRDN);
                                    if ((cert.Extensions.Included & ExtensionAuthorityKeyIdentifier) == ExtensionAuthorityKeyIdentifier)
                                    {
                                        // When the certificate carries an authority key
                                        // identifier, its key identifier is added to the
                                        // subject-name criterion.
                                        storageLookup.Criteria = storageLookup.Criteria + CriterionSubjectKeyIdentifier;
                                        storageLookup.SubjectKeyIdentifier = cert.Extensions.AuthorityKeyIdentifier.KeyIdentifier;
                                    }
                                    a.CertNeededHandler(a.Owner, storageLookup, ref issuerCert);
                                }
                                finally
                                {
                                    object o = storageLookup;
                                    SBUtils.__Global.FreeAndNil(ref o);
                                    storageLookup = (TElCertificateLookup)o;
                                }
                            }
                        }
                        else
                        {
                            issuerCert = a.Owner.FInternalCertStorage[certIndex];
                        }

                        if (issuerCert != null)
                        {
                            // continue checking
                            verificationResult = cert.ValidateWithCA(issuerCert);

                            // NotifyItemValidated gets verificationResult by reference, so it can
                            // overturn the ValidateWithCA outcome before that outcome is acted on.
                            NotifyItemValidated(ref a, TSBCMSItemType.citCertificate, cert, ref verificationResult);

                            if (!verificationResult)
                            {
                                result = TSBCMSAdvancedSignatureValidity.casvCertificateCorrupted;
                                bStopValidation = true;
                                break;
                            }
                            
                            // Revocation of cert is checked only after its signature against
                            // issuerCert holds, because CheckCRL and CheckOCSPResponse validate
                            // the revocation data with issuerCert.
                            if ((a.Options & OptionCheckRevocation) == 
                                OptionCheckRevocation)
                            {
                                lRevInfoIsFound = false;
                                lIsRevoked = false;
                                // revocation checking
                                if (refIndex < a.Owner.RevocationRefs.RefCount)
                                {
                                    // Each CRL identifier in this step's reference is resolved
                                    // with FindCRL. The loop stops at the first CRL that either
                                    // clears the certificate or shows it revoked.
                                    stop = a.Owner.RevocationRefs[refIndex].CRLIDCount - 1;
                                    i = 0;
                                    if (i <= stop)
                                    {
                                        stop++;
                                        do
                                        {
                                            Crl = FindCRL(ref a, a.Owner.RevocationRefs[refIndex][i], cert);
                                            if (Crl != null)
                                            {
                                                lRevInfoIsFound = CheckCRL(ref a, cert, issuerCert, Crl, 
                                                    ref timeToCheckCurrent, ref lIsRevoked);
                                            }
                                            if (lIsRevoked || lRevInfoIsFound)
                                                break;

                                            i++;
                                        }
                                        while (i != stop);
                                    }
                                    // CRLNeededHandler is called with a null ID, so it is an open
                                    // request for any CRL that covers cert.
                                    if (!(lRevInfoIsFound || lIsRevoked) && (a.CRLNeededHandler != null))
                                    {
                                        Crl = null;
                                        a.CRLNeededHandler(a.Owner, null, cert, ref Crl);
                                        if ((Crl != null) && CheckCRL(ref a, cert, issuerCert, Crl, ref timeToCheckCurrent, ref lIsRevoked))
                                            lRevInfoIsFound = true;
                                    }

                                    // OCSP is tried only when no CRL gave an answer, in the same
                                    // order: referenced responses first, then the handler.
                                    if (!lRevInfoIsFound && !lIsRevoked)
                                    {
                                        stop = a.Owner.RevocationRefs[refIndex].OCSPIDCount - 1;
                                        i = 0;
                                        if (i <= stop)
                                        {
                                            stop++;
                                            do
                                            {
                                                // refIndex is passed on so that a responder's chain
                                                // is checked against this same reference set.
                                                Ocsp = FindOCSPResponse(ref a, a.Owner.RevocationRefs[refIndex].get_OCSPIDs(i), cert);
                                                if (Ocsp != null)
                                                {
                                                    lRevInfoIsFound = CheckOCSPResponse(ref a, cert, issuerCert, Ocsp, refIndex, ref timeToCheckCurrent, 
                                                        ref lIsRevoked);
                                                }
                                                if (lRevInfoIsFound || lIsRevoked)
                                                    break;

                                                i++;
                                            }
                                            while (i != stop);
                                        }
                                        if (!(lRevInfoIsFound || lIsRevoked) && (a.OCSPResponseNeededHandler != null))
                                        {
                                            Ocsp = null;
                                            a.OCSPResponseNeededHandler(a.Owner, null, cert, ref Ocsp);
                                            if ((Ocsp != null) && 
                                                CheckOCSPResponse(ref a, cert, issuerCert, Ocsp, refIndex, ref timeToCheckCurrent, ref lIsRevoked))
                                            {
                                                lRevInfoIsFound = true;
                                            }
                                        }
                                    }
                                }

                                // Example: with the revocation option on, refIndex 2 and RefCount
                                // 2, the block above is skipped, both flags stay false, and the
                                // walk ends as casvRevInfoNotFound.
                                if (!(lRevInfoIsFound || lIsRevoked))
                                {
                                    result = TSBCMSAdvancedSignatureValidity.casvRevInfoNotFound;
                                    bStopValidation = true;
                                    break;
                                }

                                if (lIsRevoked)
                                {
                                    result = TSBCMSAdvancedSignatureValidity.casvCertificateRevoked;
                                    bStopValidation = true;
                                    break;
                                }
                            }
                            // The issuer becomes the certificate checked on the next pass.
                            cert = issuerCert;

                            if (CmsSignatureChain)
                                refIndex++;

                        }
                        else
                        {
                            // Neither the storage nor the handler supplied an issuer, so the chain
                            // cannot reach a root.
                            result = TSBCMSAdvancedSignatureValidity.casvIncompleteChain;
                            bStopValidation = true;
                            break;
                        }
                    }
                }
                finally
                {
                    // certList is freed whether the walk finished or an exception left the loop.
                    object o = certList;
                    SBUtils.__Global.FreeAndNil(ref o);
                    certList = (SBLists.ArrayList)o;
                }

                // Reached only when the loop ended on a self-signed certificate, including an
                // end-entity certificate that is self-signed so the loop body never ran. Example
                // with no options: E issued by root R; E.ValidateWithCA(R) passes, cert becomes R,
                // R.Validate() passes, and the result is casvValid if R is trusted, otherwise
                // casvUntrustedCA.
                if (!bStopValidation && cert != null && cert.SelfSigned)
                {
                    // Check the root certificate, too!!!
                    verificationResult = cert.Validate();

                    // The notification can change the root's self-validation verdict before it is
                    // used.
                    NotifyItemValidated(ref a, TSBCMSItemType.citCertificate, cert, ref verificationResult);

                    if (verificationResult)
                    {
                        // A self-signed root that validates is accepted only when it is in the
                        // trusted storage or accepted by the trust handler.
                        {
                            trusted = false;
                            if ((a.Owner.FInternalTrustedCertStorage != null) && 
                                (a.Owner.FInternalTrustedCertStorage.IndexOf(cert) >= 0))
                            {
                                trusted = true;
                            }
                            else if (a.CertTrustHandler != null)
                                a.CertTrustHandler(a.Owner, cert, ref trusted);
                        }

                        if (trusted)
                            result = TSBCMSAdvancedSignatureValidity.casvValid;
                        else
                            result = TSBCMSAdvancedSignatureValidity.casvUntrustedCA;
                    }
                    else
                        result = TSBCMSAdvancedSignatureValidity.casvCertificateCorrupted;
                }
            }

            return result;
        }

        /// <summary>
        /// Judges one CRL for CheckedCert. Returns true only when the CRL is valid, has no entry
        /// for CheckedCert and is newer than TimeToCheck; the newness rule is dropped when
        /// expiration checking is off. Revoked reports an entry dated at or before TimeToCheck, and
        /// that case returns false. In both answered cases TimeToCheck moves to the CRL's
        /// ThisUpdate, and the caller then judges higher certificates at that time.
        /// </summary>
        private static bool CheckCRL(ref TElCMSSignature.ValidationContext a, TElX509Certificate CheckedCert, TElX509Certificate IssuerCert, TElAbstractCRL Crl, 
            ref DateTime TimeToCheck, ref bool Revoked)
        {
            bool verificationResult;
            TElRevocationItem revItem;
            bool Result = false;
            Revoked = false;
            // Validate returns 0 on success. The CRL is verified with the issuer of the
            // certificate it covers.
            verificationResult = Crl.Validate(IssuerCert) == 0;
            if (verificationResult && (a.Options & OptionCheckExpiration) ==
                OptionCheckExpiration)
            {
                // With expiration checking on, ThisUpdate must lie strictly inside the issuer's
                // validity, so a CRL issued exactly at ValidFrom is rejected.
                verificationResult = Crl.ThisUpdate > IssuerCert.ValidFrom && Crl.ThisUpdate < IssuerCert.ValidTo;
            }

            // The notification sees, and may change, the combined signature-and-date verdict.
            NotifyItemValidated(ref a, TSBCMSItemType.citCRL, Crl, ref verificationResult);

            if (verificationResult)
            {
                revItem = Crl.GetCertItem(CheckedCert);
                // Example with expiration checking on and TimeToCheck 10: a CRL issued at 12 with
                // no entry returns true and moves TimeToCheck to 12. One issued at 8 with no entry
                // answers nothing, and the caller tries its next source.
                if ((Crl.ThisUpdate > TimeToCheck || (a.Options & OptionCheckExpiration) == 0) && revItem == null)
                {
                    Result = true;
                    TimeToCheck = Crl.ThisUpdate;
                }
                else if (revItem != null)
                {
                    // An entry revoked after TimeToCheck leaves both Revoked and the result false,
                    // so this CRL neither clears nor condemns the certificate.
                    Revoked = revItem.RevocationDate <= TimeToCheck;
                    TimeToCheck = Crl.ThisUpdate;
                    // The entry returned by GetCertItem is freed here.
                    object o = revItem;
                    SBUtils.__Global.FreeAndNil(ref o);
                    revItem = (TElRevocationItem)o;
                }
            }

            return Result;
        }
        /// <summary>
        /// Judges one OCSP response for CheckedCert. Returns true when the response validates,
        /// holds a single response for this certificate and issuer pair, and its responder can be
        /// tied to a valid chain. Revoked is set for a revocation at or before TimeToCheck. Unlike
        /// CheckCRL, it leaves TimeToCheck unchanged.
        /// </summary>
        private static bool CheckOCSPResponse(ref TElCMSSignature.ValidationContext a, TElX509Certificate CheckedCert, TElX509Certificate IssuerCert,
            TElOCSPResponse Ocsp, int RevRefIndex, ref DateTime TimeToCheck, 
            ref bool Revoked)
        {
            byte[] HostCertHash = SBUtils.__Global.EmptyArray(), CaCertHash = SBUtils.__Global.EmptyArray();

            SBCMSUtils.TSBCMSCertificateNeededEvent certNeededEventBeforeValidation;
            int certIndex;
            TElOCSPSingleResponse singleResponse;
            TElCertificateLookup storageLookup;
            TElX509Certificate certFound;
            bool verificationResult;
	        bool lResult = false;
            Revoked = false;

            // While the response is validated, its certificate-needed event is replaced with the
            // context's handler, so missing certificates are requested from the same source as the
            // chain walk. The finally block restores the previous handler even if an exception
            // escapes.
            certNeededEventBeforeValidation = Ocsp.OnCertificateNeeded;
            try
            {
                Ocsp.OnCertificateNeeded = a.CertNeededHandler;
                
                // Only csvValid counts. With expiration checking on, ProducedAt must also lie
                // strictly inside the issuer's validity period.
                verificationResult = Ocsp.Validate() == TSBCMSSignatureValidity.csvValid;

                if (verificationResult && ((a.Options & OptionCheckExpiration) == OptionCheckExpiration))
                {

                    verificationResult = Ocsp.ProducedAt > IssuerCert.ValidFrom && Ocsp.ProducedAt < IssuerCert.ValidTo;
                }

                NotifyItemValidated(ref a, TSBCMSItemType.citOCSPResponse, Ocsp, ref verificationResult);

                if (verificationResult)
                {

                    // A negative index means the response says nothing about this certificate and
                    // issuer pair, and the result stays false.
                    certIndex = Ocsp.FindResponse(CheckedCert, IssuerCert);

                    if (certIndex >= 0)
                    {

                        singleResponse = Ocsp[certIndex];
                        
                        // A good status passes when TimeToCheck lies strictly between ThisUpdate
                        // and a NextUpdate other than the OADate-zero value, when TimeToCheck is
                        // at or before ThisUpdate, or whenever expiration checking is off. The two
                        // revoked clauses together accept a revoked status at any revocation time.
                        // Example with expiration on and TimeToCheck 10: ThisUpdate 5 with
                        // NextUpdate 20 passes, and ThisUpdate 5 with NextUpdate at OADate zero
                        // fails.
                        if ((singleResponse.CertStatus == OCSPCertStatusGood && 
                            ((TimeToCheck > singleResponse.ThisUpdate && singleResponse.NextUpdate != SBUtils.__Global.DateTimeFromOADate(0)
                            && TimeToCheck < singleResponse.NextUpdate) || (TimeToCheck <= singleResponse.ThisUpdate) || ((a.Options & OptionCheckExpiration) == 0 )))
                            || (singleResponse.CertStatus == OCSPCertStatusRevoked && singleResponse.RevocationTime > TimeToCheck)
                            || (singleResponse.CertStatus == OCSPCertStatusRevoked && singleResponse.RevocationTime <= TimeToCheck))
                        {

                            // Find the signer certificate
                            storageLookup = new SBCustomCertStorage.TElCertificateLookup(null);
                            try
                            {
                                // The responder is described by the SHA-1 key hash and the name in
                                // ResponderID, each added only when present. With neither present,
                                // the criteria stay at CriterionNone.
                                storageLookup.Criteria = CriterionNone;
                                storageLookup.Options = LookupOptionMatchSubjectMask;

                                // A null key hash counts as length 0.
                                if ((Ocsp.ResponderID.SHA1KeyHash != null ? Ocsp.ResponderID.SHA1KeyHash.Length : 0) > 0)
                                {
                                    storageLookup.Criteria = storageLookup.Criteria | CriterionPublicKeySHA1;
                                    storageLookup.PublicKeyHash =
                                        Ocsp.ResponderID.SHA1KeyHash;
                                    storageLookup.PublicKeyHashAlgorithm =
                                        SBConstants.__Global.SB_ALGORITHM_DGST_SHA1;
                                }

                                if (Ocsp.ResponderID.Name.Count > 0)
                                {
                                    storageLookup.Criteria = storageLookup.Criteria | CriterionSubjectName;
                                    storageLookup.SubjectRDN.Assign(Ocsp.ResponderID.Name);
                                }

                                certFound = null;

                                // The signature's certificate storage is searched first, then the
                                // certificates carried inside the response.
                                certIndex = a.Owner.FInternalCertStorage.FindFirst(storageLookup);

                                if (certIndex >= 0)
                                {
                                    certFound = a.Owner.FInternalCertStorage[certIndex];
                                }
                                else
                                {
                                    certIndex = Ocsp.Certificates.FindFirst(storageLookup);
                                    if (certIndex >= 0)
                                    {
                                        certFound = Ocsp.Certificates[certIndex];
                                    }
                                }
                            }
                            finally
                            {
                                object o = storageLookup;
                                SBUtils.__Global.FreeAndNil(ref o);
                                storageLookup = (TElCertificateLookup)o;
                            }

                            // When no responder certificate is found, the response cannot be tied
                            // to a signer and the result stays false.
                            if (certFound != null)
                            {
                                HostCertHash = SBUtils.__Global.DigestToByteArray160(certFound.GetHashSHA1());
                                CaCertHash = SBUtils.__Global.DigestToByteArray160(IssuerCert.GetHashSHA1());
                                // The responder counts as the issuer itself when both certificates
                                // have the same size and SHA-1 hash, and then no further chain is
                                // needed. Any other responder has its own chain validated by a
                                // nested call at ProducedAt against reference set RevRefIndex, and
                                // only casvValid is accepted.
                                if ((certFound.CertificateSize != IssuerCert.CertificateSize) ||
                                    (!SBUtils.__Global.CompareContent(HostCertHash, CaCertHash)))
                                {
                                    lResult = ValidateCertificateChain(ref a, certFound, false, RevRefIndex, Ocsp.ProducedAt) == TSBCMSAdvancedSignatureValidity.casvValid;
                                }
                                else
                                {
                                    lResult = true;
                                }
                                SBUtils.__Global.ReleaseArrays(ref HostCertHash, ref CaCertHash);
                                // Revoked is set only after the responder checks out. A revocation
                                // time later than TimeToCheck returns true with Revoked false, the
                                // same answer as a good status.
                                if (lResult && singleResponse.CertStatus == OCSPCertStatusRevoked && singleResponse.RevocationTime <= TimeToCheck)
                                {
                                    lResult = true;
                                    Revoked = true;
                                }
                            }
                        }
                    }
                }
            }
            finally
            {
                Ocsp.OnCertificateNeeded = certNeededEventBeforeValidation;
            }
            return lResult;
        }

        /// <summary>
        /// Hands the whole chain to a.Validator and maps its validity and reason bits onto the CMS
        /// verdict. For invalid or unvalidated chains, the reason bits are tested in a fixed
        /// priority order, so reason 2 | 64 gives casvCertificateRevoked rather than
        /// casvUntrustedCA. An unvalidated chain with no known bit becomes casvIncompleteChain, an
        /// invalid one becomes casvUnknown, and any other validity becomes casvFailure.
        /// </summary>
        private static TSBCMSAdvancedSignatureValidity ValidateWithValidator(ref TElCMSSignature.ValidationContext a, TElX509Certificate EndEntityCert)
        { 
            TSBCertificateValidity validity = default(TSBCertificateValidity);
            int reason = 0;
            TSBCMSAdvancedSignatureValidity result;
            
            // The check time here is DateTime.Now, unlike the manual walk, which derives it from
            // timestamps and the signing time.
            a.Validator.Validate(EndEntityCert, null, true, DateTime.Now, ref validity, ref reason);

            if (validity == TSBCertificateValidity.cvOk)
                result = TSBCMSAdvancedSignatureValidity.casvValid;
            else if (validity == TSBCertificateValidity.cvSelfSigned)
                result = TSBCMSAdvancedSignatureValidity.casvUntrustedCA;
            else if (validity == TSBCertificateValidity.cvInvalid ||
                     validity == TSBCertificateValidity.cvChainUnvalidated)
            {
                if ((reason & ReasonSignerCertCorrupted) == ReasonSignerCertCorrupted)
                {
                    result = TSBCMSAdvancedSignatureValidity.casvCertificateCorrupted;
                }
                else if ((reason & ReasonSignerCertRevoked) == ReasonSignerCertRevoked)
                {
                    result = TSBCMSAdvancedSignatureValidity.casvCertificateRevoked;
                }
                else if ((reason & ReasonSignerCertExpired) == ReasonSignerCertExpired)
                {
                    result = TSBCMSAdvancedSignatureValidity.casvCertificateExpired;
                }
                else if ((reason & ReasonSignatureInvalid) == ReasonSignatureInvalid)
                {
                    result = TSBCMSAdvancedSignatureValidity.casvSignatureCorrupted;
                }
                else if ((reason & ReasonChainBuildFailure) == ReasonChainBuildFailure)
                {
                    result = TSBCMSAdvancedSignatureValidity.casvIncompleteChain;
                }
                else if ((reason & ReasonChainVerifyFailure) == ReasonChainVerifyFailure)
                {
                    result = TSBCMSAdvancedSignatureValidity.casvUntrustedCA;
                }
                else if ((reason & ReasonChainRevocationCheckFailure) == ReasonChainRevocationCheckFailure)
                {
                    result = TSBCMSAdvancedSignatureValidity.casvRevInfoNotFound;
                }                
                else if ((reason & ReasonChainInternalFailure) == ReasonChainInternalFailure)
                {
                    result = TSBCMSAdvancedSignatureValidity.casvCertificateMalformed;
                }
                else if ((reason & ReasonChainRevoked) == ReasonChainRevoked)
                {
                    result = TSBCMSAdvancedSignatureValidity.casvCertificateRevoked;
                }
                else if (validity == TSBCertificateValidity.cvChainUnvalidated)
                {
                    result = TSBCMSAdvancedSignatureValidity.casvIncompleteChain;
                }
                else
                {
                    result = TSBCMSAdvancedSignatureValidity.casvUnknown;
                }
            }
            else
                result = TSBCMSAdvancedSignatureValidity.casvFailure;

            // The raw validity and reason are kept on the owner, so the detail behind the mapped
            // verdict is still available after the call.
            a.Owner.FValLastValidity = validity;
            a.Owner.FValLastReason = reason;
            return result;
        }

        /// <summary>
        /// Feeds one attribute into a hash as two DER items: the OID as an OBJECT IDENTIFIER, then
        /// the value wrapped as a SET, with no outer SEQUENCE header. The OID and value come from
        /// Attribute when it is given, otherwise from OID and Value. A given HashFunc receives the
        /// bytes instead of a.Func. When a.CalcBuggyValue and IncludeInBuggyHashCalculation are
        /// both set, a.BuggyFunc also gets the SET's content bytes without their tag and length.
        /// </summary>
        private static void HashAttribute(ref TElCMSSignature.HashContext a, TElCMSProperty Attribute, byte[] OID, byte[] Value, string DumpFName = "", SBHashFunction.TElHashFunction HashFunc = null,
            bool IncludeInBuggyHashCalculation = true)
        {
            byte[] B = null;
            SBASN1Tree.TElASN1SimpleTag Tag = null;
            try
            {
                Tag = SBASN1Tree.TElASN1SimpleTag.CreateInstance();

                if (Attribute != null)
                {
                    Tag.Content = Attribute.GetObjectID();
                }
                else
                {
                    Tag.Content = OID;
                }
                Tag.TagId = SBASN1Tree.__Global.SB_ASN1_OBJECT;
                int i = 0;
                // The first SaveToBuffer call, made with an empty buffer, reports the needed
                // length in i. The buffer is sized to that length, and the second call writes the
                // encoding into it.
                Tag.SaveToBuffer(ref B, ref i);
                SBUtils.__Global.SetLength(ref B, i);
                Tag.SaveToBuffer(ref B, ref i);
                SBUtils.__Global.SetLength(ref B, i);

                if (HashFunc != null)
                    HashFunc.Update(B, 0, i);
                else
                    a.Func.Update(B, 0, i);
                if (Attribute != null)
                {
                    Tag.Content = Attribute.GetValue();
                }
                else
                {
                    Tag.Content = SBUtils.__Global.CloneArray(Value);
                }
                

                Tag.TagId = SBASN1Tree.__Global.SB_ASN1_SET;

                // i is reset to 0 so the sizing call runs again for the SET encoding, which then
                // replaces the OID bytes in B.
                i = 0;
                Tag.SaveToBuffer(ref B, ref i);
                SBUtils.__Global.SetLength(ref B, i);
                Tag.SaveToBuffer(ref B, ref i);
                SBUtils.__Global.SetLength(ref B, i);
                if (HashFunc != null)
                    HashFunc.Update(B, 0, i);
                else
                    a.Func.Update(B, 0, i);
                if (a.CalcBuggyValue && IncludeInBuggyHashCalculation)
                {
                    // A null Tag.Content is passed with length 0.
                    a.BuggyFunc.Update(Tag.Content, 0, Tag.Content != null ? Tag.Content.Length : 0);
                }
            }
            finally
            {
                {
                    object o = Tag;
                    SBUtils.__Global.FreeAndNil(ref o);
                    Tag = (TElASN1SimpleTag)o;
                }
                // B is released on every path, after the tag is freed.
                SBUtils.__Global.ReleaseArray(ref B);
            }
        }
        /// <summary>
        /// Hashes an attribute into a.Func as one complete DER SEQUENCE of an OBJECT IDENTIFIER
        /// holding OID and a SET whose content is Value. Unlike HashAttribute, the outer SEQUENCE
        /// tag and length are part of the hashed bytes, and no buggy-value hash is updated.
        /// </summary>
        private static void HashAttributeSequence(ref TElCMSSignature.HashContext a, byte[] OID, byte[] Value)
        {
	        byte[] B = null;
	        SBASN1Tree.TElASN1ConstrainedTag Tag = null;
	        try
	        {
		        Tag = SBASN1Tree.TElASN1ConstrainedTag.CreateInstance();
		        Tag.TagId = SBASN1Tree.__Global.SB_ASN1_SEQUENCE;
		        // AddField(false) adds a primitive child, cast to TElASN1SimpleTag; the children
		        // are encoded in the order they were added.
		        SBASN1Tree.TElASN1SimpleTag t1 = ((SBASN1Tree.TElASN1SimpleTag)(Tag.GetField(Tag.AddField(false))));
		        t1.TagId = SBASN1Tree.__Global.SB_ASN1_OBJECT;
		        t1.Content = OID;

		        t1 = ((SBASN1Tree.TElASN1SimpleTag)(Tag.GetField(Tag.AddField(false))));
		        t1.TagId = SBASN1Tree.__Global.SB_ASN1_SET;
		        t1.Content = Value;
		        int i = 0;
		        Tag.SaveToBuffer(ref B, ref i);
		        SBUtils.__Global.SetLength(ref B, i);
		        Tag.SaveToBuffer(ref B, ref i);
		        SBUtils.__Global.SetLength(ref B, i);

		        a.Func.Update(B, 0, i);
	        }
	        finally
	        {
		        {
			        object o = Tag;
			        SBUtils.__Global.FreeAndNil(ref o);
			        Tag = (TElASN1ConstrainedTag)o;
		        }
		        SBUtils.__Global.ReleaseArray(ref B);
	        }
        }
        /// <summary>
        /// One-shot digest of Count bytes of Buffer from StartIndex, using algorithm Alg. The hash
        /// function is created without a crypto provider and freed in finally once Finish has
        /// produced the result.
        /// </summary>
        private static byte[] CalculateHash(ref TElCMSSignature.HashContext a, byte[] Buffer, int StartIndex, int Count, int Alg)
        {
	        SBHashFunction.TElHashFunction HashFunc = new SBHashFunction.TElHashFunction(Alg, (SBCryptoProv.TElCustomCryptoProvider)null);
	        try
	        {
		        HashFunc.Update(Buffer, StartIndex, Count);
		        return HashFunc.Finish();
	        }
	        finally
	        {
		        HashFunc.Free();
	        }
        }
        /// <summary>
        /// Returns the DER encoding of a SEQUENCE of four parts: an AlgorithmIdentifier for
        /// a.HashAlgorithm, a SEQUENCE of certificate hashes, a SEQUENCE of revocation hashes and a
        /// SEQUENCE of unsigned-attribute hashes. Each hash is an OCTET STRING computed with
        /// a.HashAlgorithm over one item's own encoding, in the order the items appear.
        /// </summary>
        private static byte[] BuildATSHashIndex(ref TElCMSSignature.HashContext a, TElSignedCMSMessage Msg, TElPKCS7Signer Signer)
        {
	        byte[] Result = null;
	        SBASN1Tree.TElASN1ConstrainedTag MsgTag = null;
	        SBASN1Tree.TElASN1ConstrainedTag MsgTagInternalTag = null;
	        SBASN1Tree.TElASN1ConstrainedTag MsgTagInternalCertsTag = null;
	        SBASN1Tree.TElASN1SimpleTag CertTag = null;
	        SBASN1Tree.TElASN1ConstrainedTag MsgTagInternalCRLsTag = null;
	        SBASN1Tree.TElASN1SimpleTag CRLTag = null;
	        SBASN1Tree.TElASN1ConstrainedTag MsgTagInternalOCSPResTag = null;
	        SBASN1Tree.TElASN1SimpleTag MsgTagInternalOCSPResTypeTag, MsgTagInternalOCSPResInternalTag = null;
	        SBASN1Tree.TElASN1ConstrainedTag MsgTagInternalAttrTag = null;
	        SBASN1Tree.TElASN1SimpleTag AttrDataTag = null;
	        byte[] CertHash, CRLHash, AttrHash, Buffer;
	        int Len, i, stop;
	        try
	        {
		        // Inner SEQUENCE
		        MsgTag = SBASN1Tree.TElASN1ConstrainedTag.CreateInstance();
		        MsgTag.TagId = SBASN1Tree.__Global.SB_ASN1_SEQUENCE;
		        // AddField(true) adds a constructed child, and the algorithm identifier is written
		        // into it.
		        MsgTagInternalTag = ((SBASN1Tree.TElASN1ConstrainedTag)(MsgTag.GetField(MsgTag.AddField(true))));
		        // algo id
		        SBPKCS7Utils.__Global.SaveAlgorithmIdentifier(MsgTagInternalTag, SBConstants.__Global.GetOIDByAlgorithm(a.HashAlgorithm), 
			        SBUtils.__Global.EmptyArray(), 0, true);
		        // Certs
		        MsgTagInternalCertsTag = ((SBASN1Tree.TElASN1ConstrainedTag)(MsgTag.GetField(MsgTag.AddField(true))));
		        MsgTagInternalCertsTag.TagId = SBASN1Tree.__Global.SB_ASN1_SEQUENCE;
		        // Each certificate is saved in its DER form, hashed and appended as an OCTET
		        // STRING. An empty certificate list leaves an empty SEQUENCE.
		        stop = Msg.Certificates.Count - 1;
		        i = 0;
		        if (i <= stop)
		        {
			        stop = stop + 1;
			        do
			        {
				        Buffer = null;
				        Len = 0;
				        Msg.Certificates[i].SaveToBuffer(ref Buffer, ref Len);
				        SBUtils.__Global.SetLength(ref Buffer, Len);
				        Msg.Certificates[i].SaveToBuffer(ref Buffer, ref Len);
				        SBUtils.__Global.SetLength(ref Buffer, Len);
				        CertHash = CalculateHash(ref a, Buffer, 0, Len, a.HashAlgorithm);
				        SBUtils.__Global.ReleaseArray(ref Buffer);
				        CertTag = ((SBASN1Tree.TElASN1SimpleTag)(MsgTagInternalCertsTag.GetField(MsgTagInternalCertsTag.AddField(false))));
				        CertTag.TagId = SBASN1Tree.__Global.SB_ASN1_OCTETSTRING;
				        CertTag.Content = CertHash;
				        SBUtils.__Global.ReleaseArray(ref CertHash);
				        i = i + 1;
			        }
			        while (i != stop);
		        }
		        // CRLs
		        MsgTagInternalCRLsTag = ((SBASN1Tree.TElASN1ConstrainedTag)(MsgTag.GetField(MsgTag.AddField(true))));

		        MsgTagInternalCRLsTag.TagId = SBASN1Tree.__Global.SB_ASN1_SEQUENCE;
		        // CRLs are handled the same way, each one's saved encoding hashed into the
		        // revocation SEQUENCE.
		        stop = Msg.CRLs.Count - 1;
		        i = 0;
		        if (i <= stop)
		        {
			        stop = stop + 1;
			        do
			        {
				        Buffer = null;
				        Len = 0;
				        Msg.CRLs[i].SaveToBuffer(ref Buffer, ref Len);
				        SBUtils.__Global.SetLength(ref Buffer, Len);
				        Msg.CRLs[i].SaveToBuffer(ref Buffer, ref Len);
				        SBUtils.__Global.SetLength(ref Buffer, Len);
				        CRLHash = CalculateHash(ref a, Buffer, 0, Len, a.HashAlgorithm);
				        SBUtils.__Global.ReleaseArray(ref Buffer);
				        CRLTag = ((SBASN1Tree.TElASN1SimpleTag)(MsgTagInternalCRLsTag.GetField(MsgTagInternalCRLsTag.AddField(false))));
				        CRLTag.TagId = SBASN1Tree.__Global.SB_ASN1_OCTETSTRING;
				        CRLTag.Content = CRLHash;
				        SBUtils.__Global.ReleaseArray(ref CRLHash);
				        i = i + 1;
			        }
			        while (i != stop);
		        }
		        // OCSP responses
		        MsgTagInternalOCSPResTag = new SBASN1Tree.TElASN1ConstrainedTag();
		        try
		        {
			        // OCSP responses are appended to the same revocation SEQUENCE, after the CRLs.
			        // Each one is wrapped as a constructed context tag [1] holding
			        // SB_OID_OCSP_RESPONSE and the response, in a scratch tag that is hashed whole
			        // and never attached to MsgTag.
			        MsgTagInternalOCSPResTag.TagId = 1 | SBASN1Tree.__Global.SB_ASN1_CONTEXT_SPECIFIC | SBASN1Tree.__Global.SB_ASN1_CONSTRUCTED;
			        MsgTagInternalOCSPResTypeTag = ((SBASN1Tree.TElASN1SimpleTag)(MsgTagInternalOCSPResTag.GetField(MsgTagInternalOCSPResTag.AddField(false))));
			        MsgTagInternalOCSPResTypeTag.TagId = SBASN1Tree.__Global.SB_ASN1_OBJECT;
			        MsgTagInternalOCSPResTypeTag.Content = SBOCSPCommon.__Global.SB_OID_OCSP_RESPONSE;
			        MsgTagInternalOCSPResInternalTag = ((SBASN1Tree.TElASN1SimpleTag)(MsgTagInternalOCSPResTag.GetField(MsgTagInternalOCSPResTag.AddField(false))));
			        // With WriteHeader false, the inner tag emits the saved response bytes as they
			        // are, without a tag and length of its own, so they follow the OID directly.
			        MsgTagInternalOCSPResInternalTag.WriteHeader = false;
			        stop = Msg.OCSPResponses.Count - 1;
			        i = 0;

			        if (i <= stop)
			        {
				        stop = stop + 1;
				        do
				        {
					        Buffer = null;
					        Len = 0;
					        Msg.OCSPResponses[i].Save(ref Buffer, 0, ref Len);
					        SBUtils.__Global.SetLength(ref Buffer, Len);
					        Msg.OCSPResponses[i].Save(ref Buffer, 0, ref Len);
					        SBUtils.__Global.SetLength(ref Buffer, Len);
					        // The one scratch tag is reused: its content is replaced for each
					        // response before re-encoding, so each hash covers exactly one
					        // response.
					        MsgTagInternalOCSPResInternalTag.Content = Buffer;
					        SBUtils.__Global.ReleaseArray(ref Buffer);
					        Len = 0;
					        MsgTagInternalOCSPResTag.SaveToBuffer(ref Buffer, ref Len);
					        SBUtils.__Global.SetLength(ref Buffer, Len);
					        MsgTagInternalOCSPResTag.SaveToBuffer(ref Buffer, ref Len);
					        SBUtils.__Global.SetLength(ref Buffer, Len);
					        CRLHash = CalculateHash(ref a, Buffer, 0, Len, a.HashAlgorithm);
					        SBUtils.__Global.ReleaseArray(ref Buffer);
					        // These hashes go into MsgTagInternalCRLsTag, reusing the CRL
					        // variables.
					        CRLTag = ((SBASN1Tree.TElASN1SimpleTag)(MsgTagInternalCRLsTag.GetField(MsgTagInternalCRLsTag.AddField(false))));
					        CRLTag.TagId = SBASN1Tree.__Global.SB_ASN1_OCTETSTRING;
					        CRLTag.Content = CRLHash;
					        SBUtils.__Global.ReleaseArray(ref CRLHash);
					        i = i + 1;
				        }
				        while (i != stop);
			        }
		        }
		        finally
		        {
			        {
				        object o = MsgTagInternalOCSPResTag;
				        SBUtils.__Global.FreeAndNil(ref o);
				        MsgTagInternalOCSPResTag = (TElASN1ConstrainedTag)o;
			        }
		        }
		        MsgTagInternalAttrTag = ((SBASN1Tree.TElASN1ConstrainedTag)(MsgTag.GetField(MsgTag.AddField(true))));

		        MsgTagInternalAttrTag.TagId = SBASN1Tree.__Global.SB_ASN1_SEQUENCE;
		        a.TmpAttrs = new SBPKCS7Utils.TElPKCS7Attributes();
		        try
		        {
			        // Unsigned attributes are taken either as the owner would save them now or,
			        // with FPreserveUnsignedAttributes, as copied from the PKCS7 signer's existing
			        // attributes. a.TmpAttrs is a shared scratch slot that is freed in finally.
			        if (!a.Owner.FPreserveUnsignedAttributes)
			        {
				        a.Owner.SaveUnsignedAttributes(a.TmpAttrs);

			        }
			        else
			        {
				        a.Owner.FPKCS7Signer.UnauthenticatedAttributes.Copy(a.TmpAttrs);
			        }
			        // RecalculateRawAttributeSequences must run before get_RawAttributeSequences
			        // is read; each hash then covers one attribute's raw sequence, and a null
			        // sequence is hashed as 0 bytes.
			        a.TmpAttrs.RecalculateRawAttributeSequences();
			        stop = a.TmpAttrs.Count - 1;
			        i = 0;

			        if (i <= stop)
			        {
				        stop = stop + 1;
				        do
				        {
					        AttrHash = a.TmpAttrs.get_RawAttributeSequences(i);
					        AttrHash = CalculateHash(ref a, AttrHash, 0, AttrHash != null ? AttrHash.Length : 0, a.HashAlgorithm);
					        AttrDataTag = ((SBASN1Tree.TElASN1SimpleTag)(MsgTagInternalAttrTag.GetField(MsgTagInternalAttrTag.AddField(false))));
					        AttrDataTag.TagId = SBASN1Tree.__Global.SB_ASN1_OCTETSTRING;
					        AttrDataTag.Content = AttrHash;
					        SBUtils.__Global.ReleaseArray(ref AttrHash);
					        i = i + 1;
				        }
				        while (i != stop);
			        }
		        }
		        finally
		        {
			        {
				        object o = a.TmpAttrs;
				        SBUtils.__Global.FreeAndNil(ref o);
				        a.TmpAttrs = (TElPKCS7Attributes)o;
			        }
		        }
		        Len = 0;
		        // The same sizing-then-writing pair of SaveToBuffer calls produces the final
		        // encoding returned to the caller.
		        MsgTag.SaveToBuffer(ref Result, ref Len);
		        SBUtils.__Global.SetLength(ref Result, Len);
		        MsgTag.SaveToBuffer(ref Result, ref Len);
		        SBUtils.__Global.SetLength(ref Result, Len);
	        }
	        finally
	        {
		        {
			        object o = MsgTag;
			        SBUtils.__Global.FreeAndNil(ref o);
			        MsgTag = (TElASN1ConstrainedTag)o;
		        }
	        }
	        return Result;
        }
        /// <summary>
        /// Parses ATSHashIndexValue and checks that every hash it lists is found among hashes
        /// recomputed with the index's own algorithm. Certificate hashes are compared with Msg's
        /// certificates, revocation hashes with its CRLs and OCSP responses together, and attribute
        /// hashes with Signer's unsigned attributes. Message items the index does not list are
        /// ignored. Example: certificates A, B, C and an index listing A and C pass this step,
        /// while an index hash matching no certificate returns false at once. Any exception also
        /// yields false.
        /// </summary>
        private static bool VerifyATSHashIndex(ref TElCMSSignature.HashContext a, TElSignedCMSMessage Msg, TElPKCS7Signer Signer,  byte[] ATSHashIndexValue)
        {
	        int i;
	        byte[] L;
	        TElATSHashIndexProcessor ATSHashIndexProcessor = null;
	        SBLists.TElByteArrayList CMSData = null;
	        bool Result = false;
	        try
	        {

		        ATSHashIndexProcessor = new TElATSHashIndexProcessor();
		        CMSData = new SBLists.TElByteArrayList();
		        try
		        {
			        // A null index value is passed with length 0.
			        ATSHashIndexProcessor.Load(ATSHashIndexValue, 0, ATSHashIndexValue != null ? ATSHashIndexValue.Length : 0);
			        int stop = Msg.Certificates.Count - 1;
			        i = 0;
			        if (i <= stop)
			        {
				        stop = stop + 1;
				        do
				        {
					        L = Msg.Certificates[i].GetCertificateHash(ATSHashIndexProcessor.HashAlgorithm);
					        CMSData.Add(L);
					        i = i + 1;
				        }
				        while (i != stop);
			        }
			        stop = ATSHashIndexProcessor.GetCertHashesCount() - 1;
			        i = 0;
			        if (i <= stop)
			        {
				        stop = stop + 1;
				        do
				        {
					        if (CMSData.IndexOf(ATSHashIndexProcessor.GetCertHash(i)) < 0)
					        {
						        // An early return still runs the finally blocks that free the
						        // processor and the hash list.
						        return Result;
					        }
					        i = i + 1;
				        }
				        while (i != stop);
			        }
			        // The list is cleared between groups, so a hash can only match within its own
			        // group.
			        CMSData.Clear();

			        stop = Msg.CRLs.Count - 1;
			        i = 0;
			        if (i <= stop)
			        {
				        stop = stop + 1;
				        do
				        {
					        L = Msg.CRLs[i].GetCRLHash(ATSHashIndexProcessor.HashAlgorithm);
					        CMSData.Add(L);
					        i = i + 1;
				        }
				        while (i != stop);
			        }
			        stop = Msg.OCSPResponses.Count - 1;
			        i = 0;
			        if (i <= stop)
			        {
				        stop = stop + 1;
				        do
				        {
					        L = Msg.OCSPResponses[i].GetOCSPResponseHash(ATSHashIndexProcessor.HashAlgorithm);
					        CMSData.Add(L);
					        i = i + 1;
				        }
				        while (i != stop);
			        }
			        stop = ATSHashIndexProcessor.GetRevInfoHashesCount() - 1;
			        i = 0;
			        if (i <= stop)
			        {
				        stop = stop + 1;
				        do
				        {
					        if (CMSData.IndexOf(ATSHashIndexProcessor.GetRevInfoHash(i)) < 0)
					        {
						        return Result;
					        }
					        i = i + 1;
				        }
				        while (i != stop);
			        }
			        CMSData.Clear();

			        // Signer's attributes are copied into the shared scratch slot a.TmpAttrs, and
			        // their raw sequences are recomputed before hashing; the slot is freed in
			        // finally.
			        a.TmpAttrs = new SBPKCS7Utils.TElPKCS7Attributes();
			        try
			        {
				        Signer.UnauthenticatedAttributes.Copy(a.TmpAttrs);
				        a.TmpAttrs.RecalculateRawAttributeSequences();
				        stop = a.TmpAttrs.Count - 1;
				        i = 0;
				        if (i <= stop)
				        {
					        stop = stop + 1;
					        do
					        {
						        L = CalculateHash(ref a, a.TmpAttrs.get_RawAttributeSequences(i), 0, a.TmpAttrs.get_RawAttributeSequences(i) != null ? a.TmpAttrs.get_RawAttributeSequences(i).Length : 0, ATSHashIndexProcessor.HashAlgorithm);
						        CMSData.Add(L);
						        i = i + 1;
					        }
					        while (i != stop);
				        }
			        }
			        finally
			        {
				        {
					        object o = a.TmpAttrs;
					        SBUtils.__Global.FreeAndNil(ref o);
					        a.TmpAttrs = (TElPKCS7Attributes)o;
				        }
			        }



			        stop = ATSHashIndexProcessor.GetAttributeHashesCount() - 1;
			        i = 0;
			        if (i <= stop)
			        {
				        stop = stop + 1;
				        do
				        {
					        if (CMSData.IndexOf(ATSHashIndexProcessor.GetAttributeHash(i)) < 0)
					        {
						        return Result;
					        }
					        i = i + 1;
				        }
				        while (i != stop);
			        }
			        // Reached only when all three groups matched.
			        Result = true;





		        }
		        finally
		        {
			        {
				        object o = ATSHashIndexProcessor;
				        SBUtils.__Global.FreeAndNil(ref o);

				        ATSHashIndexProcessor = (TElATSHashIndexProcessor)o;
			        }
			        {
				        object o = CMSData;
				        SBUtils.__Global.FreeAndNil(ref o);
				        CMSData = (SBLists.TElByteArrayList)o;
			        }
		        }


	        }
        catch (Exception)
	        {
	        }
	        // Result is still false when an exception was caught above.
	        return Result;
        }
    }
}
